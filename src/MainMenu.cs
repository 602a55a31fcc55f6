/*
 * Drives the lobby menu over Photon: Start connects to the best cloud region, and picking a region
 * disconnects so that the disconnect callback can reconnect to the chosen one. Room-list updates
 * rebuild the server list from a prefab, and each entry's join button is wired to a password check
 * before joining. Creating or joining a room puts the password in the room name after a "[p/]"
 * separator, and a successful join loads the game scene. Failures hide the loading panel, show an
 * error and refresh the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenu : Photon.PunBehaviour {

    public string VERSION = "0.2";

    public GameObject loadingPanel;
    public GameObject createServerPanel;
    public GameObject serverListPanel;
    public Transform serverPrefab;
    public Transform serversParent;
    public InputField serverNameInputField;
    public InputField serverPasswordInputField;
    public InputField playersCountInputField;
    public Slider playersCountSlider;
    public Text errorText;
    /// <summary>
    /// Set only from the region dropdown; read on every disconnect to choose where to reconnect.
    /// </summary>
    ServerRegion serverRegion;

    void Start () {

        // Enable auto join to lobby and auto sync loaded scene
        PhotonNetwork.autoJoinLobby = true;
        // Makes clients in a room load the scene that the master client loads.
        PhotonNetwork.automaticallySyncScene = true;

        // Connect to the nearest server
        PhotonNetwork.ConnectToBestCloudServer(VERSION);

        // Load Skin Colors
        if (EncryptedPlayerPrefs.HasKey("SkinColor")) {
            // Restores the saved skin choice into the static index that NetworkMaster.SpawnPlayer
            // later sends to everyone.
            PlayerController.skinColorIndex = EncryptedPlayerPrefs.GetInt("SkinColor");
        }
    }

    void Update () {

	
	}

    public void OnRegionChanged(Dropdown dropDown) {
        // The cast ties dropdown option order to the ServerRegion values, so option N becomes enum
        // value N. Disconnecting is only the first half; the reconnect happens in
        // OnDisconnectedFromPhoton.
        serverRegion = (ServerRegion)dropDown.value;

        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Runs after any disconnect, including the one OnRegionChanged triggers, and reconnects using
    /// the last picked region.
    /// </summary>
    public override void OnDisconnectedFromPhoton() {
        switch (serverRegion) {
            case ServerRegion.Best:
                PhotonNetwork.ConnectToBestCloudServer(this.VERSION);
                break;
            case ServerRegion.Australia:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.au, this.VERSION);
                break;
            case ServerRegion.Canada:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.cae, this.VERSION);
                break;
            case ServerRegion.Europe:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, this.VERSION);
                break;
            case ServerRegion.Japan:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.jp, this.VERSION);
                break;
            case ServerRegion.Singapore:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.asia, this.VERSION);
                break;
            case ServerRegion.SouthAmerica:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.sa, this.VERSION);
                break;
            case ServerRegion.USEeast:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.us, this.VERSION);
                break;
            case ServerRegion.USWest:
                PhotonNetwork.ConnectToRegion(CloudRegionCode.usw, this.VERSION);
                break;
        }
        // The panel is hidden as soon as the reconnect is requested, not when it completes.
        loadingPanel.SetActive(false);
    }

    public override void OnJoinedLobby() {
        print("Joined lobby");
    }

    public override void OnReceivedRoomListUpdate() {
        // Photon pushes room-list changes while in the lobby, so the list redraws without a tap.
        ListAllServers();
    }

    public override void OnJoinedRoom() {
        print("You joined room");
        // The building extension's entity manager is told about the room before the game scene
        // loads.
        uConstruct.Extensions.PCloudExtension.PhotonCloudEntitiesManager.instance.OnJoinedRoom();
        PhotonNetwork.LoadLevel("TheGame");
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg) {
        ShowErrorText("Creating room failed");
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
        ShowErrorText("Joining room failed");
    }

    public void OnCreateServerTapped() {
        createServerPanel.SetActive(true);
        serverListPanel.SetActive(false);
    }

    public void OnRefreshServerListTapped() {
        ListAllServers();
    }

    public void OnCreateTapped() {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.IsOpen = true;
        roomOptions.IsVisible = true;
        // The slider's float is truncated to a byte, so a value of 8 gives a room for eight
        // players.
        roomOptions.MaxPlayers = (byte)playersCountSlider.value;

        // The password travels inside the room name: name "Camp" with password "abc" gives
        // "Camp[p/]abc", and an empty password gives "Camp[p/]", which PopulateServer later splits
        // apart.
        string serverName = serverNameInputField.text + "[p/]" + serverPasswordInputField.text;

        // Success ends in OnJoinedRoom and failure in OnPhotonCreateRoomFailed; the loading panel
        // stays up until one of them runs.
        PhotonNetwork.CreateRoom(serverName, roomOptions, TypedLobby.Default);
        errorText.text = string.Empty;
        loadingPanel.SetActive(true);
    }

    public void OnBackTapped() {
        createServerPanel.SetActive(false);
        serverListPanel.SetActive(true);
    }

    public void OnSkinColorTapped(int index) {
        PlayerController.skinColorIndex = index;
        EncryptedPlayerPrefs.SetInt("SkinColor", index);
    }

    public void OnPlayersCountValueChanged(int value) {
        // Copies the slider's current value into the text field so both show the same count.
        playersCountInputField.text = playersCountSlider.value.ToString();
    }

    void ListAllServers() {
        // Old entries are removed first so that repeated refreshes do not stack duplicate rows.
        ClearAllServers();
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();

        if (rooms != null && rooms.Length > 0) {
            for (int i = 0; i < rooms.Length; i++) {
                // Each room gets its own prefab copy, which PopulateServer then reparents under
                // the list container.
                Transform server = Instantiate(serverPrefab, serversParent.position, Quaternion.identity);
                PopulateServer(server, rooms[i]);
            }
        }
    }

    void ClearAllServers() {
        foreach (Transform transform in serversParent) {
            Destroy(transform.gameObject);
        }
    }

    void PopulateServer(Transform server, RoomInfo info) {
        // Passing false keeps the prefab's local layout instead of its world position under the
        // container.
        server.SetParent(serversParent, false);
        server.gameObject.SetActive(true);

        Button joinButton = server.FindChild("JoinButton").GetComponent<Button>();
        InputField serverPasswordInputField = server.FindChild("ServerPasswordField").GetComponent<InputField>();

        // Splitting "Camp[p/]abc" yields "Camp" and "abc"; "Camp[p/]" yields "Camp" and an empty
        // string, which marks the room as public.
        string[] serverFullName = info.name.Split(new string[] { "[p/]" }, System.StringSplitOptions.None);
        string serverName = serverFullName[0];
        string serverPassword = serverFullName[1];
        bool isPrivate = !string.IsNullOrEmpty(serverPassword);

        server.FindChild("ServerNameText").GetComponent<Text>().text = serverName;
        server.FindChild("PlayersCountText").GetComponent<Text>().text = info.playerCount.ToString() + "/" + info.maxPlayers;
        // The lambda captures this entry's own password field, name and password, so each join
        // button checks only its own room.
        ListenToEvent(joinButton, EventTriggerType.PointerClick, a => { OnJoinTapped(serverPasswordInputField, serverName, serverPassword, isPrivate); });
    }

    EventTrigger.Entry ListenToEvent(Button button, EventTriggerType eventType, UnityEngine.Events.UnityAction<BaseEventData> callback) {
        // Adds a fresh EventTrigger to the button on each call and registers the callback for the
        // given event type.
        var trigger = button.gameObject.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(callback);
        trigger.triggers.Add(entry);

        return entry;
    }

    void OnJoinTapped(InputField serverPasswordInputField, string serverName, string serverPassword, bool isPrivate) {
        if (isPrivate) {
            // The typed password must be non-empty and match exactly; the room name is then
            // rebuilt in the same form used at creation.
            if (!string.IsNullOrEmpty(serverPasswordInputField.text) && serverPasswordInputField.text == serverPassword) {
                JoinServer(serverName + "[p/]" + serverPassword);
            } else {
                ShowErrorText("Wrong Password!");
            }
        } else {
            // Public rooms were created with an empty password, so their name still ends with the
            // separator.
            JoinServer(serverName + "[p/]");
        }
    }

    void JoinServer(string serverName) {
        errorText.text = string.Empty;
        loadingPanel.SetActive(true);
        PhotonNetwork.JoinRoom(serverName);
    }

    void ShowErrorText(string text) {
        // Hides loading, shows the message and reloads the room list so that stale entries are
        // replaced.
        loadingPanel.SetActive(false);
        errorText.text = text;
        ListAllServers();
    }
}
