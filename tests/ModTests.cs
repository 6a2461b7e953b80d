/*
 * Exercises the mod workflow end to end by driving the program through Steps from Play, which runs
 * each named step, reads values with Get and fails the test when a step throws. Helpers make a mod
 * folder through the mods panel and select it. They also record each selected name in _selected,
 * which Dispose uses to unselect those mods once the test ends. Restart reloads settings and mods
 * from the shared data folder and waits until loading has finished. Each check made after Restart
 * therefore sees only what was saved to disk. Tests run one at a time, so the settings, the mods
 * folder and the engine's static state carry over from test to test in order.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Host;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Mods, run from the start: the mods panel makes, selects and deletes a mod folder; the tile,
    /// country and heroes editors write into the selected mod; a mod's content is loaded at the
    /// next start; the workshop manager publishes a mod.
    /// </summary>
    public class ModTests : IDisposable
    {
        /// <summary>
        /// Filled only by StartWithNewMod, before the program starts, so Dispose still unselects
        /// the mod when a later step or assertion fails. The two tests that call CreateModFolder
        /// directly never select a lasting mod: FolderMod is deleted, and WorkshopMod is never
        /// clicked.
        /// </summary>
        readonly System.Collections.Generic.List<string> _selected = new System.Collections.Generic.List<string>();

        /// <summary>
        /// The mods a test selected are unselected and the others loaded again, as the mods panel
        /// does, so that the other tests play without them.
        /// </summary>
        public void Dispose()
        {
            // A test that selected nothing leaves the settings untouched and skips the reload.
            if (_selected.Count == 0) return;
            // The list's Contains serves as the predicate, so only the names this test selected
            // are dropped and mods selected elsewhere stay. Save writes the change to the data
            // folder that later starts read.
            PlayerSettings.GetInstance().ListOfMods.RemoveAll(_selected.Contains);
            PlayerSettings.Save();
            StaticClass.LoadAllMods();
            // Runs the engine for one second after the reload, the same wait Restart allows before
            // it checks that loading has ended.
            UnityEngine.StandIn.Engine.RunSeconds(1);
        }

        /// <summary>
        /// Lies under Play.DataPath, which is emptied once per test run, so folders made by one
        /// test stay on disk for later tests unless a test deletes them.
        /// </summary>
        static string ModsPath => Path.Combine(Play.DataPath, "MODS");

        /// <summary>
        /// ModPanelGO.CreateMod ends by opening the new folder in the system's file browser
        /// (Process.Start on a folder), which this runtime refuses; all its work is done before.
        /// </summary>
        static void CreateModFolder(Steps s, string name)
        {
            s.Do("MainMenu.OpenModManagerPanel()");
            s.Do("ModPanelGO._modName_inputfield = \"" + name + "\"");
            // CreateMod must fail at its last step. The Win32Exception may arrive bare or wrapped
            // as the inner exception of whatever the step runner throws, and either form passes.
            // Any other failure, or no failure at all, fails the test.
            var e = Assert.ThrowsAny<Exception>(() => s.Do("ModPanelGO.CreateMod()"));
            Assert.IsType<Win32Exception>(e.InnerException ?? e);
            // The next steps find the new folder's entry by its name, as in "click " + name.
            s.Do("wait 0.5");
        }

        /// <summary>A new mod, selected in the mods panel and loaded, then the panel closed.</summary>
        Steps StartWithNewMod(string name)
        {
            // Recorded before Play.Start, so the mod is unselected even if any step below throws.
            _selected.Add(name);
            var s = Play.Start();
            CreateModFolder(s, name);
            // Clicking the entry selects the mod: its name goes into ListOfMods and its checkmark
            // shows, as the folder test checks. ApplyChanges then loads it, and FindModByName
            // confirms this below.
            s.Do("click " + name);
            s.Do("ModPanelGO.ApplyChanges()");
            s.Do("wait 0.5");
            // Tests then begin from the main menu with no panel open.
            s.Do("MainMenu.CloseAllPanel()");
            Assert.NotNull(StaticClass.FindModByName(name));
            return s;
        }

        /// <summary>The next start of the program, once the mods it loads are loaded.</summary>
        static Steps Restart()
        {
            // Play.Restart clears the settings singleton, the mods-loaded flag and the reserve
            // panel, then starts again. A one-second wait follows, and the test fails right here
            // if content is still loading, before any later assertion can see half-loaded data.
            var s = Play.Restart();
            s.Do("wait 1");
            Assert.False(StaticClass.isContentBeingLoaded);
            return s;
        }

        /// <summary>
        /// FindIndex gives -1 for a missing mod, which becomes 0. A mod at place 1 in activeMods
        /// becomes 2. The editors' mod dropdowns take this value, one past the mod's place in the
        /// list.
        /// </summary>
        static int ModIndex(string name) => MainMenu.activeMods.FindIndex(m => m.name == name) + 1;

        [Fact]
        public void ModFolderIsCreatedSelectedAndDeletedAfterConfirmation()
        {
            var s = Play.Start();
            CreateModFolder(s, "FolderMod");
            var folder = Path.Combine(ModsPath, "FolderMod");
            // These are the six text files and the thumbnail that CreateMod writes. The file name
            // is passed as the message, so a failure names the missing file.
            foreach (var file in new[] { "Custom tiles/Custom tiles.txt", "Custom units/Custom units.txt", "Custom countries/Custom countries.txt",
                "Custom heroes/Custom heroes.txt", "Modified base units/Modified base units.txt", "Modified base tiles/Modified base tiles.txt", "Thumbnail.jpg" })
                Assert.True(File.Exists(Path.Combine(folder, file)), file);
            // An empty Canada folder is made for unit graphics; the content test later drops a
            // file into it.
            Assert.True(Directory.Exists(Path.Combine(folder, "Graphics/Units/Canada")));

            s.Do("click FolderMod");
            Assert.Contains("FolderMod", PlayerSettings.GetInstance().ListOfMods);
            Assert.True(Engine("FolderMod/Checkmark").activeSelf);

            // Delete alone only asks for confirmation; the folder stays until the yes button is
            // clicked.
            s.Do("click FolderMod/Delete");
            Assert.True(Directory.Exists(folder));
            s.Do("click Confirmation window/yes_button");
            s.Do("wait 0.5");
            // Confirming removes the folder, unselects the mod and takes its entry out of the
            // scene. Because of this, Dispose has nothing to undo for this test.
            Assert.False(Directory.Exists(folder));
            Assert.DoesNotContain("FolderMod", PlayerSettings.GetInstance().ListOfMods);
            Assert.Null(UnityEngine.StandIn.Engine.FindObject("FolderMod"));
        }

        /// <summary>
        /// Looks objects up by a slash-separated path of names, such as "FolderMod/Checkmark", and
        /// gives null when nothing matches.
        /// </summary>
        static UnityEngine.GameObject Engine(string path) => UnityEngine.StandIn.Engine.FindObject(path);

        [Fact]
        public void ModContentIsLoadedAtTheNextStart()
        {
            StartWithNewMod("ContentMod");
            // This object is edited directly, the way the unit and tile editors would; no editor
            // panel is opened.
            var mod = StaticClass.FindModByName("ContentMod");
            var folder = Path.Combine(ModsPath, "ContentMod");
            // Units and tiles as the unit and tile editors write them: into the mod's lists, saved
            // by the classes' own Save.
            var custom = StaticClass.CloneUnit(OfficialUnits.GetInstance().ListOfficialUnits[0], true);
            custom.Name = "Hex rifles";
            mod.customUnits.ListOfCustomUnits.Add(custom);
            var modified = StaticClass.CloneUnit(OfficialUnits.GetInstance().ListOfficialUnits[1], false);
            modified.MaxHP = 77;
            mod.modifiedBaseUnits.Units.Add(modified);
            // Each save writes the lists of every mod to disk. Without these calls, Restart would
            // reload the mod without the new units and tiles.
            StaticClass.SaveUnitsAllMods();
            // The dictionary key here joins the tile's name and season.
            mod.modifiedBaseTiles.tiles.Add("HillSummer", new Tile { Name = "Hill", Type = "Hill", Season = "Summer", FilterType = "FilterTerrain", MPCost = 4, DamageModificator = 30 });
            StaticClass.SaveTilesAllMods();
            // Files dropped into its folders: a map, a wallpaper, a music, unit, tile and hero graphics.
            var image = File.ReadAllBytes(Path.Combine(UnityEngine.Application.streamingAssetsPath, "Modding", "Tile template.png"));
            File.Copy(Path.Combine(UnityEngine.Application.streamingAssetsPath, "Maps", "Border Skirmish.sav"), Path.Combine(folder, "Maps", "Mod skirmish.sav"));
            File.WriteAllBytes(Path.Combine(folder, "Wallpapers", "Front.png"), image);
            File.WriteAllBytes(Path.Combine(folder, "Musics", "March.wav"), new byte[64]);
            File.WriteAllBytes(Path.Combine(folder, "Graphics", "Units", "Canada", "Hex rifles.png"), image);
            File.WriteAllBytes(Path.Combine(folder, "Graphics", "Tiles", "Summer", "Hill.png"), image);
            File.WriteAllBytes(Path.Combine(folder, "Graphics", "Heroes", "Canada", "Captain Hex.png"), image);

            Restart();
            // The mod is looked up again, because the object fetched before Restart belonged to
            // the earlier load.
            mod = StaticClass.FindModByName("ContentMod");
            Assert.NotNull(mod);
            Assert.Contains(StaticClass.GetAllUnits(), u => u.Name == "Hex rifles");
            Assert.Contains(mod.modifiedBaseUnits.Units, u => u.MaxHP == 77);
            Assert.Contains(StaticClass.GetModdedTilesStatsChanges(), t => t.Name == "Hill" && t.MPCost == 4);
            Assert.Contains(MainMenu.moddedMaps, f => f.Name == "Mod skirmish.sav");
            Assert.Contains(MainMenu.moddedWallpapers, f => f.Name == "Front.png");
            Assert.Contains(MainMenu.moddedMusics, m => m.name == "March");
            Assert.NotEmpty(MainMenu.moddedUnitsGraphics);
            Assert.NotEmpty(MainMenu.moddedTilesGraphics);
            Assert.NotEmpty(MainMenu.moddedHeroesGraphics);
        }

        [Fact]
        public void ModPublishedWithATagToTheWorkshopIsListedInTheModsPanel()
        {
            var s = Play.Start();
            // The folder is made through the mods panel first, so after upload the mods panel can
            // list it.
            CreateModFolder(s, "WorkshopMod");
            s.Do("MainMenu.CloseAllPanel()");
            s.Do("MainMenu.OpenWorkshopPanel()");
            s.Do("ModManagerGO.CreateMod()");
            s.Do("ModManagerGO.modName_Inputfield = \"WorkshopMod\"");
            s.Do("ModManagerGO.modDescription_InputField = \"A small test mod\"");
            s.Do("ModManagerGO.changeLog_InputField = \"First version\"");
            // The submit button shows once a tag is ticked; the tag goes with the mod.
            Assert.False(s.Get<bool>("ModManagerGO.submitMod_Button.activeSelf"));
            s.Do("ModManagerGO.tags_toggles[0].isOn = true");
            Assert.True(s.Get<bool>("ModManagerGO.submitMod_Button.activeSelf"));
            s.Do("ModManagerGO.UploadMod() @submitMod_Button");
            // Single fails if the list holds no item titled WorkshopMod or more than one.
            var published = UnityEngine.Object.FindObjectOfType<ModManagerGO>().containerForAllMods;
            var item = Enumerable.Range(0, published.childCount).Select(published.GetChild)
                .Single(t => t.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "WorkshopMod");
            // After upload the first tag is off again. Clicking the published item turns it back
            // on and leaves the second off, so the tag was stored with the mod.
            Assert.False(s.Get<bool>("ModManagerGO.tags_toggles[0].isOn"));
            s.Do("click " + item.name);
            Assert.True(s.Get<bool>("ModManagerGO.tags_toggles[0].isOn"));
            Assert.False(s.Get<bool>("ModManagerGO.tags_toggles[1].isOn"));

            s.Do("MainMenu.CloseAllPanel()");
            s.Do("MainMenu.OpenModManagerPanel()");
            s.Do("wait 0.5");
            var listed = UnityEngine.Object.FindObjectOfType<ModPanelGO>().parent;
            // The mods panel lists an entry with the same object name as the published workshop
            // item.
            Assert.Contains(Enumerable.Range(0, listed.childCount).Select(listed.GetChild), t => t.name == item.name);
        }
        [Fact]
        public void TileEditorCreatesCopiesEditsAndRemovesTilesOfTheSelectedMod()
        {
            var s = StartWithNewMod("TileMod");
            // Tile type index 3 turns out as "Marsh" below, and category 0 as "FilterTerrain".
            // Moor is created with money 12 and later edited to money 20 and movement cost 4. Moor
            // hill starts as a paste of the official Hill tile.
            foreach (var step in new[] {
                "MainMenu.OpenTileEditorPanel()",
                "TileEditor.mods_Dropdown = " + ModIndex("TileMod"),
                "TileEditor.SelectModToEdit()",
                // create
                "TileEditor.CreateNewTile()",
                "TileEditor.tileName_InputField = \"Moor\"", "TileEditor.SetTileName()",
                "TileEditor.tileType_Dropdown = 3", "TileEditor.SetTileType()",
                "TileEditor.tileMapEditorCategory_Dropdown = 0", "TileEditor.SetMapEditorCategory()",
                "TileEditor.moneyProductionPerTurn_InputField = \"12\"", "TileEditor.SetTileProductionPerTurn()",
                "TileEditor.AddTile()",
                // copy an official tile into a new one
                "click Hill", "TileEditor.CopyTile()", "TileEditor.CreateNewTile()", "TileEditor.PastTile()",
                "TileEditor.tileName_InputField = \"Moor hill\"", "TileEditor.SetTileName()",
                "TileEditor.AddTile()",
                // edit
                "click Moor",
                "TileEditor.moneyProductionPerTurn_InputField = \"20\"", "TileEditor.SetTileProductionPerTurn()",
                "TileEditor.movementPointCost_InputField = \"4\"", "TileEditor.SetTileMovemenCost()",
                "MainMenu.CloseAllPanel()" })
                s.Do(step);
            var hill = OfficialTiles.GetInstance().ListOfOfficialTiles.Single(t => t.Name == "Hill" && t.Season == "Summer");
            var copy = StaticClass.FindModByName("TileMod").customTiles.ListOfCustomTiles.Single(t => t.Name == "Moor hill");
            // The paste keeps Hill's type, movement cost and damage modifier but is marked as not
            // official.
            Assert.Equal((hill.Type, hill.MPCost, hill.DamageModificator, false), (copy.Type, copy.MPCost, copy.DamageModificator, copy.IsOfficial));

            foreach (var step in new[] { "MainMenu.OpenTileEditorPanel()", "click Moor hill", "TileEditor.RemoveTile()", "MainMenu.CloseAllPanel()" })
                s.Do(step);
            Restart();
            var tiles = StaticClass.FindModByName("TileMod").customTiles.ListOfCustomTiles;
            // Only Moor survives the removal of Moor hill. Its money shows the edit (20, not 12),
            // and its season is Summer although no step set one.
            var moor = Assert.Single(tiles);
            Assert.Equal(("Moor", "Marsh", "FilterTerrain", "Summer", 20, 4), (moor.Name, moor.Type, moor.FilterType, moor.Season, (int)moor.MoneyProductionPerTurn, (int)moor.MPCost));
            Assert.Contains(StaticClass.GetAllTiles(), t => t.Name == "Moor");
        }

        [Fact]
        public void LeavingTheDamageFieldOfATileKeepsItsNegativeModifier()
        {
            var s = StartWithNewMod("MarshMod");
            foreach (var step in new[] {
                "MainMenu.OpenTileEditorPanel()",
                "TileEditor.mods_Dropdown = " + ModIndex("MarshMod"),
                "TileEditor.SelectModToEdit()",
                "click Marsh", "TileEditor.SetTileDamageModifier()",
                "MainMenu.CloseAllPanel()" })
                s.Do(step);
            // Running the damage setter with the field left as it was must keep Marsh's summer
            // modifier at -10, not reset or flip it.
            Assert.Equal(-10, StaticClass.GetAllTiles().Single(t => t.Name == "Marsh" && t.Season == "Summer").DamageModificator);
        }

        [Fact]
        public void CountryEditorAddsAndRemovesCountriesOfTheSelectedMod()
        {
            var s = StartWithNewMod("CountryMod");
            // Two countries are added and the second is removed, so exactly one should remain
            // after the restart.
            foreach (var step in new[] {
                "MainMenu.OpenCountryEditorPanel()",
                "CountryEditor._mods_Dropdown = " + ModIndex("CountryMod"),
                "CountryEditor.SelectModToEdit()",
                "CountryEditor.CreateNewCountry()", "CountryEditor._countryName_Inputfield = \"Zembla\"", "CountryEditor.AddCountryToList()",
                "CountryEditor.CreateNewCountry()", "CountryEditor._countryName_Inputfield = \"Zanzibar Free State\"", "CountryEditor.AddCountryToList()",
                "click Zanzibar Free State", "CountryEditor.RemoveCountry()",
                "MainMenu.CloseAllPanel()" })
                s.Do(step);
            Restart();
            // The removed country must be gone from both the mod's saved list and the list of all
            // countries.
            Assert.Equal(new[] { "Zembla" }, StaticClass.FindModByName("CountryMod").customCountries.ListOfCustomCountries);
            Assert.Contains("Zembla", MainMenu.listOfAllCountries);
            Assert.DoesNotContain("Zanzibar Free State", MainMenu.listOfAllCountries);
        }

        [Fact]
        public void CountryEditorRenamesTheSelectedCountryAndAddsANewOneAfterIt()
        {
            var s = StartWithNewMod("RenameMod");
            // SetCountryName on a selected country renames it in place. After CreateNewCountry it
            // names the new entry instead, which AddCountryToList then appends.
            foreach (var step in new[] {
                "MainMenu.OpenCountryEditorPanel()",
                "CountryEditor._mods_Dropdown = " + ModIndex("RenameMod"),
                "CountryEditor.SelectModToEdit()",
                "CountryEditor.CreateNewCountry()", "CountryEditor._countryName_Inputfield = \"Ruritania\"", "CountryEditor.AddCountryToList()",
                "click Ruritania", "CountryEditor._countryName_Inputfield = \"Ruritanian Republic\"", "CountryEditor.SetCountryName()",
                "CountryEditor.CreateNewCountry()", "CountryEditor._countryName_Inputfield = \"Syldavia\"", "CountryEditor.SetCountryName()", "CountryEditor.AddCountryToList()",
                "MainMenu.CloseAllPanel()" })
                s.Do(step);
            Restart();
            // The order shows that the rename kept Ruritania's place and that Syldavia was added
            // after it.
            Assert.Equal(new[] { "Ruritanian Republic", "Syldavia" }, StaticClass.FindModByName("RenameMod").customCountries.ListOfCustomCountries);
        }

        [Fact]
        public void HeroesEditorCreatesEditsAndRemovesHeroesOfTheSelectedMod()
        {
            var s = StartWithNewMod("HeroMod");
            s.Do("MainMenu.OpenHeroesEditorPanel()");
            s.Do("HeroesEditor.mods_Dropdown = " + ModIndex("HeroMod"));
            s.Do("HeroesEditor.SelectModToEdit()");
            // Both heroes get the same settings. Type index 2 comes back as "Tank". The country
            // dropdown takes the plain index in listOfAllCountries, with no offset, unlike the
            // mods dropdown.
            foreach (var name in new[] { "Captain Hex", "Major Grid" })
                foreach (var step in new[] {
                    "HeroesEditor.CreateHero()",
                    "HeroesEditor.heroName_inputfield = \"" + name + "\"", "HeroesEditor.SetHeroName()",
                    "HeroesEditor.heroType_Dropdown = 2", "HeroesEditor.SetHeroType()",
                    "HeroesEditor.heroCountry_Dropdown = MainMenu.listOfAllCountries.IndexOf(\"Canada\")", "HeroesEditor.SetHeroCountry()",
                    "HeroesEditor.heroYearStart_inputfield = \"1939\"", "HeroesEditor.SetHeroStartYear()",
                    "HeroesEditor.heroYearStop_inputfield = \"1945\"", "HeroesEditor.SetHeroStopYear()",
                    "HeroesEditor.AddNewHero()" })
                    s.Do(step);
            // Captain Hex's stop year is edited from 1945 to 1944, and Major Grid is removed.
            foreach (var step in new[] {
                "click Captain Hex", "HeroesEditor.heroYearStop_inputfield = \"1944\"", "HeroesEditor.SetHeroStopYear()",
                "click Major Grid", "HeroesEditor.RemoveHero()",
                "MainMenu.CloseAllPanel()" })
                s.Do(step);
            Restart();
            var hero = Assert.Single(StaticClass.FindModByName("HeroMod").moddedHeroes.heroes);
            Assert.Equal(("Captain Hex", "Tank", "Canada", 1939, 1944), (hero.Name, hero.Type, hero.Country, (int)hero.YearStartAvailability, (int)hero.YearStopAvailability));
            Assert.Contains(StaticClass.GetAllHeroes(), h => h.Name == "Captain Hex");
        }

        [Fact]
        public void HeroesEditorRemovesTheSelectedHeroAndNotItsNamesakeOfAnotherMod()
        {
            // Both mods are selected and recorded for Dispose. The second start replaces the
            // first, so only its Steps are kept.
            StartWithNewMod("FirstHeroMod");
            var s = StartWithNewMod("SecondHeroMod");
            s.Do("MainMenu.OpenHeroesEditorPanel()");
            // Each mod gets a hero named Colonel Hex; the two differ only by country.
            foreach (var (mod, country) in new[] { ("FirstHeroMod", "Canada"), ("SecondHeroMod", "France") })
                foreach (var step in new[] {
                    "HeroesEditor.mods_Dropdown = " + ModIndex(mod), "HeroesEditor.SelectModToEdit()",
                    "HeroesEditor.CreateHero()",
                    "HeroesEditor.heroName_inputfield = \"Colonel Hex\"", "HeroesEditor.SetHeroName()",
                    "HeroesEditor.heroType_Dropdown = 1", "HeroesEditor.SetHeroType()",
                    "HeroesEditor.heroCountry_Dropdown = MainMenu.listOfAllCountries.IndexOf(\"" + country + "\")", "HeroesEditor.SetHeroCountry()",
                    "HeroesEditor.heroYearStart_inputfield = \"1939\"", "HeroesEditor.SetHeroStartYear()",
                    "HeroesEditor.heroYearStop_inputfield = \"1945\"", "HeroesEditor.SetHeroStopYear()",
                    "HeroesEditor.AddNewHero()" })
                    s.Do(step);
            // Filtering by France leaves only the second mod's Colonel Hex to click, so the
            // removal must hit that hero and not its Canadian namesake.
            foreach (var step in new[] {
                "HeroesEditor.filterCountry_Dropdown = MainMenu.listOfAllCountries.IndexOf(\"France\")", "HeroesEditor.RefreshHeroesList()",
                "click Colonel Hex", "HeroesEditor.RemoveHero()",
                "MainMenu.CloseAllPanel()" })
                s.Do(step);
            Restart();
            Assert.Equal("Canada", Assert.Single(StaticClass.FindModByName("FirstHeroMod").moddedHeroes.heroes).Country);
            Assert.Empty(StaticClass.FindModByName("SecondHeroMod").moddedHeroes.heroes);
        }

        [Fact]
        public void EditorsAddNothingWithoutASelectedModOrWithBadValues()
        {
            var s = StartWithNewMod("RulesMod");
            // No mod is selected in the tile editor, and the tile lacks a type and a category, so
            // AddTile only shows the message checked below.
            foreach (var step in new[] {
                "MainMenu.OpenTileEditorPanel()",
                "TileEditor.CreateNewTile()",
                "TileEditor.tileName_InputField = \"Orphan\"", "TileEditor.SetTileName()",
                "TileEditor.AddTile()" })
                s.Do(step);
            Assert.Equal("Your tile needs a type and a map editor category. Please choose both.", EditorTests.LastMessage());
            // The tile now has a type and a category but still no mod, so the second AddTile must
            // add nothing either. The hero's start year, 1944, comes after its stop year, 1940, so
            // it must not be added.
            foreach (var step in new[] {
                "TileEditor.tileType_Dropdown = 0", "TileEditor.SetTileType()",
                "TileEditor.tileMapEditorCategory_Dropdown = 0", "TileEditor.SetMapEditorCategory()",
                "TileEditor.AddTile()",
                "MainMenu.CloseAllPanel()",
                "MainMenu.OpenHeroesEditorPanel()",
                "HeroesEditor.mods_Dropdown = " + ModIndex("RulesMod"), "HeroesEditor.SelectModToEdit()",
                "HeroesEditor.CreateHero()",
                "HeroesEditor.heroName_inputfield = \"Late Hero\"", "HeroesEditor.SetHeroName()",
                "HeroesEditor.heroType_Dropdown = 1", "HeroesEditor.SetHeroType()",
                "HeroesEditor.heroCountry_Dropdown = 1", "HeroesEditor.SetHeroCountry()",
                "HeroesEditor.heroYearStart_inputfield = \"1944\"", "HeroesEditor.SetHeroStartYear()",
                "HeroesEditor.heroYearStop_inputfield = \"1940\"", "HeroesEditor.SetHeroStopYear()",
                "HeroesEditor.AddNewHero()" })
                s.Do(step);
            Assert.DoesNotContain(StaticClass.GetAllTiles(), t => t.Name == "Orphan");
            Assert.Empty(StaticClass.FindModByName("RulesMod").moddedHeroes.heroes);
        }
    }
}
