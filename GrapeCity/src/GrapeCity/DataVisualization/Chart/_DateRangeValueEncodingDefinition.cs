/*
 * Range value encoding whose lower and upper bounds are date fields; it narrows the constructor's
 * parameter types and adds no behavior.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DateRangeValueEncodingDefinition : _RangeValueEncodingDefinition
    {
        public _DateRangeValueEncodingDefinition(IPlotDefinition plotDefinition, IDateDataFieldDefinition lowerFieldDefinition, IDateDataFieldDefinition upperFieldDefinition, bool excludeNulls) : base(plotDefinition, lowerFieldDefinition, upperFieldDefinition, excludeNulls)
        {

        }
    }
}
