// The game's shared enums. Orders follow their users: dropdowns that cast an index back to the enum,
// switch orders, and defaults (the first member is what a fresh field holds).

// Order of LocalizationManager.RefreshActiveLocale; EN first (SceneTranslator starts from the default).
public enum GameLanguages { EN, FR, IT, RU, DE, CNS, ES, GR, NL, PL, PT, FI, SE, CZ, TR, CNT, JP, KR, NO, CA }

// DEFAULT first: SteamManager._prevStatus starts at the default, and MAIN_MENU must still be sent.
public enum SteamStatuses { DEFAULT, MAIN_MENU, SETTINGS, DIPLOMACY, RESEARCH, LEADERBOARD, END_GAME_STATISTICS, CREATING_MAP, STARTING_CAMPAIGN, STARTING_QUICKGAME, MODDING }

public enum LeaderboardActions { KEEP_BEST, FORCE_UPDATE }

public enum InvalidIronManReasons { VIOLATED_RULE, FOW, REALISTIC_SUPPLIES, INFINITE_AMMO_FUEL, DIFFICULTY, WEATHER, ZOC, UPKEEP, PRODUCTION_TAKES_TIME, HISTORICAL_FOCUS, OFFICIAL_MAP, SCENARIO_SETUP, MODS }

// NONE first: Tile.SetTileType leaves enumType unchanged for an unknown type.
public enum TileTypes { NONE, SEA, FOREST, PLAIN, ROAD, HILL, MARSH, RIVER, CITY, AIRPORT, HARBOUR, MOUNTAIN, FACTORY, REFINERY, TRENCH }

public enum TileSeason { SUMMER, WINTER, DESERT }

// Dropdown order (EventPanelGO casts the index back), as Event.TranslateEventCheck lists them.
public enum CheckTypes { NONE, TURN_COUNT, DATE, VP_LOSS, VPS_LOSSES, VPS_LOSSES_ONE_OF, WAR_DECLARATION, ALLIANCE_MADE, UNIT_DESTROYED }

// Dropdown order (EventActionSlotGO casts the index back); ADD_PLAYER and REMOVE_PLAYER are not in
// the dropdown and so come last.
public enum ActionTypes
{
    NONE, ADD_MONEY, ADD_HQ_POINTS, FACTION_CHANGE, CAPITULATION, CHANGE_VP_OWNERSHIP, SHOW_MESSAGE, SPAWN_UNIT, MAKE_PEACE,
    MAKE_ALLIANCE, DECLARE_WAR, ADD_UNIT_RESERVE, MAKE_PEACE_FACTION, COUNTRY_CHANGE, DESTROY_TILE, RESET_INCOME,
    ADD_FIXED_INCOME, SET_FIXED_INCOME, SET_FIXED_INCOME_PERCENT, SET_FIXED_INCOME_FROM_BASE_INCOME_PERCENT, SET_TILE,
    ADD_VP, REMOVE_VP, SET_TILE_NAME, ADD_PLAYER, REMOVE_PLAYER
}

public enum NotificationTypes
{
    MONEY_TRANSFER, UNIT_PURCHASE, MONEY_TRANSFER_NEUTRALITY, ALLIANCE_INVITATION, RESEARCH_COMPLETE, ALLIANCE_PROPOSITION_ACCEPTED,
    ALLIANCE_PROPOSITION_REJECTED, REINFORCEMENTS_PLAYER, REINFORCEMENTS_ALLIES, REINFORCEMENTS_ENEMIES, TERRITORY_GAIN,
    TERRITORY_LOSS, COUNTRY_CHANGED, UNIT_REACHED_DESTINATION, UNIT_CANNOT_FIND_PATH, UNIT_AMBUSH, UNIT_UNDER_ATTACK, UNIT_KILLED,
    UNIT_DESTROYED, UNIT_SHOT_DOWN, UNIT_SUNK, UNIT_BLEW_UP, UNIT_SURRENDERED, UNIT_LOW_HEALTH, UNIT_NO_SUPPLIES, UNIT_TRANSFER,
    VP_ANNEXED, VP_RECEIVED, VP_OWNERSHIP_LOSS, VP_LOST
}

public enum WeatherType { CLEAR, BAD }

public enum ForecastType { CURRENT, NEXT, FULL }

// NOT_SETUP first: a check whose condition the scenario does not use.
public enum GameStates { NOT_SETUP, ONGOING, VICTORY, DEFEAT, TURN_LIMIT_REACHED }

public enum EndGameResults { DEFEAT, VICTORY }

// One per unit filter (Unit.FilterType "Filter<Name>"): units of a category share the numbering of
// Player.UnitCategoriesQuantity.
public enum UnitCategories { INFANTRY, TANK, ANTITANK, ARTILLERY, AA, FIGHTER, BOMBER, CAS, BOAT, BUILDING }

public enum AsleepStates { NONE, SKIP, SLEEP }

public enum FacingRotations { NONE, NORTH, NORTH_EAST, EAST, SOUTH_EAST, SOUTH, SOUTH_WEST, WEST, NORTH_WEST }

public enum AllowedRotations { NONE, LEFT_RIGHT, ALL }

public enum DamageTypes { SOFT, HARD, AIR }
