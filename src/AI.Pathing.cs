/*
 * Plans AI movement for the unit held in MapGO.selectedUnitGO. GetPathToGoal first rejects goals
 * that area indices or an earlier failure rule out. It then floods outward from the unit's tile to
 * confirm the goal can be reached at all. Next it runs a weighted A* search whose step costs
 * depend on unit type, terrain, bridges, visibility and nearby units, and writes the route into
 * the unit's AIpathToVP list. GetClickedTile reads that list within the unit's current MP, stores
 * a destination in MapGO.clickedTile and activates the unit, while ShouldSendUnitBackToReserve
 * decides whether a distant unit should be redeployed instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class AI : MonoBehaviour
{
    /// <summary>
    /// Runs with RunTimes.FIRST and may call itself once with RunTimes.SECOND, which only raises
    /// the cost of tiles holding visible units. On most successes it returns with AIpathToVP
    /// filled. On failure it flags the goal unreachable, updates the shared failure counters and
    /// may call Move.
    /// </summary>
    void GetPathToGoal(RunTimes p_runTime)
    {
        // _pathingCount counts failed searches. Only while it is zero are the unreachable flags
        // left by earlier failures cleared; otherwise they persist, so goals already found
        // unreachable are skipped.
        bool firstCalling = _pathingCount == 0;

        for (short i = 0; i < _mapSizeX; i++)
        {
            for (short j = 0; j < _mapSizeY; j++)
            {
                // Every tile is prepared for the searches below on each call, before the flood
                // fill and the A* pass use it.
                _tiles[i, j].SetupForAStar();
                if (firstCalling)
                {
                    _tiles[i, j].unreachable = false;
                }
            }
        }

        // Cleared up front so every exit that finds no usable route, including the early ones,
        // leaves the unit with an empty path.
        MapGO.selectedUnitGO.AIpathToVP.Clear();
        _goal = MapGO.selectedUnitGO.goal.tile;
        _source = MapGO.selectedUnitGO.tileGO.tile;

        Unit unit = MapGO.selectedUnitGO.unit;

        Tile current = null;
        bool reachedGoal = false;
        bool requiresBridgeTool = false;
        // The detection lists are only checked for emptiness once here; later lookups are skipped
        // on tiles already flagged isRADARtile or isSonarTile.
        bool radarToDetect = MapGO.radarDetections.Count > 0;
        bool sonarToDetect = MapGO.sonarDetections.Count > 0;

        // currMP holds the unit's maximum MP, not its current MP; it scales the penalties for
        // naval steps next to allied units below.
        byte currMP = MapGO.selectedUnitGO.unit.MaxMP;
        bool isAirUnit = unit.Type == "Plane";
        bool isBoat = unit.Type == "Boat";
        bool filterBoat = unit.FilterType == "FilterBoat";
        bool filterTank = unit.Type == "Tank" || unit.IsMechanized;
        // isNaval is true for tanks, motorized and mechanized units; it is only read by the
        // armour-obstacle check in the land branch of A*.
        bool isNaval = unit.Type == "Tank" || unit.IsMotorized || unit.IsMechanized;
        bool isRailroadUnit = unit.IsArmouredTrain || unit.IsTrain;

        bool canMoveOnRivers = unit.CanMoveOnRivers();
        bool canMoveOverMountains = unit.CanMoveOverMountains();
        bool canMoveOnMarshes = unit.CanMoveOnMarshes();
        // && binds tighter than ||, so this is isBoat || (!isAirUnit && _canPerformLandings):
        // boats, and land units allowed to land, may consider entering open sea in the flood fill.
        bool avoidLandings = isBoat || !isAirUnit && _canPerformLandings;
        bool assignNewGoal = true;

        // Cheap precheck on connected-area indices that rejects a goal before any search. Boats
        // need the same sea area, and patrol boats also accept the same river area; a frozen
        // source or goal rejects any boat. Land units that can't perform landings need the same
        // land area unless either end is frozen. Example: a patrol boat with river areas 2 and 3
        // still passes if both tiles share sea area 1.
        if (filterBoat)
        {
            if (unit.IsPatrolBoat)
            {
                if (!_source.isFrozen && !_goal.isFrozen)
                {
                    if (_source.riverAreaIndex != _goal.riverAreaIndex)
                    {
                        if (_source.seaAreaIndex != _goal.seaAreaIndex)
                        {
                            assignNewGoal = false;
                        }
                    }
                }
                else
                {
                    assignNewGoal = false;
                }
            }
            else
            {
                if (!_goal.isFrozen && !_source.isFrozen)
                {
                    if (_source.seaAreaIndex != _goal.seaAreaIndex)
                    {
                        assignNewGoal = false;
                    }
                }
                else
                {
                    assignNewGoal = false;
                }
            }
        }
        else if (!isAirUnit && !_canPerformLandings)
        {
            if (_source.landAreaIndex != _goal.landAreaIndex && !_source.isFrozen && !_goal.isFrozen)
            {
                assignNewGoal = false;
            }
        }

        // A goal flagged by an earlier failed call is skipped without searching; the flag survives
        // until _pathingCount is back at zero.
        if (_goal.unreachable)
            assignNewGoal = false;

        if (assignNewGoal)
        {
            // Breadth-first flood fill that only answers whether the goal can be reached under the
            // terrain rules; it stops as soon as the goal is seen. queueLength mirrors the queue's
            // size, so setting it to 0 ends the outer loop together with the inner break.
            Queue<Tile> queue = new();

            queue.Enqueue(_source);
            int queueLength = 1;
            bool goalInReach = false;

            while (queueLength > 0)
            {
                current = queue.Dequeue();
                queueLength--;

                for (byte i = 0; i < current.amountOfNeighbours; i++)
                {
                    Tile neighbour = current.neighbours[i];

                    // Each tile is queued at most once thanks to visited. Rejections that set
                    // visited exclude the neighbour for the rest of the fill; rejections that only
                    // continue leave it open, so it can still be entered from another current
                    // tile, which matters where entry depends on the tile the unit comes from.
                    if (!neighbour.visited)
                    {
                        // We don't to check these types of tiles for air units.
                        if (!isAirUnit)
                        {
                            if (neighbour.enumType == TileTypes.SEA)
                            {
                                // Boats skip frozen sea without marking it; a boat standing on a
                                // river tile that can't move on rivers can't step into the sea
                                // here.
                                if (filterBoat)
                                {
                                    if (neighbour.isFrozen)
                                    {
                                        continue;
                                    }
                                    else if (current.enumType == TileTypes.RIVER && !canMoveOnRivers)
                                    {
                                        neighbour.visited = true;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // For non-boat units, frozen sea and sea with an intact bridge
                                    // are walkable. Other sea is open only to units allowed to
                                    // land, and only when coming from sea, from a river if they
                                    // can move on rivers, or from a harbour whose terrain owner is
                                    // allied.
                                    if (!neighbour.isFrozen)
                                    {
                                        if (!neighbour.Bridge || neighbour.IsBridgeDestroyed)
                                        {
                                            if (!avoidLandings)
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                if (current.enumType != TileTypes.SEA)
                                                {
                                                    if (current.enumType == TileTypes.RIVER)
                                                    {
                                                        if (!canMoveOnRivers)
                                                        {
                                                            continue;
                                                        }
                                                    }
                                                    else if (!(current.enumType == TileTypes.HARBOUR && current.hasTerrainOwnerPlayer && current.terrainOwner.isAlliedWithCurrentPlayer))
                                                    {
                                                        continue;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (neighbour.enumType == TileTypes.MARSH)
                            {
                                if (!canMoveOnMarshes)
                                {
                                    neighbour.visited = true;
                                    continue;
                                }
                            }
                            else if (neighbour.enumType == TileTypes.MOUNTAIN)
                            {
                                if (!canMoveOverMountains)
                                {
                                    neighbour.visited = true;
                                    continue;
                                }
                            }
                            else if (neighbour.enumType == TileTypes.RIVER)
                            {
                                // Boats that can use rivers are only stopped by frozen river.
                                // Units that can't use rivers need the river frozen, an intact
                                // bridge, or an allied pontoon bridge unit on the tile. Any other
                                // case passes.
                                if (canMoveOnRivers && filterBoat)
                                {
                                    if (neighbour.isFrozen)
                                    {
                                        neighbour.visited = true;
                                        continue;
                                    }
                                }
                                else if (!canMoveOnRivers && !neighbour.isFrozen)
                                {
                                    if (!neighbour.Bridge || neighbour.IsBridgeDestroyed)
                                    {
                                        if (!(neighbour.GroundUnit != null && neighbour.GroundUnit.IsPontoonBridge && neighbour.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer))
                                        {
                                            neighbour.visited = true;
                                            continue;
                                        }
                                    }
                                }
                            }
                        }

                        // Marked before the ownership check, so a tile whose owner has no relation
                        // with the current player is excluded once and never queued.
                        neighbour.visited = true;

                        if (neighbour.hasTerrainOwnerPlayer && neighbour.terrainOwner.noRelationWithCurrentPlayer)
                            continue;

                        // The goal is never queued; seeing it as a neighbour is enough to prove it
                        // reachable.
                        if (neighbour == _goal)
                        {
                            goalInReach = true;
                            queueLength = 0;
                            break;
                        }

                        queue.Enqueue(neighbour);
                        queueLength++;
                    }
                }
            }

            // A failed flood fill skips A* entirely and falls through to the failure handling at
            // the end.
            if (!goalInReach)
            {
                assignNewGoal = false;
            }
        }

        if (assignNewGoal)
        {
            bool isVPPort;

            // amountOfPlayedTiles counts entries still in _pQueue. A tile is enqueued again
            // whenever a cheaper cost is found and its older entry is not removed, so the same
            // tile can be dequeued and expanded more than once; there is no closed set.
            int amountOfPlayedTiles = 1;

            PriorityQueue<Tile> _pQueue = new();
            Dictionary<Tile, Tile> _parent = new();
            Dictionary<Tile, int> _moveCost = new();

            // sourcePos holds the goal's position, so the heuristic added to each priority is the
            // straight-line distance from a neighbour to the goal.
            Vector3 sourcePos = _goal.tileGO.transform.position;

            _pQueue.Enqueue(_source, 0);
            _moveCost[_source] = 0;

            while (amountOfPlayedTiles > 0)
            {
                current = _pQueue.Dequeue();
                amountOfPlayedTiles--;

                // The goal is tested when dequeued, not when discovered, so the search ends the
                // first time the goal leaves the queue.
                if (current == _goal)
                {
                    reachedGoal = true;
                    break;
                }

                // isVPPort marks an allied-owned victory-point harbour while the AI can land
                // units; steps from it into sea are then costed by the naval rules below, which is
                // how land units embark.
                if (_canPerformLandings)
                {
                    if (current.IsVictoryPoint && current.enumType == TileTypes.HARBOUR && current.hasOwnerPlayer && current.ownerPlayer.isAlliedWithCurrentPlayer)
                    {
                        isVPPort = true;
                    }
                    else
                        isVPPort = false;
                }
                else
                    isVPPort = false;

                for (byte i = 0; i < current.amountOfNeighbours; i++)
                {
                    int tentativeMoveCost = 0;
                    Tile neighbour = current.neighbours[i];

                    // Tiles whose terrain owner has no relation with the current player are never
                    // entered by any unit type.
                    if (neighbour.hasTerrainOwnerPlayer && neighbour.terrainOwner.noRelationWithCurrentPlayer)
                        continue;

                    // Air units pay 1 per step and ignore terrain. A visible enemy air unit adds
                    // 5, and a visible one that is neither enemy nor ally blocks the tile. A
                    // hidden tile adds 10 when radar has detections and the tile is covered, and
                    // is flagged so later checks skip the list search.
                    if (isAirUnit)
                    {
                        tentativeMoveCost += 1;

                        if (neighbour.isVisible)
                        {
                            if (neighbour.AirUnit != null)
                            {
                                if (neighbour.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                    tentativeMoveCost += 5;
                                else if (!neighbour.AirUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                    continue;
                            }
                        }
                        else if (radarToDetect)
                        {
                            if(neighbour.isRADARtile || MapGO.radarDetections.Contains(neighbour.tileGO))
                            {
                                tentativeMoveCost += 10;
                                neighbour.isRADARtile = true;
                            }
                        }
                    }
                    else
                    {
                        // Naval costing applies to boats, to any unit now on sea without a bridge,
                        // such as an embarked land unit, and to steps from a victory-point port
                        // into sea. The expression groups as filterBoat || (sea without bridge) ||
                        // (isVPPort && neighbour is sea).
                        if (filterBoat || (current.enumType == TileTypes.SEA && !current.Bridge) || isVPPort && neighbour.enumType == TileTypes.SEA)
                        {
                            if (neighbour.isVisible)
                            {
                                // Visible unit on the neighbour: enemies add 10, neutrals block
                                // and allies add 5 for boats. For embarked units an ally adds
                                // currMP, or twice that when stepping from sea onto non-sea; with
                                // MaxMP 6 that is 6 or 12.
                                if (neighbour.GroundUnit != null)
                                {
                                    if (neighbour.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                        tentativeMoveCost += 10;
                                    else if (!neighbour.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        if (filterBoat)
                                            tentativeMoveCost += 5;
                                        else
                                        {
                                            // These make sure that the pathfinding would prioritize paths where the boat is around tiles that aren't SEA.

                                            if(current.enumType == TileTypes.SEA && neighbour.enumType != TileTypes.SEA)
                                                tentativeMoveCost += currMP * 2;
                                            else
                                                tentativeMoveCost += currMP;
                                        }

                                    }
                                }
                            }

                            tentativeMoveCost += neighbour.MPCost;

                            // Boats never enter frozen tiles. Patrol boats may enter bridges,
                            // rivers, cities, harbours and sea; other boats only sea and harbours.
                            if (filterBoat)
                            {
                                if (neighbour.isFrozen)
                                {
                                    continue;
                                }
                                else
                                {
                                    if (unit.IsPatrolBoat)
                                    {
                                        if (!(neighbour.Bridge || neighbour.enumType == TileTypes.RIVER || neighbour.enumType == TileTypes.CITY || neighbour.enumType == TileTypes.HARBOUR || neighbour.enumType == TileTypes.SEA))
                                            continue;
                                    }
                                    else
                                    {
                                        if (!(neighbour.enumType == TileTypes.SEA || neighbour.enumType == TileTypes.HARBOUR))
                                            continue;
                                    }
                                }
                            }
                            else
                            {
                                // Embarked units leaving a victory-point port pay a flat 50, plus
                                // 2 × currMP when a unit other than this one stands on the port.
                                // With MaxMP 4 that is 58 extra for a crowded port.
                                if (isVPPort)
                                {
                                    tentativeMoveCost += 50;

                                    if (current.GroundUnit != null)
                                    {
                                        if (current.GroundUnit != unit)
                                        {
                                            // This makes it so to not stay too much time in the harbour tile.

                                            tentativeMoveCost += currMP * 2;
                                        }
                                    }
                                }

                                // Terrain gate for embarked units: unfrozen sea is allowed,
                                // mountains, rivers and marshes need the matching ability, and any
                                // other terrain passes.
                                if (neighbour.enumType == TileTypes.SEA && !neighbour.isFrozen)
                                {
                                    // Do nothing, so the boat would be able to keep moving through the sea.
                                }
                                else if (neighbour.enumType == TileTypes.MOUNTAIN)
                                {
                                    if (!canMoveOverMountains)
                                        continue;
                                }
                                else if (neighbour.enumType == TileTypes.RIVER)
                                {
                                    if (!canMoveOnRivers)
                                        continue;
                                }
                                else if (neighbour.enumType == TileTypes.MARSH)
                                {
                                    if (!canMoveOnMarshes)
                                        continue;
                                }
                            }

                            // Sonar-covered tiles are impassable for every unit costed by the
                            // naval rules, not just expensive; the flag caches the lookup.
                            if (sonarToDetect && (neighbour.isSonarTile || MapGO.sonarDetections.Contains(neighbour.tileGO)))
                            {
                                neighbour.isSonarTile = true;
                                continue;
                            }
                        }
                        else
                        {
                            // Railroad units: visible enemies add 10, neutrals block and allies
                            // add 1. Tiles with rails or built-up terrain cost their MPCost, and
                            // any other tile adds 100, which strongly discourages leaving the
                            // rails without forbidding it.
                            if (isRailroadUnit)
                            {
                                if (neighbour.isVisible)
                                {
                                    if (neighbour.GroundUnit != null)
                                    {
                                        if (neighbour.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                            tentativeMoveCost += 10;
                                        else if (!neighbour.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            tentativeMoveCost += 1;
                                        }
                                    }
                                }

                                if (neighbour.Railroad || neighbour.enumType == TileTypes.CITY || neighbour.enumType == TileTypes.HARBOUR || neighbour.enumType == TileTypes.AIRPORT || neighbour.enumType == TileTypes.TRENCH || neighbour.enumType == TileTypes.FACTORY || neighbour.enumType == TileTypes.REFINERY)
                                {
                                    tentativeMoveCost += neighbour.MPCost;
                                }
                                else
                                {
                                    tentativeMoveCost += 100;
                                }
                            }
                            else
                            {

                                // A destroyed, unfrozen bridge blocks every land unit except a
                                // pontoon bridge unit and records that engineers could open the
                                // way; the flag is only acted on if the whole search fails.
                                if (neighbour.IsBridgeDestroyed && !neighbour.isFrozen && !unit.IsPontoonBridge)
                                {
                                    requiresBridgeTool = true;
                                    continue;
                                }

                                // Tanks and mechanized units pay half cost on roads and plains,
                                // using integer division clamped to at least 1: MPCost 3 costs 1,
                                // MPCost 4 costs 2 and MPCost 1 stays 1. The same formula appears
                                // in the budget walk below and in GetClickedTile.
                                if (filterTank && neighbour.isRoadOrPlain)
                                    tentativeMoveCost += Mathf.Clamp(neighbour.MPCost / 2, 1, neighbour.MPCost);
                                else
                                    tentativeMoveCost += neighbour.MPCost;

                                if (neighbour.enumType == TileTypes.MOUNTAIN)
                                {
                                    if (!canMoveOverMountains)
                                        continue;
                                }
                                else if (neighbour.enumType == TileTypes.MARSH)
                                {
                                    if (!canMoveOnMarshes)
                                        continue;
                                }
                                else if (neighbour.enumType == TileTypes.RIVER && !neighbour.isFrozen)
                                {
                                    // On an unfrozen river, a unit that can use rivers pays 5 more
                                    // for an enemy, is blocked by a neutral and pays 1 for an
                                    // ally, without an isVisible check. On an empty river the cost
                                    // is assigned rather than added, so the step costs the unit's
                                    // current MP in place of the MPCost above.
                                    if (canMoveOnRivers)
                                    {
                                        if (neighbour.GroundUnit != null)
                                        {
                                            if (neighbour.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                                tentativeMoveCost += 5;
                                            else if (!neighbour.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                tentativeMoveCost += 1;
                                            }
                                        }
                                        else
                                            tentativeMoveCost = unit.CurrMP;
                                        
                                    }
                                    else
                                    {

                                        // Units that can't use rivers cross only over an allied
                                        // pontoon bridge unit, where the step cost is reset to 0,
                                        // dropping the MPCost above. Any other river crossing
                                        // needs engineers.
                                        if (neighbour.GroundUnit != null && neighbour.GroundUnit.IsPontoonBridge && neighbour.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                            tentativeMoveCost = 0;
                                        else
                                        {
                                            requiresBridgeTool = true;
                                            continue;
                                        }

                                    }
                                }
                                else if (neighbour.enumType == TileTypes.SEA)
                                {
                                    // Frozen sea is walkable, with tanks and mechanized units
                                    // paying 15 more. On unfrozen sea, from a bridge only another
                                    // bridge can be entered; from elsewhere the unit must already
                                    // be on sea or step onto an intact bridge.
                                    if (neighbour.isFrozen)
                                    {
                                        if (filterTank)
                                            tentativeMoveCost += 15;
                                    }
                                    else
                                    {
                                        // Checking dirrections so not only naval units but also every other type of unit that happens to be around to a bridge, to not be able to pass it, only enter it and then either go back or kill the naval unit that may be around it.
                                        if (current.Bridge)
                                        {
                                            if (neighbour.Bridge)
                                            {
                                                // Do nothing, so the unit would be able to keep moving.
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }else if(current.enumType == TileTypes.SEA ||  (neighbour.Bridge && !neighbour.IsBridgeDestroyed))
                                        {
                                            // Do nothing.
                                        }
                                        else
                                            continue;
                                    }
                                }

                                // Visible unit on open sea: allies add 1, enemies add 5 and
                                // neutrals block.
                                if (neighbour.isVisible)
                                {
                                    if (neighbour.GroundUnit != null)
                                    {
                                        if (neighbour.enumType == TileTypes.SEA && !neighbour.isFrozen)
                                        {
                                            if (neighbour.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                                tentativeMoveCost += 1;
                                            else if (neighbour.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                                tentativeMoveCost += 5;
                                            else
                                                continue;
                                        }
                                        else
                                        {

                                            // Elsewhere, armour obstacles matter only when isNaval
                                            // is set: enemy ones add 5, neutral ones block and
                                            // allied ones add nothing. Other occupied tiles,
                                            // except unfrozen rivers the unit can't use, add 1 for
                                            // allies and 5 for enemies in the first run and 10 for
                                            // either in the second, while neutrals block.
                                            if (neighbour.GroundUnit.IsArmourObstacle & isNaval)
                                            {
                                                if (neighbour.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                                    tentativeMoveCost += 5;
                                                else if (!neighbour.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                                    continue;
                                            }
                                            else if (neighbour.enumType != TileTypes.RIVER || neighbour.enumType == TileTypes.RIVER && (canMoveOnRivers || neighbour.isFrozen))
                                            {
                                                if (neighbour.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                                                {
                                                    if (p_runTime == RunTimes.SECOND)
                                                        tentativeMoveCost += 10;
                                                    else
                                                        tentativeMoveCost += 1;
                                                }
                                                else if (neighbour.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                                {
                                                    if (p_runTime == RunTimes.SECOND)
                                                        tentativeMoveCost += 10;
                                                    else
                                                        tentativeMoveCost += 5;
                                                }
                                                else
                                                    continue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Adds the cost so far. A neighbour is recorded, queued and given a parent
                    // only when first seen or reached more cheaply. Example: cost 7 with the goal
                    // 3.5 world units away gives priority 10.5.
                    tentativeMoveCost += _moveCost[current];

                    // This one checks how far the neighbour is from the goal
                    if (!_moveCost.ContainsKey(neighbour) || tentativeMoveCost < _moveCost[neighbour])
                    {
                        _moveCost[neighbour] = tentativeMoveCost;
                        float priority = tentativeMoveCost + Vector2.Distance(sourcePos, neighbour.tileGO.transform.position);
                        _pQueue.Enqueue(neighbour, priority);
                        _parent[neighbour] = current; 
                        amountOfPlayedTiles++;
                    }
                }
            }

            if (reachedGoal)
            {
                _bestPath.Clear();
                // Follows parents back from the goal and stops at the first tile without a parent
                // entry, the source, so the path excludes the unit's own tile but includes the
                // goal.
                for (; _parent.ContainsKey(current); current = _parent[current])
                {
                    _bestPath.Add(current);
                }

                _bestPath.Reverse();

                // To not fuck up the performance if enemy vps are so far away that the boat would never make it to them anyways.
                if(_bestPath.Count > 100 && isBoat)
                {
                    // A boat route longer than 100 tiles returns with AIpathToVP still empty and
                    // without marking the goal unreachable.
                    return;
                }

                // Copies the route into the unit and flags each allied pontoon bridge unit on it,
                // so it knows others depend on it as a bridge.
                for (int i = 0; i < _bestPath.Count; i++)
                {
                    MapGO.selectedUnitGO.AIpathToVP.Add(_bestPath[i].tileGO);
                    if (_bestPath[i].GroundUnit != null && _bestPath[i].GroundUnit.IsPontoonBridge && _bestPath[i].GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                    {
                        _bestPath[i].GroundUnit.OthersNeedUsAsBridge = true;
                        _bestPath[i].GroundUnit.OthersNeedUsAsBridgeNotArtificially = true;
                    }
                }

                // Only after the first run, and only for units that aren't planes, boats or
                // trains, this walks the path with the unit's current MP to find where it would
                // stop this turn. If that tile holds an allied unit and the stretch doesn't leave
                // a harbour into open sea, the search reruns in SECOND mode. Example: CurrMP 3
                // over plains of MPCost 1 with an ally on the third tile triggers the rerun.
                if (p_runTime == RunTimes.FIRST && !isAirUnit && !isBoat && !isRailroadUnit)
                {
                    int moveCost = 0;
                    bool secondRun = false;
                    bool needsHarbour = false;

                    TileTypes prevTile = TileTypes.NONE;

                    foreach (Tile tile2 in _bestPath)
                    {
                        // needsHarbour is tested before the budget break, so it also counts the
                        // first tile the unit can't afford.
                        if(tile2.enumType == TileTypes.SEA && prevTile == TileTypes.HARBOUR && !tile2.isFrozen)
                        {
                            needsHarbour = true;
                        }


                        if (filterTank && tile2.isRoadOrPlain)
                            moveCost += Mathf.Clamp(tile2.MPCost / 2, 1, tile2.MPCost);
                        else
                            moveCost += tile2.MPCost;

                        // secondRun is only updated for affordable tiles, so after the loop it
                        // reflects the last tile the unit can reach.
                        if (moveCost > MapGO.selectedUnitGO.unit.CurrMP)
                        {
                            break;
                        }

                        if (tile2.tileGO.groundUnitGO != null && tile2.tileGO.groundUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer)
                        {
                            secondRun = true;
                        }
                        else
                        {
                            secondRun = false;
                        }

                        prevTile = tile2.enumType;
                    }

                    if (!needsHarbour && secondRun)
                    {
                        // The second run clears AIpathToVP and rebuilds the route, replacing this
                        // result; it can't recurse again because this block needs RunTimes.FIRST.
                        GetPathToGoal(RunTimes.SECOND);
                        return;
                    }
                }

                return;
            }
        }

        // Reached when the area precheck, the flood fill or A* failed.
        if (!reachedGoal)
        {
            // requiresBridgeTool is set whenever A* skipped a destroyed bridge or an impassable
            // river, so a failed search with such a step asks for engineers.
            if (requiresBridgeTool)
                _engineersNeeded = true;

            // Records the failure: the goal, and the tile of _VPGOfromNeighbourGoal when set, are
            // flagged unreachable until _pathingCount is back at zero. The edit and this unit's ID
            // are noted in fields.
            _pathingCount++;
            _goal.unreachable = true;
            if (_VPGOfromNeighbourGoal != null)
            {
                _VPGOfromNeighbourGoal.tile.unreachable = true;
            }
            _editedReachableData = true;
            _lastUnitIDusingUnreachable = MapGO.selectedUnitGO.unit.ID;

            // Retrying through Move is capped at 15 failures and at the number of enemy victory
            // points, whichever is lower; with 4 enemy victory points the fourth failure stops.
            if (_pathingCount >= 15)
            {
                return;
            }

            if (_pathingCount >= _enemyVPsGO.Count)
            {
                return;
            }
            else
            {
                Move();
                return;
            }
        }
    }

    /// <summary>
    /// Chooses this turn's destination from the route GetPathToGoal stored in AIpathToVP. It finds
    /// the farthest tile the unit can afford with its current MP, then picks the candidate from
    /// listOfpotentialTiles nearest to it, with special handling for ports, commanders, artillery
    /// and AA. The choice goes into MapGO.clickedTile and the unit's GameObject is activated; early
    /// returns skip the activation.
    /// </summary>
    void GetClickedTile()
    {
        // Boats below full HP (GetHPPercent under 1), out of ammo, or under 15% of maximum
        // autonomy stay on their own tile when a harbour is around them. Example: MaxAutonomy 40
        // gives a threshold of 6.
        if(MapGO.selectedUnitGO.unit.Type == "Boat")
        {
            if (MapGO.selectedUnitGO.unit.GetHPPercent(false) < 1 || MapGO.selectedUnitGO.unit.CurrAmmo == 0 || MapGO.selectedUnitGO.unit.CurrAutonomy < MapGO.selectedUnitGO.unit.MaxAutonomy * 0.15f)
            {
                if (MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Harbour"))
                {
                    MapGO.clickedTile = MapGO.selectedUnitGO.tileGO;
                    return;
                }
            }
        }

        int movesToArriveTo = 0;
        GameObject obj = null;

        TileTypes prevTile;

        prevTile = TileTypes.NONE;

        bool breakForced = false;

        TileGO savedPort = null;
        TileGO savedTileGO = null;

        bool tank = MapGO.selectedUnitGO.unit.Type == "Tank" || MapGO.selectedUnitGO.unit.IsMechanized;

        // Planes spend 1 per tile, an embarked unit stepping onto non-sea spends its whole current
        // MP, and tanks pay half on roads and plains. obj and savedTileGO end on the last tile
        // within budget.
        foreach (TileGO tileGO in MapGO.selectedUnitGO.AIpathToVP)
        {
            if (MapGO.selectedUnitGO.unit.Type == "Plane")
            {
                movesToArriveTo++;
            }
            else
            {
                // A harbour followed by sea marks an embarkation point; savedTileGO still holds
                // the harbour from the previous pass, so savedPort becomes that port.
                if (tileGO.tile.enumType == TileTypes.SEA && prevTile == TileTypes.HARBOUR)
                {
                    breakForced = true;
                    savedPort = savedTileGO;
                }

                prevTile = tileGO.tile.enumType;

                if (MapGO.selectedUnitGO.unit.IsOnBoat && tileGO.tile.enumType != TileTypes.SEA)
                {
                    movesToArriveTo += MapGO.selectedUnitGO.unit.CurrMP;
                }
                else if (tank && tileGO.tile.isRoadOrPlain)
                    movesToArriveTo += Mathf.Clamp(tileGO.tile.MPCost / 2, 1, tileGO.tile.MPCost);
                else
                    movesToArriveTo += tileGO.tile.MPCost;
            }

            if (movesToArriveTo > MapGO.selectedUnitGO.unit.CurrMP)
            {
                break;
            }

            obj = tileGO.gameObject;
            savedTileGO = tileGO;
        }

        // If the unit already stands next to that port, it returns without choosing a tile.
        if (breakForced)
        {
            foreach (Tile tile in MapGO.selectedUnitGO.tileGO.tile.neighbours)
            {
                if (tile.tileGO == savedPort)
                {
                    return;
                }
            }
        }
            

        // obj is null when the path is empty or its first tile already exceeds the budget.
        if (obj == null)
        {
            return;
        }

        TileGO tileGO2 = null;
        Dictionary<TileGO, float> dictionary = new Dictionary<TileGO, float>();

        // Candidates are keyed by their distance to the farthest affordable path tile. When an
        // embarkation port is on the route, the first harbour among the candidates is taken and
        // the scan stops, so only candidates before it are ranked.
        foreach (TileGO tileGO3 in MapGO.selectedUnitGO.listOfpotentialTiles)
        {
            if (!dictionary.ContainsKey(tileGO3))
            {
                dictionary.Add(tileGO3, Vector2.Distance(obj.transform.position, tileGO3.transform.position));
            }

            if (breakForced)
            {
                if (tileGO3.tile.enumType == TileTypes.HARBOUR)
                {
                    tileGO2 = tileGO3;
                    break;
                }
            }
        }

        if (dictionary.Count == 0)
        {
            return;
        }

        // Sorted by ascending distance, so the first entry is the candidate nearest the stopping
        // point.
        dictionary = dictionary.OrderBy((KeyValuePair<TileGO, float> x) => x.Value).ToDictionary((KeyValuePair<TileGO, float> x) => x.Key, (KeyValuePair<TileGO, float> x) => x.Value);

        // Units not on a boat take the harbour when embarking. Commanders, artillery with range
        // above 1, and AA, which is matched by FilterType alone because of how || and && group,
        // take the nearest candidate that passes the checks. Everyone else takes the nearest
        // candidate.
        if (breakForced && tileGO2 != null && !MapGO.selectedUnitGO.unit.IsOnBoat)
        {
            MapGO.clickedTile = tileGO2;
        }else if(MapGO.selectedUnitGO.unit.IsCommander || (MapGO.selectedUnitGO.unit.Range > 1 && MapGO.selectedUnitGO.unit.FilterType == "FilterArtillery" ||
            MapGO.selectedUnitGO.unit.FilterType == "FilterAA"))
        {
            foreach (KeyValuePair<TileGO, float> pair in dictionary)
            {
                // These units skip hidden candidates unless they are tanks, skip candidates with
                // enemies within 1 tile unless they are AA, and skip candidates that are or border
                // a hidden enemy victory point.
                if (!(pair.Key.tile.isVisible) && MapGO.selectedUnitGO.unit.Type != "Tank")
                    continue;

                if (MapGO.selectedUnitGO.unit.FilterType != "FilterAA" && AreThereEnemiesAround(pair.Key, 1, false, false))
                    continue;

                if (!(pair.Key.tile.isVisible) && pair.Key.tile.IsVictoryPoint && pair.Key.tile.hasOwnerPlayer && pair.Key.tile.ownerPlayer.isAtWarWithCurrentPlayer)
                    continue;

                bool veto = false;

                foreach (Tile neighbour in pair.Key.tile.neighbours)
                {
                    if (!neighbour.isVisible && neighbour.IsVictoryPoint && neighbour.hasOwnerPlayer && neighbour.ownerPlayer.isAtWarWithCurrentPlayer)
                    {
                        veto = true;
                        break;
                    }
                }

                if (veto)
                    continue;

                MapGO.clickedTile = pair.Key;
                break;
            }

            // Returns without activating the unit if clickedTile is still null after the scan.
            if (MapGO.clickedTile == null)
            {
                return;
            }
        }
        else
        {
            MapGO.clickedTile = dictionary.ElementAt(0).Key;
        }

        // When both the destination and the unit's own tile are in fog of war, quick movement is
        // switched on.
        if (MapGO.clickedTile.isInFogOfWar && MapGO.selectedUnitGO.tileGO.isInFogOfWar)
        {
            PlayerSettings.GetInstance().IsQuickMovement = true;
        }
        
        MapGO.selectedUnitGO.gameObject.SetActive(true);
    }

    /// <summary>
    /// Decides whether a unit should go back to reserve and be redeployed nearer its goal. Immobile
    /// units, missiles and units on victory points never go, and any other unit goes when its
    /// player is flagged for redeployment. Boats, planes and units already at their goal stay, a
    /// unit with no goal goes only when no enemy victory points remain in the distance list, and a
    /// unit whose TotalDistance is below MaxMP stays.
    /// </summary>
    bool ShouldSendUnitBackToReserve(UnitGO p_unitGO)
    {
        if (p_unitGO.unit.MaxMP == 0)
            return false;

        if (p_unitGO.unit.IsMissile)
            return false;

        if (p_unitGO.tileGO.tile.IsVictoryPoint)
            return false;

        if (playerNeedsToRedeployItsUnitsNow == Turns.currPlayer)
            return true;

        if (p_unitGO.unit.Type == "Boat")
            return false;

        if (p_unitGO.unit.Type == "Plane")
            return false;

        if (p_unitGO.goal == p_unitGO.tileGO)
            return false;

        if (p_unitGO.goal == null)
        {
            if (_enemyVPsByDistance.Count == 0)
                return true;

            return false;
        }

        if (p_unitGO.unit.TotalDistance < p_unitGO.unit.MaxMP)
            return false;

        // These two calls run before the path-length check, so they take effect even when the
        // method then returns false.
        p_unitGO.unit.SetRedeploymentTime();
        p_unitGO.unit.TurnToProduce = 0;

        int pathCost = 0;

        foreach (TileGO tileGO in p_unitGO.AIpathToVP)
        {
            pathCost += tileGO.tile.MPCost;
        }

        // Integer division lets only routes costing at least ten times MaxMP continue. Example:
        // MaxMP 5 with pathCost 49 gives 9 and returns false, while pathCost 50 gives 10. MaxMP
        // can't be zero here because of the first guard.
        if (pathCost / p_unitGO.unit.MaxMP < 10)
            return false;

        // selectedUnit is set only around the PrepareSpawningZone call and reset to null right
        // after; the spawnable tile list below is read after this call.
        ReservePanelGO.selectedUnit = p_unitGO.unit;
        ReservePanelGO.instance.PrepareSpawningZone();
        ReservePanelGO.selectedUnit = null;

        // Returns true if any spawnable tile within radius 8 of the goal is both closer to the
        // unit and closer to the goal than the unit is to its goal. Example: a unit 20 units from
        // its goal accepts a tile 12 from the unit and 9 from the goal.
        List<Tile> tilesAroundGoal = StaticClass.GetAllTilesInRadiusAround(p_unitGO.goal.tile, 8);

        float unitToGoalDistance = Vector2.Distance(p_unitGO.tileGO.transform.position, p_unitGO.goal.transform.position);

        foreach (Tile tile in tilesAroundGoal)
        {
            float unitToTileDistance = Vector2.Distance(p_unitGO.tileGO.transform.position, tile.tileGO.transform.position);
            float tileToGoalDistance = Vector2.Distance(tile.tileGO.transform.position, p_unitGO.goal.transform.position);

            if (unitToTileDistance < unitToGoalDistance && tileToGoalDistance < unitToGoalDistance && MapGO.listOfSpawnableTiles.Contains(tile.tileGO))
                return true;
        }

        return false;
    }
}
