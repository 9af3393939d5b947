/*
 * Clamps Int32, Int64 and Decimal values into inclusive ranges. Unsigned clamps to 0..max, Signed
 * clamps to min..max, and Count clamps to the zero-based indices 0..count-1.
 */
using System;

namespace NoRA.Helper
{
    public static class Range
    {
        public static Int32 Unsigned(Int32 newValue, Int32 maxValue)
        {
            // A negative maxValue is raised to 0 first, so the result never leaves 0..max. For
            // example, Unsigned(7, 5) gives 5, Unsigned(-3, 5) gives 0, and Unsigned(4, -2) gives
            // 0.
            Int32 tmp = Math.Min(newValue, Math.Max(0, maxValue));
            return Math.Max(0, tmp);
        }

        public static Int64 Unsigned(Int64 newValue, Int64 maxValue)
        {
            Int64 tmp = Math.Min(newValue, Math.Max(0, maxValue));
            return Math.Max(0, tmp);
        }

        public static Decimal Unsigned(Decimal newValue, Decimal maxValue)
        {
            Decimal tmp = Math.Min(newValue, Math.Max(0, maxValue));
            return Math.Max(0, tmp);
        }

        public static Int32 Signed(Int32 newValue, Int32 minValue, Int32 maxValue)
        {
            // If minValue exceeds maxValue, the upper bound becomes minValue, so every input
            // returns minValue. For example, Signed(9, 10, 3) computes Min(9, 10) = 9, then
            // Max(10, 9) = 10.
            Int32 tmp = Math.Min(newValue, Math.Max(minValue, maxValue));
            return Math.Max(minValue, tmp);
        }

        public static Int64 Signed(Int64 newValue, Int64 minValue, Int64 maxValue)
        {
            Int64 tmp = Math.Min(newValue, Math.Max(minValue, maxValue));
            return Math.Max(minValue, tmp);
        }

        public static Decimal Signed(Decimal newValue, Decimal minValue, Decimal maxValue)
        {
            Decimal tmp = Math.Min(newValue, Math.Max(minValue, maxValue));
            return Math.Max(minValue, tmp);
        }

        /// <summary>
        /// Subtracting one makes the bound the last valid index, so Count(12, 10) gives 9. A count
        /// of 0 gives a bound of -1, which Unsigned raises to 0.
        /// </summary>
        public static Int32 Count(Int32 newValue, Int32 count)
        {
            return Unsigned(newValue, count - 1);
        }

        public static Int64 Count(Int64 newValue, Int64 count)
        {
            return Unsigned(newValue, count - 1);
        }

        public static Decimal Count(Decimal newValue, Decimal count)
        {
            return Unsigned(newValue, count - Decimal.One);
        }
    }
}
