/*
 * Contract identified by a Guid that asynchronously updates a project's packages from a string
 * dictionary and reports through a ValueTask whether the project uses the new SDK.
 */
using GrapeCity.ActiveReports.Design.Properties;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
  /// <exclude />
  [Guid("4FF5314F-F605-4D8B-9203-D76B8356DEC3")]
  public interface INugetInstallerService
  {
    Task UpdatePackagesAsync(object project, IDictionary<string, string> packages);
    ValueTask<bool> IsNewSdk(object project);
  }
}
