/*
 * Builds the style of a parallel-plot line legend symbol, either its marker (isSymbol true) or its
 * line. It starts from the color builder's result and merges the related point views' styles into
 * the symbol's data point and selection options. It then applies layers in order: the base data
 * point style, then the selected or unselected style, then the filtered-out style. Each layer is
 * applied on top of the one before.
 */
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;
namespace GrapeCity.DataVisualization.Chart
{
	public class _ParallelLineLegendSymbolStyleBuilder : ILegendSymbolStyleBuilder
	{
		private static ILegendSymbolStyleBuilder _legendSymbolStyleBuilder_;

		[MethodImpl(MethodImplOptions.Synchronized)]
		public static ILegendSymbolStyleBuilder _legendSymbolStyleBuilder()
		{
			if (_legendSymbolStyleBuilder_ == null)
			{
				_legendSymbolStyleBuilder_ = new _ParallelLineLegendSymbolStyleBuilder();
			}
			return _legendSymbolStyleBuilder_;
		}

		public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol)
		{
			IStyle iStyle = _StyleUtility._buildStyle();
			IColor fill = legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);
			if (!isSymbol)
			{
				// For the line, the related series color replaces the legend color when one
				// exists.
				IColor seriesColor = _LegendUtility._getRelatedSeriesViewColor(legendSymbolView);
				if (seriesColor != null)
				{
					fill = seriesColor;
				}
			}
			if (fill != null)
			{
				iStyle.fill = fill;
				// Stroke takes the same color as fill, so the outline and the body match.
				iStyle.stroke = fill;
			}
			IDataPointStyleOption dataPointStyle = legendSymbolView._getDataPointStyleOption();
			ISelectionStyleOption selectedStyle = legendSymbolView._getSelectedStyle();
			ISelectionStyleOption unselectedStyle = legendSymbolView._getUnselectedStyle();
			// All three merges run before any option is applied, so the related point styles are
			// already in each layer.
			_DataPointStyleOptionExtension._mergeDataPointStyleOption(dataPointStyle, _LegendUtility._getRelatedPointViewsStyle(legendSymbolView));
			_DataPointStyleOptionExtension._mergeSelectionStyleOption(selectedStyle, _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView));
			_DataPointStyleOptionExtension._mergeSelectionStyleOption(unselectedStyle, _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView));
			if (isSymbol)
			{
				_OptionUtility._applyDataPointSymbolStyleOption(iStyle, dataPointStyle);
			}
			else
			{
				_OptionUtility._applyDataPointStyleOption(iStyle, dataPointStyle);
			}
			// Selection styles count only when something in the plot area is selected.
			if (context.hasSelectionInPlotArea)
			{
				if (legendSymbolView._legendItemView()._isSelected())
				{
					if (isSymbol)
					{
						_OptionUtility._applyDataPointSymbolStyleOption(iStyle, selectedStyle);
					}
					else
					{
						_OptionUtility._applyDataPointStyleOption(iStyle, selectedStyle);
					}
				}
				else if (legendSymbolView._legendItemView().relatedModels().Count > 0)
				{
					if (isSymbol)
					{
						_OptionUtility._applyDataPointSymbolStyleOption(iStyle, unselectedStyle);
					}
					else
					{
						_OptionUtility._applyDataPointStyleOption(iStyle, unselectedStyle);
					}
				}
			}
			// A filtered-out item gets the filtered symbol style last, on top of every earlier
			// layer.
			if (legendSymbolView._legendItemView()._data._filtered)
			{
				_StyleUtility._applyStyle(iStyle, legendSymbolView._legendItemView()._filteredOutSymbolStyle);
				return iStyle;
			}
			return iStyle;
		}
	}
}
