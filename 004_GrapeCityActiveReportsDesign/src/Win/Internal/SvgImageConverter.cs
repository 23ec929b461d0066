/*
 * Renders and reshapes SVG images for picture controls. ConvertToPng rasterises an SVG stream into
 * a transparent PNG of a given size. ApplyImageSizingToSvg redraws an SVG onto a new SVG canvas
 * the size of the target area. It can first divide that area by a scaling factor, stretch the
 * image when resizable is set, and, when clipping, shift the view box so the chosen corner or the
 * centre of the image shows. CalculateAlignmentViewBox computes that shift.
 */
using System.Drawing;
using System.IO;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class SvgImageConverter
    {
        /// <summary>
        /// DPI used both for the PNG bitmap and for measuring the SVG's natural size.
        /// </summary>
        private const float DefaultResolution = 96f;
        internal static MemoryStream ConvertToPng(MemoryStream svgStream, RectangleF rectangleSize)
        {
            // Rewinds the caller's stream so parsing starts at the beginning, whatever was read
            // from it before.
            svgStream.Position = 0;
            // Width and height are truncated to whole pixels, so 10.9 becomes 10.
            using (var document = GcSvgDocument.FromStream(svgStream))
            using (var bitmap = new GcBitmap((int)rectangleSize.Width, (int)rectangleSize.Height, false, DefaultResolution, DefaultResolution))
            {
                const string licenseKey = "YOUR_LICENSE_KEY";
                bitmap.ApplyLicenseKey(licenseKey);
                MemoryStream stream;
                using (var svgGraphics = bitmap.CreateGraphics(Color.Transparent))
                {
                    // The SVG is fitted to the whole bitmap from its origin; areas the SVG leaves
                    // empty stay transparent.
                    var location = new RectangleF(0, 0, rectangleSize.Width, rectangleSize.Height);
                    svgGraphics.DrawSvg(document, location);
                }
                // The returned stream is rewound for reading and belongs to the caller; the
                // document and bitmap are disposed on return.
                stream = new MemoryStream();
                bitmap.SaveAsPng(stream);
                stream.Position = 0;
                return stream;
            }
        }
        internal static RectangleF ApplyScaleFactorToTargetArea(RectangleF target, SizeF scalingFactor)
        {
            // A zero or negative factor on either axis leaves the area unchanged, which also
            // avoids dividing by zero.
            if (scalingFactor.Width <= 0 || scalingFactor.Height <= 0)
            {
                return target;
            }

            // Every coordinate is divided by its axis factor: a 200×100 area at (20,10) with
            // factor 2×2 becomes 100×50 at (10,5).
            return new RectangleF(target.X / scalingFactor.Width,
                                  target.Y / scalingFactor.Height,
                                  target.Width / scalingFactor.Width,
                                  target.Height / scalingFactor.Height);
        }

        internal static MemoryStream ApplyImageSizingToSvg(MemoryStream stream, RectangleF target, PictureAlignment alignment, bool isClipped, bool resizable, SizeF scalingFactor)
        {
            target = ApplyScaleFactorToTargetArea(target, scalingFactor);

            return ApplyImageSizingToSvg(stream, target, alignment, isClipped, resizable);
        }

        internal static MemoryStream ApplyImageSizingToSvg(MemoryStream stream, RectangleF target, PictureAlignment alignment, bool isClipped, bool resizable)
        {
            // Null, unreadable or empty input is handed back as is, so callers may get their own
            // stream back rather than a new one.
            if (stream == null || !stream.CanRead || stream.Length <= 0)
            {
                return stream;
            }

            stream.Position = 0;

            var result = new MemoryStream();

            using (var rs = new GcSvgGraphics(target.Width, target.Height))
            using (var svg = GcSvgDocument.FromStream(stream))
            {
                const string licenseKey = "YOUR_LICENSE_KEY";
                rs.ApplyLicenseKey(licenseKey);
                if (resizable)
                {
                    // Turning off aspect-ratio preservation lets the image stretch unevenly to
                    // fill the drawing rectangle.
                    svg.RootSvg.PreserveAspectRatio = SvgPreserveAspectRatio.None;
                }

                RectangleF locationForDrawing;

                if (isClipped)
                {
                    // The image's natural size at 96 DPI, measured from the origin.
                    var sourceImageSize = svg.Measure(PointF.Empty, DefaultResolution);
                    var mappingArea = CalculateAlignmentViewBox(sourceImageSize, target, alignment);
                    // The view box keeps the image's own size but starts at the alignment offset.
                    // For example, with a 300×200 source, a 100×50 target and BottomRight, it
                    // starts at (200,150), so the bottom-right part of the image lands at the
                    // canvas origin.
                    svg.RootSvg.ViewBox = new SvgViewBox(mappingArea.X, mappingArea.Y, sourceImageSize.Width, sourceImageSize.Height);

                    locationForDrawing = new RectangleF(0, 0, sourceImageSize.Width, sourceImageSize.Height);
                }
                else
                {
                    // Without clipping, the image is fitted into the full target rectangle.
                    locationForDrawing = new RectangleF(0, 0, target.Width, target.Height);
                }

                rs.DrawSvg(svg, locationForDrawing);
                // The canvas is written back out as SVG into the new stream, which is rewound for
                // the caller.
                rs.ToSvgDocument().Save(result);
                result.Position = 0;
            }
            return result;
        }

        internal static RectangleF CalculateAlignmentViewBox(RectangleF sourceImageSize, RectangleF targetImageSize,
            PictureAlignment pictureAlignment)
        {
            // Starts at the source's own origin, so TopLeft and any alignment without a case below
            // gives no offset.
            float x = sourceImageSize.X;
            float y = sourceImageSize.Y;
            float targetWidth = targetImageSize.Width;
            float targetHeight = targetImageSize.Height;
            switch (pictureAlignment)
            {
                case PictureAlignment.BottomRight:
                    x += sourceImageSize.Width - targetImageSize.Width;
                    y += sourceImageSize.Height - targetImageSize.Height;
                    break;
                case PictureAlignment.BottomLeft:
                    y += sourceImageSize.Height - targetImageSize.Height;
                    break;
                case PictureAlignment.TopRight:
                    x += sourceImageSize.Width - targetImageSize.Width;
                    break;
                // Centre shifts by half the size difference: a 300×200 source with a 100×50 target
                // gives (100, 75).
                case PictureAlignment.Center:
                    var width = sourceImageSize.Width / 2;
                    var height = sourceImageSize.Height / 2;
                    x += width - targetImageSize.Width / 2;
                    y += height - targetImageSize.Height / 2;
                    break;
            }
            // The result keeps the target's size, and only X and Y carry the alignment; they
            // become negative when the target is larger than the source.
            return new RectangleF(x, y, targetWidth, targetHeight);

        }
    }
}
