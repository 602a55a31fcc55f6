// Stand-in for Photon PUN's PhotonNetwork: a plain in-process server keeping rooms in memory, with this process as its one real client; callbacks arrive in the next frame. Also PhotonServerStandIn (stand-in only): what other players do on that server.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork {
    public static bool autoJoinLobby = true;
    public static bool automaticallySyncScene;
    internal static readonly List<RoomInfo> rooms = new List<RoomInfo>();
    internal static bool connected, insideLobby;
    static readonly Queue<(string, object[])> callbacks = new Queue<(string, object[])>();
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer("");
    public static RoomInfo room { get; private set; }
    public static bool inRoom => room != null;
    public static bool isMasterClient => room != null && room.master == player;
    public static PhotonPlayer[] otherPlayers => room == null ? new PhotonPlayer[0] : room.players.FindAll(p => p != player).ToArray();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Init() {
        EngineStandIn.Dispatching += () => {
            while (callbacks.Count > 0) {
                var (message, args) = callbacks.Dequeue();
                EngineStandIn.Broadcast(message, args);
            }
        };
        EngineStandIn.Resetting += Clear;
    }

    static void Clear() {
        callbacks.Clear();
        autoJoinLobby = true;
        automaticallySyncScene = connected = insideLobby = false;
        rooms.Clear();
        room = null;
        player = new PhotonPlayer("");
        PhotonView.views.Clear();
        PhotonView.lastViewID = 0;
    }

    public static bool ConnectToBestCloudServer(string gameVersion) => Connect();
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) => Connect();

    static bool Connect() {
        if (connected) return false;
        connected = true;
        if (autoJoinLobby) {
            insideLobby = true;
            Broadcast("OnJoinedLobby");
            if (insideLobby) Broadcast("OnReceivedRoomListUpdate");
        }
        return true;
    }

    // Leaves the room if in one (OnLeftRoom), then OnDisconnectedFromPhoton (which may connect again).
    public static void Disconnect() {
        if (!connected) return;
        insideLobby = false;
        if (room != null) {
            RoomInfo left = room;
            room = null;
            left.players.Remove(player);
            if (left.master == player) left.master = left.players.Count > 0 ? left.players[0] : null;
            if (left.players.Count == 0) rooms.Remove(left);
            Broadcast("OnLeftRoom");
        }
        connected = false;
        Broadcast("OnDisconnectedFromPhoton");
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
        if (!connected || room != null) return false;
        if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
        if (FindRoom(roomName) != null) {
            Broadcast("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
            return true;
        }
        RoomInfo created = new RoomInfo(roomName, roomOptions?.MaxPlayers ?? 0);
        rooms.Add(created);
        Enter(created);
        return true;
    }

    public static bool JoinRoom(string roomName) {
        if (!connected || room != null) return false;
        RoomInfo target = FindRoom(roomName);
        if (target == null || target.IsFull) {
            Broadcast("OnPhotonJoinRoomFailed", (object)(target == null ? new object[] { (short)32758, "Game does not exist" } : new object[] { (short)32765, "Game full" }));
        } else {
            Enter(target);
        }
        return true;
    }

    static void Enter(RoomInfo target) {
        insideLobby = false;
        target.AddPlayer(player);
        room = target;
        Broadcast("OnJoinedRoom");
    }

    // The rooms, while in the lobby.
    public static RoomInfo[] GetRoomList() => insideLobby ? rooms.ToArray() : new RoomInfo[0];

    public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer) {
        if (room == null || !room.players.Contains(masterClientPlayer)) return false;
        room.master = masterClientPlayer;
        Broadcast("OnMasterClientSwitched", masterClientPlayer);
        return true;
    }

    // No RPCs are buffered here, so there is nothing to remove.
    public static void RemoveRPCs(PhotonPlayer targetPlayer) { }

    // Destroys the objects that player made with PhotonNetwork.Instantiate.
    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer) {
        foreach (PhotonView view in new List<PhotonView>(PhotonView.views.Values)) {
            if (view != null && view.isRuntimeInstantiated && view.ownerId == targetPlayer?.ID) UnityEngine.Object.Destroy(view.gameObject);
        }
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null) =>
        room == null ? null : Spawn(prefabName, position, rotation, player.ID, data);

    // Like Instantiate, but the object belongs to the room; only the master client may call it.
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) =>
        isMasterClient ? Spawn(prefabName, position, rotation, 0, data) : null;

    internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int ownerId, object[] data) {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null || prefab.GetComponent<PhotonView>() == null) {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". It must be a registered prefab with a PhotonView.");
            return null;
        }
        return EngineStandIn.Instantiate(prefab, position, rotation, clone => {
            foreach (PhotonView view in clone.GetComponentsInChildren<PhotonView>(true)) {
                view.viewID = PhotonView.NewViewID();
                view.ownerId = ownerId;
                view.instantiationData = data;
                view.isRuntimeInstantiated = true;
            }
        });
    }

    internal static RoomInfo FindRoom(string roomName) => rooms.Find(r => r.name == roomName);
    // Callbacks arrive as the server's answers do: in the next frame, not inside the call that caused them.
    internal static void Broadcast(string message, params object[] args) => callbacks.Enqueue((message, args));
}

public static class PhotonServerStandIn {
    // A room made by another player, with playerCount players in it; the lobby gets OnReceivedRoomListUpdate.
    public static void AddRoom(string name, int playerCount, int maxPlayers) {
        if (PhotonNetwork.FindRoom(name) != null) return;
        RoomInfo room = new RoomInfo(name, maxPlayers);
        for (int i = 0; i < playerCount; i++) room.AddPlayer(new PhotonPlayer("Player" + (i + 1)));
        PhotonNetwork.rooms.Add(room);
        if (PhotonNetwork.insideLobby) PhotonNetwork.Broadcast("OnReceivedRoomListUpdate");
    }

    // What another player's PhotonNetwork.Instantiate does on this client: the object is theirs (isMine false).
    public static GameObject Instantiate(string playerName, string prefabName, Vector3 position, Quaternion rotation) {
        PhotonPlayer owner = PhotonNetwork.room?.players.Find(p => p.NickName == playerName);
        return owner == null ? null : PhotonNetwork.Spawn(prefabName, position, rotation, owner.ID, null);
    }

    // Another player joins the room this client is in (OnPhotonPlayerConnected).
    public static void JoinPlayer(string playerName) {
        RoomInfo room = PhotonNetwork.room;
        if (room == null || room.IsFull) return;
        PhotonNetwork.Broadcast("OnPhotonPlayerConnected", room.AddPlayer(new PhotonPlayer(playerName)));
    }
}
