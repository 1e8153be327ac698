/*
 * Runs scene transitions in a Unity game: it loads lists of scenes additively, enables the root
 * objects of one loaded scene while disabling all others, and does full single-mode loads through
 * "EmptyLoadingScene" and LoadingScene. A caller stores a nested Hashtable in the shared parameter
 * table under "SceneMoveParams", "EmptySceneLoad" or "DownloadingScene" before it starts a load.
 * The Unity callbacks registered in Awake read that entry, pass its values to the component on the
 * target scene's root object named "GameObject", and remove the entry. SceneMove fades out, waits
 * slightly less than the fade time, and then either switches to an already loaded scene or loads
 * it. canSceneMove blocks a second move until a fade object is destroyed, and each active-scene
 * change, real or pseudo, ends by saving SaveData and PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UniRx;
using SimpleJSON;

public class MultiSceneManager : MonoBehaviour
{

	/// <summary>
	/// Shared hand-off table between the methods that start a transition and the callbacks that
	/// finish it. Hashtable.Add throws if a key is still present, which is why SceneMove and
	/// DownloadingScene remove their key before adding it again.
	/// </summary>
	public Hashtable parameter = new Hashtable();
	/// <summary>
	/// Scene whose roots stay enabled. SetSceneActive writes it when it finds the scene,
	/// OnActiveSceneChanged sets it to Unity's new active scene, and OnSceneLoaded clears it when
	/// the last SceneLoad list was empty.
	/// </summary>
	public string _activeScene = string.Empty;
	/// <summary>
	/// Each scene name SceneLoad has requested, stored once with the value 1.
	/// </summary>
	public JSONObject _loadedScenes = new JSONObject();
	public float fadeTime = 0.3f;

	/// <summary>
	/// _loadScenes is the list from the last SceneLoad call. _loadSceneCount is its number of
	/// pending additive loads, and _loadSceneCallback runs once that count drops to zero or below.
	/// </summary>
	public IList _loadScenes;
	public int _loadSceneCount;
	public UnityAction _loadSceneCallback;

	/// <summary>
	/// Set false by SceneMove and set true again 0.32 s after either fade tween completes, so moves
	/// that arrive during a transition are dropped rather than queued.
	/// </summary>
	public bool canSceneMove = true;

	public IList currentSceneGroup;

	/// <summary>
	/// Groups are numbered by GetSceneGroup, which checks groups 1 to 4 in order. "TalkScene" is
	/// the literal name that GetSceneName returns for both talk keys.
	/// </summary>
	public IList SceneGroup1 = new string[]{
		SceneKeyMyPageScene,
		"TalkScene",

		SceneKeyHomeScene,
		SceneKeyShopScene,
		SceneKeyTalkListScene,
		SceneKeyGachaScene,
	};

	public IList SceneGroup2 = new string[]{
		SceneKeyAlbumStoryScene,
		SceneKeyAlbumStillScene
	};

	public IList SceneGroup3 = new string[]{
		SceneKeyPartTimeScene
	};

	public IList SceneGroup4 = new string[]{
		SceneKeyTitleScene
	};


	public IList SceneGroup101 = new string[]{
		SceneKeyHomeScene,
		SceneKeyTalkListScene,
		"TalkScene",
	};

	public IList SceneGroup102 = new string[]{
		SceneKeyHomeScene,
		SceneKeyShopScene,
		SceneKeyGachaScene,
	};

	//シーンキー
	public const string SceneKeyTitleScene = "TitleScene";
	public const string SceneKeyHomeScene = "HomeScene";
	public const string SceneKeyTalkListScene = "TalkListScene";
	public const string SceneKeyTalkSceneGroup = "TalkScene_Group";
	public const string SceneKeyTalkSceneSingle = "TalkScene_Single";
	public const string SceneKeyShopScene = "ShopScene";
	public const string SceneKeyGachaScene = "GachaScene";
	public const string SceneKeyQuestScene = "QuestScene";
	public const string SceneKeyMyPageScene = "MyPageScene";
	public const string SceneKeyAlbumStoryScene = "AlbumStoryScene";
	public const string SceneKeyAlbumStillScene = "AlbumStillScene";
	public const string SceneKeyPartTimeScene = "PartTimeScene";
	public const string SceneKeyLoadingScene = "LoadingScene";


	static System.Action<AsyncOperation> OnEnableAsycOperation;
	static Dictionary<string, int> targetSceneNameQueue;


	// Instance
	private static MultiSceneManager mInstance = null;

	/// <summary>
	/// Awake does not assign mInstance, so Instance returns only the object it created itself. The
	/// handlers stay subscribed for the object's lifetime.
	/// </summary>
	public void Awake()
	{
		SceneManager.activeSceneChanged += this.OnActiveSceneChanged;
		SceneManager.sceneLoaded += this.OnSceneLoaded;
		SceneManager.sceneUnloaded += this.OnSceneUnloaded;

	}


	/// <summary>
	/// Creates a GameObject named "MultiSceneManager" on first use. DontDestroyOnLoad keeps it, and
	/// its scene callbacks, alive through the single-mode loads below.
	/// </summary>
	public static MultiSceneManager Instance {
		get {
			if (mInstance == null) {
				var obj = new GameObject (typeof(MultiSceneManager).Name);
				mInstance = obj.AddComponent<MultiSceneManager> ();
				DontDestroyOnLoad (obj);
			}
			return mInstance;
		}
	}


	/// <summary>
	/// Returns the first loaded scene with this name. If none matches it falls back to the active
	/// scene, so callers always get a loaded scene to read root objects from.
	/// </summary>
	Scene GetSceneByName(string sceneName){
		var foundScene = SceneManager.GetActiveScene();
		for (var i = 0; i < SceneManager.sceneCount; i++) {
			var scene = SceneManager.GetSceneAt(i);

			if (scene.name.Equals(sceneName)) {
				Debug.LogWarning ("GetSceneByName:" + sceneName + " ある");
				foundScene = scene;
				break;
			}
		}
		return foundScene;
	}



	/// <summary>
	/// Fires when Unity's active scene changes. The entry it reads holds NextScene (the name from
	/// GetSceneName), sceneKey (the raw key) and param (an int boxed by SceneMove, so the cast
	/// unboxes it).
	/// </summary>
	void OnActiveSceneChanged (Scene prevScene, Scene nextScene)
	{
		// シーン切り替え時にコールバックで現在のシーンを変更します
		Debug.LogWarning("OnActiveSceneChanged prev:" + prevScene.name + " next" + nextScene.name);
		_activeScene = nextScene.name;

		Hashtable param = Instance.parameter;
		if (param.Contains ("SceneMoveParams")) {
			Hashtable sceneMoveParams = (Hashtable)param ["SceneMoveParams"];

			string nextSceneKey = sceneMoveParams ["NextScene"].ToString ();

			//EmptySceneSkip禁止による修正
			string sceneKey = sceneMoveParams ["sceneKey"].ToString ();

			// Each lookup below takes the first root object named "GameObject" in the new active
			// scene and calls the matching component. If that object or component is missing, the
			// call is skipped.
			int _param = (int)sceneMoveParams ["param"];

			if (nextSceneKey.Equals (SceneKeyHomeScene)) {

				GameObject[] obs = SceneManager.GetActiveScene ().GetRootGameObjects ();
				HomeScene homeScene = null;
				foreach (GameObject ob in obs) {
					if (ob.name.Equals ("GameObject")) {
						homeScene = ob.GetComponent<HomeScene> ();
						break;
					}
				}
				if (homeScene) {
					homeScene.OnEnableSetPages (_param, prevScene.name);
				}
			} else if (nextSceneKey.Equals (SceneKeyTalkListScene)) {

				//EmptySceneSkip禁止による修正
				TalkListScene talkListScene = Common.GetActiveSceneManager<TalkListScene> ();

				if (talkListScene) {
					talkListScene.OnEnabledMultiScene ();
					talkListScene.SetListUpdate (_param);
				}
			} else if (nextSceneKey.Equals ("TalkScene")) {//EmptySceneSkip禁止による修正
				GameObject[] obs = SceneManager.GetActiveScene ().GetRootGameObjects ();
				TalkScene talkScene = null;
				foreach (GameObject ob in obs) {
					if (ob.name.Equals ("GameObject")) {
						talkScene = ob.GetComponent<TalkScene> ();
						break;
					}
				}
				if (talkScene) {
					// Param goes into the first argument for the group key and the second for the
					// single key, e.g. key TalkScene_Single with param 5 gives OnEnableScene(0,
					// 5).
					if (sceneKey.Equals (SceneKeyTalkSceneGroup)) {
						talkScene.OnEnableScene (_param, 0);
					} else if (sceneKey.Equals (SceneKeyTalkSceneSingle)) {
						talkScene.OnEnableScene (0, _param);
					}
				}
			} else if (nextSceneKey.Equals (SceneKeyShopScene)) {
			} else if (nextSceneKey.Equals (SceneKeyGachaScene)) {
			} else if (nextSceneKey.Equals (SceneKeyMyPageScene)) {
			} else if (nextSceneKey.Equals (SceneKeyAlbumStoryScene)) {

				GameObject[] obs = SceneManager.GetActiveScene ().GetRootGameObjects ();
				AlbumStoryScene albumStoryScene = null;
				foreach (GameObject ob in obs) {
					if (ob.name.Equals ("GameObject")) {
						albumStoryScene = ob.GetComponent<AlbumStoryScene> ();
						break;
					}
				}
				if (albumStoryScene) {
					Debug.LogWarning("ちょくぜん" + _param.ToString());
					albumStoryScene.OnEnableScene (_param);
				} else {
					Debug.LogWarning ("アルバムストーリーシーンがない");
				}
			} else if (nextSceneKey.Equals (SceneKeyAlbumStillScene)) {
			} else if (nextSceneKey.Equals (SceneKeyPartTimeScene)) {
			}
			// Removing the entry means a later active-scene change not started by SceneMove does
			// not replay this setup.
			Instance.parameter.Remove ("SceneMoveParams");
		}

		// TitleScene and TalkScene are not in this list, so they get no BGM change and no
		// day-change check.
		if (nextScene.name.Equals (SceneKeyHomeScene) ||
			nextScene.name.Equals (SceneKeyGachaScene) ||
			nextScene.name.Equals (SceneKeyShopScene) ||
			nextScene.name.Equals (SceneKeyMyPageScene) ||
			nextScene.name.Equals (SceneKeyAlbumStoryScene) ||
			nextScene.name.Equals (SceneKeyAlbumStillScene) ||
			nextScene.name.Equals (SceneKeyPartTimeScene) ||
			nextScene.name.Equals (SceneKeyTalkListScene)) {

			AudioManager.Instance.PlayBgm ("sounds/bgms/bgm_game");

			// 2017/10/20 同日に移動した場合の不備が見つかったので、再度通常日付の更新をチェックする
			if (DateTimeServer.IsDayChange ()) {
				Debug.Log ("次の日になったので、シーンへ移動 日付確認");

				// The clone name is what Instantiate gives the dialog, so this lookup keeps a
				// second dialog from stacking on the first.
				if (Common.GetActiveSceneCanvas ().transform.Find ("TitleBackDialog(Clone)") == null) {
					var dialog = TitleBackDialogCreator.CreateDialog ();
					Instantiate (dialog, Common.GetActiveSceneCanvas ().transform);
				}
			}
		}
		Debug.LogWarning ("セーブやで");
		//2017/11/08 シーン遷移のたびSave()
		SaveData.Save();
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Has three branches. The two loading scenes hand their stored parameters to their own root
	/// component, and every other scene counts as one finished SceneLoad request.
	/// </summary>
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// ロードされた時に呼ばれます
		Debug.LogWarning(scene.name + " scene loaded" + scene.name.ToString());

		if (scene.name.Equals ("EmptyLoadingScene")) {

			Hashtable param = Instance.parameter;
			if (param.Contains ("EmptySceneLoad")) {
				Hashtable emptyParams = (Hashtable)param ["EmptySceneLoad"];
				string sceneKey = emptyParams ["sceneKey"].ToString ();
				int _sceneGroup = (int)emptyParams ["sceneGroup"];
				int _param = (int)emptyParams ["param"];
				Debug.LogWarning ("OnSceneLoadedのparam" + _param.ToString ());



				// Roots come from the active scene, not from the scene argument, so this relies on
				// the single-mode load having made EmptyLoadingScene active.
				GameObject[] obs = SceneManager.GetActiveScene ().GetRootGameObjects ();
				EmptyLoadingScene emptyLoadingScene = null;
				foreach (GameObject ob in obs) {
					if (ob.name.Equals ("GameObject")) {
						emptyLoadingScene = ob.GetComponent<EmptyLoadingScene> ();
						break;
					}
				}
				if (emptyLoadingScene) {
					emptyLoadingScene.OnEnableChanged (sceneKey, _param, _sceneGroup);
				}




				Instance.parameter.Remove ("EmptySceneLoad");
			} else {
				Debug.LogWarning ("EmptySceneLoadがない(hashtable");
			}
		} else if (scene.name.Equals (SceneKeyLoadingScene)) {
		
			Hashtable param = Instance.parameter;
			if (param.Contains ("DownloadingScene")) {
				Debug.Log ("DownloadingScene");

				Hashtable downloadParams = (Hashtable)param ["DownloadingScene"];
				bool isAll = (bool)downloadParams ["isAll"];
				bool isForce = (bool)downloadParams ["isForce"];
				int [] targetCacheFileNO = (int[])downloadParams ["targetCacheFileNO"];
				string sceneKey = (string)downloadParams ["sceneKey"];
				int _param = (int)downloadParams ["param"];

				// This branch looks the scene up by name instead of taking the active scene, using
				// GetSceneByName's fallback when it is absent.
				Scene nextScene = GetSceneByName (SceneKeyLoadingScene);
				GameObject[] obs = nextScene.GetRootGameObjects ();
				LoadingScene loadingScene = null;
				foreach (GameObject ob in obs) {
					if (ob.name.Equals ("GameObject")) {
						loadingScene = ob.GetComponent<LoadingScene> ();
						break;
					}
				}
				if (loadingScene) {
					Debug.Log ("Multi OnEnableChanged呼び出し");
					loadingScene.OnEnableChanged (sceneKey, _param, isAll, isForce, targetCacheFileNO);
				}
				Instance.parameter.Remove ("DownloadingScene");
			} 
			// Re-applies the stored active scene so that objects in other loaded scenes are
			// disabled.
			SetSceneActive (_activeScene);
		
		} else {
			// When SceneLoad named an active scene, that scene is kept enabled; otherwise the
			// scene that just loaded is.
			if (!string.IsNullOrEmpty (_activeScene)) {
				SetSceneActive (_activeScene);
			} else {
				SetSceneActive (scene.name);
			}
		
			// Example: a SceneLoad that started two loads sets the count to 2, the first load
			// makes it 1, and the second makes it 0 and runs the callback. Any other load also
			// decrements, and because the test is <= 0 the stored callback runs again until
			// SceneLoad replaces it.
			_loadSceneCount--;

			if (_loadSceneCallback != null && _loadSceneCount <= 0) {
				_loadSceneCallback ();
			}

			if (_loadScenes != null) {
				if (_loadScenes.Count == 0) {
					_activeScene = string.Empty;
				}
			}
		}
	}

	void OnSceneUnloaded(Scene scene)
	{
		// アンロードされた時に呼ばれます
		Debug.Log(scene.name + " scene unloaded");
	}


	/// <summary>
	/// Unloads every name in the list. foreach casts each element to string and throws
	/// InvalidCastException on anything else.
	/// </summary>
	public void UnloadScene(IList list){
		if (list.Count >= 1) {
			foreach (string sceneName in list) {
				SceneManager.UnloadScene (sceneName);
			}
		}
	}


	public void SceneLoad (IList list, string activeScene = "", UnityAction unityAction = null )
	{
		_activeScene = activeScene;
		_loadScenes = list;
		// The count covers only scenes from the list that are not loaded yet, since already
		// loaded scenes raise no sceneLoaded event.
		_loadSceneCount = 0;
		_loadSceneCallback = unityAction;

		currentSceneGroup = list;

		foreach (string _scene in _loadScenes) {
			// An unloaded scene gives an invalid Scene, so scenes that are already loaded are
			// neither requested again nor counted.
			if (!SceneManager.GetSceneByName(_scene).IsValid()) {
				if (_loadedScenes[_scene] == null) {
					_loadedScenes.Add(_scene, new JSONNumber(1));
				}
				SceneManager.LoadSceneAsync(_scene, LoadSceneMode.Additive);
				_loadSceneCount++;
			}
		}

		// If every scene was already loaded, the count stays 0 and the callback runs at once,
		// before this method returns.
		if (_loadSceneCallback != null && _loadSceneCount <= 0) {
			_loadSceneCallback ();
		}
	}



	/// <summary>
	/// Stores the download options, then replaces all scenes with LoadingScene. OnSceneLoaded's
	/// LoadingScene branch reads these options and passes them to LoadingScene.OnEnableChanged.
	/// </summary>
	public void DownloadingScene(string sceneKey, int param, bool isAll, bool isForce, params int[] targetCacheFileNO){

		Instance.parameter.Remove ("DownloadingScene");

		Debug.Log("DownloadingScene");

		Hashtable sceneParams = new Hashtable ();
		sceneParams.Add ("sceneKey", sceneKey);
		sceneParams.Add ("param", param);

		sceneParams.Add ("isAll", isAll);
		sceneParams.Add ("isForce", isForce);
		sceneParams.Add ("targetCacheFileNO", targetCacheFileNO);

		Instance.parameter.Add ("DownloadingScene", sceneParams);

		SceneManager.LoadSceneAsync(SceneKeyLoadingScene, LoadSceneMode.Single).AsObservable().Subscribe(_ =>
			{

			}
		);

	}


	/// <summary>
	/// Defaults param to 2 and derives the group from the key, e.g. "AlbumStillScene" gives group
	/// 2.
	/// </summary>
	public void EmptySceneLoad (string sceneKey, int param = 2)
	{
		EmptySceneLoad (sceneKey, param, GetSceneGroup (sceneKey));
	}

	/// <summary>
	/// Saves the current scene name in PlayerPrefs, starts a fade-out and loads EmptyLoadingScene
	/// in single mode. The entry is added without a prior Remove, so Add throws if an earlier
	/// "EmptySceneLoad" entry was never consumed.
	/// </summary>
	public void EmptySceneLoad (string sceneKey, int param, int sceneGroup)
	{
		PlayerPrefs.SetString ("multiscene_empty_prev_scenename", Instance._activeScene);




		FadeOut ();

		Hashtable emptyParams = new Hashtable ();
		emptyParams.Add ("sceneKey", sceneKey);
		emptyParams.Add ("sceneGroup", sceneGroup);
		emptyParams.Add ("param", param);

		Instance.parameter.Add ("EmptySceneLoad", emptyParams);

		SceneManager.LoadSceneAsync("EmptyLoadingScene", LoadSceneMode.Single).AsObservable().Subscribe(_ =>
			{
				// Runs after the load completes: the empty scene's roots are enabled and the
				// screen fades back in.
				SetSceneActive("EmptyLoadingScene");
				FadeIn ();
			}
		);
	}


	/// <summary>
	/// Returns the number of the first group that contains the key. Keys in no group also return 1,
	/// e.g. "TalkScene_Group", so 1 also means not found.
	/// </summary>
	public int GetSceneGroup(string sceneKey){

		//グループ定数抜粋
		//SceneGroup1

		for(int i = 0; i <= SceneGroup1.Count - 1; i++){
			string sceneName = (string)SceneGroup1 [i];
			if(sceneName.Equals(sceneKey)){
				return 1;
			}
		}
		//SceneGroup2
		for(int i = 0; i <= SceneGroup2.Count - 1; i++){
			string sceneName = (string)SceneGroup2 [i];
			if(sceneName.Equals(sceneKey)){
				return 2;
			}
		}
		//SceneGroup3
		for(int i = 0; i <= SceneGroup3.Count - 1; i++){
			string sceneName = (string)SceneGroup3 [i];
			if(sceneName.Equals(sceneKey)){
				return 3;
			}
		}
		//SceneGroup4
		for(int i = 0; i <= SceneGroup4.Count - 1; i++){
			string sceneName = (string)SceneGroup4 [i];
			if(sceneName.Equals(sceneKey)){
				return 4;
			}
		}

		return 1;
	}

	/// <summary>
	/// Same search as GetSceneGroup, but it uses the name of Unity's current active scene.
	/// </summary>
	public int GetActiveSceneGroup(){

		//グループ定数抜粋
		//SceneGroup1

		Scene nowScene = SceneManager.GetActiveScene ();

		for(int i = 0; i <= SceneGroup1.Count - 1; i++){
			string sceneName = (string)SceneGroup1 [i];
			if(sceneName.Equals(nowScene.name)){
				return 1;
			}
		}
		//SceneGroup2
		for(int i = 0; i <= SceneGroup2.Count - 1; i++){
			string sceneName = (string)SceneGroup2 [i];
			if(sceneName.Equals(nowScene.name)){
				return 2;
			}
		}
		//SceneGroup3
		for(int i = 0; i <= SceneGroup3.Count - 1; i++){
			string sceneName = (string)SceneGroup3 [i];
			if(sceneName.Equals(nowScene.name)){
				return 3;
			}
		}
		//SceneGroup4
		for(int i = 0; i <= SceneGroup4.Count - 1; i++){
			string sceneName = (string)SceneGroup4 [i];
			if(sceneName.Equals(nowScene.name)){
				return 4;
			}
		}

		return 1;
	}


	/// <summary>
	/// Example with the default fadeTime of 0.3: the fade-out starts at 0 s, this switch runs at
	/// 0.25 s, just before the screen is fully black, and FadeIn starts then.
	/// </summary>
	public void SceneMove(string sceneKey, int param = 0){

		if (!canSceneMove) {
			return;
		}
		canSceneMove = false;

		FadeOut ();

		//送る値のハッシュデーブルを破棄
		Instance.parameter.Remove("SceneMoveParams");


		string currentSceneName = SceneManager.GetActiveScene().name;
		string sceneName = SceneKeyTitleScene;

		// Unknown keys map to AlbumStoryScene.
		sceneName = GetSceneName (sceneKey);



		Debug.LogWarning ("SceneMoveParamsだよ" + sceneName +" key" + sceneKey + " ぱらむ" + param.ToString());
		Hashtable sceneParams = new Hashtable ();
		sceneParams.Add ("NextScene", sceneName);
		sceneParams.Add ("sceneKey", sceneKey);
		sceneParams.Add ("param", param);

		Instance.parameter.Add ("SceneMoveParams", sceneParams);


		Observable.Timer (System.TimeSpan.FromSeconds (fadeTime - 0.05f)).Subscribe (_ => {

			var targetScene = SceneManager.GetSceneByName (sceneName);

			// An already loaded target is made active, which raises OnActiveSceneChanged only if
			// it differs from the current scene.
			if (targetScene.IsValid ()) {
				SceneManager.SetActiveScene (targetScene);
				FadeIn ();
				SetSceneActive (sceneName);
				// Moving to the same scene raises no activeSceneChanged event, so the pseudo
				// handler is called to consume SceneMoveParams and run the same setup.
				if (currentSceneName.Equals (sceneName)) {
					pseudOnActiveSceneChanged (currentSceneName, sceneName);
				}



			} else {
				FadeIn ();

				IList targetScenes = new string[]{
					sceneName,
				};

				// A scene that is not loaded yet is loaded additively, with its name kept as
				// _activeScene so that OnSceneLoaded enables only it.
				SceneLoad (targetScenes, sceneName);
			}


		});
	}

	/// <summary>
	/// Does the same work as OnActiveSceneChanged but takes scene names instead of Scene values, so
	/// any change to one must be copied to the other.
	/// </summary>
	public void pseudOnActiveSceneChanged(string prevSceneName, string nextSceneName){
		
		Debug.LogWarning("疑似OnActiveSceneChanged");

		Hashtable param = Instance.parameter;
		if (param.Contains ("SceneMoveParams")) {
			Hashtable sceneMoveParams = (Hashtable)param ["SceneMoveParams"];

			string nextSceneKey = sceneMoveParams ["NextScene"].ToString ();

			//EmptySceneSkip禁止による修正
			string sceneKey = sceneMoveParams ["sceneKey"].ToString ();

			int _param = (int)sceneMoveParams ["param"];

			if (nextSceneKey.Equals (SceneKeyHomeScene)) {

				GameObject[] obs = SceneManager.GetActiveScene ().GetRootGameObjects ();
				HomeScene homeScene = null;
				foreach (GameObject ob in obs) {
					if (ob.name.Equals ("GameObject")) {
						homeScene = ob.GetComponent<HomeScene> ();
						break;
					}
				}
				if (homeScene) {
					homeScene.OnEnableSetPages (_param, prevSceneName);
				}
			} else if (nextSceneKey.Equals (SceneKeyTalkListScene)) {

				//EmptySceneSkip禁止による修正
				TalkListScene talkListScene = Common.GetActiveSceneManager<TalkListScene> ();

				if (talkListScene) {
					talkListScene.OnEnabledMultiScene ();
					talkListScene.SetListUpdate (_param);
				}
			} else if (nextSceneKey.Equals ("TalkScene")) {//EmptySceneSkip禁止による修正
				GameObject[] obs = SceneManager.GetActiveScene ().GetRootGameObjects ();
				TalkScene talkScene = null;
				foreach (GameObject ob in obs) {
					if (ob.name.Equals ("GameObject")) {
						talkScene = ob.GetComponent<TalkScene> ();
						break;
					}
				}
				if (talkScene) {
					if (sceneKey.Equals (SceneKeyTalkSceneGroup)) {
						talkScene.OnEnableScene (_param, 0);
					} else if (sceneKey.Equals (SceneKeyTalkSceneSingle)) {
						talkScene.OnEnableScene (0, _param);
					}
				}
			} else if (nextSceneKey.Equals (SceneKeyShopScene)) {
			} else if (nextSceneKey.Equals (SceneKeyGachaScene)) {
			} else if (nextSceneKey.Equals (SceneKeyMyPageScene)) {
			} else if (nextSceneKey.Equals (SceneKeyAlbumStoryScene)) {

				GameObject[] obs = SceneManager.GetActiveScene ().GetRootGameObjects ();
				AlbumStoryScene albumStoryScene = null;
				foreach (GameObject ob in obs) {
					if (ob.name.Equals ("GameObject")) {
						albumStoryScene = ob.GetComponent<AlbumStoryScene> ();
						break;
					}
				}
				if (albumStoryScene) {
					Debug.LogWarning("ちょくぜん" + _param.ToString());
					albumStoryScene.OnEnableScene (_param);
				} else {
					Debug.LogWarning ("アルバムストーリーシーンがない");
				}
			} else if (nextSceneKey.Equals (SceneKeyAlbumStillScene)) {
			} else if (nextSceneKey.Equals (SceneKeyPartTimeScene)) {
			}
			Instance.parameter.Remove ("SceneMoveParams");
		}

		if (nextSceneName.Equals (SceneKeyHomeScene) ||
			nextSceneName.Equals (SceneKeyGachaScene) ||
			nextSceneName.Equals (SceneKeyShopScene) ||
			nextSceneName.Equals (SceneKeyMyPageScene) ||
			nextSceneName.Equals (SceneKeyAlbumStoryScene) ||
			nextSceneName.Equals (SceneKeyAlbumStillScene) ||
			nextSceneName.Equals (SceneKeyPartTimeScene)||
			nextSceneName.Equals (SceneKeyTalkListScene)) {

			AudioManager.Instance.PlayBgm ("sounds/bgms/bgm_game");
			// 2017/10/20 同日に移動した場合の不備が見つかったので、再度通常日付の更新をチェックする
			if (DateTimeServer.IsDayChange ()) {
				Debug.Log ("次の日になったので、シーンへ移動 日付確認");

				if (Common.GetActiveSceneCanvas ().transform.Find ("TitleBackDialog(Clone)") == null) {
					var dialog = TitleBackDialogCreator.CreateDialog ();
					Instantiate (dialog, Common.GetActiveSceneCanvas ().transform);
				}
			}
		}
		Debug.LogWarning ("セーブやで");
		//2017/11/08 シーン遷移のたびSave()
		SaveData.Save();
		PlayerPrefs.Save();
	}





	//以下フェードに使う
	private static GameObject AddFadeCanvas() 
	{             
		// Builds a screen-sized overlay canvas. The Image and its raycast blocking sit on the
		// canvas object itself, while the child named "Image" stays empty; the callers still find
		// the Image because GetComponentInChildren also checks the object itself.
		GameObject newUI = new GameObject("FadeCanvas");
		var canvas = newUI.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		var rectTransform = newUI.GetComponent<RectTransform>();
		rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);

		var image = new GameObject("Image");
		var uiImage = newUI.AddComponent<UnityEngine.UI.Image>();
		uiImage.raycastTarget = true;
		uiImage.color = Color.white;
		image.transform.SetParent(newUI.transform, false);

		return newUI;
	}

	public void FadeOut()
	{
		// Tweens a new black overlay from transparent to opaque over fadeTime. With 0.3 s it
		// completes at 0.3 s and is destroyed, re-enabling moves, at 0.62 s.
		var obj = AddFadeCanvas();
		var instanceImage = obj.transform.GetComponentInChildren<UnityEngine.UI.Image>();
		instanceImage.color = new Color(0f, 0f, 0f, 0f);
		instanceImage.DOFade(1f, fadeTime).OnComplete(() => 
			{
				DestroyFadeObjct(obj);
			});

	}

	public void FadeIn()
	{
		// Tweens a new black overlay from opaque to transparent over fadeTime. Started by
		// SceneMove at 0.25 s, it completes at 0.55 s and is destroyed at 0.87 s.
		var obj = AddFadeCanvas();
		var instanceImage = obj.transform.GetComponentInChildren<UnityEngine.UI.Image>();
		instanceImage.color = new Color(0f, 0f, 0f, 1f);
		instanceImage.DOFade(0f, fadeTime).OnComplete(() => 
			{
				DestroyFadeObjct(obj);
			});

	}

	/// <summary>
	/// Waits 0.32 s before destroying the overlay. Both fades call this, so canSceneMove is set
	/// true by whichever overlay is destroyed first.
	/// </summary>
	public void DestroyFadeObjct(GameObject obj){
		Observable.Timer (System.TimeSpan.FromSeconds (0.32f)).Subscribe (_ => {
			canSceneMove = true;
			Destroy(obj);
		});
	}



	/// <summary>
	/// Maps a scene key to the scene to load. Both talk keys give "TalkScene", and any key with no
	/// case, including "AlbumStoryScene" and "TalkScene" itself, falls to AlbumStoryScene.
	/// </summary>
	public string GetSceneName(string sceneKey){
		string sceneName = SceneKeyTitleScene;

		switch (sceneKey) {

		case SceneKeyHomeScene:
			sceneName = SceneKeyHomeScene;
			break;

		case SceneKeyShopScene:
			sceneName = SceneKeyShopScene;
			break;

		case SceneKeyGachaScene:
			sceneName = SceneKeyGachaScene;
			break;

		case SceneKeyQuestScene:
			sceneName = SceneKeyQuestScene;
			break;

		case SceneKeyTitleScene:
			sceneName = SceneKeyTitleScene;
			break;

		case SceneKeyMyPageScene:
			sceneName = SceneKeyMyPageScene;
			break;

		case SceneKeyLoadingScene:
			sceneName = SceneKeyLoadingScene;
			break;

		case SceneKeyPartTimeScene:
			sceneName = SceneKeyPartTimeScene;
			break;

		case SceneKeyTalkListScene:
			sceneName = SceneKeyTalkListScene;
			break;

		case SceneKeyTalkSceneGroup:
		case SceneKeyTalkSceneSingle:
			sceneName = "TalkScene";
			break;

		case SceneKeyAlbumStillScene:
			sceneName = SceneKeyAlbumStillScene;
			break;

		default:
			sceneName = SceneKeyAlbumStoryScene;
			break;
		}

		return sceneName;
	}




	/// <summary>
	/// Does two passes. First it enables every root of the first loaded scene with this name and
	/// records the name; then it disables every root in all other scenes. If no loaded scene has
	/// this name, all roots end up disabled and _activeScene is left unchanged.
	/// </summary>
	public void SetSceneActive(string sceneName) 
	{
		Debug.LogWarning ("SetSceneActive " + sceneName);

		for (var i = 0; i < SceneManager.sceneCount; i++) {
			var scene = SceneManager.GetSceneAt(i);
			if (scene.name.Equals(sceneName)) {
				foreach(var ob in scene.GetRootGameObjects()) {
					if (ob != null) {
						_activeScene = sceneName;
						ob.SetActive(true);
					}
				}
				break;
			}
		}

		for (var i = 0; i < SceneManager.sceneCount; i++) {
			var scene = SceneManager.GetSceneAt(i);
			if (!scene.name.Equals(sceneName)) {
				foreach(var ob in scene.GetRootGameObjects()) {
					if (ob != null) {
						ob.SetActive(false);
					}
				}
			}
		}
	}
}
