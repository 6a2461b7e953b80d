/*
 * Chooses where one AI unit should head this turn. GiveNewGoal returns a target TileGO, or null
 * when the unit should stay where it is or no goal was found. It resets the per-tile reachability
 * marks when a new unit asks and calls ShowPotentialPaths. Planes and boats may then be sent to an
 * airport, carrier or harbour-side tile to rearm or repair. Every unit that is not sent there gets
 * enemy victory points ranked by distance in _enemyVPsByDistance, and then walks a priority
 * cascade for its kind (boat-filter, fighter, other plane or land unit): killable units, damage
 * estimates, escorts, buildings and victory points. The first tile that passes is returned, and
 * some returns also set _goingForRepair, _VPGOfromNeighbourGoal or _ignoreOrder on the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class AI : MonoBehaviour
{
    /// <summary>
    /// Every branch works from p_unitGO's tile, its unit and its listOfpotentialTiles.
    /// Unit.FinalDamage is read as the output of GetPotentialDamage throughout, so each read has to
    /// follow the call for the same attacker and target. Reordering those pairs would attach one
    /// target's damage to another. The candidate dictionaries are fields shared across calls, and
    /// most are cleared at the start of the branch that fills them.
    /// </summary>
    private TileGO GiveNewGoal(UnitGO p_unitGO)
    {
        // The unreachable marks on tiles carry over between calls for the same unit ID. They are
        // wiped across the whole _mapSizeX by _mapSizeY grid only when a different unit asks. Many
        // filters below skip tiles still marked unreachable, so this reset decides what later
        // searches may consider. _editedReachableData is reset together with the marks, and
        // _lastUnitIDusingUnreachable is read but not assigned in this method.
        if (_lastUnitIDusingUnreachable != p_unitGO.unit.ID)
        {
            for (short i = 0; i < _mapSizeX; i++)
            {
                for (short j = 0; j < _mapSizeY; j++)
                {
                    _tiles[i, j].unreachable = false;
                }
            }

            _editedReachableData = false;
        }

        // Called before any branch reads p_unitGO.listOfpotentialTiles, which most of the cascades
        // below use as the set of tiles the unit may move to.
        p_unitGO.ShowPotentialPaths();

        // Refuel and repair check for planes. Paratroopers, missiles and planes that have already
        // attacked this turn skip it and go straight to the goal search further down.
        if (p_unitGO.unit.Type == "Plane")
        {
            if (!p_unitGO.unit.IsParatrooper && !p_unitGO.unit.IsMissile && !p_unitGO.unit.HasAttacked)
            {
                // Maps each candidate rearm tile to its straight-line world distance from the
                // plane. It is a field kept between calls, so it is cleared first to drop the
                // previous plane's entries.
                _allAirportAndTheirDistance.Clear();

                Vector3 l_unitPos = p_unitGO.tileGO.transform.position;

                foreach (var item in MapGO.listOfAllVps)
                {
                    // A victory point counts as a rearm base only if it is reachable, is an
                    // airport or a reinforcement tile, is not in a low-production period
                    // (NumberOfTurnsAtLowProd at or below zero), and belongs to an ally of the
                    // current player.
                    if (!item.tile.unreachable)
                    {
                        if (item.tile.enumType == TileTypes.AIRPORT || item.tile.IsReinforcementTile)
                        {
                            if (item.tile.NumberOfTurnsAtLowProd <= 0 && item.tile.ownerPlayer.isAlliedWithCurrentPlayer)
                            {
                                // A free base is itself the candidate. When another plane already
                                // sits on it, its neighbours with no air unit, and whose terrain
                                // owner is absent or has relations with the current player, are
                                // offered instead.
                                if (item.airUnitGO == null)
                                {
                                    if (!_allAirportAndTheirDistance.ContainsKey(item))
                                    {
                                        // Vector2.Distance takes the two transform positions as 2D
                                        // points, so the depth component plays no part in the
                                        // ranking.
                                        _allAirportAndTheirDistance.Add(item, Vector2.Distance(l_unitPos, item.transform.position));
                                    }
                                }
                                else
                                {
                                    //occupied airport or reinforcement tile.  Planes can try re-arming next to it.
                                    foreach (var item2 in item.tile.neighbours)
                                    {
                                        if (item2.tileGO.airUnitGO == null)
                                        {
                                            if (item2.terrainOwner == null || !item2.terrainOwner.noRelationWithCurrentPlayer)
                                            {
                                                // Two occupied bases can share neighbours, and
                                                // Dictionary.Add throws on a repeated key. Each tile
                                                // is therefore added once, with the first distance
                                                // found.
                                                if (!_allAirportAndTheirDistance.ContainsKey(item2.tileGO))
                                                {
                                                    _allAirportAndTheirDistance.Add(item2.tileGO, Vector2.Distance(l_unitPos, item2.tileGO.transform.position));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Carriers of the current player also serve as bases for planes that can be
                // refuelled on them. A carrier counts if it is not dead and still has a unitGO on
                // the map.
                if (p_unitGO.unit.CanBeRefueledOnCarrier)
                {
                    foreach (var item in Turns.currPlayer.ListOfUnits)
                    {
                        if (item.IsCarrier)
                        {
                            if (!item.IsDead && item.unitGO)
                            {
                                if (!_allAirportAndTheirDistance.ContainsKey(item.unitGO.tileGO))
                                {
                                    // A carrier is entered under the TileGO it stands on, so it
                                    // competes with the airports purely on distance.
                                    _allAirportAndTheirDistance.Add(item.unitGO.tileGO, Vector2.Distance(l_unitPos, item.unitGO.tileGO.transform.position));
                                }
                            }
                        }
                    }
                }

                if (_allAirportAndTheirDistance.Count > 0)
                {
                    // Rebuilt in ascending distance order. ElementAt(0) below is read as the
                    // nearest base, which depends on the new dictionary enumerating in the order
                    // it was filled.
                    _allAirportAndTheirDistance = _allAirportAndTheirDistance.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                    // GetHPPercent(false) is compared against 0.75 and 0.5 below, so it is treated
                    // here as a ratio between 0 and 1.
                    float l_hpPercentage = p_unitGO.unit.GetHPPercent(false);
                    bool l_goForRepair = false;

                    // In rain the plane turns back much earlier: any missing ammo, autonomy under
                    // half of MaxAutonomy, or health at or below 75% is enough. Example:
                    // MaxAutonomy 20 and CurrAutonomy 9 gives 9 < 10, so it heads for repair.
                    if (Turns.isRaining)
                    {
                        if (p_unitGO.unit.CurrAmmo < p_unitGO.unit.MaxAmmo || p_unitGO.unit.CurrAutonomy < p_unitGO.unit.MaxAutonomy / 2 || l_hpPercentage <= 0.75f)
                        {
                            l_goForRepair = true;
                        }
                    }
                    else
                    {
                        // In clear weather it turns back at half health, when it has no ammo left
                        // (only planes with MaxAmmo above zero), or when the trip would strain
                        // fuel. The fuel test compares the nearest base's distance plus CurrMP ×
                        // 5.2 with CurrAutonomy × 6. Example: distance 20, CurrMP 5 and
                        // CurrAutonomy 7 give 20 + 26 = 46 against 42, so it goes to rearm.
                        if (l_hpPercentage <= 0.5f || _allAirportAndTheirDistance.ElementAt(0).Value + p_unitGO.unit.CurrMP * 5.2f > p_unitGO.unit.CurrAutonomy * 6 || (p_unitGO.unit.CurrAmmo == 0 && p_unitGO.unit.MaxAmmo > 0))
                        {
                            l_goForRepair = true;
                        }
                    }

                    if (l_goForRepair)
                    {
                        // Marks the goal as a repair trip for the caller and returns the nearest
                        // base, which ends the whole search for this plane.
                        _goingForRepair = true;

                        return _allAirportAndTheirDistance.ElementAt(0).Key;
                    }
                }
            }
        }
        else if (p_unitGO.unit.Type == "Boat")
        {
            // Boats look for a port only when some allied harbour victory point exists. The search
            // below is a queue-based shortest-path pass from the boat's tile, costing each entered
            // tile by its MPCost.
            if (MapGO.listOfAllVps.Any(x => x.tile.enumType == TileTypes.HARBOUR && x.tile.ownerPlayer.isAlliedWithCurrentPlayer))
            {
                Queue<Tile> l_queue = new Queue<Tile>();
                int l_queueAmount = 0;

                // Must run over the whole grid before the search, because the loop reads and
                // overwrites every tile's cost, parent and OnQueue.
                for (short i = 0; i < _mapSizeX; i++)
                {
                    for (short j = 0; j < _mapSizeY; j++)
                    {
                        _tiles[i, j].SetupForAStar();
                    }
                }

                // Seeds the search at the boat's own tile with cost 0. l_queueAmount mirrors the
                // queue's size and is kept in step with every Enqueue and Dequeue.
                Tile l_tile = p_unitGO.tileGO.tile;
                l_tile.cost = 0;
                l_queue.Enqueue(l_tile);
                l_queueAmount++;

                Tile l_tileToEscape = null;
                var l_unit = p_unitGO.unit;
                // l_isACarrier holds IsConvoy. It decides both the own-harbour exclusion and the
                // unconditional return further down.
                bool l_isACarrier = l_unit.IsConvoy;
                bool l_isPatrolBoat = l_unit.IsPatrolBoat;

                // Label-correcting search: a tile whose cost improves after it was dequeued goes
                // back on the queue. The loop therefore ends only when no cost can be lowered
                // further, and OnQueue prevents duplicate queue entries.
                while (l_queueAmount > 0)
                {
                    Tile l_currTile = l_queue.Dequeue();
                    l_queueAmount--;
                    // Cleared on dequeue so that a later, cheaper path can put this tile on the
                    // queue again.
                    l_currTile.OnQueue = false;

                    for (byte i = 0; i < l_currTile.amountOfNeighbours; i++)
                    {
                        int L_MPCostFinal = 0;
                        // l_bool says whether this neighbour can be entered. Sea tiles start open,
                        // and the checks below close land tiles and tiles held by visible
                        // non-allied ground units.
                        bool l_bool = true;

                        // _neighbour is a class field used as scratch for the tile under test. Its
                        // value only matters inside this iteration.
                        _neighbour = l_currTile.neighbours[i];

                        // Only the entered tile's MPCost counts, so the start tile's own cost is
                        // never added to a path.
                        L_MPCostFinal += _neighbour.MPCost;

                        // Patrol boats may enter harbour, city, river or bridge tiles, while other
                        // boats may enter only harbours. In both cases the tile needs an owner
                        // allied with the current player, and any other land tile is closed.
                        if (_neighbour.enumType != TileTypes.SEA)
                        {
                            if (l_isPatrolBoat)
                            {
                                if (_neighbour.enumType == TileTypes.HARBOUR || _neighbour.enumType == TileTypes.CITY || _neighbour.enumType == TileTypes.RIVER || _neighbour.Bridge)
                                {
                                    if (!_neighbour.hasOwnerPlayer)
                                    {
                                        l_bool = false;
                                    }
                                    else
                                    {
                                        if (!_neighbour.terrainOwner.isAlliedWithCurrentPlayer)
                                        {
                                            l_bool = false;
                                        }
                                    }
                                }
                                else
                                {
                                    l_bool = false;
                                }
                            }
                            else
                            {
                                if (_neighbour.enumType == TileTypes.HARBOUR)
                                {
                                    if (!_neighbour.hasOwnerPlayer)
                                    {
                                        l_bool = false;
                                    }
                                    else
                                    {
                                        if (!_neighbour.terrainOwner.isAlliedWithCurrentPlayer)
                                        {
                                            l_bool = false;
                                        }
                                    }
                                }
                                else
                                {
                                    l_bool = false;
                                }
                            }
                        }

                        // Only visible occupants block. A tile hiding an enemy ground unit stays
                        // open to the search.
                        if (_neighbour.isVisible && _neighbour.GroundUnit != null)
                        {
                            if (!_neighbour.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                            {
                                l_bool = false;
                            }
                        }

                        // Cost accumulated along the path. Example: three sea steps costing 1 MP
                        // each from the start give cost 3 on the third tile. The neighbour is
                        // updated only when this beats its stored cost and the tile is enterable.
                        int l_costToReach = l_currTile.cost + L_MPCostFinal;

                        if (l_costToReach < _neighbour.cost && l_bool)
                        {
                            // Records the new cost and the predecessor on the cheapest path found
                            // so far.
                            _neighbour.cost = l_costToReach;
                            _neighbour.parent = l_currTile;
                            if (!_neighbour.OnQueue)
                            {
                                l_queue.Enqueue(_neighbour);
                                _neighbour.OnQueue = true;
                                l_queueAmount++;

                                // When an allied harbour (or, for patrol boats, an allied city) is
                                // first queued, the tiles around it become candidate waiting spots
                                // next to the port. These are its sea neighbours, plus river
                                // neighbours for patrol boats.
                                if (_neighbour.enumType == TileTypes.HARBOUR || (_neighbour.enumType == TileTypes.CITY && l_isPatrolBoat))
                                {
                                    if (_neighbour.hasOwnerPlayer && _neighbour.ownerPlayer.isAlliedWithCurrentPlayer)
                                    {

                                        // Convoys skip harbours whose owner name matches the
                                        // convoy's own owner name.
                                        if (!(l_isACarrier && _neighbour.OwnerName == l_unit.OwnerName))
                                        {
                                            foreach (var item in _neighbour.neighbours)
                                            {
                                                if (item.enumType == TileTypes.SEA || (item.enumType == TileTypes.RIVER && l_isPatrolBoat))
                                                {
                                                    // A spot is usable if it is empty, held by a
                                                    // non-allied unit, or held by an allied unit at 90%
                                                    // health or more that is a commander or still has
                                                    // ammo.
                                                    if (item.GroundUnit == null || !item.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer || (item.GroundUnit.GetHPPercent(false) >= 0.9f && (item.GroundUnit.IsCommander || item.GroundUnit.CurrAmmo != 0)))
                                                    {
                                                        // Keeps the cheapest spot seen so far. Costs here
                                                        // are whatever the search has assigned by the time
                                                        // the harbour is queued, so a sea tile not yet
                                                        // reached still carries the cost it held before the
                                                        // search.
                                                        if (l_tileToEscape != null && item.cost < l_tileToEscape.cost)
                                                        {
                                                            l_tileToEscape = item;
                                                        }

                                                        // The first usable spot is taken as is; later ones
                                                        // replace it only when cheaper.
                                                        if (l_tileToEscape == null)
                                                        {
                                                            l_tileToEscape = item;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (l_tileToEscape != null)
                {
                    // Convoys head to the port spot as soon as one is found, whatever their state.
                    if (l_isACarrier)
                    {
                        _goingForRepair = true;

                        return l_tileToEscape.tileGO;
                    }
                    else if (l_unit.GetHPPercent(false) <= 0.5f || (l_unit.CurrAmmo == 0 && !l_unit.IsCommander) || l_tileToEscape.cost + 10 > l_unit.CurrAutonomy && l_unit.CurrAutonomy < l_unit.MaxAutonomy)
                    {
                        // Other boats go when at or below half health, out of ammo (commanders
                        // excepted), or short on autonomy. && binds before ||, so the last test is
                        // cost + 10 > CurrAutonomy together with CurrAutonomy below MaxAutonomy.
                        // Example: spot cost 8 and autonomy 15 of 20 give 18 > 15 with 15 < 20, so
                        // the boat leaves.
                        bool l_ignore = false;

                        // Even then a boat stays if an adjacent capturable victory point owned by
                        // an at-war player has no ground unit on it. That tile must also be sea,
                        // or the unit's FilterType must not be FilterBoat.
                        foreach (var item in p_unitGO.tileGO.tile.neighbours)
                        {
                            if (item.Capturable && item.IsVictoryPoint && item.ownerPlayer != null && item.ownerPlayer.isAtWarWithCurrentPlayer && item.GroundUnit == null)
                            {
                                if (item.enumType == TileTypes.SEA || p_unitGO.unit.FilterType != "FilterBoat")
                                {
                                    //so the damaged ship will stay and capture this tile.
                                    l_ignore = true;
                                    break;
                                }
                            }
                        }

                        if (!l_ignore)
                        {
                            // Same side effects as the plane case: flags a repair trip and ends
                            // the search with the port spot.
                            _goingForRepair = true;

                            return l_tileToEscape.tileGO;
                        }
                    }
                }
            }
        }

        // Every unit that reaches this point ranks enemy victory points. _enemyVPsGO is filtered
        // into _enemyVPsByDistance, keyed by TileGO, with the straight-line distance from the unit
        // as the value.
        _enemyVPsByDistance.Clear();

        bool l_isRecon = p_unitGO.unit.IsRecon;
        // l_isOnBoat tests FilterType FilterBoat, not the Type "Boat" checked by the repair block
        // above.
        bool l_isOnBoat = p_unitGO.unit.FilterType == "FilterBoat";
        bool l_isPlane = p_unitGO.unit.Type == "Plane";
        bool l_isDropable = p_unitGO.unit.IsDropable;

        Vector3 lUnitPos = p_unitGO.tileGO.transform.position;

        foreach (var item in _enemyVPsGO)
        {
            if (!item.tile.unreachable)
            {
                // Sea victory points are kept only for FilterBoat units and recon planes; land
                // ones are kept for every unit.
                if (l_isOnBoat || item.tile.enumType != TileTypes.SEA || (l_isPlane && l_isRecon != false))
                {
                    // Land-bound candidates are units that are not FilterBoat and not planes
                    // unless dropable. They drop any VP on a land mass missing from
                    // _ourLandMassesIndexes when landings are disabled, or when historical focus
                    // is on and the tile's original owner is the one named country.
                    if (!l_isOnBoat && (!l_isPlane || l_isDropable) && item.tile.landAreaIndex != null)
                    {
                        if (!_ourLandMassesIndexes.Contains(item.tile.landAreaIndex.Value))
                        {
                            if (!_canPerformLandings || (_isHistoricalFocusON && item.tile.OriginalCountryOwner == "Great Britain"))
                            {
                                continue;
                            }
                        }
                    }

                    // Straight-line world distance between the two tiles, not path cost. A near VP
                    // behind water can therefore rank ahead of a far one on open ground.
                    float l_distance = Vector2.Distance(item.transform.position, lUnitPos);
                    _enemyVPsByDistance.Add(item, l_distance);
                }
            }
        }

        // Nearest first. Among equal distances, primary objectives (true) come before the rest
        // because of the descending secondary key.
        _enemyVPsByDistance = _enemyVPsByDistance.OrderBy(x => x.Value).ThenByDescending(x => x.Key.tile.PrimaryObjective).ToDictionary(x => x.Key, x => x.Value);

        // Goal cascade for FilterBoat units; the first rule that yields a tile wins. The order is
        // an empty enemy VP in move range, then killable units, submarines (destroyers only),
        // carriers, landing craft (submarines only), other damage, sonar contacts, escorts and
        // finally sea victory points.
        if (p_unitGO.unit.FilterType == "FilterBoat")
        {
            // Shared target collections are reset so that targets rated for the previous unit
            // cannot be chosen.
            _dicOfUnitsWeCanKill.Clear();
            _dicGroundDamage.Clear();
            _carrierDamage.Clear();
            _landingCraftsDamage.Clear();
            _friendliesToEscort.Clear();
            _listOfSonarSignals.Clear();

            _submarineDamage.Clear();

            // Counts carriers and units whose lowercase name contains "battle". Such units do not
            // escort other capital ships.
            bool l_isCarrier = p_unitGO.unit.IsCarrier || p_unitGO.unit.GetNameToLower().Contains("battle");
            // The richest reachable tiles are checked first, and an empty enemy VP among them is
            // taken at once, before any combat scan.
            foreach (var item in p_unitGO.listOfpotentialTiles.OrderByDescending(x => x.tile.MoneyProductionPerTurn))
            {
                if (!item.tile.unreachable)
                {
                    // ContainsKey on _enemyVPsByDistance limits this to VPs that passed the
                    // landing and sea filters above.
                    if (item.tile.IsVictoryPoint && _enemyVPsByDistance.ContainsKey(item) && item.tile.GroundUnit == null)
                    {
                        return item;
                    }

                    // Every tile within Range of every reachable tile is inspected, so the same
                    // target can be seen many times. The ContainsKey guards keep the first
                    // estimate for each target and stop Dictionary.Add from throwing on
                    // duplicates.
                    foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.tile, p_unitGO.unit.Range))
                    {
                        if (!item2.unreachable)
                        {
                            // Sonar contacts come from MapGO.sonarDetections even when the tile is
                            // not visible. The ground unit recorded on the tile must belong to a
                            // player at war.
                            if (MapGO.sonarDetections.Contains(item2.tileGO))
                            {
                                if (item2.GroundUnit != null)
                                {
                                    var l_player = item2.GroundUnit.OwnerPlayer;
                                    if (l_player.isAtWarWithCurrentPlayer)
                                    {
                                        if (!_listOfSonarSignals.Contains(item2.tileGO))
                                        {
                                            _listOfSonarSignals.Add(item2.tileGO);
                                        }
                                    }
                                }
                            }

                            if (item2.isVisible)
                            {
                                var l_hasGroundunitGO = item2.tileGO.groundUnitGO != null;
                                // The unit's own tile is left out, so it never rates itself.
                                var l_boolIsTileGO = item2.tileGO == p_unitGO.tileGO;

                                if (l_hasGroundunitGO && !l_boolIsTileGO)
                                {
                                    // Targets are split by kind: enemy submarines, capital ships
                                    // (carrier, convoy or names containing "battle"), and
                                    // everything else. Each estimate is the FinalDamage left by
                                    // the GetPotentialDamage call just before it.
                                    if (item2.tileGO.groundUnitGO.unit.IsSubmarine)
                                    {
                                        var l_player = item2.tileGO.groundUnitGO.unit.OwnerPlayer;
                                        if (l_player.isAtWarWithCurrentPlayer)
                                        {
                                            if (!_submarineDamage.ContainsKey(item2.tileGO))
                                            {
                                                p_unitGO.unit.GetPotentialDamage(p_unitGO, item2.tileGO.groundUnitGO, false, false);
                                                _submarineDamage.Add(item2.tileGO, p_unitGO.unit.FinalDamage);
                                            }
                                        }
                                    }
                                    else if (item2.tileGO.groundUnitGO.unit.IsCarrier || item2.tileGO.groundUnitGO.unit.IsConvoy || item2.tileGO.groundUnitGO.unit.GetNameToLower().Contains("battle"))
                                    {
                                        // Allied capital ships become escort candidates. Hostile
                                        // ones are rated here only when they are carriers, so
                                        // hostile convoys and "battle" ships get no entry in this
                                        // chain.
                                        var l_player = item2.tileGO.groundUnitGO.unit.OwnerPlayer;
                                        if (l_player.isAlliedWithCurrentPlayer)
                                        {
                                            if (!l_isCarrier)
                                            {
                                                if (!_friendliesToEscort.Contains(item2.tileGO))
                                                {
                                                    _friendliesToEscort.Add(item2.tileGO);
                                                }
                                            }
                                        }
                                        else if (item2.tileGO.groundUnitGO.unit.IsCarrier && l_player.isAtWarWithCurrentPlayer)
                                        {
                                            if (!_carrierDamage.ContainsKey(item2.tileGO))
                                            {
                                                p_unitGO.unit.GetPotentialDamage(p_unitGO, item2.tileGO.groundUnitGO, false, false);
                                                _carrierDamage.Add(item2.tileGO, p_unitGO.unit.FinalDamage);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var l_player = item2.tileGO.groundUnitGO.unit.OwnerPlayer;
                                        if (l_player.isAtWarWithCurrentPlayer)
                                        {
                                            //Check if we have enough damage to finish the unit
                                            p_unitGO.unit.GetPotentialDamage(p_unitGO, item2.tileGO.groundUnitGO, false, false);

                                            // Enemy units aboard boats (IsOnBoat) are rated in
                                            // _landingCraftsDamage; all others in
                                            // _dicGroundDamage.
                                            if (item2.tileGO.groundUnitGO.unit.IsOnBoat)
                                            {
                                                if (!_landingCraftsDamage.ContainsKey(item2.tileGO))
                                                {
                                                    _landingCraftsDamage.Add(item2.tileGO, p_unitGO.unit.FinalDamage);
                                                }
                                            }
                                            else
                                            {
                                                if (!_dicGroundDamage.ContainsKey(item2.tileGO))
                                                {
                                                    _dicGroundDamage.Add(item2.tileGO, p_unitGO.unit.FinalDamage);
                                                }
                                            }
                                        }
                                    }

                                    // Recomputed for every at-war occupant, whatever its kind, so
                                    // the kill test below works from this target's own
                                    // FinalDamage.
                                    if (item2.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                    {
                                        p_unitGO.unit.GetPotentialDamage(p_unitGO, item2.tileGO.groundUnitGO, false, false);
                                    }

                                    // A target counts as killable when CurrHP minus the estimate
                                    // is at or below zero; for example CurrHP 6 against
                                    // FinalDamage 7 gives -1. Its Cost is stored as the value.
                                    if (item2.tileGO.groundUnitGO.unit.CurrHP - p_unitGO.unit.FinalDamage <= 0)
                                    {
                                        var l_player = item2.tileGO.groundUnitGO.unit.OwnerPlayer;
                                        if (l_player.isAtWarWithCurrentPlayer)
                                        {
                                            if (!_dicOfUnitsWeCanKill.ContainsKey(item2.tileGO.groundUnitGO))
                                            {
                                                _dicOfUnitsWeCanKill.Add(item2.tileGO.groundUnitGO, item2.tileGO.groundUnitGO.unit.Cost);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // Most expensive killable target first. The unit goes to the first tile within Range
            // of that target that is in its move list.
            _dicOfUnitsWeCanKill = _dicOfUnitsWeCanKill.OrderByDescending(x => x.Key.unit.Cost).ToDictionary(x => x.Key, x => x.Value);
            foreach (var item in _dicOfUnitsWeCanKill)
            {
                foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.Key.tileGO.tile, p_unitGO.unit.Range))
                {
                    //If we can attack that NeighBour
                    if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO))
                    {
                        return item2.tileGO;
                    }
                }
            }
            // Destroyers hunt submarines next. The dictionary is sorted by damage descending, so
            // the first zero entry means every remaining entry is zero, hence the break.
            if (p_unitGO.unit.IsDestroyer)
            {
                _submarineDamage = _submarineDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                foreach (var item in _submarineDamage)
                {
                    if (item.Value == 0)
                    {
                        break;
                    }

                    foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.Key.tile, p_unitGO.unit.Range))
                    {
                        //If we can attack that NeighBour
                        if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO))
                        {
                            return item2.tileGO;
                        }
                    }
                }
            }

            // Every unit except carriers then goes after enemy carriers, by expected damage.
            if (!p_unitGO.unit.IsCarrier)
            {
                _carrierDamage = _carrierDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                foreach (var item in _carrierDamage)
                {
                    if (item.Value == 0)
                    {
                        break;
                    }

                    foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.Key.tile, p_unitGO.unit.Range))
                    {
                        //If we can attack that NeighBour
                        if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO))
                        {
                            return item2.tileGO;
                        }
                    }
                }
            }

            // Submarines next target enemy units aboard boats. They then reorder the victory point
            // list so sea tiles come first, nearest first within each group, which the final VP
            // step uses.
            if (p_unitGO.unit.IsSubmarine)
            {
                _landingCraftsDamage = _landingCraftsDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                foreach (var item in _landingCraftsDamage)
                {
                    if (item.Value == 0)
                    {
                        break;
                    }

                    foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.Key.tile, p_unitGO.unit.Range))
                    {
                        //If we can attack that NeighBour
                        if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO))
                        {
                            return item2.tileGO;
                        }
                    }
                }

                //Handle submarine movement
                _enemyVPsByDistance = _enemyVPsByDistance
                    .OrderByDescending(x => x.Key.tile.enumType == TileTypes.SEA)  // Sea tiles first
                    .ThenBy(x => x.Value)  // Then sort by closest distance
                    .ToDictionary(x => x.Key, x => x.Value);
            }

            if (!p_unitGO.unit.IsCarrier)
            {
                bool l_oursIsDestroyer = p_unitGO.unit.IsDestroyer;
                bool l_oursIsSubmarine = p_unitGO.unit.IsSubmarine;

                //Ok, we can't handle those proper, but we should still hit them if we're able to.
                _dicGroundDamage = _dicGroundDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                // Remaining targets by expected damage, highest first. Submarines pass over
                // destroyers that are above half health.
                foreach (var item in _dicGroundDamage)
                {
                    //Submarines ignore healthy destroyers.
                    if (item.Value == 0)
                    {
                        break;
                    }

                    if (l_oursIsSubmarine)
                    {
                        if (item.Key.groundUnitGO != null && item.Key.groundUnitGO.unit.IsDestroyer && item.Key.groundUnitGO.unit.GetHPPercent(false) > 0.5f)
                        {
                            continue;
                        }
                    }

                    // Example: 2 expected damage on a land target with CurrHP 30 gives 2/30 ≈
                    // 0.067, below 0.1, so it is skipped. Targets of Type "Boat" are never skipped
                    // by this test.
                    if (item.Key.groundUnitGO.unit.Type != "Boat" && (float)item.Value / (float)item.Key.groundUnitGO.unit.CurrHP < 0.1f)
                    {
                        //Ignore non-boat targets that would lose less than 10% of their hp.
                        continue;
                    }

                    // The unit moves to the first tile in its move list that lies within Range of
                    // the chosen target.
                    foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.Key.tile, p_unitGO.unit.Range))
                    {
                        //If we can attack that NeighBour
                        if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO))
                        {
                            return item2.tileGO;
                        }
                    }
                }

                // Sonar contacts that still hold an at-war unit: the unit moves to an empty
                // reachable tile within Range of the contact.
                foreach (var item in _listOfSonarSignals)
                {
                    if (item.tile.GroundUnit != null)
                    {
                        var l_player = item.tile.GroundUnit.OwnerPlayer;
                        if (l_player.isAtWarWithCurrentPlayer)
                        {
                            foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.tile, p_unitGO.unit.Range))
                            {
                                //If we can attack that NeighBour
                                if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO) && item2.GroundUnit == null)
                                {
                                    return item2.tileGO;
                                }
                            }
                        }
                    }
                }

                // Carriers come before convoys and "battle" ships, since true sorts ahead of false
                // in a descending order.
                _friendliesToEscort = _friendliesToEscort.OrderByDescending(x => x.groundUnitGO.unit.IsCarrier).ToList();

                foreach (var item in _friendliesToEscort)
                {
                    //Make sure the carrier stays surrounded by a destroyer or 2 (or a sub, especially vs boats)  or if no boat nearby, at least occupy the sea tile

                    if (l_isRecon) //station them further away
                    {
                        // Recon units do not check the move list here; they scan the friendly
                        // ship's neighbours. An allied submarine, or two allied destroyers,
                        // already adjacent ends the scan with no result. Otherwise the last
                        // occupied sea neighbour seen is returned.
                        int l_amountOfDestroyersNeeded = 0;
                        int l_amountOfSubmarinesNeeded = 0;

                        TileGO l_tileGOCarrier = null;

                        foreach (var item2 in item.tile.neighbours)
                        {
                            if (item2.enumType == TileTypes.SEA && item2.GroundUnit != null)
                            {
                                if (item2.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                {
                                    if (item2.GroundUnit.IsSubmarine)
                                    {
                                        l_amountOfSubmarinesNeeded++;

                                        if (l_amountOfSubmarinesNeeded >= 1)
                                        {
                                            l_tileGOCarrier = null;

                                            break;
                                        }
                                    }
                                    else if (item2.GroundUnit.IsDestroyer)
                                    {
                                        l_amountOfDestroyersNeeded++;

                                        if (l_amountOfDestroyersNeeded >= 2)
                                        {
                                            l_tileGOCarrier = null;

                                            break;
                                        }
                                    }
                                }

                                l_tileGOCarrier = item2.tileGO;
                            }
                        }

                        if (l_tileGOCarrier != null)
                        {
                            return l_tileGOCarrier;
                        }
                    }
                    else
                    {
                        // Other units take the first empty sea neighbour of the friendly ship that
                        // is in their move list.
                        foreach (var item2 in item.tile.neighbours)
                        {
                            if (item2.enumType == TileTypes.SEA && item2.tileGO.groundUnitGO == null)
                            {
                                //If we can move in that NeighBour
                                if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO))
                                {
                                    return item2.tileGO;
                                }
                            }
                        }
                    }
                }
            }


            // Sea victory point search: capturable sea tiles move to the front. LINQ ordering is
            // stable, so the earlier order is kept inside each group.
            if (_enemyVPsByDistance.Count > 0)
            {
                _enemyVPsByDistance = _enemyVPsByDistance.OrderByDescending(x => x.Key.tile.enumType == TileTypes.SEA && x.Key.tile.Capturable).ToDictionary(x => x.Key, x => x.Value);


                // Two passes. The first handles capturable sea VPs and occupied harbours; the
                // second handles any VP holding a ground unit. Unreachable and frozen VPs are
                // skipped in both.
                for (int i = 0; i < 2; i++)
                {
                    foreach (var item in _enemyVPsByDistance)
                    {
                        // Both are reset for each victory point. A tile is returned only when
                        // l_isGoodCase has been set together with a target tile.
                        TileGO l_tileGOToSendIfGoodCase = null;
                        bool l_isGoodCase = false;

                        if (item.Key.tile.unreachable)
                        {
                            continue;
                        }
                        // Frozen VPs are passed over in both passes, as are frozen tiles in the
                        // radius scans below.
                        if (item.Key.tile.isFrozen)
                        {
                            continue;
                        }

                        if (i == 0)
                        {
                            // A capturable sea VP is taken directly unless a visible unit stands
                            // on it. _VPGOfromNeighbourGoal records which VP the goal serves.
                            if (item.Key.tile.Capturable && item.Key.tile.enumType == TileTypes.SEA)
                            {
                                if (item.Key.tile.isVisible)
                                {
                                    if (item.Key.groundUnitGO != null)
                                    {
                                        continue;
                                    }
                                }

                                _VPGOfromNeighbourGoal = item.Key;
                                return item.Key;
                            }
                            else if (item.Key.tile.enumType == TileTypes.HARBOUR && item.Key.tile.GroundUnit != null)
                            {
                                // For an occupied harbour, the first hidden sea tile within Range
                                // is returned. A visible enemy-held tile only sets a candidate,
                                // which that hidden sea tile then replaces.
                                foreach (var neighbour in StaticClass.GetAllTilesInRadiusAround(item.Key.tile, p_unitGO.unit.Range))
                                {
                                    if (neighbour.isFrozen)
                                    {
                                        continue;
                                    }

                                    if (neighbour.isVisible)
                                    {
                                        if (neighbour.tileGO.groundUnitGO != null && neighbour.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                        {
                                            l_tileGOToSendIfGoodCase = neighbour.tileGO;
                                        }
                                    }
                                    else
                                    {
                                        if (neighbour.enumType == TileTypes.SEA)
                                        {
                                            l_isGoodCase = true;
                                            l_tileGOToSendIfGoodCase = neighbour.tileGO;
                                        }
                                    }

                                    if (l_tileGOToSendIfGoodCase != null && l_isGoodCase)
                                    {
                                        _VPGOfromNeighbourGoal = item.Key;

                                        return l_tileGOToSendIfGoodCase;
                                    }
                                }
                            }
                        }
                        else if (item.Key.tile.GroundUnit != null)
                        {
                            // Second pass, within Range of any occupied VP. A visible empty tile
                            // where the VP or that tile is sea targets the VP itself. A hidden
                            // tile targets the VP if the VP is sea, or the tile if the tile is
                            // sea. A visible enemy-held tile alone is never returned, because
                            // l_isGoodCase stays false until one of those cases occurs.
                            foreach (var neighbour in StaticClass.GetAllTilesInRadiusAround(item.Key.tile, p_unitGO.unit.Range))
                            {
                                if (neighbour.unreachable)
                                {
                                    continue;
                                }
                                if (neighbour.isFrozen)
                                {
                                    continue;
                                }

                                if (neighbour.isVisible)
                                {
                                    if (item.Key.tile.enumType == TileTypes.SEA || neighbour.enumType == TileTypes.SEA)
                                    {
                                        if (neighbour.tileGO.groundUnitGO == null)
                                        {
                                            l_isGoodCase = true;
                                            l_tileGOToSendIfGoodCase = item.Key;
                                        }
                                    }

                                    if (neighbour.tileGO.groundUnitGO != null && neighbour.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                    {
                                        l_tileGOToSendIfGoodCase = neighbour.tileGO;
                                    }
                                }
                                else
                                {
                                    if (item.Key.tile.enumType == TileTypes.SEA)
                                    {
                                        l_isGoodCase = true;
                                        l_tileGOToSendIfGoodCase = item.Key;
                                    }
                                    else if (neighbour.enumType == TileTypes.SEA)
                                    {
                                        l_isGoodCase = true;
                                        l_tileGOToSendIfGoodCase = neighbour.tileGO;
                                    }
                                }

                                if (l_tileGOToSendIfGoodCase != null && l_isGoodCase)
                                {
                                    _VPGOfromNeighbourGoal = item.Key;

                                    return l_tileGOToSendIfGoodCase;
                                }
                            }
                        }
                    }
                }

                // Fallback when no pass returned: the front entry of the current ordering, without
                // the unreachable and frozen filters applied in the passes.
                KeyValuePair<TileGO, float> l_item = _enemyVPsByDistance.ElementAt(0);

                return l_item.Key;
            }
        }



        //If plane
        else if (!p_unitGO.unit.IsParatrooper && p_unitGO.unit.Type == "Plane")
        {
            // Fighter branch. The scan below covers tiles within CurrMP and fills the fighter's
            // target, escort and protection lists. It also counts the air balance that decides
            // priorities later.
            if (p_unitGO.unit.FilterType == "FilterFighter")
            {
                // l_alliedBomberAmount and l_alliedBomberDamage rise for at-war bombers, the
                // damage adding their CurrHP. l_alliedFighterAmount and l_alliedFighterDamage rise
                // for allied fighters that have not attacked.
                int l_alliedFighterAmount = 0;
                int l_alliedBomberAmount = 0;
                int l_alliedFighterDamage = 0;
                int l_alliedBomberDamage = 0;

                _dicOfUnitsWeCanKill.Clear();

                _dicBomberDamage.Clear();
                _dicUnescortedBomberDamage.Clear();
                _dicFighterDamage.Clear();
                _dicGroundDamage.Clear();

                _dicBuildingsToProtect.Clear();

                _friendliesToEscort.Clear();
                _paratroopersToEscort.Clear();
                _friendlyBombers.Clear();

                _radarSignals.Clear();

                // The radius is CurrMP, so only tiles the fighter can reach this turn are rated.
                foreach (var item in StaticClass.GetAllTilesInRadiusAround(p_unitGO.tileGO.tile, p_unitGO.unit.CurrMP))
                {
                    if (!item.unreachable)
                    {
                        // Tiles whose terrain owner has no relation with the current player are
                        // left out entirely.
                        if (!item.hasTerrainOwnerPlayer || !item.terrainOwner.noRelationWithCurrentPlayer)
                        {
                            // Radar contacts are taken whether or not the tile is visible, as long
                            // as the air unit on it belongs to a player at war.
                            if (MapGO.radarDetections.Contains(item.tileGO))
                            {
                                Unit l_aircraft = item.AirUnit;

                                if (l_aircraft != null)
                                {
                                    if (l_aircraft.OwnerPlayer.isAtWarWithCurrentPlayer)
                                    {
                                        _radarSignals.Add(item.tileGO);
                                    }
                                }
                            }

                            if (item.isVisible)
                            {
                                if (item.enumType != TileTypes.SEA)
                                {
                                    // Allied land VPs producing more than 5 per turn, and not in a
                                    // low-production period, are buildings worth guarding. Each is
                                    // valued by its production.
                                    if (item.IsVictoryPoint)
                                    {
                                        if (item.MoneyProductionPerTurn > 5)
                                        {
                                            if (item.NumberOfTurnsAtLowProd == 0)
                                            {
                                                if (item.ownerPlayer != null)
                                                {
                                                    if (item.ownerPlayer.isAlliedWithCurrentPlayer)
                                                    {
                                                        _dicBuildingsToProtect.Add(item.tileGO, item.MoneyProductionPerTurn);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }


                                var l_airUnitGO = item.tileGO.airUnitGO;
                                var l_groundUnitGO = item.tileGO.groundUnitGO;

                                if (l_airUnitGO != null)
                                {
                                    var l_component = l_airUnitGO.unit;
                                    var l_filterFighter = l_component.FilterType == "FilterFighter";

                                    if (l_component.OwnerPlayer.isAtWarWithCurrentPlayer)
                                    {
                                        if (l_component.FilterType == "FilterBomber")
                                        {
                                            l_alliedBomberAmount += 1;
                                            l_alliedBomberDamage += l_airUnitGO.unit.CurrHP;
                                        }

                                        // The estimate is computed for every at-war air unit.
                                        // Targets are recorded only when CanPlaneAttackSafely
                                        // accepts the tile with that damage.
                                        p_unitGO.unit.GetPotentialDamage(p_unitGO, l_airUnitGO, false, false);

                                        if (CanPlaneAttackSafely(item, p_unitGO.unit.FinalDamage))
                                        {
                                            if (l_filterFighter)
                                            {
                                                _dicFighterDamage.Add(item.tileGO, p_unitGO.unit.FinalDamage);
                                            }
                                            else
                                            {
                                                _dicBomberDamage.Add(item.tileGO, p_unitGO.unit.FinalDamage);

                                                // Bombers without escort, per IsPlaneEscorted, are
                                                // also listed separately so they can be taken ahead
                                                // of escorted ones.
                                                if (!IsPlaneEscorted(item))
                                                {
                                                    _dicUnescortedBomberDamage.Add(item.tileGO, p_unitGO.unit.FinalDamage);
                                                }
                                            }

                                            // An air target is killable when CurrHP minus
                                            // FinalDamage is at or below zero. It is keyed by its
                                            // UnitGO with its Cost as the value.
                                            if (l_airUnitGO.unit.CurrHP - p_unitGO.unit.FinalDamage <= 0)
                                            {
                                                if (!_dicOfUnitsWeCanKill.ContainsKey(l_airUnitGO))
                                                {
                                                    _dicOfUnitsWeCanKill.Add(l_airUnitGO, l_airUnitGO.unit.Cost);
                                                }
                                            }
                                        }
                                    }
                                    else if (l_component.MaxMP > 0 && l_airUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                    {
                                        if (l_filterFighter)
                                        {
                                            if (!l_airUnitGO.unit.HasAttacked)
                                            {
                                                l_alliedFighterAmount++;
                                                // Effective strength is AirDamage scaled by health
                                                // and rounded; e.g. AirDamage 8 at 0.6 gives 4.8,
                                                // rounded to 5.
                                                l_alliedFighterDamage += Mathf.RoundToInt(l_airUnitGO.unit.AirDamage * l_airUnitGO.unit.GetHPPercent(true));
                                            }
                                        }
                                        else
                                        {
                                            // Allied non-fighter planes with MaxMP above zero
                                            // become escort duties, paratroopers and other planes
                                            // in separate lists.
                                            if (l_airUnitGO.unit.IsParatrooper)
                                            {
                                                _paratroopersToEscort.Add(item.tileGO);
                                            }
                                            else
                                            {
                                                _friendlyBombers.Add(item.tileGO);
                                            }
                                        }
                                    }
                                }

                                if (l_groundUnitGO != null)
                                {
                                    var l_enemyGroundUnit = l_groundUnitGO.unit;
                                    if (l_enemyGroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                    {
                                        p_unitGO.unit.GetPotentialDamage(p_unitGO, l_groundUnitGO, false, false);

                                        if (CanPlaneAttackSafely(item, p_unitGO.unit.FinalDamage))
                                        {
                                            _dicGroundDamage.Add(item.tileGO, p_unitGO.unit.FinalDamage);

                                            if (l_groundUnitGO.unit.CurrHP - p_unitGO.unit.FinalDamage <= 0)
                                            {
                                                if (!_dicOfUnitsWeCanKill.ContainsKey(l_groundUnitGO))
                                                {
                                                    _dicOfUnitsWeCanKill.Add(l_groundUnitGO, l_groundUnitGO.unit.Cost);
                                                }
                                            }
                                        }
                                    }
                                    else if (l_groundUnitGO.unit.IsCarrier || l_groundUnitGO.unit.IsConvoy)
                                    {
                                        // Carriers or convoys that are not at war are escort
                                        // candidates only when allied.
                                        if (l_groundUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                        {
                                            _friendliesToEscort.Add(item.tileGO);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                // A fighter that has already attacked looks for a place to end its move. After
                // moving it may only shift one tile; otherwise it considers its whole CurrMP
                // radius, farthest tiles first.
                if (p_unitGO.unit.HasAttacked)
                {
                    //Check all 1 tiles around and see if there's a good one that has no units.
                    List<Tile> l_listOfTile;

                    if (p_unitGO.unit.HasMoved)
                    {
                        l_listOfTile = StaticClass.GetAllTilesInRadiusAround(p_unitGO.tileGO.tile, 1);
                    }
                    else
                    {
                        l_listOfTile = StaticClass.GetAllTilesInRadiusAround(p_unitGO.tileGO.tile, p_unitGO.unit.CurrMP);

                        l_listOfTile = l_listOfTile.OrderByDescending(x => Vector2.Distance(x.tileGO.transform.position, p_unitGO.tileGO.transform.position)).ToList();
                    }

                    // Five tiers, each looser than the last. In tiers 2 to 4 the first acceptable
                    // tile in list order wins, while tiers 0 and 1 pick the best-scoring tile
                    // after scanning them all.
                    for (byte i = 0; i <= 4; i++)
                    {
                        TileGO l_tileThatBlocksDefences = null;
                        int l_amountOfDefencesDestroyed = 0;

                        foreach (var item in l_listOfTile)
                        {
                            // Filters shared by every tier: no other air unit on the tile, not
                            // unreachable, and no terrain owner lacking relations with the current
                            // player.
                            if (item.tileGO.airUnitGO != null && item.tileGO != p_unitGO.tileGO)
                            {
                                continue;
                            }

                            if (item.unreachable)
                            {
                                continue;
                            }

                            if (item.terrainOwner != null)
                            {
                                if (item.terrainOwner.noRelationWithCurrentPlayer)
                                {
                                    continue;
                                }
                            }

                            // Tier 0 excludes tiles holding an at-war ground unit that is not a
                            // mine. It also excludes tiles next to a visible enemy fighter or AA
                            // unit above half of its MaxHP.
                            if (i == 0)
                            {
                                //sees if it's safe by checking for nearby enemies
                                if (item.GroundUnit != null && !item.GroundUnit.IsMine && item.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                {
                                    continue;
                                }

                                bool l_ignore = false;

                                //see if theres a fighter infront
                                foreach (var neighbourItem in StaticClass.GetAllTilesInRadiusAround(item, 1))
                                {
                                    // Only visible tiles can reject a candidate, so hidden enemies
                                    // next to it are not considered.
                                    if (neighbourItem.isVisible)
                                    {
                                        //Planes ignores fresh enemy fighter units
                                        if (neighbourItem.AirUnit != null)
                                        {
                                            if (neighbourItem.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (neighbourItem.AirUnit.FilterType == "FilterFighter")
                                                {
                                                    if (neighbourItem.AirUnit.CurrHP > neighbourItem.AirUnit.MaxHP / 2)
                                                    {
                                                        l_ignore = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        //Planes ignores enemy AA
                                        if (neighbourItem.GroundUnit != null && neighbourItem.tileGO != p_unitGO.tileGO)
                                        {
                                            // The plane's own tile is left out of the AA test.
                                            if (neighbourItem.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (neighbourItem.GroundUnit.FilterType == "FilterAA" && neighbourItem.GroundUnit.CurrHP > neighbourItem.GroundUnit.MaxHP / 2)
                                                {
                                                    l_ignore = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (l_ignore)
                                {
                                    continue;
                                }

                                // Scores the tile by the allied units within radius 1 that it
                                // would sit among. These are non-mine ground units other than AA,
                                // plus non-fighter planes. l_foundVisibleEnemyDefences marks that
                                // a ground unit contributed.
                                int l_tempVariableAmountOfAlliesDefencesDestroyed = 0;
                                bool l_foundVisibleEnemyDefences = false;

                                foreach (var neighbourItem in StaticClass.GetAllTilesInRadiusAround(item, 1))
                                {
                                    if (neighbourItem.GroundUnit != null)
                                    {
                                        if (!neighbourItem.GroundUnit.IsMine && neighbourItem.GroundUnit.FilterType != "FilterAA" && neighbourItem.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                        {
                                            l_tempVariableAmountOfAlliesDefencesDestroyed++;
                                            l_foundVisibleEnemyDefences = true;
                                        }
                                    }

                                    if (neighbourItem.AirUnit != null)
                                    {
                                        if (neighbourItem.AirUnit.FilterType != "FilterFighter" && neighbourItem.AirUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                        {
                                            l_tempVariableAmountOfAlliesDefencesDestroyed++;
                                        }
                                    }
                                }

                                if (l_tempVariableAmountOfAlliesDefencesDestroyed != 0)
                                {
                                    // A higher score wins, and an equal score replaces the current
                                    // pick only if ground units contributed. Example: tile A
                                    // scores 2 from two ground units, and later tile B scores 2
                                    // from one ground unit and one bomber. B replaces A because it
                                    // found a ground unit.
                                    if (l_tempVariableAmountOfAlliesDefencesDestroyed > l_amountOfDefencesDestroyed || (l_tempVariableAmountOfAlliesDefencesDestroyed == l_amountOfDefencesDestroyed && l_foundVisibleEnemyDefences))
                                    {
                                        l_amountOfDefencesDestroyed = l_tempVariableAmountOfAlliesDefencesDestroyed;

                                        // Remembered as the tier's pick; it is returned once the
                                        // scan of the whole list finishes.
                                        l_tileThatBlocksDefences = item.tileGO;
                                    }
                                }
                            }
                            else if (i == 1)
                            {
                                // Tier 1 repeats tier 0 without rejecting tiles that hold an enemy
                                // ground unit.
                                bool l_ignore = false;

                                //see if theres a fighter infront
                                foreach (var neighbourItem in StaticClass.GetAllTilesInRadiusAround(item, 1))
                                {
                                    if (neighbourItem.isVisible)
                                    {
                                        //Planes ignores fresh enemy fighter units
                                        if (neighbourItem.AirUnit != null)
                                        {
                                            if (neighbourItem.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (neighbourItem.AirUnit.FilterType == "FilterFighter")
                                                {
                                                    if (neighbourItem.AirUnit.CurrHP > neighbourItem.AirUnit.MaxHP / 2)
                                                    {
                                                        l_ignore = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        //Planes ignores enemy AA
                                        if (neighbourItem.GroundUnit != null && neighbourItem.tileGO != p_unitGO.tileGO)
                                        {
                                            if (neighbourItem.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (neighbourItem.GroundUnit.FilterType == "FilterAA" && neighbourItem.GroundUnit.CurrHP > neighbourItem.GroundUnit.MaxHP / 2)
                                                {
                                                    l_ignore = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (l_ignore)
                                {
                                    continue;
                                }

                                int l_tempVariableAmountOfAlliesDefencesDestroyed = 0;
                                bool l_foundVisibleEnemyDefences = false;

                                foreach (var neighbourItem in StaticClass.GetAllTilesInRadiusAround(item, 1))
                                {
                                    if (neighbourItem.GroundUnit != null)
                                    {
                                        if (!neighbourItem.GroundUnit.IsMine && neighbourItem.GroundUnit.FilterType != "FilterAA" && neighbourItem.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                        {
                                            l_tempVariableAmountOfAlliesDefencesDestroyed++;
                                            l_foundVisibleEnemyDefences = true;
                                        }
                                    }

                                    if (neighbourItem.AirUnit != null)
                                    {
                                        if (neighbourItem.AirUnit.FilterType != "FilterFighter" && neighbourItem.AirUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                        {
                                            l_tempVariableAmountOfAlliesDefencesDestroyed++;
                                        }
                                    }
                                }

                                if (l_tempVariableAmountOfAlliesDefencesDestroyed != 0)
                                {
                                    if (l_tempVariableAmountOfAlliesDefencesDestroyed > l_amountOfDefencesDestroyed || (l_tempVariableAmountOfAlliesDefencesDestroyed == l_amountOfDefencesDestroyed && l_foundVisibleEnemyDefences))
                                    {
                                        l_amountOfDefencesDestroyed = l_tempVariableAmountOfAlliesDefencesDestroyed;

                                        l_tileThatBlocksDefences = item.tileGO;
                                    }
                                }
                            }
                            else if (i == 2)
                            {
                                // Tier 2 keeps only the fighter and AA safety test.
                                bool l_ignore = false;

                                //see if theres a fighter infront
                                foreach (var neighbourItem in StaticClass.GetAllTilesInRadiusAround(item, 1))
                                {
                                    if (neighbourItem.isVisible)
                                    {
                                        //Planes ignores fresh enemy fighter units
                                        if (neighbourItem.AirUnit != null)
                                        {
                                            if (neighbourItem.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (neighbourItem.AirUnit.FilterType == "FilterFighter" && neighbourItem.AirUnit.CurrHP > neighbourItem.AirUnit.MaxHP / 2)
                                                {
                                                    l_ignore = true;
                                                    break;
                                                }
                                            }
                                        }
                                        //Planes ignores enemy AA
                                        if (neighbourItem.GroundUnit != null && neighbourItem.tileGO != p_unitGO.tileGO)
                                        {
                                            if (neighbourItem.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (neighbourItem.GroundUnit.FilterType == "FilterAA" && neighbourItem.GroundUnit.CurrHP > neighbourItem.GroundUnit.MaxHP / 2)
                                                {
                                                    l_ignore = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (l_ignore)
                                {
                                    continue;
                                }

                                // Accepts a tile that is not a VP or is an allied VP, whose ground
                                // occupant is absent, a mine, or allied.
                                if ((!item.IsVictoryPoint || item.ownerPlayer.isAlliedWithCurrentPlayer) && (item.tileGO.groundUnitGO == null || item.tileGO.groundUnitGO.unit.IsMine || item.tileGO.groundUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer))
                                {
                                    return item.tileGO;
                                }
                            }
                            else if (i == 3)
                            {
                                // Tier 3 drops the safety test.
                                if ((!item.IsVictoryPoint || item.ownerPlayer.isAlliedWithCurrentPlayer) && (item.tileGO.groundUnitGO == null || item.tileGO.groundUnitGO.unit.IsMine || item.tileGO.groundUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer))
                                {
                                    return item.tileGO;
                                }
                            }
                            else
                            {
                                // Tier 4 drops the VP test as well, keeping only the occupant
                                // check.
                                if (item.tileGO.groundUnitGO == null || item.tileGO.groundUnitGO.unit.IsMine || item.tileGO.groundUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                {
                                    return item.tileGO;
                                }
                            }
                        }

                        // The cover pick from tiers 0 and 1 is returned as soon as one was found,
                        // before looser tiers run.
                        if (i <= 1)
                        {
                            if (l_tileThatBlocksDefences != null)
                            {
                                return l_tileThatBlocksDefences;
                            }
                        }
                    }

                    //go stay on carrier or friendly airport 3 tiles away from enemy
                    foreach (var item in StaticClass.GetAllTilesInRadiusAround(p_unitGO.tileGO.tile, 3))
                    {
                        // If no tier matched, the first tile within radius 3 is taken when it has
                        // no air unit and its terrain owner is absent or has relations.
                        if (item.tileGO.airUnitGO != null)
                        {
                            continue;
                        }

                        if (item.terrainOwner == null || !item.terrainOwner.noRelationWithCurrentPlayer)
                        {
                            return item.tileGO;
                        }
                    }
                }



                // Fighters that can still attack go for the most expensive unit they can destroy.
                _dicOfUnitsWeCanKill = _dicOfUnitsWeCanKill.OrderByDescending(x => x.Key.unit.Cost).ToDictionary(x => x.Key, x => x.Value);
                foreach (var item in _dicOfUnitsWeCanKill)
                {
                    // A plane target is approached through a free neighbour; a ground target by
                    // moving onto its tile when no air unit is there.
                    if (item.Key.unit.Type == "Plane")
                    {
                        foreach (var item2 in item.Key.tileGO.tile.neighbours)
                        {
                            //If we can attack that NeighBour
                            //If we can move in that NeighBour
                            if (item2.tileGO.airUnitGO == null)
                            {
                                if (item2.terrainOwner == null || !item2.terrainOwner.noRelationWithCurrentPlayer)
                                {
                                    return item2.tileGO;
                                }
                            }
                        }
                    }
                    else//ground units
                    {
                        if (item.Key.tileGO.airUnitGO == null)
                        {
                            return item.Key.tileGO;
                        }
                    }
                }


                // Recon fighters always give air bases priority. For others the final value comes
                // from the amount comparison; e.g. 2 at-war bombers against 1 allied fighter gives
                // true, and 0 against 0 also gives true.
                var l_prioAir = p_unitGO.unit.IsRecon;
                if (!l_prioAir)
                {
                    if (l_alliedBomberDamage >= l_alliedFighterDamage)
                    {
                        l_prioAir = false;
                    }

                    if (l_alliedBomberAmount >= l_alliedFighterAmount)
                    {
                        l_prioAir = true;
                    }
                }

                if (l_prioAir)
                {
                    //Destroy enemy air base
                    _dicBuildingsToProtect = _dicBuildingsToProtect.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                    // For each at-war bomber with ammo, the fighter goes to the richest allied
                    // building with no plane on it. It does so only if enemy bombers outnumber
                    // allied fighters or the building produces at least 30.
                    foreach (var item in _dicBomberDamage)
                    {
                        //Destroy only when there's bomber
                        if (item.Key.airUnitGO.unit.CurrAmmo > 0 && item.Key.airUnitGO.unit.FilterType == "FilterBomber")
                        {
                            //Destroy all factory
                            foreach (var item2 in _dicBuildingsToProtect)
                            {
                                if (item2.Key.airUnitGO == null)
                                {
                                    //We have more enemy bomber, it's the only way to win
                                    if (l_alliedBomberAmount > l_alliedFighterAmount)
                                    {
                                        return item2.Key;
                                    }

                                    //Good target, like ennemy industries or capital
                                    if (item2.Key.tile.MoneyProductionPerTurn >= 30)
                                    {
                                        return item2.Key;
                                    }
                                }
                            }
                        }
                    }
                }

                // Non-recon fighters next: unescorted bombers first, by expected damage, each
                // approached through a free neighbour tile.
                if (!p_unitGO.unit.IsRecon)
                {
                    _dicUnescortedBomberDamage = _dicUnescortedBomberDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                    foreach (var item in _dicUnescortedBomberDamage)
                    {
                        if (item.Value == 0)
                        {
                            // Sorted descending, so the first zero means no remaining entry has
                            // damage.
                            break;
                        }

                        foreach (var item2 in item.Key.tile.neighbours)
                        {
                            //If we can attack that NeighBour
                            //If we can move in that NeighBour
                            if (item2.tileGO.airUnitGO == null)
                            {
                                if (item2.terrainOwner == null || !item2.terrainOwner.noRelationWithCurrentPlayer)
                                {
                                    return item2.tileGO;
                                }
                            }
                        }
                    }

                    // When _areWeWinning, enemy fighters are engaged before bombers; otherwise
                    // bombers come first. Zero-damage entries end each list because it is sorted
                    // descending.
                    if (_areWeWinning)
                    {
                        _dicFighterDamage = _dicFighterDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                        foreach (var item in _dicFighterDamage)
                        {
                            if (item.Value == 0)
                            {
                                break;
                            }

                            foreach (var item2 in item.Key.tile.neighbours)
                            {
                                //If we can attack that NeighBour
                                //If we can move in that NeighBour
                                if (item2.tileGO.airUnitGO == null)
                                {
                                    if (item2.terrainOwner == null || !item2.terrainOwner.noRelationWithCurrentPlayer)
                                    {
                                        return item2.tileGO;
                                    }
                                }
                            }
                        }

                        _dicBomberDamage = _dicBomberDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                        foreach (var item in _dicBomberDamage)
                        {
                            if (item.Value == 0)
                            {
                                break;
                            }

                            foreach (var item2 in item.Key.tile.neighbours)
                            {
                                //If we can attack that NeighBour
                                //If we can move in that NeighBour
                                if (item2.tileGO.airUnitGO == null)
                                {
                                    if (item2.terrainOwner == null || !item2.terrainOwner.noRelationWithCurrentPlayer)
                                    {
                                        return item2.tileGO;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        _dicBomberDamage = _dicBomberDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                        foreach (var item in _dicBomberDamage)
                        {
                            if (item.Value == 0)
                            {
                                break;
                            }

                            foreach (var item2 in item.Key.tile.neighbours)
                            {
                                //If we can attack that NeighBour
                                //If we can move in that NeighBour
                                if (item2.tileGO.airUnitGO == null)
                                {
                                    if (item2.terrainOwner == null || !item2.terrainOwner.noRelationWithCurrentPlayer)
                                    {
                                        return item2.tileGO;
                                    }
                                }
                            }
                        }

                        _dicFighterDamage = _dicFighterDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                        foreach (var item in _dicFighterDamage)
                        {
                            if (item.Value == 0)
                            {
                                break;
                            }

                            foreach (var item2 in item.Key.tile.neighbours)
                            {
                                //If we can attack that NeighBour
                                //If we can move in that NeighBour
                                if (item2.tileGO.airUnitGO == null)
                                {
                                    if (item2.terrainOwner == null || !item2.terrainOwner.noRelationWithCurrentPlayer)
                                    {
                                        return item2.tileGO;
                                    }
                                }
                            }
                        }
                    }


                    // Paratroopers with no allied non-recon fighter beside them get an escort. The
                    // candidate is the last free, non-neutral neighbour in neighbour order,
                    // because each qualifying neighbour overwrites it.
                    foreach (var item in _paratroopersToEscort)
                    {
                        TileGO l_tileGoFromParatroopers = null;
                        var l_amountOfFriendlyFighterAroundParatrooper = 0;

                        foreach (var item2 in item.tile.neighbours)
                        {
                            if (item2.tileGO.airUnitGO == null)
                            {
                                if (item2.terrainOwner == null || !item2.terrainOwner.noRelationWithCurrentPlayer)
                                {
                                    l_tileGoFromParatroopers = item2.tileGO;
                                }
                            }
                            else
                            {
                                if (!item2.tileGO.airUnitGO.unit.IsRecon && item2.tileGO.airUnitGO.unit.FilterType == "FilterFighter" && item2.tileGO.airUnitGO.unit.OwnerPlayer != null && item2.tileGO.airUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                {
                                    l_amountOfFriendlyFighterAroundParatrooper += 1;
                                }
                            }
                        }

                        // The extra ownerPlayer test applies the same relation check to the tile's
                        // owner as to its terrain owner.
                        if (l_amountOfFriendlyFighterAroundParatrooper == 0 && l_tileGoFromParatroopers != null)
                        {
                            if (l_tileGoFromParatroopers.tile.ownerPlayer == null || !l_tileGoFromParatroopers.tile.ownerPlayer.noRelationWithCurrentPlayer)
                            {
                                return l_tileGoFromParatroopers;
                            }
                        }
                    }

                    _dicGroundDamage = _dicGroundDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                    // Ground attacks happen only when the best estimate is at least 5. The first
                    // target tile with no air unit is then taken, even if its own estimate is
                    // lower.
                    if (_dicGroundDamage.Count > 0 && _dicGroundDamage.ElementAt(0).Value >= 5)
                    {
                        foreach (var item in _dicGroundDamage)
                        {
                            if (item.Key.airUnitGO == null)
                            {
                                return item.Key;
                            }
                        }

                    }

                    // Allied carriers and convoys accept up to two allied fighters around them
                    // before this fighter stops joining.
                    foreach (var item in _friendliesToEscort)
                    {
                        TileGO l_tileGoFromParatroopers = null;
                        var l_amountOfFriendlyFighterAroundParatrooper = 0;

                        foreach (var item2 in item.tile.neighbours)
                        {
                            // A neighbour that is the escorted tile itself is skipped.
                            if (item2.tileGO == item)
                            {
                                continue;
                            }

                            if (item2.tileGO.airUnitGO == null)
                            {
                                if (item2.terrainOwner == null || !item2.terrainOwner.noRelationWithCurrentPlayer)
                                {
                                    l_tileGoFromParatroopers = item2.tileGO;
                                }
                            }
                            else
                            {
                                if (!item2.tileGO.airUnitGO.unit.IsRecon && item2.tileGO.airUnitGO.unit.FilterType == "FilterFighter" && item2.tileGO.airUnitGO.unit.OwnerPlayer != null && item2.tileGO.airUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                {
                                    l_amountOfFriendlyFighterAroundParatrooper += 1;
                                }
                            }
                        }

                        if (l_amountOfFriendlyFighterAroundParatrooper <= 2 && l_tileGoFromParatroopers != null)
                        {
                            if (l_tileGoFromParatroopers.tile.ownerPlayer == null || !l_tileGoFromParatroopers.tile.ownerPlayer.noRelationWithCurrentPlayer)
                            {
                                return l_tileGoFromParatroopers;
                            }
                        }
                    }

                    // Friendly bombers accept at most one allied fighter around them before this
                    // fighter stops joining.
                    foreach (var item in _friendlyBombers)
                    {
                        TileGO l_tileGoFromParatroopers = null;
                        var l_amountOfFriendlyFighterAroundParatrooper = 0;

                        foreach (var item2 in item.tile.neighbours)
                        {
                            if (item2.tileGO.airUnitGO == null)
                            {
                                if (item2.terrainOwner == null || !item2.terrainOwner.noRelationWithCurrentPlayer)
                                {
                                    l_tileGoFromParatroopers = item2.tileGO;
                                }
                            }
                            else
                            {
                                if (!item2.tileGO.airUnitGO.unit.IsRecon && item2.tileGO.airUnitGO.unit.FilterType == "FilterFighter" && item2.tileGO.airUnitGO.unit.OwnerPlayer != null && item2.tileGO.airUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                {
                                    l_amountOfFriendlyFighterAroundParatrooper += 1;
                                }
                            }
                        }

                        if (l_amountOfFriendlyFighterAroundParatrooper <= 1 && l_tileGoFromParatroopers != null)
                        {
                            if (l_tileGoFromParatroopers.tile.ownerPlayer == null || !l_tileGoFromParatroopers.tile.ownerPlayer.noRelationWithCurrentPlayer)
                            {
                                return l_tileGoFromParatroopers;
                            }
                        }
                    }
                }

                // Remaining radar contacts: the fighter heads for the contact's own tile when any
                // neighbour of it is hidden or free of air units.
                foreach (var item in _radarSignals)
                {
                    if (item.tile.AirUnit != null)
                    {
                        //Only go for enemies
                        if (item.tile.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                        {
                            foreach (var item2 in item.tile.neighbours)
                            {
                                if (!item2.isVisible || item2.AirUnit == null)
                                {
                                    //If we can attack that NeighBour
                                    if (item.tile.terrainOwner == null || !item.tile.terrainOwner.noRelationWithCurrentPlayer)
                                    {
                                        return item;
                                    }
                                }
                            }
                        }
                    }
                }

                // Defensive fighters stop here and keep their position.
                if (p_unitGO.unit.IsDefensive)
                {
                    //wait for press enemies to doom
                    return null;
                }

                // Otherwise the fighter looks around each enemy VP in distance order. A visible
                // enemy plane is approached from a free neighbour, and a visible enemy ground unit
                // without air cover is attacked when CanPlaneAttackSafely allows.
                foreach (var item in _enemyVPsByDistance)
                {
                    foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.Key.tile, 1))
                    {
                        if (item2.isVisible)
                        {
                            //Go for enemy airunit
                            if (item2.tileGO.airUnitGO != null && item2.tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                            {
                                // Non-VP neighbours come first because false sorts ahead of true.
                                List<Tile> l_tileItem2Neighbours = item2.neighbours.OrderBy(x => x.IsVictoryPoint).ToList();
                                foreach (var item3 in l_tileItem2Neighbours)
                                {
                                    if (item3.tileGO.airUnitGO == null)
                                    {
                                        if (item3.terrainOwner == null || !item3.terrainOwner.noRelationWithCurrentPlayer)
                                        {
                                            return item3.tileGO;
                                        }
                                    }
                                }

                                // When no neighbour of the enemy plane is free, the VP tile itself
                                // becomes the goal.
                                return item.Key;
                            }

                            //Else, attack enemy unit
                            else if (item2.tileGO.groundUnitGO != null && item2.tileGO.airUnitGO == null && item2.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                            {
                                p_unitGO.unit.GetPotentialDamage(p_unitGO, item2.tileGO.groundUnitGO, false, false);

                                if (CanPlaneAttackSafely(item2, p_unitGO.unit.FinalDamage))
                                {
                                    return item2.tileGO;
                                }
                            }
                        }
                    }
                }

            }
            else//Any plane that are not fighters
            {
                // Branch for planes that are not fighters. The scan over CurrMP fills building,
                // kill, carrier and ground-damage lists.
                _dicOfUnitsWeCanKill.Clear();
                _dicGroundDamage.Clear();
                _carrierDamage.Clear();
                _dicBbuildingDamage.Clear();

                foreach (var item in StaticClass.GetAllTilesInRadiusAround(p_unitGO.tileGO.tile, p_unitGO.unit.CurrMP))
                {
                    if (!item.unreachable)
                    {
                        if (!item.hasTerrainOwnerPlayer || !item.terrainOwner.noRelationWithCurrentPlayer)
                        {
                            if (item.enumType != TileTypes.SEA)
                            {
                                // Building targets apply only to non-recon FilterBomber planes and
                                // cover capturable enemy land tiles with production and no
                                // low-production turns. Their value is MoneyProductionPerTurn,
                                // which is also passed to CanPlaneAttackSafely as the damage.
                                if (item.Capturable)
                                {
                                    if (item.MoneyProductionPerTurn > 0)
                                    {
                                        if (item.NumberOfTurnsAtLowProd == 0)
                                        {
                                            if (!p_unitGO.unit.IsRecon)
                                            {
                                                if (p_unitGO.unit.FilterType == "FilterBomber")
                                                {
                                                    // Hidden buildings are taken on the safety check
                                                    // alone; visible ones also need the tile to be free
                                                    // of air units.
                                                    if (!item.isVisible)
                                                    {
                                                        if (item.ownerPlayer != null && item.ownerPlayer.isAtWarWithCurrentPlayer)
                                                        {
                                                            //This is a good target, a city, airport, factory or something like that.
                                                            if (CanPlaneAttackSafely(item, item.MoneyProductionPerTurn))
                                                            {
                                                                _dicBbuildingDamage.Add(item.tileGO, item.MoneyProductionPerTurn);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        var l_airUnitGO = item.tileGO.airUnitGO;
                                                        if (l_airUnitGO == null)
                                                        {
                                                            if (item.ownerPlayer != null && item.ownerPlayer.isAtWarWithCurrentPlayer)
                                                            {
                                                                //This is a good target, a city, airport, factory or something like that.
                                                                if (CanPlaneAttackSafely(item, item.MoneyProductionPerTurn))
                                                                {
                                                                    _dicBbuildingDamage.Add(item.tileGO, item.MoneyProductionPerTurn);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }


                            if (item.isVisible)
                            {
                                // Ground targets must be visible, without air cover, and owned by
                                // a player at war.
                                if (item.tileGO.airUnitGO == null)
                                {
                                    if (item.tileGO.groundUnitGO != null)
                                    {
                                        var l_enemyGroundUnit = item.tileGO.groundUnitGO.unit;
                                        if (!l_enemyGroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                        {
                                            if (l_enemyGroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                //Check if we have enough damage to finish the unit
                                                p_unitGO.unit.GetPotentialDamage(p_unitGO, item.tileGO.groundUnitGO, false, false);

                                                if (CanPlaneAttackSafely(item, p_unitGO.unit.FinalDamage))
                                                {
                                                    // Killable targets also go to _dicOfUnitsWeCanKill,
                                                    // valued by Cost.
                                                    if (l_enemyGroundUnit.CurrHP - p_unitGO.unit.FinalDamage <= 0)
                                                    {
                                                        if (!_dicOfUnitsWeCanKill.ContainsKey(item.tileGO.groundUnitGO))
                                                        {
                                                            _dicOfUnitsWeCanKill.Add(item.tileGO.groundUnitGO, l_enemyGroundUnit.Cost);
                                                        }
                                                    }

                                                    // Carriers are rated apart from other ground
                                                    // targets, so they keep their own place in the order
                                                    // below.
                                                    if (l_enemyGroundUnit.IsCarrier)
                                                    {
                                                        _carrierDamage.Add(item.tileGO, p_unitGO.unit.FinalDamage);
                                                    }
                                                    else
                                                    {
                                                        _dicGroundDamage.Add(item.tileGO, p_unitGO.unit.FinalDamage);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Retreat for a plane that has attacked, with four tiers. Tier 0 wants a safe tile
                // over an allied non-mine ground unit, tier 1 any safe tile without enemy ground,
                // tier 2 any safe tile, and tier 3 any tile without enemy ground. Within each tier
                // the first tile in list order wins.
                if (p_unitGO.unit.HasAttacked)
                {
                    //Check all 1 tiles around and see if there's a good one that has no units.
                    List<Tile> l_listOfTile;

                    if (p_unitGO.unit.HasMoved)
                    {
                        l_listOfTile = StaticClass.GetAllTilesInRadiusAround(p_unitGO.tileGO.tile, 1);
                    }
                    else
                    {
                        l_listOfTile = StaticClass.GetAllTilesInRadiusAround(p_unitGO.tileGO.tile, p_unitGO.unit.CurrMP);

                        l_listOfTile = l_listOfTile.OrderByDescending(x => Vector2.Distance(x.tileGO.transform.position, p_unitGO.tileGO.transform.position)).ToList();
                    }

                    for (byte i = 0; i <= 3; i++)
                    {
                        foreach (var item in l_listOfTile)
                        {
                            // Same shared filters as the fighter retreat: no other plane, not
                            // unreachable, no terrain owner lacking relations.
                            if (item.tileGO.airUnitGO != null && item.tileGO != p_unitGO.tileGO)
                            {
                                continue;
                            }

                            if (item.unreachable)
                            {
                                continue;
                            }

                            if (item.terrainOwner != null)
                            {
                                if (item.terrainOwner.noRelationWithCurrentPlayer)
                                {
                                    continue;
                                }
                            }

                            if (i == 0)
                            {
                                if (item.GroundUnit != null && !item.GroundUnit.IsMine && item.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                {
                                    continue;
                                }

                                bool l_ignore = false;

                                foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item, 1))
                                {
                                    if (item2.isVisible)
                                    {
                                        //Planes ignores fresh enemy fighter units
                                        if (item2.AirUnit != null)
                                        {
                                            if (item2.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (item2.AirUnit.FilterType == "FilterFighter")
                                                {
                                                    if (item2.AirUnit.CurrHP > item2.AirUnit.MaxHP / 2)
                                                    {
                                                        l_ignore = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        //Planes ignores enemy AA
                                        if (item2.GroundUnit != null && item2.tileGO != p_unitGO.tileGO)
                                        {
                                            if (item2.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (item2.GroundUnit.FilterType == "FilterAA" && item2.GroundUnit.CurrHP > item2.GroundUnit.MaxHP / 2)
                                                {
                                                    l_ignore = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (l_ignore)
                                {
                                    continue;
                                }

                                // Tier 0 wants the tile above an allied ground unit that is not a
                                // mine.
                                if (item.tileGO.groundUnitGO != null && item.tileGO.groundUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                {
                                    if (!item.tileGO.groundUnitGO.unit.IsMine)
                                    {
                                        return item.tileGO;
                                    }
                                }
                            }
                            else if (i == 1)
                            {
                                if (item.GroundUnit != null && !item.GroundUnit.IsMine && item.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                {
                                    continue;
                                }

                                bool l_ignore = false;

                                foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item, 1))
                                {
                                    if (item2.isVisible)
                                    {
                                        //Planes ignores fresh enemy fighter units
                                        if (item2.AirUnit != null)
                                        {
                                            if (item2.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (item2.AirUnit.FilterType == "FilterFighter")
                                                {
                                                    if (item2.AirUnit.CurrHP > item2.AirUnit.MaxHP / 2)
                                                    {
                                                        l_ignore = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        //Planes ignores enemy AA
                                        if (item2.GroundUnit != null && item2.tileGO != p_unitGO.tileGO)
                                        {
                                            if (item2.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (item2.GroundUnit.FilterType == "FilterAA" && item2.GroundUnit.CurrHP > item2.GroundUnit.MaxHP / 2)
                                                {
                                                    l_ignore = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (l_ignore)
                                {
                                    continue;
                                }

                                // Tier 1 takes the first safe tile without an enemy ground unit.
                                return item.tileGO;
                            }
                            else if (i == 2)
                            {
                                bool l_ignore = false;

                                foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item, 1))
                                {
                                    if (item2.isVisible)
                                    {
                                        //Planes ignores fresh enemy fighter units
                                        if (item2.AirUnit != null)
                                        {
                                            if (item2.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (item2.AirUnit.FilterType == "FilterFighter")
                                                {
                                                    if (item2.AirUnit.CurrHP > item2.AirUnit.MaxHP / 2)
                                                    {
                                                        l_ignore = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        //Planes ignores enemy AA
                                        if (item2.GroundUnit != null && item2.tileGO != p_unitGO.tileGO)
                                        {
                                            if (item2.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            {
                                                if (item2.GroundUnit.FilterType == "FilterAA" && item2.GroundUnit.CurrHP > item2.GroundUnit.MaxHP / 2)
                                                {
                                                    l_ignore = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (l_ignore)
                                {
                                    continue;
                                }

                                return item.tileGO;
                            }
                            else
                            {
                                //sees if it's safe by checking for nearby enemies
                                if (item.GroundUnit != null && !item.GroundUnit.IsMine && item.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                {
                                    continue;
                                }

                                // Tier 3 takes the first tile without an enemy ground unit, with
                                // no safety test.
                                return item.tileGO;
                            }
                        }
                    }

                    //go stay on friendly airport 3 tiles away from enemy
                    foreach (var item in StaticClass.GetAllTilesInRadiusAround(p_unitGO.tileGO.tile, 3))
                    {
                        // Fallback within radius 3: a tile with no air unit whose terrain owner is
                        // absent, at war, or allied.
                        if (item.tileGO.airUnitGO != null)
                        {
                            continue;
                        }

                        if (item.terrainOwner == null || item.terrainOwner.isAtWarWithCurrentPlayer || item.terrainOwner.isAlliedWithCurrentPlayer)
                        {
                            return item.tileGO;
                        }
                    }
                }


                //Destroy enemy tiles
                _dicOfUnitsWeCanKill = _dicOfUnitsWeCanKill.OrderByDescending(x => x.Key.unit.Cost).ToDictionary(x => x.Key, x => x.Value);
                // The most expensive killable target is returned first, without checking for an
                // air unit on its tile.
                if (_dicOfUnitsWeCanKill.Count > 0)
                {
                    var l_goal = _dicOfUnitsWeCanKill.ElementAt(0);

                    return l_goal.Key.tileGO;
                }

                //Hit factory first
                if (_dicBbuildingDamage.Count > 0)
                {
                    // Richest building first. It must carry a non-zero value, must not be visibly
                    // covered by a plane, and must also appear in _enemyVPsByDistance.
                    _dicBbuildingDamage = _dicBbuildingDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                    foreach (var item in _dicBbuildingDamage)
                    {
                        if (item.Value != 0)
                        {
                            if (!item.Key.tile.isVisible || (item.Key.tile.isVisible && item.Key.airUnitGO == null))
                            {
                                if (_enemyVPsByDistance.ContainsKey(item.Key))
                                {
                                    return item.Key;
                                }
                            }
                        }
                    }
                }

                _carrierDamage = _carrierDamage.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                foreach (var item in _carrierDamage)
                {
                    // Carriers by expected damage, when the estimate is positive and no plane sits
                    // on their tile.
                    if (item.Value > 0 && item.Key.airUnitGO == null)
                    {
                        return item.Key;
                    }
                }

                // _dicOfDamagePerUnit is cleared only in the land-unit branch. Here its entries
                // are reordered to put VP tiles first when any entry on a VP has an allied ground
                // unit next to it; otherwise by damage alone.
                bool l_capturableTileNearby = false;
                foreach (var item in _dicOfDamagePerUnit)
                {
                    if (item.Key.tileGO.tile.IsVictoryPoint)
                    {
                        foreach (var item2 in item.Key.tileGO.tile.neighbours)
                        {
                            // The search stops at the first allied ground unit found next to a VP
                            // entry.
                            if (item2.GroundUnit != null && item2.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                            {
                                l_capturableTileNearby = true;

                                break;
                            }
                        }
                    }

                    if (l_capturableTileNearby)
                    {
                        break;
                    }
                }

                if (l_capturableTileNearby)
                {
                    _dicOfDamagePerUnit = _dicOfDamagePerUnit.OrderByDescending(x => x.Key.tileGO.tile.IsVictoryPoint).ThenByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                }
                else
                {
                    _dicOfDamagePerUnit = _dicOfDamagePerUnit.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                }


                //Then hit enemy tiles
                foreach (var item in _dicGroundDamage)
                {
                    // _dicGroundDamage is not sorted in this branch, so targets are tried in the
                    // order the scan found them.
                    if (item.Value > 0 && item.Key.airUnitGO == null)
                    {
                        return item.Key;
                    }
                }

                // Defensive non-fighter planes hold position.
                if (p_unitGO.unit.IsDefensive)
                {
                    //wait for press enemies to doom
                    return null;
                }

                //First visible tiles around enemy VPs, then all of them
                for (int i = 0; i <= 1; i++)
                {
                    // Pass 0 looks only at visible tiles within radius 1 of each enemy VP; pass 1
                    // looks at all of them.
                    foreach (var item in _enemyVPsByDistance)
                    {
                        foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.Key.tile, 1))
                        {
                            if (i != 0 || item2.isVisible)
                            {
                                if (!item2.isVisible || item2.tileGO.airUnitGO == null)
                                {
                                    // A FilterBomber takes a producing enemy land VP that is not
                                    // in a low-production period and is owned by a player at war.
                                    if (item2.IsVictoryPoint && item2.enumType != TileTypes.SEA && p_unitGO.unit.FilterType == "FilterBomber" && item2.MoneyProductionPerTurn > 0 && item2.NumberOfTurnsAtLowProd == 0 && item2.ownerPlayer.isAtWarWithCurrentPlayer)
                                    {
                                        return item2.tileGO;
                                    }

                                    // Any plane takes a visible enemy ground unit without air
                                    // cover when CanPlaneAttackSafely accepts the estimate.
                                    if (item2.isVisible && item2.tileGO.airUnitGO == null && item2.tileGO.groundUnitGO != null && item2.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                    {
                                        p_unitGO.unit.GetPotentialDamage(p_unitGO, item2.tileGO.groundUnitGO, false, false);

                                        if (CanPlaneAttackSafely(item2, p_unitGO.unit.FinalDamage))
                                        {
                                            return item2.tileGO;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //All other planes not fighter outside special cases

            if (p_unitGO.unit.IsRecon || p_unitGO.unit.FilterType == "FilterFighter")
            {
                // Recon planes and fighters that found nothing pick one of the nearest five VPs at
                // random. Random.Range with int arguments excludes its maximum, so Range(0, 5)
                // gives an index from 0 to 4; with 3 entries it is 0 to 2, and with one it is 0.
                TileGO l_findingRandom = null;
                int l_amount = _enemyVPsByDistance.Count;

                if (l_amount >= 5)
                {
                    var l_x = _enemyVPsByDistance.ElementAt(Random.Range(0, 5));

                    l_findingRandom = l_x.Key;
                }
                else if (l_amount >= 4)
                {
                    var l_x = _enemyVPsByDistance.ElementAt(Random.Range(0, 4));

                    l_findingRandom = l_x.Key;
                }
                else if (l_amount >= 3)
                {
                    var l_x = _enemyVPsByDistance.ElementAt(Random.Range(0, 3));

                    l_findingRandom = l_x.Key;
                }
                else if (l_amount >= 2)
                {
                    var l_x = _enemyVPsByDistance.ElementAt(Random.Range(0, 2));

                    l_findingRandom = l_x.Key;
                }
                else if (l_amount == 1)
                {
                    var l_x = _enemyVPsByDistance.ElementAt(0);

                    l_findingRandom = l_x.Key;
                }

                // Unity's object truth test: true when a VP was picked. Non-VP neighbours are
                // tried first, since false sorts before true.
                if (l_findingRandom)
                {
                    // Each neighbour must be hidden or free of planes, and its terrain owner
                    // absent or with relations.
                    foreach (var item in l_findingRandom.tile.neighbours.OrderBy(x => x.IsVictoryPoint))
                    {
                        if (!item.isVisible || (item.isVisible && item.tileGO.airUnitGO == null))
                        {
                            if (item.terrainOwner == null || !item.terrainOwner.noRelationWithCurrentPlayer)
                            {
                                return item.tileGO;
                            }
                        }
                    }
                }
            }
            else
            {
                // Other planes go to the first enemy VP that is not visible.
                foreach (var item in _enemyVPsByDistance)
                {
                    if (!item.Key.tile.isVisible)
                    {
                        return item.Key;
                    }
                }
            }
        }
        else //land units
        {
            // Land units. Tanks sort attack tiles by DamageModificator ascending, all others
            // descending. l_isArtyInRangeUnit marks artillery with Range above 1, which gets
            // stand-off handling below.
            bool l_isTank = p_unitGO.unit.Type == "Tank";
            bool l_isArtyInRangeUnit = p_unitGO.unit.Range > 1 && p_unitGO.unit.FilterType == "FilterArtillery";

            // _dicOfDamagePerUnit is cleared only here.
            _dicOfUnitsWeCanKill.Clear();
            _dicOfDamagePerUnit.Clear();

            if (p_unitGO.unit.IsDropable && p_unitGO.unit.IsParatrooper)
            {
                List<Tile> l_tiles = new List<Tile>();

                // Dropable paratroopers land directly on a reachable enemy VP if it is visible,
                // empty of ground and air units, not sea or river, and not a mountain they cannot
                // cross. A VP that fails this is kept in l_tiles and its neighbours are not
                // scanned.
                foreach (var item in p_unitGO.listOfpotentialTiles)
                {
                    if (_enemyVPsByDistance.ContainsKey(item))
                    {
                        l_tiles.Add(item.tile);

                        // Hidden VPs also fail this test, so a paratrooper never lands blind on a
                        // VP here.
                        if (!item.tile.isVisible || item.groundUnitGO != null || item.airUnitGO != null || item.tile.enumType == TileTypes.SEA || item.tile.enumType == TileTypes.RIVER || ((item.tile.enumType == TileTypes.MOUNTAIN && !p_unitGO.unit.CanMoveOverMountains())))
                        {
                            continue;
                        }

                        return item;
                    }

                    foreach (var item2 in item.tile.neighbours)
                    {
                        // Around other reachable tiles, visible non-mine enemy ground units are
                        // rated only if a free, visible land tile next to them allows a landing.
                        if (item2.isVisible && item2.tileGO.groundUnitGO != null && !item2.tileGO.groundUnitGO.unit.IsMine && item2.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                        {
                            bool l_canLandNextToIt = false;

                            foreach (var item3 in item2.neighbours)
                            {
                                // A landing tile must be visible, free of ground and air units,
                                // not sea or river, and not a mountain the unit cannot cross.
                                if (item3.isVisible && item3.tileGO.groundUnitGO == null && item3.tileGO.airUnitGO == null && item3.enumType != TileTypes.SEA && item3.enumType != TileTypes.RIVER)
                                {
                                    if (item3.enumType != TileTypes.MOUNTAIN || p_unitGO.unit.CanMoveOverMountains())
                                    {
                                        l_canLandNextToIt = true;
                                        break;
                                    }
                                }
                            }

                            if (!l_canLandNextToIt)
                            {
                                continue;
                            }

                            // IsDropable is switched off only around this estimate and restored to
                            // true afterwards; the branch is entered only when it was true.
                            p_unitGO.unit.IsDropable = false;
                            p_unitGO.unit.GetPotentialDamage(p_unitGO, item2.tileGO.groundUnitGO, false, false);
                            p_unitGO.unit.IsDropable = true;

                            // Unlike the other branches, the kill list here stores FinalDamage as
                            // its value, while the sort below still uses the unit's Cost.
                            if (item2.tileGO.groundUnitGO.unit.CurrHP - p_unitGO.unit.FinalDamage <= 0)
                            {
                                if (!_dicOfUnitsWeCanKill.ContainsKey(item2.tileGO.groundUnitGO))
                                {
                                    _dicOfUnitsWeCanKill.Add(item2.tileGO.groundUnitGO, p_unitGO.unit.FinalDamage);
                                }
                            }
                            else
                            {
                                if (!_dicOfDamagePerUnit.ContainsKey(item2.tileGO.groundUnitGO))
                                {
                                    _dicOfDamagePerUnit.Add(item2.tileGO.groundUnitGO, p_unitGO.unit.FinalDamage);
                                }
                            }
                        }
                    }
                }

                _dicOfUnitsWeCanKill = _dicOfUnitsWeCanKill.OrderByDescending(x => x.Key.unit.Cost).ToDictionary(x => x.Key, x => x.Value);
                foreach (var item in _dicOfUnitsWeCanKill)
                {
                    // The landing tile must be in the move list, not unreachable, visible, free of
                    // units, land, and passable under the mountain rule.
                    foreach (var item2 in l_isTank ? item.Key.tileGO.tile.neighbours.OrderBy(x => x.DamageModificator).ToList() : item.Key.tileGO.tile.neighbours.OrderByDescending(x => x.DamageModificator).ToList())
                    {
                        //If we can move in that NeighBour
                        if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO) && !item2.unreachable && item2.isVisible && item2.tileGO.groundUnitGO == null && item2.tileGO.airUnitGO == null && item2.enumType != TileTypes.SEA && item2.enumType != TileTypes.RIVER)
                        {
                            if (item2.enumType != TileTypes.MOUNTAIN || p_unitGO.unit.CanMoveOverMountains())
                            {
                                return item2.tileGO;
                            }
                        }
                    }
                }

                // Damage targets next, highest first; the first zero ends the list.
                _dicOfDamagePerUnit = _dicOfDamagePerUnit.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                foreach (var item in _dicOfDamagePerUnit)
                {
                    if (item.Value == 0)
                    {
                        break;
                    }

                    foreach (var item2 in l_isTank ? item.Key.tileGO.tile.neighbours.OrderBy(x => x.DamageModificator).ToList() : item.Key.tileGO.tile.neighbours.OrderByDescending(x => x.DamageModificator).ToList())
                    {
                        //If we can move in that NeighBour
                        if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO) && !item2.unreachable && item2.isVisible && item2.tileGO.groundUnitGO == null && item2.tileGO.airUnitGO == null && item2.enumType != TileTypes.SEA && item2.enumType != TileTypes.RIVER)
                        {
                            if (item2.enumType != TileTypes.MOUNTAIN || p_unitGO.unit.CanMoveOverMountains())
                            {
                                return item2.tileGO;
                            }
                        }
                    }
                }

                // Defensive paratroopers stay.
                if (p_unitGO.unit.IsDefensive)
                {
                    //wait for press enemies to doom
                    return null;
                }

                // Fallback: free land neighbours of the enemy VPs that could not be landed on.
                // Each is valued by the distance from its VP, not from itself, to the unit, so all
                // neighbours of one VP tie; ThenBy(isVisible) then puts hidden tiles first within
                // a tie.
                Dictionary<Tile, float> l_tileToGo = new Dictionary<Tile, float>();

                foreach (var item in l_tiles)
                {
                    foreach (var item2 in item.neighbours)
                    {
                        if (!item2.unreachable)
                        {
                            //If we can move in that NeighBour
                            if (item2.tileGO.groundUnitGO == null && item2.tileGO.airUnitGO == null && item2.enumType != TileTypes.SEA && item2.enumType != TileTypes.RIVER)
                            {
                                if (item2.enumType != TileTypes.MOUNTAIN || p_unitGO.unit.CanMoveOverMountains())
                                {
                                    if (!l_tileToGo.ContainsKey(item2))
                                    {
                                        l_tileToGo.Add(item2, Vector2.Distance(item.tileGO.transform.position, p_unitGO.tileGO.transform.position));
                                    }
                                }
                            }
                        }
                    }
                }

                if (l_tileToGo.Count > 0)
                {
                    l_tileToGo = l_tileToGo.OrderBy(x => x.Value).ThenBy(x => x.Key.isVisible).ToDictionary(x => x.Key, x => x.Value);

                    return l_tileToGo.ElementAt(0).Key.tileGO;
                }
            }
            else
            {
                // Other land units (not commanders or supply depots) first move to a richer allied
                // VP when enemies are within 3 tiles. && binds before ||, so a unit on a primary
                // objective moves only to another primary objective, while one elsewhere can move
                // to any.
                if (!p_unitGO.unit.IsCommander && !p_unitGO.unit.IsSupplyDepot)
                {
                    foreach (var item in p_unitGO.listOfpotentialTiles)
                    {
                        // The candidate must be a capturable land VP with no ground unit, owned by
                        // an ally of the current player.
                        if (item.tile.Capturable && item.tile.IsVictoryPoint && item.tile.enumType != TileTypes.SEA && item.groundUnitGO == null)
                        {
                            if (item.tile.ownerPlayer.isAlliedWithCurrentPlayer)
                            {
                                if (item.tile.PrimaryObjective && p_unitGO.tileGO.tile.PrimaryObjective || !p_unitGO.tileGO.tile.PrimaryObjective)
                                {
                                    if (item.tile.MoneyProductionPerTurn > p_unitGO.tileGO.tile.MoneyProductionPerTurn)
                                    {
                                        // AreThereEnemiesAround(item, 3, true, true) must report
                                        // enemies within 3 tiles for the move to happen.
                                        if (AreThereEnemiesAround(item, 3, true, true))
                                        {
                                            return item;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //check if self is on the best square
                    if (!l_isArtyInRangeUnit)
                    {
                        // Except for ranged artillery, the richest visible, empty, land enemy VP
                        // in move range is taken.
                        foreach (var item in p_unitGO.listOfpotentialTiles.OrderByDescending(x => x.tile.MoneyProductionPerTurn).ToList())
                        {
                            if (item.tile.isVisible)
                            {
                                if (item.tile.enumType != TileTypes.SEA)
                                {
                                    if (item.tile.tileGO.groundUnitGO == null)
                                    {
                                        if (_enemyVPsByDistance.ContainsKey(item))
                                        {
                                            return item;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Dont move if we're already capturing
                if (p_unitGO.tileGO.tile.Capturable)
                {
                    // On a capturable VP or a WW1 trench tile, the unit may hold (return null). It
                    // does so when enemies are within 2 tiles, or when it is an ordinary line unit
                    // rather than one of the listed special kinds.
                    if (p_unitGO.tileGO.tile.IsVictoryPoint || p_unitGO.tileGO.tile.IsWW1TrenchTile())
                    {
                        //Im on a VP and there's people around, lets just capture
                        if (AreThereEnemiesAround(p_unitGO.tileGO, 2, false, true) || (!p_unitGO.unit.IsParatrooper && !p_unitGO.unit.IsCommander && !p_unitGO.unit.IsSupplyDepot && !p_unitGO.unit.IsOnBoat && !p_unitGO.unit.IsArmouredTrain && !p_unitGO.unit.IsEngineers && p_unitGO.unit.FilterType != "FilterArtillery" && p_unitGO.unit.Type != "Tank"))
                        {
                            // On a VP it holds only when the VP's owner IsComputer; on a trench
                            // tile it holds regardless of owner.
                            if (p_unitGO.tileGO.tile.IsVictoryPoint)
                            {
                                if (p_unitGO.tileGO.tile.ownerPlayer.IsComputer)
                                {
                                    return null;
                                }
                            }
                            else
                            {
                                return null;
                            }

                        }
                    }
                }

                // Retreat logic for units at or below half health, commanders, supply depots, and
                // ranged artillery other than armoured trains.
                float l_hpPercent = p_unitGO.unit.GetHPPercent(false);
                if (l_hpPercent <= 0.5f || p_unitGO.unit.IsCommander || p_unitGO.unit.IsSupplyDepot || (l_isArtyInRangeUnit && !p_unitGO.unit.IsArmouredTrain))
                {
                    int l_range;

                    // Search radius: 3 for commanders and depots, 2 for damaged units, 1 for
                    // ranged artillery.
                    if (p_unitGO.unit.IsCommander || p_unitGO.unit.IsSupplyDepot)
                        l_range = 3;
                    else if (l_hpPercent <= 0.5f)
                        l_range = 2;
                    else
                        l_range = 1;

                    // Averages the positions of nearby at-war non-mine ground units to get one
                    // threat point; commanders also count non-recon enemy planes.
                    float l_totalX = 0;
                    float l_totalY = 0;
                    int l_amountOfUnitSeen = 0;

                    foreach (var item in StaticClass.GetAllTilesInRadiusAround(p_unitGO.tileGO.tile, l_range))
                    {
                        if (item.tileGO.groundUnitGO != null && !item.tileGO.groundUnitGO.unit.IsMine && item.tileGO.groundUnitGO.unit.OwnerPlayer != null && item.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                        {
                            l_amountOfUnitSeen += 1;

                            l_totalX += item.tileGO.transform.position.x;
                            l_totalY += item.tileGO.transform.position.y;
                        }

                        if (p_unitGO.unit.IsCommander)
                        {
                            if (item.tileGO.airUnitGO != null && !item.tileGO.airUnitGO.unit.IsRecon && item.tileGO.airUnitGO.unit.OwnerPlayer != null && item.tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                            {
                                l_amountOfUnitSeen += 1;
                                l_totalX += item.tileGO.transform.position.x;
                                l_totalY += item.tileGO.transform.position.y;
                            }
                        }
                    }

                    if (l_amountOfUnitSeen > 0)
                    {
                        // Dividing only when at least one unit was seen keeps the divisor above
                        // zero.
                        l_totalX = l_totalX / l_amountOfUnitSeen;
                        l_totalY = l_totalY / l_amountOfUnitSeen;

                        Vector2 l_unitPosition = new Vector2(l_totalX, l_totalY);

                        TileGO l_tileGo = null;
                        float l_distance = 0;

                        // Chooses the move-list tile farthest from that point. Pass 1 looks only
                        // at tiles with no enemies next to them, pass 2 at all. Hidden non-allied
                        // VPs are excluded. Example: enemies at (0,0) and (10,0) give (5,0), and
                        // tiles 3 and 8 away give the one at 8.
                        for (int j = 1; j <= 2; j++)
                        {
                            foreach (var item in p_unitGO.listOfpotentialTiles)
                            {
                                //Only goes to VPs that are not visible
                                if (item.tile.isVisible || !item.tile.IsVictoryPoint || (item.tile.ownerPlayer != null && item.tile.ownerPlayer.isAlliedWithCurrentPlayer))
                                {
                                    //First step is to look for safe places.
                                    if (j == 1 && AreThereEnemiesAround(item, 1, false, false))
                                    {
                                        continue;
                                    }

                                    if (l_tileGo == null)
                                    {
                                        l_tileGo = item;
                                        l_distance = Vector2.Distance(l_unitPosition, item.transform.position);
                                    }
                                    else
                                    {
                                        float l_nextDistance = Vector2.Distance(l_unitPosition, item.transform.position);

                                        // Strictly greater, so the first tile reached keeps ties.
                                        if (l_nextDistance > l_distance)
                                        {
                                            l_tileGo = item;
                                            l_distance = l_nextDistance;
                                        }
                                    }
                                }
                            }

                            if (l_tileGo != null)
                            {
                                // _ignoreOrder is set alongside this retreat goal.
                                _ignoreOrder = true;
                                return l_tileGo;
                            }
                        }
                    }
                }

                //Units on boats go to tiles around enemy land VPs
                if (p_unitGO.unit.IsOnBoat)
                {
                    // Units aboard boats target enemy land VPs, trying rings 0 to 2 around each in
                    // turn.
                    List<TileGO> l_items = new List<TileGO>();

                    foreach (var item in _enemyVPsByDistance)
                    {
                        if (item.Key.tile.enumType != TileTypes.SEA)//SEA TILES CANT BE ATTACKED
                        {
                            for (byte ring = 0; ring <= 2; ring++)
                            {
                                l_items.Clear();
                                // Sea tiles first within a ring, since false sorts ahead of true.
                                foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.Key.tile, ring).OrderBy(x => x.enumType != TileTypes.SEA).ToList())
                                {
                                    //Check that the VP can be visited
                                    if (item2.unreachable)
                                    {
                                        continue;
                                    }

                                    if (item2.isVisible)
                                    {
                                        if (item2.tileGO.groundUnitGO != null)
                                        {
                                            continue;
                                        }
                                    }
                                    // Terrain checks use the unit's own river, mountain and marsh
                                    // abilities.
                                    if (item2.enumType == TileTypes.RIVER && !p_unitGO.unit.CanMoveOnRivers())
                                    {
                                        continue;
                                    }
                                    if (item2.enumType == TileTypes.MOUNTAIN && !p_unitGO.unit.CanMoveOverMountains())
                                    {
                                        continue;
                                    }
                                    if (item2.enumType == TileTypes.MARSH && !p_unitGO.unit.CanMoveOnMarshes())
                                    {
                                        continue;
                                    }
                                    // Ranged artillery avoids tiles with enemies next to them.
                                    if (l_isArtyInRangeUnit && AreThereEnemiesAround(item2.tileGO, 1, false, false))
                                    {
                                        continue;
                                    }
                                    // A tile owned by someone other than the VP's owner who has no
                                    // relation with the current player is allowed only if
                                    // canAIattackPlayer is set.
                                    if (item2.terrainOwner != null)
                                    {
                                        if (item2.terrainOwner != item.Key.tile.ownerPlayer)
                                        {
                                            if (item2.terrainOwner.noRelationWithCurrentPlayer)
                                            {
                                                if (!item2.terrainOwner.canAIattackPlayer)
                                                {
                                                    continue;
                                                }
                                            }
                                        }
                                    }

                                    // Ranged artillery keeps tiles more than 6 world units from
                                    // the VP.
                                    if (l_isArtyInRangeUnit)
                                    {
                                        if (Vector2.Distance(item.Key.transform.position, item2.tileGO.transform.position) > 6f)
                                        {
                                            l_items.Add(item2.tileGO);
                                        }
                                    }
                                    else
                                    {
                                        // Other units keep tiles within 5.2 × Range. Example:
                                        // Range 1 keeps tiles within 5.2, and Range 2 within 10.4.
                                        if (Vector2.Distance(item.Key.transform.position, item2.tileGO.transform.position) <= 5.2f * p_unitGO.unit.Range)
                                        {
                                            l_items.Add(item2.tileGO);
                                        }
                                    }
                                }

                                if (l_items.Count != 0)
                                {
                                    // The first ring with any usable tile wins, and the tile
                                    // nearest the unit is returned.
                                    _VPGOfromNeighbourGoal = item.Key;

                                    {
                                        return l_items.OrderBy(x => Vector2.Distance(x.transform.position, p_unitGO.tileGO.transform.position)).ElementAt(0);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    //trying to destroy things here.
                    short l_amountOfAmmoLeft = -1; //-1 prevents trying to go back to -1

                    //check if out of ammo and place one of ammo, because that is really something we don't want.
                    if (p_unitGO.unit.CurrAmmo == 0 && p_unitGO.unit.MaxAmmo > 0)
                    {
                        // An out-of-ammo unit gets CurrAmmo 1 for the duration of the damage scan.
                        // l_amountOfAmmoLeft stays -1 when nothing was changed, which is how the
                        // restore step knows to skip; otherwise it restores 0.
                        l_amountOfAmmoLeft = p_unitGO.unit.CurrAmmo;
                        p_unitGO.unit.CurrAmmo = 1;
                    }

                    if (!p_unitGO.unit.IsCommander && !p_unitGO.unit.IsSupplyDepot)//SUPPLIES AND COMMANDERS SHOULDNT ATTACK
                    {
                        //Pretend we're in each of my potential tile we can go to, for each, look if any enemy AA or ground unit can be killed
                        foreach (var item in p_unitGO.listOfpotentialTiles)
                        {
                            // Each reachable tile is treated as a firing position, and every
                            // visible target within Range of it is rated once. Kills go to
                            // _dicOfUnitsWeCanKill and others to _dicOfDamagePerUnit, both valued
                            // by FinalDamage.
                            foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.tile, p_unitGO.unit.Range))
                            {
                                if (item2.unreachable)
                                {
                                    continue;
                                }

                                if (item2.isVisible)
                                {
                                    // AA units also rate at-war enemy planes; every unit rates
                                    // non-mine at-war ground units.
                                    if (p_unitGO.unit.FilterType == "FilterAA")
                                    {
                                        if (item2.tileGO.airUnitGO != null && item2.tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                        {
                                            p_unitGO.unit.GetPotentialDamage(p_unitGO, item2.tileGO.airUnitGO, false, false);

                                            // The kill test is CurrHP minus FinalDamage at or
                                            // below zero.
                                            if (item2.tileGO.airUnitGO.unit.CurrHP - p_unitGO.unit.FinalDamage <= 0)
                                            {
                                                if (!_dicOfUnitsWeCanKill.ContainsKey(item2.tileGO.airUnitGO))
                                                {
                                                    _dicOfUnitsWeCanKill.Add(item2.tileGO.airUnitGO, p_unitGO.unit.FinalDamage);
                                                }
                                            }
                                            else
                                            {
                                                if (!_dicOfDamagePerUnit.ContainsKey(item2.tileGO.airUnitGO))
                                                {
                                                    _dicOfDamagePerUnit.Add(item2.tileGO.airUnitGO, p_unitGO.unit.FinalDamage);
                                                }
                                            }
                                        }
                                    }

                                    if (item2.tileGO.groundUnitGO != null && !item2.tileGO.groundUnitGO.unit.IsMine && item2.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                    {
                                        //Check if we have enough damage to finish the unit
                                        p_unitGO.unit.GetPotentialDamage(p_unitGO, item2.tileGO.groundUnitGO, false, false);

                                        if (item2.tileGO.groundUnitGO.unit.CurrHP - p_unitGO.unit.FinalDamage <= 0)
                                        {
                                            if (!_dicOfUnitsWeCanKill.ContainsKey(item2.tileGO.groundUnitGO))
                                            {
                                                _dicOfUnitsWeCanKill.Add(item2.tileGO.groundUnitGO, p_unitGO.unit.FinalDamage);
                                            }
                                        }
                                        else
                                        {
                                            if (!_dicOfDamagePerUnit.ContainsKey(item2.tileGO.groundUnitGO))
                                            {
                                                _dicOfDamagePerUnit.Add(item2.tileGO.groundUnitGO, p_unitGO.unit.FinalDamage);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Restores the original ammo before any later step reads CurrAmmo.
                    if (l_amountOfAmmoLeft >= 0)
                    {
                        p_unitGO.unit.CurrAmmo = l_amountOfAmmoLeft;
                    }

                    // Most expensive killable target first.
                    _dicOfUnitsWeCanKill = _dicOfUnitsWeCanKill.OrderByDescending(x => x.Key.unit.Cost).ToDictionary(x => x.Key, x => x.Value);

                    foreach (var item in _dicOfUnitsWeCanKill)
                    {
                        // Ranged artillery tries a neighbouring move tile within Range of the
                        // target, measured as world distance / 5.2. For example 10.4 / 5.2 = 2
                        // fits Range 2. Failing that it heads for the target's tile.
                        if (l_isArtyInRangeUnit)
                        {
                            foreach (var item2 in p_unitGO.tileGO.tile.neighbours)
                            {
                                //If we can attack that NeighBour
                                if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO) && Vector2.Distance(item2.tileGO.transform.position, item.Key.tileGO.transform.position) / 5.2f <= p_unitGO.unit.Range)
                                {
                                    // _ignoreOrder is set with this firing position.
                                    _ignoreOrder = true;
                                    return item2.tileGO;
                                }
                            }

                            //Move to nearest VP
                            return item.Key.tileGO;
                        }

                        // Other units approach through the target's neighbours in
                        // DamageModificator order, with their own tile first among ties.
                        foreach (var item2 in l_isTank ? item.Key.tileGO.tile.neighbours.OrderBy(x => x.DamageModificator).ThenByDescending(x => x == p_unitGO.tileGO.tile).ToList() : item.Key.tileGO.tile.neighbours.OrderByDescending(x => x.DamageModificator).ThenByDescending(x => x == p_unitGO.tileGO.tile).ToList())
                        {
                            // Reaching their own tile returns null, meaning they attack from where
                            // they stand.
                            if (item2 == p_unitGO.tileGO.tile)
                            {
                                return null;
                            }

                            //If we can attack that NeighBour
                            if (item2 == p_unitGO.tileGO.tile || p_unitGO.listOfpotentialTiles.Contains(item2.tileGO))
                            {
                                return item2.tileGO;
                            }
                        }
                    }

                    // Partisans go for an intact bridge with no ground unit, held by a terrain
                    // owner at war with the current player.
                    if (p_unitGO.unit.IsPartisans)
                    {
                        foreach (var item in p_unitGO.listOfpotentialTiles)
                        {
                            if (item.tile.Bridge && !item.tile.IsBridgeDestroyed && item.groundUnitGO == null)
                            {
                                if (item.tile.terrainOwner != null && item.tile.terrainOwner.isAtWarWithCurrentPlayer)
                                {
                                    return item;
                                }
                            }
                        }
                    }
                    //Defend airbases
                    if (p_unitGO.unit.FilterType == "FilterAA")
                    {
                        // AA units in defensive mode hold position unless
                        // ShouldUnitLeaveDefensiveMode clears it.
                        if (ShouldUnitLeaveDefensiveMode(p_unitGO))
                        {
                            p_unitGO.unit.IsDefensive = false;
                        }
                        else
                        {
                            return null;
                        }

                        // Pass 0 picks the tile, the current one included, covering the most
                        // allied non-AA ground units and non-fighter planes, skipping tiles next
                        // to non-allied ground units. Pass 1 drops that skip, and for tiles
                        // covering nothing it falls back to allied AA two steps away.
                        for (int i = 0; i <= 1; i++)
                        {
                            int l_amount = 0;
                            TileGO l_tileGoToSend = null;
                            List<TileGO> l_tileGOsPlusPlayerUnitTile = p_unitGO.listOfpotentialTiles;
                            List<TileGO> l_tileGoList = new List<TileGO>() { p_unitGO.tileGO };
                            // Concat with ToList builds a new list, so listOfpotentialTiles itself
                            // is left unchanged.
                            l_tileGOsPlusPlayerUnitTile = l_tileGOsPlusPlayerUnitTile.Concat(l_tileGoList).ToList();

                            foreach (var item in l_tileGOsPlusPlayerUnitTile)
                            {
                                int l_tempVariable = 0;
                                int l_tempVariableAmountOfAlliesDefencesDestroyed = 0;
                                bool l_visibleTile = false;

                                foreach (var item2 in item.tile.neighbours)
                                {
                                    // Only the unit being moved is excluded from the counts;
                                    // allied units elsewhere all count.
                                    if (item2.AirUnit != null)
                                    {
                                        if (item2.AirUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                        {
                                            if (item2.AirUnit.FilterType != "FilterFighter")
                                            {
                                                l_tempVariableAmountOfAlliesDefencesDestroyed++;
                                            }
                                        }
                                    }

                                    if (item2.GroundUnit != null && item2.GroundUnit != p_unitGO.unit)
                                    {
                                        if (item2.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                        {
                                            if (item2.GroundUnit.FilterType != "FilterAA")
                                            {
                                                l_tempVariableAmountOfAlliesDefencesDestroyed++;
                                            }
                                        }
                                        else
                                        {
                                            // l_visibleTile is set by any neighbouring ground unit
                                            // that is not allied.
                                            l_visibleTile = true;
                                        }
                                    }

                                    // Neighbours of neighbours include the candidate tile itself,
                                    // and an AA unit reached through several neighbours is counted
                                    // once per path.
                                    foreach (var item3 in item2.neighbours)
                                    {
                                        if (item3.GroundUnit != null && item3.GroundUnit != p_unitGO.unit)
                                        {
                                            if (item3.GroundUnit.FilterType == "FilterAA" && item3.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                            {
                                                l_tempVariable++;
                                            }
                                        }
                                    }
                                }

                                // Pass 0 drops tiles next to non-allied ground units.
                                if (i == 0)
                                {
                                    if (l_visibleTile != false)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Pass 1 keeps a tile that covers nothing only if AA two steps
                                    // away is counted instead.
                                    if (l_tempVariableAmountOfAlliesDefencesDestroyed == 0)
                                    {
                                        if (l_tempVariable == 0)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            l_tempVariableAmountOfAlliesDefencesDestroyed += l_tempVariable;
                                        }
                                    }
                                }

                                // Strictly greater, so among equal scores the earlier tile stays.
                                // Example: scores 2, 3, 3 keep the second tile.
                                if (l_tempVariableAmountOfAlliesDefencesDestroyed > l_amount)
                                {
                                    l_amount = l_tempVariableAmountOfAlliesDefencesDestroyed;
                                    l_tileGoToSend = item;
                                }
                            }

                            if (l_amount > 0 && l_tileGoToSend != null)
                            {
                                return l_tileGoToSend;
                            }
                        }
                    }

                    // ShouldTakeDefensivePosition may supply a tile through its out parameter.
                    if (ShouldTakeDefensivePosition(out TileGO l_toReturn))
                    {
                        return l_toReturn;
                    }

                    //Attack any enemies
                    if (CanDealDamage())
                    {
                        // When CanDealDamage is true, the unit stays unless shouldMoveOutNow is
                        // set.
                        if (!p_unitGO.unit.shouldMoveOutNow)
                        {
                            return null;
                        }
                    }

                    _dicOfDamagePerUnit = _dicOfDamagePerUnit.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                    // l_fighter holds whether the unit is artillery; artillery acts on zero-damage
                    // targets too.
                    bool l_fighter = p_unitGO.unit.FilterType == "FilterArtillery";
                    foreach (var item in _dicOfDamagePerUnit)
                    {
                        if (item.Value > 0 || l_fighter)
                        {
                            if (l_isArtyInRangeUnit)
                            {
                                // Ranged artillery uses the same stand-off rule as for killable
                                // targets.
                                foreach (var item2 in p_unitGO.tileGO.tile.neighbours)
                                {
                                    //If we can attack that NeighBour
                                    if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO) && Vector2.Distance(item2.tileGO.transform.position, item.Key.tileGO.transform.position) / 5.2f <= p_unitGO.unit.Range)
                                    {
                                        _ignoreOrder = true;
                                        return item2.tileGO;
                                    }
                                }

                                //Move to nearest VP
                                return item.Key.tileGO;
                            }

                            // Other units go to the first target neighbour in their move list, in
                            // DamageModificator order.
                            foreach (var item2 in l_isTank ? item.Key.tileGO.tile.neighbours.OrderBy(x => x.DamageModificator).ToList() : item.Key.tileGO.tile.neighbours.OrderByDescending(x => x.DamageModificator).ToList())
                            {
                                //If we can attack that NeighBour
                                if (p_unitGO.listOfpotentialTiles.Contains(item2.tileGO))
                                {
                                    return item2.tileGO;
                                }
                            }
                        }
                    }
                }

                // Reached by every non-paratrooper land unit that found no goal above. Defensive
                // units hold unless ShouldUnitLeaveDefensiveMode clears the flag.
                if (ShouldUnitLeaveDefensiveMode(p_unitGO))
                {
                    p_unitGO.unit.IsDefensive = false;
                }
                else
                {
                    return null;
                }
            }

            //If it's land, we find land VP
            foreach (var item in _enemyVPsByDistance)
            {
                // Final search for land units: rings 0 to 2 around each land enemy VP. The goal is
                // not limited to the move list, so it can lie several turns away.
                if (item.Key.tile.enumType != TileTypes.SEA)//SEA TILES CANT BE ATTACKED
                {
                    for (byte ring = 0; ring <= 2; ring++)
                    {
                        // Tiles are ordered by distance from MapGO.selectedUnitGO's tile.
                        foreach (var item2 in StaticClass.GetAllTilesInRadiusAround(item.Key.tile, ring).OrderBy(neighborTile => Vector2.Distance(MapGO.selectedUnitGO.tileGO.transform.position, neighborTile.tileGO.transform.position)))
                        {
                            //Check that the VP can be visited
                            if (item2.unreachable)
                            {
                                continue;
                            }

                            // Hidden VP tiles inside the rings are skipped.
                            if (item2.IsVictoryPoint && !item2.isVisible)
                            {
                                continue;
                            }

                            if (item2.enumType == TileTypes.SEA)
                            {
                                continue;
                            }

                            if (item2.isVisible)
                            {
                                if (item2.tileGO.groundUnitGO != null)
                                {
                                    continue;
                                }
                            }
                            if (item2.enumType == TileTypes.RIVER && !p_unitGO.unit.CanMoveOnRivers())
                            {
                                continue;
                            }
                            if (item2.enumType == TileTypes.MOUNTAIN && !p_unitGO.unit.CanMoveOverMountains())
                            {
                                continue;
                            }
                            if (item2.enumType == TileTypes.MARSH && !p_unitGO.unit.CanMoveOnMarshes())
                            {
                                continue;
                            }
                            if (l_isArtyInRangeUnit && AreThereEnemiesAround(item2.tileGO, 1, false, false))
                            {
                                continue;
                            }
                            // Same neutral-owner rule as for units aboard boats.
                            if (item2.terrainOwner != null)
                            {
                                if (item2.terrainOwner != item.Key.tile.ownerPlayer)
                                {
                                    if (item2.terrainOwner.noRelationWithCurrentPlayer)
                                    {
                                        if (!item2.terrainOwner.canAIattackPlayer)
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }

                            // Records which VP the chosen tile serves.
                            _VPGOfromNeighbourGoal = item.Key;

                            return item2.tileGO;
                        }
                    }
                }
            }
        }

        // No goal was found for this unit.
        return null;
    }
}
