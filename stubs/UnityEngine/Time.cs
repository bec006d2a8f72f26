// Stand-in for UnityEngine.Time: the clock moves one fixed step each frame.
namespace UnityEngine
{
    public static class Time
    {
        static double now;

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
            deltaTime = 0;
            frame = 0;
        }
    }
}
