/*
 * Draws chart output onto a GcGraphics surface by turning the chart's Canvas calls into the
 * graphics library's pens, brushes, paths and text layouts. The calls covered are lines, path
 * strokes, solid, gradient, hatch and image fills, text, and clipping. Path calls first convert a
 * GraphicsPath into a library path, rounding coordinates to two decimals. DrawPolyline and
 * DrawPath build their pen through one helper that returns null for invisible strokes. Clipping
 * works as a stack, so each SetClip must be matched by a ResetClip in reverse order. Bitmaps made
 * for image fills are kept in a caller-supplied dictionary, so a cached source image is not
 * encoded again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using GcGrDrawing = GrapeCity.Documents.Drawing;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using Image = GrapeCity.ActiveReports.Chart.Drawing.Image;
using Region = GrapeCity.ActiveReports.Chart.Drawing.Region;
using HatchStyle = GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;
using PathPointType = System.Drawing.Drawing2D.PathPointType;
using ImageFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat;
using SolidBrush = GrapeCity.Documents.Drawing.SolidBrush;
using HatchBrush = GrapeCity.Documents.Drawing.HatchBrush;
using LinearGradientBrush = GrapeCity.Documents.Drawing.LinearGradientBrush;
using RadialGradientBrush = GrapeCity.Documents.Drawing.RadialGradientBrush;
using GradientStop = GrapeCity.Documents.Drawing.GradientStop;
using InterpolationMode = GrapeCity.Documents.Drawing.InterpolationMode;

namespace GrapeCity.ActiveReports.SectionReportModel.ChartInternal
{
	// Inside the namespace: SectionReportModel's own HatchStyle and LineStyle would hide aliases outside it.
	using HatchStyle = GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle;
	using LineStyle = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle;

	/// <summary>
	/// Canvas implementation that forwards every drawing call to one GcGraphics instance passed in
	/// at construction; it does not create or dispose that surface.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[CLSCompliant(false)]
	public sealed class DorveLorCanvas : Canvas
	{
		/// <summary>
		/// Inset, in layout units, applied on each side of text in both MeasureText and DrawText,
		/// so measured sizes and drawn positions agree.
		/// </summary>
		private const int TextPaddingX = 1;
		private const int TextPaddingY = 1;

		private readonly GcGraphics _canvas;
		/// <summary>
		/// Clip handles returned by PushClip, in push order; ResetClip disposes the most recent
		/// one, which undoes the matching SetClip.
		/// </summary>
		private readonly Stack<GcGraphics.Clip> _clips = new Stack<GcGraphics.Clip>();
		/// <summary>
		/// May be null; text then falls back to the font name alone, with no font collection or
		/// fallback scope set on the layout.
		/// </summary>
		private readonly IDocumentFontsFactory _fonts;
		/// <summary>
		/// Keyed by the chart image instance; this class adds entries on a cache miss and never
		/// removes them, so the owner decides the cache's lifetime.
		/// </summary>
		private readonly IDictionary<Image, GcBitmap> _imagesCache;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public DorveLorCanvas(GcGraphics canvas, IDocumentFontsFactory fonts, IDictionary<Image, GcBitmap> imagesCache)
		{
			_canvas = canvas;
			_fonts = fonts;
			_imagesCache = imagesCache;
		}

		/// <summary>
		/// Each call nests a new clip inside any clip already pushed, and the handle is kept so
		/// that ResetClip can undo it later.
		/// </summary>
		public override void SetClip(RectangleF rect)
		{
			_clips.Push(_canvas.PushClip(rect));
		}

		/// <summary>
		/// Must follow a SetClip: popping an empty Stack throws InvalidOperationException, and
		/// disposing the handle restores the previous clip.
		/// </summary>
		public override void ResetClip()
		{
			var clip = _clips.Pop();
			clip.Dispose();
		}

		public override void DrawPolyline(PointF[] polyline, Color color, int width, LineStyle style, bool isClosed, bool isCentered, LineJoin lineJoin)
		{
			// A null pen means the stroke would be invisible (no style, zero width or fully
			// transparent colour), so nothing is drawn.
			var gcPen = CreatePen(color, width, style, lineJoin);
			if (gcPen == null)
				return;

			// Rounding matches the two-decimal precision used for converted paths, so polylines
			// and paths sharing vertices line up.
			polyline = polyline.Select(Round).ToArray();

			// A closed polyline is drawn as a polygon so the library joins the last point back to
			// the first with the pen's line join.
			if (!isClosed)
				_canvas.DrawLines(polyline, gcPen);
			else
				_canvas.DrawPolygon(polyline, gcPen);
		}

		public override void DrawLine(PointF p1, PointF p2, Color color)
		{
			// Always a one-unit solid stroke; this overload ignores line style and join.
			_canvas.DrawLine(Round(p1), Round(p2), color, 1f, GcGrDrawing.DashStyle.Solid);
		}

		public override void DrawPath(GraphicsPath path, Color color, int width, LineStyle style)
		{
			// Paths are always stroked with round joins, since this overload takes no join
			// parameter.
			var gcPen = CreatePen(color, width, style, LineJoin.Round);
			if (gcPen == null)
				return;

			using (var gcPath = ToGcDoc(path))
				_canvas.DrawPath(gcPath, gcPen);
		}

		/// <summary>
		/// Radial gradient fill that uses only centerColor and colors[0] as the two ends, so colors
		/// must hold at least one element; the brush is sized to surroundPath's bounds, not path's.
		/// </summary>
		public override void FillPath(GraphicsPath path, GraphicsPath surroundPath, PointF? centerPoint, Color centerColor, Color[] colors, System.Numerics.Matrix3x2 brushTransform)
		{
			var bounds = path.GetBounds();
			using (var gcPath = ToGcDoc(path))
			{
				var brush = new RadialGradientBrush(centerColor, colors[0]);
				// The centre is converted to fractions of path's bounds, e.g. bounds X=10,
				// Width=100 and centre X=60 give 0.5. Bounds under one unit in either direction
				// keep the brush's default centre, which keeps the division well away from zero.
				if (centerPoint.HasValue && bounds.Width >= 1 && bounds.Height >= 1)
					brush.CenterOfStartCircle = new PointF(
						(centerPoint.Value.X - bounds.X) / bounds.Width,
						(centerPoint.Value.Y - bounds.Y) / bounds.Height);
				var surroundBounds = surroundPath.GetBounds();
				_canvas.FillPath(gcPath, brush, surroundBounds, brushTransform);
			}
		}

		/// <summary>
		/// Linear gradient whose direction is snapped to one of eight diagonal, horizontal or
		/// vertical directions across bounds rather than following the exact angle.
		/// </summary>
		public override void FillPath(GraphicsPath path, RectangleF bounds, Color[] colors, float[] positions, float angle, System.Numerics.Matrix3x2 brushTransform)
		{
			using (var gcPath = ToGcDoc(path))
			{
				// Caution: Points are normalized relatively to bounds.
				// Thus, (0,0) is really (bounds.x, bounds.y).
				var start = new PointF(0, 0.5f);
				var end = new PointF(1, 0.5f);
				if (angle != 0)
				{
					// The angle is folded into [-180, 180], e.g. 225 becomes -135 and picks start
					// (1,1) and end (0,0), a bottom-right to top-left sweep. A NaN angle fails
					// every comparison below and throws.
					angle %= 360.0f;
					while (angle < -180.0f) angle += 360.0f;
					while (angle > 180.0f) angle -= 360.0f;

					if (angle is -180f or 180f) { start = new PointF(1, 0.5f); end = new PointF(0, 0.5f); }
					else if (angle > -180.0f && angle < -90.0f) { start = new PointF(1, 1); end = new PointF(0, 0); }
					else if (angle == -90f) { start = new PointF(0.5f, 1); end = new PointF(0.5f, 0); }
					else if (angle > -90.0f && angle < 0.0f) { start = new PointF(0, 1); end = new PointF(1, 0); }
					else if (angle == 0f) { start = new PointF(0, 0.5f); end = new PointF(1, 0.5f); }
					else if (angle > 0.0f && angle < 90.0f) { start = new PointF(0, 0); end = new PointF(1, 1); }
					else if (angle == 90f) { start = new PointF(0.5f, 0); end = new PointF(0.5f, 1); }
					else if (angle > 90f && angle < 180f) { start = new PointF(1, 0); end = new PointF(0, 1); }
					else throw new ArgumentOutOfRangeException(nameof(angle));

				}

				// Without matching positions, only the first and last colours are used and any
				// middle colours are dropped.
				var brush = new LinearGradientBrush(colors[0], start, colors[colors.Length - 1], end);
				// Stops are used only when there is one position per colour; each colour is placed
				// at the position with the same index.
				if (positions != null && positions.Length == colors.Length)
				{
					brush.GradientStops = Enumerable.Range(0, positions.Length)
						.Select(i => new GradientStop(colors[i], positions[i]))
						.ToList();
				}
				_canvas.FillPath(gcPath, brush, bounds, brushTransform);
			}
		}

		public override void FillPath(GraphicsPath path, Color color)
		{
			using var gcPath = ToGcDoc(path);
			var brush = new SolidBrush(
				 color
				 );
			_canvas.FillPath(gcPath, brush, null, null);
		}


		/// <summary>
		/// Unknown hatch styles fall back to ThickForwardDiagonal in the mapping below.
		/// </summary>
		public override void FillPath(GraphicsPath path, HatchStyle hatchStyle, Color foreColor, Color backColor)
		{
			using var gcPath = ToGcDoc(path);

			var brush = new HatchBrush(ToGcDoc(hatchStyle))
			{
				ForeColor = foreColor,
				BackColor = backColor
			};
			_canvas.FillPath(gcPath, brush, null, null);
		}

		/// <summary>
		/// The image is clipped to the path and stretched over the path's bounding box, so areas of
		/// the box outside the path are cut off; repeat and opacity do not affect the result.
		/// </summary>
		public override void FillPath(GraphicsPath path, Image image, bool repeat, float opacity, System.Numerics.Matrix3x2 brushTransform)
		{
			var bounds = path.GetBounds();
			using (_canvas.PushClip(ToGcDoc(path)))
			{
				// On a cache hit the stored bitmap is reduced to fit the bounds and drawn; the
				// return leaves the using block, which still disposes the clip.
				if (_imagesCache.TryGetValue(image, out var svRendererImage))
				{
					svRendererImage = ReduceImage(svRendererImage, bounds);
					_canvas.DrawImage(svRendererImage, bounds, null, ImageAlign.StretchImage);
					return;
				}
				// On a miss the chart image is round-tripped through an in-memory PNG into a
				// 96-dpi bitmap sized to the image.
				var gcImage = new GcBitmap(image.Width, image.Height, false, 96, 96);
				gcImage.ApplyLicenseKey("LICENSE_KEY_PLACEHOLDER");
				using var stream = new MemoryStream();
				image.Save(stream, ImageFormat.Png);
				stream.Position = 0;
				gcImage.Load(stream);
				// The bitmap is cached before reduction, so later calls with larger bounds still
				// start from the loaded size.
				_imagesCache.Add(image, gcImage);
				gcImage = ReduceImage(gcImage, bounds);
				_canvas.DrawImage(gcImage, bounds, null, ImageAlign.StretchImage);
			}
		}
		/// <summary>
		/// Anti-aliasing mode is not tracked by this canvas, so push and pop do nothing and need no
		/// pairing.
		/// </summary>
		public override void PushAAMode(AntiAliasMode mode)
		{
		}

		public override void PopAAMode()
		{
		}

		/// <summary>
		/// Returns the laid-out content size rounded up to whole units, plus the padding on each
		/// side. For example, a content width of 37.2 gives 38 + 2 = 40.
		/// </summary>
		public override SizeF MeasureText(string text, TextStyle textStyle)
		{
			var layout = _canvas.CreateTextLayout();
			layout.FlowDirection = textStyle.IsVertical ? FlowDirection.LeftToRight_VerticalTopToBottom : FlowDirection.LeftToRight_TopToBottom;
			// Width and height limits are applied only when they exceed both paddings; smaller
			// limits, including zero, leave the layout unbounded in that direction.
			if (textStyle.MaxWidth > 2 * TextPaddingX)
				layout.MaxWidth = textStyle.MaxWidth - 2 * TextPaddingX;
			if (textStyle.MaxHeight > 2 * TextPaddingY)
				layout.MaxHeight = textStyle.MaxHeight - 2 * TextPaddingY;
			// Any alignment other than Left or Center maps to Trailing.
			layout.TextAlignment = textStyle.Align == TextAlign.Left ? GrapeCity.Documents.Text.TextAlignment.Leading
				: textStyle.Align == TextAlign.Center ? GrapeCity.Documents.Text.TextAlignment.Center : GrapeCity.Documents.Text.TextAlignment.Trailing;

			var fnt = textStyle.Font;
			// Copies the chart font into a document font so that the font factory and
			// CreateTextFormat can resolve it.
			var doc_fnt = new GrapeCity.ActiveReports.Document.Drawing.Font(fnt.Name, fnt.Size, (FontStyle)fnt.Style, (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)fnt.Unit, fnt.GdiCharSet, fnt.GdiVerticalFont);
			if (_fonts != null)
			{
				layout.FontCollection = _fonts.GetFonts(doc_fnt);
				layout.FontFallbackScope = _fonts.Scope;
			}

			layout.Append(text, CreateTextFormat(doc_fnt, textStyle.Color));

			// The layout is built and measured here and then discarded.
			layout.PerformLayout(false);
			return new SizeF((float)Math.Ceiling(layout.ContentWidth) + 2 * TextPaddingX,
				(float)Math.Ceiling(layout.ContentHeight) + 2 * TextPaddingY);
		}

		/// <summary>
		/// Lays out the text the same way as MeasureText, but the width and height limits come from
		/// bounds instead of the text style.
		/// </summary>
		public override void DrawText(string text, TextStyle textStyle, RectangleF bounds, PointF rotationAnchor)
		{
			// The current transform is saved so the rotation below applies only to this text and
			// is put back before returning.
			var tmp = _canvas.Transform;
			if (textStyle.Angle != 0.0f)
			{
				// The angle is in degrees and is converted to radians; the text turns about
				// rotationAnchor, not about the bounds.
				_canvas.Transform = _canvas.Transform.RotateAt(
				FloatExtensions.ToRadians(textStyle.Angle),
				rotationAnchor.ToVector());
			}

			var layout = _canvas.CreateTextLayout();
			layout.FlowDirection = textStyle.IsVertical ? FlowDirection.LeftToRight_VerticalTopToBottom : FlowDirection.LeftToRight_TopToBottom;
			if (bounds.Width > 2 * TextPaddingX)
				layout.MaxWidth = bounds.Width - 2 * TextPaddingX;
			if (bounds.Height > 2 * TextPaddingY)
				layout.MaxHeight = bounds.Height - 2 * TextPaddingY;
			layout.TextAlignment = textStyle.Align == TextAlign.Left ? GrapeCity.Documents.Text.TextAlignment.Leading
				: textStyle.Align == TextAlign.Center ? GrapeCity.Documents.Text.TextAlignment.Center : GrapeCity.Documents.Text.TextAlignment.Trailing;

			var fnt = textStyle.Font;
			var doc_fnt = new GrapeCity.ActiveReports.Document.Drawing.Font(fnt.Name, fnt.Size, (FontStyle)fnt.Style, (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)fnt.Unit, fnt.GdiCharSet, fnt.GdiVerticalFont);
			if (_fonts != null)
			{
				layout.FontCollection = _fonts.GetFonts(doc_fnt);
				layout.FontFallbackScope = _fonts.Scope;
			}

			layout.Append(text, CreateTextFormat(doc_fnt, textStyle.Color));

			layout.PerformLayout(false);
			// Drawn one padding unit in from the bounds' top-left corner, matching the inset
			// counted in MeasureText.
			_canvas.DrawTextLayout(layout, bounds.Location + new SizeF(TextPaddingX, TextPaddingY));

			_canvas.Transform = tmp;
		}

		public override void RegisteredDrawStart()
		{
		}

		/// <summary>
		/// Region tracking is not done here: callers always get a null region and empty bounds.
		/// </summary>
		public override void RegisteredDrawEnd(out Region region, out RectangleF bounds)
		{
			region = null;
			bounds = RectangleF.Empty;
		}

		/// <summary>
		/// Size is always given in points. Bold and italic come from the style flags, and underline
		/// and strikeout can combine into one decoration value.
		/// </summary>
		private TextFormat CreateTextFormat(Font font, Color color)
		{
			var textFormat = new TextFormat
			{
				FontSize = font.SizeInPoints,
				FontSizeInGraphicUnits = false,
				ForeColor = color,
				TextDecorations = (font.Underline ? TextDecorations.Underline : TextDecorations.None) | (font.Strikeout ? TextDecorations.Strikethrough : 0),
			};
			var fonts = _fonts?.GetFonts(font);
			// The first font returned by the factory is used directly; with no factory or an empty
			// result, the library resolves the font by name.
			if (fonts != null && fonts.Count > 0)
				textFormat.Font = fonts[0];
			else
				textFormat.FontName = font.Name;
			textFormat.FontBold = (font.Style & FontStyle.Bold) == FontStyle.Bold;
			textFormat.FontItalic = (font.Style & FontStyle.Italic) == FontStyle.Italic;
			return textFormat;
		}

		/// <summary>
		/// Returns null when the stroke would be invisible: style None, width 0, or an alpha equal
		/// to Transparent's.
		/// </summary>
		private static GcGrDrawing.Pen CreatePen(Color color, int width, LineStyle style, LineJoin lineJoin = LineJoin.Round)
		{
			if (style == LineStyle.None || width == 0 || color.A == Color.Transparent.A)
				return null;

			var pen = new GcGrDrawing.Pen(color, width)
			{
				LineJoin = ToGcDoc(lineJoin)
			};

			if (style == LineStyle.Solid)
			{
				pen.DashStyle = GcGrDrawing.DashStyle.Solid;
			}
			else
			{
				// Non-solid styles use a custom dash pattern; an unknown style makes GetDashArray
				// throw.
				pen.DashStyle = GrapeCity.Documents.Drawing.DashStyle.Custom;
				pen.DashPattern = GetDashArray(style);
			}
			return pen;
		}

		/// <summary>
		/// Dash lengths alternate dash and gap; for example, DashDot gives a 5-long dash, a gap of
		/// 1, a 1-long dot and a gap of 1.
		/// </summary>
		private static float[] GetDashArray(LineStyle style)
		{
			switch (style)
			{
				case LineStyle.Dash:
					return new[] { 5f, 1f };
				case LineStyle.DashDot:
					return new[] { 5f, 1f, 1f, 1f };
				case LineStyle.DashDotDot:
					return new[] { 5f, 1f, 1f, 1f, 1f, 1f };
				case LineStyle.Dot:
					return new[] { 1f, 1f };
				case LineStyle.None:
				case LineStyle.Solid:
					return null;
				default:
					throw new Exception("invalid line style");
			}
		}

		/// <summary>
		/// Joins with no direct counterpart, MiterClipped and any other value, become Round.
		/// </summary>
		private static PenLineJoin ToGcDoc(LineJoin lineJoin)
		{
			switch (lineJoin)
			{
				case LineJoin.Miter:
					return PenLineJoin.Miter;

				case LineJoin.Round:
					return PenLineJoin.Round;

				case LineJoin.Bevel:
					return PenLineJoin.Bevel;

				case LineJoin.MiterClipped:
				default: // None
					return PenLineJoin.Round;
			}
		}

		/// <summary>
		/// Builds a winding-fill library path from a GraphicsPath's point and type arrays; points
		/// that come before the first Start point are ignored because no figure is open yet.
		/// </summary>
		private GrapeCity.Documents.Drawing.IPath ToGcDoc(GraphicsPath path)
		{
			var gcPath = _canvas.CreatePath();
			gcPath.SetFillMode(GrapeCity.Documents.Drawing.FillMode.Winding);

			var points = path.PathPoints;
			var types = path.PathTypes;
			byte mask = 3;
			// Collects Bezier control points until three have arrived; a run cut short after two
			// points is written as a quadratic curve, and a single leftover point is dropped.
			var bezier = new PointF[3];
			var currBezier = 0;

			int len = points.Length;

			for (int i = 0; i < len; i++)
			{
				switch (types[i] & mask)
				{
					case (int)PathPointType.Start:
						if (gcPath.FigureStarted)
						{
							if (currBezier == 2)
							{
								gcPath.AddQuadraticBezier(Round(bezier[0]), Round(bezier[1]));
								currBezier = 0;
							}
							gcPath.EndFigure(GrapeCity.Documents.Drawing.FigureEnd.Open);
						}
						// The starting point of a figure is passed on without rounding, unlike the
						// later points.
						gcPath.BeginFigure(points[i]);
						break;
					case (int)PathPointType.Line:
						if (gcPath.FigureStarted)
						{
							if (currBezier == 2)
							{
								gcPath.AddQuadraticBezier(Round(bezier[0]), Round(bezier[1]));
								currBezier = 0;
							}
							gcPath.AddLine(Round(points[i]));
						}
						break;
					case (int)PathPointType.Bezier:
						if (gcPath.FigureStarted)
							bezier[currBezier++] = points[i];
						break;
				}
				// For example, Start, Bezier, Bezier, Bezier|CloseSubpath: the third Bezier point
				// fills the buffer, a cubic curve is added, and then the close flag ends the
				// figure as closed.
				if (gcPath.FigureStarted && currBezier == 3)
				{
					gcPath.AddBezier(Round(bezier[0]), Round(bezier[1]), Round(bezier[2]));
					currBezier = 0;
				}

				// The close flag can sit on any point type, so it is checked after that point has
				// been added.
				var end = ((types[i] & ((int)PathPointType.CloseSubpath)) == (int)PathPointType.CloseSubpath);
				if (gcPath.FigureStarted && end)
				{
					if (currBezier == 2)
					{
						gcPath.AddQuadraticBezier(Round(bezier[0]), Round(bezier[1]));
					}
					currBezier = 0;
					gcPath.EndFigure(GrapeCity.Documents.Drawing.FigureEnd.Closed);
				}
			}

			// A figure still open at the end of the data is finished as open, after flushing any
			// two-point curve.
			if (gcPath.FigureStarted)
			{
				if (currBezier == 2)
					gcPath.AddQuadraticBezier(Round(bezier[0]), Round(bezier[1]));
				gcPath.EndFigure(GrapeCity.Documents.Drawing.FigureEnd.Open);
			}

			return gcPath;
		}

		private static PointF Round(PointF p)
		{
			// Rounds to two decimals, e.g. (10.456, 3.004) becomes (10.46, 3.0).
			return new PointF((float)Math.Round(p.X, 2), (float)Math.Round(p.Y, 2));
		}

		/// <summary>
		/// Maps chart hatch names to library names; several differ, e.g. Cross maps to X,
		/// DiagonalCross maps to OutlinedDiamond, and Downward and Upward map to Backward and
		/// Forward.
		/// </summary>
		private static GrapeCity.Documents.Drawing.HatchStyle ToGcDoc(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle style)
		{
			switch (style)
			{
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.BackwardDiagonal):
					return GcGrDrawing.HatchStyle.BackwardDiagonal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Cross):
					return GcGrDrawing.HatchStyle.X;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DarkDownwardDiagonal):
					return GcGrDrawing.HatchStyle.ThickBackwardDiagonal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DarkHorizontal):
					return GcGrDrawing.HatchStyle.ThickHorizontal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DarkUpwardDiagonal):
					return GcGrDrawing.HatchStyle.ThickForwardDiagonal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DarkVertical):
					return GcGrDrawing.HatchStyle.ThickVertical;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DashedDownwardDiagonal):
					return GcGrDrawing.HatchStyle.DashedDownwardDiagonal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DashedHorizontal):
					return GcGrDrawing.HatchStyle.DashedHorizontal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DashedUpwardDiagonal):
					return GcGrDrawing.HatchStyle.DashedUpwardDiagonal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DashedVertical):
					return GcGrDrawing.HatchStyle.DashedVertical;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DiagonalBrick):
					return GcGrDrawing.HatchStyle.DiagonalBrick;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DiagonalCross):
					return GcGrDrawing.HatchStyle.OutlinedDiamond;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Divot):
					return GcGrDrawing.HatchStyle.Divot;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DottedDiamond):
					return GcGrDrawing.HatchStyle.DottedDiamond;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.DottedGrid):
					return GcGrDrawing.HatchStyle.DottedGrid;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.ForwardDiagonal):
					return GcGrDrawing.HatchStyle.ForwardDiagonal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Horizontal):
					return GcGrDrawing.HatchStyle.Horizontal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.HorizontalBrick):
					return GcGrDrawing.HatchStyle.HorizontalBrick;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.LargeCheckerBoard):
					return GcGrDrawing.HatchStyle.LargeCheckerBoard;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.LargeConfetti):
					return GcGrDrawing.HatchStyle.LargeConfetti;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.LightDownwardDiagonal):
					return GcGrDrawing.HatchStyle.LightBackwardDiagonal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.LightHorizontal):
					return GcGrDrawing.HatchStyle.LightHorizontal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.LightUpwardDiagonal):
					return GcGrDrawing.HatchStyle.LightForwardDiagonal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.LightVertical):
					return GcGrDrawing.HatchStyle.LightVertical;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.NarrowHorizontal):
					return GcGrDrawing.HatchStyle.NarrowHorizontal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.NarrowVertical):
					return GcGrDrawing.HatchStyle.NarrowVertical;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.OutlinedDiamond):
					return GcGrDrawing.HatchStyle.OutlinedDiamond;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent05):
					return GcGrDrawing.HatchStyle.Percent05;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent10):
					return GcGrDrawing.HatchStyle.Percent10;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent20):
					return GcGrDrawing.HatchStyle.Percent20;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent25):
					return GcGrDrawing.HatchStyle.Percent25;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent30):
					return GcGrDrawing.HatchStyle.Percent30;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent40):
					return GcGrDrawing.HatchStyle.Percent40;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent50):
					return GcGrDrawing.HatchStyle.Percent50;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent60):
					return GcGrDrawing.HatchStyle.Percent60;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent70):
					return GcGrDrawing.HatchStyle.Percent70;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent75):
					return GcGrDrawing.HatchStyle.Percent75;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent80):
					return GcGrDrawing.HatchStyle.Percent80;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Percent90):
					return GcGrDrawing.HatchStyle.Percent90;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Plaid):
					return GcGrDrawing.HatchStyle.Plaid;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Shingle):
					return GcGrDrawing.HatchStyle.Shingle;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.SmallCheckerBoard):
					return GcGrDrawing.HatchStyle.SmallCheckerBoard;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.SmallConfetti):
					return GcGrDrawing.HatchStyle.SmallConfetti;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.SmallGrid):
					return GcGrDrawing.HatchStyle.SmallGrid;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.SolidDiamond):
					return GcGrDrawing.HatchStyle.SolidDiamond;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Sphere):
					return GcGrDrawing.HatchStyle.Sphere;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Trellis):
					return GcGrDrawing.HatchStyle.Trellis;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Vertical):
					return GcGrDrawing.HatchStyle.Vertical;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Wave):
					return GcGrDrawing.HatchStyle.Wave;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Weave):
					return GcGrDrawing.HatchStyle.Weave;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.WideDownwardDiagonal):
					return GcGrDrawing.HatchStyle.WideDownwardDiagonal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.WideUpwardDiagonal):
					return GcGrDrawing.HatchStyle.WideUpwardDiagonal;
				case (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.ZigZag):
					return GcGrDrawing.HatchStyle.ZigZag;
			}
			return GcGrDrawing.HatchStyle.ThickForwardDiagonal;
		}

		/// <summary>
		/// Reduces a bitmap whose Width or Height exceeds the target bounds; an image that already
		/// fits is returned unchanged.
		/// </summary>
		private GcBitmap ReduceImage(GcBitmap image, RectangleF bounds)
		{
			if (image.Width > bounds.Width || image.Height > bounds.Height)
			{
				// Dpi above 96 is lowered to 96 before the ratios are taken.
				if (image.DpiX > 96f) // image is too big so resize
				{
					image.SetDpi(96);
				}
				// The scale factor compares the bitmap's Width with the bounds and is then applied
				// to pixel counts. For example, Width 200 against a bounds width of 100 gives a
				// ratio of 2, so 200 pixels become 100. Each side keeps at least 1 pixel.
				var xRatio = image.Width / bounds.Width;
				var yRatio = image.Height / bounds.Height;
				var width = image.PixelWidth / xRatio >= 1 ? (int)(image.PixelWidth / xRatio) : 1;
				var height = image.PixelHeight / yRatio >= 1 ? (int)(image.PixelHeight / yRatio) : 1;
				image = image.Resize(width, height, InterpolationMode.Linear);
			}
			return image;
		}
	}
}
