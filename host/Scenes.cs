using System;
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

        public static void Register()
        {
            Engine.RegisterScene("MainMenu", 0, MainMenuScene);
            Engine.RegisterScene("Game", 1, GameScene);
            Engine.RegisterScene("MapEditor", 2, MapEditorScene);
        }
    }
}
