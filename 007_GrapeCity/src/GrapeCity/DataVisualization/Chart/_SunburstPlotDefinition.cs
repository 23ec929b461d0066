using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _SunburstPlotDefinition : _HierarchicalPlotDefinition
    {
        /// <summary>
        /// Type name under which this definition is identified as a sunburst plot.
        /// </summary>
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
