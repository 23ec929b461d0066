/*
 * Computes the smallest rectangle that encloses every given rectangle, or null when the sequence
 * is empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class RectangleBoundsExtensions
    {
        /// <summary>
        /// All four nullable edges are first set together on the first item, so a left that has a
        /// value means the rest do too. For example, (0, 0, 10, 10) and (5, 5, 10, 10) give (0, 0,
        /// 15, 15).
        /// </summary>
        public static RectangleF? GetBounds(this IEnumerable<RectangleF> bounds)
        {
            Func<float?, float, float> min = (current, value) => current.HasValue ? Math.Min(current.Value, value) : value;
            Func<float?, float, float> max = (current, value) => current.HasValue ? Math.Max(current.Value, value) : value;
            var left = default(float?);
            var right = default(float?);
            var top = default(float?);
            var bottom = default(float?);
            foreach (var item in bounds)
            {
                left = min(left, item.X);
                right = max(right, item.X + item.Width);
                top = min(top, item.Y);
                bottom = max(bottom, item.Y + item.Height);
            }

            return !left.HasValue ? default(RectangleF?) : new RectangleF(left.Value, top.Value, right.Value - left.Value, bottom.Value - top.Value);
        }
    }
}
