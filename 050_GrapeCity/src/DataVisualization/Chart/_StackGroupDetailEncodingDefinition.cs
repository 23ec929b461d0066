using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Stack group detail encoding definition.
    /// </summary>
    public class _StackGroupDetailEncodingDefinition : _SingleDataFieldDetailEncodingDefinition, IStackGroupDetailEncodingDefintion
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public _StackGroupDetailEncodingDefinition(
            IPlotDefinition plotDefinition, 
            IDataFieldDefinition dataFieldDefinition, 
            Group group,
            bool excludeNulls, 
            ISortDefinition sortDefinition) : base(
                plotDefinition, 
                dataFieldDefinition, 
                group, 
                excludeNulls, 
                sortDefinition)
        {
            
        }
    }
}
