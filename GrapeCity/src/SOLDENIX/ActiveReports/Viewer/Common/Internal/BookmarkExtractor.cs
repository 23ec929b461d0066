/*
 * Builds a table-of-contents tree from a section document's bookmarks, under a root node named
 * after the document, splitting each label on backslashes into a path of nested nodes.
 */
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.Viewer.Common;
using System;
using Rect = GrapeCity.Viewer.Common.Rect;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal static class BookmarkExtractor
	{
		public static TocTreeNode ExtractBookmarks(this GrapeCity.ActiveReports.Document.SectionDocument document)
		{
			if (document == null)
				return null;

			TocTreeNode rootNode = new TocTreeNode(document.Name);
			foreach (Bookmark bookmark in document.Bookmarks)
			{
				ProcessBookmarks(document, rootNode, bookmark.Label, bookmark.Offset, bookmark.PageNumber);
			}
			return rootNode;
		}

		/// <summary>
		/// Recursive: each call takes one path segment and passes the rest on. For "A\B" on page 2,
		/// "A" is looked up or added, then "B" is matched under it; recursion stops once the
		/// remaining label is null or empty.
		/// </summary>
		private static void ProcessBookmarks(GrapeCity.ActiveReports.Document.SectionDocument document, TocTreeNode rootNode, string label, float offset, int pageNumber)
		{
			if (string.IsNullOrEmpty(label))
				return;
			string head;
			string tail = null;
			var index = label.IndexOf('\\');
			if (index == -1)
			{
				head = label;
			}
			else
			{
				head = label.Substring(0, index);
				tail = label.Substring(index + 1);
			}

			var bounds = Rect.Empty;
			// A page number of 0 or past the last page leaves the bounds empty; otherwise they run
			// from the offset down to the page bottom.
			if (pageNumber > 0 && pageNumber <= document.Pages.Count)
			{
				var page = document.Pages[pageNumber - 1];
				bounds = new Rect(0, offset, page.Width, page.Height - offset);
			}

			// Only the last segment is matched on page and bounds; earlier segments match by name,
			// so labels with a shared prefix share parents, and a new parent gets the current
			// bookmark's page and bounds.
			var node = string.IsNullOrEmpty(tail) ? rootNode.Get(head, pageNumber, bounds.ToSystem())
				: rootNode.Get(head);

			ProcessBookmarks(document, node ?? rootNode.Add(head, pageNumber, bounds.ToSystem()), tail, offset, pageNumber);
		}
	}
}
