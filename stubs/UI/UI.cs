// Stand-in for Unity's UnityEngine.UI (uGUI): the components src/ uses, kept as plain state; nothing is drawn
// or laid out. Events fire as in Unity. Stubs.UIInput plays a player's tap or drag on an object.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        /// <summary>
        /// Stubs.UIInput never reads this, so a tap sent to a graphic reaches it even when
        /// raycastTarget is false, whereas Unity's raycaster does not hit such a graphic.
        /// </summary>
        public bool raycastTarget = true;
        public Material material;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool preserveAspect;
        float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        public void SetNativeSize()
        {
            if (sprite == null) return;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            // Unity divides the sprite rect by the image's pixels-per-unit (the sprite's value
            // over the canvas's reference), so the sizes agree only when that ratio is 1.
            rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    // Sizes are measured without font metrics: a half-width character is half the font size wide,
    // any other a full font size; a line is one font size high; rich-text tags take no room.
    public class Text : Graphic
    {
        static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");
        string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
        public string text { get => m_Text; set => m_Text = value ?? ""; }

        string[] Lines() => s_Tags.Replace(m_Text, "").Split('\n');

        float Width(string line)
        {
            float w = 0;
            foreach (char c in line) w += c < 0x2000 || (c >= 0xFF61 && c <= 0xFF9F) ? fontSize * 0.5f : fontSize;
            return w;
        }

        public float preferredWidth
        {
            get { float w = 0; foreach (var l in Lines()) w = Mathf.Max(w, Width(l)); return w; }
        }

        public float preferredHeight
        {
            get
            {
                float wrap = rectTransform.rect.width, lines = 0;
                foreach (var l in Lines()) lines += wrap > 0 ? Mathf.Max(1, Mathf.Ceil(Width(l) / wrap)) : 1;
                return lines * fontSize;
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public ColorBlock colors = new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
            colorMultiplier = 1f
        };

        // A scene or prefab button's target graphic is its own Image; a placeholder answers with one.
        public Image image
        {
            get
            {
                if (targetGraphic == null && gameObject.IsPlaceholder) targetGraphic = GetComponent<Image>();
                return targetGraphic as Image;
            }
            set => targetGraphic = value;
        }

        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                // The text is stored as given. Unity's InputField also removes null characters,
                // strips line breaks on a single-line field, and applies its character limit and
                // validation before storing.
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp01(value);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    // Positions are worked out from the content's and the view's rects along y: 1 shows the content's top,
    // 0 its bottom. A drag moves the content and keeps it within the view.
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        RectTransform m_Content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true;

        // A scene or prefab scroll view's content is its Viewport/Content child; a placeholder makes one.
        public RectTransform content
        {
            get
            {
                if (m_Content == null && gameObject.IsPlaceholder) m_Content = transform.Find("Viewport/Content") as RectTransform;
                return m_Content;
            }
            set => m_Content = value;
        }

        RectTransform View => viewport != null ? viewport : (RectTransform)transform;

        public float verticalNormalizedPosition
        {
            get
            {
                var c = content;
                float h = c.rect.height, v = View.rect.height;
                float min = c.anchorMin.y * v + c.anchoredPosition.y - c.pivot.y * h;
                if (h <= v) return min < 0 ? 1 : 0;
                return -min / (h - v);
            }
            set
            {
                var c = content;
                float h = c.rect.height, v = View.rect.height;
                c.anchoredPosition = new Vector2(c.anchoredPosition.x, -value * (h - v) - c.anchorMin.y * v + c.pivot.y * h);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            var c = content;
            c.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
            // Unity's default Elastic movement lets the content overshoot and springs it back over
            // later frames, and it raises onValueChanged. Here the vertical position is clamped at
            // once, the horizontal one is never clamped, and no event fires.
            if (vertical) verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition);
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public bool childControlWidth = true, childControlHeight = true, childForceExpandWidth = true, childForceExpandHeight = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}

namespace Stubs
{
    // A player's finger: Click is a tap (enter, down, up, click, exit), Drag a press, move by delta and release.
    // Each event goes to the first object from the one touched upward that handles it, as Unity's input module
    // does. Nothing reaches an object that is inactive, under a CanvasGroup that blocks raycasts, or while no
    // EventSystem is enabled.
    public static class UIInput
    {
        public static void Click(GameObject go)
        {
            if (!Reachable(go)) return;
            Release(go, Press(go));
        }

        public static void Drag(GameObject go, Vector2 delta)
        {
            if (!Reachable(go)) return;
            var e = Press(go);
            e.pointerDrag = Target<IDragHandler>(go);
            e.position += delta;
            e.delta = delta;
            // A drag starts here for any delta, even zero. Unity's input module starts one only
            // after the pointer moves past EventSystem's pixel drag threshold, 10 pixels by
            // default, so a small delta that drags here would be a tap in Unity.
            if (e.pointerDrag != null)
            {
                if (e.pointerPress != e.pointerDrag)
                {
                    Send<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                    e.eligibleForClick = false;
                    e.pointerPress = null;
                }
                e.dragging = true;
                Send<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
                Send<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
            }
            Release(go, e);
        }

        static bool Reachable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || EventSystem.current == null) return false;
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        static PointerEventData Press(GameObject go)
        {
            var e = new PointerEventData(EventSystem.current) { position = go.transform.position, eligibleForClick = true, clickCount = 1 };
            e.pressPosition = e.position;
            e.pointerEnter = go;
            for (var t = go.transform; t != null; t = t.parent) Send<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(e));
            e.pointerPress = Target<IPointerDownHandler>(go) ?? Target<IPointerClickHandler>(go);
            Send<IPointerDownHandler>(e.pointerPress, h => h.OnPointerDown(e));
            return e;
        }

        static void Release(GameObject go, PointerEventData e)
        {
            Send<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
            var click = Target<IPointerClickHandler>(go);
            if (click != null && click == e.pointerPress && e.eligibleForClick) Send<IPointerClickHandler>(click, h => h.OnPointerClick(e));
            if (e.dragging) Send<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
            for (var t = go.transform; t != null; t = t.parent) Send<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(e));
        }

        static bool Handles<T>(Component c) => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);

        static GameObject Target<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var c in t.GetComponents<Component>())
                    if (Handles<T>(c)) return t.gameObject;
            return null;
        }

        static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (var c in go.GetComponents<Component>())
                if (c != null && Handles<T>(c)) call((T)(object)c);
        }
    }
}
