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
    /// SteamManager (which reads MainMenu.isDemo), MainMenu before Settings (the locale).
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
            typeof(StaticClass), typeof(SoundManager), typeof(UIManager), typeof(MapGO),
            typeof(Turns), typeof(AI), typeof(CameraGO), typeof(StoreGO), typeof(ReservePanelGO),
            typeof(OrderOfBattleGO), typeof(TechTreeGO), typeof(PoliciesGO), typeof(DiplomacyGO),
            typeof(GraphPanelGO), typeof(NotificationManager), typeof(InGameSaveLoadGO), typeof(DrawingManager),
            typeof(MapOverlayManager), typeof(NewMinimap), typeof(CloudManager), typeof(TilesManagerGO),
            typeof(LastTurnSummaryUI), typeof(MultiplayerChat), typeof(Settings), typeof(SceneTranslator),
        };

        public static readonly Type[] MapEditorScene =
        {
            typeof(StaticClass), typeof(SoundManager), typeof(MapEditorGO), typeof(TileEditorGO),
            typeof(EventPanelGO), typeof(CameraGO), typeof(StoreGO), typeof(ReservePanelGO),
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
            (typeof(UIManager), "reservePanel", typeof(ReservePanelGO)),
            (typeof(UIManager), "OOB_panel", typeof(OrderOfBattleGO)),
            (typeof(UIManager), "Policies_panel", typeof(PoliciesGO)),
            (typeof(MapEditorGO), "store_Panel", typeof(StoreGO)),
            (typeof(MapEditorGO), "reserve_Panel", typeof(ReservePanelGO)),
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
            // The map editor's brush: one sprite per paint mode, as the scene held them.
            foreach (var editor in made.OfType<MapEditorGO>())
                editor.brusheTypes_sprites = Enum.GetValues(typeof(PaintMode)).Cast<PaintMode>().Select(m => Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.one)).ToArray();
        }

        public static void Register()
        {
            Engine.SceneWired = Wire;
            Engine.RegisterScene("MainMenu", 0, MainMenuScene);
            Engine.RegisterScene("Game", 1, GameScene);
            Engine.RegisterScene("MapEditor", 2, MapEditorScene);
        }
    }
}
