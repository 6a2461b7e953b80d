// Stand-in for Steamworks.NET (Steamworks.SteamUserStats): the local user's stats and achievements, and leaderboards, kept in JSON files in the stand-in's folder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>The achievements the game defines: those that src/ unlocks.</summary>
        static readonly string[] s_achievements =
        {
            "10 turns online", "100 turns online", "50 turns online", "Afrikakorps Allies", "Afrikakorps Axis",
            "Air Ace Bronze", "Air Ace Gold", "Air Ace Silver", "Airborne", "Antitank Bronze", "Antitank Gold",
            "Antitank Silver", "Anzio 1944 Allies", "Anzio 1944 Axis", "Battleship killer", "Berlin 1945 Allies",
            "Berlin 1945 Axis", "Bob the builder", "Bob the destroyer", "Build Airfield", "Build Factory",
            "Build Refinery", "Build Trenches", "Bulge 1944 Allies", "Bulge 1944 Axis", "Carrier killer",
            "Commander 10", "Commander 15", "Commander 2", "Commander 20", "Commander 5", "Complete first research",
            "Conqueror_Bronze", "Conqueror_Gold", "Conqueror_Silver", "Continuation War 1941 Allies",
            "Continuation War 1941 Axis", "Continuation War 1944 Allies", "Continuation War 1944 Axis",
            "Convoy killer", "Courland 1944 Allies", "Courland 1944 Axis", "Crush the rebellion", "Desperate war",
            "DropTank", "Eastern Front 1941 Allies", "Eastern Front 1941 Axis", "Eastern Front 1943 Allies",
            "Eastern Front 1943 Axis", "Eastern Front 1944 Allies", "Eastern Front 1944 Axis", "Europe 1939 Allies",
            "Europe 1939 Axis", "Europe 1941 Allies", "Europe 1941 Axis", "Europe 1942 Allies", "Europe 1942 Axis",
            "Europe 1943 Allies", "Europe 1943 Axis", "Europe 1944 Allies", "Europe 1944 Axis", "Europe 1945 Allies",
            "Europe 1945 Axis", "Flamethrower", "France 1940 Allies", "France 1940 Axis", "Gandhi",
            "Generous benefactor", "Globetrotter_Bronze", "Globetrotter_Gold", "Globetrotter_Silver", "HorseIt",
            "HostAGame", "Italy 1943 Allies", "Italy 1943 Axis", "JoinAGame", "Kill_Bronze", "Kill_Gold",
            "Kill_Silver", "Krieg ist verloren", "Lose1Game", "LoseHero", "MapEditor", "MechanizeIt", "Mine flail",
            "MoneyIsNice_Bronze", "MoneyIsNice_Gold", "MoneyIsNice_Silver", "MotorizeIt", "NATO",
            "North Africa 1942 Allies", "North Africa 1942 Axis", "Overlord 1944 Allies", "Overlord 1944 Axis",
            "Pacific 1937 Allies", "Pacific 1937 Axis", "Pacific 1941 Allies", "Pacific 1941 Axis",
            "Pacific 1942 Allies", "Pacific 1942 Axis", "Pacific 1945 Allies", "Pacific 1945 Axis", "Parasite",
            "Poland 1939 Allies", "Poland 1939 Axis", "Poland 1945 Allies", "Poland 1945 Axis", "Regicide",
            "Retreat", "Rockets", "Safari bronze", "Safari gold", "Safari silver", "Sauron's eye",
            "Scraping the barrel", "Second life", "Sharing secrets", "Spanish Civil War Allies",
            "Spanish Civil War Axis", "Stalingrad 1942 Allies", "Stalingrad 1942 Axis", "Stalingrad 1943 Allies",
            "Stalingrad 1943 Axis", "Start first research", "Statistics bronze", "Statistics gold",
            "Statistics silver", "Strength in numbers", "Subscribe mod", "Supporter", "Surrender",
            "Terror of the sea Bronze", "Terror of the sea Gold", "Terror of the sea Silver", "The bribe", "Torpedo",
            "Tutorial Allies", "Tutorial Axis", "Tyrant", "Unit swap", "Upload mod", "V1", "V1_Kill_Streak",
            "War effort", "Warmonger", "Watch your step", "Win100Games", "Win10Games", "Win1Game", "Win50Games",
            "Winner", "Winter War Allies", "Winter War Axis", "Wolfpack",
        };

        internal sealed class UserFile
        {
            public Dictionary<string, int> Stats { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, long> Achievements { get; set; } = new Dictionary<string, long>(); // name -> unlock time (unix s)
        }

        internal sealed class BoardEntry
        {
            public ulong User { get; set; }
            public int Score { get; set; }
        }

        internal sealed class Board
        {
            public ulong Id { get; set; }
            public string Name { get; set; }
            public bool Descending { get; set; }
            public List<BoardEntry> Entries { get; set; } = new List<BoardEntry>();
        }

        internal sealed class BoardsFile
        {
            public List<Board> Boards { get; set; } = new List<Board>();
        }

        static UserFile s_user = new UserFile();
        static readonly Dictionary<ulong, LeaderboardEntry_t[]> s_downloads = new Dictionary<ulong, LeaderboardEntry_t[]>();
        static ulong s_nextDownload = 1;

        static string UserPath() { return SteamStandIn.PathOf("user-" + SteamStandIn.UserId + ".json"); }
        static string BoardsPath() { return SteamStandIn.PathOf("leaderboards.json"); }

        internal static void Load() { s_user = SteamStandIn.ReadJson<UserFile>(UserPath()); }

        static UserFile User() { SteamStandIn.EnsureLoaded(); return s_user; }

        // ---- stats ----

        public static bool RequestCurrentStats() { SteamStandIn.EnsureLoaded(); return true; }

        /// <summary>A stat not set yet reads 0.</summary>
        public static bool GetStat(string pchName, out int pData)
        {
            // Any name is accepted, and a stat that is not set reads 0 with true. Steam returns
            // false for a stat the app does not define, or before the user's stats have arrived.
            User().Stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            // Any name and value are stored. Steam returns false for a name the app does not
            // define as an int stat.
            User().Stats[pchName] = nData;
            return true;
        }

        /// <summary>Writes the stats and achievements to the local file.</summary>
        public static bool StoreStats()
        {
            // True comes back at once and no UserStatsStored_t result follows. Steam sends the
            // stats to its server and reports the outcome in that callback.
            SteamStandIn.WriteJson(UserPath(), User());
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            User().Stats.Clear();
            if (bAchievementsToo) s_user.Achievements.Clear();
            return StoreStats();
        }

        // ---- achievements ----

        public static uint GetNumAchievements() { return (uint)s_achievements.Length; }

        public static string GetAchievementName(uint iAchievement)
        {
            return iAchievement < s_achievements.Length ? s_achievements[iAchievement] : "";
        }

        /// <summary>"name" is the API name (no display texts exist here); any other attribute ("desc" ...) is empty.</summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            return pchKey == "name" && Array.IndexOf(s_achievements, pchName) >= 0 ? pchName : "";
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = User().Achievements.ContainsKey(pchName);
            return Array.IndexOf(s_achievements, pchName) >= 0;
        }

        public static bool SetAchievement(string pchName)
        {
            if (Array.IndexOf(s_achievements, pchName) < 0) return false;
            if (!User().Achievements.ContainsKey(pchName)) s_user.Achievements[pchName] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return true;
        }

        // ---- leaderboards ----

        /// <summary>Finds the leaderboard, making it on first use. Boards named "Most ..." rank the highest score
        /// first; the others (scenario boards, whose score is the turn count of a victory) the lowest first.</summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            BoardsFile file = SteamStandIn.ReadJson<BoardsFile>(BoardsPath());
            Board board = file.Boards.FirstOrDefault(b => b.Name == pchLeaderboardName);
            // Steam's FindLeaderboard never creates a board. For a board that does not exist it
            // reports m_bLeaderboardFound as 0, and only FindOrCreateLeaderboard makes new boards.
            if (board == null && !string.IsNullOrEmpty(pchLeaderboardName))
            {
                board = new Board
                {
                    Id = file.Boards.Count == 0 ? 1 : file.Boards.Max(b => b.Id) + 1,
                    Name = pchLeaderboardName,
                    Descending = pchLeaderboardName.Contains("Most"),
                };
                file.Boards.Add(board);
                SteamStandIn.WriteJson(BoardsPath(), file);
            }
            return SteamCalls.Finished(new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t(board?.Id ?? 0),
                m_bLeaderboardFound = (byte)(board == null ? 0 : 1),
            });
        }

        public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard)
        {
            BoardsFile file = SteamStandIn.ReadJson<BoardsFile>(BoardsPath());
            return file.Boards.FirstOrDefault(b => b.Id == hSteamLeaderboard.m_SteamLeaderboard)?.Name ?? "";
        }

        /// <summary>Uploads the local user's score: keep-best keeps the better of the old and new score, force-update replaces it.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod,
            int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            BoardsFile file = SteamStandIn.ReadJson<BoardsFile>(BoardsPath());
            Board board = file.Boards.FirstOrDefault(b => b.Id == hSteamLeaderboard.m_SteamLeaderboard);
            if (board != null)
            {
                BoardEntry entry = board.Entries.FirstOrDefault(e => e.User == SteamStandIn.UserId);
                // pScoreDetails and cScoreDetailsCount are dropped. Steam stores up to 64 detail
                // ints with the entry and returns them through GetDownloadedLeaderboardEntry,
                // which here never fills pDetails.
                if (entry == null) board.Entries.Add(new BoardEntry { User = SteamStandIn.UserId, Score = nScore });
                else if (eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate
                         || (board.Descending ? nScore > entry.Score : nScore < entry.Score))
                    entry.Score = nScore;
                SteamStandIn.WriteJson(BoardsPath(), file);
            }
            return SteamCalls.Finished(new LeaderboardScoreUploaded_t());
        }

        /// <summary>Downloads ranks nRangeStart..nRangeEnd (global, 1-based) or, around the user, the user's rank plus the offsets.</summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest,
            int nRangeStart, int nRangeEnd)
        {
            List<LeaderboardEntry_t> ranked = Ranked(hSteamLeaderboard);
            int from = nRangeStart, to = nRangeEnd;
            if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
            {
                int mine = ranked.FindIndex(e => e.m_steamIDUser.m_SteamID == SteamStandIn.UserId);
                if (mine < 0) return Downloaded(hSteamLeaderboard, new LeaderboardEntry_t[0]);
                from = mine + 1 + nRangeStart;
                to = mine + 1 + nRangeEnd;
            }
            return Downloaded(hSteamLeaderboard, ranked.Where(e => e.m_nGlobalRank >= from && e.m_nGlobalRank <= to).ToArray());
        }

        public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t hSteamLeaderboard, CSteamID[] prgUsers, int cUsers)
        {
            HashSet<ulong> users = new HashSet<ulong>(prgUsers.Take(cUsers).Select(u => u.m_SteamID));
            return Downloaded(hSteamLeaderboard, Ranked(hSteamLeaderboard).Where(e => users.Contains(e.m_steamIDUser.m_SteamID)).ToArray());
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry,
            int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = default;
            if (!s_downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out LeaderboardEntry_t[] entries)
                || index < 0 || index >= entries.Length)
                return false;
            pLeaderboardEntry = entries[index];
            return true;
        }

        static List<LeaderboardEntry_t> Ranked(SteamLeaderboard_t handle)
        {
            Board board = SteamStandIn.ReadJson<BoardsFile>(BoardsPath()).Boards.FirstOrDefault(b => b.Id == handle.m_SteamLeaderboard);
            if (board == null) return new List<LeaderboardEntry_t>();
            IEnumerable<BoardEntry> sorted = board.Descending ? board.Entries.OrderByDescending(e => e.Score) : board.Entries.OrderBy(e => e.Score);
            return sorted.Select((e, i) => new LeaderboardEntry_t { m_steamIDUser = new CSteamID(e.User), m_nScore = e.Score, m_nGlobalRank = i + 1 }).ToList();
        }

        static SteamAPICall_t Downloaded(SteamLeaderboard_t handle, LeaderboardEntry_t[] entries)
        {
            ulong id = s_nextDownload++;
            s_downloads[id] = entries;
            return SteamCalls.Finished(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = handle,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(id),
                m_cEntryCount = entries.Length,
            });
        }
    }
}
