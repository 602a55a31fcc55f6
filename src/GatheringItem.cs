/*
 * A gatherable world object: a hit with the melee weapon named in meleeWeaponName adds a random
 * item from itemIDs to the local Inventory, and after gatheringTimes successful gathers it spawns
 * a networked particle effect and asks NetworkMaster to remove it on all clients.
 */
using UnityEngine;

public class GatheringItem : Photon.MonoBehaviour
{
    public GameObject particleEffect;
    public string meleeWeaponName;
    public int[] itemIDs;
    public int itemAmount;

    public int gatheringTimes = 10;

    public void Gather(string meleeWeaponName)
    {
        if (this.meleeWeaponName != meleeWeaponName)
            return;

        if (Inventory.Instance.IsFull())
        {
            print("Inventory is full");
        }
        else
        {
            // Integer Random.Range excludes its upper bound, so the index stays within 0 to
            // Length-1; itemIDs must be non-empty.
            int itemID = itemIDs[UnityEngine.Random.Range(0, itemIDs.Length)];
            Item item = ItemDatabase.Instance.GetItemByID(itemID);
            print("Gathering " + item.name + " with item id : " + itemID);
            item.value = itemAmount;

            Inventory.Instance.AddItem(item);

            // Decremented only when an item is added, so a full inventory doesn't use up a gather.
            gatheringTimes--;
            if (gatheringTimes <= 0)
            {
                PhotonNetwork.Instantiate(particleEffect.name, transform.position, Quaternion.identity, 0);
                // Objects under a "Gathering" parent are identified by sibling index, others by
                // view ID; buffered RPCs also reach clients joining later.
                if (transform.parent != null && transform.parent.name == "Gathering")
                    NetworkMaster.Instance.photonView.RPC("DestroyGathering", PhotonTargets.AllBufferedViaServer, transform.GetSiblingIndex());
                else
                    NetworkMaster.Instance.photonView.RPC("DestroyObject", PhotonTargets.AllBufferedViaServer, photonView.viewID);
            }
                
        }
    }
}
