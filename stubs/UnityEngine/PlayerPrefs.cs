// Stand-in for Unity's PlayerPrefs (engine not rebuilt): typed keys kept in prefs.json in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "prefs.json";

        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object s_Lock = new object();
        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };
        static Store s_Store;

        static Store Data
        {
            get
            {
                if (s_Store == null) Load();
                return s_Store;
            }
        }

        // Stand-in hook: reads the file again (after a test points GAME_DATA_PATH elsewhere).
        public static void Reload()
        {
            lock (s_Lock) Load();
        }

        static void Load()
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            Store store = null;
            if (File.Exists(path))
            {
                try { store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Json); }
                catch (JsonException e) { Debug.LogWarning("PlayerPrefs: unreadable " + path + " (" + e.Message + "), starting empty"); }
            }
            s_Store = store ?? new Store();
            if (s_Store.ints == null) s_Store.ints = new Dictionary<string, int>();
            if (s_Store.floats == null) s_Store.floats = new Dictionary<string, float>();
            if (s_Store.strings == null) s_Store.strings = new Dictionary<string, string>();
        }

        // Every change is written through, so nothing is lost if the run ends without Save.
        public static void Save()
        {
            lock (s_Lock)
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                string tmp = path + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(Data, s_Json));
                File.Move(tmp, path, true);
            }
        }

        // A key holds one type: setting it as another type replaces it.
        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock)
            {
                Remove(key);
                Data.ints[key] = value;
                Save();
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (s_Lock)
            {
                Remove(key);
                Data.floats[key] = value;
                Save();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                Remove(key);
                Data.strings[key] = value ?? "";
                Save();
            }
        }

        // A key stored as another type reads as the default, as in Unity.
        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (s_Lock)
            {
                int v;
                return Data.ints.TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (s_Lock)
            {
                float v;
                return Data.floats.TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_Lock)
            {
                string v;
                return Data.strings.TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                s_Store = new Store();
                Save();
            }
        }
    }
}
