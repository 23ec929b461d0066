/*
 * The settable counterpart of ISankeyEncodingsDefinition. It holds the same category encoding and
 * the same detail and value encoding lists, each with a setter so every part can be assigned on
 * its own.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyEncodingsDefinitionContext : IEncodingsDefinitionContext
    {
        ISankeyCategoryEncodingDefinition _sankeyCategoryEncodingDefinition
        {
            get; set;
        }
        List<IDetailEncodingDefinition> _detailEncodingDefinitions
        {
            get; set;
        }
        List<IValueEncodingDefinition> _valueEncodingDefinitions
        {
            get; set;
        }
    }
}
