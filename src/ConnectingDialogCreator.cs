/*
 * Loads the ConnectingDialog prefab, clears notCloseCallerelConnectingFinished so a copy closes on
 * the finished notice, activates it and returns the prefab asset, not an instance.
 */
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.UI;


public class ConnectingDialogCreator
{
    public static GameObject CreateDialog()
    {
        GameObject uiFab = Resources.Load("Prefabs/ConnectingDialog") as GameObject;
        ConnectingDialog dialog = uiFab.GetComponent<ConnectingDialog>();
        dialog.notCloseCallerelConnectingFinished = false;
        dialog.gameObject.SetActive(true);
        return uiFab;
    }
}
