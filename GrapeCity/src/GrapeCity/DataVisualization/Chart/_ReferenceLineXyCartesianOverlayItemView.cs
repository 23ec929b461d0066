/*
 * Draws a straight reference line across a Cartesian plot as a two-point polyline. Layout uses Xor
 * to choose the line's direction. It then maps the item's value through one axis scale to get the
 * fixed coordinate. It spans the other axis from its maximum to its minimum. ToPoint pairs the x
 * list with the y list of the same index to build the shape.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ReferenceLineXyCartesianOverlayItemView : _BaseReferenceLineCartesianOverlayItemView
	{
		public _ReferenceLineXyCartesianOverlayItemView(IReferenceLineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView, slice)
		{
		}
		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			xValues = new List<double>();
			yValues = new List<double>();
			ICartesianGroupView overlayGroupView = this._overlayGroupView._getCartesianGroupView();
			var overlayOption = this._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option;
			var horizontalAxisView = overlayGroupView._horizontalAxisView();
			var verticalAxisView = overlayGroupView._verticalAxisView();
			var value = this._value();

			// Exactly one of "axes swapped" and "line is for the X axis" must hold to get a
			// vertical line. For example, X axis and not swapped gives a vertical line, and X axis
			// and swapped gives a horizontal one.
			if (this.Xor(this._swapAxes(), overlayOption.axis == Options.AxisType.X))
			{
				var verticalAxisViewMax = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._maximum);
				var verticalAxisViewMin = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._minimum);
				var horizontalAxisViewValue = horizontalAxisView._scaleModel._value(value);

				// Any null mapping leaves both lists empty, so the resulting shape has no points.
				if (verticalAxisViewMax != null && verticalAxisViewMin != null && horizontalAxisViewValue != null)
				{
					// Index 0 gets the axis maximum and index 1 the minimum, while both x entries
					// hold the same mapped value.
					_Utility._assignValueToArray(yValues, 0, (double)verticalAxisViewMax, double.NaN);
					_Utility._assignValueToArray(yValues, 1, (double)verticalAxisViewMin, double.NaN);
					_Utility._assignValueToArray(xValues, 0, (double)horizontalAxisViewValue, double.NaN);
					_Utility._assignValueToArray(xValues, 1, (double)horizontalAxisViewValue, double.NaN);
				}
			}
			else
			{
				var horizontalAxisMax = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._maximum);
				var horizontalAxisMin = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._minimum);
				var verticalAxisModelResValue = verticalAxisView._scaleModel._value(value);

				if (horizontalAxisMax != null && horizontalAxisMin != null && verticalAxisModelResValue != null)
				{
					_Utility._assignValueToArray(xValues, 0, (double)horizontalAxisMax, double.NaN);
					_Utility._assignValueToArray(xValues, 1, (double)horizontalAxisMin, double.NaN);
					_Utility._assignValueToArray(yValues, 0, (double)verticalAxisModelResValue, double.NaN);
					_Utility._assignValueToArray(yValues, 1, (double)verticalAxisModelResValue, double.NaN);
				}
			}


			var points = xValues.map(new System.Func<double, int, IPoint>(this.ToPoint));
			___shape = new _PolylineShape(points, this.getStrokeWidth());

		}

		/// <summary>
		/// Returns true only when the two flags differ.
		/// </summary>
		private bool Xor(bool first , bool second)
		{
			if (first == second)
			{
				return false;
			}
			return first || second;
		}
		/// <summary>
		/// Relies on yValues having the same length as xValues, which both branches of the layout
		/// ensure.
		/// </summary>
		private IPoint ToPoint(double x , int index)
		{
			return new Point(x, yValues.get(index));
		}
	}
}
