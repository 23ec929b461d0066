/*
 * Routes every interactivity call for the report to one SvgInteractivity2 handler. Before each
 * call, it turns the page numbers it receives into SvgPage objects through the page lookup passed
 * to the constructor. Bookmarks, URL links, drillthroughs, toggles, sort buttons, generic actions
 * and interactive areas all follow this path, so the lookup must return a page for each number the
 * renderer is given. Outline entries are accepted but add nothing.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	/// <summary>
	/// Provides interactivity for the single file output export.
	/// </summary>
	internal class SvgActionInteractivityRenderer : IInteractivityRenderer, IInteractiveSupported, IActionRenderingSupported, IInteractiveAreaRenderer
	{
		private readonly SvgInteractivity2 _interactivityHandler;
		private readonly System.Func<int, SvgPage> _pages;

		public SvgActionInteractivityRenderer(ILinkProvider linkProvider, System.Func<int, SvgPage> getPage)
		{
			_pages = getPage;
			// A null link provider falls back to a new SvgLinkProvider, so the handler always has
			// one.
			this._interactivityHandler = new SvgInteractivity2(linkProvider ?? new SvgLinkProvider());
		}

		/// <summary>
		/// A bookmark touches two pages: the clickable source area on the source page links to the
		/// key, and the target page receives the area the key points at; both numbers may name the
		/// same page.
		/// </summary>
		public void AddBookmark(string key, int sourcePage, System.Drawing.RectangleF sourceArea, int targetPage, System.Drawing.RectangleF targetArea)
		{
			var source = _pages(sourcePage);
			var target = _pages(targetPage);
			_interactivityHandler.AddGoToBookmark(source, key, sourceArea, targetPage);
			_interactivityHandler.AddBookmarkTarget(target, key, targetArea);
		}

		public void UrlGoTo(string link, int sourcePage, System.Drawing.RectangleF sourceArea)
		{
			var source = _pages(sourcePage);
			_interactivityHandler.UrlGoTo(source, link, sourceArea);
		}

		public void DrillthroughGoTo(string reportName, IDictionary<string, object> parameters, int sourcePage, System.Drawing.RectangleF sourceArea)
		{
			var source = _pages(sourcePage);
			_interactivityHandler.DrillthroughGoTo(source, reportName, parameters, sourceArea);
		}

		public void AddToggle(string key, int sourcePage, System.Drawing.RectangleF sourceArea)
		{
			var source = _pages(sourcePage);
			_interactivityHandler.AddToggle(source, key, sourceArea);
		}

		public void AddSorting(string key, int sourcePage, System.Drawing.RectangleF sourceArea)
		{
			var source = _pages(sourcePage);
			_interactivityHandler.AddSorting(source, key, sourceArea);
		}

		/// <summary>
		/// Explicit implementation, reachable only through an IInteractiveSupported reference.
		/// </summary>
		void IInteractiveSupported.AddInteractiveGoTo(int page, System.Drawing.RectangleF area, string[] values)
		{
			var source = _pages(page);
			_interactivityHandler.AddInteractiveGoTo(source, area, values);
		}

		public bool AddAction(int pageNumber, System.Drawing.RectangleF area, ActionBase actionBase)
		{
			var source = _pages(pageNumber);
			// The handler's result is passed back unchanged.
			return _interactivityHandler.AddAction(source, actionBase, area);
		}

		public void AddOutline(string key, string parentKey, int targetPage, System.Drawing.RectangleF targetArea, string name)
		{
		}

		public void RenderInteractiveArea(InteractiveArea area)
		{
			// A null area is skipped before any page lookup.
			if (area == null)
				return;
			var page = _pages(area.PageNumber);
			_interactivityHandler.AddRegion(area.Region, area, page);
		}
	}
}
