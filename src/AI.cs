/*
 * Runs a computer player's turn in a Unity scene. Start caches map size, player settings and
 * scenario flags, and allocates the working collections once. LateUpdate waits for the startTurn
 * flag while the current player is a computer. It then resets per-turn flags and decides from
 * scenario, date and country whether this player may perform landings. Next it swaps the normal UI
 * for the AI-playing panel and, unless this is a realtime multiplayer client that is not master,
 * runs a fixed chain of analysis and purchase steps before the coroutine that plays all units.
 * Every computer-turn frame it also handles the AI speed key and eases the camera toward the
 * selected unit.
 */
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DateTime = System.DateTime;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public partial class AI : MonoBehaviour {


    #region Variables declaration

    #region General
    /// <summary>
    /// Set in Awake, so the last AI component to wake is the one other code reaches through this
    /// field.
    /// </summary>
    public static AI instance;

    /// <summary>
    /// Cleared in Awake and raised when a computer turn begins in LateUpdate.
    /// </summary>
    public static bool isPlaying;
    public static bool needsToWaitExtraTime;
    public static Player playerNeedsToRedeployItsUnitsNow; 

    //SERIALIZED --------------------------
    [Header("Animation Curves")]
    [SerializeField] AnimationCurve _purchase_curve;

    [Header("Setup")]
    [SerializeField] StoreGO storeGO;
    [SerializeField] ReservePanelGO reservePanel;
    /// <summary>
    /// Shown at the start of each computer turn while the right, left and iPad panels are hidden.
    /// </summary>
    public GameObject AIplayingPanel;
    [SerializeField] TextMeshProUGUI AIisPlaying_Text;

    /// <summary>
    /// Deactivated unconditionally when a computer turn starts, so it must be assigned; the left
    /// and iPad panels are null-checked and may be left empty.
    /// </summary>
    [SerializeField] GameObject rightUI_Panel;
    [SerializeField] GameObject rightUI_PaneliPad;
    [SerializeField] GameObject leftUI_Panel;
    [SerializeField] Transform unitParent;

    /// <summary>
    /// Reset to zero just before income is calculated each turn; in realtime multiplayer its value
    /// is broadcast by CR_SyncAIPlayingBar every half second.
    /// </summary>
    public Slider loadingBar;
    [SerializeField] GameObject unitsContainer;

    [Header("DEBUG / INFOS")]
    public bool startTurn;
    /// <summary>
    /// Cleared at the start of every computer turn, so a request from a previous turn does not
    /// carry over.
    /// </summary>
    public bool needToRefreshEnemyVPs;
    /// <summary>
    /// Read from StaticClass in Start and used to decide whether only the master client runs the
    /// turn logic.
    /// </summary>
    [SerializeField] bool _isRealTimeMultiplayer;
    /// <summary>
    /// Starts from the saved setting and is flipped, along with the setting, by the AI speed key in
    /// LateUpdate; when true the camera stops following AI moves.
    /// </summary>
    [SerializeField] bool _fastAI;
    [SerializeField] bool _fastAI_AlliesOnly;

    //CURRENTLY SELECTED UNIT
    [Header("Currently selected unit")]
    [SerializeField] bool _ignoreOrder;
    [SerializeField] bool _goingForRepair;
    [SerializeField] bool _attacking;

    //PLAYER INFOS
    [Header("Player infos")]
    [SerializeField] string _currPlayerCountry;
    [SerializeField] bool _isNavalPower;
    [SerializeField] bool _areWeWinning;
    [SerializeField] bool _isMinorPlaying;
    [SerializeField] bool _isNavalMinorPlaying;
    [SerializeField] bool _canPerformLandings;
    [SerializeField] bool _isAllyPlaying;
    [SerializeField] int _our_money;
    [SerializeField] int _our_production;
    [SerializeField] int _currentUpkeepCost;
    [SerializeField] int _currentAvailableManpower;


    //POLICIES
    [Header("Policies")]
    [SerializeField] bool _hasCarefulPlanning;

    //MAP INFOS
    [Header("Map settings infos")]
    [SerializeField] int _maxUnitPurchaseAmount;
    /// <summary>
    /// Multiplier for _maxUnitPurchaseAmount; it is not reread after Start.
    /// </summary>
    [SerializeField] int _difficultyLevel;
    /// <summary>
    /// Product of the two map dimensions, for example 40 by 30 gives 1200, and is the input to the
    /// purchase curve.
    /// </summary>
    [SerializeField] int _totalMapSize;
    [SerializeField] int _mapSizeX;
    [SerializeField] int _mapSizeY;
    [SerializeField] int _numberOfRivers;
    [SerializeField] int _numberOfHillsAndMountains;
    [SerializeField] int _numberOfForestTiles;
    [SerializeField] int _numberOfSeaTiles;
    [SerializeField] int _numberOfDesertTiles;
    [SerializeField] float _hillAndMountainsPercentage;
    [SerializeField] float _desertTilesPercentage;
    [SerializeField] float _seaTilesPercentage;
    [SerializeField] float _forestPercentage;
    [SerializeField] bool _isHistoricalFocusON;
    [SerializeField] bool _upkeepSettingON;
    [SerializeField] bool _manpowerSettingON;
    [SerializeField] bool _productionTakesTimeON;
    [SerializeField] bool _isCampaign;
    [SerializeField] bool _isOfficialMap;
    [SerializeField] bool _isOfficialMapWithLandingControl;
    [SerializeField] bool _isEuropeScenario;
    [SerializeField] bool _isWorldScenario;
    [SerializeField] bool _isPacificScenario;
    /// <summary>
    /// Refreshed from the map at each turn start and compared against fixed calendar dates in the
    /// landing rules.
    /// </summary>
    DateTime _currDate;
    int _currYear;


    //STORE / PURCHASE
    [Header("Purchase / Store")]
    [SerializeField] int _purchaseUnitsLoopCounter;
    /// <summary>
    /// Reset to false at the start of each computer turn.
    /// </summary>
    public bool supplyDepotNeeded;
    /// <summary>
    /// Reset to false at the start of each computer turn, alongside supplyDepotNeeded.
    /// </summary>
    [SerializeField] bool _engineersNeeded;
    [SerializeField] bool _ownsEngineers;
    [SerializeField] bool _hasInfantry;
    [SerializeField] bool _hasTanks;
    [SerializeField] bool _hasArtillery;
    [SerializeField] bool _hasAT;
    [SerializeField] bool _hasAA;
    [SerializeField] bool _hasShips;
    [SerializeField] bool _hasFighters;
    [SerializeField] bool _hasCAS;
    [SerializeField] bool _hasStrategicBombers;
    [SerializeField] bool _hasBarrageBalloons;
    [SerializeField] bool _hasSupplyDepots;
    [SerializeField] bool _hasEngineers;
    [SerializeField] bool _hasATinfantry43;
    [SerializeField] bool _hasAirport;
    [SerializeField] bool _hasHarbour;
    [SerializeField] bool _hasHeavyProductionMeans;
    [SerializeField] bool _boughtCommanderThisTurn;
    [SerializeField] bool _boughtArmouredTrainThisTurn;
    [SerializeField] bool _boughtSupplyDepotThisTurn;
    List<Unit> _unitsToChooseFromStore;
    int _randNumber;
    int _pathingCount;
    /// <summary>
    /// Copied from the map's turn count when a computer turn starts.
    /// </summary>
    int _currentTurnCount;

    //ENEMY ARMY
    [Header("Enemy army")]
    [SerializeField] int _numberOfEnemyVPs;
    [Space]
    [SerializeField] int _enemies_production;
    [Space]
    [SerializeField] int _numberOfEnemyShips;
    [SerializeField] int _numberOfEnemySubmarines;
    [Space]
    [SerializeField] int _numberOfEnemyTanks;
    [Space]
    [SerializeField] int _numberOfEnemyPlanes;
    [SerializeField] int _numberOfEnemyFighters;
    [SerializeField] int _numberOfEnemyHeavyBombers;
    [SerializeField] int _numberOfEnemyTorpedoBombers;
    [Space]
    [SerializeField] int _numberOfEnemyAT;

    //OUR ARMY
    [Header("Our army")]
    [SerializeField] int _alliance_production;
    [Space]
    [SerializeField] int _numberOfOurCommanders;
    [Space]
    [SerializeField] int _numberOfOurPlanes;
    [SerializeField] int _numberOfOurFighters;
    [SerializeField] int _numberOfOurBombers;
    [SerializeField] float _ourPlanesToGroundUnitsRatio;
    [Space]
    [SerializeField] int _numberOfAlliedFighters;
    [Space]
    [SerializeField] int _numberOfOurLandingCrafts;
    [SerializeField] int _numberOfOurShips;
    [SerializeField] int _numberOfOurCarriers;
    [SerializeField] int _numberOfOurSubmarines;
    [SerializeField] int _numberOfOurDestroyers;
    [Space]
    [SerializeField] int _numberOfOurArtillery;
    [Space]
    [SerializeField] int _numberOfOurAntitanks;
    [SerializeField] int _numberOfOurATinfantry;
    [Space]
    [SerializeField] int _numberOfOurTanks;
    [Space]
    [SerializeField] int _numberOfOurInfantry;
    [SerializeField] int _numberOfOurEngineers;
    [Space]
    [SerializeField] int _numberOfOurLaunchSites;
    [SerializeField] int _numberOfOurRadars;
    [Space]
    [SerializeField] int _numberOfOurAA;
    [SerializeField] int _numberOfOurArmouredTrains;

    //DICTIONNARIES
    Dictionary<TileGO, float> _enemyVPsByDistance;
    Dictionary<Player, int> _dicOfPlayersAndTheirIncome;
    Dictionary<Player, bool> _dicPlayersIntact;
    Dictionary<TileGO, VPDangerData> _VPdangerLevels;
    HashSet<TileGO> _enemyVPsGO;
    Dictionary<UnitGO, int> _dicOfUnitsWeCanKill;
    Dictionary<TileGO, int> _dicGroundDamage;
    List<TileGO> _friendliesToEscort;
    List<TileGO> _paratroopersToEscort;
    Dictionary<UnitGO, int> _dicOfDamagePerUnit;
    Dictionary<TileGO, float> _allAirportAndTheirDistance;
    Dictionary<TileGO, int> _dicBomberDamage;
    Dictionary<TileGO, int> _dicUnescortedBomberDamage;
    Dictionary<TileGO, int> _dicFighterDamage;
    Dictionary<TileGO, int> _dicBuildingsToProtect;
    Dictionary<TileGO, int> _dicBbuildingDamage;
    List<TileGO> _friendlyBombers;
    List<TileGO> _radarSignals;
    Dictionary<TileGO, int> _carrierDamage;
    Dictionary<TileGO, int> _submarineDamage;
    Dictionary<TileGO, int> _landingCraftsDamage;
    List<TileGO> _listOfSonarSignals;
    List<Tile> _bestPath;
    Tile _neighbour;
    Tile _source;
    Tile _goal;
    /// <summary>
    /// Refreshed from the map's tile table at every turn start rather than cached in Start.
    /// </summary>
    Tile[,] _tiles;
    TileGO _VPGOfromNeighbourGoal;
    List<UnitGO> _listOfUnitsWeCanKill;

    //LISTS OF UNITS
    List<Unit> _generalsList;
    List<Unit> _reconUnits;
    List<Unit> _stratBombers;
    List<Unit> _stratBombersCanAttack;
    List<Unit> _tacticalBombers;
    List<Unit> _tacticalBombersCanAttack;
    List<Unit> _airTransports;
    List<Unit> _fighters;
    List<Unit> _fightersCanAttack;
    List<Unit> _ships;
    List<Unit> _navalTransports;
    List<Unit> _carriers;
    List<Unit> _artillery;
    List<Unit> _engineers;
    List<Unit> _antiAir;
    List<Unit> _others;

    //PERFORMANCE
    int _lastUnitIDusingUnreachable;
    bool _editedReachableData;
    #endregion

    #region Camera
    /// <summary>
    /// Recomputed only by RefreshCameraFollowAuthorization, at turn start and when the speed key is
    /// pressed; it gates both the camera lerp and ShouldAIWaitForFocusOnUnit.
    /// </summary>
    bool _canCameraFollowAI;
    /// <summary>
    /// Required, together with a visible selected unit, before LateUpdate moves the camera.
    /// </summary>
    bool _cameraNeedFocusOnUnit;
    bool _backupQuickmovementRule;
    /// <summary>
    /// Updated only after a camera lerp step, so it holds the distance from the last frame in which
    /// following was active.
    /// </summary>
    float _distanceCamToUnit;
    #endregion
    #endregion

    HashSet<short> _ourLandMassesIndexes = new HashSet<short>();
    /// <summary>
    /// Matched with a case-sensitive Contains against the scenario name, unlike the lowercase
    /// checks that set the Europe, World and Pacific flags.
    /// </summary>
    HashSet<string> _scenariosWithLandingControl = new HashSet<string> { "Europe", "World", "Pacific" };

    /// <summary>
    /// Registers the singleton and clears isPlaying before any Start runs.
    /// </summary>
    private void Awake () {
        instance = this;
        isPlaying = false;
    }

    /// <summary>
    /// Allocates every dictionary, set and list once, so they exist before the first turn in
    /// LateUpdate.
    /// </summary>
    private void Start () {
        _bestPath = new List<Tile>();
        _enemyVPsGO = new HashSet<TileGO>();
        _allAirportAndTheirDistance = new Dictionary<TileGO, float>();
        _enemyVPsByDistance = new Dictionary<TileGO, float>();
        _dicOfDamagePerUnit = new Dictionary<UnitGO, int>();
        _dicOfUnitsWeCanKill = new Dictionary<UnitGO, int>();
        _dicBomberDamage = new Dictionary<TileGO, int>();
        _dicUnescortedBomberDamage = new Dictionary<TileGO, int>();
        _dicFighterDamage = new Dictionary<TileGO, int>();
        _dicGroundDamage = new Dictionary<TileGO, int>();
        _dicBbuildingDamage = new Dictionary<TileGO, int>();
        _dicBuildingsToProtect = new Dictionary<TileGO, int>();
        _friendliesToEscort = new List<TileGO>();
        _paratroopersToEscort = new List<TileGO>();
        _friendlyBombers = new List<TileGO>();
        _radarSignals = new List<TileGO>();
        _carrierDamage = new Dictionary<TileGO, int>();
        _submarineDamage = new Dictionary<TileGO, int>();
        _landingCraftsDamage = new Dictionary<TileGO, int>();
        _listOfSonarSignals = new List<TileGO>();
        _listOfUnitsWeCanKill = new List<UnitGO>();
        _dicPlayersIntact = new Dictionary<Player, bool>();
        _dicOfPlayersAndTheirIncome = new Dictionary<Player, int>();

        _generalsList = new List<Unit>();
        _reconUnits = new List<Unit>();
        _stratBombers = new List<Unit>();
        _stratBombersCanAttack = new List<Unit>();
        _tacticalBombers = new List<Unit>();
        _tacticalBombersCanAttack = new List<Unit>();
        _fighters = new List<Unit>();
        _fightersCanAttack = new List<Unit>();
        _airTransports = new List<Unit>();
        _ships = new List<Unit>();
        _navalTransports = new List<Unit>();
        _carriers = new List<Unit>();
        _artillery = new List<Unit>();
        _engineers = new List<Unit>();
        _antiAir = new List<Unit>();
        _others = new List<Unit>();
        _VPdangerLevels = new Dictionary<TileGO, VPDangerData>();

        // Stores the player's quick-movement setting as it was at scene start.
        _backupQuickmovementRule = PlayerSettings.GetInstance().IsQuickMovement;

        _mapSizeX = GameData.GetInstance().map.SizeX;
        _mapSizeY = GameData.GetInstance().map.SizeY;
        _totalMapSize = _mapSizeX * _mapSizeY;
        _isOfficialMapWithLandingControl = false;
        _isCampaign = GameData.GetInstance().map.IsCampaign;
        _isOfficialMap = GameData.GetInstance().map.IsOfficial;
        _isRealTimeMultiplayer = StaticClass.IsRealtimeMultiplayer();
        _upkeepSettingON = PlayerSettings.GetInstance().Upkeep;
        _manpowerSettingON = PlayerSettings.GetInstance().Manpower;
        _productionTakesTimeON = PlayerSettings.GetInstance().ProductionTakesTime;
        _isHistoricalFocusON = PlayerSettings.GetInstance().ISHistoricalFocus;
        _fastAI = PlayerSettings.GetInstance().FastAI;
        _fastAI_AlliesOnly = PlayerSettings.GetInstance().FastAllies;
        _difficultyLevel = PlayerSettings.GetInstance().DifficultyLevel;

        // Landing control applies only with historical focus on and a scenario name containing one
        // of the listed words; the loop stops at the first match.
        if (_isHistoricalFocusON) {
            foreach (string scenario in _scenariosWithLandingControl) {
                if (!string.IsNullOrEmpty(GameData.GetInstance().map.ScenarioName) && (GameData.GetInstance().map.ScenarioName.Contains(scenario))) {
                    _isOfficialMapWithLandingControl = true;
                    break;
                }
            }
        }

        // Each flag is false for a null or empty scenario name and is matched case-insensitively
        // by lowering the name first.
        _isEuropeScenario = !string.IsNullOrEmpty(GameData.GetInstance().map.ScenarioName) && GameData.GetInstance().map.ScenarioName.ToLower().Contains("europe");
        _isWorldScenario = !string.IsNullOrEmpty(GameData.GetInstance().map.ScenarioName) && GameData.GetInstance().map.ScenarioName.ToLower().Contains("world");
        _isPacificScenario = !string.IsNullOrEmpty(GameData.GetInstance().map.ScenarioName) && GameData.GetInstance().map.ScenarioName.ToLower().Contains("pacific");
        // The cast truncates toward zero: difficulty 3 with the curve giving 2.5 at this map size
        // yields 7.5, stored as 7.
        _maxUnitPurchaseAmount = (int)(_difficultyLevel * _purchase_curve.Evaluate(_totalMapSize));

    }

    /// <summary>
    /// Turn logic runs in LateUpdate, so it starts after every Update of the frame that raised
    /// startTurn.
    /// </summary>
    private void LateUpdate () {

        // Once the map is over nothing runs, including the speed key and camera follow.
        if (MapGO.isOver) return;

        // During a human turn the method exits before the speed key and camera code as well.
        if (!Turns.currPlayer.IsComputer) return;

        if (startTurn) {
            // Cleared first so the turn setup runs once per request even though LateUpdate fires
            // every frame.
            startTurn = false;

            // Reseeds Unity's random generator from the clock; the long-to-int cast keeps the low
            // 32 bits in the default unchecked context.
            Random.InitState((int)DateTime.Now.Ticks);

            isPlaying = true;
            _engineersNeeded = false;
            supplyDepotNeeded = false;
            needToRefreshEnemyVPs = false;

            _currentTurnCount = GameData.GetInstance().map.turnCount;

            _currPlayerCountry = Turns.currPlayer.Country;

            _isMinorPlaying = MapGO.instance.IsMinor(_currPlayerCountry);
            _isNavalPower = MapGO.instance.IsNavalPower(_currPlayerCountry);
            _isNavalMinorPlaying = MapGO.instance.IsNavalMinor(_currPlayerCountry);

            // Landing permission starts true and is narrowed in stages; each later rule overwrites
            // the earlier value.
            _canPerformLandings = true;

            // With historical focus, a minor power may land only if it is a naval minor; major
            // powers keep true.
            if (!_isHistoricalFocusON) _canPerformLandings = true;
            else _canPerformLandings = !_isMinorPlaying || _isNavalMinorPlaying;

            _tiles = GameData.GetInstance().map.TilesTable;

            _currDate = GameData.GetInstance().map.Date;
            _currYear = _currDate.Year;


            //CHECK LANDINGS CONDITIONS
            if (_currPlayerCountry == "China") {
                // China never lands; the following else-if chain applies only to other countries
                // on scenarios with landing control, and any country it does not list keeps the
                // earlier value.
                _canPerformLandings = false;
            } else if (_isOfficialMapWithLandingControl) {
                // Great Britain, Canada and France get an open-ended start date; Nazi Germany and
                // Italy get closed windows, inclusive at both ends, compared against the full
                // date.
                if (_currPlayerCountry == "Great Britain") {
                    if (_isEuropeScenario || _isWorldScenario) {
                        _canPerformLandings = _currDate >= new DateTime(1944, 6, 1);
                    } else {
                        _canPerformLandings = _currYear >= 1940;
                    }
                } else if (_currPlayerCountry == "Canada") {
                    _canPerformLandings = _currDate >= new DateTime(1944, 6, 1);
                } else if (_currPlayerCountry == "France") {
                    _canPerformLandings = _currDate >= new DateTime(1944, 6, 1);
                } else if (_currPlayerCountry == "Nazi Germany") {
                    _canPerformLandings = _currDate >= new DateTime(1940, 4, 9) && _currDate <= new DateTime(1940, 11, 1);
                } else if (_currPlayerCountry == "Soviet Union") {
                    if (_isEuropeScenario || _isWorldScenario) {
                        _canPerformLandings = false;
                    } else {
                        _canPerformLandings = _currDate >= new DateTime(1942, 1, 1);
                    }
                } else if (_currPlayerCountry == "Italy") {
                    if (_isEuropeScenario) {
                        _canPerformLandings = _currDate >= new DateTime(1940, 10, 28) && _currDate <= new DateTime(1941, 6, 1);
                    } else {
                        _canPerformLandings = _currDate >= new DateTime(1941, 1, 1) && _currDate <= new DateTime(1943, 7, 1);
                    }
                } else if (_currPlayerCountry == "Vichy France") {
                    // Outside the Europe and World scenarios Vichy France keeps whatever value the
                    // earlier steps gave it.
                    if (_isEuropeScenario || _isWorldScenario) {
                        _canPerformLandings = false;
                    }
                }
            }

            // Era rules run after and independently of the landing-control chain, so they also
            // apply on maps without it; these country names begin with a dot, which the panel text
            // strips.
            if (_currYear >= 1700 && _currYear <= 1820) {
                if (_currPlayerCountry == ".United Kingdom" ||
                    _currPlayerCountry == ".France" ||
                    _currPlayerCountry == ".Austria" ||
                    _currPlayerCountry == ".Prussia" ||
                    _currPlayerCountry == ".Russia"){

                    _canPerformLandings = false;
                }
            }

            // Same override for the listed countries when the year falls within this range,
            // inclusive.
            if (_currYear >= 1910 && _currYear <= 1920) {
                if (_currPlayerCountry == ".Austria-Hungary" ||
                    _currPlayerCountry == ".Russian Empire" ||
                    _currPlayerCountry == ".Albania" ||
                    _currPlayerCountry == ".Belgium" ||
                    _currPlayerCountry == ".Serbia" ||
                    _currPlayerCountry == ".Poland" ||
                    _currPlayerCountry == ".Montenegro" ||
                    _currPlayerCountry == ".Bulgaria" ||
                    _currPlayerCountry == ".Romania" ||
                    _currPlayerCountry == ".Persia" ||
                    _currPlayerCountry == ".Nejd" ||
                    _currPlayerCountry == ".RSFSR" ||
                    _currPlayerCountry == ".Finland" ||
                    _currPlayerCountry == ".Norway" ||
                    _currPlayerCountry == ".Sweden" ||
                    _currPlayerCountry == ".Netherlands" ||
                    _currPlayerCountry == ".Switzerland" ||
                    _currPlayerCountry == ".Ottoman Empire" ||
                    _currPlayerCountry == ".German Empire") {

                    _canPerformLandings = false;
                }
            }


            // UI changes run on every client, including realtime multiplayer clients that skip the
            // turn logic below.
            AIplayingPanel.SetActive(true);
            rightUI_Panel.SetActive(false);
            if (leftUI_Panel != null) leftUI_Panel.SetActive(false);
            if (rightUI_PaneliPad != null) rightUI_PaneliPad.SetActive(false);
            // Dots are removed from the localized country name before the translated suffix is
            // appended.
            AIisPlaying_Text.text = StaticClass.GetLocalizedCountry(_currPlayerCountry).Replace(".", "") + LocalizationManager.Translate("txt-AI playing");
            Turns.currPlayer.IsEndTurnPanel = true;

            // Cached once per turn.
            _hasCarefulPlanning = Turns.currPlayer.HasActivePolicy(Policies.Type.Careful_planning);

            // False when no human player exists, which avoids calling IsAlliedWith with null.
            _isAllyPlaying = Turns.humanPlayer is not null && Turns.currPlayer.IsAlliedWith(Turns.humanPlayer);

            // Must follow _isAllyPlaying, because the allies-only fast setting reads it.
            RefreshCameraFollowAuthorization();

            // True offline or on the realtime master client; other clients only show the panel and
            // wait.
            if (!_isRealTimeMultiplayer || (_isRealTimeMultiplayer && StaticClass.IsMasterClient())) {
                // These steps run synchronously, in this order, within a single frame; only the
                // unit-playing coroutine and the bar sync continue over later frames.
                TransferVPs();
                CountOurUnits();
                CountEnemyUnits();
                loadingBar.value = 0f;
                CalculateIncomeForAllPlayers();
                GetListOfEnemyVPs();
                DeployUnits();
                CheckWinningWar();
                GoToWar();
                UpgradeDowngradeUnits();
                StartCoroutine(CR_PlayAllUnits());

                // Only the master client broadcasts progress, and it starts after the unit-playing
                // coroutine has been launched.
                if (_isRealTimeMultiplayer)
                    StartCoroutine(CR_SyncAIPlayingBar());
            }
        }

        // Checked on every computer-turn frame outside realtime multiplayer; it is ignored while a
        // TextMeshPro input field has focus, so typing the key does not toggle the speed.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().ToggleAISpeed) && !StaticClass.IsRealtimeMultiplayer())
            if (EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.TryGetComponent<TMP_InputField>(out _)) {
                // Writes the toggle back to the shared setting before copying it locally, then
                // recomputes camera permission because fast mode disables following.
                PlayerSettings.GetInstance().FastAI = !PlayerSettings.GetInstance().FastAI;
                _fastAI = PlayerSettings.GetInstance().FastAI;
                RefreshCameraFollowAuthorization();
            }

        // Camera follow needs permission, a focus request, a selected unit, and that unit's tile
        // outside the fog of war.
        if (!_canCameraFollowAI) return;
        if (!_cameraNeedFocusOnUnit) return;
        if (MapGO.selectedUnitGO == null) return;
        if (MapGO.selectedUnitGO.tileGO.isInFogOfWar) return;

        // Keeps the camera's fixed depth and moves only its X and Y toward the unit.
        var pos = new Vector3(MapGO.selectedUnitGO.transform.position.x, MapGO.selectedUnitGO.transform.position.y, -80f);
        // Each frame covers deltaTime times 5 of the remaining gap; at 60 frames per second that
        // is about 0.083, so the approach slows as the camera nears the unit.
        CameraGO.instance.transform.position = Vector3.Lerp(CameraGO.instance.transform.position, pos, Time.deltaTime * 5f);

        // Measured in X and Y only, ignoring depth, so ShouldAIWaitForFocusOnUnit compares planar
        // distance.
        _distanceCamToUnit = Vector2.Distance(new Vector2(CameraGO.instance.transform.position.x, CameraGO.instance.transform.position.y),
                                              new Vector2(MapGO.selectedUnitGO.transform.position.x, MapGO.selectedUnitGO.transform.position.y));
    }

    /// <summary>
    /// Following starts allowed and is turned off if the player disabled it, fast AI is on, or the
    /// allies-only fast setting is on while an ally of the human is playing.
    /// </summary>
    private void RefreshCameraFollowAuthorization () {
        _canCameraFollowAI = true;

        if (!PlayerSettings.GetInstance().FollowAIMoves)
            _canCameraFollowAI = false;

        if (_fastAI)
            _canCameraFollowAI = false;

        if (_fastAI_AlliesOnly && _isAllyPlaying)
            _canCameraFollowAI = false;
    }

    /// <summary>
    /// True only when the scenario name contains europe and historical focus is on.
    /// </summary>
    public bool IsEuropeWithHistoricalFocus () {
        return _isEuropeScenario && _isHistoricalFocusON;
    }

    /// <summary>
    /// Returns the value computed at the start of the current computer turn.
    /// </summary>
    public bool CanPerformLandings() {
        return _canPerformLandings;
    }

    //IENUMERATORS -------------------------------------------------------------------
    bool ShouldAIWaitForFocusOnUnit () {
        // True while following is allowed, the last measured camera distance is at least one unit,
        // and the selected unit exists and is visible.
        return _canCameraFollowAI && _distanceCamToUnit >= 1f && MapGO.selectedUnitGO && !MapGO.selectedUnitGO.tileGO.isInFogOfWar;
    }

    /// <summary>
    /// Requires the selected unit object, its unit data, positive HP and not dead; any failure
    /// returns false.
    /// </summary>
    bool ValidSelectedUnitGO () {
        return (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO.unit != null && MapGO.selectedUnitGO.unit.CurrHP > 0 && !MapGO.selectedUnitGO.unit.IsDead);
    }

    /// <summary>
    /// Sends the bar value to other clients every half second, starting at once, and stops when the
    /// loop next checks and finds the turn has passed to a human player.
    /// </summary>
    IEnumerator CR_SyncAIPlayingBar () {

        while (Turns.currPlayer.IsComputer) {
            Turns.instance.Execute_RPC("RPC_UpdateAIProgressBar", "O", loadingBar.value);
            yield return new WaitForSeconds(0.5f);
        }
    }

}
