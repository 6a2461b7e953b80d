/*
 * Runs the game's on-screen interface as a scene-wide singleton, with static fields that other
 * classes read. Awake publishes the component through the static instance and resets two flags.
 * Start then uses that instance to set up the top bar for manpower or core-unit mode and for
 * campaign or standalone maps, flag unread chat in online games, and fill the scenario name,
 * description and start button. The previous-turn summary panel is opened and closed by
 * ShowPreviousTurnSummary, which rebuilds one slot per player each time it opens.
 * SortEndTurnSummary reorders those slots by a named column, and the sort direction flips on every
 * call.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using TMPro;
using System.Linq;
using Newtonsoft.Json;
using static System.Math;
using UnityEngine.SceneManagement;

public partial class UIManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. Start and GetWeatherSprite read panels and sprites through it, so callers
    /// must run after this component's Awake.
    /// </summary>
    public static UIManager instance;
    public static bool isNATO = false;
    public static bool showAirUnit = false;
    public static bool isUIOpen;
    public static string nextMapChoice;
    public static float LeftClickTime = 0f;
    public static EndGameResults matchResult;

    [Header("Panels")]
    public Transform UI_parent;
    public Transform BOTTOM_parent;
    public GameObject diplomacy_panel;
    public GameObject store_Panel;
    public GameObject inGameMenu_Panel;
    public GameObject end_Panel;
    public GameObject saveLoad_Panel;
    public GameObject potentialDamagePanel;
    public GameObject techTree_panel;
    public GameObject reservePanel;
    public GameObject coreUnitsPanel;
    public GameObject OOB_panel;
    public GameObject Policies_panel;
    public GameObject entireUI;

    [Header("Previous turn summary")]
    public GameObject previousTurnSummary_panel;
    public Transform previousTurnSummary_parent;

    [Header("Multiplayer")]
    public GameObject chat_panel;
    public GameObject chat_Notification;
    public GameObject message_prefab;
    public Transform chat_parent;
    public TMP_InputField chat_inputfield;

    [Header("Buildings")]
    public GameObject buildingIconPrefab;

    [Header("Start scenario panel")]
    public TextMeshProUGUI startResumeButton_text;
    public TextMeshProUGUI scenarioName_text;
    public TMP_InputField scenarioDescription_inputField;

    [Header("Stats")]
    public UnitStatsPanelUI stats_Panel;
    public GameObject heroStats_Panel;
    public TMP_InputField unitName_InputField;

    [Header("UI Top")]
    [SerializeField] private TextMeshProUGUI coreUnit_Text;
    [SerializeField] private TextMeshProUGUI coreUnit2_Text;
    public TextMeshProUGUI playerMoneyAmount_Text;
    public TextMeshProUGUI playerIncomePerTurn_text;
    public TextMeshProUGUI numberOfVP_Text;
    public TextMeshProUGUI manpower_Text;
    [SerializeField] private GameObject CoreUnitsBox_parent;
    public GameObject manpower_parent;
    public GameObject research_Notification;
    public GameObject manpower_tooltip;
    public GameObject money_tooltip;
    /// <summary>
    /// Created only in Start, so it is null until Start has run.
    /// </summary>
    private List<GameObject> VPindicators;

    [Header("Objectives panel")]
    public GameObject objectives_Panel;
    public TextMeshProUGUI objectiveScenarioName_Text;
    public TextMeshProUGUI objectiveScenarioDescription_Text;

    [Header("Tile info")]
    public Image tileInfoOwnerCountry_Image;
    public Image tileInfoRepresentation_Image;
    public Image frozenTile_Image;
    public TextMeshProUGUI tileType_Text;
    public TextMeshProUGUI tileMPCost_Text;
    public TextMeshProUGUI tileDamageModifier_Text;
    public TextMeshProUGUI tileCoordinates_Text;
    public TextMeshProUGUI tileProduction_text;

    [Header("Weather")]
    public TextMeshProUGUI weather_Text;
    public Image weather_image;
    public Sprite clearWeather;
    public Sprite badWeather_rain;
    public Sprite badWeather_snow;
    public Sprite unpredictableWeather;

    [Header("UI right")]
    public Image twoUnitsIndicator_image;
    public Button upgrade_button;
    public Sprite twoUnitsIndicatorGroundGreen_sprite;
    public Sprite twoUnitsIndicatorAirGreen_sprite;

    [Header("UI left")]
    public Image sleeping_Button;
    public Button showDropZone_Button;
    public Button embarkDisembark_Button;
    public Button resupplyHP_Button;
    public Button resupplyFuel_Button;
    public Button resupplyAmmo_Button;
    public Button resupplyBoth_Button;
    public Button blowRepairBridge_Button;
    public Button diveSurface_Button;
    public Button undo_Button;
    public GameObject leftUI_GO;
    public GameObject moreStats_Panel;
    public Sprite sleeping_SPrite;
    public Sprite skip_sprite;
    public Sprite awake_SPrite;
    public Sprite dive_sprite;
    public Sprite surface_sprite;

    [Header("UI Bottom")]
    public SelectedUnitUI selectedUnitUI;
    public HoverUnitUI hoverUnitUI;
    public SelectedUnitExtraStatsUI SelectedUnitExtraStatsUI;

    [Header("Sound")]
    public GameObject sound_Panel;
    public bool isSoundPanelOpen = false;

    [Header("End of scenario")]
    public TextMeshProUGUI victoryDefeat_Text;
    public TextMeshProUGUI endOfScenario_Text;
    public TextMeshProUGUI timePlayed_Text;
    public Button nextScenarioChoice1_Button;
    public Button nextScenarioChoice2_Button;
    public GameObject mainMenu_Button, continue_Button;
    public GameObject endOfScenarioPrefab;
    public Transform endOfScenarioParent;

    [Header("Others")]
    public Image currentPlayerFlag_image;
    public Image pause_image;
    public GameObject supplyLine;
    public GameObject unitMovePath;
    public GameObject highlightRingPrefab;
    public GameObject resupplyCost_Panel;
    public NewMinimap minimap;
    public Transform unitsParent;
    public Transform coreUnitsParent;
    public Transform waypointsParent;
    public GameObject coreUnitPrefab;
    public LastTurnSummaryUI lastTurnSummarySlot_prefab;
    private int _count = 0;
    /// <summary>
    /// Sort direction for the next SortEndTurnSummary call. Because it starts false, the first sort
    /// is descending.
    /// </summary>
    private bool _ascending = false;
    private bool _hasStartedEndOfScenario = false;
    private bool _isShowingAllWaypoints;
    private bool _showBuildingsIcons;
    private bool _surrendered;

    public GameObject tooltip;

    private bool _quittingToMainMenu = false;

    private void Awake()
    {
        instance = this;
        // These static flags outlive the scene, so they are cleared each time a new manager wakes;
        // the other static fields keep their values.
        showAirUnit = false;
        isSoundPanelOpen = false;
    }

    private void Start()
    {
        instance.RefreshCurrentPlayerFlag();

        // Manpower or core units?
        if (PlayerSettings.GetInstance().Manpower)
        {
            CoreUnitsBox_parent.SetActive(false);
        }

        else
        {
            manpower_parent.SetActive(false);
            CoreUnitsBox_parent.SetActive(true);
            coreUnit_Text.gameObject.SetActive(false);
        }
        // Standalone maps override the choice above: the core-unit box and both of its texts are
        // hidden in either mode, so only manpower can remain visible.
        if (GameData.GetInstance().map.IsCampaign == false)
        {
            CoreUnitsBox_parent.SetActive(false);
            coreUnit_Text.gameObject.SetActive(false);
            coreUnit2_Text.gameObject.SetActive(false);
        }
        if (Turns.currPlayer.IsComputer)
        {
            Turns.currPlayer.IsPlaying = true;
        }
        if (GameData.GetInstance().map.IsOnlineGame)
        {
            // Show notification icon for messages received while player was not in the game
            try
            {
                if (!GameData.GetInstance().messages.ElementAt(GameData.GetInstance().messages.Count() - 1).Contains(PlayerSettings.GetInstance().Username))
                {
                    chat_Notification.SetActive(true);
                }
            }
            catch
            {

            }
        }

        // Set different variables
        ShowPreviousTurnSummary(false);
        RefreshCoreUnits();
        VPindicators = new List<GameObject>();
        // These animators keep their state while their panels are disabled, so re-enabling a panel
        // does not restart it from its default state.
        moreStats_Panel.GetComponent<Animator>().keepAnimatorStateOnDisable = true;
        sound_Panel.GetComponent<Animator>().keepAnimatorStateOnDisable = true;

        instance.scenarioName_text.text = GameData.GetInstance().map.ScenarioName;

        string p_text = string.Empty;

        // For official scenarios shown in a language other than English, a translated warning and
        // a separator line are placed before the description.
        if (GameData.GetInstance().map.IsOfficial && PlayerSettings.GetInstance().Language != GameLanguages.EN)
        {
            string txt = LocalizationManager.Translate("txt-warning scenario description") + "\n\n-------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------\n\n";

            // The description source is the human player's text, then the current player's text,
            // then the map's own description if the first choice is null or empty.
            if (Turns.humanPlayer != null)
            {
                p_text = Turns.humanPlayer.ScenarioDescription;
            }
            else if (Turns.currPlayer != null)
            {
                p_text = Turns.currPlayer.ScenarioDescription;
            }

            if (string.IsNullOrEmpty(p_text))
            {
                p_text = GameData.GetInstance().map.ScenarioDescription;
            }

            p_text = txt + p_text;
        }
        else
        {
            // Same lookup order as above, without the warning prefix.
            if (Turns.humanPlayer != null)
            {
                p_text = Turns.humanPlayer.ScenarioDescription;
            }
            else if (Turns.currPlayer != null)
            {
                p_text = Turns.currPlayer.ScenarioDescription;
            }

            if (string.IsNullOrEmpty(p_text))
            {
                p_text = GameData.GetInstance().map.ScenarioDescription;
            }
        }

        // Sets the text without raising the field's change event, so edit listeners do not fire
        // during setup.
        scenarioDescription_inputField.SetTextWithoutNotify(p_text);

        instance.objectiveScenarioName_Text.text = GameData.GetInstance().map.ScenarioName;

        // Any turn count above one counts as resuming. For example, turnCount 1 shows "btn-start"
        // and turnCount 2 shows "btn-resume".
        if (GameData.GetInstance().map.turnCount > 1)
        {
            startResumeButton_text.text = LocalizationManager.Translate("btn-resume");
        }

        else
        {
            startResumeButton_text.text = LocalizationManager.Translate("btn-start");
        }
    }

    public void RefreshCurrentPlayerFlag()
    {
        currentPlayerFlag_image.sprite = StaticClass.GetFlagSprite(Turns.currPlayer.Country);
    }

    public Sprite GetWeatherSprite(WeatherPredictionData p_weatherPredictionData)
    {
        // An accuracy of zero or less gives the unpredictable icon, whatever weather was
        // predicted.
        if (p_weatherPredictionData.predictionAccuracy <= 0)
        {
            return instance.unpredictableWeather;
        }

        // Bad weather shows snow when the prediction's date falls in winter on this map, and rain
        // otherwise. Every other predicted type falls through to the clear icon.
        if (p_weatherPredictionData.predictedWeather == WeatherType.BAD)
        {
            if (GameData.GetInstance().map.IsDateWinter(p_weatherPredictionData.date))
            {
                return instance.badWeather_snow;
            }

            return instance.badWeather_rain;
        }

        return instance.clearWeather;
    }

    public void ShowEventMessageWindow(string p_text)
    {
        // Null or empty text creates no window.
        if (string.IsNullOrEmpty(p_text))
        {
            return;
        }

        // The prefab is loaded from Resources on every call and placed under UI_parent. The lambda
        // captures this window, so each close button closes only its own window.
        GameObject messageWindow = Instantiate((GameObject)Resources.Load("Prefabs/UI/Message window prefab"), UI_parent);
        messageWindow.GetComponentInChildren<TextMeshProUGUI>().text = p_text;
        UnityEngine.UI.Button yesButton = messageWindow.transform.Find("close Button").GetComponentInChildren<Button>();
        yesButton.onClick.AddListener(() =>
        {
            StaticClass.CloseConfirmationWindow(messageWindow);
        });
    }

    public void ShowPreviousTurnSummary(bool makeClickSound)
    {
        // There is no earlier turn to summarize on the first player's opening turn, so the call
        // does nothing, not even the click sound.
        if (GameData.GetInstance().map.turnCount == 1 && Turns.currPlayer.IsPlayingFirst)
        {
            return;
        }

        if (makeClickSound)
        {
            SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        }

        // Passing true includes inactive children. The result also contains the parent itself,
        // which is skipped. Destroy takes effect at the end of the frame, so the old slots still
        // exist while new ones are added below.
        foreach (Transform child in previousTurnSummary_parent.GetComponentsInChildren<Transform>(true))
        {
            if (child != previousTurnSummary_parent)
            {
                Destroy(child.gameObject);
            }
        }

        // Toggle: an open panel is closed, and its slots were already cleared above. A closed
        // panel stays closed while a computer player has the turn.
        if (previousTurnSummary_panel.activeSelf)
        {
            previousTurnSummary_panel.SetActive(false);
        }
        else
        {
            if (!Turns.currPlayer.IsComputer)
            {
                previousTurnSummary_panel.SetActive(true);
                // One slot per player, in listOfPlayers order. This is the order the sort below
                // starts from.
                for (int i = 0; i < GameData.GetInstance().listOfPlayers.Count; i++)
                {
                    LastTurnSummaryUI slot = Instantiate(lastTurnSummarySlot_prefab, previousTurnSummary_parent);
                    slot.Setup(GameData.GetInstance().listOfPlayers[i]);
                }
            }
        }
    }

    public void SortEndTurnSummary(string p_dataType)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Collected including inactive slots, so hidden rows are reordered along with visible
        // ones.
        List<LastTurnSummaryUI> allSummaryUI = previousTurnSummary_parent.GetComponentsInChildren<LastTurnSummaryUI>(true).ToList();

        // Detaching every slot to a temporary object and then reattaching them in sorted order
        // rebuilds the sibling order, because SetParent appends each child as the last sibling.
        // The layout then shows the rows in that order.
        Transform newParent = new GameObject().transform;

        foreach (LastTurnSummaryUI x in allSummaryUI)
        {
            x.transform.SetParent(newParent);
        }

        // A column name that matches no case leaves the list in its current order. The slots are
        // still reattached and the direction still flips.
        switch (p_dataType)
        {
            case "Country name":
                if (_ascending)
                {
                    allSummaryUI = allSummaryUI.OrderBy(x => x.lastTurnSummaryData.countryName).ToList();
                }
                else
                {
                    allSummaryUI = allSummaryUI.OrderByDescending(x => x.lastTurnSummaryData.countryName).ToList();
                }
                break;
            case "Units destroyed":
                if (_ascending)
                {
                    allSummaryUI = allSummaryUI.OrderBy(x => x.lastTurnSummaryData.unitsDestroyed).ToList();
                }
                else
                {
                    allSummaryUI = allSummaryUI.OrderByDescending(x => x.lastTurnSummaryData.unitsDestroyed).ToList();
                }
                break;
            case "Units lost":
                if (_ascending)
                {
                    allSummaryUI = allSummaryUI.OrderBy(x => x.lastTurnSummaryData.unitsLost).ToList();
                }
                else
                {
                    allSummaryUI = allSummaryUI.OrderByDescending(x => x.lastTurnSummaryData.unitsLost).ToList();
                }
                break;
            case "Units built":
                if (_ascending)
                {
                    allSummaryUI = allSummaryUI.OrderBy(x => x.lastTurnSummaryData.unitsBuilt).ToList();
                }
                else
                {
                    allSummaryUI = allSummaryUI.OrderByDescending(x => x.lastTurnSummaryData.unitsBuilt).ToList();
                }
                break;
            case "Money spent":
                if (_ascending)
                {
                    allSummaryUI = allSummaryUI.OrderBy(x => x.lastTurnSummaryData.moneySpent).ToList();
                }
                else
                {
                    allSummaryUI = allSummaryUI.OrderByDescending(x => x.lastTurnSummaryData.moneySpent).ToList();
                }
                break;
            case "Money earned":
                if (_ascending)
                {
                    allSummaryUI = allSummaryUI.OrderBy(x => x.lastTurnSummaryData.moneyEarned).ToList();
                }
                else
                {
                    allSummaryUI = allSummaryUI.OrderByDescending(x => x.lastTurnSummaryData.moneyEarned).ToList();
                }
                break;
        }

        foreach (LastTurnSummaryUI x in allSummaryUI)
        {
            x.transform.SetParent(previousTurnSummary_parent);
        }

        // The direction is shared by all columns. For example, sorting by "Units lost"
        // (descending) and then by "Money spent" sorts the second column ascending.
        _ascending = !_ascending;
        // The temporary parent now has no children and is removed so it does not remain in the
        // scene.
        Destroy(newParent.gameObject);
    }
}
