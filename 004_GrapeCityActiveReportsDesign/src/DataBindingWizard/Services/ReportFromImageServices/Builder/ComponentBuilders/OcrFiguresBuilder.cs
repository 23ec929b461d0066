/*
 * Adds one image item per figure in the OCR result, in list order, each placed by the figure's
 * first bounding region; nothing is added when the figure list is null.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.Base;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.ComponentBuilders
{
    using PageSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettings;

    using Image = System.Drawing.Image;
    internal sealed class OcrFiguresBuilder : OcrImageBasedBuilder
    {
        public OcrFiguresBuilder(Report report, Image sourceImage, PageSettings pageSettings, ReportFromImageSettings model,
            IReportWizardNameCreationService nameCreationService) : base(report, sourceImage, pageSettings, model, nameCreationService)
        {
        }

        internal void BuildFigures(Action<ReportItem> addToReport)
        {
            if (OcrSettings?.ReportFromImageResult?.Figures == null)
                return;
            foreach (var item in OcrSettings?.ReportFromImageResult?.Figures)
            {
                // Only the first bounding region is used; a figure with none yields null here, and
                // that null is passed to CreateImage.
                var polygon = item.BoundingRegions.FirstOrDefault();
                var image = CreateImage(polygon);
                addToReport(image);
            }
        }
    }
}
