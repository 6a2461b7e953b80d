using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class AI : MonoBehaviour
{
    /// <summary>
    /// This class handles all the decisional aspect of the IA in the game. Its behaviour is based on values that are calculated and continuously updated during the whole match.
    /// Here the two main decisional methods are called (PickPolicies and ResearchTechnologies), plus a couple of support methods that take care of collecting data, such as counting
    /// the IA's and the enemy's available units.
    /// </summary>

    private void PickPolicies()
    {
      
        /// This method considers various factors, such as the nation, the researched techs and the available manpower and other various factors described,
        /// within the method, to choose a policy for the AI to spend its High Command Points on. 
        /// If all the needed conditions are met by an element in the policy list, then the policy is added onto an array of potential candidates. Then a random number is
        /// picked (stored within the "_randNumber" variable) and the corresponding policy is chosen and applied. HCpoints are then deducted.

        // Don't pick any policies if the proper setting is not active.
        if (!PlayerSettings.GetInstance().Policies)
        {
            return;
        }

        // Don't pick policies if the AI is at the turn's very beginning and doesn't have HCpoints.
        if (Turns.currPlayer.HighCommandPoints <= 0)
        {
            return;
        }

        // Now the HC Points COUNT is taken into account. The more HC points the AI has, the more likely it is for it to pick policies each turn.
        if (Turns.currPlayer.HighCommandPoints <= 35 && Random.Range(0, 100) <= 85)
        {
            return;
        }
        if (Turns.currPlayer.HighCommandPoints <= 50 && Random.Range(0, 100) <= 70)
        {
            return;
        }
        if (Turns.currPlayer.HighCommandPoints <= 75 && Random.Range(0, 100) <= 50)
        {
            return;
        }
        if (Turns.currPlayer.HighCommandPoints <= 100 && Random.Range(0, 100) <= 25)
        {
            return;
        }

        List<Policy> policiesList = new List<Policy>();

        // First the policies that also depend on certain techs are considered
        if (PlayerSettings.GetInstance().TechTree)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Military_scientists_1));
            policiesList.Add(Policies.GetPolicy(Policies.Type.Military_scientists_2));
            // Better_scientists is offered only when historical focus is off.
            if (!_isHistoricalFocusON)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Better_scientists));
            }
           
        }

        if (_hasHeavyProductionMeans)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Industrial_overtime));
        }

        // With zero days per turn no time ever elapses, so the propaganda branch is skipped
        // outright.
        if (_manpowerSettingON && _currentAvailableManpower <= 15000 && GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn > 0)
        {
            // This counts whole months elapsed, at 31 days each, and needs at least six. With 7
            // days per turn, turn 27 gives 189/31 ≈ 6.1 and qualifies, while turn 26 gives 182/31
            // ≈ 5.9 and does not.
            if ((((GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn * _currentTurnCount) / 31) >= 6))
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Aggressive_propaganda));
            }
        }
        
        if (_numberOfOurCommanders > 0 && _upkeepSettingON)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Commanders_development_program));
        }

        if (PlayerSettings.GetInstance().Partisans)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Resistance_suppresion));
        }

        if (_manpowerSettingON || PlayerSettings.GetInstance().TechTree)
        {
            // With the manpower setting off (reachable here only through the tech tree), only
            // Total_mobilization is offered. With it on, exactly one tier matches the manpower:
            // ≤30000, ≤50000 or ≤100000. Above 100000 no mobilization policy is offered.
            if (_manpowerSettingON == false || _currentAvailableManpower <= 30000)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Total_mobilization));
            }
            else if (_manpowerSettingON == false || _currentAvailableManpower <= 50000)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Partial_mobilization));
            }
            else if (_manpowerSettingON == false || _currentAvailableManpower <= 100000)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Early_mobilization));
            }
        }

        policiesList.Add(Policies.GetPolicy(Policies.Type.Urban_tactics));

        // Either 5% hills/mountains or one of the three listed countries qualifies, even on flat
        // maps.
        if (_hillAndMountainsPercentage >= 5 || _currPlayerCountry == "Greece" || _currPlayerCountry == "Yugoslavia" || _currPlayerCountry == "Turkey")
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Highlands_experts));
        }
        if (_forestPercentage >= 5)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Forest_tactics));
        }
        if (_canPerformLandings && _numberOfOurLandingCrafts > 0)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Landing_expert));
        }
        // Only November and December pass the month test. Winter_trained below uses the same
        // condition.
        if (GameData.GetInstance().map.IsWinter && GameData.GetInstance().map.AllowSnowInWinter && _currDate.Month >= 11)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Winter_soldiers));
        }
        if (_desertTilesPercentage >= 10)
        {
            if (_currPlayerCountry == "Great Britain" || _currPlayerCountry == "Italy")
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Desert_rats));
            }
        }
        

        // Then all the policies associated with specialized nations.
        if (_currPlayerCountry == "Nazi Germany")
        {
            if (_numberOfOurSubmarines >= 3)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Wolfpack));
            }
            
        }

        if (_currPlayerCountry == "Japan")
        {
            if (_areWeWinning == false)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.No_step_back));
            }
        }

        if (_currPlayerCountry == "China")
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Scorched_earth));
        }

        if (_currPlayerCountry == "Soviet Union")
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Human_wave));
            if (_areWeWinning == false)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.No_step_back));
                policiesList.Add(Policies.GetPolicy(Policies.Type.Scorched_earth));
            }
        }
        
        // Without historical focus, the nation-specific doctrines become open to every country,
        // whatever its war situation.
        if (!_isHistoricalFocusON)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Human_wave));
            policiesList.Add(Policies.GetPolicy(Policies.Type.No_step_back));
            policiesList.Add(Policies.GetPolicy(Policies.Type.Scorched_earth));

            if (_numberOfOurSubmarines >= 3)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Wolfpack));
            }
        }

        if (_isMinorPlaying)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.ImportFocus));
        }

        if (_hasInfantry)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Infantry_focus));
            policiesList.Add(Policies.GetPolicy(Policies.Type.Recruitment_boost_infantry));
        }

        if (_hasTanks && _hasHeavyProductionMeans)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Armoured_focus));
            policiesList.Add(Policies.GetPolicy(Policies.Type.Recruitment_boost_armoured));
        }

        if (_hasAirport)
        {
            if (_hasFighters || _hasCAS || _hasStrategicBombers)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Air_focus));
                policiesList.Add(Policies.GetPolicy(Policies.Type.Recruitment_boost_air));
            }
        }

        if (_hasHarbour && _hasShips)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Naval_focus));
            policiesList.Add(Policies.GetPolicy(Policies.Type.Recruitment_boost_naval));
        }

        if (_hasArtillery && _hasHeavyProductionMeans)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Guns_focus));
            policiesList.Add(Policies.GetPolicy(Policies.Type.Recruitment_boost_guns));
        }

        // At most one conscription tier is offered: the harshest at ≤50000 manpower, none above
        // 150000.
        if (_manpowerSettingON)
        {
            if (_currentAvailableManpower <= 50000)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Conscription3));
            }
            else if (_currentAvailableManpower <= 100000)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Conscription2));
            }
            else if (_currentAvailableManpower <= 150000)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Conscription1));
            }
        }
       
        if (!_areWeWinning)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Improved_hospitals));
        }
       
        // At least three radars, and at least two visible enemy planes as counted by
        // CountEnemyUnits.
        if (_numberOfOurRadars >= 3 && _numberOfEnemyPlanes > 1)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Improved_radars));
        }
        

        if (_numberOfEnemyHeavyBombers > 0)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Minimized_destruction));
            policiesList.Add(Policies.GetPolicy(Policies.Type.Efficient_workers));
        }

        if (PlayerSettings.GetInstance().Partisans)
        {
            // These three ideologies get the harsher partisan responses; all others only get the
            // balanced approach.
            if (Turns.currPlayer.Ideology == "Fascism" || Turns.currPlayer.Ideology == "National Socialism" || Turns.currPlayer.Ideology == "Communism")
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Balanced_Approach));
                policiesList.Add(Policies.GetPolicy(Policies.Type.Aggressive_Approach));
                policiesList.Add(Policies.GetPolicy(Policies.Type.Secret_Police));
                policiesList.Add(Policies.GetPolicy(Policies.Type.Forced_labor));
            }
            else
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Balanced_Approach));
            }
        }

        if (_areWeWinning == false)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Dug_deep));
        }

        if (_areWeWinning == false)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Camouflage));
        }

        if (_areWeWinning == false)
        {
            if (_numberOfOurTanks >= 3 && _currYear >= 1943)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Armoured_skirts));
            }
        }

        if (_areWeWinning == false)
        {
            if (_numberOfEnemyTanks >= 5 && _currYear >= 1942)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Magnetic_grenades));
            }
        }

        if (_areWeWinning == false)
        {
            if (_numberOfEnemyTanks >= 5 && _numberOfOurAntitanks >= 3)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Improved_AP_shells));
            }
        }
        if (GameData.GetInstance().map.IsWinter && GameData.GetInstance().map.AllowSnowInWinter && _currDate.Month >= 11)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Winter_trained));
        }

        if (!_isHistoricalFocusON)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Improved_HQ));
        }
        policiesList.Add(Policies.GetPolicy(Policies.Type.Careful_planning));
        policiesList.Add(Policies.GetPolicy(Policies.Type.Cheap_supplies));

        if (PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel == false)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Organized_supplyLines));
        }

        if (_numberOfOurArtillery >= 3)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Artillery_barrage));
        }
        if (_areWeWinning == true)
        {
            // Blitzkrieg needs a winning position, five tanks and at least two CAS or bomber units
            // together.
            if (_numberOfOurTanks >= 5 && _numberOfOurBombers > 1)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Blitzkrieg));
            }
        }
        if (_numberOfOurFighters >= 3)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Air_supremacy));
        }
        if (_numberOfOurPlanes >= 5)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.All_weather));
        }
        if (_numberOfOurShips >= 5)
        {
            if (_isNavalPower)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Shore_bombardment));
            }
            if (!_isHistoricalFocusON)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Fleet_in_being));       
            }
            else if (_isNavalMinorPlaying || _isNavalPower)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Fleet_in_being));
            }    
        }

        if (_areWeWinning == false)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Organized_defenses));
        }

        if (_areWeWinning == false)
        {
            if (_numberOfOurAA >= 5 && _currYear >= 1900 && _upkeepSettingON)
            {
                policiesList.Add(Policies.GetPolicy(Policies.Type.Superior_bombing_protection));
            }
        }

        if (!_isHistoricalFocusON)
        {
            policiesList.Add(Policies.GetPolicy(Policies.Type.Lessons_of_war));
            policiesList.Add(Policies.GetPolicy(Policies.Type.War_experience));
            policiesList.Add(Policies.GetPolicy(Policies.Type.Strategic_Flexibility));
        }

        // Eliminate repeating values in the list.
        List<Policy> policiesWithoutDoubles = new List<Policy>();

        // Some policies are added by more than one branch. For example, a losing Soviet Union
        // without historical focus adds No_step_back twice, and Partisans can add
        // Balanced_Approach twice. Collapsing repeats keeps each candidate's chance of being drawn
        // equal.
        foreach (Policy p in policiesList)
        {
            if (policiesWithoutDoubles.Contains(p) == false)
            {
                policiesWithoutDoubles.Add(p);
            }
        }

        // Once the array of policy candidates is created, the random number is picked and the element corresponding to the Nth position within the array is chosen.
        _randNumber = Random.Range(0, policiesWithoutDoubles.Count); 
        // Safety catcher added through an If: if the array is empty, there is nothing to pick.
        if (policiesWithoutDoubles.Count == 0)
        {
            // Random.Range with an int upper bound excludes it, so on a non-empty list the index
            // always lands inside the list.
            return;
        }
        // An unaffordable draw ends the attempt for this call; no other candidate is tried and no
        // points are spent. The cost is checked before the free Winter_soldiers adjustment, so
        // Nordic nations still need the normal cost available for that draw to go through.
        if (policiesWithoutDoubles[_randNumber].HighCommandPointsCost > Turns.currPlayer.HighCommandPoints)
        {
            return;
        }

        Policy policyPicked = policiesWithoutDoubles.ElementAt(_randNumber);

        // The Nordic nations get the winter soldiers policy for free.
        if (policyPicked.Type == Policies.Type.Winter_soldiers)
        {
            if (_currPlayerCountry == "Finland" || _currPlayerCountry == "Norway" || _currPlayerCountry == "Sweden")
            {
                // This must happen before RemoveHQpoints below, which reads the same cost field,
                // so the deduction comes out as zero.
                policyPicked.HighCommandPointsCost = 0;
            }
        }

        // Lastly, the policy is finally applied and the HC Points are deducted accordingly.
        Turns.currPlayer.AddPolicy(policyPicked, true);
        Turns.currPlayer.RemoveHQpoints(policyPicked.HighCommandPointsCost, false);
    }

    private void ResearchTechnologies()
    {
        /// The second most important decisional aspect of the IA, is the one in which the AI chooses what to research,
        /// and which unit to unlock first.
        /// Once a list of potential candidates is created, based on the units that the player has not researched yet, the method
        /// creates a "currentResearchList" that will include the N first elements, based on the availableResearchPointsPerTurn (which would be, for example: 2).
        /// These elements are also listed dipendingly on their production date (the older ones first), and then fed into the list of units that the player is 
        /// researching.
        
        if (!PlayerSettings.GetInstance().TechTree)
        {
            return;
        }
        if (Turns.currPlayer.NumberOfAvailableResearchPoints <= 0)
        {
            return;
        }
        List<Unit> potentialResearchList = new List<Unit>();

        // Candidates are walked oldest first (year, then month), so research fills from the
        // earliest units.
        foreach (Unit u in StaticClass.GetAllUnits().OrderBy(x => x.ProductionYear).ThenBy(x => x.ProductionMonth))
        {
            if (u.IsCommander == true)
            {
                continue;
            }

            if (u.Country != _currPlayerCountry)
            {
                continue;
            }
            // Filter prototypes in case the proper game setting is active.
            if (u.IsPrototype == true && (_isHistoricalFocusON == true || PlayerSettings.GetInstance().PrototypesDisabled))
            {
               continue;
            }
            // If the element is already part of the unlocked units by the player, skip it.
            if (Turns.currPlayer.ListOfUnitsResearched.Contains(u.Name))
            {
                continue;
            }

            // Skipping names already in progress keeps each unit name unique among the research
            // keys before one is added below.
            bool unitNameSame = false;
            foreach (string s in Turns.currPlayer.CurrentUnitsResearch.Keys)
            {
                if (s == u.Name)
                {
                    unitNameSame = true;
                }
            }
            if (unitNameSame == true)
            {
                continue;
            }
            // At the end of this filtering process, the remaining units are added to a list of potential candidates.
            potentialResearchList.Add(u);
        }
        if (potentialResearchList.Count == 0)
        {
            return;
        }
        int r = 0;
        // Each unit queued costs exactly one research point. The loop ends when points run out,
        // the candidates are used up, or the 500-step bound is reached.
        while (Turns.currPlayer.NumberOfAvailableResearchPoints > 0)
        {
            if (potentialResearchList.Count == 0)
            {
                break;
            }
            if (r <= (potentialResearchList.Count - 1))
            {
                // Once the list of potential candidates is created, the methods picks and places, for each turn, N elements from the beginning of the list.
                // Once each element has been picked and prioritized for research, it's removed from the list.
                Turns.currPlayer.CurrentUnitsResearch.Add(potentialResearchList.ElementAt(r).Name, 0f);
                potentialResearchList.RemoveAt(r);


                Turns.currPlayer.NumberOfAvailableResearchPoints -= 1;
            }
            else
            {
                r++;
            }

            // Safety catcher, otherwise there might be the risk of going outside the caps of the array of potential research units.
            if (r > 500)
            {
                break;
            }
        }


    }

    private void CountEnemyUnits()
    {
        /// This method counts all the visible enemy units that the IA can see on the map. These data are later used as references to take various decisions, such as what policies to pick.
        /// If, for example, in a determinate match the IA sees precisely a cruiser, three submarines, two torpedo planes, two fighters and a light/heavy tank, the method will, by accordingly incrementing
        /// the related counters, read those values and then try and adapt its choice to them.
        
        _numberOfEnemyAT = 0;
        _numberOfEnemyTanks = 0;
        _numberOfEnemyShips = 0;
        _numberOfEnemySubmarines = 0;
        _numberOfEnemyPlanes = 0;
        _numberOfEnemyFighters = 0;
        _numberOfEnemyHeavyBombers = 0;
        _numberOfEnemyTorpedoBombers = 0;
        _numberOfAlliedFighters = 0;

        // The resets above must stay before this return. A player at war with no one then reports
        // zero counts rather than the previous turn's values.
        if (Turns.currPlayer.PlayersAtWar.Count == 0)
        {
            return;
        }


        for (short i = 0; i < _mapSizeX; i++)
        {
            for (short j = 0; j < _mapSizeY; j++)
            {
                // Only tiles that are visible by the player can be taken into consideration.
                if (_tiles[i, j].isVisible)
                {
                    // First the air units are evaluated.
                    if (_tiles[i, j].tileGO.airUnitGO != null && _tiles[i, j].tileGO.airUnitGO.unit.OwnerPlayer != null)
                    {
                        // Air-slot units that cannot move, paratroopers, recon and supply ships
                        // are left out of the enemy plane count.
                        if (!(_tiles[i, j].tileGO.airUnitGO.unit.MaxMP <= 0))
                        {
                            if (!_tiles[i, j].tileGO.airUnitGO.unit.IsParatrooper)
                            {
                                if (!_tiles[i, j].tileGO.airUnitGO.unit.IsRecon)
                                {
                                    if (!_tiles[i, j].tileGO.airUnitGO.unit.IsSupplyShip)
                                    {
                                        if (_tiles[i, j].tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                        {
                                            _numberOfEnemyPlanes += 1;
                                            // A fighter counts only as a fighter. A non-fighter
                                            // can count both as a heavy bomber and as a torpedo
                                            // bomber if it carries torpedoes.
                                            if (_tiles[i, j].tileGO.airUnitGO.unit.FilterType == "FilterFighter")
                                            {
                                                _numberOfEnemyFighters += 1;
                                            }
                                            else
                                            {
                                                if (_tiles[i, j].tileGO.airUnitGO.unit.FilterType == "FilterBomber")
                                                {
                                                    _numberOfEnemyHeavyBombers += 1;
                                                }
                                                if (_tiles[i, j].tileGO.airUnitGO.unit.HasTorpedo)
                                                {
                                                    _numberOfEnemyTorpedoBombers += 1;
                                                }
                                            }
                                        }
                                        else if (_tiles[i, j].tileGO.airUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer && _tiles[i, j].tileGO.airUnitGO.unit.FilterType == "FilterFighter")
                                        {
                                            _numberOfAlliedFighters += 1;
                                        }
                                    }
                                       
                                }
                            }
                        }
                    }

                    if (_tiles[i, j].tileGO.groundUnitGO != null && _tiles[i, j].tileGO.groundUnitGO.unit.OwnerPlayer != null)
                    {
                        if (_tiles[i, j].tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer == true)
                        {
                            if (_tiles[i, j].tileGO.groundUnitGO.unit.FilterType == "FilterBoat")
                            {
                                _numberOfEnemyShips += 1;
                                if (_tiles[i, j].tileGO.groundUnitGO.unit.IsSubmarine)
                                {
                                    _numberOfEnemySubmarines += 1;
                                }
                            }
                            else
                            {
                                // Enemy tanks count only when they can move.
                                if (_tiles[i, j].tileGO.groundUnitGO.unit.Type == "Tank" && _tiles[i, j].tileGO.groundUnitGO.unit.MaxMP > 0)
                                {
                                    _numberOfEnemyTanks += 1;
                                }
                                if (_tiles[i, j].tileGO.groundUnitGO.unit.FilterType == "FilterAntitank")
                                {
                                    _numberOfEnemyAT += 1;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void CountOurUnits()
    {
        /// Just like the previous method, this one counts the player's units as well. In addition to this, it also counts support units, such as radars, launch sites, armoured trains and
        /// light/medium/strategic bombers. More data can be added or removed at any time depending on what the future progress of the game will demand.

        _ownsEngineers = false;
        _numberOfOurShips = 0;
        _numberOfOurLandingCrafts = 0;
        _numberOfOurDestroyers = 0;
        _numberOfOurFighters = 0;
        _numberOfOurBombers = 0;
        _numberOfOurAntitanks = 0;
        _numberOfOurATinfantry = 0;
        _numberOfOurRadars = 0;
        _numberOfOurLaunchSites = 0;
        _numberOfOurCommanders = 0;
        _numberOfOurArmouredTrains = 0;
        _numberOfOurPlanes = 0;
        _numberOfOurCarriers = 0;
        _numberOfOurAA = 0;
        _numberOfOurSubmarines = 0;
        _numberOfOurArtillery = 0;
        _numberOfOurInfantry = 0;
        _numberOfOurEngineers = 0;
        _numberOfOurTanks = 0;
        _ourPlanesToGroundUnitsRatio = 0;

        for (int i = 0; i < Turns.currPlayer.ListOfUnits.Count; i++)
        {
            Unit u = Turns.currPlayer.ListOfUnits[i];
            // Dead units and units at zero HP contribute to no counter.
            if (u.IsDead)
            {
                continue;
            }
            if (u.CurrHP == 0)
            {
                continue;
            }

            // Commanders are counted before the type checks; the infantry branch below excludes
            // them again.
            if (u.IsCommander == true)
            {
                _numberOfOurCommanders += 1;
            }
            if (u.IsRADAR == true)
            {
                _numberOfOurRadars += 1;
            }
            if (u.IsLaunchSite == true)
            {
                _numberOfOurLaunchSites += 1;
            }
            if (u.IsEngineers == true)
            {
                _ownsEngineers = true;
                _numberOfOurEngineers += 1;
            }
            if (u.FilterType == "FilterBoat")
            {
                _numberOfOurShips += 1;
                if (u.IsDestroyer == true)
                {
                    _numberOfOurDestroyers += 1;
                }
                if (u.IsSubmarine == true)
                {
                    _numberOfOurSubmarines += 1;
                }
                if (u.IsCarrier == true)
                {
                    _numberOfOurCarriers += 1;
                    // Carriers are tallied on their own and taken back out of the ship count. The
                    // ship thresholds used for naval policies therefore exclude carriers.
                    _numberOfOurShips -= 1;
                }
            }
            else
            {
                if (u.FilterType == "FilterInfantry")
                {
                    // Taking into consideration only strategic reserves, and excluding units that are in cities and thus in a static defense position.
                    if (u.IsCommander == false)
                    {
                        // Garrisons are never counted as infantry or AT infantry.
                        if (u.GetNameToLower().Contains("garrison") == false)
                        {
                            // && binds tighter than ||, so a unit counts if it is in reserve, or
                            // if it is on the map and not on a victory point. Unity's bool
                            // conversion is false for a null or destroyed unitGO, which guards the
                            // tileGO access.
                            if (u.IsReserve == true || (bool)u.unitGO != false && u.unitGO.tileGO.tile.IsVictoryPoint == false)
                            {
                                _numberOfOurInfantry += 1;
                            }
                            // AT infantry is counted whether or not the unit is in reserve or on a
                            // victory point.
                            if (u.Name.Contains("AT infantry"))
                            {
                                _numberOfOurATinfantry += 1;
                            }
                        }
                    }
                }
                else if (u.FilterType == "FilterFighter" && u.IsRecon == false)
                {
                    _numberOfOurFighters += 1;
                }
                else if (u.FilterType == "FilterCAS" && u.IsRecon == false)
                {
                    // CAS and bombers feed the same counter used by Blitzkrieg.
                    _numberOfOurBombers += 1;
                }
                else if (u.FilterType == "FilterBomber" && u.IsRecon == false)
                {
                    _numberOfOurBombers += 1;
                }
                else if (u.FilterType == "FilterArtillery")
                {
                    _numberOfOurArtillery += 1;
                }
                else if (u.FilterType == "FilterAA")
                {
                    _numberOfOurAA += 1;
                }
                else if (u.FilterType == "FilterAntitank")
                {
                    _numberOfOurAntitanks += 1;
                }

                // Here we're just considering the units that still have MPs, to make sure that only fully alive full-strength units are taken into account.
                if (u.MaxMP > 0)
                {
                    if (u.FilterType == "FilterTank")
                    {
                        _numberOfOurTanks += 1;
                    }

                    if (u.Type == "Plane" && u.IsDropable == false)
                    {
                        _numberOfOurPlanes += 1;
                    }
                }
                // Units carried on boats are the landing-craft count that gates Landing_expert.
                if (u.IsOnBoat == true)
                {
                    _numberOfOurLandingCrafts += 1;
                }
                if (u.IsArmouredTrain == true)
                {
                    _numberOfOurArmouredTrains += 1;
                }
            }
        }

        // Here we calculate the inverse ratio between the number of planes and the ground units. The closer the values are to zero, the less likely it is that the IA
        // will pick a policy, like, for example, Blitzkrieg.
        float groundUnits = _numberOfOurInfantry + _numberOfOurTanks + _numberOfOurArtillery + _numberOfOurShips + _numberOfOurAA + _numberOfOurAntitanks;
        if (groundUnits <= 0)
        {
            groundUnits = _numberOfOurPlanes;
        }
        // The division is in float because groundUnits is a float. For example, 4 planes against
        // 16 ground units gives 0.25. With no ground units, the plane count is used as the
        // divisor, so 3 planes give 1.
        _ourPlanesToGroundUnitsRatio = (_numberOfOurPlanes / groundUnits);
    }
}
