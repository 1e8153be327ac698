/*
 * Initialises the still-parts prefab itself with one entry's data and returns it, so the caller's
 * Instantiate copies those public fields into the clone.
 */
using UnityEngine;
using SimpleJSON;

public class AlbumStillPartsCreator
{
    public static GameObject CreateParts(int stillNo, JSONNode stillInfo)
    {
        var partsPrefab = (GameObject)Resources.Load("Prefabs/AlbumStillScene/AlbumStillParts");
        var partsScript = partsPrefab.GetComponent<AlbumStillParts>();
        partsScript.Init(stillNo, stillInfo);
        return partsPrefab;
    }
}
