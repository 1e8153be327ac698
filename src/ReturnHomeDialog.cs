/*
 * Confirms a return to the home screen. The Yes button closes the dialog and then asks
 * MultiSceneManager to load HomeScene. The frame slides in when enabled, and Close ignores taps
 * until the slide ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class ReturnHomeDialog : MonoBehaviour
{
    [SerializeField] private bool isAnimaiton;
    #region ui
    [SerializeField] private Button _btnYes = default;

    [SerializeField] private CanvasGroup frame = default;
    #endregion

    #region animator

    #endregion

    #region private
    #endregion

    #region public

    #region MonoBehaviour

    private void Awake()
    {
        _btnYes.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            // The scene load is passed to Close, so it runs only after the dialog hides. A tap
            // during the slide-in neither hides the dialog nor loads the scene.
            Close(()=> 
            MultiSceneManager.Instance.EmptySceneLoad("HomeScene", 2, 1));
        });

        _btnYes.SetScaleAnimation(gameObject);
    }

    private void OnEnable()
    {
        isAnimaiton = true;
        frame.transform.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
        frame.transform.DOMoveY(0, 0.25f).OnComplete(() => { isAnimaiton = false; }).SetEase(Ease.OutCirc);
    }
    #endregion

    #region animator
    #endregion

    #region private

    private void Close(Action compAct = null)
    {
        if (isAnimaiton) return;
        gameObject.SetActive(false);
        compAct?.Invoke();
    }
    #endregion

    #region public
    #endregion
    #region coroutine
    #endregion
    #endregion
}
