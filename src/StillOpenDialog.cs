/*
 * Offers to unlock an album still for a coin price and then lets the player view it. Start reads
 * the coin count once, disables Yes when the coins are short and binds the buttons. A successful
 * Yes spends the coins, marks the still open and posts AlbumStillPartsStateUpdate. Through
 * changeAnimation it then swaps the Yes handler, so a second press runs the open action and
 * destroys the dialog. No and Close destroy the dialog through endAnimation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class StillOpenDialog : MonoBehaviour
{
    GameManager gameManager;

    public int stillNo;
    public string iconPath;

    // インスペクタから登録
    [SerializeField] RectTransform _rtDialog = default;

    [SerializeField] Image _imgStill = default;
    [SerializeField] Text _txtTitle = default;
    [SerializeField] Text _txtDescription = default;

    [SerializeField] Button _btnClose = default;
    [SerializeField] Button _btnYes = default;
    [SerializeField] Button _btnNo = default;

    [SerializeField] Transform _keyItems = default;
    [SerializeField] Text _txtCoin = default;
    [SerializeField] Text _txtFailed = default;


    /// <summary>
    /// Default price, replaced by Init.
    /// </summary>
    public int cost = 1500;

    private System.Action _openAction = default;
    public void setOpenAction(System.Action action) { _openAction = action; }

    // 共通設定
    public void Init(int stillNo, string iconPath, int cost, System.Action openAction)
    {
        this.stillNo = stillNo;
        this.iconPath = iconPath;
        this.cost = cost;
        setOpenAction(openAction);
    }

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameManager.Instance;
        SetItemCount();

        // Captured once: the Yes handler compares against this snapshot, not the live count.
        long current = gameManager.GetCoinCount();

        if (cost > current)
        {
            _btnYes.interactable = false;
            _txtFailed.gameObject.SetActive(true);
        }
        else {
            _txtFailed.gameObject.SetActive(false);

        }

        _btnYes.onClick.AddListener(() =>
        {

            if (current >= cost)
            { //成功

                AudioManager.Instance.PlaySE("sounds/ses/button00");
                gameManager.MinusCoinCount(cost);
                gameManager.SetIsOpenStill(stillNo, 1);

                _txtTitle.text = "スチルを解放しました！";
                _txtDescription.text = $"解放したスチルを見ますか？";

                // The handler swap runs only after the panel has slid out, so the new Yes action
                // is bound while the panel is hidden and before it slides back.
                changeAnimation(() =>
                {
                    _btnYes.onClick.RemoveAllListeners();
                    _btnYes.onClick.AddListener(() =>
                    {
                        AudioManager.Instance.PlaySE("sounds/ses/button00");
                        // openAction may be null, in which case Yes only closes the dialog.
                        if (_openAction != null)
                        {
                            _openAction();
                        }
                        endAnimation(() =>
                        {
                            Destroy(this.gameObject);
                        });
                    });
                });
                _imgStill.color = new Color(255, 255, 255);

                // Refreshes the coin display to the amount left after spending.
                SetItemCount();

                //フレームも再読み込み
                NotificationCenter.DefaultCenter.PostNotification(this, "AlbumStillPartsStateUpdate");
            }
            else
            { //コイン不足

                AudioManager.Instance.PlaySE("sounds/ses/ng");
            }
        });

        _btnNo.onClick.AddListener(() =>
        {

            AudioManager.Instance.PlaySE("sounds/ses/cancell");

            endAnimation(() =>
            {
                Destroy(this.gameObject);
            });
        });

        _btnClose.onClick.AddListener(() =>
        {

            AudioManager.Instance.PlaySE("sounds/ses/cancell");

            endAnimation(() =>
            {
                Destroy(this.gameObject);
            });
        });

        Debug.Log("iconPath" + iconPath + " stillNo" + stillNo + " COST" + cost);
        SpriteAtlas _atlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/albums");
        _imgStill.sprite = _atlas.GetSprite(iconPath);

        // The prefab's description text is a format string whose {0} becomes the cost, for example
        // 1500.
        _txtDescription.text = string.Format(_txtDescription.text, cost);

        startAnimation();
    }

    private void SetItemCount()
    {
        // The "#,0" format groups thousands, so 12345 shows as "12,345" with the current culture's
        // separator.
        _txtCoin.text = gameManager.GetCoinCount().ToString("#,0");

        // Children are matched by the names keyItemBase1 to keyItemBase4, and any other child
        // shows 0. Every child needs a txtKeyItemCount child, or the lookup fails.
        foreach (Transform child in _keyItems)
        {
            string childName = child.name;
            int itemCount = 0;

            Text itemCountText = child.Find("txtKeyItemCount").GetComponent<Text>();
            if (childName.Equals("keyItemBase1")) { itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Green); }
            else if (childName.Equals("keyItemBase2")) { itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Orange); }
            else if (childName.Equals("keyItemBase3")) { itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Blue); }
            else if (childName.Equals("keyItemBase4")) { itemCount = gameManager.GetKeyItemCount((int)KeyItemNo.Red); }

            itemCountText.text = itemCount.ToString();
        }
    }


    // 開かれるときのアニメーション
    private void startAnimation()
    {
        // Fades the background image to dark grey. The panel starts half a canvas height below
        // centre, for example -960 on a 1920-high canvas, then slides up with OutCirc over 0.25
        // seconds.
        float col = 0.28235295f;
        float colTime = 0.25f;
        var tweenImage = GetComponent<Image>();
        tweenImage.DOColor(new Color(col, col, col, 1), colTime);

        _rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        _rtDialog.DOMoveY(0, colTime).SetEase(Ease.OutCirc);

        var canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.DOFade(1, 0.25f);
    }



    /// <summary>
    /// Runs the callback at once with no tween, so closing is instant.
    /// </summary>
    public void endAnimation(System.Action action = null)
    {
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Blocks input on the whole dialog while the panel slides down, runs the callback at the
    /// bottom, then re-enables input and slides the panel back up.
    /// </summary>
    private void changeAnimation(System.Action action = null)
    {
        float animTime = 0.25f;
        CanvasGroup thisCanvasGroup = GetComponent<CanvasGroup>();
        thisCanvasGroup.interactable = false;
        _rtDialog.DOMoveY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2, animTime).OnComplete(() =>
        {
            if (action != null)
            {
                action();
            }

            thisCanvasGroup.interactable = true;
            _rtDialog.DOMoveY(0, animTime).SetEase(Ease.OutCirc);
        });
    }

}
