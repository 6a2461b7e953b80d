using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.IO;
using Photon.Pun;
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Steamworks;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using UnityEngine.Video;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using TMPro;
using System.Text;
using UnityEngine.Events;

/// <summary>
/// All state lives in static members. The one scene instance is needed for two things: Awake fills
/// the statics that RandomNumber and the mod loader read, and static code borrows the instance to
/// start coroutines (CR_LoadContent, CR_HighlightTile). Calling those helpers before the component
/// has woken up in a scene fails on a null field.
/// </summary>
public class StaticClass : MonoBehaviour
{
    /// <summary>
    /// Chooses which area index FloodFill writes on a tile (landAreaIndex, seaAreaIndex or
    /// riverAreaIndex) and which neighbour types the fill may spread into.
    /// </summary>
    private enum FloodFillType { LAND, SEA, RIVER }

    /// <summary>
    /// Flat prices for unit upgrades and extras. They are public mutable statics, so a change made
    /// anywhere at runtime is seen by every reader for the rest of the session.
    /// </summary>
    public static int politicalUnitCost = 200;
    public static int veteranUnitCost = 100;
    public static int mechanizeCost = 150;
    public static int horseCost = 50;
    public static int truckCost = 100;
    public static int mountaineerCost = 50;
    public static int droptankCost = 50;
    public static int winterCost = 50;
    public static int rocketsCost = 50;
    public static int bombCost = 60;
    public static int torpedoCost = 60;
    public static int AtomBombCost = 5000;   //Not used here


    /// <summary>
    /// Shared by StartStopWatch and ShowStopWatch. It starts null, so StartStopWatch must run
    /// before ShowStopWatch. Each StartStopWatch call replaces the timer, which means only one
    /// measurement can be running at a time.
    /// </summary>
    private static Stopwatch Stopwatch;
    /// <summary>
    /// Set in Awake. LoadAllMods and HighlightTile start their coroutines on it, and LoadAllMods
    /// also stops every coroutine running on it.
    /// </summary>
    private static StaticClass instance;

    /// <summary>
    /// Progress counters for the mod loader. CR_LoadContent sets the total by counting files whose
    /// extension is in authorizedExtensionsForModding, and it increments the loaded count once for
    /// each file a folder handler accepts. Both are floats, so their ratio is already a fraction
    /// between 0 and 1.
    /// </summary>
    public static float numberOfFilesToLoad;
    public static float numberOfFilesLoaded;
    /// <summary>
    /// Name of the file the loader handled most recently. Each folder handler overwrites it just
    /// before it reads a file.
    /// </summary>
    public static string contentBeingLoaded;

    /// <summary>
    /// isContentBeingLoaded is raised at the start of CR_LoadContent when there is anything to load
    /// and cleared at the end. hasLoadedAllMods is only ever set to true here; nothing in this
    /// class clears it.
    /// </summary>
    public static bool isContentBeingLoaded;
    public static bool hasLoadedAllMods;

    /// <summary>
    /// Maps a Workshop item ID, written as a decimal string, to its install folder. LoadAllMods
    /// creates a new dictionary before GetListOfSubscribedItemsPaths fills it, so the field is null
    /// until LoadAllMods has run once.
    /// </summary>
    public static Dictionary<string, string> workshopMods;

    public static List<int> allModsIDs;

    /// <summary>
    /// Names of the top-level folders inside a mod. CR_LoadContent compares them with exact,
    /// case-sensitive string matches in its switch. A folder with any other name, including the
    /// same name in different case, is skipped.
    /// </summary>
    public const string MAPS = "Maps";
    public const string SOUNDS = "Sounds";
    public const string MUSICS = "Musics";
    public const string VIDEOS = "Videos";
    public const string CUSTOM_HEROES = "Custom heroes";
    public const string CUSTOM_UNITS = "Custom units";
    public const string CUSTOM_COUNTRIES = "Custom countries";
    public const string CUSTOM_TILES = "Custom tiles";
    public const string WALLPAPERS = "Wallpapers";
    public const string GRAPHICS = "Graphics";
    /// <summary>
    /// ATTACK and MOVEMENT are the names of subfolders inside the Sounds folder. TILES, UNITS and
    /// HEROES are the names of subfolders inside Graphics. They are matched with the same exact
    /// comparison as the top-level names.
    /// </summary>
    public const string ATTACK = "Attack";
    public const string TILES = "Tiles";
    public const string UNITS = "Units";
    public const string HEROES = "Heroes";
    public const string MOVEMENT = "Movement";
    public const string MODIFIED_BASE_UNITS = "Modified base units";
    public const string MODIFIED_BASE_TILES = "Modified base tiles";

    /// <summary>
    /// Cryptographic byte source used by RandomNumber. It is created in Awake, so any dice roll
    /// needs the component to have woken up first.
    /// </summary>
    private static RNGCryptoServiceProvider rngCsp;
    /// <summary>
    /// Extensions counted into numberOfFilesToLoad. The test is List.Contains on Path.GetExtension,
    /// so it is case-sensitive, while most folder handlers lower-case the extension before
    /// comparing.
    /// </summary>
    private static List<string> authorizedExtensionsForModding;

    /// <summary>
    /// The confirmation window shown through ShowConfirmationWindow. Each new call destroys the
    /// previous window first, so this path keeps at most one window open. The button handlers read
    /// this field at click time.
    /// </summary>
    public static GameObject activeConfirmationWindow;

    /// <summary>
    /// Fills the statics the rest of the class depends on. If a second StaticClass wakes up, it
    /// replaces instance and creates a new random source and extension list.
    /// </summary>
    private void Awake()
    {
        instance = this;

        //Create a random number generator. Can't use System.Random since it's predictable and I don't want to introduce unlucky random numbers
        rngCsp = new RNGCryptoServiceProvider();

        // Only these eight extensions count toward the progress total. The per-folder handlers in
        // CR_LoadContent apply their own, narrower extension checks when they actually load a
        // file.
        authorizedExtensionsForModding = new List<string>();
        authorizedExtensionsForModding.Add(".jpg");
        authorizedExtensionsForModding.Add(".png");
        authorizedExtensionsForModding.Add(".jpeg");
        authorizedExtensionsForModding.Add(".wav");
        authorizedExtensionsForModding.Add(".ogg");
        authorizedExtensionsForModding.Add(".sav");
        authorizedExtensionsForModding.Add(".txt");
        authorizedExtensionsForModding.Add(".mp4");
    }

    /// <summary>
    /// Turns p_unitToUpdate into a freshly bought unit of the same Name and Country. Stats and
    /// flags come from the matching entry in p_units, current HP, ammo, MP and autonomy are set to
    /// the maximum, experience is cleared, and a new random ID is drawn. The loop keeps going after
    /// a match, so if several entries share the name and country, the last one wins. If nothing
    /// matches, the unit is left exactly as it was.
    /// </summary>
    public static void GenerateNewUnit(Unit p_unitToUpdate, List<Unit> p_units)
    {
        foreach (Unit unit in p_units)
        {
            // Matching needs both the exact name and the exact country, because the same unit name
            // can exist for several countries with different stats.
            if (unit.Name == p_unitToUpdate.Name)
            {
                if (unit.Country == p_unitToUpdate.Country)
                {
                    // A new unit always starts at full morale, whatever it had before.
                    p_unitToUpdate.Morale = 100;

                    // OriginalType is set together with Type from the entry, so a Type changed
                    // later by embarking or dropping can be traced back to the database value.
                    p_unitToUpdate.Type = unit.Type;
                    p_unitToUpdate.OriginalType = unit.Type;
                    p_unitToUpdate.FilterType = unit.FilterType;
                    p_unitToUpdate.AttackSound = unit.AttackSound;
                    p_unitToUpdate.MovementSound = unit.MovementSound;
                    p_unitToUpdate.AllowedRotation = unit.AllowedRotation;
                    p_unitToUpdate.ProductionYear = unit.ProductionYear;
                    p_unitToUpdate.ProductionMonth = unit.ProductionMonth;

                    // Purchase limits and progressive pricing are copied before the price is
                    // calculated further down.
                    p_unitToUpdate.MaxPurchaseTime = unit.MaxPurchaseTime;
                    p_unitToUpdate.ProgressiveCost = unit.ProgressiveCost;

                    p_unitToUpdate.SoftDamage = unit.SoftDamage;
                    p_unitToUpdate.HardDamage = unit.HardDamage;
                    p_unitToUpdate.AirDamage = unit.AirDamage;

                    // The Base fields keep the entry's unmodified values, so modifiers such as
                    // equipment or a hero can be applied again later from a clean starting point.
                    p_unitToUpdate.BaseMaxHP = unit.MaxHP;
                    p_unitToUpdate.BaseSoftDamage = unit.SoftDamage;
                    p_unitToUpdate.BaseHardDamage = unit.HardDamage;
                    p_unitToUpdate.BaseAirDamage = unit.AirDamage;
                    p_unitToUpdate.BaseMaxAutonomy = unit.MaxAutonomy;
                    p_unitToUpdate.BaseMaxMP = unit.MaxMP;
                    p_unitToUpdate.BaseVisibility = unit.Visibility;

                    // The Tamp values are taken from the entry's Base fields, not its current
                    // ones, and TampMP starts at 0. The entry's values are used exactly as stored.
                    p_unitToUpdate.TampMaxMP = unit.BaseMaxMP;
                    p_unitToUpdate.TampMP = 0;
                    p_unitToUpdate.TampMaxAutonomy = unit.BaseMaxAutonomy;
                    p_unitToUpdate.TampAutonomy = unit.BaseMaxAutonomy;

                    // Current values are set to the entry's maxima, so a bought unit starts fully
                    // healed, fully supplied and able to move at once.
                    p_unitToUpdate.Visibility = unit.Visibility;
                    p_unitToUpdate.Range = unit.Range;
                    p_unitToUpdate.Armour = unit.Armour;
                    p_unitToUpdate.MaxAutonomy = unit.MaxAutonomy;
                    p_unitToUpdate.CurrHP = unit.MaxHP;
                    p_unitToUpdate.MaxHP = unit.MaxHP;
                    p_unitToUpdate.CurrAmmo = unit.MaxAmmo;
                    p_unitToUpdate.MaxAmmo = unit.MaxAmmo;
                    p_unitToUpdate.CurrMP = unit.MaxMP;
                    p_unitToUpdate.CurrAutonomy = unit.MaxAutonomy;
                    p_unitToUpdate.MaxMP = unit.MaxMP;

                    // This test reads the unit's own IsDropable flag, because the flag is only
                    // overwritten from the entry further down. A droppable unit gets fixed values
                    // of 8 MP and 40 autonomy, and both are filled to the maximum, replacing the
                    // entry's figures set just above.
                    if (p_unitToUpdate.IsDropable)
                    {
                        p_unitToUpdate.MaxMP = 8;
                        p_unitToUpdate.MaxAutonomy = 40;
                        p_unitToUpdate.CurrAutonomy = p_unitToUpdate.MaxAutonomy;
                        p_unitToUpdate.CurrMP = p_unitToUpdate.MaxMP;
                    }

                    // Carry permissions and the equipment currently fitted come from the entry as
                    // they are; no equipment modifiers are applied to the stats in this method.
                    p_unitToUpdate.CanCarryBombs = unit.CanCarryBombs;
                    p_unitToUpdate.CanCarryDropTank = unit.CanCarryDropTank;
                    p_unitToUpdate.CanCarryRockets = unit.CanCarryRockets;
                    p_unitToUpdate.CanCarryTorpedo = unit.CanCarryTorpedo;
                    p_unitToUpdate.CanCarryABomb = unit.CanCarryABomb;

                    p_unitToUpdate.HasBombs = unit.HasBombs;
                    p_unitToUpdate.HasRockets = unit.HasRockets;
                    p_unitToUpdate.HasDropTank = unit.HasDropTank;
                    p_unitToUpdate.HasTorpedo = unit.HasTorpedo;
                    p_unitToUpdate.HasABomb = unit.HasABomb;

                    p_unitToUpdate.IsHorsed = unit.IsHorsed;
                    p_unitToUpdate.IsMotorized = unit.IsMotorized;
                    p_unitToUpdate.IsMechanized = unit.IsMechanized;
                    p_unitToUpdate.IsEliteUnit = unit.IsEliteUnit;
                    p_unitToUpdate.IsCoreUnit = unit.IsCoreUnit;

                    p_unitToUpdate.IsArmouredTrain = unit.IsArmouredTrain;
                    p_unitToUpdate.IsMountaineer = unit.IsMountaineer;
                    p_unitToUpdate.IsDropable = unit.IsDropable;
                    p_unitToUpdate.IsSubmarine = unit.IsSubmarine;
                    p_unitToUpdate.IsCarrier = unit.IsCarrier;
                    p_unitToUpdate.IsCatapultPlane = unit.IsCatapultPlane;
                    p_unitToUpdate.IsDestroyer = unit.IsDestroyer;
                    p_unitToUpdate.CanCatapultPlanes = unit.CanCatapultPlanes;
                    p_unitToUpdate.IsRecon = unit.IsRecon;
                    p_unitToUpdate.IsCommander = unit.IsCommander;
                    p_unitToUpdate.IsSupplyShip = unit.IsSupplyShip;
                    p_unitToUpdate.CanBeRefueledOnCarrier = unit.CanBeRefueledOnCarrier;
                    p_unitToUpdate.IsParatrooper = unit.IsParatrooper;
                    p_unitToUpdate.HasFlamethrower = unit.HasFlamethrower;
                    p_unitToUpdate.IsPrototype = unit.IsPrototype;
                    p_unitToUpdate.IsMine = unit.IsMine;
                    p_unitToUpdate.IsRADAR = unit.IsRADAR;
                    p_unitToUpdate.HasSonar = unit.HasSonar;
                    p_unitToUpdate.IsSupplyDepot = unit.IsSupplyDepot;
                    p_unitToUpdate.IsPartisans = unit.IsPartisans;
                    p_unitToUpdate.IsMissile = unit.IsMissile;
                    p_unitToUpdate.IsLaunchSite = unit.IsLaunchSite;
                    p_unitToUpdate.IsMineFlail = unit.IsMineFlail;
                    p_unitToUpdate.IsCavalry = unit.IsCavalry;
                    p_unitToUpdate.IsPatrolBoat = unit.IsPatrolBoat;
                    p_unitToUpdate.IsConvoy = unit.IsConvoy;
                    p_unitToUpdate.BuiltByEngineers = unit.BuiltByEngineers;
                    p_unitToUpdate.CoastalBattery = unit.CoastalBattery;
                    p_unitToUpdate.IsPontoonBridge = unit.IsPontoonBridge;
                    p_unitToUpdate.IsEngineers = unit.IsEngineers;
                    p_unitToUpdate.IsArmourObstacle = unit.IsArmourObstacle;
                    p_unitToUpdate.IsAmphibious = unit.IsAmphibious;

                    p_unitToUpdate.NoLendLease = unit.NoLendLease;
                    p_unitToUpdate.NoCapture = unit.NoCapture;
                    p_unitToUpdate.PermanentDeath = unit.PermanentDeath;
                    p_unitToUpdate.TileBuilding = unit.TileBuilding;
                    p_unitToUpdate.AIPurchaseChanceOverride = unit.AIPurchaseChanceOverride;
                    p_unitToUpdate.ImmuneToWinterDamage = unit.ImmuneToWinterDamage;
                    p_unitToUpdate.CanAttackShips = unit.CanAttackShips;
                    p_unitToUpdate.CommanderTargets = unit.CommanderTargets;

                    // Experience and movement counters start from zero. ActionPoints starts at 2
                    // and the unit is placed in the reserve.
                    p_unitToUpdate.Lvl = 1;
                    p_unitToUpdate.XP = 0;
                    p_unitToUpdate.ActionPoints = 2;
                    p_unitToUpdate.NumberOfTilesMovedDuringCurrentTurn = 0;
                    p_unitToUpdate.NumberOfTimesTheUnitMoved = 0;
                    p_unitToUpdate.IsReserve = true;
                    // Random.Range with integer bounds leaves out the upper bound, so the ID falls
                    // between 0 and 999999998. Nothing checks the new ID against IDs already in
                    // use.
                    p_unitToUpdate.ID = UnityEngine.Random.Range(0, 999999999);
                    // A custom name is cleared, so the new unit shows its type name.
                    p_unitToUpdate.CustomName = null;

                    // Each custom override is copied just before the matching Calculate call, so
                    // the price and the upkeep are worked out with the entry's overrides already
                    // in place.
                    p_unitToUpdate.CustomCost = unit.CustomCost;
                    p_unitToUpdate.CustomManpowerCost = unit.CustomManpowerCost;
                    p_unitToUpdate.CustomTurnProduction = unit.CustomTurnProduction;
                    p_unitToUpdate.CalculateAndSetUnitPrice();

                    p_unitToUpdate.CustomUpkeepValue = unit.CustomUpkeepValue;
                    p_unitToUpdate.CalculateAndSetUpkeepValue();
                }
            }
        }
    }

    /// <summary>
    /// Refreshes a unit that already exists, either placed on a map or restored from a save, from
    /// its database entry while keeping its progress. It builds a scratch unit, unitRef, from the
    /// entry and copies the fixed traits onto the target. It then works out the movement Type,
    /// replays level-ups on unitRef to get the maximum HP for the unit's level, and applies
    /// equipment and transport modifiers on unitRef. Finally it writes maxima, damage and armour
    /// back and clamps current values. It returns after the first matching entry; with no match
    /// nothing changes.
    /// </summary>
    public static void UpdateUnitStatsOnTurnOne(Unit p_unitToUpdate, List<Unit> p_unitsDatabase)
    {
        foreach (Unit unit in p_unitsDatabase)
        {
            if (unit.Name == p_unitToUpdate.Name)
            {
                if (unit.Country == p_unitToUpdate.Country)
                {
                    // unitRef never joins the game. It is a scratch copy that gets modified and
                    // then read back, so the target's current HP, MP and similar values are never
                    // used as the starting point for modifiers.
                    Unit unitRef = new Unit();

                    unitRef.Name = unit.Name;
                    unitRef.Type = unit.Type;
                    unitRef.FilterType = unit.FilterType;
                    unitRef.OriginalType = unit.Type;
                    unitRef.Country = unit.Country;
                    unitRef.AttackSound = unit.AttackSound;
                    unitRef.MovementSound = unit.MovementSound;
                    unitRef.AllowedRotation = unit.AllowedRotation;

                    unitRef.MaxPurchaseTime = unit.MaxPurchaseTime;
                    unitRef.ProgressiveCost = unit.ProgressiveCost;

                    // unitRef keeps the entry's ID; only its stats are read back, never its
                    // identity.
                    unitRef.ID = unit.ID;
                    unitRef.ProductionYear = unit.ProductionYear;
                    unitRef.ProductionMonth = unit.ProductionMonth;

                    // Base values on unitRef hold the entry's plain figures, so equipment
                    // modifiers can use BaseMaxAutonomy and BaseAirDamage as unchanged reference
                    // values.
                    unitRef.BaseMaxHP = unit.MaxHP;
                    unitRef.BaseSoftDamage = unit.SoftDamage;
                    unitRef.BaseHardDamage = unit.HardDamage;
                    unitRef.BaseAirDamage = unit.AirDamage;
                    unitRef.BaseMaxAutonomy = unit.MaxAutonomy;
                    unitRef.BaseMaxMP = unit.MaxMP;
                    unitRef.BaseVisibility = unit.Visibility;

                    unitRef.Visibility = unit.Visibility;
                    unitRef.Range = unit.Range;
                    unitRef.Armour = unit.Armour;
                    unitRef.CurrAutonomy = unit.CurrAutonomy;
                    unitRef.MaxAutonomy = unit.MaxAutonomy;
                    unitRef.CurrHP = unit.MaxHP;
                    unitRef.MaxHP = unit.MaxHP;
                    unitRef.CurrAmmo = unit.MaxAmmo;
                    unitRef.MaxAmmo = unit.MaxAmmo;
                    unitRef.CurrMP = unit.MaxMP;
                    unitRef.MaxMP = unit.MaxMP;

                    unitRef.CanCarryBombs = unit.CanCarryBombs;
                    unitRef.CanCarryDropTank = unit.CanCarryDropTank;
                    unitRef.CanCarryRockets = unit.CanCarryRockets;
                    unitRef.CanCarryTorpedo = unit.CanCarryTorpedo;
                    unitRef.CanCarryABomb = unit.CanCarryABomb;

                    unitRef.HasBombs = unit.HasBombs;
                    unitRef.HasRockets = unit.HasRockets;
                    unitRef.HasDropTank = unit.HasDropTank;
                    unitRef.HasTorpedo = unit.HasTorpedo;
                    unitRef.HasABomb = unit.HasABomb;

                    unitRef.IsHorsed = unit.IsHorsed;
                    unitRef.IsMotorized = unit.IsMotorized;
                    unitRef.IsMechanized = unit.IsMechanized;
                    unitRef.IsEliteUnit = unit.IsEliteUnit;
                    unitRef.SoftDamage = unit.SoftDamage;
                    unitRef.HardDamage = unit.HardDamage;
                    unitRef.AirDamage = unit.AirDamage;
                    unitRef.IsCoreUnit = unit.IsCoreUnit;
                    unitRef.IsArmouredTrain = unit.IsArmouredTrain;
                    unitRef.IsMountaineer = unit.IsMountaineer;
                    unitRef.IsDropable = unit.IsDropable;
                    unitRef.IsSubmarine = unit.IsSubmarine;
                    unitRef.IsCarrier = unit.IsCarrier;
                    unitRef.IsCatapultPlane = unit.IsCatapultPlane;
                    unitRef.IsDestroyer = unit.IsDestroyer;
                    unitRef.CanCatapultPlanes = unit.CanCatapultPlanes;
                    unitRef.IsRecon = unit.IsRecon;
                    unitRef.IsCommander = unit.IsCommander;
                    unitRef.IsSupplyShip = unit.IsSupplyShip;
                    unitRef.IsConvoy = unit.IsConvoy;
                    unitRef.BuiltByEngineers = unit.BuiltByEngineers;
                    unitRef.TileBuilding = unit.TileBuilding;
                    unitRef.CoastalBattery = unit.CoastalBattery;
                    unitRef.IsPontoonBridge = unit.IsPontoonBridge;
                    unitRef.IsArmourObstacle = unit.IsArmourObstacle;
                    unitRef.IsEngineers = unit.IsEngineers;
                    unitRef.IsAmphibious = unit.IsAmphibious;

                    unitRef.NoLendLease = unit.NoLendLease;
                    unitRef.NoCapture = unit.NoCapture;
                    unitRef.PermanentDeath = unit.PermanentDeath;
                    unitRef.AIPurchaseChanceOverride = unit.AIPurchaseChanceOverride;
                    unitRef.ImmuneToWinterDamage = unit.ImmuneToWinterDamage;
                    unitRef.CanAttackShips = unit.CanAttackShips;
                    unitRef.CommanderTargets = unit.CommanderTargets;
                    unitRef.CanBeRefueledOnCarrier = unit.CanBeRefueledOnCarrier;

                    unitRef.Lvl = 1;
                    unitRef.XP = 0;
                    unitRef.IsReserve = true;
                    unitRef.CustomName = null;

                    unitRef.IsParatrooper = unit.IsParatrooper;
                    unitRef.HasFlamethrower = unit.HasFlamethrower;
                    unitRef.IsPrototype = unit.IsPrototype;
                    unitRef.IsMine = unit.IsMine;
                    unitRef.IsRADAR = unit.IsRADAR;
                    unitRef.HasSonar = unit.HasSonar;
                    unitRef.IsSupplyDepot = unit.IsSupplyDepot;
                    unitRef.IsPartisans = unit.IsPartisans;
                    unitRef.IsMissile = unit.IsMissile;
                    unitRef.IsLaunchSite = unit.IsLaunchSite;
                    unitRef.IsMineFlail = unit.IsMineFlail;
                    unitRef.IsCavalry = unit.IsCavalry;
                    unitRef.IsPatrolBoat = unit.IsPatrolBoat;

                    // Cost is calculated on unitRef from the entry's overrides and copied onto the
                    // target further down, instead of being recalculated on the target.
                    unitRef.CustomCost = unit.CustomCost;
                    unitRef.CustomManpowerCost = unit.CustomManpowerCost;
                    unitRef.CustomTurnProduction = unit.CustomTurnProduction;
                    unitRef.CalculateAndSetUnitPrice();

                    unitRef.CustomUpkeepValue = unit.CustomUpkeepValue;
                    unitRef.CalculateAndSetUpkeepValue();

                    // Only fixed traits are copied to the target here. Current HP, MP, ammo,
                    // level, XP, hero and position stay as they are and are adjusted in the steps
                    // below.
                    p_unitToUpdate.AttackSound = unitRef.AttackSound;
                    p_unitToUpdate.MovementSound = unitRef.MovementSound;
                    p_unitToUpdate.AllowedRotation = unitRef.AllowedRotation;

                    p_unitToUpdate.MaxPurchaseTime = unitRef.MaxPurchaseTime;
                    p_unitToUpdate.ProgressiveCost = unitRef.ProgressiveCost;

                    p_unitToUpdate.IsRADAR = unitRef.IsRADAR;
                    p_unitToUpdate.HasSonar = unitRef.HasSonar;
                    p_unitToUpdate.IsSupplyDepot = unitRef.IsSupplyDepot;
                    p_unitToUpdate.CanCarryABomb = unitRef.CanCarryABomb;
                    p_unitToUpdate.CanCarryBombs = unitRef.CanCarryBombs;
                    p_unitToUpdate.CanCarryDropTank = unitRef.CanCarryDropTank;
                    p_unitToUpdate.CanCarryRockets = unitRef.CanCarryRockets;
                    p_unitToUpdate.CanCarryTorpedo = unitRef.CanCarryTorpedo;
                    p_unitToUpdate.Range = unitRef.Range;
                    p_unitToUpdate.IsCavalry = unitRef.IsCavalry;
                    p_unitToUpdate.IsPatrolBoat = unitRef.IsPatrolBoat;
                    p_unitToUpdate.IsMineFlail = unitRef.IsMineFlail;

                    // Visibility is reset to the entry's value. If the unit has a hero, the hero's
                    // bonus is added again near the end of this method.
                    p_unitToUpdate.BaseVisibility = unitRef.Visibility;
                    p_unitToUpdate.Visibility = unitRef.Visibility;

                    p_unitToUpdate.BaseMaxHP = unitRef.MaxHP;
                    p_unitToUpdate.BaseMaxMP = unitRef.MaxMP;
                    p_unitToUpdate.BaseMaxAutonomy = unitRef.BaseMaxAutonomy;

                    p_unitToUpdate.ProductionYear = unitRef.ProductionYear;

                    p_unitToUpdate.CustomCost = unitRef.CustomCost;
                    p_unitToUpdate.CustomManpowerCost = unitRef.CustomManpowerCost;
                    p_unitToUpdate.CustomTurnProduction = unitRef.CustomTurnProduction;
                    // The target gets unitRef's calculated price directly. Upkeep, by contrast, is
                    // recalculated on the target itself just below.
                    p_unitToUpdate.Cost = unitRef.Cost;

                    p_unitToUpdate.CustomUpkeepValue = unitRef.CustomUpkeepValue;
                    p_unitToUpdate.CalculateAndSetUpkeepValue();

                    p_unitToUpdate.MaxAmmo = unitRef.MaxAmmo;
                    p_unitToUpdate.IsRecon = unitRef.IsRecon;
                    p_unitToUpdate.IsCommander = unitRef.IsCommander;
                    p_unitToUpdate.IsSupplyShip = unitRef.IsSupplyShip;

                    p_unitToUpdate.BuiltByEngineers = unitRef.BuiltByEngineers;
                    p_unitToUpdate.TileBuilding = unitRef.TileBuilding;
                    p_unitToUpdate.CoastalBattery = unitRef.CoastalBattery;
                    p_unitToUpdate.IsPontoonBridge = unitRef.IsPontoonBridge;
                    p_unitToUpdate.IsArmourObstacle = unitRef.IsArmourObstacle;
                    p_unitToUpdate.IsEngineers = unitRef.IsEngineers;
                    p_unitToUpdate.IsAmphibious = unitRef.IsAmphibious;

                    p_unitToUpdate.NoLendLease = unitRef.NoLendLease;
                    p_unitToUpdate.NoCapture = unitRef.NoCapture;
                    p_unitToUpdate.PermanentDeath = unitRef.PermanentDeath;
                    p_unitToUpdate.AIPurchaseChanceOverride = unitRef.AIPurchaseChanceOverride;
                    p_unitToUpdate.ImmuneToWinterDamage = unitRef.ImmuneToWinterDamage;
                    p_unitToUpdate.CanAttackShips = unitRef.CanAttackShips;
                    p_unitToUpdate.CommanderTargets = unitRef.CommanderTargets;

                    // FilterType has to be copied before the Type logic below, because a landed
                    // paratrooper's Type is worked out from it.
                    p_unitToUpdate.FilterType = unitRef.FilterType;

                    // Type is worked out rather than copied when the unit is on a boat or is a
                    // paratrooper. A unit on a boat becomes Boat. A paratrooper in its droppable
                    // state becomes Plane. A landed paratrooper takes a ground Type from its
                    // FilterType, and any filter not listed leaves Type as it was. Every other
                    // unit takes the entry's Type.
                    if (p_unitToUpdate.IsOnBoat)
                    {
                        p_unitToUpdate.Type = "Boat";
                    }
                    else if (p_unitToUpdate.IsParatrooper)
                    {
                        if (p_unitToUpdate.IsDropable)
                        {
                            p_unitToUpdate.Type = "Plane";
                        }
                        else
                        {
                            if (p_unitToUpdate.FilterType == "FilterInfantry")
                            {
                                p_unitToUpdate.Type = "Infantry";
                            }
                            else if (p_unitToUpdate.FilterType == "FilterArtillery" || p_unitToUpdate.FilterType == "FilterAntitank" || p_unitToUpdate.FilterType == "FilterAA")
                            {
                                // Armour is checked before the AA filter. For example,
                                // FilterAntitank with Armour 10 and not mechanized becomes Tank,
                                // the same unit with Armour 0 becomes Artillery, and armoured
                                // non-mechanized AA also becomes Tank rather than AA.
                                if (p_unitToUpdate.Armour > 0 && p_unitToUpdate.IsMechanized == false)
                                {
                                    p_unitToUpdate.Type = "Tank";
                                }
                                else if (p_unitToUpdate.FilterType == "FilterAA")
                                {
                                    p_unitToUpdate.Type = "AA";
                                }
                                else
                                {
                                    p_unitToUpdate.Type = "Artillery";
                                }
                            }
                            else if (p_unitToUpdate.FilterType == "FilterTank")
                            {
                                p_unitToUpdate.Type = "Tank";
                            }
                            else if (p_unitToUpdate.FilterType == "FilterBoat")
                            {
                                p_unitToUpdate.Type = "Boat";
                            }
                        }
                    }
                    else
                    {
                        p_unitToUpdate.Type = unitRef.Type;
                    }

                    // unitRef's Base damage is set to the entry's damage before the equipment
                    // bonuses below change the current values, so later percentage cuts use the
                    // entry's figures.
                    unitRef.BaseSoftDamage = unitRef.SoftDamage;
                    unitRef.SoftDamage = unitRef.SoftDamage;

                    unitRef.BaseHardDamage = unitRef.HardDamage;
                    unitRef.HardDamage = unitRef.HardDamage;

                    unitRef.BaseAirDamage = unitRef.AirDamage;
                    unitRef.AirDamage = unitRef.AirDamage;

                    // The target starts from the entry's unmodified damage here. Its final damage
                    // is copied from unitRef again after the equipment and mechanization bonuses
                    // are applied.
                    p_unitToUpdate.BaseSoftDamage = unitRef.SoftDamage;
                    p_unitToUpdate.SoftDamage = unitRef.SoftDamage;

                    p_unitToUpdate.BaseHardDamage = unitRef.HardDamage;
                    p_unitToUpdate.HardDamage = unitRef.HardDamage;

                    p_unitToUpdate.BaseAirDamage = unitRef.AirDamage;
                    p_unitToUpdate.AirDamage = unitRef.AirDamage;

                    // A level of 0 is treated as level 1, so that the level-replay loops and the
                    // turn-one max-HP rule below see a valid level.
                    if (p_unitToUpdate.Lvl == 0)
                    {
                        p_unitToUpdate.Lvl = 1;
                    }

                    // The entry's max HP changed. A unit at full health stays at full health at
                    // the new maximum; a damaged unit keeps its current HP, capped at the new
                    // maximum. For example, 10/10 with a new maximum of 12 becomes 12/12, while
                    // 7/10 with a new maximum of 5 becomes 5/5.
                    if (p_unitToUpdate.MaxHP != unitRef.MaxHP)
                    {
                        if (p_unitToUpdate.CurrHP == p_unitToUpdate.MaxHP)
                        {
                            p_unitToUpdate.CurrHP = unitRef.MaxHP;
                        }

                        p_unitToUpdate.MaxHP = unitRef.MaxHP;

                        if (p_unitToUpdate.CurrHP > p_unitToUpdate.MaxHP)
                        {
                            p_unitToUpdate.CurrHP = p_unitToUpdate.MaxHP;
                        }
                    }

                    // For a loaded save, current HP, MP and autonomy are kept. Only max HP is
                    // raised to fit the unit's level, and HP is filled up only if it was full
                    // before the change, as captured in hpAtMax.
                    if (MainMenu.isLoadedGame)
                    {
                        bool hpAtMax = p_unitToUpdate.CurrHP == p_unitToUpdate.MaxHP;

                        if (p_unitToUpdate.Lvl > 1) //If the unit has XP, add it to the virtual unit and get its maxHP
                        {
                            // Adds one XP at a time until unitRef's Lvl reaches the unit's Lvl, so
                            // whatever AddXP changes with each level is replayed on a fresh copy.
                            // Max HP is then read straight from unitRef.
                            while (unitRef.Lvl < p_unitToUpdate.Lvl)
                            {
                                unitRef.AddXP(1, false, false);
                            }
                            p_unitToUpdate.MaxHP = unitRef.MaxHP;

                            if (hpAtMax)
                            {
                                p_unitToUpdate.CurrHP = p_unitToUpdate.MaxHP;
                            }
                        }
                    }
                    else
                    {
                        if (p_unitToUpdate.Lvl > 1) //If the unit has XP, add it to the virtual unit and get its maxHP
                        {
                            while (unitRef.Lvl < p_unitToUpdate.Lvl)
                            {
                                unitRef.AddXP(1, false, false);
                            }

                            // Outside a loaded save, a unit above level 1 is healed to the maximum
                            // HP of its level.
                            p_unitToUpdate.MaxHP = unitRef.MaxHP;
                            p_unitToUpdate.CurrHP = p_unitToUpdate.MaxHP;
                        }
                        if (unitRef.Lvl < p_unitToUpdate.Lvl)
                        {
                            while (unitRef.Lvl < p_unitToUpdate.Lvl)
                            {
                                unitRef.AddXP(1, false, false);
                            }
                        }

                        // The unit's XP becomes whatever unitRef holds after reaching the same
                        // level, so XP beyond the level threshold is not carried over.
                        p_unitToUpdate.XP = unitRef.XP;

                        // Units at full health are set to unitRef's max HP, which already includes
                        // the level-ups replayed above.
                        if (p_unitToUpdate.CurrHP == p_unitToUpdate.MaxHP)
                        {
                            p_unitToUpdate.CurrHP = unitRef.MaxHP;
                        }

                        // A unit on a boat keeps its current MP, because its movement is governed
                        // by the boat values set further down. Every other unit starts with the
                        // entry's MP.
                        if (p_unitToUpdate.IsOnBoat == false)
                        {
                            p_unitToUpdate.CurrMP = unitRef.MaxMP;
                        }

                        // The Tamp values are reset from the target's current maxima, which at
                        // this point do not yet include the transport and equipment changes below.
                        // The branches that follow overwrite them again for most kinds of unit.
                        p_unitToUpdate.TampMP = p_unitToUpdate.MaxMP;
                        p_unitToUpdate.TampMaxMP = p_unitToUpdate.MaxMP;
                        p_unitToUpdate.TampAutonomy = p_unitToUpdate.MaxAutonomy;
                        p_unitToUpdate.TampMaxAutonomy = p_unitToUpdate.MaxAutonomy;
                        p_unitToUpdate.CurrAutonomy = unitRef.MaxAutonomy;
                    }

                    // Equipment changes for planes that are not droppable, applied to unitRef. For
                    // example, BaseMaxAutonomy 100 with a drop tank and bombs gives a MaxAutonomy
                    // of 100 + 30 - 25 = 105 and MaxMP lowered by 2. The casts to short cut off
                    // fractions, so 25 percent of 90, which is 22.5, removes 22.
                    if (p_unitToUpdate.Type == "Plane" && p_unitToUpdate.IsDropable == false)
                    {
                        if (p_unitToUpdate.HasDropTank)
                        {
                            unitRef.MaxMP--;
                            unitRef.MaxAutonomy += 30;
                        }

                        if (p_unitToUpdate.HasBombs)
                        {
                            unitRef.MaxMP--;
                            unitRef.MaxAutonomy -= (short)(unitRef.BaseMaxAutonomy * 0.25f);

                            unitRef.HardDamage += 10;
                            unitRef.SoftDamage += 10;
                            if (unitRef.FilterType == "FilterFighter")
                            {
                                // A fighter carrying bombs also loses a quarter of its base air
                                // damage. Other plane filters keep their air damage.
                                unitRef.AirDamage -= (short)(unitRef.BaseAirDamage * 0.25f);
                            }
                        }

                        // Rockets add damage but take away no movement or autonomy, unlike bombs
                        // and torpedoes.
                        if (p_unitToUpdate.HasRockets)
                        {
                            unitRef.HardDamage += 10;
                            unitRef.SoftDamage += 5;
                        }

                        if (p_unitToUpdate.HasTorpedo)
                        {
                            unitRef.MaxMP--;
                            unitRef.MaxAutonomy -= (short)(unitRef.BaseMaxAutonomy * 0.25f);
                        }

                        // Carrying the ABomb limits MaxAmmo to 1. The clamp further down then cuts
                        // current ammo to 1 as well.
                        if (p_unitToUpdate.HasABomb)
                        {
                            unitRef.MaxAmmo = 1;
                        }
                    }
                    else if (p_unitToUpdate.IsTrain == false && p_unitToUpdate.IsOnBoat == false)
                    {
                        // Ground units that are neither on a train nor on a boat get fixed MP and
                        // autonomy from their transport: horse 4/80, motorized 6/50, mechanized
                        // 5/30. The flags are checked in that order, so only the first true one
                        // counts. On turn 1, a unit that has not moved is also filled to the new
                        // maxima.
                        if (p_unitToUpdate.IsHorsed)
                        {
                            unitRef.MaxMP = 4;
                            unitRef.MaxAutonomy = 80;

                            if (GameData.GetInstance().map.turnCount == 1 && !p_unitToUpdate.HasMoved)
                            {
                                p_unitToUpdate.CurrMP = unitRef.MaxMP;
                                p_unitToUpdate.CurrAutonomy = unitRef.MaxAutonomy;
                            }
                        }
                        else if (p_unitToUpdate.IsMotorized)
                        {
                            unitRef.MaxMP = 6;
                            unitRef.MaxAutonomy = 50;

                            if (GameData.GetInstance().map.turnCount == 1 && !p_unitToUpdate.HasMoved)
                            {
                                p_unitToUpdate.CurrMP = unitRef.MaxMP;
                                p_unitToUpdate.CurrAutonomy = unitRef.MaxAutonomy;
                            }
                        }
                        else if (p_unitToUpdate.IsMechanized)
                        {
                            unitRef.MaxMP = 5;
                            unitRef.MaxAutonomy = 30;

                            if (GameData.GetInstance().map.turnCount == 1 && !p_unitToUpdate.HasMoved)
                            {
                                p_unitToUpdate.CurrMP = unitRef.MaxMP;
                                p_unitToUpdate.CurrAutonomy = unitRef.MaxAutonomy;
                            }
                        }
                    }

                    // Mechanized units gain 10 armour. Unless the entry's Type is Artillery or AA,
                    // they also gain 5 soft damage. Both changes land on unitRef and are copied to
                    // the target further down.
                    if (p_unitToUpdate.IsMechanized)
                    {
                        unitRef.Armour += 10;
                        if (unitRef.Type != "Artillery" && unitRef.Type != "AA")
                        {
                            unitRef.SoftDamage += 5;
                        }
                    }

                    // Droppable units move with 4 MP more than the entry's figure and with 40
                    // autonomy, which replaces any transport value set above. BaseMaxMP on the
                    // target records the maximum before the +4 is added.
                    if (p_unitToUpdate.IsDropable)
                    {
                        // Only a unit whose MP was already at least the entry maximum gets the 4
                        // extra MP added to its current MP. TampMP is set to 4 in that case.
                        if (p_unitToUpdate.CurrMP >= unitRef.MaxMP)
                        {
                            p_unitToUpdate.TampMP = 4;
                            p_unitToUpdate.CurrMP += 4;
                        }

                        if (p_unitToUpdate.CurrAutonomy >= unitRef.MaxAutonomy)
                        {
                            p_unitToUpdate.TampAutonomy = p_unitToUpdate.MaxAutonomy;
                        }

                        unitRef.MaxAutonomy = 40;
                        p_unitToUpdate.BaseMaxMP = unitRef.MaxMP;

                        unitRef.MaxMP += 4;
                        p_unitToUpdate.BaseMaxAutonomy = p_unitToUpdate.MaxAutonomy;

                        p_unitToUpdate.TampMaxAutonomy = p_unitToUpdate.MaxAutonomy;
                        p_unitToUpdate.TampAutonomy = p_unitToUpdate.MaxAutonomy;

                        if (GameData.GetInstance().map.turnCount == 1 && !p_unitToUpdate.HasMoved)
                        {
                            p_unitToUpdate.CurrAutonomy = unitRef.MaxAutonomy;
                        }
                    }
                    else
                    {
                        // Units that are not paratroopers, not on a boat and not on a train have
                        // all four Tamp values set to the modified maxima computed above.
                        if (p_unitToUpdate.IsParatrooper == false && p_unitToUpdate.IsOnBoat == false && p_unitToUpdate.IsTrain == false)
                        {
                            p_unitToUpdate.TampMaxAutonomy = unitRef.MaxAutonomy;
                            p_unitToUpdate.TampMaxMP = unitRef.MaxMP;
                            p_unitToUpdate.TampAutonomy = unitRef.MaxAutonomy;
                            p_unitToUpdate.TampMP = unitRef.MaxMP;
                        }
                    }

                    // Trains get 40 MP and 300 autonomy, whatever the transport or equipment flags
                    // set earlier.
                    if (p_unitToUpdate.IsTrain)
                    {
                        unitRef.MaxMP = 40;
                        unitRef.MaxAutonomy = 300;
                    }

                    // Units on a boat move with 5 MP and 100 autonomy. On turn 1 they are filled
                    // to those values if they have not moved yet.
                    if (p_unitToUpdate.IsOnBoat)
                    {
                        unitRef.MaxMP = 5;
                        unitRef.MaxAutonomy = 100;

                        if (GameData.GetInstance().map.turnCount == 1 && !p_unitToUpdate.HasMoved)
                        {
                            p_unitToUpdate.CurrMP = unitRef.MaxMP;
                            p_unitToUpdate.CurrAutonomy = unitRef.MaxAutonomy;
                        }

                        // For a unit on a boat, the Tamp values are set to its land transport's
                        // figures: horse 3/80, motorized 5/50, mechanized 4/30, checked in that
                        // order. On turn 1 the current Tamp values are filled to those maxima even
                        // if the unit has moved.
                        if (p_unitToUpdate.IsHorsed)
                        {
                            p_unitToUpdate.TampMaxMP = 3;
                            p_unitToUpdate.TampMaxAutonomy = 80;
                            if (GameData.GetInstance().map.turnCount == 1)
                            {
                                p_unitToUpdate.TampMP = p_unitToUpdate.TampMaxMP;
                                p_unitToUpdate.TampAutonomy = p_unitToUpdate.TampMaxAutonomy;
                            }
                        }
                        else if (p_unitToUpdate.IsMotorized)
                        {
                            p_unitToUpdate.TampMaxMP = 5;
                            p_unitToUpdate.TampMaxAutonomy = 50;
                            if (GameData.GetInstance().map.turnCount == 1)
                            {
                                p_unitToUpdate.TampMP = p_unitToUpdate.TampMaxMP;
                                p_unitToUpdate.TampAutonomy = p_unitToUpdate.TampMaxAutonomy;
                            }
                        }
                        else if (p_unitToUpdate.IsMechanized)
                        {
                            p_unitToUpdate.TampMaxMP = 4;
                            p_unitToUpdate.TampMaxAutonomy = 30;
                            if (GameData.GetInstance().map.turnCount == 1)
                            {
                                p_unitToUpdate.TampMP = p_unitToUpdate.TampMaxMP;
                                p_unitToUpdate.TampAutonomy = p_unitToUpdate.TampMaxAutonomy;
                            }
                        }
                    }

                    // Starting entrenchment applies only on turn 1 of a new game. It covers ground
                    // units that can move, have both a unit object and a tile object, and are not
                    // flagged NoEntrenchmentTurn1. The null checks skip units that have not been
                    // placed on the board yet.
                    if(GameData.GetInstance().map.turnCount == 1
                        && !MainMenu.isLoadedGame
                        && !p_unitToUpdate.IsOnBoat
                        && !p_unitToUpdate.IsTrain
                        && p_unitToUpdate.MaxMP > 0
                        && p_unitToUpdate.Type != "Plane"
                        && p_unitToUpdate.Type != "Boat"
                        && p_unitToUpdate.unitGO != null
                        && p_unitToUpdate.unitGO.tileGO != null
                        && !p_unitToUpdate.NoEntrenchmentTurn1)
                    {
                        // With no scenario-specific start value, entrenchment defaults to 3.
                        // Otherwise the nullable start value is used, cast to a byte.
                        if(p_unitToUpdate.EntrenchmentLevelOnStart == null)
                        {
                            p_unitToUpdate.EntrenchmentLevel = 3;
                        }
                        else
                        {
                            p_unitToUpdate.EntrenchmentLevel = (byte)p_unitToUpdate.EntrenchmentLevelOnStart;
                        }                        
                    }

                    // A morale of 0 on turn 1 is read as not set. Elite units get 100 and all
                    // others get 75; a nonzero morale is never changed here.
                    if (p_unitToUpdate.Morale == 0 && GameData.GetInstance().map.turnCount == 1)
                    {
                        if (p_unitToUpdate.IsEliteUnit)
                        {
                            p_unitToUpdate.Morale = 100;
                        }
                        else
                        {
                            p_unitToUpdate.Morale = 75;
                        }
                    }

                    // The modified movement maxima are written back. Max HP is replaced by
                    // unitRef's only on turn 1, and only for unmoved level-1 units, because higher
                    // levels already received their levelled value above.
                    p_unitToUpdate.MaxMP = unitRef.MaxMP;
                    p_unitToUpdate.MaxAutonomy = unitRef.MaxAutonomy;

                    if (GameData.GetInstance().map.turnCount == 1 && p_unitToUpdate.HasMoved == false && p_unitToUpdate.Lvl == 1)
                    {
                        p_unitToUpdate.MaxHP = unitRef.MaxHP;
                    }

                    p_unitToUpdate.MaxAmmo = unitRef.MaxAmmo;
                    p_unitToUpdate.SoftDamage = unitRef.SoftDamage;
                    p_unitToUpdate.HardDamage = unitRef.HardDamage;
                    p_unitToUpdate.AirDamage = unitRef.AirDamage;
                    p_unitToUpdate.Armour = unitRef.Armour;

                    // Hero bonuses are added to values that were reset from the entry earlier in
                    // this call, so calling the method again does not stack them.
                    if (p_unitToUpdate.Hero != null)
                    {
                        p_unitToUpdate.Visibility += p_unitToUpdate.Hero.VisibilityBonus;

                        p_unitToUpdate.MaxMP += p_unitToUpdate.Hero.MPBonus;

                        p_unitToUpdate.SoftDamage += p_unitToUpdate.Hero.SoftDamageBonus;

                        p_unitToUpdate.HardDamage += p_unitToUpdate.Hero.HardDamageBonus;

                        p_unitToUpdate.AirDamage += p_unitToUpdate.Hero.AirDamageBonus;
                    }

                    // Current values are clamped to the new maxima. MP and HP are capped at
                    // unitRef's values, which leave out the hero bonus. For example, MaxMP 6 plus
                    // a hero bonus of 1 gives a target maximum of 7, and a CurrMP of 8 is then
                    // reset to 6.
                    if (p_unitToUpdate.CurrAutonomy > p_unitToUpdate.MaxAutonomy)
                    {
                        p_unitToUpdate.CurrAutonomy = p_unitToUpdate.MaxAutonomy;
                    }

                    if (p_unitToUpdate.CurrAmmo > p_unitToUpdate.MaxAmmo)
                    {
                        p_unitToUpdate.CurrAmmo = p_unitToUpdate.MaxAmmo;
                    }

                    if (p_unitToUpdate.CurrMP > p_unitToUpdate.MaxMP)
                    {
                        p_unitToUpdate.CurrMP = unitRef.MaxMP;
                    }

                    if (p_unitToUpdate.CurrHP > p_unitToUpdate.MaxHP)
                    {
                        p_unitToUpdate.CurrHP = unitRef.MaxHP;
                    }

                    // Turn-one scenario settings are applied last, after clamping, so they decide
                    // the starting ammo and HP.
                    if (GameData.GetInstance().map.turnCount == 1)
                    {
                        if (p_unitToUpdate.NoAmmoTurn1)
                        {
                            p_unitToUpdate.CurrAmmo = 0;
                        }

                        // A start HP percentage is used when it is set, nonzero and below 100.
                        // Current HP becomes that share of max HP, with halves rounded to even.
                        // For example, MaxHP 10 at 25 percent gives 2.5, which rounds to 2, and at
                        // 75 percent gives 7.5, which rounds to 8.
                        if (p_unitToUpdate.HPmodifierOnScenarioStart != null
                            && p_unitToUpdate.HPmodifierOnScenarioStart != 0
                            && p_unitToUpdate.HPmodifierOnScenarioStart < 100)
                        {
                            p_unitToUpdate.CurrHP = (int)System.Math.Round(p_unitToUpdate.MaxHP * ((float)p_unitToUpdate.HPmodifierOnScenarioStart / 100), MidpointRounding.ToEven);
                        }
                    }

                    // Manpower cost is worked out last, after every flag and stat on the target is
                    // final.
                    p_unitToUpdate.CalculateAndSetManpowerCost();

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns a new Unit with its fields copied one by one from p_unitFrom. Anything not assigned
    /// here, such as unitGO, is left as a newly constructed Unit has it, so the clone is not
    /// attached to the board.
    /// </summary>
    public static Unit CloneUnit(Unit p_unitFrom, bool p_generateNewID)
    {
        Unit unit = new Unit();

        // We don't want to have the same ID when we clone a unit to put somewhere else.
        // However, they need to have the same ID when we copy a unit to get its stats when instantiating a unit.

        unit.ID = p_unitFrom.ID;
        if (p_generateNewID)
        {
            // A fresh ID is drawn from almost the whole int range, including negative numbers; the
            // upper bound is left out by Random.Range. Nothing checks it against the IDs of
            // existing units.
            unit.ID = UnityEngine.Random.Range(-int.MaxValue, int.MaxValue);
        }
        // nameToLower is copied together with Name, so the clone's lowercase name stays consistent
        // with its Name without being recomputed.
        unit.Name = p_unitFrom.Name;
        unit.nameToLower = p_unitFrom.nameToLower;
        unit.CustomName = p_unitFrom.CustomName;
        unit.ForcedCustomName = p_unitFrom.ForcedCustomName;
        unit.MaxPurchaseTime = p_unitFrom.MaxPurchaseTime;
        unit.ProgressiveCost = p_unitFrom.ProgressiveCost;
        unit.StuffThatHappened = p_unitFrom.StuffThatHappened;
        unit.Waypoints = p_unitFrom.Waypoints;
        unit.Lvl = p_unitFrom.Lvl;
        unit.XP = p_unitFrom.XP;
        unit.Hero = p_unitFrom.Hero;
        unit.AttackSound = p_unitFrom.AttackSound;
        unit.MovementSound = p_unitFrom.MovementSound;
        unit.AllowedRotation = p_unitFrom.AllowedRotation;
        unit.AsleepState = p_unitFrom.AsleepState;
        unit.TurnToProduce = p_unitFrom.TurnToProduce;
        unit.OwnerName = p_unitFrom.OwnerName;
        unit.OwnerPlayer = p_unitFrom.OwnerPlayer;
        unit.Type = p_unitFrom.Type;
        unit.OriginalType = p_unitFrom.OriginalType;
        unit.FilterType = p_unitFrom.FilterType;
        unit.Country = p_unitFrom.Country;
        unit.ProductionYear = p_unitFrom.ProductionYear;
        unit.ProductionMonth = p_unitFrom.ProductionMonth;
        unit.EndUseYear = p_unitFrom.EndUseYear;
        unit.Cost = p_unitFrom.Cost;
        unit.CustomCost = p_unitFrom.CustomCost;
        unit.UpkeepValue = p_unitFrom.UpkeepValue;
        unit.CustomUpkeepValue = p_unitFrom.CustomUpkeepValue;
        unit.manpowerCost = p_unitFrom.manpowerCost;
        unit.CustomManpowerCost = p_unitFrom.CustomManpowerCost;
        unit.CustomTurnProduction = p_unitFrom.CustomTurnProduction;
        unit.AirDamage = p_unitFrom.AirDamage;
        unit.BaseAirDamage = p_unitFrom.BaseAirDamage;
        unit.HardDamage = p_unitFrom.HardDamage;
        unit.BaseHardDamage = p_unitFrom.BaseHardDamage;
        unit.SoftDamage = p_unitFrom.SoftDamage;
        unit.BaseSoftDamage = p_unitFrom.BaseSoftDamage;
        unit.Armour = p_unitFrom.Armour;
        unit.MaxHP = p_unitFrom.MaxHP;
        unit.CurrHP = p_unitFrom.CurrHP;
        unit.BaseMaxHP = p_unitFrom.BaseMaxHP;
        unit.MaxAmmo = p_unitFrom.MaxAmmo;
        unit.CurrAmmo = p_unitFrom.CurrAmmo;
        unit.MaxAutonomy = p_unitFrom.MaxAutonomy;
        unit.CurrAutonomy = p_unitFrom.CurrAutonomy;
        unit.BaseMaxAutonomy = p_unitFrom.BaseMaxAutonomy;
        unit.TampMaxAutonomy = p_unitFrom.TampMaxAutonomy;
        unit.TampAutonomy = p_unitFrom.TampAutonomy;
        unit.Visibility = p_unitFrom.Visibility;
        unit.BaseVisibility = p_unitFrom.BaseVisibility;
        unit.Range = p_unitFrom.Range;
        unit.Morale = p_unitFrom.Morale;
        unit.EntrenchmentLevel = p_unitFrom.EntrenchmentLevel;
        unit.NumberOfTurnsUnderWater = p_unitFrom.NumberOfTurnsUnderWater;
        unit.ActionPoints = p_unitFrom.ActionPoints;
        unit.MaxMP = p_unitFrom.MaxMP;
        unit.CurrMP = p_unitFrom.CurrMP;
        unit.BaseMaxMP = p_unitFrom.BaseMaxMP;
        unit.TampMP = p_unitFrom.TampMP;
        unit.TampMaxMP = p_unitFrom.TampMaxMP;
        unit.AutoSupplies = p_unitFrom.AutoSupplies;
        unit.AIPurchaseChanceOverride = p_unitFrom.AIPurchaseChanceOverride;

        // Booleans

        unit.IsCoreUnit = p_unitFrom.IsCoreUnit;
        // Every trait flag is copied one for one. Nothing is recalculated, so the clone's cost and
        // upkeep stay exactly as stored in the source.
        unit.IsCommander = p_unitFrom.IsCommander;
        unit.IsEngineers = p_unitFrom.IsEngineers;
        unit.IsAmphibious = p_unitFrom.IsAmphibious;
        unit.NoLendLease = p_unitFrom.NoLendLease;
        unit.NoCapture = p_unitFrom.NoCapture;
        unit.PermanentDeath = p_unitFrom.PermanentDeath;
        unit.ImmuneToWinterDamage = p_unitFrom.ImmuneToWinterDamage;
        unit.CanAttackShips = p_unitFrom.CanAttackShips;
        unit.CommanderTargets = p_unitFrom.CommanderTargets;
        unit.IsPrototype = p_unitFrom.IsPrototype;
        unit.IsKillGoal = p_unitFrom.IsKillGoal;
        unit.IsDropable = p_unitFrom.IsDropable;
        unit.IsMountaineer = p_unitFrom.IsMountaineer;
        unit.IsWinterSpecialized = p_unitFrom.IsWinterSpecialized;
        unit.IsReserve = p_unitFrom.IsReserve;
        unit.IsRecon = p_unitFrom.IsRecon;
        unit.IsRADAR = p_unitFrom.IsRADAR;
        unit.IsPoliticalUnit = p_unitFrom.IsPoliticalUnit;
        unit.IsParatrooper = p_unitFrom.IsParatrooper;
        unit.IsSubmarine = p_unitFrom.IsSubmarine;
        unit.IsTrain = p_unitFrom.IsTrain;
        unit.IsArmouredTrain = p_unitFrom.IsArmouredTrain;
        unit.IsCatapultPlane = p_unitFrom.IsCatapultPlane;
        unit.IsCarrier = p_unitFrom.IsCarrier;
        unit.IsDestroyer = p_unitFrom.IsDestroyer;
        unit.IsSupplyDepot = p_unitFrom.IsSupplyDepot;
        unit.IsSupplyShip = p_unitFrom.IsSupplyShip;
        unit.IsConvoy = p_unitFrom.IsConvoy;
        unit.IsMineFlail = p_unitFrom.IsMineFlail;
        unit.IsMine = p_unitFrom.IsMine;
        unit.IsPartisans = p_unitFrom.IsPartisans;
        unit.IsEliteUnit = p_unitFrom.IsEliteUnit;
        unit.IsPatrolBoat = p_unitFrom.IsPatrolBoat;
        unit.IsMissile = p_unitFrom.IsMissile;
        unit.IsLaunchSite = p_unitFrom.IsLaunchSite;
        unit.IsCavalry = p_unitFrom.IsCavalry;
        unit.IsPontoonBridge = p_unitFrom.IsPontoonBridge;
        unit.IsArmourObstacle = p_unitFrom.IsArmourObstacle;
        unit.NoAmmoTurn1 = p_unitFrom.NoAmmoTurn1;
        unit.BuiltByEngineers = p_unitFrom.BuiltByEngineers;
        unit.TileBuilding = p_unitFrom.TileBuilding;
        unit.CoastalBattery = p_unitFrom.CoastalBattery;
        unit.CanLayMines = p_unitFrom.CanLayMines;
        unit.CanCatapultPlanes = p_unitFrom.CanCatapultPlanes;
        unit.CanBeRefueledOnCarrier = p_unitFrom.CanBeRefueledOnCarrier;
        unit.CanCarryRockets = p_unitFrom.CanCarryRockets;
        unit.CanCarryABomb = p_unitFrom.CanCarryABomb;
        unit.CanCarryBombs = p_unitFrom.CanCarryBombs;
        unit.CanCarryDropTank = p_unitFrom.CanCarryDropTank;
        unit.CanCarryRockets = p_unitFrom.CanCarryRockets;
        unit.CanCarryTorpedo = p_unitFrom.CanCarryTorpedo;
        unit.HasSonar = p_unitFrom.HasSonar;
        unit.HasABomb = p_unitFrom.HasABomb;
        unit.HasBombs = p_unitFrom.HasBombs;
        unit.HasTorpedo = p_unitFrom.HasTorpedo;
        unit.HasDropTank = p_unitFrom.HasDropTank;
        unit.HasRockets = p_unitFrom.HasRockets;
        unit.HasFlamethrower = p_unitFrom.HasFlamethrower;
        unit.IsHorsed = p_unitFrom.IsHorsed;
        unit.IsMotorized = p_unitFrom.IsMotorized;
        unit.IsMechanized = p_unitFrom.IsMechanized;

        return unit;
    }

    /// <summary>
    /// Works for positive input: 12 gives 5 - 2 + 12 = 15, while 15 is already a multiple and stays
    /// 15.
    /// </summary>
    public static int RoundUp(int p_number) //Allow us to always round up (ceiling value for 5)
    {
        if (p_number % 5 == 0)
        {
            return p_number;
        }
        else
        {
            return 5 - p_number % 5 + p_number;
        }
    }

    /// <summary>
    /// Outside a Photon room this always returns false, so single-player code never takes the
    /// master-client branch.
    /// </summary>
    public static bool IsMasterClient()
    {
        if (PhotonNetwork.InRoom == false)
        {
            return false;
        }
        else
        {
            return PhotonNetwork.IsMasterClient;
        }
    }

    /// <summary>
    /// Being in a Photon room is the only test used for real-time multiplayer.
    /// </summary>
    public static bool IsRealtimeMultiplayer()
    {
        return PhotonNetwork.InRoom;
    }

    /// <summary>
    /// Linear search by exact, case-sensitive option text. It returns the first match, or 0 when
    /// there is none, which looks the same as a match on the first option.
    /// </summary>
    public static int GetIndexByName(Dropdown dropDown, string name)
    {
        List<Dropdown.OptionData> dropDownValues = dropDown.options;

        for (int i = 0; i < dropDownValues.Count; i++)
        {
            if (dropDownValues[i].text.Equals(name))
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same search for a TextMeshPro dropdown: first exact text match, or 0 when nothing matches.
    /// </summary>
    public static int GetIndexByName(TMP_Dropdown dropDown, string name)
    {
        List<TMP_Dropdown.OptionData> dropDownValues = dropDown.options;

        for (int i = 0; i < dropDownValues.Count; i++)
        {
            if (dropDownValues[i].text.Equals(name))
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same rule for a plain list of strings: index of the first exact match, or 0 when there is
    /// none.
    /// </summary>
    public static int GetIndexByLocalizedName(string p_value, List<string> p_values)
    {
        for (int i = 0; i < p_values.Count; i++)
        {
            if (p_values[i] == p_value)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Serialises the object with BinaryFormatter and then deflate-compresses the bytes.
    /// ConvertByteArrayToObject reverses both steps in the opposite order, so bytes made here
    /// should only be read back there. Every type in the object graph must be marked serialisable,
    /// or Serialize throws.
    /// </summary>
    public static Byte[] ConvertObjectToByteArray(object p_object)
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (var ms = new MemoryStream())
        {
            bf.Serialize(ms, p_object);
            return Compress(ms.ToArray());
        }
    }

    /// <summary>
    /// Decompresses first, then deserialises. GameTypesBinder is set as the formatter's Binder and
    /// decides how the type names stored in the stream map to types.
    /// </summary>
    public static object ConvertByteArrayToObject(byte[] p_byteArray)
    {
        p_byteArray = Decompress(p_byteArray);

        using (var memStream = new MemoryStream())
        {
            var binForm = new BinaryFormatter();
            binForm.Binder = new GameTypesBinder();
            // Writing advances the stream position to its end. Seeking back to 0 lets Deserialize
            // read from the first byte.
            memStream.Write(p_byteArray, 0, p_byteArray.Length);
            memStream.Seek(0, SeekOrigin.Begin);
            var obj = binForm.Deserialize(memStream);
            return obj;
        }
    }

    /// <summary>
    /// Raw deflate with no gzip header. The DeflateStream must be disposed before output.ToArray is
    /// read, because disposing writes the final compressed block; reading inside the using block
    /// would return incomplete data.
    /// </summary>
    public static byte[] Compress(byte[] data)
    {
        MemoryStream output = new MemoryStream();
        using (var dstream = new DeflateStream(output, CompressionLevel.Optimal))
        {
            dstream.Write(data, 0, data.Length);
        }
        return output.ToArray();
    }

    /// <summary>
    /// Inverse of Compress. Input that is not valid deflate data makes CopyTo throw
    /// InvalidDataException.
    /// </summary>
    public static byte[] Decompress(byte[] data)
    {
        MemoryStream input = new MemoryStream(data);
        MemoryStream output = new MemoryStream();
        using (var dstream = new DeflateStream(input, CompressionMode.Decompress))
        {
            dstream.CopyTo(output);
        }
        return output.ToArray();
    }

    /// <summary>
    /// True when a neighbouring tile holds a ground unit owned by a player of the same Faction
    /// whose Name contains NKVD, matched case-sensitively. Units with no owner always get false.
    /// Only the ground unit slot of each neighbour is checked, and the centre tile itself is not.
    /// </summary>
    public static bool HasNKVDAround(Tile tile, Unit unit)
    {
        if (unit.OwnerPlayer == null)
        {
            return false;
        }

        foreach (Tile neighbor in tile.neighbours)
        {
            if (neighbor.tileGO.groundUnitGO != null && neighbor.tileGO.groundUnitGO.unit.OwnerPlayer != null && neighbor.tileGO.groundUnitGO.unit.OwnerPlayer.Faction == unit.OwnerPlayer.Faction && neighbor.tileGO.groundUnitGO.unit.Name.Contains("NKVD"))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces the shared timer with a new one that is already running.
    /// </summary>
    public static void StartStopWatch()
    {
        Stopwatch = new Stopwatch();
        Stopwatch.Start();
    }

    /// <summary>
    /// Returns a value from 0 to numberOfSides - 1 with equal odds; for example, 6 gives 0 to 5.
    /// numberOfSides must be at least 1, because IsFairRoll divides by it. One byte is drawn at a
    /// time, and draws that IsFairRoll rejects are repeated.
    /// </summary>
    public static int RandomNumber(byte numberOfSides)
    {
        //Allocate mem for our byte array that will store RNG 
        byte[] byteArray = new byte[1];

        do
        {
            //Create a cryptographically strong random number...
            rngCsp.GetBytes(byteArray);
        }
        //... and check if it is in a fair range. So there is no bias in our randomness.
        while (!IsFairRoll(byteArray[0], numberOfSides));

        //Return the good 'ol modulo to get one random number in our custom range, while keeping everything unbiased in the process
        return byteArray[0] % numberOfSides;
    }

    /// <summary>
    /// Accepts a byte only when it falls inside the largest run made of whole sets of numSides
    /// values. With 6 sides, 255 / 6 = 42, so 0 to 251 pass and 252 to 255 are drawn again, and
    /// each result from 0 to 5 then has exactly 42 source values. With 1 side, every byte except
    /// 255 passes.
    /// </summary>
    private static bool IsFairRoll(byte roll, byte numSides)
    {
        //Compute the biggest fair range we can have
        int fullSetsOfValues = byte.MaxValue / numSides;

        //Check if we are inside it
        return roll < numSides * fullSetsOfValues;
    }

    /// <summary>
    /// Logs and returns the elapsed milliseconds without stopping the timer, so repeated calls give
    /// running totals measured from the last StartStopWatch.
    /// </summary>
    public static string ShowStopWatch()
    {
        Debug.Log(Stopwatch.Elapsed.TotalMilliseconds.ToString() + " ms");
        return Stopwatch.Elapsed.TotalMilliseconds.ToString() + " ms";
    }

    /// <summary>
    /// GameObject.Find only sees active objects, so this hides the first active object named
    /// Tooltip. Once it is hidden, later calls find nothing and do nothing.
    /// </summary>
    public static void HideToolTip()
    {
        if (GameObject.Find("Tooltip"))
        {
            GameObject.Find("Tooltip").SetActive(false);
        }
    }

    /// <summary>
    /// Modded clips take priority over built-in ones. The first modded movement clip whose name,
    /// the file name without extension, equals soundName is returned. Otherwise the clip is loaded
    /// from Resources under Sounds/Moving, which gives null if none exists.
    /// </summary>
    public static AudioClip GetMovementSound(string soundName)
    {
        if (MainMenu.moddedMovementSounds.Count > 0)
        {
            foreach (AudioClip sound in MainMenu.moddedMovementSounds)
            {
                if (sound.name == soundName)
                {
                    return sound;
                }
            }
        }

        return Resources.Load<AudioClip>("Sounds/Moving/" + soundName);
    }

    /// <summary>
    /// Same priority rule as GetMovementSound, using the modded attack clips and the
    /// Sounds/Attacking folder.
    /// </summary>
    public static AudioClip GetAttackSound(string soundName)
    {
        if (MainMenu.moddedAttackSounds.Count > 0)
        {
            foreach (AudioClip sound in MainMenu.moddedAttackSounds)
            {
                if (sound.name == soundName)
                {
                    return sound;
                }
            }
        }
        return Resources.Load<AudioClip>("Sounds/Attacking/" + soundName);
    }

    /// <summary>
    /// UI sounds have no modded override; they are always loaded from Resources, and the result is
    /// null if the name is missing.
    /// </summary>
    public static AudioClip GetUISound(string soundName)
    {
        return Resources.Load<AudioClip>("Sounds/UI/" + soundName);
    }

    /// <summary>
    /// Day, full month name and year, using the culture picked from the player's language, so month
    /// names and word order follow that language.
    /// </summary>
    public static string GetLocalizedDate(DateTime customDate)
    {
        return string.Format(GetCultureInfo(), "{0:d MMMM yyyy}", customDate);
    }

    /// <summary>
    /// Month and year only, formatted with the same culture as GetLocalizedDate.
    /// </summary>
    public static string GetLocalizedShortDate(DateTime customDate)
    {
        return string.Format(GetCultureInfo(), "{0:MMMM yyyy}", customDate);
    }

    /// <summary>
    /// Maps the player's language to a culture. Any language not listed falls back to en-US. A new
    /// CultureInfo is built on every call.
    /// </summary>
    public static System.Globalization.CultureInfo GetCultureInfo()
    {
        CultureInfo dateTimeFormatInfo = null;

        if (PlayerSettings.GetInstance().Language == GameLanguages.EN)
        {
            dateTimeFormatInfo = new CultureInfo("en-US");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.FR)
        {
            dateTimeFormatInfo = new CultureInfo("fr-FR");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.DE)
        {
            dateTimeFormatInfo = new CultureInfo("de-DE");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.PT)
        {
            dateTimeFormatInfo = new CultureInfo("pt-PT");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.IT)
        {
            dateTimeFormatInfo = new CultureInfo("it-IT");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.RU)
        {
            dateTimeFormatInfo = new CultureInfo("ru-RU");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.KR)
        {
            dateTimeFormatInfo = new CultureInfo("ko-KR");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.JP)
        {
            dateTimeFormatInfo = new CultureInfo("ja-JP");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.PL)
        {
            dateTimeFormatInfo = new CultureInfo("pl-PL");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.FI)
        {
            dateTimeFormatInfo = new CultureInfo("fi-FI");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.SE)
        {
            dateTimeFormatInfo = new CultureInfo("sv-SE");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.TR)
        {
            dateTimeFormatInfo = new CultureInfo("tr-TR");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.ES)
        {
            dateTimeFormatInfo = new CultureInfo("es-ES");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.GR)
        {
            dateTimeFormatInfo = new CultureInfo("el-GR");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.CZ)
        {
            dateTimeFormatInfo = new CultureInfo("cs-CZ");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.CNS)
        {
            // Chinese uses the neutral script cultures zh-Hans and zh-Hant rather than a specific
            // region.
            dateTimeFormatInfo = new CultureInfo("zh-Hans");
        }
        else if (PlayerSettings.GetInstance().Language == GameLanguages.CNT)
        {
            dateTimeFormatInfo = new CultureInfo("zh-Hant");
        }
        else
        {
            dateTimeFormatInfo = new CultureInfo("en-US");
        }

        return dateTimeFormatInfo;
    }

    /// <summary>
    /// LocalizationManager.Translate reports a missing key by returning the literal text No
    /// translation. This helper returns the input unchanged in that case.
    /// </summary>
    public static string GetLocalizedIdeology(string p_ideologyName)
    {
        string ideologyTranslation = LocalizationManager.Translate(p_ideologyName);

        if (ideologyTranslation == "No translation")
        {
            return p_ideologyName;
        }

        return ideologyTranslation;
    }

    /// <summary>
    /// Same fallback as GetLocalizedIdeology: the untranslated faction name is returned when no
    /// translation exists.
    /// </summary>
    public static string GetLocalizedFaction(string p_factionName)
    {
        string factionTranslation = LocalizationManager.Translate(p_factionName);

        if (factionTranslation == "No translation")
        {
            return p_factionName;
        }

        return factionTranslation;
    }

    /// <summary>
    /// Only the two names listed get the axis label. Every other name, including modded countries,
    /// gets the allies label.
    /// </summary>
    public static string GetLocalizedCampaignSide(string p_countryName)
    {
        if (p_countryName == "Nazi Germany"
            || p_countryName == "Japan")
        {
            return LocalizationManager.Translate("txt-axis side");
        }

        return LocalizationManager.Translate("txt-allies side");
    }

    /// <summary>
    /// Looks up the scenario by its file name including the extension. Without a translation, it
    /// falls back to the file name without the extension.
    /// </summary>
    public static string GetLocalizedScenario(FileInfo p_fileInfo)
    {
        string translationScenario = LocalizationManager.Translate(p_fileInfo.Name);

        if (translationScenario == "No translation")
        {
            return Path.GetFileNameWithoutExtension(p_fileInfo.FullName);
        }

        return translationScenario;
    }

    /// <summary>
    /// Modded countries are returned as they are, with no lookup, because they have no translation
    /// keys. A missing translation for any other country is logged as an error together with the
    /// current language.
    /// </summary>
    public static string GetLocalizedCountry(string p_originalCountry)
    {
        if (MainMenu.moddedCountries.Contains(p_originalCountry))
        {
            return p_originalCountry;
        }

        string translationCountry = LocalizationManager.Translate(p_originalCountry);

        if (translationCountry == "No translation")
        {
            Debug.LogError(p_originalCountry + " is missing a translation in " + PlayerSettings.GetInstance().Language.ToString());
            return p_originalCountry;
        }

        return translationCountry;
    }

    /// <summary>
    /// Picks a tile's sprite. A blank Season or Name gives the placeholder sprite. Outside the
    /// desert, forest and bocage tiles pick one of three variants at random, and frozen sea tiles
    /// load from a Frozen subfolder. A modded sprite named Season, a space, then the file name is
    /// tried before the Resources path Season/file.
    /// </summary>
    public static Sprite GetTileSprite(Tile tile)
    {
        if (string.IsNullOrWhiteSpace(tile.Season))
        {
            return Resources.Load<Sprite>("Tile no graphics");
        }

        if (string.IsNullOrWhiteSpace(tile.Name))
        {
            return Resources.Load<Sprite>("Tile no graphics");
        }

        string path = tile.Season + "/";
        string file = tile.Name;

        if (tile.Season != "Desert")
        {
            if (tile.Name.Contains("ThickForest")
                || tile.Name.Contains("ThinForest")
                || tile.Name.Contains("Bocage"))
            {
                // Random.Range with integer bounds leaves out the maximum, so rand is 1, 2 or 3,
                // and the file name is the tile's Type followed by that digit. A new pick is made
                // on every call, so repeated calls for the same tile can return different
                // variants.
                int rand = UnityEngine.Random.Range(1, 4);
                file = tile.Type + rand.ToString();
            }
            else if (tile.isFrozen && tile.Type == "Sea")
            {
                // Frozen sea changes only the Resources path. The modded-sprite name below does
                // not include Frozen, so one modded sprite covers both the frozen and unfrozen
                // look.
                path += "Frozen/";
            }
        }

        // A modded sprite wins when its name equals the tile's Season, a space and the chosen file
        // name.
        if (MainMenu.moddedTilesGraphics.Count > 0)
        {
            foreach (Sprite moddedTileSprite in MainMenu.moddedTilesGraphics)
            {
                if (moddedTileSprite.name == tile.Season + " " + file)
                {
                    return moddedTileSprite;
                }
            }
        }

        Sprite tileSprite = Resources.Load<Sprite>(path + file);

        // In the main menu a missing sprite is replaced by the placeholder. During play, a missing
        // sprite is returned as null.
        if (MainMenu.isMainMenu)
        {
            if (tileSprite == null)
            {
                return Resources.Load<Sprite>("Tile no graphics");
            }
            else
            {
                return tileSprite;
            }
        }
        else
        {
            return tileSprite;
        }
    }

    /// <summary>
    /// Picks a unit's sprite using one of two schemes. With counter art, the file is the unit's
    /// Name or a shared name for units on a boat, trains and droppable paratroopers. A modded
    /// Country-plus-file sprite comes first, then Resources, then a country Null sprite or a
    /// generic category image. In NATO mode, a symbol name is chosen from flags, filter and name,
    /// and a modded NATO sprite comes first. Units/Null is the final fallback for the NATO path.
    /// </summary>
    public static Sprite GetUnitSprite(Unit p_unit)
    {
        string file = "";
        string path = "Units/";
        Sprite unitSprite = null;

        if (UIManager.isNATO == false)
        {
            // Commanders on a boat keep their own art. Other units on a boat show landing craft,
            // with a separate image depending on whether the unit has armour.
            if (p_unit.IsOnBoat == true && p_unit.IsCommander == false)
            {
                if (p_unit.Armour > 0)
                {
                    file = "Landing craft";
                }
                else
                {
                    file = "Infantry Landing craft";
                }
            }
            else if (p_unit.IsTrain)
            {
                file = "Train";
            }
            else if (p_unit.IsDropable && p_unit.IsParatrooper)
            {
                file = "Droppable";
            }
            else
            {
                file = p_unit.Name;
            }

            // A modded sprite named Country, a space and the file name overrides the built-in art
            // for that one country.
            foreach (Sprite moddedUnitSprite in MainMenu.moddedUnitsGraphics)
            {
                if (moddedUnitSprite.name == p_unit.Country + " " + file)
                {
                    return moddedUnitSprite;
                }
            }

            // Buildings share one Resources folder across all countries. Every other unit loads
            // from a folder named after its Country.
            if (p_unit.FilterType == "FilterBuilding")
            {
                unitSprite = Resources.Load<Sprite>(path + "Shared/" + file);
            }
            else
            {
                unitSprite = Resources.Load<Sprite>(path + p_unit.Country + "/" + file);
            }

            if (unitSprite != null)
            {
                return unitSprite;
            }
            else
            {
                // No art was found, so the fallback begins. First comes a country-specific modded
                // Null sprite, then a category image from Units/Null chosen by filter, with the
                // filter checked before Type. If nothing matches, the file stays Null. The result
                // of this load is returned even if it is null.
                file = "Null";

                foreach (Sprite moddedUnitSprite in MainMenu.moddedUnitsGraphics)
                {
                    if (moddedUnitSprite.name == p_unit.Country + " " + file)
                    {
                        return moddedUnitSprite;
                    }
                }

                path += "Null/";

                if (p_unit.FilterType == "FilterBoat")
                {
                    file = "Ship";
                }
                else if (p_unit.FilterType == "FilterFighter")
                {
                    file = "Fighter";
                }
                else if (p_unit.FilterType == "FilterCAS")
                {
                    file = "CAS";
                }
                else if (p_unit.FilterType == "FilterBomber")
                {
                    file = "Bomber";
                }
                else if (p_unit.FilterType == "FilterAA")
                {
                    file = "AA";
                }
                else if (p_unit.FilterType == "FilterAntitank")
                {
                    file = "AT";
                }
                else if (p_unit.FilterType == "FilterArtillery")
                {
                    file = "Artillery";
                }
                else if (p_unit.FilterType == "FilterBuilding")
                {
                    file = "Building";
                }
                else if (p_unit.Type == "Infantry")
                {
                    file = "Infantry";
                }
                else if (p_unit.Type == "Tank")
                {
                    file = "Tank";
                }

                return Resources.Load<Sprite>(path + file);
            }
        }
        else
        {
            // NATO symbols start from the unit's Type as the file name. The chain below is ordered
            // and the first matching rule wins; for example, a commander that is also a submarine
            // shows Commander.
            path += "NATO/";
            file = p_unit.Type;

            if (p_unit.IsCommander)
            {
                file = "Commander";
            }
            else if (p_unit.IsMine)
            {
                if(p_unit.Type == "Boat")
                {
                    file = "Naval mines";
                }
                else
                {
                    file = "Land mines";
                }
            }
            else if (p_unit.IsRADAR && p_unit.FilterType == "FilterBuilding")
            {
                file = "RADAR";
            }
            else if (p_unit.IsPatrolBoat)
            {
                file = "Gunboat";
            }
            else if (p_unit.IsArmourObstacle)
            {
                file = "Armour obstacle";
            }
            else if (p_unit.IsPontoonBridge && p_unit.FilterType == "FilterBuilding")
            {
                file = "Bridge";
            }
            else if (p_unit.IsDropable)
            {
                file = "Droppable";
            }
            else if (p_unit.IsPartisans)
            {
                file = "Partisans";
            }
            else if (p_unit.Name.Contains("Garrison"))
            {
                file = "Garrison";
            }
            else if (p_unit.IsParatrooper)
            {
                file = "Paratroopers";
            }
            else if (p_unit.IsSubmarine)
            {
                file = "Submarine";
            }
            else if (p_unit.IsCarrier || (p_unit.Name.Contains("carrier") && p_unit.FilterType == "FilterBoat"))
            {
                file = "Carrier";
            }
            else if (p_unit.IsArmouredTrain || p_unit.CoastalBattery)
            {
                file = "Armoured artillery";
            }
            else if (p_unit.Name.Contains("Bunker"))
            {
                file = "Bunker";
            }
            else if (p_unit.IsTrain)
            {
                file = "Train";
            }
            else if (p_unit.HasFlamethrower && p_unit.FilterType != "FilterInfantry")
            {
                // Flamethrower units get the flamethrower tank symbol unless their filter is
                // infantry; flamethrower infantry goes through the infantry branch below.
                file = "Flamethrower tank";
            }
            else if (p_unit.IsSupplyShip)
            {
                // Supply units pick a plane or ship symbol by Type, so a supply unit on land uses
                // the ship symbol.
                if (p_unit.Type == "Plane")
                {
                    file = "Supply plane";
                }
                else
                {
                    file = "Supply ship";
                }
            }
            else if (p_unit.IsRecon)
            {
                // Recon planes, recon infantry and armoured recon have their own symbols. Any
                // other recon unit keeps its Type as the file name.
                if (p_unit.Type == "Plane")
                {
                    file = "Plane recon";
                }
                else if (p_unit.Type == "Infantry")
                {
                    file = "Infantry recon";
                }
                else if (p_unit.Armour > 0)
                {
                    file = "Armoured recon";
                }
            }
            else if (p_unit.FilterType == "FilterInfantry")
            {
                // Marines are recognised only by an exact Name. Engineers are split by transport
                // in the order motorized, then mechanized, before plain infantry is split the same
                // way.
                if (p_unit.Name == "Marines")
                {
                    file = "Marines";
                }
                else if (p_unit.IsEngineers)
                {
                    if (p_unit.IsMotorized)
                    {
                        file = "Motorized engineers";
                    }
                    else if (p_unit.IsMechanized)
                    {
                        file = "Armoured engineers";
                    }
                    else
                    {
                        file = "Engineers";
                    }
                }

                else if (p_unit.IsMotorized)
                {
                    file = "Motorized infantry";
                }
                else if (p_unit.IsMechanized)
                {
                    file = "Armoured infantry";
                }
                else
                {
                    file = "Infantry";
                }
            }
            else if (p_unit.FilterType == "FilterArtillery")
            {
                // For artillery, AA and AT symbols, more than 5 armour or being mechanized counts
                // as armoured. For example, a motorized AT gun with Armour 3 shows Motorized AT,
                // and with Armour 8 it shows Armoured AT.
                if (p_unit.Armour > 5 || p_unit.IsMechanized)
                {
                    file = "Armoured artillery";
                }
                else if (p_unit.IsMotorized)
                {
                    file = "Motorized artillery";
                }
                else if (p_unit.IsHorsed)
                {
                    file = "Horse artillery";
                }
                else
                {
                    file = "Artillery";
                }
            }
            else if (p_unit.FilterType == "FilterAA")
            {
                if (p_unit.Armour > 5 || p_unit.IsMechanized)
                {
                    file = "Armoured AA";
                }
                else if (p_unit.IsMotorized)
                {
                    file = "Motorized AA";
                }
                else if (p_unit.IsHorsed)
                {
                    file = "Horse AA";
                }
                else
                {
                    file = "AA";
                }
            }
            else if (p_unit.FilterType == "FilterAntitank")
            {
                if (p_unit.Armour > 5 || p_unit.IsMechanized)
                {
                    file = "Armoured AT";
                }
                else if (p_unit.IsMotorized)
                {
                    file = "Motorized AT";
                }
                else if (p_unit.IsHorsed)
                {
                    file = "Horse AT";
                }
                else
                {
                    file = "AT";
                }
            }
            else if (p_unit.FilterType == "FilterTank")
            {
                if (p_unit.IsRecon)
                {
                    file = "Armoured recon";
                }
                else
                {
                    file = "Tank";
                }
            }
            else if (p_unit.FilterType == "FilterBoat")
            {
                // Ship classes are found by case-sensitive substrings of the Name, and the first
                // listed class wins. A boat whose name matches none of them keeps its Type as the
                // file name.
                if (p_unit.Name.Contains("battleship") || p_unit.Name.Contains("Battleship") || p_unit.Name.Contains("coastal defence"))
                {
                    file = "Battleship";
                }
                else if (p_unit.Name.Contains("Battlecruiser") || p_unit.Name.Contains("battlecruiser"))
                {
                    file = "Battlecruiser";
                }
                else if (p_unit.Name.Contains("Heavy cruiser") || p_unit.Name.Contains("heavy cruiser"))
                {
                    file = "Heavy cruiser";
                }
                else if (p_unit.Name.Contains("Light cruiser") || p_unit.Name.Contains("light cruiser"))
                {
                    file = "Light cruiser";
                }
                else if (p_unit.Name.Contains("destroyer") || p_unit.IsDestroyer)
                {
                    file = "Destroyer";
                }
                else if (p_unit.Name.Contains("dreadnought"))
                {
                    file = "Dreadnought";
                }
            }
            else if (p_unit.Type == "Plane")
            {
                if (p_unit.FilterType == "FilterFighter")
                {
                    file = "Fighter";
                }
                else if (p_unit.FilterType == "FilterCAS")
                {
                    file = "CAS";
                }
                else if (p_unit.FilterType == "FilterBomber")
                {
                    file = "Bomber";
                }
                else
                {
                    file = "Fighter";       //Other planes will be considerate as fighters by default
                }
            }

            // Modded NATO sprites are named NATO, a space and the file name, with no country part,
            // so they replace the symbol for every country.
            if (MainMenu.moddedUnitsGraphics.Count > 0)
            {
                foreach (Sprite moddedUnitSprite in MainMenu.moddedUnitsGraphics)
                {
                    if (moddedUnitSprite.name == "NATO " + file)
                    {
                        return moddedUnitSprite;
                    }
                }
            }

            // A missing NATO image does not return here; control falls through to the final
            // Units/Null fallback.
            Sprite natoSprite = Resources.Load<Sprite>(path + file);

            if (natoSprite != null)
            {
                return natoSprite;
            }
        }


        //Fallback to default unit in case unit file is null after all.
        return Resources.Load<Sprite>("Units/Null");
    }

    /// <summary>
    /// Hero art comes only from mods. The result is null when no modded sprite is named Country, a
    /// space and the hero Name.
    /// </summary>
    public static Sprite GetModdedHeroSprite(Hero p_hero)
    {
        foreach (Sprite moddedHeroSprite in MainMenu.moddedHeroesGraphics)
        {
            if (moddedHeroSprite.name == p_hero.Country + " " + p_hero.Name)
            {
                return moddedHeroSprite;
            }
        }

        return null;
    }

    /// <summary>
    /// Null for units without a hero. Otherwise it tries an icon named after the owner's country,
    /// then a faction icon, then the Communism icon for that ideology, and otherwise Neutral. A
    /// unit with a hero must have OwnerPlayer set, because its Country is read without a check.
    /// </summary>
    public static Sprite GetHeroIconSprite(Unit unit)
    {
        if (unit.Hero == null)
        {
            return null;
        }

        Sprite heroIconSprite = Resources.Load<Sprite>("UI/Hero icons/" + unit.OwnerPlayer.Country);

        if (heroIconSprite != null)
        {
            return heroIconSprite;
        }
        else if (unit.OwnerPlayer.Country == "Japan")
        {
            return Resources.Load<Sprite>("UI/Hero icons/Japan");
        }
        else if (unit.OwnerPlayer.Faction == "Axis")
        {
            return Resources.Load<Sprite>("UI/Hero icons/Axis");
        }
        else if (unit.OwnerPlayer.Faction == "Allies")
        {
            return Resources.Load<Sprite>("UI/Hero icons/Allies");
        }
        else if (unit.OwnerPlayer.Faction == "Communists")
        {
            return Resources.Load<Sprite>("UI/Hero icons/Communism");
        }
        else if (unit.OwnerPlayer.Ideology == "Communism")
        {
            return Resources.Load<Sprite>("UI/Hero icons/Communism");
        }
        else if (unit.OwnerPlayer.Faction == "Neutral")
        {
            return Resources.Load<Sprite>("UI/Hero icons/Neutral");
        }

        return Resources.Load<Sprite>("UI/Hero icons/Neutral");
    }

    /// <summary>
    /// Null unless the unit is a political unit. Only two countries have art here, and every other
    /// country also gets null. The German art switches to the censored variant when
    /// MainMenu.censoredGermany is set.
    /// </summary>
    public static Sprite GetPoliticalSprite(Unit unit)
    {
        if (unit.IsPoliticalUnit == false)
        {
            return null;
        }

        if (unit.Country == "Nazi Germany")
        {
            if (MainMenu.censoredGermany)
            {
                return Resources.Load<Sprite>("UI/Political units/Censored SS");
            }
            else
            {
                return Resources.Load<Sprite>("UI/Political units/SS");
            }
        }
        else if (unit.Country == "Soviet Union")
        {
            return Resources.Load<Sprite>("UI/Political units/Guards");
        }

        return null;
    }

    /// <summary>
    /// Chooses a counter background by display mode and unit kind. It then looks for a modded
    /// sprite named by the owner's country, by the unit's country when there is no owner, or by
    /// notOriginalCountry when that is given. After that it tries Resources under the owner's or
    /// unit's country, then Units/Null. notOriginalCountry only affects the modded lookup; the
    /// Resources path always uses the owner or unit country.
    /// </summary>
    public static Sprite GetUnitBackground(Unit unit, string notOriginalCountry = null)
    {
        string path = "Units/";
        string file = "Counter ground";

        // In NATO mode only the shape depends on the unit: planes get a round counter and
        // everything else gets a square one.
        if (UIManager.isNATO)
        {
            if (unit.Type == "Plane")
            {
                file = "Counter full round";
            }
            else
            {
                file = "Counter full square";
            }
        }
        else
        {
            if (unit.IsCommander)
            {
                if (unit.Type == "Boat" || unit.Type == "Plane")
                {
                    file = "Counter full round";
                }
                else
                {
                    file = "Counter full square";
                }
            }
            else
            {
                // Non-commanders start from the ground counter and the chain refines it. The
                // building and boat checks below run after the chain and override it; for example,
                // an embarked unit whose filter is FilterBoat still ends as the navy counter.
                if (unit.IsOnBoat)
                {
                    file = "Counter navy";
                }
                else if (unit.FilterType == "FilterInfantry" && unit.IsDropable == false)
                {
                    if (unit.IsEngineers)
                    {
                        file = "Counter engineers";
                    }
                    else if (unit.GetNameToLower().Contains("marines"))
                    {
                        file = "Counter marines";
                    }
                    else if (unit.IsParatrooper)
                    {
                        file = "Counter paratroopers";
                    }
                    else if (unit.IsRecon)
                    {
                        file = "Counter recon";
                    }
                    else
                    {
                        file = "Counter infantry";
                    }
                }

                else if (unit.FilterType == "FilterCAS")
                {
                    file = "Counter CAS";
                }
                else if (unit.FilterType == "FilterFighter" || unit.IsDropable)
                {
                    file = "Counter Fighter";
                }
                else if (unit.FilterType == "FilterBomber")
                {
                    file = "Counter Bomber";
                }
                else if (unit.Armour > 0 && unit.GetNameToLower().Contains("marines")) //Amphibious tank
                {
                    file = "Counter marines";
                }

                if (unit.FilterType == "FilterBuilding")
                {
                    file = "Counter full square";
                }

                // Naval mines use the round counter, while every other boat uses the navy counter.
                if (unit.FilterType == "FilterBoat")
                {
                    if (unit.IsMine)
                    {
                        file = "Counter full round";
                    }
                    else
                    {
                        file = "Counter navy";
                    }
                }
            }
        }

        // With no notOriginalCountry, owned units match on the owner's country and unowned units
        // on their own country. Otherwise only notOriginalCountry is tried. The first sprite in
        // list order that matches wins.
        foreach (Sprite moddedSprite in MainMenu.moddedUnitsGraphics)
        {
            if (string.IsNullOrEmpty(notOriginalCountry))
            {
                if (unit.OwnerPlayer != null && moddedSprite.name == unit.OwnerPlayer.Country + " " + file)
                {
                    return moddedSprite;
                }

                if (unit.OwnerPlayer == null && moddedSprite.name == unit.Country + " " + file)
                {
                    return moddedSprite;
                }
            }
            else
            {
                if (moddedSprite.name == notOriginalCountry + " " + file)
                {
                    return moddedSprite;
                }
            }
        }

        Sprite background;

        if (unit.OwnerPlayer != null)
        {
            background = Resources.Load<Sprite>(path + unit.OwnerPlayer.Country + "/" + file);
        }
        else
        {
            background = Resources.Load<Sprite>(path + unit.Country + "/" + file);
        }

        if (background != null)
        {
            return background;
        }
        else
        {
            // The Null background is taken straight from the Units folder, with no country part in
            // the path.
            return Resources.Load<Sprite>(path + "Null");
        }
    }

    /// <summary>
    /// Renames an official sea tile to the coast art that matches which of its up to six neighbours
    /// are land, and sets its Season from those neighbours. Sea, harbour and beach neighbours count
    /// as water. Tiles that are not sea, are not official, or are bridges, reinforcement tiles or
    /// naval convoy routes are left unchanged.
    /// </summary>
    public static void SetAutoCoasts(Tile pTile)
    {
        if (pTile.enumType != TileTypes.SEA)
        {
            return;
        }

        if (!pTile.IsOfficial)
        {
            return;
        }

        if (pTile.Bridge)
        {
            return;
        }

        if (pTile.IsReinforcementTile)
        {
            return;
        }

        if (pTile.isNavalConvoyRoute)
        {
            return;
        }

        int numberOfLandNeighbours = 0;

        bool up = false;
        bool down = false;

        bool upRight = false;
        bool downRight = false;

        bool upLeft = false;
        bool downLeft = false;

        bool desertAdjacent = false;
        bool winterAdjacent = false;

        // A single pass over the neighbours counts the land tiles and records the season and
        // direction of each one.
        foreach (Tile neighbour in pTile.neighbours)
        {
            if (neighbour.enumType != TileTypes.SEA && neighbour.enumType != TileTypes.HARBOUR && neighbour.Type != "Beach")
            {

                // Desert outranks winter, and winter outranks summer. On a frozen sea tile, any
                // land neighbour that is not desert sets winterAdjacent.
                if (neighbour.enumSeason == TileSeason.DESERT)
                {
                    desertAdjacent = true;
                }
                else if (neighbour.enumSeason == TileSeason.WINTER || pTile.isFrozen)
                {
                    winterAdjacent = true;
                }

                numberOfLandNeighbours++;

                // Up and down are the same column at y + 1 and y - 1. The side neighbours depend
                // on column parity, matching GetAllTilesNeighbours: even columns link sideways to
                // rows y and y + 1, odd columns to y - 1 and y. For example, even tile (4,5) with
                // land at (3,6) sets downLeft, and with land at (5,5) sets upRight.
                if (neighbour.PosX == pTile.PosX && neighbour.PosY == pTile.PosY + 1)
                {
                    up = true;
                }
                else if (neighbour.PosX == pTile.PosX && neighbour.PosY == pTile.PosY - 1)
                {
                    down = true;
                }

                if (pTile.PosX % 2 == 0)
                {
                    if (neighbour.PosX == pTile.PosX - 1 && neighbour.PosY == pTile.PosY + 1)
                    {
                        downLeft = true;
                    }
                    else if (neighbour.PosX == pTile.PosX - 1 && neighbour.PosY == pTile.PosY)
                    {
                        upLeft = true;
                    }
                    else if (neighbour.PosX == pTile.PosX + 1 && neighbour.PosY == pTile.PosY + 1)
                    {
                        downRight = true;
                    }
                    else if (neighbour.PosX == pTile.PosX + 1 && neighbour.PosY == pTile.PosY)
                    {
                        upRight = true;
                    }
                }
                else
                {
                    if (neighbour.PosX == pTile.PosX - 1 && neighbour.PosY == pTile.PosY)
                    {
                        downLeft = true;
                    }
                    else if (neighbour.PosX == pTile.PosX - 1 && neighbour.PosY == pTile.PosY - 1)
                    {
                        upLeft = true;
                    }
                    else if (neighbour.PosX == pTile.PosX + 1 && neighbour.PosY == pTile.PosY)
                    {
                        downRight = true;
                    }
                    else if (neighbour.PosX == pTile.PosX + 1 && neighbour.PosY == pTile.PosY - 1)
                    {
                        upRight = true;
                    }
                }
            }
        }

        // No land nearby: the tile becomes plain Sea unless it is a victory point. In the editor,
        // the currently selected tile is also renamed Sea, whether or not it is pTile.
        if (numberOfLandNeighbours == 0)
        {
            if (MainMenu.isEditor && MapEditorGO.selectedTile != null)
            {
                MapEditorGO.selectedTile.Name = "Sea";
            }

            if (!pTile.IsVictoryPoint)
            {
                pTile.Name = "Sea";
            }
            return;
        }

        // Season is set before the coast name is chosen, so GetTileSprite loads the coast art from
        // the matching season folder.
        if (desertAdjacent)
        {
            pTile.Season = "Desert";
        }
        else if (winterAdjacent)
        {
            pTile.Season = "Winter";
        }
        else
        {
            pTile.Season = "Summer";
        }

        // The coast name is chosen by the land count and then by which directions are set. The
        // names are fixed asset names, not computed ones. If the flags match no listed combination
        // for the count, Name keeps its old value. Six land neighbours make the tile a Lake.
        switch (numberOfLandNeighbours)
        {
            case 1:
                if (down)
                {
                    pTile.Name = "Coast1";
                }
                else if (upRight)
                {
                    pTile.Name = "Coast2";
                }
                else if (downRight)
                {
                    pTile.Name = "Coast3";
                }
                else if (up)
                {
                    pTile.Name = "Coast4";
                }
                else if (downLeft)
                {
                    pTile.Name = "Coast5";
                }
                else if (upLeft)
                {
                    pTile.Name = "Coast6";
                }

                break;
            case 2:
                if (down && upRight)
                {
                    pTile.Name = "Coast7";
                }
                else if (upRight && downRight)
                {
                    pTile.Name = "Coast8";
                }
                else if (up && downRight)
                {
                    pTile.Name = "Coast9";
                }
                else if (up && downLeft)
                {
                    pTile.Name = "Coast10";
                }
                else if (downLeft && upLeft)
                {
                    pTile.Name = "Coast11";
                }
                else if (upLeft && down)
                {
                    pTile.Name = "Coast12";
                }
                else if (down && downRight)
                {
                    pTile.Name = "Coast54";
                }
                else if (up && upRight)
                {
                    pTile.Name = "Coast55";
                }
                else if (up && upLeft)
                {
                    pTile.Name = "Coast56";
                }
                else if (down && downLeft)
                {
                    pTile.Name = "Coast57";
                }
                else if (upLeft && upRight)
                {
                    pTile.Name = "Coast58";
                }
                else if (up && down)
                {
                    pTile.Name = "Coast59";
                }
                else if (downLeft && downRight)
                {
                    pTile.Name = "Coast60";
                }
                else if (downLeft && upRight)
                {
                    pTile.Name = "Coast61";
                }
                else if (downRight && upLeft)
                {
                    pTile.Name = "Coast62";
                }
                break;
            case 3:
                if (upLeft && down && upRight)
                {
                    pTile.Name = "Coast13";
                }
                else if (down && upRight && downRight)
                {
                    pTile.Name = "Coast14";
                }
                else if (upRight && downRight && up)
                {
                    pTile.Name = "Coast15";
                }
                else if (downRight && up && downLeft)
                {
                    pTile.Name = "Coast16";
                }
                else if (up && downLeft && upLeft)
                {
                    pTile.Name = "Coast17";
                }
                else if (downLeft && upLeft && down)
                {
                    pTile.Name = "Coast18";
                }
                else if (down && downLeft && downRight)
                {
                    pTile.Name = "Coast32";
                }
                else if (up && upLeft && upRight)
                {
                    pTile.Name = "Coast33";
                }
                else if (up && down && downRight)
                {
                    pTile.Name = "Coast34";
                }
                else if (downLeft && up && upRight)
                {
                    pTile.Name = "Coast35";
                }
                else if (downRight && downLeft && upLeft)
                {
                    pTile.Name = "Coast36";
                }
                else if (up && down && upLeft)
                {
                    pTile.Name = "Coast37";
                }
                else if (downLeft && down && upRight)
                {
                    pTile.Name = "Coast38";
                }
                else if (upLeft && upRight && downRight)
                {
                    pTile.Name = "Coast39";
                }
                else if (down && downLeft && up)
                {
                    pTile.Name = "Coast40";
                }
                else if (downLeft && upLeft && upRight)
                {
                    pTile.Name = "Coast41";
                }
                else if (downRight && upLeft && down)
                {
                    pTile.Name = "Coast42";
                }
                else if (down && up && upRight)
                {
                    pTile.Name = "Coast43";
                }
                else if (downLeft && downRight && upRight)
                {
                    pTile.Name = "Coast44";
                }
                else if (up && downRight && upLeft)
                {
                    pTile.Name = "Coast45";
                }
                break;
            case 4:
                if (upLeft && down && upRight && downRight)
                {
                    pTile.Name = "Coast19";
                }
                else if (down && upRight && downRight && up)
                {
                    pTile.Name = "Coast20";
                }
                else if (upRight && downRight && up && downLeft)
                {
                    pTile.Name = "Coast21";
                }
                else if (downRight && up && downLeft && upLeft)
                {
                    pTile.Name = "Coast22";
                }
                else if (up && downLeft && upLeft && down)
                {
                    pTile.Name = "Coast23";
                }
                else if (downLeft && upLeft && down && upRight)
                {
                    pTile.Name = "Coast24";
                }
                else if (downLeft && up && downRight && down)
                {
                    pTile.Name = "Coast46";
                }
                else if (up && downLeft && upLeft && upRight)
                {
                    pTile.Name = "Coast47";
                }
                else if (downRight && downLeft && upLeft && down)
                {
                    pTile.Name = "Coast48";
                }
                else if (up && upLeft && upRight && down)
                {
                    pTile.Name = "Coast49";
                }
                else if (downLeft && downRight && upRight && down)
                {
                    pTile.Name = "Coast50";
                }
                else if (upLeft && upRight && downRight && up)
                {
                    pTile.Name = "Coast51";
                }
                else if (up && downLeft && down && upRight)
                {
                    pTile.Name = "Coast52";
                }
                else if (up && downRight && down && upLeft)
                {
                    pTile.Name = "Coast53";
                }
                else if (downLeft && upLeft && downRight && upRight)
                {
                    pTile.Name = "Coast63";
                }
                break;
            case 5:
                if (down && upRight && downRight && downLeft && upLeft)
                {
                    pTile.Name = "Coast25";
                }
                else if (down && upRight && downRight && up && upLeft)
                {
                    pTile.Name = "Coast26";
                }
                else if (down && upRight && downRight && up && downLeft)
                {
                    pTile.Name = "Coast27";
                }
                else if (upRight && downRight && up && downLeft && upLeft)
                {
                    pTile.Name = "Coast28";
                }
                else if (down && downRight && up && downLeft && upLeft)
                {
                    pTile.Name = "Coast29";
                }
                else if (down && upRight && up && downLeft && upLeft)
                {
                    pTile.Name = "Coast30";
                }
                break;
            case 6:
                pTile.Name = "Lake";
                break;
        }
        // The editor's selected tile copies the final name so the editor display matches pTile,
        // again without checking that both are the same tile.
        if (MainMenu.isEditor && MapEditorGO.selectedTile != null)
        {
            MapEditorGO.selectedTile.Name = pTile.Name;
        }
    }

    /// <summary>
    /// Returns the centre tile and every tile within p_radius neighbour steps, using a
    /// breadth-first search. Radius 0 and 1 skip the search. Distance follows the neighbour lists,
    /// so wraparound on a circular map counts as adjacency. A negative radius returns only the
    /// centre. Beyond radius 1 the order of the list is not defined, because it comes from a
    /// HashSet.
    /// </summary>
    public static List<Tile> GetAllTilesInRadiusAround(Tile p_centerTile, int p_radius)
    {
        if (p_radius == 0)
        {
            return new List<Tile> { p_centerTile };
        }
        if (p_radius == 1)
        {
            List<Tile> neighbourTiles = new List<Tile>(p_centerTile.neighbours.Count + 1);
            neighbourTiles.Add(p_centerTile);
            neighbourTiles.AddRange(p_centerTile.neighbours);
            return neighbourTiles;
        }

        // BFS
        HashSet<Tile> visitedTiles = new HashSet<Tile> { p_centerTile };
        // Each queue entry carries its depth, so the search can stop expanding once a tile is
        // p_radius steps from the centre.
        Queue<(Tile tile, int depth)> bfsQueue = new Queue<(Tile tile, int depth)>();
        bfsQueue.Enqueue((p_centerTile, 0));

        while (bfsQueue.Count > 0)
        {
            (Tile currentTile, int currentDepth) = bfsQueue.Dequeue();
            
            foreach (Tile neighbourTile in currentTile.neighbours)
            {
                // Tiles are marked as visited when they are queued, not when they leave the queue,
                // so each tile is queued at most once, at the smallest depth at which
                // breadth-first order reaches it.
                if (neighbourTile != p_centerTile && visitedTiles.Contains(neighbourTile) == false)
                {
                    int newDepth = currentDepth + 1;
                    if (newDepth <= p_radius)
                    {
                        visitedTiles.Add(neighbourTile);
                        bfsQueue.Enqueue((neighbourTile, newDepth));
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }

        return visitedTiles.ToList();
    }

    // Allow us to check if a tile is inside the X tile radius (lazy)
    public static bool IsTileInsideRadius(Tile p_tileCheck, Tile p_sourceTile, int p_radius)
    {
        // Same reach as GetAllTilesInRadiusAround, but it stops as soon as the target is seen and
        // builds no list. Visits are tracked in a flat bool array indexed y * sizeX + x, so every
        // position must lie inside the map size.
        if (p_radius == 0)
        {
            return p_tileCheck == p_sourceTile;
        }
        if (p_radius == 1)
        {
            foreach (Tile nTile in p_sourceTile.neighbours)
            {
                if(nTile == p_tileCheck)
                {
                    return true;
                }
            }
            return false;
        }

        int sizeX = GameData.GetInstance().map.SizeX;
        int sizeY = GameData.GetInstance().map.SizeY;

        bool[] visited = new bool[sizeX * sizeY];

        Queue<(Tile Tile, int Distance)> bfsQueueCheck = new Queue<(Tile, int)>();
        bfsQueueCheck.Enqueue((p_sourceTile, 0));

        // The source tile is marked before the loop so that paths leading back to it are never
        // queued again.
        int iSource = p_sourceTile.PosY * sizeX + p_sourceTile.PosX;
        visited[iSource] = true;

        while (bfsQueueCheck.Count > 0)
        {
            (Tile currentTile, int dist) = bfsQueueCheck.Dequeue();

            if (currentTile == p_tileCheck) //Check
            {
                return true;
            }

            // Tiles at the radius are not expanded. A neighbour equal to the target is accepted
            // when it is reached from a tile at a distance below the radius, which means it lies
            // at most p_radius steps away.
            if (dist >= p_radius) continue;

            foreach (Tile neighbour in currentTile.neighbours)
            {
                int iN = neighbour.PosY * sizeX + neighbour.PosX;

                if (neighbour == p_tileCheck)
                {
                    return true;
                }

                if (!visited[iN])
                {
                    visited[iN] = true;
                    bfsQueueCheck.Enqueue((neighbour, dist + 1));
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Uses the arithmetic hex distance instead of a search, so it costs nothing per tile but takes
    /// no account of wraparound on a circular map. Note the parameter order: the source comes
    /// first, the opposite of IsTileInsideRadius.
    /// </summary>
    public static bool IsTileInsideRadiusSimplified(Tile p_sourceTile, Tile p_tileCheck, int p_radius)
    {
        return GetHeuristicDistance(p_sourceTile, p_tileCheck) <= p_radius;
    }

    /// <summary>
    /// Converts offset coordinates to axial (q, r) with r = y - (x + (x &amp; 1)) / 2. For example,
    /// (3,4) gives r = 4 - (3 + 1) / 2 = 2. This keeps every neighbour from GetAllTilesNeighbours
    /// at distance 1.
    /// </summary>
    private static (int q, int r) ConvertToAxial(Tile tile)
    {
        int q = tile.PosX;
        int r = tile.PosY - ((tile.PosX + (tile.PosX & 1)) >> 1);
        return (q, r);
    }

    /// <summary>
    /// Hex distance between two tiles, ignoring what is on the map. It is half the sum of the
    /// absolute differences in q, r and q + r.
    /// </summary>
    public static int GetHeuristicDistance(Tile tileA, Tile tileB)
    {
        (int qA, int rA) = ConvertToAxial(tileA);
        (int qB, int rB) = ConvertToAxial(tileB);

        // Example: (0,0) to (3,4) converts to axial (0,0) and (3,2), giving (3 + 5 + 2) / 2 = 5,
        // which matches a five-step path through the neighbour lists.
        return (Mathf.Abs(qA - qB) + Mathf.Abs((qA + rA) - (qB + rB)) + Mathf.Abs(rA - rB)) / 2;
    }

    /// <summary>
    /// Finds the template tile with the same Season and Name, searching official tiles first and
    /// then tiles from active mods. The first match wins, so an official tile hides a mod tile with
    /// the same name and season. GetAllTiles builds the whole list again on every call.
    /// </summary>
    public static Tile GetOriginalTile(Tile p_tileInstance)
    {
        foreach (Tile customTile in GetAllTiles())
        {
            if (p_tileInstance.Season == customTile.Season)
            {
                // Tiles at low production or with a destroyed bridge carry " destroyed" in their
                // name, so that text is removed before comparing with the template name.
                if (p_tileInstance.NumberOfTurnsAtLowProd > 0 || p_tileInstance.IsBridgeDestroyed)
                {
                    if (p_tileInstance.Name.Replace(" destroyed", string.Empty) == customTile.Name)
                    {
                        return customTile;
                    }
                }
                else
                {
                    if (p_tileInstance.Name == customTile.Name)
                    {
                        return customTile;
                    }
                }
            }
        }

        return p_tileInstance; // Return itself if it is a tile from mods that are not activated.
    }

    /// <summary>
    /// Numbers connected regions of the map, separately for land, sea and river, by starting
    /// FloodFill from each tile that has no index of that kind yet. Numbers start at 0 for each
    /// kind and rise in scan order, column by column. Only null indices are filled, so indices from
    /// an earlier run are kept, and neighbour lists must already be built.
    /// </summary>
    public static void AssignGeographicalAreas()
    {
        Map instance = GameData.GetInstance().map;

        Tile currentTile;
        int sizeX = instance.SizeX;
        int sizeY = instance.SizeY;

        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        short currentLandArea = 0;
        short currentSeaArea = 0;
        short currentRiverArea = 0;

        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                currentTile = tilesTable[x, y];

                switch(currentTile.enumType)
                {
                    // Sea tiles start sea areas. A sea tile can also receive a land index through
                    // a bridge or a river index from a river fill, because those fills cross sea
                    // tiles too.
                    case TileTypes.SEA:
                        if(currentTile.seaAreaIndex != null)
                        {
                            // continue inside the switch moves on to the next y, which has the
                            // same effect as break here.
                            continue;
                        }

                        FloodFill(currentTile, currentSeaArea, FloodFillType.SEA);
                        currentSeaArea++;
                        break;
                    case TileTypes.RIVER:
                        if (currentTile.riverAreaIndex != null)
                        {
                            continue;
                        }

                        FloodFill(currentTile, currentRiverArea, FloodFillType.RIVER);
                        currentRiverArea++;
                        break;
                    // Every tile type other than sea and river starts a land area, including
                    // harbours and cities.
                    default:
                        if (currentTile.landAreaIndex == null)
                        {
                            FloodFill(currentTile, currentLandArea, FloodFillType.LAND);
                            currentLandArea++;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Breadth-first fill. It writes p_index into the field chosen by p_floodFillType, first on the
    /// start tile and then on every tile reachable through neighbours allowed for that kind. A tile
    /// that already has an index of that kind stops the spread, so numbered regions never merge.
    /// The start tile's own type is not checked, only its neighbours' types.
    /// </summary>
    private static void FloodFill(Tile p_startTile, short p_index, FloodFillType p_floodFillType)
    {
        Queue<Tile> bfsQueue = new Queue<Tile>();
        bfsQueue.Enqueue(p_startTile);

        switch(p_floodFillType)
        {
            case FloodFillType.LAND:
                p_startTile.landAreaIndex = p_index;
                break;
            case FloodFillType.SEA:
                p_startTile.seaAreaIndex = p_index;
                break;
            case FloodFillType.RIVER:
                p_startTile.riverAreaIndex = p_index;
                break;
        }

        while (bfsQueue.Count > 0)
        {
            Tile currentTile = bfsQueue.Dequeue();

            foreach (Tile neighbor in currentTile.neighbours)
            {
                switch (p_floodFillType)
                {
                    case FloodFillType.LAND:
                        // Land spreads into any tile that is not sea, and also into sea tiles that
                        // are bridges.
                        if (neighbor.enumType != TileTypes.SEA || neighbor.Bridge)
                        {
                            if (neighbor.landAreaIndex == null)
                            {
                                neighbor.landAreaIndex = p_index;
                                bfsQueue.Enqueue(neighbor);
                            }
                        }
                        break;
                    case FloodFillType.SEA:
                        // Sea spreads through sea and harbour tiles only.
                        if (neighbor.enumType == TileTypes.SEA || neighbor.enumType == TileTypes.HARBOUR)
                        {
                            if (neighbor.seaAreaIndex == null)
                            {
                                neighbor.seaAreaIndex = p_index;
                                bfsQueue.Enqueue(neighbor);
                            }
                        }
                        break;
                    case FloodFillType.RIVER:
                        // River spreads through sea, river, harbour, city and bridge tiles, so a
                        // river connects to the sea it reaches and passes through cities in its
                        // way.
                        if (neighbor.enumType == TileTypes.SEA
                            || neighbor.enumType == TileTypes.RIVER
                            || neighbor.enumType == TileTypes.HARBOUR
                            || neighbor.enumType == TileTypes.CITY
                            || neighbor.Bridge)
                        {
                            if (neighbor.riverAreaIndex == null)
                            {
                                neighbor.riverAreaIndex = p_index;
                                bfsQueue.Enqueue(neighbor);
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Reapplies template properties to every map tile. It looks up Name plus Season first in the
    /// official tiles, then in the custom tiles from active mods; among mods, a later mod replaces
    /// an earlier one with the same key. It also works out the frozen state from the current date
    /// and forces frozen tiles to the Winter season after the lookup, so the lookup still uses the
    /// tile's stored season.
    /// </summary>
    public static void UpdateTilesData(bool p_nonDestructive)
    {
        Dictionary<string, Tile> customTiles = new Dictionary<string, Tile>();
        // ToDictionary throws on a repeated key, so official tiles must be unique by Name plus
        // Season.
        Dictionary<string, Tile> officialTiles = OfficialTiles.GetInstance().ListOfOfficialTiles.ToDictionary(t => t.Name + t.Season, t => t);

        foreach (Mod mod in MainMenu.activeMods)
        {
            foreach (Tile customTile in mod.customTiles.ListOfCustomTiles)
            {
                customTiles[customTile.Name + customTile.Season] = customTile;
            }
        }

        Map instance = GameData.GetInstance().map;

        int sizeX = instance.SizeX;
        int sizeY = instance.SizeY;

        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        // Winter is worked out from the map's current date before any tile is read, so every tile
        // uses the same frozen state.
        instance.SetIsWinterBasedOnCurrentDate();

        bool frostIsActivated = instance.IsWinter && instance.AllowSnowInWinter;

        for (short i = 0; i < sizeX; i++)
        {
            for (short j = 0; j < sizeY; j++)
            {
                Tile tileInstance = tilesTable[i, j];

                string tileToFindKey;

                // While a tile is at low production, " destroyed" is removed from the lookup key
                // only; the tile's Name itself is left unchanged.
                if (tileInstance.NumberOfTurnsAtLowProd > 0)
                {
                    tileToFindKey = tileInstance.Name.Replace(" destroyed", "") + tileInstance.Season;
                }
                else
                {
                    tileToFindKey = tileInstance.Name + tileInstance.Season;
                }

                // Coast31 is renamed Lake after the key has been built, so this pass still looks
                // up the template under the old name.
                if (tileInstance.Name == "Coast31")
                {
                    tileInstance.Name = "Lake";
                }

                // Freezing requires winter by date, snow allowed in winter, and the tile's own
                // CanFreezeInWinter. isFrozen is worked out again on every call.
                tileInstance.isFrozen = frostIsActivated && tileInstance.CanFreezeInWinter;

                // Tiles with no template under their key keep their current properties; only the
                // frozen state and the Season below still apply.
                if (officialTiles.TryGetValue(tileToFindKey, out Tile matchingTile))
                {
                    UpdateTileProperties(tileInstance, matchingTile, p_nonDestructive);
                }
                else if (customTiles.TryGetValue(tileToFindKey, out Tile matchingCustomTile))
                {
                    UpdateTileProperties(tileInstance, matchingCustomTile, p_nonDestructive);
                }

                if (tileInstance.isFrozen)
                {
                    tileInstance.Season = "Winter";
                }

                // Runs after every field above has been set for this tile.
                tileInstance.SetRuntimeOptimizations();
            }
        }
    }


    /// <summary>
    /// Copies template fields onto a map tile. Name, Season and position are left alone. With
    /// p_nonDestructive, nonzero editor overrides for income and manpower replace the template
    /// values; a zero means no override.
    /// </summary>
    public static void UpdateTileProperties(Tile p_targetTile, Tile p_sourceTile, bool p_nonDestructive = true)
    {
        p_targetTile.Type = p_sourceTile.Type;
        p_targetTile.FilterType = p_sourceTile.FilterType;
        p_targetTile.MPCost = p_sourceTile.MPCost;
        p_targetTile.DamageModificator = p_sourceTile.DamageModificator;
        p_targetTile.MoneyReward = p_sourceTile.MoneyReward;
        p_targetTile.MoneyProductionPerTurn = p_sourceTile.MoneyProductionPerTurn;
        p_targetTile.OccupiedMoneyProductionPerTurn = p_sourceTile.OccupiedMoneyProductionPerTurn;
        p_targetTile.Manpower = p_sourceTile.Manpower;
        p_targetTile.OccupiedManpower = p_sourceTile.OccupiedManpower;
        p_targetTile.IsReinforcementTile = p_sourceTile.IsReinforcementTile;
        p_targetTile.IsOfficial = p_sourceTile.IsOfficial;
        p_targetTile.Railroad = p_sourceTile.Railroad;
        p_targetTile.Bridge = p_sourceTile.Bridge;
        p_targetTile.Capturable = p_sourceTile.Capturable;

        // Editor stuff

        if (p_nonDestructive)
        {
            if (p_targetTile.EditorOverwrite_income != 0)
            {
                p_targetTile.MoneyProductionPerTurn = p_targetTile.EditorOverwrite_income;
            }
            if (p_targetTile.EditorOverwrite_manpower != 0)
            {
                p_targetTile.Manpower = p_targetTile.EditorOverwrite_manpower;
            }
        }
    }

    /// <summary>
    /// Builds every tile's neighbour list and stores its grid position. Even columns link sideways
    /// to rows y and y + 1, odd columns to y - 1 and y, and on a CircularMap the first and last
    /// columns link to each other. This must run before any method that walks neighbours or reads
    /// PosX or PosY. Neighbours are not stored in a fixed direction order, so SetAutoCoasts works
    /// out directions from positions.
    /// </summary>
    public static void GetAllTilesNeighbours()
    {
        int sizeX = GameData.GetInstance().map.SizeX;
        int sizeY = GameData.GetInstance().map.SizeY;

        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        bool circularMap = GameData.GetInstance().map.CircularMap;

        for (short x = 0; x < sizeX; x++)
        {
            for (short y = 0; y < sizeY; y++)
            {
                tilesTable[x, y].neighbours = new List<Tile>();
                tilesTable[x, y].PosX = x;
                tilesTable[x, y].PosY = y;

                //Basic four cases

                if (y != sizeY - 1)
                {
                    // Up and down neighbours in the same column, skipped at the top and bottom
                    // rows.
                    tilesTable[x, y].neighbours.Add(tilesTable[x, y + 1]);
                }
                if (y != 0)
                {
                    tilesTable[x, y].neighbours.Add(tilesTable[x, y - 1]);
                }

                // Column parity decides which rows the side neighbours are on. On a circular map,
                // the wrap branches link column 0 to column sizeX - 1 and back.
                if (x % 2 == 0)
                {
                    if (y != sizeY - 1)
                    {
                        if (x != 0)
                        {
                            tilesTable[x, y].neighbours.Add(tilesTable[x - 1, y + 1]);
                        }
                        else if (circularMap && x == 0)
                        {
                            tilesTable[x, y].neighbours.Add(tilesTable[sizeX - 1, y + 1]);
                        }
                    }

                    if (y != sizeY - 1)
                    {
                        if (x != sizeX - 1)
                        {
                            tilesTable[x, y].neighbours.Add(tilesTable[x + 1, y + 1]);
                        }
                        else if (circularMap && x == sizeX - 1)
                        {
                            tilesTable[x, y].neighbours.Add(tilesTable[0, y + 1]);
                        }
                    }

                    if (x != 0)             //Left neighbor
                    {
                        tilesTable[x, y].neighbours.Add(tilesTable[x - 1, y]);
                    }
                    else if (circularMap && x == 0)
                    {
                        tilesTable[x, y].neighbours.Add(tilesTable[sizeX - 1, y]);
                    }

                    if (x != sizeX - 1)            //Right neighbor
                    {
                        tilesTable[x, y].neighbours.Add(tilesTable[x + 1, y]);
                    }
                    else if (circularMap && x == sizeX - 1)
                    {
                        tilesTable[x, y].neighbours.Add(tilesTable[0, y]);
                    }
                }
                else
                {
                    if (x != 0)             //Left neighbor
                    {
                        tilesTable[x, y].neighbours.Add(tilesTable[x - 1, y]);
                    }
                    else if (circularMap && x == 0)
                    {
                        tilesTable[x, y].neighbours.Add(tilesTable[sizeX - 1, y]);
                    }

                    if (x != sizeX - 1)            //Right neighbor
                    {
                        tilesTable[x, y].neighbours.Add(tilesTable[x + 1, y]);
                    }
                    else if (circularMap && x == sizeX - 1)
                    {
                        tilesTable[x, y].neighbours.Add(tilesTable[0, y]);
                    }

                    if (x != 0 && y != 0)
                    {
                        tilesTable[x, y].neighbours.Add(tilesTable[x - 1, y - 1]);
                    }
                    else if (circularMap && x == 0)
                    {
                        tilesTable[x, y].neighbours.Add(tilesTable[sizeX - 1, y - 1]);
                    }

                    if (y != 0)
                    {
                        if (x != sizeX - 1)
                        {
                            tilesTable[x, y].neighbours.Add(tilesTable[x + 1, y - 1]);
                        }
                        else if (circularMap && x == sizeX - 1)
                        {
                            tilesTable[x, y].neighbours.Add(tilesTable[0, y - 1]);
                        }
                    }
                }

                // The count is cached as a byte; this layout gives each tile at most six
                // neighbours.
                tilesTable[x, y].amountOfNeighbours = (byte)tilesTable[x, y].neighbours.Count();
            }
        }
    }

    /// <summary>
    /// Same serialisation as ConvertObjectToByteArray but without compression, so its output is not
    /// suitable for ConvertByteArrayToObject, which decompresses first.
    /// </summary>
    public static byte[] ObjectToByteArray(object gameData)
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (var ms = new MemoryStream())
        {
            bf.Serialize(ms, gameData);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Shows manpower in thousands or millions, cutting off extra decimals rather than rounding.
    /// Examples: 1234 gives 1.23 K, 56789 gives 56.7 K, 456789 gives 456 K, and 2345678 gives 2.34
    /// M. Values below 10000 keep two decimals in both of the first two branches. Exactly 1000000
    /// falls to the last branch and shows 1000 K.
    /// </summary>
    public static string GetManpowerForUI(int p_manpowerValue)
    {
        if (Mathf.Abs(p_manpowerValue) < 1000)
        {
            return Truncate(p_manpowerValue / 1000f, 2) + " K";
        }
        else if (Mathf.Abs(p_manpowerValue) < 10000)
        {
            return Truncate(p_manpowerValue / 1000f, 2) + " K";
        }
        else if (Mathf.Abs(p_manpowerValue) < 100000)
        {
            return Truncate(p_manpowerValue / 1000f, 1) + " K";
        }
        else if (Mathf.Abs(p_manpowerValue) > 1000000)
        {
            return Truncate((p_manpowerValue / 1000000f), 2) + " M";
        }
        else
        {
            return Truncate(p_manpowerValue / 1000f, 0) + " K";
        }
    }

    /// <summary>
    /// Cuts a value to the given number of decimals, toward zero; for example, Truncate(-1.239f, 2)
    /// gives -1.23. The work is done in double and the result is converted back to float.
    /// </summary>
    public static float Truncate(float value, int digits)
    {
        double mult = Math.Pow(10.0, digits);
        double result = Math.Truncate(mult * value) / mult;
        return (float)result;
    }

    /// <summary>
    /// Binary megabytes, that is bytes divided by 1048576, with two decimals and the current
    /// culture's decimal separator.
    /// </summary>
    public static string GetSizeInMB(byte[] byteArray)
    {
        decimal dec = byteArray.Length;
        decimal sizeInMb = (dec / 1048576);

        return sizeInMb.ToString("F2") + " MB";
    }

    #region Mod loader

    /// <summary>
    /// Starts a full reload of mods. It stops the instance's coroutines, rebuilds the Workshop
    /// list, destroys earlier modded sprites and clips, empties every modded list, then starts
    /// CR_LoadContent. Needs Awake to have run. The static modded lists must exist before the first
    /// call, because they are walked before being replaced.
    /// </summary>
    public static void LoadAllMods()
    {
        // Stopping first keeps two loads from adding into the same lists at once. It also cancels
        // any tile highlight in progress, since that runs on the same instance.
        instance.StopAllCoroutines();

        workshopMods = new Dictionary<string, string>();

        // Only the loaded count is reset here; the total is reset at the start of the coroutine.
        numberOfFilesLoaded = 0;

        GetListOfSubscribedItemsPaths();

        // Sprites and clips from the previous load are destroyed before their lists are replaced,
        // so nothing elsewhere in the game should keep references to them across a reload.
        foreach (Sprite image in MainMenu.moddedUnitsGraphics)
        {
            Destroy(image);
        }

        foreach (Sprite image in MainMenu.moddedTilesGraphics)
        {
            Destroy(image);
        }

        foreach (Sprite image in MainMenu.moddedHeroesGraphics)
        {
            Destroy(image);
        }

        foreach (AudioClip music in MainMenu.moddedMusics)
        {
            Destroy(music);
        }

        foreach (AudioClip sound in MainMenu.moddedAttackSounds)
        {
            Destroy(sound);
        }

        foreach (AudioClip sound in MainMenu.moddedMovementSounds)
        {
            Destroy(sound);
        }

        MainMenu.activeMods = new List<Mod>();

        MainMenu.moddedMaps = new List<FileInfo>();
        MainMenu.moddedVideos = new List<FileInfo>();
        MainMenu.moddedMusics = new List<AudioClip>();
        MainMenu.moddedAttackSounds = new List<AudioClip>();
        MainMenu.moddedMovementSounds = new List<AudioClip>();
        MainMenu.moddedTilesGraphics = new List<Sprite>();
        MainMenu.moddedUnitsGraphics = new List<Sprite>();
        MainMenu.moddedHeroesGraphics = new List<Sprite>();
        MainMenu.moddedWallpapers = new List<FileInfo>();

        // Forces a collection now that the old lists and destroyed objects are no longer
        // referenced.
        GC.Collect();

        instance.StartCoroutine(instance.CR_LoadContent());
    }
    #endregion LoadMod

    /// <summary>
    /// Fills workshopMods with the install folder of every Steam Workshop item the user is
    /// subscribed to, keyed by item ID. It does nothing when Steam is not ready or in the demo.
    /// workshopMods must already exist, and Dictionary.Add throws if an ID appears twice.
    /// </summary>
    public static void GetListOfSubscribedItemsPaths()
    {
        if(SteamManager.IsSteamReady == false || MainMenu.isDemo == true)
        {
            return;
        }

        // The array is sized from the subscription count, and GetSubscribedItems then fills at
        // most that many entries.
        PublishedFileId_t[] m_rgPublishedFileId = new PublishedFileId_t[SteamUGC.GetNumSubscribedItems()];

        SteamUGC.GetSubscribedItems(m_rgPublishedFileId, (uint)m_rgPublishedFileId.Length);

        ulong punSizeOnDisk = 0;

        string pchFolder = string.Empty;

        uint punTimeStamp = 0;

        foreach (PublishedFileId_t id in m_rgPublishedFileId)
        {
            PublishedFileId_t modId = id;
            // 1024 is the size of the folder-path buffer passed to Steam. The folder text returned
            // is stored as it is.
            SteamUGC.GetItemInstallInfo(modId, out punSizeOnDisk, out pchFolder, 1024, out punTimeStamp);

            workshopMods.Add(modId.m_PublishedFileId.ToString(), pchFolder);
        }

        // The achievement is unlocked whenever at least one subscription exists, whether or not
        // the item is enabled.
        if(workshopMods.Count > 0)
        {
            SteamManager.UnlockAchievement("Subscribe mod");
        }
    }
    
    /// <summary>
    /// Coroutine that loads every enabled mod: local folders under persistentDataPath/MODS and
    /// subscribed Workshop folders whose IDs are in the player's mod list. Each top-level folder is
    /// handled by its name. Maps, wallpapers and videos are kept as file references, sounds and
    /// images are decoded into Unity objects, and data files are deserialised into the Mod. Each
    /// mod then runs LoadMod and joins activeMods. Afterwards it releases the loading flag,
    /// rebuilds the country list, refreshes the menu and reapplies modded stats.
    /// </summary>
    private IEnumerator CR_LoadContent()
    {
        numberOfFilesToLoad = 0;

        // Waits for Unity to unload assets that nothing references any more, such as those
        // destroyed in LoadAllMods.
        yield return Resources.UnloadUnusedAssets();

        Dictionary<string, string> modsAvailableForLoading = new Dictionary<string, string>();

        // A local mod is loaded when its folder name is in the player's list and the folder exists
        // on disk. Dictionary.Add throws if a local folder name and an enabled Workshop ID are
        // equal.
        foreach (string modPath in PlayerSettings.GetInstance().ListOfMods)
        {
            if(Directory.Exists(Application.persistentDataPath + "/MODS/" + modPath))
            {
                modsAvailableForLoading.Add(modPath, Application.persistentDataPath + "/MODS/" + modPath);
                // The total counts files with an allowed extension across all subfolders. The
                // folder handlers count only the files they accept, so the two counts are worked
                // out separately and need not end up equal.
                numberOfFilesToLoad += Directory.GetFiles(Application.persistentDataPath + "/MODS/" + modPath, "*", SearchOption.AllDirectories).Where(s => authorizedExtensionsForModding.Contains(Path.GetExtension(s))).Count();
            }
        }
        foreach (KeyValuePair<string, string> keyValue in workshopMods)
        {
            if (keyValue.Value != null && PlayerSettings.GetInstance().ListOfMods.Contains(keyValue.Key))
            {
                modsAvailableForLoading.Add(keyValue.Key, keyValue.Value);
                numberOfFilesToLoad += Directory.GetFiles(keyValue.Value, "*", SearchOption.AllDirectories).Where(s => authorizedExtensionsForModding.Contains(Path.GetExtension(s))).Count();
            }
        }
        // Loading is flagged whenever there are files to load or any subscribed Workshop items,
        // even if none of the Workshop items is enabled.
        if (numberOfFilesToLoad > 0 || workshopMods.Count > 0)
        {
            isContentBeingLoaded = true; // Lock itself until it is all loaded
        }
        else
        {
            isContentBeingLoaded = false;
        }

        Rect tilesGraphicsSize = new Rect(0, 0, 200, 100);
        Rect unitsGraphicsSize = new Rect(0, 0, 1024, 1024);
        Rect unitsGraphicsSize1258 = new Rect(0, 0, 1258, 1258);
        Rect tilesRect = new Rect(0, 0, 2000, 2000);
        Rect tilesRectNATOSize = new Rect(0, 0, 2000, 1730);
        Rect heroRect = new Rect(0, 0, 213, 308);
        Vector2 centerPivot = new Vector2(0.5f, 0.5f);

        // One formatter, using GameTypesBinder, is reused for every data file of every mod.
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Binder = new GameTypesBinder();

        foreach (KeyValuePair<string, string> files in modsAvailableForLoading)
        {
            // A mod is named after its local folder name or its Workshop ID; FindModByName
            // compares against that name.
            Mod currentMod = new Mod(files.Key);
            currentMod.installLocation = files.Value;

            DirectoryInfo modDirectoryInfo = new DirectoryInfo(files.Value);

            // Only the direct subfolders of the mod root are read. Loose files at the root are
            // ignored.
            foreach (DirectoryInfo rootModDirectory in modDirectoryInfo.GetDirectories())
            {
                // This file list is not recursive. The wallpaper, video, music and data folders
                // only take files at their top level, while maps, sounds and graphics search their
                // subfolders too.
                FileInfo[] subDirectoryFiles = rootModDirectory.GetFiles();

                switch (rootModDirectory.Name)
                {
                    case MAPS:
                        {
                            // Maps are searched recursively. Only files ending exactly in .sav are
                            // kept, and they are stored as FileInfo without being read.
                            string[] mapFilesFullPath = Directory.GetFiles(rootModDirectory.FullName, "*", SearchOption.AllDirectories);

                            for (int i = 0; i < mapFilesFullPath.Length; i++)
                            {
                                FileInfo activeFile = new FileInfo(mapFilesFullPath[i]);

                                if (activeFile.Extension != ".sav")
                                {
                                    continue;
                                }

                                if (activeFile.Extension.ToLower() == ".sav")
                                {
                                    numberOfFilesLoaded++;
                                    contentBeingLoaded = activeFile.Name;
                                    MainMenu.moddedMaps.Add(activeFile);
                                }
                            }
                        }
                        break;
                    case WALLPAPERS:
                        {
                            for (int i = 0; i < subDirectoryFiles.Length; i++)
                            {
                                FileInfo activeFile = subDirectoryFiles[i];

                                // Wallpapers are recorded as files only; they are decoded later by
                                // the menu code.
                                if (activeFile.Extension.ToLower() == ".png" || activeFile.Extension.ToLower() == ".jpg" || activeFile.Extension.ToLower() == ".jpeg")
                                {
                                    numberOfFilesLoaded++;
                                    contentBeingLoaded = activeFile.Name;
                                    MainMenu.moddedWallpapers.Add(activeFile);
                                }
                            }
                        }
                        break;
                    case VIDEOS:
                        {
                            for (int i = 0; i < subDirectoryFiles.Length; i++)
                            {
                                FileInfo activeFile = subDirectoryFiles[i];

                                if (activeFile.Extension.ToLower() == ".mp4")
                                {
                                    numberOfFilesLoaded++;
                                    contentBeingLoaded = activeFile.Name;
                                    MainMenu.moddedVideos.Add(activeFile);
                                }
                            }
                        }
                        break;
                    case SOUNDS:
                        {
                            DirectoryInfo[] rootSubDirectories = rootModDirectory.GetDirectories();

                            for (int i = 0; i < rootSubDirectories.Length; i++)
                            {
                                // Only the Movement and Attack subfolders of Sounds are read, each
                                // one recursively. Files that are not .wav or .ogg show a format
                                // message, except .DS_Store files, which are skipped without a
                                // message.
                                if (rootSubDirectories[i].Name == MOVEMENT)
                                {
                                    string[] filesFullPath = Directory.GetFiles(rootSubDirectories[i].FullName, "*", SearchOption.AllDirectories);

                                    for (int fileIndex = 0; fileIndex < filesFullPath.Length; fileIndex++)
                                    {
                                        FileInfo activeFile = new FileInfo(filesFullPath[fileIndex]);

                                        if (activeFile.Extension.ToLower() != ".wav" && activeFile.Extension.ToLower() != ".ogg")
                                        {
                                            if (activeFile.Name != ".DS_Store")
                                            {
                                                UIManager.ShowMessage("Format error, needs to be .ogg or .wav : " + activeFile.Name, 2f);
                                            }
                                            continue;
                                        }

                                        numberOfFilesLoaded++;
                                        contentBeingLoaded = activeFile.Name;
                                        UnityWebRequest webRequest = UnityWebRequestMultimedia.GetAudioClip("file://" + activeFile.FullName, (activeFile.Extension == ".wav" ? AudioType.WAV : AudioType.OGGVORBIS));
                                        // Yielding on the request lets frames keep running while
                                        // the clip loads. A clip that fails to decode is skipped
                                        // by the null check below.
                                        yield return webRequest.SendWebRequest();

                                        AudioClip sound = DownloadHandlerAudioClip.GetContent(webRequest);

                                        if (sound != null)
                                        {
                                            // The clip is named after the file without its
                                            // extension; GetMovementSound matches on that name.
                                            sound.name = Path.GetFileNameWithoutExtension(activeFile.FullName);
                                            MainMenu.moddedMovementSounds.Add(sound);
                                        }
                                    }
                                }
                                else if (rootSubDirectories[i].Name == ATTACK)
                                {
                                    string[] filesFullPath = Directory.GetFiles(rootSubDirectories[i].FullName, "*", SearchOption.AllDirectories);

                                    for (int fileIndex = 0; fileIndex < filesFullPath.Length; fileIndex++)
                                    {
                                        FileInfo activeFile = new FileInfo(filesFullPath[fileIndex]);

                                        if (activeFile.Extension.ToLower() != ".wav" && activeFile.Extension.ToLower() != ".ogg")
                                        {
                                            if (activeFile.Name != ".DS_Store")
                                            {
                                                UIManager.ShowMessage("Format error, needs to be .ogg or .wav : " + activeFile.Name, 2f);
                                            }
                                            continue;
                                        }

                                        numberOfFilesLoaded++;
                                        contentBeingLoaded = activeFile.Name;
                                        UnityWebRequest webRequest = UnityWebRequestMultimedia.GetAudioClip("file://" + activeFile.FullName, (activeFile.Extension == ".wav" ? AudioType.WAV : AudioType.OGGVORBIS));
                                        yield return webRequest.SendWebRequest();

                                        AudioClip sound = DownloadHandlerAudioClip.GetContent(webRequest);

                                        if (sound != null)
                                        {
                                            sound.name = Path.GetFileNameWithoutExtension(activeFile.FullName);
                                            MainMenu.moddedAttackSounds.Add(sound);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case MUSICS:
                        {
                            for (int i = 0; i < subDirectoryFiles.Length; i++)
                            {
                                FileInfo activeFile = subDirectoryFiles[i];

                                // Music is read only from the top level of the Musics folder, with
                                // the same format rule and message as sounds.
                                if (activeFile.Extension.ToLower() != ".wav" && activeFile.Extension.ToLower() != ".ogg")
                                {
                                    if (activeFile.Name != ".DS_Store")
                                    {
                                        UIManager.ShowMessage("Format error, needs to be .ogg or .wav : " + activeFile.Name, 2f);
                                    }
                                    continue;
                                }

                                numberOfFilesLoaded++;
                                contentBeingLoaded = activeFile.Name;
                                UnityWebRequest webRequest = UnityWebRequestMultimedia.GetAudioClip("file://" + activeFile.FullName, (activeFile.Extension == ".wav" ? AudioType.WAV : AudioType.OGGVORBIS));
                                yield return webRequest.SendWebRequest();

                                AudioClip music = DownloadHandlerAudioClip.GetContent(webRequest);

                                if (music != null)
                                {
                                    music.name = Path.GetFileNameWithoutExtension(activeFile.FullName);
                                    MainMenu.moddedMusics.Add(music);
                                }
                            }
                        }
                        break;
                    case CUSTOM_HEROES:
                        {
                            for (int i = 0; i < subDirectoryFiles.Length; i++)
                            {
                                FileInfo activeFile = subDirectoryFiles[i];

                                // Each .txt file in the folder is deserialised in turn into the
                                // same Mod field, so when there are several files the last one
                                // that loads wins. A failure shows a message and the loop carries
                                // on with the next file.
                                if (activeFile.Extension.ToLower() == ".txt")
                                {
                                    try
                                    {
                                        numberOfFilesLoaded++;
                                        contentBeingLoaded = activeFile.Name;
                                        FileStream fileStream = File.Open(activeFile.FullName, FileMode.Open);
                                        currentMod.moddedHeroes = (ModdedHeroes)binaryFormatter.Deserialize(fileStream);
                                        // The source path is stored with the loaded data, next to
                                        // the object that came from it.
                                        currentMod.moddedHeroes.fileLocation = activeFile.FullName;
                                        fileStream.Close();
                                    }
                                    catch
                                    {
                                        UIManager.ShowMessage("Couldn't load : " + activeFile.Name + " from " + rootModDirectory.Name + " folder.", 2f);
                                    }
                                }
                            }
                        }
                        break;
                    case CUSTOM_COUNTRIES:
                        {
                            for (int i = 0; i < subDirectoryFiles.Length; i++)
                            {
                                FileInfo activeFile = subDirectoryFiles[i];

                                if (activeFile.Extension.ToLower() == ".txt")
                                {
                                    try
                                    {
                                        numberOfFilesLoaded++;
                                        contentBeingLoaded = activeFile.Name;
                                        FileStream fileStream = File.Open(activeFile.FullName, FileMode.Open);
                                        currentMod.customCountries = (CustomCountries)binaryFormatter.Deserialize(fileStream);
                                        currentMod.customCountries.fileLocation = activeFile.FullName;
                                        fileStream.Close();
                                    }
                                    catch
                                    {
                                        UIManager.ShowMessage("Couldn't load : " + activeFile.Name + " from " + rootModDirectory.Name + " folder.", 2f);
                                    }
                                }
                            }
                        }
                        break;
                    case CUSTOM_UNITS:
                        {
                            for (int i = 0; i < subDirectoryFiles.Length; i++)
                            {
                                FileInfo activeFile = subDirectoryFiles[i];

                                if (activeFile.Extension.ToLower() == ".txt")
                                {
                                    try
                                    {
                                        numberOfFilesLoaded++;
                                        contentBeingLoaded = activeFile.Name;
                                        FileStream fileStream = File.Open(activeFile.FullName, FileMode.Open);
                                        currentMod.customUnits = (CustomUnits)binaryFormatter.Deserialize(fileStream);
                                        currentMod.customUnits.fileLocation = activeFile.FullName;
                                        fileStream.Close();
                                    }
                                    catch
                                    {
                                        UIManager.ShowMessage("Couldn't load : " + activeFile.Name + " from " + rootModDirectory.Name + " folder.", 2f);
                                    }
                                }
                            }
                        }
                        break;
                    case CUSTOM_TILES:
                        {
                            for (int i = 0; i < subDirectoryFiles.Length; i++)
                            {
                                FileInfo activeFile = subDirectoryFiles[i];

                                if (activeFile.Extension.ToLower() == ".txt")
                                {
                                    try
                                    {
                                        numberOfFilesLoaded++;
                                        contentBeingLoaded = activeFile.Name;
                                        FileStream fileStream = File.Open(activeFile.FullName, FileMode.Open);
                                        currentMod.customTiles = (CustomTiles)binaryFormatter.Deserialize(fileStream);
                                        currentMod.customTiles.fileLocation = activeFile.FullName;
                                        fileStream.Close();
                                    }
                                    catch
                                    {
                                        UIManager.ShowMessage("Couldn't load : " + activeFile.Name + " from " + rootModDirectory.Name + " folder.", 2f);
                                    }
                                }
                            }
                        }
                        break;
                    case MODIFIED_BASE_UNITS:
                        {
                            for (int i = 0; i < subDirectoryFiles.Length; i++)
                            {
                                FileInfo activeFile = subDirectoryFiles[i];

                                if (activeFile.Extension.ToLower() == ".txt")
                                {
                                    try
                                    {
                                        numberOfFilesLoaded++;
                                        contentBeingLoaded = activeFile.Name;
                                        FileStream fileStream = File.Open(activeFile.FullName, FileMode.Open);
                                        currentMod.modifiedBaseUnits = (ModifiedBaseUnits)binaryFormatter.Deserialize(fileStream);
                                        currentMod.modifiedBaseUnits.fileLocation = activeFile.FullName;
                                        fileStream.Close();
                                    }
                                    catch
                                    {
                                        UIManager.ShowMessage("Couldn't load : " + activeFile.Name + " from " + rootModDirectory.Name + " folder.", 2f);
                                    }
                                }
                            }
                        }
                        break;
                    case MODIFIED_BASE_TILES:
                        {
                            for (int i = 0; i < subDirectoryFiles.Length; i++)
                            {
                                FileInfo activeFile = subDirectoryFiles[i];

                                if (activeFile.Extension.ToLower() == ".txt")
                                {
                                    try
                                    {
                                        numberOfFilesLoaded++;
                                        contentBeingLoaded = activeFile.Name;
                                        FileStream fileStream = File.Open(activeFile.FullName, FileMode.Open);
                                        currentMod.modifiedBaseTiles = (ModifiedBaseTiles)binaryFormatter.Deserialize(fileStream);
                                        currentMod.modifiedBaseTiles.fileLocation = activeFile.FullName;
                                        fileStream.Close();
                                    }
                                    catch
                                    {
                                        UIManager.ShowMessage("Couldn't load : " + activeFile.Name + " from " + rootModDirectory.Name + " folder.", 2f);
                                    }
                                }
                            }
                        }
                        break;
                    case GRAPHICS:
                        {
                            DirectoryInfo[] graphicsDirectories = rootModDirectory.GetDirectories();

                            for (int i = 0; i < graphicsDirectories.Length; i++)
                            {
                                DirectoryInfo[] subSubDirectories = graphicsDirectories[i].GetDirectories();

                                // Graphics/Units, Tiles and Heroes each hold subfolders that are
                                // searched recursively. Each sprite is named after its file's
                                // immediate folder, a space, and the file name without extension.
                                // For example, Units/Poland/Tank.png becomes "Poland Tank", the
                                // key GetUnitSprite compares against.
                                if (graphicsDirectories[i].Name == UNITS)
                                {
                                    for (int directoryIndex = 0; directoryIndex < subSubDirectories.Length; directoryIndex++)
                                    {
                                        string[] filesFullPath = Directory.GetFiles(subSubDirectories[directoryIndex].FullName, "*", SearchOption.AllDirectories);

                                        for (int fileIndex = 0; fileIndex < filesFullPath.Length; fileIndex++)
                                        {
                                            FileInfo activeFile = new FileInfo(filesFullPath[fileIndex]);

                                            if (activeFile.Extension.ToLower() == ".jpg" || activeFile.Extension.ToLower() == ".jpeg" || activeFile.Extension.ToLower() == ".png")
                                            {
                                                numberOfFilesLoaded++;
                                                contentBeingLoaded = activeFile.Name;
                                                Texture2D loadedTexture = null;
                                                byte[] fileData = File.ReadAllBytes(activeFile.FullName);
                                                // LoadImage replaces the texture's size with the
                                                // decoded image's, so the 1024 size is only a
                                                // starting value. If decoding fails, the file name
                                                // is logged and a second attempt is made with an
                                                // RGBAHalf texture.
                                                loadedTexture = new Texture2D(1024, 1024, TextureFormat.DXT5, false);
                                                bool canLoadImage = loadedTexture.LoadImage(fileData);
                                                if (canLoadImage == false)
                                                {
                                                    Debug.LogError(activeFile.Name);
                                                    loadedTexture = new Texture2D(1024, 1024, TextureFormat.RGBAHalf, false);
                                                    loadedTexture.LoadImage(fileData);
                                                }
                                                
                                                // Yielding one frame per image spreads the decoding
                                                // over several frames instead of stalling a single
                                                // one.
                                                yield return null;
                                                // Compress(false) converts the texture to a
                                                // GPU-compressed format at normal quality to reduce
                                                // memory.
                                                loadedTexture.Compress(false);

                                                // The sprite covers the whole image, with a centre
                                                // pivot and 100 pixels per unit.
                                                Sprite image = Sprite.Create(loadedTexture, new Rect(0, 0, loadedTexture.width, loadedTexture.height), centerPivot, 100.0f);
                                                image.name = activeFile.Directory.Name + " " + GetFileNameWithoutExtension(activeFile);
                                                MainMenu.moddedUnitsGraphics.Add(image);
                                            }
                                        }
                                    }
                                }
                                else if (graphicsDirectories[i].Name == TILES)
                                {
                                    for (int directoryIndex = 0; directoryIndex < subSubDirectories.Length; directoryIndex++)
                                    {
                                        string[] filesFullPath = Directory.GetFiles(subSubDirectories[directoryIndex].FullName, "*", SearchOption.AllDirectories);

                                        for (int fileIndex = 0; fileIndex < filesFullPath.Length; fileIndex++)
                                        {
                                            FileInfo activeFile = new FileInfo(filesFullPath[fileIndex]);

                                            if (activeFile.Extension.ToLower() == ".jpg" || activeFile.Extension.ToLower() == ".jpeg" || activeFile.Extension.ToLower() == ".png")
                                            {
                                                numberOfFilesLoaded++;
                                                contentBeingLoaded = activeFile.Name;
                                                Texture2D loadedTexture = null;
                                                byte[] fileData = File.ReadAllBytes(activeFile.FullName);
                                                loadedTexture = new Texture2D(2000, 2000, TextureFormat.DXT5, false);
                                                bool canLoadImage = loadedTexture.LoadImage(fileData);
                                                if(canLoadImage == false)
                                                {
                                                    Debug.LogError(activeFile.Name);
                                                    loadedTexture = new Texture2D(2000, 2000, TextureFormat.RGBAHalf, false);
                                                    loadedTexture.LoadImage(fileData);
                                                }

                                                yield return null;

                                                loadedTexture.Compress(false);

                                                Sprite image; 

                                                // Tiles use 330 pixels per unit. An image exactly
                                                // 2000 pixels high gets the fixed 2000 by 2000
                                                // rectangle, which needs the image to be at least
                                                // 2000 wide. Any other height uses the image's own
                                                // size.
                                                if (loadedTexture.height != 2000)
                                                {
                                                    image = Sprite.Create(loadedTexture, new Rect(0, 0, loadedTexture.width, loadedTexture.height), centerPivot, 330.0f);
                                                }
                                                else
                                                {
                                                    image = Sprite.Create(loadedTexture, tilesRect, centerPivot, 330.0f);
                                                }

                                                image.name = activeFile.Directory.Name + " " + GetFileNameWithoutExtension(activeFile);
                                                MainMenu.moddedTilesGraphics.Add(image);
                                            }
                                        }
                                    }
                                }
                                else if (graphicsDirectories[i].Name == HEROES)
                                {
                                    for (int directoryIndex = 0; directoryIndex < subSubDirectories.Length; directoryIndex++)
                                    {
                                        string[] filesFullPath = Directory.GetFiles(subSubDirectories[directoryIndex].FullName, "*", SearchOption.AllDirectories);

                                        for (int fileIndex = 0; fileIndex < filesFullPath.Length; fileIndex++)
                                        {
                                            FileInfo activeFile = new FileInfo(filesFullPath[fileIndex]);

                                            if (activeFile.Extension.ToLower() == ".jpg" || activeFile.Extension.ToLower() == ".jpeg" || activeFile.Extension.ToLower() == ".png")
                                            {
                                                numberOfFilesLoaded++;
                                                contentBeingLoaded = activeFile.Name;
                                                Texture2D loadedTexture = null;
                                                byte[] fileData = File.ReadAllBytes(activeFile.FullName);
                                                // Hero images are decoded into an RGB24 texture with
                                                // no retry. The sprite covers the full image
                                                // whatever its size.
                                                loadedTexture = new Texture2D(213, 308, TextureFormat.RGB24, false);
                                                loadedTexture.LoadImage(fileData);
                                                yield return null;
                                                loadedTexture.Compress(false);

                                                Sprite image = null;

                                                if (loadedTexture.width != heroRect.width || loadedTexture.height != heroRect.height)
                                                {
                                                    image = Sprite.Create(loadedTexture, new Rect(0, 0, loadedTexture.width, loadedTexture.height), centerPivot, 100.0f);
                                                }
                                                else
                                                {
                                                    image = Sprite.Create(loadedTexture, heroRect, centerPivot, 100.0f);
                                                }

                                                image.name = activeFile.Directory.Name + " " + GetFileNameWithoutExtension(activeFile);
                                                MainMenu.moddedHeroesGraphics.Add(image);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            
            // LoadMod runs after every folder has been read, so it sees all the fields set above.
            currentMod.LoadMod();

            MainMenu.activeMods.Add(currentMod);
        }

        // GenerateListOfCountries and the two stat updates must follow the loop, because they read
        // customCountries, modifiedBaseUnits and modifiedBaseTiles from activeMods.
        isContentBeingLoaded = false;
        hasLoadedAllMods = true;
        GenerateListOfCountries();
        MainMenu.instance.ChangeWallpaperVideo();
        // With modded wallpapers the menu starts its wallpaper coroutine; otherwise the base
        // wallpaper is restored, replacing any modded image from a previous load.
        if (MainMenu.moddedWallpapers.Count > 0)
        {
            MainMenu.instance.StartCoroutine(MainMenu.instance.ChangeWallpaper());
        }
        else
        {
            MainMenu.instance.wallpaper_Image.sprite = MainMenu.baseWallpaper_sprite;
        }

        MainMenu.instance.PlayRandomModdedMusic();

        UpdateUnitsStatsFromModsChanges();
        UpdateTilesStatsFromModsChanges();
    }

    /// <summary>
    /// Reloads the original official unit list and points OfficialUnits at it. It then overwrites
    /// each official unit that matches a modded entry by name and country. Because every call
    /// starts from a fresh load, disabling a mod also removes its changes. When several mods change
    /// the same unit, the later one in activeMods wins, since every match is applied in order.
    /// </summary>
    public static void UpdateUnitsStatsFromModsChanges()
    {
        OfficialUnitsORIGINAL.Load();
        OfficialUnits.GetInstance().ListOfficialUnits = OfficialUnitsORIGINAL.GetInstance().units;

        List<Unit> moddedUnits = GetModdedUnistsStatsChanges();
        // No modified units from any mod leaves the freshly loaded official list unchanged.
        if (moddedUnits.Count == 0)
        {
            return;
        }

        for (int i = 0; i < OfficialUnits.GetInstance().ListOfficialUnits.Count; i++)
        {
            for (int j = 0; j < moddedUnits.Count; j++)
            {
                if (OfficialUnits.GetInstance().ListOfficialUnits[i].Name == moddedUnits[j].Name && OfficialUnits.GetInstance().ListOfficialUnits[i].Country == moddedUnits[j].Country)
                {
                    // Name and Country are the match keys, so these two assignments leave their
                    // values as they were.
                    OfficialUnits.GetInstance().ListOfficialUnits[i].Name = moddedUnits[j].Name;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].Country = moddedUnits[j].Country;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].ProductionYear = moddedUnits[j].ProductionYear;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].ProductionMonth = moddedUnits[j].ProductionMonth;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].EndUseYear = moddedUnits[j].EndUseYear;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].Type = moddedUnits[j].Type;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].FilterType = moddedUnits[j].FilterType;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].MovementSound = moddedUnits[j].MovementSound;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].AttackSound = moddedUnits[j].AttackSound;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].AllowedRotation = moddedUnits[j].AllowedRotation;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].MaxPurchaseTime = moddedUnits[j].MaxPurchaseTime;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].ProgressiveCost = moddedUnits[j].ProgressiveCost;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].SoftDamage = moddedUnits[j].SoftDamage;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].HardDamage = moddedUnits[j].HardDamage;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].AirDamage = moddedUnits[j].AirDamage;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CustomCost = moddedUnits[j].CustomCost;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CustomManpowerCost = moddedUnits[j].CustomManpowerCost;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CustomTurnProduction = moddedUnits[j].CustomTurnProduction;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].Armour = moddedUnits[j].Armour;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].Range = moddedUnits[j].Range;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].Visibility = moddedUnits[j].Visibility;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].MaxAmmo = moddedUnits[j].MaxAmmo;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].MaxHP = moddedUnits[j].MaxHP;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].MaxMP = moddedUnits[j].MaxMP;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].MaxAutonomy = moddedUnits[j].MaxAutonomy;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CanCarryDropTank = moddedUnits[j].CanCarryDropTank;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CanCarryBombs = moddedUnits[j].CanCarryBombs;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CanCarryTorpedo = moddedUnits[j].CanCarryTorpedo;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CanCarryRockets = moddedUnits[j].CanCarryRockets;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CanCarryABomb = moddedUnits[j].CanCarryABomb;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsCarrier = moddedUnits[j].IsCarrier;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CanBeRefueledOnCarrier = moddedUnits[j].CanBeRefueledOnCarrier;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsSubmarine = moddedUnits[j].IsSubmarine;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].HasFlamethrower = moddedUnits[j].HasFlamethrower;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsArmouredTrain = moddedUnits[j].IsArmouredTrain;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsParatrooper = moddedUnits[j].IsParatrooper;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsRecon = moddedUnits[j].IsRecon;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsDestroyer = moddedUnits[j].IsDestroyer;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsCatapultPlane = moddedUnits[j].IsCatapultPlane;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsCommander = moddedUnits[j].IsCommander;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsPrototype = moddedUnits[j].IsPrototype;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsSupplyShip = moddedUnits[j].IsSupplyShip;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsRADAR = moddedUnits[j].IsRADAR;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].HasSonar = moddedUnits[j].HasSonar;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsSupplyDepot = moddedUnits[j].IsSupplyDepot;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsPartisans = moddedUnits[j].IsPartisans;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsMissile = moddedUnits[j].IsMissile;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsLaunchSite = moddedUnits[j].IsLaunchSite;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsMineFlail = moddedUnits[j].IsMineFlail;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsCavalry = moddedUnits[j].IsCavalry;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsPatrolBoat = moddedUnits[j].IsPatrolBoat;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsConvoy = moddedUnits[j].IsConvoy;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].BuiltByEngineers = moddedUnits[j].BuiltByEngineers;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsArmourObstacle = moddedUnits[j].IsArmourObstacle;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].IsPontoonBridge = moddedUnits[j].IsPontoonBridge;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CustomUpkeepValue = moddedUnits[j].CustomUpkeepValue;

                    // Booleans
                    OfficialUnits.GetInstance().ListOfficialUnits[i].NoCapture = moddedUnits[j].NoCapture;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].PermanentDeath = moddedUnits[j].PermanentDeath;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].AIPurchaseChanceOverride = moddedUnits[j].AIPurchaseChanceOverride;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].ImmuneToWinterDamage = moddedUnits[j].ImmuneToWinterDamage;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CanAttackShips = moddedUnits[j].CanAttackShips;
                    OfficialUnits.GetInstance().ListOfficialUnits[i].CommanderTargets = moddedUnits[j].CommanderTargets;
                }
            }
        }
    }

    /// <summary>
    /// Same reload-and-overwrite process for tiles, matched by Name and Season. The later mod in
    /// activeMods wins when two mods change the same tile.
    /// </summary>
    public static void UpdateTilesStatsFromModsChanges()
    {
        OfficialTilesORIGINAL.Load();
        OfficialTiles.GetInstance().ListOfOfficialTiles = OfficialTilesORIGINAL.GetInstance().tiles;

        List<Tile> moddedTiles = GetModdedTilesStatsChanges();
        if (moddedTiles.Count == 0)
        {
            return;
        }

        for (int i = 0; i < OfficialTiles.GetInstance().ListOfOfficialTiles.Count; i++)
        {
            for (int j = 0; j < moddedTiles.Count; j++)
            {
                if (OfficialTiles.GetInstance().ListOfOfficialTiles[i].Name == moddedTiles[j].Name && OfficialTiles.GetInstance().ListOfOfficialTiles[i].Season == moddedTiles[j].Season)
                {
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].Name = moddedTiles[j].Name;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].Season = moddedTiles[j].Season;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].Type = moddedTiles[j].Type;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].FilterType = moddedTiles[j].FilterType;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].MoneyReward = moddedTiles[j].MoneyReward;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].MoneyProductionPerTurn = moddedTiles[j].MoneyProductionPerTurn;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].OccupiedMoneyProductionPerTurn = moddedTiles[j].OccupiedMoneyProductionPerTurn;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].Manpower = moddedTiles[j].Manpower;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].OccupiedManpower = moddedTiles[j].OccupiedManpower;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].MPCost = moddedTiles[j].MPCost;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].DamageModificator = moddedTiles[j].DamageModificator;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].Bridge = moddedTiles[j].Bridge;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].Railroad = moddedTiles[j].Railroad;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].Capturable = moddedTiles[j].Capturable;
                    OfficialTiles.GetInstance().ListOfOfficialTiles[i].IsReinforcementTile = moddedTiles[j].IsReinforcementTile;
                }
            }
        }
    }

    /// <summary>
    /// Gathers the modified base units from every active mod, in mod order. Mods without that data
    /// contribute nothing.
    /// </summary>
    public static List<Unit> GetModdedUnistsStatsChanges()
    {
        List<Unit> modifiedUnitsFromAllMods = new List<Unit>();

        foreach (Mod mod in MainMenu.activeMods)
        {
            if (mod.modifiedBaseUnits != null)
            {
                modifiedUnitsFromAllMods.AddRange(mod.modifiedBaseUnits.Units);
            }
        }

        return modifiedUnitsFromAllMods;
    }

    /// <summary>
    /// Gathers the values of each mod's modified-tile dictionary, in mod order; the order within
    /// one mod follows that dictionary.
    /// </summary>
    public static List<Tile> GetModdedTilesStatsChanges()
    {
        List<Tile> modifiedTilesFromAllMods = new List<Tile>();

        foreach (Mod mod in MainMenu.activeMods)
        {
            if (mod.modifiedBaseTiles != null)
            {
                modifiedTilesFromAllMods.AddRange(mod.modifiedBaseTiles.tiles.Values.ToList());
            }
        }

        return modifiedTilesFromAllMods;
    }

    /// <summary>
    /// Official units first, then each active mod's custom units in mod order. Entries that share a
    /// name are all kept.
    /// </summary>
    public static List<Unit> GetAllUnits()
    {
        List<Unit> allUnitsFromAllMods = new List<Unit>();

        allUnitsFromAllMods.AddRange(OfficialUnits.GetInstance().ListOfficialUnits);

        foreach (Mod mod in MainMenu.activeMods)
        {
            if (mod.customUnits != null)
            {
                allUnitsFromAllMods.AddRange(mod.customUnits.ListOfCustomUnits);
            }
        }

        return allUnitsFromAllMods;
    }


    /// <summary>
    /// Heroes come only from mods; there is no official list here.
    /// </summary>
    public static List<Hero> GetAllHeroes()
    {
        List<Hero> allHeroesFromAllMods = new List<Hero>();

        foreach (Mod mod in MainMenu.activeMods)
        {
            if (mod.moddedHeroes != null)
            {
                allHeroesFromAllMods.AddRange(mod.moddedHeroes.heroes);
            }
        }

        return allHeroesFromAllMods;
    }

    /// <summary>
    /// Like GetAllUnits but without the official units.
    /// </summary>
    public static List<Unit> GetModdedUnits()
    {
        List<Unit> moddedUnitsFromAllMods = new List<Unit>();

        foreach (Mod mod in MainMenu.activeMods)
        {
            if (mod.customUnits != null)
            {
                moddedUnitsFromAllMods.AddRange(mod.customUnits.ListOfCustomUnits);
            }
        }

        return moddedUnitsFromAllMods;
    }

    /// <summary>
    /// Official tiles first, then each active mod's custom tiles. GetOriginalTile relies on this
    /// order to prefer official templates.
    /// </summary>
    public static List<Tile> GetAllTiles()
    {
        List<Tile> allTilesFromAllMods = new List<Tile>();

        allTilesFromAllMods.AddRange(OfficialTiles.GetInstance().ListOfOfficialTiles);

        foreach (Mod mod in MainMenu.activeMods)
        {
            if (mod.customTiles != null)
            {
                allTilesFromAllMods.AddRange(mod.customTiles.ListOfCustomTiles);
            }
        }

        return allTilesFromAllMods;
    }

    /// <summary>
    /// Every active mod needs a non-null moddedHeroes, because Save is called on each one without a
    /// check.
    /// </summary>
    public static void SaveHeroesAllMods()
    {
        foreach (Mod mod in MainMenu.activeMods)
        {
            mod.moddedHeroes.Save();
        }
    }
    /// <summary>
    /// Every active mod needs both customUnits and modifiedBaseUnits to be non-null, because Save
    /// is called on each one without a check.
    /// </summary>
    public static void SaveUnitsAllMods()
    {
        foreach (Mod mod in MainMenu.activeMods)
        {
            mod.customUnits.Save();
            mod.modifiedBaseUnits.Save();
        }
    }
    /// <summary>
    /// Every active mod needs both customTiles and modifiedBaseTiles to be non-null, because Save
    /// is called on each one without a check.
    /// </summary>
    public static void SaveTilesAllMods()
    {
        foreach (Mod mod in MainMenu.activeMods)
        {
            mod.customTiles.Save();
            mod.modifiedBaseTiles.Save();
        }
    }
    /// <summary>
    /// Every active mod needs a non-null customCountries, because Save is called on each one
    /// without a check.
    /// </summary>
    public static void SaveCountriesAllMods()
    {
        foreach (Mod mod in MainMenu.activeMods)
        {
            mod.customCountries.Save();
        }
    }

    /// <summary>
    /// First active mod with that exact name, or null when none has it.
    /// </summary>
    public static Mod FindModByName(string modName)
    {
        foreach (Mod mod in MainMenu.activeMods)
        {
            if (mod.name == modName)
            {
                return mod;
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the full country list: the built-in names plus every custom country from active
    /// mods, with no duplicates, sorted, and with None put first. moddedCountries holds only names
    /// that mods define, sorted, and GetLocalizedCountry uses it to skip translation. A mod country
    /// that shares a built-in name is still listed as modded.
    /// </summary>
    public static void GenerateListOfCountries()
    {
        MainMenu.moddedCountries = new List<string>();

        List<string> countriesList = new List<string>();

        countriesList.Add("Nazi Germany");
        countriesList.Add("Soviet Union");
        countriesList.Add("USA");
        countriesList.Add("Croatia");
        countriesList.Add("France");
        countriesList.Add("Poland");
        countriesList.Add("Greece");
        countriesList.Add("Finland");
        countriesList.Add("Romania");
        countriesList.Add("Bulgaria");
        countriesList.Add("Hungary");
        countriesList.Add("Iceland");
        countriesList.Add("Italy");
        countriesList.Add("Australia");
        countriesList.Add("Canada");
        countriesList.Add("Great Britain");
        countriesList.Add("Yugoslavia");
        countriesList.Add("Belgium");
        countriesList.Add("Netherlands");
        countriesList.Add("Luxembourg");
        countriesList.Add("Switzerland");
        countriesList.Add("Sweden");
        countriesList.Add("Japan");
        countriesList.Add("Norway");
        countriesList.Add("Spain");
        countriesList.Add("Spanish Republic");
        countriesList.Add("Denmark");
        countriesList.Add("Turkey");
        countriesList.Add("China");
        countriesList.Add("Slovakia");
        countriesList.Add("New Zealand");
        countriesList.Add("British Raj");
        countriesList.Add("Vichy France");
        countriesList.Add("Mongolia");
        countriesList.Add("Thailand");
        countriesList.Add("Portugal");
        countriesList.Add("Ireland");
        countriesList.Add("Philippines");
        countriesList.Add("Iran");
        countriesList.Add("Iraq");
        countriesList.Add("Saudi Arabia");
        countriesList.Add("Latvia");
        countriesList.Add("Lithuania");
        countriesList.Add("Estonia");
        countriesList.Add("Manchukuo");
        countriesList.Add("Communist China");
        countriesList.Add("Neutral");

        MainMenu.listOfAllCountries = countriesList;

        // Mods are read in activeMods order. Both Contains checks stop a country named by several
        // mods from being listed twice.
        foreach (Mod mod in MainMenu.activeMods)
        {
            if (mod.customCountries != null)
            {
                foreach(string country in mod.customCountries.ListOfCustomCountries)
                {
                    if (!MainMenu.listOfAllCountries.Contains(country))
                    {
                        MainMenu.listOfAllCountries.Add(country);
                    }
                    if (!MainMenu.moddedCountries.Contains(country))
                    {
                        MainMenu.moddedCountries.Add(country);
                    }
                }
            }
        }

        // Sort uses the current culture's string comparison. None is inserted after sorting, so it
        // always stays first.
        MainMenu.listOfAllCountries.Sort();
        MainMenu.listOfAllCountries.Insert(0, "None");

        MainMenu.moddedCountries.Sort();
    }

    /// <summary>
    /// Sum of every file's size under the folder, in binary megabytes, that is bytes divided by
    /// 1024 twice, returned without rounding.
    /// </summary>
    public static double GetDirectorySize(string directoryPath)
    {
        string[] files = Directory.GetFiles(directoryPath, "*", SearchOption.AllDirectories);

        long totalSize = 0;
        foreach (string file in files)
        {
            var info = new FileInfo(file);
            totalSize += info.Length;
        }

        return totalSize / 1024.0 / 1024.0;
    }

    /// <summary>
    /// Base value plus the per-rank amount for each rank above 1. For example, base 10 with 2 per
    /// rank at rank 3 gives 10 + 6 - 2 = 14; rank 1 gives the base alone.
    /// </summary>
    public static int GetMaxCoreUnitsNumber(Player player)
    {
        return GameData.GetInstance().map.BaseCoreUnitValue + GameData.GetInstance().map.NumberOfNewCoreUnitPerRank * player.Rank - GameData.GetInstance().map.NumberOfNewCoreUnitPerRank;
    }

    /// <summary>
    /// Replaces any open confirmation window with a new one made from the prefab. It parents the
    /// window to the current scene's UI by build index and stretches it over the parent. Yes runs
    /// action and then closes the window; No only closes it. Returns the new window.
    /// </summary>
    public static GameObject ShowConfirmationWindow(string text, Action action)
    {
        Destroy(activeConfirmationWindow);
        activeConfirmationWindow = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Confirmation window")) as GameObject;
        activeConfirmationWindow.name = "Confirmation window";

        // Scenes with build index 0 and 2 parent the window to the object named UI, and index 1
        // uses UIManager's parent. In any other scene the window stays without a parent.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            activeConfirmationWindow.transform.SetParent(GameObject.Find("UI").transform);
        }
        else if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            activeConfirmationWindow.transform.SetParent(UIManager.instance.UI_parent);
        }
        else if (SceneManager.GetActiveScene().buildIndex == 2)
        {
            activeConfirmationWindow.transform.SetParent(GameObject.Find("UI").transform);
        }

        // The anchors stretch the window over its parent, and both corner offsets are set to one.
        activeConfirmationWindow.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        activeConfirmationWindow.GetComponent<RectTransform>().anchorMax = Vector2.one;
        activeConfirmationWindow.GetComponent<RectTransform>().offsetMin = Vector2.one;
        activeConfirmationWindow.GetComponent<RectTransform>().offsetMax = Vector2.one;
        activeConfirmationWindow.transform.localScale = Vector3.one;

        // Without a ConfirmationWindowGO on the prefab, the window is shown with no text and no
        // button wiring.
        if (activeConfirmationWindow.TryGetComponent(out ConfirmationWindowGO confWindow))
        {
            confWindow.description_text.text = text;

            // Click listeners run in the order they were added, so action runs before the window
            // closes. The close handlers read the static field when clicked, so they close
            // whatever window is active at that moment.
            confWindow.yes_button.onClick.AddListener(delegate
            {
                action.Invoke();
            });
            confWindow.yes_button.onClick.AddListener(delegate
            {
                CloseConfirmationWindow(activeConfirmationWindow);
            });
            confWindow.no_button.onClick.AddListener(delegate
            {
                CloseConfirmationWindow(activeConfirmationWindow);
            });
        }

        return activeConfirmationWindow;
    }

    /// <summary>
    /// Returns silently for null. Otherwise it plays the click sound and destroys the window; the
    /// static field is not cleared here.
    /// </summary>
    public static void CloseConfirmationWindow(GameObject p_confirmationWindow)
    {
        if (p_confirmationWindow == null)
        {
            return;
        }
        SoundManager.instance.UI_Source.PlayOneShot(GetUISound("Click"));
        Destroy(p_confirmationWindow);
    }

    /// <summary>
    /// Any modded unit sprite whose name contains both the player's country and Flag is used, with
    /// the substrings matched anywhere in the name. Otherwise Flags/Country is loaded from
    /// Resources, then Flags/Null.
    /// </summary>
    public static Sprite GetFlagSprite(Player p_player)
    {
        Sprite flag = null;

        if (string.IsNullOrEmpty(p_player.Country) == false)
        {
            foreach (Sprite moddedUnitSprite in MainMenu.moddedUnitsGraphics)
            {
                if (moddedUnitSprite.name.Contains(p_player.Country)
                    && moddedUnitSprite.name.Contains("Flag"))
                {
                    return moddedUnitSprite;
                }
            }
        }

        // flag is always null when this line is reached, because a modded match returns straight
        // away.
        if (flag == null)
        {
            flag = Resources.Load<Sprite>("Flags/" + p_player.Country);
            if (flag == null)
            {
                flag = Resources.Load<Sprite>("Flags/Null");
            }
        }

        return flag;
    }

    /// <summary>
    /// Same lookup rules as the Player overload, keyed by a country name. A null or empty name
    /// skips the modded search.
    /// </summary>
    public static Sprite GetFlagSprite(string p_country)
    {
        Sprite flag = null;

        if (string.IsNullOrEmpty(p_country) == false)
        {
            foreach (Sprite moddedUnitSprite in MainMenu.moddedUnitsGraphics)
            {
                if (moddedUnitSprite.name.Contains(p_country)
                    && moddedUnitSprite.name.Contains("Flag"))
                {
                    return moddedUnitSprite;
                }
            }
        }

        if (flag == null)
        {
            flag = Resources.Load<Sprite>("Flags/" + p_country);
            if (flag == null)
            {
                flag = Resources.Load<Sprite>("Flags/Null");
            }
        }

        return flag;
    }

    /// <summary>
    /// Saves a PNG named after the local time into a Screenshots folder under persistentDataPath,
    /// at three times the screen resolution. Two captures within the same second get the same name.
    /// </summary>
    public static void MakeScreenshot()
    {
        string screenShotName = "Screenshot_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";

        ScreenCapture.CaptureScreenshot(Application.persistentDataPath + "/Screenshots/" + screenShotName, 3);
    }

    /// <summary>
    /// Whole-month difference of unit date minus current date, ignoring the day. For example, a
    /// unit date in March of year Y + 1 against a current date in November of year Y gives 12 × 1 +
    /// 3 - 11 = 4; swapped, it gives -4 unless p_absoluteValue is set.
    /// </summary>
    public static int GetMonthDifference(DateTime p_unitDate, DateTime p_currentDate, bool p_absoluteValue = false)
    {
        int variation = 12 * (p_unitDate.Year - p_currentDate.Year) + p_unitDate.Month - p_currentDate.Month;

        if (p_absoluteValue)
        {
            variation = Mathf.Abs(variation);
        }

        return variation;
    }

    /// <summary>
    /// Raycasts the mouse position against every raycaster of the current EventSystem. Any hit
    /// counts, on any object. The scene needs an EventSystem.
    /// </summary>
    public static bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);

        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        List<RaycastResult> results = new List<RaycastResult>();

        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        return results.Count > 0;
    }

    /// <summary>
    /// The coroutine runs on the shared instance, so a LoadAllMods call stops a highlight that is
    /// still running.
    /// </summary>
    public static void HighlightTile(TileGO p_tileGO)
    {
        instance.StartCoroutine(CR_HighlightTile(p_tileGO));
    }

    /// <summary>
    /// After 0.3 seconds, shows a ring over the tile at a fixed z, fades it in over 0.5 seconds and
    /// out over 0.5 seconds, then destroys it. Each call creates its own ring, so highlights can
    /// overlap.
    /// </summary>
    private static IEnumerator CR_HighlightTile(TileGO p_tileGO)
    {
        yield return new WaitForSeconds(0.3f);

        GameObject highlightObject = Instantiate(Resources.Load<GameObject>("Prefabs/Highlight ring")) as GameObject;
        highlightObject.transform.position = new Vector3(p_tileGO.transform.position.x, p_tileGO.transform.position.y, -0.48f);

        float currentTime = 0;

        // Fade in
        while (currentTime < 0.5f)
        {
            // Progress goes from 0 toward 1 as the loop advances. The colour is set exactly after
            // each loop, because the last frame can stop short of 1.
            float progressPosition = currentTime / 0.5f;
            highlightObject.GetComponent<SpriteRenderer>().color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, progressPosition);
            yield return null;
            currentTime += Time.deltaTime;
        }

        highlightObject.GetComponent<SpriteRenderer>().color = Color.white;
        currentTime = 0;

        // Fade out
        while (currentTime < 0.5f)
        {
            float progressPosition = currentTime / 0.5f;
            highlightObject.GetComponent<SpriteRenderer>().color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), progressPosition);
            yield return null;
            currentTime += Time.deltaTime;
        }

        highlightObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

        // The ring is destroyed after the fade-out, so nothing is left behind once the highlight
        // finishes.
        Destroy(highlightObject);
    }

    /// <summary>
    /// Name without extension, the form the mod loader uses when naming sprites.
    /// </summary>
    public static string GetFileNameWithoutExtension(FileInfo p_fileInfo)
    {
        return Path.GetFileNameWithoutExtension(p_fileInfo.Name);
    }
}
