/*
 * Parallel series whose points always use the List aggregate, whatever the value definition says.
 * All point building, styling and caching come from the base parallel series model.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///   A value series data model.
    /// </summary>
    public class _ParallelValueSeriesDataModel : _BaseParallelSeriesDataModel<IParallelValueEncodingDefinition>
    {
        public _ParallelValueSeriesDataModel(IParallelPlotDataModel plot,
                                            IDataSlices dataSlices,
                                            IParallelValueEncodingDefinition valueDefinition,
                                            IDetailValue detailValue) : base(plot, dataSlices, valueDefinition, detailValue)
        {
        }

        /// <summary>
        /// Fixed to List; the value definition is not consulted, unlike the category series.
        /// </summary>
        protected override Aggregate _getValueAggregate()
        {
            return Aggregate.List;
        }
    }
}
