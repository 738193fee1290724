// Stand-in for Unity's UI system (UnityEngine.UI), its events (UnityEngine.Events) and pointer interfaces
// (UnityEngine.EventSystems): components keep the values the game sets; layout calls do nothing; a Button's onClick
// is invoked by the host's click command.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy(Func<object, object> map);

        /// <summary>A listener on an object of the copied hierarchy calls the copy, as Unity remaps an inspector's call.</summary>
        protected static List<T> Rebind<T>(List<T> listeners, Func<object, object> map) where T : Delegate
            => listeners.Select(a => a.Target == null || map(a.Target) == a.Target ? a : (T)Delegate.CreateDelegate(typeof(T), map(a.Target), a.Method)).ToList();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
        internal override UnityEventBase Copy(Func<object, object> map) { var e = (UnityEvent)MemberwiseClone(); e.listeners = Rebind(listeners, map); return e; }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg); }
        internal override UnityEventBase Copy(Func<object, object> map) { var e = (UnityEvent<T0>)MemberwiseClone(); e.listeners = Rebind(listeners, map); return e; }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { }
    public interface IEndDragHandler : IEventSystemHandler { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        /// <summary>
        /// Read-only here and made once per graphic, unlike Unity, where material can be set.
        /// </summary>
        public virtual Material material { get; } = new Material((Shader)null);
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
        public int fontSize { get; set; } = 14;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        float _fill = 1;
        public float fillAmount { get { return _fill; } set { _fill = Mathf.Clamp01(value); } }
        /// <summary>
        /// Does nothing, unlike Unity, which resizes the RectTransform to the sprite's size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool _isOn;
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();
        public bool isOn
        {
            get { return _isOn; }
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float _value;
        /// <summary>
        /// Always 0 and read-only here, unlike Unity, where it can be set.
        /// </summary>
        public float minValue { get; }
        public float maxValue { get; set; } = 1;
        /// <summary>
        /// Always false and read-only here, so values are never rounded, unlike Unity, where it can
        /// be set.
        /// </summary>
        public bool wholeNumbers { get; }
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (_value == v) return;
                _value = v; onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }
        int _value;
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();
        public int value { get { return _value; } set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); } }
    }

    public class ScrollRect : Behaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();
        public void StopMovement() => velocity = Vector2.zero;
    }

    public abstract class LayoutGroup : Behaviour
    {
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Always 0 and read-only here, unlike Unity, where it can be set.
        /// </summary>
        public float spacing { get; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class ContentSizeFitter : Behaviour
    {
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// Always rounds both coordinates and ignores the transform and canvas. Unity returns the
        /// point unchanged unless the canvas is pixel perfect.
        /// </summary>
        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas)
            => new Vector2(Mathf.Round(point.x), Mathf.Round(point.y));
    }
}
