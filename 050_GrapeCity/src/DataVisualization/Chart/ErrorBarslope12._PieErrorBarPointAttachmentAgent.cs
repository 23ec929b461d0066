/*
 * Attaches error bars to points of a radial chart whose axes are swapped, where the horizontal
 * axis maps to radius and the x axis maps to angle. The attachment agent accepts a plot only when
 * axes are swapped and the axis mode is Polygonal or Radial. It picks an anchor point on the
 * symbol or bar, then converts that point into an angle and a distance around the radial axis
 * centre. It writes these onto the plus and minus error-bar prototypes. It also registers the
 * overlay item with the point view when attached.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.TypeScript.Interfaces;
using GrapeCity.DataVisualization.TypeScript.Shapes;
using GrapeCity.DataVisualization.TypeScript.Views;
using GrapeCity.DataVisualization.TypeScript.Views.Overlays;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Plugins;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public class _PieErrorBarPointAttachmentAgent : _PointAttachmentAgent
	{
		/// <summary>
		/// Point view whose symbol or bar supplies the anchor point.
		/// </summary>
		private readonly ICartesianPointView svv;

		private readonly IErrorBarRadialCartesianOverlayItemView _overlayItem;

		public _PieErrorBarPointAttachmentAgent(ICartesianPointView pointView, IErrorBarRadialCartesianOverlayItemView overlayItem)
		{
			svv = pointView;
			_overlayItem = overlayItem;
		}

		/// <summary>
		/// Rejects every plot without swapped axes, whatever its axis mode.
		/// </summary>
		public override bool _filter(IQueryInterface obj)
		{
			ICartesianPlotView cartesianPlotView = _overlayItem._errorBarOverlayView()._getCartesianPlotView();
			AxisMode axisMode = cartesianPlotView._getCartesianPlotDefinition()._getAxisMode();
			if (!cartesianPlotView._swapAxes())
			{
				return false;
			}
			if (axisMode == AxisMode.Polygonal)
			{
				return true;
			}
			return axisMode == AxisMode.Radial;
		}

		public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
		{
			// Starts with a screen-aligned frame at the anchor. _adjustErrorBars may later flip
			// these directions or move the point.
			PointAttachInfo pointAttachInfo = new PointAttachInfo(_getConnectionPoint(), Vector.horizon(), Vector.vertical(), Vector.horizon(), Vector.vertical());
			_adjustErrorBars(pointAttachInfo);
			return pointAttachInfo;
		}

		private void _adjustErrorBars(PointAttachInfo attachInfo)
		{
			IShapePrototype shapePrototype = _overlayItem._plus();
			IShapePrototype shapePrototype2 = _overlayItem._minus();
			IRadialAxisView radialAxisView = _overlayItem._getCartesianGroupView()._horizontalAxisView() as IRadialAxisView;
			// Angle and distance of the anchor from the radial centre. For example, anchor
			// (130,140) with centre (100,100) gives num2 = sqrt(900+1600) = 50.
			double num = Vector.angle(new Vector(attachInfo.point.x - radialAxisView._cx, attachInfo.point.y - radialAxisView._cy), Vector.horizon());
			double num2 = Math.sqrt((attachInfo.point.x - radialAxisView._cx) * (attachInfo.point.x - radialAxisView._cx) + (attachInfo.point.y - radialAxisView._cy) * (attachInfo.point.y - radialAxisView._cy));
			// When the join value replaces the point's own value, the anchor slides onto the join
			// position. For y-related bars the radius changes and the angle stays. Otherwise the
			// angle changes and the distance stays.
			if (_overlayItem._errorBarOverlayView()._calculator()._replaceJoin())
			{
				if (_overlayItem._errorBarOverlayView()._isYRelated())
				{
					double radius = radialAxisView._scaleModel._value(_overlayItem._varibility().join).Value;
					attachInfo.point = new Point(Math.cos(num) * radius + radialAxisView._cx, Math.sin(num) * radius + radialAxisView._cy);
				}
				else
				{
					IRadialAxisView xAxisView = _overlayItem._getCartesianGroupView()._xAxisView() as IRadialAxisView;
					num = xAxisView._scaleModel._value(_overlayItem._varibility().join).Value;
					attachInfo.point = new Point(Math.cos(num) * num2 + xAxisView._cx, Math.sin(num) * num2 + xAxisView._cy);
				}
			}
			// With only a plus bar, only it is configured. Arc bars get radius and start angle;
			// line bars get an angle.
			if (shapePrototype2 == null)
			{
				if (shapePrototype is RadErrorBarPrototype plusBar)
				{
					plusBar.radius = num2;
					plusBar.start = num;
				}
				else if (shapePrototype is RadialLineErrorBarPrototype plusLine)
				{
					// On a reversed radial scale both directions are flipped, so the line bar
					// points the other way along its ray.
					if (radialAxisView._scaleModel._getReversed())
					{
						attachInfo.xDir = attachInfo.xDir.reverse();
						attachInfo.yDir = attachInfo.yDir.reverse();
					}
					plusLine.angle = num;
				}
				return;
			}
			if (shapePrototype == null)
			{
				if (shapePrototype2 is RadErrorBarPrototype minusBar)
				{
					minusBar.radius = num2;
					minusBar.start = num;
				}
				else if (shapePrototype2 is RadialLineErrorBarPrototype minusLine)
				{
					if (radialAxisView._scaleModel._getReversed())
					{
						attachInfo.xDir = attachInfo.xDir.reverse();
						attachInfo.yDir = attachInfo.yDir.reverse();
					}
					minusLine.angle = num;
				}
				return;
			}
			// With both bars present, they are updated only when both share the same prototype
			// type.
			if (shapePrototype is RadErrorBarPrototype plusRadBar && shapePrototype2 is RadErrorBarPrototype minusRadBar)
			{
				minusRadBar.radius = num2;
				plusRadBar.radius = num2;
				minusRadBar.start = num;
				plusRadBar.start = num;
			}
			else if (shapePrototype is RadialLineErrorBarPrototype plusRadLine && shapePrototype2 is RadialLineErrorBarPrototype minusRadLine)
			{
				if (radialAxisView._scaleModel._getReversed())
				{
					attachInfo.xDir = attachInfo.xDir.reverse();
					attachInfo.yDir = attachInfo.yDir.reverse();
				}
				minusRadLine.angle = num;
				plusRadLine.angle = num;
			}
		}

		protected IPoint _getConnectionPoint()
		{
			ICartesianPointView pointView = svv;
			if (pointView is ISymbolCartesianPointView symbolPointView)
			{
				return _getSymbolConnectionPoint(symbolPointView);
			}
			return _getBarConnectionPoint(pointView);
		}

		private IPoint _getSymbolConnectionPoint(ISymbolCartesianPointView pointView)
		{
			return pointView._rectangle().center;
		}

		private IPoint _getBarConnectionPoint(ICartesianPointView pointView)
		{
			// Yields null for point views that are neither symbols nor radial bars.
			IBarRadialCartesianPointView barPointView = pointView as IBarRadialCartesianPointView;
			if (barPointView == null)
			{
				return null;
			}
			// Mid-sweep angle. For example, start 0.5 with sweep 1.0 gives 1.0.
			double angle = barPointView._getStartAngle() + barPointView._getSweep() / 2d;
			double radius;
			// The inner radius is used when exactly one of "scale reversed" and "value negative"
			// holds. Otherwise the outer radius is used.
			if ((_overlayItem._getCartesianGroupView()._horizontalAxisView() as IRadialAxisView)._scaleModel._getReversed() != !barPointView._isPositive())
			{
				radius = barPointView._getInnerRadius();
			}
			else
			{
				radius = barPointView._getRadius();
			}
			// Keeps the radius away from zero so the donut coordinate stays off the exact centre.
			if (radius < 0.01)
			{
				radius = 0.01;
			}
			return barPointView._getPointCoordOnDonutShape(angle, radius);
		}

		public override void _onAttached(IOverlayItemView overlayItemView)
		{
			// Records the overlay on the point view so the point tracks its attached error bars.
			ArrayExtension.push<IOverlayItemView>(svv._overlayItemViews(), new IOverlayItemView[] { overlayItemView });
		}
	}
}
