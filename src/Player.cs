/*
 * Tracks one side of a game: its identity, diplomacy, money, manpower, research, policies, units
 * and per-turn statistics, with the JsonProperty members written to JSON. Income and manpower are
 * worked out afresh on each call by walking MapGO.listOfAllVps for tiles this player owns, then
 * adjusting by active policies, turn length, war state and difficulty. The diplomacy methods
 * update both players' sets together and keep war apart from alliance and truce. Most mutators
 * take a flag that, when true, sends the whole Player through Turns.instance.Execute_RPC so other
 * clients match. UnitCategoriesQuantity must be filled by CheckForMissingUnitsCategories before
 * units are added or removed, because those paths index it directly.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photon.Pun;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Player
{
    /// <summary>
    /// In this class it is only read by CalculateTurnIncome, where it sets the Industrial_overtime
    /// bonus on factory and refinery tiles to 35% of their base production.
    /// </summary>
    public const float UNIT_LEND_LEASE_COST_MODIFIER = 0.35f;

    [JsonProperty] public string LocalPassword { get; set; }
    [JsonProperty] public string Name { get; set; }
    [JsonProperty] public string Nickname { get; set; }
    [JsonProperty] public string Country { get; set; }
    [JsonProperty] public string Faction { get; set; }

    [JsonProperty] public string Ideology { get; set; }
    [JsonProperty] public int Rank { get; set; }
    [JsonProperty] public int XP { get; set; }
    [JsonProperty] public int XPNeededForNextRank { get; set; }

    [JsonProperty] public string ScenarioDescription { get; set; }
    [JsonProperty] public string ScenarioVictoryText { get; set; }
    [JsonProperty] public string ScenarioDefeatText { get; set; }

    /// <summary>
    /// Holds the names of players we are at war with. An empty set means peace, which halves
    /// maximum manpower, turn income and upkeep.
    /// </summary>
    [JsonProperty] public HashSet<string> PlayersAtWar { get; set; }
    [JsonProperty] public HashSet<string> AlliedPlayers { get; set; }
    /// <summary>
    /// Maps another player's name to the turn count that AddTruceWith stores. An entry exists only
    /// while the truce is active.
    /// </summary>
    [JsonProperty] public Dictionary<string, int> Truces { get; set; }

    /// <summary>
    /// Maps each unit category to the CategoryIDs currently in use. Every category needs an entry
    /// before AssignUnitCategoryID or RemoveUnitCategoryID runs, or the dictionary indexer throws.
    /// </summary>
    [JsonProperty] public Dictionary<UnitCategories, HashSet<short>> UnitCategoriesQuantity { get; set; }
    [JsonProperty] public short HighCommandPoints { get; set; }
    [JsonProperty] public int MoneyAmount { get; set; }
    [JsonProperty] public int FixedIncome { get; set; }
    /// <summary>
    /// Income multiplier in tenths, applied as IncomeModifier / 10. For example, 10 leaves income
    /// unchanged, 5 halves it and 30 triples it.
    /// </summary>
    [JsonProperty] public byte IncomeModifier { get; set; }
    [JsonProperty] public short NumberOfAvailableResearchPoints { get; set; }
    [JsonProperty] public short NumberOfPartisansLost { get; set; }
    [JsonProperty] public int NumberOfVPEverConquered { get; set; }
    [NonSerialized] public bool canAIattackPlayer;
    [JsonProperty] public bool IsPlaying { get; set; }
    [JsonProperty] public bool IsPlayingFirst { get; set; }
    [JsonProperty] public bool IsEndTurnPanel { get; set; }
    [JsonProperty] public bool IsComputer { get; set; }
    [JsonProperty] public bool OOBautoSupplies { get; set; }

    [JsonProperty] public List<Unit> ListOfUnits { get; set; }
    /// <summary>
    /// Maps a unit name to how many times it was bought. HasReachedMaxPurchaseLimit compares this
    /// count with the unit's MaxPurchaseTime.
    /// </summary>
    [JsonProperty] public Dictionary<string, int> PurchasedUnits { get; set; }
    [JsonProperty] public List<string> ListOfUnitsResearched { get; set; }
    /// <summary>
    /// Only the keys (unit names) are read in this class, by HasResearchedAllUnits, to tell which
    /// units are being researched.
    /// </summary>
    [JsonProperty] public Dictionary<string, float> CurrentUnitsResearch { get; set; }
    [JsonProperty] public List<Policy> ListActivePolicies { get; set; }


    /// <summary>
    /// These runtime values are overwritten by CalculateMaxManpower, GetFieldedManpower,
    /// CalculateTurnIncome and CalculateTotalUnitsUpkeep. Read them only after the matching method
    /// has run this turn.
    /// </summary>
    [NonSerialized] public int NumberOfVPsOwned;
    [NonSerialized] public int baseIncome;
    [NonSerialized] public int turnIncome;
    [NonSerialized] public int upkeepCost;
    [NonSerialized] public int tilesDestroyedIncomeLoss;
    [NonSerialized] public int ManpowerMax;
    [NonSerialized] public int ManpowerUsed;
    [NonSerialized] public int GroundForces;
    [NonSerialized] public int AirForces;
    [NonSerialized] public int NavalForces;

    [JsonProperty] public int TotalUnitsBought { get; set; }
    [JsonProperty] public int TotalUnitsLost { get; set; }
    [JsonProperty] public int TotalUnitsDestroyed { get; set; }
    [JsonProperty] public int TotalMoneySpent { get; set; }
    [JsonProperty] public int TotalMoneyEarned { get; set; }
    [JsonProperty] public int TurnUnitsBought { get; set; }
    [JsonProperty] public int TurnUnitsDestroyed { get; set; }
    [JsonProperty] public int TurnUnitsLost { get; set; }
    [JsonProperty] public int TurnMoneySpent { get; set; }
    [JsonProperty] public int TurnMoneyEarned { get; set; }
    [JsonProperty] public int SafariKillCount { get; set; }
    [JsonProperty] public float TotalDamageDealt { get; set; }
    [JsonProperty] public float TotalTilesBombed { get; set; }

    /// <summary>
    /// Copies of the previous turn's counters, filled by BackupTurnStatsAndReset just before the
    /// live counters are zeroed.
    /// </summary>
    [JsonProperty] public int TurnUnitsBoughtBackup { get; set; }
    [JsonProperty] public int TurnUnitsDestroyedBackup { get; set; }
    [JsonProperty] public int TurnUnitsLostBackup { get; set; }
    [JsonProperty] public int TurnMoneySpentBackup { get; set; }
    [JsonProperty] public int TurnMoneyEarnedBackup { get; set; }
    /// <summary>
    /// The setter is private, so within this class the value changes only through
    /// SetAvailableManpower, AddManpower and RemoveManpower.
    /// </summary>
    [JsonProperty] public int ManpowerAvailable { get; private set; }

    [JsonProperty] public int EventMoneyToProcess { get; set; }

    [JsonProperty] public List<LineData> LineDatas { get; set; }
    /// <summary>
    /// Keyed by turn number, with one snapshot per turn. AddTurnStats keeps the first snapshot
    /// taken in a turn.
    /// </summary>
    [JsonProperty] public Dictionary<ushort, Statistic> Stats { get; set; }

    /// <summary>
    /// Of these cached flags, only the GivenPlayer set is filled in this class, by
    /// CacheAllianceAndWarForGivenPlayer.
    /// </summary>
    [NonSerialized] public bool isAtWarWithCurrentPlayer, isAlliedWithCurrentPlayer, noRelationWithCurrentPlayer;
    [NonSerialized] public bool isAtWarWithHumanPlayer, isAlliedWithHumanPlayer, noRelationWithHumanPlayer;
    [NonSerialized] public bool isAtWarWithGivenPlayer, isAlliedWithGivenPlayer, noRelationWithGivenPlayer;

    [NonSerialized] public float ratio;

    /// <summary>
    /// PlayersAtWar, AlliedPlayers and UnitCategoriesQuantity are not created here. They must be
    /// assigned elsewhere, UnitCategoriesQuantity through CheckForMissingUnitsCategories, before
    /// the diplomacy, income, manpower or unit methods are used.
    /// </summary>
    public Player(string p_name)
    {
        Name = p_name;
        Faction = "Neutral";
        ListOfUnits = new List<Unit>();
        ListOfUnitsResearched = new List<string>();
        CurrentUnitsResearch = new Dictionary<string, float>();
        ListActivePolicies = new List<Policy>();
        PurchasedUnits = new Dictionary<string, int>();
        Truces = new Dictionary<string, int>();
        Stats = new Dictionary<ushort, Statistic>();
        LineDatas = new List<LineData>();
        Rank = 1;
        XP = 0;
        // 10 is the neutral multiplier. SetDefaultIncomeModifier can later replace it based on
        // difficulty.
        IncomeModifier = 10;
    }

    /// <summary>
    /// Humans always get 10. Computer players get 5 at difficulty 1 or lower, 10 at 2, 20 at 3 and
    /// 30 at 4 or higher. For example, an AI at difficulty 3 with 400 raw tile income is scaled to
    /// 800 in CalculateTurnIncome.
    /// </summary>
    public void SetDefaultIncomeModifier()
    {
        if (IsComputer)
        {
            if (PlayerSettings.GetInstance().DifficultyLevel <= 1)
            {
                IncomeModifier = 5; 
            }
            else if (PlayerSettings.GetInstance().DifficultyLevel <= 2)
            {
                IncomeModifier = 10; 
            }
            else if (PlayerSettings.GetInstance().DifficultyLevel == 3)
            {
                IncomeModifier = 20;
            }
            else if (PlayerSettings.GetInstance().DifficultyLevel >= 4)
            {
                IncomeModifier = 30; 
            }
        }
        else {
            IncomeModifier = 10; 
        }
    }

    /// <summary>
    /// Scans PurchasedUnits for the unit's name and returns true once that count is at least
    /// MaxPurchaseTime. For example, MaxPurchaseTime 2 with 2 bought returns true. A unit never
    /// bought is absent from the dictionary and returns false.
    /// </summary>
    public bool HasReachedMaxPurchaseLimit(Unit p_unit)
    {
        foreach (var pair in PurchasedUnits)
        {
            var unitName = pair.Key;
            var purchasedCount = pair.Value;
            if (unitName == p_unit.Name)
            {
                if (purchasedCount >= p_unit.MaxPurchaseTime) // Check the maximum limit
                {
                    return true; // max limit
                }
            }
        }
        return false; 
    }

    /// <summary>
    /// Counts every unit in p_gameUnits that belongs to this country and marks as researched those
    /// whose production date is not after the map date. It then sets research points to that count
    /// divided by 35, with a minimum of 1. It also writes month 1 into units whose ProductionMonth
    /// is 0, changing the passed-in objects.
    /// </summary>
    public void SetDefaultResearchPointsAmount(List<Unit> p_gameUnits)
    {
        int count = 0;
        foreach (Unit unit in p_gameUnits)
        {
            if (unit.Country == Country)
            {
                count += 1;

                // Month 0 is invalid for DateTime, so it is treated as January.
                if (unit.ProductionMonth == 0)
                {
                    unit.ProductionMonth = 1;
                }

                DateTime d;
                // DateTime throws ArgumentOutOfRangeException for an out-of-range year or month.
                // The fallback is January 1 of the current map year, which is never after the map
                // date, so such a unit is always added as researched.
                try
                {
                    d = new DateTime((int)unit.ProductionYear, (int)unit.ProductionMonth, 1);
                }
                catch
                {
                    d = new DateTime(GameData.GetInstance().map.Date.Year, 1, 1);
                }

                if (d <= GameData.GetInstance().map.Date && !ListOfUnitsResearched.Contains(unit.Name))
                {
                    ListOfUnitsResearched.Add(unit.Name);
                }
            }
        }

        // Integer division: 70 units give 2 points and 20 units give 0, which the next check
        // raises to 1. When no unit matches, the current value is kept unless it is 0.
        if(count != 0) 
            NumberOfAvailableResearchPoints = (short)(count / 35);
        
        if (NumberOfAvailableResearchPoints == 0)
            NumberOfAvailableResearchPoints = 1;
    }

    /// <summary>
    /// Call once at the turn boundary. The backups are taken before zeroing, so a second call in
    /// the same turn would overwrite them with zeros.
    /// </summary>
    public void BackupTurnStatsAndReset()
    {
        TurnUnitsBoughtBackup = TurnUnitsBought;
        TurnUnitsDestroyedBackup = TurnUnitsDestroyed;
        TurnUnitsLostBackup = TurnUnitsLost;
        TurnMoneySpentBackup = TurnMoneySpent;
        TurnMoneyEarnedBackup = TurnMoneyEarned;

        TurnUnitsBought = 0;
        TurnUnitsLost = 0;
        TurnUnitsDestroyed = 0;
        TurnMoneySpent = 0;
        TurnMoneyEarned = 0;
    }

    /// <summary>
    /// Records a snapshot of this turn's unit count, money, manpower, income, HQ points, VPs and
    /// unit mix. GetFieldedManpower also refreshes GroundForces, AirForces, NavalForces and
    /// ManpowerUsed as a side effect. IncomeAmount reads baseIncome, so CalculateTurnIncome should
    /// have run first.
    /// </summary>
    public void AddTurnStats()
    {
        Statistic l_stat = new Statistic();
        l_stat.NumberOfUnits = (short)CountOurUnits();
        l_stat.MoneyAmount = MoneyAmount;
        l_stat.ManpowerAmount = GetFieldedManpower();
        l_stat.RealisticManpowerAmount = ManpowerAvailable;
        l_stat.IncomeAmount = baseIncome;
        l_stat.HQpointsAMount = (byte)HighCommandPoints;
        l_stat.VPsAmount = (short)CountOurVPs();
        CountUnitTypesForStatistic(l_stat);

        // The turn count is cast to ushort as the key. If a snapshot already exists for this turn,
        // the new one is discarded.
        if (!Stats.ContainsKey((ushort)GameData.GetInstance().map.turnCount))
            Stats.Add((ushort)GameData.GetInstance().map.turnCount, l_stat);

    }

    //counts the unit types for the faction power rating
    public void CountUnitTypesForStatistic(Statistic p_stat)
    {
        // Reserve units are skipped. Each check is independent, so a unit that matches more than
        // one rule adds to every matching counter.
        foreach (Unit unit in ListOfUnits)
        {
            if (!unit.IsReserve)
            {
                // MaxMP > 0 leaves out units that cannot move, and armoured trains are not counted
                // as tanks even though their Type is Tank.
                if (unit.Type == "Tank" && unit.MaxMP > 0 && !unit.IsArmouredTrain)           
                    p_stat.TanksNumber += 1;

                if (unit.FilterType == "FilterBoat" && unit.MaxMP > 0)                        
                    p_stat.ShipsNumber += 1;

                if (unit.Type == "Plane" && unit.MaxMP > 0)                                   
                    p_stat.PlanesNumber += 1;

                if (unit.FilterType == "FilterArtillery")                                     
                    p_stat.ArtilleryNumber += 1;

                if (unit.FilterType == "FilterInfantry")                                      
                    p_stat.InfantryNumber += 1;
            }
        }
    }

    //counts the total number of victory points owned
    public int CountOurVPs()
    {
        int total = 0;

        // Counts every listed VP tile whose owner name equals ours. Unlike the income and manpower
        // loops, it does not also check IsVictoryPoint.
        foreach (TileGO tilego in MapGO.listOfAllVps)
        {
            if (tilego.tile.OwnerName == Name)
                total++;
        }

        return total;
    }

    //counts the total number of all units 
    public int CountOurUnits()
    {
        // Reserve units are left out, so this is the count of units in the field.
        int nbOfUnits = 0;

        for (int i = 0; i < ListOfUnits.Count; i++)
        {
            if(!ListOfUnits[i].IsReserve)
                nbOfUnits++;
        }

        return nbOfUnits;
    }

    //count current core units
    public int CountCurrCoreUnits()
    {
        // Counts core units whether or not they are in reserve.
        int nbOfUnits = 0;

        for (int i = 0; i < ListOfUnits.Count; i++)
        {
            if (ListOfUnits[i].IsCoreUnit)
                nbOfUnits++;
        }

        return nbOfUnits;
    }

    //depending if manpower is finite or not, we'll return different amount
    //if it's not finite, we return the amount we can still field in our units
    //if it's finite, we return the manpower stock we have left to use
    public int GetAvailableManpower()
    {
        // Without finite manpower, the value is the headroom between the maximum and what units
        // already use. For example, max 5000 and fielded 5200 clamps to 0.
        if (PlayerSettings.GetInstance().FiniteManpower)
            return ManpowerAvailable;
        else
            return Mathf.Clamp(CalculateMaxManpower() - GetFieldedManpower(), 0, Int32.MaxValue);
    }

    //counts manpower units are using
    public int GetFieldedManpower()
    {
        // Every unit in ListOfUnits counts, reserves included. Boats go to naval, planes to air
        // and everything else to ground. The total is also stored in ManpowerUsed, which
        // AddManpower reads.
        int total = 0;
        GroundForces = 0;
        AirForces = 0;
        NavalForces = 0;

        foreach (Unit unit in ListOfUnits)
        {
            total += unit.manpowerCost;

            if (unit.FilterType == "FilterBoat")
            {
                NavalForces += unit.manpowerCost;
            }
            else if (unit.Type == "Plane")
            {
                AirForces += unit.manpowerCost;
            }
            else
            {
                GroundForces += unit.manpowerCost;
            }
        }

        ManpowerUsed = total;

        return total;
    }

    //calculates the max manpower owned
    //can be used to know the total manpower if it's our finite setting or recalculated every time it's set to our preferences
    public int CalculateMaxManpower()
    {
        // The ManpowerMax field keeps the value before the conscription multiplier, while the
        // return value includes it; AddManpower caps against the field. After the tile and turn
        // bonuses, being at peace halves the field. Then only the first of Conscription1,
        // Conscription2 or Conscription3 found scales the result by 1.1, 1.2 or 1.3.
        ManpowerMax = 0;

        bool EarlyMobilizationIsActive = HasActivePolicy(Policies.Type.Early_mobilization);
        bool PartialMobilizationIsActive = HasActivePolicy(Policies.Type.Partial_mobilization);
        bool WarEconomyIsActive = HasActivePolicy(Policies.Type.War_economy);
        bool TotalMobilizationIsActive = HasActivePolicy(Policies.Type.Total_mobilization);

        //for civilian consent
        bool BalancedApproachIsActive = HasActivePolicy(Policies.Type.Balanced_Approach);
        bool AggressiveApprochIsActive = HasActivePolicy(Policies.Type.Aggressive_Approach);
        bool SecretPoliceoIsActive = HasActivePolicy(Policies.Type.Secret_Police);
        bool forcedLaborIsActive = HasActivePolicy(Policies.Type.Forced_labor);

        int num;
        int baseManpower;
        // Only tiles that are victory points and owned by this player contribute.
        foreach (TileGO vp in MapGO.listOfAllVps)
        {
            if (vp.tile.IsVictoryPoint && vp.tile.OwnerName == Name)
            {
                // A tile counts as occupied when its original country differs from this player's
                // Country.
                bool IsOccupied = vp.tile.OriginalCountryOwner != Country;

                // A nonzero editor override replaces the tile's own manpower value.
                if (vp.tile.EditorOverwrite_manpower != 0)
                    baseManpower = vp.tile.EditorOverwrite_manpower;
                else
                    baseManpower = vp.tile.Manpower;

                num = baseManpower;

                // Occupied tiles start from OccupiedManpower, but policy bonuses are fractions of
                // baseManpower, and only the first matching civilian policy applies. For example,
                // base 1000, occupied 400 and Balanced_Approach give 400 + 150 = 550.
                if (IsOccupied)
                    num = vp.tile.OccupiedManpower;

                if (IsOccupied)
                {
                    if (BalancedApproachIsActive)
                    {
                        num += (int)Math.Round(baseManpower * 0.15f);
                    }
                    else if (AggressiveApprochIsActive)
                    {
                        num += (int)Math.Round(baseManpower * 0.08f);
                    }
                    else if (SecretPoliceoIsActive)
                    {
                        num += (int)Math.Round(baseManpower * 0.05f);
                    }
                    else if (forcedLaborIsActive)
                    {
                        num += (int)Math.Round(baseManpower * 0.05f);
                    }
                }

                // Villages give up manpower under mobilization policies, and only the first active
                // one applies. For example, a village with base 200 under War_economy loses 60.
                if (vp.tile.enumType == TileTypes.CITY && vp.tile.Name == "Village")
                {
                    if (EarlyMobilizationIsActive)
                    {
                        num -= (int)Math.Round(baseManpower * 0.05f);
                    }
                    else if (PartialMobilizationIsActive)
                        num -= (int)Math.Round(baseManpower * 0.15f);
                    else if (WarEconomyIsActive)
                        num -= (int)Math.Round(baseManpower * 0.3f);
                    else if (TotalMobilizationIsActive)
                        num -= (int)Math.Round(baseManpower * 0.5f);
                }

                ManpowerMax += num;
            }
        }

        //if we use short month, then the manpower has the same modifier applied up
        if (GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn > 0)
        {
            // Adds a per-turn growth of 1% for minor countries or 2% for others, scaled by days
            // per turn over 31. For example, ManpowerMax 10000, a major country, 31-day turns and
            // turn 5 give 200 × 4 = 800, and Aggressive_propaganda adds 240 for 1040.
            float ratio = GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn / 31f;
            int bonusManpower;

            if (MapGO.instance.IsMinor(Country))
                bonusManpower = (int)(ManpowerMax * 0.01f * ratio);
            else
                bonusManpower = (int)(ManpowerMax * 0.02f * ratio);

            // The per-turn bonus is truncated to int before it is multiplied by the turns elapsed,
            // so turn 1 adds nothing.
            bonusManpower *= (GameData.GetInstance().map.turnCount - 1);

            if (HasActivePolicy(Policies.Type.Aggressive_propaganda))
                bonusManpower += (int)Math.Round(bonusManpower * 0.3f);

            ManpowerMax += bonusManpower;
        }

        //if we are at peace, increasing manpower doesn't make sense
        if (PlayersAtWar.Count == 0)
            ManpowerMax /= 2;

        //extra manpower for conscription
        if (HasActivePolicy(Policies.Type.Conscription1))
            return (int)(ManpowerMax * 1.1f);
        else if (HasActivePolicy(Policies.Type.Conscription2))
            return (int)(ManpowerMax * 1.2f);
        else if (HasActivePolicy(Policies.Type.Conscription3))
            return (int)(ManpowerMax * 1.3f);
        else
            return ManpowerMax;
    }

    //calculation of the income per turn
    public int CalculateTurnIncome()
    {
        // Resets the runtime income fields, because each call rebuilds them from the map.
        turnIncome = 0;
        baseIncome = 0;
        tilesDestroyedIncomeLoss = 0;

        bool IsOccupied;
        int num;

        bool IndustrialOvertimeIsActive = HasActivePolicy(Policies.Type.Industrial_overtime);
        bool EarlyMobilizationIsActive = HasActivePolicy(Policies.Type.Early_mobilization);
        bool PartialMobilizationIsActive = HasActivePolicy(Policies.Type.Partial_mobilization); 
        bool WarEconomyIsActive = HasActivePolicy(Policies.Type.War_economy);
        bool TotalMobilizationIsActive = HasActivePolicy(Policies.Type.Total_mobilization);
        bool minimalBombingDamageIsActive = HasActivePolicy(Policies.Type.Minimized_destruction);

        //for civilian consent
        bool BalancedApproachIsActive = HasActivePolicy(Policies.Type.Balanced_Approach);
        bool AggressiveApprochIsActive = HasActivePolicy(Policies.Type.Aggressive_Approach);
        bool SecretPoliceoIsActive = HasActivePolicy(Policies.Type.Secret_Police);
        bool forcedLaborIsActive = HasActivePolicy(Policies.Type.Forced_labor);

        int amount;
        foreach (TileGO vp in MapGO.listOfAllVps)
        {
            if (vp.tile.IsVictoryPoint && vp.tile.OwnerName == Name)
            {
                // Occupation here compares the tile owner's Country with the tile's
                // OriginalCountryOwner.
                IsOccupied = vp.tile.ownerPlayer.Country != vp.tile.OriginalCountryOwner;

                // A nonzero editor override replaces the tile's MoneyProductionPerTurn. All later
                // bonuses are fractions of this num.
                if (vp.tile.EditorOverwrite_income != 0)
                    num = vp.tile.EditorOverwrite_income;
                else
                    num = vp.tile.MoneyProductionPerTurn;

                // Occupied tiles pay OccupiedMoneyProductionPerTurn, while the bonuses below still
                // scale from the unoccupied num.
                amount = num;
                if(IsOccupied)
                    amount = vp.tile.OccupiedMoneyProductionPerTurn;

                // A damaged tile (NumberOfTurnsAtLowProd > 0) pays nothing, or half of num with
                // Minimized_destruction, which replaces any occupied amount. For example, num 100
                // gives amount 50 and a loss of 50 with the policy, or amount 0 and a loss of 100
                // without it.
                if (num > 0 && vp.tile.NumberOfTurnsAtLowProd > 0)
                {
                    if (minimalBombingDamageIsActive)
                    {
                        amount = num / 2;
                        tilesDestroyedIncomeLoss += amount;
                    }
                    else
                    {
                        amount = 0;
                        tilesDestroyedIncomeLoss += num;
                    }
                }

                // Policy adjustments apply only to a positive amount, so a tile reduced to 0 by
                // damage gets no bonus.
                if (amount > 0)
                {
                    //income increase
                    if (IndustrialOvertimeIsActive)
                    {
                        // Factory or refinery tiles gain 35% of num and villages lose 40%. For
                        // example, a factory with num 100 goes from 100 to 135.
                        if (vp.tile.enumType == TileTypes.FACTORY || vp.tile.enumType == TileTypes.REFINERY)
                            amount += (int)Math.Round(num * UNIT_LEND_LEASE_COST_MODIFIER);
                        else if (vp.tile.Name == "Village")
                            amount -= (int)Math.Round(num * 0.4f);
                    }

                    //overtaken income
                    if (IsOccupied)
                    {
                        // Only the first matching civilian policy applies. Forced_labor adds 30%
                        // here, while it adds 5% in CalculateMaxManpower.
                        if (BalancedApproachIsActive)
                        {
                            amount += (int)Math.Round(num * 0.15f);
                        }
                        else if (AggressiveApprochIsActive)
                        {
                            amount += (int)Math.Round(num * 0.08f);
                        }
                        else if (SecretPoliceoIsActive)
                        {
                            amount += (int)Math.Round(num * 0.05f);
                        }
                        else if (forcedLaborIsActive)
                        {
                            amount += (int)Math.Round(num * 0.3f);
                        }
                    }

                    // Mobilization policies raise income while CalculateMaxManpower lowers village
                    // manpower for them. Only the first active one applies.
                    if (EarlyMobilizationIsActive)
                    {
                        amount += (int)Math.Round(num * 0.05f);
                    }
                    else if (PartialMobilizationIsActive)
                    {
                        amount += (int)Math.Round(num * 0.1f);
                    }
                    else if (WarEconomyIsActive)
                    {
                        amount += (int)Math.Round(num * 0.15f);
                    }
                    else if (TotalMobilizationIsActive)
                    {
                        amount += (int)Math.Round(num * 0.25f);
                    }

                }

                turnIncome += amount;
            }
        }

        //apply easy mode/hard mode
        turnIncome = (int)(turnIncome * ((float)IncomeModifier / 10f));

        //fixed money
        turnIncome += FixedIncome;

        //we add back the loss of destroyed tiles to show the ingame income a bit better
        baseIncome = turnIncome + tilesDestroyedIncomeLoss;

        //compensation since the upkeep is only when at war
        if (PlayersAtWar.Count == 0)
            turnIncome /= 2;

        // By this point turnIncome has been scaled by IncomeModifier / 10, had FixedIncome added,
        // been copied with damage losses into baseIncome, and been halved at peace. Upkeep is
        // subtracted after that. For example, raw 300 with modifier 20 gives 600, plus 50 fixed
        // gives 650, then 325 at peace and 285 after 40 upkeep.
        if (PlayerSettings.GetInstance().Upkeep)
            turnIncome += -1 * CalculateTotalUnitsUpkeep(true);

        //slighty falloff for AI since they are really good at rushing units
        if (IsComputer && Faction == "Neutral")
            turnIncome /= 2;

        // A computer player in the Neutral faction has the final figure halved again, so 285 would
        // become 142.
        return turnIncome;
    }

    /// <summary>
    /// Sums each unit's GetUpkeepCost, passing the reserve flag only while at war, and halves the
    /// total at peace. The result is stored in upkeepCost as well as returned.
    /// </summary>
    public int CalculateTotalUnitsUpkeep(bool p_applyReserveModifier)
    {
        upkeepCost = 0;
        bool isAtWar = PlayersAtWar.Count > 0;

        foreach (Unit unit in ListOfUnits)
        {
            //upkeep reserve bonus only applied if we're at war
            upkeepCost += unit.GetUpkeepCost(p_applyReserveModifier && isAtWar);
        }

        if (!isAtWar)
            upkeepCost /= 2;

        return upkeepCost;
    }

    /// <summary>
    /// When the Policies game setting is off, this always returns false, which switches off every
    /// policy effect in the income, manpower and HQ calculations.
    /// </summary>
    public bool HasActivePolicy(Policies.Type p_policyType)
    {
        if (!PlayerSettings.GetInstance().Policies)
            return false;

        foreach (Policy policy in ListActivePolicies)
        {
            if (policy.Type == p_policyType)
                return true;
        }

        return false;
    }

    //Only one per category can be selected
    public void AddPolicy(Policy p_policy, bool p_sendRPC)
    {
        // Each earlier policy in the same category is removed without a sync. RemovePolicy can
        // refund HQ points and reverses any research-point bonus.
        for (int i = 0; i < ListActivePolicies.Count; i++)
        {
            if (ListActivePolicies[i].Category == p_policy.Category)
            {
                //we remove the previous one if it was the same category
                RemovePolicy(ListActivePolicies[i].Type, false);
            }
        }

        ListActivePolicies.Add(p_policy);

        // Military scientist policies grant research points, which RemovePolicy takes back by the
        // same amount.
        if (p_policy.Type == Policies.Type.Military_scientists_1)
            NumberOfAvailableResearchPoints += 1;
        else if (p_policy.Type == Policies.Type.Military_scientists_2)
            NumberOfAvailableResearchPoints += 2;

        // One sync after all changes, so the removals above do not each send their own RPC.
        if (p_sendRPC)
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
    }

    /// <summary>
    /// Removes the first policy of the given type. The Strategic_Flexibility check runs before the
    /// removal, so removing that policy itself still triggers the refund.
    /// </summary>
    public void RemovePolicy(Policies.Type p_policyType, bool p_sendRPC)
    {
        for (int i = 0; i < ListActivePolicies.Count; i++)
        {
            if (ListActivePolicies[i].Type == p_policyType)
            {
                if (p_policyType == Policies.Type.Military_scientists_1)
                    NumberOfAvailableResearchPoints -= 1;
                else if (p_policyType == Policies.Type.Military_scientists_2)
                    NumberOfAvailableResearchPoints -= 2;

                //strategic flexibility
                if (HasActivePolicy(Policies.Type.Strategic_Flexibility))
                {
                    // The refund is 30% of the policy's HighCommandPointsCost, truncated by the
                    // cast. For example, a cost of 15 gives 4.5, which becomes 4 points.
                    AddHQPoints((byte)(Policies.GetPolicy(ListActivePolicies[i].Type).HighCommandPointsCost * 0.3f), false);
                }

                ListActivePolicies.RemoveAt(i);
                break;
            }
        }

        if (p_sendRPC)
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
    }

    /// <summary>
    /// Same as the type-based overload but matches on p_policy.Type, so changes to one overload
    /// need to be mirrored in the other.
    /// </summary>
    public void RemovePolicy(Policy p_policy, bool p_sendRPC)
    {
        for (int i = 0; i < ListActivePolicies.Count; i++)
        {
            if (ListActivePolicies[i].Type == p_policy.Type)
            {
                if (p_policy.Type == Policies.Type.Military_scientists_1)
                    NumberOfAvailableResearchPoints -= 1;
                else if (p_policy.Type == Policies.Type.Military_scientists_2)
                    NumberOfAvailableResearchPoints -= 2;

                //strategic flexibility
                if (HasActivePolicy(Policies.Type.Strategic_Flexibility))
                {
                    AddHQPoints((byte)(Policies.GetPolicy(ListActivePolicies[i].Type).HighCommandPointsCost * 0.3f), false);
                }

                ListActivePolicies.RemoveAt(i);
                break;
            }
        }

        if (p_sendRPC)
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
    }

    //all getter/setter to simplify the code

    public void SetAvailableManpower(int p_amount)
    {
        // Floors at zero, but there is no upper bound, unlike AddManpower.
        ManpowerAvailable = p_amount;

        if (ManpowerAvailable < 0)
            ManpowerAvailable = 0;
    }

    /// <summary>
    /// Growth is added without a sync, so the caller sends the state when needed.
    /// </summary>
    public void AddNewTurnManpower()
    {
        AddManpower(GetManpowerGrowth(), false);
    }

    /// <summary>
    /// Growth is 3% of the maximum per 30 days, and AI players get a multiplier by difficulty. For
    /// example, max 10000 with 15-day turns for an AI at difficulty 3 gives 10000 × 0.06 × 0.5 =
    /// 300. If days per turn is 0, ratio is 0 and growth is 0.
    /// </summary>
    public int GetManpowerGrowth()
    {
        int maxManpower = CalculateMaxManpower();
        float ratio = GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn / 30f;
        float percentage = 0.03f;

        if (IsComputer)
        {
            switch (PlayerSettings.GetInstance().DifficultyLevel)
            {
                case 2:
                    percentage *= 1.5f;
                    break;
                case 3:
                    percentage *= 2;
                    break;
                case 4:
                    percentage *= 3;
                    break;
                default:
                    percentage *= 1;
                    break;
            }
        }

        return (int)(maxManpower * percentage * ratio);
    }

    /// <summary>
    /// Adds manpower but never beyond the room left under the maximum. For example, ManpowerMax
    /// 8000, used 5000 and available 2500 leave 500, so adding 800 adds 500. A zero amount returns
    /// at once without refreshing anything.
    /// </summary>
    public void AddManpower(int p_amount, bool p_sendRPC = true)
    {
        if (p_amount == 0)
            return;

        // These calls refresh the ManpowerMax and ManpowerUsed fields that the room calculation
        // reads. ManpowerMax is the value before conscription.
        CalculateMaxManpower();
        GetFieldedManpower();

        int amountLeft = ManpowerMax - ManpowerUsed - ManpowerAvailable;

        //you can't add more than what you originally had
        if (amountLeft <= 0)
            return;

        if (p_amount > amountLeft)
            p_amount = amountLeft;

        ManpowerAvailable += p_amount;

        if (ManpowerAvailable > ManpowerMax)
            ManpowerAvailable = ManpowerMax;

        // UI refresh and sync happen only in play and with finite manpower. Otherwise the value
        // changes only locally.
        if (!MainMenu.isEditor)
            if (PlayerSettings.GetInstance().FiniteManpower)
            {
                UIManager.instance.RefreshManpower();

                if (p_sendRPC)
                    Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
            }
    }

    /// <summary>
    /// Unlike SetAvailableManpower, this does not floor at zero, so callers must not remove more
    /// than is available.
    /// </summary>
    public void RemoveManpower(int p_amount, bool p_sendRPC)
    {
        if (p_amount == 0)
            return;

        ManpowerAvailable -= p_amount;

        if (!MainMenu.isEditor)
            if (PlayerSettings.GetInstance().FiniteManpower)
            {
                UIManager.instance.RefreshManpower();

                if (p_sendRPC)
                    Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
            }
    }

    /// <summary>
    /// Negative amounts are accepted and the balance floors at 0. The earned totals record p_amount
    /// rather than the actual change, so money 30 with AddMoney(-50) leaves 0 but lowers
    /// TotalMoneyEarned by 50.
    /// </summary>
    public void AddMoney(int p_amount, bool p_sendRPC = true)
    {
        MoneyAmount += p_amount;

        if (MoneyAmount < 0)
            MoneyAmount = 0;

        if (!MainMenu.isEditor)
        {
            TotalMoneyEarned += p_amount;
            TurnMoneyEarned += p_amount;
            UIManager.instance.RefreshMoneyAmountUI();
            if (p_sendRPC)
                Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
        }
    }

    /// <summary>
    /// Clamps to 200 with Bigger_command_centers, otherwise 100. For example, 95 + 10 gives 100
    /// without the policy.
    /// </summary>
    public void AddHQPoints(int p_amount, bool p_sendRPC = true)
    {
        if (HasActivePolicy(Policies.Type.Bigger_command_centers))
            HighCommandPoints = (short)Mathf.Clamp(HighCommandPoints + p_amount, short.MinValue + (short)1, 200);
        else
            HighCommandPoints = (short)Mathf.Clamp(HighCommandPoints + p_amount, short.MinValue + (short)1, 100);

        if (!MainMenu.isEditor)
        {
            if (p_sendRPC)
                Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
        }
    }

    /// <summary>
    /// Uses the same clamp as AddHQPoints with the amount subtracted.
    /// </summary>
    public void RemoveHQpoints(int p_amount, bool p_sendRPC)
    {
        if (HasActivePolicy(Policies.Type.Bigger_command_centers))
            HighCommandPoints = (short)Mathf.Clamp(HighCommandPoints - p_amount, short.MinValue + (short)1, 200);
        else
            HighCommandPoints = (short)Mathf.Clamp(HighCommandPoints - p_amount, short.MinValue + (short)1, 100);

        if (!MainMenu.isEditor)
        {
            if (p_sendRPC)
                Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
        }
    }

    /// <summary>
    /// The balance floors at 0, while the spent totals record the requested amount.
    /// </summary>
    public void RemoveMoney(int amount, bool p_sendRPC = true)
    {
        MoneyAmount -= amount;

        if (MoneyAmount < 0)
            MoneyAmount = 0;

        if (!MainMenu.isEditor)
        {
            TotalMoneySpent += amount;
            TurnMoneySpent += amount;
            if (MoneyAmount < 0)
                MoneyAmount = 0;

            UIManager.instance.RefreshMoneyAmountUI();

            if (p_sendRPC)
                Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
        }
    }

    /// <summary>
    /// Leaves all alliances. Joining Neutral ends every war. Joining any other faction clears both
    /// sets, ends other players' wars with us, allies with every same-faction player and, unless
    /// p_getNewAllianceWars is false, joins their wars.
    /// </summary>
    public void ChangeFaction(string p_newFactionName, bool p_getNewAllianceWars = true, bool p_sendRPC = true)
    {
        Faction = p_newFactionName;

        //we remove current allies
        foreach (string playerAmicifiedName in AlliedPlayers.ToList())
        {
            Player playerAmicified;
            if (GameData.GetInstance().FindPlayerByName(playerAmicifiedName, out playerAmicified))
            {
                // The loop runs over a ToList copy because RemoveAllianceWith changes
                // AlliedPlayers.
                RemoveAllianceWith(playerAmicified, true);
            }
        }

        if (Faction == "Neutral")
        {
            //we remove our wars with others
            foreach (string playerWarName in PlayersAtWar.ToList())
            {
                Player playerToWarWith;
                if (GameData.GetInstance().FindPlayerByName(playerWarName, out playerToWarWith))
                {
                    RemoveWarWith(playerToWarWith, true);
                }
            }
        }
        else
        {
            //we reset all wars and alliances
            PlayersAtWar = new HashSet<string>();

            // Replacing the sets leaves our name in other players' war sets, which the next loop
            // clears.
            AlliedPlayers = new HashSet<string>();
            //we remove the wars others had with us
            foreach (Player p in GameData.GetInstance().listOfPlayers)
            {
                if (p.IsAtWarWith(this))
                {
                    p.RemoveWarWith(this, true);
                }
            }
            foreach (Player p in GameData.GetInstance().listOfPlayers)
            {
                if (p.Name != Name)
                {
                    //same faction means allies
                    if (p.Faction == Faction)
                    {
                        // AddAllianceWith also ends any war we hold with that player and fires
                        // matching alliance events.
                        AddAllianceWith(p, true);
                    }

                    //we go over each battle our allies are having, that we should participate
                    if (IsAlliedWith(p))
                    {
                        // The loop runs over a copy because RemoveWarWith changes p.PlayersAtWar.
                        foreach (string playerEnemyName in p.PlayersAtWar.ToList())
                        {
                            if (playerEnemyName == Name)
                            {
                                p.RemoveWarWith(this, true);
                            }
                            else
                            {
                                Player playerEnemy;
                                if (p_getNewAllianceWars && GameData.GetInstance().FindPlayerByName(playerEnemyName, out playerEnemy))
                                {
                                    // Joined wars are not direct declarations, so no
                                    // WAR_DECLARATION events fire for them.
                                    AddWarWith(playerEnemy, false, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        if (p_sendRPC)
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });

        //we update for the player directly
        if (this == Turns.currPlayer)
            UIManager.instance.RefreshManpower();
    }

    /// <summary>
    /// Comparison is by Name, so two objects with the same name count as the same player.
    /// </summary>
    public bool IsAtWarWith(Player p_player)
    {
        //we're never at war with ourselves
        if (p_player.Name == Name)
            return false;

        return PlayersAtWar.Contains(p_player.Name);
    }

    //if we didn't directly declare to each other
    public void AddWarWith(Player p_player, bool p_actualDirectWarDeclaration, bool p_sendRPC = true)
    {
        //sometimes when we invade a player with an axis it could call this method for itself
        if (p_player == this)
            return;

        // Between these two countries, a war sets AI.playerNeedsToRedeployItsUnitsNow to this
        // player.
        if (Country == "Soviet Union" && p_player.Country == "Nazi Germany")
        {
            AI.playerNeedsToRedeployItsUnitsNow = this;
        }

        bool firstSent = false, secondSent = false;
        // Each side is added separately, so a one-sided war is completed. firstSent and secondSent
        // record which side changed, for the sync below.
        if (!IsAtWarWith(p_player))
        {
            // A player's first war fills available manpower up to its headroom. For example, max
            // 6000 and fielded 4000 offer 2000, which AddManpower then caps again.
            bool mobilizationManpower = PlayersAtWar.Count == 0;
            firstSent = true;
            PlayersAtWar.Add(p_player.Name);

            if (mobilizationManpower)
                AddManpower((int)Math.Clamp(CalculateMaxManpower() - GetFieldedManpower(), 0, CalculateMaxManpower()), false);
        }

        if (!p_player.IsAtWarWith(this))
        {
            bool mobilizationManpower = p_player.PlayersAtWar.Count == 0;
            secondSent = true;
            p_player.PlayersAtWar.Add(Name);

            if (mobilizationManpower)
                p_player.AddManpower((int)Math.Clamp(p_player.CalculateMaxManpower() - p_player.GetFieldedManpower(), 0, p_player.CalculateMaxManpower()), false);
        }

        //Events can't be play when loading world
        if (p_actualDirectWarDeclaration)
        {
            // Events fire only for direct declarations and only when this player matches
            // Player1Check and the target matches Player2Check.
            foreach (Event e in GameData.GetInstance().map.Events)
            {
                if (e.CheckType == CheckTypes.WAR_DECLARATION)
                {
                    if (Name == e.Player1Check && p_player.Name == e.Player2Check)
                        Turns.instance.ProcessSingleEvent(e, null);
                }
            }
        }

        //can't be allies while at war
        if (IsAlliedWith(p_player))
        {
            // Alliances and truces are removed without their own sync. The war sync below carries
            // these changes.
            RemoveAllianceWith(p_player, false);
        }
        if (p_player.IsAlliedWith(this))
        {
            p_player.RemoveAllianceWith(this, false);
        }
        //can't have a truce while at war
        if (HasTruceWith(p_player))
        {
            RemoveTruceWith(p_player, false);
        }
        if (p_player.HasTruceWith(this))
        {
            p_player.RemoveTruceWith(this, false);
        }

        // Only the sides whose war set changed are synced. If neither changed, nothing is sent.
        if (p_sendRPC)
        {
            if (firstSent)
                Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
            if (secondSent)
                Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { p_player });
        }
    }

    /// <summary>
    /// Removes both directions. Removing a name that is not present does nothing.
    /// </summary>
    public void RemoveWarWith(Player p_player, bool p_sendRPC = true)
    {
        PlayersAtWar.Remove(p_player.Name);
        p_player.PlayersAtWar.Remove(Name);

        if (p_sendRPC)
        {
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { p_player });
        }
    }

    /// <summary>
    /// Self is always treated as allied, compared by Name.
    /// </summary>
    public bool IsAlliedWith(Player p_player)
    {
        //we're always allies with ourselves
        if (p_player.Name == Name)
            return true;

        return AlliedPlayers.Contains(p_player.Name);
    }

    public void AddAllianceWith(Player p_player, bool p_sendRPC = true)
    {
        if (!IsAlliedWith(p_player))
        {
            AlliedPlayers.Add(p_player.Name);
        }
        if (!p_player.IsAlliedWith(this))
        {
            p_player.AlliedPlayers.Add(Name);
        }

        //can't be allies while at war
        if (IsAtWarWith(p_player))
        {
            // RemoveWarWith clears both sides, so the alliance cannot coexist with a war in either
            // direction.
            RemoveWarWith(p_player, false);
        }

        // ALLIANCE_MADE events are checked on every call with this player as Player1Check.
        foreach (Event e in GameData.GetInstance().map.Events)
        {
            if (e.CheckType == CheckTypes.ALLIANCE_MADE)
            {
                if (Name == e.Player1Check && p_player.Name == e.Player2Check)
                    Turns.instance.ProcessSingleEvent(e, null);
            }
        }

        if (p_sendRPC)
        {
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { p_player });
        }
    }

    public void RemoveAllianceWith(Player p_player, bool p_sendRPC = true)
    {
        AlliedPlayers.Remove(p_player.Name);
        p_player.AlliedPlayers.Remove(Name);

        if (p_sendRPC)
        {
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { p_player });
        }
    }

    public bool HasTruceWith(Player p_player)
    {
        //we're always at truce with ourselves
        if (p_player.Name == Name)
            return true;

        return Truces.ContainsKey(p_player.Name);
    }

    public void AddTruceWith(Player p_player, bool p_sendRPC = true)
    {
        // The default is 30 turns. With day-based turns it becomes 182 divided by days per turn,
        // using integer division, so 14-day turns give 13.
        int m_turnMax = 30;

        if (GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn > 0)
        {
            m_turnMax = 182 /*6 months*/ / GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn;
        }

        // An existing truce is not renewed, so its remaining count is kept.
        if (!HasTruceWith(p_player))
        {
            Truces.Add(p_player.Name, m_turnMax);
        }
        if (!p_player.HasTruceWith(this))
        {
            p_player.Truces.Add(Name, m_turnMax);
        }

        //can't have a truce while at war
        if (IsAtWarWith(p_player))
        {
            RemoveWarWith(p_player, false);
        }

        if (p_sendRPC)
        {
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { p_player });
        }
    }

    public void RemoveTruceWith(Player p_player, bool p_sendRPC)
    {
        // Clears both directions. A missing key is ignored by Dictionary.Remove.
        Truces.Remove(p_player.Name);
        p_player.Truces.Remove(Name);

        if (p_sendRPC)
        {
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { this });
            Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[] { p_player });
        }
    }

    /// <summary>
    /// Binds the unit to this player and gives it a free category ID before naming it and adding it
    /// to ListOfUnits. The RPC is skipped in the editor.
    /// </summary>
    public void AddUnit(Unit p_unit, bool p_sendRPC = true)
    {
        p_unit.OwnerName = Name;
        p_unit.OwnerPlayer = this;

        AssignUnitCategoryID(p_unit);

        p_unit.SetUnitCustomName();

        ListOfUnits.Add(p_unit);

        if (p_sendRPC && !MainMenu.isEditor)
            Turns.instance.Execute_RPC("RPC_AddUnit", "O", new object[] { p_unit });
    }

    /// <summary>
    /// Picks the lowest unused ID from 1 upward and reserves it. For example, IDs {1, 2, 4} give 3.
    /// A missing category key throws KeyNotFoundException.
    /// </summary>
    public void AssignUnitCategoryID(Unit p_unit)
    {
        UnitCategories category = p_unit.GetUnitCategory();

        HashSet<short> existingIDs = UnitCategoriesQuantity[category];

        // If every ID up to 32766 is taken, the loop ends and the unit gets 0.
        for (short i = 1; i < Int16.MaxValue; i++)
        {
            if (!existingIDs.Contains(i))
            {
                p_unit.CategoryID = i;
                UnitCategoriesQuantity[category].Add(i);
                return;
            }
        }

        //failed to find anything
        p_unit.CategoryID = 0;
    }

    /// <summary>
    /// Matches on ID. With UnitSuffix on, the CategoryID must also match. Only the first match is
    /// removed and its category ID is freed.
    /// </summary>
    public void RemoveUnit(Unit p_unit, bool p_sendRPC = true)
    {
        for (int i = 0; i < ListOfUnits.Count; i++)
        {
            if (ListOfUnits[i].ID == p_unit.ID)
            {
                //we need to remove the onces with the proper suffix on it, otherwise we'll remove tank 13 instead of tank 10 for instance
                if ((!PlayerSettings.GetInstance().UnitSuffix) || (PlayerSettings.GetInstance().UnitSuffix && p_unit.CategoryID == ListOfUnits[i].CategoryID))
                {
                    RemoveUnitCategoryID(ListOfUnits[i]);

                    ListOfUnits.RemoveAt(i);

                    if (p_sendRPC && !MainMenu.isEditor)
                        Turns.instance.Execute_RPC("RPC_RemoveUnit", "O", new object[] { p_unit, Name });
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Frees the ID for reuse by AssignUnitCategoryID and resets the unit's CategoryID to 0.
    /// </summary>
    public void RemoveUnitCategoryID(Unit p_unit)
    {
        UnitCategories category = p_unit.GetUnitCategory();
        UnitCategoriesQuantity[category].Remove(p_unit.CategoryID);
        p_unit.CategoryID = 0;
    }

    /// <summary>
    /// A non-empty Ideology, for example from a save or scenario, is kept. Unlisted countries get
    /// "None".
    /// </summary>
    public void SetupIdeology()
    {
        if (!string.IsNullOrEmpty(Ideology))
            return;

        switch (Country)
        {
            case "USA":
                {
                    Ideology = "Democracy";
                    break;
                }
            case "Nazi Germany":
                {
                    Ideology = "National Socialism";
                    break;
                }
            case "Italy":
            case "Japan":
            case "Finland":
            case "Manchukuo":
            case "Bulgaria":
            case "Romania":
            case "Slovakia":
            case "Croatia":
            case "Thailand":
            case "Hungary":
            case "Spain":
            case "Vichy France":
                {
                    Ideology = "Fascism";
                    break;
                }
            case "Great Britain":
            case "France":
            case "Canada":
            case "Belgium":
            case "Netherlands":
            case "Denmark":
            case "Norway":
            case "Greece":
            case "Poland":
            case "Yugoslavia":
            case "Australia":
            case "New Zealand":
            case "Luxembourg":
            case "Philippines":
            case "British Raj":
            case "Mexico":
            case "Ethiopia":
            case "Estonia":
            case "Latvia":
            case "Lithuania":
            case "Spanish Republic":
            case "Sweden":
            case "Ireland":
            case "China":
                {
                    Ideology = "Democracy";
                    break;
                }
            case "Switzerland":
            case "Portugal":
            case "Turkey":
            case "Iran":
            case "Iraq":
            case "Saudi Arabia":
            case "Iceland":
                {
                    Ideology = "Neutral";
                    break;
                }
            case "Soviet Union":
            case "Communist China":
            case "Cuba":
                {
                    Ideology = "Communism";
                    break;
                }
            default:
                {
                    Ideology = "None";
                    break;
                }
        }
    }

    /// <summary>
    /// Fascism and National Socialism count as allied with each other. Otherwise ideologies must be
    /// equal, so two "None" or two "Neutral" players also match.
    /// </summary>
    public bool IsNaturalAllyOf(Player p_player)
    {
        //fascists are allies with nazis, our only EXCEPTION in the game
        if (Ideology == "National Socialism" || Ideology == "Fascism")
        {
            if (p_player.Ideology == "Fascism" || p_player.Ideology == "National Socialism")
                return true;
        }

        return p_player.Ideology == Ideology;
    }

    /// <summary>
    /// A reserve unit is ready when TurnToProduce is 0, or right away when production takes no
    /// time.
    /// </summary>
    public bool AreThereUnitsReadyForDeployment()
    {
        bool p_productionTakesTime = PlayerSettings.GetInstance().ProductionTakesTime;

        foreach (Unit unit in ListOfUnits)
        {
            if (unit.IsReserve)
            {
                if (unit.TurnToProduce == 0 || !p_productionTakesTime)
                {
                    return true;
                }
            }
        }

        return false;
    }

    //this is used to know if the player needs to do some research
    //we only considered playable units and/or playable unit with no current researched
    public bool HasResearchedAllUnits()
    {
        //if the research tree feature is off, then we can't send any notification
        if (!PlayerSettings.GetInstance().TechTree)
            return true;

        // Returns false as soon as an own-country, non-prototype unit is neither researched nor in
        // CurrentUnitsResearch.
        foreach (Unit unitModel in StaticClass.GetAllUnits())
        {
            //we only keep the research for our player, the ones in the research tree and our researched ones only
            if (Country == unitModel.Country && !unitModel.IsPrototype && !ListOfUnitsResearched.Contains(unitModel.Name))
            {
                bool found = false;

                // This scan of the keys gives the same result as CurrentUnitsResearch.ContainsKey.
                foreach (string unitName in CurrentUnitsResearch.Keys)
                {
                    if (unitName == unitModel.Name)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The sync sends the player name with the whole list, so receivers replace their list rather
    /// than append.
    /// </summary>
    public void AddLineData(LineData p_lineData, bool p_sendRPC)
    {
        LineDatas.Add(p_lineData);

        if (p_sendRPC)
            Turns.instance.Execute_RPC("RPC_SyncLineDatas", "O", new object[] { Name, LineDatas });
    }

    /// <summary>
    /// Removes the entry from the list and destroys its scene object before syncing.
    /// </summary>
    public void RemoveLineData(LineData p_lineData, bool p_sendRPC)
    {
        LineDatas.Remove(p_lineData);
        GameObject.Destroy(p_lineData.lineObject);

        if (p_sendRPC)
            Turns.instance.Execute_RPC("RPC_SyncLineDatas", "O", new object[] { Name, LineDatas });
    }

    //allow us to have faster update on the tiles
    public void CacheAllianceAndWarForGivenPlayer(Player p_player)
    {
        // Stores relations to p_player so tile updates can read the flags without set lookups.
        isAtWarWithGivenPlayer = IsAtWarWith(p_player);
        isAlliedWithGivenPlayer = IsAlliedWith(p_player);
        noRelationWithGivenPlayer = !isAtWarWithGivenPlayer && !isAlliedWithGivenPlayer;
    }

    /// <summary>
    /// Clears each unit's tile slot and destroys its GameObject. It then empties the list and
    /// rebuilds empty category sets so IDs start again at 1.
    /// </summary>
    public void DestroyAndResetAllUnits()
    {
        foreach (Unit unit in ListOfUnits)
        {
            if (unit.unitGO)
            {
                // Planes sit in the tile's air slot and all other units in the ground slot.
                if (unit.Type == "Plane")
                {
                    unit.unitGO.tileGO.airUnitGO = null;
                    unit.unitGO.tileGO.tile.AirUnit = null;
                }
                else
                {
                    unit.unitGO.tileGO.groundUnitGO = null;
                    unit.unitGO.tileGO.tile.GroundUnit = null;
                }
                GameObject.Destroy(unit.unitGO.gameObject);
            }
        }

        ListOfUnits = new List<Unit>();
        // Setting the dictionary to null makes CheckForMissingUnitsCategories build a fresh one.
        UnitCategoriesQuantity = null;
        CheckForMissingUnitsCategories();
    }

    /// <summary>
    /// Creates the dictionary if needed and adds an empty set for each missing UnitCategories
    /// value, keeping existing sets. Call it before any unit is added or removed.
    /// </summary>
    public void CheckForMissingUnitsCategories()
    {
        if (UnitCategoriesQuantity == null)
        {
            UnitCategoriesQuantity = new Dictionary<UnitCategories, HashSet<short>>();
        }
        foreach (UnitCategories category in Enum.GetValues(typeof(UnitCategories)))
        {
            if (!UnitCategoriesQuantity.ContainsKey(category))
            {
                UnitCategoriesQuantity.Add(category, new HashSet<short>());
            }
        }
    }
}
