/*
 * Reveals the map around a unit and resolves its attacks. RemoveFogOfWarAroundUnit places radar
 * and sonar markers on fogged tiles, uncovers tiles within a visibility radius, and chooses which
 * unit is drawn on shared tiles. AttackUnit resolves one attack on targetedUnitGO: it plays
 * sounds, applies damage and morale, refreshes the fog and triggers support and retaliation. When
 * the target dies or retreats, it may then lead into Overrun, which moves the attacker onto the
 * freed tile. CR_Ambush drives that same AttackUnit path for a surprise strike. It first sets
 * MapGO.clickedTile and targetedUnitGO, because AttackUnit only acts when the clicked tile matches
 * an entry in MapGO.listOfTargetedUnit. The methods share canUndo, canOverrun, tileToOverrun and
 * the MapGO.radarDetections and MapGO.sonarDetections collections.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public partial class UnitGO : MonoBehaviour
{
    public void RemoveFogOfWarAroundUnit()
    {
        // Potential-tile overlays are cleared only when the unit belongs to the player whose turn
        // it is.
        if (unit.OwnerPlayer == Turns.currPlayer)
        {
            MapGO.instance.DestroyPotentialTilesAboveMap();
        }

        int radius;
        // Markers are instantiated only when a human player exists and is allied with the current
        // player, or when the game is AI-only; detection itself is recorded either way.
        bool isSeeThroughFogOfWar = (Turns.humanPlayer != null && Turns.humanPlayer.IsAlliedWith(Turns.currPlayer));
        if (unit.IsRADAR || unit.IsCarrier)
        {
            // Radar and carrier scanning only runs for units allied with the current player, so an
            // enemy's radar never reveals anything on this turn.
            if (Turns.currPlayer.IsAlliedWith(unit.OwnerPlayer))
            {
                // Carriers ignore Range and always scan 5 tiles; boat radars are raised to at
                // least 3, so a boat with Range 2 scans 3.
                radius = unit.Range;

                if (unit.IsCarrier)
                {
                    radius = 5;
                }
                else if (unit.FilterType == "FilterBoat" && radius < 3)
                {
                    radius = 3;
                }

                // Improved_radars adds half the radius, with halves rounded away from zero: 3
                // becomes 3 + 2 = 5, and 5 becomes 5 + 3 = 8.
                if (unit.OwnerPlayer != null && unit.OwnerPlayer.HasActivePolicy(global::Policies.Type.Improved_radars))
                {
                    radius += (int)Math.Round(radius * 0.5f, MidpointRounding.AwayFromZero);
                }

                foreach (Tile t in StaticClass.GetAllTilesInRadiusAround(tileGO.tile, radius))
                {
                    // radarDetections holds one entry per tile, so a tile already flagged is not
                    // flagged or marked twice; the unit's own tile is skipped.
                    if (MapGO.radarDetections.Contains(t.tileGO) == false && t.tileGO != tileGO)
                    {
                        // Only non-allied air units on the scanned tile are detected.
                        if (t.tileGO.airUnitGO != null && !(unit.OwnerPlayer.IsAlliedWith(t.tileGO.airUnitGO.unit.OwnerPlayer)))
                        {
                            MapGO.radarDetections.Add(t.tileGO);

                            // A marker is only needed where the tile is still fogged. Its name "x
                            // y" is what the cleanup near the end of this method searches for to
                            // destroy it.
                            if (t.tileGO.isInFogOfWar)
                            {
                                if (isSeeThroughFogOfWar || MapGO.IsAIOnly)
                                {
                                    GameObject play = (GameObject)Instantiate(Resources.Load("Prefabs/RADAR spot plane"), MapGO.instance.RADARParent.transform);
                                    play.name = t.PosX.ToString() + " " + t.PosY.ToString();
                                    // Keeps the tile's x and y and sets z to -1, giving the marker
                                    // a fixed depth.
                                    play.transform.position = new Vector3(t.tileGO.transform.position.x, t.tileGO.transform.position.y, -1);
                                }
                            }
                        }
                    }
                }
            }
        }

        if (unit.HasSonar && Turns.currPlayer.IsAlliedWith(unit.OwnerPlayer))
        {
            // Sonar starts at 3 tiles; with Improved_radars it becomes 3 + round(1.5) = 5.
            radius = 3;
            if (unit.OwnerPlayer != null && unit.OwnerPlayer.HasActivePolicy(global::Policies.Type.Improved_radars))
            {
                radius += (int)Math.Round(radius * 0.5f, MidpointRounding.AwayFromZero);
            }

            foreach (Tile t in StaticClass.GetAllTilesInRadiusAround(tileGO.tile, radius))
            {
                // Sonar only inspects sea tiles. The target must be a surfaced, non-allied ground
                // unit that is not a mine.
                if (t.Type == "Sea")
                {
                    if (MapGO.sonarDetections.Contains(t.tileGO) == false && t.tileGO != tileGO)
                    {
                        if (t.tileGO.groundUnitGO != null && t.tileGO.groundUnitGO.unit.IsSubmerged == false && !(unit.OwnerPlayer.IsAlliedWith(t.tileGO.groundUnitGO.unit.OwnerPlayer)) && !(t.tileGO.groundUnitGO.unit.IsMine))
                        {
                            MapGO.sonarDetections.Add(t.tileGO);

                            if (t.tileGO.isInFogOfWar)
                            {
                                if (isSeeThroughFogOfWar || MapGO.IsAIOnly)
                                {
                                    GameObject play = (GameObject)Instantiate(Resources.Load("Prefabs/Sonar spot ship"), MapGO.instance.SONARParent.transform);
                                    play.name = t.PosX.ToString() + " " + t.PosY.ToString();
                                    play.transform.position = new Vector3(t.tileGO.transform.position.x, t.tileGO.transform.position.y, -1);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Fog Of War
        radius = unit.BaseVisibility;
        // The radius starts at BaseVisibility and loses 1 in rain only when Visibility is above 1.
        // For example, base 3 in rain gives 2, and a hero bonus of 1 brings it back to 3.
        if (Turns.isRaining && unit.Visibility > 1)
        {
            radius--;
        }
        if (unit.Hero != null)
        {
            radius += unit.Hero.VisibilityBonus;
        }

        // A hill gives +1 only when it is dry and the unit is not recon, not a plane and not a
        // mine.
        if (!Turns.isRaining && !unit.IsRecon && tileGO.tile.enumType == TileTypes.HILL && unit.Type != "Plane" && !(unit.IsMine))
        {
            radius++;
        }
        // Submerged units and units on a boat are forced to radius 1 after all bonuses, so no
        // bonus can enlarge their view.
        if (unit.IsSubmerged || unit.IsOnBoat)
        {
            radius = 1;
        }

        foreach (Tile t in StaticClass.GetAllTilesInRadiusAround(tileGO.tile, radius))
        {
            // In rain, planes and droppable units only process their own tile; other tiles are
            // skipped by comparing game-object names.
            if (Turns.isRaining && (unit.Type == "Plane" || unit.IsDropable) && t.tileGO.gameObject.name != tileGO.gameObject.name)
            {
                continue;
            }

            // Only the first sighting of a tile by a unit allied with the current player marks it
            // visible and records it in listOfNewlyDiscoveredTiles.
            if (t.isVisible == false)
            {
                // Making sure the player fog of wars "explore" the tiles around the units of the player.
                if (unit.OwnerPlayer.IsAlliedWith(Turns.currPlayer))
                {
                    t.isVisible = true;
                    listOfNewlyDiscoveredTiles.Add(t.tileGO);

                    // When moving, if the player sees an enemy unit, he/she won't be able to cancel a move anymore
                    if (t.tileGO.airUnitGO != null)
                    {
                        // Revealing any non-allied unit, or a victory point owned by a non-allied
                        // player, clears canUndo for the current move.
                        if (unit.OwnerPlayer.IsAlliedWith(t.tileGO.airUnitGO.unit.OwnerPlayer) == false)
                        {
                            canUndo = false;
                        }
                    }
                    if (t.tileGO.groundUnitGO != null)
                    {
                        if (unit.OwnerPlayer.IsAlliedWith(t.tileGO.groundUnitGO.unit.OwnerPlayer) == false)
                        {
                            canUndo = false;
                        }
                    }

                    if (t.IsVictoryPoint && t.ownerPlayer != null)
                    {
                        if (!(unit.OwnerPlayer.IsAlliedWith(t.ownerPlayer)))
                        {
                            canUndo = false;
                        }
                    }
                }
            }

            // In AI-only games the fog follows the current player's alliances, otherwise the human
            // player's (the current player's while no human player is set).
            if (MapGO.IsAIOnly)
            {
                // In AI-only games the fog lifts only for units allied with the current player.
                if (Turns.currPlayer.IsAlliedWith(unit.OwnerPlayer))
                {
                    t.tileGO.RemoveFogOfWar();
                }
            }
            else
            {
                // Making sure the fog of wars is updated.
                if ((Turns.humanPlayer != null ? Turns.humanPlayer : Turns.currPlayer).IsAlliedWith(unit.OwnerPlayer))
                {
                    t.tileGO.RemoveFogOfWar();
                }
            }

            // A sleeping unit is woken only by units whose owner it is at war with; units that are
            // merely non-allied do not wake it.
            if (t.tileGO.groundUnitGO != null || t.tileGO.airUnitGO != null)
            {
                if (t.tileGO.groundUnitGO != null && unit.OwnerPlayer.IsAtWarWith(t.tileGO.groundUnitGO.unit.OwnerPlayer) && unit.AsleepState == AsleepStates.SLEEP)
                {
                    unit.AsleepState = AsleepStates.NONE; // Wake up
                }

                if (t.tileGO.airUnitGO != null && unit.OwnerPlayer.IsAtWarWith(t.tileGO.airUnitGO.unit.OwnerPlayer) && unit.AsleepState == AsleepStates.SLEEP)
                {
                    unit.AsleepState = AsleepStates.NONE; // Wake up
                }
            }

            // Uncover the unit (even if there is fog of wars)
            if (t.tileGO.airUnitGO != null && t.tileGO.groundUnitGO == null)
            {
                t.tileGO.airUnitGO.gameObject.SetActive(true);
            }
            if (t.tileGO.groundUnitGO != null && t.tileGO.airUnitGO == null)
            {
                t.tileGO.groundUnitGO.gameObject.SetActive(true);
            }

            // When a tile holds both an air and a ground unit, only one is shown. The selected
            // unit takes priority, then UIManager.showAirUnit. After that, an air unit is shown
            // over a mine whose owner is not allied with it, and otherwise the ground unit is
            // shown. A unit that is currently moving is never hidden.
            if (t.tileGO.airUnitGO != null && t.tileGO.groundUnitGO != null)
            {
                if (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO == t.tileGO.airUnitGO)
                {
                    t.tileGO.airUnitGO.gameObject.SetActive(true);
                    if (!t.tileGO.groundUnitGO.isMoving)
                    {
                        t.tileGO.groundUnitGO.gameObject.SetActive(false);
                    }
                }
                else if (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO == t.tileGO.groundUnitGO)
                {
                    if (!t.tileGO.airUnitGO.isMoving)
                    {
                        t.tileGO.airUnitGO.gameObject.SetActive(false);
                    }
                    t.tileGO.groundUnitGO.gameObject.SetActive(true);
                }
                else if (UIManager.showAirUnit)
                {
                    t.tileGO.airUnitGO.gameObject.SetActive(true);
                    if (!t.tileGO.groundUnitGO.isMoving)
                    {
                        t.tileGO.groundUnitGO.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (t.tileGO.groundUnitGO.unit.IsMine && !t.tileGO.groundUnitGO.unit.OwnerPlayer.IsAlliedWith(t.tileGO.airUnitGO.unit.OwnerPlayer))
                    {
                        t.tileGO.airUnitGO.gameObject.SetActive(true);
                        if (!t.tileGO.groundUnitGO.isMoving)
                        {
                            t.tileGO.groundUnitGO.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (!t.tileGO.airUnitGO.isMoving)
                        {
                            t.tileGO.airUnitGO.gameObject.SetActive(false);
                        }
                        t.tileGO.groundUnitGO.gameObject.SetActive(true);
                    }
                }
            }

            // Update ammo when the player buys more ammo
            if (t.tileGO.airUnitGO != null)
            {
                // Refreshes the displayed info of every unit in range, which includes ammo
                // changes.
                t.tileGO.airUnitGO.UpdateAllUnitsInfo();
            }
            if (t.tileGO.groundUnitGO != null)
            {
                t.tileGO.groundUnitGO.UpdateAllUnitsInfo();
            }

            // When the unit's own tile is visible, each tile in range drops its radar and sonar
            // entries and the matching marker.
            if (tileGO.tile.isVisible) // No need to redo this every time as it's only need when moving not when using Fog Of War update in a turn
            {
                // Remove the icon displayed by carriers' radars
                if (MapGO.radarDetections.Contains(t.tileGO))
                {
                    MapGO.radarDetections.Remove(t.tileGO);

                    // GetComponentsInChildren(true) also returns inactive markers and the parent
                    // itself. Only the first child named "x y" is destroyed, matching the single
                    // marker made per tile.
                    foreach (Transform child in MapGO.instance.RADARParent.GetComponentsInChildren<Transform>(true))
                    {
                        if (child.name == (t.PosX.ToString() + " " + t.PosY.ToString()))
                        {
                            Destroy(child.gameObject);
                            break;
                        }
                    }
                }

                // Remove the icon displayed by destroyers' sonar
                if (MapGO.sonarDetections.Contains(t.tileGO))
                {
                    MapGO.sonarDetections.Remove(t.tileGO);

                    foreach (Transform child in MapGO.instance.SONARParent.GetComponentsInChildren<Transform>(true))
                    {
                        if (child.name == (t.PosX.ToString() + " " + t.PosY.ToString()))
                        {
                            Destroy(child.gameObject);
                            break;
                        }
                    }
                }
            }

        }

        // Refreshes this unit's own info after the whole radius has been processed.
        UpdateAllUnitsInfo();
    }

    /// <summary>
    /// Lets unitGOambushing strike this unit without retaliation or support. Planes can only ambush
    /// when they are fighters, and a submerged unit cannot be ambushed.
    /// </summary>
    IEnumerator CR_Ambush(UnitGO unitGOambushing)
    {
        if (unitGOambushing.unit.FilterType != "FilterFighter" && unitGOambushing.unit.Type == "Plane")
        {
            yield break;
        }

        if (unit.IsSubmerged)
        {
            yield break;
        }

        // When both tiles are fogged, the coroutine only waits one frame and shows no floating
        // text.
        if (tileGO.isInFogOfWar && unitGOambushing.tileGO.isInFogOfWar)
        {
            yield return null;
        }
        else
        {
            GameObject Dt = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Damage_Text"));
            // The DamageTextGO component is removed, so the prefab only serves as a static label.
            // That label grows from scale zero to one over 0.5 seconds and is destroyed after 2
            // seconds.
            Destroy(Dt.GetComponent<DamageTextGO>());
            Dt.transform.SetParent(tileGO.transform);
            Dt.GetComponent<TextMeshPro>().text = LocalizationManager.Translate("action-ambush");
            Vector3 p_pos = new Vector3(tileGO.transform.position.x, tileGO.transform.position.y + 5f, -20f);
            Dt.transform.position = p_pos;
            Dt.transform.localScale = Vector3.zero;
            LeanTween.scale(Dt, Vector3.one, 0.5f).setEaseOutCubic();
            Destroy(Dt, 2f);

            // The 0.5-second pause is skipped when both sides are computer players. When exactly
            // one side is a computer, AI.needsToWaitExtraTime is also set.
            if (!(unitGOambushing.unit.OwnerPlayer.IsComputer && unit.OwnerPlayer.IsComputer))
            {
                if (unitGOambushing.unit.OwnerPlayer.IsComputer || unit.OwnerPlayer.IsComputer)
                {
                    AI.needsToWaitExtraTime = true;
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        // The ambushed unit's move counter is set to 2.
        unit.NumberOfTimesTheUnitMoved = 2;

        // AttackUnit only proceeds when MapGO.clickedTile's name matches an entry in
        // MapGO.listOfTargetedUnit, so the clicked tile is pointed at this unit's tile first.
        MapGO.clickedTile = tileGO;

        // HasAttacked is cleared before and after the attack, and one action point is added back,
        // so the ambush does not use up the ambusher's normal attack.
        unitGOambushing.unit.HasAttacked = false;

        unitGOambushing.ShowPotentialTargets();
        unitGOambushing.unit.GetPotentialDamage(unitGOambushing, this, p_isForCurrentPossibleTargets: false, false);
        unitGOambushing.targetedUnitGO = this;
        // Retaliation and support are disabled. The true flag marks the attack as an ambush, which
        // enables the Camouflage damage bonus in AttackUnit.
        unitGOambushing.AttackUnit(p_isRetaliationPossible: false, p_isSupportPossible: false, true);
        unitGOambushing.unit.HasAttacked = false;
        unitGOambushing.unit.AddRemoveActionPoints(1);

        // The ambushed unit is selected again, and is unselected instead if the ambush reduced it
        // to 0 HP.
        SelectUnit(false);
        if (unit.CurrHP == 0)
        {
            MapGO.instance.UnselectUnit();
        }
    }

    /// <summary>
    /// Resolves the attack of this unit on targetedUnitGO. It needs MapGO.selectedUnitGO to be set
    /// and MapGO.clickedTile to name one of MapGO.listOfTargetedUnit; otherwise nothing happens.
    /// Any overrun follows after the attack.
    /// </summary>
    public void AttackUnit(bool p_isRetaliationPossible = true, bool p_isSupportPossible = true, bool p_isAmbush = false)
    {
        if (targetedUnitGO == null || MapGO.selectedUnitGO == null)
        {
            Debug.LogError("ONE OF THE TWO IS NULL: ");
            Debug.LogError(MapGO.selectedUnitGO, MapGO.selectedUnitGO);
            Debug.LogError(targetedUnitGO, targetedUnitGO);
            return;
        }

        // Cannot hit planes with anything else than AA or planes
        if (targetedUnitGO.unit.Type == "Plane" && unit.FilterType != "FilterAA" && unit.Type != "Plane")
        {
            return;
        }

        if (unit.OwnerPlayer.IsAlliedWith(targetedUnitGO.unit.OwnerPlayer))
        {
            Debug.LogError("ATTACKING A UNIT WE ARE ALLIED WITH: " + targetedUnitGO?.ToString(), this);
            return;
        }

        // Overrun state is reset on every call, so a refused attack can never carry over an
        // earlier overrun.
        canOverrun = false;
        tileToOverrun = null;

        // Only the first target entry named like the clicked tile is resolved, because the loop
        // ends with a break.
        foreach (GameObject t in MapGO.listOfTargetedUnit)
        {
            if (MapGO.clickedTile.name == t.name)
            {
                canUndo = false;
                // The distance is taken before the attack, so retaliation later uses the range the
                // attack was made from.
                float DistanceMonstreBaseArrivee = Vector2.Distance(targetedUnitGO.transform.position, transform.position);
                MapGO.IsPathing = false;

                if (MapGO.selectedUnitGO.tileGO != targetedUnitGO.tileGO)
                {
                    RotateAttackedUnit(MapGO.selectedUnitGO, targetedUnitGO);
                }

                string nom_attackSound = unit.AttackSound;

                if (targetedUnitGO.unit.Type != "Plane")
                {
                    // A unit with both bombs and rockets broadcasts both sounds. The rocket sound
                    // is then kept, so it is played locally and broadcast a second time below.
                    if (unit.HasBombs && unit.HasRockets)
                    {
                        nom_attackSound = "Light bomber";
                        Turns.instance.Execute_RPC("RPC_PlaySound", "O", new object[] { targetedUnitGO.tileGO.tile.PosX, targetedUnitGO.tileGO.tile.PosY, nom_attackSound, "Attack" });
                        nom_attackSound = "Panzerschrek";
                        Turns.instance.Execute_RPC("RPC_PlaySound", "O", new object[] { targetedUnitGO.tileGO.tile.PosX, targetedUnitGO.tileGO.tile.PosY, nom_attackSound, "Attack" });
                    }
                    else if (unit.HasBombs)
                    {
                        nom_attackSound = "Light bomber";
                    }
                    else if (unit.HasRockets)
                    {
                        nom_attackSound = "Panzerschrek";
                    }
                    else if (unit.HasTorpedo)
                    {
                        if (targetedUnitGO.unit.FilterType == "FilterBoat")
                        {
                            nom_attackSound = "Bomber torpedo";
                        }
                        else if (unit.FilterType == "FilterBomber")
                        {
                            nom_attackSound = "Heavy bomber";
                        }
                        else
                        {
                            nom_attackSound = "Light bomber";
                        }
                    }
                    else if (unit.IsSubmarine && targetedUnitGO.unit.Type != "Boat" && targetedUnitGO.unit.IsOnBoat == false)
                    {
                        nom_attackSound = "35mm AA";
                    }
                    else if (unit.HasABomb)
                    {
                        nom_attackSound = "V2";
                    }
                }
                else
                {
                    if (unit.Type == "Plane" && unit.FilterType != "FilterBomber" && unit.FilterType != "FilterCAS")
                    {
                        nom_attackSound = "Fighter";
                    }
                }

                // The sound is played locally only when the target tile is out of fog; the RPC to
                // other players is always sent.
                if (!targetedUnitGO.tileGO.isInFogOfWar)
                {
                    SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetAttackSound(nom_attackSound));
                }
                Turns.instance.Execute_RPC("RPC_PlaySound", "O", new object[] { targetedUnitGO.tileGO.tile.PosX, targetedUnitGO.tileGO.tile.PosY, nom_attackSound, "Attack" });

                // The action points are saved before AttackTile runs. If AttackTile spends any,
                // exactly one is added back.
                int saveAP = unit.ActionPoints;

                int save_CurrHP = targetedUnitGO.unit.CurrHP;

                AttackTile();

                if (unit.ActionPoints < saveAP)
                {
                    unit.AddRemoveActionPoints(1); // Give the unit a number as it has only one action to make at this point, plus the one it has anyway.
                }

                // FinalDamage is computed here. With Camouflage, an ambush adds 30% rounded to
                // even: 20 damage becomes 20 + 6 = 26.
                unit.GetPotentialDamage(this, targetedUnitGO, p_isForCurrentPossibleTargets: false, false);
                if (p_isAmbush && unit.OwnerPlayer.HasActivePolicy(Policies.Type.Camouflage))
                {
                    unit.FinalDamage += (int)Math.Round(unit.FinalDamage * 0.3f, MidpointRounding.ToEven); //+30% damage on the ambush
                }

                unit.OwnerPlayer.TotalDamageDealt += unit.FinalDamage;

                // The scenario end check only runs on maps with a nonzero damage goal.
                if (GameData.GetInstance().map.NumberOfDamageToWin != 0)
                {
                    MapGO.CheckIfEndOfScenario();
                }

                // The target tile is saved as the overrun destination before Attack runs, since
                // the checks further down test it after the target may have died.
                tileToOverrun = targetedUnitGO.tileGO;

                Attack(targetedUnitGO);

                // Random.Range(0, 101) returns 0 to 100, so 31 of 101 values, about 31%, call
                // DiveUndiveSubmarine(true) on a submerged target.
                if (targetedUnitGO.unit.IsSubmerged && UnityEngine.Random.Range(0, 101) <= 30)
                {
                    targetedUnitGO.DiveUndiveSubmarine(true);
                }

                if (unit.IsSubmarine)
                {
                    new Notification(NotificationTypes.UNIT_UNDER_ATTACK, targetedUnitGO.unit.OwnerPlayer.Name, targetedUnitGO.tileGO.transform.position.x, targetedUnitGO.tileGO.transform.position.y, targetedUnitGO.unit.Name + ";" + unit.Name, targetedUnitGO.unit.IsCoreUnit);
                }

                // Morale
                if (unit.FinalDamage > targetedUnitGO.unit.FinalDamage)
                {
                    unit.AddMorale(5);
                    targetedUnitGO.unit.AddMorale(-5);
                }
                else if (unit.FinalDamage < targetedUnitGO.unit.FinalDamage)
                {
                    unit.AddMorale(-5);
                    targetedUnitGO.unit.AddMorale(5);
                }

                // A non-plane target also loses morale equal to the damage as a percentage of its
                // HP before the attack, with at least 5. For example, 30 damage on 120 HP costs
                // 25, and 3 damage on 100 HP costs 5.
                if (targetedUnitGO.unit.Type != "Plane")
                {
                    int val = (int)(((float)unit.FinalDamage / (float)save_CurrHP) * 100);
                    if (val < 5)
                        val = 5;
                    targetedUnitGO.unit.AddMorale(-val);
                }

                DisplayDamage(this, targetedUnitGO);

                // Update Fog Of War after a potential capture in "Attack"
                if (unit.OwnerPlayer == Turns.currPlayer)
                {
                    RemoveFogOfWarAroundUnit();
                }

                // Defensive support is only checked when allowed and when the attacker is not a
                // boat, artillery, coastal battery or armour obstacle.
                if (p_isSupportPossible && unit.FilterType != "FilterBoat" && unit.FilterType != "FilterArtillery" && !unit.CoastalBattery && !unit.IsArmourObstacle)
                {
                    targetedUnitGO.CheckForDefenseSupport(this);
                }

                if (p_isRetaliationPossible)
                {
                    targetedUnitGO.Retaliate(DistanceMonstreBaseArrivee, this);
                }

                // Overrun
                if (targetedUnitGO.unit.CurrHP <= 0 || targetedUnitGO.isRetreating)
                {
                    canOverrun = true;
                }

                if (unit.OwnerPlayer == Turns.currPlayer)
                    ShowSelectedUnitStats();

                if (!unit.OwnerPlayer.IsComputer && (unit.OwnerPlayer == Turns.currPlayer))
                {
                    MapGO.instance.selectedUnitIcon.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, -6);
                }

                // cleaning
                if (unit.OwnerPlayer == Turns.currPlayer)
                {
                    MapGO.ClearTargetedUnits();
                }
                if ((unit.OwnerPlayer == Turns.currPlayer) && unit.OwnerPlayer.IsComputer == false)
                {
                    gameObject.SetActive(true);
                    // Paths are shown again only for a human player whose turn it is.
                    StartCoroutine(CR_ShowPotentialPathAfterUnitHasDied());

                }
                if (UIManager.instance.potentialDamagePanel.activeSelf)
                {
                    UIManager.instance.potentialDamagePanel.SetActive(false);
                }

                // A missile is used up by its own attack: its HP is set to 0 and it is killed. The
                // zero-HP check below then unselects it and cancels overrun.
                if (unit.IsMissile)
                {
                    unit.CurrHP = 0;
                    KillUnit(true, true);
                }

                if (unit.CurrHP == 0)
                {
                    MapGO.instance.UnselectUnit();
                    canOverrun = false;
                }
                break;
            }
        }

        // Each guard below cancels the overrun. They cover the Overrun setting, an earlier
        // overrun, a dead, recon or boat-borne unit, sea, river or mountain or marsh terrain the
        // unit cannot enter, insufficient MaxMP or autonomy, a destroyed bridge, and terrain owned
        // by a player that is neither an ally nor at war with this unit's owner.
        if (!canOverrun)
        {
            return;
        }
        if (!PlayerSettings.GetInstance().Overrun)
        {
            return;
        }
        if (tileToOverrun == null)
        {
            return;
        }
        if (unit.HasOverrun)
        {
            return;
        }
        if (unit.CurrHP == 0)
        {
            return;
        }
        if (unit.IsRecon)
        {
            return;
        }
        if (unit.IsOnBoat)
        {
            return;
        }
        if (tileToOverrun.tile.enumType == TileTypes.SEA)
        {
            return;
        }
        if (tileToOverrun.tile.enumType == TileTypes.RIVER)
        {
            if (!(unit.CanMoveOnRivers()))
            {
                return;
            }
        }
        // The tile's MP cost must fit both the unit's maximum MP and its remaining autonomy.
        if (tileToOverrun.tile.MPCost > unit.MaxMP)
        {
            return;
        }
        if (tileToOverrun.tile.MPCost > unit.CurrAutonomy)
        {
            return;
        }
        if (tileToOverrun.tile.IsBridgeDestroyed)
        {
            return;
        }
        if (tileToOverrun.tile.enumType == TileTypes.MOUNTAIN)
        {
            if (!(unit.CanMoveOverMountains()))
            {
                return;
            }
        }
        if (tileToOverrun.tile.enumType == TileTypes.MARSH)
        {
            if (!(unit.CanMoveOnMarshes()))
            {
                return;
            }
        }
        if (tileToOverrun.tile.terrainOwner != null && !(unit.OwnerPlayer.IsAlliedWith(tileToOverrun.tile.terrainOwner)) && !(unit.OwnerPlayer.IsAtWarWith(tileToOverrun.tile.terrainOwner)))
        {
            return;
        }

        // Only tanks and mechanized infantry overrun. A computer player overruns at once if it has
        // ammo and autonomy above 2. A human is asked to confirm, but only while the current
        // player is also human.
        if (unit.FilterType == "FilterTank" || (unit.FilterType == "FilterInfantry" && unit.IsMechanized))
        {
            if (unit.OwnerPlayer.IsComputer == true && unit.CurrAmmo > 0 && unit.CurrAutonomy > 2)
            {
                Overrun();
            }
            else if (!unit.OwnerPlayer.IsComputer && !Turns.currPlayer.IsComputer)
            {
                StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("confirmation-overrun"), Overrun);
            }
        }
    }

    /// <summary>
    /// Reopens the overrun confirmation, so a human can answer once the selected unit has stopped
    /// moving.
    /// </summary>
    void DelayOverrunWindow()
    {
        StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("confirmation-overrun"), Overrun);
    }

    // Allows the player to move over the tile just taken by the ATTACK.
    public void Overrun()
    {
        // While the selected unit is still moving, a human gets the confirmation again after 0.1
        // seconds, and a computer's overrun is simply dropped.
        if (MapGO.selectedUnitGO.isMoving)
        {
            if (!unit.OwnerPlayer.IsComputer && !Turns.currPlayer.IsComputer)
            {
                Invoke("DelayOverrunWindow", 0.1f);
            }
            return;
        }

        // A ground unit occupying the tile blocks the overrun.
        if (tileToOverrun.tile.GroundUnit != null)
        {
            return;
        }

        // The floating text is shown when either tile is out of fog, and other players receive it
        // through RPC_ShowDamage.
        if (!tileToOverrun.isInFogOfWar || !tileGO.isInFogOfWar)
        {
            GameObject Dt = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Damage_Text"));
            Destroy(Dt.GetComponent<DamageTextGO>());
            Dt.transform.SetParent(tileGO.transform);
            Dt.GetComponent<TextMeshPro>().text = LocalizationManager.Translate("action-overrun");
            Vector3 p_pos = new Vector3(tileGO.transform.position.x, tileGO.transform.position.y + 5f, -20f);
            Dt.transform.position = p_pos;
            Dt.transform.localScale = Vector3.zero;
            LeanTween.scale(Dt, Vector3.one, 0.5f).setEaseOutCubic();
            Destroy(Dt, 2f);
            Turns.instance.Execute_RPC("RPC_ShowDamage", "O", new object[] { tileGO.tile.PosX, tileGO.tile.PosY, "Overrun !" });
        }

        // The path holds only the target tile, so the movement coroutine moves the unit exactly
        // one tile.
        currentPath = new List<TileGO>();
        currentPath.Add(tileToOverrun);

        gameObject.SetActive(true);

        // Avoid using the overrun when the unit has no movement left
        if (unit.CurrMP != unit.MaxMP)
        {
            // The tile's MP cost is added back so the one-tile move can be paid for. For example,
            // with MaxMP 6, CurrMP 2 and cost 2, CurrMP becomes 4 before the move.
            unit.CurrMP += tileToOverrun.tile.MPCost;
        }

        overrunning = true;

        StartCoroutine(CR_MoveUnitToAllTilesOfItsPath());

        // HasOverrun is set, so the HasOverrun guard in AttackUnit blocks a second overrun.
        // HasAttacked is cleared, and undo is disabled.
        unit.HasAttacked = false;
        unit.HasOverrun = true;

        canUndo = false;
    }

    IEnumerator CR_ShowPotentialPathAfterUnitHasDied()
    {

        // Waiting until the end of the frame lets the attack's changes settle before paths are
        // recomputed, and only for a human owner.
        yield return new WaitForEndOfFrame();

        if (!unit.OwnerPlayer.IsComputer)
        {
            ShowPotentialPaths();
        }
    }
}
