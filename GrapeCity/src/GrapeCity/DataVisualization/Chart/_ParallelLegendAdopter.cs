/*
 * Applies legend-driven visual encodings to the point views of parallel plots. _apply tests the
 * legend model against four legend interfaces in a fixed order: itemized, linear size, linear
 * lightness, then linear. It hands each related IParallelPlotView to the matching helper. Each
 * helper confirms the legend's type through _LegendUtility._isType and then walks the series and
 * point views, writing color, shape, size or lightness onto each point. Separately, a legend that
 * exposes IColorLegend with a non-null color iterator has its related plot views recolored by
 * ParallelSeriesColorAssigner.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
    public class _ParallelLegendAdopter : ILegendAdopter
    {
        /// <summary>
        /// Because the checks are chained with else-if, a model implementing several of these
        /// interfaces is handled only by the earliest one listed. A model matching none of them
        /// skips straight to the color-iterator step.
        /// </summary>
        public void _apply(
            IPlotAreaView plotAreaView,
            ILegendDataModel legend)
        {
            if (legend is IDataPointItemizedLegendDataModel)
            {
                var itemizedLegend = legend as IDataPointItemizedLegendDataModel;
                // Plot views that do not implement IParallelPlotView are skipped in every branch.
                foreach (var plotView in itemizedLegend._findRelatedPlotViews(plotAreaView))
                {
                    if (plotView is IParallelPlotView)
                    {
                        this._updateColors(plotView as IParallelPlotView, itemizedLegend);
                    }
                }
            }
            else if (legend is ILinearSizeLegendDataModel)
            {
                var linearSizeLegendDataModel = legend as ILinearSizeLegendDataModel;
                foreach (var plotView in linearSizeLegendDataModel._findRelatedPlotViews(plotAreaView))
                {
                    if (plotView is IParallelPlotView)
                    {
                        this._updateSize(plotAreaView._getDefinition(), plotView as IParallelPlotView, linearSizeLegendDataModel);
                    }
                }
            }
            else if (legend is ILinearLightnessLegendDataModel)
            {
                var linearLightnessLegendDataModel = legend as ILinearLightnessLegendDataModel;
                foreach (var plotView in legend._findRelatedPlotViews(plotAreaView))
                {
                    if (plotView is IParallelPlotView)
                    {
                        this._updateLightness(plotAreaView._getDefinition(), plotView as IParallelPlotView, linearLightnessLegendDataModel);
                    }
                }
            }
            else if (legend is ILinearLegendDataModel)
            {
                var linearLegendDataModel = legend as ILinearLegendDataModel;
                foreach (var plotView in linearLegendDataModel._findRelatedPlotViews(plotAreaView))
                {
                    if (plotView is IParallelPlotView)
                    {
                        this._updateColors(plotAreaView._getDefinition(), plotView as IParallelPlotView, linearLegendDataModel);
                    }
                }
            }

            // This step runs for every legend, whether or not a branch above matched, and always
            // after that branch. Its colors are therefore applied after any colors the helpers
            // wrote.
            IColorLegend colorLegend = legend.queryInterface("IColorLegend") as IColorLegend;
            if (colorLegend != null)
            {
                var colorIterator = colorLegend._getColorIterator(plotAreaView);
                if (colorIterator != null)
                {
                    // The assigner receives every related plot view, not only the parallel ones
                    // filtered above.
                    new ParallelSeriesColorAssigner(colorIterator).AssignColors(legend._findRelatedPlotViews(plotAreaView));
                }
            }
        }

        /// <summary>
        /// The three type flags are computed independently, so one legend can be of several types
        /// at once. In that case, a single item pushes its color, shape and size onto the same
        /// point views.
        /// </summary>
        void _updateColors(
            IParallelPlotView iPlotView,
            IDataPointItemizedLegendDataModel itemizedLegend)
        {
            bool isColor = _LegendUtility._isType(itemizedLegend, GrapeCity.DataVisualization.Options.LegendType.Color);
            bool isShape = _LegendUtility._isType(itemizedLegend, GrapeCity.DataVisualization.Options.LegendType.Shape);
            bool isSize = _LegendUtility._isType(itemizedLegend, GrapeCity.DataVisualization.Options.LegendType.Size);
            foreach (var item in itemizedLegend._items())
            {
                // Items that are not IItemizedPointLegendItemDataModel carry no data point key and
                // are ignored.
                if (item is IItemizedPointLegendItemDataModel)
                {
                    var itemizedPointLegendItemDataModel = item as IItemizedPointLegendItemDataModel;
                    // The item's data point key selects the point views it describes. One key may
                    // map to many point views, and each of them receives the same attributes.
                    List<IPointView> pointViews = itemizedLegend._dataPointKeysMap._get(itemizedPointLegendItemDataModel._dataPointKey());
                    // A key with no entry in the map yields null, and that item then changes
                    // nothing.
                    if (pointViews != null) {

                        foreach (var pointView in pointViews)
                        {
                            if (isColor)
                            {
                                pointView._updateLegendColor(itemizedPointLegendItemDataModel._color());
                            }
                            if (isShape)
                            {
                                pointView._updateLegendShape(itemizedPointLegendItemDataModel._shape);
                            }
                            if (isSize)
                            {
                                pointView._updateLegendSize(itemizedPointLegendItemDataModel._size);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the linear legend is of the Color type. Each series gets the
        /// legend's linear scale as its gradient color scale before its points are colored
        /// individually. The scale reaches the series model even when the series has no points.
        /// </summary>
        private void _updateColors(
            IPlotAreaDefinition _plotAreaDefinition,
            IParallelPlotView _parallelPlotView,
            ILinearLegendDataModel _linearScaleLegend)
        {
            if (_LegendUtility._isType(_linearScaleLegend, GrapeCity.DataVisualization.Options.LegendType.Color))
            {
                int seriesIndex = 0;
                IParallelSeriesView[] seriesViews = _parallelPlotView._getParallelSeriesViews();
                while (seriesIndex < seriesViews.Length)
                {
                    IParallelSeriesView seriesView = seriesViews[seriesIndex];
                    seriesView._getParallelSeriesDataModel()._setGradientColorScale(_linearScaleLegend._linearScale());
                    var pointViews = seriesView._getParallelPointViews();
                    int pointIndex = 0;
                    while (pointIndex < pointViews.Length)
                    {
                        var pointView = pointViews[pointIndex];
                        // The point's raw value is cast to DataValueType and passed to the
                        // legend's color provider.
                        var value = pointView._getValue()._value();
                        var color = _linearScaleLegend._getColorProvider()._colorWithValue((GrapeCity.DataVisualization.Options.DataValueType)value);
                        // When the provider yields no color for the value, the legend's per-point
                        // lookup supplies one instead. Whatever results is written to the point.
                        if (color == null)
                        {
                            color = _linearScaleLegend._getColorByPoint(pointView);
                        }
                        pointView._updateLegendColor(color);
                        pointIndex++;
                    }
                    seriesIndex++;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the legend is of the Size type. Every point of every series is
        /// visited.
        /// </summary>
        private void _updateSize(
            IPlotAreaDefinition _plotAreaDefinition,
            IParallelPlotView _parallelPlotView,
            ILinearSizeLegendDataModel _linearLegend)
        {
            if (_LegendUtility._isType(_linearLegend, GrapeCity.DataVisualization.Options.LegendType.Size))
            {
                int seriesIndex = 0;
                IParallelSeriesView[] seriesViews = _parallelPlotView._getParallelSeriesViews();
                while (seriesIndex < seriesViews.Length)
                {
                    var pointViews = seriesViews[seriesIndex]._getParallelPointViews();
                    int pointIndex = 0;
                    while (pointIndex < pointViews.Length)
                    {
                        var pointView = pointViews[pointIndex];
                        var value = _linearLegend._getSizeByPoint(pointView);
                        // A point for which the legend computes no size is left untouched here, so
                        // it keeps whatever size it already had.
                        if (value.HasValue)
                        {
                            pointView._updateLegendSize(value);
                        }
                        pointIndex++;
                    }
                    seriesIndex++;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the legend is of the Lightness type. It mirrors _updateSize but asks
        /// the legend for lightness.
        /// </summary>
        private void _updateLightness(
            IPlotAreaDefinition _plotAreaDefinition,
            IParallelPlotView _parallelPlotView,
            ILinearLightnessLegendDataModel _linearLegend)
        {
            if (_LegendUtility._isType(_linearLegend, GrapeCity.DataVisualization.Options.LegendType.Lightness))
            {
                int seriesIndex = 0;
                IParallelSeriesView[] seriesViews = _parallelPlotView._getParallelSeriesViews();
                while (seriesIndex < seriesViews.Length)
                {
                    var pointViews = seriesViews[seriesIndex]._getParallelPointViews();
                    int pointIndex = 0;
                    while (pointIndex < pointViews.Length)
                    {
                        var pointView = pointViews[pointIndex];
                        var value = _linearLegend._getLightnessByPoint(pointView);
                        // A point without a computed lightness is skipped, so only points the
                        // legend can place on its scale are changed.
                        if (value.HasValue)
                        {
                            pointView._updateLegendLightness(value);
                        }
                        pointIndex++;
                    }
                    seriesIndex++;
                }
            }
        }
    }
}
