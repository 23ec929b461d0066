/*
 * Adapts a System.Drawing.Graphics to the GcGraphics drawing surface. Each Internal* override
 * converts the library's pens, brushes, paths and images into GDI+ objects, draws them on the
 * wrapped Graphics, and disposes those temporaries. The constructor detects printer devices on
 * Windows, which switches text to path drawing and a fixed resolution; on other platforms it folds
 * the page unit into a pixel scale transform. Non-solid brushes are rendered into a bitmap and
 * replayed as a texture brush. Clip regions are stored with the transform that was active when
 * each was set, so removing one rebuilds the clip from the initial state by replaying the rest.
 */
using System;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using DrawingSize = System.Drawing.Size;
using Brush = GrapeCity.Documents.Drawing.Brush;
using SolidBrush = System.Drawing.SolidBrush;
using FillMode = GrapeCity.Documents.Drawing.FillMode;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi
{
	public sealed class GcGdiGraphics : GcGraphics
	{
		private readonly System.Drawing.Graphics _graphics;
		private ITextLayoutRenderer _textRenderer;
		/// <summary>
		/// Set only for printer devices, and then Resolution reports this value instead of the
		/// Graphics DpiX.
		/// </summary>
		private readonly float? _printerResolution;
		/// <summary>
		/// Clip and transform captured at construction, before any page-unit scaling.
		/// InternalRemoveClip restores them as the baseline for rebuilding the clip.
		/// </summary>
		private readonly Region _initialClip;
		private readonly RectangleF _initialClipBounds;
		private readonly Matrix _initialTransform;
		/// <summary>
		/// Each active clip region mapped to the Transform in effect when it was set, so it can be
		/// reapplied in the same coordinate space later.
		/// </summary>
		private readonly Dictionary<IClipRegion, System.Numerics.Matrix3x2> _clipRegions = new();

		/// <summary>
		/// Index and result codes for GetDeviceCaps; IsPrinterImpl tests only the printer and
		/// character-stream codes.
		/// </summary>
		private const int TECHNOLOGY = 2;
		private const int DT_RASDISPLAY = 1;
		private const int DT_RASPRINTER = 2;
		private const int DT_RASCAMERA = 3;
		private const int DT_CHARSTREAM = 4;
		private const int DT_METAFILE = 5;
		private const int DT_DISPFILE = 6;

		[DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		public GcGdiGraphics(System.Drawing.Graphics graphics)
		{
			_graphics = graphics ?? throw new ArgumentNullException(nameof(graphics));

			var isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
			// Device detection needs gdi32, so non-Windows platforms are never treated as
			// printers.
			var isPrinter = isWindows && IsPrinter(graphics);

			_printerResolution = isPrinter ? 100 : null;
			_initialTransform = _graphics.Transform;
			_initialClip = _graphics.Clip;
			_initialClipBounds = _initialClip.GetBounds(graphics);

			// Printers get text drawn as paths rather than through the bitmap text renderers.
			DrawTextAsPath = isPrinter;

			// On Windows the page unit and scale are left as the caller set them.
			if (isWindows)
				return;

			// Converts the page unit into pixels per unit, for example PageUnit Point with
			// PageScale 1 at 96 DpiX gives 96 / 72 = 1.333. Pixel and any unit not listed keep
			// PageScale as it is.
			var scale = graphics.PageScale;

			switch (graphics.PageUnit)
			{
				case GraphicsUnit.Inch:
					scale *= graphics.DpiX;
					break;
				case GraphicsUnit.Point:
					scale = scale * graphics.DpiX / 72;
					break;
				case GraphicsUnit.Millimeter:
					scale = scale * graphics.DpiX / 25.4F;
					break;
				case GraphicsUnit.Document:
					scale = scale * graphics.DpiX / 300;
					break;
			}
			
			// The unit is reset to pixels and the same factor goes into the world transform, so
			// coordinates given in the old unit still land in the same place.
			graphics.PageScale = 1;
			graphics.PageUnit = GraphicsUnit.Pixel;
			graphics.ScaleTransform(scale, scale);
		}

		/// <summary>
		/// Cheap culling test against the clip captured at construction; it answers true whenever
		/// it cannot decide.
		/// </summary>
		internal bool IsVisible(RectangleF bounds)
		{
			// An empty initial clip is treated as no clip at all, so everything counts as visible.
			if (_initialClipBounds.IsEmpty)
				return true;

			if (bounds.IsEmpty)
				return false;

			// Once the transform differs from the initial one, bounds and clip are no longer in
			// the same space, so no rejection is attempted.
			if (!_initialTransform.Equals(_graphics.Transform))
				return true;

			return !RectangleF.Intersect(_initialClipBounds, bounds).IsEmpty;
		}

		protected override void InternalDrawTextLayout(TextLayout layout, PointF location)
		{
			// Created lazily on first use: a BitmapTextRenderer off Windows, a
			// DirectBitmapTextRenderer on Windows. InternalDrawTextLineAsPath also reads whether
			// it exists yet.
			if (_textRenderer == null)
				_textRenderer = Environment.OSVersion.Platform != PlatformID.Win32NT ? new BitmapTextRenderer() : new DirectBitmapTextRenderer();

			_textRenderer.Render(layout, _graphics, location);
		}

		protected override void InternalFillPolygon(PointF[] points, Brush brush, FillMode fillMode, RectangleF? brushBounds, System.Numerics.Matrix3x2? brushTransform)
		{
			// Grows a zero-size rectangle at the first point into the bounding box of all points,
			// which sizes the brush bitmap. For (0,0), (10,4), (3,-2) this gives left 0, top -2,
			// right 10, bottom 4. The array needs at least one point.
			var bnds = new RectangleF(points[0], SizeF.Empty);
			for (int i = 1; i < points.Length; i++)
			{
				var pt = points[i];
				bnds = RectangleF.FromLTRB(Math.Min(bnds.Left, pt.X), Math.Min(bnds.Top, pt.Y), Math.Max(bnds.Right, pt.X), Math.Max(bnds.Bottom, pt.Y));
			}
			using (var bgrush = CreateBrush(brush, bnds, brushBounds, brushTransform))
			{
				// Only Winding maps to GDI+ Winding; every other fill mode becomes Alternate.
				_graphics.FillPolygon(bgrush, points, fillMode == FillMode.Winding ? System.Drawing.Drawing2D.FillMode.Winding : System.Drawing.Drawing2D.FillMode.Alternate);
			}
		}

		protected override void InternalFillPolygon(PointF[] points, Color color, FillMode fillMode)
		{
			using (var brush = new SolidBrush(color))
			{
				_graphics.FillPolygon(brush, points, fillMode == FillMode.Winding ? System.Drawing.Drawing2D.FillMode.Winding : System.Drawing.Drawing2D.FillMode.Alternate);
			}
		}


		protected override void InternalFillRectangle(RectangleF bounds, Brush brush, RectangleF? brushBounds, System.Numerics.Matrix3x2? brushTransform)
		{
			using (var bgrush = CreateBrush(brush, bounds, brushBounds, brushTransform))
			{
				_graphics.FillRectangle(bgrush, bounds);
			}
		}

		protected override void InternalFillRectangle(RectangleF bounds, Color color)
		{
			using (var brush = new SolidBrush(color))
			{
				_graphics.FillRectangle(brush, bounds);
			}
		}

		protected override void InternalFillEllipse(RectangleF bounds, Brush brush, RectangleF? brushBounds, System.Numerics.Matrix3x2? brushTransform)
		{
			using (var bgrush = CreateBrush(brush, bounds, brushBounds, brushTransform))
			{
				_graphics.FillEllipse(bgrush, bounds);
			}
		}
		protected override void InternalFillEllipse(RectangleF bounds, Color color)
		{
			using (var brush = new SolidBrush(color))
			{
				_graphics.FillEllipse(brush, bounds);
			}
		}

		protected override void InternalFillRoundRect(RectangleF bounds, float radiusX, float radiusY, Brush brush, RectangleF? brushBounds, System.Numerics.Matrix3x2? brushTransform)
		{
			using (var path = CreateRoundPath(bounds, radiusX, radiusY))
			using (var bgrush = CreateBrush(brush, bounds, brushBounds, brushTransform))
			{
				_graphics.FillPath(bgrush, path);
			}
		}

		protected override void InternalFillRoundRect(RectangleF bounds, float radiusX, float radiusY, Color color)
		{
			using (var path = CreateRoundPath(bounds, radiusX, radiusY))
			using (var brush = new SolidBrush(color))
			{
				_graphics.FillPath(brush, path);
			}
		}

		protected override void InternalFillPath(GrapeCity.Documents.Drawing.IPath path, Brush brush, RectangleF? brushBounds, System.Numerics.Matrix3x2? brushTransform)
		{
			// A solid brush gets empty bounds because CreateBrush returns early for a visible
			// solid brush, and for an invisible one the empty bounds yield a transparent brush.
			using (var gpath = CreatePath(path))
			using (var bgrush = CreateBrush(brush, brush is GrapeCity.Documents.Drawing.SolidBrush ? System.Drawing.RectangleF.Empty : path.GetBounds(), brushBounds, brushTransform))
			{
				_graphics.FillPath(bgrush, gpath);
			}
		}

		protected override void InternalFillPath(GrapeCity.Documents.Drawing.IPath path, Color color)
		{
			using (var brush = new SolidBrush(color))
			using (var gpath = CreatePath(path))
			{
				_graphics.FillPath(brush, gpath);
			}
		}

		protected override void InternalDrawImage(RectangleF dstRect, IImage image, float opacity)
		{
			// Images already backed by a GDI+ Image are drawn directly. Any other IImage is
			// converted to a GcBitmap and brought into GDI+ through a PNG written to memory.
			var img = ((image as GcGdiImage)?.Image);
			Bitmap transformedImage = null;
			if (img == null)
			{
				bool dispose = false;
				var bmp = image as GcBitmap ?? image.ToGcBitmap(out dispose);
				var str = new MemoryStream();
				bmp.SaveAsPng(str);
				str.Position = 0;
				transformedImage = new Bitmap(str);
				img = transformedImage;
				// The converted GcBitmap is disposed only when ToGcBitmap reports that it made a
				// new one.
				if (dispose)
					bmp.Dispose();
			}
			// Full opacity and WMF/EMF metafiles take the plain DrawImage path with no alpha
			// adjustment.
			if (opacity == 1 || img.RawFormat.Guid == ImageFormat.Wmf.Guid || img.RawFormat.Guid == ImageFormat.Emf.Guid)
			{
				// Pixel offset and interpolation are switched to high quality just for this draw,
				// then put back so later drawing is unaffected.
				var po = _graphics.PixelOffsetMode;
				var interpolationMode = _graphics.InterpolationMode;
				_graphics.PixelOffsetMode = PixelOffsetMode.Half;
				_graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				_graphics.DrawImage(img, dstRect);
				_graphics.PixelOffsetMode = po;
				_graphics.InterpolationMode = interpolationMode;
				transformedImage?.Dispose();
				return;
			}
			using (ImageAttributes imageAttributes = new ImageAttributes())
			{
				// Matrix33 scales the alpha channel. With opacity 0.4, each pixel keeps 40% of its
				// alpha. Values whose magnitude is 1 or more get no color matrix.
				if (Math.Abs(opacity) < 1)
				{
					ColorMatrix colorMatrix = new ColorMatrix
					{
						Matrix33 = Math.Abs(opacity)
					};
					imageAttributes.SetColorMatrix(colorMatrix,
						ColorMatrixFlag.Default,
						ColorAdjustType.Bitmap);
				}
				var po = _graphics.PixelOffsetMode;
				var interpolationMode = _graphics.InterpolationMode;
				_graphics.PixelOffsetMode = PixelOffsetMode.Half;
				_graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				// Mirroring at the edges makes bicubic sampling past the border read edge pixels
				// rather than transparent ones, so the image edges don't fade.
				imageAttributes.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
				// The three points are the upper-left, upper-right and lower-left corners of the
				// destination; this is the DrawImage overload that accepts ImageAttributes.
				_graphics.DrawImage(
					img,
					new PointF[]
					{
						new PointF(dstRect.X, dstRect.Y),
						new PointF(dstRect.X + dstRect.Width, dstRect.Y),
						new PointF(dstRect.X, dstRect.Y + dstRect.Height)
					},
					new RectangleF(0, 0, img.Width, img.Height),
					GraphicsUnit.Pixel,
					imageAttributes);
				_graphics.PixelOffsetMode = po;
				_graphics.InterpolationMode = interpolationMode;
			}
			transformedImage?.Dispose();
			
		}

		
		protected override void InternalDrawLine(PointF p1, PointF p2, GrapeCity.Documents.Drawing.Pen pen)
		{
			using (var gpen = CreatePen(pen))
			{
				_graphics.DrawLine(gpen, p1, p2);
			}
		}

		protected override void InternalDrawLines(PointF[] points, GrapeCity.Documents.Drawing.Pen pen)
		{
			using (var gpen = CreatePen(pen))
			{
				_graphics.DrawLines(gpen, points);
			}
		}

		protected override void InternalDrawPolygon(PointF[] points, GrapeCity.Documents.Drawing.Pen pen)
		{
			using (var gpen = CreatePen(pen))
			{
				_graphics.DrawPolygon(gpen, points);
			}
		}

		protected override void InternalDrawRectangle(RectangleF bounds, GrapeCity.Documents.Drawing.Pen pen)
		{
			using (var gpen = CreatePen(pen))
			{
				_graphics.DrawRectangle(gpen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			}
		}

		protected override void InternalDrawEllipse(RectangleF bounds, GrapeCity.Documents.Drawing.Pen pen)
		{
			using (var gpen = CreatePen(pen))
			{
				_graphics.DrawEllipse(gpen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			}
		}

		protected override void InternalDrawRoundRect(RectangleF bounds, float radiusX, float radiusY, GrapeCity.Documents.Drawing.Pen pen)
		{
			using (var gpen = CreatePen(pen))
			using (var path = CreateRoundPath(bounds, radiusX, radiusY))
			{
				_graphics.DrawPath(gpen, path);
			}
		}

		protected override void InternalDrawPath(GrapeCity.Documents.Drawing.IPath path, GrapeCity.Documents.Drawing.Pen pen)
		{
			using (var gpen = CreatePen(pen))
			using (var gpath = CreatePath(path))
			{
				_graphics.DrawPath(gpen, gpath);
			}
		}

		protected override IClipRegion InternalCreateClipRegion(GrapeCity.Documents.Drawing.IPath graphicsPath)
		{
			// The path must come from InternalCreatePath; CreatePath clones it so the region owns
			// its own GraphicsPath.
			return new PathRegion(CreatePath(graphicsPath));
		}

		protected override IClipRegion InternalCreateClipRegion(RectangleF bounds)
		{
			return new RectRegion(bounds);
		}

		protected override GrapeCity.Documents.Drawing.IPath InternalCreatePath()
		{
			return new GdiPathBuilder();
		}

		protected override void InternalSetClip(IClipRegion clipRegion)
		{
			// Dictionary.Add throws if the same region is set twice without being removed first.
			_clipRegions.Add(clipRegion, Transform);

			SetClip(_graphics, clipRegion);
		}

		/// <summary>
		/// GDI+ cannot subtract one clip from an intersection, so the clip is reset to the initial
		/// one and every remaining region is reapplied under its recorded transform. Because all
		/// regions are combined by intersection, their order does not matter.
		/// </summary>
		protected override void InternalRemoveClip(IClipRegion clipRegion)
		{
			if (!_clipRegions.Remove(clipRegion))
				return;

			var t = Transform;

			_graphics.Transform = _initialTransform;
			_graphics.Clip = _initialClip;

			foreach (var pair in _clipRegions)
			{
				Transform = pair.Value;
				SetClip(_graphics, pair.Key);
			}

			// Restores the caller's transform after replaying the regions under their own
			// transforms.
			Transform = t;
		}

		protected override void InternalDrawTextLineAsPath(TextLayout layout, float k, TextLine line, float x, float y, RectangleF brushBounds,
			 List<SU> listStrikethrough, List<SU> listUnderline)
		{
			var sm = _graphics.SmoothingMode;

			// Anti-aliasing is forced while no text renderer has been created yet, or on a
			// printer; the previous smoothing mode is put back afterwards.
			if (_textRenderer == null || _printerResolution != null)
				_graphics.SmoothingMode = SmoothingMode.AntiAlias;

			base.InternalDrawTextLineAsPath(layout, k, line, x, y, brushBounds, listStrikethrough, listUnderline);

			_graphics.SmoothingMode = sm;
		}

		public override float Resolution
		{
			get => _printerResolution ?? _graphics.DpiX;
			// Resolution is derived from the device and cannot be assigned.
			set => throw new InvalidOperationException();
		}

		public override System.Numerics.Matrix3x2 Transform
		{
			get
			{
				// GDI+ Elements come in the order m11, m12, m21, m22, dx, dy, which maps directly
				// onto M11, M12, M21, M22, M31, M32.
				var m3 = _graphics.Transform.Elements;
				return new System.Numerics.Matrix3x2(m3[0], m3[1], m3[2], m3[3], m3[4], m3[5]);
			}
			set => _graphics.Transform = new Matrix(value.M11, value.M12, value.M21, value.M22, value.M31, value.M32);
		}

		internal SmoothingMode SmoothingMode { get => _graphics.SmoothingMode; set => _graphics.SmoothingMode = value; }

		/// <summary>
		/// Any failure while querying the device, such as a Graphics without a usable HDC, is
		/// swallowed and reported as not a printer.
		/// </summary>
		private static bool IsPrinter(System.Drawing.Graphics graphics)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return false;

			try
			{
				return IsPrinterImpl(graphics);
			}
			catch
			{ }

			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool IsPrinterImpl(System.Drawing.Graphics graphics)
		{
			// The HDC is released before returning, because the Graphics cannot be used while its
			// HDC is held.
			var hdc = graphics.GetHdc();
			var technology = GetDeviceCaps(hdc, TECHNOLOGY);
			graphics.ReleaseHdc(hdc);

			return technology == DT_RASPRINTER || technology == DT_CHARSTREAM;
		}

		/// <summary>
		/// Each corner arc uses a box twice the radius, clamped to the rectangle. A 100x20
		/// rectangle with radius 15 gets 30x20 corner boxes. When both sizes are zero it falls back
		/// to a plain rectangle.
		/// </summary>
		private static GraphicsPath CreateRoundPath(RectangleF rcTemp, float radiusX, float radiusY)
		{
			var path = new GraphicsPath();

			path.StartFigure();

			var cornerSize = new SizeF(radiusX * 2, radiusY * 2);

			if (rcTemp.Width < cornerSize.Width) cornerSize.Width = rcTemp.Width;
			if (rcTemp.Height < cornerSize.Height) cornerSize.Height = rcTemp.Height;

			if (cornerSize.IsEmpty)
			{
				path.AddRectangle(rcTemp);
			}
			else
			{
				// Arcs go clockwise from the top-right corner (270, 0, 90, 180 degrees), and GDI+
				// joins consecutive arcs with straight edges.
				path.AddArc(rcTemp.Right - cornerSize.Width, rcTemp.Top, cornerSize.Width, cornerSize.Height, 270, 90);
				path.AddArc(rcTemp.Right - cornerSize.Width, rcTemp.Bottom - cornerSize.Height, cornerSize.Width, cornerSize.Height, 360, 90);
				path.AddArc(rcTemp.Left, rcTemp.Bottom - cornerSize.Height, cornerSize.Width, cornerSize.Height, 90, 90);
				path.AddArc(rcTemp.Left, rcTemp.Top, cornerSize.Width, cornerSize.Height, 180, 90);
			}

			path.CloseFigure();
			return path;
		}

		private static System.Drawing.Pen CreatePen(GrapeCity.Documents.Drawing.Pen pen)
		{
			var gpen = new System.Drawing.Pen(pen.Color, pen.Width)
			{
				DashOffset = pen.DashOffset,
				DashStyle = (System.Drawing.Drawing2D.DashStyle)pen.DashStyle,
				LineJoin = ConvertLineJoin(pen.LineJoin)
			};
			switch (pen.LineCap)
			{
				case PenLineCap.Flat:
					gpen.DashCap = DashCap.Flat;
					gpen.StartCap = LineCap.Flat;
					gpen.EndCap = LineCap.Flat;
					break;
				case PenLineCap.Round:
					gpen.DashCap = DashCap.Round;
					gpen.StartCap = LineCap.Round;
					gpen.EndCap = LineCap.Round;
					break;
				// Square caps are mapped to flat caps here.
				case PenLineCap.Square:
					gpen.DashCap = DashCap.Flat;
					gpen.StartCap = LineCap.Flat;
					gpen.EndCap = LineCap.Flat;
					break;
			}
			if (pen.DashPattern != null)
			{
				var dashes = pen.DashPattern;
				// With non-flat caps, each dash (even index) shrinks by one and each gap (odd
				// index) grows by one: [3, 2] becomes [2, 3]. For an even-length pattern the total
				// period stays the same.
				if (pen.LineCap != PenLineCap.Flat)
				{
					var mydashes = new float[dashes.Length];
					for (int i = 0; i < mydashes.Length; i++)
					{
						mydashes[i] = (dashes[i] + (i % 2 * 2 - 1));
					}
					dashes = mydashes;
				}
					
				gpen.DashPattern = dashes;
			}

			return gpen;
		}

		private static LineJoin ConvertLineJoin(PenLineJoin penLineJoin)
		{
			switch (penLineJoin)
			{
				case PenLineJoin.Bevel:
					return LineJoin.Bevel;
				case PenLineJoin.Miter:
					return LineJoin.Miter;
				case PenLineJoin.Round:
					return LineJoin.Round;
			}

			// Any join without a match falls back to Bevel.
			return LineJoin.Bevel;
		}

		/// <summary>
		/// Only works on paths built by GdiPathBuilder and throws InvalidCastException otherwise.
		/// The clone lets callers dispose the result without touching the source path.
		/// </summary>
		private static GraphicsPath CreatePath(GrapeCity.Documents.Drawing.IPath path)
		{
			return (GraphicsPath)((GdiPathBuilder)path).Path.Clone();
		}

		/// <summary>
		/// A visible solid brush maps straight to a GDI+ SolidBrush. Any other brush is painted
		/// into a bitmap covering bounds, then replayed as a TextureBrush. Zero or negative width
		/// or height yields a transparent brush.
		/// </summary>
		private static System.Drawing.Brush CreateBrush(Brush brush, System.Drawing.RectangleF bounds, System.Drawing.RectangleF? brushBounds, System.Numerics.Matrix3x2? brushTransform)
		{
			if (brush is GrapeCity.Documents.Drawing.SolidBrush sb && sb.Visible)
				return new System.Drawing.SolidBrush(sb.Color);

			if (bounds.Width <= 0 || bounds.Height <= 0)
				return new System.Drawing.SolidBrush(Color.Transparent);

			var ms = new MemoryStream();
			// The size is rounded up so partial pixels are covered. Bounds (10.5, 20, 30.2, 5)
			// give a 31x5 bitmap.
			using (var bmp = new GcBitmap((int)Math.Ceiling(bounds.Width), (int)Math.Ceiling(bounds.Height), false, 96f, 96f, false))
			{
				bmp.ApplyLicenseKey("YOUR-LICENSE-KEY");
				using (var g = bmp.CreateGraphics(Color.Transparent))
				{
					// Moves the bounds' top-left corner to the bitmap origin, so the fill lands
					// fully inside the bitmap.
					g.Transform = System.Numerics.Matrix3x2.CreateTranslation(-bounds.X, -bounds.Y);
					g.FillRectangle(bounds, brush, brushBounds, brushTransform);
				}
				bmp.SaveAsPng(ms);
			}

			ms.Position = 0;

			// The texture transform moves the bitmap back to the bounds' origin, and mirrored
			// tiling covers any area beyond the bitmap.
			return new System.Drawing.TextureBrush(System.Drawing.Image.FromStream(ms)) { WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY, Transform = new Matrix(1, 0, 0, 1, bounds.X, bounds.Y) };
		}

		/// <summary>
		/// The new region is intersected with the current clip by default. A PathRegion whose path
		/// has been disposed is skipped.
		/// </summary>
		private static void SetClip(System.Drawing.Graphics graphics, IClipRegion clipRegion, System.Drawing.Drawing2D.CombineMode mode = System.Drawing.Drawing2D.CombineMode.Intersect)
		{
			switch (clipRegion)
			{
				case RectRegion rectRegion:
					graphics.SetClip(rectRegion.Rect, mode);
					return;
				case PathRegion pathRegion:
					if (pathRegion.Path == null)
						return;
					// Off Windows only the path's bounding rectangle is used as the clip.
					if (Environment.OSVersion.Platform != PlatformID.Win32NT)
						graphics.SetClip(pathRegion.Path.GetBounds(), mode);
					else
						graphics.SetClip(pathRegion.Path, mode);
					return;
				default:
					throw new ArgumentOutOfRangeException(nameof(clipRegion), "Unsupported region type.");
			}
		}
		
		/// <summary>
		/// Wraps a GDI+ Image loaded from a stream, so InternalDrawImage can draw it without
		/// conversion. The GcBitmap conversions are not supported.
		/// </summary>
		internal sealed class GcGdiImage : IImage
		{
			internal GcGdiImage(Stream ms)
			{
				_image = System.Drawing.Image.FromStream(ms).FixRotation();
			}
			private const float DefaultResolution = 96f;
			private readonly System.Drawing.Image _image;
			private bool _disposed;

			public System.Drawing.Image Image=>_image;
		
			public void Dispose()
			{
				if (_disposed)
					return;

				_disposed = true;
			}

			public GcBitmap ToGcBitmap(out bool disposeAfterUse)
			{
				throw new NotSupportedException();
			}

			public void ToGcBitmap(GcBitmap bmp)
			{
				throw new NotSupportedException();
			}

			public GcBitmap ToGcBitmap(bool applyExifOrientation, out bool disposeAfterUse)
			{
				throw new NotSupportedException();
			}

			public bool Disposed => _disposed;
			public int Width => _image.Width;
			public int Height => _image.Height;
			/// <summary>
			/// A reported resolution of 0 falls back to 96 DPI.
			/// </summary>
			public float HorizontalResolution => _image.HorizontalResolution == 0 ? DefaultResolution : _image.HorizontalResolution;
			public float VerticalResolution => _image.VerticalResolution == 0 ? DefaultResolution : _image.VerticalResolution;
			public GrapeCity.Documents.Imaging.Exif.ExifProfile ExifProfile => null;
			public FlipRotateAction Rotation => throw new NotSupportedException();
		}

		/// <summary>
		/// Owns a cloned GraphicsPath. Dispose nulls it, after which SetClip ignores this region.
		/// </summary>
		private class PathRegion : IClipRegion
		{
			public GraphicsPath Path;

			public PathRegion(GraphicsPath path)
			{
				Path = path;
			}

			public void Dispose()
			{
				Path?.Dispose();

				Path = null;

				GC.SuppressFinalize(this);
			}

			~PathRegion()
			{
				Path?.Dispose();
			}
		}

		private class RectRegion : IClipRegion
		{
			public readonly RectangleF Rect;

			public RectRegion(RectangleF rect)
			{
				Rect = rect;
			}

			public void Dispose()
			{
			}
		}
	}
}
