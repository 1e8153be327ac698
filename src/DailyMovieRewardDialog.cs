/*
 * Offers a once-a-day rewarded video and shows a seven-step track of what each viewing gives.
 * SetState asks MovieAdsManager whether today's reward is still available and how many have been
 * taken, sets the texts and buttons, and lays out the cells through SetItem. When an ad finishes,
 * ShowMovie grants the item for _todayID, marks the day as used and reruns SetState with
 * isAnimation set, so the new stamp and the next highlight frame animate. After a full week, the
 * stamp callback fades the icon row and reruns SetState to clear the track. A skipped or failed ad
 * destroys the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using DG.Tweening;

public class DailyMovieRewardDialog : MonoBehaviour {

	[SerializeField] Text _txtTodayGetItemName;		// 今回獲得できるアイテムは「◯◯（個数）」！
	[SerializeField] RectTransform _rtIcons;		// 動画ボーナスアイテムアイコンたちの親Rect
	[SerializeField] GameObject _rewards1;			
	[SerializeField] GameObject _rewards2;			
	[SerializeField] Button _btnYes;				// 「はい」
	[SerializeField] Button _btnNo;					// 「いいえ」
	[SerializeField] Button _btnClose;
	[SerializeField] Button _btnCloseMark;			// 視聴完了後の（X）ボタン
	[SerializeField] Text _txtMovieShowConfirm;		// 動画広告を視聴してボーナスを入手しますか？／本日の動画視聴ボーナスは受け取り済みです
	[SerializeField] Text _txtPresentBox;
	[SerializeField] Button _btnPage;

	[SerializeField] RectTransform rtDialog;

	private const float _actionDuration = 0.25f;

	
	SimpleJSON.JSONNode _items;

	private int _todayID;

	/// <summary>
	/// True only for the SetState run that follows a completed ad; SetState clears it after laying
	/// out all seven cells.
	/// </summary>
	private bool isAnimation;

	/// <summary>
	/// Set by the week-change path so the next SetState fills the highlight frame in after a delay;
	/// cleared once that fill starts.
	/// </summary>
	private bool doFrameAnimation;

	private UnityEngine.U2D.SpriteAtlas _spriteAtlas;

	private bool debugShowedFlag = true;

	void HandleAction() {

				
	}

	void Start () {

		_spriteAtlas = FileManager.Instance.GetSpriteAtlas("SpriteAtlas/commons");

		string daily_movie_reward_json = (Instantiate(Resources.Load("infos/DailyMovieReward")) as TextAsset).text;
		var json = SimpleJSON.JSONNode.Parse (daily_movie_reward_json);

		this._items = json["items"];

		_btnYes.onClick.AddListener(() => {
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			ShowMovie();
		});

		_btnNo.onClick.AddListener(() => {
			CloseDialog();
		});

		_btnClose.onClick.AddListener(() => {
			CloseDialog();
		});

		_btnCloseMark.onClick.AddListener(() => {
			CloseDialog();
		});

		SetState();

		// Paired with setIsThereDialog(false) in OnDisable.
		GameManager.Instance.setIsThereDialog(true);

	}

	private void CloseDialog(){

		AudioManager.Instance.PlaySE("sounds/ses/cancell");
		GameObject.Destroy(gameObject);
	}

	private void Update() {
		
	}

	void SetState()
	{
		bool isShowingTodayItem = MovieAdsManager.Instance.CanShowTodayDailyMovieReward();
		int showedCount = MovieAdsManager.Instance.GetDailyMovieRewardShowCount();

		if(isShowingTodayItem)
		{
			// Wraps the track: a count of 2 gives 3, and a count of 7 gives 8, which resets to 1.
			_todayID = showedCount + 1;
			if(_todayID >= 8 )
			{
				_todayID = 1;
			}
			SimpleJSON.JSONNode item = this._items[_todayID.ToString()];
			_txtTodayGetItemName.text = string.Format("今回獲得できるアイテムは…「{0}{1}個」！", (string)item["Name"], (string)item["Count"]);

			this._txtMovieShowConfirm.gameObject.SetActive(true);
			this._txtMovieShowConfirm.text = "動画広告を視聴してボーナスを入手しますか？";	
			
			this._txtPresentBox.gameObject.SetActive(false);
			
			this._btnYes.gameObject.SetActive(true);
			this._btnNo.gameObject.SetActive(true);
			
			this._btnClose.gameObject.SetActive(false);
		}
		else
		{
			// Zero means nothing is left to claim today; ShowMovie is reachable only through
			// _btnYes, which is hidden in this branch.
			_todayID = 0;
			this._txtMovieShowConfirm.text = "本日の動画視聴ボーナスは受け取り済みです";

			this._txtPresentBox.gameObject.SetActive(true);

			this._btnYes.gameObject.SetActive(false);
			this._btnNo.gameObject.SetActive(false);

			this._btnClose.gameObject.SetActive(false);
		}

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
			this.SetItem(imgDay, showedCount, isShowingTodayItem, day, dayItem);
		}

		this.isAnimation = false;
	}

	private void SetItem(Image imgDay, int showedCount, bool todayShowed, int targetNo, SimpleJSON.JSONNode item)
	{
		Image imgGet = imgDay.transform.Find("imgGet").GetComponent<Image>();
		Image img = imgDay.transform.Find("Image").GetComponent<Image>();
		Image imgFrame = imgDay.transform.Find("imgFrame").GetComponent<Image>();
		imgDay.transform.Find("txtCount").GetComponent<Text>().text = "×" + (string)item["Count"];

		bool isWeekChange = false;
		// A full week that has just been completed triggers the reset animation instead of the
		// usual next-frame highlight.
		if(showedCount >= 7 && isAnimation)
		{
			isWeekChange = true;
		}

		float frameAnimationWaitTime = 1.0f;
		Debug.Log("いま"+ showedCount + "日め");

		// Next cell to highlight: a count of 3 gives 4, and a count of 7 gives 8, which wraps to
		// 1.
		int nextShowIndex = showedCount;

		nextShowIndex = nextShowIndex + 1;
		if(nextShowIndex > 7){
			nextShowIndex = 1;
		}

		if(targetNo <= showedCount)
		{
			// Stamp timing: the stamp appears after 1.2 s and the sound 0.4 s later, at 1.6 s in
			// total.
			if(isAnimation && targetNo == showedCount)
			{
				imgGet.gameObject.SetActive(false);
				DOVirtual.DelayedCall(1.2f, () => {

					
					imgGet.gameObject.SetActive(true);
					imgGet.GetComponent<Animation>().Stop();
					imgGet.GetComponent<Animation>().Play("StampGets");

					DOVirtual.DelayedCall(0.4f,() => {
							AudioManager.Instance.PlaySE("sounds/ses/login_stamp");

							if(isWeekChange)
							{
								// Moves the icon row up and fades it out, then brings it back from
								// below and reruns SetState with isAnimation false. Every stamp
								// then hides through the showedCount >= 7 branch, and cell 1 gets
								// the delayed frame fill.
								_rtIcons.DOLocalMoveY(20,0.5f);
								CanvasGroup canvasGroup = _rtIcons.GetComponent<CanvasGroup>();

								canvasGroup.DOFade(0,0.5f).OnComplete(() => {
									
									_rtIcons.SetLocalPositionY(-20);
									_rtIcons.DOLocalMoveY(0,0.5f);
									canvasGroup.DOFade(1,0.5f);

									doFrameAnimation = true;
									SetState();
								});
								
							}
						},true);
					},true);
			}
			else if(showedCount >= 7 && !isAnimation)
			{
				imgGet.gameObject.SetActive(false);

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


		// Taken together, the two halves hold whenever the dialog is not animating and this is the
		// next cell; doFrameAnimation only decides between a frame that fills in after 1 s and one
		// shown already full.
		if(!isAnimation && targetNo == nextShowIndex && doFrameAnimation || !isAnimation && targetNo == nextShowIndex)
		{
			if(doFrameAnimation)
			{
				imgFrame.gameObject.SetActive(true);
				imgFrame.fillAmount = 0;
				DOVirtual.DelayedCall(frameAnimationWaitTime, () => {
				
					imgFrame.DOFillAmount(1, 0.25f);
					doFrameAnimation = false;
				},true);
			}
			else
			{
				imgFrame.gameObject.SetActive(true);
				imgFrame.fillAmount = 1;
			}

				Debug.Log("動画ボーナス開きたて");
		}
		else if(isAnimation && targetNo == nextShowIndex && !isWeekChange)
		{
			imgFrame.gameObject.SetActive(true);
			imgFrame.fillAmount = 0;
			DOVirtual.DelayedCall(1.6f, () => {
			
				imgFrame.DOFillAmount(1, 0.25f);
				doFrameAnimation = false;
			},true);
		}
		else
		{
			imgFrame.gameObject.SetActive(false);
		}
		
		string name = string.Empty;
		string wkname = (string)item["Key"];
		if (wkname.Equals("HPRecovery")) {
			name = "image_item01_2";
		} else if (wkname.Equals("HintGlass")) {
			name = "image_item02_2";
		} else if (wkname.Equals("Dia")) {
			name = "image_item05_2";
		} else if (wkname.Equals("Coin")) {
			name = "image_item04_2";
		} else if (wkname.Equals("Fever")) {
			name = "image_item03_2";
		}
		
		img.sprite = _spriteAtlas.GetSprite(name);
	}


	/// <summary>
	/// Does nothing when no ad is ready. Each of the three callbacks restarts the game BGM and
	/// clears _showingMovieReward, which is set during playback.
	/// </summary>
	void ShowMovie() {
		//動画再生
		if (VideoAdManager.Instance.isReadyPlayMovie()) {

			GameManager.Instance._showingMovieReward = true;

			VideoAdManager.Instance.playMovie("rewardedVideo", () => {
				Debug.Log("FINISH");

				AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
				GameManager.Instance._showingMovieReward = false;
				Common.sendUnityAnalyze("movieLoginBonus");

				MovieAdsManager.Instance.AddFragmentDiamondCount();

				// Reads the _todayID set by SetState before the ad started, so the grant matches
				// the item text shown.
				SimpleJSON.JSONNode item = this._items[_todayID.ToString()];
				string wkname = (string)item["Key"];

				string bonusNameLog = "動画広告視聴ボーナス"+ _todayID.ToString()+"回目";
				if (wkname.Equals("HPRecovery")) {

					GameManager.Instance.AddLocalGift(string.Empty, (int)LocalGiftItemID.HPRecovery, (int)item["Count"], DateTimeServer.GetNowTimeStr(), (int)CallerelManager.PointGiveReason.MOVIE_REWARD, bonusNameLog);
				} else if (wkname.Equals("HintGlass")) {

					GameManager.Instance.AddLocalGift(string.Empty, (int)LocalGiftItemID.HintGlass, (int)item["Count"], DateTimeServer.GetNowTimeStr(), (int)CallerelManager.PointGiveReason.MOVIE_REWARD, bonusNameLog);
				} else if (wkname.Equals("Dia")) {

					GameManager.Instance.AddLocalGift("dia", 0, (int)item["Count"], DateTimeServer.GetNowTimeStr(), (int)CallerelManager.PointGiveReason.MOVIE_REWARD, bonusNameLog);
				} else if (wkname.Equals("Coin")) {

					GameManager.Instance.AddLocalGift(string.Empty, (int)LocalGiftItemID.Coin, (int)item["Count"], DateTimeServer.GetNowTimeStr(), (int)CallerelManager.PointGiveReason.MOVIE_REWARD, bonusNameLog);
				} else if (wkname.Equals("Fever")) {
					
					GameManager.Instance.AddLocalGift(string.Empty, (int)LocalGiftItemID.Fever, (int)item["Count"], DateTimeServer.GetNowTimeStr(), (int)CallerelManager.PointGiveReason.MOVIE_REWARD, bonusNameLog);
				}

				// Recorded before SetState runs again, so the redraw reflects the new day's state.
				MovieAdsManager.Instance.SetShowedTodayDailyMovieReward();

				debugShowedFlag = false;

				isAnimation = true;
				SetState();


			}, () => {
				AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
				GameManager.Instance._showingMovieReward = false;
				Debug.Log("SKIP");

				GameObject.Destroy(gameObject);

			}, () => {
				AudioManager.Instance.PlayBgm("sounds/bgms/bgm_game");
				GameManager.Instance._showingMovieReward = false;
				Debug.Log("FAILED");

				GameObject.Destroy(gameObject);
			});
		}
	}
	

	/// <summary>
	/// Same slide-and-fade entry as the login bonus dialog: starts half the canvas height down and
	/// moves to world Y 0 over 0.25 s.
	/// </summary>
	private void startAnimation()
    {
        rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
		rtDialog.DOMoveY(0, _actionDuration).SetEase(Ease.OutCirc);


		GetComponent<CanvasGroup>().DOFade(1, _actionDuration);
	}

	/// <summary>
	/// Fades out and then calls action if one is supplied.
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
		GameManager.Instance.setIsThereDialog(false);
		endAnimation();
	}
}
