/*
 * Shows the profile of a two-character group: the group's description, each character's name,
 * romaji and voice credit, and both portraits. Init stores the group ID on the prefab, and Awake,
 * which runs at instantiation, looks up the group and its two characters in GameManager and fills
 * the UI. Retry opens a reset dialog on top of this one, Share starts the share coroutine, and
 * Close destroys the dialog. The dialog also registers for the "CloseProfileDialog" notification.
 */
using DG.Tweening;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ProfileGroupDialog : MonoBehaviour
{
	public int groupID;
	GameManager gameManager;

	[SerializeField]
	Image ImageLeftCharacter;

	[SerializeField]
	Image ImageRightCharacter;

	[SerializeField]
	Button ButtonRetry;

	[SerializeField]
	Button ButtonShare;

	[SerializeField]
	Text TextDescription;

	[SerializeField]
	Text TextLeftKana;

	[SerializeField]
	Text TextLeftName;

	[SerializeField]
	Text TextLeftCV;

	[SerializeField]
	Text TextRightKana;

	[SerializeField]
	Text TextRightName;

	[SerializeField]
	Text TextRightCV;

	[SerializeField]
	Button ButtonClose;

	[SerializeField] private RectTransform _rtDialog;
	
	public void Init(int groupID)
	{
		Debug.Log("ProfileGroupDialog Init");

		this.groupID = groupID;
	}

	private void CloseProfileDialog()
	{
		Destroy(gameObject);
	}

	// Use this for initialization
	void Awake()
	{
		gameManager = GameManager.Instance;

		// Registers under the same name as the private method that destroys this dialog.
		NotificationCenter.DefaultCenter.AddObserver(this, "CloseProfileDialog");

		var jGroup = gameManager.GetGroup(groupID);
		// The group's "character1" and "character2" fields hold character IDs; the first fills the
		// left side and the second fills the right side.
		JSONNode jCharacter1 = gameManager.GetCharacter((int)jGroup["character1"]);
		JSONNode jCharacter2 = gameManager.GetCharacter((int)jGroup["character2"]);


		TextDescription.text = jGroup["Profile"];

		TextLeftName.text = jCharacter1["Name"];
		// For character 1, the saved "username_last_name" is placed before the name, separated by
		// a space.
		if((int)jCharacter1["ID"] == 1)
		{
			TextLeftName.text = SaveData.GetString("username_last_name", string.Empty) + " " + (string)jCharacter1["Name"];
		}
		TextLeftKana.text = jCharacter1["Romaji"];
		TextLeftCV.text = "CV:" + (string)jCharacter1["CharacterVoice"];
		TextRightName.text = jCharacter2["Name"];
		TextRightKana.text = jCharacter2["Romaji"];
		TextRightCV.text = "CV:" + (string)jCharacter2["CharacterVoice"];

		// IDs are padded to two digits, so character 7 loads
		// "CharacterDialogs/prof_dialog_chara07.png".
		var spPath = string.Format("prof_dialog_chara{0:00}.png", (int)jGroup["character1"]);
		var spLeft = FileManager.Instance.GetSpriteFromFile("CharacterDialogs/" + spPath);

		ImageLeftCharacter.sprite = spLeft;
		ImageLeftCharacter.SetNativeSize();

		spPath = string.Format("prof_dialog_chara{0:00}.png", (int)jGroup["character2"]);
		var spRight = FileManager.Instance.GetSpriteFromFile("CharacterDialogs/" + spPath);

		ImageRightCharacter.sprite = spRight;
		ImageRightCharacter.SetNativeSize();

		// Listeners added at runtime are cleared before new ones are added, so handlers do not
		// stack on these buttons.
		ButtonRetry.onClick.RemoveAllListeners();
		ButtonRetry.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");

			Debug.Log("リセットグループ:" + groupID);

			Canvas c = Common.GetActiveSceneCanvas();
			// Passes the group ID with 0 as the second argument, the reverse of the
			// single-character profile. The reset dialog is added to the active canvas while this
			// dialog stays open.
			GameObject go = ResetDialogCreator.CreateDialog(groupID, 0);
			Instantiate(go, c.transform);
		});

		ButtonShare.onClick.RemoveAllListeners();
		ButtonShare.onClick.AddListener(() =>
		{
			OnShareClick();
		});

		ButtonClose.onClick.RemoveAllListeners();
		ButtonClose.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");

			endAnimation();
		});
		startAnimation();
	}

	void OnShareClick()
	{
		AudioManager.Instance.PlaySE("sounds/ses/button00");

		var subPath = string.Format("/share_group{0:00}.png", groupID);
		// Group IDs start at 1 here: group 3 uses entry 2 of SHARE_GROUP_TEXT and the image
		// "/share_group03.png" under the streaming assets path.
		StartCoroutine(GameManager.Instance.Share(Const.SHARE_GROUP_TEXT[groupID - 1], "https://play.google.com/store/apps/details?id=jp.example.sim.app", Application.streamingAssetsPath + subPath));
	}

	// Use this for initialization
	void Start()
	{
	}

	private void startAnimation()
	{
		var gray = 72f / 255f;
		var duration = 0.25f;

		// Fadeイン
		var _imgMask = GetComponent<Image>();
		_imgMask.DOColor(new Color(gray, gray, gray, 1), duration);

		// モーダルレイヤーの初期位置
		var _rtDialog_HideY = -Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2;
		_rtDialog.SetLocalPositionY(_rtDialog_HideY);
		// モーダルレイヤーのアニメーション
		_rtDialog.DOMoveY(0, duration).
			SetEase(Ease.OutCirc);
	}

	/// <summary>
	/// Destroys the dialog at once, with no fade.
	/// </summary>
	private void endAnimation()
    {	
        Destroy(this.gameObject);
	}
}
