/*
 * Places data labels on the segments of radial bar charts and sunburst charts. pointAttachmentInfo
 * sends the stored view to the _GetPieInfo overload for its type. That overload picks an angle and
 * radius on the segment from the label's x and y placement, then turns them into a point.
 * _CreateAttachInfo builds the radial and tangent vectors, and _BuildAttachInfo sets the label's
 * junction layouter, and its rotation when rotated, on the shared shape before returning the
 * attach info. Each attach-info call therefore changes the shape it was given at construction.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANRadialViewAttachmentAgent : _PointAttachmentAgent
    {
        /// <summary>
        /// The segment whose label is placed; _filter and pointAttachmentInfo read this stored
        /// view, not their argument.
        /// </summary>
        private readonly IPointView pointView;
        /// <summary>
        /// Label options that supply the x and y placement and the angle type, and are passed on to
        /// the junction layouters.
        /// </summary>
        private readonly GrapeCity.DataVisualization.Options.IGCESDataLabelOption option;
        /// <summary>
        /// Label shape that _BuildAttachInfo changes on each call by setting its layouter and, for
        /// rotated labels, its angle.
        /// </summary>
        private readonly IRotatableLabelShapePrototype shape;

        protected IPointView _view()
        {
            return pointView;
        }

        /// <summary>
        /// Accepts only radial bar and sunburst views, tested on the stored view; obj is not read.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            var view = _view();
            return view is IBarRadialCartesianPointView || view is ISunburstPointView;
        }

        /// <summary>
        /// Returns null when the view is neither type, or when the chosen overload finds the
        /// segment hidden.
        /// </summary>
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            if (pointView is IBarRadialCartesianPointView)
            {
                return _GetPieInfo(pointView as IBarRadialCartesianPointView, option.xPlacement, option.yPlacement, option.angle);
            }
            if (pointView is ISunburstPointView)
            {
                ISunburstPointView sunburstView = pointView as ISunburstPointView;
                return _GetPieInfo(sunburstView, option.xPlacement, option.yPlacement, option.angle);
            }
            return null;
        }

        public _BELROVANRadialViewAttachmentAgent(IPointView pointView, GrapeCity.DataVisualization.Options.IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
            this.pointView = pointView;
            this.option = option;
            this.shape = shape;
        }

        /// <summary>
        /// Only Cartesian plot views can report swapped axes; any other plot view counts as
        /// unswapped.
        /// </summary>
        private bool _shouldSwapAxis(IPlotView plotView)
        {
            if (plotView is ICartesianPlotView)
            {
                return (plotView as ICartesianPlotView)._swapAxes();
            }
            return false;
        }

        private PointAttachInfo _GetPieInfo(IBarRadialCartesianPointView barCartesianView, GrapeCity.DataVisualization.Options.DataLabelAxisPlacement xpos, GrapeCity.DataVisualization.Options.DataLabelAxisPlacement ypos, GrapeCity.DataVisualization.Options.DataLabelAngleType angleType)
        {
            var plotView = barCartesianView._getPlotView();
            if (!barCartesianView._isVisible())
            {
                return null;
            }
            // The default is the middle of the segment: mid-sweep angle and mid-ring radius. For
            // start 0, sweep π/2, radius 100 and inner radius 40, this gives angle π/4 and radius
            // 70.
            var angle = barCartesianView._getStartAngle() + barCartesianView._getSweep() / 2;
            var radius = (barCartesianView._getRadius() + barCartesianView._getInnerRadius()) / 2;
            var swap = _shouldSwapAxis(plotView);
            var dx = BELROVANLabelUtil.xAxisPositionValue(barCartesianView, xpos);
            var dy = BELROVANLabelUtil.yAxisPositionValue(barCartesianView, ypos);
            // Without swapped axes, x placement moves along the radius (outer edge when positive,
            // inner edge when negative) and y placement moves along the angle (sweep end or
            // start); swapping exchanges the two. dx and dy therefore always change different
            // quantities, so neither branch undoes the other. With the numbers above, dx > 0 and
            // dy < 0 unswapped give radius 100 and angle 0.
            if (dx != 0)
            {
                if (dx > 0)
                {
                    if (swap)
                    {
                        angle = barCartesianView._getStartAngle() + barCartesianView._getSweep();
                    }
                    else
                    {
                        radius = barCartesianView._getRadius();
                    }
                }
                else
                {
                    if (swap)
                    {
                        angle = barCartesianView._getStartAngle();
                    }
                    else
                    {
                        radius = barCartesianView._getInnerRadius();
                    }
                }
            }
            if (dy != 0)
            {
                if (dy > 0)
                {
                    if (swap)
                    {
                        radius = barCartesianView._getRadius();
                    }
                    else
                    {
                        angle = barCartesianView._getStartAngle() + barCartesianView._getSweep();
                    }
                }
                else
                {
                    if (swap)
                    {
                        radius = barCartesianView._getInnerRadius();
                    }
                    else
                    {
                        angle = barCartesianView._getStartAngle();
                    }
                }
            }
            // An exact zero radius, as when the label goes to the inner edge of a ring with no
            // hole, becomes 0.001, so the point lies just off the center along the chosen angle.
            if (radius == 0)
            {
                radius = 0.001;
            }
            // The point is found through the view's own donut mapping; the sunburst overload
            // computes it from the center instead.
            var center = barCartesianView._getPointCoordOnDonutShape(angle, radius);
            return _CreateAttachInfo(center, angle, swap, dx, dy, angleType, barCartesianView);
        }

        private PointAttachInfo _GetPieInfo(ISunburstPointView arc, GrapeCity.DataVisualization.Options.DataLabelAxisPlacement xpos, GrapeCity.DataVisualization.Options.DataLabelAxisPlacement ypos, GrapeCity.DataVisualization.Options.DataLabelAngleType angleType)
        {
            var plotView = arc._getPlotView();
            if (!arc._isVisible())
            {
                return null;
            }
            // Same placement rules as the radial bar overload, applied to a sunburst arc.
            var angle = arc._getStartAngle() + arc._getSweep() / 2;
            var radius = (arc._getRadius() + arc._getInnerRadius()) / 2;
            var swap = _shouldSwapAxis(plotView);
            var dx = BELROVANLabelUtil.xAxisPositionValue(arc, xpos);
            var dy = BELROVANLabelUtil.yAxisPositionValue(arc, ypos);
            if (dx != 0)
            {
                if (dx > 0)
                {
                    if (swap)
                    {
                        angle = arc._getStartAngle() + arc._getSweep();
                    }
                    else
                    {
                        radius = arc._getRadius();
                    }
                }
                else
                {
                    if (swap)
                    {
                        angle = arc._getStartAngle();
                    }
                    else
                    {
                        radius = arc._getInnerRadius();
                    }
                }
            }
            if (dy != 0)
            {
                if (dy > 0)
                {
                    if (swap)
                    {
                        radius = arc._getRadius();
                    }
                    else
                    {
                        angle = arc._getStartAngle() + arc._getSweep();
                    }
                }
                else
                {
                    if (swap)
                    {
                        radius = arc._getInnerRadius();
                    }
                    else
                    {
                        angle = arc._getStartAngle();
                    }
                }
            }
            if (radius == 0)
            {
                radius = 0.001;
            }
            // Polar to Cartesian: center plus (cos angle, sin angle) times radius.
            IPoint center = new Point(arc._getCenter().x + Math.cos(angle) * radius, arc._getCenter().y + Math.sin(angle) * radius);
            return _CreateAttachInfo(center, angle, swap, dx, dy, angleType, arc);
        }

        private PointAttachInfo _CreateAttachInfo(IPoint center, double angle, bool swap, double dx, double dy, GrapeCity.DataVisualization.Options.DataLabelAngleType angleType, IBarRadialCartesianPointView barCartesianView)
        {
            // normal points outward along the radius at the chosen angle; direction is the tangent
            // a quarter turn ahead of it.
            var normal = new Vector(Math.cos(angle), Math.sin(angle));
            var direction = new Vector(Math.cos(angle + Math.PI / 2), Math.sin(angle + Math.PI / 2));
            // With swapped axes the x axis runs along the tangent, so the two vectors trade roles.
            if (swap)
            {
                var temp = direction;
                direction = normal;
                normal = temp;
            }
            // Each vector is reversed when its axis reports a negative far direction, so it points
            // toward that axis's far side.
            if (BELROVANLabelUtil.xAxisFarDirection(barCartesianView) < 0)
            {
                normal = normal.reverse();
            }
            if (BELROVANLabelUtil.yAxisFarDirection(barCartesianView) < 0)
            {
                direction = direction.reverse();
            }
            return _BuildAttachInfo(center, angle, swap, dx, dy, angleType, normal, direction);
        }

        /// <summary>
        /// Same vector setup as the radial bar overload, for a sunburst arc.
        /// </summary>
        private PointAttachInfo _CreateAttachInfo(IPoint center, double angle, bool swap, double dx, double dy, GrapeCity.DataVisualization.Options.DataLabelAngleType angleType, ISunburstPointView arc)
        {
            var normal = new Vector(Math.cos(angle), Math.sin(angle));
            var direction = new Vector(Math.cos(angle + Math.PI / 2), Math.sin(angle + Math.PI / 2));
            if (swap)
            {
                var temp = direction;
                direction = normal;
                normal = temp;
            }
            if (BELROVANLabelUtil.xAxisFarDirection(arc) < 0)
            {
                normal = normal.reverse();
            }
            if (BELROVANLabelUtil.yAxisFarDirection(arc) < 0)
            {
                direction = direction.reverse();
            }
            return _BuildAttachInfo(center, angle, swap, dx, dy, angleType, normal, direction);
        }

        private PointAttachInfo _BuildAttachInfo(IPoint center, double angle, bool swap, double dx, double dy, GrapeCity.DataVisualization.Options.DataLabelAngleType angleType, Vector normal, Vector direction)
        {
            _BELROVANPointAttachmenInfo ret;
            // Horizontal labels keep screen axes and record the radial angle on the result for the
            // horizontal junction layouter; no shape angle is set on this path.
            if (angleType == GrapeCity.DataVisualization.Options.DataLabelAngleType.Horizontal)
            {
                shape._setJunctionLayouter(new _BELROVANRadialHorizontalLabelJunctionLayouter(option, shape));
                ret = new _BELROVANPointAttachmenInfo(center, Vector.horizon(), Vector.vertical(), normal, direction);
                ret.radialAngle = angle;
            }
            else
            {
                // Rotated labels use a frame turned to the segment: x along the radius, y a
                // quarter turn behind it.
                var xAxis = new Vector(Math.cos(angle), Math.sin(angle));
                var yAxis = new Vector(Math.cos(angle - Math.PI / 2), Math.sin(angle - Math.PI / 2));
                var labelAngle = Vector.angle(xAxis, Vector.horizon());
                var extraAngle = 0d;
                // A quarter-turn offset applies when exactly one of "parallel to Y" and "axes
                // swapped" holds; when both or neither hold, the label stays along the radius.
                if (BELROVANLabelUtil.xor(angleType == GrapeCity.DataVisualization.Options.DataLabelAngleType.ParallelToY, swap))
                {
                    extraAngle += (-Math.PI / 2);
                }
                // When the final orientation has a negative cosine, half a turn is added. For
                // example, a total of 3π/4 becomes 7π/4, so the label no longer faces backwards.
                if (Math.cos(labelAngle + extraAngle) < 0)
                {
                    extraAngle += Math.PI;
                }
                // Only the offset goes to the shape, not labelAngle plus the offset.
                shape._setAngle(extraAngle);
                shape._setJunctionLayouter(new _BELROVANRadialLabelJunctionLayouter(option, shape));
                ret = new _BELROVANPointAttachmenInfo(center, xAxis, yAxis, normal, direction);
            }
            // The swap flag and raw placement values go on the result for both angle types.
            ret.swapped = swap;
            ret.xposition = dx;
            ret.yposition = dy;
            return ret;
        }
    }
}
