/*
 * Describes a scenario event: a trigger type with its parameters (turn, date, tile, unit, victory
 * points or two players), a list of actions, and execution counters. SetCheckType keeps the
 * turn-based flag and the lower bounds in step with the trigger. IsEventReady decides whether the
 * trigger and, optionally, each action is configured enough to use, and FullyProcessed reports
 * completion once every action is processed and no executions remain. Clone copies an event under
 * a new ID from the map, cloning each action and coordinate.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class Event
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string Group { get; set; }
    public string MasterPlayer { get; set; }
    /// <summary>
    /// Outside this class it can only change through SetCheckType, which also updates
    /// TurnBasedEvent and the lower bounds.
    /// </summary>
    public CheckTypes CheckType { get; private set; }
    public List<EventAction> EventActions { get; set; }
    public int Chance { get; set; }
    public int MaxExecutions { get; set; }
    public int ExecutionsLeft { get; set; }
    public bool TurnBasedEvent { get; set; }
    public bool HistoricalFocusOnly { get; set; }
    public bool ForceHumanApplyEvent { get; set; }
    public bool AIonly { get; set; }
    public bool HumansOnly { get; set; }
    public short CheckTileCoordinateX { get; set; }
    public short CheckTileCoordinateY { get; set; }
    public short CheckTurnCount { get; set; }
    public short DontCheckBeforeTurnCount { get; set; }
    public int CheckUnitID { get; set; }
    public DateTime CheckDate { get; set; }
    public DateTime DontCheckBeforeDate { get; set; }
    public List<Coordinates> VPsToBeLost { get; set; }
    public string Player1Check { get; set; }
    public string Player2Check { get; set; }

    public Event(int p_ID)
    {
        EventActions = new List<EventAction>();
        VPsToBeLost = new List<Coordinates>();
        Group = "None";
        // Defaults give Chance 100, a single execution and a trigger date later than the lower
        // date bound.
        Chance = 100;
        MaxExecutions = 1;
        CheckDate = new System.DateTime(1939, 9, 1);
        DontCheckBeforeDate = new DateTime(1930, 1, 1);

        this.ID = p_ID;
        SetDefaultName();
    }

    public void SetDefaultName()
    {
        this.Name = LocalizationManager.Translate("txt-new event");
    }

    public void SetCheckType(CheckTypes p_checkType)
    {
        this.CheckType = p_checkType;

        // Recomputed on every call, so choosing any other type clears the flag.
        this.TurnBasedEvent = this.CheckType == CheckTypes.TURN_COUNT;

        // For date and turn triggers the lower bounds are reset to turn 0 and an early date so
        // they do not hold the trigger back; other types keep their current bounds.
        if (this.CheckType == CheckTypes.DATE || this.CheckType == CheckTypes.TURN_COUNT)
        {
            this.DontCheckBeforeTurnCount = 0;
            this.DontCheckBeforeDate = new System.DateTime(1900, 1, 1);
        }
    }

    public void RemoveExecution()
    {
        // Clamped so repeated calls never leave a negative count: 0 - 1 = -1 becomes 0.
        ExecutionsLeft--;

        if (ExecutionsLeft < 0) ExecutionsLeft = 0;
    }

    public bool FullyProcessed()
    {
        // Any unprocessed action means not finished; with no actions, the result depends only on
        // ExecutionsLeft being 0.
        foreach (EventAction currentEventAction in this.EventActions)
        {
            if (currentEventAction.Processed == false)
                return false;
        }

        return ExecutionsLeft == 0;
    }

    public Event Clone()
    {
        // The copy gets a new ID from the map instead of sharing the original's, and the
        // constructor defaults are then overwritten field by field.
        Event clonedEvent = new Event(GameData.GetInstance().map.GetNewEventID());
        clonedEvent.Name = this.Name;
        clonedEvent.MasterPlayer = this.MasterPlayer;
        clonedEvent.Group = this.Group;
        clonedEvent.CheckType = this.CheckType;
        clonedEvent.Chance = this.Chance;
        clonedEvent.MaxExecutions = this.MaxExecutions;
        clonedEvent.AIonly = this.AIonly;
        clonedEvent.HumansOnly = this.HumansOnly;
        clonedEvent.HistoricalFocusOnly = this.HistoricalFocusOnly;
        clonedEvent.TurnBasedEvent = this.TurnBasedEvent;
        clonedEvent.ForceHumanApplyEvent = this.ForceHumanApplyEvent;
        clonedEvent.CheckTurnCount = this.CheckTurnCount;
        clonedEvent.DontCheckBeforeTurnCount = this.DontCheckBeforeTurnCount;
        clonedEvent.CheckDate = this.CheckDate;
        clonedEvent.DontCheckBeforeDate = this.DontCheckBeforeDate;
        clonedEvent.CheckTileCoordinateX = this.CheckTileCoordinateX;
        clonedEvent.CheckTileCoordinateY = this.CheckTileCoordinateY;
        clonedEvent.Player1Check = this.Player1Check;
        clonedEvent.Player2Check = this.Player2Check;

        // Actions are cloned one by one so the copy has its own action objects; EventAction.Clone
        // leaves Processed false, so copied actions start unprocessed.
        clonedEvent.EventActions = new List<EventAction>();
        foreach(EventAction currentEventAction in this.EventActions)
        {
            clonedEvent.EventActions.Add(currentEventAction.Clone());
        }

        clonedEvent.VPsToBeLost = new List<Coordinates>();
        foreach (Coordinates cityHubCoordinates in this.VPsToBeLost)
        {
            clonedEvent.VPsToBeLost.Add(new Coordinates(cityHubCoordinates.posX, cityHubCoordinates.posY));
        }

        return clonedEvent;
    }

    /// <summary>
    /// Maps a trigger type to its localized label; unknown values fall back to the same label as
    /// NONE.
    /// </summary>
    public static string TranslateEventCheck(CheckTypes p_checkType)
    {
        switch (p_checkType)
        {
            case CheckTypes.NONE:
                return LocalizationManager.Translate("None");
            case CheckTypes.TURN_COUNT:
                return LocalizationManager.Translate("eventtype-on turn count reached");
            case CheckTypes.DATE:
                return LocalizationManager.Translate("eventtype-on date reached");
            case CheckTypes.VP_LOSS:
                return LocalizationManager.Translate("eventtype-on vp loss");
            case CheckTypes.VPS_LOSSES:
                return LocalizationManager.Translate("eventtype-on vps loss");
            case CheckTypes.VPS_LOSSES_ONE_OF:
                return LocalizationManager.Translate("eventtype-on one of VPs lost");
            case CheckTypes.WAR_DECLARATION:
                return LocalizationManager.Translate("eventtype-on war declared");
            case CheckTypes.ALLIANCE_MADE:
                return LocalizationManager.Translate("eventtype-on alliance made");
            case CheckTypes.UNIT_DESTROYED:
                return LocalizationManager.Translate("eventtype-on unit destroyed");
            default:
                return LocalizationManager.Translate("None");
        }
    }

    public bool IsEventReady(bool p_includingActions)
    {
        // Returns false at the first gap: no trigger, no actions, a unit trigger whose unit ID is
        // still 0, or a multi-VP trigger with an empty coordinate list.
        if (this.CheckType == CheckTypes.NONE) return false;
        if (this.EventActions.Count == 0) return false;

        if (this.CheckType == CheckTypes.UNIT_DESTROYED && this.CheckUnitID == 0) return false;
        
        if (this.CheckType == CheckTypes.VPS_LOSSES || this.CheckType == CheckTypes.VPS_LOSSES_ONE_OF)
        {
            if (this.VPsToBeLost.Count == 0) return false;
        }

        if (this.CheckType == CheckTypes.WAR_DECLARATION || this.CheckType == CheckTypes.ALLIANCE_MADE)
        {
            // War and alliance triggers need both player names to resolve through GameData; the
            // found players themselves are not used.
            Player player1, player2;
            if (GameData.GetInstance().FindPlayerByName(this.Player1Check, out player1) == false
                || GameData.GetInstance().FindPlayerByName(this.Player2Check, out player2) == false) return false;
        }

        // With false, only the trigger setup is checked and incomplete actions do not block
        // readiness.
        if (p_includingActions)
        {
            foreach (EventAction eventAction in this.EventActions)
            {
                if (eventAction.IsActionSetup() == false) return false;
            }
        }

        return true;
    }
}
