/*
 * Defines the sunburst plot as a hierarchical plot that identifies itself with the type name
 * "Sunburst" and the coordinate system "Xy".
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _SunburstPlotDefinition : _HierarchicalPlotDefinition
    {
        /// <summary>
        /// A null view builder takes the sunburst one.
        /// </summary>
        public _SunburstPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, GrapeCity.DataVisualization.Options.IPlotOption option, IPlotViewBuilder plotViewBuilder = null)
            : base(layoutDefinition, schema, option, plotViewBuilder ?? new SunburstPlotViewBuilder())
        {
        }

        public override string _getType()
        {
            return "Sunburst";
        }

        public override string _getCoordinateSystemType()
        {
            // The sunburst reports the plain Xy system; its circular geometry comes from the
            // layout, which derives centre and radius from the plot rectangle.
            return "Xy";
        }
    }
}
