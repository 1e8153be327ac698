/*
 * Drives one reusable gacha confirmation dialog: item and scenario details, draw results, dia or
 * ticket cost checks, shortage prompts and free draws. Each entry point calls Show to slide the
 * panel in, fills the text slots through SetInfo, and attaches buttons through SetBtnYesNo or
 * SetBtnClose. Hide deactivates the panel, and that deactivation is the shared reset signal.
 * One-shot OnDisable subscriptions restore toggled objects and kill the looping light tween tagged
 * "Rotate". TakeUntilDisable ends pending button subscriptions so a click handler from one showing
 * cannot fire in the next.
 */
using DG.Tweening;
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using UniRx;
using UniRx.Triggers;

namespace Gacha{
	public class ConfirmGachaDialog : MonoBehaviour
	{
		/// <summary>
		/// Set true while the slide-in tween runs and cleared when it completes.
		/// </summary>
		bool isAnimation = false;
		[SerializeField] GameObject _objFree;
		[SerializeField] GameObject _objNormal;
		[SerializeField] GameObject _objFullVoice;
		[SerializeField] GameObject _dialog;
		[SerializeField] CanvasGroup _canvasGroup;
		[SerializeField] SpriteAtlas _spriteItemAtlas;
		[SerializeField] SpriteAtlas _spriteIconAtlas;
		[SerializeField] SpriteAtlas _spriteBannerAtlas;
		[SerializeField] GameObject _objDiaIcon;
		[SerializeField] GameObject _objTicketIcon;
		[SerializeField] GameObject _objCountFrame;
		[SerializeField] GameObject _objLight;

		[SerializeField] Text _txtCount;
		[SerializeField] Image _imgGacha;
		[SerializeField] Image _imgIcon;
		[SerializeField] Image _imgBackground;
		[SerializeField] Text _txtTitle;
		[SerializeField] Text _txtFrameTop;
		[SerializeField] Text _txtFrameCenter;
		[SerializeField] Text _txtFrameMiddle;
		[SerializeField] Text _txtFrameMiddleB;
		[SerializeField] Text _txtFrameHalf;
		[SerializeField] Text _txtFrameBottom;
		[SerializeField] Text _txtBtnTop;
		[SerializeField] Text _txtBtnCenter;
		[SerializeField] Button _btnClose;
		[SerializeField] Button _btnCloseIcon;
		[SerializeField] Button _btnYes;
		[SerializeField] Button _btnNo;
		[SerializeField] Text _txtYes;
		[SerializeField] Text _txtNo;
		[SerializeField] Image _imgChara;
		[SerializeField] Text _txtFullVoiceTitle;
		[SerializeField] Text _txtBalloon;
		[SerializeField] Text _txtSummary;
		void Awake()
		{
			// These loads replace any atlases assigned in the inspector.
			_spriteItemAtlas = Resources.Load<SpriteAtlas>("SpriteAtlas/Item");
			_spriteIconAtlas = Resources.Load<SpriteAtlas>("SpriteAtlas/characterIcon");
			_spriteBannerAtlas = Resources.Load<SpriteAtlas>("SpriteAtlas/gachaFullVoiceAtlas");

			// Tapping the owned-count frame hides the dialog and goes straight to the shop scene.
			_objCountFrame.GetComponent<Button>().onClick.AddListener(()=>{
				Hide();
				MultiSceneManager.Instance.SceneMove("ShopScene");
			});
		}

		void Show()
		{
			isAnimation = true;
			_dialog.SetActive(true);

			float time = 0.25f;

			_imgBackground.gameObject.SetActive(true);

			// The panel starts half a canvas height below centre and eases to Y 0 over 0.25
			// seconds.
			_dialog.transform.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
			_dialog.transform.DOMoveY(0, time).SetEase(Ease.OutCirc).OnComplete(()=>{
				isAnimation = false;
			});
		}

		public void Hide()
		{
			// Deactivating _dialog fires the pending OnDisable handlers and ends the
			// TakeUntilDisable button subscriptions.
			_dialog.SetActive(false);
			_imgBackground.gameObject.SetActive(false);
		}

		public void ConfirmDetail(bool anLock, JSONNode info, Action yes)
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");

			Show();

			// Items get a close-only dialog with the atlas sprite and summary. Scenarios get a
			// type label, title, summary and character icon.
			if(info["Type"] == "Item"){
				SetBtnClose();

				var img = (string)info["Img"];
				var sprite = _spriteItemAtlas.GetSprite(img);
				var top = "消費アイテム";
				var title = (string)info["Title"];
				var bottom = (string)info["Summary"];
				SetInfo(sprite, top, null, null, null, null, title, bottom);

				// Two item images get their own sizes, and every other image uses 130 by 130.
				switch(img){
				case "image_item01":
					_imgGacha.rectTransform.sizeDelta = new Vector2(160, 160); //base 130
					break;
				case "image_item04":
					_imgGacha.rectTransform.sizeDelta = new Vector2(90, 90);
					break;
				default:
					_imgGacha.rectTransform.sizeDelta = new Vector2(130, 130);
					break;
				}
			}
			else{
				var subType = (string)info["SubType"];
				var type = "";
				var middle = "";
				var title = "";
				// The subtype picks the label and the icon sprite name. FullVoice builds the name
				// from CharacterID, so 3 gives "icon_chara03". An unknown subtype leaves both
				// empty.
				switch(subType){
				case "Single":
					type = "ミニシナリオ";
					middle = (string)info["Img"];
					break;
				case "Group":
					type = "ミニシナリオ";
					middle = (string)info["Img"];
					break;
				case "FullVoice":
					type = "フルボイスシナリオ";
					middle = string.Format("icon_chara0{0}", info["CharacterID"].AsInt);
					break;
				}

				// When anLock is true, Yes hides the dialog and then runs yes, and the read-now
				// question is shown. Otherwise only the close icon works.
				if (anLock)
				{
					SetBtnYesNo("いいえ", "はい", () => { 
						Hide();
						yes();
					});

					title = "今すぐ読みますか？";
				}
				else
				{
					SetBtnClose();
				}

				var bottom = (string)info["Summary"];
				// The arguments are positional: the type label fills the title slot, Title fills
				// the top frame, Summary fills the middle frame, and the question fills the upper
				// button label.
				SetInfo(null, type, (string)info["Title"], null, bottom, null, null, null, title);
				_imgIcon.sprite = _spriteIconAtlas.GetSprite(middle);

				// The icon appears 0.05 seconds after showing, and a disable handler hides it
				// again.
				DOVirtual.DelayedCall(0.05f,()=>{
					_imgIcon.gameObject.SetActive(true);
				});
					_dialog.OnDisableAsObservable().First().Subscribe(_ => {
						_imgIcon.gameObject.SetActive(false);
					}).AddTo(gameObject);

			}
		}

		public void ConfirmGetGacha5(string[] gachaNames)
		{
			Show();

			_dialog.OnDisableAsObservable().First().Subscribe(_ => {
				DOTween.Kill("Rotate");
				_objLight.SetActive(false);
			}).AddTo(gameObject);

			_objLight.transform.SetEulerAnglesZ(0);
			// Each 0.025-second loop adds one degree on Z, about 40 degrees per second. It runs
			// until DOTween.Kill("Rotate") in the disable handler.
			_objLight.transform.DOLocalRotate(Vector3.forward, 0.025f).SetEase(Ease.Linear).SetLoops(-1,LoopType.Incremental).SetId("Rotate");
			_objLight.SetActive(true);

			// Names become bullet lines after a leading newline, so {"A","B"} gives "\n・A\n・B\n".
			string name = "\n";
			for(int i = 0;i < gachaNames.Length;i++){
				name += string.Format("・{0}\n", gachaNames[i]);
			}
			SetInfo(null, "以下の景品をゲットしました", null, name, null, null, null, null, null, "※入手したシナリオは「アルバム」から確認できます\n※入手したアイテムはホームの「プレゼント」から受け取れます");

			SetBtnClose();
		}

		public void ConfirmGetGacha(JSONNode info, Action yes)
		{
			Show();

			// FullVoice results swap the normal layout for the full-voice layout, and the disable
			// handler swaps them back.
			if(info["SubType"] == "FullVoice"){
				_objNormal.SetActive(false);
				_objFullVoice.SetActive(true);
				_dialog.OnDisableAsObservable().First().Subscribe(_ => {
					DOTween.Kill("Rotate");
					_objLight.SetActive(false);
					_objNormal.SetActive(true);
					_objFullVoice.SetActive(false);
				}).AddTo(gameObject);
			}
			else{
				_dialog.OnDisableAsObservable().First().Subscribe(_ => {
					DOTween.Kill("Rotate");
					_objLight.SetActive(false);
				}).AddTo(gameObject);
			}

			_objLight.transform.SetEulerAnglesZ(0);
			_objLight.transform.DOLocalRotate(Vector3.forward, 0.025f).SetEase(Ease.Linear).SetLoops(-1,LoopType.Incremental).SetId("Rotate");
			_objLight.SetActive(true);


			if(info["Type"] == "Item"){
				SetBtnClose();

				var img = (string)info["Img"];
				var sprite = _spriteItemAtlas.GetSprite(img);
				var top = "アイテムを入手しました";
				var title = (string)info["Title"];
				SetInfo(sprite, top, null, null, null, null, title, "※入手したアイテムはホームの「プレゼント」から確認できます");

				switch(img){
				case "image_item01":
					_imgGacha.rectTransform.sizeDelta = new Vector2(160, 160); //base 130
					break;
				case "image_item04":
					_imgGacha.rectTransform.sizeDelta = new Vector2(90, 90);
					break;
				default:
					_imgGacha.rectTransform.sizeDelta = new Vector2(130, 130);
					break;
				}
			}
			else{
				// Scenario results offer reading now: Yes hides the dialog and then runs yes.
				SetBtnYesNo("いいえ", "はい", () => { 
					Hide();
					yes();
				});

				if(info["SubType"] == "FullVoice"){
					AudioManager.Instance.PlaySE("sounds/ses/gacha_get");
					// The character art path comes from ID, so 2 loads
					// "gacha/FullVoice/gacha01_dialog_chara02".
					_imgChara.sprite = Resources.Load<Sprite>("gacha/FullVoice/gacha01_dialog_chara0" + info["ID"].AsInt);

					_txtFullVoiceTitle.text = string.Format("『{0}』を\n入手しました！", "フルボイスシナリオ-" + info["Title"].Value);
					_txtBalloon.text = (string)info["Balloon"];
					_txtSummary.text = (string)info["Summary"];
				}
				else{
					SetInfo(_spriteIconAtlas.GetSprite((string)info["Img"]), string.Format("『{0}』を\n入手しました！", "ミニシナリオ-" + info["Title"].Value), null, null, null, null, "今すぐ読みますか？", "※入手したシナリオは「アルバム」から確認できます");
					// SetNativeSize sets the image to the icon sprite's own pixel size, replacing
					// any size left from an item display.
					_imgGacha.SetNativeSize();
				}
			}
		}

		/// <summary>
		// ガチャ確認(code)
		/// </summary>
		public void ConfirmDiaGacha(int myDia, int needDia, string title,Action yes)
		{
			// The count and dia icon are set before the check, so the shortage prompt shows the
			// same count. For example, 50 owned and 30 needed gives "所持数 50 → 20", while 10 owned
			// falls to ConfirmShortage.
			_txtCount.text = myDia.ToString();
			_objDiaIcon.SetActive(true);
			_objTicketIcon.SetActive(false);

			if (myDia >= needDia)
			{
				var message = string.Format("ダイヤを{0}消費します\n所持数 {1} → {2}", needDia, myDia, myDia - needDia);
				ConfirmGacha(title, message, yes);
			}
			else
			{
				ConfirmShortage(GachaType.Dia);
			}
		}

		/// <summary>
		/// Confirms the free dia gacha.
		/// </summary>
		/// <param name="yes">Yes.</param>
		public void ConfirmFreeDiaGacha(Action yes)
		{
			Show();

			// This handler is tied to the panel's lifetime, not the component's, and restores the
			// normal layout on hide.
			_dialog.OnDisableAsObservable().First().Subscribe(_ => {
				_objNormal.SetActive(true);
				_objFree.SetActive(false);
			}).AddTo(_dialog);

			_objNormal.SetActive(false);
			_objFree.SetActive(true);

			// Here yes is passed straight through, so the dialog stays open after Yes unless yes
			// itself hides it.
			SetBtnYesNo("いいえ", "はい", yes);
		}
		/// <summary>
		// ガチャ確認（チケット　コード用）
		/// </summary>
		public void ConfirmTicketGacha(int myTicket, int needTicket, string title, Action yes)
		{
			// This mirrors ConfirmDiaGacha with ticket counts and the ticket icon. For example, 3
			// owned and 1 needed gives "所持数 3 → 2".
			_txtCount.text = myTicket.ToString();
			_objDiaIcon.SetActive(false);
			_objTicketIcon.SetActive(true);

			if (myTicket >= needTicket)
			{
				var message = string.Format("チケットを{0}消費します\n所持数 {1} → {2}", needTicket, myTicket, myTicket - needTicket);
				ConfirmGacha(title, message, yes);
			}
			else
			{
				ConfirmShortage(GachaType.Ticket);
			}
		}

		/// <summary>
		/// ガチャ確認
		/// </summary>
		void ConfirmGacha(string title, string message,Action yes)
		{
			Show();

			// A zero size hides the image area, since SetInfo receives no sprite here.
			_imgGacha.rectTransform.sizeDelta = Vector2.zero;

			_dialog.OnDisableAsObservable().First().Subscribe(_ => {
				_objCountFrame.SetActive(false);
			}).AddTo(_dialog);

			// The owned-count frame shows only during cost and shortage prompts, and the disable
			// handler turns it off again.
			_objCountFrame.SetActive(true);

			SetInfo(null, title, null, message);
			SetBtnYesNo("いいえ", "はい", yes);
		}

		/// <summary>
		/// 確認（不足
		/// </summary>
		public void ConfirmShortage(GachaType type)
		{
			Show();

			_dialog.OnDisableAsObservable().First().Subscribe(_ => {
				_objCountFrame.SetActive(false);
			}).AddTo(_dialog);

			_objCountFrame.SetActive(true);

			if(type == GachaType.Dia){
				SetInfo(null, "アイテム不足", null, "ダイヤが不足しています\nショップに買いに行きますか？");
			}
			else{
				SetInfo(null, "アイテム不足", null, "プレミアムガチャチケットが不足しています\nショップに買いに行きますか？");
			}
			// Yes leaves the dialog and moves to the shop scene.
			SetBtnYesNo("いいえ", "はい", () => { 
				Hide();
				MultiSceneManager.Instance.SceneMove("ShopScene");
			});
		}

		/// <summary>
		/// Every slot is written on each call, so omitted arguments clear text left by an earlier
		/// showing. bt and bc fill the two button-area labels.
		/// </summary>
		void SetInfo(Sprite sprite = null, string title = null, string top = null, string center = null, string middle = null, string middleB = null, string half = null, string bottom = null, string bt = null, string bc = null)
		{
			_imgGacha.sprite = sprite;

			_txtTitle.text = title;
			_txtFrameTop.text = top;
			_txtFrameCenter.text = center;
			_txtFrameMiddle.text = middle;
			_txtFrameMiddleB.text = middleB;
			_txtFrameHalf.text = half;
			_txtFrameBottom.text = bottom;

			_txtBtnTop.text = bt;
			_txtBtnCenter.text = bc;
		}

		/// <summary>
		/// First plus TakeUntilDisable lets each button act at most once per showing, and the
		/// subscriptions end when the panel is disabled. No and the close icon hide the dialog,
		/// while Yes only runs yes.
		/// </summary>
		void SetBtnYesNo(string txtNo, string txtYes, Action yes)
		{
			_txtNo.text = txtNo;
			_txtYes.text = txtYes;

			_btnNo.gameObject.SetActive(true);
			_btnYes.gameObject.SetActive(true);
			_btnNo.OnClickAsObservable().First().TakeUntilDisable(_dialog).Subscribe(_ => {
				AudioManager.Instance.PlaySE("sounds/ses/cancell");
				Hide();
			});
			_btnCloseIcon.OnClickAsObservable().First().TakeUntilDisable(_dialog).Subscribe(_ => {
				AudioManager.Instance.PlaySE("sounds/ses/cancell");
				Hide();
			});
			// The yes action runs before the confirm sound plays.
			_btnYes.OnClickAsObservable().First().TakeUntilDisable(_dialog).Subscribe(_ => {
				yes();

				AudioManager.Instance.PlaySE("sounds/ses/button00");
			});
		}

		/// <summary>
		/// Only the close icon stays active, and it hides the dialog once per showing.
		/// </summary>
		void SetBtnClose()
		{			
			_btnYes.gameObject.SetActive(false);
			_btnNo.gameObject.SetActive(false);

			_btnCloseIcon.OnClickAsObservable().First().TakeUntilDisable(_dialog).Subscribe(_ => {
				AudioManager.Instance.PlaySE("sounds/ses/cancell");
				Hide();
			});
		}
	}

}
