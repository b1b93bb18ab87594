// The engine's part: builds the scene, runs frames and passes the player's commands (see README) to the scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the objects the scripts expect, then steps frames and runs one text command per console
/// line; the tests call Build, Run, Find and Shows directly.
/// </summary>
public static class ExampleScene
{
    // What the scene wires to each dropdown's change.
    static readonly Dictionary<string, Action> wired = new();

    public static void Main()
    {
        Build();
        Application.quitting += () => Environment.Exit(0);
        // ReadLine runs on a pool thread so frames keep advancing while no input has arrived.
        Task<string> line = Task.Run(Console.ReadLine);
        // Each pass advances game time by exactly 1/60 s, however long the frame really took.
        for (float resume = 0f; ; Thread.Sleep(16))
        {
            Engine.Frame(1f / 60f);
            // Lines already typed run back to back in one frame until one returns a wait; e.g. at
            // Time.time 1.0, "wait 2" sets resume to 3.0, holding the next line for about 120
            // frames.
            while (Time.time >= resume && line.IsCompleted)
            {
                // ReadLine gives null at end of input, which is treated as quit.
                resume = Time.time + Run(line.Result ?? "quit");
                line = Task.Run(Console.ReadLine);
            }
        }
    }

    public static void Build()
    {
        // The RoomButton template is inactive under Browser, so active-only searches skip it.
        GameObject lobby = Make("Lobby"), loading = Make("Loading"), menu = Make("Menu"), create = Make("CreateRoom"), room = Make("Room"),
            error = Make("Error"), browser = Make("Browser"), prompt = Make("NamePrompt"), button = Make("RoomButton", browser, false);
        Material[] skins = { new Material { name = "Red" }, new Material { name = "Green" }, new Material { name = "Blue" } };
        Transform display = Make("SkinDisplay").transform;
        display.position = new Vector3(0f, 1f, 3f);
        // Lancher's fields are set by name through Add; its ChangeMap is stored so the pick
        // command can call it after setting MapDropdown's value.
        wired["MapDropdown"] = Add<Lancher>(lobby, "loadingScreen", loading, "menubuttons", menu, "Loadingtext", Text("LoadingText", loading),
            "createRoominputField", Add<TMP_InputField>(Make("RoomNameInput", create)), "createRoomScreen", create,
            "roomScreen", room, "roomNameTExt", Text("RoomName", room), "errorScreen", error, "errortext", Text("ErrorText", error),
            "roomBrowserScreen", browser, "roombutton", Add<RoomButton>(button, "buttonText", Add<TextMeshProUGUI>(button)),
            "playerNameLabel", Add<TextMeshProUGUI>(Make("PlayerLabel", room, false)), "nameinpScreen", prompt,
            "nameInp", Add<TMP_InputField>(Make("NameInput", prompt)), "allmaps", new[] { 2, 5, 7 }, "startbtn", Make("StartButton", room),
            "SelectMapDropdown", Add<TMP_Dropdown>(Make("MapDropdown", room)),
            "PlayerMesh", Add<SkinnedMeshRenderer>(Make("PlayerMesh", Make("PlayerModel", lobby)), "material", skins[0]), "allskins", skins,
            "skinselectMenu", Make("SkinMenu"), "playerSkinDisplayTrans", display, "ConnectUsingSettings", true).ChangeMap;

        GameObject resolution = Make("Resolution"), fps = Make("Fps"), sample = Make("DropdownSample"), weapon = Make("Weapon"), row = Make("LeaderboardRow");
        Add<TMP_Dropdown>(resolution);
        wired["Resolution"] = Add<resolutionSelection>(resolution, "resolutionsArray", new[] { new Vector2Int(1280, 720), new Vector2Int(1920, 1080), new Vector2Int(2560, 1440) }).Resolution;
        Add<TextMeshProUGUI>(fps);
        Add<FpsDisplay>(fps);
        Add<DropdownSample>(sample, "text", Text("SampleText", sample), "dropdownWithoutPlaceholder", Dropdown("Dropdown", sample, 0),
            "dropdownWithPlaceholder", Dropdown("PlaceholderDropdown", sample, -1));
        Add<Gun>(weapon, "isAutomatic", true, "muzzleFlash", Make("MuzzleFlash", weapon, false),
            "ShotDamage", 25, "ADSZoom", 40f, "ShotSound", Add<AudioSource>(weapon));
        Add<Recoil>(weapon, "aimrecoilx", 0.5f, "aimrecoily", 0.5f, "recoilx", 2f, "recoily", 2f, "recoilz", 4f, "snappiness", 6f, "returnSpeed", 2f);
        Add<LeaderboardPlayer>(row, "playerName", Text("RowName", row), "killText", Text("RowKills", row), "deathText", Text("RowDeaths", row));
        // Impact is an inactive template with no parent; the spawn command clones and activates
        // it.
        Add<DestoryOverTime>(Make("Impact", null, false));
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent?.transform;
        g.SetActive(active);
        return g;
    }

    // Adds a component with its serialized fields.
    public static T Add<T>(GameObject g, params object[] fields) where T : Component, new()
    {
        T c = g.AddComponent<T>();
        // fields alternates name and value. A name T does not have makes GetField return null and
        // the call throw; private fields declared only on a base type are not searched.
        for (int i = 0; i < fields.Length; i += 2)
        {
            // No conversion is made, so 25 fits an int field but not a float one.
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, fields[i + 1]);
        }
        return c;
    }

    static TextMeshProUGUI Text(string name, GameObject parent) => Add<TextMeshProUGUI>(Make(name, parent));

    static TMP_Dropdown Dropdown(string name, GameObject parent, int value)
    {
        TMP_Dropdown dropdown = Add<TMP_Dropdown>(Make(name, parent), "value", value);
        dropdown.AddOptions(new List<string> { "A", "B", "C" });
        return dropdown;
    }

    // By name, or a clone by the text it shows.
    public static GameObject Find(string name) => (Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.gameObject.name == name)
        ?? Object.FindObjectsOfType<Transform>().FirstOrDefault(t => Shows(t.gameObject) == name))?.gameObject;

    public static string Shows(GameObject g)
    {
        TMP_Dropdown d = g.GetComponent<TMP_Dropdown>();
        // Text comes first, then input text, then a material name, then the dropdown's options
        // with the selected one bracketed, e.g. value 0 over Random, 2, 5, 7 gives "[Random] | 2 |
        // 5 | 7".
        return g.GetComponent<TMP_Text>()?.text ?? g.GetComponent<TMP_InputField>()?.text ?? g.GetComponent<SkinnedMeshRenderer>()?.material.name
            ?? (d == null ? "" : string.Join(" | ", d.options.Select((o, i) => i == d.value ? "[" + o.text + "]" : o.text)));
    }

    // Returns the seconds to wait.
    public static float Run(string line)
    {
        string[] w = line.Split(' ');
        switch (w[0])
        {
            case "click":
                // click <object> <method> <args>: the first component on that object, inactive
                // ones included, with a public method of that name is used; First throws if none
                // has it.
                MonoBehaviour target = Object.FindObjectsOfType<MonoBehaviour>(true).First(c => c.gameObject == Find(w[1]) && c.GetType().GetMethod(w[2]) != null);
                MethodInfo method = target.GetType().GetMethod(w[2]);
                // Words after the method name are converted to the parameter types in order, e.g.
                // "SetDeatils ann 3 1" passes ann, 3 and 1.
                method.Invoke(target, method.GetParameters().Select((p, i) => Convert.ChangeType(w[i + 3], p.ParameterType)).ToArray());
                break;
            case "type":
                // The rest of the line is rejoined with single spaces, so typed text may contain
                // spaces.
                Find(w[1]).GetComponent<TMP_InputField>().text = string.Join(" ", w.Skip(2));
                break;
            case "pick":
                Find(w[1]).GetComponent<TMP_Dropdown>().value = int.Parse(w[2]);
                // Setting value fires nothing by itself, so the action wired under the same object
                // name runs next, if there is one.
                wired.GetValueOrDefault(w[1])?.Invoke();
                break;
            case "spawn":
                // Find tries names first, inactive objects included, so a hidden template is
                // found; the clone keeps its parent.
                Object.Instantiate(Find(w[1]), Find(w[1]).transform.parent).SetActive(true);
                break;
            case "wait":
                // The only command that delays later ones, in game seconds.
                return float.Parse(w[1]);
            case "show":
                foreach (Transform t in Object.FindObjectsOfType<Transform>())
                {
                    Vector3 r = t.localRotation.eulerAngles;
                    Console.WriteLine(t.gameObject.name + ": " + Shows(t.gameObject) + (r.Equals(Vector3.zero) ? "" : " rotation " + r));
                }
                break;
            case "other":
                // other <nick> create <room> [max] | join <room> | leave; any verb besides create
                // and join leaves. A missing max means 0, no limit; the refusal or ok is printed.
                Console.WriteLine((w[2] == "create" ? LobbyServer.Create(w[1], w[3], w.Length > 4 ? int.Parse(w[4]) : 0)
                    : w[2] == "join" ? LobbyServer.Join(w[1], w[3]) : LobbyServer.Leave(w[1])) ?? "ok");
                break;
            case "quit":
                Environment.Exit(0);
                break;
        }
        // Unknown commands do nothing and cost no time.
        return 0f;
    }
}
