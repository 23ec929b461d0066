/*
 * Pushes a legend's encodings onto the point and series views of a Cartesian plot area. The public
 * entry point checks the legend's runtime type and calls one helper. Itemized legends update the
 * point views mapped to each item's data point key. Linear size, lightness and color legends walk
 * the related Cartesian plot views group by group and series by series, writing a per-point value
 * into each point view. After that, any legend that exposes a color iterator also has its colors
 * applied to the related plot views through a series color applier.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Stateless adopter: every change it makes is stored in the point, series and series-model
    /// objects reached from the arguments.
    /// </summary>
    public class _CartesianLegendAdopter : ILegendAdopter
    {
        /// <summary>
        /// Applies the given legend to the plot area in two independent stages. The first is a
        /// type-based dispatch that updates individual points. The second recolors series through
        /// the legend's color iterator, if it has one.
        /// </summary>
        public void _apply(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            IColorLegend colorLegend;
            ILinearSizeLegendDataModel sizeLegend;
            List<IPlotView>.Enumerator enumerator;
            IPlotView plotView;
            ILinearLightnessLegendDataModel lightnessLegend;
            IPlotView plotView1;
            ILinearLegendDataModel linearLegend;
            IPlotView plotView2;
            IColorIterator colorIteratorStrategy;
            IDataPointItemizedLegendDataModel itemizedLegend = null;
            // The type tests run in this order, so a legend that matches more than one of these
            // interfaces is handled only by the first matching branch. A legend that matches none
            // skips straight to the color-iterator stage.
            if (legend is IDataPointItemizedLegendDataModel)
            {
                itemizedLegend = legend as IDataPointItemizedLegendDataModel;
                this._applyItemizedLegend(itemizedLegend);
            }
            else if (legend is ILinearSizeLegendDataModel)
            {
                sizeLegend = legend as ILinearSizeLegendDataModel;
                // Only plot views the legend reports as related are visited, so plot views outside
                // that set keep their current encodings.
                enumerator = sizeLegend._findRelatedPlotViews(plotAreaView).GetEnumerator();
                try
                {
                    while (true)
                    {
                        if (!enumerator.MoveNext())
                        {
                            break;
                        }
                        plotView = enumerator.Current;
                        // Non-Cartesian plot views are skipped because the helpers need the
                        // Cartesian group traversal.
                        if (!(plotView is ICartesianPlotView))
                        {
                            continue;
                        }
                        // The definition is passed along but the size helper does not read it; the
                        // helper's own legend-type check decides whether anything happens.
                        this._applySizeLegend(plotAreaView._getDefinition(), plotView as ICartesianPlotView, sizeLegend);
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }
            }
            else if (legend is ILinearLightnessLegendDataModel)
            {
                lightnessLegend = legend as ILinearLightnessLegendDataModel;
                // The search runs on the untyped legend, which is the same object as the cast
                // lightness legend.
                enumerator = legend._findRelatedPlotViews(plotAreaView).GetEnumerator();
                try
                {
                    while (true)
                    {
                        if (!enumerator.MoveNext())
                        {
                            break;
                        }
                        plotView1 = enumerator.Current;
                        if (!(plotView1 is ICartesianPlotView))
                        {
                            continue;
                        }
                        this._applyLightnessLegend(plotAreaView._getDefinition(), plotView1 as ICartesianPlotView, lightnessLegend);
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }
            }
            else if (legend is ILinearLegendDataModel)
            {
                linearLegend = legend as ILinearLegendDataModel;
                enumerator = linearLegend._findRelatedPlotViews(plotAreaView).GetEnumerator();
                try
                {
                    while (true)
                    {
                        if (!enumerator.MoveNext())
                        {
                            break;
                        }
                        plotView2 = enumerator.Current;
                        if (!(plotView2 is ICartesianPlotView))
                        {
                            continue;
                        }
                        // Color legends land here. The helper still returns without effect unless
                        // the legend's type includes Color.
                        this._applyColorLegend(plotAreaView._getDefinition(), plotView2 as ICartesianPlotView, linearLegend);
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }
            }
            // This stage sits outside the if/else chain, so it runs for every kind of legend,
            // itemized ones included. Series-level coloring therefore comes after, and on top of,
            // any per-point updates made above.
            colorLegend = legend.queryInterface("IColorLegend") as IColorLegend;
            if (colorLegend != null)
            {
                colorIteratorStrategy = colorLegend._getColorIterator(plotAreaView);
                // When the legend supplies no iterator, no series recoloring happens and the
                // per-point results stand.
                if (colorIteratorStrategy != null)
                {
                    // The related plot views are looked up again here, without the Cartesian
                    // filter used above, and passed to the applier in full.
                    new _CartesianSeriesColorApplier(colorIteratorStrategy)._apply(legend._findRelatedPlotViews(plotAreaView));
                }
            }
        }

        /// <summary>
        /// Copies each itemized point entry's color, shape and size onto every point view
        /// registered under that entry's data point key.
        /// </summary>
        private void _applyItemizedLegend(IDataPointItemizedLegendDataModel legend)
        {
            _ItemizedLegendItemDataModel item;
            List<IPointView> pointViews = null;
            bool isColor;
            bool isShape;
            bool isSize;
            bool isBackgroundColor;
            List<_ItemizedLegendItemDataModel>.Enumerator enumerator;
            List<IPointView>.Enumerator enumerator1;
            IPointView pointView = null;
            // The four flags are computed once, before the loop, and are not exclusive. For
            // example, a legend that reports both Color and Shape updates both attributes on each
            // mapped point.
            isColor = _LegendUtility._isType(legend, LegendType.Color);
            isShape = _LegendUtility._isType(legend, LegendType.Shape);
            isSize = _LegendUtility._isType(legend, LegendType.Size);
            isBackgroundColor = _LegendUtility._isType(legend, LegendType.BackgroundColor);
            enumerator = legend._items().GetEnumerator();
            try
            {
                while (true)
                {
                    if (!enumerator.MoveNext())
                    {
                        break;
                    }
                    item = enumerator.Current;
                    // Items that are not point items carry no data point key, so they are passed
                    // over.
                    if (!(item is _ItemizedPointLegendItemDataModel))
                    {
                        continue;
                    }
                    // The key map links one legend entry to all the point views that share its
                    // key. A key with no entry gives null, and that item is skipped.
                    pointViews = legend._dataPointKeysMap._get((item as _ItemizedPointLegendItemDataModel)._dataPointKey());
                    if (pointViews == null)
                    {
                        continue;
                    }
                    enumerator1 = pointViews.GetEnumerator();
                    try
                    {
                        while (true)
                        {
                            if (!enumerator1.MoveNext())
                            {
                                break;
                            }
                            pointView = enumerator1.Current;
                            if (isColor)
                            {
                                // The update uses the color computed by the item itself, which is
                                // why the item is cast again here.
                                pointView._updateLegendColor((item as _ItemizedPointLegendItemDataModel)._color());
                            }
                            if (isShape)
                            {
                                pointView._updateLegendShape((item as _ItemizedPointLegendItemDataModel)._shape);
                            }
                            if (isSize)
                            {
                                pointView._updateLegendSize((item as _ItemizedPointLegendItemDataModel)._size);
                            }
                            if (isBackgroundColor)
                            {
                                // Background color reuses the item's main color, so a legend
                                // flagged for both Color and BackgroundColor gives a point the
                                // same value for each.
                                pointView._updateLegendBackgroundColor((item as _ItemizedPointLegendItemDataModel)._color());
                            }
                        }
                    }
                    finally
                    {
                        enumerator1.Dispose();
                    }
                }
            }
            finally
            {
                enumerator.Dispose();
            }
        }

        /// <summary>
        /// Maps each point's aggregated field value to a color through the legend's color provider.
        /// It does this only when the legend's type includes Color.
        /// </summary>
        private void _applyColorLegend(IPlotAreaDefinition definition, ICartesianPlotView plotView, ILinearLegendDataModel legend)
        {
            if (_LegendUtility._isType(legend, LegendType.Color))
            {
                plotView._traverseCartesianGroupView<ITraverseContext>((ICartesianGroupView groupView, ITraverseContext context) => {
                    foreach (ICartesianSeriesView _getCartesianSeriesView in groupView._getCartesianSeriesViews())
                    {
                        // The gradient scale is set on every series model before its points are
                        // visited. This happens even when the encoding definition turns out not to
                        // be numeric and no point is colored.
                        _getCartesianSeriesView._getCartesianSeriesDataModel()._setGradientColorScale(legend._linearScale());
                        List<IPointView>.Enumerator enumerator = _getCartesianSeriesView._getPointViews().GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                IPointView current = enumerator.Current;
                                // The definition is fetched for each point. If it is not a numeric
                                // encoding, every point is skipped and keeps its earlier color.
                                _NumbericLegendEncodingDefinition numbericLegendEncodingDefinition = legend._getDefinition() as _NumbericLegendEncodingDefinition;
                                if (numbericLegendEncodingDefinition == null)
                                {
                                    continue;
                                }
                                // The point's value for the encoded field is reduced with the
                                // definition's aggregate. This can yield null, for example when
                                // the point has no value for that field.
                                double? numberic = current._getAggregateValue(numbericLegendEncodingDefinition._fieldDefinition()._dataField, new Aggregate?(numbericLegendEncodingDefinition._aggregate()), null);
                                IColor color = legend._getColorProvider()._colorWithValue(numberic);
                                // When the provider cannot map the value, for example because the
                                // value is null, the legend picks a color from the point directly.
                                // Whatever comes back, null included, is then written to the
                                // point.
                                if (color == null)
                                {
                                    color = legend._getColorByPoint(current);
                                }
                                current._updateLegendColor(color);
                            }
                        }
                        finally
                        {
                            enumerator.Dispose();
                        }
                    }
                }, null);
            }
        }

        /// <summary>
        /// Gives each point of every Cartesian series the size the legend computes for it. This
        /// happens only when the legend's type includes Size.
        /// </summary>
        private void _applySizeLegend(IPlotAreaDefinition definition, ICartesianPlotView plotView, ILinearSizeLegendDataModel legend)
        {
            if (_LegendUtility._isType(legend, LegendType.Size))
            {
                plotView._traverseCartesianGroupView<ITraverseContext>((ICartesianGroupView groupView, ITraverseContext context) => {
                    foreach (ICartesianSeriesView _getCartesianSeriesView in groupView._getCartesianSeriesViews())
                    {
                        List<IPointView>.Enumerator enumerator = _getCartesianSeriesView._getPointViews().GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                IPointView current = enumerator.Current;
                                double? nullable = legend._getSizeByPoint(current);
                                // A point with no computed size keeps its current legend size
                                // instead of being cleared.
                                if (nullable.HasValue)
                                {
                                    current._updateLegendSize(nullable);
                                }
                            }
                        }
                        finally
                        {
                            enumerator.Dispose();
                        }
                    }
                }, null);
            }
        }

        /// <summary>
        /// Gives each point of every Cartesian series the lightness the legend computes for it.
        /// This happens only when the legend's type includes Lightness.
        /// </summary>
        private void _applyLightnessLegend(IPlotAreaDefinition definition, ICartesianPlotView plotView, ILinearLightnessLegendDataModel legend)
        {
            if (_LegendUtility._isType(legend, LegendType.Lightness))
            {
                plotView._traverseCartesianGroupView<ITraverseContext>((ICartesianGroupView groupView, ITraverseContext context) => {
                    foreach (ICartesianSeriesView _getCartesianSeriesView in groupView._getCartesianSeriesViews())
                    {
                        List<IPointView>.Enumerator enumerator = _getCartesianSeriesView._getPointViews().GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                IPointView current = enumerator.Current;
                                double? nullable = legend._getLightnessByPoint(current);
                                // A point with no computed lightness keeps its current value, in
                                // the same way as sizes in the size helper.
                                if (nullable.HasValue)
                                {
                                    current._updateLegendLightness(nullable);
                                }
                            }
                        }
                        finally
                        {
                            enumerator.Dispose();
                        }
                    }
                }, null);
            }
        }
    }
}
