/*
 * Supplies map limits as the combined bounds of a set of spatial elements. The bounds are computed
 * once, on the first read of any limit, and then cached. Elements without a shape are ignored, and
 * when none remain every limit is zero. An extent with no width and no height is widened to a 2×2
 * square around that point.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents a shape limits evaluator based on element collection.
    /// </summary>
    internal sealed class ElementBoundsLimits : IMapLimits
    {
        /// <summary>
        /// Created in the constructor, but its factory runs only when Bounds is first read, and the
        /// result is reused afterwards.
        /// </summary>
        private readonly Lazy<RectangleF> _bounds;
        /// <summary>
        /// Initializes a new instance of the <see cref="ElementBoundsLimits"/> class.
        /// </summary>
        /// <param name="elements">An user element collection.</param>
        public ElementBoundsLimits(IEnumerable<IMapSpatialElement> elements)
        {
            if (elements == null) throw new ArgumentNullException(nameof(elements));
            this._bounds = new Lazy<RectangleF>(() =>
            {
                // Each rectangle is the shape's bounds moved by the element's OffsetX and OffsetY,
                // which are converted from double to float; the size is unchanged.
                var bounds = elements.Where(a => a.Shape != null)
                    .Select(a => new RectangleF(
                        a.Shape.Bounds.X + (float)a.OffsetX,
                        a.Shape.Bounds.Y + (float)a.OffsetY,
                        a.Shape.Bounds.Width,
                        a.Shape.Bounds.Height))
                    .GetBounds();
                if (!bounds.HasValue)
                    return new RectangleF(0, 0, 0, 0);
                // No positive float is smaller than Double.Epsilon, so this case needs both width
                // and height to be zero or less. A single point shape at (5, 3) becomes (4, 2, 2,
                // 2), which gives MinimumX 4 and MaximumX 6. A shape with zero width but positive
                // height is returned as is.
                return (bounds.Value.Width < Double.Epsilon) && (bounds.Value.Height < Double.Epsilon)
                    ? new RectangleF(
                        bounds.Value.X - 1,
                        bounds.Value.Y - 1,
                        2,
                        2)
                    : bounds.Value;
            });
        }

        /// <inheritdoc/>
        public double MinimumX => Bounds.Left;

        /// <inheritdoc/>
        public double MaximumX => Bounds.Right;

        /// <inheritdoc/>
        public double MinimumY => Bounds.Top;

        /// <inheritdoc/>
        public double MaximumY => Bounds.Bottom;

        private RectangleF Bounds => this._bounds.Value;
    }
}
