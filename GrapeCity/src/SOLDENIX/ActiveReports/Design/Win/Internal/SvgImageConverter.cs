/*
 * Rasterizes SVG streams to PNG and rewrites SVGs to fit a target area, using the GcSvg and
 * GcBitmap libraries. ApplyImageSizingToSvg can first divide the target area by a scale factor. It
 * then redraws the SVG onto a new SVG canvas of the target size, either stretched to fill it or
 * aligned by shifting its view box with CalculateAlignmentViewBox. ConvertToPng draws an SVG into
 * a transparent bitmap of the given size at 96 DPI. Each new result stream is rewound to position
 * zero.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using System.IO;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class SvgImageConverter
	{
		private const float DefaultResolution = 96f;

		/// <summary>
		/// The input is rewound first, so a stream left at its end after being written still
		/// parses. The bitmap size truncates the bounds: a width of 100.9 gives 100 pixels.
		/// </summary>
		internal static MemoryStream ConvertToPng(MemoryStream inputStream, RectangleF imageBounds)
		{
			inputStream.Position = 0;
			using (var svgDocument = GcSvgDocument.FromStream(inputStream))
			{
				using (var bitmap = new GcBitmap((int)imageBounds.Width, (int)imageBounds.Height, false, DefaultResolution, DefaultResolution))
				{
					bitmap.ApplyLicenseKey("YOUR_LICENSE_KEY");
					using (var bitmapGraphics = bitmap.CreateGraphics(Color.Transparent))
					{
						var destinationRectangle = new RectangleF(0, 0, imageBounds.Width, imageBounds.Height);
						bitmapGraphics.DrawSvg(svgDocument, destinationRectangle);
					}

					MemoryStream resultStream = new MemoryStream();
					bitmap.SaveAsPng(resultStream);
					resultStream.Position = 0;

					return resultStream;
				}
			}
		}

		/// <summary>
		/// Divides position and size by the factor: area (20, 10, 200, 100) with factor (2, 2)
		/// gives (10, 5, 100, 50). A zero or negative factor returns the area unchanged instead of
		/// dividing by it.
		/// </summary>
		internal static RectangleF ApplyScaleFactorToTargetArea(RectangleF targetArea, SizeF scaleFactor)
		{
			if (scaleFactor.Width <= 0 || scaleFactor.Height <= 0)
			{
				return targetArea;
			}

			return new RectangleF(
				targetArea.X / scaleFactor.Width,
				targetArea.Y / scaleFactor.Height,
				targetArea.Width / scaleFactor.Width,
				targetArea.Height / scaleFactor.Height);
		}

		internal static MemoryStream ApplyImageSizingToSvg(
			MemoryStream svgStream, 
			RectangleF targetArea, 
			PictureAlignment alignment,
			bool shouldApplyAlignment, 
			bool stretchAndFillSvgContainer,
			SizeF scaleFactor)
		{
			targetArea = ApplyScaleFactorToTargetArea(targetArea, scaleFactor);
			return ApplyImageSizingToSvg(svgStream, targetArea, alignment, shouldApplyAlignment, stretchAndFillSvgContainer);
		}

		internal static MemoryStream ApplyImageSizingToSvg(
			MemoryStream svgStream, 
			RectangleF targetArea, 
			PictureAlignment alignment,
			bool shouldApplyAlignment, 
			bool stretchAndFillSvgContainer)
		{
			// A null, unreadable or empty input is returned as is, so the caller may get back the
			// same object, or null, rather than a new stream.
			if (svgStream == null || !svgStream.CanRead || svgStream.Length <= 0)
			{
				return svgStream;
			}

			svgStream.Position = 0;

			var resultStream = new MemoryStream();

			using (var outputSvgGraphics = new GcSvgGraphics(targetArea.Width, targetArea.Height))
			{
				using (var svgDocument = GcSvgDocument.FromStream(svgStream))
				{
					outputSvgGraphics.ApplyLicenseKey("YOUR_LICENSE_KEY");
					if (stretchAndFillSvgContainer)
					{
						// With aspect ratio preservation off, the drawing distorts to fill the
						// destination instead of keeping its proportions.
						svgDocument.RootSvg.PreserveAspectRatio = GrapeCity.Documents.Svg.SvgPreserveAspectRatio.None;
					}

					RectangleF destinationRectangle;
					if (shouldApplyAlignment)
					{
						// The SVG is measured at 96 DPI, and its view box keeps that natural size
						// with a shifted origin. It is drawn at natural size, unscaled, on the
						// target-sized canvas, so the chosen edge of the image meets the same edge
						// of the canvas.
						var originalSvgBounds = svgDocument.Measure(PointF.Empty, DefaultResolution);
						var alignedViewBox = CalculateAlignmentViewBox(originalSvgBounds, targetArea, alignment);
						svgDocument.RootSvg.ViewBox = new SvgViewBox(alignedViewBox.X, alignedViewBox.Y, originalSvgBounds.Width, originalSvgBounds.Height);

						destinationRectangle = new RectangleF(0, 0, originalSvgBounds.Width, originalSvgBounds.Height);
					}
					else
					{
						destinationRectangle = new RectangleF(0, 0, targetArea.Width, targetArea.Height);
					}

					outputSvgGraphics.DrawSvg(svgDocument, destinationRectangle);
					// The output is saved and then rewound so the caller can read it from the
					// start.
					outputSvgGraphics.ToSvgDocument().Save(resultStream);
					resultStream.Position = 0;
				}
			}

			return resultStream;
		}

		/// <summary>
		/// Moves the view-box origin so the chosen corner or center of the original lines up with
		/// the target; the caller uses only X and Y. Example: original 200x100 at (0, 0) and target
		/// 100x50 give Center (50, 25) and BottomRight (100, 50). Alignments with no case keep the
		/// original origin, which is top-left. A target larger than the original gives negative
		/// offsets.
		/// </summary>
		internal static RectangleF CalculateAlignmentViewBox(RectangleF originalBounds, RectangleF targetBounds, PictureAlignment alignment)
		{
			float x = originalBounds.X;
			float y = originalBounds.Y;
			float width = targetBounds.Width;
			float height = targetBounds.Height;

			switch (alignment)
			{
				case GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.BottomRight:
				{
					x += originalBounds.Width - targetBounds.Width;
					y += originalBounds.Height - targetBounds.Height;
					break;
				}
				case GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.BottomLeft:
				{
					y += originalBounds.Height - targetBounds.Height;
					break;
				}
				case GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.TopRight:
				{
					x += originalBounds.Width - targetBounds.Width;
					break;
				}
				case GrapeCity.ActiveReports.SectionReportModel.PictureAlignment.Center:
				{
					var centerX = originalBounds.Width / 2F;
					var centerY = originalBounds.Height / 2F;
					x += centerX - targetBounds.Width / 2F;
					y += centerY - targetBounds.Height / 2F;
					break;
				}
			}

			return new RectangleF(x, y, width, height);
		}
	}
}
