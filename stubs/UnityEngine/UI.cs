// Stands in for Unity's UI (UnityEngine.UI), its event triggers (UnityEngine.EventSystems) and UnityEvent (UnityEngine.Events):
// state holders, except that events call their listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        readonly List<Delegate> _calls = new List<Delegate>();

        internal void Add(Delegate call) { _calls.Add(call); }
        internal void Remove(Delegate call) { _calls.RemoveAll(c => c.Equals(call)); }

        // Unity calls the listeners present when Invoke starts, skipping those whose target object was destroyed.
        internal IEnumerable<Delegate> Calls()
        {
            foreach (Delegate call in _calls.ToArray())
                if (call != null && !(call.Target is Object o && o == null)) yield return call;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (Delegate call in Calls()) ((UnityAction)call)(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (Delegate call in Calls()) ((UnityAction<T0>)call)(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public enum EventTriggerType { PointerEnter = 0, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; } = new List<Entry>();

        // Host hook (not Unity API): the event system delivers an event of this type, as a touch would.
        public void Fire(EventTriggerType type)
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            var data = new BaseEventData();
            for (int i = 0; i < triggers.Count; i++)
                if (triggers[i].eventID == type && triggers[i].callback != null) triggers[i].callback.Invoke(data);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public virtual void SetNativeSize() { }

        // A Graphic requires a RectTransform: adding one turns the object's Transform into a RectTransform.
        void Awake() { if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>(); }
    }

    public class Image : Graphic
    {
        public enum Type { Tiled = 2 }

        public Sprite sprite { get; set; }
        public Type type { get; set; }

        // The sprite's size in pixels, at the canvas's default 100 pixels per unit.
        public override void SetNativeSize()
        {
            if (sprite == null || !(transform is RectTransform rt)) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(sprite.bounds.size.x * 100f, sprite.bounds.size.y * 100f);
        }
    }

    public enum HorizontalWrapMode { Wrap = 0 }

    public class Text : Graphic
    {
        string _text = "";

        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        /// <summary>
        /// No pointer input reaches the button, so listeners run only when code calls
        /// onClick.Invoke, and interactable is never consulted, whereas Unity's Button invokes
        /// onClick on a click only while it is interactable and active.
        /// </summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Scrollbar : Selectable
    {
        float _size = 0.2f;
        public float size { get { return _size; } set { _size = Mathf.Clamp(value, 0f, 1f); } }
    }

    public class Dropdown : Selectable
    {
        public int value { get; set; }
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// The positions are only stored values that never move any content or clamp, unlike
        /// Unity's ScrollRect, where setting them scrolls the content.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
        public float elasticity { get; set; } = 0.1f;
        public Scrollbar verticalScrollbar { get; set; }
    }
}
