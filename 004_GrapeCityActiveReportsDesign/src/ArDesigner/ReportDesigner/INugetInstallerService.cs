/*
 * Async contract that updates a project's packages from a string dictionary and reports whether
 * the untyped project uses the new SDK.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	[Guid("830F969F-A6B8-4EA4-8263-84F073CBA198")]
	public interface INugetInstallerService
	{
		Task UpdatePackagesAsync(object project, IDictionary<string, string> packages);
		ValueTask<bool> IsNewSdk(object project);

	}
}
