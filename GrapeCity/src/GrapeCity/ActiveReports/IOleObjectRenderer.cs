using System.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Draws an OLE object of a section report (written from its caller, OleObject, and its
	/// implementation, Win.Services.OleObjectRenderer).
	/// </summary>
	public interface IOleObjectRenderer
	{
		Image Render(OleObject ole, PointF pageOffset, float startPos, float endPos, bool fullTrust);
	}
}
