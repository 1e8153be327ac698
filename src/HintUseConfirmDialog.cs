/*
 * Confirms using one hint glass item to open a hint. Like the diamond version, it is shown and
 * hidden with SetActive and animates in OnEnable and OnDisable. SetView refreshes the item count
 * and button layout on every enable. Yes consumes the item and posts the same SetHintOpenDiaUse
 * notification as the diamond path.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class HintUseConfirmDialog : MonoBehaviour
{
    [SerializeField] Text _txtCurrentHintItemCount;
    [SerializeField] Button _btnClose;
    [SerializeField] Button _btnYes;
    [SerializeField] Button _btnNo;
    [SerializeField] RectTransform rtDialog;

    void Start()
    {
        // Yes consumes one HintGlass and posts the notification directly, without checking the
        // count first.
        _btnYes.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");

            Common.sendUnityAnalyze("itemHint");

            // アイテム消費
            GameManager.Instance.MinusItemCount((int)ItemNo.HintGlass, 1);
            NotificationCenter.DefaultCenter.PostNotification(this, "SetHintOpenDiaUse");
            gameObject.SetActive(false);
        });

        _btnNo.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");

            gameObject.SetActive(false);
        });

        _btnClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            gameObject.SetActive(false);
        });

        // Called once here because the OnEnable subscription below only covers later enables.
        SetView();


        this.OnEnableAsObservable().Subscribe(_ => SetView());
    }

    public void SetView()
    {
        var hint = GameManager.Instance.GetItemCount((int)ItemNo.HintGlass);
        _txtCurrentHintItemCount.text = string.Format("所持数:{0}", hint);
        
        Debug.Log("チュートリアル番号" + GameManager.Instance.GetFinishedGroupTutorial());
        // When GetFinishedGroupTutorial returns 8, Yes is centred at x 0 and No and Close are
        // hidden, leaving Yes as the only choice. Otherwise Yes sits at x 110 beside No, and both
        // No and Close are shown again.
        if(GameManager.Instance.GetFinishedGroupTutorial() == 8)
        {
            _btnYes.transform.localPosition = new Vector3(0f,-240f);
            _btnNo.gameObject.SetActive(false);
            _btnClose.gameObject.SetActive(false);
        }
        else
        {
            _btnYes.transform.localPosition = new Vector3(110f,-240f);
            _btnNo.gameObject.SetActive(true);
            _btnClose.gameObject.SetActive(true);   
        }
    }

    private void startAnimation()
    {

        var startBackgroundAlpha = 72f/255f;
        var animationDuration = 0.25f;

        var windowHeight = Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y;

        rtDialog.SetLocalPositionY((-windowHeight) / 2);
        rtDialog.DOMoveY(0, animationDuration).SetEase(Ease.OutCirc);

        var background = gameObject.GetComponent<CanvasGroup>();

        background.DOFade(1, 0.25f);
    }

    /// <summary>
    /// Fades the CanvasGroup out over 0.25 s and then runs the optional action; the object itself
    /// is left in place.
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
