/*
 * Loads the part-download prefab, sets both sizes on its component and activates it, then returns
 * the prefab itself for the caller to instantiate.
 */
using UnityEngine;


public class PartDownloadConfirmDialogCreator
{

    public static GameObject CreateDialog(int data, int allData)
    {
        GameObject dialog = (GameObject)Resources.Load("Prefabs/Loading/PartDownloadConfirmDialog");
        PartDownloadConfirmDialog dialogComponent = dialog.GetComponent<PartDownloadConfirmDialog>();

        dialogComponent.Init(data, allData);

        dialogComponent.gameObject.SetActive(true);

        return dialog;
    }

}
