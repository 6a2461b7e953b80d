using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public partial class UnitGO : MonoBehaviour
{
    public void CalculateSupplyRoute(bool p_drawSupplyLine = true)
    {
        // This branch covers planes, trains and the simple supply mode. Trains under complex
        // supplies always get 0.
        if (unit.Type == "Plane" || unit.IsTrain || !PlayerSettings.GetInstance().ComplexSupplies)
        {
            if (unit.Type == "Plane" || !PlayerSettings.GetInstance().ComplexSupplies)
            {
                unit.SupplyPercentage = 100f;
                bool hasCarrierNearby = false;
                // A carrier counts for either plane kind. A catapult ship counts only for catapult
                // planes. Either one must be an allied unit on a sea tile within one tile.
                if (unit.IsCatapultPlane || unit.CanBeRefueledOnCarrier)
                {
                    foreach (Tile neighbour in StaticClass.GetAllTilesInRadiusAround(tileGO.tile, 1))
                    {
                        if (neighbour.enumType == TileTypes.SEA && neighbour.GroundUnit != null && neighbour.GroundUnit.OwnerPlayer != null && unit.OwnerPlayer.IsAlliedWith(neighbour.GroundUnit.OwnerPlayer))
                        {
                            if (neighbour.GroundUnit.IsCarrier)
                            {
                                hasCarrierNearby = true;
                            }
                            else if (neighbour.GroundUnit.CanCatapultPlanes && unit.IsCatapultPlane)
                            {
                                hasCarrierNearby = true;
                            }
                        }
                    }
                }
                // Planes get full supply only next to an airport, a reinforcement tile or a
                // qualifying ship. Otherwise they get 0.
                if (unit.Type == "Plane")
                {
                    if (MapGO.IsThereACertainTileAround(tileGO, "Airport") || hasCarrierNearby || MapGO.IsThereACertainTileAround(tileGO, "Reinforcement"))
                    {
                        unit.SupplyPercentage = 100f;
                    }
                    else
                    {
                        unit.SupplyPercentage = 0f;
                    }
                }
                unit.SupplyPercentage *= CalculateSupplyEncirclement();
            }
            else
            {
                unit.SupplyPercentage = 0f;
            }
            unit.SupplyPercentage = Mathf.Clamp(unit.SupplyPercentage, 0f, 100f);
            if (unit.OwnerPlayer != null && unit.OwnerPlayer.HasActivePolicy(Policies.Type.Organized_supplyLines))
            {
                // The policy adds half, rounded to even, and the clamp caps the result. For
                // example, 80 becomes 120, which is clamped to 100.
                unit.SupplyPercentage += (int)Math.Round(unit.SupplyPercentage * 0.5f);
            }
            unit.SupplyPercentage = Mathf.Clamp(unit.SupplyPercentage, 0f, 100f);
            return;
        }
        // Destroyer, Cruiser and Battleship should get 100% supply while next to harbour
        else if (unit.Type == "Boat")
        {
            // Boats are supplied only next to a harbour or reinforcement tile, or, for patrol
            // boats, next to a city or town. Otherwise they get 0 with no policy bonus.
            if (MapGO.IsThereACertainTileAround(tileGO, "Harbour") || MapGO.IsThereACertainTileAround(tileGO, "Reinforcement") || (unit.IsPatrolBoat && (MapGO.IsThereACertainTileAround(tileGO, "City") || MapGO.IsThereACertainTileAround(tileGO, "Town"))))
            {
                unit.SupplyPercentage = 100f;
                unit.SupplyPercentage *= CalculateSupplyEncirclement();
                if (unit.SupplyPercentage < 0)
                {
                    unit.SupplyPercentage = 0;
                }
                if (unit.OwnerPlayer != null && unit.OwnerPlayer.HasActivePolicy(Policies.Type.Organized_supplyLines))
                {
                    unit.SupplyPercentage += (int)Math.Round(unit.SupplyPercentage * 0.5f);
                }
                unit.SupplyPercentage = Mathf.Clamp(unit.SupplyPercentage, 0f, 100f);
                return;
            }
            else
            {
                unit.SupplyPercentage = 0;
                return;
            }
        }

        // The isAlliedWithGivenPlayer and isAtWarWithGivenPlayer flags read during the search only
        // hold for this unit's owner after this cache step.
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            player.CacheAllianceAndWarForGivenPlayer(unit.OwnerPlayer);
        }
        Vector3 unitsTileAbsolutePosition = tileGO.transform.position;
        int width = GameData.GetInstance().map.SizeX, height = GameData.GetInstance().map.SizeY;
        Tile[,] tempMapTable = GameData.GetInstance().map.TilesTable;

        // STEP 1, SEARCH FOR ALL SUPPLY TILES NEAR THE UNIT
        List<KeyValuePair<float, TileGO>> VPandSupplyDepots = new List<KeyValuePair<float, TileGO>> { };

        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < height; ++j)
            {
                Tile thatTile = tempMapTable[i, j];
                thatTile.SetupForAStar();
                // A very large start cost marks a tile as unreached, so any real path cost is
                // smaller. Adding a penalty of up to 100 to it still fits in an int without
                // overflowing.
                thatTile.cost = 1073741823; // Fixes AI sometimes not being able to supply
                if (thatTile.IsValidSupplySource())
                {
                    float distanceFromTheUnit = Vector2.Distance(unitsTileAbsolutePosition, thatTile.tileGO.transform.position);
                    VPandSupplyDepots.Add(new KeyValuePair<float, TileGO>(distanceFromTheUnit, thatTile.tileGO));
                }
            }
        }
        // Only the 35 sources closest in straight-line distance are considered as targets. Each
        // search step still runs over every tile.
        VPandSupplyDepots.Sort(delegate(KeyValuePair<float, TileGO> a, KeyValuePair<float, TileGO> b) { return a.Key.CompareTo(b.Key); });
        if (VPandSupplyDepots.Count > 35)
        {
            VPandSupplyDepots = VPandSupplyDepots.Take(35).ToList(); //seems like 18 is the bare minimum for all supplies to work
        }
        List<TileGO> userFriendlyVPandSupplyDepots = VPandSupplyDepots.Select(kvp => kvp.Value).ToList();

        // STEP 2, GET SUPPLIES TO THE UNIT. THIS IS USING THE VERSION OF DIJKSTRA'S ALGORITHM CALLED THE BUCKET QUEUE OR DIAL'S ALGORITHM.
        // HERE THE SPEED PENALTY IS DIRECTLY CALCULATED IN THE COST OF PASSING THROUGH THE TILE

        Queue<Tile>[] buckets = new Queue<Tile>[100]; // Supply has cap of 100. Queue allows to take unsorted nodes out in order and in O(1) time.
        byte numOfBuckets = (byte)buckets.Count();
        for (byte i = 0; i < numOfBuckets; i++)
        {
            buckets[i] = new Queue<Tile>();
        }

        Tile beginning = tileGO.tile; // The unit is the beginning! Everything happens from the unit.
        beginning.cost = beginning.GetTileSuppliesPenalty(unit);
        int minimum_cost = beginning.cost;
        // The starting tile's penalty is used directly as a bucket index, so it has to lie within
        // 0-99.
        buckets[beginning.cost].Enqueue(beginning);

        while (true) // Repeat until all the nodes are dealt with.
        {
            // Only costs below 99 are ever enqueued, so bucket 99 is always empty and the search
            // can stop here.
            if (minimum_cost >= 99) // Supply has cap of 100. 99 Allows to skip one useless iteration.
                break;

            while (buckets[minimum_cost].Count == 0) // Find the next non-empty bucket.
            {
                minimum_cost++;
                if (minimum_cost > 99) // If nothing left that can have supply, than break.
                    break;
            }
            if (minimum_cost > 99)
                break;

            Tile closest_node = buckets[minimum_cost].Dequeue(); // Pop the first thing from the queue in O(1) time.
            closest_node.OnQueue = false;

            for (byte i = 0; i != closest_node.amountOfNeighbours; i++) // Go through neighbours of the closest node.
            {
                int penalty_cost = 0;
                Tile neighbour_node = closest_node.neighbours[i];

                if (neighbour_node.IsVictoryPoint && neighbour_node.ownerPlayer != null && !neighbour_node.ownerPlayer.isAlliedWithGivenPlayer) // Do not go through enemy supply depots.
                {
                    penalty_cost = 100;
                }
                else
                {
                    penalty_cost = neighbour_node.GetTileSuppliesPenalty(unit); // Calculate the cost fo passing through the Node
                    if (neighbour_node.terrainOwner != null)
                    {
                        if (neighbour_node.terrainOwner.isAtWarWithGivenPlayer) // Add cost for going through enemy territory.
                        {
                            // On enemy territory a tile with no penalty costs its MPCost instead,
                            // and a tile that has one pays double. For example, 4 becomes 8.
                            if (penalty_cost == 0)
                            {
                                penalty_cost += neighbour_node.MPCost;
                            }
                            else
                            {
                                penalty_cost *= 2;
                            }
                        }
                        else if (!neighbour_node.terrainOwner.isAlliedWithGivenPlayer)
                        {
                            // Territory owned by a player who is neither allied nor at war blocks
                            // the route entirely.
                            penalty_cost = 100;
                        }
                    }
                    if (penalty_cost < 99)
                    {
                        if (neighbour_node.IsBridgeDestroyed || neighbour_node.enumType == TileTypes.MOUNTAIN || (neighbour_node.enumType == TileTypes.SEA && !neighbour_node.Bridge && !neighbour_node.isFrozen)) // Impassible without the bridge.
                        {
                            penalty_cost = 100;
                        }
                        else if (neighbour_node.enumType == TileTypes.RIVER && !neighbour_node.isFrozen) // Can't pass rivers.
                        {
                            // A non-frozen river is only crossed where a ground unit stands and is
                            // not a visible non-allied unit. An empty river tile blocks the route.
                            if (neighbour_node.tileGO.groundUnitGO == null || (neighbour_node.isVisible && !neighbour_node.tileGO.groundUnitGO.unit.OwnerPlayer.isAlliedWithGivenPlayer)) // If there is an enemy visible unit, than obstacle!
                            {
                                penalty_cost = 100;
                            }
                        }
                        // A visible non-allied ground unit blocks the route, even on passable
                        // terrain.
                        if (penalty_cost < 99 && neighbour_node.isVisible && neighbour_node.tileGO.groundUnitGO != null && !neighbour_node.tileGO.groundUnitGO.unit.OwnerPlayer.isAlliedWithGivenPlayer)
                        {
                            penalty_cost = 100;
                        }
                    }
                }

                int thisPenaltyForReachingNeighbour = closest_node.cost + penalty_cost; // Penalty for reching neighbour is the length of path to the neighbour + the speed penalty of passing through that tile

                // Both conditions are needed. Anything costing 99 or more would leave at most 1%
                // supply and is never expanded, and a neighbour is only updated when this path is
                // cheaper than the best one found so far.
                if (thisPenaltyForReachingNeighbour < 99 && thisPenaltyForReachingNeighbour < neighbour_node.cost) // Since Supply has cap of 100, than we don't need to go any further.
                {
                    neighbour_node.cost = thisPenaltyForReachingNeighbour; // Add Supply Cost to Neighbours
                    neighbour_node.parent = closest_node; // Path Stuff

                    if (!neighbour_node.OnQueue)
                    {
                        buckets[thisPenaltyForReachingNeighbour].Enqueue(neighbour_node);
                        closest_node.OnQueue = true;
                    }
                }
            }
        }

        float currentNearest = 100;
        Tile nearestTargetNode = null;
        Tile currentTargetNode; // The node we are currently looking at
        int num = userFriendlyVPandSupplyDepots.Count;
        int pathLength;

        List<SupplyRouteData> ListOfSorts = new List<SupplyRouteData> { };

        for (short i = 0; i < num; i++)
        {
            currentTargetNode = userFriendlyVPandSupplyDepots[i].tile;
            pathLength = 0;
            // Removes the depot tile's own MPCost, which was added when the search reached it, and
            // never lets the cost go below 0. For example, 12 - 3 = 9. Depots the search never
            // reached keep a huge cost and end up at 0% supply.
            currentTargetNode.cost = Mathf.Clamp(currentTargetNode.cost - currentTargetNode.MPCost, 0, currentTargetNode.cost);
            if (currentTargetNode.enumType == TileTypes.AIRPORT)
            {
                // A working airport costs 50 extra, so one reached at 20 gives 30%. An airport
                // with low-production turns is set to 99, which leaves at most 1%.
                if (currentTargetNode.NumberOfTurnsAtLowProd == 0) // No point of taking an airport that will give no supplies
                {
                    currentTargetNode.cost += 50; // Airport is worse than normal supply depot
                }
                else
                {
                    currentTargetNode.cost = 99;
                }
            }
            else if (currentTargetNode.GroundUnit == null || !currentTargetNode.GroundUnit.IsSupplyDepot || !currentTargetNode.GroundUnit.OwnerPlayer.isAlliedWithGivenPlayer)
            {
                // Sources other than allied supply-depot units cost 70 extra when they are in low
                // production, are a small harbour or are a village.
                if (currentTargetNode.NumberOfTurnsAtLowProd != 0 || currentTargetNode.Name.Contains("SmallHarbour") || currentTargetNode.Name.ToLower().Contains("village"))
                {
                    currentTargetNode.cost += 70;
                }
            }
            Tile temp = currentTargetNode;
            HashSet<Unit> listOfPlayerUnits = new HashSet<Unit> { };
            // Walks the parent chain from the depot back to the unit. It is capped at 100 steps,
            // and the step count becomes the path length. A depot with no parent gets length 0.
            for (byte tilesPath = 0; tilesPath < 100; tilesPath++) // THIS IS SUPPOSED TO BE WHILE TRUE LOOP, BUT IS REPLACED WITH FOR TO GET AROUND INFINITE LOOP
            {
                if (temp.parent == null)
                {
                    break;
                }
                pathLength++;
                for (byte n = 0; n < temp.amountOfNeighbours; n++) // THIS IS UNIT SNIPING ON THE WAY
                {
                    Tile pathNeighbour = temp.neighbours[n];
                    // Counts each distinct at-war mobile unit next to the route once, excluding
                    // the unit's own tile, commanders and trains.
                    if (pathNeighbour != tileGO.tile && pathNeighbour.GroundUnit != null && !pathNeighbour.GroundUnit.IsCommander && pathNeighbour.GroundUnit.MaxMP > 0 && !pathNeighbour.GroundUnit.IsTrain && pathNeighbour.GroundUnit.OwnerPlayer.isAtWarWithGivenPlayer && !listOfPlayerUnits.Contains(pathNeighbour.GroundUnit))
                    {
                        listOfPlayerUnits.Add(pathNeighbour.GroundUnit);
                    }
                }
                temp = temp.parent;
            }

            // Each enemy unit flanking the route adds 10. For example, two units make it 20.
            currentTargetNode.cost += listOfPlayerUnits.Count * 10;

            ListOfSorts.Add(new SupplyRouteData(currentTargetNode, currentTargetNode.cost, pathLength));

            if (currentTargetNode.cost < currentNearest)
            {
                currentNearest = currentTargetNode.cost;
                nearestTargetNode = currentTargetNode;
            }
        }

        if (ListOfSorts.Count == 0)
        {
            unit.SupplyPercentage = 0f;
            return;
        }

        // Sorted by cost first, then by path length, so the first entry is the cheapest route.
        ListOfSorts = ListOfSorts.OrderBy(x => x.supplyAmount).ThenBy(x => x.pathLength).ToList();

        SupplyRouteData furthestBest = ListOfSorts.First();
        int supplyDifference = 10;
        float furtherJourneyModifier = 0.5f;

        for (byte i = 0; i < ListOfSorts.Count; i++)
        {
            foreach (SupplyRouteData route in ListOfSorts)
            {
                // Switches to a route that is less than half as long if it costs at most 10 more.
                // For example, a best route of cost 30 and length 20 gives way to one of cost 38
                // and length 8. The outer loop repeats the scan, so switches can chain.
                if (route.supplyAmount < furthestBest.supplyAmount || (route.pathLength < furthestBest.pathLength * furtherJourneyModifier && route.supplyAmount <= furthestBest.supplyAmount + supplyDifference))
                {
                    furthestBest = route;
                    break;
                }
            }
        }

        nearestTargetNode = furthestBest.sourceTile;
        // Supply is 100 minus the route cost. For example, a cost of 25 gives 75%.
        unit.SupplyPercentage = Mathf.Clamp(100f - nearestTargetNode.cost, 0f, 100f);
        supplyLine = new List<TileGO>();
        Tile temp2 = nearestTargetNode;

        // Any non-allied ground unit standing on the chosen route cuts supply to 0, but the line
        // is still built.
        for (; temp2 != null;)
        {
            if (temp2.GroundUnit != null && !temp2.GroundUnit.OwnerPlayer.isAlliedWithGivenPlayer)
            {
                unit.SupplyPercentage = 0f;
            }
            supplyLine.Add(temp2.tileGO); // List will be drawn later
            temp2 = temp2.parent;
        }

        // The chain runs from the depot to the unit. Reversing it makes the drawn line start at
        // the unit.
        supplyLine.Reverse();

        if (unit.SupplyPercentage < 50f)
        {
            if (unit.OwnerPlayer.IsComputer)
            {
                AI.instance.supplyDepotNeeded = true;
            }
        }

        // The order here is encirclement, then the policy bonus, then rain, then the clamp. For
        // example, 60 × 0.5 = 30, plus 15 = 45, and rain × 0.8 gives 36.
        unit.SupplyPercentage *= CalculateSupplyEncirclement();
        if (unit.OwnerPlayer != null && unit.OwnerPlayer.HasActivePolicy(Policies.Type.Organized_supplyLines))
        {
            unit.SupplyPercentage += (int)Math.Round(Mathf.Abs(unit.SupplyPercentage * 0.5f));
        }

        if (Turns.isRaining)
        {
            if (GameData.GetInstance().map.IsWinter && GameData.GetInstance().map.AllowSnowInWinter)
            {
                unit.SupplyPercentage *= 0.7f;
            }
            else
            {
                unit.SupplyPercentage *= 0.8f;
            }
        }
        unit.SupplyPercentage = Mathf.Clamp(unit.SupplyPercentage, 0f, 100f);

        if (p_drawSupplyLine)
        {
            DrawSupplyLine();
        }
    }

    float CalculateSupplyEncirclement()
    {
        float seenEnemyUnits = 0;
        float availableTiles = 0;
        foreach (Tile neighbour in tileGO.tile.neighbours)
        {
            if (unit.Type == "Plane")
            {
                // Planes count every neighbour, but only enemy fighter planes that can deal air
                // damage.
                if (neighbour.tileGO.airUnitGO != null && unit.OwnerPlayer.IsAtWarWith(neighbour.tileGO.airUnitGO.unit.OwnerPlayer) && neighbour.tileGO.airUnitGO.unit.AirDamage > 0 && neighbour.tileGO.airUnitGO.unit.FilterType == "FilterFighter")
                {
                    seenEnemyUnits++;
                }
                availableTiles++;
            }
            else
            {
                if (neighbour.tileGO.groundUnitGO != null && unit.OwnerPlayer.IsAtWarWith(neighbour.tileGO.groundUnitGO.unit.OwnerPlayer) && !neighbour.tileGO.groundUnitGO.unit.IsCommander && !neighbour.tileGO.groundUnitGO.unit.IsTrain && neighbour.tileGO.groundUnitGO.unit.MaxMP > 0)
                {
                    seenEnemyUnits++;
                }
                if (unit.Type == "Boat")
                {
                    if (neighbour.enumType == TileTypes.SEA)
                    {
                        availableTiles++;
                    }
                    else if (neighbour.enumType == TileTypes.RIVER && unit.CanMoveOnRivers())
                    {
                        availableTiles++;
                    }
                }
                else if (tileGO.tile.enumType == TileTypes.HARBOUR)
                {
                    // A unit in a harbour does not count rivers, mountains or tiles with an intact
                    // bridge.
                    if (neighbour.enumType != TileTypes.RIVER && (!neighbour.Bridge || neighbour.IsBridgeDestroyed) && neighbour.enumType != TileTypes.MOUNTAIN)
                    {
                        availableTiles++;
                    }
                    // harbours ignore sea and river tiles
                }
                else // all other tiles
                {
                    // On other tiles, land counts unless it is a river or a mountain, and so does
                    // any tile with an intact bridge.
                    if ((neighbour.Bridge && !neighbour.IsBridgeDestroyed) ||
                        (neighbour.enumType != TileTypes.RIVER && neighbour.enumType != TileTypes.MOUNTAIN && neighbour.enumType != TileTypes.SEA))
                    {
                        availableTiles++;
                    }
                }
            }
        }
        // With no usable neighbour, a single enemy cuts supply completely. Otherwise it is
        // untouched.
        if (availableTiles == 0)
        {
            return seenEnemyUnits > 0 ? 0f : 1f;
        }
        // Encirclement is the share of usable neighbours held by enemies. For example, 2 enemies
        // among 6 usable neighbours give 1 - 2/6 ≈ 0.67. Enemies on unusable tiles still count, so
        // the result is clamped.
        return Mathf.Clamp(1f - (seenEnemyUnits / availableTiles), 0f, 1f);
    }
    private void DrawSupplyLine()
    {
        // Only one supply line exists at a time, so the previous one is destroyed first.
        if (UIManager.instance.supplyLine)
        {
            Destroy(UIManager.instance.supplyLine);
        }
        UIManager.instance.supplyLine = new GameObject();

        var line = Instantiate(Resources.Load<LineRenderer>("Line"), UIManager.instance.supplyLine.transform);
        line.positionCount = supplyLine.Count;

        for (int i = 0; i < supplyLine.Count; ++i)
        {
            line.SetPosition(i, supplyLine[i].transform.position);
        }

        // An unsupplied route is drawn in a separate colour. Otherwise the prefab's colours are
        // kept.
        if (unit.SupplyPercentage <= 0f)
        {
            Color supplyColour = new Color(0.64150943f, 0.15432537f, 0.15432537f, 1f);
            line.startColor = supplyColour;
            line.endColor = supplyColour;
        }
    }
    public void KillUnit(bool p_sendRPC, bool p_animateDeath)
    {
        UIManager.instance.hoverUnitUI.Close();

        try
        {
            // The shrink animation and the destroy use the same 0.75 s. If either throws, none of
            // the bookkeeping below runs.
            LeanTween.scale(gameObject, Vector3.zero, 0.75f);
            Destroy(gameObject, 0.75f);
        }
        catch
        {
            return;
        }

        // Buildings and convoys that arrived are not counted as losses.
        if (unit.FilterType != "FilterBuilding" && !_convoyArrived) //do not count as a kill if its a building
        {
            unit.OwnerPlayer.TotalUnitsLost++;
            unit.OwnerPlayer.TurnUnitsLost++;
        }

        if (unit.IsKillGoal)
        {
            GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled[unit] = true;
            MapGO.CheckIfEndOfScenario();
        }

        if (unit.IsPartisans && unit.OwnerPlayer != null)
        {
            unit.OwnerPlayer.NumberOfPartisansLost++;
        }

        // When an air unit and a ground unit share the tile, the survivor is shown again and the
        // two-unit indicators are hidden.
        if (tileGO.groundUnitGO != null && tileGO.airUnitGO != null) //if there is an air unit and ground unit, than the the other one has to be enabled
        {
            tileGO.groundUnitGO.twoUnitsIndicatorGO.SetActive(false);
            tileGO.airUnitGO.twoUnitsIndicatorGO.SetActive(false);
            if (unit.Type == "Plane")
            {
                tileGO.groundUnitGO.gameObject.SetActive(true);
            }
            else
            {
                tileGO.airUnitGO.gameObject.SetActive(true);
            }
        }

        if (unit.Type == "Plane")
        {
            tileGO.airUnitGO = null;
            tileGO.tile.AirUnit = null;
        }
        else if (!unit.IsMine)
        {
            tileGO.groundUnitGO = null;
            tileGO.tile.GroundUnit = null;
        }

        // IsDead makes the rest of this method run only once per unit.
        if (!unit.IsDead)
        {
            if (p_sendRPC)
            {
                Turns.instance.Execute_RPC("RPC_KillUnit", "O", unit.ID, unit.OwnerName, p_animateDeath, _surrendered);
            }

            if (!unit.IsMine && !unit.IsArmourObstacle && !_convoyArrived)
            {
                // In a room, only the client that sends the RPC records the stat, so it is counted
                // once.
                if (!PhotonNetwork.InRoom || (PhotonNetwork.InRoom && p_sendRPC))
                {
                    if (unit.OwnerPlayer != null && !unit.OwnerPlayer.IsComputer && GameData.GetInstance().ironManMode)
                    {
                        SteamManager.instance.AddPlayerStat("Most units lost", 1);
                    }
                }
            }

            if (p_animateDeath)
            {
                if (!tileGO.isInFogOfWar && CameraGO.instance.IsWithinFOV(transform.position))
                {
                    GameObject explosionPrefab = Resources.Load<GameObject>("Explosion");
                    GameObject gameObject = Instantiate(explosionPrefab);
                    gameObject.transform.position = new Vector3(base.gameObject.transform.position.x, base.gameObject.transform.position.y, base.gameObject.transform.position.z - 5f);
                }
            }

            CheckAchievements();
            if (unit.IsCoreUnit)
            {
                UIManager.instance.RefreshCoreUnits();
            }

            // handle reset of max purchased units here
            if (!unit.PermanentDeath && unit.MaxPurchaseTime > 0 && unit.OwnerPlayer.PurchasedUnits.ContainsKey(unit.Name) && unit.OwnerPlayer.PurchasedUnits[unit.Name] > 0)
            {
                // Frees one purchase slot so the unit type can be bought again, unless its death
                // is permanent.
                unit.OwnerPlayer.PurchasedUnits[unit.Name] -= 1;
            }

            unit.OwnerPlayer.RemoveUnit(unit, false);

            int manpowerReturned = unit.manpowerCost;
            // Manpower refund is 30%, truncated, so a cost of 25 returns 7. Surrender, capture and
            // realistic planes with no autonomy left refund nothing.
            if (_surrendered || _captured || (PlayerSettings.GetInstance().RealisticPlanes && unit.Type == "Plane" && unit.CurrAutonomy == 0)) //in case of surrender or being killed realistic planes that, by default, don't get manpower back
            {
                manpowerReturned = 0;
            }
            else
            {
                manpowerReturned = (int)(manpowerReturned * 0.3f);
            }

            unit.OwnerPlayer.AddManpower(manpowerReturned, false);

            // The fog and selection are reset only for a human player's selected unit.
            if (MapGO.selectedUnitGO == this && !unit.OwnerPlayer.IsComputer)
            {
                RemoveFogOfWarAroundUnit();
                MapGO.instance.UnselectUnit();
            }

            if (_surrendered)
            {
                new Notification(NotificationTypes.UNIT_SURRENDERED, unit.OwnerPlayer.Name, tileGO.transform.position.x, tileGO.transform.position.y, unit.GetUnitName(), unit.IsCoreUnit);
                // A captured unit joins the current player only if it is from another country, is
                // not infantry and is not cavalry. In a campaign it also needs a free core slot.
                // With no free slot, the unit's cost is paid instead.
                if (_captured) //capture enemy unit
                {
                    //first check if the unit captured is a valid unit to be pushed back into our pool
                    if (unit.Country != Turns.currPlayer.Country && unit.FilterType != "FilterInfantry" && !unit.IsCavalry)
                    {
                        //then make sure that the unit is either not part of our core units, or if it is, make sure that we still have spots for core units.
                        if (!GameData.GetInstance().map.IsCampaign || (GameData.GetInstance().map.IsCampaign && Turns.currPlayer.CountCurrCoreUnits() < StaticClass.GetMaxCoreUnitsNumber(Turns.currPlayer)))
                        {
                            // reset upgrades if captured
                            unit.IsReserve = true;
                            // A captured unit comes back as a reserve unit with no XP, 30 HP and
                            // no hero.
                            unit.XP = 0;
                            unit.CurrHP = 30;
                            unit.Hero = null;
                            unit.OwnerPlayer = Turns.currPlayer; //we do this so the UI knows which player to push the unit to / needs to be done outside of the main capture method as we need to set the owner before executing the RPC (likely?)
                            unit.OwnerName = unit.OwnerPlayer.Name;
                            unit.IsDead = false; //we set this false so that the UI knows not to destroy the unit, which was our intention when capturing the unit anyway. 
                            unit.HasAttacked = false;
                            unit.ActionPoints = 0;
                            if (GameData.GetInstance().map.IsCampaign && !unit.OwnerPlayer.IsComputer)
                            {
                                unit.IsCoreUnit = true;
                            }
                            else
                            {
                                unit.IsCoreUnit = false;
                            }
                            Turns.currPlayer.AddUnit(unit, p_sendRPC);
                            UIManager.instance.RefreshCoreUnits();
                        }
                        else if (GameData.GetInstance().map.IsCampaign && Turns.currPlayer.CountCurrCoreUnits() >= StaticClass.GetMaxCoreUnitsNumber(Turns.currPlayer))
                        {
                            //if we cant actually add the unit to the player (due to a full reserve bank), then we receive the money bonus as a replacement...
                            Turns.currPlayer.AddMoney(unit.Cost, false);
                        }
                    }
                    ReservePanelGO.instance.CheckNotificationForUnitsWeCanDeploy();
                }
            }
            else if (!_convoyArrived && !_missileArrived)
            {
                NotificationTypes notificationType = NotificationTypes.UNIT_KILLED;
                if (unit.Type == "Plane")
                {
                    notificationType = NotificationTypes.UNIT_SHOT_DOWN;
                }
                else if (unit.Type == "Boat")
                {
                    if (unit.IsMine)
                    {
                        notificationType = NotificationTypes.UNIT_BLEW_UP;
                    }
                    else
                    {
                        notificationType = NotificationTypes.UNIT_SUNK;
                    }
                }
                else if (unit.FilterType == "FilterBuilding")
                {
                    notificationType = NotificationTypes.UNIT_DESTROYED;
                }
                new Notification(notificationType, unit.OwnerPlayer.Name, tileGO.transform.position.x, tileGO.transform.position.y, unit.GetUnitName(), unit.IsCoreUnit);
            }

            CheckAchievements();
            CheckEventTrigger();
        }

        // A captured unit keeps IsDead false, so it is not destroyed as a dead unit.
        if (!_captured)
        {
            unit.IsDead = true;/* CHECK COMMENT A FEW LINES ABOVE */
        }
    }

    void CheckEventTrigger() // Never let this get nested in for loops for the love of god!
    {
        // In realtime multiplayer only the master client fires events, so each one runs once.
        if (StaticClass.IsRealtimeMultiplayer() && !PhotonNetwork.IsMasterClient)
        {
            return; // Do not process events in Realtime multiplayer in the case on non-host
        }

        foreach (Event eventName in GameData.GetInstance().map.Events)
        {
            // Every event watching for this unit's ID fires, not just the first one.
            if (eventName.CheckType == CheckTypes.UNIT_DESTROYED && eventName.CheckUnitID == unit.ID)
            {
                Turns.instance.ProcessSingleEvent(eventName, null);
            }
        }
    }
    public void MoveUnitToTile()
    {
        // Clicks are ignored while the game is paused.
        if (Time.timeScale == 0)
            return;

        // The target must be a reachable tile. It cannot be the unit's own tile or a tile holding
        // a targeted unit.
        if (MapGO.clickedTile == tileGO || !listOfpotentialTiles.Contains(MapGO.clickedTile) || MapGO.listOfTargetedUnit.Contains(MapGO.clickedTile.gameObject))
            return;

        Destroy(UIManager.instance.unitMovePath);
        // Reactivated because the unit's object may be hidden while it shares a tile with another
        // unit.
        gameObject.SetActive(true);
        GetPathToTile(MapGO.clickedTile.tile, false, false);
        StartCoroutine(CR_MoveUnitToAllTilesOfItsPath());
    }
}
