using UnityEngine;

/// <summary>
/// パーツ作成クラス
/// </summary>
public class AlbumStorySinglePartsCreator
{
    /// <summary>
    /// パーツ作成
    /// </summary>
    /// <param name="characterID"></param>
    /// <returns></returns>
    public static GameObject CreateParts(int characterID)
    {
        // Loaded from Resources on every call and instantiated once, so each call yields a fresh
        // part already initialised for the given character.
        var partsData = Resources.Load("Prefabs/AlbumStoryScene/AlbumStorySingleParts") as GameObject;  // ヘッダプレハブを取得
        var parts = GameObject.Instantiate(partsData);  // ヘッダインスタンス生成

        // スクリプト取得
        var partsScript = parts.GetComponent<AlbumStorySingleParts>();
        partsScript.Init(characterID);

        return parts;
    }
}
