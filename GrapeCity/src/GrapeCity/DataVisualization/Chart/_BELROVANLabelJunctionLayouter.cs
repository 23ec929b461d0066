/*
 * Picks the point on a label's box where its connector joins. The choice comes from the signed x
 * and y placements and the swap flag carried by the attach info, and the point is then mapped
 * through the given matrix. Info of any other type counts as a centred placement, so the box
 * centre is returned.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANLabelJunctionLayouter : IJunctionLayouter
    {
        private readonly IRotatableLabelShapePrototype shape;

        public _BELROVANLabelJunctionLayouter(IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
            this.shape = shape;
        }

        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            var rotated = false;
            var xpos = 0.0;
            var ypos = 0.0;
            if (info is _BELROVANPointAttachmenInfo)
            {
                _BELROVANPointAttachmenInfo glpointattachmeninfo = info as _BELROVANPointAttachmenInfo;
                rotated = glpointattachmeninfo.swapped;
                xpos = glpointattachmeninfo.xposition;
                ypos = glpointattachmeninfo.yposition;
            }

            IRectangle rectangle = this.shape.Box();
            IPoint pt = rectangle.center;
            // True for any label position other than Inside; it flips which edge faces the point.
            bool flag = !(this.shape._position() == BELROVANPosition.Inside);

            if (xpos == 0.0)
            {
                if (ypos == 0.0)
                    return _MatrixUtility._transformPoint(matrix, pt);
                // Only y is off centre, so the top or bottom edge is taken, or left or right when
                // swapped. With ypos 1 and an outside label, xor(true, true) is false, so the
                // bottom edge is used.
                if (rotated)
                    pt.x = BELROVANLabelUtil.xor(ypos > 0.0, flag) ? rectangle.right : rectangle.left;
                else
                    pt.y = BELROVANLabelUtil.xor(ypos > 0.0, flag) ? rectangle.top : rectangle.bottom;
            }
            else if (ypos == 0.0)
            {
                // Only x is off centre, so the right or left edge is taken, or top or bottom when
                // swapped.
                if (rotated)
                    pt.y = BELROVANLabelUtil.xor(xpos > 0.0, flag) ? rectangle.top : rectangle.bottom;
                else
                    pt.x = BELROVANLabelUtil.xor(xpos > 0.0, flag) ? rectangle.right : rectangle.left;
            }
            else if (rotated)
            {
                // Both are off centre: an outside label moves only to the midpoint of the top or
                // bottom edge, while an inside label snaps to a corner.
                if (flag)
                {
                    pt.y = xpos > 0.0 ? rectangle.bottom : rectangle.top;
                }
                else
                {
                    pt.x = ypos > 0.0 ? rectangle.right : rectangle.left;
                    pt.y = xpos > 0.0 ? rectangle.top : rectangle.bottom;
                }
            }
            else
            {
                if (flag)
                {
                    pt.y = ypos > 0.0 ? rectangle.bottom : rectangle.top;
                }
                else
                {
                    pt.x = xpos > 0.0 ? rectangle.right : rectangle.left;
                    pt.y = ypos > 0.0 ? rectangle.top : rectangle.bottom;
                }
            }

            return _MatrixUtility._transformPoint(matrix, pt);
        }
    }
}
