/*
 * Holds the state of one game (map, players, messages, a settings snapshot and mode flags) in a
 * process-wide singleton, and writes and reads it as BinaryFormatter .sav files. GameSettings
 * copies the current PlayerSettings values into a serializable struct, through Backup or
 * GenerateGameSettings, and pushes them back through PlayerSettings.ApplyGameSettings. Save and
 * its two folder variants serialize the whole GameData object. Load deserializes a file, copies
 * each field into the singleton, then repairs the turn count, weather table, weather seed and
 * events. IsIronManModeON reads live PlayerSettings, the map, the players and the active mods to
 * list every reason the ironman rules are not met.
 */
using Photon.Pun;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

#region Game settings strut
/// <summary>
/// Serializable because it travels inside GameData through BinaryFormatter, so renaming or retyping
/// these fields changes what existing .sav files hold.
/// </summary>
[System.Serializable]
public struct GameSettings
{
    /// <summary>
    /// Set by Backup and cleared by LoadBackup; GenerateGameSettings leaves it false.
    /// </summary>
    public bool isBackup;
    /// <summary>
    /// When false, GenerateGameSettings stores no other option, so every field below stays at false
    /// or 0.
    /// </summary>
    public bool saveLocked;
    public bool historicalFocusON;
    public bool fogOfWarON;
    public bool researchON;
    public bool manpowerON;
    public bool policiesON;
    public bool weatherON;
    public bool partisansON;
    public bool realisticPlanesON;
    public bool overrunON;
    public bool moraleON;
    public bool productionTakesTimeON;
    public bool infiniteAmmoAndFuelON;
    public bool complexSuppliesON;
    public bool planeMoveAfterAttackON;
    public bool zoneOfControlON;
    public bool upkeepON;
    public bool damageReductionRepeatedAttacks;
    public bool finiteManpower;
    public bool prototypesDisabled;
    public bool noAAsupportDuringAirFight;

    public int difficultyValue;
    public int winterDamageValue;
    public int randomDamageValue;

    /// <summary>
    /// Snapshots every gameplay option from PlayerSettings and marks the struct as a backup; since
    /// GameSettings is a struct, the call changes only the variable or field it is invoked on, not
    /// a copy returned elsewhere.
    /// </summary>
    public void Backup()
    {
        isBackup = true;
        historicalFocusON = PlayerSettings.GetInstance().ISHistoricalFocus;
        fogOfWarON = PlayerSettings.GetInstance().IsFogOfWar;
        researchON = PlayerSettings.GetInstance().TechTree;
        manpowerON = PlayerSettings.GetInstance().Manpower;
        policiesON = PlayerSettings.GetInstance().Policies;
        weatherON = PlayerSettings.GetInstance().IsWeather;
        partisansON = PlayerSettings.GetInstance().Partisans;
        realisticPlanesON = PlayerSettings.GetInstance().RealisticPlanes;
        overrunON = PlayerSettings.GetInstance().Overrun;
        moraleON = PlayerSettings.GetInstance().IsMorale;
        productionTakesTimeON = PlayerSettings.GetInstance().ProductionTakesTime;
        infiniteAmmoAndFuelON = PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel;
        complexSuppliesON = PlayerSettings.GetInstance().ComplexSupplies;
        planeMoveAfterAttackON = PlayerSettings.GetInstance().OneMoreTilePlanes;
        difficultyValue = PlayerSettings.GetInstance().DifficultyLevel;
        winterDamageValue = PlayerSettings.GetInstance().WinterDamageValue;
        randomDamageValue = PlayerSettings.GetInstance().RandomDamageModifier;
        upkeepON = PlayerSettings.GetInstance().Upkeep;
        zoneOfControlON = PlayerSettings.GetInstance().ZoneOfControl;
        damageReductionRepeatedAttacks = PlayerSettings.GetInstance().DamageReductionRepeatedAttacks;
        finiteManpower = PlayerSettings.GetInstance().FiniteManpower;
        prototypesDisabled = PlayerSettings.GetInstance().PrototypesDisabled;
        noAAsupportDuringAirFight = PlayerSettings.GetInstance().NoAAsupportDuringAirFight;
    }

    /// <summary>
    /// Clears the flag before applying, so the settings handed to PlayerSettings.ApplyGameSettings
    /// no longer read as a backup.
    /// </summary>
    public void LoadBackup()
    {
        isBackup = false;
        PlayerSettings.ApplyGameSettings(this);
    }
}
#endregion

/// <summary>
/// Serializable because Save and Load run the whole object through BinaryFormatter; every field
/// below, and the types they reference, end up in .sav files.
/// </summary>
[System.Serializable]
public class GameData
{
    public Map map;
    public List<Player> listOfPlayers;
    public GameSettings gameSettings;
    public List<string> messages;

    public bool offlinePBEM;
    public bool ironManMode;
    public bool endOfTurnPanelOpen;
    public bool gameFinishedButContinue;
    public bool violatedIronmanRule;

    #region GameData Singleton

    /// <summary>
    /// Public, so the instance can also be read or replaced directly; GetInstance creates it on
    /// first use.
    /// </summary>
    public static GameData _gameData = null;
    public static readonly object _myLock = new object();

    /// <summary>
    /// Double-checked locking: the outer test skips the lock once the instance exists, and the
    /// inner test stops two threads that both passed the outer test from each creating one.
    /// </summary>
    public static GameData GetInstance()
    {
        if (_gameData == null)
        {
            lock (_myLock)
            {
                if (_gameData == null)
                {
                    _gameData = new GameData();
                }
            }
        }

        return _gameData;
    }
    #endregion

    #region Functions

    /// <summary>
    /// Linear search returning the first player whose Country equals p_country exactly
    /// (case-sensitive); o_player is null whenever false is returned. listOfPlayers must be
    /// non-null.
    /// </summary>
    public bool FindPlayerByCountry(string p_country, out Player o_player)
    {
        o_player = null;

        foreach (Player player in listOfPlayers)
        {
            if (player.Country == p_country)
            {
                o_player = player;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same first-match search, keyed on Nickname.
    /// </summary>
    public bool FindPlayerByNickname(string p_playerNickname, out Player o_player)
    {
        o_player = null;

        foreach (Player player in listOfPlayers)
        {
            if (player.Nickname == p_playerNickname)
            {
                o_player = player;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The local player is the one whose Nickname equals the Username in PlayerSettings.
    /// </summary>
    public bool FindLocalPlayer(out Player o_localPlayer)
    {
        o_localPlayer = null;

        foreach (Player player in listOfPlayers)
        {
            if (player.Nickname == PlayerSettings.GetInstance().Username)
            {
                o_localPlayer = player;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same first-match search, keyed on Name.
    /// </summary>
    public bool FindPlayerByName(string p_playerName, out Player o_player)
    {
        o_player = null;

        foreach (Player player in listOfPlayers)
        {
            if (player.Name == p_playerName)
            {
                o_player = player;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first event in map.Events with this ID, or null when none matches.
    /// </summary>
    public Event GetEvent(int p_ID)
    {
        foreach (Event gameEvent in map.Events)
        {
            if (gameEvent.ID == p_ID)
                return gameEvent;
        }

        return null;
    }

    /// <summary>
    /// Returns true only when no reason was collected. It reads the live PlayerSettings rather than
    /// gameSettings, so the answer follows the options currently applied.
    /// </summary>
    public bool IsIronManModeON(out List<InvalidIronManReasons> o_ironManOFFReasons)
    {
        o_ironManOFFReasons = new List<InvalidIronManReasons>();

        if (violatedIronmanRule)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.VIOLATED_RULE);
        }

        //Game Settings
        if (!PlayerSettings.GetInstance().IsFogOfWar)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.FOW);
        }

        if (!PlayerSettings.GetInstance().ComplexSupplies)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.REALISTIC_SUPPLIES);
        }

        if (PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.INFINITE_AMMO_FUEL);
        }

        // Levels below 2 fail: DifficultyLevel 1 adds DIFFICULTY, 2 passes.
        if(PlayerSettings.GetInstance().DifficultyLevel < 2)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.DIFFICULTY);
        }

        if(!PlayerSettings.GetInstance().IsWeather)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.WEATHER);
        }

        if (!PlayerSettings.GetInstance().ZoneOfControl)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.ZOC);
        }

        if (!PlayerSettings.GetInstance().Upkeep)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.UPKEEP);
        }

        if(!PlayerSettings.GetInstance().ProductionTakesTime)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.PRODUCTION_TAKES_TIME);
        }

        if(!PlayerSettings.GetInstance().ISHistoricalFocus)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.HISTORICAL_FOCUS);
        }

        // With no map loaded, the official-map check is skipped.
        if (map != null && !map.IsOfficial)
        {
            o_ironManOFFReasons.Add(InvalidIronManReasons.OFFICIAL_MAP);
        }

        // A null player list skips every scenario check. SCENARIO_SETUP can be added more than
        // once, once for each failing check below.
        if (listOfPlayers != null)
        {
            // This check and the next one together require at least one human and one computer
            // player. An empty list leaves both flags true and adds SCENARIO_SETUP twice.
            bool allOfThemComputers = true;
            foreach (Player player in listOfPlayers)
            {
                if(!player.IsComputer)
                {
                    allOfThemComputers = false;
                    break;
                }
            }

            if(allOfThemComputers)
            {
                o_ironManOFFReasons.Add(InvalidIronManReasons.SCENARIO_SETUP);
            }


            bool noComputers = true;
            foreach (Player player in listOfPlayers)
            {
                if (player.IsComputer)
                {
                    noComputers = false;
                    break;
                }
            }

            if (noComputers)
            {
                o_ironManOFFReasons.Add(InvalidIronManReasons.SCENARIO_SETUP);
            }

            // SetupIdeology runs on every player, computers included, before Ideology is read;
            // only the human players' ideologies are collected, each one once.
            List<string> ideologies = new List<string>();
            foreach (Player player in listOfPlayers)
            {
                player.SetupIdeology();

                if(!player.IsComputer && !ideologies.Contains(player.Ideology))
                {
                    ideologies.Add(player.Ideology);
                }
            }

            // Human players must stay on one side: Fascism and National Socialism together,
            // Democracy alone, or Communism alone. For example, humans with Democracy and
            // Communism reach the Democracy branch and fail, while two Fascism humans pass.
            // Ideologies other than these four are ignored.
            if (ideologies.Contains("Fascism") || ideologies.Contains("National Socialism"))
            {
                if(ideologies.Contains("Democracy") || ideologies.Contains("Communism"))
                {
                    o_ironManOFFReasons.Add(InvalidIronManReasons.SCENARIO_SETUP);
                }
            }
            else if (ideologies.Contains("Democracy"))
            {
                if (ideologies.Contains("Fascism") || ideologies.Contains("National Socialism") || ideologies.Contains("Communism"))
                {
                    o_ironManOFFReasons.Add(InvalidIronManReasons.SCENARIO_SETUP);
                }
            }
            else if (ideologies.Contains("Communism"))
            {
                if (ideologies.Contains("Fascism") || ideologies.Contains("National Socialism") || ideologies.Contains("Democracy"))
                {
                    o_ironManOFFReasons.Add(InvalidIronManReasons.SCENARIO_SETUP);
                }
            }

            // Computers need an IncomeModifier of at least 10, humans at most 10. The first player
            // outside this adds one entry and ends the scan: a computer at 8 fails, a human at 12
            // fails, both at 10 pass.
            foreach (Player player in listOfPlayers)
            {
                if(player.IsComputer)
                {
                    if(player.IncomeModifier >= 10)
                    {
                        continue;
                    }

                    o_ironManOFFReasons.Add(InvalidIronManReasons.SCENARIO_SETUP);
                    break;
                }
                else
                {
                    if(player.IncomeModifier > 10)
                    {
                        o_ironManOFFReasons.Add(InvalidIronManReasons.SCENARIO_SETUP);
                        break;
                    }
                }
            }
        }

        //Mods
        if (MainMenu.activeMods.Count > 0)
        {
            // Only mods that change base units, add custom units or change base tiles count; the
            // first such mod adds MODS once and ends the scan.
            foreach (Mod mod in MainMenu.activeMods)
            {
                if (mod.modifiedBaseUnits.Units.Count > 0)
                {
                    o_ironManOFFReasons.Add(InvalidIronManReasons.MODS);
                    break;
                }
                else if (mod.customUnits.ListOfCustomUnits.Count > 0)
                {
                    o_ironManOFFReasons.Add(InvalidIronManReasons.MODS);
                    break;
                }
                else if (mod.modifiedBaseTiles.tiles.Count > 0)
                {
                    o_ironManOFFReasons.Add(InvalidIronManReasons.MODS);
                    break;
                }
            }
        }

        if (o_ironManOFFReasons.Count == 0)
        { 
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Only sets the flag; it does not consult IsIronManModeON.
    /// </summary>
    public void SetIronManMode(bool p_value)
    {
        ironManMode = p_value;
    }

    /// <summary>
    /// Replaces gameSettings with a fresh struct. With p_lockSaveFile false, only saveLocked=false
    /// is stored; with true, it copies the same options that Backup does.
    /// </summary>
    public void GenerateGameSettings(bool p_lockSaveFile)
    {
        gameSettings = new GameSettings();

        gameSettings.saveLocked = p_lockSaveFile;

        if (!gameSettings.saveLocked)
            return;

        gameSettings.researchON = PlayerSettings.GetInstance().TechTree;
        gameSettings.manpowerON = PlayerSettings.GetInstance().Manpower;
        gameSettings.policiesON = PlayerSettings.GetInstance().Policies;
        gameSettings.weatherON = PlayerSettings.GetInstance().IsWeather;
        gameSettings.fogOfWarON = PlayerSettings.GetInstance().IsFogOfWar;
        gameSettings.partisansON = PlayerSettings.GetInstance().Partisans;
        gameSettings.realisticPlanesON = PlayerSettings.GetInstance().RealisticPlanes;
        gameSettings.overrunON = PlayerSettings.GetInstance().Overrun;
        gameSettings.productionTakesTimeON = PlayerSettings.GetInstance().ProductionTakesTime;
        gameSettings.infiniteAmmoAndFuelON = PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel;
        gameSettings.complexSuppliesON = PlayerSettings.GetInstance().ComplexSupplies;
        gameSettings.planeMoveAfterAttackON = PlayerSettings.GetInstance().OneMoreTilePlanes;
        gameSettings.moraleON = PlayerSettings.GetInstance().IsMorale;
        gameSettings.historicalFocusON = PlayerSettings.GetInstance().ISHistoricalFocus;
        gameSettings.winterDamageValue = PlayerSettings.GetInstance().WinterDamageValue;
        gameSettings.difficultyValue = PlayerSettings.GetInstance().DifficultyLevel;
        gameSettings.randomDamageValue = PlayerSettings.GetInstance().RandomDamageModifier;
        gameSettings.upkeepON = PlayerSettings.GetInstance().Upkeep;
        gameSettings.zoneOfControlON = PlayerSettings.GetInstance().ZoneOfControl;
        gameSettings.damageReductionRepeatedAttacks = PlayerSettings.GetInstance().DamageReductionRepeatedAttacks;
        gameSettings.finiteManpower = PlayerSettings.GetInstance().FiniteManpower;
        gameSettings.prototypesDisabled = PlayerSettings.GetInstance().PrototypesDisabled;
        gameSettings.noAAsupportDuringAirFight = PlayerSettings.GetInstance().NoAAsupportDuringAirFight;
    }

    public void Save(string p_fileName, FileInfo p_fileInfo = null)
    {
        // Runs before the file name check, so even a rejected call leaves map.Events as an empty
        // list rather than null; map itself must be non-null.
        if (map.Events == null)
        {
            map.Events = new List<Event>();
        }

        if(p_fileName == null)
        {
            Debug.LogError("Trying to save with a null file name");
            return;
        }

        string path;
        // An explicit FileInfo overrides the folder choice and the file name.
        if (p_fileInfo != null)
        {
            path = p_fileInfo.FullName;
        }
        else
        {
            // An official, non-campaign map at turn 1 or lower goes under StreamingAssets, e.g.
            // name "X" gives streamingAssetsPath/Maps/X.sav. Campaigns, unofficial maps and later
            // turns go under persistentDataPath/Maps.
            if (map.IsOfficial && !map.IsCampaign && map.turnCount <= 1)
            {
                path = Application.streamingAssetsPath + "/Maps/" + p_fileName + ".sav";
            }
            else
            {
                path = Application.persistentDataPath + "/Maps/" + p_fileName + ".sav";
            }
        }

        BinaryFormatter formatter = new BinaryFormatter();

        FileStream fileStream;
        // An existing file is opened in place and written from its start; otherwise File.Create
        // makes it, and the Maps folder must already exist, since File.Create does not create
        // directories.
        if (File.Exists(path))
        {
            fileStream = File.Open(path, FileMode.Open);
            formatter.Serialize(fileStream, this);
        }
        else
        {
            fileStream = File.Create(path);
            formatter.Serialize(fileStream, this);
        }

        fileStream.Close();
    }

    /// <summary>
    /// Same write steps as Save, always to persistentDataPath/Saves/Steam Cloud/&lt;name&gt;.sav,
    /// with no Events normalization or null-name check.
    /// </summary>
    public void SaveToSteamCloudSavesFolder(string p_fileName)
    {
        string path = Application.persistentDataPath + "/Saves/Steam Cloud/" + p_fileName + ".sav";

        FileStream fileStream;
        BinaryFormatter formatter = new BinaryFormatter();
        if (File.Exists(path))
        {
            fileStream = File.Open(path, FileMode.Open);
            formatter.Serialize(fileStream, this);
        }
        else
        {
            fileStream = File.Create(path);
            formatter.Serialize(fileStream, this);
        }

        fileStream.Close();
    }

    /// <summary>
    /// Same write steps, targeting persistentDataPath/Saves/&lt;fileName&gt;.sav.
    /// </summary>
    public void SaveToSavesFolder(string fileName)
    {
        string path = Application.persistentDataPath + "/Saves/" + fileName + ".sav";

        BinaryFormatter formatter = new BinaryFormatter();
        FileStream fileStream;
        if (File.Exists(path))
        {


            fileStream = File.Open(path, FileMode.Open);
            formatter.Serialize(fileStream, this);
        }
        else
        {
            fileStream = File.Create(path);
            formatter.Serialize(fileStream, this);
        }

        fileStream.Close();
    }

    /// <summary>
    /// Deserializes into a temporary GameData and copies each field into the singleton, so the
    /// singleton changes whichever instance this is called on. The binder set on the formatter
    /// decides which types the stored type names resolve to.
    /// </summary>
    public void Load(string filePath)
    {
        FileStream fileStream = File.Open(filePath, FileMode.Open);
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new GameTypesBinder();
        GameData data = (GameData)formatter.Deserialize(fileStream);

        // Each serialized field is copied by hand, so a new field added to GameData must also be
        // listed here or it is lost on load.
        GameData.GetInstance().map = data.map;
        GameData.GetInstance().listOfPlayers = data.listOfPlayers;
        GameData.GetInstance().messages = data.messages;
        GameData.GetInstance().gameSettings = data.gameSettings;
        GameData.GetInstance().offlinePBEM = data.offlinePBEM;
        GameData.GetInstance().ironManMode = data.ironManMode;
        GameData.GetInstance().endOfTurnPanelOpen = data.endOfTurnPanelOpen;
        GameData.GetInstance().gameFinishedButContinue = data.gameFinishedButContinue;
        GameData.GetInstance().violatedIronmanRule = data.violatedIronmanRule;

        // Turn 0 becomes turn 1, so the reseed below covers files saved at either turn.
        if (GameData.GetInstance().map.turnCount == 0)
        {
            GameData.GetInstance().map.turnCount = 1;
        }

        // Files stored without a weather table get the default one before anything reads it.
        if (GameData.GetInstance().map.WeatherChanceTable == null)
        {
            GameData.GetInstance().map.GenerateDefaultWeatherTable();
        }

        if (GameData.GetInstance().map.turnCount == 0 || GameData.GetInstance().map.turnCount == 1)
        {
            // Seeding Unity's shared random state from the clock ticks (cast to int) gives a game
            // that has not yet started a fresh weather seed on each load, while later turns keep
            // their saved seed. The int overload of Random.Range excludes int.MaxValue.
            UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
            GameData.GetInstance().map.WeatherSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        }

        GameData.GetInstance().map.CheckIncorrectEvents();

        fileStream.Close();
    }
    #endregion
}
