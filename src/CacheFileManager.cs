/*
 * Downloads and tracks cache bundles described by a JSON manifest from Resources, keyed by a
 * numeric ID written as a string. A lazily created singleton survives scene loads. Callers start
 * Download for an ID and then poll GetStatus and GetProgress, which the DownloadRequest coroutine
 * updates while it fetches a zip, unpacks it into the temporary cache path and moves its files up
 * into that path. Exists and Delete check or remove the files the manifest lists there. The debug
 * method ExportCacheFilesJson builds that manifest by walking a local folder tree.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;
using MiniJSON;



public class CacheFileManager : MonoBehaviour {
	public enum Status { STATUS_NONE, STATUS_LOADING, STATUS_FINISH, STATUS_NG }

	/// <summary>
	/// Set only by the Instance getter, which creates the object on first access.
	/// </summary>
	public static CacheFileManager mInstance = null;

	//ダウンロードドメイン
	static string downloadDomain = "https://downloads.example";
	//キャッシュファイルの情報
	public JSONNode _cacheFileList;


	//進捗率
	public int _progress;

	//進捗ステータス
	public int _status;


	public static CacheFileManager Instance
	{
		get
		{
			//インスタンスが無い場合生成
			if (mInstance == null)
			{
				// First access builds a persistent GameObject, attaches this component and parses
				// the infos/CacheFiles text asset into _cacheFileList. The empty setter ignores
				// any assignment.
				GameObject go = new GameObject("CacheFileManager");

				mInstance = go.AddComponent<CacheFileManager>();
				TextAsset _cacheFileInfo = Instantiate(Resources.Load("infos/CacheFiles")) as TextAsset;

				JSONNode node = JSONNode.Parse(_cacheFileInfo.text);
				mInstance._cacheFileList = node.AsObject;

				DontDestroyOnLoad(go);
			}

			return mInstance;
		}

		set
		{
		}
	}

	public int GetProgress(){
		return this._progress;
	}

	public int GetStatus(){
		return this._status;
	}

	public void ResetStatus(){
		this._status = (int)Status.STATUS_NONE;
	}

	public float GetFileSize(int cacheFileNO)
	{
		Debug.Log("CacheFileManager Exists" + cacheFileNO.ToString());

		// The ID is looked up by its decimal string, so 3 reads entry "3". Only the Android size
		// key is read.
		JSONNode node = this._cacheFileList[cacheFileNO.ToString()];
		return node["fileSize_Android"].AsFloat;
	}

    // 指定したファイルが存在するかどうか
	public bool Exists(int cacheFileNO)
	{
		Debug.Log("CacheFileManager Exists" + cacheFileNO.ToString());

		JSONNode node = this._cacheFileList[cacheFileNO.ToString()];
		// When "files" has no entries, files_Android is used instead. If both are empty, the loop
		// never runs and the method returns true.
		JSONArray files = node["files"].AsArray;
        if(files.Count == 0)
        {
			files = node["files_Android"].AsArray;
		}

		for (int i = 0; i < files.Count; ++i)
		{
			string file = files[i];
			// Returns false on the first listed file that is missing from the temporary cache
			// folder.
			if(!File.Exists(Application.temporaryCachePath + "/" + file))
			{
				Debug.Log("ファイルがありません" + file);
				return false;
			}
		}

		return true;
	}

    // 指定したファイルを削除する
	public bool Delete(int cacheFileNO)
	{
		JSONNode node = this._cacheFileList[cacheFileNO.ToString()];
		JSONArray files = node["files"].AsArray;
		if (files.Count == 0)
		{
			files = node["files_Android"].AsArray;
		}

		for (int i = 0; i < files.Count; i++)
		{
			string file = files[i];
			// Only files that exist are deleted, so a partly present set is handled, and the
			// method always reports true.
			if (File.Exists(Application.temporaryCachePath + "/" + file))
			{
				File.Delete(Application.temporaryCachePath + "/" + file);
			}
		}

		return true;
	}

    // すべてのファイルを削除する
    public bool AllDelete(){

        // Visits IDs 1 through Count. With keys "1", "2" and "5" it visits 1, 2 and 3, and never
        // 5.
        for (int _cacheFileNO = 1; _cacheFileNO <= this._cacheFileList.Count; _cacheFileNO++){
            Delete(_cacheFileNO);
        }
        return true;
    }
    
	public void Download(int cacheFileNO)
	{
		JSONNode node = this._cacheFileList[cacheFileNO.ToString()];
		//0　未DL 1 DL中 2 DL完了 3 失敗
		string path;
		// Uses dlPath first and falls back to dlPath_Android when the cast yields null. The
		// coroutine returns at once, so callers must poll the status.
		path = (string)node["dlPath"];

		if(path == null)
		{
			path = (string)node["dlPath_Android"];
		}

		StartCoroutine( DownloadRequest(path) );
	}

	public IEnumerator DownloadRequest(string path)
	{
        // Resets status and progress before the request so that pollers do not see the previous
        // result.
        this._status = (int)Status.STATUS_LOADING;
        this._progress = 0;
        string dlPath = downloadDomain + path;
		WWW www = new WWW( dlPath );

		while( !www.isDone )
		{
			// Scales progress to a percentage and truncates it, so 0.375 becomes 37. The loop
			// yields once per frame.
			this._progress = (int)(www.progress * 100);
			Debug.Log("進捗" + this._progress.ToString());
			yield return null;
		}

		if( !string.IsNullOrEmpty( www.error ) )
		{
			Debug.Log("ダウンロード失敗");
            this._status = (int)Status.STATUS_NG;

        }else{
            // FINISH is set before the save and unzip, but nothing yields after it. A main-thread
            // poller therefore sees it only after the moves below have finished.
            this._status = (int)Status.STATUS_FINISH;
            // 一時フォルダにダウンロードしたファイルを保存する
            string _fileName = System.IO.Path.GetFileName(www.url);
            File.WriteAllBytes(Application.temporaryCachePath + "/" + _fileName, www.bytes);
            // ダウンロードログ
            Debug.Log("ダウンロード完了");

            // 解凍先.
            string _sourcePath = Application.temporaryCachePath + "/" + _fileName;
            string _destDir = Application.temporaryCachePath + "/";
            
	        ZipUtil.Unzip(_sourcePath, _destDir);

			File.Delete(Application.temporaryCachePath + "/" + _fileName);

            // 親ディレクトリ
            var _basePath = Application.temporaryCachePath + "/" + Path.GetFileNameWithoutExtension(_fileName);
            string[] _subpaths = System.IO.Directory.GetFiles(_basePath, "*.*");
            int j_max = _subpaths.Length;

            string indirectory;
            
            for (int j = 0; j < j_max; j++)
            {
                indirectory = Application.temporaryCachePath + "/" + Path.GetFileName( _subpaths[j] );
                // File.Move fails when the destination exists, so any older copy is removed first.
                if(File.Exists(indirectory)){
                    File.Delete(indirectory);
                }

				File.Move(_subpaths[j], indirectory);
            }   

            // A non-recursive Directory.Delete needs the folder to be empty. Only top-level files
            // were moved, so any subfolder inside the zip folder makes this throw.
            Directory.Delete(Application.temporaryCachePath + "/" + Path.GetFileNameWithoutExtension(_fileName));
        }
	}

    void Start()
    {
        
    }

	//以下デバッグ用のメソッド
	static string remotePath = "/dalnoto/choice_darling/";
    /// <summary>
    /// Keeps its entries between calls. Dictionary.Add throws on a repeated folder name.
    /// </summary>
    static Dictionary<string, object> _myExports = new Dictionary<string, object>();
    /// <summary>
    /// Expects basePath/&lt;ID&gt;/files_&lt;platform&gt;/&lt;zipFolder&gt;/&lt;files&gt; and
    /// writes the result to the same asset that Instance loads.
    /// </summary>
    public void ExportCacheFilesJson(string basePath)
    {
        //フォルダを探索し.jsonを生成
        string[] subPathes=Directory.GetDirectories(basePath);
        foreach(string item in subPathes)
        {
			
			string folderName = Path.GetFileName(item);

			Debug.Log("パス" + item);
			Debug.Log("キャッシュファイルID" + folderName);

			{

				Dictionary<string,object> data = new Dictionary<string, object>();
				Dictionary<string,object>  parseAndroid = ParsePlaformFiles(basePath, folderName, "Android");				
				Dictionary<string,object>  parseiOS = ParsePlaformFiles(basePath, folderName, "iOS");

				if(parseAndroid.ContainsKey("dlPath"))
                    data.Add("dlPath_Android", parseAndroid["dlPath"]);
                
				if(parseiOS.ContainsKey("dlPath"))
					data.Add("dlPath_iOS", parseiOS["dlPath"]);
                
                if (parseAndroid.ContainsKey("files"))
                    data.Add("files_Android", parseAndroid["files"]);
                
                if (parseiOS.ContainsKey("files"))
                    data.Add("files_iOS", parseiOS["files"]);


 				_myExports.Add(folderName, data);
			}

        }



		{
			string json = Json.Serialize(_myExports);       // JSONにシリアライズ
			File.WriteAllText(Application.dataPath + "/Resources/infos/CacheFiles.json", json);   // JSONファイル生成
		}

    }

    private Dictionary<string,object> ParsePlaformFiles(string basePath, string cacheFileID, string platform)
    {
		Dictionary<string,object> platformData = new Dictionary<string, object>();
        // Directory.GetDirectories throws if the files_<platform> folder does not exist.
        string[] platformDirs = Directory.GetDirectories(basePath + "/" + cacheFileID + "/" + "files_" + platform);
        foreach (string zipFolder in platformDirs)
		{
			string zipFolderName = Path.GetFileName (zipFolder);
            // Built as remotePath + platform + "/" + folder + ".zip". DownloadRequest prefixes it
            // with downloadDomain.
            string dlPath = remotePath + platform + "/" + zipFolderName + ".zip";
			Debug.Log (cacheFileID + "のzipフォルダ:" + zipFolderName);
			// Only one zip folder per platform is possible, because a second one would repeat this
			// Add and throw.
			platformData.Add("dlPath", dlPath);
			List<string> fileList = new List<string> ();
			string[] filePathes = System.IO.Directory.GetFiles( zipFolder );
			foreach (string filePath in filePathes) 
			{
				string fileName = Path.GetFileName(filePath);
                // Skips the .DS_Store metadata files that macOS Finder leaves in folders.
                if (!fileName.Equals(".DS_Store"))
                {
                    Debug.Log(zipFolderName + "の中のファイル" + fileName);
                    fileList.Add(fileName);
                }
			}
			platformData.Add("files", fileList);

		}


        return platformData;
    }

}
