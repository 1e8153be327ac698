/*
 * Runs the cache-clear dialog. The close button plays the exit effect and then destroys the
 * dialog. The action button starts a coroutine that unloads asset bundles and retries cache
 * deletion every frame. When deletion succeeds, the same dialog becomes a prompt that offers to
 * start a full download.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CacheClearDialog : MonoBehaviour
{
	[SerializeField]
	private Text _txtTitle;
	[SerializeField]
	private Text _txtMessage;
	[SerializeField]
	private Button _btnClose;
	[SerializeField]
	private Button _btnDo;
	[SerializeField]
	private Text _txtDo;

	[SerializeField]
	private DialogEffectCommon _dialogEffectCommon;

	// Use this for initialization
	void Start ()
	{
		// The dialog is destroyed only inside endAnimation's callback, so the object stays alive
		// until the exit effect has finished.
		_btnClose.onClick.AddListener (delegate () {

			_dialogEffectCommon.endAnimation (() => {
				Destroy (gameObject);
			});
		});

		_btnDo.onClick.AddListener (delegate () {
			StartCoroutine (setDeleting ());
		});


	}

	// Update is called once per frame
	void Update ()
	{

	}

	IEnumerator setDeleting ()
	{
		_txtTitle.text = "キャッシュデータクリア中";
		_txtMessage.text = "キャッシュデータを削除しています\nしばらくお待ち下さい";
		// Both buttons are hidden while deletion runs, so the dialog cannot be closed and the
		// clear cannot be started a second time.
		_btnClose.gameObject.SetActive (false);
		_btnDo.gameObject.SetActive (false);

        // Loaded bundles are unloaded first, and the code waits one second before it tries to
        // delete the cache files.
        AssetBundleManager.UnloadAll(true);
        yield return new WaitForSeconds (1f);

		// AllDelete is called once per frame until it returns true. If it never does, the loop
		// keeps running and the buttons stay hidden.
		while (true) {
				// キャッシュファイルを全て削除
				if (CacheFileManager.Instance.AllDelete ()) {
					setDownloadDialogCheck ();

					StopCoroutine (setDeleting ());
					 break;
				}
			 yield return null;
		}
	}

	void setDownloadDialogCheck ()
	{
		_txtTitle.text = "キャッシュデータクリア完了";
		_txtMessage.text = "キャッシュデータクリアが完了しました\n続けてデータダウンロードをしますか？";
		_btnClose.gameObject.SetActive (true);
		_btnDo.gameObject.SetActive (true);

		_txtDo.text = "はい";
		// Removing every listener drops the setDeleting handler, so the same button now starts the
		// download instead of another clear.
		_btnDo.onClick.RemoveAllListeners ();
		_btnDo.onClick.AddListener (delegate () {
			// マイページシーンに戻ってからダウンロードシーンへ
			bool isAll = true;      // 全ダウンロード
			bool isForce = false;    // 強制
			// These values go to DownloadingScene with "MyPageScene" and 0, and they ask for a
			// full, non-forced download.
			int[] targetCacheFileNO = new int[] { 1, 2, 3 };
			MultiSceneManager.Instance.DownloadingScene ("MyPageScene", 0, isAll, isForce, targetCacheFileNO);
		});
	}
}
