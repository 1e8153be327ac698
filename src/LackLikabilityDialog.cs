/*
 * Shows a modal saying a likability threshold must be reached, with a choice to open the chart
 * dialog or close. Init stores the threshold and character ID before the object is instantiated.
 * Awake then builds the message from the threshold, wires the three buttons and starts the
 * slide-in. Every button first turns off the talk scene's auto-progress mode. Yes fades out and
 * then posts the "OpenChartDialog" notification, while No and Close only fade out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

/// <summary>
/// 好感度が足りないことを知らせるダイアログです。
/// </summary>
public class LackLikabilityDialog : MonoBehaviour
{
	[SerializeField] private Button _btnClose;
	[SerializeField] private Button _btnNo;
	[SerializeField] private Button _btnYes;
	[SerializeField] private Text _txtDescription;
	[SerializeField] private RectTransform _rtDialog;

	/// <summary>
	/// Awake reads this to build the message, so it must be set before Awake runs; with 80 the text
	/// reads "…好感度が80%必要です…".
	/// </summary>
	public int cond;
    public int characterID;
    GameManager gameManager;

    /// <summary>
    /// The creator calls this on the loaded prefab, not on a scene copy, because Awake uses these
    /// values and runs as soon as the prefab is instantiated.
    /// </summary>
    public void Init(int characterID, int cond)
    {
        Debug.Log("LackLikabilityDialog Init");

        this.cond = cond;
        this.characterID = characterID;
    }

    void Awake()
    {
        gameManager = GameManager.Instance;
        Debug.Log("LackLikabilityDialog Awake");

        _txtDescription.text = string.Format("次に進むには好感度が{0}%必要です\nリトライして好感度を達成しましょう\n\n攻略チャートから「リトライ」ができます", cond);

        _btnYes.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            Common.GetActiveSceneManager<TalkScene>().IsAutoProgressMode = false;

            endAnimation(() =>
            {
                // postCheckEnabled is off only while the notification is posted and is set back to
                // true right after it.
                gameManager.postCheckEnabled = false;
                NotificationCenter.DefaultCenter.PostNotification(this, "OpenChartDialog");
                gameManager.postCheckEnabled = true;

                Destroy(gameObject);
                Debug.Log("Destroy");
            });
        });

        _btnNo.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");

            Common.GetActiveSceneManager<TalkScene>().IsAutoProgressMode = false;

            endAnimation();
            Debug.Log("Destroy");
        });

        _btnClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");

            Common.GetActiveSceneManager<TalkScene>().IsAutoProgressMode = false;

            endAnimation();
            Debug.Log("Destroy");
        });

        startAnimation();
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Fades the mask image to an opaque gray (72/255, about 0.28 per channel) and moves the dialog
    /// from minus half the canvas height to world Y 0 over 0.25 seconds, so with a 1920-high canvas
    /// it starts at local Y -960.
    /// </summary>
    private void startAnimation()
    {
        var gray = 72f / 255f;
        var duration = 0.25f;

        // Fadeイン
        var _imgMask = GetComponent<Image>();
        _imgMask.DOColor(new Color(gray, gray, gray, 1), duration);

        // モーダルレイヤーの初期位置
        var _rtDialog_HideY = -Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2;
        _rtDialog.SetLocalPositionY(_rtDialog_HideY);
        // モーダルレイヤーのアニメーション
        _rtDialog.DOMoveY(0, duration).
            SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// 消えるアニメーション
    /// </summary>
    /// <param name="finishAction">Finish action.</param>
    private void endAnimation(System.Action finishAction = null)
    {
        // Fades the whole dialog through its CanvasGroup to alpha 0 in 0.25 seconds. The optional
        // action runs only when the fade completes, and the dialog is destroyed after it.
        var _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.DOFade(0, 0.25f).
            OnComplete(() =>
            {
                if (null != finishAction)
                {
                    finishAction();
                }

                Destroy(this.gameObject);
            });
    }
}
