/*
 * Shows secondary combat stats for a unit picked on the map. Show stores the UnitGO and its Unit
 * and refreshes. RefreshIfIsSelectedUnit redraws only when the given unit matches the displayed
 * one by ID. Close clears both references and hides the panel; Show does not activate the
 * GameObject itself.
 */
using TMPro;
using UnityEngine;

public class SelectedUnitExtraStatsUI : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField]
    private TextMeshProUGUI _softAttack_text = null;
    [SerializeField]
    private TextMeshProUGUI _hardAttack_text = null;
    [SerializeField]
    private TextMeshProUGUI _airAttack_text = null;
    [SerializeField]
    private TextMeshProUGUI _visibility_text = null;
    [SerializeField]
    private TextMeshProUGUI _range_text = null;
    [SerializeField]
    private TextMeshProUGUI _terrainModifier_text = null;

    private Unit _unit = null;
    private UnitGO _unitGO = null;
    public void Close()
    {
        _unit = null;
        _unitGO = null;

        gameObject.SetActive(false);
    }

    public void Show(UnitGO p_unitGO)
    {
        _unit = p_unitGO.unit;
        _unitGO = p_unitGO;
        RefreshInfos();
    }

    public void RefreshIfIsSelectedUnit(Unit p_unit)
    {
        if (IsUnitShown(p_unit))
        {
            RefreshInfos();
        }
    }
    private bool IsUnitShown(Unit p_unit)
    {
        // With nothing shown, every refresh request is ignored, which is the state Close leaves
        // behind.
        if (_unit == null)
            return false;
        return _unit.ID == p_unit.ID;
    }

    private void RefreshInfos()
    {
        // Each attack is scaled by GetHPPercent(true) and then rounded, with midpoints rounded
        // away from zero. A hero's flat bonus is added after rounding. For example, SoftDamage 7
        // with a value of 0.5 gives 3.5, rounded to 4, and a hero bonus of 2 shows 6.
        float currentHPpercent = _unit.GetHPPercent(true);
        if (_unit.Hero == null)
            _softAttack_text.text = System.Math.Round(_unit.SoftDamage * currentHPpercent, System.MidpointRounding.AwayFromZero).ToString();
        else
            _softAttack_text.text = (System.Math.Round(_unit.SoftDamage * currentHPpercent, System.MidpointRounding.AwayFromZero) + _unit.Hero.SoftDamageBonus).ToString();

        if (_unit.Hero == null)
            _hardAttack_text.text = System.Math.Round(_unit.HardDamage * currentHPpercent, System.MidpointRounding.AwayFromZero).ToString();
        else
            _hardAttack_text.text = (System.Math.Round(_unit.HardDamage * currentHPpercent, System.MidpointRounding.AwayFromZero) + _unit.Hero.HardDamageBonus).ToString();
            

        if (_unit.Hero == null)
            _airAttack_text.text = System.Math.Round(_unit.AirDamage * currentHPpercent, System.MidpointRounding.AwayFromZero).ToString();
        else
            _airAttack_text.text = (System.Math.Round(_unit.AirDamage * currentHPpercent, System.MidpointRounding.AwayFromZero) + _unit.Hero.AirDamageBonus).ToString();
            


        _visibility_text.text = _unit.Visibility.ToString();
        _range_text.text = _unit.Range.ToString();
        // Planes, and panels without a UnitGO, show "0%". Other units show their tile's
        // DamageModificator followed by a percent sign.
        if (_unit.Type != "Plane" && _unitGO != null)
        {
            _terrainModifier_text.text = _unitGO.tileGO.tile.DamageModificator.ToString() + "%";
        }
        else
        {
            _terrainModifier_text.text = "0%";
        }
    }
}
