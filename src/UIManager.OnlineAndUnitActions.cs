/*
 * Handles UIManager's in-game button actions: the store and stats panels, chat, quick saving,
 * embarking, resupplying, reserve and disband orders, and cycling the camera through units that
 * can still act. For online play-by-email games it serializes GameData and uploads it to the
 * server, then posts end-turn, resign or end-of-game notices; realtime games go through
 * PhotonNetwork or MultiplayerChat instead. Most actions read shared static state rather than
 * parameters: GameData.GetInstance(), Turns.currPlayer and MapGO.selectedUnitGO. So they assume a
 * loaded map and, for most unit actions, a selected unit. ResignMultiplayerGame sets _surrendered
 * so a later EndOfGameMultiplayer call returns at once, and NextUnit and PrevUnit share the _count
 * cursor.
 */
using Photon.Pun;
using Steamworks;
using System;
using System.Net.Http;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using UnityEngine.Events;
using System.Net.Http.Headers;

public partial class UIManager : MonoBehaviour {

    #region Store

    public void OpenStorePanel() {
        // The click sound plays before any guard, so it is heard even when the store stays closed.
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Nothing opens while a computer player holds the turn.
        if(Turns.currPlayer.IsComputer) {
            return;
        }

        // Maps can forbid purchases; the player then gets a two-second notice instead of the
        // store.
        if (GameData.GetInstance().map.DisablePurchases) {
            ShowMessage(LocalizationManager.Translate("info-disabled purchases"), 2);
            return;
        }

        store_Panel.GetComponent<StoreGO>().OpenPanelInPurchaseMode();

    }

    #endregion

    #region Units

    /// <summary>
    /// Toggles the stats panel and sets isUIOpen to match its new visibility, so other UIManager
    /// code reading isUIOpen sees the panel's state.
    /// </summary>
    public void ManageStatsPanel() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if(stats_Panel.gameObject.activeSelf) {
            stats_Panel.gameObject.SetActive(false);
            isUIOpen = false;
        }
        else {
            stats_Panel.gameObject.SetActive(true);
            isUIOpen = true;
        }
    }

    #endregion

    #region Multiplayer

    /// <summary>
    /// Toggles the chat panel and clears the unread badge. In play-by-email games it rebuilds the
    /// visible list from GameData.messages, which is where SendMessage stores PBEM lines.
    /// </summary>
    public void ManageChatBox() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        chat_panel.SetActive(!chat_panel.activeSelf);

        chat_Notification.SetActive(false);

        // Only when the panel has just been opened does it ask MultiplayerChat to refresh the
        // connected user list.
        if(chat_panel.activeSelf) {
            MultiplayerChat.instance.RefreshConnectedUsers();
        }

        // A null list is replaced by an empty one here, so the Count check below cannot throw.
        if (GameData.GetInstance().messages == null) {
            GameData.GetInstance().messages = new List<string>();
        }

        // If we are in PBEM mode, sending a message will add it to the messages list
        if (GameData.GetInstance().map.IsOnlineGame && !StaticClass.IsRealtimeMultiplayer() && GameData.GetInstance().messages.Count > 0) {

            // GetComponentsInChildren with true returns the parent's own Transform and every
            // descendant, active or not, so all old message boxes are removed before recreating
            // them; this rebuild runs on both opening and closing the panel.
            foreach (Transform child in chat_parent.GetComponentsInChildren<Transform>(true)) {
                // Without this check, we would destroy the parent
                if (child != chat_parent) {
                    Destroy(child.gameObject);
                }
            }

            // One prefab instance per stored line, in list order; scale is reset to one after
            // parenting.
            foreach (string message in GameData.GetInstance().messages) {
                GameObject messageBox = Instantiate(message_prefab, chat_parent);
                messageBox.GetComponentInChildren<TextMeshProUGUI>().text = message;
                messageBox.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// In a play-by-email game the line is kept locally as 'Username : text' in GameData.messages
    /// and shown at once. Every other case, including realtime and offline games, is handed to
    /// MultiplayerChat.SendMessage_button.
    /// </summary>
    public void SendMessage() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (GameData.GetInstance().messages == null) {
            GameData.GetInstance().messages = new List<string>();
        }

        // Empty or whitespace-only input sends nothing.
        if (string.IsNullOrWhiteSpace(chat_inputfield.text)) {
            return;
        }

        if (!StaticClass.IsRealtimeMultiplayer() && GameData.GetInstance().map.IsOnlineGame) {
            string message = PlayerSettings.GetInstance().Username + " : " + chat_inputfield.text;

            // Add this to the list of messages - it'll be saved when the game is saved
            GameData.GetInstance().messages.Add(message);

            // Show it on the screen
            GameObject messageBox = Instantiate(message_prefab, chat_parent);
            messageBox.GetComponentInChildren<TextMeshProUGUI>().text = message;
            messageBox.transform.localScale = Vector3.one;

            // Only this branch clears the input field; the other branch does not touch it here.
            chat_inputfield.SetTextWithoutNotify("");
        }
        else {
            MultiplayerChat.instance.SendMessage_button();
        }
    }
    #endregion

    #region PlayByEmail

    /// <summary>
    /// Ends a play-by-email turn in two server steps. First it uploads the serialized GameData to
    /// 'upload', then it posts the username, map ID and turn count to 'endturn' and returns to the
    /// main menu. Being async void, nothing is returned to a caller, so every failure is reported
    /// through a message or a retry prompt.
    /// </summary>
    public static async void EndTurnMultiplayer() {

        // This should never happen, since disabling online games should force us to go back to the main menu scene - but just in case...
        if (!GameData.GetInstance().map.IsOnlineGame || PlayerSettings.GetInstance().Username == "" || PlayerSettings.GetInstance().Password == "" || Turns.currPlayer == null) {
            if (Turns.currPlayer == null) {
                UIManager.ShowMessage("There is not active player, I cannot upload the save to the server.", 2);
            }

            // When we are loading a pbem game, the game will alway be online, and the currPlayer may not be decided yet
            // When there are no saved games, this method should not even be called...
            return;
        }

        try {
            // Keep track of time played
            GameData.GetInstance().map.timePlayed += MapGO.timeElapsedSinceGameStarted.ElapsedMilliseconds;
            MapGO.timeElapsedSinceGameStarted.Restart();

            // Save
            var bytes = StaticClass.ObjectToByteArray(GameData.GetInstance());
            // Shows the payload size before sending.
            ShowMessage(LocalizationManager.Translate("info-upload file size") + StaticClass.GetSizeInMB(bytes), 2);


            // POST
            var form = new MultipartFormDataContent
            {
                {new ByteArrayContent(bytes, 0, bytes.Length), "file", GameData.GetInstance().map.ID+".sav" }
            };

            // The multipart form sends the bytes in a field named 'file' under the file name map
            // ID plus '.sav'.
            var response = await MainMenu.client.PostAsync(MultiplayerMenu.SERVER_IP + "upload", form);
            Debug.Log(response);

            if (response.IsSuccessStatusCode) {
                ShowMessage(LocalizationManager.Translate("info-end turn pbem 1"), 2);
            }
            else {
                // A failed status offers a retry that reruns the whole method, including
                // re-serializing and adding elapsed time. Returning here skips the achievements
                // and the end-turn notice, so the opponent is not told of a turn whose save was
                // rejected.
                StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-try send file again") + "(Code: " + response.StatusCode + ")", EndTurnMultiplayer);
                return;
            }

        }
        catch (Exception e) {
            // Network or serialization exceptions get the same retry prompt, plus the exception
            // text.
            StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-try send file again"), EndTurnMultiplayer);
            UIManager.ShowMessage(e.Message, 2);
            return;
        }

        // Achievement unlocking sits in an empty catch so a Steam failure cannot stop the end-turn
        // notice.
        try {
            // Check achievements
            if (SteamAPI.IsSteamRunning()) {
                // The three thresholds are checked independently, not as else-if: turnCount 120
                // unlocks all three, and 60 unlocks the 50 and 10 ones.
                if (GameData.GetInstance().map.turnCount >= 100) {
                    SteamManager.UnlockAchievement("100 turns online");
                }
                if (GameData.GetInstance().map.turnCount >= 50) {
                    SteamManager.UnlockAchievement("50 turns online");
                }
                if (GameData.GetInstance().map.turnCount >= 10) {
                    SteamManager.UnlockAchievement("10 turns online");
                }
            }

        }
        catch { }

        // Reload multiplayer menu to show the updated saves
        MainMenu.needsToLoadMultiplayerMenu = true;

        // Fire the call to the server to notify the opponent that it's his turn
        try {
            // The end-turn notice sends the local username, map ID and turn count as form-encoded
            // fields.
            var values = new Dictionary<string, string>
            {
                { "username", PlayerSettings.GetInstance().Username },
                { "mapID", GameData.GetInstance().map.ID },
                { "totalTurns", GameData.GetInstance().map.turnCount.ToString() }
            };

            var content = new FormUrlEncodedContent(values);

            var response = await MainMenu.client.PostAsync(MultiplayerMenu.SERVER_IP + "endturn", content);

            if (response.IsSuccessStatusCode) {
                ShowMessage(LocalizationManager.Translate("info-end turn pbem 2"), 2);
            }
            else {
                // A failed status still falls through to the scene load below, because the save
                // upload has already succeeded by this point.
                ShowMessage(LocalizationManager.Translate("error-pbem error") + response);
            }

            // Back to main menu
            SceneManager.LoadScene("MainMenu");
        }
        catch (Exception e) {
            // Only an exception keeps the player in the game scene.
            UIManager.ShowMessage(e.Message, 2);
        }
    }

    /// <summary>
    /// Resigns the current game. Realtime games leave the Photon room first, and offline games end
    /// immediately as a defeat. Online games need at least 5 turns and a successful 'endgame' post
    /// naming the opponent before the defeat is shown.
    /// </summary>
    public async void ResignMultiplayerGame() {
        // Blank credentials block resigning only for online games; offline games pass this check.
        if (GameData.GetInstance().map.IsOnlineGame && (PlayerSettings.GetInstance().Username == "" || PlayerSettings.GetInstance().Password == "")) {
            return;
        }
        
        // Playing a realtime game
        if (StaticClass.IsRealtimeMultiplayer()) {
            // This runs before every other check below, whichever branch follows.
            PhotonNetwork.LeaveRoom();
        }

        // Single player games
        if (!GameData.GetInstance().map.IsOnlineGame) {
            // Offline path: closes the escape and sound panels, restores normal time scale and
            // marks the match over as a defeat, with no server call.
            instance.inGameMenu_Panel.SetActive(false);
            instance.sound_Panel.SetActive(false);
            MapGO.isOver = true;
            matchResult = EndGameResults.DEFEAT;
            Time.timeScale = 1;
            return;
        }

        // Cannot surrender before 5 turns in game
        else if (GameData.GetInstance().map.turnCount < 5 && GameData.GetInstance().map.IsOnlineGame) {
            // Online games with turnCount 0 to 4 are refused; from turn 5 on, the resignation goes
            // to the server.
            UIManager.ShowMessage(LocalizationManager.Translate("error-cannot surrender pbem"), 2);
            return;
        }

        // PBEM games
        else if (GameData.GetInstance().map.IsOnlineGame || StaticClass.IsRealtimeMultiplayer()) {
            // The lost-game stat is added before the request, so it is recorded even if the server
            // call then fails.
            SteamManager.instance.AddPlayerStat("Lost games", 1);
            var opponentUsername = "";
            // The opponent is whichever of Player1 and Player2 is not the local username.
            if (GameData.GetInstance().map.Player1 == PlayerSettings.GetInstance().Username) {
                opponentUsername = GameData.GetInstance().map.Player2;
            }
            else {
                opponentUsername = GameData.GetInstance().map.Player1;
            }

            // Takes the factions of the first two non-computer players in listOfPlayers; the loop
            // stops once both are found.
            string firstHumanPlayerFaction = null;
            string secondHumanPlayerFaction = null;
            foreach(var player in GameData.GetInstance().listOfPlayers) {
                if(firstHumanPlayerFaction != null && secondHumanPlayerFaction != null) {
                    break;
                }

                if(!player.IsComputer && firstHumanPlayerFaction == null) {
                    firstHumanPlayerFaction = player.Faction;
                }
                else if(!player.IsComputer && secondHumanPlayerFaction == null) {
                    secondHumanPlayerFaction = player.Faction;
                }
            }

            // Equal factions make the request send 'AI' instead of a name; this includes both
            // being null when no human is listed. Example: two human entries with the same faction
            // send 'AI' instead of the opponent's name.
            if(firstHumanPlayerFaction == secondHumanPlayerFaction) {
                opponentUsername = "AI";
            }

            try {

                var values = new Dictionary<string, string>
                {
                    {"username", opponentUsername},
                    { "mapID", GameData.GetInstance().map.ID },
                    { "totalTurns", GameData.GetInstance().map.turnCount.ToString() }
                };

                var content = new FormUrlEncodedContent(values);

                // Same endpoint EndOfGameMultiplayer uses, where the username field holds the
                // winner; here that is the opponent.
                var response = await MainMenu.client.PostAsync(MultiplayerMenu.SERVER_IP + "endgame", content);
                Debug.Log(response);

                // On a failed status nothing local changes and the match continues.
                if (!response.IsSuccessStatusCode) {
                    UIManager.ShowMessage(LocalizationManager.Translate("error-pbem error") + response.StatusCode, 2);
                    return;
                }

                // Close escape menu and play the end of the game
                instance.inGameMenu_Panel.SetActive(false);
                instance.sound_Panel.SetActive(false);
                Time.timeScale = 1;
                // _surrendered makes any later EndOfGameMultiplayer call return at once, so the
                // result reported here is not sent again.
                _surrendered = true;
                MapGO.isOver = true;
                matchResult = EndGameResults.DEFEAT;
            }
            catch (Exception e) {
                UIManager.ShowMessage(e.Message, 2);
            }
        }
    }

    /// <summary>
    /// Reports a finished online match to 'endgame' with the winner's name. It is skipped after a
    /// resignation, for offline games and when credentials are blank.
    /// </summary>
    public async void EndOfGameMultiplayer() {
        if (_surrendered) {
            return;
        }
        
        if(!GameData.GetInstance().map.IsOnlineGame || PlayerSettings.GetInstance().Username == "" || PlayerSettings.GetInstance().Password == "") {
            return;
        }

        // On VICTORY the local user is the winner; on any other result it is whichever of Player1
        // and Player2 is not the local user.
        var winner = "";
        if(matchResult == EndGameResults.VICTORY) {
            winner = PlayerSettings.GetInstance().Username;
        }
        else {
            if (GameData.GetInstance().map.Player1 == PlayerSettings.GetInstance().Username) {
                winner = GameData.GetInstance().map.Player2;
            }
            else {
                winner = GameData.GetInstance().map.Player1;
            }
        }

        string firstHumanPlayerFaction = null;
        string secondHumanPlayerFaction = null;
        foreach (var player in GameData.GetInstance().listOfPlayers) {
            if (firstHumanPlayerFaction != null && secondHumanPlayerFaction != null) {
                break;
            }

            if (!player.IsComputer && firstHumanPlayerFaction == null) {
                firstHumanPlayerFaction = player.Faction;
            }
            else if (!player.IsComputer && secondHumanPlayerFaction == null) {
                secondHumanPlayerFaction = player.Faction;
            }
        }

        // When the first two human players share a faction, a win is reported under
        // Turns.humanPlayer.Faction rather than a username, and any other result under 'AI'.
        if (firstHumanPlayerFaction == secondHumanPlayerFaction) {
            if (matchResult == EndGameResults.VICTORY) {
                winner = Turns.humanPlayer.Faction;
            }
            else {
                winner = "AI";
            }
        }

        try {

            var values = new Dictionary<string, string>
            {
                {"username", winner},
                { "mapID", GameData.GetInstance().map.ID },
                { "totalTurns", GameData.GetInstance().map.turnCount.ToString() }
            };

            var content = new FormUrlEncodedContent(values);

            var response = await MainMenu.client.PostAsync(MultiplayerMenu.SERVER_IP + "endgame", content);
            Debug.Log(response);

            // The outcome is only shown as a message; unlike EndTurnMultiplayer there is no retry
            // prompt or scene change.
            if (response.IsSuccessStatusCode) {
                ShowMessage(LocalizationManager.Translate("info-end game pbem"), 2);
            }
            else {
                ShowMessage(LocalizationManager.Translate("error-pbem error") + response.StatusCode, 2);
            }
        }
        catch (Exception e) {
            UIManager.ShowMessage(e.Message, 2);
        }

    }

    #endregion

    #region Miscellaneous

    /// <summary>
    /// Spawns a MessageBox prefab from Resources showing p_text and returns it. Durations of 1
    /// second or less always self-destruct. Longer ones self-destruct only when the
    /// AutomaticallyHidePopups setting is on; otherwise the box stays. Example: p_timeOverride 2
    /// with the setting off leaves the box on screen.
    /// </summary>
    public static GameObject ShowMessage(string p_text, float p_timeOverride = 2) {
        GameObject messBox = Instantiate(Resources.Load<GameObject>("Prefabs/UI/MessageBox"));
        messBox.GetComponentInChildren<TextMeshProUGUI>().text = p_text;

        if (p_timeOverride <= 1) {
            Destroy(messBox, p_timeOverride);
        }
        else if (PlayerSettings.GetInstance().AutomaticallyHidePopups) {
            Destroy(messBox, p_timeOverride);
        }

        return messBox;
    }

    public static void ShowRelationshipChangeMessage(string country1, string country2, string text) {
        // Unlike ShowMessage, this box is parented under UI_parent and closes only through its
        // button, which calls CloseRelationShipMessage.
        GameObject messBox = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Relationship change message"), instance.UI_parent);
        messBox.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = text;
        messBox.GetComponentInChildren<Button>().onClick.AddListener(() => { CloseRelationShipMessage(messBox); });

        messBox.transform.Find("Player1").GetComponent<Image>().sprite = StaticClass.GetFlagSprite(country1);
        // With no second country, the second flag slot is hidden, leaving a one-flag message.
        if (!String.IsNullOrEmpty(country2)) {
            messBox.transform.Find("Player2").GetComponent<Image>().sprite = StaticClass.GetFlagSprite(country2);
        }
        else {
            messBox.transform.Find("Player2").gameObject.SetActive(false);
        }
    }
    public static void CloseRelationShipMessage(GameObject relationshipWindow) {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        Destroy(relationshipWindow);
    }

    /// <summary>
    /// Branch order decides the action. A paratrooper on an airport is handled by the plane call
    /// first. Next, harbour tiles choose boat embark or disembark for non-plane units, and every
    /// other case toggles the train.
    /// </summary>
    public void EmbarkDisembark() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if(MapGO.selectedUnitGO.isMoving) {
            return;
        }

        // Disembark
        if (MapGO.selectedUnitGO.unit.IsParatrooper && MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.AIRPORT) {
            MapGO.selectedUnitGO.EmbarkDisembarkPlane();
        }
        // Embark on boat
        else if (MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.HARBOUR && MapGO.selectedUnitGO.unit.Type != "Plane" && !MapGO.selectedUnitGO.unit.IsTrain && !MapGO.selectedUnitGO.unit.IsOnBoat) {
            // Boarding needs a non-plane, non-train unit that is not already aboard.
            MapGO.selectedUnitGO.EmbarkDisembarkBoat(true);
        }
        // Disembark boat
        else if (MapGO.selectedUnitGO.tileGO.tile.enumType == TileTypes.HARBOUR && MapGO.selectedUnitGO.unit.Type != "Plane" && MapGO.selectedUnitGO.unit.IsOnBoat) {
            // Leaving a boat also calls EmbarkDisembarkTrain(true) after the boat call.
            MapGO.selectedUnitGO.EmbarkDisembarkBoat(true);
            MapGO.selectedUnitGO.EmbarkDisembarkTrain(true);
        }
        // Others
        else {
            MapGO.selectedUnitGO.EmbarkDisembarkTrain(true);
        }

        // The selection icon is moved onto the unit's current position at z -5.
        MapGO.instance.selectedUnitIcon.transform.position = new Vector3(MapGO.selectedUnitGO.gameObject.transform.position.x, MapGO.selectedUnitGO.gameObject.transform.position.y, -5);
    }

    /// <summary>
    /// Quick saves are refused in online games; those are saved through EndTurnMultiplayer's upload
    /// instead.
    /// </summary>
    public void QuickSave() {
        if (GameData.GetInstance().map.IsOnlineGame) {
            ShowMessage(LocalizationManager.Translate("error-saving pbem game"), 2);
            return;
        }

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Same playtime bookkeeping as EndTurnMultiplayer, so the local save carries the time
        // played.
        GameData.GetInstance().map.timePlayed += MapGO.timeElapsedSinceGameStarted.ElapsedMilliseconds;
        MapGO.timeElapsedSinceGameStarted.Restart();

        var saveName = LocalizationManager.Translate("txt-quicksave");
        // Names the save as the translated quicksave label, ' - ', then day-month-year, two
        // spaces, then hour, 'h', minute, each zero-padded to two digits and the year to four.
        saveName += " - " + String.Format("{0:D2}-{1:D2}-{2:D4}  {3:D2}h{4:D2}", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute);
        GameData.GetInstance().SaveToSavesFolder(saveName);
        ShowMessage(LocalizationManager.Translate("info-quicksaved"), 2);
    }
    #endregion

    #region Units

    /// <summary>
    /// Refills HP of the selected unit unless it is moving, then reselects it and hides the
    /// resupply cost panel.
    /// </summary>
    public void ResupplyHP() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (MapGO.selectedUnitGO.isMoving) {
            return;
        }

        MapGO.selectedUnitGO.unit.ResupplyHP();
        MapGO.selectedUnitGO.SelectUnit(false);
        resupplyCost_Panel.SetActive(false);
    }

    public void ResupplyAmmo() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (MapGO.selectedUnitGO.isMoving) {
            return;
        }
        // Money before the call is compared with money after to tell whether the resupply was
        // paid; the sound plays only for a paid one.
        int prevMoneyAmount = Turns.currPlayer.MoneyAmount;

        MapGO.selectedUnitGO.unit.ResupplyAmmo();

        // Money was deducted - Not free
        if (Turns.currPlayer.MoneyAmount < prevMoneyAmount) {
            SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetUISound("Supply ammo"));
        }

        MapGO.selectedUnitGO.SelectUnit(false);
        resupplyCost_Panel.SetActive(false);
    }

    public void ResupplyFuel() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (MapGO.selectedUnitGO.isMoving) {
            return;
        }

        int prevMoneyAmount = Turns.currPlayer.MoneyAmount;

        MapGO.selectedUnitGO.unit.ResupplyFuel();

        // Money was deducted - Not free
        if (Turns.currPlayer.MoneyAmount < prevMoneyAmount) {

            // The fuel sound needs a unit with movement points that is mechanized, motorized, or
            // outside the infantry and artillery filters. Example: a non-motorized infantry unit
            // with MaxMP 3 pays for fuel silently.
            if (MapGO.selectedUnitGO.unit.MaxMP > 0) {
                if (MapGO.selectedUnitGO.unit.IsMechanized || MapGO.selectedUnitGO.unit.IsMotorized ||
                (MapGO.selectedUnitGO.unit.FilterType != "FilterInfantry" && MapGO.selectedUnitGO.unit.FilterType != "FilterArtillery")) {
                    SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetUISound("Supply fuel"));
                }
            }
        }

        MapGO.selectedUnitGO.SelectUnit(false);
        resupplyCost_Panel.SetActive(false);
    }

    public void ResupplyAmmoAndFuel() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (MapGO.selectedUnitGO.isMoving) {
            return;
        }

        int prevMoneyAmount = Turns.currPlayer.MoneyAmount;

        MapGO.selectedUnitGO.unit.ResupplyAmmoAndFuel();

        // Money was deducted - Not free
        if (Turns.currPlayer.MoneyAmount < prevMoneyAmount) {

            // For the combined refill, the fuel sound also excludes the antitank filter and has no
            // MaxMP check; the ammo sound plays for every paid refill.
            if (MapGO.selectedUnitGO.unit.IsMechanized || MapGO.selectedUnitGO.unit.IsMotorized || 
                (MapGO.selectedUnitGO.unit.FilterType != "FilterInfantry" && MapGO.selectedUnitGO.unit.FilterType != "FilterArtillery" && MapGO.selectedUnitGO.unit.FilterType != "FilterAntitank")) {
                SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetUISound("Supply fuel"));
            }

            SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetUISound("Supply ammo"));
        }

        MapGO.selectedUnitGO.SelectUnit(false);
        resupplyCost_Panel.SetActive(false);
    }

    /// <summary>
    /// Returns the selected human-owned unit to the reserve through OrderOfBattleGO.RedeployUnit
    /// with a null second argument. It does nothing without a selection or for a computer's unit.
    /// </summary>
    public void SendSelectedUnitBackToReserve() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (MapGO.selectedUnitGO == null) {
            return;
        }
        if (MapGO.selectedUnitGO.unit.OwnerPlayer.IsComputer) {
            return;
        }

        OrderOfBattleGO.instance.RedeployUnit(MapGO.selectedUnitGO.unit, null);
    }

    public void DisbandSelectedUnit() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (MapGO.selectedUnitGO == null) {
            return;
        }
        if (MapGO.selectedUnitGO.unit.OwnerPlayer.IsComputer) {
            return;
        }

        // Disbanding waits for confirmation; ConfirmDisbandUnit rechecks the selection because it
        // may have changed while the window was open.
        StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-confirm disband unit"), ConfirmDisbandUnit);
    }

    private void ConfirmDisbandUnit() {
        if (MapGO.selectedUnitGO == null) {
            return;
        }

        if (MapGO.selectedUnitGO.unit.OwnerPlayer.IsComputer) {
            return;
        }

        OrderOfBattleGO.instance.DisbandUnit(MapGO.selectedUnitGO.unit, null);
    }

    #region Loop through units

    /// <summary>
    /// Selects the next unit of the current human player that can still act, centres the camera on
    /// it and flashes a ring on its tile. The candidate list is rebuilt on every call and indexed
    /// with _count, which PrevUnit shares.
    /// </summary>
    public void NextUnit() {

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (Turns.currPlayer.IsComputer) {
            return;
        }
        if (MapGO.selectedUnitGO != null) {
            // Refreshes unit info first; a unit still moving blocks cycling.
            MapGO.selectedUnitGO.UpdateAllUnitsInfo();
            if (MapGO.selectedUnitGO.isMoving) {
                return;
            }
        }

        List<Unit> unitsCanAct = new List<Unit>();
        foreach (Unit u in Turns.currPlayer.ListOfUnits) {
            // Allowed to move
            if (!u.IsReserve && u.AsleepState == AsleepStates.NONE && u.ActionPoints != 0 && !u.HasMoved && !u.IsMine && !u.IsSupplyDepot && !u.IsArmourObstacle) {

                // Eligible means not in reserve, awake, with action points, not moved, and not a
                // mine, supply depot or armour obstacle. An open order-of-battle panel with a
                // filter other than 'All' takes precedence. Otherwise a held air, naval or ground
                // hotkey narrows the list, and with none held every eligible unit is listed.
                if (OrderOfBattleGO.instance.OOBPanel.activeSelf && OrderOfBattleGO.instance.filterType != "All") {
                    if (u.FilterType == OrderOfBattleGO.instance.filterType) {
                        unitsCanAct.Add(u);
                    }
                }
                else if (Input.GetKey(PlayerSettings.GetInstance().NextUnitAir)) {
                    if (u.Type == "Plane") {
                        unitsCanAct.Add(u);
                    }
                }
                else if (Input.GetKey(PlayerSettings.GetInstance().NextUnitNaval)) {
                    if (u.Type == "Boat") {
                        unitsCanAct.Add(u);
                    }
                }
                else if (Input.GetKey(PlayerSettings.GetInstance().NextUnitGround)) {
                    if (u.Type != "Plane" && u.Type != "Boat") {
                        unitsCanAct.Add(u);
                    }
                }
                else {
                    unitsCanAct.Add(u);
                }
            }
        }

        if (unitsCanAct.Count == 0) {
            UIManager.ShowMessage(LocalizationManager.Translate("info-no unit to loop through"), 1);
            return;
        }

        // Advance and wrap. Example: with 3 candidates and _count 2, the cursor becomes 3, which
        // resets to 0 with a 'looped through all' notice. Because the list can change between
        // calls, _count may point at a different unit than last time.
        _count += 1;
        if (_count >= unitsCanAct.Count) {
            _count = 0;
            UIManager.ShowMessage(LocalizationManager.Translate("info-looped through all"), 1);
        }

        // Any drawn supply line is removed before the selection changes.
        if (instance.supplyLine) {
            Destroy(instance.supplyLine);
        }

        foreach (Unit u in unitsCanAct) {
            // The unit is matched by ID; if it has no unitGO, nothing gets selected.
            if (u.ID == unitsCanAct[_count].ID) {
                if (u.unitGO != null) {
                    if(!u.unitGO.gameObject.activeSelf) {
                        // A unit whose object is inactive flips showAirUnit and reapplies it
                        // through ShowHideAirGroundUnit before being selected.
                        UIManager.showAirUnit = !UIManager.showAirUnit;
                        ShowHideAirGroundUnit(false);
                    }
                    
                    MapGO.selectedUnitGO = u.unitGO;
                    MapGO.selectedUnitGO.SelectUnit(true);
                    
                    // The pan lasts 0.3 s, the same delay HighlighTile waits, so the ring appears
                    // as the camera arrives.
                    StartCoroutine(CenterCameraOnUnitCoroutine(Camera.main.transform.position, new Vector3(MapGO.selectedUnitGO.transform.position.x, MapGO.selectedUnitGO.transform.position.y, Camera.main.transform.position.z), 0.3f));
                    StartCoroutine(HighlighTile(MapGO.selectedUnitGO.transform.position.x, MapGO.selectedUnitGO.transform.position.y));
                    return;
                }
            }
        }
    }

    public void PrevUnit() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (Turns.currPlayer.IsComputer) {
            return;
        }
        if (MapGO.selectedUnitGO != null) {
            MapGO.selectedUnitGO.UpdateAllUnitsInfo();
            if (MapGO.selectedUnitGO.isMoving) {
                return;
            }
        }

        List<Unit> unitsCanAct = new List<Unit>();
        foreach (Unit u in Turns.currPlayer.ListOfUnits) {
            // Allowed to move
            if (!u.IsReserve && u.AsleepState == AsleepStates.NONE && u.ActionPoints != 0 && !u.HasMoved && !u.IsMine && !u.IsSupplyDepot && !u.IsArmourObstacle) {

                if(OrderOfBattleGO.instance.OOBPanel.activeSelf && OrderOfBattleGO.instance.filterType != "All") {
                    if (u.FilterType == OrderOfBattleGO.instance.filterType) {
                        unitsCanAct.Add(u);
                    }
                }
                else if (Input.GetKey(PlayerSettings.GetInstance().NextUnitAir)) {
                    if (u.Type == "Plane") {
                        unitsCanAct.Add(u);
                    }
                }
                else if (Input.GetKey(PlayerSettings.GetInstance().NextUnitNaval)) {
                    if (u.Type == "Boat") {
                        unitsCanAct.Add(u);
                    }
                }
                else if (Input.GetKey(PlayerSettings.GetInstance().NextUnitGround)) {
                    if (u.Type != "Plane" && u.Type != "Boat") {
                        unitsCanAct.Add(u);
                    }
                }
                else {
                    unitsCanAct.Add(u);
                }
            }
        }

        if (unitsCanAct.Count == 0) {
            UIManager.ShowMessage(LocalizationManager.Translate("info-no unit to loop through"), 1);
            return;
        }

        // Step back and wrap: -1 becomes the last index. The upper-bound check also catches a
        // _count left past the end of a list that has since shrunk. Example: with 4 candidates and
        // _count 0, the cursor becomes 3.
        _count -= 1;
        if (_count < 0 || _count >= unitsCanAct.Count) {
            _count = unitsCanAct.Count - 1;
            UIManager.ShowMessage(LocalizationManager.Translate("info-looped through all"), 1);
        }

        if (instance.supplyLine) {
            Destroy(instance.supplyLine);
        }

        foreach (Unit u in unitsCanAct) {
            if (u.ID == unitsCanAct[_count].ID) {
                if (u.unitGO != null) {
                    if (!u.unitGO.gameObject.activeSelf) {
                        UIManager.showAirUnit = !UIManager.showAirUnit;
                        ShowHideAirGroundUnit(false);
                    }

                    MapGO.selectedUnitGO = u.unitGO;
                    MapGO.selectedUnitGO.SelectUnit(true);

                    StartCoroutine(CenterCameraOnUnitCoroutine(Camera.main.transform.position, new Vector3(MapGO.selectedUnitGO.transform.position.x, MapGO.selectedUnitGO.transform.position.y, Camera.main.transform.position.z), 0.3f));
                    StartCoroutine(HighlighTile(MapGO.selectedUnitGO.transform.position.x, MapGO.selectedUnitGO.transform.position.y));
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Waits 0.3 s, places the highlight ring at the given world x and y with z -0.48, and starts
    /// its fade.
    /// </summary>
    public IEnumerator HighlighTile(float p_worldPosX, float p_worldPosY) {
        yield return new WaitForSeconds(0.3f);

        var ring = Instantiate(highlightRingPrefab);
        ring.transform.position = new Vector3(p_worldPosX, p_worldPosY, -0.48f);
        StartCoroutine(ChangeRingOpacity(ring));
    }

    /// <summary>
    /// Fades the ring's SpriteRenderer alpha from 0 to 1 over 0.5 s, then back to 0 over 0.5 s,
    /// then destroys it. Each frame checks for null because the ring may be destroyed elsewhere
    /// during the fades.
    /// </summary>
    private IEnumerator ChangeRingOpacity(GameObject instantiatedRing) {
        if(instantiatedRing == null) {
            yield break;
        }

        var speed = 0.5f;

        // Fade in
        float t = 0;
        while (t < speed) {
            // progress runs from 0 up to just below 1, so the colour is set to exact white after
            // the loop.
            var progress = t / speed;
            if (instantiatedRing != null) {
                instantiatedRing.GetComponent<SpriteRenderer>().color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, progress);
            }
            yield return null;
            t += Time.deltaTime;
        }

        if (instantiatedRing != null) {
            instantiatedRing.GetComponent<SpriteRenderer>().color = Color.white;
        }

        // Fade out
        t = 0;
        while (t < speed) {
            var progress = t / speed;
            if (instantiatedRing != null) {
                instantiatedRing.GetComponent<SpriteRenderer>().color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), progress);
            }
            yield return null;
            t += Time.deltaTime;
        }

        if (instantiatedRing != null) {
            instantiatedRing.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        }
        

        Destroy(instantiatedRing);
    }

    /// <summary>
    /// Same focus as NextUnit but with a 0.2 s pan; the ring still appears after 0.3 s. Needs a
    /// selected unit.
    /// </summary>
    public void CenterCameraOnUnit() {
        StartCoroutine(CenterCameraOnUnitCoroutine(Camera.main.transform.position, new Vector3(MapGO.selectedUnitGO.transform.position.x, MapGO.selectedUnitGO.transform.position.y, Camera.main.transform.position.z), 0.2f));
        StartCoroutine(HighlighTile(MapGO.selectedUnitGO.transform.position.x, MapGO.selectedUnitGO.transform.position.y));
    }


    /// <summary>
    /// Interpolates the camera from pos1 to pos2 over duration seconds, keeping pos1's z
    /// throughout. It then snaps to pos2's x and y with z fixed at -80, whatever the start z was.
    /// Example: duration 0.3 at 60 frames per second gives about 18 interpolation steps.
    /// </summary>
    public IEnumerator CenterCameraOnUnitCoroutine(Vector3 pos1, Vector3 pos2, float duration) {
        var pos2WithCorrectedZ = new Vector3(pos2.x, pos2.y, pos1.z);
        for (float t = 0f; t < duration; t += Time.deltaTime) {
            Camera.main.transform.position = Vector3.Lerp(pos1, pos2WithCorrectedZ, t / duration);
            // yield return 0 resumes on the next frame, like yield return null.
            yield return 0;
        }

        Camera.main.transform.position = new Vector3(pos2.x, pos2.y, -80);
    }
    #endregion

    #endregion
}
