/*
 * Holds zoom constants and a rounding helper. The helper rounds midpoints away from zero, so 0.125
 * at accuracy 2 gives 0.13, not 0.12.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class ZoomUtilities
    {
        public const double MinZoomDelta = 0.001;
        public const int ScrollStep = 15;

        internal static double GetRoundZoom(double zoomValue, int accuracy)
        {
            return Math.Round(zoomValue, accuracy, MidpointRounding.AwayFromZero);
        }
    }
}
