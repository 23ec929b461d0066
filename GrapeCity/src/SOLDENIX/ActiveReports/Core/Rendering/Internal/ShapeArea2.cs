/*
 * Immutable record of one drawn shape: its rectangle and region, the mouse handler and draw
 * parameters it was drawn with, and an optional inverted transform. Because it is a struct, copies
 * of it still share the same referenced region, handler and parameters.
 */
using GrapeCity.ActiveReports.Drawing;

using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal struct ShapeArea2
    {
        public readonly RectangleF Bounds;
        public readonly RegionEx Region;
        public readonly IMouseHandler2 Handler;
        public readonly DrawParams2 DrawParams;
        public readonly Matrix3x2? InvertedTransform;

        public ShapeArea2(RectangleF bounds, RegionEx region, IMouseHandler2 handler, DrawParams2 drawParams, Matrix3x2? invertedTransform)
        {
            Bounds = bounds;
            Region = region;
            Handler = handler;
            DrawParams = drawParams;
            InvertedTransform = invertedTransform;
        }
    }
}
