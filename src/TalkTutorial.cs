/*
 * Shows tutorial guide hand images when two named notifications registered in Start arrive. The
 * group hand appears on help-dialog close only when the finished-group-tutorial value is exactly
 * 1; the item-description hand appears on every notification.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TalkTutorial : MonoBehaviour
{
	//グループトークチュートリアル案内画像
	[SerializeField] private Image imgGroupTutorialHand;
	//アイテム使用チュートリアル案内画像
	[SerializeField] private Image imgSingleTutorialHand;
	//アイテム図鑑チュートリアル案内画像
	[SerializeField] private Image imgHintTutorialHand;

	// Use this for initialization
	void Start ()
	{
		//通知登録
		NotificationCenter.DefaultCenter.AddObserver(this, "GroupTutorialTalkHelpDialogClose");
		NotificationCenter.DefaultCenter.AddObserver(this, "TutorialHintItemDescription");
	}
	
	//グループトークチュートリアルヘルプ終了
	void GroupTutorialTalkHelpDialogClose ()
	{
		// Any value other than 1, including 0, leaves the hand's active state untouched.
		if (GameManager.Instance.GetFinishedGroupTutorial () == 1) {
			imgGroupTutorialHand.gameObject.SetActive (true);
		}
	}

	//アイテム図鑑
	void TutorialHintItemDescription ()
	{
			imgHintTutorialHand.gameObject.SetActive (true);
	}
}
