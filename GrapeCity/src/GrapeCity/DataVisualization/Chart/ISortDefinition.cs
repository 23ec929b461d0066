/*
 * A comparable sort definition that tells whether the order is ascending.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISortDefinition : IEquatable<ISortDefinition>
    {
        bool _isAscending
        {
            get;
        }
    }
}
