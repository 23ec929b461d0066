/*
 * Draws an ellipse inscribed in the box that the rectangle annotation base computes, using that
 * base's transform matrix.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <inheritdoc/>
    public class _PositionEllipseAnnotation : _PositionRectangleAnnotation
    {
        /// <summary />
        public _PositionEllipseAnnotation() : base()
        {
        }

        /// <inheritdoc/>
        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            var ellipseInfo = _getMatrixTransformInfo() as _AnchoredTransformInfo;

            // Nothing is drawn while there is no connection point.
            if (ellipseInfo.connectionPoint != null)
            {
                render.beginTransform();
                var strokeWidth = this._strokeWidth();
                // Each radius is reduced by half the stroke width, e.g. width 100 and stroke 4
                // give an x-radius of 48.
                render.drawEllipse(ellipseInfo.left + ellipseInfo.width / 2, ellipseInfo.top + ellipseInfo.height / 2, (ellipseInfo.width - strokeWidth) / 2, (ellipseInfo.height - strokeWidth) / 2, null, _matrix);
                render.restoreTransform();
            }
        }
    }
}
