/*
 * Paints a page's highlight areas onto a GDI+ Graphics. Search hits get a filled and outlined box,
 * selection frames get an outline, and selection areas get a half-transparent fill. Each area is
 * clipped to the page size and scaled to screen pixels before drawing, and selection areas in one
 * row are merged first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	// The viewer's own conversions (Viewer.Common.Internal's GraphicsConversionExtensions repeats them in this one assembly).
	using static GrapeCity.ActiveReports.Viewer.Win.Internal.GdiConversionExtensions;
	internal class HighlightView : IGraphicsRenderer
	{
		public static readonly Color SelectionFrameColor = Color.BlueViolet;
		private static readonly Color SelectionFillColor = Color.FromArgb(128, Color.BlueViolet);
		private readonly Color _searchResultBackColor;
		private readonly Color _searchResultForeColor;
		private readonly HighlightPage _page;
		private readonly GrapeCity.Viewer.Common.Size _size;

		public HighlightView(HighlightPage page, GrapeCity.Viewer.Common.Size size, Color searchResultForeColor, Color searchResultBackColor)
		{
			if (page == null) { throw new ArgumentNullException(nameof(page)); }
			_page = page;
			_size = size;
			// An opaque back color (alpha 255) is given alpha 128; a color that already has any
			// transparency is kept as given.
			_searchResultBackColor = searchResultBackColor.A != 255 ? searchResultBackColor : Color.FromArgb(128, searchResultBackColor);
			_searchResultForeColor = searchResultForeColor;
		}

		public void Render(Graphics graphics)
		{
			if (_page.IsEmpty)
			{
				return;
			}
			using (var searchResultBackBrush = new SolidBrush(_searchResultBackColor))
			using (var searchResultPen = new Pen(_searchResultForeColor))
			using (var selectionPen = new Pen(SelectionFrameColor))
			using (var selectionBrush = new SolidBrush(SelectionFillColor))
			{
				// Clips a page rectangle to the box from the origin to _size, then multiplies it
				// by GraphicsPageView.ScreenResolution on each axis, so nothing outside the page
				// is drawn.
				Func<GrapeCity.Viewer.Common.Rect, RectangleF> convertToScreen = rect =>
				{
					var res = GraphicsPageView.ScreenResolution;
					return rect.Intersect(new GrapeCity.Viewer.Common.Rect(GrapeCity.Viewer.Common.Point.Empty, _size)).Scale(res.X, res.Y).ToSystem();
				};

				// This query is lazy: it runs only when the union loop below enumerates it.
				var searchHighlightUnitedAreas = _page.Areas.Where(a => a.AreaType == HighlightArea.Type.Selection).Select(a => convertToScreen(a.Bounds));
				foreach (var highlightArea in _page.Areas)
				{
					var areaBounds = convertToScreen(highlightArea.Bounds);
					// Selection areas have no case here; they are filled later from merged
					// rectangles, so overlapping ones do not stack their half-transparent fill.
					switch (highlightArea.AreaType)
					{
						case HighlightArea.Type.Search:
							graphics.FillRectangle(searchResultBackBrush, areaBounds);
							graphics.DrawRectangle(searchResultPen, areaBounds.X, areaBounds.Y, areaBounds.Width, areaBounds.Height);
							break;
						case HighlightArea.Type.SelectionFrame:
							graphics.DrawRectangle(selectionPen, areaBounds.X, areaBounds.Y, areaBounds.Width, areaBounds.Height);
							break;
					}
				}

				foreach (var unitedArea in GetUnionAreas(searchHighlightUnitedAreas))
				{
					graphics.FillRectangle(selectionBrush, unitedArea);
				}
			}
		}

		[SuppressMessage("ReSharper", "SimplifyLinqExpression")]
		private static IEnumerable<RectangleF> GetUnionAreas(IEnumerable<RectangleF> areas)
		{
			// Groups by exact Top and Bottom, which is one text row, and keeps Right order inside
			// each group because GroupBy preserves source order.
			var horizontalGroups = areas
				.OrderBy(area => area.Right)
				.GroupBy(area => new { area.Top, area.Bottom })
				.Select(horizontalGroup => new { horizontalGroup.Key, Values = horizontalGroup });
			foreach (var verticalGroup in horizontalGroups)
			{
				var result = verticalGroup.Values.First();
				foreach (var area in verticalGroup.Values)
				{
					// For example, (0,0,10,5) then (8,0,10,5) intersect and become (0,0,18,5). A
					// next box at X=30 does not intersect, so the merged box is yielded and a new
					// run starts.
					if (result.IntersectsWith(area))
					{
						result = RectangleF.Union(result, area);
						continue;
					}
					yield return result;
					result = area;
				}
				yield return result;
			}
		}
	}
}
