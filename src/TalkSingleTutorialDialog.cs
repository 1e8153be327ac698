/*
 * Slides and fades the single-mode tutorial dialog in whenever it is enabled, and fades its
 * CanvasGroup out when it is disabled. endAnimation can also be called directly with a callback,
 * which runs only after the 0.25 second fade completes; the disable path passes none.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using DG.Tweening;
using System;
using UnityEngine.Events;

/// <summary>
/// TalkSingleTutorialDialog.cs ProfileType : MonoBehaviour class
/// 恋愛中のチュートリアルダイアログ
/// </summary>
public class TalkSingleTutorialDialog : MonoBehaviour
{
    [SerializeField]
    private RectTransform rtDialog = null;

    // Start is called before the first frame update
    void Start()
    {

    }

    // ダイアログ開始時
    private void startAnimation()
    {
        float animatoinRate = 0.25f;

        var canvasGroup = GetComponent<CanvasGroup>();

        // The panel is placed half a canvas height below, then eases up to Y 0 while the group
        // fades in.
        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        rtDialog.DOMoveY(0.0f, animatoinRate).SetEase(Ease.OutCirc);

        canvasGroup.DOFade(1.0f, animatoinRate);
    }

    // ダイアログ終了時
    public void endAnimation(Action action = null)
    {
        var canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.DOFade(0.0f, 0.25f).OnComplete(() =>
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
