/*
 * Runs the in-game save and load menu. It lists .sav files in the persistent Saves folder and its
 * subfolders, tracks one selected file, and saves, loads, renames or deletes through GameData and
 * SteamManager. A coroutine started on enable polls the folder and rebuilds the list whenever the
 * listing changes, while Update enables the buttons each frame from the selection and the input
 * text. Selecting a file copies its name into the input field, and that text becomes the name used
 * to save or rename.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InGameSaveLoadGO : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField] private Transform parent;
    [SerializeField] private GameObject saveButton;
    [SerializeField] private GameObject saveToCloudButton;
    [SerializeField] private GameObject loadButton;
    [SerializeField] private GameObject renameButton;
    [SerializeField] private GameObject deleteButton;
    [SerializeField] private GameObject saveLoadPanel;

    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private GameObject saveSlot_Prefab;

    /// <summary>
    /// The selected save, or null. It is cleared on enable, disable, right click, save and delete.
    /// </summary>
    FileInfo _selectedFileInfo;
    string _savesPath;
    /// <summary>
    /// Serialized form of the last file listing, compared by length in CR_CheckFiles.
    /// </summary>
    byte[] _filesCheckSum;
    /// <summary>
    /// Unscaled time of the last slot click, used to detect a double click.
    /// </summary>
    float _lastSaveClick;

    void Awake()
    {
        loadButton.SetActive(false);
        renameButton.SetActive(false);
        deleteButton.SetActive(false);

        _savesPath = Application.persistentDataPath + "/Saves";
    }

    void OnEnable()
    {
        StartCoroutine(CR_CheckFiles());

        inputField.gameObject.SetActive(true);

        _selectedFileInfo = null;
        // Flags that a UI is open while this menu is enabled; OnDisable clears the flag.
        UIManager.isUIOpen = true;
    }

    void OnDisable()
    {
        _selectedFileInfo = null;
        UIManager.isUIOpen = false;
    }

    private void Update()
    {
        // Holding the right mouse button drops the selection and empties the name field.
        if (Input.GetMouseButton(1))
        {
            _selectedFileInfo = null;
            inputField.text = "";
        }

        // Delete removes the selected save, except while the user is typing in the name field.
        if (Input.GetKeyDown(KeyCode.Delete) && _selectedFileInfo != null && !inputField.isFocused)
        {
            DeleteSave();
        }

        // The save buttons need a name containing non-whitespace text. Cloud save also needs Steam
        // to be ready, and rename needs a selected file whose name differs from the typed one.
        if (string.IsNullOrEmpty(inputField.text) || string.IsNullOrWhiteSpace(inputField.text))
        {
            renameButton.SetActive(false);
            saveButton.SetActive(false);
            saveToCloudButton.SetActive(false);
        }
        else
        {
            saveButton.SetActive(true);
            saveToCloudButton.SetActive(SteamManager.IsSteamReady);
            renameButton.SetActive(_selectedFileInfo != null && StaticClass.GetFileNameWithoutExtension(_selectedFileInfo) != inputField.text);
        }

        loadButton.SetActive(_selectedFileInfo != null);
        deleteButton.SetActive(_selectedFileInfo != null);
    }

    public void CloseSaveLoadPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        saveLoadPanel.SetActive(false);
    }

    public void OpenSaveLoadMenu()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Online games cannot be saved here; a translated message is shown for 2 seconds instead.
        if (GameData.GetInstance().map.IsOnlineGame)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-saving pbem game"), 2f);
        }
        else
        {
            saveLoadPanel.SetActive(true);
        }
    }

    public void Browse()
    {
        System.Diagnostics.Process.Start(_savesPath);
    }

    void RefreshSaveList()
    {
        // GetComponentsInChildren also returns the parent itself, so the parent is skipped to keep
        // the container.
        foreach (Transform item in parent.GetComponentsInChildren<Transform>(true))//First destroy what's already in there
        {
            if (item != parent)
            {
                Destroy(item.gameObject);
            }
        }

        var saveFiles = new List<FileInfo>();

        string[] files = Directory.GetFiles(_savesPath, "*", SearchOption.AllDirectories);
        for (int i = 0; i < files.Length; i++)
        {
            var fileInfo = new FileInfo(files[i]);

            if (fileInfo.Extension == ".sav")
            {
                saveFiles.Add(fileInfo);
            }
        }

        // Files directly in Saves come first, because true sorts before false when descending.
        // Subfolders follow by name, and files within each folder are listed newest first.
        saveFiles = saveFiles.OrderByDescending(x => x.Directory.Name == "Saves")
                            .ThenBy(x => x.Directory.Name)
                            .ThenByDescending(f => f.LastWriteTime)
                            .ToList();

        var steamCloudFiles = SteamManager.instance.GetSteamCloudSaves();
        string currentDirectoryName = null;
        foreach (var fileInfo in saveFiles)
        {
            // Files arrive grouped by folder, so one header is added each time the folder name
            // changes. The header is a copy of the slot prefab with its button removed and yellow,
            // bold, centred text.
            if (fileInfo.Directory.Name != "Saves" && fileInfo.Directory.Name != currentDirectoryName)
            {
                //Add folder spacer
                var directorySeparator = Instantiate(saveSlot_Prefab, parent);
                directorySeparator.GetComponentInChildren<TextMeshProUGUI>().text = fileInfo.Directory.Name;
                directorySeparator.GetComponentInChildren<TextMeshProUGUI>().color = MainMenu.yellowColor;
                directorySeparator.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                directorySeparator.GetComponentInChildren<TextMeshProUGUI>().alignment = TextAlignmentOptions.Center;
                Destroy(directorySeparator.GetComponentInChildren<Button>());
                directorySeparator.transform.localScale = Vector3.one;

                currentDirectoryName = fileInfo.Directory.Name;
            }

            var fileSlot = Instantiate(saveSlot_Prefab, parent);
            fileSlot.GetComponentInChildren<TextMeshProUGUI>().text = StaticClass.GetFileNameWithoutExtension(fileInfo);
            // foreach gives each iteration its own fileInfo, so each button selects its own file.
            fileSlot.GetComponentInChildren<Button>().onClick.AddListener(() => SetSaveChoice(fileInfo));
            fileSlot.transform.localScale = Vector3.one;

            // The cloud icon shows only for files in the Steam Cloud folder whose name Steam also
            // lists.
            if (fileInfo.Directory.Name == "Steam Cloud" && steamCloudFiles.Contains(StaticClass.GetFileNameWithoutExtension(fileInfo)))
            {
                fileSlot.transform.Find("Cloud").gameObject.SetActive(true);
            }
        }

        if (_selectedFileInfo == null)
        {
            loadButton.SetActive(false);
            renameButton.SetActive(false);
            deleteButton.SetActive(false);
            inputField.text = "";
        }
    }

    public void SetSaveChoice(FileInfo p_fileInfo)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        _selectedFileInfo = p_fileInfo;
        inputField.text = StaticClass.GetFileNameWithoutExtension(p_fileInfo);

        loadButton.SetActive(true);
        renameButton.SetActive(true);
        deleteButton.SetActive(true);

        inputField.gameObject.SetActive(true);
        // Two clicks within 0.15 s of unscaled time load the file: clicks at 10.00 and 10.10
        // differ by 0.10, so the second click loads. The stored time is not updated on that path.
        if (Time.unscaledTime - _lastSaveClick < 0.15f)
        {
            Load();
        }
        else
        {
            _lastSaveClick = Time.unscaledTime;
        }
    }

    public void Save(bool p_cloudSave)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (string.IsNullOrWhiteSpace(inputField.text))
        {
            return;
        }

        // Adds the stopwatch's milliseconds to timePlayed and restarts it, so the same span is not
        // counted again at the next save.
        GameData.GetInstance().map.timePlayed += MapGO.timeElapsedSinceGameStarted.ElapsedMilliseconds;
        MapGO.timeElapsedSinceGameStarted.Restart();

        if (p_cloudSave)
        {
            // A cloud save is written to the local Steam Cloud folder first, then uploaded under
            // the same name.
            GameData.GetInstance().SaveToSteamCloudSavesFolder(inputField.text);
            SteamManager.instance.UploadSaveFileToSteamCloud(inputField.text, GameData.GetInstance());
        }
        else
        {
            GameData.GetInstance().SaveToSavesFolder(inputField.text);
        }

        RefreshSaveList();

        inputField.gameObject.SetActive(true);

        inputField.text = "";
        _selectedFileInfo = null;
    }

    public void Load()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (!File.Exists(_selectedFileInfo.FullName))
        {
            return;
        }

        // Leaves any Photon room before switching scenes.
        if (PhotonNetwork.InRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        // Records the file in MainMenu.selectedMap, loads it into GameData and reapplies the
        // file's iron man setting before the Game scene loads.
        MainMenu.selectedMap = new FileInfo(_selectedFileInfo.FullName);
        GameData.GetInstance().Load(MainMenu.selectedMap.FullName);
        GameData.GetInstance().SetIronManMode(GameData.GetInstance().IsIronManModeON(out _));
        MainMenu.isLoadedGame = true;

        SceneManager.LoadScene("Game");
        UIManager.isUIOpen = false;
    }

    public void DeleteSave()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        File.Delete(_selectedFileInfo.FullName);

        // Saves in the Steam Cloud folder are also removed from Steam Cloud by name.
        if (_selectedFileInfo.Directory.Name == "Steam Cloud")
        {
            SteamManager.instance.DeleteSteamCloudFile(StaticClass.GetFileNameWithoutExtension(_selectedFileInfo));
        }

        _selectedFileInfo = null;
        inputField.text = "";

        RefreshSaveList();
        inputField.gameObject.SetActive(true);
    }

    public void RenameSave()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (string.IsNullOrWhiteSpace(inputField.text))
        {
            return;
        }

        // A cloud copy is renamed on Steam first. The local file is then moved within its own
        // folder, and the selection follows the new path.
        if (_selectedFileInfo.Directory.Name == "Steam Cloud")
        {
            SteamManager.instance.RenameSteamCloudFile(StaticClass.GetFileNameWithoutExtension(_selectedFileInfo), inputField.text);
        }

        var dir = new DirectoryInfo(_selectedFileInfo.Directory.FullName);
        var newPath = dir.FullName + "/" + inputField.text + ".sav";

        File.Move(_selectedFileInfo.FullName, newPath);
        _selectedFileInfo = new FileInfo(newPath);
        RefreshSaveList();
        inputField.gameObject.SetActive(true);
    }

    IEnumerator CR_CheckFiles()
    {
        // Starts empty, so the first listing whose serialized form is non-empty triggers a
        // refresh.
        _filesCheckSum = new byte[0];

        while (true)
        {
            var saveFiles = Directory.GetFiles(_savesPath, "*", SearchOption.AllDirectories);
            var checkSum = StaticClass.ConvertObjectToByteArray(saveFiles);
            // Only the byte length is compared. The check runs every 0.3 s of real time, so
            // polling continues while the time scale is 0.
            if (checkSum.Length != _filesCheckSum.Length)
            {
                _filesCheckSum = checkSum;
                RefreshSaveList();
            }

            yield return new WaitForSecondsRealtime(0.3f);
        }
    }
}
