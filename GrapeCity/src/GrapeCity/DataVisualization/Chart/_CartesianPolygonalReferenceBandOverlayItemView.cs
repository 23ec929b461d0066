/*
 * Lays out and draws a reference band on a polar chart whose angular grid lines are straight edges
 * between ticks. _layoutContent reads the band range and scales it, together with the opposite
 * axis's full range, into pixel values. It passes these to _buildBandPolyline, which treats
 * vertical-axis values as angles and horizontal-axis values as radii, and traces an inner and an
 * outer ring. The outline is stored in XCoordinates and YCoordinates, so _layoutContent must run
 * before _drawView fills it as one polygon with the overlay's style.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianPolygonalReferenceBandOverlayItemView : _BaseReferenceBandCartesianOverlayItemView
	{
		/// <summary>
		/// Polygon vertices from the last layout: the inner ring's points in reverse order, then
		/// the outer ring's points in forward order, so the outline closes on itself. Kept parallel
		/// with YCoordinates.
		/// </summary>
		protected List<double> XCoordinates;

		protected List<double> YCoordinates;

		public _CartesianPolygonalReferenceBandOverlayItemView(IReferenceBandCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
			: base(overlayView, overlayGroupView)
		{
		}

		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			double cartesianMinimum;
			double cartesianMaximum;
			IPolyline polyline;
			cartesianMinimum = _cartesianReferenceBandOverlayView()._start();
			cartesianMaximum = _cartesianReferenceBandOverlayView()._end();
			// A band with an undefined end is skipped, and the coordinate fields keep what the
			// previous layout left in them.
			if (double.IsNaN(cartesianMinimum) || double.IsNaN(cartesianMaximum))
			{
				return;
			}
			// Empty shape kept when any scaled value below is null, so nothing is drawn in that
			// case.
			polyline = new _Polyline(new List<double>(), new List<double>());
			ICartesianGroupView cartesianGroup = _overlayGroupView._getCartesianGroupView();
			var option = _cartesianReferenceBandOverlayView()._referenceBandOverlayDefinition()._option;
			var horizontalAxisView = cartesianGroup._horizontalAxisView();
			var verticalAxisView = cartesianGroup._verticalAxisView();
			double? startPixel;
			double? endPixel;
			double? axisMinimum;
			double? axisMaximum;
			// True for an X-axis band with swapped axes, or for a band on any other axis without a
			// swap.
			bool bandOnVerticalAxis = (option.axis == AxisType.X) == _swapAxes();
			if (bandOnVerticalAxis)
			{
				startPixel = verticalAxisView._scaleModel._value(cartesianMinimum);
				endPixel = verticalAxisView._scaleModel._value(cartesianMaximum);
				axisMinimum = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._minimum);
				axisMaximum = horizontalAxisView._scaleModel._value(horizontalAxisView._scaleModel._maximum);
				if (startPixel.HasValue && endPixel.HasValue && axisMinimum.HasValue && axisMaximum.HasValue)
				{
					// Band values on the vertical axis act as angles, swept across the whole
					// horizontal range as radii: outer at the horizontal maximum, inner at the
					// minimum.
					polyline = _buildBandPolyline(axisMaximum.Value, axisMinimum.Value, startPixel.Value, endPixel.Value, verticalAxisView._scaleModel._getReversed());
				}
			}
			else
			{
				startPixel = horizontalAxisView._scaleModel._value(cartesianMinimum);
				endPixel = horizontalAxisView._scaleModel._value(cartesianMaximum);
				axisMinimum = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._minimum);
				axisMaximum = verticalAxisView._scaleModel._value(verticalAxisView._scaleModel._maximum);
				if (startPixel.HasValue && endPixel.HasValue && axisMinimum.HasValue && axisMaximum.HasValue)
				{
					// Here the band is a radius range from start to end, swept across the vertical
					// axis's full range of angles.
					polyline = _buildBandPolyline(endPixel.Value, startPixel.Value, axisMinimum.Value, axisMaximum.Value, verticalAxisView._scaleModel._getReversed());
				}
			}
			XCoordinates = polyline.InterpolatedXs;
			YCoordinates = polyline.InterpolatedYs;
		}

		/// <summary>
		/// Returns an empty polyline when the angles are out of order for the axis direction, when
		/// no tick lies past startAngle, or when the first tick already lies at or past endAngle.
		/// </summary>
		private IPolyline _buildBandPolyline(double outerRadius, double innerRadius, double startAngle, double endAngle, bool reversed)
		{
			ICartesianGroupView cartesianGroup = _overlayGroupView._getCartesianGroupView();
			// On a reversed axis the angles must arrive descending. They are swapped so the rest
			// of the method works with startAngle <= endAngle.
			if (reversed)
			{
				if (startAngle < endAngle)
				{
					return new _Polyline(new List<double>(), new List<double>());
				}
				var t = startAngle;
				startAngle = endAngle;
				endAngle = t;
			}
			else if (startAngle > endAngle)
			{
				return new _Polyline(new List<double>(), new List<double>());
			}
			if (outerRadius < innerRadius)
			{
				var s = outerRadius;
				outerRadius = innerRadius;
				innerRadius = s;
			}
			var result = new _Polyline(new List<double>(), new List<double>());
			IAxisView verticalAxis = cartesianGroup._verticalAxisView();
			var innerAngles = new List<double>();
			var ticks = ArrayExtension.slice(verticalAxis._scaleModel._ticks());
			var radialAxis = cartesianGroup._horizontalAxisView() as IRadialAxisView;
			double axisStartAngle = radialAxis._startAngle();
			double axisEndAngle = axisStartAngle + radialAxis._sweep;
			double lastBeforeIndex = 0;
			double? firstAfterIndex = null;
			double? lastInsideIndex = null;
			double endIndex = ticks.Count - 1;
			if (reversed)
			{
				ArrayExtension.reverse(ticks);
			}
			// Sorts the ticks around the band. lastBeforeIndex is the last tick at or before the
			// start, firstAfterIndex is the first tick past the start, lastInsideIndex is the last
			// tick inside the band, and endIndex is the first tick at or past the end. Example:
			// tick angles 0, 1, 2, 3 with a band from 0.5 to 2.5 give 0, 1, 2 and 3, and angles 1
			// and 2 become vertices.
			for (double i = 0; i < ticks.Count; i++)
			{
				double tickAngle = verticalAxis._scaleModel._value(ArrayExtension.get(ticks, i)).Value;
				if (tickAngle > startAngle)
				{
					if (!firstAfterIndex.HasValue)
					{
						firstAfterIndex = i;
					}
					if (tickAngle >= endAngle)
					{
						if (!lastInsideIndex.HasValue)
						{
							// No tick fell inside the band, so the end edge is measured from the
							// tick before the first one past the start.
							lastInsideIndex = i - 1;
						}
						endIndex = i;
						break;
					}
					lastInsideIndex = i;
					ArrayExtension.push(innerAngles, tickAngle);
				}
				else
				{
					lastBeforeIndex = i;
				}
			}
			if (!firstAfterIndex.HasValue)
			{
				return new _Polyline(new List<double>(), new List<double>());
			}
			// A value of -1 means tick 0 already reaches endAngle, which leaves no earlier tick to
			// start the end edge from.
			if (lastInsideIndex.HasValue && lastInsideIndex.Value < 0)
			{
				return new _Polyline(new List<double>(), new List<double>());
			}
			double centerX = cartesianGroup._cx();
			double centerY = cartesianGroup._cy();
			innerRadius = innerRadius > 0 ? innerRadius : 0;
			outerRadius = Math.Max(outerRadius, innerRadius);
			// The start point must lie on the straight edge between its neighbouring ticks. On a
			// chord spanning `span`, the distance from the centre at offset θ from the chord's
			// midpoint is r·cos(span/2)/cos(θ). Example: with span π/2 and the start at the
			// midpoint, θ is 0 and scale ≈ 0.707; at a tick, θ is span/2 and scale is 1.
			if (startAngle >= axisStartAngle)
			{
				double beforeTick = ArrayExtension.get(ticks, lastBeforeIndex);
				// When no tick lies at or before the start, the axis minimum serves as the
				// previous vertex.
				if (firstAfterIndex == 0)
				{
					beforeTick = verticalAxis._scaleModel._minimum.Value;
				}
				double beforeAngle = verticalAxis._scaleModel._value(beforeTick).Value;
				double afterAngle = verticalAxis._scaleModel._value(ArrayExtension.get(ticks, firstAfterIndex)).Value;
				double span = afterAngle - beforeAngle;
				double scale = Math.cos(span / 2) / Math.cos(Math.abs(afterAngle - startAngle - span / 2));
				// Outer points are appended and inner points prepended. The arrays then read along
				// the inner ring backwards and the outer ring forwards, forming one closed
				// outline.
				ArrayExtension.push(result.InterpolatedXs, Math.cos(startAngle) * scale * outerRadius + centerX);
				ArrayExtension.push(result.InterpolatedYs, Math.sin(startAngle) * scale * outerRadius + centerY);
				ArrayExtension.unshift(result.InterpolatedXs, Math.cos(startAngle) * scale * innerRadius + centerX);
				ArrayExtension.unshift(result.InterpolatedYs, Math.sin(startAngle) * scale * innerRadius + centerY);
			}
			// Ticks inside the band are exact grid vertices, so their points sit at the radii
			// without scaling.
			for (int strokeIndex = 0; strokeIndex < innerAngles.Count; strokeIndex++)
			{
				double angle = ArrayExtension.get(innerAngles, strokeIndex);
				ArrayExtension.push(result.InterpolatedXs, Math.cos(angle) * outerRadius + centerX);
				ArrayExtension.push(result.InterpolatedYs, Math.sin(angle) * outerRadius + centerY);
				ArrayExtension.unshift(result.InterpolatedXs, Math.cos(angle) * innerRadius + centerX);
				ArrayExtension.unshift(result.InterpolatedYs, Math.sin(angle) * innerRadius + centerY);
			}
			// The end edge mirrors the start edge, between the last inside tick and the next tick.
			// endIndex remains the last tick when the loop finished without breaking.
			if (endAngle <= axisEndAngle)
			{
				double afterTick = ArrayExtension.get(ticks, endIndex);
				// When the last tick lies inside the band, the axis maximum serves as the next
				// vertex.
				if (lastInsideIndex == ticks.Count - 1)
				{
					afterTick = verticalAxis._scaleModel._maximum.Value;
				}
				double afterAngle = verticalAxis._scaleModel._value(afterTick).Value;
				double beforeAngle = verticalAxis._scaleModel._value(ArrayExtension.get(ticks, lastInsideIndex)).Value;
				double span = afterAngle - beforeAngle;
				double scale = Math.cos(span / 2) / Math.cos(Math.abs(afterAngle - endAngle - span / 2));
				ArrayExtension.push(result.InterpolatedXs, Math.cos(endAngle) * scale * outerRadius + centerX);
				ArrayExtension.push(result.InterpolatedYs, Math.sin(endAngle) * scale * outerRadius + centerY);
				ArrayExtension.unshift(result.InterpolatedXs, Math.cos(endAngle) * scale * innerRadius + centerX);
				ArrayExtension.unshift(result.InterpolatedYs, Math.sin(endAngle) * scale * innerRadius + centerY);
			}
			return result;
		}

		/// <summary>
		/// Each style value is applied only when it is defined, so unset values leave the
		/// renderer's current settings in place.
		/// </summary>
		protected override void _drawView(IRender render, IRenderContext context)
		{
			render.beginTransform();
			var _opacity = _getOpacity();
			var _fillColor = _getFillColor();
			var _strokeColor = _getStrokeColor();
			var _strokeWidth = _getStrokeWidth();
			var _strokeDash = _getStrokeDash();
			if (_opacity.HasValue) { render.fillOpacity = _opacity; }
			if (_fillColor != null) { render.fill = _fillColor; }
			if (_strokeColor != null) { render.stroke = _strokeColor; }
			if (_strokeWidth.HasValue) { render.strokeWidth = _strokeWidth; }
			if (_strokeDash != null) { render.strokeDasharray = _strokeDash; }
			render.drawPolygon(XCoordinates, YCoordinates, null, null);
			render.restoreTransform();
		}
	}
}
