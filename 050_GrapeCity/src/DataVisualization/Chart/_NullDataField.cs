/*
 * A data field of DataType.Unknown; only its name and data source vary.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _NullDataField : _BaseDataField, INullDataField, IDataField, IEquatable<IDataField>
    {
        public _NullDataField(string name, string dataSource) : 
                base(name, GrapeCity.DataVisualization.Options.DataType.Unknown, dataSource)
        {
        }
    }
}
