/*
 * Talks to a points, gifts and save-transfer server from a Unity game, through one lazily created
 * singleton that lives across scene loads. Each public request method checks for a stored
 * encrypted user key, then stores the debug flag and callback in shared fields and starts a
 * coroutine. That coroutine posts a form with UnityWebRequest, parses the MiniJSON reply and
 * copies results into shared fields such as _points, _gifts and _isPointLoad, and then calls the
 * callback or shows an error dialog. AddClientUser has to run first so that a user key exists, and
 * LoadPoint has to succeed before AddPoint or UsePoint will send anything. Point grants are logged
 * in PlayerPrefs before they are sent and removed on success, so ReRequestCheck2 can resend one
 * that never finished. The point response also carries ad settings, which are parsed into
 * adSetting for lookup by ad type.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

/// <summary>
/// Because the shared fields and the one callback slot belong to the singleton, a second request
/// started before the first finishes replaces the first one's callback, and both coroutines then
/// write the same result fields.
/// </summary>
public class CallerelManager : MonoBehaviour {
	/// <summary>
	/// Numbered from 0 upward: EXTRA 0, LOGIN_BONUS 1, MOVIE_REWARD 2, GIFT 3, QUEST 4. They line
	/// up with the int give reason that AddPoint forwards as give_reason.
	/// </summary>
	public enum PointGiveReason{
		EXTRA = 0,		//運営側からの直接付与
		LOGIN_BONUS,	//ログインボーナス
		MOVIE_REWARD,	//動画視聴報酬
		GIFT,			// ギフト
		QUEST			// クエスト実績
	}
	/// <summary>
	/// Numbered from 1, so 0 is not a valid member: ITEM 1, GACHA 2, STORY 3.
	/// </summary>
	public enum PointUseReason{
		ITEM = 1,
		GACHA,
		STORY
	}
	/// <summary>
	/// Takes no arguments, so a success callback learns the result only by reading the manager's
	/// fields, for example GetPaidPoint after LoadPoint.
	/// </summary>
	public delegate void CallerelDelegate();

	/// <summary>
	/// お知らせ表示URL
	/// </summary>
	public const string NOTICE_BASE_URL = "https://callerel-server.example/callerel/infos/list/{0}?platform_id={1}";

	/// <summary>
	/// Every AESCryption.Encrypt and Decrypt call in this class uses this IV and key pair. A value
	/// saved under one pair can't be read back with a different pair.
	/// </summary>
	public const string AES_IV = "YOUR_AES_IV_HERE";
	public const string AES_Key = "YOUR_AES_KEY_HERE";

	/// <summary>
	/// PlayerPrefs key for the encrypted user key. An empty stored value means the device has not
	/// been registered yet.
	/// </summary>
	public const string CLIENT_USER_KEY = "callerel_fdsibdjzzmf";
    /// <summary>
    /// PlayerPrefs key for the encrypted transfer password that the server returns from
    /// SendSaveData. CheckInheritancedRequest runs only while this key holds a value.
    /// </summary>
    public const string CLIENT_PASSWORD_KEY = "callerel_2ic8184hdn";

	/// <summary>
	/// These point keys index _points, and each one is sent as point_key in the add and use
	/// requests.
	/// </summary>
	public const string POINT_KEY_1 = "dia";
	public const string POINT_KEY_2 = "ticket";

	private WebViewObject webViewObject;

	public Dictionary<string, object> adSetting; // 広告に関する情報

	/// <summary>
	/// Backing field for Instance. It stays null until the first access creates the GameObject.
	/// </summary>
	static CallerelManager mInstance = null;
	/// <summary>
	/// The one pending callback, shared by every request type. Each entry method overwrites it
	/// before starting its coroutine.
	/// </summary>
	CallerelDelegate callback;

	const string CALLEREL_DOMAIN = "callerel-server.example";
	/// <summary>
	/// Filled by string.Format with the action name, then the unique id, platform id and version
	/// number, in that order.
	/// </summary>
	static string SERVER_GIFT_URL = "https://"+CALLEREL_DOMAIN+"/callerel/gift/{0}?unique_id={1}&platform_id={2}&version_no={3}";
	static string SERVER_POINT_URL = "https://"+CALLEREL_DOMAIN+"/callerel/Point/{0}?unique_id={1}&platform_id={2}&version_no={3}";
	/// <summary>
	/// These templates carry no action slot, so their three placeholders take the unique id,
	/// platform id and version number.
	/// </summary>
	static string SERVER_CLIENT_ADD_URL = "https://"+CALLEREL_DOMAIN+"/callerel/EndPoint/addClientUser?unique_id={0}&platform_id={1}&version_no={2}";
	static string SERVER_BASE_URL = "https://"+CALLEREL_DOMAIN+"/callerel/EndPoint/inheritanceUserDataSave?unique_id={0}&platform_id={1}&version_no={2}";
	static string SERVER_RECEIVE_URL = "https://"+CALLEREL_DOMAIN+"/callerel/EndPoint/inheritance?unique_id={0}&platform_id={1}&version_no={2}";
	static string SERVER_COMPLETE_URL = "https://"+CALLEREL_DOMAIN+"/callerel/EndPoint/inheritanceComplete?unique_id={0}&platform_id={1}&version_no={2}";
    static string SERVER_CHECK_COMPLETE_URL = "https://"+CALLEREL_DOMAIN+"/callerel/EndPoint/inheritanceCheckComplete?unique_id={0}&platform_id={1}&version_no={2}";

    /// <summary>
    /// Static, and set from the DebugMode argument of every entry method. At present it only
    /// controls the web view's debug logging.
    /// </summary>
    public static bool isDebug = false;
    /// <summary>
    /// Set to true when a registration, save upload or transfer request finishes, whether it
    /// succeeded or hit a network error.
    /// </summary>
    public static bool isLoad = false;
    static int _compensationPoint = 0;
    static int _freePoint = 0;
    /// <summary>
    /// Maps each point key to a dictionary with "compensation" (paid) and "free" counts, which
    /// MiniJSON parses as long. It is replaced wholesale by each successful response.
    /// </summary>
    public static Dictionary<string, object> _points;
    public Dictionary<string, object> _game;
    public int _gameID;
    public bool _isPaidUser;

	/// <summary>
	/// Starts as an empty List&lt;int&gt;, but the server replaces it with a list of dictionaries,
	/// each carrying an "id". GetGiftInfo relies on that shape.
	/// </summary>
	public IList _gifts = new List<int>();
	public IList _receivedGifts;
	/// <summary>
	/// Blocks a second GetGifts while one is in flight. CheckInheritancedRequest also sets it, so
	/// gift fetching is refused during that check.
	/// </summary>
	public bool _isGiftReceiving;

    /// <summary>
    /// The gate for point grants and spends. It turns true after a successful point load,
    /// registration, add or use, and false after any failed point request or a reply without
    /// status.
    /// </summary>
    public bool _isPointLoad;
    /// <summary>
    /// True only between sending a request and receiving its reply. It is cleared before the
    /// response is inspected.
    /// </summary>
    public bool _isConnecting;
    public string _versionNo = string.Empty;
    public string _uniqueId = string.Empty;
    public int _platformId;
	public string _noticeLatestDatetime = string.Empty;
	/// <summary>
	/// Sent in the connecting start and finished notifications, so listeners can tell which request
	/// changed the input state.
	/// </summary>
	public int _requestType;	//接続タイプ　0:無し 1:ギフト受取準備 2:ギフト受取 3:ポイント取得準備 4:ポイント取得 5:ポイント付与準備 6:ポイント付与 7:クライアントユーザー新規 8:スマホ引き継ぎ送信 9:スマホ引き継ぎ受取 10:スマホ引き継ぎ完了 11:引き継ぎ状態確認
    
    /// <summary>
    /// Creates the manager on first access and fills version, bundle identifier and platform id
    /// from Application. DontDestroyOnLoad keeps that one instance alive across scene changes.
    /// </summary>
    public static CallerelManager Instance {
		get { 
			if (mInstance == null) {
				GameObject go = new GameObject("CallerelManager");
				mInstance = go.AddComponent<CallerelManager>();
                mInstance._versionNo = Application.version;
                mInstance._uniqueId = Application.identifier;
                mInstance._platformId = mInstance.GetPlatformId();
                mInstance._isConnecting = false;
				mInstance.adSetting = new Dictionary<string, object>();
				DontDestroyOnLoad(go);
			}
			return mInstance; 
		}
	}

    /// <summary>
    /// 新規ポイント取得・付与通信が出来るかチェック<br />
    /// ポイント取得に成功していれば通信可能
    /// </summary>
    /// <returns><c>true</c>, if point request was caned, <c>false</c> otherwise.</returns>
	public bool CanPointRequest(){
		// Returns only the cached flag and never contacts the server, so the answer reflects the
		// outcome of the most recent point-related request.
		return _isPointLoad;
	}

    /// <summary>
    /// クライアントユーザーキー取得<br />
    /// 暗号化状態で保存されている<br />
    /// キーが登録されていなければ空文字を返す
    /// </summary>
    /// <returns>The user key.</returns>
    public string GetUserKey(){
		// Returns an empty string when nothing is stored or after ResetUserKey. Callers across the
		// class treat that empty string as "not registered".
		string data = PlayerPrefs.GetString (CLIENT_USER_KEY, string.Empty);
		if (!data.Equals (string.Empty)) {
			data = AESCryption.Decrypt (data, AES_IV, AES_Key);	
		}
        return data;
	}

    /// <summary>
    /// クライアントユーザーキー暗号化保存
    /// </summary>
    /// <param name="userKey">User key.</param>
	public void SaveUserKey(string userKey){
		// The key is encrypted before it is written. PlayerPrefs.Save flushes it at once, so it
		// survives a crash right after registration.
		userKey = AESCryption.Encrypt (userKey, AES_IV, AES_Key);
        PlayerPrefs.SetString (CLIENT_USER_KEY, userKey);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// クライアントユーザーキー消去
    /// </summary>
	public void ResetUserKey(){
		// Writes an empty string rather than deleting the entry, which gives the same empty result
		// in GetUserKey and lets AddClientUser register again.
		PlayerPrefs.SetString (CLIENT_USER_KEY, string.Empty);
		PlayerPrefs.Save();
	}

    /// <summary>
    /// 直近で完了させたログキー一覧を取得し、未完了リストからその履歴を削除<br />
    /// 直近で削除したリクエストログが無い場合は未処理なし
    /// ※再通信の際の事前チェック用
    /// </summary>
	public void UpdateRequestListCheck(){
		// Rebuilds the pending list, keeping only keys whose log is not yet complete and dropping
		// empty entries. For example, with [a, b] where a is complete, [b] is saved. If nothing is
		// complete, the list is left untouched, empty entries included.
		List<string> keyList = new List<string>();
		bool isComplete = false;
		List<string> request_list = PlayerPrefsUtility.LoadList<string> ("2gudm_list");
		foreach(string key in request_list){
			if (!key.Equals(string.Empty)) {
				bool check = IsRequestComplete(key);
				if (check) {
					isComplete = true;
				}else{
					keyList.Add (key);	//未完了リストに追加
				}
			}
		}
        if (isComplete) {
			//更新
			PlayerPrefsUtility.SaveList ("2gudm_list", keyList);
		}
	}

    /// <summary>
    /// 引数ユニークキーのログデータが完了しているか確認
    /// </summary>
    /// <returns><c>true</c>, if request complete was ised, <c>false</c> otherwise.</returns>
    /// <param name="key">Key.</param>
	public bool IsRequestComplete(string key){
		// Only a stored "complete" value of exactly 1 counts as done. Every other value, including
		// 0 from a new log, returns false.
		bool ret = false;
		Dictionary<string, object> dict = PlayerPrefsUtility.LoadDict<string, object> ("2gudm_" + key);
		int complete = (int)dict ["complete"];
		if (complete == 1) {
			ret = true;
		}
		return ret;
	}

    /// <summary>
    /// 再通信事前チェック<br />
    /// 処理未了の履歴があるか確認し、あった場合は再通信を行う
    /// ＋確認ダイアログ表示
    /// </summary>
	public void ReRequestCheck2(){
        // Walks the pending list, skips finished entries and acts only on the first unfinished
        // one, then stops. A logged spend (use_flg 1) is not resent. A logged grant is resent
        // through AddPoint with the saved values, and a dialog then shows the balance before and
        // after.
        List<string> request_list = PlayerPrefsUtility.LoadList<string> ("2gudm_list");
        foreach (string key in request_list) {
			if (!key.Equals (string.Empty)) {
				bool check = IsRequestComplete (key);
				if (check) {
					continue;	//完了してればスルー
				} else {
					// 完了してなければユニークキーを元に再通信
					// 使用フラグ、コールバックの有無、ポイントキー、個数、アイテムID、キー、領収書、価値、通貨単位
					Dictionary<string, object> dict = PlayerPrefsUtility.LoadDict<string, object> ("2gudm_" + key);
					int use_flg = (int)dict ["use_flg"];
					string pointKey = (string)dict ["point_key"];
					int count = (int)dict ["count"];
					string receipt = (string)dict ["receipt"];
					float price = (float)dict ["price"];
					string currencyUnit = (string)dict ["currency_unit"];
					string itemId = (string)dict ["item_id"];
					int freeCount = (int)dict ["free_count"];
					int reason = (int)dict ["reason"];
					int giftID = (int)dict ["gift_id"];
					// This flag decides between the two branches: 1 marks a spend, 0 a grant.
					if (use_flg == 1) {
						// 完了報告は必要ないのでスキップ
					} else {
						// The total before the resend is taken here, ahead of the request. If
						// points are not loaded, AddPoint refuses the request and this delegate
						// never runs.
						var freePoint = CallerelManager.Instance.GetFreePoint(pointKey);
						var paidPoint = CallerelManager.Instance.GetPaidPoint(pointKey);
						var beforePoint = freePoint + paidPoint;
						//完了報告ログがなければ、ポイント付与の通信を行う
 						AddPoint (delegate {
							//再通信成功
							//ダイアログ表示
							freePoint = CallerelManager.Instance.GetFreePoint(pointKey);
							paidPoint = CallerelManager.Instance.GetPaidPoint(pointKey);
							var afterPoint = freePoint + paidPoint;
							// The dialog is placed under the active scene's canvas. Its before and
							// after values are sums of free and paid points, for example 30 + 70 =
							// 100 before and 30 + 170 = 200 after a grant of 100.
							Instantiate(CallerelReRequestCompleteDialogCreator.CreateDialog(pointKey, beforePoint, afterPoint), Common.GetActiveSceneCanvas().transform);
						}, false, pointKey, count, itemId, key, receipt, price, currencyUnit,freeCount,reason, giftID);
					}
					// Stops after the first unfinished entry, even when that entry was a spend
					// that was not resent. Any later entries wait for the next call.
					break;	//1つ再通信したら終了
				}
			}
		}
	}

    /// <summary>
    /// 通信ログ作成<br />
    /// キー、報酬個数、付与理由、報酬フラグ、使用フラグ、ポイントキー、領収書、価値、通貨単位
    /// <list type="table">
    ///<item>
    /// <term>報酬フラグ</term>
    /// <description>0:課金報酬 or 1:無料報酬</description>
    /// </item>
    ///<item>
    /// <term>使用フラグ</term>
    /// <description>1:使用した 0:付与した</description>
    /// </item>
    ///</list>
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="count">Count.</param>
    /// <param name="reason">Reason.</param>
    /// <param name="freeFlg">Free flg.</param>
    /// <param name="useFlg">Use flg.</param>
    /// <param name="pointKey">Point key.</param>
    /// <param name="receipt">Receipt.</param>
    /// <param name="price">Price.</param>
    /// <param name="currencyUnit">Currency unit.</param>
	public void CreateRequestLog(string key, int count, int reason, int freeFlg, int useFlg, string pointKey, string receipt, float price, string currencyUnit){
		
		// Adds the key to the shared pending list before writing its data. The int fields and the
		// string fields go into two separate entries, with "_str" added to the second one's name.
		List<string> request_list = PlayerPrefsUtility.LoadList<string> ("2gudm_list");
		request_list.Add (key);
		PlayerPrefsUtility.SaveList ("2gudm_list", request_list);
		
		Dictionary<string, int> dict = new Dictionary<string, int> (){
			{"complete", 0},
			{"count", count},
			{"reason", reason},
			{"free_flg", freeFlg},
			{"use_flg", useFlg}
		};

		Dictionary<string, string> dictStr = new Dictionary<string, string> (){
			{"point_key", pointKey},
			{"receipt", receipt},
			{"currency_unit", currencyUnit}
		};

		PlayerPrefsUtility.SaveDict<string, int> ("2gudm_" + key, dict);
		PlayerPrefsUtility.SaveDict<string, string> ("2gudm_" + key + "_str", dictStr);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 通信ログ作成（Point対応版）<br />
    /// キー、報酬個数、付与理由、報酬フラグ、使用フラグ、ポイントキー、領収書、価値、通貨単位
    /// <list type="table">
    ///<item>
    /// <term>報酬フラグ</term>
    /// <description>0:課金報酬 or 1:無料報酬</description>
    /// </item>
    ///<item>
    /// <term>使用フラグ</term>
    /// <description>1:使用した 0:付与した</description>
    /// </item>
    ///</list>
    /// </summary>
	public void CreateRequestLog2(int useFlg, string dateKey, string pointKey, int count, string itemId, string receipt, float price, string currencyUnit,int freeCount, int reason, int giftID){
		// Appends dateKey to the pending list and stores every field in one object dictionary with
		// complete set to 0. ReRequestCheck2 reads back exactly these field names.
		List<string> request_list = PlayerPrefsUtility.LoadList<string> ("2gudm_list");
		request_list.Add (dateKey);
		PlayerPrefsUtility.SaveList ("2gudm_list", request_list);

		Dictionary<string, object> dict = new Dictionary<string, object> (){
			{"complete", 0},
			{"count", count},
			{"point_key", pointKey},
			{"item_id", itemId},
			{"receipt", receipt},
			{"price", price},
			{"currency_unit", currencyUnit},
			{"reason", reason},
			{"gift_id", giftID},
			{"free_count", freeCount},
			{"use_flg", useFlg}
		};

		PlayerPrefsUtility.SaveDict<string, object> ("2gudm_" + dateKey, dict);
		PlayerPrefs.Save();
	}

    /// <summary>
    /// ログをリスト・ログ辞書から削除
    /// </summary>
    /// <param name="key">Key.</param>
    public void SetRequestComplete(string key){
		// Marks the entry complete first, so that UpdateRequestListCheck drops it from the pending
		// list. Only then are both stored entries deleted. If the deletes ran first, the check
		// could no longer see the entry as complete.
		Dictionary<string, object> dict = PlayerPrefsUtility.LoadDict<string, object> ("2gudm_" + key);
		dict ["complete"] = 1;	
		PlayerPrefsUtility.SaveDict<string, object> ("2gudm_" + key, dict);
		UpdateRequestListCheck ();	//完了した通信をリストから削除
		PlayerPrefs.DeleteKey ("2gudm_" + key);
		PlayerPrefs.DeleteKey ("2gudm_" + key + "_str");
    }

    /// <summary>
    /// 有償ポイント取得<br />
    /// 引数に指定するポイントキーは以下から選ぶ<br />
    /// <br />
    /// <list type="table">
    ///<item>
    /// <term>CallerelManager.POINT_KEY_1</term>
    /// <description>プレミアムポイント</description>
    /// </item>
    ///<item>
    /// <term>CallerelManager.POINT_KEY_2</term>
    /// <description>ちけっと</description>
    /// </item>
    ///</list>
    /// <br /><br />
    /// ※必ずポイント通信に成功してからこの関数を呼ぶ事<br />
    ///失敗してたら-1を返す
    /// </summary>
    /// <returns>The paid point.</returns>
    /// <param name="pointKey">Point key.</param>
    public int GetPaidPoint(string pointKey){
		// Returns -1 until a point request succeeds. When points are loaded, the value is read as
		// long and then narrowed to int, and a point key missing from _points throws
		// KeyNotFoundException from the dictionary indexer.
		if(_isPointLoad){
            Dictionary<string,object> dict = (Dictionary<string,object>)_points[pointKey];
            return (int)(long)dict["compensation"];
		}
		return -1;
	}

    /// <summary>
    /// 無償ポイント取得<br />
    /// プレミアムポイントにのみ適応される<br />
    /// 引数に指定するポイントキーは以下から選ぶ<br />
    /// <br />
    /// <list type="table">
    ///<item>
    /// <term>CallerelManager.POINT_KEY_1</term>
    /// <description>プレミアムポイント</description>
    /// </item>
    ///<item>
    /// <term>CallerelManager.POINT_KEY_2</term>
    /// <description>ちけっと</description>
    /// </item>
    ///</list>
    /// <br /><br />
    /// ※必ずポイント通信に成功してからこの関数を呼ぶ事<br />
    ///失敗してたら-１を返す
    /// </summary>
    /// <returns>The free point.</returns>
    /// <param name="pointKey">Point key.</param>
    public int GetFreePoint(string pointKey){
		if(_isPointLoad){
			// Works the same way as GetPaidPoint but reads the "free" count. It also returns -1
			// while points are not loaded.
			Dictionary<string,object> dict = (Dictionary<string,object>)_points[pointKey];
			return (int)(long)dict["free"];
		}
		return -1;
	}

    /// <summary>
    /// パックIDに紐付随したギフト情報を返す
    /// </summary>
    /// <returns>The gift info.</returns>
    /// <param name="targetGiftID">Gift I.</param>
	public IDictionary GetGiftInfo(int targetGiftID){
		// A linear search that returns the first gift whose id matches, or null when none matches
		// or the list is empty.
		IDictionary ret = null;
		foreach (IDictionary dict in _gifts) {
			var id = (int)(long)dict ["id"];
			if (id == targetGiftID) {
				ret = dict;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// ギフト受取通信が出来るかチェック<br />
	/// </summary>
	/// <returns><c>true</c>, if gift request was caned, <c>false</c> otherwise.</returns>
	public bool CanGiftReceiveRequest(){
		// The only thing checked is the in-flight flag. A missing user key is checked separately
		// by the callers.
		if (_isGiftReceiving) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Does nothing, and calls neither the callback nor an error dialog, when no user key is stored
	/// or a gift request is already running.
	/// </summary>
	public void GetGifts(CallerelDelegate func, bool DebugMode){
		string data = GetUserKey ();
		if (!data.Equals (string.Empty)) {
			if (CanGiftReceiveRequest ()) {
				_isGiftReceiving = true;
				isDebug = DebugMode;
				callback = func;
				StartCoroutine(GetGiftsRequest());
			}
		}
	}

    /// <summary>
    /// Posts the user key to the get_gift action. On success _gifts is refreshed, and the in-flight
    /// flag is cleared at the end whatever the outcome.
    /// </summary>
    private IEnumerator GetGiftsRequest(){
        _requestType = (int)Callerel.RequestType.GetGifts;
        SetEventSystemEnabled(false);
        _isConnecting = true;
        string connectUrl = string.Format(SERVER_GIFT_URL,"get_gift",_uniqueId,_platformId,_versionNo);

        WWWForm form = new WWWForm();
		form.AddField ("user_key", GetUserKey ());
        UnityWebRequest request = UnityWebRequest.Post(connectUrl, form);
        request.timeout = 20;

        yield return request.SendWebRequest();

        _isConnecting = false;

		// A network or HTTP error shows the error dialog with -1 and posts ErrorConnect, but the
		// stored callback is not called.
		if (request.isHttpError || request.isNetworkError) {
            // 通信エラー時は前回ポイント保持
            _isPointLoad = false;
			// 接続エラーによる復元失敗ダイアログ表示
			FailedCallback (-1);
			NotificationCenter.DefaultCenter.PostNotification (this, "ErrorConnect");
		} else {
			// A reply that is neither an error nor code 200 skips parsing and both the callback
			// and the dialog. Only the cleanup at the end runs.
			if (request.responseCode == 200) {
                bool success = false;
                int status = 0;
                string json = request.downloadHandler.text;
                Dictionary<string,object> resultJson = Json.Deserialize(json) as Dictionary<string,object>;
                // The check is a substring test on the raw text. Once it passes, status is read
                // from the parsed dictionary and used both for the switch and for the failure
                // dialog.
                if(json.Contains("status")){
                    status = (int)(long) resultJson["status"];
                    switch ((int)(long)resultJson["status"]) {
                        // Both "gifts exist" and "no gifts" count as success and replace _gifts.
                        // Any other status leaves success false.
                        case (int)Callerel.StatusCode.EXIST_GIFT:
                            success = true;
                            _gifts = (IList)resultJson["gifts"];
                            break;
                        case (int)Callerel.StatusCode.EMPTY_GIFT:
                            success = true;
                            _gifts = (IList)resultJson["gifts"];
                            break;
                    }
                }else{
                    //データ通信に失敗してたらポイント情報消去
                    _isPointLoad = false;
                }
                SetEventSystemEnabled(true);

				// On failure the dialog shows whether or not a callback is set, and the callback
				// runs only on success.
				if (callback != null) {
					if (success) {
						callback ();
					}else{
						FailedCallback (status);
					}
				}else if(!success){
					FailedCallback (status);
				}
            }
        }
        // The in-flight flag is reset only here, after the request is disposed. On the 200 path
        // SetEventSystemEnabled(true) has already run once, so the finished notification is posted
        // twice.
        request.Dispose();
		_isGiftReceiving = false;
        SetEventSystemEnabled(true);
    }

	/// <summary>
	/// Unlike GetGifts, there is no in-flight guard here, so two receive requests can overlap.
	/// </summary>
	public void ReceiveGift(CallerelDelegate func, bool DebugMode, bool allReceive, int giftID){
		string data = GetUserKey ();
		if (!data.Equals (string.Empty)) {
				isDebug = DebugMode;
				callback = func;
				StartCoroutine	(ReceiveGiftRequest(allReceive, giftID));
		}
	}

	/// <summary>
	/// Posts to receive_gift. all_receive_gift is added only when allReceive is true, and gift_id
	/// is always sent, even when all gifts are being received.
	/// </summary>
	private IEnumerator ReceiveGiftRequest(bool allReceive, int giftID){
		_requestType = (int)Callerel.RequestType.ReceiveGifts;
		SetEventSystemEnabled(false);
		_isConnecting = true;
		string connectUrl = string.Format(SERVER_GIFT_URL, "receive_gift", _uniqueId, _platformId, _versionNo);

		WWWForm form = new WWWForm();
		form.AddField ("user_key", GetUserKey ());
		if (allReceive) {
			form.AddField ("all_receive_gift", 1);
		}
		form.AddField ("gift_id", giftID);	
		UnityWebRequest request = UnityWebRequest.Post(connectUrl, form);
		request.timeout = 20;

		yield return request.SendWebRequest();

		_isConnecting = false;
		if (request.isHttpError || request.isNetworkError) {
			// 通信エラー時は前回ポイント保持
			_isPointLoad = false;
			// 接続エラーによる復元失敗ダイアログ表示
			FailedCallback (-1);
			NotificationCenter.DefaultCenter.PostNotification (this, "ErrorConnect");
		} else {
			if (request.responseCode == 200) {
				bool success = false;
				int status = 0;
				string json = request.downloadHandler.text;
				Dictionary<string,object> resultJson = Json.Deserialize(json) as Dictionary<string,object>;
				if(json.Contains("status")){
					status = (int)(long) resultJson["status"];
					switch ((int)(long)resultJson["status"]) {
						// On success the gifts, points, paid-user flag, game id and received gifts
						// are refreshed and GiftReceived is posted. _isPointLoad is not changed on
						// this path.
						case (int)Callerel.StatusCode.SUCCESS_RECEIVE_GIFT:
							success = true;
							_gifts = (IList)resultJson["gifts"];
							_points = (Dictionary<string, object>)resultJson["point"];
							_isPaidUser = (bool)resultJson["is_paid_user"];
							_gameID = (int)(long)resultJson["game_id"];
							_receivedGifts = (IList)resultJson["received_gifts"];
							NotificationCenter.DefaultCenter.PostNotification(this, "GiftReceived");
							break;
						// Posts ErrorGiftReceived but leaves success false, so the error dialog
						// with this status also appears.
						case (int)Callerel.StatusCode.ERROR_RECEIVE_GIFT:
							NotificationCenter.DefaultCenter.PostNotification(this, "ErrorGiftReceived");
							break;
					}
				}else{
					//データ通信に失敗してたらポイント情報消去
					_isPointLoad = false;
				}
			  SetEventSystemEnabled(true);
			  if (callback != null) {
				  if (success) {
					  callback ();
				  }else{
					  FailedCallback (status);
				  }
			  }else if(!success){
				  FailedCallback (status);
			  }
            }
		}
		request.Dispose();
		SetEventSystemEnabled(true);
	}

    /// <summary>
    /// ポイント取得
    /// </summary>
    /// <param name="func">Func.</param>
    /// <param name="DebugMode">If set to <c>true</c> debug mode.</param>
	public void LoadPoint(CallerelDelegate func, bool DebugMode){
		string data = GetUserKey ();
		if (!data.Equals (string.Empty)) {
			isDebug = DebugMode;
			callback = func;
			StartCoroutine(LoadPointRequest());	
		}
	}

    /// <summary>
    /// ポイント取得通信
    /// </summary>
    /// ※呼び出し方が特殊なのでPublicメソッドを推奨
    /// <returns>The point request.</returns>
    private IEnumerator LoadPointRequest(){
        // On success it sets _isPointLoad, refreshes points, game data, gifts and the latest
        // notice time, and loads the ad settings.
        _requestType = (int)Callerel.RequestType.LoadPoints;
        SetEventSystemEnabled(false);
        _isConnecting = true;
        string connectUrl = string.Format(SERVER_POINT_URL,"get_point",_uniqueId,_platformId,_versionNo);

        WWWForm form = new WWWForm();
		form.AddField ("user_key", GetUserKey ());
        UnityWebRequest request = UnityWebRequest.Post(connectUrl, form);
        request.timeout = 20;

        yield return request.SendWebRequest();

        _isConnecting = false;
        if (request.isHttpError || request.isNetworkError) {
            // 通信エラー時は前回ポイント保持
            _isPointLoad = false;
			// 接続エラーによる復元失敗ダイアログ表示
			FailedCallback (-1);
			NotificationCenter.DefaultCenter.PostNotification (this, "ErrorConnect");
        } else {
            if (request.responseCode == 200) {
                bool success = false;
                int status = 0;
                string json = request.downloadHandler.text;
                Dictionary<string,object> resultJson = Json.Deserialize(json) as Dictionary<string,object>;
                if(json.Contains("status")){
                    status = (int)(long) resultJson["status"];
                    switch ((int)(long)resultJson["status"]) {
                        // Only this status counts as success. Any other status keeps the previous
                        // point data but shows the error dialog.
                        case (int)Callerel.StatusCode.SUCCESS_GET_POINT:
                            success = true;
                            _isPointLoad = true;
                            _points = (Dictionary<string,object>)resultJson["point"];
                            _isPaidUser = (bool)resultJson["is_paid_user"];
                            _game = (Dictionary<string,object>)resultJson["Game"];
                            _gameID = (int)(long)resultJson["game_id"];
							_gifts = (IList)resultJson["gifts"];
							_noticeLatestDatetime = (string)resultJson ["notice_latest_datetime"];
							// ad_manages arrives as a JSON string inside the JSON reply, so it is
							// parsed a second time before SetJsonData reads it.
							Dictionary<string,object> addManageDict = Json.Deserialize((string)resultJson["ad_manages"]) as Dictionary<string,object>;
							SetJsonData( addManageDict);
                            break;
                    }
                }else{
                    //データ通信に失敗してたらポイント情報消去
                    _isPointLoad = false;
                }
                SetEventSystemEnabled(true);

				if (callback != null) {
					if (success) {
						callback ();
					}else{
						FailedCallback (status);
					}
				}else if(!success){
					FailedCallback (status);
				}
            }
        }
        request.Dispose();
        SetEventSystemEnabled(true);
    }


    /// <summary>
    /// ポイント付与
    /// <list type="table">
    ///<item>
    /// <term>DebugMode</term>
    /// <description>デバックログを出力するかどうか</description>
    /// </item>
    ///</list>
    /// </summary>
    /// <param name="func">Func.</param>
    /// <param name="pointKey">Point key.</param>
    /// <param name="count">Count.</param>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="buyDateKey">Buy date key.</param>
    /// <param name="receipt">Receipt.</param>
    /// <param name="price">Price.</param>
    /// <param name="currencyUnit">Currency unit.</param>
	public void AddPoint(CallerelDelegate func, bool DebugMode, string pointKey, int count, string itemId, 
		string buyDateKey, string receipt, float price, string currencyUnit, int freeCount, int freeGiveReason, int freeGiftID){
		
		// The "compen" suffix is appended unless the key already contains it, which keeps resends
		// from ReRequestCheck2 on the same key. The log is written before the coroutine starts, so
		// a request that never completes leaves an unfinished entry behind.
		string data = GetUserKey ();
		if (!data.Equals (string.Empty)) {
			if (CanPointRequest ()) {
				string requestKey = buyDateKey;
				if (!requestKey.Contains ("compen")) {
					requestKey += "compen";
				}
				CreateRequestLog2 (0, requestKey, pointKey, count, itemId, receipt, price, currencyUnit,freeCount,freeGiveReason, freeGiftID);
				isDebug = DebugMode;
				callback = func;
				StartCoroutine(AddPointRequest(pointKey, count, itemId, requestKey, receipt, price, currencyUnit,freeCount,freeGiveReason, freeGiftID));	
			}
			else
			{
				// When points have not loaded, the request is refused through CantRequestCallback,
				// which has an empty body, so the caller gets no callback.
				CantRequestCallback();
			}
		}
	}

	/// <summary>
	/// ポイント付与通信<br />
	/// <list type="table">
    ///<item>
	/// <term> <c>param:pointKey</c> </term>
	/// <description> CallerelManagerのPOINT_KEY 定数を利用してください </description>
	/// </item>
	///</list>
	/// </summary>
	/// <returns>The point request.</returns>
	/// <param name="buyDateKey">Buy date key.</param>
	/// <param name="price">Price.</param>
	private IEnumerator AddPointRequest(string pointKey, int count, string itemId, 
		string buyDateKey, string receipt, float price, string currencyUnit, int freeCount, int freeGiveReason, int freeGiftID){
		// A paid count of 0 switches the request type to a plain add, so a free-only grant reports
		// differently to listeners.
		_requestType = (int)Callerel.RequestType.AddBuyPoints;
		if(count == 0){
			_requestType = (int)Callerel.RequestType.AddPoints;
		}
		SetEventSystemEnabled(false);
		_isConnecting = true;
        // Set true for the duration of the request. Every failure path below sets it false again.
        _isPointLoad = true;

        string connectUrl = string.Format(SERVER_POINT_URL,"add_point",_uniqueId,_platformId,_versionNo);


        WWWForm form = new WWWForm();
		Dictionary<string,object> jsonDic = new Dictionary<string,object> (); 

		// The Settlement block is included only when count > 0 and the Free block only when
		// freeCount > 0. For example, count 0 with freeCount 5 sends only Free, and 0 with 0 sends
		// an empty object.
		if (count > 0) {
			Dictionary<string, object> settleDict = new Dictionary<string, object> (){
				{"point_key", pointKey},
				{"count", count},
				{"item_id", itemId},
				{"buy_date_key", buyDateKey},
				{"receipt", receipt},
				{"price", price.ToString()},
				{"currency_unit", currencyUnit}
			};
			jsonDic.Add ("Settlement", settleDict);
		}
		if (freeCount > 0) {
			Dictionary<string, object> freeDict = new Dictionary<string, object> (){
				{"point_key", pointKey},
				{"count", freeCount},
				{"give_date_key", buyDateKey},
				{"give_reason", freeGiveReason},
				{"gift_id", freeGiftID}
			};
			jsonDic.Add ("Free", freeDict);
		}
		string postJson = MiniJSON.Json.Serialize (jsonDic);
        form.AddField("user_key", GetUserKey());
		form.AddField("params", postJson);
        UnityWebRequest request = UnityWebRequest.Post(connectUrl, form);
        request.timeout = 20;

        yield return request.SendWebRequest();

        _isConnecting = false;
        if (request.isHttpError || request.isNetworkError) {
            _isPointLoad = false;
			// 接続エラーによる復元失敗ダイアログ表示
			FailedCallback (-1);
			NotificationCenter.DefaultCenter.PostNotification (this, "ErrorConnect");
        } else {
            if (request.responseCode == 200) {
                bool success = false;
                int status = 0;
                string json = request.downloadHandler.text;
                Dictionary<string,object> resultJson = Json.Deserialize(json) as Dictionary<string,object>;
                if(json.Contains("status")){
                    status = (int)(long) resultJson["status"];
                    switch ((int)(long)resultJson["status"]) {
                        case (int)Callerel.StatusCode.SUCCESS_ADD_SETTLEMENT:
                            success = true;
                            // Completes the log under the same suffixed key, which removes it from
                            // the pending list so it is not resent.
                            SetRequestComplete(buyDateKey);	//削除処理
                            _isPointLoad = true;
                            _points = (Dictionary<string,object>)resultJson["point"];
                            _isPaidUser = (bool)resultJson["is_paid_user"];
                            _gameID = (int)(long)resultJson["game_id"];
                            NotificationCenter.DefaultCenter.PostNotification(this, "ProcessPurchase");
                            break;
                        // Each failure status, and any unknown status, clears _isPointLoad.
                        // Further adds and spends are then refused until LoadPoint succeeds again.
                        case (int)Callerel.StatusCode.ERROR_ADD_SETTLEMENT:
                            _isPointLoad = false;
                            break;
                        case (int)Callerel.StatusCode.ERROR_GAME_MISSING:
                            _isPointLoad = false;
                            break;
                        default:
                            _isPointLoad = false;
                            break;
                    }
                }else{
                    //データ通信に失敗してたらポイント情報消去
                    _isPointLoad = false;
                }
                SetEventSystemEnabled(true);

				if (callback != null) {
					if (success) {
						callback ();
					}else{
						FailedCallback (status);
					}
				}else if(!success){
					FailedCallback (status);
				}
            }
        }
        request.Dispose();
        SetEventSystemEnabled(true);
    }

    /// <summary>
    /// ポイント消費<br />
    /// <list type="table">
    ///<item>
    /// <term> <c>param:DebugMode</c> </term>
    /// <description> デバックログを出力するかどうか </description>
    /// </item>
    ///<item>
    /// <term> <c>param:pointKey</c> </term>
    /// <description> CallerelManagerのPOINT_KEY 定数を利用してください </description>
    /// </item>
    ///<item>
    /// <term> <c>param:reason</c> </term>
    /// <description> 使用理由のenumを利用してください </description>
    /// </item>
    ///</list>
    /// </summary>
    /// <returns>The point.</returns>
    /// <param name="func">Func.</param>
    /// <param name="DebugMode">Debug mode.</param>
    /// <param name="pointKey">Point key.</param>
    /// <param name="count">Count.</param>
    /// <param name="reason">Reason.</param>
	public void UsePoint(CallerelDelegate func, bool DebugMode, string pointKey, int count, int reason, string useDateKey, int freeCount){
		// Needs a user key, loaded points, and at least one positive count. Unlike AddPoint, it
		// writes no log before sending.
		string data = GetUserKey ();
		if (!data.Equals (string.Empty)) {
			if (CanPointRequest ()) {
				if (count >= 1 || freeCount >= 1) {
					string requestKey = useDateKey;
					if (!requestKey.Contains ("compen")) {
						requestKey += "compen";
					}
					isDebug = DebugMode;
					callback = func;
					StartCoroutine(UsePointRequest(pointKey, count, reason, requestKey, freeCount));	
				}else{
					CantRequestCallback();
				}
			}
			else
			{
				CantRequestCallback();
			}
		}
	}

	///ポイント消費通信
	/// <param name="pointKey">CallerelManagerのPOINT_KEY 定数を利用してください</param>
	/// <param name="reason">使用理由のenumを利用してください</param>
    private IEnumerator UsePointRequest(string pointKey, int count, int reason, string useDateKey, int freeCount){
        _requestType = (int)Callerel.RequestType.UsePoints;
        SetEventSystemEnabled(false);
        _isConnecting = true;
        _isPointLoad = true;

        string connectUrl = string.Format(SERVER_POINT_URL,"use_point",_uniqueId,_platformId,_versionNo);

        WWWForm form = new WWWForm();
		Dictionary<string,object> jsonDic = new Dictionary<string,object> (); 
		// The settlement block names its reason "reason" and the free block names it "use_reason".
		// Both take the same value.
		if (count > 0) {
			Dictionary<string, object> settleDict = new Dictionary<string, object> (){
				{"point_key", pointKey},
				{"count", count},
				{"use_date_key", useDateKey},
				{"reason", reason}
			};
			jsonDic.Add ("Settlement", settleDict);
		}
		if (freeCount > 0) {
			Dictionary<string, object> freeDict = new Dictionary<string, object> (){
				{"point_key", pointKey},
				{"count", freeCount},
				{"use_date_key", useDateKey},
				{"use_reason", reason}
			};
			jsonDic.Add ("Free", freeDict);
		}
		string postJson = MiniJSON.Json.Serialize (jsonDic);
        form.AddField("user_key", GetUserKey());
		form.AddField("params", postJson);
        UnityWebRequest request = UnityWebRequest.Post(connectUrl, form);
        request.timeout = 20;

        yield return request.SendWebRequest();

        _isConnecting = false;
        if (request.isHttpError || request.isNetworkError) {
            _isPointLoad = false;
			// 接続エラーによる復元失敗ダイアログ表示
			FailedCallback (-1);
			NotificationCenter.DefaultCenter.PostNotification (this, "ErrorConnect");
        } else {
            if (request.responseCode == 200) {
                bool success = false;
                int status = 0;
                string json = request.downloadHandler.text;
                Dictionary<string,object> resultJson = Json.Deserialize(json) as Dictionary<string,object>;
                if(json.Contains("status")){
                    status = (int)(long) resultJson["status"];
                    switch ((int)(long)resultJson["status"]) {
                        case (int)Callerel.StatusCode.SUCCESS_USE_HISTORY:
                            success = true;
                            // Calls SetRequestComplete with the suffixed key even though UsePoint
                            // logged nothing under it.
                            SetRequestComplete(useDateKey);	//削除処理

                            _isPointLoad = true;
                            _points = (Dictionary<string,object>)resultJson["point"];
                            _isPaidUser = (bool)resultJson["is_paid_user"];
                            _gameID = (int)(long)resultJson["game_id"];
                            NotificationCenter.DefaultCenter.PostNotification(this, "ProcessPurchase");
                            break;
                        case (int)Callerel.StatusCode.ERROR_USE_HISTORY:
                            _isPointLoad = false;
                            break;
                        case (int)Callerel.StatusCode.ERROR_GAME_MISSING:
                            _isPointLoad = false;
                            break;
                        default:
                            _isPointLoad = false;
                            break;
                    }
                }else{
                    //データ通信に失敗してたらポイント情報消去
                    _isPointLoad = false;
                }
                SetEventSystemEnabled(true);
				if (callback != null) {
					if (success) {
						callback ();
					}else{
						FailedCallback (status);
					}
				}else if(!success){
					FailedCallback (status);
				}
            }
        }
        request.Dispose();
        SetEventSystemEnabled(true);
    }

    /**
     * 連続した通信処理を行おうとした時の処理
     **/
	void CantRequestCallback(){
	}

	/**
	 * 通信エラーダイアログ表示処理
	 **/
	void FailedCallback(int state = 0){
		// The state is -1 for network errors and otherwise the server status, which the dialog
		// creator receives. The dialog is parented to the active scene's canvas.
		Instantiate(CallerelErrorDialogCreator.CreateRequestErrorDialog (state), Common.GetActiveSceneCanvas().transform);
	}
    /***************************************************************************************************************
    //
    //  クライアント別固体認証サーバー通信メソッド
    //  クライアントがインストールされる度に作られるIDと結びつくユーザーキーを認証サーバーから得る
    //  ユーザーキーはサーバー側で生成される文字列で、サーバー側で作られるクライアント登録から割り当てられる
    //  ユーザーキーはプレイヤープレファレンスに保存し、取れないキーがあればユーザー新規登録を呼んで通信を行い、JSONからユーザーキーを検索して取得する
    //
    ****************************************************************************************************************
     * クライアント新規登録をしていなければ行う
     * func 通信成功時のコールバック
     * DebugMode　デバックログを出力するかどうか
     **/
    public void AddClientUser(CallerelDelegate func, bool DebugeMode){
		// Both overloads store the callback before delegating. If a user key already exists, no
		// request is made and the stored callback is not called.
		isDebug = DebugeMode;
		callback = func;
		AddClientUser ();
	}

	public void AddClientUser(CallerelDelegate func){
		callback = func;
		AddClientUser ();
	}

	/// <summary>
	/// Registers only when no user key is stored, so calling it again after success does nothing.
	/// </summary>
	public void AddClientUser(){
		string data = GetUserKey ();
		//空だった時だけ通信処理を行う
		if (data.Equals (string.Empty)) {
			StartCoroutine (AddClientUserRequest ());
		}
	}

    /**
     *  クライアント新規登録通信
     *  ※呼び出し方が特殊なのでPublicメソッドを推奨
     **/
    private IEnumerator AddClientUserRequest(){
		// Sends the platform id, device model and OS and no user key. A network error still calls
		// the callback, unlike the point requests.
		_requestType = (int)Callerel.RequestType.AddClientUser;
        SetEventSystemEnabled(false);
        _isConnecting = true;

        string connectUrl = string.Format(SERVER_CLIENT_ADD_URL,_uniqueId,_platformId,_versionNo);
        string deviceName = SystemInfo.deviceModel;
        string deviceOS = SystemInfo.operatingSystem;

        WWWForm form = new WWWForm();
        form.AddField("platform", _platformId);
        form.AddField("device_name", deviceName);
        form.AddField("device_os", deviceOS);
        UnityWebRequest request = UnityWebRequest.Post(connectUrl, form);
        request.timeout = 20;

        yield return request.SendWebRequest();

        _isConnecting = false;

        if (request.isHttpError || request.isNetworkError) {
			isLoad = true;
			if (callback != null) {
				callback ();
			}
			NotificationCenter.DefaultCenter.PostNotification (this, "ErrorConnect");
        } else {
            if (request.responseCode == 200) {
                string json = request.downloadHandler.text;
                Dictionary<string,object> resultJson = Json.Deserialize(json) as Dictionary<string,object>;
                if(json.Contains("status")){
                    switch ((int)(long)resultJson["status"]) {
                        // The new key is saved first, and the reply's points are taken as loaded.
                        // A registered device can then add or spend points without first calling
                        // LoadPoint.
                        case (int)Callerel.StatusCode.SUCCESS_ADD_CLIENT_USER:
							SaveUserKey ((string)resultJson ["user_key"]);
							//結果をユーザー新規登録時からそのままポイント引き継げるように
							_isPointLoad = true;
							_points = (Dictionary<string,object>)resultJson["point"];
							_isPaidUser = (bool)resultJson["is_paid_user"];
							_game = (Dictionary<string,object>)resultJson["Game"];
							_gameID = (int)(long)resultJson["game_id"];
							_gifts = (IList)resultJson["gifts"];
							_noticeLatestDatetime = (string)resultJson ["notice_latest_datetime"];
                            break;
                    }
                }else{
                    //データ通信に失敗してたらポイント情報消去
                    _isPointLoad = false;
                }
                SetEventSystemEnabled(true);
				// On a 200 reply the callback runs whatever the status, so it has to check
				// GetUserKey to learn whether registration worked.
				if (callback != null) {
					callback ();
				}
            }
        }
        request.Dispose();
        SetEventSystemEnabled(true);
    }

    /**
     * セーブデータ通信サーバー送信
     * クライアントユーザー新規登録する=そのユーザーに紐づけるセーブデータを送信する
     * ※送信する事で引き継ぎパスワードとクレデンシャルが発行する
     * DebugMode　デバックログを出力するかどうか
     **/
	public void SendSaveData(CallerelDelegate func, bool DebugeMode, string password){
		// Runs only for a registered device. The password goes to the server together with the
		// local save file.
		string data = GetUserKey ();
		//空でない時だけ通信処理を行う
		if (!data.Equals (string.Empty)) {
			isDebug = DebugeMode;
			callback = func;
			StartCoroutine(SendRequest(password));
		}
	}

    /**
     *  送信メソッド
     *  ※呼び出し方が特殊なのでPublicメソッドを推奨
     **/
	private IEnumerator SendRequest(string password){
		_requestType = (int)Callerel.RequestType.SendGameData;
        SetEventSystemEnabled(false);
        _isConnecting = true;
		string connectUrl = string.Format(SERVER_BASE_URL,_uniqueId,_platformId,_versionNo);
		
        // The save file sits in persistentDataPath and is named company.product.savedata.json. It
        // must exist, because File.ReadAllText throws when it is missing.
        string path = Application.persistentDataPath + "/";
		string fileName = Application.companyName+"."+Application.productName+".savedata.json";
        WWWForm form = new WWWForm();
        form.AddField("client_password", password);
        form.AddField("user_key", GetUserKey());

        form.AddField("savedata", File.ReadAllText(path + fileName));

		UnityWebRequest request = UnityWebRequest.Post(connectUrl, form);
        request.timeout = 20;

        yield return request.SendWebRequest();

        _isConnecting = false;

        if (request.isHttpError || request.isNetworkError) {
			isLoad = true;
			if (callback != null) {
				callback ();
			}
			NotificationCenter.DefaultCenter.PostNotification (this, "ErrorConnect");
        } else {
            if (request.responseCode == 200) {
                string json = request.downloadHandler.text;
                Dictionary<string,object> resultJson = Json.Deserialize(json) as Dictionary<string,object>;
                if(json.Contains("status")){
                    switch ((int)(long)resultJson["status"]) {
                        case (int)Callerel.StatusCode.ADD_INHERITANCE:
                            // Keeps the returned transfer password encrypted. Because it is
                            // stored, later CheckInheritancedRequest calls go ahead and ask
                            // whether the data was taken over.
                            PlayerPrefs.SetString(CLIENT_PASSWORD_KEY,AESCryption.Encrypt((string)resultJson["client_password"], AES_IV, AES_Key));
                            PlayerPrefs.Save();
                            NotificationCenter.DefaultCenter.PostNotification(this, "AddInheritance");
                            break;
                        case (int)Callerel.StatusCode.ERROR_INHERITANCE:
                            NotificationCenter.DefaultCenter.PostNotification(this, "ErrorInheritance");
                            break;
                    }
                }else{
                    //データ通信に失敗してたらポイント情報消去
                    _isPointLoad = false;
                }
				isLoad = true;
                SetEventSystemEnabled(true);
				if (callback != null) {
					callback ();
				}
            }
		}
        request.Dispose();
        SetEventSystemEnabled(true);
    }


    /***************************************************************************************************************
    //
    //  スマートフォンゲーム引き継ぎ用サーバー通信メソッド
    //
    ****************************************************************************************************************
     * セーブデータ配布通信　新端末で新ゲームを立ち上げて引き継ぎする側が使うメソッド
     * func 通信成功時のコールバック
     * DebugMode　デバックログを出力するかどうか
     * userid = クレデンシャル
     * password = 引き継ぎパスワード
     **/
    /**
     * 引き継ぎ1の部分
     **/
    public void SendReceiveRequest(CallerelDelegate func, bool DebugeMode, string userid, string password){
		// Although the transfer is driven by the other device's credentials, a local user key must
		// still exist before anything is sent.
		string data = GetUserKey ();
		if (!data.Equals (string.Empty)) {
			isDebug = DebugeMode;
			callback = func;
			StartCoroutine(SendReceiveRequest(userid, password));
		}
	}

    /**
     *  送信メソッド
     *  ※呼び出し方が特殊なのでPublicメソッドを推奨
     **/
	private IEnumerator SendReceiveRequest(string userid, string password){
		_requestType = (int)Callerel.RequestType.ReceiveGameData;
        SetEventSystemEnabled(false);
        _isConnecting = true;
		string connectUrl = string.Format(SERVER_RECEIVE_URL,_uniqueId,_platformId,_versionNo);
		
        WWWForm form = new WWWForm();
		// The credential typed in by the player is sent as user_key in place of this device's own
		// key.
		form.AddField ("user_key", userid);
        form.AddField("client_password",password);

		// The entered id is stored as plain text and the password encrypted, both before the
		// request is sent, so they remain even when the request fails.
		PlayerPrefs.SetString ("client_receive_user", userid);
        PlayerPrefs.SetString ("client_receive_password", AESCryption.Encrypt(password, AES_IV, AES_Key));
        PlayerPrefs.Save();

		UnityWebRequest request = UnityWebRequest.Post(connectUrl, form);
		request.timeout = 20;

        yield return request.SendWebRequest();

        _isConnecting = false;

        if (request.isHttpError || request.isNetworkError) {
			isLoad = true;
			if (callback != null) {
				callback ();
			}
			NotificationCenter.DefaultCenter.PostNotification (this, "ErrorConnect");
        } else {
            if (request.responseCode == 200) {
                string json = request.downloadHandler.text;
                Dictionary<string,object> resultJson = Json.Deserialize(json) as Dictionary<string,object>;
                if(json.Contains("status")){
                    switch ((int)(long)resultJson["status"]) {
                        case (int)Callerel.StatusCode.RECEIVE_INHERITANCE_DATA:
							// Taking over your own data is refused with ReceiveErrorSameUser, and
							// no file is touched.
							if (GetUserKey ().Equals ((string)resultJson ["user_key"])) {
								NotificationCenter.DefaultCenter.PostNotification (this, "ReceiveErrorSameUser");
							}else{
								//ファイル名
								string path = Application.persistentDataPath + "/";
								string fileName = Application.companyName + "." + Application.productName + ".savedata.json";
								//バックアップできるように古いやつとっとく
								SaveData.SetNullSavedatabase ();
								if (File.Exists (path + fileName + ".bk")) {
									File.Delete (path + fileName + ".bk");
								}
								File.Move (path + fileName, path + fileName + ".bk");
								//引き継ぎ者のセーブデータを保存する
								string outputFilePath = path + fileName;
								StreamWriter outStream = new StreamWriter (outputFilePath, false, System.Text.Encoding.GetEncoding ("utf-8"));
								outStream.Write ((string)resultJson ["jsondata"]);
								outStream.Close ();
								// After that, the local user key is replaced by the transferred
								// account's key and the transferred points are adopted.
								ResetUserKey();
								SaveUserKey ((string)resultJson ["user_key"]);
								//ポイントも持ってくる
								_points = (Dictionary<string,object>)resultJson["point"];
								_isPaidUser = (bool)resultJson["is_paid_user"];
								_game = (Dictionary<string,object>)resultJson["Game"];
								_gameID = (int)(long)resultJson["game_id"];
								NotificationCenter.DefaultCenter.PostNotification(this, "ReceiveInheritanceData");
							}
							break;
                        case (int)Callerel.StatusCode.ERROR_CODE_MISSING:
							NotificationCenter.DefaultCenter.PostNotification(this, "ErrorCodeMissing");
							break;
						case (int)Callerel.StatusCode.ERROR_CLIENT_USER_MISSING:
							NotificationCenter.DefaultCenter.PostNotification(this, "ErrorUserMissing");
							break;
                    }
                }else{
                    //データ通信に失敗してたらポイント情報消去
                    _isPointLoad = false;
                }
				isLoad = true;
                SetEventSystemEnabled(true);
				if (callback != null) {
					callback ();
				}
            }
		}
        request.Dispose();
        SetEventSystemEnabled(true);
    }

    /**
     * 引き継ぎ完了通信　引き継ぐ側が引き継ぎ完了した時に完了状態を送信するメソッド
     * func 通信成功時のコールバック
     * DebugMode　デバックログを出力するかどうか
     * userid = userkey
     * password = client_password
     **/
    /**
     * 引き継ぎ2の部分
     **/
    public void SendCompleteRequest(CallerelDelegate func, bool DebugeMode, string userid, string password){
		// Requires a local user key. The given id and password are posted along with the device
		// model and OS.
		string data = GetUserKey ();

			//空でない時だけ通信処理を行う
			if (!data.Equals (string.Empty)) {
				isDebug = DebugeMode;
				callback = func;
				StartCoroutine (SendCompleteRequest (userid, password));
			}
    }

    /**
     *  送信メソッド
     *  ※呼び出し方が特殊なのでPublicメソッドを推奨
     **/
    private IEnumerator SendCompleteRequest(string userid, string password){
		_requestType = (int)Callerel.RequestType.ReceiveComplete;
        SetEventSystemEnabled(false);
        _isConnecting = true;

		string connectUrl = string.Format(SERVER_COMPLETE_URL,_uniqueId,_platformId,_versionNo);
		string deviceName = SystemInfo.deviceModel;
		string deviceOS = SystemInfo.operatingSystem;

        WWWForm form = new WWWForm();
		form.AddField ("user_key", userid);
        form.AddField("client_password", password);
        form.AddField("device_name", deviceName);
        form.AddField("device_os", deviceOS);

		UnityWebRequest request = UnityWebRequest.Post(connectUrl, form);
        request.timeout = 20;

        yield return request.SendWebRequest();

        _isConnecting = false;

        if (request.isHttpError || request.isNetworkError) {
			isLoad = true;
			if (callback != null) {
				callback ();
			}
			NotificationCenter.DefaultCenter.PostNotification (this, "ErrorConnect");
        } else {
            if (request.responseCode == 200) {
                string json = request.downloadHandler.text;
                Dictionary<string,object> resultJson = Json.Deserialize(json) as Dictionary<string,object>;
                if(json.Contains("status")){
                    switch ((int)(long)resultJson["status"]) {
                        // Refreshes points and game data but leaves _isPointLoad unchanged.
                        case (int)Callerel.StatusCode.COMPLETE_INHERITANCE:
							_points = (Dictionary<string,object>)resultJson["point"];
							_isPaidUser = (bool)resultJson["is_paid_user"];
							_game = (Dictionary<string,object>)resultJson["Game"];
							_gameID = (int)(long)resultJson["game_id"];
                            break;
                    }
                }else{
                    //データ通信に失敗してたらポイント情報消去
                    _isPointLoad = false;
                }
				isLoad = true;
                SetEventSystemEnabled(true);
				if (callback != null) {
					callback ();
				}
            }
		}
        request.Dispose();
        SetEventSystemEnabled(true);
    }

	/// <summary>
	/// 引き継ぎ状態のサーバー問い合わせ
	/// </summary>
	public void CheckInheritancedRequest(CallerelDelegate func, bool DebugeMode){
		// Runs only when both a user key and a stored transfer password exist. Setting
		// _isGiftReceiving blocks GetGifts until the check ends.
		string data = GetUserKey ();
		if (!data.Equals (string.Empty)) {
			string password = PlayerPrefs.GetString (CLIENT_PASSWORD_KEY, string.Empty);
            if (!string.IsNullOrEmpty(password))
            {
                password = AESCryption.Decrypt(password, AES_IV, AES_Key);
            }
			// An empty result, from either a missing or an empty stored password, skips the check
			// and leaves the callback unset.
			if (!String.IsNullOrEmpty (password)) {		//引き継ぎパスワードがない=引き継いでいないのでチェックは行わない
				_isGiftReceiving = true;
				isDebug = DebugeMode;
				callback = func;
				StartCoroutine (CheckInheritancedRequest (password));
			}
		}
	}

	private IEnumerator CheckInheritancedRequest(string password){
		_requestType = (int)Callerel.RequestType.CheckInheritance;
		SetEventSystemEnabled(false);
		_isConnecting = true;
		string connectUrl = string.Format(SERVER_CHECK_COMPLETE_URL,_uniqueId,_platformId,_versionNo);

		WWWForm form = new WWWForm();
        form.AddField("user_key", GetUserKey());
		form.AddField("client_password",password);

		UnityWebRequest request = UnityWebRequest.Post(connectUrl, form);
		request.timeout = 20;

		yield return request.SendWebRequest();

		_isConnecting = false;

		if (request.isHttpError || request.isNetworkError) {
			isLoad = true;
			if (callback != null) {
				callback ();
			}
			NotificationCenter.DefaultCenter.PostNotification (this, "ErrorConnect");
        } else {
            if (request.responseCode == 200) {
                string json = request.downloadHandler.text;
                Dictionary<string,object> resultJson = Json.Deserialize(json) as Dictionary<string,object>;
                if(json.Contains("status")){
                    switch ((int)(long)resultJson["status"]) {
                        // Once the server reports the data as taken over, the local save is moved
                        // to backup and cleared, and the user key and transfer password are
                        // erased. The next AddClientUser call then registers the device again.
                        case (int)Callerel.StatusCode.COMPLETE_INHERITANCE:
							//バックアップとって
							SavedataBackUp();
							//引き継ぎあり状態からは削除
                            SaveData.Clear();
                            ResetUserKey();
                            PlayerPrefs.SetString (CLIENT_PASSWORD_KEY, string.Empty);
                            PlayerPrefs.Save();
                            break;
                    }
                }else{
                    //データ通信に失敗してたらポイント情報消去
                    _isPointLoad = false;
                }
				isLoad = true;
                SetEventSystemEnabled(true);
				if (callback != null) {
					callback ();
				}
            }
        }
		// Cleared whatever the outcome, so gift requests can resume.
		_isGiftReceiving = false;
        request.Dispose();
        SetEventSystemEnabled(true);
	}

	/// <summary>
	/// セーブデータのバックアップ処理
	/// </summary>
	public void SavedataBackUp(){
		// Drops the in-memory save first, removes any older ".bk", then renames the current save.
		// File.Move throws when there is no current save file.
		string path = Application.persistentDataPath + "/";
		string fileName = Application.companyName+"."+Application.productName+".savedata.json";
		SaveData.SetNullSavedatabase ();
		if (File.Exists (path + fileName + ".bk")) {
			File.Delete (path + fileName + ".bk");
		}
		File.Move (path + fileName, path + fileName + ".bk");
	}

	/// <summary>
	/// セーブデータのバックアップから戻すメソッド
	/// </summary>
	public void SavedataRestore(){
		// Does nothing when no backup exists. Otherwise it replaces the current save with the
		// backup and quits the application, so the restored data is read on the next launch.
		string path = Application.persistentDataPath + "/";
		string fileName = Application.companyName+"."+Application.productName+".savedata.json";
		if (File.Exists (path + fileName + ".bk")) {
			SaveData.SetNullSavedatabase ();
			File.Delete(path + fileName);
			File.Move (path + fileName + ".bk", path + fileName);
			Application.Quit ();
		}
	}

	/**
	 * プラットフォームID取得
	 **/
	int GetPlatformId(){
		// Always returns the Android id, whatever the runtime platform. GetNoticeUrl, by contrast,
		// picks its platform id at runtime.
		return (int)Callerel.Platform.ANDROID_OS;
	}

	/**
	 * 他の処理中に通信を送られないようにEventSystem操作
	 **/
	public void SetEventSystemEnabled(bool flg){
		// Logs the name of every root object, and toggles only root objects named exactly
		// "EventSystem", which blocks UI input while a request runs.
		Scene scene = SceneManager.GetActiveScene ();
		GameObject[] roots = scene.GetRootGameObjects();
		foreach(var go in roots){
			Debug.Log (go.name);
			if (go.name.Equals ("EventSystem")) {
				go.SetActive (flg);
			}
		}
		// Disabling posts CallerelConnectingStart and enabling posts CallerelConnectingFinished.
		// Both carry the current _requestType.
		if (!flg) {
			Hashtable aHash = new Hashtable ();
			aHash.Add ("requestType", _requestType);
			NotificationCenter.DefaultCenter.PostNotification (this, "CallerelConnectingStart", aHash);
		}else{
			Hashtable aHash = new Hashtable ();
			aHash.Add ("requestType", _requestType);
			NotificationCenter.DefaultCenter.PostNotification (this, "CallerelConnectingFinished", aHash);
		}
	}

	/// <summary>
	/// The rect is in the canvas reference resolution and is scaled by Screen.width over the
	/// reference width. For example, a 750 reference, a 1500 screen, x 50 and width 650 give scale
	/// 2, left 100 and right 1500 − (100 + 1300) = 100.
	/// </summary>
	public void ShowNoticeWebView (Rect rect) {
		Debug.Log (GetNoticeUrl());
		//レイアウトの調整
		var canvasScaler = GameObject.FindObjectOfType<CanvasScaler>();
		var scale = Screen.width / canvasScaler.referenceResolution.x;
		RectOffset offset = new RectOffset();
		offset.left = (int)(rect.x * scale);
		offset.right = (int)(Screen.width - (offset.left + rect.width * scale));
		// Bottom is measured from the screen's lower edge and top is the remainder. With height
		// 1000 at scale 2 on a 2668 screen, and y 100 giving bottom 200, top is 2668 − (200 +
		// 2000) = 468.
		offset.bottom = (int)(rect.y * scale);
		offset.top = (int)(Screen.height - (offset.bottom + rect.height * scale));
		var canvas  = GameObject.Find("Canvas");
		webViewObject = LoadWebViewObject(offset);
		webViewObject.transform.SetParent(canvas.transform);
	}

	public void HideNoticeWebView(){
		// Does nothing when no notice view has been shown.
		if (webViewObject != null) {
			Destroy(webViewObject);
		}
	}

	/// <summary>
	/// Init runs only on Android and iOS. Margins, visibility and the URL are applied on every
	/// platform. The JavaScript, error and loaded callbacks log only while isDebug is set.
	/// </summary>
	private WebViewObject LoadWebViewObject (RectOffset offset){
		webViewObject = (new GameObject ("WebViewObject")).AddComponent<WebViewObject> ();
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			webViewObject.Init (
				(string msg) => {
					if(isDebug){
						Debug.Log (string.Format ("CallFromJS[{0}]", msg));
					}
				},
				true,
				"Telvovo/1.0 (CallerelManager; iOS Android application unity webview)",
				(string msg) => {
					if(isDebug){
						Debug.Log (string.Format ("CallOnError[{0}]", msg));
					}
				},
				null,
				(string msg) => {
					if(isDebug){
						Debug.Log (string.Format ("CallOnLoaded[{0}]", msg));
					}
				},
				false,
				null
			);
		}
		webViewObject.SetMargins (offset.left, offset.top, offset.right, offset.bottom);
		webViewObject.SetVisibility (true);
		webViewObject.LoadURL(GetNoticeUrl());
		return webViewObject;
	}

	/// <summary>
	/// Uses the game id from the most recent server reply and picks the iOS, Android or all-device
	/// platform id from the runtime. Before any reply the id is 0.
	/// </summary>
	private static string GetNoticeUrl(){
		string url = string.Empty;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			url = string.Format (NOTICE_BASE_URL, CallerelManager.Instance._gameID, (int)Callerel.Platform.IOS);
		} else if (Application.platform == RuntimePlatform.Android) {
			url = string.Format (NOTICE_BASE_URL, CallerelManager.Instance._gameID, (int)Callerel.Platform.ANDROID_OS);
		} else {
			url = string.Format (NOTICE_BASE_URL, CallerelManager.Instance._gameID, (int)Callerel.Platform.ALL_DEVICE);	
		}
		return WWW.UnEscapeURL (url);
	}


	/////////////////////////////////////////////////////////////////////
	//    以降はJSON経由広告設定情報配信に関する処理
	////////////////////////////////////////////////////////////////////

	int[] keyList = {1,2,3,4,5,6};

	/// <summary>
	/// Sets the json data.
	/// </summary>
	/// <param name="json">JSON.</param>
	private void SetJsonData(Dictionary<string, object> json)
	{	
		// Looks up only the keys "1" to "6" and ignores any others. A type missing from this reply
		// keeps its earlier entry in adSetting.
		foreach (int key in keyList) {
			if (json.ContainsKey (key.ToString())) {
				SetValue (key.ToString(), (List<object>)json [key.ToString()]);
			}
		}
	}

	private void SetValue(string adType, List<object> json)
	{
		// ToString followed by int.Parse accepts the fields whether MiniJSON returned them as
		// numbers or as strings. A non-numeric value throws FormatException.
		var AdNetworkData = new List<Dictionary<string, int>> ();	// 辞書これ

		foreach (IDictionary item in json)
		{
			var AdItem = new Dictionary<string, int> ();	// 入力される中の１要素
			AdItem.Add("ad_network_id", int.Parse(item["ad_network_id"].ToString()));
			AdItem.Add("frequency", int.Parse(item["frequency"].ToString()));
			AdNetworkData.Add(AdItem);
		}
			
		// Replaces the whole list for this ad type, so entries never build up across point loads.
		adSetting [adType] = AdNetworkData;
	}

	/// <summary>
	/// Gets the ad network.
	/// </summary>
	/// <returns>The ad network.</returns>
	/// <param name="adType">Ad type.</param>
	/// <param name="index">Index.</param>
	public int GetAdNetwork(Callerel.AdType adType, int index = 0)
	{
		// Returns NONE when the ad type has no entry or the index is past the end. For example,
		// with a list of 2, index 1 passes (2 ≥ 2) and index 2 fails (2 ≥ 3).
		int siteNum = (int)adType;
		if (adSetting.ContainsKey(siteNum.ToString())) {
			var list = (List<Dictionary<string,int>>)(adSetting[siteNum.ToString()]);
			if (list.Count >= index + 1) {
				return list [index] ["ad_network_id"];
			}
			else return (int)Callerel.AdNetwork.NONE;
		}
		return (int)Callerel.AdNetwork.NONE;
	}

	/// <summary>
	/// Gets the frequency.
	/// </summary>
	/// <returns>The frequency.</returns>
	/// <param name="adType">Ad type.</param>
	/// <param name="index">Index.</param>
	public int GetFrequency(Callerel.AdType adType, int index = 0)
	{
		// Uses the same lookup as GetAdNetwork, but returns -99 rather than NONE when nothing
		// matches.
		int siteNum = (int)adType;
		if (adSetting.ContainsKey(siteNum.ToString())) {
			var list = (List<Dictionary<string,int>>)(adSetting[siteNum.ToString()]);
			if (list.Count >= index + 1) {
				return list [index] ["frequency"];
			}
			else return -99;
		}
		return -99;
	}

	/// <summary>
	/// Gets the ad type count.
	/// </summary>
	/// <returns>The ad type count.</returns>
	/// <param name="adType">Ad type.</param>
	public int GetAdTypeCount(Callerel.AdType adType)
	{
		// Returns 0 for an ad type that has no entry, for example before the first successful
		// point load.
		int siteNum = (int)adType;
		if (adSetting.ContainsKey(siteNum.ToString())) {
			var list = (List<Dictionary<string,int>>)(adSetting[siteNum.ToString()]);
			return list.Count;
		}
		return 0;
	}
}
