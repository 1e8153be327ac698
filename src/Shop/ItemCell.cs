/*
 * A shop row that shows an item's titles, icon, price and buy button, with every optional widget
 * null-checked. Callers fill it with setInfo and setMenuTitle, read the buy button to attach
 * purchase logic, and grey it out with setButtonActive. Two one-shot callbacks can be registered:
 * one runs from onBuyComplete, the other each time the object is enabled. The row registers with
 * NotificationCenter under ShopKey.onBuyComplete in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Shop
{
	public class ItemCell : MonoBehaviour
	{
		[SerializeField] private Text		_txtMainTitle;
		[SerializeField] private Image		_imgItemIcon;
		[SerializeField] private Text		_txtSubTitle;
		[SerializeField] private Text		_txtSpecialTitle;
		[SerializeField] private Text		_txtMenuTitle;
		[SerializeField] private Button		_btnBuy;
		[SerializeField] private Text		_txtPrice;
		[SerializeField] private Image		_imgBuyButtonItemIcon;

		/// <summary>
		/// Each callback is set by the first non-null registration; later registrations are ignored
		/// while one is stored.
		/// </summary>
		private UsefulDelegate 				_onBuyCompleteAction;
		private UsefulDelegate 				_onActive;
		
		private void Start()
		{
			NotificationCenter.DefaultCenter.AddObserver(this, ShopKey.onBuyComplete);
		}

		private void Update()
		{
		}

		/// <summary>
		/// Fields missing from a given prefab are skipped, so one method serves several cell
		/// layouts; empty defaults clear the optional texts.
		/// </summary>
		public void setInfo(
			string mainTitle,
			Sprite sprite,
			string subTitle = "",
			string specialTitle = "",
			string price = "")
		{
			if (_txtMainTitle != null)
			{
				_txtMainTitle.text = mainTitle;
			}
			if (_txtSubTitle != null)
			{
				_txtSubTitle.text = subTitle;
			}

			// A null sprite keeps the current icon, and a new icon is resized to the sprite's
			// native pixel size.
			if (_imgItemIcon != null && sprite != null)
			{
				_imgItemIcon.sprite = sprite;
				_imgItemIcon.SetNativeSize();
			}

			if (_txtSpecialTitle != null)
			{
				_txtSpecialTitle.text = specialTitle;
			}

			if (_btnBuy != null)
			{
			}

			if (_txtPrice != null)
			{
				_txtPrice.text = price;
			}
		}

		public void setMenuTitle(string menuTitle)
		{
			if (_txtMenuTitle != null)
			{
				_txtMenuTitle.text = menuTitle;
			}
		}

		public Button getBuyButton()
		{
			return _btnBuy;
		}

		public void setIconScale(float rate)
		{
			// Applies the same rate to all three axes, so 0.5 halves the icon.
			if (_imgItemIcon != null)
				_imgItemIcon.rectTransform.SetLocalScale(rate, rate, rate);
		}

		public void setOnBuyCompleteAction(UsefulDelegate _delegateAction)
		{
			if (_onBuyCompleteAction == null)
			{
				_onBuyCompleteAction = _delegateAction;
			}
		}

		private void onBuyComplete()
		{
			if (_onBuyCompleteAction != null)
			{
				_onBuyCompleteAction();
			}
		}

		public void setOnActive(UsefulDelegate _delegateAction)
		{
			if (_onActive == null)
			{
				_onActive = _delegateAction;
			}
		}

		public void setButtonActive(bool isActive)
		{
			// Disabled rows use a 154/255 (about 60%) grey on the price, the coin icon and the
			// disabled button tint; active rows use white. The buy button itself is not
			// null-checked, so this method needs one.
			float rgb = 154f / 255f;
			if(isActive)
			{
				rgb = 1;
			}
			Color buttonColor = new Color(rgb, rgb, rgb, 1);

			//ボタン自体を利用不可にする
			_btnBuy.interactable = isActive;
			//値段の色を設定
			if(_txtPrice != null)
			{
				_txtPrice.color = buttonColor;
			}
			//コインアイコンの色を設定
			if(_imgBuyButtonItemIcon != null)
			{
				_imgBuyButtonItemIcon.color = buttonColor;
			}
			if (!isActive)
			{
				// ColorBlock is a struct, so it is copied, changed and assigned back to the
				// button.
				ColorBlock _colors = _btnBuy.colors;
				_colors.disabledColor = buttonColor;
				_btnBuy.colors = _colors;
			}
		}
		
		private void onActive()
		{
			if (_onActive != null)
			{
				_onActive();
			}
		}

		/// <summary>
		/// Runs on every activation, including the first, which Unity calls before Start, so the
		/// callback must be registered before the row is enabled to catch it.
		/// </summary>
		private void OnEnable()
		{
			onActive();
		}
	}
}
