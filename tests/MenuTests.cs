/*
 * Drives the main menu through text commands passed to Run, such as click, text, slider, dropdown,
 * room, show and wait, and then checks the menu's fields, the Photon room and the spawned objects.
 * A new instance logs in as a guest before each test, so every test starts from the server list.
 * CreateServer fills in the create panel and waits for the join, so the tests that need a game can
 * call it first. Room names carry "[p/]" followed by the password, which the tests use to seed
 * public and private rooms.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Path prefixes that are joined with child names to build the object paths used in the
    /// commands.
    /// </summary>
    const string List = "MainMenu/ServerListPanel/";
    const string Create = "MainMenu/CreateServerPanel/";

    /// <summary>
    /// xUnit builds a fresh instance for every test, so this guest login runs once before each one.
    /// </summary>
    public MenuTests()
    {
        Run("click LoginCanvas/Login/GuestButton");
    }

    static string ErrorText()
    {
        return Find<MainMenu>("MainMenu").errorText.text;
    }

    /// <summary>
    /// The player count is fixed at 4, and the closing wait gives the join time to finish before
    /// callers assert on the room.
    /// </summary>
    void CreateServer(string name, string password)
    {
        Run("click " + List + "CreateServerButton", "text " + Create + "ServerNameField " + name,
            "text " + Create + "ServerPasswordField " + password, "slider " + Create + "PlayersCountSlider 4",
            "click " + Create + "CreateButton", "wait 0.1");
    }

    [Fact]
    public void PickingARegionReconnectsAndHidesTheLoadingPanel()
    {
        MainMenu menu = Find<MainMenu>("MainMenu");
        menu.loadingPanel.SetActive(true);
        string output = Run("dropdown MainMenu/RegionDropdown 3");
        // The best region's lobby from Start, then the picked region's.
        Assert.Equal(2, output.Split("Joined lobby").Length - 1);
        Assert.False(menu.loadingPanel.activeSelf);
        Assert.Equal(ServerRegion.Europe, (ServerRegion)menu.GetComponentInChildren<Dropdown>().value);
    }

    [Fact]
    public void CreatingAServerJoinsItAndLoadsTheGame()
    {
        CreateServer("Camp", "");
        Assert.NotNull(GameObject.Find("NetworkMaster"));
        Assert.Equal(4, PhotonNetwork.room.maxPlayers);
        // The typed name "Camp" plus "[p/]" plus an empty password gives "Camp[p/]".
        Assert.Equal("Camp[p/]", PhotonNetwork.room.name);
    }

    [Fact]
    public void CreatingAServerWithATakenNameFails()
    {
        // Seeds a room with the exact name that CreateServer will produce, so the create call
        // collides with it.
        Run("room Camp[p/] 1 4");
        CreateServer("Camp", "");
        Assert.Equal("Creating room failed", ErrorText());
        Assert.Null(GameObject.Find("NetworkMaster"));
    }

    [Fact]
    public void TheSliderWritesThePlayerCount()
    {
        Run("click " + List + "CreateServerButton", "slider " + Create + "PlayersCountSlider 7");
        Assert.Equal("7", Find<MainMenu>("MainMenu").playersCountInputField.text);
    }

    [Fact]
    public void TheServerListShowsRoomsAndJoinsAPublicOne()
    {
        Run("room Arena[p/] 2 8");
        string shown = Run("show " + List + "Servers");
        Assert.Contains("ServerNameText text=\"Arena\"", shown);
        Assert.Contains("PlayersCountText text=\"2/8\"", shown);
        Run("click " + List + "Servers/0/JoinButton", "wait 0.1");
        Assert.NotNull(GameObject.Find("NetworkMaster"));
        // The two seeded players plus the local player make 3.
        Assert.Equal(3, PhotonNetwork.room.playerCount);
    }

    [Fact]
    public void APrivateRoomNeedsItsPassword()
    {
        // The password "sesame" follows the marker, and Refresh makes the new room appear as entry
        // 0.
        Run("room Vault[p/]sesame 1 8", "click " + List + "RefreshButton");
        // An empty field, then a wrong password, are both rejected before the right one is tried.
        Run("click " + List + "Servers/0/JoinButton");
        Assert.Equal("Wrong Password!", ErrorText());
        Run("text " + List + "Servers/0/ServerPasswordField nope", "click " + List + "Servers/0/JoinButton");
        Assert.Equal("Wrong Password!", ErrorText());
        Run("text " + List + "Servers/0/ServerPasswordField sesame", "click " + List + "Servers/0/JoinButton", "wait 0.1");
        Assert.NotNull(GameObject.Find("NetworkMaster"));
    }

    [Fact]
    public void JoiningAFullRoomFails()
    {
        // A room with 2 of 2 players is already full.
        Run("room Full[p/] 2 2", "click " + List + "Servers/0/JoinButton");
        Assert.Equal("Joining room failed", ErrorText());
    }

    [Fact]
    public void TheChosenSkinColourIsSavedAndLoadedAtTheNextStart()
    {
        Run("click MainMenu/SkinColors/Dark");
        // Restart drops the session, so the guest login has to be repeated here.
        Restart();
        Run("click LoginCanvas/Login/GuestButton");
        // The Dark swatch maps to index 2, and that index survived the restart.
        Assert.Equal(2, PlayerController.skinColorIndex);
        CreateServer("Camp", "");
        Run("wait 0.1");
        Assert.Equal("BodyDark", PlayerController.Instance.bodySkinRenderer.material.name);
    }

    [Fact]
    public void TheCreateServerPanelOpensAndBackReturnsToTheList()
    {
        MainMenu menu = Find<MainMenu>("MainMenu");
        Run("click " + List + "CreateServerButton");
        Assert.True(menu.createServerPanel.activeSelf);
        Assert.False(menu.serverListPanel.activeSelf);
        Run("click " + Create + "BackButton");
        Assert.False(menu.createServerPanel.activeSelf);
        Assert.True(menu.serverListPanel.activeSelf);
    }
}
