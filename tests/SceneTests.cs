/*
 * Drives the scene from ExampleScene with the same text commands a player types, stepping frames
 * by hand and reading what objects show. A fresh instance, and so a fresh constructor run, wipes
 * every object, the in-process lobby, Lancher's static flags and a private PlayerPrefs file, then
 * builds anew. Callbacks land one frame after the call that queued them, so tests step frames
 * between acting and asserting.
 */
using System;
using System.IO;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static ExampleScene;
using Object = UnityEngine.Object;

public class SceneTests
{
    /// <summary>
    /// Shared by all tests; the constructor deletes it so none starts with saved prefs.
    /// </summary>
    static readonly string prefs = Path.GetTempFileName();

    // A new scene, lobby server and PlayerPrefs of the tests' own.
    public SceneTests()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
        File.Delete(prefs);
        // Destroy takes effect at the start of the next frame, so the Step after it actually
        // removes the old objects, the callback dispatcher included.
        Array.ForEach(Object.FindObjectsOfType<Transform>(true), t => Object.Destroy(t.gameObject));
        Step(1);
        // Done after that Step, this drops rooms and callbacks the old scene queued so none reach
        // the new Lancher.
        LobbyServer.Reset();
        // Static, so they would otherwise keep a previous test's state.
        Lancher.hasSetNickname = Lancher.hasSelectedSkin = false;
        Build();
    }

    /// <summary>
    /// A queued callback is dispatched in the next frame and one it triggers in the frame after, so
    /// two frames cover such a pair.
    /// </summary>
    static void Step(int frames = 2)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(1f / 60f);
        }
    }

    static void Do(params string[] commands) => Array.ForEach(commands, c => Run(c));
    static string Text(string name) => Shows(Find(name));
    static bool Shown(string name) => Find(name).activeInHierarchy;
    /// <summary>
    /// The inactive template is skipped; order is creation order, e.g. "ann me bob".
    /// </summary>
    static string Labels() => string.Join(" ", Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == "PlayerLabel").Select(t => Shows(t.gameObject)));

    static void InLobby(params string[] commands)
    {
        // Three frames reach the name prompt, one stage each, as the first test checks.
        Step(3);
        Do("type NameInput me", "click Lobby SetNickname");
        Do(commands);
        Step();
    }

    [Fact]
    public void StartConnectsJoinsTheLobbyAndPromptsWithTheSavedName()
    {
        PlayerPrefs.SetString("PlayerName", "ann");
        Step(1);
        Assert.Equal("CONNECTING TO NETWORK...", Text("LoadingText"));
        Step(1);
        Assert.Equal("joining lobby", Text("LoadingText"));
        Step(1);
        Assert.True(Shown("NamePrompt"));
        Assert.Equal("ann", Text("NameInput"));
    }

    [Fact]
    public void NicknameIsSetAndSavedButAnEmptyOneDoesNothing()
    {
        Step(3);
        Do("click Lobby SetNickname");
        Assert.True(Shown("NamePrompt"));
        Do("type NameInput bob", "click Lobby SetNickname");
        Assert.True(Shown("Menu") && PhotonNetwork.NickName == "bob" && PlayerPrefs.GetString("PlayerName") == "bob");
    }

    [Fact]
    public void SkinPreviewWrapsBothWaysAndIsOfferedOnce()
    {
        // Decreasing from the first skin wraps to the last, Blue; increasing then wraps back to
        // Red.
        InLobby("click Lobby SelectSkinCallAfterNickname", "click Lobby DecreaseSkinIndex");
        Assert.True(Shown("SkinMenu") && Find("SkinDisplay").transform.position.Equals(Find("PlayerModel").transform.position));
        Assert.Equal("Blue", Text("PlayerMesh"));
        Do("click Lobby IncreaseSkinIndex");
        Assert.Equal("Red", Text("PlayerMesh"));
        Do("click Lobby selectSkin", "click Lobby SelectSkinCallAfterNickname");
        Assert.True(Shown("Menu") && !Shown("SkinMenu"));
    }

    [Fact]
    public void CreateRoomShowsTheRoomToItsMasterButAnEmptyNameDoesNothing()
    {
        InLobby("click Lobby OpenRoomCreate", "click Lobby createRoom");
        Assert.True(Shown("CreateRoom"));
        Do("type RoomNameInput arena", "click Lobby createRoom");
        Assert.Equal("creating room", Text("LoadingText"));
        Step();
        Assert.True(Text("RoomName") == "arena" && Labels() == "me" && Shown("StartButton"));
        Assert.Equal("[Random] | 2 | 5 | 7", Text("MapDropdown"));
    }

    [Fact]
    public void QuickjoinOnATakenNameShowsTheErrorUntilClosed()
    {
        // ann already holds a room named test, the name Quickjoin's room gets below, so creation
        // is refused.
        InLobby("other ann create test", "click Lobby Quickjoin");
        Assert.StartsWith("FAILED TO CREATE ROOM: ", Text("ErrorText"));
        Do("click Lobby closeErrorScreen");
        Assert.True(Shown("Menu"));
        // The room empties and is dropped, so the same name can be made again, with no player
        // limit.
        Do("other ann leave", "click Lobby Quickjoin");
        Step();
        Assert.True(Text("RoomName") == "test" && PhotonNetwork.CurrentRoom.MaxPlayers == 0);
    }

    [Fact]
    public void RoomScreenFollowsPlayersAndTheMasterRole()
    {
        InLobby("other ann create r", "click Lobby OpenRoomBrowser");
        Do("click r OpenRoom");
        Step();
        Do("other bob join r");
        Step();
        Assert.True(Labels() == "ann me bob" && !Shown("StartButton"));
        Do("other ann leave");
        Step();
        // With the master gone, this client is next in join order and takes over.
        Assert.True(Labels() == "me bob" && Shown("StartButton") && Shown("MapDropdown"));
    }

    [Fact]
    public void RoomBrowserListsOnlyJoinableRoomsAndJoinsOne()
    {
        // open has room, full is at its limit of 1, and gone vanishes when its only player leaves.
        InLobby("other ann create open", "other bob create full 1", "other cid create gone 5", "other cid leave", "click Lobby OpenRoomBrowser", "click Lobby CloseRoomBrowser");
        Assert.True(Shown("Menu"));
        Do("click Lobby OpenRoomBrowser");
        // Fed in directly to check that a full room gets no button.
        Lancher.instance.OnRoomListUpdate(new() { new RoomInfo { Name = "full", PlayerCount = 1, MaxPlayers = 1 } });
        Step();
        Assert.Equal("open", Shows(Object.FindObjectsOfType<RoomButton>().Single().gameObject));
        // No object is named open, so Find falls back to the button showing it.
        Do("click open OpenRoom");
        Assert.Equal("JoiningRoom", Text("LoadingText"));
        Step();
        Assert.True(Text("RoomName") == "open" && !Shown("StartButton"));
    }

    [Fact]
    public void LeaveRoomReturnsToTheMenu()
    {
        InLobby("click Lobby Quickjoin");
        Do("click Lobby LeaveRoom");
        Assert.Equal("leaving room", Text("LoadingText"));
        Step();
        Assert.True(Shown("Menu") && PhotonNetwork.CurrentRoom == null);
    }

    [Fact]
    public void StartGameLoadsTheChosenMapOrOnlyAllmapsForRandom()
    {
        InLobby("click Lobby Quickjoin");
        // Counting Random as 0, index 2 is the option 5.
        Do("pick MapDropdown 2", "click Lobby StartGame");
        Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
        for (int i = 0; i < 20; i++)
        {
            Do("pick MapDropdown 0", "click Lobby StartGame");
            Assert.Contains(SceneManager.GetActiveScene().buildIndex, new[] { 2, 5, 7 });
        }
    }

    [Fact]
    public void QuitGameQuitsTheApplication()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        Do("click Lobby QuitGame");
        Assert.True(quit);
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrAsksForASelection()
    {
        Do("click DropdownSample OnButtonClick");
        Assert.Equal("Error: Please make a selection", Text("SampleText"));
        Do("pick PlaceholderDropdown 2", "click DropdownSample OnButtonClick");
        Assert.Equal("Selected values:\n0 - 2", Text("SampleText"));
    }

    [Fact]
    public void FpsDisplayShowsTheAverageEveryFrame()
    {
        Step(1);
        Assert.Equal("60 FPS", Text("Fps"));
    }

    [Fact]
    public void ResolutionListsEachSizeAndSetsTheChosenOneFullscreen()
    {
        Step(1);
        Assert.Equal("[1280 x 720] | 1920 x 1080 | 2560 x 1440", Text("Resolution"));
        Do("pick Resolution 1");
        Assert.True(Screen.currentResolution.ToString() == "1920 x 1080" && Screen.fullScreen);
    }

    [Fact]
    public void RecoilKicksWithinTheAimLimitsAndSettlesBack()
    {
        // The aim limits stay 0, so the aimed kick leaves x and y at 0.
        Recoil recoil = Add<Recoil>(new GameObject("weapon"), "recoilx", 30f, "recoily", 30f, "recoilz", 4f, "snappiness", 6f, "returnSpeed", 2f);
        recoil.RecoilWeapon(true);
        Step(1);
        Vector3 kick = recoil.transform.localRotation.eulerAngles;
        Assert.True(kick.x == 0f && kick.y == 0f && kick.z > 0f);
        // Ten seconds of game time settle z under a tenth of its peak.
        Step(600);
        Assert.True(recoil.transform.localRotation.eulerAngles.z < kick.z / 10f);
    }

    [Fact]
    public void DestoryOverTimeRemovesItsObjectAfterLifeTime()
    {
        Do("spawn Impact");
        // The clone survives 89 frames and is gone by frame 92; the inactive template never
        // counts.
        Step(89);
        Assert.Single(Object.FindObjectsOfType<DestoryOverTime>());
        Step(3);
        Assert.Empty(Object.FindObjectsOfType<DestoryOverTime>());
    }

    [Fact]
    public void LeaderboardRowShowsNameKillsAndDeaths()
    {
        Do("click LeaderboardRow SetDeatils ann 3 1");
        Assert.Equal("ann 3 1", Text("RowName") + " " + Text("RowKills") + " " + Text("RowDeaths"));
    }
}
