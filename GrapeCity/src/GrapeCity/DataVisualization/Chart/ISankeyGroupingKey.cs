/*
 * A grouping key made of a from value and a to value.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyGroupingKey
    {
        Options.DataValueType _from
        {
            get;
        }

        Options.DataValueType _to
        {
            get;
        }
    }
}
