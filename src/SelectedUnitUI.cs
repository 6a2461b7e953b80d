/*
 * Main panel for the selected unit. Show stores the UnitGO and Unit, fills every field and
 * activates the panel. RefreshIfIsSelectedUnit redraws only when the passed unit's ID matches the
 * shown one, and Close drops both references and hides the panel. Each refresh also recalculates
 * the supply route through the UnitGO before the supply percentage is read.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectedUnitUI : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField]
    private TMP_InputField _unitName_inputField = null;
    [SerializeField]
    private TextMeshProUGUI _HP_text = null;
    [SerializeField]
    private TextMeshProUGUI _armour_text = null;
    [SerializeField]
    private TextMeshProUGUI _MP_text = null;
    [SerializeField]
    private TextMeshProUGUI _fuel_text = null;
    [SerializeField]
    private TextMeshProUGUI _entrenchment_text = null;
    [SerializeField]
    private TextMeshProUGUI _ammo_text = null;
    [SerializeField]
    private TextMeshProUGUI _supplies_text = null;
    [SerializeField]
    private Image _rank_image = null;
    [SerializeField]
    private Image _unitTypeIcon_image = null;
    [SerializeField]
    private Image _flag_image = null;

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
        // Both references are set before RefreshInfos because it reads the Unit and calls into the
        // UnitGO.
        _unitGO = p_unitGO;

        _unit = p_unitGO.unit;
        RefreshInfos();
        gameObject.SetActive(true);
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
        if (_unit == null)
            return false;
        return _unit.ID == p_unit.ID;
    }

    private void RefreshInfos()
    {
        // SetTextWithoutNotify fills the name field without raising its change events, so
        // listeners on the field don't react to a refresh.
        _unitName_inputField.SetTextWithoutNotify(_unit.GetUnitName());
        _HP_text.text = _unit.CurrHP.ToString() + "/" + _unit.MaxHP.ToString();
        if (_unit.Type != "Plane")
            _armour_text.text = _unit.GetArmour().ToString();
        else

            _armour_text.text = _unit.GetArmour().ToString();
        _fuel_text.text = _unit.CurrAutonomy.ToString() + "/" + _unit.MaxAutonomy.ToString();
        _MP_text.text = _unit.CurrMP.ToString() + "/" + _unit.MaxMP.ToString();
        _entrenchment_text.text = _unit.EntrenchmentLevel.ToString();
        _ammo_text.text = _unit.CurrAmmo.ToString() + "/" + _unit.MaxAmmo.ToString();

        // The supply route is recalculated before SupplyPercentage is read on the next line.
        _unitGO.CalculateSupplyRoute(false);
        _supplies_text.text = StaticClass.Truncate(_unit.SupplyPercentage, 0) + "%";

        // Engineer-built units, mines and coastal batteries with MaxMP 0 don't use their
        // FilterType icon. Mines get the Mine sprite and the others the tank filter sprite; every
        // other unit loads "Filter types/" plus its FilterType.
        if (_unit.BuiltByEngineers || _unit.IsMine || (_unit.MaxMP == 0 && _unit.CoastalBattery))
        {
            if (_unit.IsMine)
                _unitTypeIcon_image.sprite = Resources.Load<Sprite>("Filter types/Mine");
            else
                _unitTypeIcon_image.sprite = Resources.Load<Sprite>("Filter types/FilterTank");
        }
        else
        {            
            _unitTypeIcon_image.sprite = Resources.Load<Sprite>("Filter types/" + _unit.FilterType);
        }

        // The rank sprite path is "UI/Ranks/" followed by Lvl, so level 3 loads "UI/Ranks/3".
        _rank_image.sprite = Resources.Load<Sprite>("UI/Ranks/" + _unit.Lvl);
        _flag_image.sprite = StaticClass.GetFlagSprite(_unit.OwnerPlayer.Country);
    }
}
