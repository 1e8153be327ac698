/*
 * Puts the primary key on the loaded prefab's LocalGiftListParts and returns the prefab, so each
 * Instantiate in GiftDialog copies the key for its row.
 */
using UnityEngine;

public class LocalGiftListPartsCreator
{
    public static GameObject CreateParts(string primaryKey)
    {
        var instance = Resources.Load("Prefabs/GiftDialog/LocalGiftListParts") as GameObject;

        var parts = instance.GetComponent<LocalGiftListParts>();
        parts.Init(primaryKey);

        return instance;
    }
}
