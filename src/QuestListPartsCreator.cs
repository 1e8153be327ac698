/*
 * Loads the quest-row prefab and sets its quest ID through Init; the caller instantiates the
 * returned prefab.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.Events;

public class QuestListPartsCreator
{
    public static GameObject CreateParts(int questID)
    {
        var obj = (GameObject)Resources.Load("Prefabs/QuestScene/QuestListParts");
        var parts = obj.GetComponent<QuestListParts>();
        parts.Init(questID);
        return obj;
    }

}
