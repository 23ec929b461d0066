/*
 * Computes where an annotation such as a data label attaches to one slice of a donut-shaped radial
 * bar plot, and in which directions it is laid out. pointAttachmentInfo takes an
 * IAnnotationPosition from the queried object and passes its placement and position to
 * _getPointInfo. _getPointInfo handles the Center position itself and sends every other position
 * to _getPointInfoByPlacement. Each result pairs an anchor from _getPointCoordOnDonutShape with
 * two unit vectors built from a slice angle, plus the x/y directions AnnotationLib derives from
 * that same angle.
 */
using System;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Class _DonutPointAttachmentAgent.
    /// Implements the <see cref="GrapeCity.DataVisualization.Chart._PointAttachmentAgent" />
    /// </summary>
    /// <seealso cref="GrapeCity.DataVisualization.Chart._PointAttachmentAgent" />
    public  class _DonutPointAttachmentAgent: _PointAttachmentAgent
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
        /// True if cartesian point view belong to donut series.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns><c>true</c> if the specified object filter; otherwise, <c>false</c>.</returns>
        public override bool _filter(IQueryInterface obj) {
            // This is the opposite of _PiePointAttachmentAgent._filter. In polygonal and radial
            // mode it returns !swapAxes where the pie agent returns swapAxes, so for one plot at
            // most one of the two accepts, and any other axis mode rejects both.
            ICartesianPlotView cartesianPlotView = this._pointView()._getPlotView() as ICartesianPlotView;
            AxisMode axisMode = cartesianPlotView._getCartesianPlotDefinition()._getAxisMode();
            if (axisMode == AxisMode.Polygonal) {
                return !cartesianPlotView._swapAxes();
            } else if (axisMode == AxisMode.Radial) {
                return !cartesianPlotView._swapAxes();
            }
            return false;
        }
        
        /// <summary>
        /// Points the attachment information.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>PointAttachInfo.</returns>
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj) {
            // An object that yields no IAnnotationPosition gets null instead of an attachment.
            IAnnotationPosition annotationPosition = this._queryInterface(obj, "IAnnotationPosition") as IAnnotationPosition;
            if (annotationPosition != null) {
                return this._getPointInfo(this._pointView(), annotationPosition.placement, annotationPosition.position);
            }
            return null;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="_DonutPointAttachmentAgent" /> class.
        /// </summary>
        /// <param name="pointView">The point view.</param>
        public _DonutPointAttachmentAgent(IBarRadialCartesianPointView pointView) {
            this.pointView = pointView;
        }
        
        /// <summary>
        /// Gets the point attach information.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="placement">The placement.</param>
        /// <param name="position">The position.</param>
        /// <returns>PointAttachInfo.</returns>
        private PointAttachInfo _getPointInfo(IBarRadialCartesianPointView view, Placement placement, AnnotationPosition position) {
            // Only Center is resolved here; every other position is resolved from the placement
            // alone.
            if (position != AnnotationPosition.Center) {
                return this._getPointInfoByPlacement(view, placement);
            }
            Vector vector;
            Vector vector2;
            // This is the slice's mid-angle: start 0 and sweep π/2 give d = π/4.
            double d = view._getStartAngle() + view._getSweep() / 2;
            // With a reversed vertical scale, the first vector points outward along the radius and
            // the tangent is flipped. Otherwise the radial vector is flipped inward and the
            // tangent is kept.
            if ((view._getCartesianSeriesView()._getCartesianGroupView()._verticalAxisView() as IRadialAxisView)._scaleModel._getReversed()) {
                vector = new Vector(Math.cos(d), Math.sin(new double?(d)));
                vector2 = new Vector(Math.cos(d + Math.PI / 2), Math.sin(new double?(d + Math.PI / 2))).reverse();
            } else {
                vector = new Vector(Math.cos(d), Math.sin(new double?(d))).reverse();
                vector2 = new Vector(Math.cos(d + Math.PI / 2), Math.sin(new double?(d + Math.PI / 2)));
            }
            // This is the radius halfway through the ring: inner 40 and outer 100 give 40 + 60 / 2
            // = 70.
            double f = view._getInnerRadius() + (view._getRadius() - view._getInnerRadius()) / 2;
            IPoint point = view._getPointCoordOnDonutShape(d, f);
            _XYDirection xYDirFromAngle = AnnotationLib._getXYDirection(view._getCartesianSeriesView()._getCartesianGroupView(), new double?(d));
            return new PointAttachInfo(point, vector, vector2, xYDirFromAngle.xDir, xYDirFromAngle.yDir);
        }

        /// <summary>
        /// Gets the point attach information for the specified placement.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="placement">The placement.</param>
        /// <returns>PointAttachInfo.</returns>
        private PointAttachInfo _getPointInfoByPlacement(IBarRadialCartesianPointView view, Placement placement) {
            double d;
            Vector vector;
            Vector vector2;
            IPoint point;
            // Top, Bottom and Auto pin the anchor to one radial edge of the slice. Auto is treated
            // as Top when the point is positive and as Bottom otherwise.
            if (placement == Placement.Auto || placement == Placement.Top || placement == Placement.Bottom) {
                bool isTop = placement == Placement.Top;
                if (placement == Placement.Auto) {
                    isTop = view._isPositive();
                }
                // With an unreversed vertical scale, Bottom uses the start angle and Top uses the
                // end angle (start + sweep); a reversed scale swaps them. At the start edge the
                // radial vector points out and the tangent is flipped; at the end edge the radial
                // vector is flipped and the tangent is kept.
                if (!(view._getCartesianSeriesView()._getCartesianGroupView()._verticalAxisView() as IRadialAxisView)._scaleModel._getReversed() != isTop) {
                    d = view._getStartAngle();
                    vector = new Vector(Math.cos(d), Math.sin(new double?(d)));
                    vector2 = new Vector(Math.cos(d + Math.PI / 2), Math.sin(new double?(d + Math.PI / 2))).reverse();
                } else {
                    d = view._getStartAngle() + view._getSweep();
                    vector = new Vector(Math.cos(d), Math.sin(new double?(d))).reverse();
                    vector2 = new Vector(Math.cos(d + Math.PI / 2), Math.sin(new double?(d + Math.PI / 2)));
                }
                point = view._getPointCoordOnDonutShape(d, (view._getInnerRadius() + view._getRadius()) / 2);
            } else {
                // Left, Right and any other placement anchor at the mid-angle, on either the outer
                // or the inner arc.
                d = view._getStartAngle() + view._getSweep() / 2;
                bool isRight = placement == Placement.Right;
                double f;
                // This uses the horizontal axis scale. When it is unreversed, Right goes to the
                // outer radius with tangent and outward radial vectors, and any non-Right
                // placement goes to the inner radius with both vectors flipped. A reversed scale
                // swaps the two cases.
                if ((view._getCartesianSeriesView()._getCartesianGroupView()._horizontalAxisView() as IRadialAxisView)._scaleModel._getReversed() != isRight) {
                    f = view._getRadius();
                    vector = new Vector(Math.cos(d + Math.PI / 2), Math.sin(new double?(d + Math.PI / 2)));
                    vector2 = new Vector(Math.cos(d), Math.sin(new double?(d)));
                } else {
                    f = view._getInnerRadius();
                    vector = new Vector(Math.cos(d + Math.PI / 2), Math.sin(new double?(d + Math.PI / 2))).reverse();
                    vector2 = new Vector(Math.cos(d), Math.sin(new double?(d))).reverse();
                }
                point = view._getPointCoordOnDonutShape(d, f);
            }
            // d is whichever edge angle or mid-angle the anchor used, so the x/y directions follow
            // the same angle.
            _XYDirection xYDirFromAngle = AnnotationLib._getXYDirection(view._getCartesianSeriesView()._getCartesianGroupView(), new double?(d));
            return new PointAttachInfo(point, vector, vector2, xYDirFromAngle.xDir, xYDirFromAngle.yDir);
        }
    }
}
