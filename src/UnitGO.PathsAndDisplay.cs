/*
 * Works out which tiles a unit may move to, draws the path the player picks, builds the unit's
 * counter graphics and shows brief floating feedback for damage, level-ups, XP, fuel and ammo.
 * ShowPotentialPaths rebuilds listOfpotentialTiles with a breadth-first search over
 * Tile.neighbours bounded by the unit's CurrMP, writing a cost and a zone-of-control flag onto
 * each Tile it reaches. It then filters the result by occupant and terrain. ShowMovementPath reads
 * that list and draws a hovered path only when it ends on one of those tiles. Each Display method
 * sends an RPC first, then shows its effect locally only when the unit is visible, the camera is
 * zoomed in and the point is on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public partial class UnitGO : MonoBehaviour
{
    /// <summary>
    /// Display the unit's movement path.
    /// </summary>
    void ShowMovementPath(List<TileGO> p_tileGOs)
    {
        // Drawing needs a computed set of reachable tiles and a non-empty path whose last tile is
        // in that set; otherwise any path already on screen is removed so a stale line does not
        // linger over an unreachable tile.
        if (listOfpotentialTiles.Count == 0 || p_tileGOs.Count == 0 || !listOfpotentialTiles.Contains(p_tileGOs.Last()))
        {
            GameObject.Destroy(UIManager.instance.unitMovePath);
            return;
        }

        // The previous path object is destroyed before a new container replaces the reference, so
        // UIManager keeps a single path object at a time.
        GameObject.Destroy(UIManager.instance.unitMovePath);

        // Both line renderers below are parented to this container, so destroying it on the next
        // call removes the whole path at once.
        UIManager.instance.unitMovePath = new GameObject("Unit movement path"); 
        Transform unitPathTrans = UIManager.instance.unitMovePath.transform;

        LineRenderer movementLine_prefab = Resources.Load<LineRenderer>("Line movement");

        // The unit's own tile is prepended so the line starts at the unit. This changes the
        // caller's list in place: a three-tile path becomes four points.
        p_tileGOs.Insert(0, this.tileGO);

        int listLength = p_tileGOs.Count;

        Vector3[] positionsForLine = new Vector3[listLength];

        LineRenderer normalMovementLine = Instantiate<LineRenderer>(movementLine_prefab, unitPathTrans);
        normalMovementLine.positionCount = listLength;
        normalMovementLine.transform.position = p_tileGOs[0].transform.position;

        for (int i = 0; i < listLength; i++)
        {
            positionsForLine[i] = p_tileGOs[i].gameObject.transform.position;
        }

        normalMovementLine.SetPositions(positionsForLine);

        // Because the path was required to be non-empty and the unit tile was prepended,
        // listLength is at least 2 at this point.
        if (listLength > 1)
        {
            LineRenderer movementLine_prefab_end = Resources.Load<LineRenderer>("Line movement end");

            LineRenderer endMovementLine = Instantiate<LineRenderer>(movementLine_prefab_end, unitPathTrans);
            endMovementLine.transform.position = p_tileGOs[listLength - 1].gameObject.transform.position;

            // Both points of the end renderer sit on the destination, so it draws as a marker at
            // the final tile rather than as a segment.
            endMovementLine.SetPosition(0, endMovementLine.transform.position);
            endMovementLine.SetPosition(1, endMovementLine.transform.position);
        }

    }

    /// <summary>
    /// This method shows all the available paths for that unit (computes the tiles wherein it is allowed to move to with his move points)
    /// </summary> 
    public void ShowPotentialPaths()
    {
        // Cleared first, so every early return below leaves an empty list, which in turn makes
        // ShowMovementPath draw nothing.
        listOfpotentialTiles.Clear();

        // In realtime multiplayer, when the current player is human and the unit belongs to
        // another username, the method stops before touching the map highlights or targets.
        if (StaticClass.IsRealtimeMultiplayer())
        {
            if (!Turns.currPlayer.IsComputer && this.unit.OwnerPlayer.Nickname != PlayerSettings.GetInstance().Username)
            {
                return;
            }
        }

        //Below the code that you want to be executed no matter the conditions below
        MapGO.instance.DestroyPotentialTilesAboveMap();
        // Targets are shown before the movement checks, so a unit that cannot move any more still
        // shows what it can attack.
        ShowPotentialTargets();

        //At the end of the day this line covers all of the special cases such as if the unit 1) has no move left, 2) has already moved twice, 3) if it's a planned unit, 4) if it's a recon unit and has already been packaged on a boat.
        if (unit.ActionPoints <= 0) { return; }
        // A unit gets at most two moves; a recon unit that has moved and is carried on a boat gets
        // no further move.
        if (unit.NumberOfTimesTheUnitMoved >= 2) { return; }
        if (unit.IsRecon && unit.HasMoved && unit.IsOnBoat) { return; }
        // A non-recon unit that already moved may move again only when its owner has the
        // Careful_planning policy; an owner of null also stops here.
        if (unit.HasMoved && !unit.IsRecon)
        {
            if (unit.OwnerPlayer != null && !unit.OwnerPlayer.HasActivePolicy(Policies.Type.Careful_planning)) { return; }
            else if (unit.OwnerPlayer == null) { return; }
        }

        bool zoneOfControlSetting = PlayerSettings.GetInstance().ZoneOfControl;

        //Breadth-first search to find all the potential paths for that unit relative to its current move points.
        if (zoneOfControlSetting)
        {
            // Zone-of-control flags from an earlier search are cleared on every tile within CurrMP
            // of the unit, because the search below only ever sets them to true.
            List<Tile> listOfTilesAroundUnit = StaticClass.GetAllTilesInRadiusAround(this.tileGO.tile, this.unit.CurrMP);

            foreach (Tile tile in listOfTilesAroundUnit)
            {
                tile.applyZoneOfControl = false;
            }
        }

        MapGO.IsPathing = true;
        HashSet<Tile> seen = new HashSet<Tile>();
        Queue<Tile> queue = new Queue<Tile>();
        // Tile.cost is shared state on the Tile objects and is overwritten by each search; the
        // origin starts at 0 and each reached tile holds the cheapest total found so far.
        tileGO.tile.cost = 0;
        queue.Enqueue(tileGO.tile);

        // Unit traits are computed once before the loop. The branches below test them in a fixed
        // order: air, unit carried on a boat, boat, train, then every other land unit.
        bool isVehicle = this.unit.Type == "Tank" || this.unit.IsMotorized || this.unit.IsMechanized;
        bool isAirUnit = this.unit.Type == "Plane";
        bool isArmouredUnit = this.unit.Type == "Tank" || this.unit.IsMechanized;
        bool isBoat = this.unit.Type == "Boat";
        bool isBoatUnitOnBoat = this.unit.IsOnBoat;
        bool isTrain = this.unit.IsTrain || this.unit.IsArmouredTrain;
        bool canCrossMarshes = this.unit.CanMoveOnMarshes();
        bool canCrossRivers = this.unit.CanMoveOnRivers();
        bool canCrossMountains = this.unit.CanMoveOverMountains();


        // The front of the queue stays the tile being expanded for the whole inner loop and is
        // only dequeued after all its neighbours are checked, so queue.First() always means the
        // current tile.
        while (queue.Count != 0)
        {
            foreach (Tile neighbourTile in queue.First().neighbours)
            {
                // The origin is never re-entered, so it never reaches the seen set or the final
                // list.
                if (neighbourTile != tileGO.tile)
                {
                    // cost is the price of the single step into neighbourTile; addTileInChecklist
                    // decides whether the step is allowed at all.
                    int cost = 0;
                    bool addTileInChecklist = true;

                    //-------------------------------------------------------------------------//Special cases
                    if (isAirUnit) //Air flying
                    {
                        // Air units pay 1 per step whatever the terrain, and are blocked only by a
                        // visible non-allied air unit.
                        cost++;

                        if (neighbourTile.isVisible && neighbourTile.AirUnit != null && !unit.OwnerPlayer.IsAlliedWith(neighbourTile.AirUnit.OwnerPlayer))
                        {
                            addTileInChecklist = false;
                        }
                    }
                    else if (isBoatUnitOnBoat) //Boat unit
                    {
                        // A unit carried on a boat pays the sea tile's MPCost. A land tile next to
                        // its starting tile costs all of CurrMP, so it can only be reached
                        // straight from the start. With CurrMP 3: from the start 0 + 3 = 3 passes,
                        // but from a sea tile at cost 1, 1 + 3 = 4 fails.
                        if (neighbourTile.isFrozen)
                        {
                            addTileInChecklist = false;
                        }
                        else if (neighbourTile.enumType == TileTypes.SEA)
                        {
                            cost += neighbourTile.MPCost;
                        }
                        else if ((neighbourTile.enumType == TileTypes.RIVER) && !canCrossRivers)
                        {
                            addTileInChecklist = false;
                        }
                        else if (neighbourTile.enumType == TileTypes.MOUNTAIN && !canCrossMountains)
                        {
                            addTileInChecklist = false;
                        }
                        else if (neighbourTile.enumType == TileTypes.MARSH && !canCrossMarshes)
                        {
                            addTileInChecklist = false;
                        }
                        else if (neighbourTile.neighbours.Contains(this.tileGO.tile))
                        {
                            cost += this.unit.CurrMP;
                        }
                        else
                        {
                            // A land tile that does not touch the starting tile costs 100, which
                            // leaves it out unless CurrMP covers the accumulated cost plus 100.
                            cost += 100;
                        }
                    }
                    else if (isBoat) //Boat units
                    {
                        // MPCost is added before the frozen check, but a frozen tile is rejected
                        // anyway.
                        cost += neighbourTile.MPCost;

                        if (neighbourTile.isFrozen)
                        {
                            addTileInChecklist = false;
                        }
                        else
                        {
                            // A patrol boat may leave the sea only onto bridge, river, city or
                            // harbour tiles.
                            if (neighbourTile.enumType != TileTypes.SEA && this.unit.IsPatrolBoat)
                            {
                                if (neighbourTile.Bridge == true || neighbourTile.enumType == TileTypes.RIVER || neighbourTile.enumType == TileTypes.CITY || neighbourTile.enumType == TileTypes.HARBOUR)
                                {
                                    //neighbour tile valid
                                }
                                else
                                {
                                    addTileInChecklist = false;
                                }
                            }
                            //Regular boats can disembark and attack a land unit if it's a harbour, patrol boat can't.
                            else if (neighbourTile.enumType != TileTypes.SEA)
                            {
                                // Any other boat may enter a non-sea tile only if it is a
                                // victory-point harbour owned by an allied player.
                                if (neighbourTile.enumType == TileTypes.HARBOUR && neighbourTile.IsVictoryPoint && neighbourTile.ownerPlayer != null && this.unit.OwnerPlayer.IsAlliedWith(neighbourTile.ownerPlayer))
                                {
                                    // Zone valid
                                }
                                else
                                {
                                    addTileInChecklist = false;
                                }
                            }


                            // For any boat, a visible non-allied ground unit whose IsMine is false
                            // blocks the tile.
                            if (neighbourTile.isVisible && neighbourTile.GroundUnit != null && neighbourTile.GroundUnit.IsMine == false && !unit.OwnerPlayer.IsAlliedWith(neighbourTile.GroundUnit.OwnerPlayer))
                            {
                                addTileInChecklist = false;
                            }
                        }
                    }
                    else if (isTrain)
                    {
                        // Trains run only on railroad tiles or on city, harbour, factory,
                        // refinery, airport and trench tiles. An empty or allied-occupied tile
                        // costs its MPCost and a visibly hostile one costs 100. A non-allied
                        // occupant that is not visible adds no cost at all.
                        if (neighbourTile.Railroad || neighbourTile.enumType == TileTypes.CITY || neighbourTile.enumType == TileTypes.HARBOUR || neighbourTile.enumType == TileTypes.FACTORY || neighbourTile.enumType == TileTypes.REFINERY || neighbourTile.enumType == TileTypes.AIRPORT || neighbourTile.enumType == TileTypes.TRENCH)
                        {
                            if ((neighbourTile.GroundUnit == null) || (neighbourTile.GroundUnit != null && this.unit.OwnerPlayer.IsAlliedWith(neighbourTile.GroundUnit.OwnerPlayer)))
                            {
                                cost += neighbourTile.MPCost;
                            }
                            else if (neighbourTile.isVisible && neighbourTile.GroundUnit != null && !this.unit.OwnerPlayer.IsAlliedWith(neighbourTile.GroundUnit.OwnerPlayer))
                            {
                                cost += 100;
                            }
                        }
                        else
                        {
                            addTileInChecklist = false;
                        }

                        if (neighbourTile.IsBridgeDestroyed)
                        {
                            addTileInChecklist = false;
                        }

                        //Special zone of control case for Trains
                        if (addTileInChecklist == true && zoneOfControlSetting == true && cost < this.unit.CurrMP)
                        {
                            List<Tile> listOfTilesAroundNeighbour = neighbourTile.neighbours;

                            foreach (Tile t in listOfTilesAroundNeighbour)
                            {
                                if (t.isVisible && t.GroundUnit != null)
                                {
                                    if (t.GroundUnit.CanApplyZoneOfControl(this.unit))
                                    {
                                        neighbourTile.applyZoneOfControl = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else //Regular land units
                    {
                        if (isArmouredUnit && neighbourTile.isRoadOrPlain) //Armoured units on road/plain cost a bit less
                        {
                            // Armoured units pay half the MPCost on road or plain, using integer
                            // division and clamped to between 1 and the full cost. MPCost 4 gives
                            // 2, 3 gives 1, and 1 gives 0, which is raised to 1.
                            cost += Mathf.Clamp((neighbourTile.MPCost / 2), 1, neighbourTile.MPCost);
                        }
                        else
                        {
                            cost += neighbourTile.MPCost;
                        }

                        //-----------------------------------------------------------------------------------
                        //Occupants rules
                        if (neighbourTile.isVisible && neighbourTile.GroundUnit != null)
                        {
                            // Among visible occupants, a vehicle is blocked by a non-allied unit
                            // whose IsArmourObstacle is set; the other units are handled by the
                            // cost rule further down.
                            if (neighbourTile.GroundUnit.IsMine)
                            {
                                addTileInChecklist = true;
                            }
                            else if (isVehicle && neighbourTile.GroundUnit.IsArmourObstacle && !this.unit.OwnerPlayer.IsAlliedWith(neighbourTile.GroundUnit.OwnerPlayer))
                            {
                                addTileInChecklist = false;
                            }
                        }

                        //-----------------------------------------------------------------------------------
                        //Specific tile-based MP cost and movement rules
                        //Land units can only move via bridge on the sea
                        if (neighbourTile.enumType == TileTypes.SEA)
                        {
                            // Land units pay 100 extra on sea unless the tile has a bridge or is
                            // frozen; frozen sea costs only its MPCost.
                            if (!neighbourTile.Bridge && !neighbourTile.isFrozen)
                            {
                                cost += 100;
                            }
                        }
                        else if (neighbourTile.enumType == TileTypes.MOUNTAIN)
                        {
                            //Mountains are impossible to cross expect if the unit is a mountaineer and isn't attached to a little and a large vehicle.
                            if (!this.unit.IsMountaineer || (this.unit.IsMotorized || this.unit.IsMechanized))
                            {
                                //This will prevent HQs to using the mountain's bonus
                                addTileInChecklist = false;
                            }
                        }
                        else if (neighbourTile.enumType == TileTypes.RIVER && !neighbourTile.isFrozen)
                        {
                            // A river-capable unit has its step cost replaced by all of CurrMP, so
                            // the river can only be entered from the starting tile. The exception
                            // is an allied pontoon bridge on the tile, where the normal terrain
                            // cost stays.
                            if (canCrossRivers)
                            {
                                //Can cross a river, but if there's an enemy unit one the river's tile, will execute if-else below.
                                if (this.unit.CurrMP > 0 && (neighbourTile.GroundUnit == null || !neighbourTile.GroundUnit.IsPontoonBridge || !this.unit.OwnerPlayer.IsAlliedWith(neighbourTile.GroundUnit.OwnerPlayer)))
                                {
                                    cost = this.unit.CurrMP;
                                }
                            }
                            else
                            {
                                //Can't cross a river if there's no PB on it, so add 100 MP cost.
                                if (neighbourTile.GroundUnit == null || !neighbourTile.GroundUnit.IsPontoonBridge || !this.unit.OwnerPlayer.IsAlliedWith(neighbourTile.GroundUnit.OwnerPlayer))
                                {
                                    cost += 100;
                                }
                                else
                                {
                                    cost = 0;
                                }
                            }
                        }
                        else if (neighbourTile.enumType == TileTypes.MARSH && !canCrossMarshes)
                        {
                            addTileInChecklist = false;
                        }

                        // A destroyed bridge that is not frozen stops every unit except patrol
                        // boats and amphibious units. Engineers may still enter it, but the step
                        // cost is replaced by all of CurrMP, which also overwrites any sea or
                        // river penalty added above.
                        if (neighbourTile.IsBridgeDestroyed && !neighbourTile.isFrozen && !this.unit.IsPatrolBoat && !this.unit.IsAmphibious)
                        {
                            if (this.unit.IsEngineers)
                            {
                                cost = this.unit.CurrMP;
                            }
                            else
                            {
                                addTileInChecklist = false;
                            }
                        }

                        // A non-allied armour obstacle adds no cost here; it only blocks vehicles,
                        // as handled above.
                        if (neighbourTile.isVisible && neighbourTile.GroundUnit != null && !neighbourTile.GroundUnit.IsArmourObstacle && neighbourTile.GroundUnit.IsMine == false && !unit.OwnerPlayer.IsAlliedWith(neighbourTile.GroundUnit.OwnerPlayer))
                        {
                            //The unit can't be moved on tiles with non-armour obstacle enemy units on it.
                            cost += 100;
                        }

                        // Same zone-of-control marking as for trains.
                        if (addTileInChecklist == true && zoneOfControlSetting == true && cost < this.unit.CurrMP)
                        {
                            List<Tile> listOfTilesAroundNeighbour = neighbourTile.neighbours;

                            foreach (Tile t in listOfTilesAroundNeighbour)
                            {
                                if (t.isVisible && t.GroundUnit != null)
                                {
                                    if (t.GroundUnit.CanApplyZoneOfControl(this.unit))
                                    {
                                        neighbourTile.applyZoneOfControl = true;
                                        break;
                                    }
                                }
                            } 
                        }
                    }
                    //-------------------------------------------------------------------------//Special cases end here



                    if (neighbourTile.terrainOwner != null)
                    {
                        // Land owned by a player who is neither this unit's owner, an ally nor at
                        // war with it cannot be entered.
                        if (neighbourTile.terrainOwner.Name != unit.OwnerName && !unit.OwnerPlayer.IsAlliedWith(neighbourTile.terrainOwner) && !unit.OwnerPlayer.IsAtWarWith(neighbourTile.terrainOwner))
                        {
                            addTileInChecklist = false;
                        }
                    }

                    // Total cost to reach the neighbour is the current tile's recorded total plus
                    // this step.
                    int newCost = queue.First().cost + cost;

                    if (addTileInChecklist && newCost <= this.unit.CurrMP)
                    {
                        // Entering a zone of control raises the total to exactly CurrMP, so the
                        // tile stays reachable but later steps with any cost fall outside. With
                        // CurrMP 5 and newCost 2, 2 + clamp(3, 0, 5) = 5.
                        if (neighbourTile.applyZoneOfControl)
                        {
                            newCost += Mathf.Clamp(this.unit.CurrMP - newCost, 0, this.unit.CurrMP);
                        }

                        // The first time a tile is reached it records its cost, joins the queue
                        // and is marked seen. A cheaper later route updates the cost and enqueues
                        // the tile again, so its neighbours are relaxed with the lower total; a
                        // tile can therefore appear in the queue more than once.
                        if (!seen.Contains(neighbourTile))
                        {
                            neighbourTile.cost = newCost;
                            queue.Enqueue(neighbourTile);
                            seen.Add(neighbourTile);
                        }
                        else if (newCost < neighbourTile.cost)
                        {
                            neighbourTile.cost = newCost;
                            queue.Enqueue(neighbourTile);
                        }
                    }
                }
            }

            queue.Dequeue();
        }


        // Every tile reached within CurrMP is collected, including tiles that the filter below
        // then removes for occupants or terrain.
        foreach (Tile tile in seen)
        {
            listOfpotentialTiles.Add(tile.tileGO);
        }



        //This part is to remove specific tiles from the list of potential tiletGO that were added in the above depth algorithm
        List<TileGO> fixedList = new List<TileGO>();
        // The filter keeps tiles the unit may actually stop on. The checks run in order and the
        // first matching branch decides the tile.
        foreach (TileGO t in listOfpotentialTiles)
        {
            // Planes keep hidden tiles and visible tiles without an air unit.
            if (this.unit.Type == "Plane")
            {
                if ((t.tile.isVisible == false) || (t.tile.isVisible && t.tile.AirUnit == null))
                {
                    fixedList.Add(t);
                }
            }
            else if (t.tile.GroundUnit != null && t.tile.GroundUnit.IsMine && !t.tile.GroundUnit.OwnerPlayer.IsAlliedWith(this.unit.OwnerPlayer))
            {
                fixedList.Add(t);
                continue;
            }
            else if (this.unit.Type == "Boat")
            {
                // Boats keep unfrozen sea tiles with no visible ground unit. A unit on a boat also
                // keeps empty tiles next to its starting tile. A patrol boat keeps unfrozen river,
                // sea or bridge tiles with no visible ground unit.
                if (t.tile.enumType == TileTypes.SEA)
                {
                    if (t.tile.isFrozen == false)
                    {
                        if ((t.tile.isVisible && t.tile.GroundUnit == null))
                        {
                            fixedList.Add(t);
                        }
                        else if (t.tile.isVisible == false)
                        {
                            fixedList.Add(t);
                        }
                    }
                }
                else if (this.unit.IsOnBoat && this.tileGO.tile.neighbours.Contains(t.tile) && t.groundUnitGO == null)
                {
                    fixedList.Add(t);
                }
                else if (this.unit.IsPatrolBoat && !t.tile.isFrozen && (t.tile.isVisible && t.tile.GroundUnit == null || t.tile.isVisible == false) && (t.tile.enumType == TileTypes.SEA || t.tile.enumType == TileTypes.RIVER || t.tile.Bridge == true))
                {
                    fixedList.Add(t);
                }
            }
            else if (t.tile.isFrozen || (t.tile.enumType != TileTypes.RIVER && (t.tile.enumType != TileTypes.SEA || t.tile.Bridge == true) && this.unit.IsEngineers == false)) //Last condition only works on non-engineers units
            {
                if ((t.tile.isVisible && t.tile.GroundUnit == null))
                {
                    fixedList.Add(t);
                }
                else if (t.tile.isVisible == false)
                {
                    fixedList.Add(t);
                }
            }
            else if (this.unit.IsEngineers || this.unit.IsAmphibious)
            {
                if ((t.tile.isVisible && t.tile.GroundUnit == null))
                {
                    fixedList.Add(t);
                }
                else if (t.tile.isVisible == false)
                {
                    fixedList.Add(t);
                }
            }
        }
        // The filtered list replaces the old reference rather than being copied into it.
        listOfpotentialTiles = fixedList;

        // For computer owners the reachable list is kept for their own use, but nothing is
        // highlighted on the map.
        if (unit.OwnerPlayer.IsComputer) { return; }

        // MapGO gets its own copy, so it is unaffected if this unit's list is replaced later.
        MapGO.listOfPotentialTilesAboveTheMap = new List<TileGO>();
        foreach (TileGO tileGO in listOfpotentialTiles)
        {
            MapGO.listOfPotentialTilesAboveTheMap.Add(tileGO);
        }

        // Tiles are coloured only while some unit is selected on the map.
        if (MapGO.selectedUnitGO != null)
        {
            MapGO.instance.ShowPotentialtileColor(false);
        }
    }

    public void OpenStatsMenu()
    {
        // The shared selected hero is set to this unit's hero before the stats panel opens for
        // this unit.
        HeroBonusesGO.selectedHero = this.unit.Hero;
        UIManager.instance.stats_Panel.Open(this);
    }


    public void DisplayDamage(UnitGO attackingUnitGO, UnitGO attackedUnitGO)
    {
        // The RPC goes out before any local visibility check, so other clients get the damage text
        // whatever this client's camera shows.
        Turns.instance.Execute_RPC("RPC_ShowDamage", "O", new object[] { attackedUnitGO.tileGO.tile.PosX, attackedUnitGO.tileGO.tile.PosY, "-" + attackingUnitGO.unit.FinalDamage.ToString() });

        // Locally, nothing is shown for a target in fog of war or already dead, when the camera is
        // zoomed out past orthographic size 70, or when the target is off screen.
        if (attackedUnitGO.tileGO.isInFogOfWar || attackedUnitGO.unit.IsDead)
        {
            return;
        }

        if (CameraGO.instance.cam.orthographicSize > 70f)
        {
            return;
        }

        if (!CameraGO.instance.IsWithinFOV(attackedUnitGO.transform.position))
        {
            return;
        }

        //Value representing when both units are in the same tile (e.g: boat and plane)
        bool areUnitInSameTile = attackingUnitGO.tileGO == attackedUnitGO.tileGO;

        //Display the damage the attacking unit gave to the attacked one relative to the second case
        if (attackingUnitGO.unit.IsMine || (attackingUnitGO.unit.Type == "Plane" && (attackedUnitGO.unit.AirDamage == 0 || attackedUnitGO.unit.IsCommander || attackedUnitGO.unit.CurrAmmo == 0)))
        {
            areUnitInSameTile = false;
        }

        DamageTextGO damageTextPrefab = Instantiate(Resources.Load<DamageTextGO>("Prefabs/UI/Damage_Text"), attackedUnitGO.tileGO.transform);
        damageTextPrefab.text.text = "-" + attackingUnitGO.unit.FinalDamage.ToString();

        // For a target at (10, 4): sharing a tile with a non-plane target gives (8.5, 5.5); with a
        // plane target it gives (11.5, 5.5); otherwise (10, 5.5). The z of -20 keeps the text in
        // front of the counters.
        Vector3 positionToMove;
        if (areUnitInSameTile)
        {
            if (attackedUnitGO.unit.Type != "Plane")
            {
                positionToMove = new Vector3(attackedUnitGO.transform.position.x - 1.5f, attackedUnitGO.transform.position.y + 1.5f, -20);
            }
            else
            {
                positionToMove = new Vector3(attackedUnitGO.transform.position.x + 1.5f, attackedUnitGO.transform.position.y + 1.5f, -20);
            }

        }
        else
        {
            positionToMove = new Vector3(attackedUnitGO.transform.position.x, attackedUnitGO.transform.position.y + 1.5f, -20);
        }

        damageTextPrefab.transform.position = positionToMove;

        damageTextPrefab.Animate();
    }

    public void DisplayLevelUp()
    {
        // The new level is sent in the RPC and also picks the rank sprite loaded below from the
        // ranks folder.
        Turns.instance.Execute_RPC("RPC_DisplayLevelUp", "O", new object[] { this.tileGO.tile.PosX, this.tileGO.tile.PosY, this.unit.Lvl});

        if (this.tileGO.isInFogOfWar || this.unit.IsDead)
        {
            return;
        }

        if (CameraGO.instance.cam.orthographicSize > 70f)
        {
            return;
        }

        if (!CameraGO.instance.IsWithinFOV(this.transform.position))
        {
            return;
        }

        GameObject levelup_GO = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Level up"));

        levelup_GO.transform.SetParent(this.tileGO.transform);
        // The icon starts two units to the right of the tile at zero scale. It grows to full size
        // in 0.4 s while rising 3 units in 0.75 s, and is destroyed after 2 s.
        levelup_GO.transform.position = new Vector3(this.tileGO.transform.position.x + 2f, this.tileGO.transform.position.y, 0);
        levelup_GO.transform.localScale = Vector3.zero;
        levelup_GO.GetComponentInChildren<SpriteRenderer>().sprite =  Resources.Load<Sprite>("UI/Ranks/Outline/" + this.unit.Lvl);

        LeanTween.scale(levelup_GO, Vector3.one, 0.4f);
        LeanTween.move(levelup_GO, new Vector3(levelup_GO.transform.position.x, levelup_GO.transform.position.y + 3, -10), 0.75f);

        Destroy(levelup_GO, 2f);
    }

    public void DisplayXPGain(string value)
    {
        // The same visibility rules as DisplayDamage apply after the RPC is sent.
        Turns.instance.Execute_RPC("RPC_DisplayXP", "O", new object[] { this.tileGO.tile.PosX, this.tileGO.tile.PosY, value });

        if (this.tileGO.isInFogOfWar || this.unit.IsDead)
        {
            return;
        }

        if (CameraGO.instance.cam.orthographicSize > 70f)
        {
            return;
        }

        if (!CameraGO.instance.IsWithinFOV(this.transform.position))
        {
            return;
        }

        GameObject xp_GO = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/XP_Text"));

        xp_GO.transform.SetParent(this.tileGO.transform);
        xp_GO.GetComponentInChildren<TextMeshPro>().text = value;
        xp_GO.transform.position = new Vector3(this.tileGO.transform.position.x, this.tileGO.transform.position.y, 0);

        // The text rises 2.5 units over 1 s and is removed after 3.5 s, so it rests at the top for
        // a while before disappearing.
        LeanTween.move(xp_GO, new Vector3(this.tileGO.transform.position.x, this.tileGO.transform.position.y + 2.5f, -10), 1f);
        Destroy(xp_GO, 3.5f);
    }

    public void DisplayFuelLoss(string value)
    {
        Turns.instance.Execute_RPC("RPC_DisplayFuelLoss", "O", new object[] { this.tileGO.tile.PosX, this.tileGO.tile.PosY, value });

        if (this.tileGO.isInFogOfWar || this.unit.IsDead)
        {
            return;
        }

        if (CameraGO.instance.cam.orthographicSize > 70f)
        {
            return;
        }

        if (!CameraGO.instance.IsWithinFOV(this.transform.position))
        {
            return;
        }

        GameObject fuel_GO = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Fuel loss Text"));

        fuel_GO.transform.SetParent(this.tileGO.transform);
        fuel_GO.GetComponentInChildren<TextMeshPro>().text = value;

        // Fuel text sits 2.5 units right of the unit at its centre height and pops from zero scale
        // to its final size in 0.35 s.
        Vector3 stringLocation = new Vector3(this.transform.position.x + 2.5f, this.transform.position.y, -10);
        fuel_GO.transform.position = stringLocation;
        fuel_GO.transform.localScale = Vector3.zero;

        LeanTween.scale(fuel_GO, new Vector3(0.19f, 0.19f, 0.17f), 0.35f);
        Destroy(fuel_GO, 2f);
    }

    public void DisplayAmmoLoss(string value)
    {
        Turns.instance.Execute_RPC("RPC_DisplayAmmoLoss", "O", new object[] { this.tileGO.tile.PosX, this.tileGO.tile.PosY, value});

        if (this.tileGO.isInFogOfWar || this.unit.IsDead)
        {
            return;
        }

        if (CameraGO.instance.cam.orthographicSize > 70f)
        {
            return;
        }

        if (!CameraGO.instance.IsWithinFOV(this.transform.position))
        {
            return;
        }

        GameObject ammo_GO = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Ammo loss Text"));

        ammo_GO.transform.SetParent(this.tileGO.transform);
        ammo_GO.GetComponentInChildren<TextMeshPro>().text = value;

        // Ammo text uses the same placement as fuel text but one unit higher, so both can show at
        // once without overlapping.
        Vector3 stringLocation = new Vector3(this.transform.position.x + 2.5f, this.transform.position.y + 1, -10);
        ammo_GO.transform.position = stringLocation;
        ammo_GO.transform.localScale = Vector3.zero;

        LeanTween.scale(ammo_GO, new Vector3(0.19f, 0.19f, 0.17f), 0.35f);
        Destroy(ammo_GO, 2f);
    }
    
    /// <summary>
    /// Counts neighbouring enemies the unit is at war with, in the same layer as the unit, so the
    /// result ranges from 0 up to the number of neighbours.
    /// </summary>
    public int CalculateEncirclement()
    {
        int surroundingEnemies = 0;
        foreach (Tile tile in tileGO.tile.neighbours)
        {
            if(unit.Type == "Plane")
            {
                // For a plane, only hostile air units count, excluding recon units, missiles and
                // units with the bomber filter.
                if (tile.tileGO.airUnitGO != null && unit.OwnerPlayer.IsAtWarWith(tile.tileGO.airUnitGO.unit.OwnerPlayer) && !tile.tileGO.airUnitGO.unit.IsRecon && tile.tileGO.airUnitGO.unit.FilterType != "FilterBomber" && !tile.tileGO.airUnitGO.unit.IsMissile)
                {
                    surroundingEnemies++;
                }
            }
            else
            {
                // For ground units and boats, hostile ground units count unless they are
                // commanders, trains or have a MaxMP of 0.
                if (tile.tileGO.groundUnitGO != null && unit.OwnerPlayer.IsAtWarWith(tile.tileGO.groundUnitGO.unit.OwnerPlayer) && !tile.tileGO.groundUnitGO.unit.IsCommander && !tile.tileGO.groundUnitGO.unit.IsTrain && tile.tileGO.groundUnitGO.unit.MaxMP > 0)
                {
                    surroundingEnemies++;
                }
            }
        }
        
        return surroundingEnemies;
    }

    public bool HasAvailableRailroadNearby()
    {
        // The check only runs when the unit stands on a railroad or a factory, city, harbour,
        // airport or refinery tile; elsewhere it returns false.
        if (tileGO.tile.Railroad || tileGO.tile.enumType == TileTypes.FACTORY || tileGO.tile.enumType == TileTypes.CITY || tileGO.tile.enumType == TileTypes.HARBOUR || tileGO.tile.enumType == TileTypes.AIRPORT || tileGO.tile.enumType == TileTypes.REFINERY)
        {
            List<Tile> neighbors = StaticClass.GetAllTilesInRadiusAround(tileGO.tile, 1);

            foreach (Tile tile in neighbors)
            {
                if (tile.enumType == TileTypes.FACTORY || tile.enumType == TileTypes.CITY || tile.enumType == TileTypes.HARBOUR || tile.enumType == TileTypes.REFINERY || tile.enumType == TileTypes.AIRPORT)
                {
                    // Returns true on the first nearby city-like tile that is a victory point, has
                    // an owner and, according to MapGO, has a railroad around it.
                    if (tile.IsVictoryPoint && tile.ownerPlayer != null && MapGO.IsThereACertainTileAround(tile.tileGO, "Railroad"))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void SetSprite()
    {
        transform.rotation = new Quaternion(0, 0, 0, 0);
        // Counter size follows the player's unit size setting.
        transform.localScale = Vector3.one * PlayerSettings.GetInstance().UnitSize;

        this.backgroundSprite.sprite = StaticClass.GetUnitBackground(this.unit);
        this.unitSprite.sprite = StaticClass.GetUnitSprite(this.unit);
        this.political_Sprite.sprite = StaticClass.GetPoliticalSprite(this.unit);

        this.heroIcon_Sprite.sprite = StaticClass.GetHeroIconSprite(this.unit);


        // Each trait badge is switched on or off to match the unit's current state, so calling
        // this again after a change updates the badges.
        this.horse_GO.SetActive(this.unit.IsHorsed);
        this.mechanized_GO.SetActive(this.unit.IsMechanized);
        this.motorized_GO.SetActive(this.unit.IsMotorized);
        this.Recon_GO.SetActive(this.unit.IsRecon);
        this.dropTank_GO.SetActive(this.unit.HasDropTank);
        this.bomb_GO.SetActive(this.unit.HasBombs);
        this.rocket_GO.SetActive(this.unit.HasRockets);
        this.torpedo_GO.SetActive(this.unit.HasTorpedo);
        this.ABomb_GO.SetActive(this.unit.HasABomb);
        // The winter badge shows for winter-specialised units, and for winter-immune units outside
        // the boat, fighter, CAS, bomber and building filters.
        this.winter_GO.SetActive(this.unit.IsWinterSpecialized || (this.unit.ImmuneToWinterDamage && this.unit.FilterType != "FilterBoat" && this.unit.FilterType != "FilterFighter" && this.unit.FilterType != "FilterCAS" && this.unit.FilterType != "FilterBomber" && this.unit.FilterType != "FilterBuilding"));
        this.mountaineer_GO.SetActive(this.unit.IsMountaineer);
        this.political_Sprite.gameObject.SetActive(this.unit.IsPoliticalUnit);
        this.anchor_GO.SetActive(this.unit.CanBeRefueledOnCarrier || this.unit.IsCarrier);
        this.seaplane_GO.SetActive(this.unit.IsCatapultPlane || this.unit.CanCatapultPlanes);

        if (this.unit.IsCoreUnit)
        {
            if (PlayerSettings.GetInstance().HideVisualCueCoreUnits == false)
            {
                // Boats and planes get the round core outline; every other core unit gets the
                // square one. When the hide setting is on, the outline is left as it was.
                if (this.unit.Type == "Boat" || this.unit.Type == "Plane")
                {
                    coreUnitOutline_sprite.sprite = _roundCoreIcon_sprite;
                }
                else
                {
                    coreUnitOutline_sprite.sprite = _squareCoreIcon_sprite;
                }

                if (coreUnitOutline_sprite.gameObject.activeSelf == false)
                {
                    coreUnitOutline_sprite.gameObject.SetActive(true);
                }
            }

        }
        else
        {
            if (coreUnitOutline_sprite.gameObject.activeSelf)
            {
                coreUnitOutline_sprite.gameObject.SetActive(false);
            }
        }

        if (PlayerSettings.GetInstance().HideUnitsStats == false)
        {
            // For planes, the hard attack label is placed 1.85 above the unit centre and the range
            // label 1.85 below it. Other units line these labels up with the soft attack and
            // movement point rows.
            if (this.unit.Type == "Plane")
            {
                this.hardAttack.transform.position = new Vector3(this.hardAttack.transform.position.x, this.transform.position.y + 1.85f, this.hardAttack.transform.position.z);
                this.range.transform.position = new Vector3(this.range.transform.position.x, transform.position.y - 1.85f, this.range.transform.position.z);
            }
            else
            {
                this.hardAttack.transform.position = new Vector3(this.hardAttack.transform.position.x, this.softAttack.transform.position.y, this.hardAttack.transform.position.z);
                this.range.transform.position = new Vector3(this.range.transform.position.x, this.movementPoint.transform.position.y, this.range.transform.position.z);
            }
        }
        else if (PlayerSettings.GetInstance().ShowUnitsNumbersOnCounters)
        {
            // When stats are hidden, the unit number is moved to local height 5 on plane and boat
            // counters and to 4 on all other counters.
            if (this.unit.Type == "Plane" || this.unit.Type == "Boat")
            {
                this.number_textMesh.transform.localPosition = new Vector3(this.number_textMesh.transform.localPosition.x, 5, this.number_textMesh.transform.localPosition.z);
            }
            else
            {
                this.number_textMesh.transform.localPosition = new Vector3(this.number_textMesh.transform.localPosition.x, 4, this.number_textMesh.transform.localPosition.z);
            }
        }

        // The info refresh and rotation run last, after every sprite has been assigned.
        UpdateAllUnitsInfo();
        SetUnitRotation();
    }

    private void SetUnitMovementSpeed()
    {
        // 25 is the base speed, and AI units in slow mode keep it whatever their type.
        _speed = 25f; //Land units speed

        if (unit.OwnerPlayer.IsComputer)
        {
            if (PlayerSettings.GetInstance().IsAISlowMode) { return; }
        }

        // The first matching type wins: planes 35, boats 30, trains 50, tanks with more than 1
        // MaxMP 30. A tank with a MaxMP of 1 stays at 25, as do horsed, motorized and mechanized
        // units.
        if (unit.Type == "Plane")
        {
            _speed = 35f;
        }
        else if (unit.Type == "Boat")
        {
            _speed = 30f;
        }
        else if (unit.IsTrain || unit.IsArmouredTrain)
        {
            _speed = 50f;
        }
        else if (unit.Type == "Tank" && unit.MaxMP > 1)
        {
            _speed = 30f;
        }
        else if (unit.IsHorsed || unit.IsMotorized || unit.IsMechanized)
        {
            _speed = 25f;
        }
    }

    public void SetUnitRotation()
    {
        // With NATO counters the sprite is always shown unrotated.
        if (UIManager.isNATO)
        {
            this.unitSprite.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            return;
        }

        if (unit.AllowedRotation == AllowedRotations.NONE || unit.AllowedRotation == AllowedRotations.NONE)
        {
            return;
        }

        float angle = 0f;

        // Left-right units only mirror: any facing other than EAST or NONE is written back to the
        // unit as WEST. EAST turns the sprite 180 degrees around Y, and NONE keeps the angle at 0.
        if (unit.AllowedRotation == AllowedRotations.LEFT_RIGHT)
        {
            if (unit.FacingRotation != FacingRotations.EAST && unit.FacingRotation != FacingRotations.NONE)
            {
                //The unit is facing the right side (West)
                unit.FacingRotation = FacingRotations.WEST;
            }

            switch (unit.FacingRotation)
            {
                case FacingRotations.WEST:
                    angle = 0;
                    break;
                case FacingRotations.EAST:
                    angle = 180f;
                    break;
            }

            this.unitSprite.transform.rotation = Quaternion.Euler(0f, angle, 0f);
        }
        else if (unit.AllowedRotation == AllowedRotations.ALL)
        {
            // Units that may turn fully rotate around Z: WEST is 0, EAST 180, NORTH -90, SOUTH 90,
            // and the diagonals sit at 30 and 150 degrees on the matching side. Unlisted facings
            // keep an angle of 0.
            switch (unit.FacingRotation)
            {
                case FacingRotations.NORTH:
                    angle = -90f;
                    break;
                case FacingRotations.SOUTH:
                    angle = 90;
                    break;
                case FacingRotations.EAST:
                    angle = 180f;
                    break;
                case FacingRotations.WEST:
                    angle = 0;
                    break;
                case FacingRotations.NORTH_EAST:
                    angle = -150f;
                    break;
                case FacingRotations.NORTH_WEST:
                    angle = -30;
                    break;
                case FacingRotations.SOUTH_EAST:
                    angle = 150f;
                    break;
                case FacingRotations.SOUTH_WEST:
                    angle = 30f;
                    break;
            }
            this.unitSprite.transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
    }
}
