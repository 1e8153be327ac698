/*
 * Loads the ResetDialog prefab from Resources, passes the IDs to its ResetDialog through Init,
 * activates it and returns the loaded object.
 */
using UnityEngine;

public class ResetDialogCreator
{
    public static GameObject CreateDialog(int groupID, int characterID)
    {
        var obj = Resources.Load("Prefabs/TalkScene/ResetDialog") as GameObject;
        var dialog = obj.GetComponent<ResetDialog>();
        dialog.Init(groupID, characterID);
        dialog.gameObject.SetActive(true);
        return obj;
    }
}
