/*
 * Holds the AI's defensive decisions for the current player: choosing a fallback tile for the
 * selected unit, ordering units for play, deciding when a unit should vacate a tile for a stronger
 * ally, leaving defensive mode, handing victory points to an ally, and disbanding units under
 * upkeep pressure. The tile-scoring methods read the selected unit through MapGO.selectedUnitGO.
 * ShouldLeaveTileForSomeoneElse temporarily edits tile occupancy and sets replacement and swap
 * flags on units. SortUnitsForBestStrategicPlayOrder calls it, so sorting units can also set those
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class AI : MonoBehaviour
{
	private class VPDangerData
	{
		public int dangerValue;
		public int enemyToMatch;
		public int matchingUnitsDeployed;
	}

	/// <summary>
	/// Score record for one candidate destination in ShouldTakeDefensivePosition. The lists are
	/// ordered by these fields and then filtered by their ally and enemy counts.
	/// </summary>
	private class RetreatTile
	{
		public Tile tile;
		/// <summary>
		/// Counts non-commander allied ground units in the radius-1 ring around the tile, not
		/// counting the selected unit or units with IsMine set.
		/// </summary>
		public int alliesAround;
		public int enemiesAround;
		public int terrainModifier;
		public float distanceToAverageEnemiesPosition;
	}

	/// <summary>
	/// Returns false when the unit should act normally. Returns true when it should fall back, with
	/// o_tileGO as the destination. o_tileGO is null when the best tile is the one the unit already
	/// stands on.
	/// </summary>
	private bool ShouldTakeDefensivePosition(out TileGO o_tileGO)
	{
		o_tileGO = null;

		// Only units that move on land and are not filter artillery are considered, and only when
		// the game is not already going our way.
		if (_areWeWinning)
		{
			return false;
		}

		if (MapGO.selectedUnitGO.unit.Type == "Boat")
		{
			return false;
		}

		if (MapGO.selectedUnitGO.unit.Type == "Plane")
		{
			return false;
		}

		if (MapGO.selectedUnitGO.unit.Type == "Artillery" && MapGO.selectedUnitGO.unit.FilterType == "FilterArtillery")
		{
			return false;
		}

		if (MapGO.selectedUnitGO.listOfpotentialTiles.Count == 0)
		{
			return false;
		}

		Tile tileUnitIsOnNow = MapGO.selectedUnitGO.tileGO.tile;
		Vector3 previousTilePos = tileUnitIsOnNow.tileGO.transform.position;
		var tilesAround = StaticClass.GetAllTilesInRadiusAround(tileUnitIsOnNow, 3);

		int foundAlliedUnitsInRange = 0;
		int foundEnemyUnitsInRange = 0;
		// Counts only visible, non-commander units that can deal some damage. Enemy ground units
		// on victory-point tiles are ignored, so enemies holding a VP do not push the unit back.
		foreach (var tile in tilesAround)
		{
			if (!tile.isVisible)
			{
				continue;
			}

			if (tile.GroundUnit != null && !tile.GroundUnit.IsMine && !tile.GroundUnit.IsCommander)
			{
				if (tile.GroundUnit.SoftDamage > 0 || tile.GroundUnit.HardDamage > 0 || tile.GroundUnit.AirDamage > 0)
				{
					if (tile.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
					{
						foundAlliedUnitsInRange++;
					}

					if (!tile.IsVictoryPoint && tile.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
					{
						foundEnemyUnitsInRange++;
					}
				}
			}

			if (tile.AirUnit != null && !tile.AirUnit.IsMissile && !tile.AirUnit.IsCommander)
			{
				if (tile.AirUnit.SoftDamage > 0 || tile.AirUnit.HardDamage > 0 || tile.AirUnit.AirDamage > 0)
				{
					if (tile.AirUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
					{
						foundAlliedUnitsInRange++;
					}

					if (tile.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
					{
						foundEnemyUnitsInRange++;
					}
				}
			}
		}

		// Falls back only when visible enemies outnumber allies within radius 3. For example, 2
		// allies against 2 enemies keeps the unit in place.
		if (foundAlliedUnitsInRange >= foundEnemyUnitsInRange)
		{
			return false;
		}

		// get simpler list of tile for next step
		tilesAround = StaticClass.GetAllTilesInRadiusAround(MapGO.selectedUnitGO.tileGO.tile, 3);

		List<RetreatTile> listOfScoredTiles = new List<RetreatTile>();
		RetreatTile retreatTile_UnitIsCurrentlyOn = null;
		List<TileGO> copiedListOfPotTiles = new List<TileGO>(MapGO.selectedUnitGO.listOfpotentialTiles);
		// The current tile is added so that staying put competes with every reachable tile. This
		// also guarantees that retreatTile_UnitIsCurrentlyOn gets set.
		copiedListOfPotTiles.Add(MapGO.selectedUnitGO.tileGO);
		foreach (var moveTile in copiedListOfPotTiles)
		{
			RetreatTile retreatTile = new RetreatTile()
			{
				tile = moveTile.tile,
				terrainModifier = moveTile.tile.DamageModificator
			};

			var tilesAroundTile = StaticClass.GetAllTilesInRadiusAround(moveTile.tile, 1);
			foreach (var tile in tilesAroundTile)
			{
				if (tile.GroundUnit != null && !tile.GroundUnit.IsMine && tile.GroundUnit.FilterType != "FilterBoat")
				{
					// A unit counts if it can move or deal any damage. Immobile, harmless units
					// are ignored.
					if (tile.GroundUnit.MaxMP != 0 || tile.GroundUnit.SoftDamage != 0 || tile.GroundUnit.HardDamage != 0 || tile.GroundUnit.AirDamage != 0)
					{
						if (tile.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
						{
							if (!tile.GroundUnit.IsCommander && tile.GroundUnit != MapGO.selectedUnitGO.unit)
							{
								retreatTile.alliesAround += 1;
							}
						}
						else if (tile.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
						{
							retreatTile.enemiesAround += 1;
						}
					}
				}
			}

			// get average pos of enemies
			int enemiesSeen = 0;
			Vector3 averageEnemiesPos = new Vector3();
			// The enemy centroid comes from the radius-3 area around the unit's current tile, not
			// around the candidate tile. Distances from every candidate are therefore measured to
			// the same point.
			foreach (var tile in tilesAround)
			{
				if (!tile.isVisible)
				{
					continue;
				}

				if (tile.GroundUnit == null)
				{
					continue;
				}

				if (
					tile.GroundUnit.IsCommander ||
					tile.GroundUnit.IsMine ||
					tile.GroundUnit.FilterType == "FilterBoat" ||
					!tile.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer
					)
				{
					continue;
				}

				if (tile.GroundUnit.MaxMP != 0 || tile.GroundUnit.SoftDamage != 0 || tile.GroundUnit.HardDamage != 0 || tile.GroundUnit.AirDamage != 0)
				{
					averageEnemiesPos += tile.tileGO.transform.position;
					enemiesSeen++;
				}
			}

			averageEnemiesPos /= enemiesSeen;
			retreatTile.distanceToAverageEnemiesPosition = Vector3.Distance(moveTile.transform.position, averageEnemiesPos);

			if (moveTile == MapGO.selectedUnitGO.tileGO)
			{
				retreatTile_UnitIsCurrentlyOn = retreatTile;
			}

			listOfScoredTiles.Add(retreatTile);
		}

		if (listOfScoredTiles.Count == 0)
		{
			return false;
		}

		// True for every type except "Tank". Those units sort by the highest terrain modifier
		// first; tanks sort by the lowest. Both then prefer tiles closer to the enemy centroid.
		bool isTankOrArty = MapGO.selectedUnitGO.unit.Type != "Tank";
		if (isTankOrArty)
		{
			listOfScoredTiles = listOfScoredTiles.OrderByDescending(x => x.terrainModifier).ThenBy(x => x.distanceToAverageEnemiesPosition).ToList();
		}
		else
		{
			listOfScoredTiles = listOfScoredTiles.OrderBy(x => x.terrainModifier).ThenBy(x => x.distanceToAverageEnemiesPosition).ToList();
		}

		// Runs up to six passes over the sorted list, each with a stricter or looser matching
		// rule, and stops at the first pass that picks a tile. Passes 3 and 4 never pick anything.
		// Pass 6 breaks at once, which leaves the fallback to the top-sorted tile.
		for (int i = 1; i <= 6; i++)
		{
			foreach (var tile in listOfScoredTiles)
			{
				// For non-tank units standing on protective terrain, an open tile (modifier 0) is
				// skipped if enemies already touch the current tile or the open tile lacks either
				// allies or enemies.
				if (retreatTile_UnitIsCurrentlyOn != null && isTankOrArty && 
					(tile.terrainModifier == 0 && MapGO.selectedUnitGO.tileGO.tile.DamageModificator > 0 &&
					(retreatTile_UnitIsCurrentlyOn.enemiesAround > 0 || tile.alliesAround == 0 || tile.enemiesAround == 0)))
				{
					continue;
				}

				if (i == 1) // attack moving into enemys
				{
					// Picks a tile where enemies outnumber allies by exactly one, counting the
					// moving unit as an extra ally. Example: 1 ally and 2 enemies gives 1+1 == 2.
					if (tile.alliesAround + 1 != tile.enemiesAround)
					{
						continue;
					}

					o_tileGO = tile.tile.tileGO;
					break;
				}
				else if (i == 2)// extra tricky : 2 attacks per enemy
				{
					// Matches when each ally, plus the moving unit, can face two enemies. Example:
					// 1 ally and 3 enemies gives 1*2+1 == 3.
					if(tile.alliesAround * 2 + 1 != tile.enemiesAround)
					{
						continue;
					}

					o_tileGO = tile.tile.tileGO;
					break;
				}
				else if(i == 3 || i == 4) // stay neutral and safe zone
				{
					continue;
				}
				else if (i == 5) // equals fights
				{
					// Needs at least one enemy and an equal number of allies, for example 2 and 2.
					if (tile.enemiesAround <= 0 || tile.alliesAround != tile.enemiesAround)
					{
						continue;
					}

					o_tileGO = tile.tile.tileGO;
					break;
				}
				else if (i == 6) // whatever
				{
					break;
				}
			}

			if(o_tileGO != null)
			{
				break;
			}
		}

		if (o_tileGO == null)
		{
			o_tileGO = listOfScoredTiles.ElementAt(0).tile.tileGO;
		}

		// don't move if we reach the same tile we were on
		if (o_tileGO == MapGO.selectedUnitGO.tileGO)
		{
			o_tileGO = null;
			return true;
		}

		return true;
	}

	/// <summary>
	/// Returns the units ordered by their distance to the nearest enemy victory point, with lower
	/// HP percent first among equal distances. Reserve units and units without a game object keep
	/// float.MaxValue and sort last.
	/// </summary>
	private List<Unit> SortUnitsForBestStrategicPlayOrder(List<Unit> p_units)
	{
		Dictionary<Unit, float> dictionaryUnit_MinDistanceToEnemyVP = new Dictionary<Unit, float>();

		bool isBoat;
		float distanceFromVP = float.MaxValue;
		float lastMinDistance = float.MaxValue;
		foreach (var unit in p_units)
		{
			lastMinDistance = float.MaxValue;

			isBoat = unit.FilterType == "FilterBoat";

			if (!unit.IsReserve && unit.unitGO)
			{
				foreach (TileGO enemyVP in _enemyVPsGO)
				{
					// Sea victory points are reachable only by boats, so other units skip them.
					if (!isBoat && enemyVP.tile.enumType == TileTypes.SEA)
					{
						continue;
					}

					distanceFromVP = Vector2.Distance(enemyVP.transform.position, unit.unitGO.tileGO.transform.position);
					if (distanceFromVP < lastMinDistance)
					{
						lastMinDistance = distanceFromVP;
					}

					// no need to go through all tiles if we're close
					if (lastMinDistance < 6f)
					{
						// Any distance under 6 is close enough. Scanning stops, so the value is
						// the first one below 6, not necessarily the true minimum.
						break;
					}
				}

				// Units in a harbour are given distance 0 so they play first. Units that should
				// make way for an ally are given 5, which puts them ahead of anything 6 or further
				// away. Checking with RunTimes.FIRST here can mark a replacement unit with
				// willReplaceUnitMovingOut1.
				if (unit.unitGO.tileGO.tile.enumType == TileTypes.HARBOUR)
				{
					lastMinDistance = 0f;
				}
				else if (ShouldLeaveTileForSomeoneElse(unit.unitGO, unit.unitGO.tileGO, RunTimes.FIRST))
				{
					lastMinDistance = 5f;
				}
			}

			// A unit listed twice keeps only its first distance.
			if (!dictionaryUnit_MinDistanceToEnemyVP.ContainsKey(unit))
			{
				dictionaryUnit_MinDistanceToEnemyVP.Add(unit, lastMinDistance);
			}
		}

		return dictionaryUnit_MinDistanceToEnemyVP
			.OrderBy(x => x.Value)
			.ThenBy(x => x.Key.GetHPPercent(false))
			.ToDictionary(x => x.Key, x => x.Value)
			.Keys
			.ToList();
	}

	/// <summary>
	/// Decides whether p_unitGO should vacate p_tileGO so that an allied computer unit within
	/// radius 3 can take it and deal a larger share of damage to the adjacent enemies. The tile's
	/// occupancy is cleared during the search and restored before returning. RunTimes.FIRST marks
	/// the chosen replacement with willReplaceUnitMovingOut1. SECOND marks it with
	/// willReplaceUnitMovingOut2 and can pair adjacent units for a direct swap.
	/// </summary>
	private bool ShouldLeaveTileForSomeoneElse(UnitGO p_unitGO, TileGO p_tileGO, RunTimes p_runTime)
	{
		if (p_unitGO.unit.IsDefensive)
		{
			return false;
		}

		if (p_unitGO.unit.HasMoved)
		{
			return false;
		}

		if (p_unitGO.unit.Range > 1) // arty
		{
			return false;
		}

		if (p_unitGO.unit.MaxMP == 0)
		{
			return false;
		}

		if (p_unitGO.unit.Type == "Plane")
		{
			return false;
		}

		if (p_unitGO.unit.FilterType == "FilterBoat")
		{
			return false;
		}

		float newDamagePerc;
		float biggerDamagePercThatCanHappen = 0;

		List<Unit> enemyUnitMatchups = new();

		foreach (Tile neighbour in p_tileGO.tile.neighbours)
		{
			if (neighbour.GroundUnit != null &&
				neighbour.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer &&
				neighbour.GroundUnit.Type != "Boat" &&
				!neighbour.GroundUnit.IsMine)
			{
				enemyUnitMatchups.Add(neighbour.GroundUnit);

				p_unitGO.unit.GetPotentialDamage(p_unitGO, neighbour.GroundUnit.unitGO, false, false);
				// Damage is taken as a fraction of the enemy's current HP. Example: 30 damage
				// against 40 HP gives 0.75. A value of 1 or more means the unit can kill that
				// enemy, so it stays.
				newDamagePerc = (float)p_unitGO.unit.FinalDamage / neighbour.GroundUnit.CurrHP;

				if (newDamagePerc > biggerDamagePercThatCanHappen)
				{
					biggerDamagePercThatCanHappen = newDamagePerc;
				}
			}
		}

		if (biggerDamagePercThatCanHappen >= 1)
		{
			return false;
		}

		if(enemyUnitMatchups.Count == 0)
		{
			return false;
		}

		bool shouldLeave = false;
		float biggestMatchingPoints = 0;

		var tilesAroundeTileGO = StaticClass.GetAllTilesInRadiusAround(p_tileGO.tile, 3);

		// we need this to designate when searching for another unit to go into the spot later on
		p_tileGO.groundUnitGO = null;
		p_tileGO.tile.GroundUnit = null;
		Unit designatedUnitToMove= null;

		foreach (Tile tile in tilesAroundeTileGO)
		{
			if (tile.tileGO == p_tileGO)
			{
				continue;
			}

			if (tile.IsVictoryPoint)
			{
				continue;
			}

			if (tile.GroundUnit == null)
			{
				continue;
			}

			if (!tile.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
			{
				continue;
			}

			if (!tile.GroundUnit.OwnerPlayer.IsComputer)
			{
				continue;
			}

			// A unit already promised as a replacement in the same run is skipped, so one unit
			// cannot fill two vacated tiles.
			if (p_runTime == RunTimes.FIRST && tile.GroundUnit.willReplaceUnitMovingOut1)
			{
				continue;
			}

			if (p_runTime == RunTimes.SECOND && tile.GroundUnit.willReplaceUnitMovingOut2)
			{
				continue;
			}

			if (tile.GroundUnit.IsDefensive)
			{
				continue;
			}

			if (tile.GroundUnit.HasMoved)
			{
				continue;
			}

			if (tile.GroundUnit.HasAttacked)
			{
				continue;
			}

			if (tile.GroundUnit.IsCommander)
			{
				continue;
			}

			if (tile.GroundUnit.MaxMP == 0)
			{
				continue;
			}

			if (tile.GroundUnit.Range > 1)
			{
				continue;
			}

			// Candidates need at least 60% HP.
			if (tile.GroundUnit.GetHPPercent(false) < 0.6f)
			{
				continue;
			}

			if (tile.GroundUnit.Type == "Boat")
			{
				continue;
			}

			if (tile.GroundUnit.FilterType == "FilterAA")
			{
				continue;
			}

			// to find another unit to go in place where p_unitGO was we need to setup this
			bool wasAlreadySeenByEnemy = false;
			// Candidates already in contact with an enemy are skipped.
			foreach (Tile neighbour in tile.neighbours)
			{
				if (neighbour.GroundUnit != null &&
					neighbour.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer &&
					!neighbour.GroundUnit.IsMine &&
					neighbour.GroundUnit.Type != "Boat")
				{
					wasAlreadySeenByEnemy = true;
					break;
				}
			}

			if (wasAlreadySeenByEnemy)
			{
				continue;
			}


			var tileToReturnTo = tile.GroundUnit.unitGO.tileGO;
			foreach (var eUnit in enemyUnitMatchups)
			{

				// The candidate is placed on the vacated tile, with its tileGO pointed there only
				// for the damage calculation. Its real tileGO is restored right after, so the
				// damage reflects attacking from the vacated tile.
				p_tileGO.groundUnitGO = tile.GroundUnit.unitGO;
				p_tileGO.tile.GroundUnit = tile.GroundUnit;

				tile.GroundUnit.unitGO.tileGO = p_tileGO;
				tile.GroundUnit.GetPotentialDamage(tile.GroundUnit.unitGO, eUnit.unitGO, false, false);
				tile.GroundUnit.unitGO.tileGO = tileToReturnTo;

				newDamagePerc = (float)tile.GroundUnit.FinalDamage / eUnit.CurrHP;
				// A tie counts as a match, so an equally strong replacement is enough to trigger
				// leaving.
				if (newDamagePerc >= biggerDamagePercThatCanHappen)
				{// to make sure: we use BIGGER HERE
					p_tileGO.groundUnitGO = null;
					p_tileGO.tile.GroundUnit = null;

					// The tile is cleared again before the path search. Otherwise the candidate
					// would see its own simulated occupancy and the vacated tile could not appear
					// as reachable.
					tile.GroundUnit.unitGO.ShowPotentialPaths();

					// can the unit move to the tile we want to leave the original unit in?
					if (!tile.GroundUnit.unitGO.listOfpotentialTiles.Contains(p_tileGO))
					{
						continue;
					}

					shouldLeave = true;
					if (newDamagePerc > biggestMatchingPoints)
					{
						// In the second run, an adjacent candidate that becomes the new best is
						// paired with the leaving unit by ID for a direct swap. The previously
						// designated unit's swap flags are cleared.
						if(p_runTime == RunTimes.SECOND && p_tileGO.tile.neighbours.Contains(tile))
						{
							if (designatedUnitToMove != null)
							{
								designatedUnitToMove.shouldPerformDirectSwap = false;
								designatedUnitToMove.swapeeUnitID = 0;
							}

							tile.GroundUnit.shouldPerformDirectSwap = true;
							tile.GroundUnit.swapeeUnitID = p_unitGO.unit.ID;

							p_unitGO.unit.shouldPerformDirectSwap = true;
							p_unitGO.unit.swapeeUnitID = tile.GroundUnit.ID;
						}

						biggestMatchingPoints = newDamagePerc;
						designatedUnitToMove = tile.GroundUnit;
					}
				}
			}
		}
		
		p_tileGO.groundUnitGO = p_unitGO;
		p_tileGO.tile.GroundUnit = p_unitGO.unit;

		if (shouldLeave && designatedUnitToMove != null)
		{
			if(p_runTime == RunTimes.FIRST)
			{
				designatedUnitToMove.willReplaceUnitMovingOut1 = true;
			}
			else
			{
				if (designatedUnitToMove.shouldPerformDirectSwap)
				{
					p_unitGO.unit.shouldPerformDirectSwap = true;
				}

				designatedUnitToMove.willReplaceUnitMovingOut2 = true;
			}
		}

		return shouldLeave;
	}

	/// <summary>
	/// Returns true whenever the unit is not in defensive mode. Otherwise it returns true if the
	/// unit is in a harbour, if the selected unit's tile is a victory point owned by a non-computer
	/// player, or if any terrain within radius 3 of that tile belongs to a player at war with us.
	/// </summary>
	private bool ShouldUnitLeaveDefensiveMode(UnitGO p_unitGO)
	{
		if (!p_unitGO.unit.IsDefensive)
		{
			return true;
		}

		if (p_unitGO.tileGO.tile.enumType == TileTypes.HARBOUR)
		{
			return true;
		}

		if (MapGO.selectedUnitGO.tileGO.tile.IsVictoryPoint && 
			!MapGO.selectedUnitGO.tileGO.tile.ownerPlayer.IsComputer)
		{
			return true;
		}

		foreach (Tile neighbour in StaticClass.GetAllTilesInRadiusAround(MapGO.selectedUnitGO.tileGO.tile, 3))
		{
			if (neighbour.terrainOwner != null && neighbour.terrainOwner.isAtWarWithCurrentPlayer)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// For minor Axis countries allied with Nazi Germany, with historical focus on, hands over the
	/// current player's victory points whose original owner is one of the listed enemies,
	/// Yugoslavia or Greece. Italy keeps Yugoslav, Greek, French and British points. Croatia keeps
	/// Yugoslav ones.
	/// </summary>
	private void TransferVPs()
	{
		if (!_isHistoricalFocusON)
		{
			return;
		}

		if (_currPlayerCountry != "Slovakia" &&
			_currPlayerCountry != "Hungary" &&
			_currPlayerCountry != "Italy" &&
			_currPlayerCountry != "Romania" &&
			_currPlayerCountry != "Croatia" &&
			_currPlayerCountry != "Bulgaria")
		{
			return;
		}

		Player nazi;
		if (!GameData.GetInstance().FindPlayerByCountry("Nazi Germany", out nazi))
		{
			return;
		}

		// let's check if we're allied
		if (!nazi.isAlliedWithCurrentPlayer)
		{
			return;
		}

		var enemiesList = new HashSet<string>()
		{
			"Soviet Union",
			"Poland",
			"Belgium",
			"Netherlands",
			"Luxembourg",
			"Norway",
			"Denmark",
			"France",
			"Estonia",
			"Latvia",
			"Lithuania",
			"Great Britain"
		};

		for (int i = 0; i < MapGO.listOfAllVps.Count; i++)
		{
			TileGO vp = MapGO.listOfAllVps[i];

			if (vp.tile.ownerPlayer != Turns.currPlayer)
			{
				continue;
			}

			// some exceptions, dont transfer these
			if (_currPlayerCountry == "Croatia" && vp.tile.OriginalCountryOwner == "Yugoslavia")
			{
				continue;
			}
			else if (_currPlayerCountry == "Italy" && (vp.tile.OriginalCountryOwner == "France" || vp.tile.OriginalCountryOwner == "Great Britain"))
			{
				continue;
			}

			if (enemiesList.Contains(vp.tile.OriginalCountryOwner))
			{
				TilesManagerGO.instance.TransferTile(vp, nazi);
			}
			else if(vp.tile.OriginalCountryOwner == "Yugoslavia" && _currPlayerCountry != "Italy")
			{
				TilesManagerGO.instance.TransferTile(vp, nazi);
			}
			else if (vp.tile.OriginalCountryOwner == "Greece" && _currPlayerCountry != "Italy")
			{
				TilesManagerGO.instance.TransferTile(vp, nazi);
			}
		}
	}

	/// <summary>
	/// Returns upkeep divided by base income. Example: upkeep 120 and income 100 give 1.2. With
	/// zero base income, upkeep is divided by itself, which gives 1 for any nonzero upkeep.
	/// </summary>
	private float GetUpkeepToBaseIncomeRatio()
	{
		if (Turns.currPlayer.baseIncome == 0)
		{
			return (float)_currentUpkeepCost / (float)_currentUpkeepCost;
		}

		return (float)_currentUpkeepCost / (float)Turns.currPlayer.baseIncome;
	}

	/// <summary>
	/// Units with a hero are never disbanded. A negative projected balance (money plus turn income)
	/// disbands even experienced units, because it is checked before the level test.
	/// </summary>
	private bool ShouldDisbandUnit(Unit p_unit)
	{
		if (p_unit.Hero != null)
		{
			return false;
		}

		// disband if we cannot pay the upkeep
		if (Turns.currPlayer.MoneyAmount + Turns.currPlayer.turnIncome < 0)
		{
			return true;
		}

		// we do NOT want to dband experienced units
		if (p_unit.Lvl >= 3)
		{
			return false;
		}

		// logic for if balance in the economy is on
		if (_upkeepSettingON &&
			GetUpkeepToBaseIncomeRatio() > GetUpkeepThresholdForAcceptingNewUnits())
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Marks the unit dead with 0 HP and takes it out of reserve. Its manpower and money cost are
	/// then returned to the current player.
	/// </summary>
	private void DisbandUnit(Unit p_unit)
	{
		p_unit.CurrHP = 0;
		p_unit.IsDead = true;
		p_unit.IsReserve = false;

		Turns.currPlayer.AddManpower(p_unit.manpowerCost, false);
		Turns.currPlayer.AddMoney(p_unit.Cost, true);
	}

	private void OnDestroy()
	{
		// Restores the quick-movement setting saved in _backupQuickmovementRule when this
		// component is destroyed.
		PlayerSettings.GetInstance().IsQuickMovement = _backupQuickmovementRule;
	}
}
