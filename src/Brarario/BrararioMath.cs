/*
 * Small helpers that convert floats and ints into the game's value types and join strings.
 */
using System;
using System.Collections.Generic;

namespace Brarario
{
    public static class BrararioMath
    {
        public static int RoundToInt(float value)
        {
            // Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            return (int)Math.Round(value);
        }

        public static int CeilToInt(this float value)
        {
            return (int)Math.Ceiling(value);
        }

        public static Fix32 ToFix32(this float value)
        {
            // Scales by 65536 and rounds, so 0.5f becomes raw 32768.
            return new Fix32((int)Math.Round(value * Fix32.ONE));
        }

        public static Duration Ticks(this int ticks)
        {
            return new Duration(ticks);
        }

        public static Percent Percent(this int percent)
        {
            return new Percent(percent);
        }

        public static string JoinStrings(this IEnumerable<string> strings, string separator)
        {
            return string.Join(separator, strings);
        }
    }
}
