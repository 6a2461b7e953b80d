/*
 * Holds a scenario's whole state: the tile grid, scenario texts and next-map links, victory
 * settings, experience values, editor overlay placement, events and a seeded weather model.
 * Weather is not stored per turn. GenerateDefaultWeatherTable fixes a seed, a chance for each
 * month and the accuracy settings. GetWeatherPredictionData then replays the seeded sequence up to
 * the current turn to derive both the actual and the forecast weather, so the same seed, Date and
 * turnCount give the same answer. Events get ascending IDs from GetNewEventID, and FindTile gives
 * bounds-checked access to TilesTable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marked serializable so a map can be saved with its dictionaries and tile grid;
/// majorVPsPerFaction is excluded by NonSerialized and must be rebuilt after loading.
/// </summary>
[System.Serializable]
public class Map
{
    /// <summary>
    /// Victory-point tiles keyed by the Tile object itself, each paired with a string; the
    /// constructor starts it empty.
    /// </summary>
    public Dictionary<Tile, string> listOfVPThatNeedsToBeHeld;
    public Dictionary<Unit, bool> listOfUnitsThatNeedToBeKilled;
    /// <summary>
    /// The constructor does not create this dictionary, so it stays null until some other code
    /// assigns it.
    /// </summary>
    [NonSerialized] public Dictionary<string, int> majorVPsPerFaction;

    public int SizeX
    {
        get;
        set;
    }

    public int SizeY
    {
        get;
        set;
    }

    public Tile[,] TilesTable
    {
        get;
        set;
    }

    public string NextMap
    {
        get;
        set;
    }

    public string NextMap2
    {
        get;
        set;
    }

    public string NextMapDefeat
    {
        get;
        set;
    }

    public string NextMap2Defeat
    {
        get;
        set;
    }

    public int NumberOfDaysThatGoesByPerTurn
    {
        get;
        set;
    }

    public string FileName
    {
        get;
        set;
    }

    public string ScenarioName
    {
        get;
        set;
    }

    public string ScenarioDescription
    {
        get;
        set;
    }

    public string ScenarioVictoryText
    {
        get;
        set;
    }

    public string ScenarioDefeatText
    {
        get;
        set;
    }

    public string OriginalCampaignCountry
    {
        get;
        set;
    }

    public string BackUpPlayerPlaying
    {
        get;
        set;
    }

    /// <summary>
    /// Current turn number. GetWeatherPredictionData uses it both to pick the target turn and to
    /// count how many seeded draws to skip first.
    /// </summary>
    public int turnCount
    {
        get;
        set;
    }

    /// <summary>
    /// Seed for the weather sequence; keeping it fixed is what makes a turn's weather reproducible
    /// on every query.
    /// </summary>
    public int WeatherSeed
    {
        get;
        set;
    }

    /// <summary>
    /// One percentage per month, indexed by month minus one, giving the share of a month's days
    /// drawn as bad weather.
    /// </summary>
    public byte[] WeatherChanceTable
    {
        get;
        set;
    }

    public byte BaseWeatherPredictionAccuracy
    {
        get;
        set;
    }

    public byte MaxTurnsPrediction
    {
        get;
        set;
    }

    public byte DailyWeatherPredictionAccuracyLoss
    {
        get;
        set;
    }

    /// <summary>
    /// Last issued event ID, not a count; removing events never lowers it.
    /// </summary>
    public int EventIDs
    {
        get;
        set;
    }

    public bool CircularMap
    {
        get;
        set;
    }

    public bool IsLastScenario
    {
        get;
        set;
    }

    public bool AllowSnowInWinter
    {
        get;
        set;
    }

    public bool DisableWeather
    {
        get;
        set;
    }

    public bool IsOfficial
    {
        get;
        set;
    }

    public bool IsCampaign
    {
        get;
        set;
    }

    public bool IsWinter
    {
        get;
        set;
    }

    public bool DisableManpower
    {
        get;
        set;
    }

    public bool DisableResearch
    {
        get;
        set;
    }

    public bool DisableUpkeep
    {
        get;
        set;
    }

    public bool DisablePurchases
    {
        get;
        set;
    }

    public bool InitializedManpower
    {
        get;
        set;
    }

    public int NumberOfTurnsToWin
    {
        get;
        set;
    }

    public int NumberOfDamageToWin
    {
        get;
        set;
    }

    public int NumberOfTilesToBombToWin
    {
        get;
        set;
    }

    public string DamageToWinFaction
    {
        get;
        set;
    }

    public string TilesToBombFaction
    {
        get;
        set;
    }

    public DateTime Date
    {
        get;
        set;
    }

    public int XPPerScenario
    {
        get;
        set;
    }

    public int XPperMajorVP
    {
        get;
        set;
    }

    public int XPperSecondaryVP
    {
        get;
        set;
    }

    public int XPperNormalVP
    {
        get;
        set;
    }

    public int BaseCoreUnitValue
    {
        get;
        set;
    }

    public int NumberOfNewCoreUnitPerRank
    {
        get;
        set;
    }

    public float timePlayed
    {
        get;
        set;
    }

    public float CreationTotalTime
    {
        get;
        set;
    }

    public string ID
    {
        get;
        set;
    }

    public bool IsOnlineGame
    {
        get;
        set;
    }

    public float OverlayPosX { get; set; }
    public float OverlayPosY { get; set; }
    public float OverlayScale { get; set; }
    public float OverlayOpacity { get; set; }
    public string OverlayPath { get; set; } 

    public string Player1 { get; set; }
    public string Player2 { get; set; }

    public List<Event> Events { get; set; }
    public List<Notification> Notifications { get; set; }

    /// <summary>
    /// The grid is allocated with every cell null; tiles are filled in elsewhere.
    /// GenerateDefaultWeatherTable runs before NumberOfDaysThatGoesByPerTurn is set, so here it
    /// always takes the zero-day branch: 8 prediction turns, loss 10 and base accuracy 100.
    /// </summary>
    public Map(int x, int y)
    {
        SizeX = x;
        SizeY = y;
        TilesTable = new Tile[x, y];
        Date = new DateTime(1939, 9, 1);
        GenerateDefaultWeatherTable();
        XPPerScenario = 5;
        XPperSecondaryVP = 3;
        BaseCoreUnitValue = 5;
        NumberOfNewCoreUnitPerRank = 2;
        Events = new List<Event>();
        Notifications = new List<Notification>();
        listOfVPThatNeedsToBeHeld = new Dictionary<Tile, string>();
        listOfUnitsThatNeedToBeKilled = new Dictionary<Unit, bool>();
        DamageToWinFaction = "Both";
        TilesToBombFaction = "Both";
        OverlayOpacity = 1;
    }

    /// <summary>
    /// Removes only the first event with a matching ID and does nothing if none matches.
    /// </summary>
    public void RemoveEvent(int eventID)
    {
        for (int i = 0; i < Events.Count; i++)
        {
            if (Events[i].ID == eventID)
            {
                Events.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Pre-increments, so a fresh map hands out 1, then 2, and so on; IDs are never reused.
    /// </summary>
    public int GetNewEventID()
    {
        EventIDs++;
        return EventIDs;
    }

    /// <summary>
    /// Reseeds Unity's shared random generator from the clock, then draws a new weather seed. The
    /// prediction range and the accuracy loss depend on the day count at call time: longer turns
    /// give fewer forecast turns and a faster loss per day.
    /// </summary>
    public void GenerateDefaultWeatherTable()
    {
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);

        WeatherSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        WeatherChanceTable = new byte[] { 35, 30, 35, 40, 15, 8, 5, 15, 35, 50, 35, 40 };

        if (NumberOfDaysThatGoesByPerTurn >= 14)
        {
            MaxTurnsPrediction = 3;
            DailyWeatherPredictionAccuracyLoss = 3;
        }
        else if (NumberOfDaysThatGoesByPerTurn >= 7)
        {
            MaxTurnsPrediction = 4;
            DailyWeatherPredictionAccuracyLoss = 4;
        }
        else if (NumberOfDaysThatGoesByPerTurn >= 5)
        {
            MaxTurnsPrediction = 5;
            DailyWeatherPredictionAccuracyLoss = 5;
        }
        else if (NumberOfDaysThatGoesByPerTurn >= 3)
        {
            MaxTurnsPrediction = 6;
            DailyWeatherPredictionAccuracyLoss = 6;
        }
        else if (NumberOfDaysThatGoesByPerTurn >= 2)
        {
            MaxTurnsPrediction = 7;
            DailyWeatherPredictionAccuracyLoss = 7;
        }
        else if (NumberOfDaysThatGoesByPerTurn >= 1)
        {
            MaxTurnsPrediction = 8;
            DailyWeatherPredictionAccuracyLoss = 10;
        }
        else
        {
            MaxTurnsPrediction = 8;
            DailyWeatherPredictionAccuracyLoss = 10;
        }
        // Worked example: 7 days per turn picks loss 4, so base accuracy is 100 − 7×4 = 72; at 14
        // days it is 100 − 14×3 = 58. The clamp keeps any result inside 0 to 100.
        BaseWeatherPredictionAccuracy = (byte)Mathf.Clamp(100 - NumberOfDaysThatGoesByPerTurn * DailyWeatherPredictionAccuracyLoss, 0, 100);
    }

    /// <summary>
    /// Both helpers take the single entry that the NEXT and CURRENT modes return, because those
    /// modes stop after the first entry they add.
    /// </summary>
    public WeatherPredictionData GetNextTurnWeatherPredictionData()
    {
        return GetWeatherPredictionData(ForecastType.NEXT)[0];
    }

    public WeatherPredictionData GetCurrentTurnWeatherPredictionData()
    {
        return GetWeatherPredictionData(ForecastType.CURRENT)[0];
    }

    /// <summary>
    /// Every loop pass draws exactly one value from the seeded generator, including skipped passes,
    /// so the i-th draw always belongs to turn i whatever the mode. CURRENT returns turn turnCount
    /// dated at Date. NEXT returns turnCount+1. FULL returns turns turnCount+1 up to
    /// turnCount+MaxTurnsPrediction, each one turn length later than the one before.
    /// </summary>
    public List<WeatherPredictionData> GetWeatherPredictionData(ForecastType p_forecastType)
    {
        List<WeatherPredictionData> list = new List<WeatherPredictionData>();
        byte b = BaseWeatherPredictionAccuracy;
        int num = 1;
        System.Random random = new(WeatherSeed);
        for (int i = 1; i < turnCount + MaxTurnsPrediction + 1; i++)
        {
            // Earlier turns are drawn and thrown away only to move the sequence forward.
            if (i < turnCount)
            {
                random.Next(0, 100);
                continue;
            }

            // Outside CURRENT the present turn is skipped the same way, so forecasts start at the
            // next turn.
            if (i == turnCount && p_forecastType != ForecastType.CURRENT)
            {
                random.Next(0, 100);
                continue;
            }

            DateTime dateTime;
            if (p_forecastType == ForecastType.CURRENT && i == turnCount)
            {
                dateTime = Date;
            }
            else
            {
                // num counts forecast steps; with 7-day turns the first entry is Date+7 days and
                // the next is Date+14 days.
                dateTime = Date.AddDays(NumberOfDaysThatGoesByPerTurn * num);
            }

            int num2 = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
            float num3 = random.Next(1, num2 + 1);
            // Bad weather happens when the day drawn from 1..days-in-month is at or below this
            // threshold. Example: a month value of 40 in a 30-day month gives (int)(0.4×30) = 12,
            // so draws 1–12 are BAD and 13–30 are CLEAR, a 12/30 = 40% chance.
            int num4 = (int)((float)(int)WeatherChanceTable[dateTime.Month - 1] / 100f * (float)num2);
            // A separate generator seeded per turn decides whether the forecast is wrong: any
            // value above the accuracy b flips the prediction. With b = 70, the values 0–70 (71 of
            // 101) give a correct forecast. Full accuracy and the current turn force the value to
            // b, so the forecast then always matches.
            int num5 = new System.Random(i + WeatherSeed).Next(0, 101);
            if (b >= 100 || i == turnCount)
            {
                num5 = b;
            }

            WeatherPredictionData weatherPredictionData = new()
            {
                turnNumber = i,
                date = dateTime,
                predictionAccuracy = StaticClass.Truncate(b, 0)
            };
            if (num3 > (float)num4)
            {
                weatherPredictionData.actualWeather = WeatherType.CLEAR;
                if (num5 > b)
                {
                    weatherPredictionData.predictedWeather = WeatherType.BAD;
                }
                else
                {
                    weatherPredictionData.predictedWeather = WeatherType.CLEAR;
                }
            }
            else
            {
                weatherPredictionData.actualWeather = WeatherType.BAD;
                if (num5 > b)
                {
                    weatherPredictionData.predictedWeather = WeatherType.CLEAR;
                }
                else
                {
                    weatherPredictionData.predictedWeather = WeatherType.BAD;
                }
            }

            list.Add(weatherPredictionData);
            if (p_forecastType != ForecastType.FULL)
            {
                break;
            }

            // Accuracy drops once per forecast step and never rises above the base. With 7-day
            // turns and loss 4 it goes 72, 44, 16, then 0.
            b = (byte)Mathf.Clamp(b - DailyWeatherPredictionAccuracyLoss * NumberOfDaysThatGoesByPerTurn, 0, BaseWeatherPredictionAccuracy);
            num++;
        }
        return list;
    }

    public void SetIsWinterBasedOnCurrentDate() { IsWinter = IsDateWinter(Date); }
    /// <summary>
    /// Winter runs from 15 November through 14 March; &amp;&amp; binds tighter than ||, so each
    /// month test pairs with its own day check.
    /// </summary>
    public bool IsDateWinter(DateTime p_dateTime) { return p_dateTime.Month is 11 && p_dateTime.Day >= 15 || p_dateTime.Month is 12 or 1 or 2 || p_dateTime.Month is 3 && p_dateTime.Day < 15; }

    /// <summary>
    /// A missing list is replaced with an empty one. Otherwise each event action's unit is swapped
    /// for a result of StaticClass.CloneUnit, so the actions no longer hold the units they were
    /// loaded with.
    /// </summary>
    public void CheckIncorrectEvents()
    {
        if (Events == null)
        {
            Events = new List<Event>();
            return;
        }
        foreach (Event item in Events)
        {
            foreach (EventAction eventAction in item.EventActions)
            {
                if (eventAction.Unit != null)
                {
                    eventAction.Unit = StaticClass.CloneUnit(eventAction.Unit, true);
                }
            }
        }
    }

    /// <summary>
    /// Bounds come from the array's own dimensions, not SizeX/SizeY. A true result can still give a
    /// null tile if that cell was never filled.
    /// </summary>
    public bool FindTile(int p_posX, int p_posY, out Tile o_tile)
    {
        o_tile = null;
        if (p_posX < 0 || p_posX >= TilesTable.GetLength(0))
        {
            return false;
        }

        if (p_posY < 0 || p_posY >= TilesTable.GetLength(1))
        {
            return false;
        }

        o_tile = TilesTable[p_posX, p_posY];
        return true;
    }
}
