/*
 * Provides an editor panel for the map's events: a sorted, grouped list of events on the left and
 * a form for the selected event. OnEnable rebuilds the country list from the players, keeps the
 * previous selection only if that event still exists, and redraws the list. Choosing an event
 * fills every control with its values using the WithoutNotify setters, so the handlers below are
 * not triggered while loading, and then rebuilds its action slots. Each handler plays a click
 * sound, reads one control into _selectedEvent, and redraws the list when sorting, headers or
 * readiness may change. The handlers expect _selectedEvent to be non-null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Exposes itself through the static instance field, so other objects can reach the open panel
/// without holding a reference to it.
/// </summary>
public class EventPanelGO : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened panel and stays null until
    /// then.
    /// </summary>
    public static EventPanelGO instance;

    [Header("Setup")]
    [SerializeField]
    private Transform _eventList_parent;
    [SerializeField]
    private Transform _actionList_parent;
    [SerializeField]
    private EventListSlotGO _eventListSlot_prefab;
    [SerializeField]
    private EventActionSlotGO _eventActionSlot_prefab;
    [SerializeField]
    private GameObject _separator_prefab;
    [SerializeField]
    private GameObject _selectedEventStats;
    [SerializeField]
    private GameObject _notBeforeDateBox;
    [SerializeField]
    private GameObject _notBeforeTurnBox;

    [Header("InputFields")]
    [SerializeField]
    private TMP_InputField turn_inputfield;
    [SerializeField]
    private TMP_InputField day_inputfield;
    [SerializeField]
    private TMP_InputField month_inputfield;
    [SerializeField]
    private TMP_InputField year_inputfield;
    [SerializeField]
    private TMP_InputField posX_inputfield;
    [SerializeField]
    private TMP_InputField posY_inputfield;
    [SerializeField]
    private TMP_InputField chance_inputfield;
    [SerializeField]
    private TMP_InputField executions_inputfield;
    [SerializeField]
    private TMP_InputField unitID_inputfield;
    [SerializeField]
    private TMP_InputField _notBeforeTurn_inputfield;
    [SerializeField]
    private TMP_InputField _notBeforeDateYear_inputfield;
    [SerializeField]
    private TMP_InputField _notBeforeDateMonth_inputfield;
    [SerializeField]
    private TMP_InputField _notBeforeDateDay_inputfield;

    [Header("Toggles")]
    [SerializeField]
    private Toggle historicalFocus_toggle;
    [SerializeField]
    private Toggle forceHumanApplyEvent_toggle;
    [SerializeField]
    private Toggle AIonlyEvent_toggle;
    [SerializeField]
    private Toggle humanOnlyEvent_toggle;

    [Header("Dropdowns")]
    [SerializeField]
    private TMP_Dropdown group_dropdown;
    [SerializeField]
    private TMP_Dropdown masterPlayer_dropdown;
    [SerializeField]
    private TMP_Dropdown checkType_dropdown;
    [SerializeField]
    private TMP_Dropdown VPsToBeLost_dropdown;
    [SerializeField]
    private TMP_Dropdown player1check_dropdown;
    [SerializeField]
    private TMP_Dropdown player2check_dropdown;

    [Header("Buttons")]
    [SerializeField]
    private Button addVPLoss_button;
    [SerializeField]
    private Button removeVPLoss_button;

    [Header("InputFields")]
    [SerializeField]
    private TMP_InputField eventName_inputfield;

    /// <summary>
    /// The event being edited, or null when none is selected. Update shows or hides the stats block
    /// from this field alone, and most handlers read or write it directly.
    /// </summary>
    private Event _selectedEvent;

    // Ottiene la lista delle fazioni disponibili
    // sulla quale applicare lo scenario
    private List<string> _availableScenariosCountries;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        // Index 0 is always "None", followed by each distinct player country in listOfPlayers
        // order. For example, players with countries A, B, A give ["None", "A", "B"]. The group
        // and master-player dropdowns are filled from this list, so a dropdown index maps straight
        // back into it.
        _availableScenariosCountries = new List<string>
        {
            "None"
        };

        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (!_availableScenariosCountries.Contains(player.Country))
            {
                _availableScenariosCountries.Add(player.Country);
            }
        }


        // Reselects the event only if it is still in map.Events. After a delete, or when the panel
        // is reopened after Close, the selection is dropped instead of showing stale data.
        if (GameData.GetInstance().map.Events.Contains(_selectedEvent))
        {
            SelectEvent(_selectedEvent);
        }
        else
        {
            _selectedEvent = null;
        }

        // Redrawn after the selection step so the list matches the current contents of map.Events.
        RefreshEventList();
    }

    /// <summary>
    /// Runs every frame, so the stats block follows _selectedEvent whichever code path sets or
    /// clears it.
    /// </summary>
    private void Update()
    {
        if (_selectedEvent != null)
        {
            _selectedEventStats.SetActive(true);
        }
        else
        {
            _selectedEventStats.SetActive(false);
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// Clears the selection before hiding the panel, so the next OnEnable starts with nothing
    /// selected.
    /// </summary>
    public void Close()
    {
        _selectedEvent = null;
        _selectedEventStats.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Infos are filled first and actions second. RefreshActions reads _selectedEvent.EventActions,
    /// so the argument must be non-null.
    /// </summary>
    public void SelectEvent(Event p_event)
    {
        _selectedEvent = p_event;
        RefreshSelectedEventInfos();
        RefreshActions();
    }

    public void RefreshEventList()
    {
        // GetComponentsInChildren includes the parent itself and inactive children, so the parent
        // is skipped. Destroy is deferred by Unity to the end of the frame, so the old rows are
        // still present while the new ones are created.
        Transform[] tempOldEvents = _eventList_parent.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < tempOldEvents.Length; i++)
        {
            if (tempOldEvents[i] != _eventList_parent)
            {
                Destroy(tempOldEvents[i].gameObject);
            }
        }

        // Sorting is stored back into map.Events, so the order persists in the map data.
        // OrderByDescending on !ready puts not-ready events (true) first. Group == "None" sorts
        // false before true, so named groups come before "None". Groups are then ordered
        // alphabetically and names alphabetically within each group. For example, (ready, B), (not
        // ready, A) and (ready, None) end up ordered as A, B, None.
        GameData.GetInstance().map.Events = GameData.GetInstance().map.Events.OrderByDescending(x => !x.IsEventReady(false)).ThenBy(x => x.Group == "None").ThenBy(x => x.Group).ThenBy(x => x.Name).ToList();

        // Stampa oggetti
        string oldGroupSeparatorName = null;
        // Records which headers are already drawn, so each header appears once. All not-ready
        // events share the single "Event not ready" key.
        HashSet<string> groupSeparators = new HashSet<string>();
        foreach (Event evnt in GameData.GetInstance().map.Events)
        {
            GameObject separator;

            // Evento non pronto
            if (!evnt.IsEventReady(false))
            {
                // Because not-ready events were sorted first, their single header lands at the top
                // of the list.
                if (!groupSeparators.Contains("Event not ready"))
                {
                    groupSeparators.Add("Event not ready");
                    separator = Instantiate(_separator_prefab, _eventList_parent);
                    separator.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.Translate("txt-events need set up");
                }
            }
            // Evento pronto
            else if (oldGroupSeparatorName != evnt.Group && !groupSeparators.Contains(evnt.Group))
            {
                separator = Instantiate(_separator_prefab, _eventList_parent);
                separator.GetComponentInChildren<TextMeshProUGUI>().text = StaticClass.GetLocalizedCountry(evnt.Group);
                groupSeparators.Add(evnt.Group);
            }
            
            // One row is added per event. The listeners capture evnt, which is a fresh variable on
            // each foreach iteration, so every row's select, delete and clone buttons act on that
            // row's own event.
            EventListSlotGO newEvent = Instantiate(_eventListSlot_prefab, _eventList_parent);
            newEvent.eventName_text.text = evnt.Name;
            newEvent.select_button.onClick.AddListener(delegate { SelectEvent(evnt); });
            newEvent.delete_button.onClick.AddListener(delegate { DeleteEvent_Button(evnt); });
            newEvent.clone_button.onClick.AddListener(delegate { CloneEvent_Button(evnt); });
            // The warning icon uses IsEventReady(true), which is a separate call from the
            // IsEventReady(false) used for sorting and headers.
            if (!evnt.IsEventReady(true))
            {
                newEvent.warning_image.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Only objects carrying an EventActionSlotGO are destroyed, including inactive ones. One new
    /// slot is then made per action, and each slot gets the owning event along with its action.
    /// </summary>
    public void RefreshActions()
    {
        EventActionSlotGO[] oldEventActions = _actionList_parent.GetComponentsInChildren<EventActionSlotGO>(true);
        foreach (EventActionSlotGO oldEventAction in oldEventActions)
        {
            Destroy(oldEventAction.gameObject);
        }

        foreach (EventAction eventAction in _selectedEvent.EventActions)
        {
            EventActionSlotGO newEventAction = Instantiate(_eventActionSlot_prefab, _actionList_parent);
            newEventAction.Setup(_selectedEvent, eventAction);
        }
    }

    /// <summary>
    /// Rebuilds every dropdown's options on each call, so changes to players or check types appear
    /// the next time an event is selected or its check type changes.
    /// </summary>
    private void RefreshSelectedEventInfos()
    {
        if (_selectedEvent == null)
        {
            return;
        }

        eventName_inputfield.SetTextWithoutNotify(_selectedEvent.Name);
        chance_inputfield.SetTextWithoutNotify(_selectedEvent.Chance.ToString());
        executions_inputfield.SetTextWithoutNotify(_selectedEvent.MaxExecutions.ToString());
        unitID_inputfield.SetTextWithoutNotify(_selectedEvent.CheckUnitID.ToString());
        historicalFocus_toggle.SetIsOnWithoutNotify(_selectedEvent.HistoricalFocusOnly);
        forceHumanApplyEvent_toggle.SetIsOnWithoutNotify(_selectedEvent.ForceHumanApplyEvent);
        AIonlyEvent_toggle.SetIsOnWithoutNotify(_selectedEvent.AIonly);
        humanOnlyEvent_toggle.SetIsOnWithoutNotify(_selectedEvent.HumansOnly);

        checkType_dropdown.options = new List<TMP_Dropdown.OptionData>();
        // Options follow Enum.GetValues order. SetEventCheckType casts the chosen index straight
        // back to CheckTypes, which only matches when the enum values run 0, 1, 2… in declaration
        // order.
        foreach (CheckTypes type in System.Enum.GetValues(typeof(CheckTypes)))
        {
            checkType_dropdown.options.Add(new TMP_Dropdown.OptionData(Event.TranslateEventCheck(type)));
        }
        // The current check type is located by its translated text rather than by enum value.
        checkType_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByName(checkType_dropdown, Event.TranslateEventCheck(_selectedEvent.CheckType)));
        checkType_dropdown.RefreshShownValue();

        group_dropdown.options = new List<TMP_Dropdown.OptionData>();
        foreach (string country in _availableScenariosCountries)
        {
            group_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(country)));
        }
        // Options come from _availableScenariosCountries, so the index found here refers to that
        // same list, which SetEventGroup indexes into.
        group_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByLocalizedName(_selectedEvent.Group, _availableScenariosCountries));
        group_dropdown.RefreshShownValue();

        masterPlayer_dropdown.options = new List<TMP_Dropdown.OptionData>();
        foreach (string country in _availableScenariosCountries)
        {
            masterPlayer_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(country)));
        }
        masterPlayer_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByLocalizedName(_selectedEvent.MasterPlayer, _availableScenariosCountries));
        masterPlayer_dropdown.RefreshShownValue();

        // Options here are a placeholder plus one entry per player, with no deduplication, so
        // player i of listOfPlayers sits at index i + 1.
        player1check_dropdown.options = new List<TMP_Dropdown.OptionData>
        {
            new TMP_Dropdown.OptionData(LocalizationManager.Translate("txt-no player selected"))
        };
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            player1check_dropdown.options.Add(new TMP_Dropdown.OptionData(player.Country));
        }
        Player p;
        // The options display each player's Country, but the stored check value is the player's
        // Name, which is matched through FindPlayerByName. A name that is not found shows the
        // placeholder at index 0.
        if (GameData.GetInstance().FindPlayerByName(_selectedEvent.Player1Check, out p))
        {
            player1check_dropdown.SetValueWithoutNotify(GameData.GetInstance().listOfPlayers.IndexOf(p) + 1);
        }
        else
        {
            player1check_dropdown.SetValueWithoutNotify(0);
        }
        player1check_dropdown.RefreshShownValue();

        player2check_dropdown.options = new List<TMP_Dropdown.OptionData>
        {
            new TMP_Dropdown.OptionData(LocalizationManager.Translate("txt-no player selected"))
        };
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            player2check_dropdown.options.Add(new TMP_Dropdown.OptionData(player.Country));
        }
        if (GameData.GetInstance().FindPlayerByName(_selectedEvent.Player2Check, out p))
        {
            player2check_dropdown.SetValueWithoutNotify(GameData.GetInstance().listOfPlayers.IndexOf(p) + 1);
        }
        else
        {
            player2check_dropdown.SetValueWithoutNotify(0);
        }
        player2check_dropdown.RefreshShownValue();

        // Rebuilt before the branch below for every check type, even types that keep the VP
        // dropdown hidden.
        RefreshVPsToBeLostDropdown();

        // Every type-specific control is hidden first, and the branch below shows only the ones
        // for the current check type. A type that matches no branch shows none of them.
        turn_inputfield.gameObject.SetActive(false);
        unitID_inputfield.gameObject.SetActive(false);
        VPsToBeLost_dropdown.gameObject.SetActive(false);
        year_inputfield.gameObject.SetActive(false);
        month_inputfield.gameObject.SetActive(false);
        day_inputfield.gameObject.SetActive(false);
        posX_inputfield.gameObject.SetActive(false);
        posY_inputfield.gameObject.SetActive(false);
        addVPLoss_button.gameObject.SetActive(false);
        removeVPLoss_button.gameObject.SetActive(false);
        player1check_dropdown.gameObject.SetActive(false);
        player2check_dropdown.gameObject.SetActive(false);
        // The not-before-date box is hidden here and no branch below shows it again.
        _notBeforeDateBox.SetActive(false);
        _notBeforeTurnBox.SetActive(false);

        // Splits CheckDate into three separate fields. The matching handlers each rebuild the date
        // from one field plus the two stored parts.
        if (_selectedEvent.CheckType == CheckTypes.DATE)
        {
            year_inputfield.SetTextWithoutNotify(_selectedEvent.CheckDate.Year.ToString());
            month_inputfield.SetTextWithoutNotify(_selectedEvent.CheckDate.Month.ToString());
            day_inputfield.SetTextWithoutNotify(_selectedEvent.CheckDate.Day.ToString());

            year_inputfield.gameObject.SetActive(true);
            month_inputfield.gameObject.SetActive(true);
            day_inputfield.gameObject.SetActive(true);
        }
        else if (_selectedEvent.CheckType == CheckTypes.TURN_COUNT)
        {
            turn_inputfield.SetTextWithoutNotify(_selectedEvent.CheckTurnCount.ToString());

            turn_inputfield.gameObject.SetActive(true);
        }
        else if (_selectedEvent.CheckType == CheckTypes.VP_LOSS)
        {
            posX_inputfield.SetTextWithoutNotify(_selectedEvent.CheckTileCoordinateX.ToString());
            posY_inputfield.SetTextWithoutNotify(_selectedEvent.CheckTileCoordinateY.ToString());

            posX_inputfield.gameObject.SetActive(true);
            posY_inputfield.gameObject.SetActive(true);
            _notBeforeTurnBox.SetActive(true);
            _notBeforeTurn_inputfield.SetTextWithoutNotify(_selectedEvent.DontCheckBeforeTurnCount.ToString());
        }
        else if (_selectedEvent.CheckType == CheckTypes.VPS_LOSSES || _selectedEvent.CheckType == CheckTypes.VPS_LOSSES_ONE_OF)
        {
            VPsToBeLost_dropdown.gameObject.SetActive(true);
            posX_inputfield.gameObject.SetActive(true);
            posY_inputfield.gameObject.SetActive(true);
            addVPLoss_button.gameObject.SetActive(true);
            removeVPLoss_button.gameObject.SetActive(true);

            if (_selectedEvent.VPsToBeLost.Count > 0)
            {
                posX_inputfield.SetTextWithoutNotify(_selectedEvent.VPsToBeLost[0].posX.ToString());
                posY_inputfield.SetTextWithoutNotify(_selectedEvent.VPsToBeLost[0].posY.ToString());
            }
            else
            {
                posX_inputfield.SetTextWithoutNotify(null);
                posY_inputfield.SetTextWithoutNotify(null);
            }
            _notBeforeTurnBox.SetActive(true);
            _notBeforeTurn_inputfield.SetTextWithoutNotify(_selectedEvent.DontCheckBeforeTurnCount.ToString());
        }
        else if (_selectedEvent.CheckType == CheckTypes.WAR_DECLARATION || _selectedEvent.CheckType == CheckTypes.ALLIANCE_MADE)
        {
            player1check_dropdown.gameObject.SetActive(true);
            player2check_dropdown.gameObject.SetActive(true);
            _notBeforeTurnBox.SetActive(true);
            _notBeforeTurn_inputfield.SetTextWithoutNotify(_selectedEvent.DontCheckBeforeTurnCount.ToString());
        }
        else if(_selectedEvent.CheckType == CheckTypes.UNIT_DESTROYED)
        {
            unitID_inputfield.gameObject.SetActive(true);
            _notBeforeTurnBox.SetActive(true);
            _notBeforeTurn_inputfield.SetTextWithoutNotify(_selectedEvent.DontCheckBeforeTurnCount.ToString());
        }
    }
    /// <summary>
    /// When the list is empty, a single placeholder option is shown. Otherwise option i describes
    /// VPsToBeLost[i] as "x : y, name", using the tile's CityName when it is non-empty and its
    /// localized display name otherwise. For example, tile (3,5) with no city name becomes "3 : 5,
    /// " plus the display name. RemoveEventVPLosses relies on this one-to-one index order.
    /// </summary>
    private void RefreshVPsToBeLostDropdown()
    {
        VPsToBeLost_dropdown.options = new List<TMP_Dropdown.OptionData>();
        if (_selectedEvent.VPsToBeLost.Count == 0)
        {
            VPsToBeLost_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("drpdwn-no vps added")));
        }
        else
        {
            foreach (Coordinates coordinates in _selectedEvent.VPsToBeLost)
            {
                string text = coordinates.posX + " : " + coordinates.posY;
                if (!string.IsNullOrEmpty(GameData.GetInstance().map.TilesTable[coordinates.posX, coordinates.posY].CityName))
                {
                    text += ", " + GameData.GetInstance().map.TilesTable[coordinates.posX, coordinates.posY].CityName;
                }
                else
                {
                    text += ", " + GameData.GetInstance().map.TilesTable[coordinates.posX, coordinates.posY].GetLocalizedDisplayName();
                }
                VPsToBeLost_dropdown.options.Add(new TMP_Dropdown.OptionData(text));
            }
        }
        VPsToBeLost_dropdown.SetValueWithoutNotify(0);
        VPsToBeLost_dropdown.RefreshShownValue();
    }

    /// <summary>
    /// The new event gets a fresh ID from the map. The selection is cleared, so the form hides
    /// until a row is picked.
    /// </summary>
    public void AddEvent_Button()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.Events.Add(new Event(GameData.GetInstance().map.GetNewEventID()));
        _selectedEvent = null;
        RefreshEventList();
    }
    /// <summary>
    /// When the event's group names a country that some player holds, the new action defaults its
    /// first target player and unit country to that player. The list is redrawn because adding an
    /// action may change readiness.
    /// </summary>
    public void AddAction_Button()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        EventAction eventAction = new EventAction();
        Player player;
        if (!string.IsNullOrEmpty(_selectedEvent.Group) && _selectedEvent.Group != "None" && GameData.GetInstance().FindPlayerByCountry(_selectedEvent.Group, out player))
        {
            eventAction.TargetPlayerName1 = player.Name;
            eventAction.UnitCountry = player.Country;
        }
        _selectedEvent.EventActions.Add(eventAction);
        RefreshEventList();
        RefreshActions();
    }
    /// <summary>
    /// Adds a clone of the selected event and leaves the selection on the original.
    /// </summary>
    public void CloneEvent()
    {
        CloneEvent_Button(_selectedEvent);
    }
    public void DeleteEvent()
    {
        DeleteEvent_Button(_selectedEvent);
        _selectedEvent = null;
    }
    /// <summary>
    /// The clone is appended, and RefreshEventList then re-sorts it into place.
    /// </summary>
    public void CloneEvent_Button(Event p_event)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.Events.Add(p_event.Clone());
        RefreshEventList();
    }
    public void DeleteEvent_Button(Event p_event)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Removal goes through the map by ID rather than by object reference.
        GameData.GetInstance().map.RemoveEvent(p_event.ID);
        _selectedEvent = null;
        RefreshEventList();
    }

    /// <summary>
    /// Flips the stored flag instead of reading the toggle. This stays in sync because
    /// RefreshSelectedEventInfos sets the toggle from the same flag.
    /// </summary>
    public void SetEventHistoricalFocusOnly()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedEvent.HistoricalFocusOnly = !_selectedEvent.HistoricalFocusOnly;
    }
    public void SetForceHumanApplyEvent()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedEvent.ForceHumanApplyEvent = !_selectedEvent.ForceHumanApplyEvent;
    }
    /// <summary>
    /// AIonly and HumansOnly are kept mutually exclusive. Turning this one on clears the other flag
    /// and its toggle silently, while turning it off leaves the other unchanged.
    /// </summary>
    public void SetAIOnlyEvent()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedEvent.AIonly = !_selectedEvent.AIonly;
        if (_selectedEvent.AIonly)
        {
            _selectedEvent.HumansOnly = false;
            humanOnlyEvent_toggle.SetIsOnWithoutNotify(false);
        }
    }
    /// <summary>
    /// Mirrors SetAIOnlyEvent with the roles of the two flags swapped.
    /// </summary>
    public void SetHumanOnlyEvent()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedEvent.HumansOnly = !_selectedEvent.HumansOnly;
        if (_selectedEvent.HumansOnly)
        {
            _selectedEvent.AIonly = false;
            AIonlyEvent_toggle.SetIsOnWithoutNotify(false);
        }
    }
    /// <summary>
    /// The list is redrawn because events are sorted and displayed by name.
    /// </summary>
    public void SetEventName()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedEvent.Name = eventName_inputfield.text;
        RefreshEventList();
    }
    /// <summary>
    /// After the type changes, the form is redrawn to show that type's controls, and the list is
    /// redrawn because readiness may change.
    /// </summary>
    public void SetEventCheckType()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedEvent.SetCheckType((CheckTypes)checkType_dropdown.value);
        RefreshSelectedEventInfos();
        RefreshEventList();
    }
    /// <summary>
    /// The dropdown index maps into _availableScenariosCountries, where index 0 is "None". The list
    /// is redrawn because headers and order depend on the group.
    /// </summary>
    public void SetEventGroup()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (group_dropdown.value == 0)
        {
            _selectedEvent.Group = "None";
        }
        else
        {
            _selectedEvent.Group = _availableScenariosCountries[group_dropdown.value];
        }
        RefreshEventList();
    }
    /// <summary>
    /// Uses the same index mapping as SetEventGroup.
    /// </summary>
    public void SetEventMasterPlayer()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (masterPlayer_dropdown.value == 0)
        {
            _selectedEvent.MasterPlayer = "None";
        }
        else
        {
            _selectedEvent.MasterPlayer = _availableScenariosCountries[masterPlayer_dropdown.value];
        }
        RefreshEventList();
    }
    public void SetEventPlayer1ActionCheck()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // The dropdown index is looked up in listOfPlayers, after the placeholder at index 0.
        // If no player is chosen, Player1Check keeps its previous value.
        if (player1check_dropdown.value < 1)
        {
            return;
        }
        Player p = GameData.GetInstance().listOfPlayers.ElementAt(player1check_dropdown.value - 1);

        _selectedEvent.Player1Check = p.Name;
    }
    /// <summary>
    /// Mirrors SetEventPlayer1ActionCheck, writing Player2Check instead.
    /// </summary>
    public void SetEventPlayer2ActionCheck()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (player2check_dropdown.value < 1)
        {
            return;
        }
        Player p = GameData.GetInstance().listOfPlayers.ElementAt(player2check_dropdown.value - 1);

        _selectedEvent.Player2Check = p.Name;
    }
    /// <summary>
    /// int.Parse throws on empty or non-numeric text. Values below 1 reset the field to 1 and
    /// return without storing, so typing "0" shows 1 while MaxExecutions keeps its old value.
    /// </summary>
    public void SetEventMaxExecutions()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (int.Parse(executions_inputfield.text) < 1)
        {
            executions_inputfield.SetTextWithoutNotify(1.ToString());
            return;
        }

        _selectedEvent.MaxExecutions = int.Parse(executions_inputfield.text);

    }
    /// <summary>
    /// Text that does not parse stores 0 instead of keeping the previous ID.
    /// </summary>
    public void SetEventCheckUnitID()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (int.TryParse(unitID_inputfield.text, out int result))
        {
            _selectedEvent.CheckUnitID = result;
        }
        else
        {
            _selectedEvent.CheckUnitID = 0;
        }
    }
    /// <summary>
    /// Clamps to 0..100 by rewriting the field and parsing it again. "150" becomes "100" and "-5"
    /// becomes "0", and the clamped number is then stored. Non-numeric text makes int.Parse throw.
    /// </summary>
    public void SetEventChance()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (int.Parse(chance_inputfield.text) > 100)
        {
            chance_inputfield.SetTextWithoutNotify(100.ToString());
        }

        if (int.Parse(chance_inputfield.text) < 0)
        {
            chance_inputfield.SetTextWithoutNotify(0.ToString());
        }
        _selectedEvent.Chance = int.Parse(chance_inputfield.text);;
    }
    /// <summary>
    /// X must lie in [0, SizeX) and Y in [0, SizeY). Out-of-range input shows an error, clamps the
    /// field and returns without adding anything, so the user has to press again. For example, with
    /// SizeX 20, entering "25" turns into "19". A coordinate pair already in the list is rejected
    /// as well.
    /// </summary>
    public void AddEventVPLosses()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (int.Parse(posX_inputfield.text) >= GameData.GetInstance().map.SizeX || int.Parse(posX_inputfield.text) < 0)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-tile does not exist"), 2f);
            posX_inputfield.SetTextWithoutNotify(Mathf.Clamp(int.Parse(posX_inputfield.text), 0, GameData.GetInstance().map.SizeX - 1).ToString());
            return;
        }
        if (int.Parse(posY_inputfield.text) >= GameData.GetInstance().map.SizeY || int.Parse(posY_inputfield.text) < 0)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-tile does not exist"), 2f);
            posY_inputfield.SetTextWithoutNotify(Mathf.Clamp(int.Parse(posY_inputfield.text), 0, GameData.GetInstance().map.SizeY - 1).ToString());
            return;
        }

        // Both values have passed the range check against the map size, so short.Parse receives
        // values from 0 to size minus 1.
        Coordinates coordinates = new Coordinates(short.Parse(posX_inputfield.text), short.Parse(posY_inputfield.text));
        foreach (Coordinates alreadyAdded in _selectedEvent.VPsToBeLost)
        {
            if (alreadyAdded.posX == coordinates.posX && alreadyAdded.posY == coordinates.posY)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-tile already added"), 2f);
                return;
            }
        }
        _selectedEvent.VPsToBeLost.Add(coordinates);
        RefreshVPsToBeLostDropdown();
        VPsToBeLost_dropdown.SetValueWithoutNotify(_selectedEvent.VPsToBeLost.Count);
        VPsToBeLost_dropdown.RefreshShownValue();
    }
    /// <summary>
    /// The entry removed is the one at the dropdown's selected index, which equals its list index.
    /// The empty-list check comes first because index 0 is then only the placeholder.
    /// </summary>
    public void RemoveEventVPLosses()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (_selectedEvent.VPsToBeLost.Count == 0)
        {
            return;
        }
        _selectedEvent.VPsToBeLost.RemoveAt(VPsToBeLost_dropdown.value);
        RefreshVPsToBeLostDropdown();
    }
    /// <summary>
    /// A negative entry resets the field to 0 without storing anything. Values outside the short
    /// range make short.Parse throw.
    /// </summary>
    public void SetEventCheckTurn()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (int.Parse(turn_inputfield.text) < 0)
        {
            turn_inputfield.SetTextWithoutNotify(0.ToString());
            return;
        }
        _selectedEvent.CheckTurnCount = short.Parse(turn_inputfield.text);
    }
    /// <summary>
    /// The date is rebuilt with the typed year and the stored month and day. Any failure, whether
    /// from unparsable text or a year outside DateTime's range, falls back to year 1939 with the
    /// same month and day.
    /// </summary>
    public void SetEventCheckYear()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        System.DateTime date = _selectedEvent.CheckDate;

        try
        {
            _selectedEvent.CheckDate = new System.DateTime(int.Parse(year_inputfield.text), date.Month, date.Day);
        }
        catch
        {
            _selectedEvent.CheckDate = new System.DateTime(1939, date.Month, date.Day);
        }
    }
    /// <summary>
    /// A month that cannot form a valid date with the stored day falls back to January. For
    /// example, a stored day of 31 with "4" typed gives 31 January, so the order in which fields
    /// are edited matters.
    /// </summary>
    public void SetEventCheckMonth()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        System.DateTime date = _selectedEvent.CheckDate;

        try
        {
            _selectedEvent.CheckDate = new System.DateTime(date.Year, int.Parse(month_inputfield.text), date.Day);
        }
        catch
        {
            _selectedEvent.CheckDate = new System.DateTime(date.Year, 1, date.Day);
        }
    }
    /// <summary>
    /// A day that is invalid for the stored month falls back to 1. For example, "31" in a 30-day
    /// month gives day 1.
    /// </summary>
    public void SetEventCheckDay()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        System.DateTime date = _selectedEvent.CheckDate;

        try
        {
            _selectedEvent.CheckDate = new System.DateTime(date.Year, date.Month, int.Parse(day_inputfield.text));
        }
        catch
        {
            _selectedEvent.CheckDate = new System.DateTime(date.Year, date.Month, 1);
        }
    }
    /// <summary>
    /// Applies the same range check and clamping as AddEventVPLosses, but stores the value in the
    /// single-tile CheckTileCoordinateX.
    /// </summary>
    public void SetEventCheckPosXSpawnUnitVPLoss()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (int.Parse(posX_inputfield.text) >= GameData.GetInstance().map.SizeX || int.Parse(posX_inputfield.text) < 0)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-tile does not exist"), 2f);
            posX_inputfield.SetTextWithoutNotify(Mathf.Clamp(int.Parse(posX_inputfield.text), 0, GameData.GetInstance().map.SizeX - 1).ToString());
            return;
        }
        _selectedEvent.CheckTileCoordinateX = short.Parse(posX_inputfield.text);
    }
    /// <summary>
    /// Y counterpart of the handler above, checked against SizeY.
    /// </summary>
    public void SetEventCheckPosYSpawnUnitVPLoss()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (int.Parse(posY_inputfield.text) >= GameData.GetInstance().map.SizeY || int.Parse(posY_inputfield.text) < 0)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-tile does not exist"), 2f);
            posY_inputfield.SetTextWithoutNotify(Mathf.Clamp(int.Parse(posY_inputfield.text), 0, GameData.GetInstance().map.SizeY - 1).ToString());
            return;
        }
        _selectedEvent.CheckTileCoordinateY = short.Parse(posY_inputfield.text);
    }

    /// <summary>
    /// Follows the same one-component rebuild as the check-date handlers, but falls back to year 1
    /// on failure.
    /// </summary>
    public void SetEventNotBeforeDateYear()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        System.DateTime date = _selectedEvent.DontCheckBeforeDate;

        try
        {
            _selectedEvent.DontCheckBeforeDate = new System.DateTime(int.Parse(_notBeforeDateYear_inputfield.text), date.Month, date.Day);
        }
        catch
        {
            _selectedEvent.DontCheckBeforeDate = new System.DateTime(1, date.Month, date.Day);
        }
    }
    /// <summary>
    /// A month that cannot form a valid date with the stored day falls back to 1, as in
    /// SetEventCheckMonth.
    /// </summary>
    public void SetEventNotBeforeDateMonth()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        System.DateTime date = _selectedEvent.DontCheckBeforeDate;

        try
        {
            _selectedEvent.DontCheckBeforeDate = new System.DateTime(date.Year, int.Parse(_notBeforeDateMonth_inputfield.text), date.Day);
        }
        catch
        {
            _selectedEvent.DontCheckBeforeDate = new System.DateTime(date.Year, 1, date.Day);
        }
    }
    /// <summary>
    /// A day that is invalid for the stored month falls back to 1.
    /// </summary>
    public void SetEventNotBeforeDateDay()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        System.DateTime date = _selectedEvent.DontCheckBeforeDate;

        try
        {
            _selectedEvent.DontCheckBeforeDate = new System.DateTime(date.Year, date.Month, int.Parse(_notBeforeDateDay_inputfield.text));
        }
        catch
        {
            _selectedEvent.DontCheckBeforeDate = new System.DateTime(date.Year, date.Month, 1);
        }
    }
    /// <summary>
    /// Follows the same rules as SetEventCheckTurn: negative input resets the field without
    /// storing, and values beyond the short range throw.
    /// </summary>
    public void SetEventNotBeforeTurn()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (int.Parse(_notBeforeTurn_inputfield.text) < 0)
        {
            _notBeforeTurn_inputfield.SetTextWithoutNotify(0.ToString());
            return;
        }
        _selectedEvent.DontCheckBeforeTurnCount = short.Parse(_notBeforeTurn_inputfield.text);
    }
}
