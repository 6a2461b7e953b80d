// The official tiles database: one Tile per name and season ("Summer", "Winter", "Desert", as
// MainMenu.listOfAllSeasons), with the names the code looks for (Tile.SetTileType,
// StaticClass.SetAutoCoasts / GetTileSprite, MapGeneratorGO, TileEditorGO's auto roads, rivers and
// bridges, TileGO.BuildTile, MapGO's legacy desert names, the income and manpower rules of Player).
// StaticClass.UpdateTilesData keys the list by Name + Season, so each pair appears once.
using System.Collections.Generic;

static class Tiles
{
    public static readonly string[] Seasons = { "Summer", "Winter", "Desert" };

    public static List<Tile> Build()
    {
        var list = new List<Tile>();
        foreach (string season in Seasons)
        {
            bool desert = season == "Desert";

            // Open terrain (editor palette "terrain").
            list.Add(T("Plain", "Plain", "FilterTerrain", season, mp: 2, dm: 0));
            list.Add(T("Hill", "Hill", "FilterTerrain", season, mp: 3, dm: 25));
            list.Add(T("Mountain", "Mountain", "FilterTerrain", season, mp: 5, dm: 40));
            list.Add(T("Marsh", "Marsh", "FilterTerrain", season, mp: 4, dm: -10));
            if (desert)
            {
                list.Add(T("Dunes", "Plain", "FilterTerrain", season, mp: 3, dm: 5));
                list.Add(T("Desert rocks", "Plain", "FilterTerrain", season, mp: 3, dm: 10));
            }

            // Forests: FilterForest makes them TileTypes.FOREST whatever their Type.
            list.Add(T("ThinForest", "ThinForest", "FilterForest", season, mp: 3, dm: 15));
            if (!desert)
            {
                list.Add(T("ThickForest", "ThickForest", "FilterForest", season, mp: 4, dm: 25));
                list.Add(T("Bocage", "Bocage", "FilterForest", season, mp: 3, dm: 20));
                list.Add(T("HillForest", "Hill", "FilterForest", season, mp: 4, dm: 30));
            }
            if (season == "Summer")
            {
                list.Add(T("Jungle", "ThickForest", "FilterForest", season, mp: 4, dm: 25));
            }

            // Roads and railroads (auto-road pieces of TileEditorGO).
            list.Add(T("Road", "Road", "FilterRoad", season, mp: 1, dm: 0));
            foreach (int n in new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 })
                list.Add(T("Road" + n, "Road", "FilterRoad", season, mp: 1, dm: 0));
            list.Add(Rail(T("Railroad", "Road", "FilterRailroad", season, mp: 1, dm: 0)));
            for (int n = 1; n <= 9; n++)
                list.Add(Rail(T("Railroad" + n, "Road", "FilterRailroad", season, mp: 1, dm: 0)));

            // Rivers and bridges. A bridge carries its road over the river, so its Type is "Road":
            // the movement code stops a ground unit at a River tile whatever its Bridge flag, and at
            // a bridge only once the bridge is destroyed (IsBridgeDestroyed).
            list.Add(T("River", "River", "FilterRiver", season, mp: 4, dm: -10));
            for (int n = 1; n <= 9; n++)
                list.Add(T("River" + n, "River", "FilterRiver", season, mp: 4, dm: -10));
            list.Add(Bridge(T("River2Bridge", "Road", "FilterRoadBridge", season, mp: 1, dm: 0)));
            for (int n = 1; n <= 3; n++)
                list.Add(Bridge(T("Bridge" + n, "Road", "FilterRoadBridge", season, mp: 1, dm: 0)));
            for (int n = 1; n <= 3; n++)
                list.Add(Rail(Bridge(T("RailroadBridge" + n, "Road", "FilterRailroadBridge", season, mp: 1, dm: 0))));

            // Victory points: towns, industry, airports, harbours (income per turn, manpower).
            // Income is set against the unit prices (Unit.CalculateAndSetUnitPrice: about 150 to
            // 300 a unit) and their upkeep (5% of the price a turn, Unit.GetUpkeepCost): the six
            // VPs of a quick-game side earn 180 to 375 a turn, about two to three and a half times
            // the upkeep of its starting army (about 110), so that with upkeep on every side
            // keeps a clear surplus and the computer, whose purchases stop when upkeep passes 60
            // to 95% of its income (AI.GetUpkeepThresholdForAcceptingNewUnits), can buy units.
            list.Add(VP(T("Village", "City", "FilterVP", season, mp: 1, dm: 15), income: 15, manpower: 10000));
            list.Add(VP(T("Town", "City", "FilterVP", season, mp: 1, dm: 20), income: 45, manpower: 25000));
            list.Add(VP(T("City", "City", "FilterVP", season, mp: 1, dm: 30), income: 90, manpower: 60000));
            if (season == "Summer")
                list.Add(VP(T("JungleVillage", "City", "FilterVP", season, mp: 1, dm: 20), income: 15, manpower: 8000));
            list.Add(VP(T("Factory", "Factory", "FilterVP", season, mp: 1, dm: 20), income: 120, manpower: 15000));
            list.Add(VP(T("Refinery", "Refinery", "FilterVP", season, mp: 1, dm: 15), income: 90, manpower: 8000));
            list.Add(VP(T("Airport", "Airport", "FilterVP", season, mp: 1, dm: 10), income: 30, manpower: 5000));
            // Harbours, plain and with the sea-side suffix 1-6 that MapGeneratorGO appends.
            foreach (string suffix in new[] { "", "1", "2", "3", "4", "5", "6" })
            {
                list.Add(VP(T("Harbour" + suffix, "Harbour", "FilterHarbour", season, mp: 1, dm: 20), income: 75, manpower: 20000));
                list.Add(VP(T("SmallHarbour" + suffix, "Harbour", "FilterHarbour", season, mp: 1, dm: 15), income: 30, manpower: 8000));
            }
            Tile reinforcement = VP(T("Reinforcement", "Plain", "FilterVP", season, mp: 1, dm: 0), income: 0, manpower: 0);
            reinforcement.IsReinforcementTile = true;
            reinforcement.Capturable = false;
            list.Add(reinforcement);
            Tile seaReinforcement = VP(T("Sea reinforcement", "Sea", "FilterVP", season, mp: 1, dm: 0), income: 0, manpower: 0);
            seaReinforcement.IsReinforcementTile = true;
            seaReinforcement.Capturable = false;
            list.Add(seaReinforcement);
            list.Add(VP(T("Convoy route", "Sea", "FilterVP", season, mp: 1, dm: 0), income: 30, manpower: 0));

            // Fortifications (built by the "Trenches" unit, TileGO.BuildTile).
            list.Add(T("Trenches", "Trench", "FilterDefense", season, mp: 3, dm: 40));

            // Sea: open sea, lake and the coast pieces of StaticClass.SetAutoCoasts.
            list.Add(T("Sea", "Sea", "FilterCoast", season, mp: 1, dm: 0));
            list.Add(T("Lake", "Sea", "FilterCoast", season, mp: 1, dm: 0));
            for (int n = 1; n <= 63; n++)
            {
                if (n >= 28 && n <= 31) continue; // not coast pieces; "Coast31" is read as "Lake"
                list.Add(T("Coast" + n, "Sea", "FilterCoast", season, mp: 1, dm: 0));
            }
        }
        return list;
    }

    static Tile T(string name, string type, string filter, string season, int mp, int dm)
    {
        return new Tile
        {
            Name = name,
            Type = type,
            FilterType = filter,
            Season = season,
            MPCost = (byte)mp,
            DamageModificator = (short)dm,
            IsOfficial = true,
        };
    }

    static Tile VP(Tile t, int income, int manpower)
    {
        t.MoneyProductionPerTurn = (short)income;
        t.OccupiedMoneyProductionPerTurn = (short)(income / 2);
        t.MoneyReward = (short)(income * 5);
        t.Manpower = manpower;
        t.OccupiedManpower = manpower * 3 / 10;
        t.Capturable = true;
        return t;
    }

    static Tile Rail(Tile t) { t.Railroad = true; return t; }

    static Tile Bridge(Tile t) { t.Bridge = true; return t; }

    /// <summary>A copy of the catalogue tile for a map square, as the editor paints one.</summary>
    public static Tile Place(List<Tile> catalogue, string name, string season, short x, short y)
    {
        Tile source = catalogue.Find(t => t.Name == name && t.Season == season);
        if (source == null) throw new System.Exception("No official tile " + name + " / " + season);
        var tile = new Tile { Name = source.Name, Season = source.Season, PosX = x, PosY = y };
        StaticClass.UpdateTileProperties(tile, source);
        return tile;
    }
}
