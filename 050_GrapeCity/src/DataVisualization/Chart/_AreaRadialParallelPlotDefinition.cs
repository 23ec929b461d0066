/*
 * Supplies the empty encodings definition for an area radial parallel plot, filling the base
 * class's slot with default values and new empty lists for detail, value and content encodings.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AreaRadialParallelPlotDefinition : _BaseParallelPlotDefinition<IParallelEncodingsDefinition>

    {
        protected override IParallelEncodingsDefinition _createEmptyEncodingsDefinition()
        {
            return new _ParallelEncodingsDefinition(
                default,
                new List<IDetailEncodingDefinition>(),
                new List<IValueEncodingDefinition>(),
                default,
                default,
                default,
                default,
                default,
                new List<IContentEncodingDefinition>(),
                new List<IContentEncodingDefinition>()
                );
        }
    }
}
