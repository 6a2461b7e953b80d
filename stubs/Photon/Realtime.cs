// Stand-in for Photon Realtime (Photon.Realtime): Player, RoomInfo, Room, RoomOptions, TypedLobby, AppSettings, DisconnectCause, ClientState, for rooms kept in this process.
using System.Collections.Generic;
using Photon.Pun;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Realtime
{
    public class Player
    {
        internal Room room;

        internal Player(bool isLocal) { IsLocal = isLocal; ActorNumber = -1; }

        /// <summary>The player's number in the room (-1 outside a room).</summary>
        public int ActorNumber { get; internal set; }
        public bool IsLocal { get; }
        public string NickName { get; set; }
        public Hashtable CustomProperties { get; set; } = new Hashtable();
        public bool IsMasterClient { get { return room != null && room.MasterClientId == ActorNumber; } }

        /// <summary>Merges the properties (a null value removes its key); in a room, OnPlayerPropertiesUpdate follows on a later frame.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0) return false;
            Hashtable changed = Merge(CustomProperties, propertiesToSet);
            if (room != null) PhotonNetwork.Callback(t => t.OnPlayerPropertiesUpdate(this, changed));
            return true;
        }

        internal static Hashtable Merge(Hashtable target, Hashtable changes)
        {
            Hashtable copy = new Hashtable();
            foreach (KeyValuePair<object, object> kv in changes)
            {
                copy[kv.Key] = kv.Value;
                if (kv.Value == null) target.Remove(kv.Key); else target[kv.Key] = kv.Value;
            }
            return copy;
        }

        public override string ToString() { return "#" + ActorNumber + " '" + NickName + "'"; }
    }

    public class RoomInfo
    {
        public bool RemovedFromList { get; internal set; }
        public string Name { get; internal set; }
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();
        public int MaxPlayers { get; internal set; }
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public virtual int PlayerCount { get; internal set; }
    }

    public class Room : RoomInfo
    {
        internal int nextActorNumber = 1;
        internal string[] propsListedInLobby;

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int MasterClientId { get; internal set; }
        /// <summary>
        /// Only stored: nothing here reads PlayerTtl or EmptyRoomTtl. A leaving player and an empty
        /// room go at once, where Photon keeps them for these times.
        /// </summary>
        public int PlayerTtl { get; set; }
        public int EmptyRoomTtl { get; set; }
        public override int PlayerCount { get { return Players.Count; } }

        /// <summary>What a lobby lists of this room: a copy, with only the properties listed for the lobby.</summary>
        internal RoomInfo ToInfo(bool removed)
        {
            RoomInfo info = new RoomInfo { Name = Name, MaxPlayers = MaxPlayers, IsOpen = IsOpen, IsVisible = IsVisible, PlayerCount = PlayerCount, RemovedFromList = removed };
            if (propsListedInLobby != null)
                foreach (string key in propsListedInLobby)
                    if (CustomProperties.TryGetValue(key, out object value)) info.CustomProperties[key] = value;
            return info;
        }
    }

    public class RoomOptions
    {
        public bool IsVisible { get; set; } = true;
        public bool IsOpen { get; set; } = true;
        public int MaxPlayers { get; set; }
        public bool CleanupCacheOnLeave { get; set; } = true;
        public Hashtable CustomRoomProperties { get; set; }
        public string[] CustomRoomPropertiesForLobby { get; set; }
    }

    public class TypedLobby { }

    public class AppSettings
    {
        public string FixedRegion;
    }

    public enum DisconnectCause { None, DisconnectByClientLogic }

    public enum ClientState
    {
        PeerCreated, ConnectingToMasterServer, ConnectedToMasterServer, JoiningLobby, JoinedLobby,
        Joining, Joined, Leaving, Disconnected,
    }
}
