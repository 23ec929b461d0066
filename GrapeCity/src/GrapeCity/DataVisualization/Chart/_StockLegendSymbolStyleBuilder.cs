/*
 * Builds the drawing style for a stock series' legend symbol, handed out through one shared lazily
 * created instance. The legend color becomes the stroke, and the series' data point options,
 * merged with the styles of related point views, are applied first. Selection styles are then
 * layered on when the plot area has a selection, and a filtered-out style goes on last for
 * filtered items.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Class _StockLegendSymbolStyleBuilder.
    /// Implements the <see cref="GrapeCity.DataVisualization.Chart.ILegendSymbolStyleBuilder" />
    /// </summary>
    /// <seealso cref="GrapeCity.DataVisualization.Chart.ILegendSymbolStyleBuilder" />
    public class _StockLegendSymbolStyleBuilder : ILegendSymbolStyleBuilder
    {
        /// <summary>
        /// Shared instance returned by the accessor below, created on its first call.
        /// </summary>
        private static ILegendSymbolStyleBuilder stockLegendSymbolStyleBuilder;

        /// <summary>
        /// _stockLegendSymbolStyleBuilders this instance.
        /// </summary>
        /// <returns>ILegendSymbolStyleBuilder.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ILegendSymbolStyleBuilder _stockLegendSymbolStyleBuilder()
        {
            // The Synchronized attribute locks this static method on the type, so concurrent first
            // calls still create a single instance.
            if (stockLegendSymbolStyleBuilder == null)
            {
                stockLegendSymbolStyleBuilder = new _StockLegendSymbolStyleBuilder();
            }

            return stockLegendSymbolStyleBuilder;
        }

        /// <summary>
        /// Builds the legend symbol style.
        /// </summary>
        /// <param name="legendSymbolView">The legend symbol view.</param>
        /// <param name="context">The context.</param>
        /// <param name="isSymbol">if set to <c>true</c> [is symbol].</param>
        /// <returns>IStyle.</returns>
        public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol)
        {
            IStyle legendSymbolStyle = _StyleUtility._buildStyle();

            // The legend color sets only the stroke; when it is null, the stroke keeps whatever
            // the fresh style from the utility holds.
            IColor legendSymbolColor = legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);
            if (legendSymbolColor != null)
            {
                legendSymbolStyle.stroke = legendSymbolColor;
            }

            var dataPointStyleOption = legendSymbolView._getDataPointStyleOption();
            var selectedStyle = legendSymbolView._getSelectedStyle();
            var unselectedStyle = legendSymbolView._getUnselectedStyle();

            var pointsStyle = _LegendUtility._getRelatedPointViewsStyle(legendSymbolView);

            var pointsSelectedStyle = _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView);

            var pointsUnselectedStyle = _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView);

            // Related point views' styles are merged into the option objects before anything is
            // applied, so the symbol reflects them.
            _DataPointStyleOptionExtension._mergeDataPointStyleOption(dataPointStyleOption, pointsStyle);

            _DataPointStyleOptionExtension._mergeSelectionStyleOption(selectedStyle, pointsSelectedStyle);

            _DataPointStyleOptionExtension._mergeSelectionStyleOption(unselectedStyle, pointsUnselectedStyle);

            // The base option goes on first so the selection and filter styles applied later can
            // layer over it.
            _OptionUtility._applyDataPointStyleOption(legendSymbolStyle, dataPointStyleOption);

            if (context.hasSelectionInPlotArea == true)
            {
                if (legendSymbolView._legendItemView()._isSelected())
                {
                    _OptionUtility._applyDataPointStyleOption(legendSymbolStyle, selectedStyle);
                }
                else if (legendSymbolView._legendItemView().relatedModels().Count > 0)
                {
                    _OptionUtility._applyDataPointStyleOption(legendSymbolStyle, unselectedStyle);
                }
            }

            var legendItemView = legendSymbolView._legendItemView();
            // Applied last, so the filtered-out style sits over both the base and the selection
            // styles.
            if (legendItemView._data._filtered)
            {
                _StyleUtility._applyStyle(legendSymbolStyle, legendItemView._filteredOutSymbolStyle);
            }
            return legendSymbolStyle;
        }
    }
}
