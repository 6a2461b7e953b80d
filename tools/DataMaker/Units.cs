// The official units database: for each country the shipped maps use, a few units of every unit
// type ("Infantry", "Tank", "Plane", "Artillery", "AA", "Boat", MainMenu.listOfAllUnitsTypes) and of
// every store filter (MainMenu.listOfAllUnitsFilterTypes), with the special kinds the code tests
// by flag (commanders, engineers, paratroopers, recon, partisans, supply depot, mines, radar,
// tile buildings, armoured train, submarine, carrier, convoy, missiles...) and the names it tests
// by string ("Light infantry", "Heavy infantry", "Garrison", "Airfield", "Trenches", "Bunker",
// "Militia", "Marines", "AT infantry", "Light cruiser", "Heavy cruiser", "Battleship", "V1", ...).
// Stats are plain round numbers; price, upkeep, manpower and production time come from Unit's own
// calculations.
using System;
using System.Collections.Generic;

/// <summary>
/// Builds the official unit catalogue and hands out copies of it for maps. Build walks Countries in
/// order, gives each country the shared Generic list and then its own Specific extras, and numbers
/// the whole list. Finish then fills the derived values of each unit. Field later looks a unit up
/// by country and name and clones it into a player's army. Country and name together pick out a
/// catalogue entry, because every country repeats the generic names.
/// </summary>
static class Units
{
    /// <summary>Country, faction. Every country of a shipped map is here.</summary>
    public static readonly (string Country, string Faction)[] Countries =
    {
        ("Nazi Germany", "Axis"),
        ("Italy", "Axis"),
        ("Japan", "Axis"),
        ("Finland", "Axis"),
        ("Great Britain", "Allies"),
        ("USA", "Allies"),
        ("France", "Allies"),
        ("Poland", "Allies"),
        ("Soviet Union", "Communists"),
    };

    /// <summary>
    /// Linear search that returns the faction of the first entry whose country matches exactly,
    /// with case counting. A name missing from Countries, null included, throws instead of
    /// returning a default faction.
    /// </summary>
    public static string FactionOf(string country)
    {
        foreach (var c in Countries)
            if (c.Country == country) return c.Faction;
        throw new Exception("Unknown country " + country);
    }

    /// <summary>
    /// Per country, the 53 generic units come first, then the country's extras. Nazi Germany adds
    /// 6, the Soviet Union 2 and the USA 1. Over the 9 countries that makes 9 × 53 + 9 = 486 units.
    /// IDs are handed out only once the full list exists, so they follow list order.
    /// </summary>
    public static List<Unit> Build()
    {
        var list = new List<Unit>();
        // The faction half of each pair is not needed here; a unit only records its country.
        foreach (var (country, _) in Countries)
        {
            // Each call to Generic runs the iterator anew and creates fresh Unit objects, so no
            // two countries share an instance.
            foreach (Unit u in Generic(country)) list.Add(u);
            foreach (Unit u in Specific(country)) list.Add(u);
        }

        // Pre-increment makes the first ID 100001 and the last 100486. Nazi Germany holds 59 units
        // (100001 to 100059), so Italy's "Light infantry" gets 100060.
        int id = 100000;
        foreach (Unit u in list)
        {
            u.ID = ++id;
            // Finish runs after every With setter has run, so it reads the final stats and flags.
            // Morale, for instance, depends on IsEliteUnit.
            Finish(u);
        }
        return list;
    }

    /// <summary>
    /// The same 53 units in the same order for any country string. Stats are passed by named
    /// argument: s, h and a are soft, hard and air damage, arm is armour, rng is range, vis is
    /// visibility, and fuel becomes MaxAutonomy.
    /// </summary>
    static IEnumerable<Unit> Generic(string c)
    {
        // ---- Infantry
        yield return U(c, "Light infantry", "Infantry", "FilterInfantry", s: 12, h: 3, a: 0, arm: 0, hp: 50, mp: 3, rng: 1, vis: 2, ammo: 6, fuel: 40);
        // Heavy infantry matches Light infantry except for more soft and hard damage and 5 extra
        // HP.
        yield return U(c, "Heavy infantry", "Infantry", "FilterInfantry", s: 16, h: 5, a: 0, arm: 0, hp: 55, mp: 3, rng: 1, vis: 2, ammo: 6, fuel: 40);
        yield return U(c, "Garrison", "Infantry", "FilterInfantry", s: 9, h: 3, a: 0, arm: 0, hp: 50, mp: 2, rng: 1, vis: 2, ammo: 6, fuel: 20);
        yield return U(c, "Militia", "Infantry", "FilterInfantry", s: 8, h: 2, a: 0, arm: 0, hp: 40, mp: 3, rng: 1, vis: 2, ammo: 4, fuel: 30);
        // With sets the special flags after U has filled the common stats; here engineers also get
        // a flamethrower and can lay mines.
        yield return With(U(c, "Engineers", "Infantry", "FilterInfantry", s: 14, h: 6, a: 0, arm: 0, hp: 50, mp: 3, rng: 1, vis: 2, ammo: 6, fuel: 40),
            u => { u.IsEngineers = true; u.HasFlamethrower = true; u.CanLayMines = true; });
        yield return With(U(c, "Paratroopers", "Infantry", "FilterInfantry", s: 14, h: 4, a: 0, arm: 0, hp: 50, mp: 3, rng: 1, vis: 2, ammo: 6, fuel: 40),
            u => { u.IsParatrooper = true; u.IsEliteUnit = true; });
        yield return With(U(c, "Mountain infantry", "Infantry", "FilterInfantry", s: 14, h: 4, a: 0, arm: 0, hp: 50, mp: 3, rng: 1, vis: 2, ammo: 6, fuel: 40),
            u => { u.IsMountaineer = true; u.IsWinterSpecialized = true; });
        yield return With(U(c, "Marines", "Infantry", "FilterInfantry", s: 14, h: 5, a: 0, arm: 0, hp: 50, mp: 3, rng: 1, vis: 2, ammo: 6, fuel: 40),
            u => { u.IsAmphibious = true; });
        yield return With(U(c, "Cavalry", "Infantry", "FilterInfantry", s: 11, h: 3, a: 0, arm: 0, hp: 50, mp: 5, rng: 1, vis: 3, ammo: 6, fuel: 40),
            u => { u.IsCavalry = true; u.IsHorsed = true; });
        yield return With(U(c, "Partisans", "Infantry", "FilterInfantry", s: 8, h: 2, a: 0, arm: 0, hp: 40, mp: 3, rng: 1, vis: 2, ammo: 4, fuel: 30),
            u => { u.IsPartisans = true; u.NoCapture = true; });
        // CommanderTargets is a single string made by joining filter names with no separator, for
        // example "FilterInfantryFilterArtilleryFilterAntitank". Every commander also gets
        // MaxPurchaseTime = 1.
        yield return With(U(c, "Infantry general", "Infantry", "FilterInfantry", s: 0, h: 0, a: 0, arm: 0, hp: 50, mp: 4, rng: 1, vis: 3, ammo: 0, fuel: 40),
            u => { u.IsCommander = true; u.CommanderTargets = "FilterInfantry" + "FilterArtillery" + "FilterAntitank"; u.MaxPurchaseTime = 1; });

        // ---- Tanks
        yield return U(c, "Light tank", "Tank", "FilterTank", s: 12, h: 10, a: 0, arm: 5, hp: 55, mp: 6, rng: 1, vis: 2, ammo: 6, fuel: 40);
        yield return U(c, "Medium tank", "Tank", "FilterTank", s: 14, h: 16, a: 0, arm: 10, hp: 60, mp: 6, rng: 1, vis: 2, ammo: 6, fuel: 40);
        // Overrides the 1935 ProductionYear that U gives every unit; the month stays at 1.
        yield return With(U(c, "Heavy tank", "Tank", "FilterTank", s: 16, h: 24, a: 0, arm: 22, hp: 70, mp: 5, rng: 1, vis: 2, ammo: 6, fuel: 35),
            u => { u.ProductionYear = 1942; });
        yield return With(U(c, "Armoured car", "Tank", "FilterTank", s: 10, h: 5, a: 0, arm: 3, hp: 45, mp: 8, rng: 1, vis: 3, ammo: 6, fuel: 50),
            u => { u.IsRecon = true; });
        yield return With(U(c, "Armoured train", "Tank", "FilterTank", s: 15, h: 12, a: 6, arm: 15, hp: 80, mp: 6, rng: 1, vis: 2, ammo: 8, fuel: 60),
            u => { u.IsArmouredTrain = true; });
        yield return With(U(c, "Tank general", "Tank", "FilterTank", s: 0, h: 0, a: 0, arm: 5, hp: 60, mp: 6, rng: 1, vis: 3, ammo: 0, fuel: 40),
            u => { u.IsCommander = true; u.CommanderTargets = "FilterTank" + "FilterArtillery" + "FilterAntitank"; u.MaxPurchaseTime = 1; });

        // ---- Anti-tank
        yield return U(c, "AT gun", "Artillery", "FilterAntitank", s: 4, h: 30, a: 0, arm: 0, hp: 45, mp: 2, rng: 1, vis: 2, ammo: 6, fuel: 30);
        // Type and filter are set separately. This Infantry-type unit shares FilterAntitank with
        // an Artillery gun and a Tank destroyer.
        yield return U(c, "AT infantry", "Infantry", "FilterAntitank", s: 6, h: 20, a: 0, arm: 0, hp: 50, mp: 3, rng: 1, vis: 2, ammo: 6, fuel: 40);
        yield return U(c, "Tank destroyer", "Tank", "FilterAntitank", s: 6, h: 35, a: 0, arm: 10, hp: 60, mp: 5, rng: 1, vis: 2, ammo: 6, fuel: 40);

        // ---- Artillery
        yield return U(c, "Field artillery", "Artillery", "FilterArtillery", s: 14, h: 6, a: 0, arm: 0, hp: 45, mp: 2, rng: 2, vis: 2, ammo: 6, fuel: 30);
        yield return U(c, "Heavy artillery", "Artillery", "FilterArtillery", s: 20, h: 10, a: 0, arm: 0, hp: 50, mp: 2, rng: 3, vis: 2, ammo: 5, fuel: 25);
        // Its Type is "Tank", so U makes it motorized and gives it the tank gun and tracks sounds,
        // though its filter is artillery.
        yield return U(c, "Self-propelled artillery", "Tank", "FilterArtillery", s: 14, h: 6, a: 0, arm: 5, hp: 55, mp: 5, rng: 2, vis: 2, ammo: 6, fuel: 40);
        // Zero MP and zero fuel make it stationary. It is the only artillery unit with
        // CanAttackShips set.
        yield return With(U(c, "Coastal battery", "Artillery", "FilterArtillery", s: 14, h: 20, a: 0, arm: 10, hp: 80, mp: 0, rng: 3, vis: 3, ammo: 8, fuel: 0),
            u => { u.CoastalBattery = true; u.CanAttackShips = true; });

        // ---- Anti-air
        yield return U(c, "AA gun", "AA", "FilterAA", s: 5, h: 5, a: 20, arm: 0, hp: 45, mp: 2, rng: 2, vis: 3, ammo: 8, fuel: 30);
        // Type "Tank" makes this AA unit motorized, unlike the towed AA gun, whose Type "AA" falls
        // through to the "Gun" and "Footsteps" sounds.
        yield return U(c, "Self-propelled AA", "Tank", "FilterAA", s: 5, h: 5, a: 18, arm: 5, hp: 55, mp: 5, rng: 1, vis: 3, ammo: 8, fuel: 40);

        // ---- Fighters
        yield return With(U(c, "Fighter", "Plane", "FilterFighter", s: 5, h: 2, a: 18, arm: 0, hp: 50, mp: 10, rng: 1, vis: 4, ammo: 6, fuel: 20),
            u => { u.CanCarryDropTank = true; });
        yield return With(U(c, "Naval fighter", "Plane", "FilterFighter", s: 5, h: 2, a: 16, arm: 0, hp: 50, mp: 9, rng: 1, vis: 4, ammo: 6, fuel: 18),
            u => { u.CanBeRefueledOnCarrier = true; });
        // Available from 1944 and marked as a prototype, with the highest air damage and MP of the
        // fighters.
        yield return With(U(c, "Jet fighter", "Plane", "FilterFighter", s: 5, h: 2, a: 26, arm: 0, hp: 50, mp: 13, rng: 1, vis: 4, ammo: 6, fuel: 15),
            u => { u.ProductionYear = 1944; u.IsPrototype = true; });
        yield return With(U(c, "Reconnaissance plane", "Plane", "FilterFighter", s: 0, h: 0, a: 4, arm: 0, hp: 40, mp: 12, rng: 1, vis: 6, ammo: 2, fuel: 30),
            u => { u.IsRecon = true; });
        yield return With(U(c, "Air marshal", "Plane", "FilterFighter", s: 0, h: 0, a: 0, arm: 0, hp: 50, mp: 10, rng: 1, vis: 4, ammo: 0, fuel: 20),
            u => { u.IsCommander = true; u.CommanderTargets = "FilterAA" + "FilterFighter" + "FilterCAS" + "FilterBomber"; u.MaxPurchaseTime = 1; });

        // ---- Close air support
        yield return With(U(c, "Dive bomber", "Plane", "FilterCAS", s: 16, h: 12, a: 4, arm: 0, hp: 50, mp: 9, rng: 1, vis: 3, ammo: 4, fuel: 18),
            u => { u.CanCarryBombs = true; u.HasBombs = true; u.CanCarryRockets = true; });
        // The torpedo bomber both can carry and already has a torpedo, in the same way the bombers
        // set CanCarryBombs and HasBombs together.
        yield return With(U(c, "Torpedo bomber", "Plane", "FilterCAS", s: 8, h: 16, a: 2, arm: 0, hp: 50, mp: 9, rng: 1, vis: 3, ammo: 3, fuel: 20),
            u => { u.CanCarryTorpedo = true; u.HasTorpedo = true; u.CanAttackShips = true; });

        // ---- Bombers
        yield return With(U(c, "Medium bomber", "Plane", "FilterBomber", s: 18, h: 14, a: 2, arm: 0, hp: 55, mp: 10, rng: 1, vis: 3, ammo: 3, fuel: 25),
            u => { u.CanCarryBombs = true; u.HasBombs = true; });
        yield return With(U(c, "Heavy bomber", "Plane", "FilterBomber", s: 22, h: 18, a: 4, arm: 0, hp: 70, mp: 10, rng: 1, vis: 3, ammo: 3, fuel: 35),
            u => { u.CanCarryBombs = true; u.HasBombs = true; u.CanCarryABomb = true; });

        // ---- Ships
        yield return With(U(c, "Patrol boat", "Boat", "FilterBoat", s: 6, h: 6, a: 3, arm: 3, hp: 45, mp: 8, rng: 1, vis: 3, ammo: 6, fuel: 40),
            u => { u.IsPatrolBoat = true; u.CanAttackShips = true; });
        yield return With(U(c, "Destroyer", "Boat", "FilterBoat", s: 10, h: 14, a: 8, arm: 5, hp: 70, mp: 8, rng: 1, vis: 4, ammo: 8, fuel: 60),
            u => { u.IsDestroyer = true; u.HasSonar = true; u.CanLayMines = true; u.CanAttackShips = true; });
        yield return With(U(c, "Submarine", "Boat", "FilterBoat", s: 4, h: 22, a: 0, arm: 3, hp: 55, mp: 6, rng: 1, vis: 3, ammo: 6, fuel: 80),
            u => { u.IsSubmarine = true; u.HasTorpedo = true; u.CanAttackShips = true; });
        yield return With(U(c, "Light cruiser", "Boat", "FilterBoat", s: 14, h: 18, a: 10, arm: 10, hp: 90, mp: 7, rng: 2, vis: 4, ammo: 8, fuel: 70),
            u => { u.CanAttackShips = true; });
        yield return With(U(c, "Heavy cruiser", "Boat", "FilterBoat", s: 16, h: 22, a: 10, arm: 15, hp: 110, mp: 7, rng: 2, vis: 4, ammo: 8, fuel: 70),
            u => { u.CanAttackShips = true; });
        yield return With(U(c, "Battleship", "Boat", "FilterBoat", s: 24, h: 30, a: 12, arm: 20, hp: 150, mp: 6, rng: 3, vis: 4, ammo: 8, fuel: 80),
            u => { u.CanAttackShips = true; });
        // Low attack values; what sets it apart is IsCarrier and CanCatapultPlanes.
        yield return With(U(c, "Aircraft carrier", "Boat", "FilterBoat", s: 2, h: 2, a: 10, arm: 10, hp: 130, mp: 6, rng: 1, vis: 5, ammo: 6, fuel: 80),
            u => { u.IsCarrier = true; u.CanCatapultPlanes = true; });
        yield return With(U(c, "Supply ship", "Boat", "FilterBoat", s: 0, h: 0, a: 0, arm: 2, hp: 60, mp: 6, rng: 1, vis: 2, ammo: 0, fuel: 80),
            u => { u.IsSupplyShip = true; });
        yield return With(U(c, "Convoy", "Boat", "FilterBoat", s: 0, h: 0, a: 0, arm: 0, hp: 60, mp: 5, rng: 1, vis: 2, ammo: 0, fuel: 100),
            u => { u.IsConvoy = true; });
        yield return With(U(c, "Admiral", "Boat", "FilterBoat", s: 0, h: 0, a: 0, arm: 5, hp: 80, mp: 7, rng: 1, vis: 4, ammo: 0, fuel: 70),
            u => { u.IsCommander = true; u.CommanderTargets = "FilterBoat"; u.MaxPurchaseTime = 1; });

        // ---- Buildings (no movement)
        yield return U(c, "Bunker", "Infantry", "FilterBuilding", s: 12, h: 12, a: 0, arm: 15, hp: 90, mp: 0, rng: 1, vis: 2, ammo: 8, fuel: 0);
        // Buildings keep Type "Infantry" and MP 0, so U gives them infantry sounds but they never
        // move.
        yield return With(U(c, "Supply depot", "Infantry", "FilterBuilding", s: 0, h: 0, a: 0, arm: 0, hp: 50, mp: 0, rng: 1, vis: 1, ammo: 0, fuel: 0),
            u => { u.IsSupplyDepot = true; });
        yield return With(U(c, "Minefield", "Infantry", "FilterBuilding", s: 10, h: 10, a: 0, arm: 0, hp: 25, mp: 0, rng: 1, vis: 1, ammo: 0, fuel: 0),
            u => { u.IsMine = true; });
        yield return With(U(c, "Radar station", "Infantry", "FilterBuilding", s: 0, h: 0, a: 0, arm: 0, hp: 40, mp: 0, rng: 1, vis: 6, ammo: 0, fuel: 0),
            u => { u.IsRADAR = true; });
        // These last obstacles, like the pontoon bridge, are flagged BuiltByEngineers.
        yield return With(U(c, "Anti-tank obstacles", "Infantry", "FilterBuilding", s: 0, h: 0, a: 0, arm: 8, hp: 60, mp: 0, rng: 1, vis: 1, ammo: 0, fuel: 0),
            u => { u.IsArmourObstacle = true; u.BuiltByEngineers = true; });
        yield return With(U(c, "Pontoon bridge", "Infantry", "FilterBuilding", s: 0, h: 0, a: 0, arm: 0, hp: 40, mp: 0, rng: 1, vis: 1, ammo: 0, fuel: 0),
            u => { u.IsPontoonBridge = true; u.BuiltByEngineers = true; });
        // Tile buildings become the official tile of the same name (TileGO.BuildTile; "Airfield"
        // builds "Airport").
        yield return With(U(c, "Airfield", "Infantry", "FilterBuilding", s: 0, h: 0, a: 0, arm: 0, hp: 25, mp: 0, rng: 1, vis: 1, ammo: 0, fuel: 0),
            u => { u.TileBuilding = true; u.CustomCost = 300; });
        yield return With(U(c, "Trenches", "Infantry", "FilterBuilding", s: 0, h: 0, a: 0, arm: 0, hp: 25, mp: 0, rng: 1, vis: 1, ammo: 0, fuel: 0),
            u => { u.TileBuilding = true; u.CustomCost = 100; });
    }

    /// <summary>
    /// Country-only extras. A country with no case yields nothing, and each break ends the iterator
    /// once that country's units have been yielded.
    /// </summary>
    static IEnumerable<Unit> Specific(string c)
    {
        switch (c)
        {
            case "Nazi Germany":
                // Sets both year and month, so this unit is available only from month 10 of 1944
                // instead of the default January.
                yield return With(U(c, "Volkssturm", "Infantry", "FilterInfantry", s: 8, h: 4, a: 0, arm: 0, hp: 40, mp: 3, rng: 1, vis: 2, ammo: 4, fuel: 30),
                    u => { u.ProductionYear = 1944; u.ProductionMonth = 10; });
                yield return With(U(c, "Tiger", "Tank", "FilterTank", s: 18, h: 26, a: 0, arm: 24, hp: 70, mp: 5, rng: 1, vis: 2, ammo: 6, fuel: 30),
                    u => { u.ProductionYear = 1942; u.ProductionMonth = 8; });
                yield return With(U(c, "Panther", "Tank", "FilterTank", s: 17, h: 24, a: 0, arm: 18, hp: 65, mp: 6, rng: 1, vis: 2, ammo: 6, fuel: 35),
                    u => { u.ProductionYear = 1943; u.ProductionMonth = 5; });
                yield return With(U(c, "Launch site", "Infantry", "FilterBuilding", s: 0, h: 0, a: 0, arm: 5, hp: 50, mp: 0, rng: 1, vis: 1, ammo: 0, fuel: 0),
                    u => { u.IsLaunchSite = true; u.ProductionYear = 1944; });
                // Missiles get NoLendLease; the launch site above is a separate building flagged
                // IsLaunchSite.
                yield return With(U(c, "V1", "Plane", "FilterBomber", s: 30, h: 18, a: 0, arm: 0, hp: 20, mp: 20, rng: 1, vis: 1, ammo: 1, fuel: 20),
                    u => { u.IsMissile = true; u.ProductionYear = 1944; u.ProductionMonth = 6; u.NoLendLease = true; });
                yield return With(U(c, "V2", "Plane", "FilterBomber", s: 36, h: 22, a: 0, arm: 0, hp: 20, mp: 30, rng: 1, vis: 1, ammo: 1, fuel: 30),
                    u => { u.IsMissile = true; u.ProductionYear = 1944; u.ProductionMonth = 9; u.NoLendLease = true; });
                break;
            case "Soviet Union":
                yield return With(U(c, "NKVD", "Infantry", "FilterInfantry", s: 14, h: 5, a: 0, arm: 0, hp: 50, mp: 3, rng: 1, vis: 2, ammo: 6, fuel: 40),
                    u => { u.IsPoliticalUnit = true; });
                // The only unit with ImmuneToWinterDamage set; Mountain infantry shares
                // IsWinterSpecialized with it.
                yield return With(U(c, "NKL-26", "Tank", "FilterTank", s: 9, h: 2, a: 0, arm: 2, hp: 40, mp: 8, rng: 1, vis: 3, ammo: 4, fuel: 40),
                    u => { u.ImmuneToWinterDamage = true; u.IsWinterSpecialized = true; });
                break;
            case "USA":
                // Elite and amphibious, so it gets the higher elite morale in Finish and counts as
                // a marine-like unit from 1942.
                yield return With(U(c, "Rangers", "Infantry", "FilterInfantry", s: 16, h: 6, a: 0, arm: 0, hp: 50, mp: 3, rng: 1, vis: 2, ammo: 6, fuel: 40),
                    u => { u.IsEliteUnit = true; u.IsAmphibious = true; u.ProductionYear = 1942; });
                break;
        }
    }

    /// <summary>
    /// Common constructor. The narrowing casts require mp, rng, vis and ammo to fit a byte (0 to
    /// 255) and the damage, armour and fuel values to fit a short. Defaults: produced from January
    /// 1935, out of use in 1950, OriginalType equal to Type, and motorized only when Type is
    /// "Tank". Sounds are chosen by Type, and any Type not named in the chain, such as "Artillery"
    /// or "AA", gets "Gun" and "Footsteps".
    /// </summary>
    static Unit U(string country, string name, string type, string filter, int s, int h, int a, int arm, int hp, int mp, int rng, int vis, int ammo, int fuel)
    {
        return new Unit
        {
            Name = name,
            Type = type,
            OriginalType = type,
            FilterType = filter,
            Country = country,
            ProductionYear = 1935,
            ProductionMonth = 1,
            EndUseYear = 1950,
            SoftDamage = (short)s,
            HardDamage = (short)h,
            AirDamage = (short)a,
            Armour = (short)arm,
            MaxHP = hp,
            MaxMP = (byte)mp,
            Range = (byte)rng,
            Visibility = (byte)vis,
            MaxAmmo = (byte)ammo,
            MaxAutonomy = (short)fuel,
            IsMotorized = type == "Tank",
            AttackSound = type == "Plane" ? "Plane attack" : type == "Boat" ? "Naval gun" : type == "Tank" ? "Tank gun" : type == "Infantry" ? "Rifle" : "Gun",
            MovementSound = type == "Plane" ? "Plane engine" : type == "Boat" ? "Ship engine" : type == "Tank" ? "Tracks" : "Footsteps",
        };
    }

    /// <summary>
    /// Runs the setter on the same instance and returns it, so flags can be added inside a yield
    /// return expression.
    /// </summary>
    static Unit With(Unit u, Action<Unit> set) { set(u); return u; }

    /// <summary>Current and base values from the maximums, then the unit's own calculations.</summary>
    static void Finish(Unit u)
    {
        // Current values start full and base values copy the maximums. A new catalogue unit
        // therefore begins at full HP, MP, ammo and autonomy, with no modifiers.
        u.CurrHP = u.MaxHP;
        u.BaseMaxHP = u.MaxHP;
        u.CurrMP = u.MaxMP;
        u.BaseMaxMP = u.MaxMP;
        u.CurrAmmo = u.MaxAmmo;
        u.CurrAutonomy = u.MaxAutonomy;
        u.BaseMaxAutonomy = u.MaxAutonomy;
        u.BaseSoftDamage = u.SoftDamage;
        u.BaseHardDamage = u.HardDamage;
        u.BaseAirDamage = u.AirDamage;
        u.BaseVisibility = u.Visibility;
        // Elite units (Paratroopers, Rangers) start at 75 morale, all others at 65; every unit
        // starts at level 1.
        u.Morale = (byte)(u.IsEliteUnit ? 75 : 65);
        u.Lvl = 1;
        // These calls come last, after every stat and flag is final, and compute price, upkeep,
        // manpower and turns to produce from Unit's own code.
        u.CacheUnitNameToLower();
        u.SetDefaultAuthorizedRotation();
        u.CalculateAndSetUnitPrice();
        u.CalculateAndSetUpkeepValue();
        u.CalculateAndSetManpowerCost();
        u.SetTurnToProduce();
    }

    /// <summary>
    /// A unit of the catalogue for a map: a copy (StaticClass.CloneUnit) with its own ID, owned by
    /// p_owner, out of the reserve.
    /// </summary>
    public static Unit Field(List<Unit> catalogue, string country, string name, Player owner, int id)
    {
        // Needs both keys, because the same name exists once per country; the first match wins.
        Unit source = catalogue.Find(u => u.Country == country && u.Name == name);
        // An unknown pair throws instead of returning null, so a map that names a missing unit
        // fails at build time.
        if (source == null) throw new Exception("No official unit " + name + " / " + country);
        Unit unit = StaticClass.CloneUnit(source, false);
        // The caller's id replaces the catalogue ID, so the caller must keep field IDs distinct,
        // both from each other and from the 100001+ catalogue range if that matters.
        unit.ID = id;
        unit.OwnerName = owner.Name;
        unit.IsReserve = false;
        // Each field unit gets its own empty history and waypoint lists instead of those of the
        // catalogue entry.
        unit.StuffThatHappened = new List<string>();
        unit.Waypoints = new List<int[]>();
        // The unit is registered with its owner and also returned, so the caller should not add it
        // to ListOfUnits a second time.
        owner.ListOfUnits.Add(unit);
        return unit;
    }
}
