using System;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Contains float extensions
    /// </summary>
    public static class FloatExtensions
    {
        /// <summary>
        /// Convert point value to twips
        /// </summary>
        [MethodImpl (MethodImplOptions.AggressiveInlining)]
        public static float FromPointsToTwips(this float val)
        {
            // One point is 20 twips, for example 12pt gives 240 twips.
            return (val * 20);
        }

        /// <summary>
        /// Convert pixel value to twips
        /// </summary>
        [MethodImpl (MethodImplOptions.AggressiveInlining)]
        public static float FromPixelToTwips(this float val)
        {
            // Uses 15 twips per pixel, which is 1440 twips per inch over 96 pixels per inch. For
            // example, 10px gives 150 twips.
            return val * 15;
        }
    }
}
