/*
 * Draws a rectangle annotation anchored to a point, padding its box by the style's stroke width.
 * _initTransform sets the transform box to the annotation's width and height plus the stroke
 * width, and _renderAnnotation takes that width back off and shifts the origin by half of it, so
 * the whole stroke, centred on the outline, stays inside the box.
 */
namespace GrapeCity.DataVisualization.Chart {

    public class _AnchoredPointRectangleAnnotation : _AnchoredPointAnnotation {
        public _AnchoredPointRectangleAnnotation(double? width = null, double? height = null, double? rotateAngle = null) : base(width, height, rotateAngle) {
        }
        /// <summary>
        /// A style with no stroke width counts as zero, so the box is then exactly width by height.
        /// </summary>
        protected virtual double _strokeWidth() {
            double? borderWidthDef = this._annotationStyle().strokeWidth;
            if (!borderWidthDef.HasValue) {
                return 0;
            } else {
                return borderWidthDef.Value;
            }
        }
        protected override void _initTransform(IRender render) {
            var transformInfo = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
            var borderWidth = this._strokeWidth();
            transformInfo.width = this.width + borderWidth;
            transformInfo.height = this.height + borderWidth;
        }
        protected override void _renderAnnotation(IRender render, IRenderContext context) {
            var transformInfo = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
            // Nothing is drawn without an anchor point or when the box has zero width or height.
            if (transformInfo.connectionPoint == null || transformInfo.width == 0 || transformInfo.height == 0) {
                return;
            }
            var borderWidth = this._strokeWidth();
            // For example, with stroke 2, left 10 and box width 52, the rectangle starts at x 11
            // with width 50, so its stroke spans x 10 to 62.
            var x = transformInfo.left + borderWidth / 2;
            var y = transformInfo.top + borderWidth / 2;
            var width = transformInfo.width - borderWidth;
            var height = transformInfo.height - borderWidth;
            render.drawRect(x, y, width, height, null, this._matrix);
        }
    }
}
