using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Mirror group detail encoding definition.
    /// </summary>
    public class _MirrorGroupDetailEncodingDefinition : _SingleDataFieldDetailEncodingDefinition, IMirrorGroupDetailEncodingDefinition
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public _MirrorGroupDetailEncodingDefinition(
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
