// Stand-in for Unity's Debug (engine not rebuilt): log lines to the console and to the Logged event; drawing is a no-op.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        // Stand-in hook: every line logged ("Warning: " / "Error: " / "Exception: " before the non-plain ones).
        public static event Action<string> Logged;

        public static void Log(object message) { Write(Text(message)); }
        public static void LogWarning(object message) { Write("Warning: " + Text(message)); }
        public static void LogError(object message) { Write("Error: " + Text(message)); }
        public static void LogException(Exception exception) { Write("Exception: " + exception); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        // Lines may come from background threads (network callbacks).
        static void Write(string line)
        {
            Action<string> handlers;
            lock (s_Lock)
            {
                Console.WriteLine(line);
                handlers = Logged;
            }
            if (handlers != null) handlers(line);
        }
    }
}
