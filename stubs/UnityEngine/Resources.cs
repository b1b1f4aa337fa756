// Stand-in for Unity's Resources and TextAsset (engine not rebuilt): text files beside the program, registered prefabs, blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes" };
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        // A registered prefab, else a text file (TextAsset), else a blank placeholder texture.
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        // GameObject: the prefab registered for the path (null if none). TextAsset: the file
        // <program folder>/Resources/<path>.txt|.json|.bytes (null if none). Art (textures, materials,
        // audio clips...): a blank placeholder named after the path, the same object on each load.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                GameObject prefab = EngineLoop.PrefabTemplate(path);
                if (prefab != null || type == typeof(GameObject)) return prefab;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = EngineLoop.PrefabTemplate(path);
                return prefab == null ? null : prefab.GetComponent(type);
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadText(path);
                if (text != null || type == typeof(TextAsset)) return text;
            }
            // Even with no prefab and no text file at the path, a request for Object or Texture
            // still gets a blank Texture2D named after the path, and other art types get a blank
            // instance where one can be made; Unity's Load gives null for a path with no asset.
            if (type.IsAssignableFrom(typeof(Texture2D))) type = typeof(Texture2D);
            return Placeholder(path, type);
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        static TextAsset LoadText(string path)
        {
            string key = "text:" + path;
            Object cached;
            if (s_Loaded.TryGetValue(key, out cached)) return (TextAsset)cached;
            foreach (string ext in TextExtensions)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (!File.Exists(file)) continue;
                var asset = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                s_Loaded[key] = asset;
                return asset;
            }
            return null;
        }

        static Object Placeholder(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object cached;
            if (s_Loaded.TryGetValue(key, out cached)) return cached;
            Object made;
            if (type == typeof(Texture2D)) made = new Texture2D(2, 2);
            else if (type == typeof(Material)) made = new Material(Shader.Find("Diffuse"));
            else if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null && type.GetConstructor(
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            else made = (Object)Activator.CreateInstance(type, true);
            made.name = Path.GetFileName(path);
            s_Loaded[key] = made;
            return made;
        }

        // Called by EngineLoop.Reset.
        internal static void Clear() { s_Loaded.Clear(); }
    }
}
