/*
 * Adds a Playable extension that sets the playable's time to the same value twice in a row.
 */
using UnityEngine.Playables;
using UnityEngine;

public static class CustomPlayableExtensions
{
	/// <summary>
	/// PlayableのsetTimeを２回動かす。
	/// </summary>
	public static void ResetTime(this Playable playable, float time)
	{
		playable.SetTime (time);
		playable.SetTime (time);
	}
}
