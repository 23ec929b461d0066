using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Plot definition for flat parallel line plots.
    /// </summary>
    public class _LineXyParallelPlotDefinition : _BaseParallelPlotDefinition<IParallelEncodingsDefinition>
    {
        protected override IParallelEncodingsDefinition _createEmptyEncodingsDefinition()
        {
            // Starts from empty encodings, with empty lists for the details, values and contents.
            return new _ParallelEncodingsDefinition(null, new List<IDetailEncodingDefinition>(), new List<IValueEncodingDefinition>(), null, null, null, null, null, new List<IContentEncodingDefinition>(), new List<IContentEncodingDefinition>());
        }
    }
}
