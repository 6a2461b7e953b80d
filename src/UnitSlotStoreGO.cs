/*
 * Shows a deployment-rule tooltip and a colour-coded stat comparison while the pointer is over a
 * store unit slot. On pointer enter, it finds the store unit whose Name equals the slot parent's
 * GameObject name and instantiates a popup on the store's parent canvas. It then colours and fills
 * StoreGO's comparison fields against either the unit being upgraded or the selected unit, and
 * writes a localized deployment rule into the popup. Update moves that popup with the mouse every
 * frame. Pointer exit, disable and destroy remove it. _deploymentTooltip is the state these
 * callbacks share.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class UnitSlotStoreGO : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Instantiated as the popup; its first child TextMeshProUGUI receives the rule text.
    /// </summary>
    public GameObject messagePopupPrefab;
    /// <summary>
    /// RectTransform of StoreGO's parent. It is both the popup's parent and the bounds the popup is
    /// clamped against.
    /// </summary>
    private RectTransform _canvas_RectTransform;
    /// <summary>
    /// Current popup, or null when none is shown; Update returns immediately while it is null.
    /// </summary>
    private GameObject _deploymentTooltip;

    void Start()
    {
        // Reads StoreGO.instance, so the store singleton must exist by the time this slot starts.
        _canvas_RectTransform = StoreGO.instance.gameObject.transform.parent.gameObject.GetComponent<RectTransform>();
    }

    void Update()
    {
        if (_deploymentTooltip == null)
        {
            return;
        }
               
        // The pivot flips toward the screen centre. With the mouse at (1500, 200) on a 1920x1080
        // screen, 1500 > 960 gives x 1 and 200 < 540 gives y 0. The popup then extends left and up
        // from its anchor point, away from the nearer edges.
        var pivotX = Input.mousePosition.x > Screen.width / 2f ? 1f : 0f;
        var pivotY = Input.mousePosition.y > Screen.height / 2f ? 1f : 0f;

        var pivotVector = new Vector2(pivotX, pivotY);
        (_deploymentTooltip.transform as RectTransform).pivot = pivotVector;

        // Reads the anchored position after the pivot change but before any clamping writes it
        // back.
        RectTransform tooltipRect = _deploymentTooltip.transform.GetComponent<RectTransform>();
        var tooltipPosition = tooltipRect.anchoredPosition;

        // Keeps the right edge inside the canvas. On a canvas 1920 wide, a popup 400 wide at x
        // 1700 moves to x 1520.
        if (tooltipPosition.x + _deploymentTooltip.GetComponent<RectTransform>().rect.width > _canvas_RectTransform.rect.width)
        {
            tooltipPosition.x = _canvas_RectTransform.rect.width - _deploymentTooltip.GetComponent<RectTransform>().rect.width;
            _deploymentTooltip.transform.GetComponent<RectTransform>().anchoredPosition = tooltipPosition;
        }

        if (tooltipPosition.x + _deploymentTooltip.GetComponent<RectTransform>().rect.height > _canvas_RectTransform.rect.height)
        {
            tooltipPosition.x = _canvas_RectTransform.rect.height - _deploymentTooltip.GetComponent<RectTransform>().rect.height;
            _deploymentTooltip.transform.GetComponent<RectTransform>().anchoredPosition = tooltipPosition;
        }
        // Runs after the pivot was set, so the chosen pivot corner lands on the cursor.
        _deploymentTooltip.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }


    #region IPointerEnterHandler

    /// <summary>
    /// Scans StoreGO's units for a Name equal to the slot parent's GameObject name, and stops at
    /// the first match. If none matches, no popup is made and the comparison fields are left as
    /// they were.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        foreach(Unit unitToBuy in StoreGO.instance.unitsToBuy)
        {
            if (unitToBuy.Name == transform.parent.gameObject.name)
            {
                // Parented to the canvas rather than to the slot.
                _deploymentTooltip = Instantiate(messagePopupPrefab, _canvas_RectTransform.transform);

                // The baseline is the unit being upgraded in upgrade mode, and the selected unit
                // otherwise. When it is null, colours and numbers are skipped and only the rule
                // text is set.
                Unit unitInfoComparison;

                if(StoreGO.instance.upgradeMode)
                {
                    unitInfoComparison = StoreGO.instance.GetUnitToUpgrade();
                }
                else
                {
                    unitInfoComparison = StoreGO.instance.selectedUnit;
                }

                if (unitInfoComparison != null)
                {
                    // Every stat where more is better follows the same rule: red when the hovered
                    // unit is lower than the baseline, grey when equal, green when higher. MaxHP
                    // 80 against a baseline of 100 gives red.
                    if (unitToBuy.MaxHP < unitInfoComparison.MaxHP)
                    {
                        StoreGO.instance.HPcomparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuy.MaxHP == unitInfoComparison.MaxHP)
                    {
                        StoreGO.instance.HPcomparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuy.MaxHP > unitInfoComparison.MaxHP)
                    {
                        StoreGO.instance.HPcomparison.color = MainMenu.greenColor;
                    }

                    if (unitToBuy.Armour < unitInfoComparison.Armour)
                    {
                        StoreGO.instance.armourComparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuy.Armour == unitInfoComparison.Armour)
                    {
                        StoreGO.instance.armourComparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuy.Armour > unitInfoComparison.Armour)
                    {
                        StoreGO.instance.armourComparison.color = MainMenu.greenColor;
                    }

                    if (unitToBuy.MaxAmmo < unitInfoComparison.MaxAmmo)
                    {
                        StoreGO.instance.ammoComparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuy.MaxAmmo == unitInfoComparison.MaxAmmo)
                    {
                        StoreGO.instance.ammoComparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuy.MaxAmmo > unitInfoComparison.MaxAmmo)
                    {
                        StoreGO.instance.ammoComparison.color = MainMenu.greenColor;
                    }

                    if (unitToBuy.MaxAutonomy < unitInfoComparison.MaxAutonomy)
                    {
                        StoreGO.instance.fuelComparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuy.MaxAutonomy == unitInfoComparison.MaxAutonomy)
                    {
                        StoreGO.instance.fuelComparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuy.MaxAutonomy > unitInfoComparison.MaxAutonomy)
                    {
                        StoreGO.instance.fuelComparison.color = MainMenu.greenColor;
                    }

                    if (unitToBuy.Range < unitInfoComparison.Range)
                    {
                        StoreGO.instance.rangeComparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuy.Range == unitInfoComparison.Range)
                    {
                        StoreGO.instance.rangeComparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuy.Range > unitInfoComparison.Range)
                    {
                        StoreGO.instance.rangeComparison.color = MainMenu.greenColor;
                    }

                    if (unitToBuy.Visibility < unitInfoComparison.Visibility)
                    {
                        StoreGO.instance.visibilityComparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuy.Visibility == unitInfoComparison.Visibility)
                    {
                        StoreGO.instance.visibilityComparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuy.Visibility > unitInfoComparison.Visibility)
                    {
                        StoreGO.instance.visibilityComparison.color = MainMenu.greenColor;
                    }

                    if (unitToBuy.MaxMP < unitInfoComparison.MaxMP)
                    {
                        StoreGO.instance.MPComparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuy.MaxMP == unitInfoComparison.MaxMP)
                    {
                        StoreGO.instance.MPComparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuy.MaxMP > unitInfoComparison.MaxMP)
                    {
                        StoreGO.instance.MPComparison.color = MainMenu.greenColor;
                    }

                    if (unitToBuy.SoftDamage < unitInfoComparison.SoftDamage)
                    {
                        StoreGO.instance.softDamageComparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuy.SoftDamage == unitInfoComparison.SoftDamage)
                    {
                        StoreGO.instance.softDamageComparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuy.SoftDamage > unitInfoComparison.SoftDamage)
                    {
                        StoreGO.instance.softDamageComparison.color = MainMenu.greenColor;
                    }

                    if (unitToBuy.HardDamage < unitInfoComparison.HardDamage)
                    {
                        StoreGO.instance.hardDamageComparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuy.HardDamage == unitInfoComparison.HardDamage)
                    {
                        StoreGO.instance.hardDamageComparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuy.HardDamage > unitInfoComparison.HardDamage)
                    {
                        StoreGO.instance.hardDamageComparison.color = MainMenu.greenColor;
                    }

                    if (unitToBuy.AirDamage < unitInfoComparison.AirDamage)
                    {
                        StoreGO.instance.airDamageComparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuy.AirDamage == unitInfoComparison.AirDamage)
                    {
                        StoreGO.instance.airDamageComparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuy.AirDamage > unitInfoComparison.AirDamage)
                    {
                        StoreGO.instance.airDamageComparison.color = MainMenu.greenColor;
                    }

                    // Production turns reverse the colours, because fewer turns is better. In
                    // upgrade mode the hovered value comes from GetUpgradeTurnProduction, given
                    // the baseline and its TurnToProduce, instead of the raw TurnToProduce.
                    if(StoreGO.instance.upgradeMode)
                    {
                        if (unitToBuy.GetUpgradeTurnProduction(unitInfoComparison, unitInfoComparison.TurnToProduce) > unitInfoComparison.TurnToProduce)
                        {
                            StoreGO.instance.turnProductionComparison.color = MainMenu.redColor;
                        }
                        else if (unitToBuy.GetUpgradeTurnProduction(unitInfoComparison, unitInfoComparison.TurnToProduce) == unitInfoComparison.TurnToProduce)
                        {
                            StoreGO.instance.turnProductionComparison.color = MainMenu.greyColor;
                        }
                        else if (unitToBuy.GetUpgradeTurnProduction(unitInfoComparison, unitInfoComparison.TurnToProduce) < unitInfoComparison.TurnToProduce)
                        {
                            StoreGO.instance.turnProductionComparison.color = MainMenu.greenColor;
                        }
                    }
                    else
                    {
                        if (unitToBuy.TurnToProduce > unitInfoComparison.TurnToProduce)
                        {
                            StoreGO.instance.turnProductionComparison.color = MainMenu.redColor;
                        }
                        else if (unitToBuy.TurnToProduce == unitInfoComparison.TurnToProduce)
                        {
                            StoreGO.instance.turnProductionComparison.color = MainMenu.greyColor;
                        }
                        else if (unitToBuy.TurnToProduce < unitInfoComparison.TurnToProduce)
                        {
                            StoreGO.instance.turnProductionComparison.color = MainMenu.greenColor;
                        }
                    }

                    // Upkeep is read from clones made by StaticClass.CloneUnit with true. As with
                    // turns, higher upkeep is red and lower is green.
                    int unitToBuyUpkeeepCost = StaticClass.CloneUnit(unitToBuy, true).GetUpkeepCost();
                    int unitUpkeeepCost = StaticClass.CloneUnit(unitInfoComparison, true).GetUpkeepCost();

                    if (unitToBuyUpkeeepCost > unitUpkeeepCost)
                    {
                        StoreGO.instance.upkeepComparison.color = MainMenu.redColor;
                    }
                    else if (unitToBuyUpkeeepCost == unitUpkeeepCost)
                    {
                        StoreGO.instance.upkeepComparison.color = MainMenu.greyColor;
                    }
                    else if (unitToBuyUpkeeepCost < unitUpkeeepCost)
                    {
                        StoreGO.instance.upkeepComparison.color = MainMenu.greenColor;
                    }

                    // Numbers are written only in upgrade mode or when the hovered unit's name
                    // differs from the baseline's. Otherwise the fields are emptied, even though
                    // their colours were already assigned above.
                    if (unitInfoComparison.Name != unitToBuy.Name || StoreGO.instance.upgradeMode)
                    {
                        StoreGO.instance.HPcomparison.text = unitToBuy.MaxHP.ToString();
                        StoreGO.instance.armourComparison.text = unitToBuy.Armour.ToString();
                        StoreGO.instance.fuelComparison.text = unitToBuy.MaxAutonomy.ToString();
                        StoreGO.instance.ammoComparison.text = unitToBuy.MaxAmmo.ToString();
                        StoreGO.instance.softDamageComparison.text = unitToBuy.SoftDamage.ToString();
                        StoreGO.instance.hardDamageComparison.text = unitToBuy.HardDamage.ToString();
                        StoreGO.instance.airDamageComparison.text = unitToBuy.AirDamage.ToString();
                        StoreGO.instance.rangeComparison.text = unitToBuy.Range.ToString();
                        StoreGO.instance.visibilityComparison.text = unitToBuy.Visibility.ToString();
                        StoreGO.instance.MPComparison.text = unitToBuy.MaxMP.ToString();
                        StoreGO.instance.upkeepComparison.text = unitToBuyUpkeeepCost.ToString();

                        if (StoreGO.instance.upgradeMode)
                        {
                            StoreGO.instance.turnProductionComparison.text = unitToBuy.GetUpgradeTurnProduction(unitInfoComparison, unitInfoComparison.TurnToProduce).ToString();
                        }
                        else
                        {
                            StoreGO.instance.turnProductionComparison.text = unitToBuy.TurnToProduce.ToString();
                        }
                    }
                    else
                    {
                        StoreGO.instance.EmptyComparisonStats();
                    }
                }
                
                // The rule text comes from the first branch that matches, in this order: boats,
                // coastal batteries, missiles, buildings, planes and paratroopers, heavies, then
                // default.
                var popupMessage = _deploymentTooltip.GetComponentInChildren<TextMeshProUGUI>();

                if(unitToBuy.Type == "Boat")
                {
                    // Inside the boat branch, naval mines are split from other ships.
                    if(unitToBuy.IsMine)
                    {
                        popupMessage.text = LocalizationManager.Translate("tooltip-deploy rule naval mines");
                    }
                    else
                    {
                        popupMessage.text = LocalizationManager.Translate("tooltip-deploy rule ships");
                    }
                }
                else if (unitToBuy.CoastalBattery)
                {
                    // Coastal batteries reuse the ships rule text.
                    popupMessage.text = LocalizationManager.Translate("tooltip-deploy rule ships");
                    
                }
                else if (unitToBuy.IsMissile)
                {
                    popupMessage.text = LocalizationManager.Translate("tooltip-deploy rule missiles");
                }
                else if (unitToBuy.IsMine || unitToBuy.Name.Contains("Bunker") || unitToBuy.IsRADAR || unitToBuy.IsLaunchSite || unitToBuy.IsSupplyDepot || unitToBuy.BuiltByEngineers)
                {
                    // A mine reaches this branch only if its Type is not Boat, since boat mines
                    // were caught by the first branch. The Bunker test is a case-sensitive
                    // substring match on Name.
                    popupMessage.text = LocalizationManager.Translate("tooltip-deploy rule buildings");
                }
                else if (unitToBuy.IsParatrooper || unitToBuy.Type == "Plane")
                {
                    // Carrier refuelling is checked before catapult, so a plane with both flags
                    // gets the carrier text. Paratroopers go through the same sub-branches.
                    if (unitToBuy.CanBeRefueledOnCarrier)
                    {
                        popupMessage.text = LocalizationManager.Translate("tooltip-deploy rule carrier planes");
                    }
                    else if (unitToBuy.IsCatapultPlane)
                    {
                        popupMessage.text = LocalizationManager.Translate("tooltip-deploy rule catapult planes");
                    }
                    else
                    {
                        popupMessage.text = LocalizationManager.Translate("tooltip-deploy rule default planes");
                    }
                }
                else if (unitToBuy.Armour > 20 || (unitToBuy.FilterType == "FilterArtillery" && unitToBuy.SoftDamage > 15) || (unitToBuy.FilterType == "FilterAntitank" && unitToBuy.HardDamage > 60))
                {
                    // A heavy is any unit with Armour above 20, artillery with SoftDamage above
                    // 15, or antitank with HardDamage above 60. The tests are strict, so artillery
                    // with SoftDamage 15 falls through to default.
                    popupMessage.text = LocalizationManager.Translate("tooltip-deploy rule heavies");
                }
                else
                {
                    popupMessage.text = LocalizationManager.Translate("tooltip-deploy rule default");
                }

                // Leaving at the first match keeps each enter to one popup.
                break;
            }
        }
    }
    #endregion

    #region IPointerExitHandler

    /// <summary>
    /// Once the destroyed popup is gone, Unity's overloaded null comparison treats
    /// _deploymentTooltip as null, which is what makes Update stop moving it.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        Destroy(_deploymentTooltip);
        StoreGO.instance.EmptyComparisonStats();
    }

    #endregion

    #region unity hook

    /// <summary>
    /// Destroys the popup when the slot is disabled. The comparison fields are not reset on this
    /// path.
    /// </summary>
    void OnDisable()
    {
        if (_deploymentTooltip)
        {
            Destroy(_deploymentTooltip);
        }
    }

    /// <summary>
    /// The implicit bool check skips a popup that was never created or is already destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (_deploymentTooltip)
        {
            Destroy(_deploymentTooltip);
        }
    }

    #endregion
}
