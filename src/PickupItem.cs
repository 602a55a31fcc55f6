using UnityEngine;

public class PickupItem : Photon.MonoBehaviour {

    public int itemID;
    public Item[] Items { get; set; }

    int lastItemValue;
    int lastItemArmor;
    Item item;

    void Awake() {
        if (photonView.isRuntimeInstantiated) {
            lastItemValue = (int)photonView.instantiationData[0];
            lastItemArmor = (int)photonView.instantiationData[1];
        }
    }

    void Start () {
        item = ItemDatabase.Instance.GetItemByID(itemID);
        name = item.name;
	}

    public void Destroy() {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null) {
            rb.isKinematic = true;
        }

        // Get the collider
        GetComponent<Collider>().enabled = false;
    }

    public Item GetItem() {
        if(photonView.isRuntimeInstantiated) {
            item.value = lastItemValue;
            item.armor = lastItemArmor;
        }
        return item;
    }
	
}
