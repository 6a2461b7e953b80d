/*
 * Resolves combat for a unit on the map: direct attacks, support fire from neighbouring units,
 * counterattacks and bomber strikes on map tiles. Attack carries out one shot, covering ammo,
 * fuel, damage, entrenchment, kills, XP and UI refresh, and SupportAttackedUnit and Retaliate both
 * call it. Each of those two first points targetedUnitGO at its victim, computes damage with
 * GetPotentialDamage, and afterwards gives back the action point Attack took. Attack stores the
 * target's pre-hit HP and morale in HPsavedForRetaliation and moraleBackupRetaliation, which
 * Retaliate reads to size the counterattack and decide a retreat. CheckForDefenseSupport starts
 * SupportAttackedUnit coroutines on eligible neighbours, and AttackTile lets a bomber destroy a
 * bridge or bomb an objective tile. State changes are mirrored through Turns.Execute_RPC calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class UnitGO : MonoBehaviour
{
    /// <summary>
    /// Expects unit.FinalDamage to be computed already by GetPotentialDamage, and targetedUnitGO to
    /// reference the same UnitGO as p_targetUnitGO, because some steps read the field and others
    /// the parameter; both callers in this file set the field just before calling.
    /// </summary>
    public void Attack(UnitGO p_targetUnitGO)
    {
        // Cette fonction :
        // sauvegarde les stats de l'unité ciblée
        // met à jour certaines stats entre l'unité attaquante et la cible 

        unit.IsDefensive = false;
        targetedUnitGO.unit.IsDefensive = false;

        // _missileArrived takes the value of IsMissile, so it is true for every missile that
        // attacks.
        _missileArrived = unit.IsMissile;

        if (!PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel)
        {
            // Ammo is spent on every attack except when a CAS or bomber unit fires at a fighter,
            // for example when it shoots back at one.
            if ((!(unit.FilterType == "FilterCAS")) && (!(unit.FilterType == "FilterBomber")) || 
                (!(targetedUnitGO.unit.FilterType == "FilterFighter")))
            {
                // A unit carrying a single bomb empties its whole ammo in one attack instead of
                // losing one round.
                if (unit.HasABomb)
                {
                    unit.CurrAmmo = 0;
                }
                else
                {
                    unit.CurrAmmo--;
                }
            }
        }
        

        if (!PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel)
        {
            // Supply strike: artillery, bombers, CAS, units with bombs or rockets, and ships whose
            // names contain battleship, heavy cruiser or battlecruiser drain the target's ammo and
            // fuel. This applies only to targets that are not planes or boats, and never when
            // infinite ammo and fuel is on.
            if (unit.FilterType == "FilterArtillery" || unit.FilterType == "FilterBomber" || unit.FilterType == "FilterCAS" ||
                unit.HasBombs || unit.HasRockets || unit.Name.Contains("battleship") || unit.Name.Contains("heavy cruiser") ||
                unit.Name.Contains("battlecruiser"))
            {
                if (p_targetUnitGO.unit.Type != "Plane" && p_targetUnitGO.unit.Type != "Boat")
                {
                    int ammoLoss = 0;
                    int autonomyLoss = 0;

                    // Because each tier tests with OR, the smaller of SoftDamage and HardDamage
                    // picks the tier. With Soft 25 and Hard 8, the first tier gives an ammo loss
                    // of 1 or 2 and a fuel loss of 1 to 5, since the integer Random.Range excludes
                    // its upper bound.
                    if (unit.SoftDamage <= 10 || unit.HardDamage <= 10)
                    {
                        ammoLoss = UnityEngine.Random.Range(1, 3);
                        autonomyLoss = UnityEngine.Random.Range(1, 6);
                    }
                    else if (unit.SoftDamage <= 20 || unit.HardDamage <= 20)
                    {
                        ammoLoss = UnityEngine.Random.Range(2, 4);
                        autonomyLoss = UnityEngine.Random.Range(3, 11);
                    }
                    else if (unit.SoftDamage <= 30 || unit.HardDamage <= 30)
                    {
                        ammoLoss = UnityEngine.Random.Range(3, 5);
                        autonomyLoss = UnityEngine.Random.Range(5, 16);
                    }
                    else
                    {
                        ammoLoss = UnityEngine.Random.Range(4, 6);
                        autonomyLoss = UnityEngine.Random.Range(7, 21);
                    }

                    // The Artillery_barrage policy adds 20 percent, rounded away from zero. Ammo
                    // loss 3 gains round(0.6) = 1 and becomes 4, while fuel loss 12 gains
                    // round(2.4) = 2 and becomes 14.
                    if (unit.FilterType == "FilterArtillery" && (unit.OwnerPlayer != null && unit.OwnerPlayer.HasActivePolicy(Policies.Type.Artillery_barrage)))
                    {
                        ammoLoss += (int)Math.Round((ammoLoss * 0.20f), MidpointRounding.AwayFromZero);
                        autonomyLoss += (int)Math.Round((autonomyLoss * 0.20f), MidpointRounding.AwayFromZero);
                    }

                    // The losses are cast to short to match the stat fields. They can drive the
                    // stats below zero, and the clamps below bring them back to zero.
                    p_targetUnitGO.unit.CurrAmmo -= (short)ammoLoss;
                    p_targetUnitGO.unit.CurrAutonomy -= (short)autonomyLoss;

                    p_targetUnitGO.DisplayAmmoLoss("-" + ammoLoss.ToString());
                    p_targetUnitGO.DisplayFuelLoss("-" + autonomyLoss.ToString());

                    

                    // When the target's fuel runs out, its movement points are also set to zero so
                    // it cannot move this turn.
                    if (p_targetUnitGO.unit.CurrAmmo <= 0)
                    {
                        p_targetUnitGO.unit.CurrAmmo = 0;
                    }
                    if (p_targetUnitGO.unit.CurrAutonomy <= 0)
                    {
                        p_targetUnitGO.unit.CurrAutonomy = 0;
                        targetedUnitGO.unit.CurrMP = 0;
                    }
                    
                    // The no-supplies notification goes to the target's owner at the target tile's
                    // position.
                    if(p_targetUnitGO.unit.CurrAmmo <= 0 && p_targetUnitGO.unit.CurrAutonomy <= 0)
                    {
                        if(p_targetUnitGO.unit.MaxAmmo > 0 || p_targetUnitGO.unit.CurrAutonomy > 0)
                        {
                            new Notification(NotificationTypes.UNIT_NO_SUPPLIES, targetedUnitGO.unit.OwnerPlayer.Name, targetedUnitGO.tileGO.transform.position.x, targetedUnitGO.tileGO.transform.position.y, p_targetUnitGO.unit.GetUnitName(), true);
                        }
                    }

                    // Bomb splash runs only inside this supply-strike branch. Every ground unit
                    // with an owner on a neighbouring tile loses 150 HP whatever its side, and any
                    // unit reaching 0 HP is killed through KillUnit.
                    if (unit.HasABomb)
                    {
                        foreach (Tile item in targetedUnitGO.tileGO.tile.neighbours)
                        {
                            if (item.tileGO.groundUnitGO != null)
                            {
                                if (item.tileGO.groundUnitGO.unit.OwnerPlayer != null)
                                {
                                    item.tileGO.groundUnitGO.unit.CurrHP -= 150;
                                    item.tileGO.groundUnitGO.UpdateAllUnitsInfo();
                                    DisplayDamage(this, item.tileGO.groundUnitGO);

                                    if (item.tileGO.groundUnitGO.unit.CurrHP <= 0)
                                    {
                                        item.tileGO.groundUnitGO.unit.CurrHP = 0;
                                        item.tileGO.groundUnitGO.KillUnit(true, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        //If it's a V1, choose a random value between 5 and 35
        if(unit.Name == "V1")
        {
            // These V1 and V2 rolls replace whatever FinalDamage GetPotentialDamage set. A V2
            // deals 10 to 50, the upper bound being exclusive.
            unit.FinalDamage = UnityEngine.Random.Range(5, 36);
        }
        else if(unit.Name == "V2")
        {
            unit.FinalDamage = UnityEngine.Random.Range(10, 51);
        }

        // Random spread of plus or minus RandomDamageModifier percent. For an integer modifier of
        // 10, a roll of 10 gives 0.10, so FinalDamage 40 gains round(4.0) = 4 and becomes 44. A
        // roll of -10 brings it down to 36. The result is clamped at 0.
        if (PlayerSettings.GetInstance().RandomDamageModifier > 0)
        {
            float value = UnityEngine.Random.Range(-PlayerSettings.GetInstance().RandomDamageModifier, PlayerSettings.GetInstance().RandomDamageModifier + 1);
            value /= 100;
            int finalDamage = (int)Math.Round(unit.FinalDamage * value);
            unit.FinalDamage += finalDamage;
            if(unit.FinalDamage < 0)
            {
                unit.FinalDamage = 0;
            }
        }

        // The target's HP and morale are saved before damage is applied. Retaliate later uses them
        // to work out the percentage of HP lost and to compute the counterattack as if the hit had
        // not happened yet.
        targetedUnitGO.HPsavedForRetaliation = p_targetUnitGO.unit.CurrHP;
        targetedUnitGO.moraleBackupRetaliation = p_targetUnitGO.unit.Morale;





        // CurrHP may go negative here. It is set back to 0 in the kill branch below.
        p_targetUnitGO.unit.CurrHP -= unit.FinalDamage;

        // Counts how often a ground unit that can move (MaxMP above 0) is hit this turn by
        // artillery, planes or boats.
        if ((unit.Type == "Artillery") || (unit.Type == "Plane") || unit.FilterType == "FilterBoat")
        {
            if ((targetedUnitGO.unit.Type != "Boat" && targetedUnitGO.unit.Type != "Plane"))
            {
                if (targetedUnitGO.unit.MaxMP > 0)
                {
                    p_targetUnitGO.unit.AttackedAmountThisTurn++;
                }
            }
        }
        // Entrenchment drops by one level per hit for each of these attackers: flamethrowers,
        // boats that are not patrol boats, bombers, CAS, coastal-battery buildings, and artillery
        // with SoftDamage of 15 or more. Recon attackers never reduce it.
        if(unit.HasFlamethrower || (unit.FilterType == "FilterBoat" && !unit.IsPatrolBoat || 
            unit.FilterType == "FilterBomber" || unit.FilterType == "FilterCAS" || 
            (unit.CoastalBattery && unit.FilterType == "FilterBuilding") || (unit.FilterType == "FilterArtillery" && unit.SoftDamage >= 15)))
        {
            if (targetedUnitGO.unit.EntrenchmentLevel > 0 && !unit.IsRecon)
            {
                targetedUnitGO.unit.EntrenchmentLevel--;
            }
        }

        // On a kill the attacker gains 1 XP for partisans and 7 for any other unit. It also
        // records the kill and raises its owner's destroyed-unit counters.
        if (p_targetUnitGO.unit.CurrHP <= 0)
        {
            targetedUnitGO.KillUnit(true, true);
            unit.AddToKillCount(targetedUnitGO.unit);

            unit.OwnerPlayer.TotalUnitsDestroyed++;
            unit.OwnerPlayer.TurnUnitsDestroyed++;
            p_targetUnitGO.unit.CurrHP = 0;

            if (targetedUnitGO.unit.IsPartisans)
            {
                unit.AddXP(1, true, true);
            }
            else
            {
                unit.AddXP(7, true, true);
            }

            string historyVerb;

            // The history verb depends on the victim's type: shot down for planes, sank for boats,
            // destroyed otherwise. The city name is appended when the victim's tile has one.
            if (targetedUnitGO.unit.Type == "Plane")
                historyVerb = LocalizationManager.Translate("history-shot down");
            else if (targetedUnitGO.unit.Type == "Boat")
                historyVerb = LocalizationManager.Translate("history-sank");
            else
                historyVerb = LocalizationManager.Translate("history-destroyed");

            if (string.IsNullOrEmpty(targetedUnitGO.tileGO.tile.CityName))
                unit.AddToHistory(historyVerb + targetedUnitGO.unit.Name);
            else
                unit.AddToHistory(historyVerb + targetedUnitGO.unit.Name + " (" + targetedUnitGO.tileGO.tile.CityName + ").");

            // Kills of units whose names contain Tiger, Panther or Elefant raise SafariKillCount,
            // and achievements are checked straight away.
            if (targetedUnitGO.unit.Name.Contains("Tiger") || targetedUnitGO.unit.Name.Contains("Panther") || targetedUnitGO.unit.Name.Contains("Elefant"))
            {
                unit.OwnerPlayer.SafariKillCount++;
                CheckAchievements();
            }

            // The V1 kill achievement unlocks only for human owners.
            if (!unit.OwnerPlayer.IsComputer && unit.Name == "V1")
            {
                SteamManager.UnlockAchievement("V1_Kill_Streak");
            }
        }
        else
        {
            // A target that survives gives 2 XP, except partisans, which give none.
            if(!targetedUnitGO.unit.IsPartisans)
                unit.AddXP(2, true, true);
        }

        unit.HasAttacked = true;
        // Submarines keep their action point after attacking. Every other unit spends one.
        if (!unit.IsSubmarine)
        {
            unit.AddRemoveActionPoints(-1);
        }

        // The low-health warning fires while the target survives with at most 15 percent of MaxHP.
        // With MaxHP 100, that means CurrHP from 1 to 15, as long as the target has not
        // surrendered.
        if (targetedUnitGO.unit.CurrHP <= targetedUnitGO.unit.MaxHP * 0.15f && targetedUnitGO.unit.CurrHP > 0 && !targetedUnitGO._surrendered)
            new Notification(NotificationTypes.UNIT_LOW_HEALTH, targetedUnitGO.unit.OwnerPlayer.Name, targetedUnitGO.tileGO.transform.position.x, targetedUnitGO.tileGO.transform.position.y, targetedUnitGO.unit.GetUnitName(), targetedUnitGO.unit.IsCoreUnit);






        // Both ammo counters are clamped here. Earlier steps can subtract below zero, for example
        // a decrement from 0.
        if (unit.CurrAmmo < 0)
        {
            unit.CurrAmmo = 0;
        }
        if (targetedUnitGO.unit.CurrAmmo < 0)
        {
            targetedUnitGO.unit.CurrAmmo = 0;
        }
        // With OneMoreTilePlanes, a plane that has already moved gets exactly one movement point
        // back. It also gets at least one action point, and its move count drops by one but not
        // below zero, so it can move one more tile after attacking.
        if (PlayerSettings.GetInstance().OneMoreTilePlanes)
        {
            if (unit.Type == "Plane")
            {
                if(unit.CurrMP != unit.MaxMP)
                {
                    unit.CurrMP = 1;
                }

                unit.HasMoved = false;

                if(unit.ActionPoints <= 0)
                {
                    unit.ActionPoints = 1;
                }
                if((unit.NumberOfTimesTheUnitMoved - 1) >= 0)
                {
                    unit.NumberOfTimesTheUnitMoved--;
                }
            }
        }

        UpdateAllUnitsInfo();
        targetedUnitGO.UpdateAllUnitsInfo();

        // Broadcasts the attacker and target units through Turns.Execute_RPC so the same attack is
        // applied elsewhere.
        Turns.instance.Execute_RPC("RPC_AttackUnit", "O", unit, p_targetUnitGO.unit);

        // Only one of the two panels is refreshed: the attacker's if it is selected, otherwise the
        // target's if that one is selected.
        if (MapGO.selectedUnitGO == this)
        {
            UIManager.instance.selectedUnitUI.RefreshIfIsSelectedUnit(unit);
            UIManager.instance.SelectedUnitExtraStatsUI.RefreshIfIsSelectedUnit(unit);
        }
        else if(MapGO.selectedUnitGO == targetedUnitGO)
        {
            UIManager.instance.selectedUnitUI.RefreshIfIsSelectedUnit(targetedUnitGO.unit);
            UIManager.instance.SelectedUnitExtraStatsUI.RefreshIfIsSelectedUnit(targetedUnitGO.unit);
        }

        CheckAchievements();
    }

    /// <summary>
    /// Called on the defending unit with its attacker. It scans tiles within radius 1 of the
    /// defender, and each neighbour that qualifies starts its own SupportAttackedUnit coroutine, so
    /// several units can fire in support of one defence.
    /// </summary>
    private void CheckForDefenseSupport(UnitGO attackingUnitGO)
    { 
        // Ici, le jeu cherche les unités dans un rayon autour de l'unité ciblée afin de vérifier
        // si des unités peuvent intervenir afin d'apporter du support dans le combat.
        //
        // en rendant ces unités visibles
        // et en lançant la fonction qui intervient dans le combat (SupportAttackedUnit)

        List<Tile> tilesAroundTargetedTile = StaticClass.GetAllTilesInRadiusAround(tileGO.tile, 1);

        foreach (Tile t in tilesAroundTargetedTile)
        {
            float distance = Vector2.Distance(t.tileGO.gameObject.transform.position, attackingUnitGO.tileGO.transform.position);

            // Against a plane, support comes from anti-air, destroyers or cruisers on the ground
            // layer and from fighters on the air layer. Both layers of one tile can join in.
            if (attackingUnitGO.unit.Type == "Plane")
            {
                if (t.tileGO.groundUnitGO != null)
                {
                    if (t.tileGO.groundUnitGO.unit.FilterType == "FilterAA" ||
                    (t.tileGO.groundUnitGO.unit.IsDestroyer || t.tileGO.groundUnitGO.unit.GetNameToLower().Contains("cruiser")))
                    {
                        // Ground anti-air support is skipped while it rains or when the
                        // NoAAsupportDuringAirFight setting is on.
                        if (!Turns.isRaining && !PlayerSettings.GetInstance().NoAAsupportDuringAirFight)
                        {
                            // The supporter must not be the defender itself and must have ammo. It
                            // must be hostile to the attacker, allied with the defender, have
                            // AirDamage above 0 and not be carried on a boat.
                            if (t.tileGO.groundUnitGO != this && t.tileGO.groundUnitGO.unit.CurrAmmo > 0 &&
                        !t.tileGO.groundUnitGO.unit.OwnerPlayer.IsAlliedWith(attackingUnitGO.unit.OwnerPlayer) &&
                        t.tileGO.groundUnitGO.unit.OwnerPlayer.IsAlliedWith(unit.OwnerPlayer) && t.tileGO.groundUnitGO.unit.AirDamage > 0
                        && !t.tileGO.groundUnitGO.unit.IsOnBoat)
                            {
                                if (t.tileGO.airUnitGO != null)
                                {
                                    // The tile's air unit is hidden unless it is an allied fighter
                                    // with ammo, so the supporting ground unit is the one shown on
                                    // that tile.
                                    if (!(t.tileGO.airUnitGO.unit.FilterType == "FilterFighter") || t.tileGO.airUnitGO.unit.CurrAmmo == 0 || !t.tileGO.airUnitGO.unit.OwnerPlayer.IsAlliedWith(unit.OwnerPlayer))
                                    {
                                        t.tileGO.airUnitGO.gameObject.SetActive(false);
                                    }
                                }

                                t.tileGO.groundUnitGO.gameObject.SetActive(true);
                                t.tileGO.groundUnitGO.StartCoroutine(t.tileGO.groundUnitGO.SupportAttackedUnit(attackingUnitGO));
                            }
                            else
                            {
                                // When a qualifying anti-air or ship unit fails these checks, the
                                // rest of this tile is skipped, including the fighter check below.
                                continue;
                            }
                        }
                    }
                }
                
                if (t.tileGO.airUnitGO != null)
                {
                    // Fighters help only if the attacker's own target is not a fighter. They must
                    // also have ammo and AirDamage, be hostile to the attacker and be allied with
                    // the defender.
                    if ((t.tileGO.airUnitGO.unit.FilterType == "FilterFighter" && !(attackingUnitGO.targetedUnitGO.unit.FilterType == "FilterFighter")) && t.tileGO.airUnitGO != this && t.tileGO.airUnitGO.unit.CurrAmmo > 0 &&
                    !t.tileGO.airUnitGO.unit.OwnerPlayer.IsAlliedWith(attackingUnitGO.unit.OwnerPlayer) &&
                    t.tileGO.airUnitGO.unit.OwnerPlayer.IsAlliedWith(unit.OwnerPlayer) && t.tileGO.airUnitGO.unit.AirDamage > 0)
                    {
                        if (t.tileGO.groundUnitGO != null)
                        {
                            // The ground unit is hidden unless it is allied anti-air with ammo,
                            // which stays visible because it may be firing too.
                            if (!(t.tileGO.groundUnitGO.unit.FilterType == "FilterAA") || (t.tileGO.groundUnitGO.unit.CurrAmmo == 0 || !t.tileGO.groundUnitGO.unit.OwnerPlayer.IsAlliedWith(unit.OwnerPlayer)))
                            {
                                t.tileGO.groundUnitGO.gameObject.SetActive(false);
                            }
                        }
                        t.tileGO.airUnitGO.gameObject.SetActive(true);
                        t.tileGO.airUnitGO.StartCoroutine(t.tileGO.airUnitGO.SupportAttackedUnit(attackingUnitGO));
                    }
                }
            }
            else if (!(attackingUnitGO.unit.FilterType == "FilterAA"))
            {
                // Against any ground attacker except anti-air, support comes from allied
                // artillery, from boats with Range above 1, and from antitank guns under the
                // conditions below.
                if (t.tileGO.groundUnitGO != null)
                {
                    if (t.tileGO.groundUnitGO != this && t.tileGO.groundUnitGO.unit.CurrAmmo > 0 &&
                    !t.tileGO.groundUnitGO.unit.OwnerPlayer.IsAlliedWith(attackingUnitGO.unit.OwnerPlayer) &&
                    t.tileGO.groundUnitGO.unit.OwnerPlayer.IsAlliedWith(unit.OwnerPlayer) && !t.tileGO.groundUnitGO.unit.IsOnBoat)
                    {
                        if ((t.tileGO.groundUnitGO.unit.FilterType == "FilterArtillery") || (t.tileGO.groundUnitGO.unit.FilterType == "FilterBoat" && t.tileGO.groundUnitGO.unit.Range > 1))
                        {
                            if (t.tileGO.airUnitGO != null)
                            {
                                t.tileGO.airUnitGO.gameObject.SetActive(false);
                            }

                            t.tileGO.groundUnitGO.gameObject.SetActive(true);
                            t.tileGO.groundUnitGO.StartCoroutine(t.tileGO.groundUnitGO.SupportAttackedUnit(attackingUnitGO));
                        }
                        else if (t.tileGO.groundUnitGO.unit.FilterType == "FilterAntitank")
                        {
                            // Antitank guns help only against tanks or mechanized infantry. They
                            // test their damage first and join only if it is above 0.
                            // SupportAttackedUnit recomputes the damage anyway before firing.
                            if (attackingUnitGO.unit.Type == "Tank" || (attackingUnitGO.unit.IsMechanized && attackingUnitGO.unit.Type == "Infantry"))
                            {
                                t.tileGO.groundUnitGO.unit.GetPotentialDamage(t.tileGO.groundUnitGO, attackingUnitGO, false, true);

                                if (t.tileGO.groundUnitGO.unit.FinalDamage > 0)
                                {
                                    if (t.tileGO.airUnitGO != null)
                                    {
                                        t.tileGO.airUnitGO.gameObject.SetActive(false);
                                    }

                                    t.tileGO.groundUnitGO.gameObject.SetActive(true);
                                    t.tileGO.groundUnitGO.StartCoroutine(t.tileGO.groundUnitGO.SupportAttackedUnit(attackingUnitGO));
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that fires one support shot at unitToAttackGO after a short delay. It goes through
    /// Attack and then gives back the action state Attack used up.
    /// </summary>
    IEnumerator SupportAttackedUnit(UnitGO unitToAttackGO)
    {
        // The original attacker may already have been destroyed by another supporter, in which
        // case nothing happens.
        if (unitToAttackGO.unit.CurrHP <= 0)
            yield break;

        // When both tiles are hidden in fog, it waits only one frame. Otherwise it asks the AI to
        // wait longer and pauses 0.8 seconds so the shot can be seen.
        if (unitToAttackGO.tileGO.isInFogOfWar && tileGO.isInFogOfWar)
            yield return null;
        else
        {
            if(unit.OwnerPlayer.IsComputer || unitToAttackGO.unit.OwnerPlayer.IsComputer)
            {
                AI.needsToWaitExtraTime = true;
            }
            yield return new WaitForSeconds(0.8f);
        }

        // The supporter's fog is cleared only when the viewing player is allied with the unit
        // being shot. The viewer is the human player, or the current player if there is no human.
        if (!(unitToAttackGO.tileGO.isInFogOfWar))
        {
            if ((Turns.humanPlayer == null ? Turns.currPlayer : Turns.humanPlayer).IsAlliedWith(unitToAttackGO.unit.OwnerPlayer))
                tileGO.RemoveFogOfWar();
        }

        tileGO.tile.isVisible = true;

        // When a tile holds both an air and a ground unit, the other unit is reset to white
        // colours, refreshed and hidden so only this supporter shows.
        if (tileGO.airUnitGO != null && tileGO.groundUnitGO != null)
        {
            if (this == tileGO.airUnitGO)
            {
                tileGO.groundUnitGO.backgroundSprite.color = Color.white;
                tileGO.groundUnitGO.unitSprite.color = Color.white;

                if(tileGO.groundUnitGO.unit.IsCoreUnit)
                {
                    tileGO.groundUnitGO.coreUnitOutline_sprite.color = Color.white;
                }

                tileGO.groundUnitGO.UpdateAllUnitsInfo();

                tileGO.groundUnitGO.gameObject.SetActive(false);
            }
            else
            {
                tileGO.airUnitGO.backgroundSprite.color = Color.white;
                tileGO.airUnitGO.unitSprite.color = Color.white;

                if(tileGO.airUnitGO.unit.IsCoreUnit)
                {
                    tileGO.airUnitGO.coreUnitOutline_sprite.color = Color.white;
                }

                tileGO.airUnitGO.UpdateAllUnitsInfo();

                tileGO.airUnitGO.gameObject.SetActive(false);
            }
        }

        // Effect: the attacker rotates to look like he is firing on his target
        RotateAttackedUnit(this, unitToAttackGO);

        // targetedUnitGO must be set before Attack, which reads this field alongside its
        // parameter.
        targetedUnitGO = unitToAttackGO;
        unit.GetPotentialDamage(this, unitToAttackGO, false, true);
        Attack(targetedUnitGO);

        // Sound effect for the attack
        string soundToPlay = unit.AttackSound;
        // Sound override: boats firing at planes use Heavy AA, and fighters firing at planes use
        // Fighter.
        if(unit.FilterType == "FilterBoat" && targetedUnitGO.unit.Type == "Plane")
        {
            soundToPlay = "Heavy AA";
        }
        else if(unit.FilterType == "FilterFighter" && targetedUnitGO.unit.Type == "Plane")
        {
            soundToPlay = "Fighter";
        }

        if (!unitToAttackGO.tileGO.isInFogOfWar)
            SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetAttackSound(soundToPlay));

        // The sound RPC is always sent, even when the local sound is skipped because the tile is
        // in fog.
        Turns.instance.Execute_RPC("RPC_PlaySound", "O", unitToAttackGO.tileGO.tile.PosX, unitToAttackGO.tileGO.tile.PosY, soundToPlay, "Attack");

        // Fx over the tile & health reduction display
        DisplayDamage(this, unitToAttackGO);

        // Reset attack state
        unit.HasAttacked = false;
        // Support fire must not use up the supporter's turn, so the action point Attack removed is
        // given back and HasAttacked is cleared before the unit is synced.
        unit.AddRemoveActionPoints(1);

        Turns.instance.Execute_RPC("RPC_SyncUnit", "O", this.unit, false);
    }

    /// <summary>
    /// Bomber strike on the tile stored in MapGO.clickedTile. It acts only when a matching entry
    /// exists in MapGO.listOfTargetedUnit and a destroyed sprite exists for the tile.
    /// </summary>
    public void AttackTile()
    {

        // Guard chain: only non-recon bombers proceed, and never on plain sea. The tile must be a
        // bridge or a victory point, and the AI only hits victory points. Non-bridge tiles need
        // the VP or harbour filter, and tiles already named destroyed are rejected.
        if (unit.IsRecon || unit.FilterType != "FilterBomber")
        {
            return;
        }
        else if (MapGO.clickedTile.tile.Type == "Sea" && !MapGO.clickedTile.tile.Bridge)
        {
            return;
        }
        else if(!MapGO.clickedTile.tile.Bridge && !MapGO.clickedTile.tile.IsVictoryPoint)
        {
            return;
        }

        else if(unit.OwnerPlayer.IsComputer && !MapGO.clickedTile.tile.IsVictoryPoint)
        {
            return;
        }

        else if(!MapGO.clickedTile.tile.Bridge && (MapGO.clickedTile.tile.FilterType != "FilterVP" && MapGO.clickedTile.tile.FilterType != "FilterHarbour"))
        {
            return;
        }
        else if (MapGO.clickedTile.tile.Name.Contains("destroyed"))
        {
            return;
        }


        // Matching is done by GameObject name against the clicked tile. The loop stops at the
        // first match.
        foreach (GameObject item in MapGO.listOfTargetedUnit)
        {
            if (MapGO.clickedTile.name == item.name) // Si la case où le bombardier veut attaquer est une case contenant un objectif (type "Attack")
            {
                //If there is no destroyed sprite, return
                    if (StaticClass.GetTileSprite(new Tile { Season = MapGO.clickedTile.tile.Season, Name = MapGO.clickedTile.tile.Name + " destroyed", Type = MapGO.clickedTile.tile.Type }) == null)
                    {
                        return;
                    }

                // Asks the AI to wait longer so the strike's effects can play out before it acts
                // again.
                AI.needsToWaitExtraTime = true;

                // Bridges get a floating text over the bomber's position and IsBridgeDestroyed is
                // set.
                if (MapGO.clickedTile.tile.Bridge)
                {
                    GameObject damageText = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Damage_Text"));
                    damageText.transform.SetParent(tileGO.transform);

                    damageText.GetComponent<TextMeshPro>().text = LocalizationManager.Translate("action-bridge destroyed");

                    MapGO.clickedTile.tile.IsBridgeDestroyed = true;


                    Vector3 displayTxtPos = new Vector3(MapGO.clickedTile.transform.position.x, MapGO.clickedTile.transform.position.y, -20f);
                    damageText.transform.position = displayTxtPos;

                    unit.AddToHistory(LocalizationManager.Translate("history-bombed bridge"));
                }
                else
                {
                    // Bombing a victory point with a plane lowers its production for some turns. A
                    // single bomb gives 15 turns, a non-airport tile 5, and an airfield 3.
                    if (MapGO.clickedTile.tile.IsVictoryPoint && unit.Type == "Plane")
                    {
                        byte amount = 0;
                        if (unit.HasABomb)
                        {
                            amount = 15;

                            if(string.IsNullOrEmpty(MapGO.clickedTile.tile.CityName))
                                unit.AddToHistory(LocalizationManager.Translate("history-bombed") + MapGO.clickedTile.tile.Name);
                            else 
                                unit.AddToHistory(LocalizationManager.Translate("history-bombed") + MapGO.clickedTile.tile.CityName);
                        }
                        else if(MapGO.clickedTile.tile.Type != "Airport")
                        {
                            amount = 5;

                            if (string.IsNullOrEmpty(MapGO.clickedTile.tile.CityName))
                                unit.AddToHistory(LocalizationManager.Translate("history-bombed") + MapGO.clickedTile.tile.Name);
                            else
                                unit.AddToHistory(LocalizationManager.Translate("history-bombed") + MapGO.clickedTile.tile.CityName);
                        }
                        else
                        {
                            amount = 3;

                            unit.AddToHistory(LocalizationManager.Translate("history-bombed airfield"));
                        }
                        
                        MapGO.clickedTile.tile.NumberOfTurnsAtLowProd = amount;

                        unit.OwnerPlayer.TotalTilesBombed++;

                        // The end of the scenario is checked only when the map sets a number of
                        // tiles to bomb for victory.
                        if (GameData.GetInstance().map.NumberOfTilesToBombToWin != 0)
                        {
                            MapGO.CheckIfEndOfScenario();
                        }
                    }
                }

                unit.AddXP(2, true, true);

                if(!unit.OwnerPlayer.IsComputer)
                {
                    ShowPotentialPaths();
                }
                
                // Both the weapon sound and the explosion are played only when the bomber's tile
                // is visible, and each is also sent by RPC.
                if (!tileGO.isInFogOfWar)
                {
                    string soundToPlay = unit.AttackSound;

                    SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetAttackSound(soundToPlay));
                    Turns.instance.Execute_RPC("RPC_PlaySound", "O", tileGO.tile.PosX, tileGO.tile.PosY, soundToPlay, "Attack");
                    // Sound effect for the bombs fall sound effect

                    soundToPlay = "Explosion2";
                    SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetAttackSound(soundToPlay));
                    Turns.instance.Execute_RPC("RPC_PlaySound", "O", tileGO.tile.PosX, tileGO.tile.PosY, soundToPlay, "Attack");
                }
                if (!unit.OwnerPlayer.IsComputer)
                {
                    SteamManager.UnlockAchievement("Bob the destroyer");
                }


                // unitGO has now attacked
                unit.HasAttacked = true;
                // Unlike support fire and counterattacks, a tile strike does spend the bomber's
                // action point.
                unit.AddRemoveActionPoints(-1);

                RemoveFogOfWarAroundUnit();

                MapGO.ClearTargetedUnits();

                // Ammo is deducted only when no ground unit shares the bomber's own tile.
                if (!PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel)
                {
                    if (tileGO.groundUnitGO == null)
                    {
                        unit.CurrAmmo--;
                    }
                }
                // A missile is destroyed by its own strike.
                if(unit.IsMissile)
                {
                    unit.CurrHP = 0;
                    _missileArrived = true;
                    KillUnit(true, true);
                }

                // Appending the destroyed suffix makes SetSprite load the destroyed sprite checked
                // earlier. It also makes the destroyed-name guard reject any later strike on this
                // tile.
                MapGO.clickedTile.tile.Name = MapGO.clickedTile.tile.Name + " destroyed";
                MapGO.clickedTile.SetSprite();

                // The same extra plane move as in Attack applies after a tile strike.
                if (PlayerSettings.GetInstance().OneMoreTilePlanes)
                {
                    if (unit.Type == "Plane")
                    {
                        if (unit.CurrMP != unit.MaxMP)
                        {
                            unit.CurrMP = 1;
                        }

                        unit.HasMoved = false;

                        if (unit.ActionPoints <= 0)
                        {
                            unit.ActionPoints = 1;
                        }
                        if ((unit.NumberOfTimesTheUnitMoved - 1) >= 0)
                        {
                            unit.NumberOfTimesTheUnitMoved--;
                        }
                    }
                }




                // The changed tile and the bomber are synced, then paths are redrawn for the
                // bomber's remaining moves.
                Turns.instance.Execute_RPC("RPC_SyncTile", "O", MapGO.clickedTile.tile, MapGO.clickedTile.tile.PosX, MapGO.clickedTile.tile.PosY);
                Turns.instance.Execute_RPC("RPC_SyncUnit", "O", unit, false);

                ShowPotentialPaths();

                break;
            }
        }
    }

    /// <summary>
    /// Counterattack by this unit after p_attackerUnitGO's Attack. It relies on
    /// HPsavedForRetaliation and moraleBackupRetaliation stored by that Attack, and may also make
    /// this unit retreat.
    /// </summary>
    public void Retaliate(float p_distance, UnitGO p_attackerUnitGO)
    {
        // Cette fonction gère les actions de la logique de contre-attaque de l'unité
        //
        // le moteur vérifie ici si :
        // l'état de l'unité permet la contre-attaque.
        // si l'attaque est possible dans le cas où il s'agit d'une unité aérienne

        if (unit.Range == 0)
        {
            // Distance is in world units. Melee units (Range 0) reply only below 6, and ranged
            // units up to Range times 5.2, so Range 2 reaches 10.4.
            if (p_distance >= 6)
            {
                return;
            }
        }
        else
        {
            if (p_distance > unit.Range * 5.2f)
                return;
        }
        // No reply from trains, droppable units, units carried on boats, or planes attacked by
        // anti-air. Only units with AirDamage reply to planes, only boats or buildings reply to
        // boats, and only destroyers reply to submarines.
        if (unit.IsTrain || unit.IsDropable || unit.IsOnBoat)
            return;

        if (unit.Type == "Plane" && p_attackerUnitGO.unit.FilterType == "FilterAA")
            return;

        if (p_attackerUnitGO.unit.Type == "Plane")
            if (unit.AirDamage <= 0) return;

        if (p_attackerUnitGO.unit.FilterType == "FilterBoat")
            if (unit.FilterType != "FilterBoat" && unit.FilterType != "FilterBuilding") return;

        if (p_attackerUnitGO.unit.IsSubmarine)
            if (!unit.IsDestroyer) return;

        // Commanders never fire back. With FinalDamage at 0 they can only take the retreat check
        // below, and they return before shooting.
        if(unit.IsCommander)
        {
            unit.FinalDamage = 0;
        }

        bool retreatAfterCombat = false;

        // The retreat test applies only when the attacker dealt damage and is a ground unit other
        // than artillery; range-1 artillery of Tank type also counts. It is skipped entirely when
        // NKVD units are nearby or the No_step_back policy is active.
        if ((p_attackerUnitGO.unit.FinalDamage > 0) && (p_attackerUnitGO.unit.Type != "Plane" && p_attackerUnitGO.unit.FilterType != "FilterBoat"))
        {
            if (p_attackerUnitGO.unit.FilterType != "FilterArtillery" || (p_attackerUnitGO.unit.FilterType == "FilterArtillery" && p_attackerUnitGO.unit.Type == "Tank" && p_attackerUnitGO.unit.Range == 1))
            {
                if (StaticClass.HasNKVDAround(tileGO.tile, unit) == false && !unit.OwnerPlayer.HasActivePolicy(Policies.Type.No_step_back))
                {
                    //If no ammo, start retreat
                    if(unit.CurrAmmo == 0)
                    {
                        Retreat(p_attackerUnitGO);
                        return;
                    }

                    // HP loss is measured against the HP before the hit. 40 damage on 100 saved HP
                    // gives 0.4.
                    float percentLossOfHp = (float)(p_attackerUnitGO.unit.FinalDamage / (float)HPsavedForRetaliation);

                    // A unit retreats when its loss reaches this limit, which starts at 0.3 and is
                    // adjusted below. Artillery-type artillery or anti-air lowers it by 0.15,
                    // victory points raise it by 0.6, 0.45 or 0.3, militia-like units lower it by
                    // 0.05, and political units raise it by 0.05.
                    float percentLimit = 0.3f;

                    if (unit.Type == "Artillery")
                    {
                        if (unit.FilterType == "FilterArtillery" || unit.FilterType == "FilterAA")
                        {
                            percentLimit -= 0.15f;
                        }
                    }

                    if (tileGO.tile.IsVictoryPoint)
                    {
                        if (tileGO.tile.PrimaryObjective)
                        {
                            percentLimit += 0.60f;
                        }
                        else if (tileGO.tile.SecondaryObjective)
                        {
                            percentLimit += 0.45f;
                        }
                        else
                        {
                            percentLimit += 0.30f;
                        }
                    }

                    if (unit.IsPartisans || unit.GetNameToLower().Contains("militia") || unit.GetNameToLower().Contains("volkssturm") || unit.GetNameToLower().Contains("conscript") || unit.GetNameToLower().Contains("garrison"))
                    {
                        percentLimit -= 0.05f;
                    }

                    if (unit.IsPoliticalUnit)
                    {
                        percentLimit += 0.05f;
                    }

                    // Morale uses the value before the hit. At 75 or more the running limit is
                    // doubled, so a victory point gives (0.3 + 0.3) x 2 = 1.2. Between 60 and 74
                    // it gains 0.05, between 25 and 49 it loses 0.05, and below 25 it loses 0.1.
                    if (PlayerSettings.GetInstance().IsMorale)
                    {
                        if (moraleBackupRetaliation >= 75)
                        {
                            percentLimit *= 2f;
                        }
                        else if ((moraleBackupRetaliation >= 60))
                        {
                            percentLimit += 0.05f;
                        }
                        else if ((moraleBackupRetaliation >= 50))
                        {
                            percentLimit += 0;
                        }
                        else if (moraleBackupRetaliation >= 25)
                        {
                            percentLimit -= 0.05f;
                        }
                        else if (moraleBackupRetaliation < 25)
                        {
                            percentLimit -= 0.1f;
                        }
                    }

                    //veteran level +5% , elite level +10% , superelite level +15% , legendary level +20%
                    if (unit.Lvl == 2)
                    {
                        percentLimit += 0.05f;
                    }
                    else if (unit.Lvl == 3)
                    {
                        percentLimit += 0.10f;
                    }
                    else if (unit.Lvl == 4)
                    {
                        percentLimit += 0.15f;
                    }
                    else if (unit.Lvl == 5)
                    {
                        percentLimit += 0.20f;
                    }

                    // This is the FinalDamage still stored on the unit before any recompute, which
                    // is 0 for commanders. A unit that cannot hurt back only checks for retreat
                    // and stops. Example: plain tile, morale 55, level 2 gives a limit of 0.35, so
                    // a loss of 0.4 retreats.
                    if(unit.FinalDamage <= 0)
                    {
                        if (percentLossOfHp >= percentLimit)
                        {
                            Retreat(p_attackerUnitGO);
                        }
                        return;
                    }

                    // A unit that can fire back does so first and retreats afterwards if the limit
                    // was reached.
                    retreatAfterCombat = percentLossOfHp >= percentLimit;
                }
            }
        }
        
        if(unit.IsCommander)
        {
            return;
        }

        // Damage is computed with HP and morale restored to their pre-hit values, so the reply is
        // as strong as the unit was before the hit. The current values are put back right after.
        int currentHPbackup = unit.CurrHP;
        byte currMoraleBackup = unit.Morale;

        unit.CurrHP = HPsavedForRetaliation;
        unit.Morale = moraleBackupRetaliation;
        unit.GetPotentialDamage(this, p_attackerUnitGO, true);

        unit.CurrHP = currentHPbackup;
        unit.Morale = currMoraleBackup;

        // If no damage, don't display anything or attack
        if (unit.FinalDamage <= 0)
        {
            // A reply of 0 damage shows nothing and does not attack.
            return; // Ne pas attaquer si les dégâts sont de 0
        }

        // Need to wait extra-time before displaying damage, becauses of weird timings
        AI.needsToWaitExtraTime = true;
        
        if(unit.FilterType != "FilterBomber" && unit.FilterType != "FilterCAS")
        {
            RotateAttackedUnit(this, p_attackerUnitGO);
        }

        // The pre-hit values are applied again around the real Attack call, then restored. The
        // damage this unit took stays, while Attack only changes the attacker's HP.
        targetedUnitGO = p_attackerUnitGO;
        
        unit.CurrHP = HPsavedForRetaliation;
        unit.Morale = moraleBackupRetaliation;
        unit.GetPotentialDamage(this, targetedUnitGO, true);

        Attack(targetedUnitGO);

        unit.CurrHP = currentHPbackup;
        unit.Morale = currMoraleBackup;

        // Attack tile animation
        DisplayDamage(this, p_attackerUnitGO);

        // Reset attack state
        unit.HasAttacked = false;
        // As with support fire, the counterattack gives back the action point and clears
        // HasAttacked, so the defender's own turn is untouched.
        unit.AddRemoveActionPoints(1);

        Turns.instance.Execute_RPC("RPC_SyncUnit", "O", unit, false);


        // Sound effect for the attack
        string soundToPlay = unit.AttackSound;

        // Against planes, boats, bunkers and armoured trains sound as 20mm, while CAS and bombers
        // use the fighter sound.
        if(p_attackerUnitGO.unit.Type == "Plane")
        {
            if(unit.Type == "Boat" || unit.Name.Contains("Bunker") || unit.IsArmouredTrain)
            {
                soundToPlay = "20mm";
            }
            else if(unit.FilterType == "FilterCAS" || unit.FilterType == "FilterBomber")
            {
                soundToPlay = "Fighter";
            }
        }

        if (p_attackerUnitGO != null)
            if (!tileGO.isInFogOfWar)
                SoundManager.instance.PlayDelayedUnitSound(0.5f, soundToPlay);

        Turns.instance.Execute_RPC("RPC_PlaySound", "O", tileGO.tile.PosX, tileGO.tile.PosY, soundToPlay, "Attack");

        // The retreat decided earlier happens only after the reply has been fired and synced.
        if (retreatAfterCombat)
        {
            Retreat(p_attackerUnitGO);
        }

        UpdateAllUnitsInfo();
        targetedUnitGO.UpdateAllUnitsInfo();
    }
}
