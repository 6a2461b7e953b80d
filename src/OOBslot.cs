/*
 * Displays one unit as a row in a list, with its name, experience, rank, health, hero, sprites and
 * action buttons. The slot can be reused. ResetSlot clears every listener, unchecks the toggle
 * without firing events and shows the delete, redeploy and transfer buttons again. SetUpSlot then
 * reads the unit field, which must be assigned before the call, fills the texts and hides the
 * buttons the unit can't use. Neither method adds listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OOBSlot : MonoBehaviour
{
    public Image backgroundForCoreUnit;
    public Image representation;
    public Image backgroundUnit;
    public TextMeshProUGUI unitName_text;
    public TextMeshProUGUI unitXP_text;
    public TextMeshProUGUI unitRank_text;
    public TextMeshProUGUI unitHP_text;
    public TextMeshProUGUI heroName_text;
    public Toggle autoSupplies_toggle;
    public Button slot_button;
    public Button delete_button;
    public Button redeploy_button;
    public Button transfer_button;
    public Unit unit;
    /// <summary>
    /// ColorBlock is a struct, so this copy is edited and then assigned back to the button for the
    /// change to take effect.
    /// </summary>
    ColorBlock _colorBlock;

    public void ResetSlot()
    {
        autoSupplies_toggle.onValueChanged.RemoveAllListeners();
        // Unchecks the toggle without raising onValueChanged.
        autoSupplies_toggle.SetIsOnWithoutNotify(false);
        slot_button.onClick.RemoveAllListeners();
        delete_button.onClick.RemoveAllListeners();
        redeploy_button.onClick.RemoveAllListeners();
        transfer_button.onClick.RemoveAllListeners();
        
        //reactivate buttons
        delete_button.gameObject.SetActive(true);
        redeploy_button.gameObject.SetActive(true);
        transfer_button.gameObject.SetActive(true);
    }

    public void SetUpSlot()
    {
        gameObject.name = unit.ID.ToString();

        _colorBlock = slot_button.colors;
        if (unit.IsCoreUnit)
        {
            _colorBlock.normalColor = MainMenu.yellowColor;
        } else
        {
            _colorBlock.normalColor = MainMenu.greyColor;
        }
        // Core units get the yellow normal color and all others grey.
        slot_button.colors = _colorBlock;

        unitName_text.text = unit.GetUnitName();
        unitXP_text.text = LocalizationManager.Translate("history-xp") + unit.XP.ToString();
        unitRank_text.text = LocalizationManager.Translate("history-rank") + unit.Lvl.ToString();
        unitHP_text.text = LocalizationManager.Translate("txt-health") + unit.CurrHP.ToString() + "/" + unit.MaxHP.ToString();
        
        if(unit.Hero != null)
        {
            heroName_text.text = unit.Hero.Name;
        }
        else
        {
            heroName_text.text = string.Empty;
        }
        representation.sprite = unit.unitGO.unitSprite.sprite;
        backgroundUnit.sprite = unit.unitGO.backgroundSprite.sprite;
        // The toggle is only ever turned on here, so an unchecked toggle relies on ResetSlot
        // having run first.
        if (unit.AutoSupplies)
        {
            autoSupplies_toggle.SetIsOnWithoutNotify(true);
        }
        // A unit with no movement points gets no redeploy button. Once hidden, only ResetSlot
        // shows it again.
        if (unit.MaxMP == 0)
        {
            redeploy_button.gameObject.SetActive(false);
        }

        // For example, a unit with 1 action point loses the transfer button, while one with 2
        // keeps it.
        if(unit.ActionPoints < 2)
        {
            transfer_button.gameObject.SetActive(false); //can't deploy units with 0 actionPoints on new tile; need at least 1 to deploy and 1 to move after
        }
    }
}
