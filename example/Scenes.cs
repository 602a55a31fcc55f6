// The three scenes: what the game's scripts expect to find in them (names, nesting, inspector values, UI wiring).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Prefabs;

/// <summary>
/// Builds each scene in code: it creates the objects and assigns the inspector fields and UI
/// listeners that the game's scripts read.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each scene name is mapped to its builder. These names must match the names the scripts load,
    /// such as the value given to GameLogin.transitionSceneName in BuildLogin.
    /// </summary>
    public static void Register()
    {
        EngineStandIn.RegisterScene("Login", BuildLogin);
        EngineStandIn.RegisterScene("VastMainMenu", BuildMainMenu);
        EngineStandIn.RegisterScene("TheGame", BuildGame);
    }

    /// <summary>
    /// The handler receives the Toggle itself, not the new bool, to match methods like
    /// GUIMaster.OnToggleBloomEffects(Toggle).
    /// </summary>
    static Toggle Toggle(string name, Transform parent, bool isOn, UnityAction<Toggle> onChanged)
    {
        Toggle toggle = UI(name, parent, typeof(Image)).AddComponent<Toggle>();
        // isOn is set before any listener is added, so this initial value never calls onChanged.
        toggle.isOn = isOn;
        if (onChanged != null)
        {
            // The bool argument is ignored; the handler reads toggle.isOn itself.
            toggle.onValueChanged.AddListener(on => onChanged(toggle));
        }
        return toggle;
    }

    static GameObject Panel(string name, Transform parent, bool active)
    {
        GameObject panel = UI(name, parent);
        panel.SetActive(active);
        return panel;
    }

    // ---- Login: GameLogin with the log-in and registration panels ----

    static void BuildLogin()
    {
        // Unity UI elements receive clicks and typing only when an EventSystem is in the scene, so
        // each builder creates one first.
        Make("EventSystem", null, typeof(EventSystem));
        GameObject canvas = UI("LoginCanvas", null);
        GameLogin game = canvas.AddComponent<GameLogin>();
        game.transitionSceneName = "VastMainMenu";

        // The scene starts with the Login panel shown and the Registration panel hidden.
        Transform login = Panel("Login", canvas.transform, true).transform;
        game.login = login.gameObject;
        // Both panels hold children named UserNameField and PasswordField. Each field reference is
        // assigned straight from the object created here, so the repeated names do not mix them
        // up.
        game.loginUserNameInputTextField = Field("UserNameField", login);
        game.loginPasswordInputTextField = Field("PasswordField", login);
        game.rememberMeToggle = Toggle("RememberMeToggle", login, false, null);
        game.loginErrorText = Label("ErrorText", login, "");
        Button("LoginButton", login, "Log in", game.OnLoginTapped);
        Button("SignUpButton", login, "Sign up", game.OnSignUpTapped);
        Button("GuestButton", login, "Play as guest", game.OnSignInAsAGuestTapped);

        Transform registration = Panel("Registration", canvas.transform, false).transform;
        game.registration = registration.gameObject;
        game.registerUserNameInputTextField = Field("UserNameField", registration);
        game.registerEmailInputTextField = Field("EmailField", registration);
        game.registerPasswordInputTextField = Field("PasswordField", registration);
        game.registerConfirmPasswordInputTextField = Field("ConfirmPasswordField", registration);
        game.registerErrorText = Label("ErrorText", registration, "");
        Button("RegisterButton", registration, "Register", game.OnRegisterTapped);
        Button("SignInButton", registration, "Sign in", game.OnSignInTapped);
    }

    // ---- VastMainMenu: MainMenu with the server list, the create-server panel, region and skin colour ----

    static void BuildMainMenu()
    {
        Make("EventSystem", null, typeof(EventSystem));
        GameObject canvas = UI("MainMenu", null, typeof(Limit60FPS));
        MainMenu menu = canvas.AddComponent<MainMenu>();
        Transform root = canvas.transform;
        // The main menu gets the ServerEntry prefab's Transform, and server entries are to go
        // under the Servers object created below.
        menu.serverPrefab = ServerEntry.transform;

        Transform list = Panel("ServerListPanel", root, true).transform;
        menu.serverListPanel = list.gameObject;
        menu.serversParent = UI("Servers", list).transform;
        Button("CreateServerButton", list, "Create server", menu.OnCreateServerTapped);
        Button("RefreshButton", list, "Refresh", menu.OnRefreshServerListTapped);

        Transform create = Panel("CreateServerPanel", root, false).transform;
        menu.createServerPanel = create.gameObject;
        menu.serverNameInputField = Field("ServerNameField", create);
        menu.serverPasswordInputField = Field("ServerPasswordField", create);
        // The field's starting text "10" matches the slider's starting value.
        menu.playersCountInputField = Field("PlayersCountField", create, "10");
        Slider slider = UI("PlayersCountSlider", create).AddComponent<Slider>();
        // The range is set before the value because Slider clamps value to its range. With the
        // default 0 to 1 range, setting 10 first would leave 1.
        slider.wholeNumbers = true;
        slider.maxValue = 20;
        slider.minValue = 2;
        slider.value = 10;
        // The listener is added after value is set to 10, so that first set does not call
        // OnPlayersCountValueChanged. With wholeNumbers on, the int cast loses nothing.
        slider.onValueChanged.AddListener(value => menu.OnPlayersCountValueChanged((int)value));
        menu.playersCountSlider = slider;
        Button("CreateButton", create, "Create", menu.OnCreateTapped);
        Button("BackButton", create, "Back", menu.OnBackTapped);

        Dropdown region = UI("RegionDropdown", root).AddComponent<Dropdown>();
        // Options come from ServerRegion's names in declaration order, so dropdown index i equals
        // the enum value i; for example, index 3 is Europe.
        region.AddOptions(new List<string>(Enum.GetNames(typeof(ServerRegion))));
        // The handler gets the Dropdown itself and reads its value from there.
        region.onValueChanged.AddListener(index => menu.OnRegionChanged(region));

        Transform skins = UI("SkinColors", root).transform;
        // There are three colours, indexed by skin position, so SkinNames must not have more than
        // three entries or colors[i] throws.
        Color[] colors = { new Color(1f, 0.87f, 0.77f), new Color(0.8f, 0.6f, 0.4f), new Color(0.45f, 0.3f, 0.2f) };
        for (int i = 0; i < SkinNames.Length; i++)
        {
            // The lambda needs a per-iteration copy. Capturing i directly would give every button
            // the loop's final value, 3 for three skins.
            int index = i;
            Button(SkinNames[i], skins, SkinNames[i], () => menu.OnSkinColorTapped(index)).GetComponent<Image>().color = colors[i];
        }

        menu.errorText = Label("ErrorText", root, "");
        menu.loadingPanel = Panel("LoadingPanel", root, false);
        Label("Text", menu.loadingPanel.transform, "Loading...");

        // Kept into the game by Loading (DontDestroyOnLoad) until the local player spawns.
        GameObject loading = UI("LoadingCanvas", null, typeof(Loading));
        Label("Text", loading.transform, "Loading...");
    }

    // ---- TheGame: the world, the HUD, the inventory and the NetworkMaster ----

    static void BuildGame()
    {
        Make("EventSystem", null, typeof(EventSystem));
        // From (0, 10, -10) with a 45-degree pitch, the camera looks along (0, -1, 1), which
        // reaches the origin after 10 units in each axis.
        GameObject camera = Make("Main Camera", null, new Vector3(0, 10, -10), typeof(Camera), typeof(EnableCameraDepthInForward), typeof(Limit30FPS));
        // The MainCamera tag is what Camera.main looks for.
        camera.tag = "MainCamera";
        camera.transform.rotation = Quaternion.Euler(45, 0, 0);
        GameObject ground = Make("Ground", null);
        ground.tag = GroundTag;
        // A box centred at y -0.5 with height 1 puts the ground's top surface at y 0.
        Box(ground, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
        GameObject water = Make("Water", null, new Vector3(0, -0.1f, 40), typeof(MeshRenderer));
        water.GetComponent<Renderer>().material = Material("Water");
        water.AddComponent<scroll>().scrollSpeed = 0.1f;

        Make("ItemDatabase", null).AddComponent<ItemDatabase>().database = Database();

        Transform gathering = Make("Gathering", null).transform;
        // The box centres are half the box heights, so each collider spans from y 0 up: the tree
        // from 0 to 6 and the rock from 0 to 2.
        Resource("Tree", gathering, new Vector3(4, 0, 0), TreeTag, new Vector3(0, 3, 0), new Vector3(1, 6, 1), Wood);
        Resource("Rock", gathering, new Vector3(-4, 0, 0), RockTag, new Vector3(0, 1, 0), new Vector3(1.6f, 2, 1.6f), Stone);

        // The HUD is built before NetworkMaster so that its debug text can be passed to
        // master.debugText.
        Text debugText = BuildGUI();
        UI("Crosshair", null, typeof(Image)).GetComponent<Image>().sprite = Sprite("Crosshair");
        BuildInventory();

        // The NetworkMaster object carries a PhotonView, and its transform also parents every
        // spawn point made below.
        GameObject networkObject = Make("NetworkMaster", null, typeof(PhotonView));
        NetworkMaster master = networkObject.AddComponent<NetworkMaster>();
        Transform points = networkObject.transform;
        master.animalsSpawnRate = 3;
        master.respawnTime = 5;
        master.savePlayerPositionTime = 3f;
        master.debugText = debugText;
        master.playerPrefab = Player;
        master.playerSpawnpoints = new[] { Make("PlayerSpawnpoint", points, Vector3.zero).transform };
        master.animals = new[] { Deer };
        master.animalSpawnpoints = new[]
        {
            Make("AnimalSpawnpoint", points, new Vector3(12, 1, 12)).transform,
            Make("AnimalSpawnpoint", points, new Vector3(-12, 1, 12)).transform,
        };
        // Each entry gets its own spawn point, named after the item, under NetworkMaster. Stone is
        // the one entry with a spawn rate of 3 and a drop chance of 50.
        master.spawnItems = new[]
        {
            Spawn(points, Apple, new Vector3(0, 0.5f, 1.4f), 1, 100),
            Spawn(points, RifleAmmo, new Vector3(0, 0.5f, -1.4f), 1, 100),
            Spawn(points, Jacket, new Vector3(8, 0.5f, 8), 1, 100),
            Spawn(points, Stone, new Vector3(-8, 0.5f, 8), 3, 50),
        };
    }

    /// <summary>
    /// Makes a tagged object with a box collider and a GatheringItem. The GatheringItem is tied to
    /// the Hammer item's name and gives the one item ID, with itemAmount 3 and gatheringTimes 5.
    /// </summary>
    static void Resource(string name, Transform parent, Vector3 position, string tag, Vector3 center, Vector3 size, int itemID)
    {
        GameObject resource = Make(name, parent, position);
        resource.tag = tag;
        Box(resource, center, size);
        GatheringItem gatheringItem = resource.AddComponent<GatheringItem>();
        gatheringItem.meleeWeaponName = ItemName(Hammer);
        gatheringItem.itemIDs = new[] { itemID };
        gatheringItem.itemAmount = 3;
        gatheringItem.gatheringTimes = 5;
        gatheringItem.particleEffect = GatherEffect;
    }

    /// <summary>
    /// The returned SpawnItem holds one spawn point, whose object name is the item's name followed
    /// by "Spawnpoint".
    /// </summary>
    static SpawnItem Spawn(Transform parent, int itemID, Vector3 position, int spawnRate, int dropChance)
    {
        Transform point = Make(ItemName(itemID) + "Spawnpoint", parent, position).transform;
        return new SpawnItem { itemName = ItemName(itemID), itemID = itemID, spawnPoints = new[] { point }, spawnRate = spawnRate, dropChance = dropChance };
    }

    // The HUD; returns the debug text (NetworkMaster's).
    static Text BuildGUI()
    {
        GameObject canvas = UI("GUIMaster", null);
        GUIMaster gui = canvas.AddComponent<GUIMaster>();
        Transform root = canvas.transform;
        gui.healthText = Label("HealthText", root, "");
        gui.hungerText = Label("HungerText", root, "");
        gui.interactiveText = Label("InteractiveText", root, "");
        // DebugText sits on the HUD canvas but is not a GUIMaster field; it is returned for
        // NetworkMaster instead.
        Text debugText = Label("DebugText", root, "");
        // The death screen is a 60%-opaque dark red Image whose component is disabled, while its
        // GameObject stays active.
        gui.deathScreen = UI("DeathScreen", root).AddComponent<Image>();
        gui.deathScreen.color = new Color(0.5f, 0, 0, 0.6f);
        gui.deathScreen.enabled = false;
        // Both toggles start on. Their isOn is set before the listeners are attached, so the
        // effect handlers are not called while the scene is built.
        gui.bloomEffectsToggle = Toggle("BloomToggle", root, true, gui.OnToggleBloomEffects);
        gui.colorEffectsToggle = Toggle("ColorToggle", root, true, gui.OnToggleColorEffects);
        return debugText;
    }

    // Laid out as Inventory.Start looks it up; everything but QuickAccessText starts hidden (IsOpen is false).
    static void BuildInventory()
    {
        GameObject canvas = UI("InventoryCanvas", null);
        Inventory inventory = canvas.AddComponent<Inventory>();
        Transform root = canvas.transform;
        inventory.hammerID = Hammer;
        inventory.allSlots = 24;
        inventory.maxSlots = 12;
        inventory.equipementSlots = 7;
        inventory.quickAccessSlots = 6;
        inventory.inventorySlot = InventorySlotPrefab;
        inventory.equipmentSlot = EquipmentSlotPrefab;
        inventory.quickAccessSlot = QuickAccessSlotPrefab;
        inventory.lootingSlot = LootingSlotPrefab;
        inventory.inventoryItem = InventoryItemPrefab;
        inventory.craftingItem = CraftingItemPrefab;
        inventory.craftingRequirement = CraftingRequirementPrefab;

        // The crafting tabs sit in a Tabs object under the CraftingText label.
        Transform tabs = UI("Tabs", Label("CraftingText", root, "Crafting").transform).transform;
        // Only the Tools tab starts with its scroll view shown.
        Tab(tabs, "Tools", inventory.OnToolsButtonClicked, true);
        Tab(tabs, "Clothes", inventory.OnClothesButtonClicked, false);
        Tab(tabs, "Weapons", inventory.OnWeaponsButtonClicked, false);
        Tab(tabs, "Building", inventory.OnBuildingButtonClicked, false);

        Transform looting = Label("LootingText", root, "Looting").transform;
        // The calls run from the outside in, creating the chain
        // LootingText/LootingPanel/ScrollView/Viewport/Content.
        UI("Content", UI("Viewport", UI("ScrollView", UI("LootingPanel", looting).transform).transform).transform);
        UI("Slots", Label("InventoryText", root, "Inventory").transform);
        UI("Slots", Label("EquipmentText", root, "Equipment").transform);
        UI("Slots", Label("QuickAccessText", root, "Quick access").transform);

        // The root's children are the five labels: CraftingText, LootingText, InventoryText,
        // EquipmentText and QuickAccessText. Only QuickAccessText stays active, and hiding a label
        // also hides everything under it.
        foreach (Transform child in root)
        {
            child.gameObject.SetActive(child.name == "QuickAccessText");
        }
    }

    // A crafting tab: NAMEButton with NAMEScrollView/Viewport/Content under it.
    static void Tab(Transform parent, string name, UnityAction onClick, bool shown)
    {
        // The scroll view is a child of its tab's button, not a sibling.
        Button button = Button(name + "Button", parent, name, onClick);
        GameObject view = UI(name + "ScrollView", button.transform);
        UI("Content", UI("Viewport", view.transform).transform);
        // Deactivating the scroll view also hides its Viewport and Content.
        view.SetActive(shown);
    }
}
