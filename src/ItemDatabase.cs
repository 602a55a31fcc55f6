/*
 * Holds the serializable item and recipe definitions and the scene-wide table of them. Lookups
 * return shallow copies, so callers can change counts without touching the table.
 */
using UnityEngine;

[System.Serializable]
public class Item
{
    public string name;
    public string tag;
    public string description;
    public int value;
    public int maxStack;
    public int armor;
    public Sprite normalIcon;
    public Sprite hoveredIcon;
    
    public ItemType type;

    public GameObject model;

    public CraftingType craftingType;
    public CraftingRequirement[] craftingRequirements;

    /// <summary>
    /// The count doubles as the stack flag: any item with a count above 0 stacks, and one at 0 does
    /// not.
    /// </summary>
    public bool IsStackable { get { return value > 0; } }

    /// <summary>
    /// MemberwiseClone is shallow, so sprites, model and the craftingRequirements array stay shared
    /// with the original.
    /// </summary>
    public Item Clone()
    {
        return (Item)MemberwiseClone();
    }
}

[System.Serializable]
public class CraftingRequirement
{
    public Sprite icon;
    public string name;
    public int amount;
}

public class ItemDatabase : MonoBehaviour
{
    public static ItemDatabase Instance { get; private set; }

    public Item[] database;

    private void Awake()
    {
        Instance = this;
    }

    public Item GetItemByID(int id)
    {
        return database[id].Clone();
    }

    /// <summary>
    /// The first name match wins, and the result is null when nothing matches.
    /// </summary>
    public Item GetItemByName(string name)
    {
        foreach (Item item in database)
        {
            if (item.name == name)
                return item.Clone();
        }

        return null;
    }
}
