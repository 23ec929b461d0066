/*
 * Picks the fill color for a legend symbol on a parallel chart, served through one lazily created
 * shared instance.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelLegendSymbolColorBuilder : ILegendSymbolColorBuilder
    {
        private static ILegendSymbolColorBuilder _singletonItem;

        /// <summary>
        /// Synchronized makes the null check and the creation one atomic step, so concurrent first
        /// calls all receive the same instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ILegendSymbolColorBuilder _legendSymbolColorBuilder()
        {
            if (_singletonItem == null)
            {
                _singletonItem = new _ParallelLegendSymbolColorBuilder();
            }
            return _singletonItem;
        }

        /// <summary>
        /// Each later check overrides the earlier ones, so the priority is icon color, then the
        /// item's data color, then the related point views' color, then the default style color.
        /// Example: a Shape-only legend with no icon or data color takes its related points' color.
        /// </summary>
        public IColor _buildLegendSymbolColor(ILegendSymbolView legendSymbolView)
        {
            var legendItemView = legendSymbolView._legendItemView();
            IColor color2 = null;
            // The related point color is only consulted for legends that are Shape type but not
            // also Color type.
            if (_LegendUtility._isType(legendItemView._data._legend, LegendType.Shape)
                && !_LegendUtility._isType(legendItemView._data._legend, LegendType.Color))
            {
                color2 = _LegendUtility._getRelatedPointViewsColor(legendSymbolView);
            }

            IColor dataColor = legendItemView._data._color();
            if (dataColor != null)
            {
                color2 = dataColor;
            }

            IColor iconColor = legendItemView._legendView()._iconColor();
            if (iconColor != null)
            {
                color2 = iconColor;
            }

            if (color2 == null)
            {
                color2 = _CssColor._defaultStyleColor();
            }
            return color2;
        }
    }
}
