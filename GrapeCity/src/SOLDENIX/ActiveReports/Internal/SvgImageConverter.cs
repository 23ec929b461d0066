/*
 * Renders SVG images for report pictures, scaling incoming sizes by 96 per unit (96 DPI).
 * ConvertToPng rasterizes an SVG to a transparent PNG of the requested size. ApplyImageSizingToSvg
 * redraws an SVG onto a new SVG canvas of the target size. It either fills the whole canvas or,
 * when clipping, keeps the SVG's natural size and lets CalculateAlignmentViewBox choose which part
 * shows. Both methods rewind the input stream and return a new stream positioned at 0 that the
 * caller owns.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using System.Drawing;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
    internal class SvgImageConverter
    {
        private const float DefaultResolution = 96f;
        internal static MemoryStream ConvertToPng(MemoryStream svgStream, SizeF size)
        {
            svgStream.Position = 0;
            MemoryStream pngStream = new MemoryStream();

            using (var svg = GcSvgDocument.FromStream(svgStream))
            using (var bmp = new GcBitmap((int)(size.Width * DefaultResolution), (int)(size.Height * DefaultResolution), false, DefaultResolution, DefaultResolution, false))
            {
                bmp.ApplyLicenseKey("<license-key>");
                using (var gr = bmp.CreateGraphics(Color.Transparent))
                {
                    RectangleF r = new RectangleF(0, 0, size.Width * DefaultResolution, size.Height * DefaultResolution);
                    // The SVG is drawn into the whole bitmap, so it is scaled to fill the
                    // requested size.
                    gr.DrawSvg(svg, r, 1.0f);
                }
                bmp.SaveAsPng(pngStream);
                pngStream.Position = 0;
                return pngStream;
            }
        }

        internal static MemoryStream ApplyImageSizingToSvg(MemoryStream svgStream, RectangleF r, PictureAlignment alignment, bool isClip, bool align)
        {
            svgStream.Position = 0;
            MemoryStream targetSvgStream = new MemoryStream();

            // The rectangle arrives unscaled and is converted to pixels once here; its width and
            // height then size both the canvas and the clip window.
            r = new RectangleF(r.X * DefaultResolution, r.Y * DefaultResolution, r.Width * DefaultResolution, r.Height * DefaultResolution);

            using (var svgGraphic = new GcSvgGraphics(r.Width, r.Height))
            using (var svg = GcSvgDocument.FromStream(svgStream))
            {
                svgGraphic.ApplyLicenseKey("<license-key>");
                // With align set, the SVG's aspect ratio is ignored so it stretches to fill the
                // destination.
                if (align)
                    svg.RootSvg.PreserveAspectRatio = SvgPreserveAspectRatio.None;

                RectangleF destination;
                if (isClip)
                {
                    // In clip mode the SVG keeps its measured natural size, and alignment shifts
                    // only the view box origin; the canvas, being just r's size, cuts off whatever
                    // falls outside it.
                    var sourceRect = svg.Measure(PointF.Empty, DefaultResolution);
                    var viewBox = CalculateAlignmentViewBox(sourceRect, r, alignment);

                    svg.RootSvg.ViewBox = new SvgViewBox(viewBox.X, viewBox.Y, sourceRect.Width, sourceRect.Height);
                    destination = new RectangleF(0, 0, sourceRect.Width, sourceRect.Height);
                }
                else
                {
                    destination = new RectangleF(0, 0, r.Width, r.Height);
                }

                svgGraphic.DrawSvg(svg, destination, 1.0f);
                svgGraphic.ToSvgDocument().Save(targetSvgStream);
                targetSvgStream.Position = 0;
            }
            return targetSvgStream;
        }

        /// <summary>
        /// Returns a window of rect's size placed within imageRect, where only the origin depends
        /// on alignment. Example: for a 200 x 100 image and a 100 x 50 window, BottomRight gives
        /// origin (100, 50) and Center gives (50, 25). Any alignment not listed keeps the image's
        /// own origin, which shows the top-left part.
        /// </summary>
        internal static RectangleF CalculateAlignmentViewBox(RectangleF imageRect, RectangleF rect, PictureAlignment alignment)
        {
            float x = imageRect.X;
            float y = imageRect.Y;
            float width = rect.Width;
            float height = rect.Height;
            switch (alignment)
            {
                case PictureAlignment.BottomRight:
                    x += imageRect.Width - rect.Width;
                    y += imageRect.Height - rect.Height;
                    break;
                case PictureAlignment.BottomLeft:
                    y += imageRect.Height - rect.Height;
                    break;
                case PictureAlignment.TopRight:
                    x += imageRect.Width - rect.Width;
                    break;
                case PictureAlignment.Center:
                    var wc = (imageRect.Width / 2);
                    var hc = (imageRect.Height / 2);
                    x += wc - rect.Width / 2;
                    y += hc - rect.Height / 2;
                    break;
                default:
                    break;
            }
            return new RectangleF(x, y, width, height);
        }
    }
}
