/*
 * Loads the group parts prefab, instantiates it without a parent and sets its group ID through
 * Init before Start can run.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlbumStoryGroupPartsCreator
{
    public static GameObject CreateParts(int groupID)
    {
        GameObject prefab = (GameObject)Resources.Load("Prefabs/AlbumStoryScene/AlbumStoryGroupParts");
        GameObject obj = Object.Instantiate<GameObject>(prefab);

        AlbumStoryGroupParts objScript = obj.GetComponent<AlbumStoryGroupParts>();
        objScript.Init(groupID);

        return obj;
    }
}
