/*
 * Draws charts through a drawer that wraps the GDI+ graphics, and can record the area each shape
 * covers. Every drawing and measuring call goes to the drawer first. Between RegisteredDrawStart
 * and RegisteredDrawEnd, filled and stroked paths, polylines and text rectangles are also unioned
 * into a region, which the end call returns as a clone along with its bounds. The image cache is
 * shared with the drawer, and Dispose releases its bitmaps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Numerics;
using GrapeCity.Documents.Imaging;

namespace GrapeCity.ActiveReports.Win.Internal
{
	using ArDrawing = GrapeCity.ActiveReports.Drawing;
	using Chart = GrapeCity.ActiveReports.Chart;
	using Core = GrapeCity.ActiveReports.Core;
	using FontResolver = GrapeCity.ActiveReports.FontResolver;
	using SectionReportModel = GrapeCity.ActiveReports.SectionReportModel;

	/// <summary>
	/// Transition canvas introduced in order to provide better SuperCharts cross-platform
	/// support.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class RegionTrackingCanvas : Chart.Graphics.Canvas, IDisposable
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RegionTrackingCanvas(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.IFontResolver fonts)
		{
			this.graphics = graphics;
			// The cache dictionary is passed by reference, so the bitmaps the drawer stores are
			// the same ones Dispose releases. With no resolver, fonts come from the global font
			// set through a delegate.
			drawer = new SectionReportModel.ChartInternal.DorveLorCanvas(
				new Core.Document.Drawing.GcGdi.GcGdiGraphics(graphics),
				fonts == null
					? new FontResolver.CustomDocumentFontsFactory(() => GrapeCity.ActiveReports.GlobalFonts.Fonts)
					: new FontResolver.CustomDocumentFontsFactory(fonts),
				imagesCache);
		}

		public void Dispose()
		{
			// Because the cache is cleared after disposal, a second Dispose finds nothing to
			// release.
			foreach (var image in imagesCache)
				image.Value.Dispose();
			imagesCache.Clear();
		}

		public override void SetClip(RectangleF rect)
		{
			drawer.SetClip(rect);
		}

		public override void ResetClip()
		{
			drawer.ResetClip();
		}

		public override void DrawPolyline(PointF[] points, Color color, int width, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle style,
			bool closed, bool optimize, ArDrawing.LineJoin lineJoin)
		{
			drawer.DrawPolyline(points, color, width, style, closed, optimize, lineJoin);

			// Tracking only happens while a registered draw is open.
			if (drawingRegion != null)
			{
				if (closed)
				{
					using (var path = new Chart.Drawing.Drawing2D.GraphicsPath())
					{
						path.AddPolygon(points);
						drawingRegion.Union(path);
					}
				}
				else
				{
					// An open polyline has no interior, so its lines are widened by 2 units to
					// give the region a thin band, whatever the pen width.
					using (var path = new Chart.Drawing.Drawing2D.GraphicsPath())
					{
						path.AddLines(points);
						path.Widen(2f);
						drawingRegion.Union(path);
					}
				}
			}
		}

		/// <summary>
		/// Lines drawn here do not add to the tracked region.
		/// </summary>
		public override void DrawLine(PointF pt1, PointF pt2, Color color)
		{
			drawer.DrawLine(pt1, pt2, color);
		}

		public override void DrawPath(Chart.Drawing.Drawing2D.GraphicsPath path, Color color, int width, GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle style)
		{
			drawer.DrawPath(path, color, width, style);

			drawingRegion?.Union(path);
		}

		public override void FillPath(Chart.Drawing.Drawing2D.GraphicsPath path, Chart.Drawing.Drawing2D.GraphicsPath clip,
			PointF? brushOffset, Color color, Color[] colorOffsets, Matrix3x2 transform)
		{
			drawer.FillPath(path, clip, brushOffset, color, colorOffsets, transform);

			drawingRegion?.Union(path);
		}

		public override void FillPath(Chart.Drawing.Drawing2D.GraphicsPath path, RectangleF surroundingRect, Color[] colors,
			float[] positions, float angle, Matrix3x2 transform)
		{
			drawer.FillPath(path, surroundingRect, colors, positions, angle, transform);

			drawingRegion?.Union(path);
		}

		public override void FillPath(Chart.Drawing.Drawing2D.GraphicsPath path, Color color)
		{
			drawer.FillPath(path, color);

			drawingRegion?.Union(path);
		}

		public override void FillPath(Chart.Drawing.Drawing2D.GraphicsPath path, Chart.Drawing.Drawing2D.HatchStyle hatchStyle,
			Color color, Color color1)
		{
			drawer.FillPath(path, hatchStyle, color, color1);

			drawingRegion?.Union(path);
		}

		public override void FillPath(Chart.Drawing.Drawing2D.GraphicsPath path, Chart.Drawing.Image img, bool textureStretching,
			float textureAlpha, Matrix3x2 transform)
		{
			drawer.FillPath(path, img, textureStretching, textureAlpha, transform);

			drawingRegion?.Union(path);
		}

		public override void PushAAMode(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode aaMode)
		{
			drawer.PushAAMode(aaMode);
		}

		public override void PopAAMode()
		{
			drawer.PopAAMode();
		}

		public override SizeF MeasureText(string text, Chart.Graphics.TextStyle textStyle)
		{
			return drawer.MeasureText(text, textStyle);
		}

		public override void DrawText(string text, Chart.Graphics.TextStyle textStyle, RectangleF textRect, PointF location)
		{
			drawer.DrawText(text, textStyle, textRect, location);

			// The path is built even when no region is open; in that case the union below is
			// skipped.
			using (var path = new Chart.Drawing.Drawing2D.GraphicsPath())
			{
				path.AddRectangle(textRect);
				// The rectangle is turned by the text angle about the text location; for example,
				// 90 degrees becomes pi/2 radians before the rotation.
				if (textStyle.Angle != 0)
				{
					Matrix3x2 transform = Matrix3x2.Identity;
					transform = ArDrawing.MatrixEx.RotateAt(
						transform, RadianExtensions.ToRadians(textStyle.Angle), ArDrawing.PathExtensions.ToVector(location), ArDrawing.MatrixOrderEx.Prepend);
					path.Transform(transform);
				}

				drawingRegion?.Union(path);
			}
		}

		public override void RegisteredDrawStart()
		{
			drawer.RegisteredDrawStart();

			drawingRegion = new Chart.Drawing.Region();
			// The region is emptied so that later unions start from an empty area.
			drawingRegion.MakeEmpty();
		}

		public override void RegisteredDrawEnd(out Chart.Drawing.Region region, out RectangleF bounds)
		{
			drawer.RegisteredDrawEnd(out region, out bounds);

			// The drawer's outputs are overwritten, so callers get this canvas's own region; with
			// no open registered draw they get null and empty bounds.
			region = null;
			bounds = RectangleF.Empty;
			if (drawingRegion != null)
			{
				// A clone is returned because the tracked region is disposed and cleared right
				// after, which also ends tracking.
				region = drawingRegion.Clone();
				bounds = drawingRegion.GetBounds();
				drawingRegion.Dispose();
				drawingRegion = null;
			}
		}

		private readonly System.Drawing.Graphics graphics;
		private readonly SectionReportModel.ChartInternal.DorveLorCanvas drawer;
		/// <summary>
		/// Null outside a registered draw, which is what turns tracking off.
		/// </summary>
		private Chart.Drawing.Region drawingRegion;
		private readonly Dictionary<Chart.Drawing.Image, GcBitmap> imagesCache = new Dictionary<Chart.Drawing.Image, GcBitmap>();
	}
}
