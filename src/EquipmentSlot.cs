/*
 * When an item is dropped on an equipment slot, the base Slot drop handling runs first. The item
 * is then marked as held in the Equipment container and applied to the local PlayerController:
 * Equip items are equipped by name, Use and Crafting items change nothing, and every other kind is
 * worn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EquipmentSlot : Slot
{
    public override void OnDrop(PointerEventData eventData)
    {
        base.OnDrop(eventData);

        ItemData.Container = SlotContainer.Equipment;
        Equip(ItemData);
    }

    /// <summary>
    /// Applies the item to the player, the counterpart of ItemData.OnBeginDrag's removal.
    /// </summary>
    public void Equip(ItemData itemData)
    {
        switch (itemData.Item.type)
        {
            case ItemType.Equip:
                PlayerController.Instance.Equip(itemData.Item.name);
                break;
            case ItemType.Use:
            case ItemType.Crafting:
                break;
            default:
                // Each worn kind passes its enum number, from Helmet (3) through Boots (6).
                PlayerController.Instance.Wear(itemData.Item.name, (int)itemData.Item.type);
                break;
        }
    }
}
