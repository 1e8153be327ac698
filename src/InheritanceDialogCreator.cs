/*
 * Loads the transfer dialog prefab from Resources, activates it, calls Reset on its
 * InheritanceDialog component, and returns the loaded prefab object.
 */
using UnityEngine;

public class InheritanceDialogCreator
{
    public static GameObject CreateDialog()
    {
        var prefab = Resources.Load("Prefabs/InheritanceDialog") as GameObject;
        
        var dialog = prefab.GetComponent<InheritanceDialog>();
        dialog.gameObject.SetActive(true);
        dialog.Reset(); 

        return prefab;
    }
}
