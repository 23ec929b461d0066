/*
 * Renders and resizes SVG images with the GrapeCity Documents SVG library. ConvertToPng draws an
 * SVG onto a transparent 96 DPI bitmap of the given size and returns a PNG stream rewound to the
 * start. ApplyImageSizingToSvg redraws the SVG into a new SVG of the target size. The image is
 * either stretched to fill it, or, when clipped, kept at its measured size with a view box shifted
 * by CalculateAlignmentViewBox.
 */
using System.Drawing;
using System.IO;
using System.Xml;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Tools {
	internal static class SvgImageConverter {
		private const float DefaultResolution = 96F;

		internal static MemoryStream ConvertToPng(MemoryStream svgStream, RectangleF rectangleSize) {
			// Reading starts at the beginning wherever the caller left the position.
			svgStream.Position = 0;
			using (var svgDocument = GcSvgDocument.FromStream(svgStream)) {
				// The sizes are cut down to whole pixels, so 100.7 becomes 100.
				using (var bitmap = new GcBitmap((int)rectangleSize.Width, (int)rectangleSize.Height, false, DefaultResolution, DefaultResolution, false)) {
					bitmap.ApplyLicenseKey("YOUR-LICENSE-KEY");
					using (var bitmapGraphics = bitmap.CreateGraphics(Color.Transparent)) {
						var rectangle = new RectangleF(0, 0, rectangleSize.Width, rectangleSize.Height);
						bitmapGraphics.DrawSvg(svgDocument, rectangle);
					}
					var pngMemoryStream = new MemoryStream();
					bitmap.SaveAsPng(pngMemoryStream);
					pngMemoryStream.Position = 0;
					return pngMemoryStream;
				}
			}
		}

		internal static RectangleF ApplyScaleFactorToTargetArea(RectangleF target, SizeF scalingFactor) {
			if (scalingFactor.Width <= 0 || scalingFactor.Height <= 0) {
				// A zero or negative factor leaves the target as it is, which avoids dividing by
				// zero. Target (10, 20, 200, 100) with factor (2, 2) gives (5, 10, 100, 50).
				return target;
			}
			return new RectangleF(target.X / scalingFactor.Width, target.Y / scalingFactor.Height, target.Width / scalingFactor.Width, target.Height / scalingFactor.Height);
		}

		internal static MemoryStream ApplyImageSizingToSvg(MemoryStream stream, RectangleF target, PictureAlignment alignment, bool isClipped, bool resizable, SizeF scalingFactor) {
			target = ApplyScaleFactorToTargetArea(target, scalingFactor);
			return ApplyImageSizingToSvg(stream, target, alignment, isClipped, resizable);
		}

		internal static MemoryStream ApplyImageSizingToSvg(MemoryStream stream, RectangleF target, PictureAlignment alignment, bool isClipped, bool resizable) {
			if (stream == null || !stream.CanRead || stream.Length <= 0) {
				// A null, unreadable or empty stream is returned as the same object.
				return stream;
			}
			stream.Position = 0;
			MemoryStream outMemoryStream = new MemoryStream();

			using (var svgGraphics = new GcSvgGraphics(target.Width, target.Height))
			using (var document = GcSvgDocument.FromStream(stream)) {
				svgGraphics.ApplyLicenseKey("YOUR-LICENSE-KEY");
				if (resizable) {
					// With None, the drawing stretches to fill dstRect on both axes instead of
					// keeping its proportions.
					document.RootSvg.PreserveAspectRatio = SvgPreserveAspectRatio.None;
				}
				RectangleF dstRect;
				if (isClipped) {
					var imageRect = document.Measure(PointF.Empty, DefaultResolution);
					var alignmentRect = CalculateAlignmentViewBox(imageRect, target, alignment);
					// Only X and Y are taken from the alignment rectangle; the view box keeps the
					// image's own measured size.
					document.RootSvg.ViewBox = new SvgViewBox(alignmentRect.X, alignmentRect.Y, imageRect.Width, imageRect.Height);
					dstRect = new RectangleF(0, 0, imageRect.Width, imageRect.Height);
				}
				else {
					dstRect = new RectangleF(0, 0, target.Width, target.Height);
				}
				svgGraphics.DrawSvg(document, dstRect);
				svgGraphics.ToSvgDocument().Save(outMemoryStream, (XmlWriterSettings)null);
				outMemoryStream.Position = 0;
			}
			return outMemoryStream;
		}

		/// <summary>
		/// Moves the source origin so that a target-sized window sits at the chosen corner or at
		/// the center. Any other alignment keeps the source origin. For source (0, 0, 200, 100), a
		/// 50×40 target and Center, the result is (75, 30, 50, 40).
		/// </summary>
		internal static RectangleF CalculateAlignmentViewBox(RectangleF sourceImageSize, RectangleF targetImageSize, PictureAlignment pictureAlignment) {
			var x1 = sourceImageSize.X;
			var y1 = sourceImageSize.Y;
			var w1 = targetImageSize.Width;
			var h1 = targetImageSize.Height;

			switch (pictureAlignment) {
				case PictureAlignment.BottomRight:
					x1 += sourceImageSize.Width - targetImageSize.Width;
					y1 += sourceImageSize.Height - targetImageSize.Height;
					break;
				case PictureAlignment.BottomLeft:
					y1 += sourceImageSize.Height - targetImageSize.Height;
					break;
				case PictureAlignment.TopRight:
					x1 += sourceImageSize.Width - targetImageSize.Width;
					break;
				case PictureAlignment.Center:
					var hw = sourceImageSize.Width / 2;
					var hh = sourceImageSize.Height / 2;
					x1 += hw - targetImageSize.Width / 2;
					y1 += hh - targetImageSize.Height / 2;
					break;
			}
			return new RectangleF(x1, y1, w1, h1);
		}
	}
}
