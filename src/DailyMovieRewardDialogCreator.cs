/*
 * Loads the video reward dialog prefab, activates the prefab's own object and returns it without
 * creating an instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DailyMovieRewardDialogCreator {

	
	public static GameObject CreateDialog() {

		GameObject prefab = Resources.Load<GameObject>("Prefabs/HomeScene/DailyMovieRewardDialog");
		DailyMovieRewardDialog component = prefab.GetComponent<DailyMovieRewardDialog>();

		component.gameObject.SetActive(true);
		
		return prefab;
	}
}
