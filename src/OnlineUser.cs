/// <summary>
/// A plain data holder for an online player's name, platform, account times, and win and loss
/// counts, with a float ratio.
/// </summary>
public class OnlineUser
    {
        public string username { get; set; }
        public string platform { get; set; }
        public string created_on { get; set; }
        public string last_login { get; set; }
        public int matchWon { get; set; }
        public int matchLost { get; set; }
        public float ratio { get; set; }
    }
