/*
 * Drives the scenario map editor scene: on entry it loads the selected save or fills a blank map
 * in GameData, then mirrors every Tile in a grid of TileEditorGO objects, spawns unit counters and
 * draws ownership borders. Update handles hotkeys, brush movement, panel toggling and the time
 * spent building the map. Most public methods are UI callbacks that edit GameData.map, its players
 * or the selected tile, then refresh what depends on them: flags, borders, player slots, palette.
 * Static fields hold the selection and brush state that other editor scripts read. Resizing
 * rebuilds the tile table, saves and reloads the scene, and saving runs event validation first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Steamworks;

/// <summary>
/// Brush modes. Their declaration order is used twice: the 1-4 hotkeys in Update select them in
/// this order, and (int)paintMode indexes brusheTypes_sprites. Reordering or inserting a member
/// changes both the hotkey mapping and the brush icon shown.
/// </summary>
public enum PaintMode
{
    TILE_PLACING,
    CAN_FREEZE,
    CAN_SEASON_CHANGE,
    UNIT_REMOVAL
}

/// <summary>
/// Scene singleton for the editor. Its static members hold selection, brush and palette state that
/// other editor scripts read. Unity does not reset statics when a scene loads, so values can
/// survive a scene reload (for example after a resize), which is why Awake and Start reset the ones
/// that matter.
/// </summary>
public class MapEditorGO : MonoBehaviour
{
    #region variables
    /// <summary>
    /// Accumulates frame time for UpdateMapCreationTime. Starting at 1 makes the very first frame
    /// already count as a full elapsed second, so the label is filled in on the first check.
    /// </summary>
    float _mapCreationTimer = 1f;

    public static Map mapCopy;
    /// <summary>
    /// Assigned in Awake, so the most recently awakened editor replaces any earlier reference.
    /// </summary>
    public static MapEditorGO instance;
    /// <summary>
    /// Unit whose scenario-start values (custom name, start health, entrenchment, level, ID) are
    /// being edited. While non-null, Update shows the matching input fields; a right click anywhere
    /// clears it and hides them again.
    /// </summary>
    public static Unit selectedUnitForRename;
    public static bool isAlwaysWinter;
    public static bool setTileValueBoolean;

    /// <summary>
    /// Current brush mode. Change it through SetPaintMode so the per-tile overlay icons stay in
    /// step; Update reads it every frame to pick the brush sprite and decide whether the brush is
    /// visible.
    /// </summary>
    public static PaintMode paintMode;

    [Header("Setup")]
    public GameObject UI;
    /// <summary>
    /// Parent of every unit counter in the scene. Hiding it hides all counters at once, and the
    /// full RemoveAllUnits destroys all of its children.
    /// </summary>
    public Transform unitParent;

    [Header("Prefabs")]
    public TileEditorGO tilePrefab;
    /// <summary>
    /// Counter prefab used by SpawnUnitsOnMap; it needs a SpriteRenderer on the root for the
    /// background and a child named 'Unit representation' for the unit image.
    /// </summary>
    public GameObject unitPrefab;
    /// <summary>
    /// City label prefab; CreateTheMap and SetCityName parent it under a tile and set its
    /// TextMeshPro text to the tile's CityName.
    /// </summary>
    public GameObject cityName_Holder;

    [Header("Panels")]
    public GameObject store_Panel;
    /// <summary>
    /// One of the panels whose being open stops ManageMapSettingsMenu from opening the settings.
    /// </summary>
    public GameObject reserve_Panel;
    /// <summary>
    /// Campaign panel, toggled by ManageCampaignWindows and closed by Escape in Update.
    /// </summary>
    public GameObject devMenuPanel;
    /// <summary>
    /// Tooltip object, hidden by ManageUI, SetOwner and SendUnitBackIntoReserve after their
    /// actions.
    /// </summary>
    public GameObject tooltip;

    [Header("Save as panel")]
    public GameObject saveAsPanel;
    public TMP_InputField saveAs_inputField;

    [Header("Brush")]
    public static int brushSize;
    public TextMeshProUGUI brushSize_Text;
    /// <summary>
    /// Brush sprite that follows the mouse; its scale tracks brushSize.
    /// </summary>
    public GameObject brush;
    public Image brush_image;
    /// <summary>
    /// Marker drawn over selectedPlacedTile while a map tile is selected.
    /// </summary>
    public GameObject selectedTileIcon;
    /// <summary>
    /// Palette button of the tile chosen for painting. Null means nothing to paint, which hides the
    /// brush in TILE_PLACING mode. Opening most panels clears it so clicks inside them do not
    /// paint.
    /// </summary>
    public static GameObject selectedTileGO;
    /// <summary>
    /// Map tile targeted by the right-click actions and by SetflagForVP. Update shows the tile
    /// marker and the tile input fields only while it is set.
    /// </summary>
    public static GameObject selectedPlacedTile;
    /// <summary>
    /// Detached copy of the chosen palette template made in SelectTile, so painting never changes
    /// the template itself.
    /// </summary>
    public static Tile selectedTile;
    /// <summary>
    /// Indexed by (int)paintMode in Update, so it needs one sprite per PaintMode member in
    /// declaration order.
    /// </summary>
    public Sprite[] brusheTypes_sprites;

    [Header("Scenario settings")]
    public TextMeshProUGUI mapCreationTime_text;
    /// <summary>
    /// Scenario settings panel toggled by ManageMapSettingsMenu, which fills all the fields below
    /// from the map when it opens.
    /// </summary>
    public GameObject scenarioSettings_Panel;
    /// <summary>
    /// Campaign options box, visible only while map.IsCampaign is true.
    /// </summary>
    public GameObject campaignBox;
    /// <summary>
    /// Prefab for one row of the player list, instantiated per player by RefreshListOfPlayerSlots.
    /// </summary>
    public PlayerSlotMapEditor _playerSlot_prefab;

    public Toggle circularMap_toggle;
    public Toggle snowInWinter_toggle;
    public Toggle weatherDisabled_toggle;
    public TMP_InputField XPperScenario_InputField;
    public TMP_InputField XPperSecondaryVP_InputField;
    public TMP_InputField baseCoreUnitsValue_InputField;
    public TMP_InputField coreUnitsPerRank_InputField;
    public TMP_InputField yearMap_InputField;
    public TMP_InputField monthMap_InputField;
    public TMP_InputField dayMap_InputField;
    public TMP_InputField numberOfTurnsToWin_InputField;
    public TMP_InputField damageToWin_InputField;
    public TMP_InputField tilesToBombToWin_InputField;
    public TMP_InputField inputDaysThatGoByPerTurn_InputField;
    public TMP_InputField newSizeLEFT;
    public TMP_InputField newSizeRIGHT;
    public TMP_InputField newSizeUP;
    public TMP_InputField newSizeDOWN;
    /// <summary>
    /// Dropdowns refilled from _availableTeamsSecondary in ManageMapSettingsMenu; the
    /// secondary-goal faction setters map their value straight back through that same list.
    /// </summary>
    public List<TMP_Dropdown> teamsDropdowns;

    [Header("Events")]
    public TMP_Dropdown tilesToBombToWin_dropdown;
    public TMP_Dropdown damageToWin_dropdown;
    public TextMeshProUGUI selectedTileCoordinates_text;
    /// <summary>
    /// Events editor; ManageEventsPanel_Button opens or closes it depending on whether it is
    /// active.
    /// </summary>
    public EventPanelGO events_panel;
    public Transform eventsParent;

    [Header("Tile right click")]
    public TextMeshProUGUI mapSize_Text;
    public TMP_InputField cityName_InputField;
    public TMP_InputField originalOwnerCountry_inputfield;
    public TMP_InputField customNameForUnit_Inputfield;
    public TMP_InputField customHealthForUnit_Inputfield;
    public TMP_InputField customManpower_Inputfield;
    public TMP_InputField customIncome_Inputfield;
    public TMP_InputField unitID_Inputfield;
    public TMP_InputField entrenchmentOnStart_Inputfield;
    public TMP_InputField unitLevelOnStart_Inputfield;
    /// <summary>
    /// Right-click action panel for the selected tile; SetOwner and SendUnitBackIntoReserve close
    /// it when done.
    /// </summary>
    public GameObject rightClick_Panel;
    public GameObject removeUnitButton;
    public GameObject relocateUnitButton;
    public GameObject addLevelButton;
    public GameObject removeLevelButton;
    public GameObject noAmmoTurn1Button;
    public GameObject noEntrenchmentTurn1Button;
    public GameObject setVpToBeHeldButton;

    [Header("Campaign panel")]
    public TMP_InputField nextMapVictory1_inputfield;
    public TMP_InputField nextMapVictory2_inputfield;
    public TMP_InputField nextMapDefeat1_inputfield;
    public TMP_InputField nextMapDefeat2_inputfield;

    public Toggle isOfficial;
    public Toggle isCampaign;
    public Toggle disableManpower;
    public Toggle disableResearch;
    public Toggle disableUpkeep;
    public Toggle disablePurchases;

    [Header("Weather panel")]

    [SerializeField] private GameObject _weatherPanel;
    [SerializeField] private TMP_InputField _weatherPrediction_maxTurnsForecast_inputfield;
    [SerializeField] private TMP_InputField _weatherPrediction_baseAccuracyValue_inputfield;
    [SerializeField] private TMP_InputField _weatherPrediction_dailyAccuracyLoss_inputfield;

    /// <summary>
    /// Weather fields in the same order as the slots of map.WeatherChanceTable; a field's index in
    /// this list is the slot it shows and edits.
    /// </summary>
    [SerializeField] private List<TMP_InputField> _weatherMonths_inputfields;

    [HideInInspector]
    public static string filter;
    /// <summary>
    /// Palette season, one of Summer, Winter or Desert as cycled by ChangeTileSeason; Populate
    /// lists only templates whose Season equals it.
    /// </summary>
    public static string season;
    public string country;
    public GameObject tileChoiceContainer;
    public GameObject parent;
    public Transform listOfPlayersContainer;

    [Header("Error window")]
    public GameObject errorPanel;
    public TextMeshProUGUI error_Description;

    [Header("Scenario descriptions etc")]
    public GameObject scenarioDescription_panel;
    /// <summary>
    /// Option 0 is the map-wide text; option k is listOfPlayers[k - 1]. Rebuilt by
    /// ManageScenarioDescription.
    /// </summary>
    public TMP_Dropdown playerListScenarioTexts_dropdown;
    public TMP_InputField scenarioName_InputField;
    public TMP_InputField scenarioDescription_InputField;

    [Header("Filters")]
    public Sprite road_WinterSprite;
    public Sprite road_SummerSprite;
    public Sprite road_DesertSprite;
    public GameObject roadGO;
    public Sprite city_WinterSprite;
    public Sprite city_SummerSprite;
    public Sprite city_DesertSprite;
    public GameObject cityGO;
    public Sprite river_WinterSprite;
    public Sprite river_SummerSprite;
    public Sprite river_DesertSprite;
    public GameObject riverGO;
    public Sprite junction_WinterSprite;
    public Sprite junction_SummerSprite;
    public GameObject junctionGO;
    public Sprite railways_WinterSprite;
    public Sprite railways_SummerSprite;
    public Sprite railways_DesertSprite;
    public GameObject railwaysGO;
    public Sprite forest_WinterSprite;
    public Sprite forest_SummerSprite;
    public GameObject forestGO;
    public Sprite defense_WinterSprite;
    public Sprite defense_SummerSprite;
    public Sprite defense_DesertSprite;
    public GameObject defenseGO;
    public Sprite harbour_WinterSprite;
    public Sprite harbour_SummerSprite;
    public Sprite harbour_DesertSprite;
    public GameObject harbourGO;
    public Sprite terrain_WinterSprite;
    public Sprite terrain_SummerSprite;
    public Sprite terrain_DesertSprite;
    public GameObject terrainGO;

    public Sprite roadBridge_WinterSprite;
    public Sprite roadBridge_SummerSprite;
    public Sprite roadBridge_DesertSprite;
    public GameObject roadBridgeGO;

    public Sprite RailroadBridge_WinterSprite;
    public Sprite RailroadBridge_SummerSprite;
    public Sprite RailroadBridge_DesertSprite;
    public GameObject RailroadBridgeGO;

    /// <summary>
    /// Coast filter button, handled like the other filter icons in SetMiniatureFilter.
    /// </summary>
    public GameObject coastGO;
    public Sprite coast_SummerSprite;
    public Sprite coast_WinterSprite;
    public Sprite coast_DesertSprite;

    /// <summary>
    /// View grid parallel to map.TilesTable: TableOfAllTiles[i, j] shows TilesTable[i, j] and holds
    /// the same Tile object. It is built only in CreateTheMap, so after a resize the scene is
    /// reloaded rather than patched.
    /// </summary>
    public TileEditorGO[,] TableOfAllTiles;
    /// <summary>
    /// Result of the last CountCitiesOnTheMap run.
    /// </summary>
    int _citiesCount;
    /// <summary>
    /// Name of the button GameObject that triggered SetOwner, which dispatches on it.
    /// </summary>
    string _buttonChoice;
    /// <summary>
    /// Scenario text being edited: introduction, victory or defeat, as handled in
    /// SetScenarioNameAndDescription and RefreshScenarioTextValues.
    /// </summary>
    string _selectedTextEdition;
    /// <summary>
    /// Cleared whenever a new palette tile or filter is chosen.
    /// </summary>
    public static string previousTileRoad;
    /// <summary>
    /// Cleared, together with previousTileRoad, in SelectTile and SetFilter.
    /// </summary>
    public static GameObject previousTile;

    /// <summary>
    /// Mouse position at the previous one-second check; creation time grows only when the mouse has
    /// moved since then.
    /// </summary>
    Vector3 _lastMousePosition;

    /// <summary>
    /// Palette templates for the current season and filter, rebuilt by Populate.
    /// </summary>
    List<Tile> _listOfTilesToChooseFrom;
    /// <summary>
    /// Faction choices for the secondary win goals. Index order must match the dropdown options
    /// built from this list.
    /// </summary>
    private List<string> _availableTeamsSecondary;
    /// <summary>
    /// Carries RemoveAllUnits_Button's argument to the confirmation callback, which takes no
    /// parameters.
    /// </summary>
    private bool _confirmationParameter1;

    #endregion

    #region Default methods

    void Awake()
    {
        // Set first so any code reached during this Awake can already use MapEditorGO.instance.
        instance = this;
        // Palette defaults. Populate below reads filter and season, so both must be set before it
        // runs.
        filter = "FilterVP";
        // Brush state is static and may keep a value from an earlier editor session, so it is
        // reset here together with its label.
        brushSize = 1;
        brushSize_Text.text = "1";
        season = "Summer";
        selectedUnitForRename = null;

        MainMenu.isMainMenu = false;//set editorMenu to false so we know the game is a map editor version
        MainMenu.isEditor = true;

        // Seeds the comparison so the first creation-time check counts only if the mouse moves
        // after the scene loads.
        _lastMousePosition = Input.mousePosition;
        paintMode = PaintMode.TILE_PLACING;

        // Order fixes the dropdown indices used by SetFactionDamageToWin and
        // SetFactionTilesToBombToWin: 0 Both, 1 Axis, 2 Allies.
        _availableTeamsSecondary = new List<string>() { "Both", "Axis", "Allies" };

        // Builds the palette first, then the map (which may load a file into GameData), then the
        // season icons of the filter buttons.
        Populate();
        
        CreateTheMap();        

        SetMiniatureFilter();

        // isLoadedMapEditor is still true at this point; Start clears it once CreateTheMap has
        // used it.
        if (MapEditorMenu.isLoadedMapEditor)
        {
            // A stored 0 leaves the field as it is in the scene.
            if (GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn != 0)
            {
                inputDaysThatGoByPerTurn_InputField.SetTextWithoutNotify(GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn.ToString());
            }            
        }
        // No player is selected on entry, so ManageStoreMenu and the VP buttons in SetOwner refuse
        // to act until SelectPlayer has been called.
        Turns.currPlayer = null;
        // Label reads the size from map data after CreateTheMap, so it shows the loaded or newly
        // created size.
        mapSize_Text.text = LocalizationManager.Translate("txt-map size") + " " + GameData.GetInstance().map.SizeX + " x " + GameData.GetInstance().map.SizeY;
    }

    void Start()
    {
        // Frame cap comes from the player's settings.
        Application.targetFrameRate = PlayerSettings.GetInstance().MaxFramerate;

        // Cleared after Awake used it, so a later load of this scene starts a new map unless
        // something sets the flag again, as SaveBackupMapResize does.
        MapEditorMenu.isLoadedMapEditor = false;

        // Computes terrain owners and draws border lines now that every tile object from Awake
        // exists.
        GenerateBorders();

        // CreateTheMap pointed this at loaded VP tiles to place their flags; clearing it leaves no
        // tile selected when editing starts.
        selectedPlacedTile = null;
        // Seeds Unity's random generator from the clock's tick count cast to int; RandomizeTerrain
        // and SpawnUnitsOnMap draw from it.
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);

        // Drops on-map units whose counter object, named after the unit ID, does not exist, so
        // each player's list matches what the scene shows. Reserve units have no counter and are
        // always kept.
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            // i keeps the starting count; the j >= Count check ends the scan once removals have
            // shortened the list, and j-- revisits the index the next unit slid into after a
            // removal.
            for (int i = p.ListOfUnits.Count, j = 0; j < i; j++)
            {
                if (j >= p.ListOfUnits.Count)
                {
                    break;
                }
                if (p.ListOfUnits[j].IsReserve == false)
                {
                    if (!GameObject.Find(p.ListOfUnits[j].ID.ToString()))
                    {
                        UnityEngine.Debug.Log("Cannot find " + p.ListOfUnits[j].Name + " " + p.ListOfUnits[j].ID.ToString());
                        p.ListOfUnits.Remove(p.ListOfUnits[j]);
                        j--;
                    }
                }
            }
        }

        // Steam rich presence shows map creation while in the editor; OnApplicationQuit clears it.
        SteamManager.SetRichPresenceStatus(SteamStatuses.CREATING_MAP);
        // Reset on entering the editor.
        GameData.GetInstance().gameFinishedButContinue = false;
    }

    /// <summary>
    /// Writes one CSV row per player summarising economy and forces, saved as &lt;map name&gt;.csv
    /// in the Maps folder, then opens that folder. Figures follow ShowPlayerInfos, but upkeep is
    /// summed as a positive number and an income breakdown by source and unit counts by type are
    /// added.
    /// </summary>
    private void SaveMapDataToCSV() {
        // Refreshes derived tile data before income and manpower are read from the tiles.
        StaticClass.UpdateTilesData(false);

        StringBuilder csvContent = new StringBuilder();
        // CSV headers
        csvContent.AppendLine("Country,Base income,Upkeep,Final income,Production breakdown,Total manpower,Available manpower,Units amount,Units breakdown");

        // Extract each player's data
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            // Accumulator for this player's row; its numeric fields start at zero.
            PlayerData playerData = new PlayerData();
            playerData.playerCountry = StaticClass.GetLocalizedCountry(player.Country);
            playerData.playerName = player.Name;

            Dictionary<string, int> unitTypes = new Dictionary<string, int>();
            Dictionary<string, int> incomeTypes = new Dictionary<string, int>();

            // Calculate total manpower used by player
            foreach (Unit u in player.ListOfUnits)
            {
                // Unit stats, manpower cost and upkeep depend on the owner, so OwnerPlayer is set
                // before they are recomputed.
                u.OwnerPlayer = player;
                StaticClass.UpdateUnitStatsOnTurnOne(u, StaticClass.GetAllUnits());
                u.CalculateAndSetManpowerCost();

                // Reserve units count toward manpower used and upkeep, while only deployed units
                // are tallied by type below.
                playerData.manpowerUsed += u.manpowerCost;
                playerData.upkeepTotal += u.GetUpkeepCost(false);

                // add unit type to the unit types list
                if (!u.IsReserve)
                {
                    // Tally keyed by unit name: three units named the same give one entry with
                    // count 3.
                    if (!unitTypes.ContainsKey(u.Name))
                    {
                        unitTypes.Add(u.Name, 0);
                    }

                    unitTypes[u.Name]++;
                }
            }

            // sort unit types by count
            unitTypes = unitTypes.OrderBy(x => x.Value)
                .ToDictionary(x => x.Key, x => x.Value);

            // Manpower supply and base income come only from owned VP tiles, on top of the
            // player's fixed income, which opens the breakdown as 'Fixed income'.
            playerData.manpowerTotal = 0;
            playerData.baseIncome = player.FixedIncome;
            incomeTypes.Add("Fixed income", player.FixedIncome);
            // Full-board scan; ownership is matched by player name, not by reference.
            int width = GameData.GetInstance().map.SizeX;
            int height = GameData.GetInstance().map.SizeY;
            Tile[,] board = GameData.GetInstance().map.TilesTable;

            // Calculate the total manpower for a player
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // Get total economy stats
                    if (board[i, j].GroundUnit != null && board[i, j].GroundUnit.OwnerName == player.Name)
                    {
                        // unitsAmount counts air and ground units on the board, so reserves are
                        // not included.
                        playerData.unitsAmount += 1;
                    }
                    if (board[i, j].AirUnit != null && board[i, j].AirUnit.OwnerName == player.Name)
                    {
                        playerData.unitsAmount += 1;
                    }

                    // A VP with OriginalCountryOwner set counts as occupied: its occupied income
                    // and manpower are used, and it is left out of the income breakdown.
                    if (board[i, j].IsVictoryPoint && board[i, j].OwnerName == player.Name)
                    {
                        if (!string.IsNullOrEmpty(board[i, j].OriginalCountryOwner))
                        {
                            playerData.baseIncome += board[i, j].OccupiedMoneyProductionPerTurn;
                            playerData.manpowerTotal += board[i, j].OccupiedManpower;
                        }
                        else
                        {
                            // get income from capital cities separately
                            string incomeID = board[i, j].Name;
                            // All harbours share one breakdown entry, while other VPs are keyed by
                            // tile name, so tiles with the same name add together. Two harbours
                            // making 10 and 15 give 'Harbour 25'.
                            if (board[i, j].enumType == TileTypes.HARBOUR)
                            {
                                incomeID = "Harbour";
                            }
                            if (!incomeTypes.ContainsKey(incomeID))
                            {
                                incomeTypes.Add(incomeID, 0);
                            }
                            // A nonzero editor override replaces the tile's own income; 0 means no
                            // override.
                            if (board[i, j].EditorOverwrite_income != 0)
                            {
                                playerData.baseIncome += board[i, j].EditorOverwrite_income;
                                
                                incomeTypes[incomeID] += board[i, j].EditorOverwrite_income;
                            }
                            else
                            {
                                playerData.baseIncome += board[i, j].MoneyProductionPerTurn;
                                incomeTypes[incomeID] += board[i, j].MoneyProductionPerTurn;
                            }

                            // Same override rule for manpower: 0 falls back to the tile's
                            // Manpower.
                            if (board[i, j].EditorOverwrite_manpower != 0)
                            {
                                playerData.manpowerTotal += board[i, j].EditorOverwrite_manpower;
                            }
                            else
                            {
                                playerData.manpowerTotal += board[i, j].Manpower;
                            }
                        }
                    }
                }
            }
            // Example: supply 12000 and 9000 used give 3000 available; the result is negative when
            // units cost more manpower than the VPs supply.
            playerData.manpowerAvailable = playerData.manpowerTotal - playerData.manpowerUsed;
            // Example: base income 150 and upkeep 40 give a final income of 110; the CSV upkeep
            // column shows -40.
            playerData.finalIncome = playerData.baseIncome - playerData.upkeepTotal;

            // sort income types by descending value
            incomeTypes = incomeTypes.OrderByDescending(x => x.Value)
                .ToDictionary(x => x.Key, x => x.Value);

            // income types breakdown
            string incomeStrung = string.Empty;
            // Breakdown is listed from the largest source down; each entry ends with ' | ', e.g.
            // 'Fixed income 50 | Harbour 25 | '.
            foreach (KeyValuePair<string, int> pair in incomeTypes)
            {
                incomeStrung += pair.Key + " " + pair.Value;
                incomeStrung += " | ";
            }
            // units types breakdown
            string unitStrung = string.Empty;
            // Unit entries follow the same pattern as 'Name xCount | ', in ascending count order.
            foreach (KeyValuePair<string, int> pair in unitTypes)
            {
                unitStrung += pair.Key + " x" + pair.Value;
                unitStrung += " | ";
            }

            // Output CSV table

            csvContent.AppendLine($"{playerData.playerCountry},{playerData.baseIncome},{-playerData.upkeepTotal},{playerData.finalIncome},{incomeStrung},{playerData.manpowerTotal},{playerData.manpowerAvailable},{playerData.unitsAmount},{unitStrung}");
        }
        // Save CSV to file
        File.WriteAllText(Application.persistentDataPath + "/Maps/" + StaticClass.GetFileNameWithoutExtension(MainMenu.selectedMap) + ".csv", csvContent.ToString());
        // Opens the Maps folder with the operating system's default handler, after the file was
        // written under the selected map's name without extension.
        Process.Start(Application.persistentDataPath + "/Maps/");
    }

    void Update()
    {
        // Runs every frame, but adds time at most once per second.
        UpdateMapCreationTime();

        // Hotkeys 1-4 are ignored while a legacy or TMP text field has focus, so typing digits
        // into a field does not switch brush modes.
        if (EventSystem.current.currentSelectedGameObject == null
            || (!EventSystem.current.currentSelectedGameObject.TryGetComponent<InputField>(out _)
            && !EventSystem.current.currentSelectedGameObject.TryGetComponent<TMP_InputField>(out _)))
        {
            if (Input.GetKey(KeyCode.Alpha1))
            {
                SetPaintMode(PaintMode.TILE_PLACING);
            }
            else if (Input.GetKey(KeyCode.Alpha2))
            {
                SetPaintMode(PaintMode.CAN_FREEZE);
            }
            else if (Input.GetKey(KeyCode.Alpha3))
            {
                SetPaintMode(PaintMode.CAN_SEASON_CHANGE);
            }
            else if (Input.GetKey(KeyCode.Alpha4))
            {
                SetPaintMode(PaintMode.UNIT_REMOVAL);
            }
        }

        // Brush icon follows the mode every frame; needs brusheTypes_sprites to hold an entry for
        // every mode.
        brush_image.sprite = brusheTypes_sprites[(int)paintMode];

        // Show/hide UI key comes from the player's key settings.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().ShowHideUI))
        {
            ManageUI();
        }

        // Ctrl+S, or Command+S, saves with the same event checks as the save button.
        if (Input.GetKeyDown(KeyCode.S))
        {
            if (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.LeftControl))
            {
                SaveTheMap();
            }
        }

        // ManageMapSettingsMenu runs before the other panels close: it closes the settings if
        // open, and opens them only when none of the description, store, error or reserve panels
        // is open. With one of those open, Escape just closes it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ManageMapSettingsMenu();
            // The remaining panels close unconditionally, and the tooltip is hidden last.
            if (scenarioDescription_panel.activeSelf)
            {
                scenarioDescription_panel.SetActive(false);
            }
            if (errorPanel.activeSelf)
            {
                errorPanel.SetActive(false);
            }
            if (devMenuPanel.activeSelf)
            {
                devMenuPanel.SetActive(false);
            }
            if (saveAsPanel.activeSelf)
            {
                saveAsPanel.SetActive(false);
            }
            // Hides any tooltip left over from the closed panels.
            StaticClass.HideToolTip();
        }

        // Same text-field guard as the mode hotkeys, so typing the key into a field does not hide
        // the counters.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().HideAllUnits))
        {
            if (EventSystem.current.currentSelectedGameObject == null
                || (!EventSystem.current.currentSelectedGameObject.TryGetComponent<InputField>(out _)
                && !EventSystem.current.currentSelectedGameObject.TryGetComponent<TMP_InputField>(out _)))
            {
                ShowHideAllUnitsOnTheMap();
            }
        }

        // Hidden only in tile placing mode with no palette tile chosen; the other modes act on
        // tiles without needing a template.
        brush.SetActive(!(paintMode == PaintMode.TILE_PLACING && selectedTileGO == null));
        if (brush.activeSelf)
        {
            // Follows the mouse in world space at z -10, in front of the tiles, which sit at z 0.
            Vector3 mp = CameraGO.instance.cam.ScreenToWorldPoint(Input.mousePosition);
            brush.transform.position = new Vector3(mp.x, mp.y, -10f);
        }

        // Tile-specific inputs appear only while a map tile is selected, with the marker at z -0.4
        // over it.
        if (selectedPlacedTile != null)
        {
            selectedTileIcon.SetActive(true);
            selectedTileCoordinates_text.gameObject.SetActive(true);
            originalOwnerCountry_inputfield.gameObject.SetActive(true);
            cityName_InputField.gameObject.SetActive(true);
            customIncome_Inputfield.gameObject.SetActive(true);
            customManpower_Inputfield.gameObject.SetActive(true);

            selectedTileIcon.transform.position = new Vector3(selectedPlacedTile.transform.position.x, selectedPlacedTile.transform.position.y, -0.4f);
        }
        else
        {
            selectedTileIcon.SetActive(false);
            originalOwnerCountry_inputfield.gameObject.SetActive(false);
            cityName_InputField.gameObject.SetActive(false);
            customIncome_Inputfield.gameObject.SetActive(false);
            customManpower_Inputfield.gameObject.SetActive(false);
            selectedTileCoordinates_text.gameObject.SetActive(false);
        }

        // Unit start-value fields are shown only while a unit is picked for editing.
        customNameForUnit_Inputfield.gameObject.SetActive(selectedUnitForRename != null);
        customHealthForUnit_Inputfield.gameObject.SetActive(selectedUnitForRename != null);
        entrenchmentOnStart_Inputfield.gameObject.SetActive(selectedUnitForRename != null);
        unitLevelOnStart_Inputfield.gameObject.SetActive(selectedUnitForRename != null);
        unitID_Inputfield.gameObject.SetActive(selectedUnitForRename != null);

        // Right click clears the unit selection, which hides those fields on the next frame.
        if (Input.GetMouseButtonDown(1))
        {
            selectedUnitForRename = null;
        }

        // Wheel changes brush size only while Left Ctrl is held.
        if (Input.GetAxis("Mouse ScrollWheel") != 0 && Input.GetKey(KeyCode.LeftControl))
        {
            ChangeBrushSize();
        }
    }

    #endregion

    #region Map editor methods

    /// <summary>
    /// Prepares GameData for editing and builds the scene: loads the selected file or fills a blank
    /// Plain map, normalises players, units, objective lists and events, then instantiates one
    /// TileEditorGO per tile. For loaded maps it also restores VP colours, flags, city labels, unit
    /// counters and frozen state.
    /// </summary>
    void CreateTheMap()
    {
        // Set by the editor menu when an existing map is opened, and by SaveBackupMapResize before
        // reloading.
        if (MapEditorMenu.isLoadedMapEditor)
        {
            // Loads the whole save (map and players) into the GameData singleton.
            GameData.GetInstance().Load(MainMenu.selectedMap.FullName);

            // Save-locked or offline play-by-email files cannot be edited: a message shows and the
            // editor goes back to the main menu after 1.5 s. The early return means no tile
            // objects are built.
            if (GameData.GetInstance().gameSettings.saveLocked || GameData.GetInstance().offlinePBEM)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-locked file"), 2f);
                Invoke("QuitToMainMenuConfirmation", 1.5f);
                return;
            }
        }
        else
        {
            // New map: every cell becomes a Summer Plain with MP cost 2 and its own coordinates.
            // SizeX and SizeY must already be set on the map and TilesTable sized to match.
            for (short i = 0; i < GameData.GetInstance().map.SizeX; i++)
            {
                for (short j = 0; j < GameData.GetInstance().map.SizeY; j++)
                {
                    GameData.GetInstance().map.TilesTable[i, j] = new Tile();
                    GameData.GetInstance().map.TilesTable[i, j].Name = "Plain";
                    GameData.GetInstance().map.TilesTable[i, j].Type = "Plain";
                    GameData.GetInstance().map.TilesTable[i, j].MPCost = 2;
                    GameData.GetInstance().map.TilesTable[i, j].Season = "Summer";
                    GameData.GetInstance().map.TilesTable[i, j].PosX = i;
                    GameData.GetInstance().map.TilesTable[i, j].PosY = j;
                }
            }
            // Default scenario date and campaign XP rewards for a new map.
            GameData.GetInstance().map.Date = new System.DateTime(1939, 9, 1);
            GameData.GetInstance().map.AllowSnowInWinter = true;
            GameData.GetInstance().map.XPPerScenario = 5; //awards in campaign
            GameData.GetInstance().map.XPperSecondaryVP = 3; //awards in campaign
        }

        // View grid sized to the map; filled in the loop below.
        TableOfAllTiles = new TileEditorGO[GameData.GetInstance().map.SizeX, GameData.GetInstance().map.SizeY];

        // Fetched once for the per-unit stat updates below instead of once per unit.
        List<Unit> allUnits = StaticClass.GetAllUnits();

        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            // Collections missing from a file default to empty so later code can use them without
            // null checks.
            if (player.PurchasedUnits == null)
            {
                player.PurchasedUnits = new Dictionary<string, int>();
            }
            if (player.ListActivePolicies == null)
            {
                player.ListActivePolicies = new List<Policy>();
            }
            // Each player is normalised before its units are processed.
            player.SetupIdeology();
            player.CheckForMissingUnitsCategories();

            //setting unit's stats
            foreach (Unit unit in player.ListOfUnits)
            {
                // Category ID and custom name are cleared so AssignUnitCategoryID and
                // SetUnitCustomName recompute them from this player's current list.
                unit.CategoryID = 0;
                unit.CustomName = null;
                unit.OwnerPlayer = player;
                player.AssignUnitCategoryID(unit);
                // Turn-one stats are recomputed against the full unit catalogue with OwnerPlayer
                // already set.
                StaticClass.UpdateUnitStatsOnTurnOne(unit, allUnits);
                unit.SetUnitCustomName();
            }
        }

        // Objective collections default to empty so the tile loop below and SaveBackupMapResize
        // can enumerate them.
        if (GameData.GetInstance().map.listOfVPThatNeedsToBeHeld == null)
        {
            GameData.GetInstance().map.listOfVPThatNeedsToBeHeld = new Dictionary<Tile, string>();
        }
        if (GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled == null)
        {
            GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled = new Dictionary<Unit, bool>();
        }

        // events
        if (GameData.GetInstance().map.Events == null)
        {
            // A map without events gets an empty list; existing events lacking a name get a
            // default one.
            GameData.GetInstance().map.Events = new List<Event>();
        }
        else
        {
            foreach (Event e in GameData.GetInstance().map.Events)
            {
                if (string.IsNullOrEmpty(e.Name))
                {
                    e.SetDefaultName();
                }
            }
        }

        // Neighbour lists are built before coast handling, borders and road generation, which walk
        // them.
        StaticClass.GetAllTilesNeighbours();

        // While this object is inactive the tile objects instantiated under it stay inactive too,
        // so their Awake and OnEnable wait until it is reactivated at the end, after each has been
        // given its Tile.
        gameObject.SetActive(false);

        // Refreshes derived tile data before the tiles are shown.
        StaticClass.UpdateTilesData(false);
        int width = GameData.GetInstance().map.SizeX;
        int height = GameData.GetInstance().map.SizeY;
        Tile[,] board = GameData.GetInstance().map.TilesTable;

        for (short i = 0; i < width; i++)
        {
            for (short j = 0; j < height; j++)
            {
                // Tile objects are children of this editor object, named 'x y'.
                TableOfAllTiles[i, j] = Instantiate(tilePrefab, transform);
                // The view holds the same Tile object as TilesTable, so edits made through
                // TableOfAllTiles change map data directly.
                TableOfAllTiles[i, j].tile = board[i, j];
                TableOfAllTiles[i, j].name = i.ToString() + " " + j.ToString();

                // also sets the pos
                TableOfAllTiles[i, j].tile.PosX = i;
                TableOfAllTiles[i, j].tile.PosY = j;

                // Offset hex columns: x is 4.4 times i and y is 5.1 times j, with even columns
                // shifted up half a row. Tile (2,3) sits at (8.8, 17.85) and tile (1,3) at (4.4,
                // 15.3).
                if (i % 2 == 0)
                {
                    TableOfAllTiles[i, j].transform.position = new Vector2((i) * 4.4f, (j) * 5.1f + 2.55f);
                }
                else
                {
                    TableOfAllTiles[i, j].transform.position = new Vector2((i) * 4.4f, (j) * 5.1f);
                }

                // Everything below restores visuals for a loaded map; a new map has no units,
                // owners or labels yet.
                if (MapEditorMenu.isLoadedMapEditor)
                {
                    //fix old coast icon
                    if (TableOfAllTiles[i, j].tile.Name == "Coast31")
                    {
                        TableOfAllTiles[i, j].tile.Name = "Lake";
                    }
                    // Called per tile once neighbour lists exist.
                    StaticClass.SetAutoCoasts(TableOfAllTiles[i, j].tile);

                    // Tints a 'VP to be held' tile by the side that must hold it: Axis red, Allies
                    // or Communists blue, any other value magenta.
                    if (GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.Count > 0
                        && GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.ContainsKey(TableOfAllTiles[i, j].tile)) 
                    {
                        foreach (KeyValuePair<Tile, string> pair in GameData.GetInstance().map.listOfVPThatNeedsToBeHeld)
                        {
                            if (pair.Key == TableOfAllTiles[i, j].tile)
                            {
                                if (pair.Value == "Axis")
                                {
                                    TableOfAllTiles[i, j].spriteRenderer.color = Color.red;
                                }
                                else if (pair.Value == "Allies")
                                {
                                    TableOfAllTiles[i, j].spriteRenderer.color = Color.blue;
                                }
                                else if (pair.Value == "Communists")
                                {
                                    TableOfAllTiles[i, j].spriteRenderer.color = Color.blue;
                                }
                                else
                                {
                                    TableOfAllTiles[i, j].spriteRenderer.color = Color.magenta;
                                }
                            }
                        }
                    }

                    // SetflagForVP draws on selectedPlacedTile, so it is pointed at this tile
                    // first; Start clears the selection later. The owner is resolved by name from
                    // the player list and stored on the tile.
                    if (TableOfAllTiles[i, j].tile.IsVictoryPoint)
                    {
                        selectedPlacedTile = TableOfAllTiles[i, j].gameObject;
                        foreach (Player p in GameData.GetInstance().listOfPlayers)
                        {
                            if (TableOfAllTiles[i, j].tile.OwnerName == p.Name)
                            {
                                TableOfAllTiles[i, j].tile.ownerPlayer = p;
                                SetflagForVP(TableOfAllTiles[i, j].tile.ownerPlayer);
                            }
                        }
                    }

                    // City label placed 3 units below the tile centre with a z offset of -10;
                    // TileEditorGO.cityName keeps its reference for later renames.
                    if (TableOfAllTiles[i, j].tile.CityName != null)
                    {
                        GameObject cityNameGO = Instantiate(cityName_Holder, TableOfAllTiles[i, j].transform);
                        TableOfAllTiles[i, j].cityName = cityNameGO.GetComponent<TextMeshPro>();
                        cityNameGO.GetComponentInChildren<TextMeshPro>().text = TableOfAllTiles[i, j].tile.CityName;
                        cityNameGO.name = TableOfAllTiles[i, j].tile.CityName;
                        cityNameGO.transform.position = new Vector3(TableOfAllTiles[i, j].transform.position.x, TableOfAllTiles[i, j].transform.position.y - 3f, TableOfAllTiles[i, j].transform.position.z - 10f);
                    }

                    // Air unit first, then ground; each goes through SpawnTheUnit, which resolves
                    // the owner and creates the counter.
                    if (TableOfAllTiles[i, j].tile.AirUnit != null)
                    {
                        SpawnTheUnit(TableOfAllTiles[i, j].tile.AirUnit, TableOfAllTiles[i, j].gameObject);
                    }

                    if (TableOfAllTiles[i, j].tile.GroundUnit != null)
                    {
                        SpawnTheUnit(TableOfAllTiles[i, j].tile.GroundUnit, TableOfAllTiles[i, j].gameObject);
                    }

                    // Winter tiles that can freeze start frozen.
                    if (TableOfAllTiles[i, j].tile.Season == "Winter")
                    {
                        if (TableOfAllTiles[i, j].tile.CanFreezeInWinter)
                        {
                            TableOfAllTiles[i, j].tile.isFrozen = true;
                        }
                    }
                    // Desert-specific tile names are mapped to the shared names; Season stays
                    // Desert, so the tile keeps its desert identity.
                    if (TableOfAllTiles[i, j].tile.Season == "Desert")
                    {
                        if (TableOfAllTiles[i, j].tile.Name == "Desert1")
                        {
                            TableOfAllTiles[i, j].tile.Name = "Plain";
                        }
                        else if (TableOfAllTiles[i, j].tile.Name == "DesertHill")
                        {
                            TableOfAllTiles[i, j].tile.Name = "Hill";
                        }
                        else if (TableOfAllTiles[i, j].tile.Name == "DesertVillage")
                        {
                            TableOfAllTiles[i, j].tile.Name = "Village";
                        }
                        else if (TableOfAllTiles[i, j].tile.Name == "Desert forest")
                        {
                            TableOfAllTiles[i, j].tile.Name = "ThinForest";
                        }
                        else if (TableOfAllTiles[i, j].tile.Name == "DesertAirport")
                        {
                            TableOfAllTiles[i, j].tile.Name = "Airport";
                        }
                    }
                }
                // Sprite picked from the tile's name and season, after any renaming above.
                TableOfAllTiles[i, j].spriteRenderer.sprite = StaticClass.GetTileSprite(TableOfAllTiles[i, j].tile);
            }
        }

        // Activating the editor object now runs Awake and OnEnable on every tile object created
        // above.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds one second of creation time for each elapsed second in which the window had focus and
    /// the mouse moved, and refreshes the label.
    /// </summary>
    void UpdateMapCreationTime()
    {
        _mapCreationTimer += Time.deltaTime;
        // The timer restarts at 0 rather than subtracting 1, so each check covers at least one
        // second.
        if (_mapCreationTimer >= 1f) //1 seconds
        {
            _mapCreationTimer = 0;
            // Idle seconds (no focus, or no mouse movement) are not counted.
            if (Application.isFocused && (Input.mousePosition != _lastMousePosition))
            {
                //add time to mapcreation
                GameData.GetInstance().map.CreationTotalTime += 1f;

                // Hours include whole days: 90061 s is 1 day, 1 h, 1 min, 1 s and shows as '25h
                // 01min 01s'; 3725 s shows '1h 02min 05s' and 65 s shows '01min 05s'.
                TimeSpan time = TimeSpan.FromSeconds(GameData.GetInstance().map.CreationTotalTime);
                int rhours = time.Days * 24 + time.Hours;

                string mapCreationTime;

                if (rhours > 0)
                {
                    mapCreationTime = String.Format("{0}h {1:D2}min {2:D2}s", rhours, time.Minutes, time.Seconds);
                }
                else if (time.Minutes > 0)
                {
                    mapCreationTime = String.Format("{0:D2}min {1:D2}s", time.Minutes, time.Seconds);
                }
                else
                {
                    mapCreationTime = String.Format("{0:D2}s", time.Seconds);
                }

                mapCreationTime_text.text = LocalizationManager.Translate("txt-map creation time") + mapCreationTime;
            }
            // Updated at every check, counted or not, so movement is measured over each one-second
            // window.
            _lastMousePosition = Input.mousePosition;
        }
    }

    /// <summary>
    /// Toggles the weather panel; when it opens, its fields are filled from the map without firing
    /// their change callbacks.
    /// </summary>
    public void ManageWeatherPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _weatherPanel.SetActive(!_weatherPanel.activeSelf);

        if (_weatherPanel.activeSelf)
        {
            _weatherPrediction_maxTurnsForecast_inputfield.SetTextWithoutNotify(GameData.GetInstance().map.MaxTurnsPrediction.ToString());
            _weatherPrediction_baseAccuracyValue_inputfield.SetTextWithoutNotify(GameData.GetInstance().map.BaseWeatherPredictionAccuracy.ToString());
            _weatherPrediction_dailyAccuracyLoss_inputfield.SetTextWithoutNotify(GameData.GetInstance().map.DailyWeatherPredictionAccuracyLoss.ToString());

            // Assumes WeatherChanceTable has at least as many slots as there are month fields.
            for (int i = 0; i < _weatherMonths_inputfields.Count; i++)
            {
                _weatherMonths_inputfields[i].SetTextWithoutNotify(GameData.GetInstance().map.WeatherChanceTable[i].ToString());
            }
        }
    }

    /// <summary>
    /// Stores one slot's bad-weather chance from the field that changed, in 0..100.
    /// </summary>
    public void SetBadWeatherMonthChance(TMP_InputField p_TMP_InputField)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // The field's position in _weatherMonths_inputfields is the table slot; a field outside
        // that list gives -1.
        int j = _weatherMonths_inputfields.IndexOf(p_TMP_InputField);

        // Text that does not parse as a byte (empty, negative, non-numeric or above 255) is
        // replaced: empty becomes 0, anything else 100. Text that does parse, such as 150, stays
        // in the field.
        if (!byte.TryParse(p_TMP_InputField.text, out byte chance) && chance <= 100)
        {
            if (string.IsNullOrEmpty(p_TMP_InputField.text))
            {
                p_TMP_InputField.SetTextWithoutNotify("0");
            }
            else
            {
                p_TMP_InputField.SetTextWithoutNotify("100");
            }
        }

        // Re-reads the field and clamps, so a typed 150 is stored as 100 while the field still
        // shows 150.
        GameData.GetInstance().map.WeatherChanceTable[j] = (byte)Mathf.Clamp(byte.Parse(p_TMP_InputField.text), 0, 100);
    }

    /// <summary>
    /// Stores how many turns ahead the weather forecast reaches, in 0..30.
    /// </summary>
    public void SetWeatherMaxTurnsPrediction(TMP_InputField p_TMP_InputField)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Unparseable text is replaced: empty becomes 1, anything else 30.
        if (!byte.TryParse(p_TMP_InputField.text, out byte turns) && turns <= 30)
        {
            if (string.IsNullOrEmpty(p_TMP_InputField.text))
            {
                p_TMP_InputField.SetTextWithoutNotify("1");
            }
            else
            {
                p_TMP_InputField.SetTextWithoutNotify("30");
            }
        }

        // Clamped to 0..30: a typed 45 is stored as 30 while the field keeps 45, and a typed 0 is
        // stored as 0.
        GameData.GetInstance().map.MaxTurnsPrediction = (byte)Mathf.Clamp(byte.Parse(p_TMP_InputField.text), 0, 30);
    }

    /// <summary>
    /// Stores the forecast's base accuracy, in 0..100.
    /// </summary>
    public void SetWeatherBasePredictionAccuracy(TMP_InputField p_TMP_InputField)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Unparseable text is replaced: empty becomes 0, anything else 100.
        if (!byte.TryParse(p_TMP_InputField.text, out byte accuracy) && accuracy <= 100)
        {
            if (string.IsNullOrEmpty(p_TMP_InputField.text))
            {
                p_TMP_InputField.SetTextWithoutNotify("0");
            }
            else
            {
                p_TMP_InputField.SetTextWithoutNotify("100");
            }
        }

        // Clamped to 0..100, so a typed 150 is stored as 100.
        GameData.GetInstance().map.BaseWeatherPredictionAccuracy = (byte)Mathf.Clamp(byte.Parse(p_TMP_InputField.text), 0, 100);
    }

    /// <summary>
    /// Stores the per-day loss of forecast accuracy, in 0..200.
    /// </summary>
    public void SetWeatherPredictionDailyAccuracyLoss(TMP_InputField p_TMP_InputField)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Unparseable text is replaced: empty becomes 0, anything else 200; 256 or more fails to
        // parse as a byte and so becomes 200.
        if (!byte.TryParse(p_TMP_InputField.text, out byte loss) && loss <= 200)
        {
            if (string.IsNullOrEmpty(p_TMP_InputField.text))
            {
                p_TMP_InputField.SetTextWithoutNotify("0");
            }
            else
            {
                p_TMP_InputField.SetTextWithoutNotify("200");
            }
        }

        // Clamped to 0..200, so a typed 250 is stored as 200.
        GameData.GetInstance().map.DailyWeatherPredictionAccuracyLoss = (byte)Mathf.Clamp(byte.Parse(p_TMP_InputField.text), 0, 200);
    }


    /// <summary>
    /// Switches the brush mode and rebuilds the per-tile overlays: every tile's freeze and
    /// season-change icons are destroyed, then the overlay for the new mode is added where its tile
    /// flag is set.
    /// </summary>
    private void SetPaintMode(PaintMode p_paintMode)
    {
        paintMode = p_paintMode;

        // Tile placing shows no overlay, so it only clears them.
        if (paintMode == PaintMode.TILE_PLACING)
        {
            foreach (TileEditorGO tile in TableOfAllTiles)
            {
                Destroy(tile.freezeIcon);
                Destroy(tile.seasonChangeIcon);
            }
        }
        else
        if (paintMode == PaintMode.CAN_FREEZE)
        {
            foreach (TileEditorGO tile in TableOfAllTiles)
            {
                Destroy(tile.freezeIcon);
                Destroy(tile.seasonChangeIcon);
                // Marks each tile whose CanFreezeInWinter flag is set, parented to the tile
                // without keeping world position.
                if (tile.tile.CanFreezeInWinter)
                {
                    tile.freezeIcon = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Can Freeze"), tile.transform, false);
                }
            }
        }
        else 
        if (paintMode == PaintMode.CAN_SEASON_CHANGE)
        {
            foreach (TileEditorGO tile in TableOfAllTiles)
            {
                Destroy(tile.freezeIcon);
                Destroy(tile.seasonChangeIcon);
                // Marks tiles whose season never changes.
                if (tile.tile.SeasonNeverChanges)
                {
                    tile.seasonChangeIcon = Instantiate(Resources.Load<GameObject>("Prefabs/UI/No Season Change"), tile.transform, false);
                }
            }
        }
    }

    /// <summary>
    /// Creates the scene counter for a unit already stored on a tile: resolves its owner by name,
    /// then hands it to TileEditorGO.SpawnUnit through the static ReservePanelGO.selectedUnit,
    /// which must be set before the call.
    /// </summary>
    void SpawnTheUnit(Unit unitToSpawn, GameObject tile)
    {
        // The scan does not stop at a match, so if several players share the name the last one
        // wins.
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            if (p.Name == unitToSpawn.OwnerName)
            {
                unitToSpawn.OwnerPlayer = p;
            }
        }
        // Handoff through a static field: SpawnUnit on the tile takes its unit from here.
        ReservePanelGO.selectedUnit = unitToSpawn;
        tile.GetComponent<TileEditorGO>().SpawnUnit();
    }

    /// <summary>
    /// Strips play progress from a loaded save so it can serve as a fresh scenario: turn counter,
    /// play time, notifications and game settings are reset, and every player's diplomacy,
    /// research, purchases, policies, statistics and turn flags return to starting values. Nothing
    /// is saved here.
    /// </summary>
    public void ResetSaveToPlayableMap()
    {
        GameData.GetInstance().violatedIronmanRule = false;
        GameData.GetInstance().map.turnCount = 0;
        GameData.GetInstance().map.timePlayed = 0f;
        GameData.GetInstance().map.BackUpPlayerPlaying = null;
        GameData.GetInstance().map.Notifications = new List<Notification>();
        // Regenerates the game settings with false as its argument.
        GameData.GetInstance().GenerateGameSettings(false);
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            p.PlayersAtWar = null;
            p.AlliedPlayers = null;
            p.CurrentUnitsResearch = new Dictionary<string, float>();
            p.Stats = new Dictionary<ushort, Statistic>();
            p.PurchasedUnits = new Dictionary<string, int>();
            p.ListActivePolicies = new List<Policy>();
            p.TotalDamageDealt = 0;
            p.TotalMoneyEarned = 0;
            p.TotalMoneySpent = 0;
            p.TotalTilesBombed = 0f;
            p.TotalUnitsBought = 0;
            p.TotalUnitsDestroyed = 0;
            p.TotalUnitsLost= 0;
            p.IsEndTurnPanel = false;
            p.IsPlaying = false;
            p.IsPlayingFirst = false;
            p.TurnMoneyEarned = 0;
            p.TurnMoneySpent = 0;
            p.TurnUnitsBought = 0;
            p.TurnUnitsDestroyed = 0;
            p.TurnUnitsLost = 0;
            p.SafariKillCount = 0;
            p.NumberOfVPEverConquered = 0;
            // Rank and XP restart at 1 and 0.
            p.Rank = 1;
            p.XP = 0;
        }
        // Only confirms the in-memory conversion; saving is a separate step.
        UIManager.ShowMessage(LocalizationManager.Translate("info-successful conversion"), 2f);
    }

    /// <summary>
    /// Flips the map flag instead of reading the toggle, so the toggle must show the map's value;
    /// ManageMapSettingsMenu syncs it without notifying. The other toggle handlers below work the
    /// same way.
    /// </summary>
    public void SetSnowInWinter_Toggle()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.AllowSnowInWinter = !GameData.GetInstance().map.AllowSnowInWinter;
    }

    /// <summary>
    /// Shows or hides the whole editor UI and closes the right-click panel and the tooltip either
    /// way.
    /// </summary>
    public void ManageUI()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        UI.SetActive(!UI.activeSelf);
        rightClick_Panel.SetActive(false);
        tooltip.SetActive(false);
    }

    /// <summary>
    /// Counts tiles of type City or Harbour anywhere on the map, VP or not, and shows the total.
    /// </summary>
    public void CountCitiesOnTheMap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        _citiesCount = 0;
        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                // Matches Type, not Name, so every city or harbour variant counts.
                if (GameData.GetInstance().map.TilesTable[i, j].Type == "City" || GameData.GetInstance().map.TilesTable[i, j].Type == "Harbour")
                {
                    _citiesCount++;
                }
            }
        }

        UIManager.ShowMessage(LocalizationManager.Translate("info-cities count") + _citiesCount, 1.5f);
    }
    /// <summary>
    /// Records the original owner country text for the selected tile when it is a VP; a missing
    /// selection, component or tile makes it a no-op. A non-empty value makes ShowPlayerInfos and
    /// the CSV use the tile's occupied income and manpower.
    /// </summary>
    public void SetOriginalOwnerVP()
    {
        if (!selectedPlacedTile)
        {
            return;
        }

        if (!selectedPlacedTile.TryGetComponent<TileEditorGO>(out TileEditorGO selectedGO))
        {
            return;
        }

        if (selectedGO.tile == null)
        {
            return;
        }

        if (!selectedGO.tile.IsVictoryPoint)
        {
            return;
        }

        // The text is stored as typed, not matched against the country list.
        selectedGO.tile.OriginalCountryOwner = originalOwnerCountry_inputfield.text;
    }
    /// <summary>
    /// Stores an income override for the selected tile; 0 means none, and the totals then use the
    /// tile's own production.
    /// </summary>
    public void SetEditorIncomeOverwrite()
    {
        if (!selectedPlacedTile)
        {
            return;
        }

        if (!selectedPlacedTile.TryGetComponent<TileEditorGO>(out TileEditorGO selectedGO))
        {
            return;
        }

        if (selectedGO.tile == null)
        {
            return;
        }

        // short.Parse throws on empty or non-numeric text and on values outside -32768..32767.
        selectedGO.tile.EditorOverwrite_income = (short)Mathf.Clamp(short.Parse(customIncome_Inputfield.text), short.MinValue, short.MaxValue);
    }
    /// <summary>
    /// Stores a manpower override for the selected tile; 0 falls back to the tile's own manpower in
    /// the totals.
    /// </summary>
    public void SetEditorManpowerOverwrite()
    {
        if (!selectedPlacedTile)
        {
            return;
        }

        if (!selectedPlacedTile.TryGetComponent<TileEditorGO>(out TileEditorGO selectedGO))
        {
            return;
        }

        if (selectedGO.tile == null)
        {
            return;
        }

        // int.Parse throws on empty or non-numeric text.
        selectedGO.tile.EditorOverwrite_manpower = int.Parse(customManpower_Inputfield.text);
    }

    /// <summary>
    /// Empty input is ignored. Values outside 1..12 are clamped and written back to the field. The
    /// year stays unchanged, and the day too unless the new month is shorter: then it becomes the
    /// month's last day, written back to its field.
    /// </summary>
    public void SetMonthForMap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (string.IsNullOrWhiteSpace(monthMap_InputField.text))
        {
            return;
        }
        // int.Parse throws on non-numeric text; blank text returned above.
        int month = int.Parse(monthMap_InputField.text);

        if (month > 12)
        {
            monthMap_InputField.text = "12";
            month = 12;
        }
        else
            if (month < 1)
        {
            monthMap_InputField.text = "1";
            month = 1;
        }
        // Example: 31 January 2023 moved to month 2 gives 28 February 2023, and the day field then
        // shows 28.
        System.DateTime newDate = new System.DateTime(GameData.GetInstance().map.Date.Year, month, System.Math.Min(GameData.GetInstance().map.Date.Day, System.DateTime.DaysInMonth(GameData.GetInstance().map.Date.Year, month)));
        GameData.GetInstance().map.Date = newDate;
        dayMap_InputField.SetTextWithoutNotify(newDate.Day.ToString());
    }

    /// <summary>
    /// Empty input is ignored. Values above the month's days or below 1 both become 1 and are written
    /// back to the field. Month and year stay unchanged.
    /// </summary>
    public void SetDayForMap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (string.IsNullOrWhiteSpace(dayMap_InputField.text))
        {
            return;
        }
        int day = int.Parse(dayMap_InputField.text);

        // Example: in February 2024, day 30 becomes 1, while day 29 is kept.
        if (day > System.DateTime.DaysInMonth(GameData.GetInstance().map.Date.Year, GameData.GetInstance().map.Date.Month))
        {
            dayMap_InputField.text = "1";
            day = 1;
        }
        else
            if (day < 1)
        {
            dayMap_InputField.text = "1";
            day = 1;
        }
        System.DateTime newDate = new System.DateTime(GameData.GetInstance().map.Date.Year, GameData.GetInstance().map.Date.Month, day);
        GameData.GetInstance().map.Date = newDate;
    }
    /// <summary>
    /// Grows or shrinks brushSize by one per wheel direction, never below 1, and rescales the
    /// brush: size 1 keeps scale 1, larger sizes use 1.7 per step, so size 3 gives scale 5.1. There
    /// is no upper bound.
    /// </summary>
    void ChangeBrushSize()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f)
        {
            brushSize++;
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
        {
            brushSize--;
        }

        //min size
        if (brushSize < 1)
        {
            // Floor of one tile.
            brushSize = 1;
        }

        brushSize_Text.text = brushSize.ToString();
        // Size 1 is drawn at scale 1, so a step from 1 to 2 jumps from scale 1 to 3.4.
        if (brushSize == 1)
        {
            brush.transform.localScale = new Vector2(brushSize, brushSize);
        }
        else
        {
            brush.transform.localScale = new Vector2(brushSize * 1.7f, brushSize * 1.7f);
        }
    }
    /// <summary>
    /// Asks for confirmation before removing units; the argument is kept in _confirmationParameter1
    /// because the confirmation callback takes none.
    /// </summary>
    public void RemoveAllUnits_Button(bool p_fromVPsonly)
    {
        _confirmationParameter1 = p_fromVPsonly;
        StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("txt-confirmation remove all units"), RemoveAllUnitsConfirmation);
    }
    /// <summary>
    /// Runs when the confirmation window is accepted.
    /// </summary>
    void RemoveAllUnitsConfirmation()
    {
        RemoveAllUnits(_confirmationParameter1);
    }
    /// <summary>
    /// With p_fromVPsonly, removes only units on VP tiles, destroying their counters and removing
    /// them from their owner's list. Otherwise clears every tile, empties every player's list
    /// (reserves included) and destroys every counter under unitParent. Units with a purchase limit
    /// give one count back to PurchasedUnits in both cases.
    /// </summary>
    void RemoveAllUnits(bool p_fromVPsonly)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        Player player;

        int w = GameData.GetInstance().map.SizeX;
        int h = GameData.GetInstance().map.SizeY;
        Tile[,] m = GameData.GetInstance().map.TilesTable;

        // VP-only mode: tiles without a VP keep their units.
        if (p_fromVPsonly)
        {
            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    if (m[i, j].IsVictoryPoint)
                    {
                        if (m[i, j].GroundUnit != null)
                        {
                            Destroy(TableOfAllTiles[i, j].groundUnitGO);
                            TableOfAllTiles[i, j].groundUnitGO = null;
                            GameData.GetInstance().FindPlayerByName(m[i, j].GroundUnit.OwnerName, out player);
                            // Only limited units (MaxPurchaseTime greater than 0) are tracked in
                            // PurchasedUnits, so only they are refunded, and only if an entry
                            // exists.
                            if (m[i, j].GroundUnit.MaxPurchaseTime > 0 && player.PurchasedUnits.ContainsKey(m[i, j].GroundUnit.Name))
                            {
                                player.PurchasedUnits[m[i, j].GroundUnit.Name]--;
                            }
                            // Removes the unit from its owner's list through the owner's own
                            // method.
                            player.RemoveUnit(m[i, j].GroundUnit);
                            m[i, j].GroundUnit = null;
                        }

                        if (m[i, j].AirUnit != null)
                        {
                            Destroy(TableOfAllTiles[i, j].airUnitGO);
                            TableOfAllTiles[i, j].airUnitGO = null;
                            GameData.GetInstance().FindPlayerByName(m[i, j].AirUnit.OwnerName, out player);
                            if (m[i, j].AirUnit.MaxPurchaseTime > 0 && player.PurchasedUnits.ContainsKey(m[i, j].AirUnit.Name))
                            {
                                player.PurchasedUnits[m[i, j].AirUnit.Name]--;
                            }
                            player.RemoveUnit(m[i, j].AirUnit);
                            m[i, j].AirUnit = null;
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    // Counters are not destroyed tile by tile here; the unitParent sweep below
                    // removes them all at once.
                    if (m[i, j].AirUnit != null && m[i, j].AirUnit.MaxPurchaseTime > 0)
                    {
                        GameData.GetInstance().FindPlayerByName(m[i, j].AirUnit.OwnerName, out player);
                        if (player.PurchasedUnits.ContainsKey(m[i, j].AirUnit.Name))
                        {
                            player.PurchasedUnits[m[i, j].AirUnit.Name]--;
                        }
                    }
                    m[i, j].AirUnit = null;

                    if (m[i, j].GroundUnit != null && m[i, j].GroundUnit.MaxPurchaseTime > 0)
                    {
                        GameData.GetInstance().FindPlayerByName(m[i, j].GroundUnit.OwnerName, out player);
                        if (player.PurchasedUnits.ContainsKey(m[i, j].GroundUnit.Name))
                        {
                            player.PurchasedUnits[m[i, j].GroundUnit.Name]--;
                        }
                    }
                    m[i, j].GroundUnit = null;
                }
            }
            // New empty lists also drop reserve units.
            foreach (Player p in GameData.GetInstance().listOfPlayers)
            {
                p.ListOfUnits = new List<Unit>();
            }

            // GetComponentsInChildren includes unitParent itself and, with true, inactive
            // children, hence the skip; grandchildren go with their parents.
            foreach (Transform child in unitParent.GetComponentsInChildren<Transform>(true))
            {
                if (child != unitParent.transform)
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Toggles the unit store for the selected player; without one it only shows an error. Tile
    /// selections are cleared so clicks inside the panel do not paint.
    /// </summary>
    public void ManageStoreMenu()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (Turns.currPlayer == null)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-no player selected"), 2f);
            return;
        }
        // Both the palette choice and the map tile selection are dropped.
        selectedTileGO = null;
        selectedPlacedTile = null;
        if (store_Panel.activeSelf)
        {
            store_Panel.SetActive(false);
            return;
        }
        store_Panel.SetActive(true);
        // Set only when opening; closing through this method leaves isUIOpen unchanged.
        UIManager.isUIOpen = true;
    }

    /// <summary>
    /// Cycles the palette season Summer, Winter, Desert, then back to Summer (any other value
    /// returns to Summer), then updates the filter icons and rebuilds the palette.
    /// </summary>
    public void ChangeTileSeason()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (season == "Summer")
        {
            season = "Winter";
        }
        else
        if (season == "Winter")
        {
            season = "Desert";
        }
        else
        {
            season = "Summer";
        }
        SetMiniatureFilter();
        Populate();
    }

    /// <summary>
    /// Sets the filter buttons' icons for the current season.
    /// </summary>
    void SetMiniatureFilter()
    {
        if (season == "Summer")
        {
            roadGO.GetComponent<Image>().sprite = road_SummerSprite;
            cityGO.GetComponent<Image>().sprite = city_SummerSprite;
            riverGO.GetComponent<Image>().sprite = river_SummerSprite;
            junctionGO.GetComponent<Image>().sprite = junction_SummerSprite;
            railwaysGO.GetComponent<Image>().sprite = railways_SummerSprite;
            forestGO.GetComponent<Image>().sprite = forest_SummerSprite;
            defenseGO.GetComponent<Image>().sprite = defense_SummerSprite;
            harbourGO.GetComponent<Image>().sprite = harbour_SummerSprite;
            terrainGO.GetComponent<Image>().sprite = terrain_SummerSprite;
            roadBridgeGO.GetComponent<Image>().sprite = roadBridge_SummerSprite;
            RailroadBridgeGO.GetComponent<Image>().sprite = RailroadBridge_SummerSprite;
            coastGO.GetComponent<Image>().sprite = coast_SummerSprite;
        }
        else
        if (season == "Winter")
        {
            roadGO.GetComponent<Image>().sprite = road_WinterSprite;
            cityGO.GetComponent<Image>().sprite = city_WinterSprite;
            riverGO.GetComponent<Image>().sprite = river_WinterSprite;
            junctionGO.GetComponent<Image>().sprite = junction_WinterSprite;
            railwaysGO.GetComponent<Image>().sprite = railways_WinterSprite;
            forestGO.GetComponent<Image>().sprite = forest_WinterSprite;
            defenseGO.GetComponent<Image>().sprite = defense_WinterSprite;
            harbourGO.GetComponent<Image>().sprite = harbour_WinterSprite;
            terrainGO.GetComponent<Image>().sprite = terrain_WinterSprite;
            roadBridgeGO.GetComponent<Image>().sprite = roadBridge_WinterSprite;
            RailroadBridgeGO.GetComponent<Image>().sprite = RailroadBridge_WinterSprite;
            coastGO.GetComponent<Image>().sprite = coast_WinterSprite;
        }
        else
        if (season == "Desert")
        {
            // Desert has no junction or forest sprite, so those two buttons keep the previous
            // season's icon.
            roadGO.GetComponent<Image>().sprite = road_DesertSprite;
            cityGO.GetComponent<Image>().sprite = city_DesertSprite;
            riverGO.GetComponent<Image>().sprite = river_DesertSprite;
            terrainGO.GetComponent<Image>().sprite = terrain_DesertSprite;
            defenseGO.GetComponent<Image>().sprite = defense_DesertSprite;
            harbourGO.GetComponent<Image>().sprite = harbour_DesertSprite;
            roadBridgeGO.GetComponent<Image>().sprite = roadBridge_DesertSprite;
            RailroadBridgeGO.GetComponent<Image>().sprite = RailroadBridge_DesertSprite;
            coastGO.GetComponent<Image>().sprite = coast_DesertSprite;
            railwaysGO.GetComponent<Image>().sprite = railways_DesertSprite;
        }
    }

    /// <summary>
    /// Blank text stores 0; other text must parse as an int or int.Parse throws.
    /// </summary>
    public void SetNumberOfTurnsToWin()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (string.IsNullOrWhiteSpace(numberOfTurnsToWin_InputField.text))
        {
            GameData.GetInstance().map.NumberOfTurnsToWin = 0;
            return;
        }
        GameData.GetInstance().map.NumberOfTurnsToWin = int.Parse(numberOfTurnsToWin_InputField.text);
    }

    /// <summary>
    /// Same rule as the turn goal: blank stores 0.
    /// </summary>
    public void SetDamageToWin()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (string.IsNullOrWhiteSpace(damageToWin_InputField.text))
        {
            GameData.GetInstance().map.NumberOfDamageToWin = 0;
            return;
        }
        GameData.GetInstance().map.NumberOfDamageToWin = int.Parse(damageToWin_InputField.text);
    }
    /// <summary>
    /// Same rule: blank stores 0.
    /// </summary>
    public void SetTilesToBombToWin()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (string.IsNullOrWhiteSpace(tilesToBombToWin_InputField.text))
        {
            GameData.GetInstance().map.NumberOfTilesToBombToWin = 0;
            return;
        }
        GameData.GetInstance().map.NumberOfTilesToBombToWin = int.Parse(tilesToBombToWin_InputField.text);
    }
    /// <summary>
    /// Dropdown index maps into _availableTeamsSecondary: 0 Both, 1 Axis, 2 Allies.
    /// </summary>
    public void SetFactionDamageToWin(TMP_Dropdown p_dropdown)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.DamageToWinFaction = _availableTeamsSecondary[p_dropdown.value];
    }
    /// <summary>
    /// Same mapping as SetFactionDamageToWin.
    /// </summary>
    public void SetFactionTilesToBombToWin(TMP_Dropdown p_dropdown)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.TilesToBombFaction = _availableTeamsSecondary[p_dropdown.value];
    }
    /// <summary>
    /// Wired to every value change of the player slot's field; blank means 0.
    /// </summary>
    public void ChangePlayerFixedIncome(TMP_InputField inputField, Player p_player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (string.IsNullOrWhiteSpace(inputField.text))
        {
            p_player.FixedIncome = 0;
            return;
        }
        p_player.FixedIncome = int.Parse(inputField.text);
    }

    /// <summary>
    /// short.Parse limits HQ points to -32768..32767 and throws outside it or on non-numeric text.
    /// </summary>
    public void ChangePlayerHQpoints(TMP_InputField inputField, Player p_player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (string.IsNullOrWhiteSpace(inputField.text))
        {
            p_player.HighCommandPoints = 0;
            return;
        }
        p_player.HighCommandPoints = short.Parse(inputField.text);
    }

    /// <summary>
    /// The field must hold an integer; int.Parse throws otherwise, empty text included.
    /// </summary>
    public void SetXPendScenario()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.XPPerScenario = int.Parse(XPperScenario_InputField.text);
    }

    /// <summary>
    /// Same parsing rule as SetXPendScenario.
    /// </summary>
    public void SetBaseCoreUnitValue()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.BaseCoreUnitValue = int.Parse(baseCoreUnitsValue_InputField.text);
    }

    /// <summary>
    /// Same parsing rule as SetXPendScenario.
    /// </summary>
    public void SetPerRankCoreUnit()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.NumberOfNewCoreUnitPerRank = int.Parse(coreUnitsPerRank_InputField.text);
    }

    /// <summary>
    /// Same parsing rule as SetXPendScenario.
    /// </summary>
    public void SetXPSecondaryObjectives()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.XPperSecondaryVP = int.Parse(XPperSecondaryVP_InputField.text);
    }

    /// <summary>
    /// Creates a city label under the selected tile on first use, otherwise renames the existing
    /// one; the tile's CityName always takes the field text.
    /// </summary>
    public void SetCityName()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Needs a selected tile; the label reference on TileEditorGO decides between creating and
        // renaming.
        if (selectedPlacedTile.GetComponent<TileEditorGO>().cityName == null)
        {
            GameObject cityNameGO = Instantiate(cityName_Holder) as GameObject;
            selectedPlacedTile.GetComponent<TileEditorGO>().cityName = cityNameGO.GetComponent<TextMeshPro>();
            selectedPlacedTile.GetComponent<TileEditorGO>().tile.CityName = cityName_InputField.text;
            cityNameGO.GetComponentInChildren<TextMeshPro>().text = selectedPlacedTile.GetComponent<TileEditorGO>().tile.CityName;
            cityNameGO.name = selectedPlacedTile.GetComponent<TileEditorGO>().tile.CityName;
            cityNameGO.transform.SetParent(selectedPlacedTile.transform);
            // New labels sit 3 units below the tile centre and 1.1 units lower in z than the tile.
            cityNameGO.transform.position = new Vector3(selectedPlacedTile.transform.position.x, selectedPlacedTile.transform.position.y - 3f, selectedPlacedTile.transform.position.z - 1.1f);
        }
        else
        {
            // The rename path writes to the first TextMeshPro found under the tile, which is the
            // label.
            selectedPlacedTile.GetComponent<TileEditorGO>().tile.CityName = cityName_InputField.text;
            selectedPlacedTile.GetComponentInChildren<TextMeshPro>().text = selectedPlacedTile.GetComponent<TileEditorGO>().tile.CityName;
        }
    }

    /// <summary>
    /// Makes p_player the editor's current player (Turns.currPlayer), which SetOwner and the store
    /// use as owner, and refreshes every slot's selected state.
    /// </summary>
    public void SelectPlayer(Player p_player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        Turns.currPlayer = p_player;
        selectedTileGO = null;
        foreach (PlayerSlotMapEditor player in listOfPlayersContainer.GetComponentsInChildren<PlayerSlotMapEditor>())
        {
            player.RefreshSelectedPlayer();
        }
    }

    /// <summary>
    /// Shows an income and manpower summary for one player, computed like SaveMapDataToCSV:
    /// manpower used and upkeep from every unit in its list, income and manpower supply from the
    /// VPs it owns.
    /// </summary>
    public void ShowPlayerInfos(Player p_player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        int playerManpowerUsed = 0;
        int upkeepCost = 0;
        int money = 0;

        // Includes reserve units; OwnerPlayer is set first because stats and costs depend on it.
        foreach (Unit u in p_player.ListOfUnits)
        {
            u.OwnerPlayer = p_player;
            StaticClass.UpdateUnitStatsOnTurnOne(u, StaticClass.GetAllUnits());
            u.CalculateAndSetManpowerCost();

            playerManpowerUsed += u.manpowerCost;
            // Upkeep is accumulated as a negative number so it can be added to income directly.
            upkeepCost -= u.GetUpkeepCost(false);
        }

        int playerManpowerTotal = 0;
        money += p_player.FixedIncome;

        // Refreshes derived tile data before income and manpower are read.
        StaticClass.UpdateTilesData(false);
        int width = GameData.GetInstance().map.SizeX;
        int height = GameData.GetInstance().map.SizeY;
        Tile[,] board = GameData.GetInstance().map.TilesTable;
        //calculate the money for the player
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                //calculate the total manpower for a player
                if (board[i, j].IsVictoryPoint && board[i, j].OwnerName == p_player.Name)
                {
                    // Occupied VPs (original owner set) use occupied values; others use overrides
                    // when nonzero, else the tile's own figures.
                    if (!string.IsNullOrEmpty(board[i, j].OriginalCountryOwner))
                    {
                        money += board[i, j].OccupiedMoneyProductionPerTurn;
                        playerManpowerTotal += board[i, j].OccupiedManpower;
                    }
                    else
                    {
                        if (board[i, j].EditorOverwrite_income != 0)
                        {
                            money += board[i, j].EditorOverwrite_income;
                        }
                        else
                        {
                            money += board[i, j].MoneyProductionPerTurn;
                        }

                        if (board[i, j].EditorOverwrite_manpower != 0)
                        {
                            playerManpowerTotal += board[i, j].EditorOverwrite_manpower;
                        }
                        else
                        {
                            playerManpowerTotal += board[i, j].Manpower;
                        }
                    }
                }
            }
        }
        // Example: supply 8000 and 9500 used show -1500 available.
        int playerManpowerAvailable = playerManpowerTotal - playerManpowerUsed;


        // Positive values get a '+' sign: income 120 and upkeep -45 show '+120', '-45' and a
        // current income of '+75'. A current income of 0 or less is shown unsigned, e.g. '-5'.
        GameObject text = UIManager.ShowMessage(
            StaticClass.GetLocalizedCountry(p_player.Country).ToUpper() + "\n" +
            "---------------------------- \n" +
            LocalizationManager.Translate("txt-income summary") + ": \n" +
            LocalizationManager.Translate("txt-base income") + (money > 0 ? "+" + money : (object)money) + "\n" +
            LocalizationManager.Translate("txt-units upkeep") + ": " + upkeepCost + "\n" +
            LocalizationManager.Translate("txt-current income") + ((money + upkeepCost) <= 0 ? (object)(money + upkeepCost) : "+" + (money + upkeepCost)) + "\n" +
            "---------------------------- \n" +

            LocalizationManager.Translate("tggl-manpower") + ": " + StaticClass.GetManpowerForUI(playerManpowerUsed) + " / " + StaticClass.GetManpowerForUI(playerManpowerTotal) + " (" + StaticClass.GetManpowerForUI(playerManpowerAvailable) + ")"
            , 5f);

        // Message boxes are set to a height of 150.
        text.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 150);

        // Two more copies of the same message are stacked under the first, each with its button
        // hidden and raycasts off on an image.
        GameObject text2 = UIManager.ShowMessage(
            StaticClass.GetLocalizedCountry(p_player.Country).ToUpper() + "\n" +
            "---------------------------- \n" + 
            LocalizationManager.Translate("txt-income summary") + ": \n" +
            LocalizationManager.Translate("txt-base income") + (money > 0 ? "+" + money : (object)money) + "\n" +
            LocalizationManager.Translate("txt-units upkeep") + ": " + upkeepCost + "\n" +
            LocalizationManager.Translate("txt-current income") + ((money + upkeepCost) <= 0 ? (object)(money + upkeepCost) : "+" + (money + upkeepCost)) + "\n" +
            "---------------------------- \n" +

            LocalizationManager.Translate("tggl-manpower") + ": " + StaticClass.GetManpowerForUI(playerManpowerUsed) + " / " + StaticClass.GetManpowerForUI(playerManpowerTotal) + " (" + StaticClass.GetManpowerForUI(playerManpowerAvailable) + ")"
            , 5f);
        text2.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 150);
        // The copies keep no button of their own.
        text2.GetComponentInChildren<Button>().gameObject.SetActive(false);
        text2.GetComponentInChildren<Image>().raycastTarget = false;

        GameObject text3 = UIManager.ShowMessage(
            StaticClass.GetLocalizedCountry(p_player.Country).ToUpper() + "\n" +
            "---------------------------- \n" +
            LocalizationManager.Translate("txt-income summary") + ": \n" +
            LocalizationManager.Translate("txt-base income") + (money > 0 ? "+" + money : (object)money) + "\n" +
            LocalizationManager.Translate("txt-units upkeep") + ": " + upkeepCost + "\n" +
            LocalizationManager.Translate("txt-current income") + ((money + upkeepCost) <= 0 ? (object)(money + upkeepCost) : "+" + (money + upkeepCost)) + "\n" +
            "---------------------------- \n" +

            LocalizationManager.Translate("tggl-manpower") + ": " + StaticClass.GetManpowerForUI(playerManpowerUsed) + " / " + StaticClass.GetManpowerForUI(playerManpowerTotal) + " (" + StaticClass.GetManpowerForUI(playerManpowerAvailable) + ")"
            , 5f);
        text3.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 150);
        text3.GetComponentInChildren<Button>().gameObject.SetActive(false);
        text3.GetComponentInChildren<Image>().raycastTarget = false;

        // As children of the first message, the copies draw on top of it.
        text2.transform.SetParent(text.transform);
        // The first message's button is then moved into the last copy, so it draws above both
        // copies and the copies do not catch its clicks.
        text3.transform.SetParent(text.transform);

        //switch parent and children
        text.GetComponentInChildren<Button>().transform.SetParent(text3.transform);
    }

    /// <summary>
    /// Destroys and rebuilds one PlayerSlotMapEditor per player in list order, filling each from
    /// the player without notification and wiring its callbacks. Destroy takes effect at the end of
    /// the frame, so old slots are still found by GetComponentsInChildren until then.
    /// </summary>
    void RefreshListOfPlayerSlots()
    {
        //refresh playerslot holder
        foreach (PlayerSlotMapEditor playerSlotInstance in listOfPlayersContainer.GetComponentsInChildren<PlayerSlotMapEditor>())
        {
            Destroy(playerSlotInstance.gameObject);
        }

        // Slot order follows listOfPlayers, which is the play order.
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            // New slot is parented under the list container.
            PlayerSlotMapEditor playerSlotInstance = Instantiate(_playerSlot_prefab, listOfPlayersContainer);
            playerSlotInstance.Setup(player);

            // Play order field shows the list index; editing it calls ReOrderPlayers on every
            // change.
            playerSlotInstance.playOrder_inputfield.SetTextWithoutNotify(GameData.GetInstance().listOfPlayers.IndexOf(player).ToString());
            // Lambdas capture this iteration's player and slot, since each foreach iteration has
            // its own variable.
            playerSlotInstance.playOrder_inputfield.onValueChanged.AddListener(delegate { ReOrderPlayers(player, playerSlotInstance.playOrder_inputfield); });

            // Selection, info and removal buttons act on this slot's player.
            playerSlotInstance.playerSelection_button.onClick.AddListener(() => SelectPlayer(player));
            playerSlotInstance.info_button.onClick.AddListener(() => ShowPlayerInfos(player));

            playerSlotInstance.removePlayer_button.onClick.AddListener(() => RemovePlayer(player));

            playerSlotInstance.playingFirst_toggle.onValueChanged.AddListener(delegate { SetPlaysFirst(player); });
            playerSlotInstance.AI_toggle.onValueChanged.AddListener(delegate { SetPlayerAsComputer(player); });
            playerSlotInstance.startIncome_inputfield.SetTextWithoutNotify(player.MoneyAmount.ToString());
            playerSlotInstance.startIncome_inputfield.onValueChanged.AddListener(delegate { SetMoneyAmount(playerSlotInstance.startIncome_inputfield, player); });
            playerSlotInstance.fixedIncome_inputfield.SetTextWithoutNotify(player.FixedIncome.ToString());
            playerSlotInstance.fixedIncome_inputfield.onValueChanged.AddListener(delegate { ChangePlayerFixedIncome(playerSlotInstance.fixedIncome_inputfield, player); });
            playerSlotInstance.startHQpoints_inputfield.SetTextWithoutNotify(player.HighCommandPoints.ToString());
            playerSlotInstance.startHQpoints_inputfield.onValueChanged.AddListener(delegate { ChangePlayerHQpoints(playerSlotInstance.startHQpoints_inputfield, player); });

            //country:
            foreach (string c in MainMenu.listOfAllCountries)
            {
                // Options are localized names in MainMenu.listOfAllCountries order.
                playerSlotInstance.country_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(c)));
            }

            // Dropdown index follows MainMenu.listOfAllCountries, which SetCountryForPlayer relies
            // on to decode the choice.
            playerSlotInstance.country_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByLocalizedName(player.Country, MainMenu.listOfAllCountries));
            playerSlotInstance.country_dropdown.RefreshShownValue();
            playerSlotInstance.country_dropdown.onValueChanged.AddListener(delegate { SetCountryForPlayer(player, playerSlotInstance.country_dropdown); });

            //faction:
            foreach (string faction in MainMenu.listOfAllFactions)
            {
                playerSlotInstance.faction_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(faction)));
            }
            // The player's own country is appended as one more faction option after the shared
            // factions; SetFactionForPlayer builds the same list to decode the index.
            if (!string.IsNullOrEmpty(player.Country))
            {
                playerSlotInstance.faction_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(player.Country)));
            }

            // The current faction is looked up in the shared faction list.
            playerSlotInstance.faction_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByLocalizedName(player.Faction, MainMenu.listOfAllFactions));
            playerSlotInstance.faction_dropdown.onValueChanged.AddListener(delegate { SetFactionForPlayer(player, playerSlotInstance.faction_dropdown); });

            //ideology dropdown:
            foreach (string ideology in MainMenu.listOfAllIdeologies)
            {
                playerSlotInstance.ideology_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedIdeology(ideology)));
            }
            // Ideology options follow MainMenu.listOfAllIdeologies, the list SetIdeologyForPlayer
            // indexes.
            playerSlotInstance.ideology_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByLocalizedName(player.Ideology, MainMenu.listOfAllIdeologies));
            playerSlotInstance.ideology_dropdown.onValueChanged.AddListener(delegate { SetIdeologyForPlayer(player, playerSlotInstance.ideology_dropdown); });
        }
    }

    /// <summary>
    /// Moves a player to the typed position in listOfPlayers, which is the play order. Non-numeric
    /// or out-of-range input puts the current index back into the field. Runs on every change and
    /// rebuilds all slots.
    /// </summary>
    void ReOrderPlayers(Player p_player, TMP_InputField p_TMP_InputField)
    {
        int i;
        if (!int.TryParse(p_TMP_InputField.text, out i))
        {
            p_TMP_InputField.SetTextWithoutNotify(GameData.GetInstance().listOfPlayers.IndexOf(p_player).ToString());
            return;
        }
        // Valid positions are 0..Count-1.
        if (i >= GameData.GetInstance().listOfPlayers.Count || i < 0)
        {
            p_TMP_InputField.SetTextWithoutNotify(GameData.GetInstance().listOfPlayers.IndexOf(p_player).ToString());
            return;
        }
        // Example: [A, B, C] with A set to 2 becomes [B, C, A].
        GameData.GetInstance().listOfPlayers.Remove(p_player);
        GameData.GetInstance().listOfPlayers.Insert(i, p_player);

        RefreshListOfPlayerSlots();
    }

    /// <summary>
    /// Clears IsPlayingFirst on every player and sets it on those matching this name, so a single
    /// name plays first; clicking the current first player keeps it first.
    /// </summary>
    public void SetPlaysFirst(Player p_player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            // Reset happens before the match check, so the negation below always yields true.
            p.IsPlayingFirst = false;
            if (p_player.Name == p.Name)
            {
                p.IsPlayingFirst = !p.IsPlayingFirst;
            }
        }

        foreach (PlayerSlotMapEditor player in listOfPlayersContainer.GetComponentsInChildren<PlayerSlotMapEditor>())
        {
            player.RefreshPlayingFirst();
        }
    }
    /// <summary>
    /// Flips the computer flag on every player matching this name.
    /// </summary>
    public void SetPlayerAsComputer(Player p_player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            if (p_player.Name == p.Name)
            {
                p.IsComputer = !p.IsComputer;
            }
        }
    }

    /// <summary>
    /// Sets the player's country from the dropdown index into MainMenu.listOfAllCountries, then
    /// refreshes everything drawn from it: flags on its VPs, counter backgrounds of its units, the
    /// slot list and the border colours.
    /// </summary>
    public void SetCountryForPlayer(Player p_player, TMP_Dropdown p_Dropdown)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // SetflagForVP draws on selectedPlacedTile, so the selection is borrowed for each owned VP
        // and restored afterwards.
        GameObject selectedTile_BACKUP = selectedPlacedTile;

        // Country must be set before the flags and backgrounds below are redrawn from it.
        p_player.Country = MainMenu.listOfAllCountries.ElementAt(p_Dropdown.value);

        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                if (GameData.GetInstance().map.TilesTable[i, j].IsVictoryPoint && GameData.GetInstance().map.TilesTable[i, j].OwnerName == p_player.Name)
                {
                    selectedPlacedTile = TableOfAllTiles[i, j].gameObject;
                    SetflagForVP(p_player);
                }
                // Counter backgrounds depend on the owner's country.
                if (GameData.GetInstance().map.TilesTable[i, j].AirUnit != null)
                {
                    if (GameData.GetInstance().map.TilesTable[i, j].AirUnit.OwnerName == p_player.Name)
                    {
                        TableOfAllTiles[i, j].airUnitGO.GetComponent<SpriteRenderer>().sprite = StaticClass.GetUnitBackground(GameData.GetInstance().map.TilesTable[i, j].AirUnit);
                    }
                }
                if (GameData.GetInstance().map.TilesTable[i, j].GroundUnit != null)
                {
                    if (GameData.GetInstance().map.TilesTable[i, j].GroundUnit.OwnerName == p_player.Name)
                    {
                        TableOfAllTiles[i, j].groundUnitGO.GetComponent<SpriteRenderer>().sprite = StaticClass.GetUnitBackground(GameData.GetInstance().map.TilesTable[i, j].GroundUnit);
                    }
                }
            }
        }
        // Restores whatever tile was selected before the loop.
        selectedPlacedTile = selectedTile_BACKUP;

        // Slots are rebuilt to show the new country, and borders recoloured from it.
        RefreshListOfPlayerSlots();
        GenerateBorders();
    }

    /// <summary>
    /// Decodes the index against the same list the slot built: shared factions, then the player's
    /// country.
    /// </summary>
    void SetFactionForPlayer(Player p_player, TMP_Dropdown p_Dropdown)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Copy, so the shared faction list is not changed.
        List<string> AllFactions = new List<string>(MainMenu.listOfAllFactions);
        AllFactions.Add(p_player.Country);
        p_player.Faction = AllFactions[p_Dropdown.value];
    }

    /// <summary>
    /// Index maps into MainMenu.listOfAllIdeologies, the order the dropdown was filled in.
    /// </summary>
    void SetIdeologyForPlayer(Player p_player, TMP_Dropdown p_Dropdown)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        p_player.Ideology = MainMenu.listOfAllIdeologies[p_Dropdown.value];
    }
    /// <summary>
    /// Flips the campaign flag and shows the campaign box only for campaigns.
    /// </summary>
    public void SetIsCampaign_Toggle()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.IsCampaign = !GameData.GetInstance().map.IsCampaign;
        campaignBox.SetActive(GameData.GetInstance().map.IsCampaign);
    }
    /// <summary>
    /// Like the other toggle handlers, flips the stored flag without reading the Toggle's state.
    /// </summary>
    public void SetDisableResearch_Toggle()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.DisableResearch = !GameData.GetInstance().map.DisableResearch;
    }
    public void SetDisableManpower_Toggle()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.DisableManpower = !GameData.GetInstance().map.DisableManpower;
    }
    public void SetDisableUpkeep_Toggle()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.DisableUpkeep = !GameData.GetInstance().map.DisableUpkeep;
    }

    public void SetDisablePurchases_Toggle()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.DisablePurchases = !GameData.GetInstance().map.DisablePurchases;
    }
    public void SetCircularMap_Toggle()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.CircularMap = !GameData.GetInstance().map.CircularMap;
    }

    public void SetIsOfficial_Toggle()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.IsOfficial = !GameData.GetInstance().map.IsOfficial;
    }

    public void SetDisabledWeather_Toggle()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.DisableWeather = !GameData.GetInstance().map.DisableWeather;
    }

    #region RESIZE MAP

    /// <summary>
    /// Removes inputTile columns from the right edge. Valid input is 1..SizeX-1; anything else
    /// shows the resize error. A backup save runs first, then the kept columns are copied with
    /// unchanged coordinates and SaveBackupMapResize saves and reloads.
    /// </summary>
    public void RemoveTilesRIGHT()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // int.Parse throws on empty or non-numeric text, before any validation.
        int inputTile = int.Parse(newSizeRIGHT.text);

        // At least one column must remain.
        if (!(0 < inputTile && inputTile < GameData.GetInstance().map.SizeX))
        {
            errorPanel.SetActive(true);
            error_Description.color = Color.red;
            error_Description.text = LocalizationManager.Translate("error-invalid input resize");
            return;
        }

        // Backup written under '<mapName>_backup' before the table changes.
        GameData.GetInstance().Save(MapEditorMenu.mapName + "_backup");
        // Kept columns are 0..SizeX-inputTile-1, so their coordinates need no update.
        Tile[,] mapTileTable = new Tile[GameData.GetInstance().map.SizeX - inputTile, GameData.GetInstance().map.SizeY];

        for (int i = 0; i < mapTileTable.GetLength(0); i++)
        {
            for (int j = 0; j < mapTileTable.GetLength(1); j++)
            {
                mapTileTable[i, j] = GameData.GetInstance().map.TilesTable[i, j];
            }
        }

        // Size fields are taken from the new table so they always match it.
        GameData.GetInstance().map.TilesTable = mapTileTable;
        GameData.GetInstance().map.SizeX = mapTileTable.GetLength(0);
        GameData.GetInstance().map.SizeY = mapTileTable.GetLength(1);
        // Saves, rebuilds objectives and unit lists, and reloads the scene, which rebuilds every
        // tile object.
        SaveBackupMapResize();
    }
    /// <summary>
    /// Removes columns from the left edge, shifting the rest left.
    /// </summary>
    public void RemoveTilesLEFT()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        int inputTile = int.Parse(newSizeLEFT.text);

        if (!(0 < inputTile && inputTile < GameData.GetInstance().map.SizeX))
        {
            errorPanel.SetActive(true);
            error_Description.color = Color.red;
            error_Description.text = LocalizationManager.Translate("error-invalid input resize");
            return;
        }

        GameData.GetInstance().Save(MapEditorMenu.mapName + "_backup");

        // The count is rounded up to even so every kept column keeps its parity, which decides its
        // half-row offset and neighbour layout. Example: removing 3 from 20 columns removes 4, and
        // old column 4 becomes column 0.
        if (inputTile % 2 != 0)
        {
            inputTile = inputTile + 1;
        }

        Tile[,] mapTileTable = new Tile[GameData.GetInstance().map.SizeX - inputTile, GameData.GetInstance().map.SizeY];

        for (short i = 0; i < mapTileTable.GetLength(0); i++)
        {
            for (short j = 0; j < mapTileTable.GetLength(1); j++)
            {
                // Shifted tiles get new coordinates to match their new cells.
                mapTileTable[i, j] = GameData.GetInstance().map.TilesTable[i + inputTile, j];
                //set pos
                mapTileTable[i, j].PosX = i;
                mapTileTable[i, j].PosY = j;
            }
        }

        GameData.GetInstance().map.TilesTable = mapTileTable;
        GameData.GetInstance().map.SizeX = mapTileTable.GetLength(0);
        GameData.GetInstance().map.SizeY = mapTileTable.GetLength(1);
        SaveBackupMapResize();
    }
    /// <summary>
    /// Removes the inputTile rows with the highest y indices, which are drawn highest; the
    /// remaining tiles keep their coordinates.
    /// </summary>
    public void RemoveTilesUP()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        int inputTile = int.Parse(newSizeUP.text);

        if (!(0 < inputTile && inputTile < GameData.GetInstance().map.SizeY))
        {
            errorPanel.SetActive(true);
            error_Description.color = Color.red;
            error_Description.text = LocalizationManager.Translate("error-invalid input resize");
            return;
        }

        GameData.GetInstance().Save(MapEditorMenu.mapName + "_backup");
        Tile[,] mapTileTable = new Tile[GameData.GetInstance().map.SizeX, GameData.GetInstance().map.SizeY - inputTile];

        for (int i = 0; i < mapTileTable.GetLength(0); i++)
        {
            for (int j = 0; j < mapTileTable.GetLength(1); j++)
            {
                mapTileTable[i, j] = GameData.GetInstance().map.TilesTable[i, j];
            }
        }

        GameData.GetInstance().map.TilesTable = mapTileTable;
        GameData.GetInstance().map.SizeX = mapTileTable.GetLength(0);
        GameData.GetInstance().map.SizeY = mapTileTable.GetLength(1);
        SaveBackupMapResize();
    }
    /// <summary>
    /// Removes the lowest rows and shifts the rest down: with 3 removed, old row 3 becomes row 0
    /// and every kept tile gets new coordinates.
    /// </summary>
    public void RemoveTilesDOWN()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        int inputTile = int.Parse(newSizeDOWN.text);

        if (!(0 < inputTile && inputTile < GameData.GetInstance().map.SizeY))
        {
            errorPanel.SetActive(true);
            error_Description.color = Color.red;
            error_Description.text = LocalizationManager.Translate("error-invalid input resize");
            return;
        }

        GameData.GetInstance().Save(MapEditorMenu.mapName + "_backup");
        Tile[,] mapTileTable = new Tile[GameData.GetInstance().map.SizeX, GameData.GetInstance().map.SizeY - inputTile];

        for (short i = 0; i < mapTileTable.GetLength(0); i++)
        {
            for (short j = 0; j < mapTileTable.GetLength(1); j++)
            {
                // Source row is offset by the removed count.
                mapTileTable[i, j] = GameData.GetInstance().map.TilesTable[i, j + inputTile];
                //set pos
                mapTileTable[i, j].PosX = i;
                mapTileTable[i, j].PosY = j;
            }
        }

        GameData.GetInstance().map.TilesTable = mapTileTable;
        GameData.GetInstance().map.SizeX = mapTileTable.GetLength(0);
        GameData.GetInstance().map.SizeY = mapTileTable.GetLength(1);
        SaveBackupMapResize();
    }

    /// <summary>
    /// Inserts inputTile Sea rows at y 0 and shifts existing rows up by that count. Any positive
    /// count is accepted; 0 or less shows the resize error.
    /// </summary>
    public void AddTilesDOWN()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        int inputTile = int.Parse(newSizeDOWN.text);

        if (inputTile <= 0)
        {
            errorPanel.SetActive(true);
            error_Description.color = Color.red;
            error_Description.text = LocalizationManager.Translate("error-invalid input resize");
            return;
        }

        GameData.GetInstance().Save(MapEditorMenu.mapName + "_backup");
        Tile[,] mapTileTable = new Tile[GameData.GetInstance().map.SizeX, GameData.GetInstance().map.SizeY + inputTile];

        for (short i = 0; i < mapTileTable.GetLength(0); i++)
        {
            for (short j = 0; j < mapTileTable.GetLength(1); j++)
            {
                // New rows fill the low indices; old row 0 moves to row inputTile.
                if (j < inputTile)
                {
                    // New tiles are Summer Sea with MP cost 1 and no damage modifier.
                    mapTileTable[i, j] = new Tile { PosX = i, PosY = j, DamageModificator = 0, MPCost = 1, Season = "Summer", Name = "Sea", Type = "Sea" };
                }
                else
                {
                    mapTileTable[i, j] = GameData.GetInstance().map.TilesTable[i, j - inputTile];
                    //set pos
                    mapTileTable[i, j].PosX = i;
                    mapTileTable[i, j].PosY = j;
                }
            }
        }

        GameData.GetInstance().map.TilesTable = mapTileTable;
        GameData.GetInstance().map.SizeX = mapTileTable.GetLength(0);
        GameData.GetInstance().map.SizeY = mapTileTable.GetLength(1);
        SaveBackupMapResize();
    }
    /// <summary>
    /// Appends Sea rows above the existing ones; existing tiles keep their coordinates.
    /// </summary>
    public void AddTilesUP()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        int inputTile = int.Parse(newSizeUP.text);

        if (inputTile <= 0)
        {
            errorPanel.SetActive(true);
            error_Description.color = Color.red;
            error_Description.text = LocalizationManager.Translate("error-invalid input resize");
            return;
        }
        GameData.GetInstance().Save(MapEditorMenu.mapName + "_backup");

        Tile[,] mapTileTable = new Tile[GameData.GetInstance().map.SizeX, GameData.GetInstance().map.SizeY + inputTile];

        for (short i = 0; i < mapTileTable.GetLength(0); i++)
        {
            for (short j = 0; j < mapTileTable.GetLength(1); j++)
            {
                // Old rows keep their indices; everything from the old SizeY upward is new Sea.
                if (j < GameData.GetInstance().map.SizeY)
                {
                    mapTileTable[i, j] = GameData.GetInstance().map.TilesTable[i, j];
                }
                else
                {
                    mapTileTable[i, j] = new Tile { PosX = i, PosY = j, DamageModificator = 0, MPCost = 1, Season = "Summer", Name = "Sea", Type = "Sea" };
                }
            }
        }

        GameData.GetInstance().map.TilesTable = mapTileTable;
        GameData.GetInstance().map.SizeX = mapTileTable.GetLength(0);
        GameData.GetInstance().map.SizeY = mapTileTable.GetLength(1);
        SaveBackupMapResize();
    }
    /// <summary>
    /// Appends Sea columns on the right; existing tiles keep their coordinates.
    /// </summary>
    public void AddTilesRIGHT()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        int inputTile = int.Parse(newSizeRIGHT.text);

        if (inputTile <= 0)
        {
            errorPanel.SetActive(true);
            error_Description.color = Color.red;
            error_Description.text = LocalizationManager.Translate("error-invalid input resize");
            return;
        }

        GameData.GetInstance().Save(MapEditorMenu.mapName + "_backup");
        Tile[,] mapTileTable = new Tile[GameData.GetInstance().map.SizeX + inputTile, GameData.GetInstance().map.SizeY];

        for (short i = 0; i < mapTileTable.GetLength(0); i++)
        {
            for (short j = 0; j < mapTileTable.GetLength(1); j++)
            {
                if (i < GameData.GetInstance().map.SizeX)
                {
                    mapTileTable[i, j] = GameData.GetInstance().map.TilesTable[i, j];
                }
                else
                {
                    mapTileTable[i, j] = new Tile { PosX = i, PosY = j, DamageModificator = 0, MPCost = 1, Season = "Summer", Name = "Sea", Type = "Sea" };
                }
            }
        }

        GameData.GetInstance().map.TilesTable = mapTileTable;
        GameData.GetInstance().map.SizeX = mapTileTable.GetLength(0);
        GameData.GetInstance().map.SizeY = mapTileTable.GetLength(1);
        SaveBackupMapResize();
    }
    /// <summary>
    /// Prepends Sea columns on the left, shifting existing columns right.
    /// </summary>
    public void AddTilesLEFT()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        int inputTile = int.Parse(newSizeLEFT.text);

        if (inputTile <= 0)
        {
            errorPanel.SetActive(true);
            error_Description.color = Color.red;
            error_Description.text = LocalizationManager.Translate("error-invalid input resize");
            return;
        }

        GameData.GetInstance().Save(MapEditorMenu.mapName + "_backup");
        // Rounded up to even for the same parity reason as RemoveTilesLEFT: asking for 1 column
        // adds 2.
        if (inputTile % 2 != 0)
        {
            inputTile = inputTile + 1;
        }

        Tile[,] mapTileTable = new Tile[GameData.GetInstance().map.SizeX + inputTile, GameData.GetInstance().map.SizeY];

        for (short i = 0; i < mapTileTable.GetLength(0); i++)
        {
            for (short j = 0; j < mapTileTable.GetLength(1); j++)
            {
                // The first inputTile columns are new Sea; old column 0 moves to column inputTile
                // with updated coordinates.
                if (i < inputTile)
                {
                    mapTileTable[i, j] = new Tile { PosX = i, PosY = j, DamageModificator = 0, MPCost = 1, Season = "Summer", Name = "Sea", Type = "Sea" };
                }
                else
                {
                    mapTileTable[i, j] = GameData.GetInstance().map.TilesTable[i - inputTile, j];
                    //set pos
                    mapTileTable[i, j].PosX = i;
                    mapTileTable[i, j].PosY = j;
                }
            }
        }
        GameData.GetInstance().map.TilesTable = mapTileTable;
        GameData.GetInstance().map.SizeX = mapTileTable.GetLength(0);
        GameData.GetInstance().map.SizeY = mapTileTable.GetLength(1);
        SaveBackupMapResize();
    }
    /// <summary>
    /// Rebuilds the objectives and the players' units after a resize, saves the map and reloads the editor scene
    /// </summary>
    void SaveBackupMapResize()
    {//first, keep the VPs to be held and kill goals that are still on the map
        // Copy taken before the list is replaced; entries are matched by Tile reference, so only
        // objectives whose tile object is still in the table come back.
        Dictionary<Tile, string> backup_listOfVPThatNeedsToBeHeld = new Dictionary<Tile, string>(GameData.GetInstance().map.listOfVPThatNeedsToBeHeld);
        // A resized map is no longer marked official.
        GameData.GetInstance().map.IsOfficial = false;

        // Both objective lists restart empty and are refilled from the resized table.
        GameData.GetInstance().map.listOfVPThatNeedsToBeHeld = new Dictionary<Tile, string>();
        GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled = new Dictionary<Unit, bool>();

        int width = GameData.GetInstance().map.SizeX;
        int height = GameData.GetInstance().map.SizeY;
        Tile[,] tileTable = GameData.GetInstance().map.TilesTable;

        // Full scan of the resized table.
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // The sides recorded for surviving tiles are kept.
                foreach (KeyValuePair<Tile, string> pair in backup_listOfVPThatNeedsToBeHeld)
                {
                    if (pair.Key == tileTable[i, j])
                    {
                        GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.Add(tileTable[i, j], pair.Value);
                    }
                }

                // Kill goals are rebuilt from units still on the board, each marked as not yet
                // killed.
                if (tileTable[i, j].AirUnit != null && tileTable[i, j].AirUnit.IsKillGoal)
                {
                    GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Add(tileTable[i, j].AirUnit, false);
                }
                if (tileTable[i, j].GroundUnit != null && tileTable[i, j].GroundUnit.IsKillGoal)
                {
                    GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Add(tileTable[i, j].GroundUnit, false);
                }
            }
        }

        //find the units that are no more on current map
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            //we store the units map, that will not be destroyed
            List<Unit> units = new List<Unit>();
            // Units on tiles that were cut away are not collected, so they drop out of their
            // owner's list.
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (tileTable[i, j].GroundUnit != null && tileTable[i, j].GroundUnit.OwnerName == p.Name)
                    {
                        units.Add(tileTable[i, j].GroundUnit);
                    }
                    if (tileTable[i, j].AirUnit != null && tileTable[i, j].AirUnit.OwnerName == p.Name)
                    {
                        units.Add(tileTable[i, j].AirUnit);
                    }
                }
            }

            //then we store the reserve units
            foreach (Unit unit in p.ListOfUnits)
            {
                // Reserve units are kept whatever the resize.
                if (unit.IsReserve)
                {
                    units.Add(unit);
                }
            }
            //we rebuild the player's list of unit with the new list.
            p.ListOfUnits = new List<Unit>();
            // OwnerName is rewritten to the player's name on every kept unit, reserves included.
            foreach (Unit unit in units)
            {
                unit.OwnerName = p.Name;
                p.ListOfUnits.Add(unit);
            }
        }

        // A map that was never saved has no file yet: it is first saved under mapName and
        // selectedMap is pointed at Maps/<mapName>.sav.
        if (MainMenu.selectedMap == null)
		{
			GameData.GetInstance().Save(MapEditorMenu.mapName);
			MainMenu.selectedMap = new FileInfo(Application.persistentDataPath + "/Maps/" + MapEditorMenu.mapName + ".sav");
		}

		// Saves again under the selected map's file name, passing its FileInfo.
		GameData.GetInstance().Save(Path.GetFileNameWithoutExtension(MainMenu.selectedMap.FullName), MainMenu.selectedMap);
        // Makes the reloaded scene's Awake load this saved file, rebuilding every tile object at
        // the new size.
        MapEditorMenu.isLoadedMapEditor = true;
        UIManager.isUIOpen = false;
        // Reloading replaces this editor instance with a new one.
        SceneManager.LoadScene("MapEditor");
    }
    #endregion

    /// <summary>
    /// Opens the text editor for one scenario text (introduction, victory or defeat). The same
    /// button, or any button while none has been chosen yet, toggles the panel; a different button
    /// keeps the panel open, opening it if closed, and switches the text.
    /// </summary>
    public void ManageScenarioDescription(string p_value)
    {
        // First use, or a second press of the same button, toggles visibility.
        if (string.IsNullOrEmpty(_selectedTextEdition)
            || (p_value == _selectedTextEdition))
        {
            scenarioDescription_panel.SetActive(!scenarioDescription_panel.activeSelf);
        }
        else if (p_value != _selectedTextEdition)
        {
            if (!scenarioDescription_panel.activeSelf)
            {
                scenarioDescription_panel.SetActive(!scenarioDescription_panel.activeSelf);
            }
        }

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        selectedTileGO = null;

        _selectedTextEdition = p_value;

        // Option 0 stands for the map-wide text; one option per player follows in list order.
        playerListScenarioTexts_dropdown.options = new List<TMP_Dropdown.OptionData>()
            {
                new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry("None"))
            };
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            playerListScenarioTexts_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(p.Country)));
        }

        // Always restarts on the map-wide entry.
        playerListScenarioTexts_dropdown.SetValueWithoutNotify(0);
        playerListScenarioTexts_dropdown.RefreshShownValue();

        // Loads the chosen text into the fields.
        RefreshScenarioTextValues();
    }

    /// <summary>
    /// Writes the field back to the map or to the chosen player for the text being edited; the
    /// scenario name is stored only for the introduction. Unknown modes do nothing.
    /// </summary>
    public void SetScenarioNameAndDescription()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        switch (_selectedTextEdition)
        {
            case "introduction":
                {
                    GameData.GetInstance().map.ScenarioName = scenarioName_InputField.text;

                    // Option 0 edits the map-wide text; option k edits listOfPlayers[k - 1].
                    if (playerListScenarioTexts_dropdown.value == 0)
                    {
                        GameData.GetInstance().map.ScenarioDescription = scenarioDescription_InputField.text;
                    }
                    else
                    {
                        // Per-player introduction, used instead of the map-wide one for that
                        // player.
                        GameData.GetInstance().listOfPlayers[playerListScenarioTexts_dropdown.value - 1].ScenarioDescription = scenarioDescription_InputField.text;
                    }
                }
                break;

            case "victory":
                {
                    if (playerListScenarioTexts_dropdown.value == 0)
                    {
                        GameData.GetInstance().map.ScenarioVictoryText = scenarioDescription_InputField.text;
                    }
                    else
                    {
                        GameData.GetInstance().listOfPlayers[playerListScenarioTexts_dropdown.value - 1].ScenarioVictoryText = scenarioDescription_InputField.text;
                    }
                }
                break;

            case "defeat":
                {
                    if (playerListScenarioTexts_dropdown.value == 0)
                    {
                        GameData.GetInstance().map.ScenarioDefeatText = scenarioDescription_InputField.text;
                    }
                    else
                    {
                        GameData.GetInstance().listOfPlayers[playerListScenarioTexts_dropdown.value - 1].ScenarioDefeatText = scenarioDescription_InputField.text;
                    }
                }
                break;

            default:
                {
                    return;
                }
        }
    }

    /// <summary>
    /// Loads the text for the current mode and dropdown entry into the fields without notifying;
    /// the name field is shown only for the introduction.
    /// </summary>
    public void RefreshScenarioTextValues()
    {
        switch (_selectedTextEdition)
        {
            case "introduction":
                {
                    scenarioName_InputField.SetTextWithoutNotify(GameData.GetInstance().map.ScenarioName);
                    scenarioName_InputField.gameObject.SetActive(true);
                    // Same index rule as SetScenarioNameAndDescription.
                    if (playerListScenarioTexts_dropdown.value == 0)
                    {
                        scenarioDescription_InputField.SetTextWithoutNotify(GameData.GetInstance().map.ScenarioDescription);
                    }
                    else
                    {
                        scenarioDescription_InputField.SetTextWithoutNotify(GameData.GetInstance().listOfPlayers[playerListScenarioTexts_dropdown.value - 1].ScenarioDescription);
                    }
                }
                break;

            case "victory":
                {
                    scenarioName_InputField.SetTextWithoutNotify("");
                    scenarioName_InputField.gameObject.SetActive(false);
                    if (playerListScenarioTexts_dropdown.value == 0)
                    {
                        scenarioDescription_InputField.SetTextWithoutNotify(GameData.GetInstance().map.ScenarioVictoryText);
                    }
                    else
                    {
                        scenarioDescription_InputField.SetTextWithoutNotify(GameData.GetInstance().listOfPlayers[playerListScenarioTexts_dropdown.value - 1].ScenarioVictoryText);
                    }
                }
                break;
            
            case "defeat":
                {
                    scenarioName_InputField.SetTextWithoutNotify("");
                    scenarioName_InputField.gameObject.SetActive(false);
                    if (playerListScenarioTexts_dropdown.value == 0)
                    {
                        scenarioDescription_InputField.SetTextWithoutNotify(GameData.GetInstance().map.ScenarioDefeatText);
                    }
                    else
                    {
                        scenarioDescription_InputField.SetTextWithoutNotify(GameData.GetInstance().listOfPlayers[playerListScenarioTexts_dropdown.value - 1].ScenarioDefeatText);
                    }
                }
                break;

            default:
                {
                    return;
                }
        }
    }

    /// <summary>
    /// Flips the static isAlwaysWinter flag.
    /// </summary>
    public void ManageIsAlwaysWinter()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        isAlwaysWinter = !isAlwaysWinter;
    }

    public void CloseScenarioDescriptionMenu()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        scenarioDescription_panel.SetActive(false);
    }

    /// <summary>
    /// Fills the four next-map fields from the map, then toggles the campaign panel.
    /// </summary>
    public void ManageCampaignWindows()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        selectedTileGO = null;

        nextMapVictory1_inputfield.SetTextWithoutNotify(GameData.GetInstance().map.NextMap);
        nextMapVictory2_inputfield.SetTextWithoutNotify(GameData.GetInstance().map.NextMap2);
        nextMapDefeat1_inputfield.SetTextWithoutNotify(GameData.GetInstance().map.NextMapDefeat);
        nextMapDefeat2_inputfield.SetTextWithoutNotify(GameData.GetInstance().map.NextMap2Defeat);
        // Toggles rather than opens, so the same button also closes it.
        devMenuPanel.SetActive(!devMenuPanel.activeSelf);
    }

    /// <summary>
    /// Stores the field text as typed; empty text stores an empty name.
    /// </summary>
    public void SetNextMap1()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.NextMap = nextMapVictory1_inputfield.text;
    }

    public void SetNextMap2()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.NextMap2 = nextMapVictory2_inputfield.text;
    }
    public void SetNextMap1Defeat()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.NextMapDefeat = nextMapDefeat1_inputfield.text;
    }

    public void SetNextMap2Defeat()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().map.NextMap2Defeat = nextMapDefeat2_inputfield.text;
    }

    /// <summary>
    /// Toggles the scenario settings panel. It opens only when the description, store, error and
    /// reserve panels are all closed; it then refreshes the player slots and every field and toggle
    /// from the map without firing callbacks, which matters because the toggle handlers flip values
    /// instead of reading them.
    /// </summary>
    public void ManageMapSettingsMenu()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        selectedTileGO = null;

        // Closing path: hides the panel and clears isUIOpen.
        if (scenarioSettings_Panel.activeSelf)
        {
            scenarioSettings_Panel.SetActive(false);
            UIManager.isUIOpen = false;
            return;
        }

        //close the others menus:
        if (!scenarioSettings_Panel.activeSelf && !scenarioDescription_panel.activeSelf && !store_Panel.activeSelf && !errorPanel.activeSelf && !reserve_Panel.activeSelf)
        {
            // Opening path: every control is filled from the current map.
            scenarioSettings_Panel.SetActive(true);
            campaignBox.SetActive(GameData.GetInstance().map.IsCampaign);
            RefreshListOfPlayerSlots();
            yearMap_InputField.SetTextWithoutNotify(GameData.GetInstance().map.Date.Year.ToString());
            monthMap_InputField.SetTextWithoutNotify(GameData.GetInstance().map.Date.Month.ToString());
            dayMap_InputField.SetTextWithoutNotify(GameData.GetInstance().map.Date.Day.ToString());
            XPperScenario_InputField.SetTextWithoutNotify(GameData.GetInstance().map.XPPerScenario.ToString());
            XPperSecondaryVP_InputField.SetTextWithoutNotify(GameData.GetInstance().map.XPperSecondaryVP.ToString());
            baseCoreUnitsValue_InputField.SetTextWithoutNotify(GameData.GetInstance().map.BaseCoreUnitValue.ToString());
            coreUnitsPerRank_InputField.SetTextWithoutNotify(GameData.GetInstance().map.NumberOfNewCoreUnitPerRank.ToString());

            // SetIsOnWithoutNotify keeps the flip-style handlers from running while the toggles
            // are synced.
            isOfficial.SetIsOnWithoutNotify(GameData.GetInstance().map.IsOfficial);
            isCampaign.SetIsOnWithoutNotify(GameData.GetInstance().map.IsCampaign);
            disableManpower.SetIsOnWithoutNotify(GameData.GetInstance().map.DisableManpower);
            disableResearch.SetIsOnWithoutNotify(GameData.GetInstance().map.DisableResearch);
            disableUpkeep.SetIsOnWithoutNotify(GameData.GetInstance().map.DisableUpkeep);
            disablePurchases.SetIsOnWithoutNotify(GameData.GetInstance().map.DisablePurchases);
            
            circularMap_toggle.SetIsOnWithoutNotify(GameData.GetInstance().map.CircularMap);

            snowInWinter_toggle.SetIsOnWithoutNotify(GameData.GetInstance().map.AllowSnowInWinter);

            weatherDisabled_toggle.SetIsOnWithoutNotify(GameData.GetInstance().map.DisableWeather);

            numberOfTurnsToWin_InputField.SetTextWithoutNotify(GameData.GetInstance().map.NumberOfTurnsToWin.ToString());
            damageToWin_InputField.SetTextWithoutNotify(GameData.GetInstance().map.NumberOfDamageToWin.ToString());
            tilesToBombToWin_InputField.SetTextWithoutNotify(GameData.GetInstance().map.NumberOfTilesToBombToWin.ToString());

            // Team dropdowns are refilled from _availableTeamsSecondary with translated labels.
            foreach (TMP_Dropdown dropdown in teamsDropdowns)
            {
                dropdown.ClearOptions();
                foreach (string s in _availableTeamsSecondary)
                {
                    dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate(s)));
                }

                //tile to bomb
                if (dropdown == tilesToBombToWin_dropdown)
                {
                    // The stored faction string picks the matching index; with no match, the
                    // dropdown keeps its current value.
                    for (int i = 0; i < dropdown.options.Count; i++)
                    {
                        if (_availableTeamsSecondary.ElementAt(i) == GameData.GetInstance().map.TilesToBombFaction)
                        {
                            dropdown.SetValueWithoutNotify(i);
                        }
                    }
                }//tilestobomb
                else if (dropdown == damageToWin_dropdown)
                {
                    for (int i = 0; i < dropdown.options.Count; i++)
                    {
                        if (_availableTeamsSecondary.ElementAt(i) == GameData.GetInstance().map.DamageToWinFaction)
                        {
                            dropdown.SetValueWithoutNotify(i);
                        }
                    }
                }
                // Shows the selected option after the list was rebuilt.
                dropdown.RefreshShownValue();
            }

            // Marks UI as open while the settings panel is shown.
            UIManager.isUIOpen = true;
        }
    }

    /// <summary>
    /// Swaps changeable tiles between Summer and Winter. Tiles flagged SeasonNeverChanges, desert
    /// tiles and tiles whose name contains 'jungle' in any case are left alone.
    /// </summary>
    public void ChangeSeasonOfAllTilesOnTheMap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        bool isSummer = false;

        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                if (!TableOfAllTiles[i, j].tile.SeasonNeverChanges && TableOfAllTiles[i, j].tile.Season != "Desert" && !TableOfAllTiles[i, j].tile.Name.ToLower().Contains("jungle"))
                {
                    isSummer = TableOfAllTiles[i, j].tile.Season == "Summer";
                    break;
                }
            }
        }


        // Every eligible tile goes the same way, decided by the sampled season.
        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                if (!TableOfAllTiles[i, j].tile.SeasonNeverChanges && TableOfAllTiles[i, j].tile.Season != "Desert" && !TableOfAllTiles[i, j].tile.Name.ToLower().Contains("jungle"))
                {
                    // To Winter, freezing tiles that can freeze; otherwise to Summer and thawed.
                    if (isSummer)
                    {
                        TableOfAllTiles[i, j].tile.Season = "Winter";
                        if (TableOfAllTiles[i, j].tile.CanFreezeInWinter)
                        {
                            TableOfAllTiles[i, j].tile.isFrozen = true;
                        }
                    }
                    else
                    {
                        TableOfAllTiles[i, j].tile.Season = "Summer";
                        TableOfAllTiles[i, j].tile.isFrozen = false;
                    }

                    // Sprite refreshed from the new season.
                    TableOfAllTiles[i, j].spriteRenderer.sprite = StaticClass.GetTileSprite(TableOfAllTiles[i, j].tile);
                }
            }
        }
    }

    /// <summary>
    /// Starting money for the player; empty means 0, and other text must parse as an int.
    /// </summary>
    public void SetMoneyAmount(TMP_InputField inputField, Player player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (string.IsNullOrEmpty(inputField.text))
        {
            player.MoneyAmount = 0;
            return;
        }
        player.MoneyAmount = int.Parse(inputField.text);
    }

    /// <summary>
    /// Empty stores 0; negative values are reset to 0 in both field and map.
    /// </summary>
    public void SetNumberOfDaysThatGoByPerTurn()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Only exact empty text counts as empty here; whitespace reaches int.Parse.
        if (inputDaysThatGoByPerTurn_InputField.text == "")
        {
            GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn = 0;
            return;
        }
        // int.Parse throws on non-numeric text.
        if (int.Parse(inputDaysThatGoByPerTurn_InputField.text) < 0)
        {
            inputDaysThatGoByPerTurn_InputField.SetTextWithoutNotify("0");
            GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn = 0;
        }
        else
        {
            GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn = int.Parse(inputDaysThatGoByPerTurn_InputField.GetComponent<TMP_InputField>().text);
        }
    }

    /// <summary>
    /// Empty input and negative years are ignored. The month stays unchanged, and the day too unless
    /// it is 29 February in a year without it: then it becomes the 28th, written back to its field.
    /// </summary>
    public void SetMapYear()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (yearMap_InputField.text == "")
        {
            return;
        }
        // int.Parse throws on non-numeric text.
        int year = int.Parse(yearMap_InputField.text);

        // Negative years are ignored, leaving the date unchanged.
        if (year >= 0)
        {
            System.DateTime newDate = new System.DateTime(year, GameData.GetInstance().map.Date.Month, System.Math.Min(GameData.GetInstance().map.Date.Day, System.DateTime.DaysInMonth(year, GameData.GetInstance().map.Date.Month)));
            GameData.GetInstance().map.Date = newDate;
            dayMap_InputField.SetTextWithoutNotify(newDate.Day.ToString());
        }
    }

    /// <summary>
    /// Flattens relief and forests outside deserts: tiles whose name contains Hill, ThinForest,
    /// ThickForest or Bocage become Plain with MP cost 2 and no damage modifier, and their sprite
    /// is refreshed.
    /// </summary>
    public void ResetTerrain()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                //not applied on desert tiles
                if (GameData.GetInstance().map.TilesTable[i, j].Season == "Desert")
                {
                    // Desert tiles are never reset.
                    continue;
                }

                // Substring match, so variants such as 'HillForest' are caught by 'Hill' too.
                if (GameData.GetInstance().map.TilesTable[i, j].Name.Contains("Hill")
                    || GameData.GetInstance().map.TilesTable[i, j].Name.Contains("HillForest")
                    || GameData.GetInstance().map.TilesTable[i, j].Name.Contains("ThinForest")
                    || GameData.GetInstance().map.TilesTable[i, j].Name.Contains("ThickForest")
                    || GameData.GetInstance().map.TilesTable[i, j].Name.Contains("Bocage"))
                {
                    GameData.GetInstance().map.TilesTable[i, j].Name = "Plain";
                    GameData.GetInstance().map.TilesTable[i, j].Type = "Plain";
                    GameData.GetInstance().map.TilesTable[i, j].MPCost = 2;
                    GameData.GetInstance().map.TilesTable[i, j].DamageModificator = 0;
                    TableOfAllTiles[i, j].spriteRenderer.sprite = StaticClass.GetTileSprite(GameData.GetInstance().map.TilesTable[i, j]);
                }
            }
        }
    }
    /// <summary>
    /// Scatters terrain over Plain tiles only, using Unity's random generator seeded in Start.
    /// </summary>
    public void RandomizeTerrain()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                // Any tile not named Plain is left as it is.
                if (GameData.GetInstance().map.TilesTable[i, j].Name != "Plain")
                {
                    continue;
                }

                // Range(0, 101) gives 0..100: 0-1 Hill, 2 HillForest, 3-20 ThinForest, 21-40
                // ThickForest, 41-100 Plain. On desert tiles the HillForest and ThickForest rolls
                // match no branch and the tile stays Plain.
                int rand = UnityEngine.Random.Range(0, 101);
                if (rand <= 1)
                {
                    GameData.GetInstance().map.TilesTable[i, j].Name = "Hill";
                    GameData.GetInstance().map.TilesTable[i, j].Type = "Hill";
                }
                else
                    if (rand > 1 && rand <= 2 && GameData.GetInstance().map.TilesTable[i, j].Season != "Desert")
                {
                    GameData.GetInstance().map.TilesTable[i, j].Name = "HillForest";
                    GameData.GetInstance().map.TilesTable[i, j].Type = "Hill";
                }
                else if (rand > 2 && rand <= 20)
                {
                    GameData.GetInstance().map.TilesTable[i, j].Name = "ThinForest";
                    GameData.GetInstance().map.TilesTable[i, j].Type = "ThinForest";
                }
                else
                    if (rand > 20 && rand <= 40 && GameData.GetInstance().map.TilesTable[i, j].Season != "Desert")
                {
                    GameData.GetInstance().map.TilesTable[i, j].Name = "ThickForest";
                    GameData.GetInstance().map.TilesTable[i, j].Type = "ThickForest";
                }
                else
                    if (rand > 40 && rand <= 100)
                {
                    GameData.GetInstance().map.TilesTable[i, j].Name = "Plain";
                    GameData.GetInstance().map.TilesTable[i, j].Type = "Plain";
                }
                // Sprite refreshed for every Plain tile visited, changed or not.
                TableOfAllTiles[i, j].GetComponent<SpriteRenderer>().sprite = StaticClass.GetTileSprite(GameData.GetInstance().map.TilesTable[i, j]);
            }
        }
    }

    /// <summary>
    /// Applies the right-click action named by the clicked button's GameObject name to the selected
    /// tile, so renaming those buttons in the scene breaks the dispatch. VP actions need a selected
    /// player. Afterwards a tile that is not a VP is removed from every event's VPsToBeLost, and
    /// the panel and tooltip close.
    /// </summary>
    public void SetOwner()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Dispatch key is the name of the UI object that was just clicked.
        _buttonChoice = EventSystem.current.currentSelectedGameObject.name;

        // selectedPlacedTile must be set; every action below works on this tile.
        TileEditorGO s = selectedPlacedTile.GetComponent<TileEditorGO>();

        // Without a selected player the three VP buttons do nothing.
        if (_buttonChoice == "Set Major VP" || _buttonChoice == "Set Normal VP" || _buttonChoice == "Set Secondary VP")
        {
            //check if a player is selected in the dropdown menu
            if (Turns.currPlayer != null)
            {
                // Normal VP: toggles VP status when the tile is not a VP or is already a normal
                // VP, and only if it is unowned or owned by the selected player. A major or
                // secondary VP is turned into a normal one without toggling.
                if (_buttonChoice == "Set Normal VP")
                {
                    if (!s.tile.IsVictoryPoint || (!s.tile.SecondaryObjective && !s.tile.PrimaryObjective))
                    {
                        if (s.tile.ownerPlayer == null || s.tile.OwnerName == Turns.currPlayer.Name)
                        {
                            s.tile.IsVictoryPoint = !s.tile.IsVictoryPoint;
                        }
                    }
                    s.tile.SecondaryObjective = false;
                    s.tile.PrimaryObjective = false;
                }
                else if (_buttonChoice == "Set Major VP")
                {
                    // Major VP: same rule, toggling only a non-VP or a major VP. Clicking it on a
                    // secondary VP keeps the VP and makes it major.
                    if (!s.tile.IsVictoryPoint || s.tile.PrimaryObjective)
                    {
                        if (s.tile.ownerPlayer == null || s.tile.OwnerName == Turns.currPlayer.Name)
                        {
                            s.tile.IsVictoryPoint = !s.tile.IsVictoryPoint;
                        }
                    }
                    s.tile.PrimaryObjective = true;
                    s.tile.SecondaryObjective = false;
                }
                else
                if (_buttonChoice == "Set Secondary VP")
                {
                    // Secondary VP: same pattern, toggling only a non-VP or a secondary VP.
                    if (!s.tile.IsVictoryPoint || s.tile.SecondaryObjective)
                    {
                        if (s.tile.ownerPlayer == null || s.tile.OwnerName == Turns.currPlayer.Name)
                        {
                            s.tile.IsVictoryPoint = !s.tile.IsVictoryPoint;
                        }
                    }
                    s.tile.SecondaryObjective = true;
                    s.tile.PrimaryObjective = false;
                }

                // A VP is claimed for the selected player and gets a flag; otherwise its ownership
                // and flag are removed. Borders are redrawn either way.
                if (s.tile.IsVictoryPoint)
                {
                    s.tile.OwnerName = Turns.currPlayer.Name;
                    s.tile.terrainOwner = Turns.currPlayer;
                    Player foundPlayer;
                    GameData.GetInstance().FindPlayerByName(s.tile.OwnerName, out foundPlayer);
                    s.tile.ownerPlayer = foundPlayer;
                    SetflagForVP(Turns.currPlayer);
                }
                else
                {
                    // Not a VP any more: flag removed and all three owner fields cleared.
                    selectedPlacedTile.GetComponent<TileEditorGO>().DestroyFlag();
                    s.tile.OwnerName = null;
                    s.tile.ownerPlayer = null;
                    s.tile.terrainOwner = null;
                }
                GenerateBorders();
            }
        }
        else
        if (_buttonChoice == "Reset")
        {
            // Reset clears units, city label, flag, VP status, ownership, original owner and both
            // editor overrides.
            s.RemoveUnits();

            // The label is found as the first TextMeshPro under the tile.
            if (s.tile.CityName != null)
            {
                Destroy(selectedPlacedTile.transform.GetComponentInChildren<TextMeshPro>().gameObject);
            }
            s.tile.CityName = null;

            if (s.tile.IsVictoryPoint)
            {
                s.DestroyFlag();
            }
            s.tile.IsVictoryPoint = false;
            s.tile.OwnerName = null;
            s.tile.ownerPlayer = null;
            s.tile.terrainOwner = null;
            s.tile.OriginalCountryOwner = null;
            s.tile.EditorOverwrite_income = 0;
            s.tile.EditorOverwrite_manpower = 0;

            GenerateBorders();
        }
        else
        if (_buttonChoice == "Remove units")
        {
            s.RemoveUnits();
        }
        else
        if (_buttonChoice == "VP to be held")
        {
            s.ManageVPToBeHeld();
        }
        else
        if (_buttonChoice == "Add level")
        {
            // Add level: gives 1 XP at a time until Lvl changes, heals to MaxHP and caps at
            // Unit.MAX_LEVEL. Air and ground units are handled separately, each showing its new
            // level.
            if (s.tile.AirUnit != null && s.tile.AirUnit.Lvl < Unit.MAX_LEVEL)
            {
                int lvl = s.tile.AirUnit.Lvl;
                // Loops until AddXP moves the level, so it relies on AddXP eventually doing so.
                while (s.tile.AirUnit.Lvl == lvl)
                {
                    s.tile.AirUnit.AddXP(1);
                }
                // Level changes leave the unit at full health.
                s.tile.AirUnit.CurrHP = s.tile.AirUnit.MaxHP;
                // Cap in case the level moved past the maximum.
                if (s.tile.AirUnit.Lvl >= Unit.MAX_LEVEL)
                {
                    s.tile.AirUnit.Lvl = Unit.MAX_LEVEL;
                }

                UIManager.ShowMessage(LocalizationManager.Translate("info-unit's level") + s.tile.AirUnit.Lvl, 1f);
            }

            if (s.tile.GroundUnit != null && s.tile.GroundUnit.Lvl < Unit.MAX_LEVEL)
            {
                int lvl = s.tile.GroundUnit.Lvl;
                while (s.tile.GroundUnit.Lvl == lvl)
                {
                    s.tile.GroundUnit.AddXP(1);

                }
                s.tile.GroundUnit.CurrHP = s.tile.GroundUnit.MaxHP;
                if (s.tile.GroundUnit.Lvl >= Unit.MAX_LEVEL)
                {
                    s.tile.GroundUnit.Lvl = Unit.MAX_LEVEL;
                }

                UIManager.ShowMessage(LocalizationManager.Translate("info-unit's level") + s.tile.GroundUnit.Lvl, 1f);
            }
        }
        else
            if (_buttonChoice == "Remove level")
        {
            // Remove level: takes 1 XP at a time until the level drops, heals to full and never
            // goes below 1; units already at level 1 are skipped.
            if (s.tile.AirUnit != null && s.tile.AirUnit.Lvl > 1)
            {
                int lvl = s.tile.AirUnit.Lvl;
                while (s.tile.AirUnit.Lvl == lvl)
                {
                    s.tile.AirUnit.AddXP(-1);

                }
                s.tile.AirUnit.CurrHP = s.tile.AirUnit.MaxHP;
                // Floor at level 1.
                if (s.tile.AirUnit.Lvl <= 0)
                {
                    s.tile.AirUnit.Lvl = 1;
                }

                UIManager.ShowMessage(LocalizationManager.Translate("info-unit's level") + s.tile.AirUnit.Lvl, 1f);
            }

            if (s.tile.GroundUnit != null && s.tile.GroundUnit.Lvl > 1)
            {
                int lvl = s.tile.GroundUnit.Lvl;
                while (s.tile.GroundUnit.Lvl == lvl)
                {
                    s.tile.GroundUnit.AddXP(-1);

                }
                s.tile.GroundUnit.CurrHP = s.tile.GroundUnit.MaxHP;
                if (s.tile.GroundUnit.Lvl <= 0)
                {
                    s.tile.GroundUnit.Lvl = 1;
                }

                UIManager.ShowMessage(LocalizationManager.Translate("info-unit's level") + s.tile.GroundUnit.Lvl, 1f);
            }
        }
        else
        if (_buttonChoice == "No ammo")
        {
            // Toggles the turn-one no-ammo flag on each unit on the tile and shows the new value.
            if (s.tile.AirUnit != null)
            {
                s.tile.AirUnit.NoAmmoTurn1 = !s.tile.AirUnit.NoAmmoTurn1;
                UIManager.ShowMessage(LocalizationManager.Translate("info-no supplies start") + s.tile.AirUnit.NoAmmoTurn1, 1f);
            }
            if (s.tile.GroundUnit != null)
            {
                s.tile.GroundUnit.NoAmmoTurn1 = !s.tile.GroundUnit.NoAmmoTurn1;
                UIManager.ShowMessage(LocalizationManager.Translate("info-no supplies start") + s.tile.GroundUnit.NoAmmoTurn1, 1f);
            }
        }
        else
            if (_buttonChoice == "No entrenchment")
        {
            // Toggles the turn-one no-entrenchment flag on each unit on the tile and shows the new
            // value.
            if (s.tile.AirUnit != null)
            {
                s.tile.AirUnit.NoEntrenchmentTurn1 = !s.tile.AirUnit.NoEntrenchmentTurn1;
                UIManager.ShowMessage(LocalizationManager.Translate("info-no entrenchment start") + s.tile.AirUnit.NoEntrenchmentTurn1, 1f);
            }
            if (s.tile.GroundUnit != null)
            {
                s.tile.GroundUnit.NoEntrenchmentTurn1 = !s.tile.GroundUnit.NoEntrenchmentTurn1;
                UIManager.ShowMessage(LocalizationManager.Translate("info-no entrenchment start") + s.tile.GroundUnit.NoEntrenchmentTurn1, 1f);
            }
        }

        // Runs after every action, so any tile that is not a VP drops out of the events'
        // VP-to-lose lists, matched by coordinates.
        if (!s.tile.IsVictoryPoint)
        {
            foreach (Event e in GameData.GetInstance().map.Events)
            {
                // Matches are collected first and removed afterwards, because removing from
                // VPsToBeLost inside its own foreach would throw.
                List<Coordinates> coordsToDestroy = new List<Coordinates>();
                foreach (Coordinates c in e.VPsToBeLost)
                {
                    if (c.posX == s.tile.PosX && c.posY == s.tile.PosY)
                    {
                        coordsToDestroy.Add(c);
                    }
                }
                // Second pass removes the collected coordinates.
                foreach (Coordinates c in coordsToDestroy)
                {
                    e.VPsToBeLost.Remove(c);
                }
            }
        }

        // Both popups close after any action.
        rightClick_Panel.SetActive(false);
        tooltip.SetActive(false);
    }

    /// <summary>
    /// A name equal to the unit's base Name clears the custom name to null.
    /// </summary>
    public void RenameSelectedUnit()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        selectedUnitForRename.ForcedCustomName = customNameForUnit_Inputfield.text;
        // Null means no forced name.
        if (selectedUnitForRename.ForcedCustomName == selectedUnitForRename.Name)
        {
            selectedUnitForRename.ForcedCustomName = null;
        }
    }

    /// <summary>
    /// Edits the unit's start-health percentage.
    /// </summary>
    public void ChangeHPmodifierOnScenarioStart()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Empty clears the modifier to null and the field shows '100%'.
        if (customHealthForUnit_Inputfield.text.Count() == 0)
        {
            selectedUnitForRename.HPmodifierOnScenarioStart = null;
            customHealthForUnit_Inputfield.SetTextWithoutNotify("100%");
            return;
        }

        // '%' is stripped and a byte value is clamped to 1..100, so '0%' stores 1 and '250' stores
        // 100. Text that is not a byte keeps the old value.
        if (byte.TryParse(customHealthForUnit_Inputfield.text.Replace("%", ""), out byte i))
        {
            selectedUnitForRename.HPmodifierOnScenarioStart = (byte)Mathf.Clamp(i, 1, 100);
        }
        // Field rewritten from the stored value with a '%' suffix.
        customHealthForUnit_Inputfield.SetTextWithoutNotify(selectedUnitForRename.HPmodifierOnScenarioStart + "%");
    }

    /// <summary>
    /// Sets the unit's starting level.
    /// </summary>
    public void ChangeUnitLevel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (unitLevelOnStart_Inputfield.text.Count() == 0)
        {
            selectedUnitForRename.Lvl = 1;
            return;
        }

        // Empty sets level 1 above; a byte value is clamped to 1..5, so 9 stores 5; other text is
        // ignored.
        if (byte.TryParse(unitLevelOnStart_Inputfield.text, out byte lvl))
        {
            selectedUnitForRename.Lvl = (byte)Mathf.Clamp(lvl, 1, 5);
        }
    }

    /// <summary>
    /// Empty clears the start entrenchment to null; a byte value is clamped to 0..10; other text is
    /// ignored.
    /// </summary>
    public void ChangeEntrenchmentLevelOnScenarioStart()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (entrenchmentOnStart_Inputfield.text.Count() == 0)
        {
            selectedUnitForRename.EntrenchmentLevelOnStart = null;
            return;
        }

        if (byte.TryParse(entrenchmentOnStart_Inputfield.text, out byte i))
        {
            selectedUnitForRename.EntrenchmentLevelOnStart = (byte)Mathf.Clamp(i, 0, 10);
        }
    }

    /// <summary>
    /// Moves the selected tile's units back to reserve: they stay in the owner's list flagged
    /// IsReserve, the tile loses them and their counters are destroyed.
    /// </summary>
    public void SendUnitBackIntoReserve()
    {
        TileEditorGO s = selectedPlacedTile.GetComponent<TileEditorGO>();
        if (s.tile.GroundUnit != null || s.tile.AirUnit != null)
        {
            if (s.tile.AirUnit != null)
            {
                s.tile.AirUnit.IsReserve = true;
            }
            if (s.tile.GroundUnit != null)
            {
                s.tile.GroundUnit.IsReserve = true;
            }
        }
        s.tile.GroundUnit = null;
        s.tile.AirUnit = null;
        Destroy(s.groundUnitGO);
        Destroy(s.airUnitGO);

        rightClick_Panel.SetActive(false);
        // Needs a ReservePanelGO on this same object; it rebuilds its buttons so the returned
        // units show.
        GetComponent<ReservePanelGO>().GenerateButtonsList();
        tooltip.SetActive(false);
    }
        
    /// <summary>
    /// Replaces the flag on selectedPlacedTile, not on a tile passed in, and colours it for
    /// pOwner's country. Callers point selectedPlacedTile at the tile first.
    /// </summary>
    private void SetflagForVP(Player pOwner)
    {
        // Any old flag goes first, so a tile never carries two.
        selectedPlacedTile.GetComponent<TileEditorGO>().DestroyFlag();

        GameObject flagInstance;

        // Prefab chosen by objective kind: major, then secondary, otherwise normal.
        if (selectedPlacedTile.GetComponent<TileEditorGO>().tile.PrimaryObjective)
        {
            flagInstance = Instantiate(Resources.Load<GameObject>("Flags/Major VP"));
        }
        else
        if (selectedPlacedTile.GetComponent<TileEditorGO>().tile.SecondaryObjective)
        {
            flagInstance = Instantiate(Resources.Load<GameObject>("Flags/Secondary VP"));
        }
        else
        {
            flagInstance = Instantiate(Resources.Load<GameObject>("Flags/Normal VP"));
        }

            selectedPlacedTile.GetComponent<TileEditorGO>().flag = flagInstance;
        // Flag sits 1 unit left of and 2.3 units above the tile centre, at z -1.
        flagInstance.transform.position = new Vector3(selectedPlacedTile.transform.position.x - 1f, selectedPlacedTile.transform.position.y + 2.3f, -1f);
        flagInstance.transform.SetParent(selectedPlacedTile.GetComponent<Transform>());
        flagInstance.name = "flag";

        // The prefab needs a child named 'Flag representation' with a SpriteRenderer.
        flagInstance.transform.Find("Flag representation").GetComponentInChildren<SpriteRenderer>().sprite = StaticClass.GetFlagSprite(pOwner.Country);
    }

    /// <summary>
    /// Adds a player named Player&lt;n&gt;, where n is one above the largest number found in
    /// existing names, and rebuilds the slots.
    /// </summary>
    public void AddNewPlayer()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        //find highest number
        int maxPlayerNumber = -1;
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            string s = string.Empty;
            // The digits of each name are joined and parsed: Player1 and Player3 give Player4, and
            // a name such as P2x5 reads as 25.
            for (int i = 0; i < p.Name.Count(); i++)
            {
                if (char.IsDigit(p.Name[i]))
                {
                    s += p.Name[i];
                }
            }
            if (int.Parse(s) > maxPlayerNumber)
            {
                maxPlayerNumber = int.Parse(s);
            }
        }
        //create player with default values
        Player newPlayer = new Player("Player" + (maxPlayerNumber + 1).ToString());
        // New players get their unit categories filled in before use.
        newPlayer.CheckForMissingUnitsCategories();

        GameData.GetInstance().listOfPlayers.Add(newPlayer);

        RefreshListOfPlayerSlots();
    }

    /// <summary>
    /// Removes a player and everything tied to it, refusing when exactly two players remain. Its
    /// units leave the board, its VPs lose their owner and flag, event actions naming a player no
    /// longer in the list are cleared, and the kill-goal list is rebuilt.
    /// </summary>
    public void RemovePlayer(Player p_player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Two is the minimum player count here.
        if (GameData.GetInstance().listOfPlayers.Count == 2)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-invalid player count"), 2f);
            return;
        }

        // Removes only the first player with this name.
        for (int i = 0; i < GameData.GetInstance().listOfPlayers.Count; i++)
        {
            if (p_player.Name == GameData.GetInstance().listOfPlayers[i].Name)
            {
                GameData.GetInstance().listOfPlayers.RemoveAt(i);
                break;
            }
        }
        // Board units owned by the player are removed along with their counters.
        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                if (GameData.GetInstance().map.TilesTable[i, j].GroundUnit != null)
                {
                    if (GameData.GetInstance().map.TilesTable[i, j].GroundUnit.OwnerName == p_player.Name)
                    {
                        GameData.GetInstance().map.TilesTable[i, j].GroundUnit = null;
                        Destroy(TableOfAllTiles[i, j].groundUnitGO.gameObject);
                    }
                }
                if (GameData.GetInstance().map.TilesTable[i, j].AirUnit != null)
                {
                    if (GameData.GetInstance().map.TilesTable[i, j].AirUnit.OwnerName == p_player.Name)
                    {
                        GameData.GetInstance().map.TilesTable[i, j].AirUnit = null;
                        Destroy(TableOfAllTiles[i, j].airUnitGO.gameObject);
                    }
                }
                // Tiles owned by the player stop being VPs and lose their flag.
                if (GameData.GetInstance().map.TilesTable[i, j].OwnerName == p_player.Name)
                {
                    GameData.GetInstance().map.TilesTable[i, j].ownerPlayer = null;
                    GameData.GetInstance().map.TilesTable[i, j].IsVictoryPoint = false;
                    TableOfAllTiles[i, j].DestroyFlag();
                }
            }
        }

        //remove from events
        foreach (Event e in GameData.GetInstance().map.Events)
        {
            // Any action target that no longer resolves to a player is cleared, including names
            // unrelated to this removal.
            foreach (EventAction ea in e.EventActions)
            {
                if (!string.IsNullOrEmpty(ea.TargetPlayerName1))
                {
                    if (!GameData.GetInstance().FindPlayerByName(ea.TargetPlayerName1, out Player player))
                    {
                        ea.TargetPlayerName1 = null;
                    }
                }

                if (!string.IsNullOrEmpty(ea.TargetPlayerName2))
                {
                    if (!GameData.GetInstance().FindPlayerByName(ea.TargetPlayerName2, out Player player))
                    {
                        ea.TargetPlayerName2 = null;
                    }
                }
            }
        }

        //redo the list of units that need to be killed
        GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled = new Dictionary<Unit, bool>();

        // Kill goals are rebuilt from the units still on the board, each marked as not yet killed.
        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                if (GameData.GetInstance().map.TilesTable[i, j].GroundUnit != null && GameData.GetInstance().map.TilesTable[i, j].GroundUnit.IsKillGoal)
                {
                    GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Add(GameData.GetInstance().map.TilesTable[i, j].GroundUnit, false);
                }

                if (GameData.GetInstance().map.TilesTable[i, j].AirUnit != null && GameData.GetInstance().map.TilesTable[i, j].AirUnit.IsKillGoal)
                {
                    GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Add(GameData.GetInstance().map.TilesTable[i, j].AirUnit, false);
                }
            }
        }

        // Reserve units are not on the board, so kill goals among them are added separately,
        // skipping any already present.
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            foreach (Unit unit in p.ListOfUnits)
            {
                if (unit.IsKillGoal && unit.IsReserve
                    && !GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.ContainsKey(unit))
                {
                    GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Add(unit, false);
                }
            }
        }

        RefreshListOfPlayerSlots();
        GenerateBorders();
    }

    public void ShowHideAllUnitsOnTheMap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        unitParent.gameObject.SetActive(!unitParent.gameObject.activeSelf);
    }

    /// <summary>
    /// Validates the scenario in order: every player has a country, then a faction, then owns at
    /// least one VP. The first failure is shown in red; success is shown in green.
    /// </summary>
    public void CheckMapReadyToPlay()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // 'None' or blank counts as no country.
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            if (string.IsNullOrWhiteSpace(p.Country) || p.Country == "None")
            {
                errorPanel.SetActive(true);
                error_Description.color = Color.red;
                error_Description.text = p.Name + LocalizationManager.Translate("error-player without country");
                return;
            }
        }
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            if (string.IsNullOrWhiteSpace(p.Faction) || p.Faction == "None")
            {
                errorPanel.SetActive(true);
                error_Description.color = Color.red;
                error_Description.text = p.Name + LocalizationManager.Translate("error-player without faction");
                return;
            }
        }

        // Keyed by player name; a VP naming an owner outside the list only adds an extra entry set
        // to true.
        Dictionary<string, bool> playerCountryCanPlay = new Dictionary<string, bool>();
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            playerCountryCanPlay.Add(p.Name, false);
        }

        //check that each player owns at least one VP
        int w = GameData.GetInstance().map.SizeX;
        int h = GameData.GetInstance().map.SizeY;
        Tile[,] m = GameData.GetInstance().map.TilesTable;

        // Any VP with an owner name marks that owner as able to play.
        for (int a = 0; a < w; a++)
        {
            for (int b = 0; b < h; b++)
            {
                if (m[a, b].IsVictoryPoint && m[a, b].OwnerName != null)
                {
                    playerCountryCanPlay[m[a, b].OwnerName] = true;
                }
            }
        }

        // Reports the first player, in list order, without a VP.
        foreach (KeyValuePair<string, bool> pair in playerCountryCanPlay)
        {
            if (pair.Value == false)
            {
                errorPanel.SetActive(true);
                error_Description.color = Color.red;
                error_Description.text = pair.Key + LocalizationManager.Translate("error-player missing vp");
                return;
            }
        }

        // All checks passed.
        errorPanel.SetActive(true);
        error_Description.color = Color.green;
        error_Description.text = LocalizationManager.Translate("info-map ready to play");
    }

    /// <summary>
    /// Toggles the save-as panel and drops the palette choice so clicks inside it do not paint.
    /// </summary>
    public void ManageSaveAsPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        selectedTileGO = null;
        saveAsPanel.SetActive(!saveAsPanel.activeSelf);
    }

    /// <summary>
    /// Saves the map under MapEditorMenu.mapName once every event passes IsEventReady(true);
    /// otherwise the first failing event is reported and nothing is saved.
    /// </summary>
    public void SaveTheMap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // IsEventReady(true) is the readiness test for each event.
        foreach (Event e in GameData.GetInstance().map.Events)
        {
            if (!e.IsEventReady(true))
            {
                errorPanel.SetActive(true);
                error_Description.color = Color.red;
                error_Description.text = e.Name + LocalizationManager.Translate("error-event not properly set up");
                return;
            }
        }

        selectedTileGO = null;
        // Ironman mode is switched off in saved maps.
        GameData.GetInstance().ironManMode = false;

        // An official map is saved as unofficial and selectedMap is cleared, so Save receives null
        // instead of the official file.
        if (GameData.GetInstance().map.IsOfficial)
        {
            GameData.GetInstance().map.IsOfficial = false;
            MainMenu.selectedMap = null;
        }

        // Saves under mapName with the selected file, or null after the official case above.
        GameData.GetInstance().Save(MapEditorMenu.mapName, MainMenu.selectedMap);

        errorPanel.SetActive(true);
        error_Description.color = Color.green;
        error_Description.text = LocalizationManager.Translate("info-successful saving");

        // The success popup closes itself after 2 s unless already closed.
        Invoke("AutoCloseSavePopup", 2);
        // Saving unlocks the editor achievement on Steam.
        SteamManager.UnlockAchievement("MapEditor");
    }

    /// <summary>
    /// Saves under the typed name after the same event check, marks the map unofficial and points
    /// selectedMap at Maps/&lt;name&gt;.sav, so later saves and resizes use the new file.
    /// </summary>
    public void SaveMapAs()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Empty name does nothing.
        if (saveAs_inputField.text == "")
        {
            return;
        }

        foreach (Event e in GameData.GetInstance().map.Events)
        {
            if (!e.IsEventReady(true))
            {
                errorPanel.SetActive(true);
                error_Description.color = Color.red;
                error_Description.text = e.Name + LocalizationManager.Translate("error-event not properly set up");
                return;
            }
        }

        selectedTileGO = null;
        GameData.GetInstance().ironManMode = false;
        // Maps saved under a new name are always unofficial.
        GameData.GetInstance().map.IsOfficial = false;

        GameData.GetInstance().Save(saveAs_inputField.text);

        // Later SaveTheMap and resize calls write to this new file.
        MainMenu.selectedMap = new FileInfo(Application.persistentDataPath + "/Maps/" + saveAs_inputField.text + ".sav");
        errorPanel.SetActive(true);
        error_Description.color = Color.green;
        error_Description.text = LocalizationManager.Translate("info-successful saving");

        SteamManager.UnlockAchievement("MapEditor");
    }

    /// <summary>
    /// Called by Invoke from SaveTheMap; does nothing if the panel was already closed.
    /// </summary>
    void AutoCloseSavePopup()
    {
        if (!errorPanel.activeSelf)
        {
            return;
        }
        CloseErrorPanel();
    }

    /// <summary>
    /// Hides the message panel and drops the palette choice.
    /// </summary>
    public void CloseErrorPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        selectedTileGO = null;
        errorPanel.SetActive(false);
    }

    /// <summary>
    /// Picks a palette template for painting.
    /// </summary>
    public void SelectTile(Tile tile)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Populate names buttons after their tile, and GameObject.Find returns the first active
        // object with that name.
        selectedTileGO = GameObject.Find(EventSystem.current.currentSelectedGameObject.name);

        // Copies a chosen set of fields into a new Tile, so painting never modifies the palette
        // template.
        selectedTile = new Tile()
        {
            Name = tile.Name,
            Type = tile.Type,
            Season = tile.Season,
            MPCost = tile.MPCost,
            DamageModificator = tile.DamageModificator,
            MoneyProductionPerTurn = tile.MoneyProductionPerTurn,
            Manpower = tile.Manpower,
            MoneyReward = tile.MoneyReward,
            IsReinforcementTile = tile.IsReinforcementTile,
            Railroad = tile.Railroad,
            Bridge = tile.Bridge,
        };

        // Clears the previous-tile state when a new template is chosen.
        MapEditorGO.previousTile = null;
        MapEditorGO.previousTileRoad = null;
    }

    /// <summary>
    /// Uses the clicked button's name as the palette filter, then rebuilds the palette.
    /// </summary>
    public void SetFilter()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        selectedTileGO = null;
        filter = EventSystem.current.currentSelectedGameObject.name;
        previousTile = null;

        // A filter name containing 'Desert' also switches the palette season to Desert.
        if (filter.Contains("Desert"))
        {
            season = "Desert";
        }

        Populate();
    }

    /// <summary>
    /// Links cities and harbours with roads, then turns every road tile into a Road sprite matching
    /// its connections.
    /// </summary>
    public void GenerateRoadsOnMap()
    {
        // Refreshes derived tile data before reading types and neighbours.
        StaticClass.UpdateTilesData(false);

        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                Tile primaryVP = GameData.GetInstance().map.TilesTable[i, j];
                // Linked VPs are skipped, so each city or harbour VP starts at most one road per
                // run.
                if (primaryVP.IsVictoryPoint && !primaryVP.hasBeenLinked)
                {
                    // Only City and Harbour VPs start roads.
                    if (primaryVP.Type == "City" || primaryVP.Type == "Harbour")
                    {
                        // Skips VPs surrounded only by sea and mountains, which the search cannot
                        // leave.
                        bool hasPlainTileAround = false;
                        foreach (Tile t in primaryVP.neighbours)
                        {
                            if (t.Type != "Sea" && t.Type != "Mountain")
                            {
                                hasPlainTileAround = true;
                                break;
                            }
                        }
                        if (hasPlainTileAround)
                        {
                            // Candidate targets are the tiles within radius 30, tried in the order
                            // this list returns them.
                            List<Tile> listOfTileInRadius = StaticClass.GetAllTilesInRadiusAround(primaryVP, 30);

                            foreach (Tile secondaryVP in listOfTileInRadius)
                            {
                                if (secondaryVP.Type == "City" || secondaryVP.Type == "Harbour")
                                {
                                    // Already linked cities are not targets.
                                    if (!secondaryVP.hasBeenLinked)
                                    {
                                        Queue<Tile> frontier = new Queue<Tile>();

                                        // Search state on every tile is reset before each attempt,
                                        // because cost, parent and OnQueue live on the tiles
                                        // themselves.
                                        for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                                        {
                                            for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                                            {
                                                GameData.GetInstance().map.TilesTable[x, y].OnQueue = false;
                                                GameData.GetInstance().map.TilesTable[x, y].cost = Int32.MaxValue;
                                                GameData.GetInstance().map.TilesTable[x, y].parent = null;
                                            }
                                        }

                                        //Set the cost of the first node to zero and add it to our list of reachable nodes
                                        Tile start = primaryVP;
                                        // The start has cost 0 and no parent, which ends the path
                                        // walk-back below.
                                        Tile finish = secondaryVP;
                                        start.cost = 0;
                                        frontier.Enqueue(start);

                                        //Go through the list of hexes we can reach
                                        while (frontier.Count != 0)
                                        {
                                            // Label-correcting search: a tile re-enters the queue
                                            // whenever a cheaper cost reaches it, so the final
                                            // costs are cheapest paths even though the queue is
                                            // plain FIFO.
                                            Tile current = frontier.Dequeue();
                                            current.OnQueue = false;

                                            //Go through each neighbour
                                            foreach (Tile next in current.neighbours)
                                            {
                                                // Step cost of entering next, added to current's
                                                // cost.
                                                int movementCost = 0;
                                                bool aTileCanBeJumped = true;
                                                // Sea and mountain are impassable; VPs and existing
                                                // roads are free, rivers 30, plains 5, others 5
                                                // times MPCost. Example: plain, plain, river costs
                                                // 40, while four plains cost 20.
                                                if (next.Type == "Sea" || next.Type == "Mountain")
                                                {
                                                    aTileCanBeJumped = false;
                                                }
                                                else
                                                if (next.IsVictoryPoint || next.hasRoads)
                                                {
                                                    movementCost += 0;
                                                }
                                                else
                                                if (next.Type == "River")
                                                {
                                                    movementCost += 30;
                                                }
                                                else
                                                if (next.Type == "Plain")
                                                {
                                                    movementCost += 5;
                                                }
                                                else
                                                {
                                                    movementCost += next.MPCost * 5;
                                                }

                                                // Candidate cost of reaching next through current.
                                                int priority = current.cost + movementCost;

                                                // Improves next only when cheaper and passable.
                                                if (priority < next.cost && aTileCanBeJumped)
                                                {
                                                    next.cost = priority;
                                                    next.parent = current;

                                                    //We do not want to add the same hex to the queue many times! Only if it's not in the queue yet.
                                                    if (!next.OnQueue)
                                                    {
                                                        // OnQueue stops the same tile from being queued
                                                        // twice at once.
                                                        frontier.Enqueue(next);
                                                        next.OnQueue = true;
                                                    }
                                                }
                                            }
                                        }

                                        //after all calculations:

                                        if (finish.parent != null)
                                        {
                                            // A parent on the target means it was reached. The
                                            // path is read back from target to start, reversed and
                                            // the start dropped; VP tiles on it get no road flag.
                                            List<Tile> tilesToSetRoads = new List<Tile>();

                                            while (finish != null)
                                            {
                                                tilesToSetRoads.Add(finish);
                                                finish = finish.parent;
                                            }
                                            // After reversing, the start is at index 0 and is
                                            // removed.
                                            tilesToSetRoads.Reverse();
                                            //remove the first node:
                                            tilesToSetRoads.RemoveAt(0);

                                            foreach (Tile t in tilesToSetRoads)
                                            {
                                                // Road flags go only on non-VP tiles along the path.
                                                if (!t.IsVictoryPoint)
                                                {
                                                    t.hasRoads = true;
                                                }
                                            }
                                            // break leaves the target loop: the VP is now linked,
                                            // gets no second road this run and is skipped as a
                                            // later target.
                                            primaryVP.hasBeenLinked = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //set roads images
        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                // Second pass over the whole board.
                Tile t = GameData.GetInstance().map.TilesTable[i, j];

                // Names each road tile Road plus a suffix chosen from which neighbours are VPs or
                // roads.
                if (t.hasRoads)
                {
                    int numberOfNeighbours = 0;
                    bool topN = false;
                    bool botN = false;
                    bool botL = false;
                    bool botR = false;
                    bool topL = false;
                    bool topR = false;

                    bool thirdOptionTopN = false;
                    bool thirdOptionBotN = false;
                    bool thirdOptionBotL = false;
                    bool thirdOptionBotR = false;
                    bool thirdOptionTopL = false;
                    bool thirdOptionTopR = false;
                    // A neighbour counts when it is a VP or a road; VP neighbours are also flagged
                    // as first to drop.
                    foreach (Tile t2 in t.neighbours)
                    {
                        if (t2.IsVictoryPoint || t2.hasRoads)
                        {
                            numberOfNeighbours++;
                            if (t2.PosX == t.PosX && t2.PosY == t.PosY + 1)
                            {
                                topN = true;
                                if (t2.IsVictoryPoint)
                                {
                                    thirdOptionTopN = true;
                                }
                            }
                            else
                            if (t2.PosX == t.PosX && t2.PosY == t.PosY - 1)
                            {
                                botN = true;
                                if (t2.IsVictoryPoint)
                                {
                                    thirdOptionBotN = true;
                                }
                            }
                            // Direction depends on column parity because even columns sit half a
                            // row higher.
                            if (t.PosX % 2 == 0)
                            {
                                if (t2.PosX == t.PosX - 1 && t2.PosY == t.PosY + 1)
                                {
                                    topL = true;
                                    if (t2.IsVictoryPoint)
                                    {
                                        thirdOptionTopL = true;
                                    }
                                }
                                else
                                if (t2.PosX == t.PosX - 1 && t2.PosY == t.PosY)
                                {
                                    botL = true;
                                    if (t2.IsVictoryPoint)
                                    {
                                        thirdOptionBotL = true;
                                    }
                                }
                                else
                                if (t2.PosX == t.PosX + 1 && t2.PosY == t.PosY + 1)
                                {
                                    botR = true;
                                    if (t2.IsVictoryPoint)
                                    {
                                        thirdOptionBotR = true;
                                    }
                                }
                                else
                                if (t2.PosX == t.PosX + 1 && t2.PosY == t.PosY)
                                {
                                    topR = true;
                                    if (t2.IsVictoryPoint)
                                    {
                                        thirdOptionTopR = true;
                                    }
                                }
                            }
                            else
                            {
                                if (t2.PosX == t.PosX - 1 && t2.PosY == t.PosY)
                                {
                                    topL = true;
                                    if (t2.IsVictoryPoint)
                                    {
                                        thirdOptionTopL = true;
                                    }
                                }
                                else
                                if (t2.PosX == t.PosX - 1 && t2.PosY == t.PosY - 1)
                                {
                                    botL = true;
                                    if (t2.IsVictoryPoint)
                                    {
                                        thirdOptionBotL = true;
                                    }
                                }
                                else
                                if (t2.PosX == t.PosX + 1 && t2.PosY == t.PosY)
                                {
                                    botR = true;
                                    if (t2.IsVictoryPoint)
                                    {
                                        thirdOptionBotR = true;
                                    }
                                }
                                else
                                if (t2.PosX == t.PosX + 1 && t2.PosY == t.PosY - 1)
                                {
                                    topR = true;
                                    if (t2.IsVictoryPoint)
                                    {
                                        thirdOptionTopR = true;
                                    }
                                }
                            }
                        }
                    }

                    //optional: remove specific roads for tiles with too much connections
                    if (numberOfNeighbours >= 4)
                    {
                        // With four or more connections, VP-side connections are dropped first in
                        // a fixed order (top, bottom, bottom-right, top-right, bottom-left,
                        // top-left); after more than three rounds plain road connections are
                        // dropped too.
                        int loops = 0;
                        while (numberOfNeighbours >= 4)
                        {
                            if (thirdOptionTopN)
                            {
                                topN = false;
                            }
                            else
                            if (thirdOptionBotN)
                            {
                                botN = false;
                            }
                            else
                            if (thirdOptionBotR)
                            {
                                botR = false;
                            }
                            else
                            if (thirdOptionTopR)
                            {
                                topR = false;
                            }
                            else
                            if (thirdOptionBotL)
                            {
                                botL = false;
                            }
                            else
                            if (thirdOptionTopL)
                            {
                                topL = false;
                            }

                            // Each round lowers the count by one.
                            numberOfNeighbours -= 1;
                            loops++;
                            // Fallback after three rounds.
                            if (loops > 3)
                            {
                                if (topN)
                                {
                                    topN = false;
                                }
                                else
                                if (botN)
                                {
                                    botN = false;
                                }
                                else
                                if (botR)
                                {
                                    botR = false;
                                }
                                else
                                if (topR)
                                {
                                    topR = false;
                                }
                                else
                                if (topR)
                                {
                                    botL = false;
                                }
                                else
                                if (topL)
                                {
                                    topL = false;
                                }
                                numberOfNeighbours -= 1;
                            }
                        }
                    }

                    //stop if the tile has no connection (if bugged)
                    if (numberOfNeighbours == 0)
                    {
                        break;
                    }
                    // Tile becomes a road; the suffix below picks the variant.
                    t.Name = "Road";
                    t.Type = "Road";
                    // Two or three connections pick a numbered variant; four keep the plain 'Road'
                    // name; any other count, a single dead end included, turns the tile back into
                    // Plain. Example: a tile joined above and below becomes Road1.
                    switch (numberOfNeighbours)
                    {
                        case 2:
                            {
                                if (topN && botN)
                                {
                                    t.Name += "1";
                                    break;
                                }
                                else
                                if (botR && topL)
                                {
                                    t.Name += "2";
                                    break;
                                }
                                else
                                if (topR && botL)
                                {
                                    t.Name += "3";
                                    break;
                                }
                                else
                                if (botR && botL)
                                {
                                    t.Name += "4";
                                    break;
                                }
                                else
                                if (topL && topR)
                                {
                                    t.Name += "5";
                                    break;
                                }
                                else
                                if (botN && topL)
                                {
                                    t.Name += "10";
                                    break;
                                }
                                else
                                if (topN && botL)
                                {
                                    t.Name += "11";
                                    break;
                                }
                                else
                                if (topN && topR)
                                {
                                    t.Name += "12";
                                    break;
                                }
                                else
                                if (botN && botR)
                                {
                                    t.Name += "13";
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        // Three-way combinations, including some that reuse two-way names.
                        case 3:
                            {
                                if (topN && botN && topR)
                                {
                                    t.Name += "6";
                                    break;
                                }
                                else
                                if (topN && botN && botR)
                                {
                                    t.Name += "7";
                                    break;
                                }
                                else
                                if (topN && botN && topL)
                                {
                                    t.Name += "8";
                                    break;
                                }
                                else
                                if (topN && botN && botL)
                                {
                                    t.Name += "9";
                                    break;
                                }
                                else
                                if (topN && botL && topR)
                                {
                                    t.Name += "14";
                                    break;
                                }
                                else
                                if (botN && topL && botR)
                                {
                                    t.Name += "15";
                                    break;
                                }
                                else
                                if (botL && topR && botR)
                                {
                                    t.Name += "16";
                                    break;
                                }
                                else
                                if (botL && topN && botR)
                                {
                                    t.Name += "17";
                                    break;
                                }
                                else
                                if (topL && topR && botR)
                                {
                                    t.Name += "18";
                                    break;
                                }
                                else
                                if (botN && topL && topR)
                                {
                                    t.Name += "19";
                                    break;
                                }
                                else
                                if (botN && botL && botR)
                                {
                                    t.Name += "20";
                                    break;
                                }
                                else
                                if (topL && botL && botR)
                                {
                                    t.Name += "21";
                                    break;
                                }
                                else
                                if (topL && topN && topR)
                                {
                                    t.Name += "22";
                                    break;
                                }
                                else
                                if (botL && topL && topR)
                                {
                                    t.Name += "23";
                                    break;
                                }
                                else
                                if (botR && topN && topL)
                                {
                                    t.Name += "2";
                                    break;
                                }
                                else
                                if (topR && botN && botL)
                                {
                                    t.Name += "3";
                                    break;
                                }
                                else
                                if (botN && topL && botL)
                                {
                                    t.Name += "10";
                                    break;
                                }
                                else
                                if (topN && botL && topL)
                                {
                                    t.Name += "11";
                                    break;
                                }
                                else
                                if (topN && botR && topR)
                                {
                                    t.Name += "12";
                                    break;
                                }
                                else
                                if (botN && topR && botR)
                                {
                                    t.Name += "13";
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        // Four connections keep the bare 'Road' name.
                        case 4:
                            {

                                break;
                            }
                        // Counts outside 2..4 revert the tile to Plain.
                        default:
                            {
                                t.Name = "Plain";
                                t.Type = "Plain";
                                break;
                            }
                    }
                    // Sprite refreshed from the new name.
                    TableOfAllTiles[i, j].GetComponent<SpriteRenderer>().sprite = StaticClass.GetTileSprite(t);
                }
            }
        }
    }

    /// <summary>
    /// Asks for confirmation before leaving the editor.
    /// </summary>
    public void QuitToMainMenu()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("txt-confirmation quit to main menu"), QuitToMainMenuConfirmation);
    }

    /// <summary>
    /// Also called by name through Invoke when a locked file is opened.
    /// </summary>
    void QuitToMainMenuConfirmation()
    {
        UIManager.isUIOpen = false;
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Rebuilds the palette: destroys the existing buttons, collects templates whose Season equals
    /// season and whose FilterType equals filter or is FilterAll, sorts them by name and creates
    /// one named button per template that calls SelectTile.
    /// </summary>
    private void Populate()
    {
        _listOfTilesToChooseFrom = new List<Tile>();

        // GetComponentsInChildren includes the container itself, which is skipped by name;
        // grandchildren go with their parents.
        foreach (Transform t in tileChoiceContainer.GetComponent<Transform>().GetComponentsInChildren<Transform>())
        {
            if (t.gameObject.name != tileChoiceContainer.name)
            {
                Destroy(t.gameObject);
            }
        }

        // Templates come from StaticClass.GetAllTiles.
        foreach (Tile t in StaticClass.GetAllTiles())
        {
            //filter by season
            if (t.Season == season)
            {
                //filter by special category
                if (t.FilterType == filter || t.FilterType == "FilterAll")
                {
                    _listOfTilesToChooseFrom.Add(t);
                }
            }
        }
        // Sorted by name so the palette order is stable.
        _listOfTilesToChooseFrom = _listOfTilesToChooseFrom.OrderBy(x => x.Name).ToList();
        foreach (Tile tile in _listOfTilesToChooseFrom)
        {
            // One button per template, parented under the container.
            GameObject instance = Instantiate(Resources.Load<GameObject>("Prefabs/UI/EditorTileButton"), tileChoiceContainer.transform);

            instance.name = tile.Name;
            instance.transform.localScale = new Vector3(1, 1, 1);
            instance.GetComponent<Image>().sprite = StaticClass.GetTileSprite(tile);
            instance.GetComponentInChildren<TextMeshProUGUI>().text = tile.Name;

            // The lambda captures this iteration's tile.
            instance.GetComponent<Button>().onClick.AddListener(() => SelectTile(tile));
        }
    }
    /// <summary>
    /// Fills every owned, land, non-reinforcement VP without a ground unit with a random defensive
    /// unit of the owner's country: anti-air on airports, factories and refineries when one is
    /// available, infantry elsewhere. p_garrisonOnly limits infantry to the unit named Garrison.
    /// </summary>
    public void SpawnUnitsOnMap(bool p_garrisonOnly)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Counters are hidden while they are created and shown again at the end.
        unitParent.gameObject.SetActive(false);

        // isWW2 is false only when modded units exist and the map year is 1946 or later, or 1930
        // or earlier; it changes which infantry qualify.
        bool isWW2 = !(StaticClass.GetModdedUnits().Count > 0 && (GameData.GetInstance().map.Date.Year >= 1946 || (GameData.GetInstance().map.Date.Year <= 1930)));

        //spawn units
        int width = GameData.GetInstance().map.SizeX;
        int height = GameData.GetInstance().map.SizeY;
        Tile[,] board = GameData.GetInstance().map.TilesTable;

        //which player might garrison this tile
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            //which unit could be spawned on a specific tile
            List<Unit> coreListOfUnitsPerTurn = new List<Unit>();

            List<Unit> listOfUnits = new List<Unit>();

			// Candidates come from the official unit list sorted by name.
			foreach (Unit unit in OfficialUnits.GetInstance().ListOfficialUnits.OrderBy(unitt => unitt.Name))
			{
				//all official units in the official units
				listOfUnits.Add(unit);
			}

			// Keeps only units of the player's country that fit the filters below.
			foreach (Unit unit in listOfUnits)
            {
                if (unit.Country != p.Country)
                {
                    continue;
                }

                // AA candidates exclude tanks; infantry depends on the mode; any other filter type
                // is skipped.
                if (unit.FilterType == "FilterAA")
                {
                    if (unit.Type == "Tank")
                    {
                        continue;
                    }
                }
                else if (unit.FilterType == "FilterInfantry")
                {
                    // Garrison mode keeps only Garrison; outside WW2 dates immobile units (MaxMP
                    // 0) are dropped; at WW2 dates only names containing Light infantry or Heavy
                    // infantry are kept.
                    if (p_garrisonOnly)
                    {
                        if (unit.Name != "Garrison")
                        {
                            continue;
                        }
                    }
                    else
                    if (!isWW2 && unit.MaxMP == 0)
                    {
                        continue;
                    }
                    else
                    if (isWW2)
                    {
                        if (!unit.Name.Contains("Light infantry") && !unit.Name.Contains("Heavy infantry"))
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    continue;
                }
                // Units whose purchase limit the player has reached are left out.
                if (unit.MaxPurchaseTime > 0 && p.PurchasedUnits.ContainsKey(unit.Name) && p.PurchasedUnits[unit.Name] >= unit.MaxPurchaseTime)
                {
                    continue;
                }

                // A production month of 0 is treated as January and written back to the official
                // unit.
                if (unit.ProductionMonth == 0)
                {
                    unit.ProductionMonth = 1;
                }

                // Excluded if produced after the map date or retired before its year: with a 1
                // June 1940 map, a unit from July 1940 or with EndUseYear 1939 is skipped.
                if (new DateTime((int)unit.ProductionYear, (int)unit.ProductionMonth, 1) > GameData.GetInstance().map.Date)
                {
                    continue;
                }

                //is unit available:
                if (GameData.GetInstance().map.Date.Year > unit.EndUseYear)
                {
                    continue;
                }

                //Actual adding of units to the core list
                coreListOfUnitsPerTurn.Add(unit);
            }

            //if no unit to create:
            if (coreListOfUnitsPerTurn.Count == 0)
            {
                // Players with no candidate units are skipped.
                continue;
            }

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    #region spawn systems
                    // Tile filter: VP, not sea, not a reinforcement tile, owned by this player, no
                    // ground unit yet.
                    if (!board[i, j].IsVictoryPoint)
                    {
                        continue;
                    }
                    if (board[i, j].Type == "Sea")
                    {
                        continue;
                    }
                    if (board[i, j].IsReinforcementTile)
                    {
                        continue;
                    }
                    if (board[i, j].OwnerName != p.Name)
                    {
                        continue;
                    }
                    if (board[i, j].GroundUnit != null)
                    {
                        continue;
                    }
                    // AA is wanted only where the candidate list holds at least one FilterAA unit.
                    string findUnitType = "";
                    //spawn anti-air units on airports and production facilities
                    if (board[i, j].Type == "Airport" || board[i, j].Type == "Factory" || board[i, j].Type == "Refinery")
                    {
                        int AAncount = 0;
                        foreach (Unit candidate in coreListOfUnitsPerTurn)
                        {
                            if (candidate.FilterType == "FilterAA")
                            {
                                AAncount += 1;
                            }
                        }
                        if (AAncount > 0)
                        {
                            findUnitType = "FilterAA";
                        }
                        else
                        {
                            findUnitType = "";
                        }
                    }

                    //defUN: spawn defensive units
                    int rand = StaticClass.RandomNumber(100);

                    // Everything else gets infantry.
                    if (findUnitType == "")
                    {
                        findUnitType = "FilterInfantry";
                    }

                    //unit selection
                    #region unit selection 

                    Unit unitTemp = null;

                    // Draws random indices until one matches the wanted filter; after more than
                    // 500 misses the last drawn unit is used whatever its filter.
                    int randomUnitNumberToChoose = UnityEngine.Random.Range(0, coreListOfUnitsPerTurn.Count);

                    int controlLoops = 0;

                    while (coreListOfUnitsPerTurn[randomUnitNumberToChoose].FilterType != findUnitType)
                    {
                        //we find a random number, and then we randomly pull from the coreListOfUnitsPerTurn.
                        //With this method, 
                        //if we just have random number for each and every unit,the ultimate unit selection is always artificially favourised towards infantry 
                        randomUnitNumberToChoose = UnityEngine.Random.Range(0, coreListOfUnitsPerTurn.Count);
                        unitTemp = coreListOfUnitsPerTurn[randomUnitNumberToChoose];
                        if (unitTemp.FilterType == findUnitType || controlLoops > 500)//with the hope that every countries have at least one infantry unit in it, we avoid an infinite loop
                        {
                            break;
                        }
                        controlLoops++;
                    }

                    //actual unit creation
                    unitTemp = coreListOfUnitsPerTurn[randomUnitNumberToChoose];


                    #endregion
                    #endregion

                    //Create new unit (the one that will be picked):
                    Unit u = new Unit();

                    // Copies the chosen template's stats into a fresh unit at level 1 with full
                    // HP, ammo, MP and autonomy, owned by this player.
                    foreach (Unit unit in coreListOfUnitsPerTurn)
                    {
                        if (unit.Name == unitTemp.Name)
                        {
                            u.Name = unit.Name;
                            u.Type = unit.Type;
                            u.FilterType = unit.FilterType;
                            u.OriginalType = unit.Type;
                            u.OwnerName = p.Name;
                            u.Country = p.Country;

                            u.AttackSound = unit.AttackSound;
                            u.MovementSound = unit.MovementSound;

                            u.ProductionYear = unit.ProductionYear;
                            u.ProductionMonth = unit.ProductionMonth;

                            // Base stats are copied so later modifiers start from the template's
                            // values.
                            u.BaseMaxHP = unit.MaxHP;
                            u.BaseSoftDamage = unit.SoftDamage;
                            u.BaseHardDamage = unit.HardDamage;
                            u.BaseAirDamage = unit.AirDamage;
                            u.BaseMaxAutonomy = unit.MaxAutonomy;
                            u.BaseMaxMP = unit.MaxMP;
                            u.BaseVisibility = unit.Visibility;

                            // Temporary MP and autonomy values start from the base values, with MP
                            // at 0.
                            u.TampMaxMP = u.BaseMaxMP;
                            u.TampMP = 0;
                            u.TampMaxAutonomy = u.BaseMaxAutonomy;
                            u.TampAutonomy = u.BaseMaxAutonomy;
                            u.Visibility = unit.Visibility;

                            u.Range = unit.Range;
                            u.Armour = unit.Armour;
                            u.MaxAutonomy = unit.MaxAutonomy;
                            u.CurrHP = unit.MaxHP;
                            u.MaxHP = unit.MaxHP;
                            u.CurrAmmo = unit.MaxAmmo;
                            u.MaxAmmo = unit.MaxAmmo;
                            u.CurrMP = unit.MaxMP;
                            u.MaxMP = unit.MaxMP;
                            u.CanCarryBombs = unit.CanCarryBombs;
                            u.CanCarryDropTank = unit.CanCarryDropTank;
                            u.CanCarryRockets = unit.CanCarryRockets;
                            u.CanCarryTorpedo = unit.CanCarryTorpedo;
                            u.CanCarryABomb = unit.CanCarryABomb;
                            u.HasBombs = unit.HasBombs;
                            u.HasRockets = unit.HasRockets;
                            u.HasDropTank = unit.HasDropTank;
                            u.HasTorpedo = unit.HasTorpedo;
                            u.HasABomb = unit.HasABomb;
                            u.IsHorsed = unit.IsHorsed;
                            u.IsMotorized = unit.IsMotorized;
                            u.IsMechanized = unit.IsMechanized;
                            u.IsEliteUnit = unit.IsEliteUnit;
                            u.SoftDamage = unit.SoftDamage;
                            u.HardDamage = unit.HardDamage;
                            u.AirDamage = unit.AirDamage;
                            u.IsCoreUnit = unit.IsCoreUnit;
                            u.IsArmouredTrain = unit.IsArmouredTrain;
                            u.IsMountaineer = unit.IsMountaineer;
                            u.IsDropable = unit.IsDropable;
                            u.IsParatrooper = unit.IsParatrooper;

                            u.IsSubmarine = unit.IsSubmarine;
                            u.IsCarrier = unit.IsCarrier;
                            u.IsCatapultPlane = unit.IsCatapultPlane;
                            u.IsDestroyer = unit.IsDestroyer;
                            u.CanCatapultPlanes = unit.CanCatapultPlanes;
                            u.IsRecon = unit.IsRecon;
                            u.IsCommander = unit.IsCommander;
                            u.IsSupplyShip = unit.IsSupplyShip;
                            u.CanBeRefueledOnCarrier = unit.CanBeRefueledOnCarrier;

                            // Fresh unit: level 1, no XP, no custom name.
                            u.Lvl = 1;
                            u.XP = 0;

                            u.CustomName = null;

                            u.HasFlamethrower = unit.HasFlamethrower;
                            u.IsPrototype = unit.IsPrototype;
                            u.IsMine = unit.IsMine;
                            u.IsRADAR = unit.IsRADAR;
                            u.IsSupplyDepot = unit.IsSupplyDepot;
                            u.IsPartisans = unit.IsPartisans;
                            u.IsMineFlail = unit.IsMineFlail;
                            u.IsLaunchSite = unit.IsLaunchSite;
                            u.IsCavalry = unit.IsCavalry;
                            u.IsPatrolBoat = unit.IsPatrolBoat;

                            u.CustomCost = unit.CustomCost;
                            // Price computed from the copied data.
                            u.CalculateAndSetUnitPrice();
                        }
                    }

                    // Random ID, which also names the counter object that Start looks up.
                    u.ID = UnityEngine.Random.Range(-int.MaxValue, int.MaxValue);

                    u.CurrAutonomy = u.MaxAutonomy;
                    // HP base and current reset to the copied maximum.
                    u.BaseMaxHP = u.MaxHP;
                    u.CurrHP = u.MaxHP;
                    // Spawned units are marked defensive.
                    u.IsDefensive = true;
                    u.OwnerPlayer = p;
                    // Placed as the tile's ground unit and added to the owner's list.
                    board[i, j].GroundUnit = u;
                    p.ListOfUnits.Add(u);

                    //create the unit in the scene
                    bool isModedGraphicsAvailable = false;
                    Sprite tempSprite = null;
                    // A modded sprite named exactly '<Country> <unit name>' replaces the standard
                    // background and unit images.
                    if (MainMenu.moddedUnitsGraphics.Count > 0)
                    {
                        foreach (Sprite s in MainMenu.moddedUnitsGraphics)
                        {
                            if (s.name.Contains(u.OwnerPlayer.Country) && s.name == u.OwnerPlayer.Country + " " + u.Name)
                            {
                                isModedGraphicsAvailable = true;
                                tempSprite = s;
                                break;
                            }
                        }
                    }

                    // Counter under unitParent, scaled by the player's unit size setting.
                    GameObject instance = Instantiate(unitPrefab, unitParent) as GameObject;
                    instance.transform.localScale = new Vector3(PlayerSettings.GetInstance().UnitSize, PlayerSettings.GetInstance().UnitSize, PlayerSettings.GetInstance().UnitSize);
                    // Counter at the tile's position, z -2.
                    instance.transform.position = new Vector3(TableOfAllTiles[i, j].transform.position.x, TableOfAllTiles[i, j].transform.position.y, -2);
                    instance.name = u.ID.ToString();
                    if (isModedGraphicsAvailable)
                    {
                        instance.GetComponent<SpriteRenderer>().sprite = tempSprite;
                        instance.transform.rotation = new Quaternion(0, 0, 0, 0);
                    }
                    else
                    {
                        instance.transform.Find("Unit representation").GetComponent<SpriteRenderer>().sprite = StaticClass.GetUnitSprite(u);
                        instance.GetComponent<SpriteRenderer>().sprite = StaticClass.GetUnitBackground(u);
                    }

                    // Planes register as the tile's air counter, all others as ground.
                    if (u.Type == "Plane")
                    {
                        TableOfAllTiles[i, j].airUnitGO = instance;
                    }
                    else
                    {
                        TableOfAllTiles[i, j].groundUnitGO = instance;
                    }
                }
            }
        }

        // Shows the counters again once all are created.
        unitParent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Spreads ownership from owned VPs over land: a breadth-first flood from all owned VPs at
    /// once, where each reached tile takes the owner of the tile it was reached from (its
    /// ownerPlayer if a VP, else its terrainOwner).
    /// </summary>
    void SetUpTerrainOwners()
    {
        Queue<Tile> frontier = new Queue<Tile>();

        // Queue flags are cleared and owned VPs seeded in one scan, in column then row order.
        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                GameData.GetInstance().map.TilesTable[i, j].OnQueue = false;

                // Only VPs with an owner seed the flood.
                if (GameData.GetInstance().map.TilesTable[i, j].IsVictoryPoint)
                {
                    if (GameData.GetInstance().map.TilesTable[i, j].ownerPlayer != null)
                    {
                        Tile start = GameData.GetInstance().map.TilesTable[i, j];
                        frontier.Enqueue(start);
                        GameData.GetInstance().map.TilesTable[i, j].OnQueue = true;
                    }
                }
            }
        }

        //Go through the list of hexes we can reach
        while (frontier.Count != 0)
        {
            // Tiles are processed in the order reached, so a tile takes its owner from the first
            // seed to reach it in steps.
            Tile current = frontier.Dequeue();

            //Go through each neighbour
            foreach (Tile next in current.neighbours)
            {
                if (!next.OnQueue)
                {
                    // Lakes pass even when typed Sea; other sea tiles neither take an owner nor
                    // pass one on.
                    if (next.Name == "Lake" || next.Type != "Sea")
                    {
                        // A VP passes its own owner; other tiles pass the owner they received.
                        if (current.ownerPlayer != null)
                        {
                            next.terrainOwner = current.ownerPlayer;
                        }
                        else
                        {
                            next.terrainOwner = current.terrainOwner;
                        }

                        frontier.Enqueue(next);
                        next.OnQueue = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws each tile's share of the ownership borders: after SetUpTerrainOwners, a tile next to a
    /// differently owned tile gets its LineRenderer traced along the hex edges facing those
    /// neighbours, coloured by the owner's country.
    /// </summary>
    void GenerateBorders()
    {
        // Hex corners relative to the tile centre: v1 top-left, v2 top-right, v3 right, v4 left,
        // v5 bottom-left, v6 bottom-right. Edges: top v1-v2, top-right v2-v3, bottom-right v3-v6,
        // bottom v6-v5, bottom-left v5-v4, top-left v4-v1.
        Vector3 v1 = new Vector3(-1.33f, +2.31f);
        Vector3 v2 = new Vector3(-1 * v1.x, v1.y);
        Vector3 v3 = new Vector3(2.65f, 0);
        Vector3 v4 = new Vector3(-1 * v3.x, v3.y);
        Vector3 v5 = new Vector3(v1.x, -1 * v1.y);
        Vector3 v6 = new Vector3(-1 * v1.x, -1 * v1.y);

        // Ownership is recomputed first, since borders compare terrainOwner.
        SetUpTerrainOwners();

        for (int i = 0; i < GameData.GetInstance().map.SizeX; i++)
        {
            for (int j = 0; j < GameData.GetInstance().map.SizeY; j++)
            {
                int numberOfNeighbours = 0;
                bool topN = false;
                bool botN = false;
                bool botL = false;
                bool botR = false;
                bool topL = false;
                bool topR = false;

                //each tile
                foreach (Tile t2 in GameData.GetInstance().map.TilesTable[i, j].neighbours)
                {

                    // Only owned tiles next to a tile with a different, non-null owner count;
                    // unowned land and sea draw nothing.
                    if (GameData.GetInstance().map.TilesTable[i, j].terrainOwner != null
                        && t2.terrainOwner != null
                        && t2.terrainOwner != GameData.GetInstance().map.TilesTable[i, j].terrainOwner)
                    {
                        numberOfNeighbours++;
                        if (t2.PosX == GameData.GetInstance().map.TilesTable[i, j].PosX && t2.PosY == GameData.GetInstance().map.TilesTable[i, j].PosY + 1)
                        {
                            topN = true;
                        }
                        else
                        if (t2.PosX == GameData.GetInstance().map.TilesTable[i, j].PosX && t2.PosY == GameData.GetInstance().map.TilesTable[i, j].PosY - 1)
                        {
                            botN = true;
                        }
                        // Neighbour direction depends on column parity, as even columns are half a
                        // row higher.
                        if (GameData.GetInstance().map.TilesTable[i, j].PosX % 2 == 0)
                        {
                            if (t2.PosX == GameData.GetInstance().map.TilesTable[i, j].PosX - 1 && t2.PosY == GameData.GetInstance().map.TilesTable[i, j].PosY + 1)
                            {
                                topL = true;
                            }
                            else
                            if (t2.PosX == GameData.GetInstance().map.TilesTable[i, j].PosX - 1 && t2.PosY == GameData.GetInstance().map.TilesTable[i, j].PosY)
                            {
                                botL = true;
                            }
                            else
                            if (t2.PosX == GameData.GetInstance().map.TilesTable[i, j].PosX + 1 && t2.PosY == GameData.GetInstance().map.TilesTable[i, j].PosY + 1)
                            {
                                topR = true;
                            }
                            else
                            if (t2.PosX == GameData.GetInstance().map.TilesTable[i, j].PosX + 1 && t2.PosY == GameData.GetInstance().map.TilesTable[i, j].PosY)
                            {
                                botR = true;
                            }
                        }
                        else
                        {
                            if (t2.PosX == GameData.GetInstance().map.TilesTable[i, j].PosX - 1 && t2.PosY == GameData.GetInstance().map.TilesTable[i, j].PosY)
                            {
                                topL = true;
                            }
                            else
                            if (t2.PosX == GameData.GetInstance().map.TilesTable[i, j].PosX - 1 && t2.PosY == GameData.GetInstance().map.TilesTable[i, j].PosY - 1)
                            {
                                botL = true;
                            }
                            else
                            if (t2.PosX == GameData.GetInstance().map.TilesTable[i, j].PosX + 1 && t2.PosY == GameData.GetInstance().map.TilesTable[i, j].PosY)
                            {
                                topR = true;
                            }
                            else
                            if (t2.PosX == GameData.GetInstance().map.TilesTable[i, j].PosX + 1 && t2.PosY == GameData.GetInstance().map.TilesTable[i, j].PosY - 1)
                            {
                                botR = true;
                            }
                        }
                    }
                }

                // No foreign neighbour: border hidden.
                if (numberOfNeighbours == 0)
                {
                    TableOfAllTiles[i, j].lineRenderer.enabled = false;
                    continue;
                }

                TableOfAllTiles[i, j].lineRenderer.enabled = true;
                // Open line by default; only the six-sided case closes the loop.
                TableOfAllTiles[i, j].lineRenderer.loop = false;

                // Border colour is the centre pixel of the owner's counter sprite, looked up among
                // modded sprites first, then in Resources. Any failure, such as a missing sprite
                // or an unreadable texture, falls back to white.
                try
                {
                    Sprite counter = null;
                    foreach (Sprite s in MainMenu.moddedUnitsGraphics)
                    {
                        if (s.name.Contains(GameData.GetInstance().map.TilesTable[i, j].terrainOwner.Country) && s.name.Contains("Counter full square"))
                        {
                            counter = s;
                            break;
                        }
                    }
                    if (counter == null)
                    {
                        counter = Resources.Load<Sprite>("Units/" + GameData.GetInstance().map.TilesTable[i, j].terrainOwner.Country + "/Counter full square");
                    }

                    TableOfAllTiles[i, j].lineRenderer.startColor = counter.texture.GetPixel(counter.texture.width / 2, counter.texture.height / 2);
                    TableOfAllTiles[i, j].lineRenderer.endColor = TableOfAllTiles[i, j].lineRenderer.startColor;
                }
                catch
                {
                    TableOfAllTiles[i, j].lineRenderer.startColor = Color.white;
                    TableOfAllTiles[i, j].lineRenderer.endColor = TableOfAllTiles[i, j].lineRenderer.startColor;
                }
                // The six-point line runs clockwise over consecutive marked edges, repeating the
                // last point to fill unused slots; edge sets that are not one contiguous run hide
                // the border. Example: topN and topR give v1, v2, v3, v3, v3, v3.
                switch (numberOfNeighbours)
                {
                    // One edge: the other four slots repeat its end point.
                    case 1:
                        {
                            if (topN)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v2);
                            }
                            else
                            if (topR)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v3);
                            }
                            else
                            if (botR)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v6);
                            }
                            else
                            if (botN)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v5);
                            }
                            else
                            if (botL)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v4);
                            }
                            else
                            if (topL)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v1);
                            }
                            else
                            {
                                TableOfAllTiles[i, j].lineRenderer.enabled = false;
                            }
                            break;
                        }
                    // Two adjacent edges; opposite or split pairs hide the border.
                    case 2:
                        {
                            if (topN && topR)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v3);
                            }
                            else
                            if (topR && botR)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v6);
                            }
                            else
                            if (botR && botN)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v5);
                            }
                            else
                            if (botN && botL)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v4);
                            }
                            else
                            if (botL && topL)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v1);
                            }
                            else
                            if (topL && topN)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v2);
                            }
                            else
                            {
                                TableOfAllTiles[i, j].lineRenderer.enabled = false;
                            }
                            break;
                        }
                    // Three adjacent edges, listed starting from each possible first edge.
                    case 3:
                        {
                            if (topN && topR && botR)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v6);
                            }
                            else
                            if (topR && botR && botN)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v5);
                            }
                            else
                            if (botR && botN && botL)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v4);
                            }
                            else
                            if (botN && botL && topL)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v1);
                            }
                            else
                            if (botL && topL && topN)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v2);
                            }
                            else
                            if (topL && topN && topR)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v3);
                            }
                            else
                            {
                                TableOfAllTiles[i, j].lineRenderer.enabled = false;
                            }
                            break;
                        }
                    // Four adjacent edges.
                    case 4:
                        {
                            if (topN && topR && botR && botN)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v5);
                            }
                            else
                            if (topR && botR && botN && botL)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v4);
                            }
                            else
                            if (botR && botN && botL && topL)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v1);
                            }
                            else
                            if (botN && botL && topL && topN)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v2);
                            }
                            else
                            if (botL && topL && topN && topR)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v3);
                            }
                            else
                            if (topL && topN && topR && botR)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v6);
                            }
                            else
                            {
                                TableOfAllTiles[i, j].lineRenderer.enabled = false;
                            }
                            break;
                        }
                    // Five edges: all six slots hold distinct corners.
                    case 5:
                        {
                            if (topN && topR && botR && botN && botL)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v4);
                            }
                            else
                            if (topR && botR && botN && botL && topL)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v1);
                            }
                            else
                            if (botR && botN && botL && topL && topN)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v2);
                            }
                            else
                            if (botN && botL && topL && topN && topR)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v3);
                            }
                            else
                            if (botL && topL && topN && topR && botR)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v5);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v6);
                            }
                            else
                            if (topL && topN && topR && botR && botN)
                            {
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v4);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v1);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v2);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v3);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v6);
                                TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v5);
                            }
                            else
                            {
                                TableOfAllTiles[i, j].lineRenderer.enabled = false;
                            }
                            break;
                        }
                    // All six sides: closed loop through every corner.
                    case 6:
                        {
                            TableOfAllTiles[i, j].lineRenderer.SetPosition(0, v1);
                            TableOfAllTiles[i, j].lineRenderer.SetPosition(1, v2);
                            TableOfAllTiles[i, j].lineRenderer.SetPosition(2, v3);
                            TableOfAllTiles[i, j].lineRenderer.SetPosition(3, v6);
                            TableOfAllTiles[i, j].lineRenderer.SetPosition(4, v5);
                            TableOfAllTiles[i, j].lineRenderer.SetPosition(5, v4);
                            TableOfAllTiles[i, j].lineRenderer.loop = true;
                            break;
                        }
                    // Any other count hides the border.
                    default:
                        {
                            TableOfAllTiles[i, j].lineRenderer.enabled = false;
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Opens or closes the events panel depending on whether it is active.
    /// </summary>
    public void ManageEventsPanel_Button()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (events_panel.gameObject.activeSelf)
        {
            events_panel.Close();
        }
        else
        {
            events_panel.Open();
        }
    }

    /// <summary>
    /// Clears Steam rich presence on exit when the Steam client is running.
    /// </summary>
    void OnApplicationQuit()
    {
        if (SteamAPI.IsSteamRunning())
        {
            SteamFriends.ClearRichPresence();
        }
    }

    #endregion

    /// <summary>
    /// Row data for SaveMapDataToCSV; numeric fields start at zero and are accumulated per player.
    /// </summary>
    private class PlayerData
    {
        public string playerName;
        public string playerCountry;
        public int manpowerTotal;
        public int manpowerAvailable;
        public int manpowerUsed;
        public int unitsAmount;
        public int baseIncome;
        public int upkeepTotal;
        public int finalIncome;
    }
}
