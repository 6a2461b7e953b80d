/*
 * Builds a leaderboard browser. On enable it lists every leaderboard name reported by SteamManager
 * as a button. Clicking one sets the score column header and starts an asynchronous Steam lookup.
 * The find callback fires two downloads, one for the global top entries and one for the local
 * player's own entry, and each download callback writes into the shared _steamLeaderboard and
 * rebuilds the visible rows. The two downloads complete independently, so the rows are redrawn
 * once per callback with whatever the shared object holds at that moment, and rich presence shows
 * the leaderboard status only while the panel is enabled.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardGO : MonoBehaviour
{

    public Transform listOfScenarios_Parent;
    public Transform leaderboard_parent;
    public GameObject leaderboardScenario_prefab;
    public LeaderboardEntryUI leaderboardSlot_prefab;
    public TextMeshProUGUI columnValues_text;

    /// <summary>
    /// Holds the leaderboard currently shown; it is replaced on each selection, and both download
    /// callbacks write into it.
    /// </summary>
    private SteamLeaderboard _steamLeaderboard;

    private void OnEnable()
    {
        RefreshListOfScenarios();
        SteamManager.SetRichPresenceStatus(SteamStatuses.LEADERBOARD);
    }
    private void OnDisable()
    {
        SteamManager.SetRichPresenceStatus(SteamStatuses.MAIN_MENU);
    }

    private void RefreshListOfScenarios()
    {
        // GetComponentsInChildren includes the parent itself, so the check keeps the container
        // while destroying every active descendant.
        foreach (Transform obj in listOfScenarios_Parent.GetComponentsInChildren<Transform>())
        {
            if (obj != listOfScenarios_Parent)
            {
                Destroy(obj.gameObject);
            }
        }

        List<string> distanceAndCapitalScenarios = new List<string>();
        List<string> specialtiesScenarios = new List<string>();
        // Names containing "Most" (case-sensitive) go after all others, and each group is sorted
        // on its own; for example "Most kills", "Distance B" and "Capital A" end up as "Capital
        // A", "Distance B", "Most kills".
        foreach (string leaderboard in SteamManager.instance.GetLeaderboardsNames())
        {
            if (leaderboard.Contains("Most")) specialtiesScenarios.Add(leaderboard);
            else distanceAndCapitalScenarios.Add(leaderboard);
        }
        distanceAndCapitalScenarios = distanceAndCapitalScenarios.OrderBy(x => x).ToList();
        specialtiesScenarios = specialtiesScenarios.OrderBy(x => x).ToList();

        foreach (string leaderboard in distanceAndCapitalScenarios.Concat(specialtiesScenarios).ToList())
        {
            GameObject entry = Instantiate(leaderboardScenario_prefab, listOfScenarios_Parent);
            entry.name = leaderboard;
            entry.GetComponentInChildren<TextMeshProUGUI>().text = leaderboard;
            Button scenario_Button = entry.GetComponent<Button>();

            // In a C# foreach each iteration has its own loop variable, so each button's lambda
            // selects its own name.
            scenario_Button.onClick.AddListener(() => SelectScenario(leaderboard));
        }
    }

    public void SelectScenario(string p_leaderboardName)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // The checks run in order and are case-sensitive, so a name containing both "kill" and
        // "lost" shows the kills header, and a name matching none falls back to turns.
        if (p_leaderboardName.Contains("kill")) columnValues_text.text = LocalizationManager.Translate("txt-kills");
        else if (p_leaderboardName.Contains("lost")) columnValues_text.text = LocalizationManager.Translate("txt-lost");
        else if (p_leaderboardName.Contains("captured")) columnValues_text.text = LocalizationManager.Translate("txt-captured");
        else columnValues_text.text = LocalizationManager.Translate("txt-turns");

        GetSteamLeaderboard(p_leaderboardName);
    }

    private void GetSteamLeaderboard(string p_leaderboardName)
    {
        // A fresh object is created before the lookup, so results from an earlier selection are
        // not carried over.
        _steamLeaderboard = new SteamLeaderboard(p_leaderboardName);
        SteamAPICall_t call = SteamUserStats.FindLeaderboard(_steamLeaderboard.name);
        CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult).Set(call);
    }

    void OnLeaderboardFindResult(LeaderboardFindResult_t p_result, bool p_failure)
    {
        // m_bLeaderboardFound is zero when Steam has no leaderboard of that name; in that case
        // nothing is downloaded and the previous rows stay on screen.
        if (p_failure || p_result.m_bLeaderboardFound == 0)
        {
            Debug.LogError("Failed to find leaderboard.");
            return;
        }
        DownloadLocalPlayerEntry(p_result.m_hSteamLeaderboard);
        DownloadLeaderboardEntries(p_result.m_hSteamLeaderboard);
    }

    private void DownloadLeaderboardEntries(SteamLeaderboard_t p_leaderboardHandle)
    {
        // Requests the global range from the top down to MAX_LEADERBOARD_ENTRIES.
        SteamAPICall_t call = SteamUserStats.DownloadLeaderboardEntries(p_leaderboardHandle, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 0, (int)SteamManager.MAX_LEADERBOARD_ENTRIES);
        CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded).Set(call);
    }

    private void DownloadLocalPlayerEntry(SteamLeaderboard_t p_leaderboardHandle)
    {
        // Asks only for the local user's entry, so the player's rank is known even when it lies
        // outside the downloaded top range.
        CSteamID[] users = new CSteamID[] { SteamManager.LocalPlayerSteamID };
        SteamAPICall_t call = SteamUserStats.DownloadLeaderboardEntriesForUsers(p_leaderboardHandle, users, users.Length);
        CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardLocalPlayerScoresDownloaded).Set(call);
    }

    void OnLeaderboardLocalPlayerScoresDownloaded(LeaderboardScoresDownloaded_t p_result, bool p_failure)
    {
        if (p_failure)
        {
            Debug.LogError("Failed to download leaderboard scores for local player.");
            return;
        }

        // A count of zero means the player has no score on this board; localPlayerEntry is left as
        // it was and only the redraw happens.
        if (p_result.m_cEntryCount > 0)
        {
            LeaderboardEntry_t entry;
            SteamUserStats.GetDownloadedLeaderboardEntry(p_result.m_hSteamLeaderboardEntries, 0, out entry, null, 0);
            _steamLeaderboard.localPlayerEntry = new SteamLeaderboardEntry(SteamFriends.GetFriendPersonaName(SteamManager.LocalPlayerSteamID), entry.m_nScore, entry.m_nGlobalRank, true);
        }

        RefreshLeaderboardEntries(_steamLeaderboard);
    }

    void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t p_result, bool p_failure)
    {
        if (p_failure)
        {
            Debug.LogError("Failed to download leaderboard scores.");
            return;
        }

        // Clearing first makes a repeated download replace the rows rather than append to them.
        _steamLeaderboard.entries.Clear();
        for (int i = 0; i < p_result.m_cEntryCount; i++)
        {
            LeaderboardEntry_t entry;
            SteamUserStats.GetDownloadedLeaderboardEntry(p_result.m_hSteamLeaderboardEntries, i, out entry, null, 0);
            // The last argument flags the local player's own row inside the global list.
            _steamLeaderboard.entries.Add(new SteamLeaderboardEntry(SteamFriends.GetFriendPersonaName(entry.m_steamIDUser), entry.m_nScore, entry.m_nGlobalRank, entry.m_steamIDUser == SteamManager.LocalPlayerSteamID));
        }

        RefreshLeaderboardEntries(_steamLeaderboard);
    }

    private void RefreshLeaderboardEntries(SteamLeaderboard p_steamLeaderboard)
    {
        foreach (Transform obj in leaderboard_parent.GetComponentsInChildren<Transform>())
        {
            if (obj != leaderboard_parent)
            {
                Destroy(obj.gameObject);
            }
        }

        // With no global entries a single placeholder slot is shown, and the local entry is not
        // added even if it was downloaded.
        if (p_steamLeaderboard.entries.Count == 0)
        {
            LeaderboardEntryUI entryUI = Instantiate(leaderboardSlot_prefab, leaderboard_parent);
            entryUI.SetNoEntry();
            return;
        }

        foreach (var entry in p_steamLeaderboard.entries)
        {
            LeaderboardEntryUI entryUI = Instantiate(leaderboardSlot_prefab, leaderboard_parent);
            entryUI.Setup(entry);
        }

        // The local row is appended below the list only when its rank lies beyond the downloaded
        // range; with a maximum of 100, rank 250 adds an extra row, while rank 40 is already in
        // the list.
        if (p_steamLeaderboard.localPlayerEntry != null && p_steamLeaderboard.localPlayerEntry.rank > SteamManager.MAX_LEADERBOARD_ENTRIES)
        {
            LeaderboardEntryUI localPlayerEntryUI = Instantiate(leaderboardSlot_prefab, leaderboard_parent);
            localPlayerEntryUI.Setup(p_steamLeaderboard.localPlayerEntry);
        }
    }

}
