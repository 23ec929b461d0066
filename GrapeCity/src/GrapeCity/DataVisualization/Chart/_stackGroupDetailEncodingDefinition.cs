/*
 * Marks a single-field detail encoding as stack-grouped by type alone, passing every argument
 * unchanged to its base and adding no state.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StackGroupDetailEncodingDefinition : _SingleDataFieldDetailEncodingDefinition, IStackGroupDetailEncodingDefintion
    {
        public _StackGroupDetailEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition dataFieldDefinition, Group group, bool excludeNulls, ISortDefinition sortDefinition) : base(plotDefinition, dataFieldDefinition, group, excludeNulls, sortDefinition)
        {

        }
    }
}
