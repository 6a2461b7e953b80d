/*
 * Lets the player create, edit, upload and delete Steam Workshop items built from folders under
 * persistentDataPath/MODS/<mod name>. RefreshListOfUserMadeMods asks Steam for the user's
 * published items and builds one button per item, named with its file ID. SelectMod reads that
 * name back, queries again and fills the form from the result. A new upload runs UploadMod, then
 * CreateItemResult, then UpdateItem, then UpdateItemResult, while UpdateItem alone edits an item
 * that is already selected. Update gates the buttons on the form's content, pumps Steam callbacks
 * and shows upload progress for the handle UpdateItem stores.
 */
using Newtonsoft.Json;
using Steamworks;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModManagerGO : MonoBehaviour
{
    public GameObject modSlotPrefab;
    public Transform containerForAllMods;

    public GameObject createTemplatesTilesButton;
    public GameObject createTemplatesUnitsButton;

    public GameObject createModPanel;
    public GameObject submitMod_Button;
    public GameObject updateMod_Button;
    public GameObject deleteMod_Button;
    public List<Toggle> tags_toggles;
    public TextMeshProUGUI modPath_Text;
    public TMP_InputField modName_Inputfield;
    public TMP_InputField modDescription_InputField;
    public TMP_InputField changeLog_InputField;
    /// <summary>
    /// The Workshop item the form acts on. SelectMod sets it from the clicked slot's name and
    /// CreateItemResult sets it from a newly created item; UpdateItem and DeleteMod read it.
    /// </summary>
    PublishedFileId_t publishedFileID;
    /// <summary>
    /// The handle of the most recent query. Both result callbacks read rows through this field and
    /// release it, so it must still hold the handle of the query that completed.
    /// </summary>
    UGCQueryHandle_t uGCQueryHandle_T;
    /// <summary>
    /// Set by UpdateItem and polled every frame in Update to drive the upload progress bar.
    /// </summary>
    UGCUpdateHandle_t updateHandle;
    public GameObject upload_Panel;
    public Slider upload_Slider;
    public Toggle publicPrivate_Toggle;

    /// <summary>
    /// The Checkmark object shown on the last selected slot, so it can be hidden when another slot
    /// is selected or when CreateMod runs.
    /// </summary>
    GameObject previousCheckmark;

    /// <summary>
    /// Names of the tag toggles turned on through SetTags. They are sent as Workshop tags by
    /// UpdateItem, and Update requires at least one.
    /// </summary>
    List<string> _selectedTags = new List<string>();

    private void OnDisable()
    {
        // Hides the form whenever the manager closes, so it does not reopen still showing an old
        // form.
        createModPanel.SetActive(false);
    }

    void Update()
    {
        // The submit and template buttons appear only when all three text fields are filled, at
        // least one tag is chosen and MODS/<name> exists. For example, the name "Alps" with no
        // Alps folder keeps them hidden until CreateModFolder makes the folder.
        if(modName_Inputfield.text != "" && modDescription_InputField.text != "" && changeLog_InputField.text != "" && _selectedTags.Count > 0)
        {
            if(Directory.Exists(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text))
            {
                createTemplatesTilesButton.SetActive(true);
                createTemplatesUnitsButton.SetActive(true);
                submitMod_Button.SetActive(true);
            }
            else
            {
                createTemplatesTilesButton.SetActive(false);
                createTemplatesUnitsButton.SetActive(false);
                submitMod_Button.SetActive(false);
            }
        }
        else
        {
            createTemplatesTilesButton.SetActive(false);
            createTemplatesUnitsButton.SetActive(false);
            submitMod_Button.SetActive(false);
        }

        // Dispatches pending Steam call results, such as GetQueryResult or CreateItemResult, which
        // were registered with CallResult elsewhere in this class.
        SteamAPI.RunCallbacks();
        ulong punBytesProcessed;
        ulong punBytesTotal;
        // The slider runs from zero to the total byte count. For example, 2,000,000 of 8,000,000
        // bytes processed fills a quarter of it. The panel is shown only in the UploadingContent
        // phase and is hidden in every other status.
        EItemUpdateStatus uploadStatus = SteamUGC.GetItemUpdateProgress(updateHandle, out punBytesProcessed, out punBytesTotal);

        if (uploadStatus == EItemUpdateStatus.k_EItemUpdateStatusUploadingContent)
        {
            upload_Panel.SetActive(true);
            upload_Slider.maxValue = punBytesTotal;
            upload_Slider.value = punBytesProcessed;
        }
        else
            upload_Panel.SetActive(false);
    }

    public void RefreshListOfUserMadeMods()
    {
        // Enumerating a Transform visits its direct children, so this clears the old slots while
        // skipping any child that shares the container's name. Destroy takes effect at the end of
        // the frame, so removing children here does not disturb the loop.
        foreach (Transform trans in containerForAllMods.GetComponentInChildren<Transform>())
        {
            if(trans.gameObject.name != containerForAllMods.gameObject.name)
            {
                Destroy(trans.gameObject);
            }
        }

        foreach (Toggle toggle in tags_toggles)
            toggle.isOn = false;
        publicPrivate_Toggle.isOn = false;

        // Asks for page 1 of the current user's published items for this app, of all types, sorted
        // by title in ascending order.
        uGCQueryHandle_T = SteamUGC.CreateQueryUserUGCRequest(SteamUser.GetSteamID().GetAccountID(),
            EUserUGCList.k_EUserUGCList_Published,
            EUGCMatchingUGCType.k_EUGCMatchingUGCType_All,
            EUserUGCListSortOrder.k_EUserUGCListSortOrder_TitleAsc,
            SteamUtils.GetAppID(),
            SteamUtils.GetAppID(),
            1);

        SteamAPICall_t i_CreateQueryUserUGCRequest = SteamUGC.SendQueryUGCRequest(uGCQueryHandle_T);
        // GetQueryResult runs once Steam answers, through the RunCallbacks call in Update.
        CallResult<SteamUGCQueryCompleted_t>.Create().Set(i_CreateQueryUserUGCRequest, GetQueryResult);
    }

    private void GetQueryResult(SteamUGCQueryCompleted_t steamUGCQueryCompleted_T, bool IOFailure)
    {
        // Only m_eResult decides success; the IOFailure flag is not read.
        if (steamUGCQueryCompleted_T.m_eResult == EResult.k_EResultOK)
        {
            SteamUGCDetails_t details;
            for (uint i = 0; i < steamUGCQueryCompleted_T.m_unNumResultsReturned; i++)
            {
                SteamUGC.GetQueryUGCResult(uGCQueryHandle_T, i, out details);
                // Keeps only items whose owner's 64-bit SteamID matches the signed-in user.
                if (SteamUser.GetSteamID().m_SteamID  == details.m_ulSteamIDOwner)
                {
                    GameObject newEntry = Instantiate(modSlotPrefab);
                    newEntry.transform.SetParent(containerForAllMods);
                    newEntry.transform.localScale = new Vector3(1, 1, 1);
                    // The slot is named with the numeric file ID alone, because SelectMod parses
                    // this name with ulong.Parse to find the item.
                    newEntry.name = details.m_nPublishedFileId.ToString();
                    newEntry.GetComponentInChildren<TextMeshProUGUI>().text = details.m_rgchTitle;
                    newEntry.GetComponentInChildren<TextMeshProUGUI>().fontSize = 20;
                    // The slot's click passes no argument; SelectMod identifies which slot was
                    // clicked through the EventSystem's currently selected object.
                    newEntry.GetComponent<Button>().onClick.AddListener(SelectMod);
                }
            }
            // Every row must be read before this release, because the handle becomes unusable
            // afterwards.
            SteamUGC.ReleaseQueryUGCRequest(uGCQueryHandle_T);

        }
        else
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-cannot retrieve client mods") + ": " + steamUGCQueryCompleted_T.m_eResult.ToString(), 2);
        }
    }

    public void ModifyModName()
    {
        // Changes only the label. Folder operations use persistentDataPath/MODS/<name> directly.
        modPath_Text.text = LocalizationManager.Translate("txt-mod path") + ": SelveFen/MODS/" + modName_Inputfield.text;
    }

    public void SelectMod()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The true argument includes inactive children, so a hidden Checkmark is still found,
        // shown, and recorded. For example, selecting slot A and then slot B hides A's mark and
        // leaves previousCheckmark pointing at B's.
        foreach (Transform transf in EventSystem.current.currentSelectedGameObject.GetComponentsInChildren<Transform>(true))
        {
            if (transf.gameObject.name == "Checkmark")
            {
                transf.gameObject.SetActive(true);
                if (previousCheckmark != null)
                {
                    previousCheckmark.SetActive(false);
                    previousCheckmark = transf.gameObject;
                }
                else
                {
                    previousCheckmark = transf.gameObject;
                }
            }
        }
        // The form opens at once, and its fields are filled later when GetQueryForOneModResult
        // runs.
        createModPanel.SetActive(true);
        publishedFileID = new PublishedFileId_t();
        // Throws a FormatException unless the selected object's name is purely digits, as the slot
        // names set in GetQueryResult are.
        publishedFileID.m_PublishedFileId = ulong.Parse(EventSystem.current.currentSelectedGameObject.name);
        // Runs the same query over all the user's items as the list does; the callback then scans
        // the results for the matching ID.
        uGCQueryHandle_T = SteamUGC.CreateQueryUserUGCRequest(SteamUser.GetSteamID().GetAccountID(),
        EUserUGCList.k_EUserUGCList_Published,
        EUGCMatchingUGCType.k_EUGCMatchingUGCType_All,
        EUserUGCListSortOrder.k_EUserUGCListSortOrder_TitleAsc,
        SteamUtils.GetAppID(),
        SteamUtils.GetAppID(),
        1);

        SteamAPICall_t i_CreateQueryUserUGCRequest = SteamUGC.SendQueryUGCRequest(uGCQueryHandle_T);
        CallResult<SteamUGCQueryCompleted_t>.Create().Set(i_CreateQueryUserUGCRequest, GetQueryForOneModResult);
    }

    private void GetQueryForOneModResult(SteamUGCQueryCompleted_t steamUGCQueryCompleted_T, bool IOFailure)
    {
        if (steamUGCQueryCompleted_T.m_eResult == EResult.k_EResultOK)
        {
            SteamUGCDetails_t details;
            for (uint i = 0; i < steamUGCQueryCompleted_T.m_unNumResultsReturned; i++)
            {
                SteamUGC.GetQueryUGCResult(uGCQueryHandle_T, i, out details);

                // Compares the raw 64-bit IDs.
                if (publishedFileID.m_PublishedFileId == details.m_nPublishedFileId.m_PublishedFileId)
                {
                    // The title is set with the notifying setter, while description and change log
                    // are set without raising change events. ModifyModName then refreshes the path
                    // label for the loaded title.
                    modName_Inputfield.text = details.m_rgchTitle;
                    modDescription_InputField.SetTextWithoutNotify(details.m_rgchDescription);
                    // The change log starts empty, so each update gets a new note.
                    changeLog_InputField.SetTextWithoutNotify(string.Empty);
                    ModifyModName();

                    // Cleared before the toggles are set from the item's stored tags.
                    _selectedTags = new List<string>();
                    foreach (Toggle onetoggle in tags_toggles)
                    {
                        string Tagsvariable = "";
                        // A toggle is checked when its name equals one of the item's comma-separated tags.
                        foreach (var tagCharacter in details.m_rgchTags)
                        {
                            // Rebuilds the item's tag text on every pass of the outer loop. For
                            // example, "Maps,Units" splits into "Maps" and "Units", so a toggle
                            // named "Units" turns on and one named "Sounds" turns off. The match
                            // is exact, so in "Maps, Units" the second entry is " Units" and
                            // matches no toggle.
                            Tagsvariable += tagCharacter;
                        }
                        if (System.Array.IndexOf(Tagsvariable.Split(','), onetoggle.name) >= 0)
                        {
                            onetoggle.isOn = true;
                        }
                        else
                        {
                            onetoggle.isOn = false;
                        }
                    }

                    updateMod_Button.SetActive(true);
                    deleteMod_Button.SetActive(true);
                    // Stops at the first match. The handle is still released after the loop.
                    break;
                }
            }
            SteamUGC.ReleaseQueryUGCRequest(uGCQueryHandle_T);

        }
        else
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-cannot retrieve mod info") + ": " + steamUGCQueryCompleted_T.m_eResult.ToString(), 2);
        }
    }

    /// <summary>
    /// Flips the name's membership in _selectedTags without reading the toggle's isOn. For example,
    /// two calls with "Maps" add it and then remove it. It does nothing if no toggle in
    /// tags_toggles has that name.
    /// </summary>
    public void SetTags(Toggle p_toggle)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        foreach (Toggle toggle in tags_toggles)
        {
            if (p_toggle.name == toggle.name)
            {
                if (_selectedTags.Contains(p_toggle.name))
                {
                    _selectedTags.Remove(p_toggle.name);
                    return;
                }
                _selectedTags.Add(p_toggle.name);
                return;
            }
        }
    }

    public void CreateMod()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        createModPanel.SetActive(true);
        // No existing item is selected, so the update and delete buttons are hidden.
        updateMod_Button.SetActive(false);
        deleteMod_Button.SetActive(false);
        EmptyForm();
        if (previousCheckmark != null)
            previousCheckmark.SetActive(false);
    }

    public void UploadMod()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Before creating anything, the folder must exist and contain Thumbnail.jpg of at most
        // 1,000,000 bytes. A file of 1,000,001 bytes is rejected, and exactly 1,000,000 is
        // accepted.
        if(!Directory.Exists(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-mod missing at location"),2);
            return;
        }

        string thumbnailLocation = Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Thumbnail.jpg";

        if(!File.Exists(thumbnailLocation))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-missing thumbnail"), 2);
            return;
        }
        FileInfo info = new FileInfo(thumbnailLocation);
        if (info.Length > 1000000)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-thumbnail too big"), 2);
            return;
        }

        try
        {
            // CreateItem only issues an asynchronous request. The catch covers exceptions thrown
            // while issuing it, and a failure reported by Steam arrives later in CreateItemResult.
            SteamAPICall_t i_CreateItem = SteamUGC.CreateItem(SteamUtils.GetAppID(), EWorkshopFileType.k_EWorkshopFileTypeFirst);
            CallResult<CreateItemResult_t>.Create().Set(i_CreateItem, CreateItemResult);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-cannot create steam mod"), 2);
        }
    }

    private void CreateItemResult(CreateItemResult_t param, bool bIOFailure)
    {
        if(param.m_eResult == EResult.k_EResultOK)
        {
            // Stored before UpdateItem, because UpdateItem reads publishedFileID to fill the newly
            // created item with the form's content.
            publishedFileID = param.m_nPublishedFileId;
            UpdateItem();
        }
        else
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-cannot create steam mod"), 2);
        }
    }

    public void DeleteMod()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        try
        {
            // Acts on the item in publishedFileID, which was last set by SelectMod or
            // CreateItemResult.
            SteamUGC.DeleteItem(publishedFileID);
            RefreshListOfUserMadeMods();
            updateMod_Button.SetActive(false);
            deleteMod_Button.SetActive(false);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-cannot delete steam mod"), 2);
        }
    }

    public void UpdateItem()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (!Directory.Exists(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-mod missing at location"), 2);
            return;
        }

        // The handle is kept in the field, so Update can report progress while SubmitItemUpdate
        // runs. Every setter below must be applied to this handle before the submit call.
        updateHandle = SteamUGC.StartItemUpdate(SteamUtils.GetAppID(), publishedFileID);
        SteamUGC.SetItemTitle(updateHandle, modName_Inputfield.text);
        SteamUGC.SetItemDescription(updateHandle, modDescription_InputField.text);
        // The whole mod folder is uploaded as content, including Thumbnail.jpg, which is also set
        // as the preview below.
        SteamUGC.SetItemContent(updateHandle, Application.persistentDataPath + "/MODS/" + modName_Inputfield.text);
        SteamUGC.SetItemTags(updateHandle, _selectedTags, false);
        SteamUGC.SetItemPreview(updateHandle, Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Thumbnail.jpg");
        // The toggle on means Private and off means Public.
        if (publicPrivate_Toggle.isOn)
            SteamUGC.SetItemVisibility(updateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate);
        else
            SteamUGC.SetItemVisibility(updateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);

        // The change log text becomes the update's change note, and UpdateItemResult handles the
        // outcome.
        SteamAPICall_t i_SubmitItemUpdate = SteamUGC.SubmitItemUpdate(updateHandle,changeLog_InputField.text);
        CallResult<SubmitItemUpdateResult_t>.Create().Set(i_SubmitItemUpdate, UpdateItemResult);
    }

    private void UpdateItemResult(SubmitItemUpdateResult_t param, bool bIOFailure)
    {
        if(param.m_eResult == EResult.k_EResultOK)
        {
            // On success the form is closed and cleared, the list is rebuilt, and the achievement
            // is unlocked.
            UIManager.ShowMessage(LocalizationManager.Translate("info-successful steam mod upload"), 2);
            createModPanel.SetActive(false);
            updateMod_Button.SetActive(false);
            EmptyForm();
            RefreshListOfUserMadeMods();
            SteamManager.UnlockAchievement("Upload mod");
        }
        else
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-cannot submit steam mod") + ": " + param.m_eResult.ToString(), 2);
        }
    }

    private void EmptyForm()
    {
        // An empty name makes Update hide the submit and template buttons on the next frame.
        modName_Inputfield.text = "";
        modDescription_InputField.text = "";
        changeLog_InputField.text = "";
        // The path label goes back to showing the bare MODS/ path.
        modPath_Text.text = LocalizationManager.Translate("txt-mod path") + ": SelveFen/MODS/";
        foreach (Toggle toggle in tags_toggles)
        {
            toggle.isOn = false;
        }
        _selectedTags = new List<string>();

    }

    public void CreateModFolder()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // With an empty name, the path is MODS/ itself. That folder exists once any mod has been
        // made, so the "already exist" message is shown instead.
        if (!Directory.Exists(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text);
        }
        else
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-mod already exist"),2);
            return;
        }

        string modLocation = Application.persistentDataPath + "/MODS/" + modName_Inputfield.text;

        // First, folders creation
        Directory.CreateDirectory(modLocation + "/Maps");
        Directory.CreateDirectory(modLocation + "/Videos");
        Directory.CreateDirectory(modLocation + "/Wallpapers");
        Directory.CreateDirectory(modLocation + "/Musics");
        Directory.CreateDirectory(modLocation + "/Graphics");
        Directory.CreateDirectory(modLocation + "/Overlays");

        // Graphics
        Directory.CreateDirectory(modLocation + "/Graphics/Tiles");
            
        // Custom tiles
        Directory.CreateDirectory(modLocation + "/Custom tiles");
        // Each starter-file helper gets a .txt path inside a folder created just before the call.
        new CustomTiles().CreateFileBaseMod(modLocation + "/Custom tiles/Custom tiles.txt");

        Directory.CreateDirectory(modLocation + "/Graphics/Units");

            // Heroes
            Directory.CreateDirectory(modLocation + "/Graphics/Heroes");
            // Makes one Heroes subfolder per entry of MainMenu.listOfAllCountries. The same list
            // later names the Units subfolders, with NATO added.
            foreach (string country in MainMenu.listOfAllCountries)
            {
                Directory.CreateDirectory(modLocation + "/Graphics/Heroes/" + country);
            }

            // Custom units
            Directory.CreateDirectory(modLocation + "/Custom units");
            new CustomUnits().CreateFileBaseMod(modLocation + "/Custom units/Custom units.txt");

            // Modified base unit
            Directory.CreateDirectory(modLocation + "/Modified base units");
            new ModifiedBaseUnits().CreateFileBaseMod(modLocation + "/Modified base units/Modified base units.txt");

            // Modified base tile
            Directory.CreateDirectory(modLocation + "/Modified base tiles");
            new ModifiedBaseTiles().CreateFileBaseMod(modLocation + "/Modified base tiles/Modified base tiles.txt");

            // Custom countries
            Directory.CreateDirectory(modLocation + "/Custom countries");
            new CustomCountries().CreateFileBaseMod(modLocation + "/Custom countries/Custom countries.txt");

            // Custom heroes
            Directory.CreateDirectory(modLocation + "/Custom heroes");
            new ModdedHeroes().CreateFileBaseMod(modLocation + "/Custom heroes/Custom heroes.txt");

        // Sounds
        Directory.CreateDirectory(modLocation + "/Sounds");
        Directory.CreateDirectory(modLocation + "/Sounds/Attack");
        Directory.CreateDirectory(modLocation + "/Sounds/Movement");

        // Essential directories
        foreach (string country in MainMenu.listOfAllCountries)
        {
            Directory.CreateDirectory(modLocation + "/Graphics/Units/" + country);
        }
        Directory.CreateDirectory(modLocation + "/Graphics/Units/NATO");

        // These season folders are where CreateAllTilesPNGs places tiles, keyed by tile.Season.
        foreach (string season in MainMenu.listOfAllSeasons)
        {
            Directory.CreateDirectory(modLocation + "/Graphics/Tiles/" + season);
        }

        // All three copies share one try block, so a failure skips the copies after it and is only
        // logged. The folder is still opened and the list refreshed.
        try
        {
            File.Copy(Application.streamingAssetsPath + "/Modding/Thumbnail.jpg", modLocation + "/Thumbnail.jpg");
            File.Copy(Application.streamingAssetsPath + "/Modding/READ ME.rtf", modLocation + "/READ ME.rtf");
            File.Copy(Application.streamingAssetsPath + "/Modding/NATO template.jpg", modLocation + "/NATO template.jpg");
        }
        catch
        {
            Debug.Log("Couldn't copy files.");
        }
        // Opens the new folder through the operating system's shell.
        System.Diagnostics.Process.Start(modLocation);
        RefreshListOfUserMadeMods();
    }

    public void CreateAllUnitsPNGs()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Only a country whose folder is missing gets the four fixed-name PNGs. After
        // CreateModFolder every listed country's folder already exists, so this loop copies
        // nothing.
        foreach (string country in MainMenu.listOfAllCountries)
        {
            if (!Directory.Exists(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/" + country))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/" + country);
                File.Copy(Application.streamingAssetsPath + "/Modding/Unit template.png", Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/" + country + "/Droppable.png");
                File.Copy(Application.streamingAssetsPath + "/Modding/Unit template.png", Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/" + country + "/Train.png");
                File.Copy(Application.streamingAssetsPath + "/Modding/Unit template.png", Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/" + country + "/Landing craft.png");
                File.Copy(Application.streamingAssetsPath + "/Modding/Unit template.png", Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/" + country + "/Infantry Landing craft.png");
            }
        }

        foreach (Unit unit in OfficialUnits.GetInstance().ListOfficialUnits)
        {
            // Copies the template as <unit name>.png into the unit's country folder unless a file
            // is already there, so existing art is never overwritten. File.Copy needs that country
            // folder to exist.
            if(!File.Exists(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/" + unit.Country + "/" + unit.Name + ".png"))
                File.Copy(Application.streamingAssetsPath + "/Modding/Unit template.png", Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/" + unit.Country + "/" + unit.Name + ".png");
        }

        // Units from the active mods get template files too, so their art can also be replaced.
        foreach (Mod mod in MainMenu.activeMods)
        {
            foreach (Unit unit in mod.customUnits.ListOfCustomUnits)
            {
                if(!File.Exists(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/" + unit.Country + "/" + unit.Name + ".png"))
                    File.Copy(Application.streamingAssetsPath + "/Modding/Unit template.png", Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/" + unit.Country + "/" + unit.Name + ".png");
            }
        }

        // Opens the Units folder for editing.
        System.Diagnostics.Process.Start(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Units/");
    }

    public void CreateAllTilesPNGs()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Uses the same never-overwrite rule as the units, placing each tile under
        // Graphics/Tiles/<season>.
        foreach (Tile tile in OfficialTiles.GetInstance().ListOfOfficialTiles)
        {
            if(!File.Exists(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Tiles/" + tile.Season + "/" + tile.Name + ".png"))
                File.Copy(Application.streamingAssetsPath + "/Modding/Tile template.png", Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Tiles/" + tile.Season + "/" + tile.Name + ".png");
        }

        // Custom tiles from the active mods get template files as well.
        foreach (Mod mod in MainMenu.activeMods)
        {
            foreach (Tile tile in mod.customTiles.ListOfCustomTiles)
            {
                if(!File.Exists(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Tiles/" + tile.Season + "/" + tile.Name + ".png"))
                    File.Copy(Application.streamingAssetsPath + "/Modding/Tile template.png", Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Tiles/" + tile.Season + "/" + tile.Name + ".png");
            }
        }

        System.Diagnostics.Process.Start(Application.persistentDataPath + "/MODS/" + modName_Inputfield.text + "/Graphics/Tiles");
    }

    public void ClosePanel_Button()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Deactivating the manager triggers OnDisable, which also hides the form.
        this.gameObject.SetActive(false);
    }
}
