/*
 * Loads the TitleBackDialog prefab, activates it and returns the prefab asset itself rather than
 * an instance.
 */
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.UI;


public class TitleBackDialogCreator
{
    public static GameObject CreateDialog()
    {
        GameObject uiFab = Resources.Load("Prefabs/TitleBackDialog") as GameObject;
        TitleBackDialog dialog = uiFab.GetComponent<TitleBackDialog>();
        dialog.gameObject.SetActive(true);
        return uiFab;
    }
}
