/*
 * Runs the game scene's networking: it spawns the local player at a saved or random position, and
 * on the master client it populates animals and items. The player's position is read at spawn and
 * rewritten every few seconds, either to PlayFab user data or to encrypted local prefs, depending
 * on savePositionOnServer. Push-to-talk on V drives the voice recorder taken from the spawned
 * player. When the app loses focus or pauses, a master client with other players in the room hands
 * the master role to one of them. RPC helpers let clients destroy objects or route scene-object
 * creation through the master.
 */
using UnityEngine;
using System.Collections;
using ControlFreak2;
using PlayFab.ClientModels;
using PlayFab;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(PhotonView))]
public class NetworkMaster : Photon.PunBehaviour {

    /// <summary>
    /// Assigned in Awake, so the last NetworkMaster to wake is the one held here.
    /// </summary>
    public static NetworkMaster Instance { get; private set; }

    /// <summary>
    /// Number of animals SpawnAnimals creates in one pass, not a rate over time.
    /// </summary>
    public int animalsSpawnRate = 5;
    public int respawnTime = 10;
    public float savePlayerPositionTime = 3f;
    public Text debugText;
    public GameObject playerPrefab;
    public Transform[] playerSpawnpoints;
    public GameObject[] animals;
    public Transform[] animalSpawnpoints;
    public SpawnItem[] spawnItems;
    /// <summary>
    /// Selects PlayFab user data (true) or encrypted local prefs (false) for both loading and
    /// saving the position.
    /// </summary>
    public bool savePositionOnServer;

    GUIMaster guiMaster;
    Transform gathering;

    public List<SpawnItem> allSpawnedItems = new List<SpawnItem>();
    PhotonVoiceRecorder voiceRecorder;

    void Awake() {
        Instance = this;
        PhotonNetwork.automaticallySyncScene = true;
        // Both lookups need scene objects named exactly GUIMaster and Gathering, or Awake throws.
        guiMaster = GameObject.Find("GUIMaster").GetComponent<GUIMaster>();
        gathering = GameObject.Find("Gathering").transform;
        // With detection and auto transmit off, voice is sent only while PushToTalk has set
        // Transmit.
        PhotonVoiceSettings.Instance.VoiceDetection = false;
        PhotonVoiceSettings.Instance.AutoTransmit = false;
        PhotonVoiceSettings.Instance.AutoDisconnect = true;
        PhotonVoiceSettings.Instance.AutoConnect = true;
    }

    void Start() {
        CreatePlayer();

        // Only the master populates the world; the others see its objects.
        if (PhotonNetwork.isMasterClient) {
            SpawnAnimals();
            SpawnItems();
        }
    }

    public void Update() {
        // Key down starts transmitting and key up stops it, so talking lasts while V is held.
        if (CF2Input.GetKeyDown(KeyCode.V)) {
            PushToTalk(true);
        } else if (CF2Input.GetKeyUp(KeyCode.V)) {
            PushToTalk(false);
        }
    }

    void OnApplicationFocus(bool hasFocus) {
        if (!hasFocus) {
            // Losing focus and pausing both try to pass the master role to another player.
            StartCoroutine(ChangeHost());
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            StartCoroutine(ChangeHost());
        }
    }

    IEnumerator ChangeHost() {
        if (PhotonNetwork.isMasterClient && PhotonNetwork.otherPlayers.Length > 0) {
            // Each awaited SetDebugText waits one second, so the handover happens about two
            // seconds after the trigger.
            yield return StartCoroutine(SetDebugText("M i host ? " + (PhotonNetwork.isMasterClient ? "Yes i am!" : "No, I am not!")));
            yield return StartCoroutine(SetDebugText(debugText.text = "Changing host to another player..."));
            // The first entry of otherPlayers becomes the new master.
            PhotonNetwork.SetMasterClient(PhotonNetwork.otherPlayers[0]);
        }
    }
    IEnumerator SetDebugText(string text) {
        yield return new WaitForSeconds(1);
        debugText.text = text;
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
        base.OnMasterClientSwitched(newMasterClient);
        StartCoroutine(SetDebugText("M i host ? " + (PhotonNetwork.isMasterClient ? "Yes i am!" : "No, I am not!")));
    }

    public override void OnLeftRoom() {
        if(voiceRecorder != null) {
            voiceRecorder.enabled = false;
            voiceRecorder = null;
        }
    }

    void PushToTalk(bool toggle) {
        if (voiceRecorder != null) {
            voiceRecorder.Transmit = toggle;
            print("Are are talking = " + toggle);
        }
    }

    public override void OnDisconnectedFromPhoton() {
        print("Player Disconnected!");
        PhotonPlayer player = PhotonNetwork.player;
        // Clears the local player's buffered RPCs and networked objects before returning to the
        // main menu scene.
        PhotonNetwork.RemoveRPCs(player);
        PhotonNetwork.DestroyPlayerObjects(player);
        PhotonNetwork.LoadLevel("VastMainMenu");
    }

    public void DeleteLocalPlayerPosition() {
        // Stops SavePlayerPosition, along with any other coroutine on this component, so the keys
        // are not rewritten right after they are deleted.
        StopAllCoroutines();

        if (EncryptedPlayerPrefs.HasKey("PosX")) {
            EncryptedPlayerPrefs.DeleteKey("PosX");
        }
        if (EncryptedPlayerPrefs.HasKey("PosY")) {
            EncryptedPlayerPrefs.DeleteKey("PosY");
        }
        if (EncryptedPlayerPrefs.HasKey("PosZ")) {
            EncryptedPlayerPrefs.DeleteKey("PosZ");
        }
    }

    public IEnumerator Respawn() {
        guiMaster.deathScreen.enabled = true;
        guiMaster.interactiveText.text = "Repsawn in...";
        // With respawnTime 10, the prompt shows first, then after each one-second wait the numbers
        // 10 down to 1, so the player is recreated ten seconds after the call.
        for (int i = respawnTime; i > 0; i--) {
            yield return new WaitForSeconds(1);
            guiMaster.interactiveText.text = i.ToString();
        }
        guiMaster.deathScreen.enabled = false;

        CreatePlayer();
    }

    void CreatePlayer() {
        // In server mode the spawn happens later, inside the PlayFab callback, so CreatePlayer
        // returns before the player exists.
        LoadPlayerPosition();
    }

    void LoadPlayerPosition() {
        Vector3 position = Vector3.zero;

        if (savePositionOnServer) {
            List<string> keys = new List<string> {
                "PlayerPositionX",
                "PlayerPositionY",
                "PlayerPositionZ"
            };

            GetUserDataRequest request = new GetUserDataRequest() {
                Keys = keys
            };

            PlayFabClientAPI.GetUserData(request,
                result => {
                    print("Loading player position completed!");

                    Dictionary<string, UserDataRecord> data = result.Data;
                    // All three keys must be present; a partial record falls back to a random
                    // spawnpoint.
                    if (data.ContainsKey("PlayerPositionX") && data.ContainsKey("PlayerPositionY") && data.ContainsKey("PlayerPositionZ")) {
                        position = new Vector3(float.Parse(data["PlayerPositionX"].Value), float.Parse(data["PlayerPositionY"].Value), float.Parse(data["PlayerPositionZ"].Value));
                    } else {
                        // Random.Range with ints excludes the upper bound, so any index from 0 to
                        // Length - 1 can be picked.
                        position = playerSpawnpoints[Random.Range(0, playerSpawnpoints.Length)].position;
                    }

                    SpawnPlayer(position);
                },
                error => {
                    print("Loading player position failed!");
                    // A failed request still spawns the player, at a random spawnpoint.
                    position = playerSpawnpoints[Random.Range(0, playerSpawnpoints.Length)].position;
                    SpawnPlayer(position);
                },
                null);
        } else {
            // Local mode is synchronous, so the player is spawned before LoadPlayerPosition
            // returns.
            if (EncryptedPlayerPrefs.HasKey("PosX") && EncryptedPlayerPrefs.HasKey("PosY") && EncryptedPlayerPrefs.HasKey("PosZ")) {
                position = new Vector3(EncryptedPlayerPrefs.GetFloat("PosX"), EncryptedPlayerPrefs.GetFloat("PosY"), EncryptedPlayerPrefs.GetFloat("PosZ"));
            } else {
                position = playerSpawnpoints[Random.Range(0, playerSpawnpoints.Length)].position;
            }

            SpawnPlayer(position);
        }
    }

    /// <summary>
    /// Loops until stopped; each SpawnPlayer starts another one for its new controller.
    /// </summary>
    IEnumerator SavePlayerPosition(PlayerController playerController) {
        while (true) {
            yield return new WaitForSeconds(savePlayerPositionTime);

            // A destroyed controller compares equal to null in Unity, and a dead player's position
            // is not stored, so dying does not overwrite the last live position.
            if (playerController != null) {
                if (playerController.health > 0) {
                    Vector3 playerPosition = playerController.myTransform.position;
                    print("Saving player position...");

                    if (savePositionOnServer) {
                        Dictionary<string, string> positionFields = new Dictionary<string, string> {
                        { "PlayerPositionX", playerPosition.x.ToString() },
                        { "PlayerPositionY", playerPosition.y.ToString() },
                        { "PlayerPositionZ", playerPosition.z.ToString() }
                    };

                        UpdateUserDataRequest request = new UpdateUserDataRequest() {
                            Data = positionFields
                        };

                        // The loop does not wait for this request to finish before the next save.
                        PlayFabClientAPI.UpdateUserData(request,
                           result => {
                               print("Saving player position completed!");
                           },
                           error => {
                               print("Saving player position failed!");
                           },
                           null);
                    } else {
                        EncryptedPlayerPrefs.SetFloat("PosX", playerPosition.x);
                        EncryptedPlayerPrefs.SetFloat("PosY", playerPosition.y);
                        EncryptedPlayerPrefs.SetFloat("PosZ", playerPosition.z);
                    }
                }
            }
        }
    }

    void SpawnAnimals() {
        for (int i = 0; i < animalsSpawnRate; i++) {
            string animal = animals[Random.Range(0, animals.Length)].name;
            Transform spawnPoint = animalSpawnpoints[Random.Range(0, animalSpawnpoints.Length)];

            Vector3 randomPoint = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
            // A random offset inside a cube of half-width 0.5 in the spawnpoint's local space, so
            // the spawnpoint's rotation and scale shape the spread.
            randomPoint = spawnPoint.TransformPoint(randomPoint * .5f);

            // This calls the class's own Instantiate RPC method, not Unity's; on the master it
            // creates a room-owned scene object.
            Instantiate(animal, randomPoint, Quaternion.identity, 0, null);
        }
    }

    void SpawnItems() {
        for (int i = 0; i < spawnItems.Length; i++) {
            for (int j = 0; j < spawnItems[i].spawnRate; j++) {
                // Rolls 0 to 100 inclusive, so a dropChance of 30 spawns on 31 of 101 rolls, and
                // 100 or more always spawns.
                int dropChance = Random.Range(0, 101);

                if (dropChance <= spawnItems[i].dropChance) {
                    Vector3 randomPoint = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
                    randomPoint = spawnItems[i].spawnPoints[Random.Range(0, spawnItems[i].spawnPoints.Length)].TransformPoint(randomPoint * 0.5f);

                    Item item = ItemDatabase.Instance.GetItemByID(spawnItems[i].itemID);

                    // Value and armor go along as instantiation data, which PickupItem reads back
                    // in Awake; PUN loads the prefab by this name from Resources.
                    PhotonNetwork.Instantiate(item.model.name, randomPoint, Quaternion.identity, 0, new object[] { item.value, item.armor });
                }
            }
        }
    }

    [PunRPC]
    public void SpawnPlayer(Vector3 position) {
        // A networked spawn owned by the local player, so each client creates only its own.
        PlayerController playerController = PhotonNetwork.Instantiate(playerPrefab.name, position, Quaternion.identity, 0).GetComponent<PlayerController>();
        playerController.name = "My Player";
        // Buffered via the server, so players who join later still receive this player's skin
        // color.
        playerController.photonView.RPC("UpdateSkinColor", PhotonTargets.AllBufferedViaServer, PlayerController.skinColorIndex);

        // Push-to-talk uses the recorder on the freshly spawned player.
        voiceRecorder = playerController.GetComponent<PhotonVoiceRecorder>();
        voiceRecorder.enabled = true;

        //Save Player Position
        StartCoroutine(SavePlayerPosition(playerController));
    }

    [PunRPC]
    public void DestroyObject(int viewID) {
        // Runs on each client that receives it and destroys only that client's copy; the view ID
        // has to resolve locally.
        Destroy(PhotonView.Find(viewID).gameObject);
    }

    [PunRPC]
    public void DestroyGathering(int index) {
        // Addresses a child of Gathering by index, so every client must hold the same children in
        // the same order.
        Destroy(gathering.GetChild(index).gameObject);
    }

    [PunRPC]
    public void Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) {
        // Scene objects belong to the room rather than a player; non-masters forward the same call
        // to the master, which then takes this branch.
        if(PhotonNetwork.isMasterClient) {
            PhotonNetwork.InstantiateSceneObject(prefabName, position, rotation, group, data);
        } else {
            photonView.RPC("Instantiate", PhotonTargets.MasterClient, prefabName, position, rotation, group, data);
        }
    }
    
    [PunRPC]
    public void InstantiateOwned(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) {
        // Creates a local, unnetworked copy loaded from Resources; its PickupItem gets the value
        // and armor through SetItemData.
        GameObject obj = Resources.Load<GameObject>(prefabName);
        Instantiate(obj, position, rotation).GetComponent<PickupItem>().SetItemData(data);
    }
}
