/*
 * Runs the campaign picker, a cascade of country, front and date toggles over the files in
 * MainMenu.listOfAllCampaigns. Each choice clears the later ones and reveals only the next toggles
 * whose names occur, together with the earlier choices, in some campaign file path. A date looks
 * up a fixed save name for that front, year and country, selects the matching file, loads it into
 * GameData and shows its localized title and preview. MainMenu.selectedMap holds the result.
 * Update shows the start button only while it is set, and StartNewCampaign applies iron-man and
 * difficulty settings before loading the Game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections.Generic;

public class CampaignGO : MonoBehaviour {

    /// <summary>
    /// Set to true just before the Game scene loads, after the loaded map has been adjusted.
    /// </summary>
    public static bool isNewCampaign;
    public Image map_Image;
    public TextMeshProUGUI scenarioName_Text;
    public GameObject startCampaignButton;

    /// <summary>
    /// Each toggle's GameObject name is compared with the strings passed to the select methods and
    /// searched for in campaign file paths, so it must match the text used in both.
    /// </summary>
    public Toggle[] countries_Toggles;
    public Toggle[] fronts_Toggles;
    public Toggle[] dates_Toggles;

    /// <summary>
    /// Cleared from the country downward: a new country clears front and date, and a new front
    /// clears date.
    /// </summary>
    public string selectedCountry;
    public string selectedFront;
    public string selectedDate;

    public GameObject achievement;
    public GameObject YESironman;
    public GameObject NOironman;

    /// <summary>
    /// Polled every frame, so any code that sets or clears MainMenu.selectedMap shows or hides the
    /// start button by the next frame.
    /// </summary>
    private void Update() {
        if (MainMenu.selectedMap != null) {
            this.startCampaignButton.SetActive(true);
        } else {
            this.startCampaignButton.SetActive(false);
        }
    }

    /// <summary>
    /// The country, front and date fields and the country toggles keep their state. Only the map
    /// selection, the title and the lower toggles are cleared before the panel hides.
    /// </summary>
    public void CloseCampaignPanel() {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        this.scenarioName_Text.text = "";

        // Set default values
        MainMenu.selectedMap = null;

        foreach (Toggle toggle in this.fronts_Toggles) {
            toggle.gameObject.SetActive(false);
        }

        foreach (Toggle toggle in this.dates_Toggles) {
            toggle.gameObject.SetActive(false);
        }

        gameObject.SetActive(false);
        // RefreshIronMan runs after the panel is hidden and turns the achievement marker off,
        // since no map is selected now.
        RefreshIronMan();
    }

    /// <summary>
    /// A new country also clears selectedMap, so the start button disappears until a date is picked
    /// again.
    /// </summary>
    public void SelectCountry_Toggle(string p_country) {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        this.selectedCountry = p_country;
        this.selectedFront = null;
        this.selectedDate = null;
        MainMenu.selectedMap = null;

        // Hide all fronts and dates and set them unselected
        foreach (Toggle toggle in this.fronts_Toggles) {
            toggle.gameObject.SetActive(false);
            // SetIsOnWithoutNotify changes the check mark without invoking the toggle's
            // onValueChanged listeners.
            toggle.SetIsOnWithoutNotify(false);
        }

        foreach (Toggle toggle in this.dates_Toggles) {
            toggle.gameObject.SetActive(false);
            toggle.SetIsOnWithoutNotify(false);
        }

        
        foreach (Toggle toggle in this.countries_Toggles) {
            // Only the toggle whose name equals p_country stays on.
            toggle.SetIsOnWithoutNotify(toggle.name == p_country);

        }

        // A front toggle appears if any campaign path contains both its name and the country. The
        // test is a plain substring match over the full path, so folder names and file names count
        // alike.
        foreach (Toggle fronts_Toggle in this.fronts_Toggles) {
            foreach (System.IO.FileInfo fil in MainMenu.listOfAllCampaigns) {
                if (fil.FullName.Contains(fronts_Toggle.name) && fil.FullName.Contains(this.selectedCountry))
                    fronts_Toggle.gameObject.SetActive(true);
            }
        }

        // The preview returns to the Europe image until a date picks a specific map.
        this.map_Image.GetComponent<Image>().sprite = Resources.Load<Sprite>("CampaignMaps/Europe");
        this.scenarioName_Text.text = "";
        RefreshIronMan();
    }

    public void SelectFront_Toggle(string p_front) {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        this.selectedFront = p_front;
        this.selectedDate = null;
        MainMenu.selectedMap = null;

        // Hide all dates and set them unselected
        foreach (Toggle toggle in this.dates_Toggles) {
            toggle.gameObject.SetActive(false);
            toggle.SetIsOnWithoutNotify(false);
        }

        foreach (Toggle toggle in this.fronts_Toggles) {
            toggle.SetIsOnWithoutNotify(toggle.name == p_front);
        }

        // A date needs the front and the country in the same path as its own name, so only years
        // with a file for that exact pair appear.
        foreach (Toggle date_Toggle in this.dates_Toggles) {
            foreach (System.IO.FileInfo fil in MainMenu.listOfAllCampaigns) {
                if (fil.FullName.Contains(date_Toggle.name) && fil.FullName.Contains(this.selectedFront) && fil.FullName.Contains(this.selectedCountry))
                    date_Toggle.gameObject.SetActive(true);
            }
        }

        this.map_Image.GetComponent<Image>().sprite = Resources.Load<Sprite>("CampaignMaps/Europe");
        this.scenarioName_Text.text = "";
        RefreshIronMan();
    }

    /// <summary>
    /// Unlike the other two steps, earlier choices are kept and only the date toggles are
    /// re-marked.
    /// </summary>
    public void SelectDate_Toggle(string p_date) {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        this.selectedDate = p_date;

        // unselect other dates
        foreach (Toggle toggle in this.dates_Toggles) {
            toggle.SetIsOnWithoutNotify(toggle.name == p_date);
        }

        string mapName = "";

        // Check in which map folder we should search
        foreach (System.IO.FileInfo fil in MainMenu.listOfAllCampaigns) {
            // The name depends only on front, date and country. A combination with no case, such
            // as an unlisted year, leaves mapName unmatched and ends in the error branch below.
            if (this.selectedFront == "Western") {
                switch (this.selectedDate) {
                    case "1939": { //1939
                            if (this.selectedCountry == "Japan") {
                                mapName = "Battle of Khalkhin Gol.sav";
                            } else if (this.selectedCountry == "Soviet Union") {
                                mapName = "Campaign of Poland.sav";
                            }


                            break;
                        }
                    case "1940": { //1940 
                            if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Campaign of the low countries.sav";
                            } else if (this.selectedCountry == "Great Britain") {
                                mapName = "Operation Weserubung.sav";
                            }

                            break;
                        }
                    case "1941": { //1941
                            if (this.selectedCountry == "Soviet Union") {
                                mapName = "Moscow41.sav";
                            } else if (this.selectedCountry == "USA") {
                                mapName = "Defense of the Philippines.sav";
                            } else if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Operation Sonnenblume.sav";
                            } else if (this.selectedCountry == "Great Britain") {
                                mapName = "Operation Crusader.sav";
                            }

                            break;
                        }
                    case "1942": { //1942
                            if (this.selectedCountry == "Soviet Union") {
                                mapName = "Stalingrad42.sav";
                            } else if (this.selectedCountry == "USA") {
                                mapName = "Battle of the Coral Sea.sav";
                            } else if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Rommel's offensive.sav";
                            } else if (this.selectedCountry == "Great Britain") {
                                mapName = "El Alamein 2.sav";
                            }

                            break;
                        }
                    case "1943": { //1943
                            if (this.selectedCountry == "Soviet Union") {
                                mapName = "Kursk43.sav";
                            } else if (this.selectedCountry == "USA") {
                                mapName = "New Georgia campaign.sav";
                            } else if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Defense of Sicily.sav";
                            } else if (this.selectedCountry == "Great Britain") {
                                mapName = "Operation Husky.sav";
                            }

                            break;
                        }
                    case "1944": { //1944
                            // Two countries can share a save name here; the path check when
                            // selecting the file tells their copies apart.
                            if (this.selectedCountry == "Nazi Germany" || this.selectedCountry == "Great Britain") {
                                mapName = "Operation Overlord.sav";
                            } else if (this.selectedCountry == "Soviet Union") {
                                mapName = "Operation Bagration.sav";
                            } else if (this.selectedCountry == "USA") {
                                mapName = "Battle of Saipan.sav";
                            } else if (this.selectedCountry == "Japan") {
                                mapName = "Imphal44.sav";
                            }

                            break;
                        }
                    case "1945": { //1945
                            if (this.selectedCountry == "Soviet Union") {
                                mapName = "Vistula-Oder Offensive.sav";
                            } else if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Defense of Berlin.sav";
                            } else if (this.selectedCountry == "Great Britain") {
                                mapName = "Battle of Berlin.sav";
                            } else if (this.selectedCountry == "USA") {
                                mapName = "Battle of Iwo Jima.sav";
                            }

                            break;
                        }
                    default: {
                            break;
                        }
                }
            } else if (this.selectedFront == "Eastern") {
                // The same save names recur across fronts. For example, Campaign of Poland.sav
                // appears under Western for Soviet Union and under Eastern for Nazi Germany.
                switch (this.selectedDate) {
                    case "1939": { //1939
                            if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Campaign of Poland.sav";
                            } else if (this.selectedCountry == "Soviet Union") {
                                mapName = "Battle of Khalkhin Gol.sav";
                            } else if (this.selectedCountry == "Finland") {
                                mapName = "Winter War.sav";
                            }

                            break;
                        }
                    case "1941": { //1941
                            if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Operation Barbarossa north.sav";
                            } else if (this.selectedCountry == "Japan") {
                                mapName = "Philippines campaign.sav";
                            } else if (this.selectedCountry == "Finland") {
                                mapName = "Continuation War.sav";
                            }

                            break;
                        }
                    case "1942": { //1942
                            if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Stalingrad42.sav";
                            } else if (this.selectedCountry == "Japan") {
                                mapName = "Battle of the Coral Sea.sav";
                            }

                            break;
                        }
                    case "1943": { //1943
                            if (this.selectedCountry == "USA") {
                                mapName = "Operation Husky.sav";
                            } else if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Kursk43.sav";
                            } else if (this.selectedCountry == "Japan") {
                                mapName = "New Georgia campaign.sav";
                            }

                            break;
                        }
                    case "1944": { //1944
                            if (this.selectedCountry == "USA") {
                                mapName = "Operation Overlord.sav";
                            } else if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Operation Bagration.sav";
                            } else if (this.selectedCountry == "Japan") {
                                mapName = "Battle of Saipan.sav";
                            } else if (this.selectedCountry == "Great Britain") {
                                mapName = "Imphal44.sav";
                            } else if (this.selectedCountry == "Finland") {
                                mapName = "Anglo-Soviet invasion of Iran.sav";
                            }

                            break;
                        }
                    case "1945": { //1945
                            if (this.selectedCountry == "Nazi Germany") {
                                mapName = "Operation Spring Awakening.sav";
                            } else if (this.selectedCountry == "USA") {
                                mapName = "Battle of Berlin.sav";
                            } else if (this.selectedCountry == "Japan") {
                                mapName = "Battle of Iwo Jima.sav";
                            }

                            break;
                        }
                    default: {
                            break;
                        }
                }
            }

        }

        // Select map
        MainMenu.selectedMap = null;
        // selectedMap becomes the file whose name equals mapName and whose full path contains the
        // country. If several match, the last in the list wins; if none match, it stays null.
        foreach (System.IO.FileInfo fil in MainMenu.listOfAllCampaigns) {
            if (fil.Name == mapName) {
                if (fil.FullName.Contains(this.selectedCountry)) {
                    MainMenu.selectedMap = fil;
                }
            }
        }

        // If map is selected
        try {
            // With selectedMap null this dereference throws, so the catch below doubles as the
            // no-match case, and any failure inside Load lands there too.
            GameData.GetInstance().Load(MainMenu.selectedMap.FullName);

            this.scenarioName_Text.text = StaticClass.GetLocalizedScenario(MainMenu.selectedMap);
            // The preview sprite is looked up under CampaignMaps by the file name including its
            // .sav extension.
            this.map_Image.sprite = Resources.Load<Sprite>("CampaignMaps/" + MainMenu.selectedMap.Name);
            RefreshIronMan();
        }
        catch {
            // On any exception the error message is shown, the preview returns to Europe and
            // RefreshIronMan is skipped.
            UIManager.ShowMessage(LocalizationManager.Translate("error-loading map"), 2);
            this.map_Image.sprite = Resources.Load<Sprite>("CampaignMaps/Europe");
            return;
        }
    }

    /// <summary>
    /// Works on the map that SelectDate_Toggle already loaded into GameData and then loads the Game
    /// scene, so a date must have been selected successfully first.
    /// </summary>
    public void StartNewCampaign(bool p_ignoreConfirmationWindow) {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        MainMenu.instance.loading_Panel.SetActive(true);

        List<InvalidIronManReasons> invalidIronManReasons;
        // Iron-man mode is switched on or off from the current conditions, and the reasons list is
        // discarded.
        GameData.GetInstance().SetIronManMode(GameData.GetInstance().IsIronManModeON(out invalidIronManReasons));
        // Records the chosen country on the loaded map before the scene changes.
        GameData.GetInstance().map.OriginalCampaignCountry = this.selectedCountry;

        // Difficulty only raises computer players' income modifiers. At level 3 a modifier of 10
        // becomes 20, and at level 4 it becomes 30. Values already above the floor, such as 35,
        // stay, and human players and other levels are untouched.
        foreach (Player p in GameData.GetInstance().listOfPlayers) {
            if (p.IsComputer) {

                if (PlayerSettings.GetInstance().DifficultyLevel == 3 && p.IncomeModifier < 20) {
                    p.IncomeModifier = 20;
                } else if (PlayerSettings.GetInstance().DifficultyLevel == 4 && p.IncomeModifier < 30) {
                    p.IncomeModifier = 30;
                }
            }
        }

        isNewCampaign = true;
        SceneManager.LoadScene("Game");
    }

    private void StartGameConfirmation() {
        StartNewCampaign(true);
    }

    /// <summary>
    /// Shows the achievement marker only while a map is selected, and flips the yes and no iron-man
    /// markers from GameData's current check.
    /// </summary>
    void RefreshIronMan() {
        this.achievement.SetActive(MainMenu.selectedMap != null);

        List<InvalidIronManReasons> invalidReasons;
        bool ironMan = GameData.GetInstance().IsIronManModeON(out invalidReasons);
        YESironman.SetActive(ironMan);
        NOironman.SetActive(!ironMan);
    }
}
