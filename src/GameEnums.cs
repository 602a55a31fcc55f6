public enum SlotContainer
{
    Inventory,
    Equipment,
    QuickAccess,
    Looting
}

/// <summary>
/// The kinds after Crafting are worn; their names are the children of PlayerController.equipment.
/// </summary>
public enum ItemType
{
    Equip,
    Use,
    Crafting,
    Helmet,
    Jacket,
    Pants,
    Boots
}

public enum CraftingType
{
    None,
    Tool,
    Cloth,
    Weapon,
    Build
}

public enum ViewMode
{
    FPS,
    TPS
}

/// <summary>
/// In the order of MainMenu's region dropdown.
/// </summary>
public enum ServerRegion
{
    Best,
    Australia,
    Canada,
    Europe,
    Japan,
    Singapore,
    SouthAmerica,
    USEeast,
    USWest
}
