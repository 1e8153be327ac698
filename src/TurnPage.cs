using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// Pages are the children, numbered from 1; only the current one is shown. A horizontal drag
/// turns the page (through an ObservableEventTrigger on this object).
/// </summary>
public class TurnPage : MonoBehaviour
{
    const float DRAG_DISTANCE = 50f;

    private int _page = 1;
    private System.Action _onLast;
    private System.Action _onFirst;
    private float _dragStartX;

    void Start()
    {
        ShowPage();
        ObservableEventTrigger trigger = GetComponent<ObservableEventTrigger>();
        if (trigger == null)
        {
            trigger = gameObject.AddComponent<ObservableEventTrigger>();
        }
        trigger.OnBeginDragAsObservable().Subscribe(e => _dragStartX = e.position.x);
        trigger.OnEndDragAsObservable().Subscribe(e =>
        {
            float dx = e.position.x - _dragStartX;
            if (dx <= -DRAG_DISTANCE)
            {
                Next();
            }
            else if (dx >= DRAG_DISTANCE)
            {
                Back();
            }
        });
    }

    public int GetCurrentPage()
    {
        return _page;
    }

    public void Next()
    {
        if (_page >= transform.childCount) return;
        _page++;
        ShowPage();
    }

    public void Back()
    {
        if (_page <= 1) return;
        _page--;
        ShowPage();
    }

    /// <summary>
    /// onLast runs when the last page is reached, onFirst when the first one is.
    /// </summary>
    public void SetAction(System.Action onLast, System.Action onFirst)
    {
        _onLast = onLast;
        _onFirst = onFirst;
        ShowPage();
    }

    void ShowPage()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == _page - 1);
        }
        if (_page == 1)
        {
            if (_onFirst != null) _onFirst();
        }
        else if (_page == transform.childCount)
        {
            if (_onLast != null) _onLast();
        }
    }
}
