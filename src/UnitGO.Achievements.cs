/*
 * Checks running totals on this unit and on the current player against fixed thresholds, then
 * unlocks achievements or adds to player stats through SteamManager. CheckAchievements only does
 * anything in iron-man mode, for a human-owned unit whose owner is the player whose turn it is,
 * and never on an AI-only map. Most checks read counters on the unit or on Turns.currPlayer. The
 * last block instead reads the map's selected unit and that unit's target, so its result depends
 * on the selection at call time. This part of the class also holds cached previous UI values and a
 * small supply-route record type.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.Events;
using Newtonsoft.Json;
using SimpleFileBrowser;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Linq.Expressions;

public partial class UnitGO : MonoBehaviour
{

    /// <summary>
    /// Serialized, so each prefab can set its own value in the inspector; 25 is only the default.
    /// </summary>
    [SerializeField] float _speed = 25f;

    // In-Game UI values
    private int _prevHPtextValue = -1;
    /// <summary>
    /// Each cache starts at -1, which differs from any non-negative value a stat can take.
    /// </summary>
    private int _prevRangeTextValue = -1;
    private int _prevMPtextValue = -1;
    private int _prevSuffixTextValue = -1;
    private double _prevAirAttackTextValue = -1;
    private double _prevSoftAttackTextValue = -1;
    private double _prevHardAttackTextValue = -1;

    /// <summary>
    /// Declared as short rather than int, and starts at -1 like the UI caches above.
    /// </summary>
    private short _prevUnitLevel = -1;

	/// <summary>
	/// Runs every check in sequence and never returns early once an achievement is unlocked, so one
	/// call can unlock several tiers together. Each higher tier repeats the lower tier's test with
	/// a bigger threshold. A later call that still qualifies passes the same names to
	/// SteamManager.UnlockAchievement again, and each stat call passes an increment of 1 every time
	/// its condition holds.
	/// </summary>
	private void CheckAchievements()
    {
		// Outside iron-man mode, nothing below runs.
		if (!GameData.GetInstance().ironManMode)
		{
			return;
		}

		// Computer-owned units and AI-only maps are excluded before any counter is read.
		if (unit.OwnerPlayer.IsComputer || MapGO.IsAIOnly)
        {
            return;
        }
        
        // Compares player references, so only the player whose turn it is can earn anything here.
        if(unit.OwnerPlayer != Turns.currPlayer)
        {
            return;
        }

        // Tiers are cumulative: a SafariKillCount of 12 passes the 5 and 10 tests, unlocking
        // bronze and silver in one call but not gold.
        if (unit.OwnerPlayer != null && unit.OwnerPlayer.SafariKillCount >= 5)
        {
            SteamManager.UnlockAchievement("Safari bronze");
        }

        if (unit.OwnerPlayer != null && unit.OwnerPlayer.SafariKillCount >= 10)
        {
            SteamManager.UnlockAchievement("Safari silver");
        }

        if (unit.OwnerPlayer != null && unit.OwnerPlayer.SafariKillCount >= 20)
        {
            SteamManager.UnlockAchievement("Safari gold");
        }

        // These tiers count units lost, not kills; 50 losses reaches bronze and silver.
        if (unit.OwnerPlayer != null && unit.OwnerPlayer.TotalUnitsLost >= 10)
        {
            SteamManager.UnlockAchievement("Statistics bronze");
        }

        if (unit.OwnerPlayer != null && unit.OwnerPlayer.TotalUnitsLost >= 50)
        {
            SteamManager.UnlockAchievement("Statistics silver");
        }

        if (unit.OwnerPlayer != null && unit.OwnerPlayer.TotalUnitsLost >= 100)
        {
            SteamManager.UnlockAchievement("Statistics gold");
        }

        // Distance tiers are 100, 500 and 1000 of whatever unit TotalDistance accumulates in.
        if (unit.TotalDistance >= 100)
        {
            SteamManager.UnlockAchievement("Globetrotter_Bronze");
        }

        if (unit.TotalDistance >= 500)
        {
            SteamManager.UnlockAchievement("Globetrotter_Silver");
        }

        if (unit.TotalDistance >= 1000)
        {
            SteamManager.UnlockAchievement("Globetrotter_Gold");
        }

        // Needs both a hero on this unit and the unit being dead at the moment of the check.
        if (unit.Hero != null && unit.IsDead)
        {
            SteamManager.UnlockAchievement("LoseHero");
        }        
        
        // Money and conquest tiers read Turns.currPlayer directly; after the guard above, that is
        // the same player as this unit's owner.
        if (Turns.currPlayer.MoneyAmount >= 1500)
        {
            SteamManager.UnlockAchievement("MoneyIsNice_Bronze");
        }

        if (Turns.currPlayer.MoneyAmount >= 5000)
        {
            SteamManager.UnlockAchievement("MoneyIsNice_Silver");
        }

        if (Turns.currPlayer.MoneyAmount >= 10000)
        {
            SteamManager.UnlockAchievement("MoneyIsNice_Gold");
        }

        if (Turns.currPlayer.NumberOfVPEverConquered >= 100)
        {
            SteamManager.UnlockAchievement("Conqueror_Bronze");
        }

        if (Turns.currPlayer.NumberOfVPEverConquered >= 250)
        {
            SteamManager.UnlockAchievement("Conqueror_Silver");
        }

        if (Turns.currPlayer.NumberOfVPEverConquered >= 500)
        {
            SteamManager.UnlockAchievement("Conqueror_Gold");
        }

        // Unlocks for any paratrooper whose IsDropable flag is false.
        if (!unit.IsDropable && unit.IsParatrooper)
        {
            SteamManager.UnlockAchievement("Airborne");
        }
        
        // TotalKill is per unit, so a single unit must reach 10, 50 or 100 kills by itself.
        if(unit.TotalKill >= 10)
        {
            SteamManager.UnlockAchievement("Kill_Bronze");
        }
        
        if(unit.TotalKill >= 50)
        {
            SteamManager.UnlockAchievement("Kill_Silver");
        }
              
        if(unit.TotalKill >= 100)
        {
            SteamManager.UnlockAchievement("Kill_Gold");
        }

        // Air kills are the sum of three counters: 2 fighter, 1 heavy bomber and 2 CAS kills total
        // 5, which reaches bronze only.
        if(unit.Type == "Plane")
        {
            if(unit.FighterKill + unit.HeavyBomberKill + unit.CASKill >= 5)
            {
                SteamManager.UnlockAchievement("Air Ace Bronze");
            }

            if (unit.FighterKill + unit.HeavyBomberKill + unit.CASKill >= 10)
            {
                SteamManager.UnlockAchievement("Air Ace Silver");
            }

            if (unit.FighterKill + unit.HeavyBomberKill + unit.CASKill >= 15)
            {
                SteamManager.UnlockAchievement("Air Ace Gold");
            }
        }

        // Only units whose FilterType is antitank have their TankKill counted toward these tiers.
        if(unit.FilterType == "FilterAntitank")
        {
            if(unit.TankKill >= 5)
            {
                SteamManager.UnlockAchievement("Antitank Bronze");
            }

            if (unit.TankKill >= 10)
            {
                SteamManager.UnlockAchievement("Antitank Silver");
            }

            if (unit.TankKill >= 15)
            {
                SteamManager.UnlockAchievement("Antitank Gold");
            }
        }

        // Uses the same 5/10/15 tiers as antitank, but the boat-filter test sits inside each
        // condition instead of an enclosing if.
        if(unit.BoatKill >= 5 && unit.FilterType == "FilterBoat")
        {
            SteamManager.UnlockAchievement("Terror of the sea Bronze");
        }

        if (unit.BoatKill >= 10 && unit.FilterType == "FilterBoat")
        {
            SteamManager.UnlockAchievement("Terror of the sea Silver");
        }

        if (unit.BoatKill >= 15 && unit.FilterType == "FilterBoat")
        {
            SteamManager.UnlockAchievement("Terror of the sea Gold");
        }

        // One boat kill by a submarine is enough.
        if(unit.IsSubmarine && unit.BoatKill > 0)
        {
            SteamManager.UnlockAchievement("Wolfpack");
        }
        
        // From here on, the checks look at the map's selected unit and its target, not at this
        // unit. A null selection skips the whole block.
        if(MapGO.selectedUnitGO != null)
        {
            // The captured-units stat only increases when the surrender condition also holds for a
            // human-owned selected unit.
            if(_surrendered && !MapGO.selectedUnitGO.unit.OwnerPlayer.IsComputer)
            {
                SteamManager.UnlockAchievement("Surrender");

                if (_captured)
                {
                    SteamManager.instance.AddPlayerStat("Most captured units", 1);
                }
            }

            // Each target check tests targetedUnitGO for null again, because the selected unit may
            // have no target.
            if(MapGO.selectedUnitGO.targetedUnitGO != null)
            {
                if (MapGO.selectedUnitGO.targetedUnitGO.isRetreating && !MapGO.selectedUnitGO.unit.OwnerPlayer.IsComputer)
                {
                    SteamManager.UnlockAchievement("Retreat");
                }
            }
            
            if(MapGO.selectedUnitGO.targetedUnitGO != null)
            {
                if (MapGO.selectedUnitGO.targetedUnitGO.unit.IsDead && MapGO.selectedUnitGO.targetedUnitGO.unit.IsCommander)
                {
                    SteamManager.UnlockAchievement("Regicide");
                }
            }
            
            if(MapGO.selectedUnitGO.targetedUnitGO != null)
            {
                if (MapGO.selectedUnitGO.targetedUnitGO.unit.IsDead && MapGO.selectedUnitGO.targetedUnitGO.unit.IsConvoy)
                {
                    SteamManager.UnlockAchievement("Convoy killer");
                }
            }
            
            if(MapGO.selectedUnitGO.targetedUnitGO != null)
            {
                if (MapGO.selectedUnitGO.targetedUnitGO.unit.IsDead && MapGO.selectedUnitGO.targetedUnitGO.unit.IsCarrier)
                {
                    SteamManager.UnlockAchievement("Carrier killer");
                }
            }
            
            if(MapGO.selectedUnitGO.targetedUnitGO != null)
            {
                // Battleships are recognised by a case-sensitive substring of the target's Name,
                // not by a flag.
                if (MapGO.selectedUnitGO.targetedUnitGO.unit.IsDead && MapGO.selectedUnitGO.targetedUnitGO.unit.Name.Contains("battleship"))
                {
                    SteamManager.UnlockAchievement("Battleship killer");
                }
            }
            
            if(MapGO.selectedUnitGO.targetedUnitGO != null)
            {
                if (MapGO.selectedUnitGO.targetedUnitGO.unit.IsDead && MapGO.selectedUnitGO.targetedUnitGO.unit.IsPartisans)
                {
                    SteamManager.UnlockAchievement("Crush the rebellion");
                }
            }

            // A dead target adds 1 to every per-type stat whose FilterType or Type it matches. For
            // example, a dead target with FilterType tank adds to tank kills and also to the
            // overall count below.
            if (MapGO.selectedUnitGO.targetedUnitGO != null)
            {
                if (MapGO.selectedUnitGO.targetedUnitGO.unit.IsDead)
                {
                    if (MapGO.selectedUnitGO.targetedUnitGO.unit.FilterType == "FilterTank")
                    {
                        SteamManager.instance.AddPlayerStat("Most tank kills", 1);
                    }

                    if (MapGO.selectedUnitGO.targetedUnitGO.unit.FilterType == "FilterBoat")
                    {
                        SteamManager.instance.AddPlayerStat("Most ship kills", 1);
                    }

                    if (MapGO.selectedUnitGO.targetedUnitGO.unit.Type == "Plane")
                    {
                        SteamManager.instance.AddPlayerStat("Most plane kills", 1);
                    }

                    if (MapGO.selectedUnitGO.targetedUnitGO.unit.Type == "Infantry")
                    {
                        SteamManager.instance.AddPlayerStat("Most infantry kills", 1);
                    }

                    if (MapGO.selectedUnitGO.targetedUnitGO.unit.FilterType == "FilterArtillery")
                    {
                        SteamManager.instance.AddPlayerStat("Most artillery kills", 1);
                    }

                    if (MapGO.selectedUnitGO.targetedUnitGO.unit.FilterType == "FilterAA")
                    {
                        SteamManager.instance.AddPlayerStat("Most AA kills", 1);
                    }

                    // Added for every dead target, whatever its type.
                    SteamManager.instance.AddPlayerStat("Most units killed", 1);
                }
            }
        }
    }

    /// <summary>
    /// Value type pairing a source tile with the supply it offers and the path length to reach it;
    /// the constructor sets all three fields.
    /// </summary>
    private struct SupplyRouteData
    {
        public Tile sourceTile;
        public float supplyAmount;
        public int pathLength;
        public SupplyRouteData(Tile p_source, float p_supplyAmount, int p_pathLength)
        {
            this.sourceTile = p_source;
            this.supplyAmount = p_supplyAmount;
            this.pathLength = p_pathLength;
        }
    }
}
