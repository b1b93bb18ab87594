/*
 * Runs the multiplayer main menu over Photon: it connects, joins the lobby, asks once for a
 * nickname and a skin, and lets players create, browse, join and leave rooms until the master
 * client loads a map. Network callbacks and button handlers call CloseMenus before showing a
 * screen, so normally only one panel is visible. The room and player lists are rebuilt by cloning
 * a hidden template button or label and destroying the old clones. Static flags and selectedLevel
 * keep their values while the application runs, so the name and skin steps are skipped after they
 * are done.
 */
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class Lancher : MonoBehaviourPunCallbacks
{

    /// <summary>
    /// Assigned in Awake, so if several instances exist, the last one to wake is the one stored.
    /// </summary>
    public static Lancher instance;

    public GameObject loadingScreen;
    public GameObject menubuttons;

    public TMP_Text Loadingtext;
    //create rooms 
    [SerializeField] TMP_InputField createRoominputField;
    [SerializeField] GameObject createRoomScreen;


    [SerializeField] GameObject roomScreen;
    [SerializeField] TMP_Text roomNameTExt;

    [SerializeField] GameObject errorScreen;
    [SerializeField] TMP_Text errortext;

    [SerializeField] GameObject roomBrowserScreen;
    /// <summary>
    /// Clones of roombutton; they are destroyed and rebuilt on every room list update.
    /// </summary>
    [SerializeField] List<RoomButton> allroomButtons = new List<RoomButton>();
    /// <summary>
    /// Template that stays inactive; its parent receives the clones.
    /// </summary>
    [SerializeField] RoomButton roombutton;
    /// <summary>
    /// Keyed by room name and emptied in OnLeftRoom.
    /// </summary>
    private Dictionary<string, RoomInfo> cachedRoomList = new Dictionary<string, RoomInfo>();

    [SerializeField] TMP_Text playerNameLabel;
    /// <summary>
    /// Label clones made from playerNameLabel for the room screen.
    /// </summary>
    private List<TMP_Text> allplayerNames = new List<TMP_Text>();

    [SerializeField] GameObject nameinpScreen;
    /// <summary>
    /// Once true, OnJoinedLobby applies the saved PlayerPrefs name instead of showing the name
    /// screen.
    /// </summary>
    public static bool hasSetNickname;
    [SerializeField] TMP_InputField nameInp;

    [SerializeField] int levelInt;
    /// <summary>
    /// Scene build indices passed to PhotonNetwork.LoadLevel; the map dropdown lists them after a
    /// "Random" entry.
    /// </summary>
    public int[] allmaps;
    /// <summary>
    /// Set by StartGame: false when a specific map is chosen, true for Random.
    /// </summary>
    public bool changeMapsBetweenRounds = true;
    [SerializeField] GameObject startbtn;
    [SerializeField] GameObject testBtn;
    [SerializeField] TMP_Dropdown SelectMapDropdown;

    /// <summary>
    /// Raw dropdown index stored by ChangeMap; StartGame turns it into an allmaps index.
    /// </summary>
    public static int selectedLevel;

    [SerializeField] SkinnedMeshRenderer PlayerMesh;
    [SerializeField] Transform PlayerMeshParent;
    public Material[] allskins;
    [SerializeField] GameObject skinselectMenu;
    [SerializeField] Transform playerSkinDisplayTrans;
    /// <summary>
    /// Index into allskins that the increase and decrease methods wrap at both ends.
    /// </summary>
    public int currentSkinIndex;

    public static bool hasSelectedSkin;
    
    /// <summary>
    /// When true, connects with the project's Photon settings; otherwise sets the app id in code
    /// and connects to the cloud region with the best ping.
    /// </summary>
    public bool ConnectUsingSettings;
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Must run before CloseMenus, which deactivates this parent object.
        PlayerMeshParent = PlayerMesh.transform.parent;
        CloseMenus();
        loadingScreen.SetActive(true);
        Loadingtext.text = "CONNECTING TO NETWORK...";

        // Skipped when a connection already exists, so Start does not reconnect.
        if (!PhotonNetwork.IsConnected)
        {
            if (ConnectUsingSettings)
            {
                PhotonNetwork.ConnectUsingSettings();
            }
            else
            {
                PhotonNetwork.NetworkingClient.AppId = "YOUR_PHOTON_APP_ID";
                PhotonNetwork.ConnectToBestCloudServer();
            }
        }

        // Frees and shows the cursor so the menu buttons can be clicked.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby();
        // Lets LoadLevel on the master client move every player in the room into the same scene.
        PhotonNetwork.AutomaticallySyncScene = true;

        Loadingtext.text = "joining lobby";
    }

    public override void OnJoinedLobby()
    {
        CloseMenus();
        menubuttons.SetActive(true);
        
        // On the first lobby join the name screen replaces the menu buttons and is prefilled from
        // PlayerPrefs; later joins reuse the saved name.
        if(!hasSetNickname)
        {
            CloseMenus();
            nameinpScreen.SetActive(true);
            if (PlayerPrefs.HasKey("PlayerName"))
            {
                nameInp.text = PlayerPrefs.GetString("PlayerName");
            }
        }
        else
        {
            PhotonNetwork.NickName = PlayerPrefs.GetString("PlayerName");
        }
    }

    /// <summary>
    /// Does nothing once a skin has been confirmed; otherwise shows the skin screen and moves the
    /// preview mesh to the display point.
    /// </summary>
    public void SelectSkinCallAfterNickname()
    {
        if (!hasSelectedSkin)
        {
            CloseMenus();
            skinselectMenu.SetActive(true);

            // Unparenting first makes the position, rotation and scale set below world values.
            PlayerMeshParent.parent = null;
            PlayerMeshParent.position = playerSkinDisplayTrans.position;
            PlayerMeshParent.rotation = playerSkinDisplayTrans.rotation;
            PlayerMeshParent.localScale = Vector3.one;
            PlayerMeshParent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides every panel and the skin preview; screen changes call this first and then turn one
    /// panel back on.
    /// </summary>
    void CloseMenus()
    {
        loadingScreen.SetActive(false);
        menubuttons.SetActive(false);
        createRoomScreen.SetActive(false);
        roomScreen.SetActive(false);
        errorScreen.SetActive(false);
        roomBrowserScreen.SetActive(false);
        nameinpScreen.SetActive(false);
        skinselectMenu.SetActive(false);
        PlayerMeshParent.gameObject.SetActive(false);
    }

    public void OpenRoomCreate()
    {
        CloseMenus();
        createRoomScreen.SetActive(true);
    }

    public void createRoom()
    {
        // An empty name is ignored without any message; rooms hold up to five players.
        if(!string.IsNullOrEmpty(createRoominputField.text))
        {
            RoomOptions options = new RoomOptions();
            options.MaxPlayers = 5;
            // Success arrives in OnJoinedRoom and failure in OnCreateRoomFailed; the loading
            // screen stays up until one of them arrives.
            PhotonNetwork.CreateRoom(createRoominputField.text, options);
            CloseMenus();

            Loadingtext.text = "creating room";
            loadingScreen.SetActive(true);
        }
    }

    public override void OnJoinedRoom()
    {
        CloseMenus();
        roomScreen.SetActive(true);

        roomNameTExt.text = PhotonNetwork.CurrentRoom.Name;
        ListPlayers();

        // Only the master client can start the game and pick a map, and the dropdown is refilled
        // each time it joins as master.
        if(PhotonNetwork.IsMasterClient)
        {
            startbtn.SetActive (true);
            populateDropDown();
            SelectMapDropdown.gameObject.SetActive(true);
        }
        else
        {
            startbtn.SetActive(false);
            SelectMapDropdown.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the start button and map dropdown to whichever client is master now.
    /// </summary>
    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        if (PhotonNetwork.IsMasterClient)
        {
            startbtn.SetActive(true);
            SelectMapDropdown.gameObject.SetActive(true);
        }
        else
        {
            startbtn.SetActive(false);
            SelectMapDropdown.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds a label only for the newcomer, while a player leaving triggers a full rebuild through
    /// ListPlayers.
    /// </summary>
    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        TMP_Text newPlayerLabel = Instantiate(playerNameLabel, playerNameLabel.transform.parent);
        newPlayerLabel.text = newPlayer.NickName;
        newPlayerLabel.gameObject.SetActive(true);   

        allplayerNames.Add(newPlayerLabel);
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)

    {
        ListPlayers();
    }

    /// <summary>
    /// Destroys all label clones, then clones the template once for each entry in
    /// PhotonNetwork.PlayerList, including the local player.
    /// </summary>
    private void ListPlayers()
    {
        foreach(TMP_Text player in allplayerNames)
        {
            Destroy(player.gameObject);
        }

        allplayerNames.Clear();

        Player[] players = PhotonNetwork.PlayerList;

        for (int i =0; i < players.Length; i++)
        {
            TMP_Text newPlayerLabel = Instantiate(playerNameLabel, playerNameLabel.transform.parent);
            newPlayerLabel.text = players[i].NickName;
            newPlayerLabel.gameObject.SetActive(true);

            allplayerNames.Add(newPlayerLabel);
        }

    }

    /// <summary>
    /// Shows Photon's message after a fixed prefix; closeErrorScreen returns the player to the
    /// menu.
    /// </summary>
    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        CloseMenus();
        errortext.text = "FAILED TO CREATE ROOM: " + message;
        errorScreen.SetActive(true);
    }

    public void closeErrorScreen()
    {
        CloseMenus();
        menubuttons.SetActive(true);
    }


    public void LeaveRoom()
    {
        // OnLeftRoom fires when leaving completes and brings back the menu buttons.
        PhotonNetwork.LeaveRoom();

        CloseMenus();
        Loadingtext.text = "leaving room";
        loadingScreen.SetActive(true);
    }

    public override void OnLeftRoom()
    {
        // Drops rooms recorded earlier, so the next browser list comes only from updates received
        // after this point.
        cachedRoomList.Clear();
        CloseMenus();
        menubuttons.SetActive(true);
    }

    public void OpenRoomBrowser()
    {
        CloseMenus();
        roomBrowserScreen.SetActive(true);
    }

    public void CloseRoomBrowser()
    {
        CloseMenus();
        menubuttons.SetActive(true);
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        // Updates hold only the rooms that changed; buttons are rebuilt from all rooms kept.
        foreach (RoomInfo info in roomList)
        {
            // Overwrites by name, so a room reported again replaces its older entry; rooms flagged
            // RemovedFromList stay cached and are filtered out below.
            cachedRoomList[info.Name] = info;
        }
        // Reuses the parameter to hold every cached room.
        roomList = new List<RoomInfo>(cachedRoomList.Values);
        foreach (RoomButton rb in allroomButtons)
        {
            Destroy(rb.gameObject);
        }
        allroomButtons.Clear();
        roombutton.gameObject.SetActive(false);
        for (int i=0; i<roomList.Count; i++)
        {
            // Full and removed rooms get no button: with MaxPlayers 5, a room with 5 players is
            // hidden and one with 4 is listed.
            if (roomList[i].PlayerCount != roomList[i].MaxPlayers && !roomList[i].RemovedFromList)
            {
                RoomButton newButton = Instantiate(roombutton, roombutton.transform.parent);
                newButton.SetButtonDetails(roomList[i]);
                newButton.gameObject.SetActive(true);
                allroomButtons.Add(newButton);

            }
        }
    }

    public void JoinRoom(RoomInfo inputInfo)
    {
        // Joins by name; like room creation, the result arrives in OnJoinedRoom.
        PhotonNetwork.JoinRoom(inputInfo.Name);
        CloseMenus();
        Loadingtext.text = "JoiningRoom";
        loadingScreen.SetActive(true);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Ignores an empty name; a valid name goes to Photon, is saved in PlayerPrefs for later runs,
    /// and marks the step done.
    /// </summary>
    public void SetNickname()
    {
        if(!string.IsNullOrEmpty(nameInp.text))
        {
            PhotonNetwork.NickName = nameInp.text;
            PlayerPrefs.SetString("PlayerName", nameInp.text);
            CloseMenus();
            menubuttons.SetActive(true);
            hasSetNickname = true;
        }
    }

    public void StartGame()
    {

        Debug.Log("selected level: " + selectedLevel.ToString());
        // Index 0 is the "Random" entry. Option i > 0 stands for allmaps[i - 1].
        if (selectedLevel > 0)
        {
            changeMapsBetweenRounds = false;
            // With allmaps {2, 3}, option 2 loads allmaps[1], which is build index 3.
            PhotonNetwork.LoadLevel(allmaps[selectedLevel - 1]);
        }
        else
        {
            changeMapsBetweenRounds = true;
            // The int overload of Random.Range excludes its upper bound, so every index from 0 to
            // allmaps.Length - 1 can be picked.
            PhotonNetwork.LoadLevel(allmaps[Random.Range(0, allmaps.Length)]);

        }
    }

    public void ChangeMap()
    {
        // Stores the raw index; StartGame applies the offset of one.
        selectedLevel = SelectMapDropdown.value;
    }

    /// <summary>
    /// Builds "Random" followed by each build index as text, so option i &gt; 0 lines up with
    /// allmaps[i - 1].
    /// </summary>
    public void populateDropDown()
    {
        List<string> maps = new List<string>();
        maps.Add("Random");

        foreach (int map in allmaps)
        {
            maps.Add(map.ToString());
        }

        SelectMapDropdown.ClearOptions();
        SelectMapDropdown.AddOptions(maps);
    }

    public void Quickjoin()
    {
        // Uses a fixed room name and default options; if that room already exists, creation fails
        // and OnCreateRoomFailed shows the error.
        PhotonNetwork.CreateRoom("test");
        CloseMenus();
        Loadingtext.text = "creating room";
        loadingScreen.SetActive(true);
    }

    /// <summary>
    /// Wraps past the last skin: with 3 skins, index 2 becomes 0.
    /// </summary>
    public void IncreaseSkinIndex()
    {
        if(currentSkinIndex +1 >=allskins.Length)
        {
            currentSkinIndex = 0;
        }
        else
        {
            currentSkinIndex++;
        }
        DisplaySkin();
    }

    /// <summary>
    /// Wraps below zero: with 3 skins, index 0 becomes 2.
    /// </summary>
    public void DecreaseSkinIndex()
    {

        if (currentSkinIndex - 1 <0)
        {
            currentSkinIndex = allskins.Length-1;
        }
        else
        {
            currentSkinIndex--;
        }

        DisplaySkin();
    }

    /// <summary>
    /// Applies the chosen material to the preview mesh.
    /// </summary>
    void DisplaySkin()
    {
        PlayerMesh.material = allskins[currentSkinIndex];
    }

    /// <summary>
    /// Marks the skin as chosen so the skin screen is not shown again during this run; the choice
    /// stays in currentSkinIndex.
    /// </summary>
    public void selectSkin()
    {
        CloseMenus();
        menubuttons.SetActive(true);
        hasSelectedSkin = true;
    }
}
