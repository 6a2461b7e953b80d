/*
 * Drives the map editor menu, the map editor and the map generator through step strings, then
 * checks the files on disk, the active scene and the game data they leave behind. Each test starts
 * from Play.Start, or once from Play.Restart, which returns a Steps object, and Run feeds it steps
 * in order. The order matters because later steps act on panels, selections and players that
 * earlier steps set up. The shared helpers build one chain: NewMapWithTwoCities paints a 10 by 8
 * map with cities at (2,2) and (7,5), SetUpPlayers gives both players a country, a faction and a
 * VP on those cities, and BuyAndPlaceAUnit puts a bought unit on a tile. The asserts read static
 * state directly: GameData's instance, MainMenu.selectedMap, MapEditorGO.instance and
 * Turns.currPlayer.
 */
using System.IO;
using System.Linq;
using Host;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The map editor menu, the map editor and the map generator, run from the start as a player
    /// runs them. Clicks on map tiles have no raycast here: the steps call what the tile's click
    /// handlers call (the brush's neighbours and SetTile for a left click, RightClickOnTile).
    /// </summary>
    public class EditorTests
    {
        /// <summary>
        /// Maps are saved here as name.sav. The tests check whether that file exists to tell
        /// whether a save went through, was refused, or was undone by a delete.
        /// </summary>
        static string MapsPath => Path.Combine(Play.DataPath, "Maps");

        /// <summary>
        /// Hands each step string to the same Steps object in the order given, so every step sees
        /// the scene and state that the steps before it left.
        /// </summary>
        static void Run(Steps s, params string[] steps)
        {
            foreach (var step in steps) s.Do(step);
        }

        /// <summary>A new blank map from the map editor menu, with two cities painted on it.</summary>
        static Steps NewMapWithTwoCities(string name)
        {
            // Every helper that calls Play.Start hands its Steps back, so the caller goes on in
            // the same run.
            var s = Play.Start();
            // The map is 10 wide and 8 high, so its tiles run from [0, 0] to [9, 7] and number 80.
            // One test asserts that count after reopening. Each city is painted as a left click
            // would paint it: FindNeighboursWithBrushSize first gathers the brush's tiles, then
            // SetTile(false) paints them with the City brush picked by the click step. The last
            // step, ManageMapSettingsMenu, is the point from which the later helpers and tests
            // carry on.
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
            // At this point the scene is the MapEditor, which the round-trip test asserts right
            // after.
            return s;
        }

        /// <summary>The index of a country in the dropdowns (mods add theirs to the list).</summary>
        internal static string Country(string name) => "MainMenu.listOfAllCountries.IndexOf(\"" + name + "\")";

        /// <summary>
        /// Builds the step text that finds a player's slot by its object name under the editor's
        /// player list and takes its PlayerSlotMapEditor. Callers append a member assignment to it,
        /// so Slot("Player2") + ".faction_dropdown = 2" sets that slot's faction dropdown.
        /// </summary>
        static string Slot(string player) => "MapEditorGO.instance.listOfPlayersContainer.Find(\"" + player + "\").GetComponent(PlayerSlotMapEditor)";

        /// <summary>Both players get a country and a faction, and each a city as its VP.</summary>
        static void SetUpPlayers(Steps s)
        {
            // Player1 gets Nazi Germany with faction index 1, and Player2 gets Great Britain with
            // faction index 2 and a start income typed as "450". The asserts later read these back
            // as Axis, Allies and a MoneyAmount of 450. A VP is set in three steps: select the
            // player with its selection button, right-click the city tile, then call SetOwner with
            // the label after "@". Player1's city at (2, 2) gets the normal VP and Player2's city
            // at (7, 5) the major VP. The round-trip test reads the major VP back as
            // PrimaryObjective.
            Run(s,
                Slot("Player1") + ".country_dropdown = " + Country("Nazi Germany"),
                Slot("Player1") + ".faction_dropdown = 1",
                Slot("Player2") + ".country_dropdown = " + Country("Great Britain"),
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
            // After the major VP city is named Hexburg, the map is saved and the editor is left
            // through the confirmation window. The map is then found again from the menu, picked
            // and opened with ModifyMap, so the asserts below check the map as reopened from the
            // list. The search text "roundtrip" is lower case while the file is EditorRoundTrip,
            // so the test relies on the list search ignoring case.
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
            // Tile (3, 3) was never painted, so it keeps the Plain terrain that a new map starts
            // with.
            Assert.Equal("Plain", map.TilesTable[3, 3].Name);
            Assert.Equal(("Player1", true), (map.TilesTable[2, 2].OwnerName, map.TilesTable[2, 2].IsVictoryPoint));
            Assert.Equal(("Player2", true, "Hexburg"), (map.TilesTable[7, 5].OwnerName, map.TilesTable[7, 5].PrimaryObjective, map.TilesTable[7, 5].CityName));
            var players = GameData.GetInstance().listOfPlayers;
            // Faction index 1 reads back as Axis and index 2 as Allies, and the income typed as
            // the text "450" comes back as the number 450.
            Assert.Equal(("Nazi Germany", "Axis"), (players[0].Country, players[0].Faction));
            Assert.Equal(("Great Britain", "Allies", 450), (players[1].Country, players[1].Faction, players[1].MoneyAmount));
            // 10 × 8 = 80 tile objects, so reopening rebuilt the whole editor grid at the saved
            // size.
            Assert.Equal(80, MapEditorGO.instance.TableOfAllTiles.Length);
        }
        [Fact]
        public void MapEditorMenuSearchesMapsAndDeletesOneAfterConfirmation()
        {
            var s = NewMapWithTwoCities("EditorDoomed");
            // The lower-case search "doomed" must leave only this map in the list, and its entry
            // carries the file's name.
            Run(s,
                "MapEditorGO.SaveTheMap()",
                "MapEditorGO.QuitToMainMenu()",
                "click Confirmation window/yes_button",
                "MainMenu.OpenMapEditorPanel()",
                "MapEditorMenu.searchInputfield = \"doomed\"",
                "MapEditorMenu.RefreshListOfMaps()");
            // This Transform holds the menu's map entries. The test checks it again after the
            // delete to see the entry gone.
            var list = UnityEngine.Object.FindObjectOfType<MapEditorMenu>().container;
            Assert.Equal(1, list.childCount);
            Assert.Equal("EditorDoomed.sav", list.GetChild(0).name);

            Run(s,
                "click EditorDoomed.sav/button",
                "MapEditorMenu.DeleteMap()");
            // DeleteMap on its own only asks for confirmation: the file stays on disk until the
            // yes button of the confirmation window is clicked.
            Assert.True(File.Exists(Path.Combine(MapsPath, "EditorDoomed.sav")));
            Run(s, "click Confirmation window/yes_button");
            Assert.False(File.Exists(Path.Combine(MapsPath, "EditorDoomed.sav")));
            // Confirming the delete also clears the selected map, empties the list and drops the
            // file from the quick game's list of maps.
            Assert.Null(MainMenu.selectedMap);
            Assert.Equal(0, list.childCount);
            Assert.DoesNotContain(MainMenu.listOfAllMapsQuickGame, f => f.Name == "EditorDoomed.sav");
        }

        /// <summary>
        /// Reads a tile of the map data in GameData, not the editor's tile object, which sits at
        /// the same [x, y] in MapEditorGO.instance.TableOfAllTiles.
        /// </summary>
        static Tile At(int x, int y) => GameData.GetInstance().map.TilesTable[x, y];

        /// <summary>Player1 buys two units in the store; the first goes from the reserve onto a tile.</summary>
        static void BuyAndPlaceAUnit(Steps s, int x, int y)
        {
            // Player1 is selected first, and the later count on listOfPlayers[0] shows that the
            // purchase then belongs to Player1. The store is reached through the map settings
            // menu. Two of the first unit on sale are bought, so a second unit stays in the
            // reserve for the test that places it later. GetUnit takes the current player's first
            // unit from the reserve panel, and SpawnUnit on the target tile places it there.
            Run(s,
                "click Player1/playerSelection_button",
                "MapEditorGO.ManageMapSettingsMenu()",
                "MapEditorGO.ManageStoreMenu()",
                "StoreGO.AddToBasket(StoreGO.unitsToBuy[0])",
                "StoreGO.AddToBasket(StoreGO.unitsToBuy[0])",
                "StoreGO.BuyAll()",
                "StoreGO.CloseStorePanel()",
                "ReservePanelGO.ManageReserveMenu()",
                "ReservePanelGO.GetUnit(Turns.currPlayer.ListOfUnits[0])",
                "MapEditorGO.instance.TableOfAllTiles[" + x + ", " + y + "].SpawnUnit()");
        }

        [Fact]
        public void MapEditorPlacesAndEditsUnitsGarrisonsVictoryPointsAndUsesItsTools()
        {
            var s = NewMapWithTwoCities("EditorUnits");
            SetUpPlayers(s);
            BuyAndPlaceAUnit(s, 2, 3);
            var unit = At(2, 3).GroundUnit;
            Assert.NotNull(unit);
            // The placed unit is no longer a reserve unit, while the count of 2 shows that both
            // bought units belong to Player1.
            Assert.False(unit.IsReserve);
            Assert.Equal(2, GameData.GetInstance().listOfPlayers[0].ListOfUnits.Count);

            // The unit's fields, as a left click on it fills them, and the right-click panel.
            Run(s,
                "MapEditorGO.selectedUnitForRename = GameData.GetInstance().map.TilesTable[2, 3].GroundUnit",
                "MapEditorGO.customNameForUnit_Inputfield = \"1st Hex Rifles\"", "MapEditorGO.RenameSelectedUnit()",
                "MapEditorGO.unitLevelOnStart_Inputfield = \"3\"", "MapEditorGO.ChangeUnitLevel()",
                "MapEditorGO.customHealthForUnit_Inputfield = \"60%\"", "MapEditorGO.ChangeHPmodifierOnScenarioStart()",
                "MapEditorGO.entrenchmentOnStart_Inputfield = \"4\"", "MapEditorGO.ChangeEntrenchmentLevelOnScenarioStart()",
                "MapEditorGO.instance.TableOfAllTiles[2, 3].RightClickOnTile()",
                "MapEditorGO.SetOwner() @No ammo");
            // The health text "60%" must come back as the modifier 60, the level "3" as 3, the
            // entrenchment "4" as 4, and the "No ammo" choice of the right-click panel must set
            // NoAmmoTurn1.
            Assert.Equal(("1st Hex Rifles", 3, (byte?)60, (byte?)4, true),
                (unit.GetUnitName(), (int)unit.Lvl, unit.HPmodifierOnScenarioStart, unit.EntrenchmentLevelOnStart, unit.NoAmmoTurn1));

            // Tile properties of a VP from its right-click panel.
            Run(s,
                "MapEditorGO.instance.TableOfAllTiles[7, 5].RightClickOnTile()",
                "MapEditorGO.originalOwnerCountry_inputfield = \"Poland\"", "MapEditorGO.SetOriginalOwnerVP()",
                "MapEditorGO.customIncome_Inputfield = \"77\"", "MapEditorGO.SetEditorIncomeOverwrite()",
                "MapEditorGO.customManpower_Inputfield = \"9000\"", "MapEditorGO.SetEditorManpowerOverwrite()");
            // The original owner, income and manpower were typed as text and must read back as
            // Poland, 77 and 9000 on the VP tile at (7, 5).
            Assert.Equal(("Poland", 77, 9000), (At(7, 5).OriginalCountryOwner, (int)At(7, 5).EditorOverwrite_income, At(7, 5).EditorOverwrite_manpower));

            // Borders run between the two players' territories.
            var tiles = MapEditorGO.instance.TableOfAllTiles.Cast<TileEditorGO>().ToList();
            // Both players own land, so some tile borders must be drawn and others not. Requiring
            // both rules out a map where every border line is on or every one is off.
            Assert.Contains(tiles, t => t.lineRenderer.enabled);
            Assert.Contains(tiles, t => !t.lineRenderer.enabled);

            // Auto-garrison puts a unit on each free VP.
            s.Do("MapEditorGO.SpawnUnitsOnMap(true)");
            // Auto-garrison gives the free VP at (2, 2) a unit, and the VP at (7, 5) a unit owned
            // by Player2, the owner of that tile.
            Assert.NotNull(At(2, 2).GroundUnit);
            Assert.Equal("Player2", At(7, 5).GroundUnit.OwnerName);

            // Paint with a two-tile brush (Ctrl+wheel up; the camera keeps its zoom), then the freeze mode (key 2) on sea.
            // (the coast filter's tiles join up, as a click with that filter does).
            float zoom = CameraGO.instance.cam.orthographicSize;
            Run(s, "MapEditorGO.SetFilter() @FilterCoast", "click Sea", "wheel 1 LeftControl",
                "MapEditorGO.instance.TableOfAllTiles[5, 0].FindNeighboursWithBrushSize()",
                "MapEditorGO.instance.TableOfAllTiles[5, 0].SetTile(true)",
                "wheel -1 LeftControl");
            // Ctrl with the wheel turned up raised the brush to two tiles, and the matching turn
            // down brought brushSize back to 1. The camera's orthographic size is unchanged, so
            // holding Ctrl kept the wheel from zooming.
            Assert.Equal((1, zoom), (MapEditorGO.brushSize, CameraGO.instance.cam.orthographicSize));
            // With the brush at two, painting sea at (5, 0) also reached its neighbours (5, 1),
            // (4, 0) and (6, 0), while (5, 2), two rows away, stayed Plain.
            Assert.Equal(new[] { "Sea", "Sea", "Sea", "Sea" }, new[] { At(5, 0), At(5, 1), At(4, 0), At(6, 0) }.Select(t => t.Type));
            Assert.Equal("Plain", At(5, 2).Type);
            Run(s, "key Alpha2", "MapEditorGO.setTileValueBoolean = true",
                "MapEditorGO.instance.TableOfAllTiles[5, 0].FindNeighboursWithBrushSize()",
                "MapEditorGO.instance.TableOfAllTiles[5, 0].SetTile(false)",
                "MapEditorGO.instance.TableOfAllTiles[3, 3].FindNeighboursWithBrushSize()",
                "MapEditorGO.instance.TableOfAllTiles[3, 3].SetTile(false)");
            // Key Alpha2 set the CAN_FREEZE mode. With setTileValueBoolean true, the test expects
            // the sea tile (5, 0) to become able to freeze and the land tile (3, 3) not.
            Assert.Equal(PaintMode.CAN_FREEZE, MapEditorGO.paintMode);
            Assert.True(At(5, 0).CanFreezeInWinter);
            Assert.False(At(3, 3).CanFreezeInWinter);

            // Terrain tools: random terrain, then the season of the whole map, then back to plains.
            Run(s, "key Alpha1", "MapEditorGO.RandomizeTerrain()", "MapEditorGO.ChangeSeasonOfAllTilesOnTheMap()");
            // The season change reached even the corner tile (0, 0). Random terrain must leave at
            // least one tile that is neither Plain, City nor Sea.
            Assert.Equal("Winter", At(0, 0).Season);
            Assert.Contains(GameData.GetInstance().map.TilesTable.Cast<Tile>(), t => t.Name != "Plain" && t.Name != "City" && t.Type != "Sea");
            s.Do("MapEditorGO.ResetTerrain()");
            // After ResetTerrain, no hill, forest or bocage tile may remain. The check does not
            // require the cities or the sea to go.
            Assert.DoesNotContain(GameData.GetInstance().map.TilesTable.Cast<Tile>(), t => t.Type == "Hill" || t.Name.Contains("Forest") || t.Name == "Bocage");
        }

        [Fact]
        public void MapWithTwoUnitsOpensAgainInTheEditorAfterARestartWithEveryTile()
        {
            var s = NewMapWithTwoCities("EditorTwoUnits");
            SetUpPlayers(s);
            BuyAndPlaceAUnit(s, 2, 3);
            // The second bought unit, still in the reserve, goes to (4, 4), and the map is saved
            // with both units on it.
            Run(s,
                "ReservePanelGO.GetUnit(Turns.currPlayer.ListOfUnits[1])",
                "MapEditorGO.instance.TableOfAllTiles[4, 4].SpawnUnit()",
                "MapEditorGO.SaveTheMap()");
            var ids = new[] { At(2, 3).GroundUnit.ID.ToString(), At(4, 4).GroundUnit.ID.ToString() };
            // The two unit IDs must differ, because they are matched below against the names of
            // the unit objects on the reopened map.
            Assert.NotEqual(ids[0], ids[1]);

            // The steps continue on the Steps object that Play.Restart returns, so the map is
            // reached again through the map editor menu's file list.
            s = Play.Restart();
            Run(s,
                "MainMenu.OpenMapEditorPanel()",
                "MapEditorMenu.searchInputfield = \"twounits\"",
                "MapEditorMenu.RefreshListOfMaps()",
                "click EditorTwoUnits.sav/button",
                "MapEditorMenu.ModifyMap()");
            var tiles = MapEditorGO.instance.TableOfAllTiles;
            // Every slot of the editor's tile table must hold a tile object; a null anywhere means
            // part of the grid was not rebuilt.
            Assert.All(tiles.Cast<TileEditorGO>(), t => Assert.NotNull(t));
            // The test expects each unit's object to be named after the unit's ID, so equal names
            // show that both units came back on their own tiles.
            Assert.Equal(ids, new[] { tiles[2, 3].groundUnitGO.name, tiles[4, 4].groundUnitGO.name });
        }

        [Fact]
        public void MapEditorPlayersAreAddedSetReorderedAndRemovedButNeverBelowTwo()
        {
            var s = NewMapWithTwoCities("EditorPlayers");
            Run(s,
                "MapEditorGO.AddNewPlayer()",
                Slot("Player3") + ".country_dropdown = " + Country("France"),
                Slot("Player3") + ".ideology_dropdown = 2",
                Slot("Player3") + ".AI_toggle = true",
                Slot("Player3") + ".startIncome_inputfield = \"300\"",
                Slot("Player3") + ".playOrder_inputfield = \"0\"");
            var players = GameData.GetInstance().listOfPlayers;
            // A play order of "0" moves Player3 to the front of the list, so the order becomes
            // Player3, Player1, Player2.
            Assert.Equal(new[] { "Player3", "Player1", "Player2" }, players.Select(p => p.Name));
            // Ideology index 2 reads back as Democracy, the AI toggle as IsComputer, and the
            // income text "300" as a MoneyAmount of 300.
            Assert.Equal(("France", "Democracy", true, 300), (players[0].Country, players[0].Ideology, players[0].IsComputer, players[0].MoneyAmount));

            s.Do("click Player1/removePlayer_button");
            // The remove button is reached through the slot's object name, so removing Player1
            // leaves Player3 and Player2 in their order.
            Assert.Equal(new[] { "Player3", "Player2" }, players.Select(p => p.Name));
            s.Do("click Player2/removePlayer_button");
            // The remove of Player2 is refused: the list never drops below two players.
            Assert.Equal(2, players.Count);
        }

        [Fact]
        public void MapIsNotSavedWhileAnEventIsNotSetUp()
        {
            var s = NewMapWithTwoCities("EditorEventCheck");
            Run(s, "MapEditorGO.ManageMapSettingsMenu()", "MapEditorGO.ManageEventsPanel_Button()", "EventPanelGO.AddEvent_Button()", "MapEditorGO.SaveTheMap()");
            // A fresh event left with its defaults is enough to stop the save, so no file is
            // written.
            Assert.False(File.Exists(Path.Combine(MapsPath, "EditorEventCheck.sav")));
            Assert.Equal(UnityEngine.Color.red, MapEditorGO.instance.error_Description.color);
            // The error shows in red, and its text begins with the event's name, which tells which
            // event is not set up.
            Assert.StartsWith(GameData.GetInstance().map.Events[0].Name, MapEditorGO.instance.error_Description.text);
        }

        [Fact]
        public void EventPlayerChecksKeepTheChosenPlayersWhenTwoShareACountry()
        {
            var s = NewMapWithTwoCities("EditorSharedCountry");
            SetUpPlayers(s);
            // Player3 is added with Great Britain, the country Player2 already has. The event then
            // gets check type index 6, player1check index 3 and player2check index 1.
            Run(s,
                "MapEditorGO.AddNewPlayer()",
                Slot("Player3") + ".country_dropdown = " + Country("Great Britain"),
                "MapEditorGO.ManageMapSettingsMenu()",
                "MapEditorGO.ManageEventsPanel_Button()",
                "EventPanelGO.AddEvent_Button()",
                "click _eventListSlot_prefab(Clone)/select_button",
                "EventPanelGO.checkType_dropdown = 6", "EventPanelGO.SetEventCheckType()",
                "EventPanelGO.player1check_dropdown = 3", "EventPanelGO.SetEventPlayer1ActionCheck()",
                "EventPanelGO.player2check_dropdown = 1", "EventPanelGO.SetEventPlayer2ActionCheck()");
            var e = Assert.Single(GameData.GetInstance().map.Events);
            // Index 3 picks Player3 and index 1 picks Player1. The dropdowns map to players by
            // their place in the list, not by country, so two players who share a country stay
            // apart.
            Assert.Equal(("Player3", "Player1"), (e.Player1Check, e.Player2Check));
            Run(s,
                "EventPanelGO.player1check_dropdown = 2", "EventPanelGO.SetEventPlayer1ActionCheck()",
                "EventPanelGO.player2check_dropdown = 3", "EventPanelGO.SetEventPlayer2ActionCheck()",
                "click _eventListSlot_prefab(Clone)/select_button");
            Assert.Equal(("Player2", "Player3"), (e.Player1Check, e.Player2Check));
            // Selecting the event again refills its dropdowns from the stored check. They must
            // show 2 and 3, the players chosen, rather than the first player holding Great
            // Britain.
            Assert.Equal((2, 3), (s.Get<int>("EventPanelGO.player1check_dropdown.value"), s.Get<int>("EventPanelGO.player2check_dropdown.value")));
        }

        [Fact]
        public void ScenarioSettingsEventsAndResizeAreSavedAsANewMapThatAQuickGameStartsOn()
        {
            var s = NewMapWithTwoCities("EditorScenario");
            SetUpPlayers(s);
            BuyAndPlaceAUnit(s, 2, 3);
            Run(s,
                // date, days per turn, win conditions, weather
                "MapEditorGO.yearMap_InputField = \"1940\"", "MapEditorGO.SetMapYear()",
                "MapEditorGO.monthMap_InputField = \"2\"", "MapEditorGO.SetMonthForMap()",
                "MapEditorGO.dayMap_InputField = \"29\"", "MapEditorGO.SetDayForMap()",
                "MapEditorGO.yearMap_InputField = \"1941\"", "MapEditorGO.SetMapYear()");
            // 29 February 1940 becomes 28 February 1941, 31 August becomes 30 June, and a 31st typed in
            // June becomes the 1st, as above 31 does.
            Assert.Equal((new System.DateTime(1941, 2, 28), "28"), (GameData.GetInstance().map.Date, s.Get<string>("MapEditorGO.dayMap_InputField.text")));
            Run(s,
                "MapEditorGO.monthMap_InputField = \"8\"", "MapEditorGO.SetMonthForMap()",
                "MapEditorGO.dayMap_InputField = \"31\"", "MapEditorGO.SetDayForMap()",
                "MapEditorGO.monthMap_InputField = \"6\"", "MapEditorGO.SetMonthForMap()");
            Assert.Equal((new System.DateTime(1941, 6, 30), "30"), (GameData.GetInstance().map.Date, s.Get<string>("MapEditorGO.dayMap_InputField.text")));
            Run(s, "MapEditorGO.dayMap_InputField = \"31\"", "MapEditorGO.SetDayForMap()");
            Assert.Equal((new System.DateTime(1941, 6, 1), "1"), (GameData.GetInstance().map.Date, s.Get<string>("MapEditorGO.dayMap_InputField.text")));
            // The day 22 makes the final date 22 June 1941. Damage-to-win index 2 comes back as
            // Allies, and 40 typed for the first weather month lands in WeatherChanceTable[0]. In
            // the event, check type index 1 is TURN_COUNT, action type index 1 is ADD_MONEY, and
            // target index 2 is Player2.
            Run(s,
                "MapEditorGO.dayMap_InputField = \"22\"", "MapEditorGO.SetDayForMap()",
                "MapEditorGO.inputDaysThatGoByPerTurn_InputField = \"7\"", "MapEditorGO.SetNumberOfDaysThatGoByPerTurn()",
                "MapEditorGO.numberOfTurnsToWin_InputField = \"15\"", "MapEditorGO.SetNumberOfTurnsToWin()",
                "MapEditorGO.ManageMapSettingsMenu()",
                "MapEditorGO.damageToWin_dropdown = 2", "MapEditorGO.SetFactionDamageToWin(MapEditorGO.damageToWin_dropdown)",
                "MapEditorGO.SetDisabledWeather_Toggle()",
                "MapEditorGO.ManageWeatherPanel()",
                "MapEditorGO._weatherMonths_inputfields[0].text = \"40\"", "MapEditorGO.SetBadWeatherMonthChance(MapEditorGO._weatherMonths_inputfields[0])",
                // campaign links
                "MapEditorGO.SetIsCampaign_Toggle()",
                "MapEditorGO.ManageCampaignWindows()",
                "MapEditorGO.nextMapVictory1_inputfield = \"Next victory\"", "MapEditorGO.SetNextMap1()",
                "MapEditorGO.nextMapDefeat1_inputfield = \"Next defeat\"", "MapEditorGO.SetNextMap1Defeat()",
                // texts: the map's introduction, Player1's victory text
                "MapEditorGO.ManageScenarioDescription(\"introduction\")",
                "MapEditorGO.scenarioName_InputField = \"Hex Front\"",
                "MapEditorGO.scenarioDescription_InputField = \"Two armies meet.\"", "MapEditorGO.SetScenarioNameAndDescription()",
                "MapEditorGO.ManageScenarioDescription(\"victory\")",
                "MapEditorGO.playerListScenarioTexts_dropdown = 1",
                "MapEditorGO.scenarioDescription_InputField = \"Player1 won.\"", "MapEditorGO.SetScenarioNameAndDescription()",
                // an event: on turn 3, Player2 gets 250
                "MapEditorGO.ManageEventsPanel_Button()",
                "EventPanelGO.AddEvent_Button()",
                "click _eventListSlot_prefab(Clone)/select_button",
                "EventPanelGO.eventName_inputfield = \"Reinforcements\"", "EventPanelGO.SetEventName()",
                "EventPanelGO.checkType_dropdown = 1", "EventPanelGO.SetEventCheckType()",
                "EventPanelGO.turn_inputfield = \"3\"", "EventPanelGO.SetEventCheckTurn()",
                "EventPanelGO.AddAction_Button()",
                "EventActionSlotGO.actionType_dropdown = 1", "EventActionSlotGO.SetActionType()",
                "EventActionSlotGO.playerTarget1_dropdown = 2", "EventActionSlotGO.SetPlayerTarget1()",
                "EventActionSlotGO.moneyAmount_inputfield = \"250\"", "EventActionSlotGO.SetMoneyAmount()",
                "MapEditorGO.ManageEventsPanel_Button()",
                // two sea columns on the right: the map is saved and opened again at its new size
                "MapEditorGO.newSizeRIGHT = \"2\"", "MapEditorGO.AddTilesRIGHT()");
            Assert.Equal("MapEditor", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Two columns added on the right saved the map and reopened it, still in the editor,
            // at 12 × 8 = 96 tiles.
            Assert.Equal(96, MapEditorGO.instance.TableOfAllTiles.Length);
            Assert.True(File.Exists(Path.Combine(MapsPath, "EditorScenario.sav")));
            // The copy saved under a new name is started from the quick game panel. A half-second
            // wait separates picking the map from reaching Player1's Plays first toggle in the
            // player list shown for it.
            Run(s,
                "MapEditorGO.ManageSaveAsPanel()",
                "MapEditorGO.saveAs_inputField = \"EditorScenarioCopy\"", "MapEditorGO.SaveMapAs()",
                "MapEditorGO.QuitToMainMenu()",
                "click Confirmation window/yes_button",
                "MainMenu.OpenQuickGamePanel()",
                "TwoPlayers.mapSearch_inputfield = \"editorscenariocopy\"",
                "TwoPlayers.RefreshListOfMaps()",
                "click EditorScenarioCopy.sav",
                "wait 0.5",
                "TwoPlayers.playerInfoContainer_Transform.Find(\"Player1\").Find(\"Plays first\").GetComponent(UnityEngine.UI.Toggle).isOn = true",
                "TwoPlayers.Start2PlayersGame(true)");
            Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            var map = GameData.GetInstance().map;
            // Column 11 is one of the two columns added and reads Sea, so the resize added sea
            // tiles.
            Assert.Equal((12, 8, "Sea"), (map.SizeX, map.SizeY, map.TilesTable[11, 4].Name));
            // Every setting made in the editor must read back from the copy: the date with day 22,
            // 7 days per turn, 15 turns to win, Allies from index 2, weather disabled with 40 for
            // the first month, and both campaign links.
            Assert.Equal((new System.DateTime(1941, 6, 22), 7, 15, "Allies"), (map.Date, map.NumberOfDaysThatGoesByPerTurn, map.NumberOfTurnsToWin, map.DamageToWinFaction));
            Assert.Equal((true, (byte)40), (map.DisableWeather, map.WeatherChanceTable[0]));
            Assert.Equal(("Next victory", "Next defeat"), (map.NextMap, map.NextMapDefeat));
            Assert.Equal(("Hex Front", "Two armies meet.", "Player1 won."), (map.ScenarioName, map.ScenarioDescription, GameData.GetInstance().listOfPlayers[0].ScenarioVictoryText));
            var e = Assert.Single(map.Events);
            Assert.Equal(("Reinforcements", CheckTypes.TURN_COUNT, 3), (e.Name, e.CheckType, (int)e.CheckTurnCount));
            Assert.Equal((ActionTypes.ADD_MONEY, "Player2", 250), (e.EventActions[0].Type, e.EventActions[0].TargetPlayerName1, e.EventActions[0].MoneyAmount));
            // The painted city, Player1's unit at (2, 3) and Player1 as first player all survive
            // the save under a new name, so the copy carries the tiles, the units and the
            // settings.
            Assert.Equal(("Player1", "City"), (map.TilesTable[2, 2].OwnerName, map.TilesTable[2, 2].Name));
            Assert.Equal("Player1", map.TilesTable[2, 3].GroundUnit.OwnerName);
            Assert.Equal("Player1", Turns.currPlayer.Name);
        }

        [Fact]
        public void ReadyToPlayCheckNamesAPlayerWithoutCountryThenAPlayerWithoutVictoryPoint()
        {
            var s = NewMapWithTwoCities("EditorReadyCheck");
            // A fresh two-city map has no countries yet, so the check names Player1 first and
            // mentions its country.
            s.Do("MapEditorGO.CheckMapReadyToPlay()");
            Assert.True(MapEditorGO.instance.errorPanel.activeSelf);
            Assert.Equal(UnityEngine.Color.red, MapEditorGO.instance.error_Description.color);
            Assert.StartsWith("Player1", MapEditorGO.instance.error_Description.text);
            Assert.Contains("country", MapEditorGO.instance.error_Description.text);

            Run(s,
                "MapEditorGO.CloseErrorPanel()",
                Slot("Player1") + ".country_dropdown = " + Country("Nazi Germany"),
                Slot("Player1") + ".faction_dropdown = 1",
                Slot("Player2") + ".country_dropdown = " + Country("Great Britain"),
                Slot("Player2") + ".faction_dropdown = 2",
                "click Player1/playerSelection_button",
                "MapEditorGO.instance.TableOfAllTiles[2, 2].RightClickOnTile()",
                "MapEditorGO.SetOwner() @Set Normal VP",
                "MapEditorGO.CheckMapReadyToPlay()");
            // With both countries set and only Player1's VP placed, the next failure names Player2
            // and its missing victory point.
            Assert.StartsWith("Player2", MapEditorGO.instance.error_Description.text);
            Assert.Contains("victory point", MapEditorGO.instance.error_Description.text);

            Run(s,
                "click Player2/playerSelection_button",
                "MapEditorGO.instance.TableOfAllTiles[7, 5].RightClickOnTile()",
                "MapEditorGO.SetOwner() @Set Normal VP",
                "MapEditorGO.CheckMapReadyToPlay()");
            // The text turns green once each player has a country and a VP.
            Assert.Equal(UnityEngine.Color.green, MapEditorGO.instance.error_Description.color);
        }

        /// <summary>
        /// Finds a control by player slot name and child name under the generator's parent, then
        /// takes its component of the given type. For example, GeneratorSlot("Player3", "AI playing
        /// toggle", "UnityEngine.UI.Toggle") reaches Player3's AI toggle.
        /// </summary>
        internal static string GeneratorSlot(string player, string control, string type) =>
            "MapGeneratorGO.parent.Find(\"" + player + "\").Find(\"" + control + "\").GetComponent(" + type + ")";

        [Fact]
        public void MapGeneratorSavesAGeneratedMapAndStartsTheGameOnIt()
        {
            var s = Play.Start();
            // The player count must be applied before the loop below, which fills in three player
            // slots.
            Run(s,
                "MainMenu.OpenMapGeneratorPanel()",
                "MapGeneratorGO._numberOfPlayers_inputfield = \"3\"",
                "MapGeneratorGO.ChangeAmountOfPlayers()");
            string[] countries = { Country("Nazi Germany"), Country("Great Britain"), Country("France") }, factions = { "1", "2", "2" };
            for (int i = 0; i < 3; i++)
            {
                var p = "Player" + (i + 1);
                // Each dropdown step also carries, after " @", a path from the player's slot to
                // the item of its open dropdown list.
                s.Do(GeneratorSlot(p, "Countries dropdown", "TMPro.TMP_Dropdown") + ".value = " + countries[i] + " @" + p + "/Countries dropdown/Dropdown List/Viewport/Content/Item");
                s.Do(GeneratorSlot(p, "Factions dropdown", "TMPro.TMP_Dropdown") + ".value = " + factions[i] + " @" + p + "/Factions dropdown/Dropdown List/Viewport/Content/Item");
            }
            // The map is 20 by 14 tiles and starts on 10 May 1940 with 3 days a turn. The last
            // step runs five frames before the asserts, by which time the Game scene must be
            // active.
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
            // The generated map was written as a file in the Maps folder and became the selected
            // map.
            Assert.Equal(MapsPath, MainMenu.selectedMap.DirectoryName);
            Assert.True(MainMenu.selectedMap.Exists);
            var map = GameData.GetInstance().map;
            Assert.Equal((20, 14, new System.DateTime(1940, 5, 10)), (map.SizeX, map.SizeY, map.Date));
            var players = GameData.GetInstance().listOfPlayers;
            // The players keep the chosen order, countries and factions (index 1 is Axis, index 2
            // Allies). Player2 plays first because of its toggle, and Player3 is a computer
            // player.
            Assert.Equal(new[] { "Nazi Germany", "Great Britain", "France" }, players.ConvertAll(p => p.Country));
            Assert.Equal(new[] { "Axis", "Allies", "Allies" }, players.ConvertAll(p => p.Faction));
            Assert.True(players[2].IsComputer);
            Assert.Equal("Player2", Turns.currPlayer.Name);
            // Every player must own at least one victory point on the generated map.
            foreach (var p in players)
                Assert.Contains(map.TilesTable.Cast<Tile>(), t => t.IsVictoryPoint && t.OwnerName == p.Name);

        }
        /// <summary>The text of the newest message box (UIManager.ShowMessage).</summary>
        internal static string LastMessage() => UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshProUGUI>()
            .Where(t => t.transform.root.name == "MessageBox(Clone)").Select(t => t.text).LastOrDefault();

        [Fact]
        public void MapGeneratorRefusesAMapUnderFiveTilesAnImpossibleDateAndAPlayerWithoutCountry()
        {
            var s = Play.Start();
            Run(s,
                "MainMenu.OpenMapGeneratorPanel()",
                "MapGeneratorGO._numberOfPlayers_inputfield = \"2\"",
                "MapGeneratorGO.ChangeAmountOfPlayers()",
                "MapGeneratorGO._sizeX_inputfield = \"4\"",
                "MapGeneratorGO._sizeY_inputfield = \"14\"",
                "MapGeneratorGO.StartGeneratingTheMap()");
            // A width of 4 is under five tiles, so generation is refused with a message about an
            // invalid map.
            Assert.Contains("map is invalid", LastMessage());
            Run(s,
                "MapGeneratorGO._sizeX_inputfield = \"10\"",
                "MapGeneratorGO._year_inputfield = \"1940\"",
                "MapGeneratorGO._month_nputfield = \"13\"",
                "MapGeneratorGO._day_inputfield = \"1\"",
                "MapGeneratorGO.StartGeneratingTheMap()");
            // With the width now 10, month 13 is refused with a message about the date.
            Assert.Contains("date", LastMessage());
            Run(s,
                "MapGeneratorGO._month_nputfield = \"5\"",
                "MapGeneratorGO._daysPerTurn_inputfield = \"3\"",
                GeneratorSlot("Player1", "Countries dropdown", "TMPro.TMP_Dropdown") + ".value = " + Country("Italy") + " @Player1/Countries dropdown/Dropdown List/Viewport/Content/Item",
                GeneratorSlot("Player1", "Factions dropdown", "TMPro.TMP_Dropdown") + ".value = 1 @Player1/Factions dropdown/Dropdown List/Viewport/Content/Item",
                GeneratorSlot("Player2", "Factions dropdown", "TMPro.TMP_Dropdown") + ".value = 2 @Player2/Factions dropdown/Dropdown List/Viewport/Content/Item",
                GeneratorSlot("Player1", "Plays first toggle", "UnityEngine.UI.Toggle") + ".isOn = true @Player1/Plays first toggle",
                "MapGeneratorGO.StartGeneratingTheMap()",
                "frames 3");
            // Only Player1 has a country, so the refusal names Player2. The run also leaves no map
            // selected and stays in the MainMenu scene.
            Assert.Equal("Player2 has no country assigned.", LastMessage());
            Assert.Null(MainMenu.selectedMap);
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
