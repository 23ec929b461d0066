/*
 * A Cartesian plot view that also reports a bar width.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IStockPlotView : ICartesianPlotView, IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
    {
        double _barWidth();
    }
}
