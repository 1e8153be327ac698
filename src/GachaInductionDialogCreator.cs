using UnityEngine;

public class GachaInductionDialogCreator : MonoBehaviour 
{
	/// <summary>
	/// Returns the loaded prefab only; nothing is instantiated or activated here.
	/// </summary>
	public static GameObject CreateDialog() {

		GameObject prefab = Resources.Load<GameObject>("Prefabs/HomeScene/GachaInductionDialog");
	
		return prefab;
	}
}
