/*
 * Loads the CallerelErrorDialog prefab, writes state and requestStatus on it, activates it and
 * returns the prefab asset itself, not an instance. CreateDialog uses error code 0 with the given
 * state; CreateRequestErrorDialog uses state 0 with the given code.
 */
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.UI;


public class CallerelErrorDialogCreator
{
    public static GameObject CreateDialog(int state = 0)
    {
        GameObject uiFab = Resources.Load("Prefabs/CallerelErrorDialog") as GameObject;
        CallerelErrorDialog dialog = uiFab.GetComponent<CallerelErrorDialog>();
        dialog.state = state;
        dialog.requestStatus = 0;
        dialog.gameObject.SetActive(true);
        return uiFab;
    }

    public static GameObject CreateRequestErrorDialog(int requestStatus = 0)
    {
        GameObject uiFab = Resources.Load("Prefabs/CallerelErrorDialog") as GameObject;
        CallerelErrorDialog dialog = uiFab.GetComponent<CallerelErrorDialog>();
        dialog.state = 0;
        dialog.requestStatus = requestStatus;
        dialog.gameObject.SetActive(true);
        return uiFab;
    }
}
