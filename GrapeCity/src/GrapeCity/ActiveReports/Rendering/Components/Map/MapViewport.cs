/*
 * Exposes a map viewport's settings as values computed lazily: each property runs its expression
 * from the report definition through the evaluator on first read and caches the result. The limits
 * join the definition's own limits with the bounds of the elements in the map's visible vector
 * layers. The projection center falls back to the middle of those limits. The view object is
 * picked by the runtime type of the definition's view, and ScaleFactor is the only plain settable
 * state.
 */
using System;
using System.Linq;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    using MapVisibilityMode = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapVisibilityMode;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MapViewport : MapSubItem, IMapViewport
    {
        /// <summary>
        /// Each setting sits in a Lazy, so nothing is evaluated until its property is first read,
        /// and later reads return the cached result.
        /// </summary>
        private readonly Lazy<MapCoordinateSystem> _mapCoordinateSystem;
        private readonly Lazy<MapProjection> _mapProjection;
        private readonly Lazy<IMapLimits> _mapLimits;
        private readonly Lazy<IMapView> _mapView;
        private readonly Lazy<IMapGridLines> _mapMeridians;
        private readonly Lazy<IMapGridLines> _mapParallels;
        private readonly Lazy<Length> _contentMargin;
        private readonly Lazy<double> _projectionCenterX;
        private readonly Lazy<double> _projectionCenterY;
        private readonly Lazy<double> _maximumZoom;
        private readonly Lazy<double> _minimumZoom;
        private readonly Lazy<double> _simplificationResolution;
        private readonly Lazy<bool> _gridUnderContext;

        public MapViewport(IMap map, PageReportModel.MapViewport definition, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory, Lazy<double> shadowIntensity)
            : base(definition, evaluator, styleFactory, shadowIntensity)
        {
            // The map is captured by the view and limits factories below, so a null map is
            // rejected here rather than on the first read of those values.
            if (map == null)
                throw new ArgumentNullException(nameof(map));
            // The second argument is the fallback handed to the evaluator: Planar coordinates and
            // the Equirectangular projection.
            _mapCoordinateSystem = new Lazy<MapCoordinateSystem>(
                () => evaluator.Evaluate(definition.MapCoordinateSystem, MapCoordinateSystem.Planar));
            _mapProjection = new Lazy<MapProjection>(
                () => evaluator.Evaluate(definition.MapProjection, MapProjection.Equirectangular));
            _mapView = new Lazy<IMapView>(() => CreateMapView(definition.MapView, map, evaluator));
            _mapMeridians = new Lazy<IMapGridLines>(() => new MapGridLinesRenderer(definition.MapMeridians, evaluator, styleFactory));
            _mapParallels = new Lazy<IMapGridLines>(() => new MapGridLinesAlternate(definition.MapParallels, evaluator, styleFactory));
            // The margin's fallback is the length string 10pt.
            _contentMargin = new Lazy<Length>(() => (Length)evaluator.EvaluateLength(definition.ContentMargin, "10pt"));
            _projectionCenterX = new Lazy<double>(
                () =>
                {
                    // NaN is passed as the fallback so an unset center can be detected, and the
                    // center then becomes the midpoint of the limits; for example, MinimumX -180
                    // and MaximumX 180 give 0. Reading the center this way also forces the limits,
                    // and with them the spatial elements, to be computed.
                    var value = evaluator.Evaluate(definition.ProjectionCenterX, double.NaN);
                    return double.IsNaN(value) ? (MapLimits.MinimumX + MapLimits.MaximumX) / 2.0 : value;
                });
            _projectionCenterY = new Lazy<double>(
                () =>
                {
                    var value = evaluator.Evaluate(definition.ProjectionCenterY, double.NaN);
                    return double.IsNaN(value) ? (MapLimits.MinimumY + MapLimits.MaximumY) / 2.0 : value;
                });
            // The zoom bounds, simplification resolution and grid placement use Evaluate<T> with
            // no explicit fallback.
            _maximumZoom = new Lazy<double>(() => evaluator.Evaluate<double>(definition.MaximumZoom));
            _minimumZoom = new Lazy<double>(() => evaluator.Evaluate<double>(definition.MinimumZoom));
            _simplificationResolution = new Lazy<double>(() => evaluator.Evaluate<double>(definition.SimplificationResolution));
            _gridUnderContext = new Lazy<bool>(() => evaluator.Evaluate<bool>(definition.GridUnderContent));
            _mapLimits = new Lazy<IMapLimits>(
                () =>
                {
                    // The limits are built from the coordinate system, the definition's explicit
                    // limits and the bounds of the elements in every vector layer whose visibility
                    // mode is Visible. That element sequence first passes through a
                    // SpatialElementLimiter set up with the map's maximum element and total point
                    // counts. MapLimits2 decides how the two sources are combined.
                    return new MapLimits2(MapCoordinateSystem, 
                        new RomMapLimits(definition.MapLimits, evaluator),
                        new SpatialElementsMapLimits(new SpatialElementLimiter(map.MaximumSpatialElementCount, map.MaximumTotalPointCount)
                            .Enumerate(map.Layers
                                .OfType<IMapVectorLayer>()
                                .Where(layer => layer.VisibilityMode == MapVisibilityMode.Visible)
                            .SelectMany(layer => layer.Elements))));
                });
        }

        public MapCoordinateSystem MapCoordinateSystem => _mapCoordinateSystem.Value;

        public MapProjection MapProjection => _mapProjection.Value;

        public IMapLimits MapLimits => _mapLimits.Value;

        public IMapView MapView => _mapView.Value;

        public IMapGridLines MapMeridians => _mapMeridians.Value;

        public IMapGridLines MapParallels => _mapParallels.Value;

        public Length ContentMargin => _contentMargin.Value;

        public double ProjectionCenterX => _projectionCenterX.Value;

        public double ProjectionCenterY => _projectionCenterY.Value;

        public double MaximumZoom => _maximumZoom.Value;

        public double MinimumZoom => _minimumZoom.Value;

        public double SimplificationResolution => _simplificationResolution.Value;

        public bool GridUnderContent => _gridUnderContext.Value;

        public double ScaleFactor { get; set; }

        /// <summary>
        /// The view implementation is chosen by the runtime type of the view: custom, element or
        /// data-bound. The last two also receive the map. Any other type throws
        /// InvalidOperationException naming that type.
        /// </summary>
        private static IMapView CreateMapView(PageReportModel.MapView view, IMap map, IExpressionEvaluatorService evaluator)
        {
            switch (view)
            {
                case MapCustomView customView: return new MapViewAdapter(customView, evaluator);
                case MapElementView elementView: return new MapElementRenderView(elementView, map, evaluator);
                case MapDataBoundView dataBoundView: return new MapDataBoundElements(dataBoundView, map, evaluator);
                default: throw new InvalidOperationException("Unknown map view type: " + view.GetType().Name);
            }
        }

        /// <summary>
        /// Reads the four explicit limits from the definition, evaluating each one once on first
        /// access.
        /// </summary>
        private sealed class RomMapLimits : IMapLimits
        {
            private readonly Lazy<double> _minimumX;
            private readonly Lazy<double> _maximumX;
            private readonly Lazy<double> _minimumY;
            private readonly Lazy<double> _maximumY;

            public RomMapLimits(PageReportModel.MapLimits definition, IExpressionEvaluatorService evaluator)
            {
                if (definition == null)
                    throw new ArgumentNullException(nameof(definition));
                if (evaluator == null)
                    throw new ArgumentNullException(nameof(evaluator));
                _minimumX = new Lazy<double>(() => evaluator.Evaluate<double>(definition.MinimumX));
                _maximumX = new Lazy<double>(() => evaluator.Evaluate<double>(definition.MaximumX));
                _minimumY = new Lazy<double>(() => evaluator.Evaluate<double>(definition.MinimumY));
                _maximumY = new Lazy<double>(() => evaluator.Evaluate<double>(definition.MaximumY));
            }

            public double MaximumY => _maximumY.Value;

            public double MinimumY => _minimumY.Value;

            public double MaximumX => _maximumX.Value;

            public double MinimumX => _minimumX.Value;
        }
    }
}
