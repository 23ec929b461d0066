using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Provides extension methods for KML rendering.
    /// </summary>
    internal static class RectangleExtensions
    {
        /// <summary>
        /// Gets the bounding rectangle of untransformed coordinates.
        /// </summary>
        /// <param name="source">Collection of coordinates.</param>
        /// <returns>RectangleF to fit the specified set of coordinates.</returns>
        public static RectangleF? GetBounds(this IEnumerable<RectangleF> source)
        {
            var minX = default(float?);
            var maxX = default(float?);
            var minY = default(float?);
            var maxY = default(float?);
            // A null accumulator means no rectangle has been seen yet, so the first coordinate is
            // taken as is.
            Func<float?, float, float> min = (first, second) => first.HasValue ? Math.Min(first.Value, second) : second;
            Func<float?, float, float> max = (first, second) => first.HasValue ? Math.Max(first.Value, second) : second;

            foreach (var coordinate in source)
            {
                minX = min(minX, coordinate.X);
                maxX = max(maxX, coordinate.X + coordinate.Width);
                minY = min(minY, coordinate.Y);
                maxY = max(maxY, coordinate.Y + coordinate.Height);
            }

            // An empty sequence returns null rather than an empty rectangle, so callers can tell
            // there is nothing to bound.
            return minX.HasValue ? new RectangleF(minX.Value, minY.Value, maxX.Value - minX.Value, maxY.Value - minY.Value) : default(RectangleF?);
        }
    }
}
