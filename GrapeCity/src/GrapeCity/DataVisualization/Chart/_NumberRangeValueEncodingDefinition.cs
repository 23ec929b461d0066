/*
 * Range value encoding whose lower and upper bounds are number fields; it narrows the
 * constructor's parameter types and adds nothing else.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberRangeValueEncodingDefinition : _RangeValueEncodingDefinition
    {
        public _NumberRangeValueEncodingDefinition(IPlotDefinition plotDefinition, INumberDataFieldDefinition lowerFieldDefinition, INumberDataFieldDefinition upperFieldDefinition, bool excludeNulls) : base(plotDefinition, lowerFieldDefinition, upperFieldDefinition, excludeNulls)
        {

        }
    }
}
