/*
 * Runs the end-of-scenario flow for the UIManager partial: it builds a sortable per-player
 * statistics table, shows victory or defeat text and time played, awards campaign XP and rank, and
 * records completed scenarios. It also wires the next-scenario buttons, which carry human players
 * forward into the next campaign map, and handles the in-game menu and the upgrade panel.
 * EndOfScenario is the entry point. It shows the panel, calls GenerateEndOfGameStatistics,
 * computes time and XP, then calls ManageNextScenarioButtons, whose buttons later call
 * LoadNextScenario. Shared state ties these together: _hasStartedEndOfScenario blocks a second
 * EndOfScenario until ContinuePlayingGameAfterEnd clears it, _ascending flips after every
 * statistics build, and matchResult picks the victory or defeat branch in both EndOfScenario and
 * ManageNextScenarioButtons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;

public partial class UIManager : MonoBehaviour
{
    /// <summary>
    /// Computes each player's ratio, orders the players by the column named in filter and the
    /// current _ascending flag, and destroys every existing row under endOfScenarioParent. It then
    /// creates one prefab row per player and fills the cells by child name. The filter must match a
    /// case label exactly; any other string, including the "" passed by EndOfScenario, keeps the
    /// ascending-by-country order whatever _ascending holds.
    /// </summary>
    public void GenerateEndOfGameStatistics(string filter)
    {
        // Calculate ratios before sorting
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            // With no units lost the ratio is the raw destroyed count, which avoids a division by
            // zero: 7 destroyed and 0 lost gives a ratio of 7.
            if (player.TotalUnitsLost == 0)
            {
                player.ratio = player.TotalUnitsDestroyed;
            }
            else
            {
                // The quotient is computed in float before StaticClass.Truncate is applied with 2
                // as its second argument, so 7 destroyed and 3 lost starts from about 2.333.
                player.ratio = StaticClass.Truncate((float)((float)player.TotalUnitsDestroyed / (float)player.TotalUnitsLost), 2);
            }
        }
        // Fallback order used whenever filter matches none of the cases below.
        List<Player> orderedList = GameData.GetInstance().listOfPlayers.OrderBy(x => x.Country).ToList<Player>();

        switch (filter)
        {
            case "Country":
                // _ascending is only read here and is inverted at the end of the method, so
                // clicking the same column twice alternates the direction. The EndOfScenario call
                // also flips it, so the first header click starts from the inverted value.
                if (_ascending)
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderBy(x => x.Country).ToList<Player>();
                }
                else
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.Country).ToList<Player>();
                }
                break;
            case "Units destroyed":
                if (_ascending)
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderBy(x => x.TotalUnitsDestroyed).ToList<Player>();
                }
                else
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.TotalUnitsDestroyed).ToList<Player>();
                }
                break;
            case "Units lost":
                if (_ascending)
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderBy(x => x.TotalUnitsLost).ToList<Player>();
                }
                else
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.TotalUnitsLost).ToList<Player>();
                }
                break;
            case "Units built":
                if (_ascending)
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderBy(x => x.TotalUnitsBought).ToList<Player>();
                }
                else
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.TotalUnitsBought).ToList<Player>();
                }
                break;
            // Sorting by ratio depends on the ratio values written in the loop above, which is why
            // that loop runs before the switch.
            case "Units ratio":
                if (_ascending)
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderBy(x => x.ratio).ToList<Player>();
                }
                else
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.ratio).ToList<Player>();
                }
                break;
            case "Money spent":
                if (_ascending)
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderBy(x => x.TotalMoneySpent).ToList<Player>();
                }
                else
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.TotalMoneySpent).ToList<Player>();
                }
                break;
            case "Money earned":
                if (_ascending)
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderBy(x => x.TotalMoneyEarned).ToList<Player>();
                }
                else
                {
                    orderedList = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.TotalMoneyEarned).ToList<Player>();
                }
                break;

            default:

                break;
        }

        // GetComponentsInChildren(true) returns the parent itself and inactive descendants, so the
        // parent is skipped and every nested descendant is destroyed. Unity defers Destroy until
        // the end of the frame, so the old rows still exist while the new ones are created below.
        foreach (var item in endOfScenarioParent.GetComponentsInChildren<Transform>(true))
        {
            if (item != this.endOfScenarioParent)
            {
                Destroy(item.gameObject);
            }
        }

        foreach (Player player in orderedList)
        {
            // Rows are parented in orderedList order, so their sibling order follows the chosen
            // sort.
            GameObject go = Instantiate(endOfScenarioPrefab, this.endOfScenarioParent);

            // Each cell is found by the exact name of a descendant GameObject. A prefab child
            // whose name matches no case keeps its prefab text.
            foreach (var item in go.GetComponentsInChildren<Transform>(true))
            {
                if (item.name == "Country")
                {
                    item.GetComponent<TextMeshProUGUI>().text = StaticClass.GetLocalizedCountry(player.Country);
                }
                if (item.name == "Units destroyed")
                {
                    item.GetComponent<TextMeshProUGUI>().text = player.TotalUnitsDestroyed.ToString();
                    // Colours are set only for positive values; a zero keeps the prefab's own
                    // colour.
                    if (player.TotalUnitsDestroyed > 0)
                    {
                        item.GetComponent<TextMeshProUGUI>().color = MainMenu.greenColor;
                    }
                }
                if (item.name == "Units lost")
                {
                    item.GetComponent<TextMeshProUGUI>().text = player.TotalUnitsLost.ToString();
                    if (player.TotalUnitsLost > 0)
                    {
                        item.GetComponent<TextMeshProUGUI>().color = MainMenu.redColor;
                    }
                }
                if (item.name == "Units built")
                {
                    item.GetComponent<TextMeshProUGUI>().text = player.TotalUnitsBought.ToString();
                    if (player.TotalUnitsBought > 0)
                    {
                        item.GetComponent<TextMeshProUGUI>().color = MainMenu.yellowColor;
                    }
                }
                if (item.name == "Units ratio")
                {
                    item.GetComponent<TextMeshProUGUI>().text = player.ratio.ToString();
                    // Ratio colour: 1 or above is green, exactly 0 is grey, and anything else is
                    // red. For example, 0 destroyed gives 0 and grey, while 1 destroyed against 3
                    // lost gives about 0.33 and red.
                    if (player.ratio >= 1)
                    {
                        item.GetComponent<TextMeshProUGUI>().color = MainMenu.greenColor;
                    }
                    else if (player.ratio == 0)
                    {
                        item.GetComponent<TextMeshProUGUI>().color = MainMenu.greyColor;
                    }
                    else if (player.ratio < 1)
                    {
                        item.GetComponent<TextMeshProUGUI>().color = MainMenu.redColor;
                    }
                }
                if (item.name == "Money spent")
                {
                    item.GetComponent<TextMeshProUGUI>().text = player.TotalMoneySpent.ToString();
                    if (player.TotalMoneySpent > 0)
                    {
                        item.GetComponent<TextMeshProUGUI>().color = MainMenu.redColor;
                    }
                }
                if (item.name == "Money earned")
                {
                    item.GetComponent<TextMeshProUGUI>().text = player.TotalMoneyEarned.ToString();
                    if (player.TotalMoneyEarned > 0)
                    {
                        item.GetComponent<TextMeshProUGUI>().color = MainMenu.greenColor;
                    }
                }
            }
        }

        // Flipped after the table is built so the next call with the same filter sorts the other
        // way.
        _ascending = !_ascending;
    }

    /// <summary>
    /// Lets the player keep playing after the end screen. It hides the end panel and pause image,
    /// restores normal time, and clears MapGO.isOver. It also resets _hasStartedEndOfScenario so
    /// EndOfScenario can run again when the game ends a second time.
    /// </summary>
    public void ContinuePlayingGameAfterEnd()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameData.GetInstance().gameFinishedButContinue = true;
        this.end_Panel.SetActive(false);
        this.pause_image.gameObject.SetActive(false);
        Time.timeScale = 1f;
        MapGO.isOver = false;
        _hasStartedEndOfScenario = false;
    }

    /// <summary>
    /// Shows the end-of-scenario panel once per ending. It fills the statistics table, time played
    /// and outcome text, awards campaign XP and rank on victory, sets up the next-scenario buttons,
    /// and records the map as completed for the human player's side.
    /// </summary>
    void EndOfScenario()
    {
        // Re-entry guard, set before any other work so that repeated calls during the same ending
        // do nothing.
        if (_hasStartedEndOfScenario)
        {
            return;
        }
        _hasStartedEndOfScenario = true;

        this.end_Panel.SetActive(true);
        this.mainMenu_Button.SetActive(true);
        // Continue is offered only in local games that are neither realtime multiplayer, online
        // nor campaign.
        this.continue_Button.SetActive(!StaticClass.IsRealtimeMultiplayer() && !GameData.GetInstance().map.IsOnlineGame && !GameData.GetInstance().map.IsCampaign);
        this.nextScenarioChoice1_Button.gameObject.SetActive(false);
        this.nextScenarioChoice2_Button.gameObject.SetActive(false);

        // The empty filter falls into the default branch, giving an ascending-by-country table.
        GenerateEndOfGameStatistics("");

        this.end_Panel.GetComponent<Animator>().Play("SmoothTransitionToEndPanel");

        //save time played for the scenario (even if the scenario is not over)
        GameData.GetInstance().map.timePlayed = GameData.GetInstance().map.timePlayed + MapGO.timeElapsedSinceGameStarted.ElapsedMilliseconds;
        // The stored total and the stopwatch reading are both milliseconds. Days are folded into
        // hours, so 93,784,000 ms (1 day 2 h 3 min 4 s) shows as "26h 03min 04s".
        TimeSpan t = TimeSpan.FromMilliseconds((double)GameData.GetInstance().map.timePlayed);
        int totalHoursPlayed = t.Days * 24 + t.Hours;
        string answer;
        // Shorter durations drop the larger units, for example "05min 09s" or "09 seconds";
        // milliseconds are never shown.
        if (totalHoursPlayed > 0)
        {
            answer = string.Format("{0}h {1:D2}min {2:D2}s", totalHoursPlayed, t.Minutes, t.Seconds);
        }
        else if (t.Minutes > 0)
        {
            answer = string.Format("{0:D2}min {1:D2}s", t.Minutes, t.Seconds);
        }
        else
        {
            answer = string.Format("{0:D2} seconds", t.Seconds);
        }
        this.timePlayed_Text.text = LocalizationManager.Translate("txt-time complete scenario") + answer + " (" + GameData.GetInstance().map.turnCount.ToString() + " " + LocalizationManager.Translate("txt-turns") + ")";

        // Turn-based online games also go through EndOfGameMultiplayer; realtime multiplayer is
        // excluded here.
        if (GameData.GetInstance().map.IsOnlineGame && !StaticClass.IsRealtimeMultiplayer())
        {
            EndOfGameMultiplayer();
        }
        //end of the scenario

        if (matchResult == EndGameResults.VICTORY)
        {
            // The original campaign country's player is used later only in the campaign branch,
            // for the faction match on objectives and for the rank and XP summary lines.
            Player origPlayer;
            GameData.GetInstance().FindPlayerByCountry(GameData.GetInstance().map.OriginalCampaignCountry, out origPlayer);

            CheckAchievements();

            // The "Won games" stat counts only online or realtime multiplayer wins.
            if (GameData.GetInstance().map.IsOnlineGame || StaticClass.IsRealtimeMultiplayer())
            {
                SteamManager.instance.AddPlayerStat("Won games", 1);
            }

            this.victoryDefeat_Text.text = LocalizationManager.Translate("txt-victory");
            string victoryText = string.Empty;
            // Victory text priority is the human player, then the current player, then the map's
            // own text when the chosen one is null or empty.
            if (Turns.humanPlayer != null)
            {
                victoryText = Turns.humanPlayer.ScenarioVictoryText;
            }
            else if (Turns.currPlayer != null)
            {
                victoryText = Turns.currPlayer.ScenarioVictoryText;
            }
            //fallback in case the human player is still null
            if (string.IsNullOrEmpty(victoryText))
            {
                victoryText = GameData.GetInstance().map.ScenarioVictoryText;
            }
            this.endOfScenario_Text.text = victoryText;

            if (GameData.GetInstance().map.IsCampaign)
            {
                // Counts secondary-objective VPs owned by any player sharing the original campaign
                // player's faction. Each one grants XPperSecondaryVP to the matching human player,
                // so 2 VPs at 5 XP each gives +10 XP and the summary shows 10.
                int nrOfMatchingVPs = 0;
                foreach (TileGO VP in MapGO.listOfAllVps)
                {
                    if (VP.tile.SecondaryObjective && VP.tile.ownerPlayer.Faction == origPlayer.Faction)
                    {
                        nrOfMatchingVPs++;

                        foreach (Player player in GameData.GetInstance().listOfPlayers)
                        {
                            if (player.IsComputer == false && GameData.GetInstance().map.OriginalCampaignCountry == player.Country)
                            {
                                player.XP = player.XP + GameData.GetInstance().map.XPperSecondaryVP;
                            }
                        }
                    }
                }

                // A non-empty second next map means the campaign branches here, so the choice hint
                // is added.
                if (GameData.GetInstance().map.NextMap2 != "")
                {
                    this.endOfScenario_Text.text += "\n" + LocalizationManager.Translate("txt-choice campaign");
                }

                this.endOfScenario_Text.text += "\n \n ---------------------------------------------------------------------------------------------- \n";

                if (nrOfMatchingVPs > 0)
                {
                    this.endOfScenario_Text.text += LocalizationManager.Translate("txt-you captured") + nrOfMatchingVPs.ToString() + LocalizationManager.Translate("txt-X secondary objectives") + (GameData.GetInstance().map.XPperSecondaryVP * nrOfMatchingVPs).ToString() + " " + LocalizationManager.Translate("txt-xp");
                }

                //check for the 'whole army' uppercut
                bool isOK = false;
                // No-loss bonus of +10 XP. isOK records whether any matching human player
                // qualified, so the text line is appended once.
                foreach (Player player in GameData.GetInstance().listOfPlayers)
                {
                    if (player.IsComputer == false && GameData.GetInstance().map.OriginalCampaignCountry == player.Country)
                    {
                        if (player.TotalUnitsLost == 0)
                        {
                            player.XP = player.XP + 10;
                            isOK = true;
                        }
                    }
                }
                if (isOK == true)
                {
                    this.endOfScenario_Text.text += "\n" + LocalizationManager.Translate("txt-no units loss");
                }

                //check for the 'lost less than 5 units' uppercut
                isOK = false;
                // Losing 5 or fewer units gives +5 XP. This stacks with the bonus above, so a
                // flawless win earns 15 XP from the two checks.
                foreach (Player player in GameData.GetInstance().listOfPlayers)
                {
                    if (player.IsComputer == false && GameData.GetInstance().map.OriginalCampaignCountry == player.Country)
                    {
                        if (player.TotalUnitsLost <= 5)
                        {
                            player.XP = player.XP + 5;
                            isOK = true;
                        }
                    }
                }
                if (isOK == true)
                {
                    this.endOfScenario_Text.text += "\n" + LocalizationManager.Translate("txt-lost 5 units or less");
                }

                //check for the 'difficulty level' uppercut
                isOK = false;
                // Difficulty 3 adds 5 XP and difficulty 4 adds 10 XP. The text line appears for
                // any level of 3 or above when a matching human player exists.
                if (PlayerSettings.GetInstance().DifficultyLevel >= 3)
                {
                    foreach (Player player in GameData.GetInstance().listOfPlayers)
                    {
                        if (player.IsComputer == false && GameData.GetInstance().map.OriginalCampaignCountry == player.Country)
                        {
                            isOK = true;
                            if (PlayerSettings.GetInstance().DifficultyLevel == 3)
                            {
                                player.XP = player.XP + 5;
                            }
                            else if (PlayerSettings.GetInstance().DifficultyLevel == 4)
                            {
                                player.XP = player.XP + 10;
                            }
                        }
                    }
                }
                if (isOK == true)
                {
                    this.endOfScenario_Text.text += "\n" + LocalizationManager.Translate("txt-won in hard");
                }

                //check for the 'that was fast' uppercut
                isOK = false;
                // Winning within 30 turns (turnCount ≤ 30) adds 5 XP.
                if (GameData.GetInstance().map.turnCount <= 30)
                {
                    foreach (Player player in GameData.GetInstance().listOfPlayers)
                    {
                        if (player.IsComputer == false && GameData.GetInstance().map.OriginalCampaignCountry == player.Country)
                        {
                            player.XP = player.XP + 5;
                            isOK = true;
                        }
                    }
                }
                if (isOK == true)
                {
                    this.endOfScenario_Text.text += "\n" + LocalizationManager.Translate("txt-won in under 30 turns");
                }

                //compute the new 'rank' and add xp to player['s country
                int maxRank = 20;
                // Integer division of 250 by 19 drops the fraction, so each rank costs a fixed
                // whole step.
                int newRankBaseXPRequirement = 250 / (maxRank - 1); //for a 250 xp campaign, "20" ranks, every 13 xp points you get a new rank
                foreach (Player player in GameData.GetInstance().listOfPlayers)
                {
                    if (player.IsComputer == false && GameData.GetInstance().map.OriginalCampaignCountry == player.Country)
                    {
                        // The base scenario XP is added after every bonus, so the rank computed
                        // next reflects all XP earned this scenario.
                        player.XP = player.XP + GameData.GetInstance().map.XPPerScenario;

                        // j is the rank and i is the XP threshold where that rank began; each loop
                        // step climbs one rank. Trace with 40 XP: thresholds 13, 26 and 39 are
                        // passed and 52 is not, giving rank 4 with 52 needed for the next rank. At
                        // the cap the loop stops at j = 20 with i = 247, so the next-rank value
                        // shown is 260.
                        int j = 1;
                        int increment = newRankBaseXPRequirement;
                        int i = 0;
                        while (player.XP >= i + increment && j < maxRank)
                        {
                            i += increment;
                            j++;
                            increment = newRankBaseXPRequirement;
                        }
                        player.XPNeededForNextRank = i + increment;
                        // The loop already keeps j between 1 and maxRank; the clamp also enforces
                        // that range on the stored rank.
                        player.Rank = Mathf.Clamp(j, 1, maxRank);
                    }
                }
                this.endOfScenario_Text.text += "\n" + LocalizationManager.Translate("txt-scenario completion") + GameData.GetInstance().map.XPPerScenario.ToString() + " " + LocalizationManager.Translate("txt-xp");

                // The summary lines read origPlayer, not the loop variable that was updated above.
                this.endOfScenario_Text.text += "\n\n" + LocalizationManager.Translate("txt-commander rank overview") + origPlayer.Rank.ToString();
                this.endOfScenario_Text.text += "\n" + LocalizationManager.Translate("txt-commander xp overview") + origPlayer.XP.ToString() + " " + LocalizationManager.Translate("txt-xp");
                this.endOfScenario_Text.text += "\n" + LocalizationManager.Translate("txt-next rank progress") + origPlayer.XP.ToString() + " / " + origPlayer.XPNeededForNextRank.ToString() + " " + LocalizationManager.Translate("txt-xp");
                //ToolTip to remind players how to use campaign core units
                if (PlayerSettings.GetInstance().ShowTooltips == true)
                {
                    this.endOfScenario_Text.text += "\n\n" + LocalizationManager.Translate("txt-campaign core units tip");
                }
                // All four next-map fields being empty marks the last scenario of the campaign.
                if (GameData.GetInstance().map.NextMap == "" && GameData.GetInstance().map.NextMap2 == "" && GameData.GetInstance().map.NextMapDefeat == "" && GameData.GetInstance().map.NextMap2Defeat == "")
                {
                    this.endOfScenario_Text.text += "\n\n" + LocalizationManager.Translate("txt-final campaign scenario");
                }
            }
        }
        else
        {
            // The defeat branch uses the same text fallback order as victory but awards no XP.
            this.victoryDefeat_Text.text = LocalizationManager.Translate("txt-defeat");
            string defeatText = string.Empty;
            if (Turns.humanPlayer != null)
            {
                defeatText = Turns.humanPlayer.ScenarioDefeatText;
            }
            else if (Turns.currPlayer != null)
            {
                defeatText = Turns.currPlayer.ScenarioDefeatText;
            }
            //fallback in case the human player is still null
            if (string.IsNullOrEmpty(defeatText))
            {
                defeatText = GameData.GetInstance().map.ScenarioDefeatText;
            }
            this.endOfScenario_Text.text = defeatText;

            // The "Lost games" stat counts only online or realtime multiplayer defeats.
            if (GameData.GetInstance().map.IsOnlineGame || StaticClass.IsRealtimeMultiplayer())
            {
                SteamManager.instance.AddPlayerStat("Lost games", 1);
            }
        }

        // Runs for both outcomes; the method returns at once for non-campaign maps, so the buttons
        // hidden above stay hidden.
        ManageNextScenarioButtons();

        //achievement, we completed the map
        string mapName = GameData.GetInstance().map.FileName;
        // Completed maps are stored per file name as a string of faction tags, with "Communists"
        // counted as "Allies". Only human victories in games that are not AI-only are recorded.
        // The Contains check stops a tag from being appended twice, so an Axis win followed by an
        // Allies win stores "AxisAllies".
        if (!MapGO.IsAIOnly && matchResult == EndGameResults.VICTORY && Turns.humanPlayer != null && !string.IsNullOrEmpty(mapName))
        {
            if (PlayerSettings.GetInstance().CompletedScenarioz.ContainsKey(mapName))
            {
                if (Turns.humanPlayer.Faction == "Axis")
                {
                    if (!PlayerSettings.GetInstance().CompletedScenarioz[mapName].Contains("Axis"))
                    {
                        PlayerSettings.GetInstance().CompletedScenarioz[mapName] += "Axis";
                    }
                }
                else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
                {
                    if (!PlayerSettings.GetInstance().CompletedScenarioz[mapName].Contains("Allies"))
                    {
                        PlayerSettings.GetInstance().CompletedScenarioz[mapName] += "Allies";
                    }
                }
            }
            else
            {
                if (Turns.humanPlayer.Faction == "Axis")
                {
                    PlayerSettings.GetInstance().CompletedScenarioz.Add(mapName, "Axis");
                }
                else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
                {
                    PlayerSettings.GetInstance().CompletedScenarioz.Add(mapName, "Allies");
                }
            }
        }
        //end of achievement

        SteamManager.SetRichPresenceStatus(SteamStatuses.END_GAME_STATISTICS);
    }

    /// <summary>
    /// For campaign maps, shows up to two next-scenario buttons. Victory uses NextMap and NextMap2,
    /// defeat uses NextMapDefeat and NextMap2Defeat. Each non-blank name gets a click listener, a
    /// label showing the raw map name, and an active button.
    /// </summary>
    void ManageNextScenarioButtons()
    {
        if (!GameData.GetInstance().map.IsCampaign)
        {
            return;
        }

        if (matchResult == EndGameResults.VICTORY)
        {
            if (!string.IsNullOrWhiteSpace(GameData.GetInstance().map.NextMap))
            {
                // The lambda reads the map field when the button is clicked, not when the listener
                // is added, so it uses whatever map GameData holds at that moment.
                this.nextScenarioChoice1_Button.onClick.AddListener(() => this.LoadNextScenario(GameData.GetInstance().map.NextMap));
                this.nextScenarioChoice1_Button.GetComponentInChildren<TextMeshProUGUI>().text = GameData.GetInstance().map.NextMap;
                this.nextScenarioChoice1_Button.gameObject.SetActive(true);
            }

            if (!string.IsNullOrWhiteSpace(GameData.GetInstance().map.NextMap2))
            {
                this.nextScenarioChoice2_Button.onClick.AddListener(() => this.LoadNextScenario(GameData.GetInstance().map.NextMap2));
                this.nextScenarioChoice2_Button.GetComponentInChildren<TextMeshProUGUI>().text = GameData.GetInstance().map.NextMap2;
                this.nextScenarioChoice2_Button.gameObject.SetActive(true);
            }
        }
        else
        {
            if (!string.IsNullOrWhiteSpace(GameData.GetInstance().map.NextMapDefeat))
            {
                this.nextScenarioChoice1_Button.onClick.AddListener(() => this.LoadNextScenario(GameData.GetInstance().map.NextMapDefeat));
                this.nextScenarioChoice1_Button.GetComponentInChildren<TextMeshProUGUI>().text = GameData.GetInstance().map.NextMapDefeat;
                this.nextScenarioChoice1_Button.gameObject.SetActive(true);
            }

            if (!string.IsNullOrWhiteSpace(GameData.GetInstance().map.NextMap2Defeat))
            {
                this.nextScenarioChoice2_Button.onClick.AddListener(() => this.LoadNextScenario(GameData.GetInstance().map.NextMap2Defeat));
                this.nextScenarioChoice2_Button.GetComponentInChildren<TextMeshProUGUI>().text = GameData.GetInstance().map.NextMap2Defeat;
                this.nextScenarioChoice2_Button.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Carries the human players into the next campaign scenario. Their units are marked as reserve
    /// and passed through NextScenario, their running totals are zeroed, and they are stored in
    /// MainMenu.listOfPlayersToBeSavedBetweenCampaign. The method then finds the map file by name,
    /// loads it, clears the turn references and reloads the scene. A load failure shows the
    /// exception message and stops the search.
    /// </summary>
    void LoadNextScenario(string p_campaignScenarioName)
    {
        MainMenu.isLoadedGame = false;
        MainMenu.listOfPlayersToBeSavedBetweenCampaign = new List<Player>();
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (player.IsComputer == false)
            {
                foreach (Unit unit in player.ListOfUnits)
                {
                    unit.IsReserve = true;
                    unit.NextScenario();
                }
                player.TotalMoneyEarned = 0;
                player.TotalMoneySpent = 0;
                player.TotalUnitsBought = 0;
                player.TotalUnitsDestroyed = 0;
                player.TotalUnitsLost = 0;
                MainMenu.listOfPlayersToBeSavedBetweenCampaign.Add(player);
            }
        }

        // Saved before Load so the official branch can write it back onto the newly loaded map.
        string storeOriginalCampaignCountry = GameData.GetInstance().map.OriginalCampaignCountry;

        if (GameData.GetInstance().map.IsOfficial)
        {
            foreach (FileInfo fileInfo in MainMenu.listOfAllCampaigns)
            {
                if (Path.GetFileNameWithoutExtension(fileInfo.FullName) == p_campaignScenarioName)
                {
                    // Official campaign files may share a scenario name across countries, so the
                    // full path must also contain the original campaign country or the human
                    // player's country.
                    if ((GameData.GetInstance().map.OriginalCampaignCountry != null && fileInfo.FullName.Contains(GameData.GetInstance().map.OriginalCampaignCountry)) || fileInfo.FullName.Contains(Turns.humanPlayer.Country))
                    {
                        try
                        {
                            GameData.GetInstance().Load(fileInfo.FullName);
                            GameData.GetInstance().map.OriginalCampaignCountry = storeOriginalCampaignCountry;
                            MainMenu.selectedMap = fileInfo;
                            MapGO.INeedToMakeABackupOfTheCampaign = true;
                            Turns.currPlayer = null;
                            Turns.humanPlayer = null;
                            // Unity completes LoadScene in a later frame, so the code after this
                            // loop still runs, on the newly loaded GameData.
                            SceneManager.LoadScene("Game");
                            break;
                        }
                        catch (Exception ex)
                        {
                            ShowMessage(ex.Message, 2f);
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // Non-official maps are looked up in the quick-game list instead, and the active scene
            // is reloaded by its own name.
            foreach (FileInfo fileInfo in MainMenu.listOfAllMapsQuickGame)
            {
                if (Path.GetFileNameWithoutExtension(fileInfo.FullName) == p_campaignScenarioName)
                {
                    try
                    {
                        GameData.GetInstance().Load(fileInfo.FullName);
                        MainMenu.selectedMap = fileInfo;
                        MapGO.INeedToMakeABackupOfTheCampaign = true;
                        Turns.currPlayer = null;
                        Turns.humanPlayer = null;
                        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                    }
                    catch (Exception ex)
                    {
                        ShowMessage(ex.Message, 2f);
                    }
                    break;
                }
            }
        }

        //make sure the computer AI has enough initial $, this is in case the player decides to take the 'easy' path, then the computer can have extra money
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            // Raises each computer player's IncomeModifier to at least a difficulty-based floor:
            // level 1 to 5, level 2 to 10, level 3 to 20 and level 4 to 30. Higher existing values
            // are kept. When no file matched, this acts on the players still loaded.
            if (player.IsComputer == true)
            {
                if (PlayerSettings.GetInstance().DifficultyLevel == 1 && player.IncomeModifier < 5)
                {
                    player.IncomeModifier = 5;
                }
                else if (PlayerSettings.GetInstance().DifficultyLevel == 2 && player.IncomeModifier < 10)
                {
                    player.IncomeModifier = 10;
                }
                else if (PlayerSettings.GetInstance().DifficultyLevel == 3 && player.IncomeModifier < 20)
                {
                    player.IncomeModifier = 20;
                }
                else if (PlayerSettings.GetInstance().DifficultyLevel == 4 && player.IncomeModifier < 30)
                {
                    player.IncomeModifier = 30;
                }
            }
        }
    }

    /// <summary>
    /// Toggles the in-game menu with a click sound. An open menu is always closed; opening requires
    /// every other panel to be closed.
    /// </summary>
    public void ManageInGameMenu()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (this.inGameMenu_Panel.activeSelf == true)
        {
            DisableInGameMenu();
            return;
        }

        // Any open panel, the tiles manager or an active confirmation window blocks the menu from
        // opening.
        if (!this.stats_Panel.gameObject.activeSelf && !this.saveLoad_Panel.activeSelf && !this.sound_Panel.activeSelf && !this.store_Panel.activeSelf && !this.diplomacy_panel.activeSelf && !this.chat_panel.activeSelf && !this.techTree_panel.activeSelf && !this.reservePanel.activeSelf && !this.previousTurnSummary_panel.activeSelf && !this.OOB_panel.activeSelf && !this.Policies_panel.activeSelf && !MapGO.instance.startScenario_Panel.activeSelf && !TilesManagerGO.isOpen && StaticClass.activeConfirmationWindow == null)
        {
            EnableInGameMenu();
        }
    }

    /// <summary>
    /// The pause image coroutine starts only when the image is hidden. Time is frozen only outside
    /// realtime multiplayer, so those matches keep running behind the menu.
    /// </summary>
    void EnableInGameMenu()
    {
        if (!this.pause_image.gameObject.activeSelf)
        {
            StartCoroutine(ShowHidePausePanel());
        }
        isUIOpen = true;
        this.inGameMenu_Panel.SetActive(true);
        this.sound_Panel.SetActive(true);

        //disable 'pause' in multiplayer matches
        if (!StaticClass.IsRealtimeMultiplayer())
        {
            Time.timeScale = 0;
        }
    }

    /// <summary>
    /// The diplomacy panel is closed as well. Time scale is restored to 1 in every mode, including
    /// when it was never paused.
    /// </summary>
    void DisableInGameMenu()
    {
        if (this.pause_image.gameObject.activeSelf)
        {
            StartCoroutine(ShowHidePausePanel());
        }
        isUIOpen = false;
        this.inGameMenu_Panel.SetActive(false);
        this.sound_Panel.SetActive(false);
        this.diplomacy_panel.SetActive(false);

        Time.timeScale = 1f;
    }

    //called by button
    public void OpenUpgradePanel_Button()
    {
        // Ignored during computer turns.
        if(Turns.currPlayer.IsComputer == true)
        {
            return;
        }

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // An upgrade needs a selected unit on the map; without one an error message is shown
        // instead.
        if(MapGO.selectedUnitGO == null)
        {
            ShowMessage(LocalizationManager.Translate("error-select unit first"), 2f);
            return;
        }
        this.store_Panel.GetComponent<StoreGO>().OpenPanelInUpgradeMode(MapGO.selectedUnitGO.unit);
    }

    //same as above but when the player is selecting the capabilities of a unit in towns on the map
    public void OpenUpgradePanel(Unit p_unit)
    {
        // Same computer-turn guard. There is no click sound or selection check because the unit is
        // passed in directly.
        if (Turns.currPlayer.IsComputer == true)
        {
            return;
        }
        this.store_Panel.GetComponent<StoreGO>().OpenPanelInUpgradeMode(p_unit);
    }
}
