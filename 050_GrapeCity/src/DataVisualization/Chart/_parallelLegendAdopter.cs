/*
 * Pushes legend state onto parallel-coordinates plot views. The public _apply checks which legend
 * data-model interface the legend implements. It collects the plot views that legend relates to in
 * the plot area and passes each parallel one to a private overload. Itemized legends update the
 * point views mapped to each item. Linear legends restyle every point of every series by color,
 * size or lightness. After that dispatch, any legend exposing an IColorLegend with a color
 * iterator also has that iterator adapted across its related plot views, whichever branch ran.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelLegendAdopter : ILegendAdopter
    {

        /// <summary>
        /// The branches are else-if, so a legend implementing several of these interfaces is
        /// handled only by the first match in this order. A legend matching none of them still
        /// reaches the color-iterator step below.
        /// </summary>
        public void _apply(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            if (legend is IDataPointItemizedLegendDataModel)
            {
                IDataPointItemizedLegendDataModel dataPointLegend = legend as IDataPointItemizedLegendDataModel;
                foreach (var plotView in dataPointLegend._findRelatedPlotViews(plotAreaView))
                {
                    if (plotView is IParallelPlotView)
                    {
                        _apply(plotView as IParallelPlotView, dataPointLegend);
                    }
                }
            }
            else if (legend is ILinearSizeLegendDataModel)
            {
                ILinearSizeLegendDataModel sizeLegend = legend as ILinearSizeLegendDataModel;
                foreach (var plotView in sizeLegend._findRelatedPlotViews(plotAreaView))
                {
                    if (plotView is IParallelPlotView)
                    {
                        _apply(plotAreaView._getDefinition(), plotView as IParallelPlotView, sizeLegend);
                    }
                }
            }
            else if (legend is ILinearLightnessLegendDataModel)
            {
                ILinearLightnessLegendDataModel lightnessLegend = legend as ILinearLightnessLegendDataModel;
                foreach (var plotView in legend._findRelatedPlotViews(plotAreaView))
                {
                    if (plotView is IParallelPlotView)
                    {
                        _apply(plotAreaView._getDefinition(), plotView as IParallelPlotView, lightnessLegend);
                    }
                }
            }
            else if (legend is ILinearLegendDataModel)
            {
                ILinearLegendDataModel linearLegend = legend as ILinearLegendDataModel;
                foreach (var plotView in linearLegend._findRelatedPlotViews(plotAreaView))
                {
                    if (plotView is IParallelPlotView)
                    {
                        _apply(plotAreaView._getDefinition(), plotView as IParallelPlotView, linearLegend);
                    }
                }
            }

            // This step runs for every legend, matched or not; a legend whose queryInterface gives
            // no IColorLegend stops here.
            IColorLegend colorLegend = legend.queryInterface("IColorLegend") as IColorLegend;
            if (colorLegend == null)
            {
                return;
            }

            // The type pattern skips adaptation when the iterator is null or is not an
            // IColorIterator.
            if (colorLegend._getColorIterator(plotAreaView) is IColorIterator iterator)
                new _ColorIteratorAdaptContainer(iterator)._adapt(legend._findRelatedPlotViews(plotAreaView));
        }

        /// <summary>
        /// Each itemized entry maps through its data-point key to a collection of point views. The
        /// three type checks are independent, so a legend that is both Color and Shape type sets
        /// both the color and the shape on every mapped point.
        /// </summary>
        private void _apply(IParallelPlotView parallelPlotView, IDataPointItemizedLegendDataModel legend)
        {
            bool isColorLegend = _LegendUtility._isType(legend, LegendType.Color);
            bool isShapeLegned = _LegendUtility._isType(legend, LegendType.Shape);
            bool isSizeLegend = _LegendUtility._isType(legend, LegendType.Size);
            foreach (_ItemizedLegendItemDataModel item in legend._items())
            {
                // Only point-keyed items are read for color, shape and size here; other item kinds
                // are passed over.
                if (!(item is IItemizedPointLegendItemDataModel))
                {
                    continue;
                }
                IItemizedPointLegendItemDataModel dataPointLegendItem = item as IItemizedPointLegendItemDataModel;
                var pointView = legend._dataPointKeysMap._get(dataPointLegendItem._dataPointKey());
                // A key with no entry in _dataPointKeysMap has no views to update, so the item is
                // skipped.
                if (pointView == null)
                {
                    continue;
                }

                foreach (IPointView parallelPointView in pointView)
                {
                    if (isColorLegend)
                    {
                        parallelPointView._updateLegendColor(dataPointLegendItem._color());
                    }
                    if (isShapeLegned)
                    {
                        parallelPointView._updateLegendShape(dataPointLegendItem._shape);
                    }
                    if (isSizeLegend)
                    {
                        parallelPointView._updateLegendSize(dataPointLegendItem._size);
                    }
                }
            }
        }

        /// <summary>
        /// Only Color-type linear legends do anything here; any other type returns without touching
        /// the views.
        /// </summary>
        private void _apply(IPlotAreaDefinition plotArea, IParallelPlotView plotView, ILinearLegendDataModel legend)
        {
            if (_LegendUtility._isType(legend, LegendType.Color))
            {
                IParallelSeriesView[] seriesViews = plotView._getParallelSeriesViews();
                for (int i = 0; i < seriesViews.Length; i++)
                {
                    IParallelSeriesView seriesView = seriesViews[i];
                    // Each series model receives the legend's linear scale as its gradient color
                    // scale before that series' points are recolored.
                    seriesView._getParallelSeriesDataModel()._setGradientColorScale(legend._linearScale());
                    IParallelPointView[] parallelPointViews = seriesView._getParallelPointViews();
                    for (int j = 0; j < parallelPointViews.Length; j++)
                    {
                        IParallelPointView pointView = parallelPointViews[j];
                        var value = pointView._getValue()._value();
                        // The point's raw value is cast to DataValueType and looked up in the
                        // color provider. When that lookup yields null, the legend's per-point
                        // lookup supplies the color instead, so the provider wins whenever it has
                        // an answer.
                        IColor color = legend._getColorProvider()._colorWithValue((DataValueType)value);
                        if (color == null)
                        {
                            color = legend._getColorByPoint(pointView);
                        }
                        pointView._updateLegendColor(color);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Acts only for Size-type legends and walks every point of every series. A point for which
        /// the legend returns no size keeps its current size.
        /// </summary>
        private void _apply(IPlotAreaDefinition plotArea, IParallelPlotView plotView, ILinearSizeLegendDataModel legend)
        {
            if (_LegendUtility._isType(legend, LegendType.Size))
            {
                IParallelSeriesView[] seriesViews = plotView._getParallelSeriesViews();
                for (int i = 0; i < seriesViews.Length; i++)
                {
                    var pointViews = seriesViews[i]._getParallelPointViews();
                    for (int j = 0; j < pointViews.Length; j++)
                    {
                        IParallelPointView pointView = pointViews[j];
                        double? size = legend._getSizeByPoint(pointView);
                        if (size.HasValue)
                        {
                            pointView._updateLegendSize(size);
                        }
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same walk as the size overload, but for Lightness-type legends; a null lightness leaves
        /// that point unchanged.
        /// </summary>
        private void _apply(IPlotAreaDefinition plotArea, IParallelPlotView plotView, ILinearLightnessLegendDataModel legend)
        {
            if (_LegendUtility._isType(legend, LegendType.Lightness))
            {
                IParallelSeriesView[] seriesViews = plotView._getParallelSeriesViews();
                for (int i = 0; i < seriesViews.Length; i++)
                {
                    var pointViews = seriesViews[i]._getParallelPointViews();
                    for (int j = 0; j < pointViews.Length; j++)
                    {
                        IParallelPointView pointView = pointViews[j];
                        double? lightness = legend._getLightnessByPoint(pointView);
                        if (lightness.HasValue)
                        {
                            pointView._updateLegendLightness(lightness);
                        }
                    }
                }
                return;
            }
        }
    }
}
