/*
 * Adds a text box for each recognized line in TextItemsMap.ExternalItems, skipping any line whose
 * polygon intersects a priority polygon taken from the OCR result. This gives areas covered by
 * those polygons no extra text box. Each text box takes its content and bounds from the line, a
 * font size computed from the line's polygon, and styling from every span of the line.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.Base;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Extensions;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.ComponentBuilders
{
    using PageSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettings;

    using Image = System.Drawing.Image;
    internal sealed class OcrExternalTextItemsBuilder : OcrBuilderBase
    {
        public OcrExternalTextItemsBuilder(Image sourceImage, PageSettings pageSettings, ReportFromImageSettings model,
            IReportWizardNameCreationService nameCreationService) : base(sourceImage, pageSettings, model, nameCreationService)
        {
        }

        internal void BuilderExternalTextItems(Action<ReportItem> addToReport)
        {
            // A null or empty external list ends the call before priority polygons are computed.
            if (TextItemsMap.ExternalItems == null || !TextItemsMap.ExternalItems.Any())
                return;
            // Computed once per call and reused for every line in the loop.
            var priorityPolygons = ReportFromImageServices.Tools.PriorityPolygonsTools.GetPriorityPolygons(OcrSettings.ReportFromImageResult);
            foreach (var line in TextItemsMap.ExternalItems)
            {
                // A single intersection with any priority polygon is enough to skip the line.
                if (priorityPolygons.FirstOrDefault(x => x.Intersects(line.Polygon)) != null)
                    continue;
                var textbox = CreateTextBox(line);
                // The font size is applied only when its string form is not blank.
                var fontSize = Tools.OcrFontTools.GetFontSize(PixelsToTwips, ScaleFactor, DpiX, line.Polygon ?? null).ToString();
                if(!string.IsNullOrWhiteSpace(fontSize))
                    textbox.Style.FontSize = fontSize;
                // Each span is passed to ApplyStyle in turn against the same style object.
                if (line.Spans != null && line.Spans.Any())
                    foreach(var span in line.Spans)
                        ApplyStyle(textbox.Style, span);
                addToReport(textbox);
            }
        }

        private TextBox CreateTextBox(DocumentLine textItem)
        {
            var item = (TextBox)CreateComponent(typeof(TextBox));
            item.Value = textItem.Content;
            SetBounds(textItem.Polygon, item);
            return item;
        }
    }
}
