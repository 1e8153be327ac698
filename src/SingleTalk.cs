/*
 * Plays one character's reactions: Pause hides the talk balloon and pauses both the sequence and
 * the character, and Reaction applies a JSON node's text, face, blush and motion through the talk
 * manager and the Kare.
 */
using SimpleJSON;
using UnityEngine;
using DG.Tweening;

public class SingleTalk : MonoBehaviour
{
	[SerializeField]
	private PartTimeTalkManager talkManager;

	private Sequence sequence;
	private Kare kare;

	public void Pause(bool pause)
	{
		if (pause)
		{
			talkManager.HideSingleBalloon();
			sequence.Pause();
			kare.Pause();
		}
		else
		{
			sequence.Play();
			kare.Resume();
		}
	}

	private void Reaction(JSONNode node, float fadeDelay = 3, float faceWait = 0)
	{
		talkManager.ShowSingleBalloon(node["text"], fadeDelay);
		kare.Face(talkManager.GetFaceData(kare.id, node["faceId"].AsInt));
		kare.FaceBlush(node["blush"] != null);
		kare.Animation(
			Const.MINI_CHARA_MOTION_STATES[node["motionId"].AsInt],
			faceWait
		);
	}
}
