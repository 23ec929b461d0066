/*
 * Gathers the bookmarks set on report items in laid-out pages into a ".Bookmarks" metadata
 * dictionary, creating that dictionary when it is missing. Each page's body, header and footer
 * area trees are walked depth-first. Every area whose report item has a non-empty bookmark yields
 * one entry pointing at that area. An entry is added only when its ID is not already in the map,
 * so the first occurrence across pages and areas is the one kept.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	static class InteractivityBuilder
	{
		public static void Build(IMetadataDictionary dictionary, IEnumerable<ILayoutPage> pages)
		{
			// A null dictionary means nothing is recorded. The pages themselves are walked in
			// sequence order, which decides which duplicate wins.
			if (dictionary == null) return;
			foreach (var page in pages)
				Build(dictionary, page);
		}

		public static void Build(IMetadataDictionary dictionary, ILayoutPage page)
		{
			if (dictionary == null) return;
			// A missing entry, or one that is not a dictionary, causes a new ".Bookmarks"
			// dictionary to be created and added.
			var map = dictionary[".Bookmarks"] as IMetadataDictionary;
			if (map == null)
			{
				map = new MetadataDictionary(".Bookmarks", null);
				dictionary.Add(map);
			}

			// The filter runs lazily just before each Add, so an entry added earlier in this loop
			// also blocks later entries with the same ID on the same page.
			foreach (var entry in Enumerable.Where<IMetadataDictionaryEntry>(InteractivityBuilder.GetPageEntries(page), entry => map[entry.ID] == null))
				map.Add(entry);
		}

		static IEnumerable<IMetadataDictionaryEntry> GetPageEntries(ILayoutPage page)
		{
			// Body entries come first, then header, then footer, and this order decides which
			// duplicate ID is kept.
			var result = Enumerable.Empty<IMetadataDictionaryEntry>();

			if (page.BodyArea != null && page.BodyArea.Children != null)
			{
				result = Enumerable.Concat<IMetadataDictionaryEntry>(result, Enumerable.SelectMany<ILayoutArea, IMetadataDictionaryEntry, IMetadataDictionaryEntry>(page.BodyArea.Children, (child) => InteractivityBuilder.GetAreaEntries(child), (child, grandchild) => grandchild));
			}
			if (page.Header != null && page.Header.Children != null)
			{
				result = Enumerable.Concat<IMetadataDictionaryEntry>(result, Enumerable.SelectMany<ILayoutArea, IMetadataDictionaryEntry, IMetadataDictionaryEntry>(page.Header.Children, (child) => InteractivityBuilder.GetAreaEntries(child), (child, grandchild) => grandchild));
			}

			if (page.Footer != null && page.Footer.Children != null)
			{
				result = Enumerable.Concat<IMetadataDictionaryEntry>(result, Enumerable.SelectMany<ILayoutArea, IMetadataDictionaryEntry, IMetadataDictionaryEntry>(page.Footer.Children, (child) => InteractivityBuilder.GetAreaEntries(child), (child, grandchild) => grandchild));
			}

			return result;
		}

		/// <summary>
		/// The area's own bookmark comes before its descendants' bookmarks.
		/// </summary>
		static IEnumerable<IMetadataDictionaryEntry> GetAreaEntries(ILayoutArea area)
		{
			var current = Enumerable.Select<string, IMetadataDictionaryEntry>(InteractivityBuilder.GetBookmarks(area), bookmark => InteractivityBuilder.CreateEntry(bookmark, area));

			if (area.Children != null)
			{
				return Enumerable.Concat<IMetadataDictionaryEntry>(current, Enumerable.SelectMany<ILayoutArea, IMetadataDictionaryEntry, IMetadataDictionaryEntry>(area.Children, (child) => InteractivityBuilder.GetAreaEntries(child), (child, grandchild) => grandchild));
			}

			return current;
		}

		static IMetadataDictionaryEntry CreateEntry(string bookmark, ILayoutArea area)
		{
			return new LayoutAreaMetadataEntry(bookmark, string.Empty, area);
		}

		static IEnumerable<string> GetBookmarks(ILayoutArea area)
		{
			// Areas without a report item or bookmark add nothing, but GetAreaEntries still visits
			// their children.
			if (area.ReportItem == null) return Enumerable.Empty<string>();

			string bookmark = area.ReportItem.Bookmark;
			if (!string.IsNullOrEmpty(bookmark))
			{
				IEnumerable<string> result = new string[]
				{
					bookmark
				};
				return result;
			}
			return Enumerable.Empty<string>();
		}
	}
}
