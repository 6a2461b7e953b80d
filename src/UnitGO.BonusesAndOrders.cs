/*
 * Works out the attack bonuses a unit gets from allied commanders, from nearby combined arms and
 * from recon, switches units between ground, train, boat and plane forms (including anti-air fire
 * at dropped paratroopers), builds the list of tiles this unit can target, and finds movement
 * paths with an A* search. Map-wide state is shared through the static MapGO.listOfTargetedUnit
 * and through each unit's currentPath and listOfpotentialTiles. GetPathToTile fills currentPath,
 * and MoveToWayPoint then trims it and hands it to the movement coroutine. Methods that take a
 * sendRPC flag broadcast their change through Turns.instance.Execute_RPC only when the flag is
 * true.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using TMPro;

public partial class UnitGO : MonoBehaviour
{
	/// <summary>
	/// Bonuses from several commanders do not stack: only the largest one from an allied commander
	/// in range is kept, and the result is 0 when none applies. The bonus is the commander's damage
	/// of the kind this unit deals, scaled by the commander's HP percent. For example, SoftDamage
	/// 10 with an HP percent of 80 gives 10 × 80 / 100 = 8.
	/// </summary>
	public float ApplyCommandersBonuses()
    {
		int range;
		float currentBonus = 0f;
		foreach (UnitGO unitGO in MapGO.listOfAllGeneralsOnTheMap)
		{
			if (unitGO.unit.IsCommander && unit.OwnerPlayer.IsAlliedWith(unitGO.unit.OwnerPlayer))
			{
				if (!string.IsNullOrEmpty(unitGO.unit.CommanderTargets))
				{
					// Contains is a substring test on the CommanderTargets string. Units of Type
					// "Tank" with MaxMP above 0 also get "FilterTank" bonuses when their own
					// FilterType differs.
					if (unitGO.unit.CommanderTargets.Contains(unit.FilterType) || (unitGO.unit.CommanderTargets.Contains("FilterTank") && unit.Type == "Tank" && unit.MaxMP > 0))
					{
						range = unitGO.unit.Range;
						if (unitGO.unit.OwnerPlayer.HasActivePolicy(Policies.Type.Improved_HQ))
						{
							// Improved_HQ adds 30% to the range, rounded. A range of 4 becomes 4 +
							// Math.Round(1.2) = 5.
							range += (int)Math.Round(range * 0.3f);
						}

						float tempBonus = 0f;
						float hpModifier = unitGO.unit.GetHPPercent(false);
						if (unit.DamageDealingTypeForCommander == DamageTypes.SOFT)
						{
							if (unitGO.unit.SoftDamage > 0)
							{
								tempBonus = (unitGO.unit.SoftDamage * hpModifier) / 100;
							}
						}
						else if (unit.DamageDealingTypeForCommander == DamageTypes.HARD)
						{
							if (unitGO.unit.HardDamage > 0)
							{
								tempBonus = (unitGO.unit.HardDamage * hpModifier) / 100;
							}
						}
						else if (unit.DamageDealingTypeForCommander == DamageTypes.AIR)
						{
							if (unitGO.unit.AirDamage > 0)
							{
								tempBonus = (unitGO.unit.AirDamage * hpModifier) / 100;
							}
						}

						// The cheaper comparison runs before the radius test. A commander whose
						// bonus only equals the current best never replaces it.
						if (tempBonus > currentBonus)
						{
							if (StaticClass.IsTileInsideRadiusSimplified(tileGO.tile, unitGO.tileGO.tile, range))
							{
								currentBonus = tempBonus;
							}
						}
					}
				}
				
			}
		}

		return currentBonus;
	}
	/// <summary>
	/// Only tank-filter and infantry-filter units qualify. Each of the two conditions adds 0.05, so
	/// the result is 0, 0.05 or 0.10.
	/// </summary>
	public float ApplyCombinedArmsBonus(TileGO p_tileOfUnitBeingAttacked)
    {
		if (unit.FilterType != "FilterTank" && unit.FilterType != "FilterInfantry")
        {
			return 0f;
        }

		float combinedArmsBonus = 0f;
		bool foundArtillery = false;
		bool foundSupport = false;
		// Tanks look for Infantry support; infantry-filter units that are not tanks look for a
		// Tank.
		bool unitIsTank = unit.Type == "Tank";

		List<Tile> neighbors = StaticClass.GetAllTilesInRadiusAround(tileGO.tile, 1);
		foreach (Tile tile in neighbors)
        {
			if (tile.tileGO.groundUnitGO == null || tile.tileGO.groundUnitGO == this)
            {
				continue;
            }

			if (!tile.tileGO.groundUnitGO.unit.OwnerPlayer.IsAlliedWith(unit.OwnerPlayer))
            {
				continue;
            }

			if (!foundArtillery && tile.tileGO.groundUnitGO.unit.FilterType == "FilterArtillery")
            {
				foundArtillery = true;
            }

			// A supporting unit counts only if it is allied, is not recon, and also stands next to
			// the defender's tile. This is checked through that tile's own neighbours list.
			if (!foundSupport && !tile.tileGO.groundUnitGO.unit.IsRecon)
			{
				bool checkProceed = false;
				foreach (Tile tileNeighbour in tile.neighbours)
                {
					if (tileNeighbour.tileGO == p_tileOfUnitBeingAttacked)
                    {
						checkProceed = true;
						break;
                    }
                }

				if (checkProceed)
                {
					if (unitIsTank)
					{
						if (tile.tileGO.groundUnitGO.unit.Type == "Infantry")
						{
							foundSupport = true;
						}
					}
					else
					{
						if (tile.tileGO.groundUnitGO.unit.Type == "Tank")
						{
							foundSupport = true;
						}
					}
				}
			}
		}

		if (foundArtillery)
        {
			combinedArmsBonus += 0.05f;
        }

		if (foundSupport)
		{
			combinedArmsBonus += 0.05f;
		}

		return combinedArmsBonus;
    }
	/// <summary>
	/// Searches the ring around the defender rather than around the attacker. An allied ground
	/// recon and an allied air recon each add 0.15, up to 0.30. Alliance is judged against this
	/// unit's owner, while the submarine rule looks at p_unitGettingBonus.
	/// </summary>
	public float ApplyReconAttackBonus(TileGO defendingUnitTileGO, Unit p_unitGettingBonus)
    {
		bool foundAirRecon = false;
		bool foundGroundRecon = false;
		float currentReconBonus = 0f;

		List<Tile> neighbors = StaticClass.GetAllTilesInRadiusAround(defendingUnitTileGO.tile, 1);
		foreach (Tile tile in neighbors)
		{
			if (!foundGroundRecon && tile.tileGO.groundUnitGO != null && tile.tileGO.groundUnitGO != this && tile.tileGO.groundUnitGO.unit.IsRecon && !tile.tileGO.groundUnitGO.unit.IsSubmerged)
            {
				if (tile.tileGO.groundUnitGO.unit.OwnerPlayer.IsAlliedWith(unit.OwnerPlayer))
				{
					// A surfaced recon submarine only helps when the unit receiving the bonus is a
					// "FilterBoat" unit.
					if (!tile.tileGO.groundUnitGO.unit.IsSubmarine || p_unitGettingBonus.FilterType == "FilterBoat")
					{
						foundGroundRecon = true;
					}
				}
			}

			// Air recon gives nothing while it is raining.
			if (!foundAirRecon && !Turns.isRaining && tile.tileGO.airUnitGO != null && tile.tileGO.airUnitGO != this && tile.tileGO.airUnitGO.unit.IsRecon)
            {
				if (tile.tileGO.airUnitGO.unit.OwnerPlayer.IsAlliedWith(unit.OwnerPlayer))
				{
					foundAirRecon = true;
				}
			}

			// Once both kinds are found the scan can stop, because neither bonus can grow further.
			if (foundGroundRecon == true && foundAirRecon == true)
            {
				break;
            }
		}

		if (foundGroundRecon == true)
        {
			currentReconBonus += 0.15f;
        }

		if (foundAirRecon == true)
		{
			currentReconBonus += 0.15f;
		}

		return currentReconBonus;
    }
	/// <summary>
	/// Undo is disabled because the unit's form has changed. Passing false applies the change
	/// locally without sending RPC_EmbarkDisembark. Victory-point capture runs last, after the
	/// unit's state has switched.
	/// </summary>
	public void EmbarkDisembarkTrain(bool sendRPC)
    {
		canUndo = false;
		unit.EmbarkDisembarkTrain();
		SetSprite();
		if (unit.Type == "Infantry")
		{
			gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		ShowSelectedUnitStats();
		
		if(sendRPC)
        {
			Turns.instance.Execute_RPC("RPC_EmbarkDisembark", "O", unit.ID, unit.OwnerName, "Train");
		}

		tileGO.CaptureVP(unit);
	}
	/// <summary>
	/// Acts only for paratroopers standing on an Airport tile. A loaded unit drops if the ground
	/// slot is free, and a landed one loads if the air slot is free. Both calls pass false, so no
	/// RPC is sent from here. If the needed slot is occupied, nothing changes, but the UI refreshes
	/// still run.
	/// </summary>
	public void EmbarkDisembarkPlane()
    {
		if (!unit.IsParatrooper || tileGO.tile.Type != "Airport")
        {
			return;
        }

		canUndo = false;
		
		if (unit.IsDropable && tileGO.groundUnitGO == null)
        {
			DropParachutist(false);
		}
		else if (!unit.IsDropable && tileGO.airUnitGO == null)
        {
			LoadParachutists(false);
		}

		ShowSelectedUnitStats();
		RemoveFogOfWarAroundUnit();
		ShowPotentialPaths();
		UpdateCounterValues();
	}
	/// <summary>
	/// Only a Harbour tile gets the potential-path overlay after the switch. Fog is cleared
	/// regardless of where the unit stands.
	/// </summary>
	public void EmbarkDisembarkBoat(bool sendRPC)
	{
		canUndo = false;
		unit.EmbarkDisembarkBoat();
		SetSprite();
		gameObject.transform.rotation = new Quaternion(0, 0, 0, 0);
		unitSprite.transform.rotation = new Quaternion(0, 0, 0, 0);

		RemoveFogOfWarAroundUnit();

		if (tileGO.tile.Type == "Harbour")
        {
			ShowPotentialPaths();
		}

		ShowSelectedUnitStats();
		
		if(sendRPC)
        {
			Turns.instance.Execute_RPC("RPC_EmbarkDisembark", "O", unit.ID, unit.OwnerName, "Ship");
		}
	}
	/// <summary>
	/// Anti-air fire happens before the unit leaves the air layer, and the drop is abandoned if
	/// that fire kills it.
	/// </summary>
	public void DropParachutist(bool sendRPC = true)
    {
		if (!unit.IsParatrooper || !unit.IsDropable)
        {
			return;
        }
		
		CheckAAattackDroppedParatroopers();
		
		if (unit.IsDead == true)
        {
			return;
        }

		unit.EmbarkDisembarkPlane();

		// The tile's GameObject references and its Tile model references are both moved from the
		// air slot to the ground slot, so that the two stay consistent.
		tileGO.airUnitGO = null;
		tileGO.tile.AirUnit = null;
		tileGO.groundUnitGO = this;
		tileGO.tile.GroundUnit = unit;

		SetSprite();
		tileGO.CaptureVP(unit);

		ShowSelectedUnitStats();

		UIManager.showAirUnit = false;
		RemoveFogOfWarAroundUnit();
		ShowPotentialTargets();
		UpdateCounterValues();
		RotateUnit(tileGO, tileGO);

		// Dropping onto an airport does not use up the unit's move and gives no XP. Anywhere else
		// the unit is marked as moved and gains 2 XP.
		if (tileGO.tile.enumType != TileTypes.AIRPORT)
        {
			unit.HasMoved = true;
			unit.AddXP(2, true, sendRPC);
			if (!tileGO.isInFogOfWar)
            {
				SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetMovementSound("Drop paras"));
			}
		}
		
		gameObject.transform.rotation = new Quaternion(0, 0, 0, 0);
		listOfpotentialTiles.Clear();
		
		if(sendRPC)
        {
			Turns.instance.Execute_RPC("RPC_EmbarkDisembark", "O", unit.ID, unit.OwnerName, "DropPara");
			Turns.instance.Execute_RPC("RPC_PlaySound", "O", tileGO.tile.PosX, tileGO.tile.PosY, "Drop paras", "Movement");
		}

		CheckAchievements();
	}
	/// <summary>
	/// Mirrors the drop in reverse: the unit moves from the ground slot to the air slot. The method
	/// does not check that the air slot is empty; EmbarkDisembarkPlane checks that before calling
	/// it. It also does no UI refresh of its own.
	/// </summary>
	public void LoadParachutists(bool sendRPC)
    {
		unit.IsTrain = false; //Paradropers should not be able to drop as a train unit, soooo...
		tileGO.tile.GroundUnit = null;
		tileGO.groundUnitGO = null;
		tileGO.airUnitGO = this;
		tileGO.tile.AirUnit = unit;
		unit.EmbarkDisembarkPlane();
		SetSprite();

		if(sendRPC)
        {
			Turns.instance.Execute_RPC("RPC_EmbarkDisembark", "O", unit.ID, unit.OwnerName, "LoadPara");
		}
	}
	/// <summary>
	/// Every enemy AA unit (at war with this unit's owner) within 10 tiles may fire in turn. The
	/// loop stops as soon as the paratrooper is dead.
	/// </summary>
	private void CheckAAattackDroppedParatroopers()
    {
		List<Tile> neighbors = StaticClass.GetAllTilesInRadiusAround(tileGO.tile, 10);
		foreach (Tile tile in neighbors)
		{
			if (unit.IsDead == true)
            {
				return;
            }

			if (tile.tileGO.groundUnitGO == null)
            {
				continue;
            }

			if (tile.tileGO.groundUnitGO.unit.FilterType != "FilterAA")
			{
				continue;
			}

			if (!unit.OwnerPlayer.IsAtWarWith(tile.tileGO.groundUnitGO.unit.OwnerPlayer))
            {
				continue;
            }

			// Range is measured in world-space distance between tile transforms, compared against
			// the AA unit's Range × 5.2, not counted in tile steps.
			if (Vector2.Distance(tile.tileGO.transform.position, tileGO.transform.position) > (tile.tileGO.groundUnitGO.unit.Range * 5.2f))
            {
				continue;
            }

			// GetPotentialDamage fills FinalDamage. The AA unit fires only if that damage is
			// positive and it has ammo left.
			tile.tileGO.groundUnitGO.unit.GetPotentialDamage(tile.tileGO.groundUnitGO, this, false, false);
			if (tile.tileGO.groundUnitGO.unit.FinalDamage > 0 && tile.tileGO.groundUnitGO.unit.CurrAmmo > 0)
			{
				// When an air unit is stacked above the AA tile, the ground AA unit is shown and
				// the air unit is hidden, so that the attack is drawn on the AA unit.
				if (tile.tileGO.airUnitGO != null && tile.tileGO.groundUnitGO != null)
                {
					tile.tileGO.groundUnitGO.backgroundSprite.color = Color.white;
					tile.tileGO.groundUnitGO.unitSprite.color = Color.white;
					if (tile.tileGO.groundUnitGO.unit.IsCoreUnit)
                    {
						tile.tileGO.groundUnitGO.coreUnitOutline_sprite.color = Color.white;
					}

					tile.tileGO.groundUnitGO.UpdateAllUnitsInfo();
					tile.tileGO.groundUnitGO.gameObject.SetActive(true);
					tile.tileGO.airUnitGO.gameObject.SetActive(false);
				}

				RotateAttackedUnit(tile.tileGO.groundUnitGO, this);
				tile.tileGO.groundUnitGO.targetedUnitGO = this;
				tile.tileGO.groundUnitGO.Attack(this);
				if (!tile.tileGO.isInFogOfWar)
				{
					SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetAttackSound(tile.tileGO.groundUnitGO.unit.AttackSound));
				}
				Turns.instance.Execute_RPC("RPC_PlaySound", "O", tile.tileGO.tile.PosX, tile.tileGO.tile.PosY, tile.tileGO.groundUnitGO.unit.AttackSound, "Attack");
				tile.tileGO.groundUnitGO.DisplayDamage(tile.tileGO.groundUnitGO, this);
				// This reaction fire does not use up the AA unit's turn: HasAttacked is cleared
				// and one action point is given back, and the unit is then synced to the other
				// peers.
				tile.tileGO.groundUnitGO.unit.HasAttacked = false;
				tile.tileGO.groundUnitGO.unit.AddRemoveActionPoints(1);
				Turns.instance.Execute_RPC("RPC_SyncUnit", "O", tile.tileGO.groundUnitGO.unit, false);
			}
		}
	}
	/// <summary>
	/// Rebuilds MapGO.listOfTargetedUnit from scratch. For human players it also places a marker at
	/// each listed tile. Units that have attacked, have no action points, no ammo, are trains, are
	/// loaded paratroopers or are commanders return before the old list is replaced.
	/// </summary>
	public void ShowPotentialTargets()
	{
		if (unit.HasAttacked || unit.ActionPoints <= 0 || unit.IsTrain || unit.CurrAmmo == 0 || unit.IsDropable || unit.IsCommander)
		{
			return;
		}

		// In realtime multiplayer, targets are listed only for units owned by the local user,
		// unless the current player is a computer.
		if (StaticClass.IsRealtimeMultiplayer() && !Turns.currPlayer.IsComputer && unit.OwnerPlayer.Nickname != PlayerSettings.GetInstance().Username)
        {
			return;
		}

		// Neutral computer units return right after this line, which leaves them with an empty
		// list.
		MapGO.listOfTargetedUnit = new List<GameObject>();

		if (unit.OwnerPlayer.Faction == "Neutral" && unit.OwnerPlayer.IsComputer)
        {
			return;
		}

		List<Tile> tilesRadius;
		if (unit.IsOnBoat)
        {
			tilesRadius = StaticClass.GetAllTilesInRadiusAround(tileGO.tile, 1);
		}
		else
        {
			tilesRadius = StaticClass.GetAllTilesInRadiusAround(tileGO.tile, unit.Range);
		}

		foreach (Tile neighbor in tilesRadius)
		{
			// The break leaves the whole scan on its first tile, so planes get no targets in rain
			// unless weather is disabled or the owner has All_weather.
			if (Turns.isRaining && GameData.GetInstance().map.DisableWeather == false && unit.Type == "Plane")
			{
				if (unit.OwnerPlayer == null)
				{
					break;
				}
				else if (unit.OwnerPlayer != null && unit.OwnerPlayer.HasActivePolicy(Policies.Type.All_weather) == false)
				{
					break;
				}
			}

			if (!neighbor.isVisible)
			{
				continue;
			}

			// A unit carried by boat cannot target sea tiles and only looks at the adjacent ring.
			if (unit.IsOnBoat && neighbor.enumType == TileTypes.SEA)
            {
				continue;
            }

			// Supply ships never attack. They list allied ground units other than themselves that
			// are not submerged and are missing ammo or autonomy.
			if (unit.IsSupplyShip)
            {
				if (neighbor.tileGO.groundUnitGO != null && neighbor.tileGO.groundUnitGO.gameObject != gameObject &&
				!neighbor.tileGO.groundUnitGO.unit.IsSubmerged && unit.OwnerPlayer.IsAlliedWith(neighbor.tileGO.groundUnitGO.unit.OwnerPlayer) &&
				(neighbor.tileGO.groundUnitGO.unit.CurrAmmo != neighbor.tileGO.groundUnitGO.unit.MaxAmmo || 
				neighbor.tileGO.groundUnitGO.unit.CurrAutonomy != neighbor.tileGO.groundUnitGO.unit.MaxAutonomy))
				{
					MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
				}
				continue;
            }

			// A Neutral-faction unit that gets this far returns with the list unchanged and places
			// no markers.
			if (unit.OwnerPlayer.Faction == "Neutral")
            {
				return;
            }
			else if (unit.FilterType == "FilterAA")
			{
				// AA can hit air units anywhere in range, except V2 units and except in rain. It
				// can hit ground units only on adjacent tiles, and never mines.
				if (!Turns.isRaining && neighbor.tileGO.airUnitGO != null && neighbor.tileGO.airUnitGO.unit.Name != "V2" && unit.OwnerPlayer.IsAtWarWith(neighbor.tileGO.airUnitGO.unit.OwnerPlayer))
				{
					MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
				}

				if (neighbor.tileGO.groundUnitGO != null && tileGO.tile.neighbours.Contains(neighbor) && unit.OwnerPlayer.IsAtWarWith(neighbor.tileGO.groundUnitGO.unit.OwnerPlayer) && !neighbor.tileGO.groundUnitGO.unit.IsMine)
                {
					if (neighbor.tileGO.groundUnitGO.unit.Type != "Boat" || (neighbor.tileGO.groundUnitGO.unit.IsOnBoat && neighbor.Type == "Harbour"))
                    {
						MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
					}
				}

				// On a tile holding both a ground and an air unit, the enemy layer is made
				// visible. If the ground unit ends up shown on a tile that is not adjacent, the
				// tile is taken off the list, because AA cannot hit ground units at range.
				if (neighbor.tileGO.groundUnitGO != null && neighbor.tileGO.airUnitGO != null)
				{
					if (unit.OwnerPlayer.IsAtWarWith(neighbor.tileGO.groundUnitGO.unit.OwnerPlayer) && unit.OwnerPlayer.IsAlliedWith(neighbor.tileGO.airUnitGO.unit.OwnerPlayer))
					{
						neighbor.tileGO.groundUnitGO.gameObject.SetActive(true);
						neighbor.tileGO.airUnitGO.gameObject.SetActive(false);
					}
					else if (unit.OwnerPlayer.IsAlliedWith(neighbor.tileGO.groundUnitGO.unit.OwnerPlayer) && unit.OwnerPlayer.IsAtWarWith(neighbor.tileGO.airUnitGO.unit.OwnerPlayer))
					{
						neighbor.tileGO.groundUnitGO.gameObject.SetActive(false);
						neighbor.tileGO.airUnitGO.gameObject.SetActive(true);
					}

					if (neighbor.tileGO.groundUnitGO.gameObject.activeSelf && !tileGO.tile.neighbours.Contains(neighbor))
					{
						MapGO.listOfTargetedUnit.Remove(neighbor.tileGO.gameObject);
					}
				}

				continue;
            }

			if (unit.Type != "Plane")
			{
				if (neighbor.tileGO.groundUnitGO != null && neighbor.tileGO.groundUnitGO.unit.OwnerPlayer != null && unit.OwnerPlayer.IsAtWarWith(neighbor.tileGO.groundUnitGO.unit.OwnerPlayer) && !neighbor.tileGO.groundUnitGO.unit.IsMine)
				{
					if (neighbor.tileGO.groundUnitGO.unit.Type == "Boat" && unit.CanAttackShips) 
					{
						if (unit.IsSubmarine)
						{
							if (neighbor.tileGO.groundUnitGO.unit.IsSubmarine == false)
							{
								// Before 1950 a submarine has to be surfaced to attack a ship.
								// From 1950 on it can attack whether submerged or not.
								if (GameData.GetInstance().map.Date.Year < 1950)
								{
									if (!unit.IsSubmerged)
									{
										MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
									}
								}
								else
                                {
									MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
								}
							}
							else if (GameData.GetInstance().map.Date.Year < 1950)
                            {
								if (!unit.IsSubmerged && !neighbor.tileGO.groundUnitGO.unit.IsSubmerged)
								{
									MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
								}
							}
							else
                            {
								MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
							}
						}
						else if (unit.IsDestroyer && neighbor.tileGO.groundUnitGO.unit.IsSubmerged || !neighbor.tileGO.groundUnitGO.unit.IsSubmerged)
                        {
							MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
						}
					}
					else if (neighbor.tileGO.groundUnitGO.unit.Type != "Boat" || (neighbor.tileGO.groundUnitGO.unit.IsOnBoat && neighbor.Type == "Harbour"))
					{
						// On this branch a submarine can only hit units carried by boat, or Boat
						// units sitting in a harbour.
						if (unit.IsSubmarine)
						{
							if (neighbor.tileGO.groundUnitGO.unit.IsOnBoat || neighbor.tileGO.groundUnitGO.unit.Type == "Boat")
							{
								MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
							}
						}
						else if (!neighbor.tileGO.groundUnitGO.unit.IsOnBoat || (neighbor.tileGO.groundUnitGO.unit.IsOnBoat && (neighbor.Type == "Harbour" || unit.FilterType == "FilterArtillery" || unit.FilterType == "FilterBoat")))
						{
							MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
						}
					}
				}
			}
			else if (unit.Type == "Plane")
			{
				bool hasSetASelectedTarget = false;

				// Only fighters can target enemy air units, and V2 units are never listed.
				if (neighbor.tileGO.airUnitGO != null && neighbor.tileGO.airUnitGO.unit.Name != "V2" && unit.OwnerPlayer.IsAtWarWith(neighbor.tileGO.airUnitGO.unit.OwnerPlayer) && unit.FilterType == "FilterFighter")
				{
					MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
					hasSetASelectedTarget = true;
				}

				if (neighbor.tileGO.groundUnitGO != null)
                {
					// Planes with a range of 1 can strike ground units only on their own tile.
					if (unit.Range > 1 || neighbor.tileGO == tileGO)
                    {
						if (unit.OwnerPlayer.IsAtWarWith(neighbor.tileGO.groundUnitGO.unit.OwnerPlayer) && !neighbor.tileGO.groundUnitGO.unit.IsMine)
						{
							// Surfaced submarines can be hit only by bombers, CAS, or planes
							// carrying bombs, rockets or an A-bomb. Submerged units are never
							// listed for planes.
							if (neighbor.tileGO.groundUnitGO.unit.IsSubmarine && !neighbor.tileGO.groundUnitGO.unit.IsSubmerged)
							{
								if(unit.FilterType == "FilterBomber" || unit.FilterType == "FilterCAS" || unit.HasBombs || unit.HasRockets || unit.HasABomb)
                                {
									MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
									hasSetASelectedTarget = true;
								}
							}
							else if (!neighbor.tileGO.groundUnitGO.unit.IsSubmerged)
							{
								MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
								hasSetASelectedTarget = true;
							}
						}
					}
				}
				
				if (!hasSetASelectedTarget) //Selecting a city or a bridge as a target can only be performed by a bomber that has not already selected a unit on the tile
				{
					// A bomber on its own tile can target a money-producing non-sea tile, an
					// intact bridge or an airport, provided no unit on that tile was already
					// listed.
					if (unit.FilterType == "FilterBomber" && neighbor.tileGO == tileGO && (neighbor.MoneyProductionPerTurn > 0 && neighbor.enumType != TileTypes.SEA || 
						(neighbor.Bridge && !neighbor.IsBridgeDestroyed || neighbor.enumType == TileTypes.AIRPORT)))
					{
						// Bridges can be targeted by human-controlled bombers whoever owns them.
						// All other cases need an enemy-owned tile that is not already in low
						// productivity.
						if (neighbor.Bridge && unit.OwnerPlayer.IsComputer == false)
						{
							MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
						}
						else if (neighbor.ownerPlayer != null && unit.OwnerPlayer.IsAtWarWith(neighbor.ownerPlayer) && neighbor.NumberOfTurnsAtLowProd == 0) //Cities can be selected only if they are not in low productivity mode
						{
							MapGO.listOfTargetedUnit.Add(neighbor.tileGO.gameObject);
						}
					}
				}
			}
		}

		// Computer players get only the list. No marker objects are created for them.
		if (unit.OwnerPlayer.IsComputer || Turns.currPlayer.IsComputer)
        {
			return;
        }

		foreach (var itemFound in MapGO.listOfTargetedUnit)
		{
			TargetGO t;
			if (unit.IsSupplyShip)
            {
				t = Instantiate(Resources.Load<TargetGO>("Prefabs/UI/Supply"), MapGO.instance.targetsParent);
			}
			else
            {
				t = Instantiate(Resources.Load<TargetGO>("Prefabs/UI/Target"), MapGO.instance.targetsParent);
            }

			t.transform.position = new Vector3(itemFound.transform.position.x, itemFound.transform.position.y, -0.95f);
		}
	}
	/// <summary>
	/// Units that have already moved, other than recon, need the Careful_planning policy. A unit
	/// with no owner player never moves. Only the first waypoint is used as the destination.
	/// </summary>
	public void MoveToWayPoint()
	{
		if (unit.HasMoved && unit.IsRecon == false)
		{
			if (unit.OwnerPlayer != null && unit.OwnerPlayer.HasActivePolicy(Policies.Type.Careful_planning) == false)
			{
				return;
			}
			else if (unit.OwnerPlayer == null)
			{
				return;
			}
		}

		SelectUnit(true);

		listOfpotentialTiles.Clear();
		MapGO.clickedTile = GameData.GetInstance().map.TilesTable[unit.Waypoints[0][0], unit.Waypoints[0][1]].tileGO;
		// With p_waypointPath set to true the search is not cut off at the unit's current MP. That
		// is why the path is trimmed to what the unit can afford afterwards.
		GetPathToTile(MapGO.clickedTile.tile, true);

		if (currentPath.Count == 0)
		{
			// When no route exists, a cannot-find-path notification is created and the unit stays
			// where it is.
			Notification notification = new Notification(NotificationTypes.UNIT_CANNOT_FIND_PATH, unit.OwnerPlayer.Name, tileGO.gameObject.transform.position.x, tileGO.gameObject.transform.position.y, unit.GetUnitName(), true);
			return;
		}

		List<TileGO> reducedPath = new List<TileGO>();
		// Holds the MP still left while walking the path, using each tile's raw MPCost, not the
		// road or zone-of-control costs the search used. With CurrMP 5 and step costs 2, 2, 2, the
		// first two steps are kept (5 → 3 → 1), and the third would go below 0.
		int MPCostOfAction = unit.CurrMP;

		foreach (var item in currentPath)
		{
			if ((MPCostOfAction - item.tile.MPCost) < 0) //If too much we break it off there
			{
				break;
			}
			else
			{
				reducedPath.Add(item);
				MPCostOfAction -= item.tile.MPCost;				
			}
		}

		currentPath = reducedPath;

		// Tiles holding a unit on the same layer are taken off the end of the path.
		for (int i = (currentPath.Count - 1); i >= 0; i--)
		{
			if (unit.Type == "Plane")
			{
				if (currentPath[i].tile.AirUnit != null)
				{
					currentPath.RemoveAt(i);
					continue;
				}
			}
			else
			{
				if (currentPath[i].tile.GroundUnit != null)
				{
					currentPath.RemoveAt(i);
					continue;
				}
			}
			// The scan stops at the first free tile from the end, so occupied tiles earlier in the
			// path stay in it.
			break;
		}

		// If trimming removed every tile, the unit simply does not move this turn.
		if (currentPath.Count == 0)
        {
			return;
        }

		StartCoroutine(CR_MoveUnitToAllTilesOfItsPath());
    }
	/// <summary>
	/// A* search from the unit's tile to p_targetTile. Step costs depend on the unit's class, and
	/// without p_waypointPath, tiles whose cost exceeds current MP are not expanded. On success,
	/// currentPath holds the tiles from the first step to the target, without the start tile. When
	/// the target cannot be reached, it stays empty.
	/// </summary>
	public void GetPathToTile(Tile p_targetTile, bool p_waypointPath = false, bool p_drawPath = false)
    {
		currentPath.Clear();

		int mapSizeX = GameData.GetInstance().map.SizeX;
		int mapSizeY = GameData.GetInstance().map.SizeY;
		Tile[,] TilesTable = GameData.GetInstance().map.TilesTable;

		for (int i = 0; i < mapSizeX; i++)
		{
			for (int j = 0; j < mapSizeY; j++)
			{
				// Every tile's search state is reset first, because applyZoneOfControl and similar
				// per-tile flags are stored on the shared Tile objects.
				TilesTable[i, j].SetupForAStar();
			}
		}

		bool zoneOfControl = PlayerSettings.GetInstance().ZoneOfControl;
		byte unitMP = unit.CurrMP;

		bool unitIsPlane = unit.Type == "Plane";
		bool unitIsPatrolBoat = unit.FilterType == "FilterBoat";
		bool unitIsOnBoat = unit.IsOnBoat;
		bool unitIsTank = unit.Type == "Tank" || unit.IsMechanized;
		bool unitIsTrain = unit.IsArmouredTrain || unit.IsTrain;
		bool unitCanMoveOnRivers = unit.CanMoveOnRivers();
		bool unitCanMoveOnMountains = unit.CanMoveOverMountains();
		bool unitCanMoveOnMarshes = unit.CanMoveOnMarshes();

		PriorityQueue<Tile> openList = new PriorityQueue<Tile>();
		Dictionary<Tile, Tile> cameFrom = new Dictionary<Tile, Tile>();
		Dictionary<Tile, int> costSoFar = new Dictionary<Tile, int>();
		bool pathToTileFound = false;

		// Counts queue entries by hand. A tile can be queued more than once when a cheaper route
		// to it is found later.
		int amountOfTilesInOpenList = 1;

		Tile neighbor = null;
		Tile current = tileGO.tile;
		openList.Enqueue(current, 0);
		costSoFar[current] = 0;

		while (amountOfTilesInOpenList > 0)
		{
			current = openList.Dequeue();
			amountOfTilesInOpenList--;

			// The goal is tested when a tile is taken from the queue, not when it is added.
			if (current == p_targetTile)
			{
				pathToTileFound = true;
				break;
			}

			//Get path to tile with neighbours
			for (byte i = 0; i < current.amountOfNeighbours; i++)
			{
				int MPCostOfAction = 0;
				neighbor = current.neighbours[i];

				//Skip tiles owned by a player we are neither at war with nor allied with
				if (neighbor.hasTerrainOwnerPlayer == true)
				{
					// Tiles whose terrain owner is neither at war nor allied with this unit's
					// owner cannot be entered at all.
					if (!neighbor.terrainOwner.IsAtWarWith(unit.OwnerPlayer) && !neighbor.terrainOwner.IsAlliedWith(unit.OwnerPlayer))
                    {
						continue;
                    }
				}

				// Planes pay 1 per tile whatever the terrain. Only visible non-allied air units
				// block them.
				if (unitIsPlane)
				{
					if (neighbor.AirUnit != null && neighbor.isVisible == true && !unit.OwnerPlayer.IsAlliedWith(neighbor.AirUnit.OwnerPlayer))
					{
						continue;
					}
					MPCostOfAction += 1;
				}
				else if (unitIsPatrolBoat)
				{
					if (neighbor.isFrozen)
					{
						continue;
					}

					// Within the "FilterBoat" branch, IsPatrolBoat units may also use rivers,
					// bridges, and harbours or cities that are unowned or allied. Other ships are
					// kept to sea and to unowned or allied harbours.
					if (unit.IsPatrolBoat == true)
                    {
						if (neighbor.enumType != TileTypes.SEA && neighbor.enumType != TileTypes.RIVER && !neighbor.Bridge) //This is a PatrolBoat, we only need SEA, RIVER or Bridge tiles.
						{
							if (neighbor.enumType != TileTypes.HARBOUR && neighbor.enumType != TileTypes.CITY)
                            {
								continue;
                            }
							else
                            {
								if (neighbor.ownerPlayer != null && !unit.OwnerPlayer.IsAlliedWith(neighbor.ownerPlayer)) //Patrol boats cannot move to Cities or Harbours that are owned by enemies
									continue;
							}
						}
					}
					else
                    {
						if (neighbor.enumType != TileTypes.SEA && (neighbor.enumType != TileTypes.HARBOUR || (neighbor.ownerPlayer != null && !unit.OwnerPlayer.IsAlliedWith(neighbor.ownerPlayer))))
                        {
							continue;
                        }
					}

					// Only visible, non-mine, non-allied units block the search. Hidden enemies
					// and mines do not.
					if (neighbor.GroundUnit != null && neighbor.isVisible == true && !neighbor.GroundUnit.IsMine && !unit.OwnerPlayer.IsAlliedWith(neighbor.GroundUnit.OwnerPlayer))
					{
						continue;
					}

					MPCostOfAction += neighbor.MPCost;
				}
				else if (unitIsOnBoat)
				{
					if (neighbor.isFrozen)
					{
						continue;
					}
					else if (neighbor.enumType != TileTypes.SEA && neighbor != p_targetTile)
					{
						continue;
					}
					else if (neighbor.GroundUnit != null && neighbor.isVisible == true && !neighbor.GroundUnit.IsMine && !unit.OwnerPlayer.IsAlliedWith(neighbor.GroundUnit.OwnerPlayer))
					{
						continue;
					}
					MPCostOfAction += neighbor.MPCost;
				}
				else if (unitIsTrain)
				{
					if (neighbor.GroundUnit != null && neighbor.isVisible == true && !neighbor.GroundUnit.IsMine && !unit.OwnerPlayer.IsAlliedWith(neighbor.GroundUnit.OwnerPlayer))
					{
						continue;
					}
					else if (!neighbor.Railroad && neighbor.enumType != TileTypes.CITY && neighbor.enumType != TileTypes.HARBOUR && neighbor.enumType != TileTypes.FACTORY && neighbor.enumType != TileTypes.REFINERY && neighbor.enumType != TileTypes.AIRPORT && neighbor.enumType != TileTypes.TRENCH)
					{
						continue;
					}

					if (neighbor.Bridge == true && neighbor.IsBridgeDestroyed == true)
					{
						continue;
					}

					MPCostOfAction += neighbor.MPCost;
					// The zone-of-control test runs only when this step alone costs less than the
					// unit's MP. It marks the entered tile if any visible adjacent ground unit can
					// exert control.
					if (zoneOfControl && MPCostOfAction < unitMP)
                    {
						foreach (Tile item in neighbor.neighbours)
						{
							if (item.isVisible == true && item.GroundUnit != null)
							{
								if (item.GroundUnit.CanApplyZoneOfControl(unit))
								{
									neighbor.applyZoneOfControl = true;
									break;
								}
							}
						}
					}
				}
				else
				{
					if (neighbor.enumType == TileTypes.MOUNTAIN && unitCanMoveOnMountains == false) //If not mountains troop we skip this tile
					{
						continue;
					}
					else if (neighbor.enumType == TileTypes.MARSH && unitCanMoveOnMarshes == false)
                    {
						continue;
                    }
					else if (neighbor.enumType == TileTypes.SEA && neighbor.Bridge == false && neighbor.isFrozen == false) //If not boat/harbour unit we skip this tile
					{
						continue;
					}
					else if (neighbor.GroundUnit != null && neighbor.isVisible == true && !neighbor.GroundUnit.IsMine && !unit.OwnerPlayer.IsAlliedWith(neighbor.GroundUnit.OwnerPlayer))
					{
						continue;
					}

					// Amphibious units and engineers can cross a destroyed, unfrozen bridge, but
					// the step costs all of their current MP.
					if (neighbor.IsBridgeDestroyed == true && neighbor.isFrozen == false)
					{
						if (!unit.IsAmphibious && !unit.IsEngineers)
						{
							continue;//Not amphibious and not engineers? Cannot walk on destroyed bridge
						}
						else
                        {
							MPCostOfAction = unit.CurrMP;
						}
					}
					else if (neighbor.enumType == TileTypes.RIVER && neighbor.isFrozen == false)
					{
						// River-capable units pay all of their current MP to cross, unless an
						// allied pontoon bridge is there. An allied pontoon bridge lets any ground
						// unit cross at no cost, because MPCostOfAction stays 0.
						if (unitCanMoveOnRivers)
						{
                            if (neighbor.GroundUnit == null || !neighbor.GroundUnit.IsPontoonBridge || !unit.OwnerPlayer.IsAlliedWith(neighbor.GroundUnit.OwnerPlayer))
                            {
								MPCostOfAction = unit.CurrMP;
							}
						}
						else 
						{
							if (neighbor.GroundUnit == null || !neighbor.GroundUnit.IsPontoonBridge || !unit.OwnerPlayer.IsAlliedWith(neighbor.GroundUnit.OwnerPlayer))
							{
								continue;
							}
							else
							{
								MPCostOfAction = 0;
							}
						}
					}
					else if (unitIsTank && neighbor.isRoadOrPlain)
                    {
						// Integer halving with a floor of 1: MPCost 4 → 2, 3 → 1, 1 → 0 then
						// clamped to 1.
						MPCostOfAction += Mathf.Clamp((neighbor.MPCost / 2), 1, neighbor.MPCost); //Go full mechanized and get a road bonus!
					}
					else
					{
						MPCostOfAction += neighbor.MPCost;
					}

					if (zoneOfControl && MPCostOfAction < unitMP)
					{
						foreach (Tile item in neighbor.neighbours)
						{
							if (item.isVisible == true)
							{
								if (item.GroundUnit != null)
								{
									if (item.GroundUnit.CanApplyZoneOfControl(unit))
									{
										neighbor.applyZoneOfControl = true;
										break;
									}
								}
							}
						}
					}
				}

				int newCost = costSoFar[current] + MPCostOfAction;

				if (zoneOfControl && neighbor.applyZoneOfControl)
				{
					// Entering a controlled tile raises the cost up to the unit's MP, which ends
					// its movement there. With unitMP 6 and newCost 2, the cost becomes 2 + 4 = 6.
					// A cost that is already above 6 gets nothing added.
					newCost += Mathf.Clamp(unitMP - newCost, 0, unitMP);
				}

				// costSoFar is recorded even when the tile is not queued because it is over
				// budget, so a later route to it at the same or a higher cost is ignored.
				if (!costSoFar.ContainsKey(neighbor) || newCost < costSoFar[neighbor])
				{
					costSoFar[neighbor] = newCost;
					// Priority is the cost so far plus the heuristic distance to the target, so
					// the tiles closest to finishing are taken first.
					float priority = newCost + StaticClass.GetHeuristicDistance(p_targetTile, neighbor);

					if (newCost <= unitMP || p_waypointPath == true)
					{
						openList.Enqueue(neighbor, priority);
						cameFrom[neighbor] = current;
						amountOfTilesInOpenList++;
					}
				}
			}
		}

		// On failure currentPath stays empty. When a drawn path was requested, any old path
		// drawing is destroyed.
		if (pathToTileFound == false)
		{
			if (p_drawPath)
            {
				Destroy(UIManager.instance.unitMovePath);
            }
			return;
		}

		List<Tile> path = new List<Tile>();

		// The start tile never gets a cameFrom entry, so the walk back stops before it. A target
		// equal to the start therefore gives an empty path.
		while (cameFrom.ContainsKey(current))
		{
			path.Add(current);
			current = cameFrom[current];
		}

		path.Reverse();

		for (int i = 0; i < path.Count; i++)
		{
			currentPath.Add(path[i].tileGO);
		}

		if (p_drawPath)
		{
			ShowMovementPath(currentPath);
		}
	}
}
