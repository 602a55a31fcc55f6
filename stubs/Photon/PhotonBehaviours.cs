// Stand-in for Photon PUN's Photon.MonoBehaviour (photonView) and Photon.PunBehaviour (the callbacks PhotonNetwork broadcasts, as empty virtual methods).
namespace Photon;

public class MonoBehaviour : UnityEngine.MonoBehaviour {
    public PhotonView photonView => GetComponent<PhotonView>();
}

public class PunBehaviour : MonoBehaviour {
    public virtual void OnJoinedLobby() { }
    public virtual void OnReceivedRoomListUpdate() { }
    public virtual void OnJoinedRoom() { }
    public virtual void OnLeftRoom() { }
    public virtual void OnDisconnectedFromPhoton() { }
    public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
    public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
    public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
}
