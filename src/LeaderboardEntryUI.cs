/*
 * Displays one leaderboard row. Setup fills the name, rank and score from a SteamLeaderboardEntry
 * and turns the local player's row yellow. SetNoEntry instead turns the row into a single
 * placeholder message.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntryUI : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField]
    private TextMeshProUGUI _playerName_text = null;
    [SerializeField]
    private TextMeshProUGUI _rank_text = null;
    [SerializeField]
    private TextMeshProUGUI _score_text = null;
    public void SetNoEntry()
    {
        _playerName_text.text = LocalizationManager.Translate("txt-no entries");

        // Anchors 0 to 1 with zero size delta and zero offset stretch the name label over the
        // whole row, so the message uses the space freed by hiding rank and score.
        _playerName_text.gameObject.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        _playerName_text.gameObject.GetComponent<RectTransform>().anchorMax = Vector2.one;
        _playerName_text.gameObject.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        _playerName_text.gameObject.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        _playerName_text.gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        _rank_text.gameObject.SetActive(false);
        _score_text.gameObject.SetActive(false);
    }

    public void Setup(SteamLeaderboardEntry p_steamLeaderboardEntry)
    {
        _playerName_text.text = p_steamLeaderboardEntry.nickname;
        _rank_text.text = p_steamLeaderboardEntry.rank.ToString();
        _score_text.text = p_steamLeaderboardEntry.score.ToString();

        // Only the local client's entry is recoloured; other rows keep their existing colours.
        if (p_steamLeaderboardEntry.isLocalClient == false)
        {
            return;
        }
        _playerName_text.color = MainMenu.yellowColor;
        _rank_text.color = MainMenu.yellowColor;
        _score_text.color = MainMenu.yellowColor;
    }
}
