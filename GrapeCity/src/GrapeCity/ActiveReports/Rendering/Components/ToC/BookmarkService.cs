/*
 * Resolves bookmark names to page numbers and builds a table-of-contents tree from a shared
 * metadata dictionary. Bookmarks live in a nested dictionary stored under the ".Bookmarks" key.
 * RegisterBookmark creates that dictionary on first use and adds entries, while ResolvePageNumber
 * and ResolveBookmark read them through FindBookmark; both paths lock on the metadata object. Page
 * numbers given to callers are shifted by the start page passed to the constructor.
 * ExtractTocBookmarks walks the ".TOC" entry recursively into TocTreeNode children under a "$root"
 * node.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System.Linq;

namespace GrapeCity.ActiveReports.Rendering.Components.ToC
{
    /// <summary>
    /// Allow to quickly extract information about bookmarks in layout document
    /// </summary>
    public sealed class BookmarkService : Extensibility.Rendering.Components.ToC.IBookmarkService
    {
        /// <summary>
        /// Bookmark lookups and registrations lock on this instance, so it doubles as the
        /// synchronization object.
        /// </summary>
        private readonly Extensibility.Rendering.Components.IMetadataDictionary _metadata;
        /// <summary>
        /// The page number that layout page 1 maps to, so a value of 5 makes layout page 3 report
        /// as 7.
        /// </summary>
        private readonly int _startPageNumber;

        /// <summary>Creates new instance of <see cref="BookmarkService"/></summary>
        /// <param name="metadata">Meatadata dictionary to extract bookmarks from</param>
        /// <param name="startPageNumber">Starting page number. Default value is 1</param>
        public BookmarkService(Extensibility.Rendering.Components.IMetadataDictionary metadata, int startPageNumber = 1)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(nameof(metadata));
            }
            _metadata = metadata;
            _startPageNumber = startPageNumber;
        }

        /// <summary>
        /// Returns page number associated with bookmark
        /// </summary>
        /// <param name="bookmark">Bookmark name</param>
        /// <returns>Page number if bookmark is found and null otherwise</returns>
        public int? ResolvePageNumber(string bookmark)
        {
            var entry = FindBookmark(_metadata, bookmark);
            // Null when the bookmark is missing, has no layout area, or its area has no page. With
            // a start page of 10, layout page 2 returns 11.
            return entry?.LayoutArea?.Page != null
                ? entry.LayoutArea.Page.PageNumber + (_startPageNumber - 1) : (int?)null;
        }

        /// <summary>
        /// Retuns detailed bookmark information (page number in Layout and page number in the exported document).
        /// </summary>
        /// <param name="bookmark">Bookmark name</param>
        /// <returns>Bookmark information if bookmark is found and null otherwise</returns>
        public BookmarkInfo ResolveBookmark(string bookmark)
        {
            var entry = FindBookmark(_metadata, bookmark);
            if (entry?.LayoutArea?.Page != null)
            {
                // The first value is the raw layout page and the second is shifted by the start
                // page.
                return new BookmarkInfo(
                    entry.LayoutArea.Page.PageNumber,
                    entry.LayoutArea.Page.PageNumber + (_startPageNumber - 1));
            }

            return null;
        }

        private static Extensibility.Rendering.Components.IMetadataDictionaryEntry FindBookmark(
            Extensibility.Rendering.Components.IMetadataDictionary metadata,
            string bookmark)
        {
            // Locking keeps this read from overlapping RegisterBookmark while it may be creating
            // or filling the ".Bookmarks" dictionary.
            lock (metadata)
            {
                // Yields null when no ".Bookmarks" entry exists yet or when that entry is not a
                // dictionary.
                return (metadata[".Bookmarks"] as Extensibility.Rendering.Components.IMetadataDictionary)?[bookmark];
            }
        }

        internal static bool RegisterBookmark(
			Extensibility.Rendering.Components.IMetadataDictionary metadata,
			string bookmark,
			Extensibility.Layout.ILayoutArea layoutArea)
        {
			// Null metadata returns false instead of throwing, unlike the constructor.
			if (metadata == null)
			{
				return false;
			}
            if (String.IsNullOrEmpty(bookmark))
			{
				throw new ArgumentNullException(nameof(bookmark));
			}
            
            lock (metadata)
			{
				// The lookup, its creation and the duplicate check all run inside one lock, so two
				// callers cannot both create the dictionary or both add the same name.
				var bookmarksLookup = metadata[".Bookmarks"] as Extensibility.Rendering.Components.IMetadataDictionary;
				if (bookmarksLookup == null)
				{
					bookmarksLookup = new MetadataDictionary(".Bookmarks", null);
					metadata.Add(bookmarksLookup);
				}

                // The first registration of a name wins; later ones return false and leave the
                // original layout area in place.
                if (bookmarksLookup[bookmark] != null)
                {
                    return false;
                }
				// The bookmark name is used as both ID and contents, and the entry's Name returns
				// that ID.
				bookmarksLookup.Add(new BookmarkEntry(layoutArea, bookmark, bookmark));
			}

            return true;
        }

        public TocTreeNode ExtractTocBookmarks()
        {
            // Returns null instead of an empty root when there is no ".TOC" entry.
            if (_metadata?[".TOC"] == null)
            {
                return null;
            }

            var root = new TocTreeNode("$root");
            return ExtractBookmarks(_metadata[".TOC"], root);
        }

        private static TocTreeNode ExtractBookmarks(Extensibility.Rendering.Components.IMetadataDictionaryEntry e, TocTreeNode node)
        {
            // Only dictionary entries have children, so a plain entry ends the recursion and the
            // node comes back unchanged.
            if (e is Extensibility.Rendering.Components.IMetadataDictionary dict)
            {
                foreach (Extensibility.Rendering.Components.IMetadataDictionaryEntry entry in dict)
                {
                    var area = entry.LayoutArea;
                    // Add returns the existing child when name, page and area all match, so such
                    // entries merge and their children combine. The page is the raw layout number
                    // and is not shifted by the start page. Each coordinate is divided by 1440, so
                    // a Left of 2880 becomes 2.
                    var n = node.Add(
                       entry.Name,
                       entry.LayoutArea.Page.PageNumber,
                       new RectangleF(area.Left / 1440f, area.Top / 1440f, area.Width / 1440f, area.Height / 1440f));

                    ExtractBookmarks(entry, n);
                    // Id is set after recursion, so when entries merge, the last entry's ID is the
                    // one kept.
                    n.Id = entry.ID;
                }
            }

            return node;
        }
    }
}
