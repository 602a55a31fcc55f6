// Stand-in for Unity's UnityEngine.EventSystems: handler interfaces, event data, ExecuteEvents, EventTrigger, EventSystem.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems;

public interface IEventSystemHandler { }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

public class BaseEventData {
    /// <summary>
    /// The event system argument is dropped, while Unity's BaseEventData keeps it, for example to
    /// answer selectedObject.
    /// </summary>
    public BaseEventData(EventSystem eventSystem) { }
}

public class PointerEventData : BaseEventData {
    public enum InputButton { Left = 0, Right = 1, Middle = 2 }

    public GameObject pointerEnter, pointerPress, pointerDrag;
    public Vector2 position, pressPosition;
    public InputButton button;
    public int clickCount;
    public bool dragging;

    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
}

public static class ExecuteEvents {
    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

    public static EventFunction<IPointerClickHandler> pointerClickHandler => (handler, data) => handler.OnPointerClick(ValidateEventData(data));
    public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (handler, data) => handler.OnPointerEnter(ValidateEventData(data));
    public static EventFunction<IPointerExitHandler> pointerExitHandler => (handler, data) => handler.OnPointerExit(ValidateEventData(data));
    public static EventFunction<IBeginDragHandler> beginDragHandler => (handler, data) => handler.OnBeginDrag(ValidateEventData(data));
    public static EventFunction<IDragHandler> dragHandler => (handler, data) => handler.OnDrag(ValidateEventData(data));
    public static EventFunction<IEndDragHandler> endDragHandler => (handler, data) => handler.OnEndDrag(ValidateEventData(data));
    public static EventFunction<IDropHandler> dropHandler => (handler, data) => handler.OnDrop(ValidateEventData(data));

    static PointerEventData ValidateEventData(BaseEventData data) => data as PointerEventData ?? throw new ArgumentException(
        "Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting PointerEventData");

    public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
        List<T> handlers = GetHandlers<T>(target);
        // A handler that throws stops the rest here and the exception reaches the caller, whereas
        // Unity's ExecuteEvents logs it and goes on to the next handler.
        foreach (T handler in handlers) functor(handler, eventData);
        return handlers.Count > 0;
    }

    public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler {
        for (Transform t = root == null ? null : root.transform; t != null; t = t.parent) {
            if (GetHandlers<T>(t.gameObject).Count > 0) return t.gameObject;
        }
        return null;
    }

    static List<T> GetHandlers<T>(GameObject target) where T : IEventSystemHandler {
        List<T> handlers = new();
        if (target == null || !target.activeInHierarchy) return handlers;
        foreach (Component component in target.GetComponents<Component>()) {
            if (component is T handler && !(component is Behaviour behaviour && !behaviour.enabled)) handlers.Add(handler);
        }
        return handlers;
    }
}

public enum EventTriggerType {
    PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll,
    UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag,
    Submit, Cancel
}

public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
    IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler {
    [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

    [Serializable]
    public class Entry {
        public EventTriggerType eventID = EventTriggerType.PointerClick;
        public TriggerEvent callback = new();
    }

    List<Entry> m_Delegates;

    public List<Entry> triggers { get => m_Delegates ??= new List<Entry>(); set => m_Delegates = value; }

    void Execute(EventTriggerType id, BaseEventData eventData) {
        foreach (Entry entry in triggers.ToArray()) {
            if (entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
        }
    }

    public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
    public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
    public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
    public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
    public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
    public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
    public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
    public virtual void OnDrop(PointerEventData eventData) => Execute(EventTriggerType.Drop, eventData);
}

// current: the first enabled one, else a hidden instance so scripts can always ask it.
public class EventSystem : MonoBehaviour {
    static readonly List<EventSystem> s_EventSystems = new();
    static EventSystem s_Hidden;

    // Stand-in only: set by the host.
    public GameObject hoveredGameObject;

    public static EventSystem current {
        get {
            s_EventSystems.RemoveAll(system => system == null);
            // Unity's EventSystem.current is null while no event system is enabled; here it never
            // is, since the hidden instance fills in.
            return s_EventSystems.Count > 0 ? s_EventSystems[0] : s_Hidden ??= new EventSystem();
        }
    }

    /// <summary>
    /// Always null here, while Unity returns the object currently selected.
    /// </summary>
    public GameObject currentSelectedGameObject => null;

    /// <summary>
    /// The pointerId is ignored and no raycast is made: the answer rests only on hoveredGameObject,
    /// where Unity asks the input module about that pointer.
    /// </summary>
    public bool IsPointerOverGameObject(int pointerId) => hoveredGameObject != null && hoveredGameObject.activeInHierarchy;

    protected virtual void OnEnable() => s_EventSystems.Add(this);
    protected virtual void OnDisable() => s_EventSystems.Remove(this);
}
