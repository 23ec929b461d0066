/*
 * Specializes the default itemized legend content so that every legend item view it creates is a
 * _CartesianLegendItemView tied to this content view and that item's data.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
  public class _CartesianItemizedLegendContentView : _DefaultItemizedLegendContentView
  {
    public _CartesianItemizedLegendContentView(_ItemizedLegendView itemizedLegendView, IItemizedLegendDataModel data) : base(itemizedLegendView, data)
    {
    }
    protected override ILegendItemView _createItemView(_ItemizedLegendItemDataModel data)
    {
      return new _CartesianLegendItemView(this, data);
    }
  }
}
