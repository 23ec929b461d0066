/*
 * Builds the line-style variant of a legend symbol's style for Cartesian line charts, starting
 * from an empty style and layering on a stroke color, then the data point style merged with
 * related series styles, then any selection style, and finally the filtered-out style. The color
 * comes from the default legend color builder, but the related series view's color wins when one
 * exists. Only stroke is colored here, so the line sample carries the series color without a fill.
 * Instances come from a lazily created shared singleton; the symbol-style method is inherited from
 * the default builder.
 */
using GrapeCity.DataVisualization.Options;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Cartesian Line legend symbol <see cref="IStyle"/> builder.
    /// </summary>
    public class _CartesianLineLegendSymbolStyleBuilder : _DefaultLegendSymbolStyleBuilder, ICartesianLineLegendSymbolStyleBuilder
    {
        #region IOC

        /// <summary>
        /// Shared instance for this class, kept apart from the base class's own cached instance so
        /// each accessor hands out its own type.
        /// </summary>
        static ICartesianLineLegendSymbolStyleBuilder _instance = null;

        /// <summary>
        /// Create or obtain an instance of <see cref="_CartesianLineLegendSymbolStyleBuilder"/>.
        /// </summary>
        /// <returns>A new or existing instance of <see cref="_CartesianLineLegendSymbolStyleBuilder"/></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ICartesianLineLegendSymbolStyleBuilder _cartesianLineLegendSymbolStyleBuilder()
        {
            // Created on first call and reused afterwards; the Synchronized attribute locks the
            // static method, so concurrent first calls still create only one instance.
            if(_instance == null)
            {
                _instance = new _CartesianLineLegendSymbolStyleBuilder();
            }
            return _instance;
        }

        #endregion //IOC

        #region interface implementations

        #region ILegendSymbolStyleBuilder implementations

        /// <inheritdoc/>
        public IStyle _buildLegendSymbolLineStyle(ILegendSymbolView legendSymbolView, IRenderContext context)
        {
            IStyle style = _StyleUtility._buildStyle();

            // Uses the default color builder singleton rather than the symbol view's own color
            // builder, which the base method uses.
            IColor color = _DefaultLegendSymbolColorBuilder._defaultLegendSymbolColorBuilder()._buildLegendSymbolColor(legendSymbolView);
            
            var relatedSeriesViewColor = _LegendUtility._getRelatedSeriesViewColor(legendSymbolView);

            // A non-null related series view color replaces the default color, so the legend line
            // matches the plotted series line.
            if (relatedSeriesViewColor != null)
            {
                color = relatedSeriesViewColor;
            }

            // When neither source yields a color, stroke is left unset and any color can only come
            // from the style options applied below.
            if (color != null)
            {
                style.stroke = color;
            }

            var dataPointStyleOption = legendSymbolView._getDataPointStyleOption();
            var selectedStyle = legendSymbolView._getSelectedStyle();
            var unselectedStyle = legendSymbolView._getUnselectedStyle();

            //merge with style set through related series
            var seriesViewDataPointStyle = _LegendUtility._getRelatedPointViewsStyle(legendSymbolView);
            var seriesClassedViewSelectedStyle = _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView);
            var seriesClassedViewUnselectedStyle = _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView);

            // The three merges run before any apply call, so options set through the related
            // series are already in the objects passed to the apply steps.
            _DataPointStyleOptionExtension._mergeDataPointStyleOption(dataPointStyleOption, seriesViewDataPointStyle);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(selectedStyle, seriesClassedViewSelectedStyle);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(unselectedStyle, seriesClassedViewUnselectedStyle);

            _OptionUtility._applyDataPointStyleOption(style, dataPointStyleOption);

            // Selection styling only applies while something in the plot area is selected. A
            // selected item gets the selected style; an unselected item gets the unselected style
            // only if it has at least one related model, so items with no related models keep the
            // base style.
            if (context.hasSelectionInPlotArea)
            {
                if(legendSymbolView._legendItemView()._isSelected())
                {
                    _OptionUtility._applyDataPointStyleOption(style, selectedStyle);
                }
                else if (legendSymbolView._legendItemView().relatedModels().Count > 0)
                {
                    _OptionUtility._applyDataPointStyleOption(style, unselectedStyle);
                }
            }

            ILegendItemView legendItemView = legendSymbolView._legendItemView();

            // Applied last, so the filtered-out style overrides both the base and the selection
            // styling.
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
