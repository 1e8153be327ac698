/*
 * Shows a fixed prompt toward the Happy End, opened by ClearDialog after a Normal End. Start wires
 * both close buttons to a fade-out and slides the panel in. The cancel sound plays when the fade
 * completes, just before the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;
using DG.Tweening;

public class HappyEndRecommendDialog : MonoBehaviour
{
    [SerializeField] private Button _btnClose;
    [SerializeField] private Button _btnCenterClose;
    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtDescription;
    [SerializeField] private RectTransform _rtDialog;

    void Start()
    {
        _btnClose.onClick.AddListener(() => {
            endAnimation();
        });
        _btnCenterClose.onClick.AddListener(() => {
            endAnimation();
        });

        startAnimation();
    }

    private void startAnimation()
    {
        var startBackgroundAlpha = 72f/255f;
        var animationSpeed = 0.25f;
        var background = gameObject.GetComponent<Image>();
        background.DOColor(new Color(startBackgroundAlpha, startBackgroundAlpha, startBackgroundAlpha, 1), animationSpeed);

        var windowHeight = Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y;
        _rtDialog.SetLocalPositionY((-windowHeight) / 2);
        _rtDialog.DOMoveY(0, animationSpeed).SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// Unlike the other dialogs, the cancel sound plays after the 0.25 s fade rather than on click.
    /// </summary>
    private void endAnimation()
    {
        var canvasGroup = gameObject.GetComponent<CanvasGroup>();
        canvasGroup.DOFade(0, 0.25f).OnComplete(() => {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            Destroy(gameObject);
        });
    }
}
