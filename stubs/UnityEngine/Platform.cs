// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        Escape = 27,
        A = 97,
        D = 100,
        E = 101,
        R = 114
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1
    }

    public static class Application
    {
        /// <summary>The folder for save files; the host and tests set it.</summary>
        public static string persistentDataPath { get; set; } = Environment.CurrentDirectory;

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;
    }

    public static class SystemInfo
    {
        private static string _deviceUniqueIdentifier;

        /// <summary>A hash of the machine and user names: the same on every run on this machine.</summary>
        public static string deviceUniqueIdentifier =>
            _deviceUniqueIdentifier ??= Convert.ToHexString(
                SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }

    public static class Resources
    {
        /// <summary>No resources ship with the stand-in, so nothing is found.</summary>
        public static T Load<T>(string path) where T : Object => null;
    }

    public static class Screen
    {
        public static int width => 1920;

        public static int height => 1080;
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static bool visible { get; set; } = true;
    }

    /// <summary>Answers what the host feeds in: axes hold their value, a pressed key counts during the next frame only.</summary>
    public static class Input
    {
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static bool GetKey(KeyCode key) => _down.Contains(key);

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        public static void SetAxis(string name, float value)
        {
            _axes[name] = value;
        }

        public static void PressKey(KeyCode key)
        {
            _pressed.Add(key);
        }

        internal static void BeginFrame()
        {
            _down.Clear();
            _down.UnionWith(_pressed);
            _pressed.Clear();
        }

        internal static void EndFrame()
        {
            _down.Clear();
        }
    }
}
