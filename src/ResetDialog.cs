/*
 * A confirmation dialog whose Yes button closes the profile and result dialogs and opens the chart
 * dialog, all through NotificationCenter posts. Awake subscribes the three buttons and starts the
 * slide-in. Both close buttons fade the dialog out and destroy it. Yes fades it out, posts the
 * notifications and destroys it. Init stores the IDs, which only the Yes handler reads.
 */
using UnityEngine.UI;
using UnityEngine;
using UniRx;
using DG.Tweening;
public class ResetDialog : MonoBehaviour
{
    private GameManager gameManager;
    [SerializeField] private Button _btnClose = null;
    [SerializeField] private Button ButtonResetClose = null;
    [SerializeField] private Button ButtonResetYes = null;
    [SerializeField] private RectTransform _rtDialog = null;



    /// <summary>
    /// Set by Init. A value of 1 or more takes the group branch of the Yes handler, though both
    /// branches post the same notifications.
    /// </summary>
    public int groupID = 0;
    public int characterID = 0;

    public void Init(int groupID, int characterID)
    {
        Debug.Log("ResetDialog Init");
        this.groupID = groupID;
        this.characterID = characterID;
    }

    // Use this for initialization
    void Awake()
    {
        gameManager = GameManager.Instance;
        Debug.Log("ResetDialog Awake");
        _btnClose.OnClickAsObservable().Subscribe(_ =>
        {
            endAnimation(() =>
            {
                GameObject.Destroy(gameObject);
                Debug.Log("Destroy");
            });
        });
        ButtonResetClose.OnClickAsObservable().Subscribe(_ =>
        {
            endAnimation(() =>
            {
                GameObject.Destroy(gameObject);
                Debug.Log("Destroy");
            });
        });
        ButtonResetYes.OnClickAsObservable().Subscribe(_ =>
        {
            endAnimation(() =>
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "CloseProfileDialog");
                // postCheckEnabled is cleared before the posts and set again right after them.
                gameManager.postCheckEnabled = false;
                if (groupID >= 1)
                {
                    NotificationCenter.DefaultCenter.PostNotification(this, "CloseResultDialog");
                    NotificationCenter.DefaultCenter.PostNotification(this, "OpenChartDialog");
                }
                else
                {
                    NotificationCenter.DefaultCenter.PostNotification(this, "CloseResultDialog");
                    // シングルの場合にも、CloseResultDialog必要
                    NotificationCenter.DefaultCenter.PostNotification(this, "OpenChartDialog");
                }
                gameManager.postCheckEnabled = true;

                GameObject.Destroy(gameObject);
                Debug.Log("Destroy");
            });
        });
        startAnimation();
    }

    void Start()
    {
        Debug.Log("ResetDialog Start");
        Debug.Log(groupID + " groupID");
    }

    /// <summary>
    /// Tints the backdrop Image to opaque dark grey (72/255 per channel) and moves the panel from
    /// half the canvas height below to y 0 in 0.25 s.
    /// </summary>
    private void startAnimation()
    {
        float c = 72.0f / 255;

        float duration = 0.25f;
        var img = GetComponent<Image>();
        img.DOColor(new Color(c, c, c, 1), duration);
        _rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        _rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// Fades out in 0.25 s, runs finishAction if one is given, and then destroys this object.
    /// </summary>
    private void endAnimation(System.Action finishAction = null)
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.DOFade(0, 0.25f).OnComplete(() =>
        {
            if (finishAction != null)
                finishAction();

            GameObject.Destroy(this.gameObject);
        });
    }
}
