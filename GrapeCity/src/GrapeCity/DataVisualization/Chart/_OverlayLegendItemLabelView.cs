/*
 * Measures an overlay legend item's label by resetting its text view first, then returning that
 * text view's measurement for the suggested size.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayLegendItemLabelView : _LegendItemLabelView
    {
        public _OverlayLegendItemLabelView(IView ownerView)
            : base(ownerView)
        {
        }

        protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
        {
            this._resetTextView();
            return _textView()._measure(render, suggestedSize);
        }


    }
}
