/*
 * Asks the player to confirm resetting a group's talk progress. Awake wires the three buttons and
 * starts the slide-in, and groupID arrives already serialized on the prefab through Init. Close
 * and No just fade out. Yes fades out, then broadcasts close notifications and resets the group in
 * GameManager. It then posts OnTalkReset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using DG.Tweening;
using System;


public class GroupResetDialog : MonoBehaviour
{
    private GameManager gameManager;
    /// <summary>
    /// Public so the value Init writes on the prefab is copied into each instance by Instantiate.
    /// </summary>
    public int groupID = 0;

    [SerializeField] private Button _btnClose;
    [SerializeField] private Button _btnNo;
    [SerializeField] private Button _btnYes;
    [SerializeField] private RectTransform _rtDialog;

    public void Init(int groupID)
    {
        Debug.Log("GroupResetDialog Init");
        this.groupID = groupID;
    }

    /// <summary>
    /// Setup is in Awake, so the buttons and the slide-in start as soon as the instance is created,
    /// before Start.
    /// </summary>
    void Awake()
    {
        gameManager = GameManager.Instance;
        Debug.Log("GroupResetDialog Awake");

        _btnClose.OnClickAsObservable().Subscribe(_ => {
            endAnimation(() => {
                Destroy(gameObject);
                Debug.Log("Destroy");
            });
        });

        _btnNo.OnClickAsObservable().Subscribe(_ => {
            endAnimation(() => {
                Destroy(gameObject);
                Debug.Log("Destroy");
            });
        });

        // Open result, profile and chart dialogs are told to close first. postCheckEnabled stays
        // false from before the chart close until the reset, latency clear and OnTalkReset
        // broadcast are done. CloseResultDialog is posted again after the reset.
        _btnYes.OnClickAsObservable().Subscribe(_ => {
            endAnimation(() => {
                NotificationCenter.DefaultCenter.PostNotification(this, "CloseResultDialog");
                NotificationCenter.DefaultCenter.PostNotification(this, "CloseProfileDialog");
                gameManager.postCheckEnabled = false;
                NotificationCenter.DefaultCenter.PostNotification(this, "CloseChartDialog");

                gameManager.ResetGroupLime(groupID);
                gameManager.SetGroupLimeBlockLatency(groupID, 0, 0);

                NotificationCenter.DefaultCenter.PostNotification(null, "OnTalkReset");
                NotificationCenter.DefaultCenter.PostNotification(this, "CloseResultDialog");
                gameManager.postCheckEnabled = true;
                Destroy(gameObject);
                Debug.Log("Destroy");
            });
        });

        startAnimation();
    }


    void Start()
    {

        Debug.Log("GroupResetDialog Start");
        Debug.Log(groupID + " groupID");
        
    }

    private void startAnimation()
    {
        var backgroundGray = 72f/255f;
        var animationDuration = 0.25f;
        var background = gameObject.GetComponent<Image>();
        background.DOColor(new Color(backgroundGray, backgroundGray, backgroundGray, 1), animationDuration);

        var windowHeight = Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y;
        _rtDialog.SetLocalPositionY((-windowHeight) / 2);
        _rtDialog.DOMoveY(0, animationDuration).SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// Fades the CanvasGroup to 0 over 0.25 s, runs the callback, then destroys the dialog.
    /// </summary>
    private void endAnimation(Action finishAction = null)
    {
        var canvasGroup = gameObject.GetComponent<CanvasGroup>();
        canvasGroup.DOFade(0, 0.25f).OnComplete(() => {
            if (finishAction != null)
            {
                finishAction();
            }
            Destroy(gameObject);
        });
    }
}
