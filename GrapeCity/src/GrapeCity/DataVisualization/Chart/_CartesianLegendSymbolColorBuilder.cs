/*
 * Chooses the color for a Cartesian legend symbol, with later sources overriding earlier ones. The
 * order is: the symbol's shared color for shape-only legends whose symbols all have one, then the
 * item's data color, then the legend's icon color. A default style color is used when none is set.
 * A synchronized accessor hands out one shared instance.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianLegendSymbolColorBuilder : ILegendSymbolColorBuilder
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static ILegendSymbolColorBuilder _cartesianLegendSymbolColorBuilder()
		{
			if (_CartesianLegendSymbolColorBuilder._instance != null)
			{
				return _CartesianLegendSymbolColorBuilder._instance;
			}

			_CartesianLegendSymbolColorBuilder._instance = new _CartesianLegendSymbolColorBuilder();

			return _CartesianLegendSymbolColorBuilder._instance;
		}

		private static ILegendSymbolColorBuilder _instance;

		public IColor _buildLegendSymbolColor(ILegendSymbolView legendSymbolView)
		{
			ICartesianLegendSymbolView symbolView = legendSymbolView as ICartesianLegendSymbolView;
			ILegendItemView legendItemView = legendSymbolView._legendItemView();

			IColor color = null;
			// Applies only to legends typed as Shape but not Color, and only when every symbol in
			// the legend has a same color.
			if (_LegendUtility._isType(legendItemView._data._legend, LegendType.Shape)
				&& !_LegendUtility._isType(legendItemView._data._legend, LegendType.Color)
				&& this.__legendSymbolsAreUnique(legendItemView))
			{
				color = symbolView._sameColor();
			}

			if (legendItemView._data._color() != null)
			{
				color = legendItemView._data._color();
			}

			// The legend-wide icon color outranks the per-item color.
			if (legendItemView._legendView()._iconColor() != null)
			{
				color = legendItemView._legendView()._iconColor();
			}

			if (color == null)
			{
				color = _CssColor._defaultStyleColor();
			}

			return color;
		}

		/// <summary>
		/// Returns false for legends that are not itemized. For itemized legends it returns true
		/// only if no item's symbol, viewed as a Cartesian symbol, has a null same color; a legend
		/// with no items therefore counts as true.
		/// </summary>
		private bool __legendSymbolsAreUnique(ILegendItemView legendItemView)
		{
			ILegendDataModel dataModel = legendItemView._data._legend;
			if (dataModel is IItemizedLegendDataModel)
			{
				return !ArrayExtension.some<ICartesianLegendSymbolView>(
					ArrayExtension.map<ICartesianLegendSymbolView, _ItemizedLegendItemDataModel>((dataModel as IItemizedLegendDataModel)._items(), (_ItemizedLegendItemDataModel p) =>
					{
						return p._getSymbol() as ICartesianLegendSymbolView;
					}),
					(ICartesianLegendSymbolView p) =>
					{
						return p._sameColor() == null;
					});
			}

			return false;
		}
	}
}
