/*
 * Shows the player's diamond balance: paid and free amounts, a total via Common.SetCount, and the
 * user key, all read once in Start. Yes disables both choice buttons and loads DaiyaScene, so it
 * can't fire twice; No and close destroy the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class HaveDiaDialog : MonoBehaviour
{
	[SerializeField] Text _txtCompensation;

	[SerializeField] Text _txtFree;

	[SerializeField] Text _txtUserKey;

	[SerializeField] Button _btnYes;
	[SerializeField] Button _btnNo;

	[SerializeField] Button _btnDia;
	[SerializeField] RectTransform _haveDiaCounts;
	[SerializeField] private Button _btnClose;

	void Start()
	{
		SetPoint ();

		_btnYes.onClick.AddListener (() => {
			AudioManager.Instance.PlaySE ("sounds/ses/button00");
			_btnYes.interactable = false;
			_btnNo.interactable = false;
			SceneManager.LoadScene ("DaiyaScene");
		});

		_btnNo.onClick.AddListener (() => {
			AudioManager.Instance.PlaySE ("sounds/ses/cancell");
			Destroy (this.gameObject);
		});
		
		_btnClose.onClick.AddListener (() => {
			AudioManager.Instance.PlaySE ("sounds/ses/cancell");
			Destroy (this.gameObject);
		});
	}

	private void SetPoint()
	{
		_txtCompensation.text =  string.Format("有償ダイヤ：{0}", CallerelManager.Instance.GetPaidPoint("dia"));
		_txtFree.text = string.Format("無償ダイヤ：{0}", CallerelManager.Instance.GetFreePoint("dia"));
		
		// The total comes from GameManager, not from adding the two amounts shown above it.
		int total =  GameManager.Instance.GetPointCount("dia");

		Common.SetCount (_haveDiaCounts, total);

		_txtUserKey.text = CallerelManager.Instance.GetUserKey ();
	}
}
