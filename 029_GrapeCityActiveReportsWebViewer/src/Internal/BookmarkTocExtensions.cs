/*
 * Builds a table-of-contents tree from a section document's bookmarks, and rewrites node ids of a
 * bookmark-service tree through a link provider. ExtractBookmarks starts at a "$root" node and
 * passes each bookmark to AddToTocRecursively, which peels off one backslash-separated level per
 * call. ApplyLinkTargets walks the nodes depth-first and replaces each Id in place.
 */
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Export.Svg.Page;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal static class BookmarkTocExtensions
	{
		public const string TocStreamName = ".toc.json";

		public static TocTreeNode ExtractBookmarks(this SectionDocument document)
		{
			var rootNode = new TocTreeNode("$root");
			foreach (Bookmark bookmark in document.Bookmarks)
			{
				AddToTocRecursively(document, rootNode, bookmark.Label, bookmark.Offset, bookmark.PageNumber);
			}

			return rootNode;
		}

		private static void AddToTocRecursively(SectionDocument document, TocTreeNode root, string text, float offset, int page)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			string caption;
			string key = null;
			// The label splits at its first backslash: A\B\C gives caption A and key B\C. The
			// recursion then takes B, then C with a null key, and stops when the text is empty.
			var slashIndex = text.IndexOf('\\');
			if (slashIndex == -1)
			{
				// path is a single name
				caption = text;
			}
			else
			{
				// path is multi-level name
				caption = text.Substring(0, slashIndex);
				key = text.Substring(slashIndex + 1);
			}

			var viewportOfPage = RectangleF.Empty;
			// Page numbers are 1-based, and a page outside the document leaves an empty viewport.
			// Otherwise the viewport runs from the offset down to the bottom of the page.
			if (page > 0 && page <= document.Pages.Count)
			{
				var currentPage = document.Pages[page - 1];
				viewportOfPage = new RectangleF(0, offset, currentPage.Width, currentPage.Height - offset);
			}

			// A leaf matches on caption, page and viewport, so one label at two places gives two
			// nodes. An inner level matches on caption alone and is shared.
			var node = string.IsNullOrEmpty(key) ? root.Get(caption, page, viewportOfPage) : root.Get(caption);
			AddToTocRecursively(document, node ?? root.Add(caption, page, viewportOfPage), key, offset, page);
		}

		public static TocTreeNode ExtractTocBookmarks(this BookmarkService bookmarkService, ILinkProvider linkProvider)
		{
			return ResolveTocLinks(() => bookmarkService?.ExtractTocBookmarks(), linkProvider);
		}

		internal static TocTreeNode ResolveTocLinks(Func<TocTreeNode> bookmarkGetter, ILinkProvider linkProvider)
		{
			var root = bookmarkGetter?.Invoke();
			return ApplyLinkTargets(root, linkProvider);
		}

		internal static TocTreeNode ApplyLinkTargets(TocTreeNode root, ILinkProvider linkProvider)
		{
			// The root's own Id is never rewritten; only its descendants change.
			var list = root?.Kids;
			if (list == null || linkProvider == null)
				return root;
			foreach (var it in list)
			{
				it.Id = linkProvider.BookmarkLinkTarget(it.Id);
				ApplyLinkTargets(it, linkProvider);
			}

			return root;
		}
	}
}
