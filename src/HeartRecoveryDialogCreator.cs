/*
 * Loads the heart recovery prefab, sets the prefab asset itself active and returns it
 * uninstantiated, so the caller must instantiate it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartRecoveryDialogCreator {

	public HeartRecoveryDialogCreator() {}

    public static GameObject CreateDialog() {
        var dialogObj = (GameObject)Resources.Load("Prefabs/HomeScene/HeartRecoveryDialog");

        var dialog = dialogObj.GetComponent<HeartRecoveryDialog>();
        dialog.gameObject.SetActive(true);
        return dialogObj;
    }
}
