/*
 * Switches a diary panel between a level-talk list and a group-talk list, each in its own
 * ScrollRect, and builds list entries from prefabs into the matching list. Start wires the two tab
 * buttons once; the isLv flag they share decides which click does anything, and both tabs scale
 * the same switch image on hover.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;

public class Diary : MonoBehaviour
{
	[SerializeField]
	public GameObject content;
	[SerializeField]
	public CanvasGroup canvasGroup;
	[SerializeField]
	private bool isLv;     // 現在表示してるのがレベル会話(false)だとグループ会話
	[SerializeField]
	private int badgeCount;
	[SerializeField]
	private Button BtnLv;
	[SerializeField]
	private Button BtnGroup;
	[SerializeField]
	private Sprite SpriteLv;
	[SerializeField]
	private Sprite SpriteGroup;
	[SerializeField]
	private Image ImageSwitch;
	[SerializeField]
	private ScrollRect ScrollLv;
	[SerializeField]
	private ScrollRect ScrollGroup;

	public Button debugLv;
	public Button debugTalk;
	public Button BtnClose;

	private void Start()
	{
		// Each tab reacts only when its list is not already shown: BtnLv passes while isLv is
		// false and BtnGroup while it is true, so a repeat click plays no sound and changes
		// nothing. Start sets no starting view, so isLv and the active lists come from the
		// serialized setup.
		BtnLv
			.OnClickAsObservable()
			.TakeUntilDestroy(gameObject)
			.Where(_ => !isLv)
			.Subscribe(_ => LvTalkDiary());
		BtnGroup
			.OnClickAsObservable()
			.TakeUntilDestroy(gameObject)
			.Where(_ => isLv)
			.Subscribe(_ => GroupTalkDiary());
		// Both tabs drive the single ImageSwitch, enlarging it to 1.1 on enter and restoring 1 on
		// exit.
		BtnLv
			.OnPointerEnterAsObservable()
			.TakeUntilDestroy(gameObject)
			.Subscribe(_ => ImageSwitch.transform.SetLocalScaleXY(1.1f));
		BtnLv
			.OnPointerExitAsObservable()
			.TakeUntilDestroy(gameObject)
			.Subscribe(_ => ImageSwitch.transform.SetLocalScaleXY(1f));
		BtnGroup
			.OnPointerEnterAsObservable()
			.TakeUntilDestroy(gameObject)
			.Subscribe(_ => ImageSwitch.transform.SetLocalScaleXY(1.1f));
		BtnGroup
			.OnPointerExitAsObservable()
			.TakeUntilDestroy(gameObject)
			.Subscribe(_ => ImageSwitch.transform.SetLocalScaleXY(1f));
		BtnClose.SetScaleAnimation(gameObject);
	}

	public DiaryTalkListParts CreateLvTalkListParts()
	{
		// The prefab is loaded on every call and the copy is parented under the level list's
		// content, so it appears only in that list.
		var resouce = Resources.Load<DiaryTalkListParts>("Prefabs/PartTime/LvTalkListFrame");
		return Instantiate(resouce, ScrollLv.content);
	}

	public DiaryTalkListParts CreateGroupTalkListParts()
	{
		var resouce = Resources.Load<DiaryTalkListParts>("Prefabs/PartTime/GroupTalkListFrame");
		return Instantiate(resouce, ScrollGroup.content);
	}

	private void LvTalkDiary()
	{
		AudioManager.Instance.PlaySE("sounds/ses/button00");
		isLv = true;
		ScrollLv.gameObject.SetActive(true);
		ScrollGroup.gameObject.SetActive(false);
		ImageSwitch.sprite = SpriteLv;
	}

	private void GroupTalkDiary()
	{
		AudioManager.Instance.PlaySE("sounds/ses/button00");
		isLv = false;
		ScrollLv.gameObject.SetActive(false);
		ScrollGroup.gameObject.SetActive(true);
		ImageSwitch.sprite = SpriteGroup;
	}
}
