/*
 * Runs the territory panel. Opening and closing set the static isOpen flag, map clicks are
 * filtered down to allied victory points and kept as the selection, and RefreshPanel rebuilds the
 * ally dropdown and the button states after each accepted change. Transfer gives the selected
 * victory point (one of the current player's own) to the ally picked in the dropdown. Request and
 * Annex first check funds, then open a confirmation window whose callback pays _cost and changes
 * the tile. TransferTile, shared by transfer and request, rewrites ownership, creates
 * notifications, updates the current player's VP list and UI, syncs the other clients and checks
 * for the end of the scenario.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Territory management panel (opened from diplomacy). While it is open, a left click on the map
/// selects a victory point (TileGO.OnMouseOver). The current player can then transfer one of his
/// own victory points to an ally, request one from an AI ally for money, or annex one of his own.
/// </summary>
public class TilesManagerGO : MonoBehaviour
{
    /// <summary>
    /// Reset in Awake so a freshly loaded scene starts with the panel counted as closed.
    /// </summary>
    public static TilesManagerGO instance;
    public static bool isOpen;

    public GameObject tilesManager_panel;
    public TextMeshProUGUI selectedTile_text;
    public TMP_Dropdown players_dropdown;
    public Button transfer_button;
    public Button request_button;
    public Button annex_button;

    /// <summary>
    /// Null means nothing is selected, which leaves all three buttons disabled in RefreshPanel.
    /// </summary>
    private TileGO _selectedTileGO;
    /// <summary>
    /// Kept in the same order as the dropdown options, so players_dropdown.value indexes this list
    /// directly.
    /// </summary>
    private readonly List<Player> _targetPlayers = new List<Player>();
    /// <summary>
    /// Set by Request_Button or Annex_Button and paid by the matching confirmation callback without
    /// being recomputed, so the amount paid is the one shown in the confirmation text.
    /// </summary>
    private int _cost;

    private void Awake()
    {
        instance = this;
        isOpen = false;
    }

    public void EnableTilesManagerPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Cleared on opening so a tile chosen during an earlier opening cannot be acted on.
        _selectedTileGO = null;
        tilesManager_panel.SetActive(true);
        isOpen = true;
        RefreshPanel();
    }

    public void DisableTilesManagerPanel()
    {
        tilesManager_panel.SetActive(false);
        isOpen = false;
        _selectedTileGO = null;
    }

    public void ClickedOnTile(TileGO p_tileGO)
    {
        Tile tile = p_tileGO.tile;
        // Other tiles are ignored without a message and the previous selection stays.
        if (!tile.IsVictoryPoint || tile.ownerPlayer == null) return;

        if (Turns.currPlayer.IsAtWarWith(tile.ownerPlayer))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-request enemy tile"));
            return;
        }
        if (!Turns.currPlayer.IsAlliedWith(tile.ownerPlayer))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-request neutral tile"));
            return;
        }

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedTileGO = p_tileGO;
        RefreshPanel();
    }

    private void RefreshPanel()
    {
        // Transfer targets: the current player's allies, in player order.
        _targetPlayers.Clear();
        // A new options list replaces the old one, so stale entries cannot shift the index match
        // with _targetPlayers.
        players_dropdown.options = new List<TMP_Dropdown.OptionData>();
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            // The current player is skipped by comparing names.
            if (p.Name == Turns.currPlayer.Name || !Turns.currPlayer.IsAlliedWith(p)) continue;
            _targetPlayers.Add(p);
            players_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(p.Country)));
        }
        // Goes back to the first ally without raising the change event; with no allies, index 0
        // matches nothing and Transfer_Button refuses.
        players_dropdown.SetValueWithoutNotify(0);
        players_dropdown.RefreshShownValue();

        bool selected = _selectedTileGO != null;
        bool ownTile = selected && _selectedTileGO.tile.ownerPlayer == Turns.currPlayer;
        selectedTile_text.text = selected ? _selectedTileGO.tile.GetLocalizedDisplayName() + " (" + StaticClass.GetLocalizedCountry(_selectedTileGO.tile.ownerPlayer.Country) + ")" : LocalizationManager.Translate("txt-tiles management");
        transfer_button.interactable = ownTile && _targetPlayers.Count > 0;
        request_button.interactable = selected && !ownTile;
        // Annexing is offered only for a victory point whose original country is another one, for
        // example a conquered city.
        annex_button.interactable = ownTile && _selectedTileGO.tile.OriginalCountryOwner != Turns.currPlayer.Country;
    }

    public void Transfer_Button()
    {
        // Checks again what RefreshPanel checked, since the state may have changed after the last
        // refresh; the Clamp keeps a stale dropdown value inside the list.
        if (_selectedTileGO == null || _targetPlayers.Count == 0 || _selectedTileGO.tile.ownerPlayer != Turns.currPlayer) return;
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        TransferTile(_selectedTileGO, _targetPlayers[Mathf.Clamp(players_dropdown.value, 0, _targetPlayers.Count - 1)]);
        RefreshPanel();
    }

    public void Request_Button()
    {
        if (_selectedTileGO == null || _selectedTileGO.tile.ownerPlayer == Turns.currPlayer) return;
        // Only an AI ally can be asked; a human owner has to transfer the tile himself.
        if (!_selectedTileGO.tile.ownerPlayer.IsComputer)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-request tile ownership"));
            return;
        }
        _cost = _selectedTileGO.tile.GetRequestOwnershipCost(Turns.currPlayer);
        if (Turns.currPlayer.MoneyAmount < _cost)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-request not enough funds") + _cost.ToString());
            return;
        }
        StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-request tile cost") + _cost.ToString(), RequestConfirmation);
    }

    private void RequestConfirmation()
    {
        // The confirmation arrives later; if the panel was closed in between, the selection is
        // null and nothing is paid.
        if (_selectedTileGO == null) return;
        Player owner = _selectedTileGO.tile.ownerPlayer;
        // The money moves from the requester to the AI owner before the tile changes hands, and
        // the owner is read before TransferTile overwrites it.
        Turns.currPlayer.RemoveMoney(_cost, true);
        owner.AddMoney(_cost, true);
        TransferTile(_selectedTileGO, Turns.currPlayer);
        RefreshPanel();
    }

    public void Annex_Button()
    {
        if (_selectedTileGO == null || _selectedTileGO.tile.ownerPlayer != Turns.currPlayer) return;
        _cost = _selectedTileGO.tile.GetAnnexTileCost(Turns.currPlayer);
        if (Turns.currPlayer.MoneyAmount < _cost)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-diplomacy not enough funds"));
            return;
        }
        StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-annex tile cost") + _cost.ToString(), AnnexConfirmation);
    }

    private void AnnexConfirmation()
    {
        if (_selectedTileGO == null) return;
        Tile tile = _selectedTileGO.tile;
        Turns.currPlayer.RemoveMoney(_cost, true);
        // The tile becomes national territory: no more occupation penalties.
        tile.OriginalCountryOwner = Turns.currPlayer.Country;
        // Every player except the annexer gets a VP_ANNEXED notification with the tile's world
        // position and its "x:y" coordinates.
        foreach (Player p in GameData.GetInstance().listOfPlayers)
        {
            if (p.Name == Turns.currPlayer.Name) continue;
            Notification notif = new Notification(NotificationTypes.VP_ANNEXED, p.Name, _selectedTileGO.transform.position.x, _selectedTileGO.transform.position.y, tile.PosX + ":" + tile.PosY);
            notif.SenderName = Turns.currPlayer.Name;
        }
        UIManager.instance.RefreshManpower();
        UIManager.instance.RefreshIncomePerTurnUI();
        // The whole tile is sent so the other clients see the new OriginalCountryOwner.
        Turns.instance.Execute_RPC("RPC_SyncTile", "O", new object[] { tile, tile.PosX, tile.PosY });
        RefreshPanel();
    }

    /// <summary>
    /// Gives the victory point to p_player: owner name and players, the flag, both players'
    /// notifications, the current player's VP list, the UI, and the other clients (RPC_SyncTile
    /// copies the owner name of a victory point).
    /// </summary>
    public void TransferTile(TileGO p_tileGO, Player p_player)
    {
        Tile tile = p_tileGO.tile;
        Player previousOwner = tile.ownerPlayer;
        // A null target or a transfer to the current owner does nothing, so repeating a transfer
        // has no effect; a victory point with no owner can still be given.
        if (p_player == null || (previousOwner != null && previousOwner.Name == p_player.Name)) return;

        tile.OwnerName = p_player.Name;
        tile.ownerPlayer = p_player;
        tile.terrainOwner = p_player;

        Vector3 pos = p_tileGO.transform.position;
        string coordinates = tile.PosX + ":" + tile.PosY;
        // Without a previous owner no notifications are made, as there is nobody to lose the tile.
        if (previousOwner != null)
        {
            Notification received = new Notification(NotificationTypes.VP_RECEIVED, p_player.Name, pos.x, pos.y, coordinates);
            received.SenderName = previousOwner.Name;
            Notification lost = new Notification(NotificationTypes.VP_OWNERSHIP_LOSS, previousOwner.Name, pos.x, pos.y, coordinates);
            lost.SenderName = p_player.Name;
        }

        // The list holds only the current player's victory points: add the tile when he gains it
        // (never twice), remove it otherwise.
        if (MapGO.listOfCurrentPlayerVPs != null && Turns.currPlayer != null)
        {
            if (p_player.Name == Turns.currPlayer.Name) { if (!MapGO.listOfCurrentPlayerVPs.Contains(p_tileGO)) MapGO.listOfCurrentPlayerVPs.Add(p_tileGO); }
            else MapGO.listOfCurrentPlayerVPs.Remove(p_tileGO);
            if (Turns.currPlayer.IsComputer) AI.instance.needToRefreshEnemyVPs = true;
        }

        UIManager.instance.UpdateVPtext();
        UIManager.instance.RefreshManpower();
        UIManager.instance.RefreshIncomePerTurnUI();

        Turns.instance.Execute_RPC("RPC_SyncTile", "O", new object[] { tile, tile.PosX, tile.PosY });
        p_tileGO.SetVPFlag();
        // Done last, once ownership, UI and sync are updated, because the change of owner can end
        // the scenario.
        MapGO.CheckIfEndOfScenario();
    }
}
