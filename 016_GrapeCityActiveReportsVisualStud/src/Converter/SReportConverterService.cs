using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// The type under which the package offers the report converter to Visual Studio's service provider
	/// (ProvideService/AddService); ReportConverterService is the service.
	/// </summary>
	[Guid(GuidList.guidStrSReportConverterService)]
	public interface SReportConverterService
	{
	}
}
