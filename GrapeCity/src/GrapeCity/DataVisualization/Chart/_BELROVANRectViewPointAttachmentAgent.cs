/*
 * Computes where a data label attaches to a point's bounding rectangle and which way it is turned.
 * The constructor gives the label shape a junction layouter built from the same option and shape.
 * pointAttachmentInfo then passes the option's x and y placements and its angle to _attachInfo.
 * _attachInfo moves the anchor from the rectangle's centre to an edge and may rotate the shape. It
 * returns the anchor with axis vectors that take swapped and reversed axes into account.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANRectViewPointAttachmentAgent: _PointAttachmentAgent
    {
        private readonly IPointView _pointView;
        private readonly IGCESDataLabelOption _option;
        private readonly IRotatableLabelShapePrototype _shape;
        
        protected IPointView PointView()
        {
            return _pointView;
        }

        /// <summary>
        /// Accepts every object without inspecting it.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            return true;
        }

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            // obj is not used, so the result depends only on the point view and option given at
            // construction.
            return _attachInfo(_pointView, _option.xPlacement, _option.yPlacement, _option.angle);
        }

        public _BELROVANRectViewPointAttachmentAgent(IPointView pointView, IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
            _pointView = pointView;
            _option = option;
            _shape = shape;
            _shape._setJunctionLayouter(new _BELROVANLabelJunctionLayouter(_option, _shape));
        }

        private bool _swapAxes(IPlotView plotView)
        {
            return (plotView is ICartesianPlotView) && (plotView as ICartesianPlotView)._swapAxes();
        }

        private PointAttachInfo _attachInfo(IPointView pointView, DataLabelAxisPlacement xPlacement, DataLabelAxisPlacement yPlacement, DataLabelAngleType angleType)
        {
            var plotView = pointView._getPlotView();
            var boundRectangle = pointView._boundRectangle();

            // A point view without a bounding rectangle yields no attachment info.
            if (boundRectangle == null)
            {
                return null;
            }

            var point = boundRectangle.center;
            var swapped = _swapAxes(plotView);
            var xValue = BELROVANLabelUtil.xAxisPositionValue(pointView, xPlacement);
            var yValue = BELROVANLabelUtil.yAxisPositionValue(pointView, yPlacement);

            // A nonzero xValue moves the anchor to an edge. With xValue 1 and unswapped axes,
            // point.x becomes right while point.y stays at the centre, but with swapped axes the
            // same value sets point.y to top. Zero leaves the centre unchanged.
            if (xValue != 0)
            {
                if (xValue > 0)
                {
                    if (swapped)
                    {
                        point.y = boundRectangle.top;
                    }
                    else
                    {
                        point.x = boundRectangle.right;
                    }
                }
                else
                {
                    if (swapped)
                    {
                        point.y = boundRectangle.bottom;
                    }
                    else
                    {
                        point.x = boundRectangle.left;
                    }
                }
            }

            // Same rule for yValue, applied after x and to the other screen coordinate than x
            // would use.
            if (yValue != 0)
            {
                if (yValue > 0)
                {
                    if (swapped)
                    {
                        point.x = boundRectangle.right;
                    }
                    else
                    {
                        point.y = boundRectangle.top;
                    }
                }
                else
                {
                    if (swapped)
                    {
                        point.x = boundRectangle.left;
                    }
                    else
                    {
                        point.y = boundRectangle.bottom;
                    }
                }
            }

            // Rotates by -PI/2 when the angle is not Horizontal and exactly one of ParallelToY and
            // swapped holds. For example, ParallelToY on unswapped axes rotates, but ParallelToY
            // on swapped axes does not. The angle is only set here, never reset.
            if (angleType != DataLabelAngleType.Horizontal && BELROVANLabelUtil.xor(angleType == DataLabelAngleType.ParallelToY, swapped))
            {
                _shape._setAngle(-GrapeCity.DataVisualization.TypeScript.Math.PI / 2);
            }

            var xaxis = Vector.horizon();
            var yaxis = Vector.vertical();

            if (swapped)
            {
                var t = xaxis;
                xaxis = yaxis;
                yaxis = t;
            }

            // A negative far direction reverses the axis vector, and this is applied after the
            // swap.
            if (BELROVANLabelUtil.xAxisFarDirection(pointView) < 0)
            {
                xaxis = xaxis.reverse();
            }

            if (BELROVANLabelUtil.yAxisFarDirection(pointView) < 0)
            {
                yaxis = yaxis.reverse();
            }

            // The plain horizontal and vertical vectors go alongside the adjusted axis vectors,
            // together with the raw placement values.
            return new _BELROVANPointAttachmenInfo(point, Vector.horizon(), Vector.vertical(), xaxis, yaxis)
            {
                swapped = swapped,
                xposition = xValue,
                yposition = yValue
            };
        }
    }
}
