using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Gives the GDI+ text layout service (written from its callers, the section document and its
	/// Page, which get it through WinCoreTools, and its implementation, Win.Services.GdiTextLayoutServiceFactory).
	/// </summary>
	public interface IGdiTextLayoutServiceFactory
	{
		ITextLayoutService Create();
	}
}
