/*
 * Field definition for date fields; the constructor accepts only a date field, and dateDataField
 * returns the stored field typed as one.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DateDataFieldDefinition : _DataFieldDefinition, IDateDataFieldDefinition
    {
        public _DateDataFieldDefinition(IDateDataField field, string format, string label) : base(field, format, label)
        {

        }
        public IDateDataField dateDataField()
        {
            return _dataField as IDateDataField;
        }
    }
}
