/*
 * Drives one item icon in a slot: it links itself to the slot and to the Item it shows, handles
 * drag, click and hover, and acts on the player through PlayerController. A drag moves the icon
 * out of its slot into the inventory panel, and if HasBeenDropped is still false when the drag
 * ends, OnEndDrag puts it back. Using, dropping or destroying the item clears the slot link and
 * removes the icon, and use and drop also save the inventory.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ItemData : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Initialize sets Slot.ItemData to this, and Destroy and OnBeginDrag clear it again.
    /// </summary>
    public Slot Slot { get; set; }
    public Item Item { get; set; }
    public SlotContainer Container { get; set; }
    /// <summary>
    /// OnEndDrag reads this flag and then resets it to false for the next drag.
    /// </summary>
    public bool HasBeenDropped { get; set; }
    public RectTransform RectTransform { get; private set; }

    private RectTransform attachToRectTransform;
    private Image myImage;
    private Text itemCountText;
    private CanvasGroup myCanvasGroup;
    private Vector2 offsetPosition;

    private static Dictionary<string, int> _cdMap = new Dictionary<string, int>();

    /// <summary>
    /// Must run before any other member is used, since it caches the image, the count text (first
    /// child) and the drag parent.
    /// </summary>
    public void Initialize(Slot slot, Item newItem)
    {
        RectTransform = transform as RectTransform;
        myImage = GetComponent<Image>();
        itemCountText = RectTransform.GetChild(0).GetComponent<Text>();

        Slot = slot;
        Item = newItem;
        Slot.ItemData = this;
        Container = SlotContainer.Inventory;

        attachToRectTransform = Inventory.Instance.inventoryRectTransform;

        UpdateItemCountText();
    }

    /// <summary>
    /// Ammo is handed to Reload and removed only once its count reaches 0. Food raises hunger by
    /// its count and, like any other tag, is removed after one use. The inventory is saved either
    /// way.
    /// </summary>
    public void UseItem()
    {
        print(Item.name + " has been used!");
        bool canDelete = true;
        switch (Item.tag)
        {
            case "Ammo":
                PlayerController.Instance.Reload(this);
                canDelete = Item.value == 0;
                break;
            case "Food":
                PlayerController.Instance.IncreaseHunger(Item.value);
                break;
            default:
                break;
        }
        if (canDelete)
            Destroy();
        Inventory.Instance.SaveLocalInventoryItems();
    }

    public void DropItem()
    {
        // Spawns the world model in front of the player on every client. The buffered RPC also
        // reaches players who join later, and value and armor travel with it to the model's PickupItem.
        Vector3 dropPosition = PlayerController.Instance.myTransform.position + PlayerController.Instance.myTransform.forward * PlayerController.Instance.dropDistance;
        NetworkMaster.Instance.photonView.RPC("InstantiateOwned", PhotonTargets.AllBufferedViaServer, Item.model.name, dropPosition, Quaternion.identity, 0, new object[] { Item.value, Item.armor });
        Destroy();
        Inventory.Instance.SaveLocalInventoryItems();
    }

    /// <summary>
    /// Clears the slot's link first, then queues the icon's GameObject for destruction; Slot must
    /// be set.
    /// </summary>
    public void Destroy()
    {
        Slot.ItemData = null;
        Destroy(gameObject);
    }

    public void UpdateItemCountText()
    {
        // A count of 0, the value of non-stackable items, shows no number.
        itemCountText.text = Item.value == 0 ? string.Empty : Item.value.ToString();
    }

    #region Drag Handlers

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Moving the icon under the inventory panel takes it out of its slot for the drag.
        RectTransform.SetParent(attachToRectTransform, false);

        // Taking an item out of an equipment slot removes it from the player: equip items clear
        // the held item, wearables clear the part given by their type's number, and use or
        // crafting items change nothing.
        if (Container == SlotContainer.Equipment)
        {
            switch (Item.type)
            {
                case ItemType.Equip:
                    PlayerController.Instance.Equip(string.Empty);
                    break;
                case ItemType.Use:
                case ItemType.Crafting:
                    
                    break;
                default:
                    PlayerController.Instance.Wear(string.Empty, (int)Item.type);
                    break;
            }
        }
        Slot.ItemData = null;
        // With raycasts off the pointer hits what lies under the icon, so the slot beneath can
        // receive the drop.
        myImage.raycastTarget = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        print("DRAG!!");
        RectTransform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        print("ENDDRAG");
        // If nothing set HasBeenDropped, the icon returns to its original slot, and to the player
        // if that slot is an equipment slot. The flag is reset for the next drag.
        if (!HasBeenDropped)
        {
            Slot.ItemData = this;
            RectTransform.SetParent(Slot.RectTransform, false);
            RectTransform.position = Slot.RectTransform.position;
            if (Slot is EquipmentSlot)
                ((EquipmentSlot)Slot).Equip(this);
        }
        myImage.raycastTarget = true;
        HasBeenDropped = false;
    }

    #endregion

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks act only on quick-access items, which are equipped, used or worn according to
        // their type.
        if (Container == SlotContainer.QuickAccess)
        {
            switch (Item.type)
            {
                case ItemType.Equip:
                    PlayerController.Instance.Equip(Item.name);
                    break;
                case ItemType.Use:
                    UseItem();
                    break;
                case ItemType.Crafting:
                    break;
                default:
                    PlayerController.Instance.Wear(Item.name, (int)Item.type);
                    break;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover shows hoveredIcon and exit restores normalIcon.
        myImage.sprite = Item.hoveredIcon;

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        myImage.sprite = Item.normalIcon;

    }

    private bool IsOverUIObject()
    {
        return (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) && EventSystem.current.currentSelectedGameObject.tag == "DropPanel");
    }
}
