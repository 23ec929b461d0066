/*
 * Resizes and rasterizes SVG picture data with the GrapeCity Documents SVG and imaging libraries.
 * ApplyImageSizingToSvg redraws an SVG onto a new SVG canvas sized to the target area. The picture
 * is either stretched to fill the canvas or kept at natural size, with CalculateAlignmentViewBox
 * choosing which part shows. The overload that takes a scale factor first divides the target by
 * it. ConvertToPng rasterizes an SVG stream to a PNG stream.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Drawing;
	using System.IO;
	using GrapeCity.ActiveReports.SectionReportModel;
	using GrapeCity.Documents.Drawing;
	using GrapeCity.Documents.Imaging;
	using GrapeCity.Documents.Svg;

	internal static class SvgImageRenderer
	{
		private const float DefaultResolution = 96f;
		internal static MemoryStream ConvertToPng( MemoryStream stream, RectangleF targetArea )
		{
			stream.Position = 0L;

			using ( var svgDocument = GcSvgDocument.FromStream( stream ) )
			{
				// The bitmap takes the target's size truncated to whole pixels at 96 dpi. The
				// target's X and Y are ignored, and the whole SVG is stretched over the bitmap
				// from the origin.
				using ( var bitmap = new GcBitmap( (int) targetArea.Width, (int) targetArea.Height, false, DefaultResolution, DefaultResolution, false ) )
				{
					bitmap.ApplyLicenseKey( "YOUR_LICENSE_KEY" );
					using ( var graphic = bitmap.CreateGraphics( Color.Transparent ) )
					{
						RectangleF area = new RectangleF( 0, 0, targetArea.Width, targetArea.Height );
						graphic.DrawSvg( svgDocument, area, 1F );
					}
					var newStream = new MemoryStream();
					bitmap.SaveAsPng( newStream );
					newStream.Position = 0L;
					return newStream;
				}
			}

		}

		internal static RectangleF ApplyScaleFactorToTargetArea(
			RectangleF targetArea,
			SizeF scaleFactor )
		{
			// Non-positive scales return the area unchanged. Otherwise all four values are
			// divided, so 200 × 100 at a scale of 2 × 2 becomes 100 × 50.
			if ( scaleFactor.Width <= 0 || scaleFactor.Height <= 0 )
			{
				return targetArea;
			}
			return new RectangleF(
				targetArea.X / scaleFactor.Width,
				targetArea.Y / scaleFactor.Height,
				targetArea.Width / scaleFactor.Width,
				targetArea.Height / scaleFactor.Height );
		}

		internal static MemoryStream ApplyImageSizingToSvg(
			MemoryStream svgStream,
			RectangleF targetArea,
			PictureAlignment alignment,
			bool sizingFitImage,
			bool sizingFitProportional,
			SizeF scaleFactor )
		{
			targetArea = ApplyScaleFactorToTargetArea( targetArea, scaleFactor );
			return ApplyImageSizingToSvg( svgStream, targetArea, alignment, sizingFitImage, sizingFitProportional );
		}

		internal static MemoryStream ApplyImageSizingToSvg(
			MemoryStream svgStream,
			RectangleF targetArea,
			PictureAlignment alignment,
			bool sizingFitImage,
			bool sizingFitProportional )
		{
			// Null, unreadable or empty input is returned as is, not as a new stream.
			if ( svgStream == null || !svgStream.CanRead || svgStream.Length <= 0 )
			{
				return svgStream;
			}
			svgStream.Position = 0L;
			MemoryStream resultStream = new MemoryStream();
			using ( GcSvgGraphics graphics = new GcSvgGraphics( targetArea.Width, targetArea.Height ) )
			{
				using ( GcSvgDocument doc = GcSvgDocument.FromStream( svgStream ) )
				{
					graphics.ApplyLicenseKey( "YOUR_LICENSE_KEY" );
					// Turning off aspect-ratio preservation lets the picture stretch unevenly to
					// fill the draw target.
					if ( sizingFitProportional )
					{
						doc.RootSvg.PreserveAspectRatio = SvgPreserveAspectRatio.None;
					}
					RectangleF drawTarget;
					// The picture keeps its size as measured at 96 dpi, and the view box origin
					// moves by alignment. The target-sized canvas clips whatever falls outside it.
					if ( sizingFitImage )
					{
						RectangleF picMeasuredRect = doc.Measure( PointF.Empty, DefaultResolution );
						RectangleF alignedViewBox = CalculateAlignmentViewBox( picMeasuredRect, targetArea, alignment );
						doc.RootSvg.ViewBox = new SvgViewBox(
							alignedViewBox.X,
							alignedViewBox.Y,
							picMeasuredRect.Width,
							picMeasuredRect.Height );
						drawTarget = new RectangleF( 0, 0, picMeasuredRect.Width, picMeasuredRect.Height );
					}
					else
					{
						drawTarget = new RectangleF( 0, 0, targetArea.Width, targetArea.Height );
					}
					graphics.DrawSvg( doc, drawTarget, 1F );
					var resultDoc = graphics.ToSvgDocument();
					resultDoc.Save( resultStream );
					resultStream.Position = 0L;
				}
			}
			return resultStream;
		}

		/// <summary>
		/// Shifts the measured origin so the chosen corner or the center lines up with the target,
		/// and other alignments keep the origin. For a 300 × 200 picture in a 100 × 100 target,
		/// BottomRight adds (200, 100) and Center adds (100, 50).
		/// </summary>
		internal static RectangleF CalculateAlignmentViewBox(
			RectangleF picMeasuredRect,
			RectangleF targetArea,
			PictureAlignment alignment )
		{
			float viewX = picMeasuredRect.X;
			float viewY = picMeasuredRect.Y;
			float viewW = targetArea.Width;
			float viewH = targetArea.Height;
			switch ( alignment )
			{
				case PictureAlignment.BottomRight:
					viewX += ( picMeasuredRect.Width - targetArea.Width );
					viewY += ( picMeasuredRect.Height - targetArea.Height );
					break;
				case PictureAlignment.BottomLeft:
					viewY += ( picMeasuredRect.Height - targetArea.Height );
					break;
				case PictureAlignment.TopRight:
					viewX += ( picMeasuredRect.Width - targetArea.Width );
					break;
				case PictureAlignment.Center:
					float centerX = picMeasuredRect.Width / 2;
					float centerY = picMeasuredRect.Height / 2;
					viewX += ( centerX - targetArea.Width / 2 );
					viewY += ( centerY - targetArea.Height / 2 );
					break;
			}
			return new RectangleF( viewX, viewY, viewW, viewH );
		}
	}
}
