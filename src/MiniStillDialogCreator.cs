/*
 * Loads the MiniStillDialog prefab, runs Init on it with the image path so the sprite is set,
 * activates it and returns the prefab for the caller to instantiate.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class MiniStillDialogCreator
{
    public static GameObject CreateDialog(string path)
    {
        GameObject go = (GameObject)Resources.Load("Prefabs/TalkScene/MiniStillDialog");
        MiniStillDialog miniStillDialog = go.GetComponent<MiniStillDialog>();
        miniStillDialog.Init(path);

        miniStillDialog.gameObject.SetActive(true);

        return go;
    }
}
