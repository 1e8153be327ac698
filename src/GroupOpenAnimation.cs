/*
 * Fades out the lock and character images under the group image when enabled, then activates its
 * balloon image once the same duration has elapsed. On enable it also registers with
 * NotificationCenter under TutorialFinishGroupOpen, which is the name of the public method that
 * deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using System;

public class GroupOpenAnimation : MonoBehaviour
{
    [SerializeField]
    private Image _imgLeftCharacter;
    [SerializeField]
    private Image _imgRightCharacter;
    [SerializeField]
    private Image _imgGroup;
    private float duration = 2.5f;
	// Use this for initialization
	void Start () {
		
	}
	
    void OnEnable() {
        NotificationCenter.DefaultCenter.AddObserver(this, "TutorialFinishGroupOpen");
        this.PlayGroupFadeAnimation(_imgGroup.transform);
    }

    public void TutorialFinishGroupOpen() {
        this.gameObject.SetActive(false);
    }

    private void PlayFadeAnimation(Transform image) {
        var lockImg = image.Find("imgLock").GetComponent<Image>();
        lockImg.DOFade(0, this.duration);
    }

    /// <summary>
    /// Children are looked up by name, so imgLock, imgCharacter and imgBalloon must exist directly
    /// under the given transform, or Find returns null.
    /// </summary>
    private void PlayGroupFadeAnimation(Transform image) {
        var lockImg = image.Find("imgLock").GetComponent<Image>();
        lockImg.DOFade(0, this.duration);
        var imgChara = image.Find("imgCharacter").GetComponent<Image>();
        imgChara.DOFade(0, this.duration);
        var imgBalloon = image.Find("imgBalloon").GetComponent<Image>();
        Observable.Timer(TimeSpan.FromSeconds(this.duration)).Subscribe(_ =>
            {
                imgBalloon.gameObject.SetActive(true);
            });
    }
}
