/*
 * Runs the download screen. OnEnableChanged builds the ordered list of cache file numbers to fetch
 * and adds up their sizes. It then wires the buttons and either shows a confirm dialog or goes
 * straight to the already-downloaded state. A confirmation reaches DownloadConfirmed or
 * AllDownloadConfirmed through NotificationCenter, and that starts the first file. After that,
 * Update polls CacheFileManager's status every frame. On each finish it advances _progress and
 * starts the next file, so files download one at a time until StartDownload finds the list used up
 * and shows the completion state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SimpleJSON;

public class LoadingScene : MonoBehaviour
{

	public GameManager gameManager;

	public Parameter Param;
	/// <summary>
	/// Cache file numbers still to download, in download order. _progress indexes into this list.
	/// </summary>
	public JSONArray _targetCacheFileNO;

	/// <summary>
	/// Index in _targetCacheFileNO of the file now downloading. It equals the list's Count once
	/// every file is done.
	/// </summary>
	public int _progress = 0;

	[SerializeField]
	private Canvas _canvas;
	[SerializeField]
	private Slider _sliderProgress;
	[SerializeField]
	private Text _txtProgress;
	[SerializeField]
	private Text _txtTips;
	[SerializeField]
	private Button _btnBackLoadingScene;
	[SerializeField]
	private Text _txtBtn;
	[SerializeField]
	private TurnPage _tips;
	[SerializeField]
	private GameObject _pagePoints;
	[SerializeField]
	private Button _btnPageRight;
	[SerializeField]
	private Button _btnPageLeft;
	[SerializeField]
	private Text _txtMessage;
	[SerializeField]
	private Text _txtComplete;
	[SerializeField]
	private Image _imgTurn;
	[SerializeField]
	private Image _imgDownloading;
	/// <summary>
	/// Spinner angle in degrees. Update adds 5 every frame and wraps it back to 0 at 360.
	/// </summary>
	private float rotate = 0;

	private void Awake ()
	{
		// Used only when nothing has assigned Param: every file, no forcing, and the number list
		// {1}. OnEnableChanged overwrites all three values.
		if (Param == null) {
			Param = new Parameter ();
			Param._targetCacheFileNO = new int[]{ 1 };
			Param._isAll = true;
			Param._isForce = false;
		}
	}

	/// <summary>
	/// sceneKey and param name the scene the back button returns to, while isAll, isForce and
	/// targetCacheFileNO choose which files to queue.
	/// </summary>
	public void OnEnableChanged (string sceneKey, int param, bool isAll, bool isForce, int[] targetCacheFileNO)
	{

		if (Param == null) {
			Param = new Parameter ();
		}
		Param._isAll = isAll;
		Param._isForce = isForce;
		Param._targetCacheFileNO = targetCacheFileNO;

		AudioManager.Instance.PlayBgm ("sounds/bgms/bgm_game");

		SetPagePoint ();

		_targetCacheFileNO = new JSONArray ();

		float totalAddSize = 0;
		float totalAddAllSize = 0;

		// With isAll, the files numbered 1 to the list count are checked, and a file is queued if
		// it is missing or isForce is set. Example: three files with file 2 cached and isForce
		// false gives the list [1,3] and totalAddAllSize = size(1) + size(3).
		if (isAll) {
			// 全ダウンロード指定
			for (int i = 1; i <= CacheFileManager.Instance._cacheFileList.Count; i++) {
				// キャッシュ確認してなかったらダウンロード対象として追加
				if (!CacheFileManager.Instance.Exists (i) || isForce) {
					_targetCacheFileNO.Add (new JSONNumber (i));
					totalAddAllSize += CacheFileManager.Instance.GetFileSize (i);

				}
			}
		} else {
			// 部分ダウンロード指定

			Debug.Log ("Param._targetCacheFileNO: " + targetCacheFileNO.Length);
			// 引数リスト分処理
			for (int index = 0; index < targetCacheFileNO.Length; index++) {
				// Partial mode reads the array's Length, so targetCacheFileNO must not be null
				// here. Only these numbers are queued and added to totalAddSize.
				int targetfileNumber = targetCacheFileNO [index];
				// キャッシュ確認してなかったらダウンロード対象として追加
				if (!CacheFileManager.Instance.Exists (targetfileNumber) || isForce) {
					_targetCacheFileNO.Add (new JSONNumber (targetfileNumber));
					totalAddSize += CacheFileManager.Instance.GetFileSize (targetfileNumber);
				}
			}
			// 全体確認
			for (int i = 1; i <= CacheFileManager.Instance._cacheFileList.Count; i++) {
				// totalAddAllSize still covers every missing file, so the partial dialog can show
				// both the requested size and the full size.
				if (!CacheFileManager.Instance.Exists (i) || isForce) {
					totalAddAllSize += CacheFileManager.Instance.GetFileSize (i);

				}
			}
		}

		_btnPageRight.onClick.AddListener (delegate() {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			_tips.Next ();

		});



		_btnPageLeft.onClick.AddListener (delegate() {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			_tips.Back ();

		});

		_btnBackLoadingScene.onClick.AddListener (delegate() {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			Hashtable arg = MultiSceneManager.Instance.parameter;
			// In the NG state the back button goes to the title. Otherwise it loads sceneKey in
			// its scene group, and an empty key also leads to the title.
			if (CacheFileManager.Instance.GetStatus () == (int)CacheFileManager.Status.STATUS_NG) {
				MultiSceneManager.Instance.SceneMove ("TitleScene", 0);
			} else if (!string.IsNullOrEmpty (sceneKey)) {
				int sceneGroup = MultiSceneManager.Instance.GetSceneGroup (sceneKey);

				MultiSceneManager.Instance.EmptySceneLoad (sceneKey, param, sceneGroup);
			} else {
				MultiSceneManager.Instance.SceneMove ("TitleScene", 0);
			}
		});


		// The notification names match the public methods DownloadConfirmed and
		// AllDownloadConfirmed below, which is how the confirm dialogs start the download.
		NotificationCenter.DefaultCenter.AddObserver (this, "DownloadConfirmed");
		NotificationCenter.DefaultCenter.AddObserver (this, "AllDownloadConfirmed");

		// ダウンロード確認ダイアログ表示前にキャッシュファイルにあるか確認する
		if (_targetCacheFileNO.Count >= 1) {
			Debug.Log ("ダウンロード確認ダイアログ表示");
			if (isAll) {
				// 確認ダイアログ生成
				GameObject confirmDialog = DownloadConfirmDialogCreator.CreateDialog ((int)totalAddAllSize);
				// The object returned by the creator is copied again under this screen's own
				// canvas.
				Instantiate (confirmDialog, this._canvas.transform);
			} else {
				// 確認ダイアログ生成
				GameObject confirmDialog = PartDownloadConfirmDialogCreator.CreateDialog ((int)totalAddSize, (int)totalAddAllSize);
				Instantiate (confirmDialog, this._canvas.transform);
			}
		} else {
			// Nothing to fetch, so the slider is filled and the finished state is shown.
			// SetProgressText gives "(0/0)" here, but that text is hidden right after.
			_sliderProgress.value = 1f;
			SetProgressText ();



			_txtBtn.text = "もどる";
			_txtComplete.text = "ダウンロード済みです";
			_txtComplete.gameObject.SetActive (true);
			_btnBackLoadingScene.gameObject.SetActive (true);

			_imgDownloading.gameObject.SetActive (false);
			_imgTurn.gameObject.SetActive (false);
			_txtMessage.gameObject.SetActive (false);

			_txtProgress.gameObject.SetActive (false);
			_sliderProgress.gameObject.SetActive (false);
		}


		// The tips come from the Resources text asset "infos/Tips", which is parsed as JSON
		// holding a "texts" array.
		var tips = Instantiate (Resources.Load ("infos/Tips")) as TextAsset;
		JSONNode rootnode = JSON.Parse (tips.text);



		JSONArray jsonarray = rootnode.AsObject ["texts"].AsArray;

		// Five numbers from Common.GetRandNumbers choose which entries of texts fill txtTip1 to
		// txtTip5 under the tips pager. Every chosen index must exist in that array.
		List<int> list = Common.GetRandNumbers (0, 7, 5);
		for (int i = 1; i <= 5; i++) {
			Text txtTips = _tips.transform.Find ("txtTip" + i).GetComponent<Text> ();
			txtTips.text = jsonarray [list [i - 1]];
		}
	}

	// Use this for initialization
	void Start ()
	{
	}

	/// <summary>
	/// Downloads the list that OnEnableChanged built, starting at the current _progress.
	/// </summary>
	public void DownloadConfirmed ()
	{

		// ダウンロード開始
		SetProgressText ();
		StartDownload ();
	}

	/// <summary>
	/// Replaces the queued list with every missing file, or every file when Param._isForce is set.
	/// _progress is not reset, so the download starts from that index of the new list.
	/// </summary>
	public void AllDownloadConfirmed ()
	{
		Param._isAll = true;
		_targetCacheFileNO = new JSONArray ();
		// 全ダウンロード処理をする

		for (int i = 1; i <= CacheFileManager.Instance._cacheFileList.Count; i++) {
			// キャッシュ確認してなかったらダウンロード対象として追加
			if (!CacheFileManager.Instance.Exists (i) || Param._isForce) {
				_targetCacheFileNO.Add (new JSONNumber (i));
			}
		}

		// ダウンロード開始
		SetProgressText ();
		StartDownload ();


	}

	void SetProgressText ()
	{
		// Shows the 1-based number of the current file, capped at the count. For example,
		// _progress 2 of 3 files shows "(3/3)", and _progress 3 after the last file still shows
		// "(3/3)".
		int progressMax = _progress + 1;
		if (progressMax > _targetCacheFileNO.Count) {
			progressMax = _targetCacheFileNO.Count;
		}
		_txtProgress.text = string.Format ("({0}/{1})", progressMax, _targetCacheFileNO.Count);
	}

	void StartDownload ()
	{

		// While _progress is a valid index, the file at that position is requested. Once it passes
		// the end, the completion state replaces the progress widgets.
		if (_progress <= _targetCacheFileNO.Count - 1) {
			CacheFileManager.Instance.Download (_targetCacheFileNO [_progress]);
		} else {
			_txtBtn.text = "もどる";
			_txtComplete.text = "データダウンロードが完了しました";
			_txtComplete.gameObject.SetActive (true);
			_btnBackLoadingScene.gameObject.SetActive (true);

			_imgDownloading.gameObject.SetActive (false);
			_imgTurn.gameObject.SetActive (false);
			_txtMessage.gameObject.SetActive (false);

			_txtProgress.gameObject.SetActive (false);
			_sliderProgress.gameObject.SetActive (false);
		}
	}

	// Update is called once per frame
	void Update ()
	{

		// While loading, the percentage 0 to 100 is mapped onto the slider's 0 to 1 range; for
		// example, 40 gives 0.4.
		if (CacheFileManager.Instance.GetStatus () == (int)CacheFileManager.Status.STATUS_LOADING) {
			// ダウンロード中
			int progress = CacheFileManager.Instance.GetProgress ();
			_sliderProgress.value = progress / 100f;
		} else if (CacheFileManager.Instance.GetStatus () == (int)CacheFileManager.Status.STATUS_FINISH) {
			// ダウンロード完了
			Debug.Log ("部分ダウンロード完了");
			/**
			 * 次のファイルダウンロードを開始する
			 * 
			 */
			CacheFileManager.Instance.ResetStatus ();
			// Because the status was reset just above, this branch runs only once per finished
			// file before the next download is requested.
			_sliderProgress.value = 1f;
			_progress++;

			SetProgressText ();

			StartDownload ();

		} else if (CacheFileManager.Instance.GetStatus () == (int)CacheFileManager.Status.STATUS_NG) {

			// A failure is only logged here. The back button then sends the player to the title,
			// because the status stays NG.
			Debug.Log ("ダウンロード失敗 エラー");
		}

		// The page dots are refreshed on every left-button release, since the tips pager may have
		// been swiped or turned.
		if (Input.GetMouseButtonUp (0)) {
			Debug.Log ("Tipsの位置" + _tips.GetCurrentPage ());
			SetPagePoint ();
		}


		// The spinner turns 5 degrees per frame, so its speed depends on the frame rate.
		_imgTurn.transform.rotation = Quaternion.Euler (new Vector3 (0, 0, rotate));
		rotate += 5;
		if (rotate >= 360) {
			rotate = 0;
		}
	}

	private void SetPagePoint ()
	{
		int currentPageNo = _tips.GetCurrentPage ();

		// Pages are numbered from 1 up to the number of children of the tips pager. Each one needs
		// an imgPage object under _pagePoints with an imgCurrent child, and only the current
		// page's imgCurrent is shown.
		for (int pageNo = 1; pageNo <= _tips.transform.childCount; pageNo++) {

			Image imgPage = _pagePoints.transform.Find ("imgPage" + pageNo).GetComponent<Image> ();
			Image imgCurrent = imgPage.transform.Find ("imgCurrent").GetComponent<Image> ();
			if (pageNo == currentPageNo) {
				imgCurrent.gameObject.SetActive (true);
			} else {
				imgCurrent.gameObject.SetActive (false);
			}
		}
	}


	/// <summary>
	/// Holds the settings of one download request, kept so AllDownloadConfirmed can reuse isForce.
	/// </summary>
	public class Parameter
	{
		public int[] _targetCacheFileNO;
		public bool _isAll;         // すべてのファイルをダウンロードするか
		public bool _isForce;       // キャッシュファイルがあってもダウンロードするかどうか
	}

}
