using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The unit model: a template of the units database, a unit in a player's reserve or on the map.
/// Written by BinaryFormatter in saves, databases and RPC payloads; unitGO and OwnerPlayer are
/// restored after a load (OwnerPlayer from OwnerName).
/// </summary>
[Serializable]
public class Unit
{
    public const byte MAX_LEVEL = 5;
    /// <summary>Total XP needed for levels 2 to 5.</summary>
    public static readonly int[] XP_PER_LEVEL = { 10, 25, 45, 70 };

    [NonSerialized] public UnitGO unitGO;
    [NonSerialized] public Player OwnerPlayer;

    // Identity
    public int ID;
    public string Name;
    public string nameToLower;
    [NonSerialized] private string _nameLowered;
    public string CustomName;
    public string ForcedCustomName;
    public string Type;
    public string OriginalType;
    public string FilterType;
    public string Country;
    public string OwnerName;
    public string AttackSound;
    public string MovementSound;
    public string CommanderTargets;
    public short CategoryID;
    public Hero Hero;
    public List<string> StuffThatHappened = new List<string>();
    public List<int[]> Waypoints = new List<int[]>();

    // Production and costs
    public short ProductionYear;
    public byte ProductionMonth;
    public short EndUseYear = 9999;
    public int Cost;
    public int CustomCost;
    public int ProgressiveCost;
    public byte MaxPurchaseTime;
    public int UpkeepValue;
    public int CustomUpkeepValue;
    public int manpowerCost;
    public int CustomManpowerCost;
    public byte TurnToProduce;
    public byte CustomTurnProduction;
    public int veterancyOptionCost;
    public short AIPurchaseChanceOverride;

    // Stats
    public byte Lvl = 1;
    public int XP;
    public int CurrHP;
    public int MaxHP;
    public int BaseMaxHP;
    public short SoftDamage;
    public short HardDamage;
    public short AirDamage;
    public short BaseSoftDamage;
    public short BaseHardDamage;
    public short BaseAirDamage;
    public short Armour;
    public short CurrAmmo;
    public short MaxAmmo;
    public short CurrAutonomy;
    public short MaxAutonomy;
    public short BaseMaxAutonomy;
    public short TampAutonomy;
    public short TampMaxAutonomy;
    public byte CurrMP;
    public byte MaxMP;
    public byte BaseMaxMP;
    public byte TampMP;
    public byte TampMaxMP;
    public byte Visibility;
    public byte BaseVisibility;
    public byte Range;
    public byte Morale;
    public byte EntrenchmentLevel;
    public byte? EntrenchmentLevelOnStart;
    public byte? HPmodifierOnScenarioStart;
    public byte ActionPoints = 2;
    public byte NumberOfTurnsUnderWater;
    public float SupplyPercentage = 100f;
    public FacingRotations FacingRotation;
    public AllowedRotations AllowedRotation;
    public AsleepStates AsleepState;

    // Turn state
    public bool HasMoved;
    public bool HasAttacked;
    public bool HasBuilt;
    public bool HasOverrun;
    public bool HasResuppliedAmmo;
    public bool HasResuppliedFuel;
    public short NumberOfTimesTheUnitMoved;
    public byte NumberOfTilesMovedDuringCurrentTurn;
    public int AttackedAmountThisTurn;
    public bool IsDead;
    public bool IsReserve;
    public bool IsOnBoat;
    public bool IsTrain;
    public bool IsSubmerged;
    public bool AutoSupplies;
    public bool IsDefensive;
    public bool NoEntrenchmentTurn1;
    public bool NoAmmoTurn1;

    // AI state
    public bool OthersNeedUsAsBridge;
    public bool OthersNeedUsAsBridgeNotArtificially;
    public bool shouldMoveOutNow;
    public bool shouldPerformDirectSwap;
    public int swapeeUnitID;
    public bool willReplaceUnitMovingOut1;
    public bool willReplaceUnitMovingOut2;

    // Records
    public int TotalDistance;
    public int TotalKill;
    public int InfantryKill;
    public int TankKill;
    public int AntitankKill;
    public int ArtilleryKill;
    public int AAKill;
    public int FighterKill;
    public int CASKill;
    public int HeavyBomberKill;
    public int BoatKill;

    // Kinds and equipment
    public bool IsCoreUnit;
    public bool IsCommander;
    public bool IsEngineers;
    public bool IsAmphibious;
    public bool NoLendLease;
    public bool NoCapture;
    public bool PermanentDeath;
    public bool ImmuneToWinterDamage;
    public bool CanAttackShips;
    public bool IsPrototype;
    public bool IsKillGoal;
    public bool IsDropable;
    public bool IsMountaineer;
    public bool IsWinterSpecialized;
    public bool IsRecon;
    public bool IsRADAR;
    public bool IsPoliticalUnit;
    public bool IsParatrooper;
    public bool IsSubmarine;
    public bool IsArmouredTrain;
    public bool IsCatapultPlane;
    public bool IsCarrier;
    public bool IsDestroyer;
    public bool IsSupplyDepot;
    public bool IsSupplyShip;
    public bool IsConvoy;
    public bool IsMineFlail;
    public bool IsMine;
    public bool IsPartisans;
    public bool IsEliteUnit;
    public bool IsPatrolBoat;
    public bool IsMissile;
    public bool IsLaunchSite;
    public bool IsCavalry;
    public bool IsPontoonBridge;
    public bool IsArmourObstacle;
    public bool IsHorsed;
    public bool IsMotorized;
    public bool IsMechanized;
    public bool BuiltByEngineers;
    public bool TileBuilding;
    public bool CoastalBattery;
    public bool CanLayMines;
    public bool CanCatapultPlanes;
    public bool CanBeRefueledOnCarrier;
    public bool CanCarryRockets;
    public bool CanCarryABomb;
    public bool CanCarryBombs;
    public bool CanCarryDropTank;
    public bool CanCarryTorpedo;
    public bool HasSonar;
    public bool HasABomb;
    public bool HasBombs;
    public bool HasTorpedo;
    public bool HasDropTank;
    public bool HasRockets;
    public bool HasFlamethrower;

    // Result of the last GetPotentialDamage call and its parts (shown by the battle preview)
    [NonSerialized] public int FinalDamage;
    [NonSerialized] public DamageTypes DamageDealingTypeForCommander;
    [NonSerialized] public int baseDamageBreakdown, heroBreakdown, veterancyBreakdown, reconBreakdown, generalBreakdown,
        flamethrowerBreakdown, politicalUnitsBreakdown, torpedoBreakdown, subVSlandingCraftBreakdown, hillBreakdown,
        HPbreakdown, moraleBreakdown, armourBreakdown, destroyerVSsubmergedSubBreakdown, entrenchmentBreakdown,
        riverBreakdown, terrainBreakdown, terrainArmouredBreakdown, mountaineerBreakdown, encirclementBreakdown,
        landingBreakdown, heavyBomberVSshipsWithoutTorpedoBreakdown, policyBreakdown, combinedArmsBreakdown,
        biomeBreakdown, repeatedAttacksBreakdown, weatherBreakdown, othersBreakdown;

    public Unit() { }

    // ---------------------------------------------------------------- identity and names

    public void GenerateNewID()
    {
        ID = UnityEngine.Random.Range(-int.MaxValue, int.MaxValue);
    }

    public void CacheUnitNameToLower()
    {
        nameToLower = Name == null ? "" : Name.ToLowerInvariant();
        _nameLowered = Name;
    }

    public string GetNameToLower()
    {
        if (nameToLower == null || !ReferenceEquals(_nameLowered, Name)) CacheUnitNameToLower();
        return nameToLower;
    }

    /// <summary>English ordinal suffix of CategoryID: 1st, 2nd, 3rd, 4th, 11th, 21st...</summary>
    public string GetSuffix()
    {
        int n = Math.Abs((int)CategoryID);
        if (n % 100 >= 11 && n % 100 <= 13) return "th";
        switch (n % 10)
        {
            case 1: return "st";
            case 2: return "nd";
            case 3: return "rd";
            default: return "th";
        }
    }

    /// <summary>The name with the unit's creation number, e.g. "3rd Infantry".</summary>
    public void SetUnitCustomName()
    {
        CustomName = CategoryID > 0 ? CategoryID + GetSuffix() + " " + Name : Name;
    }

    /// <summary>A name given by the player or the editor wins; the numbered name shows when the unit suffix setting is on.</summary>
    public string GetUnitName()
    {
        if (!string.IsNullOrEmpty(ForcedCustomName)) return ForcedCustomName;
        if (PlayerSettings.GetInstance().UnitSuffix && !string.IsNullOrEmpty(CustomName)) return CustomName;
        return Name;
    }

    public UnitCategories GetUnitCategory()
    {
        switch (FilterType)
        {
            case "FilterTank": return UnitCategories.TANK;
            case "FilterAntitank": return UnitCategories.ANTITANK;
            case "FilterArtillery": return UnitCategories.ARTILLERY;
            case "FilterAA": return UnitCategories.AA;
            case "FilterFighter": return UnitCategories.FIGHTER;
            case "FilterBomber": return UnitCategories.BOMBER;
            case "FilterCAS": return UnitCategories.CAS;
            case "FilterBoat": return UnitCategories.BOAT;
            case "FilterBuilding": return UnitCategories.BUILDING;
        }
        if (Type == "Plane") return UnitCategories.FIGHTER;
        if (Type == "Boat") return UnitCategories.BOAT;
        if (Type == "Tank") return UnitCategories.TANK;
        return UnitCategories.INFANTRY;
    }

    public void SetDefaultAuthorizedRotation()
    {
        if (AllowedRotation != AllowedRotations.NONE) return;
        // Planes, ships and vehicles turn to every side, counters of infantry and guns only face left or right.
        if (Type == "Plane" || Type == "Boat" || Type == "Tank" || IsTrain || IsArmouredTrain) AllowedRotation = AllowedRotations.ALL;
        else if (FilterType == "FilterBuilding" || IsMine || MaxMP == 0) AllowedRotation = AllowedRotations.NONE;
        else AllowedRotation = AllowedRotations.LEFT_RIGHT;
    }

    // ---------------------------------------------------------------- history

    private static string CurrentDateText()
    {
        GameData gd = GameData.GetInstance();
        if (gd == null || gd.map == null) return "";
        return gd.map.Date.ToString("dd/MM/yyyy");
    }

    /// <summary>Adds a dated entry; the texts start with " : " (see the history-* keys).</summary>
    public void AddToHistory(string p_text)
    {
        if (StuffThatHappened == null) StuffThatHappened = new List<string>();
        StuffThatHappened.Add(CurrentDateText() + p_text);
    }

    /// <summary>Records the unit's commissioning when it first reaches the map.</summary>
    public void SetCommissionDate()
    {
        if (StuffThatHappened == null) StuffThatHappened = new List<string>();
        if (StuffThatHappened.Count > 0) return;
        AddToHistory(" : " + GetUnitName() + LocalizationManager.Translate("history-commissioned"));
    }

    public void AddToKillCount(Unit p_killedUnit)
    {
        if (p_killedUnit == null) return;
        TotalKill++;
        switch (p_killedUnit.FilterType)
        {
            case "FilterTank": TankKill++; break;
            case "FilterAntitank": AntitankKill++; break;
            case "FilterArtillery": ArtilleryKill++; break;
            case "FilterAA": AAKill++; break;
            case "FilterFighter": FighterKill++; break;
            case "FilterCAS": CASKill++; break;
            case "FilterBomber": HeavyBomberKill++; break;
            case "FilterBoat": BoatKill++; break;
            default:
                if (p_killedUnit.Type == "Boat") BoatKill++;
                else if (p_killedUnit.Type == "Plane") FighterKill++;
                else if (p_killedUnit.Type == "Tank") TankKill++;
                else InfantryKill++;
                break;
        }
    }

    // ---------------------------------------------------------------- XP, levels, heroes, morale

    public static byte GetLevelForXP(int p_xp)
    {
        byte lvl = 1;
        foreach (int needed in XP_PER_LEVEL)
            if (p_xp >= needed) lvl++;
        return lvl;
    }

    /// <summary>
    /// Adds XP (negative values remove it), recomputes the level and the level's MaxHP (+10% of the
    /// base HP per level above 1, the HP gained with it). Earned XP (p_isEarned) gets the
    /// Lessons_of_war bonus and can bring a hero at the top level (one level earlier with
    /// War_experience).
    /// </summary>
    public void AddXP(int p_xp, bool p_isEarned = false, bool p_sendRPC = false)
    {
        if (p_isEarned && p_xp > 0 && OwnerPlayer != null && OwnerPlayer.HasActivePolicy(Policies.Type.Lessons_of_war)) p_xp++;
        XP = Math.Max(0, XP + p_xp);
        byte oldLvl = Lvl;
        // A level set directly (editor, events) is kept until the XP passes it, so adding XP never
        // lowers the level and removing XP never raises it.
        byte lvl = GetLevelForXP(XP);
        Lvl = p_xp >= 0 ? Math.Max(Lvl, lvl) : Math.Min(Lvl, lvl);
        if (Lvl < 1) Lvl = 1;
        if (Lvl > MAX_LEVEL) Lvl = MAX_LEVEL;
        if (BaseMaxHP <= 0) BaseMaxHP = MaxHP;
        int newMaxHP = BaseMaxHP + (Lvl - 1) * (int)Math.Round(BaseMaxHP * 0.1f, MidpointRounding.AwayFromZero);
        if (newMaxHP != MaxHP)
        {
            int gain = newMaxHP - MaxHP;
            MaxHP = newMaxHP;
            CurrHP = Mathf.Clamp(CurrHP + Math.Max(0, gain), 0, MaxHP);
        }
        if (p_isEarned && Lvl > oldLvl) TryGiveHero();
        if (p_sendRPC && Turns.instance != null) Turns.instance.Execute_RPC("RPC_SyncUnit", "O", new object[] { this, false });
    }

    private void TryGiveHero()
    {
        if (Hero != null || IsMine || IsSupplyDepot || FilterType == "FilterBuilding" || MaxMP == 0) return;
        int heroLevel = MAX_LEVEL;
        if (OwnerPlayer != null && OwnerPlayer.HasActivePolicy(Policies.Type.War_experience)) heroLevel--;
        if (Lvl < heroLevel) return;
        string country = OwnerPlayer != null ? OwnerPlayer.Country : Country;
        int year = GameData.GetInstance().map != null ? GameData.GetInstance().map.Date.Year : 0;
        Hero hero = null;
        List<Hero> modded = (MainMenu.activeMods != null ? StaticClass.GetAllHeroes() : new List<Hero>()).Where(h => h.Country == country && (h.Type == Type || h.Type == FilterType)
            && (h.YearStartAvailability == 0 || year == 0 || h.YearStartAvailability <= year) && (h.YearStopAvailability == 0 || year == 0 || h.YearStopAvailability >= year)).ToList();
        if (modded.Count > 0) hero = modded[UnityEngine.Random.Range(0, modded.Count)];
        else
        {
            List<string> names = Type == "Plane" ? AirHeroes.PopulateAirHeroes(country) : Type == "Boat" ? BoatHeroes.PopulateAirHeroes(country) : GroundHeroes.PopulateAirHeroes(country);
            if (names.Count == 0) return;
            hero = new Hero
            {
                Name = names[UnityEngine.Random.Range(0, names.Count)],
                Country = country,
                Type = Type,
                SoftDamageBonus = (short)Math.Ceiling(BaseSoftDamage * 0.1f),
                HardDamageBonus = (short)Math.Ceiling(BaseHardDamage * 0.1f),
                AirDamageBonus = (short)Math.Ceiling(BaseAirDamage * 0.1f)
            };
        }
        Hero = hero;
        SoftDamage += hero.SoftDamageBonus; BaseSoftDamage += hero.SoftDamageBonus;
        HardDamage += hero.HardDamageBonus; BaseHardDamage += hero.HardDamageBonus;
        AirDamage += hero.AirDamageBonus; BaseAirDamage += hero.AirDamageBonus;
        Visibility += hero.VisibilityBonus; BaseVisibility += hero.VisibilityBonus;
        MaxMP += hero.MPBonus; BaseMaxMP += hero.MPBonus;
        AddToHistory(" : " + hero.Name + LocalizationManager.Translate("history-got hero"));
        if (unitGO != null && OwnerPlayer != null && !OwnerPlayer.IsComputer) UIManager.ReceivedNewHero(unitGO);
    }

    /// <summary>Adds (or removes) morale, kept within 0..100.</summary>
    public void AddMorale(int p_amount)
    {
        Morale = (byte)Mathf.Clamp(Morale + p_amount, 0, 100);
    }

    private byte GetBaseMorale() => (byte)(IsEliteUnit ? 75 : 65);

    public void AddRemoveActionPoints(int p_amount)
    {
        ActionPoints = (byte)Mathf.Clamp(ActionPoints + p_amount, 0, 255);
    }

    // ---------------------------------------------------------------- HP

    /// <summary>
    /// CurrHP / MaxHP between 0 and 1. With p_forDamage the ratio that scales the attack values
    /// (HP shown on the counters and used by GetPotentialDamage) is given, never above 1.
    /// </summary>
    public float GetHPPercent(bool p_forDamage = false)
    {
        if (MaxHP <= 0) return p_forDamage ? 1f : 0f;
        float ratio = (float)CurrHP / MaxHP;
        return p_forDamage ? Mathf.Clamp01(ratio) : ratio;
    }

    public int GetArmour()
    {
        return Math.Max(0, (int)Armour);
    }

    // ---------------------------------------------------------------- prices, upkeep, manpower, production

    private Player GetOwnerOrCurrent() => OwnerPlayer ?? Turns.currPlayer;

    private static bool HasPolicy(Player p_player, Policies.Type p_type) => p_player != null && p_player.HasActivePolicy(p_type);

    /// <summary>
    /// The unit's price: CustomCost when set, otherwise worked out from its stats (attacks, armour,
    /// HP, movement, range, sight, ammunition and autonomy), rounded up to a multiple of 5.
    /// </summary>
    public void CalculateAndSetUnitPrice()
    {
        if (CustomCost > 0) { Cost = CustomCost; return; }
        int hp = BaseMaxHP > 0 ? BaseMaxHP : MaxHP;
        float price = (SoftDamage + HardDamage + AirDamage) * 3f + Armour * 2f + hp + (BaseMaxMP > 0 ? BaseMaxMP : MaxMP) * 8f
            + Range * 15f + Visibility * 5f + MaxAmmo * 3f + (BaseMaxAutonomy > 0 ? BaseMaxAutonomy : MaxAutonomy) * 0.2f;
        if (IsRecon) price += 25;
        if (IsCommander) price += 100;
        if (IsEngineers) price += 25;
        if (IsAmphibious) price += 25;
        if (IsCarrier || CanCatapultPlanes) price += 100;
        Cost = StaticClass.RoundUp((int)Math.Round(price, MidpointRounding.AwayFromZero));
    }

    /// <summary>Upkeep percentage of the cost: CustomUpkeepValue when set (-1: no upkeep), otherwise 5%.</summary>
    public void CalculateAndSetUpkeepValue()
    {
        UpkeepValue = CustomUpkeepValue != 0 ? CustomUpkeepValue : 5;
    }

    /// <summary>
    /// Upkeep per turn: UpkeepValue % of the cost ("a unit costing 300 with 5% costs 15"), doubled for
    /// anti-air with Superior_bombing_protection and for commanders with
    /// Commanders_development_program; halved for a reserve unit when p_applyReserveModifier.
    /// </summary>
    public int GetUpkeepCost(bool p_applyReserveModifier = false)
    {
        int value = UpkeepValue != 0 ? UpkeepValue : (CustomUpkeepValue != 0 ? CustomUpkeepValue : 5);
        if (value < 0 || Cost <= 0) return 0;
        float upkeep = Cost * value / 100f;
        Player owner = GetOwnerOrCurrent();
        if (FilterType == "FilterAA" && HasPolicy(owner, Policies.Type.Superior_bombing_protection)) upkeep *= 2f;
        if (IsCommander && HasPolicy(owner, Policies.Type.Commanders_development_program)) upkeep *= 2f;
        if (p_applyReserveModifier && IsReserve) upkeep *= 0.5f;
        return (int)Math.Round(upkeep, MidpointRounding.AwayFromZero);
    }

    /// <summary>Men needed: CustomManpowerCost when set, otherwise the base HP times a crew factor of the unit kind.</summary>
    public void CalculateAndSetManpowerCost()
    {
        if (CustomManpowerCost > 0) { manpowerCost = CustomManpowerCost; return; }
        if (CustomManpowerCost < 0 || FilterType == "FilterBuilding" || IsMine || IsSupplyDepot || IsArmourObstacle) { manpowerCost = 0; return; }
        int hp = BaseMaxHP > 0 ? BaseMaxHP : MaxHP;
        int factor;
        if (Type == "Plane") factor = 20;
        else if (Type == "Boat") factor = 60;
        else if (Type == "Tank") factor = 40;
        else if (FilterType == "FilterInfantry") factor = 100;
        else factor = 50;
        if (IsCommander) factor = 10;
        manpowerCost = hp * factor;
    }

    private int GetBaseProductionTurns(int p_cost)
    {
        if (CustomTurnProduction > 0) return CustomTurnProduction;
        float turns = Math.Max(1f, (float)Math.Ceiling(p_cost / 150f));
        Player owner = GetOwnerOrCurrent();
        if (FilterType == "FilterInfantry" && HasPolicy(owner, Policies.Type.Recruitment_boost_infantry)) turns *= 0.5f;
        if (Type == "Tank" && HasPolicy(owner, Policies.Type.Recruitment_boost_armoured)) turns *= 0.5f;
        if ((FilterType == "FilterAA" || FilterType == "FilterAntitank" || FilterType == "FilterArtillery") && HasPolicy(owner, Policies.Type.Recruitment_boost_guns)) turns *= 0.5f;
        if (Type == "Plane" && HasPolicy(owner, Policies.Type.Recruitment_boost_air)) turns *= 0.5f;
        if (Type == "Boat" && HasPolicy(owner, Policies.Type.Recruitment_boost_naval)) turns *= 0.5f;
        if (IsCommander && HasPolicy(owner, Policies.Type.Commanders_development_program)) turns *= 2f;
        if (IsMountaineer && HasPolicy(owner, Policies.Type.Highlands_experts)) turns *= 2f;
        if (FilterType == "FilterBuilding" && HasPolicy(owner, Policies.Type.Construction_engineering)) turns /= 1.5f;
        return Mathf.Clamp((int)Math.Ceiling(turns), 1, 255);
    }

    /// <summary>Turns before a bought unit can be deployed: one per 150 of cost (at least 1), with the recruitment policies.</summary>
    public void SetTurnToProduce()
    {
        TurnToProduce = (byte)GetBaseProductionTurns(Cost);
    }

    /// <summary>
    /// Turns left when p_oldUnit is refitted into this unit: the production time it had left when
    /// the store opened plus the difference between the two units' production times.
    /// </summary>
    public byte GetUpgradeTurnProduction(Unit p_oldUnit, byte p_productionTimeOnStoreOpening)
    {
        if (!PlayerSettings.GetInstance().ProductionTakesTime) return p_productionTimeOnStoreOpening;
        int diff = GetBaseProductionTurns(Cost) - (p_oldUnit != null ? p_oldUnit.GetBaseProductionTurns(p_oldUnit.Cost) : 0);
        return (byte)Mathf.Clamp(p_productionTimeOnStoreOpening + diff, 0, 255);
    }

    /// <summary>Extra price of the veteran option: a quarter of the current price, rounded up to 5.</summary>
    public int GetVeterancyOptionCost()
    {
        return StaticClass.RoundUp((int)Math.Round(Cost * 0.25f, MidpointRounding.AwayFromZero));
    }

    public void SetVeterancyOptionCost(int p_cost)
    {
        veterancyOptionCost = p_cost;
    }

    // ---------------------------------------------------------------- resupply

    private bool IsArmouredOrMobile() => Type == "Tank" || IsMechanized || IsMotorized || FilterType == "FilterCAS";

    private float GetSupplyCostModifier(bool p_ammo, bool p_fuel)
    {
        Player owner = GetOwnerOrCurrent();
        float mod = 1f;
        if (HasPolicy(owner, Policies.Type.Cheap_supplies)) mod *= 0.5f;
        if (HasPolicy(owner, Policies.Type.Blitzkrieg) && IsArmouredOrMobile()) mod *= 2f;
        if (p_ammo && !p_fuel && FilterType == "FilterArtillery" && HasPolicy(owner, Policies.Type.Artillery_barrage)) mod *= 4f;
        if (p_ammo && !p_fuel && FilterType == "FilterAntitank" && HasPolicy(owner, Policies.Type.Improved_AP_shells)) mod *= 4f;
        return mod;
    }

    private float SupplyRate() => Mathf.Clamp(SupplyPercentage, 0f, 100f) / 100f;

    private int GetAmmoToRefill() => MaxAmmo <= CurrAmmo ? 0 : (int)Math.Round((MaxAmmo - CurrAmmo) * SupplyRate(), MidpointRounding.AwayFromZero);

    private int GetFuelToRefill() => MaxAutonomy <= CurrAutonomy ? 0 : (int)Math.Round((MaxAutonomy - CurrAutonomy) * SupplyRate(), MidpointRounding.AwayFromZero);

    /// <summary>HP a repair gives: 30% of MaxHP (60% with Improved_hospitals) at the supply rate, at most the missing HP.</summary>
    public int GetHealableHP()
    {
        if (CurrHP >= MaxHP) return 0;
        float rate = HasPolicy(GetOwnerOrCurrent(), Policies.Type.Improved_hospitals) ? 0.6f : 0.3f;
        int heal = (int)Math.Round(MaxHP * rate * SupplyRate(), MidpointRounding.AwayFromZero);
        return Mathf.Clamp(heal, 0, MaxHP - CurrHP);
    }

    /// <summary>Repairs cost half the unit's price per lost MaxHP, with the repair policies.</summary>
    public int GetResupplyHPCost()
    {
        int heal = GetHealableHP();
        if (heal <= 0 || MaxHP <= 0) return 0;
        Player owner = GetOwnerOrCurrent();
        float cost = Cost * 0.5f * heal / MaxHP;
        if (HasPolicy(owner, Policies.Type.Cheap_supplies)) cost *= 0.5f;
        if (FilterType == "FilterInfantry" && HasPolicy(owner, Policies.Type.Human_wave)) cost *= 2f;
        if (FilterType == "FilterArtillery" && HasPolicy(owner, Policies.Type.Artillery_barrage)) cost *= 2f;
        if (Type == "Boat" && HasPolicy(owner, Policies.Type.Fleet_in_being)) cost *= 1.25f;
        return (int)Math.Round(cost, MidpointRounding.AwayFromZero);
    }

    /// <summary>Men lost to replace p_healedHP: the unit's manpower per HP.</summary>
    public int GetResupplyManpowerCost(int p_healedHP)
    {
        if (MaxHP <= 0 || p_healedHP <= 0) return 0;
        return (int)Math.Round((float)manpowerCost * p_healedHP / MaxHP, MidpointRounding.AwayFromZero);
    }

    /// <summary>Ammunition costs 10% of the unit's price for a full load, at the supply rate.</summary>
    public int GetResupplyAmmoCost()
    {
        if (MaxAmmo == 0) return 0;
        return (int)Math.Round(Cost * 0.1f * GetAmmoToRefill() / MaxAmmo * GetSupplyCostModifier(true, false), MidpointRounding.AwayFromZero);
    }

    /// <summary>Fuel costs 10% of the unit's price for a full tank, at the supply rate.</summary>
    public int GetResupplyFuelCost()
    {
        if (MaxAutonomy <= 0) return 0;
        return (int)Math.Round(Cost * 0.1f * GetFuelToRefill() / MaxAutonomy * GetSupplyCostModifier(false, true), MidpointRounding.AwayFromZero);
    }

    public int GetResupplyAmmoAndFuelCost() => GetResupplyAmmoCost() + GetResupplyFuelCost();

    private bool Pay(int p_cost)
    {
        if (p_cost <= 0) return true;
        if (OwnerPlayer == null || OwnerPlayer.MoneyAmount < p_cost) return false;
        OwnerPlayer.RemoveMoney(p_cost, true);
        return true;
    }

    private void SyncUnit()
    {
        if (Turns.instance != null) Turns.instance.Execute_RPC("RPC_SyncUnit", "O", new object[] { this, false });
    }

    /// <summary>Repairs the unit (GetHealableHP) if its owner can pay; it ends the unit's turn.</summary>
    public void ResupplyHP()
    {
        int heal = GetHealableHP();
        if (heal <= 0) return;
        int cost = GetResupplyHPCost();
        if (!Pay(cost)) return;
        if (OwnerPlayer != null && PlayerSettings.GetInstance().Manpower && PlayerSettings.GetInstance().FiniteManpower)
            OwnerPlayer.RemoveManpower(GetResupplyManpowerCost(heal), true);
        CurrHP = Math.Min(MaxHP, CurrHP + heal);
        ActionPoints = 0;
        HasMoved = true;
        HasAttacked = true;
        CurrMP = 0;
        SyncUnit();
    }

    /// <summary>Refills ammunition at the supply rate if the owner can pay, once a turn.</summary>
    public void ResupplyAmmo()
    {
        int amount = GetAmmoToRefill();
        if (amount <= 0 || HasResuppliedAmmo) return;
        if (!Pay(GetResupplyAmmoCost())) return;
        CurrAmmo = (short)Math.Min(MaxAmmo, CurrAmmo + amount);
        HasResuppliedAmmo = true;
        SyncUnit();
    }

    /// <summary>Refills fuel at the supply rate if the owner can pay, once a turn.</summary>
    public void ResupplyFuel()
    {
        int amount = GetFuelToRefill();
        if (amount <= 0 || HasResuppliedFuel) return;
        if (!Pay(GetResupplyFuelCost())) return;
        CurrAutonomy = (short)Math.Min(MaxAutonomy, CurrAutonomy + amount);
        HasResuppliedFuel = true;
        SyncUnit();
    }

    public void ResupplyAmmoAndFuel()
    {
        ResupplyAmmo();
        ResupplyFuel();
    }

    // ---------------------------------------------------------------- redeployment

    /// <summary>Sending a unit back to the reserve costs 20% of its price.</summary>
    public int GetRedeployCost()
    {
        return (int)Math.Round(Cost * 0.2f, MidpointRounding.AwayFromZero);
    }

    /// <summary>Turns before a redeployed unit can be fielded again.</summary>
    public void SetRedeploymentTime()
    {
        TurnToProduce = 2;
    }

    /// <summary>
    /// Takes the unit off the map into its owner's reserve (paying GetRedeployCost when p_payCost)
    /// with a redeployment time; the map object is removed here and, with p_sendRPC, for the other
    /// clients.
    /// </summary>
    public void RedeployUnit(bool p_payCost, bool p_sendRPC)
    {
        if (p_payCost && OwnerPlayer != null) OwnerPlayer.RemoveMoney(GetRedeployCost(), p_sendRPC);
        if (IsOnBoat) EmbarkDisembarkBoat();
        if (IsTrain) EmbarkDisembarkTrain();
        UnitGO go = unitGO;
        if (go != null)
        {
            if (MapGO.selectedUnitGO == go && MapGO.instance != null) MapGO.instance.UnselectUnit();
            if (IsCommander && MapGO.listOfAllGeneralsOnTheMap != null) MapGO.listOfAllGeneralsOnTheMap.Remove(go);
            TileGO tileGO = go.tileGO;
            if (tileGO != null)
            {
                if (tileGO.airUnitGO == go)
                {
                    tileGO.airUnitGO = null;
                    tileGO.tile.AirUnit = null;
                    if (tileGO.groundUnitGO != null) tileGO.groundUnitGO.gameObject.SetActive(true);
                }
                if (tileGO.groundUnitGO == go)
                {
                    tileGO.groundUnitGO = null;
                    tileGO.tile.GroundUnit = null;
                    if (tileGO.airUnitGO != null) tileGO.airUnitGO.gameObject.SetActive(true);
                }
            }
            if (p_sendRPC && Turns.instance != null) Turns.instance.Execute_RPC("RPC_DespawnUnit", "O", new object[] { ID, OwnerName });
            UnityEngine.Object.Destroy(go.gameObject);
            unitGO = null;
        }
        IsReserve = true;
        IsSubmerged = false;
        EntrenchmentLevel = 0;
        Waypoints = new List<int[]>();
        SetRedeploymentTime();
        if (p_sendRPC) SyncUnit();
    }

    // ---------------------------------------------------------------- movement

    public bool CanMoveOnMarshes()
    {
        if (IsAmphibious || Type == "Plane") return true;
        return !(Type == "Tank" || IsMotorized || IsMechanized || IsTrain || IsArmouredTrain);
    }

    /// <summary>Amphibious units cross river tiles; of the ships only patrol boats sail them.</summary>
    public bool CanMoveOnRivers()
    {
        if (Type == "Boat") return IsPatrolBoat;
        return IsAmphibious || Type == "Plane";
    }

    public bool CanMoveOverMountains()
    {
        return IsMountaineer || Type == "Plane";
    }

    /// <summary>Whether this (ground) unit stops p_movingUnit's movement next to it.</summary>
    public bool CanApplyZoneOfControl(Unit p_movingUnit)
    {
        if (p_movingUnit == null || p_movingUnit == this || OwnerPlayer == null || p_movingUnit.OwnerPlayer == null) return false;
        if (!OwnerPlayer.IsAtWarWith(p_movingUnit.OwnerPlayer)) return false;
        if (p_movingUnit.Type == "Plane" || Type == "Plane") return false;
        if ((Type == "Boat") != (p_movingUnit.Type == "Boat")) return false;
        if (IsCommander || IsTrain || IsArmouredTrain || IsMine || IsSupplyDepot || IsArmourObstacle || FilterType == "FilterBuilding") return false;
        if (MaxMP == 0 || IsReserve || IsDead || CurrHP <= 0 || IsSubmerged || IsOnBoat) return false;
        return true;
    }

    private void SwapTransport(bool p_board, byte p_mp, short p_autonomy)
    {
        if (p_board)
        {
            TampMaxMP = MaxMP; TampMP = CurrMP;
            TampMaxAutonomy = MaxAutonomy; TampAutonomy = CurrAutonomy;
            MaxMP = p_mp; MaxAutonomy = p_autonomy;
            CurrMP = 0; CurrAutonomy = p_autonomy;
        }
        else
        {
            MaxMP = TampMaxMP > 0 ? TampMaxMP : BaseMaxMP;
            MaxAutonomy = TampMaxAutonomy > 0 ? TampMaxAutonomy : BaseMaxAutonomy;
            CurrAutonomy = (short)Mathf.Clamp(TampAutonomy, 0, MaxAutonomy);
            CurrMP = 0;
        }
        EntrenchmentLevel = 0;
    }

    /// <summary>Boards a transport ship (moves as a "Boat", 5 MP, 100 autonomy) or lands, restoring its OriginalType and the land values kept in the Tamp fields.</summary>
    public void EmbarkDisembarkBoat()
    {
        IsOnBoat = !IsOnBoat;
        Type = IsOnBoat ? "Boat" : OriginalType;
        SwapTransport(IsOnBoat, 5, 100);
    }

    /// <summary>Boards a train (40 MP, 300 autonomy) or leaves it.</summary>
    public void EmbarkDisembarkTrain()
    {
        IsTrain = !IsTrain;
        SwapTransport(IsTrain, 40, 300);
    }

    /// <summary>Paratroopers: loaded in a plane (4 more MP, 40 autonomy) or dropped back as ground troops.</summary>
    public void EmbarkDisembarkPlane()
    {
        if (IsDropable)
        {
            IsDropable = false;
            Type = string.IsNullOrEmpty(OriginalType) || OriginalType == "Plane" ? "Infantry" : OriginalType;
            SwapTransport(false, 0, 0);
        }
        else
        {
            IsDropable = true;
            Type = "Plane";
            SwapTransport(true, (byte)Math.Min(255, (BaseMaxMP > 0 ? BaseMaxMP : MaxMP) + 4), 40);
        }
    }

    // ---------------------------------------------------------------- turns

    /// <summary>
    /// New turn for a unit on the map: action points, movement and the once-a-turn flags come back;
    /// a ground unit that did not move digs in one level (max 5, +2 with Dug_deep; every second
    /// turn with Dug_deep or Organized_defenses); a submerged submarine counts its turns under
    /// water; morale climbs back towards its base; a skipped unit wakes up.
    /// </summary>
    public void NextTurn()
    {
        bool stayed = NumberOfTimesTheUnitMoved == 0 && !HasMoved;
        if (stayed && Type != "Plane" && Type != "Boat" && MaxMP > 0 && !IsOnBoat && !IsTrain && !IsArmouredTrain)
        {
            Player owner = OwnerPlayer;
            int max = HasPolicy(owner, Policies.Type.Dug_deep) ? 7 : 5;
            bool slow = HasPolicy(owner, Policies.Type.Dug_deep) || HasPolicy(owner, Policies.Type.Organized_defenses);
            int turn = GameData.GetInstance().map != null ? GameData.GetInstance().map.turnCount : 0;
            if (EntrenchmentLevel < max && (!slow || turn % 2 == 0)) EntrenchmentLevel++;
        }
        if (IsSubmerged) NumberOfTurnsUnderWater++;
        else if (NumberOfTurnsUnderWater > 0) NumberOfTurnsUnderWater--;

        ActionPoints = 2;
        HasMoved = false;
        HasAttacked = false;
        HasBuilt = false;
        HasOverrun = false;
        HasResuppliedAmmo = false;
        HasResuppliedFuel = false;
        NumberOfTimesTheUnitMoved = 0;
        NumberOfTilesMovedDuringCurrentTurn = 0;
        AttackedAmountThisTurn = 0;
        CurrMP = MaxMP;
        if (Morale < GetBaseMorale()) Morale = (byte)Math.Min(GetBaseMorale(), Morale + 5);
        if (AsleepState == AsleepStates.SKIP) AsleepState = AsleepStates.NONE;
    }

    /// <summary>A unit carried to the next campaign scenario starts it repaired, resupplied and in the reserve.</summary>
    public void NextScenario()
    {
        if (IsOnBoat) EmbarkDisembarkBoat();
        if (IsTrain) EmbarkDisembarkTrain();
        unitGO = null;
        IsReserve = true;
        IsDead = false;
        IsSubmerged = false;
        CurrHP = MaxHP;
        CurrAmmo = MaxAmmo;
        CurrAutonomy = MaxAutonomy;
        CurrMP = MaxMP;
        TurnToProduce = 0;
        EntrenchmentLevel = 0;
        NumberOfTurnsUnderWater = 0;
        SupplyPercentage = 100f;
        Morale = GetBaseMorale();
        Waypoints = new List<int[]>();
        AsleepState = MaxMP == 0 ? AsleepStates.SLEEP : AsleepStates.NONE;
        NextTurn();
        EntrenchmentLevel = 0;
    }

    // ---------------------------------------------------------------- combat

    private static bool IsUrban(TileTypes t) => t == TileTypes.CITY || t == TileTypes.FACTORY || t == TileTypes.HARBOUR || t == TileTypes.AIRPORT || t == TileTypes.REFINERY;

    private static bool IsHigh(TileTypes t) => t == TileTypes.HILL || t == TileTypes.MOUNTAIN;

    private static int Part(float p_value, float p_ratio) => (int)Math.Round(p_value * p_ratio, MidpointRounding.AwayFromZero);

    private void ResetBreakdown()
    {
        FinalDamage = baseDamageBreakdown = heroBreakdown = veterancyBreakdown = reconBreakdown = generalBreakdown = 0;
        flamethrowerBreakdown = politicalUnitsBreakdown = torpedoBreakdown = subVSlandingCraftBreakdown = hillBreakdown = 0;
        HPbreakdown = moraleBreakdown = armourBreakdown = destroyerVSsubmergedSubBreakdown = entrenchmentBreakdown = 0;
        riverBreakdown = terrainBreakdown = terrainArmouredBreakdown = mountaineerBreakdown = encirclementBreakdown = 0;
        landingBreakdown = heavyBomberVSshipsWithoutTorpedoBreakdown = policyBreakdown = combinedArmsBreakdown = 0;
        biomeBreakdown = repeatedAttacksBreakdown = weatherBreakdown = othersBreakdown = 0;
    }

    /// <summary>
    /// Damage this unit (on p_attacker) deals to the unit on p_defender, stored in FinalDamage and
    /// returned, with its parts in the *Breakdown fields (they sum to FinalDamage unless it is
    /// floored at 0). p_isForCurrentPossibleTargets: this unit fires back (retaliation), so the
    /// attack-only bonuses (recon, combined arms, offensive policies, repeated attacks) are left
    /// out; p_isSupportFire: defensive support fire, also without those bonuses.
    /// The value: attack stat of the target's kind (air for planes, hard for armoured targets and
    /// ships, soft otherwise), scaled by HP, plus the hero bonus; percentages of that value for
    /// veterancy (+5%/level), recon, generals, combined arms, morale, policies, terrain, weather...;
    /// then the target's entrenchment (-5%/level), terrain protection (tile damage modifier %) and
    /// finally its armour, taken off as a flat value.
    /// </summary>
    public int GetPotentialDamage(UnitGO p_attacker, UnitGO p_defender, bool p_isForCurrentPossibleTargets = false, bool p_isSupportFire = false)
    {
        ResetBreakdown();
        if (p_defender == null || p_defender.unit == null) return 0;
        Unit target = p_defender.unit;
        if (IsCommander || IsMine || IsSupplyDepot || IsArmourObstacle || target.IsMine) return 0;
        if (target.IsSubmerged && !IsDestroyer) return 0;
        bool retaliation = p_isForCurrentPossibleTargets;
        bool attacking = !retaliation && !p_isSupportFire;
        Tile myTile = p_attacker != null && p_attacker.tileGO != null ? p_attacker.tileGO.tile : null;
        Tile targetTile = p_defender.tileGO != null ? p_defender.tileGO.tile : null;
        Player owner = OwnerPlayer;
        Player targetOwner = target.OwnerPlayer;

        // Kind of damage
        bool targetIsPlane = target.Type == "Plane";
        bool targetIsShip = target.Type == "Boat" && !target.IsOnBoat;
        bool targetArmoured = target.Type == "Tank" || target.IsMechanized || target.IsArmouredTrain || targetIsShip || target.GetArmour() > 0;
        DamageDealingTypeForCommander = targetIsPlane ? DamageTypes.AIR : targetArmoured ? DamageTypes.HARD : DamageTypes.SOFT;
        int stat = targetIsPlane ? AirDamage : targetArmoured ? HardDamage : SoftDamage;
        int heroBonus = Hero == null ? 0 : targetIsPlane ? Hero.AirDamageBonus : targetArmoured ? Hero.HardDamageBonus : Hero.SoftDamageBonus;
        int baseStat = Math.Max(0, stat - heroBonus);
        if (baseStat <= 0 && heroBonus <= 0) return 0;
        if (Turns.isRaining && Type == "Plane" && !HasPolicy(owner, Policies.Type.All_weather)) return 0;

        baseDamageBreakdown = baseStat;
        float hpValue = baseStat * GetHPPercent(true);
        HPbreakdown = (int)Math.Round(hpValue, MidpointRounding.AwayFromZero) - baseStat;
        heroBreakdown = heroBonus;
        float v = baseStat + HPbreakdown + heroBonus;

        veterancyBreakdown = Part(v, 0.05f * (Lvl - 1));
        if (PlayerSettings.GetInstance().IsMorale)
        {
            if (Morale >= 75) moraleBreakdown = Part(v, 0.1f);
            else if (Morale <= 25) moraleBreakdown = -Part(v, 0.25f);
            else if (Morale < 50) moraleBreakdown = -Part(v, 0.1f);
        }
        if (p_attacker != null && myTile != null && p_attacker.unit == this && myTile.neighbours != null)
        {
            if (MapGO.listOfAllGeneralsOnTheMap != null) generalBreakdown = Part(v, p_attacker.ApplyCommandersBonuses());
            if (attacking && targetTile != null && targetTile.neighbours != null)
            {
                reconBreakdown = Part(v, p_attacker.ApplyReconAttackBonus(p_defender.tileGO, this));
                combinedArmsBreakdown = Part(v, p_attacker.ApplyCombinedArmsBonus(p_defender.tileGO));
            }
            int enemiesAround = p_attacker.CalculateEncirclement();
            if (enemiesAround >= 3) encirclementBreakdown = -Part(v, Math.Min(0.5f, 0.1f * (enemiesAround - 2)));
        }
        if (IsPoliticalUnit && owner != null && targetOwner != null && owner.Ideology != targetOwner.Ideology) politicalUnitsBreakdown = Part(v, 0.15f);
        if (HasTorpedo && targetIsShip) torpedoBreakdown = Part(v, 0.5f);
        if (IsSubmarine && target.IsOnBoat) subVSlandingCraftBreakdown = Part(v, 0.5f);
        if (IsDestroyer && target.IsSubmarine && target.IsSubmerged) destroyerVSsubmergedSubBreakdown = -Part(v, 0.5f);
        if (FilterType == "FilterBomber" && targetIsShip && !HasTorpedo) heavyBomberVSshipsWithoutTorpedoBreakdown = -Part(v, 0.5f);
        if (IsPatrolBoat && targetIsShip && !target.IsPatrolBoat) othersBreakdown -= Part(v, 0.5f);
        if (IsDestroyer && target.IsSubmarine && !target.IsSubmerged) othersBreakdown += Part(v, 0.25f);

        bool groundFight = Type != "Plane" && Type != "Boat" && !targetIsPlane && !targetIsShip;
        if (myTile != null && targetTile != null && groundFight)
        {
            if (IsHigh(myTile.enumType) && !IsHigh(targetTile.enumType)) hillBreakdown = Part(v, 0.1f);
            if (IsMountaineer && (IsHigh(myTile.enumType) || IsHigh(targetTile.enumType))) mountaineerBreakdown = Part(v, 0.2f);
            if (attacking && myTile.enumType == TileTypes.RIVER && !IsAmphibious) riverBreakdown = -Part(v, myTile.Bridge && !myTile.IsBridgeDestroyed ? 0.1f : 0.25f);
            if ((Type == "Tank" || IsMechanized) && targetTile.DamageModificator != 0) terrainArmouredBreakdown = -Part(v, targetTile.DamageModificator / 100f);
        }
        if (IsOnBoat && attacking && targetTile != null && targetTile.enumType != TileTypes.SEA)
            landingBreakdown = -Part(v, HasPolicy(owner, Policies.Type.Landing_expert) ? 0.2f : 0.5f);
        if (myTile != null && Type != "Plane" && Type != "Boat")
        {
            if (myTile.enumSeason == TileSeason.WINTER) biomeBreakdown = IsWinterSpecialized ? Part(v, 0.1f) : ImmuneToWinterDamage ? 0 : -Part(v, 0.1f);
        }
        if (Turns.isRaining && Type == "Plane") weatherBreakdown = -Part(v, 0.5f);
        if (attacking && PlayerSettings.GetInstance().DamageReductionRepeatedAttacks && target.AttackedAmountThisTurn > 0)
            repeatedAttacksBreakdown = -Part(v, Math.Min(0.5f, 0.1f * target.AttackedAmountThisTurn));

        // Policies of both owners
        float pol = 0f;
        TileTypes fightTile = targetTile != null ? targetTile.enumType : TileTypes.NONE;
        TileSeason fightSeason = targetTile != null ? targetTile.enumSeason : TileSeason.SUMMER;
        if (attacking && HasPolicy(owner, Policies.Type.Blitzkrieg) && (Type == "Tank" || IsMechanized || FilterType == "FilterCAS")) pol += 0.2f;
        if (HasPolicy(owner, Policies.Type.Shore_bombardment) && Type == "Boat" && !targetIsShip && !targetIsPlane) pol += 0.2f;
        if (HasPolicy(owner, Policies.Type.Artillery_barrage) && FilterType == "FilterArtillery") pol += 0.2f;
        if (HasPolicy(owner, Policies.Type.Human_wave) && FilterType == "FilterInfantry" && Lvl < 3 && GetHPPercent() > 0.5f) pol += 0.3f;
        if (HasPolicy(owner, Policies.Type.Air_supremacy) && Type == "Plane") pol += 0.2f;
        if (HasPolicy(owner, Policies.Type.Superior_bombing_protection) && FilterType == "FilterAA" && targetIsPlane) pol += 0.3f;
        if (groundFight)
        {
            if (HasPolicy(owner, Policies.Type.Urban_tactics) && IsUrban(fightTile)) pol += 0.3f;
            if (HasPolicy(owner, Policies.Type.Desert_rats) && fightSeason == TileSeason.DESERT) pol += 0.3f;
            if (HasPolicy(owner, Policies.Type.Forest_tactics) && fightTile == TileTypes.FOREST) pol += 0.3f;
            if (HasPolicy(owner, Policies.Type.Winter_soldiers) && fightSeason == TileSeason.WINTER) pol += 0.3f;
            if (HasPolicy(owner, Policies.Type.Highlands_experts) && IsHigh(fightTile)) pol += 0.3f;
        }
        if (HasPolicy(owner, Policies.Type.Magnetic_grenades) && FilterType == "FilterInfantry" && targetArmoured && !targetIsShip) pol += 0.3f;
        if (HasPolicy(targetOwner, Policies.Type.Armoured_skirts) && FilterType == "FilterInfantry" && target.Type == "Tank") pol -= 0.3f;
        if (HasPolicy(owner, Policies.Type.Improved_AP_shells) && FilterType == "FilterAntitank" && targetArmoured) pol += 0.3f;
        if (HasPolicy(owner, Policies.Type.Fleet_in_being) && Type == "Boat" && targetIsShip) pol += 0.25f;
        if (HasPolicy(owner, Policies.Type.Wolfpack) && IsSubmarine && target.Type == "Boat") pol += 0.3f;
        if (HasPolicy(owner, Policies.Type.Magnetic_mines) && target.IsMine && target.Type == "Boat") pol += 0.15f;
        if (!retaliation && HasPolicy(targetOwner, Policies.Type.Organized_defenses)) pol -= 0.2f;
        if (!retaliation && HasPolicy(targetOwner, Policies.Type.Camouflage)) pol -= 0.1f;
        if (Lvl <= 1)
        {
            if (HasPolicy(owner, Policies.Type.Conscription1)) pol -= 0.05f;
            if (HasPolicy(owner, Policies.Type.Conscription2)) pol -= 0.1f;
            if (HasPolicy(owner, Policies.Type.Conscription3)) pol -= 0.15f;
        }
        policyBreakdown = Part(v, pol);

        float total = v + veterancyBreakdown + moraleBreakdown + generalBreakdown + reconBreakdown + combinedArmsBreakdown + encirclementBreakdown
            + politicalUnitsBreakdown + torpedoBreakdown + subVSlandingCraftBreakdown + destroyerVSsubmergedSubBreakdown
            + heavyBomberVSshipsWithoutTorpedoBreakdown + othersBreakdown + hillBreakdown + mountaineerBreakdown + riverBreakdown
            + terrainArmouredBreakdown + landingBreakdown + biomeBreakdown + weatherBreakdown + repeatedAttacksBreakdown + policyBreakdown;

        // Defences of the target: entrenchment (flamethrowers ignore it), terrain, armour
        if (target.EntrenchmentLevel > 0 && target.Type != "Plane" && target.Type != "Boat")
        {
            entrenchmentBreakdown = -Part(total, 0.05f * target.EntrenchmentLevel);
            if (HasFlamethrower) flamethrowerBreakdown = -entrenchmentBreakdown;
        }
        if (targetTile != null && !targetIsPlane && !targetIsShip && targetTile.DamageModificator != 0)
            terrainBreakdown = -Part(total, targetTile.DamageModificator / 100f);
        total += entrenchmentBreakdown + flamethrowerBreakdown + terrainBreakdown;
        armourBreakdown = -Math.Min(Math.Max(0, (int)Math.Round(total, MidpointRounding.AwayFromZero)), target.GetArmour());
        total += armourBreakdown;

        FinalDamage = Math.Max(0, (int)Math.Round(total, MidpointRounding.AwayFromZero));
        return FinalDamage;
    }
}
