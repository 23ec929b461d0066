/*
 * Adapts a report-model viewport definition to IMapViewport by evaluating each expression-backed
 * setting on its first read and caching the result for the lifetime of the instance. The map
 * limits combine the coordinate system, the limits declared in the model and the bounds of
 * elements from visible vector layers. When its expression gives NaN, the projection center falls
 * back to the midpoint of those limits. CreateMapView picks the map view implementation from the
 * runtime type of the view definition. RomMapLimits supplies the limit values declared in the
 * model to that combination.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    /// <summary>
    /// Represents a ActiveReports compatible <see cref="IMapViewport"/>.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MapViewport : MapSubItem, IMapViewport
    {
        /// <summary>
        /// Every setting is wrapped in Lazy, so the constructor evaluates nothing. With the default
        /// Lazy mode, a factory that throws stores its exception, and each later read of that
        /// property rethrows it instead of retrying.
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

        /// <summary>
        /// Initializes a new instance of the <see cref="MapViewport"/> class.
        /// </summary>
        /// <param name="map">A map element description.</param>
        /// <param name="definition">A viewport element description.</param>
        /// <param name="evaluator">A script evaluator.</param>
        /// <param name="styleFactory">A map element item styles.</param>
        /// <param name="shadowIntensity">A style shadow intensity.</param>
        public MapViewport(IMap map, PageReportModel.MapViewport definition, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory, Lazy<double> shadowIntensity) : base(definition, evaluator, styleFactory, shadowIntensity)
        {
            // Only map is checked here. The definition, evaluator and styleFactory are passed to
            // the base constructor and captured by the factories below, which use them only when a
            // property is first read.
            if (map == null) throw new ArgumentNullException(nameof(map));
            // Planar and Equirectangular are passed to Evaluate as the fallback values for these
            // two expressions.
            this._mapCoordinateSystem = new Lazy<MapCoordinateSystem>(
              () => evaluator.Evaluate(definition.MapCoordinateSystem, MapCoordinateSystem.Planar)
            );
            this._mapProjection = new Lazy<MapProjection>(
              () => evaluator.Evaluate(definition.MapProjection, MapProjection.Equirectangular)
            );
            this._mapView = new Lazy<IMapView>(
              () => CreateMapView(definition.MapView, map, evaluator)
            );
            this._mapMeridians = new Lazy<IMapGridLines>(
              () => new MapLatitudeGridLines(definition.MapMeridians, evaluator, styleFactory)
            );
            this._mapParallels = new Lazy<IMapGridLines>(
              () => new MapLongitudeGridLines(definition.MapParallels, evaluator, styleFactory)
            );
            // The margin is evaluated as a length with "10pt" supplied as its fallback text, then
            // cast to Length.
            this._contentMargin = new Lazy<Length>(
              () => (Length)evaluator.EvaluateLength(definition.ContentMargin, "10pt")
            );
            // NaN, which is also the fallback passed to Evaluate, marks the center as unspecified
            // and switches to the midpoint of MapLimits. For example, MinimumX = -10 and MaximumX
            // = 30 give a center X of 10.
            this._projectionCenterX = new Lazy<double>(
              () =>
              {
                  var result = evaluator.Evaluate(definition.ProjectionCenterX, double.NaN);
                  if (double.IsNaN(result))
                      result = (this.MapLimits.MinimumX + this.MapLimits.MaximumX) / 2;
                  return result;
              }
            );
            // The Y axis follows the same rule: MinimumY = 0 and MaximumY = 50 with no usable
            // expression give 25. Reading either center therefore forces MapLimits, and with it
            // the scan of element bounds.
            this._projectionCenterY = new Lazy<double>(
              () =>
              {
                  var result = evaluator.Evaluate(definition.ProjectionCenterY, double.NaN);
                  if (double.IsNaN(result))
                      result = (this.MapLimits.MinimumY + this.MapLimits.MaximumY) / 2;
                  return result;
              }
            );
            // The zoom bounds, the simplification resolution and the grid flag use the generic
            // Evaluate overload, which takes no fallback argument.
            this._maximumZoom = new Lazy<double>(
              () => evaluator.Evaluate<double>(definition.MaximumZoom)
            );
            this._minimumZoom = new Lazy<double>(
              () => evaluator.Evaluate<double>(definition.MinimumZoom)
            );
            this._simplificationResolution = new Lazy<double>(
              () => evaluator.Evaluate<double>(definition.SimplificationResolution)
            );
            this._gridUnderContext = new Lazy<bool>(
              () => evaluator.Evaluate<bool>(definition.GridUnderContent)
            );
            // This field is assigned last, but the center factories above read it only when they
            // are first evaluated, after construction has finished. Elements come only from vector
            // layers whose VisibilityMode is Visible. They are enumerated through an
            // ElementLimiter built from the map's maximum element count and maximum total point
            // count, and their bounds feed ElementBoundsLimits. ProjectedMapLimits then receives
            // the coordinate system, the limits declared in the model and these element limits.
            this._mapLimits = new Lazy<IMapLimits>(
              () => new ProjectedMapLimits(this.MapCoordinateSystem, new RomMapLimits(definition.MapLimits, evaluator), new ElementBoundsLimits(new ElementLimiter(map.MaximumSpatialElementCount, map.MaximumTotalPointCount).Enumerate(map.Layers.OfType<IMapVectorLayer>().Where(x => x.VisibilityMode == MapVisibilityMode.Visible).SelectMany(x => x.Elements))))
            );
        }

        /// <inheritdoc/>
        public MapCoordinateSystem MapCoordinateSystem => this._mapCoordinateSystem.Value;

        /// <inheritdoc/>
        public MapProjection MapProjection => this._mapProjection.Value;

        /// <inheritdoc/>
        public IMapLimits MapLimits => this._mapLimits.Value;

        /// <inheritdoc/>
        public IMapView MapView => this._mapView.Value;

        /// <inheritdoc/>
        public IMapGridLines MapMeridians => this._mapMeridians.Value;

        /// <inheritdoc/>
        public IMapGridLines MapParallels => this._mapParallels.Value;

        /// <inheritdoc/>
        public Length ContentMargin => this._contentMargin.Value;

        /// <inheritdoc/>
        public double ProjectionCenterX => this._projectionCenterX.Value;

        /// <inheritdoc/>
        public double ProjectionCenterY => this._projectionCenterY.Value;

        /// <inheritdoc/> 
        public double MaximumZoom => this._maximumZoom.Value;

        /// <inheritdoc/> 
        public double MinimumZoom => this._minimumZoom.Value;

        /// <inheritdoc/> 
        public double SimplificationResolution => this._simplificationResolution.Value;

        /// <inheritdoc/> 
        public bool GridUnderContent => this._gridUnderContext.Value;

        /// <inheritdoc/>
        public double ScaleFactor { get; set; }

        /// <summary>
        /// Picks the view implementation from the runtime type of the view definition. Element
        /// views and data-bound views also receive the map, while custom views get only the
        /// definition and the evaluator.
        /// </summary>
        private static IMapView CreateMapView(MapView definition, IMap map, IExpressionEvaluatorService evaluator)
        {
            switch (definition)
            {
                case PageReportModel.MapCustomView a:
                    return new CustomMapView(a, evaluator);
                case PageReportModel.MapElementView b:
                    return new MapElementRenderer(b, map, evaluator);
                case PageReportModel.MapDataBoundView c:
                    return new DataBoundMapView(c, map, evaluator);
            }

            // A definition of any other type ends up here. A null definition also matches no case,
            // and GetType then throws NullReferenceException before this message is built.
            throw new InvalidOperationException($"Unknown map view type: {definition.GetType().Name}");
        }

        /// <summary>
        /// Represents map boundaries provided by a model description.
        /// </summary>
        private sealed class RomMapLimits : IMapLimits
        {
            /// <summary>
            /// Each limit is evaluated separately on its first read, so the expression of a limit
            /// that is never read is never evaluated.
            /// </summary>
            private readonly Lazy<double> _minimumX;
            private readonly Lazy<double> _maximumX;
            private readonly Lazy<double> _minimumY;
            private readonly Lazy<double> _maximumY;

            /// <summary>
            /// Initializes a new instance of the <see cref="RomMapLimits"/> class.
            /// </summary>
            /// <param name="definition">The definition of map limits.</param>
            /// <param name="evaluator">A script evaluator.</param>
            public RomMapLimits(MapLimits definition, IExpressionEvaluatorService evaluator)
            {
                if (definition == null) throw new ArgumentNullException(nameof(definition));
                if (evaluator == null) throw new ArgumentNullException(nameof(evaluator));
                // The evaluated values are returned as they are, with no check that a minimum is
                // below its maximum.
                this._minimumX = new Lazy<double>(() => evaluator.Evaluate<double>(definition.MinimumX));
                this._maximumX = new Lazy<double>(() => evaluator.Evaluate<double>(definition.MaximumX));
                this._minimumY = new Lazy<double>(() => evaluator.Evaluate<double>(definition.MinimumY));
                this._maximumY = new Lazy<double>(() => evaluator.Evaluate<double>(definition.MaximumY));
            }

            /// <summary>
            /// Gets a maximum limit in Y axes.
            /// </summary>
            public double MaximumY => this._maximumY.Value;

            /// <summary>
            /// Gets a minimum limit in Y axes.
            /// </summary>
            public double MinimumY => this._minimumY.Value;

            /// <summary>
            /// Gets a maximum limit in X axes.
            /// </summary>
            public double MaximumX => this._maximumX.Value;

            /// <summary>
            /// Gets a minimum limit in X axes.
            /// </summary>
            public double MinimumX => this._minimumX.Value;
        }
    }
}
