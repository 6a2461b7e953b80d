/*
 * Checks three game rules: how experience moves a unit's level and hit points, that the named
 * parts of an attack's damage add up to its final damage and that entrenchment lowers it, and that
 * the paid music track appears only when its content is owned. The level test builds a bare Unit.
 * The other two call GameTests.NewGame first, so they read a freshly started game.
 */
using System.Linq;
using Steamworks;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules that the jobs rest on: levels, the damage breakdown, the paid music.</summary>
    public class RulesTests
    {
        [Fact]
        public void ExperienceRaisesTheLevelAndMaxHitPointsAndLosingItLowersThem()
        {
            var unit = new Unit { MaxHP = 100, BaseMaxHP = 100, CurrHP = 100, Lvl = 1 };
            // Nine points leave the unit at level 1, and the tenth point then reaches level 2.
            unit.AddXP(9);
            Assert.Equal(1, unit.Lvl);
            unit.AddXP(1);
            Assert.Equal(2, unit.Lvl);
            // Levelling up raises both the maximum and the current hit points, from 100 to 110
            // here.
            Assert.Equal(110, unit.MaxHP);
            Assert.Equal(110, unit.CurrHP);
            unit.AddXP(60);
            Assert.Equal(Unit.MAX_LEVEL, unit.Lvl);
            // Removing 65 of the 70 points gained brings the unit back to level 1. Its maximum and
            // current hit points return to 100.
            unit.AddXP(-65);
            Assert.Equal(1, unit.Lvl);
            Assert.Equal(100, unit.MaxHP);
            Assert.Equal(100, unit.CurrHP);
        }

        [Fact]
        public void DamageBreakdownAddsUpToTheFinalDamageAndEntrenchmentLowersIt()
        {
            GameTests.NewGame();
            var tank = GameData.GetInstance().map.TilesTable[4, 4].tileGO.groundUnitGO;
            var enemy = GameData.GetInstance().listOfPlayers[1].ListOfUnits.First(u => !u.IsReserve && u.Type != "Plane").unitGO;
            // The same attacker and target are measured twice, once with no entrenchment and once
            // with level 5.
            enemy.unit.EntrenchmentLevel = 0; // Test setting
            int open = tank.unit.GetPotentialDamage(tank, enemy);
            enemy.unit.EntrenchmentLevel = 5; // Test setting
            int dug = tank.unit.GetPotentialDamage(tank, enemy);
            // This sums every public int field of Unit whose name ends in "breakdown", ignoring
            // case. It runs after the second call, so the parts belong to the entrenched attack.
            int parts = typeof(Unit).GetFields().Where(f => f.Name.EndsWith("breakdown", System.StringComparison.OrdinalIgnoreCase) && f.FieldType == typeof(int)).Sum(f => (int)f.GetValue(tank.unit));
            Assert.True(open > 0);
            Assert.True(dug < open);
            Assert.True(tank.unit.entrenchmentBreakdown < 0);
            Assert.Equal(dug, tank.unit.FinalDamage);
            // The parts of the entrenched attack must add up exactly to the stored final damage.
            Assert.Equal(dug, parts);
        }

        [Fact]
        public void PaidMusicIsAddedOnlyWhenItsContentIsOwned()
        {
            var dlc = new AppId_t(1484260);
            GameTests.NewGame();
            // A game started without the content must not list the track.
            Assert.DoesNotContain(SoundManager.instance.listOfAllMusics, m => m.name == "Tobruk");
            try
            {
                // Ownership is switched on only for the second NewGame. The finally block switches
                // it off again, so later tests start with the content unowned even if an assertion
                // here fails.
                SteamApps.StandInSetDlcOwned(dlc, true);
                GameTests.NewGame();
                Assert.Contains(SoundManager.instance.listOfAllMusics, m => m.name == "Tobruk");
                // Owning the content must also unlock the "Supporter" achievement during game
                // start.
                Assert.True(SteamUserStats.GetAchievement("Supporter", out bool unlocked) && unlocked);
            }
            finally { SteamApps.StandInSetDlcOwned(dlc, false); }
        }
    }
}
