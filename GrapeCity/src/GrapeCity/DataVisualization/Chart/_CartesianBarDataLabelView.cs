/*
 * Draws a bar's data label, but skips it when the bar's value lies outside the y axis scale and
 * the label's rotated rectangle has no corner inside the data label clip rectangle. Layout runs
 * first so that the rotated rectangle is current before the test.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /**
	 * @hidden
	 * @internal
	 */
    public class _CartesianBarDataLabelView : _CartesianPointDataLabelView<IBarXyCartesianPointView>
    {
        public _CartesianBarDataLabelView(IBarXyCartesianPointView pointView, IDataLabelContent content, IPlotConfigTextOption option)
            : base(pointView, content, option) { }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            var noClip = true;
            this._layout(render, null, new _RenderContext());
            var yAxisView = this._pointView._getCartesianSeriesView()._getCartesianGroupView()._yAxisView();
            // A missing scale maximum or minimum counts as 0; with maximum 100 and minimum 0, a
            // value of 120 makes the label clippable, while 50 leaves it always drawn.
            var clipY1 = yAxisView._scaleModel._maximum;
            var clipY2 = yAxisView._scaleModel._minimum;
            // Range points skip the value test, so their labels always reach the base drawing.
            if (!this._pointView._isRangePointView())
            {
                var value = this._pointView._getDisplayValue();
                if (value != null)
                {
                    var dataValue = value.value ?? 0;
                    if (dataValue > (clipY1 == null ? 0 : clipY1) || dataValue < ((clipY2 == null) ? 0 : clipY2))
                    {
                        noClip = false;
                    }
                }
            }
            var clipRect = context._dataLabelClipRectangle;
            var rect = this._rotatedRectangle();
            if (clipRect != null && !noClip)
            {
                // The label is dropped only when all four corners are outside; one corner inside
                // is enough to draw it.
                if (!clipRect.contains(rect.leftTop) && !clipRect.contains(rect.leftBottom)
                    && !clipRect.contains(rect.rightTop) && !clipRect.contains(rect.rightBottom))
                {
                    return;
                }
            }
            base._drawView(render, context);
        }
    }
}
