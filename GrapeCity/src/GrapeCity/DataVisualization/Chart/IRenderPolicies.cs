/*
 * Exposes, as a query-able object, the IStringWrapPolicy that builds wrapped strings.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IRenderPolicies : IQueryInterface
    {
        IStringWrapPolicy wordWrapPolicy
        {
            get;
        }
    }
}
