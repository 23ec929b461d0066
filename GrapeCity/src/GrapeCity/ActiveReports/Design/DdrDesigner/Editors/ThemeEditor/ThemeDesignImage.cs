/*
 * Pairs a decoded design image with its theme name and raw bytes, and renders bordered list
 * thumbnails for it. GetImageThumbnail picks a draw callback by image kind and hands it to
 * GetThumbnail, which sizes and centres the drawing in a new bitmap. Copy produces an independent
 * duplicate for editing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	internal class ThemeDesignImage
	{
		public DesignImage Image { get; set; }

		public string Name { get; set; }

		public byte[] ImageData { get; set; }

		/// <summary>
		/// An SVG image draws into a rectangle whose coordinates are multiplied by 15, and a raster
		/// image is drawn scaled into the thumbnail rectangle. Any other DesignImage kind throws
		/// NotSupportedException.
		/// </summary>
		public Image GetImageThumbnail(int largeImageWidth, int largeImageHeight, Color borderColor)
        {
	        switch (Image)
	        {
		        case DesignImage.SvgDesignImage svg:
			        return GetThumbnail(svg, largeImageWidth, largeImageHeight, borderColor,
				        VerticalAlignment.Center,
				        (graphics, x, y, width, height) => svg.Draw(graphics,
					        Drawing.Core.TextMetricsProvider.Default, new RectangleF(x * 15, y * 15, width * 15, height * 15),
					        default));
		        case DesignImage.DesignRasterImage raster:
			        return GetThumbnail(raster, largeImageWidth, largeImageHeight, borderColor,
				        VerticalAlignment.Center,
				        (graphics, x, y, width, height) => graphics.DrawImage(raster.Image, x, y, width, height));
		        default:
			        throw new NotSupportedException("Unknown design image type");
	        }
        }

        /// <summary>
        /// Duplicates the design image through its Copy and clones the byte array, so writes to the
        /// copy's bytes don't reach the original. The name string is shared.
        /// </summary>
        public ThemeDesignImage Copy()
        {
            return new ThemeDesignImage
            {
                Image = Image.Copy(),
                Name = Name,
                ImageData = (byte[])ImageData.Clone(),
            };
        }

        private static Image GetThumbnail(DesignImage image, int boxWidth, int boxHeight, Color color,
	        VerticalAlignment verticalAlignment, Action<Graphics, int, int, int, int> drawThumbnail)
        {
	        // The box is clamped to the image's own size so that small images are not enlarged. If
	        // either truncated dimension is not positive, the box stays full size and the drawing
	        // fills it.
	        var validSize = (int) image.Size.Width > 0 && (int) image.Size.Height > 0;
	        boxWidth = Math.Min(boxWidth, validSize ? (int) image.Size.Width : int.MaxValue);
	        boxHeight = Math.Min(boxHeight, validSize ? (int) image.Size.Height : int.MaxValue);
            // 32 bits a pixel, as the list's image list holds them (libgdiplus makes no 64-bit bitmap).
            Bitmap largeImage = new Bitmap(boxWidth, boxHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            Graphics graphicsLarge = Graphics.FromImage(largeImage);

            int thumbnailWidth = boxWidth;
            int thumbnailHeight = boxHeight;
            if (validSize)
            {
	            // The longer side fills the box and the shorter side scales by the aspect ratio.
	            // For example, a 400x200 image in a 100 box is drawn at 100x50, centred at x 0, y
	            // 25. A square image keeps both sides.
	            if (image.Size.Width > image.Size.Height)
	            {
		            thumbnailHeight = (int) ((image.Size.Height / image.Size.Width) * thumbnailWidth);
	            }
	            else if (image.Size.Width < image.Size.Height)
	            {
		            thumbnailWidth = (int) ((image.Size.Width / image.Size.Height) * thumbnailHeight);
	            }
            }

            int x = 0, y = 0;
            // Only Center is passed from GetImageThumbnail. Any alignment other than Center or
            // Bottom leaves the drawing at the top-left corner.
            switch (verticalAlignment)
            {
                case VerticalAlignment.Center:
                    x = boxWidth / 2 - thumbnailWidth / 2;
                    y = boxHeight / 2 - thumbnailHeight / 2;
                    break;
                case VerticalAlignment.Bottom:
                    x = boxWidth / 2 - thumbnailWidth / 2;
                    y = boxHeight - thumbnailHeight;
                    break;
            }

            graphicsLarge.PixelOffsetMode = PixelOffsetMode.None;
            graphicsLarge.InterpolationMode = InterpolationMode.HighQualityBicubic;
            drawThumbnail(graphicsLarge, x, y, thumbnailWidth, thumbnailHeight);

            // The border is drawn last, over the content, and inset by one pixel so that the
            // 1-pixel pen stays inside the bitmap.
            var border = new Pen(color, 1.0f);
            graphicsLarge.DrawRectangle(border, 0, 0, largeImage.Size.Width - 1, largeImage.Size.Height - 1); // thumbnail border
            graphicsLarge.Dispose();
            return largeImage;
        }
    }
}
