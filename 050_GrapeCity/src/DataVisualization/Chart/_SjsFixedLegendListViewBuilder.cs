/*
 * Builds a legend list only for the position that matches the option's excelPosition, with Right
 * used when that is unset; the match is settled once in the constructor.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SjsFixedLegendListViewBuilder : ILegendListViewBuilder
	{
		private readonly SjsLegendPosition position;
		private readonly bool isExcelPosition;
		public _SjsFixedLegendListViewBuilder(ISjsLegendViewManagerOption option, SjsLegendPosition position)
		{
			this.position = position;
			SjsLegendPosition sjsLegendPosition = _NativeExtension._toNonNullEnum<SjsLegendPosition>(option.excelPosition, SjsLegendPosition.Right);
			this.isExcelPosition = (position == sjsLegendPosition);
		}
		public ILegendListView _buildLegendListView(ILegendLayerView legendLayerView, List<ILegendView> legendViews)
		{
			if (!this.isExcelPosition)
			{
				return null;
			}
			// An empty view list also yields null, so callers must handle having no list.
			if (legendViews.Count <= 0)
			{
				return null;
			}
			return new SjsLegendListView(legendLayerView, legendViews, this.position);
		}
	}
}
