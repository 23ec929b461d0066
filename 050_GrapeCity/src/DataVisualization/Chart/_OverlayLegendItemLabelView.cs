/*
 * Measures the overlay legend label from its text alone, by resetting the text view and measuring
 * it against the suggested size.
 */
using GrapeCity.DataVisualization.Drawing;


namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayLegendItemLabelView : _LegendItemLabelView
    {
        public _OverlayLegendItemLabelView(IView ownerView)
            :
            base(ownerView)
        {
        }

        protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
        {
            _resetTextView();
            return _textView()._measure(render, suggestedSize);
        }
    }
}
