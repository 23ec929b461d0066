using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Cluster group detail encoding definition.
    /// </summary>
    public class _ClusterGroupDetailEncodingDefinition : _SingleDataFieldDetailEncodingDefinition, IClusterGroupDetailEncodingDefintion
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public _ClusterGroupDetailEncodingDefinition(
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
