/*
 * Places a single data label for a whole stacked bar cluster. The label is anchored to the union
 * rectangle of the cluster's bars, and the option's placements, angle and the chart's axis swap
 * decide where. The constructor installs a junction layouter on the label shape. Each attachment
 * request then uses the stored cluster and option and does not look at the queried object.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANRectClusterAttachmentAgent : _PointAttachmentAgent
    {
        private readonly IStackClusterView _cluster;
        private readonly IGCESDataLabelOption _option;
        private readonly IRotatableLabelShapePrototype _shape;

        public _BELROVANRectClusterAttachmentAgent(IStackClusterView cluster, IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
            this._option = option;
            this._cluster = cluster;
            this._shape = shape;
            this._shape._setJunctionLayouter(new _BELROVANLabelJunctionLayouter(this._option, this._shape));
        }
        
        #region _PointAttachmentAgent

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            return this._getPointInfo(this._cluster as IStackBarCluster, this._option.xPlacement, this._option.yPlacement, this._option.angle);
        }

        /// <summary>
        /// Accepts only plain bar clusters, so radial clusters from the extraction helper are left
        /// to other agents.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            return this._cluster is _StackBarCluster;
        }

        #endregion

        #region private

        /// <summary>
        /// Returns null when the cluster is hidden, after its rectangle has already been built. The
        /// anchor starts at the rectangle's center and is moved to an edge for each placement that
        /// is not centered.
        /// </summary>
        protected PointAttachInfo _getPointInfo(IStackBarCluster view, DataLabelAxisPlacement xplacement, DataLabelAxisPlacement yplacement, DataLabelAngleType angleType)
        {
            var view_ = view;
            var plotview = view._plotView();
            var rect = view_._rectangle();
            if (!view._visible())
                return null;

            var point = rect.center;

            var swapped = plotview._swapAxes();

            var xposition = BELROVANClusterLabelUtil.xAxisPositionValue(view_, xplacement);
            var yposition = BELROVANClusterLabelUtil.yAxisPositionValue(view_, yplacement);

            // When the axes are swapped, the x axis runs vertically. A positive x position then
            // means the top edge rather than the right edge.
            if (xposition != 0)
            {
                if (xposition > 0)
                {
                    if (swapped)
                    {
                        point.y = rect.top;
                    }
                    else
                    {
                        point.x = rect.right;
                    }
                }
                else
                {
                    if (swapped)
                    {
                        point.y = rect.bottom;
                    }
                    else
                    {
                        point.x = rect.left;
                    }
                }
            }

            // The y position maps to top or bottom normally and to right or left when the axes are
            // swapped, mirroring the x case above.
            if (yposition != 0)
            {
                if (yposition > 0)
                {
                    if (swapped)
                    {
                        point.x = rect.right;
                    }
                    else
                    {
                        point.y = rect.top;
                    }
                }
                else
                {
                    if (swapped)
                    {
                        point.x = rect.left;
                    }
                    else
                    {
                        point.y = rect.bottom;
                    }
                }
            }

            // The label is turned a quarter turn (-π/2) when it must be parallel to the axis that
            // is drawn vertically. That is the y axis when not swapped and the x axis when
            // swapped. Horizontal labels are never rotated.
            if (angleType != DataLabelAngleType.Horizontal && BELROVANLabelUtil.xor(angleType == DataLabelAngleType.ParallelToY, swapped))
            {
                this._shape._setAngle(-Math.PI / 2);
            }

            // The axis directions follow the swap, then each is reversed when that axis's far side
            // is negative. The result lets the junction layouter push the label outward from the
            // stack.
            var xDirection = Vector.horizon();
            var yDirection = Vector.vertical();
            if (swapped)
            {
                var temp = xDirection;
                xDirection = yDirection;
                yDirection = temp;
            }

            if (BELROVANClusterLabelUtil.xAxisFarDirection(view_) < 0)
            {
                xDirection = xDirection.reverse();
            }
            if (BELROVANClusterLabelUtil.yAxisFarDirection(view_) < 0)
            {
                yDirection = yDirection.reverse();
            }

            return new _BELROVANPointAttachmenInfo(point, Vector.horizon(), Vector.vertical(), xDirection, yDirection) { swapped = swapped, xposition = xposition, yposition = yposition };
        }

        #endregion
    }
}
