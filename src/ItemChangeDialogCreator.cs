/*
 * Loads the item exchange dialog prefab, hands the item and product IDs to its component through
 * Init, activates it, and returns the loaded prefab object.
 */
using UnityEngine;
using SimpleJSON;

public class ItemChangeDialogCreator
{
    public static GameObject CreateParts(int itemID, int productID, JSONNode productInfo)
    {
        //prefab 生成
        Debug.Log("Creator " + itemID + " pro" + productID);
        GameObject prefab = Resources.Load("Prefabs/ItemChangeDialog") as GameObject;
        

        ItemChangeDialog dialog = prefab.GetComponent<ItemChangeDialog>();
        dialog.Init(itemID, productID);
        dialog.gameObject.SetActive(true);
        return prefab;
    }
}
