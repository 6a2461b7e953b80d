using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The start. Plays the Unity player's part: registers the build's scenes, loads the first one
    /// named on the command line (default scene 0, "MainMenu"), runs its frames, then the steps.
    ///   dotnet run --project host -- [--steps FILE] [--frames N] [--quiet-ui] [SCENE] [STEP ...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var steps = new Steps();
            var lines = new List<string>();
            string scene = "MainMenu";
            bool quietUi = false, first = true;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--steps") lines.AddRange(File.ReadAllLines(args[++i]));
                else if (args[i] == "--frames") steps.FramesAfterStep = int.Parse(args[++i]);
                else if (args[i] == "--quiet-ui") quietUi = true;
                else if (first && !args[i].Contains('(') && !args[i].Contains('=') && !args[i].Contains(' ')) scene = args[i];
                else lines.Add(args[i]);
                if (!args[i].StartsWith("--")) first = false;
            }
            if (!quietUi) Engine.TextShown += (source, text) => Console.WriteLine("[UI] " + Describe(source) + ": " + text);
            // Runs point the online game server's address at this machine (its stand-in, README).
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:5000/");
            Scenes.Register();
            Console.WriteLine("[Host] persistentDataPath = " + Application.persistentDataPath);
            Console.WriteLine("[Host] streamingAssetsPath = " + Application.streamingAssetsPath);
            Console.WriteLine("[Host] loading scene " + scene);
            steps.Run(new[] { "scene " + scene }.Concat(lines));
            Engine.RunFrames(steps.FramesAfterStep);
            Console.WriteLine("[Host] done, " + steps.Failures + " step(s) failed");
            return steps.Failures == 0 ? 0 : 1;
        }

        static string Describe(UnityEngine.Object source) =>
            source is Component c && c.gameObject != null ? Engine.PathOf(c.gameObject) : source?.name;
    }
}
