/*
 * Renders cartesian symbol data labels, drawing each non-overlapping label without the base check
 * that its point view is visible.
 */
namespace GrapeCity.DataVisualization.Chart
{
  /// @private
  public class _CartesianSymbolDataLabelsRender : _CartesianDataLabelsRender
  {
    public _CartesianSymbolDataLabelsRender(ICartesianPlotView plotView) : base(plotView)
    {
    }

    protected override void _renderDataLabel(IRender render, IRenderContext context, IDataLabelView label)
    {
      label._render(render, context);
    }
  }
}
