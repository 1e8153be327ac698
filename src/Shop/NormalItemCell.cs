/*
 * A shop cell with only an item count and a buy button; an empty count string keeps the text
 * already shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Shop
{
	/// <summary>
	/// 個数及び、購入処理が付いていないセルクラスです。
	/// </summary>
	public class NormalItemCell : MonoBehaviour
	{
		[SerializeField] private Text		_txtItemNum;
		[SerializeField] private Button     _btnBuy;
		
		private void Start()
		{
		}

		private void Update()
		{
		}

		public void setItemNum(string itemNum)
		{
			if (_txtItemNum != null && itemNum != string.Empty)
			{
				_txtItemNum.text = itemNum;
			}
		}

		public Button getBuyButton()
		{
			return _btnBuy;
		}
	}
}
