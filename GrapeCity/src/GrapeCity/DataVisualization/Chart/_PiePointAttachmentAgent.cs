/*
 * Computes the attachment anchor for a data label on one slice of a radial bar plot whose axes are
 * swapped. pointAttachmentInfo reads only the position from the queried IAnnotationPosition and
 * ignores placement. _getPointInfo puts the anchor at the slice's mid-angle, on the middle, inner
 * or outer radius. Unlike the donut agent, every direction in the result comes from the x/y
 * directions that AnnotationLib derives from that mid-angle.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Class _PiePointAttachmentAgent.
    /// Implements the <see cref="GrapeCity.DataVisualization.Chart._PointAttachmentAgent" />
    /// </summary>
    /// <seealso cref="GrapeCity.DataVisualization.Chart._PointAttachmentAgent" />
    public  class _PiePointAttachmentAgent: _PointAttachmentAgent
    {
        /// <summary>
        /// The pointView
        /// </summary>
        private readonly IBarRadialCartesianPointView pointView;
        /// <summary>
        /// Gets the pointView.
        /// </summary>
        /// <returns>IBarRadialCartesianPointView.</returns>
        protected IBarRadialCartesianPointView _pointView() {
            return this.pointView;
        }
        
        /// <summary>
        /// True if cartesian point view belong to pie series.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns><c>true</c> if the specified object filter; otherwise, <c>false</c>.</returns>
        public override bool _filter(IQueryInterface obj) {
            // Accepts polygonal or radial axis mode only when the axes are swapped; every other
            // axis mode returns false.
            ICartesianPlotView cartesianPlotView = this._pointView()._getPlotView() as ICartesianPlotView;
            AxisMode axisMode = cartesianPlotView._getCartesianPlotDefinition()._getAxisMode();
            if (axisMode == AxisMode.Polygonal) {
                return cartesianPlotView._swapAxes();
            } else if (axisMode == AxisMode.Radial) {
                return cartesianPlotView._swapAxes();
            }
            return false;
        }
        
        /// <summary>
        /// Points the attachment information.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>PointAttachInfo.</returns>
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj) {
            // An object that yields no IAnnotationPosition gets null.
            IAnnotationPosition annotationPosition = this._queryInterface(obj, "IAnnotationPosition") as IAnnotationPosition;
            if (annotationPosition != null) {
                return this._getPointInfo(this._pointView(), annotationPosition.position);
            }
            return null;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="_PiePointAttachmentAgent" /> class.
        /// </summary>
        /// <param name="pointView">The point view.</param>
        public _PiePointAttachmentAgent(IBarRadialCartesianPointView pointView) {
            this.pointView = pointView;
        }
        
        /// <summary>
        /// Gets the point attach information.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="position">The position.</param>
        /// <returns>PointAttachInfo.</returns>
        private PointAttachInfo _getPointInfo(IBarRadialCartesianPointView view, AnnotationPosition position) {
            // All three cases use the mid-angle start + sweep / 2, so start π/2 and sweep π give
            // π; the cases differ only in radius.
            switch (position) {
                case AnnotationPosition.Center:
                    double startAngle = view._getStartAngle() + view._getSweep() / 2;
                    // This is halfway through the ring: inner 20 and outer 80 give 20 + 60 / 2 =
                    // 50.
                    double radius = view._getInnerRadius() + ((view._getRadius() - view._getInnerRadius()) / 2);
                    IPoint point = view._getPointCoordOnDonutShape(startAngle, radius);
                    _XYDirection xYDirFromAngle = AnnotationLib._getXYDirection(view._getCartesianSeriesView()._getCartesianGroupView(), new double?(startAngle));
                    // The xDir/yDir pair fills both pairs of direction slots, instead of the
                    // radial and tangent vectors the donut agent builds.
                    return new PointAttachInfo(point, xYDirFromAngle.xDir, xYDirFromAngle.yDir, xYDirFromAngle.xDir, xYDirFromAngle.yDir);
                case AnnotationPosition.Inside:
                    double startAngleS = view._getStartAngle() + view._getSweep() / 2;
                    // Inside anchors the label on the inner radius of the slice.
                    double radiusS = view._getInnerRadius();
                    IPoint pointS = view._getPointCoordOnDonutShape(startAngleS, radiusS);
                    _XYDirection xYDirFromAngleS = AnnotationLib._getXYDirection(view._getCartesianSeriesView()._getCartesianGroupView(), new double?(startAngleS));
                    return new PointAttachInfo(pointS, xYDirFromAngleS.xDir, xYDirFromAngleS.yDir, xYDirFromAngleS.xDir, xYDirFromAngleS.yDir);
                // Every other position anchors on the outer radius.
                default:
                    double radius2 = view._getRadius();
                    IPoint point2 = view._getPointCoordOnDonutShape(view._getStartAngle() + view._getSweep() / 2, radius2);
                    _XYDirection xYDirFromAngle2 = AnnotationLib._getXYDirection(view._getCartesianSeriesView()._getCartesianGroupView(), new double?(view._getStartAngle() + view._getSweep() / 2));
                    return new PointAttachInfo(point2, xYDirFromAngle2.xDir, xYDirFromAngle2.yDir, xYDirFromAngle2.xDir, xYDirFromAngle2.yDir);
            }
            
        }
    }
}
