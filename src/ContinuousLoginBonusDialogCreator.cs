/*
 * Loads the login bonus dialog prefab, writes forceCharacterID onto its component, activates it
 * and returns the prefab asset itself rather than an instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ContinuousLoginBonusDialogCreator {

	public static GameObject CreateDialog(int forceCharacterID = 0) {

		GameObject prefab = Resources.Load<GameObject>("Prefabs/HomeScene/ContinuousLoginBonusDialog");
		ContinuousLoginBonusDialog component = prefab.GetComponent<ContinuousLoginBonusDialog>();

		component.forceCharacterID = forceCharacterID;

		component.gameObject.SetActive(true);
		
		return prefab;
	}
}
