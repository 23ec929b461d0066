/*
 * Computes and renders a trendline over discrete points in a Cartesian overlay. initialize runs
 * the base setup and then fits the line: points come from the data slice, go through the
 * trendline's _calc, and the interpolated coordinates are stored in XValues and YValues. Layout
 * refits and turns those values into a polyline, which drawing and hit testing then read; until
 * layout builds it, nothing is drawn or hit.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianDiscretePointTrendlineOverlayItemView : _CartesianTrendlineOverlayItemView
    {
        private IPolylineShape polyline;
        private readonly DiscretePointTrendline _trendLine;

        public _CartesianDiscretePointTrendlineOverlayItemView(ITrendlineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice, DiscretePointTrendline trendLine) : base(overlayView, overlayGroupView, slice)
        {
            _trendLine = trendLine;
        }

        public override void initialize()
        {
            base.initialize();
            _calcLine();
        }

        protected override IXyPoints _extractData(_CartesianOverlayDataSlice slice)
        {
            if (slice == null)
                return null;

            return _CartesianPointDataExtractor.extract(slice, false, true);
        }

        /// <summary>
        /// Leaves XValues and YValues unchanged whenever the trendline, the extracted points or
        /// either interpolated array is null, so an earlier fit survives a failed one.
        /// </summary>
        private void _calcLine()
        {
            var trendLine = _trendLine;

            if (trendLine == null)
                return;

            var points = _extractData(_slice());

            if (points == null)
                return;

            var result = trendLine._calc(points.xs.asArray<double>(), points.ys.asArray<double>());

            if (result.InterpolatedXs == null || result.InterpolatedYs == null)
                return;

            XValues = result.InterpolatedXs;
            YValues = result.InterpolatedYs;
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // Layout proceeds only once a fit has produced both arrays, so if the fit in
            // initialize found nothing, no polyline is built here.
            if (XValues == null || YValues == null)
            {
                return;
            }

            _calcLine();
            polyline = _CartesianTrendlineVisualizer._visualize(_overlayGroupView._getCartesianGroupView(), XValues, YValues, true);
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (!_canDraw())
                return;
            // The x and y values are read from the same polyline points, giving two parallel
            // arrays in point order for drawLines.
            var xs = _ShapeUtil._getShapePoints(polyline).map(a => a.x);
            var ys = _ShapeUtil._getShapePoints(polyline).map(a => a.y);
            render.drawLines(xs, ys, null, null);
        }

        private bool _canDraw()
        {
            return polyline != null;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult result = null;

            // A hit needs a matching z-level, a built polyline and a point on its stroke; when a
            // prediction is given, it must also accept the result or null is returned.
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            if (!_canDraw())
            {
                return null;
            }

            if (!_ShapeUtil._shapeStrokeContainsPoint(polyline, point))
                return null;

            result = new HitTestResult(point, this, this, Options.ElementType.Series, null);

            if (prediction == null)
            {
                return result;
            }

            if (prediction.predicate(result))
            {
                return result;
            }

            return null;
        }
    }
}
