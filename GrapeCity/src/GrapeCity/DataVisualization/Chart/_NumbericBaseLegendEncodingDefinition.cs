/*
 * Abstract base for numeric legends; each subclass decides where number field info comes from. The
 * plain numeric legend reads it from its number field definition, and the binned legend reads it
 * from the field behind the bins.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _NumbericBaseLegendEncodingDefinition : _SingleDataFieldLegendEncodingDefinition
    {
        /// <summary>
        /// Subclasses may return null when there is no numeric source, as the binned legend does
        /// for non-number fields.
        /// </summary>
        public abstract INumberDataField _numberFieldInfo();
        /// <summary>
        /// Takes a general IDataFieldDefinition so that both number and bin field definitions can
        /// reach the shared base.
        /// </summary>
        public _NumbericBaseLegendEncodingDefinition(IPlotDefinition plotDefinition,
                                                    LegendType legendType,
                                                    string legendVisualType,
                                                    IDataFieldDefinition fieldDefinition,
                                                    Aggregate aggregate,
                                                    ISortDefinition sortDefinition,
                                                    ILegendDataModelBuilder legendDataModelBuilder)
            : base(plotDefinition, legendType, legendVisualType, fieldDefinition,aggregate, sortDefinition, legendDataModelBuilder)
        {
        }
    }
}
