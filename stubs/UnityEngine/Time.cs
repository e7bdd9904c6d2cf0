// Plain stand-in for the Unity engine, written from what the game calls.
using System;

namespace UnityEngine
{
    /// <summary>Frame times, advanced by EngineHost.Step. Inside a fixed step deltaTime and time are the fixed ones.</summary>
    public static class Time
    {
        private static float _deltaTime;
        private static float _unscaledDeltaTime;
        private static float _fixedDeltaTime = 0.02f;
        private static float _timeScale = 1f;

        internal static double Now;
        internal static double UnscaledNow;
        internal static double FixedNow;
        internal static bool InFixedStep;

        public static float time => (float)(InFixedStep ? FixedNow : Now);

        public static float deltaTime => InFixedStep ? _fixedDeltaTime : _deltaTime;

        public static float unscaledTime => (float)UnscaledNow;

        public static float unscaledDeltaTime => _unscaledDeltaTime;

        public static float fixedDeltaTime
        {
            get => _fixedDeltaTime;
            set => _fixedDeltaTime = Math.Max(value, 0.0001f);
        }

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Math.Max(value, 0f);
        }

        internal static void Advance(float deltaTime)
        {
            _unscaledDeltaTime = deltaTime;
            UnscaledNow += deltaTime;
            _deltaTime = deltaTime * _timeScale;
            Now += _deltaTime;
        }

        /// <summary>Starts the next fixed step if scaled time has reached it.</summary>
        internal static bool BeginFixedStep()
        {
            if (FixedNow + _fixedDeltaTime > Now + 1e-6)
            {
                return false;
            }
            FixedNow += _fixedDeltaTime;
            InFixedStep = true;
            return true;
        }
    }
}
