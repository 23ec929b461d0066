using System.Drawing;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Measures text through GDI+ (written from its caller, the section document's Page, which gets it
	/// through WinCoreTools, and its implementation, Win.Services.GdiTextMetricsService).
	/// </summary>
	public interface IGdiTextMetrics
	{
		SizeF MeasureString(GrapeCity.ActiveReports.Document.Drawing.Font font, string strText);
	}
}
