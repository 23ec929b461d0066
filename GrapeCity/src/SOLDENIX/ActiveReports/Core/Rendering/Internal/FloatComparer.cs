/*
 * Compares floats with a tolerance just under one, so values less than 0.999 apart count as equal
 * and a strict comparison needs a larger gap.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class FloatComparer
    {
        /// <summary>
        /// With this threshold, AreEqual(10, 10.9) is true, IsLess(10, 10.9) is false, and
        /// IsLess(10, 11) is true.
        /// </summary>
        const float threshold = 0.999f;
        internal static bool IsLess(float a, float b) { return b - a > threshold; }
        internal static bool IsLessOrEqual(float a, float b) { return b - a >= -threshold; }
        internal static bool AreEqual(float a, float b) { return Math.Abs(b - a) <= threshold; }
        internal static bool IsGreater(float a, float b) { return a - b > threshold; }
        internal static bool IsGreaterOrEqual(float a, float b) { return a - b >= -threshold; }
        internal static bool AreEqual(System.Drawing.SizeF a, System.Drawing.SizeF b) { return AreEqual(a.Width, b.Width) && AreEqual(a.Height, b.Height); }
    }
}
