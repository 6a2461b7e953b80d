/*
 * Drives the multiplayer menu in two modes: turn-by-turn games stored on an HTTP server, and
 * realtime Photon rooms. For server games it handles the account requests, hosting by uploading a
 * serialized GameData, listing open, awaiting and archived games, a win/loss leaderboard, and
 * joining or continuing by downloading a binary GameData. For realtime games it creates and joins
 * Photon rooms. Each player's slot, ready and first-move choices travel as custom player
 * properties, and the host streams the map in RPC chunks before loading the level. The GameData
 * singleton is shared by all flows: MapChoice fills it, Host and CR_StartGameCoroutine send it,
 * and the join, continue and RPC paths overwrite its parts. The gameFilter field decides which
 * list the shared parent container shows, and Refresh must fetch games before users because the
 * leaderboard counts come from archived games.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Derives from MonoBehaviourPunCallbacks so Photon invokes the On... overrides below. The base
/// OnEnable registers those callbacks and the base OnDisable removes them, which is why the two
/// overrides here call base first.
/// </summary>
public class MultiplayerMenu : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Base address of the HTTP game server, read from GAME_SERVER_URL when the class is first
    /// used. Endpoint names such as "login" or "host" are appended by plain concatenation, so any
    /// value given there has to end with a slash.
    /// </summary>
    public static readonly string SERVER_IP = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://203.0.113.10:5000/";
    /// <summary>
    /// Keys of the custom properties each Photon player carries inside a realtime room: whether the
    /// player moves first, is ready, which country and which scenario player slot they took.
    /// OnJoinedRoom sets all four and LeaveRoom removes them.
    /// </summary>
    public const string PLAYER_PLAYING_FIRST = "PlrPlgFrst";
    public const string PLAYER_READY = "PlrRdy";
    public const string PLAYER_COUNTRY = "PlyrCtry";
    public const string PLAYER_NAME = "PlyrNme";
    /// <summary>
    /// Room-level property keys, written once in CreateRoom: the parallel arrays of scenario
    /// countries and scenario player names, the map label, and the host's username.
    /// </summary>
    public const string COUNTRIES = "Ctrys";
    public const string PLAYERS = "Plrs";
    public const string MAPNAME = "MpNme";
    public const string HOST = "Hst";
    /// <summary>
    /// Keys of the game-rule room properties. Each value's type has to match the cast
    /// RefreshRoomsSlots applies: int for winter damage and difficulty, bool for the others it
    /// reads.
    /// </summary>
    public const string FOW_SETTING = "FOW";
    public const string DIFFICULTY_SETTING = "Di";
    public const string RESEARCH_SETTING = "Rs";
    public const string COMPLEXSUPPLIES_SETTING = "CS";
    public const string WEATHER_SETTING = "Wthr";
    public const string PRODUCTIONTAKESTIME_SETTING = "Prdtcn";
    public const string PARTISANS_SETTING = "Prtsn";
    public const string MORALE_SETTING = "Mrle";
    public const string WINTER_DAMAGE_SETTING = "WntrDmg";
    public const string INFINITE_AMMOFUEL_SETTING = "Infnte";
    public const string PLANES_ONE_MORE_MOVE_SETTING = "OnMrMvPlns";
    public const string OVERRUN_SETTING = "Ovrn";
    public const string POLICIES_SETTING = "Plcy";
    public const string MANPOWER_SETTING = "Mnpwr";
    public const string ZONEOFCONTROL_SETTING = "ZoC";
    public const string UPKEEP_SETTING = "upkp";

    [Header("Sign in")]
    [SerializeField] private GameObject signin_panel;
    [SerializeField] private TMP_InputField signin_username_inputfield;
    [SerializeField] private TMP_InputField signin_password_inputfield;

    [Header("Sign up")]
    [SerializeField] private GameObject signup_panel;
    [SerializeField] private TMP_InputField signup_username_inputfield;
    [SerializeField] private TMP_InputField signup_password_inputfield;
    [SerializeField] private TMP_InputField signup_email_inputfield;

    [Header("Delete account")]
    [SerializeField] private GameObject deleteAccount_panel;
    [SerializeField] private TMP_InputField deleteAccount_username_inputfield;
    [SerializeField] private TMP_InputField deleteAccount_password_inputfield;

    [Header("Reset password")]
    [SerializeField] private GameObject password_reset_panel;
    [SerializeField] private TMP_InputField username_reset_inputfield;
    [SerializeField] private TMP_InputField email_reset_inputfield;
    /// <summary>
    /// These reset-step widgets are made visible by RequestNewPassword once the server accepts the
    /// username and email; SetNewPassword then reads the new password, its confirmation and the PIN
    /// from them.
    /// </summary>
    [SerializeField] private TextMeshProUGUI new_password_text;
    [SerializeField] private TMP_InputField new_password_inputfield;
    [SerializeField] private TextMeshProUGUI new_password_confirmation_text;
    [SerializeField] private TMP_InputField new_password_confirmation_inputfield;
    [SerializeField] private TextMeshProUGUI pin_text;
    [SerializeField] private TMP_InputField pin_inputfield;
    [SerializeField] private GameObject set_new_password_button;

    [Header("EULA")]
    [SerializeField] private Toggle eula_toggle;
    [SerializeField] private GameObject eula_panel;

    [Header("Host")]
    [SerializeField] private GameObject scenariosSlot_prefab;
    /// <summary>
    /// When this is on at Host time, every scenario player's faction is set to its own country;
    /// MapChoice makes the toggle visible.
    /// </summary>
    [SerializeField] private Toggle FFAToggle;
    [SerializeField] private GameObject playerSlotScenario_prefab;
    [SerializeField] private GameObject hostPanel;
    [SerializeField] private Transform listOfMapContainerParent;
    /// <summary>
    /// Holds the per-scenario-player rows that MapChoice builds for the host tab.
    /// </summary>
    [SerializeField] private Transform playerInfoContainer_Transform;
    [SerializeField] private TMP_InputField scenarios_inputfield;

    [Header("Headers")]
    [SerializeField] private GameObject header_openGames;
    [SerializeField] private GameObject header_continueGames;
    [SerializeField] private GameObject header_archivedGames;
    [SerializeField] private GameObject header_all_players;
    [SerializeField] private GameObject header_photonRooms;
    [SerializeField] private GameObject header_photonPlayers;

    [Header("Texts")]
    [SerializeField] private TextMeshProUGUI noGameHosted_text;
    [SerializeField] private TextMeshProUGUI loserFriday_text;
    [SerializeField] private TextMeshProUGUI numberOfPlayers_text;
    [SerializeField] private TextMeshProUGUI multiplayerVersion_text;

    [Header("Prefabs")]
    [SerializeField] private GameObject openGame_prefab;
    [SerializeField] private GameObject user_prefab;
    [SerializeField] private GameObject continueGame_prefab;
    [SerializeField] private GameObject archivedGame_prefab;
    [SerializeField] private GameObject roomSlot_prefab;
    [SerializeField] private GameObject playerSlot_prefab;

    [Header("Panels")]
    [SerializeField] private GameObject lobbyContainerBackground;
    [SerializeField] private GameObject lobbies_panel;
    [SerializeField] private GameObject chat_panel;

    [Header("Buttons")]
    [SerializeField] private GameObject join_button;
    [SerializeField] private GameObject continue_button;
    [SerializeField] private GameObject delete_button;
    [SerializeField] private GameObject leaveRoom_button;
    [SerializeField] private GameObject start_button;
    [SerializeField] private GameObject hostPBEM_button;
    [SerializeField] private GameObject hostRealtime_button;

    [Header("Other")]
    [SerializeField] private GameObject bubbleHostedGames;
    [SerializeField] private Text hostedGamesNumber;
    /// <summary>
    /// Shared container for whatever list the current tab shows: server games, users, Photon rooms
    /// or room players. ClearAllSlotsInParent empties it before each rebuild.
    /// </summary>
    [SerializeField] private Transform parent;
    /// <summary>
    /// The option text of this dropdown is used directly as the Photon region name, by
    /// ConnectToRegion and again by OnDisconnected.
    /// </summary>
    [SerializeField] private TMP_Dropdown _serverRegion_dropdown;

    /// <summary>
    /// Set by ChooseMap when a game row is clicked; JoinOpenGame, ContinueGame and DeleteGame act
    /// on it, and it stays null until a row is chosen.
    /// </summary>
    private OnlineGame selectedPBEMgame;
    /// <summary>
    /// Replaced as a whole on each successful search; its archived entries feed the leaderboard
    /// counts.
    /// </summary>
    private Dictionary<string, OnlineGame> games;
    /// <summary>
    /// Rebuilt by CalculateAndOrderUsersRatio and reordered by OrganizeLeaderboard;
    /// GenerateAllSlotsUI lays out rows in this dictionary's enumeration order.
    /// </summary>
    private Dictionary<string, OnlineUser> users;
    /// <summary>
    /// Flips after every OrganizeLeaderboard call and is shared by all columns.
    /// </summary>
    private bool ascending;
    /// <summary>
    /// Receive buffer for map chunks sent by RPC_SendAll; it is emptied only in OnEnable and
    /// OnDisable.
    /// </summary>
    private byte[] mapInBits;
    /// <summary>
    /// Set by ConnectToRegion so OnDisconnected knows a client-requested disconnect should be
    /// followed by a connection to the newly chosen region.
    /// </summary>
    private bool _changingRegion;
    /// <summary>
    /// Merged from Photon's partial room-list updates and keyed by room name.
    /// </summary>
    private Dictionary<string, Photon.Realtime.RoomInfo> _cachedRoomList = new Dictionary<string, Photon.Realtime.RoomInfo>();
    /// <summary>
    /// Current tab. The values "open", "awaiting" and "archived" are also compared with
    /// OnlineGame.status, so they must match the status strings the server sends; the other values
    /// used are "host", "players", "chat", "realtime" and "Refresh".
    /// </summary>
    private string gameFilter = "open";
    /// <summary>
    /// Sent with login, sign-up and account deletion.
    /// </summary>
    private string platform = "";

    private void Awake()
    {
        platform = "Windows";
        games = new Dictionary<string, OnlineGame>();
        users = new Dictionary<string, OnlineUser>();
        // Lets PhotonNetwork.LoadLevel, called by the master in CR_StartGameCoroutine, load the
        // same scene on every client in the room.
        PhotonNetwork.AutomaticallySyncScene = true;
    }

    private void Start()
    {
        if (!string.IsNullOrEmpty(PlayerSettings.GetInstance().Username))
            signin_username_inputfield.text = PlayerSettings.GetInstance().Username;

        if (!string.IsNullOrEmpty(PlayerSettings.GetInstance().Password))
            signin_password_inputfield.text = PlayerSettings.GetInstance().Password;

        // With neither a saved username nor a saved password the menu opens on sign-up; if either
        // one is saved it opens on sign-in with the fields prefilled.
        if (string.IsNullOrEmpty(PlayerSettings.GetInstance().Username) && string.IsNullOrEmpty(PlayerSettings.GetInstance().Password))
        {
            signin_panel.SetActive(false);
            signup_panel.SetActive(true);
        }
        else
        {
            signin_panel.SetActive(true);
            signup_panel.SetActive(false);
        }

        // When the main menu raises this flag, the prefilled fields are used to sign in at once;
        // SignIn clears the flag only after a successful login.
        if (MainMenu.needsToLoadMultiplayerMenu)
            SignIn();
    }

    /// <summary>
    /// Posts an empty form to search_users and expects a JSON object of users keyed by id. A
    /// network, HTTP-read or JSON error is shown as a message and leaves users unchanged.
    /// </summary>
    public async Task GetAllUsersAsync()
    {
        try
        {
            FormUrlEncodedContent content = new FormUrlEncodedContent(new Dictionary<string, string>());
            HttpResponseMessage response = await MainMenu.client.PostAsync(SERVER_IP + "search_users", content);
            string result = await response.Content.ReadAsStringAsync();
            CalculateAndOrderUsersRatio(JsonConvert.DeserializeObject<Dictionary<string, OnlineUser>>(result));
        }
        catch (Exception e)
        {
            UIManager.ShowMessage(e.Message, 2f);
        }
    }

    /// <summary>
    /// Counts each user's wins and losses from the archived entries of games, so GetAllGamesAsync
    /// must have run first, as Refresh ensures. It also sets the ratio, checks win-count
    /// achievements for the local user, and stores the users sorted for display.
    /// </summary>
    private void CalculateAndOrderUsersRatio(Dictionary<string, OnlineUser> dicOfUnorderedUsers)
    {
        // The archived games are filtered once and reused for every user rather than rescanned per
        // user.
        List<KeyValuePair<string, OnlineGame>> archivedGames = games.Where(game => game.Value.status == "archived").ToList();
        bool localUserFound = false;
        string localUsername = PlayerSettings.GetInstance().Username;

        foreach (KeyValuePair<string, OnlineUser> user in dicOfUnorderedUsers)
        {
            foreach (KeyValuePair<string, OnlineGame> game in archivedGames)
            {
                // Each archived game adds one win to the user named in userWin and one loss to the
                // user named in userLost, on top of the counts the server sent.
                if (game.Value.userWin == user.Value.username)
                    user.Value.matchWon++;
                if (game.Value.userLost == user.Value.username)
                    user.Value.matchLost++;
            }

            // With no losses the ratio is the win count itself, so 5 wins and 0 losses gives 5.
            // Otherwise wins are divided by losses as floats and passed to Truncate with 2, so 7
            // wins and 3 losses gives 2.333... before truncation.
            user.Value.ratio = user.Value.matchLost == 0 ? user.Value.matchWon : StaticClass.Truncate((float)user.Value.matchWon / (float)user.Value.matchLost, 2);

            // Only the first entry whose username matches the local user is checked. The
            // achievements fire at exact counts, so a player whose wins jump from 9 to 11 between
            // refreshes never meets the 10-win check here.
            if (!localUserFound && user.Value.username == localUsername)
            {
                localUserFound = true;
                if (user.Value.matchWon == 1)
                    SteamManager.UnlockAchievement("Win1Game");
                if (user.Value.matchWon == 10)
                    SteamManager.UnlockAchievement("Win10Games");
                if (user.Value.matchWon == 50)
                    SteamManager.UnlockAchievement("Win50Games");
                if (user.Value.matchWon == 100)
                    SteamManager.UnlockAchievement("Win100Games");
                if (user.Value.matchLost == 1)
                    SteamManager.UnlockAchievement("Lose1Game");
            }
        }

        // On Fridays users are ordered by losses, most first, and the loser banner is shown; the
        // return skips the win ordering below.
        if (DateTime.Today.DayOfWeek == DayOfWeek.Friday)
        {
            users = dicOfUnorderedUsers.OrderByDescending(x => x.Value.matchLost).ToDictionary(x => x.Key, x => x.Value);
            loserFriday_text.gameObject.SetActive(true);
            return;
        }

        // On other days the order is by wins, most first; ToDictionary inserts entries in that
        // order, and GenerateAllSlotsUI walks them in that order.
        users = dicOfUnorderedUsers.OrderByDescending(x => x.Value.matchWon).ToDictionary(x => x.Key, x => x.Value);
    }

    /// <summary>
    /// Rebuilds the host tab's scenario list in up to three sections, each under a non-clickable
    /// header: quick games, local saves while Photon is connected, and campaign scenarios. The
    /// search field filters entries, and clicking an entry calls MapChoice with the file's full
    /// path. The custom map list is refreshed first through GetAllCustomUserMadeMaps.
    /// </summary>
    public void RefreshListOfMaps()
    {
        MainMenu.GetAllCustomUserMadeMaps(false);
        TextMeshProUGUI slotText;
        GameObject slot;

        // The true argument includes inactive rows. GetComponentsInChildren also returns the
        // container itself, hence the check. Destroy takes effect at the end of the frame.
        foreach (Transform child in listOfMapContainerParent.GetComponentsInChildren<Transform>(true))
        {
            if (child != listOfMapContainerParent)
                Destroy(child.gameObject);
        }

        // Player rows left from an earlier map choice are removed; without the true argument only
        // active rows are found here.
        foreach (Transform child in playerInfoContainer_Transform.GetComponentsInChildren<Transform>())
        {
            if (child != playerInfoContainer_Transform.transform)
                Destroy(child.gameObject);
        }

        if (MainMenu.listOfAllMapsQuickGame.Count > 0)
        {
            slot = Instantiate(scenariosSlot_prefab, listOfMapContainerParent);
            slot.name = "QUICK GAMES";
            // Removing the Button turns this row into a plain header that does nothing when
            // clicked.
            Destroy(slot.GetComponentInChildren<Button>());
            slotText = slot.GetComponentInChildren<TextMeshProUGUI>();
            slotText.text = LocalizationManager.Translate("txt-standalone scenarios");
            slotText.fontStyle = FontStyles.UpperCase;
            slotText.alignment = TextAlignmentOptions.Midline;
            slotText.color = MainMenu.yellowColor;
            slot.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        // Maps each .sav file to its localized display name; the same dictionary is cleared and
        // reused for campaigns further down.
        Dictionary<FileInfo, string> localizedMaps = new Dictionary<FileInfo, string>();
        foreach (FileInfo mapFile in MainMenu.listOfAllMapsQuickGame)
        {
            if (mapFile.Extension == ".sav")
                localizedMaps.Add(mapFile, StaticClass.GetLocalizedScenario(mapFile));
        }

        foreach (KeyValuePair<FileInfo, string> files in localizedMaps)
        {
            // Case-insensitive substring match on the localized name; an empty search field lets
            // every entry through.
            if (string.IsNullOrEmpty(scenarios_inputfield.text) || files.Value.ToLower().Contains(scenarios_inputfield.text.ToLower()))
            {
                slot = Instantiate(scenariosSlot_prefab, listOfMapContainerParent);
                slotText = slot.GetComponentInChildren<TextMeshProUGUI>();
                slotText.text = files.Value;
                // The completion lookup uses the localized name before dots and underscores are
                // replaced, so CompletedScenarioz keys have to be in that raw form.
                if (PlayerSettings.GetInstance().CompletedScenarioz.ContainsKey(slotText.text))
                {
                    if (PlayerSettings.GetInstance().CompletedScenarioz[slotText.text].Contains("Allies"))
                        slot.transform.Find("Won allies").gameObject.SetActive(true);
                    if (PlayerSettings.GetInstance().CompletedScenarioz[slotText.text].Contains("Axis"))
                        slot.transform.Find("Won axis").gameObject.SetActive(true);
                }
                // Dots and underscores become spaces only in the shown label, after the lookup
                // above.
                slotText.text = slotText.text.Replace('.', ' ');
                slotText.text = slotText.text.Replace('_', ' ');
                // The foreach variable is fresh on each iteration in C#, so each button's lambda
                // keeps its own file path.
                slot.GetComponentInChildren<Button>().onClick.AddListener(() => MapChoice(files.Key.FullName));
                slot.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        // Local saves are offered only while Photon is connected, as they can only be hosted as
        // realtime rooms through hostRealtime_button.
        if (PhotonNetwork.IsConnected)
        {
            FileInfo[] saveFiles = new DirectoryInfo(Application.persistentDataPath + "/Saves").GetFiles();
            if (saveFiles.Length != 0)
            {
                slot = Instantiate(scenariosSlot_prefab, listOfMapContainerParent);
                slot.name = "SAVES";
                Destroy(slot.GetComponentInChildren<Button>());
                slotText = slot.GetComponentInChildren<TextMeshProUGUI>();
                slotText.text = LocalizationManager.Translate("txt-saves");
                slotText.color = MainMenu.yellowColor;
                slotText.fontStyle = FontStyles.UpperCase;
                slotText.alignment = TextAlignmentOptions.Midline;
                slot.transform.localScale = new Vector3(1f, 1f, 1f);

                foreach (FileInfo mapFile in saveFiles)
                {
                    if (mapFile.Extension != ".sav")
                        continue;

                    // Unlike the other two sections, this filter matches the file name and is
                    // case-sensitive.
                    if (string.IsNullOrEmpty(scenarios_inputfield.text) || mapFile.Name.Contains(scenarios_inputfield.text))
                    {
                        slot = Instantiate(scenariosSlot_prefab, listOfMapContainerParent);
                        slot.name = mapFile.FullName;
                        slot.GetComponentInChildren<TextMeshProUGUI>().text = StaticClass.GetFileNameWithoutExtension(mapFile);
                        slot.GetComponentInChildren<Button>().onClick.AddListener(() => MapChoice(mapFile.FullName));
                        slot.transform.localScale = new Vector3(1f, 1f, 1f);
                    }
                }
            }
        }

        if (MainMenu.listOfAllCampaigns.Count > 0)
        {
            slot = Instantiate(scenariosSlot_prefab, listOfMapContainerParent);
            slot.name = "CAMPAIGN SCENARIOS";
            Destroy(slot.GetComponentInChildren<Button>());
            slotText = slot.GetComponentInChildren<TextMeshProUGUI>();
            slotText.text = LocalizationManager.Translate("txt-campaign scenarios");
            slotText.color = MainMenu.yellowColor;
            slotText.fontStyle = FontStyles.UpperCase;
            slotText.alignment = TextAlignmentOptions.Midline;
            slot.transform.localScale = new Vector3(1f, 1f, 1f);

            // Sorts MainMenu's shared campaign list by file name in place, so the new order
            // persists outside this menu too.
            MainMenu.listOfAllCampaigns = MainMenu.listOfAllCampaigns.OrderBy(x => x.Name).ToList();

            localizedMaps.Clear();
            foreach (FileInfo campaignFile in MainMenu.listOfAllCampaigns)
            {
                if (campaignFile.Extension == ".sav")
                    localizedMaps.Add(campaignFile, StaticClass.GetLocalizedScenario(campaignFile));
            }

            foreach (KeyValuePair<FileInfo, string> files in localizedMaps)
            {
                if (string.IsNullOrEmpty(scenarios_inputfield.text) || files.Value.ToLower().Contains(scenarios_inputfield.text.ToLower()))
                {
                    slot = Instantiate(scenariosSlot_prefab, listOfMapContainerParent);
                    slot.name = files.Key.Name;
                    slotText = slot.GetComponentInChildren<TextMeshProUGUI>();
                    slotText.text = files.Value;
                    if (PlayerSettings.GetInstance().CompletedScenarioz.ContainsKey(slotText.text))
                    {
                        if (PlayerSettings.GetInstance().CompletedScenarioz[slotText.text].Contains("Allies"))
                            slot.transform.Find("Won allies").gameObject.SetActive(true);
                        if (PlayerSettings.GetInstance().CompletedScenarioz[slotText.text].Contains("Axis"))
                            slot.transform.Find("Won axis").gameObject.SetActive(true);
                    }
                    slotText.text = slotText.text.Replace('.', ' ');
                    slotText.text = slotText.text.Replace('_', ' ');
                    // Three GetParent steps climb from the file to the folder three levels above
                    // it. For a file at Side/A/B/file.sav the steps give B, then A, then Side, and
                    // Side's name is localized and appended to the label after " - ".
                    string campaignSideFolder = Directory.GetParent(Directory.GetParent(Directory.GetParent(files.Key.FullName).ToString()).ToString()).ToString();
                    slotText.text = slotText.text + " - " + StaticClass.GetLocalizedCampaignSide(new DirectoryInfo(campaignSideFolder).Name);
                    slot.GetComponentInChildren<Button>().onClick.AddListener(() => MapChoice(files.Key.FullName));
                    slot.transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
        }
    }

    /// <summary>
    /// Loads the chosen scenario into the GameData singleton and builds one row per scenario
    /// player, with a flag, a first-move toggle, an AI/human dropdown and an income slider. Both
    /// host buttons are hidden first. The realtime one comes back as soon as the load works; the
    /// PBEM one only returns through CheckIfCanHost.
    /// </summary>
    public void MapChoice(string p_mapPath)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        hostPBEM_button.SetActive(false);
        hostRealtime_button.SetActive(false);
        // selectedMap is set before loading, so it names the chosen file even when the load fails.
        MainMenu.selectedMap = new FileInfo(p_mapPath);

        try
        {
            GameData.GetInstance().Load(p_mapPath);
            hostRealtime_button.SetActive(true);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-loading map"), 2f);
            hostRealtime_button.SetActive(false);
            return;
        }

        foreach (Transform child in playerInfoContainer_Transform.GetComponentsInChildren<Transform>())
        {
            if (child != playerInfoContainer_Transform)
                Destroy(child.gameObject);
        }

        // Every player is reset to computer, not first, income 10 (shown as 100%). A fresh choice
        // therefore has no humans and no first player, and the PBEM button stays hidden until the
        // user sets them.
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            player.IsPlayingFirst = false;
            player.IsComputer = true;
            player.IncomeModifier = 10;

            GameObject playerSlot = Instantiate(playerSlotScenario_prefab, playerInfoContainer_Transform);
            playerSlot.name = player.Name;

            // Every descendant carrying a Toggle, TMP_Dropdown or Slider gets wired, so the wiring
            // depends on what the row prefab contains rather than on child names, except for the
            // flag image.
            foreach (Transform child in playerSlot.GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.name == "Player country image")
                    child.transform.Find("Flag image").GetComponent<Image>().sprite = StaticClass.GetFlagSprite(player.Country);

                if (child.gameObject.TryGetComponent(out Toggle toggle))
                    toggle.onValueChanged.AddListener(isOn => SetPlaysFirst(player, toggle));

                if (child.gameObject.TryGetComponent(out TMP_Dropdown dropdown))
                {
                    // The two options are appended to whatever the prefab's dropdown already
                    // holds; ChangeConfiguration later reads the selected option's text.
                    dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("drpdwn-IA")));
                    dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("drpdwn-human")));
                    dropdown.RefreshShownValue();
                    dropdown.onValueChanged.AddListener(index => ChangeConfiguration(player, dropdown));
                }

                if (child.gameObject.TryGetComponent(out Slider slider))
                {
                    // The slider value is set before the listener is added, so building the row
                    // does not call ChangePlayerIncome or play its sound.
                    slider.value = player.IncomeModifier;
                    slider.onValueChanged.AddListener(value => ChangePlayerIncome(player, slider));
                    slider.GetComponentInChildren<TextMeshProUGUI>().text = (player.IncomeModifier * 10).ToString() + "%";
                }
            }

            playerSlot.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        FFAToggle.gameObject.SetActive(true);
    }

    /// <summary>
    /// Makes the given player the only one moving first, both in the data and on screen.
    /// SetIsOnWithoutNotify changes the toggles without firing their listeners, which would
    /// otherwise call back into this method. Clicking an already-on toggle turns it off and then
    /// forces it back on, so exactly one toggle stays on.
    /// </summary>
    public void SetPlaysFirst(Player p_player, Toggle p_toggle)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        foreach (Player player in GameData.GetInstance().listOfPlayers)
            player.IsPlayingFirst = false;
        p_player.IsPlayingFirst = true;

        foreach (Toggle toggle in playerInfoContainer_Transform.GetComponentsInChildren<Toggle>())
            toggle.SetIsOnWithoutNotify(false);
        p_toggle.SetIsOnWithoutNotify(true);

        CheckIfCanHost();
    }

    /// <summary>
    /// The row is found from the name of the clicked button's parent, which MapChoice sets to the
    /// player's Name; each player with that name is flipped between computer (button green) and
    /// human (button white).
    /// </summary>
    public void SetComputer()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        GameObject selectedButton = EventSystem.current.currentSelectedGameObject;
        string playerName = selectedButton.transform.parent.name;

        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (playerName == player.Name)
            {
                if (player.IsComputer)
                {
                    player.IsComputer = false;
                    selectedButton.GetComponent<Image>().color = new Color(1f, 1f, 1f);
                }
                else
                {
                    player.IsComputer = true;
                    selectedButton.GetComponent<Image>().color = new Color(0f, 1f, 0f);
                }
            }
        }

        CheckIfCanHost();
    }

    /// <summary>
    /// The cast to byte drops any fraction of the slider value; a value of 7 stores 7 and shows
    /// "70%".
    /// </summary>
    public void ChangePlayerIncome(Player p_player, Slider p_slider)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        p_player.IncomeModifier = (byte)p_slider.value;
        p_slider.GetComponentInChildren<TextMeshProUGUI>().text = (p_player.IncomeModifier * 10).ToString() + "%";
    }

    /// <summary>
    /// Decides from the selected option's display text rather than its index, so the result follows
    /// the wording of the labels MapChoice added; the hosting check runs afterwards.
    /// </summary>
    public void ChangeConfiguration(Player p_player, TMP_Dropdown p_dropdown)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        p_player.IsComputer = p_dropdown.options[p_dropdown.value].text.Contains("AI");
        CheckIfCanHost();
    }

    /// <summary>
    /// PBEM hosting needs exactly two human players and someone moving first. In a four-player
    /// scenario with two humans and one first player the button shows; with three humans it stays
    /// hidden.
    /// </summary>
    private void CheckIfCanHost()
    {
        bool canHost = true;
        int humanPlayers = 0;
        bool somebodyPlaysFirst = false;

        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (!player.IsComputer)
                humanPlayers++;
            if (player.IsPlayingFirst)
                somebodyPlaysFirst = true;
        }

        if (!somebodyPlaysFirst)
            canHost = false;
        if (humanPlayers != 2)
            canHost = false;

        hostPBEM_button.SetActive(canHost);
    }

    /// <summary>
    /// Hosts the loaded scenario as a server game in two requests: "host" returns the new game's
    /// ID, then "upload" receives the serialized GameData as a file. Both host buttons stay hidden
    /// after either outcome until MapChoice runs again.
    /// </summary>
    public async void Host()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        UIManager.ShowMessage(LocalizationManager.Translate("info-upload start"), 2f);
        hostPBEM_button.SetActive(false);
        hostRealtime_button.SetActive(false);

        // The map is marked as an online, non-campaign, non-official game, with its follow-up map
        // links cleared and the local username as Player1.
        GameData.GetInstance().map.IsOnlineGame = true;
        GameData.GetInstance().map.IsCampaign = false;
        GameData.GetInstance().map.NextMap = null;
        GameData.GetInstance().map.NextMap2 = null;
        GameData.GetInstance().map.NextMapDefeat = null;
        GameData.GetInstance().map.NextMap2Defeat = null;
        GameData.GetInstance().map.IsOfficial = false;
        GameData.GetInstance().map.Player1 = PlayerSettings.GetInstance().Username;
        GameData.GetInstance().messages = new List<string>();
        GameData.GetInstance().ironManMode = false;
        // Settings are generated before serialization so they travel inside the uploaded file.
        GameData.GetInstance().GenerateGameSettings(true);

        string countryOfFirstHumanPlayer = "";
        bool playingFirst = false;
        // Scans in list order for the first human at or after the first-moving player. With A
        // (AI), B (first, AI), C (human), D (human), C's country is sent. If no human comes after
        // the first player, an empty string is sent.
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (player.IsPlayingFirst)
                playingFirst = true;
            if (playingFirst && !player.IsComputer)
            {
                countryOfFirstHumanPlayer = player.Country;
                break;
            }
        }

        // With free-for-all on, each player's faction becomes its own country, so every nation
        // stands alone.
        if (FFAToggle.isOn)
        {
            foreach (Player player in GameData.GetInstance().listOfPlayers)
                player.Faction = player.Country;
        }

        try
        {
            // These fields describe the game in the server's open-games list; "nation" is the
            // country found above.
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "username", PlayerSettings.GetInstance().Username },
                { "mapSize", GameData.GetInstance().map.SizeX.ToString() + " x " + GameData.GetInstance().map.SizeY.ToString() },
                { "mapName", GameData.GetInstance().map.ScenarioName },
                { "mapYear", GameData.GetInstance().map.Date.Year.ToString() },
                { "nation", countryOfFirstHumanPlayer }
            };

            FormUrlEncodedContent content = new FormUrlEncodedContent(values);
            HttpResponseMessage hostResponse = await MainMenu.client.PostAsync(SERVER_IP + "host", content);
            // The whole reply body is taken as the game ID, with no parsing.
            string mapID = await hostResponse.Content.ReadAsStringAsync();
            Debug.Log("Map ID: " + mapID);
            // The ID is put on the map before serialization, so the uploaded file carries it, and
            // the file is named ID.sav.
            GameData.GetInstance().map.ID = mapID;

            byte[] mapBytes = StaticClass.ObjectToByteArray(GameData.GetInstance());
            MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent();
            multipartFormDataContent.Add(new ByteArrayContent(mapBytes, 0, mapBytes.Length), "file", mapID + ".sav");

            HttpResponseMessage responseUpload = await MainMenu.client.PostAsync(SERVER_IP + "upload", multipartFormDataContent);
            Debug.Log(await responseUpload.Content.ReadAsStringAsync());
            Debug.Log(responseUpload);

            // Only the upload status decides the outcome. On success the view switches to the
            // "open" tab, which refreshes the list.
            if (responseUpload.IsSuccessStatusCode)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("info-game hosted"), 2f);
                SetFilter("open");
                SteamManager.UnlockAchievement("HostAGame");
                return;
            }

            UIManager.ShowMessage(LocalizationManager.Translate("error-game host"), 2f);
        }
        catch (Exception ex)
        {
            UIManager.ShowMessage(ex.Message, 2f);
        }
    }

    public void OpenAccount()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        signin_panel.SetActive(false);
        signup_panel.SetActive(true);
    }

    public void ManageEULAPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        eula_panel.SetActive(!eula_panel.activeSelf);
    }

    /// <summary>
    /// Does nothing until a username is stored. Otherwise it posts the username to "search" and
    /// replaces games with the returned JSON dictionary.
    /// </summary>
    public async Task GetAllGamesAsync()
    {
        if (string.IsNullOrEmpty(PlayerSettings.GetInstance().Username))
            return;

        try
        {
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "username", PlayerSettings.GetInstance().Username }
            };
            FormUrlEncodedContent content = new FormUrlEncodedContent(values);
            HttpResponseMessage search_response = await MainMenu.client.PostAsync(SERVER_IP + "search", content);
            string result = await search_response.Content.ReadAsStringAsync();
            Debug.Log(search_response);

            // The literal reply is checked before the status code; this reply empties the local
            // list.
            if (result == "No open lobbies")
            {
                games.Clear();
                return;
            }

            // On a 500 the previous games dictionary is kept.
            if ((int)search_response.StatusCode == 500)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-server error"), 2f);
                return;
            }

            games = JsonConvert.DeserializeObject<Dictionary<string, OnlineGame>>(result);
        }
        catch (Exception e)
        {
            UIManager.ShowMessage(e.Message, 2f);
        }
    }

    /// <summary>
    /// Redraws the shared list for the current tab. Realtime rows are drawn by RefreshRoomsSlots
    /// and RefreshPlayersSlots, so nothing is drawn here for that tab.
    /// </summary>
    private void GenerateAllSlotsUI()
    {
        if (gameFilter == "realtime")
            return;

        ClearAllSlotsInParent();

        if (gameFilter == "players")
        {
            foreach (KeyValuePair<string, OnlineUser> user in users)
            {
                // Users with no wins and no losses are left out, as are users whose platform is
                // "Mobile" or "PC".
                if (user.Value.matchLost == 0 && user.Value.matchWon == 0)
                    continue;
                if (user.Value.platform == "Mobile" || user.Value.platform == "PC")
                    continue;

                GameObject userSlot = Instantiate(user_prefab, parent);
                // Every text in the local user's row is coloured yellow.
                bool isLocalUser = user.Value.username == PlayerSettings.GetInstance().Username;

                foreach (TextMeshProUGUI text in userSlot.GetComponentsInChildren<TextMeshProUGUI>())
                {
                    switch (text.name)
                    {
                        case "Won":
                            text.text = user.Value.matchWon.ToString();
                            break;
                        case "Lost":
                            text.text = user.Value.matchLost.ToString();
                            break;
                        case "Ratio":
                            text.text = user.Value.ratio.ToString();
                            break;
                        case "Username":
                            text.text = user.Value.username;
                            break;
                        case "Join date":
                            text.text = user.Value.created_on;
                            break;
                        case "Platform":
                            text.text = user.Value.platform;
                            break;
                        case "Last login":
                            text.text = user.Value.last_login;
                            break;
                    }

                    if (isLocalUser)
                        text.color = MainMenu.yellowColor;
                }
            }
            return;
        }

        foreach (KeyValuePair<string, OnlineGame> game in games)
        {
            // Only games whose status equals the tab name are listed.
            if (game.Value.status != gameFilter)
                continue;

            // Archived and awaiting games appear only to their host or joiner; open games appear
            // to everyone.
            bool isPrivateStatus = game.Value.status == "archived" || game.Value.status == "awaiting";
            bool isParticipant = game.Value.userHost == PlayerSettings.GetInstance().Username || game.Value.userJoin == PlayerSettings.GetInstance().Username;
            if (isPrivateStatus && !isParticipant)
                continue;

            GameObject gameSlot;
            if (gameFilter == "open")
                gameSlot = Instantiate(openGame_prefab, parent);
            else if (gameFilter == "awaiting")
                gameSlot = Instantiate(continueGame_prefab, parent);
            else
                gameSlot = Instantiate(archivedGame_prefab, parent);

            gameSlot.name = game.Value.mapID;
            gameSlot.transform.localScale = new Vector3(1f, 1f, 1f);
            // game is a fresh variable on each iteration, so each row's click selects its own
            // entry.
            gameSlot.GetComponent<Button>().onClick.AddListener(() => ChooseMap(game.Value));

            // Texts are filled by child object name; a text whose name matches no case keeps the
            // prefab's content.
            foreach (TextMeshProUGUI text in gameSlot.GetComponentsInChildren<TextMeshProUGUI>())
            {
                switch (text.name)
                {
                    case "Map name":
                        text.text = game.Value.mapName;
                        break;
                    case "Map size":
                        text.text = game.Value.mapSize;
                        break;
                    case "Map year":
                        text.text = game.Value.mapYear;
                        break;
                    case "Map host":
                        text.text = game.Value.userHost;
                        break;
                    case "Join country":
                        text.text = StaticClass.GetLocalizedCountry(game.Value.mapNation);
                        break;
                    case "Creation date":
                        text.text = game.Value.created_on;
                        break;
                    case "Player's turn":
                        text.text = game.Value.userTurn;
                        break;
                    case "Last played date":
                        text.text = game.Value.last_turn;
                        break;
                    case "Winner":
                        text.text = game.Value.userWin;
                        break;
                    case "Loser":
                        text.text = game.Value.userLost;
                        break;
                    case "Date":
                        text.text = game.Value.end;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Hides every button, header and panel, then turns on the set for the chosen tab. Most tabs
    /// first leave any Photon room; chat and realtime do not. Every value except "Refresh" ends in
    /// a Refresh call whose task is not awaited.
    /// </summary>
    public void SetFilter(string value)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        gameFilter = value;
        join_button.SetActive(false);
        continue_button.SetActive(false);
        delete_button.SetActive(false);
        leaveRoom_button.SetActive(false);
        header_openGames.SetActive(false);
        header_continueGames.SetActive(false);
        header_archivedGames.SetActive(false);
        header_all_players.SetActive(false);
        header_photonRooms.SetActive(false);
        header_photonPlayers.SetActive(false);
        chat_panel.SetActive(false);
        lobbyContainerBackground.SetActive(false);
        hostPanel.SetActive(false);

        switch (gameFilter)
        {
            case "host":
                LeaveRoom();
                ClearAllSlotsInParent();
                header_openGames.SetActive(true);
                hostPanel.SetActive(true);
                RefreshListOfMaps();
                break;
            case "open":
                LeaveRoom();
                ClearAllSlotsInParent();
                header_openGames.SetActive(true);
                lobbyContainerBackground.SetActive(true);
                break;
            case "awaiting":
                LeaveRoom();
                ClearAllSlotsInParent();
                header_continueGames.SetActive(true);
                lobbyContainerBackground.SetActive(true);
                break;
            case "archived":
                LeaveRoom();
                ClearAllSlotsInParent();
                header_archivedGames.SetActive(true);
                lobbyContainerBackground.SetActive(true);
                break;
            case "players":
                LeaveRoom();
                ClearAllSlotsInParent();
                header_all_players.SetActive(true);
                lobbyContainerBackground.SetActive(true);
                break;
            case "chat":
                ClearAllSlotsInParent();
                chat_panel.SetActive(true);
                MultiplayerChat.instance.notification.SetActive(false);
                break;
            case "realtime":
                lobbyContainerBackground.SetActive(true);
                ClearAllSlotsInParent();
                // Inside a room the tab lists the room's players; outside it lists the cached
                // rooms.
                if (PhotonNetwork.InRoom)
                {
                    header_photonPlayers.SetActive(true);
                    leaveRoom_button.SetActive(true);
                    RefreshPlayersSlots();
                }
                else
                {
                    header_photonRooms.SetActive(true);
                    RefreshRoomsSlots();
                }
                break;
            // "Refresh" stores that filter, leaves everything hidden, and returns without
            // reloading.
            case "Refresh":
                return;
        }

        Refresh();
    }

    /// <summary>
    /// For an open game, its host gets the delete button and anyone else gets join. For an awaiting
    /// game, continue appears only on the local user's turn, while delete appears for either
    /// participant. Archived games get no buttons.
    /// </summary>
    public void ChooseMap(OnlineGame game)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        selectedPBEMgame = game;
        join_button.SetActive(false);
        continue_button.SetActive(false);
        delete_button.SetActive(false);

        if (gameFilter == "open")
        {
            if (game.userHost == PlayerSettings.GetInstance().Username)
            {
                delete_button.SetActive(true);
                return;
            }
            join_button.SetActive(true);
            return;
        }

        if (gameFilter == "awaiting")
        {
            if (selectedPBEMgame.userTurn == PlayerSettings.GetInstance().Username)
                continue_button.SetActive(true);
            delete_button.SetActive(true);
        }
    }

    /// <summary>
    /// The "join" reply body is a binary GameData, deserialized with Deserialize. Its four parts
    /// are copied into the existing singleton rather than replacing it, then the "Game" scene
    /// loads. The loading panel is hidden again only when an exception is caught.
    /// </summary>
    public async void JoinOpenGame()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        join_button.SetActive(false);
        delete_button.SetActive(false);
        continue_button.SetActive(false);
        MainMenu.instance.loading_Panel.SetActive(true);

        try
        {
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "mapID", selectedPBEMgame.mapID },
                { "username", PlayerSettings.GetInstance().Username },
                { "nation", "nation test" }
            };
            FormUrlEncodedContent content = new FormUrlEncodedContent(values);
            HttpResponseMessage response = await MainMenu.client.PostAsync(SERVER_IP + "join", content);
            byte[] mapBytes = await response.Content.ReadAsByteArrayAsync();
            GameData gameData = Deserialize<GameData>(mapBytes);

            GameData.GetInstance().map = gameData.map;
            GameData.GetInstance().listOfPlayers = gameData.listOfPlayers;
            GameData.GetInstance().messages = gameData.messages;
            GameData.GetInstance().gameSettings = gameData.gameSettings;
            GameData.GetInstance().ironManMode = false;
            CampaignGO.isNewCampaign = false;
            SteamManager.UnlockAchievement("JoinAGame");
            SceneManager.LoadScene("Game");
        }
        catch (Exception ex)
        {
            MainMenu.instance.loading_Panel.SetActive(false);
            UIManager.ShowMessage(ex.Message, 2f);
        }
    }

    /// <summary>
    /// The turn check runs locally before asking "startturn" for the game file. The file is copied
    /// into the singleton like in JoinOpenGame, but here isLoadedGame is also set and Photon is
    /// disconnected before the "Game" scene loads.
    /// </summary>
    public async void ContinueGame()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        join_button.SetActive(false);
        delete_button.SetActive(false);
        continue_button.SetActive(false);
        MainMenu.instance.loading_Panel.SetActive(true);

        try
        {
            if (selectedPBEMgame.userTurn != PlayerSettings.GetInstance().Username)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-not player turn"), 2f);
                return;
            }

            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "mapID", selectedPBEMgame.mapID },
                { "username", PlayerSettings.GetInstance().Username }
            };
            FormUrlEncodedContent content = new FormUrlEncodedContent(values);
            HttpResponseMessage response = await MainMenu.client.PostAsync(SERVER_IP + "startturn", content);
            byte[] mapBytes = await response.Content.ReadAsByteArrayAsync();
            GameData gameData = Deserialize<GameData>(mapBytes);

            GameData.GetInstance().map = gameData.map;
            GameData.GetInstance().listOfPlayers = gameData.listOfPlayers;
            GameData.GetInstance().messages = gameData.messages;
            GameData.GetInstance().gameSettings = gameData.gameSettings;
            GameData.GetInstance().ironManMode = false;
            MainMenu.isLoadedGame = true;
            CampaignGO.isNewCampaign = false;
            PhotonNetwork.Disconnect();
            SceneManager.LoadScene("Game");
        }
        catch (Exception ex)
        {
            MainMenu.instance.loading_Panel.SetActive(false);
            UIManager.ShowMessage(ex.Message, 2f);
        }
    }

    public async void SignIn()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (string.IsNullOrWhiteSpace(signin_username_inputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty username"), 2f);
            return;
        }
        // The username is stored before the password check, so it changes in memory even when
        // sign-in stops early; it reaches disk only through the Save call on success.
        PlayerSettings.GetInstance().Username = signin_username_inputfield.text;

        if (string.IsNullOrWhiteSpace(signin_password_inputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty password"), 2f);
            return;
        }
        // The settings keep the password's hash, which the server checks, and never the password;
        // Start puts that hash back in the field, and an older settings file's password is hashed.
        string password = signin_password_inputfield.text;
        // The regex matches exactly the 64 lowercase hex characters sha256 produces. A value equal
        // to the stored one and in that form is sent as it is; anything else is hashed first.
        if (password != PlayerSettings.GetInstance().Password || !Regex.IsMatch(password, "^[0-9a-f]{64}$"))
            password = sha256(password);
        PlayerSettings.GetInstance().Username = signin_username_inputfield.text;
        PlayerSettings.GetInstance().Password = password;

        // Starts or resumes the Photon connection; the IsConnected check below reads the client
        // state right after that call.
        ConnectToMultiplayer();
        if (!PhotonNetwork.IsConnected)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-photon connexion"), 2f);
            return;
        }

        Dictionary<string, string> values = new Dictionary<string, string>
        {
            { "username", signin_username_inputfield.text },
            { "password", password },
            { "platform", platform }
        };
        FormUrlEncodedContent content = new FormUrlEncodedContent(values);
        HttpResponseMessage signin_response = await MainMenu.client.PostAsync(SERVER_IP + "login", content);
        string result = await signin_response.Content.ReadAsStringAsync();
        Debug.Log(result);

        // The literal reply texts are checked before the status codes.
        if (result == "No records")
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-missing user"), 2f);
            return;
        }
        if (result == "Invalid input")
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-invalid password"), 2f);
            return;
        }
        if ((int)signin_response.StatusCode == 500)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-server error"), 2f);
            return;
        }
        // Any other non-200 status shows the response's own text.
        if ((int)signin_response.StatusCode != 200)
        {
            UIManager.ShowMessage(signin_response.ToString(), 2f);
            return;
        }

        // On success the lobby opens, the auto-login flag clears, the username and hash are saved,
        // and the lists reload.
        lobbies_panel.SetActive(true);
        MainMenu.needsToLoadMultiplayerMenu = false;
        PlayerSettings.Save();
        Refresh();
    }

    /// <summary>
    /// Checks run in this order: EULA accepted, username, password, then email format through
    /// CheckEmailAddress. Only the hash of the password is sent.
    /// </summary>
    public async void SignUp()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (!eula_toggle.isOn)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-no agreements"), 2f);
            return;
        }
        if (string.IsNullOrWhiteSpace(signup_username_inputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty username"), 2f);
            return;
        }
        if (string.IsNullOrWhiteSpace(signup_password_inputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty password"), 2f);
            return;
        }
        if (!CheckEmailAddress(signup_email_inputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-invalid email"), 2f);
            return;
        }

        Dictionary<string, string> values = new Dictionary<string, string>
        {
            { "username", signup_username_inputfield.text },
            { "password", sha256(signup_password_inputfield.text) },
            { "email", signup_email_inputfield.text },
            { "platform", platform }
        };
        FormUrlEncodedContent content = new FormUrlEncodedContent(values);
        HttpResponseMessage signup_response = await MainMenu.client.PostAsync(SERVER_IP + "register", content);
        string result = await signup_response.Content.ReadAsStringAsync();
        Debug.Log(result);

        // Any reply other than "Already registered." or a 500 counts as success. The sign-in panel
        // returns and the username and hash are kept in memory, but unlike SignIn nothing is saved
        // to disk here.
        if (result == "Already registered.")
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-username email taken"), 2f);
            return;
        }
        if ((int)signup_response.StatusCode == 500)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-server error"), 2f);
            return;
        }

        lobbies_panel.SetActive(true);
        signin_panel.SetActive(true);
        signup_panel.SetActive(false);
        PlayerSettings.GetInstance().Username = signup_username_inputfield.text;
        PlayerSettings.GetInstance().Password = sha256(signup_password_inputfield.text);
        Refresh();
    }

    /// <summary>
    /// First step of a password reset: the username and email are posted to password_request. A
    /// failing HTTP status is shown by its enum name, and known reply texts are shown as translated
    /// errors. Any other reply reveals the PIN step.
    /// </summary>
    public async void RequestNewPassword()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (string.IsNullOrWhiteSpace(username_reset_inputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty username"), 2f);
            return;
        }
        if (string.IsNullOrWhiteSpace(email_reset_inputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty email"), 2f);
            return;
        }

        try
        {
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "username", username_reset_inputfield.text },
                { "email", email_reset_inputfield.text }
            };
            FormUrlEncodedContent content = new FormUrlEncodedContent(values);
            HttpResponseMessage passwordRequestResponse = await MainMenu.client.PostAsync(SERVER_IP + "password_request", content);
            string result = await passwordRequestResponse.Content.ReadAsStringAsync();
            Debug.Log(result);

            if (!passwordRequestResponse.IsSuccessStatusCode)
            {
                UIManager.ShowMessage(passwordRequestResponse.StatusCode.ToString(), 2f);
                return;
            }
            if (result == "Missing information.")
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-missing information"), 2f);
                return;
            }
            if (result == "Invalid email")
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-invalid email"), 2f);
                return;
            }
            if (result == "Invalid username")
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-invalid username"), 2f);
                return;
            }

            new_password_text.gameObject.SetActive(true);
            new_password_inputfield.gameObject.SetActive(true);
            new_password_confirmation_text.gameObject.SetActive(true);
            new_password_confirmation_inputfield.gameObject.SetActive(true);
            pin_text.gameObject.SetActive(true);
            pin_inputfield.gameObject.SetActive(true);
            set_new_password_button.SetActive(true);
        }
        catch (Exception ex)
        {
            UIManager.ShowMessage(ex.Message, 2f);
        }
    }

    /// <summary>
    /// The two new-password fields are compared as typed. The username from the first step, the
    /// hash of the new password and the PIN are sent, and success requires the exact reply
    /// "Password changed!". ManageResetPanel then toggles the reset panel.
    /// </summary>
    public async void SetNewPassword()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (new_password_inputfield.text != new_password_confirmation_inputfield.text)
        {
            UIManager.ShowMessage("error-passwords dont match", 2f);
            return;
        }

        try
        {
            Debug.Log(username_reset_inputfield.text);

            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "username", username_reset_inputfield.text },
                { "password", sha256(new_password_inputfield.text) },
                { "pin", pin_inputfield.text }
            };
            FormUrlEncodedContent content = new FormUrlEncodedContent(values);
            HttpResponseMessage passwordRequestResponse = await MainMenu.client.PostAsync(SERVER_IP + "password_reset", content);
            string result = await passwordRequestResponse.Content.ReadAsStringAsync();
            Debug.Log(result);

            if (!passwordRequestResponse.IsSuccessStatusCode)
            {
                UIManager.ShowMessage(passwordRequestResponse.StatusCode.ToString(), 2f);
                return;
            }
            if (result != "Password changed!")
            {
                UIManager.ShowMessage("error-password reset", 2f);
                return;
            }

            ManageResetPanel();
            UIManager.ShowMessage(LocalizationManager.Translate("info-password reset"), 2f);
        }
        catch (Exception ex)
        {
            UIManager.ShowMessage(ex.Message, 2f);
        }
    }

    public void ManageResetPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        password_reset_panel.SetActive(!password_reset_panel.activeSelf);
    }

    public void RefreshButton()
    {
        Refresh();
    }

    /// <summary>
    /// Games are fetched before users because the leaderboard counts wins and losses from archived
    /// games. The "no game" text shows when the rebuilt list leaves parent without children.
    /// </summary>
    public async Task Refresh()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        noGameHosted_text.gameObject.SetActive(false);
        await GetAllGamesAsync();
        await GetAllUsersAsync();
        GenerateAllSlotsUI();
        if (parent.childCount == 0)
            noGameHosted_text.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sorts users by one column, then flips ascending, so the first call sorts descending. The
    /// flag is shared across columns: sorting "won" and then "lost" gives losses ascending. An
    /// unknown filter still flips the flag. Last-login and join-date values are compared as text.
    /// </summary>
    public void OrganizeLeaderboard(string filter)
    {
        switch (filter)
        {
            case "won":
                users = ascending
                    ? users.OrderBy(x => x.Value.matchWon).ToDictionary(x => x.Key, x => x.Value)
                    : users.OrderByDescending(x => x.Value.matchWon).ToDictionary(x => x.Key, x => x.Value);
                break;
            case "lost":
                users = ascending
                    ? users.OrderBy(x => x.Value.matchLost).ToDictionary(x => x.Key, x => x.Value)
                    : users.OrderByDescending(x => x.Value.matchLost).ToDictionary(x => x.Key, x => x.Value);
                break;
            case "ratio":
                users = ascending
                    ? users.OrderBy(x => x.Value.ratio).ToDictionary(x => x.Key, x => x.Value)
                    : users.OrderByDescending(x => x.Value.ratio).ToDictionary(x => x.Key, x => x.Value);
                break;
            case "username":
                users = ascending
                    ? users.OrderBy(x => x.Value.username).ToDictionary(x => x.Key, x => x.Value)
                    : users.OrderByDescending(x => x.Value.username).ToDictionary(x => x.Key, x => x.Value);
                break;
            case "platform":
                users = ascending
                    ? users.OrderBy(x => x.Value.platform).ToDictionary(x => x.Key, x => x.Value)
                    : users.OrderByDescending(x => x.Value.platform).ToDictionary(x => x.Key, x => x.Value);
                break;
            case "last login":
                users = ascending
                    ? users.OrderBy(x => x.Value.last_login).ToDictionary(x => x.Key, x => x.Value)
                    : users.OrderByDescending(x => x.Value.last_login).ToDictionary(x => x.Key, x => x.Value);
                break;
            case "join date":
                users = ascending
                    ? users.OrderBy(x => x.Value.created_on).ToDictionary(x => x.Key, x => x.Value)
                    : users.OrderByDescending(x => x.Value.created_on).ToDictionary(x => x.Key, x => x.Value);
                break;
        }

        ascending = !ascending;
        GenerateAllSlotsUI();
    }

    /// <summary>
    /// Sends the selected game's ID and its host's username to delete_match. Only the exact reply
    /// "OK" counts as deleted, and the list reloads either way.
    /// </summary>
    public async void DeleteGame()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        delete_button.SetActive(false);
        continue_button.SetActive(false);

        Dictionary<string, string> values = new Dictionary<string, string>
        {
            { "mapID", selectedPBEMgame.mapID },
            { "username", selectedPBEMgame.userHost }
        };
        FormUrlEncodedContent content = new FormUrlEncodedContent(values);
        HttpResponseMessage response = await MainMenu.client.PostAsync(SERVER_IP + "delete_match", content);

        if (await response.Content.ReadAsStringAsync() == "OK")
            UIManager.ShowMessage(LocalizationManager.Translate("info-game deleted"), 2f);
        else
            UIManager.ShowMessage(LocalizationManager.Translate("error-game deleted"), 2f);

        Refresh();
    }

    /// <summary>
    /// Returns false for any exception the MailAddress constructor throws, which covers null, empty
    /// and malformed text.
    /// </summary>
    public bool CheckEmailAddress(string emailaddress)
    {
        try
        {
            new MailAddress(emailaddress);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Hashes the UTF-8 bytes and writes each of the 32 result bytes as two lowercase hex digits
    /// (10 becomes "0a"), giving 64 characters; this is the form SignIn's regex matches. The same
    /// text always yields the same string.
    /// </summary>
    private static string sha256(string value)
    {
        SHA256Managed hashAlgorithm = new SHA256Managed();
        StringBuilder hash = new StringBuilder();
        foreach (byte b in hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(value)))
            hash.Append(b.ToString("x2"));
        return hash.ToString();
    }

    /// <summary>
    /// Uses BinaryFormatter with GameTypesBinder as its Binder, which decides which type each
    /// serialized type name resolves to; the stream is disposed once the object is read.
    /// </summary>
    private T Deserialize<T>(byte[] param)
    {
        using (MemoryStream stream = new MemoryStream(param))
        {
            return (T)new BinaryFormatter { Binder = new GameTypesBinder() }.Deserialize(stream);
        }
    }

    public void CloseLobbiesPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        lobbies_panel.SetActive(false);
    }

    /// <summary>
    /// Returns from sign-up to the sign-in panel.
    /// </summary>
    public void CloseSignupPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        signup_panel.SetActive(false);
        signin_panel.SetActive(true);
    }

    public void ClosePasswordRequestPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        password_reset_panel.SetActive(false);
    }

    public void Browse()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Opens the Maps folder under the persistent data path with the operating system's default
        // handler.
        System.Diagnostics.Process.Start(Application.persistentDataPath + "/Maps");
    }

    /// <summary>
    /// Updates the lobby player count once a second for as long as the coroutine runs; OnEnable
    /// starts a new one each time.
    /// </summary>
    private IEnumerator RefreshPlayerCount()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (PhotonNetwork.IsConnected)
                numberOfPlayers_text.text = LocalizationManager.Translate("txt-players in lobby") + PhotonNetwork.CountOfPlayersOnMaster.ToString();
            else
                numberOfPlayers_text.text = LocalizationManager.Translate("error-cannot reach server");
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Starts each enable with an empty chunk buffer, so a realtime map transfer does not
        // append to old bytes.
        mapInBits = new byte[0];
        multiplayerVersion_text.text = LocalizationManager.Translate("txt-multiplayer version") + "7.7.15";
        StartCoroutine(RefreshPlayerCount());
    }

    public override void OnDisable()
    {
        base.OnDisable();
        mapInBits = new byte[0];
    }

    private void ConnectToMultiplayer()
    {
        // Without a stored username there is no Photon nickname to use, so nothing connects.
        if (string.IsNullOrEmpty(PlayerSettings.GetInstance().Username))
        {
            Debug.Log("You need to create an account before you can play in multiplayer.");
            return;
        }

        // The nickname is the username. RefreshPlayersSlots names rows by it,
        // SetPlayerPlayingFirst matches against it, and CR_StartGameCoroutine copies it into
        // Player.Nickname.
        PhotonNetwork.NickName = PlayerSettings.GetInstance().Username;
        // Only when already connected but outside the lobby does this just rejoin the lobby.
        if (PhotonNetwork.IsConnected && PhotonNetwork.NetworkClientState != Photon.Realtime.ClientState.JoinedLobby)
        {
            PhotonNetwork.JoinLobby();
            return;
        }

        // Photon matches only clients with the same GameVersion. The region comes from the stored
        // setting, and OnConnectedToMaster joins the lobby once connected.
        PhotonNetwork.GameVersion = "7.7.15";
        PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = PlayerSettings.GetInstance().DefaultServerRegion;
        PhotonNetwork.ConnectUsingSettings();
    }

    public void ConnectToRegion()
    {
        // The flag is set before disconnecting so OnDisconnected sees it. The region is stored
        // from the dropdown and the chat reconnects.
        _changingRegion = true;
        PhotonNetwork.Disconnect();
        PlayerSettings.GetInstance().DefaultServerRegion = _serverRegion_dropdown.options[_serverRegion_dropdown.value].text;
        MultiplayerChat.instance.ConnectChat();
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("Successfully connected to master.");
        // Room lists arrive through OnRoomListUpdate only while in the lobby.
        PhotonNetwork.JoinLobby();
    }

    public override void OnDisconnected(Photon.Realtime.DisconnectCause cause)
    {
        Debug.Log("Disconnected in server list");
        // A disconnect the client asked for, as in ContinueGame or ConnectToRegion, does not
        // trigger an automatic reconnect. The one exception is a pending region change, which
        // clears the flag and connects to the chosen region once.
        if (cause == Photon.Realtime.DisconnectCause.DisconnectByClientLogic)
        {
            if (_changingRegion)
            {
                _changingRegion = false;
                PhotonNetwork.ConnectToRegion(_serverRegion_dropdown.options[_serverRegion_dropdown.value].text);
            }
            return;
        }

        // Any other cause reconnects through ConnectToMultiplayer.
        ConnectToMultiplayer();
    }

    /// <summary>
    /// Opens a realtime Photon room for the currently loaded scenario and publishes the rules and
    /// scenario players as room properties.
    /// </summary>
    public void CreateRoom()
    {
        if (string.IsNullOrWhiteSpace(PlayerSettings.GetInstance().Username))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-invalid username"), 2f);
            return;
        }

        hostPBEM_button.SetActive(false);
        hostRealtime_button.SetActive(false);

        Photon.Realtime.RoomOptions roomOptions = new Photon.Realtime.RoomOptions();
        roomOptions.IsOpen = true;
        roomOptions.IsVisible = true;
        // With CleanupCacheOnLeave false, Photon keeps a leaving player's buffered events in the
        // room.
        roomOptions.CleanupCacheOnLeave = false;
        // MaxPlayers is a byte and is clamped: a one-player scenario allows 2, a thirty-player one
        // 20.
        roomOptions.MaxPlayers = (byte)Mathf.Clamp(GameData.GetInstance().listOfPlayers.Count, 2, 20);

        // The two arrays are parallel, index i being the same scenario player;
        // SetPlayerCountry_Dropdown relies on that pairing.
        string[] countries = new string[GameData.GetInstance().listOfPlayers.Count];
        string[] playerNames = new string[GameData.GetInstance().listOfPlayers.Count];
        for (int i = 0; i < GameData.GetInstance().listOfPlayers.Count; i++)
        {
            countries[i] = GameData.GetInstance().listOfPlayers[i].Country;
            playerNames[i] = GameData.GetInstance().listOfPlayers[i].Name;
        }

        // Only these keys reach the lobby room list. COUNTRIES and PLAYERS are seen only by
        // players inside the room, which is where RefreshPlayersSlots reads them.
        roomOptions.CustomRoomPropertiesForLobby = new string[]
        {
            HOST, MAPNAME, FOW_SETTING, WEATHER_SETTING, RESEARCH_SETTING, PRODUCTIONTAKESTIME_SETTING, DIFFICULTY_SETTING,
            PARTISANS_SETTING, WINTER_DAMAGE_SETTING, MORALE_SETTING, INFINITE_AMMOFUEL_SETTING, PLANES_ONE_MORE_MOVE_SETTING,
            OVERRUN_SETTING, POLICIES_SETTING, MANPOWER_SETTING, ZONEOFCONTROL_SETTING, UPKEEP_SETTING
        };

        Hashtable roomProperties = new Hashtable();
        roomProperties.Add(HOST, PlayerSettings.GetInstance().Username);
        // The label reads like "Scenario, 20x30, Turn 1".
        roomProperties.Add(MAPNAME, GameData.GetInstance().map.ScenarioName + ", " + GameData.GetInstance().map.SizeX.ToString() + "x" + GameData.GetInstance().map.SizeY.ToString() + ", Turn " + GameData.GetInstance().map.turnCount.ToString());
        roomProperties.Add(COUNTRIES, countries);
        roomProperties.Add(PLAYERS, playerNames);
        roomProperties.Add(FOW_SETTING, PlayerSettings.GetInstance().IsFogOfWar);
        roomProperties.Add(WEATHER_SETTING, PlayerSettings.GetInstance().IsWeather);
        roomProperties.Add(RESEARCH_SETTING, PlayerSettings.GetInstance().TechTree);
        roomProperties.Add(PRODUCTIONTAKESTIME_SETTING, PlayerSettings.GetInstance().ProductionTakesTime);
        roomProperties.Add(DIFFICULTY_SETTING, PlayerSettings.GetInstance().DifficultyLevel);
        roomProperties.Add(PARTISANS_SETTING, PlayerSettings.GetInstance().Partisans);
        roomProperties.Add(MORALE_SETTING, PlayerSettings.GetInstance().IsMorale);
        roomProperties.Add(WINTER_DAMAGE_SETTING, PlayerSettings.GetInstance().WinterDamageValue);
        roomProperties.Add(INFINITE_AMMOFUEL_SETTING, PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel);
        roomProperties.Add(PLANES_ONE_MORE_MOVE_SETTING, PlayerSettings.GetInstance().OneMoreTilePlanes);
        roomProperties.Add(OVERRUN_SETTING, PlayerSettings.GetInstance().Overrun);
        roomProperties.Add(POLICIES_SETTING, PlayerSettings.GetInstance().Policies);
        roomProperties.Add(MANPOWER_SETTING, PlayerSettings.GetInstance().Manpower);
        roomProperties.Add(ZONEOFCONTROL_SETTING, PlayerSettings.GetInstance().ZoneOfControl);
        roomProperties.Add(UPKEEP_SETTING, PlayerSettings.GetInstance().Upkeep);
        roomOptions.CustomRoomProperties = roomProperties;

        // The tab switches to realtime before the room exists, and OnJoinedRoom swaps the headers
        // once the creator is inside.
        SetFilter("realtime");
        // Random.Range with ints excludes the upper bound, so the suffix runs from 0 to 99998.
        PhotonNetwork.CreateRoom(PhotonNetwork.LocalPlayer.NickName + UnityEngine.Random.Range(0, 99999).ToString(), roomOptions, null, null);
        StaticClass.HideToolTip();
        SteamManager.UnlockAchievement("HostAGame");
    }

    public void JoinRoom(string p_roomName)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        StaticClass.HideToolTip();

        // Clicks while a join is already in progress are ignored.
        if (PhotonNetwork.NetworkClientState == Photon.Realtime.ClientState.Joining)
            return;

        if (string.IsNullOrEmpty(p_roomName))
        {
            Debug.Log("The room you want to join is either null or empty.");
            return;
        }

        PhotonNetwork.JoinRoom(p_roomName, null);
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        UIManager.ShowMessage(message, 2f);
    }

    /// <summary>
    /// Runs for the creator as well as for joiners. Each player starts unready, not first, and with
    /// no slot chosen. The chat moves from the lobby channel to one named after the room, and
    /// KeepAliveInBackground keeps the connection for 300 seconds while the application is in the
    /// background.
    /// </summary>
    public override void OnJoinedRoom()
    {
        PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { PLAYER_PLAYING_FIRST, false } });
        PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { PLAYER_READY, false } });
        PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { PLAYER_COUNTRY, "None" } });
        PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { PLAYER_NAME, "None" } });

        MultiplayerChat.instance.LeaveChannel(PlayerSettings.GetInstance().ChatChannel);
        MultiplayerChat.instance.JoinChannel(PhotonNetwork.CurrentRoom.Name);
        RefreshPlayersSlots();
        leaveRoom_button.SetActive(true);
        header_photonRooms.SetActive(false);
        header_photonPlayers.SetActive(true);
        PhotonNetwork.KeepAliveInBackground = 300f;
        SteamManager.UnlockAchievement("JoinAGame");
    }

    public override void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
    {
        // Only the master client decides whether the start button shows; every client rebuilds its
        // rows.
        if (PhotonNetwork.IsMasterClient)
            start_button.SetActive(CheckForStartButton());
        RefreshPlayersSlots();
    }

    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        if (PhotonNetwork.IsMasterClient)
            start_button.SetActive(CheckForStartButton());
        RefreshPlayersSlots();
    }

    public void LeaveRoom()
    {
        // The early return lets SetFilter call this on every tab change.
        if (!PhotonNetwork.InRoom)
            return;

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // The master closes and hides the room and sets both TTLs to zero, so Photon keeps neither
        // the empty room nor slots for returning players.
        if (PhotonNetwork.LocalPlayer.IsMasterClient)
        {
            PhotonNetwork.CurrentRoom.IsOpen = false;
            PhotonNetwork.CurrentRoom.IsVisible = false;
            PhotonNetwork.CurrentRoom.EmptyRoomTtl = 0;
            PhotonNetwork.CurrentRoom.PlayerTtl = 0;
        }

        PhotonNetwork.RemovePlayerCustomProperties(new string[] { PLAYER_COUNTRY, PLAYER_READY, PLAYER_PLAYING_FIRST, PLAYER_NAME });
        MultiplayerChat.instance.LeaveChannel(PhotonNetwork.CurrentRoom.Name);
        // LeaveRoom(false) leaves for good instead of staying inactive in the room.
        PhotonNetwork.LeaveRoom(false);
        RefreshRoomsSlots();
        // Re-entering the realtime tab swaps the headers back to the room list; that case of
        // SetFilter does not call LeaveRoom, so there is no loop.
        if (gameFilter == "realtime")
            SetFilter("realtime");
    }

    public void StartGame_Button()
    {
        StartCoroutine(CR_StartGameCoroutine());
    }

    /// <summary>
    /// Started by StartGame_Button on the host. It marks which scenario slots are human from the
    /// room players' properties, serializes GameData, sends it to the other clients in chunks, then
    /// loads the level for everyone.
    /// </summary>
    private IEnumerator CR_StartGameCoroutine()
    {
        PhotonNetwork.CurrentRoom.IsOpen = false;
        PhotonNetwork.CurrentRoom.IsVisible = false;
        // PlayerTtl is in milliseconds, so a player who drops keeps their slot for five minutes.
        PhotonNetwork.CurrentRoom.PlayerTtl = 300000;
        MainMenu.instance.loading_Panel.SetActive(true);

        bool nobodyPlaysFirst = true;
        // Every slot is first reset to computer with no nickname. If no slot moves first, slot 0
        // is made first.
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            player.Nickname = null;
            player.IsComputer = true;
            if (player.IsPlayingFirst)
                nobodyPlaysFirst = false;
        }
        if (nobodyPlaysFirst)
            GameData.GetInstance().listOfPlayers[0].IsPlayingFirst = true;

        // Each room player's chosen PLAYER_NAME picks the matching slot, which becomes human with
        // that player's nickname and first flag. The Photon flag overwrites the default above, so
        // a human in slot 0 with the flag off ends up not first.
        for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
        {
            if (GameData.GetInstance().FindPlayerByName((string)PhotonNetwork.PlayerList[i].CustomProperties[PLAYER_NAME], out Player player))
            {
                player.Nickname = PhotonNetwork.PlayerList[i].NickName;
                player.IsPlayingFirst = (bool)PhotonNetwork.PlayerList[i].CustomProperties[PLAYER_PLAYING_FIRST];
                player.IsComputer = false;
            }
        }

        GameData.GetInstance().map.IsOfficial = false;
        // IsOnlineGame is false because a realtime game is not one of the server's turn-by-turn
        // games.
        GameData.GetInstance().map.IsOnlineGame = false;
        GameData.GetInstance().map.IsCampaign = false;
        GameData.GetInstance().map.NextMap = null;
        GameData.GetInstance().map.NextMap2 = null;
        GameData.GetInstance().map.NextMapDefeat = null;
        GameData.GetInstance().map.NextMap2Defeat = null;
        GameData.GetInstance().messages = new List<string>();
        GameData.GetInstance().ironManMode = false;

        // Settings are generated only on the first turn; a saved game keeps its own.
        if (GameData.GetInstance().map.turnCount == 1)
            GameData.GetInstance().GenerateGameSettings(true);

        MainMenu.isLoadedGame = GameData.GetInstance().map.turnCount > 1;

        byte[] entireMapBytes = StaticClass.ConvertObjectToByteArray(GameData.GetInstance());
        int parts = 1;
        // For 1,000,000 bytes: 1,000,000/1 and 500,000 are at least 470,000, but 333,333 is not,
        // so parts is 3. partSize is 333,334, and the +1 keeps parts × partSize at or above the
        // length despite integer division; the last Take returns the 333,332 bytes left.
        while (entireMapBytes.Length / parts >= 470000)
            parts++;

        int partSize = entireMapBytes.Length / parts + 1;
        for (int i = 1; i <= parts; i++)
        {
            byte[] mapPart = entireMapBytes.Skip((i - 1) * partSize).Take(partSize).ToArray();
            // Each RPC carries a serialized pair {chunk, isLast}. RpcTarget.Others keeps the host
            // from receiving its own map, and there is a two-second pause between chunks.
            PhotonView.Get(this).RPC("RPC_SendAll", RpcTarget.Others, new object[] { StaticClass.ConvertObjectToByteArray(new object[] { mapPart, i == parts }) });
            yield return new WaitForSeconds(2f);
        }

        // Loads build index 1; AutomaticallySyncScene, set in Awake, makes the other clients
        // follow.
        PhotonNetwork.LoadLevel(1);
    }

    [PunRPC]
    public void RPC_SendAll(byte[] bytes)
    {
        object[] received = (object[])StaticClass.ConvertByteArrayToObject(bytes);
        byte[] mapPart = (byte[])received[0];
        bool isLastPart = (bool)received[1];

        UIManager.ShowMessage(LocalizationManager.Translate("info-downloading map") + StaticClass.GetSizeInMB(mapPart), 2f);
        mapInBits = mapInBits.Concat(mapPart).ToArray();

        if (!isLastPart)
            return;

        MainMenu.instance.loading_Panel.SetActive(true);
        try
        {
            GameData gameData = (GameData)StaticClass.ConvertByteArrayToObject(mapInBits);
            GameData.GetInstance().map = gameData.map;
            GameData.GetInstance().listOfPlayers = gameData.listOfPlayers;
            GameData.GetInstance().messages = gameData.messages;
            GameData.GetInstance().gameSettings = gameData.gameSettings;
            GameData.GetInstance().ironManMode = false;
            if (GameData.GetInstance().map.turnCount > 1)
                MainMenu.isLoadedGame = true;
        }
        catch (Exception e)
        {
            MainMenu.instance.loading_Panel.SetActive(false);
            UIManager.ShowMessage(e.Message, 2f);
        }
    }

    /// <summary>
    /// Rebuilds one row per room player, the master first because a descending sort on a bool puts
    /// true first, then adds placeholder rows for the free places.
    /// </summary>
    private void RefreshPlayersSlots()
    {
        ClearAllSlotsInParent();

        foreach (KeyValuePair<int, Photon.Realtime.Player> player in PhotonNetwork.CurrentRoom.Players.OrderByDescending(x => x.Value.IsMasterClient))
        {
            GameObject playerSlot = Instantiate(playerSlot_prefab, parent);
            playerSlot.name = player.Value.NickName;
            playerSlot.transform.Find("Host image").gameObject.SetActive(player.Value.IsMasterClient);

            Transform kickPlayer = playerSlot.transform.Find("Kick player");
            // The cast to object compares references. Only the master gets kick buttons, and only
            // on other players' rows.
            if (PhotonNetwork.LocalPlayer.IsMasterClient && (object)player.Value != PhotonNetwork.LocalPlayer)
            {
                kickPlayer.GetComponent<Button>().onClick.AddListener(() => KickPlayer_Button(player.Value));
                kickPlayer.gameObject.SetActive(true);
            }
            else
            {
                kickPlayer.gameObject.SetActive(false);
            }

            playerSlot.transform.Find("Nickname").GetComponent<TextMeshProUGUI>().text = player.Value.NickName;

            Toggle readyToggle = playerSlot.transform.Find("Ready toggle").GetComponentInChildren<Toggle>();
            // Toggles take their values before any listener is added, so a rebuild never writes
            // properties back; a missing property shows as off.
            if (player.Value.CustomProperties.TryGetValue(PLAYER_READY, out object isReady))
                readyToggle.isOn = (bool)isReady;
            else
                readyToggle.isOn = false;

            Toggle playingFirstToggle = playerSlot.transform.Find("Playing first toggle").GetComponentInChildren<Toggle>();
            if (player.Value.CustomProperties.TryGetValue(PLAYER_PLAYING_FIRST, out object isPlayingFirst))
                playingFirstToggle.isOn = (bool)isPlayingFirst;
            else
                playingFirstToggle.isOn = false;

            // Each player can tick ready only on their own row, and only the master can set who
            // moves first.
            if (player.Value.IsLocal)
                readyToggle.onValueChanged.AddListener(isOn => SetPlayerIsReady_Toggle(readyToggle));
            else
                readyToggle.interactable = false;

            if (PhotonNetwork.LocalPlayer.IsMasterClient)
                playingFirstToggle.onValueChanged.AddListener(isOn => SetPlayerPlayingFirst(playingFirstToggle));
            else
                playingFirstToggle.interactable = false;

            TMP_Dropdown countryDropdown = playerSlot.GetComponentInChildren<TMP_Dropdown>();
            // Options are rebuilt as "None" at index 0 followed by the room's countries in order,
            // so option i stands for countries[i-1].
            countryDropdown.options = new List<TMP_Dropdown.OptionData>();
            countryDropdown.options.Add(new TMP_Dropdown.OptionData("None"));
            foreach (string countryName in (string[])PhotonNetwork.CurrentRoom.CustomProperties[COUNTRIES])
                countryDropdown.options.Add(new TMP_Dropdown.OptionData(countryName));

            if (player.Value.CustomProperties.TryGetValue(PLAYER_COUNTRY, out object country))
                countryDropdown.value = StaticClass.GetIndexByName(countryDropdown, (string)country);
            else
                countryDropdown.value = 0;

            // When the property is missing, TryGetValue leaves country null, and the flag falls
            // back to "None".
            if (string.IsNullOrEmpty((string)country))
                country = "None";

            playerSlot.transform.Find("Country image").GetComponent<Image>().sprite = StaticClass.GetFlagSprite((string)country);

            // Other players' rows lose the dropdown; their choice shows only through the flag.
            if (player.Value.IsLocal)
                countryDropdown.onValueChanged.AddListener(index => SetPlayerCountry_Dropdown(countryDropdown));
            else
                Destroy(countryDropdown.gameObject);
        }

        // With 4 places and 3 players present, one placeholder row is added.
        for (int i = 0; i < PhotonNetwork.CurrentRoom.MaxPlayers - PhotonNetwork.CurrentRoom.PlayerCount; i++)
        {
            GameObject emptySlot = Instantiate(playerSlot_prefab, parent);
            emptySlot.name = "AI";

            TextMeshProUGUI nickname = emptySlot.transform.Find("Nickname").GetComponent<TextMeshProUGUI>();
            nickname.text = LocalizationManager.Translate("txt-waiting for human player");
            nickname.alignment = TextAlignmentOptions.Left;

            RectTransform nicknameRect = nickname.GetComponent<RectTransform>();
            // The placeholder's nickname text is stretched over the whole row before the other
            // widgets are destroyed.
            nicknameRect.pivot = new Vector2(0.5f, 0.5f);
            nicknameRect.anchorMin = Vector2.zero;
            nicknameRect.anchorMax = Vector2.one;
            nicknameRect.sizeDelta = Vector2.zero;
            nicknameRect.anchoredPosition = Vector2.zero;

            Destroy(emptySlot.transform.Find("Host image").gameObject);
            Destroy(emptySlot.transform.Find("Country image").gameObject);
            Destroy(emptySlot.transform.Find("Ready toggle").gameObject);
            Destroy(emptySlot.transform.Find("Kick player").gameObject);
            Destroy(emptySlot.transform.Find("Playing first toggle").gameObject);
            Destroy(emptySlot.GetComponentInChildren<TMP_Dropdown>().gameObject);
        }
    }

    public void SetPlayerIsReady_Toggle(Toggle p_readyToggle)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // OnPlayerPropertiesUpdate then rebuilds the rows on every client.
        PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { PLAYER_READY, p_readyToggle.isOn } });
    }

    public void SetPlayerPlayingFirst(Toggle p_playingFirstToggle)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
        {
            // Called on the master. It compares each player's nickname with the name of the
            // toggle's parent object: a match while the toggle is on gets true, everyone else
            // false, so at most one player moves first and unticking clears all.
            bool playsFirst = p_playingFirstToggle.isOn && PhotonNetwork.PlayerList[i].NickName == p_playingFirstToggle.transform.parent.name;
            PhotonNetwork.PlayerList[i].SetCustomProperties(new Hashtable { { PLAYER_PLAYING_FIRST, playsFirst } });
        }
    }

    public void SetPlayerCountry_Dropdown(TMP_Dropdown p_countryDropdown)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Index 0 clears both the country and the scenario-player name to "None", which
        // CheckForStartButton refuses.
        if (p_countryDropdown.value == 0)
        {
            PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { PLAYER_COUNTRY, "None" } });
            PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { PLAYER_NAME, "None" } });
            return;
        }

        string[] playerNames = (string[])PhotonNetwork.CurrentRoom.CustomProperties[PLAYERS];
        string[] countries = (string[])PhotonNetwork.CurrentRoom.CustomProperties[COUNTRIES];
        // Dropdown value 2 picks the second entry of both parallel arrays. PLAYER_NAME is what
        // CR_StartGameCoroutine matches to scenario slots and what CheckForStartButton checks for
        // duplicates.
        PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { PLAYER_NAME, playerNames[p_countryDropdown.value - 1] } });
        PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { PLAYER_COUNTRY, countries[p_countryDropdown.value - 1] } });
    }

    public override void OnPlayerPropertiesUpdate(Photon.Realtime.Player targetPlayer, Hashtable changedProps)
    {
        // Any property change, including the local player's own, rebuilds every row.
        RefreshPlayersSlots();
        if (PhotonNetwork.IsMasterClient)
            start_button.SetActive(CheckForStartButton());
    }

    public override void OnRoomListUpdate(List<Photon.Realtime.RoomInfo> roomList)
    {
        // Photon sends only rooms that changed, so they are merged into the cache; the list is
        // redrawn only while the realtime tab is shown.
        UpdateCachedRoomList(roomList);
        if (gameFilter == "realtime")
            RefreshRoomsSlots();
    }

    public override void OnMasterClientSwitched(Photon.Realtime.Player newMasterClient)
    {
        UIManager.ShowMessage(newMasterClient.NickName + " left the game.", 2f);
        // Every remaining client leaves the room as soon as the master role moves to someone else.
        LeaveRoom();
    }

    /// <summary>
    /// Does nothing inside a room. Otherwise it draws one row per cached room, with the host, the
    /// map label, the player count and a rules tooltip built from the lobby properties. A room
    /// missing any of these keys makes its cast throw.
    /// </summary>
    private void RefreshRoomsSlots()
    {
        if (PhotonNetwork.InRoom)
            return;

        ClearAllSlotsInParent();
        int roomCount = 0;

        foreach (KeyValuePair<string, Photon.Realtime.RoomInfo> item in _cachedRoomList)
        {
            if (item.Value.RemovedFromList)
                continue;

            roomCount++;
            noGameHosted_text.gameObject.SetActive(false);

            GameObject roomSlot = Instantiate(roomSlot_prefab, parent);
            roomSlot.name = item.Value.Name;
            roomSlot.transform.Find("Host").GetComponent<TextMeshProUGUI>().text = (string)item.Value.CustomProperties[HOST];
            roomSlot.transform.Find("Map name").GetComponent<TextMeshProUGUI>().text = (string)item.Value.CustomProperties[MAPNAME];
            roomSlot.transform.Find("Player count").GetComponent<TextMeshProUGUI>().text = item.Value.PlayerCount.ToString() + " / " + item.Value.MaxPlayers.ToString();

            string rules = LocalizationManager.Translate("tggl-fog of war") + ": " + ((bool)item.Value.CustomProperties[FOW_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-zone of control") + ": " + ((bool)item.Value.CustomProperties[ZONEOFCONTROL_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-upkeep") + ": " + ((bool)item.Value.CustomProperties[UPKEEP_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-policies") + ": " + ((bool)item.Value.CustomProperties[POLICIES_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-manpower") + ": " + ((bool)item.Value.CustomProperties[MANPOWER_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-units production time") + ": " + ((bool)item.Value.CustomProperties[PRODUCTIONTAKESTIME_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-research") + ": " + ((bool)item.Value.CustomProperties[RESEARCH_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-unlimited supplies") + ": " + ((bool)item.Value.CustomProperties[INFINITE_AMMOFUEL_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-morale") + ": " + ((bool)item.Value.CustomProperties[MORALE_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-partisans") + ": " + ((bool)item.Value.CustomProperties[PARTISANS_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("txt-winter damage modifier") + ": x" + ((int)item.Value.CustomProperties[WINTER_DAMAGE_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("txt-AI difficulty") + ": " + ((int)item.Value.CustomProperties[DIFFICULTY_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-one more tile planes") + ": " + ((bool)item.Value.CustomProperties[PLANES_ONE_MORE_MOVE_SETTING]).ToString();
            rules = rules + "\n" + LocalizationManager.Translate("tggl-overrun") + ": " + ((bool)item.Value.CustomProperties[OVERRUN_SETTING]).ToString();
            roomSlot.transform.Find("Rules").GetComponentInChildren<TooltipGO>().forcedText = rules;

            // item is a fresh variable on each iteration, so each row joins its own room.
            roomSlot.GetComponent<Button>().onClick.AddListener(() => JoinRoom(item.Value.Name));
        }

        // Overwrites the count set by UpdateCachedRoomList with the number of rooms listed here.
        bubbleHostedGames.SetActive(roomCount > 0);
        hostedGamesNumber.text = roomCount.ToString();
    }

    private void UpdateCachedRoomList(List<Photon.Realtime.RoomInfo> roomList)
    {
        int openRooms = 0;
        for (int i = 0; i < roomList.Count; i++)
        {
            // This counts only open, visible rooms in the current update, not in the whole cache.
            if (roomList[i].IsOpen && roomList[i].IsVisible)
                openRooms++;

            // Removed rooms are dropped by name; any other room is inserted or replaces the older
            // entry.
            if (roomList[i].RemovedFromList)
                _cachedRoomList.Remove(roomList[i].Name);
            else
                _cachedRoomList[roomList[i].Name] = roomList[i];
        }

        bubbleHostedGames.SetActive(openRooms > 0);
        hostedGamesNumber.text = openRooms.ToString();
    }

    private void ClearAllSlotsInParent()
    {
        // Also finds inactive descendants. The container itself is skipped, and Destroy takes
        // effect at the end of the frame.
        foreach (Transform child in parent.GetComponentsInChildren<Transform>(true))
        {
            if (child != parent)
                Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The start button needs the master, at least two players, everyone ready, someone moving
    /// first, and every player holding a distinct scenario slot. For example, two players who both
    /// chose the same slot give a count of 2 for that name, and false.
    /// </summary>
    private bool CheckForStartButton()
    {
        if (!PhotonNetwork.LocalPlayer.IsMasterClient)
            return false;
        if (PhotonNetwork.CurrentRoom.PlayerCount < 2)
            return false;

        bool somebodyPlaysFirst = false;
        foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
        {
            // A missing or false ready flag fails the check at once.
            if (!player.CustomProperties.TryGetValue(PLAYER_READY, out object isReady) || !(bool)isReady)
                return false;

            if (player.CustomProperties.TryGetValue(PLAYER_PLAYING_FIRST, out object isPlayingFirst) && (bool)isPlayingFirst)
                somebodyPlaysFirst = true;
        }

        if (!somebodyPlaysFirst)
            return false;

        Dictionary<string, int> chosenPlayers = new Dictionary<string, int>();
        foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
        {
            // A player with no slot, or with "None", fails the check.
            if (!player.CustomProperties.TryGetValue(PLAYER_NAME, out object playerName) || (string)playerName == "None")
                return false;

            if (!chosenPlayers.ContainsKey((string)playerName))
                chosenPlayers.Add((string)playerName, 1);
            else
                chosenPlayers[(string)playerName]++;

            if (chosenPlayers[(string)playerName] > 1)
                return false;
        }

        return true;
    }

    public void KickPlayer_Button(Photon.Realtime.Player p_player)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The RPC goes only to the chosen player's client.
        PhotonView.Get(this).RPC("RPC_KickPlayer", p_player, new object[] { string.Empty, false });
    }

    [PunRPC]
    private void RPC_KickPlayer(object[] objects)
    {
        // Runs on the kicked client, which leaves for good and is told why.
        PhotonNetwork.LeaveRoom(false);
        UIManager.ShowMessage(LocalizationManager.Translate("info-kicked out"), 2f);
    }

    public void OpenDeleteAccountPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        deleteAccount_panel.SetActive(true);
    }

    public void CloseDeleteAccountPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        deleteAccount_panel.SetActive(false);
    }

    /// <summary>
    /// The fields are only checked against "", so whitespace passes. Replies are handled like
    /// SignIn's. On success every panel closes, the sign-in fields are cleared without firing their
    /// listeners, and the username and nickname are nulled, so ConnectToMultiplayer refuses until
    /// the next sign-in; nothing is saved to disk here.
    /// </summary>
    public async void DeleteAccount()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (deleteAccount_username_inputfield.text == "")
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty username"), 2f);
            return;
        }
        if (deleteAccount_password_inputfield.text == "")
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty password"), 2f);
            return;
        }

        Dictionary<string, string> values = new Dictionary<string, string>
        {
            { "username", deleteAccount_username_inputfield.text },
            { "password", sha256(deleteAccount_password_inputfield.text) },
            { "platform", platform }
        };
        FormUrlEncodedContent content = new FormUrlEncodedContent(values);
        HttpResponseMessage delete_response = await MainMenu.client.PostAsync(SERVER_IP + "delete", content);
        string result = await delete_response.Content.ReadAsStringAsync();
        Debug.Log(result);

        if (result == "No records")
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-missing user"), 2f);
            return;
        }
        if (result == "Invalid input")
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-invalid password"), 2f);
            return;
        }
        if ((int)delete_response.StatusCode == 500)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-server error"), 2f);
            return;
        }

        CloseLobbiesPanel();
        ClosePasswordRequestPanel();
        CloseSignupPanel();
        CloseDeleteAccountPanel();
        signin_username_inputfield.SetTextWithoutNotify(null);
        signin_password_inputfield.SetTextWithoutNotify(null);
        MainMenu.instance.CloseAllPanel();
        PlayerSettings.GetInstance().Username = null;
        PhotonNetwork.NickName = null;
    }
}
