/*
 * Defines a single-field legend with the "Default" visual type that adds nothing beyond its base
 * class.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemizedSingleDataFieldLegendEncodingDefinition : _SingleDataFieldLegendEncodingDefinition
    {
        /// <summary>
        /// Accepts any IDataFieldDefinition, unlike the numeric legends, which require number or
        /// bin field definitions.
        /// </summary>
        public _ItemizedSingleDataFieldLegendEncodingDefinition(IPlotDefinition plotDefinition,
                                                        LegendType type,
                                                        IDataFieldDefinition fieldDefinition,
                                                        Aggregate aggregate,
                                                        ISortDefinition sortDefinition,
                                                        ILegendDataModelBuilder legendDataModelBuilder)
            : base(plotDefinition, type, "Default", fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
        {
        }
    }
}
