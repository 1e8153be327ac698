/*
 * Loads the home help prefab, sets the prefab asset itself active and returns it for the caller to
 * instantiate.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeHelpDialogCreator {

	public HomeHelpDialogCreator() {}

    public static GameObject CreateDialog() {
        var dialogObj = (GameObject)Resources.Load("Prefabs/HomeScene/HomeHelpDialog");

        var dialog = dialogObj.GetComponent<HomeHelpDialog>();
        dialog.gameObject.SetActive(true);
        return dialogObj;
    }
}
