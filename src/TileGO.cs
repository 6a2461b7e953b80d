/*
 * Runs a single map tile's scene object: it renders the tile and its fog-of-war tint, turns mouse
 * input on the tile into unit moves, deployments and waypoint edits, and applies game rules when a
 * unit is deployed or a victory point is captured. Data flows from the shared Tile model into
 * sprites, flags, city labels and UI panels. Changes are mirrored to other clients through
 * Turns.instance.Execute_RPC. SpawnUnit, CaptureVP and BuildTile read and write shared static
 * state on MapGO, ReservePanelGO and UIManager, so the order of steps inside them matters.
 * CaptureVP must read the losing owner before it reassigns tile ownership near its end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;
using Photon.Pun;
using System;

public class TileGO : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField] private SpriteRenderer _spriteRenderer;
    /// <summary>
    /// Tint applied to the sprite renderer when fog of war is lifted; RemoveFogOfWar writes it
    /// back.
    /// </summary>
    [SerializeField] private Color _clearColor;
    /// <summary>
    /// Tint applied while the tile is hidden; SetFogOfWar writes it.
    /// </summary>
    [SerializeField] private Color _fogOfWarColor;
    public LineRenderer lineRenderer;

    [Header("RUNTIME INFOS")]
    public bool isInFogOfWar;
    /// <summary>
    /// The tile holds at most one air unit and one ground unit; SpawnUnit refuses to deploy into an
    /// occupied slot and keeps only the newest slot's object active.
    /// </summary>
    public UnitGO airUnitGO;
    public UnitGO groundUnitGO;
    public GameObject cityNameGO;
    public GameObject flagGO;
    public GameObject smoke;
    public GameObject buildingIcon;
    /// <summary>
    /// Model data this object displays and mutates; almost every method dereferences it without a
    /// null check, so it must be assigned before any mouse event or call arrives.
    /// </summary>
    public Tile tile;

    /// <summary>
    /// Set when another unit opens this tile for deployment; the next successful SpawnUnit marks
    /// that unit as having built and clears this reference, so one opening serves one deployment.
    /// </summary>
    public UnitGO unitGOmakingThisTileAvailableForDeployment;

    //-------------------------------------------------------------------------------
    void OnMouseEnter()
    {
        // Fills the hover info panel only when the player has enabled tile info in settings.
        if (PlayerSettings.GetInstance().ShowInfoTile)
        {
            UIManager.instance.tileInfoRepresentation_Image.sprite = this._spriteRenderer.sprite;
            UIManager.instance.frozenTile_Image.gameObject.SetActive(tile.isFrozen);
            UIManager.instance.tileInfoRepresentation_Image.transform.parent.gameObject.SetActive(true);
            UIManager.instance.tileDamageModifier_Text.text = tile.DamageModificator.ToString() + "%";
            UIManager.instance.tileMPCost_Text.text = tile.MPCost.ToString();

            UIManager.instance.tileType_Text.text = tile.GetLocalizedDisplayName();
            UIManager.instance.tileCoordinates_Text.text = tile.PosX.ToString() + ", " + tile.PosY.ToString();

            // A nonzero editor income overrides the tile's normal production; oldProd keeps this
            // base so that every policy bonus below is a share of the base, not of a running
            // total.
            int productionToShow = tile.EditorOverwrite_income != 0 ? tile.EditorOverwrite_income : tile.MoneyProductionPerTurn;
            int oldProd = productionToShow;
            // Production modifiers apply only to victory-point tiles; other tiles always show
            // their base value.
            if (tile.IsVictoryPoint)
            {
                // A tile still in low-production turns shows 0, and an occupied tile shows its
                // occupied production instead of the base.
                if (tile.NumberOfTurnsAtLowProd > 0)
                {
                    productionToShow = 0;
                }
                else if (tile.ownerPlayer != null && tile.OriginalCountryOwner != tile.ownerPlayer.Country)
                {
                    productionToShow = tile.OccupiedMoneyProductionPerTurn;
                }
                // Each bonus is a rounded share of oldProd, added to or subtracted from
                // productionToShow. Example: oldProd 100, occupied factory with
                // OccupiedMoneyProductionPerTurn 50 and Industrial_overtime active gives 50 + 35 =
                // 85.
                if (tile.ownerPlayer != null && oldProd > 0)
                {
                    //If minimized destruction is active, increase economy by 50% eventhough the tiles is being bombarded
                    if (tile.NumberOfTurnsAtLowProd > 0 && tile.ownerPlayer.HasActivePolicy(Policies.Type.Minimized_destruction))
                    {
                        // Under Minimized_destruction a bombarded tile starts from 0 and gains
                        // half the base, so oldProd 40 shows 20.
                        productionToShow += (int)Math.Round(oldProd * 0.500f, MidpointRounding.ToEven);
                    }
                    //If Industrial overtime is active, increase the production on factories, refineries and decrease it on villages
                    if (tile.ownerPlayer.HasActivePolicy(Policies.Type.Industrial_overtime))
                    {
                        // Factories and refineries gain 35% of base; a tile whose Name is exactly
                        // "Village" loses 40%, so base 20 becomes 20 - 8 = 12.
                        if (tile.enumType == TileTypes.FACTORY || tile.enumType == TileTypes.REFINERY)
                        {
                            productionToShow += (int)Math.Round(oldProd * 0.35f, MidpointRounding.ToEven);
                        }
                        else if (tile.Name == "Village")
                        {
                            productionToShow -= (int)Math.Round(oldProd * 0.40f, MidpointRounding.ToEven);
                        }
                    }
                    //If Early Mobilization is active, increase the production of all tiles
                    if (tile.ownerPlayer.HasActivePolicy(Policies.Type.Early_mobilization))
                    {
                        productionToShow += (int)Math.Round(oldProd * 0.05f, MidpointRounding.ToEven);
                    }
                    else if (tile.ownerPlayer.HasActivePolicy(Policies.Type.Partial_mobilization))
                    {
                        productionToShow += (int)Math.Round(oldProd * 0.10f, MidpointRounding.ToEven);
                    }
                    else if (tile.ownerPlayer.HasActivePolicy(Policies.Type.War_economy))
                    {
                        productionToShow += (int)Math.Round(oldProd * 0.15f, MidpointRounding.ToEven);
                    }
                    else if (tile.ownerPlayer.HasActivePolicy(Policies.Type.Total_mobilization))
                    {
                        productionToShow += (int)Math.Round(oldProd * 0.25f, MidpointRounding.ToEven);
                    }
                    //if occupied, see if there's a bonus
                    if (tile.OriginalCountryOwner != tile.ownerPlayer.Country)
                    {
                        if (tile.ownerPlayer.HasActivePolicy(Policies.Type.Balanced_Approach))
                        {
                            productionToShow += (int)Math.Round(oldProd * 0.15f, MidpointRounding.ToEven);
                        }
                        else if (tile.ownerPlayer.HasActivePolicy(Policies.Type.Aggressive_Approach))
                        {
                            productionToShow += (int)Math.Round(oldProd * 0.08f, MidpointRounding.ToEven);
                        }
                        else if (tile.ownerPlayer.HasActivePolicy(Policies.Type.Secret_Police))
                        {
                            productionToShow += (int)Math.Round(oldProd * 0.05f, MidpointRounding.ToEven);
                        }
                        else if (tile.ownerPlayer.HasActivePolicy(Policies.Type.Forced_labor))
                        {
                            productionToShow += (int)Math.Round(oldProd * 0.30f, MidpointRounding.ToEven);
                        }

                    }
                }
            }
            // When modifiers changed the value, the base is shown in parentheses, for example "85
            // (100)".
            if (productionToShow != oldProd)
            {
                UIManager.instance.tileProduction_text.text = productionToShow.ToString() + " (" + oldProd.ToString() + ")";
            }
            else
            {
                UIManager.instance.tileProduction_text.text = productionToShow.ToString();
            }
            
            // The flag comes from terrainOwner, not ownerPlayer; a tile with no terrain owner
            // shows the neutral flag.
            if (tile.terrainOwner == null)
            { UIManager.instance.tileInfoOwnerCountry_Image.sprite = StaticClass.GetFlagSprite("Neutral"); }
            else { UIManager.instance.tileInfoOwnerCountry_Image.sprite = StaticClass.GetFlagSprite(tile.terrainOwner.Country); }
        }
        // Path preview runs only for a human turn with an idle selected unit and the pointer not
        // over UI; the preview is drawn only when this tile is among the unit's reachable tiles,
        // and any previous preview is destroyed otherwise.
        if (PlayerSettings.GetInstance().ShowUnitMovePath && MapGO.selectedUnitGO != null && !MapGO.selectedUnitGO.isMoving && !Turns.currPlayer.IsComputer && !StaticClass.IsPointerOverUIObject())
        {
            if (MapGO.selectedUnitGO.listOfpotentialTiles.Contains(this))
            {
                MapGO.selectedUnitGO.GetPathToTile(this.tile, false, true);
            }
            else
            {
                Destroy(UIManager.instance.unitMovePath);
            }
        }
    }
    //-------------------------------------------------------------------------------
    void OnMouseOver()
    {
        // While the tile manager is open, a left click is handed to it and every normal game input
        // below is skipped.
        if (TilesManagerGO.isOpen)
        {
            if (Input.GetMouseButtonDown(0) && !StaticClass.IsPointerOverUIObject())
            {
                TilesManagerGO.instance.ClickedOnTile(this);
            }
        }
        else
        {
            // The move key counts as a click only on release and only when the waypoint key is not
            // held. With camera dragging on left click enabled, the press must also have lasted
            // under 0.2 seconds, so drags don't issue orders.
            if (Input.GetKeyUp(PlayerSettings.GetInstance().MoveUnit) && !Input.GetKey(PlayerSettings.GetInstance().Waypoints))
            {
                if (!PlayerSettings.GetInstance().MoveCameraWithLeftClick 
                    || (PlayerSettings.GetInstance().MoveCameraWithLeftClick && UIManager.LeftClickTime < 0.2f))
                {
                    // The stopwatch check requires more than 100 ms since it was last restarted,
                    // and the unit moves only when nothing is over the pointer and no UI panel is
                    // open.
                    if (MainMenu.stopwatchAttackMovement.ElapsedMilliseconds > 100 && !EventSystem.current.IsPointerOverGameObject() && MapGO.selectedUnitGO != null && !UIManager.isUIOpen)
                    {
                        // MoveUnitToTile reads its target from MapGO.clickedTile, so the static
                        // must be set first.
                        MapGO.clickedTile = this;
                        MapGO.selectedUnitGO.MoveUnitToTile();
                    }
                }
            }
            // The same release also tries a deployment; SpawnUnit returns at once when no reserve
            // unit is selected, so usually only one of the two blocks has an effect.
            if (Input.GetKeyUp(PlayerSettings.GetInstance().MoveUnit) && !Input.GetKey(PlayerSettings.GetInstance().Waypoints))
            {
                if (!PlayerSettings.GetInstance().MoveCameraWithLeftClick ||
                    (PlayerSettings.GetInstance().MoveCameraWithLeftClick && UIManager.LeftClickTime < 0.2f))
                {
                    if (!EventSystem.current.IsPointerOverGameObject())
                    {
                        MapGO.clickedTile = this;
                        SpawnUnit(true, true, true);
                    }
                }
            }
            // Pressing the move key with the waypoint key held toggles this tile as a waypoint of
            // the selected unit and refreshes the waypoint display.
            if (Input.GetKeyDown(PlayerSettings.GetInstance().MoveUnit) && Input.GetKey(PlayerSettings.GetInstance().Waypoints) && MapGO.selectedUnitGO)
            {
                ManageWaypoints();
                UIManager.instance.ShowWaypoints(MapGO.selectedUnitGO.unit);
            }
        }
    }
    //-------------------------------------------------------------------------------
    void ManageWaypoints()
    {
        // Waypoints are stored as {x, y} arrays. Clicking a tile already in the list removes its
        // first match and stops; otherwise the tile is appended to the end, so repeated clicks
        // toggle it.
        for (int i = 0; i < MapGO.selectedUnitGO.unit.Waypoints.Count; i++)
        {
            if (MapGO.selectedUnitGO.unit.Waypoints[i][0] == this.tile.PosX &&
                MapGO.selectedUnitGO.unit.Waypoints[i][1] == this.tile.PosY)
            {
                MapGO.selectedUnitGO.unit.Waypoints.RemoveAt(i);
                return;
            }
        }
        MapGO.selectedUnitGO.unit.Waypoints.Add(new int[] { this.tile.PosX, this.tile.PosY });
    }
    //-------------------------------------------------------------------------------
    public void SetVPFlag()
    {
        // Only victory points get a flag; any existing flag is destroyed first so calling this
        // again replaces rather than stacks flags.
        if (!tile.IsVictoryPoint) { return;}

        if (flagGO != null) { Destroy(flagGO); }

        GameObject currFlag;
        // The flag prefab depends on objective rank: primary takes precedence over secondary, and
        // anything else gets the normal flag.
        if (tile.PrimaryObjective) 
        { 
            currFlag = Instantiate(Resources.Load<GameObject>("Flags/Major VP"), transform); 
        }
        else if (tile.SecondaryObjective)
        {
            currFlag = Instantiate(Resources.Load<GameObject>("Flags/Secondary VP"), transform);
        }
        else 
        {
            currFlag = Instantiate(Resources.Load<GameObject>("Flags/Normal VP"), transform); 
        }
        flagGO = currFlag;
        // The flag sits 1 unit left and 2.3 units above the tile centre, at z -0.9.
        currFlag.transform.position = new Vector3(transform.position.x - 1, transform.position.y + 2.3f, -0.9f);

        // Stays neutral unless OwnerName matches a player's Name; a match also rewrites
        // ownerPlayer and terrainOwner from that name, so this method resolves ownership as well
        // as drawing it.
        string currFlagCountry = "Neutral";

        if (tile.OwnerName != null)
        {
            foreach (Player player in GameData.GetInstance().listOfPlayers)
            {
                if (tile.OwnerName == player.Name)
                {
                    this.tile.ownerPlayer = player;
                    tile.terrainOwner = tile.ownerPlayer;
                    currFlagCountry = player.Country;
                    break;
                }
            }
        }
        currFlag.transform.Find("Flag representation").GetComponentInChildren<SpriteRenderer>().sprite = StaticClass.GetFlagSprite(currFlagCountry);
    }
    //-------------------------------------------------------------------------------
    public void SetCityName()
    {
        // Tiles without a city name get no label; an existing label object is reused and only
        // repositioned and retexted.
        if (string.IsNullOrEmpty(tile.CityName)) { return; }

        if (cityNameGO == null)
        {
            cityNameGO = Instantiate(Resources.Load<GameObject>("CityNames/City Name"), transform);
        }
        cityNameGO.transform.position = new Vector3(transform.position.x, transform.position.y - 2.5f, -0.9f);
        // Asterisks in the stored name display as spaces, while the object name keeps the raw
        // string.
        cityNameGO.GetComponent<TextMeshPro>().text = tile.CityName.Replace('*', ' ');
        cityNameGO.name = tile.CityName;
    }
    //-------------------------------------------------------------------------------
    public void SpawnUnit(bool p_playSound, bool p_sendRPC, bool p_selectNextUnitToDeploy = false)
    {
        // Deployment needs a selected reserve unit and a tile in the current spawnable list;
        // building-type reserve entries turn this tile into a building instead of placing a unit.
        if (ReservePanelGO.selectedUnit == null) { return; }

        if (!MapGO.listOfSpawnableTiles.Contains(this)) { return; }

        if (ReservePanelGO.selectedUnit.TileBuilding)
        {
            BuildTile(ReservePanelGO.selectedUnit);
            return;
        }

        // Planes need a free air slot and every other type a free ground slot; otherwise nothing
        // happens and the reserve selection is kept.
        if (ReservePanelGO.selectedUnit.Type == "Plane" && airUnitGO != null ||
            ReservePanelGO.selectedUnit.Type != "Plane" && groundUnitGO != null)
                return;


        //Instantiate the unit
        UnitGO unitToSpawnGO;
        // Core units use their own prefab; both prefabs are loaded from Resources on every call.
        if (!ReservePanelGO.selectedUnit.IsCoreUnit)
        {
            unitToSpawnGO = Instantiate(Resources.Load<UnitGO>("Prefabs/Unit prefab"));
        }
        else
        {
            unitToSpawnGO = Instantiate(Resources.Load<UnitGO>("Prefabs/Unit prefab core"));
        }
        unitToSpawnGO.spawnTime = Time.time;
        unitToSpawnGO.unit = ReservePanelGO.selectedUnit;
        unitToSpawnGO.unit.unitGO = unitToSpawnGO;
        unitToSpawnGO.unit.IsReserve = false;
        unitToSpawnGO.unit.IsDefensive = false;
        // The reserve buttons are rebuilt for the editor or a human turn, since the unit has just
        // left the reserve.
        if (MainMenu.isEditor || !Turns.currPlayer.IsComputer)
        {
            ReservePanelGO.instance.GenerateButtonsList();
        }

        //Set proper alpha for fog of war
        if (this.isInFogOfWar)
        {
            // A unit deployed under fog is made fully transparent so it stays hidden.
            unitToSpawnGO.backgroundSprite.color = new Color(1, 1, 1, 0);
            unitToSpawnGO.unitSprite.color = new Color(1, 1, 1, 0);
        }

        //Update player's number of units bought this turn
        Player playerOwningTheUnit;
        // The buy counters update only when the owner name resolves; playerOwningTheUnit is then
        // also used as the unit's owner below.
        if (GameData.GetInstance().FindPlayerByName(unitToSpawnGO.unit.OwnerName, out playerOwningTheUnit))
        {
            playerOwningTheUnit.TurnUnitsBought++;
            playerOwningTheUnit.TotalUnitsBought++;
        }

        //Set the right commisssion date
        unitToSpawnGO.unit.SetCommissionDate();

        //Initialize transform and position
        unitToSpawnGO.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, -1f);
        unitToSpawnGO.tileGO = this;
        if (!MainMenu.isEditor)
        {
            unitToSpawnGO.transform.SetParent(UIManager.instance.unitsParent);
            if (unitToSpawnGO.unit.IsCommander)
            {
                MapGO.listOfAllGeneralsOnTheMap.Add(unitToSpawnGO);
            }
        }
        else
        {
            unitToSpawnGO.transform.SetParent(MapEditorGO.instance.unitParent);
        }


        //Initialize unit owner
        unitToSpawnGO.unit.OwnerPlayer = playerOwningTheUnit;

        // Automatic resupply is taken from the owner's order-of-battle setting at the moment of
        // deployment.
        unitToSpawnGO.unit.AutoSupplies = unitToSpawnGO.unit.OwnerPlayer.OOBautoSupplies;

        //Check if its a boat!
        if (this.tile.enumType == TileTypes.SEA && unitToSpawnGO.unit.Type != "Boat" && unitToSpawnGO.unit.Type != "Plane")
        {
            // A non-naval, non-air unit placed on sea becomes a transport: its real MaxMP and
            // autonomy are saved in the Tamp fields, and it gets 5 MP and 100 autonomy, both
            // refilled to full.
            unitToSpawnGO.unit.Type = "Boat";
            unitToSpawnGO.unit.IsOnBoat = true;
            unitToSpawnGO.unit.TampMaxMP = unitToSpawnGO.unit.MaxMP;
            unitToSpawnGO.unit.TampMaxAutonomy = unitToSpawnGO.unit.MaxAutonomy;
            unitToSpawnGO.unit.TampAutonomy = unitToSpawnGO.unit.TampMaxAutonomy;
            unitToSpawnGO.unit.MaxMP = 5;
            unitToSpawnGO.unit.MaxAutonomy = 100;
            unitToSpawnGO.unit.CurrMP = unitToSpawnGO.unit.MaxMP;
            unitToSpawnGO.unit.CurrAutonomy = unitToSpawnGO.unit.MaxAutonomy;
        }

        // Revealing the area around the unit happens after the boat conversion and before any
        // visibility checks on this tile.
        unitToSpawnGO.RemoveFogOfWarAroundUnit();

        //Initialize Name and place in the right parent
        unitToSpawnGO.name = unitToSpawnGO.unit.ID.ToString();

        //Initialize display of core units
        if (UIManager.instance.coreUnitsPanel.activeSelf && unitToSpawnGO.unit.IsCoreUnit)
        {
            // The core units panel is regenerated only when it is already visible and the new unit
            // is a core unit.
            UIManager.instance.GenerateCoreUnitsSlots();
        }

        //SFX
        if (p_playSound)
        {
            string soundData = "";

            // Sound choice follows the first matching rule: buildings (MaxMP 0 or building
            // filter), boats, non-paratrooper infantry, artillery or AA, planes or paratroopers,
            // then tanks; other types play nothing.
            if (unitToSpawnGO.unit.MaxMP == 0 || unitToSpawnGO.unit.FilterType == "FilterBuilding")
            {
                SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Deploy building"));
            }
            else if (unitToSpawnGO.unit.Type == "Boat")
            {
                SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Deploy ship"));
            }
            else if (unitToSpawnGO.unit.FilterType == "FilterInfantry" && !unitToSpawnGO.unit.IsParatrooper)
            {
                SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Deploy infantry"));

            }
            else if (unitToSpawnGO.unit.Type == "Artillery" || unitToSpawnGO.unit.Type == "AA")
            {
                SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Deploy artillery"));
            }
            else if (unitToSpawnGO.unit.Type == "Plane" || unitToSpawnGO.unit.IsParatrooper)
            {
                SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Deploy plane"));
            }
            else if (unitToSpawnGO.unit.Type == "Tank")
            {
                SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Deploy tank"));
            }

            if (p_sendRPC)
            {
                // Other clients are told to play a sound at this tile's coordinates on the UI
                // channel.
                Turns.instance.Execute_RPC("RPC_PlaySound", "O", new object[] { tile.PosX, tile.PosY, soundData, "UI" });
            }
        }

        // The unit is registered in the Tile model and in this object's slot; the new unit's layer
        // is shown and the other slot's object is hidden, with UIManager.showAirUnit recording
        // which layer is visible.
        if (unitToSpawnGO.unit.Type == "Plane")
        {
            unitToSpawnGO.tileGO.tile.AirUnit = unitToSpawnGO.unit;
            airUnitGO = unitToSpawnGO;
            airUnitGO.gameObject.SetActive(true);
            UIManager.showAirUnit = true;
            if (groundUnitGO != null) { groundUnitGO.gameObject.SetActive(false); }
        }
        else
        {
            unitToSpawnGO.tileGO.tile.GroundUnit = unitToSpawnGO.unit;
            groundUnitGO = unitToSpawnGO;
            groundUnitGO.gameObject.SetActive(true);
            UIManager.showAirUnit = false;
            if (airUnitGO != null) { airUnitGO.gameObject.SetActive(false);}
        }

        // A freshly deployed unit is marked as having moved and attacked with no action points, so
        // it cannot act this turn; partisans are the exception and get 2 action points with both
        // flags cleared.
        unitToSpawnGO.unit.HasAttacked = true;
        unitToSpawnGO.unit.HasMoved = true;
        unitToSpawnGO.unit.NumberOfTimesTheUnitMoved = 2;
        unitToSpawnGO.unit.ActionPoints = 0;
        if (unitToSpawnGO.unit.IsPartisans) 
        {
            unitToSpawnGO.unit.ActionPoints = 2;
            unitToSpawnGO.unit.HasAttacked = false;
            unitToSpawnGO.unit.HasMoved = false;
        }

        //Manage the visual indicator for two units on same tile
        unitToSpawnGO.ManageTwoUnitsIndicator();

        //Manage info container of unit
        unitToSpawnGO.ManageUnitInfoContainer();

        // Pathing state is reset and the reserve selection cleared before the RPCs, so a later
        // click on another tile does not deploy the same unit again.
        MapGO.IsPathing = false;

        //Unselecting reserve element
        ReservePanelGO.selectedUnit = null;
        ReservePanelGO.instance.CheckNotificationForUnitsWeCanDeploy();

        unitToSpawnGO.SetSprite();

        //RPC Calls
        if (p_sendRPC)
        {
            // Remote clients first create the unit at these coordinates, then receive a full sync
            // of its state.
            Turns.instance.Execute_RPC("RPC_SpawnUnit", "O", new object[] { tile.PosX, tile.PosY, unitToSpawnGO.unit });
            Turns.instance.Execute_RPC("RPC_SyncUnit", "O", new object[] { unitToSpawnGO.unit, true });
        }

        // Deploying onto a capturable victory point immediately attempts a capture with whichever
        // ground unit now occupies the tile; CaptureVP applies its own checks, including war
        // status.
        if (this.tile.IsVictoryPoint && this.tile.Capturable && groundUnitGO != null)
        {
            CaptureVP(groundUnitGO.unit);
        }
        
        if (this.isInFogOfWar == false)
        {
            // Visible deployments pop in: scale starts at one and tweens back to the prefab scale,
            // and both sprites fade from alpha 0 to 1 over 0.15 seconds.
            Vector3 startScale = unitToSpawnGO.transform.localScale;
            unitToSpawnGO.transform.localScale = Vector3.one;
            LeanTween.scale(unitToSpawnGO.gameObject, startScale, 0.15f);
            Color spriteColor = unitToSpawnGO.backgroundSprite.color;
            Color symbolColor = unitToSpawnGO.unitSprite.color;
            unitToSpawnGO.backgroundSprite.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, 0f);
            unitToSpawnGO.unitSprite.color = new Color(symbolColor.r, symbolColor.g, symbolColor.b, 0f);
            LeanTween.alpha(unitToSpawnGO.gameObject, 1f, 0.15f);
        }

        //If we use build from factory, flag our factory as having built after deploying its unit
        if (unitGOmakingThisTileAvailableForDeployment != null)
        {
            unitGOmakingThisTileAvailableForDeployment.unit.HasBuilt = true;
            unitGOmakingThisTileAvailableForDeployment = null;
        }
        // The computer player skips all reserve panel handling below.
        if (Turns.currPlayer.IsComputer) { return; }


        UIManager.instance.RefreshIncomePerTurnUI();
        //Check if there's more unit in the reserve to deploy, if yes we don't close the CL
        foreach (Unit unitToDeploy in Turns.currPlayer.ListOfUnits)
        {
            if (unitToDeploy.IsReserve)
            {
                //If yes and asked for, we select the next element in the reserve panel
                if (p_selectNextUnitToDeploy) 
                {
                    ReservePanelGO.instance.SelectNextUnitToDeploy();
                }
                return;
            }
        }
        //If no, we close
        ReservePanelGO.instance.StartCoroutine(ReservePanelGO.instance.CloseReservePanel());
    }
    //-------------------------------------------------------------------------------
    public void CaptureVP(Unit p_unitConquering)
    {
        // Captures are refused for non-capturable or non-VP tiles, trains, embarked units,
        // buildings, undamaged supply ships or convoys, planes, droppable units, and any unit
        // whose owner is not at war with the tile owner.
        if (!tile.Capturable) { return; }
        if (!tile.IsVictoryPoint) { return; }

        if (p_unitConquering.IsTrain || p_unitConquering.IsOnBoat) { return; }

        if (p_unitConquering.FilterType == "FilterBuilding") { return; }
        //Allows to regain a supply VP without doing damage by just placing a undamaged supply ship on it.
        if (p_unitConquering.IsSupplyShip && p_unitConquering.HardDamage == 0 || p_unitConquering.IsConvoy && p_unitConquering.HardDamage == 0) { return; }
        if (p_unitConquering.Type == "Plane") { return; }
        if (p_unitConquering.IsDropable) { return; }
        if (!p_unitConquering.OwnerPlayer.IsAtWarWith(tile.ownerPlayer)) { return; }

        //Manage neutral country faction here
        if (tile.ownerPlayer.Faction == "Neutral" && tile.ownerPlayer.Country != "Neutral")
        {
            if (p_unitConquering.OwnerPlayer.Faction == "Axis") { tile.ownerPlayer.Faction = "Allies"; }
            else if (p_unitConquering.OwnerPlayer.Faction == "Allies") { tile.ownerPlayer.Faction = "Axis"; }
            else if (tile.ownerPlayer.Ideology == "Fascism" || tile.ownerPlayer.Ideology == "National Socialism") { tile.ownerPlayer.Faction = "Axis"; }
            else if (tile.ownerPlayer.Ideology == "Democracy" || tile.ownerPlayer.Ideology == "Neutral") { tile.ownerPlayer.Faction = "Allies"; }
            else if (tile.ownerPlayer.Ideology == "Communism") { tile.ownerPlayer.Faction = "Communists"; }
        }

        // Stats and XP go to the captor before any ownership change.
        p_unitConquering.OwnerPlayer.NumberOfVPEverConquered++;
        //Add XP to the unit that captured the VP
        p_unitConquering.AddXP(3, true, true);
        //Deny the reward if the losing owner has the scorched earth policy
        if (tile.enumType != TileTypes.SEA && tile.ownerPlayer.HasActivePolicy(Policies.Type.Scorched_earth))
        {
            tile.NumberOfTurnsAtLowProd = 3;
            GameObject currDamageText = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Damage_Text"));
            // The floating-damage behaviour is stripped so the label stays still; it scales in
            // over 0.5 seconds and is destroyed after 2.
            Destroy(currDamageText.GetComponent<DamageTextGO>());
            currDamageText.transform.SetParent(transform);
            currDamageText.GetComponent<TextMeshPro>().text = LocalizationManager.Translate("action-scorched earth");
            Vector3 pos = new Vector3(transform.position.x, transform.position.y + 5, -20);
            currDamageText.transform.position = pos;
            currDamageText.transform.localScale = Vector3.zero;
            LeanTween.scale(currDamageText, Vector3.one, 0.5f).setEaseOutCubic();
            Destroy(currDamageText, 2);
            SetSmoke();
        }
        else
        {
            //If we had bombarded in the past the we are unable to profit from the VP
            if (tile.NumberOfTurnsSinceVPGotCaptured - tile.GetMinimumOccupancyForWork() >= 0)
            {
                // The green "+reward" text appears only on tiles not under fog.
                p_unitConquering.OwnerPlayer.AddMoney(tile.MoneyReward, false);
                if (!isInFogOfWar)
                {
                    GameObject currDamageText = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Damage_Text"), transform);
                    currDamageText.GetComponent<TextMeshPro>().text = "+" + tile.MoneyReward.ToString();
                    currDamageText.GetComponent<TextMeshPro>().color = new Color(0.2f, 0.6f, 0.2f, 1f);
                    currDamageText.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 3.0f, -20);
                    currDamageText.transform.localScale = Vector3.zero;
                    LeanTween.scale(currDamageText, Vector3.one, 0.5f).setEaseOutCubic();
                    Destroy(currDamageText, 2);
                }
            }
        }
        //Add HQ points
        if (tile.PrimaryObjective) { p_unitConquering.OwnerPlayer.AddHQPoints(3, false); }
        else if (tile.SecondaryObjective) { p_unitConquering.OwnerPlayer.AddHQPoints(2, false); }
        else { p_unitConquering.OwnerPlayer.AddHQPoints(1, false); }
        // Resetting the counter starts the waiting period that the reward check above relies on
        // for the next capture.
        tile.NumberOfTurnsSinceVPGotCaptured = 0;
        if (tile.PrimaryObjective) { MapGO.numberOfCapturedMajorVPByFaction++; }

        //Add to history
        if (tile.CityName != null)
        {
            // The history entry names the city, or the naval convoy route, or falls back to the
            // tile type.
            p_unitConquering.AddToHistory(LocalizationManager.Translate("history-captured vp") + tile.CityName);
        }
        else
        {
            if (tile.isNavalConvoyRoute)
            {
                p_unitConquering.AddToHistory(LocalizationManager.Translate("history-captured vp") + LocalizationManager.Translate("Naval Convoy Route"));
            }
            else
            {
                p_unitConquering.AddToHistory(LocalizationManager.Translate("history-captured vp") + tile.Type);
            }
        }

        //Notify player that VP was lost
        new Notification(NotificationTypes.VP_LOST, tile.ownerPlayer.Name, transform.position.x, transform.position.y, tile.PosX.ToString() + ":" + tile.PosY.ToString(), true);

        //Manage Morale
        List<Tile> listOfNearbyTiles = StaticClass.GetAllTilesInRadiusAround(tile, 5);
        foreach (Tile nearbyTile in listOfNearbyTiles)
        {
            if (nearbyTile.AirUnit != null && nearbyTile.AirUnit.OwnerPlayer != null)
            {
                if (nearbyTile.AirUnit.OwnerPlayer.Name == p_unitConquering.OwnerPlayer.Name) { nearbyTile.AirUnit.AddMorale(5); }
                else if (nearbyTile.AirUnit.OwnerPlayer.Name == tile.ownerPlayer.Name) { nearbyTile.AirUnit.AddMorale(-5); }
                else if (nearbyTile.AirUnit.OwnerPlayer.IsAlliedWith(p_unitConquering.OwnerPlayer)) { nearbyTile.AirUnit.AddMorale(2); }
                else if (nearbyTile.AirUnit.OwnerPlayer.IsAlliedWith(tile.ownerPlayer)) { nearbyTile.AirUnit.AddMorale(-2); }
            }
            if (nearbyTile.GroundUnit != null && nearbyTile.GroundUnit.OwnerPlayer != null)
            {
                if (nearbyTile.GroundUnit.OwnerPlayer.Name == p_unitConquering.OwnerPlayer.Name) { nearbyTile.GroundUnit.AddMorale(5); }
                else if (nearbyTile.GroundUnit.OwnerPlayer.Name == tile.ownerPlayer.Name) { nearbyTile.GroundUnit.AddMorale(-5); }
                else if (nearbyTile.GroundUnit.OwnerPlayer.IsAlliedWith(p_unitConquering.OwnerPlayer)) { nearbyTile.GroundUnit.AddMorale(2); }
                else if (nearbyTile.GroundUnit.OwnerPlayer.IsAlliedWith(tile.ownerPlayer)) { nearbyTile.GroundUnit.AddMorale(-2); }
            }
        }

        // The AI is told to rebuild its list of enemy victory points after a capture during its
        // turn.
        if (Turns.currPlayer.IsComputer) { AI.instance.needToRefreshEnemyVPs = true; }

        // Event triggers receive both the capturing and the losing player.
        CheckEventTrigger(p_unitConquering.OwnerPlayer, tile.ownerPlayer);

        //Check if the tile needs to go back to the original owner
        if (!string.IsNullOrEmpty(tile.OriginalCountryOwner))
        {
            Player player;
            if (GameData.GetInstance().FindPlayerByCountry(tile.OriginalCountryOwner, out player))
            {
                //If original owner still have claim AND he's allied to the player capturing
                if (player.IsAlliedWith(p_unitConquering.OwnerPlayer))
                {
                    tile.ownerPlayer = player;
                }
                else
                {
                    tile.ownerPlayer = p_unitConquering.OwnerPlayer;
                }
            }
            else
            {
                tile.ownerPlayer = p_unitConquering.OwnerPlayer;
            }
        }
        else
        {
            tile.ownerPlayer = p_unitConquering.OwnerPlayer;
        }

        // terrainOwner, OwnerName and the flag are all brought in line with the new owner; flagGO
        // is used here without a null check.
        tile.terrainOwner = tile.ownerPlayer;
        tile.OwnerName = tile.ownerPlayer.Name;
        flagGO.transform.Find("Flag representation").GetComponentInChildren<SpriteRenderer>().sprite = StaticClass.GetFlagSprite(tile.ownerPlayer.Country);

        UIManager.instance.UpdateVPtext();
        UIManager.instance.RefreshManpower();
        UIManager.instance.RefreshIncomePerTurnUI();

        // Remote clients replay the capture and receive the captor's updated state; the
        // end-of-scenario check runs after ownership has changed.
        Turns.instance.Execute_RPC("RPC_CaptureVP", "O", new object[] { tile.PosX, tile.PosY, p_unitConquering });
        Turns.instance.Execute_RPC("RPC_SyncUnit", "O", new object[] { p_unitConquering, false });
        MapGO.CheckIfEndOfScenario();

        //Remove ability to undo move for unit capturing the VP
        if (MapGO.selectedUnitGO != null)
        {
            // Undo is disabled for the selected unit because the capture's rewards and ownership
            // change are not reversed.
            MapGO.selectedUnitGO.canUndo = false;
        }


        //If we capture a balloon we kill it
        if (tile.AirUnit != null && tile.AirUnit.MaxMP == 0 && tile.AirUnit.Name.ToLower().Contains("balloon") && !p_unitConquering.OwnerPlayer.IsAlliedWith(tile.AirUnit.OwnerPlayer))
        {
            tile.AirUnit.unitGO.KillUnit(true, false);
        }
    }
    //-------------------------------------------------------------------------------
    void CheckEventTrigger(Player p_playerCapturing, Player p_playerLosing)
    {
        //Skip if we are in multiplayer but not the master
        if (StaticClass.IsRealtimeMultiplayer() && !PhotonNetwork.IsMasterClient)
        { return; }

        // Every map event is scanned; one capture can fire several events, but each event at most
        // once.
        foreach (Event currEvent in GameData.GetInstance().map.Events)
        {
            //Check if VP was lost
            if (currEvent.CheckType == CheckTypes.VP_LOSS)
            {
                // VP_LOSS fires when its single checked coordinate is this tile.
                if (currEvent.CheckTileCoordinateX == tile.PosX && currEvent.CheckTileCoordinateY == tile.PosY)
                {
                    Turns.instance.ProcessSingleEvent(currEvent, new EventData(p_playerCapturing, p_playerLosing));
                }
            }
            else if (currEvent.CheckType == CheckTypes.VPS_LOSSES)
            {
                // VPS_LOSSES fires only when this tile is in the event's list and every listed VP
                // is held by someone other than its original country.
                foreach (Coordinates coordinates in currEvent.VPsToBeLost)
                {
                    if (coordinates.posX == tile.PosX && coordinates.posY == tile.PosY)
                    {
                        //We check that all VPs from the list are owned by the country that is not the original one
                        if (AreAllVPsLost(currEvent, p_playerCapturing))
                        {
                            Turns.instance.ProcessSingleEvent(currEvent, new EventData(p_playerCapturing, p_playerLosing));
                        }
                        break;
                    }
                }

            }
            else if (currEvent.CheckType == CheckTypes.VPS_LOSSES_ONE_OF)
            {
                // VPS_LOSSES_ONE_OF fires as soon as this tile is any entry of the list.
                foreach (Coordinates coordinates in currEvent.VPsToBeLost)
                {
                    if (coordinates.posX == tile.PosX && coordinates.posY == tile.PosY)
                    {
                        Turns.instance.ProcessSingleEvent(currEvent, new EventData(p_playerCapturing, p_playerLosing));
                        break;
                    }
                }
            }
        }
    }
    //-------------------------------------------------------------------------------
    bool AreAllVPsLost(Event p_event, Player p_playerCapturing)
    {
        // Returns true only when every listed VP counts as lost; any single held or ownerless tile
        // makes it false.
        foreach (Coordinates c in p_event.VPsToBeLost)
        {
            //We don't check the tile that just got captured
            if (c.posX == tile.PosX && c.posY == tile.PosY)
            {
                // The just-captured tile is judged by the captor: capture by its original country
                // is a recovery, not a loss. Its current owner is not read, since ownership has
                // not yet been reassigned when this runs.
                if (tile.OriginalCountryOwner == p_playerCapturing.Country) { return false; }
                continue;
            }

            //We check if there's a false entry, if so we stop
            if (GameData.GetInstance().map.TilesTable[c.posX, c.posY].ownerPlayer == null)
            {
                return false;
            }

            //we check if the owner is the original one
            if (GameData.GetInstance().map.TilesTable[c.posX, c.posY].OriginalCountryOwner ==
                GameData.GetInstance().map.TilesTable[c.posX, c.posY].ownerPlayer.Country)
            { return false; }
        }
        return true;
    }
    //-------------------------------------------------------------------------------
    void BuildTile(Unit p_unit)
    {
        // The selected reserve entry is consumed up front, before any template is found.
        ReservePanelGO.selectedUnit.IsReserve = false;
        ReservePanelGO.selectedUnit = null;
        Player playerOwningThistile;
        // The new building belongs to the tile's terrain owner, or to the unit's owner by name
        // when the tile has none.
        if (tile.terrainOwner == null)
        {
            GameData.GetInstance().FindPlayerByName(p_unit.OwnerName, out playerOwningThistile);
        }
        else
        {
            playerOwningThistile = tile.terrainOwner;
        }


        // The reserve name "Airfield" is renamed to "Airport" before the template lookup by name.
        if (p_unit.Name == "Airfield") { p_unit.Name = "Airport"; }

        // Properties are copied from the first resource tile whose Name matches the unit's name;
        // with no match the tile stays unchanged apart from the runtime refresh at the end.
        foreach (Tile allTileFromResources in StaticClass.GetAllTiles())
        {
            if (allTileFromResources.Name == p_unit.Name)
            {
                SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Deploy building"));

                tile.Name = allTileFromResources.Name;
                tile.Type = allTileFromResources.Type;
                tile.FilterType = allTileFromResources.FilterType;
                tile.MPCost = allTileFromResources.MPCost;
                tile.MoneyProductionPerTurn = allTileFromResources.MoneyProductionPerTurn;
                tile.OccupiedMoneyProductionPerTurn = allTileFromResources.OccupiedMoneyProductionPerTurn;
                tile.Manpower = allTileFromResources.Manpower;
                tile.OccupiedManpower = allTileFromResources.OccupiedManpower;
                // The turns-since-capture counter is set high so that, unless the minimum
                // occupancy exceeds 255, the building pays a capture reward straight away.
                tile.NumberOfTurnsSinceVPGotCaptured = 255;
                tile.DamageModificator = allTileFromResources.DamageModificator;
                tile.terrainOwner = playerOwningThistile;
                tile.Capturable = allTileFromResources.Capturable;
                tile.NumberOfTurnsAtLowProd = 0;
                tile.IsReinforcementTile = allTileFromResources.IsReinforcementTile;
                tile.Railroad = allTileFromResources.Railroad;
                tile.Capturable = allTileFromResources.Capturable;
                tile.Bridge = allTileFromResources.Bridge;

                //Set Vp if necessary
                if (allTileFromResources.FilterType == "FilterVP" || allTileFromResources.FilterType == "FilterHarbour")
                {
                    tile.IsVictoryPoint = true;
                    tile.OwnerName = playerOwningThistile.Name;
                    tile.ownerPlayer = playerOwningThistile;
                    tile.OriginalCountryOwner = playerOwningThistile.Country;
                    SetVPFlag();
                    MapGO.listOfAllVps.Add(this);
                }

                // SetSprite redraws from the updated model and refreshes smoke, which the
                // production reset above just cleared.
                SetSprite();

                // For the AI the consumed unit is only flagged dead with zero max HP; a human's
                // unit is removed from its owner and the reserve UI refreshed.
                if (Turns.currPlayer.IsComputer)
                {
                    //Destroyed the unit received and ready to build
                    p_unit.MaxHP = 0;
                    p_unit.IsDead = true;

                }
                else
                {
                    playerOwningThistile.RemoveUnit(p_unit, true);
                    ReservePanelGO.instance.GenerateButtonsList();
                    if (!MainMenu.isEditor)
                    {
                        MapGO.instance.DestroyPotentialTilesAboveMap();
                        ReservePanelGO.instance.CheckNotificationForUnitsWeCanDeploy();
                    }
                }
                // Remote clients receive the whole updated tile with its coordinates.
                Turns.instance.Execute_RPC("RPC_SyncTile", "O", new object[] { tile, tile.PosX, tile.PosY });

                // In realtime multiplayer, achievements are granted only on the client whose
                // nickname matches the owner's.
                if (StaticClass.IsRealtimeMultiplayer() && ((StaticClass.IsRealtimeMultiplayer() && PhotonNetwork.LocalPlayer.NickName == playerOwningThistile.Nickname) == false)) { break; }
                if (p_unit.Name == "Factory") { SteamManager.UnlockAchievement("Build Factory"); }
                else if (p_unit.Name == "Airport") { SteamManager.UnlockAchievement("Build Airfield"); }
                else if (p_unit.Name == "Refinery") { SteamManager.UnlockAchievement("Build Refinery"); }
                else if (p_unit.Name == "Trenches") { SteamManager.UnlockAchievement("Build Trenches"); }
                break;
            }
        }
        // Runtime caches are refreshed after the loop, whether or not a template matched.
        tile.SetRuntimeOptimizations();
    }

    public void SetSprite()
    {
        // The sprite is looked up from the current model state, so call this after changing the
        // tile's type or name.
        _spriteRenderer.sprite = StaticClass.GetTileSprite(tile);
        SetSmoke();
    }

    public void SetSmoke()
    {
        //Instantiate the smoke
        if (tile.NumberOfTurnsAtLowProd > 0 && smoke == null)
        {
            smoke = Instantiate(Resources.Load<GameObject>("Destruction/Smoke"));
            smoke.transform.position = new Vector3(transform.position.x, transform.position.y, -1f);
        }
        else if (tile.NumberOfTurnsAtLowProd == 0 && smoke != null)
        {
            Destroy(smoke);
        }
    }

    public Sprite GetSprite() { return _spriteRenderer.sprite; }
    public Color GetSpriteColor() { return _spriteRenderer.color; }
    /// <summary>
    /// Copies only the hidden or visible state of another tile, applying it through the guarded
    /// setters so the tint always matches.
    /// </summary>
    public void CopyTileGOFogOfWarSetting(TileGO p_sourceTileGO)
    {
        if (p_sourceTileGO.isInFogOfWar)
        {
            SetFogOfWar();
        }
        else
        {
            RemoveFogOfWar();
        }

    }

    public void SetFogOfWar()
    {
        // Both fog setters return early when the state already matches, so repeated calls do not
        // rewrite the color.
        if (isInFogOfWar)
        { return; }

        isInFogOfWar = true;
        _spriteRenderer.color = _fogOfWarColor;
    }

    public void RemoveFogOfWar()
    {
        if (isInFogOfWar == false)
        { return; }

        isInFogOfWar = false;
        _spriteRenderer.color = _clearColor;
    }
}
