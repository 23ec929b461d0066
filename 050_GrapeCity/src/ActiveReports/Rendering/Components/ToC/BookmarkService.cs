using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;

namespace GrapeCity.ActiveReports.Rendering.Components.ToC
{
	/// <summary>
	/// Provides access to the created bookmarks and tables of contents information.
	/// </summary>
	public sealed class BookmarkInfo
	{
		internal BookmarkInfo(
			int physicalPageNumber,
			int logicalPageNumber,
			RectangleF area)
		{
			this.PhysicalPageNumber = physicalPageNumber;
			this.LogicalPageNumber = logicalPageNumber;
			this.Area = area;
		}
		/// <summary>
		/// Gets the physical page number for the bookmark or ToC entry.
		/// </summary>
		public int PhysicalPageNumber { get; }

		/// <summary>
		/// Gets the logical page number for the bookmark or ToC entry, counted from the document start page number.
		/// </summary>
		public int LogicalPageNumber { get; }

		/// <summary>
		/// Gets the coordinates of the bookmark, relative to the physical page.
		/// </summary>
		public RectangleF Area { get; }
	}

	/// <summary>
	/// Provides an implementation of the bookmark service.
	/// </summary>
	public sealed class BookmarkService : IScopeBookmarkService
	{
		private readonly IMetadataDictionary _metadata;
		/// <summary>
		/// The value is added to physical page numbers as an offset: with a start of 5, physical
		/// page 1 is logical page 5.
		/// </summary>
		private readonly int _startPageNumber;
		/// <summary>
		/// Initializes a new instance of the <see cref="BookmarkService"/> class.
		/// </summary>
		/// <param name="metadata">The metadata dictionary instance from an <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport"/> instance.</param>
		/// <param name="startPageNumber">Document start page number (1 by default).</param>
		public BookmarkService(IMetadataDictionary metadata, int startPageNumber = 1)
		{
			if (metadata == null)
			{
				throw new ArgumentNullException(nameof(metadata));
			}

			_metadata = metadata;
			_startPageNumber = startPageNumber;
		}

		/// <summary>
		/// Resolves a page number for the specified bookmark.
		/// </summary>
		/// <param name="bookmark">The bookmark identifier. Provided by the designer as the Document Map Label (in a software development context, the equivalent of an ID property or ID attribute in XML).</param>
		/// <returns>Returns the page number for the specified bookmark.</returns>
		public int? ResolvePageNumber(string bookmark)
		{
			var bmark = FindBookmark(_metadata, bookmark);
			// Returns the logical number, not the physical one; null when the bookmark is unknown
			// or has no page.
			return bmark?.LayoutArea?.Page != null ? bmark.LayoutArea.Page.PageNumber + (_startPageNumber - 1) : (int?)null;
		}

		/// <summary>
		/// Gets the coordinates of the bookmark, the physical page number and the logical page number.
		/// </summary>
		/// <param name="bookmark">The bookmark identifier. Provided by the designer as the Document Map Label (in a software development context, the equivalent of an ID property or ID attribute in XML).</param>
		/// <returns>Returns the coordinates of the bookmark, the physical page number and the logical page number.</returns>
		public BookmarkInfo ResolveBookmark(string bookmark)
		{
			var bmark = FindBookmark(_metadata, bookmark);
			if (bmark != null && bmark.LayoutArea != null && bmark.LayoutArea.Page != null)
			{
				return new BookmarkInfo(
					bmark.LayoutArea.Page.PageNumber,
					bmark.LayoutArea.Page.PageNumber + (_startPageNumber - 1),
					new RectangleF(
						bmark.LayoutArea.Left,
						bmark.LayoutArea.Top,
						bmark.LayoutArea.Width,
						bmark.LayoutArea.Height));
			}

			return null;
		}

		/// <summary>
		/// Retrieves all the valid scope bookmark names for the given layout area.
		/// </summary>
		/// <param name="area">The layout area to retrieve scope bookmarks for.</param>
		/// <returns>Returns the bookmarks within the given scope.</returns>
		public IEnumerable<string> GetScopeBookmarks(ILayoutArea area)
		{
			var scopedReportItem = area?.ReportItem as IReportItemRender;
			if (scopedReportItem == null)
			{
				yield break;
			}

			var scope = scopedReportItem.DataScope as Rendering.Data.DataScopeBase;
			if (scope == null)
			{
				yield break;
			}

			var scopeKey = scope.ScopeKey;
			if (string.IsNullOrEmpty(scopeKey))
			{
				yield break;
			}

			// Walks from the innermost scope outward by dropping the last comma-separated segment,
			// e.g. "a,b,c" then "a,b" then "a".
			while (!string.IsNullOrEmpty(scopeKey))
			{
				var scopeBookmark = $"$scope_{scopeKey}";
				var metadata = FindBookmark(_metadata, scopeBookmark);
				// Stops at the first ancestor scope whose bookmark is missing or was registered
				// for a different layout area, so only an unbroken chain is returned.
				if (metadata == null || !ReferenceEquals(metadata.LayoutArea, area))
				{
					break;
				}

				yield return scopeBookmark;

				var index = scopeKey.LastIndexOf(',');
				// A comma at index 0 or no comma at all ends the walk.
				scopeKey = index > 0 ? scopeKey.Substring(0, index) : null;
			}
		}

		private static IMetadataDictionaryEntry FindBookmark(IMetadataDictionary metadata, string bookmark)
		{
			// Locks the shared metadata dictionary, the same object RegisterBookmark locks, so
			// lookups do not overlap registration.
			lock (metadata)
			{
				var bookmarks = metadata[".Bookmarks"] as IMetadataDictionary;
				return bookmarks?[bookmark];
			}
		}

		/// <summary>
		/// Returns false when there is no metadata or the name is already taken; the first
		/// registration wins and is never replaced.
		/// </summary>
		internal static bool RegisterBookmark(IMetadataDictionary metadata, string bookmark, ILayoutArea area)
		{
			if (metadata == null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(bookmark))
			{
				throw new ArgumentNullException(nameof(bookmark));
			}

			lock (metadata)
			{
				var bookmarks = metadata[".Bookmarks"] as IMetadataDictionary;
				if (bookmarks == null)
				{
					// The ".Bookmarks" dictionary is created on first registration, so
					// FindBookmark must handle its absence.
					bookmarks = new MetadataDictionary(".Bookmarks", null);
					metadata.Add(bookmarks);
				}

				if (bookmarks[bookmark] != null)
				{
					return false;
				}

				bookmarks.Add(new BookmarkEntry(area, bookmark, bookmark));
			}

			return true;
		}

		public TocTreeNode ExtractTocBookmarks()
		{
			if (_metadata?[".TOC"] == null)
			{
				return null;
			}

			var root = new TocTreeNode("$root");

			// Create a root TOC node and begin traversing the TOC metadata
			return ExtractBookmarks(_metadata[".TOC"], root);
		}

		private static TocTreeNode ExtractBookmarks(IMetadataDictionaryEntry tocEntry, TocTreeNode parent)
		{
			if (!(tocEntry is IMetadataDictionary entryNode))
			{
				return parent;
			}

			// Iterate over each TOC metadata entry and populate the appropriate node
			foreach (var entry in entryNode)
			{
				var layout = entry.LayoutArea;
				// Layout coordinates are divided by 1440, so a Left of 2880 becomes 2. The page is
				// the physical page number, without the start offset, and every entry must have a
				// layout area on a page.
				var node = parent.Add(entry.Name, entry.LayoutArea.Page.PageNumber, new RectangleF(layout.Left / 1440f, layout.Top / 1440f, layout.Width / 1440f, layout.Height / 1440f));

				ExtractBookmarks(entry, node);

				// The ID is set after the children are extracted, so the node still has its
				// initial empty ID while its subtree is built.
				node.Id = entry.ID;
			}

			return parent;
		}
	}
}
