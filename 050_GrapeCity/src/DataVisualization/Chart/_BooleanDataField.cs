/*
 * A data field whose type is fixed to DataType.Boolean; callers supply only the name and data
 * source.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BooleanDataField : _BaseDataField, IBooleanDataField, IDataField, IEquatable<IDataField>
    {
        public _BooleanDataField(string name, string dataSource) : 
                base(name, GrapeCity.DataVisualization.Options.DataType.Boolean, dataSource)
        {
        }
    }
}
