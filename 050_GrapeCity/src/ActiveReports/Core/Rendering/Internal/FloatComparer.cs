/*
 * Compares floats with a fixed tolerance, so values that differ by at most 0.999 count as equal.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class FloatComparer
    {
        internal static bool IsGreater(float left, float right)
        {
            // True only when right exceeds left by more than the tolerance; IsLess tests the
            // reverse.
            return (right - left) > threshold;
        }

        internal static bool IsGreaterOrEqual(float left, float right)
        {
            return (right - left) >= -threshold;
        }

        internal static bool IsEqual(float left, float right)
        {
            return (Math.Abs(right - left) <= threshold);
        }

        internal static bool IsLess(float left, float right)
        {
            return (left - right) > threshold;
        }

        internal static bool IsLessOrEqual(float left, float right)
        {
            return (left - right) >= -threshold;
        }

        /// <summary>
        /// Width and height must each match within the tolerance.
        /// </summary>
        internal static bool IsSizeEqual(SizeF size1, SizeF size2)
        {
            return IsEqual(size1.Width, size2.Width) && IsEqual(size1.Height, size2.Height);
        }

        /// <summary>
        /// Tolerance shared by every comparison.
        /// </summary>
        private static readonly float threshold = 0.999f;
    }
}
