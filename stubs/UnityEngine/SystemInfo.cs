// Stand-in for Unity's SystemInfo (engine not rebuilt): a device id kept in a file in the data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        const string FileName = "device-id.txt";
        static string idFolder, id;

        // Stable per data folder (Application.persistentDataPath): made once, then read back.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string folder = Application.persistentDataPath;
                if (id != null && folder == idFolder) return id;
                string path = Path.Combine(folder, FileName);
                string value = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                if (value.Length == 0)
                {
                    value = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(path, value);
                }
                idFolder = folder;
                id = value;
                return id;
            }
        }
    }
}
