/*
 * Serves as a legend data model for hierarchical data point items and adds no members of its own.
 * It forwards the legend definition and option to the base model, passing null as the third
 * argument.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization;
using GrapeCity;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalDataPointItemizedLegendDataModel : _DataPointItemizedLegendDataModel
    {
        public _HierarchicalDataPointItemizedLegendDataModel(ILegendDefinition encodingDefinition, ILegendOption legendOption) : base(encodingDefinition, legendOption, null)
        {
        }
    }
} // end of namespace GrapeCity.DataVisualization.Chart
