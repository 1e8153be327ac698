/*
 * Runs fade-out scene changes from a persistent singleton created on first use of Instance.
 * SceneTransition builds a full-screen canvas and fades its image from transparent to the chosen
 * colour with DOTween. Partway through the fade it starts an asynchronous load of the target
 * scene, and it can run a callback once loading finishes. Awake also hooks the SceneManager load
 * and unload events, which only log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using DG.Tweening;
using UniRx;

public class SceneTransitionManager : MonoBehaviour
{
	private static SceneTransitionManager mInstance = null;

	protected SceneTransition transition;

	public enum TransitionType
	{
		none = 0,
		fadeIn,
	}

    public void Awake()
	{
		transition = new SceneTransition();

		SceneManager.activeSceneChanged += OnActiveSceneChanged;
		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.sceneUnloaded += OnSceneUnloaded;
	}

	public static SceneTransitionManager Instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject container = new GameObject("SceneTransitionManager");
				// AddComponent runs Awake, so the transition object and scene event hooks exist
				// before Instance returns.
				mInstance = container.AddComponent<SceneTransitionManager>();
				DontDestroyOnLoad(container);
			}

			return mInstance;
		}
	}


	// シーン遷移用カバー作る
    private static GameObject AddFadeCanvas()
	{
		GameObject canvasObject = new GameObject("FadeCanvas");

		Canvas canvas = canvasObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;

        RectTransform rect = canvasObject.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(Screen.width, Screen.height);

		GameObject panelObject = new GameObject("Image");
		// The Image sits on the canvas object itself, and the child named Image carries none.
		// GetComponentInChildren also checks the object it is called on, which is how
		// SceneTransition finds this Image.
		Image panel = canvasObject.AddComponent<Image>();
		panel.color = Color.white;
		panelObject.transform.SetParent(canvasObject.transform, false);

		return canvasObject;
	}

    public void SceneTransition(string sceneName, TransitionType transitionType, float duration = 1.5f, Color color = default(Color), UnityAction unityAction = null)
	{
        transition.sceneName = sceneName;
		transition.transitionType = transitionType;
		transition.duration = duration;
		transition.color = color;

		GameObject fadeObj = SceneTransitionManager.AddFadeCanvas();
		Image panel = fadeObj.transform.GetComponentInChildren<Image>();
		panel.color = color;

		// With the default colour (0,0,0,0), the panel starts as transparent black and fades to
		// opaque black. Any colour passed in fades from alpha 0 to alpha 1, whatever alpha it had.
		Color targetColor = color;

		targetColor.a = 0f;
		panel.color = targetColor;

		targetColor.a = 1f;
		color = targetColor;

		// Timing for the default 1.5 seconds: the fade runs 0.6 seconds, the load starts at 0.63
		// seconds, and the sequence ends 0.27 seconds later, at 0.9. The fade tween is started
		// from OnStart and is not part of the sequence.
		Sequence seq = DOTween.Sequence()
                              .OnStart(() =>
		{
            DOTween.To(() => panel.color, (setColor) => panel.color = setColor, color, duration * 0.4f);
		})
							  //デフォルト0.63秒で　遷移を開始
							  .AppendInterval(duration * 0.7f * 0.6f)
							  .AppendCallback(() =>
		{
            if (unityAction == null)
			{
                // The fade canvas lives in the current scene and is not kept across loads, so a
                // Single-mode load removes it. The overload in the other branch also loads in
                // Single mode.
                SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
			}
			else
			{
                // AsObservable emits when the load operation completes, so unityAction runs after
                // the new scene has loaded.
                SceneManager.LoadSceneAsync(sceneName).AsObservable().Subscribe(__ =>
				{
					unityAction();
				});
			}
		})
							  //デフォルト0.27秒後にせいせいかんりょう
							  .AppendInterval(duration * 0.3f * 0.6f);

		seq.Play();
	}


	void OnActiveSceneChanged(Scene prevScene, Scene nextScene)
	{
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		Debug.Log(scene.name + " scene loaded");
	}

	void OnSceneUnloaded(Scene scene)
	{
		Debug.Log(scene.name + " scene unloaded");
	}


	public string _activeScene = string.Empty;
	public System.Collections.IList _loadScenes;
	public int _loadSceneCount;
	public UnityEngine.Events.UnityAction _loadSceneCallback;

	public Hashtable parameter = new Hashtable();

	/// <summary>
	/// ゲームに不要になったシーンをアンロードして、メモリから削除
	/// </summary>
	/// <param name="list"></param>
	public void UnloadScene(System.Collections.IList list)
	{
		foreach (string sceneName in list)
		{
		}

	}

}
