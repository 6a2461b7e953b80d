/*
 * Fills one row of the diplomacy panel for a player: name, ideology, faction and flag, plus a
 * color and status icon based on that player's relation to the player whose turn it is. It also
 * decides which action buttons are visible. Every button listener and the money input are cleared
 * at the end, so the caller must attach its listeners after calling SetUpDiplomacySlot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DiplomacySlotGO : MonoBehaviour
{
    [SerializeField] private Image country_image = default;
    [SerializeField] private Image status_image = default;
    [SerializeField] private Image playerSwapConfiguration_image = default;

    [SerializeField] private TextMeshProUGUI countryName_text = default;
    [SerializeField] private TextMeshProUGUI ideology_text = default;
    [SerializeField] private TextMeshProUGUI faction_text = default;
    public Button status_button, sendMoney_button, kick_button, inviteToAlliance_button, swapPlayerConfiguration_button;
    public TMP_InputField sendMoney_inputfield;

    [SerializeField] Sprite war_sprite = default;
    [SerializeField] Sprite peace_sprite = default;
    [SerializeField] Sprite _human_sprite = default;
    [SerializeField] Sprite _AI_sprite = default;

    [SerializeField] private Transform money_parent = default;

    /// <summary>
    /// The player this row shows; DiplomacyGO's handlers read it back to find their target.
    /// </summary>
    public Player player;

    [Header("Colors")]
    [SerializeField] private Color normal_color = default;
    [SerializeField] private Color currentPlayer_color = default;
    [SerializeField] private Color allied_color = default;
    [SerializeField] private Color enemy_color = default;


    public void SetUpDiplomacySlot(Player p_player)
    {
        player = p_player;
        name = p_player.Name;
        countryName_text.text = StaticClass.GetLocalizedCountry(p_player.Country).Replace(".", "");
        ideology_text.text = StaticClass.GetLocalizedIdeology(p_player.Ideology);
        faction_text.text = StaticClass.GetLocalizedFaction(p_player.Faction);
        country_image.sprite = StaticClass.GetFlagSprite(p_player.Country);

        // The player's own row gets neither the war/peace nor the money controls, and war/peace is
        // also hidden on campaign maps.
        status_button.gameObject.SetActive((p_player != Turns.currPlayer) && !GameData.GetInstance().map.IsCampaign);
        sendMoney_button.gameObject.SetActive(p_player != Turns.currPlayer);
        money_parent.gameObject.SetActive(p_player != Turns.currPlayer);
        // Human/AI swapping is offered only when the game is not online, not realtime multiplayer
        // and not offline PBEM.
        swapPlayerConfiguration_button.gameObject.SetActive(!GameData.GetInstance().map.IsOnlineGame && !StaticClass.IsRealtimeMultiplayer() && !GameData.GetInstance().offlinePBEM);
        playerSwapConfiguration_image.sprite = p_player.IsComputer ? _AI_sprite : _human_sprite;

        // Rows at war get the enemy color and the peace icon, since the status button would offer
        // peace. Alliance and kick are hidden.
        if (Turns.currPlayer.PlayersAtWar.Contains(p_player.Name))
        {
            countryName_text.color = enemy_color;
            status_image.sprite = peace_sprite;
            inviteToAlliance_button.gameObject.SetActive(false);
            kick_button.gameObject.SetActive(false);
        }
        else
        {
            // When not at war, kick is hidden on the player's own row and on unallied rows, while
            // allied rows leave it as it was. The status icon offers war, and invite appears only
            // for other, unallied players outside campaign maps.
            if (Turns.currPlayer == p_player)
            {
                kick_button.gameObject.SetActive(false);
                countryName_text.color = currentPlayer_color;
            }
            else if (Turns.currPlayer.AlliedPlayers.Contains(p_player.Name))
            {
                countryName_text.color = allied_color;
            }
            else
            {
                countryName_text.color = normal_color;
                kick_button.gameObject.SetActive(false);
            }
            status_image.sprite = war_sprite;
            inviteToAlliance_button.gameObject.SetActive(p_player != Turns.currPlayer && !GameData.GetInstance().map.IsCampaign && !Turns.currPlayer.AlliedPlayers.Contains(player.Name));
        }
        // A row whose country is Neutral never offers an alliance, whatever its relations.
        if (p_player.Country == "Neutral")
        {
            inviteToAlliance_button.gameObject.SetActive(false);
        }
        // Listeners are removed so DiplomacyGO, which adds them right after this call, does not
        // build up duplicates over repeated refreshes.
        status_button.onClick.RemoveAllListeners();
        sendMoney_button.onClick.RemoveAllListeners();
        kick_button.onClick.RemoveAllListeners();
        inviteToAlliance_button.onClick.RemoveAllListeners();
        swapPlayerConfiguration_button.onClick.RemoveAllListeners();
        // Clears the transfer amount without raising change events.
        sendMoney_inputfield.SetTextWithoutNotify("");
    }
}
