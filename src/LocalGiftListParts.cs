/*
 * A row for one locally stored gift. Init sets the primary key on the prefab; Start fetches the
 * record from GameManager, maps its point and item IDs to a display name, fills in the title,
 * reason and icon, and wires a receive button. After a 0.1 second delay it calls
 * GameManager.ReceiveLocalGiftRequest, but only if CallerelManager allows a point request and is
 * not already connecting.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class LocalGiftListParts : MonoBehaviour
{
	[SerializeField] private Button _btnReceive;
	[SerializeField] private Text _txtTitle;
	[SerializeField] private Text _txtItem;
	[SerializeField] private Text _txtReason;
	[SerializeField] private Text _txtLimit;
	[SerializeField] private Image _imgItem;
	public int giftID;
	public string primaryKey;
	private int pointID;
	private int giftItemID;
	private int count;
	private int reason;

	public void Init(string primaryKey)
    {
	    this.primaryKey = primaryKey;
    }


	private void Start()
    {
	    var instance = GameManager.Instance;

	    _txtItem.text = string.Empty;
	    
        Debug.Log("ローカルギフトPrimaryKey" + primaryKey);
        // Record values are unboxed directly as int, so they must be stored boxed as int, unlike
        // the long-boxed server gifts.
        var item = instance.GetLocalGift(primaryKey);
        pointID = (int)item["pointID"];
        giftItemID = (int)item["giftItemID"];
        count = (int)item["count"];
        // reason stays 3 when the record's value under that key is null.
        reason = 3; //default
        if (item ["reason"] != null) {
            reason =(int) item["reason"];
        }

        //ギフトの中身
        var itemName = string.Empty;
        // pointID is checked first: 1 and 2 use fixed names whatever giftItemID is. Any other
        // point ID is named by giftItemID, and an unknown one leaves the name empty, so a count of
        // 5 shows as " x 5".
        if(pointID == 1){
	        itemName = "ダイヤ";
        }else if(pointID == 2){
	        itemName = "シナリオガチャチケット";
        }else{
	        switch(giftItemID) {
	            case (int)LocalGiftItemID.HPRecovery:
	                itemName = "エナジーバー";
	                break;
	            case (int)LocalGiftItemID.HintGlass:
	                itemName = "ヒントメガネ";
	                break;
	            case (int)LocalGiftItemID.Coin:
	                itemName = "コイン";
	                break;
	            case (int)LocalGiftItemID.KeyItemGreen:
	                itemName = "キミドリの鍵";
	                break;
	            case (int)LocalGiftItemID.KeyItemOrange:
	                itemName = "ダイダイの鍵";
	                break;
	            case (int)LocalGiftItemID.KeyItemBlue:
	                itemName = "ミズイロの鍵";
	                break;
	            case (int)LocalGiftItemID.KeyItemRed:
	                itemName = "モモイロの鍵";
	                break;
	            case (int)LocalGiftItemID.Fever:
	                itemName = "マネキネコ";
	                break;
	            default:
	                break;
	        }
        }
        
		
		// Unlike GiftListParts, the count has no group separators, so 1500 shows as 1500.
		_txtTitle.text = string.Format ("{0} x {1}", itemName, count);
		
		// ローカルギフトには期限がない
        _txtLimit.text = "なし";

        // The reason label shows the record's title string, not the numeric reason.
        _txtReason.text = (string)item["title"];

        var sa = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/Item");
        _imgItem.sprite = GameManager.Instance.GetLocalGiftItemSprite(pointID,  giftItemID, sa);
        _imgItem.SetNativeSize();
        // The scale follows SetNativeSize, so the icon ends at 55% of native size.
        _imgItem.transform.localScale = new Vector3(0.55f,0.55f);

        _btnReceive.onClick.AddListener(() =>
        {
            // Disabled at the tap and re-enabled after the delayed check, so taps in that 0.1
            // seconds are ignored.
            _btnReceive.interactable = false; //連打受付停止
            DOVirtual.DelayedCall(0.1f, () =>
            {
                // The check runs after the delay, so it sees the connection state 0.1 seconds
                // after the tap.
                if (CallerelManager.Instance.CanPointRequest() && !CallerelManager.Instance._isConnecting) {
                    AudioManager.Instance.PlaySE("sounds/ses/button00");
                    Debug.Log("ギフトID" + giftID);
                    // Passing the primary key lets GameManager find the same record this row was
                    // built from.
                    GameManager.Instance.ReceiveLocalGiftRequest(primaryKey,true);
                } else {
                    GameObject dialog = CommonDialogCreator.CreateDialog ("CallerelConnectingError", 0);
                    Instantiate (dialog, Common.GetActiveSceneCanvas().transform);
                }
                _btnReceive.interactable = true;
            });
        });
    }
}
