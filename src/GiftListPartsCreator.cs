/*
 * Stores the gift ID on the loaded prefab's GiftListParts and returns the prefab, so each
 * Instantiate copies the ID set just before it.
 */
using UnityEngine;

public class GiftListPartsCreator
{
    public static GameObject CreateParts(int giftID)
    {
        var prefab = Resources.Load("Prefabs/GiftDialog/GiftListParts") as GameObject;

        var parts = prefab.GetComponent<GiftListParts>();
        parts.Init(giftID);

        return prefab;
    }
}
