/*
 * Static helpers that set up the FadeDialog component on the loaded prefab asset and return that
 * prefab, so the caller's Instantiate copies these values. CreateDialog uses one duration for both
 * fades, no delay and full opacity; CreateDelayDialog sets each timing and the peak opacity.
 */
using UnityEngine;

public class FadeDialogCreator {
	/// <summary>
	/// The values stay on the loaded prefab, but both helpers write all seven fields, so each call
	/// replaces everything the previous call set.
	/// </summary>
	public static GameObject CreateDialog(string fadeOutNotificationKey, string fadeInNotificationKey, float duration,int isBlack = 0) {
		var instance = Resources.Load("Prefabs/FadeDialog") as GameObject;
		var dialog = instance.GetComponent<FadeDialog>();

		dialog.fadeOutNotificationKey = fadeOutNotificationKey;
		dialog.fadeInNotificationKey = fadeInNotificationKey;
		dialog.duration = duration; 
		dialog.endDuration = duration;
		dialog.delay = 0;
		dialog.endOpacity = 1.0f;
		dialog.isBlack = isBlack;
		dialog.gameObject.SetActive(true);

		return instance;
	}

	/// <summary>
	/// フェードの色が反転するなどすごく細かい指定をしたいときに使ってください
	/// </summary>
	public static GameObject CreateDelayDialog(string fadeOutNotificationKey, string fadeInNotificationKey, float duration,float endDuration, float delay, float endOpacity,int isBlack = 0) {
		var instance = Resources.Load("Prefabs/FadeDialog") as GameObject;
		var dialog = instance.GetComponent<FadeDialog>();

		dialog.fadeOutNotificationKey = fadeOutNotificationKey;
		dialog.fadeInNotificationKey = fadeInNotificationKey;
		dialog.duration = duration; 
		dialog.endDuration = endDuration;
		dialog.delay = delay;
		dialog.endOpacity = endOpacity;
		dialog.isBlack = isBlack;
		dialog.gameObject.SetActive(true);

		return instance;
	}
}
