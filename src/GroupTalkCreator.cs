/*
 * Loads the GroupTalk prefab asset from Resources without instantiating it.
 */
using UnityEngine;

public class GroupTalkCreator {

    public static GroupTalk CreateTalk() {
        return Resources.Load<GroupTalk>("Prefabs/PartTime/GroupTalk");
    }
}
