/*
 * Inspector-editable spawn settings for one item; dropChance is limited to 0–100 in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class SpawnItem
{
    public string itemName;
    public int itemID;
    public Transform[] spawnPoints;
    public int spawnRate;

    [Range(0, 100)]
    public int dropChance = 50;
}
