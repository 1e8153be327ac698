/*
 * Shows a tutorial-finish bonus dialog that slides in on enable and moves to the end of its
 * siblings so it draws on top. Closing deactivates it, and OnDisable then passes 14 to
 * GameManager.SetFinishedGroupTutorial, posts ShowContinuousLoginBonusDialog and fades out.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using System;
using DG.Tweening;

public class TutorialFinishBonusDialog : MonoBehaviour
{
    [SerializeField]
    private RectTransform rtDialog;

    [SerializeField]
    private Button _btnClose;

    // Use this for initialization
    void Start()
    {
        _btnClose.onClick.AddListener(() => {
            this.gameObject.SetActive(false);
        });
    }

	void OnDisable() {
        // Runs on every disable, not only after the close button, so both calls repeat whenever
        // the object is deactivated.
        GameManager.Instance.SetFinishedGroupTutorial(14);
        NotificationCenter.DefaultCenter.PostNotification(this, "ShowContinuousLoginBonusDialog");
        this.endAnimation();
	}

	private void startAnimation()
	{
		float ratio = 0.28235295f;
		float duration = 0.25f;

		//Y座標初期化
		rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2f);

		//上マスが出現するアニメーション
		rtDialog.DOMoveY(0, duration).SetEase(Ease.OutCirc);

		//背景をフェードしてくるアニメーション
		var cg = this.GetComponent<CanvasGroup>();
		cg.DOFade(1, 0.25f);
	}

	public void endAnimation(System.Action action = null)
	{
		CanvasGroup cg = this.GetComponent<CanvasGroup>();
		cg.DOFade(0f, 0.25f).OnComplete(delegate {
			if (action != null)
			{
				action();
			}
		});
	}

	void OnEnable() {
		this.startAnimation();
        this.transform.SetAsLastSibling();
	}
}
