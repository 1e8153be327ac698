/*
 * On Start, assigns a sprite taken from a named asset bundle to the test image, then logs every
 * asset bundle name the manager reports as loaded.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class TestNewScene : MonoBehaviour
{
	[SerializeField] Canvas _canvas;
	[SerializeField] Image _imgTest;
	// Use this for initialization
	void Awake ()
{ 	}

	void Start ()
	{
		_imgTest.sprite = AssetBundleManager.GetSprite("cat_bg","cats","testnewscene.cd");

		string[] assets = AssetBundleManager.GetAllLoadedAssetBundle();
		foreach (var asset in assets) {
			Debug.Log("読み込んだAB"+asset);
		}
	}
}
