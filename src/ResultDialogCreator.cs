/*
 * Loads the ResultDialog prefab, sets its character or group ID and forced ending, activates it,
 * and returns the prefab itself for the caller to instantiate.
 */
using UnityEngine;

/// <summary>
/// リザルトダイアログ
/// </summary>
public class ResultDialogCreator {
	/// <returns>The dialog.</returns>
	public static GameObject CreateDialog (int characterID, int forceEnding = 0) {
		GameObject prefab = (GameObject) Resources.Load("Prefabs/TalkScene/ResultDialog");
	    ResultDialog script = prefab.GetComponent<ResultDialog>();
		// Init writes onto the loaded prefab, so the IDs set here are the ones a later Instantiate
		// copy starts with.
		script.Init(characterID, forceEnding);
		prefab.SetActive(true);
		return prefab;
	}

	public static GameObject CreateGroupDialog (int groupID, int forceEnding = 0) {
		GameObject prefab = (GameObject) Resources.Load("Prefabs/TalkScene/ResultDialog");
		ResultDialog script = prefab.GetComponent<ResultDialog>();
		script.InitGroup(groupID, forceEnding);
		prefab.SetActive(true);
		return prefab;
	}
}
