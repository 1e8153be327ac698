/*
 * Reads one cached JPEG from the temporary cache folder and wraps it in a sprite with a fixed
 * 640×1135 rect, which the texture must cover.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class DLImageLoader : MonoBehaviour
{
	Sprite sprite;

	public Sprite Loadddd()
	{
		//バイトデータ読み込み
		byte[] rfile = File.ReadAllBytes(Application.temporaryCachePath + "/cg_chara01_base01.jpg");

		//byteから画像読み込み
		Texture2D tex = new Texture2D(100, 100);
		bool result = tex.LoadImage(rfile);

		//Textureをimageに適用
		sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, 640.0f, 1135.0f), Vector2.zero);

		return this.sprite;
	}
}
