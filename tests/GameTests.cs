using System.Linq;
using Host;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A quick game from the start: the main menu's quick game on a shipped map, one human and one
    /// computer player, then the player's actions in the "Game" scene. Clicks on tiles and units
    /// have no raycast here: the steps call what the click handlers call (UnitGO.SelectUnit,
    /// MapGO.clickedTile with UnitGO.MoveUnitToTile …).
    /// </summary>
    public class GameTests
    {
        const string T = "GameData.GetInstance().map.TilesTable";

        /// <summary>The quick game panel, the first shipped map, Player1 human and first, Start.</summary>
        public static Steps NewGame(int map = 0, bool bothHuman = false)
        {
            var s = Play.Start();
            s.Do("MainMenu.OpenQuickGamePanel()");
            s.Do("wait 0.5");
            s.Do("TwoPlayers.MapChoice(MainMenu.listOfAllMapsQuickGame[" + map + "])");
            s.Do("wait 0.5");
            s.Do("GameData.GetInstance().listOfPlayers[0].IsComputer = false");
            if (bothHuman) s.Do("GameData.GetInstance().listOfPlayers[1].IsComputer = false");
            s.Do("GameData.GetInstance().listOfPlayers[0].IsPlayingFirst = true");
            s.Do("TwoPlayers.Start2PlayersGame(true)");
            s.Do("wait 1");
            s.Do("MapGO.instance.StartScenario()");
            return s;
        }

        static TileGO Tile(int x, int y) => GameData.GetInstance().map.TilesTable[x, y].tileGO;

        [Fact]
        public void QuickGameBuildsTheMap()
        {
            var s = NewGame();
            var map = GameData.GetInstance().map;
            Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(map.SizeX * map.SizeY, MapGO.instance.GetComponentsInChildren<TileGO>(true).Length);
            foreach (var player in GameData.GetInstance().listOfPlayers)
                foreach (var unit in player.ListOfUnits.Where(u => !u.IsReserve))
                    Assert.True(unit.unitGO.tileGO.groundUnitGO == unit.unitGO || unit.unitGO.tileGO.airUnitGO == unit.unitGO, unit.Name);
            Assert.Equal(12, MapGO.listOfAllVps.Count);
            Assert.All(MapGO.listOfAllVps, vp => Assert.NotNull(vp.tile.ownerPlayer));
            Assert.False(Tile(4, 4).isInFogOfWar);
            Assert.True(Tile(8, 4).isInFogOfWar);
            var bordered = MapGO.instance.GetComponentsInChildren<TileGO>(true).Where(t => t.lineRenderer.enabled).ToList();
            Assert.NotEmpty(bordered);
            Assert.All(bordered, t => Assert.Contains(t.tile.neighbours.Take(t.tile.amountOfNeighbours), n => n.terrainOwner != null && n.terrainOwner != t.tile.terrainOwner));
            Assert.False(MapGO.instance.startScenario_Panel.activeSelf);
            Assert.Equal("Player1", Turns.currPlayer.Name);
        }
    }
}
