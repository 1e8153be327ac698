/*
 * Loads the ClearDialog prefab, writes the character and ending onto it through Init, activates it
 * and returns the prefab itself, so callers Instantiate it under a canvas.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClearDialogCreator
{
    /// <summary>
    /// ダイアログ作成
    /// </summary>
    /// <returns>ダイアログのGameObject</returns>
    public static GameObject CreateDialog(int characterID, int forceEnding = 0)
    {
        GameObject load = (GameObject)Resources.Load("Prefabs/TalkScene/ClearDialog");
        ClearDialog dialog = load.GetComponent<ClearDialog>();
        dialog.Init(characterID, forceEnding);
        dialog.gameObject.SetActive(true);
        return load;
    }
}
