/*
 * A polar coordinate system view that can return the radial Sankey plot view tied to it.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyRadialCoordinateSystemView : IPolarCoordinateSystemView, ICoordinateSystemView, IView, IQueryInterface, IIdentityView, IDisposable, IModel
    {
        ISankeyRadialPlotView _getSankeyPlotView();
    }
}
