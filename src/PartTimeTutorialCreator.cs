/*
 * Returns the tutorial prefab component from Resources without instantiating it.
 */
using UnityEngine;

/// <summary>
/// パートタイム：チュートリアル生成.
/// </summary>
public class PartTimeTutorialCreator
{
    public static PartTimeTutorial Create()
    {
        var prefab = Resources.Load<PartTimeTutorial>("Prefabs/PartTime/PartTimeTutorial");
        return prefab;
    }
}
