/*
 * Runs the title scene. Awake hides every title control, handles server time, clears notifications
 * and starts the tap-to-start blink loop. The server start request then either creates a user or
 * loads points. A shared callback reveals the controls on success, or shows a retry dialog on
 * failure. CallerelStartRequest is public and is called from TitleEffect, sometimes with a success
 * callback; a failed request's callback is kept in _retryConnectSuccess and reused by the retry
 * button. Tapping start needs a stored policy acceptance, and shows a terms dialog first when that
 * is missing; it then plays a random voice and loads the home scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;
using UniRx;

/// <summary>
/// タイトルシーンクラス
/// </summary>
public class TitleScene : MonoBehaviour
{
	[SerializeField] Canvas _canvas;
	[SerializeField] Text _txtUserID;
	[SerializeField] Text _txtVersion;
	[SerializeField] Image _imgTop;
	[SerializeField] Image _imgBlockWall;
	[SerializeField] Image _imgTapToStart;

	[SerializeField] Button _btnTapToStart;
	[SerializeField] Button _btnInheritance;
	[SerializeField] Button _btnAgreement;
	[SerializeField] Button _btnInquiry;
	[SerializeField] Image RetryDialog;
	[SerializeField] Button _btnRetry;
	[SerializeField] Image _imgLogo;

	[SerializeField] CanvasGroup _canvasGroupTitleConnecting;

	[SerializeField] Image _imgLoadings;
	[SerializeField] Image _imgCharacter1;
	[SerializeField] Image _imgCharacter2;
	[SerializeField] Text _txtPercentage;
	[SerializeField] Slider _sliderProgress;
	SpriteAtlas _spriteAtlas;

	float timeleft = 0.0f; //Tween中の経過時間格納用
	public int loadSceneMax;
	int typeChara = 1;
	System.Action _retryConnectSuccess;
	// Use this for initialization
	void Awake ()
	{
		// Registers notifications again after the server connects, in CallerelRequestCallback.
		GameManager.Instance.NotificationAdd ();

		LocalNotification.ClearNotifications ();

		_txtUserID.text = "ユーザーID:";
		_txtVersion.text = "Ver:" + Application.version;

		_spriteAtlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/commons");

		_imgLoadings.gameObject.SetActive (false);
		_imgTop.color = new Color (1f, 1f, 1f, 0f);
		_imgTop.gameObject.SetActive (false);
		
        _imgLogo.gameObject.SetActive(false);

		_btnTapToStart.gameObject.SetActive (false);
		_imgTapToStart.gameObject.SetActive (false);
		_btnInheritance.gameObject.SetActive (false);
		_btnInquiry.gameObject.SetActive (false);
		_btnAgreement.gameObject.SetActive (false);
		_txtVersion.gameObject.SetActive (false);
		// All title controls stay hidden and disabled until CallerelRequestCallback confirms points
		// are loaded.
		_btnTapToStart.interactable = false;

		_imgTapToStart.gameObject.SetActive (false);

		//マルチタップ禁止
		Input.multiTouchEnabled = false;

		ApplicationChrome.statusBarState = ApplicationChrome.States.Hidden;
		ApplicationChrome.navigationBarState = ApplicationChrome.States.Hidden;
        // test_time_server defaults to 1, which requests server time through a coroutine. Any
        // other value stores the device clock as "datetime" and posts OnServerTimeUpdated at once.
        int timeauto = PlayerPrefs.GetInt("test_time_server", 1);
        if (timeauto == 1)
        { 
            StartCoroutine(DateTimeServer.RequestServerTime());
        }
        else
        {
            string str_datetime = DateTimeServer.GetDateTimeToStr(DateTime.Now);
            SaveData.SetString("datetime",str_datetime);
            SaveData.Save();
            //通知登録
            NotificationCenter.DefaultCenter.PostNotification(null,"OnServerTimeUpdated");
        }
        // Logs the gap in seconds between the device clock and DateTimeServer's current time.
        DateTime st_time = DateTimeServer.GetNowTime();
        TimeSpan ts = DateTime.Now - st_time;
        Debug.Log("TitleScene Awake" + ts.TotalSeconds + "");

		//HPのフェーズ以降しか通知許可されない　それまでは即HP回復通知を送る
		int point = GameManager.Instance.GetHP ();
		// Starts the endless blink on the tap-to-start image's CanvasGroup now, although the image
		// stays hidden until the callback reveals it.
		setPushLogoAnimation ();
		PlayerPrefs.DeleteKey ("parttime_scenario_loading");
		PlayerPrefs.DeleteKey ("gacha_scenario_loading");
		//  通知登録
        
        
		if (LocalNotification.SendNotification (100, 3000, string.Empty, "新着メッセージがあります：弟たち",
			    new Color32 (0, 0, 0, 255), true, true, true, "notify_icon_small") >= 0) {
			// A non-negative return from scheduling notification id 100 is taken as success, and
			// that id is cancelled right away.
			LocalNotification.CancelNotification (100);
		}
	}

	/// <summary>
	/// Creates a user when no key is stored, otherwise loads points if they are not loaded yet;
	/// both paths end in CallerelRequestCallback.
	/// </summary>
	public void CallerelStartRequest(System.Action _actionConnectSuccess = null)
	{
		string userKey = CallerelManager.Instance.GetUserKey ();
		if (!userKey.Equals (string.Empty)) {
			// When points are already loaded, the callback runs immediately without any request.
			if (!CallerelManager.Instance._isPointLoad) {
				CallerelManager.Instance.LoadPoint (() => {
					CallerelRequestCallback(_actionConnectSuccess);
				}, true);
			} else {
				CallerelRequestCallback(_actionConnectSuccess);
			}
		} else {
			Debug.Log ("ユーザ");
			// After user creation the shared callback runs; it decides success by _isPointLoad,
			// not by which path called it.
			CallerelManager.Instance.AddClientUser (() => {
				Debug.Log ("Callerel ユーザー作成! UserKey");
				Common.AdjustTrackEvent ("ADJUST_EVENT_TOKEN");
				Common.sendUnityAnalyze("initialActivation", null);
				CallerelRequestCallback(_actionConnectSuccess);
			}, true);
		}
	}

	private void CallerelRequestCallback(System.Action _actionConnectSuccess = null)
	{
		// Notification registration repeats here after the connection, whether or not points
		// loaded.
		GameManager.Instance.NotificationAdd();
		if (CallerelManager.Instance._isPointLoad) {
			DateTimeServer.SetTodays ();
			// A day count of 0 is taken as the first launch and records the first login; any other
			// value is only logged.
			if (GameManager.Instance.GetDaySinceFirstLogin () == 0) {
				// 初回起動
				GameManager.Instance.SetFirstLogin ();
			} else {
				Debug.LogFormat ("{0}日目の起動！ : {1}", GameManager.Instance.GetDaySinceFirstLogin (), SaveData.GetString ("first_login_day", string.Empty));
			}

			int point = CallerelManager.Instance.GetPaidPoint ("dia");
			int point_free = CallerelManager.Instance.GetFreePoint ("dia");
			if (CallerelManager.Instance._isPaidUser) {
				Debug.Log ("あなたは課金ユーザーです");
			} else {
				Debug.Log ("あなたは無課金ユーザーです");
			}
			Debug.Log ("Callerel LoadPoint compen:" + point.ToString () + " free:" + point_free.ToString ());
			//iap初期化
			MyIAPManager my = MyIAPManager.Instance;
			
			//相続チェック
			GameManager.Instance.CheckInheritance ();
						
			//ReRequestList更新
			CallerelManager.Instance.UpdateRequestListCheck ();

			CallerelManager.Instance.ReRequestCheck2();

			//ID表示
			_txtUserID.text = "ユーザーID:" + CallerelManager.Instance.GetUserKey ();
			// Destroyed Unity objects compare false, so these checks skip the UI updates when the
			// images are gone.
			if (_imgLoadings) {
				_imgLoadings.gameObject.SetActive (true);
			}
			GameManager.Instance.CallerelConnectingFinished();
			if (_imgTop) {
				_imgTop.gameObject.SetActive (true);
				_imgTop.DOFade (1f, 0.4f);
				_btnInheritance.gameObject.SetActive (true);
				_btnInquiry.gameObject.SetActive (true);
				_btnAgreement.gameObject.SetActive (true);
				_btnTapToStart.gameObject.SetActive (true);
                _imgLogo.gameObject.SetActive(true);
                // Hides the loading image that was shown just above in the same call, so it stays
                // visible only when _imgTop is missing.
                _imgLoadings.gameObject.SetActive(false);
				_txtVersion.gameObject.SetActive (true);
				_btnTapToStart.interactable = true;
				_imgTapToStart.gameObject.SetActive (true);
			}

			// The caller's callback runs last, after the controls are revealed; from TitleEffect
			// it starts the character animation.
			if (_actionConnectSuccess != null) {
				_actionConnectSuccess();
			}
		} else {
			Debug.Log ("佐藤　ポイント　ロード　失敗");
			// Stored so the retry button can pass it back to CallerelStartRequest; each later
			// failure overwrites it.
			_retryConnectSuccess = _actionConnectSuccess;
			RetryDialog.gameObject.SetActive (true);
		}
		Debug.Log ("個人チュートリアル　：　" + GameManager.Instance.GetSingleTutorial ());
		Debug.Log ("テンポラリパス" + Application.temporaryCachePath);
		Debug.Log ("persistentDataPath : " + Application.persistentDataPath);
	}

	void Start ()
	{
		//ボタンリストナー登録
		_btnTapToStart.onClick.AddListener (() => {
			string PolicyAcceptKey="PolicyAcceptKey";
			// Only a stored value of exactly 1 counts as accepted; the default 0 leads to the
			// policy dialog.
			int PolicyAcceptFlag=SaveData.GetInt( PolicyAcceptKey ,0);

			Action sceneChangeAction=()=>{
				// The integer Random.Range excludes its upper bound, so voice numbers run from 1
				// to 7.
				int voice_rand_num = UnityEngine.Random.Range(1,8);
				// When the voice callback fires, a zero-second timer runs the day-change check and
				// the home scene load. AddTo disposes that subscription if this component is
				// destroyed first.
				AudioManager.Instance.PlayVoice("sounds/voices/pv_chara0" + voice_rand_num + "_02", () =>
				{
					//多重タップしてはいけないので触れなくしてます
					Observable.Timer(TimeSpan.FromSeconds(0))
						.Subscribe(_ =>
						{
							if (DateTimeServer.IsDayChange()) {
								DateTimeServer.SetTodays ();
							}

							AudioManager.Instance.StopBgm(0.1f);
							MultiSceneManager.Instance.EmptySceneLoad("HomeScene",2,1);

						}).AddTo(this);
					_imgBlockWall.raycastTarget = false;
				});

				CanvasGroup canvasGroup2 = _imgTapToStart.GetComponent<CanvasGroup>();
				// The blink tweens must be killed before this fade, because animLogoFadeOut and
				// animLogoFadeIn otherwise keep restarting each other.
				canvasGroup2.DOKill();
				canvasGroup2.DOFade(0f,0.15f);
				_canvasGroupTitleConnecting.DOFade(1f,0.5f);
				_canvasGroupTitleConnecting.interactable = true;
				_canvasGroupTitleConnecting.blocksRaycasts = true;
			};
			if(PolicyAcceptFlag==1){
				sceneChangeAction();
			}else{
				// Accepting saves the flag and continues to the scene change. The other callback
				// only lowers the block wall, so start can be tapped again.
				FirstWakeupPolicyDialogCreator.CreateDialog( (string)CallerelManager.Instance._game["terms_of_service"], "利用規約への同意確認" ,()=>{
					SaveData.SetInt(PolicyAcceptKey, 1);
					SaveData.Save();
					sceneChangeAction();
				} ,()=>{
					_imgBlockWall.raycastTarget = false;
				} );
			}

			// Raised after either branch has started, so the wall catches taps until the voice
			// ends or the dialog's second callback lowers it.
			_imgBlockWall.raycastTarget = true;
		});

		// Hides the dialog and retries with the success callback of the failed request.
		_btnRetry.onClick.AddListener (() => {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			CallerelStartRequest(_retryConnectSuccess);
			RetryDialog.gameObject.SetActive(false);
		});

		_btnInheritance.onClick.AddListener (() => {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			GameObject requestDialo = CommonDialogCreator.CreateDialog ("InheritanceWait", 0);
			Instantiate (requestDialo, _canvas.transform, false);
		});

		_btnInquiry.onClick.AddListener (() => {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			GameObject requestDialo = ContactDialogCreator.CreateDialog ();
			Instantiate (requestDialo, _canvas.transform, false);
		});

		_btnAgreement.onClick.AddListener (() => {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			PolicyDialogCreator.CreateDialog( (string)CallerelManager.Instance._game["terms_of_service"], "利用規約", _canvas.transform);
		});
	}

	void SceneLoaded(Scene nextScene, LoadSceneMode mode)
	{
		Debug.Log(nextScene.name);
		Debug.Log(mode);
	}

	void Update()
	{
		if (_imgLoadings.gameObject.activeSelf  == false) {
			return;
		}
	}

	/// <summary>
	/// Returns full paths of the directory's immediate subdirectories only; files and deeper levels
	/// are not included. Directory.GetDirectories throws when the path does not exist.
	/// </summary>
	public List<string> GetFileList(string filepath)
	{
		
		List<string> files= new List<string> ();
		
		// 指定フォルダ直下のディレクトリ
		string[] dirInfos = Directory.GetDirectories(filepath);

		foreach(string d in dirInfos){
				files.Add(d);
		}
		return files;
	}

	private void animLogoFadeOut()
	{
		// Each fade's completion starts the other one, so the tap-to-start group blinks on a 2.4 s
		// cycle until its tweens are killed in the tap handler.
		CanvasGroup canvasGroup = _imgTapToStart.GetComponent<CanvasGroup>();
		canvasGroup.DOFade(0f,1.2f)
			.OnComplete(()=>{
				animLogoFadeIn();
			}).SetEase(Ease.InCirc);
	}

	private void animLogoFadeIn()
	{
		CanvasGroup canvasGroup = _imgTapToStart.GetComponent<CanvasGroup>();
		canvasGroup.DOFade(1f,1.2f)
			.OnComplete(()=>{
				animLogoFadeOut();
			}).SetEase(Ease.OutCirc);
	}

	/// <summary>
	/// Sets the push logo animation.
	/// </summary>
	private void setPushLogoAnimation(){
		animLogoFadeOut();
	}
}
