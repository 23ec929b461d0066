/*
 * Itemized data-point legend model built from a single data-field encoding definition that adds a
 * settable symbol-definition iterator. The constructor only forwards its arguments, so the
 * iterator stays null until it is assigned through __symbolDefinitionIterator.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueDataPointItemizedLegendDataModel : _DataPointItemizedLegendDataModel
    {
        public ISymbolDefinitionIterator __symbolDefinitionIterator
        {
            get
            {
                return this.symbolDefinitionIterator;
            }
            set
            {
                this.symbolDefinitionIterator = value;
            }
        }
        public _ValueDataPointItemizedLegendDataModel(_SingleDataFieldLegendEncodingDefinition encodingDefinition, GrapeCity.DataVisualization.Options.ILegendOption legendOption, ILegendAdopter adopter = null)
            : base(encodingDefinition, legendOption, adopter)
        {
        }

        private ISymbolDefinitionIterator symbolDefinitionIterator;
    }
}
