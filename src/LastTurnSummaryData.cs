using System;

/// <summary>
/// What one row of the last turn summary shows (LastTurnSummaryUI.Setup), kept as values so the
/// rows can be sorted by column (UIManager.SortEndTurnSummary).
/// </summary>
[Serializable]
public class LastTurnSummaryData
{
    public string countryName;
    public int unitsDestroyed;
    public int unitsLost;
    public int unitsBuilt;
    public int moneySpent;
    public int moneyEarned;
}
