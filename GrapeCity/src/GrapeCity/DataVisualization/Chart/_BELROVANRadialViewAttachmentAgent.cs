/*
 * Works out where and how a data label attaches to a radial bar point or a sunburst segment.
 * pointAttachmentInfo switches on the stored point view's type and hands it to one of two private
 * overloads with the option's placements and angle type. Both overloads start at the segment's
 * middle angle and middle radius, move to an edge according to the placement signs, and build
 * radial and tangential direction vectors. They also set the junction layouter on the shared label
 * shape, and for rotated labels its angle, so each call changes _shape as well as returning the
 * attach info.
 */
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANRadialViewAttachmentAgent :  _PointAttachmentAgent 
    {
		private readonly IPointView _pointView;
        private readonly Options.IGCESDataLabelOption _option;
        /// <summary>
        /// Label shape that each pointAttachmentInfo call gives a junction layouter and, for
        /// non-horizontal angle types, a rotation.
        /// </summary>
        private readonly IRotatableLabelShapePrototype _shape;

        protected IPointView GetPointView()
        {
            return _pointView;
        }

        /// <summary>
        /// Ignores obj and tests only the view given to the constructor, so it accepts exactly the
        /// two view types that pointAttachmentInfo handles.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            var view = GetPointView();
            return view is IBarRadialCartesianPointView ||
                view is ISunburstPointView;
        }

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
		{
			// Any other view type falls to default and yields null.
			switch (GetPointView())
			{
				case IBarRadialCartesianPointView barView:
					return _pointAttachmentInfo(
                        barView,
                        _option.xPlacement,
                        _option.yPlacement,
                        _option.angle);
				case ISunburstPointView sunburstView:
					return _pointAttachmentInfo(
                        sunburstView,
                        _option.xPlacement,
                        _option.yPlacement,
                        _option.angle);
                default:
					return null;
			}
        }

		/// <summary>
		/// Stores its arguments without checks; the option is read again on every
		/// pointAttachmentInfo call.
		/// </summary>
		public _BELROVANRadialViewAttachmentAgent(IPointView pointView, Options.IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
			_pointView = pointView;
			_option = option;
			_shape = shape;
        }

		/// <summary>
		/// False for any plot that is not an ICartesianPlotView, null included, since a type test
		/// on null fails.
		/// </summary>
		private bool _swapped(IPlotView plot)
        {
            if (plot is ICartesianPlotView)
            {
                return (plot as ICartesianPlotView)._swapAxes();
            }
            return false;
        }

		private PointAttachInfo _pointAttachmentInfo(IBarRadialCartesianPointView view, Options.DataLabelAxisPlacement xPlacement, Options.DataLabelAxisPlacement yPlacement, Options.DataLabelAngleType angleType)
		{
			var plotView = view._getPlotView();
			double mid, radius;
			bool swapped;
			double xposition, yposition;
			_BELROVANPointAttachmenInfo result;
			Vector xDir, yDir, pDir, dDir;
			IPoint pCoord;
			double autoAngle;

			// A hidden point returns null before the shape is touched.
			if(view._isVisible()){			
                // Default anchor is the segment centre: start 0 and sweep π/2 give mid π/4, and
                // radius 100 with inner radius 40 gives 70.
                mid = view._getStartAngle() + view._getSweep() / 2;
                radius = (view._getRadius() + view._getInnerRadius()) / 2;
                swapped = _swapped(plotView);                
                xposition = BELROVANLabelUtil.xAxisPositionValue(view, xPlacement);
                yposition = BELROVANLabelUtil.yAxisPositionValue(view, yPlacement);
            }
			else{
				return null;
			}

			// Only the sign of a placement value is used here. Unswapped, x moves along the radius
			// (outer edge if positive, inner if negative) and y moves along the angle; swapped
			// exchanges these roles. A zero value keeps the centre value.
			if (xposition != 0)
			{
				if (xposition > 0)
				{
					if (swapped)
						mid = view._getStartAngle() + view._getSweep();
					else
						radius = view._getRadius();
				}
				else
				{
					if (swapped)
						mid = view._getStartAngle();
					else
						radius = view._getInnerRadius();
				}
			}

			// Runs after the x step. Unswapped with x > 0 and y < 0 ends at the outer radius and
			// the start angle.
			if (yposition != 0)
			{
				if (yposition > 0)
				{
					if (swapped)
						radius = view._getRadius();
					else
						mid = view._getStartAngle() + view._getSweep();
				}
				else
				{
					if (swapped)
						radius = view._getInnerRadius();
					else
						mid = view._getStartAngle();
				}
			}

			// A zero radius, as with a zero inner radius and a negative placement, becomes 0.001
			// so the anchor never sits at radius zero.
			if (radius == 0)
				radius = 0.001;

			result = null;
			pCoord = view._getPointCoordOnDonutShape(mid, radius);
			// pDir points radially outward at mid and dDir points a quarter turn ahead of it;
			// swapped axes exchange the two, and a negative far direction reverses either one.
			pDir = new Vector(Math.cos(mid), Math.sin(mid));
			dDir = new Vector(Math.cos(mid + Math.PI / 2), Math.sin(mid + Math.PI / 2));

			if (swapped)
			{
				var temp = dDir;
				dDir = pDir;
				pDir = temp;
			}

			if (BELROVANLabelUtil.xAxisFarDirection(view) < 0)
				pDir = pDir.reverse();
			if (BELROVANLabelUtil.yAxisFarDirection(view) < 0)
				dDir = dDir.reverse();

			// Horizontal labels keep screen axes and pass mid on as radialAngle; the shape's angle
			// is not set on this path.
			if (angleType == Options.DataLabelAngleType.Horizontal)
			{
				_shape._setJunctionLayouter(new _BELROVANRadialHorizontalLabelJunctionLayouter(_option, _shape));
				result = new _BELROVANPointAttachmenInfo(pCoord, Vector.horizon(), Vector.vertical(), pDir, dDir);
				result.radialAngle = mid;
			}
			else
			{
				xDir = new Vector(Math.cos(mid), Math.sin(mid));
				yDir = new Vector(Math.cos(mid - Math.PI / 2), Math.sin(mid - Math.PI / 2));

				var dirAngle = Vector.angle(xDir, Vector.horizon());
				autoAngle = 0;
				// Takes a quarter turn off when exactly one of ParallelToY and swapped holds, then
				// adds a half turn whenever the resulting direction's cosine is negative.
				if (BELROVANLabelUtil.xor(angleType == Options.DataLabelAngleType.ParallelToY, swapped))
					autoAngle += -Math.PI / 2;
				if (Math.cos(dirAngle + autoAngle) < 0)
					autoAngle += Math.PI;

				_shape._setAngle(autoAngle);
				_shape._setJunctionLayouter(new _BELROVANRadialLabelJunctionLayouter(_option, _shape));
				result = new _BELROVANPointAttachmenInfo(pCoord, xDir, yDir, pDir, dDir);
			}

			// Set after either branch, so both label kinds carry the swap flag and the raw
			// placement values.
			result.swapped = swapped;
			result.xposition = xposition;
			result.yposition = yposition;
			return result;
		}
		
		/// <summary>
		/// Same steps as the bar overload, except that the anchor point is computed from the view's
		/// centre instead of through the donut shape helper.
		/// </summary>
		private PointAttachInfo _pointAttachmentInfo(ISunburstPointView view, Options.DataLabelAxisPlacement xPlacement, Options.DataLabelAxisPlacement yPlacement, Options.DataLabelAngleType angleType)
		{
			var plotView = view._getPlotView();
			double mid, radius;
			bool swapped;
			double xposition, yposition;
			_BELROVANPointAttachmenInfo result;
			Vector xDir, yDir, pDir, dDir;
			IPoint pCoord;
			double autoAngle;

			if(view._isVisible()){			
                mid = view._getStartAngle() + view._getSweep() / 2;
                radius = (view._getRadius() + view._getInnerRadius()) / 2;
                swapped = _swapped(plotView);                
                xposition = BELROVANLabelUtil.xAxisPositionValue(view, xPlacement);
                yposition = BELROVANLabelUtil.yAxisPositionValue(view, yPlacement);
            }
			else{
				return null;
			}

			if (xposition != 0)
			{
				if (xposition > 0)
				{
					if (swapped)
						mid = view._getStartAngle() + view._getSweep();
					else
						radius = view._getRadius();
				}
				else
				{
					if (swapped)
						mid = view._getStartAngle();
					else
						radius = view._getInnerRadius();
				}
			}

			if (yposition != 0)
			{
				if (yposition > 0)
				{
					if (swapped)
						radius = view._getRadius();
					else
						mid = view._getStartAngle() + view._getSweep();
				}
				else
				{
					if (swapped)
						radius = view._getInnerRadius();
					else
						mid = view._getStartAngle();
				}
			}

			if (radius == 0)
				radius = 0.001;

			result = null;
			// Polar to Cartesian about the centre: centre (100, 100), mid 0 and radius 50 give
			// (150, 100).
			pCoord = new Point(view._getCenter().x + Math.cos(mid) * radius, view._getCenter().y + Math.sin(mid) * radius);
			pDir = new Vector(Math.cos(mid), Math.sin(mid));
			dDir = new Vector(Math.cos(mid + Math.PI / 2), Math.sin(mid + Math.PI / 2));

			if (swapped)
			{
				var temp = dDir;
				dDir = pDir;
				pDir = temp;
			}

			if (BELROVANLabelUtil.xAxisFarDirection(view) < 0)
				pDir = pDir.reverse();
			if (BELROVANLabelUtil.yAxisFarDirection(view) < 0)
				dDir = dDir.reverse();

			if (angleType == Options.DataLabelAngleType.Horizontal)
			{
				_shape._setJunctionLayouter(new _BELROVANRadialHorizontalLabelJunctionLayouter(_option, _shape));
				result = new _BELROVANPointAttachmenInfo(pCoord, Vector.horizon(), Vector.vertical(), pDir, dDir);
				result.radialAngle = mid;
			}
			else
			{
				xDir = new Vector(Math.cos(mid), Math.sin(mid));
				yDir = new Vector(Math.cos(mid - Math.PI / 2), Math.sin(mid - Math.PI / 2));

				var dirAngle = Vector.angle(xDir, Vector.horizon());
				autoAngle = 0;
				if (BELROVANLabelUtil.xor(angleType == Options.DataLabelAngleType.ParallelToY, swapped))
					autoAngle += -Math.PI / 2;
				if (Math.cos(dirAngle + autoAngle) < 0)
					autoAngle += Math.PI;

				_shape._setAngle(autoAngle);
				_shape._setJunctionLayouter(new _BELROVANRadialLabelJunctionLayouter(_option, _shape));
				result = new _BELROVANPointAttachmenInfo(pCoord, xDir, yDir, pDir, dDir);
			}

			result.swapped = swapped;
			result.xposition = xposition;
			result.yposition = yposition;
			return result;
		}
	}
}
