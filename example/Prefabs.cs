// The prefabs (registered with EngineStandIn.BuildPrefab), the placeholder art and the item database.
using System;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds every prefab and placeholder asset the scenes use and the item table; Host.Start calls
/// Register once per run, after the engine reset.
/// </summary>
public static class Prefabs
{
    // The item database indexes (ItemDatabase.database) and the layers and tags the scenes use.
    public const int Hammer = 0, Wood = 1, Stone = 2, Apple = 3, RifleAmmo = 4, Rifle = 5, Jacket = 6, Helmet = 7, WoodenWall = 8;
    /// <summary>
    /// Layer 8 is given to pickable models and dead bodies, and the player's interactiveLayerMask
    /// is 1 &lt;&lt; 8, which is 256.
    /// </summary>
    public const int InteractiveLayer = 8;
    public const string GroundTag = "Ground", TreeTag = "Tree", RockTag = "Rock";

    // Filled by Register: model prefab per database index, and the other prefabs the scenes point at.
    static GameObject[] models;
    public static GameObject Player, DeadBody, Deer, GatherEffect, ServerEntry;
    public static GameObject InventorySlotPrefab, EquipmentSlotPrefab, QuickAccessSlotPrefab, LootingSlotPrefab, InventoryItemPrefab, CraftingItemPrefab, CraftingRequirementPrefab;

    static readonly string[] itemNames = { "Hammer", "Wood", "Stone", "Apple", "RifleAmmo", "Rifle", "Jacket", "Helmet", "WoodenWall" };
    public static string ItemName(int id)
    {
        // No range check: an id outside 0 to 8 throws from the array access.
        return itemNames[id];
    }

    /// <summary>
    /// The order here is the skin index order: BuildPlayer makes one body and one arm material per
    /// entry, in this order.
    /// </summary>
    public static readonly string[] SkinNames = { "Light", "Tan", "Dark" };

    // ---- Helpers that keep the builders short ----

    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // SetParent with false keeps the new object's local position, rotation and scale
            // rather than its world ones.
            go.transform.SetParent(parent, false);
        }
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    public static GameObject Make(string name, Transform parent, Vector3 localPosition, params Type[] components)
    {
        GameObject go = Make(name, parent, components);
        go.transform.localPosition = localPosition;
        return go;
    }

    // A UI object: its transform is a RectTransform (Inventory and the slots cast to it).
    public static GameObject UI(string name, Transform parent, params Type[] components)
    {
        // The RectTransform is given at construction, so the object never has a plain Transform.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    public static Text Label(string name, Transform parent, string text)
    {
        Text label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Button Button(string name, Transform parent, string label, UnityEngine.Events.UnityAction onClick)
    {
        GameObject go = UI(name, parent, typeof(Image));
        Button button = go.AddComponent<Button>();
        Label("Text", go.transform, label);
        // A null callback leaves the button unwired, as ServerEntry's Join and CraftingItem's
        // Craft buttons are.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    public static InputField Field(string name, Transform parent, string text = "")
    {
        InputField field = UI(name, parent, typeof(Image)).AddComponent<InputField>();
        field.text = text;
        return field;
    }

    public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return box;
    }

    // Placeholder art, registered once by name for Resources.Load.
    public static Sprite Sprite(string name)
    {
        // Loading first means later calls with the same name return the asset registered by the
        // first call rather than a new one.
        return Resources.Load<Sprite>(name) ?? EngineStandIn.RegisterAsset(name, new Sprite(name));
    }

    public static AudioClip Clip(string name)
    {
        return Resources.Load<AudioClip>(name) ?? EngineStandIn.RegisterAsset(name, new AudioClip(name));
    }

    public static Material Material(string name)
    {
        return Resources.Load<Material>(name) ?? EngineStandIn.RegisterAsset(name, new Material(name));
    }

    // A prefab networked by PhotonNetwork.Instantiate: a PhotonView and whatever build adds.
    static GameObject Networked(string name, Action<GameObject> build)
    {
        return EngineStandIn.BuildPrefab(name, root =>
        {
            // The PhotonView is added before build runs, so every networked prefab has one even
            // when build adds nothing.
            root.AddComponent<PhotonView>();
            build(root);
        });
    }

    // ---- Registration ----

    public static void Register()
    {
        models = new GameObject[itemNames.Length];
        for (int i = 0; i < itemNames.Length; i++)
        {
            // A copy per iteration, so each builder closure keeps its own item index even if it
            // runs after the loop has moved on.
            int id = i;
            // Each model prefab is named after its item, e.g. "WoodModel", and NewItem links it as
            // that item's model.
            models[i] = Networked(itemNames[i] + "Model", root =>
            {
                root.AddComponent<PickupItem>().itemID = id;
                Box(root, new Vector3(0, 0.3f, 0), new Vector3(1.2f, 0.6f, 1.1f));
                root.AddComponent<Rigidbody>();
                // The "Pickable" tag and the interactive layer are what the player's layer mask
                // matches.
                root.tag = "Pickable";
                root.layer = InteractiveLayer;
            });
        }

        // These are registered ahead of Player: BuildPlayer and BuildWeapon fetch BloodEffect,
        // Bullet, MuzzleFlash and the decals by these names through Resources.Load.
        GatherEffect = Networked("GatherEffect", root => { });
        Networked("BloodEffect", root => { });
        Networked("Bullet", root => { });
        Networked("GroundDecal", root => { });
        Networked("WoodDecal", root => { });
        Networked("StoneDecal", root => { });
        // MuzzleFlash is built without Networked, so unlike the effects above it has no
        // PhotonView.
        EngineStandIn.BuildPrefab("MuzzleFlash", root => { });

        Deer = Networked("Deer", root =>
        {
            Box(root, new Vector3(0, 0.6f, 0), new Vector3(0.6f, 1.2f, 1.4f));
            root.AddComponent<Rigidbody>();
            root.tag = "Animal";
        });

        // DeadBody is assigned before the Player line, whose builder stores it in
        // controller.deadBody.
        DeadBody = Networked("DeadBody", root =>
        {
            root.AddComponent<PlayerLoots>();
            Box(root, new Vector3(0, 0.2f, 0), new Vector3(0.6f, 0.4f, 1.8f));
            root.tag = "Player";
            root.layer = InteractiveLayer;
        });

        Player = Networked("Player", BuildPlayer);
        RegisterUIPrefabs();
    }

    static void RegisterUIPrefabs()
    {
        ServerEntry = EngineStandIn.BuildPrefab("ServerEntry", root =>
        {
            // BuildPrefab gives a plain root, so each UI prefab adds its own RectTransform first.
            root.AddComponent<RectTransform>();
            Button("JoinButton", root.transform, "Join", null);
            Field("ServerPasswordField", root.transform);
            Label("ServerNameText", root.transform, "");
            Label("PlayersCountText", root.transform, "");
        });

        InventorySlotPrefab = SlotPrefab("InventorySlot", typeof(InventorySlot));
        EquipmentSlotPrefab = SlotPrefab("EquipmentSlot", typeof(EquipmentSlot));
        QuickAccessSlotPrefab = SlotPrefab("QuickAccessSlot", typeof(QuickAccessSlot));
        LootingSlotPrefab = SlotPrefab("LootingSlot", typeof(LootingSlot));

        InventoryItemPrefab = EngineStandIn.BuildPrefab("InventoryItem", root =>
        {
            root.AddComponent<RectTransform>();
            root.AddComponent<Image>();
            ItemData itemData = root.AddComponent<ItemData>();
            root.AddComponent<CanvasGroup>();
            Label("Count", root.transform, "");
            // The Drop button calls DropItem on this same prefab's ItemData, so each spawned copy
            // has its button wired to its own item.
            Button("DropButton", root.transform, "Drop", itemData.DropItem);
        });

        CraftingItemPrefab = EngineStandIn.BuildPrefab("CraftingItem", root =>
        {
            root.AddComponent<RectTransform>();
            UI("IconImage", root.transform, typeof(Image));
            UI("Requirements", root.transform);
            Button("CraftButton", root.transform, "Craft", null);
        });

        CraftingRequirementPrefab = EngineStandIn.BuildPrefab("CraftingRequirement", root =>
        {
            root.AddComponent<RectTransform>();
            root.AddComponent<Image>();
            Label("Amount", root.transform, "");
        });
    }

    static GameObject SlotPrefab(string name, Type slot)
    {
        return EngineStandIn.BuildPrefab(name, root =>
        {
            root.AddComponent<RectTransform>();
            root.AddComponent<Image>();
            // The slot script is the only difference between the four slot prefabs.
            root.AddComponent(slot);
        });
    }

    // ---- The player ----

    static void BuildPlayer(GameObject root)
    {
        Transform player = root.transform;
        root.tag = "Player";
        PlayerController controller = root.AddComponent<PlayerController>();
        root.AddComponent<Rigidbody>();
        Box(root, new Vector3(0, 1, 0), new Vector3(0.6f, 2, 0.6f));
        root.AddComponent<PlayerBuilding>();
        // The voice recorder is added but starts disabled.
        root.AddComponent<PhotonVoiceRecorder>().enabled = false;
        root.AddComponent<AudioListener>();

        // Cameras: CameraController/FPSCameraHolder/{FPSController/FpsArmsArmature, FPSCamera}, TPSCameraHolder/TPSCamera.
        CameraController cameraController = Make("CameraController", player, new Vector3(0, 1.6f, 0)).AddComponent<CameraController>();
        cameraController.heightOffset = 1.6f;
        cameraController.aimOffset = 0.5f;
        cameraController.sensitivity = 1f;
        Transform fpsHolder = Make("FPSCameraHolder", cameraController.transform).transform;
        GameObject fpsController = Make("FPSController", fpsHolder, typeof(Animator));
        fpsController.AddComponent<WeaponSwayScript>().speed = 5f;
        GameObject arms = Make("FpsArmsArmature", fpsController.transform);
        // Both cameras are tagged MainCamera by PlayerCamera; the third-person one sits 0.5 right,
        // 0.3 up and 2.5 back from its holder.
        cameraController.fpsCamera = PlayerCamera("FPSCamera", fpsHolder, Vector3.zero);
        Transform tpsHolder = Make("TPSCameraHolder", cameraController.transform).transform;
        cameraController.tpsCamera = PlayerCamera("TPSCamera", tpsHolder, new Vector3(0.5f, 0.3f, -2.5f));

        // Third-person body: TPSController/TPSControllerChild with the skinned body, weapons and head.
        GameObject tps = Make("TPSController", player, typeof(Animator), typeof(AimIK), typeof(LookAtIK));
        Transform tpsChild = Make("TPSControllerChild", tps.transform).transform;
        GameObject body = Make("Body", tpsChild, typeof(SkinnedMeshRenderer));
        Make("Torso", body.transform, typeof(SkinnedMeshRenderer));
        Make("Legs", body.transform, typeof(SkinnedMeshRenderer));
        Make("Head", tpsChild, new Vector3(0, 1.7f, 0)).AddComponent<headlook>().speed = 5f;

        Make("PlayerSounds", player, typeof(AudioSource));

        // One child per wearable ItemType, holding the clothing objects named as the items.
        Transform equipment = Make("equipment", player).transform;
        foreach (string kind in new[] { "Helmet", "Jacket", "Pants", "Boots" })
        {
            Transform holder = Make(kind, equipment).transform;
            // Only Helmet and Jacket get a clothing child, hidden and named like its holder,
            // matching the two wearable items in Database; Pants and Boots holders stay empty.
            if (kind == "Helmet" || kind == "Jacket")
            {
                Make(kind, holder).SetActive(false);
            }
        }
        controller.equipment = equipment;

        // Weapon order sets the index: Hammer is 0 and Rifle is 1.
        controller.weapons = new[]
        {
            BuildWeapon("Hammer", true, arms.transform, tpsChild),
            BuildWeapon("Rifle", false, arms.transform, tpsChild),
        };
        // With InteractiveLayer 8 this mask is 256.
        controller.interactiveLayerMask = 1 << InteractiveLayer;
        controller.deadBody = DeadBody;
        controller.bloodEffect = Resources.Load<GameObject>("BloodEffect");
        // Only the Ground tag has footstep sounds.
        controller.footSteps = new[]
        {
            new FootStep { tag = GroundTag, rightFootSoundEffects = new[] { Clip("StepRight") }, leftFootSoundEffects = new[] { Clip("StepLeft") } },
        };
        controller.bodySkinRenderer = body.GetComponent<SkinnedMeshRenderer>();
        controller.armSkinRenderer = arms.AddComponent<SkinnedMeshRenderer>();
        // Names are "Body" or "Arms" plus the skin name, e.g. "BodyTan", one per SkinNames entry
        // in the same order.
        controller.bodySkinMaterials = Array.ConvertAll(SkinNames, skin => Material("Body" + skin));
        controller.armSkinMaterials = Array.ConvertAll(SkinNames, skin => Material("Arms" + skin));
        controller.hungerSpeed = 1f;
        controller.punchSFX = Clip("Punch");
        controller.gotHitSFX = Clip("GotHit");
        controller.dieSFX = Clip("Die");
    }

    static Camera PlayerCamera(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = Make(name, parent, localPosition, typeof(Camera), typeof(BloomOptimized), typeof(ColorCorrectionCurves));
        go.tag = "MainCamera";
        return go.GetComponent<Camera>();
    }

    // The hammer (melee, gathers) and the rifle (fires its ammo); the weapon objects start hidden.
    static Weapon BuildWeapon(string name, bool melee, Transform fpsParent, Transform tpsParent)
    {
        // The first-person model hangs off the arms armature and the third-person one off
        // TPSControllerChild, each with a muzzle flash spawn point 0.6 ahead of it.
        GameObject fps = Make(name + "FPS", fpsParent, new Vector3(0.3f, -0.3f, 0.5f));
        GameObject tps = Make(name + "TPS", tpsParent, new Vector3(0.3f, 1.2f, 0.4f));
        Weapon weapon = new Weapon
        {
            weaponName = name,
            isMelee = melee,
            fpsWeapon = fps,
            tpsWeapon = tps,
            fpsMuzzleFlashSpawn = Make("MuzzleFlashSpawn", fps.transform, new Vector3(0, 0, 0.6f)).transform,
            tpsMuzzleFlashSpawn = Make("MuzzleFlashSpawn", tps.transform, new Vector3(0, 0, 0.6f)).transform,
            bullet = Resources.Load<GameObject>("Bullet"),
            muzzleFlush = Resources.Load<GameObject>("MuzzleFlash"),
            crosshair = Sprite(name + "Crosshair"),
            shootSFX = Clip(name + "Shoot"),
            reloadSFX = Clip(name + "Reload"),
            outOfAmmoSFX = Clip(name + "Empty"),
            attackTime = melee ? 1f : 0.5f,
            fireRate = 0.1f,
            hitDistance = melee ? 2.5f : 50f,
            hitDamage = melee ? 25 : 30,
            hitDelay = melee ? 0.2f : 0.05f,
            aimPosition = new Vector3(0, -0.1f, 0.3f),
            sprayPattern = new[] { Vector2.zero, new Vector2(0, 0.01f) },
            ammo = melee ? new Ammo { name = "", currentAmmo = 0, maximumAmmo = 0 } : new Ammo { name = itemNames[RifleAmmo], currentAmmo = 10, maximumAmmo = 30 },
            impacts = new[]
            {
                new Impact { tag = GroundTag, decal = Resources.Load<GameObject>("GroundDecal"), impactSFX = Clip("HitGround") },
                new Impact { tag = TreeTag, decal = Resources.Load<GameObject>("WoodDecal"), impactSFX = Clip("HitWood") },
                new Impact { tag = RockTag, decal = Resources.Load<GameObject>("StoneDecal"), impactSFX = Clip("HitStone") },
            },
        };
        // Hidden only after the spawn points are made, so the children are built under active
        // parents.
        fps.SetActive(false);
        tps.SetActive(false);
        return weapon;
    }

    // ---- The item database (a new copy for each game scene) ----

    public static Item[] Database()
    {
        // A fresh array and fresh Item objects on every call, so a scene that changes its items
        // leaves other scenes' copies untouched.
        Item[] items = new Item[itemNames.Length];
        // Hammer is crafted from 2 Wood and 1 Stone; the arguments after the type are value, then
        // stack size.
        items[Hammer] = NewItem(Hammer, ItemType.Equip, 0, 1, CraftingType.Tool, Need(Wood, 2), Need(Stone, 1));
        items[Wood] = NewItem(Wood, ItemType.Crafting, 1, 10, CraftingType.None);
        items[Stone] = NewItem(Stone, ItemType.Crafting, 1, 10, CraftingType.None);
        items[Apple] = NewItem(Apple, ItemType.Use, 25, 100, CraftingType.None);
        // Apples and rifle ammo are the only tagged items, as "Food" and "Ammo".
        items[Apple].tag = "Food";
        items[RifleAmmo] = NewItem(RifleAmmo, ItemType.Use, 30, 90, CraftingType.None);
        items[RifleAmmo].tag = "Ammo";
        items[Rifle] = NewItem(Rifle, ItemType.Equip, 0, 1, CraftingType.Weapon, Need(Wood, 3), Need(Stone, 4));
        items[Jacket] = NewItem(Jacket, ItemType.Jacket, 0, 1, CraftingType.Cloth, Need(Wood, 2));
        // Jacket and Helmet are the only items given armor.
        items[Jacket].armor = 30;
        items[Helmet] = NewItem(Helmet, ItemType.Helmet, 0, 1, CraftingType.Cloth, Need(Stone, 3));
        items[Helmet].armor = 20;
        items[WoodenWall] = NewItem(WoodenWall, ItemType.Crafting, 0, 1, CraftingType.Build, Need(Wood, 4));
        return items;
    }

    static Item NewItem(int id, ItemType type, int value, int maxStack, CraftingType crafting, params CraftingRequirement[] requirements)
    {
        string name = itemNames[id];
        // Every item gets tag "" unless changed afterwards, and a description like "A Wood".
        return new Item
        {
            name = name,
            tag = "",
            description = "A " + name,
            type = type,
            value = value,
            maxStack = maxStack,
            normalIcon = Icon(name),
            hoveredIcon = Icon(name + "Hovered"),
            model = models[id],
            craftingType = crafting,
            craftingRequirements = requirements,
        };
    }

    static CraftingRequirement Need(int id, int amount)
    {
        // The requirement's icon uses the same name as the item's normal icon, so it is the same
        // sprite loaded by name.
        return new CraftingRequirement { name = itemNames[id], amount = amount, icon = Icon(itemNames[id]) };
    }

    static Sprite Icon(string name)
    {
        // Goes through Sprite, so each icon name is registered once and shared afterwards.
        return Sprite(name + "Icon");
    }
}
