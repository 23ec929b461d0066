/*
 * Draws a reference band as a filled rectangle across the plot area. Layout converts the overlay's
 * start and end data values into pixel corners through the axis scale models and stores them in
 * `___xs` and `___ys`. Drawing then applies the base class style getters and fills that polygon.
 * Layout has to run before drawing, because the coordinate fields start as null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianAreaReferenceBandOverlayItemView : _BaseReferenceBandCartesianOverlayItemView
	{
		public _CartesianAreaReferenceBandOverlayItemView(IReferenceBandCartesianOverlayView overlayView,
				ICartesianOverlayGroupView overlayGroupView)
			: base(overlayView, overlayGroupView)
		{
		}

        protected override void _layoutContent(IRender render, IRenderContext context)
		{
            double start = _cartesianReferenceBandOverlayView()._start();
            double end = _cartesianReferenceBandOverlayView()._end();

			// A NaN bound returns early and leaves the stored coordinates untouched, so they stay
			// null if no earlier layout filled them.
			if (double.IsNaN(start) || double.IsNaN(end))
			{
				return;
			}

			IPolyline polyline = new _Polyline(new List<double>(), new List<double>());
			var cartesianGroupView = _overlayGroupView._getCartesianGroupView();
            var referenceBandOverlayOption = this._cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option;
			var horizontalAxisView = cartesianGroupView._horizontalAxisView();
			var verticalAxisView = cartesianGroupView._verticalAxisView();

			// A category-axis band runs along the horizontal axis unless axes are swapped, and a swap
			// flips that; the band then fills the full vertical range.
			if ((referenceBandOverlayOption.axis == ReferenceBandAxis.Value) == _swapAxes())
			{
				// This is a vertical strip: start 2 and end 5 map to pixel x1 and x2, and y spans
				// the whole vertical axis. The corners go (x1,y1), (x1,y2), (x2,y2), (x2,y1) to
				// form a closed rectangle.
				var x1 = horizontalAxisView._scaleModel._value(start);
				var x2 = horizontalAxisView._scaleModel._value(end);
				var y1 = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._minimum);
				var y2 = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._maximum);
				// If any scale lookup yields null, the polyline stays empty and empty lists are
				// stored, so the band draws nothing.
				if (x1 != null && x2 != null && y1 != null && y2 != null)
				{
					polyline._xs.push(
						(double)x1,
						(double)x1,
						(double)x2,
						(double)x2
						);
					polyline._ys.push(
						(double)y1,
						(double)y2,
						(double)y2,
						(double)y1
						);
				}
			}
			else
			{
				// This is a horizontal strip: start and end map onto the vertical axis, and x
				// spans the full horizontal axis range.
				var y1 = verticalAxisView._scaleModel._value(start);
				var y2 = verticalAxisView._scaleModel._value(end);
				var x1 = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._minimum);
				var x2 = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._maximum);
				if (y1 != null && y2 != null && x1 != null && x2 != null)
				{
					polyline._xs.push(
						(double)x1,
						(double)x2,
						(double)x2,
						(double)x1
						);
					polyline._ys.push(
						(double)y1,
						(double)y1,
						(double)y2,
						(double)y2
						);
				}
			}

            ___xs = polyline._xs;
            ___ys = polyline._ys;
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			// Style changes are scoped to this transform and undone by restoreTransform, so they
			// don't carry over to later items.
			render.beginTransform();
			{
                var opacity = _getOpacity();
				var fillColor = _getFillColor();
				var strokeColor = _getStrokeColor();
				var strokeWidth = _getStrokeWidth();
				var strokeDash = _getStrokeDash();

				// A null getter result leaves the renderer's current value in place rather than
				// clearing it.
				if (strokeWidth != null)
				{
					render.strokeWidth = strokeWidth;
				}
				if (strokeColor != null)
				{
					render.stroke = strokeColor;
				}
				if (fillColor != null)
				{
					render.fill = fillColor;
				}
				if (strokeDash != null)
				{
					render.strokeDasharray = strokeDash;
				}
				if (opacity != null)
				{
					render.fillOpacity = opacity;
				}
			}
			
			render.drawPolygon(___xs, ___ys, null, null);
			
			render.restoreTransform();
		}

        protected List<double> ___xs = null;

        protected List<double> ___ys = null;
	}
}
