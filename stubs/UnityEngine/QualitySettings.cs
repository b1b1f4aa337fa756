// Stand-in for Unity's QualitySettings (engine not rebuilt; renders nothing): the project's four levels, a current index.
namespace UnityEngine
{
    public static class QualitySettings
    {
        // The game's settings list four levels (low, medium, high, very high); it starts on high.
        public static readonly string[] names = { "Low", "Medium", "High", "Very High" };
        static int level = 2;

        public static int GetQualityLevel() { return level; }

        public static void SetQualityLevel(int index)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }
}
