// Stand-in for Steamworks.NET (Steamworks.SteamUGC): workshop items are folders "workshop/<id>" in the stand-in's folder (item.json, the content in "content", the preview); every item with content is subscribed and installed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public static class SteamUGC
    {
        const int ResultsPerPage = 50;

        internal sealed class Item
        {
            public ulong Owner { get; set; }
            public string Title { get; set; } = "";
            public string Description { get; set; } = "";
            public List<string> Tags { get; set; } = new List<string>();
            public int Visibility { get; set; }
            public string Preview { get; set; } = "";
            public long TimeUpdated { get; set; }
        }

        sealed class Query
        {
            public List<SteamUGCDetails_t> Results = new List<SteamUGCDetails_t>();
            public uint Total;
        }

        sealed class Update
        {
            public ulong Id;
            public string Title, Description, Content, Preview;
            public List<string> Tags;
            public ERemoteStoragePublishedFileVisibility? Visibility;
            public ulong SubmitCall;
        }

        static readonly Dictionary<ulong, Query> s_queries = new Dictionary<ulong, Query>();
        static readonly Dictionary<ulong, Update> s_updates = new Dictionary<ulong, Update>();
        static ulong s_nextHandle = 1;

        static string Root() { string d = SteamStandIn.PathOf("workshop"); Directory.CreateDirectory(d); return d; }
        static string ItemDir(ulong id) { return Path.Combine(Root(), id.ToString()); }
        static string ContentDir(ulong id) { return Path.Combine(ItemDir(id), "content"); }
        static string MetaPath(ulong id) { return Path.Combine(ItemDir(id), "item.json"); }

        static List<ulong> ItemIds()
        {
            return Directory.GetDirectories(Root()).Select(Path.GetFileName)
                .Select(n => ulong.TryParse(n, out ulong id) ? id : 0).Where(id => id != 0 && File.Exists(MetaPath(id))).ToList();
        }

        static List<ulong> SubscribedIds() { return ItemIds().Where(id => Directory.Exists(ContentDir(id))).OrderBy(id => id).ToList(); }

        static long FolderSize(string dir)
        {
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
        }

        // ---- queries ----

        /// <summary>Published: the items owned by the account; Subscribed: the installed items. Sorted by title, 50 a page (pages from 1).</summary>
        public static UGCQueryHandle_t CreateQueryUserUGCRequest(AccountID_t unAccountID, EUserUGCList eListType, EUGCMatchingUGCType eMatchingUGCType,
            EUserUGCListSortOrder eSortOrder, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
        {
            // This stub ignores the matching type, the sort order and both app ids, and it reads
            // the items when the query is made. Steam applies those arguments and runs the query
            // only when SendQueryUGCRequest is called.
            List<ulong> ids = eListType == EUserUGCList.k_EUserUGCList_Subscribed ? SubscribedIds() : ItemIds();
            List<SteamUGCDetails_t> all = new List<SteamUGCDetails_t>();
            foreach (ulong id in ids)
            {
                Item item = SteamStandIn.ReadJson<Item>(MetaPath(id));
                if (eListType == EUserUGCList.k_EUserUGCList_Published && (uint)(item.Owner & 0xFFFFFFFFul) != unAccountID.m_AccountID) continue;
                all.Add(new SteamUGCDetails_t
                {
                    m_nPublishedFileId = new PublishedFileId_t(id),
                    m_ulSteamIDOwner = item.Owner,
                    m_rgchTitle = item.Title,
                    m_rgchDescription = item.Description,
                    m_rgchTags = string.Join(",", item.Tags),
                    m_nFileSize = (int)FolderSize(ContentDir(id)),
                });
            }
            all = all.OrderBy(d => d.m_rgchTitle, StringComparer.OrdinalIgnoreCase).ThenBy(d => d.m_nPublishedFileId.m_PublishedFileId).ToList();
            ulong handle = s_nextHandle++;
            int skip = (int)Math.Max(0, ((long)unPage - 1) * ResultsPerPage);
            s_queries[handle] = new Query { Results = all.Skip(skip).Take(ResultsPerPage).ToList(), Total = (uint)all.Count };
            return new UGCQueryHandle_t(handle);
        }

        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
        {
            bool ok = s_queries.TryGetValue(handle.m_UGCQueryHandle, out Query q);
            return SteamCalls.Finished(new SteamUGCQueryCompleted_t
            {
                m_eResult = ok ? EResult.k_EResultOK : EResult.k_EResultFail,
                m_unNumResultsReturned = ok ? (uint)q.Results.Count : 0,
                m_unTotalMatchingResults = ok ? q.Total : 0,
            });
        }

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            pDetails = default;
            if (!s_queries.TryGetValue(handle.m_UGCQueryHandle, out Query q) || index >= q.Results.Count) return false;
            pDetails = q.Results[(int)index];
            return true;
        }

        public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle) { return s_queries.Remove(handle.m_UGCQueryHandle); }

        // ---- the user's items ----

        /// <summary>Makes a new, empty item owned by the local user.</summary>
        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            List<ulong> ids = ItemIds();
            ulong id = ids.Count == 0 ? 1000001 : ids.Max() + 1;
            SteamStandIn.WriteJson(MetaPath(id), new Item { Owner = SteamStandIn.UserId, TimeUpdated = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            return SteamCalls.Finished(new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = new PublishedFileId_t(id) });
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            ulong handle = s_nextHandle++;
            s_updates[handle] = new Update { Id = nPublishedFileID.m_PublishedFileId };
            return new UGCUpdateHandle_t(handle);
        }

        static bool Set(UGCUpdateHandle_t handle, Action<Update> set)
        {
            if (!s_updates.TryGetValue(handle.m_UGCUpdateHandle, out Update u) || u.SubmitCall != 0) return false;
            set(u);
            return true;
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle) { return Set(handle, u => u.Title = pchTitle); }
        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription) { return Set(handle, u => u.Description = pchDescription); }
        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder) { return Set(handle, u => u.Content = pszContentFolder); }
        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile) { return Set(handle, u => u.Preview = pszPreviewFile); }
        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags, bool bAllowAdminTags = false)
        {
            return Set(updateHandle, u => u.Tags = pTags == null ? new List<string>() : pTags.ToList());
        }
        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility) { return Set(handle, u => u.Visibility = eVisibility); }

        /// <summary>Publishes the update: copies the content folder and the preview into the item's folder and writes its metadata.</summary>
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            if (!s_updates.TryGetValue(handle.m_UGCUpdateHandle, out Update u) || u.SubmitCall != 0)
                return SteamCalls.Finished(new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultFail });
            // The change note is ignored, and all copying is done before the call returns. Steam
            // uploads in the background and keeps the note in the item's change history.
            EResult result = EResult.k_EResultOK;
            if (!File.Exists(MetaPath(u.Id)) || (u.Content != null && !Directory.Exists(u.Content)) || (u.Preview != null && !File.Exists(u.Preview)))
                result = EResult.k_EResultFileNotFound;
            else
            {
                Item item = SteamStandIn.ReadJson<Item>(MetaPath(u.Id));
                if (u.Title != null) item.Title = u.Title;
                if (u.Description != null) item.Description = u.Description;
                if (u.Tags != null) item.Tags = u.Tags;
                if (u.Visibility != null) item.Visibility = (int)u.Visibility.Value;
                if (u.Content != null)
                {
                    string dest = ContentDir(u.Id);
                    if (Directory.Exists(dest)) Directory.Delete(dest, true);
                    CopyFolder(u.Content, dest);
                }
                if (u.Preview != null)
                {
                    if (!string.IsNullOrEmpty(item.Preview)) File.Delete(Path.Combine(ItemDir(u.Id), item.Preview));
                    item.Preview = "preview" + Path.GetExtension(u.Preview);
                    File.Copy(u.Preview, Path.Combine(ItemDir(u.Id), item.Preview), true);
                }
                item.TimeUpdated = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                SteamStandIn.WriteJson(MetaPath(u.Id), item);
            }
            SteamAPICall_t call = SteamCalls.Finished(new SubmitItemUpdateResult_t { m_eResult = result });
            u.SubmitCall = call.m_SteamAPICall;
            return call;
        }

        /// <summary>Uploading until the submit's result is delivered, then nothing to report.</summary>
        public static EItemUpdateStatus GetItemUpdateProgress(UGCUpdateHandle_t handle, out ulong punBytesProcessed, out ulong punBytesTotal)
        {
            punBytesProcessed = punBytesTotal = 0;
            if (!s_updates.TryGetValue(handle.m_UGCUpdateHandle, out Update u) || u.SubmitCall == 0 || !SteamCalls.IsPending(u.SubmitCall))
                return EItemUpdateStatus.k_EItemUpdateStatusInvalid;
            // Processed and total are the same number, so a pending upload always looks complete.
            // Steam counts the bytes as they go and also reports preparing and committing stages.
            punBytesProcessed = punBytesTotal = (ulong)FolderSize(ContentDir(u.Id));
            return EItemUpdateStatus.k_EItemUpdateStatusUploadingContent;
        }

        /// <summary>Deletes the item's folder (its result is not delivered: src/ does not wait for it).</summary>
        public static SteamAPICall_t DeleteItem(PublishedFileId_t nPublishedFileID)
        {
            // Any item's folder is deleted, whoever owns it. Steam lets only the item's owner
            // delete it.
            if (nPublishedFileID.m_PublishedFileId != 0 && Directory.Exists(ItemDir(nPublishedFileID.m_PublishedFileId)))
                Directory.Delete(ItemDir(nPublishedFileID.m_PublishedFileId), true);
            return SteamCalls.Finished(null);
        }

        // ---- subscribed, installed items ----

        public static uint GetNumSubscribedItems() { return (uint)SubscribedIds().Count; }

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            List<ulong> ids = SubscribedIds();
            uint n = (uint)Math.Min(Math.Min(ids.Count, cMaxEntries), pvecPublishedFileID.Length);
            for (int i = 0; i < n; i++) pvecPublishedFileID[i] = new PublishedFileId_t(ids[i]);
            return n;
        }

        /// <summary>The folder holding the item's content, its size and the time of its last update.</summary>
        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            ulong id = nPublishedFileID.m_PublishedFileId;
            punSizeOnDisk = 0; pchFolder = ""; punTimeStamp = 0;
            if (id == 0 || !File.Exists(MetaPath(id)) || !Directory.Exists(ContentDir(id))) return false;
            punSizeOnDisk = (ulong)FolderSize(ContentDir(id));
            // cchFolderSize is ignored, so the path is never cut short. Steamworks.NET reads at
            // most that many characters into pchFolder.
            pchFolder = ContentDir(id);
            punTimeStamp = (uint)SteamStandIn.ReadJson<Item>(MetaPath(id)).TimeUpdated;
            return true;
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
            foreach (string d in Directory.GetDirectories(from)) CopyFolder(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }
}
