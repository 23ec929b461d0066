/*
 * Wraps a bin data field in a field definition; binDataField returns the stored field cast back to
 * its bin type.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public partial class _BinDataFieldDefinition : _DataFieldDefinition, IBinDataFieldDefinition
    {
        public _BinDataFieldDefinition(IBinDataField dataField, string format, string label)
            : base(dataField, format, label)
        {
        }

        public IBinDataField binDataField()
        {
            return _dataField as IBinDataField;
        }
    }
}
