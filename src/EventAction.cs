/// <summary>
/// Describes one action an event performs: a type plus the parameters that type uses, such as
/// player, faction or country names, amounts, a tile position and names, or a unit given either as
/// a full Unit or by name, country and level. Processed marks whether the action has run, which
/// Event.FullyProcessed reads. Clone copies every parameter, passing any Unit through
/// StaticClass.CloneUnit, but leaves Processed false. TranslateEventAction gives a localized label
/// per type, and IsActionSetup checks that the fields the chosen type needs are filled in.
/// </summary>
[System.Serializable]
public class EventAction
{
    /// <summary>
    /// Type decides which of the other fields matter; IsActionSetup lists the required ones per
    /// type.
    /// </summary>
    public ActionTypes Type { get; set; }
    public bool Processed { get; set; }
    public string MessageText { get; set; }
    public string TargetPlayerName1 { get; set; }
    public string TargetPlayerName2 { get; set; }
    public string TargetFactionName { get; set; }
    public string TargetCountryName { get; set; }
    public string TargetIdeology { get; set; }
    public int MoneyAmount { get; set; }
    public short HQPointsAmount { get; set; }
    public int PosX { get; set; }
    public int PosY { get; set; }
    public bool OriginalOwnerOnly { get; set; }
    public string CityName { get; set; }
    public string TileName { get; set; }
    public string TileSeason { get; set; }
    /// <summary>
    /// When set, this unit takes precedence over UnitName and UnitCountry in IsActionSetup for
    /// spawn and reserve actions.
    /// </summary>
    public Unit Unit { get; set; }
    public string UnitName { get; set; }
    public string UnitCountry { get; set; }
    public byte UnitLevel { get; set; }
    /// <summary>
    /// Used by ADD_PLAYER, where IsActionSetup checks it against the current player count.
    /// </summary>
    public byte PlayerIndex { get; set; }

    public EventAction()
    {
        // Units described by name start at level 1 unless changed; every other field keeps its
        // type default (null, 0 or false).
        UnitLevel = 1;
    }

    public void Process()
    {
        // Only the Processed flag changes here; the action's effect is not applied by this method.
        this.Processed = true;
    }

    public void ResetProcess()
    {
        this.Processed = false;
    }

    public EventAction Clone()
    {
		// Processed is left out of the initializer, so a clone always starts unprocessed whatever
		// the source's state; a null Unit stays null instead of being passed to
		// StaticClass.CloneUnit.
		return new EventAction
		{
			Type = Type,
			MessageText = MessageText,
			TargetPlayerName1 = TargetPlayerName1,
			TargetPlayerName2 = TargetPlayerName2,
			TargetFactionName = TargetFactionName,
			TargetCountryName = TargetCountryName,
			TargetIdeology = TargetIdeology,
			MoneyAmount = MoneyAmount,
			HQPointsAmount = HQPointsAmount,
			PosX = PosX,
			PosY = PosY,
			OriginalOwnerOnly = OriginalOwnerOnly,
			CityName = CityName,
			TileName = TileName,
			TileSeason = TileSeason,
			UnitCountry = UnitCountry,
			UnitName = UnitName,
			UnitLevel = UnitLevel,
			Unit = Unit == null ? null : StaticClass.CloneUnit(this.Unit, true),
			PlayerIndex = PlayerIndex
		};
    }

    /// <summary>
    /// Each type has its own localization key except SET_FIXED_INCOME_PERCENT, which reuses the
    /// SET_FIXED_INCOME label with a " (%)" suffix; unknown values fall back to the NONE label.
    /// </summary>
    public static string TranslateEventAction(ActionTypes p_actionType)
    {
        switch (p_actionType)
        {
            case ActionTypes.NONE:
                return LocalizationManager.Translate("eventaction-no action");
            case ActionTypes.ADD_MONEY:
                return LocalizationManager.Translate("eventaction-add money");
            case ActionTypes.ADD_HQ_POINTS:
                return LocalizationManager.Translate("eventaction-add hq points");
            case ActionTypes.FACTION_CHANGE:
                return LocalizationManager.Translate("eventaction-faction change");
            case ActionTypes.CAPITULATION:
                return LocalizationManager.Translate("eventaction-capitulation");
            case ActionTypes.CHANGE_VP_OWNERSHIP:
                return LocalizationManager.Translate("eventaction-change vp owner");
            case ActionTypes.SHOW_MESSAGE:
                return LocalizationManager.Translate("eventaction-show message");
            case ActionTypes.SPAWN_UNIT:
                return LocalizationManager.Translate("eventaction-spawn unit");
            case ActionTypes.MAKE_PEACE:
                return LocalizationManager.Translate("eventaction-make peace");
            case ActionTypes.MAKE_ALLIANCE:
                return LocalizationManager.Translate("eventaction-make alliance");
            case ActionTypes.DECLARE_WAR:
                return LocalizationManager.Translate("eventaction-declare war");
            case ActionTypes.ADD_UNIT_RESERVE:
                return LocalizationManager.Translate("eventaction-add unit reserve");
            case ActionTypes.MAKE_PEACE_FACTION:
                return LocalizationManager.Translate("eventaction-faction peace");
            case ActionTypes.COUNTRY_CHANGE:
                return LocalizationManager.Translate("eventaction-country change");
            case ActionTypes.DESTROY_TILE:
                return LocalizationManager.Translate("eventaction-destroy tile");
            case ActionTypes.RESET_INCOME:
                return LocalizationManager.Translate("eventaction-reset income");
            case ActionTypes.ADD_FIXED_INCOME:
                return LocalizationManager.Translate("eventaction-add fixed income");
            case ActionTypes.SET_FIXED_INCOME:
                return LocalizationManager.Translate("eventaction-set fixed income");
            case ActionTypes.SET_FIXED_INCOME_PERCENT:
                return LocalizationManager.Translate("eventaction-set fixed income") + " (%)";
            case ActionTypes.SET_FIXED_INCOME_FROM_BASE_INCOME_PERCENT:
                return LocalizationManager.Translate("eventaction-set fixed income from base income");
            case ActionTypes.SET_TILE:
                return LocalizationManager.Translate("eventaction-update tile");
            case ActionTypes.ADD_PLAYER:
                return LocalizationManager.Translate("eventaction-add player");
            case ActionTypes.REMOVE_PLAYER:
                return LocalizationManager.Translate("eventaction-remove player");
            case ActionTypes.ADD_VP:
                return LocalizationManager.Translate("eventaction-add vp");
            case ActionTypes.REMOVE_VP:
                return LocalizationManager.Translate("eventaction-remove vp");
            case ActionTypes.SET_TILE_NAME:
                return LocalizationManager.Translate("eventaction-set tile name");
            default:
                return LocalizationManager.Translate("eventaction-no action");
        }
    }

    /// <summary>
    /// Returns false when a field the type requires is null or empty, true otherwise; types with no
    /// case below, such as SHOW_MESSAGE, DESTROY_TILE or the income actions, pass with no checks,
    /// while NONE never passes.
    /// </summary>
    public bool IsActionSetup()
    {
        switch (Type)
        {
            case ActionTypes.NONE:
                return false;
            case ActionTypes.ADD_MONEY:
                // Numeric amounts such as MoneyAmount are not checked, so a zero amount still
                // counts as set up.
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                break;
            case ActionTypes.ADD_HQ_POINTS:
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                break;
            case ActionTypes.SET_TILE:
                if (string.IsNullOrEmpty(this.TileName)) return false;
                if (string.IsNullOrEmpty(this.TileSeason)) return false;
                // The literal text "Null" is rejected the same as an empty value.
                if (this.TileName == "Null") return false;
                if (this.TileSeason == "Null") return false;
                break;
            // Renaming a tile only needs a CityName; PosX and PosY are not checked, so position
            // 0,0 passes.
            case ActionTypes.SET_TILE_NAME:
                if (string.IsNullOrEmpty(this.CityName)) return false;
                break;
            case ActionTypes.FACTION_CHANGE:
            case ActionTypes.MAKE_PEACE_FACTION:
                if (string.IsNullOrEmpty(this.TargetFactionName)) return false;
                break;
            case ActionTypes.CAPITULATION:
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                break;
            // Peace, alliance and war all need two player names; only their being non-empty is
            // checked here, not whether they differ.
            case ActionTypes.MAKE_PEACE:
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                if (string.IsNullOrEmpty(this.TargetPlayerName2)) return false;
                break;
            case ActionTypes.MAKE_ALLIANCE:
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                if (string.IsNullOrEmpty(this.TargetPlayerName2)) return false;
                break;
            case ActionTypes.DECLARE_WAR:
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                if (string.IsNullOrEmpty(this.TargetPlayerName2)) return false;
                break;
            case ActionTypes.COUNTRY_CHANGE:
                if (string.IsNullOrEmpty(this.TargetCountryName)) return false;
                break;
            case ActionTypes.CHANGE_VP_OWNERSHIP:
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                break;
            // Adding and removing a VP share one check: a target player name.
            case ActionTypes.ADD_VP:
            case ActionTypes.REMOVE_VP:
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                break;
            // For both reserve and spawn actions, a stored Unit skips every name-based check, even
            // TargetPlayerName1; without one, target player, unit name and unit country must all
            // be present.
            case ActionTypes.ADD_UNIT_RESERVE:
                if (this.Unit != null) break;
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                if (string.IsNullOrEmpty(this.UnitName)) return false;
                if (string.IsNullOrEmpty(this.UnitCountry)) return false;
                break;
            case ActionTypes.SPAWN_UNIT:
                if (this.Unit != null) break;
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                if (string.IsNullOrEmpty(this.UnitName)) return false;
                if (string.IsNullOrEmpty(this.UnitCountry)) return false;
                break;
            case ActionTypes.ADD_PLAYER:
                if (string.IsNullOrEmpty(this.TargetCountryName)) return false;
                if (string.IsNullOrEmpty(this.TargetFactionName)) return false;
                // Reads the live GameData player list, so the result depends on game state at call
                // time; with 3 players, indices 0 to 3 pass and 4 fails.
                if ((this.PlayerIndex <= GameData.GetInstance().listOfPlayers.Count) == false) return false;
                break;
            case ActionTypes.REMOVE_PLAYER:
                if (string.IsNullOrEmpty(this.TargetPlayerName1)) return false;
                break;

        }

        return true;
    }
}
