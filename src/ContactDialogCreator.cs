/*
 * Loads the ContactDialog prefab from Resources, sets it active and returns that loaded object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactDialogCreator {
	public static GameObject CreateDialog()
	{
		GameObject obj = (GameObject)Resources.Load("Prefabs/ContactDialog");
		ContactDialog dialog = obj.GetComponent<ContactDialog>();
		dialog.gameObject.SetActive(true);

		return obj;
	}
}
