/*
 * Runs the map editor's menu. It lists the user's saved scenarios, rebuilds that list whenever the
 * number of files in the maps folder changes, filters it by the search text and lets the user
 * pick, open, delete or create a map. Selection lives in the shared statics MainMenu.selectedMap
 * and mapName. NewMap builds a fresh Map and player list in GameData before loading the editor
 * scene. ModifyMap loads the same scene with isLoadedMapEditor set, which tells it to load the
 * selected file instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class MapEditorMenu : MonoBehaviour
{
    public Transform container;
    public static string mapName;
    public static bool isLoadedMapEditor;
    public static int sizeX;
    public static int sizeY;
    [SerializeField]
    private Button newMap_button;
    [SerializeField]
    private Button modify_button;
    [SerializeField]
    private Button delete_Button;
    [SerializeField]
    private SimpleSlotUI mapSlot_Prefab;
    [SerializeField]
    private TMP_InputField mapName_inputfield;
    [SerializeField]
    private TMP_InputField inputX;
    [SerializeField]
    private TMP_InputField inputY;
    [SerializeField]
    private TMP_InputField searchInputfield;
    [SerializeField]
    private TextMeshProUGUI selectedMap_name;
    private int fileCount;
    private float lastClick;
    private string _mapsPath;

    /// <summary>
    /// Built in Awake because OnEnable, which runs before Start, already needs the path for the
    /// polling coroutine.
    /// </summary>
    private void Awake() { _mapsPath = Application.persistentDataPath + "/Maps"; }

    private void Start()
    {
        // Start runs after the first OnEnable, so zeroing fileCount here makes the next poll
        // rebuild the list once more.
        mapName = null;
        fileCount = 0;
        UIManager.isUIOpen = false;
    }

    private void OnEnable()
    {
        mapName = null;
        MainMenu.selectedMap = null;
        // Unity stops this coroutine when the object is disabled, so each enable starts it again.
        StartCoroutine(CR_CheckFiles());
    }

    private IEnumerator CR_CheckFiles()
    {
        while (true)
        {
            // Only the file count is compared, checked every half second; a file renamed or
            // replaced without changing the count does not trigger a refresh.
            FileInfo[] files = new DirectoryInfo(_mapsPath).GetFiles();
            if (files.Length != fileCount)
            {
                RefreshListOfMaps();
                fileCount = files.Length;
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    private void Update()
    {
        // New Map is enabled only with a name and both sizes filled, neither size equal to "0" and
        // no minus sign in either.
        newMap_button.interactable = !string.IsNullOrEmpty(mapName_inputfield.text) && !string.IsNullOrEmpty(inputX.text) && !string.IsNullOrEmpty(inputY.text) && inputX.text != "0" && inputY.text != "0" && !inputX.text.Contains("-") && !inputY.text.Contains("-");
        modify_button.interactable = MainMenu.selectedMap != null;
        delete_Button.interactable = MainMenu.selectedMap != null;
    }

    public void BrowseMaps()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Hands the folder path to the operating system, which opens it in its file browser.
        Process.Start(_mapsPath);
    }

    public void RefreshListOfMaps()
    {
        selectedMap_name.text = "";
        // Rebuilds MainMenu.listOfAllMapsQuickGame before it is read below; the old slots are then
        // destroyed, inactive ones included.
        MainMenu.GetAllCustomUserMadeMaps(true);
        SimpleSlotUI[] componentsInChildren = container.GetComponentsInChildren<SimpleSlotUI>(true);
        foreach (SimpleSlotUI obj in componentsInChildren)
        {
            Destroy(obj.gameObject);
        }

        Dictionary<FileInfo, string> dictionary = new();
        foreach (FileInfo listOfScenario in MainMenu.listOfAllMapsQuickGame)
        {
            if (listOfScenario.Extension == ".sav")
            {
                dictionary.Add(listOfScenario, StaticClass.GetLocalizedScenario(listOfScenario));
            }
        }

        foreach (KeyValuePair<FileInfo, string> files in dictionary)
        {
            // Search is a case-insensitive substring match on the localized scenario name; an
            // empty search shows every .sav file.
            if (!string.IsNullOrEmpty(searchInputfield.text) && !files.Value.ToLower().Contains(searchInputfield.text.ToLower()))
            {
                continue;
            }

            SimpleSlotUI simpleSlotUI = Instantiate(mapSlot_Prefab, container);
            simpleSlotUI.name = files.Key.Name;
            simpleSlotUI.textComponent.text = files.Value;
            // Dots and underscores are shown as spaces, so a name like "My_Map.v2" displays as "My
            // Map v2".
            simpleSlotUI.textComponent.text = simpleSlotUI.textComponent.text.Replace('.', ' ');
            simpleSlotUI.textComponent.text = simpleSlotUI.textComponent.text.Replace('_', ' ');

            simpleSlotUI.button.onClick.AddListener(delegate
            {
                MapChoice(files.Key);
            });

            if (!files.Key.FullName.Contains("Maps"))
            {
                // For files outside a folder named "Maps", the side name comes from the folder
                // three levels up. For .../A/B/C/map.sav the parents are C, then B, then A, so the
                // label ends with the localized side for "A".
                simpleSlotUI.textComponent.text = simpleSlotUI.textComponent.text + " - " + StaticClass.GetLocalizedCampaignSide(new DirectoryInfo(Directory.GetParent(Directory.GetParent(Directory.GetParent(files.Key.FullName).ToString()).ToString()).ToString()).Name);
            }
        }
    }

    public void DeleteMap() { StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-map deletion confirmation"), ConfirmDeleteMap); }

    public void ConfirmDeleteMap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The entry is taken out of all three shared lists before the file is deleted. fileCount
        // keeps the old number, so the next poll also refreshes.
        MainMenu.moddedMaps.Remove(MainMenu.selectedMap);
        MainMenu.listOfAllCampaigns.Remove(MainMenu.selectedMap);
        MainMenu.listOfAllMapsQuickGame.Remove(MainMenu.selectedMap);
        MainMenu.selectedMap.Delete();
        RefreshListOfMaps();
        mapName = null;
        MainMenu.selectedMap = null;
        selectedMap_name.text = "";
    }

    private void MapChoice(FileInfo p_fileInfo)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        MainMenu.selectedMap = p_fileInfo;
        mapName = Path.GetFileNameWithoutExtension(p_fileInfo.FullName);
        selectedMap_name.text = LocalizationManager.Translate("txt-selected map") + StaticClass.GetLocalizedScenario(p_fileInfo);
        // Two clicks under 0.15 s apart count as a double click and open the editor. Example:
        // clicks at 2.00 s and 2.10 s differ by 0.10 s. lastClick is not updated when this fires.
        if (Time.time - lastClick < 0.15f)
        {
            ModifyMap();
            return;
        }

        lastClick = Time.time;
    }

    public void Back()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        inputX.text = "";
        inputY.text = "";
        mapName_inputfield.text = "";
        mapName = null;
        MainMenu.selectedMap = null;
        gameObject.SetActive(false);
    }

    public void NewMap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // False tells the editor scene to use the freshly built GameData map instead of loading a
        // file.
        isLoadedMapEditor = false;
        mapName = mapName_inputfield.text;
        MainMenu.instance.loading_Panel.SetActive(true);
        sizeX = int.Parse(inputX.text);
        sizeY = int.Parse(inputY.text);
        // The map, players and messages in GameData are all replaced, so nothing from a previously
        // loaded game carries over; the two default players are added after the settings are
        // generated.
        GameData.GetInstance().map = new(sizeX, sizeY);
        GameData.GetInstance().listOfPlayers = new();
        GameData.GetInstance().messages = new();
        GameData.GetInstance().GenerateGameSettings(false);
        GameData.GetInstance().listOfPlayers.Add(new("Player1"));
        GameData.GetInstance().listOfPlayers.Add(new("Player2"));
        MainMenu.isEditor = true;
        SceneManager.LoadScene("MapEditor");
    }

    public void ModifyMap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (MainMenu.selectedMap == null)
        {
            return;
        }

        MainMenu.isEditor = true;
        MainMenu.instance.loading_Panel.SetActive(true);
        SceneManager.LoadScene("MapEditor");
        // Set after LoadScene; the scene finishes loading on a later frame, so it still sees this
        // flag.
        isLoadedMapEditor = true;
    }
}
