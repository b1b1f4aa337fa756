// Stand-in for Unity's Time (engine not rebuilt): clocks that EngineLoop.Frame advances.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_Real = Stopwatch.StartNew();

        internal static float s_Time, s_DeltaTime, s_FixedTime, s_SmoothDeltaTime;
        internal static bool s_InFixedStep;

        // Inside FixedUpdate these read the fixed-step clock, as in Unity.
        public static float time { get { return s_InFixedStep ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }

        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float smoothDeltaTime { get { return s_SmoothDeltaTime; } }

        internal static int frameCount;

        // Wall clock since the program started.
        public static float realtimeSinceStartup { get { return (float)s_Real.Elapsed.TotalSeconds; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            s_DeltaTime = dt;
            s_Time += dt;
            s_SmoothDeltaTime = frameCount == 1 ? s_DeltaTime : s_SmoothDeltaTime + (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;
        }

        internal static void Reset()
        {
            s_Time = s_DeltaTime = s_FixedTime = s_SmoothDeltaTime = 0f;
            s_InFixedStep = false;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
