using System.IO;
using System.Linq;
using Host;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The map editor, the map generator and the mod editors, run from the start as a player runs
    /// them. Clicks on map tiles have no raycast here: the steps call what the tile's click
    /// handlers call (the brush's neighbours and SetTile for a left click, RightClickOnTile).
    /// </summary>
    public class EditorTests
    {
        static string MapsPath => Path.Combine(Play.DataPath, "Maps");

        static void Run(Steps s, params string[] steps)
        {
            foreach (var step in steps) s.Do(step);
        }

        /// <summary>A new blank map from the map editor menu, with two cities painted on it.</summary>
        static Steps NewMapWithTwoCities(string name)
        {
            var s = Play.Start();
            Run(s,
                "MainMenu.OpenMapEditorPanel()",
                "MapEditorMenu.mapName_inputfield = \"" + name + "\"",
                "MapEditorMenu.inputX = 10",
                "MapEditorMenu.inputY = 8",
                "MapEditorMenu.NewMap()",
                "click City",
                "MapEditorGO.instance.TableOfAllTiles[2, 2].FindNeighboursWithBrushSize()",
                "MapEditorGO.instance.TableOfAllTiles[2, 2].SetTile(false)",
                "MapEditorGO.instance.TableOfAllTiles[7, 5].FindNeighboursWithBrushSize()",
                "MapEditorGO.instance.TableOfAllTiles[7, 5].SetTile(false)",
                "MapEditorGO.ManageMapSettingsMenu()");
            return s;
        }

        /// <summary>The index of a country in the dropdowns (mods add theirs to the list).</summary>
        static string Country(string name) => "MainMenu.listOfAllCountries.IndexOf(\"" + name + "\")";

        static string Slot(string player) => "MapEditorGO.instance.listOfPlayersContainer.Find(\"" + player + "\").GetComponent(PlayerSlotMapEditor)";

        /// <summary>Both players get a country and a faction, and each a city as its VP.</summary>
        static void SetUpPlayers(Steps s)
        {
            Run(s,
                Slot("Player1") + ".country_dropdown = " + Country("British Raj"),
                Slot("Player1") + ".faction_dropdown = 1",
                Slot("Player2") + ".country_dropdown = " + Country("Canada"),
                Slot("Player2") + ".faction_dropdown = 2",
                Slot("Player2") + ".startIncome_inputfield = \"450\"",
                "click Player1/playerSelection_button",
                "MapEditorGO.instance.TableOfAllTiles[2, 2].RightClickOnTile()",
                "MapEditorGO.SetOwner() @Set Normal VP",
                "click Player2/playerSelection_button",
                "MapEditorGO.instance.TableOfAllTiles[7, 5].RightClickOnTile()",
                "MapEditorGO.SetOwner() @Set Major VP");
        }

        [Fact]
        public void NewMapPaintedWithPlayersIsSavedAndOpensAgainInTheEditor()
        {
            var s = NewMapWithTwoCities("EditorRoundTrip");
            Assert.Equal("MapEditor", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            SetUpPlayers(s);
            Run(s,
                "MapEditorGO.instance.TableOfAllTiles[7, 5].RightClickOnTile()",
                "MapEditorGO.cityName_InputField = \"Hexburg\"",
                "MapEditorGO.SetCityName()",
                "MapEditorGO.SaveTheMap()",
                "MapEditorGO.QuitToMainMenu()",
                "click Confirmation window/yes_button",
                "MainMenu.OpenMapEditorPanel()",
                "MapEditorMenu.searchInputfield = \"roundtrip\"",
                "MapEditorMenu.RefreshListOfMaps()",
                "click EditorRoundTrip.sav/button",
                "MapEditorMenu.ModifyMap()");
            Assert.True(File.Exists(Path.Combine(MapsPath, "EditorRoundTrip.sav")));
            Assert.Equal("MapEditor", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            var map = GameData.GetInstance().map;
            Assert.Equal((10, 8), (map.SizeX, map.SizeY));
            Assert.Equal("City", map.TilesTable[2, 2].Name);
            Assert.Equal("Plain", map.TilesTable[3, 3].Name);
            Assert.Equal(("Player1", true), (map.TilesTable[2, 2].OwnerName, map.TilesTable[2, 2].IsVictoryPoint));
            Assert.Equal(("Player2", true, "Hexburg"), (map.TilesTable[7, 5].OwnerName, map.TilesTable[7, 5].PrimaryObjective, map.TilesTable[7, 5].CityName));
            var players = GameData.GetInstance().listOfPlayers;
            Assert.Equal(("British Raj", "Axis"), (players[0].Country, players[0].Faction));
            Assert.Equal(("Canada", "Allies", 450), (players[1].Country, players[1].Faction, players[1].MoneyAmount));
            Assert.Equal(80, MapEditorGO.instance.TableOfAllTiles.Length);
        }
        [Fact]
        public void MapEditorMenuSearchesMapsAndDeletesOneAfterConfirmation()
        {
            var s = NewMapWithTwoCities("EditorDoomed");
            Run(s,
                "MapEditorGO.SaveTheMap()",
                "MapEditorGO.QuitToMainMenu()",
                "click Confirmation window/yes_button",
                "MainMenu.OpenMapEditorPanel()",
                "MapEditorMenu.searchInputfield = \"doomed\"",
                "MapEditorMenu.RefreshListOfMaps()");
            var list = MapEditorMenu.FindObjectOfType<MapEditorMenu>().container;
            Assert.Equal(1, list.childCount);
            Assert.Equal("EditorDoomed.sav", list.GetChild(0).name);

            Run(s,
                "click EditorDoomed.sav/button",
                "MapEditorMenu.DeleteMap()");
            Assert.True(File.Exists(Path.Combine(MapsPath, "EditorDoomed.sav")));
            Run(s, "click Confirmation window/yes_button");
            Assert.False(File.Exists(Path.Combine(MapsPath, "EditorDoomed.sav")));
            Assert.Null(MainMenu.selectedMap);
            Assert.Equal(0, list.childCount);
            Assert.DoesNotContain(MainMenu.listOfAllMapsQuickGame, f => f.Name == "EditorDoomed.sav");
        }

        [Fact]
        public void ReadyToPlayCheckNamesAPlayerWithoutCountryThenAPlayerWithoutVictoryPoint()
        {
            var s = NewMapWithTwoCities("EditorReadyCheck");
            s.Do("MapEditorGO.CheckMapReadyToPlay()");
            Assert.True(MapEditorGO.instance.errorPanel.activeSelf);
            Assert.Equal(UnityEngine.Color.red, MapEditorGO.instance.error_Description.color);
            Assert.StartsWith("Player1", MapEditorGO.instance.error_Description.text);
            Assert.Contains("country", MapEditorGO.instance.error_Description.text);

            Run(s,
                "MapEditorGO.CloseErrorPanel()",
                Slot("Player1") + ".country_dropdown = " + Country("British Raj"),
                Slot("Player1") + ".faction_dropdown = 1",
                Slot("Player2") + ".country_dropdown = " + Country("Canada"),
                Slot("Player2") + ".faction_dropdown = 2",
                "click Player1/playerSelection_button",
                "MapEditorGO.instance.TableOfAllTiles[2, 2].RightClickOnTile()",
                "MapEditorGO.SetOwner() @Set Normal VP",
                "MapEditorGO.CheckMapReadyToPlay()");
            Assert.StartsWith("Player2", MapEditorGO.instance.error_Description.text);
            Assert.Contains("victory point", MapEditorGO.instance.error_Description.text);

            Run(s,
                "click Player2/playerSelection_button",
                "MapEditorGO.instance.TableOfAllTiles[7, 5].RightClickOnTile()",
                "MapEditorGO.SetOwner() @Set Normal VP",
                "MapEditorGO.CheckMapReadyToPlay()");
            Assert.Equal(UnityEngine.Color.green, MapEditorGO.instance.error_Description.color);
        }

        static string GeneratorSlot(string player, string control, string type) =>
            "MapGeneratorGO.parent.Find(\"" + player + "\").Find(\"" + control + "\").GetComponent(" + type + ")";

        [Fact]
        public void MapGeneratorSavesAGeneratedMapAndStartsTheGameOnIt()
        {
            var s = Play.Start();
            Run(s,
                "MainMenu.OpenMapGeneratorPanel()",
                "MapGeneratorGO._numberOfPlayers_inputfield = \"3\"",
                "MapGeneratorGO.ChangeAmountOfPlayers()");
            string[] countries = { Country("Nazi Germany"), Country("Great Britain"), Country("France") }, factions = { "1", "2", "2" };
            for (int i = 0; i < 3; i++)
            {
                var p = "Player" + (i + 1);
                s.Do(GeneratorSlot(p, "Countries dropdown", "TMPro.TMP_Dropdown") + ".value = " + countries[i] + " @" + p + "/Countries dropdown/Dropdown List/Viewport/Content/Item");
                s.Do(GeneratorSlot(p, "Factions dropdown", "TMPro.TMP_Dropdown") + ".value = " + factions[i] + " @" + p + "/Factions dropdown/Dropdown List/Viewport/Content/Item");
            }
            Run(s,
                GeneratorSlot("Player2", "Plays first toggle", "UnityEngine.UI.Toggle") + ".isOn = true @Player2/Plays first toggle",
                GeneratorSlot("Player3", "AI playing toggle", "UnityEngine.UI.Toggle") + ".isOn = true @Player3/AI playing toggle",
                "MapGeneratorGO._sizeX_inputfield = \"20\"",
                "MapGeneratorGO._sizeY_inputfield = \"14\"",
                "MapGeneratorGO._year_inputfield = \"1940\"",
                "MapGeneratorGO._month_nputfield = \"5\"",
                "MapGeneratorGO._day_inputfield = \"10\"",
                "MapGeneratorGO._daysPerTurn_inputfield = \"3\"",
                "MapGeneratorGO._cities_slider = 20",
                "MapGeneratorGO.ChangeCitiesAmountSlider()",
                "MapGeneratorGO._thinForestAmount_slider = 10",
                "MapGeneratorGO.ChangeThinForestAmountSlider()",
                "MapGeneratorGO.StartGeneratingTheMap()",
                "frames 5");
            Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(MapsPath, MainMenu.selectedMap.DirectoryName);
            Assert.True(MainMenu.selectedMap.Exists);
            var map = GameData.GetInstance().map;
            Assert.Equal((20, 14, new System.DateTime(1940, 5, 10)), (map.SizeX, map.SizeY, map.Date));
            var players = GameData.GetInstance().listOfPlayers;
            Assert.Equal(new[] { "Nazi Germany", "Great Britain", "France" }, players.ConvertAll(p => p.Country));
            Assert.Equal(new[] { "Axis", "Allies", "Allies" }, players.ConvertAll(p => p.Faction));
            Assert.True(players[2].IsComputer);
            Assert.Equal("Player2", Turns.currPlayer.Name);
            foreach (var p in players)
                Assert.Contains(map.TilesTable.Cast<Tile>(), t => t.IsVictoryPoint && t.OwnerName == p.Name);

        }
    }
}
