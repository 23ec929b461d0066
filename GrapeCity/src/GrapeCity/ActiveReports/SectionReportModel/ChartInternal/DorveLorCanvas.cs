/*
 * Adapts the chart engine's abstract Canvas calls onto a GcGraphics surface. Chart pens, dash
 * styles, line joins, hatch styles and GraphicsPath objects are converted into document-library
 * types on each call, and most coordinates are rounded to two decimals before drawing. Text
 * measuring and drawing share one setup sequence: build a layout, apply flow direction, size
 * limits and alignment, resolve the font through the optional fonts factory, then perform layout
 * with one unit of padding on each side. Clips are kept on a stack, so each SetClip must be
 * matched by a ResetClip in reverse order. Image fills decode each chart image once into a
 * caller-supplied cache and shrink the bitmap to the fill bounds before drawing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Chart.Core.Objects;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Drawing.Imaging;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.Internal;
using DashStyle = GrapeCity.Documents.Drawing.DashStyle;
using FillMode = GrapeCity.Documents.Drawing.FillMode;
using HatchBrush = GrapeCity.Documents.Drawing.HatchBrush;
using HatchStyle = GrapeCity.Documents.Drawing.HatchStyle;
using ImageFormat = GrapeCity.ActiveReports.Chart.Drawing.Imaging.ImageFormat;
using InterpolationMode = GrapeCity.Documents.Drawing.InterpolationMode;
using LinearGradientBrush = GrapeCity.Documents.Drawing.LinearGradientBrush;
using LineJoin = GrapeCity.ActiveReports.Chart.Core.Objects.LineJoin;
using Pen = GrapeCity.Documents.Drawing.Pen;
using SolidBrush = GrapeCity.Documents.Drawing.SolidBrush;

namespace GrapeCity.ActiveReports.SectionReportModel.ChartInternal
{
	/// <exclude />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DorveLorCanvas : Canvas
	{
		/// <summary>
		/// The target surface: every drawing call is forwarded here, and clips and the text
		/// rotation transform are applied to it.
		/// </summary>
		private readonly GcGraphics _canvas;
		/// <summary>
		/// May be null; text then sets only the font name, with no font collection or fallback
		/// scope on the layout.
		/// </summary>
		private readonly IDocumentFontsFactory _fonts;
		/// <summary>
		/// Supplied by the caller and used across calls; keys are chart images, values are bitmaps
		/// decoded from them on first use by the image FillPath.
		/// </summary>
		private readonly IDictionary<Chart.Drawing.Image, GcBitmap> _imagesCache;

		/// <summary>
		/// Handles returned by PushClip, so ResetClip can remove the most recently set clip.
		/// </summary>
		private readonly Stack<GcGraphics.Clip> _clips = new Stack<GcGraphics.Clip>();
		/// <summary>
		/// Padding on each side of text: subtracted twice from the available size before layout and
		/// added twice to the measured size, e.g. a limit of 50 gives a layout limit of 48.
		/// </summary>
		private const int TextPaddingX = 1;
		private const int TextPaddingY = 1;

		/// <summary>
		/// Stores the three dependencies as given, without checks; a null canvas or cache only
		/// fails once a drawing call uses it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DorveLorCanvas(
			GcGraphics canvas,
			IDocumentFontsFactory fonts,
			IDictionary<Chart.Drawing.Image, GcBitmap> imagesCache)
		{
			_canvas = canvas;
			_fonts = fonts;
			_imagesCache = imagesCache;
		}

		public override void SetClip(RectangleF rect)
		{
			// The clip handle is remembered so the matching ResetClip can dispose it and undo this
			// clip.
			_clips.Push(_canvas.PushClip(rect));
		}

		public override void ResetClip()
		{
			// Undoes only the last SetClip; with an empty stack, Stack.Pop throws
			// InvalidOperationException.
			_clips.Pop().Dispose();
		}

		public override void DrawPolyline(PointF[] polyline, Color color, int width, LineStyle style, bool isClosed, bool isCentered, LineJoin lineJoin)
		{
			// CreatePen yields null for an invisible line (no style, zero width or zero alpha),
			// and then nothing is drawn.
			var pen = CreatePen(color, width, style, lineJoin);
			if (pen == null)
				return;

			// to avoid white gaps on axis 
			polyline = polyline.Select(Round).ToArray();

			// An open polyline is stroked as connected segments; a closed one as a polygon, so the
			// last point joins back to the first.
			if (!isClosed)
				_canvas.DrawLines(polyline, pen);
			else
				_canvas.DrawPolygon(polyline, pen);
		}

		public override void DrawLine(PointF p1, PointF p2, Color color)
		{
			// Drawn with the color alone, so no width, dash style or join applies; endpoints are
			// rounded like polyline points.
			_canvas.DrawLine(Round(p1), Round(p2), color);
		}

		public override void DrawPath(GraphicsPath path, Color color, int width, LineStyle style)
		{
			var pen = CreatePen(color, width, style);
			if (pen == null)
				return;

			// The converted path is disposed when the method returns, after it has been stroked.
			using var gcPath = ToGcDoc(path);
			_canvas.DrawPath(gcPath, pen);
		}

		/// <summary>
		/// Radial gradient fill: only centerColor and colors[0] build the brush, so colors must
		/// hold at least one entry.
		/// </summary>
		public override void FillPath(GraphicsPath path, GraphicsPath surroundPath, PointF? centerPoint, Color centerColor, Color[] colors, Matrix3x2 brushTransform)
		{
			var bounds = path.GetBounds();
			using var gcPath = ToGcDoc(path);
			var brush = new RadialGradientBrush(centerColor, colors[0]);
			// The center is given as a fraction of the path's bounds, e.g. bounds X 10, width 100
			// and center X 60 give 0.5; bounds under one unit wide or high skip this, leaving the
			// brush's own start center.
			if (centerPoint.HasValue && bounds.Width >= 1 && bounds.Height >= 1)
			{
				brush.CenterOfStartCircle = new PointF(
					(centerPoint.Value.X - bounds.X) / bounds.Width,
					(centerPoint.Value.Y - bounds.Y) / bounds.Height);
			}

			// The gradient is spread over the surround path's bounds rather than this path's own,
			// so several pieces filled with the same surround path draw parts of one gradient.
			var surroundBounds = surroundPath.GetBounds();
			_canvas.FillPath(gcPath, brush, surroundBounds, brushTransform);
		}

		/// <summary>
		/// Linear gradient fill; start and end points are unit coordinates within the fill bounds,
		/// defaulting to left-middle to right-middle for angle 0.
		/// </summary>
		public override void FillPath(GraphicsPath path, RectangleF bounds, Color[] colors, float[] positions, float angle, Matrix3x2 brushTransform)
		{
			using var gcPath = ToGcDoc(path);
			var startPoint = new PointF(0, 0.5f);
			var endPoint = new PointF(1, 0.5f);

			// Brings the angle into -180..180; C# % keeps the sign of the dividend, so 450 becomes
			// 90, -270 becomes -270 then 90, and 200 becomes -160.
			angle %= 360f;
			if (angle < -180)
				angle += 360;
			if (angle > 180)
				angle -= 360;

			// Exact multiples of 90 use edge midpoints, and angles strictly between them use
			// opposite corners, so 30 and 60 both run top-left to bottom-right. A NaN angle fails
			// every range test and reaches the throw.
			if (angle != 0)
			{
				if (angle == -180 || angle == 180)
				{
					startPoint = new PointF(1, 0.5f);
					endPoint = new PointF(0, 0.5f);
				}
				else if (angle > -180 && angle < -90)
				{
					startPoint = new PointF(1, 1f);
					endPoint = new PointF(0, 0);
				}
				else if (angle == -90)
				{
					startPoint = new PointF(0.5f, 1f);
					endPoint = new PointF(0.5f, 0);
				}
				else if (angle > -90 && angle < 0)
				{
					startPoint = new PointF(0, 1f);
					endPoint = new PointF(1, 0);
				}
				else if (angle == 0)
				{
					startPoint = new PointF(0, 0.5f);
					endPoint = new PointF(1, 0.5f);
				}
				else if (angle > 0 && angle < 90)
				{
					startPoint = new PointF(0, 0);
					endPoint = new PointF(1, 1f);
				}
				else if (angle == 90)
				{
					startPoint = new PointF(0.5f, 0);
					endPoint = new PointF(0.5f, 1f);
				}
				else if (angle > 90 && angle < 180)
				{
					startPoint = new PointF(1, 0);
					endPoint = new PointF(0, 1f);
				}
				else
				{
					throw new NotImplementedException();
				}
			}

			// By default the gradient runs from the first color to the last, so colors must not be
			// empty.
			var brush = new LinearGradientBrush(colors.First(), startPoint, colors.Last(), endPoint);
			// Explicit stops replace the two-color gradient only when every color has a position;
			// null or mismatched positions keep the first-to-last gradient.
			if (positions != null && positions.Length == colors.Length)
			{
				brush.GradientStops = Enumerable.Range(0, positions.Length)
					.Select(a => new GradientStop(colors[a], positions[a])).ToList();
			}

			_canvas.FillPath(gcPath, brush, bounds, brushTransform);
		}

		public override void FillPath(GraphicsPath path, Color color)
		{
			using var gcPath = ToGcDoc(path);
			var brush = new SolidBrush(color);
			_canvas.FillPath(gcPath, brush);
		}

		public override void FillPath(GraphicsPath path, Chart.Drawing.Drawing2D.HatchStyle hatchStyle, Color foreColor, Color backColor)
		{
			using var gcPath = ToGcDoc(path);
			// The chart hatch style is mapped through ToGcDoc, and the brush takes the given fore
			// and back colors.
			var brush = new HatchBrush(ToGcDoc(hatchStyle)) { ForeColor = foreColor, BackColor = backColor};
			_canvas.FillPath(gcPath, brush);
		}

		public override void FillPath(GraphicsPath path, Chart.Drawing.Image image, bool repeat, float opacity, Matrix3x2 brushTransform)
		{
			var bounds = path.GetBounds();
			// The path becomes a clip, so the image stretched over the path's bounds shows only
			// inside its shape; the clip is released on return.
			using var clip = _canvas.PushClip(ToGcDoc(path));

			// Cache hit: the stored bitmap is reduced for these bounds and drawn, with no
			// decoding.
			if (_imagesCache.TryGetValue(image, out var bitmap))
			{
				bitmap = ReduceImage(bitmap, bounds);
				_canvas.DrawImage(bitmap, bounds, null, ImageAlign.StretchImage);
				return;
			}
			// Cache miss: a 96 DPI bitmap sized to the image is created, then loaded from a PNG of
			// the chart image written to memory.
			bitmap = new GcBitmap(image.Width, image.Height, false, 96f, 96f, false );
			bitmap.ApplyLicenseKey("<license-key>");
			using var stream = new MemoryStream();
			image.Save(stream, ImageFormat.Png);
			// Rewinds the stream so Load reads the PNG from its start.
			stream.Position = 0;
			bitmap.Load(stream);
			// The decoded bitmap is cached before ReduceImage runs, so later fills reduce from the
			// cached entry for their own bounds.
			_imagesCache.Add(image, bitmap);
			bitmap = ReduceImage(bitmap, bounds);
			_canvas.DrawImage(bitmap, bounds, null, ImageAlign.StretchImage);
		}

		/// <summary>
		/// Anti-aliasing modes are accepted and ignored; both calls do nothing.
		/// </summary>
		public override void PushAAMode(AntiAliasMode mode) { }
		public override void PopAAMode() { }

		/// <summary>
		/// Returns the laid-out content size rounded up to whole units plus padding on both sides.
		/// Limits come from textStyle and are set only when above twice the padding; otherwise the
		/// layout is unbounded in that direction.
		/// </summary>
		public override SizeF MeasureText(string text, TextStyle textStyle)
		{
			var textLayout = _canvas.CreateTextLayout();
			textLayout.FlowDirection = textStyle.IsVertical ? FlowDirection.TopToBottom : FlowDirection.LeftToRight;
			if (textStyle.MaxWidth > 2 * TextPaddingX)
				textLayout.MaxWidth = textStyle.MaxWidth - 2 * TextPaddingX;
			if (textStyle.MaxHeight > 2 * TextPaddingY)
				textLayout.MaxHeight = textStyle.MaxHeight - 2 * TextPaddingY;

			// Left maps to Leading, Center to Center, and any other alignment to Trailing.
			textLayout.TextAlignment = textStyle.Align == TextAlign.Left
				? TextAlignment.Leading
				: textStyle.Align == TextAlign.Center
					? TextAlignment.Center
					: TextAlignment.Trailing;

			// Copies the chart font into the document font type; the enum casts map style and unit
			// by numeric value.
			var ucharacterFont = textStyle.Font;
			var font = new ActiveReports.Document.Drawing.Font(ucharacterFont.Name,
				ucharacterFont.Size, (ActiveReports.Document.Drawing.FontStyle)ucharacterFont.Style, (ActiveReports.Document.Drawing.GraphicsUnit)ucharacterFont.Unit,
				ucharacterFont.GdiCharSet, ucharacterFont.GdiVerticalFont);
			// With a fonts factory, the layout gets its resolved font collection and fallback
			// scope.
			if (_fonts != null)
			{
				textLayout.FontCollection = _fonts.GetFonts(font);
				textLayout.FontFallbackScope = _fonts.Scope;
			}
			textLayout.Append(text, CreateTextFormat(font, textStyle.Color));
			// Layout must run before ContentWidth and ContentHeight are read.
			textLayout.PerformLayout(false);
			// E.g. content of 40.3 by 12.1 measures 41 + 2 = 43 by 13 + 2 = 15.
			return new SizeF((float)Math.Ceiling(textLayout.ContentWidth) + 2 * TextPaddingX,
				(float)Math.Ceiling(textLayout.ContentHeight) + 2 * TextPaddingY);
		}

		/// <summary>
		/// Uses the same layout setup as MeasureText, but the limits come from bounds, and the text
		/// is drawn inside them at the padding offset.
		/// </summary>
		public override void DrawText(string text, TextStyle textStyle, RectangleF bounds, PointF rotationAnchor)
		{
			// The current transform is saved so any rotation can be undone after drawing.
			var transform = _canvas.Transform;
			if (textStyle.Angle != 0)
			{
				// Rotates by the style's angle (converted to radians) around the anchor, prepended
				// so it applies in local coordinates before the existing transform.
				_canvas.Transform = _canvas.Transform.RotateAt(textStyle.Angle.ToRadians(), rotationAnchor.ToVector(), ActiveReports.Drawing.MatrixOrderEx.Prepend);
			}

			var textLayout = _canvas.CreateTextLayout();
			textLayout.FlowDirection = textStyle.IsVertical ? FlowDirection.TopToBottom : FlowDirection.LeftToRight;
			if (bounds.Width > 2 * TextPaddingX)
				textLayout.MaxWidth = bounds.Width - 2 * TextPaddingX;
			if (bounds.Height > 2 * TextPaddingY)
				textLayout.MaxHeight = bounds.Height - 2 * TextPaddingY;

			textLayout.TextAlignment = textStyle.Align == TextAlign.Left
				? TextAlignment.Leading
				: textStyle.Align == TextAlign.Center
					? TextAlignment.Center
					: TextAlignment.Trailing;

			var ucharacterFont = textStyle.Font;
			var font = new ActiveReports.Document.Drawing.Font(ucharacterFont.Name,
				ucharacterFont.Size, (ActiveReports.Document.Drawing.FontStyle)ucharacterFont.Style, (ActiveReports.Document.Drawing.GraphicsUnit)ucharacterFont.Unit,
				ucharacterFont.GdiCharSet, ucharacterFont.GdiVerticalFont);
			if (_fonts != null)
			{
				textLayout.FontCollection = _fonts.GetFonts(font);
				textLayout.FontFallbackScope = _fonts.Scope;
			}

			textLayout.Append(text, CreateTextFormat(font, textStyle.Color));
			textLayout.PerformLayout(false);
			// Offset by the padding so the text sits where MeasureText's padded box expects it.
			_canvas.DrawTextLayout(textLayout, bounds.Location + new SizeF(TextPaddingX, TextPaddingY));

			// Restores the transform saved before rotation.
			_canvas.Transform = transform;
		}

		/// <summary>
		/// Registered drawing is not tracked: start does nothing and end reports a null region with
		/// empty bounds.
		/// </summary>
		public override void RegisteredDrawStart() { }

		public override void RegisteredDrawEnd(out Chart.Drawing.Region region, out RectangleF bounds)
		{
			region = null;
			bounds = RectangleF.Empty;
		}

		/// <summary>
		/// Size is set in points; underline and strikeout flags combine into the text decorations.
		/// </summary>
		private TextFormat CreateTextFormat(ActiveReports.Document.Drawing.Font font, Color color)
		{
			var format = new TextFormat()
			{
				FontSize = font.SizeInPoints,
				FontSizeInGraphicUnits = false,
				ForeColor = color,
				TextDecorations = (font.Underline ? TextDecorations.Underline : 0) |
								  (font.Strikeout ? TextDecorations.LineThrough : 0)
			};
			// The factory's first matching font is used when one exists; otherwise the format
			// names the font. Bold and italic are set in both cases.
			var fonts = _fonts?.GetFonts(font);
			if(fonts != null && fonts.Count > 0)
			{
				format.Font = fonts[0];
			}
			else
			{
				format.FontName = font.Name;
			}
			format.FontBold = (font.Style & ActiveReports.Document.Drawing.FontStyle.Bold) != 0;
			format.FontItalic = (font.Style & ActiveReports.Document.Drawing.FontStyle.Italic) != 0;

			return format;
		}

		/// <summary>
		/// Returns null when the style is None, the width is 0, or the alpha equals Transparent's
		/// alpha, whatever the RGB. DrawPath omits lineJoin and so gets Miter.
		/// </summary>
		private static Pen CreatePen(Color color, int width, LineStyle lineStyle, LineJoin lineJoin = LineJoin.Miter)
		{
			if (lineStyle == LineStyle.None || width == 0 || color.A == Color.Transparent.A)
				return null;

			var pen = new Pen(color, width) { LineJoin = ToGcDoc(lineJoin) };
			if (lineStyle == LineStyle.Solid)
			{
				pen.DashStyle = DashStyle.Solid;
			}
			else
			{
				pen.DashStyle = DashStyle.Custom;
				// Every style other than Solid gets a custom pattern from GetDashArray.
				pen.DashPattern = GetDashArray(lineStyle);
			}
			return pen;
		}

		/// <summary>
		/// Arrays alternate on and off lengths, e.g. DashDot is 5 on, 1 off, 1 on, 1 off. Other
		/// styles throw; None and Solid return null, and CreatePen handles both before calling
		/// here.
		/// </summary>
		private static float[] GetDashArray(LineStyle style)
		{
			// Fitted by hand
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
		/// MiterClipped and any unlisted join fall back to a plain Miter.
		/// </summary>
		private static PenLineJoin ToGcDoc(LineJoin lineJoin)
		{
			switch (lineJoin)
			{
				case LineJoin.Bevel:
					return PenLineJoin.Bevel;
				case LineJoin.Miter:
					return  PenLineJoin.Miter;
				case LineJoin.Round:
					return  PenLineJoin.Round;
				case LineJoin.MiterClipped:
					return PenLineJoin.Miter;
				default:
					return PenLineJoin.Miter;
			}
		}
		
		/// <summary>
		/// Walks PathPoints with their PathTypes: the low two bits choose start, line or Bezier,
		/// and bit 0x80 closes the current figure. The new path uses even-odd (Alternate) filling.
		/// </summary>
		private IPath ToGcDoc(GraphicsPath path)
		{
			var gcPath = _canvas.CreatePath();
			gcPath.SetFillMode(FillMode.Alternate);

			var points = path.PathPoints;
			var pointTypes = path.PathTypes;

			const int PathPointType_Start = 0;
			const int PathPointType_Line = 1;
			const int PathPointType_Bezier = 3;
			const byte PathPointType_CloseSubpath = 0x80;
			const byte PathPointType_PathTypeMask = 0x3;

			// Bezier points are buffered until three arrive, forming one cubic segment: two
			// control points and an end point.
			var bezierTmp = new PointF[3];
			int bezierPtr = 0;

			for (int i = 0; i < points.Length; i++)
			{
				switch (pointTypes[i] & PathPointType_PathTypeMask)
				{
					// A new start flushes two leftover Bezier points as a quadratic, ends any open
					// figure as open, and begins a figure at this point.
					case PathPointType_Start:
						if (gcPath.FigureStarted)
						{
							if (bezierPtr == 2)
							{
								gcPath.AddQuadraticBezier(Round(bezierTmp[0]), Round(bezierTmp[1]));
								bezierPtr = 0;
							}
							gcPath.EndFigure(FigureEnd.Open);
						}
						gcPath.BeginFigure(points[i]);

						break;

					case PathPointType_Line:
						// Line points before any figure has started are skipped.
						if (gcPath.FigureStarted)
						{
							if (bezierPtr == 2)
							{
								gcPath.AddQuadraticBezier(Round(bezierTmp[0]), Round(bezierTmp[1]));
								bezierPtr = 0;
							}
							gcPath.AddLine(Round(points[i]));
						}

						break;

					case PathPointType_Bezier:
						if (gcPath.FigureStarted)
						{
							bezierTmp[bezierPtr++] = points[i];
						}

						break;
				}

				// A full buffer emits a cubic, e.g. types Start, Bezier, Bezier, Bezier emit one
				// AddBezier on the fourth point.
				if (gcPath.FigureStarted && bezierPtr == 3)
				{
					gcPath.AddBezier(Round(bezierTmp[0]), Round(bezierTmp[1]), Round(bezierTmp[2]));
					bezierPtr = 0;
				}

				// ClosePath
				if ((pointTypes[i] & PathPointType_CloseSubpath) != 0 && gcPath.FigureStarted)
				{
					// On a close flag, two leftover points are flushed as a quadratic, a single
					// leftover is dropped, the buffer is reset and the figure closes back to its
					// start.
					if (bezierPtr == 2)
					{
						gcPath.AddQuadraticBezier(Round(bezierTmp[0]), Round(bezierTmp[1]));
					}

					bezierPtr = 0;
					gcPath.EndFigure(FigureEnd.Closed);
				}
			}

			// A figure still open after the last point is ended open, with the same two-point
			// flush.
			if (gcPath.FigureStarted)
			{
				if (bezierPtr == 2)
				{
					gcPath.AddQuadraticBezier(Round(bezierTmp[0]), Round(bezierTmp[1]));
				}
				gcPath.EndFigure(FigureEnd.Open);
			}
			return gcPath;
		}

		/// <summary>
		/// Rounds each coordinate to two decimals, e.g. (10.456, 3.1) becomes (10.46, 3.1).
		/// </summary>
		private static PointF Round(PointF p)
		{
			return new PointF((float)Math.Round(p.X, 2), (float)Math.Round(p.Y, 2));
		}

		/// <summary>
		/// Names map one to one, except that OutlinedDiamond maps to DiagonalCross and any unlisted
		/// style maps to DarkUpwardDiagonal.
		/// </summary>
		private static HatchStyle ToGcDoc(Chart.Drawing.Drawing2D.HatchStyle hatchStyle)
		{
			switch (hatchStyle)
			{
				case Chart.Drawing.Drawing2D.HatchStyle.Horizontal:
					return HatchStyle.Horizontal;
				case Chart.Drawing.Drawing2D.HatchStyle.Vertical:
					return HatchStyle.Vertical;
				case Chart.Drawing.Drawing2D.HatchStyle.ForwardDiagonal:
					return HatchStyle.ForwardDiagonal;
				case Chart.Drawing.Drawing2D.HatchStyle.BackwardDiagonal:
					return HatchStyle.BackwardDiagonal;
				case Chart.Drawing.Drawing2D.HatchStyle.Cross:
					return HatchStyle.Cross;
				case Chart.Drawing.Drawing2D.HatchStyle.DiagonalCross:
					return HatchStyle.DiagonalCross;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent05:
					return HatchStyle.Percent05;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent10:
					return HatchStyle.Percent10;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent20:
					return HatchStyle.Percent20;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent25:
					return HatchStyle.Percent25;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent30:
					return HatchStyle.Percent30;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent40:
					return HatchStyle.Percent40;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent50:
					return HatchStyle.Percent50;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent60:
					return HatchStyle.Percent60;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent70:
					return HatchStyle.Percent70;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent75:
					return HatchStyle.Percent75;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent80:
					return HatchStyle.Percent80;
				case Chart.Drawing.Drawing2D.HatchStyle.Percent90:
					return HatchStyle.Percent90;

				case Chart.Drawing.Drawing2D.HatchStyle.LightDownwardDiagonal:
					return HatchStyle.LightDownwardDiagonal;
				case Chart.Drawing.Drawing2D.HatchStyle.LightUpwardDiagonal:
					return HatchStyle.LightUpwardDiagonal;
				case Chart.Drawing.Drawing2D.HatchStyle.DarkDownwardDiagonal:
					return HatchStyle.DarkDownwardDiagonal;
				case Chart.Drawing.Drawing2D.HatchStyle.DarkUpwardDiagonal:
					return HatchStyle.DarkUpwardDiagonal;
				case Chart.Drawing.Drawing2D.HatchStyle.WideDownwardDiagonal:
					return HatchStyle.WideDownwardDiagonal;
				case Chart.Drawing.Drawing2D.HatchStyle.WideUpwardDiagonal:
					return HatchStyle.WideUpwardDiagonal;
				case Chart.Drawing.Drawing2D.HatchStyle.LightVertical:
					return HatchStyle.LightVertical;
				case Chart.Drawing.Drawing2D.HatchStyle.LightHorizontal:
					return HatchStyle.LightHorizontal;
				case Chart.Drawing.Drawing2D.HatchStyle.NarrowVertical:
					return HatchStyle.NarrowVertical;
				case Chart.Drawing.Drawing2D.HatchStyle.NarrowHorizontal:
					return HatchStyle.NarrowHorizontal;
				case Chart.Drawing.Drawing2D.HatchStyle.DarkVertical:
					return HatchStyle.DarkVertical;
				case Chart.Drawing.Drawing2D.HatchStyle.DarkHorizontal:
					return HatchStyle.DarkHorizontal;
				case Chart.Drawing.Drawing2D.HatchStyle.DashedDownwardDiagonal:
					return HatchStyle.DashedDownwardDiagonal;
				case Chart.Drawing.Drawing2D.HatchStyle.DashedUpwardDiagonal:
					return HatchStyle.DashedUpwardDiagonal;
				case Chart.Drawing.Drawing2D.HatchStyle.DashedHorizontal:
					return HatchStyle.DashedHorizontal;
				case Chart.Drawing.Drawing2D.HatchStyle.DashedVertical:
					return HatchStyle.DashedVertical;
				case Chart.Drawing.Drawing2D.HatchStyle.SmallConfetti:
					return HatchStyle.SmallConfetti;
				case Chart.Drawing.Drawing2D.HatchStyle.LargeConfetti:
					return HatchStyle.LargeConfetti;
				case Chart.Drawing.Drawing2D.HatchStyle.ZigZag:
					return HatchStyle.ZigZag;
				case Chart.Drawing.Drawing2D.HatchStyle.Wave:
					return HatchStyle.Wave;
				case Chart.Drawing.Drawing2D.HatchStyle.DiagonalBrick:
					return HatchStyle.DiagonalBrick;
				case Chart.Drawing.Drawing2D.HatchStyle.HorizontalBrick:
					return HatchStyle.HorizontalBrick;
				case Chart.Drawing.Drawing2D.HatchStyle.Weave:
					return HatchStyle.Weave;
				case Chart.Drawing.Drawing2D.HatchStyle.Plaid:
					return HatchStyle.Plaid;
				case Chart.Drawing.Drawing2D.HatchStyle.Divot:
					return HatchStyle.Divot;
				case Chart.Drawing.Drawing2D.HatchStyle.DottedGrid:
					return HatchStyle.DottedGrid;
				case Chart.Drawing.Drawing2D.HatchStyle.DottedDiamond:
					return HatchStyle.DottedDiamond;
				case Chart.Drawing.Drawing2D.HatchStyle.Shingle:
					return HatchStyle.Shingle;
				case Chart.Drawing.Drawing2D.HatchStyle.Trellis:
					return HatchStyle.Trellis;
				case Chart.Drawing.Drawing2D.HatchStyle.Sphere:
					return HatchStyle.Sphere;
				case Chart.Drawing.Drawing2D.HatchStyle.SmallGrid:
					return HatchStyle.SmallGrid;
				case Chart.Drawing.Drawing2D.HatchStyle.SmallCheckerBoard:
					return HatchStyle.SmallCheckerBoard;
				case Chart.Drawing.Drawing2D.HatchStyle.LargeCheckerBoard:
					return HatchStyle.LargeCheckerBoard;
				case Chart.Drawing.Drawing2D.HatchStyle.OutlinedDiamond:
					return HatchStyle.DiagonalCross;
				case Chart.Drawing.Drawing2D.HatchStyle.SolidDiamond:
					return HatchStyle.SolidDiamond;
				default:
					return HatchStyle.DarkUpwardDiagonal;
			}
		}

		/// <summary>
		/// Resizes only when the bitmap is wider or taller than the bounds, capping DPI at 96
		/// first. Each axis is scaled by its own ratio, e.g. Width 300 against bounds 100 gives
		/// ratio 3, so PixelWidth 300 becomes 100; an axis smaller than the bounds is enlarged, as
		/// height 50 against 100 doubles. Each side is at least 1 pixel.
		/// </summary>
		private GcBitmap ReduceImage(GcBitmap bitmap, RectangleF bounds)
		{
			if (bitmap.Width > bounds.Width || bitmap.Height > bounds.Height)
			{
				if(bitmap.DpiX > 96)
					bitmap.SetDpi(96f);
				var wRatio = bitmap.Width / bounds.Width;
				var hRatio = bitmap.Height / bounds.Height;

				var newWidth =  bitmap.PixelWidth / wRatio >= 1 ? (int)(bitmap.PixelWidth / wRatio) : 1;
				var newHeight = bitmap.PixelHeight / hRatio >= 1 ? (int)(bitmap.PixelHeight / hRatio) : 1;

				bitmap = bitmap.Resize(newWidth, newHeight, InterpolationMode.Linear); // reduce the image size to be optimal (need for pdf when image is drawn several times)
			}
			return bitmap;
		}
	}
}
