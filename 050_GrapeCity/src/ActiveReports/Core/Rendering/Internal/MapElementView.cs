/*
 * Picks which spatial elements of a map layer a map element view shows, and supplies shared view
 * helpers to the generic view base. The renderer evaluates the layer name, finds that layer, and
 * checks that it is visible at the current zoom. It requires a vector layer, then keeps only the
 * elements whose data row matches every field binding. The base class computes the view center
 * lazily, combines the bounds of shifted element shapes, and applies the zoom-based visibility
 * rule.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents the map element view.
    /// </summary>
    internal class MapElementRenderer : MapViewBase<PageReportModel.MapElementView>
    {
        #region Constructors

        public MapElementRenderer(PageReportModel.MapElementView definition, IMap map, IExpressionEvaluatorService evaluator)
            : base(definition, map, evaluator)
        {
        }

        #endregion

        #region Methods

        protected override IEnumerable<IMapSpatialElement> SelectSpatialElements(PageReportModel.MapElementView definition, IMap map, IExpressionEvaluatorService evaluator)
        {
            var layerName = evaluator.Evaluate<string>(definition.LayerName);
            if (layerName == null)
                return new IMapSpatialElement[0];
            // Names are compared invariantly and ignoring case; if several layers share a name,
            // the first one wins.
            var layer = map.Layers.FirstOrDefault(w => System.StringComparer.InvariantCultureIgnoreCase.Equals(w.Name, layerName));
            if (layer == null || !IsLayerVisible(layer))
                return new IMapSpatialElement[0];
            var vectorLayer = layer as MapVectorLayer;
            if (vectorLayer == null)
                return new IMapSpatialElement[0];
            // Elements are read by position, so the i-th data row below must describe the i-th
            // element.
            var elements = vectorLayer.Elements.ToArray();
            // With no bindings defined, every element of the layer is shown unfiltered.
            if (definition.MapBindingFieldPairs.Count == 0)
                return elements;
            // Each field name becomes a lookup expression, so a field "Name" becomes "#Name".
            // Bindings whose field name evaluates to null or empty are dropped. Each binding value
            // is evaluated once, outside any row scope.
            var bindings = definition.MapBindingFieldPairs.Select(w =>
            {
                var fieldName = evaluator.Evaluate<string>(w.FieldName, null);
                return new
                {
                    FieldLookupExpression = string.IsNullOrEmpty(fieldName) ? null : ExpressionInfo.FromString("#" + fieldName),
                    Value = evaluator.Evaluate(w.BindingExpression),
                };
            }).Where(w => w.FieldLookupExpression != null).ToArray();
            // A row survives only if every lookup evaluated in that row's scope object-Equals the
            // binding value, so a boxed int 5 does not match a double 5.0. If every binding was
            // dropped, All over an empty set is true and all elements pass. The result is lazy and
            // is evaluated when enumerated.
            return vectorLayer.DataProvider.Data
                .Select((x, i) => new
                {
                    Data = x,
                    Element = elements[i],
                })
                .Where(w => bindings.All(v => Equals(w.Data.Scope.Evaluate(v.FieldLookupExpression), v.Value)))
                .Select(w => w.Element);
        }

        #endregion
    }

    #region MapViewBase

    internal abstract partial class MapViewBase<T> : MapViewZoom, IMapView
        where T : PageReportModel.MapView
    {
        /// <summary>
        /// Cached after the first read of CenterX or CenterY.
        /// </summary>
        private readonly System.Lazy<double> _centerX;
        private readonly System.Lazy<double> _centerY;

        public double CenterX => _centerX.Value;
        public double CenterY => _centerY.Value;
        public MapViewCenterUnits CenterUnits => MapViewCenterUnits.Coordinates;
        /// <summary>
        /// Each shape's bounds are moved by the element's offset before the union is taken; the
        /// result is nullable.
        /// </summary>
        private static System.Drawing.RectangleF? GetBounds(IEnumerable<IMapSpatialElement> elements)
            => RectangleBoundsExtensions.GetBounds(elements.Select(w => new System.Drawing.RectangleF(w.Shape.Bounds.X + (float)w.OffsetX, w.Shape.Bounds.Y + (float)w.OffsetY,
                    w.Shape.Bounds.Width, w.Shape.Bounds.Height)));
        protected abstract IEnumerable<IMapSpatialElement> SelectSpatialElements(T definition, IMap map, IExpressionEvaluatorService evaluator);
        /// <summary>
        /// &amp;&amp; binds tighter than ||. ZoomBased layers show when Zoom lies in the inclusive
        /// range: with MinZoom 50 and MaxZoom 200, zoom 100 shows the layer and zoom 250 hides it.
        /// </summary>
        protected bool IsLayerVisible(IMapLayer layer)
            => layer.VisibilityMode == MapVisibilityMode.Visible ||
                layer.VisibilityMode == MapVisibilityMode.ZoomBased && layer.MinZoom <= Zoom && layer.MaxZoom >= Zoom;
    }
    #endregion
}
