/// <summary>
/// Players involved in a triggered event. With the one-argument constructor playerLosing stays
/// null.
/// </summary>
public class EventData
{
    public Player playerCapturing;
    public Player playerLosing;

    /// <summary>
    /// For control change event
    /// </summary>
    /// <param name="p_playerCapturing"></param>
    public EventData(Player p_playerCapturing)
    {
        this.playerCapturing = p_playerCapturing;
    }

    /// <summary>
    /// For capitulation event
    /// </summary>
    /// <param name="p_playerCapturing"></param>
    /// <param name="p_playerLosing"></param>
    public EventData(Player p_playerCapturing, Player p_playerLosing)
    {
        this.playerCapturing = p_playerCapturing;
        this.playerLosing = p_playerLosing;
    }
}
