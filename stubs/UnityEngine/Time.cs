// Stand-in for UnityEngine.Time: the clock moves one fixed step each frame.
namespace UnityEngine
{
    public static class Time
    {
        static double now;
        static double levelLoadedAt;

        public static float time
        {
            get { return (float)now; }
        }

        /// <summary>The same clock: the stand-in never pauses.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)now; }
        }

        public static float deltaTime { get; private set; }

        /// <summary>Seconds since the active scene was loaded.</summary>
        public static float timeSinceLevelLoad
        {
            get { return (float)(now - levelLoadedAt); }
        }

        internal static void LevelLoaded()
        {
            levelLoadedAt = now;
        }

        internal static int frame { get; private set; }

        internal static void Advance(float step)
        {
            deltaTime = step;
            now += step;
            frame++;
        }

        internal static void Reset()
        {
            now = 0;
            levelLoadedAt = 0;
            deltaTime = 0;
            frame = 0;
        }
    }
}
