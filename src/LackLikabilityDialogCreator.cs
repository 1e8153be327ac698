/*
 * Loads the LackLikabilityDialog prefab from Resources, stores the character ID and threshold on
 * it through Init, activates it and returns the prefab itself for the caller to instantiate.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class LackLikabilityDialogCreator
{
    public static GameObject CreateDialog(int characterID, int cond)
    {
        GameObject go = (GameObject)Resources.Load("Prefabs/TalkScene/LackLikabilityDialog");
        LackLikabilityDialog lackLikabilityDialog = go.GetComponent<LackLikabilityDialog>();
        lackLikabilityDialog.Init(characterID, cond);

        lackLikabilityDialog.gameObject.SetActive(true);

        return go;
    }
}
