/*
 * Keeps the player's options, key bindings, and some account and chat values in one shared
 * PlayerSettings object, and stores that object in playerSettings.sav with BinaryFormatter.
 * GetInstance creates the object lazily, but it holds only type defaults until Load runs. Load
 * either copies a saved file into it field by field, or calls ResetValuesToDefault and writes a
 * new file. Load then replaces zero, None and null values, and pushes the resolution, window mode,
 * anti-aliasing, two audio volumes and the locale into Unity and the game's managers. Save writes
 * the object back; ApplyGameSettings and SetLanguage change it from other parts of the game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// BinaryFormatter needs this attribute. Every property's backing field is written to the file,
/// including the KeyCode enums, lists, dictionary, hash set and DateTime.
/// </summary>
[Serializable]
public class PlayerSettings {
    /// <summary>
    /// Volumes are 0.5 after a reset. Of the four, this file pushes only UIVolume and MusicVolume
    /// into SoundManager, at the end of Load.
    /// </summary>
    public float UnitVolume {get;set;}
    public float WeatherVolume {get;set;}
    public float MusicVolume {get;set;}
    public float UIVolume {get;set;}
    /// <summary>
    /// ResetValuesToDefault sets 0.37. Load replaces a stored 0 with 0.425, so an old file without
    /// this value gets a different size than a fresh install.
    /// </summary>
    public float UnitSize {get;set;}
    public bool UnitsAlwaysBlink {get;set;}
    public bool InvertedMouseSroll {get;set;}
    /// <summary>
    /// GetLocalizedDifficulty maps 1, 3 and 4 to their own labels and everything else to the normal
    /// label. A reset gives 2. Load turns a stored 0 into 1.
    /// </summary>
    public int DifficultyLevel {get;set;}
    public int VsyncValue {get;set;}
    /// <summary>
    /// Load resets any value above 5 to 1. Negative values pass through unchanged.
    /// ApplyGameSettings can also overwrite it from match options.
    /// </summary>
    public int WinterDamageValue {get;set;}
    /// <summary>
    /// This value is never read back from the file. Load takes the monitor refresh rate each time,
    /// then raises anything under 30 to 30, so 60 Hz gives 60 and a reported rate of 0 gives 30.
    /// </summary>
    public int MaxFramerate {get;set;}
    public int AntiAliasing {get;set;}
    public int RandomDamageModifier {get;set;}
    /// <summary>
    /// AutosavesAmount is the cycle length and AutosavesCurrent is the last slot handed out;
    /// GetNextAutosaveNumber walks 1..AutosavesAmount. A reset gives 5 slots, current 0 and
    /// frequency 1.
    /// </summary>
    public int AutosavesAmount {get;set;}
    public int AutosavesCurrent {get;set;}
    public int AutosavesFrequency {get;set;}

    public bool FollowAIMoves {get;set;}
    public bool MoveCameraWithMouseOnEdge {get;set;}
    public bool ShowTooltips {get;set;}
    public bool ShowInfoTile {get;set;}

    public bool IsAISlowMode {get;set;}
    public bool ComplexSupplies {get;set;}
    public bool IsMorale {get;set;}
    public bool IsQuickMovement {get;set;}
    public bool IsFogOfWar {get;set;}
    public bool IsInfiniteAmmoAndFuel {get;set;}
    public bool ShowClouds {get;set;}
    public bool Fullscreen {get;set;}
    public bool IsWeather {get;set;}
    public bool ISHistoricalFocus {get;set;}
    public bool IsWeatherParticles {get;set;}
    public bool ShowBorders {get;set;}
    public bool OneMoreTilePlanes {get;set;}
    public bool BlinkInactiveUnits {get;set;}
    public bool Overrun {get;set;}
    public bool Policies {get;set;}
    public bool Manpower {get;set;}
    public bool ZoneOfControl {get;set;}
    public bool ColorBlindMode {get;set;}
    public bool PublicChatOFF {get;set;}
    public bool FastAllies {get;set;}
    public bool HideBattlePreview {get;set;}
    public bool DisableVanillaSoundtracks {get;set;}
    public bool DisplayUnitsLevelOnCounter {get;set;}
    public bool DamageReductionRepeatedAttacks {get;set;}

    public bool ShowUnitMovePath {get;set;}

    public float ZoomFactor {get;set;}
    public string Username { get; set; }
    public string Password { get; set; }
    /// <summary>
    /// Only column 0 is used: [0,0] holds the width and [1,0] the height. The [*,1] cells stay 0.
    /// Load rebuilds the array and copies just those two cells.
    /// </summary>
    public int[, ] Resolution { get; set; }
    public bool MoveCameraToMousePosWhenZooming {get;set;}
    public bool MoreContrastSelectedUnit {get;set;}
    public bool AutomaticallyHidePopups {get;set;}
    public bool Quick2RespondOption {get;set;}

    public bool UnitSuffix {get;set;}
    public bool TechTree {get;set;}
    public bool RealisticPlanes {get;set;}

    public bool Partisans {get;set;}

    public bool HideUnitsStats {get;set;}

    public bool ProductionTakesTime {get;set;}

    public bool UnitIsDoneIndicator {get;set;}

    public bool MoveCameraWithLeftClick {get;set;}

    public bool FastAI {get;set;}

    public bool ShowUnitsNumbersOnCounters {get; set;}

    public bool HideVisualCueCoreUnits {get; set;}

    public bool InstantSeasonChange {get;set;}
    public bool Upkeep {get;set;}
    public bool CensoredGermany {get;set;}
    public bool FiniteManpower {get;set;}

    public bool PrototypesDisabled {get;set;}

    public bool NoAAsupportDuringAirFight {get;set;}

    public bool UseNATObyDefault {get;set;}

    /// <summary>
    /// Kept as a hex colour string, "#000000" after a reset. Load copies it unchanged, without
    /// checking the format.
    /// </summary>
    public string CameraBackgroundColor { get; set; }

    /// <summary>
    /// Load puts "English" back whenever this is null or empty, matching the reset default.
    /// </summary>
    public string ChatChannel {get;set;}

    /// <summary>
    /// Load puts "EU" back whenever this is null or empty, matching the reset default.
    /// </summary>
    public string DefaultServerRegion {get;set;}

    /// <summary>
    /// ResetValuesToDefault picks the four camera-move keys by Language: FR gets Z/Q/S/D and every
    /// other language gets W/A/S/D.
    /// </summary>
    public KeyCode MoveCameraUp { get; set; }
    public KeyCode MoveCameraDown { get; set; }
    public KeyCode MoveCameraLeft { get; set; }
    public KeyCode MoveCameraRight { get; set; }
    public KeyCode ZoomInCamera { get; set; }
    public KeyCode ZoomOutCamera { get; set; }

    /// <summary>
    /// After a reset the overlay moves on the arrow keys, scales on PageUp/PageDown, and changes
    /// opacity on E and Q.
    /// </summary>
    public KeyCode MoveOverlayUp { get; set; }
    public KeyCode MoveOverlayDown { get; set; }
    public KeyCode MoveOverlayLeft { get; set; }
    public KeyCode MoveOverlayRight { get; set; }
    public KeyCode ScaleOverlayUp { get; set; }
    public KeyCode ScaleOverlayDown { get; set; }
    public KeyCode IncreaseOverlayOpacity { get; set; }
    public KeyCode DecreaseOverlayOpacity { get; set; }
    public KeyCode NextUnit { get; set; }
    public KeyCode PreviousUnit { get; set; }
    public KeyCode NextUnitAir { get; set; }
    public KeyCode NextUnitNaval { get; set; }
    public KeyCode NextUnitGround { get; set; }
    public KeyCode FocusOnSelectedUnit { get; set; }
    public KeyCode SwitchNATOGraphics { get; set; }
    public KeyCode ShowBuilding { get; set; }
    public KeyCode Quicksave { get; set; }
    public KeyCode ManageMinimap { get; set; }
    public KeyCode ShowHideGroundAirUnit { get; set; }

    public KeyCode ChangeParatroopersState { get; set; }
    public KeyCode ChangeSubmarineState { get; set; }
    public KeyCode SetDefensive { get; set; }
    public KeyCode SetUnitAsGoal { get; set; }

    /// <summary>
    /// Both default to the left mouse button. Load restores Mouse0 if either was stored as
    /// KeyCode.None.
    /// </summary>
    public KeyCode MoveUnit { get; set; }
    public KeyCode AttackUnit { get; set; }

    public KeyCode ShowUnitHistory { get; set; }
    public KeyCode EyedropperTile { get; set; }
    public KeyCode HideAllUnits { get; set; }

    public KeyCode PutUnitToSleep { get; set; }

    public KeyCode ResupplyManpower { get; set; }
    public KeyCode ResupplyAmmo { get; set; }
    public KeyCode ResupplyFuel { get; set; }
    public KeyCode ResupplyAmmoAndFuel { get; set; }
    public KeyCode Disband { get; set; }

    public KeyCode SkipUnit { get; set; }
    public KeyCode UnselectUnit { get; set; }

    public KeyCode Waypoints { get; set; }
    public KeyCode Disengage { get; set; }

    public KeyCode Undo { get; set; }
    public KeyCode Objectives { get; set; }

    /// <summary>
    /// ToggleOverlay, EndTurn, ToggleReserve, ToggleStore, SelectPen and SelectEraser are set to
    /// KeyCode.None by a reset. Load does not replace None for these, unlike PauseGame, Undo and
    /// the others in its backwards-compatibility block.
    /// </summary>
    public KeyCode ToggleOverlay { get; set; }

    public KeyCode ToggleOrderOfBattle { get; set; }

    public KeyCode PauseGame { get; set; }

    public KeyCode JumpLeftSideMap { get; set; }
    public KeyCode JumpRightSideMap { get; set; }
    public KeyCode JumpUpSideMap { get; set; }
    public KeyCode JumpDownSideMap { get; set; }
    public KeyCode TogglePoliticalMap { get; set; }
    public KeyCode ShowHideUI { get; set; }

    public KeyCode EndTurn { get; set; }

    public KeyCode SelectPen { get; set; }
    public KeyCode SelectEraser { get; set; }

    public KeyCode ToggleAISpeed { get; set; }
    public KeyCode ToggleStore { get; set; }
    public KeyCode ToggleReserve { get; set; }

    /// <summary>
    /// Load guarantees a non-null list. A reset replaces it with an empty one, which drops any
    /// names held before.
    /// </summary>
    public List<String> Friends { get; set; }
    public List<string> ListOfMods { get; set; }

    /// <summary>
    /// Maps string to string. Load guarantees it is non-null, but ResetValuesToDefault never
    /// assigns it.
    /// </summary>
    public Dictionary<string, string> CompletedScenarioz { get; set; }

    /// <summary>
    /// A reset takes the value from LocalizationManager.GetSupportedLanguageCode. SetLanguage is
    /// the path that also saves it and retranslates the scene.
    /// </summary>
    public GameLanguages Language { get; set; }

    /// <summary>
    /// Start of the three-day window that CheckNeedRefreshChatMentions measures. Load and
    /// ResetValuesToDefault set it to DateTime.Now when they create a new mention set.
    /// </summary>
    public DateTime LastChatMentionTime {get;set;}
    public HashSet<string> ChatMentions {get;set;}


    /// <summary>
    /// Built once when the type's static fields are initialised, from Unity's per-user persistent
    /// data folder. Save, Load and the reset branch of Load all use it.
    /// </summary>
    public static string filePath = Application.persistentDataPath + "/playerSettings.sav";
    /// <summary>
    /// The single shared object. It is public, so code outside GetInstance can read or replace it
    /// directly.
    /// </summary>
    public static PlayerSettings _playerSettings = null;
    /// <summary>
    /// Guards only the creation of the instance in GetInstance. Property reads and writes, Save and
    /// Load take no lock.
    /// </summary>
    public static readonly object _myLock = new object();

    /// <summary>
    /// Double-checked locking. The first null test skips the lock once the object exists. The
    /// second test, inside the lock, stops two threads that both passed the first test from each
    /// creating an object. Every GetInstance() call in Load and ResetValuesToDefault returns this
    /// same object.
    /// </summary>
    public static PlayerSettings GetInstance()
    {
        //Double-check locking singletone
        if (_playerSettings == null) {
            lock (_myLock) {
                if (_playerSettings == null) {
                    _playerSettings = new PlayerSettings();
                }
            }
        }

        return _playerSettings;
    }

    /// <summary>
    /// The new language is assigned and written to disk first, then the active locale is refreshed
    /// and the open scene is retranslated. SceneTranslator.instance must be non-null here, or the
    /// last line throws NullReferenceException.
    /// </summary>
    public void SetLanguage(GameLanguages p_gameLanguage)
    {
        Language = p_gameLanguage;
        Save();
        LocalizationManager.RefreshActiveLocale();
        SceneTranslator.instance.TranslateScene();
    }

    //Call this to write the game data to a file, 'save the game'
    public static void Save()

    {
        // Static, so it always serialises the shared instance from GetInstance, even when called
        // through a different object.
        FileStream fileStream;
        // FileMode.Open throws if the file is missing, so the Create branch handles the first
        // save. The folder in filePath must already exist.
        if (File.Exists(filePath))
        {
            fileStream = File.Open(filePath, FileMode.Open);
        }
        else
        {
            fileStream = File.Open(filePath, FileMode.Create);
        }

        // Writes the whole object graph, including lists and the dictionary, in BinaryFormatter's
        // format. Load reads it back with the same formatter.
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Serialize(fileStream, GetInstance());
        // Releases the file handle so a later Load or Save can open the same path.
        fileStream.Close();
    }
    /// <summary>
    /// Copies 22 match options from a GameSettings onto the shared instance. It does not call Save,
    /// so they reach disk only when something calls Save later.
    /// </summary>
    public static void ApplyGameSettings(GameSettings p_gameSettings)
    {
        GetInstance().ISHistoricalFocus = p_gameSettings.historicalFocusON;
        GetInstance().IsFogOfWar = p_gameSettings.fogOfWarON;
        GetInstance().TechTree = p_gameSettings.researchON;
        GetInstance().Manpower = p_gameSettings.manpowerON;
        GetInstance().Policies = p_gameSettings.policiesON;
        GetInstance().IsWeather = p_gameSettings.weatherON;
        GetInstance().Partisans = p_gameSettings.partisansON;
        GetInstance().RealisticPlanes = p_gameSettings.realisticPlanesON;
        GetInstance().Overrun = p_gameSettings.overrunON;
        GetInstance().IsMorale = p_gameSettings.moraleON;
        GetInstance().ProductionTakesTime = p_gameSettings.productionTakesTimeON;
        GetInstance().IsInfiniteAmmoAndFuel = p_gameSettings.infiniteAmmoAndFuelON;
        GetInstance().ComplexSupplies = p_gameSettings.complexSuppliesON;
        // The property name differs from its source: OneMoreTilePlanes takes
        // planeMoveAfterAttackON.
        GetInstance().OneMoreTilePlanes = p_gameSettings.planeMoveAfterAttackON;
        // The three numeric options come straight across with no range checks. Load's later
        // corrections, such as 0 to 1 for difficulty, do not run here.
        GetInstance().DifficultyLevel = p_gameSettings.difficultyValue;
        GetInstance().WinterDamageValue = p_gameSettings.winterDamageValue;
        GetInstance().RandomDamageModifier = p_gameSettings.randomDamageValue;
        GetInstance().Upkeep = p_gameSettings.upkeepON;
        GetInstance().ZoneOfControl = p_gameSettings.zoneOfControlON;
        GetInstance().DamageReductionRepeatedAttacks = p_gameSettings.damageReductionRepeatedAttacks;
        GetInstance().FiniteManpower = p_gameSettings.finiteManpower;
        GetInstance().NoAAsupportDuringAirFight = p_gameSettings.noAAsupportDuringAirFight;
    }

    //Call this to load the game data from a file, 'load the game'
    public static void Load() {
        //Check if serialized data exists in the file, if it exists
        if (File.Exists(filePath))
        {
            //Open the file
            FileStream fileStream = File.Open(filePath, FileMode.Open);
            //Deserialize the parts of saved file in C#
            PlayerSettings l_loadDataFile = (PlayerSettings) new BinaryFormatter().Deserialize(fileStream);

            // Each value is copied onto the existing singleton rather than swapping in the
            // deserialized object. References to GetInstance() held elsewhere therefore stay
            // valid, and values not listed here keep what the instance already had.
            GetInstance().UnitVolume = l_loadDataFile.UnitVolume;
            GetInstance().WeatherVolume = l_loadDataFile.WeatherVolume;
            GetInstance().MusicVolume = l_loadDataFile.MusicVolume;
            GetInstance().UIVolume = l_loadDataFile.UIVolume;
            GetInstance().DifficultyLevel = l_loadDataFile.DifficultyLevel;
            GetInstance().VsyncValue = l_loadDataFile.VsyncValue;
            GetInstance().FollowAIMoves = l_loadDataFile.FollowAIMoves;
            GetInstance().FastAllies = l_loadDataFile.FastAllies;
            GetInstance().RandomDamageModifier = l_loadDataFile.RandomDamageModifier;
            GetInstance().MoveCameraWithMouseOnEdge = l_loadDataFile.MoveCameraWithMouseOnEdge;
            GetInstance().ShowTooltips = l_loadDataFile.ShowTooltips;
            GetInstance().ShowInfoTile = l_loadDataFile.ShowInfoTile;
            GetInstance().IsAISlowMode = l_loadDataFile.IsAISlowMode;
            GetInstance().WinterDamageValue = l_loadDataFile.WinterDamageValue;
            GetInstance().ComplexSupplies = l_loadDataFile.ComplexSupplies;
            GetInstance().IsMorale = l_loadDataFile.IsMorale;
            GetInstance().IsQuickMovement = l_loadDataFile.IsQuickMovement;
            GetInstance().ShowClouds = l_loadDataFile.ShowClouds;
            GetInstance().ZoomFactor = l_loadDataFile.ZoomFactor;
            GetInstance().IsInfiniteAmmoAndFuel = l_loadDataFile.IsInfiniteAmmoAndFuel;
            GetInstance().IsFogOfWar = l_loadDataFile.IsFogOfWar;
            GetInstance().Fullscreen = l_loadDataFile.Fullscreen;
            // Deliberately not read from the file. The monitor's current refresh rate replaces any
            // stored frame limit on every load.
            GetInstance().MaxFramerate = UnityEngine.Screen.currentResolution.refreshRate;
            GetInstance().IsWeather = l_loadDataFile.IsWeather;
            GetInstance().AntiAliasing = l_loadDataFile.AntiAliasing;
            GetInstance().ISHistoricalFocus = l_loadDataFile.ISHistoricalFocus;
            GetInstance().IsWeatherParticles = l_loadDataFile.IsWeatherParticles;
            GetInstance().Username = l_loadDataFile.Username;
            GetInstance().Password = l_loadDataFile.Password;

            GetInstance().UnitSize = l_loadDataFile.UnitSize;

            GetInstance().MoreContrastSelectedUnit = l_loadDataFile.MoreContrastSelectedUnit;
            GetInstance().AutomaticallyHidePopups = l_loadDataFile.AutomaticallyHidePopups;

            GetInstance().RealisticPlanes = l_loadDataFile.RealisticPlanes;

            GetInstance().Partisans = l_loadDataFile.Partisans;

            GetInstance().HideUnitsStats = l_loadDataFile.HideUnitsStats;
            GetInstance().ProductionTakesTime = l_loadDataFile.ProductionTakesTime;

            GetInstance().UnitIsDoneIndicator = l_loadDataFile.UnitIsDoneIndicator;

            GetInstance().MoveCameraWithLeftClick = l_loadDataFile.MoveCameraWithLeftClick;

            GetInstance().ShowBorders = l_loadDataFile.ShowBorders;

            GetInstance().OneMoreTilePlanes = l_loadDataFile.OneMoreTilePlanes;
            GetInstance().BlinkInactiveUnits = l_loadDataFile.BlinkInactiveUnits;
            GetInstance().Overrun = l_loadDataFile.Overrun;

            GetInstance().Policies = l_loadDataFile.Policies;
            GetInstance().Manpower = l_loadDataFile.Manpower;
            GetInstance().ZoneOfControl = l_loadDataFile.ZoneOfControl;
            GetInstance().ColorBlindMode = l_loadDataFile.ColorBlindMode;

            GetInstance().HideBattlePreview = l_loadDataFile.HideBattlePreview;
            GetInstance().UnitsAlwaysBlink = l_loadDataFile.UnitsAlwaysBlink;

            GetInstance().InvertedMouseSroll = l_loadDataFile.InvertedMouseSroll;
            GetInstance().ShowUnitsNumbersOnCounters = l_loadDataFile.ShowUnitsNumbersOnCounters;

            GetInstance().DisableVanillaSoundtracks = l_loadDataFile.DisableVanillaSoundtracks;

            GetInstance().CameraBackgroundColor = l_loadDataFile.CameraBackgroundColor;

            GetInstance().HideVisualCueCoreUnits = l_loadDataFile.HideVisualCueCoreUnits;
            GetInstance().InstantSeasonChange = l_loadDataFile.InstantSeasonChange;
            GetInstance().Upkeep = l_loadDataFile.Upkeep;

            GetInstance().ChatChannel = l_loadDataFile.ChatChannel;

            GetInstance().DefaultServerRegion = l_loadDataFile.DefaultServerRegion;

            GetInstance().AutosavesAmount = l_loadDataFile.AutosavesAmount;
            GetInstance().AutosavesCurrent = l_loadDataFile.AutosavesCurrent;
            GetInstance().AutosavesFrequency = l_loadDataFile.AutosavesFrequency;
            GetInstance().DisplayUnitsLevelOnCounter = l_loadDataFile.DisplayUnitsLevelOnCounter;
            GetInstance().DamageReductionRepeatedAttacks = l_loadDataFile.DamageReductionRepeatedAttacks;
            GetInstance().ShowUnitMovePath = l_loadDataFile.ShowUnitMovePath;

            GetInstance().FiniteManpower = l_loadDataFile.FiniteManpower;
            GetInstance().PrototypesDisabled = l_loadDataFile.PrototypesDisabled;
            GetInstance().NoAAsupportDuringAirFight = l_loadDataFile.NoAAsupportDuringAirFight;

            GetInstance().UseNATObyDefault = l_loadDataFile.UseNATObyDefault;

            GetInstance().MoveCameraUp = l_loadDataFile.MoveCameraUp;
            GetInstance().MoveCameraDown = l_loadDataFile.MoveCameraDown;
            GetInstance().MoveCameraLeft = l_loadDataFile.MoveCameraLeft;
            GetInstance().MoveCameraRight = l_loadDataFile.MoveCameraRight;
            GetInstance().ZoomInCamera = l_loadDataFile.ZoomInCamera;
            GetInstance().ZoomOutCamera = l_loadDataFile.ZoomOutCamera;

            GetInstance().MoveOverlayUp = l_loadDataFile.MoveOverlayUp;
            GetInstance().MoveOverlayDown = l_loadDataFile.MoveOverlayDown;
            GetInstance().MoveOverlayLeft = l_loadDataFile.MoveOverlayLeft;
            GetInstance().MoveOverlayRight = l_loadDataFile.MoveOverlayRight;
            GetInstance().ScaleOverlayUp = l_loadDataFile.ScaleOverlayUp;
            GetInstance().ScaleOverlayDown = l_loadDataFile.ScaleOverlayDown;
            GetInstance().IncreaseOverlayOpacity = l_loadDataFile.IncreaseOverlayOpacity;
            GetInstance().DecreaseOverlayOpacity = l_loadDataFile.DecreaseOverlayOpacity;

            GetInstance().NextUnit = l_loadDataFile.NextUnit;
            GetInstance().PreviousUnit = l_loadDataFile.PreviousUnit;
            GetInstance().NextUnitAir = l_loadDataFile.NextUnitAir;
            GetInstance().NextUnitNaval = l_loadDataFile.NextUnitNaval;
            GetInstance().NextUnitGround = l_loadDataFile.NextUnitGround;
            GetInstance().FocusOnSelectedUnit = l_loadDataFile.FocusOnSelectedUnit;
            GetInstance().SwitchNATOGraphics = l_loadDataFile.SwitchNATOGraphics;
            GetInstance().Quicksave = l_loadDataFile.Quicksave;
            GetInstance().ManageMinimap = l_loadDataFile.ManageMinimap;
            GetInstance().ShowHideGroundAirUnit = l_loadDataFile.ShowHideGroundAirUnit;
            GetInstance().MoveCameraToMousePosWhenZooming = l_loadDataFile.MoveCameraToMousePosWhenZooming;
            GetInstance().EyedropperTile = l_loadDataFile.EyedropperTile;

            GetInstance().HideAllUnits = l_loadDataFile.HideAllUnits;
            GetInstance().PutUnitToSleep = l_loadDataFile.PutUnitToSleep;
            GetInstance().Disband = l_loadDataFile.Disband;

            GetInstance().UnselectUnit = l_loadDataFile.UnselectUnit;
            GetInstance().SkipUnit = l_loadDataFile.SkipUnit;

            GetInstance().Waypoints = l_loadDataFile.Waypoints;
            GetInstance().Disengage = l_loadDataFile.Disengage;

            GetInstance().JumpLeftSideMap = l_loadDataFile.JumpLeftSideMap;
            GetInstance().JumpRightSideMap = l_loadDataFile.JumpRightSideMap;
            GetInstance().JumpDownSideMap = l_loadDataFile.JumpDownSideMap;
            GetInstance().JumpUpSideMap = l_loadDataFile.JumpUpSideMap;
            GetInstance().TogglePoliticalMap = l_loadDataFile.TogglePoliticalMap;

            GetInstance().MoveUnit = l_loadDataFile.MoveUnit;
            GetInstance().AttackUnit = l_loadDataFile.AttackUnit;
            GetInstance().ShowUnitHistory = l_loadDataFile.ShowUnitHistory;

            GetInstance().ShowBuilding = l_loadDataFile.ShowBuilding;
            GetInstance().ShowHideUI = l_loadDataFile.ShowHideUI;
            GetInstance().EndTurn = l_loadDataFile.EndTurn;

            GetInstance().SelectPen = l_loadDataFile.SelectPen;
            GetInstance().SelectEraser = l_loadDataFile.SelectEraser;

            GetInstance().ChangeParatroopersState = l_loadDataFile.ChangeParatroopersState;
            GetInstance().ChangeSubmarineState = l_loadDataFile.ChangeSubmarineState;
            GetInstance().SetDefensive = l_loadDataFile.SetDefensive;
            GetInstance().SetUnitAsGoal = l_loadDataFile.SetUnitAsGoal;

            // The list object from the file is shared directly, not copied. The null check in the
            // backwards-compatibility block fills it if the file had none.
            GetInstance().ListOfMods = l_loadDataFile.ListOfMods;

            GetInstance().ResupplyManpower = l_loadDataFile.ResupplyManpower;
            GetInstance().ResupplyAmmo = l_loadDataFile.ResupplyAmmo;
            GetInstance().ResupplyFuel = l_loadDataFile.ResupplyFuel;
            GetInstance().ResupplyAmmoAndFuel = l_loadDataFile.ResupplyAmmoAndFuel;

            GetInstance().Quick2RespondOption = l_loadDataFile.Quick2RespondOption;
            GetInstance().UnitSuffix = l_loadDataFile.UnitSuffix;
            GetInstance().TechTree = l_loadDataFile.TechTree;
            GetInstance().FastAI = l_loadDataFile.FastAI;

            GetInstance().Friends = l_loadDataFile.Friends;
            GetInstance().PublicChatOFF = l_loadDataFile.PublicChatOFF;

            GetInstance().CompletedScenarioz = l_loadDataFile.CompletedScenarioz;

            GetInstance().Undo = l_loadDataFile.Undo;

            GetInstance().ToggleAISpeed = l_loadDataFile.ToggleAISpeed;
            GetInstance().ToggleStore = l_loadDataFile.ToggleStore;
            GetInstance().ToggleReserve = l_loadDataFile.ToggleReserve;
            GetInstance().Objectives = l_loadDataFile.Objectives;
            GetInstance().ToggleOverlay = l_loadDataFile.ToggleOverlay;
            GetInstance().ToggleOrderOfBattle = l_loadDataFile.ToggleOrderOfBattle;
            GetInstance().PauseGame = l_loadDataFile.PauseGame;

            // Restores the saved language, but the camera keys are not re-derived from it. The
            // FR/other split applies only in ResetValuesToDefault.
            GetInstance().Language = l_loadDataFile.Language;

            GetInstance().ChatMentions = l_loadDataFile.ChatMentions;
            GetInstance().LastChatMentionTime = l_loadDataFile.LastChatMentionTime;

            GetInstance().CensoredGermany = l_loadDataFile.CensoredGermany;

            // A file that stored no Resolution falls back to the current window size from Unity's
            // Screen.
            if (l_loadDataFile.Resolution == null)
            {
                GetInstance().Resolution = new int[2, 2];
                GetInstance().Resolution[0, 0] = UnityEngine.Screen.width;
                GetInstance().Resolution[1, 0] = UnityEngine.Screen.height;
            }
            else
            {
                // Always builds a new 2×2 array, so only the width cell [0,0] and height cell
                // [1,0] carry over from the file.
                GetInstance().Resolution = new int[2, 2];
                GetInstance().Resolution[0, 0] = l_loadDataFile.Resolution[0, 0];
                GetInstance().Resolution[1, 0] = l_loadDataFile.Resolution[1, 0];
            }

            // 0 is the int default for a file that never stored a difficulty. It becomes 1, which
            // GetLocalizedDifficulty shows as easy.
            if(GetInstance().DifficultyLevel == 0)
                GetInstance().DifficultyLevel = 1;

            // Replaces a zero size with 0.425f; a fresh reset uses 0.37f instead.
            if(GetInstance().UnitSize == 0)
                GetInstance().UnitSize = 0.425f;

            // Keeps later code from calling methods on a null Friends list when the file stored
            // none.
            if (GetInstance().Friends == null)
            {
                GetInstance().Friends = new List<string>();
            }

            if(GetInstance().CompletedScenarioz == null)
                GetInstance().CompletedScenarioz = new Dictionary<string,string>();

            // Clamps out-of-range winter damage: a stored 7 becomes 1, while 5 and below,
            // including negatives, stay as they are.
            if (GetInstance().WinterDamageValue > 5)
            {
                GetInstance().WinterDamageValue = 1;
            }

            // A null or empty channel falls back to "English".
            if (string.IsNullOrEmpty(GetInstance().ChatChannel))
            {
                GetInstance().ChatChannel = "English";
            }

            // A null or empty region falls back to "EU".
            if (string.IsNullOrEmpty(GetInstance().DefaultServerRegion))
            {
                GetInstance().DefaultServerRegion = "EU";
            }

            // Closed only after every value has been copied. Deserialize has already finished
            // reading by this point.
            fileStream.Close();
        }
        else
        {
            // No file yet: the instance is filled with defaults and written to a new file in the
            // same format Save uses. Execution then continues into the shared steps below.
            ResetValuesToDefault();

            FileStream outputFleStream = File.Open(filePath, FileMode.Create);

            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(outputFleStream, GetInstance());
            outputFleStream.Close();
        }

        #region Backwards compability
        // From here down runs for both branches, loaded and freshly reset. It patches values that
        // older files or the reset left empty, then applies settings to Unity.
        if (GetInstance().MaxFramerate < 30)
        {
            GetInstance().MaxFramerate = 30;
        }

        // KeyCode.None is the enum default that an older file leaves for a binding it never
        // stored. Each such binding gets its standard key here.
        if (GetInstance().PauseGame == KeyCode.None)
            GetInstance().PauseGame = KeyCode.P;

        if (GetInstance().Objectives == KeyCode.None)
            GetInstance().Objectives = KeyCode.O;

        if (GetInstance().Disengage == KeyCode.None)
            GetInstance().Disengage = KeyCode.LeftAlt;
        
        if (GetInstance().MoveUnit == KeyCode.None)
            GetInstance().MoveUnit = KeyCode.Mouse0;

        if (GetInstance().AttackUnit == KeyCode.None)
            GetInstance().AttackUnit = KeyCode.Mouse0;

        if (GetInstance().ShowUnitHistory == KeyCode.None)
            GetInstance().ShowUnitHistory = KeyCode.Mouse1;
 
        if (GetInstance().UnselectUnit == KeyCode.None)
            GetInstance().UnselectUnit = KeyCode.Mouse1;

        if (GetInstance().Waypoints == KeyCode.None)
            GetInstance().Waypoints = KeyCode.LeftControl;
        
        if (GetInstance().Undo == KeyCode.None)
            GetInstance().Undo = KeyCode.U;

        // ResetValuesToDefault never assigns ListOfMods, so on a first run this is where the empty
        // list comes from.
        if ( GetInstance().ListOfMods == null )
        {
            GetInstance().ListOfMods = new List<string>();
        }

        if (GetInstance().Friends == null)
        {
            GetInstance().Friends = new List<string>();
        }

        // CompletedScenarioz is also never set by a reset, so a first run relies on this line for
        // its empty dictionary.
        if(GetInstance().CompletedScenarioz == null)
            GetInstance().CompletedScenarioz = new Dictionary<string,string>();

        #endregion
        // Applies the stored width and height with a mode that matches Fullscreen: exclusive full
        // screen or windowed.
        if (GetInstance().Fullscreen)
        {
            Screen.SetResolution(GetInstance().Resolution[0, 0], GetInstance().Resolution[1, 0], FullScreenMode.ExclusiveFullScreen);
        }
        else
        {
            Screen.SetResolution(GetInstance().Resolution[0, 0], GetInstance().Resolution[1, 0], FullScreenMode.Windowed);

        }

        // Runs after the call above and overrides it. If either stored dimension is 10 or less,
        // for example a 0×0 resolution, the window is forced to 1920×1080 windowed.
        if (GetInstance().Resolution[0, 0] <= 10 || GetInstance().Resolution[1, 0] <= 10)
        {

            // Fullscreen is not changed here, so the mode assignment below can still switch this
            // 1920×1080 window to exclusive full screen.
            Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
        }

        //Apply
        if (GetInstance().Fullscreen) {
            // Sets the mode again from Fullscreen after the resolution calls, which also covers
            // the fallback resolution above.
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
        } else {
            Screen.fullScreenMode = FullScreenMode.Windowed;
        }

        // A file with no mention set gets an empty one. Its three-day timer starts at this load.
        if (GetInstance().ChatMentions == null)
        {
            GetInstance().ChatMentions = new HashSet<string>();
            GetInstance().LastChatMentionTime = DateTime.Now;
        }

        //For old players
        if(GetInstance().ZoomFactor == 0)
            GetInstance().ZoomFactor = 1f;

        // Unity accepts 0, 2, 4 or 8 samples for QualitySettings.antiAliasing. A reset stores 2.
        QualitySettings.antiAliasing = GetInstance().AntiAliasing;



        // SoundManager.instance must already exist when Load runs, or these two lines throw.
        SoundManager.instance.UI_Source.volume = GetInstance().UIVolume;
        SoundManager.instance.music_Source.volume = GetInstance().MusicVolume;

        // Refreshed last, after Language has been loaded or set by the reset.
        LocalizationManager.RefreshActiveLocale();
    }

    /// <summary>
    /// Overwrites most settings with fixed defaults but does not save them; Load writes the file
    /// itself afterward. It never assigns Username, Password, ListOfMods or CompletedScenarioz,
    /// which keep their current values, null on a new instance.
    /// </summary>
    public static void ResetValuesToDefault() 
    {
        GetInstance().UnitVolume = 0.5f;
        GetInstance().WeatherVolume = 0.5f;
        GetInstance().MusicVolume = 0.5f;
        GetInstance().UIVolume = 0.5f;
        GetInstance().UnitSize = 0.37f;
        GetInstance().DifficultyLevel = 2;
        GetInstance().ZoomFactor = 2f;
        GetInstance().VsyncValue = 0;
        GetInstance().AntiAliasing = 2;
        GetInstance().RandomDamageModifier = 0;
        GetInstance().FollowAIMoves = true;
        GetInstance().MoveCameraWithMouseOnEdge = true;
        GetInstance().ShowTooltips = true;
        GetInstance().ShowInfoTile = true;
        GetInstance().FastAllies = false;

        GetInstance().IsAISlowMode = true;
        GetInstance().WinterDamageValue = 1;
        GetInstance().ComplexSupplies = true;
        GetInstance().IsMorale = false;
        GetInstance().IsQuickMovement = false;
        GetInstance().IsFogOfWar = true;
        GetInstance().IsInfiniteAmmoAndFuel = false;
        GetInstance().ShowClouds = true;
        GetInstance().Fullscreen = false;
        GetInstance().InvertedMouseSroll = false;
        GetInstance().IsWeather = true;
        GetInstance().ISHistoricalFocus = true;
        GetInstance().IsWeatherParticles = true;
        GetInstance().UnitsAlwaysBlink = false;
        GetInstance().MoveCameraToMousePosWhenZooming = false;
        GetInstance().MoreContrastSelectedUnit = false;
        GetInstance().AutomaticallyHidePopups = true;
        GetInstance().Quick2RespondOption = false;
        GetInstance().UnitSuffix = true;
        GetInstance().TechTree = true;
        GetInstance().RealisticPlanes = false;
        GetInstance().Partisans = true;
        // Uses the monitor refresh rate as the frame cap, the same rule Load applies to stored
        // files.
        GetInstance().MaxFramerate = UnityEngine.Screen.currentResolution.refreshRate;
        GetInstance().HideUnitsStats = false;
        GetInstance().ProductionTakesTime = true;
        GetInstance().UnitIsDoneIndicator = true;
        GetInstance().MoveCameraWithLeftClick = false;
        GetInstance().ShowBorders = true;
        GetInstance().FastAI = false;
        GetInstance().OneMoreTilePlanes = false;
        GetInstance().BlinkInactiveUnits = true;
        GetInstance().Overrun = true;
        GetInstance().Policies = true;
        GetInstance().Manpower = true;
        GetInstance().FiniteManpower = true;
        GetInstance().ColorBlindMode = false;
        GetInstance().PublicChatOFF = false;
        GetInstance().HideBattlePreview = false;
        GetInstance().ShowUnitsNumbersOnCounters = false;
        GetInstance().DisableVanillaSoundtracks = false;
        GetInstance().HideVisualCueCoreUnits = false;
        GetInstance().InstantSeasonChange = false;
        GetInstance().ZoneOfControl = true;
        GetInstance().Upkeep = true;
        GetInstance().ChatChannel = "English";
        GetInstance().DefaultServerRegion = "EU";

        GetInstance().Friends = new List<string>();

        GetInstance().AutosavesAmount = 5;
        GetInstance().AutosavesCurrent = 0;
        GetInstance().AutosavesFrequency = 1;
        GetInstance().DisplayUnitsLevelOnCounter = true;
        GetInstance().DamageReductionRepeatedAttacks = false;
        GetInstance().ShowUnitMovePath = true;
        GetInstance().NoAAsupportDuringAirFight = false;
        GetInstance().UseNATObyDefault = false;
        GetInstance().ChatMentions = new HashSet<string>();
        GetInstance().LastChatMentionTime = DateTime.Now;

        // Stores the current Unity window size as the default resolution, in the [0,0] width and
        // [1,0] height cells.
        GetInstance().Resolution = new int[2, 2];

        GetInstance().Resolution[0, 0] = UnityEngine.Screen.width;
        GetInstance().Resolution[1, 0] = UnityEngine.Screen.height;

        GetInstance().ZoomInCamera = KeyCode.KeypadPlus;
        GetInstance().ZoomOutCamera = KeyCode.KeypadMinus;

        GetInstance().MoveOverlayUp = KeyCode.UpArrow;
        GetInstance().MoveOverlayDown = KeyCode.DownArrow;
        GetInstance().MoveOverlayLeft = KeyCode.LeftArrow;
        GetInstance().MoveOverlayRight = KeyCode.RightArrow;
        GetInstance().ScaleOverlayUp = KeyCode.PageUp;
        GetInstance().ScaleOverlayDown = KeyCode.PageDown;
        GetInstance().IncreaseOverlayOpacity = KeyCode.E;
        GetInstance().DecreaseOverlayOpacity = KeyCode.Q;

        GetInstance().NextUnit = KeyCode.RightBracket;
        GetInstance().PreviousUnit = KeyCode.LeftBracket;
        GetInstance().NextUnitGround = KeyCode.Alpha1;
        GetInstance().NextUnitAir = KeyCode.Alpha2;
        GetInstance().NextUnitNaval = KeyCode.Alpha3;
        GetInstance().FocusOnSelectedUnit = KeyCode.F;
        GetInstance().SwitchNATOGraphics = KeyCode.N;
        GetInstance().Quicksave = KeyCode.F5;
        GetInstance().ManageMinimap = KeyCode.M;
        GetInstance().ShowHideGroundAirUnit = KeyCode.Tab;
        GetInstance().ShowBuilding = KeyCode.Slash;

        GetInstance().ChangeParatroopersState = KeyCode.P;
        GetInstance().ChangeSubmarineState = KeyCode.S;
        GetInstance().SetDefensive = KeyCode.D;
        GetInstance().SetUnitAsGoal = KeyCode.G;

        GetInstance().MoveUnit = KeyCode.Mouse0;
        GetInstance().AttackUnit = KeyCode.Mouse0;
        GetInstance().ShowUnitHistory = KeyCode.Mouse1;

        GetInstance().EyedropperTile = KeyCode.I;
        GetInstance().HideAllUnits = KeyCode.H;

        GetInstance().PutUnitToSleep = KeyCode.Z;

        GetInstance().ResupplyManpower = KeyCode.Keypad0;
        GetInstance().ResupplyAmmo = KeyCode.Keypad1;
        GetInstance().ResupplyFuel = KeyCode.Keypad2;
        GetInstance().ResupplyAmmoAndFuel = KeyCode.Keypad3;

        GetInstance().Disband = KeyCode.Delete;
        GetInstance().UnselectUnit = KeyCode.Mouse1;
        GetInstance().SkipUnit = KeyCode.Space;

        GetInstance().Waypoints = KeyCode.LeftControl;
        GetInstance().Disengage = KeyCode.LeftAlt;

        GetInstance().Undo = KeyCode.U;
        GetInstance().Objectives = KeyCode.O;

        GetInstance().ToggleOverlay = KeyCode.None;

        GetInstance().ToggleOrderOfBattle = KeyCode.L;

        GetInstance().PauseGame = KeyCode.P;

        GetInstance().TogglePoliticalMap = KeyCode.M;
        GetInstance().ShowHideUI = KeyCode.F10;

        GetInstance().EndTurn = KeyCode.None;


        GetInstance().ToggleReserve = KeyCode.None;
        GetInstance().ToggleStore = KeyCode.None;
        GetInstance().SelectPen = KeyCode.None;
        GetInstance().SelectEraser = KeyCode.None;
        GetInstance().CameraBackgroundColor = "#000000";
        // Must be assigned before the branch below, which picks the camera-move keys from this
        // value.
        GetInstance().Language = LocalizationManager.GetSupportedLanguageCode();

        GetInstance().CensoredGermany=false;

        // FR gets the Z/Q/S/D layout for moving the camera; every other language gets W/A/S/D.
        // Down and right are S and D in both.
        if(GetInstance().Language == GameLanguages.FR)
        {
            GetInstance().MoveCameraUp = KeyCode.Z;
            GetInstance().MoveCameraDown = KeyCode.S;
            GetInstance().MoveCameraLeft = KeyCode.Q;
            GetInstance().MoveCameraRight = KeyCode.D;
        }
        else
        {
            GetInstance().MoveCameraUp = KeyCode.W;
            GetInstance().MoveCameraDown = KeyCode.S;
            GetInstance().MoveCameraLeft = KeyCode.A;
            GetInstance().MoveCameraRight = KeyCode.D;
        }

        // Overrides the ZoomFactor of 2 set near the start of this method, so a reset ends with 5.
        GetInstance().ZoomFactor = 5f; 
    }

    /// <summary>
    /// Hands out autosave slots in a cycle. With AutosavesAmount 5 and AutosavesCurrent 5, the
    /// increment gives 6, which is over 5, so it wraps to 1. With AutosavesAmount 0 every call
    /// returns 1. The new counter is kept in memory only until Save runs.
    /// </summary>
    public int GetNextAutosaveNumber()
    {
        AutosavesCurrent++;
        if (AutosavesCurrent > AutosavesAmount)
        {
            AutosavesCurrent = 1;
        }

        return AutosavesCurrent;
    }

    /// <summary>
    /// Difficulty 1 maps to easy, 3 to hard and 4 to hardcore. Any other value, including 2, 0 or
    /// 5, gets the normal label.
    /// </summary>
    public string GetLocalizedDifficulty(int p_difficultyValue)
    {
        switch (p_difficultyValue)
        {
            case 1:
                {
                    return LocalizationManager.Translate("txt-easy");
                }
            case 3:
                {
                    return LocalizationManager.Translate("txt-hard");
                }
            case 4:
                {
                    return LocalizationManager.Translate("txt-hardcore");
                }
            default:
                {
                    return LocalizationManager.Translate("txt-normal");
                }

        }
    }

    /// <summary>
    /// TimeSpan.Days counts only whole days, so 2 days and 23 hours since LastChatMentionTime
    /// leaves the set alone, while 3 days clears it. ChatMentions must be non-null, which Load
    /// guarantees. This method neither moves LastChatMentionTime nor calls Save.
    /// </summary>
    public void CheckNeedRefreshChatMentions()
    {
        //Clear history if three days have passed
        if ((DateTime.Now - LastChatMentionTime).Days >= 3)
        {
            ChatMentions.Clear();
        }
    }

}
