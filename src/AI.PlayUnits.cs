/*
 * Runs a computer player's whole turn as a Unity coroutine: it sorts the player's units into role
 * buckets, rebuilds ListOfUnits in a fixed play order, then walks that list twice, letting each
 * usable unit attack, move, strike again, step away and resupply, with yields that pace animations
 * and camera focus. Players whose faction is "Neutral" skip unit play but still run the later
 * steps. Those steps may buy and deploy units, pay a neutral computer player to join the faction,
 * send money to allies, pick policies and research, and then pass the turn on through
 * Turns.instance.NextTurn. Helpers such as CheckForAttack and Move set MapGO.selectedUnitGO and
 * MapGO.clickedTile, and AttackUnit, MoveUnitToTile and the bridge helper then act on that shared
 * selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using UnityEngine;

public partial class  AI : MonoBehaviour {
	/// <summary>
	/// Coroutine for one computer player's turn; it ends by calling Turns.instance.NextTurn, so it
	/// should be started once per AI turn.
	/// </summary>
	IEnumerator CR_PlayAllUnits() {
		if (Turns.currPlayer.Faction != "Neutral") {
			#region sort by better strategic flow acccording to movementType, attackType and movement priority
			// The buckets are fields reused across turns, so every one is cleared before it is
			// refilled.
			_reconUnits.Clear();
			_stratBombersCanAttack.Clear ();
			_tacticalBombersCanAttack.Clear();
			_fightersCanAttack.Clear ();
			_stratBombers.Clear ();
			_navalTransports.Clear ();
			_carriers.Clear ();
_tacticalBombers.Clear ();
			_airTransports.Clear ();
			_ships.Clear ();
			_fighters.Clear ();
			_artillery.Clear ();
			_engineers.Clear ();
			_antiAir.Clear ();
			_generalsList.Clear ();



			_others.Clear ();

			// Each unit lands in exactly one bucket, and the first matching branch wins. For
			// example, a recon unit that is on a boat goes to _navalTransports, not _reconUnits.
			// Reserve units, units at 0 HP and units without a game object all go to _others.
			foreach (Unit unit in  Turns.currPlayer.ListOfUnits) {
				if (unit.IsReserve || unit.CurrHP == 0 || unit.unitGO == null)
					_others.Add (unit);
				else {
					if(unit.IsOnBoat) {
							_navalTransports.Add (unit);
					} else if(unit.IsParatrooper && unit.Type == "Plane") {
					 	_airTransports.Add(unit);
					} else if(unit.IsRecon && ! unit.IsSubmarine)
				 		_reconUnits.Add (unit);
 

					else if(unit.IsCommander || unit.IsSupplyDepot) {
				 		_generalsList.Add (unit);
					} else if (unit.FilterType == "FilterBomber") {
						// A bomber counts as able to attack only when a ground unit shares its own
						// tile and that unit's owner is at war with the current player. Otherwise
						// it goes to the plain bucket.
						if(unit.IsReserve || ! unit.unitGO  ||  !unit.unitGO.tileGO  ||  !unit.unitGO.tileGO.groundUnitGO  || ! unit.unitGO.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
				 			_stratBombers.Add (unit);
						else
				 			_stratBombersCanAttack.Add (unit);
				 	} else if(unit.FilterType == "FilterCAS") {
				 		if (unit.IsReserve || ! unit.unitGO  ||  !unit.unitGO.tileGO  ||  !unit.unitGO.tileGO.groundUnitGO  || ! unit.unitGO.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
				 			_tacticalBombers.Add (unit);
						else
				 			_tacticalBombersCanAttack.Add (unit);
					} else if(unit.FilterType == "FilterFighter") {
						// Fighters use the same test, with one more rule: they must carry bombs or
						// rockets to land in _fightersCanAttack.
						if(unit.IsReserve || ! unit.unitGO  ||  (! unit.HasBombs && !unit.HasRockets)  || (! unit.unitGO.tileGO  ||  !unit.unitGO.tileGO.groundUnitGO  || ! unit.unitGO.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer ))
				 			_fighters.Add (unit);
						else
				 			_fightersCanAttack.Add (unit);
 
					} else if(unit.IsCarrier) {
				 		_carriers.Add (unit);
					} else if(unit.Type == "FilterBoat") {
				 		_ships.Add (unit);
					} else if(unit.FilterType == "FilterArtillery") {
				 		_artillery.Add (unit);
					} else if(unit.IsEngineers) {
				 		_engineers.Add (unit);
					} else if(unit.FilterType == "FilterAA") {
				 		_antiAir.Add (unit);
 
				 	} else {
				 		_others.Add (unit);
				 	}
				}
			}

			// The order of these Concat calls sets the play order: recon first, then bombers and
			// fighters that can attack before the ones that cannot, ships, artillery, transports,
			// engineers, others and anti-air, with commanders and supply depots last. Each bucket
			// is sorted on its own before it is joined.
			Turns.currPlayer.ListOfUnits =	SortUnitsForBestStrategicPlayOrder(_reconUnits).
			Concat(SortUnitsForBestStrategicPlayOrder(_stratBombersCanAttack)).
			Concat(SortUnitsForBestStrategicPlayOrder(_stratBombers)).
				Concat(SortUnitsForBestStrategicPlayOrder(_tacticalBombersCanAttack)).
				Concat(SortUnitsForBestStrategicPlayOrder(_tacticalBombers)).
				Concat(SortUnitsForBestStrategicPlayOrder(_airTransports)).
				Concat(SortUnitsForBestStrategicPlayOrder(_fightersCanAttack)).
				Concat(SortUnitsForBestStrategicPlayOrder(_fighters)).
					Concat(SortUnitsForBestStrategicPlayOrder(_carriers)).
						Concat(SortUnitsForBestStrategicPlayOrder(_ships)).
						Concat (SortUnitsForBestStrategicPlayOrder(_artillery)).
							Concat(SortUnitsForBestStrategicPlayOrder(_navalTransports)).
							Concat(SortUnitsForBestStrategicPlayOrder(_engineers)).
								Concat(SortUnitsForBestStrategicPlayOrder(_others)).
								Concat(SortUnitsForBestStrategicPlayOrder(_antiAir)).
								Concat(SortUnitsForBestStrategicPlayOrder(_generalsList)).
								ToList();
			
			#endregion

	 
			// Two passes over the same list. Pass 1 holds artillery in place and sets pontoon
			// bridge flags. Pass 2 lets artillery move and skips units that have already attacked
			// and have no MP left.
			for (byte runTime = 1; runTime <= 2; runTime++) {
			// The count and the progress counter are reset at the start of each pass, so the
			// loading bar fills again on the second pass.
			float unitCount = Turns.currPlayer.ListOfUnits.Count;
			float loadingbarcount = 0f;
			for (int i = 0; i < Turns.currPlayer.ListOfUnits.Count; i++) {
	 
				if (MapGO.isOver) {
					break;
				}
				_attacking = false;
				 _ignoreOrder = false;
				 needsToWaitExtraTime = false;
				 _cameraNeedFocusOnUnit = false;
 
				bool moved = false;
				bool attacked = false;
				// Dead units, and units now owned by someone else, are removed from the player's
				// list here instead of being played.
				if (Turns.currPlayer.ListOfUnits[i].CurrHP == 0 || Turns.currPlayer.ListOfUnits[i].IsDead || Turns.currPlayer.ListOfUnits[i].OwnerName != Turns.currPlayer.Name) {
					Turns.currPlayer.RemoveUnit (Turns.currPlayer.ListOfUnits [i]);
				} else {
					if (Turns.currPlayer.ListOfUnits [i].IsReserve) {
						continue;
					}

					// Units that can neither move (MaxMP 0) nor fire (Range 0 or MaxAmmo 0) have
					// nothing to do and are skipped.
					if (Turns.currPlayer.ListOfUnits [i].MaxMP == 0 && (Turns.currPlayer.ListOfUnits [i].Range == 0 ||  Turns.currPlayer.ListOfUnits [i].MaxAmmo == 0))
						continue;

                    if (runTime == 2) { if (Turns.currPlayer.ListOfUnits[i].HasAttacked && Turns.currPlayer.ListOfUnits[i].CurrMP == 0) { continue; } }


					// A unit without a game object is turned into a reserve, so the reserve check
					// above skips it on the second pass.
					if (Turns.currPlayer.ListOfUnits [i].unitGO == null) {
						Turns.currPlayer.ListOfUnits [i].IsReserve = true;
						continue;
					}
                    
					// Holds the coroutine while the game is paused (timeScale 0) and resumes on
					// the first frame after it is unpaused.
					if (Time.timeScale == 0f) {
						while (Time.timeScale == 0f) {
							yield return new WaitForEndOfFrame ();
						}
					}
  
					MapGO.clickedTile = null;
					MapGO.selectedUnitGO = Turns.currPlayer.ListOfUnits [i].unitGO;

					if (i != 0)
						loadingBar.value = (++loadingbarcount) / unitCount;

					if (! MapGO.selectedUnitGO.unit.IsDefensive) {
						// && binds tighter than ||, so the unit turns defensive either on a
						// capturable victory point that is not a harbour, or on any WW1 trench
						// tile. Planes, tanks and artillery are excluded.
						if(MapGO.selectedUnitGO.tileGO.tile.IsVictoryPoint  && MapGO.selectedUnitGO.tileGO.tile.Capturable  && MapGO.selectedUnitGO.tileGO.tile.enumType != TileTypes.HARBOUR ||  MapGO.selectedUnitGO.tileGO.tile.IsWW1TrenchTile()){
							if ( MapGO.selectedUnitGO.unit.Type != "Plane"  && MapGO.selectedUnitGO.unit.Type != "Tank" && MapGO.selectedUnitGO.unit.FilterType !=  "FilterArtillery" ) {
								MapGO.selectedUnitGO.unit.IsDefensive = true;
							}
						}

					}

					MapGO.selectedUnitGO.gameObject.SetActive (true);

					// Only the layer of the acting unit stays visible: a plane hides the ground
					// unit on its tile, and a ground or sea unit hides the air unit.
					if (MapGO.selectedUnitGO.unit.Type == "Plane") {
						UIManager. showAirUnit = true;
						if (MapGO.selectedUnitGO.tileGO.groundUnitGO != null)
							MapGO.selectedUnitGO.tileGO.groundUnitGO.gameObject.SetActive (false);

						// The bonus applies only while autonomy is at most MaxMP. For example,
						// autonomy 4 with MaxMP 5 becomes 5, and the same plane at 6 gets nothing.
						if(MapGO.selectedUnitGO.unit.CurrAutonomy <= MapGO.selectedUnitGO.unit.MaxMP && MapGO.selectedUnitGO.unit.Type == "Plane") {
							MapGO.selectedUnitGO.unit.CurrAutonomy +=1; // One bonus for AI existence.
						}
					} else {
						UIManager. showAirUnit = false;
						if (MapGO.selectedUnitGO.tileGO.airUnitGO != null){
							MapGO.selectedUnitGO.tileGO.airUnitGO.gameObject.SetActive (false);
						}

 
						// On the first pass a submerged submarine goes through
						// DiveUndiveSubmarine(true) before it acts. The same call at the end of
						// the unit's turn handles surfaced submarines.
						if(runTime == 1 && MapGO.selectedUnitGO.unit.IsSubmarine && MapGO.selectedUnitGO.unit.IsSubmerged) {
							MapGO.selectedUnitGO.DiveUndiveSubmarine(true);
						}

						if(MapGO.selectedUnitGO.unit.CurrAutonomy <= MapGO.selectedUnitGO.unit.MaxMP  &&  MapGO.selectedUnitGO.unit.FilterType == "FilterBoat") {
							MapGO.selectedUnitGO.unit.CurrAutonomy +=1; // One bonus for AI existence.
						}

						RepairOrBlowupBridge();
 
					}

					// The move-out decision is always computed with RunTimes.SECOND, whatever the
					// pass. It feeds both the resupply call and the choice to attack before
					// moving.
					MapGO.selectedUnitGO.unit.shouldMoveOutNow = ShouldLeaveTileForSomeoneElse(MapGO.selectedUnitGO, MapGO.selectedUnitGO.tileGO, RunTimes.SECOND);
					DoResupply(MapGO.selectedUnitGO.unit.shouldMoveOutNow);

                    // Quick fix. Merely no Enemy VPs sometime when doing reserves like MRU or something and mostly in MP.
                    if (needToRefreshEnemyVPs) {
						GetListOfEnemyVPs();
					}

					
					// On pass 1, a pontoon bridge unit standing on an unfrozen river marks itself
					// as needed by others. On pass 2 that flag is cleared unless
					// OthersNeedUsAsBridgeNotArtificially is also set.
					if(runTime == 1 && MapGO.selectedUnitGO.unit.IsPontoonBridge &&(MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.RIVER && !MapGO.selectedUnitGO.tileGO.tile.isFrozen) )  {
						MapGO.selectedUnitGO.unit.OthersNeedUsAsBridge = true;
					}

					if(runTime == 2 && MapGO.selectedUnitGO.unit.OthersNeedUsAsBridge && ! MapGO.selectedUnitGO.unit.OthersNeedUsAsBridgeNotArtificially)
						MapGO.selectedUnitGO.unit.OthersNeedUsAsBridge = false;

					// CAREFUL: Do not put anything bewteen "if (MapGO.selectedUnitGO.unit.ActionPoints  >= 2)" and "MapGO.selectedUnitGO.AttackUnit()" ";
					// It could cause scripted time between attack time. For example for the minefield the anim start then minefield running in the coroutine, and then attack not visible. Saw with AA but not to the prediction calculations depends of what is in between.
						if (MapGO.selectedUnitGO.unit.ActionPoints  >= 2) {
							// Here ignore the INDIRECT fire.
							if( MapGO.selectedUnitGO.unit.shouldMoveOutNow || MapGO.selectedUnitGO.unit.FilterType == "FilterArtillery" || MapGO.selectedUnitGO.unit.FilterType == "FilterAA"  || MapGO.selectedUnitGO.unit.Type == "Plane"  || MapGO.selectedUnitGO.unit.FilterType == "FilterBoat"  ) {
								CheckForAttack();
								_cameraNeedFocusOnUnit = false;
								// The attack goes ahead only when CheckForAttack has left both a
								// clicked tile and a targeted unit.
								if (MapGO.clickedTile && MapGO.selectedUnitGO.targetedUnitGO) {
									if(_canCameraFollowAI) {
										_cameraNeedFocusOnUnit = true;
										_distanceCamToUnit = float.MaxValue;
										// _distanceCamToUnit is reset to float.MaxValue, then the
										// coroutine polls every 0.1 s until
										// ShouldAIWaitForFocusOnUnit returns false.
										while (ShouldAIWaitForFocusOnUnit ()) {
											yield return new WaitForSeconds(0.1f);
										}
									}
									// The unit may be gone after the wait or after the attack;
									// continue drops the rest of this unit's turn and goes to the
									// next index.
									if (! ValidSelectedUnitGO())
										continue;

									MapGO.selectedUnitGO.AttackUnit();
									attacked = true;
										
									if (! ValidSelectedUnitGO())
										continue;

									// Pause length depends on visibility and speed settings. In
									// fog or fast mode each flag adds 0.05 s; at normal speed each
									// adds 1 s, so an attack that also needs extra time waits 2 s.
									if( MapGO.selectedUnitGO.tileGO.isInFogOfWar) {
										if(_attacking) {
											yield return new WaitForSeconds(0.05f);
										}

										if(needsToWaitExtraTime) {
											yield return new WaitForSeconds(0.05f);
										}
									} else  if(_fastAI || (_fastAI_AlliesOnly && _isAllyPlaying)) {
										if(_attacking) {
											yield return new WaitForSeconds(0.05f);
										}
										if(needsToWaitExtraTime) {
											yield return new WaitForSeconds(0.05f);
										}

									} else {
										if(_attacking) {
											yield return new WaitForSeconds(1f);
										}
										if(needsToWaitExtraTime) {
											yield return new WaitForSeconds(1f);
										}
									}
								}
							}
						}

					if(ValidSelectedUnitGO()) {
							// Artillery moves only on the second pass; every other unit may move
							// on both passes.
							if(MapGO.selectedUnitGO.unit.FilterType != "FilterArtillery" || (MapGO.selectedUnitGO.unit.FilterType == "FilterArtillery" && runTime == 2)) {
								// The pathing counter and the neighbour goal are reset before each
								// Move call.
								_pathingCount = 0;
								_VPGOfromNeighbourGoal = null;
								
								Move();

								if(MapGO.clickedTile != null) {
									if(_canCameraFollowAI) {
										_cameraNeedFocusOnUnit = true;
										_distanceCamToUnit = float.MaxValue;
										while (ShouldAIWaitForFocusOnUnit ()) {
											yield return new WaitForSeconds(0.1f);
										}
									}

									if (ValidSelectedUnitGO()) {
										MapGO.selectedUnitGO.MoveUnitToTile();
										// Waits one frame at a time until the move animation ends
										// or the unit stops being valid.
										while (ValidSelectedUnitGO() && MapGO.selectedUnitGO.isMoving) {
											yield return new WaitForEndOfFrame ();
										}
										moved = true;
									}
									if(needsToWaitExtraTime && ValidSelectedUnitGO() && ! MapGO.selectedUnitGO.tileGO.isInFogOfWar) {
										yield return new WaitForSeconds(0.5f);
									}
								}
							}
						if (ValidSelectedUnitGO()) {
							RepairOrBlowupBridge();
							// Dropping paratroopers after move.
							if (MapGO.selectedUnitGO.unit.IsDropable && ! Turns.isRaining && MapGO.selectedUnitGO.tileGO.groundUnitGO == null  && MapGO.selectedUnitGO.goal != null && MapGO.selectedUnitGO.goal == MapGO.selectedUnitGO.tileGO && MapGO.selectedUnitGO.tileGO.tile.enumType != TileTypes.SEA && MapGO.selectedUnitGO.tileGO.tile.enumType != TileTypes.RIVER) {
									if(MapGO.selectedUnitGO.unit.IsMountaineer || MapGO.selectedUnitGO.tileGO.tile.enumType != TileTypes.MOUNTAIN) { // Not Dropable on mountain
										MapGO.clickedTile = MapGO.selectedUnitGO.tileGO;
										MapGO.selectedUnitGO.DropParachutist();
									}
								}

								// 2 type of AI: Offensive would attack but stay close, Agressive go hard as foret. Between the 2 they attack Agressive then when they go back in their offensive mood (AP > 0) they can continue attack until they have not anymore passive behavior.
								CheckForAttack();
								// CheckForAttack runs again after the move, so a unit can attack
								// from its new position.
								if (MapGO.clickedTile) {
									// Bombers works perfectly. I can follow his precious moves over enemies.
									if(MapGO.selectedUnitGO.targetedUnitGO || MapGO.selectedUnitGO.unit.FilterType == "FilterBomber") {
										if(_canCameraFollowAI) {
											_cameraNeedFocusOnUnit = true;
											_distanceCamToUnit = float.MaxValue;
											while (ShouldAIWaitForFocusOnUnit ()) {
												yield return new WaitForSeconds(0.1f);
											}
										}
										if (! ValidSelectedUnitGO())
											continue;

										if(MapGO.selectedUnitGO.targetedUnitGO) {
											MapGO.selectedUnitGO.AttackUnit();
											attacked = true;
										}  else if(MapGO.selectedUnitGO.unit.FilterType == "FilterBomber" && ! MapGO.selectedUnitGO.targetedUnitGO && MapGO.clickedTile.tile.MoneyProductionPerTurn > 0 && MapGO.clickedTile.groundUnitGO == null) {
											if(MapGO.selectedUnitGO.unit.IsMissile ||(!MapGO.selectedUnitGO.unit.IsRecon && MapGO.selectedUnitGO.unit.FilterType == "FilterBomber" )) {
												MapGO.selectedUnitGO.AttackTile();
												attacked = true;
											}
										}
									}
								}


								// Same pacing rules as after the first attack.
								if (ValidSelectedUnitGO()) {
									if( MapGO.selectedUnitGO.tileGO.isInFogOfWar) {
										if(_attacking) {
											yield return new WaitForSeconds(0.05f);
										}

										if(needsToWaitExtraTime) {
											yield return new WaitForSeconds(0.05f);
										}
									} else if(_fastAI || (_fastAI_AlliesOnly && _isAllyPlaying)) {
										if(_attacking) {
											yield return new WaitForSeconds(0.05f);
										}

										if(needsToWaitExtraTime) {
											yield return new WaitForSeconds(0.05f);
										}

									} else {
										if(_attacking) {
											yield return new WaitForSeconds(1f);
										}
										if(needsToWaitExtraTime) {
											yield return new WaitForSeconds(1f);
										}
									}
								}


							if (ValidSelectedUnitGO()) {
									// What attacked must move to give space always before leaving allowing us to destroy the allocator, ASAP also to avoid tile with low prio blocking the alloc tile. Now can move even if the unit is out, just to make space for other unit.
									if (MapGO.selectedUnitGO.unit.shouldMoveOutNow ||  MapGO.selectedUnitGO.unit.GetHPPercent() <= 0.5f || (PlayerSettings.GetInstance().OneMoreTilePlanes && MapGO.selectedUnitGO.unit.Type == "Plane")) {
										_pathingCount = 0;
										_VPGOfromNeighbourGoal = null;

										Move();
										if(MapGO.clickedTile != null) {
											if(_canCameraFollowAI) {
												_cameraNeedFocusOnUnit = true;
												_distanceCamToUnit = float.MaxValue;
												while (ShouldAIWaitForFocusOnUnit ()) {
													yield return new WaitForSeconds(0.1f);
												}
											}

											if (ValidSelectedUnitGO()) {
												MapGO.selectedUnitGO.MoveUnitToTile();
												while (ValidSelectedUnitGO() && MapGO.selectedUnitGO.isMoving) {
													yield return new WaitForEndOfFrame ();
												}
												moved = true;
											}
										}
									}

									if (ValidSelectedUnitGO()) {
											// Pass 1 always calls DoResupply(false). Pass 2
											// resupplies only with at least 2 action points and
											// when ammo or autonomy is below its maximum.
											if (runTime == 1)
												DoResupply(false);
											else if (MapGO.selectedUnitGO.unit.ActionPoints  >= 2) {
												// Costly operations... run only if needed (not on first run if not a rest).
												if(MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo || MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy) {
													MapGO.selectedUnitGO.CalculateSupplyRoute(false);
													MapGO.selectedUnitGO.unit.ResupplyAmmoAndFuel();
												}
										}

											if(MapGO.selectedUnitGO.unit.IsSubmarine && ! MapGO.selectedUnitGO.unit.IsSubmerged)	 {
												MapGO.selectedUnitGO.DiveUndiveSubmarine(true);
											}

										// Only non-defensive units get the pacing delay after
										// acting: 1 s in slow mode, 0.5 s at normal speed, none in
										// fast mode.
										if(! MapGO.selectedUnitGO.unit.IsDefensive) {
											if( ( attacked || moved ) && ! MapGO.selectedUnitGO.tileGO.isInFogOfWar) {
												if(PlayerSettings.GetInstance().IsAISlowMode) {
													yield return new WaitForSeconds(1f);
												} else if(! (_fastAI || (_fastAI_AlliesOnly && _isAllyPlaying))) {
													yield return new WaitForSeconds(0.5f);
												}
											}

											yield return new WaitForEndOfFrame();
										}


										// The selection is cleared so the next unit, and code
										// after the loop, start with no selected unit.
										MapGO.selectedUnitGO = null;
									}

								}
							}
						}
					}
				}

			}
		}

			#region purchase of new units

			// After the unit passes, either wait out a pause or yield a single frame before
			// purchasing.
			if (Time.timeScale == 0f) {
				while (Time.timeScale == 0f) {
					yield return new WaitForEndOfFrame ();
				}
			} else
				yield return new WaitForEndOfFrame ();

			// Bridge flags last only for this turn's unit passes, so they are reset on every unit.
			foreach (Unit unitToReset in  Turns.currPlayer.ListOfUnits) {
				unitToReset.OthersNeedUsAsBridge = false;
				unitToReset.OthersNeedUsAsBridgeNotArtificially = false;
			}
			// Purchasing, diplomacy and money transfers need a positive treasury. The income is
			// recalculated first.
			if (Turns.currPlayer.MoneyAmount > 0) {
				Turns.currPlayer.CalculateTurnIncome ();
				_purchaseUnitsLoopCounter = 0;
				_boughtCommanderThisTurn = false;
				_boughtSupplyDepotThisTurn = false;
				_boughtArmouredTrainThisTurn = false;

				bool canPurchase = true;
				// Nothing is bought when the player is at war with no one, when
				// _enemies_production is 0, or when the player holds no victory points.
				if(Turns.currPlayer.PlayersAtWar.Count == 0 || _enemies_production == 0) {
					canPurchase = false;
				} else if(MapGO.listOfCurrentPlayerVPs.Count == 0) {
					canPurchase = false;
				}

				if(canPurchase) {
					CountOurUnits();
					CountEnemyUnits();

					if(_upkeepSettingON)
						_currentUpkeepCost = Turns.currPlayer.CalculateTotalUnitsUpkeep(false);

					if(_manpowerSettingON)
						_currentAvailableManpower = Turns.currPlayer.GetAvailableManpower();

					// PurchaseUnits runs _maxUnitPurchaseAmount times, and only the first call
					// gets true; DeployUnits then places what was bought.
					for (int j = 0; j < _maxUnitPurchaseAmount; j++) {
						PurchaseUnits(j == 0, null);
					}

					DeployUnits();

				}


				TryToInviteANeutralToJoinFaction();
				SendMoneyToAllies();

			}
			#endregion
			#region purchase of new technologies
			PickPolicies();
			ResearchTechnologies();
			#endregion
        
        // Prevent automatic usage quickmove settings from player in the IA turn.
        PlayerSettings.GetInstance().IsQuickMovement = _backupQuickmovementRule;
		// Clears the selection and fills the loading bar before ending the turn.
		MapGO.selectedUnitGO = null;
		loadingBar.value = 1f;

		if (Time.timeScale == 0f) {
			while (Time.timeScale == 0f) {
				yield return new WaitForEndOfFrame ();
			}
		}
		yield return new WaitForEndOfFrame ();
        
		isPlaying = false;
        
		// The object casts force a plain reference comparison, so any overloaded == on the player
		// type is bypassed.
		if((object)playerNeedsToRedeployItsUnitsNow == (object)Turns.currPlayer)
			playerNeedsToRedeployItsUnitsNow = null;
        
		// The code below reads Turns.currPlayer again after NextTurn, so it tests whichever player
		// Turns holds at that point.
		Turns.instance.NextTurn();
        
		if (! Turns.currPlayer.IsComputer) {
			AIplayingPanel.SetActive (false);
			UIManager.isUIOpen = false;
		}
        
		Turns.currPlayer.IsEndTurnPanel = false;
        
		// In real-time multiplayer the right and left panels are hidden unless the current
		// player's nickname matches the local username. On tablets the iPad panel is used when it
		// exists.
		if (_isRealTimeMultiplayer) {
			if (Turns.currPlayer.Nickname != PlayerSettings.GetInstance ().Username) {
				rightUI_Panel.SetActive (false);
				if(rightUI_PaneliPad)
					rightUI_PaneliPad.SetActive(false);
                
                
				if(leftUI_Panel)
					leftUI_Panel.SetActive(false);
			} else if (Turns.currPlayer.Nickname == PlayerSettings.GetInstance ().Username) {
				if(MainMenu.isTablet && rightUI_PaneliPad)
					rightUI_PaneliPad.SetActive(true);
				else
					rightUI_Panel.SetActive (true);
			}
		} else {
			if(leftUI_Panel)
				leftUI_Panel.SetActive(true);
            
			if(MainMenu.isTablet && rightUI_PaneliPad)
				rightUI_PaneliPad.SetActive(true);
			else
				rightUI_Panel.SetActive(true);
		}
	}

	/// <summary>
	/// Pays at most one neutral, unaligned computer player per call to join the current faction.
	/// The first affordable candidate ends the search, and candidates the player cannot afford are
	/// passed over. It does nothing in historical focus mode, in campaigns, or for a neutral
	/// current player.
	/// </summary>
	void TryToInviteANeutralToJoinFaction() {
		if(_isHistoricalFocusON || _isCampaign || Turns.currPlayer.Faction == "Neutral") {
			return;
		}

		foreach (Player player in GameData.GetInstance().listOfPlayers) {
			if (player.Name != Turns.currPlayer.Name && player.IsComputer && player.noRelationWithCurrentPlayer == true && player.Faction == "Neutral") {
				int currIncome = 0;
				int enemyIncome = 0;
				// Income counts only money-producing victory points owned by either of the two
				// players.
				foreach (TileGO tileGO in MapGO.listOfAllVps) {
					if (tileGO.tile.IsVictoryPoint && tileGO.tile.MoneyProductionPerTurn > 0) {
						if (tileGO.tile.OwnerName == Turns.currPlayer.Name) {
							currIncome += tileGO.tile.MoneyProductionPerTurn;
						} else if (tileGO.tile.OwnerName == player.Name) {
							enemyIncome += tileGO.tile.MoneyProductionPerTurn;
						}
					}
				}

				// Base price is three times both incomes. For example, own income 10 and theirs 5
				// give 45, which becomes 9 for a natural ally (integer division), 225 for a
				// "Neutral" ideology and 450 otherwise. Good_diplomats then cuts 450 to 315.
				int amount = (enemyIncome * 3) + (currIncome * 3);

				if (Turns.currPlayer.IsNaturalAllyOf(player)) {
					amount /= 5;
				}
				else if (player.Ideology == "Neutral") {
					amount *= 5;
				} else {
					amount *= 10;
				}

				if (Turns.currPlayer.HasActivePolicy(Policies.Type.Good_diplomats))
					amount -= (int)(amount * 0.3f);

				if (Turns.currPlayer.MoneyAmount >= amount) {
					SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Sign peace"));
					Turns.currPlayer.RemoveMoney(amount);
					player.AddMoney(amount);
					// The money moves before the faction change. The message and sound are then
					// repeated to the other clients through RPC.
					player.ChangeFaction(Turns.currPlayer.Faction);
					UIManager.ShowRelationshipChangeMessage(player.Country, _currPlayerCountry, LocalizationManager.Translate("relationship-new alliance"));
					Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", player.Country, _currPlayerCountry, LocalizationManager.Translate("relationship-new alliance"));
					Turns.instance.Execute_RPC("RPC_PlaySound", "O", 0, 0, "Sign peace", "UI");

					// Detection sets are replaced and fog of war is rebuilt from scratch, because
					// the alliance changes what the player can see.
					MapGO.radarDetections = new HashSet<TileGO>();
					MapGO.sonarDetections = new HashSet<TileGO>();

					MapGO.PlaceFogOfWarEverywhere();
					MapGO.RemoveFogOfWarAroundVictoryPoint();
					MapGO.RemoveFogOfWarAroundUnits();
					MapGO.RemoveBordersFOW();

					break;
				}
			}
		}
	}

	/// <summary>
	/// Lets partisans destroy a bridge and engineers rebuild a destroyed one. Each spends one
	/// action point and marks the unit as having attacked. It works on MapGO.selectedUnitGO and
	/// needs a unit that has not attacked yet and still has action points.
	/// </summary>
	void RepairOrBlowupBridge() {
		if (MapGO.selectedUnitGO == null || MapGO.selectedUnitGO.unit == null || MapGO.selectedUnitGO.unit.IsDead) {
			return;
		}

		if (! MapGO.selectedUnitGO.tileGO.tile.Bridge) {
			return;
		}
			
		if (MapGO.selectedUnitGO.unit.HasAttacked || MapGO.selectedUnitGO.unit.ActionPoints <= 0) {
			return;
		}

		// Paratroopers pass this guard, but only the partisan and engineer branches below change
		// the tile.
		if (! MapGO.selectedUnitGO.unit.IsEngineers && ! MapGO.selectedUnitGO.unit.IsParatrooper && ! MapGO.selectedUnitGO.unit.IsPartisans) {
			return;
		}


		// Parisans destroy bridge bridge Space only do not create a permanent unfixable change.
		if (MapGO.selectedUnitGO.unit.IsPartisans && ! MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed) {
			// Partisans leave the bridge alone when the tile has an owner who is not at war with
			// the current player. A tile with no owner can be destroyed.
			if (MapGO.selectedUnitGO.tileGO.tile.terrainOwner != null && ! MapGO.selectedUnitGO.tileGO.tile.terrainOwner.isAtWarWithCurrentPlayer) {
				return;
			}

			MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed = true;
			// The " destroyed" suffix appended here is what the engineer branch strips off again.
			MapGO.selectedUnitGO.tileGO.tile.Name = MapGO.selectedUnitGO.tileGO.tile.Name + " destroyed";
			MapGO.selectedUnitGO.tileGO.SetSprite();

			MapGO.selectedUnitGO.unit.HasAttacked = true;
			MapGO.selectedUnitGO.unit.AddRemoveActionPoints(-1);
			MapGO.selectedUnitGO.ManageUnitInfoContainer();

			if(! MapGO.selectedUnitGO.tileGO.isInFogOfWar)
				SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetAttackSound("Explosion1"));

			// The changed tile is sent to the other clients so their maps match.
			Turns.instance.Execute_RPC("RPC_SyncTile", "O", MapGO.selectedUnitGO.tileGO.tile, MapGO.selectedUnitGO.tileGO.tile.PosX, MapGO.selectedUnitGO.tileGO.tile.PosY);

		}

		if (! MapGO.selectedUnitGO.unit.IsEngineers) {
			return;
		}

		if (MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed) {
			MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed = false;
			// Removes the 10-character " destroyed" suffix. For example, "Old Bridge destroyed"
			// (20 characters) becomes its first 10 characters, "Old Bridge".
			MapGO.selectedUnitGO.tileGO.tile.Name = MapGO.selectedUnitGO.tileGO.tile.Name.Substring(0, MapGO.selectedUnitGO.tileGO.tile.Name.Length - 10);
			MapGO.selectedUnitGO.tileGO.SetSprite();

			MapGO.selectedUnitGO.unit.HasAttacked = true;
			MapGO.selectedUnitGO.unit.AddRemoveActionPoints(-1);
			MapGO.selectedUnitGO.ManageUnitInfoContainer();

			if(! MapGO.selectedUnitGO.tileGO.isInFogOfWar)
				SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Deploy building"));

			Turns.instance.Execute_RPC("RPC_SyncTile", "O", MapGO.selectedUnitGO.tileGO.tile, MapGO.selectedUnitGO.tileGO.tile.PosX, MapGO.selectedUnitGO.tileGO.tile.PosY);

		} 
	}

}
