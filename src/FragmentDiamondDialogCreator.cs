/*
 * Loads the dialog prefab and sets its type; callers Instantiate the returned prefab, whose
 * serialized type the clone keeps.
 */
using UnityEngine;

public class FragmentDiamondDialogCreator 
{
	public static GameObject CreateDialog(int type)
	{
		GameObject dialog = (GameObject)Resources.Load("Prefabs/FragmentDiamondDialog");
		FragmentDiamondDialog script = dialog.GetComponent<FragmentDiamondDialog>();
		
		script.Init(type);
		script.gameObject.SetActive(true);
		
		return dialog;
	}
}
