/*
 * Confirms spending diamonds on a hint. The dialog is reused by toggling active rather than
 * destroyed. OnEnable slides the panel in and fades the CanvasGroup up, and OnDisable fades it
 * down. Each enable re-reads the diamond count, showing Yes when the player can pay and the shop
 * button and alert otherwise. Yes checks the server connection, deducts Const.HINT_DIA_COST and
 * posts SetHintOpenDiaUse from the deduction callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class HintDiaUseConfirmDialog : MonoBehaviour
{
    private GameManager gameManager;

    [SerializeField] Text _txtTitle;
    [SerializeField] Text _txtMessage;
    [SerializeField] Text _txtDia;
    [SerializeField] Text _txtAlert;
    [SerializeField] Button _btnClose;
    [SerializeField] Button _btnShop;
    [SerializeField] Button _btnYes;
    [SerializeField] Button _btnNo;
    [SerializeField] RectTransform rtDialog;

    void Start()
    {
        gameManager = GameManager.Instance;

        _btnClose.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            gameObject.SetActive(false);
        });
        _btnNo.onClick.AddListener(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            gameObject.SetActive(false);
        });
        _btnShop.onClick.AddListener(() => {
            // リザルトのショップから、別画面でショップを開き
            // ダイアログを閉じるだけでもショップに戻れるようにする
            MultiSceneManager.Instance.SceneMove("ShopScene", 1);
            gameObject.SetActive(false);
        });
        _btnYes.onClick.AddListener(() => {

            // gudm接続状態確認
            if (!CallerelManager.Instance.CanPointRequest() || CallerelManager.Instance._isConnecting == true)
            {
                // gudm未接続だった場合はエラーを表示してreturn
                AudioManager.Instance.PlaySE("sounds/res/ng");
                var callerelError = CommonDialogCreator.CreateDialog("CallerelConnectingError", 0);
                Instantiate(callerelError, Common.GetActiveSceneCanvas().transform);
                return;
            }

            var currentDia = gameManager.GetPointCount("dia");
            // The count is checked again here, and the dialog closes below whether or not the
            // deduction ran.
            if(currentDia >= Const.HINT_DIA_COST)
            {
                AudioManager.Instance.PlaySE("sounds/ses/button00");

                Common.sendUnityAnalyze("diaHint");

                gameManager.MinusPointCount(Const.HINT_DIA_COST, "dia", 1, () => {
                    // ヒントOPEN発火
                    NotificationCenter.DefaultCenter.PostNotification(null, "SetHintOpenDiaUse");
                });     
            }
            gameObject.SetActive(false);
        });

        // Called once directly because the OnEnable subscription below is made in Start, after the
        // first enable has already happened.
        SetCurrentDia();

        this.OnEnableAsObservable().Subscribe(_=> {
            SetCurrentDia();
        });

    }

    /// <summary>
    /// Hides the alert by default and shows it only in the short-of-diamonds branch. With cost 10
    /// and 4 owned, Yes is hidden and Shop and the alert are shown.
    /// </summary>
    private void SetCurrentDia()
    {

        _txtAlert.gameObject.SetActive(false);
        var count = gameManager.GetPointCount("dia");
        _txtDia.text = string.Format("消費ダイヤ：{0}\n所持数\u3000\u3000：{1}", Const.HINT_DIA_COST, count);
        if (count >= Const.HINT_DIA_COST)
        {
            _btnYes.gameObject.SetActive(true);
            _btnShop.gameObject.SetActive(false);
        }
        else
        {
            _txtAlert.gameObject.SetActive(true);
            _btnYes.gameObject.SetActive(false);
            _btnShop.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Places the panel half the canvas height below centre, slides it to Y 0 with OutCirc over
    /// 0.25 s, and fades the CanvasGroup to fully visible.
    /// </summary>
    private void startAnimation()
    {
        var startBackgroundAlpha = 72f/255f;
        var animationSpeed = 0.25f;

        var windowHeight = Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y;

        rtDialog.SetLocalPositionY((-windowHeight) / 2);
        rtDialog.DOMoveY(0, animationSpeed).SetEase(Ease.OutCirc);

        var background = gameObject.GetComponent<CanvasGroup>();

        background.DOFade(1, 0.25f);
    }

    /// <summary>
    /// Fades the CanvasGroup to 0 over 0.25 s and then runs the optional action; it does not
    /// destroy or deactivate the object.
    /// </summary>
    public void endAnimation(System.Action action = null)
    {
        var background = gameObject.GetComponent<CanvasGroup>();

        background.DOFade(0, 0.25f).OnComplete(() =>
        {
            if (action != null)
            {
                action();
            }
        });
    }

    void OnEnable()
    {
        startAnimation();
    }

    void OnDisable()
    {
        endAnimation();
    }
}
