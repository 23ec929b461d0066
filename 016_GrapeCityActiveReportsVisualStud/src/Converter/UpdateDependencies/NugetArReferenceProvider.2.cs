/*
 * Lists the ids of installed NuGet packages related to ActiveReports for a project, looked up by
 * project GUID. SDK-style projects count only direct dependencies, so packages pulled in
 * transitively are left out; legacy projects count every installed package.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Core;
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
            var installedPackages = await _queryService.GetInstalledPackagesAsync(context.ProjectGuid);
            // The Where and Select run lazily over the fetched list, so the filter is applied each
            // time the result is enumerated.
            return context.IsNewSdkStyle
                ? installedPackages
                    .Where(x => x.DirectDependency && ProjectHelper.IsRelatedToActiveReports(x.Id))
                    .Select(x => x.Id)
                : installedPackages
                    .Where(x => ProjectHelper.IsRelatedToActiveReports(x.Id))
                    .Select(x => x.Id);
        }
    }
}
