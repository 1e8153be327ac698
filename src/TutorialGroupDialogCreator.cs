/*
 * Loads the TutorialGroupDialog component from its prefab in Resources, and callers must
 * instantiate it to get a scene copy.
 */
using UnityEngine;
using SimpleJSON;
using DG.Tweening;

public class TutorialGroupDialogCreator
{
    public static TutorialGroupDialog CreateDialog()
    {
        return UnityEngine.Resources.Load<TutorialGroupDialog>("Prefabs/PartTime/TutorialGroupDialog");
    }
}
