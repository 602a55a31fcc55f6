/*
 * Drives the whole game through the host's commands, from the guest login to a spawned local
 * player, and checks movement, saving, combat, death, networking and equipment through the
 * resulting objects, printed lines and encrypted prefs. Each test starts on a fresh data folder
 * from GameTest, so prefs written with EncryptedPlayerPrefs before EnterGame act as a previous
 * run's save. Restart keeps that folder, so a second run reads what the first one wrote. Waits
 * advance game time, so the positions, hunger and counts asserted after them depend on the speeds
 * and timers of the game code.
 */
using UnityEngine;
using Xunit;

public class GameTests : GameTest
{
    /// <summary>
    /// Path prefix of the bag's slots; a slot index and "/0" for the item object inside it follow,
    /// as in Bag + "1/0".
    /// </summary>
    const string Bag = "InventoryCanvas/InventoryText/0/";
    const string Equipment = "InventoryCanvas/EquipmentText/0/";

    // Starts the game with a saved bag and equipment ("slot\nname\nvalue\n" per item), as a previous run leaves them.
    PlayerController EnterWith(string bag, string equipment)
    {
        // Both keys are written before EnterGame so that the spawn reads them as the saved layout.
        EncryptedPlayerPrefs.SetString("InventoryItems", bag);
        EncryptedPlayerPrefs.SetString("EquipmentItems", equipment);
        return EnterGame();
    }

    static int Count(string name)
    {
        // Matches the exact name, so spawned copies must be counted as "Name(Clone)".
        return EngineStandIn.Roots().FindAll(go => go.name == name).Count;
    }

    static string Text(string name)
    {
        return Find<UnityEngine.UI.Text>(name).text;
    }

    static string Item(int slot)
    {
        Slot s = Inventory.Instance.InventorySlots[slot];
        // Null for an empty slot, otherwise "name value", e.g. "Apple 25" after the apple is
        // picked up.
        return s.IsEmpty ? null : s.ItemData.Item.name + " " + s.ItemData.Item.value;
    }

    [Fact]
    public void ThePositionIsSavedWhileAliveAndTheNextSpawnUsesIt()
    {
        // A fresh save spawns at the origin. Holding W for one second walks about 1.5 to 1.6 units
        // along z, and the three-second wait lets the game print and store PosZ. After Restart the
        // second EnterGame spawns at that saved z instead of the origin.
        Assert.Equal(Vector3.zero, EnterGame().transform.position);
        string output = Run("hold W", "wait 1", "release W", "wait 3");
        Assert.Contains("Saving player position...", output);
        Assert.InRange(EncryptedPlayerPrefs.GetFloat("PosZ"), 1.5f, 1.6f);
        Restart();
        Assert.InRange(EnterGame().transform.position.z, 1.5f, 1.6f);
    }

    [Fact]
    public void TheWorldIsPopulatedWithAnimalsAndItemsCarryingTheirValues()
    {
        EnterGame();
        // The master spawns three deer, all placed past z = 10, and the pickups carry their item
        // values: the apple's value 25 and the jacket's armor 30.
        Assert.Equal(3, Count("Deer(Clone)"));
        Assert.True(GameObject.Find("Deer(Clone)").transform.position.z > 10);
        PickupItem[] items = Object.FindObjectsOfType<PickupItem>();
        Assert.Equal(25, System.Array.Find(items, i => i.name == "Apple").GetItem().value);
        Assert.Equal(30, System.Array.Find(items, i => i.name == "Jacket").GetItem().armor);
        // A player joining another's room leaves the world to its master.
        Restart();
        // After Restart this client logs in again but joins the room added by the room command
        // instead of creating one, so it is not the master: it still gets a local player, but no
        // pickups exist for it.
        Run("click LoginCanvas/Login/GuestButton", "room Arena[p/] 1 8", "click MainMenu/ServerListPanel/Servers/0/JoinButton", "wait 0.5");
        Assert.NotNull(PlayerController.Instance);
        Assert.Empty(Object.FindObjectsOfType<PickupItem>());
    }

    [Fact]
    public void HoldingVTransmitsVoice()
    {
        PhotonVoiceRecorder recorder = EnterGame().GetComponent<PhotonVoiceRecorder>();
        // Holding V turns the recorder's Transmit on and prints the talking line; releasing V
        // turns both back.
        Assert.Contains("Are are talking = True", Run("hold V"));
        Assert.True(recorder.Transmit);
        Assert.Contains("Are are talking = False", Run("release V"));
        Assert.False(recorder.Transmit);
    }

    [Fact]
    public void LosingFocusHandsTheHostRoleToAnotherPlayer()
    {
        EnterGame();
        // "player Bob" adds a second player; once focus is lost and four seconds pass, this client
        // is no longer master and DebugText says so.
        Run("player Bob", "focus off", "wait 4");
        Assert.False(PhotonNetwork.isMasterClient);
        Assert.Equal("M i host ? No, I am not!", Text("DebugText"));
    }

    [Fact]
    public void DisconnectingRemovesThePlayerAndLoadsTheMainMenu()
    {
        EnterGame();
        // Disconnecting prints the message, removes "My Player" and brings back the main menu.
        Assert.Contains("Player Disconnected!", Run("disconnect", "wait 0.5"));
        Assert.Null(GameObject.Find("My Player"));
        Assert.NotNull(GameObject.Find("MainMenu"));
    }

    [Fact]
    public void TheNetworkHelpersDestroyByViewIdOrIndexAndInstantiateOnTheMaster()
    {
        EnterGame();
        PhotonView network = NetworkMaster.Instance.photonView;
        // DestroyObject takes a PhotonView id and DestroyGathering an index, where 0 removes the
        // Tree. After 0.1 s the apple and the tree are gone and a fourth deer joins the three
        // spawned at start.
        network.RPC("DestroyObject", PhotonTargets.All, GameObject.Find("Apple").GetComponent<PhotonView>().viewID);
        network.RPC("DestroyGathering", PhotonTargets.All, 0);
        NetworkMaster.Instance.Instantiate("Deer", Vector3.zero, Quaternion.identity, 0, null);
        Run("wait 0.1");
        Assert.Null(GameObject.Find("Apple"));
        Assert.Null(GameObject.Find("Tree"));
        Assert.Equal(4, Count("Deer(Clone)"));

        // Once the master role has passed to Bob, Instantiate on this client adds nothing, so the
        // deer count stays at four.
        Run("player Bob", "focus off", "wait 4");
        NetworkMaster.Instance.Instantiate("Deer", Vector3.zero, Quaternion.identity, 0, null);
        Assert.Equal(4, Count("Deer(Clone)"));
    }

    [Fact]
    public void AfterDeathACountdownRunsThenANewPlayerSpawns()
    {
        PlayerController first = EnterGame();
        GUIMaster gui = Find<GUIMaster>("GUIMaster");
        // Five presses of H take health from 100 to 0, 20 each as the HUD test shows. After 2.5 s
        // the death screen is up with the countdown at 4; three more seconds end it and a
        // different PlayerController spawns with full health.
        Run("key H", "key H", "key H", "key H", "key H", "wait 2.5");
        Assert.True(gui.deathScreen.enabled);
        Assert.Equal("4", Text("InteractiveText"));
        Run("wait 3");
        Assert.False(gui.deathScreen.enabled);
        Assert.NotNull(PlayerController.Instance);
        Assert.NotSame(first, PlayerController.Instance);
        Assert.Equal(100, PlayerController.Instance.health);
    }

    [Fact]
    public void WasdMovesShiftRunsSpaceJumpsTheMouseTurnsAndTabSwitchesView()
    {
        PlayerController player = EnterGame();
        // With shift and W held for one second the player runs, the animator's Vertical is 1 and z
        // ends near 3.6, more than twice the walking distance of the position test.
        Run("hold LeftShift", "hold W", "wait 1");
        Assert.True(player.IsRunning);
        Assert.Equal(1f, player.transform.Find("TPSController").GetComponent<Animator>().GetFloat("Vertical"));
        Run("release W", "release LeftShift");
        Assert.InRange(player.transform.position.z, 3.5f, 3.7f);
        // After mouse 90 0, W moves the player along x by about the one-second walking distance.
        Run("mouse 90 0", "hold W", "wait 1", "release W");
        Assert.InRange(player.transform.position.x, 1.5f, 1.7f);
        Run("hold Space", "wait 0.2");
        Assert.True(player.transform.position.y > 0.3f);
        // Tab switches to third person: the TPS body is shown and the first-person arms are
        // hidden.
        Run("release Space", "key Tab");
        Assert.Equal(ViewMode.TPS, player.viewMode);
        Assert.True(player.transform.Find("TPSController/TPSControllerChild").gameObject.activeSelf);
        Assert.False(player.transform.Find("CameraController/FPSCameraHolder/FPSController/FpsArmsArmature").gameObject.activeSelf);
    }

    [Fact]
    public void HungerDrainsHurtsAtZeroAndEatingRestoresIt()
    {
        PlayerController player = EnterGame();
        // Looking down at the apple and pressing E puts it in bag slot 1, since slot 0 holds the
        // hammer; it is then dragged to quick-access slot 0 with the inventory open.
        Run("mouse 0 -43", "key E", "key I", "drag " + Bag + "1/0 InventoryCanvas/QuickAccessText/0/0", "key I");
        float hunger = player.hunger;
        // Three H hits leave 40 health, and over two seconds hunger falls by about 2.
        Run("key H", "key H", "key H", "wait 2");
        Assert.InRange(hunger - player.hunger, 1.9f, 2.2f);
        // Using the apple takes health from 40 to 65 and adds 25 hunger, so after the drain the
        // rise over the earlier reading is about 23; HungerText shows the rounded value.
        Run("click InventoryCanvas/QuickAccessText/0/0/0");
        Assert.Equal(65, player.health);
        Assert.InRange(player.hunger - hunger, 22.8f, 23.1f);
        Assert.Equal(Mathf.RoundToInt(player.hunger).ToString(), Text("HungerText"));
        // After 125 more seconds hunger is at zero, and from then on health falls, 4 over the next
        // 4.1 seconds.
        Run("wait 125");
        float health = player.health;
        Run("wait 4.1");
        Assert.Equal("0", Text("HungerText"));
        Assert.Equal(health - 4, player.health);
    }

    [Fact]
    public void TheInventoryFreesTheCursorAndStopsThePlayerAndEscapePauses()
    {
        PlayerController player = EnterGame();
        // With the inventory open the cursor is free and mouse and W input neither turn nor move
        // the player; closing it locks the cursor again.
        Run("key I", "mouse 90 0", "hold W", "wait 0.5");
        Assert.True(Inventory.Instance.IsOpen);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(Vector3.zero, player.transform.position);
        Run("release W", "key I");
        Assert.False(Inventory.Instance.IsOpen);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Escape pauses, and while paused the camera yaw stays 0 and the player stays at the
        // origin.
        Run("key Escape", "mouse 90 0", "hold W", "wait 0.5", "release W");
        Assert.True(GUIMaster.isPaused);
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.Equal(0f, player.transform.Find("CameraController").eulerAngles.y);
    }

    [Fact]
    public void LookingAtAnItemAndPressingEPicksItUp()
    {
        EnterGame();
        // Looking down at the apple shows the grab prompt; E moves it into bag slot 1 with its
        // value 25 and removes the world object.
        Run("mouse 0 -43", "wait 0.1");
        Assert.Equal("Press grab to pick up the Apple", Text("InteractiveText"));
        Run("key E", "wait 0.1");
        Assert.Equal("Apple 25", Item(1));
        Assert.Null(GameObject.Find("Apple"));
    }

    [Fact]
    public void EOnADeadBodyMovesItsItemsToTheLootingSlots()
    {
        EnterGame();
        // The player walks one second, dies from five H hits and respawns within the six-second
        // wait; the next look turns a further 90 and down toward the body left where the first
        // player died.
        Run("mouse -90 0", "hold W", "wait 1", "release W", "key H", "key H", "key H", "key H", "key H", "wait 6");
        Run("mouse -90 -45", "wait 1");
        Assert.Equal("Press grab to loot the body", Text("InteractiveText"));
        // E moves the body's hammer into looting slot 0, empties the body's Items, and opens the
        // inventory with the looting panel shown.
        Run("key E");
        Assert.Equal("Hammer", Inventory.Instance.LootingSlots[0].ItemData.Item.name);
        Assert.Empty(Find<PlayerLoots>("DeadBody(Clone)").Items);
        Assert.True(Inventory.Instance.IsOpen);
        Assert.True(GameObject.Find("LootingText").activeSelf);
    }

    [Fact]
    public void FistsPunchAnotherPlayerAtTheAttackRate()
    {
        EnterGame();
        // Bob is added, the player walks toward him and turns to face him; the DamageLog added to
        // Bob's object records each ApplyDamage he receives.
        Run("player Bob", "hold W", "wait 1", "release W", "mouse 180 0", "wait 1");
        PlayerController bob = System.Array.Find(Object.FindObjectsOfType<PlayerController>(), p => !p.IsMine);
        DamageLog damage = bob.gameObject.AddComponent<DamageLog>();
        Assert.DoesNotContain("Exception", Run("key G", "key G"));
        // Of the three fist clicks, the second comes before the attack rate allows another hit and
        // is ignored, so only two blood effects appear; the third follows a 2.1 s wait.
        Run("key F", "wait 0.5", "key Mouse0", "key Mouse0", "wait 2.1", "key Mouse0", "wait 3");
        Assert.Equal(2, Count("BloodEffect(Clone)"));
        Assert.Equal("GotHit", bob.myAudioSource.lastPlayed.name);
        // Equipping the hammer from bag slot 0 makes the next hit deal 25 instead of the fists'
        // 10.
        Run("key I", "drag " + Bag + "0/0 " + Equipment + "0", "key I", "key Mouse0", "wait 1");
        Assert.Equal(new[] { 10, 10, 25 }, damage.amounts);
    }

    // Records the damage another player's client receives.
    class DamageLog : MonoBehaviour
    {
        /// <summary>
        /// Amounts in arrival order; the playHit flag is not recorded.
        /// </summary>
        public System.Collections.Generic.List<int> amounts = new System.Collections.Generic.List<int>();

        /// <summary>
        /// Added to Bob's object, so an ApplyDamage RPC sent to his view reaches this method too.
        /// </summary>
        [PunRPC]
        void ApplyDamage(int amount, bool playHit)
        {
            amounts.Add(amount);
        }
    }

    [Fact]
    public void HoldingTheMouseFiresTheMagazineThenRunsDry()
    {
        // The rifle in equipment slot 1 starts with 10 rounds. Holding fire for 0.45 s gives four
        // shots; after three more seconds all 10 are fired, each leaving a flash and a wood decal,
        // the empty-magazine line has been printed 19 times and the RifleEmpty clip plays last.
        PlayerController player = EnterWith("0\nHammer\n0\n", "1\nRifle\n0\n");
        string output = Run("mouse 90 0", "key F", "wait 1", "hold Mouse0", "wait 0.45");
        Assert.Equal(4, Count("MuzzleFlash(Clone)"));
        output += Run("wait 3", "release Mouse0", "wait 0.5");
        Assert.Equal(0, player.weapons[1].ammo.currentAmmo);
        Assert.Equal(10, Count("MuzzleFlash(Clone)"));
        Assert.Equal(10, Count("WoodDecal(Clone)"));
        Assert.Equal(19, output.Split("Magazine is empty").Length - 1);
        Assert.Equal("RifleEmpty", player.myAudioSource.lastPlayed.name);
    }

    [Fact]
    public void RReloadsFromTheBagAndTheAmmoIsSaved()
    {
        // The rifle starts with 10 of 30, so R takes 20 from the bag stack of 30, leaving 10
        // there; the loaded 30 survives a restart.
        PlayerController player = EnterWith("0\nRifleAmmo\n30\n", "1\nRifle\n0\n");
        Run("key R");
        Assert.Equal(30, player.weapons[1].ammo.currentAmmo);
        Assert.Equal("RifleAmmo 10", Item(0));
        Restart();
        Assert.Equal(30, EnterGame().weapons[1].ammo.currentAmmo);
    }

    [Fact]
    public void ArmorAbsorbsDamageFirstAndDeathLeavesABodyAndClearsTheSave()
    {
        // The jacket's 30 armor takes all 20 of the first H and 10 of the second, so health drops
        // only to 90. By 3.1 s the position is saved; death then leaves a body with the hammer and
        // the jacket, deletes the saved position and inventory, and stores full health and hunger
        // for the next spawn.
        PlayerController player = EnterWith("0\nHammer\n0\n", "2\nJacket\n0\n");
        Run("wait 3.1", "key H", "key H");
        Assert.Equal(90, player.health);
        Assert.True(EncryptedPlayerPrefs.HasKey("PosX"));
        Assert.Contains("Dead", Run("key H", "key H", "key H", "key H", "key H", "wait 0.1"));
        Assert.Equal(new[] { "Hammer", "Jacket" }, System.Array.ConvertAll(Find<PlayerLoots>("DeadBody(Clone)").Items, i => i.name));
        Assert.False(EncryptedPlayerPrefs.HasKey("PosX"));
        Assert.False(EncryptedPlayerPrefs.HasKey("InventoryItems"));
        Assert.Equal(100, EncryptedPlayerPrefs.GetFloat("Health"));
        Assert.Equal(100, EncryptedPlayerPrefs.GetFloat("Hunger"));
    }

    [Fact]
    public void EquipmentSlotsEquipAndWearAndDraggingOutTakesOff()
    {
        // Hammer in bag slot 0, jacket in slot 1. Dragging the hammer to equipment slot 0 shows
        // both weapon models, and dropping it on the canvas outside any slot leaves it equipped.
        PlayerController player = EnterWith("0\nHammer\n0\n1\nJacket\n0\n", "");
        Run("key I", "drag " + Bag + "0/0 " + Equipment + "0");
        Assert.True(player.weapons[0].fpsWeapon.activeSelf);
        Assert.True(player.weapons[0].tpsWeapon.activeSelf);
        Run("drag " + Equipment + "0/0 InventoryCanvas");
        Assert.True(player.weapons[0].fpsWeapon.activeSelf);
        // The jacket dragged to equipment slot 1 prints the wearing line and shows its model;
        // dragging both items back to bag slots 5 and 6 hides both again.
        Assert.Contains("wearing Jacket", Run("drag " + Bag + "1/0 " + Equipment + "1"));
        Assert.True(player.equipment.Find("Jacket/Jacket").gameObject.activeSelf);
        Run("drag " + Equipment + "0/0 " + Bag + "5", "drag " + Equipment + "1/0 " + Bag + "6");
        Assert.False(player.weapons[0].tpsWeapon.activeSelf);
        Assert.False(player.equipment.Find("Jacket/Jacket").gameObject.activeSelf);
    }

    [Fact]
    public void FootstepsFollowTheGroundTagAndTheSkinColourReachesOtherPlayers()
    {
        PlayerController player = EnterGame();
        Run("player Bob", "wait 0.5");
        // Index 0 plays StepRight on the ground under the spawn point.
        player.PlayFootStepSound(0);
        Assert.Equal("StepRight", player.myAudioSource.lastPlayed.name);
        PlayerController bob = System.Array.Find(Object.FindObjectsOfType<PlayerController>(), p => !p.IsMine);
        // Skin colour 2 sent to Bob's view sets BodyDark on his body renderer and on its first
        // child's renderer.
        bob.photonView.RPC("UpdateSkinColor", PhotonTargets.All, 2);
        Assert.Equal("BodyDark", bob.bodySkinRenderer.material.name);
        Assert.Equal("BodyDark", bob.bodySkinRenderer.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().material.name);
    }
}
