using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The scenes of the build, by build index: each is the list of the project's MonoBehaviours
    /// that the other classes of that scene expect to find (their singletons). The order is the
    /// order of Awake: SoundManager before MainMenu (PlayerSettings.Load uses it), MainMenu before
    /// SteamManager (which reads MainMenu.isDemo), MainMenu before Settings (the locale); Turns before MapGO (whose Awake
    /// asks Turns.instance for the weather); ReservePanelGO before MapEditorGO (whose Awake places a
    /// loaded map's units through ReservePanelGO.instance).
    /// </summary>
    public static class Scenes
    {
        public static readonly Type[] MainMenuScene =
        {
            typeof(StaticClass), typeof(SoundManager), typeof(MainMenu), typeof(SteamManager),
            typeof(Settings), typeof(SceneTranslator), typeof(TwoPlayers), typeof(CampaignGO),
            typeof(LoadGO), typeof(LeaderboardGO), typeof(AchievementsUI), typeof(MapEditorMenu),
            typeof(MapGeneratorGO), typeof(ModPanelGO), typeof(ModManagerGO), typeof(TileEditor),
            typeof(CountryEditor), typeof(HeroesEditor), typeof(MultiplayerChat), typeof(MultiplayerMenu),
        };

        public static readonly Type[] GameScene =
        {
            typeof(StaticClass), typeof(SoundManager), typeof(UIManager), typeof(Turns),
            typeof(MapGO), typeof(AI), typeof(CameraGO), typeof(StoreGO), typeof(ReservePanelGO),
            typeof(OrderOfBattleGO), typeof(TechTreeGO), typeof(PoliciesGO), typeof(DiplomacyGO),
            typeof(GraphPanelGO), typeof(NotificationManager), typeof(InGameSaveLoadGO), typeof(DrawingManager),
            typeof(MapOverlayManager), typeof(NewMinimap), typeof(CloudManager), typeof(TilesManagerGO),
            typeof(LastTurnSummaryUI), typeof(MultiplayerChat), typeof(Settings), typeof(SceneTranslator), typeof(WeatherTooltipGO), typeof(IronmanTooltip),
        };

        public static readonly Type[] MapEditorScene =
        {
            typeof(StaticClass), typeof(SoundManager), typeof(ReservePanelGO), typeof(MapEditorGO), typeof(TileEditorGO),
            typeof(EventPanelGO), typeof(CameraGO), typeof(StoreGO),
            typeof(Settings), typeof(SceneTranslator),
        };

        /// <summary>
        /// The panels: the GameObject field that names a panel is the object that holds that
        /// panel's behaviour, and the panel is closed when the scene starts (the button that
        /// opens it runs its OnEnable).
        /// </summary>
        public static readonly (Type owner, string field, Type panel)[] Panels =
        {
            (typeof(MainMenu), "newCampaignPanel", typeof(CampaignGO)),
            (typeof(MainMenu), "twoPlayers_Panel", typeof(TwoPlayers)),
            (typeof(MainMenu), "multiplayer_Panel", typeof(MultiplayerMenu)),
            (typeof(MainMenu), "modManager_Panel", typeof(ModManagerGO)),
            (typeof(MainMenu), "mapEditor_Panel", typeof(MapEditorMenu)),
            (typeof(MainMenu), "mapgGenerator_Panel", typeof(MapGeneratorGO)),
            (typeof(MainMenu), "countryEditor_Panel", typeof(CountryEditor)),
            (typeof(MainMenu), "tileEditor_Panel", typeof(TileEditor)),
            (typeof(MainMenu), "heroesEditor_Panel", typeof(HeroesEditor)),
            (typeof(MainMenu), "leaderboardGO_panel", typeof(LeaderboardGO)),
            (typeof(MainMenu), "mods_Panel", typeof(ModPanelGO)),
            (typeof(MainMenu), "saveLoad_Panel", typeof(LoadGO)),
            (typeof(UIManager), "diplomacy_panel", typeof(DiplomacyGO)),
            (typeof(UIManager), "store_Panel", typeof(StoreGO)),
            (typeof(UIManager), "saveLoad_Panel", typeof(InGameSaveLoadGO)),
            (typeof(UIManager), "techTree_panel", typeof(TechTreeGO)),
            (typeof(UIManager), "Policies_panel", typeof(PoliciesGO)),
            (typeof(MapEditorGO), "store_Panel", typeof(StoreGO)),
        };

        static void Wire(string scene, IReadOnlyList<MonoBehaviour> made, HashSet<GameObject> closed)
        {
            foreach (var (ownerType, fieldName, panelType) in Panels)
            {
                var owner = made.FirstOrDefault(b => b.GetType() == ownerType);
                var panel = made.FirstOrDefault(b => b.GetType() == panelType);
                if (owner == null || panel == null) continue;
                ownerType.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, panel.gameObject);
                closed.Add(panel.gameObject);
            }
            // The map generator's player slot holds the controls its code looks for by name.
            foreach (var generator in made.OfType<MapGeneratorGO>())
                foreach (var part in new[] { "Player name text", "Plays first toggle", "AI playing toggle", "Countries dropdown", "Factions dropdown" })
                    generator.slotPrefab.transform.Find(part);
            // The map editor: one brush sprite per paint mode; the tile prefab's hex collider, that
            // its brush (Physics2D.OverlapCircleAll) finds, and its six-point border line.
            foreach (var editor in made.OfType<MapEditorGO>())
            {
                editor.brusheTypes_sprites = Enum.GetValues(typeof(PaintMode)).Cast<PaintMode>().Select(m => Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.one)).ToArray();
                editor.tilePrefab.gameObject.AddComponent<CircleCollider2D>().radius = 2.5f;
                editor.tilePrefab.lineRenderer.positionCount = 6;
                // The player list's slots: the player whose turn it is stands out.
                (editor._playerSlot_prefab.selected_color, editor._playerSlot_prefab.unselected_color) = (Color.green, Color.white);
                // The reserve behaviour stays active (its Update runs) while its panel, the
                // editor's reserve_Panel, starts closed, as in the game.
                editor.reserve_Panel = made.OfType<ReservePanelGO>().First().reservePanel;
                // The win conditions' faction dropdowns are its teams dropdowns.
                editor.teamsDropdowns.AddRange(new[] { editor.tilesToBombToWin_dropdown, editor.damageToWin_dropdown });
                // The weather panel holds one bad-weather chance field per month.
                const BindingFlags Own = BindingFlags.NonPublic | BindingFlags.Instance;
                var weather = (GameObject)typeof(MapEditorGO).GetField("_weatherPanel", Own).GetValue(editor);
                var months = (List<TMPro.TMP_InputField>)typeof(MapEditorGO).GetField("_weatherMonths_inputfields", Own).GetValue(editor);
                for (int m = 1; m <= 12; m++) months.Add(weather.transform.Find("Month " + m).gameObject.AddComponent<TMPro.TMP_InputField>());
                // Its windows start closed; its buttons open them.
                closed.UnionWith(new[] { editor.errorPanel, editor.scenarioSettings_Panel, editor.scenarioDescription_panel, editor.devMenuPanel,
                    editor.saveAsPanel, editor.rightClick_Panel, editor.tooltip, editor.events_panel.gameObject, editor.reserve_Panel, weather });
            }
            // The tile and heroes editors' dropdowns hold the options the scene gave them: the tile
            // types and map editor categories of the official tiles; the unit types (a hero goes
            // with a unit's type), "None" first.
            foreach (var tiles in made.OfType<TileEditor>())
            {
                tiles.tileType_Dropdown.options.AddRange(new[] { "Plain", "Hill", "Mountain", "Marsh", "ThinForest", "ThickForest", "Bocage", "Road", "River", "City",
                    "Factory", "Refinery", "Airport", "Harbour", "Trench", "Sea" }.Select(o => new TMPro.TMP_Dropdown.OptionData(o)));
                tiles.tileMapEditorCategory_Dropdown.options.AddRange(new[] { "FilterTerrain", "FilterForest", "FilterRoad", "FilterRailroad", "FilterRiver", "FilterRoadBridge",
                    "FilterRailroadBridge", "FilterVP", "FilterHarbour", "FilterDefense", "FilterCoast" }.Select(o => new TMPro.TMP_Dropdown.OptionData(o)));
            }
            foreach (var heroes in made.OfType<HeroesEditor>())
                foreach (var dropdown in new[] { heroes.filterType_Dropdown, heroes.heroType_Dropdown })
                    dropdown.options.AddRange(new[] { "None", "Infantry", "Tank", "Plane", "Artillery", "AA", "Boat" }.Select(o => new TMPro.TMP_Dropdown.OptionData(o)));
            // The confirmation window prefab (StaticClass.ShowConfirmationWindow) holds its behaviour, text and buttons.
            Resources.Load<GameObject>("Prefabs/UI/Confirmation window").GetComponent<ConfirmationWindowGO>();
            WireGame(made, closed);
            foreach (var menu in made.OfType<MainMenu>()) MainMenuHeld(menu, made, closed);
        }

        /// <summary>
        /// The main menu, as the scene held it: the "UI" canvas (UI_parent) that confirmation
        /// windows go under and the translator walks, with a translated label; the language panel,
        /// closed at start, and the language dropdown's options (one per language); the music
        /// tracks and the playlist slot's playing icon; the quick game's player slot (plays-first
        /// toggle, AI/human dropdown, income slider); the campaign's country, front and date
        /// toggles; the achievements panel, closed at start; the settings sliders' handlers and one
        /// key-binding button per key (named after its PlayerSettings property); and Steam's
        /// leaderboard and stat names.
        /// </summary>
        static void MainMenuHeld(MainMenu menu, IReadOnlyList<MonoBehaviour> made, HashSet<GameObject> closed)
        {
            const BindingFlags Field = BindingFlags.NonPublic | BindingFlags.Instance;
            GameObject Child(string name, Transform parent, params Type[] components)
            {
                var g = new GameObject(name);
                g.transform.SetParent(parent, false);
                foreach (var t in components) g.AddComponent(t);
                return g;
            }
            menu.UI_parent.gameObject.name = "UI";
            foreach (var translator in made.OfType<SceneTranslator>()) typeof(SceneTranslator).GetField("_UI_parent", Field).SetValue(translator, menu.UI_parent);
            Child("Quit text", menu.UI_parent, typeof(TMPro.TextMeshProUGUI), typeof(LocalizedText)).GetComponent<LocalizedText>().key = "btn-quit";
            menu.languageSelection_panel.SetActive(false);
            menu.language_dropdown.options.AddRange(Enum.GetNames(typeof(GameLanguages)).Select(n => new UnityEngine.UI.Dropdown.OptionData(n)));
            foreach (var sound in made.OfType<SoundManager>())
            {
                sound.listOfAllMusics.AddRange(new[] { "Music 1", "Music 2", "Music 3" }.Select(n => AudioClip.Create(n, 44100 * 120, 2, 44100, false)));
                Child("Currently played image", sound.musicSlotPrefab.transform, typeof(UnityEngine.UI.Image));
                sound.playlist.SetActive(false);
            }

            foreach (var quick in made.OfType<TwoPlayers>())
            {
                var slot = quick.playerQuickGameSlot.transform;
                Child("Plays first", slot, typeof(UnityEngine.UI.Toggle));
                Child("AI or human", slot, typeof(TMPro.TMP_Dropdown));
                Child("Value", Child("Income", slot, typeof(UnityEngine.UI.Slider)).transform, typeof(TMPro.TextMeshProUGUI));
            }
            // The online menu: its lobbies, account and EULA windows, closed at start (sign-in and their buttons open them);
            // the host panel's player slot (the same plays-first toggle, AI/human dropdown and income slider), the
            // open, continued and archived game slots' texts, the leaderboard's user slot's texts, and the room's
            // player slot's country dropdown (a child of the slot).
            foreach (var online in made.OfType<MultiplayerMenu>())
            {
                foreach (var window in new[] { "lobbies_panel", "deleteAccount_panel", "password_reset_panel", "eula_panel" })
                    closed.Add((GameObject)typeof(MultiplayerMenu).GetField(window, Field).GetValue(online));
                Transform Prefab(string field) => ((GameObject)typeof(MultiplayerMenu).GetField(field, Field).GetValue(online)).transform;
                var slot = Prefab("playerSlotScenario_prefab");
                Child("Plays first", slot, typeof(UnityEngine.UI.Toggle));
                Child("AI or human", slot, typeof(TMPro.TMP_Dropdown));
                Child("Value", Child("Income", slot, typeof(UnityEngine.UI.Slider)).transform, typeof(TMPro.TextMeshProUGUI));
                foreach (var (prefab, texts) in new[] { ("openGame_prefab", "Map host|Join country|Creation date"), ("continueGame_prefab", "Map host|Player's turn|Last played date"), ("archivedGame_prefab", "Winner|Loser|Date") })
                    foreach (var text in ("Map name|Map size|Map year|" + texts).Split('|')) Child(text, Prefab(prefab), typeof(TMPro.TextMeshProUGUI));
                foreach (var text in "Username|Won|Lost|Ratio|Join date|Platform|Last login".Split('|')) Child(text, Prefab("user_prefab"), typeof(TMPro.TextMeshProUGUI));
                Child("Country dropdown", Prefab("playerSlot_prefab"), typeof(TMPro.TMP_Dropdown));
            }
            // The workshop manager's tag toggles, one per kind of content a mod holds (the folders a new mod gets),
            // each named by its tag and handing itself to SetTags as it changes.
            foreach (var manager in made.OfType<ModManagerGO>())
                foreach (var tag in new[] { "Maps", "Videos", "Wallpapers", "Musics", "Graphics", "Overlays", "Custom tiles", "Custom units",
                    "Modified base units", "Modified base tiles", "Custom countries", "Custom heroes", "Sounds" })
                {
                    var toggle = Child(tag, manager.createModPanel.transform, typeof(UnityEngine.UI.Toggle)).GetComponent<UnityEngine.UI.Toggle>();
                    toggle.onValueChanged.AddListener(_ => manager.SetTags(toggle));
                    manager.tags_toggles.Add(toggle);
                }
            foreach (var campaign in made.OfType<CampaignGO>())
            {
                UnityEngine.UI.Toggle[] Toggles(params string[] names) => names.Select(n => Child(n, campaign.transform, typeof(UnityEngine.UI.Toggle)).GetComponent<UnityEngine.UI.Toggle>()).ToArray();
                campaign.countries_Toggles = Toggles("Nazi Germany", "Soviet Union", "Great Britain", "USA", "Japan", "Finland");
                campaign.fronts_Toggles = Toggles("Western", "Eastern");
                campaign.dates_Toggles = Toggles("1939", "1940", "1941", "1942", "1943", "1944", "1945");
            }
            var stats = new List<string> { "Most AA kills", "Most artillery kills", "Most captured units", "Most infantry kills", "Most plane kills", "Most ship kills", "Most tank kills", "Most units killed", "Most units lost" };
            var boards = new[] { "Afrikakorps", "Anzio 1944", "Berlin 1945", "Bulge 1944", "Continuation War 1941", "Continuation War 1944", "Courland 1944", "Crimea 1941", "Crimea 1944",
                "Eastern Front 1941", "Eastern Front 1943", "Eastern Front 1944", "Europe 1939", "Europe 1941", "Europe 1942", "Europe 1943", "Europe 1944", "Europe 1945", "France 1940",
                "Greece 1941", "Italy 1943", "North Africa 1942", "Overlord 1944", "Pacific 1937", "Pacific 1941", "Pacific 1942", "Pacific 1945", "Poland 1939", "Poland 1945",
                "Spanish Civil War", "Stalingrad 1942", "Stalingrad 1943", "Tutorial", "Winter War" }.SelectMany(n => new[] { n + " Allies", n + " Axis" }).Concat(stats).ToList();
            foreach (var achievements in made.OfType<AchievementsUI>()) closed.Add(achievements.gameObject);
            foreach (var settings in made.OfType<Settings>())
            {
                foreach (var (slider, method) in new[] { ("unitVolume_slider", "ChangeUnitVolume"), ("weatherVolume_slider", "ChangeWeatherVolume"), ("UIVolume_slider", "ChangeUIVolume_Slider"),
                    ("musicVolume_slider", "ChangeMusicVolume"), ("zoom_Slider", "ChangeMouseZoomSensivity"), ("vsync_Slider", "SetVSync"), ("unitSize_Slider", "SetUnitSize"),
                    ("winterDamage_Slider", "ChangeWinterDamage"), ("randomDamageModifier_slider", "SetRandomDamageModifier"), ("autosavesAmount_slider", "SetAutosavesAmount"),
                    ("autosavesFrequency_slider", "SetAutosavesFrequency"), ("framerate_slider", "SetFramerate") })
                    ((UnityEngine.UI.Slider)typeof(Settings).GetField(slider).GetValue(settings)).onValueChanged.AddListener(v => typeof(Settings).GetMethod(method).Invoke(settings, null));
                foreach (var key in typeof(PlayerSettings).GetProperties().Where(p => p.PropertyType == typeof(KeyCode)))
                {
                    var button = Child(key.Name, settings.keyBindingPanel.transform, typeof(UnityEngine.UI.Button));
                    Child("Text", button.transform, typeof(TMPro.TextMeshProUGUI));
                    settings.keysButtonsElement.Add(button.GetComponent<UnityEngine.UI.Button>());
                }
            }
            foreach (var steam in made.OfType<SteamManager>())
            {
                typeof(SteamManager).GetField("_leaderboardNames", Field).SetValue(steam, boards);
                typeof(SteamManager).GetField("_statsNames", Field).SetValue(steam, stats);
            }
        }

        // A field of a behaviour or prefab by name, public or not.
        static object Get(object owner, string field) => owner.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        static void Set(object owner, string field, object value) => owner.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);

        // The game: the tile prefab's border line holds one point per hex corner, and the political
        // map starts hidden (its button shows it); the reserve and order-of-battle behaviours stay
        // active (their Update and coroutines run) while their panels, the UI's reservePanel and
        // OOB_panel, start closed, as does the end-of-scenario panel; as the scene held them.
        static void WireGame(IReadOnlyList<MonoBehaviour> made, HashSet<GameObject> closed)
        {
            foreach (var map in made.OfType<MapGO>())
            {
                map.baseTilePrefab.lineRenderer.positionCount = 6;
                map.politicalMap_parent.gameObject.SetActive(false);
            }
            foreach (var ui in made.OfType<UIManager>())
            {
                ui.reservePanel = made.OfType<ReservePanelGO>().First().reservePanel;
                ui.OOB_panel = made.OfType<OrderOfBattleGO>().First().OOBPanel;
                closed.UnionWith(new[] { ui.reservePanel, ui.OOB_panel, ui.end_Panel });
            }
            // The policies window: one category box per Policies.Categories, named after it, each with
            // the "Container" that its policy slots go in.
            foreach (var policies in made.OfType<PoliciesGO>())
                policies.categories = Enum.GetNames(typeof(Policies.Categories)).Select(name =>
                {
                    var category = new GameObject(name);
                    category.transform.SetParent(policies.policiesSlots_parent, false);
                    new GameObject("Container").transform.SetParent(category.transform, false);
                    return category.transform;
                }).ToList();
            // The store: the basket list sits in its own box of the panel (hidden in upgrade mode), and
            // the upgrade's "from" and "into" cards are slots of the panel, not the slot prefab.
            foreach (var store in made.OfType<StoreGO>().Where(x => made.OfType<UIManager>().Any()))
            {
                var basket = new GameObject("Basket");
                basket.transform.SetParent(store.transform, false);
                store.parentForBasket_Transform.SetParent(basket.transform, false);
                store.upgradeFromUnit = UnityEngine.Object.Instantiate(store.unitSlotPrefab, store.transform);
                store.upgradeIntoUnit = UnityEngine.Object.Instantiate(store.unitSlotPrefab, store.transform);
            }
            // The game's camera behaviour sits on the main camera itself.
            foreach (var camera in made.OfType<CameraGO>())
            {
                camera.cam = camera.GetComponent<Camera>();
                camera.gameObject.tag = "MainCamera";
            }
            // The minimap's image fills its frame.
            foreach (var minimap in made.OfType<NewMinimap>())
            {
                minimap.RawImage.rectTransform.anchorMin = Vector2.zero;
                minimap.RawImage.rectTransform.anchorMax = Vector2.one;
            }
            // The computer's purchase curve (units bought a turn per difficulty level, by map size in
            // tiles): one on a small map, two from a medium one (100 x 100) up.
            foreach (var ai in made.OfType<AI>())
                Set(ai, "_purchase_curve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(10000, 2)));
            // The research speed by how far ahead of the date a unit is (0 = now, 1 = six years):
            // full speed now, none six years ahead.
            foreach (var turns in made.OfType<Turns>()) turns.researchRate = AnimationCurve.Linear(0, 1, 1, 0);
            // The start zoom by the map's longer side (0 = 1 tile, 1 = 300 tiles), a fraction of 200 times the
            // camera's starting size (5): the main camera from 20 up, the minimap from 10 up, wide enough
            // for the whole map (a column is 4.42 wide, a row 5.10 high) until it reaches 200.
            foreach (var camera in made.OfType<CameraGO>())
                foreach (var curve in new[] { "_camSize_width", "_camSize_height" }) Set(camera, curve, AnimationCurve.Linear(0, 0.02f, 1, 0.2f));
            foreach (var minimap in made.OfType<NewMinimap>())
                foreach (var curve in new[] { "_camSize_width", "_camSize_height" }) Set(minimap, curve, AnimationCurve.Linear(0, 0.01f, 1, 0.8f));
            // The unit sounds by the camera's size: full volume close in, none at the widest zoom (200).
            foreach (var sound in made.OfType<SoundManager>()) Set(sound, "_soundVolumeByDistance", AnimationCurve.Linear(5, 1, 200, 0));
            // The political map's names: hidden close in, shown from size 40 out; their width by the area's
            // tile count, from 150 for two tiles to 450 for a hundred and more.
            foreach (var map in made.OfType<MapGO>())
            {
                Set(map, "_countryNamesOpacity_curve", AnimationCurve.Linear(10, 0, 40, 1));
                Set(map, "_politicalNameSize_curve", AnimationCurve.Linear(2, 150, 100, 450));
                Set(map.baseTilePrefab, "_clearColor", Color.white);
                Set(map.baseTilePrefab, "_fogOfWarColor", Color.gray);
            }
            // A cloud's size and its drift speed, in world units a second; the colours that the
            // components pick between.
            foreach (var clouds in made.OfType<CloudManager>())
            {
                var cloud = (Cloud)Get(clouds, "_cloudPrefab");
                (cloud.cloudScale, cloud.cloudSpeedMin, cloud.cloudSpeedMax) = (5, 1, 3);
            }
            foreach (var chat in made.OfType<MultiplayerChat>())
            {
                Set(chat, "_mention_color", Color.yellow);
                Set(chat, "_admin_color", Color.red);
                Set(chat, "_localClient_color", Color.green);
            }
            foreach (var policies in made.OfType<PoliciesGO>())
            {
                Set(policies.policiesGO_prefab, "_active_color", Color.white);
                Set(policies.policiesGO_prefab, "_tooExpensive_color", Color.red);
            }
            foreach (var ironman in made.OfType<IronmanTooltip>())
            {
                Set(ironman, "_valid_color", Color.green);
                Set(ironman, "_invalid_color", Color.red);
                closed.Add((GameObject)Get(ironman, "_tooltip"));
            }
            // The hot-seat end-of-turn window and the statistics window start closed.
            foreach (var turns in made.OfType<Turns>()) closed.Add(turns.endTurn_Panel);
            foreach (var graphs in made.OfType<GraphPanelGO>()) closed.Add(graphs.graphPanel);
            // The weather tooltip starts hidden; pointing at the weather icon shows it.
            foreach (var weather in made.OfType<WeatherTooltipGO>())
                closed.Add((GameObject)Get(weather, "_tooltip"));
            // The save/load window is the panel that holds its behaviour.
            foreach (var saveLoad in made.OfType<InGameSaveLoadGO>())
                Set(saveLoad, "saveLoadPanel", saveLoad.gameObject);
        }

        public static void Register()
        {
            // The project's settings: the game's version is the one its code names (GAME_VERSION still overrides it).
            Application.version = Environment.GetEnvironmentVariable("GAME_VERSION") ?? MainMenu.MULTIPLAYER_VERSION;
            Engine.SceneWired = Wire;
            Engine.RegisterScene("MainMenu", 0, MainMenuScene);
            Engine.RegisterScene("Game", 1, GameScene);
            Engine.RegisterScene("MapEditor", 2, MapEditorScene);
        }
    }
}
