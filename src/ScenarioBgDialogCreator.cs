/*
 * Loads the ScenarioBgDialog prefab, sets its mode fields and activates it, then returns the
 * loaded prefab itself rather than a new instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScenarioBgDialogCreator{

	public static GameObject CreateDialog(int isStartFade, int isBlack = 0){
		GameObject self = (GameObject)Resources.Load ("Prefabs/ScenarioBgDialog");
		ScenarioBgDialog dialog = self.GetComponent<ScenarioBgDialog> ();
		dialog.isStartFade = isStartFade;
		dialog.isBlack = isBlack;
		dialog.isBack = 0;
		dialog.gameObject.SetActive (true);
		return self;
	}

	/// <summary>
	/// Back mode leaves isStartFade and isBlack at whatever values the prefab already holds.
	/// </summary>
	public static GameObject CreateBackDialog(){
		GameObject self = (GameObject)Resources.Load ("Prefabs/ScenarioBgDialog");
		ScenarioBgDialog dialog = self.GetComponent<ScenarioBgDialog> ();
		dialog.isBack = 1;
		dialog.gameObject.SetActive (true);
		return self;
	}
}
