/*
 * A gift box dialog lists two kinds of pending gifts and collects them. Rows are built from
 * GameManager's local gifts, from the last index back, followed by CallerelManager._gifts; an
 * empty label shows when both are empty. The all-receive button posts a connecting notification,
 * then 0.4 seconds later requests server gifts, and local gifts from that request's callback. On
 * "GiftReceived" the list is rebuilt, and each received item is credited and shown in a result
 * panel before the received list is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GiftDialog : MonoBehaviour
{
    [SerializeField] private Button _btnAllReceive;
    [SerializeField] private Button _btnClose;
    [SerializeField] private ScrollRect _scrollRect;
    [SerializeField] private GameObject _content;
    [SerializeField] private Image _receivedDialog;
    [SerializeField] private GameObject _receiveItems;
    [SerializeField] private Button _btnReceiveClose;
    [SerializeField] private Text _txtEmpty;

    /// <summary>
    /// Clears any rows already in the content, so only CreateList, called from Start, fills the
    /// list.
    /// </summary>
    private void Awake()
    {
        ResetList();
        NotificationCenter.DefaultCenter.AddObserver(this, "ShowLocalGiftReceivedDialog");
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so children removed here still exist for the
    /// rest of it, alongside rows CreateList adds right after.
    /// </summary>
    private void ResetList()
    {
        foreach (Transform n in _content.transform)
        {
            Destroy(n.gameObject);
        }
    }

    /// <summary>
    /// Each gift becomes a row prefab instantiated under _content. Dictionary values are cast
    /// directly, so a missing key or a value boxed as another type throws.
    /// </summary>
    private void CreateList()
    {
        var list = GameManager.Instance.GetLocalGifts();
        // Iterates backwards, so three local gifts give rows for index 2, 1, then 0.
        for (var i = list.Count - 1; i >= 0; i--)
        {
            var item = list[i];
            var primaryKey = (string) item["primaryKey"];
                
            GameObject parts = LocalGiftListPartsCreator.CreateParts(primaryKey);
            Instantiate(parts, _content.transform);
        }

        foreach (IDictionary callerelGift in CallerelManager.Instance._gifts)
        {
            // Server values arrive boxed as long and must be unboxed as long before narrowing to
            // int; a direct (int) cast on them would throw.
            var giftID = (int) (long) callerelGift["id"];
            GameObject parts = GiftListPartsCreator.CreateParts(giftID);
            Instantiate(parts, _content.transform);

            //ギフトの中身
            IList g = (IList) callerelGift["GiftContent"];
            // These entries are only logged; the row reads its own details through the gift ID.
            foreach (IDictionary j in g)
            {
                var itemName = (string) j["item_name"];
                var giftCount = (int) (long) j["count"];
                Debug.Log(itemName + ": +" + giftCount);
            }
        }

        if (CallerelManager.Instance._gifts.Count == 0 && list.Count == 0)
        {
            _txtEmpty.gameObject.SetActive(true);
        }
        else
        {
            _txtEmpty.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A NotificationCenter observer that does nothing when data is null. Otherwise it logs every
    /// entry and reads pointID, giftItemID and count by key.
    /// </summary>
    private void ShowLocalGiftReceivedDialog(NotificationCenter.Notification note)
    {
        if (note.data != null)
        {
            var pointID = 0;
            var giftItemID = 0;
            var count = 0;

            Debug.Log("Sender=" + note.sender.name);

            Debug.Log("Data:");
            foreach (DictionaryEntry entry in note.data)
            {
                Debug.Log(" " + entry.Key + "=" + entry.Value);

                if (entry.Key.Equals("pointID"))
                {
                    // These values are unboxed as int, unlike the long-boxed server data, so an
                    // entry posted as another numeric type throws.
                    pointID = (int) entry.Value;
                }
                else if (entry.Key.Equals("giftItemID"))
                {
                    giftItemID = (int) entry.Value;
                }
                else if (entry.Key.Equals("count"))
                {
                    count = (int) entry.Value;
                }
            }
        }
    }

    /// <summary>
    /// Handler for "GiftReceived". It first rebuilds the list from the updated sources, then
    /// credits and displays the received gifts when there is at least one.
    /// </summary>
    private void GiftReceived()
    {
        ResetList();
        CreateList();

        if (CallerelManager.Instance._receivedGifts != null && CallerelManager.Instance._receivedGifts.Count >= 1)
        {
            var message = "\n\n";

            //受け取ったギフトの子要素を消す
            foreach (Transform n in _receiveItems.transform)
            {
                Destroy(n.gameObject);
            }

            foreach (IDictionary callerelGift in CallerelManager.Instance._receivedGifts)
            {
                //ギフトの中身
                IList g = (IList) callerelGift["GiftContent"];
                foreach (IDictionary j in g)
                {
                    // Each content entry produces one result row under _receiveItems and one
                    // inventory update.
                    var pointID = (int) (long) j["point_id"];
                    var giftItemID = (int) (long) j["gift_item_id"];
                    var giftCount = (int) (long) j["count"];
                    var itemName = (string) j["item_name"];

                    Debug.Log(itemName + ": +" + giftCount);
                    var str = itemName + " x" + giftCount + "\n";
                    message += str;

                    GameObject parts =
                        GiftReceivedItemPartsCreator.CreateParts(pointID, giftItemID, giftCount);
                    Instantiate(parts, _receiveItems.transform);

                    //各アイテム所持数を追加
                    switch (giftItemID)
                    {
                        case (int)LocalGiftItemID.HPRecovery: //1=エナジーバー
                            GameManager.Instance.AddItemCount((int)ItemNo.HPRecovery, giftCount);
                            break;
                        case (int)LocalGiftItemID.HintGlass: //2=ヒントメガネ
                            GameManager.Instance.AddItemCount((int)ItemNo.HintGlass, giftCount);
                            break;
                        case (int)LocalGiftItemID.Coin: //3=コイン
                            GameManager.Instance.AddCoinCount(giftCount);
                            break;
                        case (int)LocalGiftItemID.KeyItemGreen: //4=キミドリの鍵
                            GameManager.Instance.AddKeyItemCount((int)KeyItemNo.Green, giftCount);
                            break;
                        case (int)LocalGiftItemID.KeyItemOrange: //5=ダイダイの鍵
                            GameManager.Instance.AddKeyItemCount((int)KeyItemNo.Orange, giftCount);
                            break;
                        case (int)LocalGiftItemID.KeyItemBlue: //6=ミズイロの鍵
                            GameManager.Instance.AddKeyItemCount((int)KeyItemNo.Blue, giftCount);
                            break;
                        case (int)LocalGiftItemID.KeyItemRed: //7=モモイロの鍵
                            GameManager.Instance.AddKeyItemCount((int)KeyItemNo.Red, giftCount);
                            break;
                    }
                }
            }

            _receivedDialog.gameObject.SetActive(true);

            // Clearing after crediting keeps a later GiftReceived notification from crediting the
            // same gifts again.
            CallerelManager.Instance._receivedGifts.Clear();
        }
    }

    // Use this for initialization
    void Start()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "GiftReceived");
        NotificationCenter.DefaultCenter.AddObserver(this, "ErrorGiftReceived");
        
        _btnReceiveClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/cancell");
            _receivedDialog.gameObject.SetActive(false);
        });
        
        _btnClose.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            Destroy(gameObject);
        });

        // The button stays disabled until the delayed call, so repeated taps in those 0.4 seconds
        // are ignored.
        _btnAllReceive.onClick.AddListener(() =>
        {
            _btnAllReceive.interactable = false; //連打受付停止
            // The connecting notification goes out only when something is pending; the button
            // sound plays either way.
            if (CallerelManager.Instance._gifts.Count >= 1 ||
                GameManager.Instance.GetLocalGifts().Count >= 1)
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "CallerelGiftAllReceiveConnectingStart");
            }

            AudioManager.Instance.PlaySE("sounds/ses/button00");
            DOVirtual.DelayedCall(0.4f, () =>
            {
                // Server gifts come first; local gifts are requested inside ReceiveGift's
                // callback, so they follow the server request instead of running beside it.
                if (CallerelManager.Instance._gifts.Count >= 1)
                {
                    CallerelManager.Instance.ReceiveGift(() =>
                    {
                        GameManager.Instance.ReceiveAllLocalGiftRequest();
                    }, true, true, 0);
                }
                else if (GameManager.Instance.GetLocalGifts().Count >= 1)
                {
                    Debug.Log("GUDMギフトないので、Localギフト受け取り開始");
                    GameManager.Instance.ReceiveAllLocalGiftRequest();
                }

                // Re-enabled once the requests are issued, not once they complete.
                _btnAllReceive.interactable = true;
            });
        });

        CreateList();
        // Paired with OnDestroy, which clears the flag however the dialog is destroyed.
        GameManager.Instance.setIsThereDialog(true);
    }

    void OnDestroy()
    {
        GameManager.Instance.setIsThereDialog(false);
    }
}
