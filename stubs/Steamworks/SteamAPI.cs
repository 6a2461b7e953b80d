// Stand-in for Steamworks.NET (SteamAPI, SteamUser, SteamFriends, SteamUtils, SteamApps): one local signed-in user, settings from environment variables, data kept in a local folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool IsSteamRunning() { return true; }

        /// <summary>Signs the local user in: reads the settings again and loads the kept stats.</summary>
        public static bool Init()
        {
            SteamStandIn.Reset();
            SteamStandIn.EnsureLoaded();
            return true;
        }

        /// <summary>Delivers the results of the calls finished since the last run to their CallResult handlers.</summary>
        public static void RunCallbacks() { SteamCalls.Run(); }

        public static void Shutdown() { SteamStandIn.Reset(); }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { SteamStandIn.EnsureLoaded(); return new CSteamID(SteamStandIn.UserId); }
    }

    public static class SteamFriends
    {
        static readonly Dictionary<string, string> s_richPresence = new Dictionary<string, string>();

        public static string GetPersonaName() { SteamStandIn.EnsureLoaded(); return SteamStandIn.UserName; }

        /// <summary>Only the local user is known here; anyone else is "[unknown]", as for a user Steam has no data on.</summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            SteamStandIn.EnsureLoaded();
            return steamIDFriend.m_SteamID == SteamStandIn.UserId ? SteamStandIn.UserName : "[unknown]";
        }

        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            if (string.IsNullOrEmpty(pchValue)) s_richPresence.Remove(pchKey);
            else s_richPresence[pchKey] = pchValue;
            return true;
        }

        public static void ClearRichPresence() { s_richPresence.Clear(); }
    }

    public static class SteamUtils
    {
        /// <summary>The stand-in's app id (any fixed number: nothing here checks it against a store).</summary>
        public static AppId_t GetAppID() { return new AppId_t(100000); }

        /// <summary>Two-letter country code from STEAM_IP_COUNTRY, empty by default.</summary>
        public static string GetIPCountry() { return Environment.GetEnvironmentVariable("STEAM_IP_COUNTRY") ?? ""; }
    }

    public static class SteamApps
    {
        static readonly HashSet<uint> s_ownedDlc = new HashSet<uint>();

        /// <summary>DLC is paid content: not owned, unless a test set it with StandInSetDlcOwned.</summary>
        public static bool BIsDlcInstalled(AppId_t appID) { return s_ownedDlc.Contains(appID.m_AppId); }

        /// <summary>For tests only: marks a DLC owned or not.</summary>
        public static void StandInSetDlcOwned(AppId_t appID, bool owned)
        {
            if (owned) s_ownedDlc.Add(appID.m_AppId); else s_ownedDlc.Remove(appID.m_AppId);
        }
    }

    /// <summary>The stand-in's settings and its local folder (STEAM_STANDIN_PATH, default persistentDataPath/steam-standin).</summary>
    internal static class SteamStandIn
    {
        internal static ulong UserId;
        internal static string UserName;
        internal static string Root;
        static bool s_loaded;

        internal static void EnsureLoaded()
        {
            if (s_loaded) return;
            s_loaded = true;
            string id = Environment.GetEnvironmentVariable("STEAM_USER_ID");
            UserId = ulong.TryParse(id, out ulong parsed) ? parsed : 76561190000000001ul;
            UserName = Environment.GetEnvironmentVariable("STEAM_USER_NAME");
            if (string.IsNullOrEmpty(UserName)) UserName = Environment.UserName;
            Root = Environment.GetEnvironmentVariable("STEAM_STANDIN_PATH");
            if (string.IsNullOrEmpty(Root)) Root = Path.Combine(UnityEngine.Application.persistentDataPath, "steam-standin");
            Directory.CreateDirectory(Root);
            SteamUserStats.Load();
        }

        internal static void Reset()
        {
            s_loaded = false;
            SteamCalls.Clear();
        }

        internal static string PathOf(params string[] parts)
        {
            EnsureLoaded();
            string[] all = new string[parts.Length + 1];
            all[0] = Root;
            parts.CopyTo(all, 1);
            return Path.Combine(all);
        }

        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { WriteIndented = true };

        internal static T ReadJson<T>(string path) where T : new()
        {
            return File.Exists(path) ? (JsonSerializer.Deserialize<T>(File.ReadAllText(path), s_json) ?? new T()) : new T();
        }

        internal static void WriteJson<T>(string path, T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(value, s_json));
        }
    }
}
