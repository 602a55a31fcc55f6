/*
 * Bag slot that is locked when its index is at or beyond Inventory.maxSlots; locked slots are
 * drawn gray and ignore drops.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventorySlot : Slot
{
    public bool IsLocked { get { return Index >= Inventory.Instance.maxSlots; } }
    private Image myImage;

    public override void Initialize(int index, RectTransform parent)
    {
        base.Initialize(index, parent);
        myImage = GetComponent<Image>();

        UpdateSlot();
    }

    public override void OnDrop(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!IsLocked)
        {
            base.OnDrop(eventData);
            // Runs after base.OnDrop and tags this slot's item as bag content.
            this.ItemData.Container = SlotContainer.Inventory;
        }
    }

    public void UpdateSlot()
    {
        myImage.color = IsLocked ? Color.gray : Color.white;
    }
}
