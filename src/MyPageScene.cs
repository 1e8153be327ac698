/*
 * Builds and wires the "my page" menu screen: Awake caches the game manager and places the footer,
 * and Start fills the user name and credits, then attaches a click handler to every button. Most
 * handlers play a button sound and then open a dialog under the canvas, change scene through
 * MultiSceneManager, or open an external page. The notice, quest and related-site badges are set
 * once at the end of Start and again each time the object is re-enabled, and a name-update
 * notification refreshes the displayed name. Debug builds also expose a test panel whose toggles
 * keep their state in PlayerPrefs keys that both the panel's opening code and each toggle read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;

public class MyPageScene : MonoBehaviour
{
	/// <summary>
	/// Cached in Awake; SetBatchState and the scenario-check toggle read and write its quest,
	/// notice and scenario flags.
	/// </summary>
	GameManager gameManager;

	/// <summary>
	/// Parent for the footer and for most dialogs instantiated here.
	/// </summary>
	[SerializeField] private Canvas canvas;
	[SerializeField] private Button btnBack;
	[SerializeField] private Text TextUserName;
	[SerializeField] private Button ButtonUserName;
	[SerializeField] private Button ButtonInfo;
	[SerializeField] private Image ImageInfoBatch;
	[SerializeField] private Button ButtonQuest;
	[SerializeField] private Image ImageQuestBatch;
	[SerializeField] private Button ButtonAlbum;
	[SerializeField] private Button ButtonSounds;
	[SerializeField] private Button ButtonDia;
	[SerializeField] private Button ButtonDL;
	[SerializeField] private Button ButtonSite;
	[SerializeField] private Image ImageSiteBatch;
	[SerializeField] private Button ButtonContact;
	[SerializeField] private Button ButtonCreadit;
	[SerializeField] private Button ButtonShare;
	[SerializeField] private Button ButtonDataTakeOver;
	[SerializeField] private Button ButtonPickUpTw;
	[SerializeField] private Button ButtonPickUpStamp;
	[SerializeField] private Button ButtonBackTitle;
	[SerializeField] private Button _btnCacheClear;

	/* Dialog */
	[SerializeField] private GameObject SoundsDialog;
	[SerializeField] private GameObject CreditDialog;
	[SerializeField] private Button ButtonCreditClose;
	[SerializeField] private Text TextCredit;

	[SerializeField]
	private Image NoticeDialog;

	/// <summary>
	/// Assigned to TextCredit in Start; the label is then resized to this text's preferred height.
	/// </summary>
	private string _strCreditText = "\n" +
		"[企画/開発]\n" +
		"株式会社SEEC\n" +
		"\n" +
		"[音楽素材提供]\n" +
		"Audiostock\n" +
		"DOVA-SYNDROME\n" +
		"くらげ工匠\n" +
		"ポケットサウンド\n" +
		"効果音ラボ\n" +
		"無料効果音で遊ぼう！\n" +
		"効果音辞典\n" +
		"\n" +
		"[画像素材提供]\n" +
		"イラストAC\n" +
		"きまぐれアフター\n" +
		"写真AC\n" +
		"PAKUTASO/ぱくたそ\n" +
		"みにくる\n" +
		"無料写真素材東京デート\n" +
		"Fotolia\n" +
		"ICOON MONO\n" +
		"Shutterstock\n";

	/* 広告 */
	public GameObject _ads;

	/* 本棚関連 */
	[SerializeField]
	private TurnPage turnPage;
	[SerializeField]
	private Button _btnPrev;
	[SerializeField]
	private Button _btnNext;

	/* テスト用 */
	[SerializeField]
	private Button _btnTestReset;
	[SerializeField]
	private Image TestResetDialog;
	[SerializeField]
	private Button _btnTestClose;
	[SerializeField]
	private Button _btnTestYes;
	[SerializeField]
	private Button _btnTestStay;
	[SerializeField]
	private Button _btnTestIsWritingAnimation;
	[SerializeField]
	private Button _btnTestScenarioCheck;
	[SerializeField]
	private Button _btnTestTimeServer;
	[SerializeField]
	private Button _btnTestCacheClear;
	[SerializeField]
	private Button _btnTestSavedataRestore;
	[SerializeField]
	private Button _btnTestKeyGreen;
	[SerializeField]
	private Button _btnTestKeyOrange;
	[SerializeField]
	private Button _btnTestKeyBlue;
	[SerializeField]
	private Button _btnTestKeyPink;
	[SerializeField]
	private Button _btnTestDia;
	[SerializeField]
	private Button _btnTestCoin;
	[SerializeField]
	private Button _btnTestHintGlass;
	[SerializeField]
	private Button _btnTestFever;

	[SerializeField]
	private InheritanceDialog InheritanceDialog;

	void Awake()
	{
		gameManager = GameManager.Instance;

		// The footer is requested for this scene by name and cloned under the canvas so it sits
		// inside this screen's UI.
		GameObject footer = FooterCreator.CreateParts("MyPageScene");
		Instantiate(footer, canvas.transform);

		AudioManager audio = AudioManager.Instance;
	}

	void Start ()
    {
		/* ユーザーネーム設定 */

		// ユーザーネーム更新時
		NotificationCenter.DefaultCenter.AddObserver (this, "SetUserName");

		// ユーザーネーム表示設定
		SetUserName();

		// 直参シェアを実施した時
		NotificationCenter.DefaultCenter.AddObserver(this, RelatedSitesDialog.getOnOpenChoidariTwitterKey());

		TextCredit.text = _strCreditText;

		// Keeps the width and sets the height to the text's preferred height so the whole credit
		// list is laid out rather than clipped at the designed size.
		TextCredit.rectTransform.sizeDelta = new Vector2 (TextCredit.rectTransform.sizeDelta.x, TextCredit.preferredHeight);

		btnBack.onClick.AddListener (delegate ()
        {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			MultiSceneManager.Instance.SceneMove ("HomeScene");
		});

		ButtonPickUpTw.onClick.AddListener (delegate ()
		{
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			// A missing key reads as 0, so before the flag is ever saved the quest dialog opens
			// instead of the external page.
			int isTwitterOpen = SaveData.GetInt (RelatedSitesDialog.getIsTwitterOpenKey(), 0);

			if (isTwitterOpen == 0) {

				TwitterQuestDialogCreator.CreateDialog ();

			} else {
				Application.OpenURL ("https://social.example/app_official");
			}
		});

		ButtonPickUpStamp.onClick.AddListener (delegate ()
		{
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			Application.OpenURL ("https://stickers.example/product/app_stamp");
		});

		/* 本棚関連 */
		turnPage.SetAction(() => {
			_btnPrev.interactable = true;
			_btnNext.interactable = false;
		}, () => {
			_btnPrev.interactable = false;
			_btnNext.interactable = true;
		});

		_btnPrev.onClick.AddListener (delegate ()
        {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			turnPage.Back();
		});

		_btnNext.onClick.AddListener (delegate ()
        {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			turnPage.Next();
		});

		/* ユーザーネーム変更 */
		ButtonUserName.onClick.AddListener (delegate ()
		{
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			GameObject NameDialog = UserNameDialogCreator.CreateDialog ();
			Instantiate (NameDialog, canvas.transform);
		});

		ButtonSounds.onClick.AddListener (delegate ()
		{
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			this.SoundsDialog.gameObject.SetActive (true);
			// Later siblings draw over earlier ones in Unity UI, so moving the dialog last puts it
			// above the rest of the canvas.
			this.SoundsDialog.transform.SetAsLastSibling();
		});

		ButtonInfo.onClick.AddListener (delegate ()
		{
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			// The badge is hidden at tap time; SetBatchState sets it again from IsNewNotice when
			// this object is next enabled.
			ImageInfoBatch.gameObject.SetActive(false);

			GameObject obj = NoticeDialogCreator.CreateDialog();
			// Unlike the other dialogs, this one is parented to whichever scene canvas is active,
			// not to this scene's canvas field.
			Instantiate(obj, Common.GetActiveSceneCanvas().transform);
		});

		ButtonQuest.onClick.AddListener (delegate ()
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			MultiSceneManager.Instance.SceneMove ("QuestScene");
		});

        ButtonAlbum.onClick.AddListener(delegate ()
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
        });

        ButtonDia.onClick.AddListener(delegate ()
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");

			GameObject userInfoDialog = UserInfoDialogCreator.CreateDialog();
			Instantiate(userInfoDialog, canvas.transform);
		});

		/* 直参シェア */
		ButtonSite.onClick.AddListener (delegate ()
		{
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			RelatedSitesDialogCreator.CreateDialog ();
		});

		ButtonCreadit.onClick.AddListener (delegate ()
		{
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			this.CreditDialog.gameObject.SetActive (true);
			this.CreditDialog.transform.SetAsLastSibling();
		});

		ButtonCreditClose.onClick.AddListener (delegate ()
		{
			AudioManager.Instance.PlaySE ("sounds/ses/cancell");
			this.CreditDialog.gameObject.SetActive (false);
		});

		/* キャッシュ削除 */
		_btnCacheClear.onClick.AddListener(delegate () {
			AudioManager.Instance.PlaySE("sounds/ses/cancell");
			CacheClearDialogCreator.CreateDialog();
		});

		ButtonBackTitle.onClick.AddListener (delegate ()
		{
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			// 選択ダイアログ用データ
			Dictionary<string, System.Action> selectActionDictionary =
				new Dictionary<string, System.Action> ();
			// The dialog creator reads these fixed keys, so the key strings must match what it
			// expects; the single button's action returns to the title.
			selectActionDictionary.Add ("CloseSingleAction", delegate ()
			{
				// Loads the title scene directly with SceneManager rather than through
				// MultiSceneManager.
				SceneManager.LoadScene ("TitleScene");
			});

			Dictionary<string, string> titleTextDictionary =
				new Dictionary<string, string> ();
			titleTextDictionary.Add ("Message", "タイトル画面へ戻りますか？");
			titleTextDictionary.Add ("Title", "確認");
			titleTextDictionary.Add ("CloseSingleButtonText", "はい");

			// 確認ダイアログへ移動
			CommonSelectDialogCreater.CreateDialog (
				selectActionDictionary,
				titleTextDictionary,
				true
			);
		});

		/* データダウンロードダイアログ */
		ButtonDL.onClick.AddListener (delegate ()
		{
			// Disabled before the download scene starts so repeated taps cannot start it twice;
			// nothing in this handler turns it back on.
			ButtonDL.interactable = false;

			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			bool isAllDL = true;
			bool isRetry = false;
			int[] stepList = {};

			// Requests a full download with no retry and an empty step list, passing this scene's
			// name and a start value of 0.
			MultiSceneManager.Instance.DownloadingScene ("MyPageScene", 0, isAllDL, isRetry, stepList);
		});

		// In non-debug builds the entry button is destroyed, so the test panel and the handlers
		// below can't be opened from the UI.
		if (Debug.isDebugBuild) {
			/* テスト用ボタン */
			_btnTestReset.gameObject.SetActive(true);
			_btnTestReset.onClick.AddListener(delegate() {
				AudioManager.Instance.PlaySE("sounds/ses/button00");

				TestResetDialog.gameObject.SetActive(true);

				// 待ち時間あり/なし
				Text buttonStayText = _btnTestStay.transform.Find("Text").GetComponent<Text>();
				// Each label is set from the stored flag each time the panel opens, so it matches
				// any change made during an earlier visit; the defaults are 1 for waiting,
				// animation and server time and 0 for scenario check.
				int test_stay_time = PlayerPrefs.GetInt("test_stay_time", 1);
				if (test_stay_time == 1) {
					buttonStayText.text = "待ち時間あり";
				}
				else {
					buttonStayText.text = "待ち時間なし";
				}

				// 書込時アニメあり/なし
				Text buttonIsWritingAnimationText = _btnTestIsWritingAnimation.transform.Find("Text").GetComponent<Text>();
				int test_iswriting_animation = PlayerPrefs.GetInt("test_iswriting_animation", 1);
				if (test_iswriting_animation == 1) {
					buttonIsWritingAnimationText.text = "書込アニメあり";
				}
				else {
					buttonIsWritingAnimationText.text = "書込アニメなし";
				}

				// タイムサーバー/ローカル
				Text buttonTimeServerText = _btnTestTimeServer.transform.Find("Text").GetComponent<Text>();
				int test_time_server = PlayerPrefs.GetInt("test_time_server", 1);
				if (test_time_server == 1) {
					buttonTimeServerText.text = "サーバー時間";
				}
				else {
					buttonTimeServerText.text = "端末時間";
				}

				// 全シナリオ確認ON/OFF
				Text buttonScenarioCheckText = _btnTestScenarioCheck.transform.Find("Text").GetComponent<Text>();
				// Reads the scenario-check flag, whose default of 0 shows the OFF label.
				test_stay_time = PlayerPrefs.GetInt("test_scenario_check", 0);
				if (test_stay_time == 0) {
					buttonScenarioCheckText.text = "全シナリオ確認OFF";
				}
				else {
					buttonScenarioCheckText.text = "全シナリオ確認ON";
				}

				// Moved last so the panel draws over the rest of the canvas.
				TestResetDialog.transform.SetAsLastSibling();
			});
		}
		else if (_btnTestReset.gameObject != null) {
			Destroy(_btnTestReset.gameObject);
		}

		/* セーブデータ復旧 */
		this._btnTestSavedataRestore.onClick.AddListener(delegate () {
			CallerelManager.Instance.SavedataRestore();
        });

		/* モーダル閉じる */
		_btnTestClose.onClick.AddListener(delegate() {
			TestResetDialog.gameObject.SetActive(false);
		});

		/* テスト用リセット */
		_btnTestYes.onClick.AddListener(delegate() {
			// Clears local notifications, save data, the user key and every PlayerPrefs entry,
			// which returns the test toggles to their defaults, before reloading the title scene.
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			LocalNotification.ClearNotifications();
			SaveData.Clear();
			CallerelManager.Instance.ResetUserKey();
			PlayerPrefs.DeleteAll();
			TestResetDialog.gameObject.SetActive(false);
			MultiSceneManager.Instance.EmptySceneLoad("TitleScene");
		});

		/* 待ち時間あり/なし */
		_btnTestStay.onClick.AddListener(delegate() {
			Text buttonText = _btnTestStay.transform.Find("Text").GetComponent<Text>();

			// 現在の待ち時間あり/なしの状態を確認
			int test_stay_time = PlayerPrefs.GetInt("test_stay_time", 1);

			// 待ち時間ありの場合
			if (test_stay_time == 1) {
				PlayerPrefs.SetInt("test_stay_time", 0);
				buttonText.text = "待ち時間なし";
			}
			// 待ち時間なしの場合
			else {
				PlayerPrefs.SetInt("test_stay_time", 1);
				buttonText.text = "待ち時間あり";
			}

			// Writes PlayerPrefs to storage now rather than leaving it for application quit.
			PlayerPrefs.Save();
		});

		/* 書込時アニメあり/なし */
		_btnTestIsWritingAnimation.onClick.AddListener(delegate () {
			Text buttonText = _btnTestIsWritingAnimation.transform.Find("Text").GetComponent<Text>();

			// 現在の書込時アニメあり/なしの状態を確認
			int test_iswriting_animation = PlayerPrefs.GetInt("test_iswriting_animation", 1);

			// 書込時アニメあり
			if (test_iswriting_animation == 1) {
				PlayerPrefs.SetInt("test_iswriting_animation", 0);
				buttonText.text = "書込アニメなし";
			}
			// 書込時アニメなし
			else {
				PlayerPrefs.SetInt("test_iswriting_animation", 1);
				buttonText.text = "書込アニメあり";
			}

			PlayerPrefs.Save();
		});

		/* キャッシュクリア */
		_btnTestCacheClear.onClick.AddListener(delegate() {
			bool isDelete = CacheFileManager.Instance.AllDelete();

			// Goes to the title only when AllDelete reports success; on failure the screen stays
			// as it is.
			if (isDelete) {
				SceneManager.LoadScene("TitleScene");
			}
		});

		/* 緑の鍵付与 */
		_btnTestKeyGreen.onClick.AddListener(delegate() {
			// The fourth argument is the current time string with a digit appended, 1 to 8 across
			// these buttons, so different grant buttons pressed in the same tick still pass
			// different strings.
			GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.KeyItemGreen, 1, DateTimeServer.GetNowTimeStr() + "1", 3, "テスト用");
		});
		/* 橙の鍵付与 */
		_btnTestKeyOrange.onClick.AddListener(delegate() {
			GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.KeyItemOrange, 1, DateTimeServer.GetNowTimeStr() + "2", 3, "テスト用");
		});
		/* 碧の鍵付与 */
		_btnTestKeyBlue.onClick.AddListener(delegate() {
			GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.KeyItemBlue, 1, DateTimeServer.GetNowTimeStr() + "3", 3, "テスト用");
		});
		/* 紅の鍵付与 */
		_btnTestKeyPink.onClick.AddListener(delegate() {
			GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.KeyItemRed, 1, DateTimeServer.GetNowTimeStr() + "4", 3, "テスト用");
		});
		/* ダイヤ付与 */
		_btnTestDia.onClick.AddListener(delegate() {
			// Unlike the others, this grant passes "dia" with item id 0 and an amount of 2.
			GameManager.Instance.AddLocalGift("dia", 0, 2, DateTimeServer.GetNowTimeStr() + "5", 3, "テスト用");
		});
		/* コイン付与 */
		_btnTestCoin.onClick.AddListener(delegate() {
			// Grants 1000 coins in a single call.
			GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.Coin, 1000, DateTimeServer.GetNowTimeStr() + "6", 3, "テスト用");
		});
		/* ヒントグラス付与 */
		_btnTestHintGlass.onClick.AddListener(delegate() {
			GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.HintGlass, 1, DateTimeServer.GetNowTimeStr() + "7", 3, "テスト用");
		});
		/* フィーバーボール付与 */
		_btnTestFever.onClick.AddListener(delegate() {
			GameManager.Instance.AddLocalGift("", (int)LocalGiftItemID.Fever, 1, DateTimeServer.GetNowTimeStr() + "8", 3, "テスト用");
		});

		/* サーバー時間/端末時間 */
		_btnTestTimeServer.onClick.AddListener(delegate() {
			Text buttonText = _btnTestTimeServer.transform.Find("Text").GetComponent<Text>();

			// 現在のサーバー時間/端末時間の状態を確認
			int test_time_server = PlayerPrefs.GetInt("test_time_server", 1);

			// 時間サーバー時の場合
			if (test_time_server == 1) {
				PlayerPrefs.SetInt("test_time_server", 0);
				buttonText.text = "端末時間";

				// Switching to device time stores the device's current time under "datetime" and
				// posts OnServerTimeUpdated so listeners pick up the new value.
				SaveData.SetString("datetime", DateTimeServer.GetDateTimeToStr(System.DateTime.Now));
				SaveData.Save();
				Debug.Log("端末時間" + DateTimeServer.GetDateTimeToStr(System.DateTime.Now));
				NotificationCenter.DefaultCenter.PostNotification(null, "OnServerTimeUpdated");
			}
			// ローカル時の場合
			else {
				PlayerPrefs.SetInt("test_time_server", 1);
				buttonText.text = "サーバー時間";

				// Switching back starts a coroutine on this component to fetch server time; it
				// stops if this object is deactivated before it finishes.
				StartCoroutine (DateTimeServer.RequestServerTime ());
			}

			PlayerPrefs.Save();
		});

		/* 全シナリオチェック */
		_btnTestScenarioCheck.onClick.AddListener(delegate() {
			Text buttonText = _btnTestScenarioCheck.transform.Find("Text").GetComponent<Text>();

			// 現在の全シナリオ確認ON/OFFの状態を確認
			int test_scenario_check = PlayerPrefs.GetInt("test_scenario_check", 0);

			// 全シナリオ確認OFFの場合
			if (test_scenario_check == 0) {
				PlayerPrefs.SetInt("test_scenario_check", 1);
				// The PlayerPrefs flag and the game manager's field are kept in step so the mode
				// applies at once and survives a restart.
				gameManager._isScenarioTest = true;
				buttonText.text = "全シナリオ確認ON";
			}
			// 全シナリオ確認ONの場合
			else {
				PlayerPrefs.SetInt("test_scenario_check", 0);
				gameManager._isScenarioTest = false;
				buttonText.text = "全シナリオ確認OFF";
			}

			PlayerPrefs.Save();
		});

		ButtonShare.onClick.AddListener(delegate() {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");

			// The leading slash is needed because the image path is appended directly to
			// streamingAssetsPath.
			string imagePath = "/app_share.png";
			// Runs as a coroutine on this component, so disabling the page cancels a share still
			// in progress.
			StartCoroutine (GameManager.Instance.Share (
				"グループトークでつながる、ふたりのカレ。\nひとりを選ぶ？それとも――\n\n個性豊かなカレとやりとりできる＜メッセージアプリ×恋愛ゲーム＞。\n\n▼あなたは誰に返信する？",
				"http://app-site.example/share/",
				Application.streamingAssetsPath + imagePath
			));
		});

		/* データ引き継ぎ */
		ButtonDataTakeOver.onClick.AddListener(delegate()
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");

			GameObject dataTakeOver = CommonDialogCreator.CreateDialog ("InheritanceWait");
			Instantiate(dataTakeOver, canvas.transform);
		});

		ButtonContact.onClick.AddListener(delegate()
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");

			GameObject contactDialog = ContactDialogCreator.CreateDialog();
			Instantiate(contactDialog, canvas.transform);
		});

		// バッチの状態を設定
		SetBatchState();

		// 他画面から戻った時にバッチを更新する
		this.OnEnableAsObservable().Subscribe(_ =>
		{
			SetBatchState();
		});

		// 直参シェア済みか
		int isOpen = SaveData.GetInt(RelatedSitesDialog.getIsTwitterOpenKey(), 0);
		ImageSiteBatch.gameObject.SetActive (isOpen == 0 ? true : false);
	}

	/// <summary>
	/// バッチの状態を設定
	/// </summary>
	void SetBatchState()
	{
		gameManager.QuestClearCheck();

		if (gameManager.notReceivedQuestReward)
		{
			ImageQuestBatch.gameObject.SetActive (true);
		}
		else
		{
			ImageQuestBatch.gameObject.SetActive (false);
		}

		// お知らせバッチ
		bool isNewNotice = gameManager.IsNewNotice();
		ImageInfoBatch.gameObject.SetActive (isNewNotice);
	}

	/// <summary>
	/// Strips the event trigger component from the ad object and closes the sounds and credit
	/// dialogs, so neither is still open when the page is shown again.
	/// </summary>
	void OnDisable()
	{
		if (null != _ads)
		{
			Destroy(_ads.GetComponent<ObservableEventTrigger>());
		}

		if (this.SoundsDialog != null)
		{
			this.SoundsDialog.gameObject.SetActive (false);
		}

		if (this.CreditDialog != null)
		{
			this.CreditDialog.gameObject.SetActive (false);
		}
	}

	/* 名前をセット */
	void SetUserName ()
    {
		string firstName = SaveData.GetString ("username_first_name", "リコ");
		string lastName = SaveData.GetString ("username_last_name", "アヤセ");
		TextUserName.text = lastName + " " + firstName;
	}

	/// <summary>
	/// Hides the related-site badge, the same badge Start shows only while the saved open flag is
	/// 0.
	/// </summary>
	private void onOpenChoidariTwitter()
	{
		ImageSiteBatch.gameObject.SetActive(false);
	}
}
