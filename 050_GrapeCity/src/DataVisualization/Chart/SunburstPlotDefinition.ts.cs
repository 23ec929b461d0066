/*
 * Marks sunburst plots as a hierarchical plot type that reports the Sunburst type and an Xy
 * coordinate system.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SunburstPlotDefinition : _HierarchicalPlotDefinition
    {
        public override string _getType()
        {
            return "Sunburst";
        }

        public override string _getCoordinateSystemType()
        {
            return "Xy";
        }
    }
}
