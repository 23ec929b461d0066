/*
 * Draws an image annotation: it fills the background color, paints the decoded background image
 * inside the annotation's device rectangle according to its layout, and then draws the text and
 * optional border over it. Without a background image it draws only background, text and border.
 * The image is decoded from a byte array through a memory stream that has to outlive the Image,
 * and DisposeImages releases both once painting is done.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.IO;
	using System.Linq;
	using GrapeCity.ActiveReports.Document.Section.Annotations;

	internal sealed class AnnotationImageRenderer : AnnotationTextRenderer<AnnotationImage>
	{
		public AnnotationImageRenderer(AnnotationImage annotation) : base(annotation)
		{
		}

		public override void Render(Graphics graphics, PointF location, bool printing, bool evaluation)
		{
			// Bounds are in inches relative to location. Offsetting and converting them gives the
			// device rectangle used for layout and clipping, at 100 units per inch when printing
			// or at the graphics DPI otherwise.
			RectangleF rect = this.Annotation.Bounds;
			rect.Offset(location);
			rect = UnitConverter.InchesToDevice(graphics, rect, printing);
			base.FillBackground(graphics, location, printing, evaluation);
			if (this.Annotation.BackgroundImage == null)
			{
				base.DrawText(graphics, location, printing, evaluation);
				if (this.Annotation.ShowBorder)
				{
					base.DrawBorder(graphics, location, printing, evaluation);
				}
				return;
			}
			MemoryStream imageStream = new MemoryStream(this.Annotation.BackgroundImage.Data);
			Image sourceImage = Image.FromStream(imageStream);
			Image image = GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility.ImageUtils.FixRotation(sourceImage);
			// The pixel size is scaled by the graphics DPI over DeviceResolution. When the two
			// match, the image keeps its pixel size; a graphics at twice that DPI doubles it.
			float imageWidth = image.Width * (float)graphics.DpiX / DeviceResolution.DotsPerInchX;
			float imageHeight = image.Height * (float)graphics.DpiY / DeviceResolution.DotsPerInchY;
			// A zero size would divide by zero in the Zoom case. The method returns here without
			// drawing text or border.
			if (imageWidth == 0f || imageHeight == 0f)
			{
				DisposeImages(image, sourceImage, imageStream);
				return;
			}
			int offsetX = 0;
			int offsetY = 0;
			SizeF imageSize = new SizeF(imageWidth, imageHeight);
			ImageLayout backgroundLayout = this.Annotation.BackgroundLayout;
			// Offsets are measured from the rectangle's top-left corner and go negative when the
			// image is larger than the rectangle. Layouts not listed, Tile included, keep offset 0
			// and the image's natural size.
			switch (backgroundLayout)
			{
			case ImageLayout.Stretch:
			{
				imageSize = rect.Size;
				break;
			}
			// Zoom scales uniformly by the smaller ratio and centers the result. A 300x100
			// rectangle with a 150x150 image gives scale 0.667, size 100x100, offsetX 100 and
			// offsetY 0.
			case ImageLayout.Zoom:
			{
				float scaleX = rect.Width / imageWidth;
				float scaleY = rect.Height / imageHeight;
				float scale = (float)Math.Min(scaleX, scaleY);
				imageSize = new SizeF(imageWidth * scale, imageHeight * scale);
				offsetX = (int)Math.Round((rect.Width - imageSize.Width) / 2f);
				offsetY = (int)Math.Round((rect.Height - imageSize.Height) / 2f);
				break;
			}
			case ImageLayout.Bottom:
			{
				offsetX = (int)Math.Round((rect.Width - imageWidth) / 2f);
				offsetY = (int)Math.Round(rect.Height - imageHeight);
				break;
			}
			case ImageLayout.Center:
			{
				offsetX = (int)Math.Round((rect.Width - imageWidth) / 2f);
				offsetY = (int)Math.Round((rect.Height - imageHeight) / 2f);
				break;
			}
			case ImageLayout.Left:
			{
				offsetY = (int)Math.Round((rect.Height - imageHeight) / 2f);
				break;
			}
			case ImageLayout.LeftBottom:
			{
				offsetY = (int)Math.Round(rect.Height - imageHeight);
				break;
			}
			case ImageLayout.Right:
			{
				offsetX = (int)Math.Round(rect.Width - imageWidth);
				offsetY = (int)Math.Round((rect.Height - imageHeight) / 2f);
				break;
			}
			case ImageLayout.RightBottom:
			{
				offsetX = (int)Math.Round(rect.Width - imageWidth);
				offsetY = (int)Math.Round(rect.Height - imageHeight);
				break;
			}
			case ImageLayout.RightTop:
			{
				offsetX = (int)Math.Round(rect.Width - imageWidth);
				break;
			}
			case ImageLayout.Top:
			{
				offsetX = (int)Math.Round((rect.Width - imageWidth) / 2f);
				break;
			}
			}
			RectangleF clipRect = rect;
			// Clipping stops a larger or negatively offset image from painting outside the
			// annotation.
			graphics.SetClip(clipRect);
			if (this.Annotation.BackgroundLayout == ImageLayout.Tile)
			{
				// The image is drawn once at its scaled, rounded size into a bitmap, and a tiling
				// texture brush repeats that bitmap across the whole rectangle.
				int tileWidth = (int)Math.Round((double)imageWidth);
				int tileHeight = (int)Math.Round((double)imageHeight);
				using (Bitmap bitmap = new Bitmap(tileWidth, tileHeight))
				{
					using (Graphics tileGraphics = Graphics.FromImage(bitmap))
					{
						tileGraphics.DrawImage(image, 0, 0, tileWidth, tileHeight);
					}
					using (TextureBrush brush = new TextureBrush(bitmap, WrapMode.Tile))
					{
						graphics.FillRectangle(brush, rect);
					}
				}
			}
			else
			{
				PointF devicePosition = UnitConverter.InchesToDevice(graphics, new PointF(location.X + this.Annotation.X, location.Y + this.Annotation.Y), printing);
				// The position is truncated to whole units and shifted one unit right and down
				// before the layout offset is added.
				int x = (int)devicePosition.X + offsetX + 1;
				int y = (int)devicePosition.Y + offsetY + 1;
				RectangleF destination = new RectangleF(new Point(x, y), imageSize);
				// The source rectangle is the full image in pixels, so the whole picture is scaled
				// into the destination.
				graphics.DrawImage(image, destination, new RectangleF(PointF.Empty, image.Size), GraphicsUnit.Pixel);
			}
			// ResetClip removes all clipping, so the text and border drawn next are not confined
			// to the rectangle.
			graphics.ResetClip();
			DisposeImages(image, sourceImage, imageStream);
			base.DrawText(graphics, location, printing, evaluation);
			if (this.Annotation.ShowBorder)
			{
				base.DrawBorder(graphics, location, printing, evaluation);
			}
		}

		private static void DisposeImages(Image image, Image sourceImage, MemoryStream imageStream)
		{
			// FixRotation may return the source image itself, so the result is disposed only when
			// it is a different object. The stream goes last because an Image made by FromStream
			// needs its stream for its whole lifetime.
			if (!object.ReferenceEquals(image, sourceImage))
			{
				image.Dispose();
			}
			sourceImage.Dispose();
			imageStream.Dispose();
		}
	}
}
