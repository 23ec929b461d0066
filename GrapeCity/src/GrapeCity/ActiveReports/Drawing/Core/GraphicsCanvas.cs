/*
 * Adapts the IDrawingCanvas drawing interface onto a GcGraphics surface, so callers can draw
 * images, text, shapes and paths in canvas units. Brushes and pens are first created as spec
 * objects and only become native brushes and pens when something is drawn, and every coordinate
 * passes through Converter with the surface resolution on the way. Text goes through a
 * TextLayoutBuilder that builds, lays out and releases one layout per string. A stack of State
 * values saves the transform and the clip regions pushed by IntersectClip, so PushState and
 * PopState must be called in pairs. Smoothing is read and set either by reflection on a WIC
 * graphics type or through the bitmap renderer's Aliased flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.Core.Drawing.Gc.Internal;

namespace GrapeCity.ActiveReports.Drawing.Core
{
	/// <summary>
	/// Dispose only raises OnDispose; the graphics, image manager and layout builder handed to the
	/// constructors are not released by this class.
	/// </summary>
	public sealed class GraphicsCanvas : IDrawingCanvas, IDisposable
	{
		private const int TwipsPerPoint = 20;
		private readonly TextLayoutBuilder _textLayoutEngine;
		private readonly GcGraphics _graphics;
		private readonly ImageManager _imageManager;
		private readonly IFontsFactory _fontsFactory;

		/// <summary>
		/// Invoked by Dispose when it is not null, letting the owner release resources tied to this
		/// canvas.
		/// </summary>
		public Action OnDispose;

		/// <summary>
		/// Clip regions pushed by IntersectClip since the last PushState; PushState swaps in a
		/// fresh stack and PopState unwinds and restores it, so the field cannot be readonly.
		/// </summary>
		private Stack<IClipRegion> _clipRegions = new Stack<IClipRegion>();
		/// <summary>
		/// One entry per open PushState, holding the transform and clip stack to restore on the
		/// matching PopState.
		/// </summary>
		private readonly Stack<State> _states = new Stack<State>();

		/// <summary>
		/// Creates a new instance of <see cref="GraphicsCanvas"/> class.
		/// </summary>
		/// <param name="graphics">The graphics.</param>
		/// <param name="imageManager">The image manager.</param>
		/// <param name="fontsFactory">The fonts factory.</param>
		/// <param name="fontStyleEmulation">Specifies whether font style should be emulated.</param>
		[Obsolete("Please don't forget to specify word breaking")]
		public GraphicsCanvas(GcGraphics graphics, ImageManager imageManager, IFontsFactory fontsFactory, bool fontStyleEmulation = true)
		{
			_graphics = graphics;
			_imageManager = imageManager;
			// A null factory falls back to the shared instance, both for this field and for the
			// layout builder.
			_fontsFactory = fontsFactory ?? FontsFactory.Instance;
			_textLayoutEngine = new TextLayoutBuilder(graphics.Resolution, fontsFactory ?? FontsFactory.Instance, LineBreakingAlgorithm.Unicode, fontStyleEmulation ? EmulateFontStyle.Enabled : EmulateFontStyle.Disabled, true);
		}

		/// <summary>
		/// With default settings ImageManager is null, so CreateImage throws for any non-SVG image
		/// until a manager is supplied.
		/// </summary>
		public GraphicsCanvas(GcGraphics graphics, IFontsFactory fontsFactory, CanvasSettings settings = default)
		{
			_graphics = graphics;
			// Unlike the other constructor, a null factory stays null here; only the layout
			// builder gets the shared fallback, and SVG images then get no font list.
			_fontsFactory = fontsFactory;
			_imageManager = settings.ImageManager;
			_textLayoutEngine = new TextLayoutBuilder(_graphics.Resolution, fontsFactory ?? FontsFactory.Instance, settings.LineBreaking, settings.FontStyleEmulation, true);
		}

		#region IDrawingCanvas Members

		BrushEx IDrawingCanvas.CreateSolidBrush(Color color)
		{
			// DrawString casts its brush to SolidBrushSpec, so only brushes made here can be used
			// to draw text.
			return new SolidBrushSpec(color);
		}

		BrushEx IDrawingCanvas.CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend = null)
		{
			// Null when no blend is given, so the brush is built from the two end colors alone.
			List<GradientStop> stops = GetGradientStops(color1, color2, blend);
			return new LinearGradientBrushEx(point1, point2, color1, color2, stops);
		}

		BrushEx IDrawingCanvas.CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor)
		{
			// The two radii travel together as one PointF; no stops, bounds or transform are
			// supplied, unlike the public overload.
			return new RadialBrushSpec(centerPoint, new PointF(radiusX, radiusY), centerColor, surroundingColor, true, null, null, null);
		}

		BrushEx IDrawingCanvas.CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor)
		{
			return new HatchBrushSpec(foreColor, backColor, GetHatchStyle(hatchStyle));
		}

		PenEx IDrawingCanvas.CreatePen(Color color, float width)
		{
			return new ConfigurablePen {Color = color, Width = width};
		}

		PenEx IDrawingCanvas.CreatePen(Color color)
		{
			return new ConfigurablePen {Color = color, Width = 15};
		}

		ImageEx IDrawingCanvas.CreateImage(ImageInfo image)
		{
			// SVG is recognized only by an exact MIME type match and never goes through the image
			// manager, so it works even when no manager is set; fonts are passed only when the
			// factory implements IGlobalFontsProvider.
			if (image.MimeType == "image/svg+xml")
				return new SvgImageEx(image.Stream, (_fontsFactory as IGlobalFontsProvider)?.GetFonts());

			if (_imageManager == null)
				throw new InvalidOperationException("ImageManager has not been initialized.");

			// CacheImage fills the id by ref, and the returned image reads from the manager
			// through that id.
			string cacheId = null;
			_imageManager.CacheImage(image, ref cacheId);
			return new CachedImageEx(_imageManager, cacheId);
		}

		ImageEx IDrawingCanvas.CreateImage(ImageInfo image, string cacheId)
		{
			if (image.MimeType == "image/svg+xml")
				return new SvgImageEx(image.Stream, (_fontsFactory as IGlobalFontsProvider)?.GetFonts());

			if (_imageManager == null)
				throw new InvalidOperationException("ImageManager has not been initialized.");

			// Whatever value CacheImage leaves in the caller's id is the key the returned image
			// uses.
			_imageManager.CacheImage(image, ref cacheId);
			return new CachedImageEx(_imageManager, cacheId);
		}

		void IDrawingCanvas.DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100f)
		{
			// Draws smaller than 20 in either dimension, measured in canvas units before
			// conversion, are skipped entirely.
			var minVisibleSizeInTwips = 20;
			if (width < minVisibleSizeInTwips || height < minVisibleSizeInTwips)
				return;

			if (image is SvgImageEx svgDocumentEx)
			{
				GcSvgDocument svgDocument = svgDocumentEx.SvgDocument;
				if (svgDocument == null || image.Size.IsEmpty)
					return;

				// The world translation is removed first, then the target offset, scale and the
				// original offset divided by the scale are prepended, so after scaling the
				// original offset comes back intact: M31 = 100 with scaleX = 2 prepends 50, which
				// scaling turns into 100.
				var worldTransform = _graphics.Transform;
				Matrix3x2 transform = worldTransform.Translate(-worldTransform.M31, -worldTransform.M32, MatrixOrderEx.Prepend);
				// Scale maps the image's own size onto the target box, e.g. a target width of 200
				// over an image width of 100 gives 2.
				float scaleX = width / image.Size.Width;
				float scaleY = height / image.Size.Height;

				// shift & scale
				transform = transform.Translate(GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToValue(x, _graphics.Resolution), GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToValue(y, _graphics.Resolution), MatrixOrderEx.Prepend);
				transform = transform.Scale(scaleX, scaleY, MatrixOrderEx.Prepend);

				//normalize to current transform 
				transform = transform.Translate(worldTransform.M31 / scaleX, worldTransform.M32 / scaleY, MatrixOrderEx.Prepend);

				// force AA mode
				SmoothingModeEx old = ((IDrawingCanvas)this).SmoothingMode;

				_graphics.Transform = transform;
				((IDrawingCanvas)this).SmoothingMode = SmoothingModeEx.AntiAlias;
				// The SVG is drawn at the origin at its own converted size, because the transform
				// above does all positioning and scaling; opacity arrives as a percentage and is
				// divided into a 0 to 1 fraction.
				_graphics.DrawSvg(svgDocument, new RectangleF(PointF.Empty, GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToSize(image.Size, _graphics.Resolution)), opacity / 100);
				((IDrawingCanvas)this).SmoothingMode = old;
				_graphics.Transform = worldTransform;

			}
			else
			{
				// Any non-SVG image must be a CachedImageEx, otherwise the cast throws; a cached
				// entry with no image draws nothing.
				var nativeImage = ((CachedImageEx)image).Image;
				if (nativeImage == null)
					return;

				var rect = GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToRect(new RectangleF(x, y, width, height), _graphics.Resolution);
				_graphics.DrawImage(nativeImage, rect, rect, GrapeCity.Documents.Drawing.ImageAlign.StretchImage, opacity / 100f);
			}
		}

		void IDrawingCanvas.DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format)
		{
			// The brush must be a SolidBrushSpec; only its color is used for the text.
			var tl = _textLayoutEngine.BuildTextLayout(font, format, value, layoutRectangle.Size, ((SolidBrushSpec)brush).Color);
			// Shrink to fit lowers the font size in steps of 0.5 until every non-trailing
			// character fits in the lines that lie fully inside the box, rebuilding and releasing
			// a layout each step; e.g. 10pt text that fits at 9pt is tried at 9.5, then 9.
			if (format.ShrinkToFit && !format.IsVertical)
			{
				tl.PerformLayout(true);
				var fSize = font.Size;

				// Trailing whitespace is left out of the count, and whitespace-only text gives
				// zero, which skips the loop.
				var forDelete = value.TrimEnd().Length;

				// Only lines whose bottom edge is within MaxHeight count as visible; the size
				// never drops below 2, so text that still does not fit at 2 is drawn at that size,
				// e.g. 3 then 2.5 then 2.
				while (forDelete > 0 && fSize > 2 && TextMetricsProvider.GetFittedChars(tl, tl.Lines.TakeWhile(l => l.Position + l.Height <= tl.MaxHeight).Count()) < forDelete)
				{
					fSize -= 0.5F;
					_textLayoutEngine.Release(tl);
					tl = _textLayoutEngine.BuildTextLayout(new FontInfo(font.Family, fSize, font.Style, font.Weight, font.Decoration), format, value, layoutRectangle.Size, ((SolidBrushSpec)brush).Color);
					tl.PerformLayout(true);
				}
			}
			else
			{
				tl.PerformLayout(true);
			}

			// Centered or far alignment is dropped when content overflows along the flow direction
			// (height for top-to-bottom, width for right-to-left), so overflowing text starts at
			// the near edge of the box.
			if (tl.ParagraphAlignment != GrapeCity.Documents.Text.ParagraphAlignment.Near
			    && (tl.FlowDirection == GrapeCity.Documents.Text.FlowDirection.TopToBottom && !tl.ContentHeightFitsInBounds
			        || tl.FlowDirection == GrapeCity.Documents.Text.FlowDirection.RightToLeft && !tl.ContentWidthFitsInBounds))
			{
				tl.ParagraphAlignment = GrapeCity.Documents.Text.ParagraphAlignment.Near;
				tl.PerformLayout(false);
			}

			// Overflow of 0.1 or less is ignored, e.g. MaxWidth 100 with ContentWidth 100.05 does
			// not trigger clipping; this is decided before the last-line overflow tweak below
			// changes the layout.
			const float diff = 0.1f;
			bool readjustLayout = !tl.ContentWidthFitsInBounds && Math.Abs(tl.MaxWidth.Value - tl.ContentWidth) > diff || !tl.ContentHeightFitsInBounds && Math.Abs(tl.MaxHeight.Value - tl.ContentHeight) > diff;
			// Horizontal text that is too tall is laid out again with a last-line overflow factor
			// of 0.75.
			if (!format.IsVertical && !tl.ContentHeightFitsInBounds)
			{
				tl.MaxLastLineOverflowFactor = 0.75f;
				tl.PerformLayout(false);
			}

			// The clip is placed inside its own PushState so the PopState after drawing removes
			// and disposes it, leaving the caller's clips as they were.
			if (readjustLayout)
			{
				((IDrawingCanvas)this).PushState();
				((IDrawingCanvas)this).IntersectClip(layoutRectangle);
			}

			// The layout is drawn from the box's top-left corner after converting it to device
			// units.
			_graphics.DrawTextLayout(tl, GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToPoint(new PointF(layoutRectangle.X, layoutRectangle.Y), _graphics.Resolution));
			if (readjustLayout)
			{
				((IDrawingCanvas)this).PopState();
			}

			// Every layout built here, including those discarded in the shrink loop, is released
			// back to the builder.
			_textLayoutEngine.Release(tl);
		}

		/// <summary>
		/// Only stored; nothing in this class reads it when drawing.
		/// </summary>
		TextRenderingHintEx IDrawingCanvas.TextRenderingHint { get; set; }

		void IDrawingCanvas.DrawLine(PenEx pen, PointF from, PointF to)
		{
			_graphics.DrawLine(GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToPoint(from, _graphics.Resolution), GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToPoint(to, _graphics.Resolution), MapPen(pen));
		}

		void IDrawingCanvas.DrawRectangle(PenEx pen, RectangleF rect)
		{
			// Inset pens shrink the box by half the pen width on each side so the centered stroke
			// stays inside it: width 10 turns a 100 by 50 box at 0,0 into 90 by 40 at 5,5.
			var halfWidth = pen.Width / 2;
			if (pen.Alignment == PenAlignment.Inset)
				rect.Inflate(new SizeF(-halfWidth, -halfWidth));

			_graphics.DrawRectangle(GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToRect(rect, _graphics.Resolution), MapPen(pen));
		}

		void IDrawingCanvas.FillRectangle(BrushEx brush, RectangleF rect)
		{
			// The brush receives the canvas-unit rectangle so gradients can be sized to the filled
			// area.
			_graphics.FillRectangle(GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToRect(rect, _graphics.Resolution), ((BrushSpec)brush).MapBrush(rect));
		}

		void IDrawingCanvas.DrawEllipse(PenEx pen, RectangleF rect)
		{
			// Same inset adjustment as DrawRectangle.
			var halfWidth = pen.Width / 2;
			if (pen.Alignment == PenAlignment.Inset)
				rect.Inflate(new SizeF(-halfWidth, -halfWidth));

			_graphics.DrawEllipse(GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToRect(rect, _graphics.Resolution), MapPen(pen));
		}

		void IDrawingCanvas.FillEllipse(BrushEx brush, RectangleF rect)
		{
			_graphics.FillEllipse(GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToRect(rect, _graphics.Resolution), ((BrushSpec)brush).MapBrush(rect));
		}

		void IDrawingCanvas.DrawPolygon(PenEx pen, PointF[] polygon)
		{
			// Polygons with fewer than two points draw nothing.
			if (polygon.Length < 2)
				return;

			var gcPen = MapPen(pen);
			IClipRegion clipRegion = null;
			// Inset strokes are drawn at twice the width and clipped to the polygon's interior, so
			// only the inner half shows: a width of 4 becomes 8, of which 4 stays visible inside.
			if (pen.Alignment == PenAlignment.Inset)
			{
				gcPen.Width = gcPen.Width * 2;
				var path = _graphics.CreatePath();
				path.BeginFigure(GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToPoint(polygon[0], _graphics.Resolution));
				for (int i = 1; i < polygon.Length; i++)
				{
					path.AddLine(GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToPoint(polygon[i], _graphics.Resolution));
				}
				path.Close();
				// This clip goes straight to the graphics, not to the clip stack, and is popped
				// right after drawing.
				_graphics.PushClip(clipRegion = _graphics.CreateClipRegion((IPath)path));
			}

			_graphics.DrawPolygon(polygon.Select(p => GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToPoint(p, _graphics.Resolution)).ToArray(), gcPen);
			if (pen.Alignment == PenAlignment.Inset)
			{
				_graphics.PopClip(clipRegion);
			}
		}

		void IDrawingCanvas.FillPolygon(BrushEx brush, PointF[] polygon)
		{
			if (polygon.Length < 2)
				return;

			// Bounds are computed only for brushes that need them; solid and hatch brushes get an
			// empty rectangle.
			RectangleF rectangle = brush is SolidBrushSpec || brush is HatchBrushSpec ? RectangleF.Empty : GetBounds(polygon); // Pass rect only where it's required

			_graphics.FillPolygon(polygon.Select(p => GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToPoint(p, _graphics.Resolution)).ToArray(), ((BrushSpec)brush).MapBrush(rectangle));
		}

		/// <summary>
		/// Returns the axis-aligned bounding box of at least one point, e.g. (1,5) and (4,2) give x
		/// 1, y 2, width 3, height 3.
		/// </summary>
		private static RectangleF GetBounds(PointF[] polygon)
		{
			var polygonFirstPoint = polygon[0];
			float minX = polygonFirstPoint.X;
			float maxX = polygonFirstPoint.X;
			float minY = polygonFirstPoint.Y;
			float maxY = polygonFirstPoint.Y;

			foreach (var polygonPoint in polygon)
			{
				float x = polygonPoint.X;
				float y = polygonPoint.Y;

				if (maxX < x)
					maxX = x;

				if (minX > x)
					minX = x;

				if (maxY < y)
					maxY = y;

				if (minY > y)
					minY = y;
			}
			return new RectangleF(minX, minY, maxX - minX, maxY - minY);
		}

		void IDrawingCanvas.DrawLines(PenEx pen, PointF[] polyLine)
		{
			// Polylines with fewer than two points draw nothing.
			if (polyLine.Length < 2)
				return;

			_graphics.DrawLines(polyLine.Select(p => GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToPoint(p, _graphics.Resolution)).ToArray(), MapPen(pen));
		}

		void IDrawingCanvas.DrawAndFillPath(PenEx pen, BrushEx brush, PathEx pathEx)
		{
			// Empty paths are skipped; the built path is disposed when the method returns.
			if (pathEx.IsEmpty)
				return;

			using IPath path = BuildPath(pathEx);

			if (brush != null)
			{
				RectangleF bounds = brush is SolidBrushSpec || brush is HatchBrushSpec ? RectangleF.Empty : pathEx.GetBounds(); // Pass bounds only where it's required

				// A radial brush transform has its offsets divided by the bounds size, turning
				// absolute offsets into fractions of the filled area, e.g. M31 = 20 over a width
				// of 200 becomes 0.1.
				Matrix3x2? brushTransform = (brush as RadialBrushSpec)?.BrushTransform;

				if (brushTransform != null && brush is RadialBrushSpec)
					brushTransform = new Matrix3x2(brushTransform.Value.M11, brushTransform.Value.M12, brushTransform.Value.M21, brushTransform.Value.M22, brushTransform.Value.M31 / bounds.Width, brushTransform.Value.M32 / bounds.Height);

				_graphics.FillPath(path, ((BrushSpec)brush).MapBrush(bounds), default, brushTransform);
			}

			if (pen != null)
			{
				GrapeCity.Documents.Drawing.Pen p = MapPen(pen);
				IClipRegion clipRegion = null;
				// Same doubled-width, clip-to-interior approach as DrawPolygon, using the path
				// itself as the clip.
				if (pen.Alignment == PenAlignment.Inset)
				{
					p.Width = p.Width * 2;
					_graphics.PushClip(clipRegion = _graphics.CreateClipRegion(path));
				}
				_graphics.DrawPath(path, p);
				if (pen.Alignment == PenAlignment.Inset)
				{
					_graphics.PopClip(clipRegion);
				}
			}
		}

		private PointF toObjectBoundingBox(float x0, float y0, float w, float h, float u_x0, float u_y0, float u_x1, float u_y1)
		{
			float d = 2F / (w / h + h / w);
			float ui_cx = (u_x1 + u_x0) / 2;
			float ui_cy = (u_y1 + u_y0) / 2;
			float ui_s = (ui_cx - u_x0) / d;
			float ui_t = (ui_cy - u_y0) / d;
			float xl = ui_cx - ui_t;
			float yl = ui_cy - ui_s;
			float xr = ui_cx + ui_t;
			float yr = ui_cy + ui_s;

			float sw = (xr - x0) / w;
			float sh = (yr - y0) / h;

			return new PointF(sw, sh);
		}

		/// <summary>
		/// Explicit stops are converted one for one into native gradient stops, keeping their
		/// colors and offsets.
		/// </summary>
		public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops)
		{
			return new LinearGradientBrushEx(point1, point2, color1, color2, stops.Select(s => new GradientStop(s.Color, s.Offset)).ToList());
		}

		public BrushEx CreateRadialGradientBrush(PointF centerPoint, PointF focusPoint, PointF centerRadius, Color centerColor, Color surroundingColor, IEnumerable<GradientStopColor> stops,
			RectangleF? brushBounds, Matrix3x2? brushTransform)
		{
			// Bounds and transform are kept on the spec; DrawAndFillPath later rescales the
			// transform offsets against the path bounds.
			return new RadialBrushSpec(focusPoint, centerRadius, centerColor, surroundingColor, false, stops.Select(s => new GradientStop(s.Color, s.Offset)).ToList(), brushBounds, brushTransform);
		}

		#endregion

		#region Misc methods

		private IPath BuildPath(PathEx pathEx)
		{
			return PathExConverter.ToGcPath(ref pathEx, _graphics);
		}

		#endregion

		#region Mapping

		/// <summary>
		/// Each blend factor mixes the two colors per channel, 0 giving color1 and 1 giving color2:
		/// factor 0.25 between R 0 and R 200 gives 50; the cast to byte drops the fraction, and one
		/// stop is made per position.
		/// </summary>
		private static List<GradientStop> GetGradientStops(Color color1, Color color2, BlendEx blend)
		{
			if (blend == null)
				return null;

			var stops = new List<GradientStop>();
			for (int i = 0; i < blend.Positions.Length; i++)
			{
				float factor = blend.Factors[i];
				Color c = Color.FromArgb(
					(Byte)(color2.A * factor + color1.A * (1 - factor)),
					(Byte)(color2.R * factor + color1.R * (1 - factor)),
					(Byte)(color2.G * factor + color1.G * (1 - factor)),
					(Byte)(color2.B * factor + color1.B * (1 - factor)));
				stops.Add(new GradientStop(c, blend.Positions[i]));
			}

			return stops;
		}

		/// <summary>
		/// Each known hatch style maps to the native style of the same name; any other value
		/// becomes DarkUpwardDiagonal.
		/// </summary>
		private static HatchStyle GetHatchStyle(HatchStyleEx style)
		{
			switch (style)
			{
				case HatchStyleEx.Horizontal:
					return HatchStyle.Horizontal;
				case HatchStyleEx.Vertical:
					return HatchStyle.Vertical;
				case HatchStyleEx.ForwardDiagonal:
					return HatchStyle.ForwardDiagonal;
				case HatchStyleEx.BackwardDiagonal:
					return HatchStyle.BackwardDiagonal;
				case HatchStyleEx.Cross:
					return HatchStyle.Cross;
				case HatchStyleEx.DiagonalCross:
					return HatchStyle.DiagonalCross;
				case HatchStyleEx.Percent05:
					return HatchStyle.Percent05;
				case HatchStyleEx.Percent10:
					return HatchStyle.Percent10;
				case HatchStyleEx.Percent20:
					return HatchStyle.Percent20;
				case HatchStyleEx.Percent25:
					return HatchStyle.Percent25;
				case HatchStyleEx.Percent30:
					return HatchStyle.Percent30;
				case HatchStyleEx.Percent40:
					return HatchStyle.Percent40;
				case HatchStyleEx.Percent50:
					return HatchStyle.Percent50;
				case HatchStyleEx.Percent60:
					return HatchStyle.Percent60;
				case HatchStyleEx.Percent70:
					return HatchStyle.Percent70;
				case HatchStyleEx.Percent75:
					return HatchStyle.Percent75;
				case HatchStyleEx.Percent80:
					return HatchStyle.Percent80;
				case HatchStyleEx.Percent90:
					return HatchStyle.Percent90;
				case HatchStyleEx.LightDownwardDiagonal:
					return HatchStyle.LightDownwardDiagonal;
				case HatchStyleEx.LightUpwardDiagonal:
					return HatchStyle.LightUpwardDiagonal;
				case HatchStyleEx.DarkDownwardDiagonal:
					return HatchStyle.DarkDownwardDiagonal;
				case HatchStyleEx.DarkUpwardDiagonal:
					return HatchStyle.DarkUpwardDiagonal;
				case HatchStyleEx.WideDownwardDiagonal:
					return HatchStyle.WideDownwardDiagonal;
				case HatchStyleEx.WideUpwardDiagonal:
					return HatchStyle.WideUpwardDiagonal;
				case HatchStyleEx.LightVertical:
					return HatchStyle.LightVertical;
				case HatchStyleEx.LightHorizontal:
					return HatchStyle.LightHorizontal;
				case HatchStyleEx.NarrowVertical:
					return HatchStyle.NarrowVertical;
				case HatchStyleEx.NarrowHorizontal:
					return HatchStyle.NarrowHorizontal;
				case HatchStyleEx.DarkVertical:
					return HatchStyle.DarkVertical;
				case HatchStyleEx.DarkHorizontal:
					return HatchStyle.DarkHorizontal;
				case HatchStyleEx.DashedDownwardDiagonal:
					return HatchStyle.DashedDownwardDiagonal;
				case HatchStyleEx.DashedUpwardDiagonal:
					return HatchStyle.DashedUpwardDiagonal;
				case HatchStyleEx.DashedHorizontal:
					return HatchStyle.DashedHorizontal;
				case HatchStyleEx.DashedVertical:
					return HatchStyle.DashedVertical;
				case HatchStyleEx.SmallConfetti:
					return HatchStyle.SmallConfetti;
				case HatchStyleEx.LargeConfetti:
					return HatchStyle.LargeConfetti;
				case HatchStyleEx.ZigZag:
					return HatchStyle.ZigZag;
				case HatchStyleEx.Wave:
					return HatchStyle.Wave;
				case HatchStyleEx.DiagonalBrick:
					return HatchStyle.DiagonalBrick;
				case HatchStyleEx.HorizontalBrick:
					return HatchStyle.HorizontalBrick;
				case HatchStyleEx.Weave:
					return HatchStyle.Weave;
				case HatchStyleEx.Plaid:
					return HatchStyle.Plaid;
				case HatchStyleEx.Divot:
					return HatchStyle.Divot;
				case HatchStyleEx.DottedGrid:
					return HatchStyle.DottedGrid;
				case HatchStyleEx.DottedDiamond:
					return HatchStyle.DottedDiamond;
				case HatchStyleEx.Shingle:
					return HatchStyle.Shingle;
				case HatchStyleEx.Trellis:
					return HatchStyle.Trellis;
				case HatchStyleEx.Sphere:
					return HatchStyle.Sphere;
				case HatchStyleEx.SmallGrid:
					return HatchStyle.SmallGrid;
				case HatchStyleEx.SmallCheckerBoard:
					return HatchStyle.SmallCheckerBoard;
				case HatchStyleEx.LargeCheckerBoard:
					return HatchStyle.LargeCheckerBoard;
				case HatchStyleEx.OutlinedDiamond:
					return HatchStyle.OutlinedDiamond;
				case HatchStyleEx.SolidDiamond:
					return HatchStyle.SolidDiamond;
				default:
					return HatchStyle.DarkUpwardDiagonal;
			}
		}

		/// <summary>
		/// Converts pen width to device units and copies dash style by numeric cast; the line cap
		/// comes from the dash style (round for dots, flat for dashes) and only otherwise from
		/// StartCap.
		/// </summary>
		private GrapeCity.Documents.Drawing.Pen MapPen(PenEx pen)
		{
			var width = pen.Width;
			var result = new GrapeCity.Documents.Drawing.Pen(pen.Color, GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToValue(width, _graphics.Resolution))
			{
				DashStyle = (GrapeCity.Documents.Drawing.DashStyle)pen.DashStyle,
				DashPattern = pen.DashPattern,
				LineJoin = GetPenLineJoin(pen.LineJoin),
			};
			switch (result.DashStyle)
			{
				case DashStyle.Dot:
					result.LineCap = PenLineCap.Round;
					break;
				case DashStyle.Dash:
				case DashStyle.DashDot:
				case DashStyle.DashDotDot:
					result.LineCap = PenLineCap.Flat;
					break;
				default:
					result.LineCap = GetPenLineCap(pen.StartCap);
					break;
			}

			return result;
		}

		/// <summary>
		/// Only Square and Round are kept; every other cap becomes Flat.
		/// </summary>
		private static PenLineCap GetPenLineCap(LineCap lineCap)
		{
			switch (lineCap)
			{
				case LineCap.Square:
					return PenLineCap.Square;
				case LineCap.Round:
					return PenLineCap.Round;
				default:
					return PenLineCap.Flat;
			}
		}

		/// <summary>
		/// Only Bevel and Round are kept; every other join becomes Miter.
		/// </summary>
		private static PenLineJoin GetPenLineJoin(LineJoin lineJoin)
		{
			switch (lineJoin)
			{
				case LineJoin.Bevel:
					return PenLineJoin.Bevel;
				case LineJoin.Round:
					return PenLineJoin.Round;
				default: // miter
					return PenLineJoin.Miter;
			}
		}

		#endregion

		#region IDisposable implementation

		public void Dispose()
		{
			this.OnDispose?.Invoke();
		}
		#endregion

		#region State stack

		/// <summary>
		/// Provides a light state storage.
		/// </summary>
		private struct State
		{
			/// <summary>
			/// The world transform.
			/// </summary>
			public readonly Matrix3x2 Transform;
			/// <summary>
			/// The clipping regions.
			/// </summary>
			public readonly Stack<IClipRegion> ClipRegions;

			/// <summary>
			/// Initializes a new instance of the <see cref="State"/> structure.
			/// </summary>
			/// <param name="matrix">The world transform.</param>
			/// <param name="clipRegions">The clipping regions.</param>
			public State(Matrix3x2 matrix, Stack<IClipRegion> clipRegions)
			{
				Transform = matrix;
				ClipRegions = clipRegions;
			}
		}
		/// <summary>
		/// Each call adds a clip on top of those already active and records it in the current
		/// frame; it is undone only by PopState, so callers wrap it in PushState and PopState.
		/// </summary>
		void IDrawingCanvas.IntersectClip(RectangleF rect)
		{
			var clipRegion = _graphics.CreateClipRegion(GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToRect(rect, _graphics.Resolution));
			_clipRegions.Push(clipRegion);
			_graphics.PushClip(clipRegion);
		}

		void IDrawingCanvas.IntersectClip(PathEx pathEx)
		{
			// The path is needed only to build the region and is disposed once the region exists;
			// the region stays until PopState.
			var path = BuildPath(pathEx);
			var clipRegion = _graphics.CreateClipRegion(path);
			_clipRegions.Push(clipRegion);
			_graphics.PushClip(clipRegion);
			path.Dispose();
		}

		/// <summary>
		/// Only the translation part is converted between canvas and device units; the linear part
		/// is passed through as is, so setting then reading a value returns the same matrix.
		/// </summary>
		Matrix3x2 IDrawingCanvas.Transform
		{
			get
			{
				var transform = _graphics.Transform;
				var offsetX = GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.FromValue(transform.M31, _graphics.Resolution);
				var offsetY = GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.FromValue(transform.M32, _graphics.Resolution);
				return new Matrix3x2(transform.M11, transform.M12, transform.M21, transform.M22, offsetX, offsetY);
			}
			set
			{
				var offsetX = GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToValue(value.M31, _graphics.Resolution);
				var offsetY = GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToValue(value.M32, _graphics.Resolution);
				_graphics.Transform = new Matrix3x2(value.M11, value.M12, value.M21, value.M22, offsetX, offsetY);
			}
		}

		/// <summary>
		/// The WIC path is tried first and any exception there falls through to the bitmap check;
		/// for bitmap graphics Aliased means None, otherwise AntiAlias, and any other graphics
		/// reports Default.
		/// </summary>
		private SmoothingModeEx GetEffectiveSmoothingMode()
		{
			try
			{
				if (this.GetWicSmoothingMode(out var smoothingMode))
					return smoothingMode;
			}
			catch (Exception)
			{
			}

			var gcBitmapGraphics = _graphics as GcBitmapGraphics;
			if (gcBitmapGraphics != null)
				// It is possible to utilize Graphic.SmoothingMode here, 
				// but it will not provide info if it's necessary to use AA mode for specific image sizes. 
				if (_graphics is GcBitmapGraphics)
				{
					if (gcBitmapGraphics.Renderer.Aliased)
						return SmoothingModeEx.None;

					return SmoothingModeEx.AntiAlias;
				}

			return SmoothingModeEx.Default;
		}

		/// <summary>
		/// Mirrors the getter: WIC first, else None sets Aliased and any other mode clears it;
		/// other graphics types ignore the setting.
		/// </summary>
		private void SetEffectiveSmoothingMode(SmoothingModeEx smoothingMode)
		{
			try
			{
				if (this.SetWicSmoothingMode(smoothingMode))
					return;
			}
			catch (Exception)
			{
			}

			var bitmap = _graphics as GcBitmapGraphics;
			if (bitmap != null)
				if (_graphics is GcBitmapGraphics)
					bitmap.Renderer.Aliased = smoothingMode == SmoothingModeEx.None;
		}

		/// <summary>
		/// Pushes the current graphics state on the stack and clears state for drawing a new frame.
		/// </summary>
		void IDrawingCanvas.PushState()
		{
			// The clips already pushed stay active on the graphics; only their bookkeeping moves
			// into the saved state, and new IntersectClip calls go to a fresh stack.
			_states.Push(new State(_graphics.Transform, _clipRegions));
			_clipRegions = new Stack<IClipRegion>();
		}

		/// <summary>
		/// Restores the state for the previous frame.
		/// </summary>
		void IDrawingCanvas.PopState()
		{
			// Pop throws InvalidOperationException when there was no matching PushState.
			var state = _states.Pop();
			_graphics.Transform = state.Transform;

			// Every clip added since the matching PushState is popped from the graphics and
			// disposed, newest first, before the saved stack is restored.
			while (_clipRegions.Count > 0)
			{
				var removedRegion = _clipRegions.Pop();
				_graphics.PopClip(removedRegion);
				removedRegion?.Dispose();
			}
			_clipRegions = state.ClipRegions;
		}

		#endregion

		#region ISmoothing Members

		SmoothingModeEx IDrawingCanvas.SmoothingMode
		{
			get => this.GetEffectiveSmoothingMode();
			set => this.SetEffectiveSmoothingMode(value);
		}

		#endregion

		/// <summary>
		/// The WIC graphics type is found by its full name and reached through reflection, so the
		/// library need not be referenced; an antialias mode of 0 reads as AntiAlias and anything
		/// else as None.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool GetWicSmoothingMode(out SmoothingModeEx smoothingMode)
		{
			if (_graphics?.GetType()?.FullName == "GrapeCity.Documents.Imaging.Windows.GcWicBitmapGraphics")
			{
				var renderTarget = _graphics.GetType().GetProperty("RenderTarget").GetValue(_graphics);
				var antialiasMode = renderTarget.GetType().GetMethod("GetAntialiasMode").Invoke(renderTarget, new object[0]);
				smoothingMode = Convert.ToInt32(antialiasMode) == 0 ? SmoothingModeEx.AntiAlias : SmoothingModeEx.None;

				return true;
			}

			smoothingMode = SmoothingModeEx.Default;
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool SetWicSmoothingMode(SmoothingModeEx smoothingMode)
		{
			if (_graphics?.GetType()?.FullName == "GrapeCity.Documents.Imaging.Windows.GcWicBitmapGraphics")
			{
				var renderTarget = _graphics.GetType().GetProperty("RenderTarget").GetValue(_graphics);
				var antialiasMethod = renderTarget.GetType().GetMethod("SetAntialiasMode");

				// None selects the second declared value of the antialias enum and every other
				// mode the first.
				var values = Enum.GetValues(antialiasMethod.GetParameters()[0].ParameterType);
				antialiasMethod.Invoke(renderTarget, new object[] { values.GetValue(smoothingMode == SmoothingModeEx.None ? 1 : 0) });

				return true;
			}

			return false;
		}

		/// <summary>
		/// Options for the second constructor; a default instance has no image manager.
		/// </summary>
		public struct CanvasSettings
		{
			public ImageManager ImageManager;
			public LineBreakingAlgorithm LineBreaking;
			public EmulateFontStyle FontStyleEmulation;
		}
	}
}
