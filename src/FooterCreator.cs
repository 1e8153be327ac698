/*
 * Loads the Footer prefab asset from Resources, initialises its Footer component with the scene
 * name and returns it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FooterCreator {
	public static GameObject CreateParts(string sceneName) {
		GameObject gameObject = (GameObject)Resources.Load("Prefabs/Footer");

		Footer footer = gameObject.GetComponent<Footer>();
		footer.Init(sceneName);

		return gameObject;
	}
}
