/*
 * Decides what a unit does after an attack: fall back one tile, be redeployed, or surrender and
 * possibly be captured. It also turns units to face an attacker or their direction of travel, and
 * draws range overlays. OnMouseOver drives the per-frame hover and click handling: the hover
 * panel, the sleep toggle, attacks, resupply, selection and the Shift-swap, which CanSwapUnits
 * gates. These paths share global state through MapGO.selectedUnitGO, MapGO.listOfTargetedUnit,
 * MapGO.clickedTile and Turns.currPlayer. AttackUnit can clear the selection, so callers re-check
 * MapGO.selectedUnitGO afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public partial class UnitGO : MonoBehaviour
{
    /// <summary>
    /// Moves the unit one tile away from the averaged position of nearby enemies. If no tile
    /// qualifies and only allied units block the neighbours, it redeploys instead. Otherwise it may
    /// surrender to p_attackerUnitGO. During another player's turn, it ends by restoring the unit's
    /// turn resources.
    /// </summary>
    private void Retreat(UnitGO p_attackerUnitGO)
    {
        // Dead units return before any state changes.
        if (unit.CurrHP <= 0 || unit.IsDead) return;
        // Buildings, planes, embarked units, trains and units already moving never retreat, and
        // they also skip the turn-resource reset at the end.
        if (unit.FilterType == "FilterBuilding" || unit.Type == "Plane" || unit.IsOnBoat || unit.IsArmouredTrain || unit.IsTrain || isMoving) return;

        // x and y accumulate the centroid of threatening tiles. For example, enemies at (0,0) and
        // (4,2) give (2,1). With no threats the point stays at (0,0), so the pick below favours
        // the neighbour farthest from the world origin.
        float x = 0;
        float y = 0;
        int count = 0;
        foreach (Tile neighbour in StaticClass.GetAllTilesInRadiusAround(tileGO.tile, 1))
        {
            // Ground units count only when they have an owner who is at war with this unit's
            // owner.
            if (neighbour.tileGO.groundUnitGO != null && neighbour.tileGO.groundUnitGO.unit.OwnerPlayer != null)
            {
                if (unit.OwnerPlayer.IsAtWarWith(neighbour.tileGO.groundUnitGO.unit.OwnerPlayer))
                {
                    x += neighbour.tileGO.transform.position.x;
                    y += neighbour.tileGO.transform.position.y;
                    count++;
                }
            }

            // Enemy air units add to the threat point only while the selected unit is a commander,
            // and recon planes never count.
            if (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO.unit.IsCommander)
            {
                if (neighbour.tileGO.airUnitGO != null && neighbour.tileGO.airUnitGO.unit.OwnerPlayer != null)
                {
                    if (unit.OwnerPlayer.IsAtWarWith(neighbour.tileGO.airUnitGO.unit.OwnerPlayer))
                    {
                        if (!neighbour.tileGO.airUnitGO.unit.IsRecon)
                        {
                            x += neighbour.tileGO.transform.position.x;
                            y += neighbour.tileGO.transform.position.y;
                            count++;
                        }
                    }
                }
            }
        }
        // Guards against division by zero when nothing threatening was found.
        if (count != 0)
        {
            x /= count;
            y /= count;
        }

        // alliedNeighbour records whether an allied ground unit occupies any affordable neighbour.
        // farthestNeighbour holds the best free tile found so far.
        bool alliedNeighbour = false;
        TileGO farthestNeighbour = null;
        foreach (Tile neighbour in tileGO.tile.neighbours)
        {
            // Compares against MaxMP, not CurrMP, so a unit that spent its movement this turn can
            // still fall back into any tile it could enter at full MP.
            if (unit.MaxMP - neighbour.MPCost >= 0)
            {
                // Occupied tiles are never retreat targets; they only set the allied flag.
                if (neighbour.tileGO.groundUnitGO != null)
                {
                    if (unit.OwnerPlayer.IsAlliedWith(neighbour.tileGO.groundUnitGO.unit.OwnerPlayer))
                    {
                        alliedNeighbour = true;
                    }
                }
                else
                {
                    if (!neighbour.IsBridgeDestroyed)
                    {
                        // The tile's owner must be none, an ally or an enemy at war. A tile owned
                        // by a player who is neither allied nor at war is skipped.
                        if (neighbour.ownerPlayer == null || unit.OwnerPlayer.IsAlliedWith(neighbour.ownerPlayer) || unit.OwnerPlayer.IsAtWarWith(neighbour.ownerPlayer))
                        {
                            // Boats may only fall back onto unfrozen sea.
                            if (unit.FilterType == "FilterBoat")
                            {
                                if (neighbour.Type != "Sea")
                                {
                                    continue;
                                }
                                else if (neighbour.isFrozen == true)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (unit.FilterType != "FilterBoat")
                                {
                                    // Land units skip unfrozen sea, skip mountains unless they are
                                    // mountaineers that are neither motorized nor mechanized, and
                                    // skip rivers unless they are engineers or amphibious. Frozen
                                    // sea stays allowed.
                                    if (neighbour.Type == "Sea" && neighbour.isFrozen == false || neighbour.Type == "Mountain" && (unit.IsMountaineer == false || unit.IsMotorized || unit.IsMechanized) || neighbour.Type == "River" && unit.IsEngineers == false && unit.IsAmphibious == false)
                                    {
                                        continue;
                                    }
                                }
                            }

                            // Marsh accepts only units whose FilterType is infantry.
                            if (neighbour.Type == "Marsh")
                            {
                                if (unit.FilterType != "FilterInfantry")
                                {
                                    continue;
                                }
                            }

                            // Applies the same owner rule as above to terrainOwner.
                            if (neighbour.terrainOwner == null || unit.OwnerPlayer.IsAlliedWith(neighbour.terrainOwner) || unit.OwnerPlayer.IsAtWarWith(neighbour.terrainOwner))
                            {
                                // The first accepted tile seeds the choice. A later tile replaces
                                // it only when strictly farther from the threat point, so ties
                                // keep the earlier one in neighbours order.
                                if (farthestNeighbour == null) farthestNeighbour = neighbour.tileGO;
                                if (Vector2.Distance(new Vector2(x, y), farthestNeighbour.transform.position) < Vector2.Distance(new Vector2(x, y), neighbour.tileGO.transform.position))
                                {
                                    farthestNeighbour = neighbour.tileGO;
                                }
                            }
                        }
                    }
                }
            }
        }

        // A unit hemmed in only by allies is redeployed rather than forced to surrender.
        if (alliedNeighbour && farthestNeighbour == null)
        {
            unit.RedeployUnit(false, true);
            return;
        }

        if (farthestNeighbour != null)
        {
            // Each successful retreat costs 15 morale.
            unit.AddMorale(-15);

            // The floating "retreat" label appears when either the attacker's tile or this unit's
            // tile is outside fog of war.
            if (p_attackerUnitGO.tileGO.isInFogOfWar == false || tileGO.isInFogOfWar == false)
            {
                GameObject damageText = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Damage_Text"));
                damageText.transform.SetParent(tileGO.transform);
                damageText.GetComponent<TextMeshPro>().text = LocalizationManager.Translate("action-retreat");
                // The label sits 5 units above the tile at z -20, grows from zero to full size
                // over 0.5 s, and is destroyed after 2 s.
                Vector3 vector1 = new Vector3(tileGO.transform.position.x, tileGO.transform.position.y + 5, -20);
                damageText.transform.position = vector1;
                damageText.transform.localScale = Vector3.zero;
                LeanTween.scale(damageText, Vector3.one, .5f).setEaseOutCubic();
                Destroy(damageText, 2f);
            }

            // Builds a one-tile path for the movement coroutine. The object is activated first
            // because Unity cannot start a coroutine on an inactive GameObject.
            currentPath = new List<TileGO>();
            currentPath.Add(farthestNeighbour);
            gameObject.SetActive(true);
            isRetreating = true;
            // isRetreating and the attacker's canOverrun are set before the move starts.
            p_attackerUnitGO.canOverrun = true;
            StartCoroutine(CR_MoveUnitToAllTilesOfItsPath());

            // The achievement unlocks only for a human-owned attacker that is also the currently
            // selected unit.
            if (p_attackerUnitGO.unit.OwnerPlayer != null)
            {
                if (!p_attackerUnitGO.unit.OwnerPlayer.IsComputer)
                {
                    if (p_attackerUnitGO == MapGO.selectedUnitGO)
                    {
                        SteamManager.UnlockAchievement("Retreat");
                    }
                }
            }
        }
        else
        {
            // Without a retreat tile, a unit surrenders only if it is not political, its owner's
            // Country is not "Japan", and the attacker has MaxMP above 0. Otherwise it stays where
            // it is.
            if (unit.IsPoliticalUnit == false)
            {
                if (unit.OwnerPlayer.Country != "Japan")
                {
                    if (p_attackerUnitGO.unit.MaxMP > 0)
                    {
                        Surrender(p_attackerUnitGO);
                    }
                }
            }
        }

        // When the unit belongs to a player other than the one whose turn it is, its attack, move
        // and MP flags are reset and one action point is added. This runs after both the retreat
        // and the surrender branch.
        if (unit.OwnerPlayer.Country != Turns.currPlayer.Country)
        {
            unit.HasAttacked = false;
            unit.AddRemoveActionPoints(1);
            unit.HasMoved = false;
            unit.CurrMP = unit.MaxMP;
            unit.NumberOfTilesMovedDuringCurrentTurn = 0;
        }
    }

    /// <summary>
    /// Plays a surrender animation when visible, marks the unit surrendered, and for capturable
    /// units resets it to a fresh level-1 state with history entries. It then kills the unit and
    /// credits the capturing unit's owner with one destroyed unit for the game and for the turn.
    /// </summary>
    private void Surrender(UnitGO p_unitCapturing)
    {
        // The icon is drawn only when the tile is outside fog of war and the unit is inside the
        // camera's view.
        if (tileGO.isInFogOfWar == false && CameraGO.instance.IsWithinFOV(this.transform.position))
        {
            GameObject surrender = Instantiate(Resources.Load<GameObject>("Surrender"));
            surrender.transform.SetParent(tileGO.transform);
            Vector3 vector1 = new Vector3(tileGO.transform.position.x + 2, tileGO.transform.position.y + 2, -5);
            surrender.transform.position = vector1;
            // The icon swings between 0 and 40 degrees indefinitely until the 2 s Destroy removes
            // it.
            LeanTween.rotateZ(surrender, 40, 0.55f).setLoopPingPong().setFrom(0).setRepeat(-1);
            Destroy(surrender, 2f);
        }

        // _surrendered is set even when NoCapture holds, while _captured is set only for
        // capturable units. Both are set before CheckAchievements and KillUnit are called.
        _surrendered = true;
        if (unit.NoCapture == false)
        {
            _captured = true;
            // Zeroes experience, HP, entrenchment, category and custom name, and sets
            // TurnToProduce to 1.
            unit.XP = 0;
            unit.Lvl = 1;
            unit.IsPoliticalUnit = false;
            unit.CurrHP = 0;
            unit.CategoryID = 0;
            unit.CustomName = null;
            unit.EntrenchmentLevel = 0;
            unit.TurnToProduce = 1;

            // The city name is appended in parentheses only when the tile has one. The captor's
            // entry goes to MapGO.selectedUnitGO when one is selected, not to p_unitCapturing.
            if (string.IsNullOrEmpty(tileGO.tile.CityName))
            {
                unit.AddToHistory(LocalizationManager.Translate("history-surrendered"));
                if (MapGO.selectedUnitGO != null)
                {
                    MapGO.selectedUnitGO.unit.AddToHistory(LocalizationManager.Translate("history-captured") + unit.Name);
                }
            }
            else
            {
                unit.AddToHistory(LocalizationManager.Translate("history-surrendered") + " (" + tileGO.tile.CityName + ").");
                if (MapGO.selectedUnitGO != null)
                {
                    MapGO.selectedUnitGO.unit.AddToHistory(LocalizationManager.Translate("history-captured") + unit.Name + " (" + tileGO.tile.CityName + ").");
                }
            }
        }

        CheckAchievements();
        KillUnit(true, false);
        // The counters are bumped after KillUnit and read p_unitCapturing's owner.
        p_unitCapturing.unit.OwnerPlayer.TotalUnitsDestroyed++;
        p_unitCapturing.unit.OwnerPlayer.TurnUnitsDestroyed++;
    }

    /// <summary>
    /// Turns p_unitGOtoRotate to face p_refUnitGO. Nothing happens in NATO display mode, when
    /// either argument is null, or when the unit's AllowedRotation is neither LEFT_RIGHT nor ALL.
    /// </summary>
    public void RotateAttackedUnit(UnitGO p_unitGOtoRotate, UnitGO p_refUnitGO)
    {
        if (UIManager.isNATO) return;

        if (p_unitGOtoRotate == null || p_refUnitGO == null) return;

        // For left/right units only x matters: the unit faces west when the reference is to its
        // left and east when it is to its right. Equal x keeps the current facing.
        if (p_unitGOtoRotate.unit.AllowedRotation == AllowedRotations.LEFT_RIGHT)
        {
            if (p_unitGOtoRotate.transform.position.x > p_refUnitGO.transform.position.x)
            {
                p_unitGOtoRotate.unit.FacingRotation = FacingRotations.WEST;
            }
            else if (p_unitGOtoRotate.transform.position.x < p_refUnitGO.transform.position.x)
            {
                p_unitGOtoRotate.unit.FacingRotation = FacingRotations.EAST;
            }
            p_unitGOtoRotate.SetUnitRotation();
        }

        else if (p_unitGOtoRotate.unit.AllowedRotation == AllowedRotations.ALL)
        {
            // First pass for fully rotating units: an x difference gives EAST or WEST, and y is
            // compared only when x is equal. The tile-based pass below may overwrite this result.
            if (p_unitGOtoRotate.transform.position.x > p_refUnitGO.transform.position.x)
            {
                p_unitGOtoRotate.unit.FacingRotation = FacingRotations.WEST;
            }
            else if (p_unitGOtoRotate.transform.position.x < p_refUnitGO.transform.position.x)
            {
                p_unitGOtoRotate.unit.FacingRotation = FacingRotations.EAST;
            }
            else if (p_unitGOtoRotate.transform.position.y < p_refUnitGO.transform.position.y)
            {
                p_unitGOtoRotate.unit.FacingRotation = FacingRotations.NORTH;
            }
            else if (p_unitGOtoRotate.transform.position.y > p_refUnitGO.transform.position.y)
            {
                p_unitGOtoRotate.unit.FacingRotation = FacingRotations.SOUTH;
            }

            // Tiles in the same column give a pure NORTH or SOUTH facing toward the reference. For
            // example, a reference with lower y gives SOUTH.
            if (p_refUnitGO.tileGO.transform.position.x == p_unitGOtoRotate.tileGO.transform.position.x)
            {
                if (p_refUnitGO.tileGO.transform.position.y < p_unitGOtoRotate.tileGO.transform.position.y)
                {
                    p_unitGOtoRotate.unit.FacingRotation = FacingRotations.SOUTH;
                }
                else if (p_refUnitGO.tileGO.transform.position.y > p_unitGOtoRotate.tileGO.transform.position.y)
                {
                    p_unitGOtoRotate.unit.FacingRotation = FacingRotations.NORTH;
                }
            }
            else
            {
                // Diagonal facings come from the tile positions. For example, a reference with
                // higher x and lower y gives SOUTH_EAST. If the tiles differ in x but share y, no
                // case matches and the first-pass EAST or WEST remains.
                if (p_unitGOtoRotate.tileGO.tile.PosX % 2 == 0)
                {
                    if (p_refUnitGO.tileGO.transform.position.x > p_unitGOtoRotate.tileGO.transform.position.x && p_refUnitGO.tileGO.transform.position.y < p_unitGOtoRotate.tileGO.transform.position.y)
                    {
                        p_unitGOtoRotate.unit.FacingRotation = FacingRotations.SOUTH_EAST;
                    }
                    else if (p_refUnitGO.tileGO.transform.position.x < p_unitGOtoRotate.tileGO.transform.position.x && p_refUnitGO.tileGO.transform.position.y < p_unitGOtoRotate.tileGO.transform.position.y)
                    {
                        p_unitGOtoRotate.unit.FacingRotation = FacingRotations.SOUTH_WEST;
                    }
                    else if (p_refUnitGO.tileGO.transform.position.x < p_unitGOtoRotate.tileGO.transform.position.x && p_refUnitGO.tileGO.transform.position.y > p_unitGOtoRotate.tileGO.transform.position.y)
                    {
                        p_unitGOtoRotate.unit.FacingRotation = FacingRotations.NORTH_WEST;
                    }
                    else if (p_refUnitGO.tileGO.transform.position.x > p_unitGOtoRotate.tileGO.transform.position.x && p_refUnitGO.tileGO.transform.position.y > p_unitGOtoRotate.tileGO.transform.position.y)
                    {
                        p_unitGOtoRotate.unit.FacingRotation = FacingRotations.NORTH_EAST;
                    }
                }
                else
                {
                    if (p_refUnitGO.tileGO.transform.position.x > p_unitGOtoRotate.tileGO.transform.position.x && p_refUnitGO.tileGO.transform.position.y < p_unitGOtoRotate.tileGO.transform.position.y)
                    {
                        p_unitGOtoRotate.unit.FacingRotation = FacingRotations.SOUTH_EAST;
                    }
                    else if (p_refUnitGO.tileGO.transform.position.x < p_unitGOtoRotate.tileGO.transform.position.x && p_refUnitGO.tileGO.transform.position.y < p_unitGOtoRotate.tileGO.transform.position.y)
                    {
                        p_unitGOtoRotate.unit.FacingRotation = FacingRotations.SOUTH_WEST;
                    }
                    else if (p_refUnitGO.tileGO.transform.position.x < p_unitGOtoRotate.tileGO.transform.position.x && p_refUnitGO.tileGO.transform.position.y > p_unitGOtoRotate.tileGO.transform.position.y)
                    {
                        p_unitGOtoRotate.unit.FacingRotation = FacingRotations.NORTH_WEST;
                    }
                    else if (p_refUnitGO.tileGO.transform.position.x > p_unitGOtoRotate.tileGO.transform.position.x && p_refUnitGO.tileGO.transform.position.y > p_unitGOtoRotate.tileGO.transform.position.y)
                    {
                        p_unitGOtoRotate.unit.FacingRotation = FacingRotations.NORTH_EAST;
                    }
                }
            }
            // Applies the chosen FacingRotation to the sprite.
            p_unitGOtoRotate.SetUnitRotation();
        }
    }

    /// <summary>
    /// Faces this unit along its step from p_departureTileGO to p_arrivalTileGO. It is skipped in
    /// NATO mode, and identical positions leave the facing unchanged.
    /// </summary>
    public void RotateUnit(TileGO p_departureTileGO, TileGO p_arrivalTileGO)
    {
        if (UIManager.isNATO) return;

        Vector3 arrivalTilePosition = p_arrivalTileGO.transform.position;
        Vector3 departureTilePosition = p_departureTileGO.transform.position;

        // Left/right units face east when moving to a higher x and west when moving to a lower x.
        if (unit.AllowedRotation == AllowedRotations.LEFT_RIGHT)
        {
            if (arrivalTilePosition.x > departureTilePosition.x)
            {
                unit.FacingRotation = FacingRotations.EAST;
            }
            else if (arrivalTilePosition.x < departureTilePosition.x)
            {
                unit.FacingRotation = FacingRotations.WEST;
            }
            this.SetUnitRotation();
        }
        else if (unit.AllowedRotation == AllowedRotations.ALL)
        {
            // A step within the same column gives NORTH for rising y and SOUTH for falling y.
            if (arrivalTilePosition.x == departureTilePosition.x)
            {
                if (arrivalTilePosition.y < departureTilePosition.y)
                {
                    unit.FacingRotation = FacingRotations.SOUTH;
                }
                else if (arrivalTilePosition.y > departureTilePosition.y)
                {
                    unit.FacingRotation = FacingRotations.NORTH;
                }
            }
            else
            {
                // A step across columns picks a diagonal by the signs of dx and dy. For example,
                // dx > 0 with dy > 0 gives NORTH_EAST. Unlike RotateAttackedUnit, there is no
                // EAST/WEST fallback here when y is unchanged.
                if (tileGO.tile.PosX % 2 == 0)
                {
                    if (arrivalTilePosition.x > departureTilePosition.x && arrivalTilePosition.y < departureTilePosition.y)
                    {
                        unit.FacingRotation = FacingRotations.SOUTH_EAST;
                    }
                    else if (arrivalTilePosition.x < departureTilePosition.x && arrivalTilePosition.y < departureTilePosition.y)
                    {
                        unit.FacingRotation = FacingRotations.SOUTH_WEST;
                    }
                    else if (arrivalTilePosition.x < departureTilePosition.x && arrivalTilePosition.y > departureTilePosition.y)
                    {
                        unit.FacingRotation = FacingRotations.NORTH_WEST;
                    }
                    else if (arrivalTilePosition.x > departureTilePosition.x && arrivalTilePosition.y > departureTilePosition.y)
                    {
                        unit.FacingRotation = FacingRotations.NORTH_EAST;
                    }
                }
                else
                {
                    if (arrivalTilePosition.x > departureTilePosition.x && arrivalTilePosition.y < departureTilePosition.y)
                    {
                        unit.FacingRotation = FacingRotations.SOUTH_EAST;
                    }
                    else if (arrivalTilePosition.x < departureTilePosition.x && arrivalTilePosition.y < departureTilePosition.y)
                    {
                        unit.FacingRotation = FacingRotations.SOUTH_WEST;
                    }
                    else if (arrivalTilePosition.x < departureTilePosition.x && arrivalTilePosition.y > departureTilePosition.y)
                    {
                        unit.FacingRotation = FacingRotations.NORTH_WEST;
                    }
                    else if (arrivalTilePosition.x > departureTilePosition.x && arrivalTilePosition.y > departureTilePosition.y)
                    {
                        unit.FacingRotation = FacingRotations.NORTH_EAST;
                    }
                }
            }
            this.SetUnitRotation();
        }
    }

    /// <summary>
    /// Spawns overlay tiles under MapGO.instance.commandersParent for every tile within the unit's
    /// range.
    /// </summary>
    private void ShowRangedRadius()
    {
        // Melee-range units (Range 1 or less) get no overlay unless they are artillery or boats.
        if (unit.Range <= 1 && unit.FilterType != "FilterArtillery" && unit.FilterType != "FilterBoat") return;

        // Embarked non-commanders and mines show nothing.
        if (unit.IsCommander == false && unit.IsOnBoat) return;
        if (unit.IsMine) return;

        // Any existing child under commandersParent stops drawing, so hovering frame after frame
        // does not stack duplicate overlays.
        if (MapGO.instance.commandersParent.childCount > 0) return;

        int rangeMax = unit.Range;
        // At most one bonus applies, rounded half-to-even. With Improved_HQ, range 5 gives 5 +
        // round(1.5) = 7. With Improved_radars, range 5 gives 5 + round(2.5) = 5 + 2 = 7, and
        // range 3 gives 3 + round(1.5) = 5.
        if (unit.IsCommander && unit.OwnerPlayer.HasActivePolicy(Policies.Type.Improved_HQ))
        {
            rangeMax += (int)Math.Round((rangeMax * 0.30f), MidpointRounding.ToEven);
        }
        else if (unit.IsRADAR && unit.OwnerPlayer.HasActivePolicy(Policies.Type.Improved_radars))
        {
            rangeMax += (int)Math.Round((rangeMax * 0.50f), MidpointRounding.ToEven);
        }

        foreach (Tile tile in StaticClass.GetAllTilesInRadiusAround(tileGO.tile, rangeMax))
        {
            GameObject rangedTile = null;
            // Commanders, and radars with MaxMP 0, mark every tile including their own with the
            // commander prefab. Other units skip their own tile and use the colour-blind prefab
            // when that setting is on.
            if (unit.IsCommander || unit.IsRADAR && unit.MaxMP == 0)
            {
                rangedTile = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Commander tile"), MapGO.instance.commandersParent);
            }
            else if (tile != tileGO.tile)
            {
                if (PlayerSettings.GetInstance().ColorBlindMode)
                {
                    rangedTile = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Ranged tile colorblind"), MapGO.instance.commandersParent);
                }
                else
                {
                    rangedTile = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Ranged tile"), MapGO.instance.commandersParent);
                }
            }

            if (rangedTile != null)
            {
                // A z of -0.4 places the overlay just in front of the tile.
                rangedTile.transform.position = new Vector3(tile.tileGO.gameObject.transform.position.x, tile.tileGO.transform.position.y, -0.4f);
            }
        }
    }

    /// <summary>
    /// Unity calls this every frame while the cursor is over the unit's collider. It shows the
    /// hover info, then handles the sleep key, the attack key, left-click selection or swap, and
    /// the history key. It ends by showing the potential damage unless an earlier branch returned.
    /// </summary>
    void OnMouseOver()
    {
        // Units in fog, and mines whose sprite alpha is 0, ignore the cursor entirely, as does
        // everything while a UI is open.
        if (UIManager.isUIOpen || tileGO.isInFogOfWar) return;
        if (unit.IsMine && unitSprite.color.a == 0) return;

        UnitGO unitGOtoShow = this;
        // Hovering the selected plane while a ground unit shares its tile shows the ground unit's
        // info instead.
        if (this == MapGO.selectedUnitGO && unit.Type == "Plane" && tileGO.groundUnitGO != null)
        {
            unitGOtoShow = tileGO.groundUnitGO;
        }

        // While the pointer is over UI, the hover panel stays only when the game is paused
        // (timeScale 0). The damage preview is hidden and nothing else is processed.
        if (StaticClass.IsPointerOverUIObject())
        {
            if (Time.timeScale == 0)
            {
                UIManager.instance.hoverUnitUI.Show(unitGOtoShow);
                ShowRangedRadius();
            }
            else
            {
                UIManager.instance.hoverUnitUI.Close();
            }

            UIManager.instance.potentialDamagePanel.SetActive(false);
            return;
        }

        ShowRangedRadius();
        UIManager.instance.hoverUnitUI.Show(unitGOtoShow);

        // The sleep key cycles NONE to SKIP to SLEEP and back to NONE. It works only on a human
        // player's unit whose owner Name matches the current player.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().PutUnitToSleep) && unit.OwnerPlayer.IsComputer == false && unit.OwnerPlayer.Name == Turns.currPlayer.Name)
        {
            if (unit.AsleepState == AsleepStates.NONE)
            {
                unit.AsleepState = AsleepStates.SKIP;
            }
            else if (unit.AsleepState == AsleepStates.SKIP)
            {
                unit.AsleepState = AsleepStates.SLEEP;
            }
            else if (unit.AsleepState == AsleepStates.SLEEP)
            {
                unit.AsleepState = AsleepStates.NONE;
            }
        }

        // Fires on release of the attack key unless the waypoint key is held. With left-click
        // camera movement on, only presses shorter than 0.2 s count as clicks.
        if (Input.GetKeyUp(PlayerSettings.GetInstance().AttackUnit) && !Input.GetKey(PlayerSettings.GetInstance().Waypoints))
        {
            if (PlayerSettings.GetInstance().MoveCameraWithLeftClick == false || PlayerSettings.GetInstance().MoveCameraWithLeftClick == true && UIManager.LeftClickTime < 0.2f)
            {
                // An allied unit can only be resupplied by a selected supply ship, or targeted by
                // a selected plane or AA unit when its tile is in MapGO.listOfTargetedUnit.
                if (Turns.currPlayer.IsAlliedWith(unit.OwnerPlayer))
                {
                    if (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO.unit.IsSupplyShip && tileGO.groundUnitGO != null)
                    {
                        MapGO.selectedUnitGO.ResupplyAlly(tileGO.groundUnitGO);
                    }

                    if (MapGO.selectedUnitGO != null && (MapGO.selectedUnitGO.unit.Type == "Plane" || MapGO.selectedUnitGO.unit.FilterType == "FilterAA"))
                    {
                        if (MapGO.listOfTargetedUnit.Contains(tileGO.gameObject) && Input.GetKeyUp(PlayerSettings.GetInstance().AttackUnit))
                        {
                            if ((PlayerSettings.GetInstance().MoveCameraWithLeftClick == false || PlayerSettings.GetInstance().MoveCameraWithLeftClick == true && UIManager.LeftClickTime < 0.2f))
                            {
                                if (MapGO.selectedUnitGO.unit.IsSupplyShip && tileGO.groundUnitGO != null)
                                {
                                    MapGO.selectedUnitGO.ResupplyAlly(tileGO.groundUnitGO);
                                    // A supply ship that can still act and stands next to the tile
                                    // stops after resupplying instead of also attacking.
                                    if (!MapGO.selectedUnitGO.unit.HasAttacked && MapGO.selectedUnitGO.unit.ActionPoints > 0)
                                    {
                                        if (MapGO.selectedUnitGO.tileGO.tile.neighbours.Contains(tileGO.tile))
                                        {
                                            return;
                                        }
                                    }
                                }

                                MapGO.clickedTile = tileGO;

                                // Planes target the ground unit on the tile, and other selected
                                // units here (AA) target the air unit.
                                if (MapGO.selectedUnitGO.unit.Type == "Plane")
                                {
                                    MapGO.selectedUnitGO.targetedUnitGO = tileGO.groundUnitGO;
                                }
                                else
                                {
                                    MapGO.selectedUnitGO.targetedUnitGO = tileGO.airUnitGO;
                                }

                                // AttackUnit may clear the selection, so AttackTile runs only if a
                                // unit is still selected.
                                MapGO.selectedUnitGO.AttackUnit(true, true, false);

                                if (MapGO.selectedUnitGO != null)
                                {
                                    MapGO.selectedUnitGO.AttackTile();
                                }

                                return;
                            }
                        }
                    }
                }
                else
                {
                    // An enemy unit is attacked only when its tile is in the selected unit's
                    // targeted list. The stopwatch restarts before the attack starts.
                    if (MapGO.selectedUnitGO != null && MapGO.listOfTargetedUnit.Contains(tileGO.gameObject))
                    {
                        MainMenu.stopwatchAttackMovement.Restart();
                        MapGO.clickedTile = tileGO;
                        MapGO.selectedUnitGO.targetedUnitGO = this;
                        MapGO.selectedUnitGO.AttackUnit(true, true, false);

                        if (MapGO.selectedUnitGO == null) return;

                        if (MapGO.selectedUnitGO.targetedUnitGO != null)
                        {
                            MapGO.selectedUnitGO.AttackTile();
                        }
                        else
                        {
                            MapGO.selectedUnitGO.AttackTile();
                        }

                        return;
                    }
                }
            }
        }

        // Left-click release on a human player's turn, ignored while drawing or erasing.
        if (Input.GetMouseButtonUp(0) && !Turns.currPlayer.IsComputer && !DrawingManager.instance.IsErasingOrDrawing())
        {
            if (PlayerSettings.GetInstance().MoveCameraWithLeftClick == false || PlayerSettings.GetInstance().MoveCameraWithLeftClick == true && UIManager.LeftClickTime < 0.2f)
            {
                if (StaticClass.IsPointerOverUIObject())
                    return;

                // Clicking the selected unit again deselects it, unless its own tile is a current
                // target.
                if (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO.gameObject == this.gameObject && !MapGO.listOfTargetedUnit.Contains(tileGO.gameObject))
                {
                    MapGO.instance.UnselectUnit();
                    return;
                }
                else
                {
                    if (Turns.currPlayer.Name == unit.OwnerName)
                    {
                        if (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO != this)
                        {
                            if (Input.GetKey(KeyCode.LeftShift))
                            {
                                // Holding Left Shift swaps the two units' tiles when CanSwapUnits
                                // allows it, and skips all other handling.
                                if (CanSwapUnits(MapGO.selectedUnitGO))
                                {
                                    SwapUnits(MapGO.selectedUnitGO);
                                    return;
                                }
                            }
                            // Same supply-ship resupply as above. An adjacent ship that can still
                            // act stops here.
                            if (MapGO.selectedUnitGO.unit.IsSupplyShip && tileGO.groundUnitGO != null)
                            {
                                MapGO.selectedUnitGO.ResupplyAlly(tileGO.groundUnitGO);
                                if (!MapGO.selectedUnitGO.unit.HasAttacked && MapGO.selectedUnitGO.unit.ActionPoints > 0)
                                {
                                    if (MapGO.selectedUnitGO.tileGO.tile.neighbours.Contains(tileGO.tile))
                                    {
                                        return;
                                    }
                                }
                            }
                            // Selection moves to this unit when both have the same Type, when the
                            // selected unit has no MP left, or when this tile is not among its
                            // move targets. Undo is disabled on the previous selection first.
                            if (MapGO.selectedUnitGO.unit.Type == unit.Type || MapGO.selectedUnitGO.unit.CurrMP == 0)
                            {
                                MapGO.selectedUnitGO.canUndo = false;
                                SelectUnit(true);
                            }
                            if (!MapGO.selectedUnitGO.listOfpotentialTiles.Contains(tileGO))
                            {
                                MapGO.selectedUnitGO.canUndo = false;
                                SelectUnit(true);
                            }
                        }
                        else
                        {
                            SelectUnit(true);
                        }

                        if (this.gameObject == MapGO.selectedUnitGO)
                        {
                            MapGO.IsPathing = false;
                        }
                    }
                    else
                    {
                        // Clicking another player's unit can only trigger a Shift-swap, which
                        // CanSwapUnits further limits to allied units.
                        if (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO != this)
                        {
                            if (Input.GetKey(KeyCode.LeftShift))
                            {
                                if (CanSwapUnits(MapGO.selectedUnitGO))
                                {
                                    SwapUnits(MapGO.selectedUnitGO);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        // The history key opens the stats menu for units outside fog of war.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().ShowUnitHistory) && !tileGO.isInFogOfWar && !DrawingManager.instance.IsErasingOrDrawing())
        {
            OpenStatsMenu();
        }

        ShowPotentialDamage();
    }

    /// <summary>
    /// Returns true when this unit and p_swapWithUnitGO may trade tiles. It checks ownership and
    /// action state, adjacency, matching unit kinds, train and terrain limits, and finally
    /// alliance. Any single failing rule returns false.
    /// </summary>
    public bool CanSwapUnits(UnitGO p_swapWithUnitGO)
    {
        if (p_swapWithUnitGO == null)
        {
            return false;
        }
        if (p_swapWithUnitGO == this)
        {
            return false;
        }
        // When not both units belong to the current player, only the side owned by the current
        // player is checked for movement and entry cost. If neither is, the else branch checks
        // this unit.
        if (p_swapWithUnitGO.unit.OwnerPlayer.Name != Turns.currPlayer.Name || unit.OwnerPlayer.Name != Turns.currPlayer.Name)
        {
            if (p_swapWithUnitGO.unit.OwnerPlayer.Name == Turns.currPlayer.Name)
            {
                if (p_swapWithUnitGO.unit.HasMoved || p_swapWithUnitGO.unit.ActionPoints <= 0)
                {
                    return false;
                }
                // Each moving unit must afford its destination. For example, CurrMP 3 against an
                // MPCost of 4 gives -1 and refuses the swap.
                if (p_swapWithUnitGO.unit.CurrMP - tileGO.tile.MPCost < 0)
                {
                    return false;
                }
            }
            else
            {
                if (unit.HasMoved || unit.ActionPoints <= 0)
                {
                    return false;
                }
                if (unit.CurrMP - p_swapWithUnitGO.tileGO.tile.MPCost < 0)
                {
                    return false;
                }
            }
        }
        else
        {
            if (p_swapWithUnitGO.unit.HasMoved || unit.HasMoved || p_swapWithUnitGO.unit.ActionPoints <= 0 || unit.ActionPoints <= 0)
            {
                return false;
            }
            if (p_swapWithUnitGO.unit.CurrMP - tileGO.tile.MPCost < 0 || unit.CurrMP - p_swapWithUnitGO.tileGO.tile.MPCost < 0)
            {
                return false;
            }
        }

        // The tiles must list each other as neighbours.
        if (!tileGO.tile.neighbours.Contains(p_swapWithUnitGO.tileGO.tile) || !p_swapWithUnitGO.tileGO.tile.neighbours.Contains(tileGO.tile))
        {
            return false;
        }

        // Planes swap only with planes and boats only with boats, and immobile units (MaxMP 0 or
        // less) never swap.
        if ((p_swapWithUnitGO.unit.Type == "Plane" && unit.Type != "Plane") || (p_swapWithUnitGO.unit.Type != "Plane" && unit.Type == "Plane"))
        {
            return false;
        }

        if ((p_swapWithUnitGO.unit.Type == "Boat" && unit.Type != "Boat") || (p_swapWithUnitGO.unit.Type != "Boat" && unit.Type == "Boat"))
        {
            return false;
        }

        if (p_swapWithUnitGO.unit.MaxMP <= 0 || unit.MaxMP <= 0)
        {
            return false;
        }

        // Armoured trains swap only with armoured trains.
        if ((p_swapWithUnitGO.unit.IsArmouredTrain && !unit.IsArmouredTrain) || (!p_swapWithUnitGO.unit.IsArmouredTrain && unit.IsArmouredTrain))
        {
            return false;
        }

        // When only one unit is a train, that train's destination must have a railroad or be a
        // City, Harbour, Factory or Refinery.
        if ((p_swapWithUnitGO.unit.IsTrain && !unit.IsTrain) || (!p_swapWithUnitGO.unit.IsTrain && unit.IsTrain))
        {
            if (p_swapWithUnitGO.unit.IsTrain && !tileGO.tile.Railroad && tileGO.tile.Type != "City" && tileGO.tile.Type != "Harbour" && tileGO.tile.Type != "Factory" && tileGO.tile.Type != "Refinery")
            {
                return false;
            }
            else if (unit.IsTrain && !p_swapWithUnitGO.tileGO.tile.Railroad && p_swapWithUnitGO.tileGO.tile.Type != "City" && p_swapWithUnitGO.tileGO.tile.Type != "Harbour" && p_swapWithUnitGO.tileGO.tile.Type != "Factory" && p_swapWithUnitGO.tileGO.tile.Type != "Refinery")
            {
                return false;
            }
        }

        if (p_swapWithUnitGO.unit.Type != "Plane")
        {
            // For non-plane swaps, either both tiles are rivers or neither is.
            if ((p_swapWithUnitGO.tileGO.tile.Type == "River" && tileGO.tile.Type != "River") || (p_swapWithUnitGO.tileGO.tile.Type != "River" && tileGO.tile.Type == "River"))
            {
                return false;
            }
        }

        // A unit moving onto a mountain must be a mountaineer that is neither motorized nor
        // mechanized.
        if ((p_swapWithUnitGO.tileGO.tile.Type == "Mountain" && (!unit.IsMountaineer || unit.IsMotorized || unit.IsMechanized)) || ((!p_swapWithUnitGO.unit.IsMountaineer || p_swapWithUnitGO.unit.IsMechanized || p_swapWithUnitGO.unit.IsMotorized) && tileGO.tile.Type == "Mountain"))
        {
            return false;
        }

        // Alliance is checked last and applies in every ownership case.
        if (!p_swapWithUnitGO.unit.OwnerPlayer.IsAlliedWith(unit.OwnerPlayer))
        {
            return false;
        }

        return true;
    }
}
