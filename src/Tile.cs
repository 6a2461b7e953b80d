/*
 * A serializable map tile. Its persisted properties describe terrain, ownership, income, manpower
 * and the units standing on it, and its [NonSerialized] fields hold runtime caches and pathfinding
 * scratch state that are not saved. SetRuntimeOptimizations turns the string Type, FilterType,
 * Season and Name into enumType, enumSeason and flags, and most methods branch on those cached
 * values, so it has to run first. SetupForAStar resets the per-search fields before each
 * pathfinding pass. Destroying a tile appends " destroyed" to Name, and IsDestroyable, DestroyTile
 * and GetLocalizedDisplayName all test for that suffix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Tile
{
	public string Name { get; set; }
	public string Type { get; set; }
	public string FilterType { get; set; }
	public string Season { get; set; }
	public string OwnerName { get; set; }
	public string OriginalCountryOwner { get; set; }
	public string CityName { get; set; }
	public byte MPCost { get; set; }
	public byte NumberOfTurnsAtLowProd { get; set; }
	public short DamageModificator { get; set; }
	public short MoneyReward { get; set; }
	public short MoneyProductionPerTurn { get; set; }
	public short OccupiedMoneyProductionPerTurn { get; set; }
	public byte NumberOfTurnsSinceVPGotCaptured { get; set; }
	public int EditorOverwrite_manpower { get; set; }
	public short EditorOverwrite_income { get; set; }
	public int Manpower { get; set; }
	public int OccupiedManpower { get; set; }
	public bool IsVictoryPoint { get; set; }
	public bool PrimaryObjective { get; set; }
	public bool SecondaryObjective { get; set; }
	public bool IsBridgeDestroyed { get; set; }
	public bool IsOfficial { get; set; }
	public bool IsReinforcementTile { get; set; }
	public bool Bridge { get; set; }
	public bool Railroad { get; set; }
	public bool Capturable { get; set; }
	public bool CanFreezeInWinter { get; set; }
	public bool SeasonNeverChanges { get; set; }
	public Unit GroundUnit { get; set; }
	public Unit AirUnit { get; set; }

	[NonSerialized] public short? landAreaIndex;
	[NonSerialized] public short? seaAreaIndex;
	[NonSerialized] public short? riverAreaIndex;
	[NonSerialized] public short PosX;
	[NonSerialized] public short PosY;
	[NonSerialized] public bool isFrozen;
	[NonSerialized] public bool isBorderHex;
	[NonSerialized] public List<Tile> neighbours;
	[NonSerialized] public Player ownerPlayer;
	[NonSerialized] public Player terrainOwner;
	[NonSerialized] public bool isVisible;
	[NonSerialized] public bool isRoadOrPlain;
	[NonSerialized] public TileTypes enumType;
	[NonSerialized] public TileSeason enumSeason;
	/// <summary>
	/// The A* scratch fields parent, cost, visited, OnQueue and applyZoneOfControl are reset by
	/// SetupForAStar before every search.
	/// </summary>
	[NonSerialized] public Tile parent;
	[NonSerialized] public TileGO tileGO;
	[NonSerialized] public int cost;
	[NonSerialized] public bool hasTerrainOwnerPlayer;
	[NonSerialized] public bool hasOwnerPlayer;
	[NonSerialized] public bool visited;
	[NonSerialized] public bool OnQueue;
	[NonSerialized] public bool isShortestPath;
	[NonSerialized] public bool applyZoneOfControl;
	[NonSerialized] public string terrainOwnerName;
	[NonSerialized] public byte amountOfNeighbours;
	[NonSerialized] public bool isCoastLineTile;
	[NonSerialized] public bool isJungleTile;
	[NonSerialized] public bool isLakeTile;
	[NonSerialized] public bool isNavalConvoyRoute;
	[NonSerialized] public bool isOccupied;
	[NonSerialized] public bool searched;
	[NonSerialized] public bool isPartOfArea;
	[NonSerialized] public bool isValidHarbourForAI;
	[NonSerialized] public bool isSonarTile;
	[NonSerialized] public bool isRADARtile;
	[NonSerialized] public bool unreachable;
	[NonSerialized] public bool hasRoads;
	[NonSerialized] public bool hasBeenLinked;

	public bool HasEnemyAround(Unit p_unitToCheckWith)
	{
		// Planes never report nearby enemies. For other units each neighbour is checked, so
		// neighbours must already be filled in.
		if (p_unitToCheckWith.Type != "Plane")
		{
			foreach (Tile tile in neighbours)
			{
				// An enemy counts only if it belongs to a different Faction and its tile sprite is
				// not tinted with the fog-of-war colour.
				if (tile.GroundUnit != null && tile.GroundUnit.OwnerPlayer != null && tile.GroundUnit.OwnerPlayer.Faction != p_unitToCheckWith.OwnerPlayer.Faction && tile.tileGO.GetComponent<SpriteRenderer>().color != MainMenu.fogOfWarColor) return true;
				
			}
		}
		return false;
	}

	/// <summary>
	/// Check if the trench is a fortification alright;
	/// </summary>
	public bool IsWW1TrenchTile()
	{
		if (enumType != TileTypes.TRENCH) return false;
		
		// Returns true only for trench tiles when the map year is outside 1914–1919. For example,
		// 1916 gives false and 1940 gives true.
		return GameData.GetInstance().map.Date.Year < 1914 || GameData.GetInstance().map.Date.Year > 1919;
	}

	public void SetupForAStar()
	{
		parent = null;
		visited = false;
		OnQueue = false;
		// int.MaxValue marks the tile as unreached, so any real path cost compares lower.
		cost = int.MaxValue;
		applyZoneOfControl = false;
		isSonarTile = false;
		isRADARtile = false;
		// Owner null checks and the terrain owner's name are cached here for the search to read.
		// The name is empty when there is no terrain owner.
		hasOwnerPlayer = ownerPlayer != null;
		hasTerrainOwnerPlayer = terrainOwner != null;
		terrainOwnerName = hasTerrainOwnerPlayer ? terrainOwner.Name : string.Empty;
	}

	/// <summary>
	/// Gets the number of turns after which the tile should no longer. Used for the automatic repair mechanism
	/// </summary>
	public byte GetDestroyedTurnsAmount()
	{
		// Airports get 3 turns and cities 4. Factories, refineries and every other type get 5.
		return enumType == TileTypes.AIRPORT ? (byte)3 : enumType == TileTypes.CITY ? (byte)4 : enumType == TileTypes.FACTORY || enumType == TileTypes.REFINERY ? (byte)5 : (byte)5;
	}
	
	/// <summary>
	/// Determines whether this object can be destroyed or not.
	/// </summary>
	/// <returns><c>true</c> when this instance can be destroyed, otherwise, <c>false</c>.</returns>
	public bool IsDestroyable()
	{
		// Only bridges or victory points qualify. A non-bridge victory point must also carry the
		// FilterVP or FilterHarbour filter.
		if (!Bridge && !IsVictoryPoint) return false;

		if (Name.Contains("destroyed")) return false;
		
		if (!Bridge && FilterType != "FilterVP" && FilterType != "FilterHarbour") return false;

		// The throwaway Tile only serves as a sprite lookup key. Without a matching "<Name>
		// destroyed" sprite for the same Type and Season, the tile cannot be destroyed.
		if (StaticClass.GetTileSprite(new Tile { Name = Name + " destroyed", Type = Type, Season = Season }) == null) return false;

		return true;
	}

	/// <summary>
	/// Destroys this object.
	/// </summary>
	public void DestroyTile(bool p_sendRPC)
	{
		// Returns early when the tile is already destroyed, so a second call does not append the
		// suffix twice or restart the countdown.
		if (Name.Contains("destroyed"))
		{
			return;
		}

		// The suffix changes the sprite chosen by SetSprite below and marks the tile as destroyed
		// for the other checks.
		Name += " destroyed";

		if (Bridge)
		{
			IsBridgeDestroyed = true;
		}

		// Starts the low-production countdown from the per-type value.
		NumberOfTurnsAtLowProd = GetDestroyedTurnsAmount();
		tileGO.SetSprite();

		if (p_sendRPC)
		{
			// Sends the changed tile and its position to the other clients.
			Turns.instance.Execute_RPC("RPC_SyncTile", "O", this, PosX, PosY);
		}
	}
	
	public void SetRuntimeOptimizations()
	{
		// The type must be set first because the flags below read enumType.
		SetTileType();
		SetTileSeason();
		isRoadOrPlain = enumType == TileTypes.PLAIN || enumType == TileTypes.ROAD;
		isCoastLineTile = enumType == TileTypes.SEA && this.FilterType == "FilterCoast";
		// The check is case-insensitive, so "Jungle" and "jungle" both match.
		isJungleTile = Name.ToLower().Contains("jungle");
		// A convoy route is a capturable sea victory point that produces income.
		isNavalConvoyRoute = this.MoneyProductionPerTurn > 0 && this.IsVictoryPoint && this.Capturable && enumType == TileTypes.SEA;
	}

	public void SetTileType()
	{
		if (Type == "Sea")
		{
			enumType = TileTypes.SEA;
			isLakeTile = Name == "Lake";
		}
		else if (FilterType == "FilterForest") enumType = TileTypes.FOREST;
		else if (Type == "Plain" || Type == "Road") enumType = TileTypes.PLAIN;
		else if (Type == "Road") enumType = TileTypes.ROAD;
		else if (Type == "Hill") enumType = TileTypes.HILL;
		else if (Type == "Marsh") enumType = TileTypes.MARSH;
		else if (Type == "River") enumType = TileTypes.RIVER;
		else if (Type == "City") enumType = TileTypes.CITY;
		else if (Type == "Airport") enumType = TileTypes.AIRPORT;
		else if (Type == "Harbour") enumType = TileTypes.HARBOUR;
		else if (Type == "Mountain") enumType = TileTypes.MOUNTAIN;
		else if (Type == "Factory") enumType = TileTypes.FACTORY;
		else if (Type == "Refinery") enumType = TileTypes.REFINERY;
		else if (Type == "Trench") enumType = TileTypes.TRENCH;
	}

	public void SetTileSeason()
	{
		// Any other Season value, including null, counts as summer.
		if (Season == "Winter") enumSeason = TileSeason.WINTER;
		else if (Season == "Desert") enumSeason = TileSeason.DESERT;
		else enumSeason = TileSeason.SUMMER;
	}

	/// <summary>
	/// Gets the minimum manpower required for a tile to work
	/// </summary>
	public byte GetMinimumOccupancyForWork()
	{
		// Checks run in order on the lower-cased Name. A city named "Old Town City" hits the
		// "town" rule first and needs 3, not 5.
		if (enumType == TileTypes.AIRPORT || this.Name.ToLower().Contains("village")) return 2;
		if (enumType == TileTypes.CITY && this.Name.ToLower().Contains("town")) return 3;
		if (enumType == TileTypes.FACTORY || enumType == TileTypes.HARBOUR || (enumType == TileTypes.CITY && this.Name.ToLower().Contains("city"))) return 5;
		
		return 3; //Craft, Refineries, ...
	}

	public string GetLocalizedDisplayName()
	{
		string displayName;

		if (IsReinforcementTile)
		{
			displayName = LocalizationManager.Translate("Reinforcement tile");
		}
		else if (Type == "City")
		{
			// City names are translated without the destroyed suffix so the base name's key is
			// used.
			displayName = LocalizationManager.Translate(Name.Replace(" destroyed", String.Empty));
		}
		else if (Type == "Trench")
		{
			displayName = LocalizationManager.Translate("Fortifications");
		}
		else if (Name == "Lake")
		{
			displayName = LocalizationManager.Translate("Lake");
		}
		else if(Name.Contains("SmallHarbour"))
        {
			displayName = LocalizationManager.Translate("Small harbour");
		}
		else if (Bridge)
		{
			displayName = LocalizationManager.Translate("Bridge");
		}
		else if (Railroad)
		{
			displayName = LocalizationManager.Translate("Railroad");
		}
		else if (isNavalConvoyRoute)
		{
			displayName = LocalizationManager.Translate("Naval Convoy Route");
		}
		else
		{
			displayName = LocalizationManager.Translate(Type);
		}

		// When a specific key has no translation, falls back to the translated Type.
		if (displayName == "No translation")
		{
			displayName = LocalizationManager.Translate(Type);
		}

		// Removes the suffix from any remaining display name, such as one produced by the Type
		// fallback.
		if (displayName.Contains("destroyed"))
		{
			displayName = displayName.Replace(" destroyed", "");
		}

		return displayName;
	}

	public int GetAnnexTileCost(Player p_playerRequesting)
	{
		// Costs 50 times the per-turn income, with a flat 750 for tiles without income. For
		// example, income 12 gives 600.
		return MoneyProductionPerTurn != 0 ? MoneyProductionPerTurn * 50 : 750;
	}
	
	public int GetRequestOwnershipCost(Player p_playerRequesting)
	{
		if (this.MoneyProductionPerTurn == 0)
		{
			// Recalculates the owner's income first, so this call changes the owner's baseIncome
			// as a side effect. It requires ownerPlayer to be non-null.
			ownerPlayer.CalculateTurnIncome();
			return ownerPlayer.baseIncome;		
		}
		
		// With income 10, the cost is 150 when the requester's country originally owned the tile,
		// 1000 when the current owner did, and 500 otherwise.
		return OriginalCountryOwner == p_playerRequesting.Country ? MoneyProductionPerTurn * 15 : OriginalCountryOwner == ownerPlayer.Country ? MoneyProductionPerTurn * 100 : MoneyProductionPerTurn * 50;
	}

	public int GetTileSuppliesPenalty(Unit p_unit)
	{
		//this terrain type is difficult terrain. Units generally travel slower.
		if (Railroad) return 0; //ignore difficult terrain if a tile has a railroad.

		// Types outside the switch return MPCost unchanged.
		int returnValue = MPCost;

		switch (enumType)
		{
			case TileTypes.RIVER:
			case TileTypes.MARSH:
			case TileTypes.FOREST:
			{
				returnValue *= 2;
				break;
			}
			case TileTypes.HILL:
			{
				returnValue *= 3;
				// Integer division rounds down. With MPCost 1 on a hill, the cost is 3, or 1 for
				// mountaineers.
				if (p_unit.IsMountaineer) returnValue /= 2;
				break;
			}
			case TileTypes.MOUNTAIN:
			{
				returnValue *= 4;
				if (p_unit.IsMountaineer) returnValue /= 2;
				break;
			}
		}

		return returnValue;
	}

	public void SetBorderHex()
	{
		// Resets the flag first so recomputing clears a stale value. Tiles without a terrain owner
		// are never border hexes.
		isBorderHex = false;

		if (terrainOwner == null) return;

		foreach (Tile tile in neighbours)
		{
			// A neighbour with no terrain owner does not make a border.
			if (tile.terrainOwner != null && tile.terrainOwner != terrainOwner)
			{
				isBorderHex = true;
				return;
			}
		}
	}

	public bool IsValidSupplySource()
	{
		// The tile is a supply source when it is an allied victory point of reinforcement, city,
		// harbour or airport kind, or when it holds an allied supply-depot unit. The first part
		// reads ownerPlayer whenever IsVictoryPoint is true.
		return (IsVictoryPoint && ownerPlayer.isAlliedWithGivenPlayer && (IsReinforcementTile || enumType == TileTypes.CITY || enumType == TileTypes.HARBOUR || enumType == TileTypes.AIRPORT)) || (GroundUnit != null && GroundUnit.IsSupplyDepot && GroundUnit.OwnerPlayer.isAlliedWithGivenPlayer);
	}
}
