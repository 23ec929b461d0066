/*
 * Derives map limits from the bounding box of spatial elements. Each element's shape bounds are
 * shifted by its OffsetX and OffsetY, and elements with no shape are skipped. The box is computed
 * once, on the first read of any limit.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class SpatialElementsMapLimits : IMapLimits
    {
        private readonly Lazy<RectangleF> _bounds;

        public SpatialElementsMapLimits(IEnumerable<IMapSpatialElement> elements)
        {
            if (elements == null)
                throw new ArgumentNullException(nameof(elements));
            _bounds = new Lazy<RectangleF>(
                () =>
                {
                    RectangleF? bounds = RectangleExtensions.GetBounds(elements.Where(element => element.Shape != null).Select(element => new RectangleF(element.Shape.Bounds.X + (float)element.OffsetX, element.Shape.Bounds.Y + (float)element.OffsetY, element.Shape.Bounds.Width, element.Shape.Bounds.Height)));
                    // When no shaped element exists, the result is an empty box at the origin, so
                    // all four limits are 0.
                    if (!bounds.HasValue)
                        return new RectangleF(0, 0, 0, 0);
                    // A box with no width and no height, such as a single point at (5, 7), is
                    // widened to a 2 by 2 box starting at (4, 6). That gives X limits 4 to 6 and Y
                    // limits 6 to 8, so the range is never zero.
                    return bounds.Value.Width < double.Epsilon && bounds.Value.Height < double.Epsilon ? new RectangleF(bounds.Value.X - 1, bounds.Value.Y - 1, 2, 2) : bounds.Value;
                });
        }

        public double MinimumX => Bounds.Left;

        public double MaximumX => Bounds.Right;

        public double MinimumY => Bounds.Top;

        public double MaximumY => Bounds.Bottom;

        private RectangleF Bounds => _bounds.Value;
    }
}
