using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// The type under which the package offers the NuGet installer (INugetInstallerService) to Visual Studio's
	/// service provider, where the template wizards ask for it; NugetInstallerService is the service.
	/// </summary>
	[Guid(global::GrapeCity.ActiveReports.Design.Guids.guidStrSNugetInstallerService)]
	public interface SNugetInstallerService
	{
	}
}
