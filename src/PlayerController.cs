/*
 * Drives one networked survival character. The owner's copy reads input and moves and animates the
 * body, while every other copy eases toward the state its owner streams. Start caches child
 * objects and, on the owner only, loads saved inventory, ammo, health and hunger; remote copies
 * lose their cameras and are forced into third-person view. Update handles hunger, interaction
 * rays, attacks, shots and reloads, FixedUpdate moves or syncs the rigidbody, and LateUpdate
 * blends animator layers and runs the look and aim IK. Stance, equipment, shots and damage travel
 * as RPCs so each copy runs the same handler, but health and hunger change only on the owner.
 */
using ControlFreak2;
using RootMotion.FinalIK;
using uConstruct.Core.Physics;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Implements IUTCPhysicsIgnored through the ignore property at the end of the class.
/// </summary>
public class PlayerController : Photon.MonoBehaviour, IUTCPhysicsIgnored
{
    /// <summary>
    /// Seconds of continuous aiming before the aim IK solver starts running; LateUpdate counts
    /// aimWeight up to it at one unit per second.
    /// </summary>
    public const float AIMTRANSITIONTIME = 0.25f;
    public static int skinColorIndex;

    /// <summary>
    /// Assigned only in Start on the copy this client owns, so it refers to the local player;
    /// remote copies never set it.
    /// </summary>
    public static PlayerController Instance { get; private set; }
    public ViewMode viewMode;
    public LayerMask interactiveLayerMask;
    public GameObject deadBody;
    public Weapon[] weapons;
    public FootStep[] footSteps;

    public SkinnedMeshRenderer bodySkinRenderer;
    public SkinnedMeshRenderer armSkinRenderer;
    public Material[] bodySkinMaterials;
    public Material[] armSkinMaterials;

    public GameObject bloodEffect;

    public AudioClip punchSFX;
    public AudioClip gotHitSFX;
    public AudioClip dieSFX;

    private NetworkMaster networkMaster;
    private GUIMaster guiMaster;
    private CameraController cameraController;
    private PlayerBuilding playerBuilding;
    private WeaponSwayScript weaponSway;

    public Weapon EquippedWeapon
    {
        // Throws when nothing is equipped, because the index is then -1; check IsHoldingWeapon
        // first.
        get { return this.weapons[this.equippedWeaponIndex]; }
    }

    public bool IsHoldingWeapon
    {
        get { return this.equippedWeaponIndex != -1; }
    }

    public bool IsMoving { get; private set; }

    public bool IsGrounded
    {
        get { return this.isGrounded; }
    }

    public bool IsRunning
    {
        get { return this.isRunning; }
    }

    public bool IsAiming
    {
        // True only when a weapon is held, the aim flag set by EquipWeapon is on, and the player
        // has toggled ready-to-aim with F or is scoping with G. A melee weapon leaves isAiming
        // false, so it never counts as aiming.
        get { return this.IsHoldingWeapon && this.isAiming && (this.isReadyToAim || this.isScoping); }
    }

    public bool IsMine
    {
        get { return this.photonView.isMine; }
    }

    internal Inventory inventory;

    internal GameObject fpsCameraHolder;
    internal GameObject tpsCameraHolder;

    private GameObject fpsControllerChild;
    private GameObject tpsControllerChild;
    private Transform cameraControllerTransform;

    internal Transform fpsCameraTransform;
    internal Transform tpsCameraTransform;

    private Transform tpsController;
    public Transform equipment;
    internal Transform myTransform;

    private Rigidbody myRigidbody;
    private Animator fpsAnimator;
    private Animator tpsAnimator;
    private AimIK aimIK;
    private LookAtIK lookAtIK;
    public AudioSource myAudioSource;
    private FootStep currentFootStep;
    private Image crosshair;
    /// <summary>
    /// On the owner this is a point 20 units ahead of the camera rig; on remote copies it eases
    /// toward lastLookAtTargetPosition, the value streamed by the owner.
    /// </summary>
    private Vector3 lookAtTargetPosition;
    private Vector3 lastLookAtTargetPosition;
    /// <summary>
    /// Last position, velocity and yaw received in OnPhotonSerializeView; SyncPlayerMovement eases
    /// the remote copy toward them.
    /// </summary>
    private Vector3 lastPlayerPosition;
    private Vector3 lastPlayerVelocity;
    /// <summary>
    /// Hit point of the current shot, or the world origin when the ray hit nothing; HandleImpact
    /// spawns the bullet prefab here.
    /// </summary>
    private Vector3 bulletPosition;
    private int sprayBulletsCount;
    /// <summary>
    /// Animator parameter IDs, filled once in Start so the per-frame Set calls skip string hashing.
    /// </summary>
    private int horizontalHash;
    private int verticalHash;
    private int isRunningHash;
    private int isAimingHash;
    private int isAttackingHash;
    private int isReloadingHash;
    private int gotHitHash;
    private int dieHash;
    private int equippedWeaponIndexHash;
    private float minJumpVelocity;
    private float maxJumpVelocity;
    private float lastPlayerRotationY;
    private float horizontal;
    private float vertical;
    /// <summary>
    /// Weights of animator layers 1, 2 and 3 (fist, melee, gun), eased each LateUpdate toward 0 or
    /// 1.
    /// </summary>
    private float fistWeight;
    private float meleeWeight;
    private float gunWeight;
    private float aimWeight;
    /// <summary>
    /// Time.time values before which the next shot, or the next punch or melee swing, may not
    /// start.
    /// </summary>
    private float nextFireTime;
    private float nextAttackTime;
    private bool isGrounded;
    /// <summary>
    /// Stance flags are changed by the RPC handlers so every copy agrees;
    /// isAlreadyApplyingDamageOverTime keeps a second hunger-damage coroutine from starting.
    /// </summary>
    internal bool isRisingFist, isMeleeReady, isAiming, isReadyToAim, isScoping, isRunning, isJumping, isAlreadyApplyingDamageOverTime;

    /// <summary>
    /// A contact whose normal is within this many degrees of straight up counts as ground in
    /// OnCollisionStay.
    /// </summary>
    [Range(0, 90)]
    public float maxSlope = 45f;
    public float walkSpeed = 1.5f, runSpeed = 3.5f;
    public float strafeSpeed = 1f;
    public float turnSpeed = 4f, aimSpeed = 5f, scopeSpeed = 5f;
    /// <summary>
    /// Update writes minJumpHeight and maxJumpHeight directly into the rigidbody's vertical
    /// velocity; CalculateJumpVelocity derives separate velocities from them and timeToJumpApex.
    /// </summary>
    public float minJumpHeight = 1f, maxJumpHeight = 4f, timeToJumpApex = .4f;
    public float pickUpDistance = 2f;
    public float punchHitDistance = 2f;
    public float punshAttackTime = 2f, punchHitDelay = 2f;
    public float dropDistance = 2f;
    public int punchHitDamage = 10;
    public float health = 100f;
    public float hunger = 100f;
    /// <summary>
    /// Hunger drops hungerSpeed points per second; once it reaches 0, hungerDamage health is lost
    /// every hungerDamageTime seconds.
    /// </summary>
    public float hungerSpeed = 5f;
    public int hungerDamage = 2;
    public float hungerDamageTime = 2f;
    public float damageDuration = 0.1f;

    /// <summary>
    /// -1 means empty hands; any other value indexes weapons.
    /// </summary>
    private int equippedWeaponIndex = -1;

    private void Start()
    {
        this.myTransform = transform;
        // FindChild gives null when the named child is missing, and each result below is used at
        // once, so the prefab must contain every one of these names.
        this.cameraControllerTransform = myTransform.FindChild("CameraController");
        this.cameraController = this.cameraControllerTransform.GetComponent<CameraController>();

        // FPS Stuff
        this.fpsCameraHolder = this.cameraControllerTransform.FindChild("FPSCameraHolder").gameObject;
        Transform fps = fpsCameraHolder.transform.FindChild("FPSController");
        this.weaponSway = fps.GetComponent<WeaponSwayScript>();
        
        this.fpsControllerChild = fps.FindChild("FpsArmsArmature").gameObject;

        // TPS Stuff
        this.tpsController = this.myTransform.FindChild("TPSController");
        this.tpsControllerChild = this.tpsController.FindChild("TPSControllerChild").gameObject;
        this.tpsCameraHolder = this.cameraControllerTransform.FindChild("TPSCameraHolder").gameObject;
        this.aimIK = this.tpsController.GetComponent<AimIK>();
        this.lookAtIK = this.tpsController.GetComponent<LookAtIK>();

        // NetworkMaster, GUIMaster, Crosshair and, on the owner, InventoryCanvas must exist in the
        // scene under these names, since the Find results are used without a check.
        this.networkMaster = GameObject.Find("NetworkMaster").GetComponent<NetworkMaster>();
        this.guiMaster = GameObject.Find("GUIMaster").GetComponent<GUIMaster>();

        this.myRigidbody = GetComponent<Rigidbody>();
        this.myAudioSource = this.myTransform.FindChild("PlayerSounds").GetComponent<AudioSource>();
        this.playerBuilding = this.GetComponent<PlayerBuilding>();
        
        this.fpsAnimator = fps.GetComponent<Animator>();
        this.tpsAnimator = this.tpsController.GetComponent<Animator>();

        this.horizontalHash = Animator.StringToHash("Horizontal");
        this.verticalHash = Animator.StringToHash("Vertical");
        this.isRunningHash = Animator.StringToHash("IsRunning");
        this.isAimingHash = Animator.StringToHash("IsAiming");
        this.isAttackingHash = Animator.StringToHash("IsAttacking");
        this.isReloadingHash = Animator.StringToHash("IsReloading");
        this.gotHitHash = Animator.StringToHash("GotHit");
        this.dieHash = Animator.StringToHash("IsDead");
        this.equippedWeaponIndexHash = Animator.StringToHash("EquippedWeaponIndex");

        this.crosshair = GameObject.Find("Crosshair").GetComponent<Image>();

        // Both IK components are disabled so they do not solve on their own; LateUpdate calls
        // their solvers by hand after the layer weights are set.
        aimIK.Disable();
        lookAtIK.Disable();
        // The camera controller must be initialized before its fpsCamera and tpsCamera are read
        // just below.
        this.cameraController.Initialize();

        this.fpsCameraTransform = cameraController.fpsCamera.transform;
        this.tpsCameraTransform = cameraController.tpsCamera.transform;

        // Only the client that owns this photon view runs local-player setup; every other client
        // treats the object as a remote puppet.
        if (IsMine)
        {
            Instance = this;
            this.ActivateCamera();
            // Layer 4 starts at full weight on both animators; Die sets it back to 0.
            this.fpsAnimator.SetLayerWeight(4, 1);

            this.inventory = GameObject.Find("InventoryCanvas").GetComponent<Inventory>();

            // The saved inventory loads first, and the hammer is granted only when no inventory
            // key exists yet, so a returning player does not get another one.
            this.inventory.LoadLocalInventoryItems();

            if (!EncryptedPlayerPrefs.HasKey("InventoryItems"))
                this.inventory.AddItem(ItemDatabase.Instance.GetItemByID(this.inventory.hammerID));

            // Ammo counts load next; health and hunger then start from saved values when present
            // and from 100 otherwise, and the HUD is refreshed after each.
            AmmoHandler.LoadAll();

            // Load player overall health
            if (EncryptedPlayerPrefs.HasKey("Health"))
                this.health = EncryptedPlayerPrefs.GetFloat("Health");
            else
                this.health = 100;

            this.guiMaster.UpdateHealth(this.health);

            // Load player hunger
            if (EncryptedPlayerPrefs.HasKey("Hunger"))
                this.hunger = EncryptedPlayerPrefs.GetFloat("Hunger");
            else
                this.hunger = 100;

            this.guiMaster.UpdateHunger(this.hunger);

            this.guiMaster.OnToggleBloomEffects(this.guiMaster.bloomEffectsToggle);
            this.guiMaster.OnToggleColorEffects(this.guiMaster.colorEffectsToggle);
            // The loading screen is removed only after the local player is fully set up.
            Destroy(GameObject.Find("LoadingCanvas"));
        }

        else
        {
            // A remote copy keeps no audio listener or camera rig, so the scene has a single
            // listener and rig, the local player's. Forcing TPS makes view-dependent code such as
            // the muzzle flash in Shoot use the third-person model.
            Destroy(GetComponent<AudioListener>());
            Destroy(this.cameraController.gameObject);
            this.viewMode = ViewMode.TPS;
        }

        this.tpsAnimator.SetLayerWeight(4, 1);
        // Runs on every copy once the view is set up.
        this.CalculateJumpVelocity();
    }

    private void Update()
    {
        // Horizontal velocity is cleared each frame so only MovePosition in FixedUpdate moves the
        // body sideways; vertical velocity is kept for gravity and jumps.
        this.myRigidbody.velocity = new Vector3(0, this.myRigidbody.velocity.y, 0);

        if (IsMine)
        {
            // Hunger drains on the owner even while paused, because the pause check comes later.
            // Example: at hungerSpeed 5, a full 100 runs out in 20 seconds.
            this.hunger -= this.hungerSpeed * Time.deltaTime;
            this.guiMaster.UpdateHunger(this.hunger);

            // Hunger is held at 0 and the damage coroutine starts only once; its flag stays set
            // until hunger rises above 0 again.
            if (this.hunger <= 0)
            {
                this.hunger = 0;
                this.guiMaster.UpdateHunger(this.hunger);

                if (!this.isAlreadyApplyingDamageOverTime)
                    this.StartCoroutine(this.ApplyDamageOverTime(this.hungerDamage));
            }

            // H deals 20 damage with the hit reaction, through the same ApplyDamage path a network
            // hit uses.
            if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.H))
                ApplyDamage(20, true);

            // While paused, Update returns before any input is read and before
            // UpdatePlayerAnimation runs.
            if (GUIMaster.isPaused)
                return;

            if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.I))
            {
                this.inventory.Toggle();

                // Opening with the key calls Hide(false); the looting path below calls Hide(true)
                // instead.
                if (this.inventory.IsOpen)
                    this.inventory.Hide(false);
            }

            // With the inventory open the character freezes: movement input is zeroed so the
            // animators settle to idle, and FixedUpdate skips movement as well.
            if (this.inventory.IsOpen)
            {
                this.horizontal = this.vertical = 0;
                this.isRunning = false;
                this.UpdatePlayerAnimation();
                return;
            }

            // F toggles the stance that fits what is held: melee ready, ready to aim with a gun,
            // or raised fists when empty-handed. Buffered RPCs let players who join later replay
            // the same toggles.
            if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.F))
            {
                if (this.IsHoldingWeapon)
                {
                    if (this.EquippedWeapon.isMelee)
                        this.photonView.RPC("MeleeReady", PhotonTargets.AllBuffered);

                    else
                        this.photonView.RPC("GetReadyToAim", PhotonTargets.AllBuffered);
                }

                else
                    this.photonView.RPC("RiseFist", PhotonTargets.AllBuffered);
            }

            // G toggles scoping, which also satisfies IsAiming while a weapon is held.
            if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.G))
                this.photonView.RPC("Scope", PhotonTargets.AllBuffered);

            this.horizontal = ControlFreak2.CF2Input.GetAxis("Horizontal");
            this.vertical = ControlFreak2.CF2Input.GetAxis("Vertical");

            this.IsMoving = (this.horizontal != 0 || this.vertical != 0);
            // Running needs Shift, forward input and no sideways input; any strafe falls back to
            // walking.
            this.isRunning = ControlFreak2.CF2Input.GetKey(KeyCode.LeftShift) &&
                             this.vertical > 0 && this.horizontal == 0;

            // A jump starts only on the frame Space is pressed while grounded, by setting the
            // upward velocity to maxJumpHeight. Example with the defaults: pressing sets
            // velocity.y to 4.
            this.isJumping = ControlFreak2.CF2Input.GetKeyDown(KeyCode.Space) && this.isGrounded;
            float jumpValue = this.myRigidbody.velocity.y;

            if (this.isJumping)
                jumpValue = this.maxJumpHeight;

            // Releasing Space while still rising faster than minJumpHeight cuts the speed to
            // minJumpHeight, so a short tap gives a lower jump. Example: released at 2.5, the
            // upward velocity drops to 1.
            if (ControlFreak2.CF2Input.GetKeyUp(KeyCode.Space) && jumpValue > this.minJumpHeight)
                jumpValue = this.minJumpHeight;

            // The whole velocity is replaced by a vertical one; the horizontal parts were already
            // zeroed above.
            this.myRigidbody.velocity = Vector3.up * jumpValue;

            if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Tab))
                SwitchCamera();

            // The ray starts at the player's pivot raised by the camera height offset and follows
            // the active camera's forward direction.
            Transform cameraTransform = this.viewMode == ViewMode.FPS ? this.fpsCameraTransform : this.tpsCameraTransform;
            Vector3 cameraForward = cameraTransform.forward;

            Vector3 playerForward = this.myTransform.position + Vector3.up * this.cameraController.heightOffset;
            Debug.DrawRay(playerForward, cameraForward * 20f, Color.red);
            RaycastHit hit;

            // Only objects on interactiveLayerMask within 20 units are hit, and a prompt then also
            // needs the hit object's pivot, not the hit point, within pickUpDistance of the
            // player's pivot.
            if (Physics.Raycast(playerForward, cameraForward, out hit, 20, interactiveLayerMask))
            {
                float distance = Vector3.Distance(myTransform.position, hit.transform.position);

                if (distance <= this.pickUpDistance)
                {
                    string tag = hit.transform.tag;
                    string name = hit.transform.name;

                    if (tag == "Player")
                        this.guiMaster.interactiveText.text = "Press grab to loot the body";
                    else
                        this.guiMaster.interactiveText.text = "Press grab to pick up the " + name;

                    if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.E))
                    {
                        switch (tag)
                        {
                            // Picking up needs free inventory space. The pickup is destroyed
                            // locally and its item added, then every client, later joiners
                            // included, destroys the networked object by its view ID.
                            case "Pickable":

                                PickupItem pickupItem = hit.transform.GetComponent<PickupItem>();

                                if (!this.inventory.IsFull())
                                {
                                    this.guiMaster.interactiveText.text = string.Empty;
                                    pickupItem.Destroy();
                                    this.inventory.AddItem(pickupItem.GetItem());

                                    this.networkMaster.photonView.RPC("DestroyObject", PhotonTargets.AllBuffered,
                                        hit.transform.GetComponent<PhotonView>().viewID);
                                }

                                else
                                    print("Inventory is full!");

                                break;

                            // Looting takes every item from the body, clears the body for
                            // everyone, creates as many looting slots as there were items and
                            // fills them in order.
                            case "Player":

                                Transform playerRoot = hit.transform.root;
                                PlayerLoots playerLoots = playerRoot.GetComponent<PlayerLoots>();
                                Item[] items = playerLoots.Items;

                                playerLoots.photonView.RPC("ClearItems", PhotonTargets.AllBuffered);
                                this.inventory.AddLootingItems(items.Length);

                                for (int i = 0; i < items.Length; i++)
                                    this.inventory.AddItem(items[i], i, SlotContainer.Looting);

                                this.inventory.Toggle();

                                // When the looting view opens, movement freezes and the frame ends
                                // here, as with the open inventory.
                                if (this.inventory.IsOpen)
                                {
                                    this.inventory.Hide(true);

                                    this.horizontal = this.vertical = 0;
                                    this.isRunning = false;
                                    this.UpdatePlayerAnimation();
                                    return;
                                }

                                break;

                            default:

                                this.guiMaster.interactiveText.text = string.Empty;
                                break;
                        }
                    }
                }

                else
                    this.guiMaster.interactiveText.text = string.Empty;
            }

            else
                this.guiMaster.interactiveText.text = string.Empty;

            // The second ray uses no layer mask and reaches the weapon's hitDistance, or
            // punchHitDistance with empty hands. It overwrites hit, and hit.transform is null when
            // nothing is in range.
            Physics.Raycast(playerForward, cameraForward, out hit,
                this.IsHoldingWeapon ? this.EquippedWeapon.hitDistance : this.punchHitDistance);

            // Attacks and shots are ignored while the building component is in build mode.
            if (!playerBuilding.IsBuilding)
            {
                if (ControlFreak2.CF2Input.GetMouseButtonDown(0))
                {
                    // A click punches with fists raised or swings a ready melee weapon, but only
                    // after the previous attack's cooldown has passed.
                    if ((this.isRisingFist && Time.time > this.nextAttackTime) ||
                       (this.isMeleeReady && Time.time > this.nextAttackTime))
                    {
                        this.photonView.RPC("PunchOrMelee", PhotonTargets.AllBuffered);

                        // Animation and sound start now through the RPC, while damage and effects
                        // come later from HandleImpact after the hit delay.
                        if (hit.transform != null)
                        {
                            if (this.isRisingFist)
                                StartCoroutine(this.HandleImpact(hit, hit.point));

                            else
                                StartCoroutine(this.HandleImpact(hit, hit.point));
                        }

                        // Example: with punshAttackTime 2, a punch at 10 s blocks the next one
                        // until after 12 s.
                        if (this.isRisingFist)
                            this.nextAttackTime = Time.time + this.punshAttackTime;

                        else
                            this.nextAttackTime = Time.time + this.EquippedWeapon.attackTime;
                    }
                }

                // Holding the button while aiming fires repeatedly, one shot per fireRate.
                if (ControlFreak2.CF2Input.GetMouseButton(0) && this.IsAiming)
                {
                    // With an empty magazine, the empty sound is sent at most once per fireRate
                    // rather than every frame.
                    if (this.EquippedWeapon.ammo.currentAmmo <= 0)
                    {
                        if (Time.time > this.nextFireTime)
                        {
                            this.photonView.RPC("OutOfAmmo", PhotonTargets.All);
                            print("No ammo");
                            this.nextFireTime = Time.time + this.EquippedWeapon.fireRate;
                        }
                    }

                    else
                    {
                        // Shots wait while the Reload state plays on layer 3 of the third-person
                        // animator, which runs on every copy.
                        if (Time.time > this.nextFireTime && !this.IsPlaying(3, "Reload"))
                        {
                            this.bulletPosition = hit.transform == null ? Vector3.zero : hit.point;
                            this.Fire(hit);
                        }
                    }
                }

                // Releasing the button resets the count of shots in the current burst.
                if (ControlFreak2.CF2Input.GetMouseButtonUp(0))
                    this.sprayBulletsCount = 0;

                if (CF2Input.GetKeyDown(KeyCode.R))
                    this.Reload();
            }
        }

        // Also runs for remote copies, where horizontal, vertical and isRunning come from the
        // stream.
        this.UpdatePlayerAnimation();
    }

    /// <summary>
    /// The owner moves the rigidbody from input unless the inventory is open; remote copies ease
    /// toward the owner's streamed state. Nothing moves while paused.
    /// </summary>
    private void FixedUpdate()
    {
        if (GUIMaster.isPaused)
            return;

        if (IsMine)
        {
            if (!this.inventory.IsOpen)
                this.UpdatePlayerMovement();
        }

        else
            this.SyncPlayerMovement();
    }

    private void LateUpdate()
    {
        if (GUIMaster.isPaused)
            return;

        // Weights move at aimSpeed per second, so with aimSpeed 5 a layer goes from 0 to 1 in 0.2
        // s. No two of the fist, melee and gun targets are 1 at the same time, so the stances
        // cross-fade.
        float speed = this.aimSpeed * Time.deltaTime;

        if (this.IsHoldingWeapon)
        {
            this.fistWeight = Mathf.MoveTowards(this.fistWeight, 0, speed);

            if (this.weapons[this.equippedWeaponIndex].isMelee)
            {
                this.meleeWeight = Mathf.MoveTowards(this.meleeWeight, this.isMeleeReady ? 1 : 0, speed);
                this.gunWeight = Mathf.MoveTowards(this.gunWeight, 0, speed);
            }

            else
            {
                this.meleeWeight = Mathf.MoveTowards(this.meleeWeight, 0, speed);
                this.gunWeight = Mathf.MoveTowards(this.gunWeight, this.isAiming ? 1 : 0, speed);
            }
        }

        else
        {
            this.fistWeight = Mathf.MoveTowards(this.fistWeight, this.isRisingFist ? 1 : 0, speed);
            this.meleeWeight = Mathf.MoveTowards(this.meleeWeight, 0, speed);
            this.gunWeight = Mathf.MoveTowards(this.gunWeight, 0, speed);
        }

        if (IsMine)
        {
            // The owner looks at a point 20 units ahead of the camera rig; this value is streamed
            // so remote copies turn their heads the same way.
            this.lookAtTargetPosition = this.cameraControllerTransform.position +
                                        this.cameraControllerTransform.forward * 20.0f;

            this.fpsAnimator.SetLayerWeight(1, this.fistWeight);
            this.fpsAnimator.SetLayerWeight(2, this.meleeWeight);
            this.fpsAnimator.SetLayerWeight(3, this.gunWeight);

            // The crosshair shows only while aiming and uses the equipped weapon's sprite.
            if (this.IsHoldingWeapon)
            {
                this.crosshair.enabled = IsAiming;
                this.crosshair.sprite = EquippedWeapon.crosshair;
            }

            else
                this.crosshair.enabled = false;
        }

        this.tpsAnimator.SetLayerWeight(1, this.fistWeight);
        this.tpsAnimator.SetLayerWeight(2, this.meleeWeight);
        this.tpsAnimator.SetLayerWeight(3, this.gunWeight);

        // LookAtIK is solved every frame on every copy after the layer weights are set, since the
        // component was disabled in Start.
        this.lookAtIK.solver.SetIKPosition(lookAtTargetPosition);
        this.lookAtIK.solver.Update();

        // Aim IK solves only once IsAiming has held for AIMTRANSITIONTIME: aimWeight rises one
        // unit per second up to 0.25, so about 0.25 s, and any frame without aiming resets it to
        // 0.
        if (IsAiming)
        {
            this.aimWeight = Mathf.MoveTowards(this.aimWeight, AIMTRANSITIONTIME, Time.deltaTime);

            if (this.aimWeight >= AIMTRANSITIONTIME)
            {
                this.aimIK.solver.SetIKPosition(lookAtTargetPosition);
                this.aimIK.solver.Update();
            }
        }

        else
            this.aimWeight = 0f;
    }

    /// <summary>
    /// The footstep set comes from the first entry whose tag equals the touched object's tag; when
    /// none matches, the previous set stays.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        foreach (var item in this.footSteps)
        {
            if (item.tag == collision.transform.tag)
            {
                this.currentFootStep = item;
                break;
            }
        }
    }

    /// <summary>
    /// Grounded once any contact normal is less than maxSlope degrees from straight up. Example: a
    /// 30° slope has normals 30° off vertical, which counts under the default 45.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {
        foreach (var item in collision.contacts)
        {
            var angle = Vector3.Angle(item.normal, Vector3.up);

            if (angle < this.maxSlope)
            {
                this.isGrounded = true;
                break;
            }
        }
    }

    /// <summary>
    /// Leaving any collider clears the grounded flag until the next OnCollisionStay sets it again.
    /// </summary>
    private void OnCollisionExit(Collision collision)
    {
        this.isGrounded = false;
    }

    /// <summary>
    /// Index 0 picks a random right-foot clip and any other index a left-foot clip; nothing plays
    /// until a collision has chosen a footstep set.
    /// </summary>
    public void PlayFootStepSound(int index)
    {
        if (this.currentFootStep != null)
        {
            AudioClip[] samples = index == 0 ? this.currentFootStep.rightFootSoundEffects : this.currentFootStep.leftFootSoundEffects;
            this.myAudioSource.PlayOneShot(samples[UnityEngine.Random.Range(0, samples.Length)]);
        }
    }

    public void SwitchCamera()
    {
        this.viewMode = this.viewMode == ViewMode.FPS ? ViewMode.TPS : ViewMode.FPS;
        this.ActivateCamera();
    }

    /// <summary>
    /// FPS shows the first-person camera and arms and hides the third-person rig and body; TPS does
    /// the reverse, but enables the third-person camera holder only on the owner. The holder's x
    /// offset is cleared in FPS, and in TPS it is aimOffset while aiming, with y and z set to 0.
    /// </summary>
    public void ActivateCamera()
    {
        if (this.viewMode == ViewMode.FPS)
        {
            this.fpsCameraTransform.gameObject.SetActive(true);
            this.tpsCameraHolder.SetActive(false);

            this.fpsControllerChild.SetActive(true);
            this.tpsControllerChild.SetActive(false);

            this.tpsCameraHolder.transform.localPosition = 
                new Vector3(0, this.tpsCameraHolder.transform.localPosition.y, this.tpsCameraHolder.transform.localPosition.z);
        }

        else
        {
            this.fpsCameraTransform.gameObject.SetActive(false);
            this.tpsCameraHolder.SetActive(IsMine);

            this.fpsControllerChild.SetActive(false);
            this.tpsControllerChild.SetActive(true);

            this.tpsCameraHolder.transform.localPosition =
                new Vector3(this.IsAiming ? this.cameraController.aimOffset : 0, 0, 0);
        }
    }

    /// <summary>
    /// The choice goes buffered to all clients so later joiners show the same clothes.
    /// </summary>
    public void Wear(string itemName, int itemType)
    {
        print("wearing " + itemName);
        this.photonView.RPC("WearClothes", PhotonTargets.AllBuffered, itemName, itemType);
    }

    /// <summary>
    /// Turns a weapon name into an index. An empty name, the name of the weapon already held, or a
    /// name not in weapons all give -1, which leaves the hands empty.
    /// </summary>
    public void Equip(string weaponName)
    {
        int index = -1;

        if (weaponName != string.Empty)
        {
            if (this.equippedWeaponIndex != -1 && this.EquippedWeapon.weaponName == weaponName)
                index = -1; // Toggle on/off weapon if it is already equipped (deselect weapon fix!)
            else
            {
                for (int i = 0; i < this.weapons.Length; i++)
                {
                    if (this.weapons[i].weaponName == weaponName)
                    {
                        index = i;
                        break;
                    }
                }
            }
        }

        // The index is set locally and then sent buffered; EquipWeapon sets it again on every copy
        // and resets the stance flags.
        this.equippedWeaponIndex = index;
        this.photonView.RPC("EquipWeapon", PhotonTargets.AllBuffered, this.equippedWeaponIndex);
    }

    /// <summary>
    /// A building object is only logged here.
    /// </summary>
    public void Equip(GameObject building)
    {
        print("You are building " + building);
    }

    /// <summary>
    /// Tops up the equipped gun from matching ammo stacks in inventory order. A stack larger than
    /// the gap fills the magazine and the loop stops; a smaller or equal stack is used up and
    /// destroyed, and the next is tried. Example: maximum 30, current 5, stacks of 10 and 40: the
    /// first is used up (15), the second gives 15 and keeps 25.
    /// </summary>
    public void Reload()
    {
        if (this.IsHoldingWeapon && !this.EquippedWeapon.isMelee)
        {
            if (this.EquippedWeapon.ammo.currentAmmo < this.EquippedWeapon.ammo.maximumAmmo)
            {
                bool hasValidAmmo = false;

                foreach (var slot in this.inventory.InventorySlots)
                {
                    if (slot.IsEmpty)
                        continue;

                    var item = slot.ItemData.Item;

                    // Only Use-type items whose name equals the weapon's ammo name count as ammo.
                    if (item.type == ItemType.Use && item.name == this.EquippedWeapon.ammo.name)
                    {
                        hasValidAmmo = true;
                        var missingAmmo = this.EquippedWeapon.ammo.maximumAmmo - this.EquippedWeapon.ammo.currentAmmo;

                        if (item.value > missingAmmo)
                        {
                            this.EquippedWeapon.ammo.currentAmmo += missingAmmo;
                            item.value -= missingAmmo;
                            slot.ItemData.UpdateItemCountText();
                            break;
                        }

                        else
                        {
                            this.EquippedWeapon.ammo.currentAmmo += item.value;
                            slot.ItemData.Destroy();
                        }
                    }
                }

                // Ammo and inventory are saved and the reload animation is sent only if a matching
                // stack was found; otherwise the empty sound plays for everyone.
                if (hasValidAmmo)
                {
                    this.photonView.RPC("ReloadWeapon", PhotonTargets.All);
                    AmmoHandler.SaveAll();
                    this.inventory.SaveLocalInventoryItems();
                }

                else
                    this.photonView.RPC("OutOfAmmo", PhotonTargets.All);
            }

            else
                print("Full ammo");
        }
    }

    /// <summary>
    /// Reloads from one given stack, using the same fill-or-use-up rule as the parameterless
    /// Reload, and saves the ammo counts through AmmoHandler.
    /// </summary>
    public void Reload(ItemData itemData)
    {
        if (this.IsHoldingWeapon && !this.EquippedWeapon.isMelee)
        {
            if (this.EquippedWeapon.ammo.currentAmmo < this.EquippedWeapon.ammo.maximumAmmo)
            {
                var item = itemData.Item;

                if (item.name == this.EquippedWeapon.ammo.name)
                {
                    // An empty stack does nothing; the reload animation is sent before the counts
                    // change.
                    if (item.value > 0)
                    {
                        this.photonView.RPC("ReloadWeapon", PhotonTargets.All);
                        var missingAmmo = this.EquippedWeapon.ammo.maximumAmmo - this.EquippedWeapon.ammo.currentAmmo;

                        if (item.value > missingAmmo)
                        {
                            this.EquippedWeapon.ammo.currentAmmo += missingAmmo;
                            item.value -= missingAmmo;
                            itemData.UpdateItemCountText();
                        }

                        else
                        {
                            this.EquippedWeapon.ammo.currentAmmo += item.value;
                            itemData.Destroy();
                        }

                        AmmoHandler.SaveAll();
                    }
                }

                else
                    print("The ammo doesn't match the current equipped weapon");

            }

            else
                print("Full ammo");
        }
    }

    /// <summary>
    /// Each shot plays for everyone through the unbuffered Shoot RPC, schedules its impact, sets
    /// the cooldown, and spends and saves one round.
    /// </summary>
    private void Fire(RaycastHit hit)
    {
        this.photonView.RPC("Shoot", PhotonTargets.All);

        if (hit.transform != null)
            StartCoroutine(this.HandleImpact(hit, this.bulletPosition));

        this.nextFireTime = Time.time + this.EquippedWeapon.fireRate;

        this.sprayBulletsCount++;

        this.EquippedWeapon.ammo.currentAmmo--;
        AmmoHandler.SaveAll();
    }

    /// <summary>
    /// Waits the weapon's hitDelay, or punchHitDelay with empty hands, then resolves the hit.
    /// Damage, bullet and impact are read from whatever is equipped when the wait ends, not from
    /// what was equipped when the attack started.
    /// </summary>
    private IEnumerator HandleImpact(RaycastHit hit, Vector3 position)
    {
        yield return new WaitForSeconds(this.IsHoldingWeapon ? this.EquippedWeapon.hitDelay : this.punchHitDelay);

        // The target is checked again because it can be destroyed during the wait.
        if (hit.transform != null)
        {
            Quaternion rotation = Quaternion.LookRotation(hit.normal, Vector3.up);

            switch (hit.transform.tag)
            {
                // Blood spawns over the network at the hit point's x and y with the target's own
                // z. Damage goes buffered through the server to the target's view, so only that
                // player's owner changes its health.
                case "Player":

                    if (this.bloodEffect != null)
                        PhotonNetwork.Instantiate(this.bloodEffect.name, 
                            new Vector3(hit.point.x, hit.point.y, hit.transform.position.z), rotation, 0);

                    if (hit.transform.GetComponent<PlayerController>())
                        hit.transform.GetComponent<PhotonView>().RPC("ApplyDamage", PhotonTargets.AllBufferedViaServer,
                            this.IsHoldingWeapon ? this.EquippedWeapon.hitDamage : this.punchHitDamage, true);

                    break;

                // A bullet prefab spawns only while aiming, at the stored bulletPosition; the
                // decal uses the position passed in, which for punches and melee is the hit point.
                default:

                    if (this.IsAiming)
                        PhotonNetwork.Instantiate(this.EquippedWeapon.bullet.name, this.bulletPosition, rotation, 0);

                    // Empty-handed hits have no impact entry, so they leave no decal or sound.
                    Impact impact = this.equippedWeaponIndex == -1 ? null :
                        this.EquippedWeapon.GetImpact(hit.transform.tag);

                    if (impact != null && impact.decal != null)
                    {
                        PhotonNetwork.Instantiate(impact.decal.name, position, rotation, 0);
                        this.myAudioSource.PlayOneShot(impact.impactSFX);
                    }

                    // A gatherable object receives the weapon name, or an empty string for bare
                    // hands.
                    GatheringItem gatheringItem = hit.transform.GetComponent<GatheringItem>();

                    if (gatheringItem != null)
                        gatheringItem.Gather(this.IsHoldingWeapon ? this.EquippedWeapon.weaponName : string.Empty);

                    break;
            }
        }
    }

    /// <summary>
    /// True only when the named state is current on that layer and no transition is in progress.
    /// </summary>
    private bool IsPlaying(int layerIndex, string animationName)
    {
        return this.tpsAnimator.GetCurrentAnimatorStateInfo(layerIndex).IsName(animationName) &&
               !this.tpsAnimator.IsInTransition(layerIndex);
    }

    /// <summary>
    /// Uses v = sqrt(2gh) for the minimum and v = g·t for the apex time. Example with gravity 9.81:
    /// minJumpHeight 1 gives about 4.43, and timeToJumpApex 0.4 gives about 3.92.
    /// </summary>
    private void CalculateJumpVelocity()
    {
        float gravity = Mathf.Abs(Physics.gravity.y);
        this.minJumpVelocity = Mathf.Sqrt(2 * gravity * this.minJumpHeight);
        this.maxJumpVelocity = gravity * this.timeToJumpApex;
    }

    /// <summary>
    /// OrthoNormalize makes the camera forward perpendicular to the player's up, so moves stay
    /// level even when the camera pitches. Input is rotated into that frame and scaled by speed and
    /// step time. Example: walking forward at 1.5 with a 0.02 s step moves 0.03 units. The body
    /// turns toward the camera heading by turnSpeed times the step.
    /// </summary>
    private void UpdatePlayerMovement()
    {
        Vector3 projectedForward = this.cameraControllerTransform.forward;
        Vector3 normal = this.myTransform.up;
        Vector3.OrthoNormalize(ref normal, ref projectedForward);

        Vector3 localMove = new Vector3(this.horizontal, 0f, this.vertical);
        Quaternion worldSpaceMove = Quaternion.LookRotation(projectedForward, this.myTransform.up);
        float speed = this.isRunning ? this.runSpeed : this.walkSpeed;

        // Any strafe input switches to strafeSpeed, even alongside forward input; input is not
        // normalized, so a diagonal move is longer than a straight one.
        if (this.horizontal != 0)
            speed = this.strafeSpeed;

        this.myRigidbody.MovePosition(this.myTransform.position + worldSpaceMove * localMove * speed * Time.deltaTime);
        this.myRigidbody.MoveRotation(Quaternion.Slerp(this.myTransform.rotation, worldSpaceMove, this.turnSpeed * Time.deltaTime));
    }

    /// <summary>
    /// The first-person animator is updated only on the owner, the third-person one on every copy.
    /// </summary>
    private void UpdatePlayerAnimation()
    {
        if (this.IsMine)
        {
            this.fpsAnimator.SetFloat(this.horizontalHash, this.horizontal);
            this.fpsAnimator.SetFloat(this.verticalHash, this.vertical);
            this.fpsAnimator.SetBool(this.isRunningHash, this.isRunning);
            this.fpsAnimator.SetBool(this.isAimingHash, this.IsAiming);
            this.fpsAnimator.SetFloat(this.equippedWeaponIndexHash, this.equippedWeaponIndex);
        }

        this.tpsAnimator.SetFloat(this.horizontalHash, this.horizontal);
        this.tpsAnimator.SetFloat(this.verticalHash, this.vertical);
        this.tpsAnimator.SetBool(this.isRunningHash, this.isRunning);
        this.tpsAnimator.SetBool(this.isAimingHash, this.IsAiming);
        this.tpsAnimator.SetFloat(this.equippedWeaponIndexHash, this.equippedWeaponIndex);
    }

    /// <summary>
    /// Each fixed step closes 10% of the gap to the owner's last streamed position, yaw, look
    /// target and velocity. Only yaw comes from the stream; the x and z rotation keep their local
    /// values.
    /// </summary>
    private void SyncPlayerMovement()
    {
        Quaternion lastPlayerRotation = Quaternion.Euler(this.tpsController.eulerAngles.x, this.lastPlayerRotationY,
            this.tpsController.eulerAngles.z);

        Vector3 realPosition = Vector3.Lerp(this.tpsController.position, this.lastPlayerPosition, 0.1f);
        Quaternion realRotation = Quaternion.Lerp(this.tpsController.rotation, lastPlayerRotation, 0.1f);
        this.lookAtTargetPosition = Vector3.Lerp(this.lookAtTargetPosition, this.lastLookAtTargetPosition, 0.1f);

        this.myRigidbody.MovePosition(realPosition);
        this.myRigidbody.MoveRotation(realRotation);
        this.myRigidbody.velocity = Vector3.Lerp(this.myRigidbody.velocity, this.lastPlayerVelocity, 0.1f);
    }

    /// <summary>
    /// Seven values are written and read in the same order, so a change on one side must be matched
    /// on the other.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(this.myTransform.position);
            stream.SendNext(this.myRigidbody.velocity);
            stream.SendNext(this.lookAtTargetPosition);

            // Only the camera rig's yaw is sent; remote copies use it as their body rotation.
            stream.SendNext(this.cameraControllerTransform.eulerAngles.y);

            stream.SendNext(this.horizontal);
            stream.SendNext(this.vertical);
            stream.SendNext(this.isRunning);
        }

        else
        {
            this.lastPlayerPosition = (Vector3)stream.ReceiveNext();
            this.lastPlayerVelocity = (Vector3)stream.ReceiveNext();
            this.lastLookAtTargetPosition = (Vector3)stream.ReceiveNext();

            this.lastPlayerRotationY = (float)stream.ReceiveNext();

            this.horizontal = (float)stream.ReceiveNext();
            this.vertical = (float)stream.ReceiveNext();
            this.isRunning = (bool)stream.ReceiveNext();
        }
    }

    [PunRPC]
    public void WearClothes(string itemName, int itemType)
    {
        // The slot is the child of equipment named after the item type's enum name. Only the child
        // whose name equals itemName stays active, so a new piece replaces the old one in that
        // slot, and an unknown name hides them all.
        Transform equipmentSlot = this.equipment.FindChild(((ItemType)itemType).ToString());

        foreach (Transform child in equipmentSlot)
            child.gameObject.SetActive(child.name == itemName);
    }

    /// <summary>
    /// Shows the weapon at weaponIndex and hides the rest, with first-person models handled only on
    /// the owner; -1 hides them all. A melee weapon starts melee ready, a gun sets isAiming, and
    /// empty hands raise the fists.
    /// </summary>
    [PunRPC]
    public void EquipWeapon(int weaponIndex)
    {
        for (int i = 0; i < this.weapons.Length; i++)
        {
            if (IsMine)
                this.weapons[i].fpsWeapon.SetActive(i == weaponIndex);

            this.weapons[i].tpsWeapon.SetActive(i == weaponIndex);
        }

        this.equippedWeaponIndex = weaponIndex;

        if (this.IsHoldingWeapon)
        {
            if (this.EquippedWeapon.isMelee)
            {
                this.isMeleeReady = true;
                this.isAiming = false;
            }

            else
            {
                this.isMeleeReady = false;
                this.isAiming = true;
            }

            this.isRisingFist = false;
        }

        else
        {
            this.isRisingFist = true;
            this.isMeleeReady = false;
            this.isAiming = false;
        }
    }

    /// <summary>
    /// These toggle RPCs flip their flag and drop scoping; since they are buffered, a late joiner
    /// replays every toggle in order and ends in the same state.
    /// </summary>
    [PunRPC]
    public void GetReadyToAim()
    {
        this.isReadyToAim = !this.isReadyToAim;
        this.isScoping = false;
    }

    [PunRPC]
    public void RiseFist()
    {
        this.isRisingFist = !this.isRisingFist;
        this.isScoping = false;
    }

    [PunRPC]
    public void MeleeReady()
    {
        this.isMeleeReady = !this.isMeleeReady;
        this.isScoping = false;
    }

    /// <summary>
    /// On the owner, entering scope with a weapon moves the weapon sway to that weapon's
    /// aimPosition.
    /// </summary>
    [PunRPC]
    public void Scope()
    {
        this.isScoping = !this.isScoping;

        if(this.IsMine && this.isScoping == true && this.IsHoldingWeapon)
            this.weaponSway.SetSway(this.EquippedWeapon.aimPosition);
    }

    /// <summary>
    /// Melee swings use the weapon's shootSFX; bare fists use punchSFX.
    /// </summary>
    [PunRPC]
    public void PunchOrMelee()
    {
        if (this.IsMine)
            this.fpsAnimator.SetTrigger(this.isAttackingHash);
        
        this.tpsAnimator.SetTrigger(this.isAttackingHash);

        if (this.IsHoldingWeapon)
            this.myAudioSource.PlayOneShot(this.EquippedWeapon.shootSFX);
        else
            this.myAudioSource.PlayOneShot(this.punchSFX);
    }

    /// <summary>
    /// Remote copies were forced into TPS in Start, so only the owner in first-person view uses the
    /// first-person muzzle point; every other case spawns the flash at the third-person one.
    /// </summary>
    [PunRPC]
    public void Shoot()
    {
        if (this.IsMine)
            this.fpsAnimator.SetTrigger(this.isAttackingHash);

        this.tpsAnimator.SetTrigger(this.isAttackingHash);
        this.myAudioSource.PlayOneShot(this.EquippedWeapon.shootSFX);

        if (this.viewMode == ViewMode.FPS)
        {
            if (this.IsMine)
            {
                Instantiate(this.EquippedWeapon.muzzleFlush, this.EquippedWeapon.fpsMuzzleFlashSpawn.position,
                    this.EquippedWeapon.fpsMuzzleFlashSpawn.rotation);
            }
        }

        else
        {
            Instantiate(this.EquippedWeapon.muzzleFlush, this.EquippedWeapon.tpsMuzzleFlashSpawn.position,
                this.EquippedWeapon.tpsMuzzleFlashSpawn.rotation);
        }
    }

    [PunRPC]
    public void ReloadWeapon()
    {
        if (this.IsMine)
            this.fpsAnimator.SetTrigger(this.isReloadingHash);
        this.tpsAnimator.SetTrigger(this.isReloadingHash);

        this.myAudioSource.PlayOneShot(this.EquippedWeapon.reloadSFX);
    }

    [PunRPC]
    public void OutOfAmmo()
    {
        this.myAudioSource.PlayOneShot(this.EquippedWeapon.outOfAmmoSFX);
        print("Magazine is empty");
    }

    /// <summary>
    /// The hit animation and sound play on every copy when playHit is set, but armor and health
    /// change only on the owner, since each client keeps its own player's stats.
    /// </summary>
    [PunRPC]
    public void ApplyDamage(int amount, bool playHit)
    {
        if (playHit)
        {
            if (this.IsMine)
                this.fpsAnimator.SetTrigger(this.gotHitHash);

            this.tpsAnimator.SetTrigger(this.gotHitHash);
            this.myAudioSource.PlayOneShot(this.gotHitSFX);
        }

        if (this.IsMine)
        {
            this.DamageArmor(ref amount);
            this.ModifyHealth(amount, false);
        }
    }

    /// <summary>
    /// Every child of the body renderer gets the same material through its SkinnedMeshRenderer; the
    /// first-person arms change only on the owner. index must be valid in both material arrays.
    /// </summary>
    [PunRPC]
    public void UpdateSkinColor(int index)
    {
        this.bodySkinRenderer.material = this.bodySkinMaterials[index];
        Transform bodySkinRendererTransform = this.bodySkinRenderer.transform;

        foreach (Transform bodyPart in bodySkinRendererTransform)
            bodyPart.GetComponent<SkinnedMeshRenderer>().material = this.bodySkinMaterials[index];

        if (this.IsMine)
            this.armSkinRenderer.material = this.armSkinMaterials[index];
    }

    /// <summary>
    /// Hunger is checked before each wait, so a tick already waiting still lands once even if
    /// hunger rose during the wait. Example: hungerDamage 2 every 2 s costs 1 health per second,
    /// with no hit animation.
    /// </summary>
    private IEnumerator ApplyDamageOverTime(int amount)
    {
        this.isAlreadyApplyingDamageOverTime = true;

        while (this.hunger <= 0)
        {
            yield return new WaitForSeconds(this.hungerDamageTime);
            this.ApplyDamage(amount, false);
        }

        this.isAlreadyApplyingDamageOverTime = false;
    }

    /// <summary>
    /// Equipped pieces absorb damage in slot order, each up to its remaining armor, and the armor
    /// is used up. Example: 20 damage against armor 5 then 30 leaves the first at 0, the second at
    /// 15, and 0 damage for health.
    /// </summary>
    private void DamageArmor(ref int amount)
    {
        foreach (var slot in this.inventory.EquipmentSlots)
        {
            if (slot.IsEmpty)
                continue;

            var item = slot.ItemData.Item;

            if (item.armor == 0)
                continue;

            if (amount > item.armor)
            {
                amount -= item.armor;
                item.armor = 0;
            }

            else
            {
                item.armor -= amount;
                amount = 0;
                break;
            }
        }
    }

    /// <summary>
    /// Health is kept within 0 to 100, and the HUD is refreshed again after clamping. Reaching 0
    /// sends Die to every client.
    /// </summary>
    private void ModifyHealth(int amount, bool increase)
    {
        if (increase)
        {
            this.health += amount;
            this.guiMaster.UpdateHealth(this.health);

            if (this.health > 100)
            {
                this.health = 100;
                this.guiMaster.UpdateHealth(this.health);
            }
        }

        else
        {
            this.health -= amount;
            this.guiMaster.UpdateHealth(this.health);

            if (this.health <= 0)
            {
                this.health = 0;
                this.guiMaster.UpdateHealth(this.health);
                this.photonView.RPC("Die", PhotonTargets.All);
            }
        }
    }

    /// <summary>
    /// Food heals by the same amount only while health is below 60; hunger itself has no upper
    /// limit here.
    /// </summary>
    public void IncreaseHunger(int amount)
    {
        if (this.health < 60)
            this.ModifyHealth(amount, true);

        this.hunger += amount;
        this.guiMaster.UpdateHunger(this.hunger);
    }

    /// <summary>
    /// Every copy zeroes the animator layers, plays the death animation and sound, disables this
    /// component and moves the object to Ignore Raycast, so it no longer blocks the interaction and
    /// hit rays.
    /// </summary>
    [PunRPC]
    public void Die()
    {
        if (this.IsMine)
        {
            this.fpsAnimator.SetTrigger(this.dieHash);
            this.fpsAnimator.SetLayerWeight(1, 0f);
            this.fpsAnimator.SetLayerWeight(2, 0f);
            this.fpsAnimator.SetLayerWeight(3, 0f);
            this.fpsAnimator.SetLayerWeight(4, 0f);
            this.cameraController.enabled = false;
        }

        this.tpsAnimator.SetLayerWeight(1, 0f);
        this.tpsAnimator.SetLayerWeight(2, 0f);
        this.tpsAnimator.SetLayerWeight(3, 0f);
        this.tpsAnimator.SetLayerWeight(4, 0f);
        this.tpsAnimator.SetTrigger(this.dieHash);

        this.myAudioSource.PlayOneShot(this.dieSFX);
        this.enabled = false;
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        // The owner drops a networked body that carries the inventory as a string in its
        // instantiation data, wipes the saved position and inventory, and resets the HUD. Respawn
        // runs as a coroutine on NetworkMaster, because coroutines on this object stop when it is
        // destroyed.
        if (this.IsMine)
        {
            networkMaster.Instantiate(this.deadBody.name, this.myTransform.position, Quaternion.identity, 0,
                new object[] { this.inventory.GetAllItemsToString() });
            this.networkMaster.DeleteLocalPlayerPosition();
            this.inventory.DeleteLocalInventoryItems();
            this.guiMaster.ResetHealthAndHunger();

            this.networkMaster.StartCoroutine(this.networkMaster.Respawn());
            Destroy(this.gameObject);
        }

        else
            Destroy(gameObject);

        print("Dead");
    }

    #region IUTCPhysicsIgnored

    /// <summary>
    /// Always true.
    /// </summary>
    public bool ignore
    {
        get { return true; }
    }

    #endregion
}
