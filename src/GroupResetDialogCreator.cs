/*
 * Loads the GroupResetDialog prefab, stores the group ID on it through Init, activates it and
 * returns the prefab for the caller to Instantiate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GroupResetDialogCreator
{
    /// <summary>
    /// ダイアログ作成
    /// </summary>
    /// <returns>ダイアログのGameObject</returns>
    public static GameObject CreateDialog(int groupID)
    {
        GameObject load = (GameObject)Resources.Load("Prefabs/TalkScene/GroupResetDialog");
        GroupResetDialog dialog = load.GetComponent<GroupResetDialog>();
        dialog.Init(groupID);
        dialog.gameObject.SetActive(true);
        return load;
    }
}
