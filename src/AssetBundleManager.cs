/*
 * Caches Unity AssetBundles in a static dictionary keyed by bundle name, so each bundle is read
 * from disk once and then shared by every caller. On a miss, loading looks first in the temporary
 * cache folder and then in streaming assets. The synchronous getAssetBundle and the callback-based
 * GetAssetBundle both fill the same dictionary. The typed getters for audio, atlases, sprites and
 * generic assets all go through getAssetBundle. Unload and UnloadAll release bundles and drop
 * their entries, so a later request reads the file again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using System.IO;
using SimpleJSON;
using UnityEngine.Events;

/// <summary>
/// アセットバンドルを管理するマネージャ
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// アセットバンドルへの参照を保持するクラス
    /// </summary>
    private class AssetBundleRef
    {
        /// <summary>アセットバンドル</summary>
        public AssetBundle assetBundle = null;
        /// <summary>キー使ってる名前</summary>
        public string keyName = string.Empty;


        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="key"></param>
        public AssetBundleRef(string key)
        {
            keyName = key;
        }
    }

    /// <summary>アセットバンドル管理用ディクショナリ</summary>
    private static Dictionary<string, AssetBundleRef> dictAssetBundleRefs = new Dictionary<string, AssetBundleRef>();

    /// <summary>
    /// Returns the cached bundle for keyName if there is one. Otherwise it loads the file from
    /// disk, stores it and returns it, or returns null when neither folder has the file. The key is
    /// only added after TryGetValue misses, so repeated calls with the same key reuse one loaded
    /// bundle.
    /// </summary>
    public static AssetBundle getAssetBundle(string keyName)
    {

        AssetBundleRef abRef;
        if (dictAssetBundleRefs.TryGetValue(keyName, out abRef))
        {
            Debug.Log("=============AssetBundle読み込み済み アプリ内 " + keyName);

            return abRef.assetBundle;
        }
        else
        //読み込んでいないから新規で読み込み
        {

            Debug.Log("-------------AssetBundle初回読み込み" + keyName);

            bool canLoad = false;

            string fullPath = string.Empty;

            // The key is used as a relative file name: for key "ui_common" the candidates are
            // temporaryCachePath/ui_common and then streamingAssetsPath/ui_common.
            string cachePath = System.IO.Path.Combine(Application.temporaryCachePath, keyName);

            string streamingPath = System.IO.Path.Combine(Application.streamingAssetsPath, keyName);

            // The cache folder is checked first, so a file in the temporary cache takes precedence
            // over the one shipped in streaming assets.
            if (System.IO.File.Exists(cachePath))
            {
                fullPath = cachePath;
                canLoad = true;
            }
            else
            if (System.IO.File.Exists(streamingPath))
            {
                fullPath = streamingPath;
                canLoad = true;
                Debug.Log("ビルド内のABファイル軍");
            }

            if (canLoad)
            {
                Debug.Log("新規読み込み:" + fullPath);


                //AssetBundleの読み込み
                AssetBundle assetBundle = AssetBundle.LoadFromFile(fullPath);

                //AssetBundleへの参照情報の保持
                abRef = new AssetBundleRef(keyName);
                abRef.assetBundle = assetBundle;
                // Registering the bundle here is what lets later getAssetBundle, GetAssetBundle
                // and Unload calls see it. Dictionary.Add throws on an existing key, which the
                // TryGetValue miss above rules out for this call.
                dictAssetBundleRefs.Add(keyName, abRef);

                //返す
                return abRef.assetBundle;

            }
            else
            {
                Debug.Log("どこにもAssetBundleがない");
                // Nothing is cached on a miss, so a file placed in either folder later is picked
                // up by the next call.
                return null;
            }
        }

    }

    /// <summary>一つ解放する</summary>
    /// <param name="keyName"></param>
    /// <param name="allObjects"></param>
    public static void Unload(string keyName, bool allObjects)
    {
        AssetBundleRef abRef = null;
        // Unknown keys are ignored. With allObjects true, Unity also destroys the assets already
        // loaded from the bundle; with false, those assets stay alive but lose their link to it.
        if (dictAssetBundleRefs.TryGetValue(keyName, out abRef))
        {
            //アセットバンドルの解放
            abRef.assetBundle.Unload(allObjects);
            abRef.assetBundle = null;

            // Removing the entry means the next request for this key loads the file from disk
            // again.
            dictAssetBundleRefs.Remove(keyName);
        }
    }

    /// <summary>全部解放する</summary>
    /// <param name="allObjects"></param>
    public static void UnloadAll(bool allObjects)
    {
        // The keys are copied out first because Unload removes entries, and removing from a
        // dictionary while enumerating its Keys throws InvalidOperationException.
        JSONArray keys = new JSONArray();
        foreach (string key in dictAssetBundleRefs.Keys)
        {
            keys.Add(new JSONString(key));
        }
        for (int i = 0; i < keys.Count; ++i)
        {
            string unloadkeyName = (string)keys[i];
            Unload(unloadkeyName, allObjects);
        }
    }

    /// <summary>
    /// ゲーム内にキャッシュされたアセットバンドルを取得する
    /// </summary>
    /// <returns>The all loaded asset bundle.</returns>
    public static string[] GetAllLoadedAssetBundle()
    {
        // Returns a snapshot of the cached keys in dictionary enumeration order; later loads or
        // unloads do not change the returned array.
        string[] loadedAssetBundles = new string[dictAssetBundleRefs.Keys.Count];

        int count = 0;
        foreach (var key in dictAssetBundleRefs.Keys)
        {
            loadedAssetBundles[count] = key;
            count++;
        }
        return loadedAssetBundles;
    }


    /// <summary>audio取得</summary>
    /// <param name="audioClipName"></param>
    /// <param name="assetBundleKey"></param>
    /// <returns></returns>
    public static AudioClip GetAudioClip(string audioClipName, string assetBundleKey)
    {
        AudioClip audioClip = null;
        // Loads and caches the bundle on first use; the result is null if the bundle file or the
        // named clip is missing.
        AssetBundle cacheAssetBundle = getAssetBundle(assetBundleKey);

        if (cacheAssetBundle != null)
        {
            audioClip = cacheAssetBundle.LoadAsset<AudioClip>(audioClipName);
        }

        return audioClip;

    }


    /// <summary>
    /// ＡＢからアセットアトラスを返す
    /// </summary>
    /// <param name="spriteAtlasName"></param>
    /// <param name="assetBundleKey"></param>
    /// <returns></returns>
    public static SpriteAtlas GetSpriteAtlas(string spriteAtlasName, string assetBundleKey)
    {
        Debug.Log("GetSpriteAtlas==============" + spriteAtlasName + " AB" + assetBundleKey);
        SpriteAtlas tmpSpriteAtlas = null;
        // Same path as GetAudioClip: the bundle is cached on first use, and null comes back when
        // either the bundle or the atlas is absent.
        AssetBundle cacheAssetBundle = getAssetBundle(assetBundleKey);

        if (cacheAssetBundle != null)
        {
            tmpSpriteAtlas = cacheAssetBundle.LoadAsset<SpriteAtlas>(spriteAtlasName);
        }

        return tmpSpriteAtlas;
    }

    /// <summary>
    /// アトラスに入っているスプライトを取得する
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="spriteAtlasName"></param>
    /// <param name="assetBundleKey"></param>
    /// <returns></returns>
    public static Sprite GetSprite(string filename, string spriteAtlasName, string assetBundleKey)
    {
        Sprite tmpSprite = null;

        AssetBundle cacheAssetBundle = getAssetBundle(assetBundleKey);

        if (cacheAssetBundle != null)
        {
            // The atlas is loaded from the bundle on each call rather than kept. The sprite is
            // looked up by bare name, so filename "icons/star.png" becomes "star" once the
            // directory and extension are stripped.
            SpriteAtlas tmpSpriteAtlas = cacheAssetBundle.LoadAsset<SpriteAtlas>(spriteAtlasName);
            if (tmpSpriteAtlas != null)
            {
                tmpSprite = tmpSpriteAtlas.GetSprite(Path.GetFileNameWithoutExtension(filename));
            }
        }

        return tmpSprite;

    }

    /// <summary>
    /// 単体で入ってる。
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="assetBundleKey"></param>
    /// <returns></returns>
    public static Sprite GetSprite(string filename, string assetBundleKey)
    {
        Sprite tmpSprite = null;

        AssetBundle cacheAssetBundle = getAssetBundle(assetBundleKey);

        if (cacheAssetBundle != null)
        {
            // Unlike the atlas overload, filename is passed to LoadAsset unchanged, so it must
            // match the asset name stored in the bundle.
            tmpSprite = cacheAssetBundle.LoadAsset<Sprite>(filename);
        }

        return tmpSprite;

    }


    /// <summary>
    /// 基本的にGetSpriteはこっち
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="assetName"></param>
    /// <param name="assetBundleKey"></param>
    /// <returns></returns>
    public static T GetAsset<T>(string assetName, string assetBundleKey) where T : UnityEngine.Object
    {
        // Returns null when either the bundle or the named asset of type T is missing.
        AssetBundle cacheAssetBundle = getAssetBundle(assetBundleKey);

        if (cacheAssetBundle != null)
        {
            Debug.LogError("ファイルありましたねGetAsset");
            return cacheAssetBundle.LoadAsset<T>(assetName);
        }
        return null;
    }

    /// <summary>
    /// スプライトアトラスの非同期読み込み
    /// UImagerの場合しょっぱなに取りにいくから非同期でなくていい
    /// </summary>
    /// <param name="spriteAtlasName"></param>
    /// <param name="keyName"></param>
    /// <param name="callback"></param>
    public static void GetSpriteAtlasAsync(string spriteAtlasName, string keyName, UnityAction<SpriteAtlas> callback)
    {
        // Despite the callback style, every step below runs synchronously. Callback receives the
        // atlas, or null if the bundle or atlas is missing, before this method returns. With a
        // null or empty keyName the chain stops early and callback is never invoked.
        GetAssetBundle(keyName, delegate (AssetBundle assetBundle)
        {
            SpriteAtlas tmpSpriteAtlas = null;

            if (assetBundle != null)
            {
                tmpSpriteAtlas = assetBundle.LoadAsset<SpriteAtlas>(spriteAtlasName);
            }
            callback(tmpSpriteAtlas);
            return;
        });
    }



    /// <summary>AssetBundle読み込み用コールバック</summary>
    /// <param name="assetBundle"></param>
    public delegate void AssetBundleCallBack(AssetBundle assetBundle);
    /// <summary>
    /// Tries the in-memory dictionary first and falls back to the disk search, which also caches
    /// what it loads; callback gets the bundle or null.
    /// </summary>
    public static void GetAssetBundle(string bundle, AssetBundleCallBack callback)
    {
        LoadAssetBundleFromCache(bundle, delegate (AssetBundle cache)
        {

            if (cache != null)
            {
                callback(cache);
            }
            else
            {
                LoadAssetBundleFromTemporaryCacheAndStreamignAssets(bundle, delegate (AssetBundle streamingassets)
                {
                    if (streamingassets != null)
                    {
                        callback(streamingassets);
                    }
                    else
                    {
                        //どっちにもなかったのでnull返す
                        callback(null);
                    }
                    return;
                });
            }
            return;
        });
    }

    /// <summary>メモリ内にキャッシュされたアセットバンドルからアセットバンドルを探す</summary>
    /// <remarks>まとめるのもあり</remarks>
    /// <param name="keyName"></param>
    /// <param name="callback"></param>
    private static void LoadAssetBundleFromCache(string keyName, AssetBundleCallBack callback)
    {
        // If keyName is null or empty, or callback is null, callback is never invoked, so the disk
        // fallback in GetAssetBundle does not run either.
        if (!string.IsNullOrEmpty(keyName) && callback != null)
        {
            AssetBundle bundle = null;
            AssetBundleRef abRef = null;
            if (dictAssetBundleRefs.TryGetValue(keyName, out abRef))
            {
                bundle = abRef.assetBundle;
            }
            // A key whose stored bundle is null is reported as a miss, the same as an absent key.
            if (bundle != null)
            {
                callback(bundle);
            }
            else //アプリ内にキャッシュされていない
            {
                callback(null);
            }
        }
    }

    /// <summary>テンポラリフォルダ→ストリーミングアセットの順番で探す 取り出したらメモリに繋いでおいたほうがいい</summary>
    /// <param name="keyName"></param>
    /// <param name="callback"></param>
    private static void LoadAssetBundleFromTemporaryCacheAndStreamignAssets(string keyName, AssetBundleCallBack callback)
    {
        if (!string.IsNullOrEmpty(keyName) && callback != null)
        {
            AssetBundle bundle = null;
            AssetBundleRef abRef = null;

            //ストリーミングアセット
            bool canLoad = false;
            string fullPath = string.Empty;

            string cachePath = System.IO.Path.Combine(Application.temporaryCachePath, keyName);

            string streamingPath = System.IO.Path.Combine(Application.streamingAssetsPath, keyName);

            // This uses the same search order as getAssetBundle: the temporary cache wins over
            // streaming assets when both hold the file.
            if (System.IO.File.Exists(cachePath))
            {
                fullPath = cachePath;
                canLoad = true;
            }
            else
            if (System.IO.File.Exists(streamingPath))
            {
                fullPath = streamingPath;
                canLoad = true;
            }

            if (canLoad)
            {
                Debug.Log("新規読み込み:" + fullPath);

                //AssetBundleの読み込み
                bundle = AssetBundle.LoadFromFile(fullPath);
                //AssetBundleへの参照情報の保持
                abRef = new AssetBundleRef(keyName);
                abRef.assetBundle = bundle;
                // The bundle is registered before the callback runs, so code inside the callback
                // already finds it in the dictionary.
                dictAssetBundleRefs.Add(keyName, abRef);

                callback(abRef.assetBundle);
            }
            else
            {
                // Nothing is cached on a miss, so a later call searches both folders again.
                callback(null);
            }
        }
    }
}
