using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using CoordinateSystem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapCoordinateSystem;
using Projection = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapProjection;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// The viewport of a map: the area that shows the layers, with its coordinate system,
    /// projection, view, limits, zoom range and grid lines (written from its callers: Map,
    /// MapReportSerializer, the rendering MapViewport and ReportBuilder). The defaults are the
    /// values the serializer leaves out.
    /// </summary>
    public sealed class MapViewport : MapSubItem
    {
        /// <summary>
        /// Creates an instance of MapViewport: the whole map area, a planar equirectangular view
        /// with a custom view, no limits and a zoom range of 20 to 20000 percent.
        /// </summary>
        public MapViewport()
        {
            MapLocation = new MapLocation { Left = "0", Top = "0", Unit = MapUnit.Percentage.ToString() };
            MapSize = new MapSize { Width = "100", Height = "100", Unit = MapUnit.Percentage.ToString() };
            MapCoordinateSystem = CoordinateSystem.Planar.ToString();
            MapProjection = Projection.Equirectangular.ToString();
            ProjectionCenterX = ExpressionInfo.Parse(double.NaN.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
            ProjectionCenterY = ExpressionInfo.Parse(double.NaN.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
            MaximumZoom = ExpressionInfo.Parse(20000.0.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
            MinimumZoom = ExpressionInfo.Parse(20.0.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
            ContentMargin = "10pt";
            GridUnderContent = false.ToString();
            SimplificationResolution = ExpressionInfo.Parse(0.0.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
            MapView = new MapCustomView();
            MapLimits = new MapLimits();
            MapMeridians = new MapGridLines();
            MapParallels = new MapGridLines();
        }

        /// <summary>
        /// Specifies the coordinate system of the viewport.
        /// </summary>
        [ExpressionBaseType(typeof(CoordinateSystem))]
        public ExpressionInfo MapCoordinateSystem { get; set; }

        /// <summary>
        /// Specifies the projection of the viewport.
        /// </summary>
        [ExpressionBaseType(typeof(Projection))]
        public ExpressionInfo MapProjection { get; set; }

        /// <summary>
        /// Specifies the horizontal center of the projection; NaN takes the middle of the limits.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        public ExpressionInfo ProjectionCenterX { get; set; }

        /// <summary>
        /// Specifies the vertical center of the projection; NaN takes the middle of the limits.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        public ExpressionInfo ProjectionCenterY { get; set; }

        /// <summary>
        /// Specifies the largest zoom, in percent.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        public ExpressionInfo MaximumZoom { get; set; }

        /// <summary>
        /// Specifies the smallest zoom, in percent.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        public ExpressionInfo MinimumZoom { get; set; }

        /// <summary>
        /// Specifies the margin around the viewport's content.
        /// </summary>
        [ExpressionBaseType(typeof(Length))]
        public ExpressionInfo ContentMargin { get; set; }

        /// <summary>
        /// Specifies whether the grid lines are drawn under the content.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        public ExpressionInfo GridUnderContent { get; set; }

        /// <summary>
        /// Specifies the resolution to which the shapes are simplified.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        public ExpressionInfo SimplificationResolution { get; set; }

        /// <summary>
        /// The view of the viewport: a custom, data-bound or element view.
        /// </summary>
        public MapView MapView { get; set; }

        /// <summary>
        /// The limits of the viewport.
        /// </summary>
        public MapLimits MapLimits { get; set; }

        /// <summary>
        /// The meridians drawn over the viewport.
        /// </summary>
        public MapGridLines MapMeridians { get; set; }

        /// <summary>
        /// The parallels drawn over the viewport.
        /// </summary>
        public MapGridLines MapParallels { get; set; }

        /// <inheritdoc/>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = base.GetExpressions().Concat(new[]
            {
                MapCoordinateSystem, MapProjection, ProjectionCenterX, ProjectionCenterY, MaximumZoom,
                MinimumZoom, ContentMargin, GridUnderContent, SimplificationResolution
            });
            if (MapView != null)
                expressions = expressions.Concat(MapView.GetExpressions());
            if (MapLimits != null)
                expressions = expressions.Concat(MapLimits.GetExpressions());
            if (MapMeridians != null)
                expressions = expressions.Concat(MapMeridians.GetExpressions());
            if (MapParallels != null)
                expressions = expressions.Concat(MapParallels.GetExpressions());
            return expressions;
        }
    }
}
