/*
 * Shows a modal asking whether to download about amoutData MB, writing that size into its label
 * once in Awake. Yes posts the "DownloadConfirmed" notification with no sender and destroys the
 * dialog, while Close and No load MyPageScene through MultiSceneManager. Init must run before the
 * instance is created, because Awake reads amoutData only once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class DownloadConfirmDialog : MonoBehaviour
{
    public int amoutData;

    [SerializeField] private Text _txtAmountData;
    [SerializeField] private Button _btnClose;
    [SerializeField] private Button _btnYes;
    [SerializeField] private Button _btnNo;
    [SerializeField] private RectTransform _rtDialog;

    public void Init(int data)
    {
        amoutData = data;
    }

    private void Awake()
    {
        _txtAmountData.text = string.Format("約{0}MB", amoutData);
        _btnNo.onClick.AddListener(() =>
        {
            MultiSceneManager.Instance.EmptySceneLoad("MyPageScene", 1, 1);
        });

        _btnClose.onClick.AddListener(() =>
        {
            MultiSceneManager.Instance.EmptySceneLoad("MyPageScene", 1, 1);
        });

        _btnYes.onClick.AddListener(() =>
        {
            NotificationCenter.DefaultCenter.PostNotification(null, "DownloadConfirmed");
            Destroy(this.gameObject);
        });

        this.startAnimation();

    }

    void Start()
    {
    }

    /// <summary>
    /// Greys the backing Image to an opaque 72/255 per channel over 0.25 s. The panel starts half a
    /// canvas height below centre and tweens its world Y to 0 with OutCirc; a 1920-high canvas
    /// starts it at local y -960.
    /// </summary>
    private void startAnimation()
    {
        float colorOffset = 72.0f / 255.0f;
        float duration = 0.25f;
        var mask = this.GetComponent<Image>();
        mask.DOColor(new Color(colorOffset, colorOffset, colorOffset, 1.0f), duration);

        _rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2.0f);
        _rtDialog.DOMoveY(0.0f, duration).SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// Fades the CanvasGroup to zero alpha over 0.25 s, runs finishAction if one is given, and only
    /// then destroys the dialog.
    /// </summary>
    private void endAnimation(Action finishAction = null)
    {
        CanvasGroup panel = this.GetComponent<CanvasGroup>();

        panel.DOFade(0.0f, 0.25f).OnComplete(() =>
        {
            if (finishAction != null)
            {
                finishAction();
            }

            GameObject.Destroy(this.gameObject);
        });
    }

}
