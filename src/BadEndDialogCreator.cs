/*
 * Loads the bad-end dialog prefab, writes the two IDs and the active flag onto that loaded asset,
 * and returns the asset for the caller to clone.
 */
using UnityEngine;

public class BadEndDialogCreator
{
	public static GameObject CreateDialog(int groupID, int characterID)
	{
		GameObject dialogPrefab = (GameObject)Resources.Load("Prefabs/TalkScene/BadEndDialog");
		BadEndDialog badEndDialog = dialogPrefab.GetComponent<BadEndDialog>();
		badEndDialog.Init(groupID, characterID);
		badEndDialog.gameObject.SetActive(value: true);
		return dialogPrefab;
	}
}
