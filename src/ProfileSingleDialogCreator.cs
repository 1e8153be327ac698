/*
 * Loads the ProfileSingleDialog prefab, stores the character ID on it through Init, activates it
 * and returns the prefab for the caller to instantiate.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ProfileSingleDialogCreator
{
	public static GameObject CreateDialog(int characterID)
	{
		GameObject go = (GameObject)Resources.Load("Prefabs/TalkScene/ProfileSingleDialog");
		ProfileSingleDialog profileDialog = go.GetComponent<ProfileSingleDialog>();
		profileDialog.Init(characterID);

		profileDialog.gameObject.SetActive(true);

		return go;
	}
}
