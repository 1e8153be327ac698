/*
 * Asks whether to download part of the data (about amoutData MB) or all of it (about allAmoutData
 * MB), writing both sizes into labels once in Awake. Yes posts "DownloadConfirmed" and the all
 * button posts "AllDownloadConfirmed", both with no sender, and each then destroys the dialog.
 * Close loads MyPageScene through MultiSceneManager. Init must set both values before the instance
 * is created, since Awake reads them only once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class PartDownloadConfirmDialog : MonoBehaviour
{
    public int amoutData;
    public int allAmoutData;

    [SerializeField] private Text _txtAmountData;
    [SerializeField] private Text _txtAllAmountData;
    [SerializeField] private Button _btnClose;
    [SerializeField] private Button _btnYes;
    [SerializeField] private Button _btnAllYes;
    [SerializeField] private RectTransform _rtDialog;

    public void Init(int data, int allData)
    {
        amoutData = data;
        allAmoutData = allData;
    }

    private void Awake()
    {
        _txtAmountData.text = string.Format("約{0}MB", amoutData);
        _txtAllAmountData.text = string.Format("約{0}MB", allAmoutData);

        _btnClose.onClick.AddListener(() =>
        {
            MultiSceneManager.Instance.EmptySceneLoad("MyPageScene", 1, 1);
        });

        _btnYes.onClick.AddListener(() =>
        {
            NotificationCenter.DefaultCenter.PostNotification(null, "DownloadConfirmed");
            Destroy(this.gameObject);
        });

        _btnAllYes.onClick.AddListener(() =>
        {
            NotificationCenter.DefaultCenter.PostNotification(null, "AllDownloadConfirmed");
            Destroy(this.gameObject);
        });


        this.startAnimation();

    }

    void Start()
    {
    }

    /// <summary>
    /// Greys the backing Image to 72/255 per channel over 0.25 s while the panel rises from half a
    /// canvas height below centre to world Y 0 with OutCirc.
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
    /// Fades the CanvasGroup out over 0.25 s, runs the optional callback, then destroys the dialog.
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
