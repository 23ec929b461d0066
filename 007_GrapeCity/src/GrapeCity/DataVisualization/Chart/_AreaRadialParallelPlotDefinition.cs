using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Area-radial parallel plot definition whose empty encodings have no detail, value or content
    /// entries.
    /// </summary>
    public class _AreaRadialParallelPlotDefinition
       : _BaseParallelPlotDefinition<IParallelEncodingsDefinition>
    {
        protected override IParallelEncodingsDefinition _createEmptyEncodingsDefinition()
        {
            // Lists are empty rather than null, so code can iterate them without null checks.
            return new _ParallelEncodingsDefinition(null, new List<IDetailEncodingDefinition>(), new List<IValueEncodingDefinition>(), null, null, null, null, null, new List<IContentEncodingDefinition>(), new List<IContentEncodingDefinition>());
        }
    }
}
