/*
 * Copies print settings both ways between the printing API's PrintOptions and the viewer's
 * PageSetupModel, watermark included. LoadTo fills the model from the options, and LoadFrom writes
 * the model back into the options. Each maps page order and scaling value by value, converts
 * margins between inches and millimetres when the model's paper units are metric, and hands the
 * watermark to the matching watermark overload. LoadFrom returns the options it was given, and its
 * watermark overload returns the watermark, so calls can be chained.
 */
using System;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.PageSetup;
using API = GrapeCity.ActiveReports.Printing;
using PrintOptions = GrapeCity.ActiveReports.Printing.PrintOptions;
using ARWatermarkOptions = GrapeCity.ActiveReports.Printing.WatermarkOptions;
using DocumentsFont = GrapeCity.ActiveReports.Document.Drawing.Font;
using ARFontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal static class PrintSettingsMapper
    {
        /// <summary>
        /// The order in which font styles are tried when building a watermark font, so a family
        /// that cannot be created as regular still gets the first style that works.
        /// </summary>
        private static readonly System.Drawing.FontStyle[] WatermarkFontStyles = { System.Drawing.FontStyle.Regular, System.Drawing.FontStyle.Bold,
            System.Drawing.FontStyle.Italic, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic
        };

        /// <summary>
        /// The model's paper size must be set before this call, because its units decide whether
        /// margins are converted to millimetres.
        /// </summary>
        public static void LoadTo(this PrintOptions printOptions, PageSetupModel pageSetupModel)
        {
            pageSetupModel.LayoutSettings.IsAutoRotatePages = printOptions.AutoRotate;

            // Unrecognised page orders become Vertical and unrecognised scaling modes become None,
            // both here and in LoadFrom, so such values do not survive a round trip.
            switch (printOptions.PageOrder)
            {
                case API.PageOrder.Horizontal:
                    pageSetupModel.LayoutSettings.PagesOrder = PagesOrder.Horizontal;
                    break;
                case API.PageOrder.HorizontalReversed:
                    pageSetupModel.LayoutSettings.PagesOrder = PagesOrder.HorizontalReversed;
                    break;
                case API.PageOrder.Vertical:
                    pageSetupModel.LayoutSettings.PagesOrder = PagesOrder.Vertical;
                    break;
                case API.PageOrder.VerticalReversed:
                    pageSetupModel.LayoutSettings.PagesOrder = PagesOrder.VerticalReversed;
                    break;
                default:
                    pageSetupModel.LayoutSettings.PagesOrder = PagesOrder.Vertical;
                    break;
            }

            switch (printOptions.PageScaling)
            {
                case API.PageScaling.Booklet:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.Booklet;
                    break;
                case API.PageScaling.FitToPrintableArea:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.FitToPrintableArea;
                    break;
                case API.PageScaling.MultiplePages:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.MultiplePages;
                    break;
                case API.PageScaling.None:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.None;
                    break;
                case API.PageScaling.ShrinkToPrintableArea:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.ShrinkToPrintableArea;
                    break;
                default:
                    pageSetupModel.LayoutSettings.PageScaling = PageScalingMode.None;
                    break;
            }

            // 0.03937008 is inches per millimetre, so dividing turns inch margins into
            // millimetres, e.g. 0.5 / 0.03937008 ≈ 12.7; LoadFrom multiplies by the same factor to
            // go back.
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
                pageSetupModel.PageSettings.Margins = new Margin(printOptions.Margin.Left, printOptions.Margin.Right, printOptions.Margin.Top,
                    printOptions.Margin.Bottom);
            }

            pageSetupModel.LayoutSettings.PagesPerSheet = printOptions.PagesPerSheet;

            pageSetupModel.LayoutSettings.IsPrintPageBorder = printOptions.PrintPageBorder;

            // Fills the page setup's existing watermark model rather than replacing it.
            printOptions.Watermark.LoadTo(pageSetupModel.Watermark);
        }

        /// <summary>
        /// Changes and returns the same options instance; as in LoadTo, the model's paper units
        /// decide the margin conversion.
        /// </summary>
        public static PrintOptions LoadFrom(this PrintOptions printOptions, PageSetupModel pageSetupModel)
        {
            printOptions.AutoRotate = pageSetupModel.LayoutSettings.IsAutoRotatePages;

            switch (pageSetupModel.LayoutSettings.PagesOrder)
            {
                case PagesOrder.Horizontal:
                    printOptions.PageOrder = API.PageOrder.Horizontal;
                    break;
                case PagesOrder.HorizontalReversed:
                    printOptions.PageOrder = API.PageOrder.HorizontalReversed;
                    break;
                case PagesOrder.Vertical:
                    printOptions.PageOrder = API.PageOrder.Vertical;
                    break;
                case PagesOrder.VerticalReversed:
                    printOptions.PageOrder = API.PageOrder.VerticalReversed;
                    break;
                default:
                    printOptions.PageOrder = API.PageOrder.Vertical;
                    break;
            }

            switch (pageSetupModel.LayoutSettings.PageScaling)
            {
                case PageScalingMode.Booklet:
                    printOptions.PageScaling = API.PageScaling.Booklet;
                    break;
                case PageScalingMode.FitToPrintableArea:
                    printOptions.PageScaling = API.PageScaling.FitToPrintableArea;
                    break;
                case PageScalingMode.MultiplePages:
                    printOptions.PageScaling = API.PageScaling.MultiplePages;
                    break;
                case PageScalingMode.None:
                    printOptions.PageScaling = API.PageScaling.None;
                    break;
                case PageScalingMode.ShrinkToPrintableArea:
                    printOptions.PageScaling = API.PageScaling.ShrinkToPrintableArea;
                    break;
                default:
                    printOptions.PageScaling = API.PageScaling.None;
                    break;
            }

            if (pageSetupModel.PageSettings.PaperSize.Units == PaperSizeUnit.Metric)
            {
                printOptions.Margin = new API.Margin(
                    pageSetupModel.PageSettings.Margins.Left * 0.03937008f,
                    pageSetupModel.PageSettings.Margins.Right * 0.03937008f,
                    pageSetupModel.PageSettings.Margins.Top * 0.03937008f,
                    pageSetupModel.PageSettings.Margins.Bottom * 0.03937008f);
            }
            else
            {
                printOptions.Margin = new API.Margin(pageSetupModel.PageSettings.Margins.Left, pageSetupModel.PageSettings.Margins.Right,
                    pageSetupModel.PageSettings.Margins.Top, pageSetupModel.PageSettings.Margins.Bottom);
            }

            printOptions.PagesPerSheet = pageSetupModel.LayoutSettings.PagesPerSheet;
            printOptions.PrintPageBorder = pageSetupModel.LayoutSettings.IsPrintPageBorder;

            // A new watermark options object is built from the model and replaces the previous
            // one, so properties the model does not carry take whatever the new object starts
            // with.
            printOptions.Watermark = new ARWatermarkOptions().LoadFrom(pageSetupModel.Watermark);

            return printOptions;
        }

        /// <summary>
        /// Text, colour, angle and draw-over are copied every time. The font is set only when the
        /// model names a family and its size is more than 0.1 from zero; otherwise the watermark
        /// keeps the font it already had.
        /// </summary>
        public static ARWatermarkOptions LoadFrom(this ARWatermarkOptions watermark, WatermarkSettingsModel watermarkModel)
        {
            watermark.Title = watermarkModel.Text;

            if (!string.IsNullOrEmpty(watermarkModel.FontFamily) && Math.Abs(watermarkModel.FontSize - 0) > 0.1)
            {
                watermark.Font = CreateWatermarkFont(watermarkModel);
            }
            // The colour passes through its packed ARGB value, so alpha is kept along with red,
            // green and blue.
            watermark.Color = System.Drawing.Color.FromArgb(watermarkModel.TextColor.ToArgb());
            watermark.Angle = watermarkModel.Angle;
            watermark.DrawOver = watermarkModel.DrawOver;

            return watermark;
        }

        /// <summary>
        /// Tries each style from the table in turn, converted by numeric value to the document font
        /// style, and returns the first font whose constructor does not throw ArgumentException. If
        /// every style throws, it returns null, which LoadFrom then assigns as the watermark font.
        /// </summary>
        private static DocumentsFont CreateWatermarkFont(WatermarkSettingsModel watermarkModel)
        {
            foreach (ARFontStyle watermarkFontStyle in WatermarkFontStyles)
            {
                DocumentsFont font;
                try
                {
                    font = new DocumentsFont(watermarkModel.FontFamily, watermarkModel.FontSize, watermarkFontStyle);
                }
                catch (ArgumentException)
                {
                    continue;
                }

                return font;
            }

            return null;
        }

        /// <summary>
        /// Mirrors the watermark LoadFrom. The model's font family and size are overwritten only
        /// when the watermark has a font with a name and a size more than 0.1 points from zero; an
        /// empty font leaves the model's previous font fields in place.
        /// </summary>
        public static void LoadTo(this ARWatermarkOptions watermark, WatermarkSettingsModel watermarkModel)
        {
            watermarkModel.Text = watermark.Title;

            if (watermark.Font != null && !string.IsNullOrEmpty(watermark.Font.Name) && Math.Abs(watermark.Font.SizeInPoints - 0) > 0.1)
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
