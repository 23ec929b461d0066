/*
 * Declares two cancellable asynchronous queries on a project's installed NuGet packages. One
 * returns full package metadata, the other only names.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EnvDTE;
using NuGet.VisualStudio;

namespace GrapeCity.ActiveReports.VisualStudio.DI
{
	public interface INugetPackageQueryService
	{
		Task<IEnumerable<IVsPackageMetadata>> GetInstalledPackagesAsync ( EnvDTE.Project project, CancellationToken cancellationToken );
		Task<IEnumerable<string>> GetInstalledPackageNamesAsync ( EnvDTE.Project project, CancellationToken cancellationToken );
	}
}
