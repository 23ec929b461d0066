/*
 * Builds the style for a legend symbol. It colors the symbol, then layers data point options
 * merged with those of related point views, then selection and filter adjustments. The isSymbol
 * flag decides, at every layer, whether options go through the symbol-specific apply method or the
 * general data point one. One shared instance is created lazily through a synchronized static
 * accessor, and the cartesian line builder derives from this class.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultLegendSymbolStyleBuilder : ILegendSymbolStyleBuilder
    {
        /// <summary>
        /// Holds the shared instance, created on the first accessor call and reused afterwards.
        /// </summary>
        private static ILegendSymbolStyleBuilder _defaultLegendSymbolStyleBuilder_lock_object = null;
        /// <summary>
        /// Synchronized serializes callers on the type, so the null check and creation cannot
        /// produce two instances under concurrent first calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static ILegendSymbolStyleBuilder _defaultLegendSymbolStyleBuilder()
        {
            if(_defaultLegendSymbolStyleBuilder_lock_object == null)
            {
                _defaultLegendSymbolStyleBuilder_lock_object = new _DefaultLegendSymbolStyleBuilder();

            }
            return _defaultLegendSymbolStyleBuilder_lock_object;
        }
        public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol)
        {
            IStyle symbolStyle = _StyleUtility._buildStyle();
            // Color comes from the view's own color builder and is set on both fill and stroke; if
            // it is null, both stay unset.
            IColor symbolColor = legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);

            if (symbolColor != null)
            {
                symbolStyle.fill = symbolColor;
                symbolStyle.stroke = symbolColor;
            }

            // Background-color legends return here with only the color. They skip point options,
            // selection styling and filtered-out styling.
            if (_LegendUtility._isType(legendSymbolView._legendItemView()._legendView()._data(), GrapeCity.DataVisualization.Options.LegendType.BackgroundColor))
            {
                return symbolStyle;
            }

            GrapeCity.DataVisualization.Options.IDataPointStyleOption dataPointStyleOption = legendSymbolView._getDataPointStyleOption();
            GrapeCity.DataVisualization.Options.ISelectionStyleOption selectedDataPointStyle = legendSymbolView._getSelectedStyle();
            GrapeCity.DataVisualization.Options.ISelectionStyleOption unselectedDataPointStyle = legendSymbolView._getUnselectedStyle();
            GrapeCity.DataVisualization.Options.IDataPointStyleOption dataPointTemplateOption = _LegendUtility._getRelatedPointViewsStyle(legendSymbolView);
            GrapeCity.DataVisualization.Options.ISelectionStyleOption selectedDataPointTemplateStyle = _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView);
            GrapeCity.DataVisualization.Options.ISelectionStyleOption unselectedDataPointTemplateStyle = _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView);
            // Each option is merged with the related point views' counterpart, and the first
            // argument of each pair is what gets applied afterwards.
            _DataPointStyleOptionExtension._mergeDataPointStyleOption(dataPointStyleOption, dataPointTemplateOption);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(selectedDataPointStyle, selectedDataPointTemplateStyle);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(unselectedDataPointStyle, unselectedDataPointTemplateStyle);

            // With isSymbol true, the symbol-specific apply method is used. The same choice
            // repeats for the selected and unselected layers, so every layer goes through one
            // path.
            if (isSymbol)
            {
                _OptionUtility._applyDataPointSymbolStyleOption(symbolStyle, dataPointStyleOption);
            }
            else
            {
                _OptionUtility._applyDataPointStyleOption(symbolStyle, dataPointStyleOption);
            }

            // Example: with a selection present, an item that is not selected and has zero related
            // models gets neither selection style and keeps only the base option.
            if (context.hasSelectionInPlotArea)
            {
                if (legendSymbolView._legendItemView()._isSelected())
                {
                    if (isSymbol)
                    {
                        _OptionUtility._applyDataPointSymbolStyleOption(symbolStyle, selectedDataPointStyle);
                    }
                    else
                    {
                        _OptionUtility._applyDataPointStyleOption(symbolStyle, selectedDataPointStyle);
                    }
                }

                else if (legendSymbolView._legendItemView().relatedModels().Count > 0)
                {
                    if (isSymbol)
                    {
                        _OptionUtility._applyDataPointSymbolStyleOption(symbolStyle, unselectedDataPointStyle);
                    }
                    else
                    {
                        _OptionUtility._applyDataPointStyleOption(symbolStyle, unselectedDataPointStyle);
                    }
                }
            }

            ILegendItemView legendItemView = legendSymbolView._legendItemView();
            // Filtered-out items receive their dedicated symbol style last, on top of all earlier
            // layers.
            if (legendItemView._data._filtered)
            {
                _StyleUtility._applyStyle(symbolStyle, legendItemView._filteredOutSymbolStyle);
            }

            return symbolStyle;
        }
    }
}
