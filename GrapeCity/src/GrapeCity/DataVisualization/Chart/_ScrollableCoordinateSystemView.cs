/*
 * Abstract generic base for coordinate system views that passes the owner and the definition to
 * _BaseCoordinateSystemView. The base's owner type is fixed to ILayoutView, while TOwnerView only
 * constrains the constructor argument.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public abstract class _ScrollableCoordinateSystemView<TOwnerView, TDefinition, TPlotListView> : _BaseCoordinateSystemView<ILayoutView, TDefinition, TPlotListView>
    where TOwnerView : ILayoutView
    where TDefinition : ICoordinateSystemDefinition
    where TPlotListView : IPlotListView
  {
    public _ScrollableCoordinateSystemView(TOwnerView ownerView, TDefinition coordinateSystemDefinition)
      : base(ownerView, coordinateSystemDefinition)
    {
    }
  }
}
