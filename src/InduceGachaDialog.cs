/*
 * Both buttons of this dialog close it by destroying its GameObject.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class InduceGachaDialog : MonoBehaviour
{
	[SerializeField] private Button _yesBtn;
	[SerializeField] private Button _noBtn;
	
	private void Start()
	{
		_yesBtn.onClick.AddListener(() =>
		{
			Destroy(gameObject);
		});
		
		_noBtn.onClick.AddListener(() =>
		{
			Destroy(gameObject);
		});
	}
}
