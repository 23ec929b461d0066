using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Draws a custom control of a section report (written from its caller, CustomControl, and its
	/// implementation, Win.Services.CustomControlRenderer).
	/// </summary>
	public interface ICustomControlRenderer
	{
		void Render(DrawCanvas page, CustomControl control, PointF pageOffset, float startPos, float endPos, bool isFullTrust);
	}
}
