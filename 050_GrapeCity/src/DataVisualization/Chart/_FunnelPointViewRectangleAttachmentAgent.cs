/*
 * Builds the rectangle that annotations attach to for a funnel point. It rotates the point's
 * bounding rectangle by the X/Y direction of its Cartesian group, then records the point's
 * automatic direction on the result.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FunnelPointViewRectangleAttachmentAgent : _CartesianPointViewRectangleAttachmentAgent
    {
        public _FunnelPointViewRectangleAttachmentAgent(_FunnelCartesianPointView pointView) : base(pointView)
        {
        }

        public override _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj)
        {
            // The queried object is not used; the result always comes from the agent's own point
            // view.
            return _rectangleAttachmentInfo(_pointView());
        }

        private _RectangleAttachInfo _rectangleAttachmentInfo(ICartesianPointView pointView)
        {
            _XYDirection dir = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView(), null);
            var dirx = dir.xDir;
            var diry = dir.yDir;

            IRectangle bondRect = pointView._boundRectangle();
            // If the point has no bounding rectangle, there is nothing to attach to, and null is
            // returned.
            if (bondRect == null)
            {
                return null;
            }
            // A width or height of zero or less is replaced by 1e-05, so a zero-size bar still
            // gives a tiny positive rectangle.
            if (bondRect.width <= 0)
            {
                bondRect.width = 1e-05;
            }
            if (bondRect.height <= 0)
            {
                bondRect.height = 1e-05;
            }

            var rect = AnnotationLib._getRotateRectangleFromRectAndDir(dirx, diry, bondRect);
            // The automatic directions are computed from the point view itself, separate from the
            // group direction used for rotation above.
            var autoDir = AnnotationLib._PointAutoDirectionBuilder(pointView);
            rect.AutoXDir = autoDir.xDir;
            rect.AutoYDir = autoDir.yDir;
            return rect;
        }
    }
}
