/*
 * Draws one axis-group grid line as a single straight segment between the start and end points of
 * the rotated line given at construction.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _AxisGroupGridLineView : _BaseView<IAxisView>, IAxisGroupGridLineView {
        private _RotatedLine _rotateLine;

        public _AxisGroupGridLineView(IAxisView axisView, _RotatedLine rotateLine) : base(axisView) {
            this._rotateLine = rotateLine;
        }

        public _RotatedLine _getRotateLine() {
            return this._rotateLine;
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            // With no rotated line nothing is drawn; both style arguments are passed as null.
            if (this._getRotateLine() != null) {
                render.drawLine(this._getRotateLine().startPoint.x, this._getRotateLine().startPoint.y, this._getRotateLine().endPoint.x, this._getRotateLine().endPoint.y, null, null);
            }
        }
    }
}
