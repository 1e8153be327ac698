/*
 * Builds one character's album page, where each story button is enabled, greyed out or covered by
 * a paid lock according to saved progress. Start calls SetState, which reads the character record,
 * scenario-read flags, ending routes, gacha ownership and a gacha product JSON list, then sets
 * every button's state and "new" badge. Awake wires each button to open a read-again dialog for a
 * fixed scenario and part. Mini-story buttons use the part numbers that SetState stores in
 * miniStory1-3. Init must set characterID before Start runs. A lock overlay from createLockIcon
 * leads through createUnlockDialog, which spends coins, saves a per-event flag and removes the
 * overlay; GameManager's _isScenarioTest skips all of this gating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using SimpleJSON;

public class AlbumStorySingleParts : MonoBehaviour {

	/// <summary>
	/// Cached from GameManager.Instance in Awake, so SetState and every dialog helper only work
	/// after Awake has run.
	/// </summary>
	GameManager gameManager;
	[SerializeField]
	UnityEngine.U2D.SpriteAtlas _atlasAlbum;
	[SerializeField]
	UnityEngine.U2D.SpriteAtlas _atlasGachaFullVoice;
	/// <summary>
	/// Whatever the inspector assigns here is replaced in Awake by the Shop atlas, and
	/// createLockIcon takes the coin sprite from it.
	/// </summary>
	[SerializeField]
	UnityEngine.U2D.SpriteAtlas _atlasItem;
	[SerializeField]
	Image _imgCharacter;
	[SerializeField]
	Text _txtName;
	[SerializeField]
	Text _txtRomaji;

	[SerializeField]
	Transform mainButtons;
	[SerializeField]
	Button _btnEvent1;
	[SerializeField]
	Button _btnEvent2;
	[SerializeField]
	Button _btnNormalEnd;
	[SerializeField]
	Button _btnHappyEnd;

	[SerializeField]
	Transform gachaButtons;
	[SerializeField]
	Button _btnMiniStory1;
	[SerializeField]
	Button _btnMiniStory2;
	[SerializeField]
	Button _btnMiniStory3;
	[SerializeField]
	Button _btnGacharaFullVoice;

	[SerializeField]
	ScenarioCharacterParts _characters;
	/// <summary>
	/// The click handlers and getEventOpenAction read this when they run, not when they are
	/// registered, so a value set by Init after Awake still applies.
	/// </summary>
	public int characterID;

	/// <summary>
	/// Zero-based "gacha01" part numbers, each the product ID minus 1, written by SetState and read
	/// by the mini-story click handlers.
	/// </summary>
	public int miniStory1;
	public int miniStory2;
	public int miniStory3;

	public void Init(int characterID) {
		this.characterID = characterID;
	}

	public void SetState(int targetCharacterID) {
		// The returned record is indexed by "Name" and "Romaji" below.
		var data = gameManager.GetCharacter(targetCharacterID);

		_txtName.text = data["Name"];
		if (targetCharacterID == 1) {
			// For character 1 the label is the saved last name, a space, then the record's Name;
			// with no saved name the text starts with a space.
			_txtName.text = SaveData.GetString("username_last_name", string.Empty) + " " + data["Name"];
		}
		_txtRomaji.text = data["Romaji"];
		
		Debug.Log("Single SetState" + targetCharacterID);
		string characterName = getCharacterName(targetCharacterID);

		// イベントシナリオ1
		if (gameManager.IsReadScenario(string.Format ("chara{0:00}", targetCharacterID), 0) || gameManager._isScenarioTest) {
			_btnEvent1.interactable = true;
			_btnEvent1.transform.Find("imgDisable").gameObject.SetActive(false);

			string unlockKey = "singleEvent_" + targetCharacterID + "_" + 0;
			string eventName = characterName + " Event1";
			string buttonName = "Event\n1";

			// Event 1 costs 500 coins. The overlay is only created while the unlock flag for this
			// key is unset.
			createLockIcon(_btnEvent1.transform, unlockKey, 500, eventName, buttonName, "Event1");
		}
		else{
			_btnEvent1.interactable = false;
			_btnEvent1.transform.Find("imgDisable").gameObject.SetActive(true);
		}

		// イベントシナリオ2
		if (gameManager.IsReadScenario(string.Format ("chara{0:00}", targetCharacterID), 1) || gameManager._isScenarioTest) {
			_btnEvent2.interactable = true;
			_btnEvent2.transform.Find ("imgDisable").gameObject.SetActive (false);

			string unlockKey = "singleEvent_" + targetCharacterID + "_" + 1;
			string eventName = characterName + " Event2";
			string buttonName = "Event\n2";

			createLockIcon(_btnEvent2.transform, unlockKey, 1000, eventName, buttonName, "Event2");
		}
		else{
			_btnEvent2.interactable = false;
			_btnEvent2.transform.Find ("imgDisable").gameObject.SetActive (true);
		}

		// ノーマルエンド
		if (gameManager.IsSingleCharacterEndingRoot(targetCharacterID, (int)SingleLimeEnding.NormalEnd) || gameManager._isScenarioTest)
		{
			_btnNormalEnd.interactable = true;
			_btnNormalEnd.transform.Find ("imgDisable").gameObject.SetActive (false);

			// createUnlockDialog saves exactly this key, so editing the string would make earlier
			// purchases look unbought. Normal End uses suffix 3 and Happy End suffix 2, both with
			// the NormalEnd prefix.
			string unlockKey = "singleEvent_NormalEnd_" + targetCharacterID + "_" + 3;
			string eventName = characterName + " Normal End";
			string buttonName = "Normal\nEnd";

			createLockIcon(_btnNormalEnd.transform, unlockKey, 1500, eventName, buttonName, "NormalEnd");
		}
		else
		{
			_btnNormalEnd.interactable = false;
			_btnNormalEnd.transform.Find ("imgDisable").gameObject.SetActive (true);
		}

		// ハッピーエンド
		if (gameManager.IsSingleCharacterEndingRoot(targetCharacterID, (int)SingleLimeEnding.HappyEnd) || gameManager._isScenarioTest)
		{
			_btnHappyEnd.interactable = true;
			_btnHappyEnd.transform.Find ("imgDisable").gameObject.SetActive (false);

			string unlockKey = "singleEvent_NormalEnd_" + targetCharacterID + "_" + 2;
			string eventName = characterName + " Happy End";
			string buttonName = "Happy\nEnd";

			createLockIcon(_btnHappyEnd.transform, unlockKey, 2500, eventName, buttonName, "HappyEnd");
		}
		else
		{
			_btnHappyEnd.interactable = false;
			_btnHappyEnd.transform.Find ("imgDisable").gameObject.SetActive (true);
		}
		// Picks the full-voice button art by two-digit ID, for example "gacha_win03" for character
		// 3.
		_btnGacharaFullVoice.image.sprite = _atlasGachaFullVoice.GetSprite(string.Format("gacha_win{0:00}", targetCharacterID));

		Image imgBatch = _btnGacharaFullVoice.transform.Find ("imgBatch").GetComponent<Image>();
		Image imgLock = _btnGacharaFullVoice.transform.Find ("imgLock").GetComponent<Image>();

		// 召喚獲得時
		if (gameManager.HaveGacha(targetCharacterID, 1) || gameManager._isScenarioTest)
		{
			_btnGacharaFullVoice.interactable = true;
			imgLock.gameObject.SetActive (false);

			// The badge stays visible until "gacha01" part characterID - 1 has been read;
			// character 3 checks part 2, the same part its click handler opens.
			if (gameManager.IsReadScenario ("gacha01", targetCharacterID - 1))
						imgBatch.gameObject.SetActive (false);
				else
						imgBatch.gameObject.SetActive (true);
		}
		else{
			_btnGacharaFullVoice.interactable = false;
			imgBatch.gameObject.SetActive (false);
			imgLock.gameObject.SetActive (true);
		}
		
		// Resizes the button to the sprite that was just swapped in.
		_btnGacharaFullVoice.GetComponent<Image>().SetNativeSize();

		// mini story
		TextAsset gachaListAsset = Instantiate(Resources.Load("infos/GachaProductList")) as TextAsset;
		JSONNode m_json = JSONNode.Parse(gachaListAsset.text);

		JSONNode gachaDatas = m_json["Dia_Gacha"];
		for (int i = 0; i < gachaDatas.Count; i++)
		{
			JSONNode gachaData = gachaDatas[i];
			JSONNode gachaInfo = gachaData["Info"];
			// Entries that have no CharacterID are skipped entirely.
			if ( gachaInfo["CharacterID"] != null)
			{
				int miniStoryID = gachaInfo["ID"].AsInt;
				string type = gachaInfo["Type"];
				string subtype = gachaInfo["SubType"];
				int miniStoryNo = gachaInfo["MiniStoryNo"].AsInt;
				int gachaCharacterID = gachaInfo["CharacterID"].AsInt;

				if (gachaCharacterID == targetCharacterID)
				{
					Button buttonMiniStory = null;
					// MiniStoryNo 1 and 2 pick their own buttons, and any other value falls to the
					// third. If several entries share a number, the last one in the list decides
					// that button's state.
					switch (miniStoryNo)
					{
						case 1:
							buttonMiniStory = _btnMiniStory1;
							// An entry with ID 12 stores part 11, the same part the read check
							// below uses for its badge.
							miniStory1 = miniStoryID - 1;
							break;
						case 2:
							buttonMiniStory = _btnMiniStory2;
							miniStory2 = miniStoryID - 1;
							break;
						default:
							buttonMiniStory = _btnMiniStory3;
							miniStory3 = miniStoryID - 1;
							break;
					}

					// Ownership is checked by product ID and the entry's Type string.
					bool isShowMiniStoryButton = gameManager.HaveDiaGacha(miniStoryID, 1, type);
					Image imgBatchMini = buttonMiniStory.transform.Find ("imgBatch").GetComponent<Image>();

					if (isShowMiniStoryButton || gameManager._isScenarioTest)
					{
						buttonMiniStory.interactable = true;
						buttonMiniStory.transform.Find ("imgDisable").gameObject.SetActive (false);

			            if (gameManager.IsReadScenario ("gacha01", miniStoryID - 1))
			                imgBatchMini.gameObject.SetActive (false);
			            else
			                imgBatchMini.gameObject.SetActive (true);
					}
					else
					{
						buttonMiniStory.interactable = false;
						buttonMiniStory.transform.Find ("imgDisable").gameObject.SetActive (true);
						imgBatchMini.gameObject.SetActive (false);
					}
				}
			}
		}
	}

	void Awake()
	{
		gameManager = GameManager.Instance;
		// Every handler plays the button sound, asks ScenarioDialogCreator for a dialog object and
		// instantiates it under the active scene canvas.
		_btnEvent1.onClick.AddListener (delegate {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			string scenario = string.Format ("chara{0:00}", characterID);
			int part = 0;
			var nCanvas = Common.GetActiveSceneCanvas ();
			GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, characterID, 0, 1, 1);
			Instantiate (obj, nCanvas.transform);
		});
		_btnEvent2.onClick.AddListener (delegate {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			string scenario = string.Format ("chara{0:00}", characterID);
			int part = 1;
			var nCanvas = Common.GetActiveSceneCanvas ();
			GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, characterID, 0, 1, 1);
			Instantiate (obj, nCanvas.transform);
		});
		
		_btnNormalEnd.onClick.AddListener (delegate {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			string scenario = string.Format ("chara{0:00}", characterID);
			int part = 2;
			var nCanvas = Common.GetActiveSceneCanvas ();
			GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, characterID, 0, 1, 1);
			Instantiate (obj, nCanvas.transform);
		});
		
		// Happy End opens part 3, except for character 5, which first shows a colour-choice
		// dialog.
		_btnHappyEnd.onClick.AddListener (delegate {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			string scenario = string.Format ("chara{0:00}", characterID);
			int part = 3;
			var nCanvas = Common.GetActiveSceneCanvas ();
			// HappyEnd
			if(characterID == 5)
			{
				int charaID = 5;
				Dictionary<string, Action> dictAction = new Dictionary<string, Action>();
				// Each colour opens part 3 of "chara05" with its own variant: Normal 3, Gold 2,
				// Black 1. These match the numbers passed to IsReadNanishiHairColorScenario for
				// the same key below.
				dictAction.Add ("Normal", () => {
					var dlgObj = ScenarioDialogCreator.CreateNanishiDialog("chara05", 3, charaID, 0, 3);
					dlgObj.transform.SetParent(nCanvas.transform, false);
				}); 
				dictAction.Add ("Gold", () => {
					var dlgObj = ScenarioDialogCreator.CreateNanishiDialog("chara05", 3, charaID, 0, 2);
					dlgObj.transform.SetParent(nCanvas.transform, false);
				}); 
				dictAction.Add ("Black", () => {
					var dlgObj = ScenarioDialogCreator.CreateNanishiDialog("chara05", 3, charaID, 0, 1);
					dlgObj.transform.SetParent(nCanvas.transform, false);
				});
				
				// 読み返しパラーメーター
				Dictionary<string, bool> dictNanishiMode = new Dictionary<string, bool>();
				// Each flag tells the colour dialog whether that variant has been read; scenario
				// test mode turns all three on.
				dictNanishiMode ["Black"] = gameManager.IsReadNanishiHairColorScenario (1);
				dictNanishiMode ["Gold"] = gameManager.IsReadNanishiHairColorScenario (2);
				dictNanishiMode ["Normal"] = gameManager.IsReadNanishiHairColorScenario (3);

				if (gameManager._isScenarioTest) {
					dictNanishiMode ["Black"] = true;
					dictNanishiMode ["Gold"] = true;
					dictNanishiMode ["Normal"] = true;
				}
				NanishiColorDialogCreator.CreateDialog(dictAction, dictNanishiMode, nCanvas.transform);
			}
			else{
				GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, characterID, 0, 1, 1);
				Instantiate (obj, nCanvas.transform);
			}
		});
		_btnGacharaFullVoice.onClick.AddListener (delegate {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			Debug.Log("ButtonFullVoiceScenario onClick");
			// フルボイスシナリオ再生済
			_btnGacharaFullVoice.transform.Find ("imgBatch").GetComponent<Image>().gameObject.SetActive (false);

			string scenario = "gacha01";
			// Same part number that SetState checks for this button's badge.
			int part = characterID - 1;
			var nCanvas = Common.GetActiveSceneCanvas ();
			GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, characterID, 0, 1, 1);
			Instantiate (obj, nCanvas.transform);
		});

		// ミニストーリー
		int miniStoryORIGINID1 = 7 + ((characterID - 1) * 3) + 1;
		int miniStoryORIGINID2 = 7 + ((characterID - 1) * 3) + 2;
		int miniStoryORIGINID3 = 7 + ((characterID - 1) * 3) + 3;
		
		_btnMiniStory1.onClick.AddListener (delegate {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			_btnMiniStory1.transform.Find ("imgBatch").GetComponent<Image>().gameObject.SetActive (false);

			string scenario = "gacha01";
			// Read when clicked, so the part comes from the most recent SetState.
			int part = miniStory1;
			var nCanvas = Common.GetActiveSceneCanvas ();
			GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, characterID, 0, 1, 1);
			Instantiate (obj, nCanvas.transform);
		});

		_btnMiniStory2.onClick.AddListener (delegate {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			_btnMiniStory2.transform.Find ("imgBatch").GetComponent<Image>().gameObject.SetActive (false);

			string scenario = "gacha01";
			int part = miniStory2;
			var nCanvas = Common.GetActiveSceneCanvas ();
			GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, characterID, 0, 1, 1);
			Instantiate (obj, nCanvas.transform);
		});
		
		_btnMiniStory3.onClick.AddListener (delegate {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			_btnMiniStory3.transform.Find ("imgBatch").GetComponent<Image>().gameObject.SetActive (false);

			string scenario = "gacha01";
			int part = miniStory3;
			var nCanvas = Common.GetActiveSceneCanvas ();
			GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, characterID, 0, 0, 1);
			Instantiate (obj, nCanvas.transform);
		});

		// createLockIcon takes its coin sprite from this atlas, so this load must happen before
		// SetState.
		_atlasItem = Resources.Load<UnityEngine.U2D.SpriteAtlas> ("SpriteAtlas/Shop");
	}

	void Start()
	{
		// Sets the button states before the character is drawn.
		SetState (characterID);
		int emotion = 2; // 通常

		// Chooses the portrait expression per character; any ID outside 1-7, such as 8, gets 24.
		switch (characterID) {
			case (1):
				emotion = 3;		// 通常
			break;
			case (2):
				emotion = 5;		// むすっ
			break;
			case (3):
				emotion = 2;		// 照れ、笑顔
			break;
			case (4):
				emotion = 18;		// あきれ
			break;
			case (5):
				emotion = 2;		// 照れ、笑顔
			break;
			case (6):
				emotion = 11;		// てへっ
			break;
			case (7):
				emotion = 56;		// ニッコリ
			break;
			default:
				emotion = 24;		// 赤面
			break;
		}

		// 1フレーム後に行う
		Observable.Timer(TimeSpan.FromMilliseconds(1)).Subscribe (_ =>  {
			// キャラクター表示
			_characters._isBlink = false;
			_characters.SetCharacter(characterID, emotion, false, string.Empty, 0);
			// ulalaは座標が違ったり
			_characters.transform.DOScale(Vector3.one * 0.6f, 0);
			float offsetY = 0;
			// The 30-unit offset for character 8 is added to the current y rather than set as an
			// absolute value.
			if (characterID == 8) {offsetY = 30;}
			float initialPosY = _characters.transform.localPosition.y ;
			_characters.transform.localPosition = new Vector3( _characters.transform.localPosition.x, initialPosY + offsetY) ;
		});
	}

	// カギアイコンを生成し、クリックした際に、コイン数が足りていたらダイアログを出してカギを開け、そうでなければ、コインを入手するダイアログを出す。
	void createLockIcon(Transform trButtonObj, string unlockKey, int price, string eventName, string eventButtonText, string openEventName)
	{
		//　読み返し解放フラグ判定
		int isUnlockFlg = SaveData.GetInt (unlockKey, 0);
		// 未解放の場合のみ処理
		if (isUnlockFlg != 0 || gameManager._isScenarioTest) {
			return;
		}

		// 鍵ボタンに表示するのカギアイコン、コイン、値段を生成
		GameObject imgLockIconGo = new GameObject("imgLockIcon");
		imgLockIconGo.transform.SetParent(trButtonObj, false);
		Image imgLockIcon = imgLockIconGo.AddComponent<Image>();
		imgLockIcon.sprite = trButtonObj.GetComponent<Image>().sprite;
		imgLockIcon.SetNativeSize(); 
		imgLockIcon.color = new Color(0.7f, 0.7f, 0.7f, 0.7f);

		// コイン
		GameObject imgCoinGo = new GameObject("imgCoin");
		imgCoinGo.transform.SetParent(imgLockIconGo.transform, false);
		Image imgCoin = imgCoinGo.AddComponent<Image>();
		imgCoin.sprite = _atlasItem.GetSprite ("image_item04");
		imgCoin.rectTransform.pivot = new Vector2(0.5f, 0f);
		imgCoin.rectTransform.SetLocalScale (0.2f, 0.2f, 0.2f);
		// Offsets scale with overlay height: for a 120-unit overlay the coin moves up 10, the
		// price moves up 8, and the price box is 60 high.
		imgCoin.rectTransform.AddLocalPositionY (imgLockIcon.rectTransform.sizeDelta.y / 12f);

		// 値段
		GameObject txtPriceGo = new GameObject("txtPrice");
		txtPriceGo.transform.SetParent(imgLockIconGo.transform, false);
		Text txtPrice = txtPriceGo.AddComponent<Text>();
		txtPrice.font = Resources.Load<Font>("Fonts/hiragino_maru_go_stdn_w6");
		txtPrice.color = UnityEngine.Color.white;
		txtPrice.alignment = TextAnchor.MiddleCenter;
		txtPrice.fontSize = 20;
		txtPrice.text = price.ToString();
		txtPrice.rectTransform.pivot = new Vector2(0.5f, 1); 
		// サイズ微調整
		txtPrice.rectTransform.sizeDelta = new Vector2(imgLockIcon.rectTransform.sizeDelta.x, imgLockIcon.rectTransform.sizeDelta.y / 2);
		txtPrice.rectTransform.AddLocalPositionY (imgLockIcon.rectTransform.sizeDelta.y / 15f);


		// The ColorBlock starts with every field zero, so colorMultiplier must be set to 1.
		// fadeDuration stays 0, so tint changes are instant.
		Button btnLockIcon = imgLockIconGo.AddComponent<Button>();
		btnLockIcon.image = imgLockIcon;
		float black = 0;
		ColorBlock buttonColor = new ColorBlock ();
        buttonColor.normalColor = new Color (black, black, black, .7f);
        buttonColor.highlightedColor = new Color (black, black, black, .7f);
        buttonColor.pressedColor = new Color (black, black, black, .9f);
        buttonColor.disabledColor = new Color (black, black, black, .9f);
        buttonColor.colorMultiplier = 1.0f;
		btnLockIcon.colors = buttonColor;
		btnLockIcon.onClick.AddListener (delegate {
			// コインが足りているなら　「解放しますか？」ダイアログ表示
			var coinNum = gameManager.GetCoinCount();
			if(coinNum >= price)
			{
				createUnlockDialog(unlockKey, price, imgLockIcon.rectTransform, eventName, eventButtonText, openEventName);
			}
			// 足りていないなら　ダイアログ表示
			else
			{
				// ダイアログ生成
				Dictionary <string,string> dictString = new Dictionary<string, string> ();
				dictString.Add ("title", "読み返し解放しますか？");
				dictString.Add ("message", price.ToString() + "コイン消費して【" + eventName + "】を\nいつでも読み返しますか？");
				dictString.Add ("eventButtonText", eventButtonText);

				Dictionary <string, Action> dictAction = new Dictionary<string, Action> ();

				Dictionary <string, bool> dictBool = new Dictionary<string, bool> ();
				dictBool.Add ("DialogType", false);
				dictBool.Add ("EffectDrawMode", true);
				dictBool.Add ("CanOpenAlbum", false);

				createCustomDialog(dictString, dictAction, dictBool, imgLockIcon.rectTransform);
			}
		});
	}

	void createUnlockDialog(string unlockKey, int price, RectTransform rtLock, string eventName, string eventButtonText, string openEventName)
	{
		string tmpKey = "" + unlockKey;

		string confirmDialogMessage = price.ToString() + "コイン消費して【" + eventName + "】を\nいつでも読み返しますか？";

		// 「はい」というボタンのみのダイアログを予め生成しておき、「はい」が押されると、解放、解放OKダイアログを表示する
		Action rtnAction = () => {
			// 解放処理
			GameManager.Instance.MinusCoinCount(price);
			// 解放フラグ保存
			SaveData.SetInt (tmpKey, 1);
			SaveData.Save ();

			Dictionary <string,string> dictString = new Dictionary<string, string> ();
			dictString.Add ("title", "読み返し解放しました！");
			dictString.Add ("message", "【" + eventName + "】を\n今すぐ読み返しますか？");
			dictString.Add ("eventButtonText", eventButtonText);

			Dictionary <string, Action> dictAction = new Dictionary<string, Action> ();
			dictAction ["YesAction"] = () => {};
			// Lets the follow-up dialog open the unlocked scenario straight away, using the action
			// chosen by openEventName.
			dictAction ["EventOpenAction"] = () => {
				getEventOpenAction(openEventName).Invoke();
				Debug.Log("通りましたSingle");
			};

			Dictionary <string, bool> dictBool = new Dictionary<string, bool> ();
			dictBool.Add ("DialogType", false);
			dictBool.Add ("EffectDrawMode", false);
			dictBool.Add ("AlbumOpenMode", true);

			createCustomDialog(dictString, dictAction, dictBool, rtLock);

			// The follow-up dialog has already taken the overlay's Image as its icon. Removing the
			// overlay uncovers the real button below it.
			Destroy(rtLock.gameObject);
		};

		// 「はい（左）」「いいえ（右）」ダイアログを予め生成しておき「はい」「いいえ」が押された場合に、鍵を解除したダイアログを表示する。
		Action cancelAction = null;

		// 読み返し解放ダイアログを辞書型変数に格納して渡し、生成
		Dictionary <string,string> dictDlgString = new Dictionary<string, string> ();
		dictDlgString.Add ("title", "読み返し解放しますか？");
		dictDlgString.Add ("message", price.ToString() + "コイン消費して【" + eventName + "】を\nいつでも読み返しますか？");
		dictDlgString.Add ("eventButtonText", eventButtonText);

		Dictionary <string, Action> dictDlgAction = new Dictionary<string, Action> ();
		// Only confirming runs rtnAction; declining leaves the lock in place.
		dictDlgAction ["YesAction"] = rtnAction;
		dictDlgAction ["NoAction"] = cancelAction;

		Dictionary <string, bool> dictDlgBool = new Dictionary<string, bool> ();
		dictDlgBool.Add ("DialogType", false);
		dictDlgBool.Add ("EffectDrawMode", true);

		createCustomDialog(dictDlgString, dictDlgAction, dictDlgBool, rtLock);
	}

	void createCustomDialog(Dictionary<string, string> texts, Dictionary<string, Action> actions, Dictionary<string, bool> drawModes, RectTransform rtImgIcon = null)
	{
		var nCanvas = Common.GetActiveSceneCanvas ();
		// Loads the prefab on every call and parents it to the active scene canvas without keeping
		// world position.
		GameObject dialogObj = Instantiate (Resources.Load("Prefabs/AlbumCommon/AlbumUnlockDialog") as GameObject, nCanvas.transform, false);
		AlbumUnlockDialog component = dialogObj.GetComponent<AlbumUnlockDialog>();
		// texts must hold "message", "title" and "eventButtonText", or the indexer throws
		// KeyNotFoundException. Action and mode keys are applied only when present.
		component.setText(texts["message"], texts["title"]);
		component.setButtonText(texts["eventButtonText"]);
		
		// Action setter
		if(actions.ContainsKey("YesAction")){
			component.setYesAction(actions["YesAction"]);
		}
		if(actions.ContainsKey("NoAction")){
			component.setNoAction(actions["NoAction"]);
		}
		if(actions.ContainsKey("CloseSingleAction")){
			component.setCloseSingleAction(actions["CloseSingleAction"]);
		}
		if(actions.ContainsKey("EventOpenAction")){
			component.setEventOpenAction(actions["EventOpenAction"]);
		}
		// bool setter
		if(drawModes.ContainsKey("DialogType")){
			component.setDialogType(drawModes["DialogType"]);
		}
		if(drawModes.ContainsKey("EffectDrawMode")){
			component.setEffectDrawMode(drawModes["EffectDrawMode"]);
		}
		if(drawModes.ContainsKey("CanOpenAlbum")){
			// "CanOpenAlbum" controls whether the yes button is shown.
			component.setYesButtonActive(drawModes["CanOpenAlbum"]);
		}
		if(drawModes.ContainsKey("AlbumOpenMode")){
			component.setAlbumOpenMode(drawModes["AlbumOpenMode"]);
		}
		
		// イベントの種類に応じて表示する画像を設定
		component.setStoryIcon(rtImgIcon.GetComponent<Image>());
	}

	string getCharacterName(int characterNumber)
	{
		string returnString = string.Empty;
		// Any ID outside 1-8 returns an empty string, so the event label becomes " Event1" with a
		// leading space.
		switch(characterNumber)
		{
			case 1:
				returnString = "カズイ";
				break;
			case 2:
				returnString = "垣内";
				break;
			case 3:
				returnString = "佐士原";
				break;
			case 4:
				returnString = "舘川";
				break;
			case 5:
				returnString = "納西";
				break;
			case 6:
				returnString = "灰崎";
				break;
			case 7:
				returnString = "間宮";
				break;
			case 8:
				returnString = "矢井田";
				break;
		}
		return returnString;
		
	}

	// オープン件登録したシナリオの場合、実行するアクションを返す
	private Action getEventOpenAction (string openEventName)
	{
		Action eventOpenAction = null;
		// Each branch repeats the matching Awake click handler, so the two must be changed
		// together. Any other name returns null.
		switch(openEventName)
		{
			case "Event1":
				eventOpenAction = () => {
					AudioManager.Instance.PlaySE("sounds/ses/button00");
					
					// Reads this.characterID when the action runs, not when it is built.
					string scenario = string.Format ("chara{0:00}", this.characterID);
					int part = 0;
					var nCanvas = Common.GetActiveSceneCanvas ();
					GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, this.characterID, 0, 1, 1);
					Instantiate (obj, nCanvas.transform);
				};
				break;
			case "Event2":
				eventOpenAction = () => {
					AudioManager.Instance.PlaySE("sounds/ses/button00");
					
					string scenario = string.Format("chara{0:00}", this.characterID);
					int part = 1;
					var nCanvas = Common.GetActiveSceneCanvas ();
					GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, this.characterID, 0, 1, 1);
					Instantiate (obj, nCanvas.transform);
				};
				break;
			case "NormalEnd":
				eventOpenAction = () => {
					AudioManager.Instance.PlaySE("sounds/ses/button00");
					
					string scenario = string.Format("chara{0:00}", this.characterID);
					int part = 2;
					var nCanvas = Common.GetActiveSceneCanvas ();
					GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, this.characterID, 0, 1, 1);
					Instantiate (obj, nCanvas.transform);
				};
				break;
			case "HappyEnd":
				eventOpenAction = () => {
					AudioManager.Instance.PlaySE("sounds/ses/button00");
					
					string scenario = string.Format("chara{0:00}", this.characterID);
					int part = 3;
					var nCanvas = Common.GetActiveSceneCanvas ();
					if(characterID == 5)
					{
						int charaID = 5;
						Dictionary<string, Action> dictAction = new Dictionary<string, Action>();
						dictAction.Add ("Normal", () => {
							var dlgObj = ScenarioDialogCreator.CreateNanishiDialog("chara05", 3, charaID, 0, 3);
							dlgObj.transform.SetParent(nCanvas.transform, false);
						}); 
						dictAction.Add ("Gold", () => {
							var dlgObj = ScenarioDialogCreator.CreateNanishiDialog("chara05", 3, charaID, 0, 2);
							dlgObj.transform.SetParent(nCanvas.transform, false);
						}); 
						dictAction.Add ("Black", () => {
							var dlgObj = ScenarioDialogCreator.CreateNanishiDialog("chara05", 3, charaID, 0, 1);
							dlgObj.transform.SetParent(nCanvas.transform, false);
						});
						
						// 読み返しパラーメーター
						Dictionary<string, bool> dictNanishiMode = new Dictionary<string, bool>();
						dictNanishiMode ["Black"] = gameManager.IsReadNanishiHairColorScenario (1);
						dictNanishiMode ["Gold"] = gameManager.IsReadNanishiHairColorScenario (2);
						dictNanishiMode ["Normal"] = gameManager.IsReadNanishiHairColorScenario (3);

						if (gameManager._isScenarioTest) {
							dictNanishiMode ["Black"] = true;
							dictNanishiMode ["Gold"] = true;
							dictNanishiMode ["Normal"] = true;
						}
						NanishiColorDialogCreator.CreateDialog(dictAction, dictNanishiMode, nCanvas.transform);
					}
					else{
						GameObject obj = ScenarioDialogCreator.CreateReadAgainmDialog (scenario, part, this.characterID, 0, 1, 1);
						Instantiate (obj, nCanvas.transform);
					}
				};
				break;
		}
		return eventOpenAction;
	}
}
