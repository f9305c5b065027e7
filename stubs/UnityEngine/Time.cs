// Stand-in for the Unity engine: UnityEngine.Time, set by the frame loop (EngineHost.RunFrame).
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The frame's time in seconds, scaled by timeScale.</summary>
        public static float deltaTime { get; internal set; }

        /// <summary>Scaled game time since EngineHost.Reset.</summary>
        public static float time { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = 0f;
            time = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
