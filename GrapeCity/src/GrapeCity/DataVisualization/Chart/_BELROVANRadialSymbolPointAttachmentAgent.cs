/*
 * Places data labels for symbol points on polygonal or radial cartesian plots. _filter admits only
 * those points, and pointAttachmentInfo passes the label option's placements and angle type to
 * _pointAttachmentInfo. That method picks an edge or corner of the point's bound rectangle and
 * rotates it by the point's direction from the plot center. It also builds offset vectors and, as
 * a side effect, sets the junction layouter (and for rotated labels the angle) on the shared label
 * shape.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANRadialSymbolPointAttachmentAgent : _PointAttachmentAgent
    {
        readonly IPointView _pointView1;
        readonly IGCESDataLabelOption _option2;
        readonly IRotatableLabelShapePrototype _shape3;

        protected IPointView _pointView() { return this._pointView1; }


        /// <summary>
        /// True only for symbol cartesian point views on a plot whose axis mode is Polygonal or
        /// Radial; every other view, including non-symbol cartesian ones, is rejected.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            IPointView pointView = this._pointView();
            AxisMode axisMode = pointView._getPlotView()._getDefinition()._plotConfigOption.axisMode;

            if (!(pointView is ICartesianPointView)) return false;
            if (pointView is ISymbolCartesianPointView) return axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial;

            return false;
        }

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            return this._pointAttachmentInfo((this._pointView1 as ISymbolCartesianPointView), this._option2.xPlacement, this._option2.yPlacement, this._option2.angle);
        }

        public _BELROVANRadialSymbolPointAttachmentAgent(IPointView pointView, IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
            this._pointView1 = pointView;
            this._option2 = option;
            this._shape3 = shape;
        }

        /// <summary>
        /// Returns the angle between the center-to-point vector and the horizontal; a point exactly
        /// at the plot center has no direction, so the middle of the radial axis sweep is used
        /// instead, e.g. start 0 and sweep π give π/2.
        /// </summary>
        double _seriesDirectionAngle(ISymbolCartesianPointView pointView)
        {
            ICartesianPlotView pv = (pointView._getPlotView() as ICartesianPlotView);
            IPoint center = pv._getCenter();
            IPoint pos = pointView._rectangle().center;
            double angle = 0;
            if (pos.equalsWith(center))
            {
                var radialAxisView = pv._verticalAxisView() as IRadialAxisView;
                var centerAngle = radialAxisView._startAngle() + radialAxisView._sweep / 2;
                angle = Vector.angle(new Vector(Math.cos(centerAngle), Math.sin(centerAngle)), Vector.horizon());
            }
            else
            {
                angle = Vector.angle(new Vector(pos.x - center.x, pos.y - center.y), Vector.horizon());
            }
            return angle;
        }

        /// <summary>
        /// Non-cartesian plots never count as swapped.
        /// </summary>
        bool _isSwapped(IPlotView plotView)
        {
            if (plotView is ICartesianPlotView)
            {
                return (plotView as ICartesianPlotView)._swapAxes();
            }
            return false;
        }

        PointAttachInfo _pointAttachmentInfo(ISymbolCartesianPointView pointView, DataLabelAxisPlacement xPlacement, DataLabelAxisPlacement yPlacement, DataLabelAngleType angleType)
        {
            var pv = pointView._getPlotView() as ICartesianPlotView;
            var bouding = pointView._boundRectangle();
            // Without a bound rectangle there is nothing to attach to, so null is returned and the
            // shape is left untouched.
            if (bouding == null) return null;
            var angle = this._seriesDirectionAngle(pointView);
            var rectangle = bouding;
            var swapped = this._isSwapped(pv);
            var xposition = BELROVANLabelUtil.xAxisPositionValue(pointView, xPlacement);
            var yposition = BELROVANLabelUtil.yAxisPositionValue(pointView, yPlacement);
            IPoint attachPoint = rectangle.center;

            // A positive x placement moves the attach point to the right edge, a negative one to
            // the left, and zero keeps the center; with swapped axes the same signs pick bottom
            // and top instead.
            if (xposition != 0)
            {
                if (xposition > 0)
                {
                    if (swapped == true)
                        attachPoint.y = rectangle.bottom;
                    else
                        attachPoint.x = rectangle.right;
                }
                else
                {
                    if (swapped == true)
                        attachPoint.y = rectangle.top;
                    else
                        attachPoint.x = rectangle.left;
                }
            }

            // The y placement works the same way on the other side, so x 1 and y -1 without
            // swapping give the top-right corner.
            if (yposition != 0)
            {
                if (yposition > 0)
                {
                    if (swapped == true)
                        attachPoint.x = rectangle.right;
                    else
                        attachPoint.y = rectangle.bottom;
                }
                else
                {
                    if (swapped == true)
                        attachPoint.x = rectangle.left;
                    else
                        attachPoint.y = rectangle.top;
                }
            }

            // Rotating about the rectangle center turns the chosen edge or corner to follow the
            // radial direction of the point.
            var matrix = new Matrix();
            ((IMatrix)matrix).translate(bouding.center.x - rectangle.center.x, bouding.center.y - rectangle.center.y);
            ((IMatrix)matrix).rotate(angle, rectangle.center);

            attachPoint = _MatrixUtility._transformPoint(matrix, attachPoint);

            _BELROVANPointAttachmenInfo info = null;
            // Offset directions run along the radial direction and at +π/2 to it; swapped axes
            // exchange them, and a negative far direction on an axis reverses that axis's vector.
            Vector horiVector = new Vector(Math.cos(angle), Math.sin(angle));
            Vector vertiVector = new Vector(Math.cos(angle + Math.PI / 2), Math.sin(angle + Math.PI / 2));

            if (swapped == true)
            {
                var tmp = vertiVector;
                vertiVector = horiVector;
                horiVector = tmp;
            }

            if (BELROVANLabelUtil.xAxisFarDirection(pointView) < 0)
                horiVector = horiVector.reverse();

            if (BELROVANLabelUtil.yAxisFarDirection(pointView) < 0)
                vertiVector = vertiVector.reverse();

            // Horizontal labels keep screen-aligned axes and are only offset along the radial
            // vectors; the radial angle is kept on the info.
            if (angleType == DataLabelAngleType.Horizontal)
            {
                this._shape3._setJunctionLayouter(new _BELROVANRadialHorizontalLabelJunctionLayouter(this._option2, this._shape3));
                info = new _BELROVANPointAttachmenInfo(attachPoint, Vector.horizon(), Vector.vertical(), horiVector, vertiVector);
                info.radialAngle = angle;
            }
            else
            {
                // Rotated labels use the radial direction as their x axis and put their y axis at
                // -π/2, opposite the offset vector's +π/2.
                Vector horiVector2 = new Vector(Math.cos(angle), Math.sin(angle));
                Vector vertiVector2 = new Vector(Math.cos(angle - Math.PI / 2), Math.sin(angle - Math.PI / 2));
                double xAngle = Vector.angle(horiVector2, Vector.horizon());
                double labelAngle = 0;

                // When exactly one of ParallelToY and swapped holds, the label turns a quarter
                // turn back by π/2.
                if (BELROVANLabelUtil.xor(angleType == DataLabelAngleType.ParallelToY, swapped))
                    labelAngle += -Math.PI / 2;

                // Adding π flips a label whose baseline would point leftward: with xAngle 2.5 and
                // labelAngle 0, cos(2.5) ≈ -0.80, so labelAngle becomes π.
                if (Math.cos(xAngle + labelAngle) < 0)
                    labelAngle += Math.PI;

                this._shape3._setAngle(labelAngle);
                this._shape3._setJunctionLayouter(new _BELROVANRadialLabelJunctionLayouter(this._option2, this._shape3));
                info = new _BELROVANPointAttachmenInfo(attachPoint, horiVector2, vertiVector2, horiVector, vertiVector);
            }

            info.swapped = swapped;
            info.xposition = xposition;
            info.yposition = yposition;

            return info;
        }
    }
}
