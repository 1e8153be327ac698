/*
 * A screen-covering Image fades in, fades out, then destroys itself, posting a notification at
 * each turning point. Start resets the colour to transparent black or white, fades to endOpacity
 * over duration, then calls FadeDestroy and posts fadeOutNotificationKey. FadeDestroy waits delay,
 * fades to zero over endDuration, posts fadeInNotificationKey and destroys the object. A
 * "FadeDialogForceDestroy" notification skips straight to the destroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FadeDialog : MonoBehaviour {
	[SerializeField] Image _imgBg;
	public string fadeInNotificationKey = string.Empty;
	public string fadeOutNotificationKey = string.Empty;
	// フェードインの時間
	public float duration = 0.8f;
	// フェードアウトの時間
	public float endDuration = 0.8f;
	// 完了時の透過率
	public float endOpacity = 1.0f;
	public float alpha;
	// 遅延
	public float delay;
	// 黒か白か
	public int isBlack;

	public bool isFadeIn;
	public bool isDelay;
	public bool isFadeOut;

    // Use this for initialization
    void Start () {
		NotificationCenter.DefaultCenter.AddObserver(this, "FadeDialogForceDestroy");
		// Blocking raycasts keeps taps from reaching the UI behind the fade while it runs.
		_imgBg.raycastTarget = true;

		// 初期値を設定しておく
		if (isBlack == 1) {
			_imgBg.color = new Color (0, 0, 0, 0);
		} else {
			_imgBg.color = new Color (1, 1, 1, 0);
		}
		isFadeOut = false;
		isFadeIn = false;
		isDelay = false;

		// フェードインさせる
		var seq = DOTween.Sequence();
		seq.Append (_imgBg.DOFade (endOpacity, duration));
		seq.AppendCallback ( () => {
			FadeDestroy();
			NotificationCenter.DefaultCenter.PostNotification(null, fadeOutNotificationKey);
		} );
		seq.Play ();
	}

	public void FadeDestroy() {
		var seq = DOTween.Sequence();

		seq.AppendInterval (delay);
		seq.Append (_imgBg.DOFade (0, endDuration));
		seq.AppendCallback (() => {
			NotificationCenter.DefaultCenter.PostNotification(null, fadeInNotificationKey);
			Destroy(gameObject);
			} );

		seq.Play ();
	}

	/// <summary>
	/// Invoked by name through NotificationCenter. It posts fadeInNotificationKey only when the key
	/// is non-empty, then destroys the object at once without waiting for any fade.
	/// </summary>
	void FadeDialogForceDestroy() {
		if (!string.IsNullOrEmpty (fadeInNotificationKey)) {
			NotificationCenter.DefaultCenter.PostNotification(null, fadeInNotificationKey);
		}
		Destroy(gameObject);
	}
}
