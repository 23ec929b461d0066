/*
 * Growable list of ShapeArea records, each pairing bounds and a region with the handler and draw
 * parameters for one shape, plus an optional inverted transform.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ShapeCollection
    {
        private const int INITIAL_SHAPEBUFFER_SIZE = 1024;

        public void Clear()
        {
            shapes.Clear();
        }

        public void AddArea(ShapeArea area)
        {
            shapes.Add(area);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers see later additions and can change
        /// it directly.
        /// </summary>
        public IList<ShapeArea> Shapes
        {
            get { return shapes; }
        }

        /// <summary>
        /// A capacity of 1024 avoids reallocation until that many areas are added; Clear keeps the
        /// capacity.
        /// </summary>
        private readonly List<ShapeArea> shapes = new List<ShapeArea>(INITIAL_SHAPEBUFFER_SIZE);
    }

    internal struct ShapeArea
    {
        public readonly RectangleF Bounds;
        public readonly RegionEx Region;
        public readonly ShapeHandler Handler;
        public readonly DrawParams DrawParams;
        public readonly System.Numerics.Matrix3x2? InvertedTransform;

        public ShapeArea(RectangleF bounds, RegionEx region, ShapeHandler handler, DrawParams drawParams, System.Numerics.Matrix3x2? invertedTransform)
        {
            Bounds = bounds;
            Region = region;
            Handler = handler;
            DrawParams = drawParams;
            InvertedTransform = invertedTransform;
        }
    }
}
