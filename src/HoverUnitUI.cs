/*
 * Fills and shows a hover panel with one unit's name, health, armour, attacks, range,
 * entrenchment, supplies, rank, flag and type icon. Show reads everything from the UnitGO's unit
 * and activates the panel only after every field is set. Close hides the panel and forgets the
 * remembered unit, which Show uses to skip the supply-route calculation while the same unit stays
 * hovered.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HoverUnitUI : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField] private TextMeshProUGUI _unitName_text;
    [SerializeField] private TextMeshProUGUI _HP_text;
    [SerializeField] private TextMeshProUGUI _armour_text;
    [SerializeField] private TextMeshProUGUI _softAttack_text;
    [SerializeField] private TextMeshProUGUI _hardAttack_text;
    [SerializeField] private TextMeshProUGUI _airAttack_text;
    [SerializeField] private TextMeshProUGUI _range_text;
    [SerializeField] private TextMeshProUGUI _entrenchment_text;
    [SerializeField] private TextMeshProUGUI _supplies_text;
    [SerializeField] private Image _rank_image;
    [SerializeField] private Image _unitTypeIcon_image;
    [SerializeField] private Image _flag_image;

    /// <summary>
    /// Holds the unit shown last, which Show compares against to decide whether the supply route
    /// must be recomputed.
    /// </summary>
    private Unit _prevUnit;

    public void Close()
    {
        gameObject.SetActive(false);
        // Clearing it makes the next Show recompute supplies, even for the same unit.
        _prevUnit = null;
    }

    public void Show(UnitGO p_unitGO)
    {
        var unit = p_unitGO.unit;
        var ratioHP = unit.GetHPPercent(true);

        _unitName_text.text = unit.GetUnitName();
        _HP_text.text = $"{unit.CurrHP}/{unit.MaxHP}";
        _armour_text.text = unit.GetArmour().ToString();
        // Each attack is scaled by the value GetHPPercent(true) returns, rounded half away from
        // zero, and a hero's flat bonus is then added; for example, 7 soft damage at 0.5 gives
        // 3.5, shown as 4, or as 6 with a hero bonus of 2.
        if (unit.Hero == null)
        {
            _softAttack_text.text = System.Math.Round(unit.SoftDamage * ratioHP, System.MidpointRounding.AwayFromZero).ToString();
        }
        else
        {
            _softAttack_text.text = (System.Math.Round(unit.SoftDamage * ratioHP, System.MidpointRounding.AwayFromZero) + unit.Hero.SoftDamageBonus).ToString();
        }
        if (unit.Hero == null)
        {
            _hardAttack_text.text = System.Math.Round(unit.HardDamage * ratioHP, System.MidpointRounding.AwayFromZero).ToString();
        }
        else
        {
            _hardAttack_text.text = (System.Math.Round(unit.HardDamage * ratioHP, System.MidpointRounding.AwayFromZero) + unit.Hero.HardDamageBonus).ToString();
        }
        if (unit.Hero == null)
        {
            _airAttack_text.text = System.Math.Round(unit.AirDamage * ratioHP, System.MidpointRounding.AwayFromZero).ToString();
        }
        else
        {
            _airAttack_text.text = (System.Math.Round(unit.AirDamage * ratioHP, System.MidpointRounding.AwayFromZero) + unit.Hero.AirDamageBonus).ToString();
        }
        _range_text.text = unit.Range.ToString();
        _entrenchment_text.text = unit.EntrenchmentLevel.ToString();

        // load new img and assign new flag
        _rank_image.sprite = Resources.Load<Sprite>("UI/Ranks/" + unit.Lvl);
        _flag_image.sprite = StaticClass.GetFlagSprite(unit.OwnerPlayer.Country);

        // calculate supply route only when the hovered unit changes
        if (unit != _prevUnit) p_unitGO.CalculateSupplyRoute(false);

        // This is read after the route calculation, which runs only when a unit different from the
        // last one is hovered.
        _supplies_text.text = StaticClass.Truncate(unit.SupplyPercentage, 0) + "%";

        // choose unit type sprite
        if (unit.BuiltByEngineers ||
            unit.IsMine ||
            unit.MaxMP == 0 && unit.CoastalBattery)
        {
            // The && binds first, so this branch covers engineer-built units, mines and immobile
            // coastal batteries; mines get the mine icon, FilterBuilding units keep their own icon
            // and the rest fall back to the tank icon.
            if (unit.IsMine)
            {
                _unitTypeIcon_image.sprite = Resources.Load<Sprite>("Filter types/Mine");
            }
            else if (unit.FilterType == "FilterBuilding")
            {
                _unitTypeIcon_image.sprite = Resources.Load<Sprite>("Filter types/" + unit.FilterType);
            }
            else
            {
                _unitTypeIcon_image.sprite = Resources.Load<Sprite>("Filter types/FilterTank");
            }
        }
        else
        {
            _unitTypeIcon_image.sprite = Resources.Load<Sprite>("Filter types/" + unit.FilterType);
        }

        // Activation comes after every field is filled, and the unit is then remembered for the
        // next call.
        gameObject.SetActive(true);
        _prevUnit = unit;
    }
}
