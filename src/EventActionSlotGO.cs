/*
 * Edits one EventAction of an Event through a slot of dropdowns, input fields, a toggle and a
 * button. Setup stores the event and the action, builds the country list ("None" followed by each
 * player's country), fills the dropdowns, and then shows only the controls that the action's type
 * uses. Most public Set* handlers play a click sound, write into the shared _eventAction and ask
 * EventPanelGO to refresh its event list. Handlers that change what the dropdowns should offer
 * rebuild them, and that rebuild ends by reloading every control's value from the action. Setup
 * must run before any handler, because they all read _event, _eventAction or the country list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EventActionSlotGO : MonoBehaviour
{
    [Header("Toggles")]
    [SerializeField] Toggle checkOriginalOwner_toggle;

    [Header("Dropdowns")]
    [SerializeField] TMP_Dropdown actionType_dropdown;
    [SerializeField] TMP_Dropdown playerTarget1_dropdown;
    [SerializeField] TMP_Dropdown playerTarget2_dropdown;
    [SerializeField] TMP_Dropdown countriesUnit_dropdown;
    [SerializeField] TMP_Dropdown allCountries_dropdown;
    [SerializeField] TMP_Dropdown units_dropdown;
    [SerializeField] TMP_Dropdown season_dropdown;
    [SerializeField] TMP_Dropdown tiles_dropdown;

    [Header("Button")]
    [SerializeField] Button unit_button;

    [Header("InputFields")]
    [SerializeField] TMP_InputField textMessage_inputfield;
    [SerializeField] TMP_InputField targetFaction_inputfield;
    [SerializeField] TMP_InputField targetIdeology_inputfield;
    [SerializeField] TMP_InputField targetCountryChange_inputfield;
    [SerializeField] TMP_InputField posX_inputfield;
    [SerializeField] TMP_InputField posY_inputfield;
    [SerializeField] TMP_InputField moneyAmount_inputfield;
    [SerializeField] TMP_InputField HQpoints_inputfield;
    [SerializeField] TMP_InputField unitLevel_inputfield;
    [SerializeField] TMP_InputField unitName_inputfield;
    [SerializeField] TMP_InputField playerIndex_inputfield;
    [SerializeField] TMP_InputField cityName_inputfield;

    Event _event;
    EventAction _eventAction;
    /// <summary>
    /// Index 0 is "None" and index i (i ≥ 1) is the country of listOfPlayers[i - 1]. Both player
    /// target dropdowns are built from this list in the same order, so subtracting 1 from a
    /// dropdown value gives a player index. For example, value 3 maps to listOfPlayers[2].
    /// </summary>
    List<string> _availableScenariosCountries;

    public void Setup(Event p_event, EventAction p_eventAction)
    {
        // The list must exist before RefreshDropdownsOptions runs, because the player dropdowns
        // are filled from it. It is captured once here, so the player dropdowns keep the players
        // that existed when Setup ran.
        _availableScenariosCountries = new List<string>() {
            "None"
        };
        foreach (Player player in GameData.GetInstance().listOfPlayers) {
            _availableScenariosCountries.Add(player.Country);
        }

        _event = p_event;
        _eventAction = p_eventAction;
        // _eventAction is assigned first because both refreshes read its Type and TileSeason.
        // Options are built before visibility is set, and the build also loads the current values.
        RefreshDropdownsOptions();
        RefreshPossibilities();
    }

    public EventAction GetEventAction()
    {
        return _eventAction;
    }

    /// <summary>
    /// Starts from a fixed baseline: only the first player target is visible and every optional
    /// control is hidden. The switch then turns on what the type needs and, for some types, hides
    /// the player target. A type with no case, such as REMOVE_PLAYER, keeps only the first player
    /// target.
    /// </summary>
    void RefreshPossibilities()
    {
        playerTarget1_dropdown.gameObject.SetActive(true);
        moneyAmount_inputfield.gameObject.SetActive(false);
        HQpoints_inputfield.gameObject.SetActive(false);
        targetFaction_inputfield.gameObject.SetActive(false);
        targetIdeology_inputfield.gameObject.SetActive(false);
        playerTarget2_dropdown.gameObject.SetActive(false);
        posX_inputfield.gameObject.SetActive(false);
        posY_inputfield.gameObject.SetActive(false);
        textMessage_inputfield.gameObject.SetActive(false);
        unitLevel_inputfield.gameObject.SetActive(false);
        targetCountryChange_inputfield.gameObject.SetActive(false);
        checkOriginalOwner_toggle.gameObject.SetActive(false);
        season_dropdown.gameObject.SetActive(false);
        tiles_dropdown.gameObject.SetActive(false);
        unit_button.gameObject.SetActive(false);
        allCountries_dropdown.gameObject.SetActive(false);
        playerIndex_inputfield.gameObject.SetActive(false);
        cityName_inputfield.gameObject.SetActive(false);
        unitName_inputfield.gameObject.SetActive(false);

        switch (_eventAction.Type)
        {
            case ActionTypes.SHOW_MESSAGE:
                textMessage_inputfield.gameObject.SetActive(true);
                break;
            case ActionTypes.SET_TILE_NAME:
                playerTarget1_dropdown.gameObject.SetActive(false);
                cityName_inputfield.gameObject.SetActive(true);
                posX_inputfield.gameObject.SetActive(true);
                posY_inputfield.gameObject.SetActive(true);
                break;
            case ActionTypes.SET_TILE:
                playerTarget1_dropdown.gameObject.SetActive(false);
                season_dropdown.gameObject.SetActive(true);
                tiles_dropdown.gameObject.SetActive(true);
                posX_inputfield.gameObject.SetActive(true);
                posY_inputfield.gameObject.SetActive(true);
                break;
            case ActionTypes.ADD_VP:
                posX_inputfield.gameObject.SetActive(true);
                posY_inputfield.gameObject.SetActive(true);
                break;
            case ActionTypes.REMOVE_VP:
                playerTarget1_dropdown.gameObject.SetActive(false);
                posX_inputfield.gameObject.SetActive(true);
                posY_inputfield.gameObject.SetActive(true);
                break;
            case ActionTypes.ADD_MONEY:
            case ActionTypes.SET_FIXED_INCOME:
            case ActionTypes.SET_FIXED_INCOME_PERCENT:
            case ActionTypes.SET_FIXED_INCOME_FROM_BASE_INCOME_PERCENT:
            case ActionTypes.ADD_FIXED_INCOME:
                moneyAmount_inputfield.gameObject.SetActive(true);
                // Percent types allow 3 characters, enough for "100". The others allow 5, up to
                // "99999". The limit only caps what can be typed; SetMoneyAmount still parses
                // whatever text is there.
                int limit = _eventAction.Type == ActionTypes.SET_FIXED_INCOME_PERCENT || _eventAction.Type == ActionTypes.SET_FIXED_INCOME_FROM_BASE_INCOME_PERCENT ? 3 : 5;
                moneyAmount_inputfield.characterLimit = limit;
                break;
            case ActionTypes.ADD_HQ_POINTS:
                HQpoints_inputfield.gameObject.SetActive(true);
                break;
            case ActionTypes.DESTROY_TILE:
                playerTarget1_dropdown.gameObject.SetActive(false);
                posX_inputfield.gameObject.SetActive(true);
                posY_inputfield.gameObject.SetActive(true);
                break;
            case ActionTypes.FACTION_CHANGE:
            case ActionTypes.MAKE_PEACE_FACTION:
                targetFaction_inputfield.gameObject.SetActive(true);
                break;
            case ActionTypes.MAKE_PEACE:
            case ActionTypes.MAKE_ALLIANCE:
            case ActionTypes.DECLARE_WAR:
                playerTarget2_dropdown.gameObject.SetActive(true);
                break;
            case ActionTypes.COUNTRY_CHANGE:
                targetCountryChange_inputfield.gameObject.SetActive(true);
                break;
            case ActionTypes.SPAWN_UNIT:
                unitLevel_inputfield.gameObject.SetActive(true);
                unitName_inputfield.gameObject.SetActive(true);
                posX_inputfield.gameObject.SetActive(true);
                posY_inputfield.gameObject.SetActive(true);
                unit_button.gameObject.SetActive(true);
                break;
            case ActionTypes.ADD_UNIT_RESERVE:
                unitLevel_inputfield.gameObject.SetActive(true);
                unitName_inputfield.gameObject.SetActive(true);
                unit_button.gameObject.SetActive(true);
                break;
            case ActionTypes.CHANGE_VP_OWNERSHIP:
                posX_inputfield.gameObject.SetActive(true);
                posY_inputfield.gameObject.SetActive(true);
                checkOriginalOwner_toggle.gameObject.SetActive(true);
                break;
            case ActionTypes.ADD_PLAYER:
                playerTarget1_dropdown.gameObject.SetActive(false);
                allCountries_dropdown.gameObject.SetActive(true);
                playerIndex_inputfield.gameObject.SetActive(true);
                targetFaction_inputfield.gameObject.SetActive(true);
                targetIdeology_inputfield.gameObject.SetActive(true);
                break;
        }
    }

    void RefreshDropdownsOptions()
    {
        // Every option list is replaced outright on each call. Any selection index set earlier is
        // reapplied by RefreshAllValues at the end of this method.
        actionType_dropdown.options = new List<TMP_Dropdown.OptionData>();

        System.Array actionsTypeArray = System.Enum.GetValues(typeof(ActionTypes));
        foreach (ActionTypes actionType in actionsTypeArray)
        {
            // ADD_PLAYER and REMOVE_PLAYER are left out, so they can never be picked from this
            // dropdown. ADD_PLAYER still has its own layout in RefreshPossibilities.
            if (actionType == ActionTypes.ADD_PLAYER || actionType == ActionTypes.REMOVE_PLAYER)
                continue;

            actionType_dropdown.options.Add(new TMP_Dropdown.OptionData(EventAction.TranslateEventAction(actionType)));
        }

		actionType_dropdown.RefreshShownValue();

        playerTarget1_dropdown.options = new List<TMP_Dropdown.OptionData>();

        foreach (string country in _availableScenariosCountries)
        {
            playerTarget1_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(country)));
        }

        playerTarget1_dropdown.RefreshShownValue();

        playerTarget2_dropdown.options = new List<TMP_Dropdown.OptionData>();

        foreach (string country in _availableScenariosCountries)
        {
            playerTarget2_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(country)));
        }

        playerTarget2_dropdown.RefreshShownValue();

        season_dropdown.options = new List<TMP_Dropdown.OptionData>();

        foreach (string season in MainMenu.listOfAllSeasons)
        {
            season_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(season)));
        }

        season_dropdown.RefreshShownValue();

        tiles_dropdown.options = new List<TMP_Dropdown.OptionData>();

        // Only tiles whose season equals the action's TileSeason are listed, sorted by name. When
        // TileSeason is null, a tile is listed only if its own Season is null. This filter is why
        // changing the season rebuilds the options.
        foreach (Tile tile in StaticClass.GetAllTiles().OrderBy(x => x.Name))
        {
            if (tile.Season == _eventAction.TileSeason)
                tiles_dropdown.options.Add(new TMP_Dropdown.OptionData(tile.Name));
        }

        tiles_dropdown.RefreshShownValue();

        allCountries_dropdown.options = new List<TMP_Dropdown.OptionData>();

        foreach (string country in MainMenu.listOfAllCountries)
        {
            allCountries_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(country)));
        }

        allCountries_dropdown.RefreshShownValue();

        // Runs after every rebuild, because replacing the option lists would otherwise leave stale
        // selections.
        RefreshAllValues();
    }

    void RefreshAllValues()
    {
        // The action type is found by its translated name rather than by enum position, because
        // the list skips two types.
        actionType_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByName(actionType_dropdown, EventAction.TranslateEventAction(_eventAction.Type)));

        //PlayerTarget1
        if (!string.IsNullOrEmpty(_eventAction.TargetPlayerName1) && GameData.GetInstance().FindPlayerByName(_eventAction.TargetPlayerName1, out Player player1))
        {
            // Targets are stored as player names. The player's country is looked up in
            // _availableScenariosCountries to find the option. An empty or unknown name leaves the
            // dropdown at whatever value it already had.
            playerTarget1_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByLocalizedName(player1.Country, _availableScenariosCountries));
        }

        //PlayerTarget2
        if (!string.IsNullOrEmpty(_eventAction.TargetPlayerName2) && GameData.GetInstance().FindPlayerByName(_eventAction.TargetPlayerName2, out Player player2))
        {
            playerTarget2_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByLocalizedName(player2.Country, _availableScenariosCountries));
        }

        //Season
        if (!string.IsNullOrEmpty(_eventAction.TileSeason))
        {
            // The season is located in MainMenu.listOfAllSeasons, which the season dropdown
            // mirrors one-to-one.
            season_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByLocalizedName(_eventAction.TileSeason, MainMenu.listOfAllSeasons));
        }

        //Tile
        if (!string.IsNullOrEmpty(_eventAction.TileName))
        {
            // Tile options hold raw tile names, so the stored TileName can be matched against
            // option text directly.
            tiles_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByName(tiles_dropdown, _eventAction.TileName));
        }

        //Country
        if (!string.IsNullOrEmpty(_eventAction.TargetCountryName))
        {
            allCountries_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByLocalizedName(_eventAction.TargetCountryName, MainMenu.listOfAllCountries));
        }

        // The *WithoutNotify setters update the controls without firing their change listeners, so
        // loading values does not play sounds or write back into the action.
        textMessage_inputfield.SetTextWithoutNotify(_eventAction.MessageText);
        cityName_inputfield.SetTextWithoutNotify(_eventAction.CityName);
        targetFaction_inputfield.SetTextWithoutNotify(_eventAction.TargetFactionName);
        targetIdeology_inputfield.SetTextWithoutNotify(_eventAction.TargetIdeology);
        targetCountryChange_inputfield.SetTextWithoutNotify(_eventAction.TargetCountryName);
        moneyAmount_inputfield.SetTextWithoutNotify(_eventAction.MoneyAmount.ToString());
        HQpoints_inputfield.SetTextWithoutNotify(_eventAction.HQPointsAmount.ToString());
        posX_inputfield.SetTextWithoutNotify(_eventAction.PosX.ToString());
        posY_inputfield.SetTextWithoutNotify(_eventAction.PosY.ToString());
        unitLevel_inputfield.SetTextWithoutNotify(_eventAction.UnitLevel.ToString());
        playerIndex_inputfield.SetTextWithoutNotify(_eventAction.PlayerIndex.ToString());

        //Unit name
        if (_eventAction.Unit == null)
        {
            // A chosen Unit object takes precedence. The stored UnitName is only shown when no
            // Unit is set.
            unitName_inputfield.SetTextWithoutNotify(_eventAction.UnitName);
        }
        else
        {
            unitName_inputfield.SetTextWithoutNotify(_eventAction.Unit.Name);
        }
        
        //Toggle
        checkOriginalOwner_toggle.SetIsOnWithoutNotify(_eventAction.OriginalOwnerOnly);
    }

    public void SetActionType()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        _eventAction.Type = (ActionTypes)actionType_dropdown.value;

        // SET_TILE starts on a concrete default tile and season, so the tile dropdown has a season
        // to filter by. Every other type clears both fields.
        if (_eventAction.Type == ActionTypes.SET_TILE)
        {
            _eventAction.TileName = "Airport";
            _eventAction.TileSeason = "Summer";
        }
        else
        {
            _eventAction.TileName = null;
            _eventAction.TileSeason = null;
        }

        if (_eventAction.Type == ActionTypes.SPAWN_UNIT)
        {
            // The event's Group is located in _availableScenariosCountries. Subtracting 1 skips
            // the "None" entry to reach the matching player. For example, a Group equal to the
            // second player's country sits at index 2 and yields listOfPlayers[1].Name.
            _eventAction.TargetPlayerName1 = GameData.GetInstance().listOfPlayers[StaticClass.GetIndexByLocalizedName(_event.Group, _availableScenariosCountries) - 1].Name;
            // The unit's country and name are cleared in both branches, so any change of type
            // drops a previously chosen unit name.
            _eventAction.UnitCountry = null;
            _eventAction.UnitName = null;
        }
        else
        {
            _eventAction.UnitCountry = null;
            _eventAction.UnitName = null;
        }

        // Visibility is updated first. The rebuild then refills the tile list for the season set
        // above and reloads all values.
        RefreshPossibilities();
        RefreshDropdownsOptions();

        EventPanelGO.instance.RefreshEventList();
    }

    public void SetPlayerTarget1()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Dropdown value 0 is "None" and gives -1, which clears the target. Value k picks
        // listOfPlayers[k - 1].
        int playerIndex = playerTarget1_dropdown.value - 1;

        if (playerIndex < 0)
            _eventAction.TargetPlayerName1 = null;
        else
            _eventAction.TargetPlayerName1 = GameData.GetInstance().listOfPlayers[playerIndex].Name;

        EventPanelGO.instance.RefreshEventList();
    }

    public void SetPlayerTarget2()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Same mapping as the first target: value 0 clears it and value k picks listOfPlayers[k -
        // 1].
        int playerIndex = playerTarget2_dropdown.value - 1;
        
        if (playerIndex < 0)
            _eventAction.TargetPlayerName2 = null;
        else
            _eventAction.TargetPlayerName2 = GameData.GetInstance().listOfPlayers[playerIndex].Name;

        EventPanelGO.instance.RefreshEventList();
    }

    public void SetEventSeason()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Each index stores the raw season name at the same position in listOfAllSeasons.
        if (season_dropdown.value == 0)
            _eventAction.TileSeason = MainMenu.listOfAllSeasons[0];
        else
            _eventAction.TileSeason = MainMenu.listOfAllSeasons[season_dropdown.value];

        // The season change alters which tiles pass the filter, so the tile options are rebuilt
        // and the stored tile is reselected by name.
        RefreshDropdownsOptions();
        EventPanelGO.instance.RefreshEventList();
    }

    public void SetEventTile()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // The option text is the raw tile name, as built in RefreshDropdownsOptions, so it can be
        // stored as TileName unchanged.
        _eventAction.TileName = tiles_dropdown.options[tiles_dropdown.value].text;

        RefreshDropdownsOptions();
        EventPanelGO.instance.RefreshEventList();
    }

    public void SetEventUnitCountry()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Value 0 means no country. Other values index MainMenu.listOfAllCountries directly, with
        // no offset.
        if (countriesUnit_dropdown.value == 0)
            _eventAction.UnitCountry = null;
        else
            _eventAction.UnitCountry = MainMenu.listOfAllCountries[countriesUnit_dropdown.value];

        // A unit name belongs to one country, so changing the country clears the unit and resets
        // its dropdown to the first option.
        _eventAction.UnitName = null;
        units_dropdown.SetValueWithoutNotify(0);

        RefreshDropdownsOptions();
        EventPanelGO.instance.RefreshEventList();
    }

    public void SetEventUnit()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        _eventAction.UnitName = null;

        // UnitName is set only when some unit matches both the selected option text and the
        // current UnitCountry. Otherwise it stays null from the line above.
        foreach (Unit u in StaticClass.GetAllUnits())
        {
            if (u.Name == units_dropdown.options[units_dropdown.value].text && u.Country == _eventAction.UnitCountry)
            {
                _eventAction.UnitName = u.Name;
                break;
            }
        }

        RefreshDropdownsOptions();
        EventPanelGO.instance.RefreshEventList();
    }

    public void SetCheckOriginalOwner()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Flips the stored flag instead of reading the toggle. RefreshAllValues sets the toggle
        // from this flag without notification, which keeps the two in step.
        _eventAction.OriginalOwnerOnly = !_eventAction.OriginalOwnerOnly;
    }

    public void SetTextMessage()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Unlike most handlers, the message and city name setters do not refresh the event list.
        _eventAction.MessageText = textMessage_inputfield.text;
    }

    public void SetCityName()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        _eventAction.CityName = cityName_inputfield.text;
    }

    public void SetTargetFaction()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        _eventAction.TargetFactionName = targetFaction_inputfield.text;
        EventPanelGO.instance.RefreshEventList();
    }

    public void SetTargetIdeology()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        _eventAction.TargetIdeology = targetIdeology_inputfield.text;
        EventPanelGO.instance.RefreshEventList();
    }

    public void SetTargetCountry()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        _eventAction.TargetCountryName = targetCountryChange_inputfield.text;
        EventPanelGO.instance.RefreshEventList();
    }

    public void SetMoneyAmount()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Text that does not parse as an int leaves MoneyAmount and the field's text unchanged.
        if (int.TryParse(moneyAmount_inputfield.text, out int amount))
            _eventAction.MoneyAmount = amount;
        
    }

    public void SetHQpointsAmount()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // The value must fit a short, −32768 to 32767. Input such as "40000" or "abc" fails to
        // parse and leaves HQPointsAmount unchanged.
        if (short.TryParse(HQpoints_inputfield.text, out short amount))
            _eventAction.HQPointsAmount = amount;
    }

    public void SetUnitLevel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // A level must be 1 to 5. Out-of-range input is clamped, so typing 7 shows and stores 5.
        // Text that does not parse restores the previous level.
        if (!int.TryParse(unitLevel_inputfield.text, out int level))
        {
            unitLevel_inputfield.SetTextWithoutNotify(_eventAction.UnitLevel.ToString());
        }
        else if (level < 1 || level > 5)
        {
            // Values below the range go to 1 in the same way, so typing 0 shows and stores 1.
            _eventAction.UnitLevel = (byte)Mathf.Clamp(level, 1, 5);
            unitLevel_inputfield.SetTextWithoutNotify(_eventAction.UnitLevel.ToString());
        }
        else
        {
            _eventAction.UnitLevel = byte.Parse(unitLevel_inputfield.text);
        }
    }

    public void SetEventPosXSpawnUnit()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Valid X runs from 0 to SizeX - 1. With SizeX 40, typing 40 shows the message and the
        // field and PosX become 39.
        if (!int.TryParse(posX_inputfield.text, out int x))
        {
            // Text that is not an integer, such as an empty field, puts the stored PosX back into
            // the field.
            posX_inputfield.SetTextWithoutNotify(_eventAction.PosX.ToString());
        }
        else if (x >= GameData.GetInstance().map.SizeX || x < 0)
        {
            // The message is shown before the value is clamped onto the map's edge.
            UIManager.ShowMessage(LocalizationManager.Translate("error-tile does not exist"), 2f);

            _eventAction.PosX = Mathf.Clamp(x, 0, GameData.GetInstance().map.SizeX - 1);
            posX_inputfield.SetTextWithoutNotify(_eventAction.PosX.ToString());
        }
        else
        {
            _eventAction.PosX = int.Parse(posX_inputfield.text);
        }
    }

    public void SetEventPosYSpawnUnit()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Same rule as X against map.SizeY. For example, typing -3 shows the message and stores 0.
        if (!int.TryParse(posY_inputfield.text, out int y))
        {
            posY_inputfield.SetTextWithoutNotify(_eventAction.PosY.ToString());
        }
        else if (y >= GameData.GetInstance().map.SizeY || y < 0)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-tile does not exist"), 2f);

            _eventAction.PosY = Mathf.Clamp(y, 0, GameData.GetInstance().map.SizeY - 1);
            posY_inputfield.SetTextWithoutNotify(_eventAction.PosY.ToString());
        }
        else
        {
            _eventAction.PosY = int.Parse(posY_inputfield.text);
        }
    }

    public void SetUnit()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Nothing opens unless the first target names an existing player, so a spawn or reserve
        // unit always belongs to a player.
        if (!GameData.GetInstance().FindPlayerByName(_eventAction.TargetPlayerName1, out Player player))
            return;

        // Turns.currPlayer is a shared static, so the store panel opened next works with this
        // player.
        Turns.currPlayer = player;

        // This slot is handed to the store panel.
        MapEditorGO.instance.store_Panel.GetComponent<StoreGO>().OpenPanelInEventMode(this);

        EventPanelGO.instance.RefreshEventList();
    }

    public void OnBoughtUnit()
    {
        // Reads _eventAction.Unit, so Unit must be set before this runs. The reload then shows the
        // unit's name and copied level.
        _eventAction.UnitLevel = _eventAction.Unit.Lvl;
        RefreshAllValues();
        EventPanelGO.instance.RefreshEventList();
    }

    public void SetNewPlayerCountry()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // The options mirror MainMenu.listOfAllCountries with no "None" entry, so the dropdown
        // value indexes the list directly.
        _eventAction.TargetCountryName = MainMenu.listOfAllCountries[allCountries_dropdown.value];
        EventPanelGO.instance.RefreshEventList();
    }

    public void SetPlayerIndex()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Input must parse as a byte (0 to 255) and is then clamped to 0 through
        // listOfPlayers.Count. With 4 players, typing 9 stores 4. Text such as "300" or "abc"
        // stores 0.
        if (byte.TryParse(playerIndex_inputfield.text, out byte indexValue))
            _eventAction.PlayerIndex = (byte)Mathf.Clamp(indexValue, 0, GameData.GetInstance().listOfPlayers.Count);
        else
            _eventAction.PlayerIndex = 0;

        playerIndex_inputfield.SetTextWithoutNotify(_eventAction.PlayerIndex.ToString());
        EventPanelGO.instance.RefreshEventList();
    }

    public void CloneAction_Button()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // The copy is appended to the end of the event's actions. RefreshActions then rebuilds the
        // action slots so the copy gets its own slot.
        _event.EventActions.Add(_eventAction.Clone());
        EventPanelGO.instance.RefreshEventList();
        EventPanelGO.instance.RefreshActions();
    }

    public void DeleteAction_Button()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Removes this slot's action from the event's list. RefreshActions then rebuilds the
        // slots, so this slot should not be used afterwards.
        _event.EventActions.Remove(_eventAction);
        EventPanelGO.instance.RefreshEventList();
        EventPanelGO.instance.RefreshActions();
    }
}
