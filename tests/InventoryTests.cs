/*
 * Exercises the inventory on a spawned player: stacking, moving and locked slots, crafting,
 * dropping, gathering, armor, reloading, the HUD and the save format. Items are made by ID from
 * ItemDatabase with a chosen value and placed either through AddItem or by dragging UI paths with
 * host commands, and results are read back through Inventory.Instance and its slot lists. Bag slot
 * 0 starts with the hammer, so added items land from slot 1 on. The later tests rely on the stack
 * limit of 10 and the locked slot 12 that the first tests show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;
using static Prefabs;

public class InventoryTests : GameTest
{
    /// <summary>
    /// Slot paths take a slot index and "/0" for the item object inside the slot.
    /// </summary>
    const string Bag = "InventoryCanvas/InventoryText/0/";
    const string Gear = "InventoryCanvas/EquipmentText/0/";
    const string Quick = "InventoryCanvas/QuickAccessText/0/";
    const string Craft = "InventoryCanvas/CraftingText/0/";
    /// <summary>
    /// Set by Enter, so both refer to the current test's game.
    /// </summary>
    PlayerController player;
    Inventory inv;

    void Enter()
    {
        player = EnterGame();
        inv = Inventory.Instance;
    }

    /// <summary>
    /// In these tests value is the stack size for Wood and Stone, the round count for RifleAmmo and
    /// the hunger an Apple restores.
    /// </summary>
    static Item New(int id, int value)
    {
        Item item = ItemDatabase.Instance.GetItemByID(id);
        item.value = value;
        return item;
    }

    void Add(int id, int value) => inv.AddItem(New(id, value));
    /// <summary>
    /// Places the item in a fixed slot of the chosen container, the bag unless one is given.
    /// </summary>
    void Put(int id, int value, int slot, SlotContainer container = SlotContainer.Inventory) => inv.AddItem(New(id, value), slot, container);
    string Name(int slot) => inv.InventorySlots[slot].IsEmpty ? null : inv.InventorySlots[slot].ItemData.Item.name;
    /// <summary>
    /// -1 marks an empty slot, so after two Wood 3 and a Stone 3 Values(1, 2, 3) reads 6, 3, -1.
    /// </summary>
    int[] Values(params int[] slots) => slots.Select(i => inv.InventorySlots[i].IsEmpty ? -1 : inv.InventorySlots[i].ItemData.Item.value).ToArray();
    /// <summary>
    /// Opens the inventory, drags the bag item onto the equipment slot and closes it again so input
    /// reaches the player.
    /// </summary>
    void Wear(int bagSlot, int gearSlot) => Run("key I", "drag " + Bag + bagSlot + "/0 " + Gear + gearSlot, "key I");
    /// <summary>
    /// Turns 90 and walks 1.4 s, which ends within reach of the tree.
    /// </summary>
    void WalkToTree() => Run("mouse 90 0", "hold W", "wait 1.4", "release W");

    // ---- The inventory, crafting, gathering, building, the small components and the HUD ----

    [Fact]
    public void TheInventoryBuildsItsSlotsAndTheTabsSwitchCraftingLists()
    {
        Enter();
        // 24 bag slots, 7 equipment and 6 quick access; slot 11 is white and slot 12 gray, the
        // first locked bag slot.
        Assert.Equal(new[] { 24, 7, 6 }, new[] { inv.InventorySlots.Count, inv.EquipmentSlots.Count, inv.QuickAccessSlots.Count });
        Assert.Equal(Color.white, inv.InventorySlots[11].GetComponent<Image>().color);
        Assert.Equal(Color.gray, inv.InventorySlots[12].GetComponent<Image>().color);
        Run("key I", "click " + Craft + "WeaponsButton");
        Transform tabs = GameObject.Find("InventoryCanvas").transform.Find("CraftingText/Tabs");
        string[] names = { "Tools", "Clothes", "Weapons", "Building" };
        // Only the clicked Weapons tab shows its scroll view, and the tabs list 1, 2, 1 and 1
        // recipes.
        Assert.Equal(new[] { false, false, true, false }, names.Select(n => tabs.Find(n + "Button/" + n + "ScrollView").gameObject.activeSelf));
        Assert.Equal(new[] { 1, 2, 1, 1 }, names.Select(n => tabs.Find(n + "Button/" + n + "ScrollView/Viewport/Content").childCount));
    }

    [Fact]
    public void AddingStacksSameNamedItemsAndIsFullCountsOnlyUnlockedSlots()
    {
        Enter();
        // The second Wood 3 joins the first in slot 1 for 6, and Stone takes slot 2.
        Add(Wood, 3);
        Add(Wood, 3);
        Add(Stone, 3);
        Assert.Equal(new[] { "Wood", "Stone" }, new[] { Name(1), Name(2) });
        Assert.Equal(new[] { 6, 3, -1 }, Values(1, 2, 3));
        // Nine rifles fill slots 3 to 11, so all 12 unlocked slots are used and IsFull turns true
        // after the last add, although slots 12 to 23 are empty.
        for (int i = 3; i < 12; i++)
        {
            Assert.False(inv.IsFull());
            Add(Rifle, 0);
        }
        Assert.True(inv.IsFull());
        // Crafting with a full bag prints the full message and uses nothing, leaving wood 6 and
        // stone 3, and nothing is put into locked slot 12.
        Assert.Contains("Inventory is full!", Run("key I", "click " + Craft + "ToolsButton/ToolsScrollView/0/0/0/CraftButton"));
        Assert.Equal(new[] { 6, 3 }, Values(1, 2));
        Assert.True(inv.InventorySlots[12].IsEmpty);
    }

    [Fact]
    public void DraggingMovesAnItemTagsItWithTheSlotKindAndHoverSwapsTheIcon()
    {
        Enter();
        // The hammer moves from bag slot 0 to 5 and then to quick slot 2, where its ItemData
        // records the QuickAccess container.
        Run("key I", "drag " + Bag + "0/0 " + Bag + "5");
        Assert.True(inv.InventorySlots[0].IsEmpty);
        Assert.Equal("Hammer", Name(5));
        Run("drag " + Bag + "5/0 " + Quick + "2");
        ItemData hammer = inv.QuickAccessSlots[2].ItemData;
        Assert.Equal(SlotContainer.QuickAccess, hammer.Container);
        // Hovering the item swaps in the hovered sprite; hover with no target restores the normal
        // icon.
        Run("hover " + Quick + "2/0");
        Assert.Equal("HammerHoveredIcon", hammer.GetComponent<Image>().sprite.name);
        Run("hover");
        Assert.Equal("HammerIcon", hammer.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void CraftingUsesUpTheRequirementsAndAddsTheItem()
    {
        Enter();
        Add(Wood, 3);
        Add(Stone, 5);
        // The rifle costs 3 wood and 4 stone: the wood is used up, so the rifle takes its freed
        // slot 1, and 1 of the 5 stone stays in slot 2.
        Run("key I", "click " + Craft + "WeaponsButton", "click " + Craft + "WeaponsButton/WeaponsScrollView/0/0/0/CraftButton");
        Assert.Equal(new[] { "Hammer", "Rifle", "Stone" }, new[] { Name(0), Name(1), Name(2) });
        Assert.Equal(1, Values(2)[0]);
    }

    [Fact]
    public void TheLayoutIsSavedLoadedAtSpawnAndClearedByDeath()
    {
        Enter();
        Add(Wood, 4);
        // The hammer goes to equipment 0 and wood 4 from bag slot 1 to quick 1, so stone 2 then
        // fills bag slot 0, the first empty one.
        Wear(0, 0);
        Run("key I", "drag " + Bag + "1/0 " + Quick + "1", "key I");
        Add(Stone, 2);
        Restart();
        // The second run restores each container and equips the hammer. Death empties the
        // inventory and deletes its save, and the body lists the bag's stone, the equipped hammer
        // and the quick-access wood in that order.
        Enter();
        Assert.Equal("Stone", Name(0));
        Assert.Equal("Hammer", inv.EquipmentSlots[0].ItemData.Item.name);
        Assert.Equal("Hammer", player.EquippedWeapon.weaponName);
        Assert.Equal(4, inv.QuickAccessSlots[1].ItemData.Item.value);
        Assert.Contains("Dead", Run("key H", "key H", "key H", "key H", "key H", "wait 0.1"));
        Assert.False(EncryptedPlayerPrefs.HasKey("InventoryItems"));
        Assert.Empty(inv.GetAllItems());
        Item[] body = Object.FindObjectsOfType<PlayerLoots>().Single().Items;
        Assert.Equal(new[] { "Stone 2", "Hammer 0", "Wood 4" }, body.Select(i => i.name + " " + i.value));
    }

    [Fact]
    public void ClickingAQuickAccessItemUsesOrWearsIt()
    {
        Enter();
        // The apple adds its value 25 to hunger and empties its slot, the jacket is worn, and wood
        // has no use, so clicking it must only not throw.
        Put(Apple, 25, 0, SlotContainer.QuickAccess);
        Put(Jacket, 0, 1, SlotContainer.QuickAccess);
        Put(Wood, 5, 2, SlotContainer.QuickAccess);
        float hunger = player.hunger;
        Assert.Contains("Apple has been used!", Run("click " + Quick + "0/0"));
        Assert.InRange(player.hunger - hunger, 24.9f, 25f);
        Assert.True(inv.QuickAccessSlots[0].IsEmpty);
        Run("click " + Quick + "1/0");
        Assert.True(player.equipment.Find("Jacket/Jacket").gameObject.activeSelf);
        Assert.DoesNotContain("Exception", Run("click " + Quick + "2/0"));
    }

    [Fact]
    public void DroppingAnItemSpawnsItsModelInFrontOfThePlayerAndEmptiesItsSlot()
    {
        Enter();
        Add(Wood, 7);
        Vector3 front = player.transform.position + player.transform.forward * player.dropDistance;
        // The drop button spawns a Wood pickup with value 7 at dropDistance ahead of the player,
        // within 0.05 on the ground plane, empties slot 1 and rewrites the save without Wood.
        Run("key I", "click " + Bag + "1/0/DropButton", "wait 0.1");
        PickupItem dropped = Object.FindObjectsOfType<PickupItem>().Single(p => p.itemID == Wood);
        Vector3 at = dropped.transform.position;
        Assert.InRange(Vector3.Distance(new Vector3(front.x, 0, front.z), new Vector3(at.x, 0, at.z)), 0f, 0.05f);
        Assert.Equal(7, dropped.GetItem().value);
        Assert.True(inv.InventorySlots[1].IsEmpty);
        Assert.DoesNotContain("Wood", EncryptedPlayerPrefs.GetString("InventoryItems"));
    }

    [Fact]
    public void GatheringWithItsToolAddsItemsAndDestroysTheResourceAfterItsCount()
    {
        Enter();
        // Wearing the hammer frees bag slot 0. Five hits 2.1 s apart yield 15 wood, stacked as 10
        // in slot 0 and 5 in slot 1; the fifth removes the tree, leaving a gather effect and one
        // child under Gathering.
        Wear(0, 0);
        WalkToTree();
        string output = string.Concat(Enumerable.Range(0, 5).Select(i => Run("key Mouse0", "wait 2.1")));
        Assert.Contains("Gathering Wood with item id : 1", output);
        Assert.Equal(new[] { 10, 5 }, Values(0, 1));
        Assert.Null(GameObject.Find("Tree"));
        Assert.NotNull(GameObject.Find("GatherEffect(Clone)"));
        Assert.Equal(1, GameObject.Find("Gathering").transform.childCount);
    }

    [Fact]
    public void PlayerBuildingPicksTheFirstBuildingAndHoldingOneStopsAttacks()
    {
        Enter();
        PlayerBuilding building = player.GetComponent<PlayerBuilding>();
        // Out-of-range choices are reset to building 0 and slot 0 within 0.1 s. Later a non-null
        // currentBuilding stops the hammer's hit from gathering, and clearing it lets the next hit
        // gather.
        building.currentID = 3;
        building.currentSlot = 2;
        Run("wait 0.1");
        Assert.Equal(new[] { 0, 0 }, new[] { building.currentID, building.currentSlot });
        Wear(0, 0);
        WalkToTree();
        building.currentBuilding = new GameObject("WoodenWall");
        Assert.DoesNotContain("Gathering", Run("key Mouse0", "wait 2.1"));
        building.currentBuilding = null;
        Assert.Contains("Gathering", Run("key Mouse0", "wait 1.1"));
    }

    [Fact]
    public void TheSmallComponentsWorkInTheScenes()
    {
        // The login scene sets 60 fps. Frames run until NetworkMaster exists; then the loading
        // canvas is up and no player exists yet. After 0.5 s the player has spawned, the canvas is
        // gone, the rate is 30 and the main camera renders depth.
        Run("click LoginCanvas/Login/GuestButton");
        Assert.Equal(60, Application.targetFrameRate);
        Run("click MainMenu/ServerListPanel/CreateServerButton", "text MainMenu/CreateServerPanel/ServerNameField Camp", "click MainMenu/CreateServerPanel/CreateButton");
        for (int i = 0; i < 10 && GameObject.Find("NetworkMaster") == null; i++)
            EngineStandIn.Frame();
        Assert.Null(PlayerController.Instance);
        Assert.NotNull(GameObject.Find("LoadingCanvas"));
        Run("wait 0.5");
        player = PlayerController.Instance;
        Assert.Null(GameObject.Find("LoadingCanvas"));
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(DepthTextureMode.Depth, Find<Camera>("Main Camera").depthTextureMode);

        Material water = GameObject.Find("Water").GetComponent<Renderer>().sharedMaterial;
        float offset = water.mainTextureOffset.x;
        Run("wait 1");
        // The water texture scrolls about 0.1 along x per second.
        Assert.InRange(water.mainTextureOffset.x - offset, 0.09f, 0.11f);

        Run("key Tab");
        Transform head = player.transform.Find("TPSController/TPSControllerChild/Head");
        // In third person the head turns toward the mouse: after two seconds the ray through the
        // mouse point meets the plane at head height within 2 degrees of the head's forward.
        EngineStandIn.SetMousePosition(new Vector3(1100, 100, 0));
        Run("wait 2");
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Assert.True(new Plane(Vector3.up, head.position).Raycast(ray, out float distance));
        Assert.InRange(Vector3.Angle(head.forward, ray.GetPoint(distance) - head.position), 0f, 2f);
    }

    [Fact]
    public void TheHudShowsHealthAndHungerAndTheTogglesSwitchTheCameraEffects()
    {
        Enter();
        GUIMaster gui = Find<GUIMaster>("GUIMaster");
        // One H hit leaves 80 health on the HUD.
        Run("key H");
        Assert.Equal("80", gui.healthText.text);
        Assert.Equal(Mathf.RoundToInt(player.hunger).ToString(), gui.hungerText.text);
        CameraController cameras = player.GetComponentInChildren<CameraController>();
        Camera[] both = { cameras.fpsCamera, cameras.tpsCamera };
        // Each toggle switches its own effect on both the first and the third person camera,
        // leaving the other effect as it was.
        Run("toggle GUIMaster/BloomToggle off");
        Assert.All(both, c => Assert.False(c.GetComponent<BloomOptimized>().enabled));
        Assert.All(both, c => Assert.True(c.GetComponent<ColorCorrectionCurves>().enabled));
        Run("toggle GUIMaster/ColorToggle off", "toggle GUIMaster/BloomToggle on");
        Assert.All(both, c => Assert.True(c.GetComponent<BloomOptimized>().enabled));
        Assert.All(both, c => Assert.False(c.GetComponent<ColorCorrectionCurves>().enabled));
    }

    // ---- Stacking, crafting, armor, ammo and saved data in detail ----

    [Fact]
    public void DropsMergeWithLeftoverMergeWholeSwapAndLockedSlotsRefuse()
    {
        Enter();
        Put(Wood, 7, 1);
        Put(Wood, 6, 2);
        Put(Stone, 2, 3);
        Put(Wood, 2, 4);
        // Stack limit 10: wood 6 dropped on wood 7 fills that stack to 10 and leaves 3 behind.
        Run("key I", "drag " + Bag + "2/0 " + Bag + "1");
        Assert.Equal(new[] { 10, 3 }, Values(1, 2));
        // Wood 2 onto wood 3 fits whole: 5 in slot 2 and slot 4 empty.
        Run("drag " + Bag + "4/0 " + Bag + "2");
        Assert.Equal(new[] { 5, -1 }, Values(2, 4));
        // Different items swap: stone moves to slot 2 and wood 5 to slot 3.
        Run("drag " + Bag + "3/0 " + Bag + "2");
        Assert.Equal(new[] { "Stone", "Wood" }, new[] { Name(2), Name(3) });
        Assert.Equal(new[] { 2, 5 }, Values(2, 3));
        // Slot 12 is locked, so the stone stays in slot 2 and is parented back under that slot's
        // transform.
        Run("drag " + Bag + "2/0 " + Bag + "12");
        Assert.Equal("Stone", Name(2));
        Assert.True(inv.InventorySlots[12].IsEmpty);
        Assert.Same(inv.InventorySlots[2].transform, inv.InventorySlots[2].ItemData.transform.parent);
    }

    [Fact]
    public void AddingTopsUpEveryStackThenUsesTheFirstEmptySlot()
    {
        Enter();
        Put(Wood, 7, 2);
        Put(Wood, 9, 4);
        // Wood 5 first tops slot 2 from 7 to 10 using 3, then slot 4 from 9 to 10 using 1, and the
        // last unit goes to slot 1, the first empty one.
        Add(Wood, 5);
        Assert.Equal(new[] { 1, 10, -1, 10 }, Values(1, 2, 3, 4));
        Assert.Equal("Wood", Name(1));
    }

    [Fact]
    public void CraftingSumsSeveralStacksAndRefusesWhenShort()
    {
        Enter();
        Put(Wood, 2, 1);
        Put(Wood, 2, 2);
        Put(Stone, 4, 3);
        string button = "click " + Craft + "WeaponsButton/WeaponsScrollView/0/0/0/CraftButton";
        // The 3 wood come from two stacks of 2: slot 1 is emptied and slot 2 keeps 1, all 4 stone
        // are used, and the rifle lands in slot 1.
        Run("key I", "click " + Craft + "WeaponsButton", button);
        Assert.Equal(new[] { "Rifle", "Wood", null }, new[] { Name(1), Name(2), Name(3) });
        Assert.Equal(1, Values(2)[0]);
        // With 4 stone again but only 1 wood the craft is refused and nothing changes.
        Put(Stone, 4, 3);
        Assert.Contains("you don't have all the requirements to craft Rifle", Run(button));
        Assert.Equal(new[] { 1, 4, -1 }, Values(2, 3, 4));
    }

    [Fact]
    public void ArmorAbsorbsDamageInSlotOrderBeforeHealth()
    {
        Enter();
        Put(Jacket, 0, 1);
        Put(Helmet, 0, 2);
        // Jacket in equipment 2, helmet in 3. Each H does 20: the first leaves the jacket at 10,
        // the second takes its last 10 and 10 from the helmet, and the third takes the helmet's
        // remaining 10 and 10 from health.
        Run("key I", "drag " + Bag + "1/0 " + Gear + "2", "drag " + Bag + "2/0 " + Gear + "3", "key I");
        Run("key H");
        Assert.Equal(10, inv.EquipmentSlots[2].ItemData.Item.armor);
        Run("key H");
        Assert.Equal(new[] { 0, 10 }, new[] { inv.EquipmentSlots[2].ItemData.Item.armor, inv.EquipmentSlots[3].ItemData.Item.armor });
        Assert.Equal(100f, player.health);
        Run("key H");
        Assert.Equal(90f, player.health);
    }

    [Fact]
    public void ReloadTakesAmmoFromSeveralStacksAndSavesTheResult()
    {
        Enter();
        Put(Rifle, 0, 1);
        Put(RifleAmmo, 15, 2);
        Put(RifleAmmo, 15, 3);
        Wear(1, 1);
        Ammo ammo = player.EquippedWeapon.ammo;
        // The rifle starts with 10 of 30, so R takes 15 from slot 2 and 5 from slot 3, leaving 10.
        // Set to 15, R takes those 10 for 25; with no ammo left R prints the empty line.
        Run("key R");
        Assert.Equal(30, ammo.currentAmmo);
        Assert.Equal(new[] { -1, 10 }, Values(2, 3));
        ammo.currentAmmo = 15;
        Run("key R");
        Assert.Equal(25, ammo.currentAmmo);
        Assert.True(inv.InventorySlots[3].IsEmpty);
        Assert.Contains("Magazine is empty", Run("key R"));
        // The ammo save holds one line per weapon: the hammer's 0, then the rifle's 25.
        Assert.Equal(new[] { "0", "25" }, EncryptedPlayerPrefs.GetString("Ammo").Split('\n', System.StringSplitOptions.RemoveEmptyEntries));
        Assert.DoesNotContain("RifleAmmo", EncryptedPlayerPrefs.GetString("InventoryItems"));
    }

    [Fact]
    public void AnUnknownSavedItemIsSkipped()
    {
        // "Bogus" names no item, so bag slot 1 stays empty while the entries around it and the
        // quick-access apple still load with their values.
        EncryptedPlayerPrefs.SetString("InventoryItems", "0\nHammer\n0\n1\nBogus\n5\n2\nWood\n3\n");
        EncryptedPlayerPrefs.SetString("QuickAccessItems", "1\nApple\n20\n");
        Enter();
        Assert.Equal(new[] { "Hammer", null, "Wood" }, new[] { Name(0), Name(1), Name(2) });
        Assert.Equal(20, inv.QuickAccessSlots[1].ItemData.Item.value);
    }

    [Fact]
    public void SavedAmmoWithFewerLinesThanWeaponsLoadsThoseLines()
    {
        // The single line gives weapon 0 its 4 rounds; the rifle keeps its starting 10 and the HUD
        // still shows 100 health.
        EncryptedPlayerPrefs.SetString("Ammo", "4\n");
        Enter();
        Assert.Equal(new[] { 4, 10 }, player.weapons.Select(w => w.ammo.currentAmmo));
        Assert.Equal("100", Find<GUIMaster>("GUIMaster").healthText.text);
    }

    [Fact]
    public void EquippingTheHeldWeaponAgainPutsItAway()
    {
        Enter();
        Put(Hammer, 0, 0, SlotContainer.QuickAccess);
        Put(Rifle, 0, 1, SlotContainer.QuickAccess);
        // Clicking a quick-access weapon equips it in place of the held one; clicking the held one
        // again puts it away.
        Run("click " + Quick + "0/0");
        Assert.Equal("Hammer", player.EquippedWeapon.weaponName);
        Run("click " + Quick + "1/0");
        Assert.Equal("Rifle", player.EquippedWeapon.weaponName);
        Run("click " + Quick + "1/0");
        Assert.False(player.IsHoldingWeapon);
        Assert.False(player.weapons[1].fpsWeapon.activeSelf);
    }

    [Fact]
    public void GatheringWithTheWrongToolGivesNothing()
    {
        Enter();
        Put(Rifle, 0, 1);
        Wear(1, 1);
        GatheringItem tree = Find<GatheringItem>("Tree");
        // The rifle's shots hit the tree but only leave decals: its gatheringTimes stays 5 and the
        // bag gains nothing.
        string output = Run("mouse 90 0", "key F", "hold Mouse0", "wait 0.3", "release Mouse0", "wait 0.2");
        Assert.NotNull(GameObject.Find("WoodDecal(Clone)"));
        Assert.DoesNotContain("Gathering", output);
        Assert.Equal(5, tree.gatheringTimes);
        Assert.Equal(new[] { "Hammer", null }, new[] { Name(0), Name(2) });
    }
}
