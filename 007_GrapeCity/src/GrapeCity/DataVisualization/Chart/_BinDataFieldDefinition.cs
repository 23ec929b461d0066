namespace GrapeCity.DataVisualization.Chart
{
    public partial class _BinDataFieldDefinition : _DataFieldDefinition, IBinDataFieldDefinition
    {
        /// <summary>
        /// Returns null when the wrapped field is not a bin field.
        /// </summary>
        public IBinDataField binDataField()
        {
            return _dataField as IBinDataField;
        }
    }
}
