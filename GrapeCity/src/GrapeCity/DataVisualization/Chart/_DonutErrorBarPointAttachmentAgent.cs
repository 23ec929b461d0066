/*
 * Anchors error-bar overlay items to the points of radial (donut-style) cartesian plots. The agent
 * accepts only plots in radial or polygonal axis mode whose axes are not swapped. The anchor is a
 * symbol's rectangle center, or a spot on a donut segment's edge angle at mid-thickness.
 * pointAttachmentInfo may move that anchor to the variability join value, then copies its angle
 * and radius into the overlay item's plus and minus bar prototypes.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The attachment agent for point in donut error bar.
    /// </summary>
    public class _DonutErrorBarPointAttachmentAgent : _PointAttachmentAgent
    {
        /// <summary>
        /// The point the error bar attaches to; _onAttached appends the overlay item to this view's
        /// overlay list.
        /// </summary>
        private readonly ICartesianPointView pointView;
        /// <summary>
        /// Supplies the plus and minus prototypes, the axes and the join value; AdjustAttachInfo
        /// writes geometry into the prototypes it returns.
        /// </summary>
        private readonly IErrorBarRadialCartesianOverlayItemView overlayItem;

        public _DonutErrorBarPointAttachmentAgent(ICartesianPointView pointView, IErrorBarRadialCartesianOverlayItemView overlayItem)
        {
            this.pointView = pointView;
            this.overlayItem = overlayItem;
        }

        public override bool _filter(IQueryInterface obj)
        {
            GrapeCity.DataVisualization.Options.AxisMode axisMode;
            var plotView = pointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView();
            axisMode = plotView._getCartesianPlotDefinition()._getAxisMode();
            // Swapped axes reject the point before the axis mode is checked, so a radial plot with
            // swapped axes still yields false.
            if (plotView._swapAxes())
                return false;
            if (axisMode == GrapeCity.DataVisualization.Options.AxisMode.Polygonal)
                return true;
            return axisMode == GrapeCity.DataVisualization.Options.AxisMode.Radial;
        }

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            PointAttachInfo info;
            // The target coordinate must be in place before AdjustAttachInfo, which measures angle
            // and radius from info.point.
            info = new PointAttachInfo(this.GetTargetCoordinate(), Vector.horizon(), Vector.vertical(), Vector.horizon(), Vector.vertical());
            this.AdjustAttachInfo(info);
            return info;
        }

        /// <summary>
        /// Converts the anchor to polar form around the horizontal radial axis center, optionally
        /// relocates it, then stores angle and radius on the prototypes. A mixed pair of prototype
        /// kinds, or two nulls, leaves both untouched.
        /// </summary>
        private void AdjustAttachInfo(PointAttachInfo info)
        {
            GrapeCity.DataVisualization.Chart.IShapePrototype plus, minus;
            IRadialAxisView radialAxis;
            double angle, radius;

            plus = this.overlayItem._plus();
            minus = this.overlayItem._minus();
            radialAxis = this.overlayItem._getCartesianGroupView()._horizontalAxisView() as IRadialAxisView;
            // Angle from the horizontal direction to the vector running from the axis center to
            // the anchor.
            angle = Vector.angle(new Vector(info.point.x - radialAxis._cx, info.point.y - radialAxis._cy), Vector.horizon());
            // Distance from the center, e.g. a point at (130, 140) with center (100, 100) gives
            // sqrt(900 + 1600) = 50.
            radius = GrapeCity.DataVisualization.TypeScript.Math.sqrt((info.point.x - radialAxis._cx) * (info.point.x - radialAxis._cx) + (info.point.y - radialAxis._cy) * (info.point.y - radialAxis._cy));

            // When the calculator replaces the join, the anchor moves to the join value instead of
            // staying on the data point.
            if (this.overlayItem._errorBarOverlayView()._calculator()._replaceJoin())
            {
                double value;
                // Y-related bars map the join to an angle and rotate the anchor there at the same
                // radius; that new angle is what the prototypes receive.
                if (this.overlayItem._errorBarOverlayView()._isYRelated())
                {
                    IRadialAxisView yAxis = this.overlayItem._getCartesianGroupView()._yAxisView() as IRadialAxisView;
                    angle = yAxis._scaleModel._value(this.overlayItem._varibility().join).Value;
                    info.point = new GrapeCity.DataVisualization.Chart.Point(GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * radius + yAxis._cx, GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * radius + yAxis._cy);
                }
                else
                {
                    // Otherwise the join maps to a distance and the anchor slides along the same
                    // angle; the radius variable keeps the earlier distance.
                    value = radialAxis._scaleModel._value(this.overlayItem._varibility().join).Value;
                    info.point = new GrapeCity.DataVisualization.Chart.Point(GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * value + radialAxis._cx, GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * value + radialAxis._cy);
                }
            }

            if (plus != null && minus == null)
            {
                // Arc prototypes take a radius and start angle; radial-line prototypes take only
                // an angle.
                if (plus is RadErrorBarPrototype)
                {
                    (plus as RadErrorBarPrototype).radius = radius;
                    (plus as RadErrorBarPrototype).start = angle;
                }
                else if (plus is RadialLineErrorBarPrototype)
                {
                    (plus as RadialLineErrorBarPrototype).angle = angle;
                    // On a reversed radial scale both direction vectors are flipped, so the line
                    // bar's offsets point the other way.
                    if (radialAxis._scaleModel._getReversed())
                    {
                        info.xDir = info.xDir.reverse();
                        info.yDir = info.yDir.reverse();
                    }
                }
            }
            else if (plus == null && minus != null)
            {
                if (minus is RadErrorBarPrototype)
                {
                    (minus as RadErrorBarPrototype).radius = radius;
                    (minus as RadErrorBarPrototype).start = angle;
                }
                else if (minus is RadialLineErrorBarPrototype)
                {
                    (minus as RadialLineErrorBarPrototype).angle = angle;
                    if (radialAxis._scaleModel._getReversed())
                    {
                        info.xDir = info.xDir.reverse();
                        info.yDir = info.yDir.reverse();
                    }
                }
            }
            else if (plus != null && minus != null)
            {
                // Both prototypes must be the same kind; otherwise neither is updated.
                if (plus is RadErrorBarPrototype && minus is RadErrorBarPrototype)
                {
                    (plus as RadErrorBarPrototype).radius = radius;
                    (minus as RadErrorBarPrototype).radius = radius;
                    (plus as RadErrorBarPrototype).start = angle;
                    (minus as RadErrorBarPrototype).start = angle;
                }
                else if (plus is RadialLineErrorBarPrototype && minus is RadialLineErrorBarPrototype)
                {
                    (minus as RadialLineErrorBarPrototype).angle = angle;
                    (plus as RadialLineErrorBarPrototype).angle = angle;
                    if (radialAxis._scaleModel._getReversed())
                    {
                        info.xDir = info.xDir.reverse();
                        info.yDir = info.yDir.reverse();
                    }
                }
            }
        }

        /// <summary>
        /// Symbol points anchor at their rectangle center; other points go through the donut
        /// calculation, which returns null for non-radial-bar views.
        /// </summary>
        private IPoint GetTargetCoordinate()
        {
            IPoint center = null;
            //get target coordinate
            var pointView = this.pointView;
            if (pointView is GrapeCity.DataVisualization.Chart.ISymbolCartesianPointView)
            {
                center = GetSymbolCenter((object)pointView as ISymbolCartesianPointView);
            }
            else
            {
                center = GetDonutCoordinate(pointView);
            }
            return center;
        }

        private IPoint GetSymbolCenter(ISymbolCartesianPointView symbolPointView)
        {
            return symbolPointView._rectangle().center;
        }

        private IPoint GetDonutCoordinate(ICartesianPointView pointView)
        {
            IBarRadialCartesianPointView point;
            double angle = default(double);
            if (pointView is IBarRadialCartesianPointView)
            {
                point = (object)pointView as IBarRadialCartesianPointView;
                var reversed = !point._isPositive() ? true : false;
                if (point._isPositive())
                {
                    // Positive points use the sweep end when the vertical axis is not reversed;
                    // e.g. start 0.5 and sweep 1.0 give 1.5, a reversed axis gives 0.5.
                    if ((this.overlayItem._getCartesianGroupView()._verticalAxisView() as IRadialAxisView)._scaleModel._getReversed() == reversed)
                    {
                        angle = point._getStartAngle() + point._getSweep();
                    }
                    else
                    {
                        angle = point._getStartAngle();
                    }
                }
                else
                {
                    // For non-positive points the rule flips: the sweep end is used only when the
                    // vertical axis is reversed.
                    if ((this.overlayItem._getCartesianGroupView()._verticalAxisView() as IRadialAxisView)._scaleModel._getReversed() == reversed)
                    {
                        angle = point._getStartAngle() + point._getSweep();
                    }
                    else
                    {
                        angle = point._getStartAngle();
                    }
                }

                // The radius is the middle of the ring, e.g. inner 40 and outer 80 give 60.
                return point._getPointCoordOnDonutShape(angle, (point._getInnerRadius() + point._getRadius()) / 2);
            }

            return null;
        }

        public override void _onAttached(IOverlayItemView overlayItemView)
        {
            // Appends the overlay item view to the point view's own overlay list.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IOverlayItemView>(this.pointView._overlayItemViews(), new IOverlayItemView[] { overlayItemView });
        }
    }
}
