using UnityEngine;

public class HaveDiaDialogCreator {

	public static GameObject CreateDialog() 
	{
		// Returns the prefab asset; the caller instantiates it.
		var instance = Resources.Load ("Prefabs/HaveDiaDialog") as GameObject;

		var dialog = instance.GetComponent<HaveDiaDialog> ();
		dialog.gameObject.SetActive (true);

		return instance;
	}
}
