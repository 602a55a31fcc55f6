/*
 * Holds a networked object's loot items, parsed on wake from its first instantiation datum and
 * emptied by RPC.
 */
using UnityEngine;

public class PlayerLoots : Photon.MonoBehaviour
{
    public Item[] Items { get; set; }

    void Awake()
    {
        Items = Inventory.Instance.GetAllItemsFromString(photonView.instantiationData[0].ToString());
    }

    [PunRPC]
    public void ClearItems()
    {
        Items = new Item[0];
    }
}
