/*
 * Fits an image overlay's missing width or height to the parent point's drawn shape. It checks
 * bars first, then funnels, then symbols. Any other parent leaves the inner size that
 * _beforeAnnotationLayout seeded from the option. Only dimensions left null by the width and
 * height properties are changed.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PointViewImageOverlayLayouter
    {
        public static void _layout(_CartesianCoordinatePointImageAnnotationOverlayItemView overlayItem)
        {
            var imageOption = overlayItem._cartesianAnnotationOverlayView()._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as IImageOverlayOption;
            IViewModel parent = overlayItem.parent;

            if (parent is _BarXyCartesianPointView)
            {
                var barPointView = parent as _BarXyCartesianPointView;

                // Without swapped axes, bar width is fitted. For example, width null and a bar
                // rectangle 24 wide gives an inner width of 24, and height keeps the option value.
                if (overlayItem.width == null && !barPointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                {
                    double barWidth = barPointView._rectangle().width;

                    // A zero-width bar leaves the seeded width in place.
                    if (barWidth != 0)
                    {
                        overlayItem._setInnerWidth(barWidth);
                    }
                }

                if (overlayItem.height == null && barPointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                {
                    double barHeight = barPointView._rectangle().height;

                    if (barHeight != 0)
                    {
                        overlayItem._setInnerHeight(barHeight);
                    }
                }
            }
            else if (parent is _FunnelCartesianPointView)
            {
                var funnelPointView = parent as _FunnelCartesianPointView;

                if (overlayItem.width == null && !funnelPointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                {
                    // Funnels use the polygon's top width for whichever dimension is fitted, with
                    // no zero check.
                    overlayItem._setInnerWidth(funnelPointView._getFunnelPolygon().topWidth());
                }

                if (overlayItem.height == null && funnelPointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                {
                    overlayItem._setInnerHeight(funnelPointView._getFunnelPolygon().topWidth());
                }
            }
            else if (parent is _BaseSymbolCartesianPointView)
            {
                var symbolPointView = parent as _BaseSymbolCartesianPointView;
                // Symbols fit width by default. The checks below switch to fitting height only for
                // non-polygonal, non-radial axes.
                bool fitWidth = true;
                AxisMode axisMode = symbolPointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();

                if (axisMode != AxisMode.Polygonal && axisMode != AxisMode.Radial)
                {
                    // With the default placement on swapped axes, height is fitted instead of
                    // width.
                    if (imageOption.placement == default(Placement) && symbolPointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
                    {
                        fitWidth = false;
                    }

                    // Left and right placements fit height whatever the axis swap.
                    if (imageOption.placement == Placement.Left || imageOption.placement == Placement.Right)
                    {
                        fitWidth = false;
                    }
                }

                if (overlayItem.width == null && fitWidth)
                {
                    double symbolWidth = symbolPointView._rectangle().width;

                    if (symbolWidth != 0)
                    {
                        overlayItem._setInnerWidth(symbolWidth);
                    }
                }

                // Exactly one of the two branches can apply, because fitWidth picks either width
                // or height.
                if (overlayItem.height == null && !fitWidth)
                {
                    double symbolHeight = symbolPointView._rectangle().height;

                    if (symbolHeight != 0)
                    {
                        overlayItem._setInnerHeight(symbolHeight);
                    }
                }
            }
        }
    }
}
