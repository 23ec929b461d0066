/*
 * Defines a numeric legend whose number info comes straight from its number field definition.
 * Subclasses can override how that definition is obtained.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumbericLegendEncodingDefinition : _NumbericBaseLegendEncodingDefinition
    {
        /// <summary>
        /// Narrows the base's field parameter to INumberDataFieldDefinition, which makes the cast
        /// in _numberFieldDefinition match what was passed in.
        /// </summary>
        public _NumbericLegendEncodingDefinition(IPlotDefinition plotDefinition,
                                                LegendType type,
                                                string legendVisualType,
                                                INumberDataFieldDefinition fieldDefinition,
                                                Aggregate aggregate,
                                                ISortDefinition sortDefinition,
                                                ILegendDataModelBuilder legendDataModelBuilder)
            : base(plotDefinition, type, legendVisualType, fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
        {
        }
        /// <summary>
        /// callable for _itemizedRangeLegendEncodingDefinition.
        /// </summary>
        public virtual INumberDataFieldDefinition _numberFieldDefinition()
        {
            // Yields null if the stored definition is not a number field definition, since this is
            // an `as` cast.
            return this._fieldDefinition() as INumberDataFieldDefinition;
        }
        /// <summary>
        /// Chains through _numberFieldDefinition, so an override of that method also changes what
        /// this returns.
        /// </summary>
        public override INumberDataField _numberFieldInfo()
        {
            return _numberFieldDefinition().numberDataField();
        }
    }
}
