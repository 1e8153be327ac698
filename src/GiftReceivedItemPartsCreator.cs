/*
 * Writes one item's point ID, gift item ID and count into the prefab's component and activates it.
 * The caller instantiates the returned prefab, which copies these values.
 */
using UnityEngine;

public class GiftReceivedItemPartsCreator
{
    public static GameObject CreateParts(int pointID, int localGiftItemNo, int count)
    {
        var instance = Resources.Load("Prefabs/GiftDialog/GiftReceivedItemParts") as GameObject;

        var parts = instance.GetComponent<GiftReceivedItemParts>();
        parts.Init(pointID, localGiftItemNo, count);
        parts.gameObject.SetActive(true);

        return instance;
    }
}
