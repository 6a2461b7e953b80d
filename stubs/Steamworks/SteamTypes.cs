// Stand-in for Steamworks.NET (Steamworks namespace): the handle and id structs, result structs, enums and CallResult<T> that src/ uses.
using System.Collections.Generic;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public AccountID_t GetAccountID() { return new AccountID_t((uint)(m_SteamID & 0xFFFFFFFFul)); }
        public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
        public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
        public override bool Equals(object o) { return o is CSteamID c && c.m_SteamID == m_SteamID; }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AccountID_t
    {
        public uint m_AccountID;
        public AccountID_t(uint value) { m_AccountID = value; }
        public override string ToString() { return m_AccountID.ToString(); }
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;
        public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }
        public override string ToString() { return m_PublishedFileId.ToString(); }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
        public override string ToString() { return m_SteamAPICall.ToString(); }
    }

    public struct UGCQueryHandle_t
    {
        public ulong m_UGCQueryHandle;
        public UGCQueryHandle_t(ulong value) { m_UGCQueryHandle = value; }
        public override string ToString() { return m_UGCQueryHandle.ToString(); }
    }

    public struct UGCUpdateHandle_t
    {
        public ulong m_UGCUpdateHandle;
        public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }
        public override string ToString() { return m_UGCUpdateHandle.ToString(); }
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;
        public SteamLeaderboard_t(ulong value) { m_SteamLeaderboard = value; }
        public override string ToString() { return m_SteamLeaderboard.ToString(); }
    }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;
        public SteamLeaderboardEntries_t(ulong value) { m_SteamLeaderboardEntries = value; }
        public override string ToString() { return m_SteamLeaderboardEntries.ToString(); }
    }

    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    /// <summary>
    /// In this stub the upload result carries no fields. In Steamworks.NET it reports success, the
    /// board, the score, whether the score changed, and the new and previous global rank.
    /// </summary>
    public struct LeaderboardScoreUploaded_t { }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public struct SteamUGCQueryCompleted_t
    {
        public EResult m_eResult;
        public uint m_unNumResultsReturned;
        public uint m_unTotalMatchingResults;
    }

    public struct SteamUGCDetails_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public ulong m_ulSteamIDOwner;
        public string m_rgchTitle;
        public string m_rgchDescription;
        public string m_rgchTags;
        public int m_nFileSize;
    }

    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
    }

    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultFileNotFound = 9 }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodNone = 0,
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
        k_ELeaderboardUploadScoreMethodForceUpdate = 2,
    }

    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
        k_ELeaderboardDataRequestGlobalAroundUser = 1,
    }

    public enum EWorkshopFileType { k_EWorkshopFileTypeFirst = 0 }

    public enum ERemoteStoragePublishedFileVisibility
    {
        k_ERemoteStoragePublishedFileVisibilityPublic = 0,
        k_ERemoteStoragePublishedFileVisibilityFriendsOnly = 1,
        k_ERemoteStoragePublishedFileVisibilityPrivate = 2,
    }

    public enum EItemUpdateStatus { k_EItemUpdateStatusInvalid = 0, k_EItemUpdateStatusUploadingContent = 3 }

    public enum EUserUGCList { k_EUserUGCList_Published = 0, k_EUserUGCList_Subscribed = 5 }

    public enum EUGCMatchingUGCType { k_EUGCMatchingUGCType_All = -1 }

    public enum EUserUGCListSortOrder { k_EUserUGCListSortOrder_TitleAsc = 2 }

    /// <summary>Receives the result of one asynchronous call when SteamAPI.RunCallbacks delivers it.</summary>
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        APIDispatchDelegate m_Func;
        ulong m_hAPICall;

        public static CallResult<T> Create(APIDispatchDelegate func = null) { return new CallResult<T> { m_Func = func }; }

        /// <summary>
        /// In this stub every asynchronous call already has its result when it returns, so the
        /// handler runs on the next SteamAPI.RunCallbacks. With Steam the result comes only after
        /// the server answers, which may be many frames later.
        /// </summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) m_Func = func;
            if (m_hAPICall != 0) SteamCalls.Handlers.Remove(m_hAPICall);
            m_hAPICall = hAPICall.m_SteamAPICall;
            // bIOFailure is always false here, so a failed call is never reported as an I/O
            // failure. Steamworks.NET passes true when the call could not complete.
            if (m_hAPICall != 0) SteamCalls.Handlers[m_hAPICall] = result => { m_hAPICall = 0; m_Func?.Invoke((T)result, false); };
        }
    }

    /// <summary>The finished asynchronous calls, waiting for SteamAPI.RunCallbacks.</summary>
    internal static class SteamCalls
    {
        static ulong s_next = 1;
        static List<KeyValuePair<ulong, object>> s_done = new List<KeyValuePair<ulong, object>>();
        internal static readonly Dictionary<ulong, System.Action<object>> Handlers = new Dictionary<ulong, System.Action<object>>();

        internal static SteamAPICall_t Finished(object result)
        {
            ulong id = s_next++;
            if (result != null) s_done.Add(new KeyValuePair<ulong, object>(id, result));
            return new SteamAPICall_t(id);
        }

        internal static bool IsPending(ulong id) { return s_done.Exists(d => d.Key == id); }

        internal static void Run()
        {
            List<KeyValuePair<ulong, object>> batch = s_done;
            s_done = new List<KeyValuePair<ulong, object>>();
            foreach (KeyValuePair<ulong, object> d in batch)
                if (Handlers.Remove(d.Key, out System.Action<object> handler)) handler(d.Value);
        }

        internal static void Clear() { s_done.Clear(); Handlers.Clear(); }
    }
}
