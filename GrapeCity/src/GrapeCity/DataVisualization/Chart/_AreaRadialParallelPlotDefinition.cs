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
        /// <summary>
        /// Parallel plots read their encodings with the parallel encodings builder; without a given
        /// legend adopter the parallel one applies the legends to the plot's points.
        /// </summary>
        public _AreaRadialParallelPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, GrapeCity.DataVisualization.Options.IPlotOption option, string coordianteSystemType, IPlotViewBuilder plotViewBuilder, IPlotDataBuilder plotDataBuilder, ILegendSymbolViewBuilder legendSymbolViewBuilder, ILegendAdopter legendAdopter)
            : base(layoutDefinition, schema, option, coordianteSystemType, plotViewBuilder, plotDataBuilder, new _ParallelEncodingsDefinitionBuilder(), legendSymbolViewBuilder, legendAdopter ?? new _ParallelLegendAdopter())
        {
        }

        protected override IParallelEncodingsDefinition _createEmptyEncodingsDefinition()
        {
            // Lists are empty rather than null, so code can iterate them without null checks.
            return new _ParallelEncodingsDefinition(null, new List<IDetailEncodingDefinition>(), new List<IValueEncodingDefinition>(), null, null, null, null, null, new List<IContentEncodingDefinition>(), new List<IContentEncodingDefinition>());
        }
    }
}
