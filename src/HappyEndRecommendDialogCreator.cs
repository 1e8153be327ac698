/*
 * Loads the HappyEndRecommendDialog prefab, activates it and returns the prefab; it needs no
 * parameters because the dialog's text is fixed in the prefab.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HappyEndRecommendDialogCreator
{
    /// <summary>
    /// ダイアログ作成
    /// </summary>
    /// <returns>ダイアログのGameObject</returns>
    public static GameObject CreateDialog()
    {
        GameObject load = (GameObject)Resources.Load("Prefabs/TalkScene/HappyEndRecommendDialog");
        HappyEndRecommendDialog dialog = load.GetComponent<HappyEndRecommendDialog>();
        dialog.gameObject.SetActive(true);
        return load;
    }
}
