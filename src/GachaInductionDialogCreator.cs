/*
 * Returns the gacha invitation prefab from Resources, uninstantiated.
 */
using UnityEngine;

public class GachaInductionDialogCreator : MonoBehaviour 
{
	public static GameObject CreateDialog() {

		return Resources.Load<GameObject>("Prefabs/HomeScene/GachaInductionDialog");
	}
}
