/*
 * Runs the quick-game setup screen: it lists scenario and campaign save files as buttons, loads
 * the chosen one into GameData, builds a settings slot per player and starts the game scene. While
 * the object is enabled, CR_CheckFiles polls the maps folder and calls RefreshListOfMaps whenever
 * the file listing changes. A map button reaches CR_LoadMap through MapChoice. The start button
 * appears after a load but becomes clickable only once SetPlaysFirst picks who moves first;
 * Start2PlayersGame then writes the toggles into GameData and loads the Game scene. RefreshIronMan
 * follows each change so the ironman markers track GameData.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TwoPlayers : MonoBehaviour
{
    // ========================================================================
    #region VARIABLES AND PROPERTIES
    // ========================================================================
    [Header("Setup")]
    public GameObject parent;                            // used the parent the map file buttons
    public Button startButton;                           // used to play 1v1 against a human
    public Toggle FFAToggle;                             // used to give each player his own faction
    public Toggle lockFileToggle;                              // used to lock files
    public Toggle offlineMultiplayerToggle;                           // used to play via PBEM 
    public Transform playerInfoContainer_Transform;      // used to display player list
    public GameObject mapNameSlot;                       // used to display map slot
    public GameObject playerQuickGameSlot;               // used to show quickgame options (income, AI vs human, country, faction)
    public TextMeshProUGUI mapSizeText;                  // used to display the map size
    public TMP_InputField mapSearch_inputfield;          // used to search text in map files
    public GameObject achievement;                       // used to unlock achievement (onValueChanged)
    public GameObject YESironman;                        // used to display ironman mode yes
    public GameObject NOironman;                         // used to display ironman mode no
    /// <summary>
    /// Shown while CR_LoadMap reads a file and hidden again when it finishes or fails.
    /// </summary>
    public GameObject loadingScenarioPanel;

    private byte[] _filesCheckSum;                       // used to check for changes within the map directory
    private string _filesPath;                           // used to store the path of all official maps
    /// <summary>
    /// Handle of the running CR_LoadMap, kept so that a new map click can stop an unfinished load.
    /// </summary>
    private Coroutine _CR_loadingMap;

    #endregion
    // ========================================================================
    #region OVERRIDE METHODS
    // ========================================================================

    void Awake()
    {
        // This folder is polled by CR_CheckFiles and opened by Browse; persistentDataPath can only
        // be read from Unity callbacks such as Awake, not from field initializers.
        _filesPath = Application.persistentDataPath + "/Maps";
    }

    void OnEnable()
    {
        // Every selection-dependent control is hidden and the search text is cleared without
        // firing its change event, so the screen reopens with nothing selected.
        startButton.gameObject.SetActive(false);
        achievement.SetActive(false);
        mapSizeText.gameObject.SetActive(false);
        FFAToggle.gameObject.SetActive(false);
        lockFileToggle.gameObject.SetActive(false);
        offlineMultiplayerToggle.gameObject.SetActive(false);
        mapSearch_inputfield.SetTextWithoutNotify("");

        // Unity stops this coroutine when the object is disabled, so each enable starts a single
        // poller.
        StartCoroutine(CR_CheckFiles());
    }

    #endregion
    // ========================================================================
    #region PUBLIC METHODS
    // ========================================================================

    public void Browse()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Opens the maps folder with whatever the operating system associates with directories.
        System.Diagnostics.Process.Start(_filesPath);
    }

    public void RefreshListOfMaps()
    {
        // The same controls are hidden as on enable, because the selected map's player slots are
        // destroyed below along with the list.
        startButton.gameObject.SetActive(false);
        achievement.SetActive(false);
        mapSizeText.gameObject.SetActive(false);
        FFAToggle.gameObject.SetActive(false);
        lockFileToggle.gameObject.SetActive(false);
        offlineMultiplayerToggle.gameObject.SetActive(false);

        // Refills the MainMenu file lists that are read below.
        MainMenu.GetAllCustomUserMadeMaps(false);

        // Destroy each children of inspector
        foreach (Transform children in parent.GetComponentsInChildren<Transform>(true))
        {
            // GetComponentsInChildren also returns the container itself, which must survive;
            // passing true also catches inactive children.
            if (children != parent.transform)
            {
                Destroy(children.gameObject);
            }
        }
        foreach (Transform children in playerInfoContainer_Transform.GetComponentsInChildren<Transform>(true))
        {
            if (children != playerInfoContainer_Transform)
            {
                Destroy(children.gameObject);
            }
        }

        /// MAPS SORTING
        // -----------------------------------
        Dictionary<FileInfo, string> _tempDicoMapFilesInfo = new Dictionary<FileInfo, string>();
        // Quick game scenarios
        foreach (FileInfo files in MainMenu.listOfAllMapsQuickGame)
        {
            if (files.Extension == ".sav")
            {
                // Only .sav files are listed, each paired with its localized scenario name, which
                // is both the text shown and the text searched.
                _tempDicoMapFilesInfo.Add(files, StaticClass.GetLocalizedScenario(files));
            }
        }

        // Display new buttons
        string _previousMapDirectory = null;
        bool _isNameChanged = false;
        foreach (KeyValuePair<FileInfo, string> files in _tempDicoMapFilesInfo)
        {
            // if filtering is on, check if file's name contains it
            if (string.IsNullOrEmpty(mapSearch_inputfield.text) == true
                || files.Value.ToLower().Contains(mapSearch_inputfield.text.ToLower()))
            {
                // Headers are emitted only for files that pass the case-insensitive search filter,
                // so a folder with no matching file gets no header.
                if (files.Key.Directory.Name != _previousMapDirectory)
                {
                    // Subfolders get their own name as a yellow, centred header, while files
                    // directly in Maps share one localized standalone header; _isNameChanged
                    // guards that header because _previousMapDirectory is not updated for Maps.
                    if (files.Key.Directory.Name != "Maps")
                    {
                        GameObject mapNameObject = Instantiate(mapNameSlot, parent.transform) as GameObject;
                        mapNameObject.GetComponentInChildren<TextMeshProUGUI>().text = files.Key.Directory.Name;
                        mapNameObject.GetComponentInChildren<TextMeshProUGUI>().color = MainMenu.yellowColor;
                        mapNameObject.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.UpperCase;
                        mapNameObject.GetComponentInChildren<TextMeshProUGUI>().alignment = TextAlignmentOptions.Midline;
                        // The header reuses the map button prefab, so its Button is removed to
                        // make it unclickable.
                        Destroy(mapNameObject.GetComponentInChildren<Button>());
                        mapNameObject.transform.localScale = Vector3.one;
                        _previousMapDirectory = files.Key.Directory.Name;
                    }
                    else if (_isNameChanged == false)
                    {
                        _isNameChanged = true;
                        var mapNameObject = Instantiate(mapNameSlot, parent.transform) as GameObject;
                        mapNameObject.name = "STANDALONE SCENARIOS";
                        Destroy(mapNameObject.GetComponentInChildren<Button>());
                        var standaloneText = mapNameObject.GetComponentInChildren<TextMeshProUGUI>();
                        standaloneText.text = LocalizationManager.Translate("txt-standalone scenarios");
                        standaloneText.fontStyle = FontStyles.UpperCase;
                        standaloneText.alignment = TextAlignmentOptions.Midline;
                        standaloneText.color = MainMenu.yellowColor;
                        mapNameObject.transform.localScale = Vector3.one;
                    }
                }

                var mapObject = Instantiate(mapNameSlot, parent.transform) as GameObject;
                mapObject.name = files.Key.Name;
                var temp = mapObject.GetComponentInChildren<TextMeshProUGUI>();
                temp.text = files.Value;

                // The completion lookup uses the localized name before dots and underscores become
                // spaces, so the stored keys must match that raw form; an entry containing Allies
                // or Axis shows the matching badge.
                if (PlayerSettings.GetInstance().CompletedScenarioz.ContainsKey(temp.text))
                {
                    if (PlayerSettings.GetInstance().CompletedScenarioz[temp.text].Contains("Allies"))
                    {
                        mapObject.transform.Find("Won allies").gameObject.SetActive(true);
                    }
                    if (PlayerSettings.GetInstance().CompletedScenarioz[temp.text].Contains("Axis"))
                    {
                        mapObject.transform.Find("Won axis").gameObject.SetActive(true);
                    }
                }

                // Display only; for example, Operation_Sea.Lion is shown as Operation Sea Lion.
                temp.text = temp.text.Replace('.', ' ');
                temp.text = temp.text.Replace('_', ' ');

                // Each button captures its own FileInfo, because foreach variables are fresh per
                // iteration, so a click loads the matching file.
                mapObject.GetComponentInChildren<Button>().onClick.AddListener(delegate { MapChoice(files.Key); });
                mapObject.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        /// CAMPAIGNS SORTING
        // ----------------------------------
        if (MainMenu.listOfAllCampaigns.Count > 0)
        {
            // The campaign header appears whenever campaigns exist, even if the search hides all
            // of them.
            var mapNameObject = Instantiate(mapNameSlot, parent.transform) as GameObject;
            mapNameObject.name = "CAMPAIGNS";
            Destroy(mapNameObject.GetComponentInChildren<Button>());
            var campaignText = mapNameObject.GetComponentInChildren<TextMeshProUGUI>();
            campaignText.text = LocalizationManager.Translate("txt-campaign scenarios");
            campaignText.fontStyle = FontStyles.UpperCase;
            campaignText.alignment = TextAlignmentOptions.Midline;
            campaignText.color = MainMenu.yellowColor;
            mapNameObject.transform.localScale = new Vector3(1, 1, 1);
        }

        // Campaigns sorted by file name
        MainMenu.listOfAllCampaigns = MainMenu.listOfAllCampaigns.OrderBy(x => x.Name).ToList();
        // The dictionary is reused for campaigns after the sort above, which also replaces
        // MainMenu's shared list with one in file-name order.
        _tempDicoMapFilesInfo.Clear();
        foreach (FileInfo files in MainMenu.listOfAllCampaigns)
        {
            if (files.Extension != ".sav") continue;
            _tempDicoMapFilesInfo.Add(files, StaticClass.GetLocalizedScenario(files));
        }

        // Display new buttons
        foreach (KeyValuePair<FileInfo, string> files in _tempDicoMapFilesInfo)
        {
            // if filtering is on, check if file's name contains it
            if (string.IsNullOrEmpty(mapSearch_inputfield.text) == true
                || files.Value.ToLower().Contains(mapSearch_inputfield.text.ToLower()))
            {
                // instantiate button and change its name
                var mapObject = Instantiate(mapNameSlot, parent.transform) as GameObject;
                mapObject.name = files.Key.Name;

                // change button's text to human readable format
                var temp = mapObject.GetComponentInChildren<TextMeshProUGUI>();
                temp.text = files.Value;

                if (PlayerSettings.GetInstance().CompletedScenarioz.ContainsKey(temp.text))
                {
                    if (PlayerSettings.GetInstance().CompletedScenarioz[temp.text].Contains("Allies"))
                    {
                        mapObject.transform.Find("Won allies").gameObject.SetActive(true);
                    }
                    if (PlayerSettings.GetInstance().CompletedScenarioz[temp.text].Contains("Axis"))
                    {
                        mapObject.transform.Find("Won axis").gameObject.SetActive(true);
                    }
                }

                temp.text = temp.text.Replace('.', ' ');
                temp.text = temp.text.Replace('_', ' ');

                // add actual campaign side to scenario
                var currSide = new DirectoryInfo(Directory.GetParent(Directory.GetParent(Directory.GetParent(files.Key.FullName).ToString()).ToString()).ToString()).Name;
                // currSide is the name of the folder three levels above the file; for
                // Side/Campaign/Chapter/file.sav it is Side, which is localized and appended to
                // the button text.
                temp.text += " - " + StaticClass.GetLocalizedCampaignSide(currSide);

                // change onclick method
                mapObject.GetComponentInChildren<Button>().onClick.AddListener(delegate { MapChoice(files.Key); });
                mapObject.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        // Runs last so the ironman markers reflect the state after the rebuild.
        RefreshIronMan();
    }

    public void MapChoice(FileInfo p_fileInfo)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Stopping the previous load lets only the latest click finish, even while the earlier
        // coroutine is still in its delay.
        if (_CR_loadingMap != null)
        {
            StopCoroutine(_CR_loadingMap);
        }
        _CR_loadingMap = StartCoroutine(CR_LoadMap(p_fileInfo));
    }

    public void ChangePlayerIncome(Player p_player, Slider p_slider)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The slider value is cast to byte, which drops any fraction; the label shows ten percent
        // per step, so 12 gives 120%.
        p_player.IncomeModifier = (byte)p_slider.value;
        p_slider.GetComponentInChildren<TextMeshProUGUI>().text = (p_player.IncomeModifier * 10).ToString() + "%";
        RefreshIronMan();
    }

    public void ChangeConfiguration(Player p_player, TMP_Dropdown p_dropdown, Slider p_incomeSlider)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // This is true when the caption shows the first option, which CR_LoadMap makes the AI
        // entry; any other choice means a human player.
        p_player.IsComputer = p_dropdown.captionText.text == p_dropdown.options[0].text;
        p_player.SetDefaultIncomeModifier();

        // Writing the new default into the slider fires its onValueChanged when the value differs,
        // which runs ChangePlayerIncome and relabels the slider.
        p_incomeSlider.value = p_player.IncomeModifier;

        RefreshIronMan();
    }

    public void SetPlaysFirst(Player p_player, Toggle p_toggle)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // All flags are cleared before the chosen player is set, so exactly one player is marked
        // first.
        foreach (Player item in GameData.GetInstance().listOfPlayers)
        {
            item.IsPlayingFirst = false;
        }
        p_player.IsPlayingFirst = true;

        // Uncheck all others toggles and only check desired one
        foreach (Toggle item in playerInfoContainer_Transform.GetComponentsInChildren<Toggle>())
        {
            // The without-notify setters keep these changes from re-entering SetPlaysFirst through
            // the toggles' listeners.
            item.SetIsOnWithoutNotify(false);
        }
        p_toggle.SetIsOnWithoutNotify(true);

        startButton.gameObject.SetActive(true);
        // This is the only place in the class that makes the start button interactable, so the
        // button stays inert until a first player is chosen.
        startButton.GetComponent<Button>().interactable = true;
        achievement.SetActive(true);
        FFAToggle.gameObject.SetActive(true);
        lockFileToggle.gameObject.SetActive(true);
        offlineMultiplayerToggle.gameObject.SetActive(true);

        RefreshIronMan();
    }

    public void Start2PlayersGame(bool p_ignoreConfirmationWindow)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        MainMenu.instance.loading_Panel.SetActive(true);

        if (GameData.GetInstance().map.IsCampaign == true)
        {
            foreach (Player player in GameData.GetInstance().listOfPlayers)
            {
                if (player.IsComputer == false)
                {
                    // For campaigns, the first human in list order becomes the original campaign
                    // country; if no player is human, the value is left as it was.
                    GameData.GetInstance().map.OriginalCampaignCountry = player.Country;
                    break;
                }
            }
        }
        // Gave each player his own faction
        if (FFAToggle.isOn == true)
        {
            foreach (Player player in GameData.GetInstance().listOfPlayers)
            {
                // With free-for-all on, each player's faction equals its country, so every country
                // fights alone.
                player.Faction = player.Country;
            }
        }
        GameData.GetInstance().offlinePBEM = offlineMultiplayerToggle.isOn;

        // Runs after the faction and PBEM choices above have been written to GameData; ironman
        // mode is then set from GameData's own check.
        GameData.GetInstance().GenerateGameSettings(lockFileToggle.isOn);
        GameData.GetInstance().SetIronManMode(GameData.GetInstance().IsIronManModeON(out _));

        if (GameData.GetInstance().map.IsOfficial == true)
        {
            // Official maps are forced to non-campaign here, after settings generation.
            GameData.GetInstance().map.IsCampaign = false;
        }
        MainMenu.isLoadedGame = false;
        CampaignGO.isNewCampaign = false;
        // The static flags mark a fresh, non-loaded start for the Game scene.
        SceneManager.LoadScene("Game");
    }

    IEnumerator CR_LoadMap(FileInfo p_fileInfo)
    {
        // Cleared first so that a failed load leaves no stale selection.
        MainMenu.selectedMap = null;
        RefreshIronMan();
        startButton.gameObject.SetActive(false);
        achievement.SetActive(false);
        mapSizeText.gameObject.SetActive(false);
        FFAToggle.gameObject.SetActive(false);
        lockFileToggle.gameObject.SetActive(false);
        offlineMultiplayerToggle.gameObject.SetActive(false);
        loadingScenarioPanel.SetActive(true);

        // The short wait lets a frame render with the loading panel visible before the synchronous
        // load runs.
        yield return new WaitForSeconds(0.1f);

        try
        {
            /// Load datas
            GameData.GetInstance().Load(p_fileInfo.FullName);

            /// Change map size and map size text
            mapSizeText.text = LocalizationManager.Translate("txt-map size") + GameData.GetInstance().map.SizeX + " x " + GameData.GetInstance().map.SizeY;

            // Area thresholds: up to 1000 cells is small, up to 10000 medium, up to 30000 large
            // and anything beyond is huge; for example, 40 x 40 = 1600 is medium.
            if (GameData.GetInstance().map.SizeX * GameData.GetInstance().map.SizeY <= 1000)
            {
                mapSizeText.text += " - " + LocalizationManager.Translate("txt-size small");
            }
            else if (GameData.GetInstance().map.SizeX * GameData.GetInstance().map.SizeY <= 10000)
            {
                mapSizeText.text += " - " + LocalizationManager.Translate("txt-size medium");
            }
            else if (GameData.GetInstance().map.SizeX * GameData.GetInstance().map.SizeY <= 30000)
            {
                mapSizeText.text += " - " + LocalizationManager.Translate("txt-size large");
            }
            else
            {
                mapSizeText.text += " - " + LocalizationManager.Translate("txt-size huge");
            }

            achievement.SetActive(true);
            mapSizeText.gameObject.SetActive(true);
            startButton.gameObject.SetActive(true);
            // The button is visible but inactive until SetPlaysFirst picks who moves first.
            startButton.GetComponent<Button>().interactable = false;
        }
        catch
        {
            // Any exception while loading or labelling shows a two-second message and ends the
            // coroutine, leaving selectedMap null and the old player slots in place.
            UIManager.ShowMessage(LocalizationManager.Translate("error-loading map"), 2f);
            loadingScenarioPanel.SetActive(false);
            yield break;
        }

        MainMenu.selectedMap = p_fileInfo;

        /// Remove players slot
        foreach (Transform children in playerInfoContainer_Transform.GetComponentsInChildren<Transform>())
        {
            // Old slots are removed here; this call skips inactive children, unlike the one in
            // RefreshListOfMaps.
            if (children != playerInfoContainer_Transform)
            {
                Destroy(children.gameObject);
            }
        }

        /// Add players flag + in game name
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            // Every loaded player starts as a computer with default income and no first-move flag,
            // which matches the dropdown's initial AI entry and requires a new SetPlaysFirst
            // choice.
            player.IsPlayingFirst = false;
            player.IsComputer = true;
            player.SetDefaultIncomeModifier();

            GameObject playerSlotInfo = Instantiate(playerQuickGameSlot, playerInfoContainer_Transform) as GameObject;
            playerSlotInfo.name = player.Name;

            // For each child, get its sub component
            foreach (Transform child in playerSlotInfo.GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.name == "Player country image")
                {
                    child.transform.Find("Flag image").GetComponent<Image>().sprite = StaticClass.GetFlagSprite(player.Country);
                }

                if (child.gameObject.TryGetComponent(out Toggle comp_toggle) == true)
                {
                    // The lambdas capture this iteration's player and component, so each slot
                    // edits only its own player.
                    comp_toggle.onValueChanged.AddListener(a => { SetPlaysFirst(player, comp_toggle); });
                }

                if (child.gameObject.TryGetComponent(out TMP_Dropdown comp_dropdown) == true)
                {
                    // AI is added first because ChangeConfiguration treats the text of option 0 as
                    // meaning computer.
                    comp_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("drpdwn-IA")));
                    comp_dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("drpdwn-human")));
                    comp_dropdown.RefreshShownValue();
                    comp_dropdown.onValueChanged.AddListener(a => { ChangeConfiguration(player, comp_dropdown, playerSlotInfo.GetComponentInChildren<Slider>()); });
                }

                if (child.gameObject.TryGetComponent(out Slider comp_slider) == true)
                {
                    // The value is set before the listener is attached, so this initialization
                    // triggers no income callback.
                    comp_slider.value = player.IncomeModifier;
                    comp_slider.GetComponentInChildren<TextMeshProUGUI>().text = (player.IncomeModifier * 10).ToString() + "%";
                    comp_slider.onValueChanged.AddListener(a => { ChangePlayerIncome(player, comp_slider); });
                }
            }
        }

        FFAToggle.gameObject.SetActive(true);
        lockFileToggle.gameObject.SetActive(true);
        offlineMultiplayerToggle.gameObject.SetActive(true);
        loadingScenarioPanel.SetActive(false);

        RefreshIronMan();
    }

    #endregion
    // ========================================================================
    #region PRIVATE METHODS
    // ========================================================================

    void RefreshIronMan()
    {
        // The out value is discarded; only the on/off result decides which marker shows.
        bool isIronManOptionYes = GameData.GetInstance().IsIronManModeON(out _);
        YESironman.SetActive(isIronManOptionYes);
        NOironman.SetActive(!isIronManOptionYes);
    }
    #endregion
    // ========================================================================
    #region COROUTINES
    // ========================================================================

    IEnumerator CR_CheckFiles()
    {
        /// Init
        _filesCheckSum = new byte[] { };

        // Keeps polling for as long as the object stays enabled.
        while (true)
        {
            byte[] tmp = StaticClass.ConvertObjectToByteArray(
                Directory.GetFiles(_filesPath, "*", SearchOption.AllDirectories));
            // Only byte lengths of the serialized recursive file listing are compared, and a
            // differing length triggers a rebuild; since the check starts from an empty array, any
            // non-empty listing rebuilds on the first pass.
            if (tmp.Length != _filesCheckSum.Length)
            {
                _filesCheckSum = tmp;
                RefreshListOfMaps();
            }
            // A realtime wait keeps polling going even when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.3f);
        }
    }
    #endregion
}
