/*
 * Shows the icon and count for one received gift item. Init stores the values on the prefab before
 * it is instantiated, and Start turns them into a sprite from the Item atlas and a count such as
 * ×1,200.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class GiftReceivedItemParts : MonoBehaviour {
	private GameManager gameManager;
	[SerializeField] private Image _image;
	[SerializeField] private Text _txtCount;
	//Gudmから受け取ったギフト情報
	public int pointID;
	public int localGiftItemNo;
	public int count;

	public void Init(int pointID, int localGiftItemNo, int count){
		
		this.pointID = pointID;
		this.localGiftItemNo = localGiftItemNo;
		this.count = count;
	}
	private void Start() {
		_txtCount.text = "×"+count.ToString("#,0");
		SpriteAtlas sa = FileManager.Instance.GetSpriteAtlas ("SpriteAtlas/Item");
		_image.sprite = GameManager.Instance.GetLocalGiftItemSprite(pointID,  localGiftItemNo, sa);
		_image.SetNativeSize();
	}
}
