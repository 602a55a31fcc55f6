// Stand-in for uConstruct's building system (physics marker, Photon Cloud building placer and entities manager): plain, no building is ever placed.
namespace uConstruct.Core.Physics {
    public interface IUTCPhysicsIgnored {
        bool ignore { get; }
    }
}

namespace uConstruct.Extensions.PCloudExtension {
    public class PhotonCloudBuildingPlacer : Photon.MonoBehaviour {
        // The building being placed; null while not building (always, here).
        public UnityEngine.GameObject currentBuilding;
        public int currentID, currentSlot;
        public virtual void Awake() { }
        public virtual void Start() { }
        public virtual void Update() {
            GetInputs();
            ApplyControlsToDemoUI();
        }
        public virtual void GetInputs() { }
        public virtual void ApplyControlsToDemoUI() { }
    }

    public class PhotonCloudEntitiesManager {
        public static readonly PhotonCloudEntitiesManager instance = new PhotonCloudEntitiesManager();
        // Would sync the room's buildings; there are none here.
        public void OnJoinedRoom() { }
    }
}
