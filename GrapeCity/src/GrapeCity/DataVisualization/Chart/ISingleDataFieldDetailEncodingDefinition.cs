/*
 * A detail encoding over one data field, with a read-only flag for excluding null values.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 代表只针对一个字段定义
    /// </summary>
    public interface ISingleDataFieldDetailEncodingDefinition : IDetailEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
    {
        IDataFieldDefinition _dataFieldDefinition { get; }

        bool _excludeNulls
        {
            get;
        }
    }
}
