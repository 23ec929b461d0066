/*
 * Supplies the starting encodings for radial parallel line plot definitions, used when a
 * definition needs its encodings reset to an empty state.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _LineRadialParallelPlotDefinition : _BaseParallelPlotDefinition<IParallelEncodingsDefinition>
    {
        protected override IParallelEncodingsDefinition _createEmptyEncodingsDefinition()
        {
            // The detail, value and two content encoding slots get empty lists and every other
            // slot gets null, so code reading this state finds empty collections rather than null
            // lists.
            return new _ParallelEncodingsDefinition(
                null,
                new List<IDetailEncodingDefinition>(),
                new List<IValueEncodingDefinition>(),
                null,
                null,
                null,
                null,
                null,
                new List<IContentEncodingDefinition>(),
                new List<IContentEncodingDefinition>());
        }
    }
}
