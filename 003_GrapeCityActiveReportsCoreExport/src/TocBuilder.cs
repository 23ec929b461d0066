// Written for the build: the document map tree the streaming HTML rendering writes as JSON (declared in no version of
// the tree); the bookmark service extracts it from the report's metadata.
using GrapeCity.ActiveReports.Rendering.Components.ToC;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal static class TocBuilder
    {
        public static TocTreeNode RestoreTree(BookmarkService bookmarkService, ILinkProvider linkProvider) =>
            bookmarkService?.ExtractTocBookmarks();
    }
}
