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
            var p1 = Turns.currPlayer;
            o.WriteLine("money " + p1.MoneyAmount + " manpower " + p1.GetAvailableManpower() + " units " + p1.ListOfUnits.Count);
            s.Do("UIManager.instance.OpenStorePanel()");
            var slots = StoreGO.instance.GetComponentsInChildren<UnitStoreSlotGO>(true);
            o.WriteLine("store open " + StoreGO.instance.gameObject.activeSelf + " slots " + slots.Length + ": " + string.Join(", ", slots.Where(x => x.gameObject.activeSelf).Select(x => x.unit?.Name + " " + x.unit?.Cost + " mp " + x.unit?.manpowerCost)));
            o.WriteLine("filter " + StoreGO.instance.filterType + " toBuy " + string.Join(",", StoreGO.instance.unitsToBuy.Select(u => u.Name)) + " researched " + string.Join(",", p1.ListOfUnitsResearched));
            var inf = slots.First(x => x.gameObject.activeSelf && x.unit != null).unit;
            StoreGO.instance.AddToBasket(inf);
            o.WriteLine("basket " + StoreGO.instance.basketList.Count + " total " + StoreGO.instance.basketTotalPrice_Text.text);
            s.Do("StoreGO.instance.BuyAll()");
            o.WriteLine("money " + p1.MoneyAmount + " manpower " + p1.GetAvailableManpower() + " units " + p1.ListOfUnits.Count + " reserve " + string.Join(",", p1.ListOfUnits.Where(u => u.IsReserve).Select(u => u.Name + " t" + u.TurnToProduce)));
            o.WriteLine("store open " + StoreGO.instance.gameObject.activeSelf + " reserve open " + ReservePanelGO.instance.reservePanel.activeSelf);
            s.Do("Turns.ButtonNextTurn()");
            s.Do("StaticClass.activeConfirmationWindow.GetComponent(ConfirmationWindowGO).yes_button.onClick.Invoke()");
            for (int i = 0; i < 60 && (Turns.currPlayer != p1 || AI.isPlaying); i++) s.Do("wait 0.5");
            o.WriteLine("turn " + GameData.GetInstance().map.turnCount + " money " + p1.MoneyAmount + " reserve " + string.Join(",", p1.ListOfUnits.Where(u => u.IsReserve).Select(u => u.Name + " t" + u.TurnToProduce)));
            var garrison = p1.ListOfUnits.First(u => u.IsReserve && u.TurnToProduce == 0);
            ReservePanelGO.instance.GetUnit(garrison);
            o.WriteLine("spawnable: " + string.Join(" ", MapGO.listOfSpawnableTiles.Select(t => t.name)));
            var spot = MapGO.listOfSpawnableTiles.First(t => t.groundUnitGO == null);
            MapGO.clickedTile = spot;
            spot.SpawnUnit(true, true, true);
            s.Do("wait 1");
            o.WriteLine("spawned at " + spot.name + ": " + spot.groundUnitGO?.unit.Name + " reserve " + garrison.IsReserve + " unitGO " + (garrison.unitGO != null));
            foreach (var l in Play.Output) o.WriteLine(l);
            Assert.Empty(Play.Output.Where(l => l.StartsWith("[Exception]")));
        }
    }
}
