using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Gives the GDI+ image converter service (written from its callers, the section document, its
	/// Page and Picture, which get it through WinCoreTools, and its implementation,
	/// Win.Services.GdiImageConverterServiceFactory).
	/// </summary>
	public interface IGdiImageConvertServiceFactory
	{
		IImageConverterService Create();
	}
}
