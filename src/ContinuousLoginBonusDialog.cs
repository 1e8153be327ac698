/*
 * Shows the seven-day consecutive-login bonus. Start picks a mini character for the current server
 * day and loads the seven reward entries from a JSON resource. SetState then decides whether
 * today's reward is due: if so, it grants that day's item as a local gift, records the claim and
 * stamps the day with a delayed animation; otherwise it only redraws the days already claimed.
 * SetItem fills each day cell, OnEnable and OnDisable slide and fade the dialog, and OnDestroy
 * kills pending stamp tweens by their shared id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.U2D;

public class ContinuousLoginBonusDialog : MonoBehaviour {

	GameManager gameManager;

	[SerializeField] Button _btnClose;
	[SerializeField] Text _txtComment;
	[SerializeField] GameObject _rewards1;
	[SerializeField] GameObject _rewards2;
	[SerializeField] Image _imgMiniChara;
	[SerializeField] Button _btnPage;

	[SerializeField] RectTransform rtDialog;

	private const float _actionDuration = 0.25f;


	/// <summary>
	/// Reward table keyed by the day number as a string, "1" to "7"; each entry is read for "Key"
	/// and "Count".
	/// </summary>
	SimpleJSON.JSONNode _items;

	/// <summary>
	/// Day treated as current: set to the claimed day (1 to 7) when a bonus is granted, or to the
	/// stored count when already claimed; the close button also checks it.
	/// </summary>
	private int _todayID;

	/// <summary>
	/// Character number that picks the sprite, the comment line and the voice files; the Const
	/// comment arrays are indexed with _kareID - 1.
	/// </summary>
	private int _kareID;


	private UnityEngine.U2D.SpriteAtlas _spriteAtlas;

	/// <summary>
	/// When above zero, overrides the day's character and makes SetState and SetItem use the
	/// last-day comment and voice whatever the day.
	/// </summary>
	public int forceCharacterID = 0;

    /// <summary>
    /// The PlayerPrefs key is a prefix plus year, two-digit month and two-digit day, so every open
    /// on the same server date returns the same character.
    /// </summary>
    private int GetTodayKareID()
    {
		DateTime nowTime = DateTimeServer.GetNowTime();
		int year = nowTime.Year;
		int month = nowTime.Month;
		int day = nowTime.Day;

		string strYear = year.ToString();
		string strMonth = String.Format("{0:00}", month);
		string strDay = String.Format("{0:00}", day);

		string key = "con_login_b_chara_" + strYear + strMonth + strDay;

		int kareID = PlayerPrefs.GetInt(key, 0);

		// 0 is the GetInt default for a missing key, so a new date draws a character and stores
		// it; 0 itself is never a valid stored value.
		if (kareID == 0) 
		{
			// The integer overload of Random.Range excludes the maximum, so the draw is 1 to 7.
			kareID = UnityEngine.Random.Range(1, 8);
			PlayerPrefs.SetInt(key, kareID);
		}

		return kareID;
	}

	void Start () {
		Image image = this.rtDialog.transform.Find("Image").GetComponent<Image>();

		PartTimeTalkManager partTimeTalkManager = PartTimeTalkManager.Instance;

		// Runs before SetState, which reads _kareID for the comment text and the voice paths.
		_kareID = GetTodayKareID();

		if(forceCharacterID > 0)
		{
			_kareID = forceCharacterID;
		}

		
		SpriteAtlas miniCharasAtlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/miniCharas");
		// Two-digit padding maps character 3 to the sprite name mini_chara03.
		_imgMiniChara.sprite = miniCharasAtlas.GetSprite("mini_chara" + String.Format("{0:00}", _kareID));

		gameManager = GameManager.Instance;

		_spriteAtlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/commons");

		string continuous_login_bonus_json = (Instantiate(Resources.Load("infos/ContinuousLoginBonus")) as TextAsset).text;
		var json = SimpleJSON.JSONNode.Parse (continuous_login_bonus_json);

		this._items = json["items"];


        _btnClose.onClick.AddListener(() => {

            AudioManager.Instance.PlaySE("sounds/ses/cancell");

			//デイリーボーナス受取画面を表示する際に設定しているフラグをもとに、Twitterキャンペーン項目の準備がされているか判別、開いていないなら画面表示
			if (_todayID == 3){
				int isTwitterOpen = SaveData.GetInt(RelatedSitesDialog.getIsTwitterOpenKey(), 0);
				if(isTwitterOpen == 0){

					TwitterQuestDialogCreator.CreateDialog();
					
				}
				
			}

            GameObject.Destroy(gameObject);
        });

        _btnPage.onClick.AddListener(() => {

            AudioManager.Instance.PlaySE("sounds/ses/button00");

            GameObject.Destroy(gameObject);
        });

		// Called last because it needs gameManager, _items, _spriteAtlas and _kareID, which are
		// all set above.
		SetState();
	}

	/// <summary>
	/// Stops the voice started in SetItem and kills the delayed stamp calls tagged GetAnimation, so
	/// they cannot run after the dialog's images are destroyed.
	/// </summary>
	void OnDestroy () {
		AudioManager.Instance.StopVoice();
        DOTween.Kill ("GetAnimation");
	}

	void SetState()
	{
		int daySinceLastLogin = this.gameManager.GetDaySinceLastLogin();
		int continuousLoginCount = this.gameManager.GetContinuousLoginCount();


		bool isAnimation = false;

		if(daySinceLastLogin >= 1 ){//次のアプリ日替わりタイミングで（daySinceLastLogin>=1）受け取れる。（ここで本日何日目を受け取るか判定）
			Debug.Log("ログインボーナス アイテムゲット");

			// Wraps the week: a stored count of 3 gives day 4, while a count of 7 or more restarts
			// at day 1.
			if(continuousLoginCount >= 7){
				_todayID = 1;
			}else{
				_todayID = continuousLoginCount + 1;
			}

			SimpleJSON.JSONNode item = this._items[_todayID.ToString()];
		
			string bonusNameLog = "ログインボーナス"+ _todayID.ToString()+"日目";
			string itemKey = (string)item["Key"];
			// A key matching none of the five branches grants nothing, but the claim is still
			// recorded below.
			if (itemKey.Equals("HPRecovery")) {

				gameManager.AddLocalGift(string.Empty, (int)LocalGiftItemID.HPRecovery, (int)item["Count"], DateTimeServer.GetNowTimeStr(), 2, bonusNameLog);
			} else if (itemKey.Equals("HintGlass")) {

				gameManager.AddLocalGift(string.Empty, (int)LocalGiftItemID.HintGlass, (int)item["Count"], DateTimeServer.GetNowTimeStr(), 2, bonusNameLog);
			} else if (itemKey.Equals("Dia")) {

				gameManager.AddLocalGift("dia", 0, (int)item["Count"], DateTimeServer.GetNowTimeStr(), 2, bonusNameLog);
			} else if (itemKey.Equals("Coin")) {

				gameManager.AddLocalGift(string.Empty, (int)LocalGiftItemID.Coin, (int)item["Count"], DateTimeServer.GetNowTimeStr(), 2, bonusNameLog);
			} else if (itemKey.Equals("Fever")) {
			
				gameManager.AddLocalGift(string.Empty, (int)LocalGiftItemID.Fever, (int)item["Count"], DateTimeServer.GetNowTimeStr(), 2, bonusNameLog);
			}

			isAnimation = true;

			// Recording the claim here means a later open the same day falls into the else branch
			// and only redisplays the current count.
			gameManager.SetLastContinuousLoginBonus();
			gameManager.SetContinuousLoginCount(_todayID);

		}else{
			_todayID = continuousLoginCount;
			Debug.Log("ログインボーナス アイテムゲット済");
		}

		// Both comment lists are indexed by _kareID - 1, so character 1 reads element 0.
		if( _todayID == 7 || this.forceCharacterID > 0 ){
			this._txtComment.text = Const.HOME_DAILY_CHARACTER_SERIFU_LAST [ _kareID - 1 ];
		}else{
			this._txtComment.text = Const.HOME_DAILY_CHARACTER_SERIFU [ _kareID - 1 ];	
		}

		// Days 1 to 4 sit under _rewards1 and days 5 to 7 under _rewards2, found by the child name
		// imgDay plus the number.
		for (int day = 1; day <= 7; day++)
		{
			SimpleJSON.JSONNode dayItem = this._items[day.ToString()];
			Image imgDay = null;
			if (day <= 4)
			{
				imgDay = this._rewards1.transform.Find("imgDay" + day.ToString()).GetComponent<Image>();
			}
			else
			{
				imgDay = this._rewards2.transform.Find("imgDay" + day.ToString()).GetComponent<Image>();
			}
			SetItem(imgDay, _todayID, isAnimation, day, dayItem);
		}
	}

	/// <summary>
	/// Cells up to showedCount get a stamp, and the voice is requested once for each of them. The
	/// cell equal to showedCount is stamped with an animation when isAnimation is set. For example,
	/// on day 4 the stamp on cell 4 appears after 2 s, and the stamp sound plays 0.4 s later.
	/// </summary>
	private void SetItem(Image imgDay, int showedCount, bool isAnimation, int targetNo, SimpleJSON.JSONNode item) {

		Image imgGet = imgDay.transform.Find("imgGet").GetComponent<Image>();
		Image img = imgDay.transform.Find("Image").GetComponent<Image>();


		imgDay.transform.Find("txtCount").GetComponent<Text>().text = "×" + (string)item["Count"];
		if(targetNo <= showedCount)
		{
			
			if( showedCount == 7 || this.forceCharacterID > 0)
			{
				string voice_path = string.Format("sounds/voices/login_chara{0:00}_02", _kareID);
				AudioManager.Instance.PlayVoice(voice_path);
			}
			else
			{
				string voice_path = string.Format("sounds/voices/login_chara{0:00}_01", _kareID);
				AudioManager.Instance.PlayVoice(voice_path);
			}

			if(isAnimation && targetNo == showedCount)
			{
				imgGet.gameObject.SetActive(false);
                // The third argument makes DOVirtual delays ignore Time.timeScale; the outer call
                // carries the GetAnimation id that OnDestroy kills.
                DOVirtual.DelayedCall(2f, () => {
					
					imgGet.gameObject.SetActive(true);
					imgGet.GetComponent<Animation>().Stop();
					imgGet.GetComponent<Animation>().Play("StampGets");
					
					DOVirtual.DelayedCall(0.4f,() => {
								AudioManager.Instance.PlaySE("sounds/ses/login_stamp");
							},true);
                }, true).SetId("GetAnimation");
			}
			else
			{
				imgGet.gameObject.SetActive(true);
			}
		}
		else
		{
			imgGet.gameObject.SetActive(false);
		}
	
		string name = string.Empty;
		string itemKey = (string)item["Key"];
		if (itemKey.Equals("HPRecovery")) {
			name = "image_item01_2";
		} else if (itemKey.Equals("HintGlass")) {
			name = "image_item02_2";
		} else if (itemKey.Equals("Dia")) {
			name = "image_item05_2";
		} else if (itemKey.Equals("Coin")) {
			name = "image_item04_2";
		} else if (itemKey.Equals("Fever")) {
			name = "image_item03_2";
		}
		
		img.sprite = this._spriteAtlas.GetSprite(name);
	}

	/// <summary>
	/// Places the dialog half the canvas height below its local origin, then moves it to world Y 0
	/// over 0.25 s with OutCirc while fading the CanvasGroup in.
	/// </summary>
	private void startAnimation()
    {
        float actionTime = _actionDuration;

        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
		rtDialog.DOMoveY(0, actionTime).SetEase(Ease.OutCirc);


		CanvasGroup canvas = GetComponent<CanvasGroup>();
		canvas.DOFade(1, _actionDuration);
	}

	/// <summary>
	/// Fades the CanvasGroup out over 0.25 s and calls action on completion; a null action is
	/// allowed.
	/// </summary>
	public void endAnimation(Action action = null)
	{
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.DOFade(0, _actionDuration).OnComplete(() =>
		{
			if(action != null) action();
		});
	}


	void OnEnable(){
		startAnimation();
	}

	void OnDisable(){
		endAnimation();
	}
}
