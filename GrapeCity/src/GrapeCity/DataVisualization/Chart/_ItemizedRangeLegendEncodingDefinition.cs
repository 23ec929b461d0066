/*
 * Defines a legend for a plain numeric field from a size or color encoding. Its number field
 * definition comes from casting the stored field definition. Equality adds an aggregate check on
 * top of the base comparison.
 */
using GrapeCity.DataVisualization.Options;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// from sizeencoding or coloringencoding
    /// </summary>
    public class _ItemizedRangeLegendEncodingDefinition : _NumbericLegendEncodingDefinition
    {
        /// <summary>
        /// The constructor only takes an INumberDataFieldDefinition, so the cast in
        /// _numberFieldDefinition is expected to succeed. The visual type is fixed to "Default".
        /// </summary>
        public _ItemizedRangeLegendEncodingDefinition(IPlotDefinition plotDefinition,
                                                        LegendType type,
                                                        INumberDataFieldDefinition fieldDefinition,
                                                        Aggregate aggregate,
                                                        ISortDefinition sortDefinition,
                                                        ILegendDataModelBuilder legendDataModelBuilder)
            : base(plotDefinition, type, "Default", fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
        {
        }
        /// <summary>
        /// Overrides the base version with the same cast, so the override adds no new behavior
        /// here.
        /// </summary>
        public override INumberDataFieldDefinition _numberFieldDefinition()
        {
            return this._fieldDefinition() as INumberDataFieldDefinition;
        }

        public override bool equalsWith(ILegendDefinition definition)
        {
            // Only another _ItemizedRangeLegendEncodingDefinition can be equal; other numeric
            // legends are rejected here.
            if(!(definition is _ItemizedRangeLegendEncodingDefinition))
            {
                return false;
            }

            if(this == definition)
            {
                return true;
            }

            // Aggregates must match as well: the same field summed and listed gives two different
            // legends. The aggregate is checked before the base comparison runs.
            return this._aggregate() == (definition as _ItemizedRangeLegendEncodingDefinition)._aggregate() 
                && base.equalsWith(definition as _ItemizedRangeLegendEncodingDefinition);
        }
    }
}
