/*
 * Picks the smart label layouter for a plot view from its kind and axis mode, passing the view and
 * data label options to the chosen layouter.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANSmartLayoutBuilder
    {
        public static IGCESLineSmartLayouter build(IPlotView plotView, IGCESDataLabelOption option)
        {
            if (plotView is ICartesianPlotView) {
                AxisMode axisMode = ((ICartesianPlotView)plotView)._getCartesianPlotDefinition()._getAxisMode();
                // Polygonal and Radial axis modes get the label layouter even when the view is
                // Cartesian.
                if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial) {
                    return new _BELROVANLabelSmartLayouter(plotView, option);
                }
                return new _BELROVANCartesianSmartLayouter((ICartesianPlotView)plotView, option);
            }
            return new _BELROVANLabelSmartLayouter(plotView, option);
        }
    }
}
