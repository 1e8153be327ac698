/*
 * Moves the object endlessly up and down while it is enabled, and puts it back at its starting
 * local position when disabled.
 */
using UnityEngine;
using DG.Tweening;

public class HandAnimation : MonoBehaviour
{
    public Vector3 defaultPosition;

    void Awake()
    {
        defaultPosition = transform.localPosition;
    }

    void OnEnable()
    {
        transform.localPosition = defaultPosition;
        // Relative yoyo: each leg moves 9 units over 0.8 seconds, then reverses.
        transform.DOLocalMoveY (9f, 0.8f).SetEase (Ease.Linear).SetRelative ().SetLoops (-1, LoopType.Yoyo);
    }

    void OnDisable()
    {
        DOTween.Kill (transform);
        transform.localPosition = defaultPosition;
    }
}
