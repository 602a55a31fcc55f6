/*
 * Adapts the uConstruct Photon building placer to the player. It reports whether a building is in
 * progress and pins the selected ID and slot to 0.
 */
using UnityEngine;
using uConstruct.Extensions.PCloudExtension;

public class PlayerBuilding : PhotonCloudBuildingPlacer {

    public bool IsBuilding {
        get {
            return currentBuilding != null;
        }
    }

    PlayerController playerController;

    public override void Awake() {
        playerController = GetComponent<PlayerController>();
        base.Awake();
    }

    /// <summary>
    /// Overridden with an empty body, so the base Start logic is not run.
    /// </summary>
    public override void Start() {

    }

    public override void GetInputs() {
        currentID = 0;
        currentSlot = 0;
    }

    public override void Update() {
        base.Update();
    }

    public override void ApplyControlsToDemoUI() {

    }
}
