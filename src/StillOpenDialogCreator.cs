/*
 * Loads the still open dialog prefab, instantiates it without a parent and passes the still
 * number, icon, cost and open callback to Init, so Start sees them when it first runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class StillOpenDialogCreator
{
    public static GameObject CreateDialog(int stillNo, string iconPath, int cost, System.Action openAction)
    {
        // 追加分のダイアログを生成
        GameObject dialogPrefab = (GameObject)Resources.Load("Prefabs/AlbumStillScene/StillOpenDialog");
        GameObject dialog = Object.Instantiate<GameObject>(dialogPrefab);

        StillOpenDialog dialogScript = dialog.GetComponent<StillOpenDialog>();
        dialogScript.Init(stillNo, iconPath, cost, openAction);

        return dialog;
    }
}
