/*
 * Renders SVG streams either to PNG bitmaps or to resized and aligned SVG, multiplying every
 * incoming size and position by 96. Clipped output comes from shifting the SVG view box by the
 * picture alignment, as computed in CalculateAlignmentViewBox.
 */
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Svg;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Documents.Imaging;

namespace GrapeCity.ActiveReports.Internal
{
	internal class SvgImageConverter
	{
		private const float DefaultResolution = 96f;

		/// <summary>
		/// Example: a size of 2 x 1 gives a 192 x 96 transparent bitmap; the input is rewound
		/// first, and the returned stream sits at position 0 for the caller, who owns it.
		/// </summary>
		internal static MemoryStream ConvertToPng(MemoryStream svgStream, SizeF size)
		{
			svgStream.Position = 0;
			var outStream = new MemoryStream();
			using (var svgDoc = GcSvgDocument.FromStream(svgStream))
			{
				using (GcBitmap bitmap = new GcBitmap((int)(size.Width * DefaultResolution), (int)(size.Height * DefaultResolution)))
				{
					bitmap.ApplyLicenseKey("YOUR_LICENSE_KEY");
					using (var gr = bitmap.CreateGraphics(Color.Transparent))
					{
						var rect = new RectangleF(0f, 0f, size.Width * DefaultResolution, size.Height * DefaultResolution);
						gr.DrawSvg(svgDoc, rect);
					}
					bitmap.SaveAsPng(outStream);
					outStream.Position = 0;
					return outStream;
				}
			}
		}

		/// <summary>
		/// Returns SVG markup, not PNG, redrawn through GcSvgGraphics onto a canvas the size of the
		/// scaled target.
		/// </summary>
		internal static MemoryStream ApplyImageSizingToSvg(MemoryStream stream, RectangleF target, PictureAlignment alignment, bool isClipped, bool resizable)
		{
			stream.Position = 0;
			var svgPng = new MemoryStream();
			target = new RectangleF(target.X * DefaultResolution, target.Y * DefaultResolution, target.Width * DefaultResolution, target.Height * DefaultResolution);
			using (var gr = new GcSvgGraphics(target.Width, target.Height))
			{
				using (var svgDoc = GcSvgDocument.FromStream(stream))
				{
					gr.ApplyLicenseKey("YOUR_LICENSE_KEY");
					// Turning off aspect-ratio preservation lets the image stretch to fill the
					// drawing rectangle.
					if (resizable)
					{
						svgDoc.RootSvg.PreserveAspectRatio = SvgPreserveAspectRatio.None;
					}

					RectangleF targetDrawingRect;
					if (isClipped)
					{
						// Clipped images are drawn at their measured size with the view box moved
						// by alignment, so parts beyond the target-sized canvas fall outside it.
						var svgImageSize = svgDoc.Measure(PointF.Empty, DefaultResolution);
						var viewBox = CalculateAlignmentViewBox(svgImageSize, target, alignment);
						svgDoc.RootSvg.ViewBox = new SvgViewBox(viewBox.X, viewBox.Y, svgImageSize.Width, svgImageSize.Height);
						targetDrawingRect = new RectangleF(0, 0, svgImageSize.Width, svgImageSize.Height);
					}
					else
					{
						targetDrawingRect = new RectangleF(0, 0, target.Width, target.Height);
					}
					gr.DrawSvg(svgDoc, targetDrawingRect);
					gr.ToSvgDocument().Save(svgPng, null);
					svgPng.Position = 0;
				}
			}
			return svgPng;
		}

		internal static RectangleF CalculateAlignmentViewBox(RectangleF sourceImageSize, RectangleF targetImageSize, PictureAlignment pictureAlignment)
		{
			float x = sourceImageSize.X;
			float y = sourceImageSize.Y;
			float width = targetImageSize.Width;
			float height = targetImageSize.Height;

			// TopLeft and unlisted alignments keep the source origin. Example: source 200 x 100,
			// target 100 x 50: BottomRight gives origin (100, 50), Center gives (50, 25).
			switch (pictureAlignment)
			{
				case PictureAlignment.BottomRight:
					x = x + sourceImageSize.Width - targetImageSize.Width;
					y = y + sourceImageSize.Height - targetImageSize.Height;
					break;
				case PictureAlignment.BottomLeft:
					y = y + sourceImageSize.Height - targetImageSize.Height;
					break;
				case PictureAlignment.TopRight:
					x += sourceImageSize.Width - targetImageSize.Width;
					break;
				case PictureAlignment.Center:
					var xCenter = sourceImageSize.Width / 2;
					var yCenter = sourceImageSize.Height / 2;
					x = x + xCenter - targetImageSize.Width / 2;
					y = y + yCenter - targetImageSize.Height / 2;
					break;
			}
			return new RectangleF(x, y, width, height);
		}
	}
}
