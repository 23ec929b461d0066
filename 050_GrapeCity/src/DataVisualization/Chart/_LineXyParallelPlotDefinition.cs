/*
 * Parallel plot definition for Cartesian line plots. Its empty encodings use null for the single
 * slots and new empty lists for details, values and both content groups.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
    public class _LineXyParallelPlotDefinition : _BaseParallelPlotDefinition<IParallelEncodingsDefinition> {
        protected override IParallelEncodingsDefinition _createEmptyEncodingsDefinition() {
            return new _ParallelEncodingsDefinition(null, new List<IDetailEncodingDefinition>(), new List<IValueEncodingDefinition>(), null, null, null, null, null, new List<IContentEncodingDefinition>(), new List<IContentEncodingDefinition>());
        }
    }
}
