/*
 * Loads the GachaRecommendDialog prefab, sets its character ID through Init, activates it and
 * returns the prefab for the caller to Instantiate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GachaRecommendDialogCreator
{
    /// <summary>
    /// ダイアログ作成
    /// </summary>
    /// <returns>ダイアログのGameObject</returns>
    public static GameObject CreateDialog(int characterID)
    {
        GameObject load = (GameObject)Resources.Load("Prefabs/TalkScene/GachaRecommendDialog");
        GachaRecommendDialog dialog = load.GetComponent<GachaRecommendDialog>();
        dialog.Init(characterID);
        dialog.gameObject.SetActive(true);
        return load;
    }
}
