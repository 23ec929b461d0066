/*
 * Paints a section-report Picture into a device rectangle with GDI+. DrawContent fills the back
 * color first. DrawBorder then draws the frame and returns the rectangle shrunk by the border
 * thickness. DrawImage loads the picture and places it inside that smaller rectangle according to
 * SizeMode and PictureAlignment. SVG data is rasterized to PNG, and other formats are decoded
 * directly with optional EXIF orientation. The Graphics clip is narrowed while the image is drawn
 * and then reset to its earlier region.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PictureRenderer
	{
		public static void DrawContent(Graphics graphics, RectangleF devRect, GrapeCity.ActiveReports.SectionReportModel.Picture picture)
		{
			if (picture.BackColor != Color.Empty && picture.BackColor != Color.Transparent)
			{
				using (SolidBrush brush = new SolidBrush(picture.BackColor))
					graphics.FillRectangle(brush, devRect);
			}
			// The image must use the rectangle returned here so that it lands inside the border
			// rather than under it.
			devRect = DrawBorder(graphics, devRect, picture);
			DrawImage(graphics, devRect, picture);
		}

		private static RectangleF DrawBorder(Graphics graphics, RectangleF devRect, GrapeCity.ActiveReports.SectionReportModel.Picture picture)
		{
			if (picture.LineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Transparent || picture.LineColor == Color.Transparent || picture.LineColor == Color.Empty || picture.LineWeight <= 0)
				return devRect;

			// Converts LineWeight to device pixels against the vertical DPI. For example, a weight
			// of 3 at 96 DPI gives 3/144*96 = 2 pixels.
			float width = (picture.LineWeight) / 144 * graphics.DpiY;
			// A nonzero weight that rounds to less than a pixel is raised to one pixel so the
			// border still shows.
			if (width < 1 && picture.LineWeight != 0)
			{
				width = 1;
			}

			using (Pen pen = new Pen(picture.LineColor, width))
			{
				if (picture.LineStyle == GrapeCity.ActiveReports.SectionReportModel.LineStyle.Double)

				{
					// A double border draws two solid lines, each a third of the width. The steps
					// inset by half a pen, then two pens, then half a pen, which is three pens in
					// all, or the full width. For example, width 6 gives a pen of 2 and insets of
					// 1, 4 and 1.
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
					pen.Width = width / 3;
					devRect.Inflate(-pen.Width / 2, -pen.Width / 2);
					graphics.DrawRectangle(pen, devRect.X, devRect.Y, devRect.Width, devRect.Height);

					devRect.Inflate(-pen.Width * 2, -pen.Width * 2);
					graphics.DrawRectangle(pen, devRect.X, devRect.Y, devRect.Width, devRect.Height);

					devRect.Inflate(-pen.Width / 2, -pen.Width / 2);
				}
				else
				{
					// GDI+ centers the stroke on the rectangle edge. Insetting half a pen before
					// drawing and half after keeps the stroke inside and removes the full width
					// per side.
					devRect.Inflate(-pen.Width / 2, -pen.Width / 2);
					// Maps LineStyle to DashStyle by subtracting one, so this depends on the two
					// enums sharing that offset.
					pen.DashStyle = (System.Drawing.Drawing2D.DashStyle)(picture.LineStyle - 1);
					graphics.DrawRectangle(pen, devRect.X, devRect.Y, devRect.Width, devRect.Height);
					devRect.Inflate(-pen.Width / 2, -pen.Width / 2);
				}
				return devRect;
			}
		}

		private static Image GetImage(GrapeCity.ActiveReports.SectionReportModel.Picture picture, RectangleF devRect)
		{
			Image image;
			if (picture.Image.RawFormat.Guid.Equals(GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Svg.Guid))
			{
				// For SVG in Clip or Stretch mode, the sizing is applied to the SVG itself against
				// devRect and rasterized at that viewport. Other modes rasterize at the image's
				// own size.
				var scaleToBounds = picture.SizeMode == GrapeCity.ActiveReports.SectionReportModel.SizeModes.Clip;
				bool stretch = picture.SizeMode == GrapeCity.ActiveReports.SectionReportModel.SizeModes.Stretch;
				var viewport = RectangleF.Empty;
				MemoryStream stream = null;
				if (scaleToBounds || stretch)
				{
					stream = SvgImageConverter.ApplyImageSizingToSvg(new MemoryStream(picture.Image.Data), devRect, picture.PictureAlignment, scaleToBounds, stretch, DpiScaling.ScalingFactor);
					viewport = devRect;
				}

				if (stream == null)
				{
					stream = new MemoryStream(picture.Image.Data);
					viewport = new RectangleF(PointF.Empty, picture.Image.Size);
				}

				return Image.FromStream(SvgImageConverter.ConvertToPng(stream, viewport));
			}

			// Non-SVG data is decoded from the raw bytes, and EXIF orientation is applied unless
			// the picture says DoNotApply.
			image = System.Drawing.Image.FromStream(new MemoryStream(picture.Image.Data), false, false);

			if (picture.ApplyExifOrientation != GrapeCity.ActiveReports.SectionReportModel.ApplyExifOrientation.DoNotApply)
			{
				ImageExtensions.ApplyExifOrientation(image);
			}

			return image;
		}

		private static void DrawImage(Graphics graphics, RectangleF devRect, GrapeCity.ActiveReports.SectionReportModel.Picture picture)
		{
			// Nothing is drawn when there is no image or when the border leaves no positive area.
			if (picture.Image == null || devRect.Width <= 0 || devRect.Height <= 0)
				return;

			// A copy of the current clip is kept so the clip can be set back after drawing inside
			// devRect.
			var clip = graphics.Clip.Clone();
			graphics.IntersectClip(devRect);
			RectangleF clipRect = devRect;
			using (Image image = GetImage(picture, devRect))
			{
				SizeF imageSize = GetImageSize(picture, image, graphics);

				switch (picture.SizeMode)
				{
					case GrapeCity.ActiveReports.SectionReportModel.SizeModes.Clip:
						// An SVG in Clip mode was already sized when rasterized, so it fills
						// devRect. A raster image is placed at its natural size and snapped to
						// whole pixels.
						if (!picture.Image.RawFormat.Guid.Equals(GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Svg.Guid))
						{
							clipRect = GetClipBounds(devRect, imageSize, picture.PictureAlignment);
							clipRect.X = (int)clipRect.X;
							clipRect.Y = (int)clipRect.Y;
						}
						break;
					case GrapeCity.ActiveReports.SectionReportModel.SizeModes.Zoom:
						clipRect = GetZoomBounds(devRect, imageSize, picture.PictureAlignment);
						break;
				}

				graphics.DrawImage(image, clipRect);
				graphics.Clip = clip;
				clip.Dispose();
			}
		}

		/// <summary>
		/// Returns the image's natural size in device pixels. WMF and SVG use the decoded pixel
		/// size, while EMF and raster images are scaled by device DPI over image resolution. For
		/// example, 300 px at 150 dpi on a 96 DPI device gives 192.
		/// </summary>
		private static SizeF GetImageSize(GrapeCity.ActiveReports.SectionReportModel.Picture picture, Image image, Graphics graphics)
		{
			if (picture.Image.RawFormat == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Wmf || picture.Image.RawFormat == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Svg)
				return new SizeF(image.Width, image.Height);

			if (picture.Image.RawFormat == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Emf)
				return new SizeF(image.Width / image.HorizontalResolution * graphics.DpiX,
					image.Height / image.VerticalResolution * graphics.DpiY);

			// When EXIF orientation is not applied but the tag says sideways, the width and height
			// are swapped.
			if (GrapeCity.ActiveReports.SectionReportModel.ApplyExifOrientation.DoNotApply == picture.ApplyExifOrientation
				&& HasExifSidewaysRotation(image))
			{
				return new SizeF(picture.Image.Height / picture.Image.VerticalResolution * graphics.DpiY,
					picture.Image.Width / picture.Image.HorizontalResolution * graphics.DpiX);
			}

			return new SizeF(picture.Image.Width / picture.Image.HorizontalResolution * graphics.DpiX,
				picture.Image.Height / picture.Image.VerticalResolution * graphics.DpiY);
		}

		public static bool HasExifSidewaysRotation(Image image)
		{
			int exifOrientationTagId = 0x0112;
			// 0x0112 is the standard EXIF Orientation tag. An image without it is treated as
			// upright.
			if (Array.IndexOf(image.PropertyIdList, exifOrientationTagId) <= -1)
			{
				return false;
			}
			byte orientation = image.GetPropertyItem(exifOrientationTagId).Value[0];
			// EXIF orientations 5 to 8 involve a quarter turn, which swaps the displayed width and
			// height.
			if (orientation == 5 || orientation == 6 || orientation == 7 || orientation == 8)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Anchors the image at its natural size to a corner or the center; TopLeft and any other
		/// value fall to the default. For example, a 60x20 image centered in 0,0,100,50 sits at
		/// (20,15). A larger image gets negative offsets and is trimmed by the clip.
		/// </summary>
		public static RectangleF GetClipBounds(RectangleF bounds, SizeF imageSize, GrapeCity.ActiveReports.SectionReportModel.PictureAlignment pictAlign)
		{
			switch (pictAlign)
			{
				case GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.TopRight:
					return new RectangleF(bounds.Right - imageSize.Width, bounds.Top, imageSize.Width, imageSize.Height);
				case GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.Center:
					return new RectangleF(bounds.Left + (bounds.Width - imageSize.Width) / 2,
						bounds.Top + (bounds.Height - imageSize.Height) / 2,
						imageSize.Width, imageSize.Height);
				case GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.BottomLeft:
					return new RectangleF(bounds.Left,
						bounds.Bottom - imageSize.Height,
						imageSize.Width, imageSize.Height);
				case GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.BottomRight:
					return new RectangleF(bounds.Right - imageSize.Width,
						bounds.Bottom - imageSize.Height,
						imageSize.Width, imageSize.Height);
				default:
					return new RectangleF(bounds.Left, bounds.Top, imageSize.Width, imageSize.Height);
			}
		}

		/// <summary>
		/// Scales the image uniformly to fit whichever side is tighter, then shifts it along the
		/// free axis by alignment.
		/// </summary>
		public static RectangleF GetZoomBounds(RectangleF bounds, SizeF imageSize, GrapeCity.ActiveReports.SectionReportModel.PictureAlignment pictAlign)
		{
			RectangleF devRect = bounds;

			// For example, bounds 200x100 and an image 50x50 give 4 > 2. So the width becomes 100,
			// and Center shifts X by 50.
			if (bounds.Width / imageSize.Width > bounds.Height / imageSize.Height)
			{
				float newWidth = bounds.Height / imageSize.Height * imageSize.Width;

				devRect.Width = newWidth;

				if (pictAlign == GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.Center)
					devRect.X += (bounds.Width - newWidth) / 2;
				else if (pictAlign == GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.TopRight || pictAlign == GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.BottomRight)
					devRect.X += bounds.Width - newWidth;
			}
			else
			{
				// Here the width is the limiting side. Only Center and the bottom alignments move
				// Y; the top alignments keep the image at the top.
				float newHeight = bounds.Width / imageSize.Width * imageSize.Height;

				devRect.Height = newHeight;

				if (pictAlign == GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.Center)
					devRect.Y += (bounds.Height - newHeight) / 2;
				else if (pictAlign == GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.BottomLeft || pictAlign == GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.BottomRight)
					devRect.Y += bounds.Height - newHeight;
			}
			return devRect;
		}
	}
}
