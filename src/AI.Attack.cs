using System;
using System.Collections.Generic;
using System.Linq;


using UnityEngine.UI;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using ExitGames.Client.Photon;
using TMPro;

public partial class AI : MonoBehaviour
{
    /// <summary>
    /// Decides whether to open a war on p_country. Check order matters: an existing war returns
    /// true before the historical gate, so historical dates only delay new wars. It reads
    /// _dicOfPlayersAndTheirIncome as it stands, which CalculateIncomeForAllPlayers fills.
    /// </summary>
    bool ShouldWeAttackPlayer(string p_country)
    {
        // cant attack players that don't exist
        if (GameData.GetInstance().FindPlayerByCountry(p_country, out Player playerToAttack) == false)
        { return false; }

        // should attack enemies we are at war with
        if (playerToAttack.isAtWarWithCurrentPlayer) { return true; }
        // cant attack allies
        if (playerToAttack.isAlliedWithCurrentPlayer) { return false; }
        // cant attack countries we've signed truce with
        if (Turns.currPlayer.HasTruceWith(playerToAttack)) { return false; }


        // historical focus: wait for the historical dates before attacking
        if (_isHistoricalFocusON)
        {
            #region NAZI GERMANY
            if (_currPlayerCountry == "Nazi Germany")
            {
                // In this block a date check only blocks. Once the date has passed, the country
                // falls through to the income rule at the end of the method. Countries not listed
                // are never attacked.
                if (p_country == "Denmark") { if (_currDate < new DateTime(1940, 4, 1)) { return false; } }
                else if (p_country == "Norway") { if (_currDate < new DateTime(1940, 5, 1)) { return false; } }
                else if (p_country == "Netherlands") { if (_currDate < new DateTime(1940, 5, 9)) { return false; } }
                else if (p_country == "France" || p_country == "Belgium" || p_country == "Luxembourg") { if (_currDate < new DateTime(1940, 6, 1)) { return false; } }
                else if (p_country == "Great Britain" || p_country == "Canada") { if (_currDate < new DateTime(1941, 4, 2)) { return false; } }
                else if (p_country == "Yugoslavia" || p_country == "Greece") { if (_currDate < new DateTime(1941, 4, 1)) { return false; } }
                else if (p_country == "Soviet Union")
                {
                    // wait for the right date
                    if (_currDate < new DateTime(1941, 6, 22)) { return false; }

                    // The Soviet Union case returns its own test and skips the 1.5x income rule.
                    // The target's income is kept apart from the income of players already at war
                    // with us. Neither total is summed with the other.
                    int total_ally_income = 0;
                    int total_ennemy_income = 0;
                    int total_enemy_country_income = 0;

                    foreach (KeyValuePair<Player, int> item in _dicOfPlayersAndTheirIncome)
                    {
                        // we add their income to our total income
                        if (item.Key.isAlliedWithCurrentPlayer) { total_ally_income += item.Value; }
                        // we add their income to the total income of the ennemy player that we'll attack
                        else if (item.Key.isAtWarWithCurrentPlayer) { total_ennemy_income += item.Value; }
                        else if (item.Key.Country == p_country) { total_enemy_country_income += item.Value; }
                    }

                    // Both comparisons are strict. Example: allies 300, current enemies 250,
                    // target 280 gives an attack. Allies 250 and target 280 do not. With an empty
                    // income dictionary all totals are 0 and this returns false.
                    return total_ally_income > total_enemy_country_income && total_ally_income > total_ennemy_income;
                }
                else if (p_country == "USA") { if (_currDate < new DateTime(1941, 12, 11)) { return false; } }
                else if (p_country == "Vichy France") { if (_currDate < new DateTime(1942, 12, 1)) { return false; } }
                else { return false; }
            }
            #endregion


            #region SOVIET UNION
            else if (_currPlayerCountry == "Soviet Union")
            {
                // Poland, the Baltic states and Iran fall through to the income rule after their
                // date. Finland and Japan/Manchukuo use windows instead.
                if (p_country == "Poland") { if (_currDate < new DateTime(1939, 9, 17)) { return false; } }
                else if (p_country == "Finland") { if ((_currDate >= new DateTime(1939, 11, 30) && (_currDate < new DateTime(1940, 3, 13) || _currDate > new DateTime(1941, 6, 1))) == false) { return false; } }
                else if (p_country == "Lithuania" || p_country == "Estonia" || p_country == "Latvia") { if (_currDate < new DateTime(1940, 6, 1)) { return false; } }
                else if (p_country == "Japan" || p_country == "Manchukuo") { if ((_currDate >= new DateTime(1945, 8, 7) && _currDate < new DateTime(1960, 8, 7)) == false) { return false; } }
                else if (p_country == "Iran") { if (_currDate < new DateTime(1941, 8, 25)) { return false; } }
                else { return false; }
            }
            #endregion


            #region ITALY
            else if (_currPlayerCountry == "Italy")
            {
                // Yugoslavia and Greece return the date test directly, with no income check. Only
                // Vichy France falls through to the income rule.
                if (p_country == "Yugoslavia") { return _currDate >= new DateTime(1941, 4, 1); }
                else if (p_country == "Greece") { return _currDate >= new DateTime(1940, 10, 28); }
                else if (p_country == "Soviet Union")
                {
                    // ally with germans: we can attack USSR if we share the same enemies
                    if (GameData.GetInstance().FindPlayerByCountry("Nazi Germany", out Player germany) &&
                        germany.isAlliedWithCurrentPlayer && germany.Faction == Turns.currPlayer.Faction && germany.IsAtWarWith(playerToAttack))
                    {
                        return true;
                    }

                    return false;
                }
                else if (p_country == "Vichy France") { if (_currDate < new DateTime(1942, 12, 1)) { return false; } }
                else { return false; }
            }
            #endregion


            #region JAPAN
            else if (_currPlayerCountry == "Japan")
            {
                // The listed countries fall through to the income rule once the date is reached.
                // The Soviet Union and any unlisted country are never attacked.
                if (p_country == "Soviet Union") { return false; }
                else if (p_country == "USA" || p_country == "Great Britain" || p_country == "Thailand" || p_country == "British Raj"
                    || p_country == "Australia" || p_country == "New Zealand" || p_country == "Netherlands" || p_country == "Philippines"
                    || p_country == "Mongolia" || p_country == "France" || p_country == "Portugal")
                {
                    if (_currDate < new DateTime(1941, 12, 8)) { return false; }
                }
                else { return false; }
            }
            #endregion


            #region GREAT BRITAIN
            else if (_currPlayerCountry == "Great Britain")
            {
                // Both dates use a strict comparison, so the named day itself still returns false.
                // These results are final and skip the income rule.
                if (p_country == "Iceland") { return _currDate > new DateTime(1940, 5, 10); }
                else if (p_country == "Iraq") { return _currDate > new DateTime(1941, 5, 2); }
                else if (p_country == "Vichy France")
                {
                    // Attack Vichy Frenchies if one of our allies is at war with them, else we wait until
                    foreach (string item in Turns.currPlayer.AlliedPlayers)
                    {
                        // Allies are looked up by name. One ally at war with the target is enough
                        // to attack, whatever the date or income.
                        if (GameData.GetInstance().FindPlayerByName(item, out Player p) && p.IsAtWarWith(playerToAttack))
                        {
                            return true;
                        }
                    }

                    // Without such an ally, the date alone decides. The income rule is never
                    // reached for Vichy France here.
                    if (_currDate >= new DateTime(1944, 6, 1)) { return true; }

                    return false;
                }
                else if (p_country == "Iran") { return false; }
                else { return false; }
            }
            #endregion


            #region USA
            else if (_currPlayerCountry == "USA")
            {
                if (p_country == "Vichy France")
                {
                    // Attack Vichy Frenchies if one of our allies is at war with them, else we wait until
                    foreach (string item in Turns.currPlayer.AlliedPlayers)
                    {
                        if (GameData.GetInstance().FindPlayerByName(item, out Player p) && p.IsAtWarWith(playerToAttack))
                        {
                            return true;
                        }
                    }

                    if (_currDate >= new DateTime(1942, 11, 1)) { return true; }

                    return false;
                }
                else { return false; }
            }
            #endregion


            #region OTHERS
            else
            {
                // ally with germans: we can attack USA/UK if we share the same enemies
                if (GameData.GetInstance().FindPlayerByCountry("Nazi Germany", out Player germany) &&
                    germany.isAlliedWithCurrentPlayer && germany.Faction == Turns.currPlayer.Faction && germany.IsAtWarWith(playerToAttack))
                {
                    // This path has no date check. Any other country, or a Germany that is not in
                    // our faction, gives false, and the income rule is never used.
                    return true;
                }

                return false;
            }
            #endregion
        }

        // Without historical focus, the target's income and the income of everyone already at war
        // with us are summed as one enemy total. Allies must reach 1.5 times that total. Example:
        // allies 300 against enemies 200 attacks, because 300 >= 300. With no income entries, 0 >=
        // 0 makes this true.
        int alliesTotalIncome = 0;
        int enemyTotalIncome = 0;

        foreach (KeyValuePair<Player, int> item in _dicOfPlayersAndTheirIncome)
        {
            // we add their income to our total income
            if (item.Key.isAlliedWithCurrentPlayer) { alliesTotalIncome += item.Value; }
            // we add their income to the total income of the ennemy player that we'll attack
            else if (item.Key.Country == p_country || item.Key.isAtWarWithCurrentPlayer) { enemyTotalIncome += item.Value; }
        }

        // we attack if we are way more stronger than we, or our ennemies
        return (alliesTotalIncome >= (1.5f * enemyTotalIncome));
    }
    /// <summary>
    /// Needs MapGO.selectedUnitGO to be set. The tile's unit owner is used first, then the terrain
    /// owner. It does nothing when both are null.
    /// </summary>
    private void DeclareWarOnCountry(TileGO p_tileGO)
    {
        Player player = p_tileGO.tile.ownerPlayer;
        if (player == null)
        {
            player = p_tileGO.tile.terrainOwner;
            if (player == null)
            { return; }
        }

        // dont attack boats, buildings
        if (MapGO.selectedUnitGO.unit.FilterType == "FilterBoat") { return; }
        else if (MapGO.selectedUnitGO.unit.FilterType == "FilterBuilding") { return; }

        // we are already at war with them
        if (player.isAtWarWithCurrentPlayer) { return; }

        // The historical and income rules run only after the cheap filters above.
        if (ShouldWeAttackPlayer(player.Country) == false) { return; }

        // Sound and message are shown locally. The RPCs further down show them to the other
        // players.
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Declare war"));
        UIManager.ShowRelationshipChangeMessage(_currPlayerCountry, player.Country, LocalizationManager.Translate("relationship-war declaration"));

        // neutral countries pick a faction once they are invaded
        if (player.Faction == "Neutral")
        {
            // same ideology: they stay on their own
            if (player.Ideology == Turns.currPlayer.Ideology && player.Ideology != "Neutral" &&
                (Turns.currPlayer.Faction == "Axis" || Turns.currPlayer.Faction == "Allies" || Turns.currPlayer.Faction == "Communists"))
            { player.ChangeFaction(player.Country, true, true); }
            // otherwise, they join the enemy
            else
            {
                // Communist neutrals attacked by anyone but the Communists always join the
                // Communists. That is why this test comes before the Axis/Allies swap. The
                // ideology branches below are reached only when the attacker is neither Axis nor
                // Allies.
                if (Turns.currPlayer.Faction != "Communists" && player.Ideology == "Communism")
                { player.ChangeFaction("Communists", true, true); }
                else if (Turns.currPlayer.Faction == "Axis") { player.ChangeFaction("Allies", true, true); }
                else if (Turns.currPlayer.Faction == "Allies") { player.ChangeFaction("Axis", true, true); }
                else if (player.Ideology == "Fascism" || player.Ideology == "National Socialism") { player.ChangeFaction("Axis", true, true); }
                else if (player.Ideology == "Democracy") { player.ChangeFaction("Allies", true, true); }
                else if (player.Ideology == "Communism") { player.ChangeFaction("Communists", true, true); }
                else { player.ChangeFaction(player.Country, true, true); }
            }
        }

        // we war them
        Turns.currPlayer.AddWarWith(player, true, true);

        // show the war declaration to the other players
        Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O",
            _currPlayerCountry, player.Country, LocalizationManager.Translate("relationship-war declaration"));

        // play sound effect to show that war was declared
        Turns.instance.Execute_RPC("RPC_PlaySound", "O", 0, 0, "Declare war", "UI");


        // re-create all FOW maps
        MapGO.radarDetections = new HashSet<TileGO>();
        // The detection sets are replaced before fog is placed everywhere.
        MapGO.sonarDetections = new HashSet<TileGO>();

        // The fog covers the whole map first. The three removals below reveal their areas again,
        // so they must come after it.
        MapGO.PlaceFogOfWarEverywhere();

        MapGO.RemoveFogOfWarAroundVictoryPoint();
        MapGO.RemoveFogOfWarAroundUnits();
        MapGO.RemoveBordersFOW();
    }
    /// <summary>
    /// Returns true if at least one visible enemy ground unit in range can be hurt. Mines and
    /// ownerless units are ignored.
    /// </summary>
    bool CanDealDamage()
    {
        if (MapGO.selectedUnitGO.unit.IsCommander || MapGO.selectedUnitGO.unit.IsMine || MapGO.selectedUnitGO.unit.IsSupplyDepot) { return false; }
        if (MapGO.selectedUnitGO.unit.IsParatrooper && MapGO.selectedUnitGO.unit.IsDropable) { return false; }

        int unitRange = MapGO.selectedUnitGO.unit.Range;
        // A unit carried on a boat can only reach adjacent tiles, whatever its own range.
        if (MapGO.selectedUnitGO.unit.IsOnBoat) { unitRange = 1; }

        bool isArtillery = MapGO.selectedUnitGO.unit.FilterType == "FilterArtillery";

        List<Tile> potentialTargetTiles = StaticClass.GetAllTilesInRadiusAround(
            MapGO.selectedUnitGO.tileGO.tile,
            unitRange).ToList();

        foreach (Tile currTargetTile in potentialTargetTiles)
        {
            if (currTargetTile.isVisible == false) { continue; }
            if (currTargetTile.tileGO.groundUnitGO == null) { continue; }
            if (currTargetTile.tileGO.groundUnitGO.unit.IsMine) { continue; }
            if (currTargetTile.tileGO.groundUnitGO.unit.OwnerPlayer == null) { continue; }
            if (currTargetTile.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer == false) { continue; }

            // The return value is ignored. The check below reads FinalDamage, which this call
            // leaves on the selected unit.
            MapGO.selectedUnitGO.unit.GetPotentialDamage(
                MapGO.selectedUnitGO, 
                currTargetTile.tileGO.groundUnitGO,
                false, false);

            // artillery pieces can target any enemies without actually doing any damage
            if (MapGO.selectedUnitGO.unit.FinalDamage > 0 || isArtillery) { return true; }
        }

        return false;
    }
    /// <summary>
    /// Picks a target for the selected unit and sets MapGO.clickedTile and targetedUnitGO. The
    /// flags and clickedTile are reset first, so every early return leaves "no attack".
    /// </summary>
    void CheckForAttack()
    {
        _attacking = false;
        needsToWaitExtraTime = false;
        MapGO.clickedTile = null;

        // we cant select a unit or we have already attacked
        if (MapGO.selectedUnitGO == null
         || MapGO.selectedUnitGO.unit.HasAttacked
         || MapGO.selectedUnitGO.unit.ActionPoints <= 0
         || MapGO.selectedUnitGO.unit.IsReserve
         || MapGO.selectedUnitGO.unit.CurrAmmo == 0
         || MapGO.selectedUnitGO.unit.IsSupplyShip
         || MapGO.selectedUnitGO.unit.Range <= 0) { return; }


        // update our stuff: 
        MapGO.selectedUnitGO.ShowPotentialTargets();

        // reset the previous predictions
        _dicOfDamagePerUnit.Clear();
        // Predictions rely on GetPotentialDamage writing FinalDamage onto the unit it is called
        // on. The retaliation calls set the target's FinalDamage, which the sorting below reads.
        _listOfUnitsWeCanKill.Clear();



        // for all tiles with their states
        foreach (GameObject currGAmeObject in MapGO.listOfTargetedUnit)
        {
            TileGO tileGO = currGAmeObject.GetComponent<TileGO>();

            #region -------------- AIR DEFENSE
            // air defense
            if (MapGO.selectedUnitGO.unit.FilterType == "FilterAA" ||
                MapGO.selectedUnitGO.unit.FilterType == "FilterFighter" ||
                MapGO.selectedUnitGO.unit.FilterType == "FilterCAS")
            {
                if (tileGO.airUnitGO != null && tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                {
                    int currDamageDone = MapGO.selectedUnitGO.unit.GetPotentialDamage(MapGO.selectedUnitGO, tileGO.airUnitGO, false, false);

                    // planes only attack when it's safe
                    if (MapGO.selectedUnitGO.unit.Type != "Plane" || CanPlaneAttackSafely(tileGO.tile, currDamageDone))
                    {
                        // The same unit can be reached from more than one targeted tile.
                        // Dictionary.Add would throw on the duplicate, so the first damage value
                        // is kept. The kill list may still hold the unit twice.
                        if (_dicOfDamagePerUnit.ContainsKey(tileGO.airUnitGO) == false)
                        { _dicOfDamagePerUnit.Add(tileGO.airUnitGO, currDamageDone); }

                        // if we can destroy the plane, we add it to the list of units we can kill
                        if (tileGO.airUnitGO.unit.CurrHP - currDamageDone <= 0)
                        {
                            _listOfUnitsWeCanKill.Add(tileGO.airUnitGO);
                        }
                    }
                }
            }
            #endregion


            #region -------------- PLANES
            // Planes weigh ground targets only on their own tile. AA, fighter and CAS planes still
            // weigh air units on every targeted tile in the block above. Non-plane units use the
            // else branch on every tile.
            if (MapGO.selectedUnitGO.unit.Type == "Plane")
            {
                // attack the tile we are on
                if (tileGO.gameObject == MapGO.selectedUnitGO.tileGO.gameObject)
                {
                    // we can bombard something on selected tile
                    if ((MapGO.selectedUnitGO.unit.IsRecon == false && MapGO.selectedUnitGO.unit.FilterType == "FilterBomber") ||
                        // missiles target tiles that produce money
                        (MapGO.selectedUnitGO.unit.IsMissile &&
                        tileGO.tile.MoneyProductionPerTurn > 0 && tileGO.tile.NumberOfTurnsAtLowProd == 0))
                    {
                        if (MapGO.selectedUnitGO.tileGO.groundUnitGO != null &&
                            MapGO.selectedUnitGO.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                        {
                            // A bomber or missile on its tile gets a provisional target here. It
                            // is replaced if a target is chosen later.
                            MapGO.selectedUnitGO.targetedUnitGO = MapGO.selectedUnitGO.tileGO.groundUnitGO;
                            MapGO.selectedUnitGO.unit.GetPotentialDamage(MapGO.selectedUnitGO, MapGO.selectedUnitGO.targetedUnitGO, false, false);
                            MapGO.selectedUnitGO.targetedUnitGO.unit.GetPotentialDamage(MapGO.selectedUnitGO.targetedUnitGO, MapGO.selectedUnitGO, true, false);
                        }
                    }

                    // conventional attack on the ground unit
                    if (tileGO.groundUnitGO != null && tileGO.groundUnitGO.unit.IsMine == false &&
                        tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                    {
                        // predict the damages done
                        int currDamageDone = MapGO.selectedUnitGO.unit.GetPotentialDamage(MapGO.selectedUnitGO, tileGO.groundUnitGO, false, false);

                        // plane will never attack when it's just a waste of plane
                        if (CanPlaneAttackSafely(tileGO.tile, currDamageDone) == false) { continue; }

                        if (_dicOfDamagePerUnit.ContainsKey(tileGO.groundUnitGO) == false)
                        { _dicOfDamagePerUnit.Add(tileGO.groundUnitGO, currDamageDone); }

                        // if we can destroy the unit, we add it to the list of units we can kill
                        if (tileGO.groundUnitGO.unit.CurrHP - currDamageDone <= 0)
                        {
                            _listOfUnitsWeCanKill.Add(tileGO.groundUnitGO);
                        }
                    }
                }
            }
            #endregion


            #region -------------- OTHERS
            // others
            else
            {
                if (tileGO.groundUnitGO != null && tileGO.groundUnitGO.unit.IsMine == false &&
                    tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                {
                    // predict the damages and retaliation damages done
                    int currDamageDone =
                        MapGO.selectedUnitGO.unit.GetPotentialDamage(MapGO.selectedUnitGO, tileGO.groundUnitGO, false, false);
                    tileGO.groundUnitGO.unit.GetPotentialDamage(tileGO.groundUnitGO, MapGO.selectedUnitGO, true, false);

                    if (_dicOfDamagePerUnit.ContainsKey(tileGO.groundUnitGO) == false)
                    { _dicOfDamagePerUnit.Add(tileGO.groundUnitGO, currDamageDone); }

                    // if we can destroy the unit, we add it to the list of units we can kill
                    if (tileGO.groundUnitGO.unit.CurrHP - MapGO.selectedUnitGO.unit.FinalDamage <= 0)
                    {
                        _listOfUnitsWeCanKill.Add(tileGO.groundUnitGO);
                    }
                }
            }
            #endregion
        }

        // if there's no one: leave
        if (_dicOfDamagePerUnit.Count == 0) { return; }

        // if we can destroy something, we attack it: try to kill the most expensive units
        if (_listOfUnitsWeCanKill.Count > 0)
        {
            // The most expensive killable unit is chosen. OrderByDescending is stable, so ties
            // keep the order in which the units were found.
            _listOfUnitsWeCanKill = _listOfUnitsWeCanKill.OrderByDescending(x => x.unit.Cost).ToList();
            MapGO.clickedTile = _listOfUnitsWeCanKill.ElementAt(0).tileGO;
            MapGO.selectedUnitGO.targetedUnitGO = _listOfUnitsWeCanKill.ElementAt(0);
        }
        // else, we choose a tile that gives us the best winrate
        else
        {
            // bombardment enemy unit adjacent to one of our allies on a victory point
            if (MapGO.selectedUnitGO.unit.FilterType == "FilterArtillery" ||
                MapGO.selectedUnitGO.unit.FilterType == "FilterBoat" ||
                MapGO.selectedUnitGO.unit.FilterType == "FilterCAS" ||
                MapGO.selectedUnitGO.unit.FilterType == "FilterBomber")
            {
                // Looks for any enemy on a victory point that has one of our allies next to it.
                bool unitOnVictoryPointWithAllyNeighbourExists = false;
                foreach (KeyValuePair<UnitGO, int> item in _dicOfDamagePerUnit)
                {
                    if (item.Key.tileGO.tile.IsVictoryPoint)
                    {
                        foreach (Tile targetNeighbour in item.Key.tileGO.tile.neighbours)
                        {
                            if (targetNeighbour.GroundUnit != null &&
                                targetNeighbour.GroundUnit.OwnerPlayer.isAlliedWithCurrentPlayer)
                            {
                                unitOnVictoryPointWithAllyNeighbourExists = true;
                                break;
                            }
                        }
                    }

                    if (unitOnVictoryPointWithAllyNeighbourExists) { break; }
                }

                // sort by priority: victory point first, then damage done
                if (unitOnVictoryPointWithAllyNeighbourExists)
                {
                    // When such a unit exists, every victory-point target is sorted ahead of the
                    // rest, not only the ones with an allied neighbour. The loop below reads
                    // entries with ElementAt(i), so it depends on the rebuilt dictionary
                    // enumerating in the order it was built.
                    _dicOfDamagePerUnit = _dicOfDamagePerUnit
                        .OrderByDescending(x => x.Key.tileGO.tile.IsVictoryPoint)
                        .ThenByDescending(x => x.Value)
                        .ToDictionary(x => x.Key, x => x.Value);
                }
                else
                {
                    _dicOfDamagePerUnit = _dicOfDamagePerUnit
                        .OrderByDescending(x => x.Value)
                        .ToDictionary(x => x.Key, x => x.Value);
                }
            }
            // sort by biggest attack first, then by lower dmg recieved
            else
            {
                // Highest damage comes first. Ties go to the target with the lowest retaliation,
                // taken from FinalDamage set during the scan.
                _dicOfDamagePerUnit = _dicOfDamagePerUnit
                    .OrderByDescending(x => x.Value)
                    .ThenBy(x => x.Key.unit.FinalDamage)
                    .ToDictionary(x => x.Key, x => x.Value);



                // so if we can't really damage the enemy, we don't attack
                if (_dicOfDamagePerUnit.ElementAt(0).Value == 0) { return; }
            }



            // So, for each unit
            // if we recieve more damage than we do, we don't attack
            // if the enemy is a victory point, we prefer attacking it

            int itemCount = _dicOfDamagePerUnit.Count();
            // The first target in sorted order that passes every check is taken. Nothing after
            // that is weighed.
            for (int i = 0; i < itemCount; i++)
            {
                // This call must come before the += below. It sets the target's FinalDamage, and
                // supportive fire from surrounding units is then added to it.
                _dicOfDamagePerUnit.ElementAt(i).Key.unit
                    .GetPotentialDamage(_dicOfDamagePerUnit.ElementAt(i).Key, MapGO.selectedUnitGO,
                    true, false);

                _dicOfDamagePerUnit.ElementAt(i).Key.unit.FinalDamage += GetPotentialDamageFromAllSupportiveFires(_dicOfDamagePerUnit.ElementAt(i).Key.tileGO.tile);



                bool tileIsVictoryPoint = _dicOfDamagePerUnit.ElementAt(i).Key.tileGO.tile.IsVictoryPoint;
                // this value determines how aggressive the AI will be
                // the less it is, the more the AI will attack conventionnal untis and kill HQ
                // the more it is, the more the AI will attack VP, expand, to win by higher VP income
                float currWinRate = 0.5f;
                if (tileIsVictoryPoint)
                {
                    if (_areWeWinning) { currWinRate += 0.45f; }
                    else { currWinRate += 0.35f; }
                }
                else
                {
                    if (_areWeWinning) { currWinRate += 0.3f; }
                    else { currWinRate += 0.1f; }
                }

                // we are less eager to attack from a victory point or a trench
                if (MapGO.selectedUnitGO.tileGO.tile.IsVictoryPoint || MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.TRENCH)
                {
                    currWinRate -= 0.1f;

                    // even less if we stand on a primary objective
                    if (MapGO.selectedUnitGO.tileGO.tile.PrimaryObjective)
                    {
                        currWinRate -= 0.1f;
                    }
                }

                float dmgRatioFromMyAttack = _dicOfDamagePerUnit.ElementAt(i).Value / (float)_dicOfDamagePerUnit.ElementAt(i).Key.unit.CurrHP;
                float dmgRatioFromTheirAttack = _dicOfDamagePerUnit.ElementAt(i).Key.unit.FinalDamage / (float)MapGO.selectedUnitGO.unit.CurrHP;

                // Example: not winning, non-victory-point target, attacker on open ground gives
                // currWinRate 0.6. Dealing 6 to a unit with 10 HP (0.6), while taking 4 out of our
                // 8 HP (0.5), scores 0.6*0.6 - 0.5*0.4 = 0.16. That is above 0, so we attack.
                float winRate = dmgRatioFromMyAttack * currWinRate - dmgRatioFromTheirAttack * (1f - currWinRate);

                // dont lose the unit holding our victory point
                if (_dicOfDamagePerUnit.ElementAt(i).Key.unit.Type != "Plane")
                {
                    // A unit standing on a victory point never takes a fight whose retaliation
                    // would kill it, except against planes.
                    if (MapGO.selectedUnitGO.tileGO.tile.IsVictoryPoint)
                    {
                        if (dmgRatioFromTheirAttack >= 1f) { continue; }
                    }
                }

                // bad target
                if (winRate <= 0f)
                {
                    continue;
                }

                // we would die without destroying the target
                if (dmgRatioFromMyAttack < 1f && dmgRatioFromTheirAttack >= 1f)
                {
                    continue;
                }

                // A null clickedTile after the loop means every candidate was rejected.
                MapGO.clickedTile = _dicOfDamagePerUnit.ElementAt(i).Key.tileGO;
                MapGO.selectedUnitGO.targetedUnitGO = _dicOfDamagePerUnit.ElementAt(i).Key;

                break;
            }

            // if we dont find any good targets: we leave
            if (MapGO.clickedTile == null || MapGO.selectedUnitGO.targetedUnitGO == null)
            { return; }
        }

        // we show we'll attack as well
        _attacking = true;
        // _attacking is set before DoResupply(true) is called.
        DoResupply(true);

        // predict the damages and retaliation damages done
        MapGO.selectedUnitGO.unit.GetPotentialDamage(MapGO.selectedUnitGO, MapGO.selectedUnitGO.targetedUnitGO, false, false);
        // The final prediction rewrites FinalDamage on both units. This replaces the loop's value
        // for the target, which had included supportive fire.
        MapGO.selectedUnitGO.targetedUnitGO.unit.GetPotentialDamage(MapGO.selectedUnitGO.targetedUnitGO, MapGO.selectedUnitGO, true, false);
    }
    /// <summary>
    /// Minor players and the first turn never send money. The income table is rebuilt first,
    /// because the lookups below need the current player's entry.
    /// </summary>
    void SendMoneyToAllies()
    {
        if (_isMinorPlaying) { return; }
        // first turn we don't send, in case of starting money
        if (_currentTurnCount <= 1) { return; }
        // no allies
        if (Turns.currPlayer.AlliedPlayers.Count == 0) { return; }
        CalculateIncomeForAllPlayers();

        int numberOfAlliesInNeed = 0;
        // Only money above our own base income can be given, capped at one base income. Example:
        // 500 money and base income 200 gives 300, capped to 200.
        int maxMoneyToSupport = Mathf.Max(0, Turns.currPlayer.MoneyAmount - _dicOfPlayersAndTheirIncome[Turns.currPlayer]);
        if (maxMoneyToSupport <= 0) { return; }
        if (maxMoneyToSupport > Turns.currPlayer.baseIncome) { maxMoneyToSupport = Turns.currPlayer.baseIncome; }

        // count amount of poplayers in need
        foreach (KeyValuePair<Player, int> item in _dicOfPlayersAndTheirIncome)
        {
            if (item.Key.isAlliedWithCurrentPlayer == false) { continue; }
            // An ally is "in need" when it holds less than half of its base income.
            if (item.Key.MoneyAmount >= item.Value * 0.5f) { continue; }

            numberOfAlliesInNeed++;
        }
        // we stop if nobody is in need
        if (numberOfAlliesInNeed == 0) { return; }
        // Integer division splits the amount evenly. Example: 200 among 3 allies gives 66 each.
        // Shares under 10 cancel every transfer.
        int moneyPerAlly = maxMoneyToSupport / numberOfAlliesInNeed;
        if (moneyPerAlly < 10) { return; }


        // we send them equal parts of our income
        foreach (KeyValuePair<Player, int> item in _dicOfPlayersAndTheirIncome)
        {
            if (item.Key.isAlliedWithCurrentPlayer == false) { continue; }
            // skip:we dont help those who dont need them
            if (item.Key.MoneyAmount >= item.Value * 0.5f) { continue; }

            // No ally receives more than its own base income, and no gift goes below 0.
            int moneyGiven = Mathf.Clamp(moneyPerAlly, 0, _dicOfPlayersAndTheirIncome[item.Key]);
            Notification newNotif = new Notification(NotificationTypes.MONEY_TRANSFER,
                item.Key.Name, 0, 0, string.Empty, true);
            newNotif.Amount = moneyGiven;
            newNotif.SenderName = Turns.currPlayer.Name;

            item.Key.AddMoney(moneyGiven, true);
            Turns.currPlayer.RemoveMoney(moneyGiven, true);
        }
    }
    /// <summary>
    /// Rebuilds the income table and the terrain statistics. Clear comes first because Add would
    /// throw on a player already in the table. The table stores baseIncome, while _our_production
    /// takes turnIncome.
    /// </summary>
    void CalculateIncomeForAllPlayers()
    {
        _numberOfRivers = 0;
        _numberOfSeaTiles = 0;
        _numberOfDesertTiles = 0;
        _numberOfForestTiles = 0;
        _numberOfHillsAndMountains = 0;
        _dicOfPlayersAndTheirIncome.Clear();
        _our_production = 0;

        foreach (Player item in GameData.GetInstance().listOfPlayers)
        {
            item.CalculateTurnIncome();
            _dicOfPlayersAndTheirIncome.Add(item, item.baseIncome);

            if (item == Turns.currPlayer)
            {
                _our_production = item.turnIncome;
            }
        }

        for (short x = 0; x < _mapSizeX; x++)
        {
            for (short y = 0; y < _mapSizeY; y++)
            {
                // Desert is a season, so it is counted apart from tile type. A desert forest
                // counts in both. The type counts are exclusive.
                if (_tiles[x, y].enumSeason == TileSeason.DESERT) { _numberOfDesertTiles++; }

                if (_tiles[x, y].enumType == TileTypes.FOREST) { _numberOfForestTiles++; }
                else if (_tiles[x, y].enumType == TileTypes.HILL ||
                    _tiles[x, y].enumType == TileTypes.MOUNTAIN) { _numberOfHillsAndMountains++; }
                else if (_tiles[x, y].enumType == TileTypes.SEA) { _numberOfSeaTiles++; }
                else if (_tiles[x, y].enumType == TileTypes.RIVER) { _numberOfRivers++; }
            }
        }

        // These are percentages from 0 to 100 of _totalMapSize. Example: 40 forest tiles out of
        // 400 gives 10.
        _forestPercentage = _numberOfForestTiles / ((float)_totalMapSize);
        _seaTilesPercentage = _numberOfSeaTiles / ((float)_totalMapSize);
        _desertTilesPercentage = _numberOfDesertTiles / ((float)_totalMapSize);
        _hillAndMountainsPercentage = _numberOfHillsAndMountains / ((float)_totalMapSize);

        _forestPercentage *= 100f;
        _seaTilesPercentage *= 100f;
        _desertTilesPercentage *= 100f;
        _hillAndMountainsPercentage *= 100f;
    }
}
