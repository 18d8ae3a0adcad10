// Engine stand-in: UnityEngine.EventSystems (handler interfaces, event data, ExecuteEvents, EventTrigger, and an EventSystem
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
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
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
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    internal static class ExecuteEvents
    {
        internal delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        static PointerEventData P(BaseEventData d) => (PointerEventData)d;
        internal static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, d) => h.OnPointerEnter(P(d));
        internal static EventFunction<IPointerExitHandler> pointerExitHandler => (h, d) => h.OnPointerExit(P(d));
        internal static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown(P(d));
        internal static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp(P(d));
        internal static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick(P(d));
        internal static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag => (h, d) => h.OnInitializePotentialDrag(P(d));
        internal static EventFunction<IBeginDragHandler> beginDragHandler => (h, d) => h.OnBeginDrag(P(d));
        internal static EventFunction<IDragHandler> dragHandler => (h, d) => h.OnDrag(P(d));
        internal static EventFunction<IEndDragHandler> endDragHandler => (h, d) => h.OnEndDrag(P(d));

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var l = new List<T>();
            if (go == null || !go.activeInHierarchy) return l;
            foreach (Component c in go.components)
                if (c is T t && (!(c is Behaviour b) || b.isActiveAndEnabled)) l.Add(t);
            return l;
        }
        static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;
        internal static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> hs = Handlers<T>(target);
            foreach (T h in hs) Engine.Guard(() => functor(h, eventData));
            return hs.Count > 0;
        }
        internal static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parentField)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
        internal static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject h = GetEventHandler<T>(root);
            if (h != null) Execute(h, eventData, callbackFunction);
            return h;
        }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> delegates;
        public List<Entry> triggers { get => delegates ??= new List<Entry>(); set => delegates = value; }

        void Run(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in triggers.ToArray()) if (e.eventID == id) e.callback?.Invoke(data);
        }
        public virtual void OnPointerEnter(PointerEventData eventData) => Run(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Run(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Run(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Run(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Run(EventTriggerType.PointerClick, eventData);
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => Run(EventTriggerType.InitializePotentialDrag, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Run(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Run(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Run(EventTriggerType.EndDrag, eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem instance;
        public static EventSystem current
        {
            get
            {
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
            for (Transform t = target ? target.transform : null; t != null; t = t.parentField)
                if (t.gameObject.activeInHierarchy) raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
        }

        static List<GameObject> Chain(GameObject go)
        {
            var l = new List<GameObject>();
            for (Transform t = go ? go.transform : null; t != null; t = t.parentField) l.Add(t.gameObject);
            return l;
        }

        internal static void Down(GameObject go, Vector2 pos)
        {
            target = go;
            data = new PointerEventData(current) { position = pos, eligibleForClick = true, pointerEnter = go };
            foreach (GameObject g in Chain(go)) ExecuteEvents.Execute(g, data, ExecuteEvents.pointerEnterHandler);
            GameObject press = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.pointerPress = press;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
        }

        internal static void Move(Vector2 delta)
        {
            if (data == null) return;
            data.position += delta;
            data.delta = delta;
            if (!data.dragging && data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
                data.eligibleForClick = false;
            }
            if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }

        internal static void Up()
        {
            if (data == null) return;
            data.delta = Vector2.zero;
            GameObject go = target;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (data.eligibleForClick && data.pointerPress == click && click != null)
                ExecuteEvents.Execute(click, data, ExecuteEvents.pointerClickHandler);
            if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            foreach (GameObject g in Chain(go)) ExecuteEvents.Execute(g, data, ExecuteEvents.pointerExitHandler);
            data.pointerPress = data.pointerDrag = data.pointerEnter = null;
            data.dragging = false;
            data = null;
        }

        internal static void Clear() { target = null; data = null; instance = null; }
    }
}
