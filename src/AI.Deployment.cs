/*
 * Handles the reserve-deployment part of an AI turn, plus the bookkeeping it reads.
 * GetListOfEnemyVPs picks which countries may be attacked, collects their capturable victory
 * points into _enemyVPsGO, and sets airport, harbour and heavy-production flags from our own VPs.
 * CheckWinningWar compares allied and enemy base income, and ShouldWeBuy applies purchase rules
 * per unit filter using counters kept in fields. DeployUnits runs in stages: engineering units and
 * carrier or catapult planes first, then our VPs ranked by nearby danger, then our VPs ordered by
 * distance to the enemy VPs last collected, and finally it disbands leftover low-level reserves.
 * Each spawn sets ReservePanelGO.selectedUnit and calls reservePanel.PrepareSpawningZone to refill
 * MapGO.listOfSpawnableTiles before SpawnUnit, and adds the unit's upkeep to _currentUpkeepCost.
 */
using System;
using System.Collections.Generic;
using System.Linq;                                                                     
using UnityEngine;

public partial class AI : MonoBehaviour
{
	/// <summary>
	/// Maps money held, measured in multiples of base income, to a value from 0.6 to 0.95 that
	/// rises as reserves grow; for example, 350 money with an income of 100 is at least 3x but
	/// under 4x, so it returns 0.8.
	/// </summary>
	float GetUpkeepThresholdForAcceptingNewUnits()
	{
		int currMoney = Turns.currPlayer.MoneyAmount, income = Turns.currPlayer.baseIncome;

		if (currMoney >= income * 10) return 0.95f;
		if (currMoney >= income * 5) return 0.9f;
		if (currMoney >= income * 4) return 0.85f;
		if (currMoney >= income * 3) return 0.8f;
		if (currMoney >= income * 2) return 0.75f;
		// The 1.5f makes this a float comparison, so with income 100 a balance of exactly 150
		// returns 0.7.
		if (currMoney >= income * 1.5f) return 0.7f;
		// This test is strict, so money exactly equal to income falls through to 0.6.
		if (currMoney > income) return 0.65f;

		return 0.6f;
	}

	/// <summary>
	/// Does nothing unless the player is at war, owns units, and at least one unit is ready to
	/// deploy.
	/// </summary>
	void DeployUnits()
	{
		if(Turns.currPlayer.PlayersAtWar.Count == 0) return;
		if (Turns.currPlayer.ListOfUnits.Count == 0) return;
		if (!Turns.currPlayer.AreThereUnitsReadyForDeployment()) return;


		// Seeds the running upkeep total; each spawn below adds that unit's upkeep so later steps
		// see the updated cost.
		_currentUpkeepCost = Turns.currPlayer.CalculateTotalUnitsUpkeep(true);


		/*
		* deploy engineering units
		* pick only these that are not damaged so we not try to repair them
		* use them on default positions
		* disable them
		*/
		foreach (Unit unit in Turns.currPlayer.ListOfUnits)
		{
			if (unit.IsReserve)
			{
				// When production takes time, units with TurnToProduce above zero are still being
				// built and are skipped; every stage repeats this gate.
				if (!_productionTakesTimeON || unit.TurnToProduce <= 0)
				{
					if (unit.BuiltByEngineers)
					{
						// selectedUnit must be set before PrepareSpawningZone and SpawnUnit,
						// because those calls act on the selected unit and the spawnable-tile list
						// built for it.
						ReservePanelGO.selectedUnit = unit;

						reservePanel.PrepareSpawningZone();

						if (MapGO.listOfSpawnableTiles.Count > 0)
						{
							// The loop breaks on its first pass, so an engineering unit always
							// goes to the first spawnable tile in list order.
							foreach (var spawnablePlace in MapGO.listOfSpawnableTiles)
							{
								spawnablePlace.SpawnUnit(false, true);

								_currentUpkeepCost += unit.GetUpkeepCost(false);
								break;
							}
						}
					}
					else if (unit.IsCatapultPlane || unit.CanBeRefueledOnCarrier)
					{
						// For planes, a live, non-reserve carrier is sought for carrier-refuelable
						// planes, or a catapult ship for catapult planes, and its tile's air slot
						// must be empty.
						if (ShouldDisbandUnit(unit))
						{
							DisbandUnit(unit);
							continue;
						}
						else
						{
							foreach (var carrierOrCatapult in Turns.currPlayer.ListOfUnits)
							{
								if (!carrierOrCatapult.IsReserve && !carrierOrCatapult.IsDead && carrierOrCatapult.CurrHP != 0)
								{
									if ((carrierOrCatapult.IsCarrier && unit.CanBeRefueledOnCarrier) || (carrierOrCatapult.CanCatapultPlanes && unit.IsCatapultPlane))
									{
										if (carrierOrCatapult.unitGO && carrierOrCatapult.unitGO.tileGO && carrierOrCatapult.unitGO.tileGO.airUnitGO == null)
										{
											ReservePanelGO.selectedUnit = unit;

											// The carrier tile is appended to the spawnable list
											// directly, without PrepareSpawningZone, before
											// SpawnUnit is called on it.
											MapGO.listOfSpawnableTiles.Add(carrierOrCatapult.unitGO.tileGO);

											carrierOrCatapult.unitGO.tileGO.SpawnUnit(false, true);
											
											_currentUpkeepCost += unit.GetUpkeepCost(false);
											// One plane per carrier or catapult; once placed, the
											// search for this plane ends.
											break;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		// Our VPs are matched by owner name; unowned VPs are skipped first.
		List<TileGO> allOurVPsTGOs = new List<TileGO>();

		foreach (TileGO vpTGO in MapGO.listOfAllVps)
		{
			if (vpTGO.tile.ownerPlayer == null) continue;
			if(vpTGO.tile.OwnerName != Turns.currPlayer.Name) continue;

			allOurVPsTGOs.Add(vpTGO);
		}

		_VPdangerLevels.Clear();

		// Each VP is scored from visible, mobile, at-war units within 3 tiles. Ground units score:
		// boat 1, commander 1, artillery or AA 2, tank 4, anything else 5, plus 1 each for elite
		// and political; infantry and tanks also raise enemyToMatch. Air units add 3 for
		// paratroopers (plus elite and political bonuses) and 1 otherwise. For example, an elite
		// tank and a fighter give 4+1+1 = 6 danger and enemyToMatch 1.
		foreach (TileGO vpTGO in allOurVPsTGOs)
		{
			VPDangerData vpData = new VPDangerData();

			foreach (Tile tile in StaticClass.GetAllTilesInRadiusAround(vpTGO.tile, 3))
			{
				if (tile.isVisible == false) continue;

				if (tile.tileGO.groundUnitGO != null && tile.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer && tile.tileGO.groundUnitGO.unit.MaxMP > 0)
				{
					if (tile.tileGO.groundUnitGO.unit.FilterType == "FilterBoat") vpData.dangerValue += 1;
					else if (tile.tileGO.groundUnitGO.unit.IsCommander) vpData.dangerValue += 1;
					else if (tile.tileGO.groundUnitGO.unit.Type == "Artillery" || tile.tileGO.groundUnitGO.unit.Type == "AA") vpData.dangerValue += 2;
					else if (tile.tileGO.groundUnitGO.unit.Type == "Tank") vpData.dangerValue += 4;
					else vpData.dangerValue += 5;

					if (tile.tileGO.groundUnitGO.unit.IsEliteUnit) vpData.dangerValue += 1;
					if (tile.tileGO.groundUnitGO.unit.IsPoliticalUnit) vpData.dangerValue += 1;
					if (tile.tileGO.groundUnitGO.unit.Type == "Infantry" || tile.tileGO.groundUnitGO.unit.Type == "Tank")
					{
						vpData.enemyToMatch += 1;
					}
				}
				if (tile.tileGO.airUnitGO != null && tile.tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer && tile.tileGO.airUnitGO.unit.MaxMP > 0)
				{
					if (tile.tileGO.airUnitGO.unit.IsParatrooper)
					{
						vpData.dangerValue += 3;

						if (tile.tileGO.airUnitGO.unit.IsEliteUnit) vpData.dangerValue += 1;
						if (tile.tileGO.airUnitGO.unit.IsPoliticalUnit) vpData.dangerValue += 1;
					}
					else
					{
						vpData.dangerValue += 1;
					}
				}
			}
			_VPdangerLevels.Add(vpTGO, vpData);
		}
		// Puts primary objectives first, then higher danger; the deployment loops walk this
		// dictionary in its enumeration order.
		_VPdangerLevels = _VPdangerLevels
			.OrderByDescending(x => x.Key.tile.PrimaryObjective)
			.ThenByDescending(x => x.Value.dangerValue)
			.ToDictionary(x => x.Key, x => x.Value);

		// Fixes the order in which reserves are tried: infantry, then the AA, artillery and
		// antitank filters, then higher cost first. The list is replaced with a new sorted list.
		Turns.currPlayer.ListOfUnits = Turns.currPlayer.ListOfUnits.OrderByDescending(x => x.Type == "Infantry")
			.ThenByDescending(x => x.FilterType == "FilterAA")
			.ThenByDescending(x => x.FilterType == "FilterArtillery")
			.ThenByDescending(x => x.FilterType == "FilterAntitank")
			.ThenByDescending(x => x.Cost)
			.ToList();
		// Phase 0 considers only VPs with no ground unit and some at-war terrain or unit within 10
		// tiles. Phase 1 always takes VPs with danger above 0 and applies the same test to the
		// rest.
		for (byte phase = 0; phase < 2; phase++)
		{
			foreach (var vpData in _VPdangerLevels)
			{
				if (phase != 0 && vpData.Value.dangerValue > 0)
				{
				}
				else
				{
					if (vpData.Key.groundUnitGO != null)
					{
						continue;
					}
					{
						bool isEnemyArround = false;
						foreach (Tile tile in StaticClass.GetAllTilesInRadiusAround(vpData.Key.tile, 10))
						{
							if ((tile.terrainOwner != null && tile.terrainOwner.isAtWarWithCurrentPlayer) || (tile.GroundUnit != null && tile.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer) || (tile.AirUnit != null && tile.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer))
							{
								isEnemyArround = true;
								break;
							}
						}
						if (!isEnemyArround)
						{
							continue;
						}
					}
				}

				// Counts our infantry and tanks within 3 tiles, ignoring tiles that are other VPs,
				// as units already matching the enemy.
				vpData.Value.matchingUnitsDeployed = 0;
				foreach (Tile tile in StaticClass.GetAllTilesInRadiusAround(vpData.Key.tile, 3))
				{
					if (tile.IsVictoryPoint && tile != vpData.Key.tile)
					{

					}
					else
					{
						if (tile.GroundUnit != null)
						{
							if (tile.GroundUnit.Type == "Infantry" || tile.GroundUnit.Type == "Tank")
							{
								if (tile.GroundUnit.OwnerName == Turns.currPlayer.Name)
								{
									vpData.Value.matchingUnitsDeployed += 1;
								}
							}
						}
					}

				}

				bool unitSpawned = false;
				foreach (Unit unit in Turns.currPlayer.ListOfUnits)
				{
					// This stage uses only reserves that are mobile, at full health, not
					// commanders and not armoured trains; the later stage handles the rest.
					if (unit.IsReserve && unit.MaxMP != 0 && unit.CurrHP >= unit.MaxHP && unit.IsCommander == false && unit.IsArmouredTrain == false)
					{
						if (!_productionTakesTimeON || unit.TurnToProduce <= 0)
						{
							if (vpData.Value.enemyToMatch > 0)
							{
								// Stops adding units to this VP once our matching units reach the
								// enemy infantry and tank count. For example, with enemyToMatch 2
								// and one tank of ours nearby, one more infantry or tank can be
								// placed. When enemyToMatch is 0, no such cap applies.
								if (vpData.Value.matchingUnitsDeployed >= vpData.Value.enemyToMatch)
								{
									break;
								}
							}
							if (ShouldDisbandUnit(unit))
							{
								DisbandUnit(unit);
								continue;
							}
							else
							{

								ReservePanelGO.selectedUnit = unit;
								reservePanel.PrepareSpawningZone();

								if (MapGO.listOfSpawnableTiles.Count > 0)
								{
									List<Tile> surroundingTilesOfVp;
									// Candidates are the VP and the tiles 1 step around it, with
									// VP tiles first. Planes then prefer tiles that are empty or
									// hold an allied ground unit; tanks prefer lower
									// DamageModificator, and other units prefer higher.
									if (unit.Type == "Plane")
									{
										surroundingTilesOfVp = StaticClass.GetAllTilesInRadiusAround(vpData.Key.tile, 1).OrderByDescending(x => x.IsVictoryPoint).ThenByDescending(x => x.GroundUnit == null || x.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer).ToList();
									}
									else if (unit.Type == "Tank")
									{

										surroundingTilesOfVp = StaticClass.GetAllTilesInRadiusAround(vpData.Key.tile, 1).OrderByDescending(x => x.IsVictoryPoint).ThenBy(x => x.DamageModificator).ToList();
									}
									else
									{
										surroundingTilesOfVp = StaticClass.GetAllTilesInRadiusAround(vpData.Key.tile, 1).OrderByDescending(x => x.IsVictoryPoint).ThenByDescending(x => x.DamageModificator).ToList();
									}

									foreach (var neighbourTile in surroundingTilesOfVp)
									{
										if (MapGO.listOfSpawnableTiles.Contains(neighbourTile.tileGO))
										{
											bool foundPlace = false;
											// Placement rules by kind. Balloons need a capturable
											// tile producing at least 15 with no low-production
											// turns. AA needs an enemy plane within 2 tiles and no
											// similar unit within 1. Antitank units need an enemy
											// tank within 2 tiles, checked with their HardDamage,
											// and no similar unit within 1. Artillery goes only
											// where AreThereEnemiesAround is false, or onto a VP.
											// Tanks avoid similar units and need either no enemy
											// tank within 2 tiles or one that passes the
											// HardDamage check. Any other unit takes the first
											// spawnable candidate.
											if (unit.Type == "Plane" && unit.GetNameToLower().Contains("balloon"))
											{
												if (neighbourTile.Capturable && neighbourTile.tileGO.tile.MoneyProductionPerTurn >= 15 && neighbourTile.tileGO.tile.NumberOfTurnsAtLowProd == 0)
												{
													foundPlace = true;
												}
											}
											else if (unit.FilterType == "FilterAA")
											{
												if (IsThereSpecificEnemyUnitAround(neighbourTile, 2, "Plane") && !IsThereSimilarUnitAround(neighbourTile, 1, unit))
												{
													foundPlace = true;
												}
											}
											else if (unit.FilterType == "FilterAntitank" || (unit.Type == "Infantry" && unit.Name.Contains("AT")))
											{
												if (IsThereSpecificEnemyUnitAround(neighbourTile, 2, "Tank", unit.HardDamage) && !IsThereSimilarUnitAround(neighbourTile, 1, unit))
												{
													foundPlace = true;
												}
											}
											else if (unit.FilterType == "FilterArtillery")
											{
												if (AreThereEnemiesAround(neighbourTile.tileGO, 1, false, true) == false || neighbourTile.IsVictoryPoint)
												{
													foundPlace = true;
												}
											}
											else if (unit.Type == "Tank")
											{
												if (!IsThereSimilarUnitAround(neighbourTile, 1, unit) && (!IsThereSpecificEnemyUnitAround(neighbourTile, 2, "Tank") || IsThereSpecificEnemyUnitAround(neighbourTile, 2, "Tank", unit.HardDamage)))
												{
													foundPlace = true;
												}
											}
											else
											{
												foundPlace = true;
											}

											if (foundPlace)
											{
												unitSpawned = true;
												// Newly placed infantry and tanks count toward the
												// match, so the enemyToMatch cap above sees them.
												if (unit.Type == "Infantry" || unit.Type == "Tank")
												{
													vpData.Value.matchingUnitsDeployed += 1;
												}

												neighbourTile.tileGO.SpawnUnit(false, true);

												_currentUpkeepCost += unit.GetUpkeepCost(false);
												break;
											}
										}
									}
									// In phase 0 each VP receives at most one unit before moving
									// on, which spreads reserves over the threatened VPs; phase 1
									// keeps adding units.
									if (phase == 0 & unitSpawned)
									{
										break;
									}
								}
							}
						}
					}

				}
				// Leaves the VP loop once nothing is deployable; the next phase still starts and
				// ends the same way.
				if (Turns.currPlayer.AreThereUnitsReadyForDeployment() == false)
				{
					break;
				}
			}
		}

		// Each of our VPs gets its straight-line world distance to the nearest enemy VP, or
		// float.MaxValue if _enemyVPsGO is empty. Sorting ascending puts VPs closest to the enemy
		// first.
		Dictionary<TileGO, float> unitPositions = new Dictionary<TileGO, float>();

		foreach (TileGO vpTGO in allOurVPsTGOs)
		{
			float dist, shortest;
			shortest = float.MaxValue;
			foreach (TileGO enemyTGO in _enemyVPsGO)
			{
				dist = Vector2.Distance(vpTGO.transform.position, enemyTGO.transform.position);
				if (dist < shortest)
				{
					shortest = dist;
				}
			}
			unitPositions.Add(vpTGO, shortest);
		}

		unitPositions = unitPositions.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
		// There are six rounds, 0 to 5. Commanders and damaged units wait until round 4, and in
		// round 4 they avoid VPs with danger above 0. Commanders also skip any VP that has an
		// allied general within 15 tiles.
		int numberOfPLacementTries = 6;

		for (int placementTries = 0; placementTries < numberOfPLacementTries; placementTries++)
		{
			if (Turns.currPlayer.AreThereUnitsReadyForDeployment() == false)
			{
				break;
			}
			for (int currDeploymentPos = 0; currDeploymentPos < unitPositions.Count; currDeploymentPos++)
			{
				bool unitSpawned = false;

				{

					// After a spawn, the unit loop breaks, so each VP gets at most one unit per
					// round.
					foreach (Unit unit in Turns.currPlayer.ListOfUnits)
					{
						if (unit.IsReserve && !unit.BuiltByEngineers)
						{
							if (!_productionTakesTimeON || unit.TurnToProduce <= 0)
							{
								if (unit.IsCommander)
								{
									if (placementTries < numberOfPLacementTries - 2)
									{
										continue;
									}
									bool doContinue = false;
									foreach (var tileGO in MapGO.listOfAllGeneralsOnTheMap)
									{
										if (tileGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer)
										{
											if (StaticClass.IsTileInsideRadiusSimplified(unitPositions.ElementAt(currDeploymentPos).Key.tile, tileGO.tileGO.tile, 15))
											{
												doContinue = true;
												break;
											}
										}

									}
									if (doContinue)
									{
										continue;
									}

									if (placementTries < numberOfPLacementTries - 1)
									{
										if (_VPdangerLevels.TryGetValue(unitPositions.ElementAt(currDeploymentPos).Key, out VPDangerData dangerData))
										{
											if (dangerData.dangerValue > 0)
											{
												continue;
											}
										}
									}
								}
								if (ShouldDisbandUnit(unit))
								{
									DisbandUnit(unit);
									continue;
								}
								else
								{
									if (unit.CurrHP < unit.MaxHP)
									{
										if (placementTries < numberOfPLacementTries - 2)
										{
											continue;
										}
										else if (placementTries < numberOfPLacementTries - 1)
										{
											if (_VPdangerLevels.TryGetValue(unitPositions.ElementAt(currDeploymentPos).Key, out VPDangerData dangerData))
											{
												if (dangerData.dangerValue > 0)
												{
													continue;
												}
											}
										}
									}

									ReservePanelGO.selectedUnit = unit;
									reservePanel.PrepareSpawningZone();

									if (MapGO.listOfSpawnableTiles.Count > 0)
									{
										// Static units (MaxMP 0) are not placed within 2 tiles of
										// another static ground unit. In rounds 0 and 1, mobile
										// units skip a VP whose non-VP neighbours already hold an
										// allied ground unit with the same filter.
										if (unit.MaxMP == 0)
										{
											bool continueMaybe = false;
											foreach (var tile in StaticClass.GetAllTilesInRadiusAround(unitPositions.ElementAt(currDeploymentPos).Key.tile, 2))
											{
												if (tile.tileGO.groundUnitGO != null && tile.tileGO.groundUnitGO.unit.MaxMP == 0)
												{
													continueMaybe = true;
													break;
												}
											}
											if (continueMaybe)
											{
												continue;
											}
										}
										else if (placementTries <= 1)
										{
											bool continueMaybe = false;
											foreach (var tile in StaticClass.GetAllTilesInRadiusAround(unitPositions.ElementAt(currDeploymentPos).Key.tile, 1))
											{
												if (tile.IsVictoryPoint == false && tile.tileGO.groundUnitGO != null && tile.tileGO.groundUnitGO.unit.FilterType == unit.FilterType && tile.tileGO.groundUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer)
												{
													continueMaybe = true;
													break;
												}
											}

											if (continueMaybe)
											{
												continue;
											}
										}
										bool foundPlace = false;
										foreach (var tile in StaticClass.GetAllTilesInRadiusAround(unitPositions.ElementAt(currDeploymentPos).Key.tile, 1))
										{
											if (MapGO.listOfSpawnableTiles.Contains(tile.tileGO))
											{
												// Mobile units take any spawnable tile in radius 1,
												// except that artillery avoids non-VP tiles next to
												// enemies. Static balloons need a capturable tile
												// producing more than 5 with no low-production
												// turns. Other static units avoid VP tiles, and
												// armour obstacles additionally need a road or
												// bridge.
												if (unit.MaxMP > 0)
												{
													if (unit.FilterType == "FilterArtillery")
													{
														if (AreThereEnemiesAround(tile.tileGO, 1, false, true) == true && tile.IsVictoryPoint == false)
														{
															continue;
														}
													}
													foundPlace = true;
												}
												else if (unit.Type == "Plane" && unit.GetNameToLower().Contains("balloon"))
												{
													if (tile.Capturable && tile.tileGO.tile.MoneyProductionPerTurn > 5 && tile.tileGO.tile.NumberOfTurnsAtLowProd == 0)
													{
														foundPlace = true;
													}
												}
												else if (tile.tileGO.tile.IsVictoryPoint == false)
												{
													if (unit.IsArmourObstacle)
													{
														if (tile.tileGO.tile.enumType == TileTypes.ROAD || tile.tileGO.tile.Bridge)
														{
															foundPlace = true;
														}
													}
													else
													{
														foundPlace = true;
													}
												}
												if (foundPlace)
												{
													tile.tileGO.SpawnUnit(false, true);

													_currentUpkeepCost += unit.GetUpkeepCost(false);
													unitSpawned = true;
													break;
												}
											}
										}
										if (unitSpawned)
										{
											break;
										}
									}
								}
							}
						}
					}
				}
			}
		}




		// Ready reserves below level 3 that could not be placed are disbanded; units still in
		// production are kept.
		foreach (Unit unit in Turns.currPlayer.ListOfUnits)
		{
			if (unit.IsReserve && unit.Lvl < 3)
			{
				if (!_productionTakesTimeON || (_productionTakesTimeON && unit.TurnToProduce == 0))
				{
					DisbandUnit(unit);
				}
			}
		}
    }

	/// <summary>
	/// CAS and bombers share the same gates: an airport, the unit kind available, at least one
	/// fighter, and bombers not exceeding fighters when fighters exist. Fighters must also not be
	/// fewer than the enemy's, and the plane-to-ground ratio must stay under 0.1 for minor players
	/// or 0.2 otherwise. Unknown filters return false.
	/// </summary>
	bool ShouldWeBuy(string p_filterName)
	{
		#region CAS
		if (p_filterName == "FilterCAS")
		{
			if (!_hasAirport)
			{
				return false;
			}
			if (!_hasCAS)
			{
				return false;
			}
			if (_numberOfOurFighters <= 0)
			{
				return false;
			}
			if (_hasFighters && _numberOfOurBombers > _numberOfOurFighters)
			{
				return false;
			}
			if (_numberOfOurFighters < _numberOfEnemyFighters)
			{
				return false;
			}
			if (_isMinorPlaying)
			{
				if (_ourPlanesToGroundUnitsRatio >= 0.1f)
				{
					return false;
				}
			}
			else
			{
				if (_ourPlanesToGroundUnitsRatio >= 0.2f)
				{
					return false;
				}
			}

			// The target bomber count is artillery plus ships, each counted only when that kind is
			// available, falling back to the fighter count. For example, 3 artillery, 2 ships and
			// 4 bombers give a target of 5, so buying is allowed.
			int buffer = 0;
			if (_hasArtillery)
			{
				buffer += _numberOfOurArtillery;
			}
			if (_hasShips)
			{
				buffer += _numberOfOurShips;
			}
			if (buffer == 0)
			{
				buffer = _numberOfOurFighters;
			}
			return _numberOfOurBombers < buffer;
		}
		#endregion
		#region Bomber
		else if (p_filterName == "FilterBomber")
		{
			if (_hasAirport == false)
			{
				return false;
			}
			if (_hasStrategicBombers == false)
			{
				return false;
			}
			if (_numberOfOurFighters <= 0)
			{
				return false;
			}
			if (_hasFighters && _numberOfOurBombers > _numberOfOurFighters)
			{
				return false;
			}
			if (_numberOfOurFighters < _numberOfEnemyFighters)
			{
				return false;
			}
			if (_isMinorPlaying)
			{
				if (_ourPlanesToGroundUnitsRatio >= 0.1f)
				{
					return false;
				}
			}
			else
			{
				if (_ourPlanesToGroundUnitsRatio >= 0.2f)
				{
					return false;
				}
			}

			int buffer = 0;
			if (_hasArtillery)
			{
				buffer += _numberOfOurArtillery;
			}
			if (_hasShips)
			{
				buffer += _numberOfOurShips;
			}
			if (buffer == 0)
			{
				buffer = _numberOfOurFighters;
			}
			// Bombers are also bought when barrage balloons exist and enemy planes outnumber ours.
			return _numberOfOurBombers < buffer || (_hasBarrageBalloons && _numberOfEnemyPlanes > _numberOfOurPlanes);
		}
		#endregion
		#region Fighter
		else if (p_filterName == "FilterFighter")
		{
			if (_hasAirport == false)
			{
				return false;
			}
			if (_hasFighters == false)
			{
				return false;
			}
			// Returns true before the ratio cap when we have no fighters, or when allied fighters
			// are at most twice the enemy's, so those cases ignore the cap.
			if (_numberOfOurFighters == 0)
			{
				return true;
			}
			if (_numberOfEnemyFighters > 0 && _numberOfAlliedFighters <= _numberOfEnemyFighters * 2)
			{
				return true;
			}
			if (_isMinorPlaying)
			{
				if (_ourPlanesToGroundUnitsRatio >= 0.1f)
				{
					return false;
				}
			}
			else
			{
				if (_ourPlanesToGroundUnitsRatio >= 0.2f)
				{
					return false;
				}
			}

			// Keeps fighters near 1.5 times the bomber count; with 4 bombers this returns true
			// while we have 6 fighters or fewer.
			return _numberOfOurFighters <= _numberOfOurBombers * 1.5f;
		}
		#endregion

		return false;
	}

	
	public void GetListOfEnemyVPs()
	{
		// All results are reset first, so a neutral faction returns with every flag false and
		// every list empty.
		needToRefreshEnemyVPs = false;
		this._numberOfEnemyVPs = 0;
		this._hasAirport = false;
		this._hasHarbour = false;
		this._hasHeavyProductionMeans = false;
		this._enemyVPsGO.Clear();
		this._ourLandMassesIndexes.Clear();

		if(Turns.currPlayer.Faction == "Neutral")
		{
			return;
		}

		// Holds countries approved for attack. A country that fails is not added, so each later
		// player of that country is asked again.
		HashSet<string> checkedPlayers = new HashSet<string>();

		foreach (Player player in GameData.GetInstance().listOfPlayers)
		{
			if (!checkedPlayers.Contains(player.Country))
			{
				if (ShouldWeAttackPlayer(player.Country))
				{
					checkedPlayers.Add(player.Country);
					player.canAIattackPlayer = true;
				}
				else
				{
					player.canAIattackPlayer = false;
				}
			}
		}


		for (short i = 0; i < MapGO.listOfAllVps.Count; i++)
		{
			if (MapGO.listOfAllVps[i].tile.ownerPlayer != null && MapGO.listOfAllVps[i].tile.ownerPlayer.Country != null)
			{
				if (MapGO.listOfAllVps[i].tile.OwnerName == Turns.currPlayer.Name)
				{
					// Records the land-area index of each owned VP, once per index.
					if (MapGO.listOfAllVps[i].tile.landAreaIndex != null && !this._ourLandMassesIndexes.Contains(MapGO.listOfAllVps[i].tile.landAreaIndex.Value))
					{
						this._ourLandMassesIndexes.Add(MapGO.listOfAllVps[i].tile.landAreaIndex.Value);
					}
					// Stops checking once all three flags are set. A reinforcement tile grants
					// airport and heavy production, and harbour as well if it is sea. Otherwise, a
					// harbour counts only if its name lacks "Small", and heavy production needs
					// "city" in the name or the Factory type.
					if (!_hasAirport || !_hasHarbour || !_hasHeavyProductionMeans)
					{
						if (MapGO.listOfAllVps[i].tile.IsReinforcementTile)
						{
							_hasAirport = true;
							_hasHeavyProductionMeans = true;
							if (MapGO.listOfAllVps[i].tile.enumType == TileTypes.SEA)
							{
								_hasHarbour = true;
							}
						}
						else
						{
							if (!_hasAirport)
							{
								if (MapGO.listOfAllVps[i].tile.enumType == TileTypes.AIRPORT)
								{
									_hasAirport = true;
								}
							}
							if (!_hasHarbour)
							{
								if (MapGO.listOfAllVps[i].tile.enumType == TileTypes.HARBOUR && !MapGO.listOfAllVps[i].tile.Name.Contains("Small"))
								{
									_hasHarbour = true;
								}
							}
							if (!_hasHeavyProductionMeans)
							{
								if (MapGO.listOfAllVps[i].tile.Name.ToLower().Contains("city") || MapGO.listOfAllVps[i].tile.Type == "Factory")
								{
									_hasHeavyProductionMeans = true;
								}
							}
						}
					}

				}
				else if (MapGO.listOfAllVps[i].tile.Capturable)
				{
					// Only capturable VPs owned by approved countries become targets.
					if (checkedPlayers.Contains(MapGO.listOfAllVps[i].tile.ownerPlayer.Country))
					{
						this._numberOfEnemyVPs++;
						this._enemyVPsGO.Add(MapGO.listOfAllVps[i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Recalculates every player's income first, then sums at-war and allied base income. We count
	/// as winning when the allied total is at least 70% of the enemy total; for example, 700
	/// against 1000 gives 0.7, which counts.
	/// </summary>
	void CheckWinningWar()
	{
		
		_enemies_production = 0;
		_alliance_production = 0;
		if (Turns.currPlayer.PlayersAtWar.Count == 0)
		{
			return;
		}
		foreach (Player player in GameData.GetInstance().listOfPlayers)
		{
			player.CalculateTurnIncome();
			if (player.isAtWarWithCurrentPlayer)
			{
				_enemies_production += player.baseIncome;
			}
			else if (player.isAlliedWithCurrentPlayer)
			{
				_alliance_production += player.baseIncome;
			}
		}
		this._areWeWinning = ((float)_alliance_production / (float)_enemies_production) >= 0.7f;
	}
}
