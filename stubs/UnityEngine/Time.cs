// Stand-in for the Unity engine's Time (not the engine): clocks advanced by the EngineLoop.
using System;
using System.Diagnostics;

namespace UnityEngine {
    public static class Time {
        internal static float gameTime, frameDelta, unscaledDelta, unscaledTotal, fixedTimeNow;
        internal static bool inFixedStep;
        internal static int frames;
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        static float scale = 1f;

        public static float time { get { return inFixedStep ? fixedTimeNow : gameTime; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal const float maximumDeltaTime = 1f / 3f;
        public static float timeScale {
            get { return scale; }
            set { if (value < 0f) throw new ArgumentException("Time.timeScale can't be negative"); scale = value; }
        }
        public static int frameCount { get { return frames; } }
        // Wall-clock seconds, but never behind the frames already simulated (frames may run faster than real time).
        public static float realtimeSinceStartup {
            get { return Math.Max((float)clock.Elapsed.TotalSeconds, unscaledTotal); }
        }

        internal static void Reset() {
            gameTime = frameDelta = unscaledDelta = fixedTimeNow = 0f;
            unscaledTotal = (float)clock.Elapsed.TotalSeconds;
            frames = 0; scale = 1f; fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }
}
