// Stand-in for Unity's Application (engine not rebuilt): scene loading through EngineLoop's builders, paths, quit flag.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // The scene loads at the end of the current frame (EngineLoop.Frame), as in Unity.
        public static void LoadLevel(string name) { EngineLoop.QueueLoad(name, false, null); }

        public static AsyncOperation LoadLevelAsync(string name) { return Async(name, false); }

        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Async(name, true); }

        static AsyncOperation Async(string name, bool additive)
        {
            var op = new AsyncOperation();
            EngineLoop.QueueLoad(name, additive, op);
            return op;
        }

        public static string loadedLevelName { get { return EngineLoop.s_LoadedLevelName; } }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        // Env GAME_DATA_PATH when set, else <user home>/.game-data (created on first use).
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Only asks: the host reads EngineLoop.QuitRequested and ends the run (EngineLoop.Quit).
        public static void Quit() { EngineLoop.QuitRequested = true; }
    }
}
