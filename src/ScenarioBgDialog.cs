/*
 * Drives a full-screen image overlay whose fades are coordinated through NotificationCenter
 * messages. In front mode (isBack 0) it can fade in to opaque black over 0.8s or white over 1.5s,
 * then post ScenarioBgDialogStartFadeComplete and fade back out. When
 * ScenarioDialogFinishScenarioFadeStart arrives, it moves on top, fades in, posts
 * ScenarioBgDialogFinishFadeComplete, then fades out and destroys itself. In back mode (isBack 1)
 * it stays transparent until the start-fade notification turns it opaque black, and it is
 * destroyed as soon as the finish fade starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScenarioBgDialog : MonoBehaviour {

	[SerializeField]
	private Image     _imgBg;
	public int isBlack = 0;
	public int isBack = 0;
	public int isStartFade = 1;


	private void Start () {
		this.transform.localScale = new Vector3 (1.0f, 1.2f);
		if (isBack == 0) {
			NotificationCenter.DefaultCenter.AddObserver (this, "ScenarioDialogFinishScenarioFadeStart");
			NotificationCenter.DefaultCenter.AddObserver (this, "ScenarioDialogFinishScenario");

			float fadeInDuration = 0.0f;
			if (isStartFade == 1) {
				fadeInDuration = 0.8f;
				// Blocks clicks on whatever lies beneath while fading in; the flag is cleared when
				// the fade completes.
				_imgBg.raycastTarget = true;
				if (isBlack == 1) {
					_imgBg.color = new Color (0.0f, 0.0f, 0.0f, 0.0f);
				} else {
					fadeInDuration = 1.5f;
					_imgBg.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
				}
				_imgBg.DOFade (1.0f, fadeInDuration).OnComplete (() => {
					_imgBg.raycastTarget = false;
					NotificationCenter.DefaultCenter.PostNotification (this, "ScenarioBgDialogStartFadeComplete");
					_imgBg.DOFade (0.0f, 1.2f);
				});
			} else {
				if (isBlack == 1) {
					_imgBg.color = new Color (0.0f, 0.0f, 0.0f, 0.0f);
				}else{
					_imgBg.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
				}
				_imgBg.raycastTarget = false;
				// With no fade, completion is announced at once, so a back dialog still turns
				// black.
				NotificationCenter.DefaultCenter.PostNotification (this, "ScenarioBgDialogStartFadeComplete");
			}
		} else {
			_imgBg.color = new Color (0.0f, 0.0f, 0.0f, 0.0f);
			NotificationCenter.DefaultCenter.AddObserver (this, "ScenarioDialogFinishScenarioFadeStart");
			NotificationCenter.DefaultCenter.AddObserver (this, "ScenarioBgDialogStartFadeComplete");
		}
	}

	public void ScenarioDialogFinishScenarioFadeStart(NotificationCenter.Notification note){
		if (isBack == 0) {
			_imgBg.raycastTarget = true;
			this.transform.SetAsLastSibling ();
			float time = 2.0f;
			// An isSkip entry of true in the note data shortens the fade from 2.0s to 0.5s; with
			// any other data the fade stays at 2.0s.
			if (note.data != null) {
				bool isSkip = false;
				Debug.Log ("Sender=" + note.sender.name);
				Debug.Log ("Data:");
				foreach (DictionaryEntry de in note.data) {
					Debug.Log (" " + de.Key + "=" + de.Value);
					if (de.Key.Equals ("isSkip")) {
						isSkip = (bool)de.Value;
						break;
					}
				}
				if (isSkip == true) {
					time = 0.5f;
				}
			}
			_imgBg.DOFade (1.0f, time).OnComplete (() => {
				NotificationCenter.DefaultCenter.PostNotification (this, "ScenarioBgDialogFinishFadeComplete");
				FadeDestroy ();
			});
		} else {
			Destroy (this.gameObject);
		}
	}

	public void ScenarioBgDialogStartFadeComplete(){
		if (isBack == 1) {
			_imgBg.color = new Color (0.0f, 0.0f, 0.0f, 1.0f);
		}
	}

	/// <summary>
	/// Moves above its siblings and blocks clicks without changing the color.
	/// </summary>
	public void ScenarioDialogFinishScenario(){
		_imgBg.raycastTarget = true;
		this.transform.SetAsLastSibling ();
	}

	public void FadeDestroy(){
		_imgBg.DOFade (0.0f, 1.8f).OnComplete (() => {
			Destroy (this.gameObject);
		});
	}

}
