/*
 * Base for inventory UI slots that accept dragged items; Initialize must run first so the slot has
 * its RectTransform and index. A drop puts the dragged item into an empty slot, merges same-named
 * stackables up to the stack limit, or swaps the two items between slots, then saves the local
 * inventory.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class Slot : MonoBehaviour, IDropHandler
{
    public ItemData ItemData { get; set; }

    public RectTransform RectTransform { get; private set; }

    public int Index { get; private set; }

    public bool IsEmpty { get { return ItemData == null; } }

    public virtual void Initialize(int index, RectTransform parent)
    {
        RectTransform = transform as RectTransform;
        RectTransform.SetParent(parent, false);
        Index = index;
    }

    public virtual void OnDrop(PointerEventData eventData)
    {
        ItemData itemData = eventData.pointerDrag.GetComponent<ItemData>();

        itemData.HasBeenDropped = true;

        if (IsEmpty)
        {
            itemData.RectTransform.SetParent(RectTransform);
            itemData.RectTransform.position = RectTransform.position;
            itemData.Slot = this;
            ItemData = itemData;
        }
        else if (itemData.Item.IsStackable && itemData.Item.name == ItemData.Item.name)
        {
            // Room left in this stack, e.g. maxStack 20 holding 15 leaves 5.
            int amountForMerge = ItemData.Item.maxStack - ItemData.Item.value;

            // If the dragged amount exceeds the room, this stack is filled and the remainder
            // returns to its original slot; otherwise this stack absorbs it all and the dragged
            // object is destroyed.
            if (itemData.Item.value > amountForMerge)
            {
                ItemData.Item.value += amountForMerge;
                itemData.Item.value -= amountForMerge;

                ItemData.UpdateItemCountText();
                itemData.UpdateItemCountText();
                itemData.RectTransform.SetParent(itemData.Slot.RectTransform);
                itemData.RectTransform.position = itemData.Slot.RectTransform.position;
                itemData.Slot.ItemData = itemData;
            }
            else
            {
                ItemData.Item.value += itemData.Item.value;
                ItemData.UpdateItemCountText();
                itemData.Destroy();
            }
        }
        else
        {
            // Swap: the dragged item moves here, this slot's item moves to the dragged item's old
            // slot, and both slot references are exchanged.
            itemData.RectTransform.SetParent(RectTransform);
            itemData.RectTransform.position = RectTransform.position;
            ItemData.RectTransform.SetParent(itemData.Slot.RectTransform);
            ItemData.RectTransform.position = itemData.Slot.RectTransform.position;
            Slot slot = itemData.Slot;
            itemData.Slot = this;
            ItemData.Slot = slot;
            slot.ItemData = this.ItemData;
            ItemData = itemData;
        }

        Inventory.Instance.SaveLocalInventoryItems();
    }
}
