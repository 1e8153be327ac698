/*
 * Fills one character's progress chart each time it is enabled. It reads talk, event and ending
 * state from the game manager and the active talk scene, and loads the character's chart JSON and
 * the quest bad-end list. It then sets the title, message, gray overlay, now marker and buttons of
 * every event, talk, bad-end and ending panel. Read buttons open a read-again scenario, and retry
 * buttons open a reset dialog. Event read buttons get a coin-priced lock overlay until a save flag
 * is set; buying through it spends coins, stores the flag and removes the overlay.
 */
using DG.Tweening;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ChartSingleContents : MonoBehaviour
{
	public int _characterID;

	public int _talkPartNo;

	/// <summary>
	/// Holds a SingleLimeEnding value as an int, compared with Playing, BadEnd, NormalEnd and
	/// HappyEnd in the view setters.
	/// </summary>
	public int _currentEnding;

	/// <summary>
	/// Highest event part available. Events with a larger number stay gray and have no read button.
	/// </summary>
	private int _eventPartNo;

	public string _strCharacterName = string.Empty;

	private JSONNode _partInfo;

	private JSONNode _chart;

	/// <summary>
	/// Entries from the quest file's badends array, which covers all characters. SetBadEndView
	/// filters them by Type and Val.
	/// </summary>
	private JSONArray badEndInfos;

	public int _currentBlockNo;

	/// <summary>
	/// Shop atlas loaded in Awake. createLockIcon takes its coin sprite from it.
	/// </summary>
	private SpriteAtlas _atlasItem;

	[SerializeField]
	private Button _btnRead1;

	[SerializeField]
	private Button _btnRead2;

	[SerializeField]
	private Button _btnRetry1;

	[SerializeField]
	private Button _btnRetry2;

	[SerializeField]
	private Button _btnRetry3;

	[SerializeField]
	private Image _imgEvent1;

	[SerializeField]
	private Image _imgTalk1;

	[SerializeField]
	private Image _imgHurdleBase1;

	[SerializeField]
	private Image _imgTalk2;

	[SerializeField]
	private Image _imgHurdleBase2;

	[SerializeField]
	private Image _imgEvent2;

	[SerializeField]
	private Image _imgTalk3;

	[SerializeField]
	private Image _imgBadBase1;

	[SerializeField]
	private Image _imgBadBase2;

	[SerializeField]
	private Image _imgEventNormalEnd;

	[SerializeField]
	private Image _imgEventHappyEnd;

	/// <summary>
	/// Assigned in SetContent before LoadChartInfo, because LoadChartInfo already calls into it.
	/// </summary>
	private GameManager gameManager;

	private void Awake()
	{
		_atlasItem = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/Shop");
	}

	private void Start()
	{
		// Retry buttons pass talk numbers 1 to 3, while read buttons pass zero-based scenario
		// numbers 0 and 1.
		_btnRetry1.onClick.AddListener(delegate
		{
			OnReset(1);
		});
		_btnRetry2.onClick.AddListener(delegate
		{
			OnReset(2);
		});
		_btnRetry3.onClick.AddListener(delegate
		{
			OnReset(3);
		});
		_btnRead1.onClick.AddListener(delegate
		{
			OnRead(0);
		});
		_btnRead2.onClick.AddListener(delegate
		{
			OnRead(1);
		});
	}

	private void OnReset(int resetTalkNo)
	{
		AudioManager.Instance.PlaySE("sounds/ses/button00");
		GameObject original = SingleTalkPartResetDialogCreator.CreateResetDialog(_characterID, resetTalkNo);
		// The returned object is cloned under the active scene canvas.
		Object.Instantiate(original, Common.GetActiveSceneCanvas().transform);
	}

	private void OnRead(int scenarioNo)
	{
		AudioManager.Instance.PlaySE("sounds/ses/button00");
		// The asset name is the two-digit character ID, e.g. ID 3 gives chara03. IsReadScenario
		// uses the same key in this class.
		string eventAssetName = $"chara{_characterID:00}";
		Canvas activeSceneCanvas = Common.GetActiveSceneCanvas();
		GameObject original = ScenarioDialogCreator.CreateReadAgainmDialog(eventAssetName, scenarioNo, _characterID, 0, 1, 1);
		Object.Instantiate(original, activeSceneCanvas.transform);
	}

	private void OnEnable()
	{
		SetContent();
	}

	private void OnDisable()
	{
		// Removes everything under the read buttons, including overlays built by createLockIcon.
		// The next enable then rebuilds them from current save data instead of finding an old
		// imgLockIcon and skipping.
		foreach (Transform item in _btnRead1.transform)
		{
			Object.Destroy(item.gameObject);
		}
		foreach (Transform item2 in _btnRead2.transform)
		{
			Object.Destroy(item2.gameObject);
		}
	}

	private void LoadChartInfo()
	{
		// Character and block number come from the active scene manager, taken as a TalkScene.
		TalkScene talkScene = Common.GetActiveSceneManager<TalkScene>();
		_characterID = talkScene.Param.CharacterID;
		_talkPartNo = talkScene._talkPartNo;
		_currentBlockNo = talkScene.CurrentBlockNo;
		_currentEnding = gameManager.GetCurrentSingleLimeEnding(_characterID);
		// The chart file name uses the two-digit ID, e.g. infos/PersonChart03. Its Events, Talks,
		// BadEnds and Ends arrays are indexed by the setters below.
		TextAsset chartAsset = (Object.Instantiate(Resources.Load($"infos/PersonChart{_characterID:00}")) as TextAsset);
		_chart = JSONNode.Parse(chartAsset.text);
		TextAsset questAsset = (Object.Instantiate(Resources.Load("infos/Quest")) as TextAsset);
		JSONNode quest = JSONNode.Parse(questAsset.text);
		badEndInfos = quest["badends"].AsArray;
		// The talk part number read from the scene above is replaced here by the saved part info.
		// That info also supplies the event part and the per-talk Fav values used by SetTalkView.
		_partInfo = gameManager.GetCurrentSingleTalkAndEventPartNo(_characterID);
		_talkPartNo = (int)_partInfo["Talk"];
		_eventPartNo = (int)_partInfo["Event"];
		_strCharacterName = getCharacterName(_characterID);
		Debug.Log("TalkPartNo:" + _talkPartNo + " eventPartNo:" + _eventPartNo);
	}

	private void SetContent()
	{
		gameManager = GameManager.Instance;
		LoadChartInfo();
		Debug.Log("ChartSingleContents.characterpID" + _characterID);
		// Panel numbers are one-based and map to element number minus one of the matching chart
		// array.
		SetEventView(_imgEvent1.transform, 1);
		SetEventView(_imgEvent2.transform, 2);
		SetTalkView(_imgTalk1.transform, 1);
		SetTalkView(_imgTalk2.transform, 2);
		SetTalkView(_imgTalk3.transform, 3);
		SetHurdleView(_imgHurdleBase1.transform, 1);
		SetHurdleView(_imgHurdleBase2.transform, 2);
		SetBadEndView(_imgBadBase1.transform, 1);
		SetBadEndView(_imgBadBase2.transform, 2);
		SetNormalEndView(_imgEventNormalEnd.transform);
		SetHappyEndView(_imgEventHappyEnd.transform);
	}

	private void SetEventView(Transform transformBase, int param)
	{
		JSONArray events = _chart["Events"].AsArray;
		JSONNode eventInfo = events[param - 1].AsObject;
		bool isRead = gameManager.IsReadScenario($"chara{_characterID:00}", param - 1);
		Text txtTitle = transformBase.Find("txtTitle").GetComponent<Text>();
		Text txtMessage = transformBase.Find("txtMessage").GetComponent<Text>();
		Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();
		Button btnRead = transformBase.Find("btnRead" + param).GetComponent<Button>();
		// Event 1 costs 500 coins to unlock and event 2 costs 1000. Any other param keeps 500.
		int price = 500;
		if (param == 2)
		{
			price = 1000;
		}
		if (isRead)
		{
			txtTitle.text = $"Event{param}：" + (string)eventInfo["Name"];
			txtMessage.text = (string)eventInfo["Description"];
			imgGray.gameObject.SetActive(value: false);
			btnRead.gameObject.SetActive(value: true);
			int scenarioNo = param - 1;
			// Save key per character and zero-based scenario, e.g. character 3, event 2 gives
			// singleEvent_3_1. createLockIcon reads this key and the unlock dialog's yes action
			// sets it.
			string unlockKey = "singleEvent_" + _characterID + "_" + scenarioNo;
			string eventName = _strCharacterName + " Event" + param;
			string eventButtonName = "";
			createLockIcon(btnRead.transform, unlockKey, price, eventName, eventButtonName);
		}
		else
		{
			txtTitle.text = $"Event{param}";
			txtMessage.text = string.Empty;
			imgGray.gameObject.SetActive(value: true);
			btnRead.gameObject.SetActive(value: false);
		}
		// Runs last, so an event past the saved event part stays gray with no read button even if
		// its scenario is recorded as read.
		if (param > _eventPartNo)
		{
			btnRead.gameObject.SetActive(value: false);
			imgGray.gameObject.SetActive(value: true);
		}
	}

	private void SetTalkView(Transform transformBase, int param)
	{
		JSONArray talks = _chart["Talks"].AsArray;
		JSONNode talkInfo = talks[param - 1].AsObject;
		bool isRead = false;
		// Talk 1 counts as read once scenario 0 is read, while talks 2 and 3 both depend on
		// scenario 1.
		isRead = ((param != 3 && param != 2) ? gameManager.IsReadScenario($"chara{_characterID:00}", 0) : gameManager.IsReadScenario($"chara{_characterID:00}", 1));
		bool isOpened = false;
		// A reached happy or normal ending opens every talk panel, whatever the play history.
		if (gameManager.IsSingleCharacterEndingRoot(_characterID, (int)SingleLimeEnding.HappyEnd) || gameManager.IsSingleCharacterEndingRoot(_characterID, (int)SingleLimeEnding.NormalEnd) || isRead || gameManager.IsSingleTalkPlayed(_characterID, param))
		{
			isOpened = true;
		}
		Text txtTitle = transformBase.Find("txtTitle").GetComponent<Text>();
		Text txtMessage = transformBase.Find("txtMessage").GetComponent<Text>();
		Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();
		Image labelItem = transformBase.Find("labelItem").GetComponent<Image>();
		Image imgFav = transformBase.Find("imgFav").GetComponent<Image>();
		Text txtFav = imgFav.transform.Find("txtFav").GetComponent<Text>();
		Image imgNow = transformBase.Find("imgNow").GetComponent<Image>();
		Button btnRetry = transformBase.Find("btnRetry" + param).GetComponent<Button>();
		if (isOpened)
		{
			txtTitle.text = $"LIME{param}";
			// The hurdle index comes from the talk's one-based No field. The message shows that
			// hurdle's needed coins and keys.
			int hurdleNo = (int)talkInfo["No"] - 1;
			JSONNode hurdle = gameManager.GetHurdle(_characterID, hurdleNo);
			txtMessage.text = $"コイン × {(string)hurdle["NeedCoin"]}\n{gameManager.GetKeyItemName(gameManager.GetKeyItemID(_characterID))}の鍵 × {(string)hurdle["NeedKeyItem"]}";
			imgGray.gameObject.SetActive(value: false);
			labelItem.gameObject.SetActive(value: true);
			btnRetry.gameObject.SetActive(value: true);
			btnRetry.interactable = true;
		}
		else
		{
			txtTitle.text = $"LIME{param}";
			txtMessage.text = string.Empty;
			imgGray.gameObject.SetActive(value: true);
			labelItem.gameObject.SetActive(value: false);
			btnRetry.gameObject.SetActive(value: false);
		}
		// Fav is shown only for talk parts already reached, with negatives clamped to 0, e.g. −12
		// shows 0%. Later parts show --%, and both branches hide retry and gray the panel,
		// overriding the opened state set above.
		if (param <= _talkPartNo)
		{
			int fav = (int)_partInfo["Fav" + param];
			if (fav <= 0)
			{
				fav = 0;
			}
			txtFav.text = $"{fav}%";
		}
		else
		{
			txtFav.text = "--%";
			if (isOpened)
			{
				btnRetry.gameObject.SetActive(value: false);
			}
			else
			{
				btnRetry.gameObject.SetActive(value: false);
			}
			imgGray.gameObject.SetActive(value: true);
		}
		// The now marker appears only on the current talk part, and only while the ending is still
		// Playing.
		if (_talkPartNo == param && _currentEnding == (int)SingleLimeEnding.Playing)
		{
			imgNow.gameObject.SetActive(value: true);
		}
		else
		{
			imgNow.gameObject.SetActive(value: false);
		}
	}

	private void SetHurdleView(Transform transformBase, int param)
	{
		bool isRead = gameManager.IsReadScenario($"chara{_characterID:00}", param - 1);
		Text txtHurdle = transformBase.Find("txtHurdle").GetComponent<Text>();
		Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();
	}

	private void SetBadEndView(Transform transformBase, int param)
	{
		JSONArray badEnds = _chart["BadEnds"].AsArray;
		JSONNode badEndNode = badEnds[param - 1].AsObject;
		bool isCurrentBlock = false;
		bool isReached = false;
		int count = 0;
		// Counts Single bad ends of this character in file order and stops at the param-th one, so
		// param 2 skips the first match. That entry's Block decides whether it is the current
		// block and, through IsBadEnd, whether it was reached. With fewer matches, both flags stay
		// false.
		foreach (JSONNode badEndInfo in badEndInfos)
		{
			string type = (string)badEndInfo["Type"];
			if (!type.Equals("Single"))
			{
				continue;
			}
			int val = (int)badEndInfo["Val"];
			if (val != _characterID)
			{
				continue;
			}
			count++;
			if (count != param)
			{
				continue;
			}
			int block = (int)badEndInfo["Block"];
			if (block == _currentBlockNo)
			{
				isCurrentBlock = true;
			}
			bool isBadEnd = gameManager.IsBadEnd(type, val, block);
			if (isBadEnd)
			{
				isReached = true;
			}
			break;
		}
		Text txtTitle = transformBase.Find("txtTitle").GetComponent<Text>();
		Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();
		if (isReached)
		{
			txtTitle.text = $"Bad End{param}：" + (string)badEndNode["Name"];
			imgGray.gameObject.SetActive(value: false);
		}
		else
		{
			txtTitle.text = $"Bad End{param}";
			imgGray.gameObject.SetActive(value: true);
		}
		// This check runs last, so the overlay is cleared only while the current ending is a bad
		// end in this entry's block. The title still follows isReached.
		if (_currentEnding == (int)SingleLimeEnding.BadEnd && isCurrentBlock)
		{
			imgGray.gameObject.SetActive(value: false);
		}
		else
		{
			imgGray.gameObject.SetActive(value: true);
		}
	}

	private void SetNormalEndView(Transform transformBase)
	{
		JSONArray ends = _chart["Ends"].AsArray;
		// The normal end uses Ends[0], and SetHappyEndView uses Ends[1].
		JSONNode endInfo = ends[0].AsObject;
		bool isReached = gameManager.IsSingleCharacterEndingRoot(_characterID, (int)SingleLimeEnding.NormalEnd);
		Text txtTitle = transformBase.Find("txtTitle").GetComponent<Text>();
		Text txtMessage = transformBase.Find("txtMessage").GetComponent<Text>();
		Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();
		Image imgNow = transformBase.Find("imgNow").GetComponent<Image>();
		if (isReached)
		{
			txtTitle.text = "Normal End：" + (string)endInfo["Name"];
			txtMessage.text = (string)endInfo["Description"];
		}
		else
		{
			txtTitle.text = "Normal End";
			txtMessage.text = string.Empty;
		}
		// The now marker and the ungrayed panel follow the current ending, not whether this ending
		// was ever reached.
		if (_currentEnding == (int)SingleLimeEnding.NormalEnd)
		{
			imgNow.gameObject.SetActive(value: true);
			imgGray.gameObject.SetActive(value: false);
		}
		else
		{
			imgNow.gameObject.SetActive(value: false);
			imgGray.gameObject.SetActive(value: true);
		}
	}

	private void SetHappyEndView(Transform transformBase)
	{
		JSONArray ends = _chart["Ends"].AsArray;
		JSONNode endInfo = ends[1].AsObject;
		bool isReached = gameManager.IsSingleCharacterEndingRoot(_characterID, (int)SingleLimeEnding.HappyEnd);
		Text txtTitle = transformBase.Find("txtTitle").GetComponent<Text>();
		Text txtMessage = transformBase.Find("txtMessage").GetComponent<Text>();
		Image imgGray = transformBase.Find("imgGray").GetComponent<Image>();
		Image imgNow = transformBase.Find("imgNow").GetComponent<Image>();
		if (isReached)
		{
			txtTitle.text = "Happy End：" + (string)endInfo["Name"];
			txtMessage.text = (string)endInfo["Description"];
			imgGray.gameObject.SetActive(value: false);
		}
		else
		{
			txtTitle.text = "Happy End";
			txtMessage.text = string.Empty;
			imgGray.gameObject.SetActive(value: true);
		}
		// As with the normal end, this later check sets the final gray state.
		if (_currentEnding == (int)SingleLimeEnding.HappyEnd)
		{
			imgNow.gameObject.SetActive(value: true);
			imgGray.gameObject.SetActive(value: false);
		}
		else
		{
			imgNow.gameObject.SetActive(value: false);
			imgGray.gameObject.SetActive(value: true);
		}
	}

	private void createLockIcon(Transform trButtonObj, string unlockKey, int price, string eventName, string eventButtonName)
	{
		// A nonzero save flag means the event is already bought, so no overlay is built.
		int unlocked = SaveData.GetInt(unlockKey, 0);
		if (unlocked != 0)
		{
			return;
		}
		// An existing overlay is kept, so refreshing while enabled adds no duplicate.
		if (trButtonObj.Find("imgLockIcon") != null)
		{
			return;
		}
		GameObject lockIconObject = new GameObject("imgLockIcon");
		lockIconObject.transform.SetParent(trButtonObj, worldPositionStays: false);
		Image imgLockIcon = lockIconObject.AddComponent<Image>();
		// The overlay copies the read button's sprite at native size and tints it a
		// semi-transparent gray.
		imgLockIcon.sprite = trButtonObj.GetComponent<Image>().sprite;
		imgLockIcon.SetNativeSize();
		imgLockIcon.color = new Color(0.7f, 0.7f, 0.7f, 0.7f);
		GameObject coinObject = new GameObject("imgCoin");
		coinObject.transform.SetParent(lockIconObject.transform, worldPositionStays: false);
		Image imgCoin = coinObject.AddComponent<Image>();
		imgCoin.sprite = _atlasItem.GetSprite("image_item04");
		imgCoin.rectTransform.pivot = new Vector2(0.5f, 0f);
		imgCoin.rectTransform.SetLocalScale(0.2f, 0.2f, 0.2f);
		// The coin is pivoted at its bottom and raised by a twelfth of the overlay height. The
		// price text below is pivoted at its top, sized to half the overlay height and raised by a
		// fifteenth.
		imgCoin.rectTransform.AddLocalPositionY(imgLockIcon.rectTransform.sizeDelta.y / 12f);
		GameObject priceObject = new GameObject("txtPrice");
		priceObject.transform.SetParent(lockIconObject.transform, worldPositionStays: false);
		Text txtPrice = priceObject.AddComponent<Text>();
		txtPrice.font = Resources.Load<Font>("Fonts/hiragino_maru_go_stdn_w6");
		txtPrice.color = Color.white;
		txtPrice.alignment = TextAnchor.MiddleCenter;
		txtPrice.fontSize = 20;
		txtPrice.text = price.ToString();
		txtPrice.rectTransform.pivot = new Vector2(0.5f, 1f);
		txtPrice.rectTransform.sizeDelta = new Vector2(imgLockIcon.rectTransform.sizeDelta.x, imgLockIcon.rectTransform.sizeDelta.y / 2f);
		txtPrice.rectTransform.AddLocalPositionY(imgLockIcon.rectTransform.sizeDelta.y / 15f);
		Button btnLock = lockIconObject.AddComponent<Button>();
		btnLock.image = imgLockIcon;
		// All button states tint black at 70% or 90% alpha, multiplied onto the overlay image.
		float shade = 0f;
		ColorBlock colors = default(ColorBlock);
		colors.normalColor = new Color(shade, shade, shade, 0.7f);
		colors.highlightedColor = new Color(shade, shade, shade, 0.7f);
		colors.pressedColor = new Color(shade, shade, shade, 0.9f);
		colors.disabledColor = new Color(shade, shade, shade, 0.9f);
		colors.colorMultiplier = 1f;
		btnLock.colors = colors;
		btnLock.onClick.AddListener(delegate
		{
			// With enough coins the purchase confirmation opens. Otherwise a notice dialog with no
			// actions is shown, its yes button turned off through CanOpenAlbum false.
			long coinCount = gameManager.GetCoinCount();
			if (coinCount >= price)
			{
				createUnlockDialog(unlockKey, price, imgLockIcon.rectTransform, eventName, eventButtonName);
			}
			else
			{
				Dictionary<string, string> texts = new Dictionary<string, string>
				{
					{
						"title",
						"読み返し解放しますか？"
					},
					{
						"message",
						price + "コイン消費して【" + eventName + "】を\n" + "いつでも読み返しますか？"
					},
					{
						"eventButtonText",
						eventButtonName
					}
				};
				Dictionary<string, Action> actions = new Dictionary<string, Action>();
				Dictionary<string, bool> drawModes = new Dictionary<string, bool>
				{
					{
						"DialogType",
						false
					},
					{
						"EffectDrawMode",
						true
					},
					{
						"CanOpenAlbum",
						false
					}
				};
				createCustomDialog(texts, actions, drawModes, imgLockIcon.rectTransform);
			}
		});
	}

	private void createUnlockDialog(string unlockKey, int price, RectTransform rtLock, string eventName, string eventButtonText)
	{
		// Runs only on yes. It spends the coins, stores and saves the flag at once, shows a
		// completion dialog, asks listeners to refresh item counts, then destroys the lock
		// overlay.
		Action yesAction = delegate
		{
			GameManager.Instance.MinusCoinCount(price);
			SaveData.SetInt(unlockKey, 1);
			SaveData.Save();
			Dictionary<string, string> texts2 = new Dictionary<string, string>
			{
				{
					"title",
					"読み返し解放しました！"
				},
				{
					"message",
					"【" + eventName + "】を\n" + "いつでも読み返すことができます"
				},
				{
					"eventButtonText",
					eventButtonText
				}
			};
			Dictionary<string, Action> actions2 = new Dictionary<string, Action>();
			Dictionary<string, bool> drawModes2 = new Dictionary<string, bool>
			{
				{
					"DialogType",
					true
				},
				{
					"EffectDrawMode",
					false
				}
			};
			createCustomDialog(texts2, actions2, drawModes2, rtLock);
			NotificationCenter.DefaultCenter.PostNotification(this, "SetItemCount");
			Object.Destroy(rtLock.gameObject);
		};
		// A null no action is still passed, so createCustomDialog calls setNoAction with null.
		Action noAction = null;
		Dictionary<string, string> texts = new Dictionary<string, string>
		{
			{
				"title",
				"読み返し解放しますか？"
			},
			{
				"message",
				price + "コイン消費して【" + eventName + "】を\n" + "いつでも読み返しますか？"
			},
			{
				"eventButtonText",
				eventButtonText
			}
		};
		Dictionary<string, Action> actions = new Dictionary<string, Action>
		{
			{
				"YesAction",
				yesAction
			},
			{
				"NoAction",
				noAction
			}
		};
		Dictionary<string, bool> drawModes = new Dictionary<string, bool>
		{
			{
				"DialogType",
				false
			},
			{
				"EffectDrawMode",
				true
			}
		};
		createCustomDialog(texts, actions, drawModes, rtLock);
	}

	private void createCustomDialog(Dictionary<string, string> texts, Dictionary<string, Action> actions, Dictionary<string, bool> drawModes, RectTransform rtImgIcon = null)
	{
		Canvas activeSceneCanvas = Common.GetActiveSceneCanvas();
		GameObject dialogObject = Object.Instantiate((GameObject)Resources.Load("Prefabs/AlbumCommon/AlbumUnlockDialog"), activeSceneCanvas.transform, worldPositionStays: false);
		AlbumUnlockDialog dialog = dialogObject.GetComponent<AlbumUnlockDialog>();
		// texts must hold the message, title and eventButtonText keys, or the indexer throws
		// KeyNotFoundException. Action and draw-mode keys are optional and applied only when
		// present.
		dialog.setText(texts["message"], texts["title"]);
		dialog.setButtonText(texts["eventButtonText"]);
		if (actions.ContainsKey("YesAction"))
		{
			dialog.setYesAction(actions["YesAction"]);
		}
		if (actions.ContainsKey("NoAction"))
		{
			dialog.setNoAction(actions["NoAction"]);
		}
		if (actions.ContainsKey("CloseSingleAction"))
		{
			dialog.setCloseSingleAction(actions["CloseSingleAction"]);
		}
		if (drawModes.ContainsKey("DialogType"))
		{
			dialog.setDialogType(drawModes["DialogType"]);
		}
		if (drawModes.ContainsKey("EffectDrawMode"))
		{
			dialog.setEffectDrawMode(drawModes["EffectDrawMode"]);
		}
		if (drawModes.ContainsKey("CanOpenAlbum"))
		{
			dialog.setYesButtonActive(drawModes["CanOpenAlbum"]);
		}
		// The given icon's Image becomes the dialog's story icon. Each caller here passes the lock
		// overlay.
		dialog.setStoryIcon(rtImgIcon.GetComponent<Image>());
	}

	private string getCharacterName(int characterNumber)
	{
		string result = string.Empty;
		// Character IDs 1 to 8 map to the display names used in event titles. Any other ID returns
		// an empty name.
		switch (characterNumber)
		{
		case 1:
			result = "カズイ";
			break;
		case 2:
			result = "垣内";
			break;
		case 3:
			result = "佐士原";
			break;
		case 4:
			result = "舘川";
			break;
		case 5:
			result = "納西";
			break;
		case 6:
			result = "灰崎";
			break;
		case 7:
			result = "間宮";
			break;
		case 8:
			result = "矢井田";
			break;
		}
		return result;
	}
}
