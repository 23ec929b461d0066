/*
 * Builds the style for a legend symbol in a Cartesian area chart, applying layers in a fixed order
 * so that later layers override earlier ones. It starts from the symbol color and stops there for
 * background-color legends. Otherwise it applies the item's data-point option, then a selected or
 * unselected style when the plot area has a selection, then the filtered-out style. For non-symbol
 * rendering it finally applies the plot's alternate style, but only when no related range point
 * has a previous value at or below its value. A synchronized accessor hands out a single shared
 * instance.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianAreaLegendSymbolStyleBuilder : ILegendSymbolStyleBuilder
	{
		/// <summary>
		/// Synchronized on a static method locks on the type, so concurrent first calls still
		/// create only one instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static _CartesianAreaLegendSymbolStyleBuilder _cartesianAreaLegendSymbolStyleBuilder()
		{
			if (_CartesianAreaLegendSymbolStyleBuilder._instance != null)
			{
				return _CartesianAreaLegendSymbolStyleBuilder._instance;
			}

			_CartesianAreaLegendSymbolStyleBuilder._instance = new _CartesianAreaLegendSymbolStyleBuilder();

			return _CartesianAreaLegendSymbolStyleBuilder._instance;
		}

		private static _CartesianAreaLegendSymbolStyleBuilder _instance;

		/// <summary>
		/// Returns null when the plot has no alternate style, when the item is not an itemized
		/// point item, or when it has no related point views. Non-Cartesian and non-range points
		/// are skipped. Any range point with previous &lt;= value cancels the result: previous 5
		/// and value 3 keeps the alternate style, while previous 3 and value 5 returns null.
		/// </summary>
		private IDataPointStyleOption _getDataStyleOption(ILegendSymbolView legendSymbolView)
		{
			ILegendItemView legendItemView = legendSymbolView._legendItemView();
			IDataPointStyleOption altStyle = legendItemView._legendView()._data()._getDefinition()._plotDefinition._plotConfigOption.altStyle;
			if (altStyle == null)
			{
				return null;
			}

			IItemizedLegendItemDataModel dataModel = legendItemView._data;

			if (!(dataModel is _ItemizedPointLegendItemDataModel))
			{
				return null;
			}

			List<IPointView> relatedPointViews = (dataModel as _ItemizedPointLegendItemDataModel)._getRelatedPointViews(legendItemView._legendView()._getPlotAreaView());
			if (relatedPointViews.Count == 0)
			{
				return null;
			}

			foreach (IPointView pointView in relatedPointViews)
			{
				if (!(pointView is ICartesianPointView))
				{
					continue;
				}

				ICartesianPointView cartesianPointView = pointView as ICartesianPointView;
				if (!cartesianPointView._isRangePointView())
				{
					continue;
				}

				INumberStackValue displayValue = cartesianPointView._getDisplayValue();
				double? previousValue = displayValue.previous;
				// Missing stack values count as 0, so previous null with value 2 gives 0 <= 2 and
				// returns null.
				double current = previousValue.HasValue ? previousValue.Value : 0d;
				double? next = displayValue.value;
				double nextNum = next.HasValue ? next.Value : 0d;
				if (current <= nextNum)
				{
					return null;
				}
			}

			return altStyle;
		}

		public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol)
		{
			IStyle style = _StyleUtility._buildStyle();

			IColor color = legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);

			if (color != null)
			{
				style.fill = color;
				style.stroke = color;
			}

			// Background-color legends keep only the fill and stroke color and skip every
			// option-based layer below.
			if (_LegendUtility._isType(legendSymbolView._legendItemView()._legendView()._data(), LegendType.BackgroundColor))
			{
				return style;
			}

			IDataPointStyleOption dataStyleOption = legendSymbolView._getDataPointStyleOption();

			IDataPointStyleOption seriesStyleOption = _LegendUtility._getRelatedPointViewsStyle(legendSymbolView);
			// Each of the three options is merged with the matching style gathered from the
			// related point views before any of them is applied.
			_DataPointStyleOptionExtension._mergeDataPointStyleOption(dataStyleOption, seriesStyleOption);

			ISelectionStyleOption selectionStyleOption = legendSymbolView._getSelectedStyle();

			ISelectionStyleOption seriesSelectionStyleOption = _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView);
			_DataPointStyleOptionExtension._mergeSelectionStyleOption(selectionStyleOption, seriesSelectionStyleOption);

			ISelectionStyleOption unselectionStyleOption = legendSymbolView._getUnselectedStyle();

			ISelectionStyleOption seriesUnselectionStyleOption = _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView);
			_DataPointStyleOptionExtension._mergeSelectionStyleOption(unselectionStyleOption, seriesUnselectionStyleOption);

			// isSymbol picks the symbol-specific apply helper instead of the general one, and the
			// same switch repeats for the selection layers.
			if (isSymbol)
			{
				_OptionUtility._applyDataPointSymbolStyleOption(style, dataStyleOption);
			}
			else
			{
				_OptionUtility._applyDataPointStyleOption(style, dataStyleOption);
			}

			// A selected item gets the selection style. An unselected item gets the unselected
			// style only if it has related models; otherwise it keeps its base style.
			if (context.hasSelectionInPlotArea)
			{
				if (legendSymbolView._legendItemView()._isSelected())
				{
					if (isSymbol)
					{
						_OptionUtility._applyDataPointSymbolStyleOption(style, selectionStyleOption);
					}
					else
					{
						_OptionUtility._applyDataPointStyleOption(style, selectionStyleOption);
					}
				}
				else if (legendSymbolView._legendItemView().relatedModels().Count > 0)
				{
					if (isSymbol)
					{
						_OptionUtility._applyDataPointSymbolStyleOption(style, unselectionStyleOption);
					}
					else
					{
						_OptionUtility._applyDataPointStyleOption(style, unselectionStyleOption);
					}
				}
			}

			ILegendItemView legendItemView = legendSymbolView._legendItemView();

			// The filtered-out style is applied after the selection layers, so it takes precedence
			// over them.
			if (legendItemView._data._filtered)
			{
				_StyleUtility._applyStyle(style, legendItemView._filteredOutSymbolStyle);
			}

			// Applied last so that it overrides every earlier layer. A null result from
			// _getDataStyleOption is passed straight to the apply helper.
			if (!isSymbol)
			{
				_OptionUtility._applyDataPointStyleOption(style, this._getDataStyleOption(legendSymbolView));
			}

			return style;
		}
	}
}
