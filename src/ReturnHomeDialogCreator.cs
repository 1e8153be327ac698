/*
 * Loads the ReturnHomeDialog prefab asset from Resources, which the caller must then instantiate.
 */
using UnityEngine;
using SimpleJSON;
using DG.Tweening;

public class ReturnHomeDialogCreator
{
    public static GameObject CreateDialog()
    {
        return UnityEngine.Resources.Load<GameObject>("Prefabs/PartTime/ReturnHomeDialog");
    }
}
