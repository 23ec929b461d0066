/*
 * Supplies a single shared builder whose only job is to create overlay legend item label views for
 * legend items.
 */
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
	public class _OverlayLegendItemLabelViewBuilder : ILegendItemLabelViewBuilder
	{
		private static ILegendItemLabelViewBuilder _legendItemLabelViewBuilder__instance;
		/// <summary>
		/// Synchronized, so concurrent first calls create just one instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static ILegendItemLabelViewBuilder _legendItemLabelViewBuilder()
		{
			if (_legendItemLabelViewBuilder__instance == null)
			{
				{
					_legendItemLabelViewBuilder__instance = new _OverlayLegendItemLabelViewBuilder();
				}
			}
			return _legendItemLabelViewBuilder__instance;
		}
		/// <summary>
		/// Each call returns a new view owned by the given legend item.
		/// </summary>
		public ILegendItemLabelView _buildLegendItemLabelView(ILegendItemView ownerView)
		{
			return new _OverlayLegendItemLabelView(ownerView);
		}
	}
}
