using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Turns report items, fixed-page contents and report sections into bookmark ids and registers
	/// them as document-map and scope markers on each rendered page.
	/// </summary>
	internal sealed class BookmarkManager : IPageProcessor
	{
		private readonly Lazy<bool> _createScopeBookmarks;
		private readonly BookmarkTable _bookmarkRegistry;
		/// <summary>
		/// Scope keys already emitted; a key appearing again on a later area or page is not
		/// registered twice.
		/// </summary>
		private readonly HashSet<string> _createdBookmarks;
		public BookmarkManager(Func<bool> trackScopes = null)
		{
			// The delegate is called at most once, on the first area of the first page with a
			// document map; with no delegate, scope bookmarks are never created.
			_createScopeBookmarks = new Lazy<bool>(trackScopes ?? (() => false));
			_bookmarkRegistry = new BookmarkTable();
			_createdBookmarks = new HashSet<string>();
		}

		/// <summary>
		/// Returns the bookmark for the specified rendering item. The result is not a display name
		/// for a TOC or document map entry, but a string that can be used as a bookmark in code or
		/// placed inside the <see cref="ReportBookmark"/> property of a text box to insert a
		/// legacy-style bookmark.
		/// </summary>
		public string CreateBookmark(IReportItem item)
		{
			return CreateBookmarkInternal(item);
		}

		/// <summary>
		/// Returns the bookmark for the specified rendering item. The result is not a display name
		/// for a TOC or document map entry, but a string that can be used as a bookmark in code or
		/// placed inside the <see cref="ReportBookmark"/> property of a text box to insert a
		/// legacy-style bookmark.
		/// </summary>
		public string CreateBookmark(IFixedPageContent item)
		{
			return CreateBookmarkInternal(item);
		}

		/// <summary>
		/// Returns the bookmark for the specified rendering item. The result is not a display name
		/// for a TOC or document map entry, but a string that can be used as a bookmark in code or
		/// placed inside the <see cref="ReportBookmark"/> property of a text box to insert a
		/// legacy-style bookmark.
		/// </summary>
		public string CreateBookmark(ReportSectionBase reportSection)
		{
			return CreateBookmarkInternal(reportSection);
		}

		private string CreateBookmarkInternal(object item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			return _bookmarkRegistry.GetOrCreateBookmark(item);
		}
		private void RegisterNonTopMostReportSection(IReport report, IMetadataDictionary metadata, ReportSectionBase reportSection, ILayoutArea area)
		{
			var toc = report.GetDocumentMap();
			var label = ResolveBookmark(reportSection, toc.Source);

			if (!string.IsNullOrEmpty(label))
			{
				global::GrapeCity.ActiveReports.Rendering.Components.ToC.BookmarkService.RegisterBookmark(metadata, label, area);
			}
		}

		/// <summary>
		/// Registers all of the bookmarks on a single top-level page.
		/// </summary>
		public void ProcessPage(IReport report, IMetadataDictionary metadata, ILayoutPage page, ReportSectionBase reportSection)
		{
			var toc = report.GetDocumentMap();
			if (toc.Source == DocumentMapSource.None)
				return;

			// A section that begins on this page gets its bookmark on the whole body area, ahead
			// of the item bookmarks.
			if (page is RenderedPage pageBreakPage && pageBreakPage.IsFirstInSection && reportSection != null)
			{
				RegisterNonTopMostReportSection(report, metadata, reportSection, page.BodyArea);
			}

			// Every nested area of the body, not just direct children, can carry a bookmark.
			var areas = page.BodyArea.Children.Flatten(x => x.Children ?? Enumerable.Empty<ILayoutArea>());
			bool? hasToc = default;
			// The TOC-list search over the page runs at most once per page and only when some area
			// lacks its own label.
			Func<bool> hasTocItemDelegate = () => hasToc ??= areas.Any(x => x.ReportItem is ITocList);
			foreach (var area in areas)
			{
				RegisterAreaBookmarks(metadata, area, hasTocItemDelegate, toc.Source);
			}
		}

		private void RegisterAreaBookmarks(IMetadataDictionary metadata, ILayoutArea area, Func<bool> hasTocItem, DocumentMapSource documentMapSource)
		{
			if (area == null)
				return;
			var item = area.ReportItem;
			if (item == null)
				return;
			// Bookmarks are keyed on the prototype, so every proxy copy of a text box resolves to
			// the same bookmark.
			if (item is TextboxProxy proxy)
			{
				item = proxy.Prototype;
			}

			// Register TOC markers
			var label = ResolveBookmark(item, documentMapSource);
			if (!string.IsNullOrEmpty(label))
			{
				global::GrapeCity.ActiveReports.Rendering.Components.ToC.BookmarkService.RegisterBookmark(metadata, label, area);
			}

			// Register data scope-based markers
			if (_createScopeBookmarks.Value)
			{
				foreach (var scopeLabel in GetScopeKeys(item))
				{
					global::GrapeCity.ActiveReports.Rendering.Components.ToC.BookmarkService.RegisterBookmark(metadata, scopeLabel, area);
				}
			}

			if (string.IsNullOrEmpty(label))
			{
				// Falls back to the fixed-page content owning this area, unless the page holds a
				// TOC list.
				if (area.ContentRange is IFixedPageLayoutRange fixedRange && fixedRange.Owner is IFixedPage page && !hasTocItem())
				{
					var content = page.Contents[fixedRange.GroupIndex];
					var contentLabel = ResolveBookmark(content, documentMapSource);
					if (!string.IsNullOrEmpty(contentLabel))
					{
						global::GrapeCity.ActiveReports.Rendering.Components.ToC.BookmarkService.RegisterBookmark(metadata, contentLabel, area);
					}
				}
			}
		}

		internal string ResolveBookmark(object item, DocumentMapSource documentMapSource)
		{
			// An existing bookmark wins even when the item has no heading text.
			var label = _bookmarkRegistry.GetBookmark(item);
			if (!string.IsNullOrEmpty(label))
				return label;
			// Only items with heading text for the given source get a new bookmark; others yield
			// null.
			var label2 = DocumentMapBuilder.GetHeadingText(item, documentMapSource);
			if (!string.IsNullOrEmpty(label2))
				return CreateBookmarkInternal(item);

			return null;
		}

		internal IEnumerable<string> GetScopeKeys(IReportItem
			item)
		{
			if (!(item is IReportItemRender instance))
				yield break;
			if (!(instance.DataScope is DataScopeBase scope))
				yield break;
			string key = scope.ScopeKey;
			if (string.IsNullOrEmpty(key))
				yield break;
			// Walks from the full key to its comma-separated prefixes: "a,b,c" yields
			// "$scope_a,b,c", "$scope_a,b", "$scope_a". Stops at the first key already added,
			// since its prefixes were added with it.
			while (!string.IsNullOrEmpty(key))
			{
				if (!_createdBookmarks.Add(key))
					yield break;
				yield return FormattableString.Invariant($"$scope_{key}");
				var index = key.LastIndexOf(',');
				// A comma at position 0 or none ends the walk.
				key = index > 0 ? key.Substring(0, index) : null;
			}
		}
		/// <summary>
		/// Does nothing unless the services supply a document map with a source and a
		/// BookmarkManager; creating the bookmark here lets pages resolve it later.
		/// </summary>
		public static void RegisterBookmark(IDocumentMapItem item, IServiceProvider reportServices, ITreeItem renderItem = null)
		{
			if (item == null || string.IsNullOrEmpty(item.Label))
				return;

			if (!(reportServices.GetService(typeof(DocumentMap)) is DocumentMap documentMap) || documentMap.Source == DocumentMapSource.None)
				return;

			if (!(reportServices.GetService(typeof(BookmarkManager)) is BookmarkManager bookmarkService))
				return;

			if (renderItem == null)
			{
				renderItem = item.ToRenderTreeItem();
			}

			if (renderItem == null)
				return;

			if (DocumentMapBuilder.GetContentItem(renderItem) is not IReportItem reportItem)
				return;

			bookmarkService.CreateBookmark(reportItem);
		}
	}
}
