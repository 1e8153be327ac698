/*
 * Drives the item shop tab. Awake parses item definitions once from the infos/Item JSON resource,
 * and SetState lays them onto panels found by name under content, with owned counts, dia prices
 * and grey overlays. Items with a Products list become exchange entries that open an exchange
 * dialog. The others are capped purchases bought through the HP max-up confirm/complete dialog.
 * SetState also fills productInfos, which every click handler reads, so it runs in Start and again
 * after each purchase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using SimpleJSON;


public class ItemScene : MonoBehaviour
{
    private GameManager gameManager;

    /// <summary>
    /// Item definitions parsed in Awake; SetState iterates them, so Awake must have run first.
    /// </summary>
    private JSONArray items = null;
    /// <summary>
    /// Rebuilt by each SetState: "Product"+ID maps to an item definition, and "ID_productID" (item
    /// 2, product 1 gives "2_1") maps to one exchange product.
    /// </summary>
    private JSONObject productInfos = null;

    [SerializeField]
    private Canvas _canvas;

    [SerializeField]
    private Button ButtonDia;

    [SerializeField]
    private RectTransform HaveDiaCounts;

    [SerializeField]
    private Button btnTabItem;

    [SerializeField]
    private Button btnTabDia;

    [SerializeField]
    private GameObject content;

    [SerializeField]
    private Button ButtonHPRecoveryUse;

    [SerializeField]
    private Button ButtonHintGlassUse;

    [SerializeField]
    private Button ButtonHPMaxUP;

    [SerializeField]
    private Image HPMaxUPDialog;

    [SerializeField]
    private GameObject HPMaxUPConfirms;

    [SerializeField]
    private Text TextCurrentMaxHP;

    [SerializeField]
    private Button ButtonHPMaxConfirmYes;

    [SerializeField]
    private Button ButtonHPMaxConfirmNo;

    [SerializeField]
    private GameObject HPMaxUPCompletes;

    [SerializeField]
    private Text TextChangeAfterDescription;

    [SerializeField]
    private Text TextChangeAfterMaxHP;

    [SerializeField]
    private Button ButtonHPMaxCompYes;

    [SerializeField]
    private Image DiaShortageDialog;

    [SerializeField]
    private Button ButtonBuyDiaConfirmYes;

    [SerializeField]
    private Button ButtonBuyDiaConfirmNo;

    private void Awake()
    {
        this.gameManager = GameManager.Instance;

        GameObject footer = FooterCreator.CreateParts("ShopScene");
        Instantiate(footer, _canvas.transform);

        // ファイルを読み込む
        TextAsset newTxtAsset = Instantiate(Resources.Load("infos/Item")) as TextAsset;

        // JSONデータを作る
        JSONNode node = JSONNode.Parse(newTxtAsset.text);
        // The resource needs a top-level "items" array. Each element needs ID and Key, plus either
        // Products, or Description, MaxCount and DiaCount.
        items = node["items"].AsArray;
    }

    void Start()
    {
        // Registered under the same name as the ItemSceneSetState method below, which only re-runs
        // SetState.
        NotificationCenter.DefaultCenter.AddObserver(this, "ItemSceneSetState");
        
        ButtonDia.onClick.AddListener(() =>
        {
            Canvas canvas = Common.GetActiveSceneCanvas();               
                
            GameObject dialog = HaveDiaDialogCreator.CreateDialog();
            Instantiate(dialog, canvas.transform);
        });

        // The item tab button is made non-interactable and given an empty handler; the dia tab
        // loads DaiyaScene directly.
        this.btnTabItem.interactable = false;
        this.btnTabItem.onClick.AddListener(() =>
        {
        });

        this.btnTabDia.onClick.AddListener(() =>
        {
            SceneManager.LoadScene("DaiyaScene");
        });


        // Yes on the HP max-up confirm performs the purchase; No and the completion OK both just
        // hide the whole HP max-up dialog.
        ButtonHPMaxConfirmYes.onClick.AddListener(() =>
        {
            this.OnHPMaxUPConfirmYesClick();
        });

        this.ButtonHPMaxConfirmNo.onClick.AddListener(() =>
        {
            this.HPMaxUPDialog.gameObject.SetActive(false);

        });


        this.ButtonHPMaxCompYes.onClick.AddListener(() =>
        {
            this.HPMaxUPDialog.gameObject.SetActive(false);

        });

        ButtonBuyDiaConfirmYes.onClick.AddListener(() =>
        {
            Debug.Log("ダイヤ購入ページへ移動");
        });

        this.ButtonBuyDiaConfirmNo.onClick.AddListener(() =>
        {
            this.DiaShortageDialog.gameObject.SetActive(false);
        });

      

        SetState();


    }

    /// <summary>
    /// Shows count as digit sprites "items/dia/item_N" on the optional children ImageThousand,
    /// ImageHundred, ImageTen and ImageOne, skipping any that are absent. Each place is taken by
    /// division and subtraction, and a zero digit hides its image, inner zeros included: 1005 shows
    /// 1, hides hundred and ten, and shows 5. The ones image is always shown, so 0 displays item_0.
    /// </summary>
    void SetCount(RectTransform obj,int count)
    {
        Image thousand = null;
        Image hundred = null;
        Image ten = null;
        Image one = null;

        if (obj.transform.Find("ImageThousand") != null)
        {
            thousand = obj.transform.Find("ImageThousand").GetComponent<Image>();
        }
        if (obj.transform.Find("ImageHundred") != null)
        {
            hundred = obj.transform.Find("ImageHundred").GetComponent<Image>();
        }
        if (obj.transform.Find("ImageTen") != null)
        {
            ten = obj.transform.Find("ImageTen").GetComponent<Image>();
        }
        if (obj.transform.Find("ImageOne") != null)
        {
            one = obj.transform.Find("ImageOne").GetComponent<Image>();
        }

        int thousandCount = (int)(count / 1000.0f);
        if (thousandCount >= 1)
        {
            count -= (thousandCount * 1000);
            if (thousand != null)
            {
                thousand.gameObject.SetActive(true);
                thousand.sprite = Resources.Load<Sprite>("items/dia/item_" + thousandCount);
            }

        }
        else
        {
            if (thousand != null)
            {
                thousand.gameObject.SetActive(false);
            }
        }

        int hundredCount = (int)(count / 100.0f);
        if (hundredCount >= 1)
        {
            count -= (hundredCount * 100);
            if (hundred != null)
            {
                hundred.gameObject.SetActive(true);
                hundred.sprite = Resources.Load<Sprite>("items/dia/item_" + hundredCount);
            }
        }
        else
        {
            if (hundred != null)
            {
                hundred.gameObject.SetActive(false);
            }
        }

        int decaCount = (int)(count / 10.0f);
        if (decaCount >= 1)
        {
            count -= (decaCount * 10);
            if (ten != null)
            {
                ten.gameObject.SetActive(true);
                ten.sprite = Resources.Load<Sprite>("items/dia/item_" + decaCount);
            }
        }
        else
        {
            if (ten != null)
            {
                ten.gameObject.SetActive(false);
            }
        }
        if (one != null)
        {
            one.gameObject.SetActive(true);
            one.sprite = Resources.Load<Sprite>("items/dia/item_" + count);
        }


    }


    /// <summary>
    /// Rebuilds productInfos and refreshes every panel from the dia and item counts GameManager
    /// reports now. It is safe to run repeatedly.
    /// </summary>
    void SetState()
    {
        this.productInfos = new JSONObject();

        //持っているダイヤの数を取得
        int diaCount = this.gameManager.GetPointCount("dia");

        Common.SetCount(HaveDiaCounts, diaCount);

        //アイテム用のキー指定

        foreach (JSONNode item in items)
        {
            Debug.Log("item ID:" + (string)item["ID"]);

            string itemKey = (string)item["Key"];
            int itemID = (int)item["ID"];
            // Every item, exchange or capped, is stored under "Product"+ID for OnUseClick,
            // OnHPMaxUPClick and OnHPMaxUPConfirmYesClick.
            this.productInfos.Add("Product" + itemID.ToString(), item);
         
            //ダイヤ混入の場合
            if (item["Products"] != null)
            {

                // Exchange item: its panel is "Product"+Key and its use button "Button"+Key+"Use".
                // Each Find result is used unchecked, so these children must exist.
                Image itemPanel = this.content.transform.Find("Product" + itemKey).GetComponent<Image>();
                Button ButtonItemUse = itemPanel.transform.Find("Button" + itemKey + "Use").GetComponent<Button>();

                // Clearing first matters because SetState runs more than once; otherwise each
                // refresh would stack another handler and one click would call OnUseClick several
                // times.
                ButtonItemUse.onClick.RemoveAllListeners();
                ButtonItemUse.onClick.AddListener(() =>
                {
                    OnUseClick(itemID);
                });

                //持っている数を取得
                int itemCount = this.gameManager.GetItemCount(itemID);
                RectTransform ItemCounts = ButtonItemUse.transform.Find(itemKey + "Counts").GetComponent<RectTransform>();

                Common.SetCount(ItemCounts, itemCount);

                JSONArray products = item["Products"].AsArray;

                foreach (JSONNode product in products)
                {

                    int productID = (int)product["ID"];
                  
                    int needDiaCount = (int)product["DiaCount"];
                    int count = (int)product["Count"];
                    string name = (string)product["Name"];

                    // Same key format that OnChangeClick rebuilds from its two arguments.
                    this.productInfos.Add(itemID.ToString() + "_" + productID.ToString(), product);

                    // Each product panel "Product"+Key+productID holds a name Text, a "×N"
                    // TextCount and the exchange button "Button"+Key+productID.
                    Image ProductPanel = this.content.transform.Find("Product" + itemKey + productID.ToString()).GetComponent<Image>();

                    Text productName = ProductPanel.transform.Find("Text").GetComponent<Text>();

                    productName.text = name;

                    Text productCount = ProductPanel.transform.Find("TextCount").GetComponent<Text>();
             
                    productCount.text = "×" + count.ToString();
        
                    Button ButtonProductCheck = ProductPanel.transform.Find("Button" + itemKey + productID).GetComponent<Button>();

                    // Cleared for the same reason as the use button. itemID and productID are
                    // declared inside the loop, so each closure keeps its own pair.
                    ButtonProductCheck.onClick.RemoveAllListeners();
                    ButtonProductCheck.onClick.AddListener(() =>
                        {
                            OnChangeClick(itemID, productID);
                        });

                    RectTransform requireDia = ButtonProductCheck.transform.Find("DiaCounts").GetComponent<RectTransform>();
                    Common.SetCount(requireDia, needDiaCount);

                    Image GrayOut = ButtonProductCheck.transform.Find("ImageDisabled").GetComponent<Image>();


                    // The overlay is only visual: 30 dia held against 50 needed greys it, but the
                    // button still fires and OnChangeClick rechecks the balance.
                    if (diaCount >= needDiaCount)
                    {
                        GrayOut.gameObject.SetActive(false);

                    }
                    else
                    {
                        GrayOut.gameObject.SetActive(true);
                    }

                }

            }
            else
            {
                // Capped item: bought directly for DiaCount dia until MaxCount are owned.
                string itemDescription = (string)item["Description"];
                int itemMaxCount = (int)item["MaxCount"];
                int itemNeedDia = (int)item["DiaCount"];

                //持っている数を取得
                int itemCount = this.gameManager.GetItemCount(itemID);
                //最大数まで後何回ボタンがおせるかを計算

                int itemClickEnableCount = itemMaxCount - itemCount;

                Image ItemPanel = this.content.transform.Find("Product" + itemKey).GetComponent<Image>();

                // Description is a format string whose {0} receives MaxCount minus owned; MaxCount
                // 5 with 2 owned shows 3.
                Text ItemTextDescription = ItemPanel.transform.Find("Text").GetComponent<Text>();

                //最大数-所持数
                //last num
                ItemTextDescription.text = string.Format(itemDescription, itemClickEnableCount);

                Button ButtonHPMaxUP = ItemPanel.transform.Find("Button" + itemKey).GetComponent<Button>();

                // Cleared for the same reason as the exchange buttons; the handler passes this
                // item's ID to OnHPMaxUPClick.
                ButtonHPMaxUP.onClick.RemoveAllListeners();
                ButtonHPMaxUP.onClick.AddListener(() =>
                {
                    OnHPMaxUPClick(itemID);
                });

                RectTransform requireDia = ButtonHPMaxUP.transform.Find("DiaCounts").GetComponent<RectTransform>();
                Common.SetCount(requireDia, itemNeedDia);

                // Greyed unless dia covers DiaCount and owned is still under MaxCount; with 5 of 5
                // owned it stays grey whatever the dia.
                Image GrayOut = ButtonHPMaxUP.transform.Find("ImageDisabled").GetComponent<Image>();

                  //もてるダイヤが所定のダイヤ以上=押せる    =持てるダイヤが少ない=押せない
                  //最大値を越えていない=押せる  越えた場合は押せない

                if (diaCount >= itemNeedDia && itemCount < itemMaxCount)
                {
                    GrayOut.gameObject.SetActive(false);

                }
                else
                {
                   
                    GrayOut.gameObject.SetActive(true);
                }


            }      
        }

    }


    /// <summary>
    /// Reloads the ItemNo.HPMaxUP definition and, if still under MaxCount, spends its DiaCount in
    /// dia with reason ITEM and adds one item. Dia is not rechecked here, because OnHPMaxUPClick
    /// checked it before opening the dialog. The dialog then switches to its complete view, and
    /// SetState refreshes counts and greys the button once the cap is reached.
    /// </summary>
    void OnHPMaxUPConfirmYesClick()
    {
        //3番＝HPMAXUP
        int itemID = (int)ItemNo.HPMaxUP;
        JSONNode item = productInfos["Product" + itemID.ToString()];

        int itemCount = gameManager.GetItemCount(itemID);
        string itemDescription = (string)item["Description"];
        int itemMaxCount = (int)item["MaxCount"];
        int itemNeedDia = (int)item["DiaCount"];


        if (itemCount < itemMaxCount)
        {
            //HPMaxのアイテムが最大値を越えていなかったら
            gameManager.MinusPointCount((int)item["DiaCount"], "dia", (int)CallerelManager.PointUseReason.ITEM);

            gameManager.AddItemCount(itemID, 1);
        }


        HPMaxUPConfirms.gameObject.SetActive(false);
        HPMaxUPCompletes.gameObject.SetActive(true);

        //HPMaxUPがもう受け付けない状態だったら
        SetState();

    }
    /// <summary>
    /// Only logs while CallerelManager reports that points cannot be requested. If under MaxCount
    /// and dia covers DiaCount, it fills both the confirm and complete texts from current max HP
    /// plus 4 (20 becomes 24) and opens the dialog on its confirm view. Otherwise, including at the
    /// cap, it shows the dia shortage dialog.
    /// </summary>
    void OnHPMaxUPClick(int itemID)
    {
        if (!CallerelManager.Instance.CanPointRequest()) {
            Debug.Log("ポイント読み込み失敗しています");
            return;
        }

        JSONNode item = productInfos["Product" + itemID.ToString()];
        int itemCount = this.gameManager.GetItemCount(itemID);
        string itemDescription = (string)item["Description"];
        int itemMaxCount = (int)item["MaxCount"];
        int itemNeedDia = (int)item["DiaCount"];
        Debug.Log("OnHPMaxUPClick" + itemID + " 所持数:" + itemCount + " MAXCOUNT:" + itemMaxCount + " 必要ダイヤ:" + itemNeedDia);

        //最大値以上であったら
        if (itemCount < itemMaxCount && this.gameManager.GetPointCount("dia") >= itemNeedDia)
        {
            //体力のMAXを確認
            int playerMaxHP = this.gameManager.GetPlayerMaxHP();

            //増加できるよ
            int changeAfterMaxHP = playerMaxHP + 4;

            this.TextCurrentMaxHP.text = string.Format("現在の体力:{0}", playerMaxHP);
            this.TextChangeAfterDescription.text = "返信時間を短くできる体力が" + playerMaxHP + "から" + changeAfterMaxHP + "になりました！";
            this.TextChangeAfterMaxHP.text = string.Format("現在の体力:{0}", changeAfterMaxHP);

            this.HPMaxUPConfirms.gameObject.SetActive(true);
            this.HPMaxUPCompletes.gameObject.SetActive(false);
            this.HPMaxUPDialog.gameObject.SetActive(true);

        }
        else
        {
            Debug.Log("ダイヤが足りません");
            this.DiaShortageDialog.gameObject.SetActive(true);
        }      
    }

    /// <summary>
    /// Only logs whether at least one is owned; nothing is consumed.
    /// </summary>
    void OnUseClick(int itemID)
    {
        JSONNode product = productInfos["Product" + itemID.ToString()];

        int itemCount = gameManager.GetItemCount(itemID);

        Debug.Log("OnUseClick" + itemID.ToString() + (string)product["Name"] + " 所持数:" + itemCount);

        if (itemCount >= 1)
        {
            Debug.Log("使いますか？" + (string)product["Name"]);
        }
        else
        {
            Debug.Log("持ってないやん");
        }

    }

    void ItemSceneSetState()
    {
        SetState();
    }

    /// <summary>
    /// Uses the same point-request gate as OnHPMaxUPClick. When held dia covers the product's
    /// DiaCount, it instantiates an ItemChangeDialogCreator dialog under the active canvas without
    /// spending dia; otherwise it shows the shortage dialog.
    /// </summary>
    void OnChangeClick(int itemID, int productID)
    {
        if (!CallerelManager.Instance.CanPointRequest()) {
            Debug.Log("ポイント読み込み失敗しています");
            return;
        }

        Debug.Log("OnChangeClick " + itemID.ToString() + "_" + productID.ToString());

        JSONNode product = productInfos[itemID.ToString() + "_" + productID.ToString()];

        int needDiaCount = (int)product["DiaCount"];
        int plusCount = (int)product["Count"];

        int diaCount = gameManager.GetPointCount("dia");

        Debug.Log("必要ダイヤ数:" + needDiaCount + " 所持ダイヤ数:" + diaCount);

        if (diaCount >= needDiaCount)
        {
            Debug.Log("交換しますか？");

            Canvas canvas = Common.GetActiveSceneCanvas();

            GameObject dialog = ItemChangeDialogCreator.CreateParts(itemID, productID, product);
            Instantiate(dialog, canvas.transform);

        }
        else
        {
            Debug.Log("ダイヤが足りません");
            this.DiaShortageDialog.gameObject.SetActive(true);
        }


    }
}
