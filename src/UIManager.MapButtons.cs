/*
 * Handles map-screen button actions for the UI: drawing and clearing waypoint markers, switching
 * the visibility of units, building icons and stacked air/ground units, and commands for the
 * selected unit such as undoing a move, renaming, sleeping and blowing up or repairing bridges.
 * Most methods read the turn state in Turns.currPlayer and the selection in MapGO.selectedUnitGO,
 * and change tiles taken from GameData's map TilesTable. Before drawing, both waypoint methods
 * clear waypointsParent through DeleteAllWaypoints. _isShowingAllWaypoints records whether the
 * all-units view is on screen, so repeated ShowAllWaypoints calls are skipped until ShowWaypoints
 * resets it. Local changes to units and tiles, as in Undo and BlowUpRepairBridge, are followed by
 * Turns.instance.Execute_RPC calls that send the new state out.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SoundManager;

public partial class UIManager : MonoBehaviour
{
    public void HideTooltip()
    {
        tooltip.SetActive(false);
    }

    public void RefreshTechTreeNotification()
    {
        // The badge is only a candidate when the tech tree setting is on, a current player exists,
        // that player is human and has research points left; in every other case it is switched
        // off.
        if (PlayerSettings.GetInstance().TechTree && Turns.currPlayer != null && !Turns.currPlayer.IsComputer && Turns.currPlayer.NumberOfAvailableResearchPoints > 0)
        {
            // In realtime multiplayer every client shares the same current player, so the badge is
            // shown only on the client whose Username matches that player's Nickname, and only
            // while some unit is still unresearched.
            if (StaticClass.IsRealtimeMultiplayer())
            {
                if (Turns.currPlayer.Nickname == PlayerSettings.GetInstance().Username && !Turns.currPlayer.HasResearchedAllUnits())
                {
                    research_Notification.SetActive(true);
                }
                else
                {
                    research_Notification.SetActive(false);
                }
            }
            else if (!Turns.currPlayer.HasResearchedAllUnits())
            {
                research_Notification.SetActive(true);
            }
        }
        else
        {
            research_Notification.SetActive(false);
        }
    }

    public void ShowAllWaypoints()
    {
        // Waypoints are drawn only for a human player's units.
        if (Turns.currPlayer.IsComputer)
        {
            return;
        }
        // The flag stops the markers from being rebuilt when the all-units view is already shown.
        // ShowWaypoints clears it, so the next call after a single-unit view redraws everything.
        if (_isShowingAllWaypoints)
        {
            return;
        }
        _isShowingAllWaypoints = true;
        // Old markers and lines are removed first so that each unit's route appears only once.
        instance.DeleteAllWaypoints();
        for (int i = 0; i < Turns.currPlayer.ListOfUnits.Count; i++)
        {
            //is backup for player that doesn't have Waypoints
            if (Turns.currPlayer.ListOfUnits[i].Waypoints == null)
            {
                // A freshly created list is empty, so nothing is drawn for this unit in this pass.
                Turns.currPlayer.ListOfUnits[i].Waypoints = new List<int[]>();
            }
            else if (Turns.currPlayer.ListOfUnits[i].Waypoints.Count != 0)
            {
                // Units in reserve or without a map object have no tile to start a line from, so
                // they are skipped.
                if (Turns.currPlayer.ListOfUnits[i].IsReserve || !Turns.currPlayer.ListOfUnits[i].unitGO)
                {
                    continue;
                }
                // Each waypoint is an int[] whose index 0 is the tile's X and index 1 its Y in
                // TilesTable. For example, waypoints (3,4) then (5,6) give marker "1" on tile
                // (3,4) and marker "2" on tile (5,6). They also give one line from the unit's tile
                // to (3,4) and another from (3,4) to (5,6).
                for (int j = 0; j < Turns.currPlayer.ListOfUnits[i].Waypoints.Count; j++)
                {
                    GameObject waypoint = Instantiate(Resources.Load<GameObject>("Prefabs/Waypoint"), waypointsParent);
                    waypoint.GetComponentInChildren<TextMeshPro>().text = (j + 1).ToString();
                    waypoint.transform.position = GameData.GetInstance().map.TilesTable[Turns.currPlayer.ListOfUnits[i].Waypoints[j][0], Turns.currPlayer.ListOfUnits[i].Waypoints[j][1]].tileGO.transform.position;
                    // The marker is moved to z = -6 and keeps the tile's x and y. The line ends
                    // below keep the tile's own z.
                    waypoint.transform.position = new Vector3(waypoint.transform.position.x, waypoint.transform.position.y, -6);
                    LineRenderer newLine = Instantiate(Resources.Load<GameObject>("Line"), waypointsParent).GetComponent<LineRenderer>();
                    newLine.startColor = Color.white;
                    newLine.endColor = Color.white;
                    // The first segment starts at the unit's current tile. Each later segment
                    // starts at the previous waypoint.
                    if (j == 0)
                    {
                        newLine.transform.position = Turns.currPlayer.ListOfUnits[i].unitGO.tileGO.transform.position;
                        newLine.SetPosition(0, Turns.currPlayer.ListOfUnits[i].unitGO.tileGO.transform.position);
                        newLine.SetPosition(1, GameData.GetInstance().map.TilesTable[Turns.currPlayer.ListOfUnits[i].Waypoints[j][0], Turns.currPlayer.ListOfUnits[i].Waypoints[j][1]].tileGO.transform.position);
                    }
                    else
                    {
                        newLine.transform.position = GameData.GetInstance().map.TilesTable[Turns.currPlayer.ListOfUnits[i].Waypoints[j - 1][0], Turns.currPlayer.ListOfUnits[i].Waypoints[j - 1][1]].tileGO.transform.position;
                        newLine.SetPosition(0, GameData.GetInstance().map.TilesTable[Turns.currPlayer.ListOfUnits[i].Waypoints[j - 1][0], Turns.currPlayer.ListOfUnits[i].Waypoints[j - 1][1]].tileGO.transform.position);
                        newLine.SetPosition(1, GameData.GetInstance().map.TilesTable[Turns.currPlayer.ListOfUnits[i].Waypoints[j][0], Turns.currPlayer.ListOfUnits[i].Waypoints[j][1]].tileGO.transform.position);
                    }
                }
            }
        }
    }
    public void ShowWaypoints(Unit p_unit)
    {
        // A null list is replaced with an empty one, so later code can read Count without a null
        // check.
        if (p_unit.Waypoints == null)
        {
            p_unit.Waypoints = new List<int[]>();
        }
        // Clearing also hides the all-units view. Resetting the flag lets ShowAllWaypoints draw
        // again later.
        instance.DeleteAllWaypoints();
        _isShowingAllWaypoints = false;
        if (p_unit.Waypoints.Count == 0)
        {
            return;
        }

        // A reserve unit, or one with no map object, has no start tile, so the old markers are
        // cleared and nothing new is drawn.
        if (p_unit.IsReserve || !p_unit.unitGO)
        {
            return;
        }

        // This is the same drawing as in ShowAllWaypoints for a single unit: numbered markers at z
        // = -6, and lines that run from the unit's tile through each waypoint in order.
        for (int i = 0; i < p_unit.Waypoints.Count; i++)
        {
            GameObject waypoint = Instantiate(Resources.Load<GameObject>("Prefabs/Waypoint"), waypointsParent);
            waypoint.GetComponentInChildren<TextMeshPro>().text = (i + 1).ToString();
            waypoint.transform.position = GameData.GetInstance().map.TilesTable[p_unit.Waypoints[i][0], p_unit.Waypoints[i][1]].tileGO.transform.position;
            waypoint.transform.position = new Vector3(waypoint.transform.position.x, waypoint.transform.position.y, -6);

            LineRenderer newLine = Instantiate(Resources.Load<GameObject>("Line"), waypointsParent).GetComponent<LineRenderer>();
            newLine.startColor = Color.white;
            newLine.endColor = Color.white;
            if (i == 0)
            {
                newLine.transform.position = p_unit.unitGO.tileGO.transform.position;
                newLine.SetPosition(0, p_unit.unitGO.tileGO.transform.position);
                newLine.SetPosition(1, GameData.GetInstance().map.TilesTable[p_unit.Waypoints[i][0], p_unit.Waypoints[i][1]].tileGO.transform.position);
            }
            else
            {
                newLine.transform.position = GameData.GetInstance().map.TilesTable[p_unit.Waypoints[i - 1][0], p_unit.Waypoints[i - 1][1]].tileGO.transform.position;
                newLine.SetPosition(0, GameData.GetInstance().map.TilesTable[p_unit.Waypoints[i - 1][0], p_unit.Waypoints[i - 1][1]].tileGO.transform.position);
                newLine.SetPosition(1, GameData.GetInstance().map.TilesTable[p_unit.Waypoints[i][0], p_unit.Waypoints[i][1]].tileGO.transform.position);
            }
        }
    }
    public void DeleteAllWaypoints()
    {
        // The true argument includes inactive children. GetComponentsInChildren also returns
        // waypointsParent's own Transform, so the check below keeps the container alive.
        foreach (Transform child in waypointsParent.GetComponentsInChildren<Transform>(true))
        {
            if (child != waypointsParent)
            {
                // Destroying a marker also takes its nested children with it. The list was
                // gathered before any new markers were made, so markers created later in the same
                // frame are not touched.
                Destroy(child.gameObject);
            }
        }
    }
    IEnumerator ShowHidePausePanel()
    {
        // No fade is played in realtime multiplayer.
        if (StaticClass.IsRealtimeMultiplayer())
        {
            yield break;
        }
        // The fade lasts 0.13 seconds. For example, at t = 0.065 the normalized time is 0.5, and
        // the image is white at half alpha.
        float duration = 0.13f;

        Color startColor = new Color(1, 1, 1, 0);
        Color endColor = new Color(1, 1, 1, 1);

        // If time is running normally, the image is activated and faded in. Otherwise it is faded
        // out and then deactivated.
        if (Time.timeScale == 1)
        {
            pause_image.gameObject.SetActive(true);
            // The loop steps with unscaledDeltaTime, so the fade still advances while
            // Time.timeScale is 0.
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                float normalizedTime = t / duration;

                pause_image.color = Color.Lerp(startColor, endColor, normalizedTime);

                yield return null;
            }
            // The final colour is set after the loop because the last step usually stops short of
            // a normalized time of 1.
            pause_image.color = endColor;
        }
        else
        {
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                float normalizedTime = t / duration;

                pause_image.color = Color.Lerp(endColor, startColor, normalizedTime);

                yield return null;
            }
            pause_image.color = startColor;
            pause_image.gameObject.SetActive(false);
        }
    }
    public void SHowHideAllUnitsButton()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The new state is the opposite of the units container's current active state.
        ShowHideAllUnits(!unitsParent.gameObject.activeSelf);
    }
    public void ShowHideAllUnits(bool p_show)
    {
        // The request is ignored during a computer turn, while the selected unit is still moving,
        // or when the container is already in the requested state.
        if (Turns.currPlayer.IsComputer)
        {
            return;
        }
        if (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO.isMoving)
        {
            return;
        }
        if (unitsParent.gameObject.activeSelf == p_show)
        {
            return;
        }

        unitsParent.gameObject.SetActive(p_show);
    }
    public void RefreshCoreUnits()
    {
        // Core-unit counters apply only to campaign maps with a human player, and are not updated
        // in the editor.
        if (MainMenu.isEditor)
        {
            return;
        }
        if (!GameData.GetInstance().map.IsCampaign || Turns.humanPlayer == null)
        {
            return;
        }
        // The label reads current over maximum, for example "5 / 12". The second label puts the
        // translated caption in front of the same figures.
        coreUnit_Text.text = Turns.humanPlayer.CountCurrCoreUnits().ToString() + " / " + StaticClass.GetMaxCoreUnitsNumber(Turns.humanPlayer).ToString();
        coreUnit2_Text.text = LocalizationManager.Translate("txt-core units") + Turns.humanPlayer.CountCurrCoreUnits().ToString() + " / " + StaticClass.GetMaxCoreUnitsNumber(Turns.humanPlayer).ToString();
    }
    public void ShowHideAllIconsForBuildings()
    {
        // The flag is flipped first, and every matching icon is then set to the new value.
        _showBuildingsIcons = !_showBuildingsIcons;
        int sizeX = GameData.GetInstance().map.SizeX;
        int sizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;
        // zOffset falls by 0.001 per icon, and the icon's z is -10 - zOffset. The first icon sits
        // at -10, the second at -9.999 and the third at -9.998, so no two icons share a depth.
        float zOffset = 0.0f;

        for (short i = 0; i < sizeX; i++)
        {
            for (short j = 0; j < sizeY; j++)
            {
                // Icons are given to every bridge tile, and to victory-point tiles that are
                // airports, harbours, factories, refineries or cities.
                if (tilesTable[i, j].Bridge || (tilesTable[i, j].IsVictoryPoint &&
                    (tilesTable[i, j].enumType == TileTypes.AIRPORT || tilesTable[i, j].enumType == TileTypes.HARBOUR || tilesTable[i, j].enumType == TileTypes.FACTORY ||
                    tilesTable[i, j].enumType == TileTypes.REFINERY || tilesTable[i, j].enumType == TileTypes.CITY)))
                {
                    // An icon is created only once per tile, positioned 3 units above the tile,
                    // and left inactive. Later calls reuse it and only change its sprite and
                    // visibility.
                    if (tilesTable[i, j].tileGO.buildingIcon == null)
                    {
                        tilesTable[i, j].tileGO.buildingIcon = Instantiate(buildingIconPrefab, tilesTable[i, j].tileGO.gameObject.transform);
                        tilesTable[i, j].tileGO.buildingIcon.transform.position = new Vector3(tilesTable[i, j].tileGO.transform.position.x, tilesTable[i, j].tileGO.transform.position.y + 3f, -10f - zOffset);
                        tilesTable[i, j].tileGO.buildingIcon.SetActive(false);

                    }

                    // state is the sprite's file name under Resources/Prefabs/Buildings icons, so
                    // each value built below needs a matching sprite there.
                    string state;
                    if (tilesTable[i, j].Bridge)
                    {
                        if (tilesTable[i, j].IsBridgeDestroyed)
                        {
                            state = "Bridge destroyed";
                        }
                        else
                        {
                            state = "Bridge";
                        }
                    }
                    else if (tilesTable[i, j].NumberOfTurnsAtLowProd != 0)
                    {
                        if (tilesTable[i, j].enumType != TileTypes.CITY)
                        {
                            state = tilesTable[i, j].Type + " destroyed";
                        }
                        else
                        {
                            state = tilesTable[i, j].Name;
                        }
                    }
                    else
                    {
                        if (tilesTable[i, j].enumType != TileTypes.CITY)
                        {
                            if (tilesTable[i, j].enumType == TileTypes.HARBOUR)
                            {
                                // The harbour size comes from the tile name. A name containing
                                // "small" in any letter case gives "Small Harbour", and any other
                                // name gives "Big Harbour".
                                if (tilesTable[i, j].Name.ToLower().Contains("small"))
                                { 
                                    state = "Small Harbour";
                                }
                                else
                                {
                                    state = "Big Harbour";
                                }
                            }
                            else
                            {
                                state = tilesTable[i, j].Type;
                            }
                        }
                        else
                        {
                            state = tilesTable[i, j].Name;
                        }
                    }
                    tilesTable[i, j].tileGO.buildingIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Prefabs/Buildings icons/" + state);
                    tilesTable[i, j].tileGO.buildingIcon.SetActive(_showBuildingsIcons);

                    zOffset -= 0.001f;
                }
            }
        }
    }

    /// <summary>
    /// This reverses the selected unit's last move. It requires MapGO.selectedUnitGO and its
    /// prevTile to be set, along with the prev and backup values stored on it.
    /// </summary>
    public void Undo()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // When the current tile holds both an air and a ground unit, the one that was not moved is
        // shown again before the mover leaves. For a plane, this is the ground unit without its
        // indicator; otherwise it is the air unit with its indicator.
        if (MapGO.selectedUnitGO.tileGO.groundUnitGO != null && MapGO.selectedUnitGO.tileGO.airUnitGO != null)
        {
            if (MapGO.selectedUnitGO.unit.Type == "Plane")
            {
                MapGO.selectedUnitGO.tileGO.groundUnitGO.gameObject.SetActive(true);
                MapGO.selectedUnitGO.tileGO.groundUnitGO.twoUnitsIndicatorGO.SetActive(false);
            }
            else
            {
                MapGO.selectedUnitGO.tileGO.airUnitGO.gameObject.SetActive(true);
                MapGO.selectedUnitGO.tileGO.airUnitGO.gameObject.SetActive(true);
                MapGO.selectedUnitGO.tileGO.airUnitGO.twoUnitsIndicatorGO.SetActive(true);
            }
        }

        // The move back to prevTile is sent with the current tile's coordinates first and
        // prevTile's coordinates last.
        Turns.instance.Execute_RPC("RPC_MoveUnit", "O", MapGO.selectedUnitGO.tileGO.tile.PosX, MapGO.selectedUnitGO.tileGO.tile.PosY, MapGO.selectedUnitGO.unit.ID, MapGO.selectedUnitGO.unit.OwnerName,
                                       MapGO.selectedUnitGO.prevTile.tile.PosX, MapGO.selectedUnitGO.prevTile.tile.PosY);

        // The order matters here: the unit's slot on the current tile is cleared before tileGO is
        // switched to prevTile, and only then is the unit registered on prevTile. Swapping these
        // steps would clear the wrong tile.
        if (MapGO.selectedUnitGO.unit.Type == "Plane")
        {
            MapGO.selectedUnitGO.tileGO.tile.AirUnit = null;
            MapGO.selectedUnitGO.tileGO.airUnitGO = null;
            MapGO.selectedUnitGO.tileGO = MapGO.selectedUnitGO.prevTile;
            MapGO.selectedUnitGO.tileGO.airUnitGO = MapGO.selectedUnitGO;
            MapGO.selectedUnitGO.tileGO.tile.AirUnit = MapGO.selectedUnitGO.unit;


        }
        else
        {
            MapGO.selectedUnitGO.tileGO.tile.GroundUnit = null;
            MapGO.selectedUnitGO.tileGO.groundUnitGO = null;
            MapGO.selectedUnitGO.tileGO = MapGO.selectedUnitGO.prevTile;
            MapGO.selectedUnitGO.tileGO.groundUnitGO = MapGO.selectedUnitGO;
            MapGO.selectedUnitGO.tileGO.tile.GroundUnit = MapGO.selectedUnitGO.unit;
        }

        // Movement points, HP, autonomy, attack and movement counters, and entrenchment are
        // restored from the stored values. One action point is given back, and the result is sent
        // with RPC_SyncUnit.
        MapGO.selectedUnitGO.unit.CurrMP = MapGO.selectedUnitGO.prevMP;
        MapGO.selectedUnitGO.unit.CurrHP = MapGO.selectedUnitGO.prevHP;
        MapGO.selectedUnitGO.unit.CurrAutonomy = MapGO.selectedUnitGO.prevAutonomy;
        MapGO.selectedUnitGO.unit.HasMoved = false;
        MapGO.selectedUnitGO.unit.AddRemoveActionPoints(1);
        MapGO.selectedUnitGO.unit.HasAttacked = MapGO.selectedUnitGO.backupHasAttacked;
        MapGO.selectedUnitGO.unit.NumberOfTimesTheUnitMoved = MapGO.selectedUnitGO.backupHowManyTimesUnitMoved;
        MapGO.selectedUnitGO.unit.NumberOfTilesMovedDuringCurrentTurn = MapGO.selectedUnitGO.backupHowManyTimesTilesTheUnitMoved;
        MapGO.selectedUnitGO.unit.EntrenchmentLevel = MapGO.selectedUnitGO.backupEntrenchmentLevel;
        Turns.instance.Execute_RPC("RPC_SyncUnit", "O", MapGO.selectedUnitGO.unit, false);

        // With fog of war on, tiles revealed by the undone move are fogged again and marked not
        // visible.
        if (PlayerSettings.GetInstance().IsFogOfWar)
        {
            foreach (TileGO tile in MapGO.selectedUnitGO.listOfNewlyDiscoveredTiles)
            {
                tile.SetFogOfWar();
                tile.tile.isVisible = false;
            }
        }

        // The sprite is moved back to the restored tile and keeps its current z. The unit is then
        // selected again so its panels match the restored state.
        MapGO.selectedUnitGO.transform.position = new Vector3(MapGO.selectedUnitGO.tileGO.transform.position.x, MapGO.selectedUnitGO.tileGO.transform.position.y, MapGO.selectedUnitGO.transform.position.z);
        MapGO.selectedUnitGO.SelectUnit(true);
    }

    public void ManageMinimap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        MapGO.instance.TogglePoliticalMap();
    }

    public void RenameUnit()
    {
        // The typed text is stored as the forced name. An empty entry puts the name from
        // GetUnitName back into the field.
        MapGO.selectedUnitGO.unit.ForcedCustomName = unitName_InputField.text;
        if (string.IsNullOrEmpty(MapGO.selectedUnitGO.unit.ForcedCustomName))
        {
            unitName_InputField.text = MapGO.selectedUnitGO.unit.GetUnitName();
        }
    }
    /// <summary>
    /// triggered when the player clicks outside of the input field
    /// </summary>
    public void FinishedRenamingUnit()
    {
        // Clearing the EventSystem selection takes focus away from the input field.
        EventSystem.current.SetSelectedGameObject(null);
    }

    public static void SwitchNATOrepresentation()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        SteamManager.UnlockAchievement("NATO");
        // The flag is flipped first so that SetSprite reads the new choice. Every unit of every
        // player that has a map object is then redrawn.
        isNATO = !isNATO;
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            foreach (Unit unit in player.ListOfUnits)
            {
                if (unit.unitGO)
                {
                    unit.unitGO.SetSprite();
                }
            }
        }
    }
    public void BlowUpRepairBridge()
    {
        // The action needs the selected unit to be on a bridge tile, to have at least one action
        // point left, and to be engineers, paratroopers or partisans. Only engineers may act on a
        // bridge that is already destroyed.
        if (!MapGO.selectedUnitGO.tileGO.tile.Bridge)
        {
            return;
        }
        if (MapGO.selectedUnitGO.unit.ActionPoints <= 0)
        {
            return;
        }
        if (!MapGO.selectedUnitGO.unit.IsEngineers && !MapGO.selectedUnitGO.unit.IsParatrooper && !MapGO.selectedUnitGO.unit.IsPartisans)
        {
            return;
        }
        if (!MapGO.selectedUnitGO.unit.IsEngineers && MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed)
        {
            return;
        }
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // One action point is spent before the bridge changes, and the unit panel is refreshed to
        // show the new total.
        MapGO.selectedUnitGO.unit.AddRemoveActionPoints(-1);
        MapGO.selectedUnitGO.ManageUnitInfoContainer();
        if (!MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed)
        {
            GameObject.Find("SoundManager").GetComponent<SoundManager>().weather_Source.PlayOneShot(StaticClass.GetAttackSound("Explosion1"));
            MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed = true;
            // The suffix " destroyed" is added to the tile name. The repair branch removes it
            // again by cutting 10 characters, which is the exact length of " destroyed", so "Old
            // bridge destroyed" turns back into "Old bridge".
            MapGO.selectedUnitGO.tileGO.tile.Name += " destroyed";
            MapGO.selectedUnitGO.tileGO.SetSprite();
            // Achievements are only unlocked for units owned by a human player.
            if (!MapGO.selectedUnitGO.unit.OwnerPlayer.IsComputer)
            {
                SteamManager.UnlockAchievement("Bob the destroyer");
            }
        }
        else if (MapGO.selectedUnitGO.unit.IsEngineers)
        {
            GameObject.Find("SoundManager").GetComponent<SoundManager>().weather_Source.PlayOneShot(StaticClass.GetUISound("Deploy building"));
            MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed = false;
            MapGO.selectedUnitGO.tileGO.tile.Name = MapGO.selectedUnitGO.tileGO.tile.Name.Substring(0, MapGO.selectedUnitGO.tileGO.tile.Name.Length - 10);
            MapGO.selectedUnitGO.tileGO.SetSprite();
            if (!MapGO.selectedUnitGO.unit.OwnerPlayer.IsComputer)
            {
                SteamManager.UnlockAchievement("Bob the builder");
            }
        }
        // The changed tile and its coordinates are synced to others, and targeting markers are
        // cleared because the crossing has changed.
        Turns.instance.Execute_RPC("RPC_SyncTile", "O", MapGO.selectedUnitGO.tileGO.tile, MapGO.selectedUnitGO.tileGO.tile.PosX, MapGO.selectedUnitGO.tileGO.tile.PosY);
        MapGO.ClearTargetedUnits();
    }

    public void DiveGoToSurface()
    {
        // The click is played even when no unit is selected.
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (MapGO.selectedUnitGO == null)
        {
            return;
        }
        MapGO.selectedUnitGO.DiveUndiveSubmarine(true);
    }

    /// <summary>
    /// shows/hides air unit instead of ground unit and vice versa
    /// </summary>
    public void ShowHideAirGroundUnit(bool doesSound)
    {
        // doesSound true means the call came from the button press. In that case the choice is
        // flipped and the indicator icon is swapped. Otherwise the choice follows the type of the
        // selected unit and is left as it was when nothing is selected.
        if (doesSound)
        {
            SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        }

        if (potentialDamagePanel.activeSelf)
        {
            potentialDamagePanel.SetActive(false);
        }

        MapGO.ClearTargetedUnits();
        
        #region manage icon state
        if (doesSound)
        {
            showAirUnit = !showAirUnit;
            if (showAirUnit)
            {
                twoUnitsIndicator_image.sprite = twoUnitsIndicatorAirGreen_sprite;
            }
            else
            {
                twoUnitsIndicator_image.sprite = twoUnitsIndicatorGroundGreen_sprite;
            }
        }
        else if (MapGO.selectedUnitGO != null)
        {
            if (MapGO.selectedUnitGO.unit.Type == "Plane")
            {
                showAirUnit = true;
            }
            else
            {
                showAirUnit = false;
            }
        }
        #endregion

        #region pass through all tiles, don't modify the tile in TilesTable

        int sizeX = GameData.GetInstance().map.SizeX;
        int sizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;
        Tile currTile;
        UnitGO currUnitGO_air;
        UnitGO currUnitGO_ground;

        // With no selection, -1 is used as the position, so no tile matches and every stacked tile
        // is switched.
        int selectedUnitXpos = (MapGO.selectedUnitGO == null) ? -1 : MapGO.selectedUnitGO.tileGO.tile.PosX;
        int selectedUnitYpos = (MapGO.selectedUnitGO == null) ? -1 : MapGO.selectedUnitGO.tileGO.tile.PosY;

        for (short i = 0; i < sizeX; i++)
        {
            for (short j = 0; j < sizeY; j++)
            {
                currTile = tilesTable[i, j];
                // Only tiles holding both an air and a ground unit need a choice about which one
                // to show.
                if (currTile.AirUnit == null || currTile.GroundUnit == null)
                {
                    continue;
                }

                currUnitGO_air = currTile.AirUnit.unitGO;
                currUnitGO_ground = currTile.GroundUnit.unitGO;

                #region MP state
                if (showAirUnit)
                {
                    // The selected unit's tile is never switched, so the selected unit stays
                    // visible.
                    if (currTile.PosX != selectedUnitXpos || currTile.PosY != selectedUnitYpos)
                    {
                        if (currUnitGO_air)
                        {
                            currUnitGO_air.gameObject.SetActive(true);
                        }
                        if (currUnitGO_ground)
                        {
                            currUnitGO_ground.gameObject.SetActive(false);
                        }
                    }
                }
                else //showing ground unit
                {
                    if (currTile.PosX != selectedUnitXpos || currTile.PosY != selectedUnitYpos)  //if different from Selected unit, otherwise don't switch unit
                    {
                        // In ground view, an owned ground unit is hidden in favour of the air unit
                        // when the game is AI-only or when the human player is not allied with the
                        // ground unit's owner. Other ground units are shown and the air unit is
                        // hidden.
                        if (currUnitGO_ground && currUnitGO_ground.unit.IsMine)
                        {
                            if (MapGO.IsAIOnly || !Turns.humanPlayer.IsAlliedWith(currUnitGO_ground.unit.OwnerPlayer))
                            {
                                if (currUnitGO_air)
                                {
                                    currUnitGO_air.gameObject.SetActive(true);
                                }
                                currUnitGO_ground.gameObject.SetActive(false);
                            }
                            else
                            {
                                if (currUnitGO_ground)
                                {
                                    currUnitGO_ground.gameObject.SetActive(true);
                                }
                                if (currUnitGO_air)
                                {
                                    currUnitGO_air.gameObject.SetActive(false);
                                }
                            }
                        }
                        else
                        {
                            if (currUnitGO_ground)
                            {
                                currUnitGO_ground.gameObject.SetActive(true);
                            }
                            if (currUnitGO_air)
                            {
                                currUnitGO_air.gameObject.SetActive(false);
                            }
                        }
                    }
                }
                // The stacking indicator is refreshed on whichever of the two units is now active,
                // with the air unit checked first.
                if (currUnitGO_air && currUnitGO_air.gameObject.activeSelf)
                {
                    currUnitGO_air.ManageTwoUnitsIndicator();
                }
                else if (currUnitGO_ground && currUnitGO_ground.gameObject.activeSelf)
                {
                    currUnitGO_ground.ManageTwoUnitsIndicator();
                }
                #endregion
            }
        }
        #endregion

        // Targets for the selected unit are redrawn after the earlier ClearTargetedUnits, because
        // the set of visible units may have changed.
        if (MapGO.selectedUnitGO != null)
        {
            MapGO.selectedUnitGO.ShowPotentialTargets();
        }
    }
    public static void ReceivedNewHero(UnitGO p_unitGO)
    {
        // A null unit object is ignored. Otherwise its stats menu is opened and a translated
        // message follows the unit's name.
        if (p_unitGO == null)
        {
            return;
        }
        p_unitGO.OpenStatsMenu();
        ShowMessage(p_unitGO.unit.Name + LocalizationManager.Translate("info-unit received hero"), 2);
    }

    public void ManageDiplomacyPanel()
    {
        // In realtime multiplayer, a client whose Username is not the current player's Nickname
        // gets an error message, and no click sound is played.
        if (StaticClass.IsRealtimeMultiplayer() && Turns.currPlayer.Nickname != PlayerSettings.GetInstance().Username)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-not your turn"), 2);
            return;
        }

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The panel is toggled only on a human turn, or in AI-only games.
        if (!Turns.currPlayer.IsComputer || MapGO.IsAIOnly)
        {
            diplomacy_panel.SetActive(!diplomacy_panel.activeSelf);
        }
    }
    /// <summary>
    /// closes all opened panels other than p_menuOpen (nothing is closed when the store panel is opened)
    /// </summary>
    public void HandleMenuStacking(GameObject p_menuOpen)
    {
        // Opening the store returns at once, so the store check below only runs when some other
        // menu is opened, and it then closes the store.
        if (p_menuOpen == store_Panel)
        {
            return;
        }

        // Each of the four panels is closed if it is open and is not the menu being opened.
        if (diplomacy_panel.activeSelf && p_menuOpen != diplomacy_panel)
        {
            diplomacy_panel.SetActive(false);
        }
        if (techTree_panel.activeSelf && p_menuOpen != techTree_panel)
        {
            techTree_panel.SetActive(false);
        }
        if (store_Panel.activeSelf && p_menuOpen != store_Panel)
        {
            store_Panel.SetActive(false);
        }
        if (Policies_panel.activeSelf && p_menuOpen != Policies_panel)
        {
            Policies_panel.SetActive(false);
        }
    }

    #region Skip turn + Sleep unit
    public void ManageUnitSleep()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Each press moves the state one step through the cycle NONE → SKIP → SLEEP → NONE. Any
        // other state is left unchanged, and the unit info is refreshed afterwards.
        if (MapGO.selectedUnitGO.unit.AsleepState == AsleepStates.NONE)
        {
            MapGO.selectedUnitGO.unit.AsleepState = AsleepStates.SKIP;
        }
        else if (MapGO.selectedUnitGO.unit.AsleepState == AsleepStates.SKIP)
        {
            MapGO.selectedUnitGO.unit.AsleepState = AsleepStates.SLEEP;
        }
        else if (MapGO.selectedUnitGO.unit.AsleepState == AsleepStates.SLEEP)
        {
            MapGO.selectedUnitGO.unit.AsleepState = AsleepStates.NONE;
        }
        MapGO.selectedUnitGO.UpdateAllUnitsInfo();
    }
    #endregion

    public void OpenUnitStatsPanel()
    {
        // A unit must be selected, because MapGO.selectedUnitGO is used without a null check.
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        MapGO.selectedUnitGO.OpenStatsMenu();
    }
}
