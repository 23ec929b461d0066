/*
 * Lays out and draws one series of a radial parallel line plot as a single closed polyline. During
 * layout it collects the location of each point view into matching x and y lists and repeats the
 * first location at the end. Drawing passes both lists to the renderer inside a transform scope.
 * _layoutContent must run before _drawView, because the lists are created there.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
    public class _LineRadialParalleSeriesView : _BaseParallelSeriesView<ILineRadialParallelPlotView, IParallelPointView, IParallelSeriesDataModel> {
        /// <summary>
        /// Screen x coordinates of the polyline, rebuilt on every layout; entry i pairs with entry
        /// i of _yValues.
        /// </summary>
        private List<double> _xValues;

        private List<double> _yValues;

        public _LineRadialParalleSeriesView(ILineRadialParallelPlotView plotView, IParallelSeriesDataModel series) : base(plotView, series) {
        }

        protected IStyle _defaultStyle() {
            return _ViewUtility._defaultLineStyle();
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context) {
            base._layoutContent(render, rectangle, context);
            this._xValues = new List<double>();
            this._yValues = new List<double>();
            IParallelPointView[] pointViews = _getParallelPointViews();
            if (pointViews.Length == 0) {
                return;
            }
            // Point views without a location are skipped in both lists together, so the lists stay
            // the same length. Example: locations (10,0), (20,5) and (0,8) give x [10,20,0] and y
            // [0,5,8].
            for (int index = 0; index < pointViews.Length; index++) {
                IPoint location = pointViews[index]._getLocation();
                if (location != null) {
                    TypeScript.ArrayExtension.push(this._xValues, location.x);
                    TypeScript.ArrayExtension.push(this._yValues, location.y);
                }
            }
            // Repeating the first vertex closes the outline, so the example becomes x [10,20,0,10]
            // and y [0,5,8,0].
            if (this._xValues.Count > 0) {
                TypeScript.ArrayExtension.push(this._xValues, TypeScript.ArrayExtension.get(this._xValues, 0));
            }
            if (this._yValues.Count > 0) {
                TypeScript.ArrayExtension.push(this._yValues, TypeScript.ArrayExtension.get(this._yValues, 0));
            }
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            render.beginTransform();
            _applyStyle(render, context);
            if (this._xValues.Count > 0 && this._yValues.Count > 0) {
                render.drawLines(this._xValues, this._yValues, null, null);
            }
            render.restoreTransform();
        }

        protected override IParallelPointView _createPointView(IParallelPointDataModel point) {
            // A point whose raw value is null gets no point view.
            if (point._getValue().rawValue != null) {
                return new _LineRadialParallelPointView(this, point, null);
            }
            return null;
        }

        protected override void _applyDefaultStyle(IStyle style) {
            _StyleUtility._applyStyle(style, _defaultStyle());
        }

        /// <summary>
        /// Order matters here: the palette default stroke is set first, and the series color, when
        /// present, overwrites it. With neither, the stroke from the applied style stays.
        /// </summary>
        protected override void _applyColor(IStyle style) {
            IColor defaultColor = _getDefinition()._paletteColorProvider._defaultColor();
            if (defaultColor != null) {
                style.stroke = defaultColor;
            }
            IColor seriesColor = color;
            if (seriesColor != null) {
                style.stroke = seriesColor;
            }
        }
    }
}
