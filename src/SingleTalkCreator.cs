/*
 * Loads the SingleTalk prefab from Resources, activates its GameObject and returns that loaded
 * object.
 */
using UnityEngine;

public class SingleTalkCreator
{
	public static SingleTalk CreateTalk()
	{
		var resource = Resources.Load<SingleTalk>("Prefabs/PartTime/SingleTalk");
		resource.gameObject.SetActive(true);

		return resource;
	}
}
