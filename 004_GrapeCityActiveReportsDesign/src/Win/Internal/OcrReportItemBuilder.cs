/*
 * Converts OCR results for a scanned image into report items placed on the page. The constructor
 * runs once and fixes everything the helpers read: a scale factor that fits the image to the
 * printable area, the image DPI (or 96 when no image is given), and style and text maps built from
 * the same OCR result. SetBounds scales a pixel polygon by ScaleFactor and then turns it into
 * twips with that DPI. ApplyStyle copies detected colors and font flags onto a Style, but only
 * when the match is confident enough.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Image = System.Drawing.Image;
    internal abstract class OcrReportItemBuilder : ReportItemFactory
    {
        /// <summary>
        /// Horizontal and vertical DPI are kept apart because images can have different resolutions
        /// on each axis.
        /// </summary>
        protected float DpiX { get; init; }
        protected float DpiY { get; init; }

        protected float ScaleFactor { get; init; }

        protected OcrStyleMapper StyleMap { get; init; }
        protected OcrTextItemMap TextItemsMap { get; init; }

        protected ReportFromImageOptions OcrSettings { get; init; }

        protected Image SourceImage { get; init; }

        protected OcrReportItemBuilder(Image sourceImage, PageLayoutSettings pageSettings, ReportFromImageOptions ocrSettings, NameCreationService2 nameCreationService)
            : base(nameCreationService)
        {
            SourceImage = sourceImage;
            ScaleFactor = GetScaleFactor(pageSettings, GetSize(sourceImage));
            DpiX = sourceImage?.HorizontalResolution ?? 96f;
            DpiY = sourceImage?.VerticalResolution ?? 96f;
            OcrSettings = ocrSettings;
            StyleMap = new OcrStyleMapper(ocrSettings.ReportFromImageResult);
            TextItemsMap = new OcrTextItemMap(ocrSettings.ReportFromImageResult);
        }

        /// <summary>
        /// Twips are 1/20 of a point, which gives 1440 per inch.
        /// </summary>
        private const float TwipsPerInch = 1440;

        /// <summary>
        /// Pixels are first turned into inches and then into twips, rounded to the nearest whole
        /// twip. For example, 96 px at 96 dpi gives 1440 twips, and 150 px at 96 dpi gives 2250.
        /// </summary>
        protected static int PixelsToTwips(float pixels, float dpi)
        {
            return (int)Math.Round(pixels / dpi * TwipsPerInch);
        }

        /// <summary>
        /// The scale is applied in pixel space before converting, so left/width use DpiX and
        /// top/height use DpiY.
        /// </summary>
        protected void SetBounds(Polygon bounds, ReportItem item)
        {
            item.Left = Length.FromTwips(PixelsToTwips(bounds.Left * ScaleFactor, DpiX), Length.Unit.Points);
            item.Top = Length.FromTwips(PixelsToTwips(bounds.Top * ScaleFactor, DpiY), Length.Unit.Points);
            item.Width = Length.FromTwips(PixelsToTwips(bounds.Width * ScaleFactor, DpiX), Length.Unit.Points);
            item.Height = Length.FromTwips(PixelsToTwips(bounds.Height * ScaleFactor, DpiY), Length.Unit.Points);
        }

        /// <summary>
        /// Measures the image's physical size from its pixel count and its own resolution. With no
        /// image it returns an empty size.
        /// </summary>
        private static DesignSize GetSize(Image sourceImage)
        {
            if (sourceImage is null)
            {
                return default;
            }

            return new DesignSize(
                Length.FromTwips(PixelsToTwips(sourceImage.Width, sourceImage.HorizontalResolution), Length.Unit.Points),
                Length.FromTwips(PixelsToTwips(sourceImage.Height, sourceImage.VerticalResolution), Length.Unit.Points));
        }

        /// <summary>
        /// Returns the ratio of the printable area (paper minus horizontal/vertical margins) to the
        /// content size on each axis, and takes the smaller one. That way the content fits on both
        /// axes and keeps its aspect ratio. For example, ratios of 0.8 and 0.6 give 0.6. With no
        /// paper size it returns 1, meaning no scaling.
        /// </summary>
        internal static float GetScaleFactor(PageLayoutSettings pageSettings, DesignSize contentSize)
        {
            if (pageSettings.PaperSize is null)
            {
                return 1;
            }
            var width = pageSettings.PaperSize.Width - new Length(pageSettings.MarginValue.Horizontal, Length.Unit.Points);
            var height = pageSettings.PaperSize.Height - new Length(pageSettings.MarginValue.Vertical, Length.Unit.Points);
            var horizontal = (float)Length.Divide(width, contentSize.Width);
            var vertical = (float)Length.Divide(height, contentSize.Height);
            return Math.Min(horizontal, vertical);
        }

        /// <summary>
        /// Does nothing for a null style or span. The style is only added to: color and background
        /// are set only when they are non-blank, and italic or bold are set but never cleared.
        /// </summary>
        protected void ApplyStyle(Style style, DocumentSpan span)
        {
            if (style is null || span is null)
            {
                return;
            }
            var documentStyle = StyleMap.GetValue(span);
            // Matches with confidence of 0.5 or lower are ignored. Exactly 0.5 is ignored too.
            if (documentStyle is null || documentStyle.Confidence <= 0.5)
            {
                return;
            }
            if (!string.IsNullOrWhiteSpace(documentStyle.Color))
            {
                style.Color = documentStyle.Color;
            }

            if (!string.IsNullOrWhiteSpace(documentStyle.BackgroundColor))
            {
                style.BackgroundColor = documentStyle.BackgroundColor;
            }

            if (documentStyle.Italic)
            {
                style.FontStyle = "Italic";
            }

            if (documentStyle.Bold)
            {
                style.FontWeight = "Bold";
            }
        }
    }
}
