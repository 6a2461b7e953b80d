/*
 * Picks and buys units for the current AI player, at most one unit per call to PurchaseUnits. A
 * call with p_initializeDatabase set to true first rebuilds _unitsToChooseFromStore: it filters
 * every unit template on the map by country, alliances, date, research, map features, budget,
 * upkeep and manpower, and adjusts each kept template's Cost for policies. Each call then rolls a
 * unit category from weighted random bands, after checking what the army lacks, and walks the
 * store, priciest first, giving each matching unit its own random chance to be picked. The chosen
 * template is copied into a new unit, optional specialisations and equipment are added at extra
 * cost, and the unit is paid for and handed to the player. Any failed pick calls
 * PurchaseUnits(false) again, which reuses the cached store; _purchaseUnitsLoopCounter caps that
 * chain.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public partial class AI : MonoBehaviour {

    /// <summary>
    /// Spends the current player's money, manpower and, for commanders, high command points on one
    /// unit, then calls itself with false to try again after a failed pick. p_filterOverwrite, when
    /// not null or empty, replaces the random category roll with that filter name. Calls with false
    /// read _unitsToChooseFromStore as built by an earlier call with true.
    /// </summary>
    private void PurchaseUnits(bool p_initializeDatabase, string p_filterOverwrite = null)
    {
        // Counted on every call, including the retries the method makes on itself. This count is
        // what ends the retry chain.
        _purchaseUnitsLoopCounter++;

        // With purchases disabled on the map, the method returns before touching any state beyond
        // the counter.
        if (GameData.GetInstance().map.DisablePurchases) return;

        // Stops the chain once calls exceed twice _maxUnitPurchaseAmount. For example, with a
        // maximum of 5 the eleventh call returns at once.
        if (_purchaseUnitsLoopCounter > (_maxUnitPurchaseAmount * 2)) return;


        //ONLY WITH MANPOWER POLICY

        if (_manpowerSettingON)
            if (_currentAvailableManpower <= 0)
                return;// no point in buying anything anymore        

        // Checks that run only when the manpower setting is on and manpower is finite. They stop
        // purchases while reserves are low compared with what is already fielded.
        if (_manpowerSettingON)
        {

            if (PlayerSettings.GetInstance().FiniteManpower)
            {
                // Fielded manpower and growth per turn come from the current player, not from
                // fields cached on this AI.
                int fieldedManpower = Turns.currPlayer.GetFieldedManpower();
                int manpowerGrowth = Turns.currPlayer.GetManpowerGrowth();
                // Float division, so a fielded manpower of zero gives infinity rather than an
                // exception, and the 15% test below then fails. For example, 300 available against
                // 3000 fielded gives 0.1, which is under the limit.
                float ratioAvailable = ((float)_currentAvailableManpower / (float)fieldedManpower);

                // If no more than one turn of growth is left, nothing is bought.
                if (_currentAvailableManpower <= manpowerGrowth) return;

                //< 15
                if (ratioAvailable < 0.15f)
                {
                    // Below 15% of fielded manpower, buying goes on only for players with a
                    // manpower cap of at least one million. Such a player must also hold at least
                    // one turn of base income in money and have more than two turns of growth
                    // available. Any other player stops here.
                    if (Turns.currPlayer.ManpowerMax >= 1000000)
                    {
                        if (Turns.currPlayer.MoneyAmount >= Turns.currPlayer.baseIncome)
                        {
                            if (_currentAvailableManpower <= (manpowerGrowth * 2)) return;
                        }
                        else return;
                    }
                    else return;
                }
            }
        }


        //UPKEEP
        if (_upkeepSettingON)
            if (GetUpkeepToBaseIncomeRatio() >= GetUpkeepThresholdForAcceptingNewUnits())
                return;// no point in buying anything anymore


        // Rebuilds the purchasable store and the _has* flags from scratch. Those flags say which
        // categories the store contains and are read by the needs checks further down.
        if (p_initializeDatabase)
        {
            _hasEngineers = false;
            _hasInfantry = false;
            _hasTanks = false;
            _hasArtillery = false;
            _hasAT = false;
            _hasAA = false;
            _hasShips = false;
            _hasFighters = false;
            _hasCAS = false;
            _hasStrategicBombers = false;
            _hasBarrageBalloons = false;
            _hasSupplyDepots = false;
            _hasATinfantry43 = false;
            // A fresh list, so templates kept by earlier turns are dropped before the filter loop
            // refills it.
            _unitsToChooseFromStore = new List<Unit>();
            // Marks the 1935 to 1946 span in which the unit age limits below are applied.
            bool isWWII = _currYear >= 1935 && _currYear <= 1946;

            // Recomputes turn income before the upkeep test in the loop reads turnIncome.
            Turns.currPlayer.CalculateTurnIncome();

            //ADDITIONNAL UNITS AVAILABLE FROM ALLIES

            HashSet<string> alliedCountries = new HashSet<string>();

            // Collects allied countries whose units may be bought as imports. Only allies from the
            // seven listed countries qualify, and with historical focus an ally must also share
            // the current player's ideology.
            foreach (Player p in GameData.GetInstance().listOfPlayers)
            {
                if (p.isAlliedWithCurrentPlayer)
                {
                    if (_isHistoricalFocusON)
                    {
                        if (p.Ideology != Turns.currPlayer.Ideology)
                            continue;
                    }

                    // If the current player is one of these six countries, no allied country is
                    // added, so only its own units can enter the store. France is handled
                    // separately and joins this rule up to 1940.
                    if (_currPlayerCountry == "Nazi Germany" || _currPlayerCountry == "Japan" || _currPlayerCountry == "Italy" || _currPlayerCountry == "Soviet Union" || _currPlayerCountry == "USA" || _currPlayerCountry == "Great Britain")
                        continue;
                    if (_currPlayerCountry == "France")
                    {
                        if (_currYear <= 1940) continue;
                    }


                    if (p.Country == "Nazi Germany" || p.Country == "Japan" || p.Country == "Italy" || p.Country == "Soviet Union" || p.Country == "USA" || p.Country == "Great Britain" || p.Country == "France")
                    {
                        alliedCountries.Add(p.Country);
                    }
                }
            }

            // Walks every unit template on the map. A template that survives all the checks below
            // and is available on date is priced and added to the store.
            foreach (Unit unit in MapGO.instance.listOfAllUnits)
            {
                // A unit of another country is kept only when that country is an allied import
                // source and the unit is neither a commander, a building nor infantry.
                if (unit.Country != _currPlayerCountry)
                    if (!(alliedCountries.Contains(unit.Country) && !unit.IsCommander && unit.FilterType != "FilterBuilding" && unit.FilterType != "FilterInfantry"))
                        continue;//ONLY have available : our units AND units from allies AND commanders allied  AND buildings
                if (unit.IsMine)
                    continue;
                if (unit.IsSupplyShip)
                    continue;
                if (unit.IsPartisans)
                    continue;
                if (unit.TileBuilding)
                    continue;
                if (unit.IsMineFlail && unit.FilterType != "FilterInfantry")
                    continue;
                // Missiles need at least one launch site of ours.
                if (unit.IsMissile && _numberOfOurLaunchSites == 0)
                    continue;
                if (unit.IsCavalry && _currYear >= 1941)
                    continue;
                // Carrier-refuelled planes of these two countries need a carrier of ours.
                if (unit.CanBeRefueledOnCarrier && _numberOfOurCarriers == 0 && (unit.Country == "Nazi Germany" || unit.Country == "France"))
                    continue;
                if (unit.BuiltByEngineers && !_ownsEngineers)
                    continue;
                // While winning, militia and volkssturm units are left out.
                if (_areWeWinning)
                {
                    if (unit.GetNameToLower().Contains("militia") || unit.GetNameToLower().Contains("volkssturm"))
                        continue;
                }

                if (unit.IsArmouredTrain)
                    if (unit.Name.Contains("Gustav")) continue;

                // Units whose names contain "garrison" are never bought by the AI here.
                if (unit.GetNameToLower().Contains("garrison")) continue;//can be created only by market garden units action button

                // This named unit is only offered when the map is in winter and allows snow.
                if (unit.Name == "NKL-26")
                {
                    if (!GameData.GetInstance().map.IsWinter || !GameData.GetInstance().map.AllowSnowInWinter) continue;
                }

                // Without a harbour, boats and coastal batteries are left out. Without an airport,
                // planes are left out.
                if (!_hasHarbour)
                    if (unit.FilterType == "FilterBoat" || unit.CoastalBattery)
                        continue;

                if (!_hasAirport)
                    if (unit.Type == "Plane")
                        continue;

                // Without heavy production means, these heavy units are left out: armour over 20,
                // anti-tank units with hard damage over 60, and artillery with soft damage over
                // 15.
                if (!_hasHeavyProductionMeans)
                    if (unit.Armour > 20 || (unit.HardDamage > 60 && unit.FilterType == "FilterAntitank") || (unit.SoftDamage > 15 && unit.FilterType == "FilterArtillery"))
                        continue;

                if (unit.IsPrototype)
                {
                    if (_isHistoricalFocusON || PlayerSettings.GetInstance().PrototypesDisabled)
                        continue;
                }
                if (unit.IsConvoy)
                    continue;

                // Marines need at least 10% sea tiles on the map.
                if (unit.GetNameToLower().Contains("marines"))
                {
                    if (_seaTilesPercentage < 10f)
                        continue;
                }

                // Commanders face extra gates: one per turn, none in campaigns, and enough units
                // of the kinds they lead. A naval commander needs 5 ships. Each filter named in
                // CommanderTargets needs at least 5 of our units of that kind.
                if (unit.IsCommander)
                {
                    if (_boughtCommanderThisTurn)
                        continue;

                    if (_isCampaign)
                        continue;

                    if (unit.Type == "Boat" && _numberOfOurShips < 5)
                        continue;

                    // No first commander until the player owns 30 units.
                    if (_numberOfOurCommanders == 0 && Turns.currPlayer.ListOfUnits.Count < 30)
                        continue; // we must have many units before having the first commander

                    // Integer division comes before the +1. With 70 units, 1 or 2 commanders give
                    // 71 and 36, which pass the 35 limit, but 3 commanders give 23 + 1 = 24, which
                    // fails.
                    if (_numberOfOurCommanders > 0 && (Turns.currPlayer.ListOfUnits.Count / _numberOfOurCommanders + 1 < 35))
                        continue;// we can have 1 commander every 35 units, +1 for rounding up

                    if (string.IsNullOrEmpty(unit.CommanderTargets))
                        continue;

                    if (unit.CommanderTargets.Contains("FilterTank") && _numberOfOurTanks < 5)
                        continue;
                    if (unit.CommanderTargets.Contains("FilterFighter") && _numberOfOurFighters < 5)
                        continue;
                    if (unit.CommanderTargets.Contains("FilterBoat") && _numberOfOurShips < 5)
                        continue;
                    if (unit.CommanderTargets.Contains("FilterArtillery") && _numberOfOurArtillery < 5)
                        continue;
                    if (unit.CommanderTargets.Contains("FilterAntitank") && _numberOfOurAntitanks < 5)
                        continue;
                    if (unit.CommanderTargets.Contains("FilterAA") && _numberOfOurAA < 5)
                        continue;
                    if ((unit.CommanderTargets.Contains("FilterCAS") || unit.CommanderTargets.Contains("FilterBomber")) && _numberOfOurBombers < 5)
                        continue;
                }

                // Immobile defences are skipped when they are not needed: armour obstacles while
                // winning or while the enemy has no tanks, and bunkers while winning.
                if (unit.MaxMP == 0)
                {
                    if (unit.IsArmourObstacle && (_areWeWinning || _numberOfEnemyTanks == 0))
                        continue;
                    if (_areWeWinning && unit.GetNameToLower().Contains("bunker"))
                        continue;
                }

                // Static pontoon bridges are pointless on maps without rivers.
                if (unit.IsPontoonBridge && unit.MaxMP == 0 && _numberOfRivers == 0)
                    continue;

                // Same ratio test as for commanders, here one radar per 25 units. For example, 40
                // units and 2 radars give 40 / 2 + 1 = 21, so no more radars.
                if (unit.IsRADAR && unit.MaxMP == 0 && _numberOfOurRadars > 0)
                {
                    if (Turns.currPlayer.ListOfUnits.Count / _numberOfOurRadars + 1 < 25)
                        continue;// we can have 1 radar every 25 units, +1 for rounding up
                }

                // One launch site per 25 units, worked out the same way as radars.
                if (unit.IsLaunchSite && unit.MaxMP == 0 && _numberOfOurLaunchSites > 0)
                {
                    if (Turns.currPlayer.ListOfUnits.Count / _numberOfOurLaunchSites + 1 < 25)
                        continue;// we can have 1 launchsite every 25 units, +1 for rounding up
                }

                // Armoured trains: the first needs 50 owned units, and after that the ratio is one
                // per 50 units.
                if (unit.IsArmouredTrain)
                {
                    if (_numberOfOurArmouredTrains > 0)
                    {
                        if (Turns.currPlayer.ListOfUnits.Count / _numberOfOurArmouredTrains + 1 < 50)
                            continue;// we can have 1 armoured train every 50 units, +1 for rounding up
                    }
                    else
                    {
                        if (Turns.currPlayer.ListOfUnits.Count < 50)
                            continue; // we must have at least 50 units before having the first armoured train
                    }
                }

                if (unit.IsConvoy)
                {
                    // Convoys need more than 10 of our ships and at least one allied player.
                    if (_numberOfOurShips <= 10 || Turns.currPlayer.AlliedPlayers.Count <= 0) continue;
                }

                if (unit.IsParatrooper)
                {
                    // Paratroopers need our own fighters, allied fighters not outnumbered by enemy
                    // fighters, and, under historical focus, a year from 1940 on.
                    if (_numberOfOurFighters == 0 || _numberOfEnemyFighters > _numberOfAlliedFighters || (_currYear < 1940 && _isHistoricalFocusON))
                        continue;
                }

                // While we have fewer destroyers than the enemy has submarines, destroyers are the
                // only boats offered.
                if (unit.IsDestroyer == false)
                    if (_numberOfOurDestroyers < _numberOfEnemySubmarines)
                        if (unit.FilterType == "FilterBoat")
                            continue;

                // AT infantry is dropped when the enemy has no tanks, or when anti-tank units
                // already reach twice the enemy tank count. It is also dropped when AT infantry
                // already matches the enemy tank count, or when the 43 variant exists and this is
                // not it.
                if (unit.Name.Contains("AT infantry") && (_numberOfEnemyTanks == 0 || _numberOfOurAntitanks >= _numberOfEnemyTanks * 2 || _numberOfOurATinfantry >= _numberOfEnemyTanks || (_hasATinfantry43 && !unit.Name.Contains("43"))))
                    continue;

                // Conscripts are offered only before 1943.
                if (unit.GetNameToLower().Contains("conscript") && _currYear >= 1943)
                    continue;

                // Units with a purchase limit are left out once the player has reached it.
                if (unit.MaxPurchaseTime > 0)
                {
                    if (Turns.currPlayer.HasReachedMaxPurchaseLimit(unit))
                        continue;
                }

                // The price must be known before the affordability checks. It is recalculated
                // again before policy changes once the unit is confirmed available.
                unit.CalculateAndSetUnitPrice();

                // Commanders are paid with high command points when policies are on, and with
                // money otherwise. Either balance must stay above zero after the purchase, so an
                // exact match is rejected.
                if (unit.IsCommander && PlayerSettings.GetInstance().Policies)
                {
                    if (Turns.currPlayer.HighCommandPoints - unit.Cost <= 0)
                        continue;
                }
                else
                {
                    if (Turns.currPlayer.MoneyAmount - unit.Cost <= 0)
                        continue;
                }

                if (_upkeepSettingON)
                {
                    unit.GetUpkeepCost(false);
                    // Five turns of this unit's upkeep must fit in the current turn income. For
                    // example, an income of 100 and an upkeep of 25 give 100 - 125 < 0, so the
                    // unit is skipped.
                    if (Turns.currPlayer.turnIncome - (unit.GetUpkeepCost(false) * 5) < 0)
                        continue;
                }

                if (_manpowerSettingON)
                {
                    // The manpower cost is set on the template and read again when the unit is
                    // finally bought.
                    unit.CalculateAndSetManpowerCost();
                    if (_currentAvailableManpower - unit.manpowerCost < 0)
                        continue;
                }

                //CHECK IF UNIT IS AVAILABLE
                if (unit.ProductionMonth == 0)
                    unit.ProductionMonth = 1;

                // A template with no production month or year is treated as produced in January of
                // the current year. This is written into the shared template itself.
                if (unit.ProductionYear == 0)
                    unit.ProductionYear = (short)_currYear;

                // A month outside 1 to 12 would make this DateTime constructor throw.
                DateTime unitProductionDate = new DateTime(unit.ProductionYear, unit.ProductionMonth, 1);

                bool available = false;
                // With the tech tree on outside campaigns, availability depends on research and
                // EndUseYear only, not on the production date.
                if (PlayerSettings.GetInstance().TechTree && !_isCampaign)
                {
                    if (Turns.currPlayer.ListOfUnitsResearched.Contains(unit.Name))
                    {
                        if (_currYear <= unit.EndUseYear)
                            available = true;
                    }
                }
                else if (unitProductionDate <= _currDate && _currYear <= unit.EndUseYear)
                    available = true;

                // Age limit on the world war scale, for major players only. It covers mobile
                // non-naval units in the 1935 to 1946 window. An old design is skipped even if it
                // is otherwise available.
                if (isWWII && !_isMinorPlaying && unit.MaxMP > 0 && unit.FilterType != "FilterBoat")
                {
                    //WORLD 2 scale unavailabilities
                    if (unitProductionDate.Year < 1939)
                    {
                        // Any production year before 1939 is treated as 1939, so ages are counted
                        // from no earlier than that year.
                        int clampedYear = Mathf.Clamp(unitProductionDate.Year, 1939, 1947);
                        unitProductionDate = new DateTime(clampedYear, unitProductionDate.Month, unitProductionDate.Day);
                    }

                    TimeSpan t = _currDate.Subtract(unitProductionDate);
                    // Age in years from whole days. For example, a January 1941 design checked in
                    // June 1943 is about 881 days old, or 2.41 years.
                    var UnitAgeYears = t.Days / 365f;
                    if (UnitAgeYears > 0)
                    {
                        // Most units may be 2 years old. Recon units and bombers or CAS may be 3
                        // years old when produced in 1943 or earlier. Tanks, anti-tank units,
                        // fighters, armoured AA and submarines may be 2.5 years old up to 1940 and
                        // 3 years old for 1941 to 1943. So a 2.41-year-old 1941 tank stays, but
                        // infantry of the same age is dropped.
                        float maxUnitAgeYears = 2f;
                        if (unit.IsRecon)
                        {
                            if (unitProductionDate.Year <= 1939)
                                maxUnitAgeYears = 3f;
                            else if (unitProductionDate.Year <= 1940)
                                maxUnitAgeYears = 3f;
                            else if (unitProductionDate.Year <= 1943)
                                maxUnitAgeYears = 3f;
                        }
                        else if (unit.FilterType == "FilterTank" || unit.FilterType == "FilterAntitank" || unit.FilterType == "FilterFighter" || (unit.FilterType == "FilterAA" && unit.Type == "Tank" || unit.IsSubmarine))
                        {
                            if (unitProductionDate.Year <= 1939)
                                maxUnitAgeYears = 2.5f;
                            else if (unitProductionDate.Year <= 1940)
                                maxUnitAgeYears = 2.5f;
                            else if (unitProductionDate.Year <= 1943)
                                maxUnitAgeYears = 3f;
                        }
                        else if (unit.FilterType == "FilterBomber" || unit.FilterType == "FilterCAS")
                        {
                            if (unitProductionDate.Year <= 1939)
                                maxUnitAgeYears = 3f;
                            else if (unitProductionDate.Year <= 1940)
                                maxUnitAgeYears = 3f;
                            else if (unitProductionDate.Year <= 1943)
                                maxUnitAgeYears = 3f;
                        }

                        if (UnitAgeYears > maxUnitAgeYears)
                            continue;
                    }
                }

                // Units that fail the date or research check above are not added, but the
                // template's price and date fields may already have been changed.
                if (available)
                {
                    //CHECK IF WE ALREADY HAVE THOSE
                    if (unit.IsSupplyDepot)
                        _hasSupplyDepots = true;
                    if (unit.IsEngineers)
                        _hasEngineers = true;
                    // Matches names containing "alloon", so names are compared by that fragment
                    // rather than a full word.
                    if (unit.MaxMP == 0 && unit.GetNameToLower().Contains("alloon"))
                        _hasBarrageBalloons = true;

                    if (unit.Type == "Infantry")
                    {
                        _hasInfantry = true;
                        // The flag is reset with the others at the start of the rebuild, so units
                        // seen earlier in this loop can exclude older AT infantry later in the
                        // same pass.
                        if (unit.Name == "AT infantry 43")
                            _hasATinfantry43 = true;
                    }

                    // An else-if chain keyed on the filter type. Each unit sets at most one of
                    // these category flags.
                    if (_hasTanks == false && unit.FilterType == "FilterTank")
                        _hasTanks = true;
                    else if (_hasArtillery == false && unit.FilterType == "FilterArtillery")
                        _hasArtillery = true;
                    else if (_hasAT == false && unit.FilterType == "FilterAntitank")
                        _hasAT = true;
                    else if (_hasAA == false && unit.FilterType == "FilterAA")
                        _hasAA = true;
                    else if (_hasShips == false && unit.FilterType == "FilterBoat")
                        _hasShips = true;
                    else if (_hasFighters == false && unit.FilterType == "FilterFighter")
                        _hasFighters = true;
                    else if (_hasCAS == false && unit.FilterType == "FilterCAS")
                        _hasCAS = true;
                    else if (_hasStrategicBombers == false && unit.FilterType == "FilterBomber")
                        _hasStrategicBombers = true;



                    // The price and manpower cost are recalculated before the policy changes
                    // below. Those changes work on this fresh value and are stored on the
                    // template, so the store holds adjusted costs.
                    unit.CalculateAndSetUnitPrice();
                    unit.CalculateAndSetManpowerCost();

                    // Imports cost extra unless ImportFocus is active. The surcharge is Cost ×
                    // UNIT_LEND_LEASE_COST_MODIFIER, truncated to an int, and the total is then
                    // passed through StaticClass.RoundUp.
                    if (Turns.currPlayer.HasActivePolicy(Policies.Type.ImportFocus) == false)
                    {
                        if (unit.Country != _currPlayerCountry)
                        {
                            unit.Cost += (int)(unit.Cost * Player.UNIT_LEND_LEASE_COST_MODIFIER);
                            unit.Cost = StaticClass.RoundUp(unit.Cost);
                        }
                    }
                    // Focus policies cut the cost by a quarter, truncated. For example, 400
                    // becomes 300 and 150 becomes 113. Infantry focus matches on FilterType, while
                    // the other focus policies match on Type.
                    if (Turns.currPlayer.HasActivePolicy(Policies.Type.Infantry_focus))
                    {
                        if (unit.FilterType == "FilterInfantry")
                            unit.Cost -= (int)(unit.Cost * 0.25f);
                    }
                    if (Turns.currPlayer.HasActivePolicy(Policies.Type.Armoured_focus))
                    {
                        if (unit.Type == "Tank")
                            unit.Cost -= (int)(unit.Cost * 0.25f);
                    }
                    if (Turns.currPlayer.HasActivePolicy(Policies.Type.Air_focus))
                    {
                        if (unit.Type == "Plane")
                            unit.Cost -= (int)(unit.Cost * 0.25f);
                    }
                    if (Turns.currPlayer.HasActivePolicy(Policies.Type.Guns_focus))
                    {
                        if (unit.Type == "Artillery" || unit.Type == "AA")
                            unit.Cost -= (int)(unit.Cost * 0.25f);
                    }
                    if (Turns.currPlayer.HasActivePolicy(Policies.Type.Naval_focus))
                    {
                        if (unit.Type == "Boat")
                            unit.Cost -= (int)(unit.Cost * 0.25f);
                    }

                    // This policy adds 5% to tank costs, applied after any armoured focus
                    // discount.
                    if (Turns.currPlayer.HasActivePolicy(Policies.Type.Armoured_skirts))
                    {
                        if (unit.Type == "Tank")
                            unit.Cost += (int)(unit.Cost * 0.05f);
                    }

                    _unitsToChooseFromStore.Add(unit);
                }
            }//end of foreach
        }//end of if intialize database

        // An empty store means nothing can be bought, and the retry chain ends here.
        if (_unitsToChooseFromStore.Count == 0) return;

        // Costliest first: every unit rolls its own chance in the pick loop below, so expensive
        // units get the first chance and cheaper ones are reached only if those rolls fail.
        _unitsToChooseFromStore = _unitsToChooseFromStore.OrderByDescending(x => x.Cost).ToList();

        //REASON ON WHAT TO BUY

        bool needsAA = _hasAA && _numberOfEnemyPlanes > 0;
        // Artillery is wanted while artillery × 4 is below the infantry count. For example, 3 guns
        // and 13 infantry give 12 < 13.
        bool needsArtillery = _hasArtillery && _numberOfOurInfantry > 0 && ((_numberOfOurArtillery * 4) < _numberOfOurInfantry);
        // Anti-tank units are wanted while the enemy has more tanks than we have anti-tank units.
        bool needsAntitanks = _hasAT && _numberOfEnemyTanks > 0 && _numberOfOurAntitanks < _numberOfEnemyTanks && _numberOfOurInfantry > 0;
        // Tanks are wanted while tanks × 4 is below the infantry count, and only if the enemy has
        // no anti-tank units or fewer than our tanks.
        bool needsTanks = _hasTanks && _numberOfOurInfantry > 0 && (_numberOfOurTanks * 4) < _numberOfOurInfantry && (_numberOfEnemyAT < _numberOfOurTanks || _numberOfEnemyAT == 0);
        // Ships need a harbour and enough fighter cover against torpedo bombers. They are also
        // wanted when either side has no ships, or while our fleet is below 5× (naval power) or 2×
        // the enemy fleet.
        bool needsShips = _hasHarbour && _hasShips && (_numberOfEnemyTorpedoBombers == 0 || _numberOfAlliedFighters >= _numberOfEnemyTorpedoBombers) && (_numberOfOurShips == 0 || _numberOfEnemyShips == 0 || (_numberOfOurShips < _numberOfEnemyShips * (_isNavalPower ? 5 : 2)));
        bool needsFighters = ShouldWeBuy("FilterFighter");
        bool needsCas = ShouldWeBuy("FilterCAS");
        bool needsBombers = ShouldWeBuy("FilterBomber");

        // The caller's filter is used as given. Otherwise the random bands below choose a
        // category.
        string chosenFilterToBuy = p_filterOverwrite;


        // Range(0, 100) gives 0 to 99. Each band below is an upper bound checked in order, so "<=
        // 5" covers six values and "<= 10" the next five.
        _randNumber = UnityEngine.Random.Range(0, 100);

        if (!string.IsNullOrEmpty(chosenFilterToBuy)) {
            chosenFilterToBuy = p_filterOverwrite;
        }
        else if (_currYear >= 1900 && _currYear <= 1950) //PRE 1950
        {
            // Anti-air band: AA if needed, else fighters, else infantry.
            if (_randNumber <= 5)
            {
                if (needsAA)
                    chosenFilterToBuy = "FilterAA";
                else if (needsFighters)
                    chosenFilterToBuy = "FilterFighter";
                else
                    chosenFilterToBuy = "FilterInfantry";
            }
            else if (_randNumber <= 10)
            {
                if (needsAntitanks)
                    chosenFilterToBuy = "FilterAntitank";
                else if (needsTanks)
                    chosenFilterToBuy = "FilterTank";
                else
                    chosenFilterToBuy = "FilterInfantry";
            }
            else if (_randNumber <= 20)
            {
                // Falls back to a coin flip between infantry and tanks when artillery, CAS and
                // bombers are all not needed.
                if (needsArtillery)
                    chosenFilterToBuy = "FilterArtillery";
                else if (needsCas)
                    chosenFilterToBuy = "FilterCAS";
                else if (needsBombers)
                    chosenFilterToBuy = "FilterBomber";
                else
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                        chosenFilterToBuy = "FilterInfantry";
                    else
                        chosenFilterToBuy = "FilterTank";
                }
            }
            else if (_randNumber <= 25)
            {
                // Fighter band. With no need for fighters, infantry is bought. Minor players take
                // fighters only on 1 in 5 rolls here. Without allied fighters, a major player
                // always takes them.
                if (needsFighters == false)
                    chosenFilterToBuy = "FilterInfantry";
                else
                {
                    if (_areWeWinning)
                    {
                        if (_isMinorPlaying == false)
                            chosenFilterToBuy = "FilterFighter";
                        else
                        {
                            _randNumber = UnityEngine.Random.Range(0, 5);
                            if (_randNumber == 0)
                                chosenFilterToBuy = "FilterFighter";
                            else
                                chosenFilterToBuy = "FilterInfantry";
                        }
                    }
                    else if (_numberOfAlliedFighters > 0)
                    {
                        // Allied fighters hold on when they reach at least a quarter of the enemy
                        // count. For example, 3 allied fighters against 12 enemy fighters still
                        // gives fighters.
                        if (_numberOfAlliedFighters * 4 >= _numberOfEnemyFighters)
                        {
                            if (_isMinorPlaying == false)
                                chosenFilterToBuy = "FilterFighter";
                            else
                            {
                                if (UnityEngine.Random.Range(0, 5) == 0)
                                    chosenFilterToBuy = "FilterFighter";
                                else
                                    chosenFilterToBuy = "FilterInfantry";
                            }
                        }
                        else
                        {
                            // Outnumbered more than 4 to 1: fighters on 1 in 3 rolls, otherwise AA
                            // if needed, else infantry.
                            if (UnityEngine.Random.Range(0, 3) == 0)
                                chosenFilterToBuy = "FilterFighter";
                            else if (needsAA)
                                chosenFilterToBuy = "FilterAA";
                            else
                                chosenFilterToBuy = "FilterInfantry";
                        }
                    }
                    else if (_isMinorPlaying)
                    {
                        if (UnityEngine.Random.Range(0, 5) == 0)
                            chosenFilterToBuy = "FilterFighter";
                        else if (needsAA)
                            chosenFilterToBuy = "FilterAA";
                        else
                            chosenFilterToBuy = "FilterInfantry";
                    }
                    else
                        chosenFilterToBuy = "FilterFighter";
                }
            }
            else if (_randNumber <= 30)
            {
                // CAS band. A losing side without air superiority buys AA first. CAS needs a win
                // or more allied than enemy fighters with both counts above zero. Minor players
                // take it on 1 in 4 rolls, with artillery or infantry otherwise.
                if (!_areWeWinning && needsAA && _numberOfAlliedFighters <= _numberOfEnemyFighters)
                    chosenFilterToBuy = "FilterAA";
                else
                {
                    if (needsCas && (_areWeWinning || (_numberOfAlliedFighters > _numberOfEnemyFighters && _numberOfAlliedFighters > 0 && _numberOfEnemyFighters > 0)))
                    {
                        if (_isMinorPlaying == false)
                            chosenFilterToBuy = "FilterCAS";
                        else
                        {
                            _randNumber = UnityEngine.Random.Range(0, 4);
                            if (_randNumber == 0)
                                chosenFilterToBuy = "FilterCAS";
                            else if (needsArtillery)
                                chosenFilterToBuy = "FilterArtillery";
                            else
                                chosenFilterToBuy = "FilterInfantry";
                        }
                    }
                    else
                    {
                        if (needsArtillery && UnityEngine.Random.Range(0, 3) == 0)
                            chosenFilterToBuy = "FilterArtillery";
                        else
                            chosenFilterToBuy = "FilterInfantry";
                    }
                }
            }
            else if (_randNumber <= 35)
            {
                // Same shape as the CAS band, with strategic bombers.
                if (!_areWeWinning && needsAA && _numberOfAlliedFighters <= _numberOfEnemyFighters)
                    chosenFilterToBuy = "FilterAA";
                else
                {
                    if (needsBombers && (_areWeWinning || (_numberOfAlliedFighters > _numberOfEnemyFighters && _numberOfAlliedFighters > 0 && _numberOfEnemyFighters > 0)))
                    {
                        if (_isMinorPlaying == false)
                            chosenFilterToBuy = "FilterBomber";
                        else
                        {
                            _randNumber = UnityEngine.Random.Range(0, 4);
                            if (_randNumber == 0)
                                chosenFilterToBuy = "FilterBomber";
                            else if (needsArtillery)
                                chosenFilterToBuy = "FilterArtillery";
                            else
                                chosenFilterToBuy = "FilterInfantry";
                        }
                    }
                    else
                    {
                        if (needsArtillery && UnityEngine.Random.Range(0, 3) == 0)
                            chosenFilterToBuy = "FilterArtillery";
                        else
                            chosenFilterToBuy = "FilterInfantry";
                    }
                }
            }
            else if (_randNumber <= 40)
            {
                // Buildings need engineers of ours.
                if (_ownsEngineers)
                    chosenFilterToBuy = "FilterBuilding";
                else
                    chosenFilterToBuy = "FilterInfantry";
            }
            else if (_randNumber <= 50)
            {
                // Tank band: minors get tanks on only 1 in 15 rolls. With no need for tanks,
                // artillery comes up on 1 in 3 rolls if needed.
                if (needsTanks)
                {
                    if (_isMinorPlaying == false)
                        chosenFilterToBuy = "FilterTank";
                    else
                    {
                        _randNumber = UnityEngine.Random.Range(0, 15);
                        if (_randNumber == 0)
                            chosenFilterToBuy = "FilterTank";
                        else
                            chosenFilterToBuy = "FilterInfantry";
                    }
                }
                else
                {
                    if (needsArtillery && UnityEngine.Random.Range(0, 3) == 0)
                        chosenFilterToBuy = "FilterArtillery";
                    else
                        chosenFilterToBuy = "FilterInfantry";
                }
            }
            else if (_randNumber <= 70 - (_isNavalPower ? 0 : 15))
            {
                // Ship band: the upper bound is 70 for naval powers and 55 otherwise, so non-naval
                // players give 15 more values to infantry.
                if (needsShips)
                {
                    if (_isMinorPlaying == false)
                        chosenFilterToBuy = "FilterBoat";
                    else
                    {
                        _randNumber = UnityEngine.Random.Range(0, 3);
                        if (_randNumber == 0)
                            chosenFilterToBuy = "FilterBoat";
                        else if (needsArtillery)
                            chosenFilterToBuy = "FilterArtillery";
                        else
                            chosenFilterToBuy = "FilterInfantry";
                    }
                }
                else
                {
                    if (needsArtillery)
                        chosenFilterToBuy = "FilterArtillery";
                    else if (needsCas)
                        chosenFilterToBuy = "FilterCAS";
                    else if (needsBombers)
                        chosenFilterToBuy = "FilterBomber";
                    else if (needsTanks)
                        chosenFilterToBuy = "FilterTank";
                    else
                        chosenFilterToBuy = "FilterInfantry";
                }
            }
            else
                chosenFilterToBuy = "FilterInfantry";
        }
        else if (_currYear > 1950) //POST 1950
        {
            // After 1950 the bands change: 0 to 35 is infantry. Rolls of 96 to 99 match no branch
            // and leave the filter as it came in.
            if (_randNumber <= 35)
                chosenFilterToBuy = "FilterInfantry";
            else if (_randNumber <= 50)
            {
                if (needsTanks)
                {
                    if (_isMinorPlaying == false)
                        chosenFilterToBuy = "FilterTank";
                    else
                    {
                        _randNumber = UnityEngine.Random.Range(0, 15);
                        if (_randNumber == 0)
                            chosenFilterToBuy = "FilterTank";
                        else
                            chosenFilterToBuy = "FilterInfantry";
                    }
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                        chosenFilterToBuy = "FilterInfantry";
                    else
                        chosenFilterToBuy = "FilterArtillery";
                }
            }
            else if (_randNumber <= 60 - (_isNavalPower ? 0 : 5))
            {
                if (needsShips)
                {
                    if (_isMinorPlaying == false)
                        chosenFilterToBuy = "FilterBoat";
                    else
                    {
                        _randNumber = UnityEngine.Random.Range(0, 3);
                        if (_randNumber == 0)
                            chosenFilterToBuy = "FilterBoat";
                        else if (needsArtillery)
                            chosenFilterToBuy = "FilterArtillery";
                        else
                            chosenFilterToBuy = "FilterInfantry";
                    }
                }
                else
                {
                    if (needsArtillery)
                        chosenFilterToBuy = "FilterArtillery";
                    else if (needsCas)
                        chosenFilterToBuy = "FilterCAS";
                    else if (needsBombers)
                        chosenFilterToBuy = "FilterBomber";
                    else if (needsTanks)
                        chosenFilterToBuy = "FilterTank";
                    else
                        chosenFilterToBuy = "FilterInfantry";
                }
            }
            else if (_randNumber <= 65)
            {
                if (needsArtillery)
                    chosenFilterToBuy = "FilterArtillery";
                else if (needsCas)
                    chosenFilterToBuy = "FilterCAS";
                else if (needsBombers)
                    chosenFilterToBuy = "FilterBomber";
                else
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                        chosenFilterToBuy = "FilterInfantry";
                    else
                        chosenFilterToBuy = "FilterTank";
                }
            }
            else if (_randNumber <= 70)
            {
                if (needsAA)
                    chosenFilterToBuy = "FilterAA";
                else if (needsFighters)
                    chosenFilterToBuy = "FilterFighter";
                else
                    chosenFilterToBuy = "FilterInfantry";
            }
            else if (_randNumber <= 75)
            {
                if (needsAntitanks)
                    chosenFilterToBuy = "FilterAntitank";
                else if (needsTanks)
                    chosenFilterToBuy = "FilterTank";
                else
                    chosenFilterToBuy = "FilterInfantry";
            }
            else if (_randNumber <= 80)
            {
                if (!_areWeWinning && needsAA && _numberOfAlliedFighters <= _numberOfEnemyFighters)
                    chosenFilterToBuy = "FilterAA";
                else
                {
                    if (needsCas && (_areWeWinning || (_numberOfAlliedFighters > _numberOfEnemyFighters && _numberOfAlliedFighters > 0 && _numberOfEnemyFighters > 0)))
                    {
                        if (_isMinorPlaying == false)
                            chosenFilterToBuy = "FilterCAS";
                        else
                        {
                            _randNumber = UnityEngine.Random.Range(0, 4);
                            if (_randNumber == 0)
                                chosenFilterToBuy = "FilterCAS";
                            else if (needsArtillery)
                                chosenFilterToBuy = "FilterArtillery";
                            else
                                chosenFilterToBuy = "FilterInfantry";
                        }
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 2) == 0)
                            chosenFilterToBuy = "FilterInfantry";
                        else
                            chosenFilterToBuy = "FilterArtillery";
                    }
                }
            }
            else if (_randNumber <= 85)
            {
                if (!_areWeWinning && needsAA && _numberOfAlliedFighters <= _numberOfEnemyFighters)
                    chosenFilterToBuy = "FilterAA";
                else
                {
                    if (needsBombers && (_areWeWinning || (_numberOfAlliedFighters > _numberOfEnemyFighters && _numberOfAlliedFighters > 0 && _numberOfEnemyFighters > 0)))
                    {
                        if (_isMinorPlaying == false)
                            chosenFilterToBuy = "FilterBomber";
                        else
                        {
                            _randNumber = UnityEngine.Random.Range(0, 4);
                            if (_randNumber == 0)
                                chosenFilterToBuy = "FilterBomber";
                            else if (needsArtillery)
                                chosenFilterToBuy = "FilterArtillery";
                            else
                                chosenFilterToBuy = "FilterInfantry";
                        }
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 2) == 0)
                            chosenFilterToBuy = "FilterInfantry";
                        else
                            chosenFilterToBuy = "FilterArtillery";
                    }
                }
            }
            else if (_randNumber <= 90)
            {
                if (!needsFighters)
                    chosenFilterToBuy = "FilterInfantry";
                else if (_areWeWinning)
                {
                    if (_isMinorPlaying == false)
                        chosenFilterToBuy = "FilterFighter";
                    else
                    {
                        _randNumber = UnityEngine.Random.Range(0, 4);
                        if (_randNumber == 0)
                            chosenFilterToBuy = "FilterFighter";
                        else
                            chosenFilterToBuy = "FilterInfantry";
                    }
                }
                else if (_numberOfAlliedFighters > 0)
                {
                    // After 1950 allied fighters need to reach half the enemy count, not a
                    // quarter, for fighters to be bought.
                    if (_numberOfAlliedFighters * 2 >= _numberOfEnemyFighters)
                    {
                        if (_isMinorPlaying == false)
                            chosenFilterToBuy = "FilterFighter";
                        else
                        {
                            _randNumber = UnityEngine.Random.Range(0, 4);
                            if (_randNumber == 0)
                                chosenFilterToBuy = "FilterFighter";
                            else
                                chosenFilterToBuy = "FilterInfantry";
                        }
                    }
                    else if (needsAA)
                        chosenFilterToBuy = "FilterAA";
                    else
                        chosenFilterToBuy = "FilterInfantry";
                }
                else if (_numberOfAlliedFighters > 0 && _numberOfEnemyFighters >= _numberOfAlliedFighters * 3)
                {
                    if (needsAA)
                        chosenFilterToBuy = "FilterAA";
                    else
                        chosenFilterToBuy = "FilterInfantry";
                }
                else
                {
                    if (_isMinorPlaying == false)
                        chosenFilterToBuy = "FilterFighter";
                    else
                    {
                        _randNumber = UnityEngine.Random.Range(0, 4);
                        if (_randNumber == 0)
                            chosenFilterToBuy = "FilterFighter";
                        else
                            chosenFilterToBuy = "FilterInfantry";
                    }
                }
            }
            else if (_randNumber <= 95)
            {
                if (_ownsEngineers)
                    chosenFilterToBuy = "FilterBuilding";
                else
                    chosenFilterToBuy = "FilterInfantry";
            }
        }
        else //PRE 1900
        {
            // Before 1900 the artillery ratio is 1 per 5 infantry, and the tank need ignores enemy
            // anti-tank units.
            needsArtillery = _hasArtillery && _numberOfOurInfantry > 0 && ((_numberOfOurArtillery * 5) < _numberOfOurInfantry);
            needsTanks = _hasTanks && _numberOfOurInfantry > 0 && ((_numberOfOurTanks * 4) < _numberOfOurInfantry);
            // Bands: 0 to 60 infantry, 61 to 75 tanks if needed, 76 to 85 ships then artillery
            // then tanks, 86 to 90 buildings, and the rest artillery if needed.
            if (_randNumber <= 60)
                chosenFilterToBuy = "FilterInfantry";
            else if (_randNumber <= 75)
            {
                if (needsTanks)
                    chosenFilterToBuy = "FilterTank";
                else
                    chosenFilterToBuy = "FilterInfantry";
            }
            else if (_randNumber <= 85)
            {
                if (needsShips)
                    chosenFilterToBuy = "FilterBoat";
                else if (needsArtillery)
                    chosenFilterToBuy = "FilterArtillery";
                else if (needsTanks)
                    chosenFilterToBuy = "FilterTank";
                else
                    chosenFilterToBuy = "FilterInfantry";
            }
            else if (_randNumber <= 90)
            {
                if (_ownsEngineers)
                    chosenFilterToBuy = "FilterBuilding";
                else
                    chosenFilterToBuy = "FilterInfantry";
            }
            else if (needsArtillery)
            {
                chosenFilterToBuy = "FilterArtillery";
            }
            else
                chosenFilterToBuy = "FilterInfantry";
        }


        Unit chosenUnitToBuy = null;

        // A needed supply depot that is in the store, while we have no engineers, makes engineers
        // a priority first.
        if (supplyDepotNeeded && _hasSupplyDepots && _numberOfOurEngineers == 0)
            _engineersNeeded = true;

        if (_engineersNeeded)
        {
            if (_hasEngineers)
            {
                // Engineers are bought when we have none, or while one more stays within a tenth
                // of the infantry count. For example, 2 engineers and 30 infantry give 3 <= 3, but
                // 25 infantry give 3 <= 2, which fails.
                if (_numberOfOurEngineers == 0 || (_numberOfOurEngineers + 1) <= (_numberOfOurInfantry / 10))
                {
                    foreach (Unit unit in _unitsToChooseFromStore)
                    {
                        if (unit.IsEngineers)
                        {
                            chosenUnitToBuy = unit;
                            // The jump skips the category roll. Finding no engineer still jumps to
                            // end with nothing chosen, which starts a retry.
                            goto end;
                        }
                    }

                    goto end;
                }
            }
        }


        // A supply depot is bought directly once engineers exist. This block always jumps to end,
        // so no other unit is tried on this call.
        if (supplyDepotNeeded && _hasSupplyDepots && _ownsEngineers && _numberOfOurEngineers > 0 && _boughtSupplyDepotThisTurn == false)
        {
            foreach (Unit unit in _unitsToChooseFromStore)
            {
                if (unit.IsSupplyDepot == false) continue;

                chosenUnitToBuy = unit;
                break;
            }

            goto end;
        }



        // Up to 50 passes over the store. Once a unit is chosen, later passes skip every entry, so
        // the first success stands.
        for (short pass = 0; pass < 50; pass++)
        {
            foreach (Unit unit in _unitsToChooseFromStore)
            {
                if (chosenUnitToBuy != null)
                    continue;

                // Unlike the store filter, this allows spending the balance down to exactly zero.
                if (Turns.currPlayer.MoneyAmount - unit.Cost < 0)
                    continue;

                if (unit.FilterType != chosenFilterToBuy)
                    continue;

                if (unit.IsCommander && _boughtCommanderThisTurn)
                    continue;

                if (unit.IsArmouredTrain && _boughtArmouredTrainThisTurn)
                    continue;

                if (unit.IsSupplyDepot && (_boughtSupplyDepotThisTurn || supplyDepotNeeded == false))
                    continue;

                // -1 marks "no chance assigned". Only a roll of 0 selects a unit, so a unit left
                // at -1 is never picked.
                _randNumber = -1;


                // A positive per-unit override replaces every rule below. For example, an override
                // of 8 gives a 1 in 8 chance.
                if (unit.AIPurchaseChanceOverride > 0)
                {
                    _randNumber = UnityEngine.Random.Range(0, (int)unit.AIPurchaseChanceOverride);
                }
                else
                {
                    // Chances are 1 in N, where N is the Range upper bound, since Range(0, N)
                    // returns 0 to N−1. A fixed 0 always buys and a fixed 100 never does.
                    if (unit.IsCommander)
                        _randNumber = UnityEngine.Random.Range(0, 500);
                    else if (unit.IsArmouredTrain)
                        _randNumber = UnityEngine.Random.Range(0, 100);
                    else if (unit.Country != _currPlayerCountry)
                    {
                        // Imported ships: carriers and units whose names contain "attle" get 100
                        // and are never bought. Other imported boats get 1 in 30. Imported land
                        // and air units get 1 in 15 before 1941, then 1 in 10, or 1 in 3 for the
                        // five listed countries.
                        if (unit.FilterType == "FilterBoat")
                        {
                            if (unit.IsCarrier || unit.Name.Contains("attle"))
                                _randNumber = 100;
                            else
                                _randNumber = UnityEngine.Random.Range(0, 30);
                        }
                        else
                        {
                            if (_currYear >= 1941)
                            {
                                if (_currPlayerCountry == "Poland" || _currPlayerCountry == "France" || _currPlayerCountry == "Norway" ||
                                    _currPlayerCountry == "Belgium" || _currPlayerCountry == "Luxembourg")
                                    _randNumber = UnityEngine.Random.Range(0, 3);
                                else
                                    _randNumber = UnityEngine.Random.Range(0, 10);
                            }
                            else
                                _randNumber = UnityEngine.Random.Range(0, 15);
                        }
                    }
                    else if (unit.IsPrototype)
                        _randNumber = UnityEngine.Random.Range(0, 20);
                    else if (unit.FilterType == "FilterBoat")
                    {
                        // While destroyers are at or below twice the enemy submarines, destroyers
                        // are always taken, boats with "aux" in the name get 1 in 10, and every
                        // other boat gets 100.
                        if (_numberOfOurDestroyers <= _numberOfEnemySubmarines * 2)
                        {
                            if (unit.GetNameToLower().Contains("aux"))
                                _randNumber = UnityEngine.Random.Range(0, 10);
                            else if (unit.IsDestroyer)
                                _randNumber = 0;
                            else
                                _randNumber = 100;
                        }
                        else
                        {
                            // Historical German play skips half of non-submarine boats on each
                            // roll.
                            if (_isHistoricalFocusON && _currPlayerCountry == "Nazi Germany" && unit.IsSubmarine == false && UnityEngine.Random.Range(0, 2) == 0)
                                continue;

                            // Boat odds by name fragment. A boat matching none of them stays at -1
                            // and falls to the default below.
                            if (unit.IsConvoy)
                                _randNumber = UnityEngine.Random.Range(0, 100);
                            else if (unit.IsCarrier)
                                _randNumber = UnityEngine.Random.Range(0, 10);
                            else if (unit.GetNameToLower().Contains("aux"))
                                _randNumber = UnityEngine.Random.Range(0, 30);
                            else if (unit.GetNameToLower().Contains("nought"))
                                _randNumber = UnityEngine.Random.Range(0, 10);
                            else if (unit.GetNameToLower().Contains("attle"))
                                _randNumber = UnityEngine.Random.Range(0, 10);
                            else if (unit.GetNameToLower().Contains("heavy"))
                                _randNumber = UnityEngine.Random.Range(0, 8);
                            else if (unit.GetNameToLower().Contains("light"))
                                _randNumber = UnityEngine.Random.Range(0, 5);
                            else if (unit.GetNameToLower().Contains("coastal"))
                                _randNumber = UnityEngine.Random.Range(0, 150);
                        }
                    }
                    else if (unit.FilterType == "FilterArtillery")
                    {
                        // Mobile guns (more than 1 MP) get 1 in 50. Guns with 1 MP get 1 in 2. For
                        // artillery, 0 MP stays at -1 and is never picked.
                        if (unit.MaxMP > 1)
                            _randNumber = UnityEngine.Random.Range(0, 50);
                        else if (unit.MaxMP == 1)
                            _randNumber = UnityEngine.Random.Range(0, 2);
                    }
                    else if (unit.FilterType == "FilterAntitank")
                    {
                        if (unit.MaxMP > 1)
                            _randNumber = UnityEngine.Random.Range(0, 50);
                        else
                            _randNumber = UnityEngine.Random.Range(0, 2);
                    }
                    else if (unit.FilterType == "FilterAA")
                    {
                        if (unit.MaxMP > 1)
                            _randNumber = UnityEngine.Random.Range(0, 50);
                        else
                            _randNumber = UnityEngine.Random.Range(0, 2);
                    }
                    else if (unit.CoastalBattery || unit.GetNameToLower().Contains("bunker"))
                        _randNumber = UnityEngine.Random.Range(0, 20);
                    else if (unit.IsPontoonBridge && unit.MaxMP == 0)
                        _randNumber = 0;
                    else if (unit.IsLaunchSite && unit.MaxMP == 0)
                        _randNumber = 0;
                    else if (unit.IsArmourObstacle && unit.MaxMP == 0)
                        _randNumber = UnityEngine.Random.Range(0, 30);
                    else if (unit.IsParatrooper)
                    {
                        // On Europe or world scenarios, paratroopers are held back until a year or
                        // date per country: 1940 for Germany, 1941 for the Soviet Union, mid-1943
                        // for others.
                        if (_isEuropeScenario || _isWorldScenario)
                        {
                            if (_currPlayerCountry == "Nazi Germany")
                            {
                                if (_currYear < 1940)
                                    continue;
                            }
                            else if (_currPlayerCountry == "Soviet Union")
                            {
                                if (_currYear < 1941)
                                    continue;
                            }
                            else if (_currDate < new DateTime(1943, 6, 1))
                                continue;
                        }

                        // Higher difficulty gives better odds. With historical focus, odds run
                        // from 1 in 10 at level 4 to 1 in 20 at level 1 or below. Without it, they
                        // are halved, from 1 in 5 to 1 in 10.
                        if (_isHistoricalFocusON)
                        {
                            if (_difficultyLevel == 4)
                                _randNumber = UnityEngine.Random.Range(0, 10);
                            else if (_difficultyLevel == 3)
                                _randNumber = UnityEngine.Random.Range(0, 12);
                            else if (_difficultyLevel == 2)
                                _randNumber = UnityEngine.Random.Range(0, 16);
                            else if (_difficultyLevel <= 1)
                                _randNumber = UnityEngine.Random.Range(0, 20);
                        }
                        else
                        {
                            if (_difficultyLevel == 4)
                                _randNumber = UnityEngine.Random.Range(0, 5);
                            else if (_difficultyLevel == 3)
                                _randNumber = UnityEngine.Random.Range(0, 6);
                            else if (_difficultyLevel == 2)
                                _randNumber = UnityEngine.Random.Range(0, 8);
                            else if (_difficultyLevel <= 1)
                                _randNumber = UnityEngine.Random.Range(0, 10);
                        }
                    }
                    else if (_hasBarrageBalloons && unit.MaxMP == 0 && unit.Name.Contains("allon"))
                    {
                        // Static balloons are bought only against enemy heavy bombers, and then
                        // always.
                        if (_numberOfEnemyHeavyBombers == 0)
                            continue;
                        else
                            _randNumber = 0;
                    }
                    else if (unit.IsEngineers)
                    {
                        // The same one-per-ten-infantry cap as the engineer priority above, then a
                        // 1 in 5 chance.
                        if (_numberOfOurEngineers > 0 && ((_numberOfOurEngineers + 1) > (_numberOfOurInfantry / 10)))
                            continue;
                        else
                            _randNumber = UnityEngine.Random.Range(0, 5);
                    }
                    else if (unit.IsRecon && unit.Type == "Plane")
                    {
                        // Recon planes are skipped while the enemy has more planes than we do.
                        if (_numberOfEnemyPlanes > _numberOfOurPlanes)
                            continue;
                        else
                            _randNumber = UnityEngine.Random.Range(0, 50);
                    }
                    else if (unit.Name == "Conscript" && _difficultyLevel >= 2)
                        _randNumber = UnityEngine.Random.Range(0, 20);
                    else if (unit.IsCavalry)
                    {
                        if (_currYear > 1939)
                            _randNumber = UnityEngine.Random.Range(0, 50);
                        else if (_currYear > 1938)
                            _randNumber = UnityEngine.Random.Range(0, 25);
                        else
                            _randNumber = UnityEngine.Random.Range(0, 15);
                    }
                    else if (unit.GetNameToLower().Contains("nkvd"))
                        _randNumber = UnityEngine.Random.Range(0, 16);
                    else if (unit.Name == "Rangers" || unit.GetNameToLower().Contains("commando"))
                        _randNumber = UnityEngine.Random.Range(0, 15);
                    else if (unit.GetNameToLower().Contains("marines"))
                    {
                        // British marines wait for a set date in Europe or world scenarios.
                        if ((_isEuropeScenario || _isWorldScenario) && (_currPlayerCountry == "Great Britain" && _currDate < new DateTime(1944, 6, 1)))
                            continue;
                        _randNumber = UnityEngine.Random.Range(0, 15);
                    }
                    else if (unit.HasFlamethrower)
                        _randNumber = UnityEngine.Random.Range(0, 15);
                    else if (unit.Name.Contains("AT infantry"))
                    {
                        // Here the AT infantry cap is twice the enemy tank count, looser than the
                        // store filter, which only applies when the store is rebuilt.
                        if (_numberOfOurAntitanks >= _numberOfEnemyTanks * 2 || _numberOfOurATinfantry >= (_numberOfEnemyTanks * 2))
                            continue;

                        if (_hasATinfantry43 && unit.Name.Contains("43") == false)
                            _randNumber = 100;
                        else
                            _randNumber = UnityEngine.Random.Range(0, 5);
                    }


                    // Default odds for mobile units with no rule above: 1 in 5 at difficulty 1, 1
                    // in 3 at 3, 1 in 2 at 4, and 1 in 4 otherwise. Static units without a rule
                    // keep -1.
                    if (_randNumber == -1 && unit.MaxMP > 0)
                    {
                        if (_difficultyLevel == 1)
                            _randNumber = UnityEngine.Random.Range(0, 5);
                        else if (_difficultyLevel == 3)
                            _randNumber = UnityEngine.Random.Range(0, 3);
                        else if (_difficultyLevel == 4)
                            _randNumber = UnityEngine.Random.Range(0, 2);
                        else
                            _randNumber = UnityEngine.Random.Range(0, 4);
                    }
                }


                if (_randNumber == 0)
                {
                    // A first carrier is always allowed. Further carriers need at least 5 ships
                    // per carrier counting the new one. For example, 12 ships and 1 carrier give
                    // 12 / 2 = 6, which passes, but 8 ships give 4, which fails.
                    if (unit.IsCarrier == false || _numberOfOurCarriers == 0)
                    {
                        chosenUnitToBuy = unit;
                        // Leaves this pass. The remaining passes see the chosen unit and skip
                        // every entry.
                        break;
                    }
                    else
                    {
                        if ((_numberOfOurShips / (_numberOfOurCarriers + 1)) >= 5)
                        {
                            chosenUnitToBuy = unit;
                            break;
                        }
                    }
                }
            }//END LOOP PER FILTER UNIT TO BUY
        }//END LOOP 5 TIMES TO CHOOSE UNIT TO BUY

    //ACTUAL PURCHASING
    end:;

        // No pick: retry with the cached store and a new category roll, bounded by the call
        // counter.
        if (chosenUnitToBuy == null)
        {
            PurchaseUnits(false);
            return;
        }

        // Units with 1 MP must leave room for the 50 extra of a transport option added below.
        // Otherwise the method retries.
        if (chosenUnitToBuy.MaxMP == 1 && (Turns.currPlayer.MoneyAmount - (chosenUnitToBuy.Cost + 50)) < 0)
        {
            PurchaseUnits(false);
            return;
        }

        // The limit is checked again because the store may date from an earlier call.
        if (chosenUnitToBuy.MaxPurchaseTime > 0)
        {
            if (Turns.currPlayer.HasReachedMaxPurchaseLimit(chosenUnitToBuy))
            {
                PurchaseUnits(false);
                return;
            }
        }
        //ALL CHECKS DONE

        Unit unitCopy = new Unit();
        // A new unit is built from the template field by field. The store entry itself is never
        // handed to the player.
        unitCopy.Name = chosenUnitToBuy.Name;
        unitCopy.Type = chosenUnitToBuy.Type;
        unitCopy.FilterType = chosenUnitToBuy.FilterType;
        unitCopy.OriginalType = chosenUnitToBuy.Type;
        unitCopy.OwnerPlayer = Turns.currPlayer;
        unitCopy.OwnerName = Turns.currPlayer.Name;
        unitCopy.Country = chosenUnitToBuy.Country;
        unitCopy.CommanderTargets = chosenUnitToBuy.CommanderTargets;
        unitCopy.AttackSound = chosenUnitToBuy.AttackSound;
        unitCopy.MovementSound = chosenUnitToBuy.MovementSound;
        unitCopy.MaxPurchaseTime = chosenUnitToBuy.MaxPurchaseTime;
        unitCopy.ProductionYear = chosenUnitToBuy.ProductionYear;
        unitCopy.ProductionMonth = chosenUnitToBuy.ProductionMonth;

        // The base stats come from the template's current values, before any specialisation below
        // changes them.
        unitCopy.BaseMaxHP = chosenUnitToBuy.MaxHP;
        unitCopy.BaseSoftDamage = chosenUnitToBuy.SoftDamage;
        unitCopy.BaseHardDamage = chosenUnitToBuy.HardDamage;
        unitCopy.BaseAirDamage = chosenUnitToBuy.AirDamage;
        unitCopy.BaseMaxAutonomy = chosenUnitToBuy.MaxAutonomy;
        unitCopy.BaseMaxMP = chosenUnitToBuy.MaxMP;
        unitCopy.BaseVisibility = chosenUnitToBuy.Visibility;

        unitCopy.TampMaxMP = unitCopy.BaseMaxMP;
        // The new unit starts with no temporary MP but full temporary autonomy.
        unitCopy.TampMP = 0;

        unitCopy.TampMaxAutonomy = unitCopy.BaseMaxAutonomy;
        unitCopy.TampAutonomy = unitCopy.BaseMaxAutonomy;



        unitCopy.Visibility = chosenUnitToBuy.Visibility;
        unitCopy.Range = chosenUnitToBuy.Range;
        unitCopy.Armour = chosenUnitToBuy.Armour;
        unitCopy.MaxAutonomy = chosenUnitToBuy.MaxAutonomy;
        unitCopy.CurrHP = chosenUnitToBuy.MaxHP;
        unitCopy.MaxHP = chosenUnitToBuy.MaxHP;
        unitCopy.CurrAmmo = chosenUnitToBuy.MaxAmmo;
        unitCopy.MaxAmmo = chosenUnitToBuy.MaxAmmo;
        unitCopy.CurrMP = chosenUnitToBuy.MaxMP;
        unitCopy.MaxMP = chosenUnitToBuy.MaxMP;
        unitCopy.CanCarryBombs = chosenUnitToBuy.CanCarryBombs;
        unitCopy.CanCarryDropTank = chosenUnitToBuy.CanCarryDropTank;
        unitCopy.CanCarryRockets = chosenUnitToBuy.CanCarryRockets;
        unitCopy.CanCarryTorpedo = chosenUnitToBuy.CanCarryTorpedo;
        unitCopy.CanCarryABomb = chosenUnitToBuy.CanCarryABomb;
        unitCopy.SoftDamage = chosenUnitToBuy.SoftDamage;
        unitCopy.HardDamage = chosenUnitToBuy.HardDamage;
        unitCopy.AirDamage = chosenUnitToBuy.AirDamage;
        unitCopy.IsArmouredTrain = chosenUnitToBuy.IsArmouredTrain;
        unitCopy.IsDropable = chosenUnitToBuy.IsDropable;
        unitCopy.IsParatrooper = chosenUnitToBuy.IsParatrooper;
        unitCopy.IsSubmarine = chosenUnitToBuy.IsSubmarine;
        unitCopy.IsCarrier = chosenUnitToBuy.IsCarrier;
        unitCopy.IsCatapultPlane = chosenUnitToBuy.IsCatapultPlane;
        unitCopy.IsDestroyer = chosenUnitToBuy.IsDestroyer;
        unitCopy.CanCatapultPlanes = chosenUnitToBuy.CanCatapultPlanes;
        unitCopy.IsRecon = chosenUnitToBuy.IsRecon;
        unitCopy.IsCommander = chosenUnitToBuy.IsCommander;
        unitCopy.IsSupplyShip = chosenUnitToBuy.IsSupplyShip;
        unitCopy.IsConvoy = chosenUnitToBuy.IsConvoy;
        unitCopy.IsMissile = chosenUnitToBuy.IsMissile;
        unitCopy.BuiltByEngineers = chosenUnitToBuy.BuiltByEngineers;
        unitCopy.CanBeRefueledOnCarrier = chosenUnitToBuy.CanBeRefueledOnCarrier;
        // Every purchase starts at level 1 with no XP, as a reserve unit with no custom name.
        unitCopy.Lvl = 1;
        unitCopy.XP = 0;
        unitCopy.IsReserve = true;
        unitCopy.CustomName = null;
        unitCopy.HasFlamethrower = chosenUnitToBuy.HasFlamethrower;
        unitCopy.IsPrototype = chosenUnitToBuy.IsPrototype;
        unitCopy.IsMine = chosenUnitToBuy.IsMine;

        unitCopy.IsRADAR = chosenUnitToBuy.IsRADAR;
        unitCopy.IsSupplyDepot = chosenUnitToBuy.IsSupplyDepot;
        unitCopy.IsPartisans = chosenUnitToBuy.IsPartisans;
        unitCopy.IsMineFlail = chosenUnitToBuy.IsMineFlail;
        unitCopy.IsLaunchSite = chosenUnitToBuy.IsLaunchSite;
        unitCopy.IsPatrolBoat = chosenUnitToBuy.IsPatrolBoat;
        unitCopy.IsCavalry = chosenUnitToBuy.IsCavalry;
        unitCopy.CoastalBattery = chosenUnitToBuy.CoastalBattery;
        unitCopy.IsPontoonBridge = chosenUnitToBuy.IsPontoonBridge;
        unitCopy.TileBuilding = chosenUnitToBuy.TileBuilding;
        unitCopy.CustomCost = chosenUnitToBuy.CustomCost;
        unitCopy.IsEngineers = chosenUnitToBuy.IsEngineers;
        unitCopy.IsArmourObstacle = chosenUnitToBuy.IsArmourObstacle;
        unitCopy.IsAmphibious = chosenUnitToBuy.IsAmphibious;
        unitCopy.AIPurchaseChanceOverride = chosenUnitToBuy.AIPurchaseChanceOverride;
        unitCopy.PermanentDeath = chosenUnitToBuy.PermanentDeath;
        unitCopy.NoCapture = chosenUnitToBuy.NoCapture;
        unitCopy.ImmuneToWinterDamage = chosenUnitToBuy.ImmuneToWinterDamage;
        unitCopy.CanAttackShips = chosenUnitToBuy.CanAttackShips;
        unitCopy.AllowedRotation = chosenUnitToBuy.AllowedRotation;
        // This cost already includes the import and policy changes made when the store was built.
        unitCopy.Cost = chosenUnitToBuy.Cost;
        unitCopy.CustomUpkeepValue = chosenUnitToBuy.CustomUpkeepValue;
        unitCopy.manpowerCost = chosenUnitToBuy.manpowerCost;
        unitCopy.CustomManpowerCost = chosenUnitToBuy.CustomManpowerCost;

        // Buildings only get the construction policy surcharge. Every other unit goes through the
        // specialisation and policy steps below.
        if (unitCopy.FilterType == "FilterBuilding")
        {
            if (Turns.currPlayer.HasActivePolicy(Policies.Type.Construction_engineering))
                unitCopy.Cost += (int)(unitCopy.Cost * 0.05f);
        }
        else
        {
            // Winter, mountain, transport and plane equipment options apply only to mobile units
            // that are not commanders.
            if (unitCopy.IsCommander == false && unitCopy.MaxMP > 0)
            {
                //WINTER specialisation

                if (GameData.GetInstance().map.DisableWeather == false && GameData.GetInstance().map.AllowSnowInWinter
                    && unitCopy.Type != "Plane" && unitCopy.Type != "Boat" && unitCopy.IsCommander == false)
                {
                    // Winter runs from November to March. Soviet and Finnish units get winter
                    // specialisation free. Other units costing over 150 get it on 1 in 6 rolls for
                    // 50 more, if affordable.
                    if (_currDate.Month >= 11 || _currDate.Month <= 3)
                    {
                        if (_currPlayerCountry == "Soviet Union" || _currPlayerCountry == "Finland")
                        {
                            unitCopy.IsWinterSpecialized = true;
                        }
                        else
                        {
                            //sometimes buy winter specialized units
                            if (unitCopy.Cost > 150)
                            {
                                if (Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 50) >= 0)
                                {
                                    _randNumber = UnityEngine.Random.Range(0, 6);
                                    if (_randNumber == 0)
                                    {
                                        unitCopy.Cost += 50;
                                        unitCopy.IsWinterSpecialized = true;
                                    }
                                }
                            }
                        }
                    }
                }


                // Mountaineer option for mobile infantry on maps with at least 1.5% hills and
                // mountains, if 50 more is affordable.
                if (_hillAndMountainsPercentage >= 1.5f && unitCopy.FilterType == "FilterInfantry"
                    && unitCopy.IsMine == false && unitCopy.IsSupplyDepot == false && unitCopy.MaxMP > 0 && unitCopy.IsCommander == false
                    && unitCopy.IsCavalry == false && ((Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 50)) >= 0))
                {
                    // The share of hills sets the odds: 50% or more always gives the option
                    // (Range(0, 1) is always 0), then 1 in 3 from 30%, 1 in 4 from 10%, 1 in 5
                    // from 5%, and 1 in 6 below that.
                    if (_hillAndMountainsPercentage >= 50f) _randNumber = UnityEngine.Random.Range(0, 1);
                    else if (_hillAndMountainsPercentage >= 30f) _randNumber = UnityEngine.Random.Range(0, 3);
                    else if (_hillAndMountainsPercentage >= 10f) _randNumber = UnityEngine.Random.Range(0, 4);
                    else if (_hillAndMountainsPercentage >= 5f) _randNumber = UnityEngine.Random.Range(0, 5);
                    else _randNumber = UnityEngine.Random.Range(0, 6);
                    if (_randNumber == 0)
                    {
                        // Highlands_experts adds 25 on top of the 50.
                        unitCopy.Cost += 50;
                        if (Turns.currPlayer.HasActivePolicy(Policies.Type.Highlands_experts))
                            unitCopy.Cost += 25;
                        unitCopy.IsMountaineer = true;
                    }
                }

                // _randNumber now picks one transport option: 0 horsed, 1 motorised, 2 mechanised.
                // The switch below applies at most one.
                _randNumber = 0;


                if (unitCopy.Armour == 0)
                {
                    // Transport options cover unarmoured infantry and unarmoured guns or AA with 1
                    // MP.
                    if (unitCopy.Type == "Infantry" || (unitCopy.MaxMP == 1 && ((unitCopy.Type == "Artillery") || unitCopy.Type == "AA")))
                    {
                        if (unitCopy.Type == "Infantry")
                        {
                            // Infantry gets transport only when upkeep is off or at most half of
                            // base income. Militia, conscript and volkssturm units never get it.
                            if ((_upkeepSettingON == false || (_upkeepSettingON && GetUpkeepToBaseIncomeRatio() <= 0.5f))
                                && unitCopy.GetNameToLower().Contains("militia") == false && unitCopy.GetNameToLower().Contains("conscript") == false && unitCopy.GetNameToLower().Contains("volkssturm") == false)
                            {
                                // Mechanised is tried first and needs 200 spare.
                                if ((Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 200)) >= 0)
                                {
                                    int noToyMachineRatio;
                                    // The base ratio falls with difficulty. From 1944 it drops by
                                    // 1, from 1945 by 2, and losing adds 2. For example,
                                    // difficulty 3 in 1944 while losing gives 5 − 1 + 2 = 6, so 1
                                    // in 6.
                                    if (_difficultyLevel == 4) noToyMachineRatio = 4;
                                    else if (_difficultyLevel == 3) noToyMachineRatio = 5;
                                    else if (_difficultyLevel == 2) noToyMachineRatio = 7;
                                    else noToyMachineRatio = 8;

                                    if (_currYear >= 1945) noToyMachineRatio -= 1;
                                    if (_currYear >= 1944) noToyMachineRatio -= 1;
                                    if (!_areWeWinning) noToyMachineRatio += 2;
                                    if (noToyMachineRatio < 0) noToyMachineRatio = 2;

                                    if (UnityEngine.Random.Range(0, noToyMachineRatio) == 0)
                                        _randNumber = 2;
                                }
                                // If mechanised was not rolled, motorised is tried with the same
                                // ratio rules and 100 spare.
                                if (_randNumber == 0 && ((Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 100)) >= 0))
                                {
                                    int motorisedRatio;
                                    if (_difficultyLevel == 4) motorisedRatio = 4;
                                    else if (_difficultyLevel == 3) motorisedRatio = 5;
                                    else if (_difficultyLevel == 2) motorisedRatio = 7;
                                    else motorisedRatio = 8;

                                    if (_currYear >= 1945) motorisedRatio -= 1;
                                    if (_currYear >= 1944) motorisedRatio -= 1;
                                    if (!_areWeWinning) motorisedRatio += 2;

                                    if (UnityEngine.Random.Range(0, motorisedRatio) == 0)
                                        _randNumber = 1;
                                }
                            }
                        }
                        else if (_currYear < 1914)
                            _randNumber = 0;
                        else
                        {
                            // Guns from 1914 on: with 200 spare the roll is 0 to 3, with 100 spare
                            // 0 to 2, and otherwise it stays 0.
                            if ((Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 200)) >= 0)
                                _randNumber = UnityEngine.Random.Range(0, 4);
                            else if ((Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 100)) >= 0)
                                _randNumber = UnityEngine.Random.Range(0, 3);

                            // With 50 spare, a non-zero roll becomes 1 (motorised) for light guns,
                            // meaning hard damage of at most 70 and soft damage of at most 20.
                            // Heavier guns get 0 (horsed). A zero roll stays 0.
                            if ((Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 50)) >= 0)
                                if (_randNumber != 0)
                                {
                                    _randNumber = 0;
                                    if (unitCopy.HardDamage <= 70 && unitCopy.SoftDamage <= 20)
                                        _randNumber = _randNumber + 1;
                                }
                        }

                        // Infantry that rolled neither option keeps 0 and gets no change here,
                        // because case 0 only affects artillery and AA.
                        switch (_randNumber)//already limit 1 speciality per unit
                        {
                            case 0:
                                if ((Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 50)) >= 0)
                                {
                                    if (unitCopy.IsCavalry == false)
                                    {
                                        if (unitCopy.Type == "Artillery" || unitCopy.Type == "AA")
                                        {
                                            if (unitCopy.Armour == 0)//we can't make artillery horsed if it is armoured cavalry
                                            {
                                                // Horse-drawing needs a light gun, or any gun before
                                                // 1930. It sets 4 MP, 80 autonomy and costs 50 more.
                                                if (_currYear < 1930 || (unitCopy.HardDamage <= 70 && unitCopy.SoftDamage <= 20))
                                                {
                                                    unitCopy.IsHorsed = true;
                                                    unitCopy.MaxMP = 4;
                                                    unitCopy.MaxAutonomy = 80;
                                                    unitCopy.Cost += 50;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case 1:
                                // Motorised from 1920: 5 MP, 50 autonomy and 100 more.
                                if (_currYear >= 1920 && unitCopy.IsCavalry == false &&
                                    unitCopy.Armour == 0 && (Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 100)) >= 0)
                                {
                                    unitCopy.IsMotorized = true;
                                    unitCopy.MaxMP = 5;
                                    unitCopy.MaxAutonomy = 50;
                                    unitCopy.Cost += 100;
                                }
                                break;
                            case 2:
                                // Mechanised only for major players from 1939, and outside Germany
                                // only from 1941. It excludes guns and AA and sets 6 MP, 30
                                // autonomy, 5 more armour and 200 more.
                                if (_isMinorPlaying == false && _currYear >= 1939 && unitCopy.IsCavalry == false
                                    && unitCopy.Type != "Artillery" && unitCopy.Type != "AA" && (Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 200)) >= 0)
                                {
                                    if (_currPlayerCountry == "Nazi Germany" || _currYear >= 1941)
                                    {
                                        unitCopy.IsMechanized = true;
                                        unitCopy.MaxMP = 6;
                                        unitCopy.MaxAutonomy = 30;
                                        unitCopy.Armour += 5;
                                        unitCopy.Cost += 200;
                                    }
                                }
                                break;
                        }

                        // A gun with 1 MP that got no transport is not bought. The method retries
                        // instead.
                        if (unitCopy.Type != "Infantry" && unitCopy.IsHorsed == false && unitCopy.IsMotorized == false && unitCopy.IsMechanized == false)
                        {
                            PurchaseUnits(false);
                            return;
                        }
                    }
                }

                // Plane equipment. Each option raises Cost, so later affordability checks in this
                // block see the higher total.
                if (unitCopy.Type == "Plane" && (Turns.currPlayer.MoneyAmount - unitCopy.Cost + 50) >= 0)
                {
                    //bomb stuff
                    if (unitCopy.CanCarryABomb && (Turns.currPlayer.MoneyAmount - (unitCopy.Cost + 5000)) >= 0 && _currDate > new DateTime(1945, 8, 1))
                    {
                        unitCopy.Cost += 5000;
                        unitCopy.HasABomb = true;
                    }
                    // Bombs trade 15 autonomy and 1 MP for 10 more hard and soft damage, at 60.
                    // Fighters qualify only with allied air superiority. The odds are 1 in 2 at
                    // difficulty 4, 1 in 3 at 3, and 1 in 4 otherwise.
                    if (unitCopy.CanCarryBombs)
                    {
                        if (unitCopy.FilterType != "FilterFighter" || (_numberOfAlliedFighters > _numberOfEnemyFighters))
                        {
                            if ((Turns.currPlayer.MoneyAmount - unitCopy.Cost + 60) >= 0)
                            {
                                if (_difficultyLevel == 4)
                                    _randNumber = UnityEngine.Random.Range(0, 2);
                                else if (_difficultyLevel == 3)
                                    _randNumber = UnityEngine.Random.Range(0, 3);
                                else
                                    _randNumber = UnityEngine.Random.Range(0, 4);

                                if (_randNumber == 0)
                                {
                                    unitCopy.Cost += 60;
                                    unitCopy.HasBombs = true;
                                    unitCopy.MaxAutonomy -= 15;
                                    unitCopy.MaxMP -= 1;
                                    unitCopy.HardDamage += 10;
                                    unitCopy.SoftDamage += 10;
                                }
                            }
                        }
                    }
                    if (unitCopy.CanCarryTorpedo)
                    {
                        // Torpedoes are always fitted when the enemy has at least 3 ships: 50
                        // more, 30 less autonomy and 1 less MP.
                        if ((_numberOfEnemyShips >= 3) && (Turns.currPlayer.MoneyAmount - unitCopy.Cost + 50) >= 0)
                        {
                            unitCopy.Cost += 50;
                            unitCopy.HasTorpedo = true;
                            unitCopy.MaxAutonomy -= 30;
                            unitCopy.MaxMP -= 1;
                        }
                    }
                    // Drop tanks only on maps of size 3000 or more, on 1 in 6 rolls: 30 more
                    // autonomy and 1 less MP.
                    if (unitCopy.CanCarryDropTank && ((Turns.currPlayer.MoneyAmount - unitCopy.Cost + 50) >= 0) && (_totalMapSize >= 3000))
                    {
                        _randNumber = UnityEngine.Random.Range(0, 6);
                        if (_randNumber == 0)
                        {
                            unitCopy.Cost += 50;
                            unitCopy.HasDropTank = true;
                            unitCopy.MaxAutonomy += 30;
                            unitCopy.MaxMP -= 1;
                        }
                    }
                    // Rockets follow the same fighter rule and odds as bombs: 10 hard, 5 soft and
                    // 5 air damage for 50.
                    if (unitCopy.CanCarryRockets && (unitCopy.FilterType != "FilterFighter" || (_numberOfAlliedFighters > _numberOfEnemyFighters)) && ((Turns.currPlayer.MoneyAmount - unitCopy.Cost + 50) >= 0))
                    {
                        if (_difficultyLevel == 4)
                            _randNumber = UnityEngine.Random.Range(0, 2);
                        else if (_difficultyLevel == 3)
                            _randNumber = UnityEngine.Random.Range(0, 3);
                        else
                            _randNumber = UnityEngine.Random.Range(0, 4);

                        if (_randNumber == 0)
                        {
                            unitCopy.Cost += 50;
                            unitCopy.HasRockets = true;
                            unitCopy.HardDamage += 10;
                            unitCopy.SoftDamage += 5;
                            unitCopy.AirDamage += 5;
                        }
                    }
                }
            }

            //POLITICAL UNITS
            if (_currYear >= 1935 && _currYear <= 1945 && (Turns.currPlayer.MoneyAmount - unitCopy.Cost + 200) >= 0 && UnityEngine.Random.Range(0, 40) == 0)
            {
                // Between 1935 and 1945, on 1 in 40 rolls with 200 spare, German or Soviet mobile
                // land units may become political units for 200 more. This includes 1-MP units
                // only when transport raised them, since the test reads BaseMaxMP, the template's
                // MP. AT, militia, conscript and volkssturm names are excluded by fragment.
                if (_currPlayerCountry == "Nazi Germany" || _currPlayerCountry == "Soviet Union")
                {
                    if (unitCopy.BaseMaxMP > 1 && unitCopy.Type != "Plane" && unitCopy.Type != "Boat" && !unitCopy.IsCommander && !unitCopy.Name.Contains("AT") && !unitCopy.Name.Contains("ilitia") && !unitCopy.Name.Contains("cript") && !unitCopy.Name.Contains("olk"))
                    {
                        unitCopy.Cost += 200;
                        unitCopy.IsPoliticalUnit = true;
                    }
                }
            }

            //BONUS UNITS POLICIES
            if (Turns.currPlayer.HasActivePolicy(Policies.Type.Camouflage))
                unitCopy.Cost += (int)(unitCopy.Cost * 0.05f);

            // The surcharge of 10% of the cost so far comes first, then XP is added one point at a
            // time until the level rises by one. For example, 300 becomes 315 after camouflage and
            // 346 after training.
            if (unitCopy.Lvl == 1 && Turns.currPlayer.HasActivePolicy(Policies.Type.Army_training))
            {
                unitCopy.Cost += (int)(unitCopy.Cost * 0.1f);

                System.Byte tampLvl = unitCopy.Lvl;
                while (unitCopy.Lvl < (tampLvl + 1))
                {
                    unitCopy.AddXP(1, false, false);
                }
            }
        }


        // With the extras included the unit may no longer be affordable. This return ends the
        // purchase chain without a retry.
        if (Turns.currPlayer.MoneyAmount - unitCopy.Cost < 0)
            return; //NOT ENOUGH MONEY REACHED, FINISH PURCHASE

        // Current autonomy and HP are refilled after the specialisations may have changed the
        // maxima.
        unitCopy.GenerateNewID();
        unitCopy.CurrAutonomy = unitCopy.MaxAutonomy;
        unitCopy.CurrHP = unitCopy.MaxHP;

        // Commanders, except naval ones, are always winter-specialised. The flag blocks a second
        // commander this turn.
        if (unitCopy.IsCommander)
        {
            if (unitCopy.Type != "Boat")
                unitCopy.IsWinterSpecialized = true;

            _boughtCommanderThisTurn = true;
        }

        if (unitCopy.IsArmouredTrain) _boughtArmouredTrainThisTurn = true;

        // Paratroopers are bought as droppable planes with 8 MP, replacing the MP copied from the
        // template.
        if (unitCopy.IsParatrooper)
        {
            unitCopy.Type = "Plane";
            unitCopy.IsDropable = true;
            unitCopy.MaxMP = 8;     //DUE TO COPY PASTE HAVE TO BE SET AGAIN
            unitCopy.CurrMP = unitCopy.MaxMP;
        }

        // Every purchase starts with full MP.
        unitCopy.CurrMP = unitCopy.MaxMP;

        if (unitCopy.IsEliteUnit) unitCopy.Morale = 75;
        else unitCopy.Morale = 65;

        // With production time on, the unit gets its production delay here.
        if (_productionTakesTimeON)
            unitCopy.SetTurnToProduce();

        // Manpower is taken from the player here. The cached _currentAvailableManpower is reduced
        // separately below.
        Turns.currPlayer.RemoveManpower(unitCopy.manpowerCost, false);

        // Keeps per-name purchase counts for the player.
        if (Turns.currPlayer.PurchasedUnits.ContainsKey(unitCopy.Name))
            Turns.currPlayer.PurchasedUnits[unitCopy.Name]++;
        else
            Turns.currPlayer.PurchasedUnits.Add(unitCopy.Name, 1);


        // Payment goes to the same pool that the store filter checked: HQ points for commanders
        // when policies are on, money otherwise.
        if (unitCopy.IsCommander && PlayerSettings.GetInstance().Policies)
            Turns.currPlayer.RemoveHQpoints((short)unitCopy.Cost, true);
        else
            Turns.currPlayer.RemoveMoney(unitCopy.Cost, true);


        // For an import, the first player of the unit's country is paid Cost ×
        // UNIT_LEND_LEASE_COST_MODIFIER.
        if (unitCopy.Country != _currPlayerCountry)
        {
            foreach (Player player in GameData.GetInstance().listOfPlayers)
            {
                if (player.Country == unitCopy.Country)
                {
                    Notification notification = new Notification(NotificationTypes.UNIT_PURCHASE, player.Name, 0, 0, unitCopy.Name, true);
                    notification.SenderName = Turns.currPlayer.Name;
                    player.AddMoney((int)(unitCopy.Cost * Player.UNIT_LEND_LEASE_COST_MODIFIER), true);
                    break;
                }
            }
        }

        // Engineers clear the engineer priority, and later buildings become possible in the
        // category roll.
        if (unitCopy.IsEngineers)
        {
            _ownsEngineers = true;
            _engineersNeeded = false;
        }

        if (unitCopy.IsSupplyDepot) _boughtSupplyDepotThisTurn = true;
        // Cached upkeep and manpower are kept current so later calls in this chain test against
        // the new totals.
        _currentUpkeepCost += unitCopy.GetUpkeepCost(false);

        _currentAvailableManpower -= unitCopy.manpowerCost;

        // The new unit goes to the player, and the unit counts are refreshed so the needs checks
        // on the next call see it.
        Turns.currPlayer.AddUnit(unitCopy, true);

        CountOurUnits();//Check if we bought anything important
    }

}
