/*
 * Lays out a straight reference line across the plot area of an x-y chart. Depending on the
 * configured axis and whether the axes are swapped, the line is either horizontal or vertical. A
 * horizontal line runs from the horizontal axis maximum to its minimum at the value's vertical
 * position. A vertical line runs from the vertical axis maximum to its minimum at the value's
 * horizontal position. The two end points are stored in ___xs and ___ys, which are reset on every
 * layout, and are then paired into a polyline.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.HTMLPortal;
using static GrapeCity.DataVisualization.TypeScript.Globals;
using static GrapeCity.DataVisualization.Chart._Ext;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ReferenceLineXyCartesianOverlayItemView : _BaseReferenceLineCartesianOverlayItemView
    {
        public _ReferenceLineXyCartesianOverlayItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView, slice)
        {
        }
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            ___xs = new List<double>();
            ___ys = new List<double>();
            var cartesianGroupView = _overlayGroupView._getCartesianGroupView();
            var option = _cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option;

            var horizontalAxisView = cartesianGroupView._horizontalAxisView();
            var verticalAxisView = cartesianGroupView._verticalAxisView();
            var value = this._value();
            // The result is true, giving a horizontal line, when an X-axis line has swapped axes
            // or a non-X line has unswapped axes. For example, a Y-axis line with no swap compares
            // false == false, which is true, so the line is horizontal.
            if (this._swapAxes() == (option.axis == AxisType.X))
            {
                double? right = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._maximum);
                double? left = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._minimum);
                double? top1 = verticalAxisView._scaleModel._value(value);
                // If any of the three positions cannot be mapped, both lists stay empty and the
                // shape has no points.
                if (right.HasValue && left.HasValue && top1.HasValue)
                {
                    // Indices 0 and 1 of the freshly emptied lists receive the two end points.
                    _Utility._assignValueToArray<double>(___xs, 0, right.Value, double.NaN);
                    _Utility._assignValueToArray<double>(___xs, 1, left.Value, double.NaN);
                    _Utility._assignValueToArray<double>(___ys, 0, top1.Value, double.NaN);
                    _Utility._assignValueToArray<double>(___ys, 1, top1.Value, double.NaN);
                }
            }
            else
            {
                double? top = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._maximum);
                double? bottom = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._minimum);
                double? right1 = horizontalAxisView._scaleModel._value(value);
                if (top.HasValue && bottom.HasValue && right1.HasValue)
                {
                    _Utility._assignValueToArray<double>(___ys, 0, top.Value, double.NaN);
                    _Utility._assignValueToArray<double>(___ys, 1, bottom.Value, double.NaN);
                    // Both points share the value's horizontal position, which makes the line
                    // vertical.
                    _Utility._assignValueToArray<double>(___xs, 0, right1.Value, double.NaN);
                    _Utility._assignValueToArray<double>(___xs, 1, right1.Value, double.NaN);
                }
            }
            // Pairs each x value with the y value at the same index to build the polyline points.
            var points = ___xs.map((a, i) => (IPoint)new Point(a, ___ys[i]));
            this.___shape = new _PolylineShape(points, getStrokeWidth());
        }
    }
}
