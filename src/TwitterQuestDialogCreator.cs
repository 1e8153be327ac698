/*
 * Loads the TwitterQuestDialog prefab from Resources and makes a copy under the active scene's
 * canvas. The method returns nothing, so callers get no handle to the new dialog.
 */
using UnityEngine;

public class TwitterQuestDialogCreator : MonoBehaviour
{


    public static void CreateDialog()
    {
        GameObject dialog = (GameObject)Resources.Load("Prefabs/MyPageScene/TwitterQuestDialog");
        GameObject obj = Instantiate(dialog, Common.GetActiveSceneCanvas().transform);
        // ダイアログを確認
        TwitterQuestDialog component = obj.GetComponent<TwitterQuestDialog>();
    }
}
