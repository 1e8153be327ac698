/*
 * Runs a two-step contact dialog. The first panel invites a bug report, and its inquiry button
 * swaps to a second panel. That panel shows privacy text read from CallerelManager's game data,
 * with a button to agree and send mail. Start wires every button, plays the slide-in and fills the
 * texts. Each button plays a sound and then goes through endAnimation, which runs its callback at
 * once without any tween. Every path except the inquiry button destroys the dialog, and the agree
 * button opens the mailer first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ContactDialog : MonoBehaviour {

	[SerializeField] Button _btnClose;

	[SerializeField] GameObject _confirm;
	[SerializeField] Text _txtMessage1;
	[SerializeField] Button _btnInquiry;
	[SerializeField] Button _btnConfirmNo;

	[SerializeField] GameObject _inquiry;
	[SerializeField] Text _txtTitle;
	[SerializeField] Text _txt;
	[SerializeField] Text _txtMessage;
	[SerializeField] Button _btnYes;
	[SerializeField] Button _btnNo;

	[SerializeField] RectTransform _rtDialog;

	void Start () {
		_txtMessage1.text = "不具合、ご意見などがありましたら、\n不具合報告より報告いただけると助かります。";

		_btnInquiry.onClick.AddListener(()=>{
			AudioManager.Instance.PlaySE("sounds/ses/button00");

			endAnimation(()=>{
				_confirm.gameObject.SetActive(false);
				_inquiry.gameObject.SetActive(true);
				startAnimation();
			});
		});
		_btnConfirmNo.onClick.AddListener(()=>{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");

			endAnimation(()=>{
				Destroy(gameObject);
			});
		});
		_btnYes.onClick.AddListener(()=>{
			AudioManager.Instance.PlaySE("sounds/ses/button00");

			endAnimation(()=>{
				Common.OpenMailer();
				Destroy(gameObject);
			});
		});
		_btnNo.onClick.AddListener(()=>{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");

			endAnimation(()=>{
				Destroy(gameObject);
			});
		});
		_btnClose.onClick.AddListener(()=>{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");

			endAnimation(()=>{
				Destroy(gameObject);
			});
		});

		startAnimation();

		_txtTitle.text = "個人情報の取扱に関する告知文";
		_txtMessage.text = "上記に同意してメールを送る";
		_txt.text = (string)CallerelManager.Instance._game["privacy_policy"];
		// Resizing the text rect to its preferred width and height lets the loaded policy text
		// take its full laid-out size.
		_txt.rectTransform.sizeDelta = new Vector2(_txt.preferredWidth, _txt.preferredHeight);
	}

	void startAnimation()
	{
		var rgb = 72f / 255f;
		var time = 0.25f;

		var image = GetComponent<Image>();
		image.DOColor(new Color(rgb, rgb, rgb, 1), 0.25f);

		// The panel starts half a canvas height below its anchor and tweens to Y 0 over 0.25
		// seconds. For example, a canvas 1334 tall starts at -667.
		_rtDialog.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
		_rtDialog.DOMoveY(0, time).SetEase(Ease.OutCirc);

		var canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.DOFade(1, time);
	}

	void endAnimation(System.Action finishAction = null)
	{
		if(finishAction != null) finishAction();
	}
}
