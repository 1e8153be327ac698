/*
 * Sets up ScenarioDialog for normal, reread, main-event, end-event and nanishi playback, with the
 * variants differing only in Init arguments and in the isStartFade, isBlack, isEndEvent, _hurdleNo
 * and nanishiType values. Only CreateNanishiDialog instantiates the prefab and returns the copy;
 * the other four configure the loaded prefab asset and return it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScenarioDialogCreator
{
	public static GameObject CreateDialog(string key, int no, int charaId = 0, int groupId = 0, int replaceSceneType = 0, int loadingShow = 1)
	{
		GameObject uiFab = Resources.Load("Prefabs/ScenarioDialog") as GameObject;
		ScenarioDialog dialog = uiFab.GetComponent<ScenarioDialog>();
		dialog.Init(key, no, charaId, groupId, replaceSceneType, false, loadingShow);
		dialog.isStartFade = 1;
		// key must be non-null here; the prologue starts without the opening fade, and every other
		// key starts with it.
		if(key.Equals("prologue"))
		{
			dialog.isStartFade = 0;
		}

		dialog.isBlack = 1;
		dialog.isEndEvent = 0;

		dialog.gameObject.SetActive(true);
		return uiFab;
	}

	/// <summary>
	/// Same setup as CreateDialog except that isStartFade stays 1 even for the prologue.
	/// </summary>
	public static GameObject CreateReadAgainmDialog(string key, int no, int charaId, int groupId, int replaceSceneType, int loadingShow = 1)
	{
		GameObject uiFab = Resources.Load("Prefabs/ScenarioDialog") as GameObject;
		ScenarioDialog dialog = uiFab.GetComponent<ScenarioDialog>();
		dialog.Init(key, no, charaId, groupId, replaceSceneType, false, loadingShow);
		dialog.isStartFade = 1;
		dialog.gameObject.SetActive(true);

		dialog.isBlack = 1;
		dialog.isEndEvent = 0;
		return uiFab;
	}

	public static GameObject CreateMainEventDialog(string key, int no, int charaId, int groupId, int replaceSceneType, int hurdleNo)
	{
		GameObject uiFab = Resources.Load("Prefabs/ScenarioDialog") as GameObject;
		ScenarioDialog dialog = uiFab.GetComponent<ScenarioDialog>();
		// loadingShow is fixed at 1 here, and _hurdleNo is a field that none of the other
		// factories set.
		dialog.Init(key, no, charaId, groupId, replaceSceneType, false, 1);
		dialog.gameObject.SetActive(true);

		//障害物Noセット
		dialog._hurdleNo = hurdleNo;
		dialog.isStartFade = 1;
		dialog.isBlack = 1;
		dialog.isEndEvent = 0;
		return uiFab;
	}

	public static GameObject CreateEndEventDialog(string key, int no, int charaId, int groupId, int replaceSceneType,int loadingShow = 1)
	{
		GameObject uiFab = Resources.Load("Prefabs/ScenarioDialog") as GameObject;
		ScenarioDialog dialog = uiFab.GetComponent<ScenarioDialog>();
		// The only factory passing true as Init's sixth argument, paired with isBlack 0 and
		// isEndEvent 1.
		dialog.Init(key, no, charaId, groupId, replaceSceneType, true, loadingShow);
		dialog.isStartFade = 1;
		dialog.isBlack = 0;
		dialog.isEndEvent = 1;
		dialog.gameObject.SetActive(true);
		return uiFab;
	}

	public static GameObject CreateNanishiDialog(string key, int no, int characterID, int groupID, int nanishiType = 0)
	{
		var uiFab = Resources.Load("Prefabs/ScenarioDialog") as GameObject;
		var instance = UnityEngine.Object.Instantiate(uiFab);
		ScenarioDialog dialog = instance.GetComponent<ScenarioDialog>();
		// replaceSceneType is fixed at 0 and loadingShow at 1; the flags are written on the fresh
		// copy, so the prefab keeps its own values.
		dialog.Init(key, no, characterID, groupID, 0, false, 1);
		dialog.nanishiType = nanishiType;
		dialog.isStartFade = 1;
		dialog.isBlack = 1;
		dialog.isEndEvent = 0;
		dialog.gameObject.SetActive(true);
		return instance;
	}
}
