/*
 * Factory whose static _getBuilder returns a new _MultiFunctionalDataLabelFrameBuilder built from
 * the given point view and label option.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DeafultDataLabelFrameBuilder
    {
        public static GrapeCity.DataVisualization.Chart.IDataLabelFrameBuilder _getBuilder(GrapeCity.DataVisualization.Chart.IPointView point, GrapeCity.DataVisualization.Options.IMultiFunctionalDataLabelOption option)
        {
            return new _MultiFunctionalDataLabelFrameBuilder(point, option);
        }
    }
}
