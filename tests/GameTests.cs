/*
 * Plays the game end to end as xUnit facts: every fact begins from Play.Start, usually through
 * NewGame, which opens a quick game with Player1 human and first. The facts then drive the game
 * through Steps.Do expression strings or by calling the game's objects directly, and assert on the
 * shared state in GameData.GetInstance(), MapGO, Turns and the UI singletons. Helpers such as
 * Move, AttackWithTheSelectedUnit, Place, BuyAndDeploy and EndTurnAndLetTheComputerPlay chain into
 * multi-turn scenarios. Console output goes into one static StringWriter that is cleared per test;
 * Exceptions scans it for "[Exception]" lines and failure messages quote it. Player settings
 * persist between tests, so NewGame sets upkeep explicitly and one fact restores historical focus
 * in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine.StandIn;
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
        /// <summary>
        /// Prefix of the expression strings handed to Steps.Do. For example, T +
        /// "[4,4].tileGO.groundUnitGO.SelectUnit(true)" becomes
        /// "GameData.GetInstance().map.TilesTable[4,4].tileGO.groundUnitGO.SelectUnit(true)". The
        /// first index is x and the second is y, as in the Tile helper.
        /// </summary>
        const string T = "GameData.GetInstance().map.TilesTable";

        // The game's console (Debug.Log, the engine's exceptions) during the test.
        static readonly StringWriter Log = new StringWriter();
        /// <summary>
        /// The writer that was Console.Out when this test instance was built; Dispose puts it back
        /// so output after the test no longer lands in the shared Log.
        /// </summary>
        readonly TextWriter _console = Console.Out;
        /// <summary>
        /// xUnit builds a new instance for every fact, so this runs before each test. It empties
        /// the static Log, which outlives instances, before redirecting Console, so Exceptions and
        /// the failure messages see only the current test's output.
        /// </summary>
        public GameTests() { Log.GetStringBuilder().Clear(); Console.SetOut(Log); }
        /// <summary>
        /// Restores the console after each fact; without it, Console.Out would stay pointed at Log
        /// for whatever runs next.
        /// </summary>
        public void Dispose() => Console.SetOut(_console);
        /// <summary>
        /// Splits the captured text on '\n' and keeps the lines that begin with "[Exception]".
        /// Facts assert that the array is empty and pass the whole log as the failure message, so a
        /// failure shows where the exception came from.
        /// </summary>
        static string[] Exceptions => Log.ToString().Split('\n').Where(l => l.StartsWith("[Exception]")).ToArray();

        /// <summary>
        /// The quick game panel, the first shipped map, Player1 human and first, Start. Given actions, the loaded map
        /// holds an event with them as the map editor stores it, that fires on turn 2.
        /// </summary>
        public static Steps NewGame(int map = 0, bool bothHuman = false, params EventAction[] turnTwoEvent)
        {
            // Every later step of the game goes through this Steps object, which NewGame returns
            // to the caller.
            var s = Play.Start();
            // The default settings' upkeep, whatever an earlier test left in the settings.
            s.Do("PlayerSettings.GetInstance().Upkeep = true");
            // The panel is opened first because MapChoice and the player fields set below act on
            // the quick game's selection. The waits follow the panel and the map choice before the
            // players are edited.
            s.Do("MainMenu.OpenQuickGamePanel()");
            s.Do("wait 0.5");
            // The map index is written into the expression text. Facts that need a third player
            // (Player3, allied to Player1) pass map 1; all others use map 0, whose tile
            // coordinates the facts hard-code.
            s.Do("TwoPlayers.MapChoice(MainMenu.listOfAllMapsQuickGame[" + map + "])");
            s.Do("wait 0.5");
            // Only player 0 is forced human. Unless bothHuman is set, player 1 keeps the map's own
            // setting, which the facts that wait for the computer rely on.
            s.Do("GameData.GetInstance().listOfPlayers[0].IsComputer = false");
            if (bothHuman) s.Do("GameData.GetInstance().listOfPlayers[1].IsComputer = false");
            // Makes Player1 the current player once the game starts; QuickGameBuildsTheMap checks
            // that Turns.currPlayer is Player1.
            s.Do("GameData.GetInstance().listOfPlayers[0].IsPlayingFirst = true");
            // The event is built after MapChoice, because it reads GameData.GetInstance().map,
            // which is the chosen map. It is added before Start2PlayersGame, so the started game
            // holds it. With no actions, the map's events are left as they are.
            if (turnTwoEvent.Length > 0)
            {
                // GetNewEventID is asked of the map that will hold the event, so the ID comes from
                // that map's own list.
                var evt = new Event(GameData.GetInstance().map.GetNewEventID()) { Name = "Turn 2" };
                // TURN_COUNT with CheckTurnCount 2 makes the event fire when turnCount reaches 2.
                // The facts see its effects after one EndTurnAndLetTheComputerPlay.
                evt.SetCheckType(CheckTypes.TURN_COUNT);
                evt.CheckTurnCount = 2;
                evt.EventActions.AddRange(turnTwoEvent);
                // IsEventReady(true) is asserted so that an action list the game would reject
                // fails here, rather than as an event that silently never fires.
                Assert.True(evt.IsEventReady(true));
                GameData.GetInstance().map.Events.Add(evt);
            }
            // After starting the game and a wait step, StartScenario dismisses the start panel;
            // QuickGameBuildsTheMap asserts that startScenario_Panel is inactive.
            s.Do("TwoPlayers.Start2PlayersGame(true)");
            s.Do("wait 1");
            s.Do("MapGO.instance.StartScenario()");
            return s;
        }

        /// <summary>
        /// Reads the TileGO directly instead of going through a step. On map 0 the facts use (4,4)
        /// for our tank, (6,4) for the bridge, (7,4) for the enemy tank, (0,7) for our fighter's
        /// airport and (11,7) for the enemy fighter.
        /// </summary>
        static TileGO Tile(int x, int y) => GameData.GetInstance().map.TilesTable[x, y].tileGO;

        /// <summary>The selected unit attacks the unit in the given slot of tile (x, y), as a click on its target does.</summary>
        static void AttackWithTheSelectedUnit(Steps s, int x, int y, string slot)
        {
            // Both fields are assigned before AttackUnit, which is called with no target argument.
            // The slot text must be a TileGO field name, "groundUnitGO" or "airUnitGO", because it
            // is concatenated into the expression. The caller must have selected the attacker with
            // SelectUnit first.
            s.Do("MapGO.clickedTile = " + T + "[" + x + "," + y + "].tileGO");
            s.Do("MapGO.selectedUnitGO.targetedUnitGO = " + T + "[" + x + "," + y + "].tileGO." + slot);
            s.Do("MapGO.selectedUnitGO.AttackUnit(true, true, false)");
        }

        [Fact]
        public void QuickGameBuildsTheMap()
        {
            // Map 0, one human, one computer, turn 1, with nothing played yet.
            var s = NewGame();
            var map = GameData.GetInstance().map;
            Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // GetComponentsInChildren(true) also counts inactive objects, so every cell of the
            // SizeX by SizeY table must have a TileGO under MapGO, visible or not.
            Assert.Equal(map.SizeX * map.SizeY, MapGO.instance.GetComponentsInChildren<TileGO>(true).Length);
            // Reserve units have no tile and are skipped. Every fielded unit's GO must sit in the
            // ground or air slot of its own tileGO; the unit's Name is the failure message.
            foreach (var player in GameData.GetInstance().listOfPlayers)
                foreach (var unit in player.ListOfUnits.Where(u => !u.IsReserve))
                    Assert.True(unit.unitGO.tileGO.groundUnitGO == unit.unitGO || unit.unitGO.tileGO.airUnitGO == unit.unitGO, unit.Name);
            // Map 0 has 12 victory-point tiles, and the next check requires each to have an owner
            // from the start.
            Assert.Equal(12, MapGO.listOfAllVps.Count);
            Assert.All(MapGO.listOfAllVps, vp => Assert.NotNull(vp.tile.ownerPlayer));
            // Fog checks: (4,4), where our tank stands, is visible, while (7,4), on the enemy
            // side, is fogged. The move fact relies on the same two tiles.
            Assert.False(Tile(4, 4).isInFogOfWar);
            Assert.True(Tile(7, 4).isInFogOfWar);
            // An enabled lineRenderer marks a border tile. Each such tile must have, among the
            // first amountOfNeighbours entries of neighbours, one tile whose terrainOwner is set
            // and differs from its own.
            var bordered = MapGO.instance.GetComponentsInChildren<TileGO>(true).Where(t => t.lineRenderer.enabled).ToList();
            Assert.NotEmpty(bordered);
            Assert.All(bordered, t => Assert.Contains(t.tile.neighbours.Take(t.tile.amountOfNeighbours), n => n.terrainOwner != null && n.terrainOwner != t.tile.terrainOwner));
            Assert.False(MapGO.instance.startScenario_Panel.activeSelf);
            Assert.Equal("Player1", Turns.currPlayer.Name);
        }

        /// <summary>Ends the human's turn (answering the end-of-turn question) and lets the computer play until the turn comes back.</summary>
        public static void EndTurnAndLetTheComputerPlay(Steps s)
        {
            // The player whose turn is ending. The loop below waits until this same player is
            // current again.
            var human = Turns.currPlayer;
            // ButtonNextTurn may open a confirmation window; when one is open it is answered yes
            // so the turn actually ends.
            s.Do("Turns.ButtonNextTurn()");
            if (StaticClass.activeConfirmationWindow != null)
                Yes(s);
            // Runs at most 120 wait steps of 0.5 each. It stops as soon as the human is current
            // again and AI.isPlaying is false; both are required, since the player can change back
            // before the computer's processing ends. With two humans the turn never comes back to
            // the same player here, which is why the hot-seat facts use EndHumanTurn.
            for (int i = 0; i < 120 && (Turns.currPlayer != human || AI.isPlaying); i++) s.Do("wait 0.5");
            // On a timeout the message gives the turn number, the current player, the AI flag,
            // whether a confirmation window is open, and the last 60 log lines, enough to see
            // where the computer's turn stalled.
            Assert.True(human == Turns.currPlayer && !AI.isPlaying, "turn " + GameData.GetInstance().map.turnCount + " " + Turns.currPlayer.Name + " ai " + AI.isPlaying + " confirm " + (StaticClass.activeConfirmationWindow != null) + "\n" + string.Join("\n", Log.ToString().Split('\n').TakeLast(60)));
        }

        [Fact]
        public void MoveSpendsMovementAndFuelLiftsTheFogAndUndoTakesItBack()
        {
            var s = NewGame();
            // The tank stays this same UnitGO object after it moves, so the checks can follow it
            // from tile to tile by reference.
            var tank = Tile(4, 4).groundUnitGO;
            // SelectUnit(true) fills listOfpotentialTiles; the reach assertions below read that
            // list.
            s.Do(T + "[4,4].tileGO.groundUnitGO.SelectUnit(true)");
            Assert.Same(tank, MapGO.selectedUnitGO);
            Assert.Contains(Tile(5, 4), tank.listOfpotentialTiles);
            Assert.Contains(Tile(6, 4), tank.listOfpotentialTiles); // the intact bridge
            // MP and fuel are recorded before the move, because undo must restore exactly these
            // values.
            int mp = tank.unit.CurrMP, fuel = tank.unit.CurrAutonomy;
            Assert.True(Tile(7, 4).isInFogOfWar);

            // Setting clickedTile and then calling MoveUnitToTile is what a click on a reachable
            // tile does. The wait step comes before the assertions that read the unit's new tile.
            s.Do("MapGO.clickedTile = " + T + "[5,4].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 1");
            Assert.Same(tank, Tile(5, 4).groundUnitGO);
            Assert.Null(Tile(4, 4).groundUnitGO);
            // Moving one tile spends both MP and autonomy, and the tank's sight from (5,4) reaches
            // (7,4), so the fog there lifts.
            Assert.True(tank.unit.CurrMP < mp);
            Assert.True(tank.unit.CurrAutonomy < fuel);
            Assert.False(Tile(7, 4).isInFogOfWar);

            // Undo must reverse all four effects: position, MP, fuel and fog. The assertions check
            // each one against the recorded values.
            s.Do("UIManager.instance.Undo()");
            Assert.Same(tank, Tile(4, 4).groundUnitGO);
            Assert.Null(Tile(5, 4).groundUnitGO);
            Assert.Equal(mp, tank.unit.CurrMP);
            Assert.Equal(fuel, tank.unit.CurrAutonomy);
            Assert.True(Tile(7, 4).isInFogOfWar);
        }

        /// <summary>Selects our ground unit on tile (x, y) and moves it to tile (toX, toY).</summary>
        static void Move(Steps s, int x, int y, int toX, int toY)
        {
            // The unit must be a ground unit of the current player on (x, y), and the destination
            // must be in its reach. Otherwise nothing moves, which is what
            // AUnitMovesOnlyWithinItsReach relies on.
            s.Do(T + "[" + x + "," + y + "].tileGO.groundUnitGO.SelectUnit(true)");
            s.Do("MapGO.clickedTile = " + T + "[" + toX + "," + toY + "].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            // A longer wait than the single moves in other facts use, since callers assert on the
            // destination right after.
            s.Do("wait 2");
        }

        /// <summary>Our fighter flies next to the enemy fighter and attacks it.</summary>
        static (UnitGO fighter, UnitGO enemy) FighterAttacksTheEnemyFighter(Steps s)
        {
            // Both UnitGOs are taken before the move and returned. The same objects travel with
            // their units, so the caller can check HP, XP and ammo on them afterwards.
            var fighter = Tile(0, 7).airUnitGO;
            var enemy = Tile(11, 7).airUnitGO;
            s.Do(T + "[0,7].tileGO.airUnitGO.SelectUnit(true)");
            // (10,6) is next to the enemy fighter at (11,7). The assertion after reselecting
            // confirms that the target is then in attack range.
            s.Do("MapGO.clickedTile = " + T + "[10,6].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 3");
            // The fighter is selected again on its new tile so that listOfTargetedUnit is filled
            // from there; the attack needs it.
            s.Do(T + "[10,6].tileGO.airUnitGO.SelectUnit(true)");
            Assert.Contains(Tile(11, 7).gameObject, MapGO.listOfTargetedUnit);
            AttackWithTheSelectedUnit(s, 11, 7, "airUnitGO");
            s.Do("wait 1");
            return (fighter, enemy);
        }

        [Fact]
        public void FighterAttackDealsItsPotentialDamageTakesRetaliationAndGainsExperience()
        {
            var s = NewGame();
            // HP and ammo are read through the tiles before the helper moves the fighter, because
            // the helper captures the UnitGOs itself.
            int hp = Tile(0, 7).airUnitGO.unit.CurrHP, enemyHp = Tile(11, 7).airUnitGO.unit.CurrHP, ammo = Tile(0, 7).airUnitGO.unit.CurrAmmo;
            var (fighter, enemy) = FighterAttacksTheEnemyFighter(s);
            // FinalDamage on the attacker is the damage it dealt. The enemy's HP must drop by
            // exactly that amount: for example, 10 HP minus FinalDamage 3 must leave 7.
            Assert.True(fighter.unit.FinalDamage > 0);
            Assert.Equal(enemyHp - fighter.unit.FinalDamage, enemy.unit.CurrHP);
            // The attack also costs the attacker HP through the retaliation, earns it XP, spends
            // exactly one round of ammunition and marks it as having attacked.
            Assert.True(fighter.unit.CurrHP < hp);
            Assert.True(fighter.unit.XP > 0);
            Assert.Equal(ammo - 1, fighter.unit.CurrAmmo);
            Assert.True(fighter.unit.HasAttacked);

            // A warship fires at an enemy ship: our destroyer sails next to the enemy destroyer.
            var destroyer = Tile(2, 0).groundUnitGO;
            // Ships use the ground slot, so the enemy destroyer's HP is read from groundUnitGO at
            // (9,0).
            int shipHp = Tile(9, 0).groundUnitGO.unit.CurrHP;
            // Our destroyer sails from (2,0) to (8,0), next to the enemy ship. It is then
            // reselected so that its targets are computed from there.
            Move(s, 2, 0, 8, 0);
            s.Do(T + "[8,0].tileGO.groundUnitGO.SelectUnit(true)");
            Assert.Contains(Tile(9, 0).gameObject, MapGO.listOfTargetedUnit);
            AttackWithTheSelectedUnit(s, 9, 0, "groundUnitGO");
            s.Do("wait 1");
            // Same exact-damage rule as for the fighter: the enemy ship's HP drops by the
            // destroyer's FinalDamage.
            Assert.True(destroyer.unit.FinalDamage > 0);
            Assert.Equal(shipHp - destroyer.unit.FinalDamage, Tile(9, 0).groundUnitGO.unit.CurrHP);
        }

        [Fact]
        public void AUnitHitInCombatLosesMorale()
        {
            var s = NewGame();
            // The enemy tank's morale is read after it is captured here, just before the attack.
            var enemy = Tile(7, 4).groundUnitGO;
            // Test setting: our tank reached the bridge in an earlier turn, facing the enemy tank.
            Place(Tile(4, 4).groundUnitGO, Tile(6, 4));
            // The tank was put on the bridge with Place, which spends no MP, so it can still
            // attack this turn.
            int morale = enemy.unit.Morale;
            s.Do(T + "[6,4].tileGO.groundUnitGO.SelectUnit(true)");
            AttackWithTheSelectedUnit(s, 7, 4, "groundUnitGO");
            s.Do("wait 1");
            // The enemy must survive, or a morale comparison on a dead unit would mean nothing;
            // the message shows both values.
            Assert.False(enemy.unit.IsDead);
            Assert.True(enemy.unit.Morale < morale, enemy.unit.Morale + " after " + morale);
        }

        [Fact]
        public void ResupplyRestoresHitPointsAmmunitionAndFuelForMoney()
        {
            var s = NewGame();
            // The human who pays for the resupply; its MoneyAmount is compared after each action.
            var me = Turns.currPlayer;
            var tank = Tile(4, 4).groundUnitGO;
            // Test setting: the tank comes out of an earlier fight worn and short of shells.
            tank.unit.CurrHP = tank.unit.MaxHP / 2;
            // The tank is left with half its MaxHP and 2 rounds, so both resupply actions have
            // something to restore.
            tank.unit.CurrAmmo = 2;
            s.Do(T + "[4,4].tileGO.groundUnitGO.SelectUnit(true)");
            // The move to (5,4) spends fuel, so that fuel below MaxAutonomy can be asserted and
            // then restored.
            s.Do("MapGO.clickedTile = " + T + "[5,4].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 1");
            // The tank is selected again on its new tile, because the UIManager resupply actions
            // act on the selected unit.
            s.Do(T + "[5,4].tileGO.groundUnitGO.SelectUnit(true)");
            int hp = tank.unit.CurrHP, ammo = tank.unit.CurrAmmo, fuel = tank.unit.CurrAutonomy, money = me.MoneyAmount;
            Assert.True(fuel < tank.unit.MaxAutonomy);
            // The amount and cost are read before the action, so the results can be compared
            // exactly. For example, with 40 HP, 20 healable and a cost of 60, the result must be
            // 60 HP and 60 less money.
            int heal = tank.unit.GetHealableHP(), hpCost = tank.unit.GetResupplyHPCost();
            Assert.True(heal > 0 && hpCost > 0);
            s.Do("UIManager.instance.ResupplyHP()");
            Assert.Equal(hp + heal, tank.unit.CurrHP);
            Assert.Equal(money - hpCost, me.MoneyAmount);
            // Resupplying HP leaves the tank with no movement points for the rest of the turn.
            Assert.Equal(0, tank.unit.CurrMP);

            // Money is read again, because the HP resupply has already spent part of it.
            money = me.MoneyAmount;
            int supplyCost = tank.unit.GetResupplyAmmoAndFuelCost();
            s.Do("UIManager.instance.ResupplyAmmoAndFuel()");
            // Ammunition and fuel both go back to their maximums for one combined cost.
            Assert.Equal(tank.unit.MaxAmmo, tank.unit.CurrAmmo);
            Assert.Equal(tank.unit.MaxAutonomy, tank.unit.CurrAutonomy);
            Assert.Equal(money - supplyCost, me.MoneyAmount);
        }

        [Fact]
        public void BoughtUnitIsPaidGoesToTheReserveAndIsDeployedOnAnOwnTileNextTurn()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            // Manpower is compared as well as money, since buying spends both.
            int money = me.MoneyAmount, manpower = me.GetAvailableManpower();
            s.Do("UIManager.instance.OpenStorePanel()");
            Assert.True(StoreGO.instance.gameObject.activeSelf);
            // The null-conditional unit?.Name skips store slots that have no unit.
            var slot = StoreGO.instance.GetComponentsInChildren<UnitStoreSlotGO>().First(x => x.unit?.Name == "Light infantry");
            // The slot's buy button only adds the unit to the basket. The store's own buy button
            // below pays for the basket.
            slot.buy_button.onClick.Invoke();
            Assert.Single(StoreGO.instance.basketList);
            s.Do("StoreGO.instance.buy_button.onClick.Invoke()");
            // Last is used because the player may already own light infantry; the newly bought one
            // is the last of that name in ListOfUnits.
            var bought = me.ListOfUnits.Last(u => u.Name == "Light infantry");
            Assert.True(bought.IsReserve);
            // The price and the manpower are taken exactly from the unit's Cost and manpowerCost,
            // and a completed purchase closes the store.
            Assert.Equal(money - bought.Cost, me.MoneyAmount);
            Assert.Equal(manpower - bought.manpowerCost, me.GetAvailableManpower());
            Assert.False(StoreGO.instance.gameObject.activeSelf);

            // TurnToProduce counts down at the turn changes. Up to 3 end turns are played until it
            // reaches 0, and then it must be exactly 0.
            Assert.True(bought.TurnToProduce > 0);
            for (int turn = 0; turn < 3 && bought.TurnToProduce > 0; turn++) EndTurnAndLetTheComputerPlay(s);
            Assert.Equal(0, bought.TurnToProduce);
            s.Do("ReservePanelGO.instance.ManageReserveMenu()");
            // Clicking the unit's deploy slot selects it and fills MapGO.listOfSpawnableTiles.
            var deploySlot = ReservePanelGO.instance.GetComponentsInChildren<DeploySlotGO>().First(d => d.unit == bought);
            deploySlot.slot_button.onClick.Invoke();
            Assert.Same(bought, ReservePanelGO.selectedUnit);
            Assert.NotEmpty(MapGO.listOfSpawnableTiles);
            // Every spawnable tile must be owned by the player, and (8,4), on the enemy side, must
            // not be among them.
            Assert.All(MapGO.listOfSpawnableTiles, t => Assert.Same(me, t.tile.terrainOwner));
            // The first spawnable tile with a free ground slot.
            var spot = MapGO.listOfSpawnableTiles.First(t => t.groundUnitGO == null);
            Assert.DoesNotContain(Tile(8, 4), MapGO.listOfSpawnableTiles);
            // A click on a spawnable tile is simulated by setting clickedTile and calling
            // SpawnUnit on that tile.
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
            // Describes every computer unit as "reserve" or the name of its tile. A changed string
            // after three turns shows that the computer moved or deployed something.
            string Places() => string.Join(";", ai.ListOfUnits.Select(u => u.IsReserve ? "reserve" : u.unitGO.tileGO.name));
            var before = Places();
            int money = me.MoneyAmount;
            // The date at turn 1 is the base for the date check in the loop.
            var date = GameData.GetInstance().map.Date;
            // Each EndTurnAndLetTheComputerPlay advances one turn, and the date moves 7 days per
            // turn: turn 2 is 7 days on and turn 4 is 21 days on.
            for (int turn = 2; turn <= 4; turn++)
            {
                EndTurnAndLetTheComputerPlay(s);
                Assert.Equal(turn, GameData.GetInstance().map.turnCount);
                Assert.Equal(date.AddDays(7 * (turn - 1)), GameData.GetInstance().map.Date);
            }
            // Over three turns the income must have outweighed any upkeep.
            Assert.True(me.MoneyAmount > money);
            Assert.NotEqual(before, Places());
            Assert.True(Exceptions.Length == 0, Log.ToString());
        }

        /// <summary>Where every unit stands, its HP, MP and fuel; every player's money; the turn and who plays.</summary>
        static string Snapshot()
        {
            var data = GameData.GetInstance();
            // A reserve unit gets the database's movement and fuel again when a game is loaded
            // (MapGO gives reserve units their reference stats), so only its HP is compared.
            var units = data.listOfPlayers.SelectMany(p => p.ListOfUnits.Select(u => p.Name + ":" + u.Name + "@" + (u.IsReserve ? "reserve hp" + u.CurrHP : u.unitGO.tileGO.name + " hp" + u.CurrHP + " mp" + u.CurrMP + " fuel" + u.CurrAutonomy)));
            // One line per player: name, country, money, and " playing" for the player whose turn
            // it is.
            var players = data.listOfPlayers.Select(p => p.Name + " " + p.Country + " $" + p.MoneyAmount + (p.IsPlaying ? " playing" : ""));
            // Victory-point ownership by tile name, so a load that hands a city to the wrong owner
            // changes the snapshot.
            var vps = MapGO.listOfAllVps.Select(t => t.name + "=" + t.tile.OwnerName);
            // The text keeps the order of listOfPlayers and ListOfUnits, so a load that reorders
            // units also makes the snapshots differ. The date string is formatted the same way on
            // both sides of the comparison.
            return "turn " + data.map.turnCount + " " + data.map.Date.ToShortDateString() + "\n" + string.Join("\n", players.Concat(units).Concat(vps));
        }

        [Fact]
        public void QuickSaveThenLoadGivesBackTheSameTilesUnitsPlayersAndTurn()
        {
            // A move and a whole computer turn come before the save, so the snapshot holds turn 2
            // and the computer's moves, not just the starting position.
            var s = NewGame();
            s.Do(T + "[4,4].tileGO.groundUnitGO.SelectUnit(true)");
            s.Do("MapGO.clickedTile = " + T + "[5,4].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 1");
            EndTurnAndLetTheComputerPlay(s);
            var saved = Snapshot();

            // QuickSave writes a file under Play.DataPath/Saves. The newest *.sav by LastWriteTime
            // is taken as the file it wrote.
            s.Do("UIManager.instance.QuickSave()");
            var file = new DirectoryInfo(Path.Combine(Play.DataPath, "Saves")).GetFiles("*.sav").OrderByDescending(f => f.LastWriteTime).First();
            // Another unit moves after the save so that the game differs from the snapshot;
            // otherwise the final comparison would pass without any load.
            s.Do(T + "[2,4].tileGO.groundUnitGO.SelectUnit(true)");
            s.Do("MapGO.clickedTile = " + T + "[3,4].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 1");
            Assert.NotEqual(saved, Snapshot());

            s.Do("InGameSaveLoadGO.OpenSaveLoadMenu()");
            Assert.True(UIManager.instance.saveLoad_Panel.activeSelf);
            // Evaluate returns the live menu object, and SetSaveChoice selects the quick save in
            // it.
            var menu = (InGameSaveLoadGO)s.Evaluate("InGameSaveLoadGO");
            menu.SetSaveChoice(file);
            // The load rebuilds the Game scene. The menu object found afterwards must be a new
            // one, not the menu captured before.
            s.Do("InGameSaveLoadGO.Load()");
            s.Do("wait 1");
            Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.NotSame(menu, s.Evaluate("InGameSaveLoadGO"));
            // The loaded game must give back the same snapshot text as before the save, with
            // Player1 to play and no exceptions logged.
            Assert.Equal(saved, Snapshot());
            Assert.Equal("Player1", Turns.currPlayer.Name);
            Assert.True(Exceptions.Length == 0, Log.ToString());
        }

        [Fact]
        public void DeleteWhileTypingANewNameKeepsTheSaveAndTheRenamedSaveLoads()
        {
            var s = NewGame();
            // The quick save made here is the file to rename, and the Delete key must not remove
            // it.
            s.Do("UIManager.instance.QuickSave()");
            var file = new DirectoryInfo(Path.Combine(Play.DataPath, "Saves")).GetFiles("*.sav").OrderByDescending(f => f.LastWriteTime).First();
            s.Do("InGameSaveLoadGO.OpenSaveLoadMenu()");
            var menu = (InGameSaveLoadGO)s.Evaluate("InGameSaveLoadGO");
            menu.SetSaveChoice(file);
            // The new name is put into the menu's input field, and Delete is pressed while it is
            // there. The save file must still exist afterwards, so the key acted on the text and
            // not on the save.
            s.Do("InGameSaveLoadGO.inputField.text = \"Renamed in game\" @InGameSaveLoadGO/inputField");
            s.Do("key Delete");
            Assert.True(File.Exists(file.FullName));
            // RenameSave gives the file the typed name, and Load then opens it;
            // MainMenu.selectedMap.Name must be the new name plus ".sav".
            s.Do("InGameSaveLoadGO.RenameSave()");
            s.Do("InGameSaveLoadGO.Load()");
            s.Do("wait 1");
            Assert.NotSame(menu, s.Evaluate("InGameSaveLoadGO"));
            Assert.Equal("Renamed in game.sav", MainMenu.selectedMap.Name);
        }

        static void EndHumanTurn(Steps s)
        {
            // In a hot-seat game the next player is human, so the turn never comes back by itself.
            // This helper only answers any confirmation and waits; the next player's end-turn
            // panel is left open for the caller.
            s.Do("Turns.ButtonNextTurn()");
            if (StaticClass.activeConfirmationWindow != null)
                Yes(s);
            s.Do("wait 2");
        }

        [Fact]
        public void HotSeatAsksEachHumanForHisPasswordAtTheStartOfHisTurn()
        {
            // Both players human, on map 0.
            var s = NewGame(bothHuman: true);
            var (first, second) = (GameData.GetInstance().listOfPlayers[0], GameData.GetInstance().listOfPlayers[1]);
            Assert.False(MapGO.IsAIOnly);

            // First hand-over: it is Player2's turn, the end-turn panel and the UI are open, and
            // the first password typed becomes that player's LocalPassword.
            EndHumanTurn(s);
            Assert.Same(second, Turns.currPlayer);
            Assert.True(Turns.instance.endTurn_Panel.activeSelf);
            Assert.True(UIManager.isUIOpen);
            s.Do("Turns.password_inputfield = \"beta\"");
            s.Do("Turns.CloseEndTurnPanel()");
            Assert.False(Turns.instance.endTurn_Panel.activeSelf);
            Assert.Equal("beta", second.LocalPassword);

            // Player1's first hand-over sets "alpha" the same way.
            EndHumanTurn(s);
            Assert.Same(first, Turns.currPlayer);
            s.Do("Turns.password_inputfield = \"alpha\"");
            s.Do("Turns.CloseEndTurnPanel()");
            Assert.Equal("alpha", first.LocalPassword);

            // Player2's second turn: the other player's password leaves the panel open, and only
            // "beta" closes it.
            EndHumanTurn(s);
            Assert.Same(second, Turns.currPlayer);
            s.Do("Turns.password_inputfield = \"alpha\"");
            s.Do("Turns.CloseEndTurnPanel()");
            Assert.True(Turns.instance.endTurn_Panel.activeSelf);
            s.Do("Turns.password_inputfield = \"beta\"");
            s.Do("Turns.CloseEndTurnPanel()");
            Assert.False(Turns.instance.endTurn_Panel.activeSelf);
            // The order P1, P2, P1, P2 has reached Player2's half of turn 2.
            Assert.Equal(2, GameData.GetInstance().map.turnCount);
        }

        [Fact]
        public void TheComputerPlaysOnAfterAHotSeatPlayerHandsHisSeatToIt()
        {
            // Map 1 with both Player1 and Player2 human; per the comment above, Player3 is played
            // by the computer.
            var s = NewGame(map: 1, bothHuman: true);
            var (first, second) = (GameData.GetInstance().listOfPlayers[0], GameData.GetInstance().listOfPlayers[1]);
            EndHumanTurn(s);
            Assert.Same(second, Turns.currPlayer);
            s.Do("Turns.password_inputfield = \"beta\"");
            s.Do("Turns.CloseEndTurnPanel()");
            // The second human hands his seat to the computer and ends the turn: the computer's Player3 plays next.
            s.Do("UIManager.instance.ManageDiplomacyPanel()");
            // The swap button in Player2's diplomacy slot hands that seat to the computer.
            // IsAIOnly must stay false, since Player1 is still human.
            DiplomacySlot("Player2").swapPlayerConfiguration_button.onClick.Invoke();
            Assert.True(second.IsComputer);
            Assert.False(MapGO.IsAIOnly);
            // Called again after the swap, before the turn is ended.
            s.Do("UIManager.instance.ManageDiplomacyPanel()");
            s.Do("Turns.ButtonNextTurn()");
            if (StaticClass.activeConfirmationWindow != null)
                Yes(s);
            // This cannot use EndTurnAndLetTheComputerPlay, which would wait for the player ending
            // the turn, here Player2, now a computer. It waits for Player1 instead, with the same
            // limit of 120 wait steps.
            for (int i = 0; i < 120 && (Turns.currPlayer != first || AI.isPlaying); i++) s.Do("wait 0.5");
            Assert.Same(first, Turns.currPlayer);
            Assert.Equal(2, GameData.GetInstance().map.turnCount);
            Assert.True(Exceptions.Length == 0, Log.ToString());
        }

        /// <summary>Test setting: puts a unit on another tile (a plane in its air slot), as a battle that went that way would have left it.</summary>
        static void Place(UnitGO unit, TileGO to)
        {
            // Type "Plane" decides the slot; every other type, ships included, uses the ground
            // slot.
            if (unit.unit.Type == "Plane")
            {
                // Both the GO-level slot and the tile data's slot are cleared and set, so the
                // scene and the Tile data agree on where the unit stands. The destination slot is
                // simply overwritten, so callers pick a tile whose slot is free or whose occupant
                // they have already moved.
                unit.tileGO.airUnitGO = null;
                unit.tileGO.tile.AirUnit = null;
                to.airUnitGO = unit;
                to.tile.AirUnit = unit.unit;
            }
            else
            {
                unit.tileGO.groundUnitGO = null;
                unit.tileGO.tile.GroundUnit = null;
                to.groundUnitGO = unit;
                to.tile.GroundUnit = unit.unit;
            }
            // No movement rule or MP cost applies. That lets a placed tank still attack this turn,
            // and lets units stand where a route could not reach in one move.
            unit.tileGO = to;
            // Only x and y are copied from the tile; z is set to -1.
            unit.transform.position = new UnityEngine.Vector3(to.transform.position.x, to.transform.position.y, -1);
            // Lifts the fog around the unit's new tile.
            unit.RemoveFogOfWarAroundUnit();
        }

        [Fact]
        public void TakingTheEnemyCityWinsTheCampaignBattleShowsTheStatisticsAndOpensTheNextScenario()
        {
            var s = Play.Start();
            // Country, front and year are chosen through the toggles before StartNewCampaign
            // starts the scenario.
            s.Do("MainMenu.OpenCampaignPanel()");
            s.Do("CampaignGO.SelectCountry_Toggle(\"Nazi Germany\")");
            s.Do("CampaignGO.SelectFront_Toggle(\"Western\")");
            s.Do("CampaignGO.SelectDate_Toggle(\"1940\")");
            s.Do("CampaignGO.StartNewCampaign(true)");
            s.Do("wait 1");
            s.Do("MapGO.instance.StartScenario()");
            Assert.True(GameData.GetInstance().map.IsCampaign);
            // NextMap is read now and must be non-empty; after the victory, the next scenario's
            // FileName is compared with it.
            var next = GameData.GetInstance().map.NextMap;
            Assert.False(string.IsNullOrEmpty(next));
            // The infantry is placed at (10,4), next to the enemy city at (11,4).
            var infantry = Tile(2, 4).groundUnitGO;
            Place(infantry, Tile(10, 4));

            // Entering the city hands it to Player1, and that capture ends the scenario with a
            // victory.
            s.Do(T + "[10,4].tileGO.groundUnitGO.SelectUnit(true)");
            s.Do("MapGO.clickedTile = " + T + "[11,4].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 2");
            Assert.Equal("Player1", Tile(11, 4).tile.OwnerName);
            Assert.True(MapGO.isOver);
            Assert.Equal(EndGameResults.VICTORY, UIManager.matchResult);
            Assert.True(UIManager.instance.end_Panel.activeSelf);
            // The end panel's text must equal the localized "txt-victory" string, so the test does
            // not depend on the language.
            Assert.Equal(LocalizationManager.Translate("txt-victory"), UIManager.instance.victoryDefeat_Text.text);
            Assert.True(UIManager.instance.nextScenarioChoice1_Button.gameObject.activeSelf);

            // The first next-scenario button loads NextMap. The game is no longer over, and the
            // human's core units are carried into it.
            s.Do("UIManager.instance.nextScenarioChoice1_Button.onClick.Invoke()");
            s.Do("wait 1");
            Assert.Equal(next, GameData.GetInstance().map.FileName);
            Assert.False(MapGO.isOver);
            Assert.Contains(Turns.humanPlayer.ListOfUnits, u => u.IsCoreUnit);
            Assert.True(Exceptions.Length == 0, Log.ToString());
        }

        [Fact]
        public void ResearchTakesAPointAndProgressesAtTheEndOfTheTurn()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            // At least one research point is required, because starting a research spends one.
            int points = me.NumberOfAvailableResearchPoints;
            Assert.True(points > 0);
            s.Do("TechTreeGO.instance.ManageTechTreePanel()");
            Assert.True(TechTreeGO.instance.gameObject.activeSelf);
            // The tank filter lists Medium tank among its slots.
            s.Do("TechTreeGO.instance.SelectFilter(\"FilterTank\")");
            var slots = TechTreeGO.instance.GetComponentsInChildren<ResearchUnitSlot>();
            Assert.Contains(slots, x => x.unit.Name == "Medium tank");
            // A click on Panther starts no research.
            slots.First(x => x.unit.Name == "Panther").button.onClick.Invoke();
            Assert.False(me.CurrentUnitsResearch.ContainsKey("Panther"));
            // A click on Heavy tank spends exactly one point and starts its progress at 0.
            slots.First(x => x.unit.Name == "Heavy tank").button.onClick.Invoke();
            Assert.Equal(points - 1, me.NumberOfAvailableResearchPoints);
            Assert.Equal(0f, me.CurrentUnitsResearch["Heavy tank"]);
            // Called again to leave the tech tree before the turn ends.
            s.Do("TechTreeGO.instance.ManageTechTreePanel()");

            EndTurnAndLetTheComputerPlay(s);
            // After a turn, the research has either made progress or is already finished and
            // listed among the researched units. TryGetValue covers both cases.
            Assert.True(me.CurrentUnitsResearch.TryGetValue("Heavy tank", out var progress) ? progress > 0 : me.ListOfUnitsResearched.Contains("Heavy tank"));
        }

        [Fact]
        public void PolicyIsAdoptedOnlyWithEnoughHighCommandPoints()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            s.Do("PoliciesGO.instance.OpenPoliciesPanel()");
            // Looks the Magnetic mines slot up again on each call rather than keeping it. Single
            // makes the test fail if the panel shows that policy twice.
            PolicySlotGO Slot() => PoliciesGO.instance.GetComponentsInChildren<PolicySlotGO>().Single(x => x.policy.Type == Policies.Type.Magnetic_mines);
            int cost = Slot().policy.HighCommandPointsCost;
            // The player starts short of the cost, so the first click must adopt nothing.
            Assert.True(me.HighCommandPoints < cost);
            Slot().button.onClick.Invoke();
            Assert.False(me.HasActivePolicy(Policies.Type.Magnetic_mines));
            s.Do("PoliciesGO.instance.ClosePoliciesPanel()");

            // Up to 8 turns are played until the points reach the cost, and then the points must
            // be at least the cost.
            for (int turn = 0; turn < 8 && me.HighCommandPoints < cost; turn++) EndTurnAndLetTheComputerPlay(s);
            int points = me.HighCommandPoints;
            Assert.True(points >= cost);
            s.Do("PoliciesGO.instance.OpenPoliciesPanel()");
            Slot().button.onClick.Invoke();
            Assert.True(me.HasActivePolicy(Policies.Type.Magnetic_mines));
            // Adopting spends exactly the cost: for example, 7 points with a cost of 5 leaves 2.
            Assert.Equal(points - cost, me.HighCommandPoints);
        }

        /// <summary>
        /// The diplomacy panel must be open. The first slot whose player has this Name is returned.
        /// </summary>
        static DiplomacySlotGO DiplomacySlot(string player) => DiplomacyGO.instance.GetComponentsInChildren<DiplomacySlotGO>().First(x => x.player.Name == player);

        /// <summary>
        /// Clicks yes on the active confirmation window. A window must be open, or the expression
        /// has no object to act on.
        /// </summary>
        static void Yes(Steps s) => s.Do("StaticClass.activeConfirmationWindow.GetComponent(ConfirmationWindowGO).yes_button.onClick.Invoke()");

        [Fact]
        public void PeaceIsBoughtWithATruceAndBreakingTheTruceForWarCostsBothIncomes()
        {
            var s = NewGame();
            var (me, enemy) = (Turns.currPlayer, GameData.GetInstance().listOfPlayers[1]);
            // The two players start at war.
            Assert.True(me.IsAtWarWith(enemy));
            s.Do("UIManager.instance.ManageDiplomacyPanel()");
            Assert.True(DiplomacyGO.instance.gameObject.activeSelf);
            int money = me.MoneyAmount, enemyMoney = enemy.MoneyAmount;
            // At war, the status button asks for confirmation, and yes buys peace.
            DiplomacySlot("Player2").status_button.onClick.Invoke();
            Yes(s);
            // The price is whatever the treasury lost, and the enemy must gain exactly that
            // amount.
            int price = money - me.MoneyAmount;
            Assert.True(price > 0);
            Assert.Equal(enemyMoney + price, enemy.MoneyAmount);
            Assert.False(me.IsAtWarWith(enemy));
            Assert.True(me.HasTruceWith(enemy));

            // Breaking the truce costs both players' turn incomes added together: for example, 300
            // and 250 cost 550.
            int cost = me.turnIncome + enemy.turnIncome;
            // Test setting: the treasury, emptied by the peace, has earned again what breaking the truce costs.
            me.MoneyAmount += cost;
            money = me.MoneyAmount;
            // At truce, the same status button, confirmed, declares war again and takes exactly
            // that cost.
            DiplomacySlot("Player2").status_button.onClick.Invoke();
            Yes(s);
            Assert.True(me.IsAtWarWith(enemy));
            Assert.Equal(money - cost, me.MoneyAmount);
        }

        [Fact]
        public void AnAllyReceivesMoneyAndAVictoryPointThroughTheTilesManager()
        {
            // Map 1, where Player3 is allied to Player1.
            var s = NewGame(map: 1);
            var (me, ally) = (Turns.currPlayer, GameData.GetInstance().listOfPlayers[2]);
            Assert.True(me.IsAlliedWith(ally));
            s.Do("UIManager.instance.ManageDiplomacyPanel()");
            int money = me.MoneyAmount, allyMoney = ally.MoneyAmount;
            // A transfer of 100 moves exactly 100 from the player to the ally.
            DiplomacySlot("Player3").sendMoney_inputfield.text = "100";
            DiplomacySlot("Player3").sendMoney_button.onClick.Invoke();
            Assert.Equal(money - 100, me.MoneyAmount);
            Assert.Equal(allyMoney + 100, ally.MoneyAmount);
            // A sum one more than the treasury is refused, and the player's money stays at its
            // earlier value less 100.
            DiplomacySlot("Player3").sendMoney_inputfield.text = (me.MoneyAmount + 1).ToString();
            DiplomacySlot("Player3").sendMoney_button.onClick.Invoke();
            Assert.Equal(money - 100, me.MoneyAmount);

            // This button opens the tiles manager; TilesManagerGO.isOpen must be true.
            s.Do("DiplomacyGO.instance.TransferVP_Button()");
            Assert.True(TilesManagerGO.isOpen);
            // The city at (0,4) must belong to the player before it is given away.
            var city = Tile(0, 4);
            Assert.Same(me, city.tile.ownerPlayer);
            // Clicking our own city and then Transfer hands it to the ally. Both ownerPlayer and
            // OwnerName change.
            TilesManagerGO.instance.ClickedOnTile(city);
            s.Do("TilesManagerGO.instance.Transfer_Button()");
            Assert.Same(ally, city.tile.ownerPlayer);
            Assert.Equal("Player3", city.tile.OwnerName);
            // A click on the enemy's city at (11,4) followed by Transfer leaves it with Player2.
            TilesManagerGO.instance.ClickedOnTile(Tile(11, 4));
            s.Do("TilesManagerGO.instance.Transfer_Button()");
            Assert.Equal("Player2", Tile(11, 4).tile.OwnerName);
        }

        static DeploySlotGO ReserveSlot(Steps s, Unit unit)
        {
            // ManageReserveMenu is only called while the panel is closed. The unit must be in the
            // reserve, or First finds no slot.
            if (!ReservePanelGO.instance.reservePanel.activeSelf) s.Do("ReservePanelGO.instance.ManageReserveMenu()");
            return ReservePanelGO.instance.GetComponentsInChildren<DeploySlotGO>().First(d => d.unit == unit);
        }

        [Fact]
        public void ReserveUnitIsUpgradedInTheStoreForThePriceDifference()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            // The player starts with exactly one reserve unit; Single fails otherwise.
            var garrison = me.ListOfUnits.Single(u => u.IsReserve);
            int money = me.MoneyAmount;
            // The reserve slot's upgrade button opens the store in upgrade mode.
            ReserveSlot(s, garrison).upgrade_button.onClick.Invoke();
            Assert.True(StoreGO.instance.gameObject.activeSelf);
            Assert.True(StoreGO.instance.upgradeMode);
            // The target slot is taken from the store's list; the two slots the store holds as
            // upgradeIntoUnit and upgradeFromUnit are excluded.
            var into = StoreGO.instance.GetComponentsInChildren<UnitStoreSlotGO>().First(x => x.unit?.Name == "Light infantry" && x != StoreGO.instance.upgradeIntoUnit && x != StoreGO.instance.upgradeFromUnit);
            // Upgrading costs only the difference: a unit of 120 upgraded from one of 80 costs 40.
            int price = into.unit.Cost - garrison.Cost;
            into.slot_button.onClick.Invoke();
            s.Do("StoreGO.instance.buy_button.onClick.Invoke()");
            // The same Unit object takes the new name and remains the player's only reserve unit.
            Assert.Equal("Light infantry", garrison.Name);
            Assert.Equal(money - price, me.MoneyAmount);
            Assert.Same(garrison, me.ListOfUnits.Single(u => u.IsReserve));
        }

        [Fact]
        public void RefittingAnAllysUnitForNothingPaysTheAllyNothing()
        {
            var s = NewGame(map: 1);
            var me = Turns.currPlayer;
            var ally = GameData.GetInstance().listOfPlayers[2];
            // A unit of the ally's country, bought in the store: it goes to the reserve.
            s.Do("UIManager.instance.OpenStorePanel()");
            // Sets the store's country filter dropdown to its second entry; the slot searched next
            // must show light infantry of the ally's country.
            s.Do("StoreGO.instance.filterCountry_Dropdown.value = 1");
            // AddToBasket takes the slot's unit directly, and BuyAll pays for it. The unit goes to
            // the buyer's reserve.
            StoreGO.instance.AddToBasket(StoreGO.instance.GetComponentsInChildren<UnitStoreSlotGO>().First(x => x.unit?.Name == "Light infantry" && x.unit.Country == ally.Country).unit);
            s.Do("StoreGO.instance.BuyAll()");
            s.Do("StoreGO.instance.CloseStorePanel()");
            s.Do("wait 1");
            // Exactly one reserve unit of the ally's country must exist after the purchase.
            var unit = me.ListOfUnits.Single(u => u.IsReserve && u.Country == ally.Country);
            int money = me.MoneyAmount, allyMoney = ally.MoneyAmount;
            // Refitted into the same unit, at no price.
            ReserveSlot(s, unit).upgrade_button.onClick.Invoke();
            // The target is the same unit name and country as the unit itself, so the refit has no
            // price difference.
            StoreGO.instance.GetComponentsInChildren<UnitStoreSlotGO>().First(x => x.unit?.Name == unit.Name && x.unit.Country == unit.Country && x != StoreGO.instance.upgradeIntoUnit && x != StoreGO.instance.upgradeFromUnit).slot_button.onClick.Invoke();
            s.Do("StoreGO.instance.buy_button.onClick.Invoke()");
            // Neither treasury changes: nothing is charged to the player and nothing is paid to
            // the ally.
            Assert.Equal(money, me.MoneyAmount);
            Assert.Equal(allyMoney, ally.MoneyAmount);
        }

        [Fact]
        public void DisbandingAnUnusedReserveUnitGivesItsWholePriceBack()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            // The player starts with exactly one reserve unit; this garrison is disbanded.
            var garrison = me.ListOfUnits.Single(u => u.IsReserve);
            int money = me.MoneyAmount, manpower = me.GetAvailableManpower(), count = me.ListOfUnits.Count;
            // The delete button removes the unit from ListOfUnits and refunds its whole Cost.
            // Available manpower must not go down.
            ReserveSlot(s, garrison).delete_button.onClick.Invoke();
            Assert.Equal(count - 1, me.ListOfUnits.Count);
            Assert.DoesNotContain(garrison, me.ListOfUnits);
            Assert.Equal(money + garrison.Cost, me.MoneyAmount);
            Assert.True(me.GetAvailableManpower() >= manpower);
        }

        [Fact]
        public void AReserveUnitIsTransferredToAnAllyOnly()
        {
            var s = NewGame(map: 1);
            var me = Turns.currPlayer;
            var ally = GameData.GetInstance().listOfPlayers[2];
            var garrison = me.ListOfUnits.Single(u => u.IsReserve);
            // The transfer button opens a panel with one button per player it can go to.
            ReserveSlot(s, garrison).transfer_button.onClick.Invoke();
            var choices = ReservePanelGO.instance.transferPanel.GetComponentsInChildren<UnityEngine.UI.Button>().Select(b => b.name).ToList();
            // The button names must be exactly ["Player3"]: the ally is offered and the enemy,
            // Player2, is not.
            Assert.Equal(new[] { "Player3" }, choices);
            // Clicking the button found by that name moves the unit into the ally's list and sets
            // its OwnerName.
            ReservePanelGO.instance.transferPanel.transform.Find("Player3").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.DoesNotContain(garrison, me.ListOfUnits);
            Assert.Contains(garrison, ally.ListOfUnits);
            Assert.Equal("Player3", garrison.OwnerName);
        }

        [Fact]
        public void OrderOfBattleListsTheFieldedUnitsAndSelectsOneOnTheMap()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            s.Do("OrderOfBattleGO.instance.ManageOOB()");
            Assert.True(OrderOfBattleGO.instance.OOBPanel.activeSelf);
            var slots = OrderOfBattleGO.instance.GetComponentsInChildren<OOBSlot>();
            // Both lists are sorted by name before the comparison, so the order of the slots does
            // not matter, but duplicate names must match in count.
            Assert.Equal(me.ListOfUnits.Where(u => !u.IsReserve).Select(u => u.Name).OrderBy(n => n), slots.Select(x => x.unit.Name).OrderBy(n => n));
            // Clicking the Medium tank's slot and running two frames selects the tank standing at
            // (4,4).
            slots.First(x => x.unit.Name == "Medium tank").slot_button.onClick.Invoke();
            s.Do("frames 2");
            Assert.Same(Tile(4, 4).groundUnitGO, MapGO.selectedUnitGO);
        }

        [Fact]
        public void StatisticsChartsHoldEveryPlayersValuesTurnByTurn()
        {
            var s = NewGame();
            // Three turns give every player at least three Stats entries for the line graph.
            for (int turn = 0; turn < 3; turn++) EndTurnAndLetTheComputerPlay(s);
            var players = GameData.GetInstance().listOfPlayers.ToList();
            s.Do("GraphPanelGO.instance.ManageGraphPanel()");
            Assert.True(GraphPanelGO.instance.graphPanel.activeSelf);
            var bars = GraphPanelGO.instance.canvasBarChart.DataSource;
            // The bar chart has one category per player, and each player's value under "All" is
            // its TotalUnitsDestroyed, keyed by country.
            Assert.Equal(players.Count, bars.TotalCategories);
            foreach (var p in players) Assert.Equal(p.TotalUnitsDestroyed, bars.GetValue(p.Country, "All"));

            // Switches to the line graph and reads its data.
            s.Do("GraphPanelGO.instance.SwitchGraphBarChart()");
            var graph = GraphPanelGO.instance.graphChart.DataSource;
            Assert.True(GraphPanelGO.instance.graphChart.gameObject.activeSelf);
            foreach (var p in players)
            {
                // Per player, one graph point per Stats entry. The last point's y must equal the
                // last entry's NumberOfUnits.
                Assert.True(p.Stats.Count >= 3, p.Name);
                Assert.Equal(p.Stats.Count, graph.GetPointCount(p.Country));
                Assert.Equal(p.Stats.Values.Last().NumberOfUnits, graph.GetPoint(p.Country, p.Stats.Count - 1).y);
            }
        }

        // ---------------------------------------------------------------- rules and error paths

        [Fact]
        public void ABasketDearerThanTheTreasuryBuysNothing()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            // The money and unit count must both be unchanged after the refused purchase.
            int money = me.MoneyAmount, count = me.ListOfUnits.Count;
            s.Do("UIManager.instance.OpenStorePanel()");
            // The while loop below adds Heavy infantry until the basket costs more than the
            // treasury. With 1000 in money and a price of 300, it stops after four clicks, at
            // 1200.
            var slot = StoreGO.instance.GetComponentsInChildren<UnitStoreSlotGO>().First(x => x.unit?.Name == "Heavy infantry");
            while (StoreGO.instance.basketList.Sum(u => u.Cost) <= money) slot.buy_button.onClick.Invoke();
            // The purchase is refused: no money is spent, no unit is added, and the store stays
            // open.
            s.Do("StoreGO.instance.buy_button.onClick.Invoke()");
            Assert.Equal(money, me.MoneyAmount);
            Assert.Equal(count, me.ListOfUnits.Count);
            Assert.True(StoreGO.instance.gameObject.activeSelf);
        }

        [Fact]
        public void AUnitMovesOnlyWithinItsReachAndNeverOntoAnotherUnit()
        {
            var s = NewGame();
            var infantry = Tile(2, 4).groundUnitGO;
            s.Do(T + "[2,4].tileGO.groundUnitGO.SelectUnit(true)");
            // (7,4) holds the enemy tank, out of reach, and (2,3) holds one of our units. Neither
            // may be offered, and no offered tile may have a ground unit.
            Assert.DoesNotContain(Tile(7, 4), infantry.listOfpotentialTiles);
            Assert.DoesNotContain(Tile(2, 3), infantry.listOfpotentialTiles);
            Assert.All(infantry.listOfpotentialTiles, t => Assert.Null(t.groundUnitGO));
            int mp = infantry.unit.CurrMP;
            // A click on the unreachable tile (7,4) moves nothing and spends no MP.
            s.Do("MapGO.clickedTile = " + T + "[7,4].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 1");
            Assert.Same(infantry, Tile(2, 4).groundUnitGO);
            Assert.Equal(mp, infantry.unit.CurrMP);
        }

        [Fact]
        public void AUnitBroughtToZeroHitPointsDiesAndCountsForBothSides()
        {
            var s = NewGame();
            // The players are kept for the destroyed and lost counters checked after the kill.
            var (me, enemyPlayer) = (Turns.currPlayer, GameData.GetInstance().listOfPlayers[1]);
            // Test setting: the enemy fighter is all but shot down already.
            Tile(11, 7).airUnitGO.unit.CurrHP = 1;
            // The enemy fighter was set to 1 HP, so the attack kills it.
            var (fighter, enemy) = FighterAttacksTheEnemyFighter(s);
            Assert.True(enemy.unit.IsDead);
            // The dead unit's air slot is cleared on both the TileGO and the Tile data.
            Assert.Null(Tile(11, 7).airUnitGO);
            Assert.Null(Tile(11, 7).tile.AirUnit);
            // The kill counts on both sides: one destroyed for Player1, one lost for Player2, one
            // kill and some XP for the fighter.
            Assert.Equal(1, me.TotalUnitsDestroyed);
            Assert.Equal(1, enemyPlayer.TotalUnitsLost);
            Assert.True(fighter.unit.XP > 0);
            Assert.Equal(1, fighter.unit.TotalKill);
        }

        // ---------------------------------------------------------------- the map's tools

        /// <summary>Presses the left button at one point of the screen, drags to another, releases.</summary>
        static void DragALine()
        {
            // Screen positions are in pixels. The line starts at (800,500), the left button is
            // pressed, one frame runs, and the mouse moves to (1100,600) for two frames.
            Engine.MousePosition = new UnityEngine.Vector3(800, 500, 0);
            Engine.PressKey(UnityEngine.KeyCode.Mouse0);
            Engine.RunFrames(1);
            Engine.MousePosition = new UnityEngine.Vector3(1100, 600, 0);
            Engine.RunFrames(2);
        }

        [Fact]
        public void ALineDrawnOnTheMapTakesThePickersColourAndIsKeptForThePlayer()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            // Draw mode is set before the colour, and both before the drag.
            s.Do("DrawingManager.instance.SetDrawMode()");
            s.Do("FlexibleColorPicker.SetColor(UnityEngine.Color.blue)");
            DragALine();
            // The drag stores exactly one LineData on the current player.
            var line = Assert.Single(me.LineDatas);
            // Blue's components, scaled to bytes, give 0, 0, 255 for red, green and blue.
            Assert.Equal(new byte[] { 0, 0, 255 }, line.Color);
            // The stored line has at least two points, and its renderer's material uses the picked
            // colour.
            Assert.True(line.Points.Length >= 2);
            Assert.Equal(UnityEngine.Color.blue, line.lineObject.GetComponentInChildren<UnityEngine.LineRenderer>().material.color);
        }

        [Fact]
        public void UndoAfterTheEraserTookTheOnlyLineDoesNothing()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            s.Do("DrawingManager.instance.SetDrawMode()");
            DragALine();
            // One line is drawn, as in the colour fact.
            Assert.Single(me.LineDatas);
            // The eraser, held with the right button, is drawn across the line.
            s.Do("DrawingManager.instance.SetEraseMode()");
            // The right button is pressed at x 950 on three heights. The line runs from (800,500)
            // to (1100,600), so at x 950, halfway, it passes y 550; the presses at 800 and 300 lie
            // on either side of it.
            foreach (var y in new[] { 800, 550, 300 })
            {
                Engine.MousePosition = new UnityEngine.Vector3(950, y, 0);
                Engine.PressKey(UnityEngine.KeyCode.Mouse1);
                Engine.RunFrames(1);
            }
            Assert.Empty(me.LineDatas);
            // Ctrl+Z with no line left must run without logging an exception.
            Engine.PressKey(UnityEngine.KeyCode.LeftControl);
            Engine.PressKey(UnityEngine.KeyCode.Z);
            Engine.RunFrames(1);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ThePoliticalMapNamesEachCountryAndTheNamesShowAsTheCameraZoomsOut()
        {
            var s = NewGame();
            s.Do("MapGO.instance.TogglePoliticalMap()");
            // _countryNames is read from MapGO with s.Get and cast to TMP_Text.
            var names = s.Get<System.Collections.IList>("MapGO._countryNames").Cast<TMPro.TMP_Text>().ToList();
            // The label texts, sorted, must equal the localized countries of all players, and
            // every label must have a width above 0.
            Assert.Equal(GameData.GetInstance().listOfPlayers.Select(p => StaticClass.GetLocalizedCountry(p.Country)).OrderBy(n => n), names.Select(n => n.text).OrderBy(n => n));
            Assert.All(names, n => Assert.True(n.rectTransform.sizeDelta.x > 0));
            // Wheel 30 zooms in, and the first label's alpha there is recorded.
            s.Do("wheel 30");
            s.Do("wait 2");
            float close = names[0].color.a;
            // After wheel -30, the zoom-out, every label's alpha must be higher than that recorded
            // value.
            s.Do("wheel -30");
            s.Do("wait 2");
            Assert.All(names, n => Assert.True(n.color.a > close));
        }

        [Fact]
        public void AnOverlayImageChosenInTheFileDialogIsLoadedOnTheMap()
        {
            var s = NewGame();
            // The image is one of the game's StreamingAssets files.
            var image = Path.Combine(UnityEngine.Application.streamingAssetsPath, "Modding", "Tile template.png");
            // The pick step is given before the file dialog opens; OverlayPath must then be that
            // path.
            s.Do("pick " + image);
            s.Do("MapOverlayManager.OpenFileManager()");
            s.Do("wait 0.5");
            var overlay = (MapOverlayManager)s.Evaluate("MapOverlayManager");
            Assert.Equal(image, GameData.GetInstance().map.OverlayPath);
            Assert.NotNull(overlay.spriteRenderer.sprite);
            // The overlay's sprite must hold a texture more than 2 pixels wide.
            Assert.True(overlay.spriteRenderer.sprite.texture.width > 2);
        }

        [Fact]
        public void TheCameraStartsByTheMapSizeMovesWithTheKeysZoomsWithTheWheelAndJumpsWhereTheMinimapIsClicked()
        {
            var s = NewGame();
            // Sizes at the start of map 0, compared later with a larger generated map.
            var small = StartZoom(s);
            var camera = CameraGO.instance.transform;
            var start = camera.position;
            // The key read from the settings moves the camera right: x grows and y stays the same.
            s.Do("key " + PlayerSettings.GetInstance().MoveCameraRight);
            Assert.True(camera.position.x > start.x);
            Assert.Equal(start.y, camera.position.y);

            // The wheel turned down zooms out.
            float size = CameraGO.instance.cam.orthographicSize;
            // After the wheel step and a wait, the orthographic size must be larger than before.
            s.Do("wheel -5");
            s.Do("wait 1");
            Assert.True(CameraGO.instance.cam.orthographicSize > size);

            // The minimap (100 pixels square, its centre at the screen's corner) clicked halfway to its
            // top right corner: the camera goes to that point of the minimap's view.
            var minimap = (NewMinimap)s.Evaluate("NewMinimap");
            // Per the comment above, only the quarter of the minimap inside the screen is
            // clickable, from viewport 0.5 to 1. A click 25 pixels from the corner gives 0.5 +
            // 25/100 = 0.75 on both axes.
            s.Do("click NewMinimap at 25 25");
            s.Do("wait 0.5");
            // The ray's origin is the world point under viewport (0.75, 0.75). The camera must
            // match it in x and y to 1 decimal place.
            var point = minimap.minimapCamera.ViewportPointToRay(new UnityEngine.Vector3(0.75f, 0.75f, 0f)).origin;
            Assert.Equal(point.x, camera.position.x, 1);
            Assert.Equal(point.y, camera.position.y, 1);

            // A generated 40 x 30 map starts further out, in the camera and in the minimap.
            s = Play.Start();
            // A second session opens the map generator with 2 players.
            s.Do("MainMenu.OpenMapGeneratorPanel()");
            s.Do("MapGeneratorGO._numberOfPlayers_inputfield = \"2\"");
            s.Do("MapGeneratorGO.ChangeAmountOfPlayers()");
            // The two player slots get their countries through the helpers of EditorTests.
            foreach (var (p, country) in new[] { ("Player1", "Italy"), ("Player2", "France") })
                s.Do(EditorTests.GeneratorSlot(p, "Countries dropdown", "TMPro.TMP_Dropdown") + ".value = " + EditorTests.Country(country) + " @" + p + "/Countries dropdown/Dropdown List/Viewport/Content/Item");
            // Player1 plays first.
            s.Do(EditorTests.GeneratorSlot("Player1", "Plays first toggle", "UnityEngine.UI.Toggle") + ".isOn = true @Player1/Plays first toggle");
            // The map is set to 40 by 30, with a start date and 3 days per turn, all typed into
            // the generator's fields as text.
            foreach (var (field, value) in new[] { ("_sizeX_inputfield", 40), ("_sizeY_inputfield", 30), ("_year_inputfield", 1940), ("_month_nputfield", 5), ("_day_inputfield", 10), ("_daysPerTurn_inputfield", 3) })
                s.Do("MapGeneratorGO." + field + " = \"" + value + "\"");
            // The map is generated, and five frames run before the sizes are read.
            s.Do("MapGeneratorGO.StartGeneratingTheMap()");
            s.Do("frames 5");
            // The larger map starts further out in both the main camera and the minimap.
            var large = StartZoom(s);
            Assert.True(large.camera > small.camera);
            Assert.True(large.minimap > small.minimap);
        }

        /// <summary>
        /// The camera's and the minimap's sizes at the start of a game, each within 5..200, the
        /// minimap's view holding every tile of the map.
        /// </summary>
        static (float camera, float minimap) StartZoom(Steps s)
        {
            // The minimap camera of the running game.
            var minimap = ((NewMinimap)s.Evaluate("NewMinimap")).minimapCamera;
            (float camera, float minimap) size = (CameraGO.instance.cam.orthographicSize, minimap.orthographicSize);
            // Both sizes must lie within 5..200.
            Assert.InRange(size.camera, 5, 200);
            Assert.InRange(size.minimap, 5, 200);
            // Every tile's world position must project inside the minimap viewport, 0 to 1 on each
            // axis, so the minimap shows the whole map.
            foreach (Tile tile in GameData.GetInstance().map.TilesTable)
            {
                var point = minimap.WorldToViewportPoint(tile.tileGO.transform.position);
                Assert.InRange(point.x, 0, 1);
                Assert.InRange(point.y, 0, 1);
            }
            // The two sizes are returned for comparison between maps.
            return size;
        }

        [Fact]
        public void EngineersBlowUpTheBridgeAndRepairItWithTheirNextAction()
        {
            var s = NewGame();
            var bridge = Tile(6, 4);
            // (6,4) is the intact bridge. Its name is kept, because blowing the bridge up renames
            // the tile.
            Assert.True(bridge.tile.Bridge);
            string name = bridge.tile.Name;
            // The engineers at (3,2) are placed on the bridge and selected there, because the
            // bridge action acts on the selected unit on that tile.
            var engineers = Tile(3, 2).groundUnitGO;
            // Test setting: the engineers have reached the bridge.
            Place(engineers, bridge);
            s.Do(T + "[6,4].tileGO.groundUnitGO.SelectUnit(true)");
            // One action point is spent on each use.
            int actions = engineers.unit.ActionPoints;
            // The first call blows the bridge up: IsBridgeDestroyed is set, the tile is named
            // "<name> destroyed", and one action point is gone.
            s.Do("UIManager.instance.BlowUpRepairBridge()");
            Assert.True(bridge.tile.IsBridgeDestroyed);
            Assert.Equal(name + " destroyed", bridge.tile.Name);
            Assert.Equal(actions - 1, engineers.unit.ActionPoints);
            // The second call repairs the bridge and restores the original name.
            s.Do("UIManager.instance.BlowUpRepairBridge()");
            Assert.False(bridge.tile.IsBridgeDestroyed);
            Assert.Equal(name, bridge.tile.Name);
            // A third call leaves the bridge intact.
            s.Do("UIManager.instance.BlowUpRepairBridge()");
            Assert.False(bridge.tile.IsBridgeDestroyed);
        }

        [Fact]
        public void InfantryEmbarksInAHarbourAndDisembarksAgain()
        {
            var s = NewGame();
            var engineers = Tile(3, 2).groundUnitGO;
            s.Do(T + "[3,2].tileGO.groundUnitGO.SelectUnit(true)");
            // The harbour at (1,1) must be within the engineers' reach.
            Assert.Contains(Tile(1, 1), engineers.listOfpotentialTiles);
            Move(s, 3, 2, 1, 1);
            Assert.Same(engineers, Tile(1, 1).groundUnitGO);
            // The land type, MaxMP and MaxAutonomy are kept, because disembarking must restore
            // them.
            var (type, mp, autonomy) = (engineers.unit.Type, engineers.unit.MaxMP, engineers.unit.MaxAutonomy);
            s.Do(T + "[1,1].tileGO.groundUnitGO.SelectUnit(true)");
            // Embarking turns the unit into a "Boat" with MaxMP 5 and CurrMP 0, so it cannot sail
            // in the turn it boards.
            s.Do("UIManager.instance.EmbarkDisembark()");
            Assert.True(engineers.unit.IsOnBoat);
            Assert.Equal("Boat", engineers.unit.Type);
            Assert.Equal(5, engineers.unit.MaxMP);
            Assert.Equal(0, engineers.unit.CurrMP);

            // Next turn it sails as a boat over the sea.
            EndTurnAndLetTheComputerPlay(s);
            // In the next turn the boat can reach the sea tile (0,0), and sailing spends some of
            // its 5 MP.
            s.Do(T + "[1,1].tileGO.groundUnitGO.SelectUnit(true)");
            Assert.Contains(Tile(0, 0), engineers.listOfpotentialTiles);
            Move(s, 1, 1, 0, 0);
            Assert.Same(engineers, Tile(0, 0).groundUnitGO);
            Assert.True(engineers.unit.CurrMP < 5);

            // And the turn after, it lands on the coast with its land type, MP and autonomy.
            EndTurnAndLetTheComputerPlay(s);
            // In the turn after that it lands on (0,1) and gets its land type, MaxMP and
            // MaxAutonomy back.
            s.Do(T + "[0,0].tileGO.groundUnitGO.SelectUnit(true)");
            Assert.Contains(Tile(0, 1), engineers.listOfpotentialTiles);
            Move(s, 0, 0, 0, 1);
            Assert.Same(engineers, Tile(0, 1).groundUnitGO);
            Assert.False(engineers.unit.IsOnBoat);
            Assert.Equal(type, engineers.unit.Type);
            Assert.Equal(mp, engineers.unit.MaxMP);
            Assert.Equal(autonomy, engineers.unit.MaxAutonomy);
        }

        [Fact]
        public void TheComputerBuysDeploysAndResearchesInItsTurn()
        {
            var s = NewGame();
            var ai = GameData.GetInstance().listOfPlayers[1];
            // The number of units at the start, reserve included.
            int units = ai.ListOfUnits.Count;
            // The computer must have an income, or buying nothing would not show anything.
            Assert.True(ai.CalculateTurnIncome() > 0);
            for (int turn = 0; turn < 3; turn++) EndTurnAndLetTheComputerPlay(s);
            Assert.True(ai.TotalUnitsBought > 0);
            Assert.True(ai.TotalMoneySpent > 0);
            Assert.True(ai.ListOfUnits.Count > units);
            // On map 0 the computer starts with one reserve unit, so units - 1 units are fielded
            // at the start. For example, with 8 units, 7 fielded at the start, the assertion needs
            // at least 8 on the map, so a reserve or bought unit was deployed.
            int fielded = ai.ListOfUnits.Count(u => !u.IsReserve && u.unitGO != null);
            Assert.True(fielded > units - 1);
            // The computer must also have started a research.
            Assert.NotEmpty(ai.CurrentUnitsResearch);
            Assert.True(Exceptions.Length == 0, Log.ToString());
        }

        [Fact]
        public void TheComputerDeploysItsReserveWhenItsIncomeExceedsItsTreasury()
        {
            var s = NewGame();
            var ai = GameData.GetInstance().listOfPlayers[1];
            // The computer's only reserve unit at the start.
            var garrison = ai.ListOfUnits.Single(u => u.IsReserve);
            // Test setting: less money than the turn's income, which already pays the upkeep.
            ai.MoneyAmount = 100;
            // The setup must give an income above the treasury; the turn then deploys the
            // garrison.
            Assert.True(ai.CalculateTurnIncome() > ai.MoneyAmount);
            EndTurnAndLetTheComputerPlay(s);
            Assert.False(garrison.IsDead);
            Assert.False(garrison.IsReserve);
            // The deployed garrison must have a UnitGO that points back to it.
            Assert.Same(garrison, garrison.unitGO.unit);
        }

        [Fact]
        public void TheComputersFighterGoesForTheUnescortedBomberRatherThanTheEscortedOne()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            // Test setting: clear skies all year, so that planes fly.
            GameData.GetInstance().map.WeatherChanceTable = new byte[12];
            s.Do("UIManager.instance.OpenStorePanel()");
            s.Do("StoreGO.instance.SelectFilter(\"FilterBomber\")");
            // Two bombers are added to the basket and bought in one purchase.
            var slot = StoreGO.instance.GetComponentsInChildren<UnitStoreSlotGO>().First(x => x.unit?.Name == "Medium bomber");
            slot.buy_button.onClick.Invoke();
            slot.buy_button.onClick.Invoke();
            s.Do("StoreGO.instance.buy_button.onClick.Invoke()");
            var bombers = me.ListOfUnits.Where(u => u.Name == "Medium bomber").ToList();
            // Zip pairs the two bombers with the spawn tiles (0,6) and (1,7) in order.
            foreach (var (bomber, spot) in bombers.Zip(new[] { Tile(0, 6), Tile(1, 7) }))
            {
                bomber.TurnToProduce = 0; // Test setting: the bombers were built in earlier turns
                // Each bomber is selected in the reserve and spawned on its tile as a click would
                // do. The reserve panel is then closed.
                ReserveSlot(s, bomber).slot_button.onClick.Invoke();
                MapGO.clickedTile = spot;
                spot.SpawnUnit(true, true, true);
            }
            s.Do("ReservePanelGO.instance.ManageReserveMenu()");
            // Test setting: the bombers fly back from a raid in the computer's sight, bombs spent (bombs would send
            // its fighter to guard its richest town), one escorted by our fighter, the other alone.
            var (escorted, lone) = (bombers[0].unitGO, bombers[1].unitGO);
            // The escorted bomber is at (5,2) with our fighter beside it at (6,2). The lone bomber
            // is at (5,5).
            Place(escorted, Tile(5, 2));
            Place(Tile(0, 7).airUnitGO, Tile(6, 2));
            Place(lone, Tile(5, 5));
            foreach (var bomber in bombers) bomber.CurrAmmo = 0;
            // The enemy fighter's UnitGO is kept only to say in the failure message where it flew.
            var fighter = Tile(11, 7).airUnitGO;
            EndTurnAndLetTheComputerPlay(s);
            // Only the lone bomber may lose HP; the escorted bomber must keep its MaxHP.
            Assert.True(lone.unit.CurrHP < lone.unit.MaxHP, "the computer's fighter flew to " + fighter.tileGO.name + ": the lone bomber has " + lone.unit.CurrHP + " HP, the escorted one " + escorted.unit.CurrHP);
            Assert.Equal(escorted.unit.MaxHP, escorted.unit.CurrHP);
        }

        // ---------------------------------------------------------------- special units

        /// <summary>Buys a unit in the store, plays turns until it is built, and deploys it on the first allowed tile that p_where accepts.</summary>
        static UnitGO BuyAndDeploy(Steps s, string filter, string name, Func<TileGO, bool> where)
        {
            var me = Turns.currPlayer;
            s.Do("UIManager.instance.OpenStorePanel()");
            // The filter is chosen first; the slot is then found by name among the filtered slots.
            s.Do("StoreGO.instance.SelectFilter(\"" + filter + "\")");
            StoreGO.instance.GetComponentsInChildren<UnitStoreSlotGO>().First(x => x.unit?.Name == name).buy_button.onClick.Invoke();
            s.Do("StoreGO.instance.buy_button.onClick.Invoke()");
            // The newest reserve unit of that name, as the player may already own one.
            var unit = me.ListOfUnits.Last(u => u.Name == name && u.IsReserve);
            // Up to 6 turns pass until production is done, and then TurnToProduce must be exactly
            // 0.
            for (int turn = 0; turn < 6 && unit.TurnToProduce > 0; turn++) EndTurnAndLetTheComputerPlay(s);
            Assert.Equal(0, unit.TurnToProduce);
            ReserveSlot(s, unit).slot_button.onClick.Invoke();
            // Spawnable tiles are sorted by name so the same tile is chosen on every run. The
            // first one where accepts is used; on failure the message lists the candidates.
            var spot = MapGO.listOfSpawnableTiles.OrderBy(t => t.name).FirstOrDefault(where);
            Assert.True(spot != null, string.Join(" ", MapGO.listOfSpawnableTiles.Select(t => t.name)));
            MapGO.clickedTile = spot;
            spot.SpawnUnit(true, true, true);
            Assert.False(unit.IsReserve);
            // The reserve panel is closed if still open, so the turn can end.
            if (ReservePanelGO.instance.reservePanel.activeSelf) s.Do("ReservePanelGO.instance.ManageReserveMenu()");
            // A unit deployed this turn acts from the next one.
            EndTurnAndLetTheComputerPlay(s);
            // The returned UnitGO is the one created by the deployment.
            return unit.unitGO;
        }

        [Fact]
        public void ASubmarineDivesAndSurfaces()
        {
            var s = NewGame();
            // The submarine is deployed on the first free ground slot.
            var sub = BuyAndDeploy(s, "FilterBoat", "Submarine", t => t.groundUnitGO == null);
            Assert.False(sub.unit.IsSubmerged);
            // SelectUnit(false) makes it the selected unit for the UI action.
            sub.SelectUnit(false);
            // The same UI action dives and surfaces in turn: the first call sets IsSubmerged, the
            // second clears it.
            s.Do("UIManager.instance.DiveGoToSurface()");
            Assert.True(sub.unit.IsSubmerged);
            s.Do("UIManager.instance.DiveGoToSurface()");
            Assert.False(sub.unit.IsSubmerged);
        }

        [Fact]
        public void ParatroopersBoardAPlaneAtTheAirportAndAreDroppedOnTheField()
        {
            var s = NewGame();
            // The airport at (0,7) holds our fighter in its air slot.
            var airport = Tile(0, 7);
            var paras = BuyAndDeploy(s, "FilterInfantry", "Paratroopers", t => t.groundUnitGO == null);
            // The fighter leaves the airport's air slot to the transport; the paratroopers walk in.
            s.Do(T + "[0,7].tileGO.airUnitGO.SelectUnit(true)");
            // The fighter flies to (1,6) and leaves the airport's air slot empty for the transport
            // plane.
            s.Do("MapGO.clickedTile = " + T + "[1,6].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 2");
            Assert.Null(airport.airUnitGO);
            paras.SelectUnit(false);
            // The paratroopers must be able to reach the airport.
            Assert.Contains(airport, paras.listOfpotentialTiles);
            MapGO.clickedTile = airport;
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 1");
            // At the airport they board a transport plane.
            Assert.True(paras.unit.IsDropable);
            // At the airport the unit becomes a droppable "Plane" in the air slot, and its ground
            // slot is empty.
            Assert.Equal("Plane", paras.unit.Type);
            Assert.Same(paras, airport.airUnitGO);
            Assert.Null(airport.groundUnitGO);
            // The next turn gives the plane MP for the flight.
            EndTurnAndLetTheComputerPlay(s);

            paras.SelectUnit(false);
            // The drop field is a reachable Plain tile with a free ground slot, other than the
            // airport.
            var field = paras.listOfpotentialTiles.First(t => t.groundUnitGO == null && t.tile.Type == "Plain" && t != airport);
            MapGO.clickedTile = field;
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 2");
            Assert.Same(paras, field.airUnitGO);
            int xp = paras.unit.XP;
            // Dropping turns the unit back into ground troops on the same tile, frees the air slot
            // and adds exactly 2 XP.
            s.Do("UIManager.instance.DropParatroopers()");
            Assert.False(paras.unit.IsDropable);
            Assert.Same(paras, field.groundUnitGO);
            Assert.Null(field.airUnitGO);
            Assert.Equal(xp + 2, paras.unit.XP);
        }

        [Fact]
        public void ABomberOverAnEnemyTownBombsItsProduction()
        {
            var s = NewGame();
            var airport = Tile(0, 7);
            // Test setting: clear skies all year, so that planes fly in every turn (in rain the computer's
            // fighter, unable to attack, may end its turn next to our airport and close the bomber's way).
            GameData.GetInstance().map.WeatherChanceTable = new byte[12];
            // The fighter leaves (0,7) first, so the air slot is free for the bomber;
            // BuyAndDeploy's filter accepts only the airport.
            s.Do(T + "[0,7].tileGO.airUnitGO.SelectUnit(true)");
            s.Do("MapGO.clickedTile = " + T + "[1,6].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 2");
            var bomber = BuyAndDeploy(s, "FilterBomber", "Medium bomber", t => t == airport);
            bomber.SelectUnit(false);
            // The enemy town at (9,7), or another of his production tiles in reach whose air slot is free
            // (the computer may have parked a plane there in its turn).
            var town = new[] { Tile(9, 7) }.Concat(MapGO.listOfAllVps).First(t => t.tile.OwnerName == "Player2" && t.airUnitGO == null && bomber.listOfpotentialTiles.Contains(t));
            // The bomber's target is (9,7), placed first in the list, or else any Player2
            // victory-point tile in reach whose air slot is free.
            foreach (var unit in GameData.GetInstance().listOfPlayers[1].ListOfUnits) unit.CurrAmmo = 0; // Test setting: no AA or fighter meets the bomber
            // The bomber flies over the town, is selected again so the town is among its targets,
            // and AttackTile bombs it.
            MapGO.clickedTile = town;
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 3");
            Assert.Same(bomber, town.airUnitGO);
            bomber.SelectUnit(false);
            Assert.Contains(town.gameObject, MapGO.listOfTargetedUnit);
            MapGO.clickedTile = town;
            s.Do("MapGO.selectedUnitGO.AttackTile()");
            // The bombing leaves the town with turns of low production.
            Assert.True(town.tile.NumberOfTurnsAtLowProd > 0);
        }

        [Fact]
        public void ATankThatDestroysItsTargetOverrunsIntoItsTile()
        {
            var s = NewGame();
            var tank = Tile(4, 4).groundUnitGO;
            var enemy = Tile(7, 4).groundUnitGO;
            // Test setting: our tank reached the bridge in an earlier turn (a tank that drives two
            // tiles cannot attack in the same turn), facing an enemy tank all but destroyed.
            Place(tank, Tile(6, 4));
            // The enemy tank at 1 HP dies from the attack.
            enemy.unit.CurrHP = 1;
            s.Do(T + "[6,4].tileGO.groundUnitGO.SelectUnit(true)");
            Assert.Contains(Tile(7, 4).gameObject, MapGO.listOfTargetedUnit);
            AttackWithTheSelectedUnit(s, 7, 4, "groundUnitGO");
            s.Do("wait 1");
            Assert.True(enemy.unit.IsDead);
            // A confirmation window asks about the overrun. Yes moves the tank into (7,4), leaves
            // the bridge empty and sets HasOverrun.
            Assert.True(StaticClass.activeConfirmationWindow != null);
            Yes(s);
            s.Do("wait 1");
            Assert.Same(tank, Tile(7, 4).groundUnitGO);
            Assert.Null(Tile(6, 4).groundUnitGO);
            Assert.True(tank.unit.HasOverrun);
        }

        [Fact]
        public void LeavingTheFactionForNeutralityIsPaidToTheEnemyThenANewFactionIsFree()
        {
            var s = NewGame(map: 1);
            var (me, enemy, ally) = (Turns.currPlayer, GameData.GetInstance().listOfPlayers[1], GameData.GetInstance().listOfPlayers[2]);
            s.Do("UIManager.instance.ManageDiplomacyPanel()");
            // Player1 is in the Axis with an ally, so creating "Rome" asks for no confirmation and
            // leaves the faction as it was.
            s.Do("DiplomacyGO.instance.factionNameInputfield = \"Rome\"");
            s.Do("DiplomacyGO.instance.CreateFaction()");
            Assert.True(StaticClass.activeConfirmationWindow == null);
            Assert.Equal("Axis", me.Faction);

            int money = me.MoneyAmount, enemyMoney = enemy.MoneyAmount;
            // The cost is computed before leaving, since PlayersAtWar changes afterwards: 5 times
            // baseIncome plus baseIncome per war. For example, with 100 and one war, it is 600.
            int cost = me.baseIncome * 5 + me.PlayersAtWar.Count * me.baseIncome;
            s.Do("DiplomacyGO.instance.factionNameInputfield = \"Neutral\"");
            // Leaving for "Neutral", once confirmed, pays that cost to the enemy and ends both the
            // war and the alliance.
            s.Do("DiplomacyGO.instance.CreateFaction()");
            Yes(s);
            Assert.Equal("Neutral", me.Faction);
            Assert.Equal(money - cost, me.MoneyAmount);
            Assert.Equal(enemyMoney + cost, enemy.MoneyAmount);
            Assert.False(me.IsAtWarWith(enemy));
            Assert.False(me.IsAlliedWith(ally));

            money = me.MoneyAmount;
            // From neutrality, founding "Rome" is confirmed and costs nothing.
            s.Do("DiplomacyGO.instance.factionNameInputfield = \"Rome\"");
            s.Do("DiplomacyGO.instance.CreateFaction()");
            Yes(s);
            Assert.Equal("Rome", me.Faction);
            Assert.Equal(money, me.MoneyAmount);
        }

        [Fact]
        public void AGroundUnitOutOfAmmunitionRetreatsAwayFromItsAttacker()
        {
            var s = NewGame();
            var enemy = Tile(7, 4).groundUnitGO;
            // Test setting: the enemy tank beyond the bridge has fired its last shell. Our AT gun
            // drives onto the bridge.
            enemy.unit.CurrAmmo = 0;
            // The AT gun moves from (4,3) onto the bridge and attacks the enemy tank, which has no
            // ammunition.
            Move(s, 4, 3, 6, 4);
            s.Do(T + "[6,4].tileGO.groundUnitGO.SelectUnit(true)");
            AttackWithTheSelectedUnit(s, 7, 4, "groundUnitGO");
            s.Do("wait 2");
            // The enemy survives and leaves (7,4). Its UnitGO sits in the slot of its new tile.
            Assert.False(enemy.unit.IsDead);
            Assert.True(enemy.unit.CurrHP > 0);
            Assert.NotSame(enemy, Tile(7, 4).groundUnitGO);
            Assert.Same(enemy, enemy.tileGO.groundUnitGO);
            // The new tile is further from the bridge than (7,4) was, so the enemy retreated away
            // from its attacker.
            Assert.True(UnityEngine.Vector2.Distance(enemy.tileGO.transform.position, Tile(6, 4).transform.position) > UnityEngine.Vector2.Distance(Tile(7, 4).transform.position, Tile(6, 4).transform.position));
        }

        // ---------------------------------------------------------------- the turn's events, weather and notifications

        [Fact]
        public void AMapEventFiresAtItsTurnGivingMoneyAndSpawningAUnit()
        {
            // On turn 2, Player1 gets 500 and a light infantry on the road by his city.
            var s = NewGame(0, false,
                new EventAction { Type = ActionTypes.ADD_MONEY, TargetPlayerName1 = "Player1", MoneyAmount = 500 },
                new EventAction { Type = ActionTypes.SPAWN_UNIT, TargetPlayerName1 = "Player1", UnitName = "Light infantry", UnitCountry = "Nazi Germany", PosX = 1, PosY = 4 });
            // The event from NewGame fires on turn 2.
            var me = Turns.currPlayer;
            int money = me.MoneyAmount;
            // The road tile must start empty so that the spawned unit can be told apart.
            Assert.Null(Tile(1, 4).groundUnitGO);

            EndTurnAndLetTheComputerPlay(s);
            // turnIncome is read after the turn: for example, 1000 before, 200 income and the
            // event's 500 give 1700.
            Assert.Equal(money + me.turnIncome + 500, me.MoneyAmount);
            // The spawned light infantry belongs to Player1.
            Assert.Equal("Light infantry", Tile(1, 4).groundUnitGO.unit.Name);
            Assert.Same(me, Tile(1, 4).groundUnitGO.unit.OwnerPlayer);
            // The fired event leaves the map's list, and a reinforcement notification is kept for
            // Player1.
            Assert.Empty(GameData.GetInstance().map.Events);
            Assert.Contains(GameData.GetInstance().map.Notifications, n => n.Type == NotificationTypes.REINFORCEMENTS_PLAYER && n.OwnerName == "Player1");
            Assert.True(Exceptions.Length == 0, Log.ToString());
        }

        [Fact]
        public void AnEventGoesOnPastAFactionChangeTheWarHoldsBackAndScalesTheFixedIncomeByItsPercentage()
        {
            // On turn 2: Player1's fixed income set to 300, the enemy (at war with him) leaves for neutrality, which
            // the war holds back, then Player1's fixed income set to 50 %.
            var s = NewGame(0, false,
                new EventAction { Type = ActionTypes.SET_FIXED_INCOME, TargetPlayerName1 = "Player1", MoneyAmount = 300 },
                new EventAction { Type = ActionTypes.FACTION_CHANGE, TargetPlayerName1 = "Player2", TargetFactionName = "Neutral" },
                new EventAction { Type = ActionTypes.SET_FIXED_INCOME_PERCENT, TargetPlayerName1 = "Player1", MoneyAmount = 50 });
            var enemy = GameData.GetInstance().listOfPlayers[1];
            // The enemy is at war with Player1, which is what holds back its faction change.
            Assert.True(Turns.currPlayer.IsAtWarWith(enemy));

            EndTurnAndLetTheComputerPlay(s);
            // The enemy stays in "Allies", and the action after the held-back one still runs: the
            // fixed income of 300 set to 50 % gives 150.
            Assert.Equal("Allies", enemy.Faction);
            Assert.Equal(150, Turns.currPlayer.FixedIncome);
            Assert.True(Exceptions.Length == 0, Log.ToString());
        }

        [Fact]
        public void BadWeatherAtTheTurnsStartGroundsPlanesAndShowsInTheWeatherTooltip()
        {
            var s = NewGame();
            // Test setting: the map's every month has bad weather every day.
            GameData.GetInstance().map.WeatherChanceTable = Enumerable.Repeat((byte)100, 12).ToArray();
            // Every month has bad weather, so the turn that starts is raining.
            EndTurnAndLetTheComputerPlay(s);
            Assert.True(Turns.isRaining);
            Assert.Equal(WeatherType.BAD, GameData.GetInstance().map.GetCurrentTurnWeatherPredictionData().actualWeather);
            Assert.Same(UIManager.instance.badWeather_rain, UIManager.instance.weather_image.sprite);
            var fighter = Tile(0, 7).airUnitGO;
            // In bad weather the fighter's potential damage on the enemy fighter is 0.
            Assert.Equal(0, fighter.unit.GetPotentialDamage(fighter, Tile(11, 7).airUnitGO));

            var tooltip = (WeatherTooltipGO)s.Evaluate("WeatherTooltipGO");
            // The tooltip's "_tooltip" child starts hidden and shows after a pointer enters and a
            // frame runs.
            Assert.False(tooltip.transform.Find("_tooltip").gameObject.activeSelf);
            tooltip.OnPointerEnter(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            s.Do("frames 1");
            Assert.True(tooltip.transform.Find("_tooltip").gameObject.activeSelf);
            var slots = tooltip.GetComponentsInChildren<WeatherSlotGO>();
            // One slot for the current weather plus MaxTurnsPrediction predicted turns.
            Assert.Equal(GameData.GetInstance().map.MaxTurnsPrediction + 1, slots.Length);
            // The first non-empty text in the first slot, inactive children included, is the
            // localized current-weather label.
            Assert.Equal(LocalizationManager.Translate("txt-current weather"), slots[0].GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).Select(x => x.text).First(x => x.Length > 0));
            Assert.Same(UIManager.instance.badWeather_rain, slots[0].GetComponentInChildren<UnityEngine.UI.Image>(true).sprite);
        }

        [Fact]
        public void AUnitThatReachesItsWaypointIsNotifiedToItsPlayerAtHisNextTurn()
        {
            var s = NewGame();
            var infantry = Tile(2, 4).groundUnitGO;
            s.Do(T + "[2,4].tileGO.groundUnitGO.SelectUnit(true)");
            // ManageWaypoints on (3,4) while the infantry is selected gives it exactly one
            // waypoint.
            s.Do(T + "[3,4].tileGO.ManageWaypoints()");
            Assert.Single(infantry.unit.Waypoints);
            EndTurnAndLetTheComputerPlay(s);
            // At the end of the turn the infantry walks to its waypoint, and the waypoint list is
            // emptied.
            Assert.Same(infantry, Tile(3, 4).groundUnitGO);
            Assert.Empty(infantry.unit.Waypoints);
            var shown = NotificationManager.instance.parent.GetComponentsInChildren<NotificationButtonGO>().Select(n => n.description_text.text).ToList();
            // The notification text is the unit's name followed directly by the translated
            // "notif-reached destination".
            Assert.Contains(infantry.unit.GetUnitName() + LocalizationManager.Translate("notif-reached destination"), shown);
        }

        // ---------------------------------------------------------------- combat's outcomes

        [Fact]
        public void AnEncircledUnitOutOfAmmunitionSurrendersAndIsCaptured()
        {
            var s = NewGame();
            var me = Turns.currPlayer;
            var enemyPlayer = GameData.GetInstance().listOfPlayers[1];
            var enemy = Tile(7, 4).groundUnitGO;
            // Our AT gun drives onto the bridge. Test setting: the enemy tank, out of shells, is
            // encircled: our infantry and tank on the open tiles around it (the mountain and the
            // river close the rest).
            Move(s, 4, 3, 6, 4);
            // The unit on (7,3) is moved to (8,2) first, so that (7,3) is free for our infantry.
            // Our other units fill (8,4) and (8,3).
            Place(Tile(7, 3).groundUnitGO, Tile(8, 2));
            Place(Tile(2, 3).groundUnitGO, Tile(7, 3));
            Place(Tile(2, 4).groundUnitGO, Tile(8, 4));
            Place(Tile(4, 4).groundUnitGO, Tile(8, 3));
            // With no ammunition and no way out, the attacked tank surrenders.
            enemy.unit.CurrAmmo = 0;
            s.Do(T + "[6,4].tileGO.groundUnitGO.SelectUnit(true)");
            AttackWithTheSelectedUnit(s, 7, 4, "groundUnitGO");
            s.Do("wait 2");
            // The captured unit leaves its tile and Player2's list, and joins Player1's reserve as
            // Player1's unit.
            Assert.Null(Tile(7, 4).groundUnitGO);
            Assert.DoesNotContain(enemy.unit, enemyPlayer.ListOfUnits);
            Assert.Contains(enemy.unit, me.ListOfUnits);
            Assert.True(enemy.unit.IsReserve);
            Assert.Equal("Player1", enemy.unit.OwnerName);
            // The capture counts as one unit destroyed for Player1, and Player2 gets a surrender
            // notification.
            Assert.Equal(1, me.TotalUnitsDestroyed);
            Assert.Contains(GameData.GetInstance().map.Notifications, n => n.Type == NotificationTypes.UNIT_SURRENDERED && n.OwnerName == "Player2");
        }

        [Fact]
        public void AUnitKilledOnAnEnemyMinefieldOnItsWaypointRouteLeavesTheTileEmptyAndTheTurnGoesOn()
        {
            // On turn 2, Player2 gets a minefield between our lines.
            var s = NewGame(0, false,
                new EventAction { Type = ActionTypes.SPAWN_UNIT, TargetPlayerName1 = "Player2", UnitName = "Minefield", UnitCountry = "France", PosX = 3, PosY = 4 });
            // Turn 2 brings the minefield to (3,4).
            EndTurnAndLetTheComputerPlay(s);
            var mine = Tile(3, 4).groundUnitGO;
            Assert.True(mine.unit.IsMine);

            // Our AT gun makes room; the infantry's waypoint route crosses the minefield. Test setting: the
            // infantry is all but destroyed, and it is the last unit of the list, as one bought last would be.
            Move(s, 4, 3, 5, 3);
            // The AT gun has moved from (4,3) to (5,3), so (4,3) is free as the infantry's
            // waypoint. The infantry's route from (2,4) runs over the minefield.
            var infantry = Tile(2, 4).groundUnitGO;
            infantry.unit.CurrHP = 1;
            // Removing and adding the unit again puts it at the end of ListOfUnits.
            Turns.currPlayer.ListOfUnits.Remove(infantry.unit);
            Turns.currPlayer.ListOfUnits.Add(infantry.unit);
            s.Do(T + "[2,4].tileGO.groundUnitGO.SelectUnit(true)");
            s.Do(T + "[4,3].tileGO.ManageWaypoints()");
            // The infantry dies on the mine during the turn change. The helper must still get the
            // turn back, without exceptions.
            EndTurnAndLetTheComputerPlay(s);
            Assert.True(mine.unit.IsDead);
            Assert.True(infantry.unit.IsDead);
            Assert.DoesNotContain(infantry.unit, Turns.currPlayer.ListOfUnits);
            // Neither the minefield tile nor the waypoint tile holds the dead infantry.
            Assert.NotSame(infantry.unit, Tile(3, 4).tile.GroundUnit);
            Assert.NotSame(infantry.unit, Tile(4, 3).tile.GroundUnit);
            Assert.True(Exceptions.Length == 0, Log.ToString());
        }

        [Fact]
        public void AVeteranThatReachesTheTopLevelInCombatGetsAHero()
        {
            var s = NewGame();
            // Test setting: the fighter is a veteran two XP short of the top level.
            var veteran = Tile(0, 7).airUnitGO.unit;
            // The last entry of XP_PER_LEVEL minus 2 puts the fighter one level below MAX_LEVEL.
            // With a last threshold of 1000, that means 998 XP.
            veteran.AddXP(Unit.XP_PER_LEVEL[Unit.XP_PER_LEVEL.Length - 1] - 2);
            Assert.Equal(Unit.MAX_LEVEL - 1, veteran.Lvl);
            Assert.Null(veteran.Hero);
            int maxHp = veteran.MaxHP;
            // The fighter's attack brings it to MAX_LEVEL, which raises its MaxHP and gives it a
            // Hero of its country.
            FighterAttacksTheEnemyFighter(s);
            Assert.Equal(Unit.MAX_LEVEL, veteran.Lvl);
            Assert.True(veteran.MaxHP > maxHp);
            Assert.NotNull(veteran.Hero);
            Assert.Equal("Nazi Germany", veteran.Hero.Country);
            Assert.True(Exceptions.Length == 0, Log.ToString());
        }

        // ---------------------------------------------------------------- end of the scenario, the computer's diplomacy

        [Fact]
        public void TheTurnLimitPassingWithTheEnemyHoldingTheObjectiveIsADefeat()
        {
            var s = NewGame();
            var map = GameData.GetInstance().map;
            // Test setting: the scenario gives the Axis one turn to take the enemy city.
            map.NumberOfTurnsToWin = 1;
            // (11,4) must be held by the Axis within one turn.
            map.listOfVPThatNeedsToBeHeld.Add(map.TilesTable[11, 4], "Axis");
            Assert.False(UIManager.instance.end_Panel.activeSelf);
            // The enemy still holds (11,4) after the turn, so the game ends in defeat.
            EndTurnAndLetTheComputerPlay(s);
            s.Do("wait 1");
            Assert.Equal("Player2", map.TilesTable[11, 4].OwnerName);
            Assert.True(MapGO.isOver);
            Assert.Equal(EndGameResults.DEFEAT, UIManager.matchResult);
            Assert.True(UIManager.instance.end_Panel.activeSelf);
            // The text is compared with the localized "txt-defeat" string.
            Assert.Equal(LocalizationManager.Translate("txt-defeat"), UIManager.instance.victoryDefeat_Text.text);
        }

        [Fact]
        public void TheComputerBuysANeutralComputerPlayerIntoItsFaction()
        {
            // The try/finally puts ISHistoricalFocus back to true, so later tests do not run with
            // it off.
            try
            {
                // The steps are the same as NewGame's with map 1, except that historical focus is
                // turned off first.
                var s = Play.Start();
                // A quick game without historical focus (the computer may buy alliances).
                s.Do("PlayerSettings.GetInstance().ISHistoricalFocus = false");
                s.Do("PlayerSettings.GetInstance().Upkeep = true");
                s.Do("MainMenu.OpenQuickGamePanel()");
                s.Do("wait 0.5");
                s.Do("TwoPlayers.MapChoice(MainMenu.listOfAllMapsQuickGame[1])");
                s.Do("wait 0.5");
                s.Do("GameData.GetInstance().listOfPlayers[0].IsComputer = false");
                s.Do("GameData.GetInstance().listOfPlayers[0].IsPlayingFirst = true");
                s.Do("TwoPlayers.Start2PlayersGame(true)");
                s.Do("wait 1");
                s.Do("MapGO.instance.StartScenario()");
                var (me, enemy, ally) = (Turns.currPlayer, GameData.GetInstance().listOfPlayers[1], GameData.GetInstance().listOfPlayers[2]);
                // Test setting: our computer ally has left for neutrality, and the enemy's treasury is full.
                ally.ChangeFaction("Neutral");
                // The ally leaves for neutrality, and the enemy gets a large treasury.
                enemy.MoneyAmount = 20000;
                // Both treasuries are recorded so the price of the alliance can be seen to move.
                int allyMoney = ally.MoneyAmount, enemyMoney = enemy.MoneyAmount;
                EndTurnAndLetTheComputerPlay(s);
                // After the computer's turn, the neutral has joined the enemy's faction, allied to
                // it and at war with Player1.
                Assert.Equal(enemy.Faction, ally.Faction);
                Assert.True(ally.IsAlliedWith(enemy));
                Assert.True(ally.IsAtWarWith(me));
                // The enemy paid the price of the alliance to the neutral.
                Assert.True(ally.MoneyAmount > allyMoney);
                // The enemy paid, and the neutral received money.
                Assert.True(enemy.MoneyAmount < enemyMoney);
                Assert.True(Exceptions.Length == 0, Log.ToString());
            }
            finally { PlayerSettings.GetInstance().ISHistoricalFocus = true; }
        }
    }
}
