/*
 * A networked pickup that resolves its Item from itemID in Start. It can override that item's
 * value and armor with data from network instantiation or from SetItemData.
 */
using UnityEngine;

public class PickupItem : Photon.MonoBehaviour {

    public int itemID;
    public Item[] Items { get; set; }

    int lastItemValue;
    int lastItemArmor;
    bool hasItemData;
    Item item;

    void Awake() {
        if (photonView.isRuntimeInstantiated) {
            SetItemData(photonView.instantiationData);
        }
    }

    // Value and armor the item carries: network instantiation data, or a dropped item's.
    public void SetItemData(object[] data) {
        // Expects at least two boxed ints, with value first and armor second, matching the order
        // SpawnItems sends.
        lastItemValue = (int)data[0];
        lastItemArmor = (int)data[1];
        hasItemData = true;
    }

    void Start () {
        item = ItemDatabase.Instance.GetItemByID(itemID);
        name = item.name;
	}

    /// <summary>
    /// Leaves the object in place; it freezes physics and turns off the collider.
    /// </summary>
    public void Destroy() {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null) {
            rb.isKinematic = true;
        }

        // Get the collider
        GetComponent<Collider>().enabled = false;
    }

    public Item GetItem() {
        if(hasItemData) {
            item.value = lastItemValue;
            item.armor = lastItemArmor;
        }
        return item;
    }
	
}
