/*
 * Turns bookmark and URL requests into SVG interactivity elements on the affected pages,
 * converting report areas to pixel rectangles at 96 per inch. A bookmark adds a linked hotspot on
 * the source page and a named viewport on the target page. The target is moved down by the offset
 * the generator reports for that page. Drillthrough, toggle, sorting and outline requests leave
 * the pages unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing.Core.Canvas;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Rendering.Export;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	/// <summary>
	/// Provides bookmark and hyperlink interactivity for the exported pages.
	/// </summary>
	internal class SvgInteractivityRenderer : IInteractivityRenderer
	{
		private const int PixelsPerInch = 96;

		private readonly ILinkProvider _linkProvider;
		private readonly Func<int, SvgPage> _getPage;
		private readonly Func<int, float> _getVOffset;

		public SvgInteractivityRenderer(ILinkProvider linkProvider, Func<int, SvgPage> getPage, Func<int, float> getGetVOffset)
		{
			_getPage = getPage;
			_getVOffset = getGetVOffset;
			// A null link provider falls back to a new SvgLinkProvider.
			_linkProvider = linkProvider ?? new SvgLinkProvider();
		}

		public void AddBookmark(string key, int sourcePage, RectangleF sourceArea, int targetPage, RectangleF targetArea)
		{
			var source = _getPage(sourcePage);
			var target = _getPage(targetPage);
			AddGoToBookmark(source, key, sourceArea, targetPage);
			// The target is shifted by the target page's offset; on separate pages the offset is
			// always zero.
			targetArea.Y += _getVOffset(targetPage);
			AddBookmarkTarget(target, key, targetArea);
		}

		private void AddGoToBookmark(SvgPage page, string key, RectangleF area, int targetPage)
		{
			// With an empty key no hotspot is added, though AddBookmark still places the target.
			if (string.IsNullOrEmpty(key))
				return;

			var link = _linkProvider.BookmarkLink(key, targetPage);
			// The hotspot is a rectangle wrapped in an anchor that carries the provider's bookmark
			// link for the key and target page.
			var rect = Converter.ToRect(area, PixelsPerInch);
			var hotspot = InteractiveElementFactory.CreateRectHotspot(null, rect);
			var anchor = InteractiveElementFactory.CreateAnchorHotspot(null, link, null);
			anchor.Children.Add(hotspot);
			page.InteractivityElements.Add(anchor);
		}

		private void AddBookmarkTarget(SvgPage page, string key, RectangleF area)
		{
			// The viewport is named with the provider's target string for the key.
			var target = InteractiveElementFactory.CreateViewportElement(_linkProvider.BookmarkLinkTarget(key), Converter.ToRect(area, PixelsPerInch));
			page.InteractivityElements.Add(target);
		}

		public void UrlGoTo(string link, int sourcePage, RectangleF sourceArea)
		{
			var source = _getPage(sourcePage);
			var rect = Converter.ToRect(sourceArea, PixelsPerInch);
			var hotspot = InteractiveElementFactory.CreateRectHotspot(null, rect);
			// URL links pass "_blank" as the anchor's third argument, where bookmark links pass
			// null.
			var anchor = InteractiveElementFactory.CreateAnchorHotspot(null, link, "_blank");
			anchor.Children.Add(hotspot);
			source.InteractivityElements.Add(anchor);
		}

		public void DrillthroughGoTo(string reportName, IDictionary<string, object> parameters, int sourcePage, RectangleF sourceArea)
		{
		}

		public void AddToggle(string key, int sourcePage, RectangleF sourceArea)
		{
		}

		public void AddSorting(string key, int sourcePage, RectangleF sourceArea)
		{
		}

		public void AddOutline(string key, string parentKey, int targetPage, RectangleF targetArea, string name)
		{
		}

		public void Dispose()
		{
		}
	}
}
