/*
 * Base class for builders that turn the OCR result of a source image into report items. The
 * constructor computes a scale factor that fits the image into the printable page area. It records
 * the image's DPI, using 96 when there is no image, and builds style and text lookups from the OCR
 * result, so `ocrSettings` and its result must be non-null. Derived builders then call `SetBounds`
 * to turn pixel polygons into report lengths and `ApplyStyle` to copy recognized styles onto
 * report styles.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.Maps;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.Base
{
    using PageSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettings;

    using Image = System.Drawing.Image;
    internal abstract class OcrBuilderBase : BaseElementsFactory
    {
        private const float TwipsPerInch = 1440;

        protected float DpiX { get; init; }

        protected float DpiY { get; init; }

        protected float ScaleFactor { get; init; }

        protected StyleMap StyleMap { get; init; }

        protected TextItemsMap TextItemsMap { get; init; }

        protected ReportFromImageSettings OcrSettings { get; init; }

        protected Image SourceImage { get; init; }

        protected OcrBuilderBase(Image sourceImage, PageSettings pageSettings, ReportFromImageSettings ocrSettings, IReportWizardNameCreationService nameCreationService) : base(nameCreationService)
        {
            SourceImage = sourceImage;

            // The scale factor is computed before `DpiX` and `DpiY` are set, so `GetSize` reads
            // the resolutions straight from the image rather than from these properties.
            ScaleFactor = GetScaleFactor(pageSettings, GetSize(sourceImage));

            DpiX = sourceImage?.HorizontalResolution ?? 96;
            DpiY = sourceImage?.VerticalResolution ?? 96;

            OcrSettings = ocrSettings;

            StyleMap = new StyleMap(ocrSettings.ReportFromImageResult);
            TextItemsMap = new TextItemsMap(ocrSettings.ReportFromImageResult);
        }

        /// <summary>
        /// Converts pixels to inches and then to twips, rounded to the nearest integer: 192 px at
        /// 96 dpi is 2 in, which is 2880 twips.
        /// </summary>
        protected static int PixelsToTwips(float pixels, float dpi)
        {
            return (int)Math.Round((pixels / dpi) * TwipsPerInch);
        }

        /// <summary>
        /// Each coordinate is scaled first and then converted with the DPI of its own axis. For
        /// example, Left 100 px with scale 0.5 and `DpiX` 96 gives 50 / 96 * 1440 = 750 twips,
        /// which is passed with the points unit.
        /// </summary>
        protected void SetBounds(Polygon bounds, ReportItem item)
        {
            item.Left = Length.FromTwips(PixelsToTwips(bounds.Left * ScaleFactor, DpiX), Length.Unit.Points);
            item.Top = Length.FromTwips(PixelsToTwips(bounds.Top * ScaleFactor, DpiY), Length.Unit.Points);
            item.Width = Length.FromTwips(PixelsToTwips(bounds.Width * ScaleFactor, DpiX), Length.Unit.Points);
            item.Height = Length.FromTwips(PixelsToTwips(bounds.Height * ScaleFactor, DpiY), Length.Unit.Points);
        }

        /// <summary>
        /// Physical size of the image measured with its own resolution; when there is no image this
        /// returns the default `DesignSize`.
        /// </summary>
        private static DesignSize GetSize(Image sourceImage)
        {
            return sourceImage != null ?
                new DesignSize(
                   Length.FromTwips(PixelsToTwips(sourceImage.Width, sourceImage.HorizontalResolution), Length.Unit.Points),
                   Length.FromTwips(PixelsToTwips(sourceImage.Height, sourceImage.VerticalResolution), Length.Unit.Points)) : default;
        }

        /// <summary>
        /// Returns 1 when no paper size is set. Otherwise it divides the page size minus the
        /// margins (given in inches) by the content size and takes the smaller ratio, so the whole
        /// image fits while keeping its aspect ratio. For example, a 7.5 x 10 in printable area and
        /// 10 x 8 in content give min(0.75, 1.25) = 0.75.
        /// </summary>
        internal static float GetScaleFactor(PageSettings pageSettings, DesignSize contentSize)
        {
            if (pageSettings.PaperSize == null)
            {
                return 1;
            }

            var pageWidth = pageSettings.PaperSize.Width - new Length(pageSettings.MarginValue.Horizontal, Length.Unit.Inches);
            var pageHeight = pageSettings.PaperSize.Height - new Length(pageSettings.MarginValue.Vertical, Length.Unit.Inches);

            return Math.Min(
                (float)Length.Divide(pageWidth, contentSize.Width),
                (float)Length.Divide(pageHeight, contentSize.Height));
        }
        /// <summary>
        /// Copies only a recognized style whose confidence is strictly above 0.5. It sets only
        /// non-blank colors and true italic or bold flags, so existing values on `style` are never
        /// cleared.
        /// </summary>
        protected void ApplyStyle(Style style, DocumentSpan span)
        {
            if (style == null || span == null)
            {
                return;
            }

            var documentStyle = StyleMap.GetValue(span);
            if (documentStyle == null || documentStyle.Confidence <= 0.5)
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
