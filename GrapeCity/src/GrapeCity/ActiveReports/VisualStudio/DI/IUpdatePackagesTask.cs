using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using System.Collections.Generic;
using System.Threading.Tasks;
using ReferencesGroup = System.Collections.Generic.Dictionary<string, string>;

namespace GrapeCity.ActiveReports.VisualStudio.DI
{
	/// <summary>
	/// Upgrades a project's report package references.
	/// </summary>
	public interface IUpdatePackagesTask
	{
		/// <summary>
		/// These flags describe the project kind and affect how references are updated.
		/// </summary>
		bool IsWebSite { get; }
		bool IsNewSdkStyle { get; }
		bool IsNetcore { get; }
		/// <summary>
		/// Implies integration in VS, AV and UWP with OOTB reports model
		/// </summary>
		Task RunAsync();
		/// <summary>
		/// Called to update packages from UI
		/// </summary>
		/// <param name="packages">packages</param>
		Task UpdatePackagesAsync ( IDictionary<string,string> packages );
		/// <summary>
		/// Call this before the other members, because it supplies the IDE, project and managers
		/// they use.
		/// </summary>
		Task InitializeAsync ( _DTE dte, Project project, NugetPackageManager packageManager, ReferencesManager referencesManager );
		Task<IEnumerable<string>> GetArReferencesAsync ( );
		/// <summary>
		/// Returns the viewer and framework summary described by ProjectInfo.
		/// </summary>
		Task<ProjectInfo> GetProjectInfoAsync ( );
	}
}
