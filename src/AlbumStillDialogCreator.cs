/*
 * Loads the still dialog prefab from Resources, instantiates it without a parent and passes the
 * pattern values to Init before returning it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlbumStillDialogCreator
{
   
    public static GameObject CreateDialog(int stillPattern, int stillPatternNo, string stillPath)
    {
        // 追加分のダイアログを生成
        GameObject dialogPrefab = (GameObject)Resources.Load("Prefabs/AlbumStillScene/AlbumStillDialog");
        GameObject dialog = Object.Instantiate<GameObject>(dialogPrefab);

        AlbumStillDialog dialogScript = dialog.GetComponent<AlbumStillDialog>();
        dialogScript.Init(stillPattern, stillPatternNo, stillPath);

        return dialog;
    }
}
