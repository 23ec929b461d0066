/*
 * Assigns default colors to cartesian series and builds the color and style for cartesian legend
 * symbols. The color applier walks the group views of each cartesian plot view. It colors each
 * series that has points, no color of its own and no gradient scale, and series that share an
 * identity string share a color. The style builder starts from the color given by the symbol
 * view's color builder. It then layers the merged data point style, any selection style, the
 * filtered-out style and, when not drawing a symbol, an alternate style for inverted ranges. The
 * color builder chooses a legend color by precedence, and both builders are lazily created single
 * instances.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianSeriesColorApplier
    {
        /// <summary>
        /// Maps a series identity string to its assigned color. It lives as long as the applier, so
        /// repeated _apply calls on one instance reuse colors across groups and plot views.
        /// </summary>
        private readonly _Map<string, IColor> colorsByIdentity;
        private readonly IColorIterator colorIterator;
        public _CartesianSeriesColorApplier(IColorIterator colorIterator)
        {
            colorsByIdentity = new _Map<string, IColor>();
            this.colorIterator = colorIterator;
        }

        /// <summary>
        /// Plot views that are not cartesian are skipped. Each cartesian one calls ApplyGroupColors
        /// for its group views with a null context, which ApplyGroupColors does not read.
        /// </summary>
        public void _apply(List<IPlotView> relatedPlotViews)
        {
            foreach (var plotView in relatedPlotViews)
            {
                if (!(plotView is ICartesianPlotView))
                {
                    continue;
                }

                (plotView as ICartesianPlotView)._traverseCartesianGroupView<ITraverseContext>(this.ApplyGroupColors, null);
            }
        }

        /// <summary>
        /// Each call advances the shared iterator, so it is only called when an identity has no
        /// cached color yet.
        /// </summary>
        private IColor NextColor()
        {
            return this.colorIterator._next(true);
        }

        /// <summary>
        /// Example: series A, B and C where A and C share an identity. A draws color 1, B draws
        /// color 2, and C reuses color 1 from the cache, so the iterator advances only twice.
        /// </summary>
        private void ApplyGroupColors(ICartesianGroupView groupView, ITraverseContext context)
        {
            string identity = default;
            IColor color = default;
            foreach (var seriesView in groupView._getCartesianSeriesViews())
            {
                // A series with no points gets no color and does not consume one from the
                // iterator.
                if (seriesView._getCartesianSeriesDataModel()._points().Count == 0)
                {
                    continue;
                }

                // An explicit color is kept and is not cached, so a later series with the same
                // identity still draws a fresh color.
                if (seriesView.color != null)
                {
                    continue;
                }

                // A series colored by a gradient scale is left alone.
                if (seriesView._getCartesianSeriesDataModel()._getGradientColorScale() != null)
                {
                    continue;
                }

                identity = seriesView._getIdentityContent();
                color = colorsByIdentity._get(identity);
                if (color == null)
                {
                    color = this.NextColor();
                    colorsByIdentity._set(identity, color);
                }

                seriesView.color = color;
            }
        }
    }

    public class _CartesianAreaLegendSymbolStyleBuilder : ILegendSymbolStyleBuilder
    {
        /// <summary>
        /// Lazy single instance. Synchronized on a static method locks the type, so concurrent
        /// first calls create only one builder.
        /// </summary>
        private static _CartesianAreaLegendSymbolStyleBuilder instance;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _CartesianAreaLegendSymbolStyleBuilder _cartesianAreaLegendSymbolStyleBuilder()
        {
            if (instance == null)
            {
                instance = new _CartesianAreaLegendSymbolStyleBuilder();
            }

            return instance;
        }

        /// <summary>
        /// Returns the plot's altStyle only when no related cartesian range point has previous
        /// &lt;= value; any such point makes it return null. Missing values count as 0: previous 5
        /// with value null gives 5 &gt; 0, which is inverted; previous 2 with value 7 is not
        /// inverted and yields null. If no related point is a cartesian range point, nothing
        /// rejects and altStyle is returned.
        /// </summary>
        private GrapeCity.DataVisualization.Options.IDataPointStyleOption GetInvertedRangeAltStyle(ILegendSymbolView legendSymbolView)
        {
            IItemizedLegendItemDataModel itemData = default;
            List<IPointView> pointViews = default;
            List<IPointView>.Enumerator enumerator = default;
            IPointView pointView = default;
            ICartesianPointView cartesianPointView = default;
            INumberStackValue displayValue = default;
            var altStyle = legendSymbolView._legendItemView()._legendView()._data()._getDefinition()._plotDefinition._plotConfigOption.altStyle;
            if (altStyle == null)
            {
                return null;
            }

            itemData = legendSymbolView._legendItemView()._data;
            if (!(itemData is _ItemizedPointLegendItemDataModel))
            {
                return null;
            }

            pointViews = (itemData as _ItemizedPointLegendItemDataModel)._getRelatedPointViews(legendSymbolView._legendItemView()._legendView()._getPlotAreaView());
            // An empty related list yields null, not altStyle.
            if (pointViews.Count == 0)
            {
                return null;
            }

            enumerator = pointViews.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    pointView = enumerator.Current;
                    if (!(pointView is ICartesianPointView))
                    {
                        continue;
                    }

                    cartesianPointView = pointView as ICartesianPointView;
                    if (!cartesianPointView._isRangePointView())
                    {
                        continue;
                    }

                    displayValue = cartesianPointView._getDisplayValue();
                    var previous = displayValue.previous.HasValue ? displayValue.previous.Value : 0d;
                    var value = displayValue.value.HasValue ? displayValue.value.Value : 0d;
                    // Equal ends count as not inverted.
                    if (previous <= value)
                    {
                        return null;
                    }
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return altStyle;
        }

        /// <summary>
        /// Each apply call can override what earlier ones set, so the order below decides
        /// precedence: color, then data point style, then selection, then filtered-out style, then
        /// the inverted-range style.
        /// </summary>
        public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol)
        {
            var style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            var color = legendSymbolView._colorBuilder._buildLegendSymbolColor(legendSymbolView);
            if (color != null)
            {
                style.fill = color;
                style.stroke = color;
            }

            // Background-color legends use only the fill and stroke color, with no data point or
            // selection styling.
            if (_LegendUtility._isType(legendSymbolView._legendItemView()._legendView()._data(), GrapeCity.DataVisualization.Options.LegendType.BackgroundColor))
            {
                return style;
            }

            var dataPointStyle = legendSymbolView._getDataPointStyleOption();
            var selectedStyle = legendSymbolView._getSelectedStyle();
            var unselectedStyle = legendSymbolView._getUnselectedStyle();
            var relatedStyle = _LegendUtility._getRelatedPointViewsStyle(legendSymbolView);
            var relatedSelectedStyle = _LegendUtility._getRelatedPointViewsSelectedStyle(legendSymbolView);
            var relatedUnselectedStyle = _LegendUtility._getRelatedPointViewsUnselectedStyle(legendSymbolView);
            // Styles from related point views are merged into the symbol's own options before any
            // of them are applied.
            _DataPointStyleOptionExtension._mergeDataPointStyleOption(dataPointStyle, relatedStyle);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(selectedStyle, relatedSelectedStyle);
            _DataPointStyleOptionExtension._mergeSelectionStyleOption(unselectedStyle, relatedUnselectedStyle);
            if (isSymbol)
            {
                _OptionUtility._applyDataPointSymbolStyleOption(style, dataPointStyle);
            }
            else
            {
                _OptionUtility._applyDataPointStyleOption(style, dataPointStyle);
            }

            // Selection styling applies only while something in the plot area is selected. A
            // selected item gets selectedStyle, an unselected item with related models gets
            // unselectedStyle, and an item with no related models keeps its base style.
            if (context.hasSelectionInPlotArea)
            {
                if (legendSymbolView._legendItemView()._isSelected())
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

            var legendItemView = legendSymbolView._legendItemView();
            // This comes after the selection styling, so the filtered-out look takes precedence
            // over it.
            if (legendItemView._data._filtered)
            {
                _StyleUtility._applyStyle(style, legendItemView._filteredOutSymbolStyle);
            }

            if (!isSymbol)
            {
                // The result may be null when the range is not inverted, and it is passed on as it
                // is.
                _OptionUtility._applyDataPointStyleOption(style, this.GetInvertedRangeAltStyle(legendSymbolView));
            }

            return style;
        }
    }

    public class _CartesianLegendSymbolColorBuilder : ILegendSymbolColorBuilder
    {
        private static ILegendSymbolColorBuilder instance;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static ILegendSymbolColorBuilder _cartesianLegendSymbolColorBuilder()
        {
            if (instance == null)
            {
                instance = new _CartesianLegendSymbolColorBuilder();
            }

            return instance;
        }

        /// <summary>
        /// Later assignments overwrite earlier ones, so precedence is the legend icon color, then
        /// the item's own color, then the shared symbol color, then the default. The shared color
        /// is considered only for a legend that is of Shape type but not Color type, and only when
        /// every symbol has one.
        /// </summary>
        public IColor _buildLegendSymbolColor(ILegendSymbolView legendSymbolView)
        {
            var cartesianSymbolView = legendSymbolView as ICartesianLegendSymbolView;
            var legendItemView = legendSymbolView._legendItemView();
            IColor color = null;
            if (_LegendUtility._isType(legendItemView._data._legend, GrapeCity.DataVisualization.Options.LegendType.Shape)
                && !_LegendUtility._isType(legendItemView._data._legend, GrapeCity.DataVisualization.Options.LegendType.Color)
                && this.AllSymbolsHaveSameColor(legendItemView))
            {
                // This relies on the symbol view being a cartesian symbol view, because the
                // as-cast above yields null otherwise.
                color = cartesianSymbolView._sameColor();
            }

            if (legendItemView._data._color() != null)
            {
                color = legendItemView._data._color();
            }

            if (legendItemView._legendView()._iconColor() != null)
            {
                color = legendItemView._legendView()._iconColor();
            }

            if (color != null)
            {
                return color;
            }

            return _CssColor._defaultStyleColor();
        }

        /// <summary>
        /// Returns false for a legend that is not itemized. Otherwise it maps each item to its
        /// cartesian symbol and returns true only if no symbol reports a null shared color.
        /// </summary>
        private bool AllSymbolsHaveSameColor(ILegendItemView legendItemView)
        {
            var legend = legendItemView._data._legend;
            if (!(legend is IItemizedLegendDataModel))
            {
                return false;
            }

            return !ArrayExtension.some<ICartesianLegendSymbolView>(
                ArrayExtension.map<ICartesianLegendSymbolView, _ItemizedLegendItemDataModel>(
                    (legend as IItemizedLegendDataModel)._items(),
                    item => item._getSymbol() as ICartesianLegendSymbolView),
                symbol => symbol._sameColor() == null);
        }
    }
}
