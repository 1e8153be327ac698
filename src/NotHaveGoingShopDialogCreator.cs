/*
 * Loads the NotHaveGoingShopDialog prefab, activates it and returns it; it has no Init to call, so
 * the caller only needs to instantiate it.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class NotHaveGoingShopDialogCreator
{
    public static GameObject CreateDialog()
    {
        GameObject go = (GameObject)Resources.Load("Prefabs/TalkScene/NotHaveGoingShopDialog");
        NotHaveGoingShopDialog notHaveGoingShopDialog = go.GetComponent<NotHaveGoingShopDialog>();

        notHaveGoingShopDialog.gameObject.SetActive(true);

        return go;
    }
}
