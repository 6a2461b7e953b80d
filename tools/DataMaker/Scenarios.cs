// The shipped maps: small official scenarios built as the map editor builds them (GameData with a
// Map of official tiles, players with countries and factions, victory points owned by players,
// units on the map) and written with GameData.Save.
//
// Maps/ holds the quick-game maps that TwoPlayers and MapEditorMenu list. Campaign/ holds one
// scenario for every country, front and year that CampaignGO offers, at
// Campaign/<country>/<front>/<year>/<file name>: CampaignGO shows a front when a campaign path
// holds the front's and the country's names, a year when it also holds the year, and picks the
// file by name among the paths holding the country; TwoPlayers and MapEditorMenu read the side
// from the folder three levels above the file (the country). Each campaign scenario links to the
// country's next scenario on the same front (Map.NextMap, found by UIManager.LoadNextScenario by
// file name under a path holding the country).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

static class Scenarios
{
    /// <summary>
    /// Every map is 12 tiles wide and 8 high, and Terrain and the mirroring in Build depend on
    /// these sizes.
    /// </summary>
    public const int SizeX = 12;
    public const int SizeY = 8;

    // Terrain, top row first (y = 7 down to y = 0); x runs left to right. Lower-case letters and
    // the capitals of VP kinds are explained in TileName.
    static readonly string[] Terrain =
    {
        "A.FT.HRH.TFA",
        "X..F.KRK.F.O",
        "..H..MRM..H.",
        "CrrrrrBrrrrC",
        ".W.V..R..VW.",
        "..F..HRH..F.",
        ".h..F.R.F.s.",
        "SSSSSSSSSSSS",
    };

    static string TileName(char c, string season)
    {
        // Only the letters K and W depend on the season; every other letter names the same tile in
        // every season.
        bool desert = season == "Desert";
        switch (c)
        {
            case '.': return "Plain";
            case 'H': return "Hill";
            case 'M': return "Mountain";
            case 'F': return "ThinForest";
            case 'K': return desert ? "Dunes" : "ThickForest";
            case 'W': return desert ? "Desert rocks" : "Marsh";
            case 'r': return "Road1";
            case 'R': return "River1";
            case 'B': return "River2Bridge";
            case 'S': return "Sea";
            case 'h': return "Harbour";
            case 's': return "SmallHarbour";
            case 'V': return "Village";
            case 'T': return "Town";
            case 'C': return "City";
            case 'A': return "Airport";
            case 'X': return "Factory";
            case 'O': return "Refinery";
        }
        // A letter missing from the switch stops the build instead of placing a wrong tile.
        throw new Exception("Unknown terrain letter " + c);
    }

    // Units of the western side (x, y, name, air unit); the eastern side gets the same at 11 - x.
    static readonly (int X, int Y, string Name, bool Air)[] Deployment =
    {
        (2, 4, "Light infantry", false),
        (2, 3, "Heavy infantry", false),
        (4, 4, "Medium tank", false),
        (1, 5, "Field artillery", false),
        (4, 3, "AT gun", false),
        (1, 7, "AA gun", false),
        (0, 7, "Fighter", true),
        (3, 2, "Engineers", false),
        (2, 0, "Destroyer", false),
    };

    public sealed class Side
    {
        public string Country;
        public bool Human;
        /// <summary>
        /// The faction is looked up from the country on each read, not stored.
        /// </summary>
        public string Faction => Units.FactionOf(Country);
        public Side(string country, bool human = false) { Country = country; Human = human; }
    }

    public sealed class Spec
    {
        public string FileName;          // without ".sav"
        public string Title;
        public DateTime Date;
        public string Season;
        public Side West, East, WestPartner; // WestPartner: a third player holding part of the west
        public bool Campaign;
        public string CampaignCountry;
        /// <summary>
        /// An empty NextMap means there is no following scenario, and Build then marks a campaign
        /// map as the last.
        /// </summary>
        public string NextMap = "";
    }

    // ------------------------------------------------------------------ the quick-game maps

    public static List<Spec> QuickGameMaps()
    {
        return new List<Spec>
        {
            new Spec
            {
                // The quick-game maps use no partner except Desert Crossroads, whose WestPartner
                // makes a third player.
                FileName = "Border Skirmish", Title = "Border Skirmish",
                Date = new DateTime(1940, 5, 10), Season = "Summer",
                West = new Side("Nazi Germany"), East = new Side("France"),
            },
            new Spec
            {
                FileName = "Desert Crossroads", Title = "Desert Crossroads",
                Date = new DateTime(1941, 4, 1), Season = "Desert",
                West = new Side("Italy"), WestPartner = new Side("Nazi Germany"), East = new Side("Great Britain"),
            },
        };
    }

    // ------------------------------------------------------------------ the campaign

    public sealed class CampaignEntry
    {
        public string Country, Front, Year, File, Opponent, Season;
        public int Month;
    }

    /// <summary>Every choice of CampaignGO.SelectDate_Toggle: country, front, year and file.</summary>
    public static List<CampaignEntry> CampaignEntries()
    {
        var e = new List<CampaignEntry>();
        // The local Add appends one entry. The season defaults to "Summer" when not given.
        void Add(string country, string front, string year, string file, string opponent, int month, string season = "Summer")
            => e.Add(new CampaignEntry { Country = country, Front = front, Year = year, File = file, Opponent = opponent, Month = month, Season = season });

        // Western front
        Add("Japan", "Western", "1939", "Battle of Khalkhin Gol.sav", "Soviet Union", 7);
        // File names can repeat under different countries, as with Operation Overlord. Their full
        // paths still differ because the country is the first folder.
        Add("Soviet Union", "Western", "1939", "Campaign of Poland.sav", "Poland", 9);
        Add("Nazi Germany", "Western", "1940", "Campaign of the low countries.sav", "France", 5);
        Add("Great Britain", "Western", "1940", "Operation Weserubung.sav", "Nazi Germany", 4);
        Add("Soviet Union", "Western", "1941", "Moscow41.sav", "Nazi Germany", 11, "Winter");
        Add("USA", "Western", "1941", "Defense of the Philippines.sav", "Japan", 12);
        Add("Nazi Germany", "Western", "1941", "Operation Sonnenblume.sav", "Great Britain", 3, "Desert");
        Add("Great Britain", "Western", "1941", "Operation Crusader.sav", "Nazi Germany", 11, "Desert");
        Add("Soviet Union", "Western", "1942", "Stalingrad42.sav", "Nazi Germany", 9);
        Add("USA", "Western", "1942", "Battle of the Coral Sea.sav", "Japan", 5);
        Add("Nazi Germany", "Western", "1942", "Rommel's offensive.sav", "Great Britain", 5, "Desert");
        Add("Great Britain", "Western", "1942", "El Alamein 2.sav", "Nazi Germany", 10, "Desert");
        Add("Soviet Union", "Western", "1943", "Kursk43.sav", "Nazi Germany", 7);
        Add("USA", "Western", "1943", "New Georgia campaign.sav", "Japan", 6);
        Add("Nazi Germany", "Western", "1943", "Defense of Sicily.sav", "USA", 7);
        Add("Great Britain", "Western", "1943", "Operation Husky.sav", "Italy", 7);
        Add("Nazi Germany", "Western", "1944", "Operation Overlord.sav", "Great Britain", 6);
        Add("Great Britain", "Western", "1944", "Operation Overlord.sav", "Nazi Germany", 6);
        Add("Soviet Union", "Western", "1944", "Operation Bagration.sav", "Nazi Germany", 6);
        Add("USA", "Western", "1944", "Battle of Saipan.sav", "Japan", 6);
        Add("Japan", "Western", "1944", "Imphal44.sav", "Great Britain", 3);
        Add("Soviet Union", "Western", "1945", "Vistula-Oder Offensive.sav", "Nazi Germany", 1, "Winter");
        Add("Nazi Germany", "Western", "1945", "Defense of Berlin.sav", "Soviet Union", 4);
        Add("Great Britain", "Western", "1945", "Battle of Berlin.sav", "Nazi Germany", 4);
        Add("USA", "Western", "1945", "Battle of Iwo Jima.sav", "Japan", 2);

        // Eastern front
        Add("Nazi Germany", "Eastern", "1939", "Campaign of Poland.sav", "Poland", 9);
        Add("Soviet Union", "Eastern", "1939", "Battle of Khalkhin Gol.sav", "Japan", 7);
        Add("Finland", "Eastern", "1939", "Winter War.sav", "Soviet Union", 12, "Winter");
        Add("Nazi Germany", "Eastern", "1941", "Operation Barbarossa north.sav", "Soviet Union", 6);
        Add("Japan", "Eastern", "1941", "Philippines campaign.sav", "USA", 12);
        Add("Finland", "Eastern", "1941", "Continuation War.sav", "Soviet Union", 7);
        Add("Nazi Germany", "Eastern", "1942", "Stalingrad42.sav", "Soviet Union", 9);
        Add("Japan", "Eastern", "1942", "Battle of the Coral Sea.sav", "USA", 5);
        Add("USA", "Eastern", "1943", "Operation Husky.sav", "Italy", 7);
        Add("Nazi Germany", "Eastern", "1943", "Kursk43.sav", "Soviet Union", 7);
        Add("Japan", "Eastern", "1943", "New Georgia campaign.sav", "USA", 6);
        Add("USA", "Eastern", "1944", "Operation Overlord.sav", "Nazi Germany", 6);
        Add("Nazi Germany", "Eastern", "1944", "Operation Bagration.sav", "Soviet Union", 6);
        Add("Japan", "Eastern", "1944", "Battle of Saipan.sav", "USA", 6);
        Add("Great Britain", "Eastern", "1944", "Imphal44.sav", "Japan", 3);
        Add("Finland", "Eastern", "1944", "Anglo-Soviet invasion of Iran.sav", "Soviet Union", 6, "Desert");
        Add("Nazi Germany", "Eastern", "1945", "Operation Spring Awakening.sav", "Soviet Union", 3);
        Add("USA", "Eastern", "1945", "Battle of Berlin.sav", "Nazi Germany", 4);
        Add("Japan", "Eastern", "1945", "Battle of Iwo Jima.sav", "USA", 2);
        return e;
    }

    public static List<(string RelativePath, Spec Spec)> CampaignMaps()
    {
        var result = new List<(string, Spec)>();
        List<CampaignEntry> entries = CampaignEntries();
        foreach (CampaignEntry entry in entries)
        {
            // The next scenario: the same country's next year on the same front.
            CampaignEntry next = entries
                .Where(x => x.Country == entry.Country && x.Front == entry.Front && string.CompareOrdinal(x.Year, entry.Year) > 0)
                .OrderBy(x => x.Year, StringComparer.Ordinal)
                .FirstOrDefault();
            // The file name without ".sav" becomes both the Spec file name and the title.
            string name = Path.GetFileNameWithoutExtension(entry.File);
            var spec = new Spec
            {
                FileName = name,
                Title = name,
                Date = new DateTime(int.Parse(entry.Year), entry.Month, 1),
                Season = entry.Season,
                West = new Side(entry.Country, human: true),
                East = new Side(entry.Opponent),
                Campaign = true,
                CampaignCountry = entry.Country,
                NextMap = next == null ? "" : Path.GetFileNameWithoutExtension(next.File),
            };
            // The relative path is country/front/year/file, which is the folder layout CampaignGO
            // searches.
            result.Add((Path.Combine(entry.Country, entry.Front, entry.Year, entry.File), spec));
        }
        return result;
    }

    // ------------------------------------------------------------------ building one map

    public static GameData Build(Spec spec, List<Tile> tiles, List<Unit> units)
    {
        var players = new List<Player>();
        // Player order is west, east, then the optional partner. Player1 is the one marked to play
        // first.
        Player west = NewPlayer("Player1", spec.West, playsFirst: true);
        Player east = NewPlayer("Player2", spec.East, playsFirst: false);
        players.Add(west);
        players.Add(east);
        Player partner = null;
        if (spec.WestPartner != null)
        {
            partner = NewPlayer("Player3", spec.WestPartner, playsFirst: false);
            players.Add(partner);
        }

        var map = new Map(SizeX, SizeY);
        for (short x = 0; x < SizeX; x++)
        {
            for (short y = 0; y < SizeY; y++)
            {
                // Terrain is stored top row first, so y = 0 reads the last string, Terrain[7], and
                // y = 7 reads the first.
                char c = Terrain[SizeY - 1 - y][x];
                Tile tile = Tiles.Place(tiles, TileName(c, spec.Season), spec.Season, x, y);
                if (tile.FilterType == "FilterVP" || tile.FilterType == "FilterHarbour")
                {
                    // Victory and harbour tiles in the left half (x < 6) belong to the west, and
                    // the rest to the east.
                    Player owner = x < SizeX / 2 ? west : east;
                    // The third player holds the western industry and airport.
                    if (partner != null && x < SizeX / 2 && (c == 'A' || c == 'X' || c == 'T')) owner = partner;
                    tile.IsVictoryPoint = true;
                    tile.OwnerName = owner.Name;
                    tile.OriginalCountryOwner = owner.Country;
                    tile.NumberOfTurnsSinceVPGotCaptured = 255;
                    // The city is the primary objective on each side, and every other owned tile
                    // is secondary.
                    if (c == 'C') tile.PrimaryObjective = true;
                    else tile.SecondaryObjective = true;
                }
                map.TilesTable[x, y] = tile;
            }
        }

        // Units: the same deployment on both sides, the east mirrored.
        int id = 1;
        foreach (var d in Deployment)
        {
            Place(map, units, west, d.X, d.Y, d.Name, d.Air, id++);
            // The mirror column is 11 - x. The medium tank at (4, 4) faces its twin at (7, 4).
            Place(map, units, east, SizeX - 1 - d.X, d.Y, d.Name, d.Air, id++);
        }
        if (partner != null)
        {
            Place(map, units, partner, 1, 6, "Light infantry", false, id++);
            Place(map, units, partner, 3, 6, "Light tank", false, id++);
        }
        // One unit waiting in each reserve, deployable on turn 1.
        foreach (Player p in players)
        {
            // Reserve units are made for each player, including the partner, but are never placed
            // on a tile.
            Unit reserve = Units.Field(units, p.Country, "Garrison", p, id++);
            reserve.IsReserve = true;
        }
        // Campaign: the human's infantry and tank are core units, carried to the next scenario.
        if (spec.Campaign)
        {
            foreach (Unit u in west.ListOfUnits)
                if (u.Name == "Light infantry" || u.Name == "Medium tank") u.IsCoreUnit = true;
        }

        map.Date = spec.Date;
        map.NumberOfDaysThatGoesByPerTurn = 7;
        map.GenerateDefaultWeatherTable();
        // For quick maps CampaignCountry is null, and concatenation then uses the file name alone.
        // Campaign files that share a name under different countries get different seeds.
        map.WeatherSeed = StableHash(spec.FileName + spec.CampaignCountry);
        map.SetIsWinterBasedOnCurrentDate();
        map.AllowSnowInWinter = true;
        map.turnCount = 1;
        map.IsOfficial = true;
        map.IsCampaign = spec.Campaign;
        map.FileName = spec.FileName;
        map.ScenarioName = spec.Title;
        string sides = DescribeSides(players);
        // Gives, for example, "May 1940. " followed by the sides. The invariant culture keeps the
        // month name in English on any machine.
        map.ScenarioDescription = spec.Date.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + ". " + sides
            + ". Each side holds six victory points; capture the enemy's, above all its city.";
        map.ScenarioVictoryText = "Victory: the enemy's victory points are ours.";
        map.ScenarioDefeatText = "Defeat: our victory points are lost.";
        map.NextMap = spec.NextMap;
        map.NextMap2 = "";
        map.NextMapDefeat = "";
        map.NextMap2Defeat = "";
        // A map is the last scenario only if it is a campaign map and has no next map.
        map.IsLastScenario = spec.Campaign && string.IsNullOrEmpty(spec.NextMap);
        if (spec.Campaign) map.OriginalCampaignCountry = spec.CampaignCountry;

        var gameData = new GameData
        {
            map = map,
            listOfPlayers = players,
            messages = new List<string>(),
        };
        // Settings are generated after the map and players are attached to gameData.
        gameData.GenerateGameSettings(false);
        return gameData;
    }

    static Player NewPlayer(string name, Side side, bool playsFirst)
    {
        // Every player starts with 1200 money, and only a human side is not computer-controlled.
        var p = new Player(name)
        {
            Country = side.Country,
            Faction = side.Faction,
            IsComputer = !side.Human,
            IsPlayingFirst = playsFirst,
            MoneyAmount = 1200,
        };
        // The object initializer runs first, so SetupIdeology already sees the country and
        // faction.
        p.SetupIdeology();
        return p;
    }

    static void Place(Map map, List<Unit> units, Player owner, int x, int y, string name, bool air, int id)
    {
        Unit unit = Units.Field(units, owner.Country, name, owner, id);
        Tile tile = map.TilesTable[x, y];
        if (air)
        {
            // Each tile holds one air unit and one ground unit at most, so a clash in Deployment
            // stops the build.
            if (tile.AirUnit != null) throw new Exception("Two air units on " + x + "," + y);
            tile.AirUnit = unit;
        }
        else
        {
            if (tile.GroundUnit != null) throw new Exception("Two ground units on " + x + "," + y);
            // Boats may stand only on sea tiles, and other ground units only off them, so the
            // destroyer at (2, 0) is valid on the sea row.
            if ((unit.Type == "Boat") != (tile.Type == "Sea")) throw new Exception(name + " on " + tile.Name);
            tile.GroundUnit = unit;
        }
    }

    static string DescribeSides(List<Player> players)
    {
        // GroupBy keeps the order in which factions first appear. Countries of the same faction
        // are joined with "and", and the factions with "against".
        var byFaction = players.GroupBy(p => p.Faction).Select(g => string.Join(" and ", g.Select(p => p.Country)));
        return string.Join(" against ", byFaction);
    }

    /// <summary>A seed that is the same on every run (string.GetHashCode is not).</summary>
    static int StableHash(string text)
    {
        unchecked
        {
            int h = 17;
            // The multiply-and-add wraps silently on overflow because of unchecked. For "ab": 17 *
            // 31 + 97 = 624, then 624 * 31 + 98 = 19442.
            foreach (char c in text) h = h * 31 + c;
            return h;
        }
    }
}
