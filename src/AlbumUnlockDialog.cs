/*
 * Dialog for unlocking an album item that shows the player's coin and key item counts, an animated
 * icon and a Yes button. Callers configure it through the set methods. setYesAction wires the Yes
 * button, and at click time the _isAlbumOpen flag decides whether the stored open action or the
 * action passed to setYesAction runs before the dialog destroys itself. Start fills in the counts
 * and starts two endless rotations of the light effects.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AlbumUnlockDialog : CommonSelectDialog
{

    private GameManager gameManager;
    [SerializeField] private Transform _keyItems;
    [SerializeField] private Text _txtCoin;
    [SerializeField] private Text _txtFailed;

    [SerializeField] private Image _imgLightEffect1;
    [SerializeField] private Image _imgLightEffect2;
    [SerializeField] private Image _imgStoryIcon;
    [SerializeField] private Image _imgGrayIcon;
    [SerializeField] private Image _imgLockIcon;
    [SerializeField] private Text _txtButtonText;

    private bool _isAlbumOpen = false;
    private System.Action _openAction;

    public void setAlbumOpenMode(bool _mode) {
        this._isAlbumOpen = _mode;
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        // The GameManager is fetched only if not already set; SetItemCount needs it straight
        // after.
        if (gameManager == null)
        {
            gameManager = GameManager.Instance;
        }

        SetItemCount();

        // With incremental loops, each 0.1 s cycle adds the same change again, so the two lights
        // keep turning in opposite directions.
        _imgLightEffect1.rectTransform.DOLocalRotate(new Vector3(0, 0, _imgLightEffect1.rectTransform.localRotation.z + 1), 0.1f).SetLoops(-1, LoopType.Incremental);
        _imgLightEffect2.rectTransform.DOLocalRotate(new Vector3(0, 0, _imgLightEffect2.rectTransform.localRotation.z - 1), 0.1f).SetLoops(-1, LoopType.Incremental);

        _btnCloseSingle.gameObject.SetActive(false);
    }

    void Update()
    {

    }

    private void SetItemCount()
    {
        // N0 formats with group separators and no decimals; for example, 12345 becomes 12,345
        // under an English culture.
        _txtCoin.text = gameManager.GetCoinCount().ToString("N0");

        foreach (Transform keyItem in _keyItems)
        {
            string keyItemName = keyItem.name;

            var cnt = 0;
            var txtKeyCnt = keyItem.Find("txtKeyItemCount").GetComponent<Text>();

            // Children are matched by object name. A child with any other name still needs a
            // txtKeyItemCount child, and it shows 0.
            if (keyItemName.Equals("keyItemBase1"))
            {
                cnt = gameManager.GetKeyItemCount((int)KeyItemNo.Green);
            }
            else if (keyItemName.Equals("keyItemBase2"))
            {
                cnt = gameManager.GetKeyItemCount((int)KeyItemNo.Orange);
            }
            else if (keyItemName.Equals("keyItemBase3"))
            {
                cnt = gameManager.GetKeyItemCount((int)KeyItemNo.Blue);
            }
            else if (keyItemName.Equals("keyItemBase4"))
            {
                cnt = gameManager.GetKeyItemCount((int)KeyItemNo.Red);
            }

            txtKeyCnt.text = cnt.ToString();
        }
    }

    // エフェクトの表示を変更する
    public void setEffectDrawMode(bool type) {
        this._imgLightEffect1.gameObject.SetActive(!type);
        this._imgLightEffect2.gameObject.SetActive(!type);
        this._imgGrayIcon.gameObject.SetActive(type);
        this._imgLockIcon.gameObject.SetActive(type);
    }

    // StoryのIconの情報を取得する
    public void setStoryIcon(Image imgStoryIcon) {
        this._imgStoryIcon.sprite = imgStoryIcon.sprite;
        this._imgStoryIcon.SetNativeSize();
        this._imgGrayIcon.sprite = imgStoryIcon.sprite;
        this._imgGrayIcon.SetNativeSize();
    }

    // ボタンのテキストを変更する
    public void setButtonText(string eventButtonName) {
        this._txtButtonText.text = eventButtonName;

    }

    /// <summary>
    /// Passing false disables Yes and shows the not-enough-coins message; true clears the message.
    /// </summary>
    public void setYesButtonActive(bool isActive) {
        this._btnYes.interactable = isActive;
        if (isActive)
        {
            this._txtFailed.text = string.Empty;
        }
        else {
            this._txtFailed.text = "コインが不足しています";
        }
    }


    /// <summary>
    /// The argument controls only Yes and No; the single close button is hidden either way.
    /// </summary>
    public override void setDialogType(bool type)
    {
        _btnYes.gameObject.SetActive(!type);
        _btnNo.gameObject.SetActive(!type);
        _btnCloseSingle.gameObject.SetActive(false);
    }


    public override void setYesAction(System.Action action)
    {
        // Removing the old listeners first keeps a single handler even if this is called more than
        // once.
        _btnYes.onClick.RemoveAllListeners();
        _yesActionSet = true;
        _btnYes.onClick.AddListener(() =>
        {

            AudioManager.Instance.PlaySE("sounds/ses/button00");

            _dialogEffext.endAnimation(()=> {
                // _isAlbumOpen and _openAction are read when the button is pressed, so
                // setAlbumOpenMode and setEventOpenAction may be called after setYesAction.
                if (_isAlbumOpen)
                {
                    if (_openAction != null)
                    {
                        _openAction();
                    }
                }
                else {
                    if (action != null)
                    {
                        action();
                    }
                }
                Debug.Log("現在の処理" + _isAlbumOpen);
                // The dialog is destroyed only after the chosen action has run inside the
                // end-animation callback.
                Destroy(this.gameObject);
            });
        });
    }

    public void setEventOpenAction(System.Action action)
    {
        // A null argument is ignored, which keeps any action set earlier.
        if (action != null)
        {
            this._openAction = action;
        }
    }

}
