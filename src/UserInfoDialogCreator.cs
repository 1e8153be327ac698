/*
 * Loads the UserInfoDialog prefab, activates the loaded object and returns it, without making a
 * copy or parenting it under a canvas.
 */
using UnityEngine;

public class UserInfoDialogCreator {

    public static GameObject CreateDialog () {
        GameObject dialog = (GameObject) Resources.Load ("Prefabs/MyPageScene/UserInfoDialog");
        UserInfoDialog userInfoDialog = dialog.GetComponent<UserInfoDialog>();
        userInfoDialog.gameObject.SetActive (true);
        return dialog;
    }
}
