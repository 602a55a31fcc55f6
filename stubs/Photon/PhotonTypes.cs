// Stand-in for Photon PUN's small types (PunRPC, PhotonTargets, CloudRegionCode, PhotonPlayer, RoomInfo, RoomOptions, TypedLobby, PhotonStream, PhotonMessageInfo) and Photon Voice's PhotonVoiceSettings and PhotonVoiceRecorder: plain data.
using System;
using System.Collections.Generic;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, MasterClient, AllBuffered, AllViaServer, AllBufferedViaServer }

public enum CloudRegionCode { eu, us, asia, jp, au, usw, sa, cae }

public class PhotonPlayer {
    public int ID { get; internal set; } = -1;
    public string NickName;
    internal PhotonPlayer(string nickName) => NickName = nickName;
}

// A room as the server keeps it; the lobby's list hands these out.
public class RoomInfo {
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer master;
    int lastActorNumber;
    public string name { get; }
    public int maxPlayers { get; }
    public int playerCount => players.Count;
    internal bool IsFull => maxPlayers > 0 && players.Count >= maxPlayers;

    internal RoomInfo(string name, int maxPlayers) {
        this.name = name;
        this.maxPlayers = maxPlayers;
    }

    internal PhotonPlayer AddPlayer(PhotonPlayer player) {
        player.ID = ++lastActorNumber;
        players.Add(player);
        master ??= player;
        return player;
    }
}

public class RoomOptions {
    public bool IsOpen = true;
    public bool IsVisible = true;
    public byte MaxPlayers;
}

public class TypedLobby {
    public static readonly TypedLobby Default = new TypedLobby();
}

public class PhotonStream {
    readonly List<object> data;
    int currentItem;
    public bool isWriting { get; }

    public PhotonStream(bool write, object[] incomingData) {
        isWriting = write;
        data = new List<object>(incomingData ?? new object[0]);
    }

    public void SendNext(object obj) => data.Add(obj);
    /// <summary>
    /// Past the end this gives null where PUN's stream reads past its data and throws, and neither
    /// call checks isWriting, while PUN logs an error and returns when the stream runs the other
    /// way.
    /// </summary>
    public object ReceiveNext() => currentItem < data.Count ? data[currentItem++] : null;
}

public struct PhotonMessageInfo {
    public PhotonPlayer sender;
    public double timestamp;
    public PhotonView photonView;
}

public class PhotonVoiceSettings {
    public static PhotonVoiceSettings Instance { get; private set; } = new PhotonVoiceSettings();
    public bool AutoConnect = true;
    public bool AutoDisconnect;
    public bool AutoTransmit = true;
    public bool VoiceDetection;

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Init() => EngineStandIn.Resetting += () => Instance = new PhotonVoiceSettings();
}

public class PhotonVoiceRecorder : Photon.MonoBehaviour {
    // True while the microphone would be sent (push to talk).
    public bool Transmit;
}
