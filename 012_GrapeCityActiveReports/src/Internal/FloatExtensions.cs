/*
 * Converts an angle in degrees to radians; 90 gives about 1.5708.
 */
using System;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class FloatExtensions
    {
        public static float ToRadians(this float angle)
        {
            return (float)((angle / 180) * Math.PI);
        }
    }
}
