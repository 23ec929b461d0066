/*
 * Draws a reference line on a radial plot as a straight spoke from the center outward. The
 * reference value, mapped through the vertical axis scale, gives the angle. The minimum and
 * maximum of the horizontal axis scale give the inner and outer radii.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineReferenceLineRadialCartesianOverlayItemView : _BaseReferenceLineCartesianOverlayItemView
    {
        public _LineReferenceLineRadialCartesianOverlayItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView, slice)
        {
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // The lists are recreated on every layout. If any mapped value below is null, they
            // stay empty and the polyline gets no points.
            xValues = new System.Collections.Generic.List<double>();
            yValues = new System.Collections.Generic.List<double>();
            var cartesian = _overlayGroupView._getCartesianGroupView();
            var xAxis = cartesian._horizontalAxisView();
            var yAxis = cartesian._verticalAxisView();
            var v = _value();
            var cx = cartesian._cx();
            var cy = cartesian._cy();
            var r2 = xAxis._scaleModel._value(xAxis._scaleModel._maximum);
            var r1 = xAxis._scaleModel._value(xAxis._scaleModel._minimum);
            var theta = yAxis._scaleModel._value(v);

            if (r2 != null && r1 != null && theta != null)
            {
                // Index 0 is the outer end and index 1 is the inner end. For example, theta 0, r2
                // 100, r1 0 and center (200,150) give (300,150), then (200,150).
                _Utility._assignValueToArray<double>(xValues, 0, Math.cos(theta) * (double)r2 + cx, double.NaN);
                _Utility._assignValueToArray<double>(xValues, 1, Math.cos(theta) * (double)r1 + cx, double.NaN);
                _Utility._assignValueToArray<double>(yValues, 0, Math.sin(theta) * (double)r2 + cy, double.NaN);
                _Utility._assignValueToArray<double>(yValues, 1, Math.sin(theta) * (double)r1 + cy, double.NaN);
            }

            var points = xValues.map<IPoint, double>((x, index) => { return new Point(x, ArrayExtension.get<double>(yValues, index)); });
            ___shape = new _PolylineShape(points, getStrokeWidth());
        }
    }
}
