// Engine stand-in: UnityEngine.EventSystems (handler interfaces, event data, EventTrigger, and an EventSystem
// whose pointer is the host's: the object the host taps or drags is what is under the pointer); no Unity code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

    // It takes drags too, as in Unity (no entries for them here): a drag that starts on it goes to nothing else and ends in no click.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> delegates;
        public List<Entry> triggers { get => delegates ??= new List<Entry>(); set => delegates = value; }

        void Run(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in triggers.ToArray()) if (e.eventID == id) e.callback?.Invoke(data);
        }
        public virtual void OnPointerDown(PointerEventData eventData) => Run(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Run(EventTriggerType.PointerUp, eventData);
        /// <summary>
        /// This empty body ignores the drag, unlike Unity's EventTrigger, which runs its Drag
        /// entries here. It still claims drags, so a drag that starts on the trigger reaches no
        /// other handler.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem instance;
        public static EventSystem current
        {
            get
            {
                // With no event system set, this stub makes one on first read, unlike Unity, where
                // current is null until an EventSystem is enabled.
                if (!instance) instance = new GameObject("EventSystem").AddComponent<EventSystem>();
                return instance;
            }
            set => instance = value;
        }

        // The host's pointer: the object under it, and the event data of the gesture in progress.
        internal static GameObject target;
        static PointerEventData data;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // No raycasters run in this stub: the results are the host's target and then each of
            // its parents that is active in the hierarchy, nearest first, unlike Unity, which
            // returns what its raycasters hit.
            for (Transform t = target ? target.transform : null; t != null; t = t.parentField)
                if (t.gameObject.activeInHierarchy) raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
        }

        static List<GameObject> Chain(GameObject go)
        {
            var l = new List<GameObject>();
            for (Transform t = go ? go.transform : null; t != null; t = t.parentField) l.Add(t.gameObject);
            return l;
        }

        // The enabled components on go (if active) that take events of type T; Send calls each of them.
        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var l = new List<T>();
            if (go == null || !go.activeInHierarchy) return l;
            foreach (Component c in go.components)
                if (c is T t && (!(c is Behaviour b) || b.isActiveAndEnabled)) l.Add(t);
            return l;
        }
        static void Send<T>(GameObject go, Action<T> call) where T : IEventSystemHandler { foreach (T h in Handlers<T>(go)) Engine.Guard(() => call(h)); }
        // The nearest of go and its parents that takes events of type T.
        static GameObject Handler<T>(GameObject go) where T : IEventSystemHandler => Chain(go).Find(g => Handlers<T>(g).Count > 0);

        internal static void Down(GameObject go, Vector2 pos)
        {
            target = go;
            data = new PointerEventData(current) { position = pos, eligibleForClick = true };
            foreach (GameObject g in Chain(go)) Send<IPointerEnterHandler>(g, h => h.OnPointerEnter(data));
            GameObject press = Handler<IPointerDownHandler>(go);
            Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            data.pointerPress = press ?? Handler<IPointerClickHandler>(go);
            data.pointerDrag = Handler<IDragHandler>(go);
        }

        internal static void Move(Vector2 delta)
        {
            if (data == null) return;
            data.position += delta;
            data.delta = delta;
            // A drag begins on the first move of any size, unlike Unity, which waits until the
            // pointer passes the event system's drag threshold.
            if (!data.dragging && data.pointerDrag != null)
            {
                Send<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                data.dragging = true;
                data.eligibleForClick = false;
            }
            if (data.dragging) Send<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
        }

        internal static void Up()
        {
            if (data == null) return;
            data.delta = Vector2.zero;
            GameObject go = target;
            Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            GameObject click = Handler<IPointerClickHandler>(go);
            if (data.eligibleForClick && data.pointerPress == click && click != null)
                Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
            if (data.dragging) Send<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            foreach (GameObject g in Chain(go)) Send<IPointerExitHandler>(g, h => h.OnPointerExit(data));
            data.pointerPress = data.pointerDrag = null;
            data.dragging = false;
            data = null;
        }

        internal static void Clear() { target = null; data = null; instance = null; }
    }
}
