/*
 * Wraps the Steamworks API as a persistent singleton: Awake initializes Steam and, when that
 * succeeds, may reset outdated stats and copies Steam Cloud files to a local folder. Each time
 * build index 0 loads, it sets main-menu rich presence and starts a coroutine that looks up every
 * configured leaderboard, downloads the local player's entry and uploads matching stat values as
 * best scores. Asynchronous Steam calls return through CallResult handlers, which only fire while
 * Update pumps SteamAPI.RunCallbacks. Most public methods check IsSteamReady first and do nothing
 * or fall back when it is false.
 */
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SteamManager : MonoBehaviour {
    /// <summary>
    /// Used as the end of the requested range when downloading global entries.
    /// </summary>
    public static readonly byte MAX_LEADERBOARD_ENTRIES = 50;
    
    /// <summary>
    /// Set by the first instance to run Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static SteamManager instance;
    
    /// <summary>
    /// True only after a non-demo Awake found Steam running and SteamAPI.Init succeeded.
    /// </summary>
    public static bool IsSteamReady { get; private set; }
    public static CSteamID LocalPlayerSteamID { get; private set; }

    /// <summary>
    /// Leaderboard names as configured on Steam; their count fixes how many find results must
    /// arrive before leaderboards count as ready.
    /// </summary>
    [Header("Setup")]
    [SerializeField] List<string> _leaderboardNames;
    /// <summary>
    /// Stat names to mirror onto leaderboards; a stat is uploaded only when a leaderboard with
    /// exactly the same name was found.
    /// </summary>
    [SerializeField] List<string> _statsNames;

    /// <summary>
    /// Last rich presence status sent; static so the duplicate check spans all callers, and it
    /// starts at the enum's default value.
    /// </summary>
    static SteamStatuses _prevStatus;
    
    bool _areLeaderboardsReady;
    /// <summary>
    /// Copied from the configured name count in Awake and compared against
    /// _leaderboardsRetrievedAmount.
    /// </summary>
    int _leaderboardsAmount;
    /// <summary>
    /// Counts find callbacks since the last refresh, found and failed alike; reaching
    /// _leaderboardsAmount sets _areLeaderboardsReady.
    /// </summary>
    int _leaderboardsRetrievedAmount;
    /// <summary>
    /// Keyed by the name Steam reports for each found handle; rebuilt on every refresh.
    /// </summary>
    Dictionary<string, SteamLeaderboard_t> _leaderboardNameToHandle;
    /// <summary>
    /// Cache from handle to the object filled by the download callbacks; download results for
    /// handles absent here are dropped.
    /// </summary>
    Dictionary<SteamLeaderboard_t, SteamLeaderboard> _steamLeaderboardToObject;

    void Awake() {
        // A second copy destroys itself and returns before any Steam setup, so initialization
        // happens once.
        if (instance == null) {
            instance = this;
        } else if (instance != this) {
            Destroy(gameObject);
            return;
        }
        
        // Keeps the manager alive across scene loads, so Update keeps pumping callbacks and the
        // sceneLoaded handler stays registered.
        DontDestroyOnLoad(gameObject);

        _areLeaderboardsReady = false;
        // Set before the demo and Steam checks so the count is valid even when Steam is not ready.
        _leaderboardsAmount = _leaderboardNames.Count;
        
        if (MainMenu.isDemo) {
            IsSteamReady = false;
            return;
        }

        // The && short-circuits, so SteamAPI.Init is attempted only when a Steam client is
        // running.
        IsSteamReady = SteamAPI.IsSteamRunning() && SteamAPI.Init();

        if (!IsSteamReady) {
            return;
        }
        
        LocalPlayerSteamID = SteamUser.GetSteamID();
        
        // Subscribed only on this path, so OnSceneLoaded and the upload coroutine it starts run
        // only with an initialized API.
        SceneManager.sceneLoaded += OnSceneLoaded;

        InitializePlayerStats();
        
        // Copies every Steam Cloud file into the local Steam Cloud saves folder at startup.
        DownloadAndWriteToDiskSteamCloudSaveFiles();
    }

    void Update() {
        if (!IsSteamReady) {
            return;
        }
        
        // Dispatches completed Steam calls; every CallResult handler in this class, such as
        // OnLeaderboardFindResult, runs from inside this call.
        SteamAPI.RunCallbacks();
    }

    /// <summary>
    /// Resets all stats once when the stored Version stat is below the threshold, then records the
    /// current build's version so the reset does not repeat; nothing happens if Version cannot be
    /// read.
    /// </summary>
    void InitializePlayerStats() {
        if (GetPlayerStatInt("Version", out int version)) {
            // Strips dots and spaces from the application version and parses the rest, e.g.
            // "1.0.4" becomes 104; any other non-digit character makes int.Parse throw
            // FormatException.
            int currVersion = int.Parse(Application.version.Replace(".", "").Replace(" ", ""));
            
            // Reset times game won / lost count between version updates
            // This avoids players getting invalid achievements, like
            // not losing a single game for a full year, which obviously is wrong
            if (version < 762) {
                // Passing false clears stat values but keeps unlocked achievements;
                // RequestCurrentStats then asks Steam to send the stats again.
                SteamUserStats.ResetAllStats(false);
                SteamUserStats.RequestCurrentStats();
                SetPlayerStat("Version", currVersion);
            }
        }
    }
    
    /// <summary>
    /// Build index 0 is treated as the main menu; stats are re-requested there before the upload
    /// coroutine reads them.
    /// </summary>
    void OnSceneLoaded(Scene p_scene, LoadSceneMode p_loadSceneMode) {
        if (p_scene.buildIndex == 0) {
            SteamUserStats.RequestCurrentStats();
            ProcessLoadedMainMenu();
        }
    }
    
    void ProcessLoadedMainMenu() {
        SetRichPresenceStatus(SteamStatuses.MAIN_MENU);
        UploadUserScoresAndStats();
    }
    
    /// <summary>
    /// Without Steam, returns the saved player setting; with Steam, applies only when Steam reports
    /// the user's IP country code as DE.
    /// </summary>
    public static bool ShouldApplyCensor() {
        if (!IsSteamReady) {
            return PlayerSettings.GetInstance().CensoredGermany;
        }
        
        return SteamUtils.GetIPCountry() == "DE";
    }
    
    public static bool OwnsDLC(AppId_t p_appId_T) {
        if (!IsSteamReady) {
            return false;
        }
        
        return SteamApps.BIsDlcInstalled(p_appId_T);
    }

    public List<string> GetLeaderboardsNames() {
        return _leaderboardNames;
    }
    
    /// <summary>
    /// Discards the cached handles and objects and issues one asynchronous find per configured
    /// name; results arrive later through OnLeaderboardFindResult.
    /// </summary>
    void RefreshLeaderboards() {
        // Cleared first so SetLeaderboard and the upload coroutine wait until every new find has
        // reported back.
        _areLeaderboardsReady = false;
        _leaderboardsRetrievedAmount = 0;
        _leaderboardNameToHandle = new Dictionary<string, SteamLeaderboard_t>();
        _steamLeaderboardToObject = new Dictionary<SteamLeaderboard_t, SteamLeaderboard>();
        
        foreach (string leaderboardName in _leaderboardNames) {
            RetrieveAndCacheLeaderboard(leaderboardName);
        }
    }
    
    void UploadUserScoresAndStats() {
        StartCoroutine(CR_UploadLeaderboardsAndStats());
    }

    /// <summary>
    /// CallResult routes the FindLeaderboard result to OnLeaderboardFindResult once Update pumps
    /// callbacks.
    /// </summary>
    void RetrieveAndCacheLeaderboard(string p_leaderboardName) {
        SteamAPICall_t call = SteamUserStats.FindLeaderboard(p_leaderboardName);
        CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult).Set(call);
    }

    void OnLeaderboardFindResult(LeaderboardFindResult_t p_result, bool p_failure) {
        // Counted before the failure check so a missing leaderboard still advances readiness; with
        // three names and one failure, the third callback still sets ready.
        _leaderboardsRetrievedAmount++;
        
        if (p_failure || p_result.m_bLeaderboardFound == 0) {
            Debug.LogError("Failed to find leaderboard.");
            if (_leaderboardsRetrievedAmount == _leaderboardsAmount) {
                _areLeaderboardsReady = true;
            }
            return;
        }

        SteamLeaderboard_t leaderboard = p_result.m_hSteamLeaderboard;
        
        // The name comes from Steam rather than from the request, so the name map uses Steam's
        // spelling.
        string leaderboardName = SteamUserStats.GetLeaderboardName(leaderboard);
        
        // Check if the leaderboard has already been cached
        if (!_steamLeaderboardToObject.ContainsKey(leaderboard)) {
            SteamLeaderboard steamLeaderboard = new SteamLeaderboard(leaderboardName);
            _steamLeaderboardToObject[leaderboard] = steamLeaderboard;
            
            _leaderboardNameToHandle[leaderboardName] = leaderboard;
        }
        
        // We only ever need to retrieve the local player entry. 
        // We never need the full leaderboard.
        DownloadLocalPlayerEntry(leaderboard);
        
        // Ready means every find has reported; the local-entry downloads started above may still
        // be pending.
        if (_leaderboardsRetrievedAmount == _leaderboardsAmount) {
            _areLeaderboardsReady = true;
        }
    }
    
    /// <summary>
    /// Requests the global range from 0 to MAX_LEADERBOARD_ENTRIES and hands the result to
    /// OnLeaderboardScoresDownloaded.
    /// </summary>
    void DownloadLeaderboardEntries(SteamLeaderboard_t p_leaderboardHandle) {
        SteamAPICall_t call = SteamUserStats.DownloadLeaderboardEntries(p_leaderboardHandle, 
                                                                       ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 0, MAX_LEADERBOARD_ENTRIES);
        CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded).Set(call);
    }
    
    /// <summary>
    /// Requests only the local player's row on this board.
    /// </summary>
    void DownloadLocalPlayerEntry(SteamLeaderboard_t p_leaderboardHandle) {
        CSteamID[] users = { LocalPlayerSteamID };
        SteamAPICall_t call = SteamUserStats.DownloadLeaderboardEntriesForUsers(p_leaderboardHandle, 
                                                        users, users.Length);
        CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardLocalPlayerScoresDownloaded).Set(call);
    }

    void OnLeaderboardLocalPlayerScoresDownloaded(LeaderboardScoresDownloaded_t p_result, bool p_failure) {
        if (p_failure) {
            Debug.LogError("Failed to download leaderboard scores for local player.");
            return;
        }

        if (_steamLeaderboardToObject.TryGetValue(p_result.m_hSteamLeaderboard, out SteamLeaderboard leaderboard)) {
            // With one user requested, the sole entry is at index 0; a count of 0 leaves any
            // earlier localPlayerEntry in place.
            if (p_result.m_cEntryCount > 0) {
                LeaderboardEntry_t entry;
                // Passing null and 0 skips the per-entry details array.
                SteamUserStats.GetDownloadedLeaderboardEntry(p_result.m_hSteamLeaderboardEntries, 0, out entry, null, 0);
                string userName = SteamFriends.GetFriendPersonaName(LocalPlayerSteamID);
                leaderboard.localPlayerEntry = new SteamLeaderboardEntry(userName, entry.m_nScore, entry.m_nGlobalRank, true);
                
                CheckLocalPlayerEntryForAchievements(leaderboard.localPlayerEntry);
            }
        }
    }

    void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t p_result, bool p_failure) {
        if (p_failure) {
            Debug.LogError("Failed to download leaderboard scores.");
            return;
        }

        if (_steamLeaderboardToObject.TryGetValue(p_result.m_hSteamLeaderboard, out SteamLeaderboard leaderboard)) {
            // Entries are replaced wholesale on each download so rows from an earlier request do
            // not remain.
            leaderboard.entries.Clear();

            for (int entryIndex = 0; entryIndex < p_result.m_cEntryCount; entryIndex++) {
                LeaderboardEntry_t entry;
                
                SteamUserStats.GetDownloadedLeaderboardEntry(p_result.m_hSteamLeaderboardEntries,
                    entryIndex, out entry, null, 0);

                string userName = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
                int rank = entry.m_nGlobalRank;
                // Marks the row whose Steam ID matches the local player so it can be singled out.
                bool isLocalClient = entry.m_steamIDUser == LocalPlayerSteamID;
                
                leaderboard.entries.Add(new SteamLeaderboardEntry(userName, entry.m_nScore, 
                                            rank, isLocalClient));
            }
        } else {
            Debug.LogError("Could not find associated handle");
        }
    }

    /// <summary>
    /// Check DLC id numbers from the steam page for DLC. The DLC id is the AppID
    /// </summary>
    /// <param name="p_DLCid">The Steam provided DLC AppID</param>
    /// <returns>True if installed, false otherwise</returns>
    public static bool IsDLCInstalled(uint p_DLCid) {
        return SteamApps.BIsDlcInstalled(new AppId_t(p_DLCid));
    }

    public static void UnlockAchievement(string p_ID) {
        if (!IsSteamReady) {
            return;
        }

        // SetAchievement only changes local state; StoreStats sends it to Steam.
        SteamUserStats.SetAchievement(p_ID);
        SteamUserStats.StoreStats();
    }

    /// <summary>
    /// Rich Presence status for friends.
    /// </summary>
    /// <param name="p_steamStatus">Steam Status</param>
    public static void SetRichPresenceStatus(SteamStatuses p_steamStatus) {
        if (!IsSteamReady) {
            return;
        }

        // Skips the Steam calls when the status is unchanged, e.g. MAIN_MENU set again on each
        // menu load.
        if (_prevStatus == p_steamStatus) {
            return;
        }

        _prevStatus = p_steamStatus;

        SteamFriends.SetRichPresence("text", GetStatusString(p_steamStatus));
        // Steam displays the #status localization token, which can refer to the text value set
        // above.
        SteamFriends.SetRichPresence("steam_display", "#status");
    }
    
    /// <summary>
    /// Adds the specified int value to the stat.
    /// </summary>
    /// <param name="p_statName">Name of the stat</param>
    /// <param name="p_value">Amount to add</param>
    public void AddPlayerStat(string p_statName, int p_value) {
        if (!IsSteamReady) {
            return;
        }
        
        // Read-modify-write: a stored 3 with p_value 2 becomes 5; if the read fails nothing is
        // written, and reading Won games or Lost games here can unlock achievements.
        if (GetPlayerStatInt(p_statName, out int value)) {
            SetPlayerStat(p_statName, value + p_value);
        }
    }

    /// <summary>
    /// Sets the value of a stat.
    /// </summary>
    /// <param name="p_statName">The name of the stat</param>
    /// <param name="p_value">The value the stat should have</param>
    public void SetPlayerStat(string p_statName, int p_value) {
        if (!IsSteamReady) {
            return;
        }

        // Each successful set is stored immediately, so every call sends stats to Steam.
        if (SteamUserStats.SetStat(p_statName, p_value)) {
            SteamUserStats.StoreStats();
        } else {
            Debug.LogError($"Failed to set stat {p_statName}");
        }
    }

    /// <summary>
    /// Gets a stat from Steam.
    /// </summary>
    /// <param name="p_statName">The name of the stat</param>
    /// <param name="o_value">The value the stat has</param>
    /// <returns>true if the stat was successfully retrieved</returns>
    public bool GetPlayerStatInt(string p_statName, out int o_value) {
        // Besides reading, unlocks Win1Game or Lose1Game when Won games or Lost games is at least
        // 1, so any read of those stats, including from AddPlayerStat or the upload coroutine, can
        // grant them.
        if (SteamUserStats.GetStat(p_statName, out o_value)) {
            if (p_statName == "Won games" && o_value >= 1) {
                UnlockAchievement("Win1Game");
            } else if (p_statName == "Lost games" && o_value >= 1) {
                UnlockAchievement("Lose1Game");
            }

            return true;
        }
        
        Debug.LogError($"Failed to get stat {p_statName}");
        return false;
    }

    /// <summary>
    /// Finds leaderboard with that name and uploads the score
    /// </summary>
    /// <param name="p_score">The score to upload</param>
    /// <param name="p_leaderboardName">Get this name from Steam Leaderboards on steamworks</param>
    /// <param name="p_leaderboardAction">Controls how the score is stored</param>
    public void SetLeaderboard(int p_score, string p_leaderboardName, LeaderboardActions p_leaderboardAction) {
        if (!IsSteamReady) {
            return;
        }
        
        // Uploads are ignored until every find from the last refresh has reported; nothing is
        // queued.
        if (!_areLeaderboardsReady) {
            return;
        }
        
        // Looks the handle up by name; names Steam did not find are skipped without a log.
        foreach (KeyValuePair<string, SteamLeaderboard_t> kvp in _leaderboardNameToHandle) {
            if (kvp.Key == p_leaderboardName) {
                SteamAPICall_t call = SteamUserStats.UploadLeaderboardScore(kvp.Value, 
                    GetUploadTypeAction(p_leaderboardAction), p_score, new int[0], 0);
                CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoresUploaded).Set(call);
                break;
            }
        }
    }
    
    /// <summary>
    /// Maps the game's action to Steam's upload method; any other value becomes None.
    /// </summary>
    ELeaderboardUploadScoreMethod GetUploadTypeAction(LeaderboardActions p_leaderboardAction) {
        switch (p_leaderboardAction) {
            case LeaderboardActions.KEEP_BEST: return ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
            case LeaderboardActions.FORCE_UPDATE: return ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate;
            default: return ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodNone;
        }
    }

    /// <summary>
    /// Only failures are logged; a successful upload needs no further handling.
    /// </summary>
    void OnLeaderboardScoresUploaded(LeaderboardScoreUploaded_t p_result, bool p_failure) {
        if (p_failure) {
            Debug.LogError("Failed to upload leaderboard score.");
            return;
        }
    }

    IEnumerator CR_UploadLeaderboardsAndStats() {
        // The coroutine starts from OnSceneLoaded, which is registered only when Steam is ready,
        // so this loop exits at once.
        while (!IsSteamReady) {
            yield return new WaitForEndOfFrame();
        }

        RefreshLeaderboards();
        
        // Waits until every find callback has arrived; only leaderboards found by then are
        // uploaded to.
        while (!_areLeaderboardsReady) {
            yield return new WaitForEndOfFrame();
        }
        
        // For each found leaderboard, uploads the stat of the same name, e.g. a Won games stat of
        // 4 goes to a Won games board with KEEP_BEST, so Steam keeps the higher of 4 and the
        // stored score.
        foreach (KeyValuePair<string, SteamLeaderboard_t> kvp in _leaderboardNameToHandle) {
            foreach (string statName in _statsNames) {
                if (statName != kvp.Key) {
                    continue;
                }
                
                // Zero or unreadable stats are not uploaded.
                if (GetPlayerStatInt(statName, out int val) && val > 0) {
                    SetLeaderboard(val, kvp.Key, LeaderboardActions.KEEP_BEST);
                    break;
                }
            }
        } 
    }
    
    /// <summary>
    /// Grants Winner only for a nonzero local-client score ranked 1 globally.
    /// </summary>
    void CheckLocalPlayerEntryForAchievements(SteamLeaderboardEntry p_leaderboardEntry) {
        if (p_leaderboardEntry == null) {
            return;
        }
        
        if (p_leaderboardEntry.score == 0) {
            return;
        }
        
        if (!p_leaderboardEntry.isLocalClient) {
            return;
        }
        
        if (p_leaderboardEntry.rank == 1) {
            UnlockAchievement("Winner");
        }
    }

    /// <summary>
    /// Builds the rich presence text; values outside the listed cases return NONE.
    /// </summary>
    static string GetStatusString(SteamStatuses p_steamStatus) {
        switch (p_steamStatus) {
            default: return "NONE";
            case SteamStatuses.DEFAULT: {
                // With a human player, shows the scenario name and that player's country with dots
                // removed; otherwise returns the AI battle text.
                if (Turns.humanPlayer != null) {
                    return "Playing " + GameData.GetInstance().map.ScenarioName + " as "
                                      + Turns.humanPlayer.Country.Replace(".", "");
                }

                return "Witnessing the greatest AI battle.";
            }
            case SteamStatuses.MAIN_MENU: return "At the main menu.";
            case SteamStatuses.SETTINGS: return "Looking for an 'instant win' setting.";
            case SteamStatuses.DIPLOMACY: return "Doing diplomacy.";
            case SteamStatuses.RESEARCH: return "Researching new technologies.";
            case SteamStatuses.LEADERBOARD: return "Checking if he is the best of the best.";
            case SteamStatuses.END_GAME_STATISTICS: return "Admiring the sheer chaos after the battle.";
            case SteamStatuses.CREATING_MAP: { 
                // Includes the scenario name only when it is non-empty.
                if (!string.IsNullOrEmpty(GameData.GetInstance().map.ScenarioName)) {
                    return "Designing a scenario: " + GameData.GetInstance().map.ScenarioName;
                }

                return "Designing a scenario.";
            }
            case SteamStatuses.STARTING_CAMPAIGN: return "Starting a new campaign.";
            case SteamStatuses.STARTING_QUICKGAME: return "About to start a new scenario.";
            case SteamStatuses.MODDING: return "Working on a new mod.";
        }
    }

    /// <summary>
    /// Creates the local folder first so writes have a target, then loads each remote file and
    /// writes it through GameData; files that fail to load are skipped.
    /// </summary>
    void DownloadAndWriteToDiskSteamCloudSaveFiles() {
        if (!IsSteamReady) {
            return;
        }
        
        Directory.CreateDirectory(GetSteamCloudSavesLocation());

        List<string> saves = GetSteamCloudSaves();
        
        foreach (string save in saves) {
            if (LoadSaveFileFromSteamCloud(save, out GameData gameData)) {
                gameData.SaveToSteamCloudSavesFolder(save);
            }
        }
    }

    /// <summary>
    /// Loads a save file from Steam Cloud.
    /// </summary>
    /// <param name="p_fileName">The name of the file on Steam Cloud</param>
    /// <param name="o_gameData">The loaded game data</param>
    /// <returns>true if the file was found and loaded</returns>
    public bool LoadSaveFileFromSteamCloud(string p_fileName, out GameData o_gameData) {
        // Set before any return so callers get null on every failure path.
        o_gameData = null;
        
        if (!IsSteamReady) {
            return false;
        }
        
        if (SteamRemoteStorage.FileExists(p_fileName)) {
            // The buffer is sized from GetFileSize so the whole file is read in one FileRead.
            int size = SteamRemoteStorage.GetFileSize(p_fileName);
            byte[] gameDataBytes = new byte[size];
            SteamRemoteStorage.FileRead(p_fileName, gameDataBytes, size);
            
            Debug.Log("Successfully loaded " + p_fileName + " from SteamCloud.");

            // The bytes are deserialized with the counterpart of the conversion
            // UploadSaveFileToSteamCloud uses.
            o_gameData = (GameData)StaticClass.ConvertByteArrayToObject(gameDataBytes);
            
            return true;
        }

        Debug.LogError("Failed to find file on SteamCloud: " + p_fileName);
        return false;
    }

    public void UploadSaveFileToSteamCloud(string p_fileName, GameData p_gameData) {
        if (!IsSteamReady) {
            return;
        }
        
        // Serialize the game data into a byte array
        byte[] gameDataBytes = StaticClass.ConvertObjectToByteArray(p_gameData);

        // Write the serialized game data to Steam's cloud storage
        int fileSize = gameDataBytes.Length;
        
        if (SteamRemoteStorage.FileWrite(p_fileName, gameDataBytes, fileSize)) {
            Debug.Log("Successfully uploaded save file to SteamCloud: " + p_fileName);
        } else {
            Debug.LogError("Failed to write save file to SteamCloud.");
        }
    }

    public void DeleteSteamCloudFile(string p_fileName) {
        if (!IsSteamReady) {
            return;
        }
        
        if (SteamRemoteStorage.FileDelete(p_fileName)) {
            Debug.Log("Successfully delete save file from SteamCloud: " + p_fileName);
        } else {
            Debug.LogError("Failed to delete save file from SteamCloud: " + p_fileName);
        }
    }

    /// <summary>
    /// Renames by copying the bytes to the new name and deleting the old file only after the write
    /// succeeds; any earlier failure leaves the original untouched.
    /// </summary>
    public void RenameSteamCloudFile(string p_fileNameOld, string p_fileNameNew) {
        if (!IsSteamReady) {
            return;
        }
        
        int size = SteamRemoteStorage.GetFileSize(p_fileNameOld);
        
        // A size of 0 or less is taken as a missing file.
        if (size <= 0) {
            Debug.LogError("Failed to find the Steam Cloud file: " + p_fileNameOld);
            return;
        }
        
        byte[] saveDataBytes = new byte[size];
        int bytesRead = SteamRemoteStorage.FileRead(p_fileNameOld, saveDataBytes, size);
    
        // A short read aborts before writing, so a truncated copy never replaces the original.
        if (bytesRead != size) {
            Debug.LogError($"Failed to read the full Steam Cloud file: {p_fileNameOld}. Expected {size} bytes but read {bytesRead} bytes.");
            return;
        }

        if (SteamRemoteStorage.FileWrite(p_fileNameNew, saveDataBytes, size)) {
            Debug.Log("Successfully wrote data to SteamCloud: " + p_fileNameNew);
        } else {
            Debug.LogError("Failed to write the new Steam Cloud file: " + p_fileNameNew);
            return;
        }

        DeleteSteamCloudFile(p_fileNameOld);
    }

    public List<string> GetSteamCloudSaves() {
        List<string> saveFiles = new List<string>();
        if (!IsSteamReady) {
            return saveFiles;
        }
        
        // Lists every file in this app's remote storage by index, not only saves; sizes are
        // discarded.
        int fileCount = SteamRemoteStorage.GetFileCount();
        for (int i = 0; i < fileCount; i++) {
            saveFiles.Add(SteamRemoteStorage.GetFileNameAndSize(i, out _));
        }

        return saveFiles;
    }

    public static string GetSteamCloudSavesLocation() {
        // Local folder under Unity's persistent data path where downloaded cloud files are
        // written.
        return Application.persistentDataPath + "/Saves/Steam Cloud";
    }

    void OnApplicationQuit() {
        if (!IsSteamReady) {
            return;
        }
        
        // Presence is cleared while the API is still up; SteamAPI.Shutdown has to come last.
        SteamFriends.ClearRichPresence();
        SteamAPI.Shutdown();
    }
}
