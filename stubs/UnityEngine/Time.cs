// Part of the stand-in for the Unity engine: virtual Time, advanced one frame per Engine.Update.
namespace UnityEngine
{
    public static class Time
    {
        static float timeScaleValue = 1f;
        internal static float levelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float fixedTime { get { return time; } }
        public static float fixedUnscaledTime { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float maximumParticleDeltaTime { get; set; } = 0.03f;
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; private set; }
        public static int renderedFrameCount { get { return frameCount; } }
        public static int captureFramerate { get; set; }
        public static bool inFixedTimeStep { get { return false; } }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }

        /// <summary>
        /// Moves every clock by the given step, so realtimeSinceStartup follows virtual frames
        /// rather than the real clock as in Unity, and deltaTime is not capped by maximumDeltaTime.
        /// </summary>
        internal static void Advance(float frameSeconds)
        {
            frameCount++;
            unscaledDeltaTime = frameSeconds;
            unscaledTime += frameSeconds;
            realtimeSinceStartup += frameSeconds;
            deltaTime = frameSeconds * timeScaleValue;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0f;
            frameCount = 0;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
            captureFramerate = 0;
        }
    }
}
