/*
 * Copies print settings in both directions between the printing library's PrintOptions and the
 * viewer's PageSetupModel, as extension methods. LoadTo writes the options into the model, and
 * LoadFrom writes the model into the options. Both map page order and scaling case by case between
 * matching enum names, convert margins when the paper size units are metric, and carry the
 * watermark through the WatermarkOptions overloads. Values with no matching case fall back to
 * vertical order and no scaling.
 */
using System;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.PageSetup;
using Color = GrapeCity.Viewer.Common.Color;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using Margin = GrapeCity.Viewer.Common.Margin;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal static class PrintSettingsMapper
    {
        /// <summary>
        /// The styles to try, in order, when a watermark font is created; the first style the font
        /// constructor accepts is used.
        /// </summary>
        private static readonly System.Drawing.FontStyle[] WatermarkFontStyles = {
            System.Drawing.FontStyle.Regular,
            System.Drawing.FontStyle.Bold,
            System.Drawing.FontStyle.Italic,
            System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic
        };

        /// <summary>
        /// Margin conversion depends on the model's paper size units, so PageSettings.PaperSize
        /// must already be set before this runs.
        /// </summary>
        public static void LoadTo(this PrintOptions printOptions, PageSetupModel pageSetupModel)
        {
            pageSetupModel.LayoutSettings.IsAutoRotatePages = printOptions.AutoRotate;
            switch (printOptions.PageOrder)
            {
                case PageOrder.Horizontal:
                    pageSetupModel.LayoutSettings.PagesOrder = PagesOrder.Horizontal;
                    break;
                case PageOrder.HorizontalReversed:
                    pageSetupModel.LayoutSettings.PagesOrder = PagesOrder.HorizontalReversed;
                    break;
                case PageOrder.Vertical:
                    pageSetupModel.LayoutSettings.PagesOrder = PagesOrder.Vertical;
                    break;
                case PageOrder.VerticalReversed:
                    pageSetupModel.LayoutSettings.PagesOrder = PagesOrder.VerticalReversed;
                    break;
                default:
                    pageSetupModel.LayoutSettings.PagesOrder = PagesOrder.Vertical;
                    break;
            }
            switch (printOptions.PageScaling)
            {
                case PageScaling.Booklet:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.Booklet;
                    break;
                case PageScaling.FitToPrintableArea:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.FitToPrintableArea;
                    break;
                case PageScaling.MultiplePages:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.MultiplePages;
                    break;
                case PageScaling.None:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.None;
                    break;
                case PageScaling.ShrinkToPrintableArea:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.ShrinkToPrintableArea;
                    break;
                default:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.None;
                    break;
            }

            // Metric model margins are the option margins divided by 0.03937008, which is roughly
            // multiplying by 25.4. For example, an option margin of 0.5 becomes about 12.7. Other
            // units copy the numbers unchanged.
            if (pageSetupModel.PageSettings.PaperSize.Units == PaperSizeUnit.Metric)
            {
                pageSetupModel.PageSettings.Margins = new Margin(
                        printOptions.Margin.Left / 0.03937008f,
                        printOptions.Margin.Right / 0.03937008f,
                        printOptions.Margin.Top / 0.03937008f,
                        printOptions.Margin.Bottom / 0.03937008f);
            }
            else
            {
                pageSetupModel.PageSettings.Margins = new Margin(
                        printOptions.Margin.Left,
                        printOptions.Margin.Right,
                        printOptions.Margin.Top,
                        printOptions.Margin.Bottom);
            }

            pageSetupModel.LayoutSettings.PagesPerSheet = printOptions.PagesPerSheet;
            pageSetupModel.LayoutSettings.IsPrintPageBorder = printOptions.PrintPageBorder;
            // Passes the watermark to the WatermarkOptions overload below, which fills the model's
            // existing watermark settings.
            LoadTo(printOptions.Watermark, pageSetupModel.Watermark);
        }

        /// <summary>
        /// Mirrors LoadTo in the other direction. It returns the same options instance so the call
        /// can be chained.
        /// </summary>
        public static PrintOptions LoadFrom(this PrintOptions printOptions, PageSetupModel pageSetupModel)
        {
            printOptions.AutoRotate = pageSetupModel.LayoutSettings.IsAutoRotatePages;
            switch (pageSetupModel.LayoutSettings.PagesOrder)
            {
                case PagesOrder.Horizontal:
                    printOptions.PageOrder = PageOrder.Horizontal;
                    break;
                case PagesOrder.HorizontalReversed:
                    printOptions.PageOrder = PageOrder.HorizontalReversed;
                    break;
                case PagesOrder.Vertical:
                    printOptions.PageOrder = PageOrder.Vertical;
                    break;
                case PagesOrder.VerticalReversed:
                    printOptions.PageOrder = PageOrder.VerticalReversed;
                    break;
                default:
                    printOptions.PageOrder = PageOrder.Vertical;
                    break;
            }
            switch (pageSetupModel.LayoutSettings.PageScaling)
            {
                case PageScalingMode.Booklet:
                    printOptions.PageScaling = PageScaling.Booklet;
                    break;
                case PageScalingMode.FitToPrintableArea:
                    printOptions.PageScaling = PageScaling.FitToPrintableArea;
                    break;
                case PageScalingMode.MultiplePages:
                    printOptions.PageScaling = PageScaling.MultiplePages;
                    break;
                case PageScalingMode.None:
                    printOptions.PageScaling = PageScaling.None;
                    break;
                case PageScalingMode.ShrinkToPrintableArea:
                    printOptions.PageScaling = PageScaling.ShrinkToPrintableArea;
                    break;
                default:
                    printOptions.PageScaling = PageScaling.None;
                    break;
            }

            if (pageSetupModel.PageSettings.PaperSize.Units == PaperSizeUnit.Metric)
            {
                // Multiplying undoes the division in LoadTo, so a round trip returns the margins
                // up to float rounding; for example, 12.7 comes back as about 0.5.
                printOptions.Margin = new GrapeCity.ActiveReports.Printing.Margin(
                        pageSetupModel.PageSettings.Margins.Left * 0.03937008f,
                        pageSetupModel.PageSettings.Margins.Right * 0.03937008f,
                        pageSetupModel.PageSettings.Margins.Top * 0.03937008f,
                        pageSetupModel.PageSettings.Margins.Bottom * 0.03937008f);
            }
            else
            {
                printOptions.Margin = new GrapeCity.ActiveReports.Printing.Margin(
                        pageSetupModel.PageSettings.Margins.Left,
                        pageSetupModel.PageSettings.Margins.Right,
                        pageSetupModel.PageSettings.Margins.Top,
                        pageSetupModel.PageSettings.Margins.Bottom);
            }

            printOptions.PagesPerSheet = pageSetupModel.LayoutSettings.PagesPerSheet;
            printOptions.PrintPageBorder = pageSetupModel.LayoutSettings.IsPrintPageBorder;
            // Builds a fresh WatermarkOptions from the model instead of updating the existing one.
            // Any watermark field the model does not set starts from whatever a new
            // WatermarkOptions holds.
            printOptions.Watermark = new WatermarkOptions().LoadFrom(pageSetupModel.Watermark);
            return printOptions;
        }

        /// <summary>
        /// Title, color, angle and the draw-over flag are always copied. The font changes only
        /// under the test below.
        /// </summary>
        public static WatermarkOptions LoadFrom(this WatermarkOptions watermark, WatermarkSettingsModel watermarkModel)
        {
            watermark.Title = watermarkModel.Text;
            // A size within 0.1 of zero counts as unset. For example, a size of 0.05 or an empty
            // family keeps the existing Font, while a size of 8 with a family replaces it.
            if (!string.IsNullOrEmpty(watermarkModel.FontFamily) && Math.Abs(watermarkModel.FontSize - 0f) > 0.1)
            {
                // If no style can be created, CreateWatermarkFont returns null, and that null is
                // assigned here.
                watermark.Font = CreateWatermarkFont(watermarkModel);
            }

            // Colors pass through their 32-bit ARGB value, so alpha is kept.
            watermark.Color = System.Drawing.Color.FromArgb(watermarkModel.TextColor.ToArgb());
            watermark.Angle = watermarkModel.Angle;
            watermark.DrawOver = watermarkModel.DrawOver;
            return watermark;
        }

        /// <summary>
        /// Casts each entry of WatermarkFontStyles by numeric value to the document FontStyle. It
        /// returns the first font whose constructor does not throw ArgumentException; if Regular
        /// throws, Bold is tried next, and so on.
        /// </summary>
        private static GrapeCity.ActiveReports.Document.Drawing.Font CreateWatermarkFont(WatermarkSettingsModel watermarkModel)
        {
            foreach (System.Drawing.FontStyle fontStyle in WatermarkFontStyles)
            {
                GrapeCity.ActiveReports.Document.Drawing.FontStyle drawingFontStyle =
                    (GrapeCity.ActiveReports.Document.Drawing.FontStyle)fontStyle;
                try
                {
                    return new GrapeCity.ActiveReports.Document.Drawing.Font(
                        watermarkModel.FontFamily, watermarkModel.FontSize, drawingFontStyle);
                }
                catch (ArgumentException)
                {
                    // swallow this exception, and try with other styles
                    // try the next style
                }
            }

            // Reached only when every style threw ArgumentException.
            return null;
        }

        /// <summary>
        /// Copies the watermark into the model. Family and size are written only when the font has
        /// a name and a size more than 0.1 away from zero; otherwise the model keeps its earlier
        /// font values.
        /// </summary>
        public static void LoadTo(this WatermarkOptions watermark, WatermarkSettingsModel watermarkModel)
        {
            watermarkModel.Text = watermark.Title;
            if (!string.IsNullOrEmpty(watermark.Font.Name) && Math.Abs(watermark.Font.SizeInPoints - 0f) > 0.1)
            {
                watermarkModel.FontFamily = watermark.Font.Name;
                watermarkModel.FontSize = watermark.Font.SizeInPoints;
            }

            watermarkModel.TextColor = Color.FromArgb(watermark.Color.ToArgb());
            watermarkModel.Angle = watermark.Angle;
            watermarkModel.DrawOver = watermark.DrawOver;
        }
    }
}
