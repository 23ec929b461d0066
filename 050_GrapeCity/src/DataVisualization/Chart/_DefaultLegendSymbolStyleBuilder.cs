/*
 * Builds the default style for a legend symbol, with one method serving both symbol-shaped and
 * general legend marks through the isSymbol flag. The symbol's own color builder supplies a color
 * that sets both fill and stroke. For background-color legends that colored style is returned as
 * is. Otherwise, the data point, selected and unselected options are merged with the styles of
 * related series point views. They are then applied in a fixed order: base options, then selection
 * state, then the filtered-out style, so later steps override earlier ones. The builder is reached
 * through a lazily created synchronized singleton.
 */
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Default <see cref="ILegendSymbolStyleBuilder"/> implementation.
    /// </summary>
    public class _DefaultLegendSymbolStyleBuilder : ILegendSymbolStyleBuilder
    {
        #region IOC

        /// <summary>
        /// Cached singleton returned by the accessor below; null until the first call.
        /// </summary>
        static ILegendSymbolStyleBuilder _instance = null;

        /// <summary>
        /// Create or obtain an instance of <see cref="_DefaultLegendSymbolStyleBuilder"/>.
        /// </summary>
        /// <returns>A new or existing instance of <see cref="_DefaultLegendSymbolStyleBuilder"/></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ILegendSymbolStyleBuilder _defaultLegendSymbolStyleBuilder()
        {
            // The Synchronized attribute serializes callers, so the null check and assignment
            // cannot race and create two instances.
            if(_instance == null)
            {
                _instance = new _DefaultLegendSymbolStyleBuilder();
            }
            return _instance;
        }

        #endregion //IOC

        #region interface implementations

        #region ILegendSymbolStyleBuilder implementations

        /// <inheritdoc/>
        public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol)
        {
            IStyle style = _StyleUtility._buildStyle();
            // Fill and stroke get the same color, so a filled marker and its outline match; a null
            // color leaves both unset.
            IColor color = legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);

            if (color != null)
            {
                style.fill = color;
                style.stroke = color;
            }

            // Background-color legends stop here with just the color, skipping option merging,
            // selection and filtered styling.
            if (_LegendUtility._isType(legendSymbolView._legendItemView()._legendView()._data(), LegendType.BackgroundColor))
            {
                return style;
            }

            var dataPointStyleOption = legendSymbolView._getDataPointStyleOption();
            var selectedStyle = legendSymbolView._getSelectedStyle();
            var unselectedStyle = legendSymbolView._getUnselectedStyle();

            //merge with style set through related series
            var seriesViewDataPointStyle = _LegendUtility._getRelatedPointViewsStyle(legendSymbolView);
            var seriesClassedViewSelectedStyle = _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView);
            var seriesClassedViewUnselectedStyle = _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView);

            // Merging happens before the isSymbol branch, so symbol and non-symbol marks see the
            // same combined options.
            _DataPointStyleOptionExtension._mergeDataPointStyleOption(dataPointStyleOption, seriesViewDataPointStyle);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(selectedStyle, seriesClassedViewSelectedStyle);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(unselectedStyle, seriesClassedViewUnselectedStyle);
      
            // isSymbol picks the symbol-specific apply routine. The same choice is repeated for
            // the selected and unselected overlays below, so all three layers use one routine.
            if(isSymbol)
            {
               _OptionUtility._applyDataPointSymbolStyleOption(style, dataPointStyleOption);
            }
            else
            {
                _OptionUtility._applyDataPointStyleOption(style, dataPointStyleOption);
            }

            // Runs only while the plot area has a selection. Selected items receive the selected
            // style, while unselected items with at least one related model receive the unselected
            // style. Items with zero related models are left untouched, so they do not look
            // dimmed.
            if (context.hasSelectionInPlotArea)
            {
                if(legendSymbolView._legendItemView()._isSelected())
                {
                    if (isSymbol)
                    {
                        _OptionUtility._applyDataPointSymbolStyleOption(style, selectedStyle);
                    }
                    else
                    {
                        _OptionUtility._applyDataPointStyleOption(style, selectedStyle);
                    }
                }
                else if (legendSymbolView._legendItemView().relatedModels().Count > 0)
                {
                    if (isSymbol)
                    {
                        _OptionUtility._applyDataPointSymbolStyleOption(style, unselectedStyle);
                    }
                    else
                    {
                        _OptionUtility._applyDataPointStyleOption(style, unselectedStyle);
                    }
                }
            }

            ILegendItemView legendItemView = legendSymbolView._legendItemView();

            // Applied after selection styling, so a filtered item's look takes priority whatever
            // its selection state.
            if (legendItemView._data._filtered)
            {
                _StyleUtility._applyStyle(style, legendItemView._filteredOutSymbolStyle);
            }

            return style;
        }

        #endregion //ILegendSymbolStyleBuilder implementations

        #endregion //interface implementations
    }
}
