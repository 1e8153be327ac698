/*
 * Confirms an exchange of diamonds for an item product and then applies it. Awake shows the
 * diamond count and finds the item entry and its product in the infos/Item JSON by targetItemID
 * and targetProductID, then fills in the image and texts. Yes passes the product's Count and
 * DiaCount to the GameManager, refreshes the counter, and switches to the completion panel. The
 * completion panel's button posts ItemSceneSetState and destroys the dialog. Init must have set
 * both IDs before Awake runs, because Awake searches with them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class ItemChangeDialog : MonoBehaviour
{
    GameManager gameManager;
    [SerializeField]
    Image ImageItem;
    [SerializeField]
    GameObject confirms;
    [SerializeField]
    Text TextConfirmTitle;
    [SerializeField]
    Button ButtonConfirmYes;
    [SerializeField]
    Button ButtonConfirmNo;
    [SerializeField]
    GameObject completes;
    [SerializeField]
    Button ButtonCompYes;
    [SerializeField]
    Text TextCompleteDescription;
    [SerializeField]
    Button ButtonDia;
    [SerializeField]
    RectTransform HaveDiaCounts;
    public int targetItemID;

    public int targetProductID;

    /// <summary>
    /// Awake sets this to the Products entry whose ID matches targetProductID, and leaves it
    /// unassigned when no product matches.
    /// </summary>
    public JSONNode targetProductInfo; //商品情報
    /// <summary>
    /// Holds the whole matching item entry, whose Effect string becomes the completion text.
    /// </summary>
    public JSONNode targetProductCategory;

    JSONArray items;

    public void Init(int itemID, int productID)
    {
        this.targetItemID = itemID;
        this.targetProductID = productID;
    }
    public void Awake()
    {
        gameManager = GameManager.Instance;

        Common.SetCount(HaveDiaCounts, gameManager.GetPointCount("dia"));
        Debug.Log("targetItemID:" + targetItemID + " targetPro:" + targetProductID);

        // Parses a copy of the item table and keeps its items array for the search below.
        TextAsset textAsset = Instantiate(Resources.Load("infos/Item")) as TextAsset;
        JSONNode jsonNode = JSON.Parse(textAsset.text);
        items = jsonNode["items"].AsArray;
        foreach(JSONNode item in items)
        {
            Debug.Log("item ID:" + (string)item["ID"]);
            string key = (string)item["Key"];
            int itemID = (int)item["ID"]; //itemid

            // The first item with a matching ID decides the product. The outer loop stops there
            // even when no product inside that item matched.
            if(itemID == targetItemID)
            {
                //表示商品が決まる
                targetProductCategory = item;
                if(item["Products"] != null)
                {
                    JSONArray products = item["Products"].AsArray;
                    foreach(JSONNode product in products)
                    {
                        int productID = (int)product["ID"];
                        if(productID == targetProductID)
                        {
                            targetProductInfo = product;
                            break;
                        }
                    }
                }
                break;
            }
        }
        //画像

        ImageItem.sprite = Resources.Load<Sprite>(String.Format("items/shop_item{0:00}", targetItemID));
        //確認用
        TextConfirmTitle.text = "ダイヤ"+ (string)targetProductInfo["DiaCount"] +"コと" + (string)targetProductInfo["Name"] +"を\nを交換しますか？";

        //結果
        TextCompleteDescription.text = (string)targetProductCategory["Effect"];

        ButtonConfirmYes.onClick.AddListener(() =>
        {
            OnYesClick();
        });
        // Cancelling destroys the dialog without posting any notification.
        ButtonConfirmNo.onClick.AddListener(() => {
            Destroy(gameObject);
        });

        // Only the completion button tells the item scene to update its state.
        ButtonCompYes.onClick.AddListener(() => {
            //コールバック
            NotificationCenter.DefaultCenter.PostNotification(
                   this,//sender
                   "ItemSceneSetState"
           );
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Passes the product's Count to AddItemCount for the target item and its DiaCount to
    /// MinusPointCount for dia. It then redraws the diamond counter and shows the completion panel
    /// in place of the confirm panel.
    /// </summary>
    private void OnYesClick()
    {
        Debug.Log("YES商品名:" + (string)targetProductInfo["Name"]);
        Debug.Log("YES商品ID:" + targetItemID);
        //アイテムのvalueがセットされる
        gameManager.AddItemCount(targetItemID, (int)targetProductInfo["Count"]);

        //所有ダイヤ減らす
        gameManager.MinusPointCount((int)targetProductInfo["DiaCount"], "dia");
        Common.SetCount(HaveDiaCounts, gameManager.GetPointCount("dia"));

        completes.gameObject.SetActive(true);
        confirms.gameObject.SetActive(false);
    }

    void Start()
    {
        
    }

}
