/*
 * Fills in a missing image width or height for a point image annotation from the shape of the
 * point view that is its parent. Bars and symbols use their rectangle, and funnels use the
 * polygon's top width. Only one dimension is fitted, chosen by whether the plot swaps axes or, for
 * symbols, also by the placement. Results go through _setInnerWidth and _setInnerHeight, which
 * _beforeAnnotationLayout then copies to the annotation.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.ComponentModel;
    using GrapeCity.DataVisualization.Options;

    public class _PointViewImageOverlayLayouter
    {
        public static void _layout(_CartesianCoordinatePointImageAnnotationOverlayItemView overlayItem)
        {
            var imageoption = overlayItem._cartesianAnnotationOverlayView()._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as IImageOverlayOption;

            // A parent of any other type matches no case and leaves the size unchanged.
            var Yax = overlayItem.parent;

            switch (Yax)
            {
                case _BarXyCartesianPointView barTemp:
                    // With unswapped axes the bar's width is fitted, and with swapped axes the
                    // bar's height is fitted below; a dimension the item already reports is never
                    // overwritten.
                    if (!overlayItem.width.HasValue
                        && !barTemp._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                    {
                        var barWidth = barTemp._rectangle().width;
                        // A zero-width bar leaves the width null rather than setting it to zero.
                        if (barWidth != 0)
                        {
                            overlayItem._setInnerWidth(barWidth);
                        }
                    }

                    if (!overlayItem.height.HasValue
                        && barTemp._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                    {
                        var barHeight = barTemp._rectangle().height;
                        if (barHeight != 0)
                        {
                            overlayItem._setInnerHeight(barHeight);
                        }
                    }
                    break;

                case _FunnelCartesianPointView funnelTemp:
                    if (!overlayItem.width.HasValue
                        && !funnelTemp._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                    {
                        overlayItem._setInnerWidth(funnelTemp._getFunnelPolygon().topWidth());
                    }

                    if (!overlayItem.height.HasValue
                        && funnelTemp._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                    {
                        // With swapped axes the funnel's top width is used as the image height.
                        overlayItem._setInnerHeight(funnelTemp._getFunnelPolygon().topWidth());
                    }
                    break;

                case _BaseSymbolCartesianPointView baseTemp:
                    {
                        // Symbols fit width by default, and on Polygonal or Radial axis modes this
                        // default is kept whatever the placement.
                        var fitWidth = true;
                        var axisMode = baseTemp._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();

                        if (axisMode != AxisMode.Polygonal && axisMode != AxisMode.Radial)
                        {
                            // The default placement combined with swapped axes switches to fitting
                            // height.
                            if (imageoption.placement == default(Placement)
                                && baseTemp._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                            {
                                fitWidth = false;
                            }

                            switch (imageoption.placement)
                            {
                                // Left or Right placement fits height even when the axes are not
                                // swapped.
                                case Placement.Left:
                                case Placement.Right:
                                    fitWidth = false;
                                    break;
                            }
                        }

                        if (!overlayItem.width.HasValue && fitWidth)
                        {
                            var symbolWidth = baseTemp._rectangle().width;
                            if (symbolWidth != 0)
                            {
                                overlayItem._setInnerWidth(symbolWidth);
                            }
                        }

                        // At most one of these two branches runs, because fitWidth selects either
                        // width or height.
                        if (!overlayItem.height.HasValue && !fitWidth)
                        {
                            var symbolHeight = baseTemp._rectangle().height;
                            if (symbolHeight != 0)
                            {
                                overlayItem._setInnerHeight(symbolHeight);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
