/*
 * Drives the mods menu panel. It creates a new mod's folder skeleton under the persistent data
 * path, lists local mod folders and the player's subscribed Steam Workshop items as slot buttons,
 * and toggles which of them are in PlayerSettings' ListOfMods. While the panel runs, CR_CheckFiles
 * polls the mods folder every 0.3 real-time seconds and calls RefreshMods when the serialized file
 * list changes length. RefreshMods rebuilds every slot under parent and then starts the paged
 * workshop query, whose callback appends workshop slots after the local ones. Clicking a slot
 * flips its list membership and checkmark and loads that mod's Thumbnail.jpg into the preview
 * image, and ApplyChanges passes the list to StaticClass.LoadAllMods.
 */
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using SimpleFileBrowser;
using Steamworks;
using TMPro;

public class ModPanelGO : MonoBehaviour
{
    public static bool HasLoadedContent = false;

    [Header("Setup")]
    public Transform parent;
    [SerializeField] GameObject _modSlot_prefab = null;
    [SerializeField] Button _create_button = null;
    [SerializeField] Image _thumbnail_image = null;
    [SerializeField] TMP_InputField _modName_inputfield = null;
    
    /// <summary>
    /// Folder chosen for deletion, stored by DeleteMod and read later by ConfirmDeleteMod when the
    /// confirmation window calls back; OnEnable clears it.
    /// </summary>
    FileInfo _selectedMod = null;
    /// <summary>
    /// Ends with a slash so a mod name can be appended directly, as in CreateMod where _modsPath
    /// plus the typed name gives the mod folder.
    /// </summary>
    string _modsPath;
    /// <summary>
    /// Serialized form of the last seen file list under _modsPath; CR_CheckFiles compares only its
    /// length.
    /// </summary>
    byte[] _filesCheckSum;

    /// <summary>
    /// Steam UGC query pages start at 1; RefreshMods resets this before each workshop scan and
    /// OnUGCQueryCompleted advances it.
    /// </summary>
    uint _currentPageIndex = 1;
    /// <summary>
    /// Handle of the query in flight, shared between RetrieveWorkshopSubscribedItems and its
    /// completion callback, which reads results through it and then releases it.
    /// </summary>
    UGCQueryHandle_t _uGCQueryHandle_T;

    void Awake()
    {
        // Awake runs before OnEnable, so the path is set before the polling coroutine first reads
        // it.
        _modsPath = Application.persistentDataPath + "/MODS/";
    }

    void OnEnable()
    {
        _selectedMod = null;
        // Starting the poll here, with the checksum reset inside the coroutine, rebuilds the list
        // each time the panel is shown.
        StartCoroutine(CR_CheckFiles());
    }

    void Update()
    {
        // Create stays disabled while the name field is empty; the name is not otherwise checked
        // before folders are made from it.
        _create_button.interactable = !string.IsNullOrEmpty(_modName_inputfield.text);
    }

    public void ApplyChanges()
    {
        // Play click sound
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Load all mods
        StaticClass.LoadAllMods();
    }

    public void OpenTutorialYoutube()
    {
        // Play click sound
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Hands the tutorial video URL to the operating system's default handler.
        Process.Start("https://www.youtube.com/watch?v=CsaoKFtqJlY");
    }

    public void OpenModsFolder()
    {
        // Play click sound
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Launches the system file browser on the MODS folder.
        Process.Start(Application.persistentDataPath + "/MODS");
    }

    /// <summary>
    /// Used by each slot's Location button with that mod's install folder, local or workshop.
    /// </summary>
    public void OpenModFolder(string modInstallPath)
    {
        Process.Start(modInstallPath);
    }

    public void DeleteMod(FileInfo p_fileInfo)
    {
        // The folder is remembered here because the confirmation callback takes no arguments.
        _selectedMod = p_fileInfo;

        StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("confirm-mod deletion"), ConfirmDeleteMod);
    }

    /// <summary>
    /// Runs only as the confirmation callback; deletes the folder recursively, rebuilds the slots,
    /// then drops the name from ListOfMods so a deleted mod is no longer requested.
    /// </summary>
    public void ConfirmDeleteMod()
    {
        // Delete mod
        Directory.Delete(_selectedMod.FullName, true);

        // Refresh mods
        RefreshMods();

        // Delete mod in list to load
        PlayerSettings.GetInstance().ListOfMods.Remove(_selectedMod.Name);
    }

    public void CreateMod()
    {
        // Play click sound
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Create main folder
        if(!Directory.Exists(_modsPath + _modName_inputfield.text))
        {
            Directory.CreateDirectory(_modsPath + _modName_inputfield.text);
        }
        else
        {
            // A folder with that name already exists, so creation stops before anything is written
            // and the existing mod is left untouched.
            UIManager.ShowMessage(LocalizationManager.Translate("error-mod already exist"), 2);
            return;
        }
        // modFolder has no trailing slash, so every subfolder below is appended with a leading
        // slash.
        string modFolder = _modsPath + _modName_inputfield.text;

        // Maps
        Directory.CreateDirectory(modFolder + "/Maps");

        // Videos
        Directory.CreateDirectory(modFolder + "/Videos");

        // Wallpapers
        Directory.CreateDirectory(modFolder + "/Wallpapers");

        // Musics
        Directory.CreateDirectory(modFolder + "/Musics");

        // Graphics
        Directory.CreateDirectory(modFolder + "/Graphics");
        // Directory.CreateDirectory also creates missing parent folders and does nothing when the
        // folder exists, so these calls don't depend on each other's order.
        Directory.CreateDirectory(modFolder + "/Overlays");
        Directory.CreateDirectory(modFolder + "/Graphics/Tiles");
        Directory.CreateDirectory(modFolder + "/Custom tiles");
        // Each data class writes its starting text file into the folder created just before it, so
        // that folder must exist first.
        CustomTiles cTiles = new CustomTiles();
        cTiles.CreateFileBaseMod(modFolder + "/Custom tiles/Custom tiles.txt");

        Directory.CreateDirectory(modFolder + "/Graphics/Units");
        Directory.CreateDirectory(modFolder + "/Graphics/Heroes");
        // Hero folders are made per country, skipping the "None" entry.
        foreach(string cn in MainMenu.listOfAllCountries)
        {
            if(cn != "None")
            {
                Directory.CreateDirectory(modFolder + "/Graphics/Heroes/" + cn);
            }
        }
        Directory.CreateDirectory(modFolder + "/Custom units");
        CustomUnits cUnits = new CustomUnits();
        cUnits.CreateFileBaseMod(modFolder + "/Custom units/Custom units.txt");
        Directory.CreateDirectory(modFolder + "/Modified base units");
        ModifiedBaseUnits mbUnits = new ModifiedBaseUnits();
        mbUnits.CreateFileBaseMod(modFolder + "/Modified base units/Modified base units.txt");
        Directory.CreateDirectory(modFolder + "/Modified base tiles");
        ModifiedBaseTiles mbTiles = new ModifiedBaseTiles();
        mbTiles.CreateFileBaseMod(modFolder + "/Modified base tiles/Modified base tiles.txt");
        Directory.CreateDirectory(modFolder + "/Custom countries");
        CustomCountries ccountries = new CustomCountries();
        ccountries.CreateFileBaseMod(modFolder + "/Custom countries/Custom countries.txt");
        Directory.CreateDirectory(modFolder + "/Custom heroes");
        ModdedHeroes ccharacters = new ModdedHeroes();
        ccharacters.CreateFileBaseMod(modFolder + "/Custom heroes/Custom heroes.txt");

        // Sounds
        Directory.CreateDirectory(modFolder + "/Sounds");
        Directory.CreateDirectory(modFolder + "/Sounds/Attack");
        Directory.CreateDirectory(modFolder + "/Sounds/Movement");

        // Countries
        foreach(string cn in MainMenu.listOfAllCountries)
        {
            // Unit graphics folders, unlike hero folders, are made for every entry including
            // "None", plus an extra NATO folder.
            Directory.CreateDirectory(modFolder + "/Graphics/Units/" + cn);
        }
        Directory.CreateDirectory(modFolder + "/Graphics/Units/NATO");

        // Seasons
        foreach(string season in MainMenu.listOfAllSeasons)
        {
            // One tile folder per season under Graphics/Tiles.
            Directory.CreateDirectory(modFolder + "/Graphics/Tiles/" + season);
        }

        // Copy all readme files
        try
        {
            // All three copies share one try block, so if one fails (missing source or an existing
            // target) the later ones are skipped and only a log line is written.
            File.Copy(Application.streamingAssetsPath + "/Modding/Thumbnail.jpg", modFolder + "/Thumbnail.jpg");
            File.Copy(Application.streamingAssetsPath + "/Modding/READ ME.rtf", modFolder + "/READ ME.rtf");
            File.Copy(Application.streamingAssetsPath + "/Modding/NATO template.jpg", modFolder + "/NATO template.jpg");
        }
        catch
        {
            UnityEngine.Debug.Log("Couldn't copy README and thumbnail.");
        }

        // Open mod folder
        Process.Start(modFolder);

        // Reset name input field
        _modName_inputfield.text = "";

        // Refresh mods
        RefreshMods();
    }
    #region From folders

    /// <summary>
    /// Rebuilds the slot list from scratch: destroys existing slots, adds one per folder in
    /// _modsPath, then starts the workshop query that appends subscribed items later.
    /// </summary>
    void RefreshMods()
    {
        // Destroy already instantiated button
        Transform[] allChildren = parent.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in allChildren)
        {
            // GetComponentsInChildren includes parent itself, which must survive; Destroy takes
            // effect at the end of the frame, so old and new slots coexist until then.
            if(child != parent)
            {
                Destroy(child.gameObject);
            }
        }

        // Look for mods
        string[] modFolders = Directory.GetDirectories(_modsPath);
        foreach(string modFolderName in modFolders)
        {
            // Each folder is handled in its own try, so one that throws (for example a child
            // missing for Find) is skipped silently and the loop goes on.
            try
            {
                GameObject modButton_object = Instantiate(_modSlot_prefab, parent);
                modButton_object.name = new FileInfo(modFolderName).Name;
                // The label is the folder name plus StaticClass.GetDirectorySize passed through
                // StaticClass.Truncate with 1, followed by MB.
                modButton_object.transform.Find("Mod name").GetComponent<TextMeshProUGUI>().text = new FileInfo(modFolderName).Name + " - " + StaticClass.Truncate((float)StaticClass.GetDirectorySize(new DirectoryInfo(modFolderName).FullName), 1) + " MB";
                // Local mods are keyed in ListOfMods by folder name, and each listener re-derives
                // that name from the captured path.
                modButton_object.GetComponent<Button>().onClick.AddListener(delegate { ClickOnMod(new FileInfo(modFolderName).Name, new FileInfo(modFolderName).FullName); });
                modButton_object.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(delegate { DeleteMod(new FileInfo(modFolderName)); });
                modButton_object.transform.Find("Location").GetComponent<Button>().onClick.AddListener(delegate { OpenModFolder(new FileInfo(modFolderName).FullName); });

                // Set checkmark status
                if (PlayerSettings.GetInstance().ListOfMods.Contains(new FileInfo(modFolderName).Name))
                {
                    // The checkmark mirrors current ListOfMods membership, so the panel shows the
                    // saved selection.
                    modButton_object.transform.Find("Checkmark").gameObject.SetActive(true);
                }
                else
                {
                    modButton_object.transform.Find("Checkmark").gameObject.SetActive(false);
                }
            }
            catch{}
        }

        // Look for subscribed workshop mods 
        if(SteamManager.IsSteamReady)
        {
            // The workshop scan runs only when Steam is ready and restarts at page 1 on each
            // refresh.
            _currentPageIndex = 1;
            RetrieveWorkshopSubscribedItems(_currentPageIndex);
        }

        // Update thumbnail
        _thumbnail_image.color = new Color(0, 0, 0, 0);
    }
    #endregion

    #region From workshop

    /// <summary>
    /// Builds a query for the current user's subscribed items of this app, sorted by title, for one
    /// page, sends it, and registers OnUGCQueryCompleted for the result.
    /// </summary>
    void RetrieveWorkshopSubscribedItems(uint p_pageIndex)
    {
        _uGCQueryHandle_T = SteamUGC.CreateQueryUserUGCRequest(SteamUser.GetSteamID().GetAccountID(), EUserUGCList.k_EUserUGCList_Subscribed, EUGCMatchingUGCType.k_EUGCMatchingUGCType_All, EUserUGCListSortOrder.k_EUserUGCListSortOrder_TitleAsc, SteamUtils.GetAppID(), SteamUtils.GetAppID(), p_pageIndex);

        SteamAPICall_t steamAPICall_T = SteamUGC.SendQueryUGCRequest(_uGCQueryHandle_T);
        CallResult<SteamUGCQueryCompleted_t> m_SteamUGCQueryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create();
        m_SteamUGCQueryCompleted.Set(steamAPICall_T, OnUGCQueryCompleted);
    }

    void OnUGCQueryCompleted(SteamUGCQueryCompleted_t steamUGCQueryCompleted_T, bool IOFailure)
    {
        // Any result other than OK shows a localized error with the result code and adds no
        // workshop slots.
        if (steamUGCQueryCompleted_T.m_eResult == EResult.k_EResultOK)
        {
            SteamUGCDetails_t steamUGC;
            // Id of the previous item on this page, starting at 0.
            ulong oldId = 0;

            // Go through result of page
            for (uint uI = 0; uI < steamUGCQueryCompleted_T.m_unNumResultsReturned; uI++)
            {
                // Get ugc result
                SteamUGC.GetQueryUGCResult(_uGCQueryHandle_T, uI, out steamUGC);

                // Check if already created
                if(oldId == steamUGC.m_nPublishedFileId.m_PublishedFileId)
                {
                    // Stops reading this page when the same published file id comes back twice in
                    // a row.
                    break;
                }

                ulong publisheFileId;
                string folder;
                uint folderSize;
                // Reads the item's install folder, limited to 1024 characters; it feeds this
                // slot's thumbnail, Location and Delete actions.
                SteamUGC.GetItemInstallInfo(steamUGC.m_nPublishedFileId, out publisheFileId, out folder, 1024, out folderSize);
                string modName = steamUGC.m_nPublishedFileId.ToString();

                // Instantiate button
                GameObject modButton_object = Instantiate(_modSlot_prefab, parent);
                modButton_object.name = steamUGC.m_nPublishedFileId.m_PublishedFileId.ToString();
                // Size is the item's byte count divided by 1048576, e.g. 3145728 bytes gives 3 MB
                // before truncation.
                modButton_object.transform.Find("Mod name").GetComponent<TextMeshProUGUI>().text = steamUGC.m_rgchTitle + " - " + StaticClass.Truncate((float)steamUGC.m_nFileSize / 1048576f, 1) + " MB";

                // Set checkmark status
                if (PlayerSettings.GetInstance().ListOfMods.Contains(modButton_object.name))
                {
                    // The checkmark is only ever switched on here; otherwise it keeps the prefab's
                    // state.
                    modButton_object.transform.Find("Checkmark").gameObject.SetActive(true);
                }

                // Workshop mods are keyed by their published file id text rather than a folder
                // name, the same text used as the slot name checked above.
                modButton_object.GetComponent<Button>().onClick.AddListener(delegate { ClickOnMod(modName, folder); });
                modButton_object.transform.Find("Location").GetComponent<Button>().onClick.AddListener(delegate { OpenModFolder(folder); });
                modButton_object.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(delegate { DeleteMod(new FileInfo(folder)); });

                oldId = steamUGC.m_nPublishedFileId.m_PublishedFileId;
            }

            // The handle is released once the page is read; the next page gets a new handle from
            // RetrieveWorkshopSubscribedItems.
            SteamUGC.ReleaseQueryUGCRequest(_uGCQueryHandle_T);

            // Check if there is other page in query 
            if (steamUGCQueryCompleted_T.m_unTotalMatchingResults > steamUGCQueryCompleted_T.m_unNumResultsReturned)
            {
                // The next page is requested while the total match count exceeds this page's
                // count; e.g. 120 total with 50 returned fetches page 2.
                _currentPageIndex++;
                RetrieveWorkshopSubscribedItems(_currentPageIndex);
            }
        }
        else
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-get subscribed mods") + steamUGCQueryCompleted_T.m_eResult.ToString(), 2);
        }
    }
    #endregion

    /// <summary>
    /// Toggles the mod in ListOfMods and flips the checkmark on the object the EventSystem reports
    /// as selected, taken as the clicked slot; membership and checkmark are flipped separately,
    /// then the mod's thumbnail is loaded.
    /// </summary>
    void ClickOnMod(string modName, string modInstallPath)
    {
        // Play click sound
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Check checkmark
        GameObject modButton = EventSystem.current.currentSelectedGameObject;

        if (PlayerSettings.GetInstance().ListOfMods.Contains(modName))
        {
            PlayerSettings.GetInstance().ListOfMods.Remove(modName);
        }
        else
        {
            PlayerSettings.GetInstance().ListOfMods.Add(modName);
        }

        modButton.transform.Find("Checkmark").gameObject.SetActive(!modButton.transform.Find("Checkmark").gameObject.activeSelf);

        // Update thumbnail
        StartCoroutine(CR_LoadThumbnail(modInstallPath + "/Thumbnail.jpg"));
    }

    IEnumerator CR_LoadThumbnail(string thumbnailPath)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture("file://" + thumbnailPath);
        yield return request.SendWebRequest();

        try
        {
            _thumbnail_image.sprite = Sprite.Create(DownloadHandlerTexture.GetContent(request), new Rect(0.0f, 0.0f, DownloadHandlerTexture.GetContent(request).width, DownloadHandlerTexture.GetContent(request).height), new Vector2(0.5f, 0.5f));
            _thumbnail_image.color = Color.white;
        }
        catch
        {
            // Any exception while building the sprite hides the preview by making it fully
            // transparent.
            _thumbnail_image.color = new Color(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Loops until stopped: serializes the recursive list of file paths under _modsPath and
    /// refreshes when its byte length differs from the last one, so a change that keeps that length
    /// does not trigger a refresh.
    /// </summary>
    IEnumerator CR_CheckFiles()
    {
        // An empty starting value makes the first poll refresh unless serialization returns no
        // bytes.
        _filesCheckSum = new byte[0];

        while (true)
        {
            byte[] newCheckSum = StaticClass.ConvertObjectToByteArray(Directory.GetFiles(_modsPath, "*", SearchOption.AllDirectories));

            if (newCheckSum.Length != _filesCheckSum.Length)
            {
                _filesCheckSum = newCheckSum;
                RefreshMods();
            }

            // A real-time wait, so polling goes on while Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.3f);
        }
    }
}
