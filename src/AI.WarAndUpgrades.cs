/*
 * Runs parts of the computer player's turn. It applies scripted diplomatic shifts, converts
 * infantry between garrison and line-infantry profiles, and supplies tactical checks for attacks
 * and nearby threats. GoToWar scans every victory point to find players who lost an original one,
 * then applies country-specific rules that change the current player's faction, war or alliance,
 * broadcasts them over RPCs and rebuilds fog of war. UpgradeDowngradeUnits picks template units
 * from the catalogue and rewrites eligible units on owned victory points, settling money and
 * manpower. The remaining helpers use tile visibility, neighbours, radius queries and the shared
 * selected unit, and judge sides through flags relative to Turns.currPlayer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public partial class AI : MonoBehaviour
{
    /// <summary>
    /// Changes the current player's relations in response to victory points that changed hands. It
    /// makes at most one change per call, because the loop breaks after the first player whose rule
    /// fires.
    /// </summary>
    private void GoToWar()
    {
        // Does nothing unless historical focus is on and the current player holds at least one
        // victory point.
        if (!_isHistoricalFocusON) return;
        if (MapGO.listOfCurrentPlayerVPs.Count == 0) return;

        // The dictionary is a field reused between calls, so it is emptied first; otherwise flags
        // from an earlier turn would carry over.
        _dicPlayersIntact.Clear();

        // Each capturable victory point with an owner that has a country registers that owner as
        // intact (true) the first time it is seen.
        foreach (TileGO vp in MapGO.listOfAllVps)
        {
            Tile t = vp.tile;
            if (t.Capturable && t.ownerPlayer != null && t.ownerPlayer.Country != null)
            {
                if (!_dicPlayersIntact.ContainsKey(t.ownerPlayer))
                    _dicPlayersIntact.Add(t.ownerPlayer, true);
                // A point held by someone other than its original country flags the original owner
                // as not intact. The indexer assignment adds that owner even if it holds no point
                // itself. Points held by the current player's own country never mark anyone.
                if (t.OriginalCountryOwner != t.ownerPlayer.Country)
                {
                    if (t.ownerPlayer.Country != _currPlayerCountry)
                    {
                        if (GameData.GetInstance().FindPlayerByCountry(t.OriginalCountryOwner, out Player orignalOwner))
                            _dicPlayersIntact[orignalOwner] = false;
                    }
                }
            }
        }

        // Declared outside the loop so that it keeps the last holder looked up below. The Sweden
        // and Norway rules use it as the player to declare war on.
        Player? p = null;
        foreach (KeyValuePair<Player, bool> kvp in _dicPlayersIntact)
        {
            // Only players who lost a point and are already at war with someone are considered.
            if (!kvp.Value && kvp.Key.PlayersAtWar.Count != 0)
            {
                bool isTherePlayerHuman = false;
                bool wasThereChange = false;
                // Looks at the lost player's original points held by anyone other than the current
                // player. It stops at the first human holder, so p is that human when
                // isTherePlayerHuman is true; otherwise p is the result of the last lookup.
                for (int i = 0; i < MapGO.listOfAllVps.Count; i++)
                {
                    if (MapGO.listOfAllVps[i].tile.OriginalCountryOwner == kvp.Key.Country && MapGO.listOfAllVps[i].tile.OwnerName != Turns.currPlayer.Name)
                    {
                        GameData.GetInstance().FindPlayerByName(MapGO.listOfAllVps[i].tile.OwnerName, out p);
                        if (p != null && !p.IsComputer)
                        {
                            isTherePlayerHuman = true;
                            break;
                        }
                    }
                }

                // Neutral players may be pulled into a faction. The Pacific block and the Europe
                // block below are separate ifs, so both are evaluated for the same lost player.
                if (Turns.currPlayer.Faction == "Neutral")
                {
                    // An else-if chain: only the first branch whose test on the current country
                    // matches is evaluated, even when a later branch lists the same country.
                    if (_isPacificScenario)
                    {
                        if (_currPlayerCountry == "USA")
                        {
                            if (kvp.Key.Country == "Philippines")
                            {
                                // The message wraps the localized country name between two
                                // translated fragments. It is shown locally, and the same
                                // arguments go through Execute_RPC so other clients open the same
                                // window.
                                string msg = LocalizationManager.Translate("relationship-support 1") + StaticClass.GetLocalizedCountry(kvp.Key.Country) + LocalizationManager.Translate("relationship-support 2");
                                UIManager.ShowRelationshipChangeMessage(_currPlayerCountry, kvp.Key.Country, msg);
                                Turns.currPlayer.ChangeFaction("Allies");
                                Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", _currPlayerCountry, kvp.Key.Country, msg);
                                wasThereChange = true;
                            }
                        }
                        else if (_currPlayerCountry == "Great Britain" || _currPlayerCountry == "British Raj")
                        {
                            if (kvp.Key.Country == "Great Britain" || kvp.Key.Country == "British Raj")
                            {
                                string msg = LocalizationManager.Translate("relationship-support 1") + StaticClass.GetLocalizedCountry(kvp.Key.Country) + LocalizationManager.Translate("relationship-support 2");
                                UIManager.ShowRelationshipChangeMessage(_currPlayerCountry, kvp.Key.Country, msg);
                                Turns.currPlayer.ChangeFaction("Allies");
                                Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", _currPlayerCountry, kvp.Key.Country, msg);
                                wasThereChange = true;
                            }
                        }
                        else if (_currPlayerCountry == "Great Britain" || _currPlayerCountry == "Netherlands" || _currPlayerCountry == "France")
                        {
                            if (kvp.Key.Country == "Great Britain" || kvp.Key.Country == "Netherlands" || kvp.Key.Country == "France")
                            {
                                string msg = LocalizationManager.Translate("relationship-support 1") + StaticClass.GetLocalizedCountry(kvp.Key.Country) + LocalizationManager.Translate("relationship-support 2");
                                UIManager.ShowRelationshipChangeMessage(_currPlayerCountry, kvp.Key.Country, msg);
                                Turns.currPlayer.ChangeFaction("Allies");
                                Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", _currPlayerCountry, kvp.Key.Country, msg);
                                wasThereChange = true;
                            }
                        }
                        else if (_currPlayerCountry == "Great Britain" || _currPlayerCountry == "USA" || _currPlayerCountry == "New Zealand" || _currPlayerCountry == "Australia")
                        {
                            if (kvp.Key.Country == "Great Britain" || kvp.Key.Country == "USA" || kvp.Key.Country == "New Zealand" || kvp.Key.Country == "Australia")
                            {
                                string msg = LocalizationManager.Translate("relationship-support 1") + StaticClass.GetLocalizedCountry(kvp.Key.Country) + LocalizationManager.Translate("relationship-support 2");
                                UIManager.ShowRelationshipChangeMessage(_currPlayerCountry, kvp.Key.Country, msg);
                                Turns.currPlayer.ChangeFaction("Allies");
                                Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", _currPlayerCountry, kvp.Key.Country, msg);
                                wasThereChange = true;
                            }
                        }
                    }

                    // France or Great Britain joins the Allies when one of the listed countries
                    // lost a point. For the Low Countries and Norway a human must hold one of its
                    // points; Greece and France need no human holder.
                    if (_currPlayerCountry == "France" || _currPlayerCountry == "Great Britain")
                    {
                        if ((kvp.Key.Country == "Netherlands" || kvp.Key.Country == "Belgium"
                            || kvp.Key.Country == "Luxembourg" || kvp.Key.Country == "Norway" || kvp.Key.Country == "Greece" || kvp.Key.Country == "France")
                            && (isTherePlayerHuman || kvp.Key.Country == "Greece" || kvp.Key.Country == "France"))
                        {
                            string msg = LocalizationManager.Translate("relationship-support 1") + StaticClass.GetLocalizedCountry(kvp.Key.Country) + LocalizationManager.Translate("relationship-support 2");
                            UIManager.ShowRelationshipChangeMessage(_currPlayerCountry, kvp.Key.Country, msg);
                            Turns.currPlayer.ChangeFaction("Allies");
                            Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", _currPlayerCountry, kvp.Key.Country, msg);
                            wasThereChange = true;
                        }
                    }
                    else if (_currPlayerCountry == "Belgium")
                    {
                        // Belgium reacts only to the Netherlands, and only when a human holds a
                        // Dutch point.
                        if (kvp.Key.Country == "Netherlands")
                        {
                            if (isTherePlayerHuman)
                            {
                                string msg = LocalizationManager.Translate("relationship-support 1") + StaticClass.GetLocalizedCountry(kvp.Key.Country) + LocalizationManager.Translate("relationship-support 2");
                                UIManager.ShowRelationshipChangeMessage(_currPlayerCountry, kvp.Key.Country, msg);
                                Turns.currPlayer.ChangeFaction("Allies");
                                Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", _currPlayerCountry, kvp.Key.Country, msg);
                                wasThereChange = true;
                            }
                        }
                    }
                    else if (_currPlayerCountry == "Soviet Union")
                    {
                        // The Soviet Union moves to the Communists with the claim-tolerance
                        // message when Estonia or Latvia lost a point to a human.
                        if (kvp.Key.Country == "Estonia" || kvp.Key.Country == "Latvia")
                        {
                            if (isTherePlayerHuman)
                            {
                                string msg = LocalizationManager.Translate("relationship-claim tolerance");
                                UIManager.ShowRelationshipChangeMessage(_currPlayerCountry, kvp.Key.Country, msg);
                                Turns.currPlayer.ChangeFaction("Communists");
                                Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", _currPlayerCountry, kvp.Key.Country, msg);
                                wasThereChange = true;
                            }
                        }
                    }
                }
                else if (_currPlayerCountry == "Nazi Germany")
                {
                    if (kvp.Key.Country == "Sweden")
                    {
                        // Requires a human holder of a Swedish point and no existing relation with
                        // Sweden. The current player then declares war on that holder (p) and
                        // allies with Sweden.
                        if (isTherePlayerHuman && kvp.Key.noRelationWithCurrentPlayer)
                        {
                            string msg = LocalizationManager.Translate("relationship-claim tolerance");
                            UIManager.ShowRelationshipChangeMessage(_currPlayerCountry, kvp.Key.Country, msg);
                            Turns.currPlayer.AddWarWith(p, true, true);
                            Turns.currPlayer.AddAllianceWith(kvp.Key, true);
                            Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", _currPlayerCountry, kvp.Key.Country, msg);
                            wasThereChange = true;
                        }
                    }
                }
                else if (_currPlayerCountry == "Great Britain")
                {
                    if (kvp.Key.Country == "Norway")
                    {
                        // Acts only while Norway is not at war with Great Britain. War on p and
                        // the alliance with Norway are each added only if missing, and the message
                        // is shown only if at least one of them was added. The faction stays
                        // unchanged.
                        if (isTherePlayerHuman && !kvp.Key.isAtWarWithCurrentPlayer)
                        {
                            bool b = false;
                            if (!p.isAtWarWithCurrentPlayer)
                            {
                                b = true;
                                Turns.currPlayer.AddWarWith(p, true, true);
                            }
                            if (!kvp.Key.isAlliedWithCurrentPlayer)
                            {
                                b = true;
                                Turns.currPlayer.AddAllianceWith(kvp.Key, true);
                            }
                            if (b)
                            {
                                string msg = LocalizationManager.Translate("relationship-support 1") + StaticClass.GetLocalizedCountry(kvp.Key.Country) + LocalizationManager.Translate("relationship-support 2");
                                UIManager.ShowRelationshipChangeMessage(_currPlayerCountry, kvp.Key.Country, msg);
                                Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", _currPlayerCountry, kvp.Key.Country, msg);
                                wasThereChange = true;
                            }
                        }
                    }
                }

                // After a change the enemy victory point list is marked for refresh and both
                // players are synced to other clients. Fog of war is rebuilt from scratch:
                // detections are reset and everything is fogged, then areas around victory points,
                // units and borders are revealed, so the clearing calls must come after
                // PlaceFogOfWarEverywhere.
                if (wasThereChange)
                {
                    needToRefreshEnemyVPs = true;
                    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Declare war"));
                    Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", Turns.currPlayer);
                    Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", kvp.Key);
                    Turns.instance.Execute_RPC("RPC_PlaySound", "O", 0, 0, "Declare war", "UI");

                    MapGO.radarDetections = new();
                    MapGO.sonarDetections = new();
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
    /// Turns garrisons on threatened city or factory victory points into heavier infantry, and
    /// non-garrison infantry on quiet ones back into garrisons, by copying a template unit's stats
    /// onto the existing unit.
    /// </summary>
    private void UpgradeDowngradeUnits()
    {
        // Units can be upgraded or downgraded depending on the player's money and manpower cap
        if (!_manpowerSettingON) return;
        // Only runs while the current player is at war with at least one player.
        if (Turns.currPlayer.PlayersAtWar.Count == 0) return;

        Unit? u_garrison = null;
        Unit? u_light_infantry = null;
        Unit? u_heavy_infantry = null;

        // First pass finds templates by name among the current country's non-commander infantry in
        // service for _currYear (ProductionYear <= year <= EndUseYear). Price and manpower are
        // recalculated first so the templates' Cost and manpowerCost are current. A later match
        // overwrites an earlier one, so the last matching unit in list order wins.
        foreach (Unit orig in MapGO.instance.listOfAllUnits)
        {
            if (orig.Country != _currPlayerCountry) continue;
            if (_currYear > orig.EndUseYear || _currYear < orig.ProductionYear) continue;
            if (orig.IsCommander) continue;
            if (orig.FilterType != "FilterInfantry") continue;
            orig.CalculateAndSetUnitPrice();
            orig.CalculateAndSetManpowerCost();
            if (orig.GetNameToLower().Contains("garrison"))
            {
                u_garrison = orig;
            }
            else if (orig.GetNameToLower().Contains("light infantry"))
            {
                u_light_infantry = orig;
            }
            else if (orig.GetNameToLower().Contains("heavy infantry"))
            {
                u_heavy_infantry = orig;
            }
        }

        // Fallback when a light or heavy template was not found by name. Among non-garrison
        // infantry that are neither engineers nor pontoon bridges, the lowest SoftDamage becomes
        // light and the highest becomes heavy. For soft damage 4, 6 and 9, light gets 4 and heavy
        // gets 9. With one candidate, both are the same unit, and ties go to the earlier unit in
        // the list.
        if (u_light_infantry == null || u_heavy_infantry == null)
        {
            List<Unit> u_infantries = new();
            foreach (Unit orig in MapGO.instance.listOfAllUnits)
            {
                if (orig.Country != _currPlayerCountry) continue;
                if (_currYear > orig.EndUseYear || _currYear < orig.ProductionYear) continue;
                if (orig.IsCommander) continue;
                if (orig.FilterType != "FilterInfantry") continue;
                if (orig.IsEngineers) continue;
                if (orig.IsPontoonBridge) continue;
                if (orig.GetNameToLower().Contains("garrison")) continue;
                u_infantries.Add(orig);
            }
            if (u_infantries.Count != 0)
            {
                if (u_light_infantry == null)
                {
                    u_light_infantry = u_infantries.OrderBy(x => x.SoftDamage).ElementAt(0);
                }
                if (u_heavy_infantry == null)
                {
                    u_heavy_infantry = u_infantries.OrderByDescending(x => x.SoftDamage).ElementAt(0);
                }
            }
        }

        // Candidates are line units (not reserve, paratrooper or commander) with exactly 2 action
        // points, some movement and Cost under 300. They must stand on a non-harbour victory point
        // the player owns, have no forced custom name and be infantry.
        foreach (Unit u in Turns.currPlayer.ListOfUnits)
        {
            if (u.IsReserve || u.IsParatrooper || u.IsCommander) continue;
            if (u.ActionPoints != 2) continue;
            if (u.MaxMP == 0) continue;

            //cost limit
            if (u.Cost >= 300) continue;

            if (!u.unitGO) continue;
            if (!u.unitGO.tileGO) continue;
            if (!u.unitGO.tileGO.tile.IsVictoryPoint) continue;
            if (u.unitGO.tileGO.tile.OwnerName != Turns.currPlayer.Name) continue;
            if (u.unitGO.tileGO.tile.enumType == TileTypes.HARBOUR) continue;
            if (!string.IsNullOrEmpty(u.ForcedCustomName)) continue;
            if (u.FilterType != "FilterInfantry") continue;

            // Harbours were already skipped above, so only city and factory tiles get past this
            // test.
            if (u.unitGO.tileGO.tile.enumType == TileTypes.CITY || u.unitGO.tileGO.tile.enumType == TileTypes.FACTORY || u.unitGO.tileGO.tile.enumType == TileTypes.HARBOUR)
            {
                bool isThereEnemyInArea = false;
                // Within radius 3, any tile owned by a player not allied with the current player
                // counts as a threat whether visible or not. Visible tiles also count ground units
                // at war with the player and enemy paratroopers in the air slot.
                List<Tile> surroundingsTiles = StaticClass.GetAllTilesInRadiusAround(u.unitGO.tileGO.tile, 3);
                foreach (Tile t in surroundingsTiles)
                {
                    if (t.ownerPlayer != null && !t.ownerPlayer.isAlliedWithCurrentPlayer)
                    {
                        isThereEnemyInArea = true;
                        break;
                    }
                    if (t.isVisible)
                    {
                        if (t.GroundUnit != null && t.GroundUnit.OwnerPlayer != null && t.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                        {
                            isThereEnemyInArea = true;
                            break;
                        }
                        if (t.AirUnit != null && t.AirUnit.OwnerPlayer != null && t.AirUnit.OwnerPlayer.isAtWarWithCurrentPlayer && t.AirUnit.IsParatrooper)
                        {
                            isThereEnemyInArea = true;
                            break;
                        }
                    }
                }

                // Garrisons are upgraded only under threat, and other infantry are downgraded only
                // when no threat is found; every other combination is skipped.
                bool isGarrison = u.GetNameToLower().Contains("garrison");
                if (!isThereEnemyInArea && isGarrison) continue; //no need to upgrade
                if (isThereEnemyInArea && !isGarrison) continue; //do not downgrade

                //upgrade garrison to infantry or downgrade to garrison
                bool isChanged = false;
                if (isGarrison)
                {
                    // Heavy infantry needs a primary-objective tile, and both money and manpower
                    // must stay strictly above zero after paying the difference. With 500 money, a
                    // heavy cost of 250 and a garrison cost of 100, 500 - 150 = 350 > 0 passes.
                    // Failing that, light infantry is tried with the same affordability test but
                    // no objective requirement.
                    if (u_heavy_infantry != null && u.unitGO.tileGO.tile.PrimaryObjective
                        && Turns.currPlayer.MoneyAmount - (u_heavy_infantry.Cost - u.Cost) > 0
                        && Turns.currPlayer.GetAvailableManpower() - (u_heavy_infantry.manpowerCost - u.manpowerCost) > 0)
                    {
                        u.Name = u_heavy_infantry.Name;
                        u.Type = u_heavy_infantry.Type;
                        u.MaxMP = u_heavy_infantry.MaxMP;
                        // Movement is refilled to the template's maximum, while HP, ammo and
                        // autonomy follow the full-or-keep rule below.
                        u.CurrMP = u_heavy_infantry.MaxMP;
                        u.BaseMaxMP = u_heavy_infantry.MaxMP;
                        // Checked before MaxHP is overwritten: a unit at full HP gets the
                        // template's full HP, while a damaged unit keeps its current HP and is
                        // clamped to the new maximum later. Ammo and autonomy follow the same
                        // rule.
                        if (u.CurrHP >= u.MaxHP) u.CurrHP = u_heavy_infantry.MaxHP;
                        u.MaxHP = u_heavy_infantry.MaxHP;
                        u.BaseMaxHP = u_heavy_infantry.MaxHP;
                        if (u.CurrAmmo >= u.MaxAmmo) u.CurrAmmo = u_heavy_infantry.MaxAmmo;
                        u.MaxAmmo = u_heavy_infantry.MaxAmmo;
                        if (u.CurrAutonomy >= u.MaxAutonomy) u.CurrAutonomy = u_heavy_infantry.MaxAutonomy;
                        u.MaxAutonomy = u_heavy_infantry.MaxAutonomy;
                        u.BaseMaxAutonomy = u_heavy_infantry.MaxAutonomy;
                        u.SoftDamage = u_heavy_infantry.SoftDamage;
                        u.BaseSoftDamage = u_heavy_infantry.SoftDamage;
                        u.HardDamage = u_heavy_infantry.HardDamage;
                        u.BaseHardDamage = u_heavy_infantry.HardDamage;
                        u.AirDamage = u_heavy_infantry.AirDamage;
                        u.BaseAirDamage = u_heavy_infantry.AirDamage;
                        // A positive difference is charged and a negative one refunded, so money
                        // moves by exactly new cost minus old cost.
                        int costDif = u_heavy_infantry.Cost - u.Cost;
                        if (costDif > 0) Turns.currPlayer.RemoveMoney(costDif);
                        else if (costDif < 0) Turns.currPlayer.AddMoney(-costDif);
                        u.Cost = u_heavy_infantry.Cost;
                        // Passes old manpower minus new: with an old cost of 10 and a template
                        // cost of 25, AddManpower receives -15.
                        Turns.currPlayer.AddManpower(u.manpowerCost - u_heavy_infantry.manpowerCost);
                        u.manpowerCost = u_heavy_infantry.manpowerCost;
                        // Clamps whatever survived the full-or-keep step so no current value
                        // exceeds its new maximum.
                        if (u.CurrHP > u.MaxHP) u.CurrHP = u.MaxHP;
                        if (u.CurrAutonomy > u.MaxAutonomy) u.CurrAutonomy = u.MaxAutonomy;
                        if (u.CurrMP > u.MaxMP) u.CurrMP = u.MaxMP;
                        if (u.CurrAmmo > u.MaxAmmo) u.CurrAmmo = u.MaxAmmo;
                        // Special role flags are cleared so the converted unit is plain infantry
                        // whatever it was before.
                        u.IsPoliticalUnit = false;
                        u.IsEliteUnit = false;
                        u.IsCavalry = false;
                        u.IsRecon = false;
                        u.IsEngineers = false;
                        isChanged = true;
                    }
                    else if (u_light_infantry != null
                         && Turns.currPlayer.MoneyAmount - (u_light_infantry.Cost - u.Cost) > 0
                         && Turns.currPlayer.GetAvailableManpower() - (u_light_infantry.manpowerCost - u.manpowerCost) > 0)
                    {
                        u.Name = u_light_infantry.Name;
                        u.Type = u_light_infantry.Type;
                        u.MaxMP = u_light_infantry.MaxMP;
                        u.CurrMP = u_light_infantry.MaxMP;
                        u.BaseMaxMP = u_light_infantry.MaxMP;
                        if (u.CurrHP >= u.MaxHP) u.CurrHP = u_light_infantry.MaxHP;
                        u.MaxHP = u_light_infantry.MaxHP;
                        u.BaseMaxHP = u_light_infantry.MaxHP;
                        if (u.CurrAmmo >= u.MaxAmmo) u.CurrAmmo = u_light_infantry.MaxAmmo;
                        u.MaxAmmo = u_light_infantry.MaxAmmo;
                        if (u.CurrAutonomy >= u.MaxAutonomy) u.CurrAutonomy = u_light_infantry.MaxAutonomy;
                        u.MaxAutonomy = u_light_infantry.MaxAutonomy;
                        u.BaseMaxAutonomy = u_light_infantry.MaxAutonomy;
                        u.SoftDamage = u_light_infantry.SoftDamage;
                        u.BaseSoftDamage = u_light_infantry.SoftDamage;
                        u.HardDamage = u_light_infantry.HardDamage;
                        u.BaseHardDamage = u_light_infantry.HardDamage;
                        u.AirDamage = u_light_infantry.AirDamage;
                        u.BaseAirDamage = u_light_infantry.AirDamage;
                        int costDif = u_light_infantry.Cost - u.Cost;
                        if (costDif > 0) Turns.currPlayer.RemoveMoney(costDif);
                        else if (costDif < 0) Turns.currPlayer.AddMoney(-costDif);
                        u.Cost = u_light_infantry.Cost;
                        Turns.currPlayer.AddManpower(u.manpowerCost - u_light_infantry.manpowerCost);
                        u.manpowerCost = u_light_infantry.manpowerCost;
                        if (u.CurrHP > u.MaxHP) u.CurrHP = u.MaxHP;
                        if (u.CurrAutonomy > u.MaxAutonomy) u.CurrAutonomy = u.MaxAutonomy;
                        if (u.CurrMP > u.MaxMP) u.CurrMP = u.MaxMP;
                        if (u.CurrAmmo > u.MaxAmmo) u.CurrAmmo = u.MaxAmmo;
                        u.IsPoliticalUnit = false;
                        u.IsEliteUnit = false;
                        u.IsCavalry = false;
                        u.IsRecon = false;
                        u.IsEngineers = false;
                        isChanged = true;
                    }
                }
                else if (u_garrison != null)
                {
                    u.Name = u_garrison.Name;
                    u.Type = u_garrison.Type;
                    u.MaxMP = u_garrison.MaxMP;
                    u.CurrMP = u_garrison.MaxMP;
                    u.BaseMaxMP = u_garrison.MaxMP;
                    if (u.CurrHP >= u.MaxHP) u.CurrHP = u_garrison.MaxHP;
                    u.MaxHP = u_garrison.MaxHP;
                    u.BaseMaxHP = u_garrison.MaxHP;
                    if (u.CurrAmmo >= u.MaxAmmo) u.CurrAmmo = u_garrison.MaxAmmo;
                    u.MaxAmmo = u_garrison.MaxAmmo;
                    if (u.CurrAutonomy >= u.MaxAutonomy) u.CurrAutonomy = u_garrison.MaxAutonomy;
                    u.MaxAutonomy = u_garrison.MaxAutonomy;
                    u.BaseMaxAutonomy = u_garrison.MaxAutonomy;
                    u.SoftDamage = u_garrison.SoftDamage;
                    u.BaseSoftDamage = u_garrison.SoftDamage;
                    u.HardDamage = u_garrison.HardDamage;
                    u.BaseHardDamage = u_garrison.HardDamage;
                    u.AirDamage = u_garrison.AirDamage;
                    u.BaseAirDamage = u_garrison.AirDamage;
                    int costDif = u_garrison.Cost - u.Cost;
                    if (costDif > 0) Turns.currPlayer.RemoveMoney(costDif);
                    else if (costDif < 0) Turns.currPlayer.AddMoney(-costDif);
                    u.Cost = u_garrison.Cost;
                    Turns.currPlayer.AddManpower(u.manpowerCost - u_garrison.manpowerCost);
                    u.manpowerCost = u_garrison.manpowerCost;
                    if (u.CurrHP > u.MaxHP) u.CurrHP = u.MaxHP;
                    if (u.CurrAutonomy > u.MaxAutonomy) u.CurrAutonomy = u.MaxAutonomy;
                    if (u.CurrMP > u.MaxMP) u.CurrMP = u.MaxMP;
                    if (u.CurrAmmo > u.MaxAmmo) u.CurrAmmo = u.MaxAmmo;
                    u.IsPoliticalUnit = false;
                    u.IsEliteUnit = false;
                    u.IsCavalry = false;
                    u.IsRecon = false;
                    u.IsEngineers = false;
                    isChanged = true;
                }

                //update UI
                if (isChanged)
                {
                    // The lowercase name cache is refreshed because the name checks here and
                    // elsewhere read it. Price and manpower are recomputed from the new stats
                    // after the money exchange above used the template values.
                    u.CacheUnitNameToLower();
                    u.CalculateAndSetManpowerCost();
                    u.CalculateAndSetUnitPrice();
                    u.unitGO.SetSprite();
                    // The category ID is removed and then reassigned because the unit's type
                    // changed; reassigning without removal would keep the old entry.
                    Turns.currPlayer.RemoveUnitCategoryID(u);
                    Turns.currPlayer.AssignUnitCategoryID(u);
                    u.SetUnitCustomName();

                    // Pushes the rewritten unit to other clients.
                    Turns.instance.Execute_RPC("RPC_SyncUnit", "O", u, true);
                }
            }
        }
    }

    /// <summary>
    /// Estimates how much extra damage enemy units next to p_tile could add when the selected unit
    /// attacks that tile. Boats get 0. Each qualifying neighbour runs GetPotentialDamage against
    /// the selected unit and its resulting FinalDamage is summed.
    /// </summary>
    private int GetPotentialDamageFromAllSupportiveFires(Tile p_tile)
    {
        if (MapGO.selectedUnitGO.unit.FilterType == "FilterBoat") return 0;
        int addedDamage = 0;
        // The selected unit's FinalDamage is saved here and restored before returning, so whatever
        // the simulated calls leave in it does not leak to the caller.
        int finalDamageBak = MapGO.selectedUnitGO.unit.FinalDamage;
        foreach (Tile t in p_tile.neighbours)
        {
            if (t.tileGO.groundUnitGO == null) continue;
            if (t.tileGO.groundUnitGO.unit.CurrAmmo == 0) continue;
            if (t.tileGO.groundUnitGO.unit.IsDropable) continue;
            if (t.tileGO.groundUnitGO.unit.IsOnBoat) continue;
            if (!t.isVisible && !t.tileGO.groundUnitGO.unit.HasAttacked) continue; //if not visible, it means that unit did not attack, and thus, is not revealed
            // Artillery always contributes. Other units count only when an antitank unit faces a
            // selected Tank, or when a boat has Range above 1.
            if (t.tileGO.groundUnitGO.unit.FilterType != "FilterArtillery")
            {
                if (!((MapGO.selectedUnitGO.unit.Type == "Tank" && t.tileGO.groundUnitGO.unit.FilterType == "FilterAntitank")
                    || (t.tileGO.groundUnitGO.unit.Range > 1 && t.tileGO.groundUnitGO.unit.FilterType == "FilterBoat")))
                    continue;
            }
            // Only units at war with the current player add damage.
            if (t.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
            {
                t.tileGO.groundUnitGO.unit.GetPotentialDamage(t.tileGO.groundUnitGO, MapGO.selectedUnitGO, false, true);
                addedDamage += t.tileGO.groundUnitGO.unit.FinalDamage;
            }
        }
        MapGO.selectedUnitGO.unit.FinalDamage = finalDamageBak;
        return addedDamage;
    }

    /// <summary>
    /// Returns true when a non-recon fighter allied with the tile's air unit is adjacent. It
    /// returns false when the tile has no air unit or no such fighter is adjacent.
    /// </summary>
    private bool IsPlaneEscorted(Tile p_tile)
    {
        if (p_tile.AirUnit == null) return false;
        foreach (Tile t in p_tile.neighbours)
        {
            // The alliance check uses the owner of the tile's own air unit, not the current
            // player, so it works for either side's planes.
            if (t.AirUnit != null && t.AirUnit.FilterType == "FilterFighter" && !t.AirUnit.IsRecon && p_tile.AirUnit.OwnerPlayer.IsAlliedWith(t.AirUnit.OwnerPlayer))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Decides whether the selected air unit should attack p_tile given p_ownDamageDealt. Missiles
    /// always may. Each defender adds AirDamage times its HP percentage, rounded.
    /// </summary>
    private bool CanPlaneAttackSafely(Tile p_tile, int p_ownDamageDealt)
    {
        if (MapGO.selectedUnitGO.unit.IsMissile) return true;
        int totalAirDefenses = 0;
        int risksToBeHit = 0;

        // On the target tile: visible, armed enemy AA or boat ground units, plus armed enemy
        // fighters unless it is raining.
        if (p_tile.isVisible)
        {
            if (p_tile.tileGO.groundUnitGO && p_tile.tileGO.groundUnitGO.unit.CurrAmmo > 0
                && (p_tile.tileGO.groundUnitGO.unit.FilterType == "FilterAA" || p_tile.tileGO.groundUnitGO.unit.FilterType == "FilterBoat")
                && p_tile.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                totalAirDefenses += Mathf.RoundToInt(p_tile.tileGO.groundUnitGO.unit.AirDamage * p_tile.tileGO.groundUnitGO.unit.GetHPPercent(true));
            if (!Turns.isRaining && p_tile.tileGO.airUnitGO && p_tile.tileGO.airUnitGO.unit.CurrAmmo > 0 && p_tile.tileGO.airUnitGO.unit.FilterType == "FilterFighter" && p_tile.tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                totalAirDefenses += Mathf.RoundToInt(p_tile.tileGO.airUnitGO.unit.AirDamage * p_tile.tileGO.airUnitGO.unit.GetHPPercent(true));
        }
        // Neighbouring tiles count only when it is not raining and they are visible. AA,
        // destroyers and units named cruiser count unless the player setting disables AA support;
        // enemy fighters count as well.
        foreach (Tile t in p_tile.neighbours)
        {
            if (!Turns.isRaining && t.isVisible)
            {
                if (t.tileGO.groundUnitGO && !PlayerSettings.GetInstance().NoAAsupportDuringAirFight && t.tileGO.groundUnitGO.unit.CurrAmmo > 0
                    && (t.tileGO.groundUnitGO.unit.FilterType == "FilterAA" || t.tileGO.groundUnitGO.unit.IsDestroyer || t.tileGO.groundUnitGO.unit.GetNameToLower().Contains("cruiser"))
                    && t.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                    risksToBeHit += Mathf.RoundToInt(t.tileGO.groundUnitGO.unit.AirDamage * t.tileGO.groundUnitGO.unit.GetHPPercent(true));
                if (t.tileGO.airUnitGO && t.tileGO.airUnitGO.unit.CurrAmmo > 0 && t.tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer && t.tileGO.airUnitGO.unit.FilterType == "FilterFighter")
                    risksToBeHit += Mathf.RoundToInt(t.tileGO.airUnitGO.unit.AirDamage * t.tileGO.airUnitGO.unit.GetHPPercent(true));
            }
        }
        totalAirDefenses += risksToBeHit;
        // No defence means attack; defence at least equal to the plane's current HP means do not
        // attack.
        if (totalAirDefenses <= 0) return true;
        if (totalAirDefenses >= MapGO.selectedUnitGO.unit.CurrHP) return false; //should not do this interception
        bool isThereVpOnTile = p_tile.IsVictoryPoint;
        float p_ownValorFactor = 0.5f;
        // Past the two returns above, defences are always positive, so the factor is 0.2 when
        // neighbours add risk and 0.3 otherwise. It gets +0.1 when winning and +0.1 on a victory
        // point.
        if (totalAirDefenses > 0)
        {
            if (risksToBeHit > 0) p_ownValorFactor = 0.2f;
            else p_ownValorFactor = 0.3f;
        }
        if (_areWeWinning) p_ownValorFactor += 0.1f;
        if (isThereVpOnTile) p_ownValorFactor += 0.1f;
        float ownFactor = (float)p_ownDamageDealt / (float)totalAirDefenses;
        float enemyFactor = (float)totalAirDefenses / (float)MapGO.selectedUnitGO.unit.CurrHP; //risk
        // Example: damage 6, defence 4 on the target only, HP 10, not winning and no victory point
        // gives f = 0.3. Then 6/4*0.3 = 0.45 and 4/10*0.7 = 0.28, and 0.17 >= 0 returns true.
        return ownFactor * p_ownValorFactor - enemyFactor * (1f - p_ownValorFactor) >= 0;
    }

    /// <summary>
    /// Returns true at the first enemy found within p_radius. Hidden tiles are skipped only when
    /// p_useFogOfWar is set, and air units are included only when p_includeAir is set.
    /// </summary>
    private bool AreThereEnemiesAround(TileGO p_tileGO, int p_radius, bool p_includeAir, bool p_useFogOfWar)
    {
        List<Tile> tiles = StaticClass.GetAllTilesInRadiusAround(p_tileGO.tile, p_radius);
        foreach (Tile t in tiles)
        {
            if (p_useFogOfWar && !t.isVisible) continue;
            if (t.tileGO.groundUnitGO != null)
            {
                // Ground units count unless they are mines with no movement, so stationary mines
                // are not treated as threats.
                if (!t.tileGO.groundUnitGO.unit.IsMine || t.tileGO.groundUnitGO.unit.MaxMP > 0)
                {
                    if (t.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                        return true;
                }
            }
            if (p_includeAir && t.tileGO.airUnitGO != null && t.tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer) return true;
        }
        return false;
    }

    /// <summary>
    /// True when any visible tile in range holds a ground unit allied with the current player, not
    /// with p_unit's owner, with the same FilterType as p_unit.
    /// </summary>
    private bool IsThereSimilarUnitAround(Tile p_tile, int p_radius, Unit p_unit)
    {
        List<Tile> tiles = StaticClass.GetAllTilesInRadiusAround(p_tile, p_radius);
        foreach (Tile t in tiles)
        {
            if (!t.isVisible) continue;
            if (t.tileGO.groundUnitGO == null) continue;
            if (!t.tileGO.groundUnitGO.unit.OwnerPlayer.isAlliedWithCurrentPlayer) continue;
            if (t.tileGO.groundUnitGO.unit.FilterType != p_unit.FilterType) continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Looks for a visible enemy unit of exactly type p_type, checking the ground slot before the
    /// air slot on each tile. With the default -1 any match returns true. Otherwise the first match
    /// decides alone: damage 5 against armour 5 gives 0 and returns false without looking further.
    /// </summary>
    private bool IsThereSpecificEnemyUnitAround(Tile p_tile, int p_radius, string p_type, int p_damageValue = -1)
    {
        List<Tile> tiles = StaticClass.GetAllTilesInRadiusAround(p_tile, p_radius);
        foreach (Tile t in tiles)
        {
            if (!t.isVisible) continue;
            if (t.tileGO.groundUnitGO != null)
            {
                if (t.tileGO.groundUnitGO.unit.Type == p_type && t.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                {
                    if (p_damageValue == -1)
                        return true;
                    else
                    {
                        if (p_damageValue - t.tileGO.groundUnitGO.unit.GetArmour() > 0) return true;
                        return false;
                    }
                }
            }
            if (t.tileGO.airUnitGO != null)
            {
                if (t.tileGO.airUnitGO.unit.Type == p_type && t.tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                {
                    if (p_damageValue == -1)
                        return true;
                    else
                    {
                        if (p_damageValue - t.tileGO.airUnitGO.unit.GetArmour() > 0) return true;
                        return false;
                    }
                }
            }
        }
        return false;
    }
}
