/*
 * Loads the download-confirm prefab, sets the size on its component and activates it, then returns
 * the prefab itself for the caller to instantiate.
 */
using UnityEngine;


public class DownloadConfirmDialogCreator
{

    public static GameObject CreateDialog(int data)
    {
        GameObject dialog = (GameObject)Resources.Load("Prefabs/Loading/DownloadConfirmDialog");
        DownloadConfirmDialog dialogComponent = dialog.GetComponent<DownloadConfirmDialog>();

        dialogComponent.Init(data);

        dialogComponent.gameObject.SetActive(true);

        return dialog;
    }

}
