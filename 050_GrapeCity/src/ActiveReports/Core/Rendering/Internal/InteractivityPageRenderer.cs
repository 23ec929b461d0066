/*
 * Routes report actions, toggles, sorting, outlines and bookmarks found during page rendering to
 * an interactivity renderer. Page numbers are mapped from layout pages to output pages through the
 * page layout and the booklet page count. Most actions are sent on at once. Bookmark links are
 * buffered by link name, with the first transform seen for each logical page, until
 * RenderBookmarks pairs them with bookmark metadata. RenderBookmarks therefore belongs after all
 * actions of a pass, and every path through it clears the buffered links.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class InteractivityPageRenderer : IInteractiveAreaSink, ILinkCollector
	{
		private readonly IInteractivityRenderer _renderer;
		private readonly PageLayout _pageLayout;
		/// <summary>
		/// Used in every page mapping; actions added before SetBookletPagesCount is called are
		/// mapped with a count of 0.
		/// </summary>
		private int _bookletPagesCount;
		/// <summary>
		/// Maps each link name to every place a link to it was drawn; RenderBookmarks consumes and
		/// clears it.
		/// </summary>
		private readonly IDictionary<string, IList<BookmarkTarget>> _bookmarkTargets = new Dictionary<string, IList<BookmarkTarget>>();
		private readonly IDictionary<int, Matrix3x2> _pageTransforms = new Dictionary<int, Matrix3x2>();

		public InteractivityPageRenderer(IInteractivityRenderer interactivityRenderer, PageLayout pageController)
		{
			_renderer = interactivityRenderer ?? throw new ArgumentNullException(nameof(interactivityRenderer));
			_pageLayout = pageController;
		}

		public void SetBookletPagesCount(int count)
		{
			_bookletPagesCount = count;
		}

		private void AddBookmarkLink(string link, int pageNumber, int logicalPageNumber, RectangleF area, Matrix3x2 transform)
		{
			if (string.IsNullOrEmpty(link))
				return;
			// Only the first transform seen for a page is kept; RenderBookmarks applies it to
			// every bookmark destination on that page. It is keyed by the logical page number,
			// before mapping, as RenderBookmarks looks it up by the metadata's logical page.
			if (!_pageTransforms.ContainsKey(logicalPageNumber))
				_pageTransforms.Add(logicalPageNumber, transform);
			if (!_bookmarkTargets.TryGetValue(link, out var list))
				_bookmarkTargets[link] = list = new List<BookmarkTarget>();
			list.Add(new BookmarkTarget(pageNumber, area));
		}

		/// <summary>
		/// A result of 0 or less means the page has no output page, and every caller skips it.
		/// </summary>
		private int GetActualPageNumber(int pageNumber)
		{
			return _pageLayout.GetActualPageNumber(pageNumber, _bookletPagesCount);
		}

		private void AddHyperLink(string target, int pageNumber, RectangleF area)
		{
			if (string.IsNullOrEmpty(target))
				return;
			_renderer.UrlGoTo(target, pageNumber, area);
		}

		private void AddDrillthrough(string reportName, DrillthroughParameter[] parameters, int pageNumber, RectangleF area)
		{
			if (string.IsNullOrEmpty(reportName))
				return;
			// Omitted and unnamed parameters are dropped; a later parameter with the same name
			// overwrites an earlier one.
			var allParameters = new Dictionary<string, object>();
			foreach (var p in parameters)
			{
				if (p.Omit || string.IsNullOrEmpty(p.Name)) continue;
				allParameters[p.Name] = p.Value;
			}
			_renderer.DrillthroughGoTo(reportName, allParameters, pageNumber, area);
		}

		private void AddSlicers(int pageNumber, RectangleF area, SlicerActionValue[] slicers)
		{
			// Renderers without IInteractiveSupported drop slicer actions silently, yet AddAction
			// still reports them as handled.
			if (!(_renderer is IInteractiveSupported interactive))
				return;
			if (slicers.Length > 0)
			{
				// One interactive area carries the text form of every slicer's generated action
				// key.
				var actionKeys = slicers.Select(x => x.GenerateActionKey().ToString()).ToArray();
				interactive.AddInteractiveGoTo(pageNumber, area, actionKeys);
			}
		}

		/// <summary>
		/// Returns false only when the page has no output page or the action type is unknown, or
		/// the renderer declines it; an empty link still returns true though nothing is emitted.
		/// The unmapped number is kept because transforms are keyed by it.
		/// </summary>
		public bool AddAction(ActionBase action, RectangleF bounds, int pageNumber, Matrix3x2 transform)
		{
			var logicalPageNumber = pageNumber;
			pageNumber = GetActualPageNumber(pageNumber);
			if (pageNumber <= 0)
				return false;

			// A renderer that handles actions itself goes first; if it returns false, the dispatch
			// below runs.
			if (_renderer is IActionRenderingSupported actionRenderingSupported && actionRenderingSupported.AddAction(pageNumber, bounds, action))
				return true;

			switch (action)
			{
				case BookmarkLinkAction book:
					AddBookmarkLink(book.Link, pageNumber, logicalPageNumber, bounds, transform);
					break;
				case HyperLinkAction url:
					AddHyperLink(url.Link, pageNumber, bounds);
					break;
				case DrillthroughAction drill:
					AddDrillthrough(drill.ReportName, drill.Parameters, pageNumber, bounds);
					break;
				case SliceAction slice:
					AddSlicers(pageNumber, bounds, slice.Slicers);
					break;
				default:
					return false;
			}
			return true;
		}

		void ILinkCollector.AddAction(ActionBase action, RectangleF bounds, int pageNumber, Matrix3x2 transform)
		{
			AddAction(action, bounds, pageNumber, transform);
		}

		/// <summary>
		/// The interactivity renderer takes each link as it comes, so no links are held back here.
		/// </summary>
		void ILinkCollector.FinishLinks()
		{
		}

		/// <summary>
		/// Unlike AddAction, the page number is passed through without mapping.
		/// </summary>
		public void AddToggle(string bookmarkLink, int pageNumber, RectangleF area)
		{
			_renderer.AddToggle(bookmarkLink, pageNumber, area);
		}

		public void AddSorting(string bookmarkLink, int pageNumber, RectangleF area)
		{
			_renderer.AddSorting(bookmarkLink, pageNumber, area);
		}

		/// <summary>
		/// Null metadata just discards buffered links. A link is dropped if its name is missing
		/// from ".Bookmarks" or its destination page has no output page. Example: link "A" drawn on
		/// output pages 2 and 5, whose destination is on logical page 7 mapping to output page 3,
		/// yields two AddBookmark calls, both targeting page 3.
		/// </summary>
		public void RenderBookmarks(IMetadataDictionary metadata)
		{
			if (metadata == null)
			{
				_bookmarkTargets.Clear();
				return;
			}

			if (metadata[".TOC"] is IMetadataDictionary toc)
			{
				RenderOutlines(toc);
			}

			if (metadata[".Bookmarks"] is IMetadataDictionary bookmarks)
			{
				foreach (var target in _bookmarkTargets)
				{
					var entry = bookmarks[target.Key];
					if (entry != null)
					{
						// Transforms are keyed by the logical page number, before mapping, so the
						// lookup uses the metadata's logical page number.
						var pageNumber = entry.LayoutArea.Page.PageNumber;
						var actualPageNumber = GetActualPageNumber(pageNumber);
						if (actualPageNumber <= 0)
							continue;
						// The destination rectangle is transformed only if some action on that
						// logical page recorded a transform.
						var area = new RectangleF(entry.LayoutArea.Left, entry.LayoutArea.Top, entry.LayoutArea.Width, entry.LayoutArea.Height);
						if (_pageTransforms.TryGetValue(pageNumber, out var transform))
							area = MatrixEx.Apply(transform, area);
						foreach (var location in target.Value)
						{
							_renderer.AddBookmark(target.Key, location.PageNumber, location.Area, actualPageNumber, area);
						}
					}
				}
				_bookmarkTargets.Clear();
				return;
			}
			// There is no need to preserve bookmarks information between renderings if there is no bookmarks in result.
			_bookmarkTargets.Clear();
		}

		/// <summary>
		/// Entries that are dictionaries themselves recurse, and their ID becomes the parent ID of
		/// their children. An entry without a layout area or an output page is skipped together
		/// with its children.
		/// </summary>
		private void RenderOutlines(IMetadataDictionary toc)
		{
			foreach (var entry in toc)
			{
				if (entry == null)
					continue;
				if (entry.LayoutArea == null)
					continue;

				int actualPageNumber = GetActualPageNumber(entry.LayoutArea.Page.PageNumber);
				if (actualPageNumber <= 0)
					continue;

				var area = new RectangleF(entry.LayoutArea.Left, entry.LayoutArea.Top, entry.LayoutArea.Width, entry.LayoutArea.Height);
				_renderer.AddOutline(entry.ID, toc.ID, actualPageNumber, area, entry.Name);
				if (entry is IMetadataDictionary childToc)
					RenderOutlines(childToc);
			}
		}

		/// <summary>
		/// A renderer with IInteractiveAreaRenderer takes the area untransformed. Otherwise the
		/// region is transformed in place, and its bounding box becomes the action's bounds.
		/// </summary>
		public void RenderInteractiveArea(InteractiveArea area, Matrix3x2 transform)
		{
			if (_renderer is IInteractiveAreaRenderer interactiveAreaRenderer)
			{
				interactiveAreaRenderer.RenderInteractiveArea(area);
				return;
			}

			area.Region.Transform(transform);
			AddAction((ActionBase)area.Action, area.Region.GetBounds(), area.PageNumber, transform);
		}

		/// <summary>
		/// Output page number and area of one drawn occurrence of a bookmark link.
		/// </summary>
		private struct BookmarkTarget
		{
			public readonly int PageNumber;
			public readonly RectangleF Area;

			public BookmarkTarget(int pageNumber, RectangleF area)
			{
				PageNumber = pageNumber;
				Area = area;
			}
		}
	}
}
