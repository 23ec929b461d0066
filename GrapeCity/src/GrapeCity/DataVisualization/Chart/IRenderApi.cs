/*
 * Declares an object identified by an api name string, and a query-able builder that creates one
 * from that name and an IConfigPluginOption.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface IRenderApi
    {
        string api
        {
            get;
        }
    }
    public interface IRenderApiBuilder : IQueryInterface
    {
        IRenderApi buildRenderApi(string api, IConfigPluginOption option);
    }
}
