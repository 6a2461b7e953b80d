/*
 * Runs the diplomacy panel. It lists every player in a row of slots and turns the buttons on those
 * rows into faction changes, alliance invitations, war declarations, peace deals, kicks, money
 * transfers and human/AI swaps for the player whose turn it is. Several actions work in two steps.
 * A public handler checks the rules, computes a price and stores the target and amount in private
 * fields, then opens a confirmation window whose callback reads those fields, moves the money and
 * changes relations. After a relation change the code rebuilds fog of war and calls
 * RefreshDiplomacy so the rows show the new state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class DiplomacyGO : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several DiplomacyGO objects exist, the last one to wake is the one
    /// reached through this field.
    /// </summary>
    public static DiplomacyGO instance;

    public GameObject diplomacyTooltip;

    // Diplomacy
    public Transform parent;
    public DiplomacySlotGO diplomacySlotPrefab;
    /// <summary>
    /// Row objects created by RefreshDiplomacy, indexed in the same order as GameData's
    /// listOfPlayers. The list only grows, and its rows are reused on every refresh.
    /// </summary>
    private List<DiplomacySlotGO> _diplomacySlotsGO;

    // Create faction panel
    public GameObject createFactionPanel;
    public TMP_InputField factionNameInputfield;

    [Header("Tooltip")]
    public TextMeshProUGUI tooltip_country_text;
    public Transform tooltip_atWar_parent;
    public Transform tooltip_alliances_parent;
    public Transform tooltip_truces_parent;
    public GameObject tooltipCountryPrefab;
    public Button createFaction_button;

    // Money transfer
    private int _moneyNeeded;
    /// <summary>
    /// _targetPlayer and _moneyNeeded carry the pending deal from the handler that opens a
    /// confirmation window to the callback that runs on confirm. The callbacks reset them
    /// afterwards, and OnDisable clears them when the panel closes.
    /// </summary>
    private Player _targetPlayer;

    /// <summary>
    /// Handle to the confirmation window opened by the war, peace and alliance handlers. It is kept
    /// so OnDisable can destroy the window, and no callback can fire after the pending target has
    /// been cleared.
    /// </summary>
    private GameObject _confirmationWindow;

    /// <summary>
    /// Faction name and price chosen in CreateFaction and read back by ConfirmJoinFaction.
    /// </summary>
    private string _factionTarget;
    private int _factionChangeCost;

    private void Awake()
    {
        instance = this;
        // Created in Awake because OnEnable calls RefreshDiplomacy, which indexes this list, and
        // Awake runs first.
        _diplomacySlotsGO = new List<DiplomacySlotGO>();
    }

    private void Start()
    {
        // The button that opens the create-faction panel is hidden on campaign maps.
        createFaction_button.gameObject.SetActive(!GameData.GetInstance().map.IsCampaign);
    }

    private void OnEnable()
    {
        // Rows are rebuilt every time the panel opens, so relations changed elsewhere since the
        // last opening show up.
        RefreshDiplomacy();
        SteamManager.SetRichPresenceStatus(SteamStatuses.DIPLOMACY);
        UIManager.instance.HandleMenuStacking(gameObject);
    }

    private void OnDisable()
    {
        // Forgets any pending deal and destroys its confirmation window, so a confirm click cannot
        // act on a panel that has been closed.
        _moneyNeeded = 0;
        _targetPlayer = null;
        diplomacyTooltip.SetActive(false);
        Destroy(_confirmationWindow);
        SteamManager.SetRichPresenceStatus(SteamStatuses.DEFAULT);
    }

    public void ClosePanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        gameObject.SetActive(false);
    }

    public void TransferVP_Button()
    {
        // Closes the diplomacy panel before opening the tile manager panel in its place.
        ClosePanel();
        TilesManagerGO.instance.EnableTilesManagerPanel();
    }

    public void ManageCreateFactionPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Toggles the panel. ConfirmJoinFaction also calls this to close the panel after a
        // successful change.
        createFactionPanel.SetActive(!createFactionPanel.activeSelf);
    }

    public void CreateFaction()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Rejects an empty or whitespace-only name. This also guarantees at least one character
        // for the Substring calls below.
        if (string.IsNullOrWhiteSpace(factionNameInputfield.text) || string.IsNullOrEmpty(factionNameInputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty faction"));
            return;
        }
        // Typing the faction the player is already in is rejected with the same message.
        if (factionNameInputfield.text == Turns.currPlayer.Faction)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty faction"));
            return;
        }

        _factionTarget = factionNameInputfield.text;
        // Normalizes case to an initial capital and a lowercase rest, so "aXIS" becomes "Axis",
        // the form the faction keys and comparisons below use.
        _factionTarget = _factionTarget.Substring(0, 1).ToUpper() + _factionTarget.Substring(1).ToLower();
        // Scans at most 100 entries of the active locale. When the translated text of one of the
        // four faction keys contains the typed name, ignoring case, the key itself replaces the
        // name, so a name typed in the player's language maps to the internal faction name. If
        // nothing matches, the typed name itself becomes the faction.
        int nbLocaleLoop = 0;
        // for when we check for ALLIES or AXIS or COMMUNIST
        foreach (KeyValuePair<string, string> _localeInfo in LocalizationManager.activeLocale.keyValuePairs)
        {
            nbLocaleLoop++;
            //check if its ALLIES or AXIS or COMMUNIST
            if (_localeInfo.Key == "Axis" || _localeInfo.Key == "Allies" || _localeInfo.Key == "Communists" || _localeInfo.Key == "Neutral")
            {
                // if the name we put match one of the faction, just put in the text the name of the faction coding style for further checks
                if (_localeInfo.Value.ToLower().Contains(_factionTarget.ToLower()))
                {
                    _factionTarget = _localeInfo.Key;
                    break;
                }
            }
            if (nbLocaleLoop >= 100)
                break;
        }

        // Only a Neutral player may join a faction other than Neutral, and a player already in a
        // faction may only go back to Neutral. For example, an Axis player typing "Allies" is
        // refused, while one typing "neutral" passes.
        if ((Turns.currPlayer.Faction.ToLower() != "neutral" && factionNameInputfield.text.ToLower() != "neutral" && _factionTarget != "Neutral"))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-need to be neutral"));
            return;
        }

        // The price is five times base income plus one base income per ongoing war. For example,
        // base income 100 with two wars costs 500 + 200 = 700. A player who is currently Neutral
        // pays nothing.
        _factionChangeCost = Turns.currPlayer.baseIncome * 5 + (Turns.currPlayer.PlayersAtWar.Count * Turns.currPlayer.baseIncome);
        if (Turns.currPlayer.Faction == "Neutral")
        {
            _factionChangeCost = 0;
        }
        // Money is only checked and taken in ConfirmJoinFaction, when the player confirms.
        StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-future cost") + _factionChangeCost.ToString() + LocalizationManager.Translate("info-diplomacy confirmation"), ConfirmJoinFaction);
    }

    private void ConfirmJoinFaction()
    {
        // Refuses the change when paying would leave a negative balance. Nothing is taken or
        // changed in that case.
        if (Turns.currPlayer.MoneyAmount - _factionChangeCost < 0)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-going to war not enough funds 2"));
            return;
        }
        Turns.currPlayer.RemoveMoney(_factionChangeCost, false);

        int compensation;
        // The price is split among the players at war with the current player using integer
        // division. For example, 700 over two wars pays 350 each, and 700 over three pays 233
        // each, with the remainder going to nobody. With no wars, or a free change, nothing is
        // paid out.
        if (Turns.currPlayer.PlayersAtWar.Count > 0)
        {
            compensation = _factionChangeCost / Turns.currPlayer.PlayersAtWar.Count;
        }
        else
        {
            compensation = 0;
        }

        if (compensation != 0)
        {
            foreach (Player p in GameData.GetInstance().listOfPlayers)
            {
                if (Turns.currPlayer.IsAtWarWith(p))
                {
                    p.AddMoney(compensation, true);
                    // The notification is built for the compensated player and records the sender
                    // and the amount.
                    Notification p_notif = new Notification(NotificationTypes.MONEY_TRANSFER_NEUTRALITY, p.Name);
                    p_notif.SenderName = Turns.currPlayer.Name;
                    p_notif.Amount = compensation;
                }
            }
        }

        // The faction changes only after the money moves, so compensation goes to the players the
        // current player was at war with before switching.
        Turns.currPlayer.ChangeFaction(_factionTarget, true, true);
        ManageCreateFactionPanel();

        RefreshDiplomacy();
        if (MapGO.selectedUnitGO != null)
        {
            MapGO.instance.UnselectUnit();
        }

        // Visibility is rebuilt from scratch. Detection sets are emptied and fog covers everything
        // before it is lifted around victory points, units and borders, so what is visible is
        // recomputed under the new relations.
        MapGO.radarDetections = new HashSet<TileGO>();
        MapGO.sonarDetections = new HashSet<TileGO>();
        MapGO.PlaceFogOfWarEverywhere();
        MapGO.RemoveFogOfWarAroundVictoryPoint();
        MapGO.RemoveFogOfWarAroundUnits();

        MapGO.RemoveBordersFOW();

        UIManager.instance.RefreshManpower();
        UIManager.instance.RefreshIncomePerTurnUI();

        // are we in store ?
        if (StoreGO.instance && StoreGO.instance.enabled)
        {
            StoreGO.instance.CloseStorePanel();
            StoreGO.instance.gameObject.SetActive(true);
        }
    }

    private void RefreshDiplomacy()
    {
        // Creates rows only for players beyond the existing row count. When there are as many rows
        // as players, or more, none are added.
        if (_diplomacySlotsGO.Count != (GameData.GetInstance().listOfPlayers.Count))
        {
            for (int i = _diplomacySlotsGO.Count; i < GameData.GetInstance().listOfPlayers.Count; i++)
            {
                DiplomacySlotGO _diplomyInstance = Instantiate(diplomacySlotPrefab, parent);
                _diplomacySlotsGO.Add(_diplomyInstance);
                // The instance is created under parent, and its scale is then set explicitly to
                // one.
                _diplomyInstance.transform.localScale = Vector3.one;
            }
        }
        for (int i = 0; i < GameData.GetInstance().listOfPlayers.Count; i++)
        {
            // The player and slot are copied into locals inside the loop, so each lambda below
            // captures its own row instead of the shared index i.
            Player CurrentPlayerInLoop = GameData.GetInstance().listOfPlayers[i];
            DiplomacySlotGO _diplomacySlotGO = _diplomacySlotsGO[i];
            // SetUpDiplomacySlot removes all listeners from these buttons, so it must run before
            // the AddListener calls. In the other order, each refresh would stack another copy of
            // every handler.
            _diplomacySlotsGO[i].SetUpDiplomacySlot(CurrentPlayerInLoop);
            _diplomacySlotsGO[i].sendMoney_button.onClick.AddListener(() => SendMoney(_diplomacySlotGO));
            _diplomacySlotsGO[i].kick_button.onClick.AddListener(() => KickFromFaction(_diplomacySlotGO));
            _diplomacySlotsGO[i].status_button.onClick.AddListener(() => ManageRelations(_diplomacySlotGO));
            _diplomacySlotsGO[i].inviteToAlliance_button.onClick.AddListener(() => InviteToAlliance(_diplomacySlotGO));
            _diplomacySlotsGO[i].swapPlayerConfiguration_button.onClick.AddListener(() => SwapPlayerConfiguration(CurrentPlayerInLoop));
        }
    }

    /// <summary>
    /// only works with hotseat multiplayer;
    /// human turn into ai turn and vice versa
    /// </summary>
    /// <param name="p_player"></param>
    private void SwapPlayerConfiguration(Player p_player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Flips between human and computer control and clears the player's local password.
        p_player.IsComputer = !p_player.IsComputer;
        p_player.LocalPassword = null;

        // Any manual swap breaks ironman. The message only appears if ironman was on, but the
        // violation flag is set and the mode turned off either way.
        if (GameData.GetInstance().IsIronManModeON(out _))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-ironman mode OFF"));
        }
        GameData.GetInstance().violatedIronmanRule = true;
        GameData.GetInstance().SetIronManMode(false);

        // human to ai
        if ((Turns.humanPlayer == p_player) && p_player.IsComputer)
        {
            Turns.humanPlayer = null;
        }

        // Recomputes whether only AI players remain, and picks humanPlayer. Once a player with
        // IsPlaying has been seen, each human from there on in list order overwrites humanPlayer,
        // so the last one wins. For example, the order [AI playing, human A, human B] ends with B.
        // If the only IsPlaying player comes after every human, humanPlayer is not reassigned
        // here.
        bool newAIOnly = true;
        bool humanInGame = false;
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            if (p.IsPlaying)
            {
                humanInGame = true;
            }
            if (!p.IsComputer)
            {
                newAIOnly = false;

                if (humanInGame)
                {
                    Turns.humanPlayer = p;
                }
            }
        }
        MapGO.IsAIOnly = newAIOnly;
        // Rows are refreshed so the swapped player's human/AI icon updates.
        RefreshDiplomacy();
    }

    public void InviteToAlliance(DiplomacySlotGO p_diplomacySlotGO)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // A Neutral player has no faction to invite anyone into.
        if (Turns.currPlayer.Faction == "Neutral")
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-invite to alliance while neutral"));
            return;
        }
        foreach (Player p_player in GameData.GetInstance().listOfPlayers)
        {
            // Rows are matched to players by name.
            if (p_player.Name == p_diplomacySlotGO.player.Name)
            {
                // Human targets get an invitation instead of a paid transfer. Only one
                // ALLIANCE_INVITATION from the current player may be on the map at a time,
                // whatever its recipient.
                if (!p_player.IsComputer)
                {
                    foreach (Notification p_Notifs in GameData.GetInstance().map.Notifications)
                    {
                        if (p_Notifs.Type == NotificationTypes.ALLIANCE_INVITATION && p_Notifs.SenderName == Turns.currPlayer.Name)
                        {
                            UIManager.ShowMessage(LocalizationManager.Translate("info-alliance proposition already sent"));
                            return;
                        }
                    }

                    // The notification is created for the target with the current player as
                    // sender, and the method returns without charging anything.
                    Notification p_newNotif = new Notification(NotificationTypes.ALLIANCE_INVITATION, p_player.Name);
                    p_newNotif.SenderName = Turns.currPlayer.Name;
                    UIManager.ShowMessage(LocalizationManager.Translate("info-faction invitation sent"));
                    return;
                }

                // Only computer targets reach this point, and those whose country is Neutral
                // cannot be invited.
                if (p_player.Country == "Neutral")
                {
                    UIManager.ShowMessage(LocalizationManager.Translate("error-invite alliance"));
                    return;
                }

                // Sums the positive per-turn money of victory-point tiles owned, by name, by each
                // side. A target that owns none counts as vanquished and is refused.
                int incomePlayer = 0;
                int incomeTarget = 0;

                foreach (TileGO p_TileGO in MapGO.listOfAllVps)
                {
                    if (p_TileGO.tile.IsVictoryPoint && p_TileGO.tile.MoneyProductionPerTurn > 0)
                    {
                        if (p_TileGO.tile.OwnerName == Turns.currPlayer.Name)
                        {
                            incomePlayer += p_TileGO.tile.MoneyProductionPerTurn;
                        }
                        else if (p_TileGO.tile.OwnerName == p_player.Name)
                        {
                            incomeTarget += p_TileGO.tile.MoneyProductionPerTurn;
                        }
                    }
                }

                if (incomeTarget == 0)
                {
                    UIManager.ShowMessage(LocalizationManager.Translate("error-invite alliance vanquished"));
                    return;
                }

                // The base price is three times the two incomes combined. For example, target 10
                // and player 20 give 90. With historical focus that becomes 45 for a natural ally,
                // 450 if the target's ideology is Neutral, and 900 otherwise. Good_diplomats then
                // removes 30% rounded toward zero, so 90 becomes 63.
                int cost = (incomeTarget * 3 + incomePlayer * 3);

                if (PlayerSettings.GetInstance().ISHistoricalFocus)
                {
                    // if he is naturally allied he will more be more easy to ally
                    if (Turns.currPlayer.IsNaturalAllyOf(p_player))
                    {
                        // Halving goes through a float and truncates, so an odd price rounds down.
                        cost = (int)(cost / 2f);
                    }
                    else if (p_player.Ideology == "Neutral")
                    {
                        cost *= 5;
                    }
                    else
                    {
                        cost *= 10;
                    }
                }

                // difficulty - polcies
                if (Turns.currPlayer.HasActivePolicy(Policies.Type.Good_diplomats))
                {
                    cost -= (int)(cost * 0.3f);
                }


                // The deal is stored only if the player can pay now; confirming runs
                // InviteToAllianceConfirmation.
                if (Turns.currPlayer.MoneyAmount >= cost)
                {
                    _targetPlayer = p_player;
                    _moneyNeeded = cost;
                    _confirmationWindow = StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-confirmation invite cost") + _moneyNeeded.ToString(), InviteToAllianceConfirmation);
                }
                else
                {
                    UIManager.ShowMessage(LocalizationManager.Translate("error-not enough funds invite") + cost.ToString());
                }
            }
        }
    }

    private void InviteToAllianceConfirmation()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The price goes to the invited player, who then joins the current player's faction.
        Turns.currPlayer.RemoveMoney(_moneyNeeded, true);
        _targetPlayer.AddMoney(_moneyNeeded, true);
        _targetPlayer.ChangeFaction(Turns.currPlayer.Faction, true, true);
        // Each player in the same faction that the current player is allied with also gets an
        // alliance with the newcomer.
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            if (p.Faction == Turns.currPlayer.Faction && Turns.currPlayer.IsAlliedWith(p))
            {
                p.AddAllianceWith(_targetPlayer);
            }
        }
        // The relationship update for both players is sent over RPC. The pending deal is cleared
        // only after everything here has used it.
        Turns.instance.Execute_RPC("RPC_UpdateRelationShips", "O", Turns.currPlayer, _targetPlayer);
        SteamManager.UnlockAchievement("Strength in numbers");
        if (MapGO.selectedUnitGO != null)
        {
            MapGO.instance.UnselectUnit();
        }
        MapGO.radarDetections = new HashSet<TileGO>();
        MapGO.sonarDetections = new HashSet<TileGO>();
        MapGO.PlaceFogOfWarEverywhere();
        MapGO.RemoveFogOfWarAroundVictoryPoint();
        MapGO.RemoveFogOfWarAroundUnits();
        MapGO.RemoveBordersFOW();
        RefreshDiplomacy();

        _moneyNeeded = 0;
        _targetPlayer = null;
    }

    private void DeclareWarConfirmation()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Declare war"));
        // before war declaration, lets fix if player is neutral and the other player to war is already part of a team
        if (Turns.currPlayer.Faction == "Neutral")
        {
            if (Turns.currPlayer.Ideology == "Fascism" || Turns.currPlayer.Ideology == "National Socialism")
            {
                Turns.currPlayer.ChangeFaction("Axis", false, false);
            }
            else if (Turns.currPlayer.Ideology == "Democracy" || Turns.currPlayer.Ideology == "Neutral")
            {
                Turns.currPlayer.ChangeFaction("Allies", false, false);
            }
            else if (Turns.currPlayer.Ideology == "Communism")
            {
                Turns.currPlayer.ChangeFaction("Communists", false, false);
            }
            else
            {
                // if its a free world, take it's country to be its own faction
                Turns.currPlayer.ChangeFaction(Turns.currPlayer.Country, false, false);
            }
        }

        // Targets whose country is Neutral keep their faction.
        if (_targetPlayer.Country != "Neutral")
        {
            // A Neutral target is pushed into a faction too. If it shares a non-Neutral ideology
            // with an attacker in Axis, Allies or Communists, it gets a faction named after its
            // own country rather than joining the attacker's side.
            if (_targetPlayer.Faction == "Neutral")
            {
                bool SameFaction = false;
                if (_targetPlayer.Ideology == Turns.currPlayer.Ideology && _targetPlayer.Ideology != "Neutral")
                {

                    if (Turns.currPlayer.Faction == "Axis" || Turns.currPlayer.Faction == "Allies" || Turns.currPlayer.Faction == "Communists")
                    {
                        _targetPlayer.ChangeFaction(_targetPlayer.Country, true, true);
                        SameFaction = true;
                    }
                }
                // Otherwise the target joins the opposite side of an Axis or Allies attacker.
                // Against any other attacker, the target's own ideology decides using the same
                // table as above, and an unlisted ideology gives Axis or Allies at random.
                if (!SameFaction)
                {
                    if (Turns.currPlayer.Faction == "Axis")
                    {
                        _targetPlayer.ChangeFaction("Allies", false, false);
                    }
                    else if (Turns.currPlayer.Faction == "Allies")
                    {
                        _targetPlayer.ChangeFaction("Axis", false, false);
                    }
                    else if (_targetPlayer.Faction == "Neutral")
                    {
                        if (_targetPlayer.Ideology == "Fascism" || _targetPlayer.Ideology == "National Socialism")
                        {
                            _targetPlayer.ChangeFaction("Axis", false, false);
                        }
                        else if (_targetPlayer.Ideology == "Democracy" || _targetPlayer.Ideology == "Neutral")
                        {
                            _targetPlayer.ChangeFaction("Allies", false, false);
                        }
                        else if (_targetPlayer.Ideology == "Communism")
                        {
                            _targetPlayer.ChangeFaction("Communists", false, false);
                        }
                        else
                        {
                            _targetPlayer.ChangeFaction(UnityEngine.Random.Range(0, 2) == 0 ? "Axis" : "Allies", false, false);
                        }
                    }
                }
            }
            else
            {
                // if the attacker change our faction, and our faction attack him, then its betrayal
                if (_targetPlayer.Faction == Turns.currPlayer.Faction)
                {
                    string moreRightFaction = null;
                    if (Turns.currPlayer.Faction == "Axis")
                    {
                        moreRightFaction = "Allies";
                    }
                    else if (Turns.currPlayer.Faction == "Allies")
                    {
                        moreRightFaction = "Axis";
                    }
                    else if (Turns.currPlayer.Faction == "Communists")
                    {
                        moreRightFaction = "Allies";
                    }
                    if (!string.IsNullOrEmpty(moreRightFaction))
                    {
                        foreach (Player p in GameData.GetInstance().listOfPlayers)
                        {
                            if (_targetPlayer.IsAtWarWith(p) && p.Faction == moreRightFaction)
                            {
                                moreRightFaction = _targetPlayer.Faction + " betrayal";
                                break;
                            }
                        }
                        _targetPlayer.ChangeFaction(moreRightFaction, true, false);
                    }
                }
            }

        }


        #region Truce fix
        // breaking a truce costs both players' turn incomes, paid to the target
        if (Turns.currPlayer.HasTruceWith(_targetPlayer))
        {
            // Both incomes are read at each call, so 30 + 20 moves 50 from the attacker to the
            // target. ManageRelations has already refused the war if the attacker had less than
            // that.
            Turns.currPlayer.RemoveMoney(Turns.currPlayer.turnIncome + _targetPlayer.turnIncome, false);
            _targetPlayer.AddMoney(Turns.currPlayer.turnIncome + _targetPlayer.turnIncome, false);
        }
        #endregion
        // Declares war for the attacker, then for each player in the attacker's faction that the
        // attacker is allied with, so those allies enter the war against the target too.
        Turns.currPlayer.AddWarWith(_targetPlayer, true, true);
        // if we are ingame and we see another player vp (radar?) then all of the other players will see the other player in diplomacy, so we need ot check in the player list if any of us are allied with the attacker
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            if (p.Faction == Turns.currPlayer.Faction && Turns.currPlayer.IsAlliedWith(p))
            {
                p.AddWarWith(_targetPlayer, false, true);
            }
        }
        Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", Turns.currPlayer.Country, _targetPlayer.Country, LocalizationManager.Translate("relationship-war declaration"));
        Turns.instance.Execute_RPC("RPC_PlaySound", "O", 0, 0, "Declare war", "UI");
        Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", _targetPlayer);
        Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", Turns.currPlayer);

        if (MapGO.selectedUnitGO != null)
        {
            MapGO.instance.UnselectUnit();
        }
        MapGO.radarDetections = new HashSet<TileGO>();
        MapGO.sonarDetections = new HashSet<TileGO>();
        MapGO.PlaceFogOfWarEverywhere();
        MapGO.RemoveFogOfWarAroundVictoryPoint();
        MapGO.RemoveFogOfWarAroundUnits();
        MapGO.RemoveBordersFOW();
        RefreshDiplomacy();
        UIManager.instance.RefreshManpower();
        UIManager.instance.RefreshIncomePerTurnUI();
        SteamManager.UnlockAchievement("Warmonger");

        // Only the target is cleared, because a war declaration does not use _moneyNeeded.
        _targetPlayer = null;
    }

    public void ManageRelations(DiplomacySlotGO p_diplomacySlotGO)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        foreach (Player p_player in GameData.GetInstance().listOfPlayers)
        {
            if (p_player.Name == p_diplomacySlotGO.player.Name)
            {
                #region War
                // The same button declares war on players not at war with the current player and
                // offers peace to those who are. The row shows the matching icon.
                if (!Turns.currPlayer.PlayersAtWar.Contains(p_player.Name))
                {
                    _targetPlayer = p_player;
                    // if current player selected has a Truce with us we need to make him pay turnIncome of his player + our player turnincome
                    if (Turns.currPlayer.HasTruceWith(p_player))
                    {
                        // Refuses up front when the attacker cannot pay the truce-breaking price
                        // that DeclareWarConfirmation later takes.
                        if (Turns.currPlayer.MoneyAmount < Turns.currPlayer.turnIncome + _targetPlayer.turnIncome)
                        {
                            UIManager.ShowMessage(LocalizationManager.Translate("info-going to war not enough funds 1") + (Turns.currPlayer.turnIncome + _targetPlayer.turnIncome) + "." + LocalizationManager.Translate("info-going to war not enough funds 2"));

                            return;
                        }
                        else
                        {

                            _confirmationWindow = StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-you have a truce") + StaticClass.GetLocalizedCountry(p_player.Country).Replace(".", "") + "." + LocalizationManager.Translate("info-going to war cost") + (Turns.currPlayer.turnIncome + _targetPlayer.turnIncome).ToString() + LocalizationManager.Translate("txt-funds") + "." + LocalizationManager.Translate("info-are you sure war"), DeclareWarConfirmation);

                        }
                    }
                    else
                    {
                        _confirmationWindow = StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-confirmation war") + StaticClass.GetLocalizedCountry(p_player.Country).Replace(".", "") + " ?", DeclareWarConfirmation);
                    }
                }
                #endregion
                #region Make Peace
                else
                {
                    // Unlike the alliance price, the peace price counts every map tile, matched to
                    // each side by country rather than by player name. Only positive money
                    // production is summed.
                    int playerIncome = 0;
                    int targetIncome = 0;
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                        {
                            Tile t = GameData.GetInstance().map.TilesTable[x, y];
                            if (t.ownerPlayer != null)
                            {
                                if (t.ownerPlayer.Country == Turns.currPlayer.Country)
                                {
                                    if (t.MoneyProductionPerTurn > 0)
                                    {
                                        playerIncome += t.MoneyProductionPerTurn;
                                    }
                                }
                                else if (t.ownerPlayer.Country == p_player.Country)
                                {
                                    if (t.MoneyProductionPerTurn > 0)
                                    {
                                        targetIncome += t.MoneyProductionPerTurn;
                                    }
                                }
                            }
                        }
                    }
                    // The price is twice the target's income plus the player's own, cut to 70%
                    // with Good_diplomats and truncated. For example, target 40 and player 30 give
                    // 110, or 77 with the policy.
                    float diffCost = 1;
                    // if player has good politics
                    if (Turns.currPlayer.HasActivePolicy(Policies.Type.Good_diplomats))
                    {
                        diffCost = 0.7f;
                    }
                    int cost = targetIncome * 2 + playerIncome;
                    cost = (int)(cost * diffCost);

                    // As with alliances, the deal is stored only when it is affordable; confirming
                    // runs MakePeaceConfirmation.
                    if (Turns.currPlayer.MoneyAmount >= cost)
                    {
                        _moneyNeeded = cost;
                        _targetPlayer = p_player;
                        _confirmationWindow = StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-future cost") + _moneyNeeded.ToString() + LocalizationManager.Translate("info-diplomacy confirmation"), MakePeaceConfirmation);
                    }
                    else
                    {
                        UIManager.ShowMessage(LocalizationManager.Translate("info-make peace cost") + cost.ToString());
                    }
                }
                #endregion
            }
        }
    }

    private void MakePeaceConfirmation()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Sign peace"));
        // Pays the target, ends the war and starts a truce. A later war against this target
        // therefore goes through the truce price in ManageRelations.
        Turns.currPlayer.RemoveMoney(_moneyNeeded, true);
        _targetPlayer.AddMoney(_moneyNeeded, true);
        Turns.currPlayer.RemoveWarWith(_targetPlayer);
        Turns.currPlayer.AddTruceWith(_targetPlayer);

        Turns.instance.Execute_RPC("RPC_ShowRelationshipWindow", "O", Turns.currPlayer.Country, _targetPlayer.Country, LocalizationManager.Translate("relationship-made peace"));
        Turns.instance.Execute_RPC("RPC_PlaySound", "O", 0, 0, "Declare war", "UI");
        Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", _targetPlayer);
        Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", Turns.currPlayer);

        if (MapGO.selectedUnitGO != null)
        {
            MapGO.instance.UnselectUnit();
        }

        MapGO.radarDetections = new HashSet<TileGO>();
        MapGO.sonarDetections = new HashSet<TileGO>();
        MapGO.PlaceFogOfWarEverywhere();
        MapGO.RemoveFogOfWarAroundVictoryPoint();
        MapGO.RemoveFogOfWarAroundUnits();
        MapGO.RemoveBordersFOW();
        SteamManager.UnlockAchievement("Gandhi");
        RefreshDiplomacy();

        // The pending deal is cleared only after everything above has used it.
        _moneyNeeded = 0;
        _targetPlayer = null;
    }

    public void KickFromFaction(DiplomacySlotGO p_diplomacySlotGO)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Walks a copy of the current player's allies, so removing alliances cannot disturb the
        // enumeration. For each ally, the alliance with the kicked player is removed, and names
        // that no longer resolve to a player are skipped.
        foreach (string p_playerName in new List<string>(Turns.currPlayer.AlliedPlayers))
        {
            if (GameData.GetInstance().FindPlayerByName(p_playerName, out Player p_player))
            {
                p_diplomacySlotGO.player.RemoveAllianceWith(p_player);
            }
        }

        // Visibility and rows are rebuilt just as after the other relation changes.
        if (MapGO.selectedUnitGO != null)
        {
            MapGO.instance.UnselectUnit();
        }
        MapGO.radarDetections = new HashSet<TileGO>();
        MapGO.sonarDetections = new HashSet<TileGO>();
        MapGO.PlaceFogOfWarEverywhere();
        MapGO.RemoveFogOfWarAroundVictoryPoint();
        MapGO.RemoveFogOfWarAroundUnits();
        MapGO.RemoveBordersFOW();
        RefreshDiplomacy();
    }

    public void SendMoney(DiplomacySlotGO p_diplomacySlotGO)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Non-numeric, zero or negative amounts are ignored without a message.
        if (!int.TryParse(p_diplomacySlotGO.sendMoney_inputfield.text, out int number) || number <= 0)
        {
            return;
        }
        SendMoneyTo(p_diplomacySlotGO.player.Name, number);
        RefreshDiplomacy();
    }

    private void SendMoneyTo(string p_playerName, int p_amount)
    {
        // The balance check comes before the name lookup, and only the first player with a
        // matching name is paid. The notification records the amount and the current player as
        // sender.
        if (Turns.currPlayer.MoneyAmount - p_amount < 0)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-diplomacy not enough funds"));
            return;
        }
        foreach (Player p_Player in GameData.GetInstance().listOfPlayers)
        {
            if (p_Player.Name == p_playerName)
            {
                Notification p_notif = new Notification(NotificationTypes.MONEY_TRANSFER, p_Player.Name);
                p_notif.Amount = p_amount;
                p_notif.SenderName = Turns.currPlayer.Name;
                p_Player.AddMoney(p_amount, true);
                Turns.currPlayer.RemoveMoney(p_amount, true);
                SteamManager.UnlockAchievement("The bribe");
                break;
            }
        }
    }
}
