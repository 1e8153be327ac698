/*
 * Dialog that asks whether to start a fever and how to pay for it: the free daily use, a held
 * item, or diamonds. Init attaches button listeners that carry the caller's three callbacks, and
 * Show resets to the first page before activating the object, whose OnEnable slides the frame in.
 * The item button leads to a second page that shows either the held item count or the diamond
 * cost, and Yes picks the item or diamond callback from which of those views is active. The
 * isAnimation flag, true during the slide-in, blocks page changes and closing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FeverDialog : MonoBehaviour
{
	private GameManager gameManager;
	[SerializeField] private bool isAnimation;
	[SerializeField] private CanvasGroup frame;
	[SerializeField] private GameObject _objConfirmFever;
	[SerializeField] private GameObject _objConfirmItem;
	[SerializeField] private GameObject _objDia;
	[SerializeField] private GameObject _objItem;
	[SerializeField] private Image _imgBadgeFree;
	[SerializeField] private Text _txtTitle;
	[SerializeField] private Text _txtSubTitle;
	[SerializeField] private Text _txtFreeFever;
	[SerializeField] private Text _txtItemFever;
	[SerializeField] private Text _txtDiaCount;
	[SerializeField] private Text _txtItemCount;
	[SerializeField] private Text _txtShortage;
	[SerializeField] private Button _btnClose;
	[SerializeField] private Button _btnFreeFever;
	[SerializeField] private Button _btnItemFever;
	[SerializeField] private Button _btnYes;
	[SerializeField] private Button _btnNo;
	[SerializeField] private Button _btnShop;
	[SerializeField] private Button background;

	private void Awake()
	{
		gameManager = GameManager.Instance;
	}

	private void OnEnable()
	{
		isAnimation = true;
		// Starts the frame half the canvas height below centre and tweens it to y 0 over 0.25 s;
		// isAnimation clears only when that tween completes.
		frame.transform.SetLocalPositionY(-Common.GetActiveSceneCanvas().GetComponent<RectTransform>().sizeDelta.y / 2);
		frame.transform.DOMoveY(0, 0.25f)
			.OnComplete(() => isAnimation = false)
			.SetEase(Ease.OutCirc);
	}

	//消費種類選択ボタン初期化
	public void Init(Action freeFever, Action itemFever, Action diaFever)
	{
		//ボタンアニメーション追加
		_btnFreeFever.SetScaleAnimation(gameObject);
		_btnItemFever.SetScaleAnimation(gameObject);
		_btnYes.SetScaleAnimation(gameObject);
		_btnNo.SetScaleAnimation(gameObject);
		_btnClose.SetScaleAnimation(gameObject);
		_btnShop.SetScaleAnimation(gameObject);

		//無料フィーバー選択時
		_btnFreeFever.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			Close(freeFever);
		});

		//決定ボタン
		_btnYes.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			// _objItem is active only after UseItem, so Yes takes the item callback there; on the
			// diamond page Yes is shown only when enough diamonds are held.
			if (_objItem.activeSelf)
			{
				Close(itemFever);
			}
			else
			{
				Close(diaFever);
			}
		});

		//アイテム使用選択時
		_btnItemFever.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			ConfirmItem();
		});

		//使用しないボタン
		_btnNo.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");
			SelectUse();
		});

		//閉じるボタン
		_btnClose.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");
			Close();
		});

		_btnShop.onClick.AddListener(() =>
		{
			AudioManager.Instance.PlaySE("sounds/ses/button00");
			// Closes first and passes the scene load as the callback, so the load starts only if
			// the close is not blocked by the slide-in.
			Close(() => MultiSceneManager.Instance.EmptySceneLoad("ShopScene", 1, 1));
		});
	}

	/// <summary>
	/// フィーバー消費種類の選択画面を表示
	/// </summary>
	public void Show()
	{
		// SelectUse must run before SetActive: activation fires OnEnable, which sets isAnimation
		// and would make SelectUse return without resetting the page.
		SelectUse();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// フィーバー消費種類の選択画面
	/// </summary>
	private void SelectUse()
	{
		if (isAnimation)
			return;

		_objConfirmFever.SetActive(true);
		_objConfirmItem.SetActive(false);
		_txtTitle.text       = "フィーバーをはじめますか？";
		_txtSubTitle.text    = "効果時間中、お客さんが絶えず来店します";
		_txtFreeFever.text   = "1日3回無料\n（4・12・20時に回復）";
		_txtItemFever.text   = "マネキネコやダイヤを\n使う";
	}

	/// <summary>
	/// 所持アイテム、所持ダイヤ確認画面
	/// </summary>
	private void ConfirmItem()
	{
		if (isAnimation)
			return;

		_objConfirmFever.SetActive(false);
		_objConfirmItem.SetActive(true);
		var itemCount = gameManager.GetItemCount((int)ItemNo.Fever);
		// Any held item leads to the item page; a count of 0 falls through to the diamond page.
		if (itemCount > 0)
		{
			UseItem(itemCount);
		}
		else
		{
			UseDia();
		}
	}

	/// <summary>
	/// アイテム所持時の処理
	/// </summary>
	/// <param name="value"></param>
	private void UseItem(int value)
	{
		_objItem.SetActive(true);
		_objDia.SetActive(false);
		_txtTitle.text = "マネキネコを使用しますか？";
		// With 3 held this reads 所持数：3 → 2, the count after one use.
		_txtItemCount.text = string.Format("所持数：{0} → {1}", value, value - 1);
		_txtItemCount.text += "\n15秒間、お客さんを絶えず来店させます";
		_btnYes.gameObject.SetActive(true);
		_btnShop.gameObject.SetActive(false);
	}

	/// <summary>
	/// アイテム未所持時の処理
	/// </summary>
	private void UseDia()
	{
		_objDia.SetActive(true);
		_objItem.SetActive(false);
		_txtTitle.text = "マネキネコを持っていません";
		var diaCount = gameManager.GetPointCount("dia");
		_txtDiaCount.text = string.Format("消費ダイヤ：{0}\n所持数　　：{1}", Const.FEVER_USE_DIA, diaCount);
		// Holding exactly FEVER_USE_DIA counts as enough; below that Yes is hidden and the shop
		// button offered instead.
		if (diaCount >= Const.FEVER_USE_DIA)
		{
			_txtShortage.text = string.Empty;
			_btnYes.gameObject.SetActive(true);
			_btnShop.gameObject.SetActive(false);
		}
		else
		{
			_txtShortage.text = "ダイヤが不足しています";
			_btnYes.gameObject.SetActive(false);
			_btnShop.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 閉じる。アニメーション完了時のコールバックをセット可能
	/// </summary>
	/// <param name="compAct">アニメーション完了時のコールバック</param>
	private void Close(Action compAct = null)
	{
		if (isAnimation)
			return;

		// The object is deactivated first and the callback then runs at once; no closing tween
		// plays.
		gameObject.SetActive(false);
		if (compAct != null)
			compAct();
	}

	public void UseOk(bool flag)
	{
		// A false flag hides the free badge and disables the free button, leaving the item route
		// usable.
		_imgBadgeFree.enabled = flag;
		_btnFreeFever.interactable = flag;
	}
}
