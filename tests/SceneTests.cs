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
    static readonly string prefs = Path.GetTempFileName();

    // A new scene, lobby server and PlayerPrefs of the tests' own.
    public SceneTests()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
        File.Delete(prefs);
        Array.ForEach(Object.FindObjectsOfType<Transform>(true), t => Object.Destroy(t.gameObject));
        Step(1);
        LobbyServer.Reset();
        Lancher.hasSetNickname = Lancher.hasSelectedSkin = false;
        Build();
    }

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
        Recoil recoil = Add<Recoil>(new GameObject("weapon"), "recoilx", 30f, "recoily", 30f, "recoilz", 4f, "snappiness", 6f, "returnSpeed", 2f);
        recoil.RecoilWeapon(true);
        Step(1);
        Vector3 kick = recoil.transform.localRotation.eulerAngles;
        Assert.True(kick.x == 0f && kick.y == 0f && kick.z > 0f);
        Step(600);
        Assert.True(recoil.transform.localRotation.eulerAngles.z < kick.z / 10f);
    }

    [Fact]
    public void DestoryOverTimeRemovesItsObjectAfterLifeTime()
    {
        Do("spawn Impact");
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
