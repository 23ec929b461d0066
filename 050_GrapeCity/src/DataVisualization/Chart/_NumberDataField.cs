/*
 * A data field whose type is fixed to DataType.Number; callers supply only the name and data
 * source.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberDataField : _BaseDataField, INumberDataField, IDataField, IEquatable<IDataField>
    {
        public _NumberDataField(string name, string dataSource) : 
                base(name, GrapeCity.DataVisualization.Options.DataType.Number, dataSource)
        {
        }
    }
}
