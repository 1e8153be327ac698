/*
 * Loads the notice dialog prefab, activates it through its NoticeDialog component, and returns the
 * loaded prefab object.
 */
using UnityEngine;
using SimpleJSON;

public class NoticeDialogCreator
{
    public static GameObject CreateDialog()
    {
        var prefab = Resources.Load("Prefabs/NoticeDialog") as GameObject;
        
        var dialog = prefab.GetComponent<NoticeDialog>();
        dialog.gameObject.SetActive(true);
 
        return prefab;
    }
}
