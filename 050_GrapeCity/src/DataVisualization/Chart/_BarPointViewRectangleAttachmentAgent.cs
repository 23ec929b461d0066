/*
 * Builds the rectangle that annotations attach to for a bar point. It orients the point's bound
 * rectangle by the group's x/y directions and copies in the point's automatic directions.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BarPointViewRectangleAttachmentAgent : _CartesianPointViewRectangleAttachmentAgent
    {

        public override _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj)
        {
            return rectAttachmentInfo(_pointView());
        }

        private _RectangleAttachInfo rectAttachmentInfo(ICartesianPointView pointView)
        {
            var dir = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView(), null);
            var xDir = dir.xDir;
            var yDir = dir.yDir;
            var rect = pointView._boundRectangle();

            if (rect == null) { return null; }

            // A zero or negative width or height becomes a tiny positive size. The rectangle
            // passed on for rotation therefore always has positive dimensions.
            if (rect.width <= 0)
            {
                rect.width = 0.00001;
            }

            if (rect.height <= 0)
            {
                rect.height = 0.00001;
            }

            var attachInfo = AnnotationLib._getRotateRectangleFromRectAndDir(xDir, yDir, rect);

            // Auto directions come from the point itself, separately from the group-level
            // directions used for the rotation.
            var dd = AnnotationLib._PointAutoDirectionBuilder(pointView);
            attachInfo.AutoXDir = dd.xDir;
            attachInfo.AutoYDir = dd.yDir;
            return attachInfo;
        }

        public _BarPointViewRectangleAttachmentAgent(_BarXyCartesianPointView pointView) : base(pointView)
        {
        }
    }
}
