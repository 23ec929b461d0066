/*
 * Axis line view whose drawing opens and restores a transform with nothing rendered between.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _LineAxisLineView : _BaseAxisLineView {
        public _LineAxisLineView(IAxisView axisView) : base(axisView) {
        }

        protected override void _drawView(IRender render, IRenderContext context) {
            render.beginTransform();
            render.restoreTransform();
        }
    }
}
