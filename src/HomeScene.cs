/*
 * Runs the home screen: two pages of character and group buttons, the heart (HP) bar, header
 * shortcut buttons and the tutorial overlays. Awake wires the buttons and swipe gestures,
 * registers notification observers, draws the hearts and picks the first page through SetPages.
 * SetPages is the central redraw: it fades between pages with SetVisiblePage, rebuilds every group
 * and character button through SetGroupButton and SetSingleButton, then the pager, badges and
 * tutorial overlays. Update redraws without fading every third second, redraws the hearts every
 * second and keeps the page-change badge current. Tapping a button either moves to a talk scene,
 * going through DownloadingScene when its cache file is missing, or spends one heart on an
 * immediate-message point that skips the wait once enough points are stored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using UnityEngine.Analytics;
using UnityEngine.U2D;
using UniRx;
using UniRx.Triggers;

public class HomeScene : MonoBehaviour
{
	private GameManager gameManager;

	[SerializeField]
	Canvas canvas;

	[SerializeField]
	Transform _pager;

	[SerializeField]
	Button _btnPageChange;

	[SerializeField]
	Image _imgChangeBtnBatch;

	[SerializeField]
	Image _imgHeader;

	[SerializeField]
	Image imgHPBase;

	[SerializeField]
	Button ButtonHelp;

	[SerializeField]
	Text TextHPRemaining;

	[SerializeField]
	Button _btnHPRecovery;

	[SerializeField]
	Image HPRecoveryUseConfirmDialog;

	[SerializeField]
	Image _HPRecoveryDiaUseConfirmDialog;

	[SerializeField]
	Button _btnMovieHPRecovery;

	[SerializeField]
	GameObject _page1;

	[SerializeField]
	GameObject _page2;

	[SerializeField]
	GameObject _particleTopLeft;

	[SerializeField]
	GameObject _particleTopRight;

	[SerializeField]
	GameObject _particleBottomLeft;

	[SerializeField]
	GameObject _particleBottomRight;

	[SerializeField]
	SpriteAtlas _atlasHome;

	[SerializeField]
	Transform _bgs;

	/// <summary>
	/// Local position of _bgs recorded in Awake; MoveBg snaps the background back to it once it has
	/// drifted to a local y of 225.
	/// </summary>
	Vector3 posBgs;

	[SerializeField]
	Button _btnMyPage;

	[SerializeField]
	Button _btnPresent;

	[SerializeField]
	Button _btnLoginBonus;

	[SerializeField]
	Button _btnGacha;

	[SerializeField]
	Image _HomeSingleTutorialDialog;

	[SerializeField]
	Text _txtHomeSingleTutorial;

	[SerializeField]
	Button _btnHomeSingleTutorialDialogClose;

	[SerializeField]
	Image _imgTutorialGray;

	[SerializeField]
	Image _imgTutorialStartDash;

	[SerializeField]
	Image _imgPartTimeTutorialHand;

	[SerializeField]
	Image _TutorialFinishBonusDialog;

	[SerializeField]
	Image _TutorialGroupOpenDialog;

	[SerializeField]
	Image _imgOpen2Bg;
	[SerializeField]
	Image _imgOpen3Bg;
	[SerializeField]
	Image _imgOpen4Bg;

	[SerializeField]
	Image _TestCheckDialog;

	/// <summary>
	/// Most recent page fade built by SetVisiblePage; it is killed when this object is destroyed.
	/// </summary>
	Sequence fadeSeq;

	/// <summary>
	/// Last argument given to SetPages. This is the number of the page being left, so it is the
	/// opposite of currentPage: page 1 means _page2 is shown. SetHomePageUpdate, the periodic
	/// refresh and ScenarioDialogFinishScenario pass it back in to redraw the same page.
	/// </summary>
	int page;

	/// <summary>
	/// Page actually on screen. 1 is _page1 (groups 1-2, characters 1-4) and 2 is _page2 (groups
	/// 3-4, characters 5-8).
	/// </summary>
	int currentPage = 1;

	[SerializeField]
	float interval = 1f;
	/// <summary>
	/// Countdown in seconds to Update's next one-second tick.
	/// </summary>
	float timeleft;

	/// <summary>
	/// Number of one-second ticks so far; every multiple of 3 triggers a redraw without fading.
	/// </summary>
	int counter = 0;

	AtlasSprite AtlasHome;
	AudioManager audioManager;

	Vector3 startPos = new Vector3();
	Vector3 beforePos = new Vector3();
	/// <summary>
	/// True from the start of a page fade until its OnComplete. While true, arrow/swipe taps, the
	/// video heart button and the periodic redraw are ignored. OnApplicationPause clears it on
	/// resume.
	/// </summary>
	bool isSwiping;
	/// <summary>
	/// isResetFlg and isPageChangeFlg are only read in Update, where each one drives a per-frame
	/// slide of the two page transforms while it is set.
	/// </summary>
	bool isResetFlg;
	bool isPageChangeFlg;
	bool isLeftSwipe = true;

	[SerializeField]
	SwipeGesture swipeGesture;

	/// <summary>
	/// Entry options for the scene. An initPage of 1 opens on _page1; any other value opens on
	/// _page2.
	/// </summary>
	public class Parameter
	{
		public int initPage = 1;
	}

	public Parameter Param;

	bool permissionRequested;
	/// <summary>
	/// Set while the Android quit dialog is open so that repeated back presses do not stack more
	/// dialogs; the dialog's close action clears it.
	/// </summary>
	bool _isOpenQuitDialog;
	string permission = "com.google.android.c2dm.permission.RECEIVE";

	/// <summary>
	/// Param is public, so a caller can set it before Awake runs; it is only replaced by the
	/// default when still null.
	/// </summary>
	void Awake()
	{
        Debug.Log("HomeScene Awakeeeee");
        if (Param == null) 
		{
			Param = new Parameter ();
			Param.initPage = 1;
		}
		gameManager = GameManager.Instance;
		page = 1;

		// Group 1 is passed to SetIsGroupOpen on every Awake, before SetPages reads IsGroupOpen
		// for the buttons.
		gameManager.SetIsGroupOpen (1, 1);

		// The footer's clone is later found by its name "Footer(Clone)" directly under the canvas
		// so it can be hidden and shown around first-launch name entry.
		GameObject footer = FooterCreator.CreateParts("HomeScene");
		GameObject.Instantiate(footer, canvas.transform);

		// Both pages stay active. Which one is seen and tappable is handled through CanvasGroup
		// alpha and blocksRaycasts in SetVisiblePage.
		_page1.gameObject.SetActive(true);
		_page2.gameObject.SetActive(true);

		// Swiping left goes through OnArrowClick(1) to SetPages(1), which shows _page2; swiping
		// right ends up showing _page1. Both are dropped while a fade is running.
		swipeGesture.OnSwipeLeft.Subscribe(_ =>
		{
			OnArrowClick(1);
		});
		swipeGesture.OnSwipeRight.Subscribe(_ =>
		{
			OnArrowClick(2);
		});

		//ハートを回復
		_btnHPRecovery.onClick.AddListener(() => 
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00",null);
			// Owning at least one recovery item opens the item confirm dialog; with none, the
			// dia-cost confirm dialog opens. Either one is moved to last sibling so it draws above
			// the pages.
			var hasHPRecoveryCount = gameManager.GetItemCount((int)ItemNo.HPRecovery);
			var hasDiaNum = gameManager.GetPointCount("dia");
			if (hasHPRecoveryCount >= 1)
            {
				HPRecoveryUseConfirmDialog.gameObject.SetActive(true);
				HPRecoveryUseConfirmDialog.transform.SetAsLastSibling();
			}
            else
            {
				_HPRecoveryDiaUseConfirmDialog.gameObject.SetActive(true);
				_HPRecoveryDiaUseConfirmDialog.transform.SetAsLastSibling();
            }

		});

		//ヘルプボタン

		ButtonHelp.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00",null);
			GameObject mLoadingObject = HomeHelpDialogCreator.CreateDialog();
			mLoadingObject.GetComponent<HomeHelpDialog>().SetPagePoint(0);
			GameObject.Instantiate(mLoadingObject, canvas.transform);
		});

		//無料動画ハート回復
		_btnMovieHPRecovery.onClick.AddListener(() =>
		{
			// Taps during a page fade are ignored.
			if (isSwiping)
			{
				return;
			}
			AudioManager.Instance.PlaySE("sounds/ses/button00",null);
			//動画リワード
			int hp = gameManager.GetHP();
			// At full HP the button is hidden without playing a video; below max it is hidden once
			// the video is requested.
			if(hp < gameManager.GetPlayerMaxHP())
            {
				ShowMovieHeartRecovery();
				_btnMovieHPRecovery.gameObject.SetActive(false);
			}
            else
            {
				_btnMovieHPRecovery.gameObject.SetActive(false);
			}
		});

		//マイページ
		_btnMyPage.onClick.AddListener(() =>
		{
			// While the single tutorial is between START_TIME and END_COMMENT inclusive, leaving
			// the home screen is blocked and an alert is shown instead. The gacha button and
			// OnGroupClick apply the same check.
			if (gameManager.GetSingleTutorial() >= (int)SingleTutorialState.START_TIME && gameManager.GetSingleTutorial() <= (int)SingleTutorialState.END_COMMENT)
			{
				Debug.Log("個人チュートリアル中");
				GameObject loadingObject = CommonDialogCreator.CreateDialog("TutorialSingleForceAlert", 0);
				GameObject.Instantiate(loadingObject, Common.GetActiveSceneCanvas().transform);
				return;
			}
			AudioManager.Instance.PlaySE("sounds/ses/button00",null);
			Debug.Log("btnMyPage");
			MultiSceneManager.Instance.SceneMove("MyPageScene", 0);
		});

		//プレゼントボックス
		_btnPresent.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00",null);
			Debug.Log("btnPresent");
			GameObject dialog = GiftDialogCreator.CreateDialog();
			GameObject.Instantiate(dialog, canvas.transform);
		});

		//ログインボーナス
		_btnLoginBonus.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00",null);
			Debug.Log("btnLoginBonus");
			GameObject dialog = DailyMovieRewardDialogCreator.CreateDialog();
			GameObject.Instantiate(dialog, canvas.transform);
		});

		//ガチャ
		_btnGacha.onClick.AddListener(() => 
		{
			if (gameManager.GetSingleTutorial() >= (int)SingleTutorialState.START_TIME && gameManager.GetSingleTutorial() <= (int)SingleTutorialState.END_COMMENT)
			{
				Debug.Log("個人チュートリアル中");
				GameObject loadingObject = CommonDialogCreator.CreateDialog("TutorialSingleForceAlert", 0);
				GameObject.Instantiate(loadingObject, Common.GetActiveSceneCanvas().transform);
				return;
			}
			AudioManager.Instance.PlaySE("sounds/ses/button00",null);
			MultiSceneManager.Instance.SceneMove("GachaScene", 0);
		});
		
		_btnHomeSingleTutorialDialogClose.onClick.AddListener(() => 
		{
			AudioManager.Instance.PlaySE("sounds/ses/cancell",null);
			gameManager.setIsThereDialog(false);
			_HomeSingleTutorialDialog.gameObject.SetActive(false);
		});

		// Kills the running page fade when the scene object goes away, so its OnStart/OnComplete
		// callbacks cannot run against destroyed CanvasGroups or this script.
		this.OnDestroyAsObservable().Subscribe(_ => 
		{
			if(fadeSeq != null)
			{
				fadeSeq.Kill();
			}
		});
		
		// デバッグ
		var pager = _pager.transform;
		// The data reset button is found by name under the pager. It and its check dialog are
		// hidden at start, so the button can only be shown by other code.
		var btnDataReset = pager.Find("btnDataReset").GetComponent<Button>();
		btnDataReset.onClick.AddListener(() =>
		{
			_TestCheckDialog.gameObject.SetActive(true);
		});
		btnDataReset.gameObject.SetActive(false);
		_TestCheckDialog.gameObject.SetActive(false);

        // ここまで

		Debug.Log("HomeScene Start initPage" + Param.initPage);
		// Registers this object for notifications by method name; OnEnableSetPages registers again
		// when the scene is re-entered.
		NotificationAdd();
		
		// EnterHPRecoveryRemaining is called before SetHP, which reads GetHPRecoveryRemaining for
		// the countdown text.
		gameManager.EnterHPRecoveryRemaining();
		SetHP();

		// SetPages takes the page being left. An initPage of 1 therefore calls SetPages(2), which
		// shows _page1, and any other value calls SetPages(1), which shows _page2.
		if (Param.initPage == 1) {
			SetPages (2);
		} else if (Param.initPage == 2) {
			SetPages (1);
		} else {
			SetPages (1);
		}
		// An empty saved first name marks a first launch: the name dialog opens and the pages,
		// header, pager, gacha button and footer are hidden until
		// UserNameDialogFirstLaunchCallback restores them.
		string firstName = SaveData.GetString("username_first_name", string.Empty);
		if(string.IsNullOrEmpty(firstName))
        {
			// 初回ユーザー名の入力ダイアログ
			GameObject loadingObject = UserNameDialogCreator.CreateFirstLaunchDialog();
			GameObject.Instantiate(loadingObject, canvas.transform);
			_page1.gameObject.SetActive(false);
			_page2.gameObject.SetActive(false);
			_imgHeader.gameObject.SetActive(false);
			_pager.gameObject.SetActive(false);
			_btnGacha.gameObject.SetActive(false);
			canvas.transform.Find("Footer(Clone)").gameObject.SetActive(false);
		}

		gameManager.AddAppLaunchCount ();

		gameManager.QuestClearCheck();

		// The background drifts every frame by a fixed world-space step rather than a per-second
		// rate, so it drifts faster at higher frame rates.
		posBgs = _bgs.localPosition;
		_bgs.gameObject.SetActive (true);
		this.UpdateAsObservable ().Subscribe (_ => 
		{
			MoveBg(_bgs, -0.005f, 0.003f);
		});

		// Heart slots imgHP17 to imgHP24 under imgHPBase each get the looping icon animation on
		// their inner imgHP image.
		for(var slotNo = 17; slotNo <= 24; slotNo++)
		{
			var mImgHPBg = imgHPBase.transform.Find("imgHP" + slotNo).GetComponent<Image>();
			var mImgHP = mImgHPBg.transform.Find("imgHP").GetComponent<Image>();
			StartHeartLoopAnimation(mImgHP);
		}
		

	}

	/// <summary>
	/// Reached through the notification of the same name once the first-launch name dialog is done.
	/// It opens the prologue scenario and reshows what Awake hid, except the gacha button, which
	/// ShowStartDash turns on from group tutorial step 11.
	/// </summary>
	public void UserNameDialogFirstLaunchCallback()
	{
		GameObject loadingObject = ScenarioDialogCreator.CreateDialog("prologue", 0, 1, 0, 0, 1);
		GameObject.Instantiate(loadingObject, canvas.transform);
		_page1.gameObject.SetActive(true);
		_page2.gameObject.SetActive(true);
		_imgHeader.gameObject.SetActive(true);
		_pager.gameObject.SetActive(true);
		canvas.transform.Find("Footer(Clone)").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// pageNo follows the SetPages convention: it names the page being left, so 1 shows _page2.
	/// </summary>
	void OnArrowClick(int pageNo)
	{
		if (isSwiping)
		{
			return;
		}
		Debug.Log("OnArrowClick " + pageNo);
		AudioManager.Instance.PlaySE("sounds/ses/button00",null);
		SetPages (pageNo);
	}

	/// <summary>
	/// Taps on a locked character are ignored. For an open one, the tap either enters the
	/// character's talk scene or, while a reply is still waiting, spends a heart on the
	/// immediate-message point.
	/// </summary>
	void OnPersonClick(int charaID)
	{
		var isOpen = gameManager.IsSingleCharacterOpen(charaID);
		if (!isOpen)
		{
			return;
		}
		Debug.Log("OnPersonClick " + charaID);


		GameObject pageObj = null;
		int imgBgNo = 1;

		// Characters 1-2 sit under imgBg1 and 3-4 under imgBg2 on _page1; 5-6 sit under imgBg3 and
		// 7-8 under imgBg4 on _page2.
		switch (charaID)
		{
			case 1:
			case 2:
				pageObj = _page1;
				imgBgNo = 1;
				break;
			case 3:
			case 4:
				pageObj = _page1;
				imgBgNo = 2;
				break;
			case 5:
			case 6:
				pageObj = _page2;
				imgBgNo = 3;
				break;
			case 7:
			case 8:
				pageObj = _page2;
				imgBgNo = 4;
				break;
		}
		var _imgBg = pageObj.transform.Find("imgBg" + imgBgNo).GetComponent<Image>();
		var btnChara = _imgBg.transform.Find("btnChara" + charaID).GetComponent<Button>();
		var hearts = btnChara.transform.Find("hearts").GetComponent<RectTransform>();

		SetImmediatelyPoint(hearts, gameManager.GetSingleLimeImmediatelyMessagePoint(charaID));

		// The point is read before the heart is spent, so the skip threshold below compares the
		// pre-tap value.
		var immediatelypoint = gameManager.GetSingleLimeImmediatelyMessagePoint(charaID);
		var currentLimeJson = gameManager.GetCurrentSingleLime(charaID);

		int blockNo = (int)currentLimeJson["intBlockNo"];
		int choiceNo = (int)currentLimeJson["intChoiceNo"];
		int progress = (int)currentLimeJson["intProgress"];

		var latency = gameManager.GetSingleLimeBlockLatency(charaID, blockNo);
		var prevChoiceJson = gameManager.GetPrevSingleLimeBlockChoiceProgInfo(charaID, blockNo, choiceNo, progress);
		var ServerPostTimePrevChoice = DateTimeServer.GetDateTime((string)prevChoiceJson["strPostTime"]);
		var isPassed = Common.LatencyHassPassed(latency, ServerPostTimePrevChoice);
		var endingNo = gameManager.GetCurrentSingleLimeEnding(charaID);

		// Still waiting means the latency since the previous post has not elapsed, a choice is set
		// (choiceNo not 0) and no ending is reached. Every other state opens the talk scene.
		if (!isPassed && choiceNo != 0 && endingNo == 0)
		{
			// 代用ポイントからして消費できるか
			int hp = gameManager.GetHP();
			// With zero HP the tap does nothing.
			if (hp >= 1)
			{
				AudioManager.Instance.PlaySE("sounds/ses/tap",null);
				gameManager.MinusHP(1);
				gameManager.AddSingleLimeImmediatelyMessagePoint(charaID, 1);
				SetImmediatelyPoint(hearts, gameManager.GetSingleLimeImmediatelyMessagePoint(charaID));

				SetHP();
				// hp holds the value from before MinusHP, so hp == 1 means the last heart was just
				// spent, which is when the video recovery button may be offered.
				if (hp == 1)
				{
					ShowMovieHPRecoveryButton();
				}

				// Example: taps raise the point from 0 to 9. The tenth paid tap reads 9 here, adds
				// one more, and then the wait is skipped: the rest of the choice's posts get their
				// times, the character moves to its next block with latency 1, the point resets to
				// 0 and the page is redrawn.
				if (immediatelypoint >= 9)
				{
					// 代用ポイント消費
					gameManager.postCheckEnabled = false;
					// Post times are filled from progress index 1 up to one below the choice's
					// entry count; index 0 is left as it is.
					var singleLimeProgJson = gameManager.GetSingleLime(charaID);
					var singleLimeBlockJson = singleLimeProgJson["Block" + blockNo];
					// 未取得のPostDateを配置
					for (int i = 1; i < singleLimeBlockJson["Choice" + choiceNo].Count; i++)
					{
						gameManager.SetSingleLimeBlockChoiceProgPostedTime(charaID, blockNo, choiceNo, i);
					}
					gameManager.SetSingleLimeNextBlock(charaID);
					gameManager.SetSingleLimeBlockLatency(charaID, blockNo, 1);
					gameManager.SetSingleLimeImmediatelyMessagePoint(charaID, 0);

					SetImmediatelyPoint(hearts, gameManager.GetSingleLimeImmediatelyMessagePoint(charaID));
					SetPages(page);
				}
			}
		}
		else
		{
			AudioManager.Instance.PlaySE("sounds/ses/tap",null);
			// The fade dialog is opened and postCheckEnabled is turned off before leaving the
			// scene.
			Instantiate(FadeDialogCreator.CreateDialog("", "", 0), canvas.transform);
			gameManager.postCheckEnabled = false;
			bool assetDLCheck = true;

            // 個別ダウンロード
            var chara = gameManager.GetCharacter(charaID);
            int CacheFileID = (int)chara["CacheFileID"];
            // When the character's cache file is not present, the scene, character ID and that
            // cache ID go to DownloadingScene behind a delayed fade dialog instead of a direct
            // SceneMove.
            if (!CacheFileManager.Instance.Exists(CacheFileID))
            {
				assetDLCheck = false;
				var fadeObj = FadeDialogCreator.CreateDelayDialog("", "", 1f, 1f, 4f, 1f, 1);
				GameObject.Instantiate(fadeObj, Common.GetActiveSceneCanvas().transform);
				int[] CacheFileIDArray = { CacheFileID };
				MultiSceneManager.Instance.DownloadingScene("TalkScene_Single",charaID, false, false, CacheFileIDArray);
			}

			if (assetDLCheck)
			{
				MultiSceneManager.Instance.SceneMove("TalkScene_Single", charaID);
			}
		}
	}

    /// <summary>
    /// Decides whether to offer the video heart recovery after the last heart is spent.
    /// </summary>
    void ShowMovieHPRecoveryButton()
    {
		//もし動画リワードレートがgudmから送られてこなかったら
		//70%の確率で出すようにする。これはハードコーディング

		int mrvRate = CallerelManager.Instance.GetFrequency(Callerel.AdType.VIDEO, 0);
		if(mrvRate == -99) //送られてこなかった場合
        {
			mrvRate = 70;
		}

		// Unity's integer Random.Range excludes its max, so rnd is 1 to 99. A rate of 70 shows the
		// button for 70 of those 99 values; any rate of 99 or more always passes and 0 or less
		// never does.
		int rnd = UnityEngine.Random.Range(1, 100);
		if (rnd <= mrvRate)
		{
			if (VideoAdManager.Instance.isReadyPlayMovie()) //リワード動画再生可能
			{
				_btnMovieHPRecovery.gameObject.SetActive(true);
				// The button starts at x -508 and slides to -320 over 0.6 seconds. If the roll
				// passes but no video is ready, the button's state is left unchanged.
				_btnMovieHPRecovery.transform.localPosition = new Vector3(-508f, _btnMovieHPRecovery.transform.localPosition.y);
				_btnMovieHPRecovery.transform.DOLocalMoveX(-320f, 0.6f);
			}
		}
		else
		{
			_btnMovieHPRecovery.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// firstTime is true only for the listener SetGroupButton attaches while
	/// hasPassedFirstTimeGroup is still false.
	/// </summary>
	void OnGroupClick(int groupID, bool firstTime = false)
	{
		if (gameManager.GetSingleTutorial() >= (int)SingleTutorialState.START_TIME && gameManager.GetSingleTutorial() <= (int)SingleTutorialState.END_COMMENT)
		{
			Debug.Log("個人チュートリアル中");
			GameObject loadingObject = CommonDialogCreator.CreateDialog("TutorialSingleForceAlert", 0);
			GameObject.Instantiate(loadingObject, Common.GetActiveSceneCanvas().transform);
			return;
		}
		// Once the group tutorial state equals END, group taps only show the part-time tutorial
		// prompt.
		if (gameManager.GetFinishedGroupTutorial() == (int)GroupTutorialState.END)
		{
			GameObject loadingObject = CommonDialogCreator.CreateDialog("PartTimeTutorialPrompt", 0);
			GameObject.Instantiate(loadingObject, Common.GetActiveSceneCanvas().transform);
			return;
		}
		Debug.Log("OnGroupClick " + groupID);
		GameObject pageObj = null;
		// Groups 1 and 2 are on _page1; any other ID is looked up on _page2. The imgBg and
		// btnGroup suffixes equal the group ID.
		switch (groupID)
		{
			case 1:
			case 2:
				pageObj = _page1;
				break;
			default:
				pageObj = _page2;
				break;
		}
		var _imgBg = pageObj.transform.Find("imgBg" + groupID).GetComponent<Image>();
		var btnGroup = _imgBg.transform.Find("btnGroup" + groupID).GetComponent<Button>();
		var imgBatch = btnGroup.transform.Find("imgBatch").GetComponent<Image>();
		var imgBalloon = btnGroup.transform.Find("imgBalloon").GetComponent<Image>();
		var hearts = imgBalloon.transform.Find("hearts").GetComponent<RectTransform>();
		var txtBalloon = imgBalloon.transform.Find("txtBalloon").GetComponent<Text>();
		var immediatelypoint = gameManager.GetGroupLimeImmediatelyMessagePoint(groupID);

		var currentLimeJson = gameManager.GetCurrentGroupLime(groupID);
		int blockNo = (int)currentLimeJson["intBlockNo"];
		int choiceNo = (int)currentLimeJson["intChoiceNo"];
		int progress = (int)currentLimeJson["intProgress"];

		var latency = gameManager.GetGroupLimeBlockLatency(groupID, blockNo);
		var endingNo = gameManager.GetCurrentGroupLimeEnding(groupID);
		bool isPassed = false;
		bool prog0 = false;
		// When not firstTime, a set choice (choiceNo not 0) forces isPassed false, so the tap goes
		// to the heart-spending branch; with no choice, first-time passage decides. When
		// firstTime, first-time passage alone decides.
		if (!firstTime)
		{
			if(choiceNo != 0)//選択肢が選ばれてから
            {
				isPassed = false;//待機解除
				prog0 = true;
			}
            else
            {
				isPassed = gameManager.hasPassedFirstTimeGroup(groupID);
			}
		}
        else
        {
			isPassed = gameManager.hasPassedFirstTimeGroup(groupID);
			if (choiceNo == 0)
			{
				prog0 = true;
			}
		}
		// While this group's prologue (index groupID - 1) is unread, a force_open_g flag of 1 or
		// more sends the tap straight to the group talk. The flag is set below when points are
		// spent at block 0.
		if (!gameManager.IsReadScenario("prologue", groupID - 1) && PlayerPrefs.GetInt("force_open_g" + groupID, 0) >= 1)
        {
            // assetBundle check
            bool assetDLCheck = true;
            // Group 1 has no cache check; group N from 2 up needs cache file N - 1, so group 3
            // checks cache 2.
            if (groupID >= 2)
            {
                var assetCacheFileID = groupID - 1;
                if (!CacheFileManager.Instance.Exists(assetCacheFileID))
                {
					assetDLCheck = false;
					var fadeObj = FadeDialogCreator.CreateDelayDialog("", "", 1f, 1f, 4f, 1f, 1);
					GameObject.Instantiate(fadeObj, Common.GetActiveSceneCanvas().transform);
					int[] CacheFileIDArray = { assetCacheFileID };
					MultiSceneManager.Instance.DownloadingScene("TalkScene_Group", groupID, false, false, CacheFileIDArray);
				}
            }

			if (assetDLCheck)
			{
				MultiSceneManager.Instance.SceneMove("TalkScene_Group", groupID);
			}
			
			return;
        }
		//待ち時間を超えて選択肢がセットされていればダイアログ選択ができる
		if (isPassed || endingNo != 0 || blockNo == gameManager.GetGroupLimeMaxBlock(groupID))
		{
			// Reached when the wait has passed, an ending exists, or the current block equals the
			// group's maximum block.
			Instantiate(FadeDialogCreator.CreateDialog("", "", 0), canvas.transform);
            AudioManager.Instance.PlaySE("sounds/ses/tap",null);
			gameManager.postCheckEnabled = false;
			bool assetDLCheck = true;

			// assetBundle check
			if (groupID >= 2)
            {
                var assetCacheFileID = groupID -1;
                if (!CacheFileManager.Instance.Exists(assetCacheFileID))
                {
					assetDLCheck = false;
					var fadeObj = FadeDialogCreator.CreateDelayDialog("", "", 1f, 1f, 4f, 1f, 1);
					GameObject.Instantiate(fadeObj, Common.GetActiveSceneCanvas().transform);
					int[] CacheFileIDArray = { assetCacheFileID };
					MultiSceneManager.Instance.DownloadingScene("TalkScene_Group", groupID, false, false, CacheFileIDArray);
				}
            }

			if (assetDLCheck)
			{
				MultiSceneManager.Instance.SceneMove("TalkScene_Group", groupID);
			}

		}
        else
        {
			// 代用ポイントからして消費できるか
			int hp = gameManager.GetHP();
			if (hp >= 1)
			{
				AudioManager.Instance.PlaySE("sounds/ses/tap",null);
				// At group tutorial step 3 the point is added without deducting a heart, although
				// one heart is still required to get here.
				if (gameManager.GetFinishedGroupTutorial() != 3)
				{
					gameManager.MinusHP(1);
				}
				gameManager.AddGroupLimeImmediatelyMessagePoint(groupID, 1);
				SetImmediatelyPoint(hearts, gameManager.GetGroupLimeImmediatelyMessagePoint(groupID));

				SetHP();
				if (hp == 1)
				{
					ShowMovieHPRecoveryButton();
				}
				// Same threshold as characters: the tenth paid tap from 0 reads 9 here. At block 1
				// or more, posts are filled and the group moves to its next block; at block 0 the
				// force_open flag is set instead.
				if (immediatelypoint >= 9)
				{
					gameManager.postCheckEnabled = false;
					// 代用ポイント消費
					if (blockNo >= 1)
					{
						var groupLimeProgJson = gameManager.GetGroupLime(groupID);
						var groupLimeBlockJson = groupLimeProgJson["Block" + blockNo];
						// 未取得のPostDateを配置
						for (int i = 1; i < groupLimeBlockJson["Choice" + choiceNo].Count; i++)
						{
							gameManager.SetGroupLimeBlockChoiceProgPostedTime(groupID, blockNo, choiceNo, i);
						}
						gameManager.SetGroupLimeNextBlock(groupID);
					}
                    else
                    {
						PlayerPrefs.SetInt("force_open_g" + groupID, 1);
					}
					
					
					gameManager.SetGroupLimeBlockLatency(groupID, blockNo, 1);
					gameManager.SetGroupLimeImmediatelyMessagePoint(groupID, 0);
					SetImmediatelyPoint(hearts, gameManager.GetGroupLimeImmediatelyMessagePoint(groupID));
					SetPages(page);
					// The start dash (group tutorial step 3, taps without hearts) ends with its first skip.
					if (gameManager.GetFinishedGroupTutorial() == 3)
					{
						Instantiate(CommonDialogCreator.CreateDialog("StartDashEnd", 0), canvas.transform);
					}
				}
			}
		}
	}

	/// <summary>
	/// Cross-fades from invisible to visible. Nothing happens while the tutorial gray overlay is
	/// active, and isSwiping is then left unchanged.
	/// </summary>
	void SetVisiblePage(Transform visible,Transform invisible)
	{
		if (_imgTutorialGray.gameObject.activeSelf)
		{
			return;
		}
		// Set before the sequence is built; only the OnComplete callback clears it.
		isSwiping = true;
		CanvasGroup[] visibleCg = visible.GetComponentsInChildren<CanvasGroup>();
		CanvasGroup[] inVisibleCg = invisible.GetComponentsInChildren<CanvasGroup>();
		fadeSeq = DOTween.Sequence();
		// Fade-outs are joined, so all outgoing groups fade together from the start. Below group
		// tutorial step 2 the duration is 0 and the switch is instant.
		for (int i = 0; i < inVisibleCg.Length; i++)
        {
            if (gameManager.GetFinishedGroupTutorial() <= 1)
            {
				fadeSeq.Join(inVisibleCg[i].DOFade(0f, 0f)).SetEase(Ease.Linear);
			}
            else
            {
				fadeSeq.Join(inVisibleCg[i].DOFade(0f, 0.25f)).SetEase(Ease.Linear);
			}
        }

		// Fade-ins are appended, so incoming groups fade one after another. Example: 3 incoming
		// groups at 0.25 s each end 0.25 + 3 × 0.25 = 1 s after the start.
		for (int i = 0; i < visibleCg.Length; i++)
		{
            if (gameManager.GetFinishedGroupTutorial() <= 1)
            {
				fadeSeq.Append(visibleCg[i].DOFade(1f, 0f)).SetEase(Ease.Linear);
			}
            else
            {
				fadeSeq.Append(visibleCg[i].DOFade(1f, 0.25f)).SetEase(Ease.Linear);
			}			
		}
		// The outgoing page stops taking taps as the fade starts. The incoming page takes taps
		// again only once the whole sequence completes.
		fadeSeq.OnStart(() =>
        {
            for (int i = 0; i < inVisibleCg.Length; i++)
            {
				inVisibleCg[i].blocksRaycasts = false;
			}
		});
		fadeSeq.OnComplete(() =>
		{
			isSwiping = false;
			for (int i = 0; i < visibleCg.Length; i++)
            {
				visibleCg[i].blocksRaycasts = true;
			}
		});
	}

	/// <summary>
	/// Shows the page opposite pageNo (1 shows _page2, 2 shows _page1) and redraws all of its
	/// buttons. With change false the fade is skipped, which the periodic refresh uses.
	/// </summary>
	void SetPages(int pageNo, bool change = true)
	{
		page = pageNo;
		int oldCurrentPage = currentPage;

		GameObject currentPageObj = null;
		// Any pageNo other than 1 or 2 still updates page, but leaves currentPageObj null and
		// returns below without drawing.
		switch (pageNo)
		{
			case 1:
				if (change)
				{
					SetVisiblePage(_page2.transform, _page1.transform);
				}
				
				currentPageObj = _page2;
				currentPage = 2;
				break;
			case 2:
				if (change)
				{
					SetVisiblePage(_page1.transform, _page2.transform);
				}
			
				currentPageObj = _page1;
				currentPage = 1;
				break;
		}

		

        // Nothing below runs unless pageNo was 1 or 2.
        if (currentPageObj == null)
        {
			return;
        }
		int imgBgNo1 = 1;
		int imgBgNo2 = 2;
		int charaID1 = 1;
		int charaID2 = 2;
		int charaID3 = 3;
		int charaID4 = 4;
		// Page 2 holds backgrounds and groups 3-4 and characters 5-8; the group ID equals the
		// imgBg number.
		if (currentPage == 2)
        {
			imgBgNo1 = 3;
			imgBgNo2 = 4;
			charaID1 = 5;
			charaID2 = 6;
			charaID3 = 7;
			charaID4 = 8;
		}

		Button btnChara1 = null;
		Button btnChara2 = null;
		Button btnChara3 = null;
		Button btnChara4 = null;
		

		var _imgBg1 = currentPageObj.transform.Find("imgBg" + imgBgNo1).GetComponent<Image>();
		var btnGroup1 = _imgBg1.transform.Find("btnGroup" + imgBgNo1).GetComponent<Button>();
		SetGroupButton(imgBgNo1, btnGroup1);

		btnChara1 = _imgBg1.transform.Find("btnChara" + charaID1).GetComponent<Button>();
		btnChara2 = _imgBg1.transform.Find("btnChara" + charaID2).GetComponent<Button>();

		var _imgBg2 = currentPageObj.transform.Find("imgBg" + imgBgNo2).GetComponent<Image>();
		var btnGroup2 = _imgBg2.transform.Find("btnGroup" + imgBgNo2).GetComponent<Button>();
		SetGroupButton(imgBgNo2, btnGroup2);
		btnChara3 = _imgBg2.transform.Find("btnChara" + charaID3).GetComponent<Button>();
		btnChara4 = _imgBg2.transform.Find("btnChara" + charaID4).GetComponent<Button>();

		// Each slot's unlock particle is chosen by screen corner, so a character's particle
		// depends on its position on the page, not on its ID.
		SetSingleButton(charaID1, btnChara1, _particleTopLeft);
		SetSingleButton(charaID2, btnChara2, _particleTopRight);
		SetSingleButton(charaID3, btnChara3, _particleBottomLeft);
		SetSingleButton(charaID4, btnChara4, _particleBottomRight);

		SetPager();

		SetBatchVisible();

		// The jump and slope animations on both groups' badges and balloons restart only when the
		// visible page actually changed, not on periodic redraws.
		if (oldCurrentPage != currentPage)
        {
			var imgBatch1 = btnGroup1.transform.Find("imgBatch").GetComponent<Image>();
			imgBatch1.GetComponent<Animation>().Stop();
			imgBatch1.GetComponent<Animation>().Play("JumpItem");

			var imgPrologueBatch1 = btnGroup1.transform.Find("imgPrologueBatch").GetComponent<Image>();
			imgPrologueBatch1.GetComponent<Animation>().Stop();
			imgPrologueBatch1.GetComponent<Animation>().Play("JumpItem");

			var imgBatch2 = btnGroup2.transform.Find("imgBatch").GetComponent<Image>();
			imgBatch2.GetComponent<Animation>().Stop();
			imgBatch2.GetComponent<Animation>().Play("JumpItem");

			var imgPrologueBatch2 = btnGroup2.transform.Find("imgPrologueBatch").GetComponent<Image>();
			imgPrologueBatch2.GetComponent<Animation>().Stop();
			imgPrologueBatch2.GetComponent<Animation>().Play("JumpItem");

			var imgBalloon1 = btnGroup1.transform.Find("imgBalloon").GetComponent<Image>();
			imgBalloon1.GetComponent<Animation>().Stop();
			imgBalloon1.GetComponent<Animation>().Play("Slope");

			var imgBalloon2 = btnGroup2.transform.Find("imgBalloon").GetComponent<Image>();
			imgBalloon2.GetComponent<Animation>().Stop();
			imgBalloon2.GetComponent<Animation>().Play("Slope");
		}
		// Header buttons are turned on from group tutorial step 11; ShowStartDash turns them off
		// at step 3.
		if (gameManager.GetFinishedGroupTutorial() >= 11)
        {
			_imgHeader.transform.Find("headerBtns").gameObject.SetActive(true);
		}
		
		// Runs last so that the tutorial overlays take effect after the buttons are redrawn.
		ShowStartDash();
	}

	/// <summary>
	/// Redraws one group button for its state: locked, open but before first passage, or in
	/// progress. It also replaces the click listener each time so listeners do not pile up across
	/// redraws.
	/// </summary>
	void SetGroupButton(int groupID, Button btnGroup)
	{
		var RectBtnGroup = btnGroup.GetComponent<RectTransform>();
		RectBtnGroup.localScale = new Vector3(1, 1);
		var imgBalloon = btnGroup.transform.Find("imgBalloon").GetComponent<Image>();
		var imgBatch = btnGroup.transform.Find("imgBatch").GetComponent<Image>();
		var imgPrologueBatch = btnGroup.transform.Find("imgPrologueBatch").GetComponent<Image>();
		var hearts = imgBalloon.transform.Find("hearts").GetComponent<RectTransform>();
		var txtBalloon = imgBalloon.transform.Find("txtBalloon").GetComponent<Text>();

		var imgRetry = imgBalloon.transform.Find("imgRetry").GetComponent<Image>();
		var imgClear = imgBalloon.transform.Find("imgClear").GetComponent<Image>();
		var imgComplete = imgBalloon.transform.Find("imgComplete").GetComponent<Image>();
		var imgLock = btnGroup.transform.Find("imgLock").GetComponent<Image>();
		// The tutorial copy of group 1 is named btnTutorialGroup1, so the recursive call below
		// skips this block and cannot loop.
		if (groupID == 1)
		{
			if (!btnGroup.name.Equals("btnTutorialGroup1")){
				if (gameManager.GetFinishedGroupTutorial() >= 1)
				{
					// チュートリアル完了
					gameManager.setIsThereDialog(false);
					_imgTutorialGray.gameObject.SetActive(false);
				}
                else
                {
					//チュートリアル未完了
					if (gameManager.IsReadScenario("prologue", 0))
					{
						gameManager.setIsThereDialog(true);
						if (!_imgTutorialGray.gameObject.activeSelf)
						{
							_imgTutorialGray.transform.SetAsLastSibling();
							// The group-open dialog is scheduled only when the gray overlay was
							// not already active, so repeated redraws do not queue it again.
							DOVirtual.DelayedCall(0.8f, () =>
							{
								_TutorialGroupOpenDialog.gameObject.SetActive(true);
								_TutorialGroupOpenDialog.transform.SetAsLastSibling();
							});
						}
						_imgTutorialGray.gameObject.SetActive(true);
                        // The overlay holds its own copy of the group 1 button, drawn with the
                        // same rules so it matches the real one.
                        var tutorialBtnGroup = _imgTutorialGray.transform.Find("btnTutorialGroup1").GetComponent<Button>();
                        SetGroupButton(1, tutorialBtnGroup);
					}
				}
			}
		}
		// Status icons and tint are reset first; each state below turns on only what it needs.
		imgRetry.gameObject.SetActive(false);
		imgClear.gameObject.SetActive(false);
		imgComplete.gameObject.SetActive(false);
		imgLock.gameObject.SetActive(false);
		btnGroup.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);

		bool hasPassedFirstTimeGroup = gameManager.hasPassedFirstTimeGroup(groupID);
		bool isOpen = gameManager.IsGroupOpen(groupID);
		// A locked group gets no listener, a lock icon, 0.6 gray tint and hidden hearts and
		// balloon.
		if (!isOpen)
		{
			btnGroup.onClick.RemoveAllListeners();
			imgBatch.gameObject.SetActive(false);
			imgBalloon.gameObject.SetActive(false);
			imgLock.gameObject.SetActive(true);
			btnGroup.GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f, 1f);


			foreach (Transform child in hearts.transform)
			{
				var img = child.GetComponent<Image>();
				img.gameObject.SetActive(false);
			}
		}
		else if(!hasPassedFirstTimeGroup)
		{
			// Open but first passage not reached: the tap goes to OnGroupClick with firstTime true
			// and the balloon shows the stored point hearts.
			imgBatch.gameObject.SetActive(false);
			btnGroup.onClick.RemoveAllListeners();
			if (!hasPassedFirstTimeGroup)
			{
				btnGroup.onClick.AddListener(() =>
				{
					OnGroupClick(groupID,true);
				});
				imgBalloon.gameObject.SetActive(true);
				foreach (Transform child in hearts.transform)
				{
					var img = child.GetComponent<Image>();
					img.gameObject.SetActive(true);
				}
				SetImmediatelyPoint(hearts, gameManager.GetGroupLimeImmediatelyMessagePoint(groupID));
			}
			else
			{
				imgBalloon.gameObject.SetActive(false);
				foreach (Transform child in hearts.transform)
				{
					var img = child.GetComponent<Image>();
					img.gameObject.SetActive(false);
				}
				imgPrologueBatch.gameObject.SetActive(true);
				imgBatch.gameObject.SetActive(false);
			}
			// With force_open set and the group's prologue unread, the listener is replaced by a
			// non-firstTime one, and the prologue badge replaces the balloon.
			if (isOpen && PlayerPrefs.GetInt("force_open_g" + groupID, 0)>= 1)
			{
				// prev_scenarioまだ消化してないならそっち
				bool prev_scenarioReaded = gameManager.IsReadScenario("prologue", groupID - 1);
				if (!prev_scenarioReaded)
                {
					btnGroup.onClick.RemoveAllListeners();
					btnGroup.onClick.AddListener(() =>
					{
						OnGroupClick(groupID);
					});
					imgPrologueBatch.gameObject.SetActive(true);
					imgBalloon.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			imgBalloon.gameObject.SetActive(true);
			btnGroup.onClick.RemoveAllListeners();
			btnGroup.onClick.AddListener(() =>
			{
				OnGroupClick(groupID);
			});

			// An unread prologue shows only the prologue badge and returns before the sprite
			// update, so the button keeps its earlier sprite.
			var readed = gameManager.IsReadScenario("prologue", groupID - 1);
			if (readed)
			{
				imgPrologueBatch.gameObject.SetActive(false);
			}
			else
			{
				imgBalloon.gameObject.SetActive(false);
				imgPrologueBatch.gameObject.SetActive(true);
				imgBalloon.gameObject.SetActive(false);
				return;
			}
			// Turns imgBatch on when a new message is ready and returns that result.
			bool isReadyLIME = SetGroupLIMEBatchVisible(groupID,imgBatch);
			// In the hearts test below, && binds before ||: hearts hide when a message is ready,
			// or the run is finished with an ending, or the ending is a bad end.
			int endingNo = gameManager.GetCurrentGroupLimeEnding(groupID);
			//結果をまだ見ていない
			if (isReadyLIME || endingNo != (int)GroupLimeEnding.Playing && gameManager.IsGroupLimeFinish(groupID) || endingNo == (int)GroupLimeEnding.BadEnd)
			{
				foreach (Transform child in hearts.transform)
				{
					var img = child.GetComponent<Image>();
					img.gameObject.SetActive(false);
				}
			}
			else
			{
				foreach (Transform child in hearts.transform)
				{
					var img = child.GetComponent<Image>();
					img.gameObject.SetActive(true);
				}
				SetImmediatelyPoint(hearts, gameManager.GetGroupLimeImmediatelyMessagePoint(groupID));
			}

			// The new-message badge and the balloon are never shown together.
			if (imgBatch.gameObject.activeSelf)
				imgBalloon.gameObject.SetActive(false);

			// Retry shows for a finished run with an ending or a bad end; clear and complete may
			// replace it below.
			if (endingNo != (int)GroupLimeEnding.Playing && gameManager.IsGroupLimeFinish(groupID) || endingNo == (int)GroupLimeEnding.BadEnd)
			{
				imgRetry.gameObject.SetActive(true);
				imgClear.gameObject.SetActive(false);
				imgComplete.gameObject.SetActive(false);
			}		

			//クリアフラグ
			var scenarioName = "home_group{0:00}";
			var groupJson = gameManager.GetGroup(groupID);
			int charID1 = (int)groupJson["character1"];
			int charID2 = (int)groupJson["character2"];

			// Clear and complete marks are only considered when both member characters are open,
			// the MiddleRoot ending has been reached and the group's scenario index 0 has been
			// read.
			if (gameManager.IsSingleCharacterOpen(charID1) && gameManager.IsSingleCharacterOpen(charID2))
			{
				// グループ終わって
				bool[] isGroupEnded = { gameManager.IsGroupEndingRoot(groupID, (int)GroupLimeEnding.MiddleRoot) };
				// グループはトゥービーが読まれいるか
				var groupEndedAndScenario = isGroupEnded[0] && gameManager.IsReadScenario(string.Format("group{0:00}", groupID), 0);

				if (groupEndedAndScenario)
				{
					bool[] bgImgChange = { gameManager.IsGroupBadEndComp(groupID) };
					if (bgImgChange[0])
					{
						if (endingNo != (int)GroupLimeEnding.Playing && gameManager.IsGroupLimeFinish(groupID) || endingNo == (int)GroupLimeEnding.BadEnd)
						{
							scenarioName = "home_group{0:00}_on";
							imgRetry.gameObject.SetActive(false);
							imgClear.gameObject.SetActive(true);
							imgComplete.gameObject.SetActive(false);
						}
					}

					// All seven must hold: each member has the HappyEnd and NormalEnd routes and
					// has read chara scenario index 3, plus the group bad-end check for both.
					// Complete then replaces the clear or retry icon and empties the balloon text.
					bool[] bgImgCompChange = {
						gameManager.IsSingleCharacterEndingRoot(charID1, (int)SingleLimeEnding.HappyEnd),
						gameManager.IsReadScenario(string.Format("chara{0:00}", charID1), 3),
						gameManager.IsSingleCharacterEndingRoot(charID1, (int)SingleLimeEnding.NormalEnd),
						
						gameManager.IsSingleCharacterEndingRoot(charID2, (int)SingleLimeEnding.HappyEnd),
						gameManager.IsReadScenario(string.Format("chara{0:00}", charID2), 3),
						gameManager.IsSingleCharacterEndingRoot(charID2, (int)SingleLimeEnding.NormalEnd),
						gameManager.IsGroupBadEndComp(groupID,charID1,charID2)
						};
					if (bgImgCompChange[0] && bgImgCompChange[1] && bgImgCompChange[2] &&
						bgImgCompChange[3] && bgImgCompChange[4] && bgImgCompChange[5] && bgImgCompChange[6])
					{

						if (endingNo != (int)GroupLimeEnding.Playing && gameManager.IsGroupLimeFinish(groupID) || endingNo == (int)GroupLimeEnding.BadEnd)
						{
							txtBalloon.text = string.Empty;
							imgComplete.gameObject.SetActive(true);
							imgRetry.gameObject.SetActive(false);
							imgClear.gameObject.SetActive(false);
						}
					}
				}
			}
			// The sprite is loaded from the home atlas by the formatted name.
			string fileName = string.Format(scenarioName, groupID);
			btnGroup.image.sprite = _atlasHome.GetSprite(fileName);
		}
	}
	/// <summary>
	/// Redraws one character button for its open state, ending, waiting state and hurdle, and plays
	/// the unlock effect once.
	/// </summary>
	void SetSingleButton(int characterID, Button button, GameObject particle)
	{
		var RectButton = button.GetComponent<RectTransform>();
		RectButton.localScale = new Vector3(1, 1);

		// The listener is replaced on every redraw so only one OnPersonClick is attached.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() =>
		{
			OnPersonClick(characterID);
		});

        var imgPrologueBatch = button.transform.Find("imgPrologueBatch").GetComponent<Image>();
		var txtName = button.transform.Find("txtName").GetComponent<Text>();
		var hearts = button.transform.Find("hearts").GetComponent<RectTransform>();
		var text = button.transform.Find("text").GetComponent<Text>();
		var txtEnd = button.transform.Find("txtEnd").GetComponent<Text>();
		var imgLock = button.transform.Find("imgLock").GetComponent<Image>();

        imgPrologueBatch.gameObject.SetActive(false);

		var isOpen = gameManager.IsSingleCharacterOpen(characterID);
		// Locked buttons cannot be tapped; OnPersonClick checks the open state again on its own.
		button.interactable = isOpen;

		if (!isOpen)
		{
			txtName.gameObject.SetActive(true);
			text.gameObject.SetActive(false);
			txtEnd.gameObject.SetActive(false);
			imgLock.gameObject.SetActive(true);
		}
        else
        {
			txtName.gameObject.SetActive(true);
			text.gameObject.SetActive(false);
			txtEnd.gameObject.SetActive(false);
			imgLock.gameObject.SetActive(false);
		}
		// Two characters share a group: character 5 gives ceil(5/2) = 3, and prologue index 2 is
		// checked. While it is unread, the lock sprite "home_lock_chara05" is used and the lock
		// icon and name are hidden.
		var groupID = (int)System.Math.Ceiling((float)characterID / (float)2);
		Debug.Log("SetSingleButton きゃらID" + characterID + " グループID" + groupID);
		if (!gameManager.IsReadScenario("prologue", groupID - 1))
		{

			var fileName2 = string.Format("home_lock_chara{0:00}",characterID);
			button.GetComponent<Image>().sprite = _atlasHome.GetSprite(fileName2);
			imgLock.gameObject.SetActive(false);
			txtName.gameObject.SetActive(false);
		}

		var imgBatch = button.transform.Find("imgBatch").GetComponent<Image>();
		SetImmediatelyPoint(hearts, gameManager.GetSingleLimeImmediatelyMessagePoint(characterID));

		// An ending hides the hearts and badge and shows the ending label; Playing draws the
		// waiting or new-message state.
		var endingNo = gameManager.GetCurrentSingleLimeEnding(characterID);

		var currentLimeJson = gameManager.GetCurrentSingleLime(characterID);
		int blockNo = (int)currentLimeJson["intBlockNo"];
		int choiceNo = (int)currentLimeJson["intChoiceNo"];
		int progress = (int)currentLimeJson["intProgress"];

		//バッドエンドの場合
		if (endingNo == (int)SingleLimeEnding.BadEnd)
		{
			imgBatch.gameObject.SetActive(false);
			hearts.gameObject.SetActive(false);
			text.gameObject.SetActive(false);
			txtEnd.gameObject.SetActive(true);
			txtEnd.text = "Bad End";
		}
		else if (endingNo == (int)SingleLimeEnding.Playing && (isOpen || blockNo <= gameManager.GetSingleLimeMaxBlock(characterID)))
		{
			// Playing is drawn when the character is open or its block is within the maximum.
			text.gameObject.SetActive(false);
			txtEnd.gameObject.SetActive(false);
			var latency = gameManager.GetSingleLimeBlockLatency(characterID, blockNo);
			var prevChoiceJson = gameManager.GetPrevSingleLimeBlockChoiceProgInfo(characterID, blockNo, choiceNo, progress);
			var ServerTime = DateTimeServer.GetDateTime((string)prevChoiceJson["strPostTime"]);
			var latencyHassPassed = Common.LatencyHassPassed(latency, ServerTime);
			// New message when the latency since the previous post has elapsed or progress is not
			// 1; otherwise the point hearts show.
			if (latencyHassPassed || progress != 1)
            {
				hearts.gameObject.SetActive(false);
				imgBatch.gameObject.SetActive(true);
				text.gameObject.SetActive(true);
				txtEnd.gameObject.SetActive(false);
				text.text = "新着メッセージがあります";
			}
            else
            {
				hearts.gameObject.SetActive(true);
				imgBatch.gameObject.SetActive(false);
			}
			var singleLimeProgJson = gameManager.GetSingleLime(characterID);
			var singleLimeBlockJson = singleLimeProgJson["Block" + blockNo];

			// A block with a Hurdle overrides the text: new message if the hurdle is open, a key
			// item notice if the talk condition is met (with the prologue badge on open buttons),
			// otherwise a not-enough-affection notice.
			if (singleLimeBlockJson["Hurdle"] != null)
            {
				text.gameObject.SetActive(true);
				txtEnd.gameObject.SetActive(false);
				var hurdleJson = singleLimeBlockJson["Hurdle"].AsObject;
				int hurdleNo = (int)hurdleJson["No"];
				var isOpenHurdle = gameManager.IsSingleCharacterHurdleOpen(characterID, hurdleNo);
				if (isOpenHurdle)
                {
					text.text = "新着メッセージがあります";
				}
                else
                {
					if (gameManager.IsClearSingleTalkCondition(characterID, hurdleNo))
                    {
						text.text = "キーアイテムが必要です";
						if (isOpen) {
							imgPrologueBatch.gameObject.SetActive(true);
						}
					}
                    else
                    {
						text.text = "好感度が足りません";
					}						
                }
			}
		}
		else if (endingNo == (int)SingleLimeEnding.HappyEnd)
		{
			imgBatch.gameObject.SetActive(false);
			hearts.gameObject.SetActive(false);
			text.gameObject.SetActive(false);
			txtEnd.gameObject.SetActive(true);
			txtEnd.text = "Happy End";
		}
		else if (endingNo == (int)SingleLimeEnding.NormalEnd)
		{
			imgBatch.gameObject.SetActive(false);
			hearts.gameObject.SetActive(false);
			text.gameObject.SetActive(false);
			txtEnd.gameObject.SetActive(true);
			txtEnd.text = "Normal End";
		}

		// A locked character shows none of the status parts, whatever was set above.
		if (!isOpen)
		{
			hearts.gameObject.SetActive(isOpen);
			text.gameObject.SetActive(isOpen);
			txtEnd.gameObject.SetActive(isOpen);
			imgBatch.gameObject.SetActive(isOpen);
		}
		else
        {
			// The clear sprite needs all four: HappyEnd and NormalEnd routes, chara scenario index
			// 3 read and the single bad-end check.
			var scenarioName = "home_on_chara{0:00}";
			//クリアフラグ
			bool[] bgImgChange = {
				gameManager.IsSingleCharacterEndingRoot(characterID, (int)SingleLimeEnding.HappyEnd),
				gameManager.IsReadScenario(string.Format("chara{0:00}", characterID), 3),
				gameManager.IsSingleCharacterEndingRoot(characterID, (int)SingleLimeEnding.NormalEnd),
				gameManager.IsSingleBadEndComp(characterID)
				};
			if (bgImgChange[0] && bgImgChange[1] && bgImgChange[2] && bgImgChange[3])
            {
				scenarioName = "home_clear_chara{0:00}";
			}
			string fileName = string.Format(scenarioName, characterID);
			button.image.sprite = _atlasHome.GetSprite(fileName);
		}
		// The unlock flag is cleared at once so the effect plays only once. The lock is shown dark
		// at 0.7 alpha and fades out over 2 s after 0.6 s; the particle turns on at 0.4 s and off
		// 3.6 s later.
		if (gameManager._singleCharacterOpenAnimation == characterID)
		{
			gameManager._singleCharacterOpenAnimation = 0;
			//キャラ開放演出
			
			imgLock.DOComplete();
			imgLock.DOKill();
			DOVirtual.DelayedCall(0.4f, () =>
			{
				particle.SetActive(true);
				DOVirtual.DelayedCall(3.6f, () =>
				{
					particle.SetActive(false);
				});
				AudioManager.Instance.PlaySE("sounds/ses/se_cafe_clear",null);
			});
			imgLock.gameObject.SetActive(true);
			imgLock.color = new Color(0.231f, 0.231f, 0.231f, 0.7f);
			imgLock.DOFade(0f, 2f).SetDelay(0.6f).OnComplete(() =>
			{
				imgLock.gameObject.SetActive(false);
			});
		}

		// Buttons are drawn in order 1 to 4. At single tutorial step 2 the first open button
		// advances the step to 3 with its hand hidden, so later open buttons in the same pass show
		// the hand.
		var imgSingleTutorialHand = button.transform.Find("imgSingleTutorialHand").GetComponent<Image>();
        if (gameManager.GetSingleTutorial() == 2 && isOpen)
        {
			imgSingleTutorialHand.gameObject.SetActive(false);
			gameManager.SetSingleTutorial(3);
		}
        else if(gameManager.GetSingleTutorial() == 3 && isOpen)
        {
			imgSingleTutorialHand.gameObject.SetActive(true);
		}
        else
        {
			imgSingleTutorialHand.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Updates the red badges on the present, login bonus and my page buttons.
    /// </summary>
    public void SetBatchVisible()
	{

		var giftImage = _btnPresent.transform.Find("imgBatch").GetComponent<Image>();
		// Gifts from the ad service list and local gifts are added together; one or more turns the
		// present badge on.
		var gifts = CallerelManager.Instance._gifts.Count + gameManager.GetLocalGifts().Count;
		if(gifts >= 1)
        {
			giftImage.gameObject.SetActive(true);
		}
        else
        {
			giftImage.gameObject.SetActive(false);
        }

		var loginBonusImage = _btnLoginBonus.transform.Find("imgBatch").GetComponent<Image>();
		if (MovieAdsManager.Instance.CanShowTodayDailyMovieReward())
        {
			loginBonusImage.gameObject.SetActive(true);
		}
        else
        {
			loginBonusImage.gameObject.SetActive(false);
       }

		var myPageImage = _btnMyPage.transform.Find("imgBatch").GetComponent<Image>();
		var questNotReceivedCount = gameManager.GetQuestNotReceivedCount();
		var newNotice = gameManager.IsNewNotice();
		if (questNotReceivedCount >= 1 || newNotice)
        {
			myPageImage.gameObject.SetActive(true);
		}
        else
        {
			myPageImage.gameObject.SetActive(false);
       }

	}

	/// <summary>
	/// DOKill(true) completes and removes earlier tweens, so repeated calls do not stack loops.
	/// From y 24, a relative jump to an offset of 0 with height 5 repeats every second forever.
	/// </summary>
	private void RunJump(Transform transform)
	{
		transform.DOKill(true);
		transform.SetLocalPositionY(24);
		transform
			.DOLocalJump(new Vector3(0f, 0f), 5f, 1, 1f)
			.SetRelative()
			.SetLoops(-1, LoopType.Restart)
			.Play();
	}

	/// <summary>
	/// Decides the page-change badge by scanning the page not on screen. When page 2 is shown it
	/// checks groups 1-2 and characters 1-4; otherwise groups 3-4 and characters 5-8. It returns at
	/// the first item with something new.
	/// </summary>
	bool SetChangeBtnBatch()
	{
		// Update calls this every frame unless the tutorial overlay is active.
		if (currentPage == 2)
		{
			for (var i = 1; i <= 2; i++)
			{
				var isOpen = gameManager.IsGroupOpen(i);
				if (isOpen) {

					var endingNo = gameManager.GetCurrentGroupLimeEnding(i);
					var currentLimeJson = gameManager.GetCurrentGroupLime(i);
					int blockNo = (int)currentLimeJson["intBlockNo"];
					int choiceNo = (int)currentLimeJson["intChoiceNo"];
					int progress = (int)currentLimeJson["intProgress"];

					var latency = gameManager.GetGroupLimeBlockLatency(i, blockNo);
					var latencyHassPassed = false;
					// Group timing comes from progress 0 of the current choice. When that entry is
					// missing, an error is logged and the badge shows.
					SimpleJSON.JSONNode prevChoiceJson = gameManager.GetGroupLimeBlockChoiceProgInfo(i, blockNo, choiceNo, 0);
					if (prevChoiceJson != null)
					{
						var ServerDateTime = DateTimeServer.GetDateTime((string)prevChoiceJson["strPostTime"]);
						latencyHassPassed = Common.LatencyHassPassed(latency, ServerDateTime);
					}else {
						Debug.LogError("prev prog0がない");
						latencyHassPassed = true;
						return true;
					}
					
					
					//黒バルーンはBatchがでるかもしれないけど赤い言葉がでるだけ
					//なのでスルー
					if (blockNo >= 1)
					{
						// Same rule as SetGroupLIMEBatchVisible: when the latency has passed at
						// progress 1, or at any other progress, an unfinished run with no ending
						// counts as new.
						if (progress == 1 && latencyHassPassed || progress != 1)
						{
							if (endingNo == 0 && !gameManager.IsGroupLimeFinish(i))
							{
								//なにもない時は代用アイコンを表示
								return true;
							}
						}
					}
					// While the group's prologue is unread, a force_open flag or block 0 with
					// first passage done also shows the badge.
					if (!gameManager.IsReadScenario("prologue", i - 1))
					{
						if (PlayerPrefs.GetInt("force_open_g" + i, 0) >= 1)
						{
							return true;
						}
						if (blockNo == 0 && gameManager.hasPassedFirstTimeGroup(i))
						{
							return true;
						}
					}
				}
			}
			// Characters count only with no choice set (choiceNo 0) and no ending, once the wait
			// has passed or progress is not 1.
			for (var i = 1; i <= 4; i++)
			{
				var isOpen = gameManager.IsSingleCharacterOpen(i);
				if (isOpen)
				{
					
					var endingNo = gameManager.GetCurrentSingleLimeEnding(i);
					var currentLimeJson = gameManager.GetCurrentSingleLime(i);
					int blockNo = (int)currentLimeJson["intBlockNo"];
					int choiceNo = (int)currentLimeJson["intChoiceNo"];
					int progress = (int)currentLimeJson["intProgress"];

					// Character timing uses the post before the current progress, unlike groups,
					// which use progress 0.
					var latency = gameManager.GetSingleLimeBlockLatency(i, blockNo);
					var prevChoiceJson = gameManager.GetPrevSingleLimeBlockChoiceProgInfo(i, blockNo, choiceNo, progress);
					var ServerTime = DateTimeServer.GetDateTime((string)prevChoiceJson["strPostTime"]);
					var latencyHassPassed = Common.LatencyHassPassed(latency, ServerTime);
					//黒バルーンはBatchがでるかもしれないけど赤い言葉がでるだけ
					//なのでスルー
					if (latencyHassPassed || progress != 1)
					{
						if (choiceNo == 0 && endingNo == 0)
						{
							//なにもない時は代用アイコンを表示
							return true;
						}
					}
				}
			}
		}else
        {
			// Mirror of the scan above for the other page's groups 3-4.
			for (var i = 3; i <= 4; i++)
			{
				var isOpen = gameManager.IsGroupOpen(i);
				if (isOpen)
				{
					var endingNo = gameManager.GetCurrentGroupLimeEnding(i);
					var currentLimeJson = gameManager.GetCurrentGroupLime(i);
					int blockNo = (int)currentLimeJson["intBlockNo"];
					int choiceNo = (int)currentLimeJson["intChoiceNo"];
					int progress = (int)currentLimeJson["intProgress"];

					var latency = gameManager.GetGroupLimeBlockLatency(i, blockNo);
					var latencyHassPassed = false;
					SimpleJSON.JSONNode prevChoiceJson = gameManager.GetGroupLimeBlockChoiceProgInfo(i, blockNo, choiceNo, 0);
					if (prevChoiceJson != null)
					{
						var ServerDateTime = DateTimeServer.GetDateTime((string)prevChoiceJson["strPostTime"]);
						latencyHassPassed = Common.LatencyHassPassed(latency, ServerDateTime);
					}
					else
					{
						Debug.LogError("prev prog0がない");
						latencyHassPassed = true;
						return true;
					}

					//黒バルーンはBatchがでるかもしれないけど赤い言葉がでるだけ
					//なのでスルー
					if (blockNo >= 1)
					{
						if (progress == 1 && latencyHassPassed || progress != 1)
						{
							if (endingNo == 0 && !gameManager.IsGroupLimeFinish(i))
							{
								//なにもない時は代用アイコンを表示
								return true;
							}
						}
					}
					if (!gameManager.IsReadScenario("prologue", i - 1))
					{
						if (PlayerPrefs.GetInt("force_open_g" + i, 0) >= 1)
						{
							return true;
						}
						if (blockNo == 0 && gameManager.hasPassedFirstTimeGroup(i))
						{
							return true;
						}
					}
				}
			}
			for (var i = 5; i <= 8; i++)
			{
				var isOpen = gameManager.IsSingleCharacterOpen(i);
				if (isOpen)
				{
					var endingNo = gameManager.GetCurrentSingleLimeEnding(i);
					var currentLimeJson = gameManager.GetCurrentSingleLime(i);
					int blockNo = (int)currentLimeJson["intBlockNo"];
					int choiceNo = (int)currentLimeJson["intChoiceNo"];
					int progress = (int)currentLimeJson["intProgress"];

					var latency = gameManager.GetSingleLimeBlockLatency(i, blockNo);
					var prevChoiceJson = gameManager.GetPrevSingleLimeBlockChoiceProgInfo(i, blockNo, choiceNo, progress);
					var ServerTime = DateTimeServer.GetDateTime((string)prevChoiceJson["strPostTime"]);
					var latencyHassPassed = Common.LatencyHassPassed(latency, ServerTime);
					//黒バルーンはBatchがでるかもしれないけど赤い言葉がでるだけ
					//なのでスルー
					if (latencyHassPassed || progress != 1)
					{
						if (choiceNo == 0 && endingNo == 0)
						{
							//なにもない時は代用アイコンを表示
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The page-change button always leads to the other page: when page 1 is shown it calls
	/// OnArrowClick(1), which shows _page2. Skipped while the tutorial overlay is active.
	/// </summary>
	void SetPager()
	{
		if (_imgTutorialGray.gameObject.activeSelf)
		{
			return;
		}
		var pageImageOn1 = _btnPageChange.transform.Find("imgActivePage1").gameObject;
		var pageImageOn2 = _btnPageChange.transform.Find("imgActivePage2").gameObject;
		// Listeners are cleared first so that only one direction is attached.
		_btnPageChange.onClick.RemoveAllListeners();
		if (currentPage == 1)
		{
			_btnPageChange.onClick.AddListener(() =>
			{
				OnArrowClick(1);
			});
			pageImageOn1.SetActive(true);
			pageImageOn2.SetActive(false);
		}
		else
		{
			_btnPageChange.onClick.AddListener(() =>
			{
				OnArrowClick(2);
			});
			pageImageOn1.SetActive(false);
			pageImageOn2.SetActive(true);
		}
	}
    
	/// <summary>
	/// Returns whether the group has a new message, and sets ImageLIME to match when it is given.
	/// With null, it only computes the result.
	/// </summary>
	bool SetGroupLIMEBatchVisible(int groupID, Image ImageLIME = null)
	{
		var endingNo = gameManager.GetCurrentGroupLimeEnding(groupID);
		var currentLimeJson = gameManager.GetCurrentGroupLime(groupID);
		int blockNo = (int)currentLimeJson["intBlockNo"];
		int choiceNo = (int)currentLimeJson["intChoiceNo"];
		int progress = (int)currentLimeJson["intProgress"];
		bool prog0 = false;
		if(progress == 0)
        {
			prog0 = true;
		}
		var latency = gameManager.GetGroupLimeBlockLatency(groupID, blockNo);
		var latencyHassPassed = false;

		// Timing comes from progress 0 of the current choice. If that entry is null,
		// latencyHassPassed stays false, so only progress other than 1 can count as new.
		SimpleJSON.JSONNode prevChoiceJson = gameManager.GetGroupLimeBlockChoiceProgInfo(groupID, blockNo, choiceNo, 0);
		if (prevChoiceJson != null)
		{
			// A post time of "0" counts as new right away, before the ending and finish checks.
			if (!prevChoiceJson["strPostTime"].Equals("0"))
			{
				var ServerTime = DateTimeServer.GetDateTime((string)prevChoiceJson["strPostTime"]);
				latencyHassPassed = Common.LatencyHassPassed(latency, ServerTime);
			}
			else
			{
				latencyHassPassed = true;
				if (ImageLIME != null)
				{
					ImageLIME.gameObject.SetActive(true);
				}
				return true;
			}			
		}
		// Example: progress 2 with no ending and an unfinished run returns true; progress 1 needs
		// the latency to have passed as well.
		if (progress == 1 && latencyHassPassed || progress != 1)
		{
			if (endingNo == 0 && !gameManager.IsGroupLimeFinish(groupID))
			{
				if (ImageLIME != null)
				{
					//新着メッセージがある！
					ImageLIME.gameObject.SetActive(true);
				}
				return true;
			}
		}
		if (ImageLIME != null)
		{
			ImageLIME.gameObject.SetActive(false);
		}
		return false;
	}

	/// <summary>
	/// Reached through notification. Hides the start dash overlay and the group 1 tutorial hand
	/// once the step is no longer 3.
	/// </summary>
	public void StartDashEndUIHidden()
	{
		if (gameManager.GetFinishedGroupTutorial() != 3)
		{
			_imgTutorialStartDash.gameObject.SetActive(false);
			_page1.transform.Find("imgBg1").transform.Find("btnGroup1").transform.Find("imgGroupTutorialHand").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Applies the group tutorial overlays by step. The order of checks matters: up to 8, then 9,
	/// then END, then 11 and above.
	/// </summary>
	public void ShowStartDash()
    {
		int groupTutorialStep = gameManager.GetFinishedGroupTutorial();
		Debug.Log("ShowStartDash チュートリアル" + groupTutorialStep);
		// Any step other than 3 clears the start dash overlay and the hand.
		if (gameManager.GetFinishedGroupTutorial() != 3)
        {
			_imgTutorialStartDash.gameObject.SetActive(false);
			_page1.transform.Find("imgBg1").transform.Find("btnGroup1").transform.Find("imgGroupTutorialHand").gameObject.SetActive(false);
		}
		if (gameManager.GetFinishedGroupTutorial() <= 8)
		{
			// Step 3 shows the start dash overlay and the hand on group 1 and hides the header
			// buttons.
			if(gameManager.GetFinishedGroupTutorial() == 3)
            {
				_imgTutorialStartDash.gameObject.SetActive(true);
				_page1.transform.Find("imgBg1").transform.Find("btnGroup1").transform.Find("imgGroupTutorialHand").gameObject.SetActive(true);
				_imgHeader.transform.Find("headerBtns").gameObject.SetActive(false);
			}
		}else if(gameManager.GetFinishedGroupTutorial() == 9)
        {
			// Step 9 advances to END only while HomeScene is the active scene. The part-time open
			// dialog appears 0.8 s later.
			if (MultiSceneManager.Instance._activeScene.Equals("HomeScene"))
            {
                gameManager.SetFinishedGroupTutorial((int)GroupTutorialState.END);
				
				Observable.Timer(TimeSpan.FromSeconds(0.8f))
                .Subscribe(_ => 
                {

					GameObject parttimeOpenDialog = CommonDialogCreator.CreateDialog("PartTimeOpen", 0);
					GameObject.Instantiate(parttimeOpenDialog, Common.GetActiveSceneCanvas().transform);
				}
                );
                
            }

		}else if(gameManager.GetFinishedGroupTutorial() == (int)GroupTutorialState.END)
        {
			// END shows the part-time hand; steps 11 and up hide it and show the gacha button.
			_imgPartTimeTutorialHand.gameObject.SetActive(true);
        }
        else if(gameManager.GetFinishedGroupTutorial() >= 11)
        {
			_imgPartTimeTutorialHand.gameObject.SetActive(false);
			_btnGacha.gameObject.SetActive(true);
			// Uses the value read at the start of the method. Advancing to 12 here means this
			// block runs only once.
			if(groupTutorialStep == 11)
            {
				Debug.Log("チュートリアル11の時 ホームヘルプダイアログ");

				gameManager.SetFinishedGroupTutorial(12);

				// Input is off for 3.5 s while the opened backgrounds show. Then the help dialog
				// opens at page 1 unless one is already on the canvas.
				var eventSystem = Common.GetActiveSceneEventSystem();
				eventSystem.SetActive(false);
				_imgOpen2Bg.gameObject.SetActive(true);
				_imgOpen3Bg.gameObject.SetActive(true);
				_imgOpen4Bg.gameObject.SetActive(true);

				Observable.Timer(TimeSpan.FromSeconds(3.5f))
				.Subscribe(_ =>
				{
					eventSystem.SetActive(true);
					if (Common.GetActiveSceneCanvas().transform.Find("HomeHelpDialog(Clone)") == null){
						GameObject mLoadingObject = HomeHelpDialogCreator.CreateDialog();
						mLoadingObject.GetComponent<HomeHelpDialog>().SetPagePoint(1);
						GameObject.Instantiate(mLoadingObject, canvas.transform);
					}
				});
                    

			}
		}
    }

	/// <summary>
	/// Only at step 12; moving to 13 makes the bonus one-time.
	/// </summary>
	public void TutorialFinishBonusDialogOpen()
	{
		if (gameManager.GetFinishedGroupTutorial() == 12)
        {
			gameManager.SetFinishedGroupTutorial(13);
			// Each gift ID is the current time string plus "1" or "2", so the two gifts in one
			// call get different IDs.
			gameManager.AddLocalGift("dia", 0, 5, DateTimeServer.GetNowTimeStr() + "1", 4, "チュートリアルクリア");
			gameManager.AddLocalGift("", (int)LocalGiftItemID.HPRecovery, 1, DateTimeServer.GetNowTimeStr() + "2", 4, "チュートリアルクリア");
			_TutorialFinishBonusDialog.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// On resume, isSwiping is cleared so taps are not left blocked by a fade that never completed,
	/// and the page is redrawn with a fade.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {

		} else {
			Debug.Log("HomeSceneバックグラウンドから復帰したよ");
			isSwiping = false;
			SetHomePageUpdate();
		}
	}

	/// <summary>
	/// Flips away and back so the page ends where it was, redrawn with the fade. Example: page 2
	/// calls SetPages(1) and then SetPages(2), leaving page 2 and currentPage 1.
	/// </summary>
	void ScenarioDialogFinishScenario()
	{
		switch (page)
		{
			case 2:
				SetPages (1);
				SetPages (2);
				break;
			case 1:
				SetPages (2);
				SetPages (1);
				break;
		}
	}

	/// <summary>
	/// Redraws the shown page with a fade; reached through notification and on resume.
	/// </summary>
	void SetHomePageUpdate()
	{
		SetPages (page);
	}

	/// <summary>
	/// Observers are matched by these name strings, so renaming a method breaks its notification.
	/// </summary>
	void NotificationAdd()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "SetHomePageUpdate");
		NotificationCenter.DefaultCenter.AddObserver(this, "UserNameDialogFirstLaunchCallback");
		NotificationCenter.DefaultCenter.AddObserver(this, "ScenarioDialogFinishScenario");
		NotificationCenter.DefaultCenter.AddObserver(this, "ShowStartDash");
		NotificationCenter.DefaultCenter.AddObserver(this, "StartDashEndUIHidden");
		NotificationCenter.DefaultCenter.AddObserver(this, "TutorialFinishBonusDialogOpen");
		NotificationCenter.DefaultCenter.AddObserver(this, "ShowContinuousLoginBonusDialog");
		NotificationCenter.DefaultCenter.AddObserver(this, "SetHP");
	}

	/// <summary>
	/// Called when returning to the home scene. It re-registers notifications, hides the video
	/// button and redraws.
	/// </summary>
	public void OnEnableSetPages(int targetPage, string prevSceneName)
	{
		NotificationAdd();
		_btnMovieHPRecovery.gameObject.SetActive(false);

		// A targetPage of 0 keeps the page on screen: currentPage 1 becomes SetPages(2), which
		// shows _page1 again.
		if (targetPage == 0)
		{
            if (currentPage == 1)
            {
				targetPage = 2;
			}else
            {
				targetPage = 1;
			}
		}
		SetPages (targetPage);

		// Any review_group value of 1 or more opens the review dialog on every return.
		int reviewComp = PlayerPrefs.GetInt("review_group", 0);
		if (reviewComp >= 1)
        {
			GameObject reviewDialog = ReviewInquiryDialogCreator.CreateDialog();
			GameObject.Instantiate(reviewDialog, canvas.transform);
		}

		// The login bonus check runs only when coming through EmptyLoadingScene whose saved
		// previous scene is TitleScene or empty.
		if (prevSceneName.Equals("EmptyLoadingScene"))
        {
			var bootPrevScene = PlayerPrefs.GetString("multiscene_empty_prev_scenename","TitleScene");
			if (bootPrevScene.Equals("TitleScene") || string.IsNullOrEmpty(bootPrevScene))
            {
				ShowContinuousLoginBonusDialog();
			}

		}

		SceneChangedTutorialCheck();

		// Restarts the page-change badge bounce; RunJump kills the earlier loop first.
		RunJump(_imgChangeBtnBatch.transform);

		var gachaBtn = _btnGacha.transform;
		if(GameManager.Instance.CanPlay7DaysFreeGacha())
        {
			gachaBtn.Find("imgFreeGachaBalloon").GetComponent<Image>().gameObject.SetActive(true);
		}else
        {
			gachaBtn.Find("imgFreeGachaBalloon").GetComponent<Image>().gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only offered once group 2 is open and the group tutorial has reached step 14.
	/// </summary>
	void ShowContinuousLoginBonusDialog()
	{
		Debug.Log("ログインボーナス表示確認");

		int groupTutorialStep = gameManager.GetFinishedGroupTutorial();
		if (gameManager.IsGroupOpen(2) && groupTutorialStep >= 14)
		{
			// 連続ログインボーナスの確認(表示前の判定)
			if (gameManager.CanGetContinuousLoginBonus())
			{
				GameObject loginBonusDialog = GameObject.Instantiate(ContinuousLoginBonusDialogCreator.CreateDialog(0), canvas.transform);
				// On the first consecutive login day with free gacha available, the gacha
				// induction dialog opens once the login bonus dialog is destroyed.
				// TakeUntilDestroy drops this if the home scene goes first.
				if (gameManager.CanPlay7DaysFreeGacha() && gameManager.GetContinuousLoginCount() == 1)
				{
					 loginBonusDialog.OnDestroyAsObservable().TakeUntilDestroy(this.gameObject).Subscribe(_ => 
					 {
						GameObject gachaAlert = GameObject.Instantiate(GachaInductionDialogCreator.CreateDialog(), canvas.transform);
						gachaAlert.SetActive(true);

					}
					);
				}
			}
		}
		

	}

	/// <summary>
	/// Tutorial steps that trigger on entering the home screen; the first branch does nothing when
	/// group 2 is open and step 14 is reached.
	/// </summary>
	void SceneChangedTutorialCheck()
	{
		var finishedTutorial = gameManager.GetFinishedGroupTutorial();
		var singleTutorialNo = gameManager.GetSingleTutorial();
		if (gameManager.IsGroupOpen(2) && finishedTutorial >= 14)
        {
		}
        else if(finishedTutorial == 1){
			// Step 1 opens the help dialog at page 0, sets group 1 block 1's latency to 63 and
			// moves to step 2, so it runs once.
			GameObject mLoadingObject = HomeHelpDialogCreator.CreateDialog();
			mLoadingObject.GetComponent<HomeHelpDialog>().SetPagePoint(0);
			GameObject.Instantiate(mLoadingObject, canvas.transform);
			gameManager.SetGroupLimeBlockLatency(1, 1, 63);
			gameManager.SetFinishedGroupTutorial(2);

		}
		// Single tutorial step 7 shows its dialog, flags an open dialog so that the Android back
		// key is ignored, and moves to step 8.
		if (singleTutorialNo == 7)
        {
			_HomeSingleTutorialDialog.gameObject.SetActive(true);
			_HomeSingleTutorialDialog.transform.SetAsLastSibling();
			gameManager.setIsThereDialog(true);
			gameManager.SetSingleTutorial(8);
		}
	}

	/// <summary>
	/// Adds a world-space offset each call; the reset compares local y.
	/// </summary>
	public void MoveBg(Transform transform, float dx, float dy)
	{
		transform.position += new Vector3(dx, dy, 0);
		// Once local y reaches 225, the background jumps back to the position saved in Awake.
		if( 225f <= transform.localPosition.y) {
			transform.localPosition = posBgs;
		}
	}

	/// <summary>
	/// Loops a heart icon with its own timer, independent of Update.
	/// </summary>
	private void StartHeartLoopAnimation(Image img)
	{
		// Twenty frames: icons 1 to 4 once, then frame 1 held for sixteen ticks. At 7 fps one loop
		// lasts about 2.86 s, with the motion in the first 0.57 s.
		int[] frameNoList = { 1,2,3,4, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
		
		Sprite[] frames = new Sprite[frameNoList.Length];

		int frameIndex = 0;

		float fps = 7f;
		for (var fi = 0; fi < frameNoList.Length; fi++)
		{
			var fn = "icon_power3_" + frameNoList[fi];
			frames[fi] = _atlasHome.GetSprite(fn);
		}

		// 1000 / 7 gives about 142.9 ms per tick. The index wraps to 0 after frame 20, and the
		// subscription ends with this object.
		Observable.Interval(TimeSpan.FromMilliseconds(1000 / fps))
		.TakeUntilDestroy(this.gameObject)
		.Subscribe(_ =>
		{
			// Valid frame?
			if (frames.Length <= frameIndex)
			{
				img.sprite = null;
				frameIndex = 0;
			}

			// Change sprite.
			img.sprite = frames[frameIndex];

			// next frame
			frameIndex++;
		});
	}

	/// <summary>
	/// Plays a rewarded video only when one is ready. Input stays off and SetHP is held back until
	/// the video reports finish, skip or failure.
	/// </summary>
	void ShowMovieHeartRecovery()
	{
		if (VideoAdManager.Instance.isReadyPlayMovie())
		{
			// The event system is turned off during the video; all three outcomes turn it on again
			// and restart the BGM.
			var eventSystem = Common.GetActiveSceneEventSystem();
			eventSystem.SetActive(false);
			GameManager.Instance._showingMovieReward = true;
			VideoAdManager.Instance.playMovie("rewardedVideo", () =>
			{
				Debug.Log("FINISH");
				AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
				GameManager.Instance._showingMovieReward = false;
				eventSystem.SetActive(true);
				Common.sendUnityAnalyze("movieHPRecovery", null);
				// Only a finished video refills HP. The SetHP notification redraws the hearts
				// after _showingMovieReward is cleared.
				GameManager.Instance.SetHPFullRecovery();
				NotificationCenter.DefaultCenter.PostNotification(this, "SetHP");

			}, () =>
			{
				Debug.Log("SKIP");
				AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
				GameManager.Instance._showingMovieReward = false;
				eventSystem.SetActive(true);
			}, () =>
			{
				Debug.Log("FAILED");
				AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
				GameManager.Instance._showingMovieReward = false;
				eventSystem.SetActive(true);
			});
		}
	}
	/// <summary>
	/// Redraws the HP countdown and hearts; reached from Update each second and through
	/// notification.
	/// </summary>
	public void SetHP()
    {
		// Skipped while a rewarded video is playing.
		if (GameManager.Instance._showingMovieReward)
        {
			return;
        }
		int playerMaxHp = gameManager.GetPlayerMaxHP();
		int hpRemaining = gameManager.GetHPRecoveryRemaining();

		TextHPRemaining.text = Common.GetStringTimeFormat(hpRemaining);
		int hp = gameManager.GetHP();
		int num = 1;
		// Children are counted in order: with hp 3, the first three slots show their heart and the
		// rest hide.
		foreach (Transform child in imgHPBase.transform)
		{
			
			var img = child.Find("imgHP").GetComponent<Image>();
			if (num <= hp)
            {
				img.gameObject.SetActive(true);
			}
            else
            {
				img.gameObject.SetActive(false);
			}
			num++;
		}
		// The video recovery button is hidden once HP is at max.
		if (hp >= playerMaxHp)
		{
			_btnMovieHPRecovery.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Lights the first currentPoint hearts under ImageBase; a point larger than the child count
	/// lights all of them.
	/// </summary>
	private void SetImmediatelyPoint(RectTransform ImageBase, int currentPoint)
    {
		int num = 1;
		foreach (Transform child in ImageBase.transform)
		{
			var imgHeart = child.Find("imgHeartOn").GetComponent<Image>();
			if (num <= currentPoint)
			{
				imgHeart.gameObject.SetActive(true);
			}
			else
			{
				imgHeart.gameObject.SetActive(false);
			}
			num++;
		}
	}

	void OnDestroy()
	{
		Debug.Log("HomeScene.OnDestroy");
    }

    /// <summary>
    /// Moves pos 50 units toward 0 without crossing it: 120 becomes 70, then 20, then 0, and -30
    /// becomes 0.
    /// </summary>
    private float GetXMovement(float pos)//動かすべきX値を算出
    {
		int speed = 50;
        if (pos >= 0)
        {
            pos = pos - speed; //一定値をへらす
            if (pos < 0)
            { //0までながそう
                pos = 0; 
            }
        }
		else
		{
			pos = pos + speed; //一定値をふやす
			if (pos > 0)
			{ //0までひろおう
				pos = 0; 
			}
		}
		return pos;
	}
	
	/// <summary>
	/// Per frame it updates the page-change badge, handles taps, slides pages, runs the one-second
	/// tick and checks the back key.
	/// </summary>
	void Update() 
	{
		// Until prologue index 0 is read, none of this runs, including the HP tick and the back
		// key.
		if (!gameManager.IsReadScenario("prologue", 0))
		{
			return;
		}

		// The badge is left alone while the tutorial overlay is active.
		if (!_imgTutorialGray.gameObject.activeSelf)
		{
			_imgChangeBtnBatch.gameObject.SetActive(SetChangeBtnBatch());    
		}
		
		// In the editor a left mouse press counts as a tap; on a device, the first touch only in
		// its Began phase.
		bool isTouch = false;

		// if it's under the editor, mouse down left button
		if (Application.isEditor)
		{
			if(Input.GetMouseButtonDown(0))
			{
				isTouch = true;
			}
		}
		// otherwise, one touch on the screen & phase of it's begin
		else if (Input.touchCount > 0)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				isTouch = true;
			}
		}

		if (isTouch)
        {
			var groupTutorialStep = gameManager.GetFinishedGroupTutorial();
			// At group tutorial step 12, any tap reopens the help dialog at page 1 if none is on
			// the canvas.
			if (groupTutorialStep == 12 && Common.GetActiveSceneCanvas().transform.Find("HomeHelpDialog(Clone)") == null)
			{
				GameObject mLoadingObject = HomeHelpDialogCreator.CreateDialog();
				mLoadingObject.GetComponent<HomeHelpDialog>().SetPagePoint(1);
				GameObject.Instantiate(mLoadingObject, canvas.transform);
			}
		}

		// While the flag is set, the page tracked by movedX steps 50 units toward x 0 each frame,
		// and the other page moves 50 units away from it.
		if (isPageChangeFlg) 
        { 
			float movedX = 0f;
            // With page 2 shown, _page1 slides to 0 and _page2 moves right up to 640; otherwise
            // _page2 slides to 0 and _page1 moves left.
            if(currentPage == 2)
            {
                movedX = GetXMovement(_page1.transform.localPosition.x);
                _page1.transform.localPosition = new Vector3(movedX, _page1.transform.localPosition.y);
                var posX2 = _page2.transform.localPosition.x;

                int speed = 50;
                posX2 = posX2 + speed; //一定値をふやす
                if (posX2 > 640)
                { //640までながそう
                    posX2 = 640;
                }
                _page2.transform.localPosition = new Vector3(posX2, _page2.transform.localPosition.y);
            }else //戻るときは逆やで
            {
                movedX = GetXMovement(_page2.transform.localPosition.x);
                _page2.transform.localPosition = new Vector3(movedX, _page2.transform.localPosition.y);
                var posX1 = _page1.transform.localPosition.x;

                int speed = 50;
                posX1 = posX1 - speed; //一定値をへらす
                if (posX1 > 0)
                {
                    posX1 = 0;
                }
                _page1.transform.localPosition = new Vector3(posX1, _page2.transform.localPosition.y);
            }
            // Once the tracked page reaches 0, the flag clears and SetPages(currentPage) runs
            // once.
            if(movedX == 0) //0になったら終了
            {
                isPageChangeFlg = false; //リセット
				Debug.Log("UpdateのisPageChangeFlgやつ" + currentPage);
				SetPages(currentPage);
            }
			
		}

		// Both pages step toward x 0 each frame; the flag clears once both have reached it.
		if (isResetFlg)
		{
            var posX1 = GetXMovement(_page1.transform.localPosition.x);
            var posX2 = GetXMovement(_page2.transform.localPosition.x);
            if (posX1 == 0 && posX2 == 0) //両方0になったら終了
            {
                isResetFlg = false; //リセット
            }

            _page1.transform.localPosition = new Vector3(posX1, _page1.transform.localPosition.y);
            _page2.transform.localPosition = new Vector3(posX2, _page2.transform.localPosition.y);
		}
       
		// Every second HP is redrawn. Every third tick (counter 3, 6, 9 and so on) the page is
		// redrawn without a fade unless a fade is running.
		timeleft -= Time.deltaTime;
		if( timeleft <= 0.0 ) {
			timeleft = 1f;
			counter++;
			if (counter % 3 == 0 && !isSwiping)
			{
				SetPages(page, false);
			}
			int hpRemaining = gameManager.GetHPRecoveryRemaining();
			SetHP();
		}

		androidBackAction();
	}

	/// <summary>
	/// Android back key handling: it opens the quit check dialog unless another dialog is flagged
	/// or one is already open.
	/// </summary>
	private void androidBackAction()
    {
		if(Application.platform != RuntimePlatform.Android)
        {
			return;
        }
        // Any open dialog flagged on the game manager takes the back key instead.
        if (gameManager.getIsThereDialog())
        {
			return;
        }
		// The flag is set right after the dialog is created and cleared only by its close action.
		if (Input.GetKeyDown(KeyCode.Escape) && !_isOpenQuitDialog)
		{
			var canvas = Common.GetActiveSceneCanvas();
			GameObject dialog = (GameObject)Resources.Load("Prefabs/Common/AppCloseCheckDialog");
			GameObject dialogObject = GameObject.Instantiate(dialog, canvas.transform);
			AppCloseCheckDialog script = dialogObject.GetComponent<AppCloseCheckDialog>();
			script.setCloseAction(() => 
            {
				_isOpenQuitDialog = false;
			});
			_isOpenQuitDialog = true;
		}
    }
}
