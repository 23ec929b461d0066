/*
 * Passes each Canvas call on to a DorveLorCanvas that draws through a GcGdiGraphics built over the
 * given System.Drawing graphics. RegisteredDrawStart creates an empty region. While that span is
 * open, polylines, paths, fills and text rectangles are unioned into the region. RegisteredDrawEnd
 * returns a copy of the region with its bounds and then drops it. Clip, line, anti-alias and
 * measuring calls are only passed on. Bitmaps are cached in a dictionary shared with the inner
 * canvas, and Dispose releases them together with the GcGdiGraphics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.SectionReportModel.ChartInternal;
using GrapeCity.Documents.Imaging;
using GraphicsPath = GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath;
using Region = GrapeCity.ActiveReports.Chart.Drawing.Region;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Adapts DorveLorCanvas to Canvas. Between RegisteredDrawStart and RegisteredDrawEnd it also
	/// collects the union of drawn shapes. Outside that span _drawingRegion is null and only
	/// drawing happens.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class ChartCanvasWrapper : Canvas, IDisposable
	{
		private readonly DorveLorCanvas _canvas;
		private Region _drawingRegion;

		private readonly GcGdiGraphics _commonCanvas;
		/// <summary>
		/// Handed to DorveLorCanvas as its image cache; this wrapper disposes every bitmap in it,
		/// so entries must not be disposed elsewhere.
		/// </summary>
		private readonly Dictionary<GrapeCity.ActiveReports.Chart.Drawing.Image, GcBitmap> _imagesCache = new Dictionary<GrapeCity.ActiveReports.Chart.Drawing.Image, GcBitmap>();

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ChartCanvasWrapper(System.Drawing.Graphics g, IFontResolver fonts)
		{
			// Font hinting follows the global TrueTypeFontHinting setting: Normal when it is on,
			// None otherwise.
			_commonCanvas = new GcGdiGraphics(g, Configuration.SettingsExtensions.TrueTypeFontHinting ? FontHinting.Normal : FontHinting.None);
			// With no resolver, the factory reads GlobalFonts.Fonts through a lambda, so it sees
			// the font set current at the time of use.
			_canvas = new DorveLorCanvas(_commonCanvas, fonts != null ? new CustomDocumentFontsFactory(fonts) : new CustomDocumentFontsFactory(() => GlobalFonts.Fonts), _imagesCache);
		}

		public void Dispose()
		{
			// Bitmaps are disposed before the cache is cleared; the GcGdiGraphics that drew them
			// is released last.
			foreach (var image in _imagesCache)
				image.Value.Dispose();
			_imagesCache.Clear();
			_commonCanvas.Dispose();
		}

		public override void SetClip(RectangleF rect)
		{
			_canvas.SetClip(rect);
		}

		public override void ResetClip()
		{
			_canvas.ResetClip();
		}

		public override void DrawPolyline(PointF[] polyline, Color color, int width, LineStyle style, bool isClosed, bool isCentered, Chart.Core.Objects.LineJoin lineJoin)
		{
			_canvas.DrawPolyline(polyline, color, width, style, isClosed, isCentered, lineJoin);

			// Outside a registered span nothing is recorded; the polyline is only drawn.
			if (_drawingRegion == null) return;

			// A closed polyline counts as the polygon area it encloses.
			if (isClosed)
			{
				using (var path = new GraphicsPath())
				{
					path.AddPolygon(polyline);
					_drawingRegion.Union(path);
				}
			}
			else
			{
				using (var path = new GraphicsPath())
				{
					path.AddLines(polyline);
					// An open polyline encloses no area, so it is widened by a fixed 2 units into
					// a thin band that can be unioned.
					path.Widen(2f);
					_drawingRegion.Union(path);
				}
			}
		}

		public override void DrawLine(PointF p1, PointF p2, Color color)
		{
			// Plain lines are drawn but never added to the region.
			_canvas.DrawLine(p1, p2, color);
		}

		public override void DrawPath(GraphicsPath path, Color color, int width, LineStyle style)
		{
			_canvas.DrawPath(path, color, width, style);
			// Union adds the area the path encloses; the stroke width does not enlarge it.
			_drawingRegion?.Union(path);
		}

		public override void FillPath(GraphicsPath path, GraphicsPath surroundPath, PointF? centerPoint, Color centerColor, Color[] colors, System.Numerics.Matrix3x2 brushTransform)
		{
			_canvas.FillPath(path, surroundPath, centerPoint, centerColor, colors, brushTransform);
			_drawingRegion?.Union(path);
		}

		public override void FillPath(GraphicsPath path, RectangleF bounds, Color[] colors, float[] projections, float angle, System.Numerics.Matrix3x2 brushTransform)
		{
			_canvas.FillPath(path, bounds, colors, projections, angle, brushTransform);
			_drawingRegion?.Union(path);
		}

		public override void FillPath(GraphicsPath path, Color color)
		{
			_canvas.FillPath(path, color);
			_drawingRegion?.Union(path);
		}

		public override void FillPath(GraphicsPath path, GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle hatchStyle, Color foreColor, Color backColor)
		{
			_canvas.FillPath(path, hatchStyle, foreColor, backColor);
			_drawingRegion?.Union(path);
		}

		public override void FillPath(GraphicsPath path, GrapeCity.ActiveReports.Chart.Drawing.Image image, bool repeat, float opacity, System.Numerics.Matrix3x2 brushTransform)
		{
			_canvas.FillPath(path, image, repeat, opacity, brushTransform);
			_drawingRegion?.Union(path);
		}

		public override void PushAAMode(AntiAliasMode mode)
		{
			_canvas.PushAAMode(mode);
		}

		public override void PopAAMode()
		{
			_canvas.PopAAMode();
		}

		public override SizeF MeasureText(string text, TextStyle textStyle)
		{
			return _canvas.MeasureText(text, textStyle);
		}

		public override void DrawText(string text, TextStyle textStyle, RectangleF bounds, PointF rotationAnchor)
		{
			_canvas.DrawText(text, textStyle, bounds, rotationAnchor);

			// Text is recorded as its layout rectangle, not as glyph outlines.
			using (var path = new GraphicsPath())
			{
				path.AddRectangle(bounds);
				// The rectangle is turned about rotationAnchor by the text angle in degrees; for
				// example, Angle 90 becomes π/2 radians.
				if (textStyle.Angle != 0)
				{
					var transform = System.Numerics.Matrix3x2.CreateRotation(textStyle.Angle.ToRadians(), rotationAnchor.ToVector());
					path.Transform(transform);
				}
				// The path is built even when no span is open; the null check only skips the
				// union.
				_drawingRegion?.Union(path);
			}
		}

		public override void RegisteredDrawStart()
		{
			_canvas.RegisteredDrawStart();
			// MakeEmpty makes the region start with no area, so it grows only from shapes drawn
			// after this call.
			_drawingRegion = new Region();
			_drawingRegion.MakeEmpty();
		}

		public override void RegisteredDrawEnd(out Region region, out RectangleF bounds)
		{
			// The inner canvas's own region and bounds are discarded; the result comes from this
			// wrapper's region.
			_canvas.RegisteredDrawEnd(out _, out _);
			// Without a preceding RegisteredDrawStart, the caller gets a null region and empty
			// bounds.
			region = null;
			bounds = RectangleF.Empty;
			if (_drawingRegion != null)
			{
				// A clone is returned because the original is disposed on the next lines; the
				// caller owns the clone.
				region = _drawingRegion.Clone();
				bounds = _drawingRegion.GetBounds();
				_drawingRegion.Dispose();
				_drawingRegion = null;
			}
		}
	}
}
