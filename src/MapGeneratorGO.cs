/*
 * Drives a random-scenario setup panel. It reads map size, start date, terrain sliders and
 * per-player choices from the UI, builds a hex tile map, assigns victory points to players and
 * grants money. It then optionally spawns units and roads, saves the result and loads the game
 * scene. StartGeneratingTheMap is the entry point; it runs validation first, which also sets
 * mapSeason and numberOfPlayer, before any pass runs. GenerateTheMap applies terrain passes in
 * sequence, each reading neighbours already changed by earlier passes and by earlier tiles of the
 * same sweep. All passes share the map held by GameData's instance and the VP counters kept in
 * fields here.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// The public methods are wired to UI events such as buttons, sliders, toggles and dropdowns. The
/// private methods are the generation steps that StartGeneratingTheMap calls in a fixed order.
/// </summary>
public class MapGeneratorGO : MonoBehaviour
{
    /// <summary>
    /// Container under which RefreshPlayersSlotUI destroys and recreates one slotPrefab instance
    /// per player. Each instance is named after its player, and the selection callbacks rely on
    /// that name to find the player again.
    /// </summary>
    public Transform parent;
    public GameObject slotPrefab;

    #region Variables

    /// <summary>
    /// Season name picked from MainMenu.listOfAllSeasons in AreWeGoodToStartGenerating. It is
    /// written into every tile and decides which passes run, since several passes compare it with
    /// "Desert".
    /// </summary>
    string mapSeason;
    int numberOfPlayer;
    /// <summary>
    /// Incremented by PlaceCities, PlaceAirfield and PlaceFactory each time a tile becomes a
    /// victory point. GenerateTheMap divides it by the player count to get vpPerPlayer before
    /// ownership is handed out.
    /// </summary>
    int totalVPsOnMap;
    /// <summary>
    /// Target VP count per player, rounded half away from zero: 7 VPs and 2 players give 3.5, which
    /// rounds to 4. PlaceVictoryPoints keeps giving new VPs to a player while that player owns no
    /// more than this value.
    /// </summary>
    int vpPerPlayer;
    /// <summary>
    /// Pool of country names refilled by AddAllRandomizedCountries. SetRandomCountryForAll removes
    /// each name it hands out, and ChangeAmountOfPlayers uses the pool's current count as the upper
    /// bound for the number of players.
    /// </summary>
    List<string> listOfCountriesUsedForRandomization;

    /// <summary>
    /// Base chances are compared against StaticClass.RandomNumber(100) rolls in the placement
    /// passes. A tile changes when the roll is at or below the base chance plus the neighbour and
    /// slider bonuses of that pass.
    /// </summary>
    int cityChance = 5;
    /// <summary>
    /// villageChance and townChance are cumulative cut-offs on a second roll in PlaceCities. A roll
    /// up to 70 gives a Village, 71 to 90 a Town, and anything higher a City.
    /// </summary>
    int villageChance = 70;
    int townChance = 90;
    int seaChance = 1;
    int thickForestsChance = 5;
    int thinForestsChance = 10;
    int hillChance = 3;
    int dunesChance = 5;
    int desertRocksChance = 3;
    int marshChance = 1;
    int bocageChance = 5;

    /// <summary>
    /// These text fields are parsed with int.Parse. AreWeGoodToStartGenerating checks them first,
    /// because StartGeneratingTheMap parses them again without any guard of its own.
    /// </summary>
    [Header("Inputfields")]
    [SerializeField] TMP_InputField _numberOfPlayers_inputfield;
    [SerializeField] TMP_InputField _sizeX_inputfield;
    [SerializeField] TMP_InputField _sizeY_inputfield;
    [SerializeField] TMP_InputField _year_inputfield;
    [SerializeField] TMP_InputField _month_nputfield;
    [SerializeField] TMP_InputField _day_inputfield;
    [SerializeField] TMP_InputField _daysPerTurn_inputfield;

    /// <summary>
    /// Most passes use a slider value as a multiplier per matching neighbour; cities use it as a
    /// flat bonus. A value of 0 makes the matching pass return at once for every tile.
    /// </summary>
    [Header("Sliders")]
    [SerializeField] Slider _waterAmount_slider;
    [SerializeField] Slider _thickForestAmount_slider;
    [SerializeField] Slider _thinForestAmount_slider;
    [SerializeField] Slider _hillsAmount_slider;
    [SerializeField] Slider _cities_slider;
    [SerializeField] Slider _dunes_slider;
    [SerializeField] Slider _desertRock_slider;
    [SerializeField] Slider _bocage_slider;
    [SerializeField] Slider _marsh_sider;
    [SerializeField] Slider _mountain_slider;

    [Header("Toggles")]
    [SerializeField] Toggle waterPropagationToggle;
    [SerializeField] Toggle thickForestPropagationToggle;
    [SerializeField] Toggle thinForestPropagationToggle;
    [SerializeField] Toggle hillsPropagationToggle;
    [SerializeField] Toggle dunesPropagationToggle;
    [SerializeField] Toggle desertRockPropagationToggle;
    [SerializeField] Toggle marshPropagationToggle;
    [SerializeField] Toggle bocagePropagationToggle;
    [SerializeField] Toggle mountainPropagationToggle;
    [SerializeField] Toggle airfieldGenerationToggle;
    [SerializeField] Toggle randomizedCountriesToggle;
    [SerializeField] Toggle randomizedFactionToggle;
    [SerializeField] Toggle factoriesGenerationToggle;
    [SerializeField] Toggle AIonlyToggle;
    [SerializeField] Toggle spawnUnitsToggle;
    [SerializeField] Toggle roadGenerationToggle;
    [SerializeField] Toggle islandsOnlyToggle;
    /// <summary>
    /// These two toggles force the victory point scan order in GenerateTheMap. SetVerticalLayout
    /// and SetHorizontalLayout keep at most one of them on.
    /// </summary>
    [SerializeField] Toggle verticalLayout_toggle;
    [SerializeField] Toggle horizontalLayout_toggle;

    [Header("Texts")]
    [SerializeField] TextMeshProUGUI _waterAmount_text;
    [SerializeField] TextMeshProUGUI _thickForestAmount_text;
    [SerializeField] TextMeshProUGUI _thinForestAmount_text;
    [SerializeField] TextMeshProUGUI _hillsAmount_text;
    [SerializeField] TextMeshProUGUI _citiesAmount_text;
    [SerializeField] TextMeshProUGUI _dunesAmount_text;
    [SerializeField] TextMeshProUGUI _desertRockAmount_text;
    [SerializeField] TextMeshProUGUI _mountainAmount_text;
    [SerializeField] TextMeshProUGUI _marshAmount_text;
    [SerializeField] TextMeshProUGUI _bocageAmount_text;

    [Header("Dropdowns")]
    [SerializeField] TMP_Dropdown _biome_dropdown;

    #endregion

    /// <summary>
    /// Shows each slider's starting value before any change event fires, and builds the country
    /// pool so ChangeAmountOfPlayers has a bound to clamp against. It then seeds UnityEngine.Random
    /// from the clock; the (int) cast keeps only the low 32 bits of the tick count in C#'s default
    /// unchecked context.
    /// </summary>
    private void Start()
    {
        _thickForestAmount_text.text = _thickForestAmount_slider.value.ToString() + "%";
        _thinForestAmount_text.text = _thinForestAmount_slider.value.ToString() + "%";
        _waterAmount_text.text = _waterAmount_slider.value.ToString() + "%";
        _hillsAmount_text.text = _hillsAmount_slider.value.ToString() + "%";
        _citiesAmount_text.text = _cities_slider.value.ToString() + "%";
        _dunesAmount_text.text = _dunes_slider.value.ToString() + "%";
        _desertRockAmount_text.text = _desertRock_slider.value.ToString() + "%";
        _mountainAmount_text.text = _mountain_slider.value.ToString() + "%";
        _bocageAmount_text.text = _bocage_slider.value.ToString() + "%";
        _marshAmount_text.text = _marsh_sider.value.ToString() + "%";

        AddAllRandomizedCountries();

        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
    }

    /// <summary>
    /// Rebuilds the season dropdown each time the panel becomes active, so ClearOptions is needed
    /// to avoid appending a second copy of the list. In Unity, OnEnable of an initially active
    /// object runs before its Start.
    /// </summary>
    private void OnEnable()
    {
        _biome_dropdown.ClearOptions();
        foreach (var season in MainMenu.listOfAllSeasons)
        {
            _biome_dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(season)));
        }
        // SetValueWithoutNotify selects the first season without firing the dropdown's change
        // callbacks. RefreshShownValue updates the caption, since the options list was edited
        // directly.
        _biome_dropdown.SetValueWithoutNotify(0);
        _biome_dropdown.RefreshShownValue();
    }

    /// <summary>
    /// Runs the whole pipeline in an order where each step needs the previous one. Validation sets
    /// mapSeason and numberOfPlayer; GenerateTheMap needs the new Map; money and units need the
    /// owners set by PlaceVictoryPoints; units need map.Date to judge availability; the map is
    /// saved only once roads exist. A failed check returns before GameData is touched.
    /// </summary>
    public void StartGeneratingTheMap()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (!AreWeGoodToStartGenerating())
        {
            return;
        }

        // The inputs were validated just before, so these int.Parse calls and the DateTime
        // constructor do not throw here. The new Map replaces any previous one held by GameData.
        GameData.GetInstance().map = new Map(int.Parse(_sizeX_inputfield.text), int.Parse(_sizeY_inputfield.text));

        GameData.GetInstance().messages = new List<string>();

        GameData.GetInstance().map.Date = new DateTime(int.Parse(_year_inputfield.text), int.Parse(_month_nputfield.text), int.Parse(_day_inputfield.text));
        GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn = int.Parse(_daysPerTurn_inputfield.text);

        // The scenario name is a fixed prefix followed by each player's country. With countries
        // France and Italy it becomes "RSG : France Italy ", including the trailing space.
        GameData.GetInstance().map.ScenarioName = "RSG : ";
        foreach (var player in GameData.GetInstance().listOfPlayers)
        {
            GameData.GetInstance().map.ScenarioName += player.Country + " ";
        }

        GenerateTheMap();

        // StaticClass.UpdateTilesData runs after terrain and ownership are final but before
        // GiveMoneyToPlayers. That method reads MoneyProductionPerTurn from the tiles as they
        // stand after this update.
        StaticClass.UpdateTilesData(true);

        GiveMoneyToPlayers();

        // With randomized factions, each player's faction is simply their country name. This is
        // why AreWeGoodToStartGenerating skips the missing-faction check when this toggle is on.
        if (randomizedFactionToggle.isOn)
        {
            foreach (var player in GameData.GetInstance().listOfPlayers)
                player.Faction = player.Country;
        }

        // SpawnUnits and GenerateRoads each return at once when their toggle is off. Roads come
        // after units and only mark non-VP tiles, while units are placed only on VP tiles, so the
        // two steps do not compete for a tile.
        SpawnUnits();
        GenerateRoads();
        SaveTheMap();
        StartGame();
    }

    /// <summary>
    /// Flags the next scene as a fresh, non-campaign game before loading the "Game" scene
    /// synchronously. The loading panel is switched on first so it is visible while the scene
    /// loads.
    /// </summary>
    public void StartGame()
    {
        MainMenu.instance.loading_Panel.SetActive(true);
        MainMenu.isLoadedGame = false;
        CampaignGO.isNewCampaign = false;
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Grants each player twice the per-turn money of the victory point tiles they own. For
    /// example, owned VPs producing 50 and 30 add (50 + 30) * 2 = 160 to MoneyAmount. Ownership is
    /// matched by comparing OwnerName with player.Name, so this relies on PlaceVictoryPoints having
    /// already run.
    /// </summary>
    void GiveMoneyToPlayers()
    {
        foreach (Player p_player in GameData.GetInstance().listOfPlayers)
        {
            int playerMoney = 0;

            for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
            {
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    if (GameData.GetInstance().map.TilesTable[x, y].IsVictoryPoint)
                    {
                        if (GameData.GetInstance().map.TilesTable[x, y].OwnerName == p_player.Name)
                        {
                            playerMoney += GameData.GetInstance().map.TilesTable[x, y].MoneyProductionPerTurn;
                        }
                    }
                }
            }
            p_player.MoneyAmount += playerMoney * 2;
        }
    }

    /// <summary>
    /// Gives the two layout toggles radio-style behaviour. Turning one on switches the other off
    /// without notifying, so the other's handler does not run. Turning a toggle off leaves the
    /// other unchanged, which allows neither to be set.
    /// </summary>
    public void SetHorizontalLayout()
    {
        if (horizontalLayout_toggle.isOn)
        {
            verticalLayout_toggle.SetIsOnWithoutNotify(false);
        }
    }

    public void SetVerticalLayout()
    {
        if (verticalLayout_toggle.isOn)
        {
            horizontalLayout_toggle.SetIsOnWithoutNotify(false);
        }
    }

    /// <summary>
    /// Saves the generated map under a name built from the current day, month and year, then hour
    /// and minute, all zero-padded (day and month two digits, year four). It then points
    /// MainMenu.selectedMap at the .sav file of the same name in the Maps folder under
    /// persistentDataPath.
    /// </summary>
    void SaveTheMap()
    {
        string temp = string.Format("{0:D2}-{1:D2}-{2:D4}     {3:D2}h{4:D2}", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute);
        string mapName = "Generated map " + temp;

        GameData.GetInstance().Save(mapName);

        MainMenu.selectedMap = new FileInfo(Application.persistentDataPath + "/Maps/" + mapName + ".sav");
    }

    /// <summary>
    /// Validates the inputs in a fixed order and shows the first failure as a translated message
    /// for two seconds. Each numeric field is parsed once inside try/catch to reject non-numeric
    /// text, then parsed again for the range check. On success it stores mapSeason and
    /// numberOfPlayer, which later steps read, so it must run before GenerateTheMap.
    /// </summary>
    bool AreWeGoodToStartGenerating()
    {
        try
        {
            int.Parse(_numberOfPlayers_inputfield.text);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-wrong players count"), 2f);
            return false;
        }
        if (int.Parse(_numberOfPlayers_inputfield.text) < 2)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-wrong players count"), 2f);
            return false;
        }

        try
        {
            int.Parse(_sizeX_inputfield.text);
            int.Parse(_sizeY_inputfield.text);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-wrong map size"), 2f);
            return false;
        }
        // Both sides must be at least 5 tiles: a 4 by 10 map fails and a 5 by 5 map passes.
        if (int.Parse(_sizeX_inputfield.text) < 5 || int.Parse(_sizeY_inputfield.text) < 5)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-wrong map size"), 2f);
            return false;
        }


        // Constructing a DateTime rejects impossible values such as month 13 or day 30 of
        // February. The resulting value itself is discarded.
        try
        {
            DateTime ev = new DateTime(int.Parse(_year_inputfield.text), int.Parse(_month_nputfield.text), int.Parse(_day_inputfield.text));
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-wrong date"), 2f);
            return false;
        }

        // A null faction only blocks generation when factions are chosen by hand. With the
        // randomized toggle on, StartGeneratingTheMap later copies the country into the faction.
        if (!randomizedFactionToggle.isOn)
        {
            foreach (Player player in GameData.GetInstance().listOfPlayers)
            {
                if (player.Faction == null)
                {
                    UIManager.ShowMessage(player.Name + LocalizationManager.Translate("error-player no faction"), 2f);
                    return false;
                }
            }
        }

        // At least one player must be marked to play first. SetPlaysFirstForPlayer keeps that flag
        // on at most one player.
        bool isSomebodyPlayingFirst = false;
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (player.IsPlayingFirst)
            {
                isSomebodyPlayingFirst = true;
                break;
            }
        }

        if (!isSomebodyPlayingFirst)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-no playing first"), 2f);
            return false;
        }

        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (player.Country == null)
            {
                UIManager.ShowMessage(player.Name + LocalizationManager.Translate("error-player no country"), 2f);
                return false;
            }
        }

        // The dropdown index selects the season by position. This relies on OnEnable having filled
        // the options in MainMenu.listOfAllSeasons order.
        mapSeason = MainMenu.listOfAllSeasons[_biome_dropdown.value];

        numberOfPlayer = int.Parse(_numberOfPlayers_inputfield.text);

        return true;
    }

    /// <summary>
    /// Builds the terrain in passes over a grid first filled with Plain tiles. Each pass visits
    /// every tile once, in one of eight scan orders picked by StaticClass.RandomNumber(8): columns
    /// or rows first, and each axis forward or backward. A pass reads neighbours already changed
    /// earlier in the same sweep, so features grow in the scan direction. Varying the order keeps
    /// that growth from always leaning toward one corner. Later passes can overwrite tiles set by
    /// earlier ones, so the pass order decides which terrain wins.
    /// </summary>
    void GenerateTheMap()
    {
        int randomNum;

        for (short X = 0; X < GameData.GetInstance().map.SizeX; X++)
        {
            for (short Y = 0; Y < GameData.GetInstance().map.SizeY; Y++)
            {
                // Every tile is recreated with its own coordinates and the chosen season. PosX and
                // PosY are used later to tell neighbour directions apart.
                GameData.GetInstance().map.TilesTable[X, Y] = new Tile();
                GameData.GetInstance().map.TilesTable[X, Y].Type = "Plain";
                GameData.GetInstance().map.TilesTable[X, Y].Season = mapSeason;
                GameData.GetInstance().map.TilesTable[X, Y].PosX = X;
                GameData.GetInstance().map.TilesTable[X, Y].PosY = Y;
                GameData.GetInstance().map.TilesTable[X, Y].Name = "Plain";
            }
        }

        // Called only after every tile exists, since the passes below read each tile's neighbours
        // list.
        StaticClass.GetAllTilesNeighbours();

        randomNum = StaticClass.RandomNumber(8);
        switch (randomNum)
        {
            // Case 0 scans columns in increasing x, each column in increasing y. Cases 1 to 3
            // reverse one or both axes, and cases 4 to 7 repeat the same four orders with rows as
            // the outer loop. Every pass below uses this same layout.
            case 0:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceWater(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 1:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceWater(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 2:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceWater(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 3:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceWater(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 4:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceWater(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 5:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceWater(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 6:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceWater(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 7:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceWater(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
        }

        // Thick forests run right after water, so they skip Sea tiles and can seed the neighbour
        // counts used later by thin forests, bocage and hills.
        randomNum = StaticClass.RandomNumber(8);
        switch (randomNum)
        {
            case 0:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceThickForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 1:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceThickForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 2:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceThickForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 3:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceThickForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 4:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceThickForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 5:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceThickForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 6:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceThickForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 7:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceThickForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
        }

        randomNum = StaticClass.RandomNumber(8);
        switch (randomNum)
        {
            case 0:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceThinForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 1:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceThinForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 2:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceThinForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 3:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceThinForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 4:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceThinForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 5:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceThinForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 6:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceThinForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 7:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceThinForests(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
        }

        randomNum = StaticClass.RandomNumber(8);
        switch (randomNum)
        {
            case 0:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceBocage(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 1:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceBocage(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 2:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceBocage(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 3:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceBocage(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 4:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceBocage(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 5:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceBocage(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 6:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceBocage(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 7:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceBocage(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
        }

        randomNum = StaticClass.RandomNumber(8);
        switch (randomNum)
        {
            case 0:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceHills(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 1:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceHills(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 2:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceHills(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 3:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceHills(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 4:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceHills(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 5:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceHills(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 6:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceHills(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 7:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceHills(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
        }

        // Dunes and desert rocks run only for the Desert season. Both keep the tile's Type as
        // Plain and change only its Name.
        if (mapSeason == "Desert")
        {
            randomNum = StaticClass.RandomNumber(8);
            switch (randomNum)
            {
                case 0:
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                        {
                            PlaceDunes(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 1:
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                        {
                            PlaceDunes(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 2:
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                        {
                            PlaceDunes(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 3:
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                        {
                            PlaceDunes(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 4:
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                        {
                            PlaceDunes(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 5:
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                        {
                            PlaceDunes(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 6:
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                        {
                            PlaceDunes(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 7:
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                        {
                            PlaceDunes(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
            }

            randomNum = StaticClass.RandomNumber(8);
            switch (randomNum)
            {
                case 0:
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                        {
                            PlaceDesertRocks(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 1:
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                        {
                            PlaceDesertRocks(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 2:
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                        {
                            PlaceDesertRocks(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 3:
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                        {
                            PlaceDesertRocks(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 4:
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                        {
                            PlaceDesertRocks(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 5:
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                        {
                            PlaceDesertRocks(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 6:
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                        {
                            PlaceDesertRocks(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
                case 7:
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                        {
                            PlaceDesertRocks(GameData.GetInstance().map.TilesTable[x, y]);
                        }
                    }
                    break;
            }
        }

        // Mountains come after hills because their chance depends on neighbouring Hill tiles.
        randomNum = StaticClass.RandomNumber(8);
        switch (randomNum)
        {
            case 0:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceMountains(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 1:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceMountains(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 2:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceMountains(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 3:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceMountains(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 4:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceMountains(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 5:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceMountains(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 6:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceMountains(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 7:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceMountains(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
        }

        // Marsh runs after water is final, since its chance uses the count of neighbouring Sea
        // tiles.
        randomNum = StaticClass.RandomNumber(8);
        switch (randomNum)
        {
            case 0:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceMarsh(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 1:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceMarsh(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 2:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceMarsh(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 3:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceMarsh(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 4:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceMarsh(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 5:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceMarsh(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 6:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceMarsh(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 7:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceMarsh(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
        }

        // Cities run after all terrain passes and may replace any non-sea terrain. A placed town
        // or city can also turn a neighbour into an airfield or factory, and any settlement can
        // become a harbour; each of these raises totalVPsOnMap.
        randomNum = StaticClass.RandomNumber(8);
        switch (randomNum)
        {
            case 0:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceCities(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 1:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceCities(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 2:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceCities(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 3:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceCities(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 4:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceCities(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 5:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceCities(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 6:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceCities(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 7:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceCities(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
        }

        // The float division keeps the fraction so the rounding has something to act on: 10 VPs
        // over 3 players gives 3.33, which rounds to 3.
        vpPerPlayer = (int)Math.Round((float)totalVPsOnMap / GameData.GetInstance().listOfPlayers.Count, MidpointRounding.AwayFromZero);

        // The layout toggles override the random order. Case 1 sweeps columns from the highest x
        // down, and case 7 sweeps rows from the highest y down. PlaceVictoryPoints gives VPs to
        // the first player still under quota, so the first player fills the earliest columns or
        // rows and later players get the following bands. The map is thus split vertically or
        // horizontally.
        randomNum = StaticClass.RandomNumber(8);

        if (verticalLayout_toggle.isOn)
        {
            randomNum = 1;
        }
        else if (horizontalLayout_toggle.isOn)
        {
            randomNum = 7;
        }

        switch (randomNum)
        {
            case 0:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceVictoryPoints(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 1:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        PlaceVictoryPoints(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 2:
                for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceVictoryPoints(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 3:
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                    {
                        PlaceVictoryPoints(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 4:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceVictoryPoints(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 5:
                for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceVictoryPoints(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 6:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = GameData.GetInstance().map.SizeX - 1; x >= 0; x--)
                    {
                        PlaceVictoryPoints(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
            case 7:
                for (int y = GameData.GetInstance().map.SizeY - 1; y >= 0; y--)
                {
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        PlaceVictoryPoints(GameData.GetInstance().map.TilesTable[x, y]);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Links cities and harbours with roads, then names each road tile from the directions it
    /// connects to. Each unlinked city or harbour with at least one neighbour other than Sea or
    /// Mountain searches toward cities and harbours within radius 30. It stops at the first one it
    /// can reach and lays road on the path's non-VP tiles.
    /// </summary>
    void GenerateRoads()
    {
        if (!roadGenerationToggle.isOn)
        {
            return;
        }

        #region Road generation

        for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
        {
            for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
            {
                var cityTile = GameData.GetInstance().map.TilesTable[x, y];

                // Only victory points that have not yet started a road can start one.
                if (!cityTile.IsVictoryPoint || cityTile.hasBeenLinked)
                {
                    continue;
                }

                // Among VPs, only City and Harbour types start or end roads. Airports and
                // factories are crossed as ordinary passable tiles.
                if (!(cityTile.Type == "City" || cityTile.Type == "Harbour"))
                {
                    continue;
                }

                // A city ringed by sea and mountain tiles cannot start any path, so it is skipped
                // before the costly search.
                bool isNotBlockedByseaOrMountain = false;

                foreach (var neighbor in cityTile.neighbours)
                {
                    if (neighbor.Type != "Sea" && neighbor.Type != "Mountain")
                    {
                        isNotBlockedByseaOrMountain = true;
                        break;
                    }
                }

                if (!isNotBlockedByseaOrMountain)
                {
                    continue;
                }

                // Targets are tried in the order GetAllTilesInRadiusAround returns them. The first
                // reachable target ends this loop, so each city starts at most one road here.
                var nearTiles = StaticClass.GetAllTilesInRadiusAround(cityTile, 30);

                foreach (var nearTile in nearTiles)
                {
                    if (!(nearTile.Type == "City" || nearTile.Type == "Harbour"))
                    {
                        continue;
                    }

                    if (nearTile.hasBeenLinked)
                    {
                        continue;
                    }

                    // frontier holds tiles whose cost has just dropped. This is a label-correcting
                    // search: a tile can be queued again whenever a cheaper route to it appears,
                    // so costs are minimal once the queue empties.
                    Queue<Tile> frontier = new Queue<Tile>();

                    // Réinitialiser les données A* pour chaque recherche de chemin
                    for (int xx = 0; xx < GameData.GetInstance().map.SizeX; xx++)
                    {
                        for (int yy = 0; yy < GameData.GetInstance().map.SizeY; yy++)
                        {
                            // Without this reset, parent links left by a previous search would
                            // make goalNode.parent non-null even when the current goal is
                            // unreachable.
                            GameData.GetInstance().map.TilesTable[xx, yy].OnQueue = false;
                            GameData.GetInstance().map.TilesTable[xx, yy].cost = int.MaxValue;
                            GameData.GetInstance().map.TilesTable[xx, yy].parent = null;
                        }
                    }

                    Tile startNode = cityTile;
                    Tile goalNode = nearTile;
                    // The start has cost 0 and every other tile int.MaxValue, so the first route
                    // found to any reachable tile is always recorded.
                    startNode.cost = 0;
                    frontier.Enqueue(startNode);

                    while (frontier.Count != 0)
                    {
                        Tile currNode = frontier.Dequeue();
                        // OnQueue is cleared on removal so the tile can be queued again if a
                        // cheaper route to it is found later.
                        currNode.OnQueue = false;

                        foreach (Tile next in currNode.neighbours)
                        {
                            int cost = 0;
                            bool canWalk = true;

                            // Sea and Mountain tiles are impassable for roads; continue skips them
                            // before any cost is computed.
                            if (next.Type == "Sea" || next.Type == "Mountain")
                            {
                                canWalk = false;
                                continue;
                            }
                            else
                            {
                                // Step costs: tiles already holding a VP or road add nothing,
                                // River adds 30, Plain adds 5, and other terrain adds five times
                                // its MPCost. A route over three plains and one river costs 15 +
                                // 30 = 45. Routes through existing roads are free, so new roads
                                // tend to merge into old ones.
                                if (next.IsVictoryPoint || next.hasRoads)
                                {
                                    cost += cost;
                                }
                                else if (next.Type == "River")
                                {
                                    cost += 30;
                                }
                                else if (next.Type == "Plain")
                                {
                                    cost += 5;
                                }
                                else
                                {
                                    cost += next.MPCost * 5;
                                }
                            }

                            // newCost is the total from the start city. A neighbour is updated
                            // only when this strictly beats its stored cost, so on a tie the
                            // first-found route stays.
                            int newCost = currNode.cost + cost;
                            if (newCost < next.cost && canWalk)
                            {
                                next.cost = newCost;
                                next.parent = currNode;
                                if (!next.OnQueue)
                                {
                                    frontier.Enqueue(next);
                                    next.OnQueue = true;
                                }
                            }
                        }
                    }

                    // A non-null parent on the goal means the search reached it. The path is
                    // collected goal-first by walking parent links, then reversed, and the start
                    // city is dropped. VP tiles on the path, including the target, keep their own
                    // type; all other tiles get hasRoads.
                    if (goalNode.parent != null)
                    {
                        List<Tile> temp = new List<Tile>();
                        while (goalNode != null)
                        {
                            temp.Add(goalNode);
                            goalNode = goalNode.parent;
                        }
                        temp.Reverse();
                        temp.RemoveAt(0);
                        foreach (var road in temp)
                        {
                            if (!road.IsVictoryPoint)
                            {
                                road.hasRoads = true;
                            }
                        }

                        // Only the starting city is marked as linked. The target stays unlinked,
                        // so it can still start its own search later in the scan.
                        cityTile.hasBeenLinked = true;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Road autotiling

        // For each road tile, counts the neighbours that are VPs or roads and records which of six
        // directions each one lies in.
        for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
        {
            for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
            {
                var road = GameData.GetInstance().map.TilesTable[x, y];

                if (!road.hasRoads)
                {
                    continue;
                }

                int counter = 0;
                bool isUPLinked = false;
                bool isDownLinked = false;
                bool isTopRightLinked = false;
                bool isTopLeftLinked = false;
                bool isBottoRightLinked = false;
                bool isBottomLeftLinked = false;
                bool isUPVPLinked = false;
                bool isDownVPLinked = false;
                bool isTopRightVPLinked = false;
                bool isTopLeftVPLinked = false;
                bool isBottoRightVPLinked = false;
                bool isBottomLeftVPLinked = false;

                foreach (var neigh in road.neighbours)
                {
                    if (neigh.IsVictoryPoint || neigh.hasRoads)
                    {
                        counter++;

                        // Vertical neighbours share PosX and differ by one in PosY. The VP flag
                        // set for a link names the opposite direction: an UP link to a VP sets
                        // isDownVPLinked. The trimming loop below reads the flags the same way.
                        if (neigh.PosX == road.PosX && neigh.PosY == road.PosY + 1)
                        {
                            isUPLinked = true;
                            if (neigh.IsVictoryPoint) isDownVPLinked = true;
                        }
                        else if (neigh.PosX == road.PosX && neigh.PosY == road.PosY - 1)
                        {
                            isDownLinked = true;
                            if (neigh.IsVictoryPoint) isUPVPLinked = true;
                        }
                        // Hex columns are offset by parity. In an even column the side neighbours
                        // sit at rows y and y + 1 of columns x - 1 and x + 1; in an odd column
                        // they sit at rows y - 1 and y. Example: tile (2, 5) treats (1, 6) as top
                        // right, while tile (3, 5) treats (2, 5) as top right.
                        if (road.PosX % 2 == 0)
                        {
                            if (neigh.PosX == road.PosX - 1 && neigh.PosY == road.PosY + 1)
                            {
                                isTopRightLinked = true;
                                if (neigh.IsVictoryPoint) isBottomLeftVPLinked = true;
                            }
                            else if (neigh.PosX == road.PosX - 1 && neigh.PosY == road.PosY)
                            {
                                isTopLeftLinked = true;
                                if (neigh.IsVictoryPoint) isBottoRightVPLinked = true;
                            }
                            else if (neigh.PosX == road.PosX + 1 && neigh.PosY == road.PosY + 1)
                            {
                                isBottoRightLinked = true;
                                if (neigh.IsVictoryPoint) isTopLeftVPLinked = true;
                            }
                            else if (neigh.PosX == road.PosX + 1 && neigh.PosY == road.PosY)
                            {
                                isBottomLeftLinked = true;
                                if (neigh.IsVictoryPoint) isTopRightVPLinked = true;
                            }
                        }
                        else
                        {
                            if (neigh.PosX == road.PosX - 1 && neigh.PosY == road.PosY)
                            {
                                isTopRightLinked = true;
                                if (neigh.IsVictoryPoint) isBottomLeftVPLinked = true;
                            }
                            else if (neigh.PosX == road.PosX - 1 && neigh.PosY == road.PosY - 1)
                            {
                                isTopLeftLinked = true;
                                if (neigh.IsVictoryPoint) isBottoRightVPLinked = true;
                            }
                            else if (neigh.PosX == road.PosX + 1 && neigh.PosY == road.PosY)
                            {
                                isBottoRightLinked = true;
                                if (neigh.IsVictoryPoint) isTopLeftVPLinked = true;
                            }
                            else if (neigh.PosX == road.PosX + 1 && neigh.PosY == road.PosY - 1)
                            {
                                isBottomLeftLinked = true;
                                if (neigh.IsVictoryPoint) isTopRightVPLinked = true;
                            }
                        }
                    }
                }

                // Each pass clears the link named by the first VP flag in the else-if chain and
                // lowers counter by one, until counter is at most 3. Example: with 4 links, one of
                // them toward a VP above, the first pass clears isUPLinked and counter becomes 3.
                if (counter >= 4) //Should not happen, bugfix
                {
                    int failSafe = 0;

                    while (counter >= 4)
                    {
                        if (isDownVPLinked) isUPLinked = false;
                        else if (isUPVPLinked) isDownLinked = false;
                        else if (isTopLeftVPLinked) isBottoRightLinked = false;
                        else if (isTopRightVPLinked) isBottomLeftLinked = false;
                        else if (isBottoRightVPLinked) isTopLeftLinked = false;
                        else if (isBottomLeftVPLinked) isTopRightLinked = false;

                        counter--;

                        failSafe++;

                        if (failSafe > 3)
                        {
                            if (isUPLinked) isUPLinked = false;
                            else if (isDownLinked) isDownLinked = false;
                            else if (isBottoRightLinked) isBottoRightLinked = false;
                            else if (isBottomLeftLinked) isBottomLeftLinked = false;
                            else if (isBottomLeftLinked) isTopLeftLinked = false;
                            else if (isTopRightLinked) isTopRightLinked = false;

                            counter--;
                        }
                    }
                }

                if (counter == 0)
                {
                    break;
                }

                // Reaching here marks the tile as a road. The suffix added below picks a variant
                // name from the set of linked directions.
                road.Name = "Road";
                road.Type = "Road";

                switch (counter)
                {
                    case 4:
                        break;
                    case 2: //straight road or curve, must be 2 linked roads
                        // Two-link patterns are tested in order and the first match wins. If none
                        // matches, the name stays "Road" with no suffix.
                        if (isUPLinked && isDownLinked)
                        {
                            road.Name += "1";
                        }
                        else if (isBottoRightLinked && isTopRightLinked)
                        {
                            road.Name += "2";
                        }
                        else if (isBottomLeftLinked && isTopLeftLinked)
                        {
                            road.Name += "3";
                        }
                        else if (isBottoRightLinked && isTopLeftLinked)
                        {
                            road.Name += "4";
                        }
                        else if (isTopRightLinked && isBottomLeftLinked)
                        {
                            road.Name += "5";
                        }
                        else if (isDownLinked && isTopRightLinked)
                        {
                            road.Name += "10";
                        }
                        else if (isUPLinked && isTopLeftLinked)
                        {
                            road.Name += "11";
                        }
                        else if (isUPLinked && isBottomLeftLinked)
                        {
                            road.Name += "12";
                        }
                        else if (isDownLinked && isBottoRightLinked)
                        {
                            road.Name += "13";
                        }
                        break;
                    case 3: //Crossroads, must be 3 roads
                        // Three-link patterns are matched in order and the first match wins. Some
                        // combinations reuse a suffix from the two-link table, and an unmatched
                        // combination keeps the plain "Road" name.
                        if (isUPLinked && isDownLinked && isBottomLeftLinked)
                        {
                            road.Name += "6";
                        }
                        else if (isUPLinked && isDownLinked && isBottoRightLinked)
                        {
                            road.Name += "7";
                        }
                        else if (isUPLinked && isDownLinked && isTopRightLinked)
                        {
                            road.Name += "8";
                        }
                        else if (isUPLinked && isDownLinked && isTopLeftLinked)
                        {
                            road.Name += "9";
                        }
                        else if (isUPLinked && isTopLeftLinked && isBottomLeftLinked)
                        {
                            road.Name += "14";
                        }
                        else if (isDownLinked && isTopRightLinked && isBottoRightLinked)
                        {
                            road.Name += "15";
                        }
                        else if (isTopLeftLinked && isBottomLeftLinked && isBottoRightLinked)
                        {
                            road.Name += "16";
                        }
                        else if (isTopLeftLinked && isUPLinked && isBottoRightLinked)
                        {
                            road.Name += "17";
                        }
                        else if (isTopRightLinked && isBottomLeftLinked && isBottoRightLinked)
                        {
                            road.Name += "18";
                        }
                        else if (isDownLinked && isTopRightLinked && isBottomLeftLinked)
                        {
                            road.Name += "19";
                        }
                        else if (isDownLinked && isTopLeftLinked && isBottoRightLinked)
                        {
                            road.Name += "20";
                        }
                        else if (isTopRightLinked && isTopLeftLinked && isBottoRightLinked)
                        {
                            road.Name += "21";
                        }
                        else if (isTopRightLinked && isUPLinked && isBottomLeftLinked)
                        {
                            road.Name += "22";
                        }
                        else if (isTopLeftLinked && isTopRightLinked && isBottomLeftLinked)
                        {
                            road.Name += "23";
                        }
                        else if (isBottoRightLinked && isUPLinked && isTopRightLinked)
                        {
                            road.Name += "2";
                        }
                        else if (isBottomLeftLinked && isDownLinked && isTopLeftLinked)
                        {
                            road.Name += "3";
                        }
                        else if (isDownLinked && isTopRightLinked && isTopLeftLinked)
                        {
                            road.Name += "10";
                        }
                        else if (isUPLinked && isTopLeftLinked && isTopRightLinked)
                        {
                            road.Name += "11";
                        }
                        else if (isUPLinked && isBottoRightLinked && isBottomLeftLinked)
                        {
                            road.Name += "12";
                        }
                        else if (isDownLinked && isBottomLeftLinked && isBottoRightLinked)
                        {
                            road.Name += "13";
                        }
                        break;
                    // A single link ends here: the tile's name and type go back to Plain, though
                    // its hasRoads flag stays set.
                    default:
                        road.Name = "Plain";
                        road.Type = "Plain";
                        break;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Gives each player one defensive ground unit on every non-sea victory point tile they own.
    /// Candidates are units of the player's country that are in production by the map date, are not
    /// past their EndUseYear, and are not in the excluded categories. Airports, factories and
    /// refineries get an AA unit when one is available; every other tile gets infantry. A player
    /// with no candidates gets no units.
    /// </summary>
    void SpawnUnits()
    {
        if (!spawnUnitsToggle.isOn)
        {
            return;
        }

        #region Units spawning

        foreach (var player in GameData.GetInstance().listOfPlayers)
        {
            List<Unit> listOfAviableUnits = new List<Unit>();

            foreach (var unit in StaticClass.GetAllUnits())
            {
                if (unit.Country != player.Country)
                {
                    continue;
                }
                // Units matching any of these flags, names or types are never spawned by this
                // step; every other unit of the country passes this filter.
                if (
                       unit.IsPartisans
                    || unit.Name == "Garrison"
                    || unit.FilterType == "FilterBoat"
                    || unit.Name == "Militia"
                    || unit.Name == "Volkssturm"
                    || unit.Type == "Tank"
                    || unit.IsCavalry
                    || unit.Name.Contains("Bunker")
                    || unit.Name == "Morser Karl"
                    || unit.IsArmouredTrain
                    || unit.CoastalBattery
                    || unit.IsMine
                    || unit.IsCommander
                    || unit.IsSupplyShip
                    || unit.IsParatrooper
                    || unit.IsRADAR
                    || unit.MaxPurchaseTime > 0
                    )
                {
                    continue;
                }

                // A missing production month is treated as January so the DateTime below gets a
                // valid month. The value is written back onto the unit object returned by
                // GetAllUnits.
                if (unit.ProductionMonth == 0)
                {
                    unit.ProductionMonth = 1;
                }

                // A unit becomes available on day 1 of its production month. A unit produced from
                // month 6 is rejected for any map date earlier than day 1 of month 6 of that year.
                if (new DateTime((int)unit.ProductionYear, (int)unit.ProductionMonth, 1) > GameData.GetInstance().map.Date)
                {
                    continue;
                }

                // Only the year is compared, so a unit whose EndUseYear equals the map year stays
                // available for that whole year.
                if (GameData.GetInstance().map.Date.Year > unit.EndUseYear)
                {
                    continue;
                }

                listOfAviableUnits.Add(unit);
            }

            if (listOfAviableUnits.Count == 0)
            {
                continue;
            }
            else
            {
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        var currTile = GameData.GetInstance().map.TilesTable[x, y];

                        // Only the player's own land VPs get a unit. Harbour, Airport and Factory
                        // tiles qualify, since only the Sea type is excluded.
                        if (
                               !currTile.IsVictoryPoint
                            || currTile.Type == "Sea"
                            || currTile.OwnerName != player.Name
                            )
                        {
                            continue;
                        }

                        // Airport, Factory and Refinery tiles use the AA filter when the candidate
                        // list holds at least one FilterAA unit. Otherwise the filter falls back
                        // to FilterInfantry.
                        string filterToUse = "";
                        if (currTile.Type == "Airport" || currTile.Type == "Factory" || currTile.Type == "Refinery")
                        {
                            int counter = 0;
                            foreach (var listOfAviableUnit in listOfAviableUnits)
                            {
                                if (listOfAviableUnit.FilterType == "FilterAA")
                                {
                                    counter++;
                                }
                            }

                            if (counter > 0)
                            {
                                filterToUse = "FilterAA";
                            }
                        }

                        if (filterToUse == "")
                        {
                            filterToUse = "FilterInfantry";
                        }

                        // Draws random candidates until one matches the filter. If none matches,
                        // the loop stops after just over a thousand retries and the last draw is
                        // used whatever its filter, so the tile still gets a unit.
                        Unit UnitToCopy = null;
                        int random = UnityEngine.Random.Range(0, listOfAviableUnits.Count);
                        int fail = 0;

                        while (listOfAviableUnits[random].FilterType != filterToUse)
                        {
                            random = UnityEngine.Random.Range(0, listOfAviableUnits.Count);
                            UnitToCopy = listOfAviableUnits[random];

                            if (UnitToCopy.FilterType == filterToUse || fail > 1000)
                            {
                                break;
                            }
                            fail++;
                        }
                        UnitToCopy = listOfAviableUnits[random];

                        // Builds a fresh Unit by copying stats from the candidate whose name
                        // matches the draw; with duplicate names, the last matching entry's values
                        // remain. Current HP, ammo, MP and autonomy start full, TampMP starts at
                        // 0, and the unit starts at level 1 with no XP.
                        Unit newUnit = new Unit();
                        foreach (var unit in listOfAviableUnits)
                        {
                            if (unit.Name != UnitToCopy.Name)
                            {
                                continue;
                            }

                            newUnit.Name = unit.Name;
                            newUnit.Type = unit.Type;
                            newUnit.FilterType = unit.FilterType;
                            newUnit.OriginalType = unit.Type;
                            newUnit.OwnerName = player.Name;
                            newUnit.Country = player.Country;
                            newUnit.AttackSound = unit.AttackSound;
                            newUnit.MovementSound = unit.MovementSound;
                            newUnit.ProductionYear = unit.ProductionYear;
                            newUnit.ProductionMonth = unit.ProductionMonth;
                            newUnit.BaseMaxHP = unit.MaxHP;
                            newUnit.BaseSoftDamage = unit.SoftDamage;
                            newUnit.BaseHardDamage = unit.HardDamage;
                            newUnit.BaseAirDamage = unit.AirDamage;
                            newUnit.BaseMaxAutonomy = unit.MaxAutonomy;
                            newUnit.BaseMaxMP = unit.MaxMP;
                            newUnit.BaseVisibility = unit.Visibility;
                            newUnit.TampMaxMP = newUnit.BaseMaxMP;
                            newUnit.TampMP = 0;
                            newUnit.TampMaxAutonomy = newUnit.BaseMaxAutonomy;
                            newUnit.TampAutonomy = newUnit.BaseMaxAutonomy;
                            newUnit.Visibility = unit.Visibility;
                            newUnit.Range = unit.Range;
                            newUnit.Armour = unit.Armour;
                            newUnit.MaxAutonomy = unit.MaxAutonomy;
                            newUnit.CurrHP = unit.MaxHP;
                            newUnit.MaxHP = unit.MaxHP;
                            newUnit.CurrAmmo = unit.MaxAmmo;
                            newUnit.MaxAmmo = unit.MaxAmmo;
                            newUnit.CurrMP = unit.MaxMP;
                            newUnit.MaxMP = unit.MaxMP;
                            //Air unit things
                            newUnit.CanCarryBombs = unit.CanCarryBombs;
                            newUnit.CanCarryDropTank = unit.CanCarryDropTank;
                            newUnit.CanCarryRockets = unit.CanCarryRockets;
                            newUnit.CanCarryTorpedo = unit.CanCarryTorpedo;
                            newUnit.CanCarryABomb = unit.CanCarryABomb;
                            newUnit.HasBombs = unit.HasBombs;
                            newUnit.HasRockets = unit.HasRockets;
                            newUnit.HasDropTank = unit.HasDropTank;
                            newUnit.HasTorpedo = unit.HasTorpedo;
                            newUnit.HasABomb = unit.HasABomb;
                            //Special features
                            newUnit.IsHorsed = unit.IsHorsed;
                            newUnit.IsMotorized = unit.IsMotorized;
                            newUnit.IsMechanized = unit.IsMechanized;
                            newUnit.IsEliteUnit = unit.IsEliteUnit;
                            newUnit.SoftDamage = unit.SoftDamage;
                            newUnit.HardDamage = unit.HardDamage;
                            newUnit.AirDamage = unit.AirDamage;
                            newUnit.IsCoreUnit = unit.IsCoreUnit;
                            newUnit.IsArmouredTrain = unit.IsArmouredTrain;
                            newUnit.IsMountaineer = unit.IsMountaineer;
                            newUnit.IsDropable = unit.IsDropable;
                            newUnit.IsParatrooper = unit.IsParatrooper;
                            newUnit.IsSubmarine = unit.IsSubmarine;
                            newUnit.IsCarrier = unit.IsCarrier;
                            newUnit.IsCatapultPlane = unit.IsCatapultPlane;
                            newUnit.IsDestroyer = unit.IsDestroyer;
                            newUnit.CanCatapultPlanes = unit.CanCatapultPlanes;
                            newUnit.IsRecon = unit.IsRecon;
                            newUnit.IsCommander = unit.IsCommander;
                            newUnit.IsSupplyShip = unit.IsSupplyShip;
                            newUnit.PermanentDeath = unit.PermanentDeath;
                            newUnit.MaxPurchaseTime = unit.MaxPurchaseTime;
                            newUnit.CanBeRefueledOnCarrier = unit.CanBeRefueledOnCarrier;
                            newUnit.Lvl = 1;
                            newUnit.XP = 0;
                            newUnit.CustomName = null;
                            newUnit.HasFlamethrower = unit.HasFlamethrower;
                            newUnit.IsPrototype = unit.IsPrototype;
                            newUnit.IsMine = unit.IsMine;
                            newUnit.IsRADAR = unit.IsRADAR;
                            newUnit.IsSupplyDepot = unit.IsSupplyDepot;
                            newUnit.IsPartisans = unit.IsPartisans;
                            newUnit.IsMineFlail = unit.IsMineFlail;
                            newUnit.IsLaunchSite = unit.IsLaunchSite;
                            newUnit.IsCavalry = unit.IsCavalry;
                            newUnit.CustomCost = unit.CustomCost;
                            // The price is computed from the copied stats. The upgrades below add
                            // flat amounts to Cost on top of it.
                            newUnit.CalculateAndSetUnitPrice();
                        }

                        int randomNum;

                        {
                            // UnityEngine.Random.Range with integers excludes the maximum, so this
                            // picks 1, 2 or 3 for the upgrade branch. The first two branches apply
                            // only to unarmoured non-cavalry infantry or artillery. Artillery
                            // always qualifies, while infantry also needs a second roll equal to
                            // 15.
                            randomNum = UnityEngine.Random.Range(1, 4);
                            switch (randomNum)
                            {
                                case 1:
                                    if (newUnit.Type == "Infantry" || newUnit.Type == "Artillery")
                                    {
                                        if (newUnit.Armour == 0 && !newUnit.IsCavalry)
                                        {
                                            randomNum = StaticClass.RandomNumber(100);
                                            if (randomNum == 15 || newUnit.Type == "Artillery" || (newUnit.Type == "AA" && newUnit.Armour == 0))
                                            {
                                                // Mechanized adds 2 MP, 5 armour and 100 to the
                                                // cost, so the unit no longer counts as unarmoured.
                                                newUnit.MaxMP += 2;
                                                newUnit.Armour += 5;
                                                newUnit.Cost += 100;
                                                newUnit.IsMechanized = true;
                                            }
                                        }
                                    }
                                    break;
                                case 2:
                                    if (newUnit.Type == "Infantry" || newUnit.Type == "Artillery")
                                    {
                                        if (newUnit.Armour == 0 && !newUnit.IsCavalry)
                                        {
                                            randomNum = StaticClass.RandomNumber(100);
                                            if (randomNum == 15 || newUnit.Type == "Artillery" || (newUnit.Type == "AA" && newUnit.Armour == 0))
                                            {
                                                newUnit.MaxMP += 4;
                                                newUnit.Cost += 80;
                                                newUnit.IsMotorized = true;
                                            }
                                        }
                                    }
                                    break;
                                case 3:
                                    // The third branch gives unarmoured artillery or AA 3 extra MP
                                    // for 50 extra cost and marks them horse-drawn, with no second
                                    // roll.
                                    if (newUnit.Type == "Artillery" || newUnit.Type == "AA")
                                    {
                                        if (newUnit.Armour == 0)
                                        {
                                            newUnit.MaxMP += 3;
                                            newUnit.Cost += 50;
                                            newUnit.IsHorsed = true;
                                        }
                                    }
                                    break;
                            }

                            // An elite roll at or below 8 sets max HP to 100 and adds 100 to the
                            // cost. Morale is later set to 100 for elite units instead of 75.
                            randomNum = StaticClass.RandomNumber(100);

                            if (randomNum <= 8)
                            {
                                newUnit.IsEliteUnit = true;
                                newUnit.BaseMaxHP = 100;
                                newUnit.MaxHP = newUnit.BaseMaxHP;
                                newUnit.CurrHP = newUnit.MaxHP;
                                newUnit.Cost += 100;
                            }

                            // IDs are random over nearly the full signed int range rather than
                            // sequential. BaseMaxHP and CurrHP are kept equal to MaxHP after any
                            // elite change.
                            newUnit.ID = UnityEngine.Random.Range(-999999999, 999999999);
                            newUnit.CurrAutonomy = newUnit.MaxAutonomy;
                            newUnit.BaseMaxHP = newUnit.MaxHP;
                            newUnit.CurrHP = newUnit.MaxHP;
                            if (newUnit.IsEliteUnit)
                            {
                                newUnit.Morale = 100;
                            }
                            else
                            {
                                newUnit.Morale = 75;
                            }
                            newUnit.IsDefensive = true;
                            newUnit.OwnerPlayer = player;
                            // The unit is stored on the tile and in the player's list, replacing
                            // whatever GroundUnit the tile held.
                            currTile.GroundUnit = newUnit;
                            player.ListOfUnits.Add(newUnit);
                        }
                    }
                }
            }
        }

        #endregion
    }

    #region Gerenation passes

    /// <summary>
    /// Turns a tile into sea when a roll is at or below 1, plus the slider value for each neighbour
    /// named Sea, plus a random bonus. With islands only, every tile gets 30 to 49 extra; otherwise
    /// the propagation toggle adds StaticClass.RandomNumber(15). Example: slider 20, two sea
    /// neighbours and a bonus of 10 give 1 + 40 + 10 = 51.
    /// </summary>
    void PlaceWater(Tile p_tile)
    {
        if (_waterAmount_slider.value == 0)
        {
            return;
        }

        int randomNum = StaticClass.RandomNumber(100);
        int bonusNum = 0;
        int bonusNeigb = 0;

        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Name == "Sea")
            {
                bonusNeigb++;
            }
        }

        bonusNum = 0;
        if (islandsOnlyToggle.isOn)
        {
            bonusNum = UnityEngine.Random.Range(30, 50);
        }
        else if (waterPropagationToggle.isOn)
        {
            bonusNum = StaticClass.RandomNumber(15);
        }

        if (randomNum <= seaChance + (bonusNeigb * _waterAmount_slider.value) + bonusNum)
        {
            p_tile.Name = "Sea";
            p_tile.Type = "Sea";
        }
    }
    /// <summary>
    /// Thick forest never appears on a Desert map or on Sea. The threshold is 5 plus the slider
    /// value for each neighbour whose name contains ThickForest. With slider 15 and two such
    /// neighbours, a roll up to 35 converts the tile, so forests cluster.
    /// </summary>
    void PlaceThickForests(Tile p_tile)
    {
        if (mapSeason == "Desert")
        {
            return;
        }

        if (_thickForestAmount_slider.value == 0)
        {
            return;
        }

        if (p_tile.Type == "Sea")
        {
            return;
        }

        int randomNum = StaticClass.RandomNumber(100);
        int bonusNum = 0;
        int bonusNeigb = 0;

        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Name.Contains("ThickForest"))
            {
                bonusNeigb++;
            }
        }

        bonusNum = 0;
        if (thickForestPropagationToggle.isOn)
        {
            StaticClass.RandomNumber(100);
        }

        if (randomNum <= thickForestsChance + (bonusNeigb * _thickForestAmount_slider.value) + bonusNum)
        {
            p_tile.Name = "ThickForest";
            p_tile.Type = "ThickForest";
        }
    }
    /// <summary>
    /// Marsh has no base chance: the threshold is the slider value per Marsh neighbour plus one per
    /// Sea neighbour. A tile beside two sea tiles and no marsh needs a roll of 2 or less, so marsh
    /// starts on coasts and then spreads through the slider term.
    /// </summary>
    void PlaceMarsh(Tile p_tile)
    {
        if (mapSeason == "Desert")
        {
            return;
        }

        if (_marsh_sider.value == 0)
        {
            return;
        }

        if (p_tile.Type == "Sea")
        {
            return;
        }

        int randomNum = StaticClass.RandomNumber(100);
        int bonusNum = 0;
        int bonusNeigb = 0;
        int bonusWater = 0;

        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Name == "Marsh")
            {
                bonusNeigb++;
            }
        }
        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Name == "Sea")
            {
                bonusWater++;
            }
        }

        bonusNum = 0;
        if (marshPropagationToggle.isOn)
        {
            StaticClass.RandomNumber(100);
        }

        if (randomNum <= (bonusNeigb * _marsh_sider.value) + bonusWater + bonusNum)
        {
            p_tile.Name = "Marsh";
            p_tile.Type = "Marsh";
        }
    }
    /// <summary>
    /// The bocage threshold is 5, plus the slider value per Bocage neighbour, plus one per
    /// neighbour whose name contains ThickForest. With slider 10, one bocage neighbour and two
    /// forest neighbours: 5 + 10 + 2 = 17. Bocage is never placed on Desert maps or on Sea.
    /// </summary>
    void PlaceBocage(Tile p_tile)
    {
        if (mapSeason == "Desert")
        {
            return;
        }

        if (_bocage_slider.value == 0)
        {
            return;
        }

        if (p_tile.Type == "Sea")
        {
            return;
        }

        int randomNum = StaticClass.RandomNumber(100);
        int bonusNum = 0;
        int bonusNeigb = 0;
        int bonusForest = 0;

        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Name == "Bocage")
            {
                bonusNeigb++;
            }
        }
        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Name.Contains("ThickForest"))
            {
                bonusForest++;
            }
        }

        bonusNum = 0;
        if (marshPropagationToggle.isOn)
        {
            StaticClass.RandomNumber(100);
        }

        if (randomNum <= bocageChance + (bonusNeigb * _bocage_slider.value) + bonusNum + bonusForest)
        {
            p_tile.Name = "Bocage";
            p_tile.Type = "Bocage";
        }
    }
    /// <summary>
    /// Thin forest is allowed in every season. Outside the desert it counts ThickForest neighbours,
    /// so it grows around thick forests and can replace them; in the desert it counts ThinForest
    /// neighbours and spreads from itself. The threshold is 10 plus the slider value times that
    /// count.
    /// </summary>
    void PlaceThinForests(Tile p_tile)
    {

        if (_thinForestAmount_slider.value == 0)
        {
            return;
        }

        if (p_tile.Type == "Sea")
        {
            return;
        }

        int randomNum = StaticClass.RandomNumber(100);
        int bonusNum = 0;
        int bonusNeigb = 0;

        if (mapSeason != "Desert")
        {
            foreach (var neigb in p_tile.neighbours)
            {
                if (neigb.Name.Contains("ThickForest"))
                {
                    bonusNeigb++;
                }
            }
        }
        else
        {
            foreach (var neigb in p_tile.neighbours)
            {
                if (neigb.Name.Contains("ThinForest"))
                {
                    bonusNeigb++;
                }
            }
        }

        bonusNum = 0;
        if (thinForestPropagationToggle.isOn)
        {
            StaticClass.RandomNumber(100);
        }

        if (randomNum <= thinForestsChance + (bonusNeigb * _thinForestAmount_slider.value) + bonusNum)
        {
            p_tile.Name = "ThinForest";
            p_tile.Type = "ThinForest";
        }
    }
    /// <summary>
    /// Two outcomes. A roll at or below the number of Hill neighbours makes a bare Hill, but only
    /// when no neighbour is thick forest. Otherwise, a roll at or below 3 plus the slider times
    /// ThickForest neighbours plus Hill neighbours makes a forested hill (name HillForest, type
    /// Hill), never on Desert maps. Example: slider 10 with one forest and one hill neighbour gives
    /// 3 + 10 + 1 = 14.
    /// </summary>
    void PlaceHills(Tile p_tile)
    {
        if (_hillsAmount_slider.value == 0)
        {
            return;
        }

        if (p_tile.Type == "Sea")
        {
            return;
        }

        int randomNum = StaticClass.RandomNumber(100);
        int bonusNum = 0;
        int bonusNeigb = 0;
        int bonusIsInMountainRange = 0;

        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Name.Contains("ThickForest"))
            {
                bonusNeigb++;
            }
        }
        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Type == "Hill")
            {
                bonusIsInMountainRange++;
            }
        }

        bonusNum = 0;
        if (hillsPropagationToggle.isOn)
        {
            StaticClass.RandomNumber(100);
        }

        if (randomNum <= bonusNum + bonusIsInMountainRange)
        {
            if (bonusNeigb == 0)
            {
                p_tile.Name = "Hill";
                p_tile.Type = "Hill";
                return;
            }
        }

        if (randomNum <= hillChance + (bonusNeigb * _hillsAmount_slider.value) + bonusIsInMountainRange + bonusNum)
        {
            if (mapSeason != "Desert")
            {
                p_tile.Name = "HillForest";
                p_tile.Type = "Hill";
            }
        }
    }
    /// <summary>
    /// Mountains need hills or mountains nearby: the threshold is one per Hill neighbour plus the
    /// slider times Mountain neighbours. Two hills and one mountain with slider 10 give 12. A tile
    /// with neither kind of neighbour converts only on a roll at or below 0.
    /// </summary>
    void PlaceMountains(Tile p_tile)
    {
        if (_mountain_slider.value == 0)
        {
            return;
        }

        if (p_tile.Type == "Sea")
        {
            return;
        }

        int randomNum = StaticClass.RandomNumber(100);
        int bonusHill = 0;
        int bonusMount = 0;
        int bonusNum = 0;

        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Type == "Hill")
            {
                bonusHill++;
            }
        }
        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Type == "Mountain")
            {
                bonusMount++;
            }
        }

        bonusNum = 0;
        if (mountainPropagationToggle.isOn)
        {
            StaticClass.RandomNumber(100);
        }

        if (randomNum <= bonusHill + (bonusMount * _mountain_slider.value) + bonusNum)
        {
            p_tile.Name = "Mountain";
            p_tile.Type = "Mountain";
        }
    }
    /// <summary>
    /// Desert only. Dunes change the Name but leave Type as Plain, so later checks on Type still
    /// see plain ground. The threshold is 5 plus the slider times the number of Dunes neighbours.
    /// </summary>
    void PlaceDunes(Tile p_tile)
    {
        if (mapSeason != "Desert")
        {
            return;
        }

        if (_dunes_slider.value == 0)
        {
            return;
        }

        if (p_tile.Type == "Sea")
        {
            return;
        }

        int randomNum = StaticClass.RandomNumber(100);
        int bonusNum = 0;
        int bonusNeigb = 0;

        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Name == "Dunes")
            {
                bonusNeigb++;
            }
        }

        bonusNum = 0;
        if (dunesPropagationToggle.isOn)
        {
            StaticClass.RandomNumber(100);
        }

        if (randomNum <= dunesChance + (bonusNeigb * _dunes_slider.value) + bonusNum)
        {
            p_tile.Name = "Dunes";
            p_tile.Type = "Plain";
        }
    }
    /// <summary>
    /// Desert only, and run after dunes. Rocks are more likely next to dunes (3 plus the slider
    /// times Dunes neighbours) and may replace a dune tile. Type stays Plain.
    /// </summary>
    void PlaceDesertRocks(Tile p_tile)
    {
        if (mapSeason != "Desert")
        {
            return;
        }

        if (_desertRock_slider.value == 0)
        {
            return;
        }

        if (p_tile.Type == "Sea")
        {
            return;
        }

        int randomNum = StaticClass.RandomNumber(100);
        int bonusNum = 0;
        int bonusNeigb = 0;

        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Name == "Dunes")
            {
                bonusNeigb++;
            }
        }

        bonusNum = 0;
        if (desertRockPropagationToggle.isOn)
        {
            StaticClass.RandomNumber(100);
        }

        if (randomNum <= desertRocksChance + (bonusNeigb * _desertRock_slider.value) + bonusNum)
        {
            p_tile.Name = "Desert rocks";
            p_tile.Type = "Plain";
        }
    }
    /// <summary>
    /// Places a settlement on a non-sea tile with no City or Harbour neighbour and at least one
    /// non-sea neighbour. The chance is 5 plus the slider value, minus 5 for each City within
    /// radius 5; with slider 10 and one nearby city, a roll up to 10 succeeds. A second roll sets
    /// the size; towns and cities also try an airfield and a factory, and coastal ones try to
    /// become a harbour. Every placed settlement becomes a victory point.
    /// </summary>
    void PlaceCities(Tile p_tile)
    {
        if (_cities_slider.value == 0)
        {
            return;
        }

        if (p_tile.Type == "Sea")
        {
            return;
        }

        bool isNearSea = false;
        int seaCounter = 0;

        foreach (var neigb in p_tile.neighbours)
        {
            if (neigb.Type == "City" || neigb.Type == "Harbour")
            {
                return;
            }
            else if (neigb.Type == "Sea")
            {
                seaCounter++;
                isNearSea = true;
            }
        }

        // A tile whose neighbours are all sea is a one-tile island and never gets a settlement.
        if (seaCounter == p_tile.neighbours.Count)
        {
            return;
        }

        int randomNum = StaticClass.RandomNumber(100);
        int bonusNum = 0;

        foreach (var neigb in StaticClass.GetAllTilesInRadiusAround(p_tile, 5))
        {
            if (neigb.Type == "City")
            {
                bonusNum++;
            }
        }

        if (randomNum <= cityChance + _cities_slider.value - (bonusNum * 5))
        {
            randomNum = StaticClass.RandomNumber(100);

            if (randomNum <= villageChance)
            {
                p_tile.Name = "Village";
                p_tile.Type = "City";
            }
            else if (randomNum > villageChance && randomNum <= townChance)
            {
                p_tile.Name = "Town";
                p_tile.Type = "City";
                PlaceAirfield(p_tile);
                PlaceFactory(p_tile);
            }
            else
            {
                p_tile.Name = "City";
                p_tile.Type = "City";
                PlaceAirfield(p_tile);
                PlaceFactory(p_tile);
            }

            if (isNearSea)
            {
                PlaceHarbour(p_tile);
            }

            p_tile.IsVictoryPoint = true;
            totalVPsOnMap++;
        }
    }

    /// <summary>
    /// Turns a coastal settlement into a harbour when more than 4 sea tiles lie within radius 2.
    /// Villages outside the desert get the SmallHarbour base name; all others get Harbour. The
    /// suffix depends on how many direct neighbours are sea and which ones, matched in a fixed
    /// order with 6 as the fallback. The Type becomes Harbour, so later checks for the City type no
    /// longer match this tile.
    /// </summary>
    void PlaceHarbour(Tile p_Tile)
    {
        int seaTilesNearby = 0;
        foreach (var tile in StaticClass.GetAllTilesInRadiusAround(p_Tile, 2))
        {
            if (tile.Type == "Sea")
            {
                seaTilesNearby++;
            }
        }

        // Exactly 4 sea tiles within radius 2 is not enough; 5 or more are needed.
        if (seaTilesNearby <= 4)
        {
            return;
        }

        bool isNorthSea = false;
        bool isSouthSea = false;
        bool isNorthWestSea = false;
        bool isNorthEastSea = false;
        bool isSouthWestSea = false;
        bool isSouthEastSea = false;

        string name = "";
        if (p_Tile.Name == "Village" && mapSeason != "Desert")
        {
            name = "SmallHarbour";
        }
        else
        {
            name = "Harbour";
        }

        int seaCounter = 0;

        // Direction tests use the same column-parity rule as road autotiling. Even columns look at
        // rows y and y + 1 of the side columns; odd columns look at rows y - 1 and y.
        foreach (var neigb in p_Tile.neighbours)
        {
            if (neigb.Type == "Sea")
            {
                seaCounter++;

                if (neigb.PosX == p_Tile.PosX && neigb.PosY == p_Tile.PosY + 1)
                {
                    isNorthSea = true;
                }
                else if (neigb.PosX == p_Tile.PosX && neigb.PosY == p_Tile.PosY - 1)
                {
                    isSouthSea = true;
                }
                if (p_Tile.PosX % 2 == 0)
                {
                    if (neigb.PosX == p_Tile.PosX - 1 && neigb.PosY == p_Tile.PosY + 1)
                    {
                        isNorthEastSea = true;
                    }
                    else if (neigb.PosX == p_Tile.PosX - 1 && neigb.PosY == p_Tile.PosY)
                    {
                        isNorthWestSea = true;
                    }
                    else if (neigb.PosX == p_Tile.PosX + 1 && neigb.PosY == p_Tile.PosY + 1)
                    {
                        isSouthEastSea = true;
                    }
                    else if (neigb.PosX == p_Tile.PosX + 1 && neigb.PosY == p_Tile.PosY)
                    {
                        isSouthWestSea = true;
                    }
                }
                else
                {
                    if (neigb.PosX == p_Tile.PosX - 1 && neigb.PosY == p_Tile.PosY)
                    {
                        isNorthEastSea = true;
                    }
                    else if (neigb.PosX == p_Tile.PosX - 1 && neigb.PosY == p_Tile.PosY - 1)
                    {
                        isNorthWestSea = true;
                    }
                    else if (neigb.PosX == p_Tile.PosX + 1 && neigb.PosY == p_Tile.PosY)
                    {
                        isSouthEastSea = true;
                    }
                    else if (neigb.PosX == p_Tile.PosX + 1 && neigb.PosY == p_Tile.PosY - 1)
                    {
                        isSouthWestSea = true;
                    }
                }
            }
        }

        // All six neighbours being sea leaves the tile unchanged. PlaceCities, the caller here,
        // already rejects tiles whose neighbours are all sea.
        if (seaCounter == 6)
        {
            return;
        }
        switch (seaCounter)
        {
            case 1:
                if (isNorthSea)
                    name = name + "1";
                else if (isSouthEastSea)
                    name = name + "2";
                else if (isSouthWestSea)
                    name = name + "3";
                else if (isSouthSea)
                    name = name + "4";
                else if (isNorthWestSea)
                    name = name + "5";
                else if (isNorthEastSea)
                    name = name + "6";
                break;
            case 2:
                if (isNorthSea && isNorthEastSea)
                    name = name + "1";
                else if (isNorthSea && isSouthEastSea)
                    name = name + "2";
                else if (isSouthEastSea && isSouthWestSea)
                    name = name + "3";
                else if (isSouthSea && isSouthWestSea)
                    name = name + "4";
                else if (isSouthSea && isNorthWestSea)
                    name = name + "5";
                else if (isNorthWestSea && isNorthEastSea)
                    name = name + "6";
                else
                    name = name + "6";
                break;
            case 3:
                if (isNorthSea && isNorthEastSea && isSouthEastSea)
                    name = name + "1";
                else if (isNorthSea && isSouthEastSea && isSouthWestSea)
                    name = name + "2";
                else if (isSouthEastSea && isSouthWestSea && isSouthSea)
                    name = name + "3";
                else if (isSouthWestSea && isSouthSea && isNorthWestSea)
                    name = name + "4";
                else if (isSouthSea && isNorthWestSea && isNorthEastSea)
                    name = name + "5";
                else if (isNorthWestSea && isNorthEastSea && isNorthSea)
                    name = name + "6";
                else
                    name = name + "6";
                break;
            case 4:
                if (isNorthWestSea && isNorthEastSea && isNorthSea && isSouthEastSea)
                    name = name + "1";
                else if (isNorthEastSea && isNorthSea && isSouthEastSea && isSouthWestSea)
                    name = name + "2";
                else if (isNorthSea && isSouthEastSea && isSouthWestSea && isSouthSea)
                    name = name + "3";
                else if (isSouthEastSea && isSouthWestSea && isSouthSea && isNorthWestSea)
                    name = name + "4";
                else if (isSouthWestSea && isSouthSea && isNorthWestSea && isNorthEastSea)
                    name = name + "5";
                else if (isSouthSea && isNorthWestSea && isNorthEastSea && isNorthSea)
                    name = name + "6";
                else
                    name = name + "6";
                break;
            case 5:
                if (isNorthWestSea && isNorthEastSea && isNorthSea && isSouthEastSea && isSouthWestSea)
                    name = name + "1";
                else if (isNorthEastSea && isNorthSea && isSouthEastSea && isSouthWestSea && isSouthSea)
                    name = name + "2";
                else if (isNorthSea && isSouthEastSea && isSouthWestSea && isSouthSea && isNorthWestSea)
                    name = name + "3";
                else if (isSouthEastSea && isSouthWestSea && isSouthSea && isNorthWestSea && isNorthEastSea)
                    name = name + "4";
                else if (isSouthWestSea && isSouthSea && isNorthWestSea && isNorthEastSea && isNorthSea)
                    name = name + "5";
                else if (isSouthSea && isNorthWestSea && isNorthEastSea && isNorthSea && isSouthEastSea)
                    name = name + "6";
                else
                    name = name + "6";
                break;
            case 6:
                //There is no city there
                break;
        }

        p_Tile.Name = name;
        p_Tile.Type = "Harbour";
    }

    /// <summary>
    /// Puts one Airport on a random neighbour unless a neighbour already is one. Sea, City,
    /// Factory, Refinery and River tiles are excluded, so the airfield may replace forest, hill or
    /// mountain. The new airport becomes a victory point and raises totalVPsOnMap.
    /// </summary>
    void PlaceAirfield(Tile p_Tile)
    {
        if (!airfieldGenerationToggle.isOn)
        {
            return;
        }

        List<Tile> listOfTileWhereIcanPutOne = new List<Tile>();

        foreach (var neigb in p_Tile.neighbours)
        {
            if (neigb.Type == "Airport")
            {
                return;
            }

            if (neigb.Type != "Sea" && neigb.Type != "City" && neigb.Type != "Factory" && neigb.Type != "Refinery" && neigb.Type != "River")
            {
                listOfTileWhereIcanPutOne.Add(neigb);
            }
        }

        if (listOfTileWhereIcanPutOne.Count > 0)
        {
            int random = UnityEngine.Random.Range(0, listOfTileWhereIcanPutOne.Count);
            listOfTileWhereIcanPutOne[random].IsVictoryPoint = true;
            totalVPsOnMap++;
            listOfTileWhereIcanPutOne[random].Name = "Airport";
            listOfTileWhereIcanPutOne[random].Type = "Airport";
        }
    }

    /// <summary>
    /// Works like PlaceAirfield, but also excludes Airport and Mountain tiles and skips when a
    /// neighbour is already a Factory. It places a factory only when StaticClass.RandomNumber(3)
    /// returns 0. Because PlaceCities calls PlaceAirfield first, the factory never lands on the
    /// tile just made an airport.
    /// </summary>
    void PlaceFactory(Tile p_Tile)
    {
        if (!factoriesGenerationToggle.isOn)
        {
            return;
        }

        List<Tile> listOfTileWhereIcanPutOne = new List<Tile>();

        foreach (var neigb in p_Tile.neighbours)
        {
            if (neigb.Type == "Factory")
            {
                return;
            }

            if (neigb.Type != "Sea" && neigb.Type != "City" && neigb.Type != "Airport" && neigb.Type != "River" && neigb.Type != "Mountain")
            {
                listOfTileWhereIcanPutOne.Add(neigb);
            }
        }

        if (listOfTileWhereIcanPutOne.Count > 0)
        {
            if (StaticClass.RandomNumber(3) == 0)
            {
                int random = UnityEngine.Random.Range(0, listOfTileWhereIcanPutOne.Count);
                listOfTileWhereIcanPutOne[random].IsVictoryPoint = true;
                totalVPsOnMap++;
                listOfTileWhereIcanPutOne[random].Name = "Factory";
                listOfTileWhereIcanPutOne[random].Type = "Factory";
            }
        }
    }

    /// <summary>
    /// Assigns the owner of a VP tile. The first player in list order owning no more than
    /// vpPerPlayer is chosen, so a player can end with vpPerPlayer + 1. If a neighbouring VP
    /// already belongs to a different player, the tile takes that owner instead, without raising
    /// that owner's count; this keeps a city and its airfield or factory together. When every
    /// player is above quota, the tile keeps its current OwnerName.
    /// </summary>
    void PlaceVictoryPoints(Tile p_Tile)
    {
        if (!p_Tile.IsVictoryPoint)
        {
            return;
        }

        //Copy the owner of a already owned VP
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (player.NumberOfVPsOwned <= vpPerPlayer)
            {
                foreach (Tile neigb in p_Tile.neighbours)
                {
                    if (neigb.IsVictoryPoint && neigb.OwnerName != null && neigb.OwnerName != player.Name)
                    {
                        p_Tile.OwnerName = neigb.OwnerName;
                        return;
                    }
                }
                p_Tile.OwnerName = player.Name;
                player.NumberOfVPsOwned++;
                return;
            }
        }
    }

    #endregion

    #region Countries randomization

    /// <summary>
    /// Rebuilds the pool from the built-in country list followed by every name in
    /// MainMenu.moddedCountries. It is called from Start and at the start of
    /// SetRandomCountryForAll, so earlier removals do not carry over.
    /// </summary>
    void AddAllRandomizedCountries()
    {
        listOfCountriesUsedForRandomization = new List<string>();
        listOfCountriesUsedForRandomization.Add("Nazi Germany");
        listOfCountriesUsedForRandomization.Add("Soviet Union");
        listOfCountriesUsedForRandomization.Add("USA");
        listOfCountriesUsedForRandomization.Add("Croatia");
        listOfCountriesUsedForRandomization.Add("France");
        listOfCountriesUsedForRandomization.Add("Poland");
        listOfCountriesUsedForRandomization.Add("Greece");
        listOfCountriesUsedForRandomization.Add("Finland");
        listOfCountriesUsedForRandomization.Add("Romania");
        listOfCountriesUsedForRandomization.Add("Bulgaria");
        listOfCountriesUsedForRandomization.Add("Hungary");
        listOfCountriesUsedForRandomization.Add("Italy");
        listOfCountriesUsedForRandomization.Add("Australia");
        listOfCountriesUsedForRandomization.Add("Canada");
        listOfCountriesUsedForRandomization.Add("Great Britain");
        listOfCountriesUsedForRandomization.Add("Yugoslavia");
        listOfCountriesUsedForRandomization.Add("Belgium");
        listOfCountriesUsedForRandomization.Add("Netherlands");
        listOfCountriesUsedForRandomization.Add("Luxembourg");
        listOfCountriesUsedForRandomization.Add("Switzerland");
        listOfCountriesUsedForRandomization.Add("Sweden");
        listOfCountriesUsedForRandomization.Add("Japan");
        listOfCountriesUsedForRandomization.Add("Norway");
        listOfCountriesUsedForRandomization.Add("Spain");
        listOfCountriesUsedForRandomization.Add("Spanish Republic");
        listOfCountriesUsedForRandomization.Add("Denmark");
        listOfCountriesUsedForRandomization.Add("Turkey");
        listOfCountriesUsedForRandomization.Add("China");
        listOfCountriesUsedForRandomization.Add("Slovakia");
        listOfCountriesUsedForRandomization.Add("New Zealand");
        listOfCountriesUsedForRandomization.Add("British Raj");
        listOfCountriesUsedForRandomization.Add("Vichy France");
        listOfCountriesUsedForRandomization.Add("Mongolia");
        listOfCountriesUsedForRandomization.Add("Thailand");
        listOfCountriesUsedForRandomization.Add("Portugal");
        listOfCountriesUsedForRandomization.Add("Ireland");
        listOfCountriesUsedForRandomization.Add("Philippines");
        listOfCountriesUsedForRandomization.Add("Latvia");
        listOfCountriesUsedForRandomization.Add("Lithuania");
        listOfCountriesUsedForRandomization.Add("Estonia");
        listOfCountriesUsedForRandomization.Add("Manchukuo");
        listOfCountriesUsedForRandomization.Add("Neutral");
        foreach (var s in MainMenu.moddedCountries)
        {
            listOfCountriesUsedForRandomization.Add(s);
        }
    }

    #endregion

    #region UI methods

    /// <summary>
    /// Toggles the panel. Showing it again triggers OnEnable, which rebuilds the season dropdown.
    /// </summary>
    public void ManagePanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        gameObject.SetActive(!gameObject.activeSelf);
    }

    /// <summary>
    /// Each slider handler refreshes its label in the same value-plus-percent format that Start
    /// uses, so 25 shows as 25%.
    /// </summary>
    public void ChangeWaterAmountSlider()
    {
        _waterAmount_text.text = _waterAmount_slider.value.ToString() + "%";
    }

    public void ChangeThickForestAmountSlider()
    {
        _thickForestAmount_text.text = _thickForestAmount_slider.value.ToString() + "%";
    }

    public void ChangeThinForestAmountSlider()
    {
        _thinForestAmount_text.text = _thinForestAmount_slider.value.ToString() + "%";
    }

    public void ChangeHillsAmountSlider()
    {
        _hillsAmount_text.text = _hillsAmount_slider.value.ToString() + "%";
    }

    public void ChangeDunesAmountSlider()
    {
        _dunesAmount_text.text = _dunes_slider.value.ToString() + "%";
    }

    public void ChangeDesertRocksAmountSlider()
    {
        _desertRockAmount_text.text = _desertRock_slider.value.ToString() + "%";
    }

    public void ChangeCitiesAmountSlider()
    {
        _citiesAmount_text.text = _cities_slider.value.ToString() + "%";
    }

    public void ChangeMountainAmountSlider()
    {
        _mountainAmount_text.text = _mountain_slider.value.ToString() + "%";
    }

    public void ChangeBocageAmountSlider()
    {
        _bocageAmount_text.text = _bocage_slider.value.ToString() + "%";
    }

    public void ChangeMarshAmountSlider()
    {
        _marshAmount_text.text = _marsh_sider.value.ToString() + "%";
    }

    /// <summary>
    /// Rebuilds one slot per player under parent. GetComponentsInChildren includes parent itself,
    /// so it is skipped to keep the container. Unity defers Destroy until the end of the frame, so
    /// old slots still exist briefly beside the new ones. Child objects are found by name, so
    /// renaming them in the prefab breaks this wiring.
    /// </summary>
    public void RefreshPlayersSlotUI()
    {
        foreach (Transform child in parent.GetComponentsInChildren<Transform>())
        {
            if (child != parent)
                Destroy(child.gameObject);
        }

        foreach (var player in GameData.GetInstance().listOfPlayers)
        {
            // The slot object takes the player's name; the selection callbacks later find the
            // player by comparing against that name.
            GameObject temp = Instantiate(slotPrefab, parent);
            temp.name = player.Name;

            foreach (var go in temp.GetComponentsInChildren<Transform>(true))
            {
                if (go.gameObject.name == "Player name text")
                {
                    go.GetComponent<TextMeshProUGUI>().text = player.Name;
                }
                else if (go.gameObject.name == "Plays first toggle")
                {
                    // Initial values are set before the listeners are added, so setting them does
                    // not call back into the selection handlers.
                    if (player.IsPlayingFirst)
                    {
                        go.GetComponent<Toggle>().isOn = true;
                    }
                    go.GetComponent<Toggle>().onValueChanged.AddListener(delegate { SetPlaysFirstForPlayer(); });
                }
                else if (go.gameObject.name == "AI playing toggle")
                {
                    if (player.IsComputer)
                    {
                        go.GetComponent<Toggle>().isOn = true;
                    }
                    go.GetComponent<Toggle>().onValueChanged.AddListener(delegate { SetIsAIForPlayer(); });
                }
                else if (go.gameObject.name == "Countries dropdown")
                {
                    foreach (var str in MainMenu.listOfAllCountries)
                    {
                        go.gameObject.GetComponent<TMP_Dropdown>().options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(str))); //Add all country in dropdown
                    }
                    if (player.Country != null)
                    {
                        // Dropdown index i maps to MainMenu.listOfAllCountries[i] because the
                        // options were added in that list's order. SelectCountryForPlayer uses the
                        // same mapping.
                        for (int i = 0; i < go.gameObject.GetComponent<TMP_Dropdown>().options.Count; i++) //Set the dropdown value to the country value
                        {
                            if (MainMenu.listOfAllCountries[i] == player.Country)
                            {
                                go.gameObject.GetComponent<TMP_Dropdown>().value = i;
                            }
                        }
                    }
                    go.GetComponent<TMP_Dropdown>().onValueChanged.AddListener(delegate { SelectCountryForPlayer(); });
                }
                else if (go.gameObject.name == "Factions dropdown")
                {
                    foreach (var str in MainMenu.listOfAllFactions)
                    {
                        go.gameObject.GetComponent<TMP_Dropdown>().options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedFaction(str))); //Add all factions in dropdown
                    }
                    if (player.Faction != null)
                    {
                        // Faction options are matched by their displayed text against
                        // player.Faction, unlike countries, which are matched by list index.
                        for (int i = 0; i < go.gameObject.GetComponent<TMP_Dropdown>().options.Count; i++) //Set the dropdown value to the faction value
                        {
                            if (go.gameObject.GetComponent<TMP_Dropdown>().options[i].text == player.Faction)
                            {
                                go.gameObject.GetComponent<TMP_Dropdown>().value = i;
                            }
                        }
                    }
                    go.GetComponent<TMP_Dropdown>().onValueChanged.AddListener(delegate { SelectFactionForPlayer(); });
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the player list from the typed count, clamped between 2 and the size of the country
    /// pool, so typing 1 gives 2 players. The corrected value is written back without notify so
    /// this handler does not run again. Players are recreated as Player1 to PlayerN, dropping
    /// earlier choices. Non-numeric text throws in int.Parse; the empty catch swallows it and
    /// leaves the list as it was.
    /// </summary>
    public void ChangeAmountOfPlayers()
    {
        try
        {
            numberOfPlayer = int.Parse(_numberOfPlayers_inputfield.text);
            numberOfPlayer = Mathf.Clamp(numberOfPlayer, 2, listOfCountriesUsedForRandomization.Count);
            _numberOfPlayers_inputfield.SetTextWithoutNotify(numberOfPlayer.ToString());
            GameData.GetInstance().listOfPlayers = new List<Player>();
            for (int i = 1; i < numberOfPlayer + 1; i++) //Add all players
            {
                Player player = new Player("Player" + i.ToString());
                GameData.GetInstance().listOfPlayers.Add(player);
            }
            RefreshPlayersSlotUI();
        }
        catch { }
    }

    /// <summary>
    /// Climbs five parents from the currently selected UI object to reach the slot root, whose name
    /// is the player's name, then reads that slot's countries dropdown. This depends on the
    /// dropdown keeping the same depth inside the slot prefab.
    /// </summary>
    public void SelectCountryForPlayer()
    {
        var nameGO = EventSystem.current.currentSelectedGameObject.transform.parent.transform.parent.transform.parent.transform.parent.transform.parent.gameObject;
        foreach (var player in GameData.GetInstance().listOfPlayers)
        {
            if (nameGO.name == player.Name)
            {
                foreach (var go in nameGO.GetComponentsInChildren<Transform>())
                {
                    if (go.name == "Countries dropdown")
                    {
                        player.Country = MainMenu.listOfAllCountries[go.GetComponent<TMP_Dropdown>().value];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same lookup as SelectCountryForPlayer. The value indexes
    /// MainMenu.listOfAllFactions, matching the order used to fill the options.
    /// </summary>
    public void SelectFactionForPlayer()
    {
        var nameGO = EventSystem.current.currentSelectedGameObject.transform.parent.transform.parent.transform.parent.transform.parent.transform.parent.gameObject;
        foreach (var player in GameData.GetInstance().listOfPlayers)
        {
            if (nameGO.name == player.Name)
            {
                foreach (var go in nameGO.GetComponentsInChildren<Transform>())
                {
                    if (go.name == "Factions dropdown")
                    {
                        player.Faction = MainMenu.listOfAllFactions[go.GetComponent<TMP_Dropdown>().value];
                    }
                }
            }
        }
    }

    /// <summary>
    /// The toggle's direct parent is the slot named after its player. That player is set to play
    /// first and all others are cleared, then the slots are rebuilt so the other toggles show as
    /// off.
    /// </summary>
    public void SetPlaysFirstForPlayer()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        string playerName = EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.name;
        foreach (var player in GameData.GetInstance().listOfPlayers)
        {
            if (player.Name == playerName)
            {
                player.IsPlayingFirst = true;
            }
            else
            {
                player.IsPlayingFirst = false;
            }
        }
        RefreshPlayersSlotUI();
    }

    /// <summary>
    /// Flips the AI flag of the player whose slot holds the selected toggle. The UI is not rebuilt,
    /// since the toggle already shows the new state.
    /// </summary>
    public void SetIsAIForPlayer()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        string playerName = EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.name;
        foreach (var player in GameData.GetInstance().listOfPlayers)
        {
            if (player.Name == playerName)
            {
                player.IsComputer = !player.IsComputer; //Invert the boolean
            }
        }
    }

    #endregion

    /// <summary>
    /// Draws a country for each player from a fresh pool and removes it, so no two players share a
    /// country. If players outnumber countries, indexing the emptied pool throws; the message is
    /// shown and the loop moves on to the next player.
    /// </summary>
    public void SetRandomCountryForAll()
    {
        AddAllRandomizedCountries();

        foreach (var player in GameData.GetInstance().listOfPlayers)
        {
            try
            {
                int index = UnityEngine.Random.Range(0, listOfCountriesUsedForRandomization.Count);
                player.Country = listOfCountriesUsedForRandomization[index];
                listOfCountriesUsedForRandomization.RemoveAt(index);
            }
            catch (Exception ex)
            {
                UIManager.ShowMessage(ex.Message, 2f);
            }
        }

        RefreshPlayersSlotUI();
    }

    /// <summary>
    /// Flips each player's AI flag rather than setting it, so a mix of AI and human players becomes
    /// the opposite mix.
    /// </summary>
    public void SetAIForAll()
    {
        foreach (var player in GameData.GetInstance().listOfPlayers)
        {
            player.IsComputer = !player.IsComputer; //Invert the boolean
        }

        RefreshPlayersSlotUI();
    }
}
