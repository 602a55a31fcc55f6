/*
 * Runs the base drop handling, then marks the slot's current item as quick-access.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class QuickAccessSlot : Slot
{
    public override void OnDrop(PointerEventData eventData)
    {
        base.OnDrop(eventData);

        ItemData.Container = SlotContainer.QuickAccess;
    }
}
