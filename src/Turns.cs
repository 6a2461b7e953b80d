/*
 * Runs the turn cycle. It ends a turn, hands play to the next player and applies per-turn upkeep
 * such as income, research, weather, seasons, partisans and scripted events, and it holds the
 * Photon RPC handlers that copy these changes to other clients. ButtonNextTurn may ask for
 * confirmation. CR_MoveUnitsWaypoints then moves waypoint units and calls NextTurn, which closes
 * out the outgoing player, switches currPlayer through SetNextPlayerPlaying and starts the
 * incoming player's turn. Other clients receive RPC_EndTurn and run NextTurn(false), which repeats
 * the local work without sending again. Shared state lives in the static fields and the GameData
 * singleton, and Execute_RPC sends nothing outside realtime multiplayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// Scene component that holds the turn logic. It derives from MonoBehaviourPunCallbacks, so
/// Photon's disconnect, master-switch and join or leave callbacks arrive here. Its [PunRPC] methods
/// receive the byte-array payloads that Execute_RPC builds. Much of its state is static, so other
/// scripts read it through the class name or through instance.
/// </summary>
public class Turns : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// The live component, set in Awake so buttons and other scripts can reach it. Loading the
    /// scene again replaces it with the new scene's component.
    /// </summary>
    public static Turns instance;

    /// <summary>
    /// True while the actual weather of the current day is not clear and weather is enabled. Only
    /// ManageWeather sets it. Update reads it to toggle the particle object, and NextTurn reads it
    /// to take autonomy, movement points and morale from the incoming player's units.
    /// </summary>
    public static bool isRaining;

    /// <summary>
    /// The player whose turn it is. SetNextPlayerPlaying moves it round-robin through GameData's
    /// player list, and almost every method here acts on it.
    /// </summary>
    public static Player currPlayer;

    /// <summary>
    /// The human player as seen by this client: the local player inside a Photon room, otherwise
    /// the current player when that player is human. It keeps its old value while a computer
    /// player's turn runs.
    /// </summary>
    public static Player humanPlayer;

    /// <summary>
    /// Sampled in DoPlayerResearch with a 0..1 measure of how far a unit's production date lies
    /// from the map date. The per-turn research gain is 0.2 times the curve's value.
    /// </summary>
    public AnimationCurve researchRate;

    /// <summary>
    /// Every outgoing RPC goes through this view in Execute_RPC, and the [PunRPC] methods below are
    /// the receivers on the other clients.
    /// </summary>
    [SerializeField] PhotonView _photonView;

    /// <summary>
    /// Shows the turn count, followed by " / limit" when the map sets NumberOfTurnsToWin.
    /// </summary>
    [Header("Text")]
    public TextMeshProUGUI turnNumber = default;

    /// <summary>
    /// Localized in-game date, rewritten together with the turn number at each new day.
    /// </summary>
    public TextMeshProUGUI Date_Text = default;

    /// <summary>
    /// Clips ManageWeather assigns to the SoundManager weather source and starts playing when bad
    /// weather begins; clear weather stops that source.
    /// </summary>
    [Header("Sounds")]
    public AudioClip snowSound;
    public AudioClip rainSound;

    /// <summary>
    /// Spawned over tiles near the camera during an animated season change so the old sprite fades
    /// out.
    /// </summary>
    [Header("Weather")]
    public FadeTileGO fadeTileGO_prefab;

    /// <summary>
    /// Particle roots for snow and rain. ManageWeather switches both off and then turns on at most
    /// one, which weatherGO points to.
    /// </summary>
    public GameObject snowParticles;
    public GameObject rainParticles;

    /// <summary>
    /// Hidden when the handover panel opens in an online game.
    /// </summary>
    [Header("Multiplayer")]
    public GameObject startmyturn_button;

    /// <summary>
    /// Hot-seat handover panel shown between human turns; CloseEndTurnPanel hides it after the
    /// password check.
    /// </summary>
    public GameObject endTurn_Panel;

    /// <summary>
    /// In local games the first text entered becomes the player's password and later entries must
    /// match it. The field is hidden in online games.
    /// </summary>
    public TMP_InputField password_inputfield;

    /// <summary>
    /// Text and flag naming the incoming human player on the handover panel; ShowHumanEndTurnPanel
    /// fills both.
    /// </summary>
    public TextMeshProUGUI nextHumanPlayer_text;

    public Image nextHumanPlayer_image;

    [Header("Other")]
    public GameObject units;

    /// <summary>
    /// Used at turn end to run CloseOOB when the order-of-battle panel is still open.
    /// </summary>
    public OrderOfBattleGO OrderOfBattleGO;
    /// <summary>
    /// Hidden on clients whose user is not the current player in a Photon room, which keeps the
    /// local user from acting during someone else's turn.
    /// </summary>
    public GameObject rightSideUI_panel;
    /// <summary>
    /// Played in a loop by CR_RotateHourglass while a computer player has the turn, then disabled
    /// and its rotation reset.
    /// </summary>
    public Animator sablierQuiTourne_Animator;
    /// <summary>
    /// Whichever particle root (snow or rain) matches the current bad weather; Update shows or
    /// hides it by zoom level. ManageWeather assigns it only when the weather is not clear, which
    /// is also the only case where isRaining becomes true.
    /// </summary>
    GameObject weatherGO;

    /// <summary>
    /// Handle to the running season-change coroutine, kept so that ManageWeather can stop an
    /// unfinished change before it starts the next one.
    /// </summary>
    Coroutine _CR_changingSeason = default;

    /// <summary>
    /// Cached in Start from StaticClass. Execute_RPC, the RESET_INCOME action and the historical
    /// helpers read this copy instead of asking again.
    /// </summary>
    private bool _isRealtimeMultiplayer;



    /// <summary>
    /// Registers the singleton in Awake, which Unity runs before any Start, so other components can
    /// use Turns.instance during their own Start.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Builds the state of the opening screen: turn and date text, the current player's
    /// notifications and the fog of war. The order matters, because ManageNotifications and
    /// DoMapFogOfWar still see MainMenu.isLoadedGame, which gates the purge of shown notifications
    /// and the income step. Only after them is the flag cleared.
    /// </summary>
    private void Start()
    {
        ShowTurnNumberAndDate();

        ManageNotifications();

        DoMapFogOfWar();

        // Cleared after the setup above, so every later turn change pays income, recovers
        // production and purges notifications already shown.
        MainMenu.isLoadedGame = false;
        ReservePanelGO.instance.CheckNotificationForUnitsWeCanDeploy();

        // In realtime multiplayer a client whose username differs from the current player's
        // nickname starts with the right-side controls hidden; SetNextPlayerPlaying shows them
        // again when that client's turn comes.
        _isRealtimeMultiplayer = StaticClass.IsRealtimeMultiplayer();
        if(_isRealtimeMultiplayer)
            if (currPlayer.Nickname != PlayerSettings.GetInstance().Username)
                rightSideUI_panel.SetActive(false);

        UIManager.instance.RefreshTechTreeNotification();
    }

    /// <summary>
    /// Each frame while it rains or snows, hides the weather particles when the camera is zoomed
    /// out past orthographic size 50 and shows them again when it is zoomed back in. The activeSelf
    /// checks mean SetActive is only called when the state actually changes.
    /// </summary>
    void Update()
    {
        // weatherGO is assigned by ManageWeather in the same branch that sets isRaining to true,
        // so it is not null here.
        if (isRaining)
        {
            if (CameraGO.instance.cam.orthographicSize > 50)
            {
                if (weatherGO.activeSelf)
                    weatherGO.SetActive(!weatherGO.activeSelf);
            }
            else
            {
                if (!weatherGO.activeSelf)
                    weatherGO.SetActive(!weatherGO.activeSelf);
            }
        }
    }

    /// <summary>
    /// Sets the weather icon from this turn's prediction data and clears the weather text. When
    /// weather is off in the player settings or disabled on the map, the data is first forced to a
    /// clear forecast at 100% accuracy, so the icon shows clear weather.
    /// </summary>
    private void RefreshTurnWeatherUI()
    {
        WeatherPredictionData wpData = GameData.GetInstance().map.GetCurrentTurnWeatherPredictionData();

        if (!PlayerSettings.GetInstance().IsWeather || GameData.GetInstance().map.DisableWeather)
        {
            wpData.predictionAccuracy = 100f;
            wpData.predictedWeather = WeatherType.CLEAR;
            wpData.actualWeather = WeatherType.CLEAR;
        }

        UIManager.instance.weather_image.sprite = UIManager.instance.GetWeatherSprite(wpData);
        UIManager.instance.weather_Text.text = string.Empty;
    }

    /// <summary>
    /// Called at the start of each new day from NextTurn. It first updates winter from the date and
    /// starts the season change. Then, from turn 2 on and with weather enabled, a non-clear actual
    /// weather sets isRaining, picks snow in winter or rain otherwise, enables the matching
    /// particles if the player allows them and loops the matching sound. Clear weather, disabled
    /// weather and turn 1 all leave isRaining false. The weather icon is refreshed last.
    /// </summary>
    public void ManageWeather()
    {
        // Winter is only recomputed from the date when the map allows snow; otherwise it is forced
        // off, and no season change is started.
        if (GameData.GetInstance().map.AllowSnowInWinter)
        {
            GameData.GetInstance().map.SetIsWinterBasedOnCurrentDate();
            // A change still running from an earlier day is stopped first, so two coroutines never
            // rewrite the same tiles at once.
            if (_CR_changingSeason != null)
                StopCoroutine(_CR_changingSeason);
            _CR_changingSeason = StartCoroutine(CR_ChangeSeason());
        }
        else
        {
            GameData.GetInstance().map.IsWinter = false;
        }

        // Same clear-weather override as in RefreshTurnWeatherUI, applied before isRaining is
        // decided so that disabled weather can never count as rain.
        WeatherPredictionData wpData = GameData.GetInstance().map.GetCurrentTurnWeatherPredictionData();

        if (!PlayerSettings.GetInstance().IsWeather || GameData.GetInstance().map.DisableWeather)
        {
            wpData.predictionAccuracy = 100f;
            wpData.predictedWeather = WeatherType.CLEAR;
            wpData.actualWeather = WeatherType.CLEAR;
        }

        // Turn 1 gets no weather effects at all, whatever the forecast says.
        if (GameData.GetInstance().map.turnCount > 1)
        {
            if (PlayerSettings.GetInstance().IsWeather && !GameData.GetInstance().map.DisableWeather)
            {
                // Both roots are switched off first, so a change from rain to snow between days
                // never leaves the old particles running.
                snowParticles.SetActive(false);
                rainParticles.SetActive(false);

                if (wpData.actualWeather == WeatherType.CLEAR)
                {
                    isRaining = false;

                    // Clear weather stops the looping sound; the particles were already switched
                    // off above.
                    SoundManager.instance.weather_Source.Stop();
                }
                else
                {
                    isRaining = true;

                    // Snow in winter, rain otherwise. The choice depends only on map.IsWinter, not
                    // on the tile seasons that CR_ChangeSeason may still be animating.
                    if (GameData.GetInstance().map.IsWinter)
                        weatherGO = snowParticles;
                    else
                        weatherGO = rainParticles;

                    if (weatherGO == rainParticles)
                    {
                        // Particles are enabled only when the player's setting allows them; the
                        // sound below plays either way.
                        if (PlayerSettings.GetInstance().IsWeatherParticles)
                            rainParticles.SetActive(true);

                        SoundManager.instance.weather_Source.clip = rainSound;
                    }
                    else
                    {
                        if (PlayerSettings.GetInstance().IsWeatherParticles)
                            snowParticles.SetActive(true);

                        SoundManager.instance.weather_Source.clip = snowSound;
                    }

                    // The chosen clip is started after assignment; it plays on the weather source
                    // SoundManager owns.
                    SoundManager.instance.weather_Source.Play();
                }
            }
            else
            {
                // Weather switched off in settings or on the map never counts as rain, so the turn
                // penalties in NextTurn are skipped.
                isRaining = false;
            }
        }
        else
            isRaining = false;

        RefreshTurnWeatherUI();

    }

    /// <summary>
    /// Coroutine that brings tile seasons in line with map.IsWinter. It scans every tile and
    /// collects the TileGOs whose season must flip. Tiles that never change, jungle and desert
    /// tiles are skipped, and so are coast-line tiles with any such neighbour. If nothing needs to
    /// change it ends at once. Otherwise it changes everything in one frame when the instant
    /// setting is on outside realtime multiplayer, or else spreads the change over frames in random
    /// order.
    /// </summary>
    IEnumerator CR_ChangeSeason()
    {
        // A set, so each tile is queued once; the animated path picks random members from it and
        // removes them one by one.
        HashSet<TileGO> listOfTilesThatWeNeedToChange = new HashSet<TileGO>();

        bool isWinter = GameData.GetInstance().map.IsWinter;

        int mapSizeX = GameData.GetInstance().map.SizeX;
        int mapSizeY = GameData.GetInstance().map.SizeY;
        Tile tile;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        for (short posX = 0; posX < mapSizeX; posX++)
        {
            for (short posY = 0; posY < mapSizeY; posY++)
            {
                //We don't even need to worry about it, it won't change according to the rules
                tile = tilesTable[posX, posY];
                if (tile.SeasonNeverChanges) continue;
                if (tile.isJungleTile) continue;
                if (tile.enumSeason == TileSeason.DESERT) continue;

                //If it's a coast line tile, we also ignore it if any neighbour never changes season
                if (tile.isCoastLineTile)
                {
                    // A coast-line tile becomes immune as soon as one neighbour never changes
                    // season, is jungle or is desert.
                    bool isTileImmune = false;

                    foreach (Tile neigbbour in tile.neighbours)
                    {
                        if (neigbbour.SeasonNeverChanges || neigbbour.isJungleTile || neigbbour.enumSeason == TileSeason.DESERT)
                        {
                            isTileImmune = true;
                            break;
                        }
                    }

                    if (isTileImmune) continue;
                }

                //Then we gather all the ones able to actually change so we can animate the change
                if (isWinter)
                {
                    // In winter every non-winter tile is queued; in summer only winter tiles are,
                    // so one call changes seasons in a single direction.
                    if (tile.enumSeason != TileSeason.WINTER)
                    {
                        listOfTilesThatWeNeedToChange.Add(tile.tileGO);
                    }
                }
                else
                {
                    if (tile.enumSeason == TileSeason.WINTER)
                    {
                        listOfTilesThatWeNeedToChange.Add(tile.tileGO);
                    }
                }
            }
        }

        // Nothing to change, so nothing is animated and no frame is spent.
        if (listOfTilesThatWeNeedToChange.Count == 0)
            yield break;

        // Target season. ManageWeather only starts this coroutine when AllowSnowInWinter is set,
        // so this ends up equal to IsWinter.
        bool winter = GameData.GetInstance().map.IsWinter && GameData.GetInstance().map.AllowSnowInWinter;
        // Realtime multiplayer always takes the animated path, whatever the instant setting.
        if (PlayerSettings.GetInstance().InstantSeasonChange && !StaticClass.IsRealtimeMultiplayer())
        {
            foreach (TileGO tileGO in listOfTilesThatWeNeedToChange)
            {
                // For each tile: the season string is set, the tile is marked frozen only in
                // winter and only if it can freeze, its properties are reloaded from the original
                // definition for the new season, and then its sprite and cached runtime data are
                // refreshed.
                tileGO.tile.Season = winter ? "Winter" : "Summer";
                tileGO.tile.isFrozen = winter && tileGO.tile.CanFreezeInWinter;
                StaticClass.UpdateTileProperties(tileGO.tile, StaticClass.GetOriginalTile(tileGO.tile));

                tileGO.SetSprite();
                tileGO.tile.SetRuntimeOptimizations();
            }
        }
        else
        {
            // Tiles changed per frame scale with map area as TilesTable.Length / 1500, clamped to
            // 1..50. A 100×100 map (10,000 tiles) gives 6 a frame, a 300×300 map (90,000) gives 60
            // and is clamped to 50, and a map under 1,500 tiles gives 1.
            int numberOfTilesPerFrame = Mathf.Clamp(GameData.GetInstance().map.TilesTable.Length / 1500, 1, 50);

            while (listOfTilesThatWeNeedToChange.Count > 0)
            {
                // Yielding at the top means the first batch appears on the frame after the scan,
                // not in the frame that finished it.
                yield return null;
                for (int i = 0; i < numberOfTilesPerFrame; i++)
                {
                    // ElementAt on a HashSet walks from the start, so every pick costs up to the
                    // set's size; the random index scatters the change across the map instead of
                    // sweeping it row by row.
                    TileGO tileGO = listOfTilesThatWeNeedToChange.ElementAt(UnityEngine.Random.Range(0, listOfTilesThatWeNeedToChange.Count));
                    tileGO.tile.Season = winter ? "Winter" : "Summer";
                    tileGO.tile.isFrozen = winter && tileGO.tile.CanFreezeInWinter;
                    StaticClass.UpdateTileProperties(tileGO.tile, StaticClass.GetOriginalTile(tileGO.tile));

                    // A fade is only spawned when zoomed in below size 150 and the tile lies
                    // within 150 world units of the camera, so far-away changes create no objects.
                    if (CameraGO.instance.cam.orthographicSize < 150f && Vector2.Distance(tileGO.transform.position, CameraGO.instance.transform.position) < 150f)
                        Instantiate<FadeTileGO>(fadeTileGO_prefab).StartFade(tileGO);
                    tileGO.SetSprite();
                    tileGO.tile.SetRuntimeOptimizations();

                    // Removing the tile keeps the loop finite; the set shrinks by one per change
                    // until it is empty.
                    listOfTilesThatWeNeedToChange.Remove(tileGO);

                    // Ends the batch early when the last tile was taken in the middle of it.
                    if (listOfTilesThatWeNeedToChange.Count == 0)
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Handler for the end-turn button. It ignores presses while the AI plays, a UI window is open
    /// or the selected unit is still moving. In realtime multiplayer it refuses when this client
    /// doesn't own the current player, and demo builds stop at the turn cap. Then it asks for
    /// confirmation if research points are unspent, HQ points sit at their cap or units are ready
    /// to deploy; only the first matching warning is shown. Confirming, or passing every check,
    /// calls NextTurnConfirmation.
    /// </summary>
    public void ButtonNextTurn()
    {
        if (AI.isPlaying || UIManager.isUIOpen) return;
        if (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO.isMoving) return;

        // The click sound plays once the press is accepted, before the ownership and demo checks,
        // so a refused press is still heard.
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        if (StaticClass.IsRealtimeMultiplayer() && currPlayer.Nickname != PlayerSettings.GetInstance().Username)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-not player turn"), 2f);
            return;
        }

        // Demo builds stop at turn 20 outside realtime multiplayer; the game is saved under the
        // scenario name before the method returns without ending the turn.
        if (MainMenu.isDemo && GameData.GetInstance().map.turnCount >= 20 && !StaticClass.IsRealtimeMultiplayer())
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-demo turn limit"), 2f);
            GameData.GetInstance().Save(GameData.GetInstance().map.ScenarioName, null);
            return;
        }

        // Warns only when the tech tree is on, something is still unresearched and at least one
        // research point is unspent.
        if (PlayerSettings.GetInstance().TechTree && !currPlayer.HasResearchedAllUnits() && currPlayer.NumberOfAvailableResearchPoints > 0)
        {
            StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-end turn research available"), NextTurnConfirmation);
            return;
        }

        // HQ points exactly at the cap trigger the warning: 100 normally, 200 with the
        // Bigger_command_centers policy. Any other value, below or above the cap, does not.
        if (PlayerSettings.GetInstance().Policies)
            if ((currPlayer.HighCommandPoints == 100 && !currPlayer.HasActivePolicy(Policies.Type.Bigger_command_centers)) || (currPlayer.HighCommandPoints == 200 && currPlayer.HasActivePolicy(Policies.Type.Bigger_command_centers)))
            {
                StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-end turn HQ points"), NextTurnConfirmation);
                return;
            }

        // Last warning in the chain; it is only reached when the research and HQ-point checks
        // passed.
        if (currPlayer.AreThereUnitsReadyForDeployment())
        {
            StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-end turn units available"), NextTurnConfirmation);
            return;
        }

        NextTurnConfirmation();
    }

    /// <summary>
    /// Ends the turn only after waypoint movement. CR_MoveUnitsWaypoints calls NextTurn(true) when
    /// every move has finished.
    /// </summary>
    private void NextTurnConfirmation()
    {
        StartCoroutine(CR_MoveUnitsWaypoints());
    }

    /// <summary>
    /// Ends the current player's turn and starts the next. With sendRPC true, meaning this client
    /// ended the turn, it first pushes the player state, notifications and an end signal to the
    /// others, whose RPC_EndTurn runs this with false. The part before SetNextPlayerPlaying closes
    /// panels and settles the outgoing player: idle plane fuel, HP resupply, partisans, turn stats.
    /// Everything after it acts on the incoming player: research, notifications, a new day when
    /// that player opens the round, unit upkeep, fog, income, weather penalties and autosave.
    /// Hot-seat games with several humans end on the handover panel.
    /// </summary>
    public void NextTurn(bool sendRPC = true)
    {
        if (sendRPC)
        {
            // Queued before any local change, with the end signal last, so receivers hold the
            // synced player and notifications when they run their own NextTurn(false).
            Execute_RPC("RPC_SyncPlayer", "O", new object[] { currPlayer });
            Execute_RPC("RPC_SyncNotifications", "O", new object[] { GameData.GetInstance().map.Notifications });

            Execute_RPC("RPC_EndTurn", "O", new object[0]);
        }

        // Panels that belong to the outgoing player are closed, so the incoming player starts from
        // the plain map.
        if (UIManager.instance.coreUnitsPanel.activeSelf)
            UIManager.instance.ManageCoreUnitsPanel();

        if (UIManager.instance.objectives_Panel.activeSelf)
            UIManager.instance.objectives_Panel.SetActive(false);

        if (TilesManagerGO.isOpen)
            TilesManagerGO.instance.DisableTilesManagerPanel();

        if (StoreGO.instance && StoreGO.instance.gameObject.activeSelf)
            StoreGO.instance.CloseStorePanel();

        if (ReservePanelGO.instance.reservePanel.activeSelf)
            ReservePanelGO.instance.reservePanel.SetActive(false);

        UIManager.instance.HideTooltip();

        UIManager.instance.ShowHideAllUnits(true);

        MapGO.instance.UnselectUnit();

        // Reset here and again after the unit upkeep; ManageMoneyAndDestroyedTiles recounts it for
        // the incoming player during DoMapFogOfWar.
        MapGO.numberOfCapturedMajorVPByFaction = 0;

        // Idle planes of the outgoing player's country, and unowned planes, lose one autonomy
        // point unless an airport is adjacent. The whole pass is skipped when infinite ammo and
        // fuel is on.
        if (!PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel)
        {
            //Autonomy diminishes every turn for the planes of the current country that did not move
            int mapSizeX = GameData.GetInstance().map.SizeX;
            int mapSizeY = GameData.GetInstance().map.SizeY;
            Tile tile;
            Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;
            for (int x = 0; x < mapSizeX; x++)
            {
                for (int y = 0; y < mapSizeY; y++)
                {
                    tile = tilesTable[x, y];

                    if (tile.AirUnit != null && !tile.AirUnit.HasMoved)
                        //Planes need refuelling, except over airfields or airports
                        if (tile.AirUnit.OwnerPlayer == null || tile.AirUnit.OwnerPlayer.Country == currPlayer.Country)
                        {
                            // A plane already at 0 autonomy loses nothing more.
                            if (!MapGO.IsThereACertainTileAround(tile.tileGO, "Airport") && tile.AirUnit.CurrAutonomy > 0)
                                tile.AirUnit.CurrAutonomy--;

                            // Negative autonomy, however it arose, is raised back to 0.
                            if (tile.AirUnit.CurrAutonomy < 0)
                                tile.AirUnit.CurrAutonomy = 0;
                        }
                }
            }
        }

        // Human players' units with auto-supply are topped up, HP included, while the outgoing
        // player is still current. The second call after the day step resupplies only ammo and
        // fuel for the incoming player.
        if (!currPlayer.IsComputer)
            ManageAutoResupply(true);

        // NumberOfPartisansLost drops by one per turn. SpawnPartisans subtracts 5 per point from
        // the spawn rate, so a capitulation that sets it to 25 takes 125 off the rate at first and
        // 5 less each turn after.
        if (currPlayer.NumberOfPartisansLost > 0)
            currPlayer.NumberOfPartisansLost--;

        // Runs for the player whose turn is ending, since currPlayer has not changed yet.
        SpawnPartisans();

        if (OrderOfBattleGO.instance.OOBPanel.activeSelf)
            OrderOfBattleGO.StartCoroutine(OrderOfBattleGO.CloseOOB());

        // The outgoing player's turn statistics are archived and reset before the turn passes.
        currPlayer.BackupTurnStatsAndReset();
        currPlayer.AddTurnStats();

        StartCoroutine(CR_RotateHourglass());


        // From here on currPlayer is the incoming player, and every step below applies to it.
        SetNextPlayerPlaying();

        // Map drawings are spawned for the new current player.
        DrawingManager.instance.SpawnLinesForPlayer(currPlayer);

        // Research progress is added for the incoming player at the start of its turn.
        DoPlayerResearch();

        // Replaces the on-screen notification buttons with those of the incoming player.
        ManageNotifications();

        //When it's the beginning of a new day
        if (currPlayer.IsPlayingFirst)
        {
            // IsPlayingFirst marks the player who opens each round, so the turn counter, VP
            // capture ages, date, weather, truces, events and policies advance once per round
            // here.
            GameData.GetInstance().map.turnCount++;
            foreach (TileGO t in MapGO.listOfAllVps)
            {
                // The capture age is stored in a byte and stops at 254: at 254, 254 + 1 < 255 is
                // false, so it is left unchanged.
                if (t.tile.NumberOfTurnsSinceVPGotCaptured + 1 < 255)
                    t.tile.NumberOfTurnsSinceVPGotCaptured = (byte)Mathf.Clamp((t.tile.NumberOfTurnsSinceVPGotCaptured + 1), 0, 255);
            }
            // A value of 0 keeps the date fixed for the whole game.
            if (GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn > 0)
                GameData.GetInstance().map.Date = GameData.GetInstance().map.Date.AddDays(GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn);

            // Weather runs after the date has moved, so a winter that depends on the date uses the
            // new day.
            ManageWeather();
            ShowTurnNumberAndDate();
            ProcessTruces();
            // Events run after the date and turn counter have moved, so DATE and TURN_COUNT checks
            // see the new values.
            ProcessEvents();

            // Policies are set up again at each new round when they are enabled.
            if (PlayerSettings.GetInstance().Policies)
                Policies.InitializePolicies();
        }

        //Process reserve production and units on the field
        foreach (Unit unitTamp in currPlayer.ListOfUnits)
        {
            //For reserve units
            if (unitTamp.IsReserve)
            {
                // Unit upkeep for the incoming player. Reserve units count TurnToProduce down by
                // one per turn and stop at 0; fielded units are handled in the branch below.
                if (unitTamp.TurnToProduce - 1 >= 0)
                    unitTamp.TurnToProduce--;
            }

            //For units on field
            else if (!unitTamp.IsReserve)
                if (unitTamp.unitGO != null)
                {
                    // Each fielded unit with a GameObject runs its own per-turn update before the
                    // terrain checks below.
                    unitTamp.NextTurn();

                    // A unit that has been under water for 4 or more turns surfaces.
                    if (unitTamp.NumberOfTurnsUnderWater >= 4)
                        unitTamp.IsSubmerged = false;

                    //Send the unit back to reserve if the tile freezes or thaws under it
                    bool goingBackToReserve = false;

                    // Units whose GameObject has no tile are left out of the freeze and ownership
                    // checks.
                    TileGO unitTileGO = unitTamp.unitGO.tileGO;
                    if (unitTileGO != null)
                    {
                        // Only for non-plane units on tiles that can freeze. In winter an embarked
                        // unit is put ashore onto the ice and a boat goes back to reserve. Out of
                        // winter, a land unit on a thawed tile that is not a bridge or a river
                        // goes back to reserve.
                        if (unitTamp.Type != "Plane")
                            if (unitTileGO.tile.CanFreezeInWinter)
                            {
                                if (GameData.GetInstance().map.IsWinter)
                                {
                                    if (unitTamp.IsOnBoat)
                                    {
                                        // The unit's sprite is refreshed right after disembarking
                                        // so it shows its land form.
                                        unitTamp.EmbarkDisembarkBoat();
                                        unitTamp.unitGO.SetSprite();
                                    }
                                    else if (unitTamp.FilterType == "FilterBoat")
                                        goingBackToReserve = true;
                                }
                                else if (!unitTamp.IsOnBoat && !unitTileGO.tile.Bridge && unitTileGO.tile.enumType != TileTypes.RIVER && unitTamp.FilterType != "FilterBoat")
                                    goingBackToReserve = true;
                            }

                        // Apart from the freeze cases, a non-sea tile is examined in two
                        // situations. One is a unit of a computer-controlled Neutral-faction
                        // player on land with no owner. The other is a unit on land owned by a
                        // different player whose country is not Neutral.
                        if (goingBackToReserve || (unitTamp.unitGO.tileGO.tile.enumType != TileTypes.SEA && (unitTamp.unitGO.tileGO.tile.terrainOwner != null || unitTamp.OwnerPlayer.Faction == "Neutral") && (unitTamp.unitGO.tileGO.tile.terrainOwner != null || unitTamp.OwnerPlayer.Faction != "Neutral" || unitTamp.OwnerPlayer.IsComputer) && (unitTamp.unitGO.tileGO.tile.terrainOwner == null || (unitTamp.unitGO.tileGO.tile.terrainOwner.Name != unitTamp.OwnerPlayer.Name && unitTamp.unitGO.tileGO.tile.terrainOwner.Country != "Neutral"))))
                        {
                            // The first situation always sends the unit to reserve. The second
                            // does so only when the land's owner is neither allied with nor at war
                            // with the unit's owner.
                            if (unitTamp.OwnerPlayer.IsComputer && unitTamp.OwnerPlayer.Faction == "Neutral" && unitTileGO.tile.terrainOwner == null)
                                goingBackToReserve = true;
                            else if (unitTileGO.tile.terrainOwner != null && !unitTileGO.tile.terrainOwner.IsAlliedWith(unitTamp.OwnerPlayer) && !unitTileGO.tile.terrainOwner.IsAtWarWith(unitTamp.OwnerPlayer))
                                goingBackToReserve = true;

                            // TurnToProduce 2 means the reserve countdown above needs two of this
                            // player's turns before the unit can be deployed again.
                            if (goingBackToReserve)
                            {
                                unitTamp.IsReserve = true;
                                unitTamp.TurnToProduce = 2;

                                // Only the tile slot of the unit's own layer, air or ground, is
                                // cleared, so a unit sharing the tile on the other layer stays.
                                if (unitTamp.Type == "Plane")
                                {
                                    unitTamp.unitGO.tileGO.airUnitGO = null;
                                    unitTamp.unitGO.tileGO.tile.AirUnit = null;
                                }
                                else
                                {
                                    unitTamp.unitGO.tileGO.groundUnitGO = null;
                                    unitTamp.unitGO.tileGO.tile.GroundUnit = null;
                                }

                                // The scene object goes last, after every tile reference to it has
                                // been cleared.
                                Destroy(unitTamp.unitGO.gameObject);
                            }
                        }
                    }
                }
        }

        UIManager.instance.ShowPreviousTurnSummary(false);

        // Reset right before DoMapFogOfWar, which refills both the VP list and the major-VP count
        // for the incoming player through ManageMoneyAndDestroyedTiles.
        MapGO.numberOfCapturedMajorVPByFaction = 0;
        MapGO.listOfCurrentPlayerVPs = new List<TileGO>();

        // Radar and sonar markers are rebuilt for each player, so the previous player's markers
        // are cleared first.
        ResetRadarSpottings();

        // Besides rebuilding the fog, this also pays the incoming player's income and updates its
        // VPs.
        DoMapFogOfWar();

        // Bad-weather penalties for the incoming player's fielded units. Autonomy drops by one
        // except on a victory point, and for planes and boats also except next to an airport or
        // harbour. Non-infantry units lose one movement point. Morale drops by 5 for every unit
        // except elite units whose level is not 1.
        if (isRaining)
        {
            foreach (Unit _unity in currPlayer.ListOfUnits)
            {
                if (!_unity.IsReserve)
                {
                    //Lose autonomy when it's raining/snowing
                    if (_unity.CurrAutonomy > 0 && _unity.unitGO != null && _unity.unitGO.tileGO != null && !_unity.unitGO.tileGO.tile.IsVictoryPoint)
                    {
                        // Units at 0 autonomy, without a GameObject or without a tile lose no
                        // autonomy.
                        if (_unity.Type == "Plane")
                        {
                            if (!MapGO.IsThereACertainTileAround(_unity.unitGO.tileGO, "Airport"))
                                _unity.CurrAutonomy--;
                        }
                        else if (_unity.Type == "Boat")
                        {
                            if (!MapGO.IsThereACertainTileAround(_unity.unitGO.tileGO, "Harbour"))
                                _unity.CurrAutonomy--;
                        }
                        else
                            _unity.CurrAutonomy--;
                    }

                    //Roads doesnt allow movement when it's raining/snowing, except for infantry
                    if (_unity.CurrMP > 0 && _unity.FilterType != "FilterInfantry")
                        _unity.CurrMP--;

                    //Lose morale when it's raining/snowing
                    if (!_unity.IsEliteUnit || _unity.Lvl == 1)
                        _unity.AddMorale(-5);
                }
            }
        }

        // Second resupply, after income and the weather penalties; this one skips HP.
        if (!currPlayer.IsComputer)
            ManageAutoResupply(false);

        // Once per round the stopwatch time is added to timePlayed and the stopwatch restarts.
        if (currPlayer.IsPlayingFirst)
        {
            GameData.GetInstance().map.timePlayed += MapGO.timeElapsedSinceGameStarted.ElapsedMilliseconds;
            MapGO.timeElapsedSinceGameStarted.Restart();

            // Autosave when both the count and the frequency are above 0 and turnCount is a
            // multiple of the frequency; a frequency of 5 saves on turns 5, 10, 15 and so on.
            // Realtime multiplayer uses its own name, other online games never autosave, and local
            // games use the plain autosave name.
            if (PlayerSettings.GetInstance().AutosavesAmount > 0 && PlayerSettings.GetInstance().AutosavesFrequency > 0 && GameData.GetInstance().map.turnCount % PlayerSettings.GetInstance().AutosavesFrequency == 0)
            {
                if (StaticClass.IsRealtimeMultiplayer())
                    GameData.GetInstance().SaveToSavesFolder(LocalizationManager.Translate("txt-autosave multiplayer") + " " + PlayerSettings.GetInstance().GetNextAutosaveNumber());
                else if (!GameData.GetInstance().map.IsOnlineGame)
                    GameData.GetInstance().SaveToSavesFolder(LocalizationManager.Translate("txt-autosave") + " " + PlayerSettings.GetInstance().GetNextAutosaveNumber());
            }

            // Cleared at the first round boundary. From then on every human turn in a hot-seat
            // game shows the handover panel; before it, the human whose save was loaded gets no
            // panel.
            MapGO.onSaveLoadedHumanPlayer = null;
        }

        // The money, income and manpower display refreshes after income and upkeep have changed
        // them.
        UIManager.instance.RefreshMoneyAmountUI();
        UIManager.instance.RefreshIncomePerTurnUI();
        UIManager.instance.RefreshManpower();

        //Checks if it's the endof the scenario, where there is benefits to give. Also decides if the scenario has been lost or won
        MapGO.CheckIfEndOfScenario();

        SteamManager.SetRichPresenceStatus(SteamStatuses.DEFAULT);
        // Refreshes the deploy notification for the incoming player's reserve.
        ReservePanelGO.instance.CheckNotificationForUnitsWeCanDeploy();

        // Campaigns end here, with no handover panel.
        if (GameData.GetInstance().map.IsCampaign)
            return;

        // Hot-seat handover applies when more than one human plays and this client is not in a
        // Photon room.
        List<Player> humanPlayers = new List<Player>();

        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            if (!player.IsComputer)
                humanPlayers.Add(player);
        }

        if (humanPlayers.Count > 1 && !PhotonNetwork.InRoom)
        {
            // Shown only on a human turn, and never for the human whose save was just loaded.
            if (!currPlayer.IsComputer && currPlayer != MapGO.onSaveLoadedHumanPlayer)
            {
                // endOfTurnPanelOpen stays true until CloseEndTurnPanel accepts the password.
                GameData.GetInstance().endOfTurnPanelOpen = true;
                UIManager.EndTurnMultiplayer();
                ShowHumanEndTurnPanel();

                // Online games hide the start-turn button. Offline play-by-email saves a file
                // named after the country and turn and asks the operating system to open the saves
                // folder.
                if (GameData.GetInstance().map.IsOnlineGame)
                {
                    startmyturn_button.SetActive(false);
                }
                else if (GameData.GetInstance().offlinePBEM)
                {
                    GameData.GetInstance().SaveToSavesFolder(currPlayer.Country + "_" + GameData.GetInstance().map.turnCount);

                    System.Diagnostics.Process.Start(Application.persistentDataPath + "/Saves");
                }
            }
        }
    }

    /// <summary>
    /// Spends the current player's money resupplying fielded units that have AutoSupplies set, most
    /// expensive first by Cost, and returns as soon as money is 0 or less. The supply route is
    /// computed before buying. p_endOfTurn adds an HP repair in front of the ammo and fuel top-up.
    /// </summary>
    private void ManageAutoResupply(bool p_endOfTurn)
    {
        // ToList sorts once up front. A player with 0 money leaves at the first check without
        // touching any unit.
        foreach (Unit unit in currPlayer.ListOfUnits.OrderByDescending(x => x.Cost).ToList())
        {
            if (currPlayer.MoneyAmount <= 0) return;
            if (!unit.IsReserve && unit.AutoSupplies && unit.unitGO != null)
            {
                // Money is remembered so the unit panels refresh only when something was actually
                // bought.
                int mem = currPlayer.MoneyAmount;

                unit.unitGO.CalculateSupplyRoute(false);
                if (p_endOfTurn)
                    unit.ResupplyHP();
                unit.ResupplyAmmoAndFuel();

                //Only update when needed for better performance
                if (currPlayer.MoneyAmount != mem)
                    unit.unitGO.UpdateAllUnitsInfo();
            }
        }
    }

    /// <summary>
    /// Blocks other UI through isUIOpen and shows the handover panel with the incoming player's
    /// localized country and flag. The password field is emptied without firing its change events.
    /// It is hidden in online games, where CloseEndTurnPanel does not check it either.
    /// </summary>
    public void ShowHumanEndTurnPanel()
    {
        UIManager.isUIOpen = true;

        endTurn_Panel.SetActive(true);
        password_inputfield.SetTextWithoutNotify(string.Empty);
        nextHumanPlayer_text.text = LocalizationManager.Translate("txt-next human player playing") + StaticClass.GetLocalizedCountry(currPlayer.Country);
        nextHumanPlayer_image.sprite = StaticClass.GetFlagSprite(currPlayer.Country);

        password_inputfield.gameObject.SetActive(!GameData.GetInstance().map.IsOnlineGame);
    }

    /// <summary>
    /// Before the turn ends, walks the current player's units and sends each eligible one along its
    /// waypoints, waiting for each move to finish before starting the next. Quick movement is
    /// forced on for the run and restored afterwards, and NextTurn(true) is called at the end.
    /// </summary>
    IEnumerator CR_MoveUnitsWaypoints()
    {
        // The player's own setting is saved so it can be put back after the forced quick movement.
        bool quickMovementBackup = PlayerSettings.GetInstance().IsQuickMovement;
        PlayerSettings.GetInstance().IsQuickMovement = true;

        //Move units with waypoints on
        for (int i = 0; i < currPlayer.ListOfUnits.Count; i++)
        {
            // Eligible means action points left, fewer than 2 moves this turn, movement points
            // left and a non-empty waypoint list. Among those, a recon unit is skipped only when
            // it has already moved and is on a boat.
            if (currPlayer.ListOfUnits[i].ActionPoints > 0 && currPlayer.ListOfUnits[i].NumberOfTimesTheUnitMoved < 2 && currPlayer.ListOfUnits[i].CurrMP != 0 && currPlayer.ListOfUnits[i].Waypoints != null && currPlayer.ListOfUnits[i].Waypoints.Count != 0)
                if (!currPlayer.ListOfUnits[i].IsRecon || !currPlayer.ListOfUnits[i].HasMoved || !currPlayer.ListOfUnits[i].IsOnBoat)
                {
                    if (currPlayer.ListOfUnits[i].unitGO)
                    {
                        UnitGO unitGO = currPlayer.ListOfUnits[i].unitGO;
                        unitGO.MoveToWayPoint();

                        // The coroutine waits frame by frame while the unit is moving, so units
                        // move one at a time.
                        while (unitGO.isMoving == true)
                            yield return null;

                        // A unit killed on its way (a minefield, winter damage) has left the list.
                        if (!currPlayer.ListOfUnits.Contains(unitGO.unit))
                            i--;
                    }
                }
        }

        // Restored before NextTurn, so the next player's moves use the player's own setting.
        PlayerSettings.GetInstance().IsQuickMovement = quickMovementBackup;

        NextTurn(true);
    }

    /// <summary>
    /// Adds research progress for each unit the current player is researching. CurrentUnitsResearch
    /// maps unit names to progress, and reaching 1 completes the unit. The loop runs backwards
    /// because completed entries are removed during it. The notification badge is refreshed whether
    /// or not the tech tree is on.
    /// </summary>
    void DoPlayerResearch()
    {
        if (PlayerSettings.GetInstance().TechTree)
        {
            //For all current units being researched
            for (int x = currPlayer.CurrentUnitsResearch.Count - 1; x >= 0; x--)
            {
                // The unit's definition is looked up by name among the current country's units;
                // names with no match get no progress this turn.
                Unit unit = null;

                //We look for the unit in question in the existing dictionary
                foreach (Unit unitMem in MapGO.instance.listOfAllUnits)
                {
                    if (unitMem.Country == currPlayer.Country)
                    {
                        if (unitMem.Name == currPlayer.CurrentUnitsResearch.ElementAt(x).Key)
                        {
                            unit = unitMem;
                            break;
                        }
                    }
                }

                if (unit != null)
                {
                    // The rate starts at 0.2 per turn, five turns from zero to done if nothing
                    // changes it.
                    float baseRate = 0.2f;
                    float rateMultiplier = 0f;

                    //We check if the unit is outdated and increase the research needed based on how outdated the unit is
                    int numberOfMonthsDiff = StaticClass.GetMonthDifference(new DateTime((int)unit.ProductionYear, (int)unit.ProductionMonth, 1), GameData.GetInstance().map.Date);

                    // For a positive month difference, the three lines below reduce to rate = 0.2
                    // × curve(min(months / 72, 1)). For 36 months, changeRate is 0.5; if the curve
                    // gives 0.5 there, the rate is 0.1 and research takes ten turns.
                    if (numberOfMonthsDiff > 0)
                    {
                        int numberOfMonthThatIsCalledObsolete = 72;
                        float changeRate = Mathf.Clamp01((float)((float)numberOfMonthsDiff / (float)numberOfMonthThatIsCalledObsolete));
                        float rateMod = researchRate.Evaluate(changeRate);
                        rateMultiplier = baseRate * rateMod;
                        rateMultiplier = baseRate - rateMultiplier;
                        rateMultiplier *= -1;
                    }
                    else if (numberOfMonthsDiff < 0)
                    {
                        // For a negative difference the rate rises by a hundredth per month: 12
                        // months gives 0.2 + 0.12 = 0.32.
                        rateMultiplier = Mathf.Abs(numberOfMonthsDiff / 100f);
                    }

                    float rate = baseRate + rateMultiplier;

                    // Clamped to at most 1 and to 0.001 when it reaches zero or below, so progress
                    // never stalls or goes back.
                    if (rate > 1f)
                        rate = 1f;
                    else if (rate <= 0f)
                        rate = 0.001f;


                    //Some patch fixes to make it impossible to have an instant research
                    if (unit.FilterType == "FilterBoat")
                        rate /= 2f;
                    // Boats and prototypes each halve the rate, so a boat prototype researches at
                    // a quarter.
                    if (unit.IsPrototype)
                        rate /= 2f;
                    // Only the first mobilization policy that matches applies, taking 5, 10, 15 or
                    // 25% off.
                    if (currPlayer.HasActivePolicy(Policies.Type.Early_mobilization))
                        rate -= rate * 0.05f;
                    else if (currPlayer.HasActivePolicy(Policies.Type.Partial_mobilization))
                        rate -= rate * 0.1f;
                    else if (currPlayer.HasActivePolicy(Policies.Type.War_economy))
                        rate -= rate * 0.15f;
                    else if (currPlayer.HasActivePolicy(Policies.Type.Total_mobilization))
                        rate -= rate * 0.25f;

                    // Better scientists then add 30%. A 0.2 boat prototype under
                    // Total_mobilization gives 0.05, then 0.0375, then 0.04875 per turn.
                    if (currPlayer.HasActivePolicy(Policies.Type.Better_scientists))
                        rate += rate * 0.3f;

                    currPlayer.CurrentUnitsResearch[unit.Name] += rate;

                    // Completion adds the name to the researched list and one research point, then
                    // removes the in-progress entry.
                    if (currPlayer.CurrentUnitsResearch[unit.Name] >= 1f)
                    {
                        if (!currPlayer.ListOfUnitsResearched.Contains(unit.Name))
                        {
                            currPlayer.ListOfUnitsResearched.Add(unit.Name);
                            currPlayer.NumberOfAvailableResearchPoints++;

                            Notification notif = new Notification(NotificationTypes.RESEARCH_COMPLETE, currPlayer.Name, 0, 0, unit.Name);
                            notif.UnitResearchedFilterType = unit.FilterType;

                            currPlayer.CurrentUnitsResearch.Remove(unit.Name);

                            // The platform achievement is only unlocked for human players outside
                            // realtime multiplayer.
                            if (!currPlayer.IsComputer && !StaticClass.IsRealtimeMultiplayer())
                                SteamManager.UnlockAchievement("Complete first research");
                        }
                    }
                }
            }
        }

        UIManager.instance.RefreshTechTreeNotification();
    }

    /// <summary>
    /// Once per round each player's truce counters drop by 1, and a counter at or below 0 ends the
    /// truce through RemoveTruceWith. The partner is found by name, and truces with names that
    /// match no player are left in place.
    /// </summary>
    private void ProcessTruces()
    {
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            // An index loop with ElementAt is used instead of foreach over the dictionary, since
            // its values are written inside the loop.
            for (int i = 0; i < player.Truces.Keys.Count; i++)
            {
                string playerName = player.Truces.ElementAt(i).Key;
                player.Truces[playerName]--;
                if (player.Truces[playerName] <= 0)
                {
                    if (GameData.GetInstance().FindPlayerByName(playerName, out Player otherPlayer))
                        player.RemoveTruceWith(otherPlayer, false);
                }
            }
        }
    }
    /// <summary>
    /// Runs once per round on the master client only, when in realtime multiplayer. It removes
    /// fully processed events and runs ProcessSingleEvent for DATE and TURN_COUNT events that are
    /// due. Afterwards the event list and the notifications are broadcast so other clients hold the
    /// same state.
    /// </summary>
    private void ProcessEvents()
    {
        if (StaticClass.IsRealtimeMultiplayer() && !PhotonNetwork.IsMasterClient)
            return;

        // Events are collected and removed after the loop, because the list cannot change while
        // foreach walks it.
        List<Event> eventsToRemove = new List<Event>();

        foreach (Event evt in GameData.GetInstance().map.Events)
        {
            if (evt.FullyProcessed())
            {
                eventsToRemove.Add(evt);
                continue;
            }

            // Only date and turn-count events are considered here; every other check type is
            // skipped by this method.
            if (evt.CheckType != CheckTypes.DATE && evt.CheckType != CheckTypes.TURN_COUNT)
                continue;
            if (evt.HistoricalFocusOnly && !PlayerSettings.GetInstance().ISHistoricalFocus)
                continue;
            // A TURN_COUNT event is due from CheckTurnCount onward, and a DATE event from
            // CheckDate onward.
            if (evt.CheckType == CheckTypes.TURN_COUNT && GameData.GetInstance().map.turnCount < evt.CheckTurnCount)
                continue;
            if (evt.CheckType == CheckTypes.DATE && GameData.GetInstance().map.Date < evt.CheckDate)
                continue;

            ProcessSingleEvent(evt);
            // An event that used its last execution in this call is removed in the same pass.
            if (evt.FullyProcessed())
                eventsToRemove.Add(evt);
        }

        foreach (Event evt in eventsToRemove)
        {
            // Removal matches by ID and stops at the first match, so only one list entry per
            // collected event is removed.
            for (int i = 0; i < GameData.GetInstance().map.Events.Count; i++)
            {
                if (GameData.GetInstance().map.Events[i].ID == evt.ID)
                {
                    GameData.GetInstance().map.Events.RemoveAt(i);
                    break;
                }
            }
        }

        //Every turn, we broadcast events that have been processed
        Execute_RPC("RPC_SyncEvents", "O", new object[] { GameData.GetInstance().map.Events });
        Execute_RPC("RPC_SyncNotifications", "O", new object[] { GameData.GetInstance().map.Notifications });
    }

    /// <summary>
    /// Applies one event's actions when its conditions hold. It returns early on non-master clients
    /// in realtime multiplayer, for historical-focus events when that mode is off, for date or turn
    /// events not yet due and before DontCheckBeforeTurnCount. Then it spends one execution and
    /// rolls the chance. An action already processed is skipped once no executions remain;
    /// otherwise it is reset and run by type, and most types mark it processed on success. After
    /// each action, NextAction resets it again while executions remain. eventData carries the
    /// capturing and losing players when a caller already has them.
    /// </summary>
    public void ProcessSingleEvent(Event p_event, EventData eventData = null)
    {
        if (StaticClass.IsRealtimeMultiplayer() && !PhotonNetwork.IsMasterClient)
            return;

        if (p_event.HistoricalFocusOnly && !PlayerSettings.GetInstance().ISHistoricalFocus)
            return;

        if (p_event.CheckType == CheckTypes.TURN_COUNT && GameData.GetInstance().map.turnCount < p_event.CheckTurnCount)
            return;

        if (p_event.CheckType == CheckTypes.DATE && GameData.GetInstance().map.Date < p_event.CheckDate)
            return;

        if (p_event.DontCheckBeforeTurnCount > GameData.GetInstance().map.turnCount)
            return;

        // The execution is counted before the chance roll, so a failed roll still uses one up.
        p_event.RemoveExecution();

        // Chance 100 skips the roll and 0 never fires. Otherwise rng is 0..100 inclusive, 0 always
        // fails, and the event fires when 100 - rng <= Chance. For Chance 30 that means rng
        // 70..100, 31 of 101 values or about 30.7%.
        if (p_event.Chance != 100)
        {
            if (p_event.Chance == 0)
                return;

            int rng = UnityEngine.Random.Range(0, 101);

            if (rng == 0)
                return;

            if (100 - rng > p_event.Chance)
                return;
        }

        //Event has conditions on what country can have this resolve.
        if (GameData.GetInstance().FindPlayerByCountry(p_event.MasterPlayer, out Player masterPlayer))
        {
            // When a player holds the event's MasterPlayer country, human-only events are dropped
            // for computer players and AI-only events for human ones.
            if (p_event.HumansOnly && masterPlayer.IsComputer)
                return;
            if (p_event.AIonly && !masterPlayer.IsComputer)
                return;
        }

        foreach (EventAction eventAction in p_event.EventActions)
        {
            // A processed action only runs again while the event has executions left; then it is
            // reset first.
            if (eventAction.Processed)
            {
                if (p_event.ExecutionsLeft <= 0)
                    continue;

                eventAction.ResetProcess();
            }

            // Per-action filter on TargetPlayerName1 for AI-only and human-only events. An action
            // whose target is not found passes the filter.
            if (p_event.AIonly)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player playerAI) && !playerAI.IsComputer)
                    continue;
            }
            else if (p_event.HumansOnly && GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player playerHuman) && playerHuman.IsComputer)
                continue;

            //Show message
            if (eventAction.Type == ActionTypes.SHOW_MESSAGE)
            {
                // Shown when no player has the target name or the target is the current player.
                // For any other player the action stays unprocessed and can fire on a later call.
                if (!GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player _) || eventAction.TargetPlayerName1 == currPlayer.Name)
                {
                    UIManager.instance.ShowEventMessageWindow(eventAction.MessageText);
                    eventAction.Process();
                }
            }
            //Add money
            else if (eventAction.Type == ActionTypes.ADD_MONEY)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player))
                {
                    // Date and turn-count events queue the money in EventMoneyToProcess, which
                    // ManageMoneyAndDestroyedTiles pays with the next income. Other events add it
                    // at once.
                    if (p_event.CheckType == CheckTypes.TURN_COUNT || p_event.CheckType == CheckTypes.DATE)
                        player.EventMoneyToProcess += eventAction.MoneyAmount;
                    else
                        player.AddMoney(eventAction.MoneyAmount);
                    eventAction.Process();
                }
            }
            //Add HQ points
            else if (eventAction.Type == ActionTypes.ADD_HQ_POINTS)
            {
                // HQ points are added through the player's AddHQPoints, the same path turn income
                // uses.
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player))
                {
                    player.AddHQPoints(eventAction.HQPointsAmount);
                    eventAction.Process();
                }
            }
            //Add fixed income amount
            else if (eventAction.Type == ActionTypes.ADD_FIXED_INCOME)
            {
                // ADD_FIXED_INCOME adds to the current fixed income, while SET_FIXED_INCOME below
                // replaces it.
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player))
                {
                    player.FixedIncome += eventAction.MoneyAmount;
                    eventAction.Process();
                }
            }
            //Set fixed income amount
            else if (eventAction.Type == ActionTypes.SET_FIXED_INCOME)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player))
                {
                    player.FixedIncome = eventAction.MoneyAmount;
                    eventAction.Process();
                }
            }
            //Set fixed income amount percent
            else if (eventAction.Type == ActionTypes.SET_FIXED_INCOME_PERCENT)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player))
                {
                    // A percentage of the current fixed income, truncated: MoneyAmount 50 with
                    // FixedIncome 200 gives 100, and 33 with 10 gives 3.
                    player.FixedIncome = (int)(player.FixedIncome * (eventAction.MoneyAmount / 100f));
                    eventAction.Process();
                }
            }
            //Set fixed income from base income percent
            else if (eventAction.Type == ActionTypes.SET_FIXED_INCOME_FROM_BASE_INCOME_PERCENT)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player))
                {
                    // baseIncome is recalculated first, fixed income is taken out of it, and the
                    // percentage is applied. Base 500 with fixed 100 and MoneyAmount 25 gives (500
                    // - 100) × 0.25 = 100. A second calculation brings the new fixed income into
                    // the total.
                    player.CalculateTurnIncome();
                    int baseIncome = player.baseIncome;
                    if (player.FixedIncome != 0)
                        baseIncome -= player.FixedIncome;
                    player.FixedIncome = (int)(baseIncome * (eventAction.MoneyAmount / 100f));
                    player.CalculateTurnIncome();
                    eventAction.Process();
                }
            }
            //Reset income to 0
            else if (eventAction.Type == ActionTypes.RESET_INCOME)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player))
                {
                    // For queued events, this turn's income is subtracted from the pending event
                    // money, so the next payout nets to about zero: income 300 leaves −300
                    // pending, and 300 + (−300) = 0.
                    if (p_event.CheckType == CheckTypes.TURN_COUNT || p_event.CheckType == CheckTypes.DATE)
                        player.EventMoneyToProcess -= player.CalculateTurnIncome();
                    // Money already held is emptied as well; realtime multiplayer goes through
                    // RemoveMoney, other modes set it straight to 0.
                    if (_isRealtimeMultiplayer)
                        player.RemoveMoney(player.MoneyAmount);
                    else
                        player.MoneyAmount = 0;
                    eventAction.Process();
                }
            }
            //Set tile
            else if (eventAction.Type == ActionTypes.SET_TILE)
            {
                // SET_TILE builds a temporary tile carrying only the new name and season and
                // reloads the real tile's properties from the original definition for that pair.
                if (GameData.GetInstance().map.FindTile(eventAction.PosX, eventAction.PosY, out Tile tile))
                {
                    Tile newTile = new Tile();
                    newTile.Name = eventAction.TileName;
                    newTile.Season = eventAction.TileSeason;

                    // A summer request is turned into winter when the tile is currently winter, or
                    // when winter with snow is on and the tile's season can change, so the event
                    // does not undo the season.
                    if (newTile.Season == "Summer")
                    {
                        if (tile.Season == "Winter" || (GameData.GetInstance().map.IsWinter && GameData.GetInstance().map.AllowSnowInWinter && !tile.SeasonNeverChanges))
                        {
                            newTile.Season = "Winter";
                            newTile.enumSeason = TileSeason.WINTER;
                        }
                    }

                    // The name is written first so UpdateTileProperties and the sprite refresh
                    // work from the new tile type.
                    tile.Name = newTile.Name;
                    StaticClass.UpdateTileProperties(tile, StaticClass.GetOriginalTile(newTile));

                    tile.SetRuntimeOptimizations();
                    tile.tileGO.SetSprite();
                    eventAction.Process();

                    // Other clients apply the same tile through RPC_SyncTile.
                    Execute_RPC("RPC_SyncTile", "O", new object[] { tile, tile.PosX, tile.PosY });
                }
            }
            //AddPlayer
            else if (eventAction.Type == ActionTypes.ADD_PLAYER)
            {
                // ADD_PLAYER always creates a computer-controlled player, inserted at PlayerIndex
                // in the turn order.
                Player newPlayer = AddPlayer(eventAction.TargetCountryName, eventAction.TargetFactionName, true, eventAction.PlayerIndex);
                if (!string.IsNullOrEmpty(eventAction.TargetIdeology))
                    newPlayer.Ideology = eventAction.TargetIdeology;

                // The new player is sent whole to the other clients.
                Execute_RPC("RPC_AddPlayer", "O", new object[] { newPlayer });
            }
            //RemovePlayer
            else if (eventAction.Type == ActionTypes.REMOVE_PLAYER)
            {
                // Removes the first player whose name matches, and tells the other clients by
                // name.
                for (byte i = 0; i < GameData.GetInstance().listOfPlayers.Count; i++)
                    if (GameData.GetInstance().listOfPlayers[i].Name == eventAction.TargetPlayerName1)
                    {
                        GameData.GetInstance().listOfPlayers.RemoveAt(i);
                        Execute_RPC("RPC_RemovePlayer", "O", new object[] { eventAction.TargetPlayerName1 });
                        break;
                    }
            }
            //DeclareWar
            else if (eventAction.Type == ActionTypes.DECLARE_WAR)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player playerLosing))
                {
                    if (playerLosing.IsComputer || (!playerLosing.IsComputer && p_event.ForceHumanApplyEvent))
                    {
                        if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player playerDeclaring))
                        {
                            if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName2, out Player playerTargeted))
                            {
                                UIManager.ShowRelationshipChangeMessage(playerDeclaring.Country, playerTargeted.Country, LocalizationManager.Translate("relationship-war declaration"));
                                // A Neutral target is pulled into a faction. It joins the opposite
                                // side when the declarer is Axis or Allies; otherwise it follows
                                // its own ideology: Fascism → Axis, Democracy or Neutral → Allies,
                                // Communism → Communists. Any other ideology leaves it Neutral.
                                if (playerTargeted.Faction == "Neutral")
                                {
                                    if (playerDeclaring.Faction == "Axis")
                                        playerTargeted.Faction = "Allies";
                                    else if (playerDeclaring.Faction == "Allies")
                                        playerTargeted.Faction = "Axis";
                                    else if (playerTargeted.Ideology == "Fascism")
                                        playerTargeted.Faction = "Axis";
                                    else if (playerTargeted.Ideology == "Democracy" || playerTargeted.Ideology == "Neutral")
                                        playerTargeted.Faction = "Allies";
                                    else if (playerTargeted.Ideology == "Communism")
                                        playerTargeted.Faction = "Communists";
                                }

                                // The war is recorded on the declarer's side through AddWarWith.
                                playerDeclaring.AddWarWith(playerTargeted, true);
                                eventAction.Process();

                                // After any relationship change the detections are cleared and the
                                // fog is rebuilt in the same order, since who counts as an enemy
                                // or ally changes what is visible.
                                MapGO.radarDetections = new HashSet<TileGO>();
                                MapGO.sonarDetections = new HashSet<TileGO>();
                                MapGO.PlaceFogOfWarEverywhere();
                                MapGO.RemoveFogOfWarAroundVictoryPoint();
                                MapGO.RemoveFogOfWarAroundUnits();
                                MapGO.RemoveBordersFOW();

                                // Other clients show the same window and rebuild their fog in
                                // RPC_ShowRelationshipWindow.
                                Execute_RPC("RPC_ShowRelationshipWindow", "O", new object[] { playerDeclaring.Country, playerTargeted.Country, LocalizationManager.Translate("relationship-war declaration") });
                            }
                        }
                    }
                }
            }
            //MakePeace
            else if (eventAction.Type == ActionTypes.MAKE_PEACE)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player playerLosing))
                {
                    // Both players must exist, and the first must be a computer player unless
                    // ForceHumanApplyEvent is set.
                    if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName2, out Player playerPeace) && (playerLosing.IsComputer || (!playerLosing.IsComputer && p_event.ForceHumanApplyEvent)))
                    {

                        playerLosing.RemoveWarWith(playerPeace, true);
                        eventAction.Process();
                        UIManager.ShowRelationshipChangeMessage(playerLosing.Country, playerPeace.Country, LocalizationManager.Translate("relationship-made peace"));

                        Execute_RPC("RPC_ShowRelationshipWindow", "O", new object[] { playerLosing.Country, playerPeace.Country, LocalizationManager.Translate("relationship-made peace") });
                    }
                }
            }
            //MakeFactionPeace
            else if (eventAction.Type == ActionTypes.MAKE_PEACE_FACTION)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player playerLosing))
                {
                    if (playerLosing.IsComputer || (!playerLosing.IsComputer && p_event.ForceHumanApplyEvent))
                    {
                        // Peace is made with every player of TargetFactionName, and the action is
                        // marked processed even when none is found.
                        foreach (Player player in GameData.GetInstance().listOfPlayers)
                        {
                            if (player.Faction == eventAction.TargetFactionName)
                            {
                                playerLosing.RemoveWarWith(player, true);
                                UIManager.ShowRelationshipChangeMessage(playerLosing.Country, player.Country, LocalizationManager.Translate("relationship-made peace"));

                                Execute_RPC("RPC_ShowRelationshipWindow", "O", new object[] { playerLosing.Country, player.Country, LocalizationManager.Translate("relationship-made peace") });
                            }
                        }
                        eventAction.Process();
                    }
                }
            }
            //MakeAlliance
            else if (eventAction.Type == ActionTypes.MAKE_ALLIANCE)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player1))
                {
                    // Same rule as peace: the first player must be computer-controlled unless the
                    // event forces it on humans.
                    if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName2, out Player player2) && (player1.IsComputer || (!player1.IsComputer && p_event.ForceHumanApplyEvent)))
                    {
                        // The alliance is recorded through AddAllianceWith on the first player's
                        // side.
                        player1.AddAllianceWith(player2, true);
                        eventAction.Process();

                        //Reset Fog of war
                        MapGO.radarDetections = new HashSet<TileGO>();
                        MapGO.sonarDetections = new HashSet<TileGO>();
                        MapGO.PlaceFogOfWarEverywhere();
                        MapGO.RemoveFogOfWarAroundVictoryPoint();
                        MapGO.RemoveFogOfWarAroundUnits();
                        MapGO.RemoveBordersFOW();

                        UIManager.ShowRelationshipChangeMessage(player1.Country, player2.Country, LocalizationManager.Translate("relationship-made alliance"));
                        Execute_RPC("RPC_ShowRelationshipWindow", "O", new object[] { player1.Country, player2.Country, LocalizationManager.Translate("relationship-made alliance") });
                    }
                }
            }
            //FactionChange
            else if (eventAction.Type == ActionTypes.FACTION_CHANGE)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player))
                {
                    // Leaving through continue skips the NextAction reset, so the action stays
                    // unprocessed for a later call.
                    if (!player.IsComputer && !p_event.ForceHumanApplyEvent)
                        continue;
                    if (player.Faction == eventAction.TargetFactionName)
                        continue;
                    // While the human player is at war with the target on a map that is not
                    // AI-only, skipWarRestriction true marks the action processed and leaves the
                    // faction unchanged.
                    if (!MapGO.IsAIOnly && humanPlayer.IsAtWarWith(player))
                    {
                        bool skipWarRestriction = false;
                        // On official maps this happens for a switch to Winter War or Baltic
                        // States. It also happens for a switch to Neutral unless the human plays
                        // Finland or the target is the Soviet Union, with Nazi Germany against the
                        // Soviet Union suppressed as well. On other maps it happens for any switch
                        // to Neutral.
                        if (GameData.GetInstance().map.IsOfficial)
                        {
                            if (eventAction.TargetFactionName == "Neutral")
                            {
                                if (humanPlayer.Country != "Finland" && player.Country != "Soviet Union")
                                    skipWarRestriction = true;
                                if (humanPlayer.Country == "Nazi Germany" && player.Country == "Soviet Union")
                                    skipWarRestriction = true;
                            }
                            else if (eventAction.TargetFactionName == "Winter War")
                                skipWarRestriction = true;
                            else if (eventAction.TargetFactionName == "Baltic States")
                                skipWarRestriction = true;
                        }
                        else if (eventAction.TargetFactionName == "Neutral")
                            skipWarRestriction = true;

                        if (skipWarRestriction)
                        {
                            eventAction.Process();
                            goto NextAction;
                        }
                    }

                    // The faction change itself; fog and the relationship window follow, as for
                    // war and alliance.
                    player.ChangeFaction(eventAction.TargetFactionName);
                    eventAction.Process();

                    UIManager.ShowRelationshipChangeMessage(player.Country, "", LocalizationManager.Translate("relationship-joined faction") + StaticClass.GetLocalizedFaction(eventAction.TargetFactionName));

                    //Reset Fog of war
                    MapGO.radarDetections = new HashSet<TileGO>();
                    MapGO.sonarDetections = new HashSet<TileGO>();
                    MapGO.PlaceFogOfWarEverywhere();
                    MapGO.RemoveFogOfWarAroundVictoryPoint();
                    MapGO.RemoveFogOfWarAroundUnits();
                    MapGO.RemoveBordersFOW();

                    Execute_RPC("RPC_ShowRelationshipWindow", "O", new object[] { player.Country, "", LocalizationManager.Translate("relationship-joined faction") + eventAction.TargetFactionName });
                }
            }
            //AddUnitToReserve
            else if (eventAction.Type == ActionTypes.ADD_UNIT_RESERVE)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player1))
                {
                    // The unit is either cloned from the template stored on the action or
                    // generated from country and name against the full unit list.
                    Unit newUnit = new Unit();
                    if (eventAction.Unit != null)
                    {
                        newUnit = eventAction.Unit;
                        newUnit = StaticClass.CloneUnit(newUnit, true);
                    }
                    else
                    {
                        newUnit.OwnerName = eventAction.TargetPlayerName1;
                        newUnit.Country = eventAction.UnitCountry;
                        newUnit.Name = eventAction.UnitName;
                        StaticClass.GenerateNewUnit(newUnit, MapGO.instance.listOfAllUnits);
                    }

                    // Units with a purchase limit count against it; at the limit the action is
                    // marked processed and nothing is added. Only in this branch are commanders
                    // made winter-specialized.
                    if (newUnit.MaxPurchaseTime > 0)
                    {
                        if (newUnit.IsCommander)
                            newUnit.IsWinterSpecialized = true;

                        if (newUnit.MaxPurchaseTime > 0)
                        {
                            if (player1.HasReachedMaxPurchaseLimit(newUnit))
                            {
                                eventAction.Process();
                                continue;
                            }
                            else
                            {
                                if (player1.PurchasedUnits.ContainsKey(newUnit.Name))
                                    player1.PurchasedUnits[newUnit.Name]++;
                                else
                                    player1.PurchasedUnits.Add(newUnit.Name, 1);
                            }
                        }
                    }

                    // Levels are reached by adding 1 XP at a time until Lvl reaches UnitLevel.
                    newUnit.IsReserve = true;
                    if (eventAction.UnitLevel > 1)
                    {
                        while (newUnit.Lvl < eventAction.UnitLevel)
                            newUnit.AddXP(1, false, false);
                    }

                    // TurnToProduce 0 makes the reinforcement deployable at once.
                    newUnit.TurnToProduce = 0;
                    player1.AddUnit(newUnit, true);
                    eventAction.Process();

                    // The target player gets a reinforcement notification, its allies another and
                    // its enemies a third, created with the last flag set to true.
                    foreach (Player player in GameData.GetInstance().listOfPlayers)
                    {
                        if (player.Name == eventAction.TargetPlayerName1)
                            new Notification(NotificationTypes.REINFORCEMENTS_PLAYER, player.Name, 0, 0, string.Empty, false);
                        else if (player.IsAlliedWith(newUnit.OwnerPlayer))
                            new Notification(NotificationTypes.REINFORCEMENTS_ALLIES, player.Name, 0, 0, string.Empty, false);
                        else if (player.IsAtWarWith(newUnit.OwnerPlayer))
                            new Notification(NotificationTypes.REINFORCEMENTS_ENEMIES, player.Name, 0, 0, string.Empty, true);
                    }

                    // Refreshes the deploy notification after the reserve has grown.
                    ReservePanelGO.instance.CheckNotificationForUnitsWeCanDeploy();
                }
            }
            //SpawnUnit
            else if (eventAction.Type == ActionTypes.SPAWN_UNIT)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player1))
                {
                    Unit newUnit = new Unit();
                    if (eventAction.Unit != null)
                    {
                        newUnit = eventAction.Unit;
                        newUnit = StaticClass.CloneUnit(newUnit, true);
                    }
                    else
                    {
                        newUnit = new Unit();
                        newUnit.OwnerName = eventAction.TargetPlayerName1;
                        newUnit.Country = eventAction.UnitCountry;
                        newUnit.Name = eventAction.UnitName;
                        StaticClass.GenerateNewUnit(newUnit, MapGO.instance.listOfAllUnits);
                    }

                    if (newUnit.MaxPurchaseTime > 0)
                    {
                        if (newUnit.IsCommander)
                            newUnit.IsWinterSpecialized = true;

                        if (newUnit.MaxPurchaseTime > 0)
                        {
                            if (player1.HasReachedMaxPurchaseLimit(newUnit))
                            {
                                eventAction.Process();
                                continue;
                            }
                            else
                            {
                                if (player1.PurchasedUnits.ContainsKey(newUnit.Name))
                                    player1.PurchasedUnits[newUnit.Name]++;
                                else
                                    player1.PurchasedUnits.Add(newUnit.Name, 1);
                            }
                        }
                    }

                    // Paratroopers are generated again with IsDropable set, and the flag is set
                    // once more afterwards.
                    if (newUnit.IsParatrooper)
                    {
                        newUnit.IsDropable = true;
                        StaticClass.GenerateNewUnit(newUnit, MapGO.instance.listOfAllUnits);
                        newUnit.IsDropable = true;
                    }

                    // Levels are reached the same way as for reserve units, 1 XP at a time.
                    if (eventAction.UnitLevel > 1)
                    {
                        while (newUnit.Lvl < eventAction.UnitLevel)
                            newUnit.AddXP(1, false, false);
                    }

                    // The spawn is abandoned through continue, leaving the action unprocessed,
                    // when the tile's slot for the unit's layer is taken or a boat would spawn off
                    // the sea.
                    if ((newUnit.Type != "Plane" && GameData.GetInstance().map.TilesTable[eventAction.PosX, eventAction.PosY].tileGO.groundUnitGO != null) ||
                        (newUnit.Type == "Plane" && GameData.GetInstance().map.TilesTable[eventAction.PosX, eventAction.PosY].tileGO.airUnitGO != null) ||
                        (newUnit.Type == "Boat" && GameData.GetInstance().map.TilesTable[eventAction.PosX, eventAction.PosY].enumType != TileTypes.SEA))
                        continue;

                    // Spawning uses the reserve path: add the unit, select it, mark the tile
                    // spawnable, then call the tile's SpawnUnit.
                    player1.AddUnit(newUnit, true);
                    ReservePanelGO.selectedUnit = newUnit;
                    MapGO.listOfSpawnableTiles.Add(GameData.GetInstance().map.TilesTable[eventAction.PosX, eventAction.PosY].tileGO);

                    GameData.GetInstance().map.TilesTable[eventAction.PosX, eventAction.PosY].tileGO.SpawnUnit(false, true);
                    eventAction.Process();

                    // The notifications carry the tile's world position, unlike the reserve
                    // variant, which passes 0, 0.
                    Vector2 unitPos = GameData.GetInstance().map.TilesTable[eventAction.PosX, eventAction.PosY].tileGO.transform.position;
                    foreach (Player player in GameData.GetInstance().listOfPlayers)
                    {
                        if (player.Name == eventAction.TargetPlayerName1)
                            new Notification(NotificationTypes.REINFORCEMENTS_PLAYER, player.Name, unitPos.x, unitPos.y, string.Empty, false);
                        else if (player.IsAlliedWith(newUnit.OwnerPlayer))
                            new Notification(NotificationTypes.REINFORCEMENTS_ALLIES, player.Name, unitPos.x, unitPos.y, string.Empty, false);
                        else if (player.IsAtWarWith(newUnit.OwnerPlayer))
                            new Notification(NotificationTypes.REINFORCEMENTS_ENEMIES, player.Name, unitPos.x, unitPos.y, string.Empty, true);
                    }
                }
            }
            //CountryChange
            else if (eventAction.Type == ActionTypes.COUNTRY_CHANGE)
            {
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player player))
                {
                    // The old country is kept for the message. Flags of the player's VPs, the map
                    // borders and the unit sprites are redrawn in the new country's colours.
                    string oldCountry = player.Country;
                    player.Country = eventAction.TargetCountryName;
                    eventAction.Process();
                    new Notification(NotificationTypes.COUNTRY_CHANGED, player.Name, 0, 0, player.Country);
                    UIManager.ShowRelationshipChangeMessage(oldCountry, eventAction.TargetCountryName, LocalizationManager.Translate("notif-country change") + StaticClass.GetLocalizedCountry(eventAction.TargetCountryName));
                    for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                    {
                        for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                        {
                            if (GameData.GetInstance().map.TilesTable[x, y].IsVictoryPoint && GameData.GetInstance().map.TilesTable[x, y].OwnerName == player.Name)
                            {
                                GameData.GetInstance().map.TilesTable[x, y].tileGO.SetVPFlag();
                            }
                        }
                    }
                    MapGO.instance.DrawBordersOnMap();

                    foreach (Unit unit in player.ListOfUnits)
                    {
                        if (unit.unitGO)
                            unit.unitGO.SetSprite();
                    }

                    // Other clients repeat the same redraw in RPC_CountryChange.
                    Execute_RPC("RPC_CountryChange", "O", new object[] { player.Name, player.Country });
                }
            }
            //DestroyTile
            else if (eventAction.Type == ActionTypes.DESTROY_TILE)
            {
                // Scans for the target coordinates; the action is marked processed there whether
                // or not the tile can be destroyed.
                int mapSizeX = GameData.GetInstance().map.SizeX;
                int mapSizeY = GameData.GetInstance().map.SizeY;
                for (int x = 0; x < mapSizeX; x++)
                {
                    for (int y = 0; y < mapSizeY; y++)
                    {
                        if (x == eventAction.PosX && y == eventAction.PosY)
                        {
                            if (GameData.GetInstance().map.TilesTable[x, y].IsDestroyable())
                                GameData.GetInstance().map.TilesTable[x, y].DestroyTile(true);
                            eventAction.Process();
                            goto NextAction;
                        }
                    }
                }
            }
            //Capitulation
            else if (eventAction.Type == ActionTypes.CAPITULATION)
            {
                // Without eventData, as with date or turn triggers, the losing player is
                // TargetPlayerName1 and no capturing player is set.
                bool hasGivenEventData = true;
                if (eventData == null)
                {
                    hasGivenEventData = false;
                    GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player _playerLosing);
                    eventData = new EventData(null, _playerLosing);
                }

                // 25 points of NumberOfPartisansLost hold back partisans for this player over the
                // following turns.
                eventData.playerLosing.NumberOfPartisansLost = 25;
                UIManager.ShowRelationshipChangeMessage(eventData.playerLosing.Country, "", LocalizationManager.Translate("relationship-capitulated"));
                // Only a capitulation without event data sets the loser's country to Neutral.
                if (!hasGivenEventData)
                    eventData.playerLosing.Country = "Neutral";
                Execute_RPC("RPC_SyncPlayer", "O", new object[] { eventData.playerLosing });

                // vpRevertLogic stays true except for the two historical-focus cases below, which
                // skip the VP transfer and unit reset.
                bool vpRevertLogic = true;
                if (PlayerSettings.GetInstance().ISHistoricalFocus)
                {
                    if (eventData.playerLosing.Country == "Italy" && eventData.playerCapturing.Faction == "Allies")
                    {
                        //Italy does not give away all VPs, because they are part of the Salo Republic
                        //But it still capitulates towards their enemies, and it should set things to neutral
                        vpRevertLogic = false;
                        eventData.playerLosing.MoneyAmount = 0;
                        eventData.playerLosing.ChangeFaction(eventData.playerCapturing.Faction);
                    }
                    else if (eventData.playerLosing.Country == "Romania" && eventData.playerCapturing.Faction == "Communists")
                    {
                        //Romania capittulation doesnt do everything when the Soviets capture it, because it can still fight the Germans
                        //Their VPs are revert to neutral ownership, their troops are going to be reinforcements though
                        vpRevertLogic = false;
                        eventData.playerLosing.MoneyAmount = 0;
                        eventData.playerLosing.ChangeFaction(eventData.playerCapturing.Faction);
                    }
                }

                if (vpRevertLogic)
                {
                    int mapSizeX = GameData.GetInstance().map.SizeX;
                    int mapSizeY = GameData.GetInstance().map.SizeY;
                    Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;
                    for (int x = 0; x < mapSizeX; x++)
                    {
                        for (int y = 0; y < mapSizeY; y++)
                        {
                            // Each VP held under TargetPlayerName1 is processed. Without event
                            // data only its capture age and flag are refreshed and the owner
                            // stays; with event data ownership moves by the rules below.
                            if (tilesTable[x, y].IsVictoryPoint && tilesTable[x, y].OwnerName == eventAction.TargetPlayerName1)
                            {
                                if (hasGivenEventData)
                                {
                                    //Make sure we only revert it when the vp is still owned by the original losing country and not any sub countries
                                    if (tilesTable[x, y].OriginalCountryOwner == tilesTable[x, y].ownerPlayer.Country)
                                    {
                                        tilesTable[x, y].OwnerName = eventData.playerCapturing.Name;
                                        tilesTable[x, y].ownerPlayer = eventData.playerCapturing;
                                    }
                                    else
                                    {
                                        // A VP whose owner's country is not its original country
                                        // goes to the player of that original country, unless that
                                        // player is at war with the capturer. If no player has
                                        // that country, the capturer takes it.
                                        if (GameData.GetInstance().FindPlayerByCountry(tilesTable[x, y].OriginalCountryOwner, out Player basePlayer))
                                        {
                                            if (basePlayer.IsAtWarWith(eventData.playerCapturing))
                                            {
                                                tilesTable[x, y].OwnerName = eventData.playerCapturing.Name;
                                                tilesTable[x, y].ownerPlayer = eventData.playerCapturing;
                                            }
                                            else
                                            {
                                                tilesTable[x, y].OwnerName = basePlayer.Name;
                                                tilesTable[x, y].ownerPlayer = basePlayer;
                                            }
                                        }
                                        else
                                        {
                                            tilesTable[x, y].OwnerName = eventData.playerCapturing.Name;
                                            tilesTable[x, y].ownerPlayer = eventData.playerCapturing;
                                        }
                                    }
                                }
                                // The capture age restarts at 0 on every VP processed here.
                                tilesTable[x, y].NumberOfTurnsSinceVPGotCaptured = 0;

                                tilesTable[x, y].tileGO.SetVPFlag();
                                // Each changed VP is sent to the other clients with its
                                // coordinates cast to short, as RPC_SyncTile expects.
                                Execute_RPC("RPC_SyncTile", "O", new object[] { tilesTable[x, y], (short)x, (short)y });
                            }
                        }
                    }

                    if (PlayerSettings.GetInstance().ISHistoricalFocus)
                    {
                        if (eventData.playerLosing.Country == "Vichy France" && eventData.playerCapturing.Faction == "Allies")
                        {
                            //In historical focus mode, when Vichy France gets allied, they just turn neutral.
                            eventData.playerLosing.ChangeFaction("Neutral");
                        }
                        else
                        {
                            //In historical focus mode, when france surrenders, Vichy will spawn and take all its VPs
                            CreateVichyFrance(eventData.playerCapturing, eventData.playerLosing);
                            CreateCroatia(eventData.playerCapturing, eventData.playerLosing);
                            MolotovRibbentropPact(eventData.playerCapturing, eventData.playerLosing);
                        }
                    }
                    // The loser's money is emptied and all its units destroyed and reset after the
                    // VPs have been handed over.
                    eventData.playerLosing.MoneyAmount = 0;
                    eventData.playerLosing.DestroyAndResetAllUnits();
                }

                eventAction.Process();

                // The map is rebuilt once for the whole capitulation: fog, borders,
                // end-of-scenario check and VP text.
                MapGO.radarDetections = new HashSet<TileGO>();
                MapGO.sonarDetections = new HashSet<TileGO>();
                MapGO.PlaceFogOfWarEverywhere();
                MapGO.RemoveFogOfWarAroundVictoryPoint();
                MapGO.RemoveFogOfWarAroundUnits();
                MapGO.RemoveBordersFOW();
                MapGO.instance.DrawBordersOnMap();
                MapGO.CheckIfEndOfScenario();
                UIManager.instance.UpdateVPtext();

                //In case CreateVichyFrance() throws an exception
                Execute_RPC("RPC_SyncPlayer", "O", new object[] { eventData.playerLosing });
            }
            //ChangeVPOwnershipFromPlayer
            else if (eventAction.Type == ActionTypes.CHANGE_VP_OWNERSHIP)
            {
                // CHANGE_VP_OWNERSHIP acts only on the tile at PosX, PosY, and only when that tile
                // is a VP.
                GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player playerCapturing);

                int mapSizeX = GameData.GetInstance().map.SizeX;
                int mapSizeY = GameData.GetInstance().map.SizeY;
                for (int x = 0; x < mapSizeX; x++)
                {
                    for (int y = 0; y < mapSizeY; y++)
                    {
                        if (x == eventAction.PosX && y == eventAction.PosY && GameData.GetInstance().map.TilesTable[x, y].IsVictoryPoint)
                        {
                            // Without event data, the losing player is whoever holds the VP now.
                            if (eventData == null)
                            {
                                //When eventData is null, the event is checked by date/turn count, so the losing player is the current owner of the VP
                                GameData.GetInstance().FindPlayerByName(GameData.GetInstance().map.TilesTable[x, y].OwnerName, out Player _playerLosing);
                                eventData = new EventData(playerCapturing, _playerLosing);
                            }
                            else
                                eventData.playerCapturing = playerCapturing;


                            if (eventAction.OriginalOwnerOnly)
                            {
                                // With OriginalOwnerOnly, the change needs one of the two players
                                // to be the VP's original country. For date events it is also
                                // dropped while the two are at war. Either refusal marks the
                                // action processed without a change.
                                if (eventData.playerLosing.Country != GameData.GetInstance().map.TilesTable[x, y].OriginalCountryOwner && eventData.playerCapturing.Country != GameData.GetInstance().map.TilesTable[x, y].OriginalCountryOwner)
                                {
                                    eventAction.Process();
                                    goto NextAction;
                                }
                                else if (p_event.CheckType == CheckTypes.DATE && eventData.playerLosing.IsAtWarWith(eventData.playerCapturing))
                                {
                                    eventAction.Process();
                                    goto NextAction;
                                }
                            }

                            // Only OwnerName is changed here; the capture age restarts and the
                            // flag is redrawn.
                            GameData.GetInstance().map.TilesTable[x, y].OwnerName = eventData.playerCapturing.Name;
                            GameData.GetInstance().map.TilesTable[x, y].NumberOfTurnsSinceVPGotCaptured = 0;

                            GameData.GetInstance().map.TilesTable[x, y].tileGO.SetVPFlag();

                            Vector2 vpPos = GameData.GetInstance().map.TilesTable[x, y].tileGO.transform.position;
                            new Notification(NotificationTypes.TERRITORY_LOSS, eventData.playerLosing.Name, vpPos.x, vpPos.y);
                            new Notification(NotificationTypes.TERRITORY_GAIN, eventData.playerCapturing.Name, vpPos.x, vpPos.y);

                            // Units standing on the VP go back to their reserve with a two-turn
                            // delay. Their objects are destroyed, and other clients sync the unit
                            // and then despawn it.
                            if (GameData.GetInstance().map.TilesTable[x, y].GroundUnit != null)
                            {
                                GameData.GetInstance().map.TilesTable[x, y].GroundUnit.IsReserve = true;
                                GameData.GetInstance().map.TilesTable[x, y].GroundUnit.TurnToProduce = 2;

                                if (GameData.GetInstance().map.TilesTable[x, y].tileGO.groundUnitGO)
                                    Destroy(GameData.GetInstance().map.TilesTable[x, y].tileGO.groundUnitGO.gameObject);

                                Execute_RPC("RPC_SyncUnit", "O", new object[] { GameData.GetInstance().map.TilesTable[x, y].GroundUnit, false });
                                Execute_RPC("RPC_DespawnUnit", "O", new object[] { GameData.GetInstance().map.TilesTable[x, y].GroundUnit.ID, GameData.GetInstance().map.TilesTable[x, y].GroundUnit.OwnerName });

                                // The unit and tile links are cleared after the RPCs, which still
                                // need the unit's ID and owner.
                                GameData.GetInstance().map.TilesTable[x, y].GroundUnit.unitGO = null;
                                GameData.GetInstance().map.TilesTable[x, y].GroundUnit = null;
                            }

                            if (GameData.GetInstance().map.TilesTable[x, y].AirUnit != null)
                            {
                                GameData.GetInstance().map.TilesTable[x, y].AirUnit.IsReserve = true;
                                GameData.GetInstance().map.TilesTable[x, y].AirUnit.TurnToProduce = 2;

                                if (GameData.GetInstance().map.TilesTable[x, y].tileGO.airUnitGO)
                                    Destroy(GameData.GetInstance().map.TilesTable[x, y].tileGO.airUnitGO.gameObject);

                                Execute_RPC("RPC_SyncUnit", "O", new object[] { GameData.GetInstance().map.TilesTable[x, y].AirUnit, false });
                                Execute_RPC("RPC_DespawnUnit", "O", new object[] { GameData.GetInstance().map.TilesTable[x, y].AirUnit.ID, GameData.GetInstance().map.TilesTable[x, y].AirUnit.OwnerName });

                                GameData.GetInstance().map.TilesTable[x, y].AirUnit.unitGO = null;
                                GameData.GetInstance().map.TilesTable[x, y].AirUnit = null;
                            }

                            eventAction.Process();
                            Execute_RPC("RPC_SyncTile", "O", new object[] { GameData.GetInstance().map.TilesTable[x, y], (short)x, (short)y});

                            MapGO.radarDetections = new HashSet<TileGO>();
                            MapGO.sonarDetections = new HashSet<TileGO>();
                            MapGO.PlaceFogOfWarEverywhere();
                            MapGO.RemoveFogOfWarAroundVictoryPoint();
                            MapGO.RemoveFogOfWarAroundUnits();
                            MapGO.RemoveBordersFOW();
                            MapGO.instance.DrawBordersOnMap();
                            MapGO.CheckIfEndOfScenario();
                            UIManager.instance.UpdateVPtext();

                            // Stops scanning once the single target tile has been handled.
                            goto NextAction;
                        }
                    }
                }
            }
            //AddVP
            else if (eventAction.Type == ActionTypes.ADD_VP)
            {
                // ADD_VP turns the tile into a VP owned by the named player, who also becomes its
                // terrain owner, with a capture age of 0.
                if(GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player playerCapturing))
                {
                    if(GameData.GetInstance().map.FindTile(eventAction.PosX, eventAction.PosY, out Tile tile))
                    {
                        tile.IsVictoryPoint = true;
                        tile.ownerPlayer = playerCapturing;
                        tile.OwnerName = playerCapturing.Name;
                        tile.terrainOwner = playerCapturing;
                        tile.NumberOfTurnsSinceVPGotCaptured = 0;

                        tile.tileGO.SetVPFlag();

                        MapGO.instance.UpdateVpsList();
                        MapGO.radarDetections = new HashSet<TileGO>();
                        MapGO.sonarDetections = new HashSet<TileGO>();
                        MapGO.PlaceFogOfWarEverywhere();
                        MapGO.RemoveFogOfWarAroundVictoryPoint();
                        MapGO.RemoveFogOfWarAroundUnits();
                        MapGO.RemoveBordersFOW();
                        MapGO.instance.DrawBordersOnMap();
                        MapGO.CheckIfEndOfScenario();
                        UIManager.instance.UpdateVPtext();

                        eventAction.Process();

                        // The action type is sent as a fourth item so RPC_SyncTile runs the same
                        // VP follow-up on the receiver.
                        Execute_RPC("RPC_SyncTile", "O", new object[] { tile, tile.PosX, tile.PosY, eventAction.Type });
                    }
                }
            }
            //RemoveVP
            else if (eventAction.Type == ActionTypes.REMOVE_VP)
            {
                // REMOVE_VP still needs TargetPlayerName1 to name an existing player, even though
                // the tile is left with no owner.
                if (GameData.GetInstance().FindPlayerByName(eventAction.TargetPlayerName1, out Player playerCapturing))
                {
                    if (GameData.GetInstance().map.FindTile(eventAction.PosX, eventAction.PosY, out Tile tile))
                    {
                        // Both objective flags are cleared along with the VP flag and the owner.
                        tile.IsVictoryPoint = false;
                        tile.SecondaryObjective = false;
                        tile.PrimaryObjective = false;
                        tile.ownerPlayer = null;
                        tile.OwnerName = null;

                        if (tile.tileGO.flagGO != null)
                            Destroy(tile.tileGO.flagGO);

                        MapGO.instance.UpdateVpsList();
                        MapGO.radarDetections = new HashSet<TileGO>();
                        MapGO.sonarDetections = new HashSet<TileGO>();
                        MapGO.PlaceFogOfWarEverywhere();
                        MapGO.RemoveFogOfWarAroundVictoryPoint();
                        MapGO.RemoveFogOfWarAroundUnits();
                        MapGO.RemoveBordersFOW();
                        MapGO.instance.DrawBordersOnMap();
                        MapGO.CheckIfEndOfScenario();
                        UIManager.instance.UpdateVPtext();

                        eventAction.Process();

                        Execute_RPC("RPC_SyncTile", "O", new object[] { tile, tile.PosX, tile.PosY, eventAction.Type });
                    }
                }
            }
            //SetTileName
            else if(eventAction.Type == ActionTypes.SET_TILE_NAME)
            {
                // An empty or null city name removes the label; any other name sets or replaces
                // it.
                Tile tile = GameData.GetInstance().map.TilesTable[eventAction.PosX, eventAction.PosY];
                if (tile != null)
                {
                    tile.CityName = eventAction.CityName;
                    if(string.IsNullOrEmpty(tile.CityName))
                        Destroy(tile.tileGO.cityNameGO);
                    else
                        tile.tileGO.SetCityName();
                    eventAction.Process();
                    Execute_RPC("RPC_SyncTile", "O", new object[] { tile, tile.PosX, tile.PosY, eventAction.Type });
                }
            }

        // Each action that ends normally or jumps here is reset while the event has executions
        // left, so repeatable events fire their actions again on the next call.
        NextAction:;
            if (p_event.ExecutionsLeft > 0)
                eventAction.ResetProcess();
        }
    }

    /// <summary>
    /// Creates a new player for the country, with empty alliance and war sets, missing unit
    /// categories filled in, default research points, the given faction and an ideology. It is
    /// inserted at p_insertionIndex in the player list, which is also the turn order. List.Insert
    /// throws when the index is past the end.
    /// </summary>
    private Player AddPlayer(string p_country, string p_faction, bool p_AIcontrolled, int p_insertionIndex)
    {
        // The name is the country, " (New) " and a random int that may be negative. Players are
        // looked up by name, so the random part keeps new names apart.
        Player player = new Player(p_country + " (New) " + UnityEngine.Random.Range(int.MinValue, int.MaxValue).ToString());
        player.Country = p_country;
        player.IsComputer = p_AIcontrolled;
        player.AlliedPlayers = new HashSet<string>();
        player.PlayersAtWar = new HashSet<string>();
        player.CheckForMissingUnitsCategories();
        player.SetDefaultResearchPointsAmount(MapGO.instance.listOfAllUnits);

        // The faction is set before SetupIdeology runs.
        player.ChangeFaction(p_faction, false, true);
        player.SetupIdeology();

        GameData.GetInstance().listOfPlayers.Insert(p_insertionIndex, player);
        return player;
    }

    /// <summary>
    /// Runs only outside realtime multiplayer, with historical focus, when France loses to Nazi
    /// Germany in the named scenario. France turns Neutral, and a new computer Axis player takes
    /// France's original VPs with PosY up to 101, except for the listed coordinates. It also takes
    /// over France's ground units standing on those VPs. Manpower is set and a capitulation event
    /// is built for the new player.
    /// </summary>
    private void CreateVichyFrance(Player p_playerCapturing, Player p_playerLosing)
    {
        if (_isRealtimeMultiplayer) return;
        if (!PlayerSettings.GetInstance().ISHistoricalFocus) return;
        if (p_playerLosing.Country != "France") return;
        if (p_playerCapturing.Country != "Nazi Germany") return;
        if (GameData.GetInstance().map.ScenarioName != "Europe : 1st September 1939") return;

        p_playerLosing.ChangeFaction("Neutral", false);

        // Inserted at turn-order index 7.
        Player vichytemp = AddPlayer("Vichy France", "Axis", true, 7);

        //Set VPs
        foreach (TileGO tileGO in MapGO.listOfAllVps)
        {
            // Each VP that passes the filters gets the new player as owner and terrain owner, and
            // its flag is redrawn.
            if (tileGO.tile.PosY > 101) continue;
            if (tileGO.tile.OriginalCountryOwner != p_playerLosing.Country) continue;
            if (tileGO.tile.PosX == 116 && tileGO.tile.PosY == 100) continue;
            if (tileGO.tile.PosX == 94 && tileGO.tile.PosY == 101) continue;
            if (tileGO.tile.PosX == 94 && tileGO.tile.PosY == 98) continue;
            if (tileGO.tile.PosX == 94 && tileGO.tile.PosY == 94) continue;
            if (tileGO.tile.PosX == 93 && tileGO.tile.PosY == 94) continue;
            if (tileGO.tile.PosX == 94 && tileGO.tile.PosY == 93) continue;
            if (tileGO.tile.PosX == 88 && tileGO.tile.PosY == 88) continue;


            tileGO.tile.OwnerName = vichytemp.Name;
            tileGO.tile.ownerPlayer = vichytemp;
            tileGO.tile.terrainOwner = vichytemp;
            tileGO.SetVPFlag();
            // Only ground units still owned by the losing player change sides, moving between the
            // two unit lists with their sprites redrawn.
            if (tileGO.tile.GroundUnit != null)
                if (tileGO.tile.GroundUnit.OwnerName == p_playerLosing.Name)
                {
                    vichytemp.ListOfUnits.Add(tileGO.tile.GroundUnit);
                    p_playerLosing.ListOfUnits.Remove(tileGO.tile.GroundUnit);
                    tileGO.tile.GroundUnit.OwnerName = vichytemp.Name;
                    tileGO.tile.GroundUnit.OwnerPlayer = vichytemp;
                    if (tileGO.tile.GroundUnit.unitGO)
                        tileGO.tile.GroundUnit.unitGO.SetSprite();
                }
        }
        // Available manpower is the maximum minus what is already fielded.
        vichytemp.SetAvailableManpower(vichytemp.CalculateMaxManpower() - vichytemp.GetFieldedManpower());

        //Set capitulation event for vichy
        Event @event = new Event(GameData.GetInstance().map.GetNewEventID());
        // The event is AI-only and historical-focus-only. It checks VP losses at the four listed
        // coordinates and holds one CAPITULATION action aimed at the new player.
        @event.MasterPlayer = vichytemp.Country;
        @event.Group = vichytemp.Country;
        @event.AIonly = true;
        @event.HistoricalFocusOnly = true;
        @event.SetCheckType(CheckTypes.VPS_LOSSES);
        @event.VPsToBeLost.Add(new Coordinates(32, 37));
        @event.VPsToBeLost.Add(new Coordinates(35, 39));
        @event.VPsToBeLost.Add(new Coordinates(41, 42));
        @event.VPsToBeLost.Add(new Coordinates(43, 43));
        EventAction @action = new EventAction();
        action.Type = ActionTypes.CAPITULATION;
        action.TargetPlayerName1 = vichytemp.Name;
        @event.EventActions.Add(action);
    }
    /// <summary>
    /// Same gates as the Vichy helper, but for Yugoslavia losing to any Axis player. The new Axis
    /// player is inserted at index 8 with a fixed income of 100 and takes Yugoslavia's original VPs
    /// with PosY up to 95 whose coordinates are in the listed set.
    /// </summary>
    private void CreateCroatia(Player p_playerCapturing, Player p_playerLosing)
    {
        if (_isRealtimeMultiplayer) return;
        if (!PlayerSettings.GetInstance().ISHistoricalFocus) return;
        if (p_playerLosing.Country != "Yugoslavia") return;
        if (p_playerCapturing.Faction != "Axis") return;
        if (GameData.GetInstance().map.ScenarioName != "Europe : 1st September 1939") return;

        Player croatiatemp = AddPlayer("Croatia", "Axis", true, 8);
        croatiatemp.FixedIncome = 100;

        //Set VPs
        var CroatiaVpCoord = new HashSet<ValueTuple<int, int>> { (148, 91), (149, 91), (150, 89), (155, 87), (150, 84),
            (151, 84), (152, 84), (158, 88), (159, 88), (163, 87), (163, 82), (158, 84), (158, 83), (157, 81), (156, 80), (155, 78) };

        foreach (TileGO tileGO in MapGO.listOfAllVps)
        {
            if (tileGO.tile.PosY > 95) continue;
            if (tileGO.tile.OriginalCountryOwner != p_playerLosing.Country) continue;
            // A set of value tuples gives constant-time lookups for each VP's coordinates.
            if (!CroatiaVpCoord.Contains(new ValueTuple<int, int>(tileGO.tile.PosX, tileGO.tile.PosY))) continue;
            tileGO.tile.OwnerName = croatiatemp.Name;
            tileGO.tile.ownerPlayer = croatiatemp;
            tileGO.tile.terrainOwner = croatiatemp;
            tileGO.SetVPFlag();
        }

        // Manpower is set the same way as in the Vichy helper: maximum minus fielded.
        croatiatemp.SetAvailableManpower(croatiatemp.CalculateMaxManpower() - croatiatemp.GetFieldedManpower());
    }

    /// <summary>
    /// Same gates, for Poland losing to an Axis or Communists player. Poland's original VPs at the
    /// listed coordinates go to the Soviet Union player, and nothing happens when no player has
    /// that country.
    /// </summary>
    private void MolotovRibbentropPact(Player p_playerCapturing, Player p_playerLosing)
    {

        if (_isRealtimeMultiplayer) return;
        if (!PlayerSettings.GetInstance().ISHistoricalFocus) return;
        if (p_playerLosing.Country != "Poland") return;
        if (p_playerCapturing.Faction != "Axis" && p_playerCapturing.Faction != "Communists") return;
        if (GameData.GetInstance().map.ScenarioName != "Europe : 1st September 1939") return;

        //Set VPs
        var PolandToSovietVpCoord = new HashSet<ValueTuple<int, int>> { (182, 132), (181, 132), (182, 131), (176, 128),
                (177, 128), (181, 129), (174, 125), (174, 124), (182, 125), (183, 126), (176, 121), (176, 120), (183, 121),
                (183, 120), (179, 116), (180, 115), (183, 115), (177, 112), (176, 111), (177, 111), (182, 110), (174, 108), (179, 107)};


        if (GameData.GetInstance().FindPlayerByCountry("Soviet Union", out Player _tempPlayer))
        {
            foreach (TileGO t in MapGO.listOfAllVps)
            {
                if (t.tile.OriginalCountryOwner != p_playerLosing.Country) continue;

                //Polish vps to soviet
                if (PolandToSovietVpCoord.Contains((t.tile.PosX, t.tile.PosY)))
                {
                    t.tile.OwnerName = _tempPlayer.Name;
                    t.tile.ownerPlayer = _tempPlayer;
                    t.tile.terrainOwner = _tempPlayer;
                    t.SetVPFlag();
                }
            }
        }
    }

    /// <summary>
    /// Decides whether partisans rise for the current player in its occupied homeland and spawns
    /// them. It needs partisans enabled, the master client in realtime multiplayer, at least one
    /// war and a partisan unit in service for the country. The spawn rate is built from the
    /// occupied VPs, then rolled against a random number. Partisans appear on free enemy-held land
    /// near long-held VPs.
    /// </summary>
    void SpawnPartisans()
    {
        if (!PlayerSettings.GetInstance().Partisans) return;

        if (StaticClass.IsRealtimeMultiplayer() && !PhotonNetwork.IsMasterClient) return;
        if (currPlayer.PlayersAtWar.Count == 0) return;

        //Check if we have partisans unit to place
        Unit unitPartisan = new Unit();
        bool hasThePlayerPartisans = false;
        // A unit is usable when it is marked as partisans, belongs to the current country and has
        // ProductionYear <= year < EndUseYear. Each match becomes the choice and then stops the
        // search with a 1-in-3 chance, so later matches are picked unless an earlier roll stops
        // it.
        foreach (Unit unit in StaticClass.GetAllUnits())
        {
            if (unit.IsPartisans && unit.Country == currPlayer.Country)
                if (unit.ProductionYear <= GameData.GetInstance().map.Date.Year)
                    if (unit.EndUseYear > GameData.GetInstance().map.Date.Year)
                    {
                        hasThePlayerPartisans = true;
                        unitPartisan = unit;

                        if (UnityEngine.Random.Range(0, 3) == 0)
                            break;
                    }
        }
        if (!hasThePlayerPartisans) return;

        //Check for partisan rate
        float maxRate = 0;
        float overtimeRate = 0;
        int playerUnitAmount = 0;
        int fieldedUnitAmount = 0;
        List<Tile> trueVPList = new List<Tile>();

        int mapSizeX = GameData.GetInstance().map.SizeX;
        int mapSizeY = GameData.GetInstance().map.SizeY;
        Tile[,] tilesTable = GameData.GetInstance().map.TilesTable;

        for (int x = 0; x < mapSizeX; x++)
        {
            for (int y = 0; y < mapSizeY; y++)
            {
                // Only VPs of the current player's country held by a player at war with it, and
                // not in the Neutral faction, count.
                if (tilesTable[x, y].IsVictoryPoint && tilesTable[x, y].OriginalCountryOwner == currPlayer.Country && tilesTable[x, y].ownerPlayer != null && currPlayer.IsAtWarWith(tilesTable[x, y].ownerPlayer) && tilesTable[x, y].ownerPlayer.Faction != "Neutral")
                {
                    playerUnitAmount++;
                    if (tilesTable[x, y].GroundUnit != null)
                        fieldedUnitAmount++;

                    //Add rate for player VPs owned
                    float vpRate = 0;
                    // Base rate by tile name, checked in this order: small harbour 0.5, harbour
                    // 1.5, village 0.5, town 1.5, city 5, anything else 0.
                    if (tilesTable[x, y].Name.Contains("SmallHarbour")) vpRate += 0.5f;
                    else if (tilesTable[x, y].enumType == TileTypes.HARBOUR) vpRate += 1.5f;
                    else if (tilesTable[x, y].Name.ToLower().Contains("village")) vpRate += 0.5f;
                    else if (tilesTable[x, y].Name.ToLower().Contains("town")) vpRate += 1.5f;
                    else if (tilesTable[x, y].Name.ToLower().Contains("city")) vpRate += 5f;

                    float rateMultiplier = 0;
                    // The occupier's policy scales the rate: 0.85, 0.7, 0.5 or 1.3, first match
                    // wins, otherwise 1. Resistance_suppresion overrides all of these with 0.5.
                    if (tilesTable[x, y].ownerPlayer.HasActivePolicy(Policies.Type.Balanced_Approach)) rateMultiplier = 0.85f;
                    else if (tilesTable[x, y].ownerPlayer.HasActivePolicy(Policies.Type.Aggressive_Approach)) rateMultiplier = 0.7f;
                    else if (tilesTable[x, y].ownerPlayer.HasActivePolicy(Policies.Type.Secret_Police)) rateMultiplier = 0.5f;
                    else if (tilesTable[x, y].ownerPlayer.HasActivePolicy(Policies.Type.Forced_labor)) rateMultiplier = 1.3f;
                    else rateMultiplier = 1;

                    if (tilesTable[x, y].ownerPlayer.HasActivePolicy(Policies.Type.Resistance_suppresion))
                        rateMultiplier = 0.5f;

                    maxRate += vpRate * rateMultiplier;

                    //Add rate for overtime
                    if (tilesTable[x, y].NumberOfTurnsSinceVPGotCaptured > overtimeRate)
                        overtimeRate = tilesTable[x, y].NumberOfTurnsSinceVPGotCaptured;

                    trueVPList.Add(tilesTable[x, y]);
                }
            }
        }

        //Increase rate with overtime stuff
        maxRate += Mathf.Clamp(overtimeRate, 0, 30);

        //Bonus from having partisans recently
        maxRate -= currPlayer.NumberOfPartisansLost * 5;

        //Consolidated units bonus
        for (int i = 0; i < playerUnitAmount; i++)
        {
            // After the occupation bonus and 5 points per partisan loss, the loop takes 0 or 1 off
            // the rate per pass. It runs up to fieldedUnitAmount + 1 times, but never more than
            // the number of occupied VPs.
            if (i > fieldedUnitAmount) break;
            maxRate -= UnityEngine.Random.Range(0, 2);
        }

        // Ten occupied villages under a player with no policy give 5. Thirty or more turns of
        // occupation add 30 for 35, no losses, and two deductions of 1 leave 33. A rate of 0 or
        // less ends here, and otherwise spawning needs StaticClass.RandomNumber(100) to be at most
        // the rate.
        if (maxRate <= 0) return;

        //Check from chance
        if (StaticClass.RandomNumber(100) > maxRate) return;

        //RNG outcome
        //Look for all tiles that are eligible to be spawnable
        List<Tile> availableTiles = new List<Tile>();

        foreach (Tile vp in trueVPList)
        {
            // Candidate tiles lie within 3 of a VP held for 5 or more turns. They must not be sea,
            // river or mountain, must have no ground unit and must be owned by an enemy of the
            // current player.
            if (vp.NumberOfTurnsSinceVPGotCaptured >= 5)
                foreach (Tile tile in StaticClass.GetAllTilesInRadiusAround(vp, 3))
                {
                    if (tile.enumType != TileTypes.SEA && tile.enumType != TileTypes.RIVER && tile.enumType != TileTypes.MOUNTAIN)
                        if (tile.tileGO.groundUnitGO == null)
                            if (tile.terrainOwner != null)
                                if (currPlayer.IsAtWarWith(tile.terrainOwner))
                                    availableTiles.Add(tile);

                }
        }

        if (availableTiles.Count == 0) return;

        //Spawn X Partisans depending on rate
        int overallNumberOfUnits = (int)Math.Round(maxRate / 10, MidpointRounding.AwayFromZero);
        //Limit it to max 2 for 10 VPs
        int amountLimit = trueVPList.Count / 5;
        // Count = round(rate / 10), halves away from zero, clamped between 1 and the occupied VPs
        // divided by 5. With the rate 33 above, round(3.3) = 3, and with ten VPs the limit 10 / 5
        // = 2 allows 2 partisans.
        overallNumberOfUnits = Mathf.Clamp(overallNumberOfUnits, 1, amountLimit);

        for (int a = 0; a < overallNumberOfUnits; a++)
        {
            // Stops early when there are more partisans than free tiles.
            if (availableTiles.Count == 0) break;

            int randomTile = UnityEngine.Random.Range(0, availableTiles.Count);

            MapGO.listOfSpawnableTiles.Add(availableTiles.ElementAt(randomTile).tileGO);

            // Each partisan copies the chosen template's stats and starts in reserve at level 1
            // with 0 XP and no custom name.
            Unit unit = new Unit
            {
                Name = unitPartisan.Name,
                Type = unitPartisan.Type,
                OwnerPlayer = currPlayer,
                OwnerName = currPlayer.Name,
                Country = currPlayer.Country,
                Lvl = 1,
                XP = 0,
                FilterType = unitPartisan.FilterType,
                OriginalType = unitPartisan.Type,
                AttackSound = unitPartisan.AttackSound,
                MovementSound = unitPartisan.MovementSound,
                AllowedRotation = unitPartisan.AllowedRotation,
                ProductionYear = unitPartisan.ProductionYear,
                ProductionMonth = unitPartisan.ProductionMonth,
                BaseMaxHP = unitPartisan.MaxHP,
                BaseSoftDamage = unitPartisan.SoftDamage,
                BaseHardDamage = unitPartisan.HardDamage,
                BaseAirDamage = unitPartisan.AirDamage,
                BaseMaxAutonomy = unitPartisan.MaxAutonomy,
                BaseMaxMP = unitPartisan.MaxMP,
                BaseVisibility = unitPartisan.Visibility,
                TampMaxMP = unitPartisan.BaseMaxMP,
                TampMP = 0,
                TampMaxAutonomy = unitPartisan.BaseMaxAutonomy,
                TampAutonomy = unitPartisan.BaseMaxAutonomy,
                Visibility = unitPartisan.Visibility,
                Range = unitPartisan.Range,
                Armour = unitPartisan.Armour,
                MaxAutonomy = unitPartisan.MaxAutonomy,
                CurrAutonomy = unitPartisan.MaxAutonomy,
                CurrHP = unitPartisan.MaxHP,
                MaxHP = unitPartisan.MaxHP,
                CurrAmmo = unitPartisan.MaxAmmo,
                MaxAmmo = unitPartisan.MaxAmmo,
                CurrMP = unitPartisan.MaxMP,
                MaxMP = unitPartisan.MaxMP,
                SoftDamage = unitPartisan.SoftDamage,
                HardDamage = unitPartisan.HardDamage,
                AirDamage = unitPartisan.AirDamage,
                IsCoreUnit = unitPartisan.IsCoreUnit,
                IsMountaineer = unitPartisan.IsMountaineer,
                IsDropable = unitPartisan.IsDropable,
                IsParatrooper = unitPartisan.IsParatrooper,
                IsRecon = unitPartisan.IsRecon,
                IsPartisans = unitPartisan.IsPartisans,
                PermanentDeath = unitPartisan.PermanentDeath,
                AIPurchaseChanceOverride = unitPartisan.AIPurchaseChanceOverride,
                ImmuneToWinterDamage = unitPartisan.ImmuneToWinterDamage,
                CanAttackShips = unitPartisan.CanAttackShips,
                IsReserve = true,
                CustomName = null,
                CustomCost = unitPartisan.CustomCost
            };

            // It gets its own ID, price and upkeep before being added to the player and spawned
            // through the reserve path.
            unit.GenerateNewID();
            unit.CalculateAndSetUnitPrice();
            unit.CalculateAndSetUpkeepValue();
            currPlayer.AddUnit(unit, true);
            ReservePanelGO.selectedUnit = unit;
            availableTiles.ElementAt(randomTile).tileGO.SpawnUnit(false, true);
            // The used tile leaves the candidates, so two partisans never spawn on the same tile.
            availableTiles.RemoveAt(randomTile);
        }
    }

    /// <summary>
    /// Clears the radar and sonar detection sets and destroys every marker under both parents.
    /// GetComponentsInChildren also returns the parent's own Transform, which is skipped, and the
    /// true argument includes inactive markers.
    /// </summary>
    private void ResetRadarSpottings()
    {
        MapGO.radarDetections.Clear();
        MapGO.sonarDetections.Clear();
        foreach (Transform t in MapGO.instance.RADARParent.GetComponentsInChildren<Transform>(true))
            if (t != MapGO.instance.RADARParent)
                Destroy(t.gameObject);
        foreach (Transform t in MapGO.instance.SONARParent.GetComponentsInChildren<Transform>(true))
            if (t != MapGO.instance.SONARParent)
                Destroy(t.gameObject);
    }

    /// <summary>
    /// Hands the turn to the next player. The outgoing name goes into BackUpPlayerPlaying, and the
    /// IsPlaying flag moves from the first flagged player to the next index, wrapping around. It
    /// then tells the AI whether to start, sets humanPlayer, refreshes the flag and core-unit UI,
    /// and in a Photon room shows the right-side controls only to the client that owns the new
    /// player.
    /// </summary>
    void SetNextPlayerPlaying()
    {
        GameData.GetInstance().map.BackUpPlayerPlaying = currPlayer.Name;

        for (int p = 0; p < GameData.GetInstance().listOfPlayers.Count; p++)
            if (GameData.GetInstance().listOfPlayers[p].IsPlaying)
            {
                GameData.GetInstance().listOfPlayers[p].IsPlaying = false;
                // With four players and index 3 playing, (3 + 1) % 4 = 0 makes the first player
                // current. The break stops at the first flagged player; if none is flagged,
                // currPlayer stays unchanged.
                GameData.GetInstance().listOfPlayers[(p + 1) % GameData.GetInstance().listOfPlayers.Count].IsPlaying = true;
                currPlayer = GameData.GetInstance().listOfPlayers[(p + 1) % GameData.GetInstance().listOfPlayers.Count];
                break;
            }

        if (currPlayer.IsComputer)
        {
            // startTurn is the flag the AI component reads to begin a computer turn; it is cleared
            // for human turns.
            AI.instance.startTurn = true;
        }
        else
        {
            AI.instance.startTurn = false;
            // Inside a Photon room the human is always this client's own player, even during
            // another human's turn.
            if (PhotonNetwork.InRoom && GameData.GetInstance().FindLocalPlayer(out Player player))
                humanPlayer = player;
            else
                humanPlayer = currPlayer;
        }

        UIManager.instance.RefreshCoreUnits();
        UIManager.instance.RefreshCurrentPlayerFlag();

        // The panel toggle depends on being in a Photon room, not on the realtime-multiplayer
        // flag.
        if (PhotonNetwork.InRoom)
        {
            if (currPlayer.Nickname != PlayerSettings.GetInstance().Username)
                rightSideUI_panel.SetActive(false);
            else if (currPlayer.Nickname == PlayerSettings.GetInstance().Username)
                rightSideUI_panel.SetActive(true);
        }
    }

    /// <summary>
    /// Public entry that starts the hourglass coroutine.
    /// </summary>
    public void ScenarioStartAnimateHourglass()
    {
        StartCoroutine(CR_RotateHourglass());
    }
    /// <summary>
    /// Runs only while a computer player has the turn: it replays the rotation clip once a second
    /// until currPlayer is human. Then it disables the animator and writes a fixed rotation so the
    /// hourglass comes to rest.
    /// </summary>
    private IEnumerator CR_RotateHourglass()
    {      

        // Ends at once when the current player is human at the moment the coroutine starts.
        if (!currPlayer.IsComputer)
            yield break;

        sablierQuiTourne_Animator.enabled = true;

        while (currPlayer.IsComputer)
        {
            sablierQuiTourne_Animator.Play("Rotating Sablier");

            yield return new WaitForSeconds(1f);

        }

        //Reset rotation to 0
        sablierQuiTourne_Animator.enabled = false;
        sablierQuiTourne_Animator.gameObject.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 0);
    }

    /// <summary>
    /// Closes the handover panel. A player with no password yet takes whatever is typed, possibly
    /// empty, so a blank password is set again at each close. A player with a password must type it
    /// exactly, except in online games. Closing clears isUIOpen and the end-of-turn flag.
    /// </summary>
    public void CloseEndTurnPanel()
    {
        if (String.IsNullOrWhiteSpace(currPlayer.LocalPassword))
            currPlayer.LocalPassword = password_inputfield.text.ToString();
        //Password check bypass for online games
        else if (currPlayer.LocalPassword != password_inputfield.text.ToString() && !GameData.GetInstance().map.IsOnlineGame)
        {
            // A wrong password leaves the panel open and both flags set.
            UIManager.ShowMessage(LocalizationManager.Translate("error-invalid password"), 2f);
            return;
        }

        endTurn_Panel.SetActive(false);

        UIManager.isUIOpen = false;

        GameData.GetInstance().endOfTurnPanelOpen = false;
    }

    /// <summary>
    /// Writes the turn text as "12 / 40" when the map has a turn limit and as "12" otherwise, plus
    /// the localized date.
    /// </summary>
    private void ShowTurnNumberAndDate()
    {
        if(GameData.GetInstance().map.NumberOfTurnsToWin > 0)
            turnNumber.text = GameData.GetInstance().map.turnCount.ToString() + " / " + GameData.GetInstance().map.NumberOfTurnsToWin.ToString();
        else
            turnNumber.text = GameData.GetInstance().map.turnCount.ToString();

        Date_Text.text = StaticClass.GetLocalizedDate(GameData.GetInstance().map.Date);
    }

    /// <summary>
    /// Rebuilds the notification buttons for the current player. All existing buttons are destroyed
    /// first. Outside loaded games, notifications already shown are deleted. The current player's
    /// notifications are then marked shown and get buttons when this client should display them.
    /// </summary>
    private void ManageNotifications()
    {
        //First clear any notifications
        foreach (NotificationButtonGO child in NotificationManager.instance.parent.GetComponentsInChildren<NotificationButtonGO>(true))
        {
            Destroy(child.gameObject);
        }

        //If new game, clear out the notifications to restart count
        if (!MainMenu.isLoadedGame)
        {
            // isLoadedGame is cleared at the end of Start, so from then on this purge runs at
            // every turn change. A notification therefore lasts from one showing to the next call.
            List<Notification> notificationsToRemove = new List<Notification>();

            foreach (Notification notif in GameData.GetInstance().map.Notifications)
            {
                if (notif.HasBeenShown)
                    notificationsToRemove.Add(notif);
            }

            foreach (Notification notif in notificationsToRemove)
            {
                GameData.GetInstance().map.Notifications.Remove(notif);
            }
        }

        //Then load all notifications we have
        bool showUINotif = (!currPlayer.IsComputer || (StaticClass.IsRealtimeMultiplayer() && currPlayer.Nickname == PlayerSettings.GetInstance().Username));

        //We now have this check here, because when a game gets saved, it copies events as notifications until they are displayed
        foreach (Notification notif in GameData.GetInstance().map.Notifications)
        {
            // All of the current player's notifications are marked shown, even when no button is
            // created, so the next purge deletes them.
            if (notif.OwnerName == currPlayer.Name)
            {
                notif.HasBeenShown = true;
                if (showUINotif)
                    NotificationManager.instance.CreateNewUInotification(notif);
            }
        }
    }
    /// <summary>
    /// Fog is placed everywhere and then cleared around VPs, along borders and around units. Income
    /// and VP bookkeeping follow, and map borders are drawn last.
    /// </summary>
    private void DoMapFogOfWar()
    {
        MapGO.PlaceFogOfWarEverywhere();
        MapGO.RemoveFogOfWarAroundVictoryPoint();
        MapGO.RemoveBordersFOW();
        MapGO.RemoveFogOfWarAroundUnits();

        ManageMoneyAndDestroyedTiles();

        MapGO.instance.DrawBordersOnMap();
    }

    /// <summary>
    /// From turn 2 on, and not while a save is being loaded, pays the current player HQ points,
    /// manpower and income. Then every VP is visited to list the current player's VPs, recover
    /// their production and count primary objectives held by its faction.
    /// </summary>
    private void ManageMoneyAndDestroyedTiles()
    {
        if (GameData.GetInstance().map.turnCount > 1 && !MainMenu.isLoadedGame)
        {
            // Base HQ points: 5 at war, 3 at peace, and 3 more with the commanders program.
            short earnedInstance = currPlayer.PlayersAtWar.Count != 0 ? (short)5 : (short)3;

            if (currPlayer.HasActivePolicy(Policies.Type.Commanders_development_program))
                earnedInstance += 3;

            //if Military scientists cant afford, remove policy instead
            if (currPlayer.HasActivePolicy(Policies.Type.Military_scientists_1))
            {
                // Each upkeep policy subtracts its cost in the order below and is removed, without
                // refund, when the balance drops below 0. At peace, 3 minus Army_training's 2
                // leaves 1. Mutual_Support_Pact's 3 then gives −2 and is removed, and
                // War_economy's 1 gives −3 and is removed too.
                earnedInstance -= 1;
                if (earnedInstance < 0)
                    currPlayer.RemovePolicy(Policies.Type.Military_scientists_1,false);
            }
            if (currPlayer.HasActivePolicy(Policies.Type.Military_scientists_2))
            {
                earnedInstance -= 2;
                if (earnedInstance < 0)
                    currPlayer.RemovePolicy(Policies.Type.Military_scientists_2, false);
            }
            if (currPlayer.HasActivePolicy(Policies.Type.Aggressive_propaganda))
            {
                earnedInstance -= 1;
                if (earnedInstance < 0)
                    currPlayer.RemovePolicy(Policies.Type.Aggressive_propaganda, false);
            }
            if (currPlayer.HasActivePolicy(Policies.Type.Resistance_suppresion))
            {
                earnedInstance -= 2;
                if (earnedInstance < 0)
                    currPlayer.RemovePolicy(Policies.Type.Resistance_suppresion, false);
            }
            if (currPlayer.HasActivePolicy(Policies.Type.Army_training))
            {
                earnedInstance -= 2;
                if (earnedInstance < 0)
                    currPlayer.RemovePolicy(Policies.Type.Army_training, false);
            }
            if (currPlayer.HasActivePolicy(Policies.Type.Bigger_command_centers))
            {
                earnedInstance -= 1;
                if (earnedInstance < 0)
                    currPlayer.RemovePolicy(Policies.Type.Bigger_command_centers, false);
            }
            if (currPlayer.HasActivePolicy(Policies.Type.Mutual_Support_Pact))
            {
                earnedInstance -= 3;
                if (earnedInstance < 0)
                    currPlayer.RemovePolicy(Policies.Type.Mutual_Support_Pact, false);
            }
            if (currPlayer.HasActivePolicy(Policies.Type.Strategic_Flexibility))
            {
                earnedInstance -= 1;
                if (earnedInstance < 0)
                    currPlayer.RemovePolicy(Policies.Type.Strategic_Flexibility, false);
            }
            if (currPlayer.HasActivePolicy(Policies.Type.War_economy))
            {
                earnedInstance -= 1;
                if (earnedInstance < 0)
                    currPlayer.RemovePolicy(Policies.Type.War_economy, false);
            }
            if (currPlayer.HasActivePolicy(Policies.Type.Total_mobilization))
            {
                earnedInstance -= 2;
                if (earnedInstance < 0)
                    currPlayer.RemovePolicy(Policies.Type.Total_mobilization, false);
            }
          
            // A negative balance pays nothing rather than taking points away.
            earnedInstance = (short)Mathf.Clamp(earnedInstance, 0, short.MaxValue);
            currPlayer.AddHQPoints(earnedInstance, false);
            currPlayer.AddNewTurnManpower();
            // Income includes money queued by events, and the queue is emptied once paid.
            int income = currPlayer.CalculateTurnIncome() + currPlayer.EventMoneyToProcess;
            currPlayer.AddMoney(income, false);
            currPlayer.EventMoneyToProcess = 0;
        }

        foreach (TileGO t in MapGO.listOfAllVps)
            if (t.tile.IsVictoryPoint)
            {
                // A VP owned by the current player goes into the list that NextTurn emptied just
                // before.
                if (t.tile.OwnerName == currPlayer.Name)
                {
                    MapGO.listOfCurrentPlayerVPs.Add(t);

                    //Restore money/prod production
                    if (t.tile.NumberOfTurnsAtLowProd > 0 && !MainMenu.isLoadedGame)
                    {
                        // Low production counts down one turn per turn, or two with
                        // Efficient_workers while more than one turn is left.
                        t.tile.NumberOfTurnsAtLowProd--;
                        if (t.tile.NumberOfTurnsAtLowProd > 0 && t.tile.ownerPlayer != null && t.tile.ownerPlayer.HasActivePolicy(Policies.Type.Efficient_workers))
                            t.tile.NumberOfTurnsAtLowProd--;
                        if (t.tile.NumberOfTurnsAtLowProd <= 0)
                        {
                            t.tile.NumberOfTurnsAtLowProd = 0;
                            // At 0, a name containing "destroyed" loses its last 10 characters and
                            // the sprite is redrawn.
                            if (t.tile.Name.Contains("destroyed"))
                                t.tile.Name = t.tile.Name.Substring(0, t.tile.Name.Length - 10);
                            t.SetSprite();
                        }
                    }
                }

                //Add VP
                if (currPlayer.Faction != "Neutral" || (currPlayer.Faction == "Neutral" && t.tile.ownerPlayer == currPlayer))
                    if (t.tile.PrimaryObjective && t.tile.ownerPlayer.Faction == currPlayer.Faction)
                        MapGO.numberOfCapturedMajorVPByFaction++;
            }

        // The VP text is refreshed after the count, whether or not income was paid.
        UIManager.instance.UpdateVPtext();
    }


    /// <summary>
    /// Any disconnect not started by this client offers a reconnect dialog and shows the cause.
    /// OnApplicationQuit's own Disconnect is ignored, so quitting raises no prompt.
    /// </summary>
    public override void OnDisconnected(DisconnectCause cause)
    {
        if(cause != DisconnectCause.DisconnectByClientLogic)
        {
            StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("error-disconnected from multiplayer"), Reconnect);
            UIManager.ShowMessage(cause.ToString(), 2f);
        }
    }
    /// <summary>
    /// Handler for the dialog's confirm button.
    /// </summary>
    public void Reconnect()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        StartCoroutine(CR_ReconnectCoroutine());
    }
    /// <summary>
    /// Tries to reconnect and rejoin, then retries every 3 seconds with a message until Photon
    /// reports a connection. There is no retry limit. The chat is reconnected once the game
    /// connection is back.
    /// </summary>
    IEnumerator CR_ReconnectCoroutine()
    {
        PhotonNetwork.ReconnectAndRejoin();
        while (!PhotonNetwork.IsConnected)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-multiplayer reconnecting"), 2f);
            yield return new WaitForSeconds(3f);
            PhotonNetwork.ReconnectAndRejoin();
        }

        MultiplayerChat.instance.ConnectChat();
        UIManager.ShowMessage(LocalizationManager.Translate("info-multiplayer reconnected"), 2f);
    }
    /// <summary>
    /// Only shows a message; the game's own state does not change when the host switches.
    /// </summary>
    public override void OnMasterClientSwitched(Photon.Realtime.Player newMasterClient)
    {
        UIManager.ShowMessage(LocalizationManager.Translate("info-host left game"), 2f);

    }
    /// <summary>
    /// The leaver's country is read from its custom property "PlyrCtry" and localized for the
    /// message.
    /// </summary>
    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        UIManager.ShowMessage(otherPlayer.NickName + " (" + StaticClass.GetLocalizedCountry((string)otherPlayer.CustomProperties["PlyrCtry"]) + ") " + LocalizationManager.Translate("info-left the game"), 2f);
    }
    public override void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
    {
        UIManager.ShowMessage(newPlayer.NickName + " (" + LocalizationManager.Translate((string)newPlayer.CustomProperties["PlyrCtry"]) + ") " + LocalizationManager.Translate("info-joined the game"), 2f);

        // Only the master client sends its map to the newcomer.
        if (PhotonNetwork.LocalPlayer.IsMasterClient)
        {
            // Above 500,000 serialized bytes nothing is sent. The whole GameData is serialized
            // just to measure it.
            if (StaticClass.ObjectToByteArray(GameData.GetInstance()).Length > 500000)
                return;

            UIManager.ShowMessage(LocalizationManager.Translate("info-sending map to") + newPlayer.NickName + " ...", 2f);

            // Sent to the newcomer by nickname; the false is the second payload item RPC_SyncMap
            // receives.
            Execute_RPC("RPC_SyncMap", newPlayer.NickName, new object[] { GameData.GetInstance(), false });
        }
    }
    /// <summary>
    /// Single send path for all RPCs; nothing is sent outside realtime multiplayer. "A" targets
    /// everyone and "O" everyone else; any other string is matched against room nicknames. The
    /// arguments are packed into one byte array, so each handler takes byte[] and casts its items
    /// by position, and the order here must match the receiver's.
    /// </summary>
    public void Execute_RPC(string p_RPCName, string p_target, params object[] objects)
    {
        //Script will not use any Photon RPCs if game is not multiplayer
        if (!_isRealtimeMultiplayer)
            return;

        RpcTarget target = RpcTarget.Others;

        //To target all
        if (p_target == "A")
        {
            target = RpcTarget.All;
        }
        else if (p_target == "O")
        {
            target = RpcTarget.Others;
        }
        //To target specific player
        else
        {
            // A nickname found in the room gets the RPC alone.
            foreach (var kvp in PhotonNetwork.CurrentRoom.Players)
            {
                if (kvp.Value.NickName == p_target)
                {
                    _photonView.RPC(p_RPCName, kvp.Value, new object[] { StaticClass.ConvertObjectToByteArray(objects) });
                    return;
                }
            }
        }

        // A nickname not found in the room falls through to the default, so the RPC goes to all
        // other clients.
        _photonView.RPC(p_RPCName, target, new object[] { StaticClass.ConvertObjectToByteArray(objects) });
    }

    /// <summary>
    /// Payload: Tile, short x, short y and an optional ActionTypes. The tile's static fields are
    /// copied over the local tile, the VP follow-up for that action runs, and then VP ownership is
    /// reconciled. Any exception inside the try only shows an error message.
    /// </summary>
    [PunRPC]
    public void RPC_SyncTile(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        Tile data = (Tile)fullData[0];
        short posX = (short)fullData[1];
        short posY = (short)fullData[2];

        ActionTypes actionType = ActionTypes.NONE;
        // The fourth item is only read when it really is an ActionTypes, so three-item payloads
        // run no follow-up.
        if (fullData.Length >= 4)
            if (fullData[3].GetType() == typeof(ActionTypes))
                actionType = (ActionTypes)fullData[3];

        try
        {
            GameData.GetInstance().map.TilesTable[posX, posY].Name = data.Name;
            GameData.GetInstance().map.TilesTable[posX, posY].Type = data.Type;
            GameData.GetInstance().map.TilesTable[posX, posY].Season = data.Season;
            GameData.GetInstance().map.TilesTable[posX, posY].FilterType = data.FilterType;
            GameData.GetInstance().map.TilesTable[posX, posY].CityName = data.CityName;
            GameData.GetInstance().map.TilesTable[posX, posY].Capturable = data.Capturable;
            GameData.GetInstance().map.TilesTable[posX, posY].IsReinforcementTile = data.IsReinforcementTile;
            GameData.GetInstance().map.TilesTable[posX, posY].CanFreezeInWinter = data.CanFreezeInWinter;
            GameData.GetInstance().map.TilesTable[posX, posY].Manpower = data.Manpower;
            GameData.GetInstance().map.TilesTable[posX, posY].OccupiedManpower = data.OccupiedManpower;
            GameData.GetInstance().map.TilesTable[posX, posY].MoneyProductionPerTurn = data.MoneyProductionPerTurn;
            GameData.GetInstance().map.TilesTable[posX, posY].OccupiedMoneyProductionPerTurn = data.OccupiedMoneyProductionPerTurn;
            GameData.GetInstance().map.TilesTable[posX, posY].OriginalCountryOwner = data.OriginalCountryOwner;
            GameData.GetInstance().map.TilesTable[posX, posY].IsBridgeDestroyed = data.IsBridgeDestroyed;
            GameData.GetInstance().map.TilesTable[posX, posY].NumberOfTurnsAtLowProd = data.NumberOfTurnsAtLowProd;
            GameData.GetInstance().map.TilesTable[posX, posY].NumberOfTurnsSinceVPGotCaptured = data.NumberOfTurnsSinceVPGotCaptured;

            // These follow-ups repeat on the receiver what the ADD_VP, REMOVE_VP and SET_TILE_NAME
            // actions do on the master.
            if (actionType != ActionTypes.NONE)
            {
                if(actionType == ActionTypes.SET_TILE_NAME)
                {
                    if (string.IsNullOrEmpty(GameData.GetInstance().map.TilesTable[posX, posY].CityName))
                        Destroy(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.cityNameGO);
                    else
                        GameData.GetInstance().map.TilesTable[posX, posY].tileGO.SetCityName();
                }
                else if (actionType == ActionTypes.ADD_VP)
                {
                    if (GameData.GetInstance().FindPlayerByName(data.OwnerName, out Player playerCapturing))
                    {
                        GameData.GetInstance().map.TilesTable[posX, posY].IsVictoryPoint = true;
                        GameData.GetInstance().map.TilesTable[posX, posY].ownerPlayer = playerCapturing;
                        GameData.GetInstance().map.TilesTable[posX, posY].OwnerName = playerCapturing.Name;
                        GameData.GetInstance().map.TilesTable[posX, posY].terrainOwner = playerCapturing;
                        GameData.GetInstance().map.TilesTable[posX, posY].NumberOfTurnsSinceVPGotCaptured = 0;

                        GameData.GetInstance().map.TilesTable[posX, posY].tileGO.SetVPFlag();

                        MapGO.instance.UpdateVpsList();
                        MapGO.radarDetections = new HashSet<TileGO>();
                        MapGO.sonarDetections = new HashSet<TileGO>();
                        MapGO.PlaceFogOfWarEverywhere();
                        MapGO.RemoveFogOfWarAroundVictoryPoint();
                        MapGO.RemoveFogOfWarAroundUnits();
                        MapGO.RemoveBordersFOW();
                        MapGO.instance.DrawBordersOnMap();
                        MapGO.CheckIfEndOfScenario();
                        UIManager.instance.UpdateVPtext();
                    }
                }
                else if (actionType == ActionTypes.REMOVE_VP)
                {
                    GameData.GetInstance().map.TilesTable[posX, posY].IsVictoryPoint = false;
                    GameData.GetInstance().map.TilesTable[posX, posY].SecondaryObjective = false;
                    GameData.GetInstance().map.TilesTable[posX, posY].PrimaryObjective = false;
                    GameData.GetInstance().map.TilesTable[posX, posY].ownerPlayer = null;
                    GameData.GetInstance().map.TilesTable[posX, posY].OwnerName = null;

                    if (GameData.GetInstance().map.TilesTable[posX, posY].tileGO.flagGO != null)
                        Destroy(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.flagGO);

                    MapGO.instance.UpdateVpsList();
                    MapGO.radarDetections = new HashSet<TileGO>();
                    MapGO.sonarDetections = new HashSet<TileGO>();
                    MapGO.PlaceFogOfWarEverywhere();
                    MapGO.RemoveFogOfWarAroundVictoryPoint();
                    MapGO.RemoveFogOfWarAroundUnits();
                    MapGO.RemoveBordersFOW();
                    MapGO.instance.DrawBordersOnMap();
                    MapGO.CheckIfEndOfScenario();
                    UIManager.instance.UpdateVPtext();
                }
            }

            // A tile that becomes a VP here takes the sender's owner name and the matching local
            // player. On a tile that was already a VP only the owner name is updated, with its
            // flag redrawn.
            if (data.IsVictoryPoint)
            {
                if (!GameData.GetInstance().map.TilesTable[posX, posY].IsVictoryPoint)
                {
                    GameData.GetInstance().map.TilesTable[posX, posY].IsVictoryPoint = data.IsVictoryPoint;
                    GameData.GetInstance().map.TilesTable[posX, posY].OwnerName = data.OwnerName;
                    GameData.GetInstance().FindPlayerByName(GameData.GetInstance().map.TilesTable[data.PosX, data.PosY].OwnerName, out Player player);
                    GameData.GetInstance().map.TilesTable[posX, posY].ownerPlayer = player;

                    GameData.GetInstance().map.TilesTable[posX, posY].tileGO.SetSprite();
                    GameData.GetInstance().map.TilesTable[posX, posY].tileGO.SetVPFlag();
                }
                else
                {
                    if (data.OwnerName != GameData.GetInstance().map.TilesTable[posX, posY].OwnerName)
                    {
                        GameData.GetInstance().map.TilesTable[posX, posY].OwnerName = data.OwnerName;
                        GameData.GetInstance().map.TilesTable[posX, posY].tileGO.SetVPFlag();
                    }
                }
            }

            // The sprite is redrawn in every case, since name, type and season may all have
            // changed.
            GameData.GetInstance().map.TilesTable[posX, posY].tileGO.SetSprite();
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " sync tile", 2f);
        }
    }

    /// <summary>
    /// Payload: Unit and a bool. The local unit is found by owner name and ID and its stats, flags
    /// and counters are overwritten. A unit that is not in reserve and has a GameObject then gets
    /// SetSprite when the bool is true and UpdateAllUnitsInfo when it is false.
    /// </summary>
    [PunRPC]
    public void RPC_SyncUnit(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        Unit localUnit = (Unit)fullData[0];
        bool moveAfter = (bool)fullData[1];

        try
        {
            if (GameData.GetInstance().FindPlayerByName(localUnit.OwnerName, out Player player))
            {
                foreach (Unit unit in player.ListOfUnits)
                {
                    if (unit.ID == localUnit.ID)
                    {
                        unit.Name = localUnit.Name;
                        unit.CustomName = localUnit.CustomName;
                        unit.CurrHP = localUnit.CurrHP;
                        unit.MaxHP = localUnit.MaxHP;
                        unit.Cost = localUnit.Cost;
                        unit.CustomCost = localUnit.CustomCost;
                        unit.UpkeepValue = localUnit.UpkeepValue;
                        unit.CustomUpkeepValue = localUnit.CustomUpkeepValue;
                        unit.StuffThatHappened = localUnit.StuffThatHappened;
                        unit.MaxPurchaseTime = localUnit.MaxPurchaseTime;
                        unit.TampAutonomy = localUnit.TampAutonomy;
                        unit.TampMaxAutonomy = localUnit.TampMaxAutonomy;
                        unit.TampMaxMP = localUnit.TampMaxMP;
                        unit.TampMP = localUnit.TampMP;
                        unit.CurrAmmo = localUnit.CurrAmmo;
                        unit.MaxAmmo = localUnit.MaxAmmo;
                        unit.CurrAutonomy = localUnit.CurrAutonomy;
                        unit.MaxAutonomy = localUnit.MaxAutonomy;
                        unit.TotalDistance = localUnit.TotalDistance;
                        unit.TotalKill = localUnit.TotalKill;
                        unit.HasBuilt = localUnit.HasBuilt;
                        unit.FilterType = localUnit.FilterType;
                        unit.OriginalType = localUnit.OriginalType;
                        unit.XP = localUnit.XP;
                        unit.Lvl = localUnit.Lvl;
                        unit.Hero = localUnit.Hero;
                        unit.IsPoliticalUnit = localUnit.IsPoliticalUnit;
                        unit.TileBuilding = localUnit.TileBuilding;
                        unit.Range = localUnit.Range;
                        unit.Visibility = localUnit.Visibility;
                        unit.SoftDamage = localUnit.SoftDamage;
                        unit.HardDamage = localUnit.HardDamage;
                        unit.AirDamage = localUnit.AirDamage;
                        unit.Armour = localUnit.Armour;
                        unit.BaseSoftDamage = localUnit.BaseSoftDamage;
                        unit.BaseHardDamage = localUnit.BaseHardDamage;
                        unit.BaseAirDamage = localUnit.BaseAirDamage;
                        unit.IsRecon = localUnit.IsRecon;
                        unit.IsMineFlail = localUnit.IsMineFlail;
                        unit.IsParatrooper = localUnit.IsParatrooper;
                        unit.IsPartisans = localUnit.IsPartisans;
                        unit.IsCarrier = localUnit.IsCarrier;
                        unit.IsCatapultPlane = localUnit.IsCatapultPlane;
                        unit.IsCavalry = localUnit.IsCavalry;
                        unit.IsArmouredTrain = localUnit.IsArmouredTrain;
                        unit.IsSupplyDepot = localUnit.IsSupplyDepot;
                        unit.CanLayMines = localUnit.CanLayMines;
                        unit.IsWinterSpecialized = localUnit.IsWinterSpecialized;
                        unit.IsPatrolBoat = localUnit.IsPatrolBoat;
                        unit.IsPrototype = localUnit.IsPrototype;
                        unit.IsMountaineer = localUnit.IsMountaineer;
                        unit.AsleepState = localUnit.AsleepState;
                        unit.IsLaunchSite = localUnit.IsLaunchSite;
                        unit.IsMissile = localUnit.IsMissile;
                        unit.ActionPoints = localUnit.ActionPoints;
                        unit.HasTorpedo = localUnit.HasTorpedo;
                        unit.HasRockets = localUnit.HasRockets;
                        unit.HasBombs = localUnit.HasBombs;
                        unit.HasABomb = localUnit.HasABomb;
                        unit.HasDropTank = localUnit.HasDropTank;
                        unit.HasFlamethrower = localUnit.HasFlamethrower;
                        unit.HasSonar = localUnit.HasSonar;
                        unit.IsEliteUnit = localUnit.IsEliteUnit;
                        unit.IsMechanized = localUnit.IsMechanized;
                        unit.IsMotorized = localUnit.IsMotorized;
                        unit.IsHorsed = localUnit.IsHorsed;
                        unit.IsOnBoat = localUnit.IsOnBoat;
                        unit.IsDestroyer = localUnit.IsDestroyer;
                        unit.CanBeRefueledOnCarrier = localUnit.CanBeRefueledOnCarrier;
                        unit.IsRADAR = localUnit.IsRADAR;
                        unit.IsConvoy = localUnit.IsConvoy;
                        unit.BuiltByEngineers = localUnit.BuiltByEngineers;
                        unit.IsCommander = localUnit.IsCommander;
                        unit.EntrenchmentLevel = localUnit.EntrenchmentLevel;
                        unit.Morale = localUnit.Morale;
                        unit.CanCarryABomb = localUnit.CanCarryABomb;
                        unit.CanCarryABomb = localUnit.CanCarryABomb;
                        unit.CanCarryDropTank = localUnit.CanCarryDropTank;
                        unit.CanCarryRockets = localUnit.CanCarryRockets;
                        unit.CanCarryTorpedo = localUnit.CanCarryTorpedo;
                        unit.CanCatapultPlanes = localUnit.CanCatapultPlanes;
                        unit.CoastalBattery = localUnit.CoastalBattery;
                        unit.IsPontoonBridge = localUnit.IsPontoonBridge;
                        unit.IsArmourObstacle = localUnit.IsArmourObstacle;
                        unit.IsEngineers = localUnit.IsEngineers;
                        unit.IsAmphibious = localUnit.IsAmphibious;
                        unit.NoCapture = localUnit.NoCapture;
                        unit.NoLendLease = localUnit.NoLendLease;
                        unit.PermanentDeath = localUnit.PermanentDeath;
                        unit.ImmuneToWinterDamage = localUnit.ImmuneToWinterDamage;
                        unit.AIPurchaseChanceOverride = localUnit.AIPurchaseChanceOverride;
                        unit.CanAttackShips = localUnit.CanAttackShips;
                        unit.IsDropable = localUnit.IsDropable;
                        unit.CommanderTargets = localUnit.CommanderTargets;
                        unit.AAKill = localUnit.AAKill;
                        unit.AntitankKill = localUnit.AntitankKill;
                        unit.ArtilleryKill = localUnit.ArtilleryKill;
                        unit.BoatKill = localUnit.BoatKill;
                        unit.CASKill = localUnit.CASKill;
                        unit.FighterKill = localUnit.FighterKill;
                        unit.HeavyBomberKill = localUnit.HeavyBomberKill;
                        unit.InfantryKill = localUnit.InfantryKill;
                        unit.TankKill = localUnit.TankKill;
                        unit.Waypoints = localUnit.Waypoints;
                        unit.IsReserve = localUnit.IsReserve;
                        unit.HasMoved = localUnit.HasMoved;
                        unit.HasAttacked = localUnit.HasAttacked;
                        unit.AttackedAmountThisTurn = localUnit.AttackedAmountThisTurn;
                        unit.FacingRotation = localUnit.FacingRotation;
                        unit.AllowedRotation = localUnit.AllowedRotation;

                        // Only the owner name changes; the unit stays in the list of the player it
                        // was found under.
                        if (unit.OwnerName != localUnit.OwnerName)
                            unit.OwnerName = localUnit.OwnerName;

                        if (!unit.IsReserve && unit.unitGO)
                        {
                            if (moveAfter)
                                unit.unitGO.SetSprite();
                            else
                                unit.unitGO.UpdateAllUnitsInfo();
                        }
                        // IDs are unique within a player's list, so the search stops at the first
                        // match.
                        break;
                    }
                }
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " sync unit", 2f);
        }
    }

    /// <summary>
    /// Overwrites the local player with the same name using the sender's money, manpower, HQ
    /// points, policies, research, relations, truces and statistics. The collections from the
    /// payload replace the local ones.
    /// </summary>
    [PunRPC]
    public void RPC_SyncPlayer(byte[] bytes)
    {
        Player localPlayer = (Player)((object[])StaticClass.ConvertByteArrayToObject(bytes))[0];
        try
        {
            if (GameData.GetInstance().FindPlayerByName(localPlayer.Name, out Player player))
            {
                player.Faction = localPlayer.Faction;
                player.MoneyAmount = localPlayer.MoneyAmount;
                player.SetAvailableManpower(localPlayer.ManpowerAvailable);
                player.HighCommandPoints = localPlayer.HighCommandPoints;
                player.ListActivePolicies = localPlayer.ListActivePolicies;
                player.CurrentUnitsResearch = localPlayer.CurrentUnitsResearch;
                player.ListOfUnitsResearched = localPlayer.ListOfUnitsResearched;
                player.NumberOfVPEverConquered = localPlayer.NumberOfVPEverConquered;
                player.NumberOfAvailableResearchPoints = localPlayer.NumberOfAvailableResearchPoints;
                player.OOBautoSupplies = localPlayer.OOBautoSupplies;
                player.LineDatas = localPlayer.LineDatas;
                player.UnitCategoriesQuantity = localPlayer.UnitCategoriesQuantity;

                player.TurnUnitsLost = localPlayer.TurnUnitsLost;
                player.TurnUnitsDestroyed = localPlayer.TurnUnitsDestroyed;
                player.TurnUnitsBought = localPlayer.TurnUnitsBought;
                player.TurnMoneyEarned = localPlayer.TurnMoneyEarned;
                player.TurnMoneySpent = localPlayer.TurnMoneySpent;
                player.TotalMoneyEarned = localPlayer.TotalMoneyEarned;
                player.TotalMoneySpent = localPlayer.TotalMoneySpent;
                player.TotalUnitsBought = localPlayer.TotalUnitsBought;
                player.TotalUnitsDestroyed = localPlayer.TotalUnitsDestroyed;
                player.TotalUnitsLost = localPlayer.TotalUnitsLost;
                player.PlayersAtWar = localPlayer.PlayersAtWar;
                player.AlliedPlayers = localPlayer.AlliedPlayers;
                player.Truces = localPlayer.Truces;
                player.Stats = localPlayer.Stats;
                player.IncomeModifier = localPlayer.IncomeModifier;
                player.EventMoneyToProcess = localPlayer.EventMoneyToProcess;
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " sync player", 2f);
        }
    }

    /// <summary>
    /// Other clients land here when someone ends a turn. The AI flag and panel are cleared, then
    /// NextTurn(false) runs locally without sending the RPCs again.
    /// </summary>
    [PunRPC]
    public void RPC_EndTurn(byte[] bytes)
    {
        AI.isPlaying = false;
        AI.instance.AIplayingPanel.SetActive(false);
        NextTurn(false);
    }

    /// <summary>
    /// Payload: player name and new country. Mirrors COUNTRY_CHANGE: message, country, VP flags,
    /// borders and unit sprites.
    /// </summary>
    [PunRPC]
    public void RPC_CountryChange(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        string playerName = (string)fullData[0];
        string newCountryName = (string)fullData[1];

        try
        {
            if (GameData.GetInstance().FindPlayerByName(playerName, out Player player))
            {
                UIManager.ShowRelationshipChangeMessage(player.Country, "", LocalizationManager.Translate("notif-country change") + StaticClass.GetLocalizedCountry(newCountryName));
                player.Country = newCountryName;
                for (int x = 0; x < GameData.GetInstance().map.SizeX; x++)
                {
                    for (int y = 0; y < GameData.GetInstance().map.SizeY; y++)
                    {
                        if (GameData.GetInstance().map.TilesTable[x, y].IsVictoryPoint && GameData.GetInstance().map.TilesTable[x, y].OwnerName == player.Name)
                        {
                            GameData.GetInstance().map.TilesTable[x, y].tileGO.SetVPFlag();
                        }
                    }
                }
                MapGO.instance.DrawBordersOnMap();

                foreach (Unit unit in player.ListOfUnits)
                {
                    if (unit.unitGO)
                        unit.unitGO.SetSprite();
                }
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " country change", 2f);
        }
    }

    /// <summary>
    /// Payload: ID, owner and start x, y of the first unit, then ID, owner and destination x, y of
    /// the second. The first unit moves to the destination and the second to the start. Each tile
    /// slot is overwritten rather than cleared, because the other unit takes it.
    /// </summary>
    [PunRPC]
    public void RPC_SwapUnits(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        int unitID1 = (int)fullData[0]; string unitOwnerName1 = (string)fullData[1]; short startingPointX = (short)fullData[2]; short startingPointY = (short)fullData[3];
        int unitID2 = (int)fullData[4]; string unitOwnerName2 = (string)fullData[5]; short destinationPointX = (short)fullData[6]; short destinationPointY = (short)fullData[7];

        //Move Unit1 from start to destination
        try
        {
            if (GameData.GetInstance().FindPlayerByName(unitOwnerName1, out Player player1))
            {
                foreach (Unit unit in player1.ListOfUnits)
                {
                    if (unit.ID == unitID1)
                    {
                        if (unit.Type == "Plane")
                        {
                            GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].AirUnit = unit;
                            GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].tileGO.airUnitGO = unit.unitGO;
                        }
                        else
                        {
                            GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].GroundUnit = unit;
                            GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].tileGO.groundUnitGO = unit.unitGO;
                        }
                        // Units sit at z = −1 in front of their tiles.
                        unit.unitGO.tileGO = GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].tileGO;
                        unit.unitGO.transform.position = new Vector3(GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].tileGO.transform.position.x,
                            GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].tileGO.transform.position.y, -1.0f);
                        break;
                    }
                }
            }

            //Move Unit2 from destination to start
            if (GameData.GetInstance().FindPlayerByName(unitOwnerName2, out Player player2))
            {
                foreach (Unit unit in player2.ListOfUnits)
                {
                    if (unit.ID == unitID2)
                    {
                        if (unit.Type == "Plane")
                        {
                            GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].AirUnit = unit;
                            GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO.airUnitGO = unit.unitGO;
                        }
                        else
                        {
                            GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].GroundUnit = unit;
                            GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO.groundUnitGO = unit.unitGO;
                        }
                        unit.unitGO.tileGO = GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO;
                        unit.unitGO.transform.position = new Vector3(GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO.transform.position.x,
                            GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO.transform.position.y, -1.0f);
                        break;
                    }
                }
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " swap units", 2f);
        }
    }

    /// <summary>
    /// Payload: start x, y, unit ID, owner, destination x, y. The unit's layer slot is cleared on
    /// the start tile and set on the destination. The fog left by a unit of the other layer on the
    /// start tile is refreshed, then the moved unit is shown with its own fog.
    /// </summary>
    [PunRPC]
    public void RPC_MoveUnit(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        short startingPointX = (short)fullData[0];
        short startingPointY = (short)fullData[1];
        int unitID = (int)fullData[2];
        string unitOwnerName = (string)fullData[3];
        short destinationPointX = (short)fullData[4];
        short destinationPointY = (short)fullData[5];

        try
        {
            if (!GameData.GetInstance().FindPlayerByName(unitOwnerName, out Player player))
                return;

            foreach (Unit unit in player.ListOfUnits)
            {
                if (unit.ID == unitID)
                {
                    if (unit.Type == "Plane")
                    {
                        GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO.airUnitGO = null;
                        GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].AirUnit = null;
                        GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].tileGO.airUnitGO = unit.unitGO;
                        GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].AirUnit = unit;

                        //Remove FOW around the unit from the other type of unit if it exists (ex: artillery going up on a mountain, we remove the FOW created by the artillery)
                        if (GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO.groundUnitGO != null)
                        {
                            GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO.groundUnitGO.RemoveFogOfWarAroundUnit();
                        }
                    }
                    else
                    {
                        GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO.groundUnitGO = null;
                        GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].GroundUnit = null;
                        GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].tileGO.groundUnitGO = unit.unitGO;
                        GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].GroundUnit = unit;

                        //Remove FOW around the unit from the other type of unit if it exists (ex. a plane taking off with a destroyer onto the same island)
                        if (GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO.airUnitGO != null)
                        {
                            GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO.airUnitGO.RemoveFogOfWarAroundUnit();
                        }
                    }
                    unit.unitGO.tileGO = GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].tileGO;

                    // The layer being moved is shown, so a plane or ground unit that was hidden
                    // under the other layer becomes visible.
                    UIManager.showAirUnit = unit.Type == "Plane";
                    UIManager.instance.ShowHideAirGroundUnit(false);
                    unit.unitGO.gameObject.SetActive(true);
                    unit.unitGO.RemoveFogOfWarAroundUnit();

                    // The camera follows when the destination is visible and the player follows AI
                    // moves or the mover is human.
                    if (PlayerSettings.GetInstance().FollowAIMoves || !unit.OwnerPlayer.IsComputer)
                        if (!GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].tileGO.isInFogOfWar)
                            UIManager.instance.StartCoroutine(UIManager.instance.CenterCameraOnUnitCoroutine(Camera.main.transform.position,
                                new Vector3(GameData.GetInstance().map.TilesTable[destinationPointX,
                                    destinationPointY].tileGO.transform.position.x,
                                    GameData.GetInstance().map.TilesTable[destinationPointX,
                                    destinationPointY].tileGO.transform.position.y, Camera.main.transform.position.z), 0.2f));

                    // With quick movement off the unit slides along; otherwise it snaps onto its
                    // new tile at once.
                    if (!PlayerSettings.GetInstance().IsQuickMovement)
                        StartCoroutine(CR_MoveUnitToTile(unit.unitGO,
                            GameData.GetInstance().map.TilesTable[startingPointX, startingPointY].tileGO,
                            GameData.GetInstance().map.TilesTable[destinationPointX, destinationPointY].tileGO)
                            );
                    else
                        unit.unitGO.transform.position = new Vector3(unit.unitGO.tileGO.transform.position.x, unit.unitGO.tileGO.transform.position.y, -1.0f);

                    break;
                }
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " move unit", 2f);
        }
    }

    /// <summary>
    /// Slides the unit from one tile to the next at 25 world units per second, rotating it toward
    /// the target. The fraction is elapsed × 25 / distance, and the loop ends at 0.98 before
    /// snapping onto the unit's tile. Tiles 5 units apart take about 0.98 × 5 / 25 = 0.196 seconds.
    /// </summary>
    private IEnumerator CR_MoveUnitToTile(UnitGO unitGO, TileGO departTileGO, TileGO arrivalTileGO)
    {
        float startTime = Time.time;
        float distCovered = 0;
        while (distCovered < 0.98f)
        {
            yield return new WaitForSeconds(0.01f);
            unitGO.RotateUnit(departTileGO, arrivalTileGO);
            distCovered = (Time.time - startTime) * 25.0f / Vector3.Distance(departTileGO.transform.position, arrivalTileGO.transform.position);
            unitGO.transform.position = Vector3.Lerp(new Vector3(departTileGO.transform.position.x, departTileGO.transform.position.y, -1.0f), new Vector3(arrivalTileGO.transform.position.x, arrivalTileGO.transform.position.y, -1.0f), distCovered);
        }
        unitGO.transform.position = new Vector3(unitGO.tileGO.transform.position.x, unitGO.tileGO.transform.position.y, -1.0f);
    }

    /// <summary>
    /// Payload: ID, owner, skipXP, isSurrender. A surrender effect shows for 0.9 seconds when the
    /// tile is visible, then the unit is killed locally; the false argument passed to KillUnit is
    /// the same for every caller of this handler.
    /// </summary>
    [PunRPC]
    public void RPC_KillUnit(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        int unitID = (int)fullData[0];
        string unitOwnerName = (string)fullData[1];
        bool skipXP = (bool)fullData[2];
        bool isSurrender = (bool)fullData[3];

        try
        {
            if (!GameData.GetInstance().FindPlayerByName(unitOwnerName, out Player player))
                return;

            foreach (Unit unit in player.ListOfUnits)
            {
                if (unit.ID == unitID)
                {
                    if (isSurrender && !unit.unitGO.tileGO.isInFogOfWar)
                    {
                        GameObject newSurrender = Instantiate(Resources.Load<GameObject>("Surrender"));
                        newSurrender.transform.SetParent(unit.unitGO.tileGO.transform);

                        Destroy(newSurrender, 0.9f);
                        Vector3 vector3 = new Vector3(unit.unitGO.tileGO.transform.position.x + 2, unit.unitGO.tileGO.transform.position.y + 2, -5);
                        newSurrender.transform.position = vector3;
                    }
                    unit.unitGO.KillUnit(false, skipXP);
                    break;
                }
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " delete unit", 2f);
        }
    }

    /// <summary>
    /// Payload: ID and owner. A commander leaves the generals list. The other-layer unit on the
    /// tile is shown with its stack indicator hidden, and the tile's slot for this unit is cleared
    /// before its object is destroyed.
    /// </summary>
    [PunRPC]
    public void RPC_RedeployUnit(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        int unitID = (int)fullData[0];
        string unitOwnerName = (string)fullData[1];

        try
        {
            if (!GameData.GetInstance().FindPlayerByName(unitOwnerName, out Player player))
                return;

            foreach (Unit unit in player.ListOfUnits)
            {
                if (unit.ID == unitID)
                {
                    if (!unit.unitGO) break;

                    if (unit.IsCommander)
                        MapGO.listOfAllGeneralsOnTheMap.Remove(unit.unitGO);

                    //If this is an aircraft being redeploy on an airport, reset the other or last remaining unit as default unit allowed to move on this tile
                    if (unit.Type == "Plane")
                    {
                        if (unit.unitGO.tileGO.groundUnitGO != null)
                        {
                            unit.unitGO.tileGO.groundUnitGO.gameObject.SetActive(true);
                            unit.unitGO.tileGO.groundUnitGO.twoUnitsIndicatorGO.SetActive(false);
                        }
                        unit.unitGO.tileGO.tile.AirUnit = null;
                    }
                    else
                    {
                        if (unit.unitGO.tileGO.airUnitGO != null)
                        {
                            unit.unitGO.tileGO.airUnitGO.gameObject.SetActive(true);
                            unit.unitGO.tileGO.airUnitGO.twoUnitsIndicatorGO.SetActive(false);
                        }
                        unit.unitGO.tileGO.tile.GroundUnit = null;
                    }

                    Destroy(unit.unitGO.gameObject);
                    break;
                }
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " redeploy unit", 2f);
        }
    }

    /// <summary>
    /// Payload: ID and owner. Only the GameObject is destroyed, and a commander leaves the generals
    /// list; the tile links are left as they are.
    /// </summary>
    [PunRPC]
    public void RPC_DespawnUnit(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        int unitID = (int)fullData[0];
        string unitOwnerName = (string)fullData[1];

        try
        {
            if (!GameData.GetInstance().FindPlayerByName(unitOwnerName, out Player player))
                return;

            foreach (Unit unit in player.ListOfUnits)
            {
                if (unit.ID == unitID)
                {
                    if (!unit.unitGO) break;

                    if (unit.IsCommander)
                        MapGO.listOfAllGeneralsOnTheMap.Remove(unit.unitGO);

                    Destroy(unit.unitGO.gameObject);
                    break;
                }
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " despawn unit", 2f);
        }
    }

    /// <summary>
    /// Payload: x, y, Unit. The matching local unit is selected and the spawnable set is replaced
    /// by just the target tile before that tile's SpawnUnit runs. The camera follows a visible
    /// spawn when AI moves are followed or the owner is human.
    /// </summary>
    [PunRPC]
    public void RPC_SpawnUnit(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        short posX = (short)fullData[0];
        short posY = (short)fullData[1];
        Unit unitTarget = (Unit)fullData[2];


        try
        {
            if (!GameData.GetInstance().FindPlayerByName(unitTarget.OwnerName, out Player player))
                return;

            foreach (Unit unit in player.ListOfUnits)
            {
                if (unit.ID == unitTarget.ID)
                {
                    ReservePanelGO.selectedUnit = unit;
                    MapGO.listOfSpawnableTiles = new HashSet<TileGO> { GameData.GetInstance().map.TilesTable[posX, posY].tileGO };
                    GameData.GetInstance().map.TilesTable[posX, posY].tileGO.SpawnUnit(false, false);


                    if (!GameData.GetInstance().map.TilesTable[posX, posY].tileGO.isInFogOfWar)
                        if (PlayerSettings.GetInstance().FollowAIMoves || !unit.OwnerPlayer.IsComputer)
                            UIManager.instance.StartCoroutine(UIManager.instance.CenterCameraOnUnitCoroutine(Camera.main.transform.position, new Vector3(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.x,
                                GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.y, Camera.main.transform.position.z), 0.2f));
                }
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " spawn unit", 2f);
        }
    }

    /// <summary>
    /// Payload: x, y, Unit. The deserialized unit's OwnerPlayer is replaced by the local player
    /// found by name before the tile runs CaptureVP with it.
    /// </summary>
    [PunRPC]
    public void RPC_CaptureVP(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        short posX = (short)fullData[0];
        short posY = (short)fullData[1];
        Unit unitTarget = (Unit)fullData[2];

        GameData.GetInstance().FindPlayerByName(unitTarget.OwnerName, out Player player);
        unitTarget.OwnerPlayer = player;

        try
        {
            GameData.GetInstance().map.TilesTable[posX, posY].tileGO.CaptureVP(unitTarget);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " capture Victory Point", 2f);
        }
    }

    /// <summary>
    /// Payload: ID, owner and an action name. "Ship", "Train", "DropPara", "LoadPara" and
    /// "Submarine" pick the local call, each passed false; any other name does nothing.
    /// </summary>
    [PunRPC]
    public void RPC_EmbarkDisembark(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        int unitTargetID = (int)fullData[0];
        string unitTargetOwnerName = (string)fullData[1];
        string type = (string)fullData[2];

        try
        {
            if (!GameData.GetInstance().FindPlayerByName(unitTargetOwnerName, out Player player))
                return;

            foreach (Unit unit in player.ListOfUnits)
            {
                if (unit.ID == unitTargetID)
                {
                    if (unit.unitGO == null)
                    {
                        Debug.LogError("THIS UNIT DOESNT EXIST " + unit.ID);
                        return;
                    }

                    if (type == "Ship")
                        unit.unitGO.EmbarkDisembarkBoat(false);
                    else if (type == "Train")
                        unit.unitGO.EmbarkDisembarkTrain(false);
                    else if (type == "DropPara")
                        unit.unitGO.DropParachutist(false);
                    else if (type == "LoadPara")
                        unit.unitGO.LoadParachutists(false);
                    else if (type == "Submarine")
                        unit.unitGO.DiveUndiveSubmarine(false);
                    break;
                }
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " embark " + type, 2f);
        }
    }

    /// <summary>
    /// Payload: x, y and text. Damage text is only spawned over visible tiles, 3.5 units above the
    /// tile at z = −20.
    /// </summary>
    [PunRPC]
    public void RPC_ShowDamage(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        short posX = (short)fullData[0];
        short posY = (short)fullData[1];
        string dmgReceived = (string)fullData[2];

        try
        {
            if (GameData.GetInstance().map.TilesTable[posX, posY].tileGO.isInFogOfWar)
                return;

            DamageTextGO newText = Instantiate(Resources.Load<DamageTextGO>("Prefabs/UI/Damage_Text"));
            newText.transform.SetParent(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform);
            newText.GetComponent<TextMeshPro>().text = dmgReceived;
            Vector3 v3 = new Vector3(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.x, GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.y + 3.5f, -20);
            newText.transform.position = v3;
            newText.Animate();
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " show damage", 2f);
        }
    }

    /// <summary>
    /// Same payload form. The XP text rises 2.5 units over one second and is destroyed after 3.5
    /// seconds, only over visible tiles.
    /// </summary>
    [PunRPC]
    public void RPC_DisplayXP(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        short posX = (short)fullData[0];
        short posY = (short)fullData[1];
        string xpGiven = (string)fullData[2];

        try
        {
            if (GameData.GetInstance().map.TilesTable[posX, posY].tileGO.isInFogOfWar)
                return;

            GameObject newText = Instantiate(Resources.Load<GameObject>("Prefabs/UI/XP_Text"));
            newText.transform.SetParent(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform);
            newText.GetComponentInChildren<TextMeshPro>().text = xpGiven;
            Vector3 v3 = new Vector3(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.x, GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.y, -10);
            newText.transform.position = v3;
            LeanTween.move(newText, new Vector3(v3.x, v3.y + 2.5f, -10), 1.0f);
            Destroy(newText.gameObject, 3.5f);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " show XP", 2f);
        }
    }

    /// <summary>
    /// Payload: x, y and a byte level. The rank sprite is loaded from the path built with that
    /// level, scaled up from zero, raised 3 units and destroyed after 2 seconds.
    /// </summary>
    [PunRPC]
    public void RPC_DisplayLevelUp(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        short posX = (short)fullData[0];
        short posY = (short)fullData[1];
        byte lvlGiven = (byte)fullData[2];

        try
        {
            if (GameData.GetInstance().map.TilesTable[posX, posY].tileGO.isInFogOfWar)
                return;

            GameObject newText = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Level up"));
            newText.transform.SetParent(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform);
            Vector3 v3 = new Vector3(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.x + 2f, GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.y + 0.5f, 0);
            newText.transform.position = v3;
            newText.transform.localScale = Vector3.zero;
            newText.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>("UI/Ranks/" + lvlGiven);
            LeanTween.scale(newText, Vector3.one, .4f);
            LeanTween.move(newText, new Vector3(newText.transform.position.x, newText.transform.position.y + 3f, -10), 0.75f);
            Destroy(newText, 2f);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " show level up", 2f);
        }
    }

    /// <summary>
    /// Fuel loss text 2.5 units right of a visible tile, destroyed after 2 seconds.
    /// </summary>
    [PunRPC]
    public void RPC_DisplayFuelLoss(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        short posX = (short)fullData[0];
        short posY = (short)fullData[1];
        string fuelLost = (string)fullData[2];
        try
        {
            if (GameData.GetInstance().map.TilesTable[posX, posY].tileGO.isInFogOfWar)
                return;

            GameObject newText = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Fuel loss Text"));
            newText.transform.SetParent(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform);
            newText.GetComponentInChildren<TextMeshPro>().text = fuelLost;
            Vector3 v3 = new Vector3(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.x + 2.5f, GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.y, -10);
            newText.transform.position = v3;
            Destroy(newText.gameObject, 2f);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " attack unit", 2f);
        }
    }

    /// <summary>
    /// Ammo loss text 2.5 units right of and 1 above a visible tile, destroyed after 2 seconds.
    /// </summary>
    [PunRPC]
    public void RPC_DisplayAmmoLoss(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        short posX = (short)fullData[0];
        short posY = (short)fullData[1];
        string ammoLost = (string)fullData[2];

        try
        {
            if (GameData.GetInstance().map.TilesTable[posX, posY].tileGO.isInFogOfWar)
                return;


            GameObject newText = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Ammo loss Text"));
            newText.transform.SetParent(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform);
            newText.GetComponentInChildren<TextMeshPro>().text = ammoLost;
            Vector3 v3 = new Vector3(GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.x + 2.5f, GameData.GetInstance().map.TilesTable[posX, posY].tileGO.transform.position.y + 1, -10);
            newText.transform.position = v3;
            Destroy(newText.gameObject, 2f);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " display ammo loss", 2f);
        }
    }

    [PunRPC]
    public void RPC_AttackUnit(byte[] bytes)
    {
        //Whilst target unit is destroyed by the sync unit call, the attacker needs to be synced earlier to not overwrite variable such as action points, etc...
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);
        // Payload: attacker Unit and target Unit. Both local units are found by owner and ID, and
        // only XP, level, hero, HP, ammo, autonomy, attack state and entrenchment are copied.
        Unit localAttacker = (Unit)fullData[0];
        Unit localTarget = (Unit)fullData[1];

        UnitGO attackerGO = null;
        UnitGO targetGO = null;
        Unit attackerOwnerUnit = null;
        Unit targetOwnerUnit = null;

        try
        {
            if (!GameData.GetInstance().FindPlayerByName(localAttacker.OwnerName, out Player playerAttacker) || !GameData.GetInstance().FindPlayerByName(localTarget.OwnerName, out Player playerTarget))
                return;

            foreach (Unit unit in playerAttacker.ListOfUnits)
            {
                if (unit.ID == localAttacker.ID)
                {
                    attackerGO = unit.unitGO;
                    attackerOwnerUnit = unit;
                    break;
                }
            }

            foreach (Unit unit in playerTarget.ListOfUnits)
            {
                if (unit.ID == localTarget.ID)
                {
                    targetGO = unit.unitGO;
                    targetOwnerUnit = unit;
                    break;
                }
            }

            // If either unit is missing locally nothing is copied.
            if (attackerOwnerUnit == null || targetOwnerUnit == null)
                return;

            targetOwnerUnit.XP = localTarget.XP;
            targetOwnerUnit.Lvl = localTarget.Lvl;
            targetOwnerUnit.Hero = localTarget.Hero;
            targetOwnerUnit.CurrHP = localTarget.CurrHP;
            targetOwnerUnit.CurrAmmo = localTarget.CurrAmmo;
            targetOwnerUnit.CurrAutonomy = localTarget.CurrAutonomy;
            targetOwnerUnit.HasAttacked = localTarget.HasAttacked;
            targetOwnerUnit.EntrenchmentLevel = localTarget.EntrenchmentLevel;

            attackerOwnerUnit.XP = localAttacker.XP;
            attackerOwnerUnit.Lvl = localAttacker.Lvl;
            attackerOwnerUnit.Hero = localAttacker.Hero;
            attackerOwnerUnit.CurrHP = localAttacker.CurrHP;
            attackerOwnerUnit.CurrAmmo = localAttacker.CurrAmmo;
            attackerOwnerUnit.CurrAutonomy = localAttacker.CurrAutonomy;
            attackerOwnerUnit.HasAttacked = localAttacker.HasAttacked;
            attackerOwnerUnit.EntrenchmentLevel = localAttacker.EntrenchmentLevel;

            // With both units present, their panels are refreshed and the target turns toward the
            // attacker. The attacker's tile is revealed when the target is visible, and the camera
            // centres on a visible attacker.
            if (attackerGO == null || targetGO == null)
                return;

            attackerGO.UpdateAllUnitsInfo();
            targetGO.UpdateAllUnitsInfo();
            targetGO.RotateAttackedUnit(targetGO, attackerGO);

            if (!targetGO.tileGO.isInFogOfWar)
                attackerGO.tileGO.RemoveFogOfWar();

            if (!attackerGO.tileGO.isInFogOfWar)
            {
                if (PlayerSettings.GetInstance().FollowAIMoves || !targetOwnerUnit.OwnerPlayer.IsComputer)
                    UIManager.instance.StartCoroutine(UIManager.instance.CenterCameraOnUnitCoroutine(CameraGO.instance.transform.position, new Vector3(attackerGO.tileGO.transform.position.x, attackerGO.tileGO.transform.position.y, CameraGO.instance.transform.position.z), 0.2f));
            }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " attack unit", 2f);
        }
    }

    /// <summary>
    /// Payload: x, y, sound and type. UI sounds play before the fog check and so are heard
    /// anywhere; movement and attack sounds only play for visible tiles.
    /// </summary>
    [PunRPC]
    public void RPC_PlaySound(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        short posX = (short)fullData[0];
        short posY = (short)fullData[1];
        string sound = (string)fullData[2];
        string type = (string)fullData[3];

        try
        {
            if (type == "UI")
                SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound(sound));

            if (GameData.GetInstance().map.TilesTable[posX, posY].tileGO.isInFogOfWar)
                return;

            if (type == "Movement")
                SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetMovementSound(sound));
            else if (type == "Attack")
                SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetAttackSound(sound));

        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " play sound", 2f);
        }
    }

    /// <summary>
    /// Payload: one float, written to the AI loading bar.
    /// </summary>
    [PunRPC]
    public void RPC_UpdateAIProgressBar(byte[] bytes)
    {
        float newVal = (float)((object[])StaticClass.ConvertByteArrayToObject(bytes))[0];
        try
        {
            AI.instance.loadingBar.value = newVal;
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " update AI progress bar", 2f);
        }
    }

    /// <summary>
    /// Payload: Unit. It is added to the named player. A unit that is not in reserve is linked both
    /// ways to any existing UnitGO with the same ID, found among inactive objects too, and its
    /// sprite redrawn.
    /// </summary>
    [PunRPC]
    public void RPC_AddUnit(byte[] bytes)
    {
        Unit unit = (Unit)((object[])StaticClass.ConvertByteArrayToObject(bytes))[0];
        try
        {
            if (!GameData.GetInstance().FindPlayerByName(unit.OwnerName, out Player player))
                return;
            player.AddUnit(unit, false);
            if (!unit.IsReserve)
                foreach (Unit unitTest in player.ListOfUnits)
                    if (unit.ID == unitTest.ID)
                    {
                        foreach (UnitGO unitGO in UIManager.instance.unitsParent.GetComponentsInChildren<UnitGO>(true))
                            if (unit.ID == unitGO.unit.ID)
                            {
                                unitGO.unit = unit;
                                unit.unitGO = unitGO;
                                unit.unitGO.SetSprite();
                                break;
                            }
                        break;
                    }
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " add unit", 2f);
        }
    }

    /// <summary>
    /// Payload: Unit and player name; removal goes through RemoveUnit with false.
    /// </summary>
    [PunRPC]
    public void RPC_RemoveUnit(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        Unit unit = (Unit)fullData[0];
        string playerName = (string)fullData[1];
        try
        {
            if (GameData.GetInstance().FindPlayerByName(playerName, out Player player))
                player.RemoveUnit(unit, false);
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " remove unit", 2f);
        }
    }

    /// <summary>
    /// The whole notification list is replaced by the received one.
    /// </summary>
    [PunRPC]
    public void RPC_SyncNotifications(byte[] bytes)
    {
        List<Notification> notifs = (List<Notification>)((object[])StaticClass.ConvertByteArrayToObject(bytes))[0];
        try
        {
            GameData.GetInstance().map.Notifications = notifs;
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " sync notifications", 2f);
        }
    }

    /// <summary>
    /// The whole event list is replaced; ProcessEvents sends it from the master once per round.
    /// </summary>
    [PunRPC]
    public void RPC_SyncEvents(byte[] bytes)
    {
        List<Event> events = (List<Event>)((object[])StaticClass.ConvertByteArrayToObject(bytes))[0];
        try
        {
            GameData.GetInstance().map.Events = events;
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " sync events", 2f);
        }
    }

    /// <summary>
    /// Payload: two countries and text. The message is shown and the fog rebuilt, as the
    /// relationship actions do on the master.
    /// </summary>
    [PunRPC]
    public void RPC_ShowRelationshipWindow(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        string country1 = (string)fullData[0];
        string country2 = (string)fullData[1];
        string text = (string)fullData[2];

        try
        {
            UIManager.ShowRelationshipChangeMessage(country1, country2, text);
            MapGO.radarDetections = new HashSet<TileGO>();
            MapGO.sonarDetections = new HashSet<TileGO>();
            MapGO.PlaceFogOfWarEverywhere();
            MapGO.RemoveFogOfWarAroundVictoryPoint();
            MapGO.RemoveFogOfWarAroundUnits();
            MapGO.RemoveBordersFOW();
        }
        catch
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-RPC processing") + " show relationship window", 2f);
        }
    }

    /// <summary>
    /// Payload: GameData and a bool. Map, players and settings replace the local ones. Past turn 1
    /// the session is marked as a loaded game, so the next Start skips income and the notification
    /// purge. The scene is then reloaded through Photon so Start runs on the new data.
    /// </summary>
    [PunRPC]
    public void RPC_SyncMap(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);

        try
        {
            GameData data = (GameData)fullData[0];
            GameData.GetInstance().map = data.map;
            GameData.GetInstance().listOfPlayers = data.listOfPlayers;
            GameData.GetInstance().gameSettings = data.gameSettings;
            if (GameData.GetInstance().map.turnCount > 1)
                MainMenu.isLoadedGame = true;

            PhotonNetwork.LoadLevel(SceneManager.GetActiveScene().buildIndex);
        }
        catch (Exception e)
        {
            UIManager.ShowMessage(e.Message, 2f);
        }
    }

    /// <summary>
    /// Payload: player name and line list. The player's drawings are replaced and spawned again.
    /// </summary>
    [PunRPC]
    public void RPC_SyncLineDatas(byte[] bytes)
    {
        object[] fullData = (object[])StaticClass.ConvertByteArrayToObject(bytes);
        try
        {
            string playerName = (string)fullData[0];
            List<LineData> lines = (List<LineData>)fullData[1];
            if (GameData.GetInstance().FindPlayerByName(playerName, out Player player))
            {
                player.LineDatas = lines;
                DrawingManager.instance.SpawnLinesForPlayer(player);
            }
        }
        catch (Exception e)
        {
            UIManager.ShowMessage(e.Message, 2f);
        }
    }

    /// <summary>
    /// Disconnects from Photon on quit; OnDisconnected ignores this client-side cause, so no
    /// reconnect dialog appears.
    /// </summary>
    private void OnApplicationQuit()
    {
        PhotonNetwork.Disconnect();
    }
}
