/*
 * Computes the map's drawing limits per axis. A custom limit wins where it is a number, and NaN
 * falls back to bounds derived from the content limits. Those content bounds are padded, clipped
 * to the world range for geographic maps, and replaced by a default rectangle when their extent is
 * empty. They are computed once and cached.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using System;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents the bounds of map drawing area.
    /// </summary>
    /// <remarks>The bounds are clipped to the current coordinate system, to remain in the expected range for the coordinate system.</remarks>
    internal sealed class MapLimits2 : IMapLimits
    {
        /// <summary>
        /// Total fraction added to each dimension, half on each side: content X from 0 to 100
        /// becomes -5 to 105.
        /// </summary>
        private const float AutoBoundsPaddingFactor = 0.1f;

        private static readonly RectangleF DefaultPlanarBounds = new RectangleF(-10, -10, 20, 20);

        private static readonly RectangleF DefaultGeographyBounds = new RectangleF(-180, -90, 360, 180);

        private readonly MapCoordinateSystem _coordinateSystem;

        private readonly IMapLimits _customLimits;

        private readonly IMapLimits _contentLimits;

        private readonly Lazy<RectangleF> _bounds;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLimits2"/> class with custom and content-based bounds and a specified coordinate system.
        /// </summary>
        /// <param name="coordinateSystem">The coordinate system.</param>
        /// <param name="customLimits">The custom bounds.</param>
        /// <param name="contentLimits">The content-based bounds.</param>
        public MapLimits2(MapCoordinateSystem coordinateSystem, IMapLimits customLimits, IMapLimits contentLimits)
        {
            if (customLimits == null)
            {
                throw new ArgumentNullException(nameof(customLimits));
            }

            if (contentLimits == null)
            {
                throw new ArgumentNullException(nameof(contentLimits));
            }

            _coordinateSystem = coordinateSystem;
            _customLimits = customLimits;
            _contentLimits = contentLimits;
            _bounds = new Lazy<RectangleF>(GetBounds);
        }

        /// <summary>
        /// NaN marks an unset custom limit.
        /// </summary>
        private static double ValueOrDefault(double value, double defaultValue)
        {
            if (!double.IsNaN(value))
            {
                return value;
            }

            return defaultValue;
        }

        /// <inheritdoc />
        public double MinimumX => ValueOrDefault(_customLimits.MinimumX, Bounds.Left);

        /// <inheritdoc />
        public double MinimumY => ValueOrDefault(_customLimits.MinimumY, Bounds.Top);

        /// <inheritdoc />
        public double MaximumX => ValueOrDefault(_customLimits.MaximumX, Bounds.Right);

        /// <inheritdoc />
        public double MaximumY => ValueOrDefault(_customLimits.MaximumY, Bounds.Bottom);

        /// <summary>
        /// Each limit getter reads this as an argument before checking the custom value. The first
        /// getter call therefore computes the content bounds even when the custom value wins.
        /// </summary>
        private RectangleF Bounds => _bounds.Value;

        private RectangleF CalculateBounds()
        {
            var retVal = new RectangleF(
                (float)_contentLimits.MinimumX,
                (float)_contentLimits.MinimumY,
                (float)_contentLimits.MaximumX - (float)_contentLimits.MinimumX,
                (float)_contentLimits.MaximumY - (float)_contentLimits.MinimumY);

            // A zero or negative extent falls back to a default rectangle; content that is a
            // single point is one example. The coordinate system's zero value gets -10..10 on both
            // axes. Any other value gets -180..180 by -90..90.
            if (retVal.Width < float.Epsilon || retVal.Height < float.Epsilon)
            {
                return _coordinateSystem == default(MapCoordinateSystem) ? DefaultPlanarBounds : DefaultGeographyBounds;
            }

            // Inflate grows each side by the given amount: for content Y from 0 to 50, that is 2.5
            // per side, giving -2.5 to 52.5.
            retVal.Inflate(retVal.Width * AutoBoundsPaddingFactor / 2f, retVal.Height * AutoBoundsPaddingFactor / 2f);

            // Geographic bounds are clipped after padding. Content spanning longitude -175..175
            // pads to -192.5..192.5 and is cut back to -180..180.
            if (_coordinateSystem == MapCoordinateSystem.Geographic)
            {
                return RectangleF.Intersect(retVal, DefaultGeographyBounds);
            }

            return retVal;
        }

        private RectangleF GetBounds()
        {
            return CalculateBounds();
        }
    }
}
