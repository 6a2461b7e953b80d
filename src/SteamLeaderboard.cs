/*
 * Plain data holders for leaderboard results. A SteamLeaderboard keeps its name, a list of entries
 * and a separate slot for the local player's row, and each SteamLeaderboardEntry records one row's
 * nickname, score, rank and local-client flag.
 */
using System.Collections.Generic;

public class SteamLeaderboard {
    public string name;
    public List<SteamLeaderboardEntry> entries;
    public SteamLeaderboardEntry localPlayerEntry;
    
    public SteamLeaderboard(string p_name) {
        name = p_name;
        entries = new List<SteamLeaderboardEntry>();
    }
}

public class SteamLeaderboardEntry {
    public string nickname;
    public int score;
    public int rank;
    public bool isLocalClient;
    
    public SteamLeaderboardEntry(string p_nickname, int p_score, int p_rank, bool p_isLocalClient) {
        nickname = p_nickname;
        score = p_score;
        rank = p_rank;
        isLocalClient = p_isLocalClient;
    }
}
