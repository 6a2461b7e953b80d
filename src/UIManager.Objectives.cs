/*
 * Builds the objectives view and handles a few other panel buttons for the UI manager.
 * ManageObjectivesPanel toggles the objectives panel and clears old map markers and text. When the
 * panel opens, it spawns new VP markers through SpawnVPindicator and writes the win conditions,
 * target units and capitulation warnings read from the map data. The VPindicators list holds the
 * markers from one opening until the next toggle destroys them. The more-stats and sound panels
 * open and close by Animator state names, and UpdateVPtext writes the captured major VP count.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;

public partial class UIManager : MonoBehaviour {

	/// <summary>
	/// The teardown of text and markers runs on every toggle, so closing the panel also removes the
	/// map markers. Rebuilding happens only when the toggle leaves the panel active.
	/// </summary>
	public void ManageObjectivesPanel () {
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound ("Click"));

		objectives_Panel.SetActive (!objectives_Panel.activeSelf);

		// Every later section appends with +=, so the text has to start empty or the old
		// conditions would pile up.
		objectiveScenarioDescription_Text.text = "";

		foreach (GameObject go in VPindicators) {
			Destroy (go);
		}

		// The destroyed markers are dropped by giving the field a new list, so SpawnVPindicator
		// starts from an empty list.
		VPindicators = new List<GameObject> ();

		// This is the viewpoint for markers and capitulation warnings. When there is no human
		// player, the current turn's player is used.
		Player player = Turns.humanPlayer != null ? Turns.humanPlayer : Turns.currPlayer;

		if (objectives_Panel.activeSelf) {
			
			bool b = false;
			if (GameData.GetInstance ().map.listOfVPThatNeedsToBeHeld.Count > 0) {
				// Only the first entry's faction is checked. b is true when that entry names a
				// faction other than the viewer's, meaning the viewer must capture rather than
				// hold.
				b = player.Faction != GameData.GetInstance ().map.listOfVPThatNeedsToBeHeld.ElementAt (0).Value;

				foreach (TileGO go in MapGO.listOfAllVps) {
					bool find = false;
					foreach (KeyValuePair<Tile, string> kvp in GameData.GetInstance ().map.listOfVPThatNeedsToBeHeld) {
						if (kvp.Key.PosX == go.tile.PosX && kvp.Key.PosY == go.tile.PosY) {
							// When b is false, every listed tile gets a major marker. When b is
							// true, only entries assigned to a faction other than the viewer's get
							// one.
							if (!b || (b && kvp.Value != player.Faction)) {
								SpawnVPindicator (go.transform.position, true);
								find = true;
							}
						}
					}

					// A tile not in the held list gets a marker only if it is a primary objective
					// owned by another faction. PrimaryObjective is true here, so the marker is
					// always major.
					if (!find && go.tile.PrimaryObjective && go.tile.ownerPlayer != null && go.tile.ownerPlayer.Faction != player.Faction) {
						SpawnVPindicator (go.transform.position, go.tile.PrimaryObjective);
					}
				}
			} else {
				foreach (TileGO go in MapGO.listOfAllVps) {

					// Without a held list, primary and secondary objectives owned by another
					// faction are marked, and PrimaryObjective picks the major or secondary
					// prefab.
					if (go.tile.PrimaryObjective || go.tile.SecondaryObjective) {
						if (go.tile.ownerPlayer != null && go.tile.ownerPlayer.Faction != player.Faction) {
							SpawnVPindicator (go.transform.position, go.tile.PrimaryObjective);
						}
					}
				}
			}

			if (MapGO.HasReachedTurnLimit () != GameStates.NOT_SETUP) {
				// The limit is shown plus one, so NumberOfTurnsToWin = 20 reads as turn 21.
				objectiveScenarioDescription_Text.text += LocalizationManager.Translate ("txt-do either before turn") + (GameData.GetInstance ().map.NumberOfTurnsToWin + 1) + "\n";
			}

			if (GameData.GetInstance ().map.NumberOfDamageToWin != 0) {
				// This test compares against Turns.currPlayer, not the viewer chosen above. "Both"
				// makes every side see its damage progress.
				if (GameData.GetInstance ().map.DamageToWinFaction == Turns.currPlayer.Faction || GameData.GetInstance ().map.DamageToWinFaction == "Both") {
					// The progress source depends on the mode: the local user's Player found by
					// nickname in realtime multiplayer, the current player in AI-only games,
					// otherwise the human player. In multiplayer, a failed lookup adds no line.
					if (StaticClass.IsRealtimeMultiplayer ()) {
						Player p;
						if (GameData.GetInstance ().FindPlayerByNickname (PlayerSettings.GetInstance ().Username, out p)) {
							objectiveScenarioDescription_Text.text += "\n" + LocalizationManager.Translate ("txt-deal damage") + p.TotalDamageDealt + " / " + GameData.GetInstance ().map.NumberOfDamageToWin;
						}
					} else if (MapGO.IsAIOnly) {
						objectiveScenarioDescription_Text.text += "\n" + LocalizationManager.Translate ("txt-deal damage") + Turns.currPlayer.TotalDamageDealt + " / " + GameData.GetInstance ().map.NumberOfDamageToWin;
					} else if (Turns.humanPlayer != null) {
						objectiveScenarioDescription_Text.text += "\n" + LocalizationManager.Translate ("txt-deal damage") + Turns.humanPlayer.TotalDamageDealt + " / " + GameData.GetInstance ().map.NumberOfDamageToWin;
					}
				} else {
					// The other side sees the cap to stay under, for example NumberOfDamageToWin =
					// 50 reads "(<50)".
					objectiveScenarioDescription_Text.text += "\n" + LocalizationManager.Translate ("txt-recieve little damage") + " (<" + GameData.GetInstance ().map.NumberOfDamageToWin + ")";
				}
			}

			// Same structure as the damage block, with bombed tiles as the counter and protecting
			// tiles as the other side's text.
			if (GameData.GetInstance ().map.NumberOfTilesToBombToWin != 0) {
				if (GameData.GetInstance ().map.TilesToBombFaction == Turns.currPlayer.Faction || GameData.GetInstance ().map.TilesToBombFaction == "Both") {
					if (StaticClass.IsRealtimeMultiplayer ()) {
						Player p;
						if (GameData.GetInstance ().FindPlayerByNickname (PlayerSettings.GetInstance ().Username, out p)) {
							objectiveScenarioDescription_Text.text += "\n" + LocalizationManager.Translate ("txt-bomb tiles") + p.TotalTilesBombed + " / " + GameData.GetInstance ().map.NumberOfTilesToBombToWin;
						}
					} else if (MapGO.IsAIOnly) {
						objectiveScenarioDescription_Text.text += "\n" + LocalizationManager.Translate ("txt-bomb tiles") + Turns.currPlayer.TotalTilesBombed + " / " + GameData.GetInstance ().map.NumberOfTilesToBombToWin;
					} else if (Turns.humanPlayer != null) {
						objectiveScenarioDescription_Text.text += "\n" + LocalizationManager.Translate ("txt-bomb tiles") + Turns.humanPlayer.TotalTilesBombed + " / " + GameData.GetInstance ().map.NumberOfTilesToBombToWin;
					}
				} else {
					objectiveScenarioDescription_Text.text += "\n" + LocalizationManager.Translate ("txt-protect tiles") + " (" + GameData.GetInstance ().map.NumberOfTilesToBombToWin + ")";
				}
			}

			if (MapGO.CheckEndOfScenarioHoldingVPs () != GameStates.NOT_SETUP) {

				// ElementAt(0) throws on an empty collection, so this branch expects held entries
				// whenever the check reports something other than NOT_SETUP.
				KeyValuePair < Tile, string > first = GameData.GetInstance ().map.listOfVPThatNeedsToBeHeld.ElementAt (0);

				if (first.Value == player.Faction) {
					objectiveScenarioDescription_Text.text += "\n" + LocalizationManager.Translate ("txt-defend tiles");
				} else {
					objectiveScenarioDescription_Text.text += "\n" + LocalizationManager.Translate ("txt-capture tiles");
				}
					
				foreach (KeyValuePair < Tile, string > kvp in GameData.GetInstance ().map.listOfVPThatNeedsToBeHeld) {
					// A tile without a city name is listed by its Type and coordinates.
					if (!string.IsNullOrEmpty (kvp.Key.CityName)) {
						objectiveScenarioDescription_Text.text += "\n- " + kvp.Key.CityName + "  (" + kvp.Key.PosX + ", " + kvp.Key.PosY + ")";
					} else {
						objectiveScenarioDescription_Text.text += "\n- " + kvp.Key.Type + "  (" + kvp.Key.PosX + ", " + kvp.Key.PosY + ")";
					}
				}
			}

			// Capture-all-major takes precedence, and capture-all is shown only when the major
			// check is NOT_SETUP. Count() counts characters, so "or" is inserted only when earlier
			// conditions already wrote text.
			if (MapGO.CheckEndOfScenarioHoldingAllMajorVPs () != GameStates.NOT_SETUP) {
				if (objectiveScenarioDescription_Text.text.Count () > 0) {
					objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-or");
					objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-capture all major vps");
				} else {
					objectiveScenarioDescription_Text.text += LocalizationManager.Translate ("txt-capture all major vps");
				}
			} else if (MapGO.CheckEndOfScenarioHoldingAllVPs () != GameStates.NOT_SETUP) {
				if (objectiveScenarioDescription_Text.text.Count () > 0) {
					objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-or");
					objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-capture all vps");
				} else {
					objectiveScenarioDescription_Text.text += LocalizationManager.Translate ("txt-capture all vps");
				}
			}

			if (MapGO.CheckEndOfScenarioTargetsUnits () != GameStates.NOT_SETUP) {


				// fac holds the previous owner's faction. Any change flags a mix, for example
				// owners A, A, B set it on the third unit.
				bool mixedFactions = false;
				string fac = "";
				foreach (KeyValuePair < Unit, bool > kvp in GameData.GetInstance ().map.listOfUnitsThatNeedToBeKilled) {
					if (fac != "" && fac != kvp.Key.OwnerPlayer.Faction) {
						mixedFactions = true;
					}
					fac = kvp.Key.OwnerPlayer.Faction;
				}

				if (objectiveScenarioDescription_Text.text.Count () > 0) {
					objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-or");
				}

				if (!mixedFactions) {
					// With one owning faction, the heading depends on whether it is the current
					// player's faction. ElementAt(0) expects at least one target unit.
					if (GameData.GetInstance ().map.listOfUnitsThatNeedToBeKilled.ElementAt (0).Key.OwnerPlayer.Faction == Turns.currPlayer.Faction) {
						objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-protect units");
					} else {
						objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-destroy units");
					}

					foreach (KeyValuePair < Unit, bool > kvp in GameData.GetInstance ().map.listOfUnitsThatNeedToBeKilled) {
						// Entries whose bool value is true are left out of the listing.
						if (!kvp.Value) {
							objectiveScenarioDescription_Text.text += "\n- " + kvp.Key.Name;
						}
					}

				} else {
					
					// With mixed owners, the list is split into units of the current player's
					// faction to protect and all others to destroy.
					objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-protect units");
					foreach (KeyValuePair < Unit, bool > kvp in GameData.GetInstance ().map.listOfUnitsThatNeedToBeKilled) {
						if (!kvp.Value && kvp.Key.OwnerPlayer.Faction == Turns.currPlayer.Faction) {
							objectiveScenarioDescription_Text.text += "\n- " + kvp.Key.Name;
						}
					}

					objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-destroy units");
					foreach (KeyValuePair < Unit, bool > kvp in GameData.GetInstance ().map.listOfUnitsThatNeedToBeKilled) {
						if (!kvp.Value && kvp.Key.OwnerPlayer.Faction != Turns.currPlayer.Faction) {
							objectiveScenarioDescription_Text.text += "\n- " + kvp.Key.Name;
						}
					}

				}
			}



			// A warning is shown only for events whose Group or MasterPlayer is the viewer's
			// country, whose historical-focus flag matches the setting, and which hold a
			// capitulation action naming the viewer.
			foreach (Event ev in GameData.GetInstance ().map.Events) {

				if (ev.Group != player.Country && ev.MasterPlayer != player.Country) {
					continue;
				}

				if (ev.HistoricalFocusOnly) {
					if (!PlayerSettings.GetInstance ().ISHistoricalFocus) {
						continue;
					}
				}

				bool find = false;
				// Capitulation actions for other players are skipped, and the first one naming the
				// viewer ends the search.
				foreach (EventAction ea in ev.EventActions) {
					if (ea.Type == ActionTypes.CAPITULATION) {
						if (ea.TargetPlayerName1 != player.Name) {
							continue;
						}

						find = true;
						break;
					}
				}

				if (!find) {
					continue;
				}

				// Three check types add text: a single tile, all listed VPs lost, or any one of
				// them. Other check types add nothing.
				if (ev.CheckType == CheckTypes.VP_LOSS) {
					objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-capitulation warning all");

					// TilesTable is indexed [x, y], matching the event's check coordinates.
					Tile tile = GameData.GetInstance ().map.TilesTable [ev.CheckTileCoordinateX, ev.CheckTileCoordinateY];

					if (!string.IsNullOrEmpty (tile.CityName)) {
						objectiveScenarioDescription_Text.text += "\n- " + tile.CityName + "  (" + tile.PosX + ", " + tile.PosY + ")";
					} else {
						objectiveScenarioDescription_Text.text += "\n- " + LocalizationManager.Translate (tile.Type) + "  (" + tile.PosX + ", " + tile.PosY + ")";
					}
				} else if (ev.CheckType == CheckTypes.VPS_LOSSES) {
					objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-capitulation warning all");

					foreach (Coordinates coord in ev.VPsToBeLost) {
						
						Tile tile = GameData.GetInstance ().map.TilesTable [coord.posX, coord.posY];

						if (!string.IsNullOrEmpty (tile.CityName)) {
							objectiveScenarioDescription_Text.text += "\n- " + tile.CityName + "  (" + tile.PosX + ", " + tile.PosY + ")";
						} else {
							objectiveScenarioDescription_Text.text += "\n- " + LocalizationManager.Translate (tile.Type) + "  (" + tile.PosX + ", " + tile.PosY + ")";
						}
					}
				} else if (ev.CheckType == CheckTypes.VPS_LOSSES_ONE_OF) {
					objectiveScenarioDescription_Text.text += "\n\n" + LocalizationManager.Translate ("txt-capitulation warning any");
					foreach (Coordinates coord in ev.VPsToBeLost) {

						Tile tile = GameData.GetInstance ().map.TilesTable [coord.posX, coord.posY];

						if (!string.IsNullOrEmpty (tile.CityName)) {
							objectiveScenarioDescription_Text.text += "\n- " + tile.CityName + "  (" + tile.PosX + ", " + tile.PosY + ")";
						} else {
							objectiveScenarioDescription_Text.text += "\n- " + LocalizationManager.Translate (tile.Type) + "  (" + tile.PosX + ", " + tile.PosY + ")";
						}
					}
				}


			}


		}
	}

	/// <summary>
	/// The prefab is loaded from Resources by name on each call. The marker is recorded in
	/// VPindicators so the next panel toggle can destroy it.
	/// </summary>
	void SpawnVPindicator (Vector3 position, bool majorVP) {
		string type = majorVP ? "Major VP indicator" : "Secondary VP indicator";

		GameObject indicator = Instantiate (Resources.Load<GameObject> ("Prefabs/UI/" + type));
		// Every marker gets the same z of -20, whatever the tile's own depth.
		position.z = -20;
		indicator.transform.position = position;
		VPindicators.Add (indicator);
	}

	public void ManageMoreStatsPanel () {
		SoundManager.instance.UI_Source.PlayOneShot (StaticClass.GetUISound ("Click"));

		// Open or closed state is read from the panel's x position, and a negative x is treated as
		// closed, so OPEN is played.
		if (moreStats_Panel.transform.position.x < 0) {
			moreStats_Panel.GetComponent<Animator>().Play ("OPEN more stats panel");	
		} else {
			moreStats_Panel.GetComponent<Animator>().Play ("CLOSE more stats panel");
		}
	}

	public void UpdateVPtext () {
		// Shows the captured count over the total, for example "3 / 7".
		numberOfVP_Text.text = MapGO.numberOfCapturedMajorVPByFaction.ToString () + " / " + MapGO.numberOfMajorVP.ToString ();
	}

	public void DropParatroopers () {
		SoundManager.instance.UI_Source.PlayOneShot (StaticClass.GetUISound ("Click"));

		// The unit is marked as moved and its undo is disabled before the drop runs.
		MapGO.selectedUnitGO.unit.HasMoved = true;
		MapGO.selectedUnitGO.canUndo = false;

		MapGO.selectedUnitGO.DropParachutist (true);
	}

	public void ManageSoundPanel () {
		SoundManager.instance.UI_Source.PlayOneShot (StaticClass.GetUISound ("Click"));

		// Unlike the more-stats panel, this one tracks its state in isSoundPanelOpen, so the flag
		// must change together with each animation.
		if (!isSoundPanelOpen) {
			sound_Panel.GetComponent<Animator> ().Play ("OPEN sound panel");
			isSoundPanelOpen = true;
		} else {
			sound_Panel.GetComponent<Animator> ().Play ("CLOSE sound panel");
			isSoundPanelOpen = false;
		}
	}
}
