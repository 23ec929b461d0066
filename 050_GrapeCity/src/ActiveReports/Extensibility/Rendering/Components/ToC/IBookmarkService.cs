using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC
{
    /// <summary>
    /// Provides capabilities to work with bookmarks defined within a report.
    /// </summary>
    public interface IBookmarkService
    {
        /// <summary>
        /// Returns null when no page number can be resolved for the bookmark, so callers must
        /// handle the missing value rather than assume a page.
        /// </summary>
        int? ResolvePageNumber(string bookmark);
    }
    /// <summary>
    /// Provides capabilities for grouping bookmarks within a scope instance.
    /// </summary>
    public interface IScopeBookmarkService: IBookmarkService
    {
        /// <summary>
        /// Gets the collection of bookmarks associated with a scope instance.
        /// </summary>
        /// <param name="area">The area related to a scope instance for which bookmarks must be retrieved.</param>
        /// <returns>The collection of bookmarks.</returns>
        IEnumerable<string> GetScopeBookmarks(ILayoutArea area);
    }
}
