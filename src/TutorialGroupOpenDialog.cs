/*
 * Shows a tutorial dialog that, when enabled, is moved last among its siblings and slides up from
 * half the canvas height below centre while its CanvasGroup fades in. The close button deactivates
 * it, which starts the 0.25 second fade-out in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using System;
using DG.Tweening;

public class TutorialGroupOpenDialog : MonoBehaviour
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
		this.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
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
        // The last sibling renders after the others under the same parent, putting the dialog in
        // front.
        this.transform.SetAsLastSibling();
	}
}
