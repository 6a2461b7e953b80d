/*
 * Turns mouse and key input over one map tile in the scenario editor into edits of that tile's
 * Tile data and of the unit GameObjects placed on it. OnMouseOver is the single entry point and
 * runs several independent checks each frame: eyedropper, left-click painting or unit placement,
 * the right-click panel, and the toggle keys, each skipped while the pointer is over UI. For
 * painting, FindNeighboursWithBrushSize gathers the tiles inside the brush circle into
 * _listOfNeighbours, and SetTile then applies the current MapEditorGO paint mode to each of them.
 * Road, railroad and river strokes chain through the static MapEditorGO.previousTile, so each new
 * tile rewrites the previous tile's piece name from the direction of travel. State is shared
 * through static fields of MapEditorGO, ReservePanelGO and GameData, and groundUnitGO and
 * airUnitGO are kept in step with tile.GroundUnit and tile.AirUnit.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class TileEditorGO : MonoBehaviour
{
    /// <summary>
    /// Data model for this tile; every edit below reads or writes it, and sibling tiles reach each
    /// other's data through their own TileEditorGO.tile.
    /// </summary>
    public Tile tile;
    /// <summary>
    /// Renderer for the tile's own sprite; SetTile swaps its sprite on each painted tile and
    /// ManageVPToBeHeld tints its colour by faction.
    /// </summary>
    public SpriteRenderer spriteRenderer;
    public LineRenderer lineRenderer;
    public TextMeshPro cityName;

    [Header("Runtime")]
    public GameObject groundUnitGO;
    /// <summary>
    /// Scene object for the unit in tile.AirUnit, kept in step with that slot in the same way as
    /// groundUnitGO.
    /// </summary>
    public GameObject airUnitGO;
    /// <summary>
    /// Removed by DestroyFlag, the only member of this class that touches it.
    /// </summary>
    public GameObject flag;
    /// <summary>
    /// Marker shown while tile.CanFreezeInWinter is true; SetTile destroys it and recreates it on
    /// each painted tile's own TileEditorGO.
    /// </summary>
    public GameObject freezeIcon;
    /// <summary>
    /// Marker shown while tile.SeasonNeverChanges is true, handled by SetTile in the same way as
    /// freezeIcon.
    /// </summary>
    public GameObject seasonChangeIcon;
    /// <summary>
    /// _defensiveIcon and _targetIcon hold one icon each per tile, parented to whichever unit
    /// object GenerateLittleIconOverUnit last handled, so destroying that unit object takes the
    /// icon with it.
    /// </summary>
    private GameObject _defensiveIcon;
    private GameObject _targetIcon;

    /// <summary>
    /// Tiles under the brush, rebuilt by FindNeighboursWithBrushSize on every left-button frame and
    /// read by SetTile in the same frame; it includes this tile too, since the circle is centred on
    /// it.
    /// </summary>
    private List<TileEditorGO> _listOfNeighbours;

    /// <summary>
    /// Unity calls this on every frame the pointer is over this tile's collider. The sections below
    /// are not exclusive, so a single frame can both paint and handle a toggle key.
    /// </summary>
    private void OnMouseOver()
    {
        #region eyedropper tile
        // Copies the hovered tile's terrain properties into the brush template
        // MapEditorGO.selectedTile, so the next paint stroke reproduces this tile; it works only
        // once a brush template exists.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().EyedropperTile) && MapEditorGO.selectedTile != null)   //adjustment brushes
        {
            // Each input branch bails out while the pointer is over UI, so clicks meant for editor
            // panels do not also edit the map beneath them.
            if (EventSystem.current.IsPointerOverGameObject()) // Check if the pointer is over any UI element
            {
                return;
            }

            MapEditorGO.selectedTile.IsReinforcementTile = tile.IsReinforcementTile;
            MapEditorGO.selectedTile.Name = tile.Name;
            MapEditorGO.selectedTile.Type = tile.Type;
            MapEditorGO.selectedTile.MPCost = tile.MPCost;
            MapEditorGO.selectedTile.FilterType = tile.FilterType;
            MapEditorGO.selectedTile.DamageModificator = tile.DamageModificator;
            MapEditorGO.selectedTile.Bridge = tile.Bridge;
            MapEditorGO.selectedTile.Railroad = tile.Railroad;
            MapEditorGO.selectedTile.Manpower = tile.Manpower;
            MapEditorGO.selectedTile.OccupiedManpower = tile.OccupiedManpower;
        }
        #endregion

        #region left click on tile
        //left click on tile
        //1. if selectedTileGO is null, that means the player tries to remove a unit
        //2. if selectedTileGO is !null, player paints a tile
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
        {
            if (EventSystem.current.IsPointerOverGameObject()) // Check if the pointer is over any UI element
            {
                return;
            }

            // GetMouseButton stays true while the button is held, so this block runs on every
            // frame of a drag and paints each tile the pointer crosses; only the press frame sets
            // the toggle value below.
            if (Input.GetMouseButtonDown(0))
            {
                // The value to write is fixed once, from the first tile clicked, and then reused
                // for the whole drag, so one stroke sets every tile the same way: pressing on a
                // tile that can freeze makes setTileValueBoolean false, and the drag then clears
                // the flag on each tile it crosses.
                if (MapEditorGO.paintMode == PaintMode.CAN_FREEZE)
                {
                    MapEditorGO.setTileValueBoolean = !tile.CanFreezeInWinter;
                }
                else if (MapEditorGO.paintMode == PaintMode.CAN_SEASON_CHANGE)
                {
                    MapEditorGO.setTileValueBoolean = !tile.SeasonNeverChanges;
                }
            }

            // Must run before SetTile, which reads the _listOfNeighbours this fills.
            FindNeighboursWithBrushSize();

            // Paints when a tile brush is chosen, or whenever the mode is not tile placing,
            // because the freeze, season and unit-removal modes need no brush.
            if (MapEditorGO.selectedTileGO != null || MapEditorGO.paintMode != PaintMode.TILE_PLACING)
            {
                // These filters mark brushes whose pieces connect to their neighbours; passing
                // true lets SetTile pick the connected variant for road, railroad, river or coast.
                if (MapEditorGO.filter == "FilterRoad"
                    || MapEditorGO.filter == "FilterCoast" 
                    || MapEditorGO.filter == "FilterDesertRoad"
                    || MapEditorGO.filter == "FilterRailroad"
                    || MapEditorGO.filter == "FilterRiver"
                    || MapEditorGO.filter == "FilterDesertRiver")
                {
                    SetTile(true);
                }
                else
                {
                    SetTile(false);
                }
            }
        }
        else
        {
            // The button is not held while over this tile, so the stroke chain ends here and the
            // next road, railroad or river stroke starts with no previous tile.
            MapEditorGO.previousTile = null;
            MapEditorGO.previousTileRoad = null;
        }

        // With no tile brush chosen, a click loads the tile's unit into the unit panel and then
        // tries to place the reserve unit selected in ReservePanelGO.
        if (Input.GetMouseButtonDown(0) && MapEditorGO.selectedTileGO == null) // REMOVE MODE
        {
            // A unit is picked only when exactly one slot is filled; with both or neither filled,
            // selectedUnitForRename keeps whatever it held before.
            if (tile.GroundUnit != null && tile.AirUnit == null)
            {
                MapEditorGO.selectedUnitForRename = tile.GroundUnit;
            }
            else if (tile.GroundUnit == null && tile.AirUnit != null)
            {
                MapEditorGO.selectedUnitForRename = tile.AirUnit;
            }
            if (MapEditorGO.selectedUnitForRename != null)
            {
                MapEditorGO.instance.customNameForUnit_Inputfield.SetTextWithoutNotify(MapEditorGO.selectedUnitForRename.GetUnitName());
                // A start HP of 0 or above 100 is reset to 100. A null value fails both
                // comparisons, stays null, and is shown as 100% by the else branch below.
                if (MapEditorGO.selectedUnitForRename.HPmodifierOnScenarioStart == 0 || MapEditorGO.selectedUnitForRename.HPmodifierOnScenarioStart > 100)
                {
                    MapEditorGO.selectedUnitForRename.HPmodifierOnScenarioStart = 100;
                }
                if (MapEditorGO.selectedUnitForRename.HPmodifierOnScenarioStart != null)
                {
                    MapEditorGO.instance.customHealthForUnit_Inputfield.SetTextWithoutNotify(MapEditorGO.selectedUnitForRename.HPmodifierOnScenarioStart + "%");
                }
                else
                {
                    MapEditorGO.instance.customHealthForUnit_Inputfield.SetTextWithoutNotify("100%");
                }

                // SetTextWithoutNotify fills the fields without firing their change handlers, so
                // showing a unit does not write values back into it.
                MapEditorGO.instance.entrenchmentOnStart_Inputfield.SetTextWithoutNotify(MapEditorGO.selectedUnitForRename.EntrenchmentLevelOnStart.ToString());
                MapEditorGO.instance.unitID_Inputfield.SetTextWithoutNotify(MapEditorGO.selectedUnitForRename.ID.ToString());
                MapEditorGO.instance.unitLevelOnStart_Inputfield.SetTextWithoutNotify(MapEditorGO.selectedUnitForRename.Lvl.ToString());
            }

            // Returns at once when no reserve unit is selected, so a plain click on an occupied
            // tile only loads that unit into the panel.
            SpawnUnit();
        }
        #endregion

        #region right click on tile
        // Right click opens the tile properties panel through RightClickOnTile, which repeats the
        // UI check itself.
        if (Input.GetMouseButtonDown(1) && !EventSystem.current.IsPointerOverGameObject()) // Check if the pointer is not over any UI element
        {
            RightClickOnTile();
        }
        #endregion

        #region set defensive/kill target on tile
        // Only one of the two keys is handled per frame; if both are pressed together,
        // SetDefensive takes precedence over SetUnitAsGoal.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().SetDefensive) && !EventSystem.current.IsPointerOverGameObject()) // Check if the pointer is not over any UI element
        {
            ManageLittleIconOverUnit("Defense");
        }
        else if (Input.GetKeyDown(PlayerSettings.GetInstance().SetUnitAsGoal) && !EventSystem.current.IsPointerOverGameObject()) // Check if the pointer is not over any UI element
        {
            ManageLittleIconOverUnit("Goal");
        }
        #endregion

        #region [p.] switch between paratrooper/airbone units
        // Handles only a lone paratrooper on the tile; ChangeParatrooperState checks that itself.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().ChangeParatroopersState) && !EventSystem.current.IsPointerOverGameObject()) // change between paratrooper/airbone
        {
            ChangeParatrooperState();
        }
        #endregion

        #region [k.] submerge submarine
        // Acts only when a submarine sits in the ground slot.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().ChangeSubmarineState) && !EventSystem.current.IsPointerOverGameObject()) // Submerge/surface
        {
            ChangeSubmarineState();
        }
        #endregion
    }

    /// <summary>
    /// Unity's bool test on flag is false for both null and already destroyed objects, so a second
    /// call does nothing.
    /// </summary>
    public void DestroyFlag()
    {
        if (flag)
        {
            Destroy(flag);
        }
    }

    /// <summary>
    /// Collects every TileEditorGO whose collider overlaps a circle centred on this tile. Brush
    /// size 1 uses radius 1, below the 4.8 tile size noted in the code, so it reaches only
    /// colliders within 1 unit. Larger sizes use (size - 1) * 4.8: size 2 gives 4.8 and size 3
    /// gives 9.6, which is two tile steps out.
    /// </summary>
    private List<TileEditorGO> FindNeighboursWithBrushSize()
    {
        _listOfNeighbours = new List<TileEditorGO>();
        Collider2D[] neighbourTilesGOs;
        if (MapEditorGO.brushSize == 1)
        {
            neighbourTilesGOs = Physics2D.OverlapCircleAll(gameObject.transform.position, MapEditorGO.brushSize); // 4.8f radius= the size of a tile)
        }
        else
        {
            neighbourTilesGOs = Physics2D.OverlapCircleAll(gameObject.transform.position, (MapEditorGO.brushSize - 1) * 4.8f); // 4.8f radius= the size of a tile)
        }
        for (int i = 0; i < neighbourTilesGOs.Length; i++)
        {
            // Colliders that have no TileEditorGO are skipped.
            if (neighbourTilesGOs[i].TryGetComponent(out TileEditorGO neighbourTileGO))
            {
                _listOfNeighbours.Add(neighbourTileGO);
            }
        }
        return _listOfNeighbours;
    }

    /// <summary>
    /// Moves a paratrooper between the tile's air and ground slots, taking its scene object and
    /// sprites along.
    /// </summary>
    private void ChangeParatrooperState()
    {
        // Requires exactly one slot to be filled and that unit to be a paratrooper, so a tile
        // holding both an air and a ground unit is left unchanged.
        if ((tile.GroundUnit != null && tile.GroundUnit.IsParatrooper && tile.AirUnit == null) ||
            (tile.AirUnit != null && tile.AirUnit.IsParatrooper && tile.GroundUnit == null))
        {
            // From air to ground, the unit becomes non-droppable Infantry, and its existing
            // GameObject is moved across and re-skinned rather than recreated.
            if (tile.AirUnit != null)
            {
                tile.AirUnit.IsDropable = false;
                tile.AirUnit.Type = "Infantry";
                tile.GroundUnit = tile.AirUnit;
                tile.AirUnit = null;
                groundUnitGO = airUnitGO;
                airUnitGO = null;
                UIManager.ShowMessage(LocalizationManager.Translate("info-paratroopers grounded"), 1);
                // The sprite lookups run after Type has changed, so they see the new Infantry
                // type.
                groundUnitGO.transform.Find("Unit representation").GetComponent<SpriteRenderer>().sprite = StaticClass.GetUnitSprite(tile.GroundUnit);
                groundUnitGO.GetComponent<SpriteRenderer>().sprite = StaticClass.GetUnitBackground(tile.GroundUnit);
            }
            else
            {
                // From ground to air, the unit becomes a droppable Plane, and the ground object is
                // reused as the air object.
                tile.GroundUnit.IsDropable = true;
                tile.GroundUnit.Type = "Plane";
                tile.AirUnit = tile.GroundUnit;
                tile.GroundUnit = null;
                airUnitGO = groundUnitGO;
                groundUnitGO = null;
                UIManager.ShowMessage(LocalizationManager.Translate("info-paratroopers airborne"), 1);
                airUnitGO.transform.Find("Unit representation").GetComponent<SpriteRenderer>().sprite = StaticClass.GetUnitSprite(tile.AirUnit);
                airUnitGO.GetComponent<SpriteRenderer>().sprite = StaticClass.GetUnitBackground(tile.AirUnit);
            }
        }
    }
    /// <summary>
    /// Toggles between surfaced and submerged for a submarine in the ground slot. SpawnUnit places
    /// every type other than Plane there, so submarines are looked for only in that slot.
    /// </summary>
    private void ChangeSubmarineState()
    {
        if (tile.GroundUnit != null && tile.GroundUnit.IsSubmarine)
        {
            // The underwater turn counter restarts on each toggle, in either direction.
            tile.GroundUnit.NumberOfTurnsUnderWater = 0;
            tile.GroundUnit.IsSubmerged = !tile.GroundUnit.IsSubmerged; // switch between submerged or not
            if (tile.GroundUnit.IsSubmerged)
            {
                // A submerged unit draws both sprite layers at 35% alpha, the same look SpawnUnit
                // gives a unit that is already submerged when placed.
                groundUnitGO.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.35f);
                groundUnitGO.transform.Find("Unit representation").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.35f);
                UIManager.ShowMessage(LocalizationManager.Translate("info-submarine submerged"), 1);
            }
            else
            {
                groundUnitGO.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                groundUnitGO.transform.Find("Unit representation").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                UIManager.ShowMessage(LocalizationManager.Translate("info-submarine surfaced"), 1);
            }
        }
    }

    /// <summary>
    /// Places the unit selected in the reserve panel onto this tile after checking terrain and
    /// occupancy, builds its scene object and clears the selection. Each rejection shows a message
    /// and returns with the selection left as it was.
    /// </summary>
    public void SpawnUnit()
    {
        //exit if no units
        if (ReservePanelGO.selectedUnit == null)
        {
            return;
        }
        // boats
        if (ReservePanelGO.selectedUnit.Type == "Boat" && tile.Type != "Sea")
        {
            // A Boat off sea is allowed only as a patrol boat on a River tile. For example, a
            // patrol boat on River passes both inner checks, while a normal boat on River reaches
            // the second error.
            if(ReservePanelGO.selectedUnit.IsPatrolBoat && tile.Type != "River" && tile.Type != "Sea")
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-invalid spawn tile ship"), 2);
                return;
            }
            else if(!ReservePanelGO.selectedUnit.IsPatrolBoat && tile.Type != "Sea")
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-invalid spawn tile ship"), 2);
                return;
            }
        }
        // Armoured trains need a railroad on the target tile.
        if (ReservePanelGO.selectedUnit.IsArmouredTrain && tile.Railroad == false)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-invalid spawn tile train"), 2);
            return;
        }
        // if plane spawns on a tile with an air unit OR unit type != plane spawns on a tile with a ground unit, don't allow spawning units there
        if ((ReservePanelGO.selectedUnit.Type == "Plane" && tile.AirUnit != null) ||
            (ReservePanelGO.selectedUnit.Type != "Plane" && tile.GroundUnit != null))
        {
            // An occupied slot rejects the spawn only when isLoadedMapEditor is false; otherwise
            // the checks go on and the new unit takes over the slot references below.
            if (!MapEditorMenu.isLoadedMapEditor)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-invalid spawn tile busy"), 2);
                return;
            }
        }

        // Units flagged TileBuilding are refused on this path.
        if (ReservePanelGO.selectedUnit.TileBuilding)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-invalid spawn unit type"), 2);
            return;
        }
        GameObject unitGO;
        // The unit object is created under the shared unitParent, not under this tile.
        unitGO = Instantiate<GameObject>(MapEditorGO.instance.unitPrefab, MapEditorGO.instance.unitParent);
        unitGO.GetComponent<SpriteRenderer>().sprite = StaticClass.GetUnitBackground(ReservePanelGO.selectedUnit);
        unitGO.transform.Find("Unit representation").GetComponent<SpriteRenderer>().sprite = StaticClass.GetUnitSprite(ReservePanelGO.selectedUnit);
        // Political units get an extra overlay sprite on the prefab's Political child.
        if (ReservePanelGO.selectedUnit.IsPoliticalUnit)
        {
            unitGO.transform.Find("Political").GetComponent<SpriteRenderer>().sprite = StaticClass.GetPoliticalSprite(ReservePanelGO.selectedUnit);

        }
        // Keeps the tile's x and y and sets z to -2; the icons added later use z -5.
        unitGO.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, -2f);
        unitGO.transform.localScale = new Vector3(PlayerSettings.GetInstance().UnitSize, PlayerSettings.GetInstance().UnitSize, PlayerSettings.GetInstance().UnitSize);
        // The GameObject is named after the unit's ID.
        unitGO.name = ReservePanelGO.selectedUnit.ID.ToString();

        // The Plane type decides the slot: planes go to AirUnit and every other type goes to
        // GroundUnit.
        if (ReservePanelGO.selectedUnit.Type == "Plane")
        {
            tile.AirUnit = ReservePanelGO.selectedUnit;
            airUnitGO = unitGO;

            // Icons are built after airUnitGO is assigned, because GenerateLittleIconOverUnit
            // parents them to it.
            GenerateLittleIconOverUnit(tile.AirUnit);
        }
        else
        {
            tile.GroundUnit = ReservePanelGO.selectedUnit;
            groundUnitGO = unitGO;

            // Built after groundUnitGO is assigned for the same reason as the air branch above.
            GenerateLittleIconOverUnit(tile.GroundUnit);
            // submarines must be displayed in a see-through way when submerged
            if (tile.GroundUnit.IsSubmarine && tile.GroundUnit.IsSubmerged)
            {
                groundUnitGO.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.35f);
                groundUnitGO.transform.Find("Unit representation").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.35f);
            }
        }
        // Reset
        ReservePanelGO.selectedUnit.IsReserve = false;
        // The unit is no longer flagged as reserve, and the selection is cleared and the reserve
        // buttons rebuilt, so each click places one unit.
        ReservePanelGO.selectedUnit = null;
        ReservePanelGO.instance.GenerateButtonsList();
        // Clears MapGO's selected unit object as well, so no selection carries over after
        // placement.
        MapGO.selectedUnitGO = null;
    }

    /// <summary>
    /// Toggles the defensive or kill-goal flag, chosen by p_parameter "Defense" or "Goal", on every
    /// unit on the tile and redraws their icons; when both slots are filled, both units flip. Any
    /// other parameter value only redraws the icons.
    /// </summary>
    private void ManageLittleIconOverUnit(string p_parameter)
    {
        // if no unit on the tile, exit
        if (tile.AirUnit == null && tile.GroundUnit == null)
        {
            return;
        }
        // show/hide the litlle defensive/killgoal icon over the unit
        // manage air unit
        if (tile.AirUnit != null)
        {
            if (p_parameter == "Defense")
            {
                tile.AirUnit.IsDefensive = !tile.AirUnit.IsDefensive;
            }
            else if (p_parameter == "Goal")
            {
                tile.AirUnit.IsKillGoal = !tile.AirUnit.IsKillGoal;
                // Kill goals are mirrored in map.listOfUnitsThatNeedToBeKilled, added with the
                // unit as key and false as value and removed when toggled off, so the flag and
                // list membership change together.
                if (tile.AirUnit.IsKillGoal)
                {
                    //if goal, add the unit to a static list
                    GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Add(tile.AirUnit, false);
                }
                else
                {
                    GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Remove(tile.AirUnit);
                }
            }
            GenerateLittleIconOverUnit(tile.AirUnit);
        }

        // manage ground unit
        if (tile.GroundUnit != null)
        {
            if (p_parameter == "Defense")
            {
                tile.GroundUnit.IsDefensive = !tile.GroundUnit.IsDefensive;
            }
            else if (p_parameter == "Goal")
            {
                tile.GroundUnit.IsKillGoal = !tile.GroundUnit.IsKillGoal;
                // Same mirroring into the kill list as for the air unit.
                if (tile.GroundUnit.IsKillGoal)
                {
                    //if goal, add the unit to a static list
                    GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Add(tile.GroundUnit, false);
                }
                else
                {
                    GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Remove(tile.GroundUnit);
                }
            }
            GenerateLittleIconOverUnit(tile.GroundUnit);
        }
    }

    /// <summary>
    /// Rebuilds a unit's icons from its current flags: each icon is destroyed and, if its flag is
    /// set, recreated from a Resources prefab and attached to the unit's object. It picks airUnitGO
    /// or groundUnitGO by the unit's Type, so the matching field must already hold that unit's
    /// object.
    /// </summary>
    private void GenerateLittleIconOverUnit(Unit unit)
    {
        if (unit == null)
        {
            return;
        }
        // show the defensive icon
        if (unit.IsDefensive)
        {
            // The old icon is destroyed before a new one is made, so repeated calls replace the
            // icon instead of stacking copies.
            Destroy(_defensiveIcon);
            _defensiveIcon = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Defensive"));
            if (unit.Type == "Plane")
            {
                _defensiveIcon.transform.SetParent(airUnitGO.transform);
            }
            else
            {
                _defensiveIcon.transform.SetParent(groundUnitGO.transform);
            }
            // The defensive icon sits 1.2 left of and 1.85 below the tile centre; the goal icon
            // below mirrors it at 1.2 right and 1.85 above.
            Vector3 iconPosition = new Vector3(gameObject.transform.position.x - 1.2f, gameObject.transform.position.y - 1.85f, -5f);
            _defensiveIcon.transform.position = iconPosition;
        }
        else
        {
            Destroy(_defensiveIcon);
        }
        // show the killable goal icon
        if (unit.IsKillGoal)
        {
            Destroy(_targetIcon);
            _targetIcon = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Unit goal"));
            if (unit.Type == "Plane")
            {
                _targetIcon.transform.SetParent(airUnitGO.transform);
            }
            else
            {
                _targetIcon.transform.SetParent(groundUnitGO.transform);
            }
            Vector3 iconPosition = new Vector3(gameObject.transform.position.x + 1.2f, gameObject.transform.position.y + 1.85f, -5f);
            _targetIcon.transform.position = iconPosition;
        }
        else
        {
            Destroy(_targetIcon);
        }
    }

    /// <summary>
    /// Records this tile as selectedPlacedTile and fills the right-click panel from its data,
    /// placing the panel at the mouse's screen position.
    /// </summary>
    private void RightClickOnTile()
    {
        if (EventSystem.current.IsPointerOverGameObject()) // Check if the pointer is over any UI element
        {
            return;
        }
        MapEditorGO.selectedPlacedTile = gameObject;
        MapEditorGO.instance.rightClick_Panel.SetActive(true);
        MapEditorGO.instance.originalOwnerCountry_inputfield.SetTextWithoutNotify(tile.OriginalCountryOwner);
        // Shows the editor override when it is non-zero, otherwise the base value. An
        // EditorOverwrite_income of 0 with MoneyProductionPerTurn 50 shows 50, while an override
        // of 80 shows 80, so a zero override reads the same as no override.
        MapEditorGO.instance.customIncome_Inputfield.SetTextWithoutNotify(tile.EditorOverwrite_income != 0 ? tile.EditorOverwrite_income.ToString() : tile.MoneyProductionPerTurn.ToString());
        // Manpower follows the same rule: a non-zero EditorOverwrite_manpower is shown, otherwise
        // tile.Manpower.
        MapEditorGO.instance.customManpower_Inputfield.SetTextWithoutNotify(tile.EditorOverwrite_manpower != 0 ? tile.EditorOverwrite_manpower.ToString() : tile.Manpower.ToString());
        MapEditorGO.instance.cityName_InputField.SetTextWithoutNotify(tile.CityName);
        // Unit-related controls appear only when the tile holds a unit in either slot.
        MapEditorGO.instance.unitLevelOnStart_Inputfield.gameObject.SetActive(tile.GroundUnit != null || tile.AirUnit != null);
        MapEditorGO.instance.rightClick_Panel.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        MapEditorGO.instance.selectedTileCoordinates_text.text = LocalizationManager.Translate("txt-coordinates") + tile.PosX.ToString() + ", " + tile.PosY.ToString();
        MapEditorGO.instance.removeUnitButton.SetActive(tile.GroundUnit != null || tile.AirUnit != null);
        MapEditorGO.instance.relocateUnitButton.SetActive(tile.GroundUnit != null || tile.AirUnit != null);
        MapEditorGO.instance.noAmmoTurn1Button.SetActive(tile.GroundUnit != null || tile.AirUnit != null);
        MapEditorGO.instance.noEntrenchmentTurn1Button.SetActive(tile.GroundUnit != null || tile.AirUnit != null);
        // The hold-VP button appears only on victory-point tiles.
        MapEditorGO.instance.setVpToBeHeldButton.SetActive(tile.IsVictoryPoint);
    }

    /// <summary>
    /// Toggles this tile in map.listOfVPThatNeedsToBeHeld. If the tile is already there, it is
    /// removed and its tint reset to white; otherwise it is added under the current player's
    /// faction and tinted for that faction.
    /// </summary>
    public void ManageVPToBeHeld()
    {
        if (GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.ContainsKey(tile))
        {
            spriteRenderer.color = Color.white;
            GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.Remove(tile);
            return;
        }
        else
        {
            // Adding needs a current player to supply the faction.
            if (Turns.currPlayer == null)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-no player selected"), 2);
                return;
            }
            foreach (var VP in GameData.GetInstance().map.listOfVPThatNeedsToBeHeld)
            {
                if (VP.Key == tile)//vp already in the list
                {
                    return;
                }
            }
            GameData.GetInstance().map.listOfVPThatNeedsToBeHeld.Add(tile, Turns.currPlayer.Faction);
            // Axis tints red, Allies and Communists tint blue, and any other faction tints
            // magenta.
            if (Turns.currPlayer.Faction == "Axis")
            {
                spriteRenderer.color = Color.red;
            }
            else if (Turns.currPlayer.Faction == "Allies")
            {
                spriteRenderer.color = Color.blue;
            }
            else if (Turns.currPlayer.Faction == "Communists")
            {
                spriteRenderer.color = Color.blue;
            }
            else
            {
                spriteRenderer.color = Color.magenta;
            }
            return;
        }
    }

    #region set land type (road/railroad/river/etc.)
    /// <summary>
    /// Applies the current paint mode to each tile in _listOfNeighbours. Inside the loop the local
    /// tile is the neighbour's data and hides the field, while this.tile and the auto road,
    /// railroad, river and coast helpers work from the tile under the pointer.
    /// </summary>
    private void SetTile(bool p_isAutoRoad)
    {
        foreach (TileEditorGO go in _listOfNeighbours)
        {
            Tile tile = go.tile;
            if (MapEditorGO.paintMode == PaintMode.TILE_PLACING)                // change tile sprite mode
            {
                // Contains is case-sensitive, so a Railroad brush name does not match "Road" and
                // falls through to the next branch.
                if (p_isAutoRoad && MapEditorGO.selectedTileGO.name.Contains("Road"))                //auto roads
                {
                    // The auto helpers rewrite MapEditorGO.selectedTile.Name, so they run before
                    // that name is copied onto the tile below.
                    SetAutoRoads();
                }
                else if (p_isAutoRoad && MapEditorGO.selectedTileGO.name.Contains("Railroad"))
                {
                    SetAutoRailroads();
                }
                else if (p_isAutoRoad && MapEditorGO.selectedTileGO.name.Contains("River"))
                {
                    SetAutoRivers();
                }
                else if (p_isAutoRoad && MapEditorGO.selectedTileGO.name.Contains("Coast"))
                {
                    StaticClass.SetAutoCoasts(this.tile);
                }
                // Road brushes also look for a neighbouring city or harbour, but only once the
                // stroke has a previous tile.
                if (MapEditorGO.selectedTileGO.name.Contains("Road") && MapEditorGO.previousTile != null)
                {
                    ConnectRoadToCityOnEnd();
                }
                // Copies the brush template onto the tile; the copied Name then decides which
                // sprite GetTileSprite returns at the end.
                tile.Season = MapEditorGO.season;
                tile.Type = MapEditorGO.selectedTile.Type;
                tile.MPCost = MapEditorGO.selectedTile.MPCost;
                tile.DamageModificator = MapEditorGO.selectedTile.DamageModificator;
                tile.MoneyProductionPerTurn = MapEditorGO.selectedTile.MoneyProductionPerTurn;
                tile.MoneyReward = MapEditorGO.selectedTile.MoneyReward;
                tile.Name = MapEditorGO.selectedTile.Name;
                tile.IsReinforcementTile = MapEditorGO.selectedTile.IsReinforcementTile;
                tile.Railroad = MapEditorGO.selectedTile.Railroad;
                tile.IsOfficial = MapEditorGO.selectedTile.IsOfficial;
                tile.Bridge = MapEditorGO.selectedTile.Bridge;
                tile.Manpower = MapEditorGO.selectedTile.Manpower;
                tile.OccupiedManpower = MapEditorGO.selectedTile.OccupiedManpower;
                // Newly painted terrain starts with an intact bridge and unfrozen, whatever the
                // tile held before.
                tile.IsBridgeDestroyed = false;
                tile.isFrozen = false; // can't be frozen at the start of battle

                // Only sea, river and bridge tiles keep the freeze ability; painting any other
                // terrain clears the flag and removes its icon.
                if (tile.CanFreezeInWinter && tile.Type != "Sea" && tile.Type != "River" && !tile.Bridge)
                {
                    tile.CanFreezeInWinter = false;
                    Destroy(go.freezeIcon);
                }

                // The sprite is refreshed on the neighbour's own renderer after its data has been
                // set.
                go.spriteRenderer.sprite = StaticClass.GetTileSprite(tile);
            }
            else if (MapEditorGO.paintMode == PaintMode.CAN_FREEZE)   // change tile freeze mode
            {
                // Freeze painting changes only sea, river or bridge tiles, and skips any other
                // tile under the brush. The icon is destroyed before any new one is made, so a
                // repeated stroke does not stack two.
                if (tile.Type == "River" || tile.Type == "Sea" || tile.Bridge)
                {

                    tile.CanFreezeInWinter = MapEditorGO.setTileValueBoolean;
                    Destroy(go.freezeIcon);
                    if (tile.CanFreezeInWinter)
                    {
                        // Instantiate with worldPositionStays false places the icon at its
                        // prefab's local offset under the tile.
                        go.freezeIcon = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/Can Freeze"), go.transform, false);
                    }
                }
            }
                        else if (MapEditorGO.paintMode == PaintMode.CAN_SEASON_CHANGE)   // change season change mode
            {
                // Desert tiles are left out of the season-lock flag.
                if (tile.Season != "Desert")
                {
                    tile.SeasonNeverChanges = MapEditorGO.setTileValueBoolean;
                    Destroy(go.seasonChangeIcon);
                    if (tile.SeasonNeverChanges)
                    {
                        go.seasonChangeIcon = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/No Season Change"), go.transform, false);
                    }
                }
            }
            else if (MapEditorGO.paintMode == PaintMode.UNIT_REMOVAL)
            {
                // Removal mode clears the units from every tile under the brush.
                go.RemoveUnits(); //default, unit removal
            }
        }

    }

    private void SetAutoBridge(string p_riverName, string p_roadName, Tile p_tile)
    {
        if (MapEditorGO.selectedTileGO.name.Contains("Road"))
        {
            if (p_riverName == "River2" && p_roadName == "Road5")
            {
                p_tile.Bridge = true;
                p_tile.Type = "River";
                p_tile.Name = "River2Bridge";
                return;
            }
        }
        else if (MapEditorGO.selectedTileGO.name.Contains("Railroad"))
        {

        }
    }

    /// <summary>
    /// When the painted tile touches a city or harbour, picks the road piece that links the
    /// stroke's previous tile towards that neighbour and writes it into the brush name before
    /// SetTile copies it. The choice depends on the neighbour's position relative to
    /// MapEditorGO.previousTile and on the last piece written to previousTileRoad.
    /// </summary>
    private void ConnectRoadToCityOnEnd()
    {
        if (Input.GetKey(KeyCode.LeftControl)) // don't auto attach roads to adjacent cities when using left control
        {
            return;
        }
        // Radius 4.8 reaches only the adjacent tiles.
        Collider2D[] neighbourTilesGOs = Physics2D.OverlapCircleAll(gameObject.transform.position, 4.8f);
        foreach (Collider2D neighbour in neighbourTilesGOs)
        {
            GameObject tileNeighbour = neighbour.gameObject;
            if (tileNeighbour.GetComponent<TileEditorGO>().tile.Type == "City" || tileNeighbour.GetComponent<TileEditorGO>().tile.Type == "Harbour")
            {
                // The equality tests on x rely on tiles in one column sharing exactly the same x
                // position.
                float x1 = MapEditorGO.previousTile.transform.position.x;
                float y1 = MapEditorGO.previousTile.transform.position.y;
                float x = tileNeighbour.gameObject.transform.position.x;
                float y = tileNeighbour.gameObject.transform.position.y;
                string name = MapEditorGO.selectedTile.Name;

                // The ifs within each direction are not chained with else, so the last matching
                // one wins: going up with previousTileRoad "Road2" first sets Road11, then Road12.
                if (x == x1 && y > y1)
                {//up
                    if (MapEditorGO.previousTileRoad == "Road1")
                    {
                        name = "Road1";
                    }
                    if (MapEditorGO.previousTileRoad == "Road4" || MapEditorGO.previousTileRoad == "Road2")
                    {
                        name = "Road11";
                    }
                    if (MapEditorGO.previousTileRoad == "Road5" || MapEditorGO.previousTileRoad == "Road2")
                    {
                        name = "Road12";
                    }
                }
                else if (x == x1 && y < y1)
                {//down
                    if (MapEditorGO.previousTileRoad == "Road1")
                    {
                        name = "Road1";
                    }
                    if (MapEditorGO.previousTileRoad == "Road4" || MapEditorGO.previousTileRoad == "Road3")
                    {
                        name = "Road13";
                    }
                    if (MapEditorGO.previousTileRoad == "Road5" || MapEditorGO.previousTileRoad == "Road3")
                    {
                        name = "Road10";
                    }
                }
                else if (x > x1 && y > y1)
                {//up right
                    if (MapEditorGO.previousTileRoad == "Road1")
                    {
                        name = "Road13";
                    }
                    if (MapEditorGO.previousTileRoad == "Road4" || MapEditorGO.previousTileRoad == "Road2" || MapEditorGO.previousTileRoad == "Road4")
                    {
                        name = "Road4";
                    }
                    if (MapEditorGO.previousTileRoad == "Road5" || MapEditorGO.previousTileRoad == "Road3" || MapEditorGO.previousTileRoad == "Road12")
                    {
                        name = "Road2";
                    }

                }
                else if (x > x1 && y < y1)
                {//down right
                    if (MapEditorGO.previousTileRoad == "Road1")
                    {
                        name = "Road12";
                    }
                    if (MapEditorGO.previousTileRoad == "Road5" || MapEditorGO.previousTileRoad == "Road3" || MapEditorGO.previousTileRoad == "Road12")
                    {
                        name = "Road5";
                    }
                    if (MapEditorGO.previousTileRoad == "Road4" || MapEditorGO.previousTileRoad == "Road2" || MapEditorGO.previousTileRoad == "Road13")
                    {
                        name = "Road3";
                    }
                }
                else if (x < x1 && y > y1)
                {//up left
                    if (MapEditorGO.previousTileRoad == "Road1")
                    {
                        name = "Road10";
                    }
                    if (MapEditorGO.previousTileRoad == "Road5" || MapEditorGO.previousTileRoad == "Road2" || MapEditorGO.previousTileRoad == "Road10")
                    {
                        name = "Road5";
                    }
                    if (MapEditorGO.previousTileRoad == "Road3" || MapEditorGO.previousTileRoad == "Road4" || MapEditorGO.previousTileRoad == "Road11")
                    {
                        name = "Road2";
                    }
                }
                else if (x < x1 && y < y1)
                {//down left
                    if (MapEditorGO.previousTileRoad == "Road1")
                    {
                        name = "Road11";
                    }
                    if (MapEditorGO.previousTileRoad == "Road4" || MapEditorGO.previousTileRoad == "Road3" || MapEditorGO.previousTileRoad == "Road11")
                    {
                        name = "Road4";
                    }
                    if (MapEditorGO.previousTileRoad == "Road2" || MapEditorGO.previousTileRoad == "Road5" || MapEditorGO.previousTileRoad == "Road10")
                    {
                        name = "Road3";
                    }
                }
                // Only the brush template's name changes; the city or harbour tile itself is not
                // edited.
                MapEditorGO.selectedTile.Name = name;
            }
        }
    }

    /// <summary>
    /// Chooses connected road pieces as a stroke moves from tile to tile. It compares this tile's
    /// position with MapEditorGO.previousTile, derives a new piece for the previous tile from its
    /// current name and the direction of travel, and writes that piece to both the previous tile
    /// and the brush. It then redraws the previous tile and moves previousTile on to this tile.
    /// </summary>
    private void SetAutoRoads()
    {
        // The first tile of a stroke becomes the previous tile and the next check returns, so
        // nothing connects until the pointer reaches a second tile.
        if (MapEditorGO.previousTile == null)
        {
            MapEditorGO.previousTile = gameObject;
        }
        // Repeated frames on the same tile during a drag do nothing.
        if (MapEditorGO.previousTile == gameObject)
        {
            return;
        }
        float x1;
        float y1;
        float x;
        float y;
        string name = "";
        Collider2D[] neighbourTilesGOs;
        x1 = MapEditorGO.previousTile.transform.position.x;
        y1 = MapEditorGO.previousTile.transform.position.y;
        x = gameObject.transform.position.x;
        y = gameObject.transform.position.y;
        Tile previousTile = MapEditorGO.previousTile.GetComponent<TileEditorGO>().tile;
        neighbourTilesGOs = Physics2D.OverlapCircleAll(MapEditorGO.previousTile.transform.position, 4.8f);
        foreach (Collider2D theColNeighbour in neighbourTilesGOs)
        {
            GameObject tileNeighbour = theColNeighbour.gameObject;
            // Moving straight up, with the previous tile directly below: Road1 stays Road1, Road4
            // or Road13 becomes Road11, and Road5 becomes Road12.
            if (x1 == x && y1 < y)
            {
                if (previousTile.Name == "Road1")
                {
                    name = "Road1";
                }
                else if (previousTile.Name == "Road4" || previousTile.Name == "Road13")
                {
                    name = "Road11";
                }
                else if (previousTile.Name == "Road11" || previousTile.Name == "Road12")
                {
                    name = "Road1";
                }
                else if (previousTile.Name == "Road5")
                {
                    name = "Road12";
                }

            }
            else if (x1 == x && y1 > y)
            {
                // Moving straight down: Road1, Road10 and Road13 give Road1, Road4 and Road11 give
                // Road13, and Road5 and Road12 give Road10.
                if (previousTile.Name == "Road1")
                {
                    name = "Road1";
                }
                else if (previousTile.Name == "Road10" || previousTile.Name == "Road13")
                {
                    name = "Road1";
                }
                else if (previousTile.Name == "Road4" || previousTile.Name == "Road11")
                {
                    name = "Road13";
                }
                else if (previousTile.Name == "Road5" || previousTile.Name == "Road12")
                {
                    name = "Road10";
                }
            }
            else if (x1 < x && y1 < y)
            {
                // Moving up-right: each else-if tests its names in order, so the first branch that
                // lists the previous name decides; Road1, Road12 or Road11 give Road13.
                if (previousTile.Name == "Road1" || previousTile.Name == "Road12" || previousTile.Name == "Road11")
                {
                    name = "Road13";
                }
                else if (previousTile.Name == "Road13" || previousTile.Name == "Road4" || previousTile.Name == "Road2")
                {
                    name = "Road4";
                }
                else if (previousTile.Name == "Road5" || previousTile.Name == "Road12" || previousTile.Name == "Road3")
                {
                    name = "Road2";
                }


            }
            else if (x1 > x && y1 < y)
            {
                if (previousTile.Name == "Road1" || previousTile.Name == "Road12" || previousTile.Name == "Road11")
                {
                    name = "Road10";
                }
                else if (previousTile.Name == "Road5" || previousTile.Name == "Road10" || previousTile.Name == "Road2")
                {
                    name = "Road5";
                }
                else if (previousTile.Name == "Road4" || previousTile.Name == "Road11" || previousTile.Name == "Road3")
                {
                    name = "Road2";
                }
            }
            else if (x1 < x && y1 > y)
            {
                if (previousTile.Name == "Road1" || previousTile.Name == "Road10" || previousTile.Name == "Road13")
                {
                    name = "Road12";
                }
                else if (previousTile.Name == "Road12" || previousTile.Name == "Road5" || previousTile.Name == "Road3")
                {
                    name = "Road5";
                }
                else if (previousTile.Name == "Road4" || previousTile.Name == "Road13" || previousTile.Name == "Road2")
                {
                    name = "Road3";
                }

            }
            else if (x1 > x && y1 > y)
            {
                if (previousTile.Name == "Road1" || previousTile.Name == "Road10" || previousTile.Name == "Road13")
                {
                    name = "Road11";
                }
                else if (previousTile.Name == "Road11" || previousTile.Name == "Road4" || previousTile.Name == "Road3")
                {
                    name = "Road4";
                }
                else if (previousTile.Name == "Road5" || previousTile.Name == "Road10" || previousTile.Name == "Road2")
                {
                    name = "Road3";
                }
            }
            // An unrecognised previous name leaves name empty and returns without touching either
            // tile, so the chain stays on the old previous tile.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // The brush name is set as well, so SetTile's copy gives the current tile the same
            // piece. The previous tile is redrawn here because SetTile redraws only tiles under
            // the brush.
            MapEditorGO.selectedTile.Name = name;
            MapEditorGO.previousTile.GetComponent<TileEditorGO>().tile.Name = name;
            // previousTileRoad is what ConnectRoadToCityOnEnd reads to continue the road into a
            // city.
            MapEditorGO.previousTileRoad = name;
            MapEditorGO.previousTile.GetComponent<SpriteRenderer>().sprite = StaticClass.GetTileSprite(MapEditorGO.previousTile.GetComponent<TileEditorGO>().tile);
            // Advances the chain, so the next tile compares against this one.
            MapEditorGO.previousTile = gameObject;
        }

        return;

    }

    /// <summary>
    /// Uses the same chaining as SetAutoRoads over Railroad piece names, except that the first tile
    /// of a stroke is recorded and the method returns straight away.
    /// </summary>
    private void SetAutoRailroads()
    {
        if (MapEditorGO.previousTile == null)
        {
            MapEditorGO.previousTile = gameObject;
            return;
        }
        if (MapEditorGO.previousTile == gameObject)
        {
            return;
        }
        float x1;
        float y1;
        float x;
        float y;
        string name = "";
        Collider2D[] neighbourTilesGOs;
        x1 = MapEditorGO.previousTile.transform.position.x;
        y1 = MapEditorGO.previousTile.transform.position.y;
        x = gameObject.transform.position.x;
        y = gameObject.transform.position.y;
        Tile previousTile = MapEditorGO.previousTile.GetComponent<TileEditorGO>().tile;
        neighbourTilesGOs = Physics2D.OverlapCircleAll(MapEditorGO.previousTile.transform.position, 4.8f);
        foreach (Collider2D theColNeighbour in neighbourTilesGOs)
        {
            GameObject tileNeighbour = theColNeighbour.gameObject;
            // Moving straight up: for example, a previous Railroad3 becomes Railroad6, and
            // Railroad2 or Railroad7 becomes Railroad9.
            if (x1 == x && y1 < y)
            {
                if (previousTile.Name == "Railroad1")
                {
                    name = "Railroad1";
                }
                else if (previousTile.Name == "Railroad2" || previousTile.Name == "Railroad7")
                {
                    name = "Railroad9";
                }
                else if (previousTile.Name == "Railroad9" || previousTile.Name == "Railroad6")
                {
                    name = "Railroad1";
                }
                else if (previousTile.Name == "Railroad3")
                {
                    name = "Railroad6";
                }

            }
            else if (x1 == x && y1 > y)
            {
                if (previousTile.Name == "Railroad1")
                {
                    name = "Railroad1";
                }
                else if (previousTile.Name == "Railroad8" || previousTile.Name == "Railroad7")
                {
                    name = "Railroad1";
                }
                else if (previousTile.Name == "Railroad2" || previousTile.Name == "Railroad9")
                {
                    name = "Railroad7";
                }
                else if (previousTile.Name == "Railroad3" || previousTile.Name == "Railroad6")
                {
                    name = "Railroad8";
                }
            }
            else if (x1 < x && y1 < y)
            {
                // Moving up-right from Railroad1, Railroad6 or Railroad9 gives Railroad7, because
                // the first branch that lists the name wins.
                if (previousTile.Name == "Railroad1" || previousTile.Name == "Railroad6" || previousTile.Name == "Railroad9")
                {
                    name = "Railroad7";
                }
                else if (previousTile.Name == "Railroad7" || previousTile.Name == "Railroad2" || previousTile.Name == "Railroad4")
                {
                    name = "Railroad2";
                }
                else if (previousTile.Name == "Railroad3" || previousTile.Name == "Railroad6" || previousTile.Name == "Railroad5")
                {
                    name = "Railroad4";
                }


            }
            else if (x1 > x && y1 < y)
            {
                if (previousTile.Name == "Railroad1" || previousTile.Name == "Railroad6" || previousTile.Name == "Railroad9")
                {
                    name = "Railroad8";
                }
                else if (previousTile.Name == "Railroad3" || previousTile.Name == "Railroad8" || previousTile.Name == "Railroad4")
                {
                    name = "Railroad3";
                }
                else if (previousTile.Name == "Railroad2" || previousTile.Name == "Railroad9" || previousTile.Name == "Railroad5")
                {
                    name = "Railroad4";
                }
            }
            else if (x1 < x && y1 > y)
            {
                if (previousTile.Name == "Railroad1" || previousTile.Name == "Railroad8" || previousTile.Name == "Railroad7")
                {
                    name = "Railroad6";
                }
                else if (previousTile.Name == "Railroad6" || previousTile.Name == "Railroad3" || previousTile.Name == "Railroad5")
                {
                    name = "Railroad3";
                }
                else if (previousTile.Name == "Railroad2" || previousTile.Name == "Railroad7" || previousTile.Name == "Railroad4")
                {
                    name = "Railroad5";
                }

            }
            else if (x1 > x && y1 > y)
            {
                if (previousTile.Name == "Railroad1" || previousTile.Name == "Railroad8" || previousTile.Name == "Railroad7")
                {
                    name = "Railroad9";
                }
                else if (previousTile.Name == "Railroad9" || previousTile.Name == "Railroad2" || previousTile.Name == "Railroad5")
                {
                    name = "Railroad2";
                }
                else if (previousTile.Name == "Railroad3" || previousTile.Name == "Railroad8" || previousTile.Name == "Railroad4")
                {
                    name = "Railroad5";
                }
            }
            // An unrecognised previous piece ends the step with both tiles unchanged.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // As with roads, the brush name, the previous tile's name and previousTileRoad all
            // take the chosen piece before the chain advances.
            MapEditorGO.selectedTile.Name = name;
            MapEditorGO.previousTile.GetComponent<TileEditorGO>().tile.Name = name;
            MapEditorGO.previousTileRoad = name;
            MapEditorGO.previousTile.GetComponent<SpriteRenderer>().sprite = StaticClass.GetTileSprite(MapEditorGO.previousTile.GetComponent<TileEditorGO>().tile);
            MapEditorGO.previousTile = gameObject;
        }

        return;

    }

    /// <summary>
    /// Uses the same chaining as SetAutoRailroads over River piece names, returning straight away
    /// on the first tile of a stroke.
    /// </summary>
    private void SetAutoRivers()
    {
        if (MapEditorGO.previousTile == null)
        {
            MapEditorGO.previousTile = gameObject;
            return;
        }
        if (MapEditorGO.previousTile == gameObject)
        {
            return;
        }
        float x1;
        float y1;
        float x;
        float y;
        string name = "";
        Collider2D[] neighbourTilesGOs;
        x1 = MapEditorGO.previousTile.transform.position.x;
        y1 = MapEditorGO.previousTile.transform.position.y;
        x = gameObject.transform.position.x;
        y = gameObject.transform.position.y;
        Tile previousTile = MapEditorGO.previousTile.GetComponent<TileEditorGO>().tile;
        neighbourTilesGOs = Physics2D.OverlapCircleAll(MapEditorGO.previousTile.transform.position, 4.8f);
        foreach (Collider2D theColNeighbour in neighbourTilesGOs)
        {
            GameObject tileNeighbour = theColNeighbour.gameObject;
            // Moving straight up: River2 or River8 becomes River6, and River3 becomes River7.
            if (x1 == x && y1 < y)
            {
                if (previousTile.Name == "River1")
                {
                    name = "River1";
                }
                else if (previousTile.Name == "River2" || previousTile.Name == "River8")
                {
                    name = "River6";
                }
                else if (previousTile.Name == "River6" || previousTile.Name == "River7")
                {
                    name = "River1";
                }
                else if (previousTile.Name == "River3")
                {
                    name = "River7";
                }

            }
            else if (x1 == x && y1 > y)
            {
                // Moving straight down: for example, River6 becomes River8 and River7 becomes
                // River9.
                if (previousTile.Name == "River1")
                {
                    name = "River1";
                }
                else if (previousTile.Name == "River9" || previousTile.Name == "River8")
                {
                    name = "River1";
                }
                else if (previousTile.Name == "River2" || previousTile.Name == "River6")
                {
                    name = "River8";
                }
                else if (previousTile.Name == "River3" || previousTile.Name == "River7")
                {
                    name = "River9";
                }
            }
            else if (x1 < x && y1 < y)
            {
                // Moving up-right from River1, River7 or River6 gives River8, and the first branch
                // that lists the name wins.
                if (previousTile.Name == "River1" || previousTile.Name == "River7" || previousTile.Name == "River6")
                {
                    name = "River8";
                }
                else if (previousTile.Name == "River8" || previousTile.Name == "River2" || previousTile.Name == "River4")
                {
                    name = "River2";
                }
                else if (previousTile.Name == "River3" || previousTile.Name == "River7" || previousTile.Name == "River5")
                {
                    name = "River4";
                }


            }
            else if (x1 > x && y1 < y)
            {
                if (previousTile.Name == "River1" || previousTile.Name == "River7" || previousTile.Name == "River6")
                {
                    name = "River9";
                }
                else if (previousTile.Name == "River3" || previousTile.Name == "River9" || previousTile.Name == "River4")
                {
                    name = "River3";
                }
                else if (previousTile.Name == "River2" || previousTile.Name == "River6" || previousTile.Name == "River5")
                {
                    name = "River4";
                }
            }
            else if (x1 < x && y1 > y)
            {
                if (previousTile.Name == "River1" || previousTile.Name == "River9" || previousTile.Name == "River8")
                {
                    name = "River7";
                }
                else if (previousTile.Name == "River7" || previousTile.Name == "River3" || previousTile.Name == "River5")
                {
                    name = "River3";
                }
                else if (previousTile.Name == "River2" || previousTile.Name == "River8" || previousTile.Name == "River4")
                {
                    name = "River5";
                }

            }
            else if (x1 > x && y1 > y)
            {
                if (previousTile.Name == "River1" || previousTile.Name == "River9" || previousTile.Name == "River8")
                {
                    name = "River6";
                }
                else if (previousTile.Name == "River6" || previousTile.Name == "River2" || previousTile.Name == "River5")
                {
                    name = "River2";
                }
                else if (previousTile.Name == "River3" || previousTile.Name == "River9" || previousTile.Name == "River4")
                {
                    name = "River5";
                }
            }
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // The brush, the previous tile and previousTileRoad take the chosen river piece, and
            // the previous tile is redrawn before the chain moves on.
            MapEditorGO.selectedTile.Name = name;
            MapEditorGO.previousTile.GetComponent<TileEditorGO>().tile.Name = name;
            MapEditorGO.previousTileRoad = name;
            MapEditorGO.previousTile.GetComponent<SpriteRenderer>().sprite = StaticClass.GetTileSprite(MapEditorGO.previousTile.GetComponent<TileEditorGO>().tile);
            MapEditorGO.previousTile = gameObject;
        }

        return;

    }
    /// <summary>
    /// Takes every unit off the tile. Each unit is removed from its owner's unit list, matched by
    /// ID, with its kill-goal entry and purchase count undone; then both slots and both scene
    /// objects are cleared.
    /// </summary>
    public void RemoveUnits()
    {
        if (tile.AirUnit != null)
        {
            // The owner's list is searched by ID rather than by reference, and the loop stops
            // after the first match.
            for (int i = 0; i < tile.AirUnit.OwnerPlayer.ListOfUnits.Count; i++)
            {
                if (tile.AirUnit.OwnerPlayer.ListOfUnits[i].ID == tile.AirUnit.ID)
                {
                    if (tile.AirUnit.IsKillGoal) //if killgoal unit, remove from list of mandatory units to be killed
                    {
                        GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Remove(tile.AirUnit);
                    }
                    //decrement purchased-units in the right country
                    if (tile.AirUnit.MaxPurchaseTime > 0 && tile.AirUnit.OwnerPlayer.PurchasedUnits.ContainsKey(tile.AirUnit.Name) && tile.AirUnit.OwnerPlayer.PurchasedUnits[tile.AirUnit.Name] > 0)
                    {
                        // A purchase count is lowered only for units with MaxPurchaseTime above 0
                        // and a stored count above 0, so this step does not take it below zero.
                        tile.AirUnit.OwnerPlayer.PurchasedUnits[tile.AirUnit.Name] -= 1;
                    }
                    //remove
                    tile.AirUnit.OwnerPlayer.ListOfUnits.RemoveAt(i);
                    break;
                }
            }
        }
        if (tile.GroundUnit != null)
        {
            // The ground unit is handled the same way as the air unit above.
            for (int i = 0; i < tile.GroundUnit.OwnerPlayer.ListOfUnits.Count; i++)
            {
                if (tile.GroundUnit.OwnerPlayer.ListOfUnits[i].ID == tile.GroundUnit.ID)
                {
                    if (tile.GroundUnit.IsKillGoal)
                    {
                        GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Remove(tile.GroundUnit);
                    }
                    //decrement purchased-units in the right country
                    if (tile.GroundUnit.MaxPurchaseTime > 0 && tile.GroundUnit.OwnerPlayer.PurchasedUnits.ContainsKey(tile.GroundUnit.Name) && tile.GroundUnit.OwnerPlayer.PurchasedUnits[tile.GroundUnit.Name] > 0)
                    {
                        tile.GroundUnit.OwnerPlayer.PurchasedUnits[tile.GroundUnit.Name] -= 1;
                    }
                    //remove
                    tile.GroundUnit.OwnerPlayer.ListOfUnits.RemoveAt(i);
                    break;
                }
            }
        }
        // Both slots are cleared even if no matching ID was found in the owner lists.
        tile.GroundUnit = null;
        tile.AirUnit = null;
        // Destroying the unit objects also destroys any icons parented to them.
        Destroy(groundUnitGO);
        Destroy(airUnitGO);
    }

    #endregion
}
