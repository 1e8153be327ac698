/*
 * Activates the HaveDiaDialog on the loaded prefab asset and returns that prefab for the caller to
 * instantiate.
 */
using UnityEngine;

public class HaveDiaDialogCreator {

	public static GameObject CreateDialog() 
	{
		var prefab = Resources.Load ("Prefabs/HaveDiaDialog") as GameObject;

		var dialog = prefab.GetComponent<HaveDiaDialog> ();
		dialog.gameObject.SetActive (true);

		return prefab;
	}
}
