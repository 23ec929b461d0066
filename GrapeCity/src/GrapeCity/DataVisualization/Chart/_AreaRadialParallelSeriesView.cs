/*
 * Draws one series of a radial parallel area chart as a filled polygon. Layout runs the base
 * layout, copies each point view's location into two coordinate lists and closes the ring. Drawing
 * reads those lists, so _layoutContent must run before _drawView. Point views exist only for
 * points with a raw value. The fill is the palette's default color unless the series has its own
 * color.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _AreaRadialParallelSeriesView : _BaseParallelSeriesView<IAreaRadialParallelPlotView, IParallelPointView, IParallelSeriesDataModel>
    {
        public _AreaRadialParallelSeriesView(IAreaRadialParallelPlotView plotView, IParallelSeriesDataModel series)
            : base(plotView, series)
        {

        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            // The lists are rebuilt on every layout, so vertices from an earlier layout are not
            // drawn again.
            _xs = new List<double>();
            _ys = new List<double>();
            var pointViews = _getParallelPointViews();
            if (pointViews.Length != 0)
            {
                foreach (var point in pointViews)
                {
                    var loc = point._getLocation();
                    // Points without a location are skipped, so the polygon joins the neighbouring
                    // vertices directly.
                    if (loc != null)
                    {
                        _xs.push(loc.x);
                        _ys.push(loc.y);
                    }
                }
                // Repeating the first vertex closes the ring. If no point has a location, _xs is
                // empty and no ring is closed.
                if (_xs.Count > 0)
                {
                    _xs.push(_xs.get(0));
                    _ys.push(_ys.get(0));
                }
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            _applyStyle(render, context);
            // Both lists stay empty when no point had a location, and then nothing is drawn.
            if (_xs.Count > 0 && _ys.Count > 0)
            {
                render.drawPolygon(_xs, _ys, null, null);
            }
            render.restoreTransform();
        }

        protected override IParallelPointView _createPointView(IParallelPointDataModel point)
        {
            // Points whose raw value is null get no point view.
            if (point._getValue().rawValue != null)
            {
                return new _AreaRadialParallelPointView(this, point, null);
            }
            return null;
        }

        protected override void _applyColor(IStyle style)
        {
            // The palette default is applied first and is then overwritten by the series color
            // when one is set.
            _StyleUtility._applyFill(style, _getParallelPlotView()._getDefinition()._paletteColorProvider._defaultColor());
            IColor color = this.color;
            if (color != null)
            {
                style.fill = color;
            }
        }

        /// <summary>
        /// Polygon vertex coordinates filled by _layoutContent and read by _drawView; the last
        /// entry repeats the first.
        /// </summary>
        private List<double> _xs;
        private List<double> _ys;
    }
}
