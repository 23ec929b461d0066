/*
 * Creates a bar-line overlay view only when the option type is "BarLine", the plot is a bar
 * cartesian plot and its data model is category-based; otherwise no view is built.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _BarLineOverlayDefinition : _BaseOverlayDefinition<Options.IBarLineOverlayOption>, IBarLineOverlayDefinition
  {
    public _BarLineOverlayDefinition(IPlotDefinition plotDefinition, Options.IBarLineOverlayOption option)
      : base(plotDefinition, option, option.display._toNonNullEnum(Options.OverlayDisplay.Front))
    {

    }

    public override IOverlayView _buildOverlayView(IPlotView plotView)
    {
      if (_option.type == "BarLine" && plotView is ICartesianPlotView && plotView is IBarCartesianPlotView)
      {
        var plotview = plotView as IBarCartesianPlotView;
        if (plotview._getCartesianPlotDataModel() is ICartesianCategoryPlotDataModel)
        {
          return new _BarLineCartesianOverlayView(plotview, this);
        }
      }
      // Null means the overlay doesn't apply to this plot view.
      return null;
    }
  }
}
