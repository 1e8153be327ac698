/*
 * Plays the title screen's opening: a warning text fade, then a character entrance animation, with
 * the title scene's server start request run in between. A static flag, kept across scene loads,
 * lets Start play the opening at most once per run; later loads go straight to the title BGM and
 * the start request. In debug builds a stored PlayerPrefs mode can switch the opening off, and
 * debug buttons replay either part or toggle that mode. Outside debug builds those buttons are
 * destroyed. The opening passes a callback to the start request, so the character animation begins
 * only once that request reports success.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TitleEffect : MonoBehaviour {
	
	[SerializeField] Image _imgChara1;
	[SerializeField] Image _imgChara2;
	[SerializeField] Image _imgChara3;
	[SerializeField] Image _imgWhiteWall;
	
	[SerializeField] Button _btnDebug;
	[SerializeField] Button _btnDebug2;
	[SerializeField] Button _btnDebug3;
	[SerializeField] Button _btnDebugMovie;
	[SerializeField] Button _btnDebugMovieInit;

	[SerializeField] Text _txtButton3Text;


	[SerializeField] RectTransform _rtBg;

	[SerializeField] CanvasGroup _canvasGroupParent;
	[SerializeField] CanvasGroup _canvasGroupEffect;
	[SerializeField] Image _imgTelvovoLogo;

	[SerializeField] Text _txtWarning;

	[SerializeField] CanvasGroup _canvasGroupLogoWarning;
	/// <summary>
	/// Static so it survives this scene being unloaded and loaded again; once true, Start skips the
	/// opening.
	/// </summary>
	static private bool _isPlayed = false;
	[SerializeField] System.Action action;
	[SerializeField] TitleScene _titleSceneManager;

	// Use this for initialization
	void Start ()
	{ 
		//debug時のフラグ制御
		int anim_mode = PlayerPrefs.GetInt("titleAnimMode", 0);
		if(_isPlayed){
			AudioManager.Instance.PlayBgm("sounds/bgms/bgm_title");
		}
		if(Debug.isDebugBuild)
		{
			// Mode 0, the default when the key is unset, keeps the opening on; mode 1 skips it and
			// goes directly to the start request.
			if(anim_mode == 0)
			{
				_txtButton3Text.text = "現在:次回からタイトル演出→on";
				if(!_isPlayed){
					wakeAppEffect();
					_isPlayed = true;
				}else{
					AudioManager.Instance.PlayBgm("sounds/bgms/bgm_title");
					// Called without a callback, so no character animation runs when the opening
					// is skipped.
					this._titleSceneManager.CallerelStartRequest();
				}
			}
			else
			{
				//bgm
				AudioManager.Instance.PlayBgm("sounds/bgms/bgm_title");
				_txtButton3Text.text = "現在:次回からタイトル演出→off";
				this._titleSceneManager.CallerelStartRequest();
			}
		}
		else
		{
			if(!_isPlayed){
				wakeAppEffect();
				_isPlayed = true;
			}else{
				AudioManager.Instance.PlayBgm("sounds/bgms/bgm_title");
				this._titleSceneManager.CallerelStartRequest();
			}
		}


		Debug.Log("デバッグかどうか：" + Debug.isDebugBuild);
		//ボタンリストナー登録
		if (Debug.isDebugBuild)
		{
			// Debug buttons replay the character animation, replay the whole opening, and toggle
			// the stored mode for the next Start.
			_btnDebug.onClick.AddListener(	()	=>
			{
				characterAnimation();
			});
			
			_btnDebug2.onClick.AddListener(()=>
			{
				wakeAppEffect();
			});

			_btnDebug3.onClick.AddListener(()=>
			{
				debugSetting();
			});

			_btnDebugMovie.onClick.AddListener(()=>
			{
				VideoAdManager.Instance.playMovie("rewardedVideo",()=>{});
			});

			_btnDebugMovieInit.onClick.AddListener(()=>
			{
				return;
			});
		}
		//debugビルド以外はインスペクタで消してもよいが空のオブジェクトが残りレイアウトが除外されないフラグが立ってしまうのでdestroyさせる
		else
		{
			Destroy(_btnDebug.gameObject);
			Destroy(_btnDebug2.gameObject);
			Destroy(_btnDebug3.gameObject);
			Destroy(_btnDebugMovie.gameObject);
			Destroy(_btnDebugMovieInit.gameObject);
		}
	}

		// Update is called once per frame
		void Update () {

	}

	/// <summary>
	/// キャラ演出
	/// </summary>
	private void characterAnimation()
	{
		float canvasHeight = Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y;

		RectTransform _rt1 =  _imgChara1.GetComponent<RectTransform>();
		RectTransform _rt2 =  _imgChara2.GetComponent<RectTransform>();
		RectTransform _rt3 =  _imgChara3.GetComponent<RectTransform>();

		// Positions are derived from the canvas height, so the layout scales with resolution. With
		// a height of 1920, chara1 moves from -960 to 1920*0.4-960 = -192, chara2 from -240 to 0,
		// and chara3 from about 137 to 1920*0.78-960 = 537.6.
		_rt1.SetLocalPositionY(-(canvasHeight / 2f));
		_rt2.SetLocalPositionY(-((canvasHeight/8f)));
		_rt3.SetLocalPositionY(((canvasHeight/14f)));
		

		// Chara1 starts at triple scale, and all three start transparent; the tweens below scale
		// and fade them back.
		_rt1.SetLocalScale(3f,3f,3f);
		_imgChara1.color = new Color(1f, 1f, 1f, 0f);
		_imgChara2.color = new Color(1f, 1f, 1f, 0f);
		_imgChara3.color = new Color(1f, 1f, 1f, 0f);

		_rtBg.SetLocalScale(2f,2f,2f);

		//Canvas
		_canvasGroupParent.blocksRaycasts = true;
		// The parent group is shown and blocks raycasts for the whole animation; it is released
		// only at the end of the white-flash chain.
		_canvasGroupParent.alpha = 1f;
		_canvasGroupEffect.alpha = 1f;

		//ホワイトウォール
		_imgWhiteWall.color = new Color(1f,1f,1f,0f);

		//move
		_rt1.DOLocalMoveY(canvasHeight*0.4f - (canvasHeight / 2f), 0.7f, true).SetEase(Ease.OutCirc);
		_rt2.DOLocalMoveY(canvasHeight*0.5f - (canvasHeight / 2f), 0.7f, true).SetEase(Ease.OutCirc).SetDelay(0.5f);
		// Chara3's move completes at 0.7+0.5 = 1.2 s, the same time as chara2's. That completion
		// starts the flash: the wall fades in over 0.5 s, the effect group is hidden behind it,
		// the wall fades out, and the parent group is hidden and stops blocking input.
		_rt3.DOLocalMoveY(canvasHeight*0.78f - (canvasHeight / 2f), 0.5f, true).SetEase(Ease.OutCirc).SetDelay(0.7f)
		.OnComplete( () =>  
		{
			//演出
			_imgWhiteWall.DOFade(1f, 0.5f)
			.OnComplete( () => {
				_canvasGroupEffect.alpha = 0f; 
				_imgWhiteWall.DOFade(0,0.5f).OnComplete( () =>
				{
					_canvasGroupParent.alpha = 0f;
					_canvasGroupParent.blocksRaycasts = false;
				}); 
			} );
		});

		//fade
		_imgChara1.DOFade(1f, 0.7f);
		_imgChara2.DOFade(1f, 0.7f).SetEase(Ease.OutCirc).SetDelay(0.5f); 
		_imgChara3.DOFade(1f, 0.7f).SetEase(Ease.OutCirc).SetDelay(0.7f);
		
		//演出
		_rt1.DOScale(1f, 1f);
		// Chara1 scales 3→1 over 1 s, while the background scales 2→1 over 2 s with an OutCirc
		// ease.
		_rtBg.DOScale(1f,2f).SetEase(Ease.OutCirc);


		// Each call requests the title BGM, including calls from the debug replay button.
		AudioManager.Instance.PlayBgm("sounds/bgms/bgm_title");
	}

	/// <summary>
	/// アプリ起動演出
	/// </summary>
	private void wakeAppEffect()
	{
		// The warning text fades in over 0.2 s, holds for 1.5 s and fades out over 0.3 s; only
		// then does the start request run.
		_canvasGroupParent.alpha = 1f;
		_canvasGroupParent.blocksRaycasts = true;

		_canvasGroupLogoWarning.alpha = 1f;
		_canvasGroupLogoWarning.blocksRaycasts = true;

		//アプリ起動演出
		_txtWarning.DOFade(1f,0.2f)
		.OnComplete(()=>
		{
			_txtWarning.DOFade(0f,0.3f).SetDelay(1.5f)
			.OnComplete(()=>
			{
				//アプリ起動演出終わり後アニメーションが終わると最初の画面を出す
				_titleSceneManager.CallerelStartRequest(()=>
				{
					_canvasGroupLogoWarning.DOFade(0f,0.2f);
					_canvasGroupLogoWarning.blocksRaycasts = false;
					characterAnimation();
				});
			});
		});

	}

	//debug用
	private void debugSetting()
	{
		// Flips the stored mode between 0 and 1 and saves it; any stored value other than 1
		// becomes 1. The label describes the mode that the next Start will read.
		int anim_mode = PlayerPrefs.GetInt("titleAnimMode", 0);
		if(anim_mode == 1)
		{
			anim_mode = 0;
		}
		else
		{
			anim_mode = 1;
		}
		if(anim_mode == 1)
		{
			_txtButton3Text.text = "現在:次回からタイトル演出→off";
		}
		else
		{
			_txtButton3Text.text = "現在:次回からタイトル演出→on";
		}
		PlayerPrefs.SetInt("titleAnimMode", anim_mode);
		PlayerPrefs.Save();
	}
	
}
