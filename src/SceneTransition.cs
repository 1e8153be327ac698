/*
 * Plain data holder grouping a transition type, color, duration and scene name.
 */
using UnityEngine;

public class SceneTransition
{
    [SerializeField]
    public SceneTransitionManager.TransitionType transitionType;

    [SerializeField]
    public Color color;

    [SerializeField]
    public float duration;

    [SerializeField]
    public string sceneName;
}
