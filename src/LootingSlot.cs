/*
 * After the base Slot drop handling runs, tags the slot's ItemData with the Looting container.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LootingSlot : Slot {

    public override void OnDrop(PointerEventData eventData) {
        base.OnDrop(eventData);
        ItemData.Container = SlotContainer.Looting;
    }
}
