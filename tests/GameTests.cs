using System;
using System.IO;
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
    public class GameTests : IDisposable
    {
        const string T = "GameData.GetInstance().map.TilesTable";

        // The game's console (Debug.Log, the engine's exceptions) during the test.
        static readonly StringWriter Log = new StringWriter();
        readonly TextWriter _console = Console.Out;
        public GameTests() { Log.GetStringBuilder().Clear(); Console.SetOut(Log); }
        public void Dispose() => Console.SetOut(_console);
        static string[] Exceptions => Log.ToString().Split('\n').Where(l => l.StartsWith("[Exception]")).ToArray();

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
            Assert.True(Tile(7, 4).isInFogOfWar);
            var bordered = MapGO.instance.GetComponentsInChildren<TileGO>(true).Where(t => t.lineRenderer.enabled).ToList();
            Assert.NotEmpty(bordered);
            Assert.All(bordered, t => Assert.Contains(t.tile.neighbours.Take(t.tile.amountOfNeighbours), n => n.terrainOwner != null && n.terrainOwner != t.tile.terrainOwner));
            Assert.False(MapGO.instance.startScenario_Panel.activeSelf);
            Assert.Equal("Player1", Turns.currPlayer.Name);
        }

        static void Click(Steps s, TileGO tile) { MapGO.clickedTile = tile; }

        /// <summary>Ends the human's turn (answering the end-of-turn question) and lets the computer play until the turn comes back.</summary>
        public static void EndTurnAndLetTheComputerPlay(Steps s)
        {
            var human = Turns.currPlayer;
            s.Do("Turns.ButtonNextTurn()");
            if (StaticClass.activeConfirmationWindow != null)
                s.Do("StaticClass.activeConfirmationWindow.GetComponent(ConfirmationWindowGO).yes_button.onClick.Invoke()");
            for (int i = 0; i < 120 && (Turns.currPlayer != human || AI.isPlaying); i++) s.Do("wait 0.5");
            Assert.True(human == Turns.currPlayer && !AI.isPlaying, "turn " + GameData.GetInstance().map.turnCount + " " + Turns.currPlayer.Name + " ai " + AI.isPlaying + " confirm " + (StaticClass.activeConfirmationWindow != null) + "\n" + string.Join("\n", Log.ToString().Split('\n').TakeLast(60)));
        }

        [Fact]
        public void MoveSpendsMovementAndFuelLiftsTheFogAndUndoTakesItBack()
        {
            var s = NewGame();
            var tank = Tile(4, 4).groundUnitGO;
            s.Do(T + "[4,4].tileGO.groundUnitGO.SelectUnit(true)");
            Assert.Same(tank, MapGO.selectedUnitGO);
            Assert.Contains(Tile(5, 4), tank.listOfpotentialTiles);
            Assert.DoesNotContain(Tile(7, 4), tank.listOfpotentialTiles);
            int mp = tank.unit.CurrMP, fuel = tank.unit.CurrAutonomy;
            Assert.True(Tile(7, 4).isInFogOfWar);

            s.Do("MapGO.clickedTile = " + T + "[5,4].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 1");
            Assert.Same(tank, Tile(5, 4).groundUnitGO);
            Assert.Null(Tile(4, 4).groundUnitGO);
            Assert.True(tank.unit.CurrMP < mp);
            Assert.True(tank.unit.CurrAutonomy < fuel);
            Assert.False(Tile(7, 4).isInFogOfWar);

            s.Do("UIManager.instance.Undo()");
            Assert.Same(tank, Tile(4, 4).groundUnitGO);
            Assert.Null(Tile(5, 4).groundUnitGO);
            Assert.Equal(mp, tank.unit.CurrMP);
            Assert.Equal(fuel, tank.unit.CurrAutonomy);
            Assert.True(Tile(7, 4).isInFogOfWar);
        }

        [Fact]
        public void FighterAttackDealsItsPotentialDamageTakesRetaliationAndGainsExperience()
        {
            var s = NewGame();
            var fighter = Tile(0, 7).airUnitGO;
            var enemy = Tile(11, 7).airUnitGO;
            s.Do(T + "[0,7].tileGO.airUnitGO.SelectUnit(true)");
            s.Do("MapGO.clickedTile = " + T + "[10,6].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 3");
            s.Do(T + "[10,6].tileGO.airUnitGO.SelectUnit(true)");
            Assert.Contains(Tile(11, 7).gameObject, MapGO.listOfTargetedUnit);
            int hp = fighter.unit.CurrHP, enemyHp = enemy.unit.CurrHP, ammo = fighter.unit.CurrAmmo;

            s.Do("MapGO.clickedTile = " + T + "[11,7].tileGO");
            s.Do("MapGO.selectedUnitGO.targetedUnitGO = " + T + "[11,7].tileGO.airUnitGO");
            s.Do("MapGO.selectedUnitGO.AttackUnit(true, true, false)");
            s.Do("wait 1");
            Assert.True(fighter.unit.FinalDamage > 0);
            Assert.Equal(enemyHp - fighter.unit.FinalDamage, enemy.unit.CurrHP);
            Assert.True(fighter.unit.CurrHP < hp);
            Assert.True(fighter.unit.XP > 0);
            Assert.Equal(ammo - 1, fighter.unit.CurrAmmo);
            Assert.True(fighter.unit.HasAttacked);
        }

        [Fact]
        public void BoughtUnitIsPaidGoesToTheReserveAndIsDeployedOnAnOwnTileNextTurn()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            int money = me.MoneyAmount, manpower = me.GetAvailableManpower();
            s.Do("UIManager.instance.OpenStorePanel()");
            Assert.True(StoreGO.instance.gameObject.activeSelf);
            var slot = StoreGO.instance.GetComponentsInChildren<UnitStoreSlotGO>().First(x => x.unit.Name == "Light infantry");
            StoreGO.instance.AddToBasket(slot.unit);
            s.Do("StoreGO.instance.BuyAll()");
            var bought = me.ListOfUnits.Last(u => u.Name == "Light infantry");
            Assert.True(bought.IsReserve);
            Assert.Equal(money - bought.Cost, me.MoneyAmount);
            Assert.Equal(manpower - bought.manpowerCost, me.GetAvailableManpower());
            Assert.False(StoreGO.instance.gameObject.activeSelf);

            EndTurnAndLetTheComputerPlay(s);
            Assert.Equal(0, bought.TurnToProduce);
            s.Do("ReservePanelGO.instance.ManageReserveMenu()");
            var deploySlot = ReservePanelGO.instance.GetComponentsInChildren<DeploySlotGO>().First(d => d.unit == bought);
            deploySlot.slot_button.onClick.Invoke();
            Assert.Same(bought, ReservePanelGO.selectedUnit);
            Assert.NotEmpty(MapGO.listOfSpawnableTiles);
            Assert.All(MapGO.listOfSpawnableTiles, t => Assert.Same(me, t.tile.terrainOwner));
            var spot = MapGO.listOfSpawnableTiles.First(t => t.groundUnitGO == null);
            Assert.DoesNotContain(Tile(8, 4), MapGO.listOfSpawnableTiles);
            MapGO.clickedTile = spot;
            spot.SpawnUnit(true, true, true);
            Assert.False(bought.IsReserve);
            Assert.Same(bought, spot.groundUnitGO.unit);
        }

        [Fact]
        public void EndTurnPaysIncomeAndTheComputerPlaysWholeTurnsAndHandsBack()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            var ai = GameData.GetInstance().listOfPlayers[1];
            string Places() => string.Join(";", ai.ListOfUnits.Select(u => u.IsReserve ? "reserve" : u.unitGO.tileGO.name));
            var before = Places();
            int aiUnits = ai.ListOfUnits.Count, money = me.MoneyAmount;
            for (int turn = 2; turn <= 4; turn++)
            {
                EndTurnAndLetTheComputerPlay(s);
                Assert.Equal(turn, GameData.GetInstance().map.turnCount);
            }
            Assert.True(me.MoneyAmount > money);
            Assert.NotEqual(before, Places());
            Assert.Empty(Exceptions);
        }
    }
}
