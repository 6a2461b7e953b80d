using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Host;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the program as the host does (scene 0, "MainMenu") and runs the user's steps. The
    /// whole test run shares one persistent data folder, made new for it.
    /// </summary>
    public static class Play
    {
        public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

        [ModuleInitializer]
        internal static void Init() => Setup();

        static void Setup([CallerFilePath] string source = null)
        {
            var repo = Path.GetDirectoryName(Path.GetDirectoryName(source));
            Environment.SetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH", Path.Combine(repo, "StreamingAssets"));
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + OnlineServer.Port + "/");
            if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("STEAM_STANDIN_PATH", Path.Combine(DataPath, "steam-standin"));
        }

        public static readonly List<string> Output = new List<string>();

        /// <summary>A new start of the program on the given scene.</summary>
        public static Steps Start(string scene = "MainMenu")
        {
            Engine.Reset();
            Output.Clear();
            Scenes.Register();
            var steps = new Steps { Output = Output.Add };
            steps.Run("scene " + scene);
            return steps;
        }

        /// <summary>
        /// The next start of the program: a new process would load the settings and the mods again,
        /// and would hold no behaviour left by an earlier scene (the reserve panel, that the map
        /// editor's Awake uses), so the static state that outlives Play.Start in this process is let go first.
        /// </summary>
        public static Steps Restart()
        {
            PlayerSettings._playerSettings = null;
            StaticClass.hasLoadedAllMods = false;
            ReservePanelGO.instance = null;
            return Start();
        }

        /// <summary>Runs steps; a step that throws fails the test.</summary>
        public static object Do(this Steps steps, string step) => steps.Run(step);

        public static T Get<T>(this Steps steps, string expression) => (T)steps.Evaluate(expression);
    }
}
