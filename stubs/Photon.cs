// Stand-in for Photon PUN (Photon.Pun, Photon.Realtime) and, as LobbyServer, Photon's lobby server, in process.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Realtime
{
    public class Player { public string NickName; }

    // MaxPlayers 0: no limit.
    public class RoomOptions { public int MaxPlayers; }

    public class RoomInfo
    {
        public string Name;
        public int PlayerCount, MaxPlayers;
        public bool RemovedFromList;
    }

    public class Room : RoomInfo
    {
        // In join order; the first is the master client.
        internal readonly List<Player> players = new();
    }

    public class LoadBalancingClient { public string AppId; }

    // Other players act by nickname; each call returns the refusal, or null.
    public static class LobbyServer
    {
        static readonly Dictionary<string, Room> rooms = new();

        public static string Create(string nickName, string room, int maxPlayers) => CreateRoom(Other(nickName), room, new RoomOptions { MaxPlayers = maxPlayers });
        public static string Join(string nickName, string room) => JoinRoom(Other(nickName), room);
        public static string Leave(string nickName) => LeaveRoom(Other(nickName));

        public static void Reset()
        {
            rooms.Clear();
            PhotonNetwork.pending.Clear();
            PhotonNetwork.IsConnected = PhotonNetwork.inLobby = false;
        }

        static Player Other(string nickName) => rooms.Values.SelectMany(r => r.players).FirstOrDefault(p => p.NickName == nickName && p != PhotonNetwork.LocalPlayer) ?? new Player { NickName = nickName };
        internal static Room RoomOf(Player player) => rooms.Values.FirstOrDefault(r => r.players.Contains(player));

        internal static string CreateRoom(Player player, string name, RoomOptions options) =>
            rooms.TryAdd(name, new Room { Name = name, MaxPlayers = options?.MaxPlayers ?? 0 }) ? JoinRoom(player, name) : "A room named " + name + " already exists.";

        internal static string JoinRoom(Player player, string name)
        {
            if (!rooms.TryGetValue(name, out Room room) || room.MaxPlayers > 0 && room.players.Count >= room.MaxPlayers)
            {
                return "Room " + name + " is full or missing.";
            }
            room.players.Add(player);
            Changed(room, player, c => c.OnPlayerEnteredRoom(player));
            return null;
        }

        internal static string LeaveRoom(Player player)
        {
            Room room = RoomOf(player) ?? throw new InvalidOperationException("Not in a room.");
            bool master = room.players[0] == player;
            room.players.Remove(player);
            Changed(room, player, c => c.OnPlayerLeftRoom(player));
            if (master && room.players.Contains(PhotonNetwork.LocalPlayer))
            {
                PhotonNetwork.Send(c => c.OnMasterClientSwitched(room.players[0]));
            }
            return null;
        }

        // This client hears of others in its room, or in the lobby of every room.
        static void Changed(Room room, Player player, Action<MonoBehaviourPunCallbacks> inRoom)
        {
            room.PlayerCount = room.players.Count;
            if (room.RemovedFromList = room.PlayerCount == 0)
            {
                rooms.Remove(room.Name);
            }
            if (player != PhotonNetwork.LocalPlayer && room.players.Contains(PhotonNetwork.LocalPlayer))
            {
                PhotonNetwork.Send(inRoom);
            }
            SendRoomList(room);
        }

        internal static void SendRoomList(Room changed)
        {
            List<RoomInfo> list = rooms.Values.Union(new[] { changed }).Where(r => r != null).ToList<RoomInfo>();
            if (PhotonNetwork.inLobby && PhotonNetwork.CurrentRoom == null)
            {
                PhotonNetwork.Send(c => c.OnRoomListUpdate(list));
            }
        }
    }
}

namespace Photon.Pun
{
    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
        public virtual void OnLeftRoom() { }
    }

    class PhotonHandler : MonoBehaviour
    {
        // Callbacks arrive on a later frame than the call that caused them.
        void Update()
        {
            while (PhotonNetwork.pending.TryPeek(out var next) && next.frame < Time.frameCount)
            {
                // Every active MonoBehaviourPunCallbacks gets each callback here; PUN calls only
                // those registered as callback targets, which they become when enabled.
                Array.ForEach(FindObjectsOfType<MonoBehaviourPunCallbacks>(), PhotonNetwork.pending.Dequeue().call);
            }
        }
    }

    public static class PhotonNetwork
    {
        public static readonly LoadBalancingClient NetworkingClient = new();
        public static readonly Player LocalPlayer = new();
        public static bool AutomaticallySyncScene, IsConnected;
        internal static bool inLobby;
        internal static readonly Queue<(int frame, Action<MonoBehaviourPunCallbacks> call)> pending = new();
        static PhotonHandler handler;

        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static Room CurrentRoom => LobbyServer.RoomOf(LocalPlayer);
        public static bool IsMasterClient => CurrentRoom?.players[0] == LocalPlayer;
        /// <summary>
        /// Players are in join order here; PUN's PlayerList is sorted by ActorNumber.
        /// </summary>
        public static Player[] PlayerList => CurrentRoom.players.ToArray();

        public static void ConnectUsingSettings()
        {
            IsConnected = true;
            Send(c => c.OnConnectedToMaster());
        }

        /// <summary>
        /// Same as ConnectUsingSettings here; PUN instead pings the regions and connects to the one
        /// with the lowest ping.
        /// </summary>
        public static void ConnectToBestCloudServer() => ConnectUsingSettings();

        public static void JoinLobby()
        {
            inLobby = true;
            Send(c => c.OnJoinedLobby());
            LobbyServer.SendRoomList(null);
        }

        public static void CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            string refusal = LobbyServer.CreateRoom(LocalPlayer, roomName, roomOptions);
            Send(refusal == null ? c => c.OnJoinedRoom() : c => c.OnCreateRoomFailed(32766, refusal));
        }

        /// <summary>
        /// A refused join sends no callback in this stub, unlike PUN, which calls OnJoinRoomFailed.
        /// </summary>
        public static void JoinRoom(string roomName)
        {
            if (LobbyServer.JoinRoom(LocalPlayer, roomName) == null)
            {
                Send(c => c.OnJoinedRoom());
            }
        }

        public static void LeaveRoom()
        {
            Send(c => c.OnLeftRoom());
            LobbyServer.LeaveRoom(LocalPlayer);
        }

        /// <summary>
        /// Only this client's scene changes here; in PUN with AutomaticallySyncScene set, the
        /// master client's LoadLevel also moves the other clients to the level.
        /// </summary>
        public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);

        internal static void Send(Action<MonoBehaviourPunCallbacks> call)
        {
            if (handler == null || !handler.gameObject.activeSelf)
            {
                handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
            }
            pending.Enqueue((Time.frameCount, call));
        }
    }
}
