/*
 * Coroutine that downloads a zip archive, saves it to the temporary cache folder, extracts it,
 * moves the extracted files up into that folder and then posts a completion notification. It must
 * be run through StartCoroutine, since it yields once per frame while the download is in progress.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class WWWLoader : MonoBehaviour
{
	public static IEnumerator Load() {
		Debug.Log("WWWLoader開始");
		string dlPath = "https://cdn.app.example/c_team/choice_darling/chara01_ex01.zip";
		string imgPath = "https://cdn.app.example/c_team/choice_darling/cg_chara01_base01.jpg";

		var www = new WWW(dlPath);
		while(!www.isDone) {
			int pr = (int)(www.progress * 100);
			Debug.Log("進捗" + pr);
			yield return null;
		}
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.Log("ダウンロード失敗");
		} else {
			//保存
			string filename = Path.GetFileName(www.url);
			File.WriteAllBytes(Application.temporaryCachePath + "/" + filename, www.bytes);
			Debug.Log("ダウンロード完了");

			//UnZip
			string zipfilePath = Application.temporaryCachePath + "/" + filename;
			string exportfilePath = Application.temporaryCachePath + "/";

			// The steps below read files from a folder named after the archive without its
			// extension, so the archive must extract into such a folder.
			ZipUtil.Unzip(zipfilePath, exportfilePath);
			Debug.Log("Unzip:" + zipfilePath + " export:" + exportfilePath);

            //zip処理 削除
            File.Delete(Application.temporaryCachePath + "/" + filename);

            //階層変更
            string[] files = Directory.GetFiles(Application.temporaryCachePath + "/" + Path.GetFileNameWithoutExtension(filename), "*.*");
			int max = files.Length;
			// Only top-level files are moved, each replacing any file of the same name already in
			// the cache folder. The non-recursive folder delete afterwards needs the folder to be
			// empty.
			for (int i = 0; i < max; i++)
			{
				string fn = Application.temporaryCachePath + "/" + Path.GetFileName(files[i]);
				if (File.Exists(fn))
				//①上書きする場合は削除してから移動
				{
					File.Delete(fn);
                }
                //②上書きするファイルがない場合は移動できない
                File.Move(files[i], fn);
            }

			//フォルダ削除
			Directory.Delete(Application.temporaryCachePath + "/" + Path.GetFileNameWithoutExtension(filename));

			// Listeners for this notification run only after a successful download; nothing is
			// posted on failure.
			NotificationCenter.DefaultCenter.PostNotification(null, "www_image_save_complete");
		}
	}
}
