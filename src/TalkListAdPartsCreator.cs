/*
 * Loads and returns the ad panel prefab, uncloned, for the caller to Instantiate under its own
 * parent.
 */
using DG.Tweening;
using UUTS;
using UnityEngine;
using UnityEngine.UI;

public class TalkListAdPartsCreator
{
    public static GameObject CreateParts()
    {
        GameObject prefab = (GameObject)Resources.Load("Prefabs/TalkListScene/TalkListAdParts");
        TalkListAdParts script = prefab.GetComponent<TalkListAdParts>();
        return prefab;
    }
}
