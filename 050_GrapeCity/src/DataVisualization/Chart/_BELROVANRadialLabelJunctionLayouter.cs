/*
 * Finds the point on a label's box where a connector attaches and maps it through the given
 * matrix. The signs of xposition and yposition give the direction, swapped exchanges which axis
 * each sign moves, and the label's inside or outside position decides which edge is used.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANRadialLabelJunctionLayouter : IJunctionLayouter
    {
        readonly IRotatableLabelShapePrototype shape;

        public _BELROVANRadialLabelJunctionLayouter(IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
            this.shape = shape;
        }

        /// <summary>
        /// Without a _BELROVANPointAttachmenInfo, both positions stay zero and the box center is used
        /// unchanged.
        /// </summary>
        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var swapped = false;
            double xPt=0, yPt=0;

            if (info is _BELROVANPointAttachmenInfo)
            {
                swapped = (info as _BELROVANPointAttachmenInfo).swapped;
                xPt = (info as _BELROVANPointAttachmenInfo).xposition;
                yPt = (info as _BELROVANPointAttachmenInfo).yposition;
            }

            // The junction starts at the box center, and each branch below moves one or both
            // coordinates onto an edge.
            var cout = this.shape._box();
            var p = cout.center;
            var outside = this.shape._position() != BELROVANPosition.Inside;

            // When only one position is nonzero, its sign is combined with the outside flag
            // through BELROVANLabelUtil.xor to pick the edge on one axis, and the other coordinate
            // stays centered.
            if (xPt == 0)
            {
                if (yPt != 0)
                {
                    if (swapped)
                    {
                        p.x = BELROVANLabelUtil.xor(yPt > 0, outside) ? cout.right : cout.left;
                    }
                    else
                    {
                        p.y = BELROVANLabelUtil.xor(yPt > 0, outside) ? cout.bottom : cout.top;
                    }
                }
            }
            else if (yPt == 0)
            {
                if (swapped)
                {
                    p.y = BELROVANLabelUtil.xor(xPt > 0, outside) ? cout.bottom : cout.top;
                }
                else
                {
                    p.x = BELROVANLabelUtil.xor(xPt > 0, outside) ? cout.right : cout.left;
                }
            }
            else if (swapped)
            {
                // When both positions are nonzero and swapped is set, an outside label moves only
                // x onto a side edge, while an inside label moves to a corner.
                if (outside)
                {
                    p.x = yPt > 0 ? cout.left : cout.right;
                }
                else
                {
                    p.x = yPt > 0 ? cout.right : cout.left;
                    p.y = xPt > 0 ? cout.bottom : cout.top;
                }
            }
            else
            {
                // For example, when swapped is not set and yPt is positive, an outside label
                // attaches at the center of its top edge. An inside label with xPt and yPt both
                // positive attaches at its bottom-right corner.
                if (outside)
                {
                    p.y = yPt > 0 ? cout.top : cout.bottom;
                }
                else
                {
                    p.x = xPt > 0 ? cout.right : cout.left;
                    p.y = yPt > 0 ? cout.bottom : cout.top;
                }
            }

            return _MatrixUtility._transformPoint(matrix, p);
        }
    }
}
