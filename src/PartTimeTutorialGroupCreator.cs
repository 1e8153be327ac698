/*
 * Returns the tutorial group prefab component from Resources, not an instance.
 */
using UnityEngine;

public class PartTimeTutorialGroupCreator
{
    public static PartTimeTutorialGroup Create()
    {
        var prefab = Resources.Load<PartTimeTutorialGroup>("Prefabs/PartTime/PartTimeTutorialGroup");
        return prefab;
    }
}
