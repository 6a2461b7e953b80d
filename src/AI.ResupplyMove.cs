/*
 * Runs the AI's per-unit actions for whichever unit is in MapGO.selectedUnitGO: refilling supplies
 * and moving. DoResupply decides from the unit's type and state whether ammo, fuel or HP are worth
 * refilling, then works out the supply route and refills only if some supply reaches the unit.
 * Move first checks a series of early exits and the embark/disembark choice on victory-point
 * harbours. It then asks GiveNewGoal for a goal and may shift that goal for support, ranged or
 * recon units before pathing toward it. After pathing it either resupplies in winter, sends the
 * unit to reserve, swaps with a paired neighbour, or hands over to GetClickedTile.
 */
using UnityEngine;

public partial class AI : MonoBehaviour
{
    /// <summary>
    /// Sets three need flags from the unit's type and state, then refills the flagged stats. If
    /// p_ignoreHP is true, a need for HP is cleared at the end, so only ammo and fuel can be
    /// refilled.
    /// </summary>
    private void DoResupply(bool p_ignoreHP)
    {
        // Resupply needs money, a valid selected unit and at least 2 action points; otherwise
        // nothing happens.
        if (Turns.currPlayer.MoneyAmount <= 0) { return; }
        if (!ValidSelectedUnitGO()) { return; }
        if (MapGO.selectedUnitGO.unit.ActionPoints < 2) { return; }

        bool requiresHP = false;
        bool requiresFuel = false;
        bool requiresAmmo = false;

        // Read as a fraction of full HP, since the branches below compare it with 0.5, 0.8 and
        // 0.9.
        float selectedUnitHPPercentage = MapGO.selectedUnitGO.unit.GetHPPercent(false);

        // Planes that are not paratroopers refill ammo or fuel at any shortfall.
        if (MapGO.selectedUnitGO.unit.Type == "Plane" && !MapGO.selectedUnitGO.unit.IsParatrooper)
        {
            if (MapGO.selectedUnitGO.unit.CurrAmmo < MapGO.selectedUnitGO.unit.MaxAmmo)
            {
                requiresAmmo = true;
            }
            if (MapGO.selectedUnitGO.unit.CurrAutonomy < MapGO.selectedUnitGO.unit.MaxAutonomy)
            {
                requiresFuel = true;
            }
            // Range(0, MaxHP + 1) returns 0..MaxHP, so the roll meets CurrHP with chance (MaxHP -
            // CurrHP + 1) / (MaxHP + 1); with MaxHP 10 and CurrHP 7 (70%, under 0.8) that is 4 in
            // 11.
            if (MapGO.selectedUnitGO.unit.CurrHP < MapGO.selectedUnitGO.unit.MaxHP
                && (selectedUnitHPPercentage <= 0.5f || !CanDealDamage() || (selectedUnitHPPercentage < 0.8f && UnityEngine.Random.Range(0, MapGO.selectedUnitGO.unit.MaxHP + 1) >= MapGO.selectedUnitGO.unit.CurrHP))
            )
            {
                requiresHP = true;
            }
        }
        else if (MapGO.selectedUnitGO.unit.Type == "Boat")
        {
            // Boats refill any missing ammo, fuel or HP without further conditions.
            if (MapGO.selectedUnitGO.unit.CurrAmmo < MapGO.selectedUnitGO.unit.MaxAmmo)
            {
                requiresAmmo = true;
            }
            if (MapGO.selectedUnitGO.unit.CurrAutonomy < MapGO.selectedUnitGO.unit.MaxAutonomy)
            {
                requiresFuel = true;
            }
            if (MapGO.selectedUnitGO.unit.CurrHP < MapGO.selectedUnitGO.unit.MaxHP)
            {
                requiresHP = true;
            }
        }
        else
        {
            // Other units are less eager: ammo must be down to half or less and fuel to a quarter
            // or less.
            if (MapGO.selectedUnitGO.unit.CurrAmmo <= MapGO.selectedUnitGO.unit.MaxAmmo / 2)
            {
                requiresAmmo = true;
            }
            if (MapGO.selectedUnitGO.unit.CurrAutonomy <= MapGO.selectedUnitGO.unit.MaxAutonomy / 4)
            {
                requiresFuel = true;
            }
            if (MapGO.selectedUnitGO.unit.CurrHP < MapGO.selectedUnitGO.unit.MaxHP)
            {
                // HP is repaired at half or below, below 90% on a victory point, when the unit
                // can't deal damage and isn't a commander, or on the same weighted roll as planes
                // below 80%.
                if (selectedUnitHPPercentage <= 0.5f || (MapGO.selectedUnitGO.tileGO.tile.IsVictoryPoint && selectedUnitHPPercentage < 0.9f) || ((!CanDealDamage() && !MapGO.selectedUnitGO.unit.IsCommander) || (selectedUnitHPPercentage < 0.8f && UnityEngine.Random.Range(0, MapGO.selectedUnitGO.unit.MaxHP + 1) >= MapGO.selectedUnitGO.unit.CurrHP)))
                {
                    requiresHP = true;
                }
            }
        }

        if (p_ignoreHP)
        {
            requiresHP = false;
        }

        if (requiresHP || requiresAmmo || requiresFuel)
        {
            // The route must be calculated before SupplyPercentage is read; at 0 no stat is
            // refilled even if flagged.
            MapGO.selectedUnitGO.CalculateSupplyRoute(false);
            if (MapGO.selectedUnitGO.unit.SupplyPercentage > 0)
            {
                if (requiresAmmo)
                {
                    MapGO.selectedUnitGO.unit.ResupplyAmmo();
                }
                if (requiresFuel)
                {
                    MapGO.selectedUnitGO.unit.ResupplyFuel();
                }
                if (requiresHP)
                {
                    MapGO.selectedUnitGO.unit.ResupplyHP();
                }
            }
        }
    }

    private void Move()
    {
        // Restores the quick-movement setting from the backup field before this unit acts.
        PlayerSettings.GetInstance().IsQuickMovement = _backupQuickmovementRule;

        // Clears any tile chosen earlier; only the swap branch below sets it again directly.
        MapGO.clickedTile = null;

        // A unit that has moved stops here unless it is recon or _hasCarefulPlanning is set.
        if ((MapGO.selectedUnitGO.unit.HasMoved && !MapGO.selectedUnitGO.unit.IsRecon) && !_hasCarefulPlanning)
        {
            return;
        }
        if (MapGO.selectedUnitGO.unit.CurrMP == 0)
        {
            return;
        }
        if (MapGO.selectedUnitGO.unit.ActionPoints == 0)
        {
            return;
        }
        // Engineers on a tile with a destroyed bridge, and pontoon bridges on an unfrozen river
        // that others need, stay where they are.
        if (MapGO.selectedUnitGO.unit.IsEngineers && MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed)
        {
            return;
        }
        if (MapGO.selectedUnitGO.unit.IsPontoonBridge
            && MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.RIVER
            && !MapGO.selectedUnitGO.tileGO.tile.isFrozen
            && MapGO.selectedUnitGO.unit.OthersNeedUsAsBridge
        )
        {
            return;
        }

        // if this is a VP harbour and the unit is either a ground or naval unit, then perform disembarkment checks
        // if the unit is an air unit, then don't do anything
        if (MapGO.selectedUnitGO.tileGO.tile.IsVictoryPoint
            && MapGO.selectedUnitGO.unit.MaxMP > 0
            && MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.HARBOUR
            && MapGO.selectedUnitGO.unit.Type != "Plane"
            && !MapGO.selectedUnitGO.unit.IsArmouredTrain)
        {
            // Despite its name, friendlyAdjBoatsCount counts allied, mobile, non-train ground
            // units on adjacent land tiles; boatsButVPsCount counts those of them on allied
            // victory points.
            int friendlyAdjBoatsCount = 0;
            int friendlyAdjVPsCount = 0;
            int boatsButVPsCount = 0;
            foreach (var neighbour in MapGO.selectedUnitGO.tileGO.tile.neighbours)
            {
                // only take into account adjacent tiles that are landmasses
                if (neighbour.enumType == TileTypes.RIVER || neighbour.enumType == TileTypes.SEA) { continue; }

                if (neighbour.IsVictoryPoint && neighbour.ownerPlayer.isAlliedWithCurrentPlayer)
                {
                    ++friendlyAdjVPsCount;
                }
                // only take into account adjacent units that belong to allies and that are moving units
                if (neighbour.tileGO.groundUnitGO != null
                    && neighbour.tileGO.groundUnitGO.unit.OwnerPlayer != null
                    && neighbour.tileGO.groundUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer
                    && !neighbour.tileGO.groundUnitGO.unit.IsArmouredTrain
                    && neighbour.tileGO.groundUnitGO.unit.MaxMP > 0
                )
                {
                    ++friendlyAdjBoatsCount;
                    if (neighbour.IsVictoryPoint && neighbour.ownerPlayer.isAlliedWithCurrentPlayer)
                    {
                        ++boatsButVPsCount;
                    }
                }
            }

            // Disembarking needs landings enabled, no move yet, no enemies found by the radius-3
            // check, and a spare allied unit. With 0 allied VPs and 1 unit it passes; with 2 VPs
            // both holding units and 3 units in all, 2 >= 2 and 3 > 2 pass.
            if ((_canPerformLandings && !MapGO.selectedUnitGO.unit.HasMoved
                && ((friendlyAdjVPsCount == 0 && friendlyAdjBoatsCount > 0)
                || (friendlyAdjVPsCount > 0 && boatsButVPsCount >= friendlyAdjVPsCount && friendlyAdjBoatsCount > boatsButVPsCount)
                ) && !AreThereEnemiesAround(MapGO.selectedUnitGO.tileGO, 3, true, true)
            ))
            {
                if (!MapGO.selectedUnitGO.unit.IsOnBoat)
                {
                    // then we are on a harbour, next to friendly units but no other VPs are around, so it's high risk but high reward for us to disembark
                    MapGO.selectedUnitGO.EmbarkDisembarkBoat(true);
                }
            }
            else
            {
                // else we have to reembark back as we have sth to lose
                if (MapGO.selectedUnitGO.unit.IsOnBoat)
                {
                    // Same call as the disembark branch, reached only when the unit is on a boat
                    // and the landing conditions fail.
                    MapGO.selectedUnitGO.EmbarkDisembarkBoat(true);
                }
            }
        }

        // Reset before choosing a goal; the ranged and recon goal adjustment below is skipped
        // while it is true.
        _goingForRepair = false;
        MapGO.selectedUnitGO.goal = GiveNewGoal(MapGO.selectedUnitGO);
        // With no goal the unit does not move, but may still be redeployed to reserve;
        // _pathingCount is pushed to int.MaxValue first.
        if (MapGO.selectedUnitGO.goal == null)
        {
            if (ShouldSendUnitBackToReserve(MapGO.selectedUnitGO))
            {
                _pathingCount = int.MaxValue;
                MapGO.selectedUnitGO.unit.RedeployUnit(false, true);
            }
            return;
        }

        // When _ignoreOrder is set, the goal from GiveNewGoal is used unchanged.
        if (!_ignoreOrder)
        {
            // Goal adjustment applies only to units not on a boat, not submarines, trains or
            // planes, whose goal is not a victory point, or is one that is either hidden or being
            // approached by a boat-filtered unit.
            if (!MapGO.selectedUnitGO.unit.IsSubmarine
                && !MapGO.selectedUnitGO.unit.IsArmouredTrain
                && !MapGO.selectedUnitGO.unit.IsOnBoat
                && MapGO.selectedUnitGO.unit.Type != "Plane"
                && (!MapGO.selectedUnitGO.goal.tile.IsVictoryPoint
                    || (MapGO.selectedUnitGO.goal.tile.IsVictoryPoint
                        && (MapGO.selectedUnitGO.unit.FilterType == "FilterBoat"
                        || (MapGO.selectedUnitGO.goal.tile.IsVictoryPoint && !MapGO.selectedUnitGO.goal.tile.isVisible))
                    )
                ))
            {
                if (MapGO.selectedUnitGO.unit.IsCommander
                    || MapGO.selectedUnitGO.unit.IsSupplyDepot
                    || MapGO.selectedUnitGO.unit.IsCarrier
                    || (MapGO.selectedUnitGO.unit.FilterType == "FilterArtillery" && MapGO.selectedUnitGO.unit.Range > 1)
                    || ((MapGO.selectedUnitGO.unit.FilterType == "FilterBoat") && MapGO.selectedUnitGO.unit.Range > 1)
                    || MapGO.selectedUnitGO.unit.IsRecon
                ){
                    // Commanders, supply depots and carriers may hold position instead of moving.
                    if (MapGO.selectedUnitGO.unit.IsCommander || MapGO.selectedUnitGO.unit.IsSupplyDepot || MapGO.selectedUnitGO.unit.IsCarrier)
                    {
                        int _range = MapGO.selectedUnitGO.unit.Range;
                        if (MapGO.selectedUnitGO.unit.IsCarrier)
                        {
                            // Carriers use a fixed range of 6, so they stay if the goal is within
                            // 6f * 6 = 36 units of their tile.
                            _range = 6;
                            if (Vector2.Distance(MapGO.selectedUnitGO.tileGO.transform.position, MapGO.selectedUnitGO.goal.transform.position) <= 6f * _range)
                            {
                                // We are already inside the next Goal's range, so don't move
                                return;
                            }
                        }
                        else
                        {
                            // Commanders and depots stay if any enemy victory point lies within
                            // their Range, except sea-tile ones for non-naval units.
                            var enemyRangeTiles = StaticClass.GetAllTilesInRadiusAround(MapGO.selectedUnitGO.tileGO.tile, _range);
                            foreach (var enemyRangeTile in enemyRangeTiles)
                            {
                                if (_enemyVPsGO.Contains(enemyRangeTile.tileGO))
                                {
                                    // enemy sea tiles only hold back naval units
                                    if (!(enemyRangeTile.enumType == TileTypes.SEA && MapGO.selectedUnitGO.unit.FilterType != "FilterBoat"))
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else if (!_goingForRepair)
                    {
                        if (MapGO.selectedUnitGO.unit.IsRecon || MapGO.selectedUnitGO.unit.FilterType == "FilterArtillery" || MapGO.selectedUnitGO.unit.FilterType == "FilterBoat")
                        {
                            // Artillery passes this test whether or not the goal is visible; boats
                            // need a visible goal, and other recon units a hidden one.
                            if ((!MapGO.selectedUnitGO.goal.tile.isVisible && MapGO.selectedUnitGO.unit.FilterType != "FilterBoat")
                                || (MapGO.selectedUnitGO.goal.tile.isVisible && (MapGO.selectedUnitGO.unit.FilterType == "FilterArtillery" || MapGO.selectedUnitGO.unit.FilterType == "FilterBoat"))
                            )
                            {
                                // Ranged artillery that can already deal damage from here keeps
                                // its own tile as goal and stops.
                                var artyRangePass = MapGO.selectedUnitGO.unit.Range > 1 && MapGO.selectedUnitGO.unit.FilterType == "FilterArtillery";
                                if (artyRangePass && CanDealDamage())
                                {
                                    MapGO.selectedUnitGO.goal = MapGO.selectedUnitGO.tileGO;
                                    return;
                                }

                                TileGO suitableTileGO = null;
                                float suitableDistance;
                                float suitableTileWeight = float.MaxValue;
                                // Candidate tiles lie around the goal within Visibility for recon
                                // units, or within Range otherwise.
                                int _range = MapGO.selectedUnitGO.unit.IsRecon ? MapGO.selectedUnitGO.unit.Visibility : MapGO.selectedUnitGO.unit.Range;
                                var targetRangeTiles = StaticClass.GetAllTilesInRadiusAround(MapGO.selectedUnitGO.goal.tile, _range);
                                foreach (var targetRangeTile in targetRangeTiles)
                                {
                                    // A suitable tile is:
                                    // - a tile in our walking range
                                    // - a tile in our could-be combat range
                                    // - is not occupied by any unit
                                    //      -> and for ranged artillery, is also not next to enemies, otherwise the moving unit is in danger

                                    if (!MapGO.selectedUnitGO.listOfpotentialTiles.Contains(targetRangeTile.tileGO) || targetRangeTile.tileGO.groundUnitGO)
                                    {
                                        continue;
                                    }

                                    // Ranged artillery also rejects tiles next to enemies.
                                    if (artyRangePass && AreThereEnemiesAround(targetRangeTile.tileGO, 1, false, false))
                                    {
                                        continue;
                                    }

                                    suitableDistance = Vector2.Distance(targetRangeTile.tileGO.transform.position, MapGO.selectedUnitGO.goal.transform.position);

                                    // Tiles within 6 units of the goal are never picked.
                                    if (suitableDistance > 6f)
                                    {
                                        // A candidate wins when this sum (distance to goal plus
                                        // distance from the current tile) is below
                                        // suitableTileWeight; the weight then stored is the
                                        // candidate's distance to the unit's own transform.
                                        suitableDistance += Vector2.Distance(MapGO.selectedUnitGO.tileGO.transform.position, targetRangeTile.tileGO.transform.position);
                                        if (suitableDistance < suitableTileWeight)
                                        {
                                            suitableTileGO = targetRangeTile.tileGO;
                                            suitableTileWeight = Vector2.Distance(targetRangeTile.tileGO.transform.position, MapGO.selectedUnitGO.transform.position);
                                        }
                                    }
                                }

                                // if there were any suitable tiles better than our goal Tile, then plan to go for it!
                                if (suitableTileGO)
                                {
                                    // If no tile qualified, the original goal from GiveNewGoal is
                                    // kept.
                                    MapGO.selectedUnitGO.goal = suitableTileGO;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Called with the final goal before pathing toward it.
        DeclareWarOnCountry(MapGO.selectedUnitGO.goal);

        MapGO.selectedUnitGO.gameObject.SetActive(true);

        // GetPathToGoal fills currentPath, which the winter check below reads; the selected unit
        // is validated again afterwards.
        GetPathToGoal(RunTimes.FIRST);

        if (!ValidSelectedUnitGO()) { return; }

        // if the next tile we are gonna be on is a winter tile, AND our unit
        // - HP - dmg <= 0, THEN, try and get supply for this unit
        if (MapGO.selectedUnitGO.unit.Type != "Boat"
            && MapGO.selectedUnitGO.unit.Type != "Plane"
            && PlayerSettings.GetInstance().WinterDamageValue > 0 && (MapGO.selectedUnitGO.unit.CurrHP - ((MapGO.selectedUnitGO.currentPath.Count) * (PlayerSettings.GetInstance().WinterDamageValue)) <= 0)
        )
        {
            // For example, CurrHP 3, a 4-tile path and WinterDamageValue 1 gives 3 - 4 = -1; if
            // the current or goal tile is in winter, the unit resupplies including HP and does not
            // move this step.
            if (MapGO.selectedUnitGO.tileGO.tile.enumSeason == TileSeason.WINTER || MapGO.selectedUnitGO.goal.tile.enumSeason == TileSeason.WINTER)
            {
                DoResupply(false);
                return;
            }
        }

        // Checked again after pathing; redeploying to reserve ends this unit's move.
        if (ShouldSendUnitBackToReserve(MapGO.selectedUnitGO))
        {
            _pathingCount = int.MaxValue;
            MapGO.selectedUnitGO.unit.RedeployUnit(false, true);
            return;
        }

        // A swapee ID of 0 means no swap partner is set.
        bool hasSpecificUnitSwapRequirement = MapGO.selectedUnitGO.unit.shouldPerformDirectSwap && MapGO.selectedUnitGO.unit.swapeeUnitID != 0;
        if (hasSpecificUnitSwapRequirement)
        {   // Look at all neighbours'
            foreach (var neighbour in MapGO.selectedUnitGO.tileGO.tile.neighbours)
            {
                var unit = neighbour.GroundUnit;

                var hasSibling = unit != null && MapGO.selectedUnitGO.unit.swapeeUnitID == unit.ID;
                // The swap happens only when the pairing is mutual: this unit names the
                // neighbour's ID and the neighbour names this unit's ID.
                var isSiblingRequirementMet = hasSibling && unit.swapeeUnitID == MapGO.selectedUnitGO.unit.ID;

                if (isSiblingRequirementMet && MapGO.selectedUnitGO.CanSwapUnits(unit.unitGO))
                {
                    // clickedTile is set to the partner's tile before SwapUnits is called.
                    MapGO.clickedTile = neighbour.tileGO;
                    MapGO.selectedUnitGO.SwapUnits(unit.unitGO);
                    return;
                }
            }
        }

        // With no swap, the step continues in GetClickedTile.
        GetClickedTile();
    }
}
