/*
 * Represents one player's row in the map editor. Setup binds the Player, renames the GameObject
 * after it, and syncs the AI toggle, playing-first toggle and selection highlight from the
 * player's state. The public Refresh methods can be called again on their own when that state
 * changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSlotMapEditor : MonoBehaviour
{
    [Header("Setup")]
    public Toggle playingFirst_toggle = null;
    public Toggle AI_toggle = null;
    public Button info_button = null;
    public Button playerSelection_button = null;
    public Button removePlayer_button = null;
    public TMP_Dropdown country_dropdown = null;
    public TMP_Dropdown faction_dropdown = null;
    public TMP_Dropdown ideology_dropdown = null;
    public TMP_InputField playOrder_inputfield = null;
    public TMP_InputField startIncome_inputfield = null;
    public TMP_InputField fixedIncome_inputfield = null;
    public TMP_InputField startHQpoints_inputfield = null;

    public Color selected_color;
    public Color unselected_color;

    private Player _player;
    public void Setup(Player p_player)
    {
        _player = p_player;
        name = _player.Name;

        RefreshAIplaying();
        RefreshPlayingFirst();
        RefreshSelectedPlayer();
    }

    /// <summary>
    /// Normal and selected colours get the same choice, so the row's look doesn't depend on button
    /// focus. Only the row whose player is Turns.currPlayer gets selected_color.
    /// </summary>
    public void RefreshSelectedPlayer()
    {
        ColorBlock cb = playerSelection_button.colors;
        cb.normalColor = (_player == Turns.currPlayer) ? selected_color : unselected_color;
        cb.selectedColor = (_player == Turns.currPlayer) ? selected_color : unselected_color;
        playerSelection_button.colors = cb;
    }
    public void RefreshPlayingFirst()
    {
        // SetIsOnWithoutNotify updates the toggle without firing onValueChanged, so syncing from
        // the player doesn't run the toggle's handlers.
        playingFirst_toggle.SetIsOnWithoutNotify(_player.IsPlayingFirst);
    }

    public void RefreshAIplaying()
    {
        AI_toggle.SetIsOnWithoutNotify(_player.IsComputer);
    }
}
