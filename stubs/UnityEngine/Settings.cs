// Plain stand-in for the Unity engine, written from what the game calls.

namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
    }

    /// <summary>A few named quality levels; the highest is the default.</summary>
    public static class QualitySettings
    {
        private static readonly string[] _names = { "Low", "Medium", "High" };
        private static int _level = _names.Length - 1;

        public static string[] names
        {
            get { return (string[])_names.Clone(); }
        }

        public static int GetQualityLevel()
        {
            return _level;
        }

        /// <summary>Out-of-range levels are clamped.</summary>
        public static void SetQualityLevel(int index)
        {
            _level = index < 0 ? 0 : (index >= _names.Length ? _names.Length - 1 : index);
        }
    }
}
