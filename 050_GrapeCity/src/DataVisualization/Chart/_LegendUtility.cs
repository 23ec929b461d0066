/*
 * Static helpers for chart legends. They merge legend layout options and map a legend type to its
 * internal kind. For a legend symbol they find the color or style shared by every point view
 * related to its legend item, and return null when those views disagree or none exist. They also
 * recompute each itemized legend item's selected flag from the series and data points it relates
 * to. Each "related" lookup walks from the symbol to its legend item view, then to that item's
 * data, legend view and plot area view, and asks the item data for the point views. The private
 * _isEqual overloads do the comparing.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Text.Json;
    using Options;
    using System.Linq.Expressions;
    using GrapeCity.DataVisualization.TypeScript;

    public class _LegendUtility
    {

        /// <summary>
        /// Starts from fixed defaults (left horizontal alignment, top vertical alignment, vertical
        /// orientation, zero padding on all four sides) and applies the options in argument order.
        /// A later non-null value overwrites an earlier one. Only left, top, the two group
        /// alignments, orientation and padding are merged; any other property of the inputs is
        /// ignored. For example, [a{left=10}, b{left=20, groupHAlign=Right}] yields left 20, Right,
        /// Top, Vertical and zero padding. An empty list returns the defaults unchanged.
        /// </summary>
        public static ILegendsOption _mergeOptions(params ILegendsOption[] list)
        {
            ILegendsOption result = new _LegendOption(default, false);

            // These defaults are what a caller gets for any property that no option in the list
            // sets.
            result.groupHAlign = HAlign.Left;
            result.groupVAlign = VAlign.Top;
            result.groupOrientation = Orientation.Vertical;
            result.groupPadding = _PaddingUtility._buildPadding(
                (double?)0, (double?)0, (double?)0, (double?)0);

            // Order matters: because there is no merging inside a property, a non-null
            // groupPadding in a later option replaces the whole padding from earlier ones.
            for (int i = 0; i < list.Length; i++)
            {
                ILegendsOption option = list[i];

                if (option.left != null)
                    result.left = option.left;

                if (option.groupHAlign != null)
                    result.groupHAlign = option.groupHAlign;

                if (option.groupVAlign != null)
                    result.groupVAlign = option.groupVAlign;

                if (option.top != null)
                    result.top = option.top;

                if (option.groupOrientation != null)
                    result.groupOrientation = option.groupOrientation;

                if (option.groupPadding != null)
                    result.groupPadding = option.groupPadding;
            }
            return result;
        }

        /// <summary>
        /// One-to-one translation of the six handled legend types; several names differ between the
        /// enums, e.g. Overlay becomes OverlayColor and Size becomes PlotSize. Any other value
        /// throws a RuntimeError with UnexpectedValue rather than falling back to a default kind.
        /// </summary>
        public static _LegendKind _typeToKind(LegendType legendType)
        {
            switch (legendType)
            {
                case LegendType.PlotColor:
                    return _LegendKind.PlotColor;
                case LegendType.Overlay:
                    return _LegendKind.OverlayColor;
                case LegendType.BackgroundColor:
                    return _LegendKind.BackgroundColor;
                case LegendType.Lightness:
                    return _LegendKind.Lightness;
                case LegendType.Size:
                    return _LegendKind.PlotSize;
                case LegendType.Shape:
                    return _LegendKind.PlotShape;
                default:
                    throw new RuntimeError(ErrorCode.UnexpectedValue);
            }

        }

        /// <summary>
        /// Returns the one color shared by the series that own the symbol's related point views.
        /// The result is null if the item data is not point-itemized, if there are no related
        /// points, if any point's parent does not expose ISeriesModel, or if two series colors
        /// differ. Example: parents colored red, red, blue return null at the third point.
        /// </summary>
        public static IColor _getRelatedSeriesViewColor(ILegendSymbolView symbol)
        {
            IItemizedLegendItemDataModel legendData = symbol._legendItemView()._data;

            IColor color = null;

            if (legendData is IItemizedPointLegendItemDataModel)
            {
                foreach (IPointView pointView in ((IItemizedPointLegendItemDataModel)legendData)._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView()))
                {
                    // queryInterface is asked by interface name; a parent without a series model
                    // aborts the whole lookup instead of being skipped.
                    ISeriesModel seriesModel = pointView.parent.queryInterface("ISeriesModel") as ISeriesModel;
                    if (seriesModel == null)
                    {
                        return null;

                    }

                    // Comparison starts only once a color is held, so the first point is never
                    // compared. A null series color also leaves color null, which means the next
                    // point is taken without comparison.
                    if (color != null && !_LegendUtility._isEqual(color, seriesModel.color))
                    {
                        return null;

                    }

                    color = seriesModel.color;

                }

            }

            return color;

        }

        /// <summary>
        /// Applies only when the item's legend is a data-point itemized legend; otherwise it
        /// returns null. The item data is cast to the concrete _ItemizedPointLegendItemDataModel.
        /// Every related point's series view must report the same detail key and an equal series
        /// style, and the first one's style is returned. The result is null if a parent is not a
        /// series view, a series has no detail value, or any key or style differs.
        /// </summary>
        public static ISeriesStyleOption _getRelativedSeriesViewStyle(ILegendSymbolView symbol)
        {
            if (symbol._legendItemView()._data._legend is IDataPointItemizedLegendDataModel)
            {
                _ItemizedPointLegendItemDataModel legendData = symbol._legendItemView()._data as _ItemizedPointLegendItemDataModel;

                ISeriesStyleOption style = null;
                DataValueType detailValue = null;

                // A separate first flag is used instead of testing style for null, because the
                // first series style may itself be null. The null-aware _isEqual overload then
                // still compares the later styles against it.
                bool first = true;

                foreach (IPointView pointView in legendData._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView()))
                {
                    ISeriesView seriesView = pointView.parent.queryInterface("ISeriesView") as ISeriesView;
                    if (seriesView == null)
                    {
                        return null;
                    }

                    IDetailValue pointDetailValue = seriesView._getDetailValue();
                    if (pointDetailValue == null)
                    {
                        return null;
                    }

                    if (first)
                    {
                        style = seriesView._getSeriesStyle();
                        detailValue = pointDetailValue._key();
                        first = false;
                    }
                    else if (detailValue != pointDetailValue._key() || !_LegendUtility._isEqual(style, seriesView._getSeriesStyle()))
                    {
                        return null;
                    }

                }

                // With no related point views, the loop never runs and the initial null style is
                // returned.
                return style;

            }

            return null;
        }

        /// <summary>
        /// Same walk as _getRelatedSeriesViewColor, but compares each point view's own color
        /// instead of its series color. The result is null on the first mismatch, and also for
        /// non-point item data or an empty set of related points.
        /// </summary>
        public static IColor _getRelatedPointViewsColor(ILegendSymbolView symbol)
        {
            IItemizedLegendItemDataModel legendData = symbol._legendItemView()._data;

            IColor color = null;

            if (legendData is IItemizedPointLegendItemDataModel)
            {
                foreach (IPointView pointView in ((IItemizedPointLegendItemDataModel)legendData)._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView()))
                {
                    if (color != null && !_LegendUtility._isEqual(color, pointView._getPointColor()))
                    {
                        return null;

                    }

                    color = pointView._getPointColor();

                }

            }

            return color;

        }

        /// <summary>
        /// Uses the first related point view's style as the baseline and compares every later one
        /// with it. Any difference, an empty set of related points, or item data that is not
        /// point-itemized yields null.
        /// </summary>
        public static IDataPointStyleOption _getRelatedPointViewsStyle(ILegendSymbolView symbol)
        {
            {
                IItemizedLegendItemDataModel legendData = symbol._legendItemView()._data;

                IDataPointStyleOption style = null;

                if (legendData is IItemizedPointLegendItemDataModel)
                {
                    var relatedPointViews = ((IItemizedPointLegendItemDataModel)legendData)._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView());
                    // The explicit Count check is what makes an empty set of related points return
                    // null rather than an unset style.
                    if (relatedPointViews.Count > 0)
                    {
                        style = relatedPointViews.@get(0).style;

                        for (int i = 1; i < relatedPointViews.Count; i++)
                        {
                            if (!_LegendUtility._isEqual(style, relatedPointViews.@get(i).style))
                            {
                                return null;

                            }
                        }
                    }
                    else
                    {
                        return null;

                    }
                    return style;

                }
                return null;

            }

        }

        /// <summary>
        /// Same baseline-and-compare scheme as _getRelatedPointViewsStyle, applied to each point
        /// view's selectedStyle through the selection-style _isEqual overload, which also checks
        /// adorners.
        /// </summary>
        public static ISelectionStyleOption _getRelatedPointViewsSelectedStyle(ILegendSymbolView symbol)
        {
            {
                IItemizedLegendItemDataModel legendData = symbol._legendItemView()._data;

                ISelectionStyleOption style = null;

                if (legendData is IItemizedPointLegendItemDataModel)
                {
                    var relatedPointViews = ((IItemizedPointLegendItemDataModel)legendData)._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView());
                    if (relatedPointViews.Count > 0)
                    {
                        style = relatedPointViews.@get(0).selectedStyle;

                        for (int i = 1; i < relatedPointViews.Count; i++)
                        {
                            if (!_LegendUtility._isEqual(style, relatedPointViews.@get(i).selectedStyle))
                            {
                                return null;

                            }
                        }
                    }
                    else
                    {
                        return null;

                    }
                    return style;

                }
                return null;

            }

        }

        /// <summary>
        /// Mirrors the selected-style lookup, but reads unselectedStyle from each related point
        /// view.
        /// </summary>
        public static ISelectionStyleOption _getRelatedPointViewsUnselectedStyle(ILegendSymbolView symbol)
        {
            {
                IItemizedLegendItemDataModel legendData = symbol._legendItemView()._data;

                ISelectionStyleOption style = null;

                if (legendData is IItemizedPointLegendItemDataModel)
                {
                    var relatedPointViews = ((IItemizedPointLegendItemDataModel)legendData)._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView());
                    if (relatedPointViews.Count > 0)
                    {
                        style = relatedPointViews.@get(0).unselectedStyle;

                        for (int i = 1; i < relatedPointViews.Count; i++)
                        {
                            if (!_LegendUtility._isEqual(style, relatedPointViews.@get(i).unselectedStyle))
                            {
                                return null;

                            }
                        }
                    }
                    else
                    {
                        return null;

                    }
                    return style;

                }
                return null;

            }

        }

        /// <summary>
        /// Reads the text style from each related point view's text element and returns it only
        /// when all of them match under the text-style _isEqual overload.
        /// </summary>
        public static ITextStyleOption _getRelatedPointViewsTextStyle(ILegendSymbolView symbol)
        {
            {
                IItemizedLegendItemDataModel legendData = symbol._legendItemView()._data;

                ITextStyleOption style = null;

                if (legendData is IItemizedPointLegendItemDataModel)
                {
                    var relatedPointViews = ((IItemizedPointLegendItemDataModel)legendData)._getRelatedPointViews(symbol._legendItemView()._legendView()._getPlotAreaView());
                    if (relatedPointViews.Count > 0)
                    {
                        style = relatedPointViews.@get(0).text.textStyle;

                        for (int i = 1; i < relatedPointViews.Count; i++)
                        {
                            if (!_LegendUtility._isEqual(style, relatedPointViews.@get(i).text.textStyle))
                            {
                                return null;

                            }
                        }
                    }
                    else
                    {
                        return null;

                    }
                    return style;

                }
                return null;

            }

        }

        /// <summary>
        /// Two nulls are equal and a single null is unequal. Otherwise numeric, string and
        /// enum-like fields, including the symbols field, are compared with ==. Colors go through
        /// the shared color comparer, and strokeWidth goes through its extension method. All
        /// sixteen checks must hold.
        /// </summary>
        private static Boolean _isEqual(ISeriesStyleOption left, ISeriesStyleOption right)
        {
            if (left == null && right == null)
            {
                return true;

            }

            if (left == null || right == null)
            {
                return false;

            }

            return left.symbolSize == right.symbolSize
                && left.symbols == right.symbols
                && left.symbolShape == right.symbolShape
                && left.symbolStrokeDasharray == right.symbolStrokeDasharray
                && left.symbolStrokeOpacity == right.symbolStrokeOpacity
                && left.symbolStrokeWidth == right.symbolStrokeWidth
                && left.symbolOpacity == right.symbolOpacity
                && _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(left.symbolFill, right.symbolFill)
                && _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(left.symbolStroke, right.symbolStroke)
                && _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(left.backgroundColor, right.backgroundColor)
                && left.strokeDasharray == right.strokeDasharray
                && _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(left.stroke, right.stroke)
                && _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(left.fill, right.fill)
                && _StrokeWidthOptionExtension._equalsStrokeWidthOption(left.strokeWidth, right.strokeWidth)
                && left.strokeOpacity == right.strokeOpacity
                && left.opacity == right.opacity;

        }

        /// <summary>
        /// Compares the data point style field by field through the shared number, string, color
        /// and stroke-width comparer singletons. There is no symbols field, unlike the series-style
        /// overload.
        /// </summary>
        private static bool _isEqual(IDataPointStyleOption left, IDataPointStyleOption right)
        {
            return
            _NumberEqualityComparer._numberEqualityComparer._equalsWith(left.symbolSize, right.symbolSize) &&
            _StringEqualityComparer._stringEqualityComparer._equalsWith(left.symbolStrokeDasharray, right.symbolStrokeDasharray) &&
            _NumberEqualityComparer._numberEqualityComparer._equalsWith(left.symbolStrokeOpacity, right.symbolStrokeOpacity) &&
            _NumberEqualityComparer._numberEqualityComparer._equalsWith(left.symbolStrokeWidth, right.symbolStrokeWidth) &&
            _NumberEqualityComparer._numberEqualityComparer._equalsWith(left.symbolOpacity, right.symbolOpacity) &&
            _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(left.symbolFill, right.symbolFill) &&
            _StringEqualityComparer._stringEqualityComparer._equalsWith(left.symbolShape, right.symbolShape) &&
            _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(left.symbolStroke, right.symbolStroke) &&
            _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(left.backgroundColor, right.backgroundColor) &&
            _StringEqualityComparer._stringEqualityComparer._equalsWith(left.strokeDasharray, right.strokeDasharray) &&
            _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(left.stroke, right.stroke) &&
            _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(left.fill, right.fill) &&
            _StrokeWidthOptionEqualityComparer._strokeWidthOptionEqualityComparer._equalsWith(left.strokeWidth, right.strokeWidth) &&
            _NumberEqualityComparer._numberEqualityComparer._equalsWith(left.strokeOpacity, right.strokeOpacity) &&
            _NumberEqualityComparer._numberEqualityComparer._equalsWith(left.opacity, right.opacity);

        }

        private static bool _isEqual(ISelectionStyleOption left, ISelectionStyleOption right)
        {
            // Adorners are compared with == first. The same objects are then compared as data
            // point styles, so a selection style is equal only if both its adorners and its data
            // point fields match.
            return left.adorners == right.adorners && _LegendUtility._isEqual(left as IDataPointStyleOption, right as IDataPointStyleOption);

        }

        /// <summary>
        /// Overflow, writing mode, alignment and font style are compared with ==. Font weight,
        /// size, family and color are compared as strings through the string comparer, opacity
        /// through the number comparer, and text decoration through its own comparer.
        /// </summary>
        private static Boolean _isEqual(ITextStyleOption left, ITextStyleOption right)
        {
            return left.overflow == right.overflow && left.writingMode == right.writingMode
                && left.alignment == right.alignment && left.fontStyle == right.fontStyle
                && _StringEqualityComparer._stringEqualityComparer._equalsWith(left.fontWeight, right.fontWeight)
                && _TextDecorationOptionEqualityComparer._textDecorationOptionEqualityComparer._equalsWith(left.textDecoration, right.textDecoration)
                && _StringEqualityComparer._stringEqualityComparer._equalsWith(left.fontSize, right.fontSize)
                && _StringEqualityComparer._stringEqualityComparer._equalsWith(left.fontFamily, right.fontFamily)
                && _NumberEqualityComparer._numberEqualityComparer._equalsWith(left.opacity, right.opacity)
                && _StringEqualityComparer._stringEqualityComparer._equalsWith(left.color, right.color);

        }

        /// <summary>
        /// Null-aware wrapper so callers can compare colors that may be missing; both-null counts
        /// as equal before equalsWith is reached.
        /// </summary>
        private static Boolean _isEqual(IColor left, IColor right)
        {
            if (left == null && right == null)
            {
                return true;

            }

            if (left == null || right == null)
            {
                return false;

            }

            return left.equalsWith(right);

        }

        /// <summary>
        /// Sets each itemized legend item's selected flag to true only when every related series or
        /// data point model is selected. Legends that are not itemized are left untouched. Related
        /// models of any other type are ignored.
        /// </summary>
        public static void _updateLegendItemSelectedState(IPlotAreaModel plotArea)
        {


            foreach (ILegendModel legend in plotArea.legends)
            {
                if (legend is IItemizedLegendModel)
                {
                    foreach (ILegendItemModel legendItem in (legend as IItemizedLegendModel).items)
                    {
                        // Tri-state accumulator: null means no series or data point has been seen
                        // yet, and the first one seen sets the starting value.
                        bool? anyDataPointSelected = default(bool?);

                        foreach (IViewModel relatedItem in legendItem.relatedModels())
                        {
                            if (relatedItem.type == ElementType.Series)
                            {
                                ISeriesModel seriesModel = relatedItem as ISeriesModel;

                                if (anyDataPointSelected == null)
                                {
                                    anyDataPointSelected = seriesModel.selected;
                                }
                                else if (anyDataPointSelected == true && !seriesModel.selected)
                                {
                                    anyDataPointSelected = false;
                                }

                            }
                            else if (relatedItem.type == ElementType.DataPoint)
                            {
                                IPointModel pointModel = relatedItem as IPointModel;

                                if (anyDataPointSelected == null)
                                {
                                    anyDataPointSelected = pointModel.selected;
                                }
                                else if (anyDataPointSelected == true && !pointModel.selected)
                                {
                                    anyDataPointSelected = false;
                                }
                            }
                        }

                        // An item whose related models include no series or data point keeps a
                        // null accumulator and is marked unselected.
                        if (anyDataPointSelected != null)
                        {
                            legendItem.selected = anyDataPointSelected.Value;

                        }
                        else
                        {
                            legendItem.selected = false;
                        }
                    }
                }
            }
        }
    }


}
