/*
 * Holds the gacha prize list panel. The close button hides it, and lookups find list entries under
 * the content transform by group name and number.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiaGachaListDialog : MonoBehaviour
{

	[SerializeField] Transform _transContent;
	[SerializeField] Button _btnClose;
	[SerializeField] Text _txtProductCount;

	void Awake(){
		_btnClose.onClick.AddListener(()=>{
			AudioManager.Instance.PlaySE("sounds/ses/cancell");
			gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Entries of type "Item" sit under a child named "Item". Every other type is grouped under a
	/// child named after sub.
	/// </summary>
	public Transform GetItemParent(string type, string sub){
		if(type == "Item"){
			return _transContent.Find(type);
		}
		else{
			return _transContent.Find(sub);
		}
	}

	public GachaListItem GetListItem(string type, string sub, int num){
		return GetItemParent(type, sub).Find(num.ToString()).GetComponent<GachaListItem>();
	}

	public void SetItemCount(string txt){
		_txtProductCount.text = txt;
	}
}
