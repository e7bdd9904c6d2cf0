/*
 * Shows whole total hours plus the remaining minutes and seconds; 1 day, 2 hours, 5 minutes and 9
 * seconds give "26h : 5m : 9s".
 */
using System;

namespace Milelix.Rpg
{
    public static class TimeExtensions
    {
        public static string ConvertToString(this TimeSpan time)
        {
            return $"{(int)time.TotalHours}h : {time.Minutes}m : {time.Seconds}s";
        }
    }
}
