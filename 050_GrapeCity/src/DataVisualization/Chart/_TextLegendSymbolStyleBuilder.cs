/*
 * Builds render styles for legend symbols and their text labels from layered chart options. Each
 * builder method starts from the colour given by the symbol view's colour builder. It then layers
 * in data point options and the related point views' options. Selection or unselection options
 * follow when the plot area has a selection. The filtered-out style comes last, when the legend
 * item is filtered. The static accessor hands out one shared instance, and the two private helpers
 * combine the dv-level and plot-level selected or unselected text styles.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    #region ClassDeclaration

    public class _TextLegendSymbolStyleBuilder : ILegendSymbolStyleBuilder, ITextLegendSymbolStyleBuilder
    {
        #region CommonMethods

        private static ITextLegendSymbolStyleBuilder _textLegendSymbolStyleBuilder_;

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first calls create only
        /// one instance. The `??` assignment keeps that first instance on every later call.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ITextLegendSymbolStyleBuilder _textLegendSymbolStyleBuilder()
        {
            return _textLegendSymbolStyleBuilder_ = _textLegendSymbolStyleBuilder_ ?? new _TextLegendSymbolStyleBuilder();
        }

        #endregion

        #region ClassMethodDeclareSplitter

        /// <summary>
        /// `isSymbol` chooses between applying the data point symbol option and colouring from the
        /// related text style. The area symbol passes false when it draws its square.
        /// </summary>
        public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol)
        {
            IColor color = legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);

            IStyle style = _StyleUtility._buildStyle(
                null,
                null,
                null
            );

            if (color != null)
            {
                style.fill = color;
                style.stroke = color;
            }
            // Background-colour legends stop here. They keep only the builder's colour as fill and
            // stroke, with no option or selection layers.
            if (_LegendUtility._isType(legendSymbolView._legendItemView()._legendView()._data(), LegendType.BackgroundColor))
            {
                return style;
            }

            var options = legendSymbolView._getDataPointStyleOption();
            var styleOption = legendSymbolView._getSelectedStyle();
            var unselectedStyleOption = legendSymbolView._getUnselectedStyle();
            var dataPointTextStyleOption = this._getSelectedTextStyleOption(legendSymbolView);
            var dataPointUnselectedTextStyleOption = this._getUnselectedTextStyleOption(legendSymbolView);
            var relatedViewOptions = _LegendUtility._getRelatedPointViewsStyle(legendSymbolView);
            var relatedViewSelectedStyleOption = _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView);
            var relatedViewUnselectedStyleOption = _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView);

            // The related views' options are merged into the objects returned by the symbol view's
            // getters before any are applied, so the later steps use the combined values.
            _DataPointStyleOptionExtension._mergeDataPointStyleOption(options, relatedViewOptions);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(styleOption, relatedViewSelectedStyleOption);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(unselectedStyleOption, relatedViewUnselectedStyleOption);

            if (isSymbol)
            {
                _OptionUtility._applyDataPointSymbolStyleOption(style, options);
            }
            else
            {
                var relatedTextStyleOption = _LegendUtility._getRelatedPointViewsTextStyle(legendSymbolView);
                // Text path: colour and opacity from the related text style each replace fill and
                // stroke only when present. A missing value keeps the builder's colour.
                if (relatedTextStyleOption != null && relatedTextStyleOption.color != null)
                {
                    style.fill = new _CssColor(relatedTextStyleOption.color);
                    style.stroke = new _CssColor(relatedTextStyleOption.color);
                }
                if (relatedTextStyleOption != null && relatedTextStyleOption.opacity.HasValue)
                {
                    style.fillOpacity = relatedTextStyleOption.opacity;
                    style.strokeOpacity = relatedTextStyleOption.opacity;
                }
            }

            // Selection layers are added only when something in the plot area is selected. With no
            // selection, the item keeps its normal style.
            if (context.hasSelectionInPlotArea)
            {
                // A selected item takes the selected layer. An unselected item gets the unselected
                // layer only when it has related models, so items with none keep their normal
                // look.
                if (legendSymbolView._legendItemView()._isSelected())
                {
                    if (isSymbol)
                    {
                        _OptionUtility._applyDataPointSymbolStyleOption(style, styleOption);
                    }
                    else
                    {
                        // Selected text colour and opacity come from the merged dv-level and
                        // plot-level `selectedTextStyle`, not from the symbol view's selected
                        // style.
                        var selectedColor = dataPointTextStyleOption.color;
                        var selectedOpacity = dataPointTextStyleOption.opacity;
                        if (selectedColor != null)
                        {
                            style.fill = new _CssColor(selectedColor);
                            style.stroke = new _CssColor(selectedColor);
                        }
                        if (selectedOpacity.HasValue)
                        {
                            style.fillOpacity = selectedOpacity;
                            style.strokeOpacity = selectedOpacity;
                        }
                    }
                }
                else if (legendSymbolView._legendItemView().relatedModels().Count > 0)
                {
                    if (isSymbol)
                    {
                        _OptionUtility._applyDataPointSymbolStyleOption(style, unselectedStyleOption);
                    }
                    else
                    {
                        var unselectedColor = dataPointUnselectedTextStyleOption.color;
                        var unselectedOpacity = dataPointUnselectedTextStyleOption.opacity;
                        if (unselectedColor != null)
                        {
                            style.fill = new _CssColor(unselectedColor);
                            style.stroke = new _CssColor(unselectedColor);
                        }
                        if (unselectedOpacity.HasValue)
                        {
                            style.fillOpacity = unselectedOpacity;
                            style.strokeOpacity = unselectedOpacity;
                        }
                    }
                }
            }

            var itemView = legendSymbolView._legendItemView();
            // The filtered-out style is applied last, so it is layered over every earlier step,
            // selection included.
            if (itemView._data._filtered)
            {
                _StyleUtility._applyStyle(style, itemView._filteredOutSymbolStyle);
            }

            return style;
        }
        /// <summary>
        /// Builds the style for the legend label. It is layered like the symbol style but sets
        /// `textFill` instead of fill and stroke, and it has no background-colour early return.
        /// </summary>
        public IStyle _buildLegendSymbolTextStyle(ILegendSymbolView legendSymbolView, IRenderContext context)
        {
            IColor color = legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);

            var style = _StyleUtility._buildStyle(
                null,
                null,
                null
            );

            // Gradient colours have no single CSS value, so the first colour stop is used. An
            // empty gradient or any other colour type leaves `textFill` unset.
            if (color is _CssColor)
            {
                style.textFill = (color as _CssColor).color;
            }
            else if (color is _LinearGradientColor && (color as _LinearGradientColor).colorStops.Count > 0)
            {
                style.textFill = (color as _LinearGradientColor).colorStops.get(0).color;
            }
            else if (color is _RadialGradientColor && (color as _RadialGradientColor).colorStops.Count > 0)
            {
                style.textFill = (color as _RadialGradientColor).colorStops.get(0).color;
            }

            var options = legendSymbolView._getDataPointStyleOption();
            var styleOption = legendSymbolView._getSelectedStyle();
            var unselectedStyleOption = legendSymbolView._getUnselectedStyle();
            var dataPointTextStyleOption = this._getSelectedTextStyleOption(legendSymbolView);
            var dataPointUnselectedTextStyleOption = this._getUnselectedTextStyleOption(legendSymbolView);
            var relatedViewOptions = _LegendUtility._getRelatedPointViewsTextStyle(legendSymbolView);

            // Data point options go on first, and the related views' text style is applied over
            // them.
            _OptionUtility._applyDataPointStyleOption(style, options);
            _OptionUtility._applyTextStyleOption(style, relatedViewOptions);

            if (context.hasSelectionInPlotArea)
            {
                if (legendSymbolView._legendItemView()._isSelected())
                {
                    _OptionUtility._applyDataPointStyleOption(style, styleOption);
                    _OptionUtility._applyTextStyleOption(style, dataPointTextStyleOption);
                }
                else if (legendSymbolView._legendItemView().relatedModels().Count > 0)
                {
                    _OptionUtility._applyDataPointStyleOption(style, unselectedStyleOption);
                    _OptionUtility._applyTextStyleOption(style, dataPointUnselectedTextStyleOption);
                }
            }

            var itemView = legendSymbolView._legendItemView();
            if (itemView._data._filtered)
            {
                _StyleUtility._applyStyle(style, itemView._filteredOutSymbolStyle);
            }

            return style;
        }
        /// <summary>
        /// Starts from an empty text style and merges the dv-level `selectedTextStyle` into it,
        /// then the plot-level one, so the plot-level settings are merged last.
        /// </summary>
        private ITextStyleOption _getSelectedTextStyleOption(ILegendSymbolView legendSymbolView)
        {
            var definition = legendSymbolView._legendItemView()._legendView()._data()._getDefinition();
            var plotDefinition = definition._plotDefinition;

            var result = new _TextStyleOption();
            result._mergeToInternalTextStyleOption(plotDefinition._dvConfigOption.selectedTextStyle);
            result._mergeToInternalTextStyleOption(plotDefinition._plotConfigOption.selectedTextStyle);
            return result;
        }
        /// <summary>
        /// Uses the same layering as the selected variant, but with `unselectedTextStyle`.
        /// </summary>
        private ITextStyleOption _getUnselectedTextStyleOption(ILegendSymbolView legendSymbolView)
        {
            var definition = legendSymbolView._legendItemView()._legendView()._data()._getDefinition();
            var plotDefinition = definition._plotDefinition;

            var result = new _TextStyleOption();
            result._mergeToInternalTextStyleOption(plotDefinition._dvConfigOption.unselectedTextStyle);
            result._mergeToInternalTextStyleOption(plotDefinition._plotConfigOption.unselectedTextStyle);
            return result;
        }


        #endregion
    }

    #endregion
}
