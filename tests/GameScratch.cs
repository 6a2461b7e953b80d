using System.Linq;
using Host;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class GameScratch
    {
        readonly ITestOutputHelper o;
        public GameScratch(ITestOutputHelper o) { this.o = o; }
        static TileGO Tile(int x, int y) => GameData.GetInstance().map.TilesTable[x, y].tileGO;
        [Fact]
        public void Explore()
        {
            var s = GameTests.NewGame();
            var tank = Tile(4, 4).groundUnitGO;
            tank.SelectUnit(true);
            o.WriteLine("potential: " + string.Join(" ", tank.listOfpotentialTiles.Select(t => t.name)));
            o.WriteLine("targets: " + string.Join(" ", MapGO.listOfTargetedUnit.Select(t => t.name)));
            foreach (var p in GameData.GetInstance().listOfPlayers)
                foreach (var u in p.ListOfUnits)
                    o.WriteLine(p.Name + " " + u.Name + " " + (u.IsReserve ? "reserve" : u.unitGO.tileGO.name) + " HP " + u.CurrHP + " MP " + u.CurrMP + " fuel " + u.CurrAutonomy + " ammo " + u.CurrAmmo + " range " + u.Range);
            Assert.Empty(Play.Output.Where(l => l.StartsWith("[Exception]")));
        }
    }
}
