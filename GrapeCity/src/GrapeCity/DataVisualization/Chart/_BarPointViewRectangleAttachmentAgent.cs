/*
 * Builds the rectangle that annotations attach to for a bar point: the point's bounding rectangle
 * is rotated into the x/y directions of its cartesian group, then tagged with automatic directions
 * derived from the point itself. A point with no bounding rectangle yields null.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BarPointViewRectangleAttachmentAgent : _CartesianPointViewRectangleAttachmentAgent
    {
        public override _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj)
        {
            var pointView = this._pointView();

            return _doRectAttachmentInfo(pointView);
        }

        private _RectangleAttachInfo _doRectAttachmentInfo(ICartesianPointView pointView)
        {
            var xyDir = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView(), null);
            var xDir = xyDir.xDir;
            var yDir = xyDir.yDir;

            var rect = pointView._boundRectangle();

            if (rect == null)
            {
                return null;
            }
            // Zero or negative sizes are replaced by a tiny positive one, so the rectangle passed
            // to the rotation always has positive width and height.
            if (rect.width <= 0)
            {
                rect.width = 0.00001;
            }
            if (rect.height <= 0)
            {
                rect.height = 0.00001;
            }

            var info = AnnotationLib._getRotateRectangleFromRectAndDir(xDir, yDir, rect);
            var md = AnnotationLib._PointAutoDirectionBuilder(pointView);
            info.AutoXDir = md.xDir;
            info.AutoYDir = md.yDir;
            return info;
        }

        public _BarPointViewRectangleAttachmentAgent(_BarXyCartesianPointView pointView)
            : base(pointView) { }
    }
}
