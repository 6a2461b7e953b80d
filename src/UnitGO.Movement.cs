/*
 * Moves a unit one tile at a time along its prepared path inside a coroutine, then places it on
 * the tile where it stopped. The main coroutine first scans `currentPath` for hostile units and
 * zone-of-control blocks. It then walks the path, checking each step for ambushes, stop rules,
 * winter damage, movement costs and mines. Each step writes the shared fields `startTime`,
 * `startPos`, `endPos` and `journeyLength`, and `DoMoveAnimation` interpolates from those while
 * `isMoving` stays true. The unit is taken off its start tile's slot at the beginning and put back
 * only through `AssignUnitToTile`, which also consumes a matching waypoint. `CheckForAmbush`
 * decides whether the next tile may be entered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class UnitGO : MonoBehaviour
{
    /// <summary>
    /// Caller must have filled `currentPath` and set `MapGO.clickedTile` to the destination. That
    /// field is read once as the target and is then overwritten at every step. Exits through `yield
    /// break` (unit death or plane crash) skip all the settling after the loop.
    /// </summary>
    public IEnumerator CR_MoveUnitToAllTilesOfItsPath()
    {
        MapGO.ClearTargetedUnits();
        listOfpotentialTiles.Clear();
        // `lastTileGO` becomes the final tile. If the walk breaks before any step it stays on the
        // start tile, so the unit is put back where it was. `originalTileGO` is kept as the origin
        // for the move RPCs.
        TileGO lastTileGO = tileGO;
        TileGO originalTileGO = tileGO;
        // The unit is removed from its tile slot up front, so it occupies no tile while walking
        // unless a retreat reassigns it. Planes use the air slot and every other type uses the
        // ground slot.
        if (unit.Type != "Plane")
        {
            tileGO.groundUnitGO = null;
            tileGO.tile.GroundUnit = null;
        }
        else
        {
            tileGO.airUnitGO = null;
            tileGO.tile.AirUnit = null;
        }

        SetUnitMovementSpeed();
        // These snapshots let a later undo restore the unit. Ambushes, mines and plane crashes set
        // `canUndo` back to false.
        canUndo = true;
        prevTile = tileGO;
        prevMP = unit.CurrMP;
        prevHP = unit.CurrHP;
        backupHasAttacked = unit.HasAttacked;
        backupHowManyTimesUnitMoved = unit.NumberOfTimesTheUnitMoved;
        backupHowManyTimesTilesTheUnitMoved = unit.NumberOfTilesMovedDuringCurrentTurn;
        backupEntrenchmentLevel = unit.EntrenchmentLevel;
        prevAutonomy = unit.CurrAutonomy;
        startPos = Vector3.zero;
        endPos = Vector3.zero;
        listOfNewlyDiscoveredTiles = new List<TileGO>();

        bool hasPlayedMovementSound = false;
        unit.IsDefensive = false;
        unit.AsleepState = AsleepStates.NONE;

        // Passed to `CheckForAmbush`: armour obstacles stop these units on any path tile, but stop
        // other units only on the target tile.
        bool isWeakToObstacles = unit.IsMotorized || unit.IsMechanized || unit.Type == "Tank";
        bool canReachTargetTile = true;
        bool becauseOfEnemyZoC = false;
        bool isBlockedByZoneOfControl = false;
        TileGO lastSafeReachableTileGO = tileGO;
        TileGO problematicTile = null;
        // The pre-scan finds the first blocking tile without moving. `lastSafeReachableTileGO`
        // ends as the last scanned tile with a free slot, and `problematicTile` is the tile to
        // reveal afterwards.
        foreach (TileGO checkedTileGO in this.currentPath)
        {
            if (this.unit.Type == "Plane")
            {
                if (checkedTileGO.airUnitGO != null && !this.unit.OwnerPlayer.IsAlliedWith(checkedTileGO.airUnitGO.unit.OwnerPlayer))
                {
                    canReachTargetTile = false;
                    problematicTile = checkedTileGO;
                }
            }
            else
            {
                // Hostile mines are skipped here because they are handled when the unit actually
                // enters their tile.
                if (checkedTileGO.groundUnitGO != null && !checkedTileGO.groundUnitGO.unit.IsMine && !this.unit.OwnerPlayer.IsAlliedWith(checkedTileGO.groundUnitGO.unit.OwnerPlayer))
                {
                    canReachTargetTile = false;
                    problematicTile = checkedTileGO;
                }
                // Zone of control is tested only when the setting is on, for non-boats, on tiles
                // not currently visible. The first neighbour whose ground unit can apply it
                // becomes the problematic tile.
                if (canReachTargetTile && PlayerSettings.GetInstance().ZoneOfControl && this.unit.Type != "Boat" && !checkedTileGO.tile.isVisible)
                {
                    foreach (Tile tile in checkedTileGO.tile.neighbours)
                    {
                        if (tile.GroundUnit != null && tile.GroundUnit.CanApplyZoneOfControl(this.unit))
                        {
                            problematicTile = tile.tileGO;
                            isBlockedByZoneOfControl = true;
                            break;
                        }
                    }
                }
            }
            // A hostile occupant breaks before `lastSafeReachableTileGO` moves past it. A
            // zone-of-control hit does not break here: the tile that found it can still become the
            // last safe tile, and the next iteration breaks. Example: path A,B,C with a
            // zone-of-control unit next to B gives a last safe tile of B.
            if (!canReachTargetTile)
            {
                break;
            }
            if (isBlockedByZoneOfControl)
            {
                canReachTargetTile = false;
                becauseOfEnemyZoC = true;
            }
            if (this.unit.Type == "Plane")
            {
                if (checkedTileGO.airUnitGO == null)
                {
                    lastSafeReachableTileGO = checkedTileGO;
                }
            }
            else if (checkedTileGO.groundUnitGO == null)
            {
                lastSafeReachableTileGO = checkedTileGO;
            }
        }

        // Saved before the walk overwrites `MapGO.clickedTile`, so the ambush check can tell the
        // final target apart from an intermediate tile.
        TileGO targetTileGO = MapGO.clickedTile;

        foreach (TileGO pathTileGO in currentPath)
        {
            // On a blocked path, once the unit stands on the last safe tile, the next tile is only
            // checked for an ambush and the walk ends. If that tile is the start, the unit never
            // leaves.
            if (!canReachTargetTile && lastSafeReachableTileGO == this.tileGO)
            {
                CheckForAmbush(pathTileGO, targetTileGO, isWeakToObstacles);
                break;
            }

            // Later steps read `clickedTile` as the current step tile: rotation, damage text and
            // the infinite-fuel movement cost.
            MapGO.clickedTile = pathTileGO;
            RemoveFogOfWarAroundUnit();

            // A hidden hostile unit on this tile stops the unit before it enters, so `lastTileGO`
            // stays on the previous tile.
            if (CheckForAmbush(pathTileGO, targetTileGO, isWeakToObstacles))
            {
                break;
            }

            // Stop rules for computer players only. Entering sea while not on a boat, landing from
            // a boat after some MP were already spent, crossing a river without the ability or an
            // allied unit there, or crossing a destroyed bridge without engineers, amphibious or
            // boat abilities all end the walk. Frozen tiles lift the sea, river and bridge rules.
            if (
                //Sea to land for machine
                Turns.currPlayer.IsComputer && pathTileGO.tile.enumType == TileTypes.SEA && !pathTileGO.tile.Bridge && !pathTileGO.tile.isFrozen && !unit.IsOnBoat && unit.Type != "Plane" && unit.FilterType != "FilterBoat"
                || Turns.currPlayer.IsComputer && unit.IsOnBoat && pathTileGO.tile.enumType != TileTypes.SEA && unit.CurrMP != unit.MaxMP
                || Turns.currPlayer.IsComputer && pathTileGO.tile.enumType == TileTypes.RIVER && !pathTileGO.tile.isFrozen && !unit.CanMoveOnRivers() && (pathTileGO.tile.GroundUnit == null || !unit.OwnerPlayer.IsAlliedWith(pathTileGO.tile.GroundUnit.OwnerPlayer))
                || Turns.currPlayer.IsComputer && pathTileGO.tile.IsBridgeDestroyed && !pathTileGO.tile.isFrozen && !unit.IsEngineers && !unit.IsAmphibious && unit.FilterType != "FilterBoat" && unit.Type != "Plane")
            {
                break;
            }

            //Play movement sound...
            if (!hasPlayedMovementSound)
            {
                // The first matching flag wins, so a droppable unit on a boat still gets the plane
                // sound.
                string movementSound = unit.MovementSound;
                if (unit.IsTrain)
                {
                    movementSound = "Train";
                }
                else if (unit.IsDropable) // Has high priority so that boats dont screw that
                {
                    movementSound = "Heavy plane";
                }
                else if (unit.IsOnBoat)
                {
                    movementSound = "Small boat";
                }
                else if (unit.IsHorsed)
                {
                    movementSound = "Horse";
                }
                else if (unit.IsMotorized)
                {
                    movementSound = "Motorized";
                }
                else if (unit.IsMechanized)
                {
                    movementSound = "Mechanized";
                }

                // Played locally unless a computer player moves while both the unit's tile and the
                // step tile are in fog. The RPC tells the other clients regardless.
                if (!Turns.currPlayer.IsComputer || !this.tileGO.isInFogOfWar || !MapGO.clickedTile.isInFogOfWar)
                {
                    SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetMovementSound(movementSound));
                }
                Turns.instance.Execute_RPC("RPC_PlaySound", "O", new object[] { this.tileGO.tile.PosX, this.tileGO.tile.PosY, movementSound, "Movement" });

                hasPlayedMovementSound = true;
            }

            //Winter penalty
            if (!unit.IsWinterSpecialized)
                if (!unit.ImmuneToWinterDamage)
                    if (PlayerSettings.GetInstance().WinterDamageValue > 0)
                        if (pathTileGO.tile.Season == "Winter") //If the tile is in winter
                            if (!unit.OwnerPlayer.HasActivePolicy(Policies.Type.Winter_trained))
                                if (unit.Type != "Boat" && unit.Type != "Plane" && !unit.IsOnBoat && !unit.IsTrain && !unit.IsDropable)
                                {
                                    //Display damage text...
                                    if (!this.tileGO.isInFogOfWar)
                                    {
                                        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Damage_Text"));
                                        go.transform.SetParent(this.tileGO.transform);
                                        go.GetComponent<TextMeshPro>().text = (-pathTileGO.tile.MPCost * PlayerSettings.GetInstance().WinterDamageValue).ToString();
                                        Vector3 newPos = new Vector3(MapGO.clickedTile.transform.position.x, MapGO.clickedTile.transform.position.y, -20f);
                                        go.transform.position = newPos;
                                    }

                                    // Winter costs HP equal to the tile's MP cost times the
                                    // setting. For example, MP cost 2 with a setting of 5 loses 10
                                    // HP, and the label shows -10. Reaching 0 HP kills the unit
                                    // and ends the coroutine before the unit is placed on any
                                    // tile.
                                    unit.CurrHP -= pathTileGO.tile.MPCost * PlayerSettings.GetInstance().WinterDamageValue;

                                    if (unit.CurrHP <= 0)
                                    {
                                        isMoving = false;
                                        unit.CurrHP = 0;
                                        KillUnit(true, false);
                                        yield break;
                                    }
                                }

            if (!unit.OwnerPlayer.IsComputer && unit.OwnerName == Turns.currPlayer.Name)
            {
                MapGO.instance.selectedUnitIcon.SetActive(false);
            }

            ShowSelectedUnitStats();

            // Rotates from the current tile toward the step tile, since `clickedTile` now holds
            // the step tile.
            RotateUnit(this.tileGO, MapGO.clickedTile);

            // Recorded before entering, so a later `break` leaves the unit on the last tile
            // actually entered.
            lastTileGO = pathTileGO;

            // Start moving 
            startTime = Time.time;
            // These shared fields drive `DoMoveAnimation` and must be set before it starts.
            // `startTime` is taken just before, so the interpolation begins at fraction 0.
            startPos = transform.position;
            endPos = new Vector3(pathTileGO.transform.position.x, pathTileGO.transform.position.y, -1);
            journeyLength = Vector2.Distance(startPos, endPos);
            isMoving = true;

            unit.NumberOfTilesMovedDuringCurrentTurn++;

            // From here on, `this.tileGO` is the step tile. The fog, boat, victory point and mine
            // code below relies on that.
            this.tileGO = pathTileGO;

            // Assign unit to the next tile when retreating
            if (isRetreating)
            {
                // Only retreats put the unit into each tile slot as they go. Normal moves are
                // placed once, after the loop.
                AssignUnitToTile(lastTileGO);
            }

            // A new animation coroutine starts each step. Earlier ones keep running while
            // `isMoving` is true, and since all of them read the same shared fields they write the
            // same position.
            StartCoroutine(DoMoveAnimation());

            //Reveal FoW...
            if (Turns.humanPlayer != null)
            {
                // Fog is lifted only for the human viewer's own or allied units, or in AI-only
                // games.
                if (MapGO.IsAIOnly || unit.OwnerName == Turns.humanPlayer.Name || Turns.humanPlayer.IsAlliedWith(unit.OwnerPlayer))
                {
                    this.tileGO.RemoveFogOfWar();
                }
            }

            // Boarding and leaving boats
            if (unit.IsOnBoat && tileGO.tile.enumType != TileTypes.SEA)
            {
                // A unit on a boat that reaches a non-sea tile disembarks.
                EmbarkDisembarkBoat(true);
            }

            this.tileGO.CaptureVP(unit);

            unit.TotalDistance++;

            // Planes pay 1 MP per tile on any terrain. Autonomy drops only when infinite fuel is
            // off.
            if (unit.Type == "Plane")
            {
                if (!PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel)
                {
                    unit.CurrMP--;
                    unit.CurrAutonomy--;
                }
                else
                {
                    unit.CurrMP--;
                }
            }
            else
            {
                // With infinite fuel, ground units pay the step tile's full cost and keep their
                // autonomy. Otherwise a river tile holding a pontoon bridge is free, and tanks or
                // mechanized units pay half on road or plain, clamped to at least 1. For example,
                // cost 3 gives 1.5, which the byte cast makes 1, and cost 1 gives 0.5, which is
                // clamped up to 1.
                if (PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel)
                    unit.CurrMP -= MapGO.clickedTile.tile.MPCost;
                else
                {
                    if (pathTileGO.tile.enumType != TileTypes.RIVER ||
                        pathTileGO.tile.GroundUnit == null ||
                        !pathTileGO.tile.GroundUnit.IsPontoonBridge)
                    {
                        if (pathTileGO.tile.isRoadOrPlain &&
                            (unit.Type == "Tank" || unit.IsMechanized))
                        {
                            unit.CurrMP -= (byte)Mathf.Clamp((float)pathTileGO.tile.MPCost / 2, 1,
                                pathTileGO.tile.MPCost);
                            unit.CurrAutonomy -= (byte)Mathf.Clamp((float)pathTileGO.tile.MPCost / 2, 1,
                                pathTileGO.tile.MPCost);
                        }
                        else
                        {
                            unit.CurrMP -= pathTileGO.tile.MPCost;
                            unit.CurrAutonomy -= pathTileGO.tile.MPCost;
                        }
                    }
                }
            }

            // Any value below 0 or above the maximum becomes 0, so overspending leaves the unit
            // with no MP or autonomy.
            if (unit.CurrMP < 0 || unit.CurrMP > unit.MaxMP)
                unit.CurrMP = 0;

            if (unit.CurrAutonomy < 0 || unit.CurrAutonomy > unit.MaxAutonomy)
                unit.CurrAutonomy = 0;

            // The wait matches the animation time of distance divided by speed. Human moves skip
            // it while retreating, and computer moves skip it under fast-AI settings. With only
            // fast allies set and no network room, computer moves still wait for units of a
            // faction other than the human's, unless the human is neutral.
            if (!PlayerSettings.GetInstance().IsQuickMovement)
            {
                //Speed...If the unit is retreating, then wait till the retreat has animation is done
                if (!unit.OwnerPlayer.IsComputer)
                {
                    if (!isRetreating)
                        yield return new WaitForSeconds(journeyLength / _speed);
                }
                else
                {
                    if (!PlayerSettings.GetInstance().FastAI &&
                        !PlayerSettings.GetInstance().FastAllies)
                    {
                        yield return new WaitForSeconds(journeyLength / _speed);
                    }
                    else if (PlayerSettings.GetInstance().FastAllies && !PhotonNetwork.InRoom)
                    {
                        if (Turns.humanPlayer != null)
                            if (Turns.humanPlayer.Faction != "Neutral" && unit.OwnerPlayer.Faction != Turns.humanPlayer.Faction)
                            {
                                yield return new WaitForSeconds(journeyLength / _speed);
                            }
                    }
                }
            }

            //Finally...round up the position
            gameObject.transform.position = new Vector3(pathTileGO.transform.position.x,
                                                                              pathTileGO.transform.position.y,
                                                                              gameObject.transform.position.z);

            //If it's not stopping....then do damage to the ground unit that it's in there
            if (unit.Type != "Plane" &&
                pathTileGO.groundUnitGO != null &&
                pathTileGO.groundUnitGO.unit.IsMine &&
                !unit.OwnerPlayer.IsAlliedWith(pathTileGO.groundUnitGO.unit.OwnerPlayer))
            {
                // A hostile mine is triggered by any unit on a boat, or by a unit that is not a
                // mine flail, engineers or destroyer. Those three disarm it instead.
                if (unit.IsOnBoat ||
                    !unit.IsMineFlail &&
                    !unit.IsEngineers &&
                    !unit.IsDestroyer)
                {
                    //Sound
                    string attackSound = pathTileGO.groundUnitGO.unit.AttackSound;
                    if (!this.tileGO.isInFogOfWar)
                    {
                        SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetAttackSound(attackSound));
                    }

                    Turns.instance.Execute_RPC("RPC_PlaySound", "O", new object[] { this.tileGO.tile.PosX, this.tileGO.tile.PosY, attackSound, "Attack" });

                    if (!unit.OwnerPlayer.IsComputer)
                        SteamManager.UnlockAchievement("Watch your step");

                    //damage

                    if (this.unit.Type == "Tank" || this.unit.IsTrain || this.unit.Type == "Boat" || this.unit.FilterType == "FilterBuilding")
                    {
                        // Integer `Random.Range` excludes its upper bound, so damage falls from 10
                        // up to HardDamage minus 1. Magnetic mines add 15%, rounded: 40 becomes
                        // 46. Unit types outside both branches take no damage.
                        int computedHardDamage =
                            UnityEngine.Random.Range(10, pathTileGO.groundUnitGO.unit.HardDamage);
                        if (pathTileGO.groundUnitGO.unit.OwnerPlayer != null &&
                            pathTileGO.groundUnitGO.unit.OwnerPlayer.HasActivePolicy(Policies.Type.Magnetic_mines))
                        {
                            computedHardDamage += (int)Math.Round(computedHardDamage * 0.15f);
                        }

                        unit.CurrHP -= computedHardDamage;
                        pathTileGO.groundUnitGO.unit.FinalDamage = computedHardDamage;
                    }
                    else if (this.unit.Type == "Infantry" || this.unit.Type == "AA" || this.unit.Type == "Artillery" || this.unit.IsEngineers)
                    {
                        int computedSoftDamage = UnityEngine.Random.Range(10, pathTileGO.groundUnitGO.unit.SoftDamage);
                        unit.CurrHP -= computedSoftDamage;
                        pathTileGO.groundUnitGO.unit.FinalDamage = computedSoftDamage;
                    }

                    //Display damage text...
                    DisplayDamage(pathTileGO.groundUnitGO, this);
                }
                else
                {
                    //Unlock achievement
                    if (this.unit.IsMineFlail && !this.unit.OwnerPlayer.IsComputer)
                    {
                        SteamManager.UnlockAchievement("Mine flail");
                    }

                    //Sound
                    if (!this.tileGO.isInFogOfWar)
                        SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetUISound("Unfield unit"));

                    //Display damage text...
                    GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Damage_Text"), this.tileGO.transform);
                    go.GetComponent<TextMeshPro>().text = LocalizationManager.Translate("action-disarmed mine");
                    go.GetComponent<TextMeshPro>().color = new Color(0.2f, 0.6f, 0.2f);
                    Vector3 newPos = new Vector3(this.tileGO.transform.position.x, this.tileGO.transform.position.y, -20f);
                    go.transform.position = newPos;
                }

                // After either branch the mine is killed and the unit takes its tile, so every
                // mine encounter ends the walk and rules out undo.
                UpdateAllUnitsInfo();
                RemoveFogOfWarAroundUnit();

                //Kill the ground unit
                pathTileGO.groundUnitGO.KillUnit(true, true);

                //Assign the attacking unit to the new tile
                AssignUnitToTile(pathTileGO);

                // Death here ends the coroutine. The unit was already assigned to the mine tile
                // just above.
                if (unit.CurrHP <= 0)
                {
                    unit.CurrHP = 0;
                    isMoving = false;
                    canUndo = false;
                    KillUnit(true, true);
                    yield break;
                }

                canUndo = false;
                break;
            }

            // With realistic planes, a plane left with no MP and no autonomy and no airport nearby
            // crashes on this tile. The move RPC goes out before the kill so other clients see
            // where it fell.
            if (PlayerSettings.GetInstance().RealisticPlanes)
            {
                if (unit.Type == "Plane" && unit.CurrMP <= 0 && unit.CurrAutonomy <= 0)
                {
                    if (!MapGO.IsThereACertainTileAround(pathTileGO, "Airport"))
                    {
                        //Assign the self unit to the movet tile
                        AssignUnitToTile(pathTileGO);

                        isMoving = false;
                        unit.HasMoved = true;
                        canUndo = false;
                        unit.CurrHP = 0;

                        Turns.instance.Execute_RPC("RPC_MoveUnit", "O", new object[] { originalTileGO.tile.PosX, originalTileGO.tile.PosY,
                                            unit.ID, unit.OwnerName, pathTileGO.tile.PosX, pathTileGO.tile.PosY });

                        KillUnit(true, true);

                        yield break;
                    }
                }
            }

            // Computer-controlled engineers halt on a destroyed bridge tile that is empty or holds
            // themselves. Any unit halts once its MP reach 0.
            if ((pathTileGO.tile.IsBridgeDestroyed && unit.IsEngineers && unit.OwnerPlayer.IsComputer &&
                       (pathTileGO.groundUnitGO == null || pathTileGO.groundUnitGO == this))
                   || unit.CurrMP <= 0)
            {
                break;
            }
        }

        // `problematicTile` is always set whenever `canReachTargetTile` is false, because each
        // place that clears the flag also assigns it. The tile is marked visible in every case. It
        // is fully revealed when fog is off, in AI-only games, or when the viewer is allied with
        // the mover.
        if (!canReachTargetTile)
        {
            problematicTile.tile.isVisible = true;
            bool shouldRevealObstruction = false;
            if (!PlayerSettings.GetInstance().IsFogOfWar)
            {
                shouldRevealObstruction = true;
            }
            else if (MapGO.IsAIOnly)
            {
                shouldRevealObstruction = true;
            }
            else if ((Turns.humanPlayer != null ? Turns.humanPlayer : Turns.currPlayer).IsAlliedWith(this.unit.OwnerPlayer))
            {
                shouldRevealObstruction = true;
            }
            if (shouldRevealObstruction)
            {
                // The message and highlight appear only for human movers, and not for
                // zone-of-control stops.
                if (!this.unit.OwnerPlayer.IsComputer && !becauseOfEnemyZoC)
                {
                    UIManager.ShowMessage(LocalizationManager.Translate("info-obstructed path"), 2f);
                    StartCoroutine(UIManager.instance.HighlighTile(problematicTile.transform.position.x, problematicTile.transform.position.y));
                }
                problematicTile.RemoveFogOfWar();
                if (problematicTile.airUnitGO != null)
                {
                    problematicTile.airUnitGO.UpdateAllUnitsInfo();
                }
                if (problematicTile.groundUnitGO != null)
                {
                    problematicTile.groundUnitGO.UpdateAllUnitsInfo();
                }
            }
        }

        //Assign the self unit to the final tile
        AssignUnitToTile(lastTileGO);

        // Clearing this ends every animation coroutine started during the walk.
        isMoving = false;

        // Retreats and overruns do not use an action point or count as the unit's move.
        if (!isRetreating && !overrunning)
        {
            unit.HasMoved = true;
            unit.AddRemoveActionPoints(-1);
        }

        unit.NumberOfTimesTheUnitMoved++;

        // Clean-up
        listOfpotentialTiles.Clear();
        currentPath.Clear();
        // Any move drops entrenchment to 0.
        unit.EntrenchmentLevel = 0;

        if (MapGO.selectedUnitGO == this)
            UIManager.instance.selectedUnitUI.Show(this);

        //Fast units that moved more than one tile can no longer attack
        if (!unit.IsOnBoat && unit.FilterType != "FilterInfantry" && unit.NumberOfTilesMovedDuringCurrentTurn > 1)
        {
            if (unit.IsMotorized || unit.IsMechanized || unit.IsHorsed)
            {
                unit.HasAttacked = true;
            }
        }

        RemoveFogOfWarAroundUnit();

        if (!unit.OwnerPlayer.IsComputer)
        {
            if (!isRetreating)
                SelectUnit(false);

            CheckAchievements();
        }

        isRetreating = false;
        overrunning = false;

        // Other clients get the whole move from the original tile to the final one, then a full
        // sync of the unit's state.
        Turns.instance.Execute_RPC("RPC_MoveUnit", "O", new object[] { originalTileGO.tile.PosX, originalTileGO.tile.PosY,
                                            unit.ID, unit.OwnerName, this.tileGO.tile.PosX, this.tileGO.tile.PosY });

        Turns.instance.Execute_RPC("RPC_SyncUnit", "O", new object[] { this.unit, false });

        //Convoys
        if (unit.IsConvoy)
        {
            foreach (Tile t in this.tileGO.tile.neighbours)
            {
                if (t.IsVictoryPoint && t.OwnerName != this.unit.OwnerName && this.unit.OwnerPlayer.IsAlliedWith(t.ownerPlayer))
                {
                    // A convoy next to an allied victory point owned by another player is
                    // consumed. The refund is CustomCost times min(CurrHP / BaseMaxHP, 1), rounded
                    // away from zero: cost 100 at 7/10 HP pays 70. Only the first such neighbour
                    // pays.
                    float computedModifier = (float)this.unit.CurrHP / (float)this.unit.BaseMaxHP;

                    if (computedModifier > 1f)
                        computedModifier = 1f;

                    int computedRefund = (int)Math.Round(this.unit.CustomCost * computedModifier, MidpointRounding.AwayFromZero);

                    t.ownerPlayer.AddMoney(computedRefund, true);
                    //Notification
                    Notification noti = new Notification(NotificationTypes.MONEY_TRANSFER, t.ownerPlayer.Name, t.tileGO.transform.position.x, t.tileGO.transform.position.y, string.Empty, true);
                    noti.Amount = computedRefund;
                    noti.SenderName = this.unit.OwnerPlayer.Name;

                    GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Damage_Text"), this.tileGO.transform);
                    go.GetComponent<TextMeshPro>().text = "+" + computedRefund;
                    go.GetComponent<TextMeshPro>().color = new Color(0.2f, 0.6f, 0.2f);
                    Vector3 newPos = new Vector3(this.tileGO.transform.position.x, this.tileGO.transform.position.y, -20f);
                    go.transform.position = newPos;

                    _convoyArrived = true;
                    unit.CurrHP = 0;
                    KillUnit(true, false);

                    // Computer players skip the achievement.
                    if (unit.OwnerPlayer.IsComputer) break;
                    SteamManager.UnlockAchievement("War effort");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Writes the unit into the tile's air or ground slot, then removes the first waypoint matching
    /// this tile. Reaching the last remaining waypoint raises a destination notification at the
    /// unit's current tile.
    /// </summary>
    void AssignUnitToTile(TileGO p_tileGO)
    {
        if (this.unit.Type == "Plane")
        {
            p_tileGO.tile.AirUnit = this.unit;
            p_tileGO.airUnitGO = this;
        }
        else
        {
            p_tileGO.tile.GroundUnit = this.unit;
            p_tileGO.groundUnitGO = this;
        }

        if (unit.Waypoints != null)
            for (int i = 0; i < unit.Waypoints.Count; i++)
            {
                if (unit.Waypoints[i][0] == p_tileGO.tile.PosX && unit.Waypoints[i][1] == p_tileGO.tile.PosY)
                {
                    if (unit.Waypoints.Count == 1)
                    {
                        //Send notification
                        Notification noti1 = new Notification(NotificationTypes.UNIT_REACHED_DESTINATION, unit.OwnerPlayer.Name, tileGO.transform.position.x, tileGO.transform.position.y, unit.GetUnitName(), true);
                    }

                    unit.Waypoints.RemoveAt(i);
                    break;
                }
            }
    }

    /// <summary>
    /// Fraction = elapsed time × speed / length. `Vector3.Lerp` clamps it to 1, so the unit rests
    /// on `endPos` until the next step or until `isMoving` clears.
    /// </summary>
    IEnumerator DoMoveAnimation()
    {
        while (isMoving)
        {
            float distCovered = (Time.time - startTime) * _speed;
            float fracJourney = distCovered / journeyLength;

            transform.position = Vector3.Lerp(startPos, endPos, fracJourney);

            yield return null;
        }
    }

    /// <summary>
    /// Returns true when the tile must not be entered, and also disables undo. Planes are stopped
    /// by any hostile air unit, and the ambush fight and notification happen only when it is not
    /// raining. Ground units are stopped by hostile non-mine units. Armour obstacles block only
    /// obstacle-weak units or the target tile, and never start an ambush.
    /// </summary>
    bool CheckForAmbush(TileGO p_tileAboutToEnterGO, TileGO p_targetMoveTileGO, bool p_weakToObstacles)
    {
        if (this.unit.Type == "Plane")
        {
            if (p_tileAboutToEnterGO.airUnitGO != null && !this.unit.OwnerPlayer.IsAlliedWith(p_tileAboutToEnterGO.airUnitGO.unit.OwnerPlayer))
            {
                if (!Turns.isRaining)
                {
                    new Notification(NotificationTypes.UNIT_AMBUSH, p_tileAboutToEnterGO.airUnitGO.unit.OwnerPlayer.Name, tileGO.transform.position.x, tileGO.transform.position.y, this.unit.GetUnitName(), false);
                    StartCoroutine(CR_Ambush(p_tileAboutToEnterGO.airUnitGO));
                }
                canUndo = false;
                return true;
            }
        }
        else
        {
            if (p_tileAboutToEnterGO.groundUnitGO != null && !p_tileAboutToEnterGO.groundUnitGO.unit.IsMine && !this.unit.OwnerPlayer.IsAlliedWith(p_tileAboutToEnterGO.groundUnitGO.unit.OwnerPlayer))
            {
                if (p_tileAboutToEnterGO.groundUnitGO.unit.IsArmourObstacle)
                {
                    if (p_weakToObstacles || p_tileAboutToEnterGO == p_targetMoveTileGO)
                    {
                        canUndo = false;
                        return true;
                    }
                }
                else
                {
                    new Notification(NotificationTypes.UNIT_AMBUSH, p_tileAboutToEnterGO.groundUnitGO.unit.OwnerPlayer.Name, tileGO.transform.position.x, tileGO.transform.position.y, this.unit.GetUnitName(), false);
                    StartCoroutine(CR_Ambush(p_tileAboutToEnterGO.groundUnitGO));
                    canUndo = false;
                    return true;
                }
            }
        }
        return false;
    }
}
