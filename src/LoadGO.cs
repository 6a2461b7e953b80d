/*
 * Drives the load-game panel. It lists every .sav file under the persistent Saves folder and its
 * subfolders, lets the player select one, and loads, renames or deletes it. The selection is kept
 * in _selectedFileInfo and mirrored into MainMenu.selectedMap, and the load, rename and delete
 * buttons and the name field are shown when a file is selected. A coroutine started on enable
 * rescans the folder every 0.3 seconds and rebuilds the list when the scan changes, and rename and
 * delete rebuild it directly. Files in the "Steam Cloud" subfolder are also renamed or deleted
 * through SteamManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadGO : MonoBehaviour
{
    [SerializeField] private Transform parent;
    [SerializeField] private GameObject loadButton;
    [SerializeField] private GameObject renameButton;
    [SerializeField] private GameObject deleteButton;
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private GameObject saveSlot_Prefab;

    private FileInfo _selectedFileInfo;
    /// <summary>
    /// Serialized result of the previous folder scan, compared by length against each new scan.
    /// </summary>
    private byte[] _filesCheckSum;
    private float _lastClickTime; // Time of the last click event
    private string _savesPath;

    private void Awake()
    {
        loadButton.SetActive(false);
        renameButton.SetActive(false);
        deleteButton.SetActive(false);   
        inputField.gameObject.SetActive(false);

        // All listing, browsing and scanning use this folder, including its subfolders.
        _savesPath = Application.persistentDataPath + "/Saves";
    }

    private void OnEnable()
    {
        _selectedFileInfo = null;
        StartCoroutine(CR_CheckFiles());
    }

    private void Update()
    {
        // GetMouseButton is true on every frame the right button is held, so holding it keeps the
        // selection cleared.
        if (Input.GetMouseButton(1)) //Make sure the player could deselect files if possible
        {
            _selectedFileInfo = null;
            loadButton.SetActive(false);
            renameButton.SetActive(false);
            deleteButton.SetActive(false);
            inputField.gameObject.SetActive(false);
        }

        // The focus check lets the Delete key edit the name field without deleting the selected
        // file.
        if (Input.GetKeyDown(KeyCode.Delete) && _selectedFileInfo != null && !inputField.isFocused)
        {
            DeleteSave();
        }
    }

    public void CloseLoadPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        this.gameObject.SetActive(false);
    }

    public void Browse()
    {
        // Opens the saves folder with the operating system's default handler for a directory path.
        Process.Start(_savesPath);
    }

    // This method instantiates SaveSlots to give representation of every save file, grouped by folder
    // It's called when we open the LoadPanel, rename/delete, or when the save files change
    private void RefreshSaveList()
    {
        // Calls made while the panel is hidden build nothing.
        if (!this.gameObject.activeSelf) return;
        // The true argument includes inactive children, so hidden slots are removed too.
        foreach (Transform obj in parent.GetComponentsInChildren<Transform>(true))
        {
            if (obj != parent)
            {
                Destroy(obj.gameObject);
            }
        }

        List<FileInfo> saveFileList = new List<FileInfo>();

        foreach (string filePath in System.IO.Directory.GetFiles(_savesPath, "*", System.IO.SearchOption.AllDirectories))
        {
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Extension != ".sav") continue;
            saveFileList.Add(fileInfo);
        }

        // Files directly in Saves come first, then other folders by name, with the newest file
        // first within each; this grouping lets the header check below insert one header per
        // folder.
        saveFileList = saveFileList.OrderByDescending(x => x.Directory.Name == "Saves").ThenBy(x => x.Directory.Name).ThenByDescending(f => f.LastWriteTime).ToList();

        List<string> steamCloudSaves = SteamManager.instance.GetSteamCloudSaves();

        string currentDirectory = null;

        foreach (var fileInfo in saveFileList)
        {
            // A header is added whenever the folder name differs from the previous file's, which
            // gives one header per subfolder because of the sort above; root saves get none.
            if (fileInfo.Directory.Name != "Saves" && fileInfo.Directory.Name != currentDirectory)
            {
                GameObject directoryHeader = Instantiate(saveSlot_Prefab, parent);
                directoryHeader.GetComponentInChildren<TextMeshProUGUI>().text = fileInfo.Directory.Name;
                directoryHeader.GetComponentInChildren<TextMeshProUGUI>().color = MainMenu.yellowColor;
                directoryHeader.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                directoryHeader.GetComponentInChildren<TextMeshProUGUI>().alignment = TextAlignmentOptions.Center;
                // Removing the Button turns the header into a plain label that cannot be selected.
                Destroy(directoryHeader.GetComponentInChildren<Button>());
                directoryHeader.transform.localScale = new Vector3(1f, 1f, 1f);
                currentDirectory = fileInfo.Directory.Name;
            }

            GameObject tmp = Instantiate(saveSlot_Prefab, parent);
            tmp.GetComponentInChildren<TextMeshProUGUI>().text = StaticClass.GetFileNameWithoutExtension(fileInfo);
            tmp.GetComponentInChildren<Button>().onClick.AddListener(() => SetSaveChoice(fileInfo));
            tmp.transform.localScale = new Vector3(1f, 1f, 1f); //fix scale bug after instantiate

            // The cloud marker appears only for files in the Steam Cloud folder whose name is also
            // in SteamManager's cloud list.
            if (fileInfo.Directory.Name == "Steam Cloud" && steamCloudSaves.Contains(StaticClass.GetFileNameWithoutExtension(fileInfo)))
            {
                tmp.transform.Find("Cloud").gameObject.SetActive(true);
            }
        }

        if (_selectedFileInfo == null) // hide the selection controls when no save file is selected
        {
            loadButton.SetActive(false);
            renameButton.SetActive(false);
            deleteButton.SetActive(false);
            inputField.gameObject.SetActive(false);
            inputField.text = "";
        }
    }

    public void OpenLoadMenu()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        this.gameObject.SetActive(true);
        RefreshSaveList();
    }

    public void SetSaveChoice(FileInfo p_fileInfo) // When hit a Save Button, this method is called
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedFileInfo = p_fileInfo;
        // MainMenu.selectedMap is kept in step with the local selection, here and after a rename.
        MainMenu.selectedMap = p_fileInfo;

        inputField.text = StaticClass.GetFileNameWithoutExtension(p_fileInfo);

        //After selection of Slot, we can Load, Rename or Delete
        loadButton.SetActive(true);
        renameButton.SetActive(true);
        deleteButton.SetActive(true);
        inputField.gameObject.SetActive(true);

        // Two clicks less than 0.15 seconds apart load the file: a click at 10.00 records the
        // time, and a second at 10.10 gives 0.10 and calls Load; the time is not updated on the
        // loading click.
        if (Time.unscaledTime - _lastClickTime < 0.15f) // support for double click
        {
            Load();
        }
        else _lastClickTime = Time.unscaledTime; 

    }

    public void Load() // Load the loadSlot select and change the scene
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // A file removed since it was listed is ignored without any message.
        if (!File.Exists(_selectedFileInfo.FullName)) return;

        MainMenu.instance.loading_Panel.SetActive(true);
        GameData.GetInstance().Load(_selectedFileInfo.FullName);
        // The iron man state read from the loaded data is applied back; the out value is
        // discarded.
        GameData.GetInstance().SetIronManMode(GameData.GetInstance().IsIronManModeON(out _));
        // The flag and the scene change come after the load, so GameData already holds the save
        // when the Game scene starts.
        MainMenu.isLoadedGame = true;
        SceneManager.LoadScene("Game");
        UIManager.isUIOpen = false;
    }

    public void DeleteSave()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        File.Delete(_selectedFileInfo.FullName);
        // The cloud copy is deleted by its name without extension, after the local file.
        if (_selectedFileInfo.Directory.Name == "Steam Cloud")
        {
            SteamManager.instance.DeleteSteamCloudFile(StaticClass.GetFileNameWithoutExtension(_selectedFileInfo));
        }
        RefreshSaveList();
        inputField.text = "";
        _selectedFileInfo = null;
    }

    public void RenameSave()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Blank or whitespace names are rejected, and other names are used as typed, so File.Move
        // throws if a save of that name already exists in the folder.
        if (String.IsNullOrWhiteSpace(inputField.text)) return;
        // The Steam Cloud rename happens before the local move.
        if (_selectedFileInfo.Directory.Name == "Steam Cloud")
        {
            SteamManager.instance.RenameSteamCloudFile(StaticClass.GetFileNameWithoutExtension(_selectedFileInfo), inputField.text);
        }
        // The new file stays in the same folder, with the .sav extension appended to the typed
        // name.
        string newPath = new DirectoryInfo(_selectedFileInfo.Directory.FullName).FullName + "/" + inputField.text + ".sav";
        File.Move(_selectedFileInfo.FullName, newPath);
        // The selection is rebuilt from the new path because the old FileInfo still refers to the
        // old name.
        _selectedFileInfo = new FileInfo(newPath);
        MainMenu.selectedMap = _selectedFileInfo;
        RefreshSaveList();
        inputField.SetTextWithoutNotify(string.Empty); 
    }

    private IEnumerator CR_CheckFiles()
    {
        // Starting from an empty array makes the first scan with a non-empty result rebuild the
        // list.
        _filesCheckSum = new byte[0];
        while (true)
        {
            // The file paths are serialized, not the file contents, and the list is rebuilt only
            // when the serialized length differs from the previous scan.
            byte[] filesCheckSum = StaticClass.ConvertObjectToByteArray(System.IO.Directory.GetFiles(_savesPath, "*", System.IO.SearchOption.AllDirectories));
            if (filesCheckSum.Length != _filesCheckSum.Length)
            {
                _filesCheckSum = filesCheckSum;
                RefreshSaveList();
            }
            // A realtime wait keeps the 0.3 second polling pace even when the time scale is zero.
            yield return new WaitForSecondsRealtime(0.3f);
        }
    }
}
