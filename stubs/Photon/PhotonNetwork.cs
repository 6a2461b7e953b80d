// Stand-in for Photon PUN (Photon.Pun.PhotonNetwork, ServerSettings): connection, lobby and rooms kept in this process, with the callbacks delivered to MonoBehaviourPunCallbacks on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Pun
{
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public static class PhotonNetwork
    {
        /// <summary>The rooms of this process (the "server"), by name.</summary>
        static readonly Dictionary<string, Room> s_rooms = new Dictionary<string, Room>();
        static readonly List<MonoBehaviourPunCallbacks> s_targets = new List<MonoBehaviourPunCallbacks>();
        static string s_lastRoomName;

        public static ServerSettings PhotonServerSettings { get; } = new ServerSettings();
        /// <summary>
        /// Only stored. Here LoadLevel loads the scene for this client alone. In PUN, with this
        /// set, the other clients follow the master client's LoadLevel.
        /// </summary>
        public static bool AutomaticallySyncScene { get; set; }
        /// <summary>
        /// Only stored. PUN keeps clients of different game versions apart, but any caller can
        /// reach every room of this process.
        /// </summary>
        public static string GameVersion { get; set; }
        public static float KeepAliveInBackground { get; set; } = 60f;
        public static Photon.Realtime.Player LocalPlayer { get; } = new Photon.Realtime.Player(true);
        public static string NickName { get { return LocalPlayer.NickName; } set { LocalPlayer.NickName = value; } }
        public static ClientState NetworkClientState { get; private set; } = ClientState.PeerCreated;
        public static bool IsConnected { get { return NetworkClientState != ClientState.PeerCreated && NetworkClientState != ClientState.Disconnected; } }
        public static bool InRoom { get { return NetworkClientState == ClientState.Joined; } }
        public static Room CurrentRoom { get; private set; }
        public static bool IsMasterClient { get { return CurrentRoom != null && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber; } }
        /// <summary>The players connected but not in a room: here, this client alone.</summary>
        public static int CountOfPlayersOnMaster { get { return IsConnected && CurrentRoom == null ? 1 : 0; } }

        public static Photon.Realtime.Player[] PlayerList
        {
            get { return CurrentRoom == null ? new Photon.Realtime.Player[0] : CurrentRoom.Players.Values.OrderBy(p => p.ActorNumber).ToArray(); }
        }

        internal static void AddCallbackTarget(MonoBehaviourPunCallbacks target) { if (!s_targets.Contains(target)) s_targets.Add(target); }
        internal static void RemoveCallbackTarget(MonoBehaviourPunCallbacks target) { s_targets.Remove(target); }

        /// <summary>Calls the callback on every registered MonoBehaviourPunCallbacks, on a later frame.</summary>
        internal static void Callback(Action<MonoBehaviourPunCallbacks> call) { PhotonHandler.Enqueue(() => Notify(call)); }

        static void Notify(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (MonoBehaviourPunCallbacks target in s_targets.ToArray())
                if (target != null && s_targets.Contains(target)) call(target);
        }

        /// <summary>Runs the state change on a later frame if the client is still in the expected state, then its callbacks.</summary>
        static void Later(ClientState expected, Action change)
        {
            PhotonHandler.Enqueue(() => { if (NetworkClientState == expected) change(); });
        }

        static bool Warn(string message)
        {
            Debug.LogWarning(message);
            return false;
        }

        // ---- connection ----

        public static bool ConnectUsingSettings()
        {
            if (IsConnected) return Warn("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + NetworkClientState);
            NetworkClientState = ClientState.ConnectingToMasterServer;
            Later(ClientState.ConnectingToMasterServer, () =>
            {
                NetworkClientState = ClientState.ConnectedToMasterServer;
                Notify(t => t.OnConnectedToMaster());
            });
            return true;
        }

        public static bool ConnectToRegion(string region)
        {
            PhotonServerSettings.AppSettings.FixedRegion = region;
            return ConnectUsingSettings();
        }

        /// <summary>Disconnects at once (the room is left); OnDisconnected follows on a later frame.</summary>
        public static void Disconnect()
        {
            if (!IsConnected) return;
            RemoveLocalPlayerFromRoom();
            NetworkClientState = ClientState.Disconnected;
            CurrentRoom = null;
            Callback(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        /// <summary>Connects again and rejoins the last room, if it still exists.</summary>
        public static bool ReconnectAndRejoin()
        {
            if (IsConnected || s_lastRoomName == null) return false;
            NetworkClientState = ClientState.Joining;
            Join(s_lastRoomName);
            return true;
        }

        // ---- lobby ----

        /// <summary>Joins the lobby; OnRoomListUpdate then lists the open, visible rooms of this process.</summary>
        public static bool JoinLobby()
        {
            if (NetworkClientState != ClientState.ConnectedToMasterServer)
                return Warn("JoinLobby() failed. Can only join a lobby on the master server. Current state: " + NetworkClientState);
            NetworkClientState = ClientState.JoiningLobby;
            Later(ClientState.JoiningLobby, () =>
            {
                // PUN calls OnJoinedLobby before the room list arrives; this stub has no such
                // callback.
                NetworkClientState = ClientState.JoinedLobby;
                // The list is sent once. Unlike PUN, which keeps sending updates while the client
                // is in the lobby, rooms made or changed later reach no OnRoomListUpdate here.
                List<RoomInfo> list = s_rooms.Values.Where(r => r.IsVisible && r.IsOpen).Select(r => r.ToInfo(false)).ToList();
                Notify(t => t.OnRoomListUpdate(list));
            });
            return true;
        }

        // ---- rooms ----

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
        {
            if (NetworkClientState != ClientState.ConnectedToMasterServer && NetworkClientState != ClientState.JoinedLobby)
                return Warn("CreateRoom failed. Client is not on the master server. Current state: " + NetworkClientState);
            // typedLobby and expectedUsers are ignored. Of the options, only visibility, openness,
            // the player limit and the room properties are read.
            RoomOptions options = roomOptions ?? new RoomOptions();
            string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            NetworkClientState = ClientState.Joining;
            Later(ClientState.Joining, () =>
            {
                if (s_rooms.ContainsKey(name))
                {
                    NetworkClientState = ClientState.ConnectedToMasterServer;
                    Notify(t => t.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
                    return;
                }
                Room room = new Room
                {
                    Name = name, IsOpen = options.IsOpen, IsVisible = options.IsVisible, MaxPlayers = options.MaxPlayers,
                    propsListedInLobby = options.CustomRoomPropertiesForLobby,
                };
                if (options.CustomRoomProperties != null) Photon.Realtime.Player.Merge(room.CustomProperties, options.CustomRoomProperties);
                s_rooms[name] = room;
                // Only OnJoinedRoom follows. PUN calls OnCreatedRoom before it on the client that
                // created the room.
                Enter(room);
            });
            return true;
        }

        public static bool JoinRoom(string roomName, string[] expectedUsers = null)
        {
            if (NetworkClientState != ClientState.ConnectedToMasterServer && NetworkClientState != ClientState.JoinedLobby)
                return Warn("JoinRoom failed. Client is not on the master server. Current state: " + NetworkClientState);
            if (string.IsNullOrEmpty(roomName)) return Warn("JoinRoom failed. A roomname is required.");
            NetworkClientState = ClientState.Joining;
            Join(roomName);
            return true;
        }

        static void Join(string roomName)
        {
            Later(ClientState.Joining, () =>
            {
                s_rooms.TryGetValue(roomName, out Room room);
                string error = room == null ? "Game does not exist" : !room.IsOpen ? "Game closed"
                    : room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers ? "Game full" : null;
                if (error != null)
                {
                    NetworkClientState = ClientState.ConnectedToMasterServer;
                    short code = (short)(room == null ? 32758 : !room.IsOpen ? 32764 : 32765);
                    Notify(t => t.OnJoinRoomFailed(code, error));
                    return;
                }
                Enter(room);
            });
        }

        static void Enter(Room room)
        {
            LocalPlayer.ActorNumber = room.nextActorNumber++;
            LocalPlayer.room = room;
            room.Players[LocalPlayer.ActorNumber] = LocalPlayer;
            if (!room.Players.ContainsKey(room.MasterClientId)) room.MasterClientId = LocalPlayer.ActorNumber;
            CurrentRoom = room;
            s_lastRoomName = room.Name;
            NetworkClientState = ClientState.Joined;
            Notify(t => t.OnJoinedRoom());
        }

        /// <summary>Leaves the room; the client goes back to the master server (OnConnectedToMaster). An empty room closes.</summary>
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (NetworkClientState != ClientState.Joined) return Warn("PhotonNetwork.LeaveRoom() failed. Not in a room. Current state: " + NetworkClientState);
            // becomeInactive is ignored: the player is removed at once rather than kept inactive
            // for the room's PlayerTtl. Unlike PUN, no OnLeftRoom callback comes before
            // OnConnectedToMaster.
            RemoveLocalPlayerFromRoom();
            NetworkClientState = ClientState.Leaving;
            Later(ClientState.Leaving, () =>
            {
                CurrentRoom = null;
                NetworkClientState = ClientState.ConnectedToMasterServer;
                Notify(t => t.OnConnectedToMaster());
            });
            return true;
        }

        static void RemoveLocalPlayerFromRoom()
        {
            Room room = LocalPlayer.room;
            if (room == null) return;
            room.Players.Remove(LocalPlayer.ActorNumber);
            // The empty room is removed at once, whatever its EmptyRoomTtl.
            if (room.Players.Count == 0) s_rooms.Remove(room.Name);
            else if (room.MasterClientId == LocalPlayer.ActorNumber) room.MasterClientId = room.Players.Keys.Min();
            LocalPlayer.room = null;
            LocalPlayer.ActorNumber = -1;
        }

        internal static void EndSession()
        {
            RemoveLocalPlayerFromRoom();
            s_rooms.Clear();
            s_lastRoomName = null;
            CurrentRoom = null;
            NetworkClientState = ClientState.Disconnected;
        }

        /// <summary>Removes the keys from the local player's properties, here only, as PUN does.</summary>
        public static void RemovePlayerCustomProperties(string[] customPropertiesToDelete)
        {
            if (customPropertiesToDelete == null || customPropertiesToDelete.Length == 0)
            {
                LocalPlayer.CustomProperties = new Hashtable();
                return;
            }
            foreach (string key in customPropertiesToDelete) LocalPlayer.CustomProperties.Remove(key);
        }

        // ---- scenes ----

        public static void LoadLevel(int levelNumber) { SceneManager.LoadScene(levelNumber); }
    }

    /// <summary>Delivers the queued network callbacks from its Update (a DontDestroyOnLoad object, made on first use).</summary>
    internal sealed class PhotonHandler : MonoBehaviour
    {
        static PhotonHandler s_instance;
        static readonly Queue<Action> s_queue = new Queue<Action>();

        internal static void Enqueue(Action action)
        {
            s_queue.Enqueue(action);
            if (s_instance != null) return;
            GameObject go = new GameObject("PhotonMono");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<PhotonHandler>();
        }

        void Update()
        {
            // Only what was queued before this frame; what the callbacks queue waits for the next one.
            for (int n = s_queue.Count; n > 0 && s_queue.Count > 0; n--) s_queue.Dequeue()();
        }

        /// <summary>The session ends with its handler (the engine torn down, the application closed).</summary>
        void OnDestroy()
        {
            if (!ReferenceEquals(s_instance, this)) return;
            s_queue.Clear();
            PhotonNetwork.EndSession();
        }
    }
}
