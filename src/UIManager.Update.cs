/*
 * Handles the game's per-frame keyboard and mouse input and keeps the selected unit's action
 * buttons in step with game state. Update first checks whether a TMP input field has focus. It
 * then sends the configurable shortcuts from PlayerSettings to MapGO, Turns, the store, reserve,
 * order-of-battle and other panels; most shortcuts are ignored while typing or while a computer
 * player holds the turn. Escape closes either the chat or every open panel. Until the scenario
 * ends, it recomputes the visibility and interactable state of the submarine, drop-zone, bridge,
 * embark, upgrade, undo and resupply buttons from the selected unit and its tile, and it finally
 * sends a chat message on Return.
 */
using Photon.Pun;
using System;
using TMPro;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class UIManager : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // True when the object currently selected in the EventSystem carries a TMP_InputField.
        // Most shortcuts below are gated on this being false, so keys typed into a text field are
        // not also read as commands. Escape, unit deselection and the chat Return check are not
        // gated by it.
        bool selectedInputField = EventSystem.current.currentSelectedGameObject != null ? EventSystem.current.currentSelectedGameObject.TryGetComponent<TMP_InputField>(out var parent) : false;

        // LeftClickTime adds up seconds while the left button is held. On the release frame
        // GetMouseButton is already false, so the else branch sees GetMouseButtonUp and resets the
        // timer. For example, 30 held frames of 0.02 s give 0.6, then 0 on release.
        if (Input.GetMouseButton(0))
        {
            LeftClickTime += Time.deltaTime;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            LeftClickTime = 0;
        }

        // Deselection works only while a human player holds the turn. It sits before the
        // input-field gate, so it also fires while a text field has focus.
        if (!Turns.currPlayer.IsComputer)
        {
            if (Input.GetKeyDown(PlayerSettings.GetInstance().UnselectUnit))
            {
                // When the deselect key is bound to the right mouse button, a click over a UI
                // element is ignored, so right-clicking the HUD keeps the selection. Any other
                // binding deselects unconditionally.
                if (PlayerSettings.GetInstance().UnselectUnit != KeyCode.Mouse1 || !StaticClass.IsPointerOverUIObject())
                {
                    MapGO.instance.UnselectUnit();
                }
            }
        }

        // Shortcuts from here to the end of this block are ignored while a text field has focus.
        // The first group also requires a human player's turn; pause, minimap, HUD toggle and end
        // turn do not.
        if (!selectedInputField)
        {
            if (!Turns.currPlayer.IsComputer)
            {
                if (Input.GetKeyDown(PlayerSettings.GetInstance().Disengage))
                {
                    MapGO.ClearTargetedUnits();
                }
                // Holding the waypoint key redraws every unit's waypoints on each frame it is
                // held. On release the view falls back to the selected unit's waypoints. With
                // nothing selected, it instead clears the all-waypoints flag and removes every
                // drawn waypoint.
                if (Input.GetKey(PlayerSettings.GetInstance().Waypoints))
                {
                    ShowAllWaypoints();
                }
                if (Input.GetKeyUp(PlayerSettings.GetInstance().Waypoints))
                {
                    if (MapGO.selectedUnitGO)
                    {
                        ShowWaypoints(MapGO.selectedUnitGO.unit);
                    }
                    else
                    {
                        _isShowingAllWaypoints = false;
                        DeleteAllWaypoints();
                    }
                }
            }

            // Pause works only outside a Photon room; inside one the key does nothing. The toggle
            // treats any timeScale other than 1 as paused, so 1 becomes 0 and any other value,
            // such as 0.5, becomes 1.
            if (Input.GetKeyDown(PlayerSettings.GetInstance().PauseGame) && !PhotonNetwork.InRoom)
            {
                StartCoroutine(ShowHidePausePanel());
                if (Time.timeScale == 1)
                {
                    Time.timeScale = 0;
                }
                else
                {
                    Time.timeScale = 1;
                }
            }

            if (Input.GetKeyDown(PlayerSettings.GetInstance().ManageMinimap))
            {
                ManageMinimap();
            }

            if (Input.GetKeyDown(PlayerSettings.GetInstance().ShowHideUI))
            {
                // Toggles the root UI object, which hides or shows the whole HUD in one step.
                entireUI.SetActive(!entireUI.activeSelf);
            }

            if (Input.GetKeyDown(PlayerSettings.GetInstance().EndTurn))
            {
                Turns.instance.ButtonNextTurn();
            }
        }

        // Escape is handled even while a text field has focus. It always toggles the in-game menu,
        // hides the tooltip and closes the confirmation window StaticClass tracks as active, and
        // only then decides which panels to close.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ManageInGameMenu();
            HideTooltip();
            
            StaticClass.CloseConfirmationWindow(StaticClass.activeConfirmationWindow);

            // An open chat panel absorbs the press: only the chat closes and every other panel
            // stays as it is. Otherwise every open panel checked below is closed by the same
            // press.
            if (chat_panel.activeSelf)
            {
                chat_panel.SetActive(false);
            }
            else
            {
                // On the scenario start panel, Escape calls StartScenario instead of merely hiding
                // the panel, so dismissing it starts the scenario.
                if (MapGO.instance.startScenario_Panel.activeSelf)
                {
                    MapGO.instance.StartScenario();
                }

                if (stats_Panel.gameObject.activeSelf)
                {
                    stats_Panel.gameObject.SetActive(false);
                }

                if (saveLoad_Panel.activeSelf)
                {
                    saveLoad_Panel.SetActive(false);
                }

                if (heroStats_Panel.activeSelf)
                {
                    heroStats_Panel.SetActive(false);
                }

                if (diplomacy_panel.activeSelf)
                {
                    diplomacy_panel.SetActive(false);
                }

                if (previousTurnSummary_panel.activeSelf)
                {
                    previousTurnSummary_panel.SetActive(false);
                }

                if (techTree_panel.activeSelf)
                {
                    techTree_panel.SetActive(false);
                }

                // The order-of-battle and reserve panels are closed through coroutines started on
                // their own singleton instances, not by deactivating the objects here, so their
                // closing logic runs on those components.
                if (OOB_panel.activeSelf)
                {
                    OrderOfBattleGO.instance.StartCoroutine(OrderOfBattleGO.instance.CloseOOB());
                }    

                if (Policies_panel.activeSelf)
                {
                    Policies_panel.SetActive(false);
                }

                if (reservePanel.activeSelf)
                {
                    ReservePanelGO.instance.StartCoroutine(ReservePanelGO.instance.CloseReservePanel());
                }

                // The tiles manager is checked through its static isOpen flag rather than a
                // panel's activeSelf.
                if (TilesManagerGO.isOpen)
                {
                    TilesManagerGO.instance.DisableTilesManagerPanel();
                }
            }          
            // isUIOpen is cleared on every Escape press, whichever branch ran.
            isUIOpen = false;
        }

        // Once MapGO.isOver is set, EndOfScenario runs every frame and none of the shortcuts or
        // button updates below are processed.
        if (MapGO.isOver)
        {
            EndOfScenario();
        }
        else
        {
            if (!selectedInputField)
            {
                // Only the store and reserve toggles are blocked while a confirmation window is
                // open; the other shortcuts below are not.
                if (StaticClass.activeConfirmationWindow == null)
                {
                    if (Input.GetKeyDown(PlayerSettings.GetInstance().ToggleStore))
                    {
                        // The same key opens or closes the store depending on whether store_Panel
                        // is active. Closing goes through StoreGO, while opening goes through this
                        // class.
                        if (store_Panel.activeSelf)
                        {
                            StoreGO.instance.CloseStorePanel();
                        }
                        else
                        {
                            OpenStorePanel();
                        }
                    }

                    if (Input.GetKeyDown(PlayerSettings.GetInstance().ToggleReserve))
                    {
                        ReservePanelGO.instance.ManageReserveMenu();
                    }
                }


                if (Input.GetKeyDown(PlayerSettings.GetInstance().ShowBuilding))
                {
                    ShowHideAllIconsForBuildings();
                }
                // The camera moves from its current position to the selected unit's x and y but
                // keeps its own z, so only the view centre changes, not its depth. 0.2f is passed
                // as the coroutine's final argument.
                if (Input.GetKeyDown(PlayerSettings.GetInstance().FocusOnSelectedUnit) && !Turns.currPlayer.IsComputer && MapGO.selectedUnitGO != null)
                {
                    StartCoroutine(CenterCameraOnUnitCoroutine(Camera.main.transform.position, new Vector3(MapGO.selectedUnitGO.transform.position.x, MapGO.selectedUnitGO.transform.position.y, Camera.main.transform.position.z), 0.2f));
                }
                if (Input.GetKeyDown(PlayerSettings.GetInstance().Objectives))
                {
                    ManageObjectivesPanel();
                }
                if (Input.GetKeyDown(PlayerSettings.GetInstance().ToggleOrderOfBattle))
                {
                    OrderOfBattleGO.instance.ManageOOB();
                }
                if (Input.GetKeyDown(PlayerSettings.GetInstance().SwitchNATOGraphics))
                {
                    SwitchNATOrepresentation();
                }
                // The undo shortcut reads undo_Button.interactable, which is set further down in
                // this method, so the key uses the state computed on the previous frame.
                if (Input.GetKeyDown(PlayerSettings.GetInstance().Undo) && !Turns.currPlayer.IsComputer && MapGO.selectedUnitGO != null && undo_Button.interactable)
                {
                    Undo();
                }
                // Quicksave, unlike the unit shortcuts, has no check on who holds the turn or what
                // is selected.
                if (Input.GetKeyDown(PlayerSettings.GetInstance().Quicksave))
                {
                    QuickSave();
                }
                if (Input.GetKeyDown(PlayerSettings.GetInstance().HideAllUnits))
                {
                    SHowHideAllUnitsButton();
                }
                // Each resupply shortcut needs a human turn and a selected unit that is not
                // moving. The supply route is calculated before the resupply call. Any supplyLine
                // object present on the singleton afterwards is destroyed, so no route line stays
                // on screen after a keyboard resupply.
                if (Input.GetKeyDown(PlayerSettings.GetInstance().ResupplyManpower) && MapGO.selectedUnitGO != null && !Turns.currPlayer.IsComputer && !MapGO.selectedUnitGO.isMoving)
                {
                    MapGO.selectedUnitGO.CalculateSupplyRoute();
                    ResupplyHP();
                    if (instance.supplyLine)
                    {
                        Destroy(instance.supplyLine);
                    }
                }
                // Same route, resupply and line-removal sequence as the manpower shortcut, here
                // for ammunition.
                if (Input.GetKeyDown(PlayerSettings.GetInstance().ResupplyAmmo) && MapGO.selectedUnitGO != null && !Turns.currPlayer.IsComputer && !MapGO.selectedUnitGO.isMoving)
                {
                    MapGO.selectedUnitGO.CalculateSupplyRoute();
                    ResupplyAmmo();
                    if (instance.supplyLine)
                    {
                        Destroy(instance.supplyLine);
                    }
                }
                // Same sequence again, for fuel.
                if (Input.GetKeyDown(PlayerSettings.GetInstance().ResupplyFuel) && MapGO.selectedUnitGO != null && !Turns.currPlayer.IsComputer && !MapGO.selectedUnitGO.isMoving)
                {
                    MapGO.selectedUnitGO.CalculateSupplyRoute();
                    ResupplyFuel();
                    if (instance.supplyLine)
                    {
                        Destroy(instance.supplyLine);
                    }
                }
                // Same sequence again, resupplying ammunition and fuel together.
                if (Input.GetKeyDown(PlayerSettings.GetInstance().ResupplyAmmoAndFuel) && MapGO.selectedUnitGO != null && !Turns.currPlayer.IsComputer && !MapGO.selectedUnitGO.isMoving)
                {
                    MapGO.selectedUnitGO.CalculateSupplyRoute();
                    ResupplyAmmoAndFuel();
                    if (instance.supplyLine)
                    {
                        Destroy(instance.supplyLine);
                    }
                }

                // The skip key sits in an else-if, so if sleep and skip are pressed on the same
                // frame only sleep applies. Skip itself needs only a selected unit.
                if (Input.GetKeyDown(PlayerSettings.GetInstance().PutUnitToSleep) && MapGO.selectedUnitGO != null && !Turns.currPlayer.IsComputer && !MapGO.selectedUnitGO.isMoving)
                {
                    ManageUnitSleep();
                }
                else if (Input.GetKeyDown(PlayerSettings.GetInstance().SkipUnit) && MapGO.selectedUnitGO != null)
                {
                    // Skip toggles between SKIP and NONE; any other AsleepStates value is set to
                    // SKIP. UpdateAllUnitsInfo is called afterwards so the displayed unit info
                    // reflects the new state.
                    if (MapGO.selectedUnitGO.unit.AsleepState != AsleepStates.SKIP)
                    {
                        MapGO.selectedUnitGO.unit.AsleepState = AsleepStates.SKIP;
                    }
                    else
                    {
                        MapGO.selectedUnitGO.unit.AsleepState = AsleepStates.NONE;
                    }
                    MapGO.selectedUnitGO.UpdateAllUnitsInfo();
                }
                // All four next-unit bindings call the same parameterless NextUnit. Previous unit
                // is considered only when none of them was pressed this frame.
                if (Input.GetKeyDown(PlayerSettings.GetInstance().NextUnit) || Input.GetKeyDown(PlayerSettings.GetInstance().NextUnitGround) || Input.GetKeyDown(PlayerSettings.GetInstance().NextUnitAir) || Input.GetKeyDown(PlayerSettings.GetInstance().NextUnitNaval))
                {
                    NextUnit();
                }
                else if (Input.GetKeyDown(PlayerSettings.GetInstance().PreviousUnit))
                {
                    PrevUnit();
                }
                

                if (Input.GetKeyDown(PlayerSettings.GetInstance().ShowHideGroundAirUnit))
                {
                    ShowHideAirGroundUnit(true);
                }

                // Disbanding goes through OrderOfBattleGO and passes the selected unit's data
                // object, not its GameObject.
                if (Input.GetKeyDown(PlayerSettings.GetInstance().Disband) && MapGO.selectedUnitGO != null && !Turns.currPlayer.IsComputer)
                {
                    OrderOfBattleGO.instance.DisbandUnit(MapGO.selectedUnitGO.unit);
                }

            }


            // Button state is recomputed every frame, but only for a selected unit whose owner is
            // human; this tests the unit's owner, not Turns.currPlayer. Without such a unit, the
            // else at the end turns off only undo and upgrade, and the other buttons keep their
            // last state.
            if (MapGO.selectedUnitGO != null && !MapGO.selectedUnitGO.unit.OwnerPlayer.IsComputer)
            {
                diveSurface_Button.gameObject.SetActive(MapGO.selectedUnitGO.unit.IsSubmarine); //check if the selected unit is a submarine. If it is, the submarine bar will appear
                // This part sets only visibility. Whether each visible button can be pressed is
                // decided in the blocks below.
                showDropZone_Button.gameObject.SetActive(MapGO.selectedUnitGO.unit.IsDropable);
                blowRepairBridge_Button.gameObject.SetActive(MapGO.selectedUnitGO.unit.IsEngineers || MapGO.selectedUnitGO.unit.IsPartisans || MapGO.selectedUnitGO.unit.IsParatrooper);
                // The embark button shows for any unit whose FilterType is not one of the three
                // aircraft filters, as long as it stands on an airport or harbour tile or has an
                // available railroad nearby.
                embarkDisembark_Button.gameObject.SetActive(MapGO.selectedUnitGO.unit.FilterType != "FilterFighter" && MapGO.selectedUnitGO.unit.FilterType != "FilterCAS" && MapGO.selectedUnitGO.unit.FilterType != "FilterBomber" && (MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.AIRPORT || MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.HARBOUR || MapGO.selectedUnitGO.HasAvailableRailroadNearby()));

                // NONE shows skip_sprite, SKIP shows sleeping_SPrite, and every other state shows
                // awake_SPrite.
                if (MapGO.selectedUnitGO.unit.AsleepState == AsleepStates.NONE)
                {
                    sleeping_Button.sprite = skip_sprite;
                }
                else if (MapGO.selectedUnitGO.unit.AsleepState == AsleepStates.SKIP)
                {
                    sleeping_Button.sprite = sleeping_SPrite;
                }
                else
                {
                    sleeping_Button.sprite = awake_SPrite;
                }

                // The initial true is always overwritten by the chain below. Boats need a
                // BigHarbour around and aircraft an Airport or Reinforcement tile. Any other unit
                // needs its own tile to be a victory point owned by a player allied with the
                // current player, with NumberOfTurnsAtLowProd at 0, and must not be droppable, on
                // a boat or on a train.
                bool autorizedUpgrade = true;
                if (MapGO.selectedUnitGO.unit.FilterType == "FilterBoat")
                {
                    autorizedUpgrade = MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "BigHarbour");
                }
                else if (MapGO.selectedUnitGO.unit.FilterType == "FilterFighter" || MapGO.selectedUnitGO.unit.FilterType == "FilterCAS" || MapGO.selectedUnitGO.unit.FilterType == "FilterBomber")
                {
                    autorizedUpgrade = MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Airport") || MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Reinforcement");
                }
                else if (MapGO.selectedUnitGO.tileGO.tile.IsVictoryPoint && MapGO.selectedUnitGO.tileGO.tile.ownerPlayer != null && MapGO.selectedUnitGO.tileGO.tile.ownerPlayer.isAlliedWithCurrentPlayer && MapGO.selectedUnitGO.tileGO.tile.NumberOfTurnsAtLowProd == 0)
                {
                    if (!MapGO.selectedUnitGO.unit.IsDropable && !MapGO.selectedUnitGO.unit.IsOnBoat && !MapGO.selectedUnitGO.unit.IsTrain && MapGO.selectedUnitGO.unit.MaxMP > 0) //hq or units that can't move
                    {
                        autorizedUpgrade = true;
                    }
                    else
                    {
                        autorizedUpgrade = false;
                    }
                }
                else
                {
                    autorizedUpgrade = false;
                }
                // Even where the location allows an upgrade, a neighbouring tile holding a
                // non-building ground unit of a player at war with the current player blocks it.
                // For example, a boat beside a BigHarbour but next to an enemy ground unit ends up
                // with upgrade disabled.
                if (autorizedUpgrade)
                {
                    foreach (Tile tile in MapGO.selectedUnitGO.tileGO.tile.neighbours)
                    {
                        if (tile.GroundUnit != null && tile.GroundUnit.FilterType != "FilterBuilding" && tile.GroundUnit.OwnerPlayer.isAtWarWithCurrentPlayer)
                        {
                            autorizedUpgrade = false;
                        }
                    }
                }

                // Set after the neighbour scan, so an adjacent enemy overrides any location
                // result.
                upgrade_button.interactable = autorizedUpgrade;

                // Undo needs an available undo, a recorded previous tile and a unit that is
                // standing still. The matching slot of the previous tile must also be empty, the
                // air slot for planes and the ground slot for everything else, so the unit can go
                // back there.
                if (MapGO.selectedUnitGO.canUndo && MapGO.selectedUnitGO.prevTile != null && !MapGO.selectedUnitGO.isMoving)
                {
                    if (MapGO.selectedUnitGO.unit.Type != "Plane" && MapGO.selectedUnitGO.prevTile.groundUnitGO == null)
                    {
                        undo_Button.interactable = true;
                    }
                    else if (MapGO.selectedUnitGO.unit.Type == "Plane" && MapGO.selectedUnitGO.prevTile.airUnitGO == null)
                    {
                        undo_Button.interactable = true;
                    }
                    else
                    {
                        undo_Button.interactable = false;
                    }
                }
                else
                {
                    undo_Button.interactable = false;
                }

                // The drop zone is usable only by a droppable unit in dry weather, when the ground
                // slot of the unit's own tile is empty and that tile is neither Sea nor River.
                if (!MapGO.selectedUnitGO.unit.IsDropable || Turns.isRaining || MapGO.selectedUnitGO.tileGO.groundUnitGO != null || MapGO.selectedUnitGO.tileGO.tile.Type == "Sea" || MapGO.selectedUnitGO.tileGO.tile.Type == "River")
                {
                    showDropZone_Button.interactable = false;
                }
                else
                {
                    showDropZone_Button.interactable = true;
                }

                // The bridge action needs a bridge on the unit's tile and at least one action
                // point. Engineers qualify whether or not the bridge is destroyed. Partisans, and
                // paratroopers that are not droppable, qualify only while the bridge is intact.
                if (MapGO.selectedUnitGO.tileGO.tile.Bridge && MapGO.selectedUnitGO.unit.ActionPoints > 0)
                {
                    if (MapGO.selectedUnitGO.unit.IsEngineers || (MapGO.selectedUnitGO.unit.IsPartisans && !MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed) || (MapGO.selectedUnitGO.unit.IsParatrooper && !MapGO.selectedUnitGO.unit.IsDropable && !MapGO.selectedUnitGO.tileGO.tile.IsBridgeDestroyed))
                    {
                        blowRepairBridge_Button.interactable = true;
                    }
                    else
                    {
                        blowRepairBridge_Button.interactable = false;
                    }
                }
                else
                {
                    blowRepairBridge_Button.interactable = false;
                }


                // Dive/surface needs at least one action point. Once NumberOfTurnsUnderWater
                // reaches 3, only a submerged boat keeps the button, so it can still surface but a
                // surfaced one cannot dive again.
                if (MapGO.selectedUnitGO.unit.IsSubmarine && MapGO.selectedUnitGO.unit.ActionPoints > 0)
                {
                    // Both operands are cast to float so the ratio keeps its fraction; integer
                    // division would give 0 for any damaged unit.
                    float percHP = (float)MapGO.selectedUnitGO.unit.CurrHP / (float)MapGO.selectedUnitGO.unit.MaxHP;
                    if ((MapGO.selectedUnitGO.unit.NumberOfTurnsUnderWater < 3) || (MapGO.selectedUnitGO.unit.NumberOfTurnsUnderWater >= 3 && MapGO.selectedUnitGO.unit.IsSubmerged))
                    {
                        // A surfaced submarine needs more than 15% health to dive, while a
                        // submerged one can always surface. Example: 3 of 20 HP gives 0.15, which
                        // is not above 0.15, so diving is refused; 4 of 20 gives 0.2 and allows
                        // it.
                        if (percHP > 0.15f || MapGO.selectedUnitGO.unit.IsSubmerged)
                        {
                            diveSurface_Button.interactable = true;
                        }
                        else
                        {
                            diveSurface_Button.interactable = false;
                        }
                    }
                    else
                    {
                        diveSurface_Button.interactable = false;
                    }
                    // The icon shows the action a press performs: surface while submerged, dive
                    // otherwise. It is updated only when the unit has action points.
                    diveSurface_Button.targetGraphic.GetComponent<Image>().sprite = MapGO.selectedUnitGO.unit.IsSubmerged ? surface_sprite : dive_sprite;
                }
                else
                {
                    diveSurface_Button.interactable = false;
                }

                // Planes take one of three branches: basic aircraft with neither carrier nor
                // catapult capability, carrier-based planes, and catapult planes. The carrier
                // branch is tested first, so a plane with both flags takes it.
                if (MapGO.selectedUnitGO.unit.Type == "Plane")
                {
                    if (!MapGO.selectedUnitGO.unit.CanBeRefueledOnCarrier && !MapGO.selectedUnitGO.unit.IsCatapultPlane) // basic unit with no carrier capabilities
                    {
                        // Among basic aircraft, only paratrooper planes can use embark, and only
                        // on an airport tile with NumberOfTurnsAtLowProd at 0.
                        if (MapGO.selectedUnitGO.unit.IsParatrooper)
                        {
                            if (MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.AIRPORT && MapGO.selectedUnitGO.tileGO.tile.NumberOfTurnsAtLowProd == 0)
                            {
                                embarkDisembark_Button.interactable = true;
                            }
                            else
                            {
                                embarkDisembark_Button.interactable = false;
                            }
                        }
                        else
                        {
                            embarkDisembark_Button.interactable = false;
                        }
                        // Basic aircraft other than missiles can resupply only next to an Airport
                        // or Reinforcement tile.
                        if (MapGO.selectedUnitGO.unit.ActionPoints > 0 && !MapGO.selectedUnitGO.unit.IsMissile)
                        {
                            if (MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Airport") || MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Reinforcement"))
                            {
                                // Every resupply button also needs at least 2 action points. HP
                                // needs damage. Ammo or fuel needs a value differing from its max
                                // with its HasResupplied flag unset. Both needs ammo and fuel each
                                // differing from max and neither flag set. With only 1 action
                                // point every button is off, even beside an airport.
                                resupplyHP_Button.interactable = (MapGO.selectedUnitGO.unit.CurrHP < MapGO.selectedUnitGO.unit.MaxHP) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                                resupplyAmmo_Button.interactable = (MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo && !MapGO.selectedUnitGO.unit.HasResuppliedAmmo) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                                resupplyFuel_Button.interactable = (MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy && !MapGO.selectedUnitGO.unit.HasResuppliedFuel) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                                resupplyBoth_Button.interactable = (MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy && MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo && !MapGO.selectedUnitGO.unit.HasResuppliedFuel && !MapGO.selectedUnitGO.unit.HasResuppliedAmmo) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                            }
                            else
                            {
                                resupplyHP_Button.interactable = false;
                                resupplyAmmo_Button.interactable = false;
                                resupplyFuel_Button.interactable = false;
                                resupplyBoth_Button.interactable = false;
                            }
                        }
                        else
                        {
                            resupplyHP_Button.interactable = false;
                            resupplyAmmo_Button.interactable = false;
                            resupplyFuel_Button.interactable = false;
                            resupplyBoth_Button.interactable = false;
                        }
                    }
                    else if (MapGO.selectedUnitGO.unit.CanBeRefueledOnCarrier) //carrier based plane
                    {
                        // A carrier counts when it sits on a Sea tile within radius 1 and belongs
                        // to the same faction as the plane. This compares factions, whereas
                        // catapult planes below use an alliance check.
                        bool foundTileToRefuel = false;
                        foreach (Tile checkTile in StaticClass.GetAllTilesInRadiusAround(MapGO.selectedUnitGO.tileGO.tile, 1))
                        {
                            if (checkTile.Type == "Sea" && checkTile.GroundUnit != null && checkTile.GroundUnit.IsCarrier && checkTile.GroundUnit.OwnerPlayer != null && checkTile.GroundUnit.OwnerPlayer.Faction == MapGO.selectedUnitGO.unit.OwnerPlayer.Faction)
                            {
                                foundTileToRefuel = true;
                            }
                        }
                        if (MapGO.selectedUnitGO.unit.ActionPoints > 0)
                        {
                            // Next to a carrier, airport or reinforcement tile, the same
                            // per-button rules as for basic aircraft apply. Carrier-based planes
                            // never get embark.
                            if (foundTileToRefuel || MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Airport") || MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Reinforcement"))
                            {
                                resupplyHP_Button.interactable = (MapGO.selectedUnitGO.unit.CurrHP < MapGO.selectedUnitGO.unit.MaxHP) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                                resupplyAmmo_Button.interactable = (MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo && !MapGO.selectedUnitGO.unit.HasResuppliedAmmo) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                                resupplyFuel_Button.interactable = (MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy && !MapGO.selectedUnitGO.unit.HasResuppliedFuel) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                                resupplyBoth_Button.interactable = (MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy && MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo && !MapGO.selectedUnitGO.unit.HasResuppliedFuel && !MapGO.selectedUnitGO.unit.HasResuppliedAmmo) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                            }
                            else
                            {
                                resupplyHP_Button.interactable = false;
                                resupplyAmmo_Button.interactable = false;
                                resupplyFuel_Button.interactable = false;
                                resupplyBoth_Button.interactable = false;
                            }
                        }
                        else
                        {
                            resupplyHP_Button.interactable = false;
                            resupplyAmmo_Button.interactable = false;
                            resupplyFuel_Button.interactable = false;
                            resupplyBoth_Button.interactable = false;
                        }

                        embarkDisembark_Button.interactable = false;
                    }
                    else if (MapGO.selectedUnitGO.unit.IsCatapultPlane)
                    {
                        // A catapult plane is refuelled only from its own tile: a SEA tile whose
                        // ground unit can catapult planes and is owned by a player allied with the
                        // plane's owner.
                        bool canBeRefueled = false;
                        if (MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.SEA
                           && MapGO.selectedUnitGO.tileGO.tile.GroundUnit != null
                           && MapGO.selectedUnitGO.tileGO.tile.GroundUnit.CanCatapultPlanes
                           && MapGO.selectedUnitGO.tileGO.tile.GroundUnit.OwnerPlayer != null
                           && MapGO.selectedUnitGO.tileGO.tile.GroundUnit.OwnerPlayer.IsAlliedWith(MapGO.selectedUnitGO.unit.OwnerPlayer))
                        {
                            canBeRefueled = true;
                        }
                        if (MapGO.selectedUnitGO.unit.ActionPoints > 0)
                        {
                            if (canBeRefueled || MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Airport") || MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Reinforcement"))
                            {
                                resupplyHP_Button.interactable = (MapGO.selectedUnitGO.unit.CurrHP < MapGO.selectedUnitGO.unit.MaxHP) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                                resupplyAmmo_Button.interactable = (MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo && !MapGO.selectedUnitGO.unit.HasResuppliedAmmo) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                                resupplyFuel_Button.interactable = (MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy && !MapGO.selectedUnitGO.unit.HasResuppliedFuel) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                                resupplyBoth_Button.interactable = (MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy && MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo && !MapGO.selectedUnitGO.unit.HasResuppliedFuel && !MapGO.selectedUnitGO.unit.HasResuppliedAmmo) && !(MapGO.selectedUnitGO.unit.ActionPoints < 2);
                            }
                            else
                            {
                                resupplyHP_Button.interactable = false;
                                resupplyAmmo_Button.interactable = false;
                                resupplyFuel_Button.interactable = false;
                                resupplyBoth_Button.interactable = false;
                            }
                        }
                        else
                        {
                            resupplyHP_Button.interactable = false;
                            resupplyAmmo_Button.interactable = false;
                            resupplyFuel_Button.interactable = false;
                            resupplyBoth_Button.interactable = false;
                        }
                    }
                }
                else if (MapGO.selectedUnitGO.unit.Type == "Boat")
                {
                    // Boats resupply next to a Harbour or Reinforcement tile; patrol boats may
                    // also use a City or Town. A submerged boat, or one with no action points,
                    // gets every resupply button disabled.
                    if (MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Harbour") || MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Reinforcement") || (MapGO.selectedUnitGO.unit.IsPatrolBoat && (MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "City") || MapGO.IsThereACertainTileAround(MapGO.selectedUnitGO.tileGO, "Town"))))
                    {
                        if (!MapGO.selectedUnitGO.unit.IsSubmerged && MapGO.selectedUnitGO.unit.ActionPoints > 0)
                        {
                            if (MapGO.selectedUnitGO.unit.CurrHP < MapGO.selectedUnitGO.unit.MaxHP && MapGO.selectedUnitGO.unit.ActionPoints >= 2)
                            {
                                resupplyHP_Button.interactable = true;
                            }
                            else
                            {
                                resupplyHP_Button.interactable = false;
                            }
                            if (MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo && !MapGO.selectedUnitGO.unit.HasResuppliedAmmo && MapGO.selectedUnitGO.unit.ActionPoints >= 2)
                            {
                                resupplyAmmo_Button.interactable = true;
                            }
                            else
                            {
                                resupplyAmmo_Button.interactable = false;
                            }
                            if (MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy && !MapGO.selectedUnitGO.unit.HasResuppliedFuel && MapGO.selectedUnitGO.unit.ActionPoints >= 2)
                            {
                                resupplyFuel_Button.interactable = true;
                            }
                            else
                            {
                                resupplyFuel_Button.interactable = false;
                            }
                            if (MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy && MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo && !MapGO.selectedUnitGO.unit.HasResuppliedFuel && !MapGO.selectedUnitGO.unit.HasResuppliedAmmo && MapGO.selectedUnitGO.unit.ActionPoints >= 2)
                            {
                                resupplyBoth_Button.interactable = true;
                            }
                            else
                            {
                                resupplyBoth_Button.interactable = false;
                            }

                            // Boat embark depends only on the unit being on a boat on a HARBOUR
                            // tile with NumberOfTurnsAtLowProd at 0. The same test is repeated in
                            // each branch, so it holds whatever the resupply location, action
                            // points or submersion.
                            if (MapGO.selectedUnitGO.unit.IsOnBoat && MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.HARBOUR && MapGO.selectedUnitGO.tileGO.tile.NumberOfTurnsAtLowProd == 0)
                            {
                                embarkDisembark_Button.interactable = true;
                            }
                            else
                            {
                                embarkDisembark_Button.interactable = false;
                            }
                        }
                        else
                        {
                            resupplyHP_Button.interactable = false;
                            resupplyAmmo_Button.interactable = false;
                            resupplyFuel_Button.interactable = false;
                            resupplyBoth_Button.interactable = false;

                            if (MapGO.selectedUnitGO.unit.IsOnBoat && MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.HARBOUR && MapGO.selectedUnitGO.tileGO.tile.NumberOfTurnsAtLowProd == 0)
                            {
                                embarkDisembark_Button.interactable = true;
                            }
                            else
                            {
                                embarkDisembark_Button.interactable = false;
                            }
                        }
                    }
                    else
                    {
                        resupplyHP_Button.interactable = false;
                        resupplyAmmo_Button.interactable = false;
                        resupplyFuel_Button.interactable = false;
                        resupplyBoth_Button.interactable = false;

                        if (MapGO.selectedUnitGO.unit.IsOnBoat && MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.HARBOUR && MapGO.selectedUnitGO.tileGO.tile.NumberOfTurnsAtLowProd == 0)
                        {
                            embarkDisembark_Button.interactable = true;
                        }
                        else
                        {
                            embarkDisembark_Button.interactable = false;
                        }
                    }
                }
                else if (MapGO.selectedUnitGO.unit.IsTrain)
                {
                    // Units on a train cannot resupply. Disembarking uses the same location test
                    // as ground units: a paratrooper on an airport, or a harbour, city, factory or
                    // refinery tile, or an available railroad nearby. Armoured trains, buildings
                    // and tiles whose NumberOfTurnsAtLowProd is not 0 are excluded.
                    resupplyHP_Button.interactable = false;
                    resupplyAmmo_Button.interactable = false;
                    resupplyFuel_Button.interactable = false;
                    resupplyBoth_Button.interactable = false;
                    if (MapGO.selectedUnitGO.unit.MaxMP > 0) //hq or units that can't move
                    {
                        if ((MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.AIRPORT && MapGO.selectedUnitGO.unit.IsParatrooper) ||
                            (MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.HARBOUR || MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.CITY || MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.FACTORY || MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.REFINERY || MapGO.selectedUnitGO.HasAvailableRailroadNearby()))
                        {
                            if (!MapGO.selectedUnitGO.unit.IsArmouredTrain && MapGO.selectedUnitGO.unit.FilterType != "FilterBuilding" && MapGO.selectedUnitGO.tileGO.tile.NumberOfTurnsAtLowProd == 0)
                            {
                                embarkDisembark_Button.interactable = true;
                            }
                            else
                            {
                                embarkDisembark_Button.interactable = false;
                            }
                        }
                        else
                        {
                            embarkDisembark_Button.interactable = false;
                        }
                    }
                    else
                    {
                        embarkDisembark_Button.interactable = false;
                    }
                }
                else
                {
                    // Other units use exactly the same embark test as units on a train.
                    if (MapGO.selectedUnitGO.unit.MaxMP > 0) //hq or units that can't move
                    {
                        if ((MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.AIRPORT && MapGO.selectedUnitGO.unit.IsParatrooper) ||
                            (MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.HARBOUR || MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.CITY || MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.FACTORY || MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.REFINERY || MapGO.selectedUnitGO.HasAvailableRailroadNearby()))
                        {
                            if (!MapGO.selectedUnitGO.unit.IsArmouredTrain && MapGO.selectedUnitGO.unit.FilterType != "FilterBuilding" && MapGO.selectedUnitGO.tileGO.tile.NumberOfTurnsAtLowProd == 0)
                            {
                                embarkDisembark_Button.interactable = true;
                            }
                            else
                            {
                                embarkDisembark_Button.interactable = false;
                            }
                        }
                        else
                        {
                            embarkDisembark_Button.interactable = false;
                        }
                    }
                    else
                    {
                        embarkDisembark_Button.interactable = false;
                    }

                    // Unlike planes and boats, ground units need no nearby supply tile, only the
                    // action point and per-button conditions. Example: a unit with 2 action
                    // points, full HP, and ammo and fuel both below max with neither flag set gets
                    // ammo, fuel and both enabled, and HP disabled.
                    if (MapGO.selectedUnitGO.unit.ActionPoints > 0)
                    {
                        if (MapGO.selectedUnitGO.unit.CurrHP < MapGO.selectedUnitGO.unit.MaxHP && MapGO.selectedUnitGO.unit.ActionPoints >= 2)
                        {
                            resupplyHP_Button.interactable = true;
                        }
                        else
                        {
                            resupplyHP_Button.interactable = false;
                        }
                        if (MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo && !MapGO.selectedUnitGO.unit.HasResuppliedAmmo && MapGO.selectedUnitGO.unit.ActionPoints >= 2)
                        {
                            resupplyAmmo_Button.interactable = true;
                        }
                        else
                        {
                            resupplyAmmo_Button.interactable = false;
                        }
                        if (MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy && !MapGO.selectedUnitGO.unit.HasResuppliedFuel && MapGO.selectedUnitGO.unit.ActionPoints >= 2)
                        {
                            resupplyFuel_Button.interactable = true;
                        }
                        else
                        {
                            resupplyFuel_Button.interactable = false;
                        }
                        if (MapGO.selectedUnitGO.unit.CurrAutonomy != MapGO.selectedUnitGO.unit.MaxAutonomy && MapGO.selectedUnitGO.unit.CurrAmmo != MapGO.selectedUnitGO.unit.MaxAmmo && !MapGO.selectedUnitGO.unit.HasResuppliedFuel && !MapGO.selectedUnitGO.unit.HasResuppliedAmmo && MapGO.selectedUnitGO.unit.ActionPoints >= 2)
                        {
                            resupplyBoth_Button.interactable = true;
                        }
                        else
                        {
                            resupplyBoth_Button.interactable = false;
                        }

                    }
                    else
                    {
                        resupplyHP_Button.interactable = false;
                        resupplyAmmo_Button.interactable = false;
                        resupplyFuel_Button.interactable = false;
                        resupplyBoth_Button.interactable = false;
                    }
                }

            }
            else
            {
                // Without a human-owned selected unit, only undo and upgrade are switched off
                // here.
                undo_Button.interactable = false;
                upgrade_button.interactable = false;
            }
        }

        // Return sends the chat message whenever MultiplayerChat reports typing. This check sits
        // outside the input-field gate and the end-of-scenario branch, so it also runs after the
        // scenario has ended.
        if (MultiplayerChat.isTyping && Input.GetKeyDown(KeyCode.Return))
        {
            SendMessage();
        }
    }
}
