/*
 * Marks a hierarchical plot as type "TreeMap", laid out on the "Xy" coordinate system.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TreeMapPlotDefinition : _HierarchicalPlotDefinition
    {
        public override string _getType()
        {
            return "TreeMap";
        }
        public override string _getCoordinateSystemType()
        {
            return "Xy";
        }
    }
}
