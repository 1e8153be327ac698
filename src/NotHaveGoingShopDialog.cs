/*
 * Dialog offering a move to the shop. Enabling it slides it up and fades it in. Start wires the
 * buttons and marks in GameManager that a dialog is open, and disabling clears that mark. Close
 * and No only destroy the dialog, while Yes destroys it and asks MultiSceneManager to move to
 * "ShopScene" with argument 1.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NotHaveGoingShopDialog : MonoBehaviour
{
    [SerializeField]
    Button _btnClose;

    [SerializeField]
    Button _btnYes;
    [SerializeField]
    Button _btnNo;

	[SerializeField] private RectTransform rtDialog;

    // Use this for initialization
    void Start()
    {
        _btnClose.onClick.AddListener(() =>
        {
            Destroy(this.gameObject);
        });

        _btnNo.onClick.AddListener(() =>
        {
            Destroy(this.gameObject);
        });

        _btnYes.onClick.AddListener(() =>
        {
            Destroy(this.gameObject);
            MultiSceneManager.Instance.SceneMove("ShopScene", 1);
        });
        GameManager.Instance.setIsThereDialog(true);
    }

    /// <summary>
    /// Places the dialog at minus half the canvas height and tweens it to world Y 0 with OutCirc
    /// while the CanvasGroup fades to alpha 1, both over 0.25 seconds.
    /// </summary>
    private void startAnimation()
    {
        var gray = 72f / 255f;
        var duration = 0.25f;

        // モーダルレイヤーの初期位置
        var _rtDialog_HideY = -Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2;
        rtDialog.SetLocalPositionY(_rtDialog_HideY);
        // モーダルレイヤーのアニメーション
        rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);

        var _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.DOFade(1, 0.25f);
    }

    /// <summary>
    /// Fades the CanvasGroup to 0 and runs the optional action after the fade; this method does not
    /// destroy the object.
    /// </summary>
    public void endAnimation(System.Action action = null)
    {
        var _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.DOFade(0, 0.25f).
            OnComplete(() =>
            {
                if (action != null)
                    action();
            });
    }

    void OnEnable()
    {
        startAnimation();
    }

    void OnDisable()
    {
        GameManager.Instance.setIsThereDialog(false);
        endAnimation();
    }
}
