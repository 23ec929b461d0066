using System.IO;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using DrawDrawing = System.Drawing;
using SvgDrawing = System.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Renders and resizes SVG images for report layout; sizes arrive in inches and are scaled by
    /// 96 units per inch.
    /// </summary>
    internal class SvgImageHelper
    {
        // this is the default resolution of the GcSvg control
        private const float DefaultResolution = 96f;

        private const string LicenseKey = "YOUR-LICENSE-KEY";

        /// <summary>
        /// Renders an SVG image to a PNG of the given size
        /// </summary>
        /// <param name="stream">The input SVG stream</param>
        /// <param name="imageSize">The output render size of the PNG, in inches</param>
        /// <returns>The PNG encoded image</returns>
        internal static MemoryStream ConvertToPng(MemoryStream stream, DrawDrawing.SizeF imageSize)
        {
            // ensure stream is in start position
            stream.Position = 0;

            var targetStream = new MemoryStream();
            using var svgDoc = GcSvgDocument.FromStream(stream);
            // Pixel size is truncated; a 1.5 by 0.75 inch image becomes 144 by 72 pixels.
            using var bitmap = new GcBitmap((int)(imageSize.Width * DefaultResolution), (int)(imageSize.Height * DefaultResolution), false, DefaultResolution, DefaultResolution);
            bitmap.ApplyLicenseKey(LicenseKey);
            // The background is transparent, so unpainted areas stay clear in the PNG.
            using (var graphics = bitmap.CreateGraphics(DrawDrawing.Color.Transparent))
            {
                var destinationRectangle = new DrawDrawing.RectangleF(0f, 0f, imageSize.Width * DefaultResolution, imageSize.Height * DefaultResolution);
                graphics.DrawSvg(svgDoc, destinationRectangle);
            }

            bitmap.SaveAsPng(targetStream);

            // reset stream position for the caller
            targetStream.Position = 0;
            return targetStream;
        }

        internal static MemoryStream ApplyImageSizingToSvg(MemoryStream inputStream, DrawDrawing.RectangleF layoutRectangle, PictureAlignment alignment, bool isIntrinsicSizing, bool disableAspectRatio)
        {
            // ensure stream is in start position
            inputStream.Position = 0;

            var targetStream = new MemoryStream();

            // convert the layout rectangle from inches to the SVG resolution
            layoutRectangle = new DrawDrawing.RectangleF(layoutRectangle.X * DefaultResolution, layoutRectangle.Y * DefaultResolution, layoutRectangle.Width * DefaultResolution, layoutRectangle.Height * DefaultResolution);

            using var newGraphic = new GcSvgGraphics(layoutRectangle.Width, layoutRectangle.Height);
            using var svgDocument = GcSvgDocument.FromStream(inputStream);
            newGraphic.ApplyLicenseKey(LicenseKey);

            // to allow us to apply intrinsic aspect ratio scaling we need to remove any existing values from this setting
            if (disableAspectRatio)
                svgDocument.RootSvg.PreserveAspectRatio = SvgPreserveAspectRatio.None;

            // apply prescribed image alignment
            DrawDrawing.RectangleF destinationRectangle;
            if (isIntrinsicSizing)
            {
                // In intrinsic sizing the image keeps its measured size, and the view box is
                // shifted so the chosen alignment decides which part fits the layout.
                var measuredSize = svgDocument.Measure(SvgDrawing.PointF.Empty, DefaultResolution);
                var alignedViewBox = CalculateAlignmentViewBox(measuredSize, layoutRectangle, alignment);
                svgDocument.RootSvg.ViewBox = new SvgViewBox(alignedViewBox.X, alignedViewBox.Y, measuredSize.Width, measuredSize.Height);
                destinationRectangle = new DrawDrawing.RectangleF(0f, 0f, measuredSize.Width, measuredSize.Height);
            }
            else
                destinationRectangle = new DrawDrawing.RectangleF(0f, 0f, layoutRectangle.Width, layoutRectangle.Height);

            // The result is a new SVG of layout size, not the original document edited in place.
            newGraphic.DrawSvg(svgDocument, destinationRectangle);
            newGraphic.ToSvgDocument().Save(targetStream);

            // reset stream position for the caller
            targetStream.Position = 0;
            return targetStream;
        }

        /// <summary>
        /// Returns an offset into the original image with the layout's width and height. Top-left
        /// and unlisted alignments keep the original origin.
        /// </summary>
        internal static DrawDrawing.RectangleF CalculateAlignmentViewBox(DrawDrawing.RectangleF originalSize, DrawDrawing.RectangleF layoutSize, PictureAlignment alignment)
        {
            float x = originalSize.X;
            float y = originalSize.Y;
            float width = layoutSize.Width;
            float height = layoutSize.Height;

            switch (alignment)
            {
                case PictureAlignment.BottomRight:
                    x += originalSize.Width - layoutSize.Width;
                    y += originalSize.Height - layoutSize.Height;
                    break;
                case PictureAlignment.BottomLeft:
                    y += originalSize.Height - layoutSize.Height;
                    break;
                case PictureAlignment.TopRight:
                    x += originalSize.Width - layoutSize.Width;
                    break;
                case PictureAlignment.Center:
                    var middleX = originalSize.Width / 2;
                    var middleY = originalSize.Height / 2;
                    // For a 300 wide image in a 200 wide layout, x moves by 150 minus 100, that is
                    // 50.
                    x += middleX - layoutSize.Width / 2;
                    y += middleY - layoutSize.Height / 2;
                    break;
            }

            return new DrawDrawing.RectangleF(x, y, width, height);
        }
    }
}
