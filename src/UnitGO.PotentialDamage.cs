/*
 * Builds the battle preview that appears while the human player hovers a target with a unit
 * selected. ShowPotentialDamage first runs a series of eligibility checks and returns early when
 * the selected unit could not attack the target. It then asks each side's Unit to compute damage
 * through GetPotentialDamage, which fills FinalDamage and a set of per-factor breakdown fields.
 * Those values are written into the shared UIManager.instance.potentialDamagePanel, which is moved
 * to the mouse. A per-factor breakdown is filled only while LeftShift or LeftControl is held,
 * using two panel children cached in this UnitGO's attackerTransform and defenserTransform fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using TMPro;
using Vector3 = UnityEngine.Vector3;

public partial class UnitGO : MonoBehaviour
{
    /// <summary>
    /// The attacker is always MapGO.selectedUnitGO. The defender is this UnitGO, or the enemy
    /// ground unit under a selected plane. No preview appears when there is no selection, when the
    /// current player is the computer, or when this unit's tile is in fog of war. Every rejected
    /// case returns without touching the panel, except the pointer-over-UI case. So after a
    /// rejection the panel keeps whatever state an earlier call left it in.
    /// </summary>
    private void ShowPotentialDamage()
    {
        // When the pointer is over a UI element, the panel is hidden so the preview never covers
        // the interface, and nothing is computed.
        if (StaticClass.IsPointerOverUIObject())
        {
            UIManager.instance.potentialDamagePanel.SetActive(false);
            return;
        }

        // first checks
        if (MapGO.selectedUnitGO == null || Turns.currPlayer.IsComputer || tileGO.isInFogOfWar)
            return;

        // A unit that has already attacked, or has zero or negative ActionPoints, cannot attack
        // again, so no preview is built.
        if (MapGO.selectedUnitGO.unit.HasAttacked || MapGO.selectedUnitGO.unit.ActionPoints <= 0)
            return;

        // The defender is picked before any war or type checks, because every later rule reads
        // defender rather than this.
        UnitGO defender;  // defender
        // Hovering the selected plane itself, when it stands over a ground unit of a player it is
        // at war with, previews the plane against that ground unit. In every other case this
        // component's unit is the defender. Example: a selected fighter shares a tile with enemy
        // infantry, and the player hovers the fighter; defender becomes the infantry, not the
        // fighter itself.
        if (MapGO.selectedUnitGO == this && MapGO.selectedUnitGO.unit.Type == "Plane" && MapGO.selectedUnitGO.tileGO.groundUnitGO != null && MapGO.selectedUnitGO.unit.OwnerPlayer.IsAtWarWith(MapGO.selectedUnitGO.tileGO.groundUnitGO.unit.OwnerPlayer))
            defender = MapGO.selectedUnitGO.tileGO.groundUnitGO;
        else
            defender = this;

        // Targets must belong to a player at war with the attacker's owner. The IsMine test below
        // separately rejects units flagged as the local player's.
        if (!MapGO.selectedUnitGO.unit.OwnerPlayer.IsAtWarWith(defender.unit.OwnerPlayer))
            return;

        if (defender.unit.IsMine)
            return;

        // Rain limits air combat. A plane attacker gets a preview only if its owner is non-null
        // and has the All_weather policy active. The null test runs first, so HasActivePolicy is
        // never called on a null owner. A non-plane attacker with FilterAA cannot target planes
        // while it rains.
        if (Turns.isRaining)
        {
            if (MapGO.selectedUnitGO.unit.Type == "Plane")
            {
                if (MapGO.selectedUnitGO.unit.OwnerPlayer == null || !MapGO.selectedUnitGO.unit.OwnerPlayer.HasActivePolicy(Policies.Type.All_weather))
                    return;
            }
            else if (MapGO.selectedUnitGO.unit.FilterType == "FilterAA" && defender.unit.Type == "Plane")
                return;
        }

        // A boat defender can be targeted only by FilterBoat units or units with CanAttackShips.
        // The one exception is a boat that is IsOnBoat and sits on a "Harbour" tile. Example: an
        // infantry unit with no CanAttackShips hovers a boat. The preview continues only if that
        // boat is IsOnBoat and its tile Type is "Harbour"; otherwise the method returns.
        if (defender.unit.Type == "Boat" && MapGO.selectedUnitGO.unit.FilterType != "FilterBoat" && !MapGO.selectedUnitGO.unit.CanAttackShips)
        {
            if (!defender.unit.IsOnBoat || defender.tileGO.tile.Type != "Harbour")
                return;
        }

        // Plane defenders can be previewed only by planes, boats or FilterAA units.
        if (defender.unit.Type == "Plane" && MapGO.selectedUnitGO.unit.Type != "Plane" && MapGO.selectedUnitGO.unit.Type != "Boat" && MapGO.selectedUnitGO.unit.FilterType != "FilterAA")
            return;

        // Boats pass the previous check, but a FilterBoat attacker is still barred from planes
        // here.
        if (MapGO.selectedUnitGO.unit.FilterType == "FilterBoat" && defender.unit.Type == "Plane")
            return;

        // A submarine attacker needs a target that is a boat or is IsOnBoat. This test reads this
        // component's own unit rather than defender.
        if (MapGO.selectedUnitGO.unit.IsSubmarine && unit.Type != "Boat" && !unit.IsOnBoat)
            return;
        // Only destroyers can target a submerged unit.
        if (defender.unit.IsSubmerged && !MapGO.selectedUnitGO.unit.IsDestroyer)
            return;

        // Submarine against submarine depends on the map's in-game date. Before the year 1950,
        // neither side may be submerged. Example: with a map date in 1944 and a submerged
        // defender, the method returns. From 1950 on, this block adds no restriction.
        if (MapGO.selectedUnitGO.unit.IsSubmarine && defender.unit.IsSubmarine)
        {
            DateTime date = GameData.GetInstance().map.Date;
            if (date.Year < 1950)
            {
                if (MapGO.selectedUnitGO.unit.IsSubmerged || defender.unit.IsSubmerged)
                    return;
            }
        }

        // A FilterFighter without bombs cannot attack a submarine.
        if (MapGO.selectedUnitGO.unit.FilterType == "FilterFighter" && !MapGO.selectedUnitGO.unit.HasBombs && defender.unit.IsSubmarine)
            return;

        // FilterBomber and FilterCAS attackers cannot target planes.
        if (MapGO.selectedUnitGO.unit.FilterType == "FilterBomber" || MapGO.selectedUnitGO.unit.FilterType == "FilterCAS")
            if (defender.unit.Type == "Plane")
                return;

        // Each call makes one unit compute against the other: the attacker with false as third
        // argument, the defender with true. Both calls must run before FinalDamage or any
        // breakdown field is read below. Otherwise those fields would still hold values from an
        // earlier pair of units.
        MapGO.selectedUnitGO.unit.GetPotentialDamage(MapGO.selectedUnitGO, defender, false, false);
        defender.unit.GetPotentialDamage(defender, MapGO.selectedUnitGO, true, false);

        // Damage is computed even when the player hides the battle preview. The Unit fields are
        // therefore refreshed before this return, and only the panel is skipped.
        if (PlayerSettings.GetInstance().HideBattlePreview)
            return;

        // Countries and types are read once so the loop below does not dereference the selection
        // chain on every child.
        string attackerCountry = MapGO.selectedUnitGO.unit.OwnerPlayer.Country;
        string defenserCountry = defender.unit.OwnerPlayer.Country;
        string attackerType = MapGO.selectedUnitGO.unit.Type;
        string defenserType = defender.unit.Type;

        // All descendants are searched, inactive ones included, and matched by exact GameObject
        // name. Each matched object must carry the component read from it.
        foreach (Transform b in UIManager.instance.potentialDamagePanel.GetComponentsInChildren<Transform>(true))
        {
            // The defender's loss is the attacker's FinalDamage with a leading minus. Example:
            // FinalDamage 3 is shown as "-3".
            if (b.name == "Defense Text")
                b.GetComponentInChildren<TextMeshProUGUI>().text = "-" + MapGO.selectedUnitGO.unit.FinalDamage.ToString();
            else if (b.name == "Attack Text")
            {
                // This branch writes "0" through a legacy UI Text component, while the other
                // branch uses TextMeshProUGUI. The "Attack Text" object therefore needs whichever
                // component the taken branch reads.
                if (attackerType == "FilterAA" && defenserType == "Plane")
                    b.GetComponentInChildren<Text>().text = "0";
                else
                    b.GetComponentInChildren<TextMeshProUGUI>().text = "-" + defender.unit.FinalDamage.ToString();
            }
            else if (b.name == "Defenseur")
                b.GetComponent<Image>().sprite = StaticClass.GetFlagSprite(attackerCountry);
            else if (b.name == "Attaquant")
                b.GetComponent<Image>().sprite = StaticClass.GetFlagSprite(defenserCountry);
        }

        // The panel follows the mouse, raised by five percent of the screen height. On a
        // 1080-pixel-high screen, that is 54 pixels above the pointer.
        UIManager.instance.potentialDamagePanel.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y + Screen.height * 0.05f);
        UIManager.instance.potentialDamagePanel.SetActive(true);
        // Both breakdown containers are found once by name and cached in this UnitGO's fields.
        // Later calls on the same UnitGO reuse them without searching again.
        if (attackerTransform == null)
            attackerTransform = UIManager.instance.potentialDamagePanel.transform.Find("Breakdown attacker");
        if (defenserTransform == null)
            defenserTransform = UIManager.instance.potentialDamagePanel.transform.Find("Breakdown defenser");

        // The panel is shared and reused, so the breakdowns are hidden explicitly when neither
        // modifier key is held. Otherwise rows from an earlier Shift or Control hover would stay
        // visible. The method ends here in that case.
        if (!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.LeftControl))
        {
            attackerTransform.gameObject.SetActive(false);
            defenserTransform.gameObject.SetActive(false);
            return;
        }
        attackerTransform.gameObject.SetActive(true);
        defenserTransform.gameObject.SetActive(true);

        // Attacker and defender go through the same row-filling loop so both halves are formatted
        // identically.
        List<Unit> unitList = new List<Unit>();
        unitList.Add(MapGO.selectedUnitGO.unit);
        unitList.Add(defender.unit);

        foreach (Unit u in unitList)
        {
            Transform t = null;
            // The container is chosen by reference equality: the selected unit's rows go under
            // attackerTransform and the other unit's under defenserTransform.
            if(u == MapGO.selectedUnitGO.unit)
                t = attackerTransform;
            else
                t = defenserTransform;

            // Each row is a child whose name selects the breakdown field it shows, with a "Value"
            // child holding the text. Inactive rows are included so rows hidden by an earlier
            // preview can be shown again. A row whose value is 0 is deactivated, so only factors
            // that changed the result stay visible. Children whose names match no case are left as
            // they are.
            foreach (Transform breakdownComponent in t.GetComponentsInChildren<Transform>(true))
            {
                // Base damage is always shown, with no sign prefix and no colour change.
                if (breakdownComponent.name == "Base damage")
                {
                    breakdownComponent.gameObject.SetActive(true);
                    breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.baseDamageBreakdown.ToString();
                }
                // Hero is shown as a bonus: the text always gets a "+" prefix and is coloured
                // green. Example: heroBreakdown 2 shows "+2".
                if (breakdownComponent.name == "Hero")
                {
                    if (u.heroBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.heroBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Veterancy follows the same bonus format: "+" prefix and green, hidden at 0.
                if (breakdownComponent.name == "Veterancy")
                {
                    if (u.veterancyBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.veterancyBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Recon follows the same bonus format.
                if (breakdownComponent.name == "Recon")
                {
                    if (u.reconBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.reconBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // General follows the same bonus format.
                if (breakdownComponent.name == "General")
                {
                    if (u.generalBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.generalBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Flamethrower follows the same bonus format.
                if (breakdownComponent.name == "Flamethrower")
                {
                    if (u.flamethrowerBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.flamethrowerBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // The "Political" row reads politicalUnitsBreakdown and follows the same bonus
                // format.
                if (breakdownComponent.name == "Political")
                {
                    if (u.politicalUnitsBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.politicalUnitsBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Torpedo follows the same bonus format.
                if (breakdownComponent.name == "Torpedo")
                {
                    if (u.torpedoBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.torpedoBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // The "Sub" row reads subVSlandingCraftBreakdown and uses the bonus format.
                if (breakdownComponent.name == "Sub")
                {
                    if (u.subVSlandingCraftBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.subVSlandingCraftBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Hill follows the same bonus format.
                if (breakdownComponent.name == "Hill")
                {
                    if (u.hillBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.hillBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // HP can have either sign. The plain value is written first. A positive value then
                // overwrites it with a "+" prefix and green. A negative value keeps the minus from
                // ToString and turns red. Example: -1 shows "-1" in red, and 2 shows "+2" in
                // green.
                if (breakdownComponent.name == "HP")
                {
                    if (u.HPbreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.HPbreakdown.ToString();
                        if (u.HPbreakdown > 0)
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.HPbreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                        }
                        else
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                        }
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Morale uses the same two-sign handling as HP: text is written first, then
                // replaced with a "+" version when positive.
                if (breakdownComponent.name == "Morale")
                {
                    if (u.moraleBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.moraleBreakdown.ToString();
                        if (u.moraleBreakdown > 0)
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.moraleBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                        }
                        else
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                        }
                        
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Armour is treated as a penalty. The value is printed as is, with no prefix, and
                // always coloured red. Example: -2 shows "-2".
                if (breakdownComponent.name == "Armour")
                {
                    if (u.armourBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.armourBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // The "Submerged" row reads destroyerVSsubmergedSubBreakdown and uses the penalty
                // format: plain value, always red.
                if (breakdownComponent.name == "Submerged")
                {
                    if (u.destroyerVSsubmergedSubBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.destroyerVSsubmergedSubBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Entrenchment uses the penalty format.
                if (breakdownComponent.name == "Entrenchment")
                {
                    if (u.entrenchmentBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.entrenchmentBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // River uses the penalty format.
                if (breakdownComponent.name == "River")
                {
                    if (u.riverBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.riverBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Terrain uses the penalty format.
                if (breakdownComponent.name == "Terrain")
                {
                    if (u.terrainBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.terrainBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Terrain armoured can have either sign. Each branch writes its own text: positive
                // values get "+" and green, negative values keep their minus and turn red.
                // Example: 1 shows "+1" green, and -1 shows "-1" red.
                if (breakdownComponent.name == "Terrain armoured")
                {
                    if (u.terrainArmouredBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        if(u.terrainArmouredBreakdown > 0)
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.terrainArmouredBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                        }
                        else
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.terrainArmouredBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                        }    
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Mountaineers uses the bonus format: "+" prefix and green.
                if (breakdownComponent.name == "Mountaineers")
                {
                    if (u.mountaineerBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.mountaineerBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Encirclement uses the penalty format: plain value, always red.
                if (breakdownComponent.name == "Encirclement")
                {
                    if (u.encirclementBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.encirclementBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Landing uses the penalty format.
                if (breakdownComponent.name == "Landing")
                {
                    if (u.landingBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.landingBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // The "Strat bomber" row reads heavyBomberVSshipsWithoutTorpedoBreakdown and uses
                // the penalty format.
                if (breakdownComponent.name == "Strat bomber")
                {
                    if (u.heavyBomberVSshipsWithoutTorpedoBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.heavyBomberVSshipsWithoutTorpedoBreakdown.ToString();
                        breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Policies, like the rows after it, can have either sign. Values above 0 get "+"
                // and green. Values below 0 keep their minus and turn red, and 0 hides the row.
                if (breakdownComponent.name == "Policies")
                {
                    if (u.policyBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);

                        if(u.policyBreakdown > 0)
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.policyBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                        }
                        else
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.policyBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                        }    
                        
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Combined arms uses the same signed format as Policies.
                if (breakdownComponent.name == "Combined arms")
                {
                    if (u.combinedArmsBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);

                        if (u.combinedArmsBreakdown > 0)
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.combinedArmsBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                        }
                        else
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.combinedArmsBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                        }

                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Biome uses the same signed format.
                if (breakdownComponent.name == "Biome")
                {
                    if (u.biomeBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);

                        if (u.biomeBreakdown > 0)
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.biomeBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                        }
                        else
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.biomeBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                        }

                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Repeated attacks uses the same signed format.
                if (breakdownComponent.name == "Repeated attacks")
                {
                    if (u.repeatedAttacksBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);

                        if (u.repeatedAttacksBreakdown > 0)
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.repeatedAttacksBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                        }
                        else
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.repeatedAttacksBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                        }

                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Weather uses the same signed format. Example: -1 shows "-1" in red.
                if (breakdownComponent.name == "Weather")
                {
                    if (u.weatherBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);

                        if (u.weatherBreakdown > 0)
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.weatherBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                        }
                        else
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.weatherBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                        }

                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
                // Others is the last named row and uses the same signed format.
                if (breakdownComponent.name == "Others")
                {
                    if (u.othersBreakdown != 0)
                    {
                        breakdownComponent.gameObject.SetActive(true);

                        if (u.othersBreakdown > 0)
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = "+" + u.othersBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.124f, 0.641f, 0.124f); // green
                        }
                        else
                        {
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().text = u.othersBreakdown.ToString();
                            breakdownComponent.Find("Value").GetComponent<TextMeshProUGUI>().color = new Color(0.6f, 0.13f, 0.13f); // red
                        }
                    }
                    else
                    {
                        breakdownComponent.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
