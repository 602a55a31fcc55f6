/*
 * Builds and runs the player's item UI. On Start it finds its panels under its own RectTransform
 * by child name and creates the bag, equipment and quick-access slots. It also fills four crafting
 * lists from ItemDatabase. Items exist as ItemData icons parented under slots, and the getters
 * read them back in slot order. The local save stores each container in EncryptedPlayerPrefs as
 * groups of three lines (slot index, name, count), which LoadLocalInventoryItems reads back.
 * Crafting ends in AddItem(Item), which stacks, places and saves, and other code reaches this
 * component through the static Instance set in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PlayFab;
using PlayFab.ClientModels;

public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is null until this component's Start has run; InventorySlot and ItemData
    /// read maxSlots and the inventory panel through it.
    /// </summary>
    public static Inventory Instance { get; private set; }
    public RectTransform RectTransform { get; private set; }

    public int hammerID;

    /// <summary>
    /// Prefabs cloned by Start and AddLootingItems; each must carry the matching slot component,
    /// which is fetched with GetComponent right after cloning.
    /// </summary>
    public GameObject inventorySlot;
    public GameObject equipmentSlot;
    public GameObject quickAccessSlot;
    public GameObject lootingSlot;

    /// <summary>
    /// Item icon prefab: AddItem expects an Image and an ItemData on it, and ItemData expects a
    /// Text as its first child.
    /// </summary>
    public GameObject inventoryItem;
    /// <summary>
    /// Start expects this prefab to have IconImage, Requirements and CraftButton children; the
    /// requirement prefab below needs an Image whose first child holds a Text.
    /// </summary>
    public GameObject craftingItem;
    public GameObject craftingRequirement;

    GameObject craftingToolsScrollView;
    GameObject craftingClothesScrollView;
    GameObject craftingWeaponsScrollView;
    GameObject craftingBuildingScrollView;

    GameObject craftingCanvas;
    GameObject lootingCanvas;

    RectTransform craftingToolsContent;
    RectTransform craftingClothesContent;
    RectTransform craftingWeaponsContent;
    RectTransform craftingBuildingContent;
    /// <summary>
    /// Parent of the bag slots; ItemData also reparents dragged icons here.
    /// </summary>
    internal RectTransform inventoryRectTransform;
    RectTransform equipmentRectTransform;
    RectTransform quickAccessRectTransform;
    RectTransform lootingRectTransform;

    /// <summary>
    /// Start creates allSlots bag slots, but only the first maxSlots are usable because slots at or
    /// above maxSlots report IsLocked. With 24 and 12, slots 12 to 23 are locked.
    /// </summary>
    public int allSlots = 24;
    public int maxSlots = 12;
    public int equipementSlots = 7;
    public int quickAccessSlots = 6;

    public List<InventorySlot> InventorySlots { get; private set; }
    public List<EquipmentSlot> EquipmentSlots { get; private set; }
    public List<QuickAccessSlot> QuickAccessSlots { get; private set; }
    public List<LootingSlot> LootingSlots { get; private set; }
    /// <summary>
    /// Holds the database's own Item objects, not clones, one per craftable entry.
    /// </summary>
    public List<Item> CraftingItems { get; private set; }

    public bool IsOpen { get; private set; }

    void Start()
    {
        Instance = this;

        RectTransform = transform as RectTransform;

        // Panels are found by child name and fixed child positions, so renaming or reordering the
        // scene hierarchy breaks these lookups.
        craftingCanvas = RectTransform.FindChild("CraftingText").gameObject;
        lootingCanvas = RectTransform.transform.FindChild("LootingText").gameObject;

        // Each slot grid is the first child of its labelled panel; the looting grid sits four
        // levels down in the LootingText panel.
        inventoryRectTransform = RectTransform.FindChild("InventoryText").GetChild(0) as RectTransform;
        equipmentRectTransform = RectTransform.FindChild("EquipmentText").GetChild(0) as RectTransform;
        quickAccessRectTransform = RectTransform.FindChild("QuickAccessText").GetChild(0) as RectTransform;
        lootingRectTransform = lootingCanvas.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0) as RectTransform;

        Transform craftingTransform = craftingCanvas.transform.GetChild(0);

        craftingToolsScrollView = craftingTransform.FindChild("ToolsButton").FindChild("ToolsScrollView").gameObject;
        craftingClothesScrollView = craftingTransform.FindChild("ClothesButton").FindChild("ClothesScrollView").gameObject;
        craftingWeaponsScrollView = craftingTransform.FindChild("WeaponsButton").FindChild("WeaponsScrollView").gameObject;
        craftingBuildingScrollView = craftingTransform.FindChild("BuildingButton").FindChild("BuildingScrollView").gameObject;

        // Each crafting list's content is two levels under its scroll view.
        craftingToolsContent = craftingToolsScrollView.transform.GetChild(0).GetChild(0) as RectTransform;
        craftingClothesContent = craftingClothesScrollView.transform.GetChild(0).GetChild(0) as RectTransform;
        craftingWeaponsContent = craftingWeaponsScrollView.transform.GetChild(0).GetChild(0) as RectTransform;
        craftingBuildingContent = craftingBuildingScrollView.transform.GetChild(0).GetChild(0) as RectTransform;

        InventorySlots = new List<InventorySlot>();
        EquipmentSlots = new List<EquipmentSlot>();
        QuickAccessSlots = new List<QuickAccessSlot>();
        LootingSlots = new List<LootingSlot>();
        CraftingItems = new List<Item>();

        // Slot index i is handed to each slot, and saved data and AddItem(item, index, container)
        // address slots by this index.
        for (int i = 0; i < allSlots; i++)
        {
            InventorySlot newSlot = Instantiate(inventorySlot).GetComponent<InventorySlot>();
            newSlot.Initialize(i, inventoryRectTransform);
            InventorySlots.Add(newSlot);
        }

        for (int i = 0; i < equipementSlots; i++)
        {
            EquipmentSlot newSlot = Instantiate(equipmentSlot).GetComponent<EquipmentSlot>();
            newSlot.Initialize(i, equipmentRectTransform);
            EquipmentSlots.Add(newSlot);
        }

        for (int i = 0; i < quickAccessSlots; i++)
        {
            QuickAccessSlot newSlot = Instantiate(quickAccessSlot).GetComponent<QuickAccessSlot>();
            newSlot.Initialize(i, quickAccessRectTransform);
            QuickAccessSlots.Add(newSlot);
        }

        // ItemDatabase sets Instance in its Awake, which Unity runs before Start for objects in
        // the loaded scene, so the table can be read here.
        for (int i = 0; i < ItemDatabase.Instance.database.Length; i++)
        {
            Item item = ItemDatabase.Instance.database[i];

            // Only items with a crafting type get an entry, and the item's recipe list becomes a
            // row of requirement icons.
            if(item.craftingType != CraftingType.None)
            {
                RectTransform craftingContent = null;
                switch (item.craftingType)
                {
                    case CraftingType.Tool:
                        craftingContent = craftingToolsContent;
                        break;
                    case CraftingType.Cloth:
                        craftingContent = craftingClothesContent;
                        break;
                    case CraftingType.Weapon:
                        craftingContent = craftingWeaponsContent;
                        break;
                    case CraftingType.Build:
                        craftingContent = craftingBuildingContent;
                        break;
                }

                RectTransform newCraftingItem = Instantiate(craftingItem).transform as RectTransform;
                newCraftingItem.FindChild("IconImage").GetComponent<Image>().sprite = item.normalIcon;
                RectTransform requirements = newCraftingItem.FindChild("Requirements") as RectTransform;
                Button craftButton = newCraftingItem.FindChild("CraftButton").GetComponent<Button>();
                for (int j = 0; j < item.craftingRequirements.Length; j++)
                {
                    CraftingRequirement craftingRequirement = item.craftingRequirements[j];
                    RectTransform newCraftingRequirement = Instantiate(this.craftingRequirement).transform as RectTransform;
                    Image newIconImage = newCraftingRequirement.GetComponent<Image>();
                    newIconImage.sprite = craftingRequirement.icon;
                    // Shows the needed count, e.g. "3x" for an amount of 3.
                    newIconImage.transform.GetChild(0).GetComponent<Text>().text = craftingRequirement.amount + "x";
                    newCraftingRequirement.SetParent(requirements, false);
                }
                // item and craftButton are declared inside the loop body, so each listener
                // captures its own entry's values.
                EventHelper.ListenToEvent(craftButton, EventTriggerType.PointerClick, delegate { OnCraftButtonClicked(craftButton, item); });

                // Passing false keeps the prefab's local layout instead of its world position.
                newCraftingItem.SetParent(craftingContent, false);

                CraftingItems.Add(item);
            }
        }
    }

    public void LoadLocalInventoryItems()
    {
        // A section that fails to parse (bad number, index out of range, or a line count that is
        // not a multiple of three) throws, and the empty catch stops that section there while
        // items already placed stay.
        if (EncryptedPlayerPrefs.HasKey("InventoryItems"))
        {
            try
            {
                // Splitting on both newline characters with RemoveEmptyEntries drops the empty
                // pieces between \r and \n, so the triples line up either way.
                string[] itemsIdsNames = EncryptedPlayerPrefs.GetString("InventoryItems").Split(System.Environment.NewLine.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < itemsIdsNames.Length; i = i + 3)
                {
                    int index = int.Parse(itemsIdsNames[i]);
                    string itemName = itemsIdsNames[i + 1];
                    int itemValue = int.Parse(itemsIdsNames[i + 2]);
                    // An unknown name makes GetItemByName return null; that entry is skipped.
                    Item item = ItemDatabase.Instance.GetItemByName(itemName);
                    if (item == null)
                        continue;
                    // The item is a clone, so setting its count leaves the database entry
                    // unchanged.
                    item.value = itemValue;
                    AddItem(item, index, SlotContainer.Inventory);
                }
            }
            catch { }
        }

        if (EncryptedPlayerPrefs.HasKey("EquipmentItems"))
        {
            try
            {
                // Same format as the bag section, but each item is also applied to the player.
                string[] itemsIdsNames = EncryptedPlayerPrefs.GetString("EquipmentItems").Split(System.Environment.NewLine.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < itemsIdsNames.Length; i = i + 3)
                {
                    int index = int.Parse(itemsIdsNames[i]);
                    string itemName = itemsIdsNames[i + 1];
                    int itemValue = int.Parse(itemsIdsNames[i + 2]);
                    Item item = ItemDatabase.Instance.GetItemByName(itemName);
                    if (item == null)
                        continue;
                    item.value = itemValue;
                    AddItem(item, index, SlotContainer.Equipment);
                    // AddItem has just set this slot's ItemData, so Equip receives the new item.
                    EquipmentSlots[index].Equip(EquipmentSlots[index].ItemData);
                }
            }
            catch { }
        }

        if (EncryptedPlayerPrefs.HasKey("QuickAccessItems"))
        {
            try
            {
                string[] quickAccessItemsIdsNames = EncryptedPlayerPrefs.GetString("QuickAccessItems").Split(System.Environment.NewLine.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < quickAccessItemsIdsNames.Length; i = i + 3)
                {
                    int index = int.Parse(quickAccessItemsIdsNames[i]);
                    string itemName = quickAccessItemsIdsNames[i + 1];
                    int itemValue = int.Parse(quickAccessItemsIdsNames[i + 2]);
                    Item item = ItemDatabase.Instance.GetItemByName(itemName);
                    if (item == null)
                        continue;
                    item.value = itemValue;
                    AddItem(item, index, SlotContainer.QuickAccess);
                }
            }
            catch { }
        } 
    }

    /// <summary>
    /// Writes three lines per filled slot, e.g. slot 3 holding 5 Stone writes 3, Stone and 5. An
    /// empty container stores an empty string under its key, replacing earlier data.
    /// </summary>
    public void SaveLocalInventoryItems()
    {
        ItemData[] inventoryItemData = GetInventoryItemData();
        ItemData[] equipmentItemData = GetEquipmentItemData();
        ItemData[] quickAccessItemData = GetQuickAccessItemData();

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (ItemData itemData in inventoryItemData)
        {
            Item item = itemData.Item;
            sb.AppendLine(itemData.Slot.Index.ToString());
            sb.AppendLine(item.name);
            sb.AppendLine(item.value.ToString());
        }
        EncryptedPlayerPrefs.SetString("InventoryItems", sb.ToString());

        sb = new System.Text.StringBuilder();
        foreach (ItemData itemData in equipmentItemData)
        {
            Item item = itemData.Item;
            sb.AppendLine(itemData.Slot.Index.ToString());
            sb.AppendLine(item.name);
            sb.AppendLine(item.value.ToString());
        }
        EncryptedPlayerPrefs.SetString("EquipmentItems", sb.ToString());

        sb = new System.Text.StringBuilder();
        foreach (ItemData itemData in quickAccessItemData)
        {
            Item item = itemData.Item;
            sb.AppendLine(itemData.Slot.Index.ToString());
            sb.AppendLine(item.name);
            sb.AppendLine(item.value.ToString());
        }
        EncryptedPlayerPrefs.SetString("QuickAccessItems", sb.ToString());
    }

    /// <summary>
    /// Removes the three stored keys and destroys every item icon in the three containers; the
    /// slots themselves stay.
    /// </summary>
    public void DeleteLocalInventoryItems()
    {
        if(EncryptedPlayerPrefs.HasKey("InventoryItems"))
        {
            EncryptedPlayerPrefs.DeleteKey("InventoryItems");
        }

        if (EncryptedPlayerPrefs.HasKey("EquipmentItems"))
        {
            EncryptedPlayerPrefs.DeleteKey("EquipmentItems");
        }

        if (EncryptedPlayerPrefs.HasKey("QuickAccessItems"))
        {
            EncryptedPlayerPrefs.DeleteKey("QuickAccessItems");
        }

        ItemData[] inventoryItemData = GetInventoryItemData();
        ItemData[] equipmentItemData = GetEquipmentItemData();
        ItemData[] quickAccessItemData = GetQuickAccessItemData();

        foreach (ItemData itemData in inventoryItemData)
        {
            itemData.Destroy();
        }

        foreach (ItemData itemData in equipmentItemData)
        {
            itemData.Destroy();
        }

        foreach (ItemData itemData in quickAccessItemData)
        {
            itemData.Destroy();
        }
    }

    void LoadInventoryItems()
    {
        GetUserInventoryRequest request = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(request, result =>
        {
            ItemInstance[] serverItems = result.Inventory.ToArray();
            foreach (var item in serverItems)
            {
                Item item2 = new Item();
            }
        },
        error => {
        });
    }

    /// <summary>
    /// Shows or hides every direct child panel except QuickAccessText, so the quick-access bar
    /// stays on screen while the inventory is closed.
    /// </summary>
    void SetActive(bool active)
    {
        foreach (Transform child in RectTransform)
        {
            if (child.name == "QuickAccessText")
                continue;
            child.gameObject.SetActive(active);
        }

        IsOpen = active;
    }

    public void Hide()
    {
        SetActive(false);
    }

    /// <summary>
    /// Hides only one side panel, the crafting panel while looting and the looting panel otherwise,
    /// and leaves IsOpen unchanged.
    /// </summary>
    public void Hide(bool isLooting)
    {
        if (isLooting)
            craftingCanvas.SetActive(false);
        else
            lootingCanvas.SetActive(false);
    }

    /// <summary>
    /// Flips visibility, frees the cursor while open and locks and hides it when closed, then
    /// returns the new state.
    /// </summary>
    public bool Toggle()
    {
        SetActive(!IsOpen);
        if(IsOpen)
        {
            ControlFreak2.CFCursor.lockState = CursorLockMode.None;
            ControlFreak2.CFCursor.visible = true;
        } else
        {
            ControlFreak2.CFCursor.lockState = CursorLockMode.Locked;
            ControlFreak2.CFCursor.visible = false;
        }

        return IsOpen;
    }

    /// <summary>
    /// IsLocked reads maxSlots each time, so calling this after maxSlots changes recolors newly
    /// unlocked or locked slots.
    /// </summary>
    public void UpdateSlots()
    {
        foreach (InventorySlot inventorySlot in InventorySlots)
        {
            inventorySlot.UpdateSlot();
        }
    }

    /// <summary>
    /// Creates an icon for newItem under the given slot of the chosen container; slotIndex must be
    /// valid for that container's list.
    /// </summary>
    public void AddItem(Item newItem, int slotIndex, SlotContainer container)
    {
        Slot slot = null;
        switch (container)
        {
            case SlotContainer.Inventory:
                slot = InventorySlots[slotIndex];
                break;
            case SlotContainer.Equipment:
                slot = EquipmentSlots[slotIndex];
                break;
            case SlotContainer.QuickAccess:
                slot = QuickAccessSlots[slotIndex];
                break;
            case SlotContainer.Looting:
                slot = LootingSlots[slotIndex];
                break;
            default:
                break;
        }

        GameObject itemGO = Instantiate(inventoryItem);
        itemGO.name = newItem.name;
        itemGO.GetComponent<Image>().sprite = newItem.normalIcon;
        itemGO.transform.SetParent(slot.RectTransform, false);

        ItemData itemData = itemGO.GetComponent<ItemData>();
        itemData.Initialize(slot, newItem);
        // Initialize sets Container to Inventory, so this assignment must come after it.
        itemData.Container = container;
    }

    /// <summary>
    /// Tops up same-named stacks in slot order up to maxStack, then places any remainder in the
    /// first empty unlocked bag slot. Example: with maxStack 10, stacks of 7 and 9, adding 5 puts 3
    /// in the first, 1 in the second, and 1 in a new slot.
    /// </summary>
    public void AddItem(Item newItem)
    {
        // Becomes true only when the whole amount fits into existing stacks; otherwise what
        // remains goes to a free slot.
        bool isStackAdded = false;
        if (newItem.IsStackable)
        {
            // The stacking pass walks every bag slot, locked ones included.
            for (int i = 0; i < InventorySlots.Count; i++)
            {
                if (InventorySlots[i].IsEmpty)
                    continue;

                Item itemInSlot = InventorySlots[i].ItemData.Item;
                if (itemInSlot.name == newItem.name)
                {
                    // Free room in this stack, e.g. maxStack 10 and value 7 give 3.
                    int count = itemInSlot.maxStack - itemInSlot.value;
                    if (newItem.value > count)
                    {
                        itemInSlot.value += count;
                        newItem.value -= count;
                        InventorySlots[i].ItemData.UpdateItemCountText();
                    }
                    else
                    {
                        itemInSlot.value += newItem.value;
                        newItem.value = 0;
                        InventorySlots[i].ItemData.UpdateItemCountText();
                        isStackAdded = true;
                        break;
                    }
                }
            }
        }
        if(!isStackAdded)
        {
            // Only the first maxSlots slots are searched; when none is empty the item is not
            // placed, and the save below still runs.
            for (int i = 0; i < maxSlots; i++)
            {
                if (InventorySlots[i].IsEmpty)
                {
                    AddItem(newItem, i, SlotContainer.Inventory);
                    break;
                }
            }
        }
        
        // Saves after every add, so the stored copy follows the bag.
        SaveLocalInventoryItems();
    }

    /// <summary>
    /// Replaces the looting slots with itemsCount empty ones indexed from 0, which AddItem with
    /// SlotContainer.Looting addresses.
    /// </summary>
    public void AddLootingItems(int itemsCount)
    {
        ClearLootingItems();

        for (int i = 0; i < itemsCount; i++)
        {
            LootingSlot newSlot = Instantiate(lootingSlot).GetComponent<LootingSlot>();
            newSlot.Initialize(i, lootingRectTransform);
            LootingSlots.Add(newSlot);
        }
    }

    /// <summary>
    /// The list is emptied at once, while Unity's Destroy removes the old slot objects only at the
    /// end of the frame.
    /// </summary>
    void ClearLootingItems()
    {
        LootingSlots.Clear();
        foreach (Transform child in lootingRectTransform)
        {
            Destroy(child.gameObject);
        }
    }

    public EquipmentSlot GetEquipmentSlot(int index)
    {
        return EquipmentSlots[index];
    }

    /// <summary>
    /// Each getter below walks its slots in index order, skips empty ones and returns an empty
    /// array when nothing is held. The Item variants return the live objects, so changing a
    /// returned value changes the held stack.
    /// </summary>
    public Item[] GetInventoryItems()
    {
        List<Item> items = new List<Item>();
        foreach (InventorySlot slot in InventorySlots)
        {
            if (slot.IsEmpty)
                continue;

            items.Add(slot.ItemData.Item);
        }
        return items.ToArray();
    }

    public ItemData[] GetInventoryItemData()
    {
        List<ItemData> itemData = new List<ItemData>();
        foreach (InventorySlot slot in InventorySlots)
        {
            if (slot.IsEmpty)
                continue;

            itemData.Add(slot.ItemData);
        }
        return itemData.ToArray();
    }

    public Item[] GetEquipmentItems()
    {
        List<Item> items = new List<Item>();
        foreach (EquipmentSlot slot in EquipmentSlots)
        {
            if (slot.IsEmpty)
                continue;

            items.Add(slot.ItemData.Item);
        }
        return items.ToArray();
    }

    public ItemData[] GetEquipmentItemData()
    {
        List<ItemData> itemData = new List<ItemData>();
        foreach (EquipmentSlot slot in EquipmentSlots)
        {
            if (slot.IsEmpty)
                continue;

            itemData.Add(slot.ItemData);
        }
        return itemData.ToArray();
    }

    public Item[] GetQuickAccessItems()
    {
        List<Item> items = new List<Item>();
        foreach (QuickAccessSlot slot in QuickAccessSlots)
        {
            if (slot.IsEmpty)
                continue;

            items.Add(slot.ItemData.Item);
        }
        return items.ToArray();
    }

    public ItemData[] GetQuickAccessItemData()
    {
        List<ItemData> itemData = new List<ItemData>();
        foreach (QuickAccessSlot slot in QuickAccessSlots)
        {
            if (slot.IsEmpty)
                continue;

            itemData.Add(slot.ItemData);
        }
        return itemData.ToArray();
    }

    /// <summary>
    /// Order is bag, then equipment, then quick access.
    /// </summary>
    public Item[] GetAllItems()
    {
        List<Item> allItems = new List<Item>();
        allItems.AddRange(GetInventoryItems());
        allItems.AddRange(GetEquipmentItems());
        allItems.AddRange(GetQuickAccessItems());
        
        return allItems.ToArray();
    }

    /// <summary>
    /// Two lines per item, name then count, without slot positions; e.g. 5 Stone gives Stone and 5.
    /// GetAllItemsFromString reads this back.
    /// </summary>
    public string GetAllItemsToString()
    {
        Item[] items = GetAllItems();
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        foreach (Item item in items)
        {
            sb.AppendLine(item.name);
            sb.AppendLine(item.value.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Reads name/count line pairs into fresh database clones; an odd line count or a non-numeric
    /// count throws.
    /// </summary>
    public Item[] GetAllItemsFromString(string itemsString)
    {
        List<Item> allItems = new List<Item>();
        string[] itemString = itemsString.Split(System.Environment.NewLine.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < itemString.Length; i = i + 2)
        {
            string itemName = itemString[i];
            int itemValue = int.Parse(itemString[i + 1]);
            Item item = ItemDatabase.Instance.GetItemByName(itemName);
            item.value = itemValue;
            allItems.Add(item);
        }

        return allItems.ToArray();
    }

    /// <summary>
    /// Locked slots do not count: with maxSlots 12 the bag is full once slots 0 to 11 are all
    /// taken, whatever the others hold.
    /// </summary>
    public bool IsFull()
    {
        for (int i = 0; i < maxSlots; i++)
        {
            if (InventorySlots[i].IsEmpty)
                return false;
        }
        return true;
    }

    [System.Obsolete("Use IsFull instead")]
    public bool IsFullV2()
    {
        for (int i = 0; i < allSlots; i++)
        {
            if (InventorySlots[i].IsLocked)
                return true;

            if (InventorySlots[i].IsEmpty)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Each category button shows its own scroll view and hides the other three.
    /// </summary>
    public void OnToolsButtonClicked()
    {
        craftingToolsScrollView.SetActive(true);
        craftingClothesScrollView.SetActive(false);
        craftingWeaponsScrollView.SetActive(false);
        craftingBuildingScrollView.SetActive(false);
    }

    public void OnClothesButtonClicked()
    {
        craftingToolsScrollView.SetActive(false);
        craftingClothesScrollView.SetActive(true);
        craftingWeaponsScrollView.SetActive(false);
        craftingBuildingScrollView.SetActive(false);
    }

    public void OnWeaponsButtonClicked()
    {
        craftingToolsScrollView.SetActive(false);
        craftingClothesScrollView.SetActive(false);
        craftingWeaponsScrollView.SetActive(true);
        craftingBuildingScrollView.SetActive(false);
    }

    public void OnBuildingButtonClicked()
    {
        craftingToolsScrollView.SetActive(false);
        craftingClothesScrollView.SetActive(false);
        craftingWeaponsScrollView.SetActive(false);
        craftingBuildingScrollView.SetActive(true);
    }

    /// <summary>
    /// Consumes each requirement from bag stacks in slot order, then adds a copy of the recipe
    /// item. A full bag refuses.
    /// </summary>
    public void OnCraftButtonClicked(Button sender, Item craftingItem)
    {
        // Fullness is checked first, so nothing is consumed when the bag is full.
        if (IsFull())
        {
            print("Inventory is full!");
        }
        else if(HasAllCraftingRequirements(craftingItem))
        {
            // takenAmounts counts the units already taken for each requirement.
            int[] takenAmounts = new int[craftingItem.craftingRequirements.Length];
            for (int i = 0; i < craftingItem.craftingRequirements.Length; i++)
            {
                CraftingRequirement craftingRequirement = craftingItem.craftingRequirements[i];
                for (int j = 0; j < InventorySlots.Count; j++)
                {
                    if (InventorySlots[j].IsEmpty)
                        continue;

                    Item inventoryItem = InventorySlots[j].ItemData.Item;
                    if (inventoryItem.name != craftingRequirement.name)
                        continue;

                    int remainingAmount = craftingRequirement.amount - takenAmounts[i];
                    // A larger stack covers the rest, e.g. need 5 with 3 taken so far and a stack
                    // of 4 leaves 2 in it. Otherwise the whole stack is taken and destroyed, and
                    // the walk goes on.
                    if (inventoryItem.value > remainingAmount)
                    {
                        inventoryItem.value -= remainingAmount;
                        InventorySlots[j].ItemData.UpdateItemCountText();
                        break;
                    }
                    else
                    {
                        takenAmounts[i] += inventoryItem.value;
                        InventorySlots[j].ItemData.Destroy();
                        
                        if (takenAmounts[i] >= craftingRequirement.amount)
                            break;
                    }
                }
            }
            // A clone is added because AddItem changes the value of the item it gets, and
            // craftingItem is the database's own object.
            AddItem(craftingItem.Clone());
        }
        else
        {
            print("you don't have all the requirements to craft " + craftingItem.name);
        }
    }

    /// <summary>
    /// A satisfied requirement is marked -1. Otherwise foundAmounts holds the partial total found.
    /// An empty requirement list returns true.
    /// </summary>
    bool HasAllCraftingRequirements(Item craftingItem)
    {
        int[] foundAmounts = new int[craftingItem.craftingRequirements.Length];
        List<Item> items = new List<Item>();
        for (int i = 0; i < craftingItem.craftingRequirements.Length; i++)
        {
            CraftingRequirement craftingRequirement = craftingItem.craftingRequirements[i];
            for (int j = 0; j < InventorySlots.Count; j++)
            {
                if (InventorySlots[j].IsEmpty)
                    continue;

                Item inventoryItem = InventorySlots[j].ItemData.Item;
                if (inventoryItem.name != craftingRequirement.name)
                    continue;

                // Example: need 5 with stacks of 2 then 4: the first adds 2 and the second brings
                // it to 6, which reaches 5 and marks -1. A single stack of 5 or more marks it at
                // once.
                if (inventoryItem.value >= craftingRequirement.amount)
                {
                    foundAmounts[i] = -1;
                    break;
                }
                else
                {
                    foundAmounts[i] += inventoryItem.value;
                    if (foundAmounts[i] >= craftingRequirement.amount)
                    {
                        foundAmounts[i] = -1;
                        break;
                    }
                }
            }
        }

        // Any requirement left unmarked fails the check, including one with no matching stack,
        // which stays at 0.
        for (int i = 0; i < foundAmounts.Length; i++)
        {
            if (foundAmounts[i] != -1)
                return false;
        }
        return true;
    }
}
