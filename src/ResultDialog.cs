/*
 * Shows the end-of-route result screen for either one character or a group, and Start picks which
 * by whether _characterID is at least 1. Init or InitGroup must set the IDs before Start runs. The
 * chosen Set...View method then sets the title and background, wires each button once, and decides
 * whether the rewarded-video button may appear. Start then fades the pieces in on timers. The
 * movie button opens a receive panel whose yes button plays an ad and grants three gifts, and the
 * back button closes through a fade dialog carrying the name this object registers for in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class ResultDialog : MonoBehaviour {

	private GameManager gameManager;
	/// <summary>
	/// Starts true and is cleared by either Set...View when no ad is ready or this ending's reward
	/// was already taken. The 5.6-second timer in Start reads it, so Set...View must run before
	/// that timer fires, as it does.
	/// </summary>
	private bool _movieRewardFlg = true;

	/// <summary>
	/// Init and InitGroup zero the other ID, so a positive _characterID alone selects the character
	/// view. A _forceEnding of 0 means the stored ending is used, and any other value overrides it.
	/// As public ints these are serialized, so they carry over when the prefab is copied by
	/// Instantiate.
	/// </summary>
	public int _characterID;
	public int _groupID;
	public int _forceEnding;

	[SerializeField] private Image _imgBg;
	[SerializeField] private ScenarioCharacterParts _happyStills;
	[SerializeField] private Image _imgFilter;
	[SerializeField] private Button _btnMovie;
	[SerializeField] private Image _imgTitleBase;
	[SerializeField] private Text _txtTitle;
	[SerializeField] private Text _txtLabel;
	[SerializeField] private Button _btnShare;
	[SerializeField] private Button _btnRetry;
	[SerializeField] private Button _btnBack;
	[SerializeField] private Button _btnAllScreen;
	public GameObject _clearDialog;

	[SerializeField] private Image _receivedDialog;
	[SerializeField] private GameObject _receiveItems;
	[SerializeField] private Button _btnReceiveClose;
	[SerializeField] private Transform _transLight;

	[SerializeField] private Button _btnReceiveYes;
	[SerializeField] private Button _btnReceiveNo;
	[SerializeField] private Text _txtReceiveTitle;
	[SerializeField] private Text _txtReceiveMessage;
	[SerializeField] private Text _txtReceiveSubMessage;
	private bool _isReceived = false;

	public void Init (int characterID, int forceEnding) {
		this._groupID = 0;
		this._characterID = characterID;
		this._forceEnding = forceEnding;
	}

	public void InitGroup (int groupID, int forceEnding) {
		this._characterID = 0;
		this._groupID = groupID;
		this._forceEnding = forceEnding;
	}

	private void Start () {
		gameManager = GameManager.Instance;

		// Registered under the name the back button hands to FadeDialogCreator, which matches the
		// private CloseResultDialog method below.
		NotificationCenter.DefaultCenter.AddObserver(this, "CloseResultDialog");

		// Example: Init(3, 0) leaves _characterID at 3 and takes the character path. InitGroup(2,
		// 0) sets it to 0 and takes the group path.
		if (this._characterID >= 1) {
			SetCharacterView();
		} else {
			SetGroupView();
		}
			
		//初期は透明度0
		this._imgFilter.DOFade(0, 0);
        this._imgTitleBase.DOFade(0, 0);
        this._txtTitle.DOFade(0, 0);
		this._txtLabel.DOFade(0, 0);
		// The buttons stay hidden until the timers below show them, and the movie button is shown
		// again only if _movieRewardFlg is still true.
		this._btnBack.gameObject.SetActive(false);
		this._btnRetry.gameObject.SetActive(false);
		this._btnShare.gameObject.SetActive(false);
		this._btnMovie.gameObject.SetActive(false);
		this._btnAllScreen.gameObject.SetActive(false);

		// At 1.8 s the filter starts darkening to 45% alpha over 3 s, finishing at 4.8 s, before
		// the text appears at 5.6 s.
		Observable.Timer(System.TimeSpan.FromSeconds(1.8f)).Subscribe ( _ => {
			this._imgFilter.DOFade(0.45f, 3f);
        });

		//テキストや背景は少し待ってから出す
		Observable.Timer(System.TimeSpan.FromSeconds(5.6f)).Subscribe ( _ => {
			this._imgTitleBase.DOFade(1, 0.5f);
			this._txtTitle.DOFade(1, 0.5f);
			this._txtLabel.DOFade(1, 0.5f);

			if (this._movieRewardFlg) {
				this._btnMovie.gameObject.SetActive(true);
				// Placed off to the left at x = -508, keeping its current y, and slid to x = -167
				// over 0.6 s.
				this._btnMovie.transform.localPosition = new Vector3(-508, this._btnMovie.transform.localPosition.y);
				this._btnMovie.transform.DOLocalMoveX(-167, 0.6f, false);
			}

			// Character results wait another 1.5 s in ShowSingleClearDialog, so their buttons
			// appear at 7.1 s. Group results show them at once at 5.6 s.
			if (this._characterID >= 1) {
				ShowSingleClearDialog();
			} else {
				this._btnBack.gameObject.SetActive(true);
				this._btnRetry.gameObject.SetActive(true);
				this._btnShare.gameObject.SetActive(true);
			}
        });
	}

	/// <summary>
	/// The dialog is held in a local, so the public _clearDialog field is never set here.
	/// </summary>
	private void ShowSingleClearDialog () {
		// Builds the clear dialog for this character and forced ending under the active scene
		// canvas, then enables back, retry and share in the same callback, so those buttons appear
		// together with it.
		Observable.Timer(System.TimeSpan.FromMilliseconds(1500)).Subscribe ( _ => {
			var activeSceneCanvas = Common.GetActiveSceneCanvas();
			var clearDialog = ClearDialogCreator.CreateDialog(this._characterID, this._forceEnding);
			Object.Instantiate(clearDialog, activeSceneCanvas.transform);
			this._btnBack.gameObject.SetActive(true);
			this._btnRetry.gameObject.SetActive(true);
			this._btnShare.gameObject.SetActive(true);
        });
	}

	private void SetGroupView () {
		// The stored ending can be replaced by _forceEnding, and this same ending value keys both
		// the reward check and the reward record below.
		int ending = gameManager.GetCurrentGroupLimeEnding(this._groupID);
		if (this._forceEnding != 0) {
			ending = this._forceEnding;
		}

		this._txtTitle.text = "Friend End";
		// Only groups 1 to 4 have a background here, and any other ID leaves the prefab's sprite
		// in place.
		switch (this._groupID) {
			case 1:
				this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/group_stills/cg_group01");
				break;
			case 2:
				this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/group_stills/cg_group02");
				break;
			case 3:
				this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/group_stills/cg_group03");
				break;
			case 4:
				this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/group_stills/cg_group04");
				break;
		}
		bool isRewardedFlg = MovieAdsManager.Instance.GotGroupEndingReward(this._groupID, ending);
		// The button is hidden, and kept hidden by clearing _movieRewardFlg, when no ad is ready
		// or this group and ending already paid out. Otherwise a click handler is wired once.
		if (! VideoAdManager.Instance.isReadyPlayMovie() || isRewardedFlg) {
			this._btnMovie.gameObject.SetActive(false);
			_movieRewardFlg = false;
		} else {
			this._btnMovie.onClick.AddListener(() => {
				AudioManager.Instance.PlaySE("sounds/ses/button00");
				Debug.Log("動画広告を見てアイテムをGET");

				// Opens the panel in offer mode. setReceiveDialog(false) replaces the yes action,
				// so repeated clicks do not pile up ad plays.
				this._receivedDialog.gameObject.SetActive(true);
				this.setReceiveDialog(false, () => {
					// Readiness is checked again when yes is pressed. If no ad is ready, nothing
					// happens and the panel stays open.
					if (VideoAdManager.Instance.isReadyPlayMovie()) {
						GameManager.Instance._showingMovieReward = true;
						// Three callbacks follow: finish, skip and failed. Only finish grants
						// items; skip and failed just restore the BGM and clear
						// _showingMovieReward, leaving the movie button available for another try.
						VideoAdManager.Instance.playMovie("rewardedVideo", () => {
							this._btnMovie.gameObject.SetActive(false);
							this.setReceiveDialog(true);

							Debug.Log("FINISH");
							AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
							GameManager.Instance._showingMovieReward = false;

							MovieAdsManager.Instance.AddFragmentDiamondCount();
							// Each gift ID is the current time string plus 1, 2 or 3, so the three
							// gifts from one finish carry distinct IDs.
							GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.HPRecovery, 1, DateTimeServer.GetNowTimeStr() + "1", (int)CallerelManager.PointGiveReason.MOVIE_REWARD, "グループLIMEクリア時の動画リワード");
							GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.HintGlass, 1, DateTimeServer.GetNowTimeStr() + "2", (int)CallerelManager.PointGiveReason.MOVIE_REWARD, "グループLIMEクリア時の動画リワード");
							GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.Fever, 1, DateTimeServer.GetNowTimeStr() + "3", (int)CallerelManager.PointGiveReason.MOVIE_REWARD, "グループLIMEクリア時の動画リワード");
							// Recorded under the same group and ending values that
							// GotGroupEndingReward is asked about above.
							MovieAdsManager.Instance.SetGotGroupEndingReward(this._groupID, ending, 1);

							this._transLight.gameObject.SetActive(true);
							this._transLight.SetEulerAnglesZ(0);
							// Each incremental loop adds 1 degree about Z every 0.025 s, so the
							// light spins endlessly at 40 degrees per second. The tween carries
							// the ID RotateCommonDialog.
							this._transLight.DOLocalRotate(Vector3.forward, 0.025f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetId("RotateCommonDialog");
						}, () => {
							AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
							GameManager.Instance._showingMovieReward = false;
							Debug.Log("SKIP");
						}, () => {
							AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
							GameManager.Instance._showingMovieReward = false;
							Debug.Log("FAILED");
						});
					}
				});

				// Old previews are removed first so that clicking the button again does not stack
				// a second set of three.
				foreach (Transform child in this._receiveItems.transform) {
					Destroy(child.gameObject);
				}
				// CreateParts returns a template whose img child is shrunk to 0.8 before
				// Instantiate, so the copy placed in the grid carries that scale.
				GameObject item1 = GiftReceivedItemPartsCreator.CreateParts(0, (int)LocalGiftItemID.HPRecovery, 1);
				item1.transform.Find("img").GetComponent<Transform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
				Instantiate(item1, this._receiveItems.transform);
				GameObject item2 = GiftReceivedItemPartsCreator.CreateParts(0, (int)LocalGiftItemID.HintGlass, 1);
				item2.transform.Find("img").GetComponent<Transform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
				Instantiate(item2, this._receiveItems.transform);
				GameObject item3 = GiftReceivedItemPartsCreator.CreateParts(0, (int)LocalGiftItemID.Fever, 1);
				item3.transform.Find("img").GetComponent<Transform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
				Instantiate(item3, this._receiveItems.transform);
			});
		}

		this._btnShare.onClick.AddListener(() => {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			Debug.Log("共有する");
			// Example: group 2 gives /share_group02.png under the streaming assets path and text
			// SHARE_GROUP_TEXT[1], so group IDs are expected to start at 1.
			string imageFileName = string.Format("/share_group{0:00}.png", this._groupID);
			StartCoroutine(GameManager.Instance.Share(Const.SHARE_GROUP_TEXT[this._groupID - 1], "https://play.google.com/store/apps/details?id=com.example.sim.app", Application.streamingAssetsPath + imageFileName));
		});

		this._btnBack.onClick.AddListener(() => {
			AudioManager.Instance.PlaySE("sounds/ses/cancell");
			// Closing goes through a fade dialog carrying the notification name registered in
			// Start, rather than destroying this object directly.
			var dialog = FadeDialogCreator.CreateDialog("CloseResultDialog", "", 0.8f, 1);
			Instantiate(dialog, Common.GetActiveSceneCanvas().transform);
		});

		this._btnRetry.onClick.AddListener(() => {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			Debug.Log("攻略チャート");
			// Posts OpenChartDialog with this dialog as sender, and nothing here closes the result
			// dialog.
			NotificationCenter.DefaultCenter.PostNotification(this, "OpenChartDialog");
		});

		this._btnReceiveClose.onClick.AddListener(() => {
			AudioManager.Instance.PlaySE("sounds/ses/cancell");
			this._receivedDialog.gameObject.SetActive(false);
			this._transLight.gameObject.SetActive(false);
		});

		// Fixed 100 by 100 cells hold the three reward previews.
		this._receiveItems.GetComponent<GridLayoutGroup>().cellSize = new Vector2(100.0f, 100.0f);
	}

	private void CloseResultDialog() {
		// Only character results where HaveGacha(characterID, 1) is false reach the
		// recommendation. Group results have _characterID 0 and skip it.
		if (this._characterID > 0 && ! gameManager.HaveGacha(this._characterID, 1)) {
			var ending = gameManager.GetCurrentSingleLimeEnding(this._characterID);
			if (this._forceEnding != 0) {
				ending = this._forceEnding;
			}
			// The recommendation appears only for a happy ending, stored or forced, and in every
			// case this dialog destroys itself afterwards.
			if (ending == (int)SingleLimeEnding.HappyEnd) {
				GameObject recommendDialog = GachaRecommendDialogCreator.CreateDialog(this._characterID);
				Object.Instantiate(recommendDialog, Common.GetActiveSceneCanvas().transform);
			}
		}
		Object.Destroy(this.gameObject);
	}

	private void SetCharacterView() {
		var ending = gameManager.GetCurrentSingleLimeEnding(this._characterID);
		if (this._forceEnding != 0) {
			ending = this._forceEnding;
		}

		if (ending == (int)SingleLimeEnding.HappyEnd) {
			this._txtTitle.text = "Happy End";

			// スチルの表情判定
			int stillNo = 1;
			// Takes the first stills entry whose CondType is Single and whose CondVal equals this
			// character. If no entry matches, stillNo stays 1.
			TextAsset textAsset = Instantiate(Resources.Load("infos/Still")) as TextAsset;
			var json = SimpleJSON.JSONNode.Parse(textAsset.text);
			var _array = json["stills"].AsArray;
			foreach(SimpleJSON.JSONNode _cond in _array) {
				string _condType = (string) _cond["CondType"];
				if (_condType.Equals("Single")) {
					int _condVal = (int) _cond["CondVal"];
					if (_condVal == this._characterID) {
						stillNo = (int) _cond["stillPatternNo"];
						// These overrides apply only after a matching entry is found. Character 5
						// uses 46 when GetNanishiHairColorChoice(0) is 1, and character 1 always
						// uses 26.
						if (this._characterID == 5) {
							int hairColor = gameManager.GetNanishiHairColorChoice(0);
							if (hairColor == 1) {
								stillNo = 46;
							}
						} else if (this._characterID == 1) {
							stillNo = 26;
						}
						break;
					}
				}
			}

			this._happyStills._isBlink = false;
			this._happyStills._isScenarioDialog = false;
			// The character ID is offset by 100 here, so character 3 is passed as 103 with the
			// chosen pattern number.
			this._happyStills.SetCharacter(100 + this._characterID, stillNo);

			//初レビュー用
			var groupNo = PlayerPrefs.GetInt("review_group", 0);
			// review_group is written only while it is still 0, so the first happy end decides it:
			// characters 1–2 give 1, 3–4 give 2, 5–6 give 3, and any other gives 4. Example: a
			// first happy end with character 4 stores 2, and later happy ends leave it unchanged.
			if (groupNo == 0) {
				switch (this._characterID) {
					case 1:
					case 2:
						PlayerPrefs.SetInt("review_group", 1);
						break;
					case 3:
					case 4:
						PlayerPrefs.SetInt("review_group", 2);
						break;
					case 5:
					case 6:
						PlayerPrefs.SetInt("review_group", 3);
						break;
					default:
						PlayerPrefs.SetInt("review_group", 4);
						break;
				}
			}

		} else if (ending == (int)SingleLimeEnding.NormalEnd) {
			this._txtTitle.text = "Normal End";
			// Only characters 1 to 8 get a normal-end background. An ending that is neither happy
			// nor normal sets no title and no background.
			switch (this._characterID) {
				case 1:
					this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/bgs/bg31");
					break;
				case 2:
					this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/bgs/bg18");
					break;
					case 3:
						this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/bgs/bg13");
						break;
					case 4:
						this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/bgs/bg17");
						break;
					case 5:
						this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/bgs/bg21");
						break;
					case 6:
						this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/bgs/bg29");
						break;
					case 7:
						this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/bgs/bg25");
						break;
					case 8:
						this._imgBg.sprite = FileManager.Instance.GetSpriteFromFile("scenarios/bgs/bg02");
						break;
			}
		}
		bool isRewardedFlg = MovieAdsManager.Instance.GotSingleEndingReward(this._characterID, ending);
		// The same gating as the group view, keyed by character and ending through
		// GotSingleEndingReward.
		if (! VideoAdManager.Instance.isReadyPlayMovie() || isRewardedFlg) {
			this._btnMovie.gameObject.SetActive(false);
			this._movieRewardFlg = false;
		} else {
			this._btnMovie.onClick.AddListener(() => {
				AudioManager.Instance.PlaySE("sounds/ses/button00");
				Debug.Log("動画広告を見てアイテムをGET");

				this._receivedDialog.gameObject.SetActive(true);
				this.setReceiveDialog(false, () => {
					GameManager.Instance._showingMovieReward = true;
					// Here the ad plays without rechecking readiness. Finish also sends the
					// movieClearBonus analytics event before granting the same three gifts, while
					// skip and failed grant nothing.
					VideoAdManager.Instance.playMovie("rewardedVideo", () => {
						this._btnMovie.gameObject.SetActive(false);
						this.setReceiveDialog(true);
						Debug.Log("FINISH");
						AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
						GameManager.Instance._showingMovieReward = false;

						Common.sendUnityAnalyze("movieClearBonus", null);
						MovieAdsManager.Instance.AddFragmentDiamondCount();
						GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.HPRecovery, 1, DateTimeServer.GetNowTimeStr() + "1", (int)CallerelManager.PointGiveReason.MOVIE_REWARD, "個人LIMEクリア時の動画リワード");
						GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.HintGlass, 1, DateTimeServer.GetNowTimeStr() + "2", (int)CallerelManager.PointGiveReason.MOVIE_REWARD, "個人LIMEクリア時の動画リワード");
						GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.Fever, 1, DateTimeServer.GetNowTimeStr() + "3", (int)CallerelManager.PointGiveReason.MOVIE_REWARD, "個人LIMEクリア時の動画リワード");
						// Recorded under the same character and ending that GotSingleEndingReward
						// is asked about above.
						MovieAdsManager.Instance.SetGotSingleEndingReward(this._characterID, ending, 1);

						this._transLight.gameObject.SetActive(true);
						this._transLight.SetEulerAnglesZ(0);
						this._transLight.DOLocalRotate(Vector3.forward, 0.025f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetId("RotateCommonDialog");
					}, () => {
						AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
						GameManager.Instance._showingMovieReward = false;
						Debug.Log("SKIP");
					}, () => {
						AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
						GameManager.Instance._showingMovieReward = false;
						Debug.Log("FAILED");
					});
				});

				foreach (Transform child in this._receiveItems.transform) {
					Destroy(child.gameObject);
				}
					GameObject item1 = GiftReceivedItemPartsCreator.CreateParts(0, (int)LocalGiftItemID.HPRecovery, 1);
					item1.transform.Find("img").GetComponent<Transform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
					Instantiate(item1, this._receiveItems.transform);
					GameObject item2 = GiftReceivedItemPartsCreator.CreateParts(0, (int)LocalGiftItemID.HintGlass, 1);
					item2.transform.Find("img").GetComponent<Transform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
					Instantiate(item2, this._receiveItems.transform);
					GameObject item3 = GiftReceivedItemPartsCreator.CreateParts(0, (int)LocalGiftItemID.Fever, 1);
					item3.transform.Find("img").GetComponent<Transform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
					Instantiate(item3, this._receiveItems.transform);
			});
		}

		this._btnShare.onClick.AddListener(() => {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			Debug.Log("共有する");
			// Example: character 5 gives /share_chara05.png and text SHARE_SINGLE_TEXT[4].
			string imageFileName = string.Format("/share_chara{0:00}.png", this._characterID);
			StartCoroutine(GameManager.Instance.Share(Const.SHARE_SINGLE_TEXT[this._characterID - 1], "https://play.google.com/store/apps/details?id=com.example.sim.app", Application.streamingAssetsPath + imageFileName));
		});

		this._btnBack.onClick.AddListener(() => {
			AudioManager.Instance.PlaySE("sounds/ses/cancell");
			var dialog = FadeDialogCreator.CreateDialog("CloseResultDialog", "", 0.8f, 1);
			Instantiate(dialog, Common.GetActiveSceneCanvas().transform);
		});

		this._btnRetry.onClick.AddListener(() => {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			Debug.Log("攻略チャート");
			NotificationCenter.DefaultCenter.PostNotification(this, "OpenChartDialog");
		});

		this._btnReceiveClose.onClick.AddListener(() => {
			AudioManager.Instance.PlaySE("sounds/ses/cancell");
			this._receivedDialog.gameObject.SetActive(false);
			this._transLight.gameObject.SetActive(false);
		});

		this._receiveItems.GetComponent<GridLayoutGroup>().cellSize = new Vector2(100.0f, 100.0f);
	}

	/// <summary>
	/// Switches the receive panel between two modes. Offer mode shows yes and no with texts asking
	/// the player to watch; received mode shows only close and the light with confirmation texts.
	/// Only offer mode touches listeners, replacing both so that each call leaves exactly one yes
	/// handler and one no handler. With a null yesAction, the yes button does nothing.
	/// </summary>
	private void setReceiveDialog(bool isReceived, System.Action yesAction = null) {
		this._btnReceiveYes.gameObject.SetActive(! isReceived);
		this._btnReceiveNo.gameObject.SetActive(! isReceived);
		this._btnReceiveClose.gameObject.SetActive(isReceived);
		this._transLight.gameObject.SetActive(isReceived);
		if (isReceived) {
			this._txtReceiveTitle.text = "ご視聴ありがとうございました";
			this._txtReceiveMessage.text = "「エナジーバー」「ヒントメガネ」「マネキネコ」\nをひとつずつ入手しました";
			this._txtReceiveSubMessage.text = "※ホームの「プレゼント」から受け取ることができます";
		} else {
			this._btnReceiveYes.onClick.RemoveAllListeners();
			this._btnReceiveYes.onClick.AddListener(() => {
				if (yesAction != null) {
					yesAction();
				}
			});
			this._btnReceiveNo.onClick.RemoveAllListeners();
			// No closes the panel and the light without playing anything.
			this._btnReceiveNo.onClick.AddListener(() => {
				AudioManager.Instance.PlaySE("sounds/ses/cancell");
				this._receivedDialog.gameObject.SetActive(false);
				this._transLight.gameObject.SetActive(false);
			});
			this._txtReceiveTitle.text = "クリア限定チャンス！";
			this._txtReceiveMessage.text = "今なら\n「エナジーバー」「ヒントメガネ」「マネキネコ」\nをひとつずつ入手できます";
			this._txtReceiveSubMessage.text = "動画を視聴しますか？";
		}
	}
}
