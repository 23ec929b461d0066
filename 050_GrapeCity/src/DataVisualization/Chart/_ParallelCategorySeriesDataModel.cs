/*
 * Supplies the parallel series aggregate from its value definition. When that definition sets no
 * aggregate, it falls back to List. All point building is inherited from the base parallel series
 * model.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///   A category series data model.
    /// </summary>
    public class _ParallelCategorySeriesDataModel : _BaseParallelSeriesDataModel<IAggregateValueEncodingDefinition>
    {
        public _ParallelCategorySeriesDataModel(IParallelPlotDataModel plot,
                                               IDataSlices dataSlices,
                                               IAggregateValueEncodingDefinition valueDefinition,
                                               IDetailValue detailValue) : base(plot, dataSlices, valueDefinition, detailValue)
        {
        }

        protected override Aggregate _getValueAggregate()
        {
            // A null aggregate means none was configured. For example, a configured Sum is used as
            // is, while an unset one becomes List.
            var aggregate = _valueDefinition._getAggregate();
            if (aggregate != null)
                return aggregate.Value;
            return Aggregate.List;
        }
    }
}
