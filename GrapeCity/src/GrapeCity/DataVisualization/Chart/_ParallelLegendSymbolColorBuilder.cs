/*
 * Picks the color of a parallel-plot legend symbol through one shared, lazily created instance.
 * Sources are checked in rising priority, and each later non-null color replaces the earlier one.
 */
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;
namespace GrapeCity.DataVisualization.Chart
{
	public class _ParallelLegendSymbolColorBuilder : ILegendSymbolColorBuilder
	{
		private static ILegendSymbolColorBuilder _legendSymbolColorBuilder_;

		/// <summary>
		/// On a static method, Synchronized locks on the type, so concurrent first calls still
		/// create only one instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static ILegendSymbolColorBuilder _legendSymbolColorBuilder()
		{
			if (_legendSymbolColorBuilder_ == null)
			{
				_legendSymbolColorBuilder_ = new _ParallelLegendSymbolColorBuilder();
			}
			return _legendSymbolColorBuilder_;
		}

		public IColor _buildLegendSymbolColor(ILegendSymbolView legendSymbolView)
		{
			ILegendItemView legendItemView = legendSymbolView._legendItemView();
			IColor result = null;
			// Colors of the related point views are used only for a legend that is a shape legend
			// but not also a color legend.
			if (_LegendUtility._isType(legendItemView._data._legend, LegendType.Shape) && !_LegendUtility._isType(legendItemView._data._legend, LegendType.Color))
			{
				result = _LegendUtility._getRelatedPointViewsColor(legendSymbolView);
			}
			// The data's own color outranks the point-view color, and the legend view's icon color
			// outranks both.
			IColor dataColor = legendItemView._data._color();
			if (dataColor != null)
			{
				result = dataColor;
			}
			IColor iconColor = legendItemView._legendView()._iconColor();
			if (iconColor != null)
			{
				result = iconColor;
			}
			// When no source gave a color, the default style color is used.
			if (result == null)
			{
				result = _CssColor._defaultStyleColor();
			}
			return result;
		}
	}
}
