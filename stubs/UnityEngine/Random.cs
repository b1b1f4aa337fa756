// Stand-in for Unity's Random (engine not rebuilt): Range(int) excludes max, Range(float) includes it.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        // In [0, 1], both ends included.
        public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

        // [min, max]; the ends may come in either order.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // [min, max) when min < max; (max, min] when min > max; min when equal.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return rng.Next(min, max);
            return rng.Next(max + 1, min + 1);
        }
    }
}
