using System;
using System.IO;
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
            var w = new StringWriter(); var old = Console.Out; Console.SetOut(w);
            try {
            var s = GameTests.NewGame(1);
            var me = Turns.currPlayer;
            s.Do("ReservePanelGO.instance.ManageReserveMenu()");
            var slot = ReservePanelGO.instance.GetComponentsInChildren<DeploySlotGO>().First();
            var g = slot.unit;
            o.WriteLine("reserve open " + ReservePanelGO.instance.reservePanel.activeSelf + " slot " + g.Name + " cost " + g.Cost + " $" + me.MoneyAmount + " mp " + me.GetAvailableManpower());
            o.WriteLine("listeners " + 0 + " same " + (UIManager.instance.store_Panel == StoreGO.instance.gameObject) + " slots " + ReservePanelGO.instance.GetComponentsInChildren<DeploySlotGO>(true).Length);
            slot.upgrade_button.onClick.Invoke();
            o.WriteLine("after click: store " + StoreGO.instance.gameObject.activeSelf);
            UIManager.instance.OpenUpgradePanel(g);
            o.WriteLine("right after: store " + StoreGO.instance.gameObject.activeSelf + " " + string.Join("|", w.ToString().Split('\n').Where(l => l.StartsWith("[")).TakeLast(5)));
            s.Do("frames 2");
            o.WriteLine("store " + StoreGO.instance.gameObject.activeSelf + " upgrade " + StoreGO.instance.upgradeMode + " toBuy " + string.Join(",", StoreGO.instance.unitsToBuy.Select(u => u.Name + " " + u.Cost)));
            var target = StoreGO.instance.unitsToBuy.First(u => u.Name == "Light infantry");
            StoreGO.instance.ShowSelectedUnitStats(target);
            StoreGO.instance.buy_button.onClick.Invoke();
            s.Do("frames 2");
            o.WriteLine("after: " + string.Join(",", me.ListOfUnits.Where(u => u.IsReserve).Select(u => u.Name + " t" + u.TurnToProduce)) + " $" + me.MoneyAmount + " store " + StoreGO.instance.gameObject.activeSelf);
            s.Do("ReservePanelGO.instance.GenerateButtonsList()");
            slot = ReservePanelGO.instance.GetComponentsInChildren<DeploySlotGO>().First();
            slot.transfer_button.onClick.Invoke();
            o.WriteLine("transfer panel " + ReservePanelGO.instance.transferPanel.activeSelf + " entries " + string.Join(",", ReservePanelGO.instance.transferPanel.GetComponentsInChildren<UnityEngine.UI.Button>(true).Select(b2 => b2.name)));
            ReservePanelGO.instance.transferPanel.transform.Find("Player3").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            o.WriteLine("p3 units " + string.Join(",", GameData.GetInstance().listOfPlayers[2].ListOfUnits.Where(u => u.IsReserve).Select(u => u.Name + " " + u.OwnerName)) + " mine " + me.ListOfUnits.Count(u => u.IsReserve));
            s.Do("OrderOfBattleGO.instance.ManageOOB()");
            var oob = OrderOfBattleGO.instance.GetComponentsInChildren<OOBSlot>();
            o.WriteLine("oob open " + OrderOfBattleGO.instance.OOBPanel.activeSelf + " slots " + string.Join(",", oob.Select(x => x.unit.Name)));
            oob.First(x => x.unit.Name == "Medium tank").slot_button.onClick.Invoke();
            s.Do("frames 2");
            o.WriteLine("selected " + MapGO.selectedUnitGO?.unit.Name);
            } finally { Console.SetOut(old); o.WriteLine(string.Join("\n", w.ToString().Split('\n').Where(l => l.StartsWith("[Exc") || l.StartsWith("   at")).Take(30))); }
        }
    }
}
