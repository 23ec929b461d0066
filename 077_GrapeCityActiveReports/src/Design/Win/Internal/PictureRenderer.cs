/*
 * Paints a Picture control: it fills the background, draws the border, then draws the image inside
 * whatever area the border leaves. DrawBorder returns that shrunken rectangle, so it must run
 * before DrawImage. GetImage decodes raster data or rasterizes SVG to PNG, and GetImageSize
 * converts the image to device pixels. GetClipBounds or GetZoomBounds then place the image by size
 * mode and alignment; these two helpers are public and need no Graphics.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PictureRenderer
	{
		public static void DrawContent(Graphics g, RectangleF clipRect, Picture pict)
		{
			if (pict.BackColor != Color.Empty && pict.BackColor != Color.Transparent)
			{
				using (var brush = new SolidBrush(pict.BackColor))
					g.FillRectangle(brush, clipRect);
			}
			clipRect = DrawBorder(g, clipRect, pict);
			DrawImage(g, clipRect, pict);
		}

		private static RectangleF DrawBorder(Graphics g, RectangleF clipRect, Picture pict)
		{
			if (pict.LineStyle == LineStyle.Transparent || pict.LineColor == Color.Transparent || pict.LineColor == Color.Empty || pict.LineWeight <= 0) return clipRect;
			// LineWeight is divided by 144 and scaled to device pixels; e.g. 3 at 96 DPI gives 2
			// pixels, while 1 gives 0.67 and is raised to one pixel so thin borders stay visible.
			var weight = pict.LineWeight / 144 * g.DpiY;
			if (weight < 1 && pict.LineWeight != 0)
				weight = 1;
			using var pen = new Pen(pict.LineColor, weight);
#pragma warning disable CA1416
			// A double line is two strokes a third of the weight wide, with a third-wide gap; the
			// insets of w/6, 2w/3 and w/6 shrink each side by exactly the full weight.
			if (pict.LineStyle == LineStyle.Double)
			{
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
				pen.Width = weight / 3;
				clipRect.Inflate(-pen.Width / 2, -pen.Width / 2);
				g.DrawRectangle(pen, clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);
				clipRect.Inflate(-pen.Width * 2, -pen.Width * 2);
				g.DrawRectangle(pen, clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);
				clipRect.Inflate(-pen.Width / 2, -pen.Width / 2);
			}
			else
			{
				// Half-pen insets before and after drawing keep the stroke inside the bounds and
				// leave the image a rectangle just inside it.
				clipRect.Inflate(-pen.Width / 2, -pen.Width / 2);
				// This cast relies on each LineStyle value sitting one above the matching
				// DashStyle value.
				pen.DashStyle = (System.Drawing.Drawing2D.DashStyle)((int)pict.LineStyle - 1);
				g.DrawRectangle(pen, clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);
				clipRect.Inflate(-pen.Width / 2, -pen.Width / 2);
			}
#pragma warning restore CA1416

			return clipRect;
		}



		/// <summary>
		/// Non-SVG data is decoded and its rotation fixed. SVG is rasterized to PNG: for Clip or
		/// Stretch it is first sized to the target area; for other modes, or when that sizing
		/// returns null, it is rendered at its own size.
		/// </summary>
		private static Image GetImage(Picture picture, RectangleF clipRect)
		{
			if (!picture.Image.RawFormat.Guid.Equals(ImageFormat.Svg.Guid)) return ImageUtils.FixRotation(Image.FromStream(new System.IO.MemoryStream(picture.Image.Data)));

			var clipNeeded = picture.SizeMode == SizeModes.Clip;
			var zoomNeeded = picture.SizeMode == SizeModes.Stretch;

			// Here we cut-off (expand) SVG to requred size for Clip (Stretch) Sizing mode
			RectangleF rect = RectangleF.Empty;
			System.IO.MemoryStream pngSvg = null;
			if (clipNeeded || zoomNeeded)
			{
				pngSvg = SvgImageRenderer.ApplyImageSizingToSvg(new System.IO.MemoryStream(picture.Image.Data), clipRect, picture.PictureAlignment, clipNeeded, zoomNeeded, DpiScaler.ScalingFactor);
				rect = clipRect;
			}

			if (pngSvg == null)
			{
				pngSvg = new System.IO.MemoryStream(picture.Image.Data);
				rect = new RectangleF(Point.Empty, picture.Image.Size);
			}

			return Image.FromStream(SvgImageRenderer.ConvertToPng(pngSvg, rect));
		}

		private static void DrawImage(Graphics g, RectangleF clipRect, Picture pict)
		{
			// Nothing is drawn when there is no image or the border has used up the whole area.
			if (pict.Image == null || clipRect.Width <= 0 || clipRect.Height <= 0) return;
			// The clip is cloned and restored afterwards, so images larger than the area are cut
			// off without leaking the narrower clip to later drawing.
			var oldClip = g.Clip.Clone();
			g.IntersectClip(clipRect);
			var outRect = clipRect;
			using var img = GetImage(pict, clipRect);
			var size = GetImageSize(pict, img, g);
			switch (pict.SizeMode)
			{
				// Raster images in Clip mode are drawn at natural size with their position
				// truncated to whole pixels; SVG was already cut to the area by GetImage, so it
				// keeps the full rectangle, as do Stretch and other modes.
				case SizeModes.Clip:
					if (!pict.Image.RawFormat.Guid.Equals(ImageFormat.Svg.Guid))
					{
						outRect = GetClipBounds(clipRect, size, pict.PictureAlignment);
						outRect.X = (int)outRect.X;
						outRect.Y = (int)outRect.Y;
					}
					break;
				case SizeModes.Zoom:
					outRect = GetZoomBounds(clipRect, size, pict.PictureAlignment);
					break;
			}
			g.DrawImage(img, outRect);
			g.Clip = oldClip;
			oldClip.Dispose();
		}

		/// <summary>
		/// WMF and SVG use the decoded pixel size; EMF and other formats convert their physical
		/// size to device DPI, e.g. 300 pixels at 300 DPI become 96 on a 96-DPI screen.
		/// </summary>
		private static SizeF GetImageSize(Picture pict, Image img, Graphics g)
		{
			if (pict.Image.RawFormat == ImageFormat.Wmf || pict.Image.RawFormat == ImageFormat.Svg)
				return new SizeF(img.Width, img.Height);
			else if (pict.Image.RawFormat == ImageFormat.Emf)
				return new SizeF(img.Width / img.HorizontalResolution * g.DpiX, img.Height / img.VerticalResolution * g.DpiY);
			else
				return new SizeF(pict.Image.Width / pict.Image.HorizontalResolution * g.DpiX, pict.Image.Height / pict.Image.VerticalResolution * g.DpiY);
		}

		/// <summary>
		/// Places the unscaled image by alignment, so it may overflow the bounds; e.g. Center with
		/// 100x100 bounds at the origin and a 60x40 image gives X 20, Y 30. Unlisted alignments
		/// fall back to top-left.
		/// </summary>
		public static RectangleF GetClipBounds(RectangleF bounds, SizeF imageSize, PictureAlignment alignment)
		{
			switch (alignment)
			{
				case PictureAlignment.TopRight:
					return new RectangleF(bounds.Right - imageSize.Width, bounds.Top, imageSize.Width, imageSize.Height);
				case PictureAlignment.Center:
					return new RectangleF(
						bounds.Left + (bounds.Width - imageSize.Width) / 2,
						bounds.Top + (bounds.Height - imageSize.Height) / 2,
						imageSize.Width,
						imageSize.Height);
				case PictureAlignment.BottomLeft:
					return new RectangleF(
						bounds.Left,
						bounds.Bottom - imageSize.Height,
						imageSize.Width,
						imageSize.Height);
				case PictureAlignment.BottomRight:
					return new RectangleF(
						bounds.Right - imageSize.Width,
						bounds.Bottom - imageSize.Height,
						imageSize.Width,
						imageSize.Height);
				default:
					return new RectangleF(bounds.Left, bounds.Top, imageSize.Width, imageSize.Height);
			}
		}

		/// <summary>
		/// Fits the image to the tighter side while keeping its aspect ratio, then aligns it along
		/// the other side; e.g. 200x100 bounds and a 100x100 image give width 100, shifted right by
		/// 50 when centered.
		/// </summary>
		public static RectangleF GetZoomBounds(RectangleF bounds, SizeF imageSize, PictureAlignment alignment)
		{
			var resultRect = bounds;
			if (bounds.Width / imageSize.Width > bounds.Height / imageSize.Height)
			{
				var actualWidth = bounds.Height / imageSize.Height * imageSize.Width;
				resultRect.Width = actualWidth;
				if (alignment == PictureAlignment.Center) resultRect.X += (bounds.Width - actualWidth) / 2;
				else if (alignment == PictureAlignment.TopRight || alignment == PictureAlignment.BottomRight) resultRect.X += bounds.Width - actualWidth;
			}
			else
			{
				var actualHeight = bounds.Width / imageSize.Width * imageSize.Height;
				resultRect.Height = actualHeight;
				if (alignment == PictureAlignment.Center) resultRect.Y += (bounds.Height - actualHeight) / 2;
				else if (alignment == PictureAlignment.BottomLeft || alignment == PictureAlignment.BottomRight) resultRect.Y += bounds.Height - actualHeight;
			}
			return resultRect;
		}
	}
}
