/*
 * Number helpers for UI text: clamping to [-1, 1], short K/M notation, long notation grouped with
 * a space separator, and a symmetric random range.
 */
using System.Globalization;
using UnityEngine;

namespace Milelix.Rpg
{
    public static class FloatExtensions
    {
        private static readonly NumberFormatInfo NumberFormatTooltip = new()
        {
            NumberGroupSeparator = " "
        };

        public static float Normalise(this float value)
        {
            return Mathf.Clamp(value, -1, 1);
        }

        public static string ToShortNotation(this float value)
        {
            // Worked values: 9500 gives "9 500", 12345 gives "12.3K", 250000 gives "250K", and
            // 1234567 gives "1.2M".
            if (value < 10000)
                return ToLongNotation(value);
            if (value < 100000)
                return (Mathf.FloorToInt(value / 100) / 10f).ToString("#.#") + "K";
            if (value < 1000000)
                return Mathf.FloorToInt(value / 1000).ToString("D") + "K";
            return (Mathf.FloorToInt(value / 100000) / 10f).ToString("#.#") + "M";
        }

        public static string ToShortNotation(this int value)
        {
            return ToShortNotation((float)value);
        }

        public static string ToLongNotation(this float value)
        {
            // Values below 1 keep up to two decimals, so 0.5 gives "0.5". Larger values are
            // rounded to whole numbers with space grouping.
            return value.ToString(value < 1 ? "0.##" : "#,0", NumberFormatTooltip);
        }

        public static float GetRandomWithMinus(this float value)
        {
            return Random.Range(-value, value);
        }
    }
}
