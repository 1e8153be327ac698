/*
 * Lazily created singleton that finds game assets by name, first in Resources and then in asset
 * bundles through AssetBundleManager. The first read of Instance builds a persistent GameObject,
 * parses the FileInfos JSON into per-kind sections, and builds a map from bundle name to cache
 * file ID from the CacheFiles JSON. Each lookup turns the requested path into a file name without
 * extension and reads that entry's "AssetBundle" value to pick the bundle. Sprites are also looked
 * for on local disk before falling back to a bundle.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.U2D;

public class FileManager : MonoBehaviour
{
	public JSONNode _fileInfoList;
	public JSONNode _fileInfos;
	public JSONNode _spriteAtlasInfos;
	public JSONNode _spriteInfos;
	public JSONNode _soundsInfos;
	public JSONNode _allInfos;	
	/// <summary>
	/// Unlike the sections above, this is built from CacheFiles and maps each bundle name to an
	/// object holding its CacheFileID.
	/// </summary>
	public JSONNode _assetBundleInfos;

	public static FileManager mInstance = null; //singleton

	/// <summary>
	/// All setup runs once, inside the first get; the setter is empty, so assigning Instance
	/// changes nothing.
	/// </summary>
	public static FileManager Instance
	{ 
		get
		{
			if (mInstance == null)
			{
				var go = new GameObject("FileManager");
				mInstance = go.AddComponent<FileManager>();

				TextAsset asset = (TextAsset)Instantiate(Resources.Load("infos/FileInfos"));
				var n = JSON.Parse (asset.text);
				mInstance._fileInfoList = n.AsObject;
				mInstance._fileInfos = mInstance._fileInfoList ["Files"].AsObject;
				mInstance._spriteAtlasInfos = mInstance._fileInfoList ["SpriteAtlas"].AsObject;
				mInstance._spriteInfos = mInstance._fileInfoList ["Sprites"].AsObject;
				mInstance._soundsInfos = mInstance._fileInfoList ["Sounds"].AsObject;
				mInstance._allInfos = mInstance._fileInfoList ["All"].AsObject;
				mInstance._assetBundleInfos = new JSONObject();

				TextAsset asset2 = (TextAsset)Instantiate(Resources.Load("infos/CacheFiles"));
				var n2 = JSON.Parse (asset2.text);
				JSONObject obj = n2.AsObject;
				// Keys are read as "1" up to Count, so the number of each entry becomes its ID: if
				// entry "2" lists bundles a and b, both map to CacheFileID 2.
				for (int i = 1; i <= obj.Count; i++) {
					JSONNode node = obj [i.ToString ()];
					JSONArray files = node ["files"].AsArray;//Androidじゃない場合
					if (files.Count == 0) {
						files = node["files_Android"].AsArray;
					}
					for (int j = 0; j < files.Count; j++) {
						string abName = files [j];
						JSONObject info = new JSONObject ();
						info.Add ("CacheFileID", new JSONNumber (i));
						mInstance._assetBundleInfos.Add (abName, info);
					}
				}

				DontDestroyOnLoad (go);
			}
			return mInstance; 
		}
		set
		{
		}
	}

	/// <summary>
	/// Returns 0 when the atlas loads from Resources or a bundle, and otherwise the CacheFileID
	/// recorded for the atlas's bundle.
	/// </summary>
	public int GetNotExistsCacheFileIDOfSpriteAtlas(string spriteAtlasName)
	{
		SpriteAtlas spriteAtlas = Resources.Load<SpriteAtlas> (spriteAtlasName);
		if (spriteAtlas == null) {//Resourcesにない場合
			string readPathABN = _spriteAtlasInfos [System.IO.Path.GetFileNameWithoutExtension (spriteAtlasName)] ["AssetBundle"];
			Debug.Log ("Resourcesにはない" + spriteAtlasName+" ABN:" + readPathABN); 
			spriteAtlas = AssetBundleManager.GetSpriteAtlas (System.IO.Path.GetFileNameWithoutExtension (spriteAtlasName), readPathABN);
			if (spriteAtlas == null) {
				Debug.Log ("assetbundleにもない");
				return _assetBundleInfos[readPathABN]["CacheFileID"];
			} else {
				Debug.Log ("assetbundleにはある");
			}
		} else {
			Debug.Log ("Resourcesにある" + spriteAtlasName);
		}
		return 0;
	}

	/// <summary>
	/// Coroutine: the caller must run it with StartCoroutine. On the bundle path it ends at once
	/// and the callback fires whenever AssetBundleManager calls back.
	/// </summary>
	public System.Collections.IEnumerator GetSpriteAtlasAsync(string spriteAtlasName, UnityEngine.Events.UnityAction<SpriteAtlas> callback)
	{
		// This synchronous probe only picks the branch; the atlas itself is then loaded
		// asynchronously.
		if (Resources.Load (spriteAtlasName) != null) {
			ResourceRequest request = Resources.LoadAsync<SpriteAtlas> (spriteAtlasName);
			Debug.Log ("リソースにある？" + spriteAtlasName); 
			while (request.isDone == false) {
				yield return null;
			}
			callback.Invoke (request.asset as SpriteAtlas);
		} else {//Resourcesにない場合
			Debug.Log ("リソースにない？" + spriteAtlasName);
			string readPathABN = Instance._spriteAtlasInfos [System.IO.Path.GetFileNameWithoutExtension (spriteAtlasName)] ["AssetBundle"];
			AssetBundleManager.GetSpriteAtlasAsync (System.IO.Path.GetFileNameWithoutExtension(spriteAtlasName), readPathABN, (SpriteAtlas spriteAtlas)=>{
				callback.Invoke(spriteAtlas);
			});
		}
	}


	/// <summary>
	/// Looks up the bundle name in the Sounds section, then in All; returns null when neither names
	/// a bundle.
	/// </summary>
	public AudioClip GetAudioClip(string filename)
	{
		AudioClip clip = Resources.Load<AudioClip> (filename);

		if (clip == null) {//ResourcesにClipがない
			string readPathABN = _soundsInfos [System.IO.Path.GetFileNameWithoutExtension (filename)] ["AssetBundle"];
			if (string.IsNullOrEmpty (readPathABN)) {//_fileInfos直下に.wavがない場合があるのでallから
				readPathABN = _allInfos [System.IO.Path.GetFileNameWithoutExtension (filename)] ["AssetBundle"];
			}
			if (!string.IsNullOrEmpty (readPathABN)) {
				clip = AssetBundleManager.GetAudioClip (System.IO.Path.GetFileNameWithoutExtension (filename), readPathABN);
			} 
		}
		return clip;
	}

	/// <summary>
	/// Resources only, with no asset bundle fallback.
	/// </summary>
	public T load<T>(string _path) where T : UnityEngine.Object
	{
		return Resources.Load<T>(_path);
	}

	/// <summary>
	/// Only the All section is used to find the bundle.
	/// </summary>
	public T GetAsset<T> (string filename) where T : UnityEngine.Object
	{
		T obj = Resources.Load<T >(filename);
		if (obj == null) {
			string readPathABN = _allInfos [System.IO.Path.GetFileNameWithoutExtension(filename)] ["AssetBundle"];
			Debug.LogError ("assetBundleから" + System.IO.Path.GetFileNameWithoutExtension(filename) +" AB=" + readPathABN); 
			obj = AssetBundleManager.GetAsset<T>(System.IO.Path.GetFileNameWithoutExtension(filename), readPathABN);
		}
		return obj;
	}

	public SpriteAtlas GetSpriteAtlas(string spriteAtlasName)
	{
		SpriteAtlas spriteAtlas = Resources.Load<SpriteAtlas> (spriteAtlasName);
		if (spriteAtlas == null) {//Resourcesにない場合
			string readPathABN = _spriteAtlasInfos [System.IO.Path.GetFileNameWithoutExtension (spriteAtlasName)] ["AssetBundle"];
			spriteAtlas = AssetBundleManager.GetSpriteAtlas (System.IO.Path.GetFileNameWithoutExtension (spriteAtlasName), readPathABN);
		}
		return spriteAtlas;
	}

	/// <summary>
	/// Search order is Resources, then the file under Application.dataPath, then under
	/// temporaryCachePath, then a bundle from Sprites or All; for "ui/icon.png" the Resources path
	/// is "ui/icon".
	/// </summary>
	public Sprite GetSpriteFromFile(string path)
	{
		Sprite sprite = null;
		sprite = Resources.Load<Sprite> (System.IO.Path.GetDirectoryName (path) + "/" + System.IO.Path.GetFileNameWithoutExtension (path));
		if (sprite == null) {
			if (System.IO.File.Exists (Application.dataPath + "/" + path)) {
				sprite = GetSpriteFromLocalFile (Application.dataPath + "/" + path);
			} else if (System.IO.File.Exists (Application.temporaryCachePath + "/" + path)) {
				sprite = GetSpriteFromLocalFile (Application.temporaryCachePath + "/" + path);
			} else {
				Debug.Log ("アセットバンドルから取得 GETSPRITEFROMFILE"); 
				string readPathABN = _spriteInfos [System.IO.Path.GetFileNameWithoutExtension (path)] ["AssetBundle"];
				if (string.IsNullOrEmpty (readPathABN)) {//_fileInfos直下にspriteがない場合があるのでallから
					readPathABN = _allInfos [System.IO.Path.GetFileNameWithoutExtension (path)] ["AssetBundle"];
				}
				sprite = AssetBundleManager.GetSprite (System.IO.Path.GetFileNameWithoutExtension (path), readPathABN);
			}
		}

		return sprite;
	}

	public Sprite GetSpriteFromLocalFile(string path)
	{
		Sprite sprite = null;
		if (System.IO.File.Exists (path)) {
			byte[] textureBytes = System.IO.File.ReadAllBytes (path);
			if (textureBytes != null) {
				// LoadImage replaces the 0x0 size with the image's own, so the rect below covers
				// the whole picture, with the pivot at the bottom-left corner.
				Texture2D texture = new Texture2D (0, 0);
				bool isLoad = texture.LoadImage (textureBytes);
				sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
			}
		}
		return sprite;
	}
}
