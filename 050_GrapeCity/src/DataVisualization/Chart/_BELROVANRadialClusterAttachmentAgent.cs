/*
 * Works out where a data label attaches to one stacked radial bar cluster, and how it is oriented.
 * The anchor starts at the middle of the segment's angle and radius range. The signs of the x and
 * y placements can move it to the outer or inner radius, or to the start or end angle, depending
 * on whether the plot swaps its axes. Direction vectors are then flipped to match the axes' far
 * directions. The label is either kept horizontal or rotated along the radius or tangent. Each
 * call also sets the angle and junction layouter on the shared shape, so that shape reflects the
 * most recent call.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Core;
using GrapeCity.DataVisualization.Chart.Core.Utilities;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANRadialClusterAttachmentAgent : _PointAttachmentAgent
    {
        private readonly IStackClusterView pointView;

        private readonly IGCESDataLabelOption option;

        private readonly IRotatableLabelShapePrototype shape;

        /// <summary>
        /// The object passed in is ignored; acceptance depends only on the cluster view given at
        /// construction.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            return pointView is _StackRadialBarCluster;
        }

        public _BELROVANRadialClusterAttachmentAgent(IStackClusterView pointView, IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
            this.pointView = pointView;
            this.option = option;
            this.shape = shape;
        }

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            return _getPointInfo(pointView as IStackRadialBarCluster, option.xPlacement, option.yPlacement, option.angle);
        }

        protected PointAttachInfo _getPointInfo(IStackRadialBarCluster view, DataLabelAxisPlacement xplacement, DataLabelAxisPlacement yplacement, DataLabelAngleType angleType)
        {
            var plotView = view._plotView();
            // Hidden clusters produce no attachment, so no label is placed.
            if (!view._visible())
            {
                return null;
            }

            // The default anchor is the segment centre. For example, start 0 and sweep π/2 give
            // angle π/4, and radius 100 with inner radius 40 gives 70.
            var angle = view._startAngle() + view._sweep() / 2;
            var radius = (view._radius() + view._innerRadius()) / 2;
            var swapped = _swapxy(plotView);
            var xposition = BELROVANClusterLabelUtil.xAxisPositionValue(view, xplacement);
            var yposition = BELROVANClusterLabelUtil.yAxisPositionValue(view, yplacement);

            // When axes are not swapped, x runs along the radius: positive moves to the outer
            // radius and negative to the inner one. When swapped, x runs along the angle: positive
            // moves to the end angle and negative to the start. Zero keeps the centre.
            if (xposition != 0)
            {
                if (xposition > 0)
                {
                    if (swapped)
                    {
                        angle = view._startAngle() + view._sweep();
                    }
                    else
                    {
                        radius = view._radius();
                    }
                }
                else
                {
                    if (swapped)
                    {
                        angle = view._startAngle();
                    }
                    else
                    {
                        radius = view._innerRadius();
                    }
                }
            }

            // Mirror of the x handling: y controls the angle unless the axes are swapped, in which
            // case it controls the radius.
            if (yposition != 0)
            {
                if (yposition > 0)
                {
                    if (swapped)
                    {
                        radius = view._radius();
                    }
                    else
                    {
                        angle = view._startAngle() + view._sweep();
                    }
                }
                else
                {
                    if (swapped)
                    {
                        radius = view._innerRadius();
                    }
                    else
                    {
                        angle = view._startAngle();
                    }
                }
            }

            _BELROVANPointAttachmenInfo rt = null;
            var coord = view._getPointCoordOnStackRadialBarCluster(angle, radius);
            // No coordinate can be resolved for this angle and radius, so no label is attached.
            if (coord == null)
            {
                return null;
            }

            // leftDir points radially outward and rightDir along the tangent, a quarter turn
            // ahead. Swapped axes exchange these roles, and each is reversed when its axis's far
            // direction is negative.
            Vector leftDir = new Vector(Math.cos(angle), Math.sin(angle));
            Vector rightDir = new Vector(Math.cos(angle + Math.PI / 2), Math.sin(angle + Math.PI / 2));
            if (swapped)
            {
                var result = rightDir;
                rightDir = leftDir;
                leftDir = result;
            }

            if (BELROVANClusterLabelUtil.xAxisFarDirection(view) < 0)
            {
                leftDir = leftDir.reverse();
            }

            if (BELROVANClusterLabelUtil.yAxisFarDirection(view) < 0)
            {
                rightDir = rightDir.reverse();
            }

            // Horizontal labels keep screen-aligned axes. The radial angle is stored so the
            // horizontal junction layouter can use it.
            if (angleType == DataLabelAngleType.Horizontal)
            {
                this.shape._setJunctionLayouter(new _BELROVANRadialHorizontalLabelJunctionLayouter(this.option, this.shape));
                rt = new _BELROVANPointAttachmenInfo(coord, Vector.horizon(), Vector.vertical(), leftDir, rightDir);
                rt.radialAngle = angle;
            }
            else
            {
                // dirX is radial and dirY tangential, a quarter turn behind. A quarter-turn
                // rotation is added when exactly one of ParallelToY and swapped holds. A half turn
                // is then added when the rotated direction has a negative cosine, which keeps the
                // text from reading leftward.
                Vector dirX = new Vector(Math.cos(angle), Math.sin(angle));
                Vector dirY = new Vector(Math.cos(angle - Math.PI / 2), Math.sin(angle - Math.PI / 2));
                var dirAngle = Vector.angle(dirX, Vector.horizon());
                double rotation = 0;
                if (BELROVANLabelUtil.xor(angleType == DataLabelAngleType.ParallelToY, swapped))
                {
                    rotation += -Math.PI / 2;
                }

                if (Math.cos(dirAngle + rotation) < 0)
                {
                    rotation += Math.PI;
                }

                // The shape is shared across calls; its angle and layouter are overwritten here.
                this.shape._setAngle(rotation);
                this.shape._setJunctionLayouter(new _BELROVANRadialLabelJunctionLayouter(this.option, this.shape));
                rt = new _BELROVANPointAttachmenInfo(coord, dirX, dirY, leftDir, rightDir);
            }

            // The swap flag and placement signs are recorded so later layout can use them.
            rt.swapped = swapped;
            rt.xposition = xposition;
            rt.yposition = yposition;
            return rt;
        }

        /// <summary>
        /// Only cartesian plot views can report swapped axes; any other view counts as not swapped.
        /// </summary>
        private bool _swapxy(IPlotView a)
        {
            if (a is ICartesianPlotView)
            {
                return (a as ICartesianPlotView)._swapAxes();
            }

            return false;
        }
    }
}
