/*
 * Loads the ProfileGroupDialog prefab, stores the group ID on it through Init, activates it and
 * returns the prefab for the caller to instantiate.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ProfileGroupDialogCreator
{
	public static GameObject CreateDialog(int groupID)
	{
		GameObject go = (GameObject)Resources.Load("Prefabs/TalkScene/ProfileGroupDialog");
		ProfileGroupDialog profileDialog = go.GetComponent<ProfileGroupDialog>();
		profileDialog.Init(groupID);

		profileDialog.gameObject.SetActive(true);

		return go;
	}
}
