/*
 * Invites the player to the gacha: Yes stores the gacha_Induction PlayerPrefs flag, plays a sound,
 * loads GachaScene and closes the dialog, while No only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャを初めて誘導するダイアログスクリプト
/// </summary>
public class GachaInductionDialog : MonoBehaviour
{

	[SerializeField] Button btnYes;
	[SerializeField] Button btnNo;

	private void Start()
	{

		btnYes.onClick.AddListener(() =>{

			PlayerPrefs.SetInt("gacha_Induction", 1);

			AudioManager.Instance.PlaySE("sounds/ses/button00");
			MultiSceneManager.Instance.EmptySceneLoad("GachaScene", 1, 1);


			GameObject.Destroy(gameObject);
		});

		btnNo.onClick.AddListener(() =>{
			GameObject.Destroy(gameObject);
		});
	}

}
