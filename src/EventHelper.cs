/*
 * Lets code attach a callback to a button for any EventSystems event type by adding an
 * EventTrigger with one entry, and returns that entry.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class EventHelper
{
    public static EventTrigger.Entry ListenToEvent(Button button, EventTriggerType eventType, UnityEngine.Events.UnityAction<BaseEventData> callback)
    {
        // Each call adds another EventTrigger component, even when the button already has one.
        var trigger = button.gameObject.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(callback);
        trigger.triggers.Add(entry);

        return entry;
    }
}
