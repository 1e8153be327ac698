/*
 * Activates the GiftDialog on the loaded prefab asset and returns the prefab for the caller to
 * instantiate.
 */
using UnityEngine;

public class GiftDialogCreator
{
	public static GameObject CreateDialog()
	{
        var instance = Resources.Load("Prefabs/GiftDialog/GiftDialog") as GameObject;
        
		var dialog = instance.GetComponent<GiftDialog>();
		dialog.gameObject.SetActive(true);

        return instance;
    }
}
