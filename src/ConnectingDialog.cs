/*
 * Displays a connecting overlay made of a dimmed background, a pulsing image and a spinning
 * triangle until a notification removes it. Awake registers for two notifications whose names
 * match the handlers CallerelConnectingFinished and ConnectingDialogDestroy, and registers them
 * again on enable events. Closing always goes through ConnectingDialogDestroy, which kills the
 * image tweens before destroying the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class ConnectingDialog : MonoBehaviour
{
    [SerializeField]
    private Image _imgBg;
    [SerializeField]
    private Image _imgConnecting;
    [SerializeField]
    private Image _imgTriangle;

    private float rotate = 0;

    /// <summary>
    /// When true, a CallerelConnectingFinished notice without requestType 4 leaves the dialog open.
    /// </summary>
    public bool notCloseCallerelConnectingFinished = false;

    private void Awake()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "CallerelConnectingFinished");
        NotificationCenter.DefaultCenter.AddObserver(this, "ConnectingDialogDestroy");

        _imgBg.DOFade(0.4f, 0.5f);
        // Pulses alpha between its current value and 0.6 forever; the -1 loop count never
        // completes on its own.
        _imgConnecting.DOFade(0.6f, 0.8f).SetEase(Ease.InOutBack).SetLoops(-1, LoopType.Yoyo);

        this
            .OnEnableAsObservable()
            .Subscribe(_ =>
            {
				NotificationCenter.DefaultCenter.AddObserver(this, "CallerelConnectingFinished");
                NotificationCenter.DefaultCenter.AddObserver(this, "ConnectingDialogDestroy");
            });
    }

    void Start()
    {
        transform.localScale = new Vector3(1f, 1.05f);
    }

    void CallerelConnectingFinished(NotificationCenter.Notification note)
    {
        int requestType = 0;
        if (note.data != null)
        {
            // Missing or null data leaves requestType at 0; when keys repeat the last match wins,
            // and the value must be a boxed int or the cast throws.
            foreach (System.Collections.DictionaryEntry data in note.data)
            {
                if (data.Key.Equals("requestType"))
                {
                    requestType = (int)data.Value;
                }
            }
        }
        // A requestType of 4 delays closing by 1 s and ignores notCloseCallerelConnectingFinished.
        // For other values the dialog closes at once unless that flag is set.
        if (requestType == 4)
        {
            DOVirtual.DelayedCall(1.0f, () =>
            {
                ConnectingDialogDestroy();
            });
        }
        else if (notCloseCallerelConnectingFinished == false)
        {
            ConnectingDialogDestroy();
        }
    }
    public void ConnectingDialogDestroy()
    {
        // The tweens are stopped first because the endless pulse would otherwise keep targeting
        // the destroyed image.
        _imgBg.DOKill();
        _imgConnecting.DOKill();
        Destroy(gameObject);
    }

    void Update()
    {
        _imgTriangle.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotate));
        // Adds 5 degrees per frame, so a full turn takes 72 frames whatever the frame time; the
        // reset keeps the applied angle within 0 to 355.
        rotate += 5f;

        if (rotate >= 360.0f)
        {
            rotate = 0f;
        }
    }
}
