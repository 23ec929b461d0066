/*
 * Adapts the library's abstract GcGraphics drawing surface to a System.Drawing Graphics object,
 * translating each fill, stroke, image, clip and transform call into its GDI+ equivalent. Pens,
 * paths and brushes are converted per call into short-lived GDI+ objects that are disposed right
 * after drawing. Non-solid brushes are rendered into an offscreen GcBitmap and wrapped as a GDI+
 * TextureBrush. Clips are recorded together with the transform current when they were set, so
 * removing one can rebuild the clip from the initial state. Text is drawn as paths, with
 * antialiasing switched on around the base implementation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Numerics;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using Brush = GrapeCity.Documents.Drawing.Brush;
using FillMode = GrapeCity.Documents.Drawing.FillMode;
using Pen = GrapeCity.Documents.Drawing.Pen;
using SolidBrush = System.Drawing.SolidBrush;
using WrapMode = System.Drawing.Drawing2D.WrapMode;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Internal
{
	internal sealed class GdiGraphics : GcGraphics
	{
		/// <summary>
		/// The wrapped GDI+ surface; every drawing call writes to it and the Transform property
		/// reads and writes its matrix.
		/// </summary>
		private readonly Graphics _graphics;
		private readonly float _resolution;
		/// <summary>
		/// Clip and transform captured at construction; InternalRemoveClip resets to these before
		/// replaying the remaining clips.
		/// </summary>
		private readonly Region _initialRegion;
		private readonly Matrix _initialTransform;
		/// <summary>
		/// Active clips keyed by region, each with the transform in effect when it was set, so a
		/// replay can apply it in its original coordinate space.
		/// </summary>
		private readonly Dictionary<IClipRegion, Matrix3x2> _clipsWithMatrices = new Dictionary<IClipRegion, Matrix3x2>();

		public GdiGraphics(Graphics graphics, float dpi)
		{
			// DrawTextAsPath makes the base class draw text through InternalDrawTextLineAsPath
			// rather than as glyph runs.
			_graphics = graphics ?? throw new ArgumentNullException(nameof(graphics));
			_resolution = dpi;
			_initialTransform = _graphics.Transform;
			_initialRegion = _graphics.Clip;
			DrawTextAsPath = true;
		}

		protected override void InternalFillPolygon(PointF[] points, Brush brush, FillMode fillMode,
			RectangleF? texturePatternSourceRect, Matrix3x2? transform)
		{
			// Grows a bounding box from the first point; for points (2,5), (8,1), (4,9) it ends as
			// left 2, top 1, right 8, bottom 9, which sizes the texture for non-solid brushes. An
			// empty array throws here.
			RectangleF bounds = new RectangleF(points[0], SizeF.Empty);
			for (int index = 1; index < points.Length; index++)
			{
				PointF pt = points[index];
				bounds = RectangleF.FromLTRB(Math.Min(bounds.Left, pt.X), Math.Min(bounds.Top, pt.Y),
					Math.Max(bounds.Right, pt.X), Math.Max(bounds.Bottom, pt.Y));
			}
			using var gdiBrush = GetGdiBrush(brush, bounds, texturePatternSourceRect, transform);
			_graphics.FillPolygon(gdiBrush, points,
				fillMode == FillMode.Winding ? System.Drawing.Drawing2D.FillMode.Winding : System.Drawing.Drawing2D.FillMode.Alternate);
		}

		protected override void InternalFillPolygon(PointF[] points, Color color, FillMode fillMode)
		{
			using var brush = new SolidBrush(color);
			_graphics.FillPolygon(brush, points,
				fillMode == FillMode.Winding ? System.Drawing.Drawing2D.FillMode.Winding : System.Drawing.Drawing2D.FillMode.Alternate);
		}

		protected override void InternalFillRectangle(RectangleF rect, Brush brush, RectangleF? texturePatternSourceRect,
			Matrix3x2? transform)
		{
			using var gdiBrush = GetGdiBrush(brush, rect, texturePatternSourceRect, transform);
			_graphics.FillRectangle(gdiBrush, rect);
		}

		protected override void InternalFillRectangle(RectangleF rect, Color color)
		{
			using var gdiBrush = new SolidBrush(color);
			_graphics.FillRectangle(gdiBrush, rect);
		}

		protected override void InternalFillEllipse(RectangleF rect, Brush brush, RectangleF? texturePatternSourceRect,
			Matrix3x2? transform)
		{
			using var gdiBrush = GetGdiBrush(brush, rect, texturePatternSourceRect, transform);
			_graphics.FillEllipse(gdiBrush, rect);
		}

		protected override void InternalFillEllipse(RectangleF rect, Color color)
		{
			using var gdiBrush = new SolidBrush(color);
			_graphics.FillEllipse(gdiBrush, rect);
		}

		protected override void InternalFillRoundRect(RectangleF rect, float xCornerRadius, float yCornerRadius,
			Brush brush, RectangleF? texturePatternSourceRect, Matrix3x2? transform)
		{
			using var path = GetGdiRoundRectPath(rect, xCornerRadius, yCornerRadius);
			using var gdiBrush = GetGdiBrush(brush, rect, texturePatternSourceRect, transform);
			_graphics.FillPath(gdiBrush, path);
		}

		protected override void InternalFillRoundRect(RectangleF rect, float xCornerRadius, float yCornerRadius,
			Color color)
		{
			using var path = GetGdiRoundRectPath(rect, xCornerRadius, yCornerRadius);
			using var gdiBrush = new SolidBrush(color);
			_graphics.FillPath(gdiBrush, path);
		}

		protected override void InternalFillPath(IPath path, Brush brush, RectangleF? texturePatternSourceRect,
			Matrix3x2? transform)
		{
			using var gdiPath = GetGdiPath(path);
			// Solid brushes pass an empty rect because GetGdiBrush returns before using it when
			// the brush is visible; an invisible solid brush therefore hits the empty-rect check
			// and becomes transparent.
			using var gdiBrush = GetGdiBrush(brush,brush is GrapeCity.Documents.Drawing.SolidBrush ? RectangleF.Empty : path.GetBounds(), texturePatternSourceRect, transform);
			_graphics.FillPath(gdiBrush, gdiPath);
		}

		protected override void InternalFillPath(IPath path, Color color)
		{
			using var gdiBrush = new SolidBrush(color);
			using var gdiPath = GetGdiPath(path);
			_graphics.FillPath(gdiBrush, gdiPath);
		}

		protected override void InternalDrawImage(RectangleF destRect, IImage src, float alpha)
		{
			// Set by ToGcBitmap when it creates a new bitmap that this method must dispose; a
			// GcBitmap passed in directly is never disposed here.
			bool isGcBitmapTemporary = false;

			var bitmap = (src as GcBitmap) ?? src.ToGcBitmap(out isGcBitmapTemporary);
			if (bitmap == null)
				return;
			int width = bitmap.PixelWidth;
			int height = bitmap.PixelHeight;
			if (width < 1 || height < 1)
			{
				if (isGcBitmapTemporary)
					bitmap.Dispose();
				return;
			}

			// The source is copied into a 32bpp ARGB GDI+ bitmap: its locked pixel memory is
			// wrapped as a GcBitmap and the source is drawn onto it, so no pixel format conversion
			// happens on the GDI+ side.
			using var bitmapCopy = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			bitmapCopy.SetResolution(bitmap.DpiX, bitmap.DpiY);
			var gdiBitmap = bitmapCopy.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite,
				PixelFormat.Format32bppArgb);
			try
			{
				using var actualBm = new GcBitmap(gdiBitmap.Scan0, width, height, bitmap.Opaque, false, bitmap.DpiX, bitmap.DpiY);
				actualBm.ApplyLicenseKey("YOUR-LICENSE-KEY");
				using var bmGraphics = actualBm.CreateGraphics(Color.Transparent);
				bmGraphics.DrawImage(bitmap, new Rectangle(0, 0, width, height));
			}
			finally
			{
				// Unlocking in finally keeps bitmapCopy usable even if drawing into the wrapped
				// memory throws.
				bitmapCopy.UnlockBits(gdiBitmap);
			}
			using var imageAttributes = new ImageAttributes();
			// Only partial opacity gets a color matrix; alpha 0.4 sets Matrix33 to 0.4 so every
			// pixel's alpha is scaled by 0.4, while 1 or more draws unchanged.
			if (Math.Abs(alpha) < 1f)
			{
				var colorMatrix = new ColorMatrix { Matrix33 = Math.Abs(alpha) };
				imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
			}
			// Pixel offset and interpolation are changed only for this call and put back
			// afterwards so later drawing is unaffected.
			var currentPixelOffsetMode = _graphics.PixelOffsetMode;
			var currentInterpolationMode = _graphics.InterpolationMode;
			_graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
			_graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			// Mirrored wrapping makes bicubic sampling at the image edges read mirrored pixels
			// instead of the empty area outside the source.
			imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
			// The three points are the destination's upper-left, upper-right and lower-left
			// corners, mapping the whole source onto destRect.
			_graphics.DrawImage(bitmapCopy,
				new PointF[]
				{
					new PointF(destRect.X, destRect.Y),
					new PointF(destRect.X + destRect.Width, destRect.Y),
					new PointF(destRect.X, destRect.Y + destRect.Height)
				},
				new RectangleF(0, 0, bitmapCopy.Width, bitmapCopy.Height), System.Drawing.GraphicsUnit.Pixel, imageAttributes);
			_graphics.PixelOffsetMode = currentPixelOffsetMode;
			_graphics.InterpolationMode = currentInterpolationMode;
			if (isGcBitmapTemporary)
				bitmap.Dispose();
		}

		protected override void InternalDrawLine(PointF pt1, PointF pt2, Pen pen)
		{
			using var gdiPen = GetGdiPen(pen);
			_graphics.DrawLine(gdiPen, pt1, pt2);
		}

		protected override void InternalDrawLines(PointF[] points, Pen pen)
		{
			using var gdiPen = GetGdiPen(pen);
			_graphics.DrawLines(gdiPen, points);
		}

		protected override void InternalDrawPolygon(PointF[] points, Pen pen)
		{
			using var gdiPen = GetGdiPen(pen);
			_graphics.DrawPolygon(gdiPen, points);
		}

		protected override void InternalDrawRectangle(RectangleF rect, Pen pen)
		{
			using var gdiPen = GetGdiPen(pen);
			_graphics.DrawRectangle(gdiPen, rect.X, rect.Y, rect.Width, rect.Height);
		}

		protected override void InternalDrawEllipse(RectangleF rect, Pen pen)
		{
			using var gdiPen = GetGdiPen(pen);
			_graphics.DrawEllipse(gdiPen, rect.X, rect.Y, rect.Width, rect.Height);
		}

		protected override void InternalDrawRoundRect(RectangleF rect, float xCornerRadius, float yCornerRadius, Pen pen)
		{
			using var gdiPen = GetGdiPen(pen);
			using var path = GetGdiRoundRectPath(rect, xCornerRadius, yCornerRadius);
			_graphics.DrawPath(gdiPen, path);
		}

		protected override void InternalDrawPath(IPath path, Pen pen)
		{
			using var gdiPen = GetGdiPen(pen);
			using var gdiPath = GetGdiPath(path);
			_graphics.DrawPath(gdiPen, gdiPath);
		}

		protected override IClipRegion InternalCreateClipRegion(IPath path)
		{
			return new GraphicsPathClipRegion(GetGdiPath(path));
		}

		protected override IClipRegion InternalCreateClipRegion(RectangleF rect)
		{
			return new RectClipRegion(rect);
		}

		protected override IPath InternalCreatePath()
		{
			return new PathBuilder();
		}

		protected override void InternalSetClip(IClipRegion clipRegion)
		{
			// Dictionary.Add throws if the same region object is set twice without being removed.
			_clipsWithMatrices.Add(clipRegion, Transform);
			ApplyClip(_graphics, clipRegion);
		}

		protected override void InternalRemoveClip(IClipRegion clipRegion)
		{
			// Clips only intersect, so one cannot be undone directly: the clip is reset to its
			// initial state and each remaining clip is reapplied under its own saved transform,
			// then the caller's transform is restored. Because intersection does not depend on
			// order, the enumeration order does not change the result.
			if (_clipsWithMatrices.Remove(clipRegion))
			{
				var transform = Transform;
				_graphics.Transform = _initialTransform;
				_graphics.Clip = _initialRegion;
				foreach (var kvp in _clipsWithMatrices)
				{
					Transform = kvp.Value;
					ApplyClip(_graphics, kvp.Key);
				}
				Transform = transform;
			}
		}

		protected override void InternalDrawTextLineAsPath(TextLayout tl, float dpiScale, TextLine line,
			float currentY, float origPenWidth, RectangleF bounds, List<SU> superscript, List<SU> subscript)
		{
			// Antialiasing is forced only while the base class fills the glyph outlines, then the
			// caller's smoothing mode is restored.
			var savedSmoothingMode = _graphics.SmoothingMode;
			_graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			base.InternalDrawTextLineAsPath(tl, dpiScale, line, currentY, origPenWidth, bounds, superscript, subscript);
			_graphics.SmoothingMode = savedSmoothingMode;
		}

		public override float Resolution
		{
			get
			{
				return _resolution;
			}
			set
			{
				// The resolution is fixed by the dpi given to the constructor and cannot be
				// changed afterwards.
				throw new InvalidOperationException();
			}
		}

		public override Matrix3x2 Transform
		{
			get
			{
				// GDI+ matrix elements come in the order m11, m12, m21, m22, dx, dy, which matches
				// Matrix3x2's constructor order.
				float[] e = _graphics.Transform.Elements;
				return new Matrix3x2(e[0], e[1], e[2], e[3],
					e[4], e[5]);
			}
			set
			{
				_graphics.Transform = new Matrix(value.M11, value.M12, value.M21, value.M22, value.M31, value.M32);
			}
		}

		private static GraphicsPath GetGdiRoundRectPath(RectangleF rect, float xCornerRadius, float yCornerRadius)
		{
			var result = new GraphicsPath();
			result.StartFigure();

			// Corner radii become arc ellipse sizes, clamped to the rectangle; a 10x4 rect with
			// radii 3 and 3 gives 6x6, clamped to 6x4. Only when both sizes are zero is a plain
			// rectangle used.
			var cornerSize = new SizeF(xCornerRadius * 2, yCornerRadius * 2);
			if (rect.Width < cornerSize.Width)
				cornerSize.Width = rect.Width;
			if (rect.Height < cornerSize.Height)
				cornerSize.Height = rect.Height;

			if (cornerSize.IsEmpty)
				result.AddRectangle(rect);
			else
			{
				// Arcs go clockwise from the top-right corner (start angle 270), through
				// bottom-right, bottom-left and top-left; CloseFigure then joins the last arc back
				// to the first.
				result.AddArc(rect.Right - cornerSize.Width, rect.Top, cornerSize.Width, cornerSize.Height, 180 + 90, 90);
				result.AddArc(rect.Right - cornerSize.Width, rect.Bottom - cornerSize.Height, cornerSize.Width, cornerSize.Height, 270 + 90, 90);
				result.AddArc(rect.Left, rect.Bottom - cornerSize.Height, cornerSize.Width, cornerSize.Height, 0 + 90, 90);
				result.AddArc(rect.Left, rect.Top, cornerSize.Width, cornerSize.Height, 90 + 90, 90);
			}

			result.CloseFigure();
			return result;
		}


		private static System.Drawing.Pen GetGdiPen(Pen pen)
		{
			// DashStyle is converted by numeric cast, so both enums must keep the same values.
			var gdiPen = new System.Drawing.Pen(pen.Color, pen.Width)
			{
				DashOffset = pen.DashOffset,
				DashStyle = (System.Drawing.Drawing2D.DashStyle)pen.DashStyle,
				LineJoin = GetLineJoinStyle(pen.LineJoin)
			};
			switch (pen.LineCap)
			{
				// Square and Flat both produce flat caps, but only Flat skips the dash-pattern
				// adjustment below.
				case PenLineCap.Square:
					gdiPen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
					gdiPen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
					gdiPen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
					break;
				case PenLineCap.Round:
					gdiPen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
					gdiPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
					gdiPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
					break;
				case PenLineCap.Flat:
					gdiPen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
					gdiPen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
					gdiPen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
					break;
			}
			if (pen.DashPattern != null)
			{
				var dashPattern = pen.DashPattern;
				if (pen.LineCap != PenLineCap.Flat)
				{
					// Draw dashes inclusive of end points
					// Spaces are inclusive of one of the end points to get the same total length
					var adjustedDashPattern = new float[dashPattern.Length];
					for (int i = 0; i < adjustedDashPattern.Length; i++)
						adjustedDashPattern[i] = dashPattern[i] - (i % 2) * 2 + 1;
					dashPattern = adjustedDashPattern;
				}
				gdiPen.DashPattern = dashPattern;
			}
			return gdiPen;
		}
		private static LineJoin GetLineJoinStyle(PenLineJoin lineJoin)
		{
			switch (lineJoin)
			{
				case PenLineJoin.Bevel:
					return System.Drawing.Drawing2D.LineJoin.Bevel;
				case PenLineJoin.Miter:
					return System.Drawing.Drawing2D.LineJoin.Miter;
				case PenLineJoin.Round:
					return System.Drawing.Drawing2D.LineJoin.Round;
				// Any join value not listed falls back to Bevel.
				default:
					return System.Drawing.Drawing2D.LineJoin.Bevel;
			}
		}

		private static GraphicsPath GetGdiPath(IPath path)
		{
			// Only paths created by InternalCreatePath are accepted; another IPath throws on the
			// cast. A clone is returned so callers can dispose it without affecting the builder.
			return (GraphicsPath)((PathBuilder)path).Path.Clone();
		}

		/// <summary>
		/// brushRect is the area the texture must cover; rect and transform are passed through
		/// unchanged to the offscreen fill.
		/// </summary>
		private static System.Drawing.Brush GetGdiBrush(Brush brush, RectangleF brushRect, RectangleF? rect, Matrix3x2? transform)
		{
			if (brush is GrapeCity.Documents.Drawing.SolidBrush { Visible: true } solidBrush)
				return new SolidBrush(solidBrush.Color);
			if (brushRect.Width <= 0 || brushRect.Height <= 0)
				return new SolidBrush(Color.Transparent);
			using var ms = new MemoryStream();
			// The offscreen bitmap is brushRect rounded up to whole pixels at 96 dpi; a rect at
			// (10.5, 20) sized 30.2x15 gives a 31x15 image.
			using (GcBitmap image = new GcBitmap((int)Math.Ceiling(brushRect.Width),
				(int)Math.Ceiling(brushRect.Height), false, 96, 96, false))
			{
				image.ApplyLicenseKey("YOUR-LICENSE-KEY");
				using (var bmGraphics = image.CreateGraphics(Color.Transparent))
				{
					// Translating by the negative origin draws the brush so that brushRect's
					// top-left lands at pixel (0,0).
					bmGraphics.Transform = Matrix3x2.CreateTranslation(-brushRect.X, -brushRect.Y);
					bmGraphics.FillRectangle(brushRect, brush, rect, transform);
				}
				// The rendered pixels reach GDI+ through a PNG encoded into memory, which
				// Image.FromStream then decodes.
				image.SaveAsPng(ms);
			}
			ms.Position = 0;
			using var texture = System.Drawing.Image.FromStream(ms);
			return new TextureBrush(texture)
			{
				WrapMode = WrapMode.TileFlipXY,
				Transform = new Matrix(1, 0, 0, 1, brushRect.X, brushRect.Y)
			};
		}

		private static void ApplyClip(Graphics gdi, IClipRegion clipRegion, CombineMode combineMode = CombineMode.Intersect)
		{
			switch (clipRegion)
			{
				case RectClipRegion rectRegion:
					gdi.SetClip(rectRegion.Rect, combineMode);
					return;
				case GraphicsPathClipRegion pathRegion:
					// A null path means the region was disposed, and applying it leaves the clip
					// unchanged.
					if (pathRegion.Path != null)
					{
						if (Environment.OSVersion.Platform != PlatformID.Win32NT)
						{
							// libgdiplus doesn't correctly apply clip, so use clip with path bounds.
							gdi.SetClip(pathRegion.Path.GetBounds(), combineMode);
							return;
						}
						gdi.SetClip(pathRegion.Path, combineMode);
					}
					return;
				default:
					// Only the two region types created by this class can be applied.
					throw new ArgumentOutOfRangeException("clipRegion", "Unsupported region type.");
			}
		}

		sealed class GraphicsPathClipRegion : IClipRegion
		{
			/// <summary>
			/// Owned by the region: Dispose releases it and sets it to null, and the finalizer
			/// releases it if Dispose was never called.
			/// </summary>
			public GraphicsPath Path;

			public GraphicsPathClipRegion(GraphicsPath path)
			{
				Path = path;
			}

			public void Dispose()
			{
				Path?.Dispose();
				Path = null;
				GC.SuppressFinalize(this);
			}

			~GraphicsPathClipRegion()
			{
				Path?.Dispose();
			}
		}

		sealed class RectClipRegion : IClipRegion
		{
			public readonly RectangleF Rect;
			/// <summary>
			/// Holds only a rectangle value, so there is nothing to release and Dispose does
			/// nothing.
			/// </summary>
			public RectClipRegion(RectangleF rect)
			{
				Rect = rect;
			}
			public void Dispose()
			{
			}
		}
	}
}
