/*
 * Runs the main menu scene. Awake resets the static game state left over from an earlier scene and
 * fills the shared lookup lists. It also makes sure the save, map, mod and screenshot folders
 * exist under the persistent data path, and loads official unit and tile data with mod changes
 * applied. Start then loads mods once per run, picks a modded video or wallpaper and music,
 * restores a settings backup, and shows the Continue button when a single-player save exists.
 * Button handlers open or close panels, change language, resume the newest save or open outside
 * pages, and nearly all of them play the click sound first. Many fields are static, so other
 * scenes and panels read the lists and flags this class sets.
 */
using Photon.Pun;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;
using Random = UnityEngine.Random;

/// <summary>
/// Awake stores the newest instance in the static instance field, replacing the reference from any
/// earlier load of the scene.
/// </summary>
public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Inspector toggle. Awake copies it into the static isDemo, which the rest of the code checks,
    /// and uses it to show or hide demo_text.
    /// </summary>
    public bool isDemoo = false;

    public const string MULTIPLAYER_VERSION = "7.7.15";

    public static MainMenu instance;

    public Transform UI_parent;
    public GameObject continue_button;
    public GameObject menu_section;
    public GameObject play_section;
    public GameObject editors_section;

    public static bool isTablet = false;

    public static bool isEditor;
    public static bool isMainMenu;
    public static bool censoredGermany;
    /// <summary>
    /// Created and started again in every Awake, so its elapsed time counts from the latest load of
    /// the main menu.
    /// </summary>
    public static Stopwatch stopwatchAttackMovement;

    /// <summary>
    /// A single client held for the life of the process; being static and readonly, it is never
    /// replaced.
    /// </summary>
    public static readonly HttpClient client = new HttpClient();
    public TextMeshProUGUI gameVersion_text;

    public GameObject demo_text;
    public TextMeshProUGUI translator_text;
    public GameObject languageSelection_panel;
    public Dropdown language_dropdown;

    public static bool isDemo = false;

    /// <summary>
    /// Start reads its isBackup flag without checking for null, so this must be assigned before the
    /// menu's Start runs.
    /// </summary>
    public static GameSettings gameSettingsBackup;
    /// <summary>
    /// When this is set before the scene loads, Start opens the multiplayer panel straight away.
    /// </summary>
    public static bool needsToLoadMultiplayerMenu = false;
    public static List<string> listOfAllCountries;
    public static List<string> listOfAllIdeologies;
    public static List<string> listOfAllFactions;
    public static List<string> listOfAllSeasons;
    public static List<string> listOfAllNATOtypes;
    public static List<string> listOfAllUnitsTypes;
    public static List<string> listOfAllUnitsFilterTypes;
    public Image wallpaper_Image;

    public static Sprite baseWallpaper_sprite;

    public GameObject newCampaignPanel;
    public GameObject twoPlayers_Panel;
    public GameObject mapEditor_Panel;
    public GameObject countryEditor_Panel;
    public GameObject unitEditor_Panel;
    public GameObject tileEditor_Panel;
    public GameObject heroesEditor_Panel;
    public GameObject modManager_Panel;
    public GameObject settings_Panel;
    public GameObject loading_Panel;
    public GameObject saveLoad_Panel;
    public GameObject multiplayer_Panel;
    public GameObject mods_Panel;
    public GameObject mapgGenerator_Panel;
    public GameObject leaderboardGO_panel;
    public GameObject video_panel;

    public static bool isLoadedGame = false;

    /// <summary>
    /// Cleared when a play panel opens and when everything closes. ContinueLastSave sets it to the
    /// save being resumed.
    /// </summary>
    public static FileInfo selectedMap = null;
    public static List<FileInfo> listOfAllCampaigns;
    public static List<FileInfo> listOfAllMapsQuickGame;
    /// <summary>
    /// Reset to null in every Awake, so players carried between campaign maps are dropped on a
    /// return to the menu.
    /// </summary>
    public static List<Player> listOfPlayersToBeSavedBetweenCampaign = null;
    public LoadGO loadGO;
    public TwoPlayers twoPlayers;
    public MapEditorMenu mapEditorMenu;
    /// <summary>
    /// Inspector sprite that ChangeWallpaper falls back to when no modded wallpaper exists. It is a
    /// different field from the static baseWallpaper_sprite, which Awake takes from
    /// wallpaper_Image.
    /// </summary>
    public Sprite baseWallapper_sprite;

    public GameObject tooltip;

    #region MODS

    public static Mod selecteMod = null;
    /// <summary>
    /// These lists are created together the first time Awake finds activeMods null. Later Awakes
    /// keep their contents, so mod assets loaded earlier stay available after returning to the
    /// menu.
    /// </summary>
    public static List<Mod> activeMods;
    public static List<FileInfo> moddedMaps;
    public static List<AudioClip> moddedMusics;
    public static List<AudioClip> moddedMovementSounds;
    public static List<AudioClip> moddedAttackSounds;
    public static List<Sprite> moddedUnitsGraphics;
    public static List<Sprite> moddedHeroesGraphics;
    public static List<Sprite> moddedTilesGraphics;
    public static List<FileInfo> moddedWallpapers;
    public static List<string> moddedCountries;
    public static List<FileInfo> moddedVideos;

    public VideoPlayer VideoPlayer;

    #endregion



    /// <summary>
    /// Shared colours with RGB values from 0 to 1; alpha is 1 by default.
    /// </summary>
    public static Color fogOfWarColor = new Color(0.5f, 0.5f, 0.5f);
    public static Color redColor = new Color(0.6f, 0.13f, 0.13f);
    public static Color greenColor = new Color(0.124f, 0.641f, 0.124f);
    public static Color yellowColor = new Color(0.8705882f, 0.7294118f, 0.1529412f);
    public static Color greyColor = new Color(0.6f, 0.6f, 0.62f);
    public static Color blackColor = new Color(0.08627451f, 0.08627451f, 0.09411766f);

    #region LoadMods
    /// <summary>
    /// Update refreshes this label every frame while StaticClass reports content being loaded.
    /// </summary>
    public TextMeshProUGUI contentBeingLoaded;
    public GameObject loadingWorkshhopContent_Panel;
    public Slider loadingWorkshopContent_Slider;
    #endregion

    private void Awake()
    {
        instance = this;
        gameVersion_text.text = "v " + Application.version;

        demo_text.SetActive(isDemoo);

        stopwatchAttackMovement = new Stopwatch();
        stopwatchAttackMovement.Start();


        // Settings must be loaded before anything below reads values such as VsyncValue.
        PlayerSettings.Load();

        if (isDemoo)
        {
            isDemo = true;
        }
        else
        {
            isDemo = false;
        }

        // Static fields keep their values across scene loads. Without these resets, a return from
        // a game would keep the previous map, players, editor flag and AI-only mode.
        isLoadedGame = false;
        selectedMap = null;
        UIManager.isNATO = false;
        Turns.humanPlayer = null;
        Turns.currPlayer = null;
        MapGO.IsAIOnly = false;
        isEditor = false;
        isMainMenu = true;
        MainMenu.selecteMod = null;
        listOfPlayersToBeSavedBetweenCampaign = null;
        GameData.GetInstance().map = null;


        // Runs only once per process, so mod content collected by an earlier load is not thrown
        // away.
        if (activeMods == null)
        {
            activeMods = new List<Mod>();
            moddedMaps = new List<FileInfo>();
            moddedVideos = new List<FileInfo>();
            moddedMusics = new List<AudioClip>();
            moddedMovementSounds = new List<AudioClip>();
            moddedAttackSounds = new List<AudioClip>();
            moddedTilesGraphics = new List<Sprite>();
            moddedUnitsGraphics = new List<Sprite>();
            moddedHeroesGraphics = new List<Sprite>();
            moddedWallpapers = new List<FileInfo>();
        }

        // Seasons are created only once, while factions, unit types, filter types and ideologies
        // are rebuilt on every Awake.
        if (listOfAllSeasons == null)
        {
            listOfAllSeasons = new List<string>() {"Summer", "Winter", "Desert"};
        }

        listOfAllFactions = new List<string>() {"Neutral", "Axis", "Allies", "Communists"};
        listOfAllUnitsTypes = new List<string>() {"None", "Infantry", "Tank", "Plane", "Artillery", "AA", "Boat"};
        listOfAllUnitsFilterTypes = new List<string>() { "None", "FilterInfantry", "FilterTank", "FilterAntitank", "FilterArtillery", "FilterAA", "FilterFighter", "FilterCAS", "FilterBomber", "FilterBoat",  "FilterBuilding" };
        listOfAllIdeologies = new List<string>() { "None" ,"Neutral", "Democracy", "Fascism", "National Socialism", "Communism"};
        // Taken before any modded wallpaper can replace the image's sprite.
        baseWallpaper_sprite = wallpaper_Image.sprite;

        QualitySettings.vSyncCount = PlayerSettings.GetInstance().VsyncValue;

        // Getting all official Campaigns and maps
        GetAllOfficialCampaignMaps();
        StaticClass.GenerateListOfCountries();

        // Runs in Awake so the Saves folder exists before Start calls CheckContinueButton;
        // Directory.GetFiles throws on a missing folder.
        CreateAllDirectories();

        // Both unit sets are loaded, then the working list is set to the ORIGINAL set's units
        // before mod stat changes are applied. Tiles follow the same order below.
        OfficialUnits.Load();
        OfficialUnitsORIGINAL.Load();
        OfficialUnits.GetInstance().ListOfficialUnits = OfficialUnitsORIGINAL.GetInstance().units;
        StaticClass.UpdateUnitsStatsFromModsChanges();

        OfficialTiles.Load();
        OfficialTilesORIGINAL.Load();
        OfficialTiles.GetInstance().ListOfOfficialTiles = OfficialTilesORIGINAL.GetInstance().tiles;
        StaticClass.UpdateTilesStatsFromModsChanges();

        CreateNATOtypes();
    }

    private void Start()
    {

        // The frame rate cap comes from settings that Awake has already loaded.
        Application.targetFrameRate = PlayerSettings.GetInstance().MaxFramerate;

        // Mods load only while hasLoadedAllMods is false, so re-entering the menu skips the load
        // once that flag is set.
        if (!StaticClass.hasLoadedAllMods)
        {
            StaticClass.LoadAllMods();
        }


        // A modded video takes priority. The still wallpaper loads only when no video exists, and
        // it runs as a coroutine because it waits on a file request.
        if (MainMenu.moddedVideos.Count > 0)
        {
            ChangeWallpaperVideo();
        }
        else if (moddedWallpapers.Count > 0)
        {
            StartCoroutine(ChangeWallpaper());
        }

        // Called after the video choice; it returns early when videos exist so that the video's
        // own audio is heard instead.
        PlayRandomModdedMusic();

        if (MainMenu.needsToLoadMultiplayerMenu)
        {
            multiplayer_Panel.SetActive(true);
        }

        // Start runs after Awake, so the Saves folder scanned here already exists.
        CheckContinueButton();

        SetLanguageFlag();

        if(MainMenu.gameSettingsBackup.isBackup)
        {
            MainMenu.gameSettingsBackup.LoadBackup();
        }


        // The censor flag is worked out once per menu load and kept in a static field for other
        // code to read.
        MainMenu.censoredGermany = SteamManager.ShouldApplyCensor();

    }

    private void Update()
    {
        // Escape works as a global back key. It closes every panel, saves settings and sets the
        // Steam presence back to the main menu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseAllPanel();
        }

        // The panel follows the shared loading flag every frame, so it hides as soon as loading
        // ends.
        loadingWorkshhopContent_Panel.SetActive(StaticClass.isContentBeingLoaded);

        if (StaticClass.isContentBeingLoaded)
        {
            contentBeingLoaded.text = StaticClass.contentBeingLoaded;

            loadingWorkshopContent_Slider.value = StaticClass.numberOfFilesLoaded / StaticClass.numberOfFilesToLoad;
        }
        
    }

    /// <summary>
    /// Searches every file under Saves, subfolders included. Continue shows only if at least one
    /// file has the exact lowercase .sav extension and no "multiplayer" in its name. For example,
    /// slot1.sav counts, but multiplayer_slot1.sav and slot1.SAV do not. Also called from
    /// CloseAllPanel, so the button reflects saves written while a panel was open.
    /// </summary>
    private void CheckContinueButton()
    {

        string[] filesFound = Directory.GetFiles(Application.persistentDataPath + "/Saves", "*", SearchOption.AllDirectories);
        FileInfo[] allFiles = new FileInfo[filesFound.Length];
        for (int i = 0; i < filesFound.Length; i++)
        {
            allFiles[i] = new FileInfo(filesFound[i]);
        }

        allFiles = allFiles.OrderByDescending(f => f.LastWriteTime).ToArray();


        bool foundSaveGame = false;

        for (int i = 0; i < allFiles.Length; i++)
        {
            if (allFiles[i].Extension == ".sav" && !allFiles[i].Name.Contains("multiplayer"))
            {
                foundSaveGame = true;
                break;
            }
        }

        continue_button.SetActive(foundSaveGame);

    }

    /// <summary>
    /// Resumes the single-player save with the newest LastWriteTime, using the same extension and
    /// name filter as CheckContinueButton.
    /// </summary>
    public void ContinueLastSave()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Demo builds refuse to load and show a translated two-second message instead.
        if (isDemo)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-demo no loading"), 2.0f);
            return;
        }

        // Any exception from the folder scan or from GameData.Load is shown as a two-second
        // message, and the menu stays as it was.
        try
        {
            string[] filesFound = Directory.GetFiles(Application.persistentDataPath + "/Saves", "*", SearchOption.AllDirectories);
            FileInfo[] allFiles = new FileInfo[filesFound.Length];
            for (int i = 0; i < filesFound.Length; i++)
            {
                allFiles[i] = new FileInfo(filesFound[i]);
            }

            // Sorted newest first, so the first match in the loop below is the most recently
            // written save.
            allFiles = allFiles.OrderByDescending(f => f.LastWriteTime).ToArray();

            for (int i = 0; i < allFiles.Length; i++)
            {
                if (allFiles[i].Extension == ".sav" && (!allFiles[i].Name.Contains("multiplayer")))
                {
                    // selectedMap, the loaded game data and isLoadedGame are all set before the
                    // Game scene loads. The loading panel covers the wait, and the break stops
                    // after the first match.
                    MainMenu.selectedMap = allFiles[i];
                    GameData.GetInstance().Load(allFiles[i].FullName);
                    MainMenu.isLoadedGame = true;
                    loading_Panel.SetActive(true);
                    SceneManager.LoadScene("Game");
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            UIManager.ShowMessage(ex.Message, 2.0f);
        }

    }
    /// <summary>
    /// Creates any of the four folders under the persistent data path that do not exist yet;
    /// existing folders are left as they are.
    /// </summary>
    private void CreateAllDirectories()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/Maps"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Maps");
        }

        if (!Directory.Exists(Application.persistentDataPath + "/Saves"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Saves");
        }

        if (!Directory.Exists(Application.persistentDataPath + "/MODS"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/MODS");
        }

        if (!Directory.Exists(Application.persistentDataPath + "/Screenshots"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Screenshots");
        }
    }

    public void PlayRandomModdedMusic()
    {
        // Play a random music from the mods
        if (moddedMusics.Count == 0)
        {
            // Nothing changes when no modded music exists, so whatever the music source already
            // plays keeps playing.
            return;
        }


        if (moddedVideos.Count > 0)
        {
            return; // play video audio instead
        }

        // Seeds Unity's shared random generator from the clock's ticks cast to int, so the pick
        // differs between launches. Range with int bounds leaves out the upper bound, so with
        // three clips the index is 0, 1 or 2.
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
        SoundManager.instance.music_Source.clip = moddedMusics[UnityEngine.Random.Range(0, moddedMusics.Count)];
        SoundManager.instance.music_Source.Play();
        SoundManager.instance.music_Source.loop = true;
        // Mutes the video player's first audio track so it cannot play over the chosen music.
        VideoPlayer.SetDirectAudioMute(0, true);
    }

    public IEnumerator ChangeWallpaper()
    {

        if (moddedWallpapers.Count == 0)
        {
            wallpaper_Image.sprite = baseWallapper_sprite;
            yield break;
        }
        FileInfo tempTex = moddedWallpapers[UnityEngine.Random.Range(0, moddedWallpapers.Count)];

        UnityWebRequest request = UnityWebRequestTexture.GetTexture("file://" + tempTex.FullName);

        yield return request.SendWebRequest();

        wallpaper_Image.sprite = Sprite.Create(DownloadHandlerTexture.GetContent(request), new Rect(0.0f, 0.0f, DownloadHandlerTexture.GetContent(request).width, DownloadHandlerTexture.GetContent(request).height), new Vector2(0.5f, 0.5f));

    }

    /// <summary>
    /// Shows the video panel and plays one randomly chosen modded video from its full path. It sets
    /// the first audio track to the music volume and clears the music clip, so the video's sound
    /// replaces the menu music. With no videos the panel is hidden.
    /// </summary>
    public void ChangeWallpaperVideo()
    {
        if (moddedVideos.Count == 0)
        {
            video_panel.SetActive(false);
            return;
        }

        video_panel.SetActive(true);
        FileInfo video = moddedVideos[UnityEngine.Random.Range(0, moddedVideos.Count)];

        VideoPlayer.url = video.FullName;
        VideoPlayer.Play();
        VideoPlayer.SetDirectAudioVolume(0, PlayerSettings.GetInstance().MusicVolume);
        SoundManager.instance.music_Source.clip = null;
    }

    /// <summary>
    /// Rebuilds listOfAllCampaigns from every .sav file under the streaming assets Campaign folder,
    /// subfolders included, in the order Directory.GetFiles returns them.
    /// </summary>
    private void GetAllOfficialCampaignMaps()
    {
        listOfAllCampaigns = new List<FileInfo>();

        string[] filesFound = Directory.GetFiles(Application.streamingAssetsPath + "/Campaign", "*", SearchOption.AllDirectories);


        for (int i = 0; i < filesFound.Length; i++)
        {
            FileInfo tempInfo = new FileInfo(filesFound[i]);
            if (tempInfo.Extension == ".sav")
            {
                listOfAllCampaigns.Add(tempInfo);
            }
        }
    }

    /// <summary>
    /// Builds listOfAllMapsQuickGame from three sources. The first is .sav files directly inside
    /// the streaming assets Maps folder, without its subfolders. The second is .sav files anywhere
    /// under the persistent Maps folder. The third is every entry of moddedMaps, which Awake must
    /// have created already.
    /// </summary>
    public static void GetAllCustomUserMadeMaps(bool p_includeCampaigns)
    {
        listOfAllMapsQuickGame = new List<FileInfo>();

        DirectoryInfo infoDefault = new DirectoryInfo(Application.streamingAssetsPath + "/Maps");
        FileInfo[] fileInfoDefault = infoDefault.GetFiles();

        string[] filesFound = Directory.GetFiles(Application.persistentDataPath + "/Maps", "*", SearchOption.AllDirectories);

        for (int i = 0; i < fileInfoDefault.Length; i++)
        {
            if (fileInfoDefault[i].Extension == ".sav")
            {
                listOfAllMapsQuickGame.Add(fileInfoDefault[i]);
            }

        }

        for (int i = 0; i < filesFound.Length; i++)
        {
            FileInfo tempInfo = new FileInfo(filesFound[i]);
            if (tempInfo.Extension == ".sav")
            {
                listOfAllMapsQuickGame.Add(tempInfo);
            }
        }

        foreach (FileInfo f in moddedMaps)
        {
            listOfAllMapsQuickGame.Add(f);
        }

        // Sorting descending on a bool puts true first, so files whose parent folder is not named
        // Maps come before those in a Maps folder. Each group is then sorted by folder name and
        // file name. For example, Maps/Custom/b.sav sorts ahead of Maps/a.sav.
        MainMenu.listOfAllMapsQuickGame = listOfAllMapsQuickGame.OrderByDescending(x => x.Directory.Name != "Maps").ThenBy(x => x.Directory.Name).ThenBy(x => x.Name).ToList();


        // Without campaigns the sorted list is final. Otherwise the campaign files are added after
        // every other map, not mixed into the sort.
        if (!p_includeCampaigns)
        {
            return;
        }

        List<FileInfo> allCampaigns = new List<FileInfo>();

        string[] filesFoundDefault = Directory.GetFiles(Application.streamingAssetsPath + "/Campaign", "*", SearchOption.AllDirectories);


        for (int i = 0; i < filesFoundDefault.Length; i++)
        {
            FileInfo tempInfo = new FileInfo(filesFoundDefault[i]);
            if (tempInfo.Extension == ".sav")
            {
                allCampaigns.Add(tempInfo);
            }
        }

        // Campaigns are sorted only by file name, wherever they sit under the Campaign folder.
        allCampaigns = allCampaigns.OrderBy(x => x.Name).ToList();
        MainMenu.listOfAllMapsQuickGame = MainMenu.listOfAllMapsQuickGame.Concat(allCampaigns).ToList();
    }

    /// <summary>
    /// Clears the list before refilling it, so running Awake again on a return to the menu does not
    /// add duplicates. The 39 names are added in alphabetical order.
    /// </summary>
    private void CreateNATOtypes()
    {
        if (listOfAllNATOtypes == null)
        {
            listOfAllNATOtypes = new List<string>();

        }

        listOfAllNATOtypes.Clear();
        listOfAllNATOtypes.Add("AA");
        listOfAllNATOtypes.Add("Armoured AA");
        listOfAllNATOtypes.Add("Armoured AT");
        listOfAllNATOtypes.Add("Armoured artillery");
        listOfAllNATOtypes.Add("Artillery");
        listOfAllNATOtypes.Add("Battleship");
        listOfAllNATOtypes.Add("Bomber");
        listOfAllNATOtypes.Add("CAS");
        listOfAllNATOtypes.Add("Carrier");
        listOfAllNATOtypes.Add("Commander");
        listOfAllNATOtypes.Add("Destroyer");
        listOfAllNATOtypes.Add("Droppable");
        listOfAllNATOtypes.Add("Engineers");
        listOfAllNATOtypes.Add("Fighter");
        listOfAllNATOtypes.Add("Heavy cruiser");
        listOfAllNATOtypes.Add("Horse AA");
        listOfAllNATOtypes.Add("Horse AT");
        listOfAllNATOtypes.Add("Horse artillery");
        listOfAllNATOtypes.Add("Infantry");
        listOfAllNATOtypes.Add("Infantry recon");
        listOfAllNATOtypes.Add("Light cruiser");
        listOfAllNATOtypes.Add("Mechanized AA");
        listOfAllNATOtypes.Add("Mechanized AT");
        listOfAllNATOtypes.Add("Mechanized artillery");
        listOfAllNATOtypes.Add("Mechanized engineers");
        listOfAllNATOtypes.Add("Mechanized infantry");
        listOfAllNATOtypes.Add("Mine");
        listOfAllNATOtypes.Add("Motorized AA");
        listOfAllNATOtypes.Add("Motorized AT");
        listOfAllNATOtypes.Add("Motorized artillery");
        listOfAllNATOtypes.Add("Motorized engineers");
        listOfAllNATOtypes.Add("Motorized infantry");
        listOfAllNATOtypes.Add("Paratroopers");
        listOfAllNATOtypes.Add("Plane");
        listOfAllNATOtypes.Add("Plane recon");
        listOfAllNATOtypes.Add("Submarine");
        listOfAllNATOtypes.Add("Supply plane");
        listOfAllNATOtypes.Add("Supply ship");
        listOfAllNATOtypes.Add("Train");

    }

    /// <summary>
    /// Selects the dropdown option whose text equals the current language's enum name.
    /// SetValueWithoutNotify changes it without firing the dropdown's change callback. If no option
    /// matches, the dropdown keeps its value.
    /// </summary>
    private void SetLanguageFlag()
    {
        for (int i = 0; i < language_dropdown.options.Count; i++)
        { 
            if (language_dropdown.options[i].text == PlayerSettings.GetInstance().Language.ToString())
            {
                language_dropdown.SetValueWithoutNotify(i);
                break;
            }
        }

        // The translator credit is refreshed on every call, so it always follows the active
        // locale.
        translator_text.text = LocalizationManager.GetActiveLocaleTranslator();
        
    }

    public void ManageLanguagesPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        languageSelection_panel.SetActive(!languageSelection_panel.activeSelf);
    }

    public void SelectLanguage_Button(string p_languageISOcode)
    {
        // The string must match a GameLanguages member name exactly, including case. Otherwise
        // Enum.Parse throws and the lines below, including closing the panel, are skipped.
        PlayerSettings.GetInstance().SetLanguage((GameLanguages)Enum.Parse(typeof(GameLanguages), p_languageISOcode));
        translator_text.text = LocalizationManager.GetActiveLocaleTranslator();
        // Re-syncs the dropdown so it shows the language chosen through this button.
        SetLanguageFlag();
        languageSelection_panel.SetActive(false);
    }

    #region MENUS
    public void OpenCampaignPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        newCampaignPanel.SetActive(true);
        // Clears any map picked earlier so it is not carried into the new campaign setup; the
        // quick game panel below does the same.
        selectedMap = null;
        SteamManager.SetRichPresenceStatus(SteamStatuses.STARTING_CAMPAIGN);
    }

    public void OpenQuickGamePanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        selectedMap = null;
        twoPlayers_Panel.SetActive(true);
        SteamManager.SetRichPresenceStatus(SteamStatuses.STARTING_QUICKGAME);
    }

    public void OpenMultiplayerPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        multiplayer_Panel.SetActive(true);
    }

    public void OpenWorkshopPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The workshop panel needs a ready Steam connection; without one, only an error message is
        // shown.
        if (!SteamManager.IsSteamReady)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-steam not connected"), 2.0f);
            return;
        }

        modManager_Panel.SetActive(true);
        // The list of user-made mods is refreshed each time the panel opens.
        modManager_Panel.GetComponent<ModManagerGO>().RefreshListOfUserMadeMods();
    }

    public void OpenMapEditorPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The map list is refreshed before the panel becomes visible, so newly saved maps appear.
        mapEditorMenu.RefreshListOfMaps();
        mapEditor_Panel.SetActive(true);
    }

    public void OpenMapGeneratorPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        mapgGenerator_Panel.SetActive(true);
    }

    public void OpenCountryEditorPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        countryEditor_Panel.SetActive(true);
    }

    public void OpenUnitEditorPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        unitEditor_Panel.SetActive(true);
    }

    public void OpenTileEditorPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        tileEditor_Panel.SetActive(true);
    }

    public void OpenHeroesEditorPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        heroesEditor_Panel.SetActive(true);
    }

    public void OpenLeaderboardPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Like the workshop, the leaderboard needs a ready Steam connection.
        if(!SteamManager.IsSteamReady)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-steam not connected"), 2.0f);
            return;
        }
        leaderboardGO_panel.SetActive(true);
    }

    public void OpenModManagerPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        mods_Panel.SetActive(true);
    }

    public void CloseAllPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Restores the video's audio volume from settings, in case a panel such as settings
        // changed the music volume while open.
        VideoPlayer.SetDirectAudioVolume(0, PlayerSettings.GetInstance().MusicVolume);
        // Checked before the panels are hidden; once multiplayer_Panel is inactive, this test
        // would always fail and the disconnect would be skipped.
        if (multiplayer_Panel.activeSelf == true)
        {
            PhotonNetwork.Disconnect();
        }

        newCampaignPanel.SetActive(false);
        twoPlayers_Panel.SetActive(false);
        // The settings panel stays open while it waits for a new key binding, so pressing Escape
        // as that key does not close it.
        if (Settings.listeningForNewKeybind == false)
            settings_Panel.SetActive(false);
        unitEditor_Panel.SetActive(false);
        countryEditor_Panel.SetActive(false);
        tileEditor_Panel.SetActive(false);
        heroesEditor_Panel.SetActive(false);
        tooltip.SetActive(false);
        modManager_Panel.SetActive(false);
        multiplayer_Panel.SetActive(false);
        mods_Panel.SetActive(false);
        mapgGenerator_Panel.SetActive(false);
        mapEditor_Panel.SetActive(false);
        leaderboardGO_panel.SetActive(false);
        saveLoad_Panel.SetActive(false);
        languageSelection_panel.SetActive(false);

        // After every panel closes, the map choice is cleared, anti-aliasing and settings are
        // applied and saved, and the Continue button is checked again.
        selectedMap = null;

        QualitySettings.antiAliasing = PlayerSettings.GetInstance().AntiAliasing;
        PlayerSettings.Save();
        CheckContinueButton();
        SteamManager.SetRichPresenceStatus(SteamStatuses.MAIN_MENU);
    }

    /// <summary>
    /// Hides all three sections first, then shows the one named. A value other than Play, Editors
    /// or Back leaves all three hidden.
    /// </summary>
    public void ChooseMenu(string value)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        menu_section.SetActive(false);
        play_section.SetActive(false);
        editors_section.SetActive(false);

        switch (value)
        {
            case "Play":
                play_section.SetActive(true);
                break;
            case "Editors":
                editors_section.SetActive(true);
                break;
            case "Back":
                menu_section.SetActive(true);
                break;
            default:
                break;
        }
        // The tooltip is hidden because the element it belonged to may now be hidden.
        StaticClass.HideToolTip();
    }

    public void OpenSettings()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        settings_Panel.SetActive(true);
        SteamManager.SetRichPresenceStatus(SteamStatuses.SETTINGS);
    }
    #endregion
    /// <summary>
    /// Opens the online manual and then the PDF in streaming assets, passing both to Process.Start.
    /// </summary>
    public void OpenGuide()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://manual.example/Manual.pdf");

        System.Diagnostics.Process.Start(Application.streamingAssetsPath + "/Manual.pdf");
    }

    /// <summary>
    /// Like the other link handlers below, this plays the click and passes a fixed web address to
    /// Process.Start, which opens it outside the game.
    /// </summary>
    public void Discord()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://chat.example/invite");
    }

    public void Youtube()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://videos.example/channel");
    }

    public void BeastsOfSteel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://store.example/app");
    }

    public void Instagram()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://photos.example/game");
    }

    public void Facebook()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://social.example/game");
    }

    public void Reddit()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://forum.example/game");
    }

    public void GameplayTutorialVideo()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://videos.example/gameplay-tutorial");
    }

    public void MapEditorTutorialVideo()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://videos.example/map-editor-tutorial");
    }

    public void Donate()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://donate.example/game");
    }

    public void Android()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://android-store.example/game");
    }

    public void iOS()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        System.Diagnostics.Process.Start("https://ios-store.example/game");
    }

    /// <summary>
    /// Application.Quit does nothing inside the Unity editor. In a build it closes the game, and
    /// OnApplicationQuit then runs.
    /// </summary>
    public void Quit()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        Application.Quit();
    }

    /// <summary>
    /// Saves settings on exit too, so changes made after the last CloseAllPanel are written.
    /// </summary>
    private void OnApplicationQuit()
    {
        PlayerSettings.Save();   
    }

}
