/*
 * Shows one character's profile: name, romaji and its first letter, voice credit, portrait, name
 * sash, description, age, birthday, height and hobby. Init stores the character ID on the prefab
 * before it is instantiated. Awake then reads the character from GameManager, fills the UI, wires
 * Retry, Share and Close and starts the slide-in. Retry closes this dialog and opens a reset
 * dialog for the character, Share starts the share coroutine, and Close destroys the dialog.
 */
using System;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class ProfileSingleDialog : MonoBehaviour
{
	[SerializeField]
	SpriteAtlas _spriteAtlasCharacterDialog;

	[SerializeField]
	Image _imgNames;

	public int characterID;
	GameManager gameManager;

	[SerializeField]
	Image ImageCharacter;

	[SerializeField]
	Button ButtonRetry;

	[SerializeField]
	Button ButtonShare;

	[SerializeField]
	Text TextDescription;

	[SerializeField]
	Text TextAgeVal;

	[SerializeField]
	Text TextBirthdayVal;

	[SerializeField]
	Text TextHeightVal;

	[SerializeField]
	Text TextHobbyVal;

	[SerializeField]
	Text TextKana;

	[SerializeField]
	Text TextKanaFirst;

	[SerializeField]
	Text TextName;

	[SerializeField]
	Text TextCV;

	[SerializeField]
	Button ButtonClose;

	[SerializeField]
	private RectTransform _rtDialog;

	public void Init(int characterID)
	{
		Debug.Log("ProfileSingleDialog Init");

		this.characterID = characterID;
	}

	private void CloseProfileDialog()
	{
		Destroy(gameObject);
	}

	// Use this for initialization
	void Awake()
	{
		gameManager = GameManager.Instance;

		NotificationCenter.DefaultCenter.AddObserver(this, "CloseProfileDialog");

		var characterJson = gameManager.GetCharacter(characterID);

		TextName.text = characterJson["Name"];
		if(characterID == 1)
		{
			TextName.text = SaveData.GetString("username_last_name", string.Empty) + " " + (string)characterJson["Name"];
		}

		TextKana.text = characterJson["Romaji"];
		// The first letter of the romaji fills its own text, so the "Romaji" value must not be
		// empty.
		TextKanaFirst.text = TextKana.text[0].ToString();
		TextCV.text = "CV:" + (string)characterJson["CharacterVoice"];

		var spPath = string.Format("prof_dialog_chara{0:00}.png", characterID);
		ImageCharacter.sprite = FileManager.Instance.GetSpriteFromFile("CharacterDialogs/" + spPath);
		ImageCharacter.SetNativeSize();
		Vector3 portraitPos;
		// Character IDs 1 to 7 each have their own portrait X offset, and any other ID uses -360;
		// Y is always -320, so character 4 sits at (-420, -320).
		switch(characterID)
		{
			case 1:
				portraitPos = new Vector3(-360, -320);
				break;
			case 2:
				portraitPos = new Vector3(-340, -320);
				break;
			case 3:
				portraitPos = new Vector3(-370, -320);
				break;
			case 4:
				portraitPos = new Vector3(-420, -320);
				break;
			case 5:
				portraitPos = new Vector3(-380, -320);
				break;
			case 6:
				portraitPos = new Vector3(-420, -320);
				break;
			case 7:
				portraitPos = new Vector3(-340, -320);
				break;
			default:
				portraitPos = new Vector3(-360, -320);
				break;
		}
		ImageCharacter.rectTransform.localPosition = portraitPos;

		// The sash name is padded to two digits and has no extension because it is looked up in
		// the sprite atlas; character 5 gives "prof_sash_05".
		var spPath2 = string.Format("prof_sash_{0:00}", characterID);
		Debug.Log("名前sashパス" + spPath2);
		_imgNames.sprite = _spriteAtlasCharacterDialog.GetSprite(spPath2);
		// Opaque white shows the sash sprite in its own colors.
		_imgNames.color = new Color(1, 1, 1);

		TextDescription.text = characterJson["Profile"];
		TextAgeVal.text = characterJson["Age"];
		TextBirthdayVal.text = characterJson["Birthday"];
		TextHeightVal.text = characterJson["Height"];
		TextHobbyVal.text = characterJson["Hobby"];

		ButtonRetry.onClick.RemoveAllListeners();
		ButtonRetry.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");

			// The reset dialog is created inside the close action; endAnimation runs that action
			// first and then destroys this dialog.
			endAnimation(()=>
			{
				Debug.Log("リセットシングル:" + characterID);

				Canvas c = Common.GetActiveSceneCanvas();
				// The character ID goes in the second argument, with 0 in the group position.
				GameObject go = ResetDialogCreator.CreateDialog(0, characterID);
				Instantiate(go, c.transform);
			});
		});

		ButtonShare.onClick.RemoveAllListeners();
		ButtonShare.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");

			Debug.Log("シェアシングル:" + characterID);

			var subPath = string.Format("/share_chara{0:00}.png", characterID);
			// Character IDs start at 1 here: character 2 uses entry 1 of SHARE_SINGLE_TEXT and
			// "/share_chara02.png" under the streaming assets path.
			StartCoroutine(GameManager.Instance.Share(Const.SHARE_SINGLE_TEXT[characterID - 1], "https://play.google.com/store/apps/details?id=jp.example.sim.app", Application.streamingAssetsPath + subPath));
		});

		ButtonClose.onClick.RemoveAllListeners();
		ButtonClose.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");

			endAnimation();
		});

		startAnimation();
	}

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Fades the mask to gray 72/255 over 0.25 seconds and moves the dialog from minus half the
	/// canvas height to world Y 0.
	/// </summary>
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
	/// ダイアログを閉じる
	/// </summary>
	/// <param name="finishAction">Finish action.</param>
	private void endAnimation(System.Action finishAction = null)
	{
		// There is no fade here: the action runs at once, and the object is destroyed after it.
		if(null != finishAction)
		{
			finishAction();
		}

		Destroy(this.gameObject);
	}
}
