// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem, pointer event data and the
// pointer/drag handler interfaces. Events are sent by Stubs.UIInput (UI.cs), not by a raycaster.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    // The last enabled EventSystem is current; with none enabled, taps reach nothing (as in Unity).
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Enabled = new List<EventSystem>();
        /// <summary>
        /// Unity's current is the first of its enabled EventSystems, not the last, so with more
        /// than one enabled the stub and Unity choose differently.
        /// </summary>
        public static EventSystem current => s_Enabled.FindLast(e => e != null);
        protected override void OnEnable() { s_Enabled.Add(this); }
        protected override void OnDisable() { s_Enabled.Remove(this); }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position, pressPosition, delta;
        public GameObject pointerEnter, pointerPress, pointerDrag;
        public bool dragging, eligibleForClick;
        public int clickCount;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
