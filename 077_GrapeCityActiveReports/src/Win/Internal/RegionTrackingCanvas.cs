/*
 * RegionTrackingCanvas forwards each drawing call to an inner DorveLorCanvas built over a GDI+
 * Graphics. Between RegisteredDrawStart and RegisteredDrawEnd, it also unions the shapes it draws
 * into a Region and hands back a copy of that region with its bounds. Outside that span
 * _drawingRegion is null, and drawing works without tracking. The image cache is shared with the
 * inner canvas and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Chart.Core.Objects;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.SectionReportModel.ChartInternal;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi;
using GrapeCity.ActiveReports.Drawing;
using Region = GrapeCity.ActiveReports.Chart.Drawing.Region;
using Image = GrapeCity.ActiveReports.Chart.Drawing.Image;
using LineJoin = GrapeCity.ActiveReports.Chart.Core.Objects.LineJoin;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Extends <see cref="Canvas"/> to enable rendering chart with GdiPlus
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class RegionTrackingCanvas : Canvas, IDisposable
	{
		private readonly Graphics _g;
		/// <summary>
		/// Performs all actual rendering; this class only adds region tracking on top of it.
		/// </summary>
		private readonly DorveLorCanvas _canvas;
		/// <summary>
		/// Non-null only between RegisteredDrawStart and RegisteredDrawEnd; the drawing methods
		/// skip tracking while it is null.
		/// </summary>
		private Region _drawingRegion;

		/// <summary>
		/// Handed to the inner canvas in the constructor, but the bitmaps are disposed here in
		/// Dispose.
		/// </summary>
		private readonly Dictionary<Image, Documents.Imaging.GcBitmap> _imagesCache =
			new Dictionary<Image, Documents.Imaging.GcBitmap>();

		[EditorBrowsable(EditorBrowsableState.Never)]
		public RegionTrackingCanvas(Graphics graphics, IFontResolver fonts)
		{
			_g = graphics;
			// Hinting follows a global setting; when fonts is null, the font factory falls back to
			// GlobalFonts.Fonts.
			_canvas = new DorveLorCanvas(new GcGdiGraphics(graphics, Configuration.SettingsExtensions.TrueTypeFontHinting ? FontHinting.TrueType : FontHinting.None),
				fonts != null
					? new FontResolver.CustomDocumentFontsFactory(fonts)
					: new FontResolver.CustomDocumentFontsFactory(() => GlobalFonts.Fonts),
				_imagesCache);
		}

		/// <summary>Releases the cached images.</summary>
		public void Dispose()
		{
			foreach (var p in _imagesCache)
				p.Value.Dispose();
			_imagesCache.Clear();
		}

		public override void SetClip(RectangleF frame)
		{
			_canvas.SetClip(frame);
		}

		public override void ResetClip()
		{
			_canvas.ResetClip();
		}

		public override void DrawPolyline(PointF[] pointFs, Color color, int lineWidth, LineStyle lineStyle, bool isPolygon, bool doFill, LineJoin join)
		{
			_canvas.DrawPolyline(pointFs, color, lineWidth, lineStyle, isPolygon, doFill, join);
			// Drawing above has already happened, so this return only skips tracking.
			if (_drawingRegion == null) return;
			// Polygons add their enclosed area; open polylines are widened by 2 so the region
			// covers a band around the stroke itself.
			if (isPolygon)
				using (var path = new GraphicsPath())
				{
					path.AddPolygon(pointFs);
					_drawingRegion.Union(path);
				}
			else
				using (var path = new GraphicsPath())
				{
					path.AddLines(pointFs);
					path.Widen(2);
					_drawingRegion.Union(path);
				}
		}

		public override void DrawLine(PointF from, PointF to, Color color)
		{
			// Plain lines are drawn but never added to the tracked region.
			_canvas.DrawLine(from, to, color);
		}

		public override void DrawPath(GraphicsPath gp, Color color, int lineWidth, LineStyle lineStyle)
		{
			_canvas.DrawPath(gp, color, lineWidth, lineStyle);
			_drawingRegion?.Union(gp);
		}

		public override void FillPath(GraphicsPath gp, GraphicsPath cutOut, PointF? lightSourceCenter, Color c1,
			Color[] cMid, Matrix3x2 colorMatrix)
		{
			_canvas.FillPath(gp, cutOut, lightSourceCenter, c1, cMid, colorMatrix);
			_drawingRegion?.Union(gp);
		}

		public override void FillPath(GraphicsPath gp, RectangleF rect, Color[] colors, float[] stops, float angle, Matrix3x2 colorMatrix)
		{
			_canvas.FillPath(gp, rect, colors, stops, angle, colorMatrix);
			_drawingRegion?.Union(gp);
		}

		public override void FillPath(GraphicsPath gp, Color c)
		{
			_canvas.FillPath(gp, c);
			_drawingRegion?.Union(gp);
		}

		public override void FillPath(GraphicsPath gp, HatchStyle hatchStyle, Color fore, Color back)
		{
			_canvas.FillPath(gp, hatchStyle, fore, back);
			_drawingRegion?.Union(gp);
		}

		public override void FillPath(GraphicsPath gp, Image im, bool stretch, float scale, Matrix3x2 colorMatrix)
		{
			_canvas.FillPath(gp, im, stretch, scale, colorMatrix);
			_drawingRegion?.Union(gp);
		}

		public override void PushAAMode(AntiAliasMode mode)
		{
			_canvas.PushAAMode(mode);
		}

		public override void PopAAMode()
		{
			_canvas.PopAAMode();
		}

		public override SizeF MeasureText(string text, TextStyle textStyle) => _canvas.MeasureText(text, textStyle);

		public override void DrawText(string text, TextStyle textStyle, RectangleF rect, PointF p)
		{
			_canvas.DrawText(text, textStyle, rect, p);
			// Text is tracked as its layout rectangle, not its glyph outlines; with a nonzero
			// Angle, e.g. 90, the rectangle is turned a quarter-turn about p to match the rotated
			// text.
			using (var path = new GraphicsPath())
			{
				path.AddRectangle(rect);
				if (textStyle.Angle != 0)
				{
					var mx = Matrix3x2.Identity.RotateAt(textStyle.Angle.ToRadians(), p.ToVector(), MatrixOrderEx.Prepend);
					path.Transform(mx);
				}
				_drawingRegion?.Union(path);
			}
		}

		public override void RegisteredDrawStart()
		{
			_canvas.RegisteredDrawStart();
			// Each registered draw starts from an empty region; a region left over from an
			// unmatched start is replaced.
			_drawingRegion = new Region();
			_drawingRegion.MakeEmpty();
		}

		public override void RegisteredDrawEnd(out Region region, out RectangleF bounds)
		{
			// Whatever the inner canvas reports is overwritten below, so the tracked region is
			// what the caller gets.
			_canvas.RegisteredDrawEnd(out region, out bounds);
			region = null;
			bounds = RectangleF.Empty;
			if (_drawingRegion != null)
			{
				// The caller receives a clone it owns; the internal region is disposed and nulled,
				// which stops tracking. Without a prior start, region stays null and bounds empty.
				region = _drawingRegion.Clone();
				bounds = _drawingRegion.GetBounds();
				_drawingRegion.Dispose();
				_drawingRegion = null;
			}
		}
	}

	internal static class AngleExtensions
	{
		/// <summary>
		/// Converts degrees to radians, e.g. 90 gives 90 / 180 * π ≈ 1.5708.
		/// </summary>
		public static float ToRadians(this float angle) => (float) (angle / 180 * Math.PI);
	}
}
