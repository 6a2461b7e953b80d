/*
 * Builds and caches the catalog of policies a player can pick, each with a display name,
 * description, category, type key and HQ-point cost. Policy's constructor adds each new instance
 * to the shared static Policies.policies list, so InitializePolicies must create a fresh list
 * before it constructs any entry. It adds entries according to the map's current year and several
 * PlayerSettings flags, then sorts the list by cost. GetAllPolicies builds the catalog once, on
 * first use, and GetPolicy searches it by Type, so the set reflects the date and settings at the
 * moment it was first built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One catalog entry. Only Type and Category take part in serialization, because Name, Description
/// and HighCommandPointsCost are marked NonSerialized. A deserialized Policy therefore carries just
/// its keys, and GetPolicy with its Type returns the built entry that holds the name, description
/// and cost.
/// </summary>
[Serializable]
public class Policy
{
    /// <summary>
    /// Lookup key: GetPolicy matches on this value, not on object identity.
    /// </summary>
    public Policies.Type Type { get; set; }
    public Policies.Categories Category { get; set; }

    [NonSerialized]
    public string Name;
    [NonSerialized]
    public string Description;

    /// <summary>
    /// Cost in HQ points. As a byte it can hold 0 to 255; the catalog's values run from 20 to 100.
    /// It is also the sort key applied at the end of InitializePolicies.
    /// </summary>
    [NonSerialized]
    public byte HighCommandPointsCost;

    /// <summary>
    /// Constructing a Policy registers it: the instance appends itself to Policies.policies. That
    /// list is null until InitializePolicies assigns it, so constructing a Policy before then
    /// throws NullReferenceException. This is why the bare new Policy(...) statements in
    /// InitializePolicies need no assignment or Add call.
    /// </summary>
    public Policy(string p_name, string p_description, Policies.Categories p_category, Policies.Type p_type, byte p_cost)
    {
        Name = p_name;
        Description = p_description;
        Category = p_category;
        Type = p_type;
        HighCommandPointsCost = p_cost;
        Policies.policies.Add(this);
    }
}

public static class Policies
{
    /// <summary>
    /// Keys for every policy. With no explicit values, each name's underlying int is its position
    /// in this list, so inserting or reordering names changes the number behind every later name.
    /// </summary>
    public enum Type : int
    {
        Efficient_workers, Minimized_destruction, Magnetic_mines, Improved_radars,
        Infantry_focus, Armoured_focus, Air_focus, Guns_focus, Naval_focus, Recruitment_boost_infantry,
        Recruitment_boost_armoured, Recruitment_boost_guns, Recruitment_boost_air, Recruitment_boost_naval, Efficient_modernization,
        Blitzkrieg, Shore_bombardment, Winter_trained, All_weather, Organized_supplyLines,
        No_step_back, Wolfpack, Air_supremacy, Artillery_barrage, Organized_defenses,
        Good_diplomats, Improved_HQ, Careful_planning, Improved_hospitals, Cheap_supplies,
        Better_scientists, Lessons_of_war, War_experience, Superior_bombing_protection, Dug_deep,
        Urban_tactics, Desert_rats, Forest_tactics, Winter_soldiers, Camouflage,
        Human_wave, Magnetic_grenades, Armoured_skirts, Landing_expert, Conscription1,
        Conscription2, Conscription3, Balanced_Approach, Aggressive_Approach, Secret_Police,
        Forced_labor, Scorched_earth, Early_mobilization, Partial_mobilization, War_economy,
        Total_mobilization, ImportFocus, Improved_AP_shells, Fleet_in_being, Army_training,
        Industrial_overtime, Aggressive_propaganda, Construction_engineering, Resistance_suppresion, Military_scientists_1,
        Military_scientists_2, Bigger_command_centers, Commanders_development_program, Highlands_experts, Mutual_Support_Pact, Strategic_Flexibility
    };
    /// <summary>
    /// Groups used to classify policies. It follows the same default numbering as Type, so
    /// reordering changes the underlying ints here too.
    /// </summary>
    public enum Categories : int
    {
        Doctrines, Units_production, Infrastructures, Military_tactics, Conscription, Occupation, Economy, Field_modifications, National_focuses
    };

    /// <summary>
    /// Shared catalog. It is null until InitializePolicies runs, and it is filled by Policy's
    /// constructor rather than by Add calls in this class.
    /// </summary>
    public static List<Policy> policies;

    /// <summary>
    /// Lazy accessor: the first call builds the catalog, and later calls return the same list
    /// instance. Changes a caller makes to that list are seen by every other caller. It does not
    /// rebuild when the map date or PlayerSettings change; only a new InitializePolicies call does
    /// that.
    /// </summary>
    public static List<Policy> GetAllPolicies()
    {
        if (policies == null)
        {
            InitializePolicies();
        }

        return policies;
    }

    /// <summary>
    /// Recreates the whole catalog from the current map date and PlayerSettings. Entries without a
    /// condition always appear. Each conditional entry appears only when its year threshold or
    /// settings flag holds, so the count of policies differs between scenarios.
    /// </summary>
    public static void InitializePolicies()
    {
        // Read once; every year check below compares against it. For example, a map dated 1935
        // gets Improved RADARs (1930 or later) but neither Magnetic grenades (1942) nor Armoured
        // skirts (1943).
        System.DateTime date = GameData.GetInstance().map.Date;

        // Must be assigned before the first new Policy below, because each constructor appends to
        // this list. Reassigning it also discards any catalog built by an earlier call.
        policies = new List<Policy>();

        new Policy("Efficient workers", "+50% repair speed for destroyed tiles.", Categories.Infrastructures, Type.Efficient_workers, 30);
        new Policy("Minimized destruction", "+50% more income from destroyed tiles.", Categories.Infrastructures, Type.Minimized_destruction, 40);

        // Entries that fail their condition are never constructed, so GetPolicy logs an error and
        // returns null for their Type.
        if (date.Year >= 1914)
            new Policy("Magnetic mines", "+15% damage to naval mines.", Categories.Infrastructures, Type.Magnetic_mines, 20);

        if (date.Year >= 1930)
            new Policy("Improved RADARs", "+50% range to all RADARs.", Categories.Infrastructures, Type.Improved_radars, 30);

        new Policy("Improved hospitals", "+50% heal rate.", Categories.Infrastructures, Type.Improved_hospitals, 100);
        new Policy("Bigger command centers", "Doubles the limit of HQ points you can have.\n-1 HQ point every turn.", Categories.Infrastructures, Type.Bigger_command_centers, 45);

        new Policy("Infantry production focus", "-25% infantry units cost.", Categories.Units_production, Type.Infantry_focus, 40);
        new Policy("Armoured production focus", "-25% armoured units cost.", Categories.Units_production, Type.Armoured_focus, 60);
        // The same 1900 threshold gates every air-related entry: Air production focus, Air
        // recruitment boost, All weather, Air supremacy, Superior bombing protection and Wolfpack.
        if (date.Year >= 1900)
            new Policy("Air production focus", "-25% air units cost.", Categories.Units_production, Type.Air_focus, 65);
        new Policy("Guns production focus", "-25% AA and artillery units cost.", Categories.Units_production, Type.Guns_focus, 50);
        new Policy("Naval production focus", "-25% ships units cost.", Categories.Units_production, Type.Naval_focus, 75);

        new Policy("Infantry recruitment boost", "-50% infantry recruiting time.", Categories.Units_production, Type.Recruitment_boost_infantry, 70);
        new Policy("Armoured recruitment boost", "-50% armoured units building time.", Categories.Units_production, Type.Recruitment_boost_armoured, 80);
        if (date.Year >= 1900)
            new Policy("Air recruitment boost", "-50% air units building time.", Categories.Units_production, Type.Recruitment_boost_air, 80);
        new Policy("Guns recruitment boost", "-50% AA and artillery building time.", Categories.Units_production, Type.Recruitment_boost_guns, 70);
        new Policy("Naval recruitment boost", "-50% ships building time.", Categories.Units_production, Type.Recruitment_boost_naval, 90);

        new Policy("Efficient modernization", "-25% upgrade cost.", Categories.Units_production, Type.Efficient_modernization, 50);
        new Policy("Import focus", "Cancels the price penalty when purchasing from other nations.", Categories.Units_production, Type.ImportFocus, 50);

        // Blitzkrieg is the only doctrine with a year condition; the other doctrines added here
        // are unconditional, apart from the air-related ones.
        if (date.Year >= 1914)
            new Policy("Blitzkrieg", "On the offensive only: " +
                "\nTanks and mechanized units: +20% damage. " +
                "\nCAS planes: +20% damage. " +
                "\n+100% cost to ammo and fuel supplies for tanks, mechanized/motorized units, CAS planes.", Categories.Doctrines, Type.Blitzkrieg, 100);
        new Policy("Shore bombardment", "+20% damage to all ships against ground targets.", Categories.Doctrines, Type.Shore_bombardment, 50);
        new Policy("Artillery barrage", "+20% damage to all artillery units. " +
                                        "\n+50% dealt attrition. " +
                                        "\n+100% cost to ammo for artillery supplies.", Categories.Doctrines, Type.Artillery_barrage, 100);
        new Policy("Organized defense", "-20% damage to all units attacking you.", Categories.Doctrines, Type.Organized_defenses, 100);

        if (date.Year >= 1900)
            new Policy("All weather", "Air units can perform attacks during bad weather with a -50% damage penalty.", Categories.Doctrines, Type.All_weather, 90);

        new Policy("Organized supply lines", "+50% supplies will reach the unit.", Categories.Doctrines, Type.Organized_supplyLines, 80);

        if (date.Year >= 1900)
            new Policy("Air supremacy", "+20% damage to all air units.", Categories.Doctrines, Type.Air_supremacy, 70);

        new Policy("Good diplomats", "-30% cost to perform diplomatic actions.", Categories.Doctrines, Type.Good_diplomats, 65);
        new Policy("Careful planning", "+1 movement action to all ground units.", Categories.Doctrines, Type.Careful_planning, 90);
        new Policy("Cheap supplies", "-50% supplies cost.", Categories.Doctrines, Type.Cheap_supplies, 80);
        new Policy("Better scientists", "-30% research time.", Categories.Doctrines, Type.Better_scientists, 75);
        new Policy("Lessons of war", "+1 XP every time a unit earns XP.", Categories.Doctrines, Type.Lessons_of_war, 60);
        new Policy("War experience", "Heroes can be unlocked one level earlier.", Categories.Doctrines, Type.War_experience, 50);

        // Two conditions apply: the year must be 1900 or later and the Upkeep setting must be
        // enabled. If either fails, this entry is left out.
        if (date.Year >= 1900 && PlayerSettings.GetInstance().Upkeep)
            new Policy("Superior bombing protection", "+30% damage to planes with anti air.", Categories.Doctrines, Type.Superior_bombing_protection, 60);

        new Policy("Fleet in being", "+25% damage in naval combat." +
            "\n+25% cost increase when repairing naval units.", Categories.Doctrines, Type.Fleet_in_being, 65);
        // The name, description and cost are the only data this catalog stores. The refund and
        // per-turn effects described in the text are not computed in this class.
        new Policy("Strategic Flexibility", "You will be refunded 30% of the spent HQ points whenever you deactivate a policy." +
            "\n-1 HQ point every turn.", Categories.Doctrines, Type.Strategic_Flexibility, 50);


        new Policy("Landing experts", "+30% damage when landing.", Categories.Military_tactics, Type.Landing_expert, 45);

        new Policy("Highlands experts", "+30% damage to ground units when fighting in mountain or hill terrain." +
            "\nMountaineer option is 50% more expensive." +
            "\n+100% training time for mountaineer units.", Categories.Military_tactics, Type.Highlands_experts, 35);

        new Policy("Urban tactics", "+30% damage to ground units when fighting in urban tiles.", Categories.Military_tactics, Type.Urban_tactics, 50);
        new Policy("Desert rats", "+30% damage to ground units when fighting in desert tiles.", Categories.Military_tactics, Type.Desert_rats, 50);
        new Policy("Forest tactics", "+30% damage to ground units when fighting in forest tiles.", Categories.Military_tactics, Type.Forest_tactics, 75);
        new Policy("Winter soldiers", "+30% damage to ground units when fighting in snowy tiles.", Categories.Military_tactics, Type.Winter_soldiers, 75);
        new Policy("Scorched earth", "When an enemy captures one of your victory points, " +
            "\nit is immediately burned down and unusable for 3 turns.", Categories.Military_tactics, Type.Scorched_earth, 75);
        new Policy("No step back", "Units will not retreat anymore.", Categories.Military_tactics, Type.No_step_back, 50);

        if (date.Year >= 1900)
            new Policy("Wolfpack", "+30% damage to all submarines against naval targets.", Categories.Military_tactics, Type.Wolfpack, 50);

        new Policy("Human wave", "Infantry: +30% damage if the unit's level is inferior to 3.", Categories.Military_tactics, Type.Human_wave, 60);

        // Four mobilization tiers scale together: income gain, manpower loss and research loss are
        // 5, 10, 15 and 25 percent. Their costs are 45, 60, 80 and 100.
        new Policy("Early mobilization", "+5% income. " +
                                        "\n-5% manpower from villages. " +
                                        "\n-5% research speed.", Categories.Economy, Type.Early_mobilization, 45);
        new Policy("Partial mobilization", "+10% income. " +
                                        "\n-10% manpower from villages. " +
                                        "\n-10% research speed.", Categories.Economy, Type.Partial_mobilization, 60);
        new Policy("War economy", "+15% income. " +
                                        "\n-15% manpower from villages. " +
                                        "\n-15% research speed.", Categories.Economy, Type.War_economy, 80);
        new Policy("Total mobilization", "+25% income. " +
                                        "\n-25% manpower from villages. " +
                                        "\n-25% research speed.", Categories.Economy, Type.Total_mobilization, 100);

        // The three conscription tiers exist only with the Manpower setting. Without it, GetPolicy
        // for Conscription1, Conscription2 or Conscription3 returns null.
        if (PlayerSettings.GetInstance().Manpower)
        {
            new Policy("War conscription", "+10% recruitable population. " +
                                            "\n-5% damage dealt by units that are level 1.", Categories.Conscription, Type.Conscription1, 50);
            new Policy("Forced conscription", "+20% recruitable population. " +
                                            "\n-10% damage dealt by units that are level 1.", Categories.Conscription, Type.Conscription2, 75);
            new Policy("Scraping the barrel", "+30% recruitable population. " +
                                            "\n-15% damage dealt by units that are level 1.", Categories.Conscription, Type.Conscription3, 100);
        }

        // All four occupation policies depend on the Partisans setting, which also gates
        // Resistance suppression further down.
        if (PlayerSettings.GetInstance().Partisans)
        {
            new Policy("Balanced approach", "-15% partisans spawning rate. " +
                                            "\n+15% recruitable population in occupied territories. " +
                                            "\n+15% production from captured territories.", Categories.Occupation, Type.Balanced_Approach, 50);
            new Policy("Aggressive approach", "-30% partisans spawning rate. " +
                                            "\n+8% recruitable population in occupied territories. " +
                                            "\n+8% production from captured territories.", Categories.Occupation, Type.Aggressive_Approach, 75);
            new Policy("Secret police", "-50% partisans spawning rate. " +
                                            "\n+5% recruitable population in occupied territories. " +
                                            "\n+5% production from captured territories.", Categories.Occupation, Type.Secret_Police, 90);
            new Policy("Forced labor", "+30% partisans spawning rate. " +
                                            "\n+5% recruitable population in occupied territories. " +
                                            "\n+30% production from captured territories.", Categories.Occupation, Type.Forced_labor, 100);
        }

        // The year thresholds in this category differ by entry: 1943 for Armoured skirts, 1900 for
        // Improved AP shells and 1942 for Magnetic grenades.
        if (date.Year >= 1943)
            new Policy("Armoured skirts", "-30% damage from infantry to your armoured units." +
                                            "\n +5% price increase on purchase of armoured units.", Categories.Field_modifications, Type.Armoured_skirts, 50);
        if (date.Year >= 1900)
            new Policy("Improved AP shells", "+30% damage for all anti tank guns against armoured targets. " +
                                            "\n+300% to ammunition cost for anti tank guns.", Categories.Field_modifications, Type.Improved_AP_shells, 50);
        if (date.Year >= 1942)
            new Policy("Magnetic grenades", "+30% damage from infantry to armoured units.", Categories.Field_modifications, Type.Magnetic_grenades, 50);

        new Policy("Camouflage", "-10% damage when attacked. " +
                                "\n+30% damage when ambushing enemy units.", Categories.Field_modifications, Type.Camouflage, 70);
        new Policy("Winter equipment", "Cancels winter attrition of all ground units.", Categories.Field_modifications, Type.Winter_trained, 100);
        new Policy("Better shovels", "+1 to max entrenchment.", Categories.Field_modifications, Type.Dug_deep, 75);
        new Policy("Improved HQ", "+30% range to generals.", Categories.Field_modifications, Type.Improved_HQ, 65);

        new Policy("Army training", "All newly purchased units will start with one extra level (except veterans and buildings).\n+10% unit purchase cost.\n-2 HQ point every turn.", Categories.National_focuses, Type.Army_training, 85);
        // Industrial overtime is left out only for maps dated before 1600.
        if (date.Year >= 1600)
            new Policy("Industrial overtime", "+35% income output from industrial tiles.\n-40% income output from villages.", Categories.National_focuses, Type.Industrial_overtime, 85);
        // Each national focus below depends on its own settings flag. Manpower also gates the
        // conscription tiers, Partisans also gates the occupation policies, and TechTree adds both
        // Military scientists entries together.
        if (PlayerSettings.GetInstance().Manpower)
            new Policy("Aggressive propaganda", "+30% monthly population growth.\n-1 HQ point every turn.", Categories.National_focuses, Type.Aggressive_propaganda, 65);
        if (PlayerSettings.GetInstance().ProductionTakesTime)
            new Policy("Construction engineering", "+50% construction speed for all buildings.\n+5% unit purchase cost.\n-1 HQ point every turn.", Categories.National_focuses, Type.Construction_engineering, 50);
        if (PlayerSettings.GetInstance().Partisans)
            new Policy("Resistance suppression", "-50% partisans spawn rate.\n-2 HQ point every turn.", Categories.National_focuses, Type.Resistance_suppresion, 75);
        if (PlayerSettings.GetInstance().TechTree)
            new Policy("Military scientists x1", "+1 research point.\n-1 HQ point every turn.", Categories.National_focuses, Type.Military_scientists_1, 60);
        if (PlayerSettings.GetInstance().TechTree)
            new Policy("Military scientists x2", "+2 research point.\n-2 HQ point every turn.", Categories.National_focuses, Type.Military_scientists_2, 80);
        if (PlayerSettings.GetInstance().Upkeep)
            new Policy("Commanders development program", "+3 HQ points every turn.\n+100% production time for commanders.\n+50% upkeep for commanders.", Categories.National_focuses, Type.Commanders_development_program, 100);

        // Mutual Support Pact is one of the two unconditional national focuses, along with Army
        // training.
        new Policy("Mutual Support Pact", "Possibility to deploy your units in allied territory.\n-3 HQ points per turn.", Categories.National_focuses, Type.Mutual_Support_Pact, 75);

        // OrderBy is a stable sort, so policies with equal cost keep their creation order. For
        // example, Efficient workers (30) stays ahead of Improved RADARs (30). The result is a new
        // list, which replaces the one the constructors filled.
        policies = policies.OrderBy(x => x.HighCommandPointsCost).ToList();
    }

    /// <summary>
    /// Linear search over the cost-sorted catalog that returns the first entry whose Type matches.
    /// If that type's entry was excluded by a date or settings condition, it logs an error and
    /// returns null, so callers have to handle a null result.
    /// </summary>
    public static Policy GetPolicy(Policies.Type p_type)
    {
        foreach (Policy policy in GetAllPolicies())
        {
            if (policy.Type == p_type)
            {
                return policy;
            }
        }

        Debug.LogError("Returning null for requested policy: " + p_type.ToString());
        return null;
    }
}
