// Stand-in for Unity's Screen (engine not rebuilt; shows nothing): a size the host sets, default 1280x720.
namespace UnityEngine
{
    public static class Screen
    {
        // Settable here (read-only in Unity) so the host/tests can pick a device size.
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
