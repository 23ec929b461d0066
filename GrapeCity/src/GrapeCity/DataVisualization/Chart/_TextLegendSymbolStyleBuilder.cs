/*
 * Builds the styles for legend symbols and their text by layering several sources in order. The
 * layers are the colour builder's colour, then the data point style combined with related point
 * views' styles, then selected or unselected styles when the plot area has a selection, and last
 * the filtered-out style for filtered items. _buildLegendSymbolStyle produces fill and stroke for
 * a symbol or text-shaped symbol, while _buildLegendSymbolTextStyle produces a text fill. Selected
 * and unselected text styles come from the dv config option, with the plot config option merged
 * over it. A single shared instance is handed out by the static accessor.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextLegendSymbolStyleBuilder : ILegendSymbolStyleBuilder, ITextLegendSymbolStyleBuilder
    {
        private static ITextLegendSymbolStyleBuilder _textLegendSymbolStyleBuilder_i;
        /// <summary>
        /// Synchronized makes this static method lock on the type, so concurrent first callers
        /// create only one instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ITextLegendSymbolStyleBuilder _textLegendSymbolStyleBuilder()
        {
            if (_textLegendSymbolStyleBuilder_i == null) {
                _textLegendSymbolStyleBuilder_i = new _TextLegendSymbolStyleBuilder();
            }
            return _textLegendSymbolStyleBuilder_i;
        }

        /// <summary>
        /// isSymbol picks between applying the point symbol style option (true) and copying text
        /// colour and opacity into fill and stroke (false). Later steps overwrite earlier ones, so
        /// the filtered-out style lands over selection styling, which lands over the related
        /// styles.
        /// </summary>
        public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol)
        {
            IStyle style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            var color = legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);
            if (color != null) {
                style.fill = color;
                style.stroke = color;
            }

            // Background-colour legends keep only the builder colour; no point, selection or
            // filter styling is applied to them.
            if (_LegendUtility._isType(legendSymbolView._legendItemView()._legendView()._data(), GrapeCity.DataVisualization.Options.LegendType.BackgroundColor)) {
                return style;
            }

            var dataPointStyleOption = legendSymbolView._getDataPointStyleOption();
            var selectedStyle = legendSymbolView._getSelectedStyle();
            var unselectedStyle = legendSymbolView._getUnselectedStyle();

            var selectionTextStyle = this._getSelectedTextStyle(legendSymbolView);
            var unselectedTextStyle = this._getUnselectedTextStyle(legendSymbolView);

            var relatedStyle = _LegendUtility._getRelatedPointViewsStyle(legendSymbolView);
            var relatedSelectedStyle = _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView);
            var relatedUnselectedStyle = _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView);

            // Related point views' styles are merged into the symbol's own data point, selected
            // and unselected options before any of them is applied.
            _DataPointStyleOptionExtension._mergeDataPointStyleOption(dataPointStyleOption, relatedStyle);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(selectedStyle, relatedSelectedStyle);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(unselectedStyle, relatedUnselectedStyle);

            if (isSymbol) {
                _OptionUtility._applyDataPointSymbolStyleOption(style, dataPointStyleOption);
            }
            else {
                // A text colour, when set, replaces the builder colour for both fill and stroke.
                // Opacity is checked separately, so either one can be missing without affecting
                // the other.
                var relatedTextStylePointViews = _LegendUtility._getRelatedPointViewsTextStyle(legendSymbolView);
                if (relatedTextStylePointViews != null && relatedTextStylePointViews.color != null) {
                    style.fill = new _CssColor(relatedTextStylePointViews.color);
                    style.stroke = new _CssColor(relatedTextStylePointViews.color);
                }

                if (relatedTextStylePointViews != null && relatedTextStylePointViews.opacity.HasValue) {
                    style.fillOpacity = relatedTextStylePointViews.opacity;
                    style.strokeOpacity = relatedTextStylePointViews.opacity;
                }
            }

            // Selection styling applies only when something in the plot area is selected. A
            // selected item gets the selected style; otherwise an item with related models gets
            // the unselected style; an item with no related models keeps its base style.
            if (context.hasSelectionInPlotArea) {
                if (legendSymbolView._legendItemView()._isSelected()) {
                    if (isSymbol) {
                        _OptionUtility._applyDataPointSymbolStyleOption(style, selectedStyle);
                    }
                    else {
                        var selectedColor = selectionTextStyle.color;
                        var selectedOpacity = selectionTextStyle.opacity;
                        if (selectedColor != null) {
                            style.fill = new _CssColor(selectedColor);
                            style.stroke = new _CssColor(selectedColor);
                        }

                        if (selectedOpacity.HasValue) {
                            style.fillOpacity = selectedOpacity;
                            style.strokeOpacity = selectedOpacity;
                        }
                    }
                }
                else if (legendSymbolView._legendItemView().relatedModels().Count > 0) {
                    if (isSymbol) {
                        _OptionUtility._applyDataPointSymbolStyleOption(style, unselectedStyle);
                    }
                    else {
                        var unselectedColor = unselectedTextStyle.color;
                        var unselectedOpacity = unselectedTextStyle.opacity;
                        if (unselectedColor != null) {
                            style.fill = new _CssColor(unselectedColor);
                            style.stroke = new _CssColor(unselectedColor);
                        }

                        if (unselectedOpacity.HasValue) {
                            style.fillOpacity = unselectedOpacity;
                            style.strokeOpacity = unselectedOpacity;
                        }
                    }
                }
            }

            var legendItemView = legendSymbolView._legendItemView();
            // Filtered items get the item view's filtered-out style applied last, so it is laid
            // over any selection colours.
            if (legendItemView._data._filtered) {
                _StyleUtility._applyStyle(style, legendItemView._filteredOutSymbolStyle);
            }

            return style;
        }

        /// <summary>
        /// Unlike the symbol style, this sets textFill, and it does not stop early for
        /// background-colour legends.
        /// </summary>
        public IStyle _buildLegendSymbolTextStyle(ILegendSymbolView legendSymbolView, IRenderContext context)
        {
            IStyle style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            var color = legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);
            if (color != null) {
                // Gradients have no single colour, so the first colour stop is used. For example,
                // stops red then blue give red text; an empty gradient leaves textFill unset.
                if (color is _CssColor) {
                    var color3 = color as _CssColor;
                    style.textFill = color3.color;
                }
                else if (color is _LinearGradientColor) {
                    if ((color as _LinearGradientColor).colorStops.Count > 0) {
                        style.textFill = (color as _LinearGradientColor).colorStops.get(0).color;
                    }
                }
                else if (color is _RadialGradientColor) {
                    if ((color as _RadialGradientColor).colorStops.Count > 0) {
                        style.textFill = (color as _RadialGradientColor).colorStops.get(0).color;
                    }
                }
            }

            var dataPointStyleOption = legendSymbolView._getDataPointStyleOption();
            var selectedStyle = legendSymbolView._getSelectedStyle();
            var unselectedStyle = legendSymbolView._getUnselectedStyle();

            var selectedTextStyle = this._getSelectedTextStyle(legendSymbolView);
            var unselectedTextStyle = this._getUnselectedTextStyle(legendSymbolView);

            var relatedStyle = _LegendUtility._getRelatedPointViewsTextStyle(legendSymbolView);
            // Here the data point style is applied without merging in related styles, and the
            // related views' text style is then layered on top of it.
            _OptionUtility._applyDataPointStyleOption(style, dataPointStyleOption);
            _OptionUtility._applyTextStyleOption(style, relatedStyle);

            if (context.hasSelectionInPlotArea) {
                if (legendSymbolView._legendItemView()._isSelected()) {
                    _OptionUtility._applyDataPointStyleOption(style, selectedStyle);
                    _OptionUtility._applyTextStyleOption(style, selectedTextStyle);
                }
                else if (legendSymbolView._legendItemView().relatedModels().Count > 0) {
                    _OptionUtility._applyDataPointStyleOption(style, unselectedStyle);
                    _OptionUtility._applyTextStyleOption(style, unselectedTextStyle);
                }
            }

            var legendItemView = legendSymbolView._legendItemView();
            if (legendItemView._data._filtered) {
                _StyleUtility._applyStyle(style, legendItemView._filteredOutSymbolStyle);
            }

            return style;
        }

        /// <summary>
        /// Starts from an empty internal text style, merges the dv config option's selected text
        /// style, then merges the plot config option's over it.
        /// </summary>
        private Options.ITextStyleOption _getSelectedTextStyle(ILegendSymbolView data)
        {
            var definition = data._legendItemView()._legendView()._data()._getDefinition()._plotDefinition;
            var textStyle = new Options._TextStyleOption(null, false);
            _TextStyleOptionExtension._mergeToInternalTextStyleOption(textStyle, definition._dvConfigOption.selectedTextStyle);
            _TextStyleOptionExtension._mergeToInternalTextStyleOption(textStyle, definition._plotConfigOption.selectedTextStyle);
            return textStyle;
        }

        /// <summary>
        /// Uses the same layering as _getSelectedTextStyle, reading each config option's unselected
        /// text style instead.
        /// </summary>
        private Options.ITextStyleOption _getUnselectedTextStyle(ILegendSymbolView data)
        {
            var definition = data._legendItemView()._legendView()._data()._getDefinition()._plotDefinition;
            var textStyle = new Options._TextStyleOption(null, false);
            _TextStyleOptionExtension._mergeToInternalTextStyleOption(textStyle, definition._dvConfigOption.unselectedTextStyle);
            _TextStyleOptionExtension._mergeToInternalTextStyleOption(textStyle, definition._plotConfigOption.unselectedTextStyle);
            return textStyle;
        }
    }
}
