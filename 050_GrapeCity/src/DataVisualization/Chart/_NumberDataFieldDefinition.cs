/*
 * Field definition for number fields; the constructor accepts only a number field, and
 * numberDataField returns the stored field typed as one.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberDataFieldDefinition : _DataFieldDefinition, INumberDataFieldDefinition
    {

        public _NumberDataFieldDefinition(INumberDataField field, string format, string label) : base(field, format, label) { }

        public INumberDataField numberDataField()
        {
            return _dataField as INumberDataField;
        }
    }
}
