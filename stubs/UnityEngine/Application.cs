// Stand-in for the Unity engine (UnityEngine.Application, Debug, Screen, QualitySettings, Cursor, SystemInfo): settings and the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        static string persistent, streaming;
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    persistent = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(persistent))
                        persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "hexgame");
                    Directory.CreateDirectory(persistent);
                }
                return persistent;
            }
        }
        public static string streamingAssetsPath
        {
            get
            {
                if (streaming != null) return streaming;
                streaming = Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH");
                if (string.IsNullOrEmpty(streaming))
                {
                    string root = FindRoot(AppContext.BaseDirectory) ?? FindRoot(Directory.GetCurrentDirectory()) ?? Directory.GetCurrentDirectory();
                    streaming = Path.Combine(root, "StreamingAssets");
                }
                return streaming;
            }
        }
        static string FindRoot(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return d.FullName;
            return null;
        }
        public static string version { get; set; } = Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always true in this stub, whereas Unity reports whether the player window has focus.
        /// </summary>
        public static bool isFocused => true;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static void Quit() => Engine.Quit();
        /// <summary>
        /// Only printed in this stub, whereas Unity opens the address in the default browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }


    public static class Debug
    {
        static void Write(string kind, object message) => Console.WriteLine("[" + kind + "] " + (message ?? "Null"));
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        /// <summary>
        /// The context is ignored here, whereas Unity uses it to link the message to that object.
        /// </summary>
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", Trim(exception));
        // The frames of the stand-in's own reflection calls are left out, as the engine's console does.
        static string Trim(Exception e) => e == null ? null : string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" UnityEngine.StandIn.") && !l.Contains(" InvokeStub_")));
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        // The player keeps the last resolution set between runs, as Unity's own screen preferences do: here in a file of the data folder.
        static string Kept => Path.Combine(Application.persistentDataPath, "screen-standin.txt");
        static readonly int[] last = File.Exists(Kept) ? File.ReadAllText(Kept).Split('x').Select(int.Parse).ToArray() : new[] { 1920, 1080 };
        public static int width { get; private set; } = last[0];
        public static int height { get; private set; } = last[1];
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// A fixed list of three modes here, each at 60 Hz, whereas Unity lists the modes the
        /// display supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { (1280, 720), (1600, 900), (1920, 1080) }.Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRate = 60 }).ToArray();
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; File.WriteAllText(Kept, w + "x" + h); }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int pixelLightCount { get; set; } = 4;
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class SystemInfo
    {
        static string id;
        public static string deviceUniqueIdentifier => id ??= Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }
}
