using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ReservePanelGO : MonoBehaviour
{
    public static ReservePanelGO instance;
    public static Unit selectedUnit;

    [InspectorName("Reserve panel")]
    public Transform unitParent;
    public Animator reservePanel_Animator;
    public GameObject parent;
    public GameObject notification;
    public Text notification_text;
    public GameObject unitsInProductionNotification;
    public GameObject reservePanel;
    public DeploySlotGO deploySlotPrefab;
    public GameObject countdownPrefab;

    [InspectorName("Transfer")]
    public GameObject transferPanel;
    public GameObject transferPlayerPrefab;

    private Dictionary<GameObject, int> _countdownsData;
    private List<GameObject> _countdownsGameObjects;
    private List<DeploySlotGO> _deploySlotGOs;


    private void Awake()
    {
        // Statics live beyond scene loads, so the selection is reset for each new panel.
        instance = this;
        selectedUnit = null;
        _countdownsData = new Dictionary<GameObject, int>();
        _countdownsGameObjects = new List<GameObject>();
        _deploySlotGOs = new List<DeploySlotGO>();
    }

    // Start is called before the first frame update
    void Start()
    {
        reservePanel.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // While the panel is open, ManageReserveMenu closes it.
        if (Input.GetKeyDown(KeyCode.Escape) && reservePanel.activeSelf) // Escape
        {
            ManageReserveMenu();
            DestroyAllCountdowns();
        }

        if (!MainMenu.isEditor && reservePanel.activeSelf)
        {
            // Right click closes the transfer list only during play, not in the editor.
            if (Input.GetMouseButton(1)) // Right mouse button
            {
                transferPanel.SetActive(false);
            }
            // A held left button outside the transfer list closes it. Clicks inside are kept so
            // its buttons can fire.
            if (Input.GetMouseButton(0) && !RectTransformUtility.RectangleContainsScreenPoint(transferPanel.GetComponent<RectTransform>(), Input.mousePosition)) // Left mouse button
            {
                transferPanel.SetActive(false);
            }
        }

        // Right click clears the countdowns even while the panel is closed.
        if (Input.GetMouseButtonDown(1)) // Right mouse button
        {
            DestroyAllCountdowns();
        }
    }

    private void DestroyAllCountdowns()
    {
        // Both collections are replaced afterwards whether or not anything was destroyed.
        if (_countdownsData.Count > 0)
        {
            for (int i = 0; i < _countdownsGameObjects.Count; i++)
            {
                Destroy(_countdownsGameObjects[i]);
            }
        }
        _countdownsGameObjects = new List<GameObject>();
        _countdownsData = new Dictionary<GameObject, int>();
    }

    public void SelectNextUnitToDeploy()
    {
        // Children are returned in hierarchy order, so index 0 is the first slot created.
        DeploySlotGO[] components = parent.transform.GetComponentsInChildren<DeploySlotGO>(includeInactive: true).Where(c => c.gameObject.activeSelf).ToArray();

        // With an empty reserve, nothing is selected.
        if (components.Length == 0) { return; }

        GetUnit(components.ElementAt(0).unit);
        EventSystem.current.SetSelectedGameObject(components.ElementAt(0).gameObject);
    }

    public void CheckNotificationForUnitsWeCanDeploy()
    {
        if (MainMenu.isEditor) { return; }
        // Computer turns hide both badges and clear the count.
        if (Turns.currPlayer.IsComputer) { 
            notification.SetActive(false); 
            unitsInProductionNotification.SetActive(false);
            notification_text.text = "";
            return; 
        }

        int numberOfUnitsWeCanDeployNow = 0;
        int numberOfUnitsInProductionNow = 0;
        // This iterates a copy, so the player's list is not enumerated directly.
        foreach (Unit u in Turns.currPlayer.ListOfUnits.ToList())
        {
            if (u.IsReserve)
            {
                if (PlayerSettings.GetInstance().ProductionTakesTime)
                {
                    if (u.TurnToProduce == 0)
                    {
                        numberOfUnitsWeCanDeployNow++;
                    }
                    else
                    {
                        numberOfUnitsInProductionNow++;
                    }
                }
                else
                {
                    // Without production time, every reserve unit counts as deployable.
                    numberOfUnitsWeCanDeployNow++;
                }
            }
        }

        if (numberOfUnitsWeCanDeployNow > 0)
        {
            notification_text.text = numberOfUnitsWeCanDeployNow.ToString();
            notification.SetActive(true);
        }
        else if (numberOfUnitsInProductionNow > 0)
        {
            unitsInProductionNotification.SetActive(true);
            notification.SetActive(false);
        }
        else
        {
            notification.SetActive(false);
            unitsInProductionNotification.SetActive(false);
        }
    }

    public void GetUnit(Unit p_unit)
    {
        // Clicking a slot first clears any map selection and the countdowns left from the previous
        // pick.
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (!MainMenu.isEditor)
        {
            if (MapGO.selectedUnitGO != null)
            {
                MapGO.instance.UnselectUnit();
            }
            DestroyAllCountdowns();
        }

        selectedUnit = p_unit;
        PrepareSpawningZone();

        // This runs again after the zone is built so that editor mode, which skips the block
        // above, also ends with no unit selected.
        if (MapGO.selectedUnitGO != null)
        {
            MapGO.instance.UnselectUnit();
        }
    }

    public void EmptyButtonsList()
    {
        foreach (DeploySlotGO d in _deploySlotGOs) {
            d.gameObject.SetActive(false);
        }
    }

    public void ManageReserveMenu()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (!MainMenu.isEditor) { transferPanel.SetActive(false); }

        if (!reservePanel.activeSelf)
        {
            reservePanel.SetActive(true);
            reservePanel_Animator.Play("OPENreservePanel");
            GenerateButtonsList();
        }
        else
        {
            if (!MainMenu.isEditor)
            {
                MapGO.instance.DestroyPotentialTilesAboveMap();
                if (MapGO.selectedUnitGO != null)
                {
                    MapGO.selectedUnitGO.RemoveFogOfWarAroundUnit();
                }
            }
            // Clearing selectedUnit on close means a reopened panel starts with no unit picked.
            selectedUnit = null;
            StartCoroutine(CloseReservePanel());
        }

        if (MapGO.selectedUnitGO != null)
        {
            MapGO.instance.UnselectUnit();
        }
    }

    public void ShowAllPlayersWeCanGiveUnitTo()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        transferPanel.SetActive(!transferPanel.activeSelf);
    }

    public void ManageTransferPanel(Unit p_unit)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        foreach (Transform child in transferPanel.GetComponentsInChildren<Transform>(true))
        {
            if (child != transferPanel.transform) Destroy(child.gameObject);
        }

        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            // Players are matched by Name. The current player and anyone at war with them are left
            // out.
            if (p.Name != Turns.currPlayer.Name && !p.isAtWarWithCurrentPlayer)
            {
                GameObject g = Instantiate(transferPlayerPrefab, transferPanel.transform);
                // A C# foreach variable is fresh on each pass, so each button keeps its own
                // player.
                g.GetComponent<Button>().onClick.AddListener(() => TransferUnit(p_unit, p));
                g.GetComponentInChildren<TextMeshProUGUI>().text = StaticClass.GetLocalizedCountry(p.Country);
                g.name = p.Name;
                // The panel opens only if at least one eligible player exists.
                transferPanel.SetActive(true);
            }
        }

        // In the upper half of the screen the pivot is top-left, so the list hangs downward. In
        // the lower half it grows upward, keeping it on screen.
        if (Input.mousePosition.y > Screen.height / 2)
        {
            transferPanel.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
        }
        else
        {
            transferPanel.GetComponent<RectTransform>().pivot = new Vector2(0f, 0f);
        }

        // The panel is placed 50 px to the right of the cursor so it does not cover the clicked
        // slot.
        transferPanel.transform.position = new Vector3(Input.mousePosition.x + 50, Input.mousePosition.y);
    }


    public void TransferUnit(Unit p_unit, Player p_player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // The cap is checked against the receiver. Example: 10 core units with a limit of 10 gives
        // 11 > 10, so the transfer is refused.
        if (p_unit.IsCoreUnit && p_player.CountCurrCoreUnits() + 1 > StaticClass.GetMaxCoreUnitsNumber(p_player))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-transfer core unit"), 2);
            return;
        }
        if (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO == p_unit.unitGO)
        {
            MapGO.instance.UnselectUnit();
        }

        transferPanel.SetActive(false);

        // Waypoints are cleared so the receiving player does not inherit the old orders.
        p_unit.Waypoints = new List<int[]>();
        // The unit is added to the receiver before it is removed from the current player.
        p_player.AddUnit(p_unit);

        Notification n = new Notification(NotificationTypes.UNIT_TRANSFER, p_player.Name, 0, 0, p_unit.Name) { SenderName = Turns.currPlayer.Name };

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Option select store"));

        if (!Turns.currPlayer.IsComputer && SteamAPI.IsSteamRunning())
        {
            if (p_unit.IsPrototype)
            {
                SteamManager.UnlockAchievement("Sharing secrets");
            }
            if (p_unit.IsCommander)
            {
                SteamManager.UnlockAchievement("Second life");
            }
            // This achievement is granted on every transfer by a human while Steam is running.
            SteamManager.UnlockAchievement("Generous benefactor");
        }

        Turns.currPlayer.RemoveUnit(p_unit);
        selectedUnit = null;

        MapGO.instance.DestroyPotentialTilesAboveMap();

        GenerateButtonsList();

        UIManager.instance.RefreshCoreUnits();
        UIManager.instance.RefreshManpower();
        UIManager.instance.RefreshIncomePerTurnUI();
        CheckNotificationForUnitsWeCanDeploy();
    }

    public IEnumerator CloseReservePanel()
    {
        reservePanel_Animator.Play("CLOSEreservePanel");
        DestroyAllCountdowns();

        // The wait lets the close animation play before the slots are hidden and the panel is
        // deactivated.
        yield return new WaitForSeconds(0.5F); //Wait for 0.5 seconds.

        EmptyButtonsList();
        reservePanel.SetActive(false);
    }

    public void DisbandUnit(Unit p_unit)
    {
        // With no current player there is nothing to refund or remove, so the method stops.
        if (Turns.currPlayer == null) { return; }
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Unfield unit"));

        // The editor gives no refund. It only drops the unit from the map's kill-goal list.
        if (MainMenu.isEditor)
        {
            if (p_unit.IsKillGoal)
            {
                GameData.GetInstance().map.listOfUnitsThatNeedToBeKilled.Remove(p_unit);
            }
        }
        else
        {
            // In play, kill-goal units cannot be disbanded.
            if (p_unit.IsKillGoal)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-cannot delete kill goal"), 2);
                return;
            }
            if (p_unit.IsCommander)
            {
                MapGO.listOfAllGeneralsOnTheMap.Remove(p_unit.unitGO);
            }

            // Calculate percentage of equipment left based on HP. Round up so that we don't lose a point from disbanding right after creation (MaxHP/MaxHP)
            float percentageOfEquipmentLeft = (float)p_unit.CurrHP / (float)p_unit.MaxHP;
            // When CurrHP and MaxHP are both 0, 0/0 gives NaN. That case is treated as a full
            // refund.
            if (float.IsNaN(percentageOfEquipmentLeft)) { percentageOfEquipmentLeft = 1; }

            // Cost is scaled by remaining HP, and a midpoint rounds away from zero. Example: Cost
            // 150 at 7/10 HP gives 105, and a value of 2.5 would give 3.
            int returnOnMoney = (int)Math.Round(p_unit.Cost * percentageOfEquipmentLeft, MidpointRounding.AwayFromZero);
            if (p_unit.NumberOfTimesTheUnitMoved > 0 || (p_unit.XP > 0 && p_unit.Lvl == 1) || p_unit.CurrHP != p_unit.MaxHP)
            {
                // Integer division applies on top of the HP scaling, for example 105 becomes 52.
                // Any damage alone triggers it, so a damaged unit is both scaled and halved.
                returnOnMoney /= 2;
            }

            // Manpower is scaled by HP but never halved, unlike the money refund.
            Turns.currPlayer.AddManpower((int)Math.Round(p_unit.manpowerCost * percentageOfEquipmentLeft, MidpointRounding.AwayFromZero));
            Turns.currPlayer.AddMoney(returnOnMoney, true);
        }

        if (Turns.currPlayer.PurchasedUnits.ContainsKey(p_unit.Name))
        {
            // The purchase counter never goes below zero.
            if (Turns.currPlayer.PurchasedUnits[p_unit.Name] > 0) { Turns.currPlayer.PurchasedUnits[p_unit.Name]--; }
        }
        Turns.currPlayer.RemoveUnit(p_unit);

        // The list is rebuilt after removal so the disbanded unit's slot disappears.
        GenerateButtonsList();

        selectedUnit = null;
        if (!MainMenu.isEditor)
        {
            MapGO.instance.DestroyPotentialTilesAboveMap();
            UIManager.instance.RefreshCoreUnits();
            UIManager.instance.RefreshManpower();
            UIManager.instance.HideTooltip();
            UIManager.instance.RefreshIncomePerTurnUI();
        }
        else
        {
            StaticClass.HideToolTip();
        }
        CheckNotificationForUnitsWeCanDeploy();
    }

    public void GenerateButtonsList()
    {
        EmptyButtonsList();

        if (Turns.currPlayer == null) { return; }

        // This reorders the player's own ListOfUnits, not a copy. Ready units with TurnToProduce 0
        // come first, so the first slot is a deployable one.
        Turns.currPlayer.ListOfUnits = Turns.currPlayer.ListOfUnits.OrderBy(x => x.TurnToProduce).ToList();
        List<Unit> listOfUnitsToAdd = new List<Unit>();
        for (int i = 0; i < Turns.currPlayer.ListOfUnits.Count; i++)
        {
            if (Turns.currPlayer.ListOfUnits[i].IsReserve)
            {
                listOfUnitsToAdd.Add(Turns.currPlayer.ListOfUnits[i]);
            }
        }

        // The slot pool only ever grows. Surplus slots stay hidden by EmptyButtonsList and are
        // reused on later calls.
        if (_deploySlotGOs.Count < listOfUnitsToAdd.Count)
        {
            for (int j = _deploySlotGOs.Count; j < listOfUnitsToAdd.Count; j++)
            {
                DeploySlotGO deploySlot = Instantiate(deploySlotPrefab, parent.transform);
                _deploySlotGOs.Add(deploySlot);
                deploySlot.transform.localScale = Vector3.one;
            }
        }
        for (int j = 0; j < listOfUnitsToAdd.Count; j++)
        {
            Unit aux = listOfUnitsToAdd[j]; // Need an auxiliary object inside this loop for the listeners to work properly, in case we have more than one unit in the same tile

            _deploySlotGOs[j].unit = listOfUnitsToAdd[j];
            _deploySlotGOs[j].SetUpSlot();
            _deploySlotGOs[j].slot_button.onClick.AddListener(() => GetUnit(aux));
            _deploySlotGOs[j].transfer_button.onClick.AddListener(() => ManageTransferPanel(aux));
            _deploySlotGOs[j].delete_button.onClick.AddListener(() => DisbandUnit(aux));
            _deploySlotGOs[j].upgrade_button.onClick.AddListener(() => UpgradeUnit(aux));
            _deploySlotGOs[j].transform.localScale = Vector3.one;
            _deploySlotGOs[j].gameObject.SetActive(true);
        }

        Canvas.ForceUpdateCanvases(); // Calling this since the Transfer panel was not getting updated first time.
        return;
    }

    private void UpgradeUnit(Unit p_unit)
    {
        UIManager.instance.OpenUpgradePanel(p_unit);
    }

    public void PrepareSpawningZone()
    {
        if (MainMenu.isEditor) { return; }

        MapGO.instance.DestroyPotentialTilesAboveMap(); // Clean spawn tiles from  previous selections
        // This is a HashSet, so tiles reached from several overlapping VPs or branches are stored
        // once.
        MapGO.listOfSpawnableTiles = new HashSet<TileGO>();
        _countdownsData = new Dictionary<GameObject, int>();

        // Units still being produced get no tiles. The old highlights were already cleared above,
        // so nothing is shown for them.
        if (!MainMenu.isEditor && PlayerSettings.GetInstance().ProductionTakesTime && selectedUnit.TurnToProduce > 0)
        {
            return;
        }

        // Update alliances
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            // This must run before the loop below, which reads each player's ...GivenPlayer
            // alliance and war flags.
            p.CacheAllianceAndWarForGivenPlayer(Turns.currPlayer);
        }
        bool hasMutualSupportPact = Turns.currPlayer.HasActivePolicy(Policies.Type.Mutual_Support_Pact);

        foreach (TileGO go in MapGO.listOfAllVps)
        {
            // These use break, not continue, so such units skip every VP. Their tiles come only
            // from the engineer and missile blocks after the loop.
            if (selectedUnit.BuiltByEngineers) { break; }

            // TileBuilding not available via reserve -> must be used via selection menu or Engineers
            if (selectedUnit.IsMissile) { break; }

            // we don't totally control which units are in the reserve panel. AI might put them in there via automatic deployment
            if (go.tile.ownerPlayer == null) { continue; }
            // With the pact, any allied owner's VP counts. Without it, the owner must have the
            // same Country string as the current player.
            if (hasMutualSupportPact)
            {
                if (!go.tile.ownerPlayer.isAlliedWithGivenPlayer) { continue; }
            }
            else if (go.tile.ownerPlayer.Country != Turns.currPlayer.Country) { continue; }

            // Asterisk signifies it was a factory built by the player somewhere in the middle of the game
            if (!(string.IsNullOrEmpty(go.tile.CityName)) && go.tile.CityName.Contains("*")) { continue; }

            // AI don't land units in allied ports no matter what, so it won't use reinforcements in random tiles (it can only use the reserve button)
            if (Turns.currPlayer.IsComputer && go.tile.IsReinforcementTile && go.tile.enumType == TileTypes.SEA && Turns.currPlayer.Country != "USA" && Turns.currPlayer.Country != "Great Britain" && Turns.currPlayer.Country != "Canada" && Turns.currPlayer.Country != "Japan" && selectedUnit.FilterType != "FilterBoat") { continue; }

            // Prevent the AI from landing via sea in random Europe tiles if it is using the historical focus AI. Only allow via specific landings.
            if (Turns.currPlayer.IsComputer && AI.instance.IsEuropeWithHistoricalFocus() && go.tile.PosY > 67 && go.tile.enumType == TileTypes.SEA && GameData.GetInstance().map.Date < new DateTime(year: 1944, month: 5, day: 1) && selectedUnit.Type != "Boat" && (selectedUnit.Type != "Plane" || selectedUnit.IsParatrooper)) { continue; }
            // This is the number of turns left before a recently captured VP may produce again,
            // for example 3 required minus 1 elapsed gives 2. A city, harbour, airport or factory
            // with either counter above zero offers no tiles. The three branches below cover every
            // case, so such a tile always continues, and the countdown shows the larger value (low
            // prod 4, stopwatch 2 shows 4).
            int minStopwatchForOccupancy = go.tile.GetMinimumOccupancyForWork() - go.tile.NumberOfTurnsSinceVPGotCaptured;
            int numTurnsAtLowProd = go.tile.NumberOfTurnsAtLowProd;
            if (numTurnsAtLowProd > 0 || minStopwatchForOccupancy > 0)
            {
                if (go.tile.enumType == TileTypes.CITY || go.tile.enumType == TileTypes.HARBOUR || go.tile.enumType == TileTypes.AIRPORT || go.tile.enumType == TileTypes.FACTORY)
                {
                    if (numTurnsAtLowProd > minStopwatchForOccupancy)
                    {
                        // Dictionary.Add throws on a repeated key. The dictionary is reset at the
                        // top of this method, so it only ever holds keys from this pass.
                        _countdownsData.Add(go.gameObject, numTurnsAtLowProd);
                        continue;
                    } 
                    else if (minStopwatchForOccupancy > numTurnsAtLowProd)
                    {
                        _countdownsData.Add(go.gameObject, minStopwatchForOccupancy);
                        continue;
                    }
                    else if (minStopwatchForOccupancy == numTurnsAtLowProd)
                    {
                        _countdownsData.Add(go.gameObject, minStopwatchForOccupancy);
                        continue;
                    }
                }
            }

            if (selectedUnit.Type == "Boat")
            {
                // Added exception for low AI performance
                if (Turns.currPlayer.IsComputer && !go.tile.isValidHarbourForAI && (go.tile.enumType == TileTypes.SEA || go.tile.enumType == TileTypes.HARBOUR)) { continue; }
                // Patrol boats get the sea and river tiles around cities, towns and factories
                // here, and also fall into the harbour rule below. The HashSet absorbs any
                // overlap.
                if (selectedUnit.IsPatrolBoat)
                {
                    if (go.tile.IsReinforcementTile || go.tile.enumType == TileTypes.FACTORY || go.tile.enumType == TileTypes.HARBOUR || go.tile.Name.ToLower().Contains("city") || go.tile.Name.ToLower().Contains("town"))
                    {
                        foreach (Tile neighbour in go.tile.neighbours)
                        {
                            if (neighbour.tileGO.groundUnitGO == null)
                            {
                                if (neighbour.enumType == TileTypes.SEA || neighbour.enumType == TileTypes.RIVER)
                                {
                                    if (!neighbour.isFrozen)
                                    {
                                        MapGO.listOfSpawnableTiles.Add(neighbour.tileGO); // Add sea tile
                                    }
                                }
                            }
                        }
                    }
                }
                // Large harbours and reinforcement tiles offer adjacent unfrozen sea tiles; small
                // harbours never do.
                if (go.tile.IsReinforcementTile || (go.tile.enumType == TileTypes.HARBOUR && !go.tile.Name.Contains("SmallHarbour")))
                {
                    foreach (Tile neighbour in go.tile.neighbours)
                    {
                        if (neighbour.tileGO.groundUnitGO == null && neighbour.enumType == TileTypes.SEA)
                        {
                            if (!neighbour.isFrozen)
                            {
                                MapGO.listOfSpawnableTiles.Add(neighbour.tileGO); // Add sea tile
                            }
                        }
                    }
                }
                continue; // non-IsPatrolBoat naval units can't be spawned on cities or anything else
            }
            else if (selectedUnit.Type == "Plane")
            {
                // A name containing "balloon" lets a plane use any VP, not only airports and
                // reinforcement tiles.
                if (go.tile.IsReinforcementTile || go.tile.enumType == TileTypes.AIRPORT || selectedUnit.Name.Contains("balloon"))
                {
                    foreach (Tile neighbour in go.tile.neighbours)
                    {
                        if (neighbour.tileGO.airUnitGO == null)
                        {
                            if (neighbour.terrainOwner == null || neighbour.terrainOwner.isAlliedWithGivenPlayer) // Only add if its empty (tile, no airUnitGO) (fixes spawning an second plane in an airport)
                            {
                                MapGO.listOfSpawnableTiles.Add(neighbour.tileGO);
                            }
                        }
                    }
                    if (go.airUnitGO == null) // Prevent airplanes from spawning of top of an existing plane
                    {
                        MapGO.listOfSpawnableTiles.Add(go);
                    }
                }
                continue; // planes can't be spawned on cities or anything else
            }
            else if (selectedUnit.IsArmouredTrain)
            {
                if (go.tile.enumType == TileTypes.CITY || go.tile.enumType == TileTypes.HARBOUR || go.tile.enumType == TileTypes.FACTORY)
                {
                    foreach (Tile neighbour in go.tile.neighbours)
                    {
                        // Trains are offered only empty railroad neighbours, never the VP tile
                        // itself.
                        if (neighbour.tileGO.groundUnitGO == null && neighbour.Railroad)
                        {
                            MapGO.listOfSpawnableTiles.Add(neighbour.tileGO);
                        }
                    }
                }
                continue; // non-engineer trains can't be spawned on cities or anything else
            }
            else if (selectedUnit.Name.ToLower().Contains("marines") && GameData.GetInstance().map.Date.Year >= 1900) // No marines before year 1900
            {
                // Added exception for low AI performance
                if (!Turns.currPlayer.IsComputer || AI.instance.CanPerformLandings())
                {
                    if (go.tile.IsReinforcementTile || go.tile.enumType == TileTypes.FACTORY || go.tile.enumType == TileTypes.HARBOUR || go.tile.Name.ToLower().Contains("city") || go.tile.Name.ToLower().Contains("town"))
                    {
                        foreach (Tile neighbour in go.tile.neighbours)
                        {
                            if (neighbour.tileGO.groundUnitGO == null && neighbour.enumType == TileTypes.SEA)
                            {
                                MapGO.listOfSpawnableTiles.Add(neighbour.tileGO); // Add sea tile
                            }
                        }
                    }
                }
            }

            // Avoid spawning units on sea. They can only be built in cities and land forts (not on rivers, which are a different tile than tile.enumType.SEA)
            if (!go.tile.IsReinforcementTile && (go.tile.enumType == TileTypes.SEA || (go.tile.enumType != TileTypes.CITY && go.tile.enumType != TileTypes.HARBOUR && go.tile.enumType != TileTypes.FACTORY)))
            {
                continue;
            }
            // Tie CD here in case of low AI performance
            if (selectedUnit.CoastalBattery && go.tile.enumType != TileTypes.HARBOUR)
            {
                continue; // Only available on harbours. Force the player (and AI) to keep the fleet in port (if they want to unlock it)
            }
            // On the first turn of a campaign, core units skip the town, village and factory
            // limits below.
            bool isFirstCampaignTurnCoreUnit = GameData.GetInstance().map.IsCampaign && GameData.GetInstance().map.turnCount == 1 && selectedUnit.IsCoreUnit;
            if (!isFirstCampaignTurnCoreUnit)
            {
                // Heavy units may not appear in towns or large harbours: Armour above 20,
                // artillery with SoftDamage above 15, or antitank with HardDamage above 60.
                if ((go.tile.Name.ToLower().Contains("town") || (go.tile.enumType == TileTypes.HARBOUR && !go.tile.Name.Contains("SmallHarbour"))))
                {
                    if (selectedUnit.CoastalBattery)
                    {
                        // Coastal batteries are allowed in towns and harbours
                    }
                    else if (selectedUnit.Armour > 20 || (selectedUnit.FilterType == "FilterArtillery" && selectedUnit.SoftDamage > 15) || (selectedUnit.FilterType == "FilterAntitank" && selectedUnit.HardDamage > 60))
                    {
                        continue;
                    }
                }
                else if ((go.tile.Name.ToLower().Contains("village") || go.tile.Name == "DesertVillage" || go.tile.Name.Contains("SmallHarbour") || go.tile.Name == "JungleVillage") && (selectedUnit.Name != "Militia" && selectedUnit.Name != "Conscript" && selectedUnit.Name != "Volkssturm" && !selectedUnit.Name.Contains("Garrison")))
                {
                    continue;
                }

                if (go.tile.enumType == TileTypes.FACTORY && selectedUnit.FilterType == "FilterInfantry") { continue; } // Infantry can not be spawned in factories
            }
            // A besieged VP contributes neither itself nor its neighbours.
            if (!IsTileBesieged(go.tile))
            {
                bool allowToSpawnCoastalArtillery = false;
                foreach (Tile neighbour in go.tile.neighbours)
                {
                    // Neighbours owned by a player who is neither allied nor at war are never
                    // offered.
                    if (neighbour.terrainOwner == null || neighbour.terrainOwner.isAlliedWithGivenPlayer || neighbour.terrainOwner.isAtWarWithGivenPlayer)
                    {
                        // Units can't spawn on marshes unless they are infantry that is neither motorized, mechanized nor horsed
                        if (neighbour.enumType == TileTypes.MARSH && (selectedUnit.FilterType != "FilterInfantry" || selectedUnit.IsMotorized || selectedUnit.IsMechanized || selectedUnit.IsHorsed)) 
                        {
                            continue;
                        }
                        // For coastal batteries this loop only looks for adjacent enemies. It adds
                        // no tiles here.
                        if (selectedUnit.CoastalBattery)
                        {
                            if (neighbour.tileGO.groundUnitGO != null || neighbour.tileGO.airUnitGO != null)
                            {
                                if (neighbour.tileGO.airUnitGO != null && neighbour.tileGO.airUnitGO.unit.OwnerPlayer != null && neighbour.tileGO.airUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                {
                                    allowToSpawnCoastalArtillery = true;
                                }
                                else if (neighbour.tileGO.groundUnitGO != null && neighbour.tileGO.groundUnitGO.unit.OwnerPlayer != null && neighbour.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithCurrentPlayer)
                                {
                                    allowToSpawnCoastalArtillery = true;
                                }
                            }
                        }
                        else if (neighbour.tileGO.groundUnitGO == null && neighbour.enumType != TileTypes.RIVER && neighbour.enumType != TileTypes.MOUNTAIN && !neighbour.IsBridgeDestroyed)
                        {
                            // Only reinforcement tiles may place a unit on an adjacent sea tile.
                            // Other VPs offer land neighbours only.
                            if (go.tile.IsReinforcementTile)
                            {
                                MapGO.listOfSpawnableTiles.Add(neighbour.tileGO);
                            }
                            else if (neighbour.enumType != TileTypes.SEA)
                            {
                                MapGO.listOfSpawnableTiles.Add(neighbour.tileGO);
                            }
                        }
                    }
                }
                // A coastal battery uses its VP and that VP's empty land neighbours only when no
                // enemy unit stands next to the VP. One adjacent enemy air or ground unit removes
                // this VP from the battery's options entirely.
                if (!allowToSpawnCoastalArtillery && selectedUnit.CoastalBattery) // when spawning at enemy ports, surrounding tiles can only be used by coastal artillery
                {
                    foreach (Tile neighbour in go.tile.neighbours)
                    {
                        if (neighbour.tileGO.groundUnitGO == null && neighbour.enumType != TileTypes.SEA && neighbour.enumType != TileTypes.RIVER && neighbour.enumType != TileTypes.MOUNTAIN) // Avoid the parameter (selectedUnit.CanMoveOnRivers()), otherwise coastal forts can only spawn on cities and small harbours (because they're the only tiles with a river)
                        {
                            MapGO.listOfSpawnableTiles.Add(neighbour.tileGO);
                        }
                    }
                }

                // The VP itself is offered only while no ground unit stands on it.
                if (go.groundUnitGO == null && !selectedUnit.CoastalBattery)
                {
                    MapGO.listOfSpawnableTiles.Add(go);
                }
                else if (selectedUnit.CoastalBattery && go.groundUnitGO == null && !allowToSpawnCoastalArtillery)
                {
                    MapGO.listOfSpawnableTiles.Add(go);
                }
            }
        }

        // Also check for special units such as carriers and missiles. If we find units that match this profile, add their tiles to the deployment panel. HasBuilt is to check if units already built something this turn.
        if (selectedUnit.IsCatapultPlane)
        {
            // These blocks run after the VP loop for every unit type, so a unit can get both VP
            // tiles and these extra tiles.
            foreach (Unit u in Turns.currPlayer.ListOfUnits)
            {
                if (u.CanCatapultPlanes && !u.IsReserve && u.unitGO != null && u.unitGO.tileGO.airUnitGO == null)
                {
                    MapGO.listOfSpawnableTiles.Add(u.unitGO.tileGO);
                }
            }
        }
        if (selectedUnit.CanBeRefueledOnCarrier)
        {
            foreach (Unit u in Turns.currPlayer.ListOfUnits)
            {
                if (u.IsCarrier && !u.IsReserve && u.unitGO != null)
                {
                    // Every tile within radius 1 of a deployed carrier that has no air unit is
                    // offered.
                    foreach (Tile t in StaticClass.GetAllTilesInRadiusAround(u.unitGO.tileGO.tile, 1))
                    {
                        if (t.tileGO.airUnitGO == null)
                        {
                            MapGO.listOfSpawnableTiles.Add(t.tileGO);
                        }
                    }
                }
            }
        }
        if (selectedUnit.IsMissile)
        {
            foreach (Unit u in Turns.currPlayer.ListOfUnits)
            {
                if (u.IsLaunchSite && !u.IsOnBoat && !u.IsTrain && !u.IsReserve && u.unitGO != null)
                {
                    if (u.unitGO.tileGO.airUnitGO == null)
                    {
                        MapGO.listOfSpawnableTiles.Add(u.unitGO.tileGO);
                    }
                    // Only launch sites that are planes also offer their neighbours.
                    if (u.Type == "Plane")
                    {
                        foreach (Tile t in u.unitGO.tileGO.tile.neighbours)
                        {
                            if (t.tileGO.airUnitGO == null)
                            {
                                MapGO.listOfSpawnableTiles.Add(t.tileGO);
                            }
                        }
                    }
                }
            }
        }
        if (selectedUnit.BuiltByEngineers)
        {
            if (selectedUnit.Type == "Boat")
            {
                foreach (Unit u in Turns.currPlayer.ListOfUnits)
                {
                    // Only destroyers that have not attacked or built this turn and still have
                    // action points can place engineer-built boats. They may place them on
                    // adjacent empty sea tiles that are not VPs.
                    if (u.IsDestroyer && !u.IsReserve && !u.HasAttacked && u.ActionPoints > 0 && !u.HasBuilt && u.unitGO != null)
                    {
                        foreach (Tile t in u.unitGO.tileGO.tile.neighbours)
                        {
                            if (t.enumType == TileTypes.SEA && t.tileGO.groundUnitGO == null && !t.IsVictoryPoint)
                            {
                                t.tileGO.unitGOmakingThisTileAvailableForDeployment = u.unitGO; // Needed to block sea lanes where units might want to build stuff
                                MapGO.listOfSpawnableTiles.Add(t.tileGO);
                            }
                        }
                    }
                }
            }
            else
            {
                bool allowToBuildOnEnemyTiles = selectedUnit.Name.ToLower().Contains("bunker");
                foreach (Unit u in Turns.currPlayer.ListOfUnits)
                {
                    if (u.IsEngineers && !u.IsOnBoat && !u.IsTrain && !u.IsReserve && !u.HasAttacked && u.ActionPoints > 0 && !u.HasBuilt && u.unitGO != null)
                    {
                        // Avoid situations where our engineers are inside an enemy fort and can't build stuff (else, they will remain stuck on a fort). We must make ready to fight first
                        bool isUnitAdjacentToEnemies = false;
                        // An engineer next to any enemy ground unit offers nothing.
                        foreach (Tile t in u.unitGO.tileGO.tile.neighbours)
                        {
                            if (t.tileGO.groundUnitGO != null && t.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithGivenPlayer)
                            {
                                isUnitAdjacentToEnemies = true;
                            }
                        }

                        if (!isUnitAdjacentToEnemies)
                        {
                            if (Turns.currPlayer.IsComputer && selectedUnit.IsSupplyDepot)
                            {
                                // The flag is cleared so that only this engineer's
                                // CalculateSupplyRoute call can set it again. It is put back to
                                // its earlier value on both paths, so this probe never changes
                                // AI.instance.supplyDepotNeeded for the rest of the turn.
                                bool supplyDepotNeeded = AI.instance.supplyDepotNeeded;
                                AI.instance.supplyDepotNeeded = false;
                                u.unitGO.CalculateSupplyRoute(false);
                                if (!AI.instance.supplyDepotNeeded)
                                {
                                    AI.instance.supplyDepotNeeded = supplyDepotNeeded;
                                    continue; // Skip this unit if there is no reason to load a supply depot
                                }

                                AI.instance.supplyDepotNeeded = supplyDepotNeeded;
                            }
                            if (Turns.currPlayer.IsComputer && selectedUnit.IsLaunchSite)
                            {
                                foreach (Tile tileInRadius in StaticClass.GetAllTilesInRadiusAround(u.unitGO.tileGO.tile, 3))
                                {
                                    if (tileInRadius.GroundUnit != null && tileInRadius.GroundUnit.IsLaunchSite)
                                    {
                                        break;
                                    }
                                }
                                // This continue runs whatever the radius scan finds. A computer
                                // player therefore never gets launch-site tiles from its engineers
                                // here.
                                continue;
                            }

                            // After making all the test necessary, we can add units around engineers. We must only allow this if the engineers are not adjacent to enemy units, otherwise they will not be allowed to build and will be left in that tile without a way out. Projects such as Atlantik Wall do not have to comply with this, they can be built in the presence of enemy units
                            foreach (Tile neighbour in u.unitGO.tileGO.tile.neighbours)
                            {

                                if (Turns.currPlayer.IsComputer && !selectedUnit.IsSupplyDepot && neighbour.IsVictoryPoint && (((neighbour.enumType == TileTypes.CITY || neighbour.enumType == TileTypes.AIRPORT || neighbour.enumType == TileTypes.FACTORY || neighbour.enumType == TileTypes.HARBOUR))))
                                {
                                    continue; // Avoid building anything in an unoccupied enemy port (like fortifications) to prevent AI from being stuck in port. Supply depot is exempt from this (it should only be bomb-resistant: AI charcateristic).
                                }

                                // Bunkers can only be built in our territory or allied one
                                if (allowToBuildOnEnemyTiles && neighbour.terrainOwner != null && !neighbour.terrainOwner.isAlliedWithCurrentPlayer)
                                {
                                    continue;
                                }

                                // This is set for every neighbour that passes the checks above,
                                // even if the tile is then rejected below.
                                neighbour.tileGO.unitGOmakingThisTileAvailableForDeployment = u.unitGO; // Raw tiles usually end up on enemy ports, making AI deployment behave oddly
                                if (neighbour.tileGO.groundUnitGO == null && neighbour.enumType != TileTypes.SEA && neighbour.enumType != TileTypes.MOUNTAIN)
                                {
                                    if (selectedUnit.TileBuilding)
                                    {
                                        // Trenches may go on terrain of any owner; other tile
                                        // buildings need unowned or allied terrain.
                                        if (!neighbour.IsVictoryPoint && (neighbour.terrainOwner == null || selectedUnit.Name == "Trenches" || neighbour.terrainOwner.isAlliedWithGivenPlayer) && neighbour.enumType != TileTypes.RIVER && neighbour.enumType != TileTypes.SEA && neighbour.enumType != TileTypes.MOUNTAIN)
                                        {
                                            MapGO.listOfSpawnableTiles.Add(neighbour.tileGO); // Raw tiles can be built on top of a city, which might destroy it
                                        }
                                    }
                                    else if (!neighbour.IsVictoryPoint || neighbour.ownerPlayer == null || !neighbour.ownerPlayer.isAtWarWithCurrentPlayer)
                                    {
                                        if (neighbour.terrainOwner == null || neighbour.terrainOwner.isAlliedWithGivenPlayer || neighbour.terrainOwner.isAtWarWithGivenPlayer)
                                        {
                                            if (selectedUnit.IsPontoonBridge)
                                            {
                                                if ((neighbour.enumType == TileTypes.RIVER || (neighbour.Bridge && neighbour.IsBridgeDestroyed)) && (!Turns.currPlayer.IsComputer || !neighbour.isFrozen))// Pontoon bridge allowed on rivers or destroyed rivers for human & ai unless they're frozen
                                                {
                                                    MapGO.listOfSpawnableTiles.Add(neighbour.tileGO);
                                                }
                                            }
                                            else if (neighbour.enumType != TileTypes.RIVER) // Right now, fortifications/airfields/etc. are still built over big CITY/FACTORY/HARBOUR tiles, so no need to show the CITY, FACTORY, HARBOUR options now. Avoid showing water bodies too (SEA + RIVER tiles, since fortifications etc don't work on sea/rivers)
                                            {
                                                MapGO.listOfSpawnableTiles.Add(neighbour.tileGO);
                                            }
                                        }
                                    }
                                }
                            } // foreach (Tile neighbour ...
                        }
                    }
                }
            }
        }

        // If AI, just return now
        if (Turns.currPlayer.IsComputer) { return; }

        // Computer players stop before this point and use only listOfSpawnableTiles. Highlights
        // and countdowns are built for human players only.
        MapGO.listOfPotentialTilesAboveTheMap = new List<TileGO>();

        foreach (TileGO go in MapGO.listOfSpawnableTiles)
        {
            if (!MapGO.listOfPotentialTilesAboveTheMap.Contains(go))
            {
                MapGO.listOfPotentialTilesAboveTheMap.Add(go);
            }
        }

        MapGO.instance.ShowPotentialtileColor(true);

        _countdownsGameObjects = new List<GameObject>();
        foreach (var item in _countdownsData)
        {
            // Each countdown is parented to its VP and offset by 2 on x and y. It shows the number
            // of turns from the dictionary.
            GameObject countdown = Instantiate(countdownPrefab, item.Key.transform);
            countdown.transform.position = new Vector3(item.Key.transform.position.x + 2, item.Key.transform.position.y + 2, -25);
            countdown.GetComponentInChildren<TextMeshPro>().text = item.Value.ToString();
            _countdownsGameObjects.Add(countdown);
        }
    }

    private bool IsTileBesieged(Tile p_tile)
    {
        // Reinforcement tiles are never treated as besieged.
        if (p_tile.IsReinforcementTile) { return false; }

        int friendlyNeighbours = 0;
        int activeNeighbours = 0;
        foreach (Tile neighbour in p_tile.neighbours)
        {
            // Only enemy units that can move are counted. Commanders, trains and units with MaxMP
            // of 0 are ignored.
            if (neighbour.tileGO.groundUnitGO != null && neighbour.tileGO.groundUnitGO.unit.OwnerPlayer.isAtWarWithGivenPlayer && !neighbour.tileGO.groundUnitGO.unit.IsCommander && !neighbour.tileGO.groundUnitGO.unit.IsTrain && neighbour.tileGO.groundUnitGO.unit.MaxMP > 0)
            {
                friendlyNeighbours++;
            }
            if (selectedUnit.Type == "Boat")
            {
                // Currently no boats are spawnable in cities in reserve deployment, better not to include RIVER since units might get stuck there
                if (neighbour.enumType == TileTypes.SEA && !neighbour.isFrozen)
                {
                    activeNeighbours++; // Ship can move here
                }
                else if (neighbour.enumType == TileTypes.RIVER && !neighbour.isFrozen && selectedUnit.CanMoveOnRivers())
                {
                    activeNeighbours++; // Small boats can move on these
                }
            }
            else if (selectedUnit.Type == "Plane")
            {
                activeNeighbours++; // Planes are not affected by besieging     
            }
            else if (neighbour.enumType == TileTypes.RIVER)
            {
                // For land units a river is passable when it is frozen or has a destroyed bridge,
                // or when the unit can move on rivers.
                if (neighbour.isFrozen || ((neighbour.Bridge && neighbour.IsBridgeDestroyed) || selectedUnit.CanMoveOnRivers()))
                {
                    activeNeighbours++; // Unit can move here since its frozen, has a destroyed bridge, or is allowed to move on rivers
                }
            }
            else if (neighbour.enumType == TileTypes.MARSH)
            {
                if (selectedUnit.CanMoveOnMarshes())
                {
                    activeNeighbours++; // Unit can move here since it has max values
                }
            }
            else if (neighbour.enumType == TileTypes.MOUNTAIN)
            {
                if (selectedUnit.CanMoveOverMountains())
                {
                    activeNeighbours++; // Unit can move here since it has max values
                }
            }
            else if (neighbour.enumType == TileTypes.SEA)
            {
                // For land units, sea is passable only when it is frozen or has a destroyed
                // bridge.
                if (neighbour.isFrozen || (neighbour.Bridge && neighbour.IsBridgeDestroyed))
                {
                    activeNeighbours++; // Unit can move here since its sea/frozen/or a destroyed bridge
                }
            }
            else
            {
                activeNeighbours++; // Unit can move here since it is land
            }
        }

        // A VP is besieged once at least a quarter of the neighbours this unit could move onto
        // hold an enemy ground unit. Only enemies that are not commanders or trains and have MaxMP
        // above zero count. Example: 1 of 4 passable neighbours gives 0.25 and is besieged; 1 of 5
        // gives 0.2 and is not. With no passable neighbour, 0/0 is NaN and compares false (not
        // besieged), while any counted enemy gives Infinity (besieged).
        return ((float)friendlyNeighbours / (float)activeNeighbours >= 0.25F); // Hardcoded value definition
    }
}
