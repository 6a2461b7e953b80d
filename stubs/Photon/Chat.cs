// Stand-in for Photon Chat (Photon.Chat): ChatClient and IChatClientListener over channels kept in this process; events reach the listener from ChatClient.Service().
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace Photon.Chat
{
    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
        void OnUserSubscribed(string channel, string user);
        void OnUserUnsubscribed(string channel, string user);
    }

    /// <summary>
    /// Only five states exist here, and a connect goes from ConnectingToNameServer straight to
    /// ConnectedToFrontEnd; Photon Chat has more states (name server, authentication, front end)
    /// and reports each one through OnChatStateChange.
    /// </summary>
    public enum ChatState { Uninitialized, ConnectingToNameServer, ConnectedToFrontEnd, Disconnecting, Disconnected }

    /// <summary>
    /// Only Offline and Online are defined here; Photon Chat also defines Invisible, Away, DND, LFG
    /// and Playing.
    /// </summary>
    public static class ChatUserStatus
    {
        public const int Offline = 0;
        public const int Online = 2;
    }

    public class AuthenticationValues
    {
        public AuthenticationValues(string userId) { UserId = userId; }
        public string UserId { get; set; }
    }

    public class ChannelCreationOptions
    {
        public bool PublishSubscribers { get; set; }
    }

    /// <summary>
    /// Only subscribers are kept here; Photon Chat's ChatChannel also holds the channel's name and
    /// the senders and messages it received, which this client never stores.
    /// </summary>
    public class ChatChannel
    {
        public HashSet<string> Subscribers { get; } = new HashSet<string>();
    }

    public class ChatClient
    {
        /// <summary>A channel of this process: its subscribed clients and its last messages.</summary>
        sealed class Channel
        {
            public readonly List<ChatClient> Members = new List<ChatClient>();
            public readonly List<KeyValuePair<string, object>> History = new List<KeyValuePair<string, object>>();
            public bool PublishSubscribers;
        }

        const int MaxHistory = 100;
        static readonly Dictionary<string, Channel> s_channels = new Dictionary<string, Channel>();
        static readonly List<ChatClient> s_online = new List<ChatClient>();

        readonly IChatClientListener listener;
        readonly Queue<Action> events = new Queue<Action>();
        readonly HashSet<string> friends = new HashSet<string>();

        public ChatClient(IChatClientListener listener) { this.listener = listener; }

        public string ChatRegion { get; set; } = "EU";
        public ChatState State { get; private set; } = ChatState.Uninitialized;
        public string UserId { get; private set; }
        public Dictionary<string, ChatChannel> PublicChannels { get; } = new Dictionary<string, ChatChannel>();

        bool Connected { get { return State == ChatState.ConnectedToFrontEnd; } }

        /// <summary>
        /// appId, appVersion, ChatRegion, status and message are ignored here, so every client in
        /// the process shares one set of channels and friends always see Online; Photon Chat
        /// connects per app and region and sets the given status.
        /// </summary>
        public bool ConnectAndSetStatus(string appId, string appVersion, AuthenticationValues authValues, int status = ChatUserStatus.Online, object message = null)
        {
            if (State != ChatState.Uninitialized && State != ChatState.Disconnected) return false;
            UserId = authValues?.UserId ?? Guid.NewGuid().ToString();
            State = ChatState.ConnectingToNameServer;
            events.Enqueue(() =>
            {
                if (State != ChatState.ConnectingToNameServer) return;
                State = ChatState.ConnectedToFrontEnd;
                s_online.Add(this);
                foreach (ChatClient other in s_online)
                    if (other != this && other.friends.Contains(UserId)) other.Post(l => l.OnStatusUpdate(UserId, ChatUserStatus.Online, false, null));
                listener.OnChatStateChange(ChatState.ConnectedToFrontEnd);
                listener.OnConnected();
            });
            return true;
        }

        /// <summary>Delivers the events that arrived since the last call.</summary>
        public void Service()
        {
            for (int n = events.Count; n > 0 && events.Count > 0; n--) events.Dequeue()();
        }

        void Post(Action<IChatClientListener> call) { events.Enqueue(() => call(listener)); }

        public void Disconnect()
        {
            if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting) return;
            foreach (KeyValuePair<string, Channel> c in s_channels.ToArray()) Leave(c.Key, c.Value);
            if (s_online.Remove(this))
                foreach (ChatClient other in s_online)
                    if (other.friends.Contains(UserId)) other.Post(l => l.OnStatusUpdate(UserId, ChatUserStatus.Offline, false, null));
            State = ChatState.Disconnecting;
            events.Enqueue(() =>
            {
                State = ChatState.Disconnected;
                listener.OnChatStateChange(ChatState.Disconnected);
                listener.OnDisconnected();
            });
        }

        /// <summary>Subscribes; OnSubscribed then the last messagesFromHistory messages (-1: all kept) follow.</summary>
        public bool Subscribe(string channel, int lastMsgId = 0, int messagesFromHistory = -1, ChannelCreationOptions creationOptions = null)
        {
            if (!Connected || string.IsNullOrEmpty(channel)) return false;
            if (!s_channels.TryGetValue(channel, out Channel c))
                s_channels[channel] = c = new Channel { PublishSubscribers = creationOptions != null && creationOptions.PublishSubscribers };
            if (c.Members.Contains(this)) return true;
            c.Members.Add(this);
            string[] subscribers = c.Members.Select(m => m.UserId).ToArray();
            KeyValuePair<string, object>[] history = c.History.Skip(messagesFromHistory < 0 ? 0 : Math.Max(0, c.History.Count - messagesFromHistory)).ToArray();
            events.Enqueue(() =>
            {
                ChatChannel local = new ChatChannel();
                if (c.PublishSubscribers) local.Subscribers.UnionWith(subscribers);
                PublicChannels[channel] = local;
                listener.OnSubscribed(new[] { channel }, new[] { true });
                if (history.Length > 0)
                    listener.OnGetMessages(channel, history.Select(h => h.Key).ToArray(), history.Select(h => h.Value).ToArray());
            });
            if (c.PublishSubscribers)
                foreach (ChatClient other in c.Members)
                    if (other != this)
                    {
                        string user = UserId;
                        other.events.Enqueue(() =>
                        {
                            if (other.PublicChannels.TryGetValue(channel, out ChatChannel oc)) oc.Subscribers.Add(user);
                            other.listener.OnUserSubscribed(channel, user);
                        });
                    }
            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!Connected || channels == null) return false;
            foreach (string channel in channels)
                if (channel != null && s_channels.TryGetValue(channel, out Channel c)) Leave(channel, c);
            events.Enqueue(() =>
            {
                foreach (string channel in channels) if (channel != null) PublicChannels.Remove(channel);
                listener.OnUnsubscribed(channels);
            });
            return true;
        }

        void Leave(string channel, Channel c)
        {
            if (!c.Members.Remove(this)) return;
            if (c.PublishSubscribers)
                foreach (ChatClient other in c.Members)
                {
                    string user = UserId;
                    other.events.Enqueue(() =>
                    {
                        if (other.PublicChannels.TryGetValue(channel, out ChatChannel oc)) oc.Subscribers.Remove(user);
                        other.listener.OnUserUnsubscribed(channel, user);
                    });
                }
        }

        /// <summary>Sends the message to the channel's subscribers (the sender included), who get it from their next Service().</summary>
        public bool PublishMessage(string channelName, object message)
        {
            if (!Connected || channelName == null || !s_channels.TryGetValue(channelName, out Channel c) || !c.Members.Contains(this)) return false;
            c.History.Add(new KeyValuePair<string, object>(UserId, message));
            if (c.History.Count > MaxHistory) c.History.RemoveAt(0);
            string sender = UserId;
            foreach (ChatClient member in c.Members)
                member.Post(l => l.OnGetMessages(channelName, new[] { sender }, new[] { message }));
            return true;
        }

        /// <summary>Friends online in this process are reported through OnStatusUpdate.</summary>
        public bool AddFriends(string[] friends)
        {
            if (!Connected || friends == null) return false;
            foreach (string friend in friends)
                if (friend != null && this.friends.Add(friend) && s_online.Any(o => o.UserId == friend))
                    Post(l => l.OnStatusUpdate(friend, ChatUserStatus.Online, false, null));
            return true;
        }

        public bool RemoveFriends(string[] friends)
        {
            if (!Connected || friends == null) return false;
            foreach (string friend in friends) if (friend != null) this.friends.Remove(friend);
            return true;
        }
    }
}
