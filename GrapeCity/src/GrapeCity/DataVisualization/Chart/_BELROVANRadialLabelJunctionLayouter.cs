#nullable disable


namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a junction layouter for labels which are pointing to the position of datapoint
    /// </summary>
    public class _BELROVANRadialLabelJunctionLayouter : IJunctionLayouter
    {

        #region Members

        private readonly IRotatableLabelShapePrototype _shape;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of RadialLabelJunctionLayouter type
        /// </summary>
        /// <param name="option"></param>
        /// <param name="shape"></param>
        public _BELROVANRadialLabelJunctionLayouter(GrapeCity.DataVisualization.Options.IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
            this._shape = shape;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns the junction point on the estimated position of label for the attached shape.
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public IPoint _getJunction(IMatrix matrix, PointAttachInfo info)
        {
            // If info is not a _BELROVANPointAttachmenInfo, both positions stay 0 and the junction
            // stays at the box center.
            var swapped = false;
            var xposition = 0.0;
            var yposition = 0.0;
            if (info is _BELROVANPointAttachmenInfo cesinfo)
            {
                swapped = cesinfo.swapped;
                xposition = cesinfo.xposition;
                yposition = cesinfo.yposition;
            }

            var box = this._shape.Box();
            var center = box.center;
            // Any position other than Inside counts as outside.
            var outside = this._shape._position() != GrapeCity.DataVisualization.Options.BELROVANPosition.Inside;

            // Only the sign of each position is used. When both are 0 the center is left
            // unchanged.
            if (xposition == 0)
            {
                if (yposition != 0)
                {
                    if (swapped)
                    {
                        center.x = BELROVANLabelUtil.xor(yposition > 0, outside) ? box.right : box.left;
                    }
                    else
                    {
                        // For example, yposition > 0 outside gives xor(true, true) = false, so the
                        // top edge is used. Inside, the bottom edge is used.
                        center.y = BELROVANLabelUtil.xor(yposition > 0, outside) ? box.bottom : box.top;
                    }
                }
            }
            else if (yposition == 0)
            {
                if (swapped)
                {
                    center.y = BELROVANLabelUtil.xor(xposition > 0, outside) ? box.bottom : box.top;
                }
                else
                {
                    center.x = BELROVANLabelUtil.xor(xposition > 0, outside) ? box.right : box.left;
                }
            }
            else if (swapped)
            {
                // When both positions are nonzero, outside moves only one coordinate to an edge.
                // Inside moves both, which picks a corner.
                if (outside)
                {
                    center.x = yposition > 0 ? box.left : box.right;
                }
                else
                {
                    center.x = yposition > 0 ? box.right : box.left;
                    center.y = xposition > 0 ? box.bottom : box.top;
                }
            }
            else
            {
                if (outside)
                {
                    center.y = yposition > 0 ? box.top : box.bottom;
                }
                else
                {
                    center.x = xposition > 0 ? box.right : box.left;
                    center.y = yposition > 0 ? box.bottom : box.top;
                }
            }
            // The box is in shape space, so the chosen point is mapped through the caller's
            // matrix.
            return _MatrixUtility._transformPoint(matrix, center);
        }

        #endregion
    }
}
