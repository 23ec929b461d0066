/*
 * Draws an ellipse inscribed in the anchored box that the base rectangle annotation computes, and
 * draws nothing when there is no anchored transform or connection point.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _PositionEllipseAnnotation : _PositionRectangleAnnotation
    {
        public _PositionEllipseAnnotation() : base()
        {
        }

        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            var transformInfo = _getMatrixTransformInfo() as _AnchoredTransformInfo;
            if (transformInfo == null || transformInfo.connectionPoint == null)
            {
                return;
            }

            {
                render.beginTransform();
                var strokeWidth = _strokeWidth();
                // The centre is the box midpoint, and each radius is half of the box size minus
                // the stroke width, which keeps the stroke inside the box. For example, width 100
                // with stroke 2 gives a radius of 49.
                render.drawEllipse(transformInfo.left + transformInfo.width / 2, transformInfo.top + transformInfo.height / 2, (transformInfo.width - strokeWidth) / 2, (transformInfo.height - strokeWidth) / 2, null, _matrix);
                render.restoreTransform();
            }
        }
    }
}
