/*
 * Polls mouse button 0 each frame and records where a press began. On release, it pushes one event
 * to the left or right stream if the move was mostly horizontal and long enough. Both streams
 * complete when the object is destroyed.
 */
using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Horizontal swipe from mouse (touch) input: OnSwipeLeft when the press moved left on release.
/// </summary>
public class SwipeGesture : MonoBehaviour
{
    const float SWIPE_DISTANCE = 50f;

    private readonly Subject<Unit> _swipeLeft = new Subject<Unit>();
    private readonly Subject<Unit> _swipeRight = new Subject<Unit>();
    private Vector3 _startPosition;
    private bool _pressed;

    public IObservable<Unit> OnSwipeLeft { get { return _swipeLeft; } }
    public IObservable<Unit> OnSwipeRight { get { return _swipeRight; } }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _startPosition = Input.mousePosition;
            _pressed = true;
        }
        // _pressed ignores a release whose press was not seen by this component.
        if (_pressed && Input.GetMouseButtonUp(0))
        {
            _pressed = false;
            Vector3 delta = Input.mousePosition - _startPosition;
            // Needs at least 50 px sideways and more sideways than vertical movement. For example,
            // (-80, 30) gives left, while (-40, 0) and (60, 90) give nothing.
            if (Mathf.Abs(delta.x) >= SWIPE_DISTANCE && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                (delta.x < 0 ? _swipeLeft : _swipeRight).OnNext(Unit.Default);
            }
        }
    }

    void OnDestroy()
    {
        _swipeLeft.OnCompleted();
        _swipeRight.OnCompleted();
    }
}
