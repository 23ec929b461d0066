/*
 * Draws one series of a radial parallel line plot as a closed polyline. During layout it collects
 * the on-screen location of each point view into matching x and y lists, then repeats the first
 * location at the end so the line returns to its start. Drawing applies the style and passes both
 * lists to the renderer between a begin and restore transform pair. Layout has to run before
 * drawing, because drawing reads the lists that layout builds.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineRadialParalleSeriesView : _BaseParallelSeriesView<ILineRadialParallelPlotView, IParallelPointView, IParallelSeriesDataModel>
    {
        private List<double> xValues;
        private List<double> yValues;

        public _LineRadialParalleSeriesView(ILineRadialParallelPlotView plotView, IParallelSeriesDataModel series)
          : base(plotView, series)
        {
        }

        protected IStyle _defaultStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            // The lists are rebuilt on every layout, so points left over from an earlier layout
            // are never drawn again.
            this.xValues = new List<double>();
            this.yValues = new List<double>();
            IParallelPointView[] parallelPointViews = this._getParallelPointViews();
            foreach (IParallelPointView parallelPointView in parallelPointViews)
            {
                IPoint location = parallelPointView._getLocation();
                // A point without a location adds nothing to either list, so the x and y lists
                // always stay the same length.
                if (location != null)
                {
                    ArrayExtension.push(this.xValues, new double[1] { location.x });
                    ArrayExtension.push(this.yValues, new double[1] { location.y });
                }
            }
            // This closes the shape. For example, locations A, B and C give the lists A, B, C, A.
            if (this.xValues.Count > 0)
                ArrayExtension.push(this.xValues, new double[1] { ArrayExtension.get(this.xValues, 0) });
            if (this.yValues.Count > 0)
                ArrayExtension.push(this.yValues, new double[1] { ArrayExtension.get(this.yValues, 0) });
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            this._applyStyle(render, context);
            // Both lists are empty when no point has a location, and then only the transform pair
            // runs.
            if (this.xValues.Count > 0 && this.yValues.Count > 0)
                render.drawLines(this.xValues, this.yValues, null, null);
            render.restoreTransform();
        }

        protected override IParallelPointView _createPointView(IParallelPointDataModel point)
        {
            // A point whose raw value is null gets no point view.
            return point._getValue().rawValue != null ? new _LineRadialParallelPointView(this, point, null) : null;
        }

        protected override void _applyDefaultStyle(IStyle style)
        {
            _StyleUtility._applyStyle(style, this._defaultStyle());
        }

        protected override void _applyColor(IStyle style)
        {
            // The series color is set after the palette default, so when both exist the series
            // color wins.
            IColor stroke = this._getDefinition()._paletteColorProvider._defaultColor();
            if (stroke != null)
                style.stroke = stroke;
            IColor color = this.color;
            if (color != null)
                style.stroke = color;
        }
    }
}
