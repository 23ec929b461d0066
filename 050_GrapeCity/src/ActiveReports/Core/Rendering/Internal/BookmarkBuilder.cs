/*
 * Collects bookmarks from report items on laid-out pages into a ".Bookmarks" metadata dictionary
 * under a root dictionary, and creates that dictionary if it is absent. For each page it walks the
 * body, header and footer area trees, and each area with a non-empty bookmark on its report item
 * yields an entry that links the bookmark to that area. An entry whose ID is already in the map is
 * skipped, so the first area found for an ID wins.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class BookmarkBuilder
	{
		public static void Build(IMetadataDictionary root, IEnumerable<ILayoutPage> pages)
		{
			if (root == null)
			{
				return;
			}
			foreach (var page in pages)
			{
				Build(root, page);
			}
		}

		public static void Build(IMetadataDictionary root, ILayoutPage page)
		{
			if (root == null)
			{
				return;
			}
			// Repeated calls for later pages find and reuse the map created by the first call.
			var map = root[".Bookmarks"] as IMetadataDictionary;
			if (map == null)
			{
				map = new MetadataDictionary(".Bookmarks", null);
				root.Add(map);
			}
			// The Where clause is lazy and runs between the Add calls, so an ID repeated later on
			// the same page is also skipped.
			foreach (var item in GetDictionaryEntries(page).Where(a => map[a.ID] == null))
			{
				map.Add(item);
			}
		}

		private static IEnumerable<IMetadataDictionaryEntry> GetDictionaryEntries(ILayoutPage page)
		{
			// Sections are chained lazily in the order body, header, footer, which decides which
			// area wins a duplicate ID.
			IEnumerable<IMetadataDictionaryEntry> result = Enumerable.Empty<IMetadataDictionaryEntry>();
			if (page.BodyArea != null && page.BodyArea.Children != null)
			{
				result = result.Concat((((IEnumerable<ILayoutArea>)page.BodyArea.Children).SelectMany(BookmarkEntryCreator, (_, e) => e)));
			}
			if (page.Header != null && page.Header.Children != null)
			{
				result = result.Concat((((IEnumerable<ILayoutArea>)page.Header.Children).SelectMany(BookmarkEntryCreator, (_, e) => e)));
			}
			if (page.Footer != null && page.Footer.Children != null)
			{
				result = result.Concat((((IEnumerable<ILayoutArea>)page.Footer.Children).SelectMany(BookmarkEntryCreator, (_, e) => e)));
			}
			return result;
		}

		/// <summary>
		/// The traversal is depth-first: an area's own bookmark comes before those of its
		/// descendants.
		/// </summary>
		private static IEnumerable<IMetadataDictionaryEntry> BookmarkEntryCreator(ILayoutArea area)
		{
			var area1 = area;
			var result = GetBookmarks(area).Select(bookmark => CreateBookmarkMapEntry(bookmark, area1));
			if (area.Children != null)
			{
				return result.Concat((((IEnumerable<ILayoutArea>)area.Children).SelectMany(BookmarkEntryCreator, (_, e) => e)));
			}
			return result;
		}

		private static IMetadataDictionaryEntry CreateBookmarkMapEntry(string bookmark, ILayoutArea area)
		{
			return new LayoutAreaMetadataEntry(bookmark, string.Empty, area);
		}

		/// <summary>
		/// Yields zero or one bookmark; a null report item, or a null or empty Bookmark, yields
		/// none.
		/// </summary>
		private static IEnumerable<string> GetBookmarks(ILayoutArea area)
		{
			if (area.ReportItem == null)
			{
				return Enumerable.Empty<string>();
			}
			var value = area.ReportItem.Bookmark;
			if (!string.IsNullOrEmpty(value))
			{
				return new string[] { value };
			}
			return Enumerable.Empty<string>();
		}
	}
}
