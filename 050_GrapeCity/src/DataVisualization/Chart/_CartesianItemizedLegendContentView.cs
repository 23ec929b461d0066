/*
 * Specializes the default itemized legend content so each legend item view it creates is a
 * cartesian legend item bound to this content.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianItemizedLegendContentView : _DefaultItemizedLegendContentView
	{
		public _CartesianItemizedLegendContentView(_ItemizedLegendView itemizedLegendView, IItemizedLegendDataModel data) : base(itemizedLegendView, data)
		{ }

		protected override ILegendItemView _createItemView(_ItemizedLegendItemDataModel data)
		{
			return new _CartesianLegendItemView(this, data);
		}
	}
}
