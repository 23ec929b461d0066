/*
 * Places a donut-flipping data label at one edge of a radial bar segment. The attachment agent
 * accepts only radial or polygonal plots whose axes are not swapped. It then works out the anchor
 * point, the label's direction vectors and whether the text counts as inside. It returns them in
 * the attach-info subclass, which adds the inside flag.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANDonutFlippingPointAttachInfo:PointAttachInfo{
        private bool _xDirIsInside;
        public bool xDirIsInside{
            get=>_xDirIsInside;
            set=>_xDirIsInside=value;
        }

        public _BELROVANDonutFlippingPointAttachInfo(IPoint point, Vector xDir, Vector yDir, Vector xOffsetDir,Vector yOffsetDir, bool xDirIsInside):base(point,xDir,yDir, xOffsetDir, yOffsetDir){
            this.xDirIsInside = xDirIsInside;
        }
    }

	public class _BELROVANDonutFlippingPointAttachmentAgent:_PointAttachmentAgent{
		private readonly IBarRadialCartesianPointView _barPointView;
		private readonly Placement _placement;
		private readonly AnnotationPosition _position;

		protected IBarRadialCartesianPointView _pointView()=> _barPointView;

		/// <summary>
		/// True only for the polygonal or radial axis mode without swapped axes; any other mode
		/// gives false.
		/// </summary>
		public override bool _filter(IQueryInterface obj){
			var plotView = _pointView()._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView();
			AxisMode axisMode = plotView._getDefinition()._plotConfigOption.axisMode;
			switch(axisMode)
			{
				case AxisMode.Polygonal:
					return !plotView._swapAxes();
				case AxisMode.Radial:
					return !plotView._swapAxes();
			}
			return false;
		}
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
		{
			var pointView = _pointView();
			var p=this.getAttachInfo(pointView, this._placement, this._position);
			return p;
		}

        public _BELROVANDonutFlippingPointAttachmentAgent(IBarRadialCartesianPointView pointView,Placement placement, AnnotationPosition position){
			_barPointView = pointView;
			this._placement=placement;
			this._position=position;
		}
		/// <summary>
		/// The label sits at the segment's start angle or at start plus sweep, halfway between the
		/// inner and outer radius. Example: placement Top on an unreversed axis makes positiveSide
		/// true, so the test true != true fails and the angle is start plus sweep with isInside
		/// false. With start 0 and sweep π/2 the angle is π/2 and its sine is 1, so both vectors
		/// reverse and isInside becomes true. Position Inside then leaves it true.
		/// </summary>
		private PointAttachInfo getAttachInfo(IBarRadialCartesianPointView pointView, Placement placement, AnnotationPosition position){
			bool isInside = false;
			var groupView = pointView._getCartesianSeriesView()._getCartesianGroupView();
			double angle = pointView._getSweep();
			var positiveSide = placement == Placement.Top;
			if(placement == default(Placement) || placement == Placement.Left || placement == Placement.Right){
				positiveSide = pointView._isPositive();
			}
			IRadialAxisView axisView = groupView._verticalAxisView() as IRadialAxisView;
			if(!axisView._scaleModel._getReversed() != positiveSide){
				angle = pointView._getStartAngle();
				isInside = true;
			}else{
				angle = pointView._getStartAngle()+angle;
				isInside = false;
			}
			IPoint point = pointView._getPointCoordOnDonutShape(angle,(pointView._getInnerRadius()+pointView._getRadius())/2.0);

			var x = System.Math.Cos(angle);
			var y = System.Math.Sin(angle);
			var xDir = new Vector(x,y);
			var yDir = new Vector(
				System.Math.Cos(angle+System.Math.PI/2),
				System.Math.Sin(angle+System.Math.PI/2)
			);
			if(System.Math.Sin(angle)>0)
			{
				xDir = xDir.reverse();
				yDir = yDir.reverse();
				isInside =!isInside;
			}
			if(position != AnnotationPosition.Inside){
				isInside= !isInside;
			}
			var xDirAndYDir = AnnotationLib._getXYDirection(groupView, angle);
			// The tangent vector is passed in the x-direction slot and the radial vector in the
			// y-direction slot.
			return new _BELROVANDonutFlippingPointAttachInfo(point, yDir, xDir, xDirAndYDir.xDir,xDirAndYDir.yDir, isInside);
		}
	}
}
