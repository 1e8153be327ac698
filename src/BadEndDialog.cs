/*
 * Shows a modal panel that slides up from below while its background darkens, then fades out and
 * destroys itself when any of its three buttons is pressed. The next button also posts
 * OpenChartDialog once the fade ends, in either characterID branch. The two close buttons only
 * play a cancel sound and fade.
 */
using DG.Tweening;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BadEndDialog : MonoBehaviour
{
	public int groupID;

	public int characterID;

	[SerializeField]
	private Button _btnClose;

	[SerializeField]
	private Button ButtonBadEndClose;

	[SerializeField]
	private Button ButtonBadEndNext;

	[SerializeField]
	private RectTransform _rtDialog;

	public void Init(int groupID, int characterID)
	{
		Debug.Log("BadEndDialog Init");
		this.groupID = groupID;
		this.characterID = characterID;
	}

	private void Awake()
	{
		Debug.Log("BadEndDialog Awake");
		ButtonBadEndNext.OnClickAsObservable().Subscribe(delegate
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			endAnimation(delegate
			{
				if (characterID >= 1)
				{
					NotificationCenter.DefaultCenter.PostNotification(this, "OpenChartDialog");
				}
				else
				{
					NotificationCenter.DefaultCenter.PostNotification(this, "OpenChartDialog");
				}
			});
		});
		ButtonBadEndClose.OnClickAsObservable().Subscribe(delegate
		{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");
			endAnimation();
			Debug.Log("Destroy");
		});
		_btnClose.OnClickAsObservable().Subscribe(delegate
		{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");
			endAnimation();
			Debug.Log("Destroy");
		});
		startAnimation();
	}

	private void Start()
	{
		Debug.Log("BadEndDialog Start");
		Debug.Log(groupID + " groupID");
	}

	private void startAnimation()
	{
		// The background target is a dark gray, 72/255 ≈ 0.28 per channel and fully opaque. Both
		// tweens last a quarter second.
		float gray = 72f / 255f;
		float duration = 0.25f;
		Image background = this.GetComponent<Image>();
		background.DOColor(new Color(gray, gray, gray, 1f), duration);
		// Places the panel half the canvas height below center, e.g. −540 for a 1080-high canvas,
		// then eases its world y to 0.
		_rtDialog.SetLocalPositionY((0f - Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y) / 2f);
		_rtDialog.DOMoveY(0f, duration).SetEase(Ease.OutCirc);
	}

	private void endAnimation(Action finishAction = null)
	{
		CanvasGroup canvasGroup = this.GetComponent<CanvasGroup>();
		// Runs the callback before Destroy. This object needs a CanvasGroup for the fade, and
		// startAnimation needs an Image on it.
		canvasGroup.DOFade(0f, 0.25f).OnComplete(delegate
		{
			finishAction?.Invoke();
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}
}
