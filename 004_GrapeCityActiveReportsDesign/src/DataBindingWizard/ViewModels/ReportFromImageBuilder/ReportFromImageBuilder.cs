/*
 * Fills a report with items recognized from an image. The public overload loads the image from the
 * path in the settings. The internal overload runs the table, external text, figure and barcode
 * builders in that order, and each hands its items to AddReportItemToReportBody. That helper adds
 * every item to the first page of the report's FixedPage or, for a report without one, to the
 * first section body. Items therefore land in the body collection in builder order.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing;
using System.Linq;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportFromImageBuilder
{
    /// <summary>
    /// Collect data to create RDLX report from report by image.
    /// </summary>
    internal static class ReportFromImageBuilder
    {
        /// <summary>
        /// Build report from Image
        /// </summary>
        public static void Build(Report report, ReportFromImageSettings model, PageSettings pageSettings, IReportWizardNameCreationService nameCreationService)
        {
            // The image is disposed when the inner Build returns, so it is only usable while the
            // builders run.
            using (var bitmap = Image.FromFile(model.ImagePath))
            {
                Build(report, model, pageSettings, bitmap, nameCreationService);
            }
        }

        internal static void Build(Report report,
                                    ReportFromImageSettings ocrSettings,
                                    PageSettings pageSettings,
                                    Image sourceImage,
                                    IReportWizardNameCreationService nameCreationService)
        {
            var page = ocrSettings.ReportFromImageResult.Pages.FirstOrDefault();

            // Every builder gets the same image, page settings, OCR settings and name creation
            // service. The figure and barcode builders also receive the report itself.
            var tableBuilder = new Services.ReportFromImageServices.Builder.ComponentBuilders.OcrTableBuilder(sourceImage, pageSettings, ocrSettings, nameCreationService);
            tableBuilder.BuildTables(item => report.AddReportItemToReportBody(item));

            var textBuilder = new Services.ReportFromImageServices.Builder.ComponentBuilders.OcrExternalTextItemsBuilder(sourceImage, pageSettings, ocrSettings, nameCreationService);
            textBuilder.BuilderExternalTextItems(item => report.AddReportItemToReportBody(item));

            var figureBuilder = new Services.ReportFromImageServices.Builder.ComponentBuilders.OcrFiguresBuilder(report, sourceImage, pageSettings, ocrSettings, nameCreationService);
            figureBuilder.BuildFigures(item => report.AddReportItemToReportBody(item));

            var barcodeBuilder = new Services.ReportFromImageServices.Builder.ComponentBuilders.OcrBarcodesBuilder(report, sourceImage, pageSettings, ocrSettings, nameCreationService);
            barcodeBuilder.BuildBarcodes(item => report.AddReportItemToReportBody(item));

            if (ocrSettings.ReportFromImageResult.Warnings != null)
            {
                foreach (var warning in ocrSettings.ReportFromImageResult.Warnings)
                {
                }
            }
        }
    }
}
