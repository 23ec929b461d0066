/*
 * Returns the ids of installed NuGet packages related to ActiveReports, looked up by the project's
 * GUID. For SDK-style projects only direct dependencies count, which drops transitive packages.
 * Other projects count every installed package.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    internal class NugetArReferenceProvider : IArReferenceProvider
    {
        private readonly INugetPackageQueryService _queryService;

        public NugetArReferenceProvider(INugetPackageQueryService queryService)
        {
            _queryService = queryService;
        }

        public async Task<IEnumerable<string>> GetAsync(IProjectContext context)
        {
            var packages = await _queryService.GetInstalledPackagesAsync(context.ProjectGuid);
            // The returned sequence is a deferred LINQ query over the fetched package list.
            return context.IsNewSdkStyle
                ? packages.Where(x => x.DirectDependency && ProjectHelper.IsRelatedToActiveReports(x.Id)).Select(x => x.Id)
                : packages.Where(x => ProjectHelper.IsRelatedToActiveReports(x.Id)).Select(x => x.Id);
        }
    }
}
