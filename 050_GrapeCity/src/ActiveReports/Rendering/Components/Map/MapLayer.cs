using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    /// <summary>
    /// Represents an layer of the map.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class MapLayer : IMapLayer
    {
        private readonly Lazy<double> _minZoom;
        private readonly Lazy<double> _maxZoom;
        private readonly Lazy<double> _transparency;
        private readonly Lazy<MapVisibilityMode> _visibilityMode;
        /// <summary>
        /// Exposed as the Lazy itself so derived layers share the cached transparency value; the
        /// interface property reads it through here.
        /// </summary>
        protected Lazy<double> Transparency { get { return _transparency; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLayer" /> class.
        /// </summary>
        /// <param name="definition">The definition of the map layer.</param>
        /// <param name="layerScope">The layer scope.</param>
        /// <exception cref="ArgumentNullException">
        /// definition
        /// or
        /// layerScope
        /// </exception>
        protected MapLayer(PageReportModel.MapLayer definition, IExpressionEvaluatorService layerScope)
        {
            // Both arguments are checked up front because the lazy delegates capture them and
            // would otherwise fail only on first read.
            if (definition == null)
                throw new ArgumentNullException(nameof(definition));
            if (layerScope == null)
                throw new ArgumentNullException(nameof(layerScope));
            // The name is copied straight from the definition rather than evaluated, so name
            // lookups see the literal value.
            Name = definition.Name;
            // Without a set expression a layer is shown between zoom 50 and 200; the visibility
            // check includes both ends.
            _minZoom = new Lazy<double>(() => layerScope.Evaluate(definition.MinimumZoom, 50d));
            _maxZoom = new Lazy<double>(() => layerScope.Evaluate(definition.MaximumZoom, 200d));
            // Transparency defaults to 0 and visibility mode to Visible when their expressions
            // give no value.
            _transparency = new Lazy<double>(() => layerScope.Evaluate(definition.Transparency, 0d));
            _visibilityMode = new Lazy<MapVisibilityMode>(() => layerScope.Evaluate(definition.VisibilityMode, MapVisibilityMode.Visible));
        }

        /// <summary>
        /// Gets the name of the layer.
        /// </summary>
        /// <value>Returns name of the layer.</value>
        public string Name { get; private set; }
        /// <summary>
        /// Gets the minimum zoom.
        /// </summary>
        /// <value>Returns minimun zoom.</value>
        public double MinZoom => _minZoom.Value;
        /// <summary>
        /// Gets the maximum zoom.
        /// </summary>
        /// <value>Returns maximum zoom.</value>
        public double MaxZoom => _maxZoom.Value;
        double IMapLayer.Transparency { get { return Transparency.Value; } }

        /// <summary>
        /// Gets the mode of the visibility of the layer.
        /// </summary>
        /// <value>Returns <see cref="MapVisibilityMode"/> object.</value>
        public MapVisibilityMode VisibilityMode => _visibilityMode.Value;
    }
}
