/*
 * Runs the order-of-battle panel for the current player. Each time the panel opens or a sort,
 * filter or search control changes, the player's unit list is re-sorted in place and bound to a
 * reusable pool of slot objects, each slot getting click listeners for its own unit. Slot clicks
 * select the unit and pan the camera to it, disband it for a partial refund, redeploy it after a
 * confirmation window, toggle its auto supplies, or open a popup of players it can be handed to.
 * Redeploy keeps the chosen unit and slot in fields until the confirmation callback runs. A second
 * popup, the transfer panel, is closed from Update by a right click or by a left click outside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OrderOfBattleGO : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, assigned in Awake.
    /// </summary>
    public static OrderOfBattleGO instance;

    /// <summary>
    /// Current filter key, set by GenerateAllSlots from the dropdown index and compared with
    /// Unit.FilterType; "All" turns filtering off. ManageAutoSuppliesForAll_Toggle also reads it.
    /// </summary>
    public string filterType = "All";
    
    [SerializeField] private AnimationCurve _selectionAnimationCurve;

    public Animator animator;
    public GameObject OOBPanel;
    public OOBSlot slotPrefab;
    public Transform parent;
    public GameObject transferPanel;
    public GameObject transferPlayerPrefab;
    public Toggle autoSupplies_toggle;
    public Toggle sortByLowHealth_toggle;
    public Toggle sortByCoreUnits_toggle;
    public Toggle sortByUpkeepCost_toggle;
    public TMP_Dropdown filter_dropdown;
    public Scrollbar scrollbar;
    public TMP_InputField unitName_inputfield;

    /// <summary>
    /// Pool of slot instances. Entries are only added and never removed, so the pool keeps its
    /// largest size. After GenerateAllSlots, slot i belongs to unit i of the sorted unit list, and
    /// slots for skipped units stay inactive.
    /// </summary>
    private List<OOBSlot> _OOBslots;

    /// <summary>
    /// True only while SelectUnit is selecting a unit, so any ShowSelectedUnitInOOB call made
    /// during that selection returns early.
    /// </summary>
    private bool _ignoreHighlightUnit;

    // References used in redeploying panel confirmation
    private Unit _redeployUnitCache;
    /// <summary>
    /// Set by RedeployUnit and read, then cleared, by ConfirmRedeployUnit. Only one redeploy can be
    /// pending, and a second request made before confirming overwrites the first.
    /// </summary>
    private GameObject _redeployUnitSlotCache;


    private void Awake()
    {
        instance = this;
        _OOBslots = new List<OOBSlot>();
        
        // The option order must match the switch in GenerateAllSlots: index 0 is all units, 1 is
        // infantry, and so on through 10 for buildings.
        filter_dropdown.ClearOptions();
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-all")));
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-infantry")));
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-tanks")));
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-antitanks")));
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-artillery")));
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-antiair")));
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-fighters")));
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-light bombers")));
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-heavy bombers")));
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-ships")));
        filter_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("oob-buildings")));
        filter_dropdown.RefreshShownValue();
    }

    private void Start()
    {
        // The core-units sort toggle is shown only on campaign maps, and the upkeep sort toggle
        // only when upkeep is enabled.
        sortByCoreUnits_toggle.gameObject.SetActive(GameData.GetInstance().map.IsCampaign);
        sortByUpkeepCost_toggle.gameObject.SetActive(PlayerSettings.GetInstance().Upkeep);
    }

    private void Update()
    {
        // The mouse checks below apply only while the transfer popup is open.
        if (!transferPanel.activeSelf) return;

        if (Input.GetMouseButton(1)) transferPanel.SetActive(false);
        // A left click inside the popup leaves it open so its player buttons can still be clicked.
        // GetMouseButton is true on every frame the button is held, not just the first.
        if (Input.GetMouseButton(0) && !RectTransformUtility.RectangleContainsScreenPoint(transferPanel.GetComponent<RectTransform>(), Input.mousePosition)) transferPanel.SetActive(false);
    }

    #region Panels

    /// <summary>
    /// Show/hide OOBPanel (Click event)
    /// </summary>
    public void ManageOOB()
    {
        // Opens or closes the panel. It returns early if the current player is AI, unless the map
        // is AI-only, and in realtime multiplayer only the player whose nickname matches the local
        // username can open it.
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Computer check
        if (Turns.currPlayer.IsComputer && !MapGO.IsAIOnly) return;

        // Multiplayer check
        if (StaticClass.IsRealtimeMultiplayer() && Turns.currPlayer.Nickname != PlayerSettings.GetInstance().Username)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-not your turn"),2);
            return;
        }
        
        // Close transfer panel
        transferPanel.SetActive(false);
        
        // If it's active close it, otherwise open
        if (OOBPanel.activeSelf) StartCoroutine(CloseOOB());
        else
        {
            // Toggles
            autoSupplies_toggle.SetIsOnWithoutNotify(Turns.currPlayer.OOBautoSupplies);
            
            // Slots are rebuilt on every open so they reflect units gained or lost since the last
            // time.
            GenerateAllSlots();

            OOBPanel.SetActive(true);
            animator.Play("ShowOOB");
            
            // Must come after SetActive(true), because ShowSelectedUnitInOOB returns without doing
            // anything while the panel is inactive.
            ShowSelectedUnitInOOB();
        }
    }

    /// <summary>
    /// Creates all the slots of the OOB panel
    /// </summary>
    public void GenerateAllSlots()
    {
        // Clear the entire OOB panel
        DeleteAllSlots();
        
        // Maps the dropdown index to a filter key in the order set up in Awake. For example, index
        // 7 ("light bombers") becomes "FilterCAS", and any index outside 1 to 10 falls back to
        // "All". The lines after this re-sort the player's own ListOfUnits by lowest health ratio,
        // by upkeep, or by commander then cost then XP.
        switch (filter_dropdown.value)
        {
            case 1:
                filterType = "FilterInfantry";
                break;
            case 2:
                filterType = "FilterTank";
                break;
            case 3:
                filterType = "FilterAntitank";
                break;
            case 4:
                filterType = "FilterArtillery";
                break;
            case 5:
                filterType = "FilterAA";
                break;
            case 6:
                filterType = "FilterFighter";
                break;
            case 7:
                filterType = "FilterCAS";
                break;
            case 8:
                filterType = "FilterBomber";
                break;
            case 9:
                filterType = "FilterBoat";
                break;
            case 10:
                filterType = "FilterBuilding";
                break;
            default:
                filterType = "All";
                break;
        }

        // Order units
        if (sortByLowHealth_toggle.isOn) Turns.currPlayer.ListOfUnits = Turns.currPlayer.ListOfUnits.OrderBy(x => (float)x.CurrHP / x.MaxHP).ToList();
        else if (sortByUpkeepCost_toggle.isOn) Turns.currPlayer.ListOfUnits = Turns.currPlayer.ListOfUnits.OrderByDescending(x => x.GetUpkeepCost(false)).ToList();
        else Turns.currPlayer.ListOfUnits = Turns.currPlayer.ListOfUnits.OrderByDescending(x => x.IsCommander).ThenByDescending(o => o.Cost).ThenByDescending(o => o.XP).ToList();

        // We only add new slots if there're not enough
        if (_OOBslots.Count < Turns.currPlayer.ListOfUnits.Count)
        {
            // Grows the pool only up to the unit count. For example, 12 pooled slots and 15 units
            // instantiate slots at indices 12, 13 and 14, each created inactive.
            for (int i = _OOBslots.Count; i < Turns.currPlayer.ListOfUnits.Count; i++)
            {
                OOBSlot slot = Instantiate(slotPrefab, parent);
                _OOBslots.Add(slot);
                slot.gameObject.SetActive(false);
            }
        }

        // Create all slots
        for (int i = 0; i < Turns.currPlayer.ListOfUnits.Count; i++)
        {
            // Indexing by i keeps slot i paired with unit i. Any unit skipped by a check below
            // leaves its slot inactive, because DeleteAllSlots has already deactivated every slot.
            Unit unit = Turns.currPlayer.ListOfUnits[i];

            // Core units check
            if (sortByCoreUnits_toggle.isOn && !unit.IsCoreUnit) continue;

            // Filter check
            if (filterType != "All" && unit.FilterType != filterType) continue;
            
            // Dead and reserve units are not listed, and neither are units with no owner or no
            // scene object.
            if (unit.IsDead || unit.IsReserve) continue;
            if (unit.OwnerPlayer == null || !unit.unitGO) continue;
            

            // Set slot options
            OOBSlot oobSlot = _OOBslots[i];
            // The reset happens before the name search check. A slot skipped by the search text is
            // still reset but stays inactive. The search is a case-insensitive substring match on
            // GetUnitName, and empty text matches every unit.
            oobSlot.ResetSlot();

            // Unit name filter check
            if (!string.IsNullOrEmpty(unitName_inputfield.text) && !unit.GetUnitName().Contains(unitName_inputfield.text, StringComparison.OrdinalIgnoreCase)) continue;
            
            // set unit to the slot
            oobSlot.unit = unit;

            // Add events
            oobSlot.autoSupplies_toggle.onValueChanged.AddListener((bool a) => {ManageAutoSupplies(unit);});
            // Both unit and oobSlot are declared inside the loop, so each lambda captures the
            // values for its own slot. Disband and redeploy receive the slot's GameObject so they
            // can hide it.
            oobSlot.delete_button.onClick.AddListener(() => {DisbandUnit(unit, oobSlot.gameObject);});
            oobSlot.redeploy_button.onClick.AddListener(() => {RedeployUnit(unit, oobSlot.gameObject);});
            oobSlot.transfer_button.onClick.AddListener(() => {ManageTransferPanel(unit);});
                
            oobSlot.slot_button.onClick.AddListener(() => {SelectUnit(unit);});

            // Runs after the unit is assigned, so setup works on the bound unit.
            oobSlot.SetUpSlot();
            oobSlot.gameObject.SetActive(true);
        }

        // Force update all the canvas
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Scrolls the list to the selected unit's slot and pulses that slot. It counts the active
    /// slots and how many active slots come before the match. For example, with 10 active slots and
    /// the match as the fifth, 4 come before it, so the scrollbar value is 1 - 4/10 = 0.6. If there
    /// is no match, the value is 1.
    /// </summary>
    public void ShowSelectedUnitInOOB()
    {
        if (_ignoreHighlightUnit) return;
        if (!MapGO.selectedUnitGO) return;
        if (!OOBPanel.activeSelf) return;

        // Floats, so the scrollbar ratio uses floating-point division.
        float nrOfSlots = 0;
        float startOfSlot = 0;
        bool isUnitHighlighted = false;
        
        foreach (var slot in _OOBslots)
        {
            if (!slot.gameObject.activeSelf) continue;

            // If the slot is enabled increase the number of slots
            if (slot.gameObject.activeSelf) nrOfSlots++;
            
            // Compare 
            if (slot.unit.ID == MapGO.selectedUnitGO.unit.ID && isUnitHighlighted == false)
            {
                // Only the first matching slot is pulsed, and startOfSlot stops counting once the
                // match is found.
                StartCoroutine(CR_HighlightUnit(slot.gameObject));
                isUnitHighlighted = true;
            }
            
            // If we didn't find the item, increase the range
            if (!isUnitHighlighted && slot.gameObject.activeSelf) startOfSlot++;
        }
        
        // Highlight the proper unit selected at start
        if (isUnitHighlighted) scrollbar.value = 1 - (startOfSlot / nrOfSlots);
        else scrollbar.value = 1;
        
    }
    
     /// <summary>
     /// Scales the slot up to 1.3 times its size and back, over 0.17 s each way. Lerp clamps its t
     /// to 1, so the frame that overshoots the time lands exactly on 1.3, and the final frame lands
     /// exactly on Vector3.one.
     /// </summary>
     private IEnumerator CR_HighlightUnit(GameObject p_gameObject)
     {
         // Animation
         p_gameObject.transform.localScale = Vector3.one;

         float timer = 0f;
         float animationTime = 0.17f;
             
         while (timer <= animationTime)
         {
             timer += Time.deltaTime;
             p_gameObject.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.3f,  timer / animationTime);
             yield return null;
         }
         
         timer = 0;

         while (timer <= animationTime)
         {
             timer += Time.deltaTime;
             p_gameObject.transform.localScale = Vector3.Lerp(Vector3.one * 1.3f, Vector3.one, timer / animationTime);
             yield return null;
         }
     }
    
    /// <summary>
    /// Selects a unit (Click event) in the OOB Panel
    /// </summary>
    /// <param name="unit">Unit that will be selected</param>
    public void SelectUnit(Unit unit)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        transferPanel.SetActive(false);
        // Only units with a human owner are selected and their tile highlighted, but the camera
        // pans to the unit in every case.
        if (!unit.OwnerPlayer.IsComputer)
        {
            // Switch between air/ground
            if (!unit.unitGO.gameObject.activeSelf)
            {
                // An inactive unit object is hidden by the current air/ground view, so the view is
                // switched first to make the unit visible before selecting it.
                UIManager.showAirUnit = !UIManager.showAirUnit;
                UIManager.instance.ShowHideAirGroundUnit(false);
            }
            
            // Select unit
            _ignoreHighlightUnit = true;
            unit.unitGO.SelectUnit(true);
            // The tile highlight coroutine runs on UIManager, so it does not depend on this panel
            // staying active.
            UIManager.instance.StartCoroutine(UIManager.instance.HighlighTile(unit.unitGO.transform.position.x, unit.unitGO.transform.position.y));
        }

        // Camera smooth to the selected unit
        StartCoroutine(LerpFromTo(
            Camera.main.transform.position,
            new Vector3(unit.unitGO.gameObject.transform.position.x, unit.unitGO.gameObject.transform.position.y, Camera.main.transform.position.z),
            0.3f));

        // Cleared right after the synchronous selection, while the camera pan coroutine keeps
        // running.
        _ignoreHighlightUnit = false;
    }

    /// <summary>
    /// Disbanding is refused if any neighbouring tile holds a ground or air unit whose owner
    /// belongs to another faction; tiles with ownerless units do not block it. Otherwise the unit
    /// is removed from its tile and refunded, killed over RPC, and removed from the player, its
    /// slot is hidden and the UI is refreshed.
    /// </summary>
    public void DisbandUnit(Unit p_unit, GameObject p_unitSlotToDestroy = null)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Can't disband if there's enemies around
        foreach (var neighbourTile in p_unit.unitGO.tileGO.tile.neighbours)
        {
            if (neighbourTile.tileGO.groundUnitGO != null && neighbourTile.tileGO.groundUnitGO.unit.OwnerPlayer != null &&
                neighbourTile.tileGO.groundUnitGO.unit.OwnerPlayer.Faction != p_unit.OwnerPlayer.Faction)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-disband unit enemies around"), 2);
                return;
            }
            if (neighbourTile.tileGO.airUnitGO != null && neighbourTile.tileGO.airUnitGO.unit.OwnerPlayer != null &&
                neighbourTile.tileGO.airUnitGO.unit.OwnerPlayer.Faction != p_unit.OwnerPlayer.Faction)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-disband unit enemies around"), 2);
                return;
            }
        }

        // Unselect
        if (MapGO.selectedUnitGO == p_unit.unitGO) MapGO.instance.UnselectUnit();

        // Remove unit from map (can be ground or air unit)
        if (p_unit.Type == "Plane")
        {
            // When a plane leaves a shared tile, the ground unit under it is shown again and the
            // two-units indicator is hidden. The ground branch below mirrors this for an air unit
            // sharing the tile.
            if (p_unit.unitGO.tileGO.groundUnitGO != null)
            {
                p_unit.unitGO.tileGO.groundUnitGO.gameObject.SetActive(true);
                p_unit.unitGO.tileGO.groundUnitGO.twoUnitsIndicatorGO.SetActive(false);
            }

            p_unit.unitGO.tileGO.tile.AirUnit = null;
            Destroy(p_unit.unitGO.tileGO.airUnitGO.gameObject);
            SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Unfield unit"));
        }
        else
        {
            if (p_unit.unitGO.tileGO.airUnitGO != null)
            {
                p_unit.unitGO.tileGO.airUnitGO.gameObject.SetActive(true);
                p_unit.unitGO.tileGO.airUnitGO.twoUnitsIndicatorGO.SetActive(false);
            }

            p_unit.unitGO.tileGO.tile.GroundUnit = null;
            Destroy(p_unit.unitGO.tileGO.groundUnitGO.gameObject);
            SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Unfield unit"));
        }

        // Recovered input
        var inputRecovery = (float)p_unit.CurrHP / p_unit.MaxHP;
        // Each focus policy the current player has active lowers the unit's own Cost field by 25%,
        // rounded, before the refund is worked out. For example, 200 becomes 200 - 50 = 150.
        if (Turns.currPlayer.HasActivePolicy(Policies.Type.Infantry_focus))
            if (p_unit.FilterType == "FilterInfantry") p_unit.Cost -= (int)Math.Round(p_unit.Cost * 0.25f);

        if (Turns.currPlayer.HasActivePolicy(Policies.Type.Armoured_focus))
            if (p_unit.Type == "Tank") p_unit.Cost -= (int)Math.Round(p_unit.Cost * 0.25f);

        if (Turns.currPlayer.HasActivePolicy(Policies.Type.Air_focus))
            if (p_unit.Type == "Plane") p_unit.Cost -= (int)Math.Round(p_unit.Cost * 0.25f);

        if (Turns.currPlayer.HasActivePolicy(Policies.Type.Guns_focus))
            if (p_unit.Type == "Artillery" || p_unit.Type == "AA") p_unit.Cost -= (int)Math.Round(p_unit.Cost * 0.25f);

        if (Turns.currPlayer.HasActivePolicy(Policies.Type.Naval_focus))
            if (p_unit.Type == "Boat") p_unit.Cost -= (int)Math.Round(p_unit.Cost * 0.25f);

        // Return points 
        Turns.currPlayer.AddMoney((int)Math.Round(p_unit.Cost * inputRecovery / 2f, MidpointRounding.AwayFromZero), true);
        // The refund scales with remaining health. For example, with Cost 150, manpowerCost 100
        // and HP 6/10 (ratio 0.6), money is round(150 × 0.6 / 2) = 45 and manpower is round(100 ×
        // 0.6) = 60, with halves rounded away from zero.
        Turns.currPlayer.AddManpower((int)Math.Round(p_unit.manpowerCost * inputRecovery, MidpointRounding.AwayFromZero), true);
        
        // Disband unit
        Turns.instance.Execute_RPC("RPC_KillUnit", "O", p_unit.ID, p_unit.OwnerName, false, false);
        // Commanders are also dropped from the map-wide generals list.
        if (p_unit.IsCommander) MapGO.listOfAllGeneralsOnTheMap.Remove(p_unit.unitGO);

        // The purchase count for this unit name goes down only while it is above zero, so it does
        // not go negative.
        if (Turns.currPlayer.PurchasedUnits.ContainsKey(p_unit.Name) && Turns.currPlayer.PurchasedUnits[p_unit.Name] > 0)
        {
            Turns.currPlayer.PurchasedUnits[p_unit.Name]--;
        }
        
        Turns.currPlayer.RemoveUnit(p_unit, true);
        
        // Remove unit slot
        if (p_unitSlotToDestroy != null) p_unitSlotToDestroy.SetActive(false);

        // Refresh UI
        if (UIManager.instance.coreUnitsPanel.activeSelf) UIManager.instance.GenerateCoreUnitsSlots();
        UIManager.instance.RefreshCoreUnits();
        UIManager.instance.RefreshManpower();
        UIManager.instance.RefreshIncomePerTurnUI();
        // Remove commander range
        MapGO.instance.ClearCommanderTiles();
    }

    /// <summary>
    /// Redeploying is checked in this order: funds against GetRedeployCost, whether the tile's
    /// owner is at war with the unit's owner, then whether any neighbouring unit's owner is at war
    /// with it. Unlike disbanding, these checks use war status, not faction. The redeploy itself
    /// only happens after the window is confirmed.
    /// </summary>
    public void RedeployUnit(Unit p_unit, GameObject p_unitSlotToDestroy)
    {
        // Cost for redeploying
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        var redeployCost = p_unit.GetRedeployCost();
        
        // Check for funds
        if (redeployCost > Turns.currPlayer.MoneyAmount)
        {
            // The cost is appended to the translated message.
            UIManager.ShowMessage(LocalizationManager.Translate("error-not enough funds redeploy") + redeployCost, 2);
            return;
        }
        
        // Check for enemy territory
        if (p_unit.unitGO.tileGO.tile.terrainOwner != null && p_unit.OwnerPlayer.IsAtWarWith(p_unit.unitGO.tileGO.tile.terrainOwner))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-redeploy unit enemy territory"), 2);
            return;
        }
        
        // Can't redeploy if there's enemies around
        foreach (var neighbourTile in p_unit.unitGO.tileGO.tile.neighbours)
        {
            if (neighbourTile.tileGO.groundUnitGO != null && neighbourTile.tileGO.groundUnitGO.unit.OwnerPlayer != null &&
                p_unit.OwnerPlayer.IsAtWarWith(neighbourTile.tileGO.groundUnitGO.unit.OwnerPlayer))
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-redeploy unit enemies around"), 2);
                return;
            }

            if (neighbourTile.tileGO.airUnitGO != null && neighbourTile.tileGO.airUnitGO != null &&
                p_unit.OwnerPlayer.IsAtWarWith(neighbourTile.tileGO.airUnitGO.unit.OwnerPlayer))
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-redeploy unit enemies around"), 2);
                return;
            }
        }
        
        // Shows panel to confirm
        _redeployUnitCache = p_unit;
        _redeployUnitSlotCache = p_unitSlotToDestroy;
        
        // ConfirmRedeployUnit is passed as the callback and reads the fields set just above.
        StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("confirmation-redeploy unit") + redeployCost,
            ConfirmRedeployUnit);
    }

    private void ConfirmRedeployUnit()
    {
        // Returns if no redeploy is pending, for example when the callback runs again after the
        // fields were cleared.
        if (_redeployUnitCache == null) return;

        // Hide the slot since the unit will be redeployed
        if (_redeployUnitSlotCache != null) _redeployUnitSlotCache.SetActive(false);

        _redeployUnitCache.RedeployUnit(true, true);

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Unfield unit"));
        // Clearing both fields ends the pending request.
        _redeployUnitCache = null;
        _redeployUnitSlotCache = null;
    }
    
    public void ManageAutoSupplies(Unit p_unit)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Flips the unit's flag instead of reading the toggle's value.
        p_unit.AutoSupplies = !p_unit.AutoSupplies;
    }

    public void RefreshOrderSlots_Toggle()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        
        // Handler for the sort, filter and search controls; it only rebuilds the slots.
        GenerateAllSlots();
    }

    public void ManageAutoSuppliesForAll_Toggle(Toggle p_toggle)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Stored on the player so ManageOOB can restore the toggle the next time the panel opens.
        Turns.currPlayer.OOBautoSupplies = p_toggle.isOn;
        
        foreach (var unit in Turns.currPlayer.ListOfUnits)
        {
            // Only the dropdown filter is applied here. Core-unit and name filters are ignored,
            // and so are dead or reserve units in the list.
            if (filterType != "All" && unit.FilterType != filterType) continue;
            
            unit.AutoSupplies = Turns.currPlayer.OOBautoSupplies;
        }
        
        // Rebuilds the slots so each slot shows the new auto-supplies values.
        GenerateAllSlots();
    }


    /// <summary>
    /// Manages the panel to transfer the units to a nearby player (Click event)
    /// </summary>
    public void ShowAllPlayersWeCanGiveUnitTo()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Flips the popup's visibility without rebuilding its buttons.
        transferPanel.SetActive(!transferPanel.activeSelf);
    }

    /// <summary>
    /// Adds the players to the transfer panel (Click event)
    /// </summary>
    /// <param name="p_unit">The unit that will be transferred</param>
    public void ManageTransferPanel(Unit p_unit)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Remove old buttons
        foreach (var child in transferPanel.GetComponentsInChildren<Transform>(true))
            if (child != transferPanel.transform)
                Destroy(child.gameObject);

        // Adds one button per player who is not the current player and not at war with them. The
        // popup is made visible only when at least one button is added; otherwise it keeps its
        // current state.
        foreach (var player in GameData.GetInstance().listOfPlayers)
        {
            // A player can't transfer to itself (new units will be created!) and check for wars
            if (player.Name == Turns.currPlayer.Name || player.isAtWarWithCurrentPlayer) continue;

            // Add a new button for each player
            var go = Instantiate(transferPlayerPrefab, transferPanel.transform);

            // Add unit to the player of the button (click events)
            go.GetComponent<Button>().onClick.AddListener(() => { TransferUnit(p_unit, player); });

            // Set properties
            go.GetComponentInChildren<TextMeshProUGUI>().text = StaticClass.GetLocalizedCountry(player.Country);
            // Each button is named after its player.
            go.name = player.Name;
            transferPanel.SetActive(true);
        }
        // Show panel
        if (Input.mousePosition.y > Screen.height / 2)
            transferPanel.GetComponent<RectTransform>().pivot = new Vector2(0, 1); // Scale up from the up button if the click is in the top half of the screen
        else
            transferPanel.GetComponent<RectTransform>().pivot = new Vector2(0, 0); // Scale up from the down button if the click is in the bottom half of the screen
        // Places the popup 50 pixels to the right of the cursor. The pivot set just before makes
        // it grow downward from a click in the top half of the screen and upward from a click in
        // the bottom half.
        transferPanel.transform.position = new Vector3(Input.mousePosition.x + 50, Input.mousePosition.y);
    }

    /// <summary>
    /// Transfers a unit from currplayer to the new player (click event)
    /// </summary>
    /// <param name="p_unit"></param>
    /// <param name="p_player"></param>
    public void TransferUnit(Unit p_unit, Player p_player)
    {
        // A transfer needs at least 2 action points. A core unit is refused if the receiver is
        // already at its maximum number of core units.
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Check if the unit has enough actionpoints
        if (p_unit.ActionPoints < 2)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-transfer unit no aps"), 2);
            return;
        }

        // Check if it will be a core unit and if it is valid
        if (p_unit.IsCoreUnit && p_player.CountCurrCoreUnits() >= StaticClass.GetMaxCoreUnitsNumber(p_player))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-transfer core unit"), 2);
            return;
        }

        
        // Remove commander from list of commanders that will recover hp
        if (p_unit.IsCommander) MapGO.listOfAllGeneralsOnTheMap.Remove(p_unit.unitGO);


        // Unselect unit
        if (MapGO.selectedUnitGO != null && p_unit.ID == MapGO.selectedUnitGO.unit.ID) MapGO.instance.UnselectUnit();
        
        // Hides transfer panel
        transferPanel.SetActive(false);

        // Remove waypoints preventing AIs take control
        p_unit.Waypoints = new List<int[]>();
        
        // Transfers the unit
        p_player.AddUnit(p_unit, true);

        // Sets the right sprite of the new unit
        p_unit.unitGO.SetSprite();

        // Notification
        var notification = new Notification(NotificationTypes.UNIT_TRANSFER, p_player.Name, p_unit.unitGO.transform.position.x, p_unit.unitGO.transform.position.y, p_unit.Name, true);
        // The notification records the giving player as its sender.
        notification.SenderName = Turns.currPlayer.Name;

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Option select store"));
        
        //Achievements
        if (!Turns.currPlayer.IsComputer)
        {
            // Achievements are unlocked only for a human giver, and the last one is unlocked on
            // every transfer.
            if (p_unit.IsPrototype) SteamManager.UnlockAchievement("Sharing secrets");
            if (p_unit.IsCommander) SteamManager.UnlockAchievement("Second life");
            SteamManager.UnlockAchievement("Generous benefactor");
        }
        
        // The unit is removed from the giver only after AddUnit has given it to the receiver.
        Turns.currPlayer.RemoveUnit(p_unit, true);
        
        // Refresh
        GenerateAllSlots();
        UIManager.instance.RefreshCoreUnits();
        UIManager.instance.RefreshManpower();
        UIManager.instance.RefreshIncomePerTurnUI();
    }

    #endregion

    #region Utils

    /// <summary>
    /// Camera smooth movement from position 1 to 2 (used to select a new unit outside current screen)
    /// </summary>
    /// <param name="pos1">First position</param>
    /// <param name="pos2">Second position</param>
    /// <param name="duration">Time for interpolation</param>
    private IEnumerator LerpFromTo(Vector3 pos1, Vector3 pos2, float duration)
    {
        // On the first frame t is 0, so the camera starts exactly at pos1. deltaTime is added
        // after each yield.
        float t = 0f;
        while (t < duration)
        {
            // The z value is interpolated too, but the final line below sets it to -80 whatever
            // pos2.z is.
            Camera.main.transform.position = Vector3.Lerp(pos1, pos2, t / duration);
            yield return 0;
            t += Time.deltaTime;
        }

        Camera.main.transform.position = new Vector3(pos2.x, pos2.y, -80f);
    }

    private void DeleteAllSlots()
    {
        // Only deactivates slots; the pool keeps them for reuse.
        foreach (var slot in _OOBslots) slot.gameObject.SetActive(false);
    }

    public IEnumerator CloseOOB()
    {
        // Play animation and hide the oob panel
        animator.Play("HideOOB");
        // Waits one second for the hide animation before deactivating the panel; ManageOOB starts
        // this as a coroutine.
        yield return new WaitForSeconds(1);
        OOBPanel.SetActive(false);
    }

    #endregion
}
