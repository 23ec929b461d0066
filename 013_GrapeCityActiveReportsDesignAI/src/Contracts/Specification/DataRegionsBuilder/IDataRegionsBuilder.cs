/*
 * Contract for one asynchronous build: BuildSettings in, DataRegionsResult with its outcome out.
 */
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder
{
    public interface IDataRegionsBuilder
    {
        Task<DataRegionsResult> BuildDataRegionsAsync(BuildSettings buildSettings);
    }
}
