/*
 * Maps a bookmark id to its page number and target element id.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal interface IBookmarkResolver
	{
		bool TryResolveBookmark(string bookmarkId, out int pageNumber, out string targetId);
	}
}
