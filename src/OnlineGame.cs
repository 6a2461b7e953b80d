/// <summary>
/// A plain data holder for one online match: its map identity and settings, the host, joining,
/// winning and losing users, whose turn it is, its status and timing fields, and the turn total,
/// all stored as strings.
/// </summary>
public class OnlineGame
    {
        public string mapID { get; set; }
        public string mapName { get; set; }
        public string mapYear { get; set; }
        public string mapSize { get; set; }
        public string mapNation { get; set; }
        public string userHost { get; set; }
        public string userJoin { get; set; }
        public string userWin { get; set; }
        public string userLost { get; set; }
        public string userTurn { get; set; }
        public string status { get; set; }
        public string created_on { get; set; }
        public string last_turn { get; set; }
        public string start { get; set; }
        public string end { get; set; }
        public string totalTurns { get; set; }
    }
