/*
 * Gathers the encodings of a Sankey plot: one category encoding, fetched through a method, and
 * read-only lists of detail and value encodings.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyEncodingsDefinition : IEncodingsDefinition
    {
        ISankeyCategoryEncodingDefinition _getSankeyCategoryEncodingDefinition();

        List<IDetailEncodingDefinition> _detailEncodingDefinitions { get; }

        List<IValueEncodingDefinition> _valueEncodingDefinitions { get; }
    }
}
