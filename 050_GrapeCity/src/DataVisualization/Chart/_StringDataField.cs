/*
 * A data field whose type is fixed to DataType.String; callers supply only the name and data
 * source.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _StringDataField : _BaseDataField, IStringDataField, IDataField, IEquatable<IDataField>
    {
        public _StringDataField(string name, string dataSource) : 
                base(name, GrapeCity.DataVisualization.Options.DataType.String, dataSource)
        {
        }
    }
}
