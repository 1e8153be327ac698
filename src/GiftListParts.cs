/*
 * A row for one server gift. Start looks the gift up by the ID from Init, shows its deadline,
 * name, item title and icon, and wires a button that asks CallerelManager to receive this one
 * gift.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class GiftListParts : MonoBehaviour
{
	[SerializeField] private Button _btnReceive;
	[SerializeField] private Text _txtTitle;
	[SerializeField] private Text _txtReason;
	[SerializeField] private Text _txtLimit;
	[SerializeField] private Text _txtItem;
	[SerializeField] private Image _imgItem;
	public int giftID;

	/// <summary>
	/// Called on the prefab before instantiation, so the copy already holds the ID when Start runs.
	/// </summary>
	public void Init(int giftID)
    {
	    this.giftID = giftID;
    }


	private void Start()
    {
		var gift = CallerelManager.Instance.GetGiftInfo(giftID);
		_txtLimit.text = (string)gift["end_datetime"];
		_txtReason.text = (string)gift["name"];
		_txtItem.gameObject.SetActive(false);

        //ギフトの中身
        var itemName = string.Empty;
		var pointID = 0;
		var giftItemID = 0;
		var giftCount = 0;

		IList contents = (IList)gift["GiftContent"];
		// Each entry overwrites the same locals, so only the last entry is shown; for contents A
		// x2 then B x5 the title reads "B x 5".
		foreach (IDictionary content in contents) {
			itemName = (string)content["item_name"];
			pointID = (int)(long)content["point_id"];
			giftItemID = (int)(long)content["gift_item_id"];
			 giftCount = (int)(long)content["count"];
		}
		var message = "";
		if (giftCount >1) {
			// The #,0 format adds group separators, so 1500 shows as 1,500.
			message =string.Format ("{0} x {1:#,0}", itemName, giftCount);

		} else {
			message = string.Format ("{0} x {1:#,0}", itemName, giftCount);
		}


		_txtTitle.text = message;
		
		var sa = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/Item");
		_imgItem.sprite = GameManager.Instance.GetLocalGiftItemSprite (pointID,  giftItemID, sa);
		_imgItem.SetNativeSize();
		// The scale is applied after SetNativeSize, so the icon ends at 55% of the sprite's native
		// size.
		_imgItem.transform.localScale = new Vector3(0.55f,0.55f);

		_btnReceive.onClick.AddListener(() =>
        {
            _btnReceive.interactable = false; //連打受付停止
			// The gift is received only when a point request is allowed and no connection is
			// running; otherwise an error dialog is added to the active canvas.
			if (CallerelManager.Instance.CanPointRequest() && !CallerelManager.Instance._isConnecting)
            {
	            AudioManager.Instance.PlaySE("sounds/ses/button00");
				Debug.Log("ギフトID" + giftID);
				CallerelManager.Instance.ReceiveGift(()=>{},true, false, giftID);
			}
			else
			{
				GameObject dialog = CommonDialogCreator.CreateDialog ("CallerelConnectingError", 0);
				Instantiate (dialog, Common.GetActiveSceneCanvas().transform);
			}

            // Whichever path ran, the button comes back 0.1 seconds after the tap.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                _btnReceive.interactable = true;
            });
        });
	}
}
