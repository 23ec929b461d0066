using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// The type under which the package offers the data provider registration (IRegisterDataProviderService) to Visual
	/// Studio's service provider, where the package's IPackageService.RegisterDataProvider asks for it;
	/// RegisterDataProviderService is the service.
	/// </summary>
	[Guid(global::GrapeCity.ActiveReports.Design.Guids.guidStrSRegisterDataProviderService)]
	public interface SRegisterDataProviderService
	{
	}
}
