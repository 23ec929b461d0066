using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Written from its callers (declared nowhere): a link collector that also places bookmarks, as
	/// InteractiveReportCanvas asks of it for each area with a bookmark or a TOC anchor.
	/// </summary>
	internal interface IBookmarkRenderer
	{
		void AddBookmark(string bookmark, int pageNumber, RectangleF area);
	}
}
