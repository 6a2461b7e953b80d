/*
 * Runs the main menu end to end through the Steps handle that Play.Start returns: Do performs a
 * command or expression in the running game and Get reads one back. Save tests first call
 * MakeSaves, which empties the saves folder and the Steam cloud and writes each named save a
 * minute apart, so their order is known. Tests that change player settings call DefaultSettings in
 * a finally block, because the settings file on disk outlives the test. Play.Restart starts the
 * program again, which lets a test check what a start reads back.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The main menu's jobs, run from the start as a player runs them. Saves are made by the game's
    /// own save code; settings that a test changes are put back to their defaults when it ends, as
    /// the other tests expect them.
    /// </summary>
    public class MainMenuTests
    {
        /// <summary>
        /// Root of the on-disk saves; tests create and check files here directly, next to what the
        /// menu shows.
        /// </summary>
        static string Saves => Path.Combine(Play.DataPath, "Saves");
        /// <summary>
        /// Scene name, compared with "Game" or "MainMenu" to tell whether a load or start really
        /// switched scenes.
        /// </summary>
        static string ActiveScene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Puts settings back for the next test. Save must follow the reset, or the next start
        /// would read the changed file; the locale refresh undoes a language chosen during the
        /// test.
        /// </summary>
        static void DefaultSettings()
        {
            PlayerSettings.ResetValuesToDefault();
            PlayerSettings.Save();
            LocalizationManager.RefreshActiveLocale();
        }

        /// <summary>An empty save folder and Steam cloud, then the given saves, written as the game writes them.</summary>
        static void MakeSaves(params string[] names)
        {
            // The recursive delete also removes subfolders such as the local "Steam Cloud" copies,
            // so afterwards only the saves named here exist.
            if (Directory.Exists(Saves)) Directory.Delete(Saves, true);
            Directory.CreateDirectory(Saves);
            // Walks the cloud files from the last index down, so the indices still to visit stay
            // valid while each delete shrinks the count.
            for (int i = Steamworks.SteamRemoteStorage.GetFileCount() - 1; i >= 0; i--)
                Steamworks.SteamRemoteStorage.FileDelete(Steamworks.SteamRemoteStorage.GetFileNameAndSize(i, out _));
            foreach (var name in names)
            {
                // Every save starts from the same shipped map, so any save a test later loads must
                // come back with the scenario name "Border Skirmish".
                GameData.GetInstance().Load(Path.Combine(Application.streamingAssetsPath, "Maps", "Border Skirmish.sav"));
                GameData.GetInstance().SaveToSavesFolder(name);
                // The write time is pushed ahead by the name's position. For ("Older", "Newer"),
                // Older gets now and Newer now plus one minute, so Newer counts as the newest save
                // and is listed first.
                File.SetLastWriteTime(Path.Combine(Saves, name + ".sav"), DateTime.Now.AddMinutes(Array.IndexOf(names, name)));
            }
        }

        /// <summary>
        /// Reads the label of the load list's child i; index 0 is the top row, which holds the
        /// newest save.
        /// </summary>
        static string SlotText(Steps s, int i) => s.Get<string>("LoadGO.parent.GetChild(" + i + ").GetComponentInChildren(TMPro.TextMeshProUGUI).text");
        /// <summary>
        /// Clicks by calling the slot button's onClick directly rather than through pointer input.
        /// </summary>
        static void ClickSlot(Steps s, int i)
        {
            s.Do("wait 0.3"); // apart from the last click, which would be a double click
            s.Do("LoadGO.parent.GetChild(" + i + ").GetComponentInChildren(UnityEngine.UI.Button).onClick.Invoke()");
        }

        [Fact]
        public void StartLoadsSettingsFoldersOfficialDataAndLanguage()
        {
            var s = Play.Start();
            // Even the first start must leave the settings file and the four data folders behind.
            Assert.True(File.Exists(Path.Combine(Play.DataPath, "playerSettings.sav")));
            foreach (var folder in new[] { "Maps", "Saves", "MODS", "Screenshots" })
                Assert.True(Directory.Exists(Path.Combine(Play.DataPath, folder)), folder);
            Assert.NotEmpty(OfficialUnits.GetInstance().ListOfficialUnits);
            Assert.NotEmpty(OfficialTiles.GetInstance().ListOfOfficialTiles);
            // The flag shows that mod loading ran to its end during the start.
            Assert.True(StaticClass.hasLoadedAllMods);
            Assert.NotNull(LocalizationManager.activeLocale);
        }

        [Fact]
        public void ContinueButtonShowsOnlyWhenASinglePlayerSaveExists()
        {
            // With no saves at all, neither local nor in the cloud, the continue button must stay
            // hidden.
            MakeSaves();
            var s = Play.Start();
            Assert.False(s.Get<bool>("MainMenu.instance.continue_button.activeSelf"));
            // A save named as a multiplayer one must not count as a game to continue, even after
            // the menu redraws its panels.
            MakeSaves("multiplayer_game");
            s.Do("MainMenu.CloseAllPanel()");
            Assert.False(s.Get<bool>("MainMenu.instance.continue_button.activeSelf"));
            MakeSaves("Solo game");
            // A new start is needed here; the test checks the button as the menu sets it up at
            // start.
            s = Play.Start();
            Assert.True(s.Get<bool>("MainMenu.instance.continue_button.activeSelf"));
        }

        [Fact]
        public void ContinueLoadsTheNewestSaveIntoTheGame()
        {
            MakeSaves("Older", "Newer");
            var s = Play.Start();
            // ContinueLastSave must choose by write time; "Newer" was stamped one minute later
            // than "Older".
            s.Do("MainMenu.ContinueLastSave()");
            Assert.Equal("Game", ActiveScene);
            Assert.Equal("Newer.sav", MainMenu.selectedMap.Name);
            Assert.Equal("Border Skirmish", GameData.GetInstance().map.ScenarioName);
        }

        [Fact]
        public void SaveListRenamesDeletesAndLoads()
        {
            MakeSaves("First", "Second");
            var s = Play.Start();
            s.Do("LoadGO.OpenLoadMenu()");
            // Newest first: "Second" has the later write time, so it is listed above "First".
            Assert.Equal(new[] { "Second", "First" }, new[] { SlotText(s, 0), SlotText(s, 1) });

            // Clicking a slot selects it and puts its name in the input field that RenameSave
            // reads.
            ClickSlot(s, 0);
            Assert.Equal("Second", s.Get<string>("LoadGO.inputField.text"));
            s.Do("LoadGO.inputField.text = \"Renamed\"");
            // Renaming moves the file itself, and the row keeps its place at the top of the list.
            s.Do("LoadGO.RenameSave()");
            Assert.True(File.Exists(Path.Combine(Saves, "Renamed.sav")));
            Assert.False(File.Exists(Path.Combine(Saves, "Second.sav")));
            Assert.Equal("Renamed", SlotText(s, 0));

            // After the rename, row 1 is still "First"; deleting it removes both the file and its
            // row.
            ClickSlot(s, 1);
            s.Do("LoadGO.DeleteSave()");
            Assert.False(File.Exists(Path.Combine(Saves, "First.sav")));
            Assert.Equal(1, s.Get<int>("LoadGO.parent.childCount"));

            // Only one row is left, so row 0 is the renamed save, and it must load into the game
            // scene.
            ClickSlot(s, 0);
            s.Do("LoadGO.Load()");
            Assert.Equal("Game", ActiveScene);
            Assert.Equal("Renamed.sav", MainMenu.selectedMap.Name);
            Assert.Equal("Border Skirmish", GameData.GetInstance().map.ScenarioName);
        }

        [Fact]
        public void RenamingASaveToAnEmptyNameKeepsIt()
        {
            MakeSaves("Kept");
            var s = Play.Start();
            s.Do("LoadGO.OpenLoadMenu()");
            ClickSlot(s, 0);
            // A name of only spaces must leave the save alone: the folder still holds just
            // "Kept.sav" and no second file appears.
            s.Do("LoadGO.inputField.text = \"  \"");
            s.Do("LoadGO.RenameSave()");
            Assert.Equal(new[] { "Kept.sav" }, Directory.GetFiles(Saves).Select(Path.GetFileName));
            Assert.Equal("Kept", SlotText(s, 0));
        }

        [Fact]
        public void DeleteWhileTypingANewNameKeepsTheSaveAndTheRenamedSaveLoads()
        {
            MakeSaves("Kept");
            var s = Play.Start();
            s.Do("LoadGO.OpenLoadMenu()");
            ClickSlot(s, 0);
            // Types the new name into the field named after @, so the Delete key pressed next
            // comes while that field is being edited.
            s.Do("LoadGO.inputField.text = \"Renamed\" @LoadGO/inputField");
            // The Delete key here is used for text editing, and the selected save must survive it.
            s.Do("key Delete");
            Assert.True(File.Exists(Path.Combine(Saves, "Kept.sav")));
            // Even after that key, the rename and the load must both work on the same selection.
            s.Do("LoadGO.RenameSave()");
            s.Do("LoadGO.Load()");
            Assert.Equal("Game", ActiveScene);
            Assert.Equal("Renamed.sav", MainMenu.selectedMap.Name);
        }

        [Fact]
        public void CloudSavesAreListedRenamedAndDeletedOnTheCloudToo()
        {
            // Starts with an empty saves folder and cloud, so the only row will be the cloud save
            // made below.
            MakeSaves();
            var s = Play.Start();
            // A cloud save, as the game's save panel makes it (InGameSaveLoadGO.Save(true)).
            GameData.GetInstance().Load(Path.Combine(Application.streamingAssetsPath, "Maps", "Border Skirmish.sav"));
            // Two calls, as in the game: a local copy in the cloud folder and the upload. The
            // checks below look at both the cloud list and that local file.
            GameData.GetInstance().SaveToSteamCloudSavesFolder("Cloudy");
            SteamManager.instance.UploadSaveFileToSteamCloud("Cloudy", GameData.GetInstance());
            s.Do("LoadGO.OpenLoadMenu()");
            // Row 0 is a "Steam Cloud" header, so the save itself is row 1, and its "Cloud" marker
            // must be visible.
            Assert.Equal("Steam Cloud", SlotText(s, 0));
            Assert.Equal("Cloudy", SlotText(s, 1));
            Assert.True(s.Get<bool>("LoadGO.parent.GetChild(1).Find(\"Cloud\").gameObject.activeSelf"));

            // Row 1, because row 0 is the header.
            ClickSlot(s, 1);
            s.Do("LoadGO.inputField.text = \"Cloudier\"");
            s.Do("LoadGO.RenameSave()");
            // The rename must reach both the cloud file list and the local copy under Saves/Steam
            // Cloud.
            Assert.Equal(new[] { "Cloudier" }, SteamManager.instance.GetSteamCloudSaves());
            Assert.True(File.Exists(Path.Combine(Saves, "Steam Cloud", "Cloudier.sav")));

            ClickSlot(s, 1);
            s.Do("LoadGO.DeleteSave()");
            // Deleting must remove the save from the cloud and from the local folder.
            Assert.Empty(SteamManager.instance.GetSteamCloudSaves());
            Assert.False(File.Exists(Path.Combine(Saves, "Steam Cloud", "Cloudier.sav")));
        }

        [Fact]
        public void EveryLanguageTranslatesTheMenuAndTheChoiceIsKept()
        {
            var s = Play.Start();
            try
            {
                // Tries every value of the enum, so adding a language without menu support makes
                // this loop fail.
                foreach (GameLanguages language in Enum.GetValues(typeof(GameLanguages)))
                {
                    s.Do("MainMenu.SelectLanguage_Button(\"" + language + "\")");
                    Assert.Equal(language, PlayerSettings.GetInstance().Language);
                    // CNT is kept in the settings, but the active locale for it is EN; every other
                    // language must get its own locale.
                    Assert.Equal(language == GameLanguages.CNT ? GameLanguages.EN : language, LocalizationManager.activeLocale.language);
                    // The dropdown shows the selected entry by the enum's own name, for example
                    // "FR" for GameLanguages.FR.
                    Assert.Equal(language.ToString(), MainMenu.instance.language_dropdown.options[MainMenu.instance.language_dropdown.value].text);
                }
                // Turkish has the later policies and keybinds under the keys that the game asks for.
                s.Do("MainMenu.SelectLanguage_Button(\"TR\")");
                // Both translations are compared as one tuple, so a failure shows both at once.
                Assert.Equal(("Var olan filo (Fleet in being)", "Arayüzü göster/gizle"), (LocalizationManager.Translate("polname-Fleet in being"), LocalizationManager.Translate("kbd-toggle UI")));
                s.Do("MainMenu.SelectLanguage_Button(\"FR\")");
                // French texts are expected to change at once, without a new start.
                Assert.StartsWith("Traducteur", s.Get<string>("MainMenu.instance.translator_text.text"));
                Assert.Equal("Quitter", s.Get<string>("GameObject.Find(\"Quit text\").GetComponent(TMPro.TextMeshProUGUI).text"));

                // After the restart, the saved language must be read back, and texts built during
                // the start must come out in French too.
                s = Play.Restart();
                Assert.Equal(GameLanguages.FR, PlayerSettings.GetInstance().Language);
                Assert.Equal("Quitter", s.Get<string>("GameObject.Find(\"Quit text\").GetComponent(TMPro.TextMeshProUGUI).text"));
                // The start shows the music volume at 50% in French, since the volume was not
                // changed here.
                Assert.Equal("Volume de la musique: 50%", s.Get<string>("Settings.musicVolume_text.text"));
            }
            finally { DefaultSettings(); }
        }

        [Fact]
        public void OptionsAreKeptAfterARestart()
        {
            var s = Play.Start();
            try
            {
                // Every option is changed through its control, as a player would, before the
                // restart checks them.
                s.Do("MainMenu.OpenSettings()");
                s.Do("Settings.fogOfWar_Toggle.isOn = false");
                s.Do("Settings.fastAI_toggle.isOn = true");
                s.Do("Settings.musicVolume_slider.value = 0.3");
                // Dropdown entry 0 turns out below as a width of 1280 in Resolution[0, 0].
                s.Do("Settings.resolution_dropdown.value = 0");
                s.Do("Settings.SetHarderDifficulty()");
                // SetNewKey waits for the next key press, and the F5 pressed next becomes the
                // end-turn binding.
                s.Do("Settings.SetNewKey() @EndTurn");
                s.Do("key F5");
                Assert.Equal(KeyCode.F5, PlayerSettings.GetInstance().EndTurn);
                // The volume must apply at once, compared to three decimal places: a slider at 0.3
                // gives a source volume of 0.3.
                Assert.Equal(0.3f, SoundManager.instance.music_Source.volume, 3);
                s.Do("MainMenu.CloseAllPanel()");

                // Every value below must come back from the settings file after the restart, both
                // in PlayerSettings and in the controls.
                s = Play.Restart();
                Assert.False(PlayerSettings.GetInstance().IsFogOfWar);
                Assert.False(s.Get<bool>("Settings.fogOfWar_Toggle.isOn"));
                Assert.True(PlayerSettings.GetInstance().FastAI);
                Assert.Equal("Music volume: 30%", s.Get<string>("Settings.musicVolume_text.text"));
                Assert.Equal(1280, PlayerSettings.GetInstance().Resolution[0, 0]);
                Assert.Equal(0, s.Get<int>("Settings.resolution_dropdown.value"));
                // One call to SetHarderDifficulty, starting from the defaults, gives level 3.
                Assert.Equal(3, PlayerSettings.GetInstance().DifficultyLevel);
                Assert.Equal("F5", s.Get<string>("GameObject.Find(\"EndTurn\").GetComponentInChildren(TMPro.TextMeshProUGUI).text"));
            }
            finally
            {
                // The resolution picked through the dropdown also changed the screen, so the
                // screen is set back here too, besides the reset of the stored settings.
                Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
                DefaultSettings();
            }
        }

        [Fact]
        public void ResettingTheOptionsWaitsForYes()
        {
            var s = Play.Start();
            try
            {
                s.Do("Settings.fogOfWar_Toggle.isOn = false");
                // The reset only opens a confirmation window; nothing changes until it is
                // answered.
                s.Do("Settings.ResetSettingsToDefault()");
                Assert.Equal("Are you sure you want to do that?", s.Get<string>("ConfirmationWindowGO.description_text.text"));
                // "No" must close the window (activeConfirmationWindow goes back to null) and
                // leave fog of war off.
                s.Do("ConfirmationWindowGO.no_button.onClick.Invoke()");
                Assert.False(PlayerSettings.GetInstance().IsFogOfWar);
                Assert.True(StaticClass.activeConfirmationWindow == null);

                s.Do("Settings.ResetSettingsToDefault()");
                // "Yes" restores the defaults and must also refresh the toggle in the panel.
                s.Do("ConfirmationWindowGO.yes_button.onClick.Invoke()");
                Assert.True(PlayerSettings.GetInstance().IsFogOfWar);
                Assert.True(s.Get<bool>("Settings.fogOfWar_Toggle.isOn"));
            }
            finally { DefaultSettings(); }
        }

        [Fact]
        public void MusicPlaysPausesSkipsAndShowsThePlaylist()
        {
            var s = Play.Start();
            var music = SoundManager.instance.music_Source;
            // Starts from a known track, so the next, previous and wrap-around checks below are
            // fixed.
            s.Do("SoundManager.PlayMusicByName(\"Music 1\")");
            Assert.Equal("Music 1", music.clip.name);
            s.Do("SoundManager.PlayPause()");
            Assert.False(music.isPlaying);
            // While paused, a few frames pass to show that the paused clip is not swapped for the
            // next track.
            s.Do("frames 5");
            Assert.Equal("Music 1", music.clip.name);
            s.Do("SoundManager.PlayPause()");
            Assert.True(music.isPlaying);
            s.Do("SoundManager.PlayNextMusic()");
            Assert.Equal("Music 2", music.clip.name);
            // From "Music 2", going back twice goes 2, 1, then wraps to "Music 3", the last of the
            // three tracks.
            s.Do("SoundManager.PlayPreviousMusic()");
            s.Do("SoundManager.PlayPreviousMusic()");
            Assert.Equal("Music 3", music.clip.name);

            // The playlist panel must hold one row per track; three here.
            s.Do("SoundManager.ManagePlaylistPanel()");
            Assert.True(SoundManager.instance.playlist.activeSelf);
            Assert.Equal(3, SoundManager.instance.container.childCount);
            // A playlist row's button plays that track and moves the "currently played" marker
            // from the old row to the new one.
            s.Do("SoundManager.instance.container.Find(\"Music 2\").GetComponentInChildren(UnityEngine.UI.Button).onClick.Invoke()");
            Assert.Equal("Music 2", music.clip.name);
            Assert.True(s.Get<bool>("SoundManager.instance.container.Find(\"Music 2/Currently played image\").gameObject.activeSelf"));
            Assert.False(s.Get<bool>("SoundManager.instance.container.Find(\"Music 3/Currently played image\").gameObject.activeSelf"));
        }

        [Fact]
        public void QuickGameSetsUpThePlayersAndStarts()
        {
            var s = Play.Start();
            // Prefix for the player rows of the quick-game panel; the child index picks the
            // player.
            const string Slot = "TwoPlayers.playerInfoContainer_Transform.GetChild";
            s.Do("MainMenu.OpenQuickGamePanel()");
            // Waits for the map list to fill before reading it.
            s.Do("wait 0.5");
            Assert.Contains(s.Get<Transform>("TwoPlayers.parent.transform").Cast<Transform>(), t => t.name == "Desert Crossroads.sav");
            s.Do("TwoPlayers.parent.transform.Find(\"Border Skirmish.sav\").GetComponentInChildren(UnityEngine.UI.Button).onClick.Invoke()");
            s.Do("wait 0.5");
            Assert.Equal("Border Skirmish.sav", MainMenu.selectedMap.Name);
            Assert.StartsWith("Map size", s.Get<string>("TwoPlayers.mapSizeText.text"));
            // Before the players are set up, start is disabled and the "no ironman" sign shows.
            Assert.False(s.Get<bool>("TwoPlayers.startButton.interactable"));
            Assert.True(s.Get<bool>("TwoPlayers.NOironman.activeSelf"));

            var players = GameData.GetInstance().listOfPlayers;
            // Dropdown value 1 makes player 0 human; with that, the "ironman" sign shows.
            s.Do(Slot + "(0).GetComponentInChildren(TMPro.TMP_Dropdown).value = 1");
            Assert.False(players[0].IsComputer);
            Assert.True(s.Get<bool>("TwoPlayers.YESironman.activeSelf"));
            // The income slider counts in tenths: 15 gives IncomeModifier 15, shown as 150%, and
            // any value other than the default turns ironman off.
            s.Do(Slot + "(0).GetComponentInChildren(UnityEngine.UI.Slider).value = 15");
            Assert.Equal(15, players[0].IncomeModifier);
            Assert.Equal("150%", s.Get<string>(Slot + "(0).GetComponentInChildren(UnityEngine.UI.Slider).GetComponentInChildren(TMPro.TextMeshProUGUI).text"));
            Assert.True(s.Get<bool>("TwoPlayers.NOironman.activeSelf"));
            // Back to 10 (100%) before the checks below, which expect the ironman sign again.
            s.Do(Slot + "(0).GetComponentInChildren(UnityEngine.UI.Slider).value = 10");
            // Turning on player 1's "plays first" toggle must clear player 0's flag, and only then
            // is start enabled.
            s.Do(Slot + "(1).GetComponentInChildren(UnityEngine.UI.Toggle).isOn = true");
            Assert.True(players[1].IsPlayingFirst);
            Assert.False(players[0].IsPlayingFirst);
            Assert.True(s.Get<bool>("TwoPlayers.startButton.interactable"));
            Assert.True(s.Get<bool>("TwoPlayers.YESironman.activeSelf"));

            // The game must start in the game scene with the chosen map.
            s.Do("TwoPlayers.Start2PlayersGame(false)");
            Assert.Equal("Game", ActiveScene);
            Assert.Equal("Border Skirmish", GameData.GetInstance().map.ScenarioName);
        }

        [Fact]
        public void NewCampaignLoadsTheChosenScenarioAndStarts()
        {
            var s = Play.Start();
            s.Do("MainMenu.OpenCampaignPanel()");
            // Japan, Eastern front, 1941 selects the Philippines scenario.
            s.Do("CampaignGO.SelectCountry_Toggle(\"Japan\")");
            s.Do("CampaignGO.SelectFront_Toggle(\"Eastern\")");
            s.Do("CampaignGO.SelectDate_Toggle(\"1941\")");
            Assert.Equal("Philippines campaign.sav", MainMenu.selectedMap.Name);
            // Another country or front drops the scenario chosen before, until a date is chosen again.
            s.Do("CampaignGO.SelectCountry_Toggle(\"Nazi Germany\")");
            Assert.False(s.Get<bool>("CampaignGO.startCampaignButton.activeSelf"));
            Assert.True(s.Get<bool>("CampaignGO.fronts_Toggles[1].gameObject.activeSelf"));
            s.Do("CampaignGO.SelectFront_Toggle(\"Western\")");
            s.Do("CampaignGO.SelectDate_Toggle(\"1941\")");
            Assert.Equal("Operation Sonnenblume.sav", MainMenu.selectedMap.Name);
            s.Do("CampaignGO.SelectFront_Toggle(\"Eastern\")");
            Assert.False(s.Get<bool>("CampaignGO.startCampaignButton.activeSelf"));
            Assert.True(s.Get<bool>("CampaignGO.dates_Toggles[2].gameObject.activeSelf"));
            s.Do("CampaignGO.SelectDate_Toggle(\"1941\")");
            Assert.Equal("Operation Barbarossa north.sav", MainMenu.selectedMap.Name);
            // The panel shows a title that differs in case from the file name and ScenarioName
            // ("North" against "north").
            Assert.Equal("Operation Barbarossa North", s.Get<string>("CampaignGO.scenarioName_Text.text"));
            Assert.True(s.Get<bool>("CampaignGO.startCampaignButton.activeSelf"));

            // The campaign flag and the original country are kept on the loaded map.
            s.Do("CampaignGO.StartNewCampaign(false)");
            Assert.Equal("Game", ActiveScene);
            Assert.True(CampaignGO.isNewCampaign);
            Assert.Equal("Nazi Germany", GameData.GetInstance().map.OriginalCampaignCountry);
            Assert.Equal("Operation Barbarossa north", GameData.GetInstance().map.ScenarioName);
        }

        [Fact]
        public void ACampaignDateWithoutScenarioSelectsNothing()
        {
            var s = Play.Start();
            s.Do("MainMenu.OpenCampaignPanel()");
            s.Do("CampaignGO.SelectCountry_Toggle(\"Finland\")");
            // Finland shows no toggle for front 0, and for the Eastern front no toggle for date 1.
            Assert.False(s.Get<bool>("CampaignGO.fronts_Toggles[0].gameObject.activeSelf"));
            s.Do("CampaignGO.SelectFront_Toggle(\"Eastern\")");
            Assert.False(s.Get<bool>("CampaignGO.dates_Toggles[1].gameObject.activeSelf"));
            s.Do("CampaignGO.SelectDate_Toggle(\"1940\")");
            // Choosing a date with no scenario leaves selectedMap null, keeps start hidden and
            // stays in the menu.
            Assert.Null(MainMenu.selectedMap);
            Assert.False(s.Get<bool>("CampaignGO.startCampaignButton.activeSelf"));
            Assert.Equal("MainMenu", ActiveScene);
        }

        [Fact]
        public void StatRaisedIsKeptAtTheNextStartAndTheGameUploadsItToItsLeaderboard()
        {
            var s = Play.Start();
            // The version label is "v " followed by MULTIPLAYER_VERSION.
            Assert.Equal("v " + MainMenu.MULTIPLAYER_VERSION, s.Get<string>("MainMenu.gameVersion_text.text"));
            // The stat is read before the change, so the test holds for any value stored by
            // earlier runs.
            SteamManager.instance.GetPlayerStatInt("Most AA kills", out int before);
            s.Do("SteamManager.instance.AddPlayerStat(\"Most AA kills\", 3)");
            // At the next start the stat is still there, and the main menu uploads each stat to the leaderboard of the same name.
            s = Play.Restart();
            // Gives the menu a few frames to read the stats and upload them after the start.
            s.Do("frames 5");
            SteamManager.instance.GetPlayerStatInt("Most AA kills", out int after);
            // The value after the restart is the old one plus 3.
            Assert.Equal(before + 3, after);
            s.Do("MainMenu.OpenLeaderboardPanel()");
            Assert.Equal(77, s.Get<int>("LeaderboardGO.listOfScenarios_Parent.childCount"));
            s.Do("LeaderboardGO.listOfScenarios_Parent.Find(\"Most AA kills\").GetComponent(UnityEngine.UI.Button).onClick.Invoke()");
            Assert.Equal("Kills", s.Get<string>("LeaderboardGO.columnValues_text.text"));
            const string Row = "LeaderboardGO.leaderboard_parent.GetChild(0).GetComponent(LeaderboardEntryUI)";
            // The first row must show the player's own score and persona name.
            Assert.Equal(after.ToString(), s.Get<string>(Row + "._score_text.text"));
            Assert.Equal(Steamworks.SteamFriends.GetPersonaName(), s.Get<string>(Row + "._playerName_text.text"));
        }

        [Fact]
        public void AchievementsListWhatWasUnlocked()
        {
            var s = Play.Start();
            // Clears stats and achievements, so exactly one achievement is unlocked below.
            Steamworks.SteamUserStats.ResetAllStats(true);
            SteamManager.UnlockAchievement("Sharing secrets");
            s.Do("AchievementsUI.OpenMenu()");
            int count = (int)Steamworks.SteamUserStats.GetNumAchievements();
            Assert.Equal("Steam achievements unlocked: 1 / " + count, s.Get<string>("AchievementsUI._achievements_text.text"));
            // The unlocked achievement is expected in the last row; with N achievements that is
            // child N - 1.
            Assert.Equal("Sharing secrets", s.Get<string>("AchievementsUI._transform.GetChild(" + (count - 1) + ").GetComponent(AchievementElementUI)._name_text.text"));
        }

        [Fact]
        public void LinksAndFoldersAreHandedToProcessStartAndNothingOpens()
        {
            var s = Play.Start();
            // Steps runs the call through reflection, so the Process.Start error arrives wrapped
            // in a TargetInvocationException, and its message contains the invite link.
            var link = Assert.Throws<TargetInvocationException>(() => s.Do("MainMenu.Discord()"));
            Assert.IsType<Win32Exception>(link.InnerException);
            Assert.Contains("https://chat.example/invite", link.InnerException.Message);
            // A folder: here Process.Start refuses to run a directory, so nothing opens either.
            var folder = Assert.Throws<TargetInvocationException>(() => s.Do("LoadGO.Browse()"));
            // For the saves folder, Process.Start refuses a directory path and its message says
            // so.
            Assert.Contains("should not be a directory", folder.InnerException.Message);
        }

        [Fact]
        public void QuitSavesTheSettings()
        {
            var s = Play.Start();
            try
            {
                s.Do("Settings.weather_Toggle.isOn = false");
                s.Do("MainMenu.Quit()");
                // Quit must save the settings and only raise the engine's quit flag, so the same
                // process can restart.
                Assert.True(UnityEngine.StandIn.Engine.QuitRequested);
                // The restart proves the weather setting reached the settings file before
                // quitting.
                Play.Restart();
                Assert.False(PlayerSettings.GetInstance().IsWeather);
            }
            finally { DefaultSettings(); }
        }
    }
}
