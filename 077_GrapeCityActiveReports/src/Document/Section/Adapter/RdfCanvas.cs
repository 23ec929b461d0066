/*
 * Turns report drawing calls, given in twips, into calls on a DrawCanvas page, which takes inches.
 * Each coordinate first goes through the current transform matrix and is then divided by 1440. The
 * class keeps shared state between calls: the matrix, the clip rectangle built up so far, a stack
 * of saved matrix and clip pairs, and a pending hyperlink. RenderAction sets that hyperlink, and
 * the next image or text draw attaches it and clears it. Paths take one of two routes: in GDI
 * compatibility mode they are drawn into a PNG bitmap and placed as an image, and in other modes
 * they become inline SVG markup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Imaging;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using SmoothingMode = GrapeCity.ActiveReports.Drawing.SmoothingModeEx;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Document.Section.Adapter
{
	/// <summary>
	/// Adapts <see cref="IReportDrawingCanvas"/> to <see cref="DrawCanvas"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class RdfCanvas : IReportDrawingCanvas, IDrawingCanvas, IActionRenderer
	{
		/// <summary>
		/// With 1440 twips per inch and 96 pixels per inch, TwipsPerDefaultPixel is 15, the size of
		/// one 96-DPI pixel. It serves as the smallest size worth drawing, the default pen width
		/// and the twips-to-pixel divisor for SVG output.
		/// </summary>
		private const int TwipsPerInch = 1440;
		private const int DefaultDpi = 96;
		private const int TwipsPerDefaultPixel = TwipsPerInch / DefaultDpi;
		
		/// <summary>
		/// Every coordinate passed to this page is in inches, so each value in twips is divided by
		/// TwipsPerInch first.
		/// </summary>
		private readonly DrawCanvas _page;
		/// <summary>
		/// GDI mode changes two things: justified text falls back to near alignment, and paths are
		/// rasterized instead of emitted as SVG.
		/// </summary>
		private readonly CompatibilityModes _compatibilityMode;
		private TextRenderingHintEx _hint;
		/// <summary>
		/// Hyperlink waiting for the next image or text. Those draws clear it after use, so the
		/// link is attached to one element only.
		/// </summary>
		private string _link;
		private SmoothingMode _mode = SmoothingMode.None;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public RdfCanvas(DrawCanvas page, CompatibilityModes compatibilityMode)
		{
			_page = page;
			_compatibilityMode = compatibilityMode;
		}

		/// <inheritdoc/>
		bool IReportDrawingCanvas.PreRender(ILayoutArea a) => true;
		/// <inheritdoc/>
		void IReportDrawingCanvas.PostRender(ILayoutArea a) { }
		/// <inheritdoc/>
		public bool RenderAction(IAction action, RectangleF area, int pageNumber)
		{
			// The link is only stored here; the following DrawImage or DrawString consumes it.
			_link = action.HyperLink;
			return true;
		}

		/// <inheritdoc/>
		BrushEx IDrawingCanvas.CreateSolidBrush(Color a)
			=> new ColorBrush(a);

		/// <inheritdoc/>
		BrushEx IDrawingCanvas.CreateLinearGradientBrush(PointF a, PointF b, Color c, Color d, BlendEx e)
			=> new ColorBrush(System.Drawing.Color.Empty);

		/// <inheritdoc/>
		BrushEx IDrawingCanvas.CreateRadialGradientBrush(PointF a, float b, float c, System.Drawing.Color d, System.Drawing.Color e) => new ColorBrush(Color.Empty);

		/// <inheritdoc/>
		public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops) => new ColorBrush(Color.Empty);

		/// <inheritdoc/>
		public BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius, Color centerColor, Color surroundingColor, IEnumerable<GradientStopColor> stops, RectangleF? brushBounds, Matrix3x2? brushTransform)
			=> new ColorBrush(Color.Empty);

		/// <inheritdoc/>
		BrushEx IDrawingCanvas.CreateHatchBrush(HatchStyleEx a, System.Drawing.Color b, System.Drawing.Color c) => new ColorBrush(Color.Empty);

		/// <inheritdoc/>
		PenEx IDrawingCanvas.CreatePen(Color a, float b) => new CanvasPen { Color = a, Width = b };
		/// <inheritdoc/>
		PenEx IDrawingCanvas.CreatePen(Color a) => new CanvasPen { Color = a, Width = TwipsPerDefaultPixel };
		/// <inheritdoc/>
		ImageEx IDrawingCanvas.CreateImage(ImageInfo a) => new ImageInfoEx(a);
		/// <inheritdoc/>
		ImageEx IDrawingCanvas.CreateImage(ImageInfo a, string b) => ((IDrawingCanvas)this).CreateImage(a);

		/// <inheritdoc/>
		void IDrawingCanvas.DrawImage(ImageEx a, float b, float c, float d, float e, float f)
		{
			//The smallest copyable object
			if (d < TwipsPerDefaultPixel || e < TwipsPerDefaultPixel) return;

			// The cast only works for images made by this canvas's CreateImage, which wraps the
			// ImageInfo in an ImageInfoEx.
			var imageEx = (ImageInfoEx)a;

			// The destination is transformed while still in twips and converted to inches only
			// when it is passed to the page.
			var dest = new RectangleF(b, c, d, e);
			ApplyTransform(ref dest);

			_page.DrawImage(imageEx.GetImage(), dest.X / TwipsPerInch, dest.Y / TwipsPerInch, dest.Width / TwipsPerInch,
				dest.Height / TwipsPerInch, _link);
			// Clearing the link keeps it off later images and text.
			_link = null;
		}
		/// <inheritdoc/>
		void IDrawingCanvas.DrawLine(PenEx a, PointF b, PointF c)
		{
			// Both endpoints are transformed separately, so a rotation or skew in the matrix tilts
			// the line correctly.
			ApplyTransform(ref b);
			ApplyTransform(ref c);

			var penEx = (CanvasPen)a;
			// The pen writes its settings onto the page's line state, which is why it has to be
			// applied before DrawLine.
			penEx.Apply(_page);
			_page.DrawLine(b.X / TwipsPerInch, b.Y / TwipsPerInch, c.X / TwipsPerInch, c.Y / TwipsPerInch);
		}

		void IDrawingCanvas.DrawString(string a, FontInfo b, BrushEx c, RectangleF d, StringFormatEx e)
		{
			// GetStyle builds the font style from the FontInfo's italic, weight and decoration
			// flags.
			var font = new Font(b.Family, b.Size, GetStyle(b));
			var brush = (ColorBrush)c;
			var align = e.Alignment;
			// In GDI mode justified text is drawn with near (left) alignment.
			if (_compatibilityMode == CompatibilityModes.GDI && align == StringAlignmentEx.Justify)
			{
				align = StringAlignmentEx.Near;
			}

			ApplyTransform(ref d);
			// Layout runs on the transformed width in inches and splits the text into the line
			// strings used for drawing.
			var layoutText = _page.TextLayoutService.Layout(a, font, d.Width / TwipsPerInch, new TextLayoutParams()
			{
				IsRtl = e.IsRightToLeft,
				HorizontalAlignment = TextAlignFromStringAlign(align),
				TextJustify = ConvertTextJustify(e.TextJustify),
				LineSpacing = e.LineSpacing / TwipsPerInch,
				CharacterSpacing = e.CharacterSpacing / TwipsPerInch,
				IsVertical = e.IsVertical,
				VerticalAlignment = StringAlignToVerticalTextAlign(e.LineAlignment),
				WrapMode = ConvertWrapMode(e.WrapMode),
				// Kinsoku processing should be enabled if Wrap Mode is word wrap
				EnableKinsoku = e.WrapMode == ActiveReports.Drawing.WrapMode.WordWrap,
				MultiLine = true
			});
			string[] stringsUsedForDrawing;
			string[] logicalStrings;
			// For justified text, the drawn lines come from LogicalStrings when the layout
			// provides them, otherwise from Strings. Strings is also passed as the logical lines.
			// In every other case no logical lines are passed.
			if (align == StringAlignmentEx.Justify)
			{
				stringsUsedForDrawing = layoutText.LogicalStrings ?? layoutText.Strings;
				logicalStrings = layoutText.Strings;
			}
			else
			{
				stringsUsedForDrawing = layoutText.Strings;
				logicalStrings = null;
			}

			// The font is assigned only when it differs from the page's current font.
			if (!_page.Font.Equals(font))
			{
				_page.Font = font;
			}

			_page.ForeColor = brush.Color;

			// Justified text with exactly one logical line and a mode other than
			// DistributeAllLines gets Left alignment on the page. Every other case maps the
			// alignment directly and, for Justify, also passes the justify mode.
			bool drawPhysicallyJustified = align == StringAlignmentEx.Justify &&
			                               e.TextJustify != ActiveReports.Drawing.TextJustify.DistributeAllLines &&
			                               logicalStrings != null &&
			                               logicalStrings.Length == 1;
			if (drawPhysicallyJustified)
			{
				_page.TextAlignment = TextAlignment.Left;
			}
			else
			{
				_page.TextAlignment = ConvertAlignment(align);
				if (align == StringAlignmentEx.Justify)
					_page.TextJustify = ConvertTextJustify(e.TextJustify);
			}

			//don't use builtin antialiasing as it can't fill background behind the text in the final rendering component
			//if the background came from the pdf key-value pair.
			_page.TextRenderHint = TextRenderHint.None;
			// Angle, vertical alignment, direction, wrap, spacing, scale and padding are reset on
			// each call, so settings left by an earlier draw do not carry into this text.
			_page.TextAngle = 0;
			_page.VerticalTextAlignment = ConvertLineAlignment(e.LineAlignment);
			_page.RightToLeft = e.IsRightToLeft;
			_page.WrapMode = ConvertWrapMode(e.WrapMode);
			_page.VerticalText = e.IsVertical;
			_page.CharacterSpacing = e.CharacterSpacing / TwipsPerInch;
			_page.LineSpacing = e.LineSpacing / TwipsPerInch; 
			_page.ScaleX = 1;
			_page.Padding = PaddingEx.Empty;


			// Two page overloads exist: one carries the pending hyperlink, which is then cleared,
			// and one draws plain text.
			if (_link != null)
			{
				_page.DrawTextFallback(stringsUsedForDrawing, d.X / TwipsPerInch, d.Y / TwipsPerInch, d.Width / TwipsPerInch,
					d.Height / TwipsPerInch, _link, logicalStrings);
				_link = null;
			}
			else
			{
				_page.DrawTextFallback(stringsUsedForDrawing, d.X / TwipsPerInch, d.Y / TwipsPerInch, d.Width / TwipsPerInch,
					d.Height / TwipsPerInch, logicalStrings);
			}
		}

		/// <inheritdoc/>
		TextRenderingHintEx IDrawingCanvas.TextRenderingHint
		{
			get { return _hint; }
			set { _hint = value; }
		}
		/// <inheritdoc/>
		SmoothingMode IDrawingCanvas.SmoothingMode
		{
			get { return _mode; }
			set { _mode = value; }
		}

		/// <summary>
		/// Saved pairs of matrix and clip rectangle. Each push here goes with a SaveClip on the
		/// page, and each pop with a RestoreClip.
		/// </summary>
		private readonly Stack<State> _states = new Stack<State>();
		/// <inheritdoc/>
		void IDrawingCanvas.DrawRectangle(PenEx a, RectangleF b)
		{
			((CanvasPen)a).Apply(_page);
			b = new RectangleF(b.X, b.Y, b.Width, b.Height);
			// The rectangle is transformed as a box (see ApplyTransform for rectangles), so under
			// rotation the page receives its bounding rectangle.
			ApplyTransform(ref b);
			_page.DrawRect(b.X / TwipsPerInch, b.Y / TwipsPerInch, b.Width / TwipsPerInch, b.Height / TwipsPerInch);
		}
		/// <inheritdoc/>
		void IDrawingCanvas.FillRectangle(BrushEx a, RectangleF b)
		{
			((ColorBrush)a).Apply(_page);
			b = new RectangleF(b.X, b.Y, b.Width, b.Height);
			ApplyTransform(ref b);
			_page.FillRect(b.X / TwipsPerInch, b.Y / TwipsPerInch, b.Width / TwipsPerInch, b.Height / TwipsPerInch);
		}
		/// <summary>
		/// Accumulated clip in page inches after transformation. An empty width or height means
		/// nothing has been clipped yet.
		/// </summary>
		private RectangleF _clipBounds = RectangleF.Empty;
		/// <inheritdoc/>
		void IDrawingCanvas.IntersectClip(RectangleF a)
		{
			ApplyTransform(ref a);
			var rect = new RectangleF(a.X / TwipsPerInch, a.Y / TwipsPerInch, a.Width / TwipsPerInch, a.Height / TwipsPerInch);
			// The first clip replaces the empty value, and later clips intersect with it. For
			// example, (0,0,2,2) followed by (1,1,2,2) leaves (1,1,1,1).
			if (_clipBounds.Width == 0 || _clipBounds.Height == 0)
				_clipBounds = rect;
			else
				_clipBounds = RectangleF.Intersect(_clipBounds, rect);
			_page.IntersectClip(_clipBounds);
		}

		/// <inheritdoc/>
		void IDrawingCanvas.IntersectClip(PathEx a)
		{
			// Only the path's bounding box is used, so a non-rectangular path clips to its
			// enclosing rectangle.
			var rect = a.GetBounds();
			ApplyTransform(ref rect);
			var clip = new RectangleF(rect.X / TwipsPerInch, rect.Y / TwipsPerInch, rect.Width / TwipsPerInch, rect.Height / TwipsPerInch);
			if (_clipBounds.Width == 0 || _clipBounds.Height == 0)
				_clipBounds = clip;
			else
				_clipBounds = RectangleF.Intersect(_clipBounds, clip);
			_page.IntersectClip(_clipBounds);
		}
		/// <inheritdoc/>
		void IDrawingCanvas.PushState()
		{
			// Each PushState must be matched by a PopState. Popping an empty Stack throws
			// InvalidOperationException.
			_states.Push(new State(_matrix, _clipBounds));
			_page.SaveClip();
		}
		/// <inheritdoc/>
		void IDrawingCanvas.PopState()
		{
			_page.RestoreClip();
			var st = _states.Pop();
			_matrix = st.Matrix;
			_clipBounds = st.Clip;
		}
		/// <inheritdoc/>
		void IDrawingCanvas.DrawEllipse(PenEx a, RectangleF b)
		{
			((CanvasPen)a).Apply(_page);
			b = new RectangleF(b.X, b.Y, b.Width, b.Height);
			ApplyTransform(ref b);
			_page.DrawEllipse(b.X / TwipsPerInch, b.Y / TwipsPerInch, b.Width / TwipsPerInch, b.Height / TwipsPerInch);
		}
		/// <inheritdoc/>
		void IDrawingCanvas.FillEllipse(BrushEx a, RectangleF b)
		{
			((ColorBrush)a).Apply(_page);
			b = new RectangleF(b.X, b.Y, b.Width, b.Height);
			ApplyTransform(ref b);
			_page.DrawEllipse(b.X / TwipsPerInch, b.Y / TwipsPerInch, b.Width / TwipsPerInch, b.Height / TwipsPerInch);
		}
		/// <inheritdoc/>
		void IDrawingCanvas.DrawPolygon(PenEx a, PointF[] b)
		{
			// A polygon with two points is drawn as one line. With fewer than two points nothing
			// is drawn.
			if (b.Length == 2)
			{
				((IDrawingCanvas) this).DrawLine(a, b[0], b[1]);
				return;
			}

			// The outline is the chain of consecutive edges plus one closing edge from the last
			// point back to the first.
			if (b.Length > 2)
			{
				((IDrawingCanvas) this).DrawLines(a, b);
				((IDrawingCanvas) this).DrawLine(a, b[b.Length - 1], b[0]);
			}
		}
		/// <inheritdoc/>
		void IDrawingCanvas.FillPolygon(BrushEx a, PointF[] b)
		{
			// Fewer than two points draws nothing. Four axis-aligned corners become a rectangle
			// fill, and every other shape is filled through DrawAndFillPath with no pen.
			if (b.Length < 2) return;
			RectangleF rect;
			if (IsRectangle(b, out rect))
			{
				((IDrawingCanvas)this).FillRectangle(a, rect);
				return;
			}
			var path = new PathEx();
			path.AddPolygon(b);
			((IDrawingCanvas)this).DrawAndFillPath(null, a, path);
		}
		/// <inheritdoc/>
		void IDrawingCanvas.DrawLines(PenEx a, PointF[] b)
		{
			// N points give N-1 segments, each drawn through DrawLine so each one is transformed.
			if (b.Length < 2) return;
			for (var i = 0; i < b.Length - 1; i++)
				((IDrawingCanvas) this).DrawLine(a, b[i], b[i + 1]);
		}
		/// <summary>
		/// Applied to every incoming coordinate, still in twips, before the division to inches.
		/// </summary>
		private Matrix3x2 _matrix = Matrix3x2.Identity;

		/// <inheritdoc/>
		Matrix3x2 IDrawingCanvas.Transform
		{
			get { return _matrix; }
			set
			{
				// Setting an equal matrix changes nothing. A new matrix resets the clip, so the
				// next IntersectClip replaces the clip instead of intersecting with it.
				if (_matrix == value) return;
				_matrix = value;
				_clipBounds = RectangleF.Empty;
			}
		}

		/// <inheritdoc/>
		void IDrawingCanvas.DrawAndFillPath(PenEx a, BrushEx b, PathEx c)
		{
			// Paths narrower or shorter than one 96-DPI pixel (15 twips) are skipped.
			bool isMinSizeValid(RectangleF bounds) => bounds.Width >= TwipsPerDefaultPixel && bounds.Height >= TwipsPerDefaultPixel;
			if (c.IsEmpty) return;
			var bounds = c.GetBounds();

			if (!isMinSizeValid(bounds))
				return;

			SvgPathBuilder desiredPath;
			string fillRule;
			string fillColor;
			string fillOpacity;

			// In GDI mode the path is drawn into a bitmap at 192 DPI, twice the pixel size. Bounds
			// of 1500 by 750 twips give 100 by 50 pixels, so the bitmap is 200 by 100. The
			// translation by minus the bounds origin moves the path to the bitmap's corner.
			if (_compatibilityMode == CompatibilityModes.GDI)
			{
				var stream = new MemoryStream();
				using (var svg = new GcBitmap((int)Math.Ceiling(bounds.Width / TwipsPerDefaultPixel * 2), (int)Math.Ceiling(bounds.Height / TwipsPerDefaultPixel * 2), false, 192f, 192f, false))
				{
					svg.ApplyLicenseKey("LICENSE_KEY_PLACEHOLDER");

					using (var graphics = svg.CreateGraphics(Color.Transparent))
					{
						using (var canvas = new GraphicsCanvas(graphics))
						{
							using (var svgBrush = b != null ? ((IDrawingCanvas)canvas).CreateSolidBrush(((ColorBrush)b).Color) : null)
							using (var svgPen = a != null ? ((IDrawingCanvas)canvas).CreatePen(((CanvasPen)a).Color, ((CanvasPen)a).Width) : null)
							{
								((IDrawingCanvas)canvas).Transform = new Matrix3x2(1, 0, 0, 1, -bounds.X, -bounds.Y);
								((IDrawingCanvas)canvas).DrawAndFillPath(svgPen, svgBrush, c);
							}
						}
					}

					svg.SaveAsPng(stream);

					// The stream is rewound so the image created from it is read from the start.
					stream.Position = 0;
				}

				// The PNG is placed over the original path bounds, and DrawImage applies the
				// transform and the pending link.
				using (var imageEx = ((IDrawingCanvas)this).CreateImage(new ImageInfo(stream, "image/png")))
					((IDrawingCanvas)this).DrawImage(imageEx, bounds.X, bounds.Y, bounds.Width, bounds.Height, 100);
					
				return;
			}

			// Each point becomes relative to the bounds' top-left corner and is expressed in
			// 96-DPI pixels, rounded to two decimals. For example, X 1530 with bounds.X 1500 gives
			// (1530-1500)/15 = 2.
			desiredPath = new SvgPathBuilder();
			foreach (var sourceSegment in c.Segments)
			{
				var seg = sourceSegment;
				switch (seg.Type)
				{
					case PathEx.SegmentType.MoveTo:
						desiredPath.AddMoveTo(false, (float)Math.Round((seg.Point1.X - bounds.X) / TwipsPerDefaultPixel, 2), (float)Math.Round((seg.Point1.Y - bounds.Y) / TwipsPerDefaultPixel, 2));
						break;
					case PathEx.SegmentType.LineTo:
						desiredPath.AddLineTo(false, (float)Math.Round((seg.Point1.X - bounds.X) / TwipsPerDefaultPixel, 2), (float)Math.Round((seg.Point1.Y - bounds.Y) / TwipsPerDefaultPixel, 2));
						break;
					case PathEx.SegmentType.BezierTo:
						desiredPath.AddCurveTo(false
							, (float)Math.Round((seg.Point1.X - bounds.X) / TwipsPerDefaultPixel, 2)
							, (float)Math.Round((seg.Point1.Y - bounds.Y) / TwipsPerDefaultPixel, 2)
							, (float)Math.Round((seg.Point2.X - bounds.X) / TwipsPerDefaultPixel, 2)
							, (float)Math.Round((seg.Point2.Y - bounds.Y) / TwipsPerDefaultPixel, 2)
							, (float)Math.Round((seg.Point3.X - bounds.X) / TwipsPerDefaultPixel, 2)
							, (float)Math.Round((seg.Point3.Y - bounds.Y) / TwipsPerDefaultPixel, 2)
						);
						break;
					// A figure end closes the path only when there is an open figure to close.
					case PathEx.SegmentType.FigureEnd:
						if (desiredPath.ContainsOpenFigures)
							desiredPath.AddClosePath(true);
						break;
				}
			}

			// Alternate fill mode becomes SVG evenodd; any other mode becomes nonzero.
			fillRule = c.FillMode == PathFigureFillMode.Alternate ? "evenodd" : "nonzero";

			#region Determine fill color

			var fillBrush = (ColorBrush)b;
			fillColor = "none";
			fillOpacity = "1";
			if (fillBrush != null)
			{
				// BitConverter gives "FF-80-00" for R=255, G=128, B=0, and removing the dashes
				// makes "#FF8000". Opacity is A/255 with at most two decimals, so A=128 becomes
				// "0.5".
				fillColor = "#" + BitConverter.ToString(new[] { fillBrush.Color.R, fillBrush.Color.G, fillBrush.Color.B }).Replace("-", string.Empty);
				fillOpacity = (fillBrush.Color.A / 255f).ToString("0.##", CultureInfo.InvariantCulture);
			}

			#endregion Determine fill color

			#region Determine stroke attributes

			var rdfPen = (CanvasPen)a;

			string strokeColor = "none";
			string strokeOpacity = "1";
			string strokeWidth = "1";
			string strokeLineCap = "butt";
			string strokeLineJoin = "miter";
			string strokeDashArray = "none";
			if (rdfPen != null)
			{
				strokeColor = "#" + BitConverter.ToString(new[] { rdfPen.Color.R, rdfPen.Color.G, rdfPen.Color.B }).Replace("-", string.Empty);
				strokeOpacity = (rdfPen.Color.A / 255f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
				// Pen width is converted to pixels, so 30 twips gives "2".
				strokeWidth = (rdfPen.Width / TwipsPerDefaultPixel).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
				// Dotted pens get round caps and dashed pens square caps. Other styles use the
				// pen's start cap, with butt as the fallback.
				switch (rdfPen.DashStyle)
				{
					case PenStyleEx.Dot:
						strokeLineCap = "round";
						break;
					case PenStyleEx.Dash:
					case PenStyleEx.DashDot:
					case PenStyleEx.DashDotDot:
						strokeLineCap = "square";
						break;
					default:
						strokeLineCap = a.StartCap == LineCap.Round ? "round" : a.StartCap == LineCap.Square ? "square" : "butt";
						break;
				}
				strokeLineJoin = rdfPen.LineJoin == LineJoin.Bevel ? "bevel" : rdfPen.LineJoin == LineJoin.Round ? "round" : rdfPen.LineJoin == LineJoin.MiterClipped ? "miter-clip" : "miter";

				//build dash array
				float[] dashPattern = null;
				// Built-in patterns are in units of the pen width. Custom uses the pen's own
				// DashPattern.
				switch (a.DashStyle)
				{
					case PenStyleEx.Dash:
						dashPattern = new[] { 3f, 1f };
						break;
					case PenStyleEx.DashDot:
						dashPattern = new[] { 3f, 1f, 1f, 1f };
						break;
					case PenStyleEx.DashDotDot:
						dashPattern = new[] { 3f, 1f, 1f, 1f, 1f };
						break;
					case PenStyleEx.Dot:
						dashPattern = new[] { 1f, 1f };
						break;
					case PenStyleEx.Custom:
						dashPattern = a.DashPattern;
						break;
				}
				if (dashPattern != null && dashPattern.Length > 0)
				{
					var dashPatternBuilder = new DashPatternBuilder { rdfPen = rdfPen, dashesStringBuilder = new StringBuilder() };
					// Select calls AppendDashValue once per value, and ToList forces those calls
					// to run. Each call returns the same builder, so Last() holds the complete
					// list. For a Dash pen 30 twips wide this gives 3*30/15 = 6 and 1*30/15 = 2,
					// which makes "6 2".
					strokeDashArray = dashPattern.Select(dashPatternBuilder.AppendDashValue).ToList().Last().ToString();
				}
			}

			#endregion Determine stroke attributes
			
			// The SVG viewport matches the untransformed bounds in pixels, the same units as the
			// path data.
			var vectorWidth = (bounds.Width / TwipsPerDefaultPixel).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
			var vectorHeight = (bounds.Height / TwipsPerDefaultPixel).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);

			var pathStr = "<?xml version='1.0' encoding='utf-8'?>" +
			              "<svg version='1.1' xmlns='http://www.w3.org/2000/svg' width='" + vectorWidth + "' height='" + vectorHeight + "'>" +
			              "<path d='" + desiredPath.ToPathData() + "' fill-rule='" + fillRule + "' fill='" + fillColor + "' fill-opacity='" + fillOpacity + "' shape-rendering='geometricPrecision' stroke='" + strokeColor + "' stroke-opacity='" + strokeOpacity + "' stroke-width='" + strokeWidth + "' stroke-linecap='" + strokeLineCap + "' stroke-linejoin='" + strokeLineJoin + "' stroke-dasharray='" + strokeDashArray + "' />" +
			              "</svg>";

			// Only the placement rectangle is transformed. The SVG content stays in its local
			// coordinates and is placed into the transformed box.
			ApplyTransform(ref bounds);
			_page.DrawSvg(
				bounds.X / TwipsPerInch,
				bounds.Y / TwipsPerInch,
				bounds.Width / TwipsPerInch,
				bounds.Height / TwipsPerInch,
				pathStr);
		}
		/// <summary>
		/// Only the exact Italic style maps to italic. A weight of 700 or more counts as bold, and
		/// double underline maps to single underline.
		/// </summary>
		private FontStyle GetStyle(FontInfo a)
		{
			var style = FontStyle.Regular;
			if (a.Style == GrapeCity.ActiveReports.Drawing.FontStyle.Italic)
			{
				style = FontStyle.Italic;
			}
			if ((short)a.Weight >= 700)
			{
				style |= FontStyle.Bold;
			}
			if ((a.Decoration & FontDecoration.Linethrough) != 0)
			{
				style |= FontStyle.Strikeout;
			}
			if ((a.Decoration & FontDecoration.Underline) != 0 || (a.Decoration & FontDecoration.DoubleUnderline) != 0)
			{
				style |= FontStyle.Underline;
			}
			return style;
		}

		/// <summary>
		/// Used for the text layout parameters. An alignment outside the four cases throws
		/// ArgumentException.
		/// </summary>
		private static TextAlignment TextAlignFromStringAlign(StringAlignmentEx a)
		{
			switch (a)
			{
				case StringAlignmentEx.Near:
					return TextAlignment.Left;
				case StringAlignmentEx.Far:
					return TextAlignment.Right;
				case StringAlignmentEx.Center:
					return TextAlignment.Center;
				case StringAlignmentEx.Justify:
					return TextAlignment.Justify;
				default:
					throw new ArgumentException("Unknown alignment:" + a);
			}
		}

		/// <summary>
		/// Maps line alignment for layout. An unknown value throws ArgumentException.
		/// </summary>
		private static VerticalTextAlignment StringAlignToVerticalTextAlign(StringLineAlignmentEx a)
		{
			switch (a)
			{
				case StringLineAlignmentEx.Far:
					return VerticalTextAlignment.Bottom;
				case StringLineAlignmentEx.Center:
					return VerticalTextAlignment.Middle;
				case StringLineAlignmentEx.Near:
					return VerticalTextAlignment.Top;
				default:
					throw new ArgumentException("Unknown alignment value:" + a);
			}
		}

		/// <summary>
		/// Accepts exactly four points forming an axis-aligned rectangle, in either winding. For
		/// example, (0,0),(0,5),(8,5),(8,0) passes the first test and yields (0,0,8,5).
		/// </summary>
		private static bool IsRectangle(PointF[] a, out RectangleF b)
		{
			b = RectangleF.Empty;
			if (a == null || a.Length != 4)
			{
				return false;
			}
			if (a[0].X == a[1].X && a[2].X == a[3].X && a[0].Y == a[3].Y && a[1].Y == a[2].Y)
			{
				b = new RectangleF(
					Math.Min(a[0].X, a[2].X),
					Math.Min(a[0].Y, a[1].Y),
					Math.Abs(a[0].X - a[2].X),
					Math.Abs(a[0].Y - a[1].Y));
				return true;
			}
			// This is the other winding, where the first edge runs horizontally instead of
			// vertically.
			if (a[0].X == a[3].X && a[1].X == a[2].X && a[0].Y == a[1].Y && a[2].Y == a[3].Y)
			{
				b = new RectangleF(
					Math.Min(a[0].X, a[1].X),
					Math.Min(a[0].Y, a[2].Y),
					Math.Abs(a[0].X - a[1].X),
					Math.Abs(a[0].Y - a[2].Y));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Values outside the three listed modes throw NotSupportedException.
		/// </summary>
		private TextJustify ConvertTextJustify(ActiveReports.Drawing.TextJustify a)
			=> a switch
			{
				ActiveReports.Drawing.TextJustify.Auto => TextJustify.Auto,
				ActiveReports.Drawing.TextJustify.Distribute => TextJustify.Distribute,
				ActiveReports.Drawing.TextJustify.DistributeAllLines => TextJustify.DistributeAllLines,
				_ => throw new NotSupportedException()
			};

		/// <summary>
		/// Values outside the three listed wrap modes throw NotSupportedException.
		/// </summary>
		private WrapMode ConvertWrapMode(ActiveReports.Drawing.WrapMode a)
			=> a switch
			{
				ActiveReports.Drawing.WrapMode.NoWrap => WrapMode.NoWrap,
				ActiveReports.Drawing.WrapMode.CharWrap => WrapMode.CharWrap,
				ActiveReports.Drawing.WrapMode.WordWrap => WrapMode.WordWrap,
				_ => throw new NotSupportedException()
			};

		/// <summary>
		/// Used for the page's alignment. An unknown value throws NotSupportedException.
		/// </summary>
		private static TextAlignment ConvertAlignment(StringAlignmentEx a)
			=> a switch
			{
				StringAlignmentEx.Near => TextAlignment.Left,
				StringAlignmentEx.Center => TextAlignment.Center,
				StringAlignmentEx.Far => TextAlignment.Right,
				StringAlignmentEx.Justify => TextAlignment.Justify,
				_ => throw new NotSupportedException()
			};

		private static VerticalTextAlignment ConvertLineAlignment(StringLineAlignmentEx a)
			=> a switch
			{
				StringLineAlignmentEx.Near => VerticalTextAlignment.Top,
				StringLineAlignmentEx.Center => VerticalTextAlignment.Middle,
				StringLineAlignmentEx.Far => VerticalTextAlignment.Bottom,
				_ => throw new NotSupportedException()
			};

		/// <summary>
		/// The point is copied into a one-element array because MatrixEx.TransformPoints works on
		/// arrays.
		/// </summary>
		private void ApplyTransform(ref PointF a)
		{
			var b = new[]
			{
				new PointF(a.X, a.Y)
			};
			MatrixEx.TransformPoints(_matrix, b);
			a = new PointF(b[0].X, b[0].Y);
		}
		private void ApplyTransform(PointF[] a)
		{
			var pts = Array.ConvertAll(a, d => new PointF(d.X, d.Y));
			MatrixEx.TransformPoints(_matrix, pts);
			for (var i = 0; i < a.Length; i++)
				a[i] = new PointF(pts[i].X, pts[i].Y);
		}

		/// <summary>
		/// The far corners are taken inclusively (Width-1, Height-1). The origin is the smallest
		/// transformed coordinate, and the size is the larger span of the two diagonals plus 1.
		/// With the identity matrix, (0,0,10,5) gives corners (0,0),(9,4),(9,0),(0,4), so x=0, y=0,
		/// width=9+1=10 and height=4+1=5.
		/// </summary>
		private static void ApplyTransform(Matrix3x2 a, ref RectangleF b)
		{
			var point = new[] {
				new PointF(b.X, b.Y),
				new PointF(b.X + b.Width - 1, b.Y + b.Height - 1),
				new PointF(b.X + b.Width - 1, b.Y),
				new PointF(b.X, b.Y + b.Height - 1)
			};
			MatrixEx.TransformPoints(a, point);
			var x = point[0].X;
			for (var i = 1; i < 4; i++) x = Math.Min(point[i].X, x);
			var y = point[0].Y;
			for (var i = 1; i < 4; i++) y = Math.Min(point[i].Y, y);
			var width = Math.Max(Math.Abs(point[1].X - point[0].X), Math.Abs(point[3].X - point[2].X)) + 1;
			var height = Math.Max(Math.Abs(point[1].Y - point[0].Y), Math.Abs(point[3].Y - point[2].Y)) + 1;
			b = new RectangleF(x, y, width, height);
		}
		private void ApplyTransform(ref RectangleF a)
		{
			ApplyTransform(_matrix, ref a);
		}

		/// <summary>
		/// Snapshot taken by PushState and restored by PopState.
		/// </summary>
		private struct State
		{
			public readonly Matrix3x2 Matrix;
			public readonly RectangleF Clip;

			public State(Matrix3x2 a, RectangleF b)
			{
				Matrix = a;
				Clip = b;
			}
		}

		/// <summary>
		/// Collects scaled dash lengths in one shared StringBuilder, separated by spaces.
		/// </summary>
		private sealed class DashPatternBuilder
		{
			public CanvasPen rdfPen;
			public StringBuilder dashesStringBuilder;

			internal StringBuilder AppendDashValue(float a)
			{
				if (dashesStringBuilder.Length > 0) dashesStringBuilder.Append(' ');
				// Each value is multiplied by the pen width and converted to pixels, with at most
				// two decimals.
				dashesStringBuilder.Append((a * rdfPen.Width / TwipsPerDefaultPixel).ToString("0.##", CultureInfo.InvariantCulture));
				return dashesStringBuilder;
			}
		}
	}
}
