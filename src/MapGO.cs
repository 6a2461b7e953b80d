/*
 * Sets up and runs the hex map of a turn-based scenario as a Unity MonoBehaviour singleton. Awake
 * resets shared static state, applies scenario settings, normalises unit data and diplomacy, then
 * builds one TileGO per Tile of GameData's map and respawns living units onto them. Start
 * schedules further setup through name-based Invoke calls a few tenths of a second apart:
 * geographical areas, AI harbour validity, initial unit facing and the political overlay. Static
 * methods turn the victory conditions into UIManager.matchResult and isOver, and rebuild fog of
 * war and territory ownership from victory-point owners. They read the static lists filled here
 * and the alliance flags cached by RefreshAlliancesAndWarsForCurrentPlayers, while instance
 * methods draw movement overlays, border lines and the political map with its country labels.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapGO : MonoBehaviour
{
    public const float DISTANCE_BETWEEN_TWO_TILES = 5.15f;

    /// <summary>
    /// Assigned first thing in Awake. Static methods here reach instance fields through it, as
    /// ClearTargetedUnits does with targetsParent, so they only work after this component has
    /// awoken.
    /// </summary>
    public static MapGO instance; // Singleton
    /// <summary>
    /// Reset to false in Awake and set true in GenerateMapAndInitializePlayers only when no player
    /// in the list is non-computer. The victory checks then judge the result from the current
    /// player's side instead of a human's.
    /// </summary>
    public static bool IsAIOnly;
    public static Unit unitBeforeRightClickStats;
    public static UnitGO selectedUnitGO; // Pointer to the selected unit
    public static TileGO clickedTile; // Pointer to the clicked tile

    /// <summary>
    /// Victory-point tiles, appended during map generation in column-then-row order and rebuilt the
    /// same way by UpdateVpsList. CheckEndOfScenarioHoldingAllVPs takes the faction of its first
    /// entry as the reference faction.
    /// </summary>
    public static System.Collections.Generic.List<TileGO> listOfAllVps;
    /// <summary>
    /// Number of victory points flagged PrimaryObjective, counted during map generation. Zero makes
    /// CheckEndOfScenarioHoldingAllMajorVPs report NOT_SETUP.
    /// </summary>
    public static int numberOfMajorVP;
    public static System.Collections.Generic.List<TileGO> listOfCurrentPlayerVPs;
    /// <summary>
    /// Reset to 0 in Awake. CheckEndOfScenarioHoldingAllMajorVPs reports the major-VP result when
    /// this equals numberOfMajorVP, so code that captures or loses a primary objective has to keep
    /// it in step.
    /// </summary>
    public static int numberOfCapturedMajorVPByFaction;
    /// <summary>
    /// Set true by CheckIfEndOfScenario together with UIManager.matchResult. Reset in Awake so a
    /// newly loaded map starts unfinished, since static fields survive scene changes.
    /// </summary>
    public static bool isOver;
    public static bool IsPathing;
    /// <summary>
    /// Read once at the end of Awake to decide whether to write a save into the saves folder, then
    /// cleared. It therefore has to be set before this map's MapGO awakes.
    /// </summary>
    public static bool INeedToMakeABackupOfTheCampaign;
    /// <summary>
    /// Copy of Turns.humanPlayer taken once player resolution has finished in
    /// GenerateMapAndInitializePlayers, so the human player the save loaded with stays available
    /// after Turns.humanPlayer changes.
    /// </summary>
    public static Player onSaveLoadedHumanPlayer;

    public GameObject panelAllStatsSelectedUnit;
    public GameObject panelAllStatsOtherUnit;
    public GameObject leftSideUI_Panel;

    /// <summary>
    /// Created and started in Awake, so it measures time since this map's MapGO woke, not since the
    /// application launched.
    /// </summary>
    public static Stopwatch timeElapsedSinceGameStarted;

    [Header("Lists")]
    public static System.Collections.Generic.HashSet<TileGO> radarDetections;
    public static System.Collections.Generic.HashSet<TileGO> sonarDetections;
    public static System.Collections.Generic.HashSet<TileGO> listOfSpawnableTiles;
    /// <summary>
    /// Emptied by ClearTargetedUnits at the same moment the TargetGO children of targetsParent are
    /// destroyed.
    /// </summary>
    public static System.Collections.Generic.List<GameObject> listOfTargetedUnit;
    /// <summary>
    /// Tiles to highlight. ShowPotentialtileColor draws one overlay object per entry under
    /// potentialTiles_parent, and DestroyPotentialTilesAboveMap removes those objects and empties
    /// this list.
    /// </summary>
    public static System.Collections.Generic.List<TileGO> listOfPotentialTilesAboveTheMap;
    /// <summary>
    /// Filled in RespawnPlayerUnits with the UnitGO of each respawned unit whose IsCommander flag
    /// is set.
    /// </summary>
    public static System.Collections.Generic.List<UnitGO> listOfAllGeneralsOnTheMap;
    /// <summary>
    /// Filled during map generation with the TileGO of each tile whose Bridge flag is set.
    /// </summary>
    public static System.Collections.Generic.List<TileGO> listOfAllBridgesOnTheMap;

    [Header("Transform")]
    public Transform unitsParent;
    public Transform targetsParent;
    public Transform commandersParent;
    public Transform potentialTiles_parent;
    public Transform RADARParent;
    public Transform SONARParent;
    public Transform politicalMap_parent;

    [Header("GameObjects")]
    public GameObject selectedUnitIcon;
    public UnitGO unitPrefab;
    public UnitGO unitCorePrefab;
    public TileGO baseTilePrefab;
    public GameObject startScenario_Panel;
    public GameObject unitStatsPanel;
    public GameObject selectedUnitStatsPanel;
    public GameObject otherUnitStatsPanel;
    public GameObject moreStatsPanel;
    public GameObject potentialDamagePanel;

    [Header("Political map")]
    [SerializeField] private GameObject _politicalMapOpacityBox;
    [SerializeField] private AnimationCurve _politicalNameSize_curve;
    [SerializeField] private AnimationCurve _countryNamesOpacity_curve;
    public PoliticalHexRenderer _politicalHexRenderer_prefab;
    public TMP_Text _politicalCountryName_textmesh;
    [SerializeField] private Slider _politicalMapOpacity_slider;

    /// <summary>
    /// Reference unit catalogue from StaticClass.GetAllUnits, sorted ascending by Cost in Awake
    /// after prices are calculated. It is passed to StaticClass.UpdateUnitStatsOnTurnOne and to the
    /// research setup as the source of unit data.
    /// </summary>
    public System.Collections.Generic.List<Unit> listOfAllUnits;
    public Vector3 selectedUnitIconOriginalScale;
    /// <summary>
    /// Three times the scene scale of the selection icon; UnselectUnit tweens the icon towards it
    /// while fading the icon out.
    /// </summary>
    public Vector3 selectedUnitIconOriginalScaleBIG;

    /// <summary>
    /// Country sets answered by IsMinor, IsNavalMinor and IsNavalPower. They are built in Awake and
    /// use the default case-sensitive string comparison, so a country string must match an entry
    /// exactly, dot prefix included.
    /// </summary>
    private System.Collections.Generic.HashSet<string> _minors;
    private System.Collections.Generic.HashSet<string> _navalPowers;
    private System.Collections.Generic.HashSet<string> _navalMinors;
    private System.Collections.Generic.List<TMP_Text> _countryNames = new();
    /// <summary>
    /// Indexed [x, y] like the tile table. Entries stay null for tiles that had no terrainOwner
    /// when GeneratePoliticalMap ran.
    /// </summary>
    private PoliticalHexRenderer[,] _politicalHexRenderers;

    private void Awake()
    {
        // Set before anything else so that UIManager and the other scripts called further down in
        // Awake can already reach this instance.
        instance = this;

        // Static flags shared across scenes are put back to in-game values, and the end flag, the
        // pathing flag and both major-VP counters restart at zero, because static fields keep
        // their values from a previous map.
        MainMenu.isEditor = false;
        UIManager.isUIOpen = true;
        isOver = false;
        IsPathing = false;
        numberOfCapturedMajorVPByFaction = 0;
        numberOfMajorVP = 0;

        IsAIOnly = false;
        UIManager.isNATO = PlayerSettings.GetInstance().UseNATObyDefault;
        MainMenu.isMainMenu = false;
        // Restores normal game speed in case an earlier scene left the game paused; UnselectUnit
        // returns early while timeScale is 0.
        Time.timeScale = 1;
        QualitySettings.pixelLightCount = 0;//Force Unity to not calculate Point Light since we deactivated them anyway and there should be none (perhaps 1 for the strategic nuke)

        timeElapsedSinceGameStarted = new Stopwatch();
        timeElapsedSinceGameStarted.Start();

        // Both turn pointers are cleared so GenerateMapAndInitializePlayers resolves them from
        // this map's players instead of keeping players from an earlier map.
        Turns.humanPlayer = null;
        Turns.currPlayer = null;

        //Dict initialization
        radarDetections = new System.Collections.Generic.HashSet<TileGO>();
        sonarDetections = new System.Collections.Generic.HashSet<TileGO>();
        listOfSpawnableTiles = new System.Collections.Generic.HashSet<TileGO>();
        listOfTargetedUnit = new System.Collections.Generic.List<GameObject>();
        listOfPotentialTilesAboveTheMap = new System.Collections.Generic.List<TileGO>();
        listOfAllVps = new System.Collections.Generic.List<TileGO>();
        listOfCurrentPlayerVPs = new System.Collections.Generic.List<TileGO>();
        listOfAllBridgesOnTheMap = new System.Collections.Generic.List<TileGO>();
        listOfAllGeneralsOnTheMap = new System.Collections.Generic.List<UnitGO>();
        // Fetched here and replaced further down by a copy sorted by Cost, after prices have been
        // calculated.
        listOfAllUnits = StaticClass.GetAllUnits();

        // Naval powers are listed both plainly and with a leading dot; IsNavalPower matches exact
        // strings only, so each spelling needs its own entry.
        _navalPowers = new()
        {
            "USA",
            ".USA",
            "Great Britain",
            ".Great Britain",
            "United Kingdom",
            ".United Kingdom",
            "Japan",
            ".Japan",
            "Italy",
            ".Italy"
        };

        _minors = new()
        {
            "Afghanistan",
            "Belgium",
            "Brazil",
            "British Raj",
            "Bulgaria",
            "Croatia",
            "China",
            "Communist China",
            "Denmark",
            "Estonia",
            "Finland",
            "Greece",
            "Hungary",
            "Iran",
            "Iraq",
            "Ireland",
            "Latvia",
            "Lithuania",
            "Luxembourg",
            "Manchukuo",
            "Mongolia",
            "Netherlands",
            "New Zealand",
            "Norway",
            "Philippines",
            "Portugal",
            "Romania",
            "Saudi Arabia",
            "Slovakia",
            "Spain",
            "Spanish Republic",
            "Sweden",
            "Switzerland",
            "Thailand",
            "Yugoslavia"
        };

        _navalMinors = new()
        {
            "New Zealand",
            "Netherlands",
            "Spain"
        };

        // When at least one modded country is loaded, these dot-prefixed countries also count as
        // minors. With mods, .Great Britain and .Italy are then both minors and naval powers.
        if (MainMenu.moddedCountries.Count > 0)
        {
            _minors.Add(".Baden");
            _minors.Add(".Bavaria");
            _minors.Add(".Berber States");
            _minors.Add(".Brunswick");
            _minors.Add(".Denmark");
            _minors.Add(".Etruria");
            _minors.Add(".Genoa");
            _minors.Add(".Great Britain");
            _minors.Add(".Hannover");
            _minors.Add(".Hesse");
            _minors.Add(".Holland");
            _minors.Add(".Italy");
            _minors.Add(".Mecklenburg");
            _minors.Add(".Modena");
            _minors.Add(".Naples");
            _minors.Add(".Nassau");
            _minors.Add(".Netherlands");
            _minors.Add(".Oldenburg");
            _minors.Add(".Ottomans");
            _minors.Add(".Papal States");
            _minors.Add(".Parma");
            _minors.Add(".Persia");
            _minors.Add(".Portugal");
            _minors.Add(".Sardinia");
            _minors.Add(".Saxony");
            _minors.Add(".Sicily");
            _minors.Add(".Spain");
            _minors.Add(".Sweden");
            _minors.Add(".Switzerland");
            _minors.Add(".Tuscany");
            _minors.Add(".Venice");
            _minors.Add(".Warsaw");
            _minors.Add(".Westphalia");
            _minors.Add(".Wurttemberg");
            _minors.Add(".Wurzburg");
            _minors.Add(".Westphalia");
        }

        // The icon's scale from the scene is captured before any tween changes it, so UnselectUnit
        // can grow it to three times this value.
        selectedUnitIconOriginalScale = selectedUnitIcon.transform.localScale;
        selectedUnitIconOriginalScaleBIG = selectedUnitIconOriginalScale * 3f;

        // Each scenario switch forces the matching player setting off. The notice only appears
        // when the setting was on, so a player who already had it off sees nothing; the same
        // pattern is used for research and upkeep below.
        if (GameData.GetInstance().map.DisableManpower)
        {
            if (PlayerSettings.GetInstance().Manpower)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("info-scenario disable manpower"), 2f);
            }
            PlayerSettings.GetInstance().Manpower = false;
        }

        if (GameData.GetInstance().map.DisableResearch)
        {
            if (PlayerSettings.GetInstance().TechTree)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("info-scenario disable research"), 2f);
            }
            PlayerSettings.GetInstance().TechTree = false;
        }

        if (GameData.GetInstance().map.DisableUpkeep)
        {
            if (PlayerSettings.GetInstance().Upkeep)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("info-scenario disable upkeep"), 2f);
            }
            PlayerSettings.GetInstance().Upkeep = false;
        }

        // Countries of the players in this scenario, so that unit prices are only calculated for
        // units of countries that are actually played.
        System.Collections.Generic.HashSet<string> playerCountries = new();
        foreach(Player player in GameData.GetInstance().listOfPlayers)
        {
            playerCountries.Add(player.Country);
        }

        for (int i = 0; i < listOfAllUnits.Count; i++)
        {
            // A ProductionMonth of 0 is replaced by 1 for every catalogue unit, whether or not its
            // country is played.
            if (listOfAllUnits[i].ProductionMonth == 0)
            {
                listOfAllUnits[i].ProductionMonth = 1;
            }

            if (playerCountries.Contains(listOfAllUnits[i].Country))
            {
                listOfAllUnits[i].CalculateAndSetUnitPrice();                
            }
        }
        // Sorting runs after the price calculation above. OrderBy is a stable sort, so units with
        // equal Cost keep their catalogue order.
        listOfAllUnits = listOfAllUnits.OrderBy(x => x.Cost).ToList();

        // Missing collections are replaced by empty ones, so later code such as
        // CheckEndOfScenarioHoldingVPs can read Count without a null check.
        if(GameData.GetInstance().map.listOfVPThatNeedsToBeHeld == null)
        {
            GameData.GetInstance().map.listOfVPThatNeedsToBeHeld = new System.Collections.Generic.Dictionary<Tile, string>();
        }
        if (GameData.GetInstance().messages == null)
        {
            GameData.GetInstance().messages = new();
        }

        if (PlayerSettings.GetInstance().MoreContrastSelectedUnit)
        {
            selectedUnitIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Prefabs/UI/Selected unit more contrast");
        }

        // Winter covers months 11 through 3: for a date in March (3) the second test holds, in
        // April (4) neither test holds, and in November (11) the first does.
        GameData.GetInstance().map.IsWinter = (GameData.GetInstance().map.Date.Month >= 11 || GameData.GetInstance().map.Date.Month < 4);

        // Tile data is refreshed before diplomacy setup and map generation, which both run further
        // down in this method.
        StaticClass.UpdateTilesData(true);

        // Diplomacy lists are filled before the map is built, so alliance and war queries made
        // during and after generation find them in place.
        SetupDiplomacyOnMapStarts();
        GenerateMapAndInitializePlayers();

        // Called only after map generation has filled listOfAllVps and numberOfMajorVP.
        UIManager.instance.UpdateVPtext();

        // The backup save is named after the scenario, or after the selected map file without its
        // extension when ScenarioName is empty, e.g. a map file Map1.json with no scenario name is
        // saved as Map1.
        if(INeedToMakeABackupOfTheCampaign)
        {
            if(string.IsNullOrEmpty(GameData.GetInstance().map.ScenarioName))
            {
                GameData.GetInstance().SaveToSavesFolder(Path.GetFileNameWithoutExtension(MainMenu.selectedMap.FullName));
            }
            else
            {
                GameData.GetInstance().SaveToSavesFolder(GameData.GetInstance().map.ScenarioName);
            }
        }

        INeedToMakeABackupOfTheCampaign = false;
    }

    private void Start()
    {
        // Reserves room for 800 simultaneous LeanTween tweens; it runs in Start, before
        // UnselectUnit or other code here can create any tween.
        LeanTween.init(800);

        Policies.InitializePolicies();

        // Manpower is seeded once per map because the flag is stored on the map, so a loaded save
        // that already did it keeps its players' values. Each player starts with maximum minus
        // fielded manpower, e.g. 500 maximum and 120 fielded leaves 380 available.
        if (!GameData.GetInstance().map.InitializedManpower)
        {
            GameData.GetInstance().map.InitializedManpower = true;
            foreach (Player player in GameData.GetInstance().listOfPlayers)
            {
                player.SetAvailableManpower(player.CalculateMaxManpower() - player.GetFieldedManpower());
            }
        }

        // These refreshes come after the manpower seeding so the displayed values already include
        // it.
        UIManager.instance.RefreshManpower();
        UIManager.instance.RefreshMoneyAmountUI();
        UIManager.instance.RefreshIncomePerTurnUI();

        // Reopens the end-of-turn panel when the loaded save was made with that panel open.
        if (MainMenu.isLoadedGame && GameData.GetInstance().endOfTurnPanelOpen)
        {
            Turns.instance.ShowHumanEndTurnPanel();
        }

        // Invoke looks each method up by name at runtime, so renaming one of these methods stops
        // it from running without any compile error. The delays fix the order: geographical areas,
        // AI harbours, unit facing (new games only), then the political map.
        Invoke("AssignGeographicalAreas", 0.1f);
        Invoke("SetupValidHarboursForAI", 0.2f);

        if (!MainMenu.isLoadedGame)
        {
            Invoke("MakeUnitsFaceRightDirection", 0.3f);
        }

        Invoke("GeneratePoliticalMap", 0.4f);

        SteamManager.SetRichPresenceStatus(SteamStatuses.DEFAULT);
    }

    /// <summary>
    /// Parameterless wrapper so Start can schedule StaticClass.AssignGeographicalAreas through
    /// Invoke, which only calls methods of this component by name.
    /// </summary>
    private void AssignGeographicalAreas()
    {
        StaticClass.AssignGeographicalAreas();
    }

    /// <summary>
    /// Exact, case-sensitive lookup in the minors built in Awake, including the dotted modded names
    /// when modded countries are loaded.
    /// </summary>
    public bool IsMinor(string p_country)
    {
        return _minors.Contains(p_country);
    }

    /// <summary>
    /// Answers only from the three names set in Awake; the modded additions in Awake go to the
    /// minors, not to this set.
    /// </summary>
    public bool IsNavalMinor(string p_country)
    {
        return _navalMinors.Contains(p_country);
    }

    public bool IsNavalPower(string p_country)
    {
        return _navalPowers.Contains(p_country);
    }

    /// <summary>
    /// Called when the scenario start panel is closed: it plays the click, hides the panel and
    /// releases the UI lock set in Awake. When the current player is a computer, startTurn is set
    /// and the hourglass animation runs, but in realtime multiplayer only on the master client.
    /// </summary>
    public void StartScenario()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        startScenario_Panel.SetActive(false);
        UIManager.isUIOpen = false;

        if (Turns.currPlayer.IsComputer && (!StaticClass.IsRealtimeMultiplayer() || StaticClass.IsMasterClient()))
        {
            AI.instance.startTurn = true;
            Turns.instance.ScenarioStartAnimateHourglass();
        }
    }

    /// <summary>
    /// Completes missing map data, resolves the current and human players, then builds the scene:
    /// one TileGO per tile under this transform and a UnitGO for each living unit on a tile. It
    /// must run after SetupDiplomacyOnMapStarts and before anything that reads listOfAllVps or tile
    /// GameObjects.
    /// </summary>
    private void GenerateMapAndInitializePlayers()
    {
        if(GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled == null)
        {
            GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled = new System.Collections.Generic.Dictionary<Unit, bool>();
        }
        if (GameData.GetInstance().map.Notifications == null)
        {
            GameData.GetInstance().map.Notifications = new();
        }
        if (GameData.GetInstance().map.Events == null)
        {
            GameData.GetInstance().map.Events = new();
        }

        // A map without a weather table gets the default one before Turns.instance.ManageWeather
        // runs at the end of this method.
        if(GameData.GetInstance().map.WeatherChanceTable == null)
        {
            GameData.GetInstance().map.GenerateDefaultWeatherTable();
        }

        // In an online game the local user takes the Player2 slot when it is empty and the user is
        // not already Player1.
        if (GameData.GetInstance().map.IsOnlineGame && GameData.GetInstance().map.Player2 == null 
            && GameData.GetInstance().map.Player1 != PlayerSettings.GetInstance().Username)
        {
            GameData.GetInstance().map.Player2 = PlayerSettings.GetInstance().Username;
        }

        // Carried-over campaign units are merged in before the per-player loop below, so they get
        // owners, manpower costs and names like every other unit.
        LoadPrevCampaignPlayers();

        // The local game settings are backed up first; then a save with locked settings, an online
        // game or realtime multiplayer replaces them with the game's own settings.
        MainMenu.gameSettingsBackup.Backup();
        if(GameData.GetInstance().gameSettings.saveLocked || GameData.GetInstance().map.IsOnlineGame 
            || StaticClass.IsRealtimeMultiplayer())
        {
            PlayerSettings.ApplyGameSettings(GameData.GetInstance().gameSettings);
        }
        
        // Per-player collections missing from the data are created empty. A player without
        // CurrentUnitsResearch also gets default research points from the unit catalogue.
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (player.ListOfUnitsResearched == null)
            {
                player.ListOfUnitsResearched = new();
            }
            if(player.ListActivePolicies == null)
            {
                player.ListActivePolicies = new();
            }
            if(player.Stats == null)
            {
                player.Stats = new();
            }
            if (player.PurchasedUnits == null)
            {
                player.PurchasedUnits = new();
            }
            if(player.LineDatas == null)
            {
                player.LineDatas = new();
            }
            if (player.CurrentUnitsResearch == null)
            {
                player.CurrentUnitsResearch = new();
                player.SetDefaultResearchPointsAmount(listOfAllUnits);
            }

            // Outside campaigns, a player who has researched nothing while the tech tree is on
            // gets default research points too, so this can run in addition to the call just
            // above.
            if (player.ListOfUnitsResearched.Count == 0 && PlayerSettings.GetInstance().TechTree && !GameData.GetInstance().map.IsCampaign)
            {
                player.SetDefaultResearchPointsAmount(listOfAllUnits);
            }

            player.SetupIdeology();

            //Initialize unit category id if something went wrong (version 9.66)
            if (MainMenu.isLoadedGame == false)
            {
                player.UnitCategoriesQuantity = null;
            }
            // newGame is read after the reset above, so it is true for every new game and for a
            // loaded save without category quantities; only in that case is each unit given a
            // category ID in the loop below.
            var newGame = player.UnitCategoriesQuantity == null;
            player.CheckForMissingUnitsCategories();

            // Each unit is linked back to its owner both by reference and by name;
            // CheckEndOfScenarioTargetsUnits and RespawnPlayerUnits later use OwnerName to restore
            // a missing OwnerPlayer.
            foreach(Unit unit in player.ListOfUnits)
            {
                unit.OwnerPlayer = player;
                unit.OwnerName = player.Name;
                unit.SetCommissionDate();
                unit.CalculateAndSetManpowerCost();

                // Reserve units get their catalogue stats and default rotation here; units
                // standing on tiles get the same treatment in RespawnPlayerUnits.
                if (unit.IsReserve)
                {
                    StaticClass.UpdateUnitStatsOnTurnOne(unit, listOfAllUnits);
                    unit.SetDefaultAuthorizedRotation();
                }

                if (newGame)
                {
                    player.AssignUnitCategoryID(unit);
                }

                // BackwardCompatibility - Generate and Assign name to unit
                unit.SetUnitCustomName();
            }        
        }       

        // A loaded save marks the player whose turn it is with IsPlaying; the first such player in
        // list order becomes the current player.
        if (MainMenu.isLoadedGame) //Find current player after loading campaign
        {
            foreach (Player player in GameData.GetInstance().listOfPlayers)
            {
                if (player.IsPlaying)
                {
                    Turns.currPlayer = player;
                    break;
                }
            }

            // Fallback when no player is marked: the turn goes to the player after
            // BackUpPlayerPlaying in list order, wrapping around, e.g. with three players and the
            // backup at index 2, the player at (2 + 1) % 3 = 0 plays.
            if(Turns.currPlayer == null)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-curr player is null"), 2f);
                if(GameData.GetInstance().map.BackUpPlayerPlaying != null)
                {
                    UIManager.ShowMessage(LocalizationManager.Translate("info-loading player backup"), 2f);
                    //Try to workaround to find the player that should be playing Turn
                    for(byte i = 0; i < GameData.GetInstance().listOfPlayers.Count; i++)
                    {
                        if (GameData.GetInstance().listOfPlayers[i].Name == GameData.GetInstance().map.BackUpPlayerPlaying)
                        {
                            GameData.GetInstance().listOfPlayers[(i + 1) % GameData.GetInstance().listOfPlayers.Count].IsPlaying = true;
                            Turns.currPlayer = GameData.GetInstance().listOfPlayers[(i + 1) % GameData.GetInstance().listOfPlayers.Count];
                            break;
                        }
                    }

                    if (Turns.currPlayer == null)
                    {
                        UIManager.ShowMessage(LocalizationManager.Translate("error-could not load player backup"), 2f);
                    }
                    else
                    {
                        UIManager.ShowMessage(LocalizationManager.Translate("info-loaded player backup"), 2f);
                    }
                } else
                {
                    // Without a backup name, every player with IsPlayingFirst is marked playing,
                    // and since the loop does not stop, the last such player becomes the current
                    // player.
                    UIManager.ShowMessage(LocalizationManager.Translate("error-could not load player backup"), 2f);
                    foreach (Player player in GameData.GetInstance().listOfPlayers)
                    {
                        if (player.IsPlayingFirst)
                        {
                            player.IsPlaying = true;
                            Turns.currPlayer = player;
                        }
                    }
                }
            }

            //Find human player linked to current player's faction
            if (Turns.humanPlayer == null)
            {
                // The human player becomes the last non-computer player of the current player's
                // faction who is marked playing; the next loop drops the playing requirement when
                // nobody matched.
                foreach (Player player in GameData.GetInstance().listOfPlayers)
                {
                    if (!player.IsComputer && player.Faction == Turns.currPlayer.Faction && player.IsPlaying)
                    {
                        Turns.humanPlayer = player;
                    }
                }
            }

            if (Turns.humanPlayer == null)
            {
                foreach (Player player in GameData.GetInstance().listOfPlayers)
                {
                    if (!player.IsComputer && player.Faction == Turns.currPlayer.Faction)
                    {
                        Turns.humanPlayer = player;
                    }
                }
            }
        }
        else
        {
            // New games reset each event's remaining executions to its maximum.
            foreach(Event e in GameData.GetInstance().map.Events)
            {
                e.ExecutionsLeft = e.MaxExecutions;
            }

            // The map file name is recorded only for local games, not for online or realtime
            // multiplayer ones.
            if(!GameData.GetInstance().map.IsOnlineGame && !StaticClass.IsRealtimeMultiplayer())
            {
                GameData.GetInstance().map.FileName = StaticClass.GetFileNameWithoutExtension(MainMenu.selectedMap);
            }
        

            foreach (Player player in GameData.GetInstance().listOfPlayers)
            {
                if(GameData.GetInstance().map.IsCampaign && PlayerSettings.GetInstance().Policies && player.HighCommandPoints == 0 && player.IsComputer)
                {
                    player.HighCommandPoints = 100; // Give 100 HC points for all AI
                }

                // The player flagged IsPlayingFirst starts. If several are flagged, the last one
                // becomes currPlayer, and humanPlayer is only replaced by non-computer ones.
                if (player.IsPlayingFirst)
                {
                    player.IsPlaying = true;
                    Turns.currPlayer = player;
                    if (!player.IsComputer)
                    {
                        Turns.humanPlayer = player;
                    }
                }

                //Apply player income modifier
                player.MoneyAmount = (int)(player.MoneyAmount * (player.IncomeModifier / 10f));

                // Every unit of every player starts a new game with 2 action points.
                foreach (Unit unit in player.ListOfUnits)
                {
                    unit.ActionPoints = 2;
                }
            }
        }

        // When no human was found yet, the first non-computer player in the list is taken;
        // IsAIOnly stays true only if the list has none.
        if (Turns.humanPlayer == null)
        {
            IsAIOnly = true;
            foreach (Player player in GameData.GetInstance().listOfPlayers)
            {
                if (!player.IsComputer)
                {
                    Turns.humanPlayer = player;
                    IsAIOnly = false;
                    break;
                }
            }
        }

        // In realtime multiplayer the human player is looked up by the local username, overriding
        // the choice made above.
        if (StaticClass.IsRealtimeMultiplayer())
        {
            GameData.GetInstance().FindPlayerByNickname(PlayerSettings.GetInstance().Username, out Turns.humanPlayer);
        }

        onSaveLoadedHumanPlayer = Turns.humanPlayer; //Create backup

        if (Turns.currPlayer.IsComputer) // This is for the campaign mode, when a save was made before the AI made their end of turn
        {
            Turns.currPlayer.IsPlaying = false;
        }

        // Neighbour lists are built before any TileGO exists; the flood fills later in this class
        // walk tile.neighbours.
        StaticClass.GetAllTilesNeighbours();

        //Leave OnAwake and start tile generation
        gameObject.SetActive(false);
        // With this object and the units parent inactive, the tile and unit objects created below
        // are inactive in the hierarchy, so Unity defers their Awake and OnEnable until both
        // parents are reactivated after the loop.
        unitsParent.gameObject.SetActive(false);
        Map map = GameData.GetInstance().map;
        int mapSizeX = map.SizeX, mapSizeY = map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        for (short i = 0; i < mapSizeX; i++)
        {
            for (short j = 0; j < mapSizeY; j++)
            {
                // Each tile gets its TileGO before units are respawned, because RespawnPlayerUnits
                // stores the new UnitGO on that TileGO. The object name is column then row, e.g.
                // "3 7".
                tilesTable[i, j].tileGO = Instantiate(baseTilePrefab, transform);
                var tileGO = tilesTable[i, j].tileGO;
                tileGO.name = i + " " + j;
                StaticClass.SetAutoCoasts(tilesTable[i, j]);
                tileGO.tile = tilesTable[i, j];

                // Columns are 4.42 world units apart and rows 5.10; even columns sit 2.55 higher,
                // so tile (1, 2) lands at (4.42, 10.2) and tile (2, 2) at (8.84, 12.75).
                // GeneratePoliticalMap uses the same layout.
                if (i % 2 != 0)
                {
                    tileGO.transform.position = new Vector2(i * 4.42f, j * 5.10f);
                }
                else
                {
                    tileGO.transform.position = new Vector2(i * 4.42f, j * 5.10f + 2.55f);
                }

                // Dead or missing units are removed from the tile data, so later loops only meet
                // living units on tiles.
                if (tilesTable[i, j].AirUnit != null && !tilesTable[i, j].AirUnit.IsDead)
                {
                    RespawnPlayerUnits(tileGO, tilesTable[i, j].AirUnit);
                }
                else
                {
                    tilesTable[i, j].AirUnit = null;
                }

                if(tilesTable[i, j].GroundUnit != null && !tilesTable[i, j].GroundUnit.IsDead)
                {
                    RespawnPlayerUnits(tileGO, tilesTable[i, j].GroundUnit);
                }
                else
                {
                    tilesTable[i, j].GroundUnit = null;
                }
                // Victory points are registered in listOfAllVps and get their flag; in a new game
                // their capture counter starts at 255.
                if (tilesTable[i, j].IsVictoryPoint)
                {
                    listOfAllVps.Add(tileGO);
                    if (!MainMenu.isLoadedGame)
                    {
                        tilesTable[i, j].NumberOfTurnsSinceVPGotCaptured = 255;
                    }
                    tileGO.SetVPFlag();

                    //Try to find potential missing data about original country owner
                    if (string.IsNullOrEmpty(tilesTable[i, j].OriginalCountryOwner))
                    {
                        // An empty OriginalCountryOwner is filled with the current owner's
                        // country, so RemoveBordersFOW treats the tile as unoccupied until its
                        // owner's country changes.
                        tilesTable[i, j].OriginalCountryOwner = tilesTable[i, j].ownerPlayer.Country;
                    }

                    // Only primary objectives count towards numberOfMajorVP, which
                    // CheckEndOfScenarioHoldingAllMajorVPs compares with the captured counter.
                    if (tilesTable[i, j].PrimaryObjective)
                    {
                        numberOfMajorVP++;
                    }
                }

                if (!string.IsNullOrEmpty(tilesTable[i, j].CityName))
                {
                    tileGO.SetCityName();
                }

                if (tilesTable[i, j].Bridge)
                {
                    listOfAllBridgesOnTheMap.Add(tileGO);
                }

                //Fix for old save files
                if (!MainMenu.isLoadedGame && map.turnCount <= 1 && tilesTable[i, j].enumSeason == TileSeason.DESERT)
                {
                    // On the first turn of a new game, desert tile names are mapped to their plain
                    // counterparts, e.g. DesertHill becomes Hill, while the desert season itself
                    // stays in enumSeason.
                    if (tilesTable[i, j].Name == "Desert1")
                    {
                        tilesTable[i, j].Name = "Plain";
                    }
                    else if (tilesTable[i, j].Name == "DesertHill")
                    {
                        tilesTable[i, j].Name = "Hill";
                    }
                    else if (tilesTable[i, j].Name == "DesertVillage")
                    {
                        tilesTable[i, j].Name = "Village";
                    }
                    else if (tilesTable[i, j].Name == "Desert forest")
                    {
                        tilesTable[i, j].Name = "ThinForest";
                    }
                    else if (tilesTable[i, j].Name == "DesertAirport")
                    {
                        tilesTable[i, j].Name = "Airport";
                    }
                }

                // The sprite is set last, after the renaming above may have changed the tile name.
                tileGO.SetSprite();
            }
        }

        // Reactivating the parents runs the deferred Awake and OnEnable of every tile and unit
        // object created above.
        gameObject.SetActive(true);
        unitsParent.gameObject.SetActive(true);

        Turns.instance.ManageWeather();
    }

    /// <summary>
    /// Rebuilds listOfAllVps from the tile table in the same column-then-row order as map
    /// generation. Call it after victory points are added or removed so the victory checks and fog
    /// updates see the change.
    /// </summary>
    public void UpdateVpsList()
    {
        listOfAllVps.Clear();

        int mapSizeX = GameData.GetInstance().map.SizeX, mapSizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        for (int i = 0; i < mapSizeX; i++)
        {
            for (int j = 0; j < mapSizeY; j++)
            {
                if (tilesTable[i, j].IsVictoryPoint)
                {
                    listOfAllVps.Add(tilesTable[i, j].tileGO);
                }
            }
        }
    }

    /// <summary>
    /// This code retrieve saved players core units between campaign battles
    /// </summary>
    private void LoadPrevCampaignPlayers()
    {
        // Runs only on turn 1 and only when MainMenu holds players from the previous battle. Each
        // human player receives the core units of the saved player with the same country, plus
        // that player's XP, rank, high-command points and active policies.
        if (MainMenu.listOfPlayersToBeSavedBetweenCampaign != null && GameData.GetInstance().map.turnCount == 1)
        {
            foreach (Player playerInGD in GameData.GetInstance().listOfPlayers)
            {
                if (!playerInGD.IsComputer)
                {
                    foreach (Player playerInCP in MainMenu.listOfPlayersToBeSavedBetweenCampaign)
                    {
                        if (playerInCP.Country == playerInGD.Country)
                        {
                            foreach (Unit unit in playerInCP.ListOfUnits)
                            {
                                if (unit.IsCoreUnit)
                                {
                                    playerInGD.ListOfUnits.Add(unit);
                                }
                            }
                            playerInGD.XP = playerInCP.XP;
                            playerInGD.Rank = playerInCP.Rank;
                            playerInGD.HighCommandPoints = playerInCP.HighCommandPoints;
                            playerInGD.ListActivePolicies = playerInCP.ListActivePolicies;
                        }
                    }
                }
            }
        }
        // The carried list is cleared even when it was not applied, so it can be used at most
        // once.
        MainMenu.listOfPlayersToBeSavedBetweenCampaign = null;
    }

    /// <summary>
    /// Instantiates one highlight per entry in listOfPotentialTilesAboveTheMap, choosing the prefab
    /// from the tile's season and the selected unit's movement type. For a selected plane it then
    /// tints red every highlight beyond reach of the nearest allied airport or reinforcement
    /// victory point.
    /// </summary>
    public void ShowPotentialtileColor(bool isDeployment)
    {
        GameObject go = null;
        System.Collections.Generic.List<GameObject> potentialTilesGO = new System.Collections.Generic.List<GameObject>();

        foreach (TileGO potentialPath in listOfPotentialTilesAboveTheMap)
        {
            string season;
            // Winter graphics are used on winter tiles except open sea; frozen sea tiles get the
            // winter version as well.
            if (potentialPath.tile.Season == "Winter" && (potentialPath.tile.Type != "Sea" || potentialPath.tile.isFrozen))
            {
                season = "Winter";
            }
            else
            {
                season = "Summer";
            }

            string eraPotentialPathPrefix;
            // The first true test decides: deployment first, then artillery, AT and AA on adjacent
            // tiles, then units on boats or trains, then horsed, motorized and mechanized units,
            // with plain move graphics as the default.
            if (isDeployment)
            {
                eraPotentialPathPrefix = "deploy";
            }
            else if (Vector2.Distance(selectedUnitGO.transform.position, potentialPath.transform.position) < 5.2f && (selectedUnitGO.unit.Type == "Artillery" || selectedUnitGO.unit.Type == "AT"
                || selectedUnitGO.unit.Type == "AA"))
            {
                // A distance under 5.2 only covers the six neighbours: adjacent centres are about
                // 5.10 apart both vertically and diagonally (4.42 across, 2.55 up), while the next
                // ring starts at about 8.8.
                eraPotentialPathPrefix = "move";
            }
            else if (selectedUnitGO.unit.IsOnBoat || selectedUnitGO.unit.IsTrain)
            {
                eraPotentialPathPrefix = "move";
            }
            else if (selectedUnitGO.unit.IsHorsed)
            {
                eraPotentialPathPrefix = "move horse";
            }
            else if (selectedUnitGO.unit.IsMotorized)
            {
                eraPotentialPathPrefix = "move motorized";
            }
            else if (selectedUnitGO.unit.IsMechanized)
            {
                eraPotentialPathPrefix = "move mechanized";
            }
            else
            {
                eraPotentialPathPrefix = "move";
            }

            // The prefab path joins season and prefix, e.g. Prefabs/Tiles/Winter move horse for a
            // horsed unit on a winter land tile.
            go = Instantiate(Resources.Load<GameObject>("Prefabs/Tiles/" + season + " " + eraPotentialPathPrefix), potentialTiles_parent);

            // With modded tile graphics, the clone suffix is stripped so the object name equals
            // the prefab name, and a modded sprite with that name replaces the default one.
            if (MainMenu.moddedTilesGraphics.Count > 0)
            {
                go.name = go.name.Replace("(Clone)", "");
                foreach (Sprite s in MainMenu.moddedTilesGraphics)
                {
                    if (s.name == go.name)
                    {
                        go.GetComponent<SpriteRenderer>().sprite = s;
                        break;
                    }
                }
            }
            // Highlights sit 0.2 above the parent's z and are renamed after their tile, e.g. "3
            // 7".
            go.transform.position = new Vector3(potentialPath.transform.position.x, potentialPath.transform.position.y, potentialTiles_parent.position.z + 0.2f);
            go.name = potentialPath.name;

            potentialTilesGO.Add(go);
        }

        // Show left terminal that indicate potential path for planes
        if (selectedUnitGO == null)
        {
            return;
        }

        if (selectedUnitGO.unit.Type != "Plane")
        {
            return;
        }

        // Candidate bases are victory points that are reinforcement tiles or airports, owned by a
        // player allied with the selected unit's owner, keyed by GameObject with their distance to
        // the unit.
        System.Collections.Generic.Dictionary<GameObject, float> dictOfVpCloseToSelectedUnit = new System.Collections.Generic.Dictionary<GameObject, float>();
        foreach (TileGO vp in listOfAllVps)
        {
            if (vp.tile.IsReinforcementTile || vp.tile.Type == "Airport") //Ignore VP that isn't a major VP nor an airport
            {
                if (vp.tile.OwnerName != null && selectedUnitGO.unit.OwnerPlayer.IsAlliedWith(vp.tile.ownerPlayer))
                {
                    dictOfVpCloseToSelectedUnit.Add(vp.gameObject, Vector2.Distance(selectedUnitGO.transform.position, vp.transform.position));
                }
            }
        }

        if (dictOfVpCloseToSelectedUnit.Count == 0)
        {
            return;
        }

        // Only the closest base, the first entry after sorting by distance, is used below.
        var sortedDict = dictOfVpCloseToSelectedUnit.OrderBy(x => x.Value);

        foreach (GameObject potential in potentialTilesGO)
        {
            // The reach test counts 4.8 world units per point: with CurrAutonomy 3 and CurrMP 2
            // the limit is 24, so a highlight 20 units from the base (20 + 4.8 = 24.8) turns
            // translucent red.
            if ((Vector2.Distance(potential.transform.position, sortedDict.ElementAt(0).Key.transform.position) + 4.8f) > (selectedUnitGO.unit.CurrAutonomy + selectedUnitGO.unit.CurrMP) * 4.8f)
            {
                potential.GetComponent<SpriteRenderer>().color = new Color(1, 0, 0, .4f);
            }
        }
    }

    /// <summary>
    /// Destroys the highlight objects under potentialTiles_parent and empties the list; it does
    /// nothing at all when the list is already empty.
    /// </summary>
    public void DestroyPotentialTilesAboveMap()
    {
        if (listOfPotentialTilesAboveTheMap.Count == 0)
        {
            return;
        }

        // GetComponentsInChildren also returns the parent's own Transform, which is skipped so
        // only the highlights are destroyed; Unity removes them at the end of the frame.
        Transform[] potentialPaths = potentialTiles_parent.GetComponentsInChildren<Transform>();

        foreach (Transform potentialPath in potentialPaths)
        {
            if (potentialPath != potentialTiles_parent)
            {
                Destroy(potentialPath.gameObject);
            }
        }

        listOfPotentialTilesAboveTheMap.Clear();
    }

    /// <summary>
    /// Destroys every child of commandersParent, inactive ones included; index 0 is skipped because
    /// GetComponentsInChildren lists commandersParent itself first.
    /// </summary>
    public void ClearCommanderTiles()
    {
        // Remove potential commander tiles
        Transform[] potentialCommanderTiles = commandersParent.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < potentialCommanderTiles.Length; i++)
        {
            if (i != 0)
            {
                Destroy(potentialCommanderTiles[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Clears the current selection: the icon's exit tween, any reserve selection, targets,
    /// highlights, stats panels and waypoints, and, unless the unit is still moving, its path,
    /// supply line and fog reveal. It does nothing while the game is paused.
    /// </summary>
    public void UnselectUnit() //Called by the map cancel move button in the UI
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        if (selectedUnitIcon.activeSelf)
        {
            // Earlier tweens on the icon are cancelled so they cannot fight the new ones; the icon
            // grows to three times its size over 0.1 s while its alpha fades to 0 over 0.06 s, and
            // it is deactivated once the scale tween completes.
            LeanTween.cancel(selectedUnitIcon);
            LeanTween.scale(selectedUnitIcon, selectedUnitIconOriginalScaleBIG, 0.1f).setEaseInQuart().setOnComplete(() => { selectedUnitIcon.SetActive(false); });
            // Set opacity to 0
            Color c = selectedUnitIcon.GetComponent<SpriteRenderer>().color;
            c.a = 0;
            LeanTween.color(selectedUnitIcon, c, 0.06f).setEaseInQuart();
        }

        // Deselecting a reserve unit re-applies the victory-point fog reveal before the reserve
        // selection is cleared.
        if (ReservePanelGO.selectedUnit != null)
        {
            RemoveFogOfWarAroundVictoryPoint();
            ReservePanelGO.selectedUnit = null;
        }

        ClearTargetedUnits();
        DestroyPotentialTilesAboveMap();

        instance.panelAllStatsSelectedUnit.SetActive(false);
        instance.panelAllStatsOtherUnit.SetActive(false);
        instance.leftSideUI_Panel.SetActive(false);
        UIManager.instance.DeleteAllWaypoints();

        // A moving unit keeps selectedUnitGO, its path, supply line and undo state; only the
        // panels and overlays above are cleared.
        if (selectedUnitGO == null || selectedUnitGO.isMoving)
        {
            return;
        }

        // IsPathing and the resupply cost panel are only reset when a unit that is not moving was
        // selected.
        IsPathing = false;
        if (selectedUnitGO != null)
        {
            Destroy(UIManager.instance.unitMovePath);
            Destroy(UIManager.instance.supplyLine);
            selectedUnitGO.canUndo = false;
            selectedUnitGO.RemoveFogOfWarAroundUnit();
            selectedUnitGO = null;
        }
        UIManager.instance.resupplyCost_Panel.SetActive(false);
    }

    /// <summary>
    /// Scans the tiles returned by StaticClass.GetAllTilesInRadiusAround with radius 1 for the
    /// feature named by p_type and returns true at the first match; an unknown p_type never matches
    /// and yields false.
    /// </summary>
    public static bool IsThereACertainTileAround(TileGO p_tileGO, string p_type)
    {
        System.Collections.Generic.List<Tile> listOfTilesInRadius = StaticClass.GetAllTilesInRadiusAround(p_tileGO.tile, 1);
        foreach (Tile tile in listOfTilesInRadius)
        {
            switch (p_type)
            {
                // Railroad only needs the flag, and reinforcement tiles need an owner allied with
                // the current player; the building cases also need NumberOfTurnsAtLowProd at 0.
                // Alliance comes from the cached isAlliedWithCurrentPlayer flag, so
                // RefreshAlliancesAndWarsForCurrentPlayers must have run for the current player.
                case "Railroad":
                    {
                        if (tile.Railroad)
                        {
                            return true;
                        }
                    }
                    break;
                case "Reinforcement":
                    {
                        if (tile.IsReinforcementTile && tile.ownerPlayer != null && tile.ownerPlayer.isAlliedWithCurrentPlayer)
                        {
                            return true;
                        }
                    }
                    break;
                case "Airport":
                    {
                        if (tile.enumType == TileTypes.AIRPORT && tile.ownerPlayer != null && tile.ownerPlayer.isAlliedWithCurrentPlayer && tile.NumberOfTurnsAtLowProd == 0)
                        {
                            return true;
                        }
                    }
                    break;
                case "Factory":
                    {
                        if (tile.enumType == TileTypes.FACTORY && tile.ownerPlayer != null && tile.ownerPlayer.isAlliedWithCurrentPlayer && tile.NumberOfTurnsAtLowProd == 0)
                        {
                            return true;
                        }
                    }
                    break;
                case "Harbour":
                    {
                        if (tile.enumType == TileTypes.HARBOUR && tile.ownerPlayer != null && tile.ownerPlayer.isAlliedWithCurrentPlayer && tile.NumberOfTurnsAtLowProd == 0)
                        {
                            return true;
                        }
                    }
                    break;
                // Harbour size comes from the tile name: a lowercased name containing small is a
                // small harbour and any other harbour counts as big.
                case "SmallHarbour":
                    {
                        if (tile.enumType == TileTypes.HARBOUR && tile.Name.ToLower().Contains("small") && tile.ownerPlayer != null && tile.ownerPlayer.isAlliedWithCurrentPlayer && tile.NumberOfTurnsAtLowProd == 0)
                        {
                            return true;
                        }
                    }
                    break;
                case "BigHarbour":
                    {
                        if (tile.enumType == TileTypes.HARBOUR && !tile.Name.ToLower().Contains("small") && tile.ownerPlayer != null && tile.ownerPlayer.isAlliedWithCurrentPlayer && tile.NumberOfTurnsAtLowProd == 0)
                        {
                            return true;
                        }
                    }
                    break;
                // Village, Town and City are all CITY tiles, told apart by the lowercased tile
                // name containing village, town or city.
                case "Village":
                    {
                        if (tile.enumType == TileTypes.CITY && tile.Name.ToLower().Contains("village") && tile.ownerPlayer != null && tile.ownerPlayer.isAlliedWithCurrentPlayer && tile.NumberOfTurnsAtLowProd == 0)
                        {
                            return true;
                        }
                    }
                    break;
                case "Town":
                    {
                        if (tile.enumType == TileTypes.CITY && tile.Name.ToLower().Contains("town") && tile.ownerPlayer != null && tile.ownerPlayer.isAlliedWithCurrentPlayer && tile.NumberOfTurnsAtLowProd == 0)
                        {
                            return true;
                        }
                    }
                    break;
                case "City":
                    {
                        if (tile.enumType == TileTypes.CITY && tile.Name.ToLower().Contains("city") && tile.ownerPlayer != null && tile.ownerPlayer.isAlliedWithCurrentPlayer && tile.NumberOfTurnsAtLowProd == 0)
                        {
                            return true;
                        }
                    }
                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// Empties listOfTargetedUnit and destroys every TargetGO under targetsParent, inactive ones
    /// included, reaching targetsParent through instance.
    /// </summary>
    public static void ClearTargetedUnits() //called by "BattleConfirmationPanelGO" script
    {
        listOfTargetedUnit.Clear();

        // Remove shootable end potential target
        TargetGO[] targets = instance.targetsParent.GetComponentsInChildren<TargetGO>(true);
        foreach (TargetGO target in targets)
        {
            Destroy(target.gameObject);
        }
    }

    /// <summary>
    /// Evaluates the scenario's victory conditions in a fixed precedence and, when one is decided,
    /// writes UIManager.matchResult and sets isOver. Each condition method returns NOT_SETUP when
    /// its condition is not configured, so the branch taken depends on which conditions the
    /// scenario sets. Nothing happens once gameFinishedButContinue is set.
    /// </summary>
    public static void CheckIfEndOfScenario()
    {
        if (GameData.GetInstance().gameFinishedButContinue)
            return;

        // Victory by holding VPs (no other condition set up)
        if (CheckEndOfScenarioHoldingAllVPs() != GameStates.NOT_SETUP || CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.NOT_SETUP)
        {
            // Only when no turn limit, no held-VP list and no target units are set. A major-VP
            // result is checked before the all-VPs result, and the method returns here even while
            // the game is ongoing, so no later branch runs.
            if (HasReachedTurnLimit() == GameStates.NOT_SETUP && CheckEndOfScenarioHoldingVPs() == GameStates.NOT_SETUP && CheckEndOfScenarioTargetsUnits() == GameStates.NOT_SETUP)
            {
                if (CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.ONGOING && CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.NOT_SETUP)
                {
                    UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioHoldingAllMajorVPs());
                    isOver = true;
                    return;
                }
                if (CheckEndOfScenarioHoldingAllVPs() != GameStates.ONGOING && CheckEndOfScenarioHoldingAllVPs() != GameStates.NOT_SETUP)
                {
                    UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioHoldingAllVPs());
                    isOver = true;
                }
                return;
            }
        }

        // Victory by dealing damage within the turn limit
        if (HasReachedTurnLimit() != GameStates.NOT_SETUP && HasReachedMaxDamageToDeal() != GameStates.NOT_SETUP)
        {
            // Damage and bombing goals only apply together with a turn limit; the damage goal is
            // checked before the bombing goal, and when either is configured none of the VP or
            // target branches below run.
            if (HasReachedMaxDamageToDeal() != GameStates.ONGOING)
            {
                UIManager.matchResult = ConvertGameStateInGameResult(HasReachedMaxDamageToDeal());
                isOver = true;
            }
        }
        // Victory by bombing tiles within the turn limit
        else if (HasReachedTurnLimit() != GameStates.NOT_SETUP && HasReachedMaxTilesToBomb() != GameStates.NOT_SETUP)
        {
            if (HasReachedMaxTilesToBomb() != GameStates.ONGOING)
            {
                UIManager.matchResult = ConvertGameStateInGameResult(HasReachedMaxTilesToBomb());
                isOver = true;
            }
        }
        else
        {
            // Victory by holding VPs within the turn limit
            if (CheckEndOfScenarioHoldingAllVPs() != GameStates.NOT_SETUP || CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.NOT_SETUP)
            {
                // VPs with a turn limit but no held-VP list and no targets use the same
                // major-then-all order as the VP-only case.
                if (HasReachedTurnLimit() != GameStates.NOT_SETUP && CheckEndOfScenarioHoldingVPs() == GameStates.NOT_SETUP && CheckEndOfScenarioTargetsUnits() == GameStates.NOT_SETUP)
                {
                    if (CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.ONGOING && CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.NOT_SETUP)
                    {
                        UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioHoldingAllMajorVPs());
                        isOver = true;
                        return;
                    }
                    if (CheckEndOfScenarioHoldingAllVPs() != GameStates.ONGOING && CheckEndOfScenarioHoldingAllVPs() != GameStates.NOT_SETUP)
                    {
                        UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioHoldingAllVPs());
                        isOver = true;
                    }
                    return;
                }
            }

            if (CheckEndOfScenarioHoldingAllVPs() != GameStates.NOT_SETUP || CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.NOT_SETUP)
            {
                // With a held-VP list as well, once the turn limit has passed the held-VP result
                // decides before any capture result is considered.
                if (HasReachedTurnLimit() != GameStates.NOT_SETUP && CheckEndOfScenarioHoldingVPs() != GameStates.NOT_SETUP && CheckEndOfScenarioTargetsUnits() == GameStates.NOT_SETUP)
                {
                    if (HasReachedTurnLimit() == GameStates.TURN_LIMIT_REACHED)
                    {
                        UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioHoldingVPs());
                        isOver = true;
                        return;
                    }
                    if (CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.ONGOING && CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.NOT_SETUP)
                    {
                        UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioHoldingAllMajorVPs());
                        isOver = true;
                        return;
                    }
                    if (CheckEndOfScenarioHoldingAllVPs() != GameStates.ONGOING && CheckEndOfScenarioHoldingAllVPs() != GameStates.NOT_SETUP)
                    {
                        UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioHoldingAllVPs());
                        isOver = true;
                    }
                    return;
                }
            }

            // Targeted units combined with VPs (no turn limit)
            if (CheckEndOfScenarioTargetsUnits() != GameStates.NOT_SETUP && HasReachedTurnLimit() == GameStates.NOT_SETUP && CheckEndOfScenarioHoldingVPs() == GameStates.NOT_SETUP)
            {
                // Targets combined with VPs and no turn limit: a decided target state wins over
                // any VP result.
                if (CheckEndOfScenarioHoldingAllVPs() != GameStates.NOT_SETUP || CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.NOT_SETUP)
                {
                    if (CheckEndOfScenarioTargetsUnits() != GameStates.ONGOING)
                    {
                        UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioTargetsUnits());
                        isOver = true;
                        return;
                    }

                    if (CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.NOT_SETUP && CheckEndOfScenarioHoldingAllMajorVPs() != GameStates.ONGOING)
                    {
                        // A major-VP result only counts when the faction owning the first primary
                        // objective in listOfAllVps equals the faction of the first unit in
                        // listOfUnitsThatNeedToBeKilled.
                        string attackerFaction = "";
                        foreach (TileGO go in listOfAllVps)
                        {
                            if (go.tile.PrimaryObjective)
                            {
                                attackerFaction = go.tile.ownerPlayer.Faction;
                                break;
                            }
                        }

                        if (attackerFaction == GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.ElementAt(0).Key.OwnerPlayer.Faction)
                        {
                            UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioHoldingAllMajorVPs());
                            isOver = true;
                        }
                        return;
                    }

                    // Likewise, an all-VPs result needs the first VP's owner faction to equal the
                    // first target unit's faction.
                    if (CheckEndOfScenarioHoldingAllVPs() != GameStates.NOT_SETUP && CheckEndOfScenarioHoldingAllVPs() != GameStates.ONGOING && listOfAllVps.ElementAt(0).tile.ownerPlayer.Faction == GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.ElementAt(0).Key.OwnerPlayer.Faction)
                    {
                        UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioHoldingAllVPs());
                        isOver = true;
                    }
                    return;
                }
            }

            // Victory by holding specific VPs until the turn limit
            if (CheckEndOfScenarioHoldingVPs() != GameStates.NOT_SETUP && HasReachedTurnLimit() != GameStates.NOT_SETUP && CheckEndOfScenarioTargetsUnits() == GameStates.NOT_SETUP)
            {
                // Held VPs with a turn limit: the result is only taken once the limit has passed,
                // and CheckEndOfScenarioHoldingVPs itself stays ONGOING until then.
                if (HasReachedTurnLimit() != GameStates.ONGOING)
                {
                    UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioHoldingVPs());
                    isOver = true;
                }
            }
            else if (CheckEndOfScenarioTargetsUnits() != GameStates.NOT_SETUP && HasReachedTurnLimit() != GameStates.NOT_SETUP && CheckEndOfScenarioHoldingVPs() == GameStates.NOT_SETUP)
            {
                // Targets with a turn limit: when the limit passes with targets still alive, the
                // result is DEFEAT if the current player's faction owns the first target and
                // VICTORY otherwise; if the targets are decided, that state gives the result.
                if (HasReachedTurnLimit() == GameStates.TURN_LIMIT_REACHED)
                {
                    // Victory by targeted unit surviving for X number of turn
                    if (CheckEndOfScenarioTargetsUnits() == GameStates.ONGOING)
                    {
                        if (Turns.currPlayer.Faction == GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.ElementAt(0).Key.OwnerPlayer.Faction)
                        {
                            UIManager.matchResult = EndGameResults.DEFEAT;
                        }
                        else
                        {
                            UIManager.matchResult = EndGameResults.VICTORY;
                        }
                    } // Victory by destruction of targeted units
                    else
                    {
                        UIManager.matchResult = ConvertGameStateInGameResult(CheckEndOfScenarioTargetsUnits());
                    }
                    isOver = true;
                }
                else // Victory/Defeat by annihilation of targeted units
                {
                    // Before the limit the game ends as soon as the targets are decided, but the
                    // outcome is set from the human player's faction against the first target's
                    // faction rather than from the returned state, and it is DEFEAT when there is
                    // no human player.
                    if (CheckEndOfScenarioTargetsUnits() != GameStates.ONGOING)
                    {
                        if (Turns.humanPlayer != null)
                        {
                            if (Turns.humanPlayer.Faction != GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.ElementAt(0).Key.OwnerPlayer.Faction)
                            {
                                UIManager.matchResult = EndGameResults.VICTORY;
                            }
                            else
                            {
                                UIManager.matchResult = EndGameResults.DEFEAT;
                            }
                        }
                        else
                        {
                            UIManager.matchResult = EndGameResults.DEFEAT;
                        }
                        isOver = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps VICTORY and DEFEAT to the matching end result; any other state, such as ONGOING or
    /// TURN_LIMIT_REACHED, is logged as an error and reported as DEFEAT, so callers should pass
    /// only decided states.
    /// </summary>
    public static EndGameResults ConvertGameStateInGameResult(GameStates p_gameState)
    {
        if (p_gameState == GameStates.VICTORY)
        {
            return EndGameResults.VICTORY;
        }
        if (p_gameState == GameStates.DEFEAT)
        {
            return EndGameResults.DEFEAT;
        }
        Debug.LogError("Cannot convert game state in game result: " + p_gameState.ToString());
        return EndGameResults.DEFEAT;
    }

    /// <summary>
    /// With NumberOfTurnsToWin 10, turns 1 to 10 are ONGOING and turn 11 onwards is
    /// TURN_LIMIT_REACHED; 0 means the scenario has no turn limit.
    /// </summary>
    public static GameStates HasReachedTurnLimit()
    {
        if (GameData.GetInstance().map.NumberOfTurnsToWin == 0)
        {
            return GameStates.NOT_SETUP;
        }
        else if (GameData.GetInstance().map.turnCount <= GameData.GetInstance().map.NumberOfTurnsToWin)
        {
            return GameStates.ONGOING;
        }
        else
        {
            return GameStates.TURN_LIMIT_REACHED;
        }
    }

    /// <summary>
    /// Walks players in list order and returns at the first decisive one: a player whose
    /// TotalDamageDealt reaches the goal and whose faction qualifies, or, once the turn limit has
    /// passed, the first player still below the goal. Otherwise the result is ONGOING.
    /// </summary>
    public static GameStates HasReachedMaxDamageToDeal()
    {
        if (GameData.GetInstance().map.NumberOfDamageToWin == 0)
        {
            return GameStates.NOT_SETUP;
        }

        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            if (p.TotalDamageDealt >= GameData.GetInstance().map.NumberOfDamageToWin)
            {
                // A qualifying player means VICTORY when the game is AI-only, when in realtime
                // multiplayer the local player is allied with the current player, or when the
                // current and human players share a faction; otherwise DEFEAT.
                if (GameData.GetInstance().map.DamageToWinFaction == "Both" || GameData.GetInstance().map.DamageToWinFaction == p.Faction)
                {
                    if (IsAIOnly)
                    {
                        return GameStates.VICTORY;
                    }
                    else if (StaticClass.IsRealtimeMultiplayer())
                    {
                        if (GameData.GetInstance().FindLocalPlayer(out Player player) && player.isAlliedWithCurrentPlayer)
                        {
                            return GameStates.VICTORY;
                        }
                        return GameStates.DEFEAT;
                    }
                    else if (Turns.currPlayer.Faction == Turns.humanPlayer.Faction)
                    {
                        return GameStates.VICTORY;
                    }
                    else
                    {
                        return GameStates.DEFEAT;
                    }
                }
            }
            else
            {
                // After the limit with the goal unmet: Both gives DEFEAT; a player of the
                // damage-dealing faction makes that player's side lose and others win, while a
                // player of any other faction makes that player's side win.
                if (HasReachedTurnLimit() == GameStates.TURN_LIMIT_REACHED)
                {
                    if (GameData.GetInstance().map.DamageToWinFaction == "Both")
                    {
                        return GameStates.DEFEAT;
                    }
                    else if (GameData.GetInstance().map.DamageToWinFaction == p.Faction)
                    {
                        if (IsAIOnly)
                        {
                            return GameStates.DEFEAT;
                        }
                        else if (StaticClass.IsRealtimeMultiplayer())
                        {
                            if (GameData.GetInstance().FindLocalPlayer(out Player player) && player.IsAlliedWith(p))
                            {
                                return GameStates.DEFEAT;
                            }
                            return GameStates.VICTORY;
                        }
                        else if (p.Faction == Turns.humanPlayer.Faction)
                        {
                            return GameStates.DEFEAT;
                        }
                        else
                        {
                            return GameStates.VICTORY;
                        }
                    }
                    else
                    {
                        if (IsAIOnly)
                        {
                            return GameStates.VICTORY;
                        }
                        else if (StaticClass.IsRealtimeMultiplayer())
                        {
                            if (GameData.GetInstance().FindLocalPlayer(out Player player) && player.IsAlliedWith(p))
                            {
                                return GameStates.VICTORY;
                            }
                            return GameStates.DEFEAT;
                        }
                        else if (p.Faction == Turns.humanPlayer.Faction)
                        {
                            return GameStates.VICTORY;
                        }
                        else
                        {
                            return GameStates.DEFEAT;
                        }
                    }
                }
            }
        }
        return GameStates.ONGOING;
    }

    /// <summary>
    /// Same structure as HasReachedMaxDamageToDeal, using TotalTilesBombed,
    /// NumberOfTilesToBombToWin and TilesToBombFaction instead.
    /// </summary>
    public static GameStates HasReachedMaxTilesToBomb()
    {
        if (GameData.GetInstance().map.NumberOfTilesToBombToWin == 0)
        {
            return GameStates.NOT_SETUP;
        }

        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            if (p.TotalTilesBombed >= GameData.GetInstance().map.NumberOfTilesToBombToWin)
            {
                if (GameData.GetInstance().map.TilesToBombFaction == "Both" || GameData.GetInstance().map.TilesToBombFaction == p.Faction)
                {
                    if (IsAIOnly)
                    {
                        return GameStates.VICTORY;
                    }
                    else if (StaticClass.IsRealtimeMultiplayer())
                    {
                        if (GameData.GetInstance().FindLocalPlayer(out Player player) && player.isAlliedWithCurrentPlayer)
                        {
                            return GameStates.VICTORY;
                        }
                        return GameStates.DEFEAT;
                    }
                    else if (Turns.currPlayer.Faction == Turns.humanPlayer.Faction)
                    {
                        return GameStates.VICTORY;
                    }
                    else
                    {
                        return GameStates.DEFEAT;
                    }
                }
            }
            else
            {
                if (HasReachedTurnLimit() == GameStates.TURN_LIMIT_REACHED)
                {
                    if (GameData.GetInstance().map.TilesToBombFaction == "Both")
                    {
                        return GameStates.DEFEAT;
                    }
                    else if (GameData.GetInstance().map.TilesToBombFaction == p.Faction)
                    {
                        if (IsAIOnly)
                        {
                            return GameStates.DEFEAT;
                        }
                        else if (StaticClass.IsRealtimeMultiplayer())
                        {
                            if (GameData.GetInstance().FindLocalPlayer(out Player player) && player.IsAlliedWith(p))
                            {
                                return GameStates.DEFEAT;
                            }
                            return GameStates.VICTORY;
                        }
                        else if (p.Faction == Turns.humanPlayer.Faction)
                        {
                            return GameStates.DEFEAT;
                        }
                        else
                        {
                            return GameStates.VICTORY;
                        }
                    }
                    else
                    {
                        if (IsAIOnly)
                        {
                            return GameStates.VICTORY;
                        }
                        else if (StaticClass.IsRealtimeMultiplayer())
                        {
                            if (GameData.GetInstance().FindLocalPlayer(out Player player) && player.IsAlliedWith(p))
                            {
                                return GameStates.VICTORY;
                            }
                            return GameStates.DEFEAT;
                        }
                        else if (p.Faction == Turns.humanPlayer.Faction)
                        {
                            return GameStates.VICTORY;
                        }
                        else
                        {
                            return GameStates.DEFEAT;
                        }
                    }
                }
            }
        }
        return GameStates.ONGOING;
    }

    /// <summary>
    /// All VPs are held when every owned VP belongs to the faction of the first VP and none is
    /// Neutral; VPs without an owner are skipped. VICTORY requires a human player of that faction,
    /// so an AI-only game reports DEFEAT.
    /// </summary>
    public static GameStates CheckEndOfScenarioHoldingAllVPs()
    {
        if (listOfAllVps.Count == 0)
        {
            return GameStates.NOT_SETUP;
        }

        // Make a list of player faction and check if the game is over (only one faction holding all VPs)
        string lastFaction = listOfAllVps.ElementAt(0).tile.ownerPlayer.Faction;
        bool isGameOverByHoldingAllVPs = true;
        foreach (TileGO go in listOfAllVps)
        {
            if (go.tile.ownerPlayer != null)
            {
                if (go.tile.ownerPlayer.Faction != lastFaction || go.tile.ownerPlayer.Faction == "Neutral")
                {
                    isGameOverByHoldingAllVPs = false;
                    break;
                }
            }
        }

        if (isGameOverByHoldingAllVPs)
        {
            if (Turns.humanPlayer != null && lastFaction == Turns.humanPlayer.Faction)
            {
                return GameStates.VICTORY;
            }
            return GameStates.DEFEAT;
        }

        return GameStates.ONGOING;
    }

    /// <summary>
    /// Compares the captured counter with the number of primary objectives. A match ends the game
    /// unless the current player is Neutral: VICTORY when the human shares the current player's
    /// faction or the game is AI-only, otherwise DEFEAT.
    /// </summary>
    public static GameStates CheckEndOfScenarioHoldingAllMajorVPs()
    {
        if (numberOfMajorVP == 0)
        {
            return GameStates.NOT_SETUP;
        }

        if (numberOfCapturedMajorVPByFaction == numberOfMajorVP)
        {
            if (Turns.currPlayer.Faction != "Neutral")
            {
                if (Turns.humanPlayer != null && Turns.currPlayer.Faction == Turns.humanPlayer.Faction)
                {
                    return GameStates.VICTORY;
                }
                else if (IsAIOnly)
                {
                    return GameStates.VICTORY;
                }
                else
                {
                    return GameStates.DEFEAT;
                }
            }
        }

        return GameStates.ONGOING;
    }

    /// <summary>
    /// listOfVPThatNeedsToBeHeld maps tiles to the faction that must own them. Nothing is decided
    /// until turnCount exceeds NumberOfTurnsToWin; with 10, the check first decides on turn 11.
    /// </summary>
    public static GameStates CheckEndOfScenarioHoldingVPs()
    {
        if (GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.Count == 0)
        {
            return GameStates.NOT_SETUP;
        }

        if (GameData.GetInstance().map.turnCount > GameData.GetInstance().map.NumberOfTurnsToWin)
        {
            // Each required tile's live owner is read from the tile table at the stored position
            // and compared with the required faction; the first mismatch means the hold failed.
            bool isGameOverByHoldingVPs = true;
            for (int i = 0; i < GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.Count; i++)
            {
                Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;
                var kp = GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.ElementAt(i);
                if (tilesTable[kp.Key.PosX, kp.Key.PosY].ownerPlayer.Faction != GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.ElementAt(i).Value)
                {
                    isGameOverByHoldingVPs = false;
                    break;
                }
            }


            if (isGameOverByHoldingVPs)
            {
                // On success the human wins when their faction owns the first required tile, and
                // with no human player the result is DEFEAT.
                if (Turns.humanPlayer != null && Turns.humanPlayer.Faction == GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.ElementAt(0).Key.ownerPlayer.Faction)
                {
                    return GameStates.VICTORY;
                }
                else
                {
                    return GameStates.DEFEAT;
                }
            }
            else
            {
                // On failure, the faction owning the first mismatched tile is taken; the result is
                // VICTORY only when that is the current player's faction and, with a human
                // present, also the human's faction.
                string faction = "";
                foreach (var kp in GameData.GetInstance().map.listOfVPThatNeedsToBeHeld)
                {
                    if (kp.Value != kp.Key.ownerPlayer.Faction)
                    {
                        faction = kp.Key.ownerPlayer.Faction;
                        break;
                    }
                }
                if(Turns.humanPlayer == null)
                {
                    if (Turns.currPlayer.Faction == faction)
                    {
                        return GameStates.VICTORY;
                    }
                    else
                    {
                        return GameStates.DEFEAT;
                    }
                }
                else if (Turns.humanPlayer.Faction == Turns.currPlayer.Faction && Turns.currPlayer.Faction == faction)
                {
                    return GameStates.VICTORY;
                }
                else
                {
                    return GameStates.DEFEAT;
                }
            }
        }

        return GameStates.ONGOING;
    }

    /// <summary>
    /// listOfUnitsThatNeedToBeKilled maps each target unit to whether it is dead. The side whose
    /// targets are all dead loses, judged from the human player's faction.
    /// </summary>
    public static GameStates CheckEndOfScenarioTargetsUnits()
    {
        if (GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Count() == 0)
        {
            return GameStates.NOT_SETUP;
        }

        // Add player if they are missing for some reason (version 9.97 only? -> One battle can make this desync)
        foreach (var kp in GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled)
        {
            // A target without OwnerPlayer is relinked to the player whose Name equals its
            // OwnerName, because the faction reads below need an owner on every target.
            if (kp.Key.OwnerPlayer == null)
            {
                foreach (Player p in GameData.GetInstance().listOfPlayers)
                {
                    if (kp.Key.OwnerName == p.Name)
                    {
                        kp.Key.OwnerPlayer = p;
                    }
                }
            }
        }


        // Scanning targets in order, hostileFactionOne and hostileFactionTwo take the last
        // adjacent pair whose factions differ; factions A, A, B give A and B.
        bool hasTwoHostileNation = false;
        string lastFaction = "";
        string hostileFactionOne = "";
        string hostileFactionTwo = "";

        foreach (var kp in GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled)
        {
            if (lastFaction != "" && lastFaction != kp.Key.OwnerPlayer.Faction)
            {
                hostileFactionOne = lastFaction;
                hostileFactionTwo = kp.Key.OwnerPlayer.Faction;
                hasTwoHostileNation = true;
            }
            lastFaction = kp.Key.OwnerPlayer.Faction;
        }

        if (hasTwoHostileNation)
        {
            // Both flags start true and each living target clears its side's flag; every faction
            // other than hostileFactionOne counts as the other side. Faction one is tested first,
            // so when both sides are fully dead, faction one is treated as the loser.
            bool isGameOverByNotKillingAFactionUnits = true;
            bool isGameOverByNotKillingOtherFactionUnits = true;

            foreach (var kp in GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled)
            {
                if (kp.Value == false) // unit isn't dead (we can lose the game)
                {
                    if (kp.Key.OwnerPlayer.Faction == hostileFactionOne)
                    {
                        isGameOverByNotKillingAFactionUnits = false;
                    }
                    else
                    {
                        isGameOverByNotKillingOtherFactionUnits = false;
                    }
                }
            }

            if (isGameOverByNotKillingAFactionUnits || isGameOverByNotKillingOtherFactionUnits)
            {
                if (isGameOverByNotKillingAFactionUnits)
                {
                    if (Turns.humanPlayer != null && Turns.humanPlayer.Faction == hostileFactionOne)
                    {
                        return GameStates.DEFEAT;
                    }
                    else
                    {
                        return GameStates.VICTORY;
                    }
                }
                else
                {
                    if (Turns.humanPlayer != null && Turns.humanPlayer.Faction == hostileFactionTwo)
                    {
                        return GameStates.DEFEAT;
                    }
                    else
                    {
                        return GameStates.VICTORY;
                    }
                }
            }
        }
        else
        {
            // With a single faction, the game ends once every target is dead, and the human loses
            // only when they own that faction.
            bool isGameOverByNotKillingOtherFactionUnits = true;
            foreach (var kp in GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled)
            {
                if (kp.Value == false) // unit isn't dead (we can lose the game)
                {
                    isGameOverByNotKillingOtherFactionUnits = false;
                    break;
                }
            }
            if (isGameOverByNotKillingOtherFactionUnits)
            {
                string hostileFaction = GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.ElementAt(0).Key.OwnerPlayer.Faction;

                if (Turns.humanPlayer != null && Turns.humanPlayer.Faction == hostileFaction)
                {
                    return GameStates.DEFEAT;
                }
                else
                {
                    return GameStates.VICTORY;
                }
            }
        }

        return GameStates.ONGOING;
    }

    /// <summary>
    /// Creates the UnitGO for a living unit found on a tile during map generation. A unit without
    /// OwnerPlayer is instead taken off the tile and moved to the reserve with a redeployment time
    /// when a player with its OwnerName exists; either way it gets no GameObject.
    /// </summary>
    private void RespawnPlayerUnits(TileGO p_tileGO, Unit p_unit)
    {
        //Reinstantiate AI unit that got a playerOwner
        if(p_unit.OwnerPlayer == null)
        {
            if(GameData.GetInstance().FindPlayerByName(p_unit.OwnerName, out Player player))
            {
                p_unit.OwnerPlayer = player;
                if (p_unit.Type == "Plane")
                {
                    p_tileGO.airUnitGO = null;
                    p_tileGO.tile.AirUnit = null;
                }
                else
                {
                    p_tileGO.groundUnitGO = null;
                    p_tileGO.tile.GroundUnit = null;
                }
                p_unit.IsReserve = true;
                p_unit.SetRedeploymentTime();
            }
            return;
        }

        UnitGO go;

        // Core units use their own prefab; both prefabs are parented under unitsParent, which is
        // inactive while the map is generated.
        if (!p_unit.IsCoreUnit)
            go = Instantiate(unitPrefab, unitsParent);
        else
            go = Instantiate(unitCorePrefab, unitsParent);

        if (p_unit.Type == "Plane")
        {
            p_tileGO.airUnitGO = go;
        }
        else
        {
            p_tileGO.groundUnitGO = go;

            // Ground units without movement points always start asleep; mobile ones start asleep
            // only on turn 1 of a new game when placed on a victory point or a trench.
            if(p_unit.MaxMP > 0)
            {
                if (GameData.GetInstance().map.turnCount == 1 && !MainMenu.isLoadedGame &&
                (p_tileGO.tile.IsVictoryPoint || p_tileGO.tile.enumType == TileTypes.TRENCH))
                {
                    p_unit.AsleepState = AsleepStates.SLEEP;
                }
            }
            else
            {
                p_unit.AsleepState = AsleepStates.SLEEP;
            }
        }

        // The unit and its GameObject reference each other and the GameObject records its tile;
        // the counter sits at z -1 while tiles are placed at z 0.
        p_unit.unitGO = go;
        go.unit = p_unit;
        go.tileGO = p_tileGO;
        go.transform.position = new Vector3(p_tileGO.transform.position.x, p_tileGO.transform.position.y, -1);
        go.name = p_unit.ID.ToString();

        // Add commanders to the list
        if (p_unit.IsCommander)
        {
            listOfAllGeneralsOnTheMap.Add(go);
        }

        //Now we update unit stats with the reference unit data
        StaticClass.UpdateUnitStatsOnTurnOne(p_unit, listOfAllUnits);
        //Now we check if we should update it to match a boat unit type (in case of a mod)
        if(p_tileGO.tile.enumType == TileTypes.SEA && !p_tileGO.tile.Bridge && !p_tileGO.tile.isFrozen 
            && go.unit.Type != "Boat" && go.unit.Type != "Plane")
        {
            // A non-plane unit on open sea that is neither a bridge nor frozen becomes a boat, and
            // its stats are refreshed a second time after the type change.
            go.unit.IsOnBoat = true;
            go.unit.Type = "Boat";
            StaticClass.UpdateUnitStatsOnTurnOne(p_unit, listOfAllUnits);
        }
        // Rotation defaults, sprite and rotation are applied only after the unit type is final.
        p_unit.SetDefaultAuthorizedRotation();

        go.SetSprite();
        go.SetUnitRotation();

        // The sub-container is shown for units of a non-computer player who is currently playing,
        // and in realtime multiplayer only when the current player's nickname equals the local
        // username.
        if (!go.unit.OwnerPlayer.IsComputer && go.unit.OwnerPlayer.IsPlaying && 
            (!StaticClass.IsRealtimeMultiplayer() || Turns.currPlayer.Nickname == PlayerSettings.GetInstance().Username 
            && Turns.currPlayer.Nickname == PlayerSettings.GetInstance().Username))
        {
            go.subContainer_GO.SetActive(true);
        }
    }

    /// <summary>
    /// Resets majorVPsPerFaction, then either covers every tile with fog and marks it invisible or,
    /// with fog of war off, marks every tile visible, and finally checks whether the scenario has
    /// ended.
    /// </summary>
    public static void PlaceFogOfWarEverywhere()
    {
        GameData.GetInstance().map.majorVPsPerFaction = new();

        int mapSizeX = GameData.GetInstance().map.SizeX, mapSizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        if (PlayerSettings.GetInstance().IsFogOfWar)
        {            
            for (int i = 0; i < mapSizeX; i++)
            {
                for (int j = 0; j < mapSizeY; j++)
                {
                    tilesTable[i, j].tileGO.SetFogOfWar();
                    tilesTable[i, j].isVisible = false;
                }
            }
        }
        else
        {
            for (int i = 0; i < mapSizeX; i++)
            {
                for (int j = 0; j < mapSizeY; j++)
                {
                    tilesTable[i, j].isVisible = true;
                }
            }
        }

        CheckIfEndOfScenario();
    }

    /// <summary>
    /// Reveals the area around each unit and chooses which counters are shown; the viewer is the
    /// current player when the game is AI-only or has no human, otherwise the human player.
    /// </summary>
    public static void RemoveFogOfWarAroundUnits()
    {
        Player playerRemovingFOW;
        if(IsAIOnly || Turns.humanPlayer == null)
        {
            playerRemovingFOW = Turns.currPlayer;
        }
        else
        {
            playerRemovingFOW = Turns.humanPlayer;
        }
        
        int mapSizeX = GameData.GetInstance().map.SizeX, mapSizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;
        TileGO tmpTileGO;
        for (int i = 0; i < mapSizeX; i++)
        {
            for (int j = 0; j < mapSizeY; j++)
            {
                tmpTileGO = tilesTable[i, j].tileGO;
                if (tmpTileGO.airUnitGO != null || tmpTileGO.groundUnitGO != null)
                {
                    // A lone air unit is shown when it belongs to the viewer's faction, a lone
                    // ground unit also when the game is AI-only. Neither branch hides a unit, so a
                    // counter of another faction keeps its previous active state.
                    if (tmpTileGO.airUnitGO != null && tmpTileGO.groundUnitGO == null)
                    {
                        if (tmpTileGO.airUnitGO.unit.OwnerPlayer.Faction == playerRemovingFOW.Faction)
                        {
                            tmpTileGO.airUnitGO.gameObject.SetActive(true);
                        }
                        tmpTileGO.airUnitGO.RemoveFogOfWarAroundUnit();
                    }
                    else if (tmpTileGO.airUnitGO == null && tmpTileGO.groundUnitGO != null)
                    {
                        if (IsAIOnly || tmpTileGO.groundUnitGO.unit.OwnerPlayer.Faction == playerRemovingFOW.Faction)
                        {
                            tmpTileGO.groundUnitGO.gameObject.SetActive(true);
                        }
                        tmpTileGO.groundUnitGO.RemoveFogOfWarAroundUnit();
                    }
                    else
                    {
                        // With both units on one tile only one counter is shown: the air unit if
                        // it belongs to the viewer's faction, otherwise the ground unit. Both
                        // still reveal fog around themselves.
                        if (tmpTileGO.airUnitGO.unit.OwnerPlayer.Faction == playerRemovingFOW.Faction)
                        {
                            tmpTileGO.airUnitGO.gameObject.SetActive(true);
                            tmpTileGO.groundUnitGO.gameObject.SetActive(false);
                        }
                        else
                        {
                            tmpTileGO.airUnitGO.gameObject.SetActive(false);
                            tmpTileGO.groundUnitGO.gameObject.SetActive(true);
                        }
                        tmpTileGO.airUnitGO.RemoveFogOfWarAroundUnit();
                        tmpTileGO.groundUnitGO.RemoveFogOfWarAroundUnit();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reveals victory points, and the neighbours of those that are not naval convoy routes,
    /// according to cached alliances; the flags are refreshed first because they depend on the
    /// current and human players.
    /// </summary>
    public static void RemoveFogOfWarAroundVictoryPoint()
    {
        RefreshAlliancesAndWarsForCurrentPlayers();

        bool AIOnly, sameCurrentPlayer;
        AIOnly = Turns.humanPlayer == null;
        sameCurrentPlayer = Turns.currPlayer == Turns.humanPlayer;

        foreach (TileGO vpGO in listOfAllVps)
        {
            if (vpGO.tile.ownerPlayer != null)
            {
                // AI-only: only VPs allied with the current player are revealed, and their
                // neighbours copy the VP's fog setting and visibility.
                if (AIOnly)
                {
                    if (vpGO.tile.ownerPlayer.isAlliedWithCurrentPlayer)
                    {
                        vpGO.RemoveFogOfWar();
                        vpGO.tile.isVisible = true;
                        if (!vpGO.tile.isNavalConvoyRoute)
                        {
                            foreach (Tile tile in vpGO.tile.neighbours)
                            {
                                tile.tileGO.CopyTileGOFogOfWarSetting(vpGO);
                                tile.isVisible = vpGO.tile.isVisible;
                            }
                        }
                    }
                }
                else
                {
                    // With a human: on the human's own turn, fog and visibility follow the current
                    // player's alliances; on another player's turn fog is lifted for the human's
                    // allies while isVisible follows the current player's allies, so what is drawn
                    // and what counts as visible can differ.
                    if (sameCurrentPlayer)
                    {
                        if (vpGO.tile.ownerPlayer.isAlliedWithCurrentPlayer)
                        {
                            vpGO.RemoveFogOfWar();
                            vpGO.tile.isVisible = true;
                        }
                    }
                    else
                    {
                        if (vpGO.tile.ownerPlayer.isAlliedWithHumanPlayer)
                        {
                            vpGO.RemoveFogOfWar();
                        }
                        if (vpGO.tile.ownerPlayer.isAlliedWithCurrentPlayer)
                        {
                            vpGO.tile.isVisible = true;
                        }
                    }

                    // Neighbours copy the VP's fog and visibility only for VPs allied with the
                    // human player.
                    if (!vpGO.tile.isNavalConvoyRoute && vpGO.tile.ownerPlayer.isAlliedWithHumanPlayer)
                    {
                        foreach (Tile tile in vpGO.tile.neighbours)
                        {
                            tile.tileGO.CopyTileGOFogOfWarSetting(vpGO);
                            tile.isVisible = vpGO.tile.isVisible;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Breadth-first flood from every owned victory point across land and lake tiles, giving each
    /// tile the terrainOwner and isOccupied state of the flood that reached it first, and lifting
    /// fog along the way with the same player rules as RemoveFogOfWarAroundVictoryPoint. Open sea
    /// stops the flood.
    /// </summary>
    public static void RemoveBordersFOW()
    {
        int counter = 0;
        System.Collections.Generic.Queue<Tile> queue = new System.Collections.Generic.Queue<Tile>();

        // Set all vp tiles to visible and add them in the queue
        int mapSizeX = GameData.GetInstance().map.SizeX, mapSizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;
        for (int i = 0; i < mapSizeX; i++)
        {
            for (int j = 0; j < mapSizeY; j++)
            {
                // OnQueue is cleared on every tile before seeding, so each tile is enqueued at
                // most once per call; owned VPs are the seeds, and counter tracks the queue
                // length.
                tilesTable[i, j].OnQueue = false;
                if (tilesTable[i, j].IsVictoryPoint && tilesTable[i, j].ownerPlayer != null)
                {
                    queue.Enqueue(tilesTable[i, j]);
                    tilesTable[i, j].OnQueue = true;
                    counter++;
                }
            }
        }

        Tile tmpTile, tmpNeighbour;
        bool AIOnly = Turns.humanPlayer == null;
        Player cp = Turns.currPlayer;
        Player hp = null;

        if (!AIOnly)
        {
            hp = Turns.humanPlayer;
        }

        RefreshAlliancesAndWarsForCurrentPlayers();

        // Seeds are processed in column-then-row order, so when two floods reach a tile in the
        // same step the seed found first in the scan owns it. The seeds' own terrainOwner is read,
        // not assigned, so it must already be set.
        while (counter > 0)
        {
            tmpTile = queue.Dequeue();
            counter--;

            if (AIOnly)
            {
                if (tmpTile.terrainOwner.isAlliedWithCurrentPlayer)
                {
                    tmpTile.tileGO.RemoveFogOfWar();
                    tmpTile.isVisible = true;
                }
            }
            else
            {
                if (cp == hp)
                {
                    if (tmpTile.terrainOwner.isAlliedWithCurrentPlayer)
                    {
                        tmpTile.tileGO.RemoveFogOfWar();
                        tmpTile.isVisible = true;
                    }
                }
                else
                {
                    if (tmpTile.terrainOwner.isAlliedWithHumanPlayer)
                    {
                        tmpTile.tileGO.RemoveFogOfWar();
                    }
                    if (tmpTile.terrainOwner.isAlliedWithCurrentPlayer)
                    {
                        tmpTile.isVisible = true;
                    }
                }
            }
            
            // A VP is occupied when its owning country differs from OriginalCountryOwner.
            if(tmpTile.IsVictoryPoint && tmpTile.ownerPlayer != null)
            {
                tmpTile.isOccupied = tmpTile.ownerPlayer.Country != tmpTile.OriginalCountryOwner;
            }

            for (byte i = 0; i < tmpTile.amountOfNeighbours; i++)
            {
                tmpNeighbour = tmpTile.neighbours[i];

                // Tiles already queued and open sea are skipped, while lake tiles are crossed like
                // land.
                if (tmpNeighbour.OnQueue || (tmpNeighbour.enumType == TileTypes.SEA && !tmpNeighbour.isLakeTile))
                {
                    continue;
                }

                // If the VP was captured, update this tile owner to current player and remove isOccupied
                if (tmpTile.IsVictoryPoint && tmpTile.ownerPlayer != null)
                {
                    // Neighbours of a VP take the VP's owner directly; other neighbours inherit
                    // the owner and occupation of the tile they were reached from.
                    tmpNeighbour.terrainOwner = tmpTile.ownerPlayer;
                    tmpNeighbour.isOccupied = tmpTile.ownerPlayer.Country != tmpTile.OriginalCountryOwner;
                }
                else
                {
                    tmpNeighbour.terrainOwner = tmpTile.terrainOwner;
                    tmpNeighbour.isOccupied = tmpTile.isOccupied;
                }

                // Fog on the neighbour is lifted by the same player rules as for the dequeued
                // tile, judged by the dequeued tile's owner.
                if (AIOnly)
                {
                    if (tmpTile.terrainOwner.isAlliedWithCurrentPlayer)
                    {
                        tmpNeighbour.tileGO.RemoveFogOfWar();
                        tmpNeighbour.isVisible = true;
                    }
                }
                else
                {
                    if (cp == hp)
                    {
                        if (tmpTile.terrainOwner.isAlliedWithCurrentPlayer)
                        {
                            tmpNeighbour.tileGO.RemoveFogOfWar();
                            tmpNeighbour.isVisible = true;
                        }
                    }
                    else
                    {
                        if (tmpTile.terrainOwner.isAlliedWithHumanPlayer)
                        {
                            tmpNeighbour.tileGO.RemoveFogOfWar();
                        }
                        if (tmpTile.terrainOwner.isAlliedWithCurrentPlayer)
                        {
                            tmpNeighbour.isVisible = true;
                        }
                    } 
                }               

                queue.Enqueue(tmpNeighbour);
                tmpNeighbour.OnQueue = true;
                counter++;
            }
        }
    }

    /// <summary>
    /// Draws each tile's border segments with that tile's own LineRenderer in the colour of its
    /// owner's country, then refreshes the political map if it is shown. A side gets a line when
    /// the neighbour there has a different, non-null terrainOwner.
    /// </summary>
    public void DrawBordersOnMap()
    {
        // The six vectors are vertex offsets of the hexagon from the tile centre; a border is
        // drawn as a path through a run of these vertices.
        Vector3 UpRight = new Vector3(-1.33f, 2.31f);
        Vector3 UpLeft = new Vector3(-1 * UpRight.x, UpRight.y);
        Vector3 right = new Vector3(2.65f, 0);
        Vector3 left = new Vector3(-1 * right.x, right.y);
        Vector3 downRight = new Vector3(UpRight.x, -1 * UpRight.y);
        Vector3 downLeft = new Vector3(-1 * UpRight.x, -1 * UpRight.y);

        System.Collections.Generic.Dictionary<string, Color> backgroundColors = new();

        int mapSizeX = GameData.GetInstance().map.SizeX, mapSizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        // A country's colour is the centre pixel of its Counter full square sprite, taken from
        // modded unit graphics first and from Resources otherwise, or white when neither exists;
        // reading a pixel requires the texture to be readable.
        foreach(Player player in GameData.GetInstance().listOfPlayers)
        {
            if (!backgroundColors.ContainsKey(player.Country))
            {
                Sprite background = null;
                foreach (Sprite s in MainMenu.moddedUnitsGraphics)
                {
                    if (s.name.Contains(player.Country) && s.name.Contains("Counter full square"))
                    {
                        background = s;
                        break;
                    }
                }

                if (background == null)
                {
                    background = Resources.Load<Sprite>("Units/" + player.Country + "/Counter full square");
                }
                if (background)
                {
                    backgroundColors.Add(player.Country, background.texture.GetPixel(background.texture.width / 2, background.texture.height / 2));
                }
                else
                {
                    backgroundColors.Add(player.Country, Color.white);
                }
            }
        }        

        for (int i = 0; i < mapSizeX; i++)
        {
            for (int j = 0; j < mapSizeY; j++)
            {
                Tile currentTile = tilesTable[i, j];
                LineRenderer lr = currentTile.tileGO.lineRenderer;

                // With borders turned off, every tile's line renderer is disabled and nothing else
                // is computed.
                if (!PlayerSettings.GetInstance().ShowBorders)
                {
                    lr.enabled = false;
                    continue;
                }

                int differentCounter = 0;
                bool up, down, upR, downR, upL, downL;
                up = down = upR = downR = upL = downL = false;

                // differentCounter counts neighbours owned by someone else; tiles or neighbours
                // without terrainOwner never count, so an unowned tile draws no border.
                for (byte x = 0; x < currentTile.amountOfNeighbours; x++)
                {
                    Tile cNeig = currentTile.neighbours[x];

                    if (currentTile.terrainOwner == null || cNeig.terrainOwner == null || cNeig.terrainOwner == currentTile.terrainOwner)
                    {
                        continue;
                    }

                    differentCounter++;

                    if (cNeig.PosX == currentTile.PosX && cNeig.PosY == currentTile.PosY + 1)
                    {
                        up = true;
                    }
                    else if (cNeig.PosX == currentTile.PosX && cNeig.PosY == currentTile.PosY - 1)
                    {
                        down = true;
                    }

                    // Side flags depend on column parity: in an even column (x-1, y) sets upL and
                    // (x-1, y+1) sets downL, while in an odd column (x-1, y-1) sets upL and (x-1,
                    // y) sets downL.
                    if (currentTile.PosX % 2 == 0)
                    {
                        if (cNeig.PosX == currentTile.PosX - 1 && cNeig.PosY == currentTile.PosY + 1)
                        {
                            downL = true;
                        }
                        else if (cNeig.PosX == currentTile.PosX - 1 && cNeig.PosY == currentTile.PosY)
                        {
                            upL = true;
                        }
                        else if (cNeig.PosX == currentTile.PosX + 1 && cNeig.PosY == currentTile.PosY + 1)
                        {
                            downR = true;
                        }
                        else if (cNeig.PosX == currentTile.PosX + 1 && cNeig.PosY == currentTile.PosY)
                        {
                            upR = true;
                        }
                    }
                    else
                    {
                        if (cNeig.PosX == currentTile.PosX - 1 && cNeig.PosY == currentTile.PosY)
                        {
                            downL = true;
                        }
                        else if (cNeig.PosX == currentTile.PosX - 1 && cNeig.PosY == currentTile.PosY - 1)
                        {
                            upL = true;
                        }
                        else if (cNeig.PosX == currentTile.PosX + 1 && cNeig.PosY == currentTile.PosY)
                        {
                            downR = true;
                        }
                        else if (cNeig.PosX == currentTile.PosX + 1 && cNeig.PosY == currentTile.PosY - 1)
                        {
                            upR = true;
                        }
                    }
                }

                if (differentCounter == 0)
                {
                    lr.enabled = false;
                    continue;
                }

                lr.enabled = true;
                lr.loop = false;

                // Both ends of the line take the colour of the tile owner's country.
                string countryCode = tilesTable[i, j].terrainOwner.Country;
                lr.startColor = backgroundColors[countryCode];
                lr.endColor = lr.startColor;

                // Each case writes indexes 0 to 5, so the tile's LineRenderer needs at least six
                // positions; trailing positions repeat the last vertex, giving zero-length
                // segments. Only the listed side combinations have a shape, so a set of the same
                // size such as up and down together disables the line.
                switch (differentCounter)
                {
                    // A single bordering side up draws one segment from UpRight to UpLeft.
                    case 1:
                        if (up)
                        {
                            lr.SetPosition(0, UpRight);
                            lr.SetPosition(1, UpLeft);
                            lr.SetPosition(2, UpLeft);
                            lr.SetPosition(3, UpLeft);
                            lr.SetPosition(4, UpLeft);
                            lr.SetPosition(5, UpLeft);
                        }
                        else if (downR)
                        {
                            lr.SetPosition(0, UpLeft);
                            lr.SetPosition(1, right);
                            lr.SetPosition(2, right);
                            lr.SetPosition(3, right);
                            lr.SetPosition(4, right);
                            lr.SetPosition(5, right);
                        }
                        else if (upR)
                        {
                            lr.SetPosition(0, right);
                            lr.SetPosition(1, downLeft);
                            lr.SetPosition(2, downLeft);
                            lr.SetPosition(3, downLeft);
                            lr.SetPosition(4, downLeft);
                            lr.SetPosition(5, downLeft);
                        }
                        else if (down)
                        {
                            lr.SetPosition(0, downLeft);
                            lr.SetPosition(1, downRight);
                            lr.SetPosition(2, downRight);
                            lr.SetPosition(3, downRight);
                            lr.SetPosition(4, downRight);
                            lr.SetPosition(5, downRight);
                        }
                        else if (upL)
                        {
                            lr.SetPosition(0, downRight);
                            lr.SetPosition(1, left);
                            lr.SetPosition(2, left);
                            lr.SetPosition(3, left);
                            lr.SetPosition(4, left);
                            lr.SetPosition(5, left);
                        }
                        else if (downL)
                        {
                            lr.SetPosition(0, left);
                            lr.SetPosition(1, UpRight);
                            lr.SetPosition(2, UpRight);
                            lr.SetPosition(3, UpRight);
                            lr.SetPosition(4, UpRight);
                            lr.SetPosition(5, UpRight);
                        }
                        else
                        {
                            lr.enabled = false;
                        }
                        break;
                    case 2:
                        if (up && downR)
                        {
                            lr.SetPosition(0, UpRight);
                            lr.SetPosition(1, UpLeft);
                            lr.SetPosition(2, right);
                            lr.SetPosition(3, right);
                            lr.SetPosition(4, right);
                            lr.SetPosition(5, right);
                        }
                        else if (upR && downR)
                        {
                            lr.SetPosition(0, UpLeft);
                            lr.SetPosition(1, right);
                            lr.SetPosition(2, downLeft);
                            lr.SetPosition(3, downLeft);
                            lr.SetPosition(4, downLeft);
                            lr.SetPosition(5, downLeft);
                        }
                        else if (upR && down)
                        {
                            lr.SetPosition(0, right);
                            lr.SetPosition(1, downLeft);
                            lr.SetPosition(2, downRight);
                            lr.SetPosition(3, downRight);
                            lr.SetPosition(4, downRight);
                            lr.SetPosition(5, downRight);
                        }
                        else if (down && upL)
                        {
                            lr.SetPosition(0, downLeft);
                            lr.SetPosition(1, downRight);
                            lr.SetPosition(2, left);
                            lr.SetPosition(3, left);
                            lr.SetPosition(4, left);
                            lr.SetPosition(5, left);
                        }
                        else if (downL && upL)
                        {
                            lr.SetPosition(0, downRight);
                            lr.SetPosition(1, left);
                            lr.SetPosition(2, UpRight);
                            lr.SetPosition(3, UpRight);
                            lr.SetPosition(4, UpRight);
                            lr.SetPosition(5, UpRight);
                        }
                        else if (downL && up)
                        {
                            lr.SetPosition(0, left);
                            lr.SetPosition(1, UpRight);
                            lr.SetPosition(2, UpLeft);
                            lr.SetPosition(3, UpLeft);
                            lr.SetPosition(4, UpLeft);
                            lr.SetPosition(5, UpLeft);
                        }
                        else
                        {
                            lr.enabled = false;
                        }
                        break;
                    case 3:
                        if (up && upR && downR)
                        {
                            lr.SetPosition(0, UpRight);
                            lr.SetPosition(1, UpLeft);
                            lr.SetPosition(2, right);
                            lr.SetPosition(3, downLeft);
                            lr.SetPosition(4, downLeft);
                            lr.SetPosition(5, downLeft);
                        }
                        else if (upR && downR && down)
                        {
                            lr.SetPosition(0, UpLeft);
                            lr.SetPosition(1, right);
                            lr.SetPosition(2, downLeft);
                            lr.SetPosition(3, downRight);
                            lr.SetPosition(4, downRight);
                            lr.SetPosition(5, downRight);
                        }
                        else if (upR && down && upL)
                        {
                            lr.SetPosition(0, right);
                            lr.SetPosition(1, downLeft);
                            lr.SetPosition(2, downRight);
                            lr.SetPosition(3, left);
                            lr.SetPosition(4, left);
                            lr.SetPosition(5, left);
                        }
                        else if (down && downL && upL)
                        {
                            lr.SetPosition(0, downLeft);
                            lr.SetPosition(1, downRight);
                            lr.SetPosition(2, left);
                            lr.SetPosition(3, UpRight);
                            lr.SetPosition(4, UpRight);
                            lr.SetPosition(5, UpRight);
                        }
                        else if (downL && upL && up)
                        {
                            lr.SetPosition(0, downRight);
                            lr.SetPosition(1, left);
                            lr.SetPosition(2, UpRight);
                            lr.SetPosition(3, UpLeft);
                            lr.SetPosition(4, UpLeft);
                            lr.SetPosition(5, UpLeft);
                        }
                        else if (downL && up && downR)
                        {
                            lr.SetPosition(0, left);
                            lr.SetPosition(1, UpRight);
                            lr.SetPosition(2, UpLeft);
                            lr.SetPosition(3, right);
                            lr.SetPosition(4, right);
                            lr.SetPosition(5, right);
                        }
                        else
                        {
                            lr.enabled = false;
                        }
                        break;
                    case 4:
                        if (up && upR && downR && down)
                        {
                            lr.SetPosition(0, UpRight);
                            lr.SetPosition(1, UpLeft);
                            lr.SetPosition(2, right);
                            lr.SetPosition(3, downLeft);
                            lr.SetPosition(4, downRight);
                            lr.SetPosition(5, downRight);
                        }
                        else if (upR && downR && down && upL)
                        {
                            lr.SetPosition(0, UpLeft);
                            lr.SetPosition(1, right);
                            lr.SetPosition(2, downLeft);
                            lr.SetPosition(3, downRight);
                            lr.SetPosition(4, left);
                            lr.SetPosition(5, left);
                        }
                        else if (upR && down && downL && upL)
                        {
                            lr.SetPosition(0, right);
                            lr.SetPosition(1, downLeft);
                            lr.SetPosition(2, downRight);
                            lr.SetPosition(3, left);
                            lr.SetPosition(4, UpRight);
                            lr.SetPosition(5, UpRight);
                        }
                        else if (down && downL && upL && up)
                        {
                            lr.SetPosition(0, downLeft);
                            lr.SetPosition(1, downRight);
                            lr.SetPosition(2, left);
                            lr.SetPosition(3, UpRight);
                            lr.SetPosition(4, UpLeft);
                            lr.SetPosition(5, UpLeft);
                        }
                        else if (downL && upL && up && downR)
                        {
                            lr.SetPosition(0, downRight);
                            lr.SetPosition(1, left);
                            lr.SetPosition(2, UpRight);
                            lr.SetPosition(3, UpLeft);
                            lr.SetPosition(4, right);
                            lr.SetPosition(5, right);
                        }
                        else if (downL && up && upR && downR)
                        {
                            lr.SetPosition(0, left);
                            lr.SetPosition(1, UpRight);
                            lr.SetPosition(2, UpLeft);
                            lr.SetPosition(3, right);
                            lr.SetPosition(4, downLeft);
                            lr.SetPosition(5, downLeft);
                        }
                        else
                        {
                            lr.enabled = false;
                        }
                        break;
                    case 5:
                        if (up && upR && downR && down && upL)
                        {
                            lr.SetPosition(0, UpRight);
                            lr.SetPosition(1, UpLeft);
                            lr.SetPosition(2, right);
                            lr.SetPosition(3, downLeft);
                            lr.SetPosition(4, downRight);
                            lr.SetPosition(5, left);
                        }
                        else if (upR && downR && down && downL && upL)
                        {
                            lr.SetPosition(0, UpLeft);
                            lr.SetPosition(1, right);
                            lr.SetPosition(2, downLeft);
                            lr.SetPosition(3, downRight);
                            lr.SetPosition(4, left);
                            lr.SetPosition(5, UpRight);
                        }
                        else if (upR && down && downL && upL && up)
                        {
                            lr.SetPosition(0, right);
                            lr.SetPosition(1, downLeft);
                            lr.SetPosition(2, downRight);
                            lr.SetPosition(3, left);
                            lr.SetPosition(4, UpRight);
                            lr.SetPosition(5, UpLeft);
                        }
                        else if (down && downL && upL && up && downR)
                        {
                            lr.SetPosition(0, downLeft);
                            lr.SetPosition(1, downRight);
                            lr.SetPosition(2, left);
                            lr.SetPosition(3, UpRight);
                            lr.SetPosition(4, UpLeft);
                            lr.SetPosition(5, right);
                        }
                        else if (downL && upL && up && upR && downR)
                        {
                            lr.SetPosition(0, downRight);
                            lr.SetPosition(1, left);
                            lr.SetPosition(2, UpRight);
                            lr.SetPosition(3, UpLeft);
                            lr.SetPosition(4, right);
                            lr.SetPosition(5, downLeft);
                        }
                        else if (downL && up && upR && downR && down)
                        {
                            lr.SetPosition(0, left);
                            lr.SetPosition(1, UpRight);
                            lr.SetPosition(2, UpLeft);
                            lr.SetPosition(3, right);
                            lr.SetPosition(4, downLeft);
                            lr.SetPosition(5, downRight);
                        }
                        else
                        {
                            lr.enabled = false;
                        }
                        break;
                    // All six sides bordering close the hexagon with loop set to true.
                    case 6:
                        lr.SetPosition(0, UpRight);
                        lr.SetPosition(1, UpLeft);
                        lr.SetPosition(2, right);
                        lr.SetPosition(3, downLeft);
                        lr.SetPosition(4, downRight);
                        lr.SetPosition(5, left);
                        lr.loop = true;
                        break;
                    default:
                        lr.enabled = false;
                        break;
                }
            }
        }

        // Passing false leaves a hidden political map untouched.
        RefreshPoliticalMap(false);
    }

    /// <summary>
    /// Fills Truces, PlayersAtWar and AlliedPlayers, stored by player name, for players missing
    /// them. Alliances and wars are only derived when both PlayersAtWar and AlliedPlayers are null;
    /// if only PlayersAtWar is null, it stays an empty list.
    /// </summary>
    private void SetupDiplomacyOnMapStarts()
    {
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (player.Truces == null)
            {
                player.Truces = new();
            }
            if (player.PlayersAtWar == null)
            {
                // Set Player At War base on factions
                player.PlayersAtWar = new();
                if (player.AlliedPlayers == null)
                {
                    player.AlliedPlayers = new();
                    foreach (Player p in GameData.GetInstance().listOfPlayers)
                    {
                        // A player is always allied with itself. A player whose Country is Neutral
                        // goes to war with every other player of a non-Neutral faction, and the
                        // reverse; otherwise two non-Neutral factions are allied when equal and at
                        // war when not, and other pairs get neither.
                        if (player.Name == p.Name)
                        {
                            player.AlliedPlayers.Add(p.Name);
                        }
                        else
                        {
                            // Play neutral agains player from different faction should start war
                            if (player.Country == "Neutral")
                            {
                                if (p.Faction != "Neutral")
                                {
                                    player.PlayersAtWar.Add(p.Name);
                                }
                            }
                            else if (p.Country == "Neutral")
                            {
                                if (player.Faction != "Neutral")
                                {
                                    player.PlayersAtWar.Add(p.Name);
                                }
                            }
                            else if (player.Faction != "Neutral" && p.Faction != "Neutral")
                            {
                                if (player.Faction == p.Faction)
                                {
                                    player.AlliedPlayers.Add(p.Name);
                                }
                                else
                                {
                                    player.PlayersAtWar.Add(p.Name);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This update the faction relationship between all player (caller: StartTurnGO, MapGO - FOW call)
    /// </summary>
    public static void RefreshAlliancesAndWarsForCurrentPlayers()
    {
        // Caches each player's relation to Turns.currPlayer, and to Turns.humanPlayer when there
        // is one, in the player flags read by the fog and tile queries. It has to run again
        // whenever the current player or diplomacy changes; with no human player the human flags
        // keep their old values.
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            p.isAtWarWithCurrentPlayer = Turns.currPlayer.IsAtWarWith(p);
            p.isAlliedWithCurrentPlayer = Turns.currPlayer.IsAlliedWith(p);
            p.noRelationWithCurrentPlayer = (!p.isAlliedWithCurrentPlayer && !p.isAtWarWithCurrentPlayer);

            if (Turns.humanPlayer != null)
            {
                p.isAtWarWithHumanPlayer = Turns.humanPlayer.IsAtWarWith(p);
                p.isAlliedWithHumanPlayer = Turns.humanPlayer.IsAlliedWith(p);
                p.noRelationWithHumanPlayer = (!p.isAlliedWithHumanPlayer && !p.isAtWarWithHumanPlayer);
            }
        }
    }

    /// <summary>
    /// Turns each unit on the map towards the average position of tiles owned by non-allied players
    /// within radius 5; Start schedules it only for new games.
    /// </summary>
    private void MakeUnitsFaceRightDirection()
    {
        // Make units face where their target is (local)
        int mapSizeX = GameData.GetInstance().map.SizeX, mapSizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        for (short i = 0; i < mapSizeX; i++)
        {
            for (short j = 0; j < mapSizeY; j++)
            {
                if (tilesTable[i, j].GroundUnit != null || tilesTable[i, j].AirUnit != null)
                {
                    System.Collections.Generic.List<Tile> tilesInRadius = StaticClass.GetAllTilesInRadiusAround(tilesTable[i, j], 5);

                    if (tilesTable[i, j].GroundUnit != null)
                    {
                        // The centre is the mean column and row of hostile-owned tiles, rounded
                        // half to even and clamped to the map: columns 10, 11, 12 and 13 average
                        // 11.5 and round to 12, while an average of 10.5 would round to 10.
                        int divider = 0;
                        Coordinates center = new Coordinates();
                        foreach (var tile in tilesInRadius)
                        {
                            if (tile.terrainOwner != null && tile.terrainOwner != tilesTable[i, j].GroundUnit.OwnerPlayer && !tilesTable[i, j].GroundUnit.OwnerPlayer.IsAlliedWith(tile.terrainOwner))
                            {
                                divider++;
                                center.posX += tile.PosX;
                                center.posY += tile.PosY;
                            }
                        }

                        if (divider > 0)
                        {
                            center.posX = (short)System.Math.Round((double)((float)center.posX / divider), System.MidpointRounding.ToEven);
                            center.posY = (short)System.Math.Round((double)((float)center.posY / divider), System.MidpointRounding.ToEven);

                            center.posX = (short)System.Math.Clamp((int)center.posX, 0, (int)mapSizeX - 1);
                            center.posY = (short)System.Math.Clamp((int)center.posY, 0, (int)mapSizeY - 1);

                            Tile center_Tile = tilesTable[center.posX, center.posY];
                            tilesTable[i, j].GroundUnit.unitGO.RotateUnit(tilesTable[i, j].GroundUnit.unitGO.tileGO, center_Tile.tileGO);
                        }
                    }

                    // Air units are rotated by the same rule independently of any ground unit on
                    // the same tile.
                    if (tilesTable[i, j].AirUnit != null)
                    {
                        int divider = 0;
                        Coordinates center = new Coordinates();
                        foreach (var tile in tilesInRadius)
                        {
                            if (tile.terrainOwner != null && tile.terrainOwner != tilesTable[i, j].AirUnit.OwnerPlayer && !tilesTable[i, j].AirUnit.OwnerPlayer.IsAlliedWith(tile.terrainOwner))
                            {
                                divider++;
                                center.posX += tile.PosX;
                                center.posY += tile.PosY;
                            }
                        }

                        if (divider > 0)
                        {
                            center.posX = (short)System.Math.Round((double)((float)center.posX / divider), System.MidpointRounding.ToEven);
                            center.posY = (short)System.Math.Round((double)((float)center.posY / divider), System.MidpointRounding.ToEven);

                            center.posX = (short)System.Math.Clamp((int)center.posX, 0, (int)mapSizeX - 1);
                            center.posY = (short)System.Math.Clamp((int)center.posY, 0, (int)mapSizeY - 1);

                            Tile center_Tile = tilesTable[center.posX, center.posY];
                            tilesTable[i, j].AirUnit.unitGO.RotateUnit(tilesTable[i, j].AirUnit.unitGO.tileGO, center_Tile.tileGO);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks harbour victory points that can reach, by sea, a victory point of another owner. For
    /// each owned harbour VP not yet marked, it floods outward through sea tiles; any unmarked VP
    /// bordering that flood with a different OwnerName marks the harbour valid, and that VP too
    /// when it is a harbour or reinforcement tile.
    /// </summary>
    private void SetupValidHarboursForAI()
    {
        int mapSizeX = GameData.GetInstance().map.SizeX, mapSizeY = GameData.GetInstance().map.SizeY;
        Tile tile;
        System.Collections.Generic.Queue<Tile> queue;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;
        for (short i = 0; i < mapSizeX; i++)
        {
            for (short j = 0; j < mapSizeY; j++)
            {
                tile = tilesTable[i, j];
                if (!tile.IsVictoryPoint || tile.isValidHarbourForAI || tile.enumType != TileTypes.HARBOUR || tile.ownerPlayer == null)
                {
                    continue;
                }

                // searched is reset on the whole map for every harbour processed, so the cost
                // grows with the number of harbours times the number of tiles.
                for (short x = 0; x < mapSizeX; x++)
                {
                    for (short y = 0; y < mapSizeY; y++)
                    {
                        tilesTable[x, y].searched = false;
                    }
                }

                queue = new System.Collections.Generic.Queue<Tile>();
                queue.Enqueue(tile);

                while (queue.Count != 0)
                {
                    // queue.First() reads the head without removing it, and the head is dequeued
                    // after its neighbours are handled. Land neighbours are marked searched too,
                    // but only unsearched sea tiles are enqueued, so the flood never continues
                    // over land.
                    foreach (Tile neighbour in queue.First().neighbours)
                    {
                        if (neighbour.IsVictoryPoint && !neighbour.isValidHarbourForAI && neighbour.OwnerName != tile.OwnerName)
                        {
                            tile.isValidHarbourForAI = true;
                            if (neighbour.enumType == TileTypes.HARBOUR || neighbour.IsReinforcementTile)
                            {
                                neighbour.isValidHarbourForAI = true;
                            }
                        }
                        if (!neighbour.searched && neighbour.enumType == TileTypes.SEA)
                        {
                            queue.Enqueue(neighbour);
                        }
                        neighbour.searched = true;
                    }
                    queue.Dequeue(); // Remove current unit looked (we don't need to check it again)
                }
            }
        }
    }

    /// <summary>
    /// Creates one PoliticalHexRenderer per tile that has a terrainOwner, using the same hex layout
    /// as the tiles but at z -0.95; tiles without an owner at that moment get no renderer.
    /// </summary>
    private void GeneratePoliticalMap()
    {
        int mapSizeX = GameData.GetInstance().map.SizeX, mapSizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        _politicalHexRenderers = new PoliticalHexRenderer[mapSizeX, mapSizeY];

        Vector3 position = default;
        for (int x = 0; x < mapSizeX; x++)
        {
            for (int y = 0; y < mapSizeY; y++)
            {
                if (tilesTable[x, y].terrainOwner == null)
                {
                    continue;
                }

                _politicalHexRenderers[x, y] = Instantiate(_politicalHexRenderer_prefab, politicalMap_parent);
                
                if (x % 2 == 0)
                {
                    position.Set(x * 4.42f, y * 5.10f + 2.55f, -.95f);
                }
                else
                {
                    position.Set(x * 4.42f, y * 5.10f, -.95f);
                }

                _politicalHexRenderers[x, y].Place(position);
            }
        }
    }

    /// <summary>
    /// Hides the overlay and its opacity box when shown; otherwise refreshes with the override
    /// first, because RefreshPoliticalMap returns early while the overlay is still inactive.
    /// </summary>
    public void TogglePoliticalMap()
    {
        if (politicalMap_parent.gameObject.activeSelf)
        {
            politicalMap_parent.gameObject.SetActive(false);
            _politicalMapOpacityBox.SetActive(false);
        }
        else
        {
            RefreshPoliticalMap(true);
            politicalMap_parent.gameObject.SetActive(true);
            _politicalMapOpacityBox.SetActive(true);
        }       
    }

    /// <summary>
    /// Recolours each owned tile's hex from its owner country's colour, with alpha from the opacity
    /// slider and the tile's occupied state, then rebuilds the country labels. Skipped while the
    /// overlay is hidden unless p_overwriteBeingDisabled is true.
    /// </summary>
    public void RefreshPoliticalMap(bool p_overwriteBeingDisabled)
    {
        if (!politicalMap_parent.gameObject.activeSelf && !p_overwriteBeingDisabled)
        {
            return;
        }

        int mapSizeX = GameData.GetInstance().map.SizeX, mapSizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        var countryColors = new System.Collections.Generic.Dictionary<string, Color>(); //string is as for country, not faction

        // Get the background color for each country sprite
        var fakeCommanderUSed = new Unit() { IsCommander = true};
        Sprite backgroundSprite;
        Color backgroundColor;
        // One Unit with IsCommander set is reused for every country: its Country is changed before
        // each StaticClass.GetUnitBackground call, and the centre pixel of the returned sprite
        // becomes the colour.
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (!countryColors.ContainsKey(player.Country))
            {
                fakeCommanderUSed.Country = player.Country;
                backgroundSprite = StaticClass.GetUnitBackground(fakeCommanderUSed, null);

                if (backgroundSprite != null && backgroundSprite.name != "Null")
                {
                    backgroundColor = backgroundSprite.texture.GetPixel(backgroundSprite.texture.width / 2, backgroundSprite.texture.height / 2);
                }
                else
                {
                    // A missing sprite, or one named Null, gives white for Neutral and magenta for
                    // any other country.
                    backgroundColor = player.Country == "Neutral" ? Color.white : Color.magenta;
                }

                backgroundColor.a = _politicalMapOpacity_slider.value;

                countryColors.Add(player.Country, backgroundColor);
            }
        }

        // Assign the color for each tiles
        for (int x = 0; x < mapSizeX; x++)
        {
            for (int y = 0; y < mapSizeY; y++)
            {
                if (tilesTable[x, y].terrainOwner == null)
                {
                    continue;
                }

                // Colours are keyed by country, so players sharing a country share a colour.
                _politicalHexRenderers[x, y].SetSpriteAndColor(countryColors[tilesTable[x, y].terrainOwner.Country], tilesTable[x, y].isOccupied);
            }
        }

        GenerateCountryNames();
    }

    private void ClearCountryNames()
    {
        foreach(TMP_Text text in _countryNames)
        {
            Destroy(text.gameObject);
        }

        _countryNames.Clear();
    }

    /// <summary>
    /// Sets every label's alpha from the curve evaluated at the camera's orthographic size, keeping
    /// its RGB; nothing happens while the overlay is hidden.
    /// </summary>
    public void UpdateCountryNamesOpacity()
    {
        if(!politicalMap_parent.gameObject.activeSelf)
        {
            return;
        }

        float opacity = _countryNamesOpacity_curve.Evaluate(CameraGO.instance.cam.orthographicSize);
        foreach(TMP_Text text in _countryNames)
        {
            Color c = text.color;
            text.color = new(c.r, c.g, c.b, opacity);
        }
    }

    /// <summary>
    /// Rebuilds the country labels: for each owned tile a flood fill gathers the connected tiles
    /// with the same terrainOwner into a PoliticalArea, and each area of more than one tile gets
    /// one label at the mean world position of its tiles.
    /// </summary>
    private void GenerateCountryNames()
    {
        ClearCountryNames();

        int mapSizeX = GameData.GetInstance().map.SizeX, mapSizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        for (int x = 0; x < mapSizeX; x++)
        {
            for (int y = 0; y < mapSizeY; y++)
            {
                // isPartOfArea is cleared on every tile first, so each tile joins at most one area
                // per call.
                tilesTable[x, y].isPartOfArea = false;
            }
        }

        System.Collections.Generic.Dictionary<Player, System.Collections.Generic.List<PoliticalArea>> areasPerPlayer = new();

        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (!areasPerPlayer.ContainsKey(player))
            {
                areasPerPlayer.Add(player, new System.Collections.Generic.List<PoliticalArea>());
            }
        }

        bool circularMap = GameData.GetInstance().map.CircularMap;

        for (int x = 0; x < mapSizeX; x++)
        {
            for (int y = 0; y < mapSizeY; y++)
            {               
                Tile tileOfInterest = tilesTable[x, y];
                if(tileOfInterest.terrainOwner == null)
                {
                    continue;
                }
                

                // Accumulate all tiles of same terrain owner (unoccupied)
                System.Collections.Generic.Queue<Tile> queue = new();
                queue.Enqueue(tileOfInterest);
                PoliticalArea area = new();
                while (queue.Count > 0)
                {
                    foreach (var tile in queue.First().neighbours)
                    {
                        // The start tile is not marked itself; it joins when a neighbour reaches
                        // back to it, so a two-tile region counts 2 while an isolated tile counts
                        // 0. A fill started from a tile already in an area finds its neighbours
                        // taken and counts 0, so each region is labelled once.
                        if (!tile.isPartOfArea && tile.terrainOwner != null && tile.terrainOwner == tileOfInterest.terrainOwner)
                        {
                            // On circular maps, don't join tiles across the map edge
                            if(circularMap)
                            {
                                if (queue.First().PosX == mapSizeX - 1 && tile.PosX == 0)
                                {
                                    continue;
                                }
                                if (queue.First().PosX == 0 && tile.PosX == mapSizeX - 1)
                                {
                                    continue;
                                }
                            }

                            area.tilesAmount++;
                            area.sumOfAllTilesWorldPositions += tile.tileGO.transform.position;
                            tile.isPartOfArea = true;
                            queue.Enqueue(tile);
                        }
                    }
                    queue.Dequeue();
                }

                // Areas counting one tile or fewer get no label.
                if (area.tilesAmount > 1)
                {
                    areasPerPlayer[tileOfInterest.terrainOwner].Add(area);
                }
            }
        }
        
        foreach (var areas in areasPerPlayer)
        {
            foreach(PoliticalArea area in areas.Value)
            {
                // The label shows the localized country with dots removed, so .Italy is looked up
                // as Italy; its width comes from the size curve at the tile count and its height
                // is fixed at 75.
                TMP_Text countryText = Instantiate(_politicalCountryName_textmesh, politicalMap_parent);
                countryText.text = StaticClass.GetLocalizedCountry(areas.Key.Country.Replace(".", ""));
                countryText.rectTransform.sizeDelta = new Vector2(_politicalNameSize_curve.Evaluate(area.tilesAmount), 75f);

                // The summed positions divided by tilesAmount give the area's centre; z -0.95
                // matches the hexes.
                Vector3 pos = area.sumOfAllTilesWorldPositions / area.tilesAmount;
                pos.z = -.95f;

                countryText.transform.position = pos;

                _countryNames.Add(countryText);
            }
        }
    }

    /// <summary>
    /// Saves player settings on quit, clears rich presence only when Steam is running, then shuts
    /// the Steam API down.
    /// </summary>
    private void OnApplicationQuit()
    {
        PlayerSettings.Save();

        if (Steamworks.SteamAPI.IsSteamRunning())
        {
            Steamworks.SteamFriends.ClearRichPresence();
        }
        Steamworks.SteamAPI.Shutdown();
    }
}
