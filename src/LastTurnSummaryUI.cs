/*
 * Fills one player's row of an end-of-turn summary. Each figure is the player's backup counter
 * plus the current turn counter, shown as text and tinted by its sign. Every shown value is also
 * copied into a new LastTurnSummaryData kept on the public lastTurnSummaryData field. Setup
 * expects all serialized labels to be assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LastTurnSummaryUI : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField]
    private TextMeshProUGUI _countryName_text = null;
    [SerializeField]
    private TextMeshProUGUI _unitsDestroyed_text = null;
    [SerializeField]
    private TextMeshProUGUI _unitsLost_text = null;
    [SerializeField]
    private TextMeshProUGUI _unitsBuilt_text = null;
    [SerializeField]
    private TextMeshProUGUI _moneySpent_text = null;
    [SerializeField]
    private TextMeshProUGUI _moneyEarned_text = null;

    [Header("DEBUG / INFOS")]
    public LastTurnSummaryData lastTurnSummaryData;
    public void Setup(Player p_player)
    {
        // A fresh record is created on every Setup, so values from an earlier call are never
        // carried over.
        lastTurnSummaryData = new LastTurnSummaryData();

        // Periods are stripped from the localized country name, and the record stores this already
        // stripped text.
        _countryName_text.text = StaticClass.GetLocalizedCountry(p_player.Country).Replace(".", "");
        lastTurnSummaryData.countryName = _countryName_text.text;

        int unitsDestroyed = p_player.TurnUnitsDestroyedBackup;
        unitsDestroyed += p_player.TurnUnitsDestroyed;
        _unitsDestroyed_text.text = unitsDestroyed.ToString();
        // The colour changes only for positive counts. At zero the label keeps whatever colour it
        // already had, including one set by an earlier Setup on the same object.
        if (unitsDestroyed > 0)
            _unitsDestroyed_text.color = MainMenu.greenColor;
        lastTurnSummaryData.unitsDestroyed = unitsDestroyed;

        int unitsLost = p_player.TurnUnitsLostBackup;
        unitsLost += p_player.TurnUnitsLost;
        _unitsLost_text.text = unitsLost.ToString();
        if (unitsLost > 0)
            _unitsLost_text.color = MainMenu.redColor;
        lastTurnSummaryData.unitsLost = unitsLost;

        int unitsBought = p_player.TurnUnitsBoughtBackup;
        unitsBought += p_player.TurnUnitsBought;
        _unitsBuilt_text.text = unitsBought.ToString();
        if (unitsBought > 0)
            _unitsBuilt_text.color = MainMenu.yellowColor;
        lastTurnSummaryData.unitsBuilt = unitsBought;


        int moneySpent = p_player.TurnMoneySpentBackup;
        moneySpent += p_player.TurnMoneySpent;
        _moneySpent_text.text = moneySpent.ToString();
        // Positive spending is red and zero is grey. A negative value is printed as a gain, so
        // -150 shows "+150" in green while the record still stores -150.
        if (moneySpent > 0)
        {
            _moneySpent_text.color = MainMenu.redColor;
        }        
        else if (moneySpent == 0)
        {
            _moneySpent_text.color = MainMenu.greyColor;
        }
        else if (moneySpent < 0)
        {
            _moneySpent_text.text = "+" + (-1 * moneySpent).ToString();
            _moneySpent_text.color = MainMenu.greenColor;
        }
        lastTurnSummaryData.moneySpent = moneySpent;

        int moneyEarned = p_player.TurnMoneyEarnedBackup;
        // Current-turn earnings are added only for players other than Turns.currPlayer. For the
        // current player the label shows just the backup figure.
        if (p_player != Turns.currPlayer)
            moneyEarned += p_player.TurnMoneyEarned;
        _moneyEarned_text.text = moneyEarned.ToString();
        // Positive earnings are green, zero is grey, and negative is red, printed with its minus
        // sign.
        if (moneyEarned > 0)
        {
            _moneyEarned_text.color = MainMenu.greenColor;
        }
        else if (moneyEarned == 0)
        {
            _moneyEarned_text.color = MainMenu.greyColor;
        }
        else if (moneyEarned < 0)
        {
            _moneyEarned_text.color = MainMenu.redColor;
        }
        lastTurnSummaryData.moneyEarned = moneyEarned;
    }
}
