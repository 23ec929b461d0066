/*
 * Builds the style for a line-shaped legend symbol in cartesian charts. It sets a stroke color,
 * then applies data point options merged with those of related point views, then selection styling
 * and filter styling, in that order. Instances come from one lazily created shared object. The
 * class also inherits the default builder, whose `_buildLegendSymbolStyle` stays available
 * alongside this line-specific method.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLineLegendSymbolStyleBuilder : _DefaultLegendSymbolStyleBuilder, ICartesianLineLegendSymbolStyleBuilder, ILegendSymbolStyleBuilder
    {
        /// <summary>
        /// Holds the shared instance, created on the first call to the accessor below and returned
        /// on every later call.
        /// </summary>
        private static ICartesianLineLegendSymbolStyleBuilder _cartesianLineLegendSymbolStyleBuilder_lock_object = null;
        /// <summary>
        /// Synchronized locks on the type, so concurrent first calls run the null check and
        /// creation one at a time and only one instance is made.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static ICartesianLineLegendSymbolStyleBuilder _cartesianLineLegendSymbolStyleBuilder()
        {
            if(_cartesianLineLegendSymbolStyleBuilder_lock_object == null)
            {
                _cartesianLineLegendSymbolStyleBuilder_lock_object = new _CartesianLineLegendSymbolStyleBuilder();

            }
            return _cartesianLineLegendSymbolStyleBuilder_lock_object;
        }
        public IStyle _buildLegendSymbolLineStyle(ILegendSymbolView legendSymbolView, IRenderContext context)
        {
            IStyle symbolStyle = _StyleUtility._buildStyle();
            // The color starts from the default color builder's shared instance rather than the
            // view's own color builder. A non-null color from the related series view replaces it.
            // Only the stroke is set, never the fill, and a null result leaves the stroke unset.
            IColor symbolColor = _DefaultLegendSymbolColorBuilder._defaultLegendSymbolColorBuilder()._buildLegendSymbolColor(legendSymbolView);
            IColor seriesViewColor = _LegendUtility._getRelatedSeriesViewColor(legendSymbolView);

            if (seriesViewColor != null)
            {
                symbolColor = seriesViewColor;
            }

            if (symbolColor != null)
            {
                symbolStyle.stroke = symbolColor;
            }

            GrapeCity.DataVisualization.Options.IDataPointStyleOption dataPointStyleOption = legendSymbolView._getDataPointStyleOption();
            GrapeCity.DataVisualization.Options.ISelectionStyleOption selectedDataPointStyle = legendSymbolView._getSelectedStyle();
            GrapeCity.DataVisualization.Options.ISelectionStyleOption unselectedDataPointStyle = legendSymbolView._getUnselectedStyle();
            GrapeCity.DataVisualization.Options.IDataPointStyleOption dataPointTemplateOption = _LegendUtility._getRelatedPointViewsStyle(legendSymbolView);
            GrapeCity.DataVisualization.Options.ISelectionStyleOption selectedDataPointTemplateStyle = _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView);
            GrapeCity.DataVisualization.Options.ISelectionStyleOption unselectedDataPointTemplateStyle = _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView);
            // Each option is merged with its counterpart taken from the related point views, and
            // the first argument of each pair is the one applied below.
            _DataPointStyleOptionExtension._mergeDataPointStyleOption(dataPointStyleOption, dataPointTemplateOption);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(selectedDataPointStyle, selectedDataPointTemplateStyle);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(unselectedDataPointStyle, unselectedDataPointTemplateStyle);
            _OptionUtility._applyDataPointStyleOption(symbolStyle, dataPointStyleOption);

            // When the plot area has a selection, a selected item gets the selected style. An
            // unselected item gets the unselected style only if it has at least one related model.
            // An item with zero related models keeps just the base option.
            if (context.hasSelectionInPlotArea)
            {
                if (legendSymbolView._legendItemView()._isSelected())
                {
                    _OptionUtility._applyDataPointStyleOption(symbolStyle, selectedDataPointStyle);
                }
                else if (legendSymbolView._legendItemView().relatedModels().Count > 0)
                {
                    _OptionUtility._applyDataPointStyleOption(symbolStyle, unselectedDataPointStyle);
                }
            }

            ILegendItemView legendItemView = legendSymbolView._legendItemView();
            // Filtered-out items get their dedicated symbol style last, after any selection
            // styling has been applied.
            if (legendItemView._data._filtered)
            {
                _StyleUtility._applyStyle(symbolStyle, legendItemView._filteredOutSymbolStyle);
            }

            return symbolStyle;
        }
    }
}
