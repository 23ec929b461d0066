/*
 * Draws the search-result and selection highlights for one page onto a GDI+ graphics context. Each
 * area's bounds are clipped to the page size and scaled by the screen resolution. Search areas get
 * a filled, outlined box and selection frames get an outline. Selection areas are merged row by
 * row and filled last, on top of the rest.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Page;
using Point = GrapeCity.Viewer.Common.Point;
using Size = GrapeCity.Viewer.Common.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal class HighlightView : IGraphicsRenderer
	{
		public static readonly Color SelectionFrameColor = Color.BlueViolet;
		private static readonly Color SelectionFillColor = Color.FromArgb(128, Color.BlueViolet);

		private readonly Color _searchResultBackColor;
		private readonly Color _searchResultForeColor;
		private readonly HighlightPage _page;
		private readonly Size _size;

		public HighlightView(HighlightPage page, Size size, Color searchResForeColor, Color searchResBackColor)
		{
			if (page == null)
				throw new ArgumentNullException(nameof(page));
			_page = page;
			_size = size;
			// An opaque back color is given alpha 128 so whatever lies under a search hit shows
			// through; a color that already has any transparency is kept as is.
			_searchResultBackColor = searchResBackColor.A != 255 ? searchResBackColor : Color.FromArgb(128, searchResBackColor);
			_searchResultForeColor = searchResForeColor;
		}

		/// <summary>
		/// Perform the rendering based on a specified graphics context.
		/// </summary>
		/// <param name="graphics">Graphics context</param>
		public void Render(Graphics graphics)
		{
			if (_page.IsEmpty)
				return;

			using (var bgSearchResBrush = new SolidBrush(_searchResultBackColor))
			using (var searchResPen = new Pen(_searchResultForeColor))
			using (var selectionFramePen = new Pen(SelectionFrameColor))
			using (var selectionFillBrush = new SolidBrush(SelectionFillColor))
			{
				// Clipping happens before scaling, so a rectangle reaching past the page is cut at
				// the page edge.
				Func<Rect, RectangleF> convertToScreen = rect =>
				{
					PointF resolution = GraphicsPageView.ScreenResolution;
					return rect
						.Intersect(new Rect(Point.Empty, _size))
						.Scale(resolution.X, resolution.Y)
						.ToSystem();
				};

				// This query is deferred and runs only when GetUnionAreas enumerates it, after the
				// loop below.
				var selectionAreas = _page.Areas
					.Where(p => p.AreaType == HighlightArea.Type.Selection)
					.Select(q => convertToScreen(q.Bounds));

				foreach (var area in _page.Areas)
				{
					RectangleF outlineRect = convertToScreen(area.Bounds);

					switch (area.AreaType)
					{
						case HighlightArea.Type.Search:
							graphics.FillRectangle(bgSearchResBrush, outlineRect);
							graphics.DrawRectangle(searchResPen, outlineRect.X, outlineRect.Y, outlineRect.Width, outlineRect.Height);
							break;

						case HighlightArea.Type.SelectionFrame:
							graphics.DrawRectangle(selectionFramePen, outlineRect.X, outlineRect.Y, outlineRect.Width, outlineRect.Height);
							break;
					}
				}

				// Merged rectangles are painted once each, so the half-transparent fill does not
				// darken where selection areas overlap.
				foreach (var unionArea in GetUnionAreas(selectionAreas))
					graphics.FillRectangle(selectionFillBrush, unionArea);
			}
		}

		/// <summary>
		/// Groups rectangles that share top and bottom, keeps each group ordered by right edge, and
		/// joins neighbours that intersect; x-ranges 0–10, 5–15 and 20–30 in one row yield 0–15 and
		/// 20–30.
		/// </summary>
		private static IEnumerable<RectangleF> GetUnionAreas(IEnumerable<RectangleF> areas)
		{
			var groups = from area in areas.OrderBy(a => a.Right)
						 group area by (area.Top, area.Bottom)
						 into newGroup
						 select new { Key = newGroup.Key, Values = newGroup };
			foreach (var test in groups)
			{
				RectangleF currentRect = test.Values.First();
				foreach (RectangleF unionRect in test.Values)
				{
					if (currentRect.IntersectsWith(unionRect))
					{
						currentRect = RectangleF.Union(currentRect, unionRect);
					}
					else
					{
						yield return currentRect;
						currentRect = unionRect;
					}
				}

				// Emits the last run of each group, which the inner loop never yields.
				yield return currentRect;
			}
		}
	}
}
