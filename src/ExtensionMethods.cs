/*
 * Extension methods that change one or two components of a Transform's position, rotation or scale
 * while keeping the rest. Unity returns these vectors as struct copies, so a single component
 * cannot be assigned directly. The Add variants read the current value and pass the sum to the
 * matching Set method. The Button helper links UniRx pointer streams to DOTween scale tweens so a
 * button shrinks while pressed.
 */
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shorthands on Transform and Button.
/// </summary>
public static class ExtensionMethods
{
    public static void SetLocalPositionX(this Transform t, float x)
    {
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(x, p.y, p.z);
    }

    public static void SetLocalPositionY(this Transform t, float y)
    {
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(p.x, y, p.z);
    }

    public static void SetLocalPositionXY(this Transform t, float x, float y)
    {
        t.localPosition = new Vector3(x, y, t.localPosition.z);
    }

    public static void AddLocalPositionX(this Transform t, float x)
    {
        t.SetLocalPositionX(t.localPosition.x + x);
    }

    public static void AddLocalPositionY(this Transform t, float y)
    {
        t.SetLocalPositionY(t.localPosition.y + y);
    }

    /// <summary>
    /// Copies target's world x and y; z is kept.
    /// </summary>
    public static void SetPositionXY(this Transform t, Transform target)
    {
        // Works in world space, unlike the local-position helpers above.
        t.SetPositionXY(target.position.x, target.position.y);
    }

    public static void SetPositionXY(this Transform t, float x, float y)
    {
        t.position = new Vector3(x, y, t.position.z);
    }

    public static void SetEulerAnglesZ(this Transform t, float z)
    {
        Vector3 e = t.eulerAngles;
        // x and y are read back from the current rotation, so only z takes the given value.
        t.eulerAngles = new Vector3(e.x, e.y, z);
    }

    public static void SetLocalEulerAnglesZ(this Transform t, float z)
    {
        Vector3 e = t.localEulerAngles;
        t.localEulerAngles = new Vector3(e.x, e.y, z);
    }

    public static void AddEulerAnglesZ(this Transform t, float z)
    {
        t.SetEulerAnglesZ(t.eulerAngles.z + z);
    }

    public static void SetLocalScale(this Transform t, float x, float y, float z)
    {
        t.localScale = new Vector3(x, y, z);
    }

    public static void SetLocalScaleXY(this Transform t, float s)
    {
        // Scales x and y uniformly and keeps z, as 2D sprites need.
        t.localScale = new Vector3(s, s, t.localScale.z);
    }

    /// <summary>
    /// The art faces left: facing right flips localScale.x negative.
    /// </summary>
    public static void SetDirectionX(this Transform t, bool right)
    {
        Vector3 s = t.localScale;
        // Math.Abs makes repeated calls idempotent. Example: x of 2 becomes -2 for right and 2 for
        // left, whatever the sign was before.
        t.localScale = new Vector3(right ? -Mathf.Abs(s.x) : Mathf.Abs(s.x), s.y, s.z);
    }

    /// <summary>
    /// 押下中は縮小、離すと元の大きさ. Stops when owner is destroyed.
    /// </summary>
    public static void SetScaleAnimation(this Button button, GameObject owner)
    {
        Transform t = button.transform;
        // The rest scale is captured once, here. A scale set later is overwritten by this value on
        // the next release.
        Vector3 scale = t.localScale;
        // The Where filter stops the shrink on a non-interactable button, but a release still
        // tweens back to the rest scale.
        button.OnPointerDownAsObservable().TakeUntilDestroy(owner).Where(_ => button.interactable)
            .Subscribe(_ => t.DOScale(scale * 0.9f, 0.1f));
        // Both subscriptions end when owner is destroyed, not when the button is.
        button.OnPointerUpAsObservable().TakeUntilDestroy(owner)
            .Subscribe(_ => t.DOScale(scale, 0.1f));
    }
}
