/*
 * Newtonsoft.Json mapping for a JSON payload whose top-level "response" object holds a game count
 * and an array of per-game records. Each JsonProperty attribute binds a snake_case key to a
 * property, so renaming a C# property is harmless but changing an attribute string breaks binding.
 */
using Newtonsoft.Json;

public class GameResponse {
    [JsonProperty("response")]
    public Response Response { get; set; }
}

public class Response {
    [JsonProperty("game_count")]
    public long GameCount { get; set; }
    [JsonProperty("games")]
    public Game[] Games { get; set; }
}

public class Game {
    [JsonProperty("appid")]
    public long Appid { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
    /// <summary>
    /// Nullable, so an absent playtime_2weeks key deserializes to null rather than 0;
    /// NullValueHandling.Ignore also omits the key from output when the value is null.
    /// </summary>
    [JsonProperty("playtime_2weeks", NullValueHandling = NullValueHandling.Ignore)]
    public long? Playtime2Weeks { get; set; }
    [JsonProperty("playtime_forever")]
    public long PlaytimeForever { get; set; }
    [JsonProperty("img_icon_url")]
    public string ImgIconUrl { get; set; }
    [JsonProperty("img_logo_url")]
    public string ImgLogoUrl { get; set; }
    [JsonProperty("has_community_visible_stats")]
    public bool HasCommunityVisibleStats { get; set; }
    [JsonProperty("playtime_windows_forever")]
    public long PlaytimeWindowsForever { get; set; }
    [JsonProperty("playtime_mac_forever")]
    public long PlaytimeMacForever { get; set; }
    [JsonProperty("playtime_linux_forever")]
    public long PlaytimeLinuxForever { get; set; }
}
